///////////////////////////////////////////////////////////////////////////
// Dateiname		:	VentModel.cs
//-------------------------------------------------------------------------
// Funktion			:	die VentModel-Klasse steuert
//						den großen Zyklus Insp-Pause-Exp, sowie die damit einhergehenden Funktionen
//-------------------------------------------------------------------------
// Kurzbeschreibung:
// ------------------
// Ermöglicht das Einstellen des Beatmungsmodus und zentraler Parameter wie PEEP, RR, TV etc.
///////////////////////////////////////////////////////////////////////////


using UnityEngine;
using System;

namespace VentBackend
{
	public class VentModel
	{
		#region members
		private const int MS_NOCYCLE = 26 * 60 * 1000;
		private const int MS_CYCLE_TIMEOUT = 1000 * 100;
		private const int MS_TRIGGERWINDOW = 3000;
		private const int MS_EXP_MIN = 300;
		private const int MS_INSP_MIN = 100;
		private const float CPNEUMATIC_FLOW_MAX = 180000;
		private const float CCONTROL_FLOW_CMVEXPMAX = 12000;

		private const int IDENT_STANDBY = 0;
		private const int IDENT_CMV = 1;
		private const int IDENT_PCMV = 2;
		private const int IDENT_SIMV = 3;
		private const int IDENT_PSIMV = 4;
		private const int IDENT_SPONT = 5;
		private const int IDENT_APVCMV = 6;
		private const int IDENT_APVSIMV = 7;
		private const int IDENT_ASV = 8;
		private const int IDENT_SASV = 9;
		private const int IDENT_BIPHASIC = 10;
		private const int IDENT_APRV = 11;
		private const int IDENT_NIV = 12;
		private const int IDENT_NIVST = 13;
		private const int IDENT_PSPONT = 14;

		private const int IDENT_CHILD = 1;

		private const int IDENT_FF_RECTANGLE = 0;
		private const int IDENT_FF_DECELERATION050 = 1;
		private const int IDENT_FF_SINE = 2;
		private const int IDENT_FF_DECELERATION100 = 3;

		private const uint CFLAGS_PLATEAU = 0x00000001;
		private const uint CFLAGS_INSPIRATION = 0x00000002;
		private const uint CFLAGS_CBREATH = 0x00000004;
		private const uint CFLAGS_INSPIING_2 = 0x00000008;
		private const uint CFLAGS_INSPIING_2_SPONT = 0x00000010;
		private const uint CFLAGS_MANEUVER = 0x00000020;
		private const uint CFLAGS_MANEUVER_END = 0x00000040;
		private const uint CFLAGS_PHOLD = 0x00000080;
		private const uint CFLAGS_MANEUVER_CANCELLED = 0x00000100;
		private const uint BITFLAG_CLEAR = 0x00000FFF;
		private const uint CFLAGS_INSPIING_1 = 0x00001000;
		private const uint CFLAGS_INSPIING_1_SPONT = 0x00002000;
		private const uint CFLAGS_INSPMASK = CFLAGS_INSPIING_1 | CFLAGS_INSPIING_1_SPONT;
		private const uint CFLAGS_PLIMIT = 0x00004000;
		private const uint CFLAGS_PPREPARING = 0x00008000;
		private const uint CFLAGS_PVTOOL = 0x00010000;
		private const uint CFLAGS_INSPHOLDING = 0x00020000;
		private const uint CFLAGS_EXPHOLDING = 0x00040000;
		private const uint CFLAGS_ATC = 0x02000000;
		private const uint CFLAGS_CBREATH1 = 0x04000000;

		private const int IDMODE_INTERN_FIRST = IDMODE_PVTOOL;
		private const int IDMODE_PVTOOL = 15;
		private const int IDMODE_INSPHOLD = 16;
		private const int IDMODE_EXPHOLD = 17;
		private const int IDMODE_INTERN_COUNT = (1 + IDMODE_EXPHOLD);

		private const int IDPATTERN_EXP_STANDBY = 0;
		private const int IDPATTERN_EXP_CMV = 1;
		private const int IDPATTERN_EXP_SPONT = 2;
		private const int IDPATTERN_EXP_ASV = 3;
		private const int IDPATTERN_EXP_APRV = 4;
		private const int IDPATTERN_EXP_PVTOOL = 5;
		private const int IDPATTERN_EXP_HOLD = 6;

		private const int IDPATTERN_INSP_NONE = 0;
		private const int IDPATTERN_INSP_VC = 1;
		private const int IDPATTERN_INSP_PCONTROL = 2;
		private const int IDPATTERN_INSP_PCONTROLSUPP = 3;
		private const int IDPATTERN_INSP_PVTOOL = 4;
		private const int IDPATTERN_INSP_PSUPPORT = 5;

		private const int IDPHASE_STANDBY = 0;
		private const int IDPHASE_INSP_VC = 1;
		private const int IDPHASE_INSP_PCONTROL = 2;
		private const int IDPHASE_INSP_PCONTROLSUPP = 3;
		private const int IDPHASE_INSP_PSUPPORT = 4;
		private const int IDPHASE_INSP_PVTOOL = 5;
		private const int IDPHASE_EXP_CMV = 6;
		private const int IDPHASE_EXP_SPONT = 7;
		private const int IDPHASE_EXP_ASV = 8;
		private const int IDPHASE_EXP_PSUPPORT = 9;
		private const int IDPHASE_EXP_APRV = 10;
		private const int IDPHASE_EXP_PVTOOL_PSTART = 11;
		private const int IDPHASE_EXP_PVTOOL_PFALL = 12;
		private const int IDPHASE_HOLD = 13;
		private const int IDPHASE_INSP_PSUPPORT_MAN = 14;

		private const float VDEFAULT_PLATEAU_PC = 0.0f;

		private VentilatorState m_State;
		private IVentilatorSettings m_Settings;
		private IVentilatorParameters m_VentilatorParameters;
		private IPatientModel m_PatientModel;
		private IIASVController m_IASVController;
		private APVController m_APVController;
		private Action m_PhaseControlFunction;
		private int m_Timer_System;

		private float FPneumatic_Control_Pressure;
		private float FPneumatic_Control_Flow;

		private InternalModeChange FControl_Enum_ChangeMode;
		private uint FControl_Flags;
		private int FControl_Flag_PressureLtd;

		private VentConfigTimingPhilosophy FControl_Enum_Timing;
		private int FControl_Enum_Patient;
		private int FControl_Enum_FlowPattern = IDENT_FF_DECELERATION050;
		private VentModeID FControl_Enum_VentilationMode;
		private int FControl_Enum_InternalMode;
		private int FControl_Enum_InternalNextMode;
		private int FControl_Enum_PatternInsp;
		private int FControl_Enum_PatternExp;

		private int FControl_Enum_Phase;
		private int FControl_Counter_PVToolDisable;
		private int FControl_Time_CycleMan;
		private int FControl_Time_CycleSpn;
		private int FControl_Time_Insp;
		private int FControl_Time_Flow;
		private int FControl_Time_PVExp;
		private int FControl_Time_PVFall;
		private int FControl_Time_TriggerInsp;
		private int FControl_Time_TriggerExp;
		private int FControl_Time_PollSpnRate;
		private float FControl_Fraction_ETS = 0.5f;
		private float FControl_Fraction_FiO2 = 0.3f;
		private float FControl_Time_Ramp = 100;			 //ms
		private int FTimer_CycleMan;
		private int FTimer_InspMan;
		private int FTimer_CycleSpn;
		private int FTimer_CycleMax;
		private int FTimer_Phase;
		private int FTimer_PollSpnRate;

		private float FControl_Pressure_Max = 100;		//mbar
		private float FControl_Pressure_Limit;		//mbar
		private float FControl_PSlope_PVRamp;			//mbar/ms
		private float FControl_Volume_Tidal = 500;		//ml
		private float FControl_Factor_ATC;
		private float FControl_Pressure_Insp;
		private float FControl_Pressure_Exp;
		private float FControl_Pressure_Support;
		private float FControl_Pressure_SupportHigh;
		private float FControl_Pressure_PVTop;
		private float FControl_Pressure_PVPeep;
		private float FControl_Flow_Peak;

		private float FMonitor_Flow_Airway;
		private float FMonitor_Flow_PeakInsp;
		#endregion members

		/// <summary>
		/// Starts with the standby handler and both adaptive controllers asleep. The cycle and
		/// inspiration timers begin saturated at MS_NOCYCLE, and the pressure ceiling and limit
		/// begin at 100. m_Settings stays unset until SetInput is called, and every mode change
		/// reads it.
		/// </summary>
		public VentModel(IVentilatorParameters output, IPatientModel patientModel, IIASVController iAsvController, VentConfigTimingPhilosophy configTiming)
		{
			m_PhaseControlFunction = controlPhase_Standby;
			m_APVController = new APVController();
			m_VentilatorParameters = output;
			m_PatientModel = patientModel;
			m_IASVController = iAsvController;
			FControl_Enum_Timing = configTiming;
			m_APVController.sleep();
			m_IASVController.sleep();
			FTimer_CycleMan = MS_NOCYCLE;
			FTimer_InspMan = MS_NOCYCLE;
			FControl_Pressure_Max = 100.0f;
			FControl_Pressure_Limit = 100.0f;
		}

		/// <summary>
		/// Must be called before any mode change runs, since controlModeChange and
		/// _ReloadControlSettings read m_Settings.
		/// </summary>
		public void SetInput(IVentilatorSettings input) => m_Settings = input;

