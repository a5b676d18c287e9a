/*
 * Gives the parameter buttons and panels of the UI their view of ParameterLogic: each call looks a
 * ControlledParameter up by unity ID in either the active or the virtual ventilation mode, chosen
 * by a flag, and reads, formats or steps it. Readers that find no parameter return a sentinel
 * instead of throwing: -10000 for slider values, -100 for percentages, -1 for numbers and "NID"
 * for strings. Editing runs StartEdit, then Increase or Decrease calls, then EndEdit; StartEdit
 * records which mode is being edited, and the steppers act only when the button's flag matches it.
 * The hot-parameter dirty flag in GlobalVariables is set by the steppers and cleared by EndEdit.
 */
using UnityEngine;
using UnityEngine.UI;

public class DummyParamSingletonsModeManager
{
    /// <summary>
    /// Mode of the parameter being edited, written only by StartEdit. The Calculate...Change
    /// helpers compare it with the button's bIsVirtual: both false steps the active parameter, both
    /// true the virtual one, and a mismatch steps nothing, so StartEdit must run before Increase or
    /// Decrease.
    /// </summary>
    private bool currentModdedIsVirtual;

    /// <summary>
    /// Toggled by StartParamModification: the same button again clears it, another button replaces
    /// it.
    /// </summary>
    private Button _activeButton;
    private ButtonRefHolder _activeBRef;

    private ParameterLogic parameterLogic;

    public int iRegisteredButtonCount;

    public DummyParamSingletonsModeManager(ParameterLogic parameterLogic)
    {
        this.parameterLogic = parameterLogic;
    }

    /// <summary>
    /// A button with an empty or null unity ID is only logged; any other button only fires the
    /// global parameter refresh event.
    /// </summary>
    public void CatchUnregistered(ButtonRefHolder b)
    {
        if (b.unity_ID == string.Empty || b.unity_ID == null)
        {
            Debug.LogError("Missing unity ID on ",b);
            return;
        }
            

        EventSystemExtension.TriggerParamRefresh();

    }

    /// <summary>
    /// Edit value of the parameter in the chosen mode; if the lookup leaves the parameter null, the
    /// -10000 sentinel comes back and callers must tell it apart from real values.
    /// </summary>
    public float GetEditValueFloat(string unity_id, bool isVirtual)
    {
        ControlledParameter param = null;
        float newEditValue = -10000;
        if (!isVirtual)
        {
            parameterLogic.ActiveVentilationMode.TryGetValue(unity_id, out param);
            if (param != null)
            {
                newEditValue = param.GetCurrentEditValueFloat();
            }
        }
        else
        {
            parameterLogic.VirtualVentilationMode.TryGetValue(unity_id, out param);
            if (param != null)
            {
                newEditValue = param.GetCurrentEditValueFloat();
            }
        }
        return newEditValue;
    }

    /// <summary>
    /// Slider top: the dynamic max when the parameter has one, otherwise its fixed max; -10000 when
    /// no parameter is found.
    /// </summary>
    public float GetMaxValueFloatForSlider(string unity_id, bool isVirtual)
    {
        ControlledParameter param = null;
        float newMaxValue = -10000;
        if (!isVirtual)
        {
            parameterLogic.ActiveVentilationMode.TryGetValue(unity_id, out param);
            if (param != null)
            {
                newMaxValue = param.HasDynamicMax() ? param.GetDynamicMax() : param.GetMaxValue();
            }
        }
        else
        {
            parameterLogic.VirtualVentilationMode.TryGetValue(unity_id, out param);
            if (param != null)
            {
                newMaxValue = param.HasDynamicMax() ? param.GetDynamicMax() : param.GetMaxValue();
            }
        }
        return newMaxValue;
    }

