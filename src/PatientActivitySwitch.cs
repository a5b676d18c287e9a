/*
 * Switches a simulated patient between active and passive breathing and keeps two copies of the
 * same controls, a custom menu and a scene menu, in step. SwitchTo can be called from
 * RefreshValues, from a held key combination in Update, or from outside this class. It relabels
 * both menus and shows both loading blockers. While the ventilator runs, it hands a list of timed
 * UpdateTick steps to SwitchToCoroutine; otherwise it writes the final step at once. Interrupt
 * stops a running transition and rebuilds the labels from the model's current pt_motiv, and
 * str_curStatus plus cor_switchTo are the state these paths share.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Object that handles the activity (and other stuff) of the patient as follows:
///     - Active (Position 1)
///     - Passive (Position 2)
/// </summary>
public class PatientActivitySwitch : MonoBehaviour
{
    // ================
    //      Fields
    // ================
    [Header("• Custom Menu")]
    [SerializeField] private GameObject go_loadingBlocker;
    /// <summary>
    /// While the patient is active this button is made non-interactable and btn_passive
    /// interactable, and the reverse when passive; each _scene field below mirrors its custom-menu
    /// counterpart.
    /// </summary>
    [SerializeField] private Button btn_active;
    [SerializeField] private Button btn_passive;
    [SerializeField] private TextMeshProUGUI  txt_secondsRemaining;
    [SerializeField] private TextMeshProUGUI txt_currentStatus;
    /// <summary>
    /// Shows the respiratory drive caption when active and the metabolic rate caption when passive.
    /// </summary>
    [SerializeField] private Text txt_metabolicRate;
    [Space]
    [Header("• Scene Menu")]
    [SerializeField] private GameObject go_loadingBlocker_scene;
    [SerializeField] private Button btn_active_scene;
    [SerializeField] private Button btn_passive_scene;
    [SerializeField] private TextMeshProUGUI  txt_secondsRemaining_scene;
    [SerializeField] private TextMeshProUGUI txt_currentStatus_scene;
    [SerializeField] private Text txt_metabolicRate_scene;

    /// <summary>
    /// Handle of the running SwitchToCoroutine; SwitchTo and Interrupt stop it first, so a new
    /// switch replaces the old transition rather than overlapping it.
    /// </summary>
    private Coroutine cor_switchTo;
    /// <summary>
    /// Step last written by SwitchToCoroutine; its position in the list, found with IndexOf,
    /// selects the next step.
    /// </summary>
    private UpdateTick currentTick;

    [Space]
    [SerializeField] private float f_activePassiveThreshold = 0.002f;
    /// <summary>
    /// Each list is a timeline of steps with rising timeThreshold in seconds; while running every
    /// step is applied in turn, otherwise only the last one, and a running transition needs at
    /// least two entries.
    /// </summary>
    [SerializeField] private List<UpdateTick> list_activeToPassive = new List<UpdateTick>();
    [SerializeField] private List<UpdateTick> list_passiveToActive = new List<UpdateTick>();

    [Space]
    [SerializeField] private KeyCode key_base = KeyCode.Space;
    /// <summary>
    /// key_base must be held while key_increase or key_decrease is pressed, as checked in Update.
    /// </summary>
    [SerializeField] private KeyCode key_increase = KeyCode.Space;
    [SerializeField] private KeyCode key_decrease = KeyCode.Space;

    /// <summary>
    /// Status last requested through SwitchTo, "active" or "passive"; it starts passive and is what
    /// RefreshValues and Update compare against.
    /// </summary>
    private string str_curStatus = "passive";

    // ================
    //      Methods
    // ================
    /// <summary>
    /// Used by mode change
    /// </summary>
    public void RefreshValues()
    {
        // While the ventilator runs, a mode change halts any transition in progress instead of
        // starting a new one.
        if ( VentilatorLogic.Instance.RunModeActive.Equals( RunMode.Running ) )
        {
            Interrupt();
        }
        else
        {
            float curPTMotiv = VentilatorLogic.Instance.patientModel.GetCustomModeSettingFloat( ModifyCustomModeParamDirect.CustomModifiableParams.pt_motiv.ToString() );

            // Switches only when the model's pt_motiv and the recorded status disagree; when they
            // already match nothing happens.
            if ( (curPTMotiv > f_activePassiveThreshold) && str_curStatus.Equals( "passive" ) )
            {
                SwitchTo("active");
                return;
            }
            else if ( curPTMotiv <= f_activePassiveThreshold && str_curStatus.Equals( "active" ) )
            {
                SwitchTo( "passive" );
                return;
            }
        }
    }

    private void Update()
    {
        if ( Input.GetKey( key_base ) )
        {
            if ( Input.GetKeyDown( key_increase ) )
            {
                // The request is ignored while either loading blocker is visible, meaning a
                // transition is still under way, or when the patient is already active.
                if (go_loadingBlocker.activeInHierarchy == false && go_loadingBlocker_scene.activeInHierarchy == false && str_curStatus.Equals( "passive" ) )
                {
                    this.SwitchTo( "active" );
                }
                else
                {
                    return;
                }
            }
            else if ( Input.GetKeyDown( key_decrease ) )
            {
                // Mirror of the increase case: only from active, and only with both blockers
                // hidden.
                if ( go_loadingBlocker.activeInHierarchy == false && go_loadingBlocker_scene.activeInHierarchy == false && str_curStatus.Equals( "active" ) )
                    {
                        this.SwitchTo( "passive" );
                }
            }
            else
            {
                return;
            }
        }
    }

    public void SwitchTo( string activeString )
    {
        // Cancels a transition already in progress so its remaining steps stop writing to the
        // patient model.
        if( cor_switchTo != null ) { StopCoroutine( cor_switchTo ); }

        // Both blockers stay visible until the transition ends: the coroutine hides them at its
        // end, or the non-running branch hides them right away.
        go_loadingBlocker.SetActive( true );
        go_loadingBlocker_scene.SetActive( true );

        // Any string other than "active" takes the passive branch below but is still stored
        // exactly as given.
        this.str_curStatus = activeString;

        if ( activeString.Equals( "active" ) )
        {
            Debug.Log( "Switching to active" );
            btn_active.interactable = false;
            btn_active_scene.interactable = false;

            btn_passive.interactable = true;
            btn_passive_scene.interactable = true;

            if ( GUITranslationTable.Instance )
            {
                txt_currentStatus.text = GUITranslationTable.Instance.GetTextByID("patient_activity_active");
                txt_currentStatus_scene.text = GUITranslationTable.Instance.GetTextByID("patient_activity_active");
                
                txt_metabolicRate.text = GUITranslationTable.Instance.GetTextByID("patient_respiratorydrive_h");
                txt_metabolicRate_scene.text = GUITranslationTable.Instance.GetTextByID("patient_respiratorydrive_h");
            }

            // While running, the steps are applied over time by SwitchToCoroutine, and the (S)CMV
            // and SIMV modes also show a message that spontaneous breathing is not supported
            // there.
            if (VentilatorLogic.Instance.RunModeActive.Equals(RunMode.Running))
            {
                cor_switchTo = StartCoroutine(SwitchToCoroutine( list_passiveToActive ));

                if (VentilatorLogic.Instance.activeModeName.Equals("(S)CMV") || VentilatorLogic.Instance.activeModeName.Equals("SIMV"))
                {
                    UserMessage UserMsg = FindObjectOfType<UserMessage>();
                    UserMsg.SetActiveAndSetText("ERROR_notsupported_spontaneousbreathing");
                }
            }
            else
            {
                // Not running: only the final step is written, both as current setting and as
                // initial parameter, and the blockers are removed at once; Last throws on an empty
                // list.
                UpdateTick last_item = list_passiveToActive.Last();

                for ( int i = 0; i < last_item.valuesToEdit.Length; i++ )
                {
                    // valuesToEdit[i] pairs with values[i], so values must be at least as long as
                    // valuesToEdit.
                    VentilatorLogic.Instance.patientModel.CustomModeSettingsFloat( last_item.valuesToEdit[i].ToString(), last_item.values[i] );
                    VentilatorLogic.Instance.patientModel.modifyInitialParameter( last_item.valuesToEdit[i].ToString(), last_item.values[i] );
                }

                go_loadingBlocker.SetActive( false );
                go_loadingBlocker_scene.SetActive( false );
            }

            return;
        }
        else
        {
            Debug.Log( "Switching to passive" );
            btn_active.interactable = true;
            btn_active_scene.interactable = true;

            btn_passive.interactable = false;
            btn_passive_scene.interactable = false;

            if ( GUITranslationTable.Instance )
            {
                txt_currentStatus.text = GUITranslationTable.Instance.GetTextByID("patient_activity_passive");
                txt_currentStatus_scene.text = GUITranslationTable.Instance.GetTextByID("patient_activity_passive");
                
                txt_metabolicRate.text = GUITranslationTable.Instance.GetTextByID("patient_metabolicrate_h");
                txt_metabolicRate_scene.text = GUITranslationTable.Instance.GetTextByID("patient_metabolicrate_h");
            }

            // Same as the active branch, but using the active-to-passive timeline and showing no
            // mode message.
            if ( VentilatorLogic.Instance.RunModeActive.Equals( RunMode.Running ) ) { cor_switchTo = StartCoroutine( SwitchToCoroutine( list_activeToPassive ) ); }
            else
            {
                UpdateTick last_item = list_activeToPassive.Last();

                for ( int i = 0; i < last_item.valuesToEdit.Length; i++ )
                {
                    VentilatorLogic.Instance.patientModel.CustomModeSettingsFloat( last_item.valuesToEdit[i].ToString(), last_item.values[i] );
                    VentilatorLogic.Instance.patientModel.modifyInitialParameter( last_item.valuesToEdit[i].ToString(), last_item.values[i] );
                }

                go_loadingBlocker.SetActive( false );
                go_loadingBlocker_scene.SetActive( false );
            }

            return;
        }
    }

    public void Interrupt()
    {
        if ( cor_switchTo != null ) { StopCoroutine( cor_switchTo ); }

        float cur_patientMotiv = VentilatorLogic.Instance.patientModel.GetCustomModeSettingFloat( ModifyCustomModeParamDirect.CustomModifiableParams.pt_motiv.ToString() );
        float cur_metabolicRate = VentilatorLogic.Instance.patientModel.GetCustomModeSettingFloat( ModifyCustomModeParamDirect.CustomModifiableParams.otis_mod.ToString() );

        // pt_motiv is written back as a current setting and otis_mod as an initial parameter, so
        // the partly reached values are what remains after the stop.
        VentilatorLogic.Instance.patientModel.CustomModeSettingsFloat( ModifyCustomModeParamDirect.CustomModifiableParams.pt_motiv.ToString(), cur_patientMotiv );
        VentilatorLogic.Instance.patientModel.modifyInitialParameter( ModifyCustomModeParamDirect.CustomModifiableParams.otis_mod.ToString(), cur_metabolicRate );

        // Labels and buttons follow the actual pt_motiv against the threshold rather than
        // str_curStatus, which this method leaves unchanged.
        if ( cur_patientMotiv > f_activePassiveThreshold )
        {
            if ( GUITranslationTable.Instance )
            {
                txt_currentStatus.text = GUITranslationTable.Instance.GetTextByID("patient_activity_active");
                txt_currentStatus_scene.text = GUITranslationTable.Instance.GetTextByID("patient_activity_active");
            }

            btn_active.interactable = false;
            btn_active_scene.interactable = false;

            btn_passive.interactable = true;
            btn_passive_scene.interactable = true;
        }
        else
        {
            if ( GUITranslationTable.Instance )
            {
                txt_currentStatus.text = GUITranslationTable.Instance.GetTextByID("patient_activity_passive");
                txt_currentStatus_scene.text = GUITranslationTable.Instance.GetTextByID("patient_activity_passive");
            }

            btn_active.interactable = true;
            btn_active_scene.interactable = true;

            btn_passive.interactable = false;
            btn_passive_scene.interactable = false;
        }

        go_loadingBlocker.SetActive( false );
        go_loadingBlocker_scene.SetActive( false );
    }

    /// <summary>
    /// Applies curList step by step in real seconds while counting down on both menus. With
    /// thresholds 0, 5 and 10 the timer starts at 11; step 0 is written and five one-second waits
    /// bring it to 6, then step 1 and five more waits bring it to 1. Step 2, the last, gets a wait
    /// of 0, and the next pass finds no further index, leaves the loop and hides the blockers.
    /// </summary>
    private IEnumerator SwitchToCoroutine( List<UpdateTick> curList )
    {
        // Works on a copy so changes to the serialized list's membership during the transition do
        // not affect it.
        List<UpdateTick> tempList = new List<UpdateTick>(curList);

        // One more than the last threshold, which is why the display stops at 1 rather than 0 in
        // the traced example.
        int totalTimer = tempList.Last().timeThreshold + 1;
        txt_secondsRemaining.text = totalTimer.ToString();
        txt_secondsRemaining_scene.text = totalTimer.ToString();

        int curIndex = 0;
        float curOtisValue = VentilatorLogic.Instance.patientModel.GetCustomModeSettingFloat("otis_mod");

        // Initial Value
        currentTick = tempList.First();

        for ( int i = 0; i < currentTick.valuesToEdit.Length; i++ )
        {
            VentilatorLogic.Instance.patientModel.CustomModeSettingsFloat( currentTick.valuesToEdit[i].ToString(), currentTick.values[i] );
            VentilatorLogic.Instance.patientModel.modifyInitialParameter( currentTick.valuesToEdit[i].ToString(), currentTick.values[i] );
        }

        // Requires at least two entries; the first wait is the gap between the first two
        // thresholds.
        int timeToWait = tempList[1].timeThreshold - tempList[0].timeThreshold;
        for ( int i = 0; i < timeToWait; i++ )
        {
            totalTimer--;

            txt_secondsRemaining.text = totalTimer.ToString();
            txt_secondsRemaining_scene.text = totalTimer.ToString();

            yield return new WaitForSeconds(1f);
        }

        while ( totalTimer > 0 )
        {
            // IndexOf compares UpdateTick references, since the class declares no Equals override.
            curIndex = tempList.IndexOf( currentTick );
            curIndex++;

            // Past the last step the transition stops even if the countdown has not reached zero.
            if ( curIndex.Equals( tempList.Count ) )
            {
                Debug.Log("LAST");
                break;
            }

            int time = currentTick.timeThreshold;

            currentTick = tempList[curIndex];

            for ( int i = 0; i < currentTick.valuesToEdit.Length; i++ )
            {
                VentilatorLogic.Instance.patientModel.CustomModeSettingsFloat( currentTick.valuesToEdit[i].ToString(), currentTick.values[i] );
                VentilatorLogic.Instance.patientModel.modifyInitialParameter( currentTick.valuesToEdit[i].ToString(), currentTick.values[i] );
            }

            // The last step gets no wait, so the while loop ends on its next pass.
            timeToWait = ( curIndex + 1 < tempList.Count ) ? tempList[curIndex + 1].timeThreshold - currentTick.timeThreshold : 0;
            for ( int i = 0; i < timeToWait; i++ )
            {
                totalTimer--;

                // If the countdown runs out before the gaps do, the remaining waits are skipped
                // and the while condition ends the transition after this step.
                if ( totalTimer <= 0 )
                {
                    break;
                }

                txt_secondsRemaining.text = totalTimer.ToString();
                txt_secondsRemaining_scene.text = totalTimer.ToString();

                yield return new WaitForSeconds(1f);
            }

            yield return null;
        }

        go_loadingBlocker.SetActive( false );
        go_loadingBlocker_scene.SetActive( false );

        yield return null;
    }

    /// <summary>
    /// Shows the unsupported-spontaneous-breathing message only when the recorded status is active;
    /// in passive nothing is shown.
    /// </summary>
    public void SpontBreathingNotSupported()
    {
        if ( str_curStatus.Equals("active") )
        {
            UserMessage UserMsg = FindObjectOfType<UserMessage>();
            UserMsg.SetActiveAndSetText("ERROR_notsupported_spontaneousbreathing");
        }
        
    }

    // ================
    //      Classes
    // ================
    [Serializable]
    public class UpdateTick
    {
        /// <summary>
        /// Seconds from the start of a transition at which this step is written; gaps between
        /// neighbours become wait counts, and a gap of zero or less gives no wait.
        /// </summary>
        public int timeThreshold;

        /// <summary>
        /// Parallel to values: entry i of each array describes one parameter write.
        /// </summary>
        public ModifyCustomModeParamDirect.CustomModifiableParams[] valuesToEdit = new ModifyCustomModeParamDirect.CustomModifiableParams[0];
        public float[] values = new float[0];

        /// <summary>
        /// Returns the value paired with otis_mod, falling back to the first value when otis_mod is
        /// not listed.
        /// </summary>
        public float GetOtisValue()
        {
            int index = 0;

            if ( valuesToEdit.Contains( ModifyCustomModeParamDirect.CustomModifiableParams.otis_mod ) )
            {
                index = valuesToEdit.ToList().IndexOf( ModifyCustomModeParamDirect.CustomModifiableParams.otis_mod );
            }

            return values[index];
        }

        /// <summary>
        /// Same lookup for pt_motiv, with the same fallback to the first value.
        /// </summary>
        public float GetPTMotivValue()
        {
            int index = 0;

            if ( valuesToEdit.Contains( ModifyCustomModeParamDirect.CustomModifiableParams.pt_motiv ) )
            {
                index = valuesToEdit.ToList().IndexOf( ModifyCustomModeParamDirect.CustomModifiableParams.pt_motiv );
            }

            return values[index];
        }
    }
}
