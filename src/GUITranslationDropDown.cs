using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Language picker: the chosen option's text is the language code.
/// </summary>
public class GUITranslationDropDown : MonoBehaviour
{
    [SerializeField]
    private Dropdown dd_languages;

    /// <summary>
    /// Stores the chosen code under "langCode" and re-translates the GUI tables and every LangScript.
    /// </summary>
    public void ChangeLanguage()
    {
        if (dd_languages == null)
        {
            dd_languages = GetComponent<Dropdown>();
        }
        string langCode = dd_languages.options[dd_languages.value].text;
        PlayerPrefs.SetString("langCode", langCode);

        ApplicationManager appManager = FindObjectOfType<ApplicationManager>();
        if (appManager != null)
        {
            appManager.Lang = langCode;
        }
        foreach (LangScript langScript in FindObjectsOfType<LangScript>())
        {
            langScript.LangChanged();
        }
    }
}
