/*
 * Holds a numeric setting whose value is kept inside a range. Fixed Min and Max come from
 * initRange for the mode, and dynamic limits set per context can only narrow them. coerce snaps a
 * value to the resolution and clamps it into the merged limits. Switching off is stored as
 * VALUE_OFF_MIN or VALUE_OFF_MAX, and each is allowed only on the side named by the range's
 * OffMode. There is an active range and a lazily created preset range; m_range points at the one
 * in use, and the preset hooks reset, switch and copy them. Editing steps a separate m_editValue,
 * which is written to m_value on confirm.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using VentBackend;

public class ControlledNumberParameter : ControlledParameter {

	/// <summary>
	/// Sentinels that mean switched off at the low or the high end. The code always compares them
	/// by exact equality, never by ordering against the limits.
	/// </summary>
	public const float VALUE_OFF_MIN = -100000f;
    public const float VALUE_OFF_MAX = 100000f;

    /// <summary>
    /// Indexed by getDecimalsAfterComma, so that method must return 0 to 6; for example, 2 selects
    /// "0.00", and 12.3 then formats as "12.30".
    /// </summary>
    private static string[] FLOAT_FORMATS = new string[] { "0", "0.0", "0.00", "0.000", "0.0000", "0.00000", "0.000000" };

    /// <summary>
    /// One set of limits: fixed Min and Max, up to three per-context dynamic limits, their combined
    /// dynamic min and max, and the merged limits that coerce and stepping actually use.
    /// </summary>
    public class Range
    {
        /// <summary>
        /// One slot per context, where NEGATIVE_INVALID means that context sets no limit. The list
        /// is allocated on first use with three slots, so a context index outside 0 to 2 throws in
        /// setDynamicMin and setDynamicMax.
        /// </summary>
        protected float[] m_dynamicMinList;
        protected float[] m_dynamicMaxList;

        public ControlOffMode OffMode;
        private ControlledNumberParameter m_owner;

        /// <summary>
        /// The tightest valid entry of the matching list, or NEGATIVE_INVALID when no context sets
        /// one; setDynamicMin and setDynamicMax recompute these values.
        /// </summary>
        protected float m_dynamicMin = NEGATIVE_INVALID;
        protected float m_dynamicMax = NEGATIVE_INVALID;
        /// <summary>
        /// Min raised to the dynamic min and Max lowered to the dynamic max, as recomputed by
        /// updateMergedMin and updateMergedMax.
        /// </summary>
        protected float m_mergedMin = MINIMUM_VALID;
        protected float m_mergedMax = 999990f;
        public float Min = MINIMUM_VALID;
        public float Max = 999990f;

        public Range(ControlledNumberParameter owner)
        {
            m_owner = owner;
        }

        public float MergedMax { get { return m_mergedMax; } }
        public float MergedMin { get { return m_mergedMin; } }
        public float DynamicMin { get { return m_dynamicMin; } }
        public float DynamicMax { get { return m_dynamicMax; } }

        /// <summary>
        /// Maps x linearly onto 0 to 100 across the fixed Min..Max. For example, with Min 5 and Max
        /// 25, x = 10 gives 5 * 100 / 20 = 25. Values below MINIMUM_VALID are returned as they are,
        /// so invalid markers stay recognisable to callers.
        /// </summary>
        public float getScaledPercent(float x)
        {
            if (x < MINIMUM_VALID)
            {
                return x;
            }
            return (x - Min) * 100f / (Max - Min);
        }

        public float getScaledDynamicMin() { return getScaledPercent(m_dynamicMin); }
        public float getScaledDynamicMax() { return getScaledPercent(m_dynamicMax); }

        /// <summary>
        /// Re-reads the fixed limits and the off mode from the owner's initRange for this mode,
        /// then clears every context's dynamic limit. Allocated lists are kept and only their
        /// entries are reset.
        /// </summary>
        public void reloadDefaults(VentModeID mode, float ibw)
        {
            m_owner.initRange(mode, ref Min, ref Max, ref OffMode);
            if (m_dynamicMaxList != null)
            {
                for (int i = 0; i < m_dynamicMaxList.Length; i++)
                {
                    m_dynamicMaxList[i] = NEGATIVE_INVALID;
                }
            }
            if (m_dynamicMinList != null)
            {
                for (int i = 0; i < m_dynamicMinList.Length; i++)
                {
                    m_dynamicMinList[i] = NEGATIVE_INVALID;
                }
            }
            m_dynamicMax = NEGATIVE_INVALID;
            m_dynamicMin = NEGATIVE_INVALID;

            // This must run after the clearing, because both updates read m_dynamicMax and
            // m_dynamicMin; afterwards the merged limits equal Min and Max.
            updateMergedMax();
            updateMergedMin();
        }

        /// <summary>
        /// The checks run in order, so a value below MINIMUM_VALID is handled by the first branch
        /// even if it also equals an off sentinel. In that branch it becomes the sentinel for
        /// OffMode, or stays unchanged when OffMode is neither MIN_OFF nor MAX_OFF. An off sentinel
        /// that the range does not allow becomes the merged limit on its side.
        /// </summary>
        public float coerce(float x)
        {
            float val = x;
            if (x < MINIMUM_VALID)
            {
                if (OffMode == ControlOffMode.MIN_OFF)
                {
                    val = VALUE_OFF_MIN;
                }
                else if (OffMode == ControlOffMode.MAX_OFF)
                {
                    val = VALUE_OFF_MAX;
                }
            }
            else if (x == VALUE_OFF_MIN)
            {
                if (OffMode != ControlOffMode.MIN_OFF)
                {
                    val = m_mergedMin;
                }
            }
            else if (x == VALUE_OFF_MAX)
            {
                if (OffMode != ControlOffMode.MAX_OFF)
                {
                    val = m_mergedMax;
                }
            }
            else
            {
                // Rounds to the nearest multiple of the resolution at x, then clamps. For example,
                // with resolution 0.5 and merged limits 2..10, 7.3 gives 7.3 / 0.5 = 14.6, rounded
                // to 15, so 7.5, while 12 clamps to 10.
                float res = m_owner.getResolution(x);
                val = Mathf.Max(m_mergedMin, Mathf.Min(m_mergedMax, res * Mathf.Round(x / res)));
            }
            return val;
        }

        /// <summary>
        /// Creates the list lazily with three empty slots; lists that already exist are left as
        /// they are.
        /// </summary>
        protected void validateDynamicMaxList()
        {
            if (m_dynamicMaxList == null)
            {
                m_dynamicMaxList = new float[] { NEGATIVE_INVALID, NEGATIVE_INVALID, NEGATIVE_INVALID };
            }
        }

        protected void validateDynamicMinList()
        {
            if (m_dynamicMinList == null)
            {
                m_dynamicMinList = new float[] { NEGATIVE_INVALID, NEGATIVE_INVALID, NEGATIVE_INVALID };
            }
        }

        /// <summary>
        /// A dynamic max can only lower the merged max, never raise it above Max.
        /// </summary>
        protected void updateMergedMax()
        {
            m_mergedMax = Max;
            if (m_dynamicMax > NEGATIVE_INVALID)
            {
                m_mergedMax = Mathf.Min(m_mergedMax, m_dynamicMax);
            }
        }

        protected void updateMergedMin()
        {
            m_mergedMin = Min;
            if (m_dynamicMin > NEGATIVE_INVALID)
            {
                m_mergedMin = Mathf.Max(m_mergedMin, m_dynamicMin);
            }
        }

        /// <summary>
        /// Copies the limits and the already merged values directly, without recomputing them. A
        /// list is copied element by element only when the other range has one; both lists have the
        /// three slots that validateDynamicMaxList or validateDynamicMinList create.
        /// </summary>
        public void assign(Range other)
        {
            if(other.m_dynamicMaxList != null)
            {
                validateDynamicMaxList();
                for (int i = 0; i < m_dynamicMaxList.Length; i++)
                {
                    m_dynamicMaxList[i] = other.m_dynamicMaxList[i];
                }
            }
            if (other.m_dynamicMinList != null)
            {
                validateDynamicMinList();
                for (int i = 0; i < m_dynamicMinList.Length; i++)
                {
                    m_dynamicMinList[i] = other.m_dynamicMinList[i];
                }
            }

            OffMode = other.OffMode;
            Min = other.Min;
            Max = other.Max;
            m_dynamicMax = other.m_dynamicMax;
            m_dynamicMin = other.m_dynamicMin;
            m_mergedMax = other.m_mergedMax;
            m_mergedMin = other.m_mergedMin;
        }

        /// <summary>
        /// Merged values and context lists are not compared. Only the fields that updateMergedMax
        /// and updateMergedMin derive the merged values from, plus OffMode, are checked.
        /// </summary>
        public bool compare(Range other)
        {
            return other == this || (
                OffMode == other.OffMode && Min == other.Min && Max == other.Max
                && m_dynamicMin == other.m_dynamicMin && m_dynamicMax == other.m_dynamicMax);
        }

        /// <summary>
        /// A value within 0.0001 of either fixed limit, or outside them, clears this context's
        /// slot, since it would not narrow the range. Otherwise the value is floored to the
        /// resolution looked up just below it, so the limit never exceeds the request. For example,
        /// with resolution 1, 12.7 becomes 12. The effective dynamic max is the smallest valid
        /// slot, and the method returns true only when that value changed.
        /// </summary>
        public bool setDynamicMax(int context, float value)
        {
            if (value >= Max - 0.0001f || value <= Min + 0.0001f)
            {
                value = NEGATIVE_INVALID;
            }
            else
            {
                float res = m_owner.getResolution(value - 0.0001f);
                value = Mathf.Floor(value / res) * res;
            }

            validateDynamicMaxList();
            m_dynamicMaxList[context] = value;
            float newVal = NEGATIVE_INVALID;
            foreach (float v in m_dynamicMaxList)
            {
                if (v > NEGATIVE_INVALID)
                {
                    newVal = newVal > NEGATIVE_INVALID ? Mathf.Min(newVal, v) : v;
                }
            }
            bool unchanged = newVal == m_dynamicMax;
            m_dynamicMax = newVal;
            if (!unchanged)
            {
                updateMergedMax();
            }
            return !unchanged;
        }

        /// <summary>
        /// The mirror of setDynamicMax: the value is rounded up, so the limit never falls below the
        /// request, and the largest valid slot wins. For example, with resolution 0.5, 3.2 becomes
        /// ceil(6.4) * 0.5 = 3.5.
        /// </summary>
        public bool setDynamicMin(int context, float value)
        {
            if (value >= Max - 0.0001f || value <= Min + 0.0001f)
            {
                value = NEGATIVE_INVALID;
            }
            else
            {
                float res = m_owner.getResolution(value);
                value = Mathf.Ceil(value / res) * res;
            }

            validateDynamicMinList();
            m_dynamicMinList[context] = value;
            float newVal = NEGATIVE_INVALID;
            foreach (float v in m_dynamicMinList)
            {
                if (v > NEGATIVE_INVALID)
                {
                    newVal = newVal > NEGATIVE_INVALID ? Mathf.Max(newVal, v) : v;
                }
            }
            bool unchanged = newVal == m_dynamicMin;
            m_dynamicMin = newVal;
            if (!unchanged)
            {
                updateMergedMin();
            }
            return !unchanged;
        }
    }
    /// <summary>
    /// The range for the running mode. m_presetRange is created on the first preset, and m_range
    /// points at whichever of the two is in use.
    /// </summary>
    private Range m_activeRange;
    private Range m_presetRange;
    private Range m_range;

    /// <summary>
    /// m_value is the value in force. m_activeValue follows it only outside preset, so it survives
    /// a cancelled preset. m_editValue holds the pending value while editing.
    /// </summary>
    protected float m_value = NEGATIVE_INVALID;
    protected float m_activeValue = NEGATIVE_INVALID;
    protected float m_editValue = NEGATIVE_INVALID;

    public ControlledNumberParameter()
    {
        m_activeRange = new Range(this);
        m_presetRange = null;
        m_range = m_activeRange;
    }

    public ControlledParameter init(
        string uid, int id, uint modes, ControlledParameter[] siblings,
        string name, string labelId, string unit)
    {
        m_unit = unit;
        return init(uid, id, modes, siblings, name, labelId);
    }

    /// <summary>
    /// Must return an index into FLOAT_FORMATS, that is 0 to 6.
    /// </summary>
    public virtual int getDecimalsAfterComma(float x)
    {
        return 0;
    }

    /// <summary>
    /// The step size at x; the base class uses 1 everywhere. Callers pass x offset by 0.0001 to
    /// choose the band below or above a value where an override's resolution changes.
    /// </summary>
    public virtual float getResolution(float x)
    {
        return 1f;
    }

    /// <summary>
    /// When decrementing, it looks up the resolution just below the edit value, as increment and
    /// LowerValue do, so the step shown matches the step taken.
    /// </summary>
    public float GetEditValueResolution(bool increment)
    {
        float x = GetCurrentEditValueFloat();
        if (!increment)
        {
            x -= 0.0001f;
        }
        return getResolution(x);
    }

    /// <summary>
    /// Collects every change into one set of flags. Outside preset, a change of the active value
    /// also clears DefaultActive. DISPLAY is added only when not editing, because while editing the
    /// display shows m_editValue. Nothing is dispatched when neither value changed.
    /// </summary>
    protected void _setValue(float newValue, bool user)
    {
        ParameterEvents flags = 0;
        if (newValue != m_value)
        {
            m_value = newValue;
            flags |= ParameterEvents.VALUE;
        }
        if (!m_State.IsPreset())
        {
            if (newValue != m_activeValue)
            {
                m_activeValue = newValue;
                _setState(m_State & ~ControlledParameterState.DefaultActive);
                flags |= ParameterEvents.ACTIVEVALUE;
            }
        }

        if (flags != 0)
        {
            if (user)
            {
                flags |= ParameterEvents.USER;
            }
            if (!m_State.IsEdit())
            {
                flags |= ParameterEvents.DISPLAY;
            }
            dispatchEvent(flags);
        }

    }

    public override bool CurrentValueIsOff()
    {
        return m_value == VALUE_OFF_MAX || m_value == VALUE_OFF_MIN;
    }

    public override bool CanSwitchOff()
    {
        return m_range.OffMode != ControlOffMode.NONE;
    }

    public override float GetCurrentValueFloat()
    {
        return m_value;
    }

    public override int GetCurrentValueInt()
    {
        return Mathf.RoundToInt(m_value);
    }

    public override float GetActiveValueFloat()
    {
        return m_activeValue;
    }

    public override int GetActiveValueInt()
    {
        return Mathf.RoundToInt(m_activeValue);
    }

    /// <summary>
    /// Programmatic set: the value is coerced into the current range and not flagged as a user
    /// change.
    /// </summary>
    public override void SetValue(float value)
    {
        _setValue(m_range.coerce(value), false);
    }

    protected virtual string getFormatSpec(float x)
    {
        return FLOAT_FORMATS[getDecimalsAfterComma(x)];
    }

    /// <summary>
    /// The invalid check comes before the off check. The invariant culture keeps the decimal
    /// separator as '.', whatever the device locale; for example, 12.34 with one decimal gives
    /// "12.3".
    /// </summary>
    public override string FormatValue(float value)
    {
        if (value < MINIMUM_VALID)
        {
            return INVALID_VALUE_DISPLAY;
        }
        if (value == VALUE_OFF_MIN || value == VALUE_OFF_MAX)
        {
            return OFF_VALUE_DISPLAY;
        }
        return value.ToString(getFormatSpec(value), System.Globalization.CultureInfo.InvariantCulture);
    }

    public override string GetCurrentValueString()
    {
        return FormatValue(m_value);
    }

    /// <summary>
    /// Returns the next lower value without setting it. An off value yields the merged limit on its
    /// side, a valid value loses one resolution step taken just below it, and the result is neither
    /// clamped nor snapped. Values at or below NEGATIVE_INVALID come back unchanged.
    /// </summary>
    public override float LowerValue()
    {
        float value = m_value;
        if (value == VALUE_OFF_MIN)
        {
            value = m_range.MergedMin;
        }
        else if (value == VALUE_OFF_MAX)
        {
            value = m_range.MergedMax;
        }
        else if (value > NEGATIVE_INVALID)
        {
            value -= getResolution(value - 0.0001f);
        }
        return value;
    }

    /// <summary>
    /// From VALUE_OFF_MIN the next value up is the merged min, and VALUE_OFF_MAX stays where it is.
    /// </summary>
    public override float HigherValue()
    {
        float value = m_value;
        if (value == VALUE_OFF_MIN)
        {
            value = m_range.MergedMin;
        }
        else if (value == VALUE_OFF_MAX)
        {
            return value;
        }
        else if (value > NEGATIVE_INVALID)
        {
            value += getResolution(value + 0.0001f);
        }
        return value;
    }

    protected Range GetRange() { return m_range; }

    /// <summary>
    /// The base class gives a wide fixed range with no off mode for every mode; overrides fill in
    /// limits per mode through the refs.
    /// </summary>
    public virtual void initRange(VentModeID mode, ref float min, ref float max, ref ControlOffMode offMode)
    {
        min = MINIMUM_VALID;
        max = 999990f;
        offMode = ControlOffMode.NONE;
    }

    public bool MaxLimitActive() { return m_range.OffMode == ControlOffMode.MAX_OFF; }
    public bool MinLimitActive() { return m_range.OffMode == ControlOffMode.MIN_OFF; }
    public override float GetMaxValue() { return m_range.Max; }
    public override float GetMinValue() { return m_range.Min; }
    public override bool HasDynamicMax() { return m_range.DynamicMax > NEGATIVE_INVALID; }
    public override bool HasDynamicMin() { return m_range.DynamicMin > NEGATIVE_INVALID; }
    public override float GetDynamicMax() { return m_range.DynamicMax; }
    public override float GetDynamicMin() { return m_range.DynamicMin; }

    [Obsolete("Use HasDynamicMax / GetDynamicMax")]
    public bool HasMaxLimitTerm() { return HasDynamicMax(); }
    [Obsolete("Use HasDynamicMin / GetDynamicMin")]
    public bool HasMinLimitTerm() { return HasDynamicMin(); }

    public float GetCurrentDynamicMaxPercent() { return m_range.getScaledDynamicMax(); }
    public float GetCurrentDynamicMinPercent() { return m_range.getScaledDynamicMin(); }
    public override float GetDynamicMaxPercent() { return m_range.getScaledDynamicMax(); }
    public override float GetDynamicMinPercent() { return m_range.getScaledDynamicMin(); }

    /// <summary>
    /// Compares before switching, so a RANGE event fires only when the limits differ. Switching to
    /// a range with equal limits is silent.
    /// </summary>
    protected void setRange(Range r)
    {
        bool sameLimits = m_range.compare(r);
        if(m_range != r)
        {
            m_range = r;
        }
        if (!sameLimits)
        {
            dispatchEvent(ParameterEvents.RANGE);
        }
    }

    /// <summary>
    /// When the effective dynamic max changes, the RANGE event and a re-coerce of the current value
    /// run in one batch, so a value above the new limit is pulled down to it. endUpdate sits in
    /// finally to keep the batch balanced if a handler throws.
    /// </summary>
    public void SetDynamicMax(int context, float value)
    {
        if (m_range.setDynamicMax(context, value))
        {
            beginUpdate();
            try
            {
                dispatchEvent(ParameterEvents.RANGE);
                _setValue(m_range.coerce(m_value), false);
            }
            finally
            {
                endUpdate();
            }
        }
    }

    public void SetDynamicMin(int context, float value)
    {
        if (m_range.setDynamicMin(context, value))
        {
            beginUpdate();
            try
            {
                dispatchEvent(ParameterEvents.RANGE);
                _setValue(m_range.coerce(m_value), false);
            }
            finally
            {
                endUpdate();
            }
        }
    }

    /// <summary>
    /// A hook for subclasses that recompute dynamic limits into the given range; it returns true
    /// when they changed, and the base class changes nothing.
    /// </summary>
    public virtual bool _reloadDynamicLimits(VentConfigTimingPhilosophy vctp, VentModeID mode, bool backup, Range range)
    {
        return false;
    }

    /// <summary>
    /// The value is re-coerced even when no change is reported, so it always ends up within the
    /// current merged limits.
    /// </summary>
    protected override void InternalReloadDynamicLimits(VentConfigTimingPhilosophy vctp, VentModeID mode)
    {
        beginUpdate();
        try
        {
            if (_reloadDynamicLimits(vctp, mode, false, m_range))
            {
                dispatchEvent(ParameterEvents.RANGE);
            }
            _setValue(m_range.coerce(m_value), false);
        }
        finally
        {
            endUpdate();
        }
    }

    /// <summary>
    /// Ignored outside edit mode. Only DISPLAY is raised, since m_value is untouched.
    /// </summary>
    protected void _setEditValue(float newValue)
    {
        if (m_State.IsEdit())
        {
            m_editValue = newValue;
            dispatchEvent(ParameterEvents.DISPLAY);
        }
    }

    public bool CurrentEditValueIsOff()
    {
        return m_State.IsEdit() ? (m_editValue == VALUE_OFF_MAX || m_editValue == VALUE_OFF_MIN) : CurrentValueIsOff();        
    }

    /// <summary>
    /// Steps x by step units and returns whether it moved. Going up, VALUE_OFF_MAX stays,
    /// VALUE_OFF_MIN goes to the merged min, and a value below the merged max moves up, capped at
    /// it. For example, with resolution 1, merged max 10, x = 9 and step 3, v = 12 gives 10. At the
    /// cap, one more step reaches VALUE_OFF_MAX only with MAX_OFF.
    /// </summary>
    protected bool increment(int step, ref float x)
    {
        bool ret = false;
        if (step > 0)
        {
            if (x != VALUE_OFF_MAX)
            {
                if (x == VALUE_OFF_MIN)
                {
                    x = m_range.MergedMin;
                    ret = true;
                }
                else if (x < m_range.MergedMax)
                {
                    // The whole multi-step move uses the resolution at the start, and the result
                    // is then snapped to the resolution at the new value.
                    float v = x + step * getResolution(x);
                    if (v >= m_range.MergedMax)
                    {
                        x = m_range.MergedMax;
                        ret = true;
                    }
                    else
                    {
                        float res = getResolution(v);
                        x = Mathf.Min(m_range.MergedMax, res * Mathf.Round(v / res));
                        ret = true;
                    }
                }
                else if(ret = (m_range.OffMode == ControlOffMode.MAX_OFF))
                {
                    x = VALUE_OFF_MAX;
                }
            }
        }
        else if (step < 0)
        {
            if (x != VALUE_OFF_MIN)
            {
                if (x == VALUE_OFF_MAX)
                {
                    x = m_range.MergedMax;
                    ret = true;
                }
                else if (x > m_range.MergedMin)
                {
                    // The resolution just below x is used, so stepping down from a band boundary
                    // uses the finer or coarser band beneath it.
                    float v = x + step * getResolution(x - 0.0001f);
                    if (v <= m_range.MergedMin)
                    {
                        x = m_range.MergedMin;
                        ret = true;
                    }
                    else
                    {
                        float res = getResolution(v);
                        x = Mathf.Max(m_range.MergedMin, res * Mathf.Round(v / res));
                        ret = true;
                    }
                }
                else if (ret = (m_range.OffMode == ControlOffMode.MIN_OFF))
                {
                    x = VALUE_OFF_MIN;
                }
            }
        }

        return ret;
    }

    /// <summary>
    /// Works on a copy and writes back only when a step happened. Outside edit mode _setEditValue
    /// ignores the write.
    /// </summary>
    protected override bool _changeEditValue(int steps)
    {
        float x = m_editValue;
        bool ret = increment(steps, ref x);
        if (ret)
        {
            _setEditValue(x);
        }
        return ret;
    }

    protected override void _startEditing()
    {
        // Editing always starts from the value currently in force.
        m_editValue = m_value;
    }

    protected override void _confirmEditValue()
    {
        // Applied as a user change without coercing again. The edit value came from increment or
        // from coerce in ChangeValue, so it already lies within the range.
        _setValue(m_editValue, true);
    }

    /// <summary>
    /// Direct entry: the value is coerced, and it goes to the edit value while editing; otherwise
    /// it is applied at once as a user change.
    /// </summary>
    public override void ChangeValue(float value)
    {
        if (m_State.IsEdit())
        {
            _setEditValue(m_range.coerce(value));
        }
        else
        {
            _setValue(m_range.coerce(value), true);
        }
    }

    public override float GetCurrentEditValueFloat()
    {
        return m_State.IsEdit() ? m_editValue : m_value;
    }

    public override int GetCurrentEditValueInt()
    {
        return Mathf.RoundToInt(m_State.IsEdit() ? m_editValue : m_value);
    }

    public override string GetCurrentEditValueString()
    {
        return m_State.IsEdit() ? FormatValue(m_editValue) : GetCurrentValueString();
    }

    public override float GetCurrentValuePercent()
    {
        // Uses the edit value while editing, so an indicator follows the pending value.
        return m_range.getScaledPercent(GetCurrentEditValueFloat());
    }

    /// <summary>
    /// The base BeginPreset has already set Preset and opened a batch. The preset range is reset to
    /// the mode's defaults, and the active value is then carried over. It reverts to the default if
    /// it is invalid, or if it is off while the new mode cannot switch off; otherwise it is
    /// coerced. In preset, _setValue leaves m_activeValue alone for a later cancel.
    /// </summary>
    protected override void _beginPreset(VentModeID mode, float ibw)
    {
        if (m_presetRange == null)
        {
            m_presetRange = new Range(this);
        }
        m_presetRange.reloadDefaults(mode, ibw);
        setRange(m_presetRange);
        float x = m_activeValue;
        if (x < MINIMUM_VALID || (m_range.OffMode == ControlOffMode.NONE && (x == VALUE_OFF_MAX || x == VALUE_OFF_MIN)))
        {
            InternalRevertToDefaultValue(mode, ibw);
        }
        else
        {
            _setValue(m_range.coerce(x), false);
        }
    }

    protected override void _cancelPreset()
    {
        // Restores the active range and value. Preset has already been cleared, so _setValue
        // compares against the unchanged m_activeValue and raises only VALUE, if anything.
        setRange(m_activeRange);
        _setValue(m_activeValue, false);
    }

    protected override void _activateMode()
    {
        // Copies the preset limits into the active range rather than switching to the preset
        // object, so m_presetRange can be reset by the next preset. Preset has already been
        // cleared, so the coerced value also becomes the active value.
        m_activeRange.assign(m_presetRange);
        setRange(m_activeRange);
        _setValue(m_range.coerce(m_value), false);
    }
}
