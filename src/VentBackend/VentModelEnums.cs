namespace VentBackend
{
	/// <summary>
	/// OFF must be 0 and the lowest: a new VentModel starts off and compares m_State > OFF.
	/// </summary>
	public enum VentilatorState
	{
		OFF = 0,
		STANDBY,
		VENTILATION,
		BACKUP_VENTILATION
	}

	/// <summary>
	/// What started a breath. Below PATIENT_SUPPORT a breath is mandatory (VentModel); from SPONT
	/// on it was started by the patient (MonitorLogic), so a patient-triggered mandatory breath
	/// (PATIENT_CYCLE) counts as spontaneous.
	/// </summary>
	public enum TriggerType
	{
		VOID = 0,
		TIME,
		SPONT,
		PATIENT_CYCLE,
		PATIENT_SUPPORT,
		PATIENT_SUPPORT_HIGH
	}

	public enum ManeuverOperationResult
	{
		OK = 0,
		Error_InvalidState,
		Cancelled_PVTool,
		Cancelled_InspHold,
		Cancelled_ExpHold
	}

	/// <summary>
	/// I2E_PAUSE: I:E and pause %; TI_PAUSE: Ti and pause %; PEAKFLOW_TIP: peak flow and Tip.
	/// </summary>
	public enum VentConfigTimingPhilosophy
	{
		I2E_PAUSE = 0,
		TI_PAUSE,
		PEAKFLOW_TIP
	}

	/// <summary>
	/// Whether a control can be switched off, below the low end (MIN_OFF) or above the high end
	/// (MAX_OFF) of its range.
	/// </summary>
	public enum ControlOffMode
	{
		NONE = 0,
		MIN_OFF,
		MAX_OFF
	}
}
