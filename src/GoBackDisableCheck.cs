using UnityEngine;
using UnityEngine.UI;

//Script for a button in the new scenario screen, that disables/enables the button when a limit is reached.
public class GoBackDisableCheck : MonoBehaviour
{
    private Button myButton;
    public int iMin = 1;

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
                // Back is enabled only while Running and above iMin. In Standby it is always
                // disabled. The interactable guards write only when the state actually changes.
                if (myButton.interactable == false && VentilatorLogic.Instance.patientModel.getCurrentChapter() > iMin && VentilatorLogic.Instance.RunModeActive == RunMode.Running)
                {
                    myButton.interactable = true;
                }
                else if (myButton.interactable == true && VentilatorLogic.Instance.patientModel.getCurrentChapter() <= iMin && VentilatorLogic.Instance.RunModeActive == RunMode.Running)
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
