/*
 * A click on this UI element switches to scenario 1, but only while the patient model is still in
 * the default scenario; an unassigned implementor is looked up in the scene.
 */
using UnityEngine;
using UnityEngine.EventSystems;


public class DefaultScenarioOnClick : MonoBehaviour, IPointerClickHandler
{
    public DummyScenarioImplementor SceneScenarioImplementor;

	void Start ()
    {
        if (SceneScenarioImplementor == null)
        {
            SceneScenarioImplementor = FindObjectOfType<DummyScenarioImplementor>();
        }
	}

    public void OnPointerClick (PointerEventData eventData)
    {
        if(SceneScenarioImplementor != null && VentilatorLogic.Instance.patientModel.getCurrentScenario() == Scenario.Scenario_default)
        {
            SceneScenarioImplementor.SetScenario(1);
        }
    }
}
