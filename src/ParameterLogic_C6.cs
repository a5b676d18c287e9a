/*
 * Builds the table of ventilator setting controls for one device variant and gives each control
 * its default, range, step size, display decimals, "off" behaviour or list of choices.
 * _createControls creates one subclass instance per slot of m_Controls and passes the array to
 * init. The subclasses override hooks inherited from their Cp* bases. Some defaults depend on the
 * patient's IBW or on the ventilation mode, tested as a bit mask over the mode's ordinal. Others
 * are computed from the defaults of other slots, read by fixed index. Because of those index
 * reads, the slots must be filled before any of those derived defaults is requested.
 */
using System;
using VentBackend;

public class ParameterLogic_C6 : ParameterLogic
{
	/// <summary>
	/// Adds no state of its own and hands the monitor, ventilator and patient model straight to
	/// ParameterLogic.
	/// </summary>
	public ParameterLogic_C6(MonitorLogic monitor, VentModel ventilator, IPatientModel patientModel)
		: base(monitor, ventilator, patientModel)
	{
	}

	/// <summary>
	/// Fills m_Controls by hard-coded slot number; the position and the second init argument always
	/// match. Slots 12, 22, 24, 26 and 28 are not assigned by this method.
	/// </summary>
	protected override void _createControls()
	{
		// Slots 13 (PEEP), 21 (Rate) and 27 (VT) are read back by index from other controls'
		// getDefaultValue, so moving one of these three slots silently changes the defaults of TI,
		// T_high, End PEEP, Pstart, Pressure_low, the ExpMinVol alarms and the Vt alarms.
		m_Controls[1] = new Gen_CpHeight_cm().init("Height_cm", 1, 4294967295u, m_Controls, "Height [cm]", "LM_LanguageID_Label_PtCapBodyHeight", "cm");
		m_Controls[2] = new Gen_CpHeight_inch().init("Height_inch", 2, 4294967295u, m_Controls, "Height [inch]", "LM_LanguageID_Label_PtCapBodyHeight", "inch");
		m_Controls[3] = new Gen_CpPatient().init("Patient", 3, 4294967295u, m_Controls, "Patient", "");
		m_Controls[4] = new Gen_CpGender().init("Gender", 4, 4294967295u, m_Controls, "Gender", "");
		m_Controls[5] = new Gen_CpIBW().init("IBW", 5, 4294967295u, m_Controls, "IBW", "", "kg");
		m_Controls[6] = new Gen_CpMode().init("Mode", 6, 4294967295u, m_Controls, "Mode", "");
		m_Controls[7] = new Gen_CpLoudness_Control().init("Loudness_Control", 7, 4294967295u, m_Controls, "Loudness", "", "");
		m_Controls[8] = new Gen_CpETS().init("ETS", 8, 30648u, m_Controls, "ETS", "LM_LanguageID_Label_PtCapETS", "%");
		m_Controls[9] = new Gen_CpOxygen().init("Oxygen", 9, 32766u, m_Controls, "Oxygen", "LM_LanguageID_Label_PtCapOxygen", "%");
		m_Controls[10] = new Gen_CpPasvlimit().init("Pasvlimit", 10, 768u, m_Controls, "Pasvlimit", "LM_LanguageID_Label_PtCapPASVLimit", "mbar");
		m_Controls[11] = new Gen_CpPcontrol().init("Pcontrol", 11, 4u, m_Controls, "Pcontrol", "LM_LanguageID_Label_PtCapPcontrol", "mbar");
		m_Controls[13] = new Gen_CpPEEP().init("PEEP", 13, 30718u, m_Controls, "PEEP", "LM_LanguageID_Label_PtCapPEEPCPAP", "mbar");
		m_Controls[14] = new Gen_CpPhigh_APRV().init("Phigh_APRV", 14, 2048u, m_Controls, "Phigh APRV", "LM_LanguageID_Label_PtCapPhigh", "mbar");
		m_Controls[15] = new Gen_CpPhigh_DuoPAP().init("Phigh_DuoPAP", 15, 1024u, m_Controls, "Phigh DuoPAP", "LM_LanguageID_Label_PtCapPhigh", "mbar");
		m_Controls[16] = new Gen_CpPinsp().init("Pinsp", 16, 24592u, m_Controls, "Pinsp", "LM_LanguageID_Label_PtCapPinsp", "mbar");
		m_Controls[17] = new Gen_CpPlow_APRV().init("Plow APRV", 17, 2048u, m_Controls, "Plow APRV", "LM_LanguageID_Label_PtCapPlow", "mbar");
		m_Controls[18] = new Gen_CpPramp().init("Pramp", 18, 32764u, m_Controls, "Pramp", "LM_LanguageID_Label_PtCapPramp", "ms");
		m_Controls[19] = new Gen_CpPercent_MinVol().init("Percent_MinVol", 19, 768u, m_Controls, "%MinVol", "LM_LanguageID_Label_PtCapPrentageMinVol", "%");
		m_Controls[20] = new Gen_CpPsupport().init("Psupport", 20, 13480u, m_Controls, "Psupport", "LM_LanguageID_Label_PtCapPsupport", "mbar");
		m_Controls[21] = new Gen_CpRate().init("Rate", 21, 25822u, m_Controls, "Rate", "LM_LanguageID_Label_PtCapRate", "b/min");
		// TI's default is computed from the Rate control in slot 21, so slot 21 must be filled
		// before TI's default is asked for.
		m_Controls[23] = new Gen_CpTI().init("TI", 23, 24798u, m_Controls, "TI", "LM_LanguageID_Label_PtCapTinsp", "s");
		m_Controls[25] = new Gen_CpI_2_E().init("I_2_E", 25, 78u, m_Controls, "I:E", "LM_LanguageID_Label_PtCapIE", "");
		m_Controls[27] = new Gen_CpVT().init("VT", 27, 202u, m_Controls, "VT", "LM_LanguageID_Label_PtCapVT", "ml");
		m_Controls[29] = new Gen_CpFlow_trigger().init("Flow_trigger", 29, 32766u, m_Controls, "Flow trigger", "LM_LanguageID_Label_Flowtrigger", "l/min");
		m_Controls[30] = new Gen_CpP_trigger().init("P_trigger", 30, 32766u, m_Controls, "P trigger", "LM_LanguageID_Label_Ptrigger", "-cmH2O");
		m_Controls[31] = new Gen_CpPause().init("Pause", 31, 10u, m_Controls, "Pause", "", "%");
		m_Controls[32] = new Gen_CpTip().init("Tip", 32, 10u, m_Controls, "Tip", "", "s");
		m_Controls[33] = new Gen_CpFlow_pattern().init("Flow_pattern", 33, 10u, m_Controls, "Flow pattern", "");
		m_Controls[34] = new Gen_CpPeak_flow().init("Peak_flow", 34, 10u, m_Controls, "Peak flow", "", "l/min");
		m_Controls[35] = new Gen_CpT_low().init("T_low", 35, 2048u, m_Controls, "T low", "LM_LanguageID_Label_PtCapTlow", "s");
		m_Controls[36] = new Gen_CpT_high().init("T_high", 36, 3072u, m_Controls, "T high", "LM_LanguageID_Label_PtCapThigh", "s");
		m_Controls[37] = new Gen_CpTI_max().init("TI_max", 37, 28672u, m_Controls, "TI max", "LM_LanguageID_Label_PtCapTImax", "s");
		m_Controls[38] = new Gen_CpTarget_shift_SpO2().init("Target_shift_SpO2", 38, 512u, m_Controls, "Target shift SpO2", "", "%");
		m_Controls[39] = new Gen_CpTarget_shift_etCO2().init("Target_shift_etCO2", 39, 512u, m_Controls, "Target shift etCO2", "", "mmHg");
		m_Controls[40] = new Gen_CpPercentMinVol_Mode().init("PercentMinVol_Mode", 40, 512u, m_Controls, "%MinVol Mode", "");
		m_Controls[41] = new Gen_CpPEEP_Mode().init("PEEP_Mode", 41, 512u, m_Controls, "PEEP Mode", "");
		m_Controls[42] = new Gen_CpOxygen_Mode().init("Oxygen_Mode", 42, 512u, m_Controls, "Oxygen Mode", "");
		m_Controls[43] = new Gen_CpPatient_Condition().init("Patient_Condition", 43, 512u, m_Controls, "Patient Condition", "");
		m_Controls[44] = new Gen_CpQuick_Wean().init("Quick_Wean", 44, 512u, m_Controls, "Quick Wean", "");
		m_Controls[45] = new Gen_CpAuto_recruitment().init("Auto_recruitment", 45, 512u, m_Controls, "Auto recruitment", "");
		m_Controls[46] = new Gen_CpHigh_PEEP_limit().init("High_PEEP_limit", 46, 512u, m_Controls, "High PEEP limit", "", "mbar");
		m_Controls[47] = new Gen_CpLow_PEEP_limit().init("Low_PEEP_limit", 47, 512u, m_Controls, "Low PEEP limit", "", "mbar");
		m_Controls[48] = new Gen_CpMin_Oxygen().init("Min_Oxygen", 48, 512u, m_Controls, "Min Oxygen", "", "%");
		m_Controls[49] = new Gen_CpAutomatic_SBT().init("Automatic_SBT", 49, 512u, m_Controls, "Automatic SBT", "");
		m_Controls[50] = new Gen_CpSBT_Time_after().init("SBT_Time_after", 50, 512u, m_Controls, "SBT Time after", "", "HH:MM");
		m_Controls[51] = new Gen_CpSBT_Time_before().init("SBT_Time_before", 51, 512u, m_Controls, "SBT Time before", "", "HH:MM");
		m_Controls[52] = new Gen_CpTime_before_starting_SBT().init("Time_before_starting_SBT", 52, 512u, m_Controls, "Time before starting SBT", "", "min");
		m_Controls[53] = new Gen_CpTime_between_2_SBTs().init("Time_between_2_SBTs", 53, 512u, m_Controls, "Time between 2 SBTs", "", "min");
		m_Controls[54] = new Gen_CpPsupport_max().init("Psupport_max", 54, 512u, m_Controls, "Psupport max", "", "mbar");
		// Flow is the only control created with 0u as its third init argument; every other call
		// passes a non-zero value.
		m_Controls[55] = new Gen_CpFlow().init("Flow", 55, 0u, m_Controls, "Flow", "", "");
		m_Controls[56] = new Gen_CpPtop().init("Ptop", 56, 32766u, m_Controls, "Ptop", "LM_LanguageID_Label_Ptop", "mbar");
		// End PEEP, like Pstart in the next slot, takes its default from the PEEP control in slot
		// 13.
		m_Controls[57] = new Gen_CpEnd_PEEP().init("End PEEP", 57, 32766u, m_Controls, "End PEEP", "LM_LanguageID_Label_EndPEEP", "mbar");
		m_Controls[58] = new Gen_CpPstart().init("Pstart", 58, 32766u, m_Controls, "Pstart", "LM_LanguageID_Label_Pstart", "mbar");
		m_Controls[59] = new Gen_CpRamp_speed().init("Ramp_speed", 59, 32766u, m_Controls, "Ramp speed", "", "mbar/s");
		m_Controls[60] = new Gen_CpTpause().init("Tpause", 60, 32766u, m_Controls, "Tpause", "", "s");
		m_Controls[61] = new Gen_CpApnea_backup().init("Apnea_backup", 61, 31912u, m_Controls, "Apnea backup", "");
		// The ExpMinVol alarm defaults multiply the Rate default from slot 21 by the VT default
		// from slot 27.
		m_Controls[62] = new Gen_CpExpMinVol_high().init("ExpMinVol_high", 62, 32766u, m_Controls, "ExpMinVol (high)", "LM_LanguageID_Label_ParamExpMinVol", "l/min");
		m_Controls[63] = new Gen_CpExpMinVol_low().init("ExpMinVol_low", 63, 32766u, m_Controls, "ExpMinVol (low)", "LM_LanguageID_Label_ParamExpMinVol", "l/min");
		m_Controls[64] = new Gen_CpfTotal_high().init("fTotal_high", 64, 32766u, m_Controls, "fTotal (high)", "LM_LanguageID_Label_ParamfTotal", "b/min");
		m_Controls[65] = new Gen_CpfTotal_low().init("fTotal_low", 65, 32766u, m_Controls, "fTotal (low)", "LM_LanguageID_Label_ParamfTotal", "b/min");
		m_Controls[66] = new Gen_CpVt_high().init("Vt_high", 66, 32766u, m_Controls, "Vt (high)", "LM_LanguageID_Label_ParamVT", "ml");
		m_Controls[67] = new Gen_CpVt_low().init("Vt_low", 67, 32766u, m_Controls, "Vt (low)", "LM_LanguageID_Label_ParamVT", "ml");
		m_Controls[68] = new Gen_CpPetCO2_high().init("PetCO2_high", 68, 32766u, m_Controls, "PetCO2 (high)", "LM_LanguageID_Label_PetCO2", "mmHg");
		m_Controls[69] = new Gen_CpPetCO2_low().init("PetCO2_low", 69, 32766u, m_Controls, "PetCO2 (low)", "LM_LanguageID_Label_PetCO2", "mmHg");
		m_Controls[70] = new Gen_CpPressure_high().init("Pressure_high", 70, 32766u, m_Controls, "Pressure (high)", "LM_LanguageID_Label_Pressure", "mbar");
		m_Controls[71] = new Gen_CpPressure_low().init("Pressure_low", 71, 32766u, m_Controls, "Pressure (low)", "LM_LanguageID_Label_Pressure", "mbar");
		m_Controls[72] = new Gen_CpApnea_time().init("Apnea_time", 72, 32766u, m_Controls, "Apnea time", "LM_LanguageID_Label_PtCapApneaTime", "s");
		m_Controls[73] = new Gen_CpSpO2_high().init("SpO2_high", 73, 32766u, m_Controls, "SpO2 (high)", "", "%");
		m_Controls[74] = new Gen_CpSpO2_low().init("SpO2_low", 74, 32766u, m_Controls, "SpO2 (low)", "", "%");
		m_Controls[75] = new Gen_CpPulse_high().init("Pulse_high", 75, 32766u, m_Controls, "Pulse (high)", "", "1/min");
		m_Controls[76] = new Gen_CpPulse_low().init("Pulse_low", 76, 32766u, m_Controls, "Pulse (low)", "", "1/min");
	}

