using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Method to handle the fade-in and fade-out effect of the welcome message.
/// </summary>
public class WelcomeOverlay : MonoBehaviour
{
    [SerializeField]
    private CanvasGroup cgr_overlay;

    [SerializeField]
    private Text txt_welcomeMsg;

    [SerializeField]
    private float f_fadeDuration = 5f;

    // Use this for initialization:
    private void Start()
    {
        // The overlay fades toward alpha 0 over the same duration used to deactivate the panel
        // below.
        Utils.FadeTargetCanvasGroup_SmootherStep(cgr_overlay, f_fadeDuration, 0.0f);
        if (MANAGER_UserManagement.Instance)
        {
            // Trial users get a generic greeting without a name.
            if (MANAGER_UserManagement.Instance.b_isTrialVersion)
            {
                string str_welcome = GUITranslationTable.Instance.GetTextByID("startup_welcomeguest_h");
                txt_welcomeMsg.text = str_welcome;
            }
            else
            {
                Object_User tempUser = MANAGER_UserManagement.Instance.CurrentUser;
                string str_welcome = GUITranslationTable.Instance.GetTextByID("startup_welcomeuser_h");
                // When a title is present, the first name is dropped, e.g. Title "Dr", LastName
                // "Lee" gives "Dr Lee"; with no title the result is FirstName plus LastName.
                string str_name = string.IsNullOrEmpty(tempUser.Title) ? string.Empty + tempUser.FirstName + " " + tempUser.LastName : tempUser.Title + " " + tempUser.LastName;
                txt_welcomeMsg.text = Utils.ReplaceTagsWith(str_welcome, new string[] { str_name });
            }
        }
        // The panel closes on a timer once the fade has finished.
        Invoke("CloseWelcomePanel", f_fadeDuration);
    }

    public void CloseWelcomePanel()
    {
        gameObject.SetActive(false);
    }
}
