using ValnoLor;
using UnityEngine;
using UnityEngine.UI;

//This is accessed when the user goes into either the Clinical Scenarios panel or tap's clinical scenario button on the left panel (while this panel is active)
//to open the clinical scenarios panel. The timer begins when the user chooses the scenario, the values are the model time, and not real world time.
public class GetScenarioTime : MonoBehaviour
{
    private Text ScenarioTimeText;

    //Sets the text box to review it's timer on the clinical scenario panel
    private void Start()
    {
        ScenarioTimeText = gameObject.GetComponent<Text>();
    }

    //Every update call it gets the model time, and converts it to hours/minutes so it can be display on screen
    private void FixedUpdate()
    {
        if (ScenarioTimeText != null)
        {
            // Model time is in seconds. For example 5400 s gives 90 minutes, which becomes 1 hour
            // and 30 minutes, shown as "01:30".
            float floatTime = VentilatorLogic.Instance.patientModel.getScenarioTime();
            float Minutes = Mathf.Floor(floatTime / 60);
            float hours = 0;
            if (Minutes >= 60)
            {
                hours = Mathf.Floor(Minutes / 60);
                Minutes %= 60;
            }
            ScenarioTimeText.text = string.Format("{0:00}:{1:00}", hours, Minutes);
        }
    }
}
