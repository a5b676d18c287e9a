/*
 * Holds a measured value, can record it into a ring buffer, and checks it against optional upper
 * and lower limit parameters. SetLimits subscribes to both limit parameters. A new limit value, a
 * new value from SetValue or an alarm toggle each re-run CheckLimits. CheckLimits picks at most
 * one active alarm ID and raises ALARM only when that ID changes. The caller writes history slots
 * by index through updateHistory; getHistoryAt reads them and getHistoryMinMax scans them
 * backwards, and neither works until enableHistory has run.
 */
using System;


public class MonitoredParameter : IndicatedParameter
{
	/// <summary>
	/// This is 4096, a power of two, so a uint index that wraps below zero still lands on the last
	/// slot after the modulo in getHistoryMinMax.
	/// </summary>
	public const uint HISTORY_LEN = 1 << 12;
	public const float HISTORY_CLOCK = 22;  // Hz

	/// <summary>
	/// The unit comes from ID_2_UNIT by position, so id must be below that table's length.
	/// </summary>
	public MonitoredParameter(int id) : base(id, ID_2_UNIT[id])
	{
	}

	public MonitoredParameter(VentBackend.mdl_outNum_full_set id) : this((int)id)
	{
		// Drives the switch in formatValue.
		m_monitorId = id;
		m_unityID = id.ToString();
		// Format and unit text are both looked up by the unit from ID_2_UNIT, so this table must
		// have one entry per ID in enum order; the base constructor has set the unit text for the
		// chosen unit.
		m_Format = Parameter.Formats[(int)ID_2_UNIT[ID]];
	}

	/// <summary>Enables history recording for this parameter.
	/// Return parameter ID.</summary>
	public int enableHistory()
	{
		// Allocating replaces any earlier history; every slot starts at NEGATIVE_INVALID so
		// getHistoryMinMax skips slots not yet written.
		m_history = new float[HISTORY_LEN];
		for (uint n = 0; n < HISTORY_LEN; ++n)
			m_history[n] = NEGATIVE_INVALID;

		return ID;
	}

	/// <summary>
	/// The index is used as is, so callers keep it below HISTORY_LEN; this does nothing before
	/// enableHistory.
	/// </summary>
	public void updateHistory(uint index)
	{
		// (no inner synchronization; assumed to be running in the Unity thread.)
		if (m_history != null) m_history[index] = m_value;
	}

	/// <summary>Return min/max of <len> elements, backwards from <index>.</summary>
	public void getHistoryMinMax(uint index, int len, ref float ymin, ref float ymax)
	{
		float val;
		// ymin and ymax are only ever widened, so the caller seeds them; a len of zero or less
		// leaves them untouched.
		for (int n = 0; n < len; ++n)
		{
			// The index wraps on each pass: starting at 2 with len 4 reads slots 2, 1, 0, then
			// --index turns 0 into uint.MaxValue, which modulo 4096 is slot 4095.
			index %= HISTORY_LEN;
			val = m_history[index];

			// Slots at or below the invalid sentinel do not affect the range.
			if (val > NEGATIVE_INVALID)
			{
				ymin = Math.Min(ymin, val);
				ymax = Math.Max(ymax, val);
			}

			--index;
		}
	}

	/// <summary>
	/// Unlike getHistoryMinMax there is no wrap here; index must be below HISTORY_LEN and
	/// enableHistory must have run.
	/// </summary>
	public float getHistoryAt(uint index)
	{
		return m_history[index];
	}

	/// <summary> Links this to the given paramters. This parameter will be
	/// considered to be 'in error' whenever the value lies outside the value range that is specified
	/// by the linked parameters (if any). The range is inclusive the end points of the range.</summary>
	///
	public void SetLimits(ControlledParameter upper,
	                      DeviceAlarmData.AlarmID upperAlarmIndex,
	                      ControlledParameter lower,
	                      DeviceAlarmData.AlarmID lowerAlarmIndex)
	{
		// Alarm IDs are updated even when the limit objects stay the same.
		m_upperLimitAlarmId = upperAlarmIndex;
		m_lowerLimitAlarmId = lowerAlarmIndex;

		// Handlers are swapped only when the limit object changes, so repeated calls do not stack
		// duplicate subscriptions; removing with a new delegate works because delegates with the
		// same target and method compare equal.
		if (m_upperLimitParam != upper)
		{
			// Remove event handler
			if (m_upperLimitParam != null)
				m_upperLimitParam.removeEventHandler(new Parameter.ChangeHandler(OnLimitChanged));

			m_upperLimitParam = upper;
			if (m_upperLimitParam != null)
				m_upperLimitParam.registerEventHandler(new Parameter.ChangeHandler(OnLimitChanged));
		}

		if (m_lowerLimitParam != lower)
		{
			if (m_lowerLimitParam != null)
				m_lowerLimitParam.removeEventHandler(new Parameter.ChangeHandler(OnLimitChanged));

			m_lowerLimitParam = lower;
			if (m_lowerLimitParam != null)
				m_lowerLimitParam.registerEventHandler(new Parameter.ChangeHandler(OnLimitChanged));
		}

		// Re-evaluating right away makes the active alarm reflect the new limits without waiting
		// for the next value.
		CheckLimits();
	}