		/// <summary>
		/// Advances the ventilator in fixed 20 ms ticks covering the elapsed seconds in interval.
		/// Each tick runs either the current phase handler or a pending mode change, then sends
		/// flags and pneumatic targets to m_VentilatorParameters, reads back the flow, and advances
		/// the timers.
		/// </summary>
		public void Interval(float interval)
		{
			if (m_State == VentilatorState.OFF)
				return;

			// The elapsed time is rounded to whole milliseconds, so 0.0504 s counts as 50 ms.
			int delta = (int)Mathf.Round(interval * 1000.0f);
			// m_Timer_System keeps the overshoot between calls. With delta 50 from a start of 0,
			// ticks land at 20, 40 and 60, leaving 10. The next 50 ms call then starts at 10 and
			// runs only two ticks, so over time there are five ticks per 100 ms.
			while (m_Timer_System < delta)
			{
				m_Timer_System += 20;

				switch (FControl_Enum_ChangeMode)
				{
					case InternalModeChange.none:
						m_PhaseControlFunction();
						break;
					case InternalModeChange.user:
						// A user change waits while a mandatory or pressure-controlled inspiration
						// (CFLAGS_INSPIING_1) runs, and controlEndOfInspiration(true) performs it
						// at that breath's end. Otherwise the change replaces this tick's phase
						// handler. The CFLAGS_INSPIING_1_SPONT bit does not hold it back.
						if ((FControl_Flags & CFLAGS_INSPIING_1) != 0)
							m_PhaseControlFunction();
						else
							controlModeChange(FControl_Enum_InternalNextMode);
						break;
					case InternalModeChange.apneaReset:
						if ((FControl_Flags & CFLAGS_INSPIING_1) != 0)
							m_PhaseControlFunction();
						else
							controlModeChange(FControl_Enum_InternalNextMode);
						break;
					// For nextEOI and nextEOE only the phase handler runs. controlEndOfInspiration
					// or controlEndOfExpiration perform the switch when that boundary is reached.
					case InternalModeChange.nextEOI:
						m_PhaseControlFunction();
						break;
					case InternalModeChange.nextEOE:
						m_PhaseControlFunction();
						break;
				}

				// The flags word and the pressure and flow targets are read on every tick,
				// including the one-tick event bits set during this tick.
				m_VentilatorParameters.Interval(FControl_Flags, FPneumatic_Control_Pressure, FPneumatic_Control_Flow);
				// uint.MaxValue - BITFLAG_CLEAR equals ~0xFFF, so only the twelve event bits below
				// 0x1000 are cleared. Each such event reaches the parameters object for exactly
				// one tick, while higher state bits persist.
				FControl_Flags &= uint.MaxValue - BITFLAG_CLEAR;
				FMonitor_Flow_Airway = m_VentilatorParameters.getFlow_ml_per_sec();
				// Only positive flow counts toward the running peak, which
				// controlBeginOfInspiration resets to 0 at each breath start. The supported-breath
				// handlers compare flow against FControl_Fraction_ETS times this peak.
				FMonitor_Flow_PeakInsp = Math.Max(Math.Max(0, FMonitor_Flow_Airway), FMonitor_Flow_PeakInsp);

				// Over-pressure guard: during any inspiration outside the PV tool (neither
				// PPREPARING nor PVTOOL set), a measured airway pressure above
				// FControl_Pressure_Max ends the inspiration as mandatory. Ending it as mandatory
				// also lets a pending user mode change run.
				if (((FControl_Flags & CFLAGS_INSPMASK) != 0) &&
					((FControl_Flags & (CFLAGS_PPREPARING | CFLAGS_PVTOOL)) == 0) &&
					(m_VentilatorParameters.getPaw() > FControl_Pressure_Max))
				{
					controlEndOfInspiration(true);
				}

				// Each timer stops once it reaches MS_NOCYCLE. The mandatory cycle timer is frozen
				// while the inspiratory hold mode is active, so the breath schedule resumes where
				// it paused.
				if (FTimer_CycleSpn < MS_NOCYCLE)
					FTimer_CycleSpn += 20;
				if (FTimer_CycleMan < MS_NOCYCLE && FControl_Enum_InternalMode != IDMODE_INSPHOLD)
					FTimer_CycleMan += 20;
				if (FTimer_InspMan < MS_NOCYCLE)
					FTimer_InspMan += 20;
				if (FTimer_Phase < MS_NOCYCLE)
					FTimer_Phase += 20;
				if (FTimer_PollSpnRate < MS_NOCYCLE)
					FTimer_PollSpnRate += 20;
				// FTimer_CycleMax has no cap and is reset only by controlBeginOfInspiration.
				// Passing MS_CYCLE_TIMEOUT forces a VOID start, which clears the pressure-limit
				// state and resets the counter but changes no phase.
				if ((FTimer_CycleMax += 20) > MS_CYCLE_TIMEOUT)
					controlBeginOfInspiration(TriggerType.VOID);
			}
			m_Timer_System -= delta;
		}

		/// <summary>
		/// Returns to STANDBY without leaving OFF. Timers, counters, mode ids and pressure limits
		/// go back to their start values, both controllers sleep and the breath cycle stops in phase 0.
		/// </summary>
		public void standBy()
		{
			// In OFF nothing changes, so standBy cannot switch the ventilator on.
			if (m_State != VentilatorState.OFF)
			{
				m_State = VentilatorState.STANDBY;
				m_Timer_System = 0;
				FControl_Flag_PressureLtd = 0;
				FControl_Counter_PVToolDisable = 0;
				m_APVController.sleep();
				m_IASVController.sleep();
				FControl_Enum_ChangeMode = InternalModeChange.none;
				FControl_Enum_InternalNextMode = IDENT_STANDBY;
				FControl_Enum_InternalMode = IDENT_STANDBY;
				FTimer_CycleMan = MS_NOCYCLE;
				FTimer_InspMan = MS_NOCYCLE;
				FTimer_CycleMax = 0;
				FControl_Time_CycleMan = 0;
				FControl_Time_Insp = 0;
				FControl_Time_Flow = 0;
				FControl_Pressure_Max = 100.0f;
				FControl_Pressure_Limit = 100.0f;
				// controlPhaseChange returns at once if the phase is already STANDBY. Otherwise it
				// sets zero pressure, maximum flow and the empty standby handler.
				controlPhaseChange(IDPHASE_STANDBY);
			}
		}

		/// <summary>
		/// Records the user mode and schedules it as the next internal mode. The switch itself
		/// happens in Interval or at the end of a mandatory inspiration, not here.
		/// </summary>
		public void startVentilationMode(VentModeID modeID)
		{

			var previousState = m_State;
			m_State = VentilatorState.VENTILATION;
			FControl_Enum_VentilationMode = modeID;

			switch (previousState)
			{
			case VentilatorState.STANDBY:
			case VentilatorState.OFF:
			default:
				// Coming from STANDBY or OFF, the INSPIRATION and PLATEAU event bits are raised
				// once. They reach the parameters object on the next tick and are then cleared.
				FControl_Flags |= CFLAGS_INSPIRATION | CFLAGS_PLATEAU;
				setNextMode((int)FControl_Enum_VentilationMode, InternalModeChange.user);
				break;
			case VentilatorState.VENTILATION:
				setNextMode((int)FControl_Enum_VentilationMode, InternalModeChange.user);
				break;
			// Leaving backup ventilation uses the apneaReset context, which Interval and
			// controlEndOfInspiration handle like a user change.
			case VentilatorState.BACKUP_VENTILATION:
				setNextMode((int)FControl_Enum_VentilationMode, InternalModeChange.apneaReset);
				break;
			}
		}

		/// <summary>
		/// Only allowed from VENTILATION. Because m_State is switched first, _ReloadControlSettings
		/// then reads the BACKUP_ rate, Ti, I:E, Pcontrol and Vt settings for the new mode.
		/// </summary>
		public void startBackupMode(VentModeID modeID)
		{
			if (m_State == VentilatorState.VENTILATION)
			{
				m_State = VentilatorState.BACKUP_VENTILATION;
				setNextMode((int)modeID, InternalModeChange.user);
			}
		}

		public ManeuverOperationResult startPVTool()
		{
			// Rejects the call unless ventilating and the PV tool is not already the pending mode.
			// The maneuver starts when Interval next sees no inspiration in progress.
			if (false == (m_State == VentilatorState.VENTILATION && FControl_Enum_InternalNextMode != IDMODE_PVTOOL))
				return ManeuverOperationResult.Error_InvalidState;

			setNextMode(IDMODE_PVTOOL, InternalModeChange.user);
			return ManeuverOperationResult.OK;
		}

		public ManeuverOperationResult startInspHold()
		{
			if (false == (m_State == VentilatorState.VENTILATION && FControl_Enum_InternalNextMode != IDMODE_INSPHOLD))
				return ManeuverOperationResult.Error_InvalidState;

			// The inspiratory hold replaces the mode at the next end of inspiration, whichever way
			// it ends.
			setNextMode(IDMODE_INSPHOLD, InternalModeChange.nextEOI);
			return ManeuverOperationResult.OK;
		}

		public ManeuverOperationResult startExpHold()
		{
			if (false == (m_State == VentilatorState.VENTILATION && FControl_Enum_InternalNextMode != IDMODE_EXPHOLD))
				return ManeuverOperationResult.Error_InvalidState;

			// The expiratory hold replaces the mode at the next end of expiration, in place of the
			// inspiration that would have started.
			setNextMode(IDMODE_EXPHOLD, InternalModeChange.nextEOE);
			return ManeuverOperationResult.OK;
		}

		/// <summary>
		/// Reports which maneuver was pending and always reschedules the user ventilation mode.
		/// setNextMode only raises a change if the internal mode differs from it.
		/// </summary>
		public ManeuverOperationResult cancelManeuver()
		{
			ManeuverOperationResult result;

			switch (FControl_Enum_InternalNextMode)
			{
				case IDMODE_PVTOOL:
					// If the PV tool is already running, its inspiration bits are dropped. The
					// cancel and end events are raised for one tick so the parameters object sees
					// the abort.
					if ((FControl_Flags & CFLAGS_PVTOOL) != 0)
						FControl_Flags = (FControl_Flags & (uint.MaxValue - CFLAGS_INSPMASK)) | CFLAGS_MANEUVER_CANCELLED | CFLAGS_MANEUVER_END;
					result = ManeuverOperationResult.Cancelled_PVTool;
					break;
				case IDMODE_INSPHOLD:
					result = ManeuverOperationResult.Cancelled_InspHold;
					break;
				case IDMODE_EXPHOLD:
					result = ManeuverOperationResult.Cancelled_ExpHold;
					break;
				default:
					result = ManeuverOperationResult.Error_InvalidState;
					break;
			}

			setNextMode((int)FControl_Enum_VentilationMode, InternalModeChange.user);
			return result;
		}

		public void ReloadControlSettings() => _ReloadControlSettings();

		public VentConfigTimingPhilosophy getTimingPhilosophy() => FControl_Enum_Timing;

		public VentilatorState getState() => m_State;

		public IIASVController getASVController() => m_IASVController;

		public IAPVController getAPVController() => m_APVController;

		/// <summary>
		/// The poll interval is 90000 divided by the rate, so 15 gives 6000 ms. A rate below 1 sets
		/// 0, which turns off periodic polling in controlPhase_Exp_Spont.
		/// </summary>
		public void setDefaultSpontRR(float rrSpn)
		{
			if (rrSpn < 1)
				FControl_Time_PollSpnRate = 0;
			else
				FControl_Time_PollSpnRate = (int)Mathf.Round(90000 / rrSpn);
		}

