/*
 * An enumerated parameter whose value is an index into m_valueList, a table of display strings
 * that holds OFF/ON unless initItems is overridden. It tracks a current, an active and an edit
 * index, with -1 meaning unset. _setValue updates the current index, and also the active one when
 * not in preset state, then raises a single combined event. Editing steps a clamped copy that
 * confirm writes back as a user change. A preset starts from the active value or the default, and
 * cancelling restores the active value.
 */
using System;
using VentBackend;

/// <summary>
/// ControlledEnum.
/// </summary>
public class ControlledEnumParameter : ControlledParameter
{
	protected string[] m_valueList;
	protected int m_value = -1;
	protected int m_activeValue = -1;
	protected int m_editValue = -1;
	
	public ControlledEnumParameter()
	{
		// A virtual call from the constructor: a subclass override runs before the subclass
		// constructor body.
		initItems();
	}
	
	protected virtual void initItems()
	{
		m_valueList = new string[]{"OFF","ON"}; // default boolean ...
	}

	public override float GetCurrentValueFloat()
	{
		// An unset index (-1) is reported as NEGATIVE_INVALID.
		if (m_value < 0) return NEGATIVE_INVALID;
		return m_value;
	}
	
	public override int GetCurrentValueInt()
	{
		return m_value;
	}
	
	public override float GetActiveValueFloat()
	{
		if (m_activeValue < 0) return NEGATIVE_INVALID;
		return m_activeValue;
	}
	
	public override int GetActiveValueInt()
	{
		return m_activeValue;
	}
	
	protected void _setValue(int newValue, bool user)
	{
		ParameterEvents events = (ParameterEvents)0;
		if (newValue != m_value)
		{
			m_value = newValue;
			events |= ParameterEvents.VALUE;
		}
		
		// During a preset only the current value moves, which keeps the active value for
		// _cancelPreset to restore.
		if (!m_State.IsPreset() && newValue != m_activeValue)
		{
			m_activeValue = newValue;
			_setState(m_State & ~ControlledParameterState.OVERRIDEN);
			events |= ParameterEvents.ACTIVEVALUE;
		}
		if (events != 0)
		{
			if (user)
				events |= ParameterEvents.USER;
			dispatchEvent(events);
		}
	}
	
	protected int coerce(int value)
	{
		// Clamps to 0..Length-1, so with OFF/ON, 5 becomes 1 and -3 becomes 0.
		return Math.Min(m_valueList.Length - 1, Math.Max(0, value));
	}
	
	protected int coerce(float value)
	{
		// The cast truncates toward zero, so 1.9 becomes 1 and -0.5 becomes 0.
		return coerce((int)value);
	}
	
	public override void SetValue(int value)
	{
		_setValue(coerce(value), false);
	}
	
	public override void SetValue(float value)
	{
		_setValue(coerce(value), false);
	}
	
	protected String FormatValue(int indx)
	{
		// For this unity ID the raw index is shown instead of the table text.
		if (m_unityID.Equals ("Flow_pattern"))
			return indx.ToString();
		else
			return indx < 0 || indx >= m_valueList.Length ? INVALID_VALUE_DISPLAY : m_valueList[indx];
	}
	
	/// <summary>
	/// Formats the value.
	/// </summary>
	/// <returns>
	/// the translation of the value
	/// </returns>
	/// <param name='value'>
	/// integer index to translation table
	/// </param>
	public override String FormatValue(float value)
	{
		return FormatValue((int)value);
	}
	
	public override string GetCurrentValueString()
	{
		return FormatValue(m_value);
	}
	
	public override float LowerValue()
	{
		// This value is not clamped, so it can be -1 or Length.
		return m_value-1;
	}
	
	public override float HigherValue()
	{
		return m_value+1;
	}

	public override float GetMinValue()
	{
		return 0f;
	}
	public override float GetMaxValue()
	{
		return m_valueList.Length - 1;
	}
	
	
	
	protected void _setEditValue(int newValue)
	{
		// Outside edit state the new value is dropped and no DISPLAY event is raised.
		if (m_State.IsEdit())
		{
			m_editValue = newValue;
			dispatchEvent(ParameterEvents.DISPLAY);
		}
	}

	protected int increment(int x, int step)
	{
		x += step;
		if (x >= m_valueList.Length)
			x = m_valueList.Length-1;
		else if (x < 0)
			x = 0;
		return x;
	}

	protected override bool _changeEditValue(int steps)
	{
		int ev = increment(m_editValue, steps);
		bool changed = (ev != m_editValue);
		if (changed)
			_setEditValue(ev);
		return changed;
	}

	protected override void _startEditing()
	{
		m_editValue = m_value;
	}
	
	protected override void _confirmEditValue()
	{
		_setValue(m_editValue, true);
	}

	public override void ChangeValue(float value)
	{
		if (m_State.IsEdit())
			_setEditValue(coerce(value));
		else
			_setValue(coerce(value), true);
	}

	public override float GetCurrentEditValueFloat()
	{
		if (m_State.IsEdit())
			return m_editValue;
		else
			return GetCurrentValueFloat();
	}
	
	public override int GetCurrentEditValueInt()
	{
		return m_State.IsEdit() ? m_editValue : m_value;
	}

	public override string GetCurrentEditValueString()
	{
		int value = m_State.IsEdit() ? m_editValue : m_value;
		return value < 0 || value >= m_valueList.Length ? INVALID_VALUE_DISPLAY : m_valueList[value];
	}
	
	public override float GetCurrentValuePercent()
	{
		// Example: with three items and index 1, this gives 1*100/2 = 50.
		return m_valueList.Length > 1 ? ((m_State.IsEdit() ? m_editValue : m_value) * 100.0f / (m_valueList.Length - 1)) : 0;
	}
	
	// -------- preset ---------
	protected override void _beginPreset(VentModeID mode, float ibw)
	{
		int activeValue = m_activeValue;
		// If no value was ever activated, the preset starts from the mode's default.
		if (activeValue < 0)
            InternalRevertToDefaultValue(mode, ibw);
		else
			_setValue(activeValue, false);
	}

	protected override void _cancelPreset()
	{
		_setValue(m_activeValue, false);
	}

	protected override void _activateMode()
	{
		SetValue(m_value);
	}
}
