/*
 * The base for parameters the user operates, whose lifecycle is a set of flags in m_State:
 * standby, active, preset, edit, hidden and the default markers. Each public operation wraps its
 * state change and a subclass hook (_startEditing, _beginPreset, _activateMode and others) in a
 * beginUpdate/endUpdate batch, so events go out together. A preset opens with BeginPreset, whose
 * batch stays open until FinalizePreset, and ends through ActivateMode or CancelPreset.
 * dispatchEvents adds EVENTLOG for changes of the active value and records the logged value for
 * FinalizeEventLog.
 */
using UnityEngine;
using UnityEngine.UI;
using VentBackend;

public abstract class ControlledParameter : Parameter
{
    public ControlledParameterState State { get { return m_State; } }

    public void SetHidden(bool hidden)
    {
        _setState(m_State.SetHidden(hidden));
    }

    /// <summary>
    /// Acts only on a real change. Leaving standby while active either logs the value, or, when the
    /// value is default or hidden, just records it as the last logged value without logging.
    /// </summary>
    public void SetStandby(bool stby)
    {
        if (m_State.IsStandby() != stby)
        {
            beginUpdate();
            try
            {
                _setState(m_State.SetStandby(stby));
                if(!stby && m_State.IsActive())
                {
                    if (m_State.containsAny(ControlledParameterState.DefaultActive | ControlledParameterState.Hidden))
                    {
                        m_lastActiveValue = GetCurrentValueFloat();
                    }
                    else
                    {
                        dispatchEvent(ParameterEvents.EVENTLOG);
                    }
                }
            }
            finally
            {
                endUpdate();
            }
        }
    }

    protected ControlledParameterState m_State = ControlledParameterState.Standby;
    
    /// <summary>
    /// A STATE event fires only when the flags actually change.
    /// </summary>
    protected void _setState(ControlledParameterState state)
    {
        if (m_State != state)
        {
            m_State = state;
            dispatchEvent(ParameterEvents.STATE);
        }
    }

    /// <summary>
    /// One bit per VentModeID, as tested in ControlsMode; the top bit also marks the parameter
    /// active in init.
    /// </summary>
    protected uint m_modes;
    protected ControlledParameter[] m_siblings;

    public uint GetModesMask() { return m_modes; }

    public ControlledParameter[] GetSiblings() { return m_siblings; }

    public virtual bool ControlsMode(VentConfigTimingPhilosophy vctp, VentModeID mode)
    {
        // For example, mode 3 tests mask bit 8. The timing philosophy is not used in the base
        // class.
        return 0 != ((1 << (int)mode) & m_modes);
    }

    public virtual float getDefaultValue(VentModeID mode, float IBW)
    {
        return 0f;
    }

    /// <summary>
    /// Sets no batch and no state check, so it suits callers already inside one, such as
    /// _beginPreset.
    /// </summary>
    public void InternalRevertToDefaultValue(VentModeID mode, float IBW)
    {
        _setState(m_State.SetDefault());
        SetValue(getDefaultValue(mode, IBW));
    }

    public void RevertToDefaultValue(VentModeID mode, float IBW)
    {
        if (m_State.IsActiveOrPreset())
        {
            beginUpdate();
            try
            {
                _setState(m_State.SetDefault());
                SetValue(getDefaultValue(mode, IBW));
            }
            finally
            {
                endUpdate();
            }
        }
    }

    /// <summary>
    /// Siblings are indexed by ModeControlID, so m_siblings must be set by init and cover that
    /// index. val is left unchanged when the sibling is neither active nor preset.
    /// </summary>
    protected bool TryGetOtherActiveValue(ModeControlID mcid, ref float val)
    {
        ControlledParameter sib = m_siblings[(int)mcid];
        if (sib.State.IsActiveOrPreset())
        {
            val = sib.GetCurrentValueFloat();
            return true;
        }
        return false;
    }

    public virtual bool CanSwitchOff()
    {
        return false;
    }

    public virtual bool CurrentValueIsOff()
    {
        return false;
    }

    public virtual void SetValue(int value)
    {

    }

    public virtual void SetValue(float value)
    {

    }

    public void AssignValue(Parameter other)
    {
        SetValue(other.GetCurrentValueFloat());
    }

    /// <summary>
    /// Values at or below NEGATIVE_INVALID are ignored rather than coerced.
    /// </summary>
    public void SetValueIfValid(float value)
    {
        if (value > NEGATIVE_INVALID)
        {
            SetValue(value);
        }
    }

    public string FinalizeEventLog()
    {
        return FormatValue(m_lastActiveValue);
    }

    public abstract string FormatValue(float value);

    public abstract float LowerValue();

    public abstract float HigherValue();

    public abstract float GetMinValue();

    public abstract float GetMaxValue();

    public virtual bool HasDynamicMax() { return false; }
    public virtual bool HasDynamicMin() { return false; }
    public virtual float GetDynamicMax() { return NEGATIVE_INVALID; }
    public virtual float GetDynamicMin() { return NEGATIVE_INVALID; }
    public virtual float GetDynamicMaxPercent() { return NEGATIVE_INVALID; }
    public virtual float GetDynamicMinPercent() { return NEGATIVE_INVALID; }

    /// <summary>
    /// Parameters that are neither active nor preset skip the reload.
    /// </summary>
    public void ReloadDynamicLimits(VentConfigTimingPhilosophy vctp, VentModeID mode)
    {
        if (m_State.IsActiveOrPreset())
        {
            InternalReloadDynamicLimits(vctp, mode);
        }
    }