	/// <summary>
	/// Height in centimetres: default 174, range 30 to 250, step 2, never switchable off.
	/// </summary>
	protected class Gen_CpHeight_cm : CpHeight_cm
	{
		public Gen_CpHeight_cm()
		{
		}

		public override float getDefaultValue(VentModeID mode, float IBW)
		{
			return 174f;
		}

		/// <summary>
		/// Returns a constant step of 2 cm regardless of x, so values move 30, 32, 34 and so on
		/// from the minimum.
		/// </summary>
		public override float getResolution(float x)
		{
			return 2f;
		}

		public override void initRange(VentModeID mode, ref float min, ref float max, ref ControlOffMode offMode)
		{
			min = 30f;
			max = 250f;
			offMode = ControlOffMode.NONE;
		}
	}

	/// <summary>
	/// Height in inches: default 69, range 12 to 98. It has no resolution override, so the step
	/// comes from CpHeight_cm's sibling base CpHeight_inch.
	/// </summary>
	protected class Gen_CpHeight_inch : CpHeight_inch
	{
		public Gen_CpHeight_inch()
		{
		}

		public override float getDefaultValue(VentModeID mode, float IBW)
		{
			return 69f;
		}

		public override void initRange(VentModeID mode, ref float min, ref float max, ref ControlOffMode offMode)
		{
			min = 12f;
			max = 98f;
			offMode = ControlOffMode.NONE;
		}
	}

	/// <summary>
	/// Supplies the three patient-group choices; the list order is the order the base class
	/// presents.
	/// </summary>
	protected class Gen_CpPatient : CpPatient
	{
		public Gen_CpPatient()
		{
		}

		/// <summary>
		/// The strings are stored exactly as written, and m_valueList is replaced, not appended to,
		/// each time this runs.
		/// </summary>
		protected override void initItems()
		{
			m_valueList = new string[] { "adulds", "paediatrics", "neonates" };
		}
	}

	protected class Gen_CpGender : CpGender
	{
		public Gen_CpGender()
		{
		}

		/// <summary>
		/// Two-entry choice list replacing the base list.
		/// </summary>
		protected override void initItems()
		{
			m_valueList = new string[] { "Male", "Female" };
		}
	}

