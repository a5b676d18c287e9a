using UnityEngine;

/// <summary>
/// Changes the language through the scene's translation drop-down
/// </summary>
public class LanguageChanger : MonoBehaviour
{
	/// <summary>
	/// Relies on a GUITranslationDropDown existing in the scene.
	/// </summary>
	public void ChangeLanguage()
	{
		Object.FindObjectOfType<GUITranslationDropDown>().ChangeLanguage();
	}
}
