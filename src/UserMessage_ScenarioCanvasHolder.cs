/*
 * Shows a translated message on the first child of this scenario canvas holder. Each frame, Update
 * hides that child once Time.time exceeds the activation time plus DisplayMessageTime scaled by
 * Time.timeScale.
 */
using UnityEngine;
using UnityEngine.UI;

public class UserMessage_ScenarioCanvasHolder : MonoBehaviour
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
        // Recomputed every frame from the current timeScale; e.g. 2 seconds at timeScale 0.5 gives
        // a 1-second wait.
        adjustedTimeWait = DisplayMessageTime * Time.timeScale;
        float newTime = enableTime + adjustedTimeWait;
        if (Time.time > newTime)
        {
            this.transform.GetChild(0).gameObject.SetActive(false);
        }
    }
}
