/*
 * Ramps the patient's pt_motiv setting toward a requested target in fixed increments, one every
 * three real seconds, while the ventilator runs, and mirrors each step on an initial and a scene
 * slider. StartUpdating debounces requests: the first shows the ghost handles and schedules
 * LaunchUpdateCoroutine two seconds later, and calls in between only replace the target, so the
 * latest one wins. During a ramp it shows loading blockers, sets the static b_isUpdatingEffort
 * flag and swaps each slider's handle for its ghost. UpdateImmediate writes a value at once and
 * shares the passive-caption rule with the ramp.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using TMPro;

public class PatientEffortUpdater : MonoBehaviour
{
    // ================
    //      Fields
    // ================
    [SerializeField] private GameObject go_initial_loadingBlocker;
    [SerializeField] private GameObject go_scene_loadingBlocker;

    [Space]
    [SerializeField] private GameObject go_initial_patientRate;
    [SerializeField] private GameObject go_scene_patientRate;

    [Space]
    [SerializeField] private Slider sli_initial_slider;
    [SerializeField] private Slider sli_scene_slider;
    [SerializeField] private Text txt_initial_passive;
    [SerializeField] private Text txt_scene_passive;

    [Space]
    [SerializeField] private ModifyCustomModeParamDirect ref_initial;
    [SerializeField] private ModifyCustomModeParamDirect ref_scene;

    [Space]
    [SerializeField] private GameObject go_sliderHandle;
    [SerializeField] private GameObject go_sceneSliderHandle;

    [Space]
    [SerializeField] private GameObject go_sliderGhostHandle;
    [SerializeField] private GameObject go_sceneSliderGhostHandle;

    [SerializeField] private Image img_sliderFill;
    [SerializeField] private Image img_sceneSliderFill;

    /// <summary>
    /// Handle of the ramp in progress; a newly launched ramp stops it first.
    /// </summary>
    private Coroutine cor_updateEffort;
    /// <summary>
    /// Latest requested target, read when the delayed launch fires rather than when the request was
    /// made.
    /// </summary>
    private float f_incrementedTargetValue;

    /// <summary>
    /// Static, so it is shared by every instance and readable elsewhere; true from the start of a
    /// ramp until its teardown.
    /// </summary>
    public static bool b_isUpdatingEffort = false;
    /// <summary>
    /// True between a first request and its delayed launch; further requests in that window only
    /// overwrite the target.
    /// </summary>
    private bool b_isLaunchingCoroutine;
    private string ParamToMod = string.Empty;

    // ================
    //      Methods
    // ================
    void Start ()
    {
        ParamToMod = ModifyCustomModeParamDirect.CustomModifiableParams.pt_motiv.ToString();
    }

    public void StartUpdating( float targetEffort, float increment, string format )
    {
        // Requests are dropped unless the ventilator is running.
        if ( !VentilatorLogic.Instance.RunModeActive.Equals( RunMode.Running ) ) { return; }
        
        Debug.Log( "targetEffort: " + targetEffort );

        if ( !b_isLaunchingCoroutine )
        {
            DisplayGhost();

            f_incrementedTargetValue = targetEffort;

            StartCoroutine( LaunchUpdateCoroutine( increment, format ) );

            b_isLaunchingCoroutine = true;
        }
        else
        {
            f_incrementedTargetValue = targetEffort;
        }
    }

    public void UpdateImmediate( float newVal )
    {
        // The model value is truncated to an integer, so 2.7 is stored as 2, while the sliders
        // receive the unrounded value.
        VentilatorLogic.Instance.patientModel.CustomModeSettingsFloat( ParamToMod, (int)newVal );

        sli_initial_slider.value = newVal;
        sli_scene_slider.value = newVal;

        // Zero or below counts as passive: the patient-rate objects are shown and the passive
        // caption is written, or "---" when no translation table exists; above zero hides them and
        // clears the caption.
        if ( newVal <= 0.0f )
        {
            go_initial_patientRate.SetActive( true );
            go_scene_patientRate.SetActive( true );

            if( GUITranslationTable.Instance != null )
            {
                txt_initial_passive.text = GUITranslationTable.Instance.GetTextByID("patient_effort_passive");
                txt_scene_passive.text = GUITranslationTable.Instance.GetTextByID("patient_effort_passive");
            }
            else
            {
                txt_initial_passive.text = "---";
                txt_scene_passive.text = "---";
            }
        }
        else
        {
            go_initial_patientRate.SetActive( false );
            go_scene_patientRate.SetActive( false );

            txt_initial_passive.text = string.Empty;
            txt_scene_passive.text = string.Empty;
        }
    }

    private IEnumerator LaunchUpdateCoroutine( float increment, string format )
    {
        yield return new WaitForSecondsRealtime(2f);

        // Replaces any ramp still running so only one coroutine steps the value.
        if ( cor_updateEffort != null ) { StopCoroutine( cor_updateEffort ); }
        cor_updateEffort = StartCoroutine( UpdateEffortCoroutine( f_incrementedTargetValue, increment, format ) );

        b_isLaunchingCoroutine = false;

        yield return null;
    }

    private IEnumerator UpdateEffortCoroutine( float currentTargetEffort, float fIncrement, string currentValFormat )
    {
        b_isUpdatingEffort = true;

        go_initial_loadingBlocker.SetActive( true );
        go_scene_loadingBlocker.SetActive( true );

        float startEffort = VentilatorLogic.Instance.patientModel.GetCustomModeSettingFloat( ParamToMod );

        // Setting the target first, before the handle is swapped, leaves the regular handle at the
        // target; the ghost handle then takes over from the start value.
        sli_initial_slider.value = currentTargetEffort;
        // With no fillRect assigned, the slider updates no fill while the ramp runs.
        sli_initial_slider.fillRect = null;
        sli_initial_slider.handleRect = go_sliderGhostHandle.transform as RectTransform;
        sli_initial_slider.value = startEffort;

        sli_scene_slider.value = currentTargetEffort;
        sli_scene_slider.fillRect = null;
        sli_scene_slider.handleRect = go_sceneSliderGhostHandle.transform as RectTransform;
        sli_scene_slider.value = startEffort;

        float timePerStep = 3.0f;
        // With start 0.2, target 1.0 and increment 0.25 this gives 3.2, so four passes write 0.45,
        // 0.7, 0.95 and then a clamped 1.0, about twelve seconds in all.
        float stepsRequired = Mathf.Abs( (startEffort - currentTargetEffort) / fIncrement );

        // The 0.1 margin stops float leftovers from adding an extra step. A fractional part above
        // 0.1 adds one more step, which stops at the target.
        while ( stepsRequired > 0.1f )
        {
            yield return new WaitForSecondsRealtime(timePerStep);

            stepsRequired--;
            float currentEffort = VentilatorLogic.Instance.patientModel.GetCustomModeSettingFloat( ParamToMod );

            // Direction is fixed by the start value, each step reads the live model value, and Min
            // or Max keeps it from passing the target; equal start and target exits without a
            // write.
            if ( currentTargetEffort > startEffort )
            {
                float resVal = Mathf.Min(currentEffort + fIncrement, currentTargetEffort);
                VentilatorLogic.Instance.patientModel.CustomModeSettingsFloat( ParamToMod, resVal );

                ref_initial.UpdateCurrentVal( resVal );
                ref_scene.UpdateCurrentVal( resVal );

                sli_initial_slider.value = resVal;
                sli_scene_slider.value = resVal;
            }
            else if ( currentTargetEffort < startEffort )
            {
                float resVal = Mathf.Max(currentEffort - fIncrement, currentTargetEffort);
                VentilatorLogic.Instance.patientModel.CustomModeSettingsFloat( ParamToMod, resVal );

                ref_initial.UpdateCurrentVal( resVal );
                ref_scene.UpdateCurrentVal( resVal );

                sli_initial_slider.value = resVal;
                sli_scene_slider.value = resVal;
            }
            else
            {
                break;
            }

            // Update patient rate display
            float curEffortValue = VentilatorLogic.Instance.patientModel.GetCustomModeSettingFloat( ParamToMod );

            // Same passive-caption rule as UpdateImmediate, applied after each step.
            if ( curEffortValue <= 0.0f )
            {
                go_initial_patientRate.SetActive( true );
                go_scene_patientRate.SetActive( true );

                if( GUITranslationTable.Instance != null )
                {
                    txt_initial_passive.text = GUITranslationTable.Instance.GetTextByID("patient_effort_passive");
                    txt_scene_passive.text = GUITranslationTable.Instance.GetTextByID("patient_effort_passive");
                }
                else
                {
                    txt_initial_passive.text = "---";
                    txt_scene_passive.text = "---";
                }
            }
            else
            {
                go_initial_patientRate.SetActive( false );
                go_scene_patientRate.SetActive( false );

                txt_initial_passive.text = string.Empty;
                txt_scene_passive.text = string.Empty;
            }
            
            yield return null;
        }
        yield return null;

        // Teardown: blockers off, flag cleared, both parameter controls reset their increment, and
        // the regular fill and handle are restored with the ghosts hidden.
        go_initial_loadingBlocker.SetActive( false );
        go_scene_loadingBlocker.SetActive( false );

        b_isUpdatingEffort = false;

        ref_initial.ResetMultipleIncrement();
        ref_scene.ResetMultipleIncrement();

        sli_initial_slider.fillRect = img_sliderFill.transform as RectTransform;
        sli_initial_slider.handleRect = go_sliderHandle.transform as RectTransform;
        go_sliderGhostHandle.SetActive( false );

        sli_scene_slider.fillRect = img_sceneSliderFill.transform as RectTransform;
        sli_scene_slider.handleRect = go_sceneSliderHandle.transform as RectTransform;
        go_sceneSliderGhostHandle.SetActive( false );

        yield return null;
    }

    /// <summary>
    /// In running mode only, activates each ghost handle that is hidden; each slider ends with its
    /// regular handle assigned as handleRect.
    /// </summary>
    public void DisplayGhost()
    {
        if ( !VentilatorLogic.Instance.RunModeActive.Equals( RunMode.Running ) )
        {
            return;
        }

        if ( !go_sliderGhostHandle.activeInHierarchy )
        {
            go_sliderGhostHandle.SetActive( true );

            sli_initial_slider.handleRect = go_sliderGhostHandle.transform as RectTransform;
            sli_initial_slider.handleRect = go_sliderHandle.transform as RectTransform;
        }

        if ( !go_sceneSliderGhostHandle.activeInHierarchy )
        {
            go_sceneSliderGhostHandle.SetActive( true );

            sli_scene_slider.handleRect = go_sceneSliderGhostHandle.transform as RectTransform;
            sli_scene_slider.handleRect = go_sceneSliderHandle.transform as RectTransform;
        }
    }
}
