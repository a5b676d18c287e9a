/*
 * Pauses and resumes time with a toggle. Turning it on sends a time scale of 0 and unchecks the
 * other time toggles while leaving them interactable. Turning it off restores the last non-zero
 * time scale seen on the shared event.
 */
using UnityEngine;
using UnityEngine.UI;

public class Pause : MonoBehaviour {

    private Toggle tog_myToggle;
    private float f_previousTimeScale;

    [SerializeField]
    private Toggle[] ref_timeToggles = new Toggle[0];

	void Start () {
        tog_myToggle = GetComponent<Toggle>();
        EventSystemExtension.ChangeTimeScale.AddListener(OnTimeScaleChange);
	}

    void OnDestroy()
    {
        EventSystemExtension.ChangeTimeScale.RemoveListener(OnTimeScaleChange);
    }

    private void OnTimeScaleChange(float newTimeScale)
    {
        // A zero scale is the pause's own broadcast and is ignored; any other scale is remembered
        // for resuming and unchecks the pause toggle.
        if (!Mathf.Approximately(newTimeScale, 0f))
        {
            f_previousTimeScale = newTimeScale;
            tog_myToggle.isOn = false;
        }
    }

    public void OnClick()
    {
        if (tog_myToggle.isOn)
        {
            EventSystemExtension.TriggerChangeTimeScale(0f);
            foreach (Toggle tog in ref_timeToggles)
            {
                tog.isOn = false;                                
                tog.interactable = true;
            }
        }
        else
        {            
            // Falls back to 1 when no positive scale has been seen, for example when resuming
            // before any speed has been chosen.
            EventSystemExtension.TriggerChangeTimeScale(f_previousTimeScale > 0 ? f_previousTimeScale : 1f);            
        }
    }
}
