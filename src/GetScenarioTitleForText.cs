using System.Collections.Generic;
using ValnoLor;
using UnityEngine;
using UnityEngine.UI;
using System.Linq;

//Gets any active scenario title and displays it in the associated text box under the timer on the clinical scenario panel the user reaches when they tap
//the clinical scenario tab/button on the left instrument panel.
public class GetScenarioTitleForText : MonoBehaviour
{
    private DummyScenarioImplementor DSImp;
    private Text TitleText;

    //Some utility function to setup some data before anything is called for example some of the variables get assigned in the inspector,
    //and some functions in this script need reference them when they are called. if this function was not called on the first run of the
    //clinical scenario panel we would get a null reference exception.
    private void Start()
    {
        if(DSImp == null)
        {
            DSImp = FindObjectOfType<DummyScenarioImplementor>();
        }
        if(TitleText == null)
        {
            TitleText = gameObject.GetComponent<Text>();
        }
        SetTextToScenarioTitle();
    }

    //Refreshes the title every time the panel is enabled.
    private void OnEnable()
    {
        SetTextToScenarioTitle();
    }

    //Retrieves the scenario title from the ventilator model and assigns it to our text box's text property. DSImp is an ol implementor that is checked first.
    public void SetTextToScenarioTitle()
    {
        if (TitleText != null)
        {
            // With no DummyScenarioImplementor in the scene, the title comes from the model's list
            // of names, indexed by the current scenario number. The number must be a valid index
            // into that list.
            if(DSImp == null)
            {
                //VentilatorLogic.Instance.patientModel.getCurrentScenario() returns the scenario number then printScenarioNames(); reurns the names and location in a list
                int iScenarioNum = VentilatorLogic.Instance.patientModel.getCurrentScenario();
                List<string> stringScenarios = VentilatorLogic.Instance.patientModel.printScenarioNames();

                //assign the scneario title from the list of names to scenario title
                TitleText.text = stringScenarios[iScenarioNum];
            }
            else
            {
                TitleText.text = DSImp.GetActiveScenarioDisplayName();
            }
        }
    }
}
