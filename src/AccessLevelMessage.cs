using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class AccessLevelMessage : MonoBehaviour
{
    #region Inpector references
    /// <summary>
    /// The object group that is faded out when the message is closed
    /// </summary>
    [SerializeField]
    private CanvasGroup cgr_box = null;
    /// <summary>
    /// The headline message that provides the description text for the chosen message type
    /// </summary>
    [SerializeField]
    private Text txt_Message = null;
    [SerializeField]
    private List<RefreshLayout> list_refreshLayouts = new List<RefreshLayout>();

    #endregion Inpector references


    /// <summary>
    /// Called by setting window button
    /// Shows the user message that the function is not available
    /// </summary>
    public void DisplayMessage(string requiredLevel, string currentLevel)
    {
        // FindObjectOfType searches the whole scene on every call and returns null when no
        // UserMessage exists.
        UserMessage UsrMsg = FindObjectOfType<UserMessage>();
        
        UsrMsg.SetActiveAndSetText("ERROR_function_not_available");
    }

    /// <summary>
    /// Fades this box's own canvas group over 0.35 seconds down to alpha 0.
    /// </summary>
    public void Close()
    {
        Utils.FadeTargetCanvasGroup_SmootherStep(cgr_box, 0.35f, 0, false, false, true);
    }

    public void RedirectToLearnMore()
    {
        Application.OpenURL("https://www.vendor.example/Landingpages/Access-levels");
    }
}
