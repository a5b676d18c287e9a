namespace VentBackend
{
	/// <summary>
	/// Monitored outputs, one MonitoredParameter each. The values run from 0 to MDL_O_SIZE without
	/// gaps and index MonitoredParameter.ID_2_UNIT, so each name sits on a slot whose unit fits it;
	/// slots no caller names stay unnamed. The names are looked up as strings, so no two members
	/// may share a value.
	/// </summary>
	public enum mdl_outNum_full_set
	{
		MDL_O_ETCO2 = 0,
		MDL_O_SPO2 = 1,
		MDL_O_R_INSP = 2,
		MDL_O_R_RES = 3,
		MDL_O_C = 4,
		MDL_O_IBW = 5,
		// A fraction (0..1), shown as a percentage by the UI.
		Fspont_2_Ftotal = 6,
		MDL_O_PMAX = 10,
		MDL_O_P_MEAN = 11,
		MDL_O_PULSE_OUT = 15,
		MDL_O_PTP = 17,
		MDL_O_F_TOTAL = 19,
		MDL_O_F_CONTROL = 20,
		MDL_O_F_SPONT = 21,
		MDL_O_RR_TOTAL = 22,
		MDL_O_RC_EXP = 24,
		MDL_O_RC_INSP = 25,
		MDL_O_VT = 26,
		MDL_O_MV_LEAK = 27,
		MDL_O_ALV_V = 28,
		MDL_O_V_EXP_MIN = 30,
		MDL_O_V_EXP_MIN_S = 31,
		MDL_O_ALV_VENT = 32,
		MDL_O_F_MX_INSP = 33,
		MDL_O_OXYGEN = 34,
		MDL_O_P_PLAT = 35,
		MDL_O_V_EXP_CO2 = 37,
		MDL_O_V_INSP_CO2 = 39,
		VTESpont = 40,
		MDL_O_CO2_SLOPE = 41,
		MDL_O_VDS_PER_VTE = 43,
		MDL_O_F_MX_EXP = 44,
		MDL_O_INTR_PEEP = 46,
		MDL_O_SPO2_FIO2 = 51,
		MDL_O_P_TRANSPULMONARY = 56,
		MDL_O_P_TP_I = 57,
		MDL_O_RSB_MONI = 58,
		MDL_O_P_TP_E = 59,
		MDL_O_T_INSP = 63,
		MDL_O_T_EXP = 64,
		MDL_O_P01 = 69,
		MDL_O_SPO2_QI = 70,
		PEEP = 71,
		VTE = 72,
		Pinsp = 73,
		Cstat = 74,
		VDaw = 75,
		MDL_O_CO2_ELIM = 77,
		FetCO2 = 78,
		PI = 79,
		PVI = 80,
		MDL_O_VLEAK = 84,
		// Ti/Te as one number, on the slot with the I:E unit.
		MDL_O_I_2_E = 85,
		MDL_O_HLI_OUT = 86,
		MDL_O_SIZE = 88
	}
}
