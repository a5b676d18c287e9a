/*
 * Resets groups of GameObjects each time this component is enabled: one list is activated, another
 * is deactivated, and a third is shown only while the ventilator's run mode is Running.
 */
using UnityEngine;

public class OnEnableDisableEnableDefaults : MonoBehaviour {

    public GameObject[] OnEnableEnableGs;
    public GameObject[] OnEnableDisableGs;

    public GameObject[] OnEnableIfRunning;

    private void OnEnable()
    {
        //enable
        if (OnEnableEnableGs != null)
        {         
            foreach(GameObject go in OnEnableEnableGs)
            {
                go.SetActive(true);
            }
        }
        if (OnEnableDisableGs != null)
        {
            foreach (GameObject go in OnEnableDisableGs)
            {
                go.SetActive(false);
            }
        }
        if (OnEnableIfRunning != null)
        {
            // Run mode is read once, at enable time, so a later change of run mode doesn't update
            // this list until the component is enabled again.
            if (VentilatorLogic.Instance.RunModeActive.Equals(RunMode.Running))
            {
                foreach (GameObject go in OnEnableIfRunning)
                {
                    go.SetActive(true);
                }
            }
            else
            {
                foreach (GameObject go in OnEnableIfRunning)
                {
                    go.SetActive(false);
                }
            }
        }

    }
}
