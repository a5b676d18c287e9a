using UnityEngine;
using UnityEngine.UI;

public class ChangeTimeSlider : MonoBehaviour {

    public Slider mySlider;

	public void ChangeTimeScaleWithSlider()
    {
        // This only logs the current scale. The slider's value is not applied.
        if (mySlider != null)
        {
            Debug.Log("Time scale is " + Time.timeScale);
        }
    }
}