    /// <summary>
    /// Slider bottom, mirroring GetMaxValueFloatForSlider: dynamic min if present, else fixed min,
    /// else -10000.
    /// </summary>
    public float GetMinValueFloatForSlider(string unity_id, bool isVirtual)
    {
        ControlledParameter param = null;
        float newMinValue = -10000;
        if (!isVirtual)
        {
            parameterLogic.ActiveVentilationMode.TryGetValue(unity_id, out param);
            if (param != null)
            {
                newMinValue = param.HasDynamicMin() ? param.GetDynamicMin() : param.GetMinValue();
            }
        }
        else
        {
            parameterLogic.VirtualVentilationMode.TryGetValue(unity_id, out param);
            if (param != null)
            {
                newMinValue = param.HasDynamicMin() ? param.GetDynamicMin() : param.GetMinValue();
            }
        }
        return newMinValue;
    }

    /// <summary>
    /// Reads only the virtual mode and expects a ControlledNumberParameter there, since the cast
    /// fails for any other parameter type; a missing ID logs an error and returns -10000.
    /// </summary>
    public float GetResValueFloatForSlider(string unity_id)
    {
        ControlledParameter param = null;
        float newResValue = -10000;
        parameterLogic.VirtualVentilationMode.TryGetValue(unity_id, out param);
        if (param != null)
        {
            newResValue = ((ControlledNumberParameter)param).GetEditValueResolution(false);
        }
        else
        {
            Debug.LogError("p was null");
        }
        return newResValue;
    }

    public void StartParamModification(ButtonRefHolder br, Button bT)
    {
        if (_activeButton == bT)
        {
            _activeButton = null;
        }
        else
        {
            _activeButton = bT;
        }
    }

    /// <summary>
    /// getControl's result is used without a null check, so the unity ID must exist in the chosen
    /// mode. Recording bVirt here is what lets later Increase and Decrease calls reach this
    /// parameter.
    /// </summary>
    public void StartEdit(ButtonRefHolder br, ParamControl p, bool bVirt)
    {
        if (!bVirt)
            parameterLogic.ActiveVentilationMode.getControl(br.unity_ID).StartEditing();
        else
            parameterLogic.VirtualVentilationMode.getControl(br.unity_ID).StartEditing();
        currentModdedIsVirtual = bVirt;
    }

    /// <summary>
    /// confirmEdit is passed straight to EndEditing. The dirty flag is cleared before the refresh
    /// and ended-editing events fire, so their handlers read it as false; currentModdedIsVirtual
    /// keeps its value.
    /// </summary>
    public void EndEdit(ButtonRefHolder br, ParamControl p, bool bVirt, bool confirmEdit)
    {
        if (!bVirt)
            parameterLogic.ActiveVentilationMode.getControl(br.unity_ID).EndEditing(confirmEdit);
        else
            parameterLogic.VirtualVentilationMode.getControl(br.unity_ID).EndEditing(confirmEdit);
        
        GlobalVariables.HotParamIsDirty = false;
        EventSystemExtension.TriggerParamRefresh();
        EventSystemExtension.TriggerEndedEditingHotControl();
    }

    /// <summary>
    /// The control type only picks the helper; for an increase each of the three helpers ends in
    /// IncreaseEditValue on the same parameter, and other types change nothing. br.ParamChange runs
    /// in every case.
    /// </summary>
    public void Increase(ButtonRefHolder br, ParamControl p)
    {
        switch (p._myParamControlType)
        {
            case ParamControl.ParamControlledType.Current:
                CalculateParamsAfterCurrentChange(1, br.unity_ID, br.bIsVirtual);
                break;
            case ParamControl.ParamControlledType.Max:
                CalculateParamsAfterMaxChange(1, br.unity_ID, br.bIsVirtual);
                break;
            case ParamControl.ParamControlledType.Min:
                CalculateParamsAfterMinChange(1, br.unity_ID, br.bIsVirtual);
                break;
            default:
                break;
        }

        br.ParamChange();

        // Marks the hot control dirty on its first step; the flag stays set until EndEdit clears
        // it, and steps on other controls leave it alone.
        if (!GlobalVariables.HotParamIsDirty)
            if (GlobalVariables.hotParamControl != null)
            {
                if (p == GlobalVariables.hotParamControl)
                {
                    GlobalVariables.HotParamIsDirty = true;
                }
            }
    }

