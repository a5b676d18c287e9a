/*
 * Shows the ideal body weight info parameter as text. Start falls back to a Text and a
 * TextMeshProUGUI on the same object when those labels aren't assigned, registers for changes and
 * runs the handler once. Every change with a value event writes the same string to each of the
 * four labels that is set, and OnDestroy unregisters.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;

public class IdealBodyWeight : MonoBehaviour
{
	public Text IBWLabel;
    public TextMeshProUGUI altIBWLabel;

    public Text virtualIBWLabel;
    public TextMeshProUGUI altVirtualIBWLabel;

	private InfoParameter m_param;

	private void Start()
	{
		if (!IBWLabel)
			IBWLabel = this.gameObject.GetComponent<Text>();

		if (!altIBWLabel)
            altIBWLabel = this.gameObject.GetComponent<TextMeshProUGUI>();
                
		m_param = VentilatorLogic.Instance.parameterLogic.GetInfo(InfoParameterID.IBW);
		m_param.registerEventHandler(OnParameterChanged);

		OnParameterChanged(m_param,ParameterEvents._ANY);
	}

	private void OnDestroy()
	{
		if (m_param != null)
			m_param.removeEventHandler(OnParameterChanged);
		
		m_param = null;
	}

	private void OnParameterChanged(Parameter sender, ParameterEvents events)
	{
		if (events.contains(ParameterEvents.VALUE))
		{
			// The sender is the parameter registered in Start, so its string is the IBW value.
			string updatedString = sender.GetCurrentValueString();

			if (IBWLabel)
			{
				IBWLabel.text = updatedString;
			}

			if (altIBWLabel)
			{
				altIBWLabel.text = updatedString;
			}      
            
            if (virtualIBWLabel)
            {
                virtualIBWLabel.text = updatedString;
            }
            if (altVirtualIBWLabel)
            {
                altVirtualIBWLabel.text = updatedString;
            }
		}
	}
}