		/// <summary>
		/// Turns the current settings into the timing, pressure and flow targets of the active
		/// internal mode, then passes PEEP to the parameters object. It is called on every mode
		/// change and by ReloadControlSettings.
		/// </summary>
		private void _ReloadControlSettings()
		{
			// In OFF only the ATC compensation is turned off, and no settings are read.
			if (m_State == VentilatorState.OFF)
			{
				FControl_Factor_ATC = 0;
				FControl_Flags &= ~CFLAGS_ATC;
				return;
			}

			ModeControlID idRate;
			ModeControlID idTi;
			ModeControlID idI2E;
			ModeControlID idPControl;
			ModeControlID idVt;
			// Backup ventilation reads its own rate, Ti, I:E, Pcontrol and Vt settings. The
			// remaining settings are shared with normal ventilation.
			if (m_State == VentilatorState.BACKUP_VENTILATION)
			{
				idRate = ModeControlID.BACKUP_RATE_BPM;
				idTi = ModeControlID.BACKUP_TI_SEC;
				idI2E = ModeControlID.BACKUP_I_2_E;
				idPControl = ModeControlID.BACKUP_PCONTROL_MBAR;
				idVt = ModeControlID.BACKUP_VT_ML;
			}
			else
			{
				idRate = ModeControlID.RATE_BPM;
				idTi = ModeControlID.TI_SEC;
				idI2E = ModeControlID.I_2_E;
				idPControl = ModeControlID.PCONTROL_MBAR;
				idVt = ModeControlID.VT_ML;
			}

			// The ramp time is a divisor in every pressure-ramp formula, so it is kept at 0.1 ms
			// or more.
			FControl_Time_Ramp = Math.Max(0.1f, m_Settings.getFloat(ModeControlID.RAMP_MS));
			FControl_Fraction_FiO2 = m_Settings.getFloat(ModeControlID.OXYGEN);
			FControl_Enum_FlowPattern = m_Settings.getInt(ModeControlID.FLOWPATTERN_ENUM);
			FControl_Fraction_ETS = m_Settings.getFloat(ModeControlID._STARTUP_COUNT) / 100;
			// The value read here caps the pneumatic pressure and feeds the over-pressure guard in
			// Interval. Most modes then derive FControl_Pressure_Limit from it as 10 less.
			FControl_Pressure_Max = m_Settings.getFloat(ModeControlID.PRESSURE_HIGH_MBAR);

			bool atcEnabled = false;
			if (atcEnabled)
			{
				int tubeId = 0;
				float tubeLength_mm = 0.0f;
				float tubeDiameter_mm = 10.0f;
				var tubeArray = (tubeId > 0 ? TubeCoefficients.ET_TUBE : TubeCoefficients.TT_TUBE);
				var tubeCoefficient = tubeArray[Mathf.RoundToInt(((tubeDiameter_mm - 2.5f) * 2))];
				FControl_Factor_ATC = tubeCoefficient * tubeLength_mm / 100000000.0f;
				FControl_Flags |= CFLAGS_ATC;
			}
			else
			{
				FControl_Factor_ATC = 0;
				FControl_Flags &= ~CFLAGS_ATC;
			}

			// The tidal volume is read for every mode. Only volume-controlled breaths and the APV
			// controller use it.
			FControl_Volume_Tidal = m_Settings.getFloat(idVt);
			switch (FControl_Enum_InternalMode)
			{
				case IDENT_CMV:
					FControl_Pressure_Limit = FControl_Pressure_Max - 10;
					// Cycle length in ms is 60000 divided by the rate, so 15 breaths per minute
					// gives 4000 ms. A zero rate divides by zero in float, and the int cast of
					// that result is then stored.
					FControl_Time_CycleMan = (int)Math.Round(1000 * 60 / m_Settings.getFloat(idRate));
					// Patient modes at or above IDENT_CHILD take Ti directly, whatever the timing
					// philosophy.
					if (FControl_Enum_Patient >= IDENT_CHILD)
					{
						FControl_Time_Insp = (int)Math.Round(m_Settings.getFloat(idTi) * 1000);
						// Flow time is Ti minus the plateau share of the whole cycle. With Ti 1333
						// ms, cycle 4000 ms and plateau 10 %, flow runs for 933 ms and the rest is
						// a no-flow plateau.
						FControl_Time_Flow = FControl_Time_Insp - (int)Math.Round(FControl_Time_CycleMan * m_Settings.getFloat(ModeControlID.PLATEAU_PC) / 100);
						FControl_Flow_Peak = calculatePeakFlow(FControl_Volume_Tidal, FControl_Time_Flow);
					}
					else
					{
						switch (FControl_Enum_Timing)
						{
							case VentConfigTimingPhilosophy.I2E_PAUSE:
							default:
								float I2E_Ratio = m_Settings.getFloat(idI2E);
								// The I:E setting s becomes a ratio: s >= 0 gives 1 + s, and s < 0
								// gives 1 / (1 - s). So s = -1 gives 0.5, s = 0 gives 1 and s = 1
								// gives 2.
								I2E_Ratio = (I2E_Ratio >= 0 ? 1 + I2E_Ratio : 1 / (1 - I2E_Ratio));
								// Ti equals cycle × ratio / (1 + ratio). With a 4000 ms cycle,
								// ratio 0.5 gives 1333 ms and ratio 1 gives 2000 ms.
								FControl_Time_Insp = (int)Math.Round((double)(FControl_Time_CycleMan * (1 - 1.0f/(1 + I2E_Ratio))));
								// With plateau 10 % of 4000 ms, flow time is 1333 - 400 = 933 ms.
								// Using the decelerating 50 % pattern and 500 ml,
								// calculatePeakFlow then returns about 714 ml/s.
								FControl_Time_Flow = FControl_Time_Insp - (int)Math.Round(FControl_Time_CycleMan * m_Settings.getFloat(ModeControlID.PLATEAU_PC) / 100);
								FControl_Flow_Peak = calculatePeakFlow(FControl_Volume_Tidal, FControl_Time_Flow);
								break;
							case VentConfigTimingPhilosophy.TI_PAUSE:
								FControl_Time_Insp = (int)Math.Round(m_Settings.getFloat(idTi) * 1000);
								FControl_Time_Flow = FControl_Time_Insp - (int)Math.Round(FControl_Time_CycleMan * m_Settings.getFloat(ModeControlID.PLATEAU_PC) / 100);
								FControl_Flow_Peak = calculatePeakFlow(FControl_Volume_Tidal, FControl_Time_Flow);
								break;
							case VentConfigTimingPhilosophy.PEAKFLOW_TIP:
								// The peak flow setting is scaled by 100/6, so 60 becomes 1000,
								// matching the ml/s used by calculatePeakFlow. The flow time
								// follows from the volume, and Ti adds the set pause: 500 ml
								// rectangular at 1000 ml/s gives 500 ms, plus TIP 0.5 s, for Ti
								// 1000 ms.
								FControl_Flow_Peak = m_Settings.getFloat(ModeControlID.PEAK_FLOW) * 100.0f / 6.0f;
								FControl_Time_Flow = calculateFlowTime(FControl_Volume_Tidal, FControl_Flow_Peak);
								FControl_Time_Insp = FControl_Time_Flow + (int)Math.Round(m_Settings.getFloat(ModeControlID.TIP_SEC) * 1000);
								break;
						}
					}
					FControl_Pressure_Exp = m_Settings.getFloat(ModeControlID.PEEP_MBAR);
					break;
				case IDENT_PCMV:
					FControl_Pressure_Limit = FControl_Pressure_Max - 10;
					FControl_Time_CycleMan = (int)Math.Round(1000 * 60 / m_Settings.getFloat(idRate));
					if (FControl_Enum_Patient >= IDENT_CHILD)
						FControl_Time_Insp = (int)Math.Round(m_Settings.getFloat(idTi) * 1000);
					else
					{
						switch (FControl_Enum_Timing)
						{
							case VentConfigTimingPhilosophy.I2E_PAUSE:
								float I2E_Ratio = m_Settings.getFloat(idI2E);
								I2E_Ratio = (I2E_Ratio >= 0 ? 1 + I2E_Ratio : 1 / (1 - I2E_Ratio));
								FControl_Time_Insp = (int)Math.Round((double)(FControl_Time_CycleMan * (1 - 1.0f/(1 + I2E_Ratio))));
								break;
							case VentConfigTimingPhilosophy.TI_PAUSE:
								FControl_Time_Insp = (int)Math.Round(m_Settings.getFloat(idTi) * 1000);
								break;
							case VentConfigTimingPhilosophy.PEAKFLOW_TIP:
								FControl_Time_Insp = (int)Math.Round(m_Settings.getFloat(idTi) * 1000);
								break;
						}
					}
					FControl_Pressure_Exp = m_Settings.getFloat(ModeControlID.PEEP_MBAR);
					// The inspiratory pressure is absolute: PEEP plus the set Pcontrol.
					FControl_Pressure_Insp = FControl_Pressure_Exp + m_Settings.getFloat(idPControl);
					break;
				case IDENT_SIMV:
					FControl_Pressure_Limit = FControl_Pressure_Max - 10;
					FControl_Time_CycleMan = (int)Math.Round(1000 * 60 / m_Settings.getFloat(idRate));
					if (FControl_Enum_Patient >= IDENT_CHILD)
					{
						FControl_Time_Insp = (int)Math.Round(m_Settings.getFloat(idTi) * 1000);
						FControl_Time_Flow = FControl_Time_Insp - (int)Math.Round(FControl_Time_CycleMan * m_Settings.getFloat(ModeControlID.PLATEAU_PC) / 100);
						FControl_Flow_Peak = calculatePeakFlow(FControl_Volume_Tidal, FControl_Time_Flow);
					}
					else
					{
						switch (FControl_Enum_Timing)
						{
							case VentConfigTimingPhilosophy.I2E_PAUSE:
								float I2E_Ratio = m_Settings.getFloat(idI2E);
								I2E_Ratio = (I2E_Ratio >= 0 ? 1 + I2E_Ratio : 1 / (1 - I2E_Ratio));
								FControl_Time_Insp = (int)Math.Round((double)(FControl_Time_CycleMan * (1 - 1.0f / (1 + I2E_Ratio))));
								FControl_Time_Flow = FControl_Time_Insp - (int)Math.Round(FControl_Time_CycleMan * m_Settings.getFloat(ModeControlID.PLATEAU_PC) / 100);
								FControl_Flow_Peak = calculatePeakFlow(FControl_Volume_Tidal, FControl_Time_Flow);
								break;
							case VentConfigTimingPhilosophy.TI_PAUSE:
								FControl_Time_Insp = (int)Math.Round(m_Settings.getFloat(idTi) * 1000);
								FControl_Time_Flow = FControl_Time_Insp - (int)Math.Round(FControl_Time_CycleMan * m_Settings.getFloat(ModeControlID.PLATEAU_PC) / 100);
								FControl_Flow_Peak = calculatePeakFlow(FControl_Volume_Tidal, FControl_Time_Flow);
								break;
							case VentConfigTimingPhilosophy.PEAKFLOW_TIP:
								FControl_Flow_Peak = m_Settings.getFloat(ModeControlID.PEAK_FLOW) * 100.0f / 6.0f;
								FControl_Time_Flow = calculateFlowTime(FControl_Volume_Tidal, FControl_Flow_Peak);
								FControl_Time_Insp = FControl_Time_Flow + (int)Math.Round(m_Settings.getFloat(ModeControlID.TIP_SEC) * 1000);
								break;
						}
					}
					FControl_Pressure_Exp = m_Settings.getFloat(ModeControlID.PEEP_MBAR);
					// The support level is also absolute, PEEP plus Psupport, and is used by
					// patient-triggered breaths in the spontaneous expiration.
					FControl_Pressure_Support = FControl_Pressure_Exp + m_Settings.getFloat(ModeControlID.PSUPPORT_MBAR);
					break;
				case IDENT_PSIMV:
				case IDENT_NIVST:
					FControl_Pressure_Limit = FControl_Pressure_Max - 10;
					FControl_Time_CycleMan = (int)Math.Round(1000 * 60 / m_Settings.getFloat(idRate));
					FControl_Time_Insp = (int)Math.Round(m_Settings.getFloat(idTi) * 1000);
					FControl_Pressure_Exp = m_Settings.getFloat(ModeControlID.PEEP_MBAR);
					FControl_Pressure_Insp = FControl_Pressure_Exp + m_Settings.getFloat(ModeControlID.PINSP_MBAR);
					// In these modes supported and mandatory breaths share one absolute level,
					// PEEP plus Pinsp.
					FControl_Pressure_Support = FControl_Pressure_Insp;
					break;
				case IDENT_SPONT:
					FControl_Pressure_Limit = FControl_Pressure_Max - 10;
					// A zero cycle length means no mandatory rate: the spontaneous expiration then
					// only reacts to patient triggers, and controlBeginOfInspiration uses its
					// default frequency and I:E.
					FControl_Time_CycleMan = 0;
					FControl_Pressure_Exp = m_Settings.getFloat(ModeControlID.PEEP_MBAR);
					FControl_Pressure_Support = FControl_Pressure_Exp + m_Settings.getFloat(ModeControlID.PSUPPORT_MBAR);
					break;
				case IDENT_APVCMV:
					FControl_Pressure_Limit = FControl_Pressure_Max - 10;
					FControl_Time_CycleMan = (int)Math.Round(1000 * 60 / m_Settings.getFloat(idRate));
					if (FControl_Enum_Patient >= IDENT_CHILD)
						FControl_Time_Insp = (int)Math.Round(m_Settings.getFloat(idTi) * 1000);
					else
					{
						switch (FControl_Enum_Timing)
						{
							case VentConfigTimingPhilosophy.I2E_PAUSE:
								float I2E_Ratio = m_Settings.getFloat(idI2E);
								I2E_Ratio = (I2E_Ratio >= 0 ? 1 + I2E_Ratio : 1 / (1 - I2E_Ratio));
								FControl_Time_Insp = (int)Math.Round((double)(FControl_Time_CycleMan * (1 - 1.0f/(1 + I2E_Ratio))));
								break;
							case VentConfigTimingPhilosophy.TI_PAUSE:
								FControl_Time_Insp = (int)Math.Round(m_Settings.getFloat(idTi) * 1000);
								break;
							case VentConfigTimingPhilosophy.PEAKFLOW_TIP:
								FControl_Time_Insp = (int)Math.Round(m_Settings.getFloat(idTi) * 1000);
								break;
						}
					}
					FControl_Pressure_Exp = m_Settings.getFloat(ModeControlID.PEEP_MBAR);
					break;
				case IDENT_APVSIMV:
					FControl_Pressure_Limit = FControl_Pressure_Max - 10;
					FControl_Time_CycleMan = (int)Math.Round(1000 * 60 / m_Settings.getFloat(idRate));
					FControl_Time_Insp = (int)Math.Round(m_Settings.getFloat(idTi) * 1000);
					// Flow time is derived here, but the inspiratory pressure for this mode comes
					// from the APV controller at each breath start.
					FControl_Time_Flow = FControl_Time_Insp - (int)Math.Round(FControl_Time_CycleMan * m_Settings.getFloat(ModeControlID.PLATEAU_PC) / 100);
					FControl_Pressure_Exp = m_Settings.getFloat(ModeControlID.PEEP_MBAR);
					FControl_Pressure_Support = FControl_Pressure_Exp + m_Settings.getFloat(ModeControlID.PSUPPORT_MBAR);
					break;
				case IDENT_ASV:
					// ASV uses its own pressure limit setting. Rate, Ti and inspiratory pressure
					// are left to the ASV controller and set at each breath start.
					FControl_Pressure_Limit = m_Settings.getFloat(ModeControlID.PASV_LIMIT_MBAR);
					m_IASVController.setParam_Plimit(FControl_Pressure_Limit);
					m_IASVController.setParam_MinVol(m_Settings.getFloat(ModeControlID.MINVOL_PC));
					FControl_Pressure_Exp = m_Settings.getFloat(ModeControlID.PEEP_MBAR);
					break;
				case IDENT_SASV:
					FControl_Pressure_Limit = m_Settings.getFloat(ModeControlID.PASV_LIMIT_MBAR);
					m_IASVController.setParam_Plimit(FControl_Pressure_Limit);
					m_IASVController.setParam_MinVol(m_Settings.getFloat(ModeControlID.MINVOL_PC));
					FControl_Pressure_Exp = m_Settings.getFloat(ModeControlID.PEEP_MBAR);
					break;
				case IDENT_BIPHASIC:
					FControl_Pressure_Limit = FControl_Pressure_Max - 10;
					FControl_Time_CycleMan = (int)Math.Round(1000 * 60 / m_Settings.getFloat(idRate));
					FControl_Time_Insp = (int)Math.Round(m_Settings.getFloat(ModeControlID.THOCH_SEC) * 1000);
					// The end-of-high window is a quarter of Thigh, clamped to 25–1000 ms, so
					// Thigh 2 s gives 500 ms and 6 s gives 1000 ms. controlPhase_Insp_PSupport
					// uses it to end a high phase early.
					FControl_Time_TriggerExp = Math.Min(1000, Math.Max(25, (int)Math.Round(0.25 * FControl_Time_Insp)));
					FControl_Pressure_Exp = m_Settings.getFloat(ModeControlID.PEEP_MBAR);
					FControl_Pressure_Insp = m_Settings.getFloat(ModeControlID.PHIGH_DUOPAP_MBAR);
					FControl_Pressure_Support = FControl_Pressure_Exp + m_Settings.getFloat(ModeControlID.PSUPPORT_MBAR);
					// Supported breaths during the high level target whichever of Phigh and PEEP
					// plus Psupport is larger.
					FControl_Pressure_SupportHigh = Math.Max(FControl_Pressure_Insp, FControl_Pressure_Support);
					break;
				case IDENT_APRV:
					FControl_Pressure_Limit = FControl_Pressure_Max - 10;
					FControl_Time_Insp = (int)Math.Round(m_Settings.getFloat(ModeControlID.THOCH_SEC) * 1000);
					// The cycle is Thigh plus Tlow, and Plow and Phigh are absolute. The support
					// levels sit 1 mbar above each level.
					FControl_Time_CycleMan = FControl_Time_Insp + (int)Math.Round(m_Settings.getFloat(ModeControlID.APRTLOW_SEC) * 1000);
					FControl_Time_TriggerExp = 0;
					FControl_Pressure_Exp = m_Settings.getFloat(ModeControlID.PLOW_APRV_MBAR);
					FControl_Pressure_Insp = m_Settings.getFloat(ModeControlID.PHIGH_APRV_MBAR);
					FControl_Pressure_Support = FControl_Pressure_Exp + 1.0f;
					FControl_Pressure_SupportHigh = FControl_Pressure_Insp + 1.0f;
					break;
				case IDENT_NIV:
					FControl_Pressure_Limit = FControl_Pressure_Max - 10;
					FControl_Time_CycleMan = 0;
					FControl_Pressure_Exp = m_Settings.getFloat(ModeControlID.PEEP_MBAR);
					FControl_Pressure_Support = FControl_Pressure_Exp + m_Settings.getFloat(ModeControlID.PSUPPORT_MBAR);
					break;
				case IDENT_PSPONT:
					FControl_Pressure_Limit = FControl_Pressure_Max - 10;
					FControl_Time_CycleMan = (int)Math.Round(1000 * 60 / m_Settings.getFloat(idRate));
					FControl_Time_Insp = (int)Math.Round(m_Settings.getFloat(idTi) * 1000);
					FControl_Pressure_Exp = m_Settings.getFloat(ModeControlID.PEEP_MBAR);
					FControl_Pressure_Insp = FControl_Pressure_Exp + m_Settings.getFloat(ModeControlID.PINSP_MBAR);
					FControl_Pressure_Support = FControl_Pressure_Insp;
					break;
				// Standby and the maneuver modes only reset the limit here. controlModeChange sets
				// the PV tool values after this call, overriding any PEEP read here.
				default:
					FControl_Pressure_Limit = FControl_Pressure_Max - 10;
					break;
			}
			// The value sent is whatever FControl_Pressure_Exp holds, which for modes not setting
			// it is the previous mode's value.
			m_VentilatorParameters.setPEEP(FControl_Pressure_Exp);
		}