	/// <summary>
	/// Only the step size is overridden; default and range stay with CpIBW.
	/// </summary>
	protected class Gen_CpIBW : CpIBW
	{
		public Gen_CpIBW()
		{
		}

		public override float getResolution(float x)
		{
			// A step of 0.001 lets IBW keep three decimal places. That precision matters because
			// Rate, T_low, T_high, VT and the alarms derived from them switch values at IBW
			// thresholds such as 5.8 and 29.9.
			return 0.001f;
		}
	}

	/// <summary>
	/// Ventilation mode chooser with a fixed default of 8 and a fifteen-entry list.
	/// </summary>
	protected class Gen_CpMode : CpMode
	{
		public Gen_CpMode()
		{
		}

		public override float getDefaultValue(VentModeID mode, float IBW)
		{
			return 8f;
		}

		protected override void initItems()
		{
			// The list has 15 entries, positions 0 to 14, with "--" at position 0.
			m_valueList = new string[] { "--", "(S)CMV", "PCV+", "SIMV", "PSIMV+", "SPONT", "APVcmv", "APVsimv", "ASV", "I-ASV", "DuoPAP", "APRV", "NIV", "NIV-ST", "nCPAP-PS" };
		}
	}

	/// <summary>
	/// Loudness setting: default 3 within 1 to 5.
	/// </summary>
	protected class Gen_CpLoudness_Control : CpLoudness_Control
	{
		public Gen_CpLoudness_Control()
		{
		}

		public override float getDefaultValue(VentModeID mode, float IBW)
		{
			return 3f;
		}

		public override void initRange(VentModeID mode, ref float min, ref float max, ref ControlOffMode offMode)
		{
			min = 1f;
			max = 5f;
			offMode = ControlOffMode.NONE;
		}
	}

	/// <summary>
	/// ETS default depends on the mode; the range is fixed at 5 to 80 for every mode.
	/// </summary>
	protected class Gen_CpETS : CpETS
	{
		public Gen_CpETS()
		{
		}

		/// <summary>
		/// One bit is set at the mode's ordinal, and that bit is tested against the mask. C# masks
		/// a uint shift count to its low five bits, so an ordinal of 32 or more wraps around.
		/// </summary>
		public override float getDefaultValue(VentModeID mode, float IBW)
		{
			uint num = 1u << (int)mode;
			float result;
			// Worked example: mode ordinal 3 gives 1<<3 = 8, and 8 & 0x7B8 = 8, which is non-zero,
			// so the default is 25. Ordinal 6 gives 64, and 64 & 0x7B8 = 0, so the default is 35.
			if ((num & 0x7B8u) != 0u)
			{
				result = 25f;
			}
			else
			{
				result = 35f;
			}
			return result;
		}

		public override void initRange(VentModeID mode, ref float min, ref float max, ref ControlOffMode offMode)
		{
			min = 5f;
			max = 80f;
			offMode = ControlOffMode.NONE;
		}
	}

	/// <summary>
	/// Oxygen: default 50 within 21 to 100, not switchable off.
	/// </summary>
	protected class Gen_CpOxygen : CpOxygen
	{
		public Gen_CpOxygen()
		{
		}

		public override float getDefaultValue(VentModeID mode, float IBW)
		{
			return 50f;
		}

		public override void initRange(VentModeID mode, ref float min, ref float max, ref ControlOffMode offMode)
		{
			min = 21f;
			max = 100f;
			offMode = ControlOffMode.NONE;
		}
	}

	/// <summary>
	/// Default 30 within 5 to 60, the same range as Pcontrol.
	/// </summary>
	protected class Gen_CpPasvlimit : CpPasvlimit
	{
		public Gen_CpPasvlimit()
		{
		}

		public override float getDefaultValue(VentModeID mode, float IBW)
		{
			return 30f;
		}

		public override void initRange(VentModeID mode, ref float min, ref float max, ref ControlOffMode offMode)
		{
			min = 5f;
			max = 60f;
			offMode = ControlOffMode.NONE;
		}
	}

	/// <summary>
	/// Default 15 within 5 to 60.
	/// </summary>
	protected class Gen_CpPcontrol : CpPcontrol
	{
		public Gen_CpPcontrol()
		{
		}

		public override float getDefaultValue(VentModeID mode, float IBW)
		{
			return 15f;
		}

		public override void initRange(VentModeID mode, ref float min, ref float max, ref ControlOffMode offMode)
		{
			min = 5f;
			max = 60f;
			offMode = ControlOffMode.NONE;
		}
	}

	/// <summary>
	/// PEEP default 5 within 0 to 50. Its getDefaultValue is also the source for End PEEP, Pstart
	/// and Pressure_low, so changing this default changes those three.
	/// </summary>
	protected class Gen_CpPEEP : CpPEEP
	{
		public Gen_CpPEEP()
		{
		}

		public override float getDefaultValue(VentModeID mode, float IBW)
		{
			return 5f;
		}

		public override void initRange(VentModeID mode, ref float min, ref float max, ref ControlOffMode offMode)
		{
			min = 0f;
			max = 50f;
			offMode = ControlOffMode.NONE;
		}
	}

	/// <summary>
	/// APRV high pressure: default 20 within 0 to 60. It has the same values as the DuoPAP variant
	/// below but is a separate slot (14 versus 15).
	/// </summary>
	protected class Gen_CpPhigh_APRV : CpPhigh_APRV
	{
		public Gen_CpPhigh_APRV()
		{
		}

		public override float getDefaultValue(VentModeID mode, float IBW)
		{
			return 20f;
		}

		public override void initRange(VentModeID mode, ref float min, ref float max, ref ControlOffMode offMode)
		{
			min = 0f;
			max = 60f;
			offMode = ControlOffMode.NONE;
		}
	}

	/// <summary>
	/// Default 20 within 0 to 60.
	/// </summary>
	protected class Gen_CpPhigh_DuoPAP : CpPhigh_DuoPAP
	{
		public Gen_CpPhigh_DuoPAP()
		{
		}

		public override float getDefaultValue(VentModeID mode, float IBW)
		{
			return 20f;
		}

		public override void initRange(VentModeID mode, ref float min, ref float max, ref ControlOffMode offMode)
		{
			min = 0f;
			max = 60f;
			offMode = ControlOffMode.NONE;
		}
	}

	/// <summary>
	/// Default 15 within 3 to 60.
	/// </summary>
	protected class Gen_CpPinsp : CpPinsp
	{
		public Gen_CpPinsp()
		{
		}

		public override float getDefaultValue(VentModeID mode, float IBW)
		{
			return 15f;
		}

		public override void initRange(VentModeID mode, ref float min, ref float max, ref ControlOffMode offMode)
		{
			min = 3f;
			max = 60f;
			offMode = ControlOffMode.NONE;
		}
	}

	/// <summary>
	/// Default 5 within 0 to 35.
	/// </summary>
	protected class Gen_CpPlow_APRV : CpPlow_APRV
	{
		public Gen_CpPlow_APRV()
		{
		}

		public override float getDefaultValue(VentModeID mode, float IBW)
		{
			return 5f;
		}

		public override void initRange(VentModeID mode, ref float min, ref float max, ref ControlOffMode offMode)
		{
			min = 0f;
			max = 35f;
			offMode = ControlOffMode.NONE;
		}
	}

	/// <summary>
	/// Default 70 within 0 to 2000, with a step that grows once the value reaches 100.
	/// </summary>
	protected class Gen_CpPramp : CpPramp
	{
		public Gen_CpPramp()
		{
		}

		public override float getDefaultValue(VentModeID mode, float IBW)
		{
			return 70f;
		}

		/// <summary>
		/// Below 100 the step is 10; from 100 upward it is 25. So 70 moves to 80, and 100 moves to
		/// 125. The comparison is strict, so exactly 100 already uses the coarser step.
		/// </summary>
		public override float getResolution(float x)
		{
			float result;
			if (x < 100f)
			{
				result = 10f;
			}
			else
			{
				result = 25f;
			}
			return result;
		}

		public override void initRange(VentModeID mode, ref float min, ref float max, ref ControlOffMode offMode)
		{
			min = 0f;
			max = 2000f;
			offMode = ControlOffMode.NONE;
		}
	}

	/// <summary>
	/// Default 100 within 25 to 350, in steps of 5.
	/// </summary>
	protected class Gen_CpPercent_MinVol : CpPercent_MinVol
	{
		public Gen_CpPercent_MinVol()
		{
		}

