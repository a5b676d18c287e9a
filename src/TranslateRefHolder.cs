using TMPro;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Holds the translation id of one label; LangScript writes the translated text into T, or into TP when
/// there is no T.
/// </summary>
public class TranslateRefHolder : MonoBehaviour
{
    public string id;
    public Text T;
    public TextMeshProUGUI TP;

    void Start()
    {
        TextRequiresChange();
    }

    /// <summary>
    /// Re-translates this label at once, e.g. after its id was changed.
    /// </summary>
    public void TextRequiresChange()
    {
        LangScript langScript = FindObjectOfType<LangScript>();
        if (langScript != null)
        {
            langScript.FillNewText(null, new TranslateRefHolder[] { this });
        }
    }
}
