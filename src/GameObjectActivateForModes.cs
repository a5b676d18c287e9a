using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Shows the listed objects when the current mode's name is in ActiveModes. bVirtual chooses
/// whether the virtual or the active mode is checked, and bReversedList inverts the result.
/// </summary>
public class GameObjectActivateForModes : MonoBehaviour
{
    public bool bReversedList;
    public bool bVirtual=true;
    public List<GameObject> GameObjectsToActivate = new List<GameObject>();

    public List<string> ActiveModes = new List<string>();

    // Use this for initialization
    void Start()
    {
        EventSystemExtension.ModeChange.AddListener(CheckIfActivated);
        EventSystemExtension.VirtualModeChange.AddListener(CheckIfActivated);
        // The check also runs in OnEnable, so objects are right even when the mode changed while
        // this component was disabled.
        CheckIfActivated();
    }

    void OnDestroy()
    {
        EventSystemExtension.ModeChange.RemoveListener(CheckIfActivated);
        EventSystemExtension.VirtualModeChange.RemoveListener(CheckIfActivated);
    }

    void OnEnable()
    {
        CheckIfActivated();
    }

    void CheckIfActivated()
    {
        bool bIfActivated = false;
        //we want to check for a specific mode name so we can activate/deactivate this child of something we WISH was a prefab,
        //since we are saving a TON of time just using one version of graph_panel, tabthing and so on, we'll deal with minor issues.
        foreach (string currentString in ActiveModes)
        {
            if (bVirtual)
            {
                if (VentilatorLogic.Instance.parameterLogic.VirtualVentilationMode.name == currentString)
                {
                    bIfActivated = true;
                }
            } else
            {
                //this will catch any tabs that are supposed to be for the real mode instead of the virtual one
                if (VentilatorLogic.Instance.parameterLogic.ActiveVentilationMode.name == currentString)
                {
                    bIfActivated = true;
                }
            }
        }


        // With an empty ActiveModes, the objects are hidden, or shown when the list is reversed.
        if(bReversedList == true)
        {
            bIfActivated = !bIfActivated;
        }

        foreach (GameObject activateOrNot in GameObjectsToActivate)
        {
                if (activateOrNot == null)
                {
                    continue;
                }
                activateOrNot.SetActive(bIfActivated);
        }
    }
}
