/*
 * While the run mode is Running, the button is made non-interactable once both the active and the
 * hot control are set. It is made interactable again only when both are null; when just one is
 * set, the button keeps its state.
 */
using UnityEngine;
using UnityEngine.UI;
using Valve.Newtonsoft.Json;
using Valve.Newtonsoft.Json.Linq;
using TMPro;

public class InactiveButtonWhenHotControl : MonoBehaviour {

    public Button buttonToDeactivate;

    void Update()
    {
        if (buttonToDeactivate != null && VentilatorLogic.Instance.RunModeActive == RunMode.Running)
        {
            if (buttonToDeactivate.interactable && GlobalVariables.activeControl != null && GlobalVariables.hotParamControl != null)
            {
                buttonToDeactivate.interactable = false;
				}
            else if (!buttonToDeactivate.interactable && GlobalVariables.activeControl == null && GlobalVariables.hotParamControl == null)
            {
                buttonToDeactivate.interactable = true;
				}
			}
    }

}
