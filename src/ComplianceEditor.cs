/*
 * Lets the user choose a percentage offset for the frc_mod custom mode setting on two mirrored
 * sliders, a custom panel and a scene menu, and then ramps the setting toward it. Clicks, keyboard
 * shortcuts and drags set f_curIncrement and restart ApplyChangesDelayCoroutine. When that
 * countdown ends without new input, the coroutine waits for a running, unpaused ventilator and
 * turns the offset into an absolute target. UpdateComplianceCoroutine then moves the setting there
 * in bounded steps. OnReset rebuilds the slider range from the new value and reopens the controls;
 * OnInterrupt cuts a run short.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

public class ComplianceEditor : MonoBehaviour
{
    [Header("CUSTOM ELEMENTS")]
    [SerializeField] Text txt_curValue;
    [SerializeField] Text txt_curVirtualValue;
    [SerializeField] Text txt_curPercentValue;
    [SerializeField] Text txt_minSliderValue;
    [SerializeField] Text txt_maxSliderValue;
    [SerializeField] Slider sli_mySlider;
    [SerializeField] GameObject go_sliHandle;
    [SerializeField] GameObject go_sliGhostHandle;
    [SerializeField] GameObject go_blocker;
    [SerializeField] GameObject go_blockerWait;

    [Space] [Header("SCENE ELEMENTS MENU")] [SerializeField]
    Text txt_scene_curValue;

    [SerializeField] Text txt_scene_curVirtualValue;
    [SerializeField] Text txt_scene_curPercentValue;
    [SerializeField] Text txt_scene_minSliderValue;
    [SerializeField] Text txt_scene_maxSliderValue;
    [SerializeField] Slider sli_scene_mySlider;
    [SerializeField] GameObject go_scene_sliHandle;
    [SerializeField] GameObject go_scene_sliGhostHandle;
    [SerializeField] GameObject go_scene_blocker;
    [SerializeField] GameObject go_scene_blockerWait;

    [Space] [Header("Tweakable values")] [SerializeField]
    float f_increaseIncrement;

    [SerializeField] float f_decreaseIncrement;
    [SerializeField] float f_delayBeforeApply;
    [SerializeField] float f_stepTime;
    [SerializeField] string str_virtValueFormat = string.Empty;
    /// <summary>
    /// The pending change, as a percentage offset from the current setting. 0 means no change, and
    /// OnReset sets it back to 0.
    /// </summary>
    float f_curIncrement;
    /// <summary>
    /// One countdown is shared by every run of ApplyChangesDelayCoroutine, and each new run resets
    /// it to f_delayBeforeApply.
    /// </summary>
    float f_currentdelayTimer;
    string str_modToChange = "frc_mod";

    Coroutine cor_waitForVentilationStart;
    Coroutine cor_applyChanges;
    Coroutine cor_updateCompliance;

    /// <summary>
    /// Set from the end of the apply delay until OnReset. While it is set, Update ignores the
    /// keyboard shortcuts.
    /// </summary>
    bool b_isUpdatingCompliance = false;
    /// <summary>
    /// Gates the slider callbacks. It is cleared while code moves a slider itself and for the whole
    /// ramp, so OnSlider_Changing and OnSlider_Changed do nothing during those writes.
    /// </summary>
    bool b_isSliderUsable = true;

    [Space] [SerializeField] KeyCode key_base;

    [SerializeField] KeyCode key_increase;

    [SerializeField] KeyCode key_decrease;

    void Update()
    {
        // key_base acts as a held modifier for key_increase and key_decrease. The scene slider is
        // the one changed only when the ventilator is in RunMode.Running.
        if (Input.GetKey(key_base)&&!b_isUpdatingCompliance)
        {
            if (Input.GetKeyDown(key_increase))
            {
                OnClick_Plus(VentilatorLogic.Instance.RunModeActive.Equals(RunMode.Running));
            }
            else if (Input.GetKeyDown(key_decrease))
            {
                OnClick_Minus(VentilatorLogic.Instance.RunModeActive.Equals(RunMode.Running));
            }
        }
    }

    public void OnClick_Plus(bool isScene)
    {
        // Example: an offset of 0 with f_increaseIncrement 5 becomes 5. The slider clamps that to
        // its range, and OnSlider_Changed reads the clamped value back before it is displayed.
        f_curIncrement += f_increaseIncrement;
        if (!isScene)
            sli_mySlider.value = f_curIncrement;
        else
            sli_scene_mySlider.value = f_curIncrement;

        OnSlider_Changed(isScene);
        DisplayVirtualValue(f_curIncrement);
    }


    public void OnClick_Minus(bool isScene)
    {
        // The decrement is added, so this lowers the offset only when f_decreaseIncrement is set
        // negative.
        f_curIncrement += f_decreaseIncrement;
        if (!isScene)
            sli_mySlider.value = f_curIncrement;
        else
            sli_scene_mySlider.value = f_curIncrement;
        OnSlider_Changed(isScene);
        DisplayVirtualValue(f_curIncrement);
    }

    public void OnSlider_Changing(float value)
    {
        if (b_isSliderUsable)
        {
            // The ghost handle stays hidden until the first drag. The flag keeps the callbacks
            // from acting while the slider is moved in code.
            if (!go_sliGhostHandle.activeInHierarchy)
            {
                b_isSliderUsable = false;
                go_sliGhostHandle.SetActive(true);

                // Setting the value to 0 and then making the ghost the handle lays the ghost out
                // at the no-change position. Switching back leaves the ghost parked there as a
                // marker, and the real handle returns to f_curIncrement.
                sli_mySlider.value = 0;
                sli_mySlider.handleRect = go_sliGhostHandle.transform as RectTransform;
                sli_mySlider.handleRect = go_sliHandle.transform as RectTransform;
                if (!Mathf.Approximately(sli_mySlider.value, f_curIncrement))
                    sli_mySlider.value = f_curIncrement;

                b_isSliderUsable = true;
            }

            // Stopping the pending apply means that dragging keeps postponing it. A new countdown
            // starts only from OnSlider_Changed.
            if (cor_applyChanges != null)
                StopCoroutine(cor_applyChanges);

            DisplayVirtualValue(value);
        }
    }

    /// <summary>
    /// Works like OnSlider_Changing, but on the scene slider and its ghost handle.
    /// </summary>
    public void OnSlider_Changing_Scene(float value)
    {
        if (b_isSliderUsable)
        {
            UnityEngine.Debug.Log("CHANGING SCENE");
            if (!go_scene_sliGhostHandle.activeInHierarchy)
            {
                b_isSliderUsable = false;
                go_scene_sliGhostHandle.SetActive(true);

                sli_scene_mySlider.value = 0;
                sli_scene_mySlider.handleRect = go_scene_sliGhostHandle.transform as RectTransform;
                sli_scene_mySlider.handleRect = go_scene_sliHandle.transform as RectTransform;
                if (!Mathf.Approximately(sli_scene_mySlider.value, f_curIncrement))
                    sli_scene_mySlider.value = f_curIncrement;

                b_isSliderUsable = true;
            }

            if (cor_applyChanges != null)
                StopCoroutine(cor_applyChanges);

            DisplayVirtualValue(value);
        }
    }

    public void OnSlider_Changed(bool isScene)
    {
        if (b_isSliderUsable)
        {
            Debug.Log("CHANGED");
            // Reading the slider back stores the value after the slider's own min/max clamp.
            f_curIncrement = isScene ? sli_scene_mySlider.value : sli_mySlider.value;
            if (cor_applyChanges != null)
                StopCoroutine(cor_applyChanges);

            // Each click or release restarts the full f_delayBeforeApply wait before anything is
            // applied.
            cor_applyChanges = StartCoroutine(ApplyChangesDelayCoroutine(isScene));
        }
    }

    public void DisplayVirtualValue(float value)
    {
        // The first time a pending offset is shown, the plain current-value label is swapped for
        // the virtual one. HideVirtualValue swaps them back.
        if (!txt_curVirtualValue.gameObject.activeInHierarchy)
        {
            txt_curVirtualValue.gameObject.SetActive(true);
            txt_curValue.gameObject.SetActive(false);
        }

        if (!txt_scene_curVirtualValue.gameObject.activeInHierarchy)
        {
            txt_scene_curVirtualValue.gameObject.SetActive(true);
            txt_scene_curValue.gameObject.SetActive(false);
        }

        // Non-negative values get a plus sign. With format "0", 5 shows as "+5%", 0 as "+0%" and
        // -10 as "-10%".
        txt_curVirtualValue.text = (value < 0 ? string.Empty : "+") + value.ToString(str_virtValueFormat) + "%";
        txt_scene_curVirtualValue.text = (value < 0 ? string.Empty : "+") + value.ToString(str_virtValueFormat) + "%";
    }

    public void HideVirtualValue()
    {
        txt_curVirtualValue.gameObject.SetActive(false);
        txt_scene_curVirtualValue.gameObject.SetActive(false);

        txt_curValue.gameObject.SetActive(true);
        txt_scene_curValue.gameObject.SetActive(true);
    }

    public void SetSliderValues(float min, float max)
    {
        // Both sliders get the same range, the maximum label gets a leading plus, and both handles
        // go back to 0, the no-change position.
        sli_mySlider.minValue = min;
        sli_scene_mySlider.minValue = min;
        txt_minSliderValue.text = min.ToString(str_virtValueFormat) + "%";
        txt_scene_minSliderValue.text = min.ToString(str_virtValueFormat) + "%";
        sli_mySlider.maxValue = max;
        sli_scene_mySlider.maxValue = max;
        txt_maxSliderValue.text = "+" + max.ToString(str_virtValueFormat) + "%";
        txt_scene_maxSliderValue.text = "+" + max.ToString(str_virtValueFormat) + "%";
        sli_mySlider.value = 0;
        sli_scene_mySlider.value = 0;
        float pVal = VentilatorLogic.Instance.patientModel.GetCustomModeSettingFloat(str_modToChange);
    }

    public IEnumerator ApplyChangesDelayCoroutine(bool isScene)
    {
        // The countdown runs in unscaled time, so it elapses even while Time.timeScale is 0. A
        // paused run is held back by the later wait for ventilation instead.
        f_currentdelayTimer = f_delayBeforeApply;
        while (f_currentdelayTimer > 0)
        {
            f_currentdelayTimer -= Time.unscaledDeltaTime;
            yield return null;
        }

        // Set before the wait, so the shortcuts are already ignored while the wait blockers are
        // shown.
        b_isUpdatingCompliance = true;
        
        yield return cor_waitForVentilationStart = StartCoroutine(WaitForVentilationCoroutine());

        b_isSliderUsable = false;

        HideVirtualValue();

        // Converts the offset to a target. A setting of 1.0 with the slider at 20 gives 1.0 + 1.0
        // * 0.01 * 20 = 1.2; at -10 it gives 0.9.
        float curValue = VentilatorLogic.Instance.patientModel.GetCustomModeSettingFloat(str_modToChange);
        float targetCompliance = curValue + curValue * 0.01f * (isScene ? sli_scene_mySlider.value : sli_mySlider.value);
        
        if (cor_updateCompliance != null)
            StopCoroutine(cor_updateCompliance);
        
        yield return cor_updateCompliance = StartCoroutine(UpdateComplianceCoroutine(targetCompliance, isScene ? sli_scene_mySlider.value : sli_mySlider.value));

        yield return null;
    }

    IEnumerator WaitForVentilationCoroutine()
    {
        // Polls once per real-time second until the run mode is Running and timeScale is above 0.
        // UpdateComplianceCoroutine, not this loop, hides the wait blockers.
        while (!VentilatorLogic.Instance.RunModeActive.Equals(RunMode.Running) || Time.timeScale <= 0)
        {
            go_blockerWait.SetActive(true);
            go_scene_blockerWait.SetActive(true);
            yield return new WaitForSecondsRealtime(1);
        }

        yield return null;
    }

    IEnumerator UpdateComplianceCoroutine(float targetCompliance, float percentageIncrement)
    {

        go_blockerWait.SetActive(false);
        go_scene_blockerWait.SetActive(false);
        go_blocker.SetActive(true);
        go_scene_blocker.SetActive(true);

        float startCompliance =
            VentilatorLogic.Instance.patientModel.GetCustomModeSettingFloat(str_modToChange);
        float initialValue = startCompliance;

        // The step size is f_increaseIncrement percent of the starting value, and the step count
        // is rounded up. With start 1.0 and increment 5, an offset of 20 gives four steps of 0.05.
        // An offset of -12 gives ceil(2.4) = 3 steps: 0.95, 0.90, then 0.88 after the clamp.
        float valueIncrement = startCompliance * 0.01f * f_increaseIncrement;
        bool isIncreasing = targetCompliance > startCompliance;
        float stepsRequired = Mathf.CeilToInt(Mathf.Abs(percentageIncrement / f_increaseIncrement));

        // Same handle swap as in OnSlider_Changing: the ghost is laid out at 0, then the real
        // handle is shown at the requested offset.
        sli_mySlider.value = 0.0f;
        sli_scene_mySlider.value = 0.0f;

        go_sliGhostHandle.SetActive(true);
        go_scene_sliGhostHandle.SetActive(true);

        sli_mySlider.handleRect = go_sliGhostHandle.transform as RectTransform;
        sli_scene_mySlider.handleRect = go_scene_sliGhostHandle.transform as RectTransform;

        sli_mySlider.handleRect = go_sliHandle.transform as RectTransform;
        sli_scene_mySlider.handleRect = go_scene_sliHandle.transform as RectTransform;

        sli_mySlider.value = percentageIncrement;
        sli_scene_mySlider.value = percentageIncrement;

        // WaitForSeconds uses scaled time, so these waits stop while Time.timeScale is 0.
        yield return new WaitForSeconds(2.0f);

        while (stepsRequired > 0)
        {
            Debug.Log("RESTARTING COROUTINE");
            stepsRequired--;
            // The live setting is read each step and moved at most valueIncrement toward the
            // target, so the last step lands exactly on it.
            startCompliance = VentilatorLogic.Instance.patientModel.GetCustomModeSettingFloat(str_modToChange);
            float diff = Mathf.Clamp(Mathf.Abs(targetCompliance - startCompliance), 0, valueIncrement);
            float newValue = startCompliance + (isIncreasing ? diff : -diff);
            Debug.Log("Start Compliance is now: " + newValue + " and going towards: " + targetCompliance);
            VentilatorLogic.Instance.patientModel.CustomModeSettingsFloat(str_modToChange, newValue);

            // Progress is the distance from the initial value as a percentage, signed by
            // direction. The ghost is laid out there, and the real handle is then put back on the
            // requested offset.
            float newSliValue = Mathf.Abs((initialValue - newValue) / initialValue) * 100.0f;

            sli_mySlider.value = isIncreasing ? newSliValue : -newSliValue;
            sli_scene_mySlider.value = isIncreasing ? newSliValue : -newSliValue;

            sli_mySlider.handleRect = go_sliGhostHandle.transform as RectTransform;
            sli_scene_mySlider.handleRect = go_scene_sliGhostHandle.transform as RectTransform;

            sli_mySlider.handleRect = go_sliHandle.transform as RectTransform;
            sli_scene_mySlider.handleRect = go_scene_sliHandle.transform as RectTransform;

            sli_mySlider.value = percentageIncrement;
            sli_scene_mySlider.value = percentageIncrement;

            yield return new WaitForSeconds(f_stepTime);
        }

        yield return null;

        OnReset();
    }

    public void OnReset()
    {
        Debug.Log("DONE APPLYING CHANGES");

        go_blocker.SetActive(false);
        go_scene_blocker.SetActive(false);

        go_blockerWait.SetActive(false);
        go_scene_blockerWait.SetActive(false);

        float min = -50.0f;
        float max = 50.0f;

        float curPVal = VentilatorLogic.Instance.patientModel.GetCustomModeSettingFloat(str_modToChange);

        // The bounds keep the next target between 0.3 and 2.0 and within ±50%. A value of 0.5
        // gives min -(0.2/0.5)*100 = -40 and max 300, clamped to 50. A value of 1.8 gives min
        // -83.3, clamped to -50, and max 11.1.
        min = ((curPVal - 0.3f) / curPVal) * -100.0f;

        min = Mathf.Clamp(min, -50.0f, 0.0f);

        max = ((2.0f - curPVal) / curPVal) * 100.0f;

        max = Mathf.Clamp(max, 0.0f, 50.0f);

        SetSliderValues(min, max);

        b_isSliderUsable = true;

        go_sliGhostHandle.SetActive(false);
        go_scene_sliGhostHandle.SetActive(false);
        
        f_curIncrement = 0.0f;
        
        txt_curPercentValue.gameObject.SetActive(false);
        txt_scene_curPercentValue.gameObject.SetActive(false);

        // Cleared last, which reopens the keyboard shortcuts.
        b_isUpdatingCompliance = false;
    }

    public void OnInterrupt()
    {
        // Stops the ramp and the ventilation wait, then resets. HideVirtualValue runs after
        // OnReset to bring back the plain labels.
        if (cor_updateCompliance != null)
            StopCoroutine(cor_updateCompliance);
        if (cor_waitForVentilationStart != null)
            StopCoroutine(cor_waitForVentilationStart);
        OnReset();
        HideVirtualValue();
    }
}