		/// <summary>
		/// Returns the peak flow in volume per second that delivers vol within time_ms for the
		/// current flow shape, so that the area under the curve equals vol. Sine: peak × 2t/π.
		/// Rectangle: peak × t. Decelerating to half: 0.75 × peak × t. Decelerating to zero: 0.5 ×
		/// peak × t. A zero time divides by zero.
		/// </summary>
		private float calculatePeakFlow(float vol, int time_ms)
		{
			float time_s = 0.001f * time_ms;

			switch (FControl_Enum_FlowPattern)
			{
				case IDENT_FF_SINE:
				default:
					return vol * Mathf.PI / (2.0f * time_s);
				case IDENT_FF_RECTANGLE:
					return (vol / time_s);
				case IDENT_FF_DECELERATION050:
					return 4.0f * vol / (3.0f * time_s);
				case IDENT_FF_DECELERATION100:
					return 2.0f * vol / time_s;
			}
		}

		/// <summary>
		/// Inverse of calculatePeakFlow for a given peak flow. The result in ms is truncated, not
		/// rounded, so 500 ml sine at 1000 ml/s gives 785 ms.
		/// </summary>
		private int calculateFlowTime(float vol, float flow)
		{
			switch (FControl_Enum_FlowPattern)
			{
				case IDENT_FF_SINE:
				default:
					return (int)(1000 * (Mathf.PI * vol / (2.0f * flow)));
				case IDENT_FF_RECTANGLE:
					return (int)(1000 * (vol / flow));
				case IDENT_FF_DECELERATION050:
					return (int)(1000 * (4.0f * vol / (3.0f * flow)));
				case IDENT_FF_DECELERATION100:
					return (int)(1000 * (2 * vol / flow));
			}
		}

