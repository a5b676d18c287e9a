/*
 * Edits the patient model's custom float setting "xm" through two mirrored sliders (one in a
 * custom panel, one in a scene menu), +/- buttons and a key chord. While the run mode is not
 * Running, changes go to the model at once. While Running, a ghost handle marks the model value;
 * after a delay, a coroutine walks the model toward the slider target in fixed steps with the
 * sliders blocked. b_isSliderUsable, f_curIncrement and the two coroutine handles are shared by
 * these paths, and OnReset returns them to idle.
 */
using Assets.Scripts;
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

public class MetabolicRateEditor : MonoBehaviour
{
	[Header("CUSTOM ELEMENTS")]
	[SerializeField] private Text txt_curValue = null;
	[SerializeField] private Text txt_curVirtualValue = null;
	[SerializeField] private Slider sli_mySlider = null;
	[SerializeField] private GameObject go_sliHandle = null;
	[SerializeField] private GameObject go_sliGhostHandle = null;
	[SerializeField] private GameObject go_blocker = null;

	[Space]
	[Header("SCENE ELEMENTS MENU")]
	[SerializeField] private Text txt_scene_curValue = null;
	[SerializeField] private Text txt_scene_curVirtualValue = null;
	[SerializeField] private Slider sli_scene_mySlider = null;
	[SerializeField] private GameObject go_scene_sliHandle = null;
	[SerializeField] private GameObject go_scene_sliGhostHandle = null;
	[SerializeField] private GameObject go_scene_blocker = null;

	[Space]
	[Header("Tweakable values")]
	[SerializeField] private float f_increaseIncrement = 0f;
	[SerializeField] private float f_decreaseIncrement = 0f;
	[SerializeField] private float f_delayBeforeApply = 0f;
	[SerializeField] private float f_stepTime = 0f;
	/// <summary>
	/// Values reached through +/- increments are clamped into this range.
	/// </summary>
	[SerializeField] private float f_maxValue = 0.3f;
	[SerializeField] private float f_minValue = -0.3f;
	/// <summary>
	/// Sum of pending +/- presses; applied by OnSlider_Changed and cleared by OnReset.
	/// </summary>
	float f_curIncrement = 0f;
	float f_currentdelayTimer = 0f;
	string str_modToChange = "xm";
	/// <summary>
	/// Cleared while handles and values are moved in code, so the slider handlers do nothing if
	/// those moves fire them.
	/// </summary>
	bool b_isSliderUsable = true;
	Coroutine cor_applyChanges = null;
	Coroutine cor_updateMetabolicRate = null;
	/// <summary>
	/// Set from the end of the apply delay until OnReset, and blocks the key chord meanwhile.
	/// </summary>
	bool b_isUpdatingMetabolicRate = false;

	[Space]
	[SerializeField] private KeyCode key_base = KeyCode.M;
	[SerializeField] private KeyCode key_increase = KeyCode.UpArrow;
	[SerializeField] private KeyCode key_decrease = KeyCode.DownArrow;

	private void OnEnable()
	{
		// Each time the object is enabled, the sliders are resynced to the model and the idle
		// state is restored.
		RefreshValue();
	}

	/// <summary>
	/// REFRESHES THE VALUES FOR MR
	/// </summary>
	public void RefreshValue()
	{
		// Both sliders take the model value so neither shows a stale position.
		float curVal = VentilatorLogic.Instance.patientModel.GetCustomModeSettingFloat(str_modToChange);
		sli_mySlider.value = curVal;
		sli_scene_mySlider.value = curVal;
		UpdateValue();
		OnReset();
	}

	private void Update()
	{
		bool _canUseKeys = true;

		//CHECK IF UPDATING IS ALREADY RUNNING
		if (b_isUpdatingMetabolicRate)
		{
			_canUseKeys = false;
		}

		// Holding key_base and pressing key_increase or key_decrease steps the value. isScene is
		// true while Running, so the scene slider's value is the one later applied.
		if (Input.GetKey(key_base) && _canUseKeys)
		{
			//Check for Increase
			if (Input.GetKeyDown(key_increase))
			{
				OnClick_Plus(VentilatorLogic.Instance.RunModeActive.Equals(RunMode.Running));
			}

			// CHECK FOR DECREASE
			else if (Input.GetKeyDown(key_decrease))
			{
				OnClick_Minus(VentilatorLogic.Instance.RunModeActive.Equals(RunMode.Running));
			}
		}
	}