		public override float getDefaultValue(VentModeID mode, float IBW)
		{
			return 100f;
		}

		public override float getResolution(float x)
		{
			return 5f;
		}

		public override void initRange(VentModeID mode, ref float min, ref float max, ref ControlOffMode offMode)
		{
			min = 25f;
			max = 350f;
			offMode = ControlOffMode.NONE;
		}
	}

	/// <summary>
	/// Default 15 within 0 to 60.
	/// </summary>
	protected class Gen_CpPsupport : CpPsupport
	{
		public Gen_CpPsupport()
		{
		}

		public override float getDefaultValue(VentModeID mode, float IBW)
		{
			return 15f;
		}

		public override void initRange(VentModeID mode, ref float min, ref float max, ref ControlOffMode offMode)
		{
			min = 0f;
			max = 60f;
			offMode = ControlOffMode.NONE;
		}
	}

	/// <summary>
	/// Rate: the default comes from an IBW ladder, the step from the current value and the minimum
	/// from the mode.
	/// </summary>
	protected class Gen_CpRate : CpRate
	{
		public Gen_CpRate()
		{
		}

		/// <summary>
		/// Each bound is a strict less-than checked from lowest to highest, so a boundary value
		/// falls into the next band. IBW 5.8 gives 32, not 38; IBW 20 gives 19; IBW 70 gives 12.
		/// </summary>
		public override float getDefaultValue(VentModeID mode, float IBW)
		{
			float result;
			if (IBW < 5.8f)
			{
				result = 38f;
			}
			else if (IBW < 8f)
			{
				result = 32f;
			}
			else if (IBW < 20f)
			{
				result = 25f;
			}
			else if (IBW < 29.9f)
			{
				result = 19f;
			}
			else if (IBW < 39f)
			{
				result = 17f;
			}
			else if (IBW < 59f)
			{
				result = 15f;
			}
			else
			{
				result = 12f;
			}
			return result;
		}

		/// <summary>
		/// Step 1 below 80, 2 from 80 to just under 100, and 5 from 100. With the range capped at
		/// 80, only the value 80 itself reaches the step-2 band.
		/// </summary>
		public override float getResolution(float x)
		{
			float result;
			if (x < 80f)
			{
				result = 1f;
			}
			else if (x < 100f)
			{
				result = 2f;
			}
			else
			{
				result = 5f;
			}
			return result;
		}

		/// <summary>
		/// The maximum is 80 in every branch; only the minimum changes with the mode.
		/// </summary>
		public override void initRange(VentModeID mode, ref float min, ref float max, ref ControlOffMode offMode)
		{
			uint num = 1u << (int)mode;
			// The masks are tested in order and share no bits. Example: mode ordinal 2 gives 4, 4
			// & 0x4488 = 0 and 4 & 0x46 = 4, so the minimum is 4. Ordinal 3 gives 8 & 0x4488 = 8,
			// so the minimum is 1. Any mode outside both masks gets 5.
			if ((num & 0x4488u) != 0u)
			{
				min = 1f;
				max = 80f;
				offMode = ControlOffMode.NONE;
			}
			else if ((num & 0x46u) != 0u)
			{
				min = 4f;
				max = 80f;
				offMode = ControlOffMode.NONE;
			}
			else
			{
				min = 5f;
				max = 80f;
				offMode = ControlOffMode.NONE;
			}
		}
	}

	/// <summary>
	/// Inspiratory time in seconds, range 0.1 to 12. The default is derived from the Rate control.
	/// </summary>
	protected class Gen_CpTI : CpTI
	{
		public Gen_CpTI()
		{
		}

		public override float getDefaultValue(VentModeID mode, float IBW)
		{
			// The default is one fifth of the breath period at the default rate, 60 / (rate × 5).
			// IBW 70 gives rate 12 and 60 / 60 = 1.0 s; IBW 10 gives rate 25 and 60 / 125 = 0.48
			// s. The result follows Rate's default for the same mode and IBW, not Rate's current
			// setting.
			return 60f / (m_siblings[21].getDefaultValue(mode, IBW) * 5f);
		}

		/// <summary>
		/// Two decimals below 10 s, one from 10 s up.
		/// </summary>
		public override int getDecimalsAfterComma(float x)
		{
			int result;
			if (x < 10f)
			{
				result = 2;
			}
			else
			{
				result = 1;
			}
			return result;
		}

		/// <summary>
		/// Step 0.01 below 1 s, 0.05 from 1 to under 3 s, and 0.1 from 3 s. So 0.48 moves to 0.49,
		/// 1.0 moves to 1.05, and 3.0 moves to 3.1.
		/// </summary>
		public override float getResolution(float x)
		{
			float result;
			if (x < 1f)
			{
				result = 0.01f;
			}
			else if (x < 3f)
			{
				result = 0.05f;
			}
			else
			{
				result = 0.1f;
			}
			return result;
		}

		public override void initRange(VentModeID mode, ref float min, ref float max, ref ControlOffMode offMode)
		{
			min = 0.1f;
			max = 12f;
			offMode = ControlOffMode.NONE;
		}
	}

	/// <summary>
	/// The I:E control holds a signed value in the range -8 to 3 with a default of -3.
	/// </summary>
	protected class Gen_CpI_2_E : CpI_2_E
	{
		public Gen_CpI_2_E()
		{
		}

		public override float getDefaultValue(VentModeID mode, float IBW)
		{
			return -3f;
		}

		/// <summary>
		/// The fine step of 0.1 applies only in the band from -3 up to but not including 3. At -3
		/// itself the step is 0.1, below -3 it is 1, and the maximum 3 also gets 1.
		/// </summary>
		public override float getResolution(float x)
		{
			float result;
			if (x < -3f)
			{
				result = 1f;
			}
			else if (x < 3f)
			{
				result = 0.1f;
			}
			else
			{
				result = 1f;
			}
			return result;
		}

		public override void initRange(VentModeID mode, ref float min, ref float max, ref ControlOffMode offMode)
		{
			min = -8f;
			max = 3f;
			offMode = ControlOffMode.NONE;
		}
	}

	/// <summary>
	/// Tidal volume: default scales with IBW, range 20 to 2000 ml.
	/// </summary>
	protected class Gen_CpVT : CpVT
	{
		public Gen_CpVT()
		{
		}

		public override float getDefaultValue(VentModeID mode, float IBW)
		{
			// The default is 8 ml per unit of IBW: IBW 70 gives 560 and IBW 10 gives 80. The Vt
			// and ExpMinVol alarm defaults multiply this value further.
			return 8f * IBW;
		}

		/// <summary>
		/// Step 5 below 100, 10 from 100 to under 1000, and 50 from 1000. So 560 moves in tens and
		/// 1000 moves to 1050.
		/// </summary>
		public override float getResolution(float x)
		{
			float result;
			if (x < 100f)
			{
				result = 5f;
			}
			else if (x < 1000f)
			{
				result = 10f;
			}
			else
			{
				result = 50f;
			}
			return result;
		}

		public override void initRange(VentModeID mode, ref float min, ref float max, ref ControlOffMode offMode)
		{
			min = 20f;
			max = 2000f;
			offMode = ControlOffMode.NONE;
		}
	}

	/// <summary>
	/// Flow trigger: default 5 within 1 to 20. Whether it can be switched off depends on the mode.
	/// </summary>
	protected class Gen_CpFlow_trigger : CpFlow_trigger
	{
		public Gen_CpFlow_trigger()
		{
		}

		public override float getDefaultValue(VentModeID mode, float IBW)
		{
			return 5f;
		}

		/// <summary>
		/// One decimal below 10 and none from 10 upward, which matches the steps: 0.1 below 2 and
		/// 0.5 above.
		/// </summary>
		public override int getDecimalsAfterComma(float x)
		{
			int result;
			if (x < 10f)
			{
				result = 1;
			}
			else
			{
				result = 0;
			}
			return result;
		}

		public override float getResolution(float x)
		{
			float result;
			if (x < 2f)
			{
				result = 0.1f;
			}
			else
			{
				result = 0.5f;
			}
			return result;
		}