    /// <summary>
    /// Same flow as Increase with a step of -1; a Current-type decrease of Height_cm can be refused
    /// in CalculateParamsAfterCurrentChange.
    /// </summary>
    public void Decrease(ButtonRefHolder br, ParamControl p)
    {

        if (p._myParamControlType == ParamControl.ParamControlledType.Current)
        {
            CalculateParamsAfterCurrentChange(-1, br.unity_ID, br.bIsVirtual);
        }
        else if (p._myParamControlType == ParamControl.ParamControlledType.Min)
        {
            CalculateParamsAfterMinChange(-1, br.unity_ID, br.bIsVirtual);
        }
        else if (p._myParamControlType == ParamControl.ParamControlledType.Max)
        {
            CalculateParamsAfterMaxChange(-1, br.unity_ID, br.bIsVirtual);
        }

        br.ParamChange();

        if (!GlobalVariables.HotParamIsDirty)
            if (GlobalVariables.hotParamControl != null)
            {
                if (p == GlobalVariables.hotParamControl)
                {
                    GlobalVariables.HotParamIsDirty = true;
                }
            }

    }
    #region Increase/Decrease

    /// <summary>
    /// The sign of change only picks increase or decrease; the step size comes from the parameter
    /// itself. With isVirtual and currentModdedIsVirtual different, param stays null and the call
    /// does nothing.
    /// </summary>
    void CalculateParamsAfterCurrentChange(float change, string unity_id, bool isVirtual)
    {
        ControlledParameter param = null;

        // get reference to active or virtual param
        if (!(isVirtual || currentModdedIsVirtual))
        {
            param = parameterLogic.ActiveVentilationMode.getControl(unity_id);
        }
        else if (isVirtual && currentModdedIsVirtual)
        {
            param = parameterLogic.VirtualVentilationMode.getControl(unity_id);
        }


        if (param != null)
        {
            // Debug output for the Psupport parameter only.
            if (unity_id.Equals("Psupport"))
            {
                Debug.Log("UNITY ID: " + unity_id + " -- " + param.GetCurrentEditValueString());
            }

            if (change > 0)
            {
                param.IncreaseEditValue();
            }
            else if(unity_id.Equals("Height_cm"))
            {
                Debug.Log("Cur Value: " + param.GetCurrentValueInt() + "\nCur EDIT Value: " + param.GetCurrentEditValueInt());

                if (param.GetCurrentEditValueInt() >= 132)
                {
                    param.DecreaseEditValue();
                }
                else
                {
                    Debug.LogWarning("TEMP - HEIGHT cannot go lower than 130");
                    UserMessage_ScenarioCanvasHolder messageHolder = MonoBehaviour.FindObjectOfType<UserMessage_ScenarioCanvasHolder>();
                    messageHolder.SetActiveAndSetText("ERROR_function_not_available");
                }
            }
            else
            {
               
                param.DecreaseEditValue();
            }
        }
    }

    /// <summary>
    /// Same mode rule as CalculateParamsAfterCurrentChange, without the Height_cm or Psupport
    /// cases.
    /// </summary>
    void CalculateParamsAfterMaxChange(float change, string unity_id, bool isVirtual)
    {
        if (!(isVirtual || currentModdedIsVirtual))
        {
            ControlledParameter param = parameterLogic.ActiveVentilationMode.getControl(unity_id);
            if (param != null)
            {
                if (change > 0)
                {
                    param.IncreaseEditValue();
                }
                else
                {
                    param.DecreaseEditValue();
                }
            }
        }
        else if (isVirtual && currentModdedIsVirtual)
        {
            ControlledParameter param = parameterLogic.VirtualVentilationMode.getControl(unity_id);
            if (param != null)
            {
                if (change > 0)
                {
                    param.IncreaseEditValue();
                }
                else
                {
                    param.DecreaseEditValue();
                }
            }
        }
    }

    /// <summary>
    /// Steps the parameter exactly as CalculateParamsAfterMaxChange does.
    /// </summary>
    void CalculateParamsAfterMinChange(float change, string unity_id, bool isVirtual)
    {
        if (!(isVirtual || currentModdedIsVirtual))
        {
            ControlledParameter param = parameterLogic.ActiveVentilationMode.getControl(unity_id);
            if (param != null)
            {
                if (change > 0)
                {
                    param.IncreaseEditValue();
                }
                else
                {
                    param.DecreaseEditValue();
                }
            }
        }
        else if (isVirtual && currentModdedIsVirtual)
        {
            ControlledParameter param = parameterLogic.VirtualVentilationMode.getControl(unity_id);
            if (param != null)
            {
                if (change > 0)
                {
                    param.IncreaseEditValue();
                }
                else
                {
                    param.DecreaseEditValue();
                }
            }
        }
    }
    #endregion