	/// <summary>
	/// INCREASE THAT VALUE BYE!
	/// </summary>
	public void OnClick_Plus(bool isScene)
	{
		f_curIncrement += f_increaseIncrement;
		OnSlider_Changed(isScene);
	}

	/// <summary>
	/// DECREASE THAT VALUE BYE!
	/// </summary>
	public void OnClick_Minus(bool isScene)
	{
		// Adds rather than subtracts, so f_decreaseIncrement must be negative for a decrease.
		f_curIncrement += f_decreaseIncrement;
		OnSlider_Changed(isScene);
	}

	/// <summary>
	/// ON SLIDER CHANGING STATE
	/// </summary>
	public void OnSlider_Changing(float value)
	{
		// Any drag cancels a pending delayed apply, so only the latest release gets applied.
		if (b_isSliderUsable)
		{
			//STOP APPLY CHANGES DELAY
			if (cor_applyChanges != null)
				StopCoroutine(cor_applyChanges);

			DisplayVirtualValue(value);

			// Outside Running, the custom slider's value (not the argument) is written to the
			// model at once.
			if (!VentilatorLogic.Instance.RunModeActive.Equals(RunMode.Running))
				VentilatorLogic.Instance.patientModel.CustomModeSettingsFloat(str_modToChange, sli_mySlider.value);
		}
	}

	public void OnSlider_Changing_Scene(float value)
	{
		if (b_isSliderUsable)
		{
			//STOP APPLY CHANGES DELAY
			if (cor_applyChanges != null)
				StopCoroutine(cor_applyChanges);

			DisplayVirtualValue(value);

			// On the scene slider while Running, only the ghost is shown; the model changes later
			// through the delayed apply.
			if (VentilatorLogic.Instance.RunModeActive.Equals(RunMode.Running))
				DisplayGhost();
		}
	}

	/// <summary>
	/// ON SLIDER FINALISED VALUE CHANGE
	/// </summary>
	public void OnSlider_Changed(bool isScene)
	{
		if (b_isSliderUsable)
		{
			// CHECK IF CURRENT RUNMODE IS RUNNING OR NOT
			if (VentilatorLogic.Instance.RunModeActive.Equals(RunMode.Running))
			{
				// IF RUNNING, SET SLIDER TO STATIC GHOST SLIDER
				if (!Mathf.Approximately(f_curIncrement, 0f))
				{
					Debug.Log("CHANGED with +/-");
					b_isSliderUsable = false;

					float _curVal = VentilatorLogic.Instance.patientModel.GetCustomModeSettingFloat(str_modToChange);
					// Example: model 0.10 plus a pending 0.05 gives 0.15; with a pending 0.25 it
					// rounds to 0.35 and is clamped to 0.3.
					float _curSliderValue = Mathf.Clamp((float)System.Math.Round((_curVal + f_curIncrement), 2), f_minValue, f_maxValue);
					Debug.Log(_curSliderValue);
					sli_mySlider.value = _curSliderValue;
					sli_scene_mySlider.value = _curSliderValue;

					// The ghost handle goes to the model value while the normal handles stay on
					// the new target.
					DisplayGhost();
					b_isSliderUsable = true;
					DisplayVirtualValue(_curSliderValue);
				}

				//STOP APPLY CHANGES DELAY
				if (cor_applyChanges != null)
					StopCoroutine(cor_applyChanges);

				// While Running, every release or +/- press restarts the delay, so several quick
				// presses are applied as one walk.
				cor_applyChanges = StartCoroutine(ApplyChangesDelayCoroutine(isScene));
			}
			else
			{
				// MODIFY METABOLIC RATE
				if (!Mathf.Approximately(f_curIncrement, 0f))
				{
					b_isSliderUsable = false;

					float _curVal = VentilatorLogic.Instance.patientModel.GetCustomModeSettingFloat(str_modToChange);
					float _curSliderValue = Mathf.Clamp((float)System.Math.Round((_curVal + f_curIncrement), 2), f_minValue, f_maxValue);
					Debug.Log(_curSliderValue);
					// Outside Running, the incremented value is written straight to the model.
					VentilatorLogic.Instance.patientModel.CustomModeSettingsFloat(str_modToChange, _curSliderValue);
					sli_mySlider.value = _curSliderValue;
					sli_scene_mySlider.value = _curSliderValue;
				}

				// MAKE CURRENT SLIDERVALUE THE GHOST SLIDER VALUE
				float _curRealVal = VentilatorLogic.Instance.patientModel.GetCustomModeSettingFloat(str_modToChange);
				// Both sliders are reset to the model value, so any drag value that was not
				// written to the model is discarded.
				sli_mySlider.value = _curRealVal;
				sli_scene_mySlider.value = _curRealVal;

				// UPDATE THE VALUE
				UpdateValue();
				OnReset();
			}
		}
		else
		{
			Debug.Log("CHANGED but NOT usable. " + f_curIncrement);
		}
	}