		/// <summary>
		/// The range is 1 to 20 on both branches; the mode mask decides only the off behaviour.
		/// </summary>
		public override void initRange(VentModeID mode, ref float min, ref float max, ref ControlOffMode offMode)
		{
			uint num = 1u << (int)mode;
			// Modes whose ordinal bit lies in 0x7FB8 cannot switch the trigger off. Every other
			// mode gets MAX_OFF. Example: ordinal 0 gives 1 & 0x7FB8 = 0, so MAX_OFF applies.
			if ((num & 0x7FB8u) != 0u)
			{
				min = 1f;
				max = 20f;
				offMode = ControlOffMode.NONE;
			}
			else
			{
				min = 1f;
				max = 20f;
				offMode = ControlOffMode.MAX_OFF;
			}
		}
	}

	/// <summary>
	/// Pressure trigger: default 2 within 0.1 to 15, with the same mode mask as the flow trigger.
	/// </summary>
	protected class Gen_CpP_trigger : CpP_trigger
	{
		public Gen_CpP_trigger()
		{
		}

		public override float getDefaultValue(VentModeID mode, float IBW)
		{
			return 2f;
		}

		/// <summary>
		/// Always one decimal, even though values of 2 and above move in steps of 0.5.
		/// </summary>
		public override int getDecimalsAfterComma(float x)
		{
			return 1;
		}

		public override float getResolution(float x)
		{
			float result;
			if (x < 2f)
			{
				result = 0.1f;
			}
			else
			{
				result = 0.5f;
			}
			return result;
		}

		public override void initRange(VentModeID mode, ref float min, ref float max, ref ControlOffMode offMode)
		{
			// As with the flow trigger, both branches share the range. Only modes outside 0x7FB8
			// get MAX_OFF.
			uint num = 1u << (int)mode;
			if ((num & 0x7FB8u) != 0u)
			{
				min = 0.1f;
				max = 15f;
				offMode = ControlOffMode.NONE;
			}
			else
			{
				min = 0.1f;
				max = 15f;
				offMode = ControlOffMode.MAX_OFF;
			}
		}
	}

	/// <summary>
	/// Default 0 within 0 to 70, in steps of 5.
	/// </summary>
	protected class Gen_CpPause : CpPause
	{
		public Gen_CpPause()
		{
		}

		public override float getDefaultValue(VentModeID mode, float IBW)
		{
			return 0f;
		}

		public override float getResolution(float x)
		{
			return 5f;
		}

		public override void initRange(VentModeID mode, ref float min, ref float max, ref ControlOffMode offMode)
		{
			min = 0f;
			max = 70f;
			offMode = ControlOffMode.NONE;
		}
	}

	/// <summary>
	/// Default 0 within 0 to 8, in steps of 0.1 shown with one decimal.
	/// </summary>
	protected class Gen_CpTip : CpTip
	{
		public Gen_CpTip()
		{
		}

		public override float getDefaultValue(VentModeID mode, float IBW)
		{
			return 0f;
		}

		public override int getDecimalsAfterComma(float x)
		{
			return 1;
		}

		public override float getResolution(float x)
		{
			return 0.1f;
		}

		public override void initRange(VentModeID mode, ref float min, ref float max, ref ControlOffMode offMode)
		{
			min = 0f;
			max = 8f;
			offMode = ControlOffMode.NONE;
		}
	}

	/// <summary>
	/// The flow pattern is a four-choice list with a default of 1.
	/// </summary>
	protected class Gen_CpFlow_pattern : CpFlow_pattern
	{
		public Gen_CpFlow_pattern()
		{
		}

		public override float getDefaultValue(VentModeID mode, float IBW)
		{
			return 1f;
		}

		protected override void initItems()
		{
			// The list has four entries at positions 0 to 3.
			m_valueList = new string[] { "Square", "50% Decel", "Sine", "100% Decel" };
		}
	}

	/// <summary>
	/// Default 60 within 1 to 195. There is no resolution override, so the base class decides the
	/// step.
	/// </summary>
	protected class Gen_CpPeak_flow : CpPeak_flow
	{
		public Gen_CpPeak_flow()
		{
		}

		public override float getDefaultValue(VentModeID mode, float IBW)
		{
			return 60f;
		}

		public override void initRange(VentModeID mode, ref float min, ref float max, ref ControlOffMode offMode)
		{
			min = 1f;
			max = 195f;
			offMode = ControlOffMode.NONE;
		}
	}

	/// <summary>
	/// APRV low time: default from an IBW ladder, range 0.2 to 40 s.
	/// </summary>
	protected class Gen_CpT_low : CpT_low
	{
		public Gen_CpT_low()
		{
		}

		/// <summary>
		/// The strict less-than thresholds are checked from smallest up. The bands below 6 and
		/// below 9 both give 0.3, and the bands below 60 and at 60 or more both give 0.6. So IBW 70
		/// yields 0.6, IBW 25 yields 0.5 and IBW 2 yields 0.2.
		/// </summary>
		public override float getDefaultValue(VentModeID mode, float IBW)
		{
			float result;
			if (IBW < 3f)
			{
				result = 0.2f;
			}
			else if (IBW < 6f)
			{
				result = 0.3f;
			}
			else if (IBW < 9f)
			{
				result = 0.3f;
			}
			else if (IBW < 21f)
			{
				result = 0.4f;
			}
			else if (IBW < 40f)
			{
				result = 0.5f;
			}
			else if (IBW < 60f)
			{
				result = 0.6f;
			}
			else
			{
				result = 0.6f;
			}
			return result;
		}

		public override int getDecimalsAfterComma(float x)
		{
			int result;
			if (x < 10f)
			{
				result = 2;
			}
			else
			{
				result = 1;
			}
			return result;
		}

		/// <summary>
		/// The same three-band step as TI: 0.01 below 1, 0.05 below 3, then 0.1.
		/// </summary>
		public override float getResolution(float x)
		{
			float result;
			if (x < 1f)
			{
				result = 0.01f;
			}
			else if (x < 3f)
			{
				result = 0.05f;
			}
			else
			{
				result = 0.1f;
			}
			return result;
		}

		public override void initRange(VentModeID mode, ref float min, ref float max, ref ControlOffMode offMode)
		{
			min = 0.2f;
			max = 40f;
			offMode = ControlOffMode.NONE;
		}
	}

	/// <summary>
	/// APRV high time: one mode bit takes its default from Rate, and all other modes use an IBW
	/// ladder.
	/// </summary>
	protected class Gen_CpT_high : CpT_high
	{
		public Gen_CpT_high()
		{
		}

		public override float getDefaultValue(VentModeID mode, float IBW)
		{
			uint num = 1u << (int)mode;
			float result;
			// 0x400 has only bit 10 set, so only mode ordinal 10 takes the Rate-based branch.
			// There the default is the same 60 / (rate × 5) as TI: IBW 70 gives 60 / (12 × 5) =
			// 1.0 s.
			if ((num & 0x400u) != 0u)
			{
				result = 60f / (m_siblings[21].getDefaultValue(mode, IBW) * 5f);
			}
			else
			{
				// The nested conditional is the same kind of ascending ladder as T_low, read from
				// the innermost test outward. Traced for IBW 25: it is not below 3, 6, 9 or 21 but
				// is below 40, giving 3.5. Values run 1.4, 1.7, 2.1, 2.6, 3.5, 4.4 and 5.4 for IBW
				// 60 and above.
				result = ((!(IBW < 3f)) ? ((!(IBW < 6f)) ? ((!(IBW < 9f)) ? ((!(IBW < 21f)) ? ((!(IBW < 40f)) ? ((!(IBW < 60f)) ? 5.4f : 4.4f) : 3.5f) : 2.6f) : 2.1f) : 1.7f) : 1.4f);
			}
			return result;
		}

		public override int getDecimalsAfterComma(float x)
		{
			int result;
			if (x < 10f)
			{
				result = 2;
			}
			else
			{
				result = 1;
			}
			return result;
		}

		public override float getResolution(float x)
		{
			float result;
			if (x < 1f)
			{
				result = 0.01f;
			}
			else if (x < 3f)
			{
				result = 0.05f;
			}
			else
			{
				result = 0.1f;
			}
			return result;
		}

		public override void initRange(VentModeID mode, ref float min, ref float max, ref ControlOffMode offMode)
		{
			min = 0.1f;
			max = 40f;
			offMode = ControlOffMode.NONE;
		}
	}

	/// <summary>
	/// Maximum inspiratory time: default 1.5 within 1 to 3 s.
	/// </summary>
	protected class Gen_CpTI_max : CpTI_max
	{
		public Gen_CpTI_max()
		{
		}

