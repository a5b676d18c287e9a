/*
 * Polls the patient model's chapter each fixed step and, when it differs from the cached one,
 * shows a "Chapter: current/total" message.
 */
using UnityEngine;
using UnityEngine.UI;

public class ChapterChangeMessage : MonoBehaviour {

    public UserMessage myUM;
    private string messageForChapChange = "Chapter: ";
    public int currentChap;

	// Use this for initialization
	void Start () {
        currentChap = VentilatorLogic.Instance.patientModel.getCurrentChapter();
	}


    private void OnEnable()
    {
        // Re-reading on enable keeps a change made while disabled from showing a message on
        // return.
        currentChap = VentilatorLogic.Instance.patientModel.getCurrentChapter();
    }

    void FixedUpdate () {
        if (VentilatorLogic.Instance.patientModel.getCurrentChapter() != currentChap)
        {
            currentChap = VentilatorLogic.Instance.patientModel.getCurrentChapter();
            ShowChapterMessage();
        }
	}

    void ShowChapterMessage()
    {
        if (myUM != null)
        {
            // The count minus one is shown as the total, so with 5 chapters chapter 3 shows as
            // "Chapter: 3/4".
            int totalC = VentilatorLogic.Instance.patientModel.getChapterCount() - 1;
            myUM.SetActiveAndSetText(messageForChapChange + VentilatorLogic.Instance.patientModel.getCurrentChapter().ToString() + "/" + totalC.ToString());
        }
    }
}