	#region GHOST
	private void DisplayGhost()
	{
		// The ghost and normal handles are swapped in as handleRect, so a value set while the
		// ghost is assigned moves only the ghost. Here the ghost lands on the model value and the
		// normal handle goes back to the previous scene slider value.
		b_isSliderUsable = false;

		float _newSlidVal = VentilatorLogic.Instance.patientModel.GetCustomModeSettingFloat(str_modToChange);
		float _oldSlidVal = sli_scene_mySlider.value;

		go_sliGhostHandle.SetActive(true);
		go_scene_sliGhostHandle.SetActive(true);
		sli_mySlider.handleRect = go_sliGhostHandle.transform as RectTransform;
		sli_scene_mySlider.handleRect = go_scene_sliGhostHandle.transform as RectTransform;

		sli_scene_mySlider.value = _newSlidVal;

		sli_mySlider.handleRect = go_sliHandle.transform as RectTransform;
		sli_scene_mySlider.handleRect = go_scene_sliHandle.transform as RectTransform;

		sli_scene_mySlider.value = _oldSlidVal;

		b_isSliderUsable = true;
	}
	#endregion

	#region UpdateValue
	public void UpdateValue()
	{
	}
	#endregion

	#region VIRTUAL
	public void DisplayVirtualValue(float value)
	{
	}

	public void HideVirtualValue()
	{
		txt_curVirtualValue.gameObject.SetActive(false);
		txt_scene_curVirtualValue.gameObject.SetActive(false);
	}
	#endregion

	//DELAY BEFORE VALUE UPDATE
	public IEnumerator ApplyChangesDelayCoroutine(bool isScene)
	{
		// Counts down unscaled time, so the delay is not slowed or stopped by Time.timeScale.
		f_currentdelayTimer = f_delayBeforeApply;

		while (f_currentdelayTimer > 0)
		{
			f_currentdelayTimer -= Time.unscaledDeltaTime;
			yield return null;
		}

		// From here on, the key chord is blocked and slider input is ignored until OnReset.
		b_isUpdatingMetabolicRate = true;

		// SET SLIDER NOT USABLE
		b_isSliderUsable = false;
		HideVirtualValue();

		float curValue = VentilatorLogic.Instance.patientModel.GetCustomModeSettingFloat(str_modToChange);

		if (cor_updateMetabolicRate != null)
			StopCoroutine(cor_updateMetabolicRate);

		// The target is read from whichever slider started the change; yielding on the new
		// coroutine keeps this one alive until the walk finishes.
		yield return cor_updateMetabolicRate = StartCoroutine(UpdateMetabolicRateCoroutine(isScene ? sli_scene_mySlider.value : sli_mySlider.value));
	}

