/*
 * Steps the patient model's mechanical resistance toward a requested target in timed increments,
 * and mirrors the value on two sliders kept in sync. StartUpdating shows the target as virtual
 * text and starts a 2-second realtime delay. Calls that arrive during that delay only replace the
 * target, so a burst of slider moves becomes one update toward the last value. The stepping
 * coroutine then raises the static busy flag, covers both sliders with loading blockers and moves
 * a ghost handle one increment every 2.5 seconds. It ends in SetValues, which Interrupt also
 * calls, to restore the normal handles and lift the blockers.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;
public class ResistanceUpdater : MonoBehaviour {
    #region Public Vars
    
    /// <summary>
    /// Static, so every instance shares it; set while a stepped update runs, read by Update to
    /// block the hotkeys, and cleared by SetValues and Interrupt.
    /// </summary>
    public static bool b_isUpdatingResistance = false;
    #endregion
    #region Private Vars
    /// <summary>
    /// Filled in Start; it is the key passed to every patient-model read and write in this class,
    /// so Start must run before UpdateImmediate or the coroutines.
    /// </summary>
    string ParamToMod = string.Empty;
    [SerializeField]
    GameObject go_initial_loadingBlocker;
    [SerializeField]
    GameObject go_scene_loadingBlocker;
    [SerializeField]
    Slider sli_initial_slider;
    [SerializeField]
    Slider sli_scene_slider;
    [SerializeField]
    Text txt_initial_value;
    [SerializeField]
    Text txt_scene_value;
    [SerializeField]
    ModifyCustomModeParamDirect ref_initial;
    [SerializeField]
    ModifyCustomModeParamDirect ref_scene;
    [SerializeField]
    SliderVirtualValue ref_sliderVirtValue;
    [SerializeField]
    SliderVirtualValue ref_sceneSliderVirtValue;
    [SerializeField]
    GameObject go_sliderHandle;
    [SerializeField]
    GameObject go_sceneSliderHandle;
    [SerializeField]
    GameObject go_sliderGhostHandle;
    [SerializeField]
    GameObject go_sceneSliderGhostHandle;
    [SerializeField]
    Image img_sliderFill;
    [SerializeField]
    Image img_sceneSliderFill;
    private Coroutine cor_updateResistance;
    private Coroutine cor_launchCoroutine;
    /// <summary>
    /// Holds the latest target while the launch delay runs; it is read once when the walk starts,
    /// so later changes only reach the next walk.
    /// </summary>
    private float f_incrementedTargetValue;
    /// <summary>
    /// True from the first StartUpdating call until the delayed coroutine hands off, or until
    /// Interrupt; it decides whether a call starts a new delay or only retargets.
    /// </summary>
    private bool b_isLaunchingCoroutine;
    [SerializeField]
    [Space]
    KeyCode key_base;
    [SerializeField]
    KeyCode key_increase;
    [SerializeField]
    KeyCode key_decrease;
    #endregion
    #region Mono
    void Start() {
        ParamToMod = ModifyCustomModeParamDirect.CustomModifiableParams.r_mech.ToString();
    }
    void Update() {
        // Hotkeys only act while the base key is held, and only when no stepped update is running,
        // so a key press cannot change the value mid-walk.
        // INITIAL SCREEN
        bool canUpdate = !b_isUpdatingResistance;
        if (Input.GetKey(key_base) && canUpdate) {
            // GetKeyDown fires once per press, so each press while the base key is held moves the
            // value one notch; increase wins if both keys go down in the same frame.
            if (Input.GetKeyDown(key_increase)) {
                ref_initial.Increase();
            } else if (Input.GetKeyDown(key_decrease)) {
                ref_initial.Decrease();
            }
        }
    }
    #endregion
    #region Public Methods
    public void StartUpdating(float targetResistance, float increment, string format) {
        // Outside Running mode the call does nothing, not even the virtual text.
        if (!VentilatorLogic.Instance.RunModeActive.Equals(RunMode.Running)) { return; }
        Debug.Log("targetResistance: " + targetResistance);
        // Set virtual instant resistance & show virtual text
        ref_sliderVirtValue.DisplayText();
        ref_sliderVirtValue.SetValue(targetResistance);
        ref_sceneSliderVirtValue.DisplayText();
        ref_sceneSliderVirtValue.SetValue(targetResistance);
        if (!b_isLaunchingCoroutine) {
            // Enable ghost handle so user can see current mechresistance
            DisplayGhost();

            f_incrementedTargetValue = targetResistance;
            // Start the actual update procedure
            cor_launchCoroutine = StartCoroutine(LaunchUpdateCoroutine(increment, format));
            b_isLaunchingCoroutine = true;
        } else {
            // Update target resistance
            f_incrementedTargetValue = targetResistance;
        }
    }
    /// <summary>
    /// Writes a value at once without stepping: the initial parameter and the current setting both
    /// receive the value truncated to int (12.7 becomes 12), while the texts and sliders get newVal
    /// as given.
    /// </summary>
    public void UpdateImmediate(float newVal) {
        VentilatorLogic.Instance.patientModel.modifyInitialParameter(ParamToMod, (int)newVal);
        VentilatorLogic.Instance.patientModel.CustomModeSettingsFloat(ParamToMod, (int)newVal);
        txt_initial_value.text = newVal.ToString();
        txt_scene_value.text = newVal.ToString();
        sli_initial_slider.value = newVal;
        sli_scene_slider.value = newVal;
    }
    /// <summary>
    /// Stops the pending launch and any running walk, leaving the model at the last step written,
    /// then restores the slider UI through SetValues.
    /// </summary>
    public void Interrupt() {
        if (cor_launchCoroutine != null) {
            StopCoroutine(cor_launchCoroutine);
        }
        if (cor_updateResistance != null) {
            StopCoroutine(cor_updateResistance);
        }
        b_isLaunchingCoroutine = false;
        b_isUpdatingResistance = false;
        SetValues();
    }
    #endregion
    #region Coroutines
    private IEnumerator LaunchUpdateCoroutine(float increment, string format) {
        // Realtime wait, so the delay also elapses when Time.timeScale is 0.
        yield return new WaitForSecondsRealtime(2f);
        // A new launch replaces any walk still running; the new walk starts from the model's
        // present value, not from the old start.
        if (cor_updateResistance != null) {
            StopCoroutine(cor_updateResistance);
        }
        cor_updateResistance = StartCoroutine(UpdateResistanceCoroutine(f_incrementedTargetValue, increment, format));
        // Cleared after the handoff so that the next StartUpdating call opens a fresh 2-second
        // window.
        b_isLaunchingCoroutine = false;
        yield return null;
    }
    private IEnumerator UpdateResistanceCoroutine(float CurrentTargetResistance, float fIncrement, string currentValFormat) {
        b_isUpdatingResistance = true;
        go_initial_loadingBlocker.SetActive(true);
        go_scene_loadingBlocker.SetActive(true);
        // Read once: it fixes the direction of the walk and, together with the increment, the
        // number of steps.
        float startResistance = VentilatorLogic.Instance.patientModel.GetCustomModeSettingFloat(ParamToMod);

        // Hide virtual text
        ref_sliderVirtValue.HideText();
        ref_sceneSliderVirtValue.HideText();
        // Set target
        sli_initial_slider.value = CurrentTargetResistance;
        // Switch handle for ghost
        sli_initial_slider.fillRect = null;
        // With the fill detached and the ghost set as the handle, the regular handle stays where
        // the target value put it, and only the ghost follows the value set next, marking the
        // current resistance.
        sli_initial_slider.handleRect = go_sliderGhostHandle.transform as RectTransform;
        // Set current
        sli_initial_slider.value = startResistance;
        // Set target
        sli_scene_slider.value = CurrentTargetResistance;
        // Switch handle for ghost
        sli_scene_slider.fillRect = null;
        sli_scene_slider.handleRect = go_sceneSliderGhostHandle.transform as RectTransform;
        // Set current
        sli_scene_slider.value = startResistance;
        float timePerStep = 2.5f;
        // Start 5, target 20, increment 5 gives 3 steps: 10, 15, 20. Start 5, target 12 gives 1.4;
        // the count drops to 0.4, still above 0.1, so a second step runs and Mathf.Min caps it at
        // 12. Equal start and target give 0 steps, and the loop is skipped.
        float stepsRequired = Mathf.Abs((startResistance - CurrentTargetResistance) / fIncrement);
        while (stepsRequired > .1f) {
            // Scaled-time wait, unlike the launch delay, so setting Time.timeScale to 0 pauses the
            // walk.
            yield return new WaitForSeconds(timePerStep);
            stepsRequired -= 1;
            // Each step builds on the model's present value, so a change made elsewhere during the
            // wait is carried forward.
            float currentResistance = VentilatorLogic.Instance.patientModel.GetCustomModeSettingFloat(ParamToMod);
            // MechResistance is smaller
            if (CurrentTargetResistance > startResistance) {
                // Min keeps the last step from overshooting the target; the decreasing branch uses
                // Max the same way.
                float tmpResist = Mathf.Min(currentResistance + fIncrement, CurrentTargetResistance);
                VentilatorLogic.Instance.patientModel.CustomModeSettingsFloat(ParamToMod, tmpResist);
                ref_initial.UpdateCurrentVal(tmpResist);
                ref_scene.UpdateCurrentVal(tmpResist);
                sli_initial_slider.value = tmpResist;
                sli_scene_slider.value = tmpResist;
                // Shown rounded to a whole number, while the model and sliders keep the float.
                txt_initial_value.text = tmpResist.ToString("0");
                txt_scene_value.text = tmpResist.ToString("0");
            // Current MechResistance is bigger
            } else if (CurrentTargetResistance < startResistance) {
                float tmpResist = Mathf.Max(currentResistance - fIncrement, CurrentTargetResistance);
                VentilatorLogic.Instance.patientModel.CustomModeSettingsFloat(ParamToMod, tmpResist);
                ref_initial.UpdateCurrentVal(tmpResist);
                ref_scene.UpdateCurrentVal(tmpResist);
                sli_initial_slider.value = tmpResist;
                sli_scene_slider.value = tmpResist;
                txt_initial_value.text = tmpResist.ToString("0");
                txt_scene_value.text = tmpResist.ToString("0");
            // Current Resistance == TargetResistance
            } else {
                break;
            }
            yield return null;
        }
        // Reached only when the walk finishes on its own; an interrupted walk is restored by
        // Interrupt instead.
        SetValues();
        yield return null;
    }
    #endregion
    /// <summary>
    /// Undoes the walk's UI changes: it lifts the blockers, clears the busy flag, resets both
    /// increment controls, hides the initial slider's virtual text, and reattaches each slider's
    /// fill and regular handle before hiding the ghosts.
    /// </summary>
    void SetValues() {
        go_initial_loadingBlocker.SetActive(false);
        go_scene_loadingBlocker.SetActive(false);
        b_isUpdatingResistance = false;
        // reset slider
        ref_initial.ResetMultipleIncrement();
        ref_initial.ForceUpdateValues();
        ref_scene.ResetMultipleIncrement();
        ref_scene.ForceUpdateValues();
        // Hide virtual text
        ref_sliderVirtValue.HideText();
        // Switch handle for ghost
        sli_initial_slider.fillRect = img_sliderFill.transform as RectTransform;
        sli_initial_slider.handleRect = go_sliderHandle.transform as RectTransform;
        go_sliderGhostHandle.SetActive(false);
        // Switch handle for ghost
        sli_scene_slider.fillRect = img_sceneSliderFill.transform as RectTransform;
        sli_scene_slider.handleRect = go_sceneSliderHandle.transform as RectTransform;
        go_sceneSliderGhostHandle.SetActive(false);
    }
    public void DisplayGhost() {
        if (!VentilatorLogic.Instance.RunModeActive.Equals(RunMode.Running)) { return; }
        if (!go_sliderGhostHandle.activeInHierarchy) {
            // Assigning the ghost as the handle makes the slider position it at the current value;
            // handing the role straight back to the regular handle leaves the ghost parked there.
            // An already active ghost is not moved.
            go_sliderGhostHandle.SetActive(true);
            sli_initial_slider.handleRect = go_sliderGhostHandle.transform as RectTransform;
            sli_initial_slider.handleRect = go_sliderHandle.transform as RectTransform;
        }
        if (!go_sceneSliderGhostHandle.activeInHierarchy) {
            go_sceneSliderGhostHandle.SetActive(true);
            sli_scene_slider.handleRect = go_sceneSliderGhostHandle.transform as RectTransform;
            sli_scene_slider.handleRect = go_sceneSliderHandle.transform as RectTransform;
        }
    }
}