		public override float getDefaultValue(VentModeID mode, float IBW)
		{
			return 1.5f;
		}

		public override int getDecimalsAfterComma(float x)
		{
			int result;
			if (x < 10f)
			{
				result = 2;
			}
			else
			{
				result = 1;
			}
			return result;
		}

		/// <summary>
		/// Step 0.01 below 1 and 0.05 from 1 upward. Since the range starts at 1, only the 0.05
		/// step is reachable within range.
		/// </summary>
		public override float getResolution(float x)
		{
			float result;
			if (x < 1f)
			{
				result = 0.01f;
			}
			else
			{
				result = 0.05f;
			}
			return result;
		}

		public override void initRange(VentModeID mode, ref float min, ref float max, ref ControlOffMode offMode)
		{
			min = 1f;
			max = 3f;
			offMode = ControlOffMode.NONE;
		}
	}

	/// <summary>
	/// A signed offset: default 0 within -5 to 5.
	/// </summary>
	protected class Gen_CpTarget_shift_SpO2 : CpTarget_shift_SpO2
	{
		public Gen_CpTarget_shift_SpO2()
		{
		}

		public override float getDefaultValue(VentModeID mode, float IBW)
		{
			return 0f;
		}

		public override void initRange(VentModeID mode, ref float min, ref float max, ref ControlOffMode offMode)
		{
			min = -5f;
			max = 5f;
			offMode = ControlOffMode.NONE;
		}
	}

	/// <summary>
	/// A signed offset with an asymmetric range of -20 to 10 around a default of 0.
	/// </summary>
	protected class Gen_CpTarget_shift_etCO2 : CpTarget_shift_etCO2
	{
		public Gen_CpTarget_shift_etCO2()
		{
		}

		public override float getDefaultValue(VentModeID mode, float IBW)
		{
			return 0f;
		}

		public override void initRange(VentModeID mode, ref float min, ref float max, ref ControlOffMode offMode)
		{
			min = -20f;
			max = 10f;
			offMode = ControlOffMode.NONE;
		}
	}

	protected class Gen_CpPercentMinVol_Mode : CpPercentMinVol_Mode
	{
		public Gen_CpPercentMinVol_Mode()
		{
		}

		protected override void initItems()
		{
			// This list and the two after it replace the base list with the same two entries in
			// the same order.
			m_valueList = new string[] { "Manual", "Automatic" };
		}
	}

	protected class Gen_CpPEEP_Mode : CpPEEP_Mode
	{
		public Gen_CpPEEP_Mode()
		{
		}

		protected override void initItems()
		{
			m_valueList = new string[] { "Manual", "Automatic" };
		}
	}

	protected class Gen_CpOxygen_Mode : CpOxygen_Mode
	{
		public Gen_CpOxygen_Mode()
		{
		}

		protected override void initItems()
		{
			m_valueList = new string[] { "Manual", "Automatic" };
		}
	}

	/// <summary>
	/// A four-entry choice list with "OFF" at position 0.
	/// </summary>
	protected class Gen_CpPatient_Condition : CpPatient_Condition
	{
		public Gen_CpPatient_Condition()
		{
		}

		protected override void initItems()
		{
			// The list has four entries at positions 0 to 3.
			m_valueList = new string[] { "OFF", "ARDS", "Brain injury", "Chronic hypercapnea" };
		}
	}

	protected class Gen_CpQuick_Wean : CpQuick_Wean
	{
		public Gen_CpQuick_Wean()
		{
		}

		protected override void initItems()
		{
			m_valueList = new string[] { "Disabled", "Enabled" };
		}
	}

	protected class Gen_CpAuto_recruitment : CpAuto_recruitment
	{
		public Gen_CpAuto_recruitment()
		{
		}

		protected override void initItems()
		{
			m_valueList = new string[] { "OFF", "ON" };
		}
	}

	/// <summary>
	/// Default 15 within 7 to 24.
	/// </summary>
	protected class Gen_CpHigh_PEEP_limit : CpHigh_PEEP_limit
	{
		public Gen_CpHigh_PEEP_limit()
		{
		}

		public override float getDefaultValue(VentModeID mode, float IBW)
		{
			return 15f;
		}

		public override void initRange(VentModeID mode, ref float min, ref float max, ref ControlOffMode offMode)
		{
			min = 7f;
			max = 24f;
			offMode = ControlOffMode.NONE;
		}
	}

	/// <summary>
	/// Default 5, which equals its own minimum; range 5 to 22.
	/// </summary>
	protected class Gen_CpLow_PEEP_limit : CpLow_PEEP_limit
	{
		public Gen_CpLow_PEEP_limit()
		{
		}

		public override float getDefaultValue(VentModeID mode, float IBW)
		{
			return 5f;
		}

		public override void initRange(VentModeID mode, ref float min, ref float max, ref ControlOffMode offMode)
		{
			min = 5f;
			max = 22f;
			offMode = ControlOffMode.NONE;
		}
	}

	/// <summary>
	/// Default 30, which equals its own maximum; range 21 to 30.
	/// </summary>
	protected class Gen_CpMin_Oxygen : CpMin_Oxygen
	{
		public Gen_CpMin_Oxygen()
		{
		}

		public override float getDefaultValue(VentModeID mode, float IBW)
		{
			return 30f;
		}

		public override void initRange(VentModeID mode, ref float min, ref float max, ref ControlOffMode offMode)
		{
			min = 21f;
			max = 30f;
			offMode = ControlOffMode.NONE;
		}
	}

	protected class Gen_CpAutomatic_SBT : CpAutomatic_SBT
	{
		public Gen_CpAutomatic_SBT()
		{
		}

		protected override void initItems()
		{
			m_valueList = new string[] { "Disabled", "Enabled" };
		}
	}

	/// <summary>
	/// Default 480 within 0 to 1410, shown with the "HH:MM" unit. Steps of 30 give 48 possible
	/// values.
	/// </summary>
	protected class Gen_CpSBT_Time_after : CpSBT_Time_after
	{
		public Gen_CpSBT_Time_after()
		{
		}

		public override float getDefaultValue(VentModeID mode, float IBW)
		{
			return 480f;
		}

		public override float getResolution(float x)
		{
			// A fixed step of 30 lets 0, 480 and 1410 all land exactly on the grid.
			return 30f;
		}

		public override void initRange(VentModeID mode, ref float min, ref float max, ref ControlOffMode offMode)
		{
			min = 0f;
			max = 1410f;
			offMode = ControlOffMode.NONE;
		}
	}

	/// <summary>
	/// Same range and step as SBT_Time_after, but with a default of 1200, which is also a multiple
	/// of 30.
	/// </summary>
	protected class Gen_CpSBT_Time_before : CpSBT_Time_before
	{
		public Gen_CpSBT_Time_before()
		{
		}

		public override float getDefaultValue(VentModeID mode, float IBW)
		{
			return 1200f;
		}

		public override float getResolution(float x)
		{
			return 30f;
		}

		public override void initRange(VentModeID mode, ref float min, ref float max, ref ControlOffMode offMode)
		{
			min = 0f;
			max = 1410f;
			offMode = ControlOffMode.NONE;
		}
	}

	/// <summary>
	/// Default 30 within 10 to 120 min, in steps of 10.
	/// </summary>
	protected class Gen_CpTime_before_starting_SBT : CpTime_before_starting_SBT
	{
		public Gen_CpTime_before_starting_SBT()
		{
		}

		public override float getDefaultValue(VentModeID mode, float IBW)
		{
			return 30f;
		}

		public override float getResolution(float x)
		{
			return 10f;
		}

		public override void initRange(VentModeID mode, ref float min, ref float max, ref ControlOffMode offMode)
		{
			min = 10f;
			max = 120f;
			offMode = ControlOffMode.NONE;
		}
	}

	/// <summary>
	/// Default 30, which equals its minimum; range 30 to 240 min, in steps of 10.
	/// </summary>
	protected class Gen_CpTime_between_2_SBTs : CpTime_between_2_SBTs
	{
		public Gen_CpTime_between_2_SBTs()
		{
		}

		public override float getDefaultValue(VentModeID mode, float IBW)
		{
			return 30f;
		}

		public override float getResolution(float x)
		{
			return 10f;
		}

		public override void initRange(VentModeID mode, ref float min, ref float max, ref ControlOffMode offMode)
		{
			min = 30f;
			max = 240f;
			offMode = ControlOffMode.NONE;
		}
	}

