/*
 * Provides parameterless public methods that raise the global events to show and hide patient
 * info.
 */
using UnityEngine;

public class PatientInfoEventSender : MonoBehaviour {

	public void TrigPatientInfo()
    {
        EventSystemExtension.TriggerActivatePatientInfo();
    }

    public void TrigDeActivatePatientInfo()
    {
        EventSystemExtension.TriggerDeActivatePatientInfo();
    }
}
