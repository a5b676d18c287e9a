/*
 * Sends the slider's value as the new time scale and logs Time.timeScale.
 */
using UnityEngine;
using UnityEngine.UI;

public class ChangeTimeSlider : MonoBehaviour {

    public Slider mySlider;

	public void ChangeTimeScaleWithSlider()
    {
        if (mySlider != null)
        {
            EventSystemExtension.TriggerChangeTimeScale(mySlider.value);
            Debug.Log("Time scale is " + Time.timeScale);
        }
    }
}
