using RENROTRO.Interfaces;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Makes the button interactable only while the ventilator is running
/// </summary>
public class ButtonInteractableVentRunning : MonoBehaviour
{
	private Button myButton;

	// Use this for initialization
	void Start ()
	{
		myButton = this.gameObject.GetComponent<Button>();

	}
	
	// Update is called once per frame
	void Update ()
	{
		if (myButton != null)
		{
			// Only Running and Standby are handled; in any other run mode the button keeps its
			// state.
			if(!myButton.interactable && VentilatorLogic.Instance.RunModeActive == RunMode.Running)
			{
				myButton.interactable = true;
			}
			else if (myButton.interactable && VentilatorLogic.Instance.RunModeActive == RunMode.Standby)
			{
				myButton.interactable = false;
			}
		}
	}
}
