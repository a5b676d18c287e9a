using UnityEngine;

/// <summary>
/// Text of the GUI messages by their lower-snake ids, taken from ApplicationManager's key and language
/// tables in the current language. An id without an entry comes back as it stands.
/// </summary>
public class GUITranslationTable : MonoBehaviour
{
    public static GUITranslationTable Instance { get; private set; }

    void Awake()
    {
        if (Instance == null)
        {
            Instance = this;
        }
    }

    void OnDestroy()
    {
        if (Instance == this)
        {
            Instance = null;
        }
    }

    public string GetTextByID(string id)
    {
        // Looked up rather than taken from ApplicationManager.Instance, which would create an empty
        // manager in a scene without one.
        ApplicationManager appManager = FindObjectOfType<ApplicationManager>();
        return appManager != null ? appManager.ReturnTranslationWithKey(id) : id;
    }
}