		/// <summary>
		/// A patient effort counts only if the patient model reported a spontaneous period, the
		/// current phase has lasted over MS_EXP_MIN, and the spontaneous timer has reached that
		/// period.
		/// </summary>
		private bool checkPatientTrigger()
		{
			return (FControl_Time_CycleSpn > 0) && (FTimer_Phase > MS_EXP_MIN) && !(FTimer_CycleSpn < FControl_Time_CycleSpn);
		}

		/// <summary>
		/// The next mode is always stored, but a change is only raised when it differs from the
		/// active internal mode and m_State compares above OFF.
		/// </summary>
		private void setNextMode(int idMode, InternalModeChange context)
		{
			FControl_Enum_InternalNextMode = idMode;
			if (FControl_Enum_InternalMode != idMode && m_State > VentilatorState.OFF)
				FControl_Enum_ChangeMode = context;
		}

		/// <summary>
		/// The state is 0, 1 or 2, and any nonzero value raises CFLAGS_PLIMIT. Phases set 2 when
		/// they clamp pressure. Each end of inspiration demotes 2 to 1 and 1 to 0, so the flag
		/// outlasts a limited breath by one breath.
		/// </summary>
		private void setPLimitState(int AState)
		{
			if (FControl_Flag_PressureLtd != AState)
			{
				FControl_Flag_PressureLtd = AState;
				if (AState != 0)
					FControl_Flags |= CFLAGS_PLIMIT;
				else
					FControl_Flags &= uint.MaxValue - CFLAGS_PLIMIT;
			}
		}

		/// <summary>
		/// Starts a breath. It updates adaptive controller targets, tells the patient model the
		/// delivered pressure or volume and the mechanical timing, stores the patient's next
		/// spontaneous period, and switches phase by trigger type. A VOID trigger only resets
		/// timers and informs the patient model.
		/// </summary>
		private void controlBeginOfInspiration(TriggerType trigger)
		{
			bool hasMandatoryVolume = false;
			float vControl_AirwayPressure = 0;
			float control_mechanicalIe = 1.0f / 2;
			// The spontaneous and poll timers restart with every breath, so the spontaneous period
			// returned below is measured from now.
			FTimer_CycleMax = 0;
			FTimer_CycleSpn = 0;
			FTimer_PollSpnRate = 0;
			if (trigger == TriggerType.VOID)
			{
				setPLimitState(0);
				Debug.Log("--timeout trigger");
			}
			else
			{
				EventSystemExtension.TriggerStartInspiration();
				if (FControl_Counter_PVToolDisable > 0)
				{
					FControl_Counter_PVToolDisable -= 1;
					if (FControl_Counter_PVToolDisable == 0)
						FControl_Counter_PVToolDisable = 0;
				}

				// ASV derives the cycle from the controller rate and splits it by its I:E. Rate 15
				// and I:E 0.5 give a 4000 ms cycle and Ti 1333 ms. A pressure-limited controller
				// result raises limit state 2.
				if (FControl_Enum_InternalMode == IDENT_ASV || FControl_Enum_InternalMode == IDENT_SASV)
				{
					m_IASVController.beginInspiration();
					float P_control = m_IASVController.getControl_Pinsp();
					float RR_control = m_IASVController.getControl_Rate();
					float T_CycleMan_control = 60000.0f / RR_control;
					float I2E_control = m_IASVController.getControl_I2E();
					float T_Insp_control = T_CycleMan_control * I2E_control / (1.0f + I2E_control);

					FControl_Pressure_Insp = FControl_Pressure_Exp + P_control;
					FControl_Pressure_Support = FControl_Pressure_Insp;
					FControl_Time_CycleMan = Mathf.RoundToInt(T_CycleMan_control);
					FControl_Time_Insp = Mathf.RoundToInt(T_Insp_control);

					if (m_IASVController.getControl_PressureLimited())
						setPLimitState(2);
				}
				else if (FControl_Enum_InternalMode == IDENT_APVCMV || FControl_Enum_InternalMode == IDENT_APVSIMV)
				{
					// APV updates only for triggers whose enum value lies below PATIENT_SUPPORT.
					// It uses the measured ratio and volumes to set the next inspiratory pressure
					// above PEEP.
					if (trigger < TriggerType.PATIENT_SUPPORT)
					{
						m_APVController.update(FControl_Time_CycleMan, FControl_Volume_Tidal, FControl_Pressure_Exp, FControl_Pressure_Limit, m_VentilatorParameters.getMeasured_VPRatio(), m_VentilatorParameters.getMeasured_Vti(), m_VentilatorParameters.getMeasured_Vte());
						FControl_Pressure_Insp = FControl_Pressure_Exp + m_APVController.P_control;
						if (m_APVController.P_limit)
							setPLimitState(2);
					}
				}

				FMonitor_Flow_PeakInsp = 0.0f;
				// Volume breaths (CFLAGS_CBREATH1, set for IDENT_CMV and IDENT_SIMV) report the
				// tidal volume. Other breaths report the pressure rise above PEEP.
				hasMandatoryVolume = ((FControl_Flags & CFLAGS_CBREATH1) != 0);
				vControl_AirwayPressure = hasMandatoryVolume ? FControl_Volume_Tidal : FControl_Pressure_Insp - FControl_Pressure_Exp;
				// Supported breaths report their own rise: support above PEEP, or the high support
				// level above Phigh.
				if (trigger == TriggerType.PATIENT_SUPPORT)
				{
					hasMandatoryVolume = false;
					vControl_AirwayPressure = FControl_Pressure_Support - FControl_Pressure_Exp;
				}
				else if (trigger == TriggerType.PATIENT_SUPPORT_HIGH)
				{
					hasMandatoryVolume = false;
					vControl_AirwayPressure = FControl_Pressure_SupportHigh - FControl_Pressure_Insp;
				}

				// Pressure rises reported to the patient model are capped at
				// FControl_Pressure_Limit. Volumes are not.
				if (!hasMandatoryVolume)
					vControl_AirwayPressure = Mathf.Min(vControl_AirwayPressure, FControl_Pressure_Limit);
			}

			// Without a mandatory cycle, frequency 1 and I:E 0.5 are passed. With a 4000 ms cycle
			// and 1333 ms Ti they would be 15 and about 0.5.
			float control_mechanicalFrequency = 1;

			if (FControl_Time_CycleMan > 0)
			{
				control_mechanicalFrequency = 60000.0f / FControl_Time_CycleMan;
				control_mechanicalIe = (float)FControl_Time_Insp / (FControl_Time_CycleMan - FControl_Time_Insp);
			}

			FControl_Time_CycleSpn = m_PatientModel.beginInspiration(trigger, hasMandatoryVolume, control_mechanicalFrequency, FControl_Pressure_Exp, vControl_AirwayPressure, FControl_Fraction_FiO2, control_mechanicalIe);

			switch (trigger)
			{
				case TriggerType.VOID:
					break;
				// Time-triggered breaths restart both mandatory timers and enter the mode's
				// mandatory inspiration phase.
				case TriggerType.TIME:
					FTimer_CycleMan = 0;
					FTimer_InspMan = 0;
					FControl_Flags |= CFLAGS_INSPIRATION;
					controlPatternChange(true);
					break;
				case TriggerType.PATIENT_CYCLE:
					// Inside a trigger window the cycle timer becomes min(0, timer - cycle). A
					// patient trigger at 3500 ms of a 4000 ms cycle sets it to -500, so the next
					// time trigger comes 4500 ms after this breath.
					if (FControl_Time_TriggerInsp > 0 && FControl_Time_TriggerInsp < MS_NOCYCLE)
						FTimer_CycleMan = Math.Min(0, FTimer_CycleMan - FControl_Time_CycleMan);
					else
						FTimer_CycleMan = 0;

					FTimer_InspMan = 0;
					FControl_Flags |= CFLAGS_INSPIRATION | CFLAGS_CBREATH;
					controlPatternChange(true);
					break;
				case TriggerType.PATIENT_SUPPORT:
					// Supported breaths only restart the mandatory cycle in modes without a
					// trigger window, so they do not shift the mandatory rhythm of windowed modes.
					// controlPhase_Exp_Psupport runs the breath.
					if (FControl_Time_TriggerInsp == 0)
						FTimer_CycleMan = 0;
					FControl_Flags |= CFLAGS_INSPIRATION | CFLAGS_CBREATH;
					controlPhaseChange(IDPHASE_EXP_PSUPPORT);
					break;
				// A patient breath during the high level leaves FTimer_InspMan running, so the
				// high phase keeps its deadline.
				case TriggerType.PATIENT_SUPPORT_HIGH:
					FControl_Flags |= CFLAGS_INSPIRATION | CFLAGS_CBREATH;
					controlPhaseChange(IDPHASE_INSP_PSUPPORT);
					break;
				default:
					break;
			}
		}

		/// <summary>
		/// A pending expiratory hold replaces the next inspiration. Otherwise a new breath starts
		/// with the given trigger.
		/// </summary>
		private void controlEndOfExpiration(TriggerType trigger)
		{
			if (FControl_Enum_ChangeMode == InternalModeChange.nextEOE)
				controlModeChange(FControl_Enum_InternalNextMode);
			else
				controlBeginOfInspiration(trigger);
		}

		/// <summary>
		/// Kept on a phase change: the twelve event bits, CFLAGS_PLIMIT and the top byte (ATC,
		/// CBREATH1). Cleared: both INSPIING_1 bits, PPREPARING, PVTOOL, both hold bits and the
		/// remaining bits up to 0x800000.
		/// </summary>
		private const uint PHASE_CHANGE_MASK = 0xFF004FFF;