    // conversions for gui / ui-graphic purposes

    #region triangles

    public float ReturnNewTriPercent(string unity_ID, bool bVirt)
    {
        // Percent of the current value, not the edit value, as ControlledParameter computes it;
        // -100 when the ID is not in the chosen mode.
        ControlledParameter p = null;

        if (!bVirt && parameterLogic.ActiveVentilationMode.TryGetValue(unity_ID, out p))
        {
            return p.GetCurrentValuePercent();
        }
        else if (bVirt && parameterLogic.VirtualVentilationMode.TryGetValue(unity_ID, out p))
        {
            return p.GetCurrentValuePercent();
        }
        else
            return -100;
    }

    /// <summary>
    /// True only for a ControlledNumberParameter that has a max limit term; any other parameter
    /// type or a missing ID gives false.
    /// </summary>
    public bool HasActiveDynamicMax(string unity_ID, bool bVirt)
    {
        ControlledParameter p = null;

        if (!bVirt && parameterLogic.ActiveVentilationMode.TryGetValue(unity_ID, out p))
        {
            if (p is ControlledNumberParameter)
            {
                ControlledNumberParameter nP = (ControlledNumberParameter)p;
                return nP.HasMaxLimitTerm();
            }
            else
                return false;
        }
        else if (bVirt && parameterLogic.VirtualVentilationMode.TryGetValue(unity_ID, out p))
        {
            if (p is ControlledNumberParameter)
            {
                ControlledNumberParameter nP = (ControlledNumberParameter)p;
                return nP.HasMaxLimitTerm();
            }
            else
                return false;
        }
        else
            return false;
    }

    /// <summary>
    /// Min counterpart of HasActiveDynamicMax.
    /// </summary>
    public bool HasActiveDynamicMin(string unity_ID, bool bVirt)
    {
        ControlledParameter p = null;

        if (!bVirt && parameterLogic.ActiveVentilationMode.TryGetValue(unity_ID, out p))
        {
            if (p is ControlledNumberParameter)
            {
                ControlledNumberParameter nP = (ControlledNumberParameter)p;
                return nP.HasMinLimitTerm();
            }
            else
                return false;
        }
        else if (bVirt && parameterLogic.VirtualVentilationMode.TryGetValue(unity_ID, out p))
        {
            if (p is ControlledNumberParameter)
            {
                ControlledNumberParameter nP = (ControlledNumberParameter)p;
                return nP.HasMinLimitTerm();
            }
            else
                return false;
        }
        else
            return false;
    }

    /// <summary>
    /// Dynamic max as a percent from ControlledNumberParameter; -100 for other parameter types or a
    /// missing ID.
    /// </summary>
    public float ReturnNewDynamicMaxPercent(string unity_ID, bool bVirt)
    {
        ControlledParameter p = null;

        if (!bVirt && parameterLogic.ActiveVentilationMode.TryGetValue(unity_ID, out p))
        {
            if (p is ControlledNumberParameter)
            {
                ControlledNumberParameter nP = (ControlledNumberParameter)p;
                return nP.GetCurrentDynamicMaxPercent();
            }
            else
                return -100;
        }
        else if (bVirt && parameterLogic.VirtualVentilationMode.TryGetValue(unity_ID, out p))
        {
            if (p is ControlledNumberParameter)
            {
                ControlledNumberParameter nP = (ControlledNumberParameter)p;
                return nP.GetCurrentDynamicMaxPercent();
            }
            else
                return -100;
        }
        else
            return -100;
    }

