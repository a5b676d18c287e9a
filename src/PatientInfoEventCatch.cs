/*
 * Shows or hides the PatientInfoView object in response to global events: the activate event shows
 * it, and the deactivate event or any scenario change hides it. The listeners added in Start are
 * removed in OnDestroy, so the static events keep no callbacks into a destroyed component.
 */
using UnityEngine;

public class PatientInfoEventCatch : MonoBehaviour {

    public GameObject PatientInfoView;    

    // Use this for initialization
    void Start () {
        EventSystemExtension.ActivatePatientInfo.AddListener(ActivatePatientInfo);
        EventSystemExtension.ChangeScenario.AddListener(DectivatePatientInfo);

        EventSystemExtension.DeActivatePatientInfo.AddListener(DectivatePatientInfo);

    }

    private void OnDestroy()
    {
        EventSystemExtension.ActivatePatientInfo.RemoveListener(ActivatePatientInfo);
        EventSystemExtension.ChangeScenario.RemoveListener(DectivatePatientInfo);

        EventSystemExtension.DeActivatePatientInfo.RemoveListener(DectivatePatientInfo);
    }

    public void ActivatePatientInfo()
    {
        if (PatientInfoView != null)
        {
            PatientInfoView.SetActive(true);
        }
    }

    public void DectivatePatientInfo()
    {
        if(PatientInfoView != null)
        {
            PatientInfoView.SetActive(false);
        }
    }
}
