/*
 * Shows the patient tab while the ventilator is in RunMode.Running and hides it in Standby,
 * updating on the Standby and StartRunMode events. Any other run mode leaves the tab as it is.
 */
using UnityEngine;

public class ControlsPatientTab : MonoBehaviour
{
    [SerializeField] GameObject go_patientTab;


    void Awake()
    {
        EventSystemExtension.Standby.AddListener(OnStandbyChange);
        EventSystemExtension.StartRunMode.AddListener(OnStandbyChange);
    }

    void OnDestroy()
    {
        EventSystemExtension.Standby.RemoveListener(OnStandbyChange);
        EventSystemExtension.StartRunMode.RemoveListener(OnStandbyChange);
    }


    void OnStandbyChange()
    {
        if (VentilatorLogic.Instance.RunModeActive.Equals(RunMode.Running))
        {
            go_patientTab.SetActive(true);
        }
        else if (VentilatorLogic.Instance.RunModeActive.Equals(RunMode.Standby))
        {
            go_patientTab.SetActive(false);
        }
    }
}
