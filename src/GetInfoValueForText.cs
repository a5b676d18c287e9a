/*
 * Mirrors one info parameter's current value string into a Text on the same object or, failing
 * that, a TextMeshProUGUI. Start looks the parameter up by paramId, registers a change handler and
 * runs it once so the text can be filled, and OnDestroy removes the handler.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class GetInfoValueForText : MonoBehaviour
{
	public InfoParameterID paramId;

	private Text textForOutPut;
	private TextMeshProUGUI altTextForOutPut;
	private InfoParameter m_Parameter;

	private void Start()
	{
		// ASSIGN TEXTFIELD
		if (textForOutPut == null)
			textForOutPut = this.gameObject.GetComponent<Text>();

		// TextMeshProUGUI is looked up only when no Text is found, so a Text wins if both exist.
		if (textForOutPut == null)
			altTextForOutPut = this.gameObject.GetComponent<TextMeshProUGUI>();

		// SUBSCRIBE TO PARAMETERCHANGE EVENT
		if (m_Parameter != null)
			m_Parameter.removeEventHandler(onParameterChanged);

		m_Parameter = VentilatorLogic.Instance.parameterLogic.GetInfo(paramId);
		m_Parameter.registerEventHandler(onParameterChanged);

		onParameterChanged(m_Parameter, ParameterEvents._ANY);
	}

	private void OnDestroy()
	{
		// UNSUBSCRIBE EVENTS
		if (m_Parameter != null)
		{
			m_Parameter.removeEventHandler(onParameterChanged);
			m_Parameter = null;
		}
	}

	private void onParameterChanged(Parameter sender, ParameterEvents events)
	{
		// UPDATE TEXT FIELD WITH CURRENT VALUE
		if (events.contains(ParameterEvents.VALUE))
		{
			// Events without VALUE leave the text unchanged.
			if (textForOutPut)
				textForOutPut.text = m_Parameter.GetCurrentValueString();
			else if(altTextForOutPut)
				altTextForOutPut.text = m_Parameter.GetCurrentValueString();
		}
	}
}