	///////////////////////////////////////////////////////////////////

	DeviceAlarmData.AlarmID CheckAlarmHi(float limit)
	{
		// The test is strictly greater, so a value equal to the limit stays in range.
		return m_value > limit ? m_upperLimitAlarmId : DeviceAlarmData.AlarmID.NONE;
	}

	DeviceAlarmData.AlarmID CheckAlarmLo(float limit)
	{
		// m_alarms_enabled is assumed to be checked this level.

		// SpO2-Special Case
		if (m_ID == (int)VentBackend.mdl_outNum_full_set.MDL_O_SPO2)
		{
			// With a limit of 90: a value of 87 is below 88.2 and gets high priority, 89 gets
			// SPO2_LOW, and any value below 85 is high priority whatever the limit.
			if (m_value < 85 || m_value < 0.98f * limit)
				return DeviceAlarmData.AlarmID.SPO2_LOW_HIGHPRIO;

			if (m_value < limit)
				return DeviceAlarmData.AlarmID.SPO2_LOW;

			return DeviceAlarmData.AlarmID.NONE;
		}

		// The test is strictly less, so a value equal to the limit stays in range.
		return m_value < limit ? m_lowerLimitAlarmId : DeviceAlarmData.AlarmID.NONE;
	}

	void CheckLimits()
	{
		DeviceAlarmData.AlarmID alarmID = DeviceAlarmData.AlarmID.NONE;

		// An invalid value or disabled alarms leave alarmID at NONE, which clears any active alarm
		// below.
		if ((m_value > NEGATIVE_INVALID) && m_alarms_enabled)
		{
			if (m_upperLimitParam != null && (!m_upperLimitParam.CurrentValueIsOff()))
				alarmID = CheckAlarmHi(m_upperLimitParam.GetCurrentValueFloat());

			// The lower limit is tested only if the upper found nothing, so an upper alarm wins; a
			// limit reading as off is ignored.
			if(alarmID == DeviceAlarmData.AlarmID.NONE && m_lowerLimitParam != null && (!m_lowerLimitParam.CurrentValueIsOff()))
				alarmID = CheckAlarmLo(m_lowerLimitParam.GetCurrentValueFloat());
		}

		// Inside SetValue this ALARM is merged with VALUE into a single dispatch at endUpdate.
		if (alarmID != m_activeAlarmId)
		{
			m_activeAlarmId = alarmID;
			dispatchEvent(ParameterEvents.ALARM);
		}
	}

	public void SetAlarmsEnabled(bool enable)
	{
		if (m_alarms_enabled != enable)
		{
			m_alarms_enabled = enable;
			CheckLimits();
		}
	}

	public DeviceAlarmData.AlarmID UpperLimitAlarmID
	{
		get { return m_upperLimitAlarmId; }
	}

	public DeviceAlarmData.AlarmID LowerLimitAlarmID
	{
		get { return m_lowerLimitAlarmId; }
	}

	public DeviceAlarmData.AlarmID ActiveAlarmID
	{
		get { return m_activeAlarmId; }
	}

	public ControlledParameter UpperLimit
	{
		get { return m_upperLimitParam; }
	}

	public ControlledParameter LowerLimit
	{
		get { return m_lowerLimitParam; }
	}

	/// <summary>
	/// Other event kinds from a limit parameter do not affect the alarm state.
	/// </summary>
	private void OnLimitChanged(Parameter sender, ParameterEvents events)
	{
		if (events.contains(ParameterEvents.VALUE))
			CheckLimits();
	}

	public void SetValue(float newValue)
	{
		if (!IsValidValue(newValue))
			newValue = NEGATIVE_INVALID;

		// The comparison comes after the sentinel substitution, so repeated invalid input raises
		// no events.
		if (m_value == newValue)
			return;

		// The update bracket batches CheckLimits' ALARM and the VALUE event into one handler call;
		// endUpdate sits in finally to keep the update counter balanced if an exception escapes.
		beginUpdate();
		try {
			m_value = newValue;
			m_haveDisplay = false;
			CheckLimits();
			dispatchEvent(ParameterEvents.VALUE);
		}
		finally {
			endUpdate();
		}
	}

	public override string formatValue(float x)
	{
		// These IDs use fixed decimal patterns with the current culture; all others use the base
		// formatting.
		switch (m_monitorId)
		{
		case VentBackend.mdl_outNum_full_set.MDL_O_R_RES:
		case VentBackend.mdl_outNum_full_set.MDL_O_R_INSP:
			return x.ToString("0");
		case VentBackend.mdl_outNum_full_set.MDL_O_INTR_PEEP:
			return x.ToString("0.0");
		case VentBackend.mdl_outNum_full_set.Cstat:
			return x.ToString("0.0");
		case VentBackend.mdl_outNum_full_set.MDL_O_V_EXP_MIN_S:
			return x.ToString("0.00");
		case VentBackend.mdl_outNum_full_set.MDL_O_RC_EXP:
			return x.ToString("0.00");
		case VentBackend.mdl_outNum_full_set.MDL_O_MV_LEAK:
			return x.ToString("0.00");
		default:
			return base.formatValue(x);
		}
	}

