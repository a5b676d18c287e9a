/*
 * Binds one slider, its labels and step buttons to a single custom-mode setting of the patient
 * model, keyed by the enum member name. Inspector flags pick a path: compliance, patient effort
 * and resistance values go through their updater components, while any other setting is clamped
 * and written straight to the model. Outside the Running run mode, effort and resistance step
 * presses apply at once through UpdateImmediate. While Running, presses stack in an accumulator
 * and start a gradual update with a ghost preview, until ResetMultipleIncrement clears the
 * accumulator. Scenario-change and parameter-refresh events re-read the model into the controls,
 * and two flags keep slider callbacks from writing back values the script set itself.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class ModifyCustomModeParamDirect : MonoBehaviour
{
    /// <summary>
    /// Member names are used verbatim as setting keys, because ToString() of the selected member is
    /// passed to the patient model, so renaming a member changes the key it reads and writes.
    /// </summary>
    public enum CustomModifiableParams
    {
        r_mech,
        frc_mod,	// FRC*
        pt_motiv,	// Patient Effort
        otis_mod	// OT/IS Criteria Modifier
    }

    /// <summary>
    /// The value handlers test these in the order compliance, patient effort, resistance, so the
    /// first one set wins; with none set the generic path is used.
    /// </summary>
    [SerializeField] private bool b_isPatientEffort = false;
    [SerializeField] private bool b_isPatientRate = false;
    [SerializeField] private bool b_isResistance = false;
    [SerializeField] private bool b_isCompliance = false;

	[SerializeField] private bool b_isSceneSetting = false;
	
    [SerializeField] private ComplianceUpdater ref_complianceUpdater = null;
    [SerializeField] private PatientEffortUpdater ref_effortUpdater = null;
    [SerializeField] private ResistanceUpdater ref_resistanceUpdater = null;

    /// <summary>
    /// Step added or removed per press; it is also passed to each updater's StartUpdating.
    /// </summary>
    public float fIncrement = 0.1f;

    /// <summary>
    /// Clamp bounds for the generic slider path and for step presses; outside Running, a press that
    /// would leave them is ignored.
    /// </summary>
    public float min = 0f;
    public float max = 1f;

    public CustomModifiableParams myModifiableParam = CustomModifiableParams.r_mech;

    /// <summary>
    /// Increase, Decrease and the generic slider path skip their write when the new value is
    /// approximately equal to this; UpdateCurrentVal lets other code set it.
    /// </summary>
    public float currentVal = 0.0f; // value of the current param (say r_mech)
    public string currentValFormat = "0.0"; // formatted to fit number of places

    public Slider mySlider = null;
    public Text currentValText = null; // slider val as text
    public Text minValText = null;
    public Text maxValText = null;

    [SerializeField] private GameObject go_patientRate = null;

    private string ParamToMod = string.Empty;

    /// <summary>
    /// Signed sum of the presses made while Running, added to the model value to form the preview
    /// target; Increase adds to it, Decrease subtracts, and ResetMultipleIncrement zeroes it.
    /// </summary>
    private float f_multipleIncrement = 0.0f;

    /// <summary>
    /// Static, so every instance shares one compliance target; it starts at 1.15 and is overwritten
    /// by OnValueChangeEnded, Increase and Decrease.
    /// </summary>
    private static float currentTargetCompliance = 1.15f;

    void Start()
    {
        // Start runs after the first OnEnable, so that first RefreshView call still sees an empty
        // key and leaves the controls alone.
        ParamToMod = myModifiableParam.ToString();

        if (VentilatorLogic.Instance.patientModel != null && ParamToMod != string.Empty)
        {
			// Listeners are added only when a patient model exists; OnDestroy removes them under
			// the same condition.
			EventSystemExtension.ChangeScenario.AddListener(RefreshView);
			EventSystemExtension.ParamRefresh.AddListener(RefreshView);

            RefreshView();
        }
    }

    private void OnDestroy()
    {
        if (VentilatorLogic.Instance != null && VentilatorLogic.Instance.patientModel != null && ParamToMod != string.Empty)
        {
			EventSystemExtension.ChangeScenario.RemoveListener(RefreshView);
			EventSystemExtension.ParamRefresh.RemoveListener(RefreshView);
        }
    }

    private void OnEnable()
    {
        RefreshView();
    }

    static List<Action> actionQueue = new List<Action>();
    private void RefreshView()
    {
        // Skipping during Running keeps the slider at the accumulated preview set by Increase or
        // Decrease instead of snapping back to the model value.
        if(VentilatorLogic.Instance.RunModeActive.Equals(RunMode.Running))
        {
            return;
        }
        
        // The compliance slider holds a percent offset rather than the model value, so it is never
        // refreshed from the model.
        if (b_isCompliance == true) return;

        if (VentilatorLogic.Instance.patientModel != null && ParamToMod != string.Empty)
        {
            currentVal = VentilatorLogic.Instance.patientModel.GetCustomModeSettingFloat(ParamToMod);
            if (mySlider != null)
            {
                // Raised before the slider is written so the generic branch of OnValueChanged
                // consumes the resulting callback and clears the flag instead of writing the value
                // back.
                internalRefreshChange = true;
                if (b_isCompliance == false)
                    mySlider.value = currentVal;
            }
            if (currentValText != null)
            {
                // For patient effort the value is truncated to int: 0 gives the translated passive
                // label (or "---") and hides the rate object, any other value gives an empty
                // string and shows it.
                currentValText.text = (b_isPatientEffort == true) ? PatientEffortAsString((int)currentVal) : currentVal.ToString(currentValFormat);

                if (b_isPatientRate == true)
                {
                    mySlider.value = VentilatorLogic.Instance.patientModel.GetCustomModeSettingFloat(ParamToMod);
                }
            }
        }
    }

    //==========
    private bool b_forceSetValue = false;
    private bool internalRefreshChange = false;

    public void OnValueChangeEnded()
    {
        if (b_forceSetValue == true) return;

        if (b_isCompliance == true)
        {
            // The slider range is recomputed from the model each time, e.g. compliance 1.0 gives
            // -50 to 50 because both raw percentages (70 and 100) are capped at 50.
            mySlider.minValue = -CalculateMinComplianceValue();
            mySlider.maxValue = CalculateMaxComplianceValue();

            float curCompliance = VentilatorLogic.Instance.patientModel.GetCustomModeSettingFloat(ParamToMod);

            // The slider value is a percentage of the model compliance, e.g. compliance 1.0 with
            // the slider at 20 gives a target of 1.2.
            currentTargetCompliance = curCompliance + (curCompliance * (mySlider.value * 0.01f));

            ref_complianceUpdater.StartUpdating(currentTargetCompliance, fIncrement, currentValFormat);

        }
        else if (b_isPatientEffort == true)
        {
            //set value
            ref_effortUpdater.StartUpdating(mySlider.value, fIncrement, currentValFormat);
        }
        else if (b_isResistance == true)
        {
            //set value
            ref_resistanceUpdater.StartUpdating(mySlider.value, fIncrement, currentValFormat);
        }
    }

    public void OnValueChanged(float value)
    {
        if (b_forceSetValue == true) return;

        if (b_isCompliance == true)
        {
            // Slider moves are ignored while a compliance update is still running.
            if (ComplianceUpdater.b_isUpdatingCompliance == true) return;

            float curCompliance = VentilatorLogic.Instance.patientModel.GetCustomModeSettingFloat(ParamToMod);
            float maxVal = CalculateMaxComplianceValue();
            float minVal = CalculateMinComplianceValue();

            // The label ends up as the slider value followed by a percent sign, with a leading
            // plus when it is above the model compliance and "+0%" when they are equal.
            if (value > curCompliance)
            {
                float percentSetting = ((value - curCompliance) / curCompliance);
                if (percentSetting > maxVal)
                {
                    percentSetting = maxVal;
                }
                currentValText.text = "+" + percentSetting.ToString() + "%";
                currentValText.text = "+" + value.ToString() + "%";
            }
            else if (value < curCompliance)
            {
                float percentSetting = ((value - curCompliance) / curCompliance);
                if (percentSetting > minVal)
                {
                    percentSetting = minVal;
                }

                currentValText.text = percentSetting.ToString() + "%";
                currentValText.text = value.ToString() + "%";
            }
            else
            {
                currentValText.text = "+0%";
            }
        }
        else if (b_isPatientEffort == true)
        {
            // Applied immediately only outside Running; while Running, slider moves come from the
            // Increase and Decrease previews and must not be applied here.
            if(true != VentilatorLogic.Instance.RunModeActive.Equals(RunMode.Running))
            { 
                ref_effortUpdater.UpdateImmediate(value);
            }
        }
        else if (b_isResistance == true)
        {
            if (true != VentilatorLogic.Instance.RunModeActive.Equals(RunMode.Running))
            { 
                ref_resistanceUpdater.UpdateImmediate(value);
            }
        }
        else
        {
            // Example with min 0 and max 1: a value of 1.3 becomes 1, and if currentVal is already
            // 1 nothing is written; currentVal takes whatever CustomModeSettingsFloat returns.
            if (internalRefreshChange == false)
            {
                float newVal = value;
                if (newVal < min)
                {
                    newVal = min;
                }
                else if (newVal > max)
                {
                    newVal = max;
                }
                if (!Mathf.Approximately(currentVal, newVal))
                {
                    if (VentilatorLogic.Instance.patientModel != null && ParamToMod != string.Empty)
                    {
                        currentVal = VentilatorLogic.Instance.patientModel.CustomModeSettingsFloat(ParamToMod, newVal);
                    }
                    if (currentValText != null && b_isPatientEffort == false)
                    {
                        currentValText.text = currentVal.ToString(currentValFormat);
                    }
                }
            }
            else
            {
                internalRefreshChange = false;
            }
        }
    }

    //==========
    private void Update()
    {
    }

    /// <summary>
    /// Increase this instance.
    /// </summary>
    public void Increase()
    {
        if (!VentilatorLogic.Instance.RunModeActive.Equals(RunMode.Running))
        {
            // Re-derived here so a press works even if Start has not yet set the key.
            ParamToMod = myModifiableParam.ToString();
            float curParamVal = VentilatorLogic.Instance.patientModel.GetCustomModeSettingFloat(ParamToMod);
            // Example: value 0.9, step 0.1 and max 1 gives 1.0, which is not above max, so the
            // press is applied.
            if ((curParamVal + fIncrement) > max)
            {
                return;
            }

            // Outside Running only resistance and effort react; compliance and generic settings
            // are left unchanged by a press.
            if (b_isResistance == true)
            {
                ref_resistanceUpdater.UpdateImmediate(VentilatorLogic.Instance.patientModel.GetCustomModeSettingFloat(ParamToMod) + fIncrement);
            }
            if (b_isPatientEffort == true)
            {
                ref_effortUpdater.UpdateImmediate(VentilatorLogic.Instance.patientModel.GetCustomModeSettingFloat(ParamToMod) + fIncrement);
            }
        }
        else
        {
            float increaseVal = 0.0f;

            if (b_isResistance == true || b_isPatientEffort == true)
            {
                // Presses stack on the model value, e.g. model 5, step 1 and three presses give a
                // preview of 8.
                f_multipleIncrement += fIncrement;
                increaseVal = VentilatorLogic.Instance.patientModel.GetCustomModeSettingFloat(ParamToMod) + f_multipleIncrement;

                if (b_isResistance == true)
                {
                    ref_resistanceUpdater.DisplayGhost();
                }
                else
                {
                    ref_effortUpdater.DisplayGhost();
                }
                // Setting the slider fires OnValueChanged, which skips UpdateImmediate for these
                // two because the run mode is Running.
                mySlider.value = increaseVal;
            }
            else
            {
                increaseVal = VentilatorLogic.Instance.patientModel.GetCustomModeSettingFloat(ParamToMod) + fIncrement;
            }

            if (b_isCompliance == true)
            {
                float curCompliance = VentilatorLogic.Instance.patientModel.GetCustomModeSettingFloat(ParamToMod);
                // Compliance shares the accumulator but uses its own target; the increaseVal
                // computed above is not used for it.
                f_multipleIncrement += fIncrement;

                currentTargetCompliance = curCompliance + f_multipleIncrement;


                // The target is capped at 2.0, the same bound CalculateMaxComplianceValue measures
                // against.
                if (currentTargetCompliance >= 2.0f)
                {
                    currentTargetCompliance = 2.0f;
                }
                ref_complianceUpdater.DisplayGhost();
                // Example: model 1.0 and accumulator 0.3 give a target of 1.3, shown as 30
                // percent.
                float percent = ((currentTargetCompliance - curCompliance) / curCompliance) * 100;
                ref_complianceUpdater.SetVirtualText(percent);
            }

            if (increaseVal < min)
            {
                increaseVal = min;
            }
            else if (increaseVal > max)
            {
                increaseVal = max;
            }

            // Compliance always proceeds, so each press restarts the updater even if currentVal
            // matches.
            if (!Mathf.Approximately(currentVal, increaseVal) || b_isCompliance == true)
            {
                if (VentilatorLogic.Instance.patientModel != null && ParamToMod != string.Empty)
                {
                    if (b_isCompliance == true)
                    {
                        ref_complianceUpdater.StartUpdating(currentTargetCompliance, fIncrement, currentValFormat);
                        currentVal = currentTargetCompliance;
                    }
                    else if (b_isPatientEffort == true)
                    {
                        ref_effortUpdater.StartUpdating(increaseVal, fIncrement, currentValFormat);
                        currentVal = increaseVal;
                    }
                    else if (b_isResistance == true)
                    {
                        Debug.Log("INCREASE");
                        ref_resistanceUpdater.StartUpdating(increaseVal, fIncrement, currentValFormat);
                        currentVal = increaseVal;
                    }
                    else
                    {
                        // The slider write that follows triggers OnValueChanged, whose generic
                        // branch sees an approximately equal value and does not write again.
                        currentVal = VentilatorLogic.Instance.patientModel.CustomModeSettingsFloat(ParamToMod, increaseVal);
                        if (mySlider != null)
                        {
                            mySlider.value = currentVal;
                        }
                    }


                    // The label is written here only for the generic path.
                    if (currentValText != null && b_isCompliance == false && b_isPatientEffort == false && b_isResistance == false)
                    {
                        currentValText.text = currentVal.ToString(currentValFormat);
                    }
                }
            }
        }
    }

    public void Decrease()
    {
        if (!VentilatorLogic.Instance.RunModeActive.Equals(RunMode.Running))
        {
            ParamToMod = myModifiableParam.ToString();
            
            float curParamVal = VentilatorLogic.Instance.patientModel.GetCustomModeSettingFloat(ParamToMod);
            if ((curParamVal - fIncrement) < min)
            {
                return;
            }

            if (b_isResistance == true)
            {
                ref_resistanceUpdater.UpdateImmediate(VentilatorLogic.Instance.patientModel.GetCustomModeSettingFloat(ParamToMod) - fIncrement);
            }
            if (b_isPatientEffort == true)
            {
                ref_effortUpdater.UpdateImmediate(VentilatorLogic.Instance.patientModel.GetCustomModeSettingFloat(ParamToMod) - fIncrement);
            }

        }
        else
        {
            float decreaseVal = 0.0f;
            if (b_isResistance == true || b_isPatientEffort == true)
            {
                // Decrease subtracts from the same signed accumulator as Increase, so mixing up
                // and down presses before a reset cancels out.
                f_multipleIncrement -= fIncrement;
                if(b_isResistance == true)
                {
                    ref_resistanceUpdater.DisplayGhost();
                }
                if(b_isPatientEffort == true)
                {
                    ref_effortUpdater.DisplayGhost();
                }

                // Example: model 5, step 1 and two Decrease presses after one Increase give a
                // preview of 4.
                decreaseVal = VentilatorLogic.Instance.patientModel.GetCustomModeSettingFloat(ParamToMod) + f_multipleIncrement;
                mySlider.value = decreaseVal;
            }
            else
            {
                decreaseVal = VentilatorLogic.Instance.patientModel.GetCustomModeSettingFloat(ParamToMod) - fIncrement;
            }

            if (b_isCompliance == true)
            {
                float curCompliance = VentilatorLogic.Instance.patientModel.GetCustomModeSettingFloat(ParamToMod);
                f_multipleIncrement -= fIncrement;

                currentTargetCompliance = curCompliance + f_multipleIncrement;

                // The target is floored at 0.3, the same bound CalculateMinComplianceValue
                // measures against.
                if (currentTargetCompliance <= 0.3f)
                {
                    currentTargetCompliance = 0.3f;
                }

                ref_complianceUpdater.DisplayGhost();
                float percent = ((currentTargetCompliance - curCompliance) / curCompliance) * 100;
                ref_complianceUpdater.SetVirtualText(percent);
            }

            if (decreaseVal < min)
            {
                decreaseVal = min;
            }
            else if (decreaseVal > max)
            {
                decreaseVal = max;
            }

            // As in Increase, compliance always proceeds and restarts its updater on every press.
            if (!Mathf.Approximately(currentVal, decreaseVal) || b_isCompliance == true)
            {
                if (VentilatorLogic.Instance.patientModel != null && ParamToMod != string.Empty)
                {
                    if (b_isCompliance == true)
                    {
                        ref_complianceUpdater.StartUpdating(currentTargetCompliance, fIncrement, currentValFormat);
                        currentVal = currentTargetCompliance;
                    }
                    else if(b_isPatientEffort == true)
                    {
                        ref_effortUpdater.StartUpdating(decreaseVal,fIncrement,currentValFormat);
                        currentVal = decreaseVal;
                    }
                    else if(b_isResistance == true)
                    {
                        ref_resistanceUpdater.StartUpdating(decreaseVal,fIncrement,currentValFormat);
                        currentVal = decreaseVal;
                    }
                    else
                    {
                        currentVal = VentilatorLogic.Instance.patientModel.CustomModeSettingsFloat(ParamToMod, decreaseVal);
                        if (mySlider != null)
                        {
                            mySlider.value = currentVal;
                        }
                    }

                    if (currentValText != null && b_isCompliance == false && b_isPatientEffort == false && b_isResistance == false)
                    {
                        currentValText.text = currentVal.ToString(currentValFormat);
                    }
                }
            }
        }
    }

    private string PatientEffortAsString(int effort)
    {
        if (effort.Equals(0))
        {
            if (go_patientRate)
            {
                go_patientRate.SetActive(false);
            }
            if (GUITranslationTable.Instance != null)
            {
				return GUITranslationTable.Instance.GetTextByID("patient_effort_passive");
            }
            return "---";
        }
        else
        {
            if (go_patientRate)
            {
                go_patientRate.SetActive(true);
            }
            return string.Empty;
        }
    }

    /// <summary>
    /// Percent the compliance can fall before reaching 0.3, capped at 50, e.g. 0.5 gives 40 and 1.0
    /// gives 70, capped to 50.
    /// </summary>
    private float CalculateMinComplianceValue()
    {
        float percentage = 0f;
        float curCompliance = VentilatorLogic.Instance.patientModel.GetCustomModeSettingFloat(ParamToMod);

        percentage = ((curCompliance - 0.3f) / curCompliance) * 100;

        if (percentage > 50)
            percentage = 50;

        return percentage;
    }

    /// <summary>
    /// Percent the compliance can rise before reaching 2.0, capped at 50, e.g. 1.5 gives about 33.3
    /// and 1.0 gives 100, capped to 50.
    /// </summary>
    private float CalculateMaxComplianceValue()
    {
        float percentage = 0f;
        float curCompliance = VentilatorLogic.Instance.patientModel.GetCustomModeSettingFloat(ParamToMod);

        percentage = ((2.0f - curCompliance) / curCompliance) * 100;

        if (percentage > 50)
            percentage = 50;

        return percentage;
    }

    public void UpdateCurrentVal(float newCurVal)
    {
        currentVal = newCurVal;
    }

    /// <summary>
    /// After this, the next press while Running starts again from the model value alone.
    /// </summary>
    public void ResetMultipleIncrement()
    {
        f_multipleIncrement = 0.0f;
    }

    public void ForceUpdateValues()
    {
        // Raised so the slider callbacks fired by the write below return early instead of starting
        // an update; only the resistance path is refreshed here.
        b_forceSetValue = true;
        float newValue = 0.0f;
        if (b_isResistance == true)
        {
            newValue = VentilatorLogic.Instance.patientModel.GetCustomModeSettingFloat(ParamToMod);
            mySlider.value = newValue;
            currentVal = newValue;
            currentValText.text = currentVal.ToString(currentValFormat);
        }

        b_forceSetValue = false;
    }
}
