/*
 * Shows only the buttons a ventilation mode lists and hides all others. CallAfterButtonList reads
 * the active mode name, or the virtual one when bVirtual is set, hides every configured button,
 * then finds the mode's entry by exact name and shows each button type it lists. BTN_TI_OR_I2E
 * resolves to the BTN_IE button under the I2E_PAUSE timing philosophy and to BTN_TI otherwise.
 * Each shown button is activated at once and again 0.01 s later by a coroutine.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class TurnOnDisabledAbsentForModes : MonoBehaviour
{
	public enum Buttons{
		BTN_RATE, 
		BTN_VT, 
		BTN_PCONTROL, 
		BTN_TI_OR_I2E, 
		BTN_TI, 
		BTN_IE, 
		BTN_NONE
	};

	[System.Serializable]
	public class ModeToButtonsClass{
		public string str_modeName= string.Empty;
		public List<Buttons> list_buttonsToActivate = new List<Buttons>();
	}

	[System.Serializable]
	public class ButtonClass{
		public GameObject go_button;
		public Buttons enum_btnType = Buttons.BTN_NONE;
	}

	[SerializeField]
	private bool bVirtual;

	[SerializeField]
	private List<ModeToButtonsClass> list_modeButtons = new List<ModeToButtonsClass>();

	[SerializeField]
	private List <ButtonClass> list_buttons = new List <ButtonClass>();

	public void CallAfterButtonList()
	{
		string modeNameToCheck = string.Empty;
		if (bVirtual) {
			modeNameToCheck = VentilatorLogic.Instance.parameterLogic.VirtualVentilationMode.name;
		} else {
			modeNameToCheck = VentilatorLogic.Instance.parameterLogic.ActiveVentilationMode.name;
		}
		VentBackend.VentConfigTimingPhilosophy tp = VentilatorLogic.Instance.ventModel.getTimingPhilosophy ();
		foreach (ButtonClass btn in list_buttons)
		{
			btn.go_button.SetActive(false);      
		}
		// An unmatched mode name leaves every button hidden.
		ModeToButtonsClass actMode = list_modeButtons.Find(entry => entry.str_modeName.Equals(modeNameToCheck));
		if (actMode != null) {
			foreach (Buttons buttonToActivate in actMode.list_buttonsToActivate) {
				ButtonClass tmpClass = null;
				if (buttonToActivate.Equals (Buttons.BTN_TI_OR_I2E)) { // activate "-" button also != null
					if (tp.Equals (VentBackend.VentConfigTimingPhilosophy.I2E_PAUSE)) { // I:E
						tmpClass = list_buttons.Find (entry => entry.enum_btnType.Equals (Buttons.BTN_IE));
					} else { // Ti
						tmpClass = list_buttons.Find (entry => entry.enum_btnType.Equals (Buttons.BTN_TI));
					}
				} else {
					tmpClass = list_buttons.Find (entry => entry.enum_btnType.Equals (buttonToActivate));
				}
				tmpClass.go_button.SetActive(true);
                StartCoroutine(DelayedActivate(tmpClass.go_button));
			}
		}
	}

    /// <summary>
    /// Activates the button again after 0.01 s; StartCoroutine needs this component's object to be
    /// active.
    /// </summary>
    private IEnumerator DelayedActivate(GameObject go) {
        yield return new WaitForSeconds(0.01f);
        go.SetActive(true);
        yield return null;
    }
}
