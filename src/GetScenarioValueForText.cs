using ValnoLor;
using UnityEngine;
using UnityEngine.UI;

// This script is for the debug tool in the top right-hand corner of the screen.
// It covers: 
// Model time
// Model Speed
// Scenario Time
// Scenario Progression etc
// Also a status line stating the current running state of the model, and what clinical scenario is running.
// It's very useful for debugging and controling the scenario from within the editor

[RequireComponent(typeof(Text))]
public class GetScenarioValueForText : MonoBehaviour
{
    public DummyScenarioImplementor myDSI;
    private Text myText;
    public string Value_For_Scenario = "status";

    private void Start()
    {
        if(myDSI == null)
        {
            myDSI = FindObjectOfType<DummyScenarioImplementor>();
        }

        myText = gameObject.GetComponent<Text>();
    }

    private void Update()
    {
        if (myDSI != null && myText != null)
        {
            string cstrOutput = string.Empty;
            // Value_For_Scenario selects which readout this text shows. Unknown keys leave the
            // text unchanged.
            switch (Value_For_Scenario)
            {
                case "status":

                    cstrOutput = myDSI.GetStatus();

                   break;
                case "modelt":

                    float iTime = myDSI.GetModelTime();
                    // Seconds in, shown as mm:ss. For example 125 s gives minutes 2 and seconds 5,
                    // shown as "02:05". Minutes are not wrapped into hours.
                    float seconds = Mathf.Floor(iTime % 60);
                    float minutes = Mathf.Floor(iTime / 60);
                    cstrOutput = "Model Time: " + string.Format("{0:00}:{1:00}", minutes, seconds);

                    break;

                case "models":
                    cstrOutput = "Model Speed: " + myDSI.GetModelSpeed().ToString();

                    break;

                case "scenariot":
                    float i_scenario_time = myDSI.GetScenarioRuntime();
                    float m_seconds = Mathf.Floor(i_scenario_time % 60);
                    float m_minutes = Mathf.Floor(i_scenario_time / 60);
                    cstrOutput = "Scenario Run Time: " + string.Format("{0:00}:{1:00}", m_minutes, m_seconds);

                    break;
                case "progression":
                    int pm = myDSI.GetProgressionState();
                    if (pm == (int)eProgressionMode.Automatic)
                    {
                        cstrOutput = "Progression Automatic";
                    }
                    else if (pm == (int)eProgressionMode.Manual)
                    {
                        cstrOutput = "Progression Manual";
                    }

                   break;

                default:
                    //No Argument assigned make no change to the interface string output
                   break;
            }

            // An empty result, such as an unknown progression state, keeps the last text shown.
            if (cstrOutput != null && cstrOutput != string.Empty)
            {
                myText.text = cstrOutput;
            }
        }
    }
}
