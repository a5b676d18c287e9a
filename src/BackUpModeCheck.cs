/*
 * On enable, shows the apnea button only if the current mode has a backup mode; it does nothing
 * when either reference is missing.
 */
using UnityEngine;

public class BackUpModeCheck : MonoBehaviour
{
    public GetBackUpMode myGetBackUpMode;
    public GameObject ApneaButton;

    private void OnEnable()
    {
        CheckApneaButton();
    }

    public void CheckApneaButton()
    {
        if (myGetBackUpMode != null && ApneaButton != null)
        {
            ApneaButton.SetActive(true);
            ApneaButton.SetActive(myGetBackUpMode.ModeHasBackUpMode());
        }
    }
}