	private VentBackend.mdl_outNum_full_set m_monitorId;
	private float[] m_history;
	private ControlledParameter m_upperLimitParam;
	private ControlledParameter m_lowerLimitParam;
	/// <summary>
	/// Starts false, so no alarm can become active until SetAlarmsEnabled(true).
	/// </summary>
	private bool m_alarms_enabled;
	private DeviceAlarmData.AlarmID m_upperLimitAlarmId;
	private DeviceAlarmData.AlarmID m_lowerLimitAlarmId;
	private DeviceAlarmData.AlarmID m_activeAlarmId;

	// function tables -------------------------------------------------

	private static ParamUnit[] ID_2_UNIT =
	{
		ParamUnit.MMHG,
		ParamUnit.PERCENT,
		ParamUnit.MMILLIBARS_PER_LITRES_PER_SECOND,
		ParamUnit.MMILLIBARS_PER_LITRES_PER_SECOND,
		ParamUnit.MILLILITRES_PER_MILLIBAR,
		ParamUnit.UNDEF,
		ParamUnit.UNDEF,
		ParamUnit.UNDEF,
		ParamUnit.UNDEF,
		ParamUnit.MILLILITRES_PER_KILOGRAMM,

		ParamUnit.MILLIBARS,
		ParamUnit.MILLIBARS,
		ParamUnit.UNDEF,
		ParamUnit.UNDEF,
		ParamUnit.UNDEF,
		ParamUnit.ONE_PER_MINUTE,
		ParamUnit.UNDEF,
		ParamUnit.MILLIBARS_SECOND,
		ParamUnit.UNDEF,
		ParamUnit.BREATHS_PER_MINUTE,

		ParamUnit.BREATHS_PER_MINUTE,
		ParamUnit.BREATHS_PER_MINUTE,
		ParamUnit.BREATHS_PER_MINUTE,
		ParamUnit.BREATHS_PER_MINUTE,
		ParamUnit.SECONDS_1F,
		ParamUnit.SECONDS_1F,
		ParamUnit.MILLILITRES,
		ParamUnit.LITRES_PER_MINUTE,
		ParamUnit.MILLILITRES,
		ParamUnit.UNDEF,

		ParamUnit.LITRES_PER_MINUTE,
		ParamUnit.LITRES_PER_MINUTE,
		ParamUnit.LITRES_PER_MINUTE,
		ParamUnit.LITRES_PER_MINUTE,
		ParamUnit.PERCENT,
		ParamUnit.MILLIBARS,
		ParamUnit.UNDEF,
		ParamUnit.MILLILITRES,
		ParamUnit.UNDEF,
		ParamUnit.MILLILITRES,

		ParamUnit.MILLILITRES,
		ParamUnit.PERCENTCO2_PER_LITRE,
		ParamUnit.MILLILITRES_PER_KILOGRAMM,
		ParamUnit.PERCENT,
		ParamUnit.LITRES_PER_MINUTE,
		ParamUnit.LITRES_PER_MINUTE,
		ParamUnit.MILLIBARS,
		ParamUnit.UNDEF,
		ParamUnit.UNDEF,
		ParamUnit.UNDEF,

		ParamUnit.UNDEF,
		ParamUnit.INT,
		ParamUnit.UNDEF,
		ParamUnit.UNDEF,
		ParamUnit.UNDEF,
		ParamUnit.UNDEF,
		ParamUnit.MILLIBARS,
		ParamUnit.MILLIBARS,
		ParamUnit.ONE_PER_LITRES_PER_MINUTE,
		ParamUnit.MILLIBARS,

		ParamUnit.UNDEF,
		ParamUnit.UNDEF,
		ParamUnit.UNDEF,
		ParamUnit.SECONDS_1F,
		ParamUnit.SECONDS_1F,
		ParamUnit.UNDEF,
		ParamUnit.UNDEF,
		ParamUnit.UNDEF,
		ParamUnit.SECONDS,
		ParamUnit.MILLIBARS,

		ParamUnit.PERCENT,
		ParamUnit.MILLIBARS,
		ParamUnit.MILLILITRES,
		ParamUnit.MILLIBARS,
		ParamUnit.MILLILITRES_PER_MILLIBAR,
		ParamUnit.MILLILITRES,
		ParamUnit.MILLILITRES,
		ParamUnit.MILLILITRES_PER_MINUTE,
		ParamUnit.PERCENT,
		ParamUnit.PERCENT,

		ParamUnit.PERCENT,
		ParamUnit.PERCENT,
		ParamUnit.GRAMMS_PER_DECILITRE,
		ParamUnit.MILLILITRES_PER_DECILITRE,
		ParamUnit.MILLILITRES,
		ParamUnit.I2E,
		ParamUnit.PERCENT,
		ParamUnit.UNDEF,
	};
}
