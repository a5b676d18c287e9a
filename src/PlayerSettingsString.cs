/*
 * At start, copies the PlayerPrefs string stored under playerSettingsString into the assigned
 * Text. The text stays unchanged when the key name is empty, the key is not set or no Text is
 * assigned.
 */
using UnityEngine;

public class PlayerSettingsString : MonoBehaviour
{
    public string playerSettingsString;
    public UnityEngine.UI.Text TranslateText;
    // Use this for initialization
    void Start()
    {
        if (TranslateText != null && playerSettingsString != null && playerSettingsString != string.Empty)
        {
            if (PlayerPrefs.HasKey(playerSettingsString))
            {
                TranslateText.text = PlayerPrefs.GetString(playerSettingsString);
            }
        }
    }

    // Update is called once per frame
    void Update()
    {

    }
}