    /// <summary>
    /// Min counterpart of ReturnNewDynamicMaxPercent, with the same -100 cases.
    /// </summary>
    public float ReturnNewDynamicMinPercent(string unity_ID, bool bVirt)
    {
        ControlledParameter p = null;

        if (!bVirt && parameterLogic.ActiveVentilationMode.TryGetValue(unity_ID, out p))
        {
            if (p is ControlledNumberParameter)
            {
                ControlledNumberParameter nP = (ControlledNumberParameter)p;
                return nP.GetCurrentDynamicMinPercent();
            }
            else
                return -100;
        }
        else if (bVirt && parameterLogic.VirtualVentilationMode.TryGetValue(unity_ID, out p))
        {
            if (p is ControlledNumberParameter)
            {
                ControlledNumberParameter nP = (ControlledNumberParameter)p;
                return nP.GetCurrentDynamicMinPercent();
            }
            else
                return -100;
        }
        else
            return -100;
    }
    #endregion triangles

    #region bars

    /// <summary>
    /// Bar for a range split over two parameters: the top is the max parameter's fixed max and the
    /// bottom the min parameter's fixed min; both IDs must be found in the same mode, or -100 comes
    /// back.
    /// </summary>
    public float ReturnNewBarMaxWithUnityIds(string unity_ID_Max, string unity_ID_Min, bool bVirt)
    {
        ControlledParameter Pmax = null;
        ControlledParameter PminMin = null;

        if (!bVirt && parameterLogic.ActiveVentilationMode.TryGetValue(unity_ID_Max, out Pmax) && parameterLogic.ActiveVentilationMode.TryGetValue(unity_ID_Min, out PminMin))
        {
            return calcMaxForBar(Pmax.GetCurrentEditValueFloat(), Pmax.GetMaxValue(), PminMin.GetMinValue());
        }
        else if (bVirt && parameterLogic.VirtualVentilationMode.TryGetValue(unity_ID_Max, out Pmax) && parameterLogic.VirtualVentilationMode.TryGetValue(unity_ID_Min, out PminMin))
        {
            return calcMaxForBar(Pmax.GetCurrentEditValueFloat(), Pmax.GetMaxValue(), PminMin.GetMinValue());
        }
        else
            return -100;
    }

    /// <summary>
    /// Mirror of ReturnNewBarMaxWithUnityIds: Pmin supplies the edit value and the bottom, PmaxMax
    /// the top.
    /// </summary>
    public float ReturnNewBarMinWithUnityIds(string unity_ID_Min, string unity_ID_Max, bool bVirt)
    {
        ControlledParameter Pmin = null;
        ControlledParameter PmaxMax = null;

        if (!bVirt && parameterLogic.ActiveVentilationMode.TryGetValue(unity_ID_Min, out Pmin) && parameterLogic.ActiveVentilationMode.TryGetValue(unity_ID_Max, out PmaxMax))
        {
            return calcMinForBar(Pmin.GetCurrentEditValueFloat(), PmaxMax.GetMaxValue(), Pmin.GetMinValue());
        }
        else if (bVirt && parameterLogic.VirtualVentilationMode.TryGetValue(unity_ID_Min, out Pmin) && parameterLogic.VirtualVentilationMode.TryGetValue(unity_ID_Max, out PmaxMax))
        {
            return calcMinForBar(Pmin.GetCurrentEditValueFloat(), PmaxMax.GetMaxValue(), Pmin.GetMinValue());
        }
        else
            return -100;
    }

    /// <summary>
    /// One-parameter bar: the range runs from the parameter's own fixed min to its fixed max.
    /// </summary>
    public float ReturnNewBarMaxPercent(string unity_ID, bool bVirt)
    {
        ControlledParameter p = null;

        if (!bVirt && parameterLogic.ActiveVentilationMode.TryGetValue(unity_ID, out p))
        {
            return calcMaxForBar(p.GetCurrentEditValueFloat(), p.GetMaxValue(), p.GetMinValue());
        }
        else if (bVirt && parameterLogic.VirtualVentilationMode.TryGetValue(unity_ID, out p))
        {
            return calcMaxForBar(p.GetCurrentEditValueFloat(), p.GetMaxValue(), p.GetMinValue());
        }
        else
            return -100;
    }

