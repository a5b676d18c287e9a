/*
 * Two serializable holders: a button paired with a mode object, and a mode name with an enabled
 * flag that starts true.
 */
using UnityEngine;
using UnityEngine.UI;

[System.Serializable]
public class ModeKeyValue
{
    public Button bButton;
    public GameObject gMode;
}
[System.Serializable]
public class ModeBackupEnabled
{
    public string modeName = string.Empty;
    public bool isEnabled = true;
}