	/// <summary>
	/// Default 12 within 6 to 25.
	/// </summary>
	protected class Gen_CpPsupport_max : CpPsupport_max
	{
		public Gen_CpPsupport_max()
		{
		}

		public override float getDefaultValue(VentModeID mode, float IBW)
		{
			return 12f;
		}

		public override void initRange(VentModeID mode, ref float min, ref float max, ref ControlOffMode offMode)
		{
			min = 6f;
			max = 25f;
			offMode = ControlOffMode.NONE;
		}
	}

	/// <summary>
	/// Default 15 within 2 to 80. This is the control that _createControls initialises with 0u.
	/// </summary>
	protected class Gen_CpFlow : CpFlow
	{
		public Gen_CpFlow()
		{
		}

		public override float getDefaultValue(VentModeID mode, float IBW)
		{
			return 15f;
		}

		public override void initRange(VentModeID mode, ref float min, ref float max, ref ControlOffMode offMode)
		{
			min = 2f;
			max = 80f;
			offMode = ControlOffMode.NONE;
		}
	}

	/// <summary>
	/// Default 35 within 25 to 60.
	/// </summary>
	protected class Gen_CpPtop : CpPtop
	{
		public Gen_CpPtop()
		{
		}

		public override float getDefaultValue(VentModeID mode, float IBW)
		{
			return 35f;
		}

		public override void initRange(VentModeID mode, ref float min, ref float max, ref ControlOffMode offMode)
		{
			min = 25f;
			max = 60f;
			offMode = ControlOffMode.NONE;
		}
	}

	/// <summary>
	/// The default is borrowed from PEEP, but the range is narrower than PEEP's 0 to 50.
	/// </summary>
	protected class Gen_CpEnd_PEEP : CpEnd_PEEP
	{
		public Gen_CpEnd_PEEP()
		{
		}

		public override float getDefaultValue(VentModeID mode, float IBW)
		{
			// Reads PEEP's default from slot 13, which is 5 in every case, so End PEEP starts at 5
			// within 0 to 20.
			return m_siblings[13].getDefaultValue(mode, IBW);
		}

		public override void initRange(VentModeID mode, ref float min, ref float max, ref ControlOffMode offMode)
		{
			min = 0f;
			max = 20f;
			offMode = ControlOffMode.NONE;
		}
	}

	protected class Gen_CpPstart : CpPstart
	{
		public Gen_CpPstart()
		{
		}

		/// <summary>
		/// Same lookup as End PEEP: PEEP's default from slot 13, currently 5.
		/// </summary>
		public override float getDefaultValue(VentModeID mode, float IBW)
		{
			return m_siblings[13].getDefaultValue(mode, IBW);
		}

		public override void initRange(VentModeID mode, ref float min, ref float max, ref ControlOffMode offMode)
		{
			min = 0f;
			max = 20f;
			offMode = ControlOffMode.NONE;
		}
	}

	/// <summary>
	/// Default 3 within 2 to 5.
	/// </summary>
	protected class Gen_CpRamp_speed : CpRamp_speed
	{
		public Gen_CpRamp_speed()
		{
		}

		public override float getDefaultValue(VentModeID mode, float IBW)
		{
			return 3f;
		}

		public override void initRange(VentModeID mode, ref float min, ref float max, ref ControlOffMode offMode)
		{
			min = 2f;
			max = 5f;
			offMode = ControlOffMode.NONE;
		}
	}

	/// <summary>
	/// Default 0 within 0 to 30.
	/// </summary>
	protected class Gen_CpTpause : CpTpause
	{
		public Gen_CpTpause()
		{
		}

		public override float getDefaultValue(VentModeID mode, float IBW)
		{
			return 0f;
		}

		public override void initRange(VentModeID mode, ref float min, ref float max, ref ControlOffMode offMode)
		{
			min = 0f;
			max = 30f;
			offMode = ControlOffMode.NONE;
		}
	}

	/// <summary>
	/// A two-choice list whose default of 1 selects the second entry, if the value indexes the
	/// list.
	/// </summary>
	protected class Gen_CpApnea_backup : CpApnea_backup
	{
		public Gen_CpApnea_backup()
		{
		}

		public override float getDefaultValue(VentModeID mode, float IBW)
		{
			return 1f;
		}

		protected override void initItems()
		{
			m_valueList = new string[] { "false", "true" };
		}
	}

	/// <summary>
	/// High expired-minute-volume alarm: default derived from the Rate and VT defaults, range 0.1
	/// to 50.
	/// </summary>
	protected class Gen_CpExpMinVol_high : CpExpMinVol_high
	{
		public Gen_CpExpMinVol_high()
		{
		}

		public override float getDefaultValue(VentModeID mode, float IBW)
		{
			// The default is 0.0015 × rate × VT. IBW 70 gives rate 12 and VT 560, so 0.0015 × 12 ×
			// 560 = 10.08.
			return 0.0015f * m_siblings[21].getDefaultValue(mode, IBW) * m_siblings[27].getDefaultValue(mode, IBW);
		}

		/// <summary>
		/// One decimal below 10 and none from 10 upward. The derived default of 10.08 therefore
		/// shows without decimals.
		/// </summary>
		public override int getDecimalsAfterComma(float x)
		{
			int result;
			if (x < 10f)
			{
				result = 1;
			}
			else
			{
				result = 0;
			}
			return result;
		}

		/// <summary>
		/// Step 0.1 below 1, 0.5 from 1 to under 10, and 1 from 10 upward.
		/// </summary>
		public override float getResolution(float x)
		{
			float result;
			if (x < 1f)
			{
				result = 0.1f;
			}
			else if (x < 10f)
			{
				result = 0.5f;
			}
			else
			{
				result = 1f;
			}
			return result;
		}

		public override void initRange(VentModeID mode, ref float min, ref float max, ref ControlOffMode offMode)
		{
			uint num = 1u << (int)mode;
			// The range is identical on both branches. Modes whose ordinal bit lies in 0x4FFE get
			// NONE and all others get MAX_OFF; for example, ordinal 0 gives 1 & 0x4FFE = 0, so
			// MAX_OFF.
			if ((num & 0x4FFEu) != 0u)
			{
				min = 0.1f;
				max = 50f;
				offMode = ControlOffMode.NONE;
			}
			else
			{
				min = 0.1f;
				max = 50f;
				offMode = ControlOffMode.MAX_OFF;
			}
		}
	}

	/// <summary>
	/// Low expired-minute-volume alarm: the same structure as the high alarm, with a smaller factor
	/// and MIN_OFF instead of MAX_OFF.
	/// </summary>
	protected class Gen_CpExpMinVol_low : CpExpMinVol_low
	{
		public Gen_CpExpMinVol_low()
		{
		}

		public override float getDefaultValue(VentModeID mode, float IBW)
		{
			// The default is 0.0006 × rate × VT. IBW 70 gives 0.0006 × 12 × 560 = 4.032, which is
			// 0.4 of the high alarm's default because the factors are in a 0.0006 : 0.0015 ratio.
			return 0.0006f * m_siblings[21].getDefaultValue(mode, IBW) * m_siblings[27].getDefaultValue(mode, IBW);
		}

		public override int getDecimalsAfterComma(float x)
		{
			int result;
			if (x < 10f)
			{
				result = 1;
			}
			else
			{
				result = 0;
			}
			return result;
		}

		public override float getResolution(float x)
		{
			float result;
			if (x < 1f)
			{
				result = 0.1f;
			}
			else if (x < 10f)
			{
				result = 0.5f;
			}
			else
			{
				result = 1f;
			}
			return result;
		}

		public override void initRange(VentModeID mode, ref float min, ref float max, ref ControlOffMode offMode)
		{
			uint num = 1u << (int)mode;
			// Same 0x4FFE mask as the high alarm. Modes outside it get MIN_OFF.
			if ((num & 0x4FFEu) != 0u)
			{
				min = 0.1f;
				max = 50f;
				offMode = ControlOffMode.NONE;
			}
			else
			{
				min = 0.1f;
				max = 50f;
				offMode = ControlOffMode.MIN_OFF;
			}
		}
	}

	/// <summary>
	/// Default 40 within 0 to 99.
	/// </summary>
	protected class Gen_CpfTotal_high : CpfTotal_high
	{
		public Gen_CpfTotal_high()
		{
		}

		public override float getDefaultValue(VentModeID mode, float IBW)
		{
			return 40f;
		}