    /// <summary>
    /// Distance of currentMax below the top of the range, in percent. Example: range 10..60 and
    /// current 50 give (60 - 50) / 50 * 100 = 20. A value above MaxMax gives a negative result, and
    /// MaxMax equal to MinMin divides by zero, giving infinity or NaN rather than an exception.
    /// </summary>
    float calcMaxForBar(float currentMax, float MaxMax, float MinMin)
    {
        float range = MaxMax - MinMin;
        float percentMax = (((MaxMax - currentMax) / range) * 100);

        return percentMax;
    }

    public float ReturnNewBarMinPercent(string unity_ID, bool bVirt)
    {
        ControlledParameter p = null;

        if (!bVirt && parameterLogic.ActiveVentilationMode.TryGetValue(unity_ID, out p))
        {
            return calcMinForBar(p.GetCurrentEditValueFloat(), p.GetMaxValue(), p.GetMinValue());
        }
        else if (bVirt && parameterLogic.VirtualVentilationMode.TryGetValue(unity_ID, out p))
        {
            return calcMinForBar(p.GetCurrentEditValueFloat(), p.GetMaxValue(), p.GetMinValue());
        }
        else
            return -100;
    }

    /// <summary>
    /// Distance of currentMin above the bottom, in percent. Example: range 10..60 and current 20
    /// give (20 - 10) / 50 * 100 = 20, so a bar's two ends are measured from opposite sides.
    /// </summary>
    float calcMinForBar(float currentMin, float MaxMax, float MinMin)
    {
        float range = MaxMax - MinMin;
        float percentMin = (((currentMin - MinMin) / range) * 100);

        return percentMin;
    }

    /// <summary>
    /// Places a caller-given value, not a stored one, on a two-parameter bar, measured from the top
    /// as in calcMaxForBar.
    /// </summary>
    public float CurrentValPercentPositionTwoIDs(float paramCurrentVal, string UnityIDMax, string UnityIDMin, bool bVirt)
    {
        ControlledParameter p = null;
        ControlledParameter pM = null;

        if (!bVirt && parameterLogic.ActiveVentilationMode.TryGetValue(UnityIDMax, out p) && parameterLogic.ActiveVentilationMode.TryGetValue(UnityIDMin,out pM))
        {
            return calcMaxForBar(paramCurrentVal, p.GetMaxValue(), pM.GetMinValue());
        }
        else if (bVirt && parameterLogic.VirtualVentilationMode.TryGetValue(UnityIDMax, out p) && parameterLogic.VirtualVentilationMode.TryGetValue(UnityIDMin, out pM))
        {
            return calcMaxForBar(paramCurrentVal, p.GetMaxValue(), pM.GetMinValue());
        }
        else
            return -100;
    }

    /// <summary>
    /// Single-parameter form of CurrentValPercentPositionTwoIDs.
    /// </summary>
    public float CurrentValPercentPositionOneID(float paramCurrentVal, string UnityID, bool bVirt)
    {
        ControlledParameter p = null;

        if (!bVirt && parameterLogic.ActiveVentilationMode.TryGetValue(UnityID, out p))
        {
            return calcMaxForBar(paramCurrentVal, p.GetMaxValue(), p.GetMinValue());
        }
        else if (bVirt && parameterLogic.VirtualVentilationMode.TryGetValue(UnityID, out p))
        {
            return calcMaxForBar(paramCurrentVal, p.GetMaxValue(), p.GetMinValue());
        }
        else
            return -100;
    }
    #endregion bars

    // Values for GUI
    public int ReturnNewEnumValue(string unity_ID, bool bVirt)
    {
        // Edit value as an int; -1 on a miss, which cannot be told apart from a real -1.
        ControlledParameter p = null;

        if (!bVirt && parameterLogic.ActiveVentilationMode.TryGetValue(unity_ID, out p))
        {
            return p.GetCurrentEditValueInt();
        }
        else if (bVirt && parameterLogic.VirtualVentilationMode.TryGetValue(unity_ID, out p))
        {
            return p.GetCurrentEditValueInt();
        }
        else
            return -1;
    }