		/// <summary>
		/// Switches to phase: resets phase-specific flags, sets pneumatic targets and the handler,
		/// restarts FTimer_Phase and runs the new handler once within the same tick.
		/// </summary>
		private void controlPhaseChange(int phase)
		{
			// Re-entering the current phase is ignored, so its handler is not restarted.
			if (FControl_Enum_Phase == phase)
				return;

			FControl_Flags = FControl_Flags & PHASE_CHANGE_MASK;
			if (FControl_Enum_Phase == IDPHASE_STANDBY)
			{
				// When leaving standby, the cycle timer starts 1000 ms short of a full cycle: a
				// 4000 ms cycle sets it to 3000, so the first time-triggered breath comes one
				// second later. The patient's spontaneous period is also fetched.
				if (FControl_Time_CycleMan > 0)
					FTimer_CycleMan = FControl_Time_CycleMan - 1000;
				FControl_Time_CycleSpn = m_PatientModel.pollSpontaneousRate();
				FTimer_CycleSpn = 0;
			}
			else if (FControl_Enum_Phase == IDPHASE_HOLD || FControl_Enum_Phase == IDPHASE_EXP_PVTOOL_PFALL)
				FControl_Flags |= CFLAGS_MANEUVER_END;

			if (PVToolUIManager.Instance)
				PVToolUIManager.Instance.CurPhase = phase;

			switch (phase)
			{
				case IDPHASE_STANDBY:
					FPneumatic_Control_Pressure = 0;
					FPneumatic_Control_Flow = CPNEUMATIC_FLOW_MAX;
					m_PhaseControlFunction = controlPhase_Standby;
					break;
				case IDPHASE_INSP_VC:
					FControl_Flags |= CFLAGS_INSPIING_1 | CFLAGS_INSPIRATION;
					// Volume-controlled inspiration is driven by the flow target. The pressure
					// target is set to the ceiling.
					FPneumatic_Control_Pressure = FControl_Pressure_Max;
					switch (FControl_Enum_FlowPattern)
					{
						case IDENT_FF_SINE:
						default:
							m_PhaseControlFunction = controlPhase_Insp_VCSin;
							break;
						case IDENT_FF_RECTANGLE:
							m_PhaseControlFunction = controlPhase_Insp_VCRect;
							break;
						case IDENT_FF_DECELERATION050:
							m_PhaseControlFunction = controlPhase_Insp_VCDec50;
							break;
						case IDENT_FF_DECELERATION100:
							m_PhaseControlFunction = controlPhase_Insp_VCDec100;
							break;
					}
					break;
				case IDPHASE_INSP_PCONTROL:
					FControl_Flags |= CFLAGS_INSPIING_1 | CFLAGS_INSPIRATION;
					m_PhaseControlFunction = controlPhase_Insp_Pcontrol;
					FPneumatic_Control_Flow = CPNEUMATIC_FLOW_MAX;
					break;
				case IDPHASE_INSP_PCONTROLSUPP:
					FControl_Flags |= CFLAGS_INSPIING_1 | CFLAGS_INSPIRATION;
					m_PhaseControlFunction = controlPhase_Insp_PcontrolSupp;
					FPneumatic_Control_Flow = CPNEUMATIC_FLOW_MAX;
					break;
				case IDPHASE_INSP_PSUPPORT:
					FControl_Flags |= CFLAGS_INSPIING_1_SPONT;
					m_PhaseControlFunction = controlPhase_Insp_PSupport;
					FPneumatic_Control_Flow = CPNEUMATIC_FLOW_MAX;
					break;
				case IDPHASE_INSP_PVTOOL:
					FControl_Flags |= CFLAGS_PVTOOL | CFLAGS_INSPIING_1 | CFLAGS_MANEUVER | CFLAGS_INSPIRATION;
					m_PhaseControlFunction = controlPhase_Insp_PVTool;
					FPneumatic_Control_Flow = CPNEUMATIC_FLOW_MAX;
					break;
				case IDPHASE_EXP_CMV:
					m_PhaseControlFunction = controlPhase_Exp_CMV;
					// Controlled expiration caps the flow target at CCONTROL_FLOW_CMVEXPMAX
					// instead of the pneumatic maximum.
					FPneumatic_Control_Flow = CCONTROL_FLOW_CMVEXPMAX;
					break;
				case IDPHASE_EXP_SPONT:
					m_PhaseControlFunction = controlPhase_Exp_Spont;
					FPneumatic_Control_Flow = CPNEUMATIC_FLOW_MAX;
					break;
				case IDPHASE_EXP_ASV:
					m_PhaseControlFunction = controlPhase_Exp_ASV;
					FPneumatic_Control_Flow = CPNEUMATIC_FLOW_MAX;
					break;
				// This phase delivers a supported breath even though it is listed with the
				// expirations. It carries CFLAGS_INSPIING_1, so Interval holds back user mode
				// changes until it ends.
				case IDPHASE_EXP_PSUPPORT:
					m_PhaseControlFunction = controlPhase_Exp_Psupport;
					FControl_Flags |= CFLAGS_INSPIING_1 | CFLAGS_INSPIRATION;
					FPneumatic_Control_Flow = CPNEUMATIC_FLOW_MAX;
					break;
				case IDPHASE_EXP_APRV:
					m_PhaseControlFunction = controlPhase_Exp_APRV;
					FPneumatic_Control_Flow = CPNEUMATIC_FLOW_MAX;
					break;
				case IDPHASE_EXP_PVTOOL_PSTART:
					m_PhaseControlFunction = controlPhase_Exp_PVTool;
					FPneumatic_Control_Flow = CCONTROL_FLOW_CMVEXPMAX;
					FControl_Flags |= CFLAGS_PPREPARING;
					// Pre-maneuver expiration lasts ten times the measured expiratory time
					// constant, clamped to 6000–15000 ms, or 10000 ms if none is measured. Time
					// already spent in a normal expiration is subtracted, down to 2000 ms: 800
					// gives 8000, minus 1500 elapsed gives 6500. FTimer_Phase must still hold the
					// old phase time here.
					FControl_Time_PVExp = (int)(m_VentilatorParameters.getMeasured_RCExp() * 10);
					if (FControl_Time_PVExp <= 0)
						FControl_Time_PVExp = 10000;
					else
						FControl_Time_PVExp = Math.Max(6000, Math.Min(15000, FControl_Time_PVExp));
					if (FControl_Enum_Phase == IDPHASE_EXP_SPONT || FControl_Enum_Phase == IDPHASE_EXP_CMV || FControl_Enum_Phase == IDPHASE_EXP_ASV || FControl_Enum_Phase == IDPHASE_EXP_APRV)
						FControl_Time_PVExp = Math.Max(2000, FControl_Time_PVExp - FTimer_Phase);
					break;
				case IDPHASE_EXP_PVTOOL_PFALL:
					m_PhaseControlFunction = controlPhase_Exp_PVTool;
					FPneumatic_Control_Flow = CCONTROL_FLOW_CMVEXPMAX;
					FControl_Flags |= CFLAGS_PVTOOL;
					break;
				// During a hold both flow and pressure targets are zero. The flag raised depends
				// on whether the internal mode is the expiratory or the inspiratory hold.
				case IDPHASE_HOLD:
					m_PhaseControlFunction = controlPhase_Hold;
					FPneumatic_Control_Flow = 0;
					FPneumatic_Control_Pressure = 0;
					if (FControl_Enum_InternalMode == IDMODE_EXPHOLD)
						FControl_Flags |= CFLAGS_EXPHOLDING | CFLAGS_MANEUVER;
					else
						FControl_Flags |= CFLAGS_INSPHOLDING | CFLAGS_MANEUVER;
					break;
				// Used when an expiratory hold ends into a support mode, so the first breath after
				// it is a supported one.
				case IDPHASE_INSP_PSUPPORT_MAN:
					m_PhaseControlFunction = controlPhase_Exp_Psupport;
					FControl_Flags |= CFLAGS_INSPIING_1;
					FPneumatic_Control_Flow = CPNEUMATIC_FLOW_MAX;
					break;
			}

			// The timer and phase must be updated before the handler runs, because handlers check
			// FTimer_Phase and FControl_Enum_Phase.
			FTimer_Phase = 0;
			FControl_Enum_Phase = phase;
			m_PhaseControlFunction();
		}

		/// <summary>
		/// Maps the mode's inspiration or expiration pattern to a phase. A pattern of NONE or
		/// STANDBY, or an unknown value, leads to the standby phase.
		/// </summary>
		private void controlPatternChange(bool mandatoryInspiration)
		{
			int idPhase = IDPHASE_STANDBY;
			if (mandatoryInspiration)
			{
				switch (FControl_Enum_PatternInsp)
				{
					case IDPATTERN_INSP_NONE:
						break;
					case IDPATTERN_INSP_VC:
						idPhase = IDPHASE_INSP_VC;
						break;
					case IDPATTERN_INSP_PCONTROL:
						idPhase = IDPHASE_INSP_PCONTROL;
						break;
					case IDPATTERN_INSP_PCONTROLSUPP:
						idPhase = IDPHASE_INSP_PCONTROLSUPP;
						break;
					case IDPATTERN_INSP_PVTOOL:
						idPhase = IDPHASE_INSP_PVTOOL;
						break;
					case IDPATTERN_INSP_PSUPPORT:
						idPhase = IDPHASE_INSP_PSUPPORT_MAN;
						break;
					default:
						break;
				}
			}
			else
			{
				switch (FControl_Enum_PatternExp)
				{
					case IDPATTERN_EXP_STANDBY:
						break;
					case IDPATTERN_EXP_CMV:
						idPhase = IDPHASE_EXP_CMV;
						break;
					case IDPATTERN_EXP_SPONT:
						idPhase = IDPHASE_EXP_SPONT;
						break;
					case IDPATTERN_EXP_ASV:
						idPhase = IDPHASE_EXP_ASV;
						break;
					case IDPATTERN_EXP_APRV:
						idPhase = IDPHASE_EXP_APRV;
						break;
					// After the PV ramp the pressure falls back, and from any other phase the
					// maneuver first runs its preparatory expiration.
					case IDPATTERN_EXP_PVTOOL:
						if (FControl_Enum_Phase == IDPHASE_INSP_PVTOOL)
							idPhase = IDPHASE_EXP_PVTOOL_PFALL;
						else
							idPhase = IDPHASE_EXP_PVTOOL_PSTART;
						break;
					case IDPATTERN_EXP_HOLD:
						idPhase = IDPHASE_HOLD;
						break;
					default:
						break;
				}
			}
			controlPhaseChange(idPhase);
		}

