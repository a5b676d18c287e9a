namespace VentBackend
{
	/// <summary>
	/// Slot of each control in ParameterLogic.m_Controls (the second init argument in
	/// ParameterLogic_C6/C3). Slot 0 stays empty; slots without a name here are reached by unity id only.
	/// </summary>
	public enum ModeControlID
	{
		_FIRST = 1,
		BODYHEIGHT_INCH = 2,
		PATIENTMODE = 3,
		GENDER = 4,
		IBW = 5,
		ACTIVEMODE = 6,
		LOUDNESS_CONTROL = 7,
		// The first mode control (ETS); VentModel reads ETS under this name.
		_STARTUP_COUNT = 8,
		Mode_Pause = 8,
		OXYGEN = 9,
		PASV_LIMIT_MBAR = 10,
		PCONTROL_MBAR = 11,
		BACKUP_PCONTROL_MBAR = 12,
		PEEP_MBAR = 13,
		PHIGH_APRV_MBAR = 14,
		PHIGH_DUOPAP_MBAR = 15,
		PINSP_MBAR = 16,
		PLOW_APRV_MBAR = 17,
		RAMP_MS = 18,
		MINVOL_PC = 19,
		PSUPPORT_MBAR = 20,
		RATE_BPM = 21,
		BACKUP_RATE_BPM = 22,
		TI_SEC = 23,
		BACKUP_TI_SEC = 24,
		I_2_E = 25,
		BACKUP_I_2_E = 26,
		VT_ML = 27,
		BACKUP_VT_ML = 28,
		PLATEAU_PC = 31,
		TIP_SEC = 32,
		FLOWPATTERN_ENUM = 33,
		PEAK_FLOW = 34,
		APRTLOW_SEC = 35,
		THOCH_SEC = 36,
		PVTOP_MBAR = 56,
		PVEND_MBAR = 57,
		PVSTART_MBAR = 58,
		PVRAISE_MBARPERSEC = 59,
		PVPAUSE_SEC = 60,
		APNEA_BACKUP = 61,
		// The first alarm limit (minute volume high).
		_LIMITS_FIRST = 62,
		Limit_MaxPAW = 62,
		MONVOL_LOW = 63,
		RATE_HIGH = 64,
		RATE_LOW = 65,
		VT_HIGH = 66,
		VT_LOW = 67,
		PETCO2_HIGH = 68,
		PETCO2_LOW = 69,
		PRESSURE_HIGH_MBAR = 70,
		PRESSURE_LOW_MBAR = 71,
		APNEATIME_HIGH_SEC = 72,
		SPO2_HIGH_PC = 73,
		SPO2_LOW_PC = 74,
		PULSE_HIGH_BPM = 75,
		PULSE_LOW_BPM = 76
	}

	/// <summary>
	/// Startup controls, on the same slots as in ModeControlID.
	/// </summary>
	public enum StartupControlID
	{
		IBW = 5,
		ACTIVEMODE = 6
	}
}
