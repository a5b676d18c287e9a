/*
 * Flag tests and pure setters on ControlledParameterState. The setters return a new value and
 * change nothing themselves, so callers store the result through _setState, which raises the STATE
 * event. SetPreset and SetDefault also maintain the DefaultPreset and DefaultActive markers.
 */
using VentBackend;

public static class ControlledParameterStateExtension
{
    public static bool containsAny(this ControlledParameterState me, ControlledParameterState test)
    {
        return 0 != (me & test);
    }

    /// <summary>
    /// True only when none of the tested flags are set; for an empty test it is always true.
    /// </summary>
    public static bool containsNot(this ControlledParameterState me, ControlledParameterState test)
    {
        return 0 == (me & test);
    }

    public static bool IsStandby(this ControlledParameterState me)
    {
        return 0 != (me & ControlledParameterState.Standby);
    }

    public static bool IsActive(this ControlledParameterState me)
    {
        return 0 != (me & ControlledParameterState.Active);
    }

    public static bool IsPreset(this ControlledParameterState me)
    {
        return 0 != (me & ControlledParameterState.Preset);
    }

    public static bool IsActiveOrPreset(this ControlledParameterState me)
    {
        return 0 != (me & (ControlledParameterState.Active | ControlledParameterState.Preset));
    }

    public static bool IsEdit(this ControlledParameterState me)
    {
        return 0 != (me & ControlledParameterState.Edit);
    }

    public static bool IsHidden(this ControlledParameterState me)
    {
        return 0 != (me & ControlledParameterState.Hidden);
    }

    /// <summary>
    /// The exact negation of IsActiveOrPreset.
    /// </summary>
    public static bool IsIdle(this ControlledParameterState me)
    {
        return 0 == (me & (ControlledParameterState.Active | ControlledParameterState.Preset));
    }

    public static bool IsDefaultActive(this ControlledParameterState me)
    {
        return 0 != (me & ControlledParameterState.DefaultActive);
    }

    public static ControlledParameterState SetStandby(this ControlledParameterState me, bool stby)
    {
        return stby ? (me | ControlledParameterState.Standby) : (me & ~ControlledParameterState.Standby);
    }

    public static ControlledParameterState SetActive(this ControlledParameterState me, bool active)
    {
        return active ? (me | ControlledParameterState.Active) : (me & ~ControlledParameterState.Active);
    }

    /// <summary>
    /// Entering preset copies DefaultActive into DefaultPreset, so the preset starts marked default
    /// exactly when the active value was default. Leaving preset keeps DefaultPreset.
    /// </summary>
    public static ControlledParameterState SetPreset(this ControlledParameterState me, bool preset)
    {
        if (preset)
        {
            if ((me & ControlledParameterState.DefaultActive) != 0)
            {
                me |= ControlledParameterState.DefaultPreset;
            }
            else
            {
                me &= ~ControlledParameterState.DefaultPreset;
            }
            return me | ControlledParameterState.Preset;
        }
        else
        {
            return me & ~ControlledParameterState.Preset;
        }
    }

    /// <summary>
    /// Marks the default for whichever value is current: the preset one while Preset is set, the
    /// active one otherwise. Neither marker is cleared here.
    /// </summary>
    public static ControlledParameterState SetDefault(this ControlledParameterState me)
    {
        if ((me & ControlledParameterState.Preset) != 0)
        {
            me |= ControlledParameterState.DefaultPreset;
        }
        else
        {
            me |= ControlledParameterState.DefaultActive;
        }
        return me;
    }

    public static ControlledParameterState SetHidden(this ControlledParameterState me, bool hidden)
    {
        return hidden ? (me | ControlledParameterState.Hidden) : (me & ~ControlledParameterState.Hidden);
    }

    /// <summary>
    /// Three characters in the fixed order S, A, P with '-' for absent flags; for example, Standby
    /// plus Preset gives "S-P".
    /// </summary>
    public static string Format(this ControlledParameterState me)
    {
        return ((me & ControlledParameterState.Standby) != 0 ? "S" : "-")
            + ((me & ControlledParameterState.Active) != 0 ? "A" : "-")
            + ((me & ControlledParameterState.Preset) != 0 ? "P" : "-");
    }
}
