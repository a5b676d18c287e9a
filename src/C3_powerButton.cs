/*
 * Switches a group of UI objects on and off depending on the ventilator's run mode. In standby, a
 * click or TurnOffAndOn flips each object's active state. While running, they only set standby and
 * leave the objects untouched, so a second click is needed to toggle them.
 */
using UnityEngine;
using UnityEngine.EventSystems;


/// <summary>
/// references UI os on/off values
/// </summary>
public class C3_powerButton : MonoBehaviour, IPointerClickHandler
{
	public GameObject[] toggleObjects;

	public void TurnOn()
	{
		if(VentilatorLogic.Instance.RunModeActive == RunMode.Standby)
		{
			foreach (GameObject obj in toggleObjects)
			{
				obj.SetActive(true);
			}
        }
	}

	public void TurnOff()
	{

		if (VentilatorLogic.Instance.RunModeActive == RunMode.Running)
		{
			// TurnOff hides the objects in either mode; only when running does it also put the
			// ventilator into standby first.
			VentilatorLogic.Instance.SetModeStandby();

			foreach (GameObject obj in toggleObjects)
			{
				obj.SetActive(false);
			}
		}
		else
		{
			foreach (GameObject obj in toggleObjects)
			{
				obj.SetActive(false);
			}
        }
	}


	/// <summary>
	/// Toggles the UI objects while in standby, otherwise sets the ventilator to standby
	/// </summary>
	public void TurnOffAndOn()
	{
		if (VentilatorLogic.Instance.RunModeActive == RunMode.Standby)
		{
			foreach (GameObject obj in toggleObjects)
			{
				// Each object flips on its own state, so objects that start out of step stay out
				// of step.
				obj.SetActive(!obj.activeSelf);
			}
        }

        else
		{
            VentilatorLogic.Instance.SetModeStandby();
		}
	}


	public void OnPointerClick(PointerEventData eventData)
	{
		if (VentilatorLogic.Instance.RunModeActive == RunMode.Standby)
		{
			foreach (GameObject obj in toggleObjects)
			{
				obj.SetActive(!obj.activeSelf);
			}
		}
		else
		{
			VentilatorLogic.Instance.SetModeStandby();
		}
	}
}
