using UnityEngine.UI;

/// <summary>
/// Inspector pair of a mode button and the mode name it stands for (ConfirmMode.BS).
/// </summary>
[System.Serializable]
public class ButtonToString
{
    public Button b;
    public string s;
}