		/// <summary>
		/// Makes mode the active internal mode. It clears the pending change, reloads settings,
		/// wakes or sleeps the adaptive controllers, chooses the patterns and enters the first
		/// phase.
		/// </summary>
		private void controlModeChange(int mode)
		{
			int patternExp = IDPATTERN_EXP_STANDBY;
			int patternInsp = IDPATTERN_INSP_NONE;
			// Volume breath and trigger window are cleared before the mode-specific case sets
			// them, so no mode inherits them.
			FControl_Flags &= ~CFLAGS_CBREATH1;
			FControl_Time_TriggerInsp = 0;
			int currentMode = FControl_Enum_InternalMode;
			FControl_Enum_InternalMode = mode;
			FControl_Enum_InternalNextMode = mode;
			FControl_Enum_ChangeMode = InternalModeChange.none;
			FControl_Enum_Patient = m_Settings.getInt(ModeControlID.PATIENTMODE);

			// After the PV tool the cycle timer restarts at 0. The 1000 ms cycle remains only for
			// modes whose settings reload does not set one, such as ASV and SASV.
			if (currentMode == IDMODE_PVTOOL)
			{
				FControl_Time_CycleMan = 1000;
				FTimer_CycleMan = 0;
			}

			// The reload must precede the switch, because the PV tool case overwrites the PEEP it
			// sets.
			_ReloadControlSettings();

			if (FControl_Enum_InternalMode != IDENT_APVCMV && FControl_Enum_InternalMode != IDENT_APVSIMV)
				m_APVController.sleep();
			if (FControl_Enum_InternalMode != IDENT_ASV && FControl_Enum_InternalMode != IDENT_SASV)
				m_IASVController.sleep();

			switch (FControl_Enum_InternalMode)
			{
				case IDENT_CMV:
					// A window as large as MS_NOCYCLE turns every patient effort in the controlled
					// expiration into a synchronized mandatory breath.
					FControl_Time_TriggerInsp = MS_NOCYCLE;
					FControl_Flags |= CFLAGS_CBREATH1;
					patternExp = IDPATTERN_EXP_CMV;
					patternInsp = IDPATTERN_INSP_VC;
					break;
				case IDENT_PCMV:
					FControl_Time_TriggerInsp = MS_NOCYCLE;
					patternExp = IDPATTERN_EXP_CMV;
					patternInsp = IDPATTERN_INSP_PCONTROL;
					break;
				case IDENT_SIMV:
					FControl_Time_TriggerInsp = MS_TRIGGERWINDOW;
					FControl_Flags |= CFLAGS_CBREATH1;
					patternExp = IDPATTERN_EXP_SPONT;
					patternInsp = IDPATTERN_INSP_VC;
					break;
				case IDENT_PSIMV:
					patternExp = IDPATTERN_EXP_SPONT;
					patternInsp = IDPATTERN_INSP_PCONTROL;
					break;
				case IDENT_SPONT:
					patternExp = IDPATTERN_EXP_SPONT;
					patternInsp = IDPATTERN_INSP_PSUPPORT;
					break;
				case IDENT_APVCMV:
					FControl_Time_TriggerInsp = MS_NOCYCLE;
					patternExp = IDPATTERN_EXP_CMV;
					patternInsp = IDPATTERN_INSP_PCONTROL;
					m_APVController.start();
					break;
				case IDENT_APVSIMV:
					FControl_Time_TriggerInsp = MS_TRIGGERWINDOW;
					patternExp = IDPATTERN_EXP_SPONT;
					patternInsp = IDPATTERN_INSP_PCONTROL;
					m_APVController.start();
					break;
				case IDENT_ASV:
					patternExp = IDPATTERN_EXP_ASV;
					patternInsp = IDPATTERN_INSP_PCONTROL;
					m_IASVController.start();
					break;
				case IDENT_SASV:
					patternExp = IDPATTERN_EXP_ASV;
					patternInsp = IDPATTERN_INSP_PCONTROL;
					m_IASVController.start();
					break;
				case IDENT_BIPHASIC:
					FControl_Time_TriggerInsp = MS_TRIGGERWINDOW;
					patternExp = IDPATTERN_EXP_SPONT;
					patternInsp = IDPATTERN_INSP_PCONTROLSUPP;
					break;
				case IDENT_APRV:
					patternExp = IDPATTERN_EXP_APRV;
					patternInsp = IDPATTERN_INSP_PCONTROL;
					break;
				case IDENT_NIV:
					patternExp = IDPATTERN_EXP_SPONT;
					patternInsp = IDPATTERN_INSP_PSUPPORT;
					break;
				case IDENT_NIVST:
					patternExp = IDPATTERN_EXP_SPONT;
					patternInsp = IDPATTERN_INSP_PCONTROL;
					break;
				case IDENT_PSPONT:
					patternExp = IDPATTERN_EXP_SPONT;
					patternInsp = IDPATTERN_INSP_PCONTROL;
					break;
				case IDENT_STANDBY:
					patternExp = IDPATTERN_EXP_STANDBY;
					patternInsp = IDPATTERN_INSP_NONE;
					break;
				case IDMODE_PVTOOL:
					FControl_Pressure_Exp = m_Settings.getFloat(ModeControlID.PVSTART_MBAR);
					FControl_Pressure_PVTop = m_Settings.getFloat(ModeControlID.PVTOP_MBAR);
					FControl_Pressure_PVPeep = m_Settings.getFloat(ModeControlID.PVEND_MBAR);
					FControl_PSlope_PVRamp = m_Settings.getFloat(ModeControlID.PVRAISE_MBARPERSEC);
					// The ramp rate is read per second, so Ti is the pause plus the ramp time. It
					// is then converted to per millisecond for the phase handlers. Start 5, top
					// 40, end 5, rate 2 and pause 1 give Ti 18500 ms, a 17500 ms fall and a 36000
					// ms cycle. A zero rate divides by zero.
					FControl_Time_Insp = Mathf.RoundToInt(1000.0f * (m_Settings.getFloat(ModeControlID.PVPAUSE_SEC) + (FControl_Pressure_PVTop - FControl_Pressure_Exp) / FControl_PSlope_PVRamp));
					FControl_PSlope_PVRamp /= 1000.0f;
					FControl_Time_PVFall = (int)Math.Round((double)((FControl_Pressure_PVTop - FControl_Pressure_PVPeep) / FControl_PSlope_PVRamp));
					FControl_Time_CycleMan = (int)Math.Round((double)(FControl_Time_Insp + (FControl_Pressure_PVTop - FControl_Pressure_PVPeep) / FControl_PSlope_PVRamp));
					patternExp = IDPATTERN_EXP_PVTOOL;
					patternInsp = IDPATTERN_INSP_PVTOOL;
					break;
				case IDMODE_INSPHOLD:
					patternInsp = IDPATTERN_INSP_NONE;
					patternExp = IDPATTERN_EXP_HOLD;
					break;
				case IDMODE_EXPHOLD:
					patternInsp = IDPATTERN_INSP_NONE;
					patternExp = IDPATTERN_EXP_HOLD;
					break;
			}

			FControl_Enum_PatternInsp = patternInsp;
			FControl_Enum_PatternExp = patternExp;
			// Only an expiratory hold ending into a pressure-support inspiration pattern starts
			// with an inspiration. All other changes start in the mode's expiration phase.
			controlPatternChange(currentMode == IDMODE_EXPHOLD && FControl_Enum_PatternInsp == IDPATTERN_INSP_PSUPPORT);
		}

		/// <summary>
		/// Ends the current inspiration. It raises the matching INSPIING_2 event, demotes the
		/// pressure-limit state and then either enters expiration or, depending on the pending
		/// change, switches mode. mandatory is false only when a supported breath ends on flow.
		/// </summary>
		private void controlEndOfInspiration(bool mandatory)
		{
			if ((FControl_Flags & CFLAGS_INSPIING_1) != 0)
				FControl_Flags |= CFLAGS_INSPIING_2;
			if ((FControl_Flags & CFLAGS_INSPIING_1_SPONT) != 0)
				FControl_Flags |= CFLAGS_INSPIING_2_SPONT;
			EventSystemExtension.TriggerEndInspiration();

			// Limit state 2 becomes 1 and 1 becomes 0.
			setPLimitState(FControl_Flag_PressureLtd > 1 ? 1 : 0);
			switch (FControl_Enum_ChangeMode)
			{
				case InternalModeChange.none:
					controlPatternChange(false);
					break;
				// User and apnea-reset changes only take over at a mandatory end. After a
				// flow-terminated supported breath, expiration starts first and Interval performs
				// the change on the next tick.
				case InternalModeChange.user:
					if (mandatory)
						controlModeChange(FControl_Enum_InternalNextMode);
					else
						controlPatternChange(false);
					break;
				case InternalModeChange.apneaReset:
					if (mandatory)
						controlModeChange(FControl_Enum_InternalNextMode);
					else
						controlPatternChange(false);
					break;
				// The inspiratory hold takes over at any end of inspiration, so the hold follows
				// the breath directly.
				case InternalModeChange.nextEOI:
					controlModeChange(FControl_Enum_InternalNextMode);
					break;
				// An expiratory hold waits for the end of expiration.
				case InternalModeChange.nextEOE:
					controlPatternChange(false);
					break;
			}
		}

		/// <summary>
		/// Adds flow × |flow| × FControl_Factor_ATC to pressure and clamps the result to 0..PLimit.
		/// With the factor at 0 only the clamp applies, and flow 500 with factor 1e-5 would add
		/// 2.5.
		/// </summary>
		private float controlATC(float PLimit, float pressure)
		{
			return Math.Max(0, Math.Min(PLimit, pressure + FMonitor_Flow_Airway * Math.Abs(FMonitor_Flow_Airway) * FControl_Factor_ATC));
		}

		private void controlPhase_Standby()
		{
		}

		/// <summary>
		/// Each volume-controlled handler ends inspiration at Ti, gives no flow between flow time
		/// and Ti (the plateau), and otherwise follows its shape. This one rises and falls as a
		/// half sine peaking at mid flow time.
		/// </summary>
		private void controlPhase_Insp_VCSin()
		{
			if (FTimer_InspMan >= FControl_Time_Insp)
				controlEndOfInspiration(true);
			else if (FTimer_InspMan > FControl_Time_Flow)
				FPneumatic_Control_Flow = 0;
			else
				FPneumatic_Control_Flow = Math.Max(0, (float)(FControl_Flow_Peak * Math.Sin(Math.PI * FTimer_InspMan / FControl_Time_Flow)));
		}

		private void controlPhase_Insp_VCRect()
		{
			if (FTimer_InspMan >= FControl_Time_Insp)
				controlEndOfInspiration(true);
			else if (FTimer_InspMan > FControl_Time_Flow)
				FPneumatic_Control_Flow = 0;
			else
				FPneumatic_Control_Flow = Math.Max(0, FControl_Flow_Peak);
		}

		/// <summary>
		/// Falls linearly from the peak to half of it at the end of flow time.
		/// </summary>
		private void controlPhase_Insp_VCDec50()
		{
			if (FTimer_InspMan >= FControl_Time_Insp)
				controlEndOfInspiration(true);
			else if (FTimer_InspMan > FControl_Time_Flow)
				FPneumatic_Control_Flow = 0;
			else
				FPneumatic_Control_Flow = Math.Max(0, FControl_Flow_Peak * (1.0f - FTimer_InspMan / (2.0f * FControl_Time_Flow)));
		}

		/// <summary>
		/// Falls linearly from the peak to zero at the end of flow time.
		/// </summary>
		private void controlPhase_Insp_VCDec100()
		{
			if (FTimer_InspMan >= FControl_Time_Insp)
				controlEndOfInspiration(true);
			else if (FTimer_InspMan > FControl_Time_Flow)
				FPneumatic_Control_Flow = 0;
			else
				FPneumatic_Control_Flow = Math.Max(0, FControl_Flow_Peak * (1.0f - ((float)FTimer_InspMan / (float)FControl_Time_Flow)));
		}

