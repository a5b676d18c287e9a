/*
 * Shows the time scale as a whole number between a prefix and suffix on this object's Text,
 * refreshed by the time-scale event, on enable and on pause toggles.
 */
using UnityEngine;
using UnityEngine.UI;

public class ChangeTextWithTimeScale : MonoBehaviour {

    private Text myText;
    public string preString = string.Empty;
    public string postString = string.Empty;

    void Start ()
    {
        if (myText == null)
        {
            myText = gameObject.GetComponent<Text>();
        }

        if (myText != null)
        {
            // The "0" format rounds to a whole number, so a scale of 1.8 shows as "2".
            myText.text = preString + Time.timeScale.ToString("0") + postString;

            // The listener is added only when a Text exists, matching the guard on removal in
            // OnDestroy.
            EventSystemExtension.ChangeTimeScale.AddListener(CatchTimeChangeForText);
        }
    }


    private void OnEnable()
    {
        // On first enable this runs before Start, while myText is still null, so it does nothing
        // then.
        CatchTimeChangeForText(Time.timeScale);
    }

    void OnDestroy()
    {
        if (myText != null)
        {
            EventSystemExtension.ChangeTimeScale.RemoveListener(CatchTimeChangeForText);
        }
    }

    public void ChangeTextWithPauseToggle(bool paused)
    {
         if (paused)
        {
            // While paused the label shows 0 instead of the stored time scale.
            CatchTimeChangeForText(0f);
        }
        else
        {
            CatchTimeChangeForText(Time.timeScale);
        }
    }

    /// <summary>
    /// Updates text with given Time string
    /// </summary>
    private void CatchTimeChangeForText(float timeChange)
    {
        if (myText != null)
        {
            myText.text = preString + timeChange.ToString ("0") + postString;
        }


     }
	
}
