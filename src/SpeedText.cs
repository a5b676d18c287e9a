/*
 * Shows a warning text while the game runs at a high time scale, and removes this component when
 * no text is assigned.
 */
using UnityEngine;
using UnityEngine.UI;

public class SpeedText : MonoBehaviour
{
    public Text SpeedDisplayWarning;
    // Use this for initialization
    void Start()
    {
        if (SpeedDisplayWarning == null)
        {
            // Destroy is deferred to the end of the frame, so the log below still runs.
            Destroy(this);
            Debug.LogError("Speed warning text not referenced", this.gameObject);
        }
    }

    // Update is called once per frame
    void Update()
    {
        if (SpeedDisplayWarning != null)
        {
            // The gap between 5.5 and 5.4 stops flicker near the threshold; at 5.45 the warning
            // keeps its current state.
            if (SpeedDisplayWarning.enabled == false && Time.timeScale >= 5.5f)
            {
                SpeedDisplayWarning.enabled = true;
            }
            else if (SpeedDisplayWarning.enabled == true && Time.timeScale < 5.4f)
            {
                SpeedDisplayWarning.enabled = false;
            }
        }
    }
}
