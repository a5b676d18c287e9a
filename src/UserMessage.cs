/*
 * Shows a translated message by activating the first child. Update then hides that child once
 * Time.time passes the moment SetActiveAndSetText ran plus DisplayMessageTime scaled by
 * Time.timeScale.
 */
using UnityEngine;
using UnityEngine.UI;

public class UserMessage : MonoBehaviour
{
    public Text myText;
    public float DisplayMessageTime = 2.0f;
    private float adjustedTimeWait;
    private float enableTime;


    public void SetActiveAndSetText(string nMessage)
    {
        enableTime = Time.time;
        adjustedTimeWait = (DisplayMessageTime * Time.timeScale);
        if (myText != null && GUITranslationTable.Instance != null)
        {
            myText.text = GUITranslationTable.Instance.GetTextByID(nMessage);   
        }
        this.transform.GetChild(0).gameObject.SetActive(true);
    }

    private void Update()
    {
        // Recomputed every frame, so a 2-second display at timeScale 0.5 waits 1 second of
        // Time.time.
        adjustedTimeWait = DisplayMessageTime * Time.timeScale;
        float newTime = enableTime + adjustedTimeWait;
        if (Time.time > newTime)
        {
            this.transform.GetChild(0).gameObject.SetActive(false);
        }
    }
}