		public override void initRange(VentModeID mode, ref float min, ref float max, ref ControlOffMode offMode)
		{
			min = 0f;
			max = 99f;
			offMode = ControlOffMode.NONE;
		}
	}

	/// <summary>
	/// Default 0, which equals its own minimum; range 0 to 99.
	/// </summary>
	protected class Gen_CpfTotal_low : CpfTotal_low
	{
		public Gen_CpfTotal_low()
		{
		}

		public override float getDefaultValue(VentModeID mode, float IBW)
		{
			return 0f;
		}

		public override void initRange(VentModeID mode, ref float min, ref float max, ref ControlOffMode offMode)
		{
			min = 0f;
			max = 99f;
			offMode = ControlOffMode.NONE;
		}
	}

	/// <summary>
	/// High Vt alarm: the default is 1.5 times the VT default, and the alarm can always be switched
	/// off at the top.
	/// </summary>
	protected class Gen_CpVt_high : CpVt_high
	{
		public Gen_CpVt_high()
		{
		}

		public override float getDefaultValue(VentModeID mode, float IBW)
		{
			// Reads VT's default from slot 27. IBW 70 gives 1.5 × 560 = 840.
			return 1.5f * m_siblings[27].getDefaultValue(mode, IBW);
		}

		/// <summary>
		/// The bands switch at 100 and 500, not 1000 as in VT, so 840 moves in steps of 50 here.
		/// </summary>
		public override float getResolution(float x)
		{
			float result;
			if (x < 100f)
			{
				result = 5f;
			}
			else if (x < 500f)
			{
				result = 10f;
			}
			else
			{
				result = 50f;
			}
			return result;
		}

		public override void initRange(VentModeID mode, ref float min, ref float max, ref ControlOffMode offMode)
		{
			min = 10f;
			max = 3000f;
			offMode = ControlOffMode.MAX_OFF;
		}
	}

	/// <summary>
	/// Low Vt alarm: the default is half the VT default, and the alarm is always switchable off at
	/// the bottom.
	/// </summary>
	protected class Gen_CpVt_low : CpVt_low
	{
		public Gen_CpVt_low()
		{
		}

		public override float getDefaultValue(VentModeID mode, float IBW)
		{
			// IBW 70 gives 0.5 × 560 = 280, which moves in steps of 10.
			return 0.5f * m_siblings[27].getDefaultValue(mode, IBW);
		}

		public override float getResolution(float x)
		{
			float result;
			if (x < 100f)
			{
				result = 5f;
			}
			else if (x < 500f)
			{
				result = 10f;
			}
			else
			{
				result = 50f;
			}
			return result;
		}

		public override void initRange(VentModeID mode, ref float min, ref float max, ref ControlOffMode offMode)
		{
			min = 10f;
			max = 3000f;
			offMode = ControlOffMode.MIN_OFF;
		}
	}

	/// <summary>
	/// Default 60 within 1 to 100.
	/// </summary>
	protected class Gen_CpPetCO2_high : CpPetCO2_high
	{
		public Gen_CpPetCO2_high()
		{
		}

		public override float getDefaultValue(VentModeID mode, float IBW)
		{
			return 60f;
		}

		public override void initRange(VentModeID mode, ref float min, ref float max, ref ControlOffMode offMode)
		{
			min = 1f;
			max = 100f;
			offMode = ControlOffMode.NONE;
		}
	}

	/// <summary>
	/// Default 30 within 1 to 100, switchable off at the bottom in every mode.
	/// </summary>
	protected class Gen_CpPetCO2_low : CpPetCO2_low
	{
		public Gen_CpPetCO2_low()
		{
		}

		public override float getDefaultValue(VentModeID mode, float IBW)
		{
			return 30f;
		}

		public override void initRange(VentModeID mode, ref float min, ref float max, ref ControlOffMode offMode)
		{
			min = 1f;
			max = 100f;
			offMode = ControlOffMode.MIN_OFF;
		}
	}

	/// <summary>
	/// High pressure alarm: range 15 to 70.
	/// </summary>
	protected class Gen_CpPressure_high : CpPressure_high
	{
		public Gen_CpPressure_high()
		{
		}

		public override float getDefaultValue(VentModeID mode, float IBW)
		{
			// Math.Max of two constants, so the default is always 40 regardless of mode or IBW.
			return Math.Max(15f, 40f);
		}

		public override void initRange(VentModeID mode, ref float min, ref float max, ref ControlOffMode offMode)
		{
			min = 15f;
			max = 70f;
			offMode = ControlOffMode.NONE;
		}
	}

	/// <summary>
	/// Low pressure alarm: default follows PEEP, range 4 to 60.
	/// </summary>
	protected class Gen_CpPressure_low : CpPressure_low
	{
		public Gen_CpPressure_low()
		{
		}

		public override float getDefaultValue(VentModeID mode, float IBW)
		{
			// Takes PEEP's default from slot 13, which is 5 and lies within this control's 4 to 60
			// range.
			return m_siblings[13].getDefaultValue(mode, IBW);
		}

		public override void initRange(VentModeID mode, ref float min, ref float max, ref ControlOffMode offMode)
		{
			min = 4f;
			max = 60f;
			offMode = ControlOffMode.NONE;
		}
	}

	/// <summary>
	/// Apnea time: default 20 within 15 to 60 s, with the off behaviour set by mode.
	/// </summary>
	protected class Gen_CpApnea_time : CpApnea_time
	{
		public Gen_CpApnea_time()
		{
		}

		public override float getDefaultValue(VentModeID mode, float IBW)
		{
			return 20f;
		}

		public override void initRange(VentModeID mode, ref float min, ref float max, ref ControlOffMode offMode)
		{
			uint num = 1u << (int)mode;
			// Modes whose ordinal bit lies in 0x3FFE get NONE and all others get MAX_OFF. Example:
			// ordinal 14 gives 0x4000 & 0x3FFE = 0, so MAX_OFF.
			if ((num & 0x3FFEu) != 0u)
			{
				min = 15f;
				max = 60f;
				offMode = ControlOffMode.NONE;
			}
			else
			{
				min = 15f;
				max = 60f;
				offMode = ControlOffMode.MAX_OFF;
			}
		}
	}

	/// <summary>
	/// High SpO2 alarm: range 71 to 100, always switchable off at the top.
	/// </summary>
	protected class Gen_CpSpO2_high : CpSpO2_high
	{
		public Gen_CpSpO2_high()
		{
		}

		public override float getDefaultValue(VentModeID mode, float IBW)
		{
			// Returns the inherited NEGATIVE_INVALID constant rather than a value inside 71 to
			// 100.
			return NEGATIVE_INVALID;
		}

		public override void initRange(VentModeID mode, ref float min, ref float max, ref ControlOffMode offMode)
		{
			min = 71f;
			max = 100f;
			offMode = ControlOffMode.MAX_OFF;
		}
	}

	/// <summary>
	/// Default 90 within 70 to 99.
	/// </summary>
	protected class Gen_CpSpO2_low : CpSpO2_low
	{
		public Gen_CpSpO2_low()
		{
		}

		public override float getDefaultValue(VentModeID mode, float IBW)
		{
			return 90f;
		}

		public override void initRange(VentModeID mode, ref float min, ref float max, ref ControlOffMode offMode)
		{
			min = 70f;
			max = 99f;
			offMode = ControlOffMode.NONE;
		}
	}

	/// <summary>
	/// Default 140 within 35 to 235.
	/// </summary>
	protected class Gen_CpPulse_high : CpPulse_high
	{
		public Gen_CpPulse_high()
		{
		}

		public override float getDefaultValue(VentModeID mode, float IBW)
		{
			return 140f;
		}

		public override void initRange(VentModeID mode, ref float min, ref float max, ref ControlOffMode offMode)
		{
			min = 35f;
			max = 235f;
			offMode = ControlOffMode.NONE;
		}
	}

	/// <summary>
	/// Default 50 within 30 to 230.
	/// </summary>
	protected class Gen_CpPulse_low : CpPulse_low
	{
		public Gen_CpPulse_low()
		{
		}

		public override float getDefaultValue(VentModeID mode, float IBW)
		{
			return 50f;
		}

		public override void initRange(VentModeID mode, ref float min, ref float max, ref ControlOffMode offMode)
		{
			min = 30f;
			max = 230f;
			offMode = ControlOffMode.NONE;
		}
	}
}