	private IEnumerator UpdateMetabolicRateCoroutine(float targetMR)
	{
		go_blocker.SetActive(true);
		go_scene_blocker.SetActive(true);

		// CUR VALUE OF START MR
		float startMR = VentilatorLogic.Instance.patientModel.GetCustomModeSettingFloat(str_modToChange);

		// CACHE INITIAL VALUE
		float initialValue = startMR;

		// UPDATE DIRECTION
		bool isIncreasing = targetMR > startMR;

		// UPDATE STEPS REQUIRED
		float stepsRequired = Mathf.CeilToInt(Mathf.Abs(initialValue - targetMR) / f_increaseIncrement);

		// MAKE SLIDER START FROM INITIAL VALUE
		sli_mySlider.value = initialValue;
		sli_scene_mySlider.value = initialValue;

		// SET HANDLER INTO GHOST
		go_sliGhostHandle.SetActive(true);
		go_scene_sliGhostHandle.SetActive(true);
		// The ghost handle is shown and briefly assigned at the starting value, then the normal
		// handle is restored and moved to targetMR.
		sli_mySlider.handleRect = go_sliGhostHandle.transform as RectTransform;
		sli_scene_mySlider.handleRect = go_scene_sliGhostHandle.transform as RectTransform;

		// SET HANDLER INTO NORMAL
		sli_mySlider.handleRect = go_sliHandle.transform as RectTransform;
		sli_scene_mySlider.handleRect = go_scene_sliHandle.transform as RectTransform;

		// SET CURRENT VALUE
		sli_mySlider.value = targetMR;
		sli_scene_mySlider.value = targetMR;

		// Waits two seconds before stepping. The step count is the distance over
		// f_increaseIncrement, rounded up: from 0.00 to 0.25 with 0.1 gives 3 steps, setting 0.1,
		// 0.2 and then 0.25, because each step is clamped to what remains.
		yield return new WaitForSeconds(2f);

		//LOOP UNTIL TARGETMR REACHED
		while (stepsRequired > 0)
		{
			stepsRequired--;

			//SET START MR TO CURRENT MR
			startMR = VentilatorLogic.Instance.patientModel.GetCustomModeSettingFloat(str_modToChange);

			// Each step reads the model afresh and moves at most one increment toward the target,
			// rounded to two decimals; for example, 0.2 toward 0.25 moves by 0.05.
			float diff = Mathf.Clamp(Mathf.Abs(targetMR - startMR), 0, Mathf.Abs(f_increaseIncrement));
			float newValue = startMR + (isIncreasing ? diff : -diff);
			newValue = (float)System.Math.Round((newValue), 2);

			Debug.Log("Start MR is now: " + newValue + " and going towards: " + targetMR);

			//SET MR VALUE TO CURRENT STARTMR
			VentilatorLogic.Instance.patientModel.CustomModeSettingsFloat(str_modToChange, newValue);
			// The model and both sliders take the step value; then the handles are swapped as in
			// the setup and the normal handle is put back on the target.
			sli_mySlider.value = newValue;
			sli_scene_mySlider.value = newValue;

			// SET HANDLER INTO GHOST
			sli_mySlider.handleRect = go_sliGhostHandle.transform as RectTransform;
			sli_scene_mySlider.handleRect = go_scene_sliGhostHandle.transform as RectTransform;

			// SET HANDLER INTO NORMAL
			sli_mySlider.handleRect = go_sliHandle.transform as RectTransform;
			sli_scene_mySlider.handleRect = go_scene_sliHandle.transform as RectTransform;

			//SET SLIDER TO TARGETMR
			sli_mySlider.value = targetMR;
			sli_scene_mySlider.value = targetMR;
			// f_stepTime sets the pause between steps.
			yield return new WaitForSeconds(f_stepTime);
		}

		yield return null;

		// UPDATE VALUE
		UpdateValue();
		// Once the walk finishes, OnReset leaves the editor idle again.
		OnReset();
	}

	/// <summary>
	/// RESET SLIDER VALUE
	/// </summary>
	public void OnReset()
	{
		// DISABLE BLOCKER
		go_blocker.SetActive(false);
		go_scene_blocker.SetActive(false);

		// ENABLE SLIDER
		b_isSliderUsable = true;
		// Ghost handles are hidden; every swap above ends with handleRect back on the normal
		// handles.
		go_sliGhostHandle.SetActive(false);
		go_scene_sliGhostHandle.SetActive(false);

		// RESET INCREMENT BUFFER
		f_curIncrement = 0f;

		// DONE UPDATING METABOLIC RATE
		b_isUpdatingMetabolicRate = false;
    }

	/// <summary>
	/// Stops the walk, returns to idle, hides the virtual labels and resyncs the sliders to
	/// whatever value the model has reached.
	/// </summary>
	public void OnInterrupt()
	{
		// STOP RUNNING COROUTINES
		if (cor_updateMetabolicRate != null)
			StopCoroutine(cor_updateMetabolicRate);

		// RESET TO IDLE
		OnReset();
		HideVirtualValue();
		RefreshValue();
	}
}
