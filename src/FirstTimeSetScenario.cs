/*
 * Switches the patient model from scenario 0 to scenario 1, on the first click only; later calls
 * see clicked above zero and do nothing.
 */
using UnityEngine;

public class FirstTimeSetScenario : MonoBehaviour
{
    int clicked;

    public void FirstClickSelectFirst()
    {
        if (clicked <= 0)
        {
            if (VentilatorLogic.Instance.patientModel.getCurrentScenario() == 0)
            {
                Debug.Log("SELECT FIRST");
                VentilatorLogic.Instance.patientModel.selectScenario(1);
            }

            clicked++;
        }
    }
}