    protected virtual void InternalReloadDynamicLimits(VentConfigTimingPhilosophy vctp, VentModeID mode)
    {
    }

    public void StartEditing()
    {
        if (!m_State.IsEdit())
        {
            beginUpdate();
            try
            {
                // Edit is set before the hook runs, and both the STATE event and the hook's events
                // leave in one batch.
                _setState(m_State | ControlledParameterState.Edit);
                _startEditing();
            }
            finally
            {
                endUpdate();
            }
        }
    }

    public void EndEditing(bool keepChanges)
    {
        if (m_State.IsEdit())
        {
            beginUpdate();
            try
            {
                // Edit is cleared before the confirm, so a subclass _setValue sees the non-edit
                // state; ControlledNumberParameter then adds DISPLAY.
                _setState(m_State & ~ControlledParameterState.Edit);
                if (keepChanges)
                {
                    _confirmEditValue();
                }
            }
            finally
            {
                endUpdate();
            }
        }
    }

    public bool ChangeEditValue(int steps)
    {
        // The hook runs even when not editing, but success is reported only when editing was on
        // beforehand.
        bool wasEditing = m_State.IsEdit();
        bool changed = _changeEditValue(steps);
        return wasEditing && changed;
    }

    public void ChangeEditValue(float change)
    {
        // Scaled by 5 and truncated toward zero: 0.5 gives 2 steps, 0.1 gives 0, and -0.5 gives
        // -2.
        ChangeEditValue((int)(change * 5));
    }

    public bool IncreaseEditValue()
    {
        return ChangeEditValue(1);
    }

    public bool DecreaseEditValue()
    {
        return ChangeEditValue(-1);
    }

    protected ControlledParameter() { }

    public ControlledParameter init(
        string uid, int id, uint modes, ControlledParameter[] siblings,
        string name, string labelId)
    {
        m_unityID = uid;
        m_ID = id;
        m_modes = modes;
        m_siblings = siblings;
        m_name = name;
        m_labelID = labelId;

        // Top bit of the mode mask: the parameter starts active.
        if ((m_modes & 0x80000000u) != 0)
        {
            m_State |= ControlledParameterState.Active;
        }
        return this;
    }
    public abstract float GetCurrentEditValueFloat();
    public abstract int GetCurrentEditValueInt();
    public abstract string GetCurrentEditValueString();
    public abstract float GetActiveValueFloat();
    public abstract int GetActiveValueInt();
    public abstract void ChangeValue(float value);
    public abstract float GetCurrentValuePercent();

    protected abstract void _startEditing();
    protected abstract bool _changeEditValue(int steps);
    protected abstract void _confirmEditValue();

    /// <summary>
    /// Opens an update batch that is closed only by FinalizePreset, and that stays open if the
    /// parameter is not in preset then. Every BeginPreset on a controlled mode needs a matching
    /// FinalizePreset.
    /// A parameter the mode does not use leaves an earlier preset.
    /// </summary>
    public void BeginPreset(VentConfigTimingPhilosophy timingPhilosophy, VentModeID mode, float ibw)
    {
        if (ControlsMode(timingPhilosophy, mode))
        {
            beginUpdate();
            _setState(m_State.SetPreset(true));
            _beginPreset(mode, ibw);
        }
        else
        {
            CancelPreset();
        }
    }

    public void FinalizePreset(VentConfigTimingPhilosophy vctp, VentModeID mode)
    {
        if (m_State.IsPreset())
        {
            // Runs while Preset is still set, so the IsActiveOrPreset check in ReloadDynamicLimits
            // passes. The reload and the close of the batch opened by BeginPreset go out together.
            ReloadDynamicLimits(vctp, mode);
            endUpdate();
        }
    }

    public void CancelPreset()
    {
        // A parameter that is not active only drops the Preset flag; the value and range hook runs
        // only for active ones.
        if (m_State.IsPreset())
        {
            beginUpdate();
            try
            {
                _setState(m_State.SetPreset(false));
                if (m_State.IsActive())
                {
                    _cancelPreset();
                }
            }
            finally
            {
                endUpdate();
            }
        }
    }

    protected abstract void _beginPreset(VentModeID mode, float ibw);
    protected abstract void _cancelPreset();

    public void ActivateMode()
    {
        bool wasPreset = m_State.IsPreset();
        beginUpdate();
        try
        {
            // Active becomes whatever wasPreset was: a preset parameter turns active, and any
            // other loses Active. This runs even without a preset.
            _setState(m_State.SetPreset(false).SetActive(wasPreset));
            if (wasPreset)
            {
                _activateMode();
            }
        }
        finally
        {
            endUpdate();
        }
    }

    protected abstract void _activateMode();

    protected float m_lastActiveValue = NEGATIVE_INVALID;
    protected override void dispatchEvents(ParameterEvents flags)
    {
        // EVENTLOG is added only for an active-value change while the parameter is not in standby,
        // not default and not hidden.
        if (((flags & ParameterEvents.ACTIVEVALUE) != 0) && m_State.containsNot(ControlledParameterState.Standby | ControlledParameterState.DefaultActive | ControlledParameterState.Hidden))
        {
            flags |= ParameterEvents.EVENTLOG;
        }
        base.dispatchEvents(flags);
        if ((flags & ParameterEvents.EVENTLOG) != 0)
        {
            // This is updated after dispatch, so handlers that call FinalizeEventLog during this
            // dispatch still get the previously logged value.
            m_lastActiveValue = GetCurrentValueFloat();
        }
    }
}
