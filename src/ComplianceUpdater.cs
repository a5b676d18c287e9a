/*
 * Ramps the frc_mod custom mode setting toward a requested value and mirrors progress on two
 * sliders, an initial panel and a scene panel. StartUpdating shows the ghost handle and starts
 * LaunchUpdateCoroutine. That coroutine waits two real seconds, then waits for RunMode.Running,
 * then starts UpdateComplianceCoroutine with the most recently requested target. The ramp changes
 * the setting one increment at a time, pushes each value to both ModifyCustomModeParamDirect
 * references and the sliders, and shows the monitored Cstat. SetValues ends a completed or
 * interrupted run by rebuilding ranges and labels from the new value and restoring the normal
 * handles.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

public class ComplianceUpdater : MonoBehaviour
{
    [SerializeField] GameObject go_initial_loadingBlocker;
    [SerializeField] GameObject go_scene_loadingBlocker;

    [SerializeField] Slider sli_initial_slider;
    [SerializeField] Slider sli_scene_slider;

    [SerializeField] Text txt_initial_valText;
    [SerializeField] Text txt_initial_minValText;
    [SerializeField] Text txt_initial_maxValText;
    [SerializeField] Text txt_scene_valText;
    [SerializeField] Text txt_scene_minValText;
    [SerializeField] Text txt_scene_maxValText;
    [SerializeField] Text txt_initial_loadingMsg;

    [SerializeField] ModifyCustomModeParamDirect ref_initial;
    [SerializeField] ModifyCustomModeParamDirect ref_scene;


    [SerializeField] GameObject go_sliderHandle;
    [SerializeField] GameObject go_sceneSliderHandle;
    [SerializeField] GameObject go_sliderGhostHandle;
    [SerializeField] GameObject go_sceneSliderGhostHandle;
    [SerializeField] Image img_sliderFill;
    [SerializeField] Image img_sceneSliderFill;
    /// <summary>
    /// Static, so it is shared by every instance. While one instance ramps, Update in all of them
    /// ignores the shortcuts.
    /// </summary>
    public static bool b_isUpdatingCompliance = false;

    [Space] public SliderVirtualValue ref_sliderVirtValue;
    public SliderVirtualValue ref_sceneSliderVirtValue;
    Coroutine cor_updateCompliance;

    Coroutine cor_waitForVentilationStart;
    Coroutine cor_launchCoroutine;
    /// <summary>
    /// Holds the latest request. StartUpdating overwrites it while a launch is pending, and it is
    /// read only when the ramp starts.
    /// </summary>
    float f_incrementedTargetValue;

    /// <summary>
    /// Set from StartUpdating until the ramp coroutine has started, or until Interrupt.
    /// </summary>
    bool b_isLaunchingCoroutine = false;

    string ParamToMod = string.Empty;

    [Space] [SerializeField] KeyCode key_base;

    [SerializeField] KeyCode key_increase;

    [SerializeField] KeyCode key_decrease;

    void Start()
    {
        // Enum ToString yields the member name, so the setting key is the text frc_mod.
        ParamToMod = ModifyCustomModeParamDirect.CustomModifiableParams.frc_mod.ToString();
    }

    void Update()
    {
        // key_base is a held modifier. The shortcuts act only through ref_initial and are ignored
        // during a ramp.
        if (Input.GetKey(key_base)&&!b_isUpdatingCompliance)
        {
            if (Input.GetKeyDown(key_increase))
            {
                ref_initial.Increase();
            }
            else if (Input.GetKeyDown(key_decrease))
            {
                ref_initial.Decrease();
            }
        }
    }

    public void StartUpdating(float targetCompliance, float increment, string format)
    {
        Debug.Log("targetCompliance: " + targetCompliance);
        // While a launch is pending, a new call only replaces the target, so requests made during
        // the two-second wait merge into one ramp toward the last value.
        if (!b_isLaunchingCoroutine)
        {
            DisplayGhost();
            f_incrementedTargetValue = targetCompliance;
            cor_launchCoroutine = StartCoroutine(LaunchUpdateCoroutine(increment, format));
            b_isLaunchingCoroutine = true;
        }
        else
        {
            f_incrementedTargetValue = targetCompliance;
        }
    }

    public void Interrupt()
    {
        // Stops every stage and clears both flags. SetValues then restores ranges, labels and
        // handles.
        if (cor_updateCompliance != null)
            StopCoroutine(cor_updateCompliance);
        if (cor_waitForVentilationStart != null)
            StopCoroutine(cor_waitForVentilationStart);
        if (cor_launchCoroutine != null)
            StopCoroutine(cor_launchCoroutine);
        b_isLaunchingCoroutine = false;
        b_isUpdatingCompliance = false;
        SetValues();
    }

    IEnumerator LaunchUpdateCoroutine(float increment, string format)
    {
        // A real-time wait, so Time.timeScale neither stretches nor freezes the delay.
        yield return new WaitForSecondsRealtime(2);
        cor_waitForVentilationStart = StartCoroutine(WaitForVentilationStart());
        yield return cor_waitForVentilationStart;
        if (cor_updateCompliance != null)
            StopCoroutine(cor_updateCompliance);
        cor_updateCompliance =
            StartCoroutine(UpdateComplianceCoroutine(f_incrementedTargetValue, increment, format));
        // Cleared only once the ramp has started. A later call starts a new launch, which stops
        // this ramp before starting its own.
        b_isLaunchingCoroutine = false;
        yield return null;
    }

    IEnumerator WaitForVentilationStart()
    {
        // Keeps both loading blockers up with the standby message and rechecks each real second.
        // The ramp replaces the message, and SetValues hides the blockers.
        while (!VentilatorLogic.Instance.RunModeActive.Equals(RunMode.Running))
        {
            go_initial_loadingBlocker.SetActive(true);
            go_scene_loadingBlocker.SetActive(true);


            if (GUITranslationTable.Instance != null)
                txt_initial_loadingMsg.text = GUITranslationTable.Instance.GetTextByID("custom_param_update_standby");
            else
                txt_initial_loadingMsg.text = "---";


            yield return new WaitForSecondsRealtime(1);
        }

        yield return null;
    }

    IEnumerator UpdateComplianceCoroutine(float currentTargetCompliance, float fIncrement, string currentValFormat)
    {
        b_isUpdatingCompliance = true;
        go_initial_loadingBlocker.SetActive(true);
        go_scene_loadingBlocker.SetActive(true);

        if (GUITranslationTable.Instance != null)
            txt_initial_loadingMsg.text = GUITranslationTable.Instance.GetTextByID("custom_param_updating");
        else
            txt_initial_loadingMsg.text = "---";

        float startCompliance =
            VentilatorLogic.Instance.patientModel.GetCustomModeSettingFloat(ParamToMod);

        ref_sliderVirtValue.HideText();
        ref_sceneSliderVirtValue.HideText();

        DisplayGhost();

        // Offset of the target from the start, in percent. Start 1.0 with target 1.25 gives 25.
        float sliderValue = ((currentTargetCompliance - startCompliance) / startCompliance) * 100.0f;

        Debug.Log("SLIDER value: " + sliderValue);

        // The real handle is laid out at the target first. The fill is then detached and the ghost
        // becomes the handle, so setting the value to 0 and every later write move only the ghost,
        // while the real handle stays on the target.
        sli_initial_slider.value = sliderValue;

        sli_initial_slider.fillRect = null;
        sli_initial_slider.handleRect = go_sliderGhostHandle.transform as RectTransform;

        sli_initial_slider.value = 0.0f;


        sli_scene_slider.value = sliderValue;
        sli_scene_slider.fillRect = null;
        sli_scene_slider.handleRect = go_sceneSliderGhostHandle.transform as RectTransform;
        sli_scene_slider.value = 0.0f;

        float timePerStep = 12.0f;
        // Counted in increments without rounding, and the loop runs while more than 0.1 remains.
        // Start 1.0, target 1.25 and increment 0.1 give 2.5, then 1.5, then 0.5, so three steps
        // set 1.1, 1.2 and 1.25.
        float stepsRequired = Mathf.Abs((startCompliance - currentTargetCompliance) / fIncrement);

        while (stepsRequired > 0.1f)
        {
            // Each step waits 2 real seconds before the change and timePerStep after it, about 14
            // seconds per step.
            yield return new WaitForSecondsRealtime(2.0f);
            stepsRequired -= 1.0f;
            // Each move starts from the live value, while the direction stays the one chosen from
            // the starting value.
            float currentCompliance =
                VentilatorLogic.Instance.patientModel.GetCustomModeSettingFloat(ParamToMod);
            if (currentTargetCompliance > startCompliance)
            {
                // This branch moves a full increment, except that the last step stops at the target.
                float pVal = Mathf.Min(currentCompliance + fIncrement, currentTargetCompliance);
                VentilatorLogic.Instance.patientModel.CustomModeSettingsFloat(ParamToMod,
                    pVal);

                ref_initial.UpdateCurrentVal(
                    pVal);

                ref_scene.UpdateCurrentVal(
                    pVal);

                sliderValue = ((pVal - startCompliance) / startCompliance) * 100.0f;
                sli_initial_slider.value = sliderValue;
                sli_scene_slider.value = sliderValue;
                Debug.Log("UP: SLIDER value = " + sliderValue);
            }
            else if (currentTargetCompliance < startCompliance)
            {
                // Steps down by fIncrement, but never below the target.
                float pVal = Mathf.Max(currentCompliance - fIncrement, currentTargetCompliance);
                VentilatorLogic.Instance.patientModel.CustomModeSettingsFloat(ParamToMod,
                    pVal);

                ref_initial.UpdateCurrentVal(pVal);

                ref_scene.UpdateCurrentVal(pVal);

                sliderValue = ((pVal - startCompliance) / startCompliance) * 100.0f;

                sli_initial_slider.value = sliderValue;
                sli_scene_slider.value = sliderValue;
                Debug.Log("DOWN: SLIDER value = " + sliderValue);
            }
            else
            {
                // When the target equals the start there is nothing to move, so the loop ends and
                // SetValues runs.
                break;
            }

            float Cstat = VentilatorLogic.Instance.monitorLogic.GetMonitoredParam("Cstat").GetValue();

            // Readings below -1000 show as ---, and the others are rounded to whole numbers.
            if (Cstat < -1000.0f)
            {
                txt_initial_valText.text = "---";
                txt_scene_valText.text = "---";
            }
            else
            {
                txt_initial_valText.text = Cstat.ToString("0");
                txt_scene_valText.text = Cstat.ToString("0");
            }

            yield return new WaitForSecondsRealtime(timePerStep);
        }


        SetValues();
        yield return null;
    }

    void SetValues()
    {
        float minVal = CalculateMinComplianceValue();
        float maxVal = CalculateMaxComplianceValue();
        // The slider starts at 0, meaning no pending change.
        float initSliVal = 0.0f;

        // minVal is a positive size and is negated here. A value of 0.5 gives 40 and 300, capped
        // at 50, so the range is -40 to +50.
        sli_initial_slider.minValue = -minVal;
        sli_initial_slider.maxValue = maxVal;
        sli_scene_slider.minValue = -minVal;
        sli_scene_slider.maxValue = maxVal;
        sli_initial_slider.value = initSliVal;
        sli_scene_slider.value = initSliVal;


        float Cstat = VentilatorLogic.Instance.monitorLogic.GetMonitoredParam("Cstat").GetValue();

        if (Cstat < -1000.0f)
        {
            txt_initial_valText.text = "---";
            txt_scene_valText.text = "---";
        }
        else
        {
            txt_initial_valText.text = Cstat.ToString("0");
            txt_scene_valText.text = Cstat.ToString("0");
        }

        txt_initial_minValText.text = (-minVal).ToString("0") + "%";
        txt_initial_maxValText.text = "+" + maxVal.ToString("0") + "%";


        txt_scene_minValText.text = (-minVal).ToString("0") + "%";
        txt_scene_maxValText.text = "+" + maxVal.ToString("0") + "%";

        go_initial_loadingBlocker.SetActive(false);
        go_scene_loadingBlocker.SetActive(false);

        b_isUpdatingCompliance = false;
        ref_initial.ResetMultipleIncrement();
        ref_scene.ResetMultipleIncrement();
        ref_sliderVirtValue.HideText();


        sli_initial_slider.fillRect = img_sliderFill.transform as RectTransform;
        sli_initial_slider.handleRect = go_sliderHandle.transform as RectTransform;

        go_sliderGhostHandle.SetActive(false);

        sli_scene_slider.fillRect = img_sceneSliderFill.transform as RectTransform;
        sli_scene_slider.handleRect = go_sceneSliderHandle.transform as RectTransform;
        go_sceneSliderGhostHandle.SetActive(false);
    }

    float CalculateMinComplianceValue()
    {
        float minVal = 0.0f;
        float curPVal = VentilatorLogic.Instance.patientModel.GetCustomModeSettingFloat(ParamToMod);
        // The percent drop that would bring the value to 0.3, capped at 50. For 1.0 that is 70,
        // capped to 50.
        minVal = ((curPVal - 0.3f) / curPVal) * 100.0f;
        if (minVal > 50.0f)
            minVal = 50.0f;
        return minVal;
    }

    float CalculateMaxComplianceValue()
    {
        float maxVal = 0.0f;
        float curPVal = VentilatorLogic.Instance.patientModel.GetCustomModeSettingFloat(ParamToMod);
        // The percent rise that would bring the value to 2.0, capped at 50. For 1.8 that is 11.1.
        maxVal = ((2.0f - curPVal) / curPVal) * 100.0f;
        if (maxVal > 50.0f)
            maxVal = 50.0f;
        return maxVal;
    }

    public void DisplayGhost()
    {
        if (!VentilatorLogic.Instance.RunModeActive.Equals(RunMode.Running))
            return;
        if (!go_sliderGhostHandle.activeInHierarchy)
        {
            // Briefly making the ghost the handle lays it out at the current value. Switching back
            // leaves it there as a marker while the real handle moves.
            go_sliderGhostHandle.SetActive(true);
            sli_initial_slider.handleRect = go_sliderGhostHandle.transform as RectTransform;
            sli_initial_slider.handleRect = go_sliderHandle.transform as RectTransform;
        }


        if (!go_sceneSliderGhostHandle.activeInHierarchy)
        {
            go_sceneSliderGhostHandle.SetActive(true);
            sli_scene_slider.handleRect = go_sceneSliderGhostHandle.transform as RectTransform;
            sli_scene_slider.handleRect = go_sceneSliderHandle.transform as RectTransform;
        }
    }

    public void SetVirtualText(float val)
    {
        // The ghost is shown before the sliders move, so it marks the value held before this
        // virtual change.
        DisplayGhost();
        ref_sliderVirtValue.DisplayText(true);
        ref_sliderVirtValue.SetValue(val);

        ref_sceneSliderVirtValue.DisplayText(true);
        ref_sceneSliderVirtValue.SetValue(val);

        sli_initial_slider.value = val;
        sli_scene_slider.value = val;
    }
}
