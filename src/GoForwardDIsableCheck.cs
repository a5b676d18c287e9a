using UnityEngine;
using UnityEngine.UI;

//Script for a button in the new scenario screen, that disables/enables the button when a limit is reached.
public class GoForwardDIsableCheck : MonoBehaviour
{
    private Button myButton;
    public int iMax = 1;

    public bool bCheckMe = true;

    // Use this for initialization
    void Start()
    {
        // Grab the reference immediately
        if (myButton == null)
        {
            myButton = gameObject.GetComponent<Button>();
        }
    }
    // Update is called once per frame
    void Update()
    {
        if (myButton != null)
        {
            if (bCheckMe == true)
            {
                // iMax is recomputed every frame from the chapter count, so the inspector value is
                // overwritten. With 5 chapters, forward is disabled at chapter 4.
                iMax = VentilatorLogic.Instance.patientModel.getChapterCount() - 1;
                if (myButton.interactable == false && VentilatorLogic.Instance.patientModel.getCurrentChapter() < iMax && VentilatorLogic.Instance.RunModeActive == RunMode.Running)
                {
                    myButton.interactable = true;
                }
                else if (myButton.interactable == true && VentilatorLogic.Instance.patientModel.getCurrentChapter() >= iMax && VentilatorLogic.Instance.RunModeActive == RunMode.Running)
                {
                    myButton.interactable = false;
                }
                else if (myButton.interactable == true && VentilatorLogic.Instance.RunModeActive == RunMode.Standby)
                {
                    myButton.interactable = false;
                }
            }
        }
    }
}