    /// <summary>
    /// Formatted edit value; bVirt defaults to the active mode, and "NID" marks a missing ID.
    /// </summary>
    public string ReturnNewValue(string unity_ID, bool bVirt = false)
    {
        ControlledParameter p = null;

        if (!bVirt && parameterLogic.ActiveVentilationMode.TryGetValue(unity_ID, out p))
        {
            return p.GetCurrentEditValueString();
        }
        else if (bVirt && parameterLogic.VirtualVentilationMode.TryGetValue(unity_ID, out p))
        {
            return p.GetCurrentEditValueString();
        }
        else
            return "NID";
    }

    /// <summary>
    /// Float edit value with -1 on a miss, where GetEditValueFloat returns -10000 instead.
    /// </summary>
    public float ReturnNewValueFloat(string unity_ID, bool bVirt)
    {
        ControlledParameter p = null;

        if (!bVirt && parameterLogic.ActiveVentilationMode.TryGetValue(unity_ID, out p))
        {
            return p.GetCurrentEditValueFloat();
        }
        else if (bVirt && parameterLogic.VirtualVentilationMode.TryGetValue(unity_ID, out p))
        {
            return p.GetCurrentEditValueFloat();
        }
        else
            return -1;
    }

    /// <summary>
    /// Fixed max, formatted by the parameter itself.
    /// </summary>
    public string ReturnNewMaxValue(string unity_ID, bool bVirt)
    {
        ControlledParameter p = null;

        if (!bVirt && parameterLogic.ActiveVentilationMode.TryGetValue(unity_ID, out p))
        {
            return p.FormatValue(p.GetMaxValue());
        }
        else if (bVirt && parameterLogic.VirtualVentilationMode.TryGetValue(unity_ID, out p))
        {
            return p.FormatValue(p.GetMaxValue());
        }
        else
            return "NID";
    }

    /// <summary>
    /// Fixed min, formatted the same way.
    /// </summary>
    public string ReturnNewMinValue(string unity_ID, bool bVirt)
    {
        ControlledParameter p = null;

        if (!bVirt && parameterLogic.ActiveVentilationMode.TryGetValue(unity_ID, out p))
        {
            return p.FormatValue(p.GetMinValue());
        }
        else if (bVirt && parameterLogic.VirtualVentilationMode.TryGetValue(unity_ID, out p))
        {
            return p.FormatValue(p.GetMinValue());
        }
        else
            return "NID";
    }

    /// <summary>
    /// Formatted limit as the slider uses it: dynamic max when present, else the fixed max.
    /// </summary>
    public string ReturnNewDynamicMaxValue(string unity_ID, bool bVirt)
    {
        ControlledParameter p = null;

        if (!bVirt && parameterLogic.ActiveVentilationMode.TryGetValue(unity_ID, out p))
        {
            return p.FormatValue(p.HasDynamicMax() ? p.GetDynamicMax() : p.GetMaxValue());
        }
        else if (bVirt && parameterLogic.VirtualVentilationMode.TryGetValue(unity_ID, out p))
        {
            return p.FormatValue(p.HasDynamicMax() ? p.GetDynamicMax() : p.GetMaxValue());
        }
        else
            return "NID";
    }

    /// <summary>
    /// Min counterpart of ReturnNewDynamicMaxValue.
    /// </summary>
    public string ReturnNewDynamicMinValue(string unity_ID, bool bVirt)
    {
        ControlledParameter p = null;

        if (!bVirt && parameterLogic.ActiveVentilationMode.TryGetValue(unity_ID, out p))
        {
            return p.FormatValue(p.HasDynamicMin() ? p.GetDynamicMin() : p.GetMinValue());
        }
        else if (bVirt && parameterLogic.VirtualVentilationMode.TryGetValue(unity_ID, out p))
        {
            return p.FormatValue(p.HasDynamicMin() ? p.GetDynamicMin() : p.GetMinValue());
        }
        else
            return "NID";
    }

    // populate Tri-Panel 
    public bool IsParamActive(string unity_ID, bool bVirt = false)
    {
        // Active means getControl finds the ID in the chosen mode; unlike the readers above, this
        // goes through getControl rather than TryGetValue.
        if (!bVirt)
            return parameterLogic.ActiveVentilationMode.getControl(unity_ID) != null;
        else
            return parameterLogic.VirtualVentilationMode.getControl(unity_ID) != null;
    }
}
