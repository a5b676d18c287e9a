/*
 * Runs the inspiratory and expiratory hold maneuvers in the UI. StartHoldManeuver records which
 * maneuver (1 or 2), swaps in the red active buttons and asks the parameter logic to start it. The
 * start events then begin a ten-second fill-bar coroutine and enable the stop button, and the end
 * events restore the buttons once the hold is cancelled or has run long enough. maneuverID, the
 * running flag, the cancel flag and f_timer are shared across these calls.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

public class HoldManager : MonoBehaviour
{
	//UI BUTTONS
	[SerializeField] private Button btn_inspHold = null;
	[SerializeField] private Button btn_expHold = null;
	[SerializeField] private Button btn_inspHold_active = null;
	[SerializeField] private Button btn_expHold_active = null;
	[SerializeField] private Button btn_trendCursor = null;

	//UI OBJECTS
	[SerializeField] private Image img_maneuverFillBar = null;
	[SerializeField] private Text txt_secondsCount = null;
	[SerializeField] private GameObject go_fillBar = null;
	[SerializeField] private GameObject go_clickBlockerRegular = null;
	[SerializeField] private GameObject go_toolsContainer = null;

	private Coroutine cor_holdManeuver = null;
	private bool b_isManeuverRunning = false;
	private bool b_cancel = false;
	private int maneuverID;
	/// <summary>
	/// Counts the displayed seconds; starts at 1 and is set back to 1 after each stop.
	/// </summary>
	private float f_timer = 1f;

	private void Start()
	{
		// INITIALIZE SECONDS COUNT
		txt_secondsCount.text = string.Empty;
		img_maneuverFillBar.fillAmount = 0f;

		// Inspiratory and expiratory events share the same handlers; maneuverID decides which stop
		// button is enabled.
		EventSystemExtension.StartInspHold.AddListener(OnStartHoldManeuver);
		EventSystemExtension.StartExpHold.AddListener(OnStartHoldManeuver);
		EventSystemExtension.EndInspHold.AddListener(OnStopHoldManeuver);
		EventSystemExtension.EndExpHold.AddListener(OnStopHoldManeuver);
	}

	private void OnDestroy()
	{
		EventSystemExtension.StartInspHold.RemoveListener(OnStartHoldManeuver);
		EventSystemExtension.StartExpHold.RemoveListener(OnStartHoldManeuver);
		EventSystemExtension.EndInspHold.RemoveListener(OnStopHoldManeuver);
		EventSystemExtension.EndExpHold.RemoveListener(OnStopHoldManeuver);
	}

	public void StartHoldManeuver(int maneuver)
	{
		maneuverID = maneuver;

		// TOGGLE BUTTON OBJECT VISIBILITY (REGULAR BUTTON >> RED ACTIVE BUTTON)
		btn_inspHold.gameObject.SetActive(false);
		btn_expHold.gameObject.SetActive(false);
		btn_inspHold_active.gameObject.SetActive(true);
		btn_expHold_active.gameObject.SetActive(true);

		// SET RED ACTIVE BUTTON INTERACTIVE FALSE
		btn_inspHold_active.interactable = false;
		btn_expHold_active.interactable = false;

		if (maneuverID.Equals(1))
		{
			VentilatorLogic.Instance.parameterLogic.StartManeuver_InspHold();
		}
		else if (maneuverID.Equals(2))
		{
			VentilatorLogic.Instance.parameterLogic.StartManeuver_ExpHold();
		}
	}

	private void OnStartHoldManeuver()
	{
		// Repeated start events while a hold is running are ignored.
		if (!b_isManeuverRunning)
		{
			img_maneuverFillBar.fillAmount = 0;
			go_fillBar.SetActive(true);

			if (cor_holdManeuver != null)
				StopCoroutine(cor_holdManeuver);

			cor_holdManeuver = StartCoroutine(HoldManeuverCoroutine());

			b_isManeuverRunning = true;

			// ENABLE STOP BUTTON
			if (maneuverID.Equals(1))
				btn_inspHold_active.interactable = true;
			else
				btn_expHold_active.interactable = true;
		}
	}

	public void CancelHoldManeuver()
	{
		VentilatorLogic.Instance.parameterLogic.CancelManeuver();
		// Lets the next OnStopHoldManeuver call pass its time check, however early it comes.
		b_cancel = true;
	}

	public void OnStopHoldManeuver()
	{
		// Without a cancel, an end event is ignored until f_timer passes 2.5. That takes two
		// coroutine ticks (1 to 2 to 3, about two seconds); an earlier end leaves the hold state
		// and buttons as they are.
		if (b_cancel || f_timer > 2.5f)
		{
			if (cor_holdManeuver != null)
				StopCoroutine(cor_holdManeuver);

			go_fillBar.SetActive(false);

			// TOGGLE BUTTON OBJECT VISIBILITY (REGULAR BUTTON << RED ACTIVE BUTTON)
			btn_inspHold.gameObject.SetActive(true);
			btn_expHold.gameObject.SetActive(true);
			btn_inspHold_active.gameObject.SetActive(false);
			btn_expHold_active.gameObject.SetActive(false);

			// INVOKE EVENT TO START PARAMETER TREND UPDATE
            btn_trendCursor.onClick.Invoke();

			// DISABLE CLICK BLOCKER AND TOOLS CONTAINER
			go_clickBlockerRegular.SetActive(false);
			go_toolsContainer.gameObject.SetActive(false);

			// UPDATE SECONDS COUNT
			txt_secondsCount.text = string.Empty;
			b_isManeuverRunning = false;
			b_cancel = false;
			// Resetting the timer makes the next hold count from 1 and rearms the 2.5 check.
			f_timer = 1f;
		}
	}

	private IEnumerator HoldManeuverCoroutine()
	{
		float fillAmount = 0;

		// Runs ten ticks, one second apart: the text shows 1 to 10 and the fill rises by 0.1 each
		// tick to about 1.
		while (f_timer < 11)
		{
			yield return new WaitForSeconds(1f);

			// UDPATE FILL AMOUNT VALUE
			fillAmount += 0.1f;

			// UPDATE FILLING BAR
			img_maneuverFillBar.fillAmount = fillAmount;

			// UPDATE SECONDS COUNTER
			txt_secondsCount.text = f_timer.ToString();
			f_timer++;

			yield return null;
		}

		yield return null;
	}
}
