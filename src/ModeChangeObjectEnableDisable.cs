/*
 * Listens for mode changes from Start until OnDestroy. On each change it logs an analytics event
 * when an analytics instance exists, then activates the GameObjects listed for the current mode
 * name and deactivates those listed for every other mode.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Analytics;
using UnityEngine.UI;

public class ModeChangeObjectEnableDisable : MonoBehaviour {
    [SerializeField]
    public List<ModeNameGameObjects> ModeChangingGs = new List<ModeNameGameObjects>();
	// Use this for initialization
	void Start () {
        EventSystemExtension.ModeChange.AddListener(ChangeStateOnModeName);
    }
	
    void OnDestroy()
    {
        EventSystemExtension.ModeChange.RemoveListener(ChangeStateOnModeName);
    }

	public void ChangeStateOnModeName()
    {
        // The bool cast checks that the analytics instance exists before logging.
        if((bool)GoogleAnalyticsV4.instance)
                GoogleAnalyticsV4.instance.LogEvent("Modes", "Switch mode", VentilatorLogic.Instance.parameterLogic.VirtualVentilationMode.name, 0);
               

        foreach (ModeNameGameObjects MNG in ModeChangingGs)
        {
            // Entries with no object list are skipped.
            if (MNG.ModePairedGameObjects != null)
            {
                bool state = false;
                if (VentilatorLogic.Instance.parameterLogic.VirtualVentilationMode.name == MNG.Mode_Name)
                {
                    state = true;
                }
                // An object listed under several entries ends up in the state set by the last
                // entry that lists it.
                foreach (GameObject G in MNG.ModePairedGameObjects)
                {
                    G.SetActive(state);
                }
            }
        }
    }
}