		/// <summary>
		/// Pressure-controlled inspiration ramps from PEEP to Pinsp over FControl_Time_Ramp ms:
		/// PEEP 5, Pinsp 20 and ramp 100 give 11 at 40 ms and 20 from 100 ms on.
		/// </summary>
		private void controlPhase_Insp_Pcontrol()
		{
			if (FTimer_InspMan >= FControl_Time_Insp)
				controlEndOfInspiration(true);
			else
			{
				FPneumatic_Control_Pressure = controlATC(FControl_Pressure_Max, Math.Min(FControl_Pressure_Insp, FControl_Pressure_Exp + FTimer_Phase * (FControl_Pressure_Insp - FControl_Pressure_Exp) / FControl_Time_Ramp));
				// Above the limit the target is clamped and limit state 2 is raised, which
				// CFLAGS_PLIMIT then reports.
				if (FPneumatic_Control_Pressure > FControl_Pressure_Limit)
				{
					FPneumatic_Control_Pressure = FControl_Pressure_Limit;
					setPLimitState(2);
				}
			}
		}

		/// <summary>
		/// The high level of the biphasic pattern: the same ramp as controlPhase_Insp_Pcontrol, but
		/// a patient effort switches to a supported breath on top of the high level.
		/// </summary>
		private void controlPhase_Insp_PcontrolSupp()
		{
			if (FTimer_InspMan >= FControl_Time_Insp)
				controlEndOfInspiration(true);
			else if (checkPatientTrigger())
				controlBeginOfInspiration(TriggerType.PATIENT_SUPPORT_HIGH);
			else
			{
				FPneumatic_Control_Pressure = controlATC(FControl_Pressure_Max, Math.Min(FControl_Pressure_Insp, FControl_Pressure_Exp + FTimer_Phase * (FControl_Pressure_Insp - FControl_Pressure_Exp) / FControl_Time_Ramp));
				if (FPneumatic_Control_Pressure > FControl_Pressure_Limit)
				{
					FPneumatic_Control_Pressure = FControl_Pressure_Limit;
					setPLimitState(2);
				}
			}
		}

		/// <summary>
		/// Supported breath on the high level, ramping from Pinsp to FControl_Pressure_SupportHigh.
		/// The high phase still ends at Ti, since FTimer_InspMan keeps running.
		/// </summary>
		private void controlPhase_Insp_PSupport()
		{
			if (FTimer_InspMan >= FControl_Time_Insp)
				controlEndOfInspiration(true);
			else if (FTimer_Phase > MS_INSP_MIN && FMonitor_Flow_Airway < FControl_Fraction_ETS * FMonitor_Flow_PeakInsp)
			{
				// The time left in the high phase is Ti minus the cycle timer. If less than
				// FControl_Time_TriggerExp remains, the high phase ends now: Thigh 2000 gives a
				// 500 ms window, so a breath ending at 1700 ms ends it.
				bool lastBreath = (FControl_Time_Insp - FTimer_CycleMan < FControl_Time_TriggerExp);
				if (lastBreath)
					controlEndOfInspiration(true);
				else
				{
					setPLimitState(FControl_Flag_PressureLtd > 1 ? 1 : 0);
					// Otherwise the handler returns to the mode's mandatory inspiration phase,
					// after demoting the limit state as an end of inspiration would.
					controlPatternChange(true);
				}
			}
			else
				FPneumatic_Control_Pressure = controlATC(FControl_Pressure_Max, Math.Min(FControl_Pressure_SupportHigh, FControl_Pressure_Insp + FTimer_Phase * (FControl_Pressure_SupportHigh - FControl_Pressure_Insp) / FControl_Time_Ramp));
		}

		/// <summary>
		/// Raises the pressure linearly from the start pressure at the per-millisecond rate. Once
		/// the top is reached it sets PPREPARING and PVTOOL and holds the top until Ti.
		/// </summary>
		private void controlPhase_Insp_PVTool()
		{
			if (FTimer_InspMan >= FControl_Time_Insp)
				controlEndOfInspiration(true);
			else if ((FControl_Flags & (CFLAGS_PPREPARING | CFLAGS_PVTOOL)) == (CFLAGS_PPREPARING | CFLAGS_PVTOOL))
				FPneumatic_Control_Pressure = FControl_Pressure_PVTop;
			else
			{
				FPneumatic_Control_Pressure = FControl_Pressure_Exp + FControl_PSlope_PVRamp * FTimer_Phase;
				if (FPneumatic_Control_Pressure > FControl_Pressure_PVTop)
				{
					FPneumatic_Control_Pressure = FControl_Pressure_PVTop;
					FControl_Flags |= CFLAGS_PPREPARING | CFLAGS_PVTOOL;
				}
			}
		}

		/// <summary>
		/// Time triggers start the next mandatory breath, and patient efforts trigger a
		/// synchronized mandatory breath.
		/// </summary>
		private void controlPhase_Exp_CMV()
		{
			if (FTimer_CycleMan >= FControl_Time_CycleMan)
				controlEndOfExpiration(TriggerType.TIME);
			else if (checkPatientTrigger())
				controlEndOfExpiration(TriggerType.PATIENT_CYCLE);
			else
				FPneumatic_Control_Pressure = controlATC(FControl_Pressure_Max, FControl_Pressure_Exp);
		}

		/// <summary>
		/// Runs a supported breath ramping from PEEP to the support level, clamped to the limit
		/// like controlPhase_Insp_Pcontrol.
		/// </summary>
		private void controlPhase_Exp_Psupport()
		{
			// The breath ends once flow falls below FControl_Fraction_ETS of its peak after
			// MS_INSP_MIN: ETS 0.25 and peak 800 ml/s end it below 200 ml/s. It ends as
			// non-mandatory.
			if (FTimer_Phase > MS_INSP_MIN && FMonitor_Flow_Airway < FControl_Fraction_ETS * FMonitor_Flow_PeakInsp)
				controlEndOfInspiration(false);
			else
			{
				FPneumatic_Control_Pressure = controlATC(FControl_Pressure_Max, Math.Min(FControl_Pressure_Support, FControl_Pressure_Exp + FTimer_Phase * (FControl_Pressure_Support - FControl_Pressure_Exp) / FControl_Time_Ramp));
				if (FPneumatic_Control_Pressure > FControl_Pressure_Limit)
				{
					FPneumatic_Control_Pressure = FControl_Pressure_Limit;
					setPLimitState(2);
				}
			}
		}

		private void controlPhase_Exp_Spont()
		{
			var trigger = TriggerType.VOID;

			if (FControl_Time_CycleMan > 0)
			{
				// Efforts before the trigger window are supported, and efforts inside it become
				// synchronized mandatory breaths. With a 4000 ms cycle and a 3000 ms window, the
				// boundary is 1000 ms. With no window, every effort before the time trigger is
				// supported.
				if (FTimer_CycleMan >= FControl_Time_CycleMan)
					trigger = TriggerType.TIME;
				else if (checkPatientTrigger())
					trigger = (FTimer_CycleMan < FControl_Time_CycleMan - FControl_Time_TriggerInsp) ? TriggerType.PATIENT_SUPPORT : TriggerType.PATIENT_CYCLE;
			}
			else if (checkPatientTrigger())
				trigger = TriggerType.PATIENT_SUPPORT;

			if (trigger != TriggerType.VOID)
				controlEndOfExpiration(trigger);
			else
			{
				// While no breath starts, the patient's spontaneous period is refreshed every
				// FControl_Time_PollSpnRate ms, if that is set.
				if (FControl_Time_PollSpnRate > 0 && FTimer_PollSpnRate >= FControl_Time_PollSpnRate)
				{
					FControl_Time_CycleSpn = m_PatientModel.pollSpontaneousRate();
					FTimer_PollSpnRate = 0;
				}
				FPneumatic_Control_Pressure = controlATC(FControl_Pressure_Max, FControl_Pressure_Exp);
			}
		}

		/// <summary>
		/// Pressure-release expiration holds Plow until the cycle ends and ignores patient efforts.
		/// </summary>
		private void controlPhase_Exp_APRV()
		{
			if (FTimer_CycleMan >= FControl_Time_CycleMan)
				controlEndOfExpiration(TriggerType.TIME);
			else
				FPneumatic_Control_Pressure = controlATC(FControl_Pressure_Max, FControl_Pressure_Exp);
		}

		/// <summary>
		/// Patient efforts in ASV expiration start supported breaths, and ASV recalculates its
		/// targets on each one.
		/// </summary>
		private void controlPhase_Exp_ASV()
		{
			if (FTimer_CycleMan >= FControl_Time_CycleMan)
				controlEndOfExpiration(TriggerType.TIME);
			else if (checkPatientTrigger())
				controlEndOfExpiration(TriggerType.PATIENT_SUPPORT);
			else
				FPneumatic_Control_Pressure = controlATC(FControl_Pressure_Max, FControl_Pressure_Exp);
		}

		/// <summary>
		/// The pre-maneuver expiration holds the start pressure, then begins the PV ramp with a
		/// time trigger. The fall phase lowers pressure from the top toward the end pressure and
		/// returns directly to the user ventilation mode after the fall time.
		/// </summary>
		private void controlPhase_Exp_PVTool()
		{
			if (FControl_Enum_Phase == IDPHASE_EXP_PVTOOL_PSTART)
			{
				if (FTimer_Phase >= FControl_Time_PVExp)
					controlBeginOfInspiration(TriggerType.TIME);
				else
					FPneumatic_Control_Pressure = controlATC(FControl_Pressure_Max, FControl_Pressure_Exp);
			}
			else if (FTimer_Phase >= FControl_Time_PVFall)
				controlModeChange((int)FControl_Enum_VentilationMode);
			else
				FPneumatic_Control_Pressure = Math.Max(FControl_Pressure_PVPeep, FControl_Pressure_PVTop - FControl_PSlope_PVRamp * FTimer_Phase);
		}

		/// <summary>
		/// After 10000 ms the hold ends, raising CFLAGS_PHOLD for one tick, and the user
		/// ventilation mode is restored directly.
		/// </summary>
		private void controlPhase_Hold()
		{
			if (FTimer_Phase >= 10000)
			{
				FControl_Flags |= CFLAGS_PHOLD;
				controlModeChange((int)FControl_Enum_VentilationMode);
			}
		}

		/// <summary>
		/// Context of a pending mode change. none means nothing is pending. user and apneaReset
		/// switch when no mandatory inspiration runs. nextEOI switches at the end of inspiration,
		/// and nextEOE at the end of expiration.
		/// </summary>
		private enum InternalModeChange
		{
			none,
			user,
			apneaReset,
			nextEOI,
			nextEOE,
		}
	}
}
