/*
 * Holds every ventilator setting as one array of controls indexed by ModeControlID, and lets the
 * user preview a ventilation mode before committing it. Controls below _STARTUP_COUNT carry
 * patient data and are wired to onStartupControlChanged. The rest are mode settings wired to
 * onModeControlChanged, which reloads the dynamic limits of dependent controls, recomputes the
 * derived info values and, outside standby, tells the backend to reload. A preview runs
 * BeginPreset, carries values over from the running mode, then runs FinalizePreset; committing
 * runs ActivateMode and, outside standby, starts the mode on the backend. The nested Cp classes
 * derive each control's dynamic range from sibling values, and the standby flag gates alarms,
 * backend start and the safety checks.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using UnityEngine;

public class ParameterLogic : VentBackend.IVentilatorSettings, VentBackend.IPatientModelAutoset
{
	protected static readonly VentBackend.ModeControlID[] STARTUPVALUES_EVENTLOG = new VentBackend.ModeControlID[]
	{
		VentBackend.ModeControlID.GENDER,
		VentBackend.ModeControlID._FIRST,
		VentBackend.ModeControlID.IBW,
		VentBackend.ModeControlID.ACTIVEMODE
	};

	/// <summary>
	/// Controls whose active value feeds the highest-target-pressure figure in
	/// checkPressureLimited; when one of them gets a new active value outside standby,
	/// onModeControlChanged re-runs that check. PRESSURE_HIGH_MBAR is listed because the check
	/// compares against it minus 10.
	/// </summary>
	private static VentBackend.ModeControlID[] MCID_AFFECTS_PLIMIT =
	{
		VentBackend.ModeControlID.PCONTROL_MBAR,
		VentBackend.ModeControlID.BACKUP_PCONTROL_MBAR,
		VentBackend.ModeControlID.PEEP_MBAR,
		VentBackend.ModeControlID.PHIGH_APRV_MBAR,
		VentBackend.ModeControlID.PHIGH_DUOPAP_MBAR,
		VentBackend.ModeControlID.PINSP_MBAR,
		VentBackend.ModeControlID.PLOW_APRV_MBAR,
		VentBackend.ModeControlID.PSUPPORT_MBAR,
		VentBackend.ModeControlID.PRESSURE_HIGH_MBAR
	};

	/// <summary>
	/// The five backup controls. When IBW changes while ventilating, onStartupControlChanged resets
	/// only these to their IBW defaults and reloads their limits, so the running mode's settings
	/// are kept. The constructor replaces each of these slots with a ControlledBackupParameter
	/// wrapping its primary control.
	/// </summary>
	private static VentBackend.ModeControlID[] BACKUP_CONTROLS =
	{
		VentBackend.ModeControlID.BACKUP_PCONTROL_MBAR,
		VentBackend.ModeControlID.BACKUP_RATE_BPM,
		VentBackend.ModeControlID.BACKUP_TI_SEC,
		VentBackend.ModeControlID.BACKUP_I_2_E,
		VentBackend.ModeControlID.BACKUP_VT_ML
	};

	/// <summary>
	/// Peak flow bounds used by the volume-mode limit formulas: VE / QPEAK_MAX gives the shortest
	/// flow time and VE / QPEAK_MIN the longest. QPEAK_MIN equals 100/6, the factor applied to
	/// PEAK_FLOW elsewhere, so a PEAK_FLOW of 1 maps to exactly QPEAK_MIN.
	/// </summary>
	protected static float QPEAK_MAX = 3250.0f;
	protected static float QPEAK_MIN = 16.666666f;

	/// <summary>
	/// Length of m_Controls and the bound of every loop over control IDs; each ModeControlID, and
	/// each StartupControlID cast to int, must be below it.
	/// </summary>
	private const int CONTROL_COUNT = 77;
	/// <summary>
	/// Number of info slots. updateInfoParams writes slots 1 to 8, updateInfoParam_PVManeuverTime
	/// writes slot 9, and onStartupControlChanged writes the IBW slot.
	/// </summary>
	private const int INFO_PARAM_COUNT = 10;
	/// <summary>
	/// Sentinel left in an info slot when the current mode does not define that value; in ASV, for
	/// example, rate, TI, TE, pause, TLow and I:E all keep it.
	/// </summary>
	private const float INFO_INVALID = -1e+06f;

	/// <summary>
	/// One slot per control ID, shared by reference with both VentilationMode views. Each control
	/// exposes separate active, current and edit values, so the running and the previewed mode live
	/// in the same objects.
	/// </summary>
	protected ControlledParameter[] m_Controls;
	/// <summary>
	/// View of the previewed mode. Its ModeID equals m_activeMode.ModeID when no preview is
	/// pending; updateInfoParams and the limit reloads read it, so derived values follow the
	/// preview.
	/// </summary>
	private VentilationMode m_presetMode;
	/// <summary>
	/// Read once from the backend in the constructor; through the ControlsMode overrides and the
	/// limit formulas it decides whether I:E, TI, or peak flow with TIP sets the timing.
	/// </summary>
	private VentBackend.VentConfigTimingPhilosophy m_timingPhilosophy;
	private InfoParameter[] m_InfoParams;
	protected VentBackend.VentModel m_ventilator;
	protected MonitorLogic m_monitor;
	protected VentilationMode m_activeMode;
	private VentBackend.IPatientModel m_patientModel;
	/// <summary>
	/// Last inverse-ratio state, so the INVERSE_RATIO alarm is set or cleared only when the state
	/// flips.
	/// </summary>
	private bool m_InverseRatioVentilation;
	private bool m_PressureLimited;
	/// <summary>
	/// Nesting depth of patient-model autoset updates; the refresh fires when the outermost
	/// endUpdate brings it back to zero.
	/// </summary>
	private int m_updateCounter;
	/// <summary>
	/// Starts true; OffStandby clears it and OnStandby sets it. While true, backend reloads, mode
	/// starts and device-event handling are skipped, and the inverse-ratio and pressure checks
	/// reset to false.
	/// </summary>
	protected bool m_standBy = true;

	public ParameterLogic (MonitorLogic monitor, VentBackend.VentModel ventilator, VentBackend.IPatientModel patientModel)
	{
		m_standBy = true;
		m_ventilator = ventilator;
		m_timingPhilosophy = ventilator.getTimingPhilosophy ();
		m_monitor = monitor;
		m_patientModel = patientModel;
		// The UnityID tables must be ready before the controls are registered below. The Vt key is
		// added only when missing, so a second construction does not add it twice.
		VentBackend.UnityID.Initialize ();
		if (!VentBackend.UnityID.ControlsHash.ContainsKey ("Vt")) {
			VentBackend.UnityID.ControlsHash.Add ("Vt", VentBackend.ModeControlID.VT_ML);
		}
		// Allocated before the two VentilationMode objects, because their constructors copy this
		// array reference.
		m_Controls = new ControlledParameter[CONTROL_COUNT];
		m_activeMode = new VentilationMode (this, false);
		m_presetMode = new VentilationMode (this, true);
		// _createControls is empty here, so the slots are only filled when a derived class
		// overrides it. Because it is virtual and called from this constructor, the override runs
		// before the derived class's constructor body.
		_createControls ();
		VentBackend.UnityID.Register (m_Controls);
		// The backup slots are replaced after Register, each wrapping the primary control already
		// in the array, so the primary controls must exist at this point.
		m_Controls [(int)VentBackend.ModeControlID.BACKUP_PCONTROL_MBAR] = new ControlledBackupParameter (VentBackend.ModeControlID.BACKUP_PCONTROL_MBAR, m_Controls [(int)VentBackend.ModeControlID.PCONTROL_MBAR]);
		m_Controls [(int)VentBackend.ModeControlID.BACKUP_RATE_BPM] = new ControlledBackupParameter (VentBackend.ModeControlID.BACKUP_RATE_BPM, m_Controls [(int)VentBackend.ModeControlID.RATE_BPM]);
		m_Controls [(int)VentBackend.ModeControlID.BACKUP_TI_SEC] = new ControlledBackupParameter (VentBackend.ModeControlID.BACKUP_TI_SEC, m_Controls [(int)VentBackend.ModeControlID.TI_SEC]);
		m_Controls [(int)VentBackend.ModeControlID.BACKUP_I_2_E] = new ControlledBackupParameter (VentBackend.ModeControlID.BACKUP_I_2_E, m_Controls [(int)VentBackend.ModeControlID.I_2_E]);
		m_Controls [(int)VentBackend.ModeControlID.BACKUP_VT_ML] = new ControlledBackupParameter (VentBackend.ModeControlID.BACKUP_VT_ML, m_Controls [(int)VentBackend.ModeControlID.VT_ML]);
		// Fixed start values: patient mode 0, ASV as the active mode, and the loudness control
		// hidden.
		m_Controls [(int)VentBackend.ModeControlID.PATIENTMODE].SetValue (0);
		m_Controls [(int)VentBackend.ModeControlID.ACTIVEMODE].SetValue ((int)VentBackend.VentModeID.ASV);
		m_Controls [(int)VentBackend.ModeControlID.LOUDNESS_CONTROL].SetHidden (true);
		// Hands this object to the patient model as its IPatientModelAutoset. No change handler of
		// this class is registered yet, so values set during this call reach neither
		// onStartupControlChanged nor onModeControlChanged.
		m_patientModel.initAutoset (this);

		// The mode is read back from ACTIVEMODE rather than assumed to be ASV, so a value set
		// during autoset wins. Both views start on it with no preview pending.
		VentBackend.VentModeID mode = (VentBackend.VentModeID)m_Controls [(int)VentBackend.ModeControlID.ACTIVEMODE].GetCurrentValueInt ();
		m_activeMode.ModeID = mode;
		m_presetMode.ModeID = mode;
		float ibw = m_Controls [(int)VentBackend.ModeControlID.IBW].GetValue ();
		// Three full passes over every control, startup controls included; each phase finishes for
		// all controls before the next one starts. SetVirtualVentilationMode runs the same first
		// two phases on mode controls only.
		for (VentBackend.ModeControlID id = VentBackend.ModeControlID._FIRST; (int)id < CONTROL_COUNT; id++) {
			m_Controls [(int)id].BeginPreset (m_timingPhilosophy, mode, ibw);
		}
		for (VentBackend.ModeControlID id = VentBackend.ModeControlID._FIRST; (int)id < CONTROL_COUNT; id++) {
			m_Controls [(int)id].FinalizePreset (m_timingPhilosophy, mode);
		}
		for (VentBackend.ModeControlID id = VentBackend.ModeControlID._FIRST; (int)id < CONTROL_COUNT; id++) {
			m_Controls [(int)id].ActivateMode ();
		}

		// Binds each monitored backend value to its upper and lower limit controls and their
		// alarms. _LIMITS_FIRST serves as the upper limit paired with MONVOL_LOW for
		// MDL_O_V_EXP_MIN.
		assignLimits (VentBackend.mdl_outNum_full_set.MDL_O_V_EXP_MIN, VentBackend.ModeControlID._LIMITS_FIRST, DeviceAlarmData.AlarmID.MINVOL_HIGH, VentBackend.ModeControlID.MONVOL_LOW, DeviceAlarmData.AlarmID.MINVOL_LOW);
		assignLimits (VentBackend.mdl_outNum_full_set.MDL_O_F_TOTAL, VentBackend.ModeControlID.RATE_HIGH, DeviceAlarmData.AlarmID.RATE_HIGH, VentBackend.ModeControlID.RATE_LOW, DeviceAlarmData.AlarmID.RATE_LOW);
		assignLimits (VentBackend.mdl_outNum_full_set.MDL_O_VT, VentBackend.ModeControlID.VT_HIGH, DeviceAlarmData.AlarmID.VT_HIGH, VentBackend.ModeControlID.VT_LOW, DeviceAlarmData.AlarmID.VT_LOW);
		assignLimits (VentBackend.mdl_outNum_full_set.MDL_O_ETCO2, VentBackend.ModeControlID.PETCO2_HIGH, DeviceAlarmData.AlarmID.PETCO2_HIGH, VentBackend.ModeControlID.PETCO2_LOW, DeviceAlarmData.AlarmID.PETCO2_LOW);
		assignLimits (VentBackend.mdl_outNum_full_set.MDL_O_PMAX, VentBackend.ModeControlID.PRESSURE_HIGH_MBAR, DeviceAlarmData.AlarmID.PAW_HIGH, VentBackend.ModeControlID.PRESSURE_LOW_MBAR, DeviceAlarmData.AlarmID.PAW_LOW);
		assignLimits (VentBackend.mdl_outNum_full_set.MDL_O_SPO2, VentBackend.ModeControlID.SPO2_HIGH_PC, DeviceAlarmData.AlarmID.SPO2_HIGH, VentBackend.ModeControlID.SPO2_LOW_PC, DeviceAlarmData.AlarmID.SPO2_LOW);
		assignLimits (VentBackend.mdl_outNum_full_set.MDL_O_PULSE_OUT, VentBackend.ModeControlID.PULSE_HIGH_BPM, DeviceAlarmData.AlarmID.PULSE_HIGH, VentBackend.ModeControlID.PULSE_LOW_BPM, DeviceAlarmData.AlarmID.PULSE_LOW);

		// The info slots exist only from here on. The PV maneuver time is computed by a separate
		// call because updateInfoParams leaves slot 9 alone.
		m_InfoParams = new InfoParameter[INFO_PARAM_COUNT];
		for (InfoParameterID id = InfoParameterID.IBW; (int)id < INFO_PARAM_COUNT; id++) {
			m_InfoParams [(int)id] = new InfoParameter (id);
		}
		updateInfoParams ();
		updateInfoParam_PVManeuverTime ();

		// _STARTUP_COUNT splits the handlers: lower IDs get onStartupControlChanged and all higher
		// IDs get onModeControlChanged.
		for (VentBackend.ModeControlID id = VentBackend.ModeControlID._FIRST; id < VentBackend.ModeControlID._STARTUP_COUNT; id++) {
			m_Controls [(int)id].registerEventHandler (new Parameter.ChangeHandler (onStartupControlChanged));
		}
		for (VentBackend.ModeControlID id = VentBackend.ModeControlID._STARTUP_COUNT; (int)id < CONTROL_COUNT; id++) {
			m_Controls [(int)id].registerEventHandler (new Parameter.ChangeHandler (onModeControlChanged));
		}
		// Device events drive the switch into and out of apnea backup ventilation (see
		// onDeviceEvent).
		m_monitor.registerDeviceEventsCallback (new MonitorLogic.DeviceEventCallback (onDeviceEvent));
		// The start IBW goes the way of an IBW change, so the IBW info value and the default
		// spontaneous rate are set from the start.
		onStartupControlChanged (m_Controls [(int)VentBackend.ModeControlID.IBW], ParameterEvents.VALUE);
	}

	/// <summary>
	/// StartupControlID values are cast straight to indices of the same array, so they must equal
	/// the matching ModeControlID values.
	/// </summary>
	public float getStartupValueFloat (VentBackend.StartupControlID pid)
	{
		return m_Controls [(int)pid].GetCurrentValueFloat ();
	}

	public int getStartupValueInt (VentBackend.StartupControlID pid)
	{
		return m_Controls [(int)pid].GetCurrentValueInt ();
	}

	public ControlledParameter GetStartupParam (VentBackend.StartupControlID id)
	{
		return m_Controls [(int)id];
	}

	/// <summary>
	/// An unknown unity_id lets the lookup exception through, while GetParam(string) catches
	/// KeyNotFoundException and returns null.
	/// </summary>
	public ControlledParameter GetStartupParam (string unity_id)
	{
		return m_Controls [(int)VentBackend.UnityID.ControlsHash [unity_id]];
	}

	public int GetGender ()
	{
		return m_Controls [(int)VentBackend.ModeControlID.GENDER].GetCurrentValueInt ();
	}

	/// <summary>
	/// The patient model and IBW follow only if the control raises a VALUE event carrying the USER
	/// flag, which onStartupControlChanged waits for.
	/// </summary>
	public void SetGender (int gender)
	{
		m_Controls [(int)VentBackend.ModeControlID.GENDER].ChangeValue (gender);
		EventSystemExtension.TriggerParamRefresh ();
	}

	/// <summary>
	/// Body height in centimetres is stored in the _FIRST control. The inch value lives in
	/// BODYHEIGHT_INCH, and the two are kept in step by onStartupControlChanged and
	/// setStartupParameters.
	/// </summary>
	public float getPatientHeightCM ()
	{
		return m_Controls [(int)VentBackend.ModeControlID._FIRST].GetCurrentValueFloat ();
	}

	public float getPatientHeightInch ()
	{
		return m_Controls [(int)VentBackend.ModeControlID.BODYHEIGHT_INCH].GetCurrentValueFloat ();
	}

	public IVentilationModeParameters VirtualVentilationMode {
		get { return m_presetMode; }
	}

	/// <summary>
	/// Starts or retargets a mode preview. Every mode control, from _STARTUP_COUNT upward, is
	/// prepared for the new mode. Values are then carried over from the active mode, and the preset
	/// is finalized in a finally block so that the controls never stay half-prepared if the
	/// transfer throws. Choosing the active mode again drops any pending preview.
	/// </summary>
	public void SetVirtualVentilationMode (VentBackend.VentModeID modeID)
	{
		if (modeID == m_activeMode.ModeID) {
			CancelVirtualVentilationMode ();
			return;
		}
		// IBW selects the default values the controls use for the new mode.
		float ibw = m_Controls [(int)VentBackend.ModeControlID.IBW].GetValue ();
		for (VentBackend.ModeControlID id = VentBackend.ModeControlID._STARTUP_COUNT; (int)id < CONTROL_COUNT; id++) {
			m_Controls [(int)id].BeginPreset (m_timingPhilosophy, modeID, ibw);
		}
		try {
			transitParameterValuesFromMode (m_activeMode.ModeID, modeID, ibw);
		} finally {
			// Set in the finally block so the preset view names the mode the controls were
			// prepared for, even if the transfer throws.
			m_presetMode.ModeID = modeID;
			for (VentBackend.ModeControlID id = VentBackend.ModeControlID._STARTUP_COUNT; (int)id < CONTROL_COUNT; id++) {
				m_Controls [(int)id].FinalizePreset (m_timingPhilosophy, modeID);
			}
		}
		// Recomputed after ModeID changes, because updateInfoParams reads m_presetMode.
		updateInfoParams ();
		EventSystemExtension.TriggerVirtualModeChange ();
		EventSystemExtension.TriggerParamRefresh ();
	}

	/// <summary>
	/// An unknown mode name makes the ModesHash lookup throw.
	/// </summary>
	public void SetVirtualVentilationMode (string modeName)
	{
		SetVirtualVentilationMode (VentBackend.UnityID.ModesHash [modeName]);
	}

	/// <summary>
	/// Acts only while a preview is pending. The mode is reset first, then the mode controls leave
	/// preset; startup controls are not part of a preview and are left alone.
	/// </summary>
	public void CancelVirtualVentilationMode ()
	{
		if (m_presetMode.ModeID != m_activeMode.ModeID) {
			m_presetMode.ModeID = m_activeMode.ModeID;
			for (VentBackend.ModeControlID id = VentBackend.ModeControlID._STARTUP_COUNT; (int)id < CONTROL_COUNT; id++) {
				m_Controls [(int)id].CancelPreset ();
			}
			EventSystemExtension.TriggerParamRefresh ();
		}
	}

	/// <summary>
	/// True when the control is part of the preview; an unknown id throws.
	/// </summary>
	public bool IsParamActiveInVirtualMode (string unity_id)
	{
		return ControlledParameterStateExtension.IsPreset (m_Controls [(int)VentBackend.UnityID.ControlsHash [unity_id]].State);
	}

	public ControlledParameter GetParam (VentBackend.ModeControlID cid)
	{
		return m_Controls [(int)cid];
	}

	/// <summary>
	/// Unknown ids are logged and give null instead of an exception.
	/// </summary>
	public ControlledParameter GetParam (string unityId)
	{
		try {
			return m_Controls [(int)VentBackend.UnityID.ControlsHash [unityId]];
		} catch (KeyNotFoundException) {
			Debug.LogError ("INVALID PARAMETER ID " + unityId);
			return null;
		}
	}

	/// <summary>
	/// Null both for an unknown id and for a control whose state is idle.
	/// </summary>
	public ControlledParameter getControlledParameter (string unityId)
	{
		ControlledParameter p = GetParam (unityId);
		if (p != null && ControlledParameterStateExtension.IsIdle (p.State)) {
			p = null;
		}
		return p;
	}

	/// <summary>
	/// The backend reads active values through this interface, not the edit or preset values.
	/// </summary>
	float VentBackend.IVentilatorSettings.getFloat (VentBackend.ModeControlID mcid)
	{
		return m_Controls [(int)mcid].GetActiveValueFloat ();
	}

	int VentBackend.IVentilatorSettings.getInt (VentBackend.ModeControlID mcid)
	{
		return m_Controls [(int)mcid].GetActiveValueInt ();
	}

	/// <summary>
	/// cp is assigned even when the result is false.
	/// </summary>
	private bool getActiveParameter (VentBackend.ModeControlID mcid, out ControlledParameter cp)
	{
		cp = m_Controls [(int)mcid];
		return ControlledParameterStateExtension.IsActive (cp.State);
	}

	/// <summary>
	/// Stored as 1 or 0; getApneaBackup is true only for exactly 1.
	/// </summary>
	public void setApneaBackup (bool enable)
	{
		m_Controls [(int)VentBackend.ModeControlID.APNEA_BACKUP].SetValue (enable ? 1 : 0);
	}

	public bool getApneaBackup ()
	{
		return m_Controls [(int)VentBackend.ModeControlID.APNEA_BACKUP].GetCurrentValueInt () == 1;
	}

	[Obsolete ("Boolean parameter virtual mode/active mode is without effect. Use getControlledParameter(string)")]
	public ControlledParameter getControlledParameter (bool preset, string unityId)
	{
		return getControlledParameter (unityId);
	}

	[Obsolete ("Boolean parameter virtual mode/active mode is without effect. Use setApneaBackup(bool)")]
	public void setApneaBackup (bool preset, bool enable)
	{
		setApneaBackup (enable);
	}

	[Obsolete ("Boolean parameter virtual mode/active mode is without effect. Use getApneaBackup()")]
	public bool getApneaBackup (bool preset)
	{
		return getApneaBackup ();
	}

	public InfoParameter GetInfo (InfoParameterID id)
	{
		return m_InfoParams [(int)id];
	}

	/// <summary>
	/// Time to deliver vol at the given flow, with the result scaled by the flow pattern. For vol
	/// 500 and flow 500, pattern 1 gives 1.333, pattern 2 gives 1.571, pattern 3 gives 2.0 and any
	/// other pattern gives 1.0. A flow of 0 gives an infinite float rather than an exception.
	/// </summary>
	private float calculateFlowTime (int flowPattern, float vol, float flow)
	{
		switch (flowPattern) {
		case 1:
			return 4.0f * vol / (3.0f * flow);
		case 2:
			return 3.1415927f * vol / (2.0f * flow);
		case 3:
			return 2.0f * vol / flow;
		default:
			return vol / flow;
		}
	}

	/// <summary>
	/// Total PV maneuver time from edit values: the pause, plus the rise from start to top and the
	/// fall from top to end, both at the ramp speed and each clamped at 0. Start 5, top 40, end 10,
	/// speed 5 and pause 2 give 2 + 7 + 6 = 15.
	/// </summary>
	private void updateInfoParam_PVManeuverTime ()
	{
		float pStart = m_Controls [(int)VentBackend.ModeControlID.PVSTART_MBAR].GetCurrentEditValueFloat ();
		float pTop = m_Controls [(int)VentBackend.ModeControlID.PVTOP_MBAR].GetCurrentEditValueFloat ();
		float pEnd = m_Controls [(int)VentBackend.ModeControlID.PVEND_MBAR].GetCurrentEditValueFloat ();
		float rampSpeed = m_Controls [(int)VentBackend.ModeControlID.PVRAISE_MBARPERSEC].GetCurrentEditValueFloat ();
		float time = m_Controls [(int)VentBackend.ModeControlID.PVPAUSE_SEC].GetCurrentEditValueFloat ();
		time += Mathf.Max (0.0f, (pTop - pStart) / rampSpeed);
		time += Mathf.Max (0.0f, (pTop - pEnd) / rampSpeed);
		m_InfoParams [9].SetValue (time);
	}

	/// <summary>
	/// Derives the displayed minute volume, VT per kg, rate, TI, TE, pause, TLow and I:E for the
	/// previewed mode from edit values, so they follow a control while it is edited. Every value
	/// starts as INFO_INVALID, and only the ones the mode defines are replaced.
	/// </summary>
	private void updateInfoParams ()
	{
		VentBackend.VentModeID mode = m_presetMode.ModeID;
		float ibw = m_Controls [(int)VentBackend.ModeControlID.IBW].GetValue ();
		float minVol = INFO_INVALID;
		float vtPerKg = INFO_INVALID;
		float rate = INFO_INVALID;
		float ti = INFO_INVALID;
		float te = INFO_INVALID;
		float pauseTime = INFO_INVALID;
		float tLow = INFO_INVALID;
		float i2e = INFO_INVALID;
		float vt, cycleTime, plateau;

		switch (mode) {
		case VentBackend.VentModeID.CMV:
		case VentBackend.VentModeID.SIMV:
			// Worked example: VT 500 and rate 15 give a 4 s cycle and a minute volume of 7.5. With
			// I2E_PAUSE and an I:E control of -1, fractional I:E is 0.5, TI = 4 × (1 - 1/1.5) =
			// 1.333 and TE = 2.667.
			vt = m_Controls [(int)VentBackend.ModeControlID.VT_ML].GetCurrentEditValueFloat ();
			vtPerKg = vt / ibw;
			rate = m_Controls [(int)VentBackend.ModeControlID.RATE_BPM].GetCurrentEditValueFloat ();
			cycleTime = 60.0f / rate;
			minVol = vt * rate / 1000.0f;
			switch (m_timingPhilosophy) {
			case VentBackend.VentConfigTimingPhilosophy.I2E_PAUSE:
				i2e = CpI_2_E.Control2Fractional (m_Controls [(int)VentBackend.ModeControlID.I_2_E].GetCurrentEditValueFloat ());
				plateau = m_Controls [(int)VentBackend.ModeControlID.PLATEAU_PC].GetCurrentEditValueFloat () / 100.0f;
				ti = cycleTime * (1.0f - 1.0f / (1.0f + i2e));
				te = cycleTime - ti;
				// Pause time is the plateau share of the whole cycle, not of TI.
				pauseTime = cycleTime * plateau;
				break;
			case VentBackend.VentConfigTimingPhilosophy.PEAKFLOW_TIP:
				pauseTime = m_Controls [(int)VentBackend.ModeControlID.TIP_SEC].GetCurrentEditValueFloat ();
				// PEAK_FLOW is scaled by 100/6 before use. TI is the flow time plus the TIP pause,
				// and TE is whatever remains of the cycle.
				float peakFlow = m_Controls [(int)VentBackend.ModeControlID.PEAK_FLOW].GetCurrentEditValueFloat () * 100.0f / 6.0f;
				int flowPattern = m_Controls [(int)VentBackend.ModeControlID.FLOWPATTERN_ENUM].GetCurrentEditValueInt ();
				ti = calculateFlowTime (flowPattern, vt, peakFlow) + pauseTime;
				te = cycleTime - ti;
				// I:E here is the plain ratio TI/TE, the same form Control2Fractional yields in
				// the I2E_PAUSE branch: 1.333 / 2.667 = 0.5.
				i2e = ti / te;
				break;
			default:
				ti = m_Controls [(int)VentBackend.ModeControlID.TI_SEC].GetCurrentEditValueFloat ();
				plateau = m_Controls [(int)VentBackend.ModeControlID.PLATEAU_PC].GetCurrentEditValueFloat () / 100.0f;
				pauseTime = cycleTime * plateau;
				te = cycleTime - ti;
				i2e = ti / te;
				break;
			}
			break;
		case VentBackend.VentModeID.PCMV:
			rate = m_Controls [(int)VentBackend.ModeControlID.RATE_BPM].GetCurrentEditValueFloat ();
			cycleTime = 60.0f / rate;
			if (m_timingPhilosophy == VentBackend.VentConfigTimingPhilosophy.I2E_PAUSE) {
				i2e = CpI_2_E.Control2Fractional (m_Controls [(int)VentBackend.ModeControlID.I_2_E].GetCurrentEditValueFloat ());
				ti = cycleTime * (1.0f - 1.0f / (1.0f + i2e));
				te = cycleTime - ti;
			} else {
				ti = m_Controls [(int)VentBackend.ModeControlID.TI_SEC].GetCurrentEditValueFloat ();
				te = cycleTime - ti;
				i2e = ti / te;
			}
			break;
		case VentBackend.VentModeID.PSIMV:
		case VentBackend.VentModeID.NIV_ST:
		case VentBackend.VentModeID.NCPAP_PS:
			rate = m_Controls [(int)VentBackend.ModeControlID.RATE_BPM].GetCurrentEditValueFloat ();
			cycleTime = 60.0f / rate;
			ti = m_Controls [(int)VentBackend.ModeControlID.TI_SEC].GetCurrentEditValueFloat ();
			te = cycleTime - ti;
			i2e = ti / te;
			break;
		case VentBackend.VentModeID.APVCMV:
			vt = m_Controls [(int)VentBackend.ModeControlID.VT_ML].GetCurrentEditValueFloat ();
			vtPerKg = vt / ibw;
			rate = m_Controls [(int)VentBackend.ModeControlID.RATE_BPM].GetCurrentEditValueFloat ();
			cycleTime = 60.0f / rate;
			minVol = vt * rate / 1000.0f;
			if (m_timingPhilosophy == VentBackend.VentConfigTimingPhilosophy.I2E_PAUSE) {
				i2e = CpI_2_E.Control2Fractional (m_Controls [(int)VentBackend.ModeControlID.I_2_E].GetCurrentEditValueFloat ());
				ti = cycleTime * (1.0f - 1.0f / (1.0f + i2e));
				te = cycleTime - ti;
			} else {
				ti = m_Controls [(int)VentBackend.ModeControlID.TI_SEC].GetCurrentEditValueFloat ();
				te = cycleTime - ti;
				i2e = ti / te;
			}
			break;
		case VentBackend.VentModeID.APVSIMV:
			vt = m_Controls [(int)VentBackend.ModeControlID.VT_ML].GetCurrentEditValueFloat ();
			vtPerKg = vt / ibw;
			rate = m_Controls [(int)VentBackend.ModeControlID.RATE_BPM].GetCurrentEditValueFloat ();
			cycleTime = 60.0f / rate;
			minVol = vt * rate / 1000.0f;
			ti = m_Controls [(int)VentBackend.ModeControlID.TI_SEC].GetCurrentEditValueFloat ();
			te = cycleTime - ti;
			i2e = ti / te;
			break;
		case VentBackend.VentModeID.ASV:
		case VentBackend.VentModeID.IASV:
			// ASV and IASV take VT and rate from the IBW defaults rather than from the controls,
			// scaled by the MINVOL percentage. With a default VT of 350, a default rate of 15 and
			// 100 %, the minute volume is 5.25. Rate, TI and TE stay invalid.
			vt = m_Controls [(int)VentBackend.ModeControlID.VT_ML].getDefaultValue (mode, ibw);
			vtPerKg = vt / ibw;
			minVol = m_Controls [(int)VentBackend.ModeControlID.MINVOL_PC].GetCurrentEditValueFloat () / 100.0f
				* (vt * m_Controls [(int)VentBackend.ModeControlID.RATE_BPM].getDefaultValue (mode, ibw)) / 1000.0f;
			break;
		case VentBackend.VentModeID.DUOPAP:
			rate = m_Controls [(int)VentBackend.ModeControlID.RATE_BPM].GetCurrentEditValueFloat ();
			cycleTime = 60.0f / rate;
			// DUOPAP uses THOCH_SEC as TI and reports the rest of the cycle both as TE and as
			// TLow.
			ti = m_Controls [(int)VentBackend.ModeControlID.THOCH_SEC].GetCurrentEditValueFloat ();
			te = cycleTime - ti;
			tLow = te;
			break;
		case VentBackend.VentModeID.APRV:
			// APRV derives the rate from the two phase times: THOCH 2 s and APRTLOW 1 s give a 3 s
			// cycle and a rate of 20.
			ti = m_Controls [(int)VentBackend.ModeControlID.THOCH_SEC].GetCurrentEditValueFloat ();
			te = m_Controls [(int)VentBackend.ModeControlID.APRTLOW_SEC].GetCurrentEditValueFloat ();
			cycleTime = ti + te;
			rate = 60.0f / cycleTime;
			break;
		// Any other mode leaves every value invalid.
		default:
			break;
		}
		// Slots 1 to 8 are written on every call, so values left over from a previous mode are
		// overwritten with INFO_INVALID. Slot 9 and the IBW slot are not touched here.
		m_InfoParams [1].SetValue (minVol);
		m_InfoParams [2].SetValue (vtPerKg);
		m_InfoParams [3].SetValue (rate);
		m_InfoParams [4].SetValue (ti);
		m_InfoParams [5].SetValue (te);
		m_InfoParams [6].SetValue (pauseTime);
		m_InfoParams [7].SetValue (tLow);
		m_InfoParams [8].SetValue (i2e);
	}

	public IVentilationModeParameters ActiveVentilationMode {
		get { return m_activeMode; }
	}

	/// <summary>
	/// Null unless the control is active. Unlike GetParam(string), an unknown id throws.
	/// </summary>
	public ControlledParameter GetParamInCurrentMode (string unity_id)
	{
		ControlledParameter p = m_Controls [(int)VentBackend.UnityID.ControlsHash [unity_id]];
		if (!ControlledParameterStateExtension.IsActive (p.State)) {
			p = null;
		}
		return p;
	}

	/// <summary>
	/// VOID unless the backend reports backup ventilation; in that case the backup mode of the
	/// active mode is returned.
	/// </summary>
	public VentBackend.VentModeID GetBackupModeID ()
	{
		if (m_ventilator.getState () == VentBackend.VentilatorState.BACKUP_VENTILATION) {
			return VentBackend.VentModeIDExtension.BackupMode (m_activeMode.ModeID);
		}
		return VentBackend.VentModeID.VOID;
	}

	public VentBackend.VentModeID GetCurrentModeID ()
	{
		return m_activeMode.ModeID;
	}

	public VentBackend.VentModeID GetVirtualModeID ()
	{
		return m_presetMode.ModeID;
	}

	/// <summary>
	/// The backup path only starts the backup mode; the apnea watchdog, the apnea time and the
	/// inverse-ratio and pressure checks are handled only on a normal start. The checks run after
	/// startVentilationMode and read active values, so ActivateMode must already have run.
	/// </summary>
	protected void startMode (bool isBackup)
	{
		VentBackend.VentModeID mode = m_activeMode.ModeID;
		if (isBackup) {
			m_ventilator.startBackupMode (VentBackend.VentModeIDExtension.BackupMode (mode));
		} else {
			// The watchdog is reset according to whether the new mode has an apnea alarm. Apnea
			// time is pushed only when its control is active, and backup is enabled only when its
			// control is active and above 0.
			m_monitor.resetApneaWatchdog (VentBackend.VentModeIDExtension.ModeHasApneaAlarm (mode));
			ControlledParameter p = m_Controls [(int)VentBackend.ModeControlID.APNEATIME_HIGH_SEC];
			if (ControlledParameterStateExtension.IsActive (p.State)) {
				m_monitor.setApneaTime (p.GetCurrentValueFloat ());
			}
			p = m_Controls [(int)VentBackend.ModeControlID.APNEA_BACKUP];
			m_monitor.setApneaBackup (ControlledParameterStateExtension.IsActive (p.State) && p.GetCurrentValueInt () > 0);
			m_ventilator.startVentilationMode (mode);
			checkInverseRatioVentilation ();
			checkPressureLimited ();
		}
	}

	/// <summary>
	/// Commits a mode. The preview is first brought to modeID, which runs the value transfer; then
	/// both views share the mode and every mode control activates. The mode-change, refresh and
	/// curve-reset events fire even in standby, where the backend is not started.
	/// </summary>
	private void _SetActiveVentilationMode (VentBackend.VentModeID modeID, bool recoverFromBackup)
	{
		// A preview already on modeID is kept as edited. Trace: in backup ventilation with CMV
		// active and a PCMV preview, choosing CMV calls SetVirtualVentilationMode(CMV), which
		// matches the active mode and so cancels the preview.
		if (modeID != m_presetMode.ModeID) {
			SetVirtualVentilationMode (modeID);
		}
		m_activeMode.ModeID = modeID;
		((ControlledEnumParameter)m_Controls [(int)VentBackend.ModeControlID.ACTIVEMODE]).SetValue ((int)modeID);
		for (VentBackend.ModeControlID id = VentBackend.ModeControlID._STARTUP_COUNT; (int)id < CONTROL_COUNT; id++) {
			m_Controls [(int)id].ActivateMode ();
		}
		// The backend is started only outside standby; otherwise OffStandby starts it later. The
		// device-event bracket covers the alarm clear and the start, and the finally block closes
		// it if either throws.
		if (!m_standBy) {
			m_monitor.beginUpdateDeviceEvents ();
			try {
				m_monitor.clearAlarm (DeviceAlarmData.AlarmID.ASV_TARGET);
				startMode (false);
			} finally {
				m_monitor.endUpdateDeviceEvents ();
			}
		}
		updateInfoParams ();
		EventSystemExtension.TriggerModeChange ();
		EventSystemExtension.TriggerParamRefresh ();
		EventSystemExtension.TriggerResetCurves ();
	}

	/// <summary>
	/// Choosing the mode that already runs is ignored, except during backup ventilation, where it
	/// restarts normal ventilation in that mode.
	/// </summary>
	public void SetActiveVentilationMode (VentBackend.VentModeID modeID)
	{
		if (modeID != m_activeMode.ModeID || m_ventilator.getState () == VentBackend.VentilatorState.BACKUP_VENTILATION) {
			_SetActiveVentilationMode (modeID, false);
		}
	}

	public void SetActiveVentilationMode (string modeName)
	{
		SetActiveVentilationMode (VentBackend.UnityID.ModesHash [modeName]);
	}

	/// <summary>
	/// IBW is taken from its active value. All defaults are set before any limit reload, so each
	/// limit sees its siblings' new values. Only mode controls are touched.
	/// </summary>
	private void RevertToDefaultValues ()
	{
		float ibw = m_Controls [(int)VentBackend.ModeControlID.IBW].GetActiveValueFloat ();
		beginUpdateControls ();
		try {
			for (VentBackend.ModeControlID id = VentBackend.ModeControlID._STARTUP_COUNT; (int)id < CONTROL_COUNT; id++) {
				m_Controls [(int)id].RevertToDefaultValue (m_presetMode.ModeID, ibw);
			}
			for (VentBackend.ModeControlID id = VentBackend.ModeControlID._STARTUP_COUNT; (int)id < CONTROL_COUNT; id++) {
				m_Controls [(int)id].ReloadDynamicLimits (m_timingPhilosophy, m_presetMode.ModeID);
			}
		} finally {
			endUpdateControls ();
		}
	}

	/// <summary>
	/// Does nothing if already in standby. m_standBy is set before the reverts, so any ACTIVEVALUE
	/// events they raise skip the backend reload in onModeControlChanged. The controls are marked
	/// standby only after their values have been reverted.
	/// </summary>
	public void OnStandby ()
	{
		if (m_standBy) {
			return;
		}
		m_standBy = true;
		m_InverseRatioVentilation = false;
		m_monitor.resetApneaWatchdog (false);
		m_monitor.SupressAlarms ();
		m_ventilator.standBy ();
		beginUpdateControls ();
		try {
			RevertToDefaultValues ();
			for (int i = (int)VentBackend.ModeControlID._FIRST; i < CONTROL_COUNT; i++) {
				m_Controls [i].SetStandby (true);
			}
		} finally {
			endUpdateControls ();
		}
		EventSystemExtension.TriggerBackUp (false);
	}

	/// <summary>
	/// Alarms are enabled before startMode so that alarms raised at start are not suppressed.
	/// m_standBy is cleared before startMode, so its inverse-ratio and pressure-limit checks are
	/// evaluated.
	/// </summary>
	public void OffStandby ()
	{
		if (!m_standBy) {
			return;
		}
		// The whole start runs inside one device-event bracket, closed in the finally block even
		// if startMode throws.
		m_monitor.beginUpdateDeviceEvents ();
		try {
			for (int i = (int)VentBackend.ModeControlID._FIRST; i < CONTROL_COUNT; i++) {
				m_Controls [i].SetStandby (false);
			}
			m_monitor.EnableAlarms ();
			m_standBy = false;
			startMode (false);
			EventSystemExtension.TriggerBackUp (false);
		} finally {
			m_monitor.endUpdateDeviceEvents ();
		}
	}

	/// <summary>
	/// True when the control belongs to the running mode; an unknown id throws.
	/// </summary>
	public bool IsParamActiveInCurrentMode (string unity_id)
	{
		return ControlledParameterStateExtension.IsActive (m_Controls [(int)VentBackend.UnityID.ControlsHash [unity_id]].State);
	}

	/// <summary>
	/// The maneuver calls pass the backend's result straight back, with no mode or standby check
	/// here.
	/// </summary>
	public VentBackend.ManeuverOperationResult CancelManeuver ()
	{
		return m_ventilator.cancelManeuver ();
	}

	public VentBackend.ManeuverOperationResult StartManeuver_PVTool ()
	{
		return m_ventilator.startPVTool ();
	}

	public VentBackend.ManeuverOperationResult StartManeuver_InspHold ()
	{
		return m_ventilator.startInspHold ();
	}

	public VentBackend.ManeuverOperationResult StartManeuver_ExpHold ()
	{
		return m_ventilator.startExpHold ();
	}

	private void assignLimits (VentBackend.mdl_outNum_full_set monitored, VentBackend.ModeControlID upperLimit, DeviceAlarmData.AlarmID upperLimitAlarmId, VentBackend.ModeControlID lowerLimit, DeviceAlarmData.AlarmID lowerLimitAlarmId)
	{
		m_monitor.SetLimits (monitored, m_Controls [(int)upperLimit], upperLimitAlarmId, m_Controls [(int)lowerLimit], lowerLimitAlarmId);
	}

	protected virtual void _createControls ()
	{
	}

	/// <summary>
	/// Decided from active controls only, and only when the rate is active. With I:E active, a
	/// control value above 0 means inspiration longer than expiration, as FormatValue shows, and
	/// counts as inverse. Otherwise TI, or THOCH when TI is inactive, is compared with half the
	/// cycle: at rate 20 the cycle is 3 s, so TI 1.6 is inverse and 1.5 is not.
	/// </summary>
	private void checkInverseRatioVentilation ()
	{
		if (m_standBy) {
			m_InverseRatioVentilation = false;
			return;
		}
		bool inverse = false;
		ControlledParameter rate;
		if (getActiveParameter (VentBackend.ModeControlID.RATE_BPM, out rate)) {
			ControlledParameter i2e;
			if (getActiveParameter (VentBackend.ModeControlID.I_2_E, out i2e)) {
				inverse = i2e.GetActiveValueFloat () > 0.0f;
			} else {
				ControlledParameter ti;
				// When TI_SEC is inactive the second call runs and ti holds THOCH_SEC.
				if (getActiveParameter (VentBackend.ModeControlID.TI_SEC, out ti) || getActiveParameter (VentBackend.ModeControlID.THOCH_SEC, out ti)) {
					float cycleTime = 60.0f / rate.GetActiveValueFloat ();
					inverse = cycleTime / 2.0f < ti.GetActiveValueFloat ();
				}
			}
		}
		if (m_InverseRatioVentilation != inverse) {
			m_InverseRatioVentilation = inverse;
			if (m_InverseRatioVentilation) {
				m_monitor.setAlarm (DeviceAlarmData.AlarmID.INVERSE_RATIO);
			} else {
				m_monitor.clearAlarm (DeviceAlarmData.AlarmID.INVERSE_RATIO);
			}
		}
	}

	/// <summary>
	/// value is 0 when the control is not active, which checkPressureLimited relies on.
	/// </summary>
	private bool _getActiveValue (VentBackend.ModeControlID id, out float value)
	{
		value = 0.0f;
		ControlledParameter p;
		if (getActiveParameter (id, out p)) {
			value = p.GetActiveValueFloat ();
			return true;
		}
		return false;
	}

	private float _getValue (VentBackend.ModeControlID id)
	{
		return m_Controls [(int)id].GetActiveValueFloat ();
	}

	/// <summary>
	/// Flags pressure limitation when the highest target pressure comes within 10 of
	/// PRESSURE_HIGH_MBAR. DUOPAP adds PSUPPORT to PHIGH; APRV uses PHIGH alone; other modes take
	/// the largest of PEEP plus each active PCONTROL, PSUPPORT and PINSP. PEEP 5 with PCONTROL 15
	/// gives 20: a high limit of 30 is not limited, one of 29 is (20 &gt; 19).
	/// </summary>
	private void checkPressureLimited ()
	{
		if (m_standBy) {
			m_PressureLimited = false;
			return;
		}
		float pressure = 0.0f;
		if (_getActiveValue (VentBackend.ModeControlID.PHIGH_DUOPAP_MBAR, out pressure)) {
			// _getValue reads PSUPPORT's active value whether or not that control is active.
			pressure += _getValue (VentBackend.ModeControlID.PSUPPORT_MBAR);
		} else if (!_getActiveValue (VentBackend.ModeControlID.PHIGH_APRV_MBAR, out pressure)) {
			float peep = _getValue (VentBackend.ModeControlID.PEEP_MBAR);
			float above;
			if (_getActiveValue (VentBackend.ModeControlID.PCONTROL_MBAR, out above)) {
				pressure = Mathf.Max (pressure, peep + above);
			}
			if (_getActiveValue (VentBackend.ModeControlID.PSUPPORT_MBAR, out above)) {
				pressure = Mathf.Max (pressure, peep + above);
			}
			if (_getActiveValue (VentBackend.ModeControlID.PINSP_MBAR, out above)) {
				pressure = Mathf.Max (pressure, peep + above);
			}
		}
		m_monitor.SetPressureLimited (pressure > _getValue (VentBackend.ModeControlID.PRESSURE_HIGH_MBAR) - 10.0f);
	}

	/// <summary>
	/// Brackets the mode controls only; startup controls are outside it.
	/// </summary>
	protected void beginUpdateControls ()
	{
		for (int i = (int)VentBackend.ModeControlID._STARTUP_COUNT; i < CONTROL_COUNT; i++) {
			m_Controls [i].beginUpdate ();
		}
	}

	protected void endUpdateControls ()
	{
		for (int i = (int)VentBackend.ModeControlID._STARTUP_COUNT; i < CONTROL_COUNT; i++) {
			m_Controls [i].endUpdate ();
		}
	}

	/// <summary>
	/// Only ACTIVE_ALARM events outside standby matter. APNEAVENT starts the backup mode;
	/// APNEAENDED restarts the normal mode through startMode, which also resets the apnea watchdog
	/// and re-runs the checks.
	/// </summary>
	private void onDeviceEvent (IDeviceEvents sender, DeviceEventEvents events)
	{
		if (m_standBy || !DeviceEventEventsExtension.contains (events, DeviceEventEvents.ACTIVE_ALARM)) {
			return;
		}
		DeviceAlarm alarm = sender.getRecentAlarm ();
		if (alarm == null) {
			return;
		}
		if (alarm.AlarmId == DeviceAlarmData.AlarmID.APNEAVENT) {
			startMode (true);
			EventSystemExtension.TriggerBackUp (true);
		} else if (alarm.AlarmId == DeviceAlarmData.AlarmID.APNEAENDED) {
			startMode (false);
			EventSystemExtension.TriggerBackUp (false);
		}
	}

	/// <summary>
	/// The blocks below are independent ifs, so one event mask can run several of them. The
	/// constructor calls this once with IBW and VALUE while in standby, which reverts every mode
	/// control to its IBW defaults.
	/// </summary>
	private void onStartupControlChanged (Parameter sender, ParameterEvents events)
	{
		// IBW change: in standby every mode control reverts to the defaults for the new IBW; while
		// ventilating only the backup controls do, so the running settings are kept.
		if (ParameterEventsExtension.contains (events, ParameterEvents.VALUE) && sender.ID == (int)VentBackend.ModeControlID.IBW) {
			float ibw = sender.GetCurrentValueFloat ();
			if (m_standBy) {
				RevertToDefaultValues ();
			} else {
				beginUpdateControls ();
				try {
					foreach (VentBackend.ModeControlID id in BACKUP_CONTROLS) {
						m_Controls [(int)id].RevertToDefaultValue (m_presetMode.ModeID, ibw);
					}
					foreach (VentBackend.ModeControlID id in BACKUP_CONTROLS) {
						m_Controls [(int)id].ReloadDynamicLimits (m_timingPhilosophy, m_presetMode.ModeID);
					}
				} finally {
					endUpdateControls ();
				}
			}
			m_InfoParams [(int)InfoParameterID.IBW].SetValue (ibw);
			updateInfoParams ();
			// Default spontaneous rate by IBW band, each bound exclusive: IBW 8.0 gives 25, 25
			// gives 19 and 70 gives 12.
			m_ventilator.setDefaultSpontRR (ibw < 5.8f ? 38.0f : ibw < 8.0f ? 32.0f : ibw < 20.0f ? 25.0f : ibw < 29.9f ? 19.0f : ibw < 39.0f ? 17.0f : ibw < 59.0f ? 15.0f : 12.0f);
		}
		// Both flags at once: a value the user changed.
		if (ParameterEventsExtension.containsAll (events, ParameterEvents.VALUE | ParameterEvents.USER)) {
			float heightCm;
			switch ((VentBackend.ModeControlID)sender.ID) {
			case VentBackend.ModeControlID._FIRST:
				heightCm = sender.GetValue ();
				// setHeight_cm runs first, so getIBW below returns the IBW for the new height. 180
				// cm sets the inch control to 70.87.
				m_patientModel.setHeight_cm (heightCm, m_standBy);
				// Setting the other height unit is no user change, so it does not come back here.
				m_Controls [(int)VentBackend.ModeControlID.BODYHEIGHT_INCH].SetValue (heightCm / 2.54f);
				m_Controls [(int)VentBackend.ModeControlID.IBW].SetValue (m_patientModel.getIBW ());
				break;
			case VentBackend.ModeControlID.BODYHEIGHT_INCH:
				// Inches are converted to centimetres before anything else, so the patient model
				// only receives centimetres.
				heightCm = sender.GetValue () * 2.54f;
				m_patientModel.setHeight_cm (heightCm, m_standBy);
				m_Controls [(int)VentBackend.ModeControlID._FIRST].SetValue (heightCm);
				m_Controls [(int)VentBackend.ModeControlID.IBW].SetValue (m_patientModel.getIBW ());
				break;
			case VentBackend.ModeControlID.GENDER:
				m_patientModel.setGender (sender.GetCurrentValueInt (), m_standBy);
				m_Controls [(int)VentBackend.ModeControlID.IBW].SetValue (m_patientModel.getIBW ());
				break;
			}
			EventSystemExtension.TriggerParamRefresh ();
		}
		// While height or gender is being edited, the IBW info slot previews the IBW for the edit
		// value without touching the IBW control.
		if (ParameterEventsExtension.contains (events, ParameterEvents.DISPLAY)
			&& ControlledParameterStateExtension.containsAny (((ControlledParameter)sender).State, ControlledParameterState.Edit)) {
			int gender = m_Controls [(int)VentBackend.ModeControlID.GENDER].GetCurrentEditValueInt ();
			switch ((VentBackend.ModeControlID)sender.ID) {
			case VentBackend.ModeControlID._FIRST:
			case VentBackend.ModeControlID.GENDER:
				m_InfoParams [(int)InfoParameterID.IBW].SetValue (m_patientModel.calculateIBW (gender, m_Controls [(int)VentBackend.ModeControlID._FIRST].GetCurrentEditValueFloat ()));
				updateInfoParams ();
				break;
			case VentBackend.ModeControlID.BODYHEIGHT_INCH:
				m_InfoParams [(int)InfoParameterID.IBW].SetValue (m_patientModel.calculateIBW (gender, m_Controls [(int)VentBackend.ModeControlID.BODYHEIGHT_INCH].GetCurrentEditValueFloat () * 2.54f));
				updateInfoParams ();
				break;
			}
		}
		// When the edit ends, confirmed or cancelled, the committed IBW is shown again.
		if (ParameterEventsExtension.contains (events, ParameterEvents.STATE)
			&& !ControlledParameterStateExtension.containsAny (((ControlledParameter)sender).State, ControlledParameterState.Edit)) {
			m_InfoParams [(int)InfoParameterID.IBW].SetValue (m_Controls [(int)VentBackend.ModeControlID.IBW].GetValue ());
		}
		// Events carrying EVENTLOG are forwarded to the monitor's event log.
		if (ParameterEventsExtension.contains (events, ParameterEvents.EVENTLOG)) {
			m_monitor.AddModeControlEvent ((ControlledParameter)sender);
		}
	}

	/// <summary>
	/// Reloads each listed control's limits for the given mode, in the order given.
	/// </summary>
	private void reloadLimits (VentBackend.VentModeID mode, params VentBackend.ModeControlID[] ids)
	{
		foreach (VentBackend.ModeControlID id in ids) {
			m_Controls [(int)id].ReloadDynamicLimits (m_timingPhilosophy, mode);
		}
	}

	/// <summary>
	/// Four independent steps per event. User changes reload the limits of the controls whose
	/// ranges read the sender; active-value changes reach the backend; display changes refresh info
	/// values; EVENTLOG events are logged.
	/// </summary>
	private void onModeControlChanged (Parameter sender, ParameterEvents events)
	{
		if (ParameterEventsExtension.containsAll (events, ParameterEvents.VALUE | ParameterEvents.USER)) {
			// Limits are reloaded for the previewed mode, which equals the active mode when no
			// preview is pending.
			VentBackend.VentModeID mode = m_presetMode.ModeID;
			switch ((VentBackend.ModeControlID)sender.ID) {
			case VentBackend.ModeControlID.PASV_LIMIT_MBAR:
				// The pairs mirror the Cp limit code: CpPasvlimit reads PEEP and CpPEEP reads
				// PASV_LIMIT, so each reloads the other.
				reloadLimits (mode, VentBackend.ModeControlID.PEEP_MBAR);
				break;
			case VentBackend.ModeControlID.PEEP_MBAR:
				reloadLimits (mode, VentBackend.ModeControlID.PASV_LIMIT_MBAR, VentBackend.ModeControlID.PHIGH_DUOPAP_MBAR);
				break;
			case VentBackend.ModeControlID.PHIGH_APRV_MBAR:
				reloadLimits (mode, VentBackend.ModeControlID.PLOW_APRV_MBAR);
				break;
			case VentBackend.ModeControlID.PHIGH_DUOPAP_MBAR:
				reloadLimits (mode, VentBackend.ModeControlID.PEEP_MBAR, VentBackend.ModeControlID.RAMP_MS);
				break;
			case VentBackend.ModeControlID.PLOW_APRV_MBAR:
				reloadLimits (mode, VentBackend.ModeControlID.PHIGH_APRV_MBAR);
				break;
			// Rate feeds the cycle time in the timing and volume limits, so all of those are
			// reloaded.
			case VentBackend.ModeControlID.RATE_BPM:
				reloadLimits (mode, VentBackend.ModeControlID.TI_SEC, VentBackend.ModeControlID.RAMP_MS, VentBackend.ModeControlID.I_2_E, VentBackend.ModeControlID.VT_ML,
					VentBackend.ModeControlID.PLATEAU_PC, VentBackend.ModeControlID.TIP_SEC, VentBackend.ModeControlID.THOCH_SEC, VentBackend.ModeControlID.PEAK_FLOW);
				break;
			case VentBackend.ModeControlID.TI_SEC:
			case VentBackend.ModeControlID.I_2_E:
				reloadLimits (mode, VentBackend.ModeControlID.RATE_BPM, VentBackend.ModeControlID.RAMP_MS, VentBackend.ModeControlID.VT_ML, VentBackend.ModeControlID.PLATEAU_PC);
				break;
			case VentBackend.ModeControlID.VT_ML:
				reloadLimits (mode, VentBackend.ModeControlID.RATE_BPM, VentBackend.ModeControlID.TI_SEC, VentBackend.ModeControlID.I_2_E,
					VentBackend.ModeControlID.PLATEAU_PC, VentBackend.ModeControlID.TIP_SEC, VentBackend.ModeControlID.PEAK_FLOW);
				break;
			case VentBackend.ModeControlID.PLATEAU_PC:
				reloadLimits (mode, VentBackend.ModeControlID.RATE_BPM, VentBackend.ModeControlID.TI_SEC, VentBackend.ModeControlID.I_2_E, VentBackend.ModeControlID.VT_ML);
				break;
			case VentBackend.ModeControlID.TIP_SEC:
				reloadLimits (mode, VentBackend.ModeControlID.RATE_BPM, VentBackend.ModeControlID.VT_ML, VentBackend.ModeControlID.PEAK_FLOW, VentBackend.ModeControlID.PEAK_FLOW);
				break;
			case VentBackend.ModeControlID.PEAK_FLOW:
				reloadLimits (mode, VentBackend.ModeControlID.RATE_BPM, VentBackend.ModeControlID.VT_ML, VentBackend.ModeControlID.TIP_SEC);
				break;
			case VentBackend.ModeControlID.APRTLOW_SEC:
				reloadLimits (mode, VentBackend.ModeControlID.THOCH_SEC);
				break;
			case VentBackend.ModeControlID.THOCH_SEC:
				reloadLimits (mode, VentBackend.ModeControlID.RATE_BPM, VentBackend.ModeControlID.RAMP_MS, VentBackend.ModeControlID.APRTLOW_SEC);
				break;
			// High and low alarm limits reload each other, so each range stays bounded by its
			// partner.
			case VentBackend.ModeControlID._LIMITS_FIRST:
				reloadLimits (mode, VentBackend.ModeControlID.MONVOL_LOW);
				break;
			case VentBackend.ModeControlID.MONVOL_LOW:
				reloadLimits (mode, VentBackend.ModeControlID._LIMITS_FIRST);
				break;
			case VentBackend.ModeControlID.RATE_HIGH:
				reloadLimits (mode, VentBackend.ModeControlID.RATE_LOW);
				break;
			case VentBackend.ModeControlID.RATE_LOW:
				reloadLimits (mode, VentBackend.ModeControlID.RATE_HIGH);
				break;
			case VentBackend.ModeControlID.VT_HIGH:
				reloadLimits (mode, VentBackend.ModeControlID.VT_LOW);
				break;
			case VentBackend.ModeControlID.VT_LOW:
				reloadLimits (mode, VentBackend.ModeControlID.VT_HIGH);
				break;
			case VentBackend.ModeControlID.PETCO2_HIGH:
				reloadLimits (mode, VentBackend.ModeControlID.PETCO2_LOW);
				break;
			case VentBackend.ModeControlID.PETCO2_LOW:
				reloadLimits (mode, VentBackend.ModeControlID.PETCO2_HIGH);
				break;
			// PRESSURE_HIGH also bounds PEEP in DUOPAP and PLOW_APRV through the minus-15 rule, so
			// both reload with it.
			case VentBackend.ModeControlID.PRESSURE_HIGH_MBAR:
				reloadLimits (mode, VentBackend.ModeControlID.PRESSURE_LOW_MBAR, VentBackend.ModeControlID.PEEP_MBAR, VentBackend.ModeControlID.PLOW_APRV_MBAR);
				break;
			case VentBackend.ModeControlID.PRESSURE_LOW_MBAR:
				reloadLimits (mode, VentBackend.ModeControlID.PRESSURE_HIGH_MBAR);
				break;
			case VentBackend.ModeControlID.SPO2_HIGH_PC:
				reloadLimits (mode, VentBackend.ModeControlID.SPO2_LOW_PC);
				break;
			case VentBackend.ModeControlID.SPO2_LOW_PC:
				reloadLimits (mode, VentBackend.ModeControlID.SPO2_HIGH_PC);
				break;
			case VentBackend.ModeControlID.PULSE_HIGH_BPM:
				reloadLimits (mode, VentBackend.ModeControlID.PULSE_LOW_BPM);
				break;
			case VentBackend.ModeControlID.PULSE_LOW_BPM:
				reloadLimits (mode, VentBackend.ModeControlID.PULSE_HIGH_BPM);
				break;
			}
		}
		// Any active-value change outside standby makes the backend reload its settings first; the
		// else-if chain then runs at most one follow-up.
		if (!m_standBy && ParameterEventsExtension.contains (events, ParameterEvents.ACTIVEVALUE)) {
			m_ventilator.ReloadControlSettings ();
			VentBackend.ModeControlID id = (VentBackend.ModeControlID)sender.ID;
			if (id == VentBackend.ModeControlID.APNEA_BACKUP) {
				m_monitor.setApneaBackup (sender.GetCurrentValueInt () == 1);
			} else if (id == VentBackend.ModeControlID.APNEATIME_HIGH_SEC) {
				m_monitor.setApneaTime (sender.GetCurrentValueFloat ());
			} else if (id == VentBackend.ModeControlID.RATE_BPM || id == VentBackend.ModeControlID.TI_SEC
				|| id == VentBackend.ModeControlID.THOCH_SEC || id == VentBackend.ModeControlID.I_2_E) {
				checkInverseRatioVentilation ();
			} else if (Array.IndexOf (MCID_AFFECTS_PLIMIT, id) >= 0) {
				checkPressureLimited ();
			}
		}
		// Controls that feed updateInfoParams or the PV maneuver time refresh the matching info
		// values.
		if (ParameterEventsExtension.contains (events, ParameterEvents.DISPLAY)) {
			switch ((VentBackend.ModeControlID)sender.ID) {
			case VentBackend.ModeControlID.VT_ML:
			case VentBackend.ModeControlID.RATE_BPM:
			case VentBackend.ModeControlID.I_2_E:
			case VentBackend.ModeControlID.PLATEAU_PC:
			case VentBackend.ModeControlID.TI_SEC:
			case VentBackend.ModeControlID.TIP_SEC:
			case VentBackend.ModeControlID.PEAK_FLOW:
			case VentBackend.ModeControlID.FLOWPATTERN_ENUM:
			case VentBackend.ModeControlID.THOCH_SEC:
			case VentBackend.ModeControlID.APRTLOW_SEC:
			case VentBackend.ModeControlID.MINVOL_PC:
				updateInfoParams ();
				break;
			case VentBackend.ModeControlID.PVSTART_MBAR:
			case VentBackend.ModeControlID.PVTOP_MBAR:
			case VentBackend.ModeControlID.PVEND_MBAR:
			case VentBackend.ModeControlID.PVRAISE_MBARPERSEC:
			case VentBackend.ModeControlID.PVPAUSE_SEC:
				updateInfoParam_PVManeuverTime ();
				break;
			}
		}
		if (ParameterEventsExtension.contains (events, ParameterEvents.EVENTLOG)) {
			m_monitor.AddModeControlEvent ((ControlledParameter)sender);
		}
	}

	private void _beginUpdate ()
	{
		m_updateCounter++;
	}

	/// <summary>
	/// The refresh fires when the count reaches 0 or below. Begin, begin, end leaves 1 and stays
	/// quiet; the next end reaches 0 and refreshes.
	/// </summary>
	private void _endUpdate ()
	{
		if (--m_updateCounter <= 0) {
			EventSystemExtension.TriggerParamRefresh ();
		}
	}

	void VentBackend.IPatientModelAutoset.beginUpdate ()
	{
		_beginUpdate ();
	}

	void VentBackend.IPatientModelAutoset.endUpdate ()
	{
		_endUpdate ();
	}

	/// <summary>
	/// Writes gender, both height units and IBW in one go, deriving inches from centimetres, then
	/// asks for a single refresh.
	/// </summary>
	void VentBackend.IPatientModelAutoset.setStartupParameters (int gender, float bodyHeight_cm, float ibw)
	{
		m_Controls [(int)VentBackend.ModeControlID.GENDER].SetValue (gender);
		m_Controls [(int)VentBackend.ModeControlID._FIRST].SetValue (bodyHeight_cm);
		m_Controls [(int)VentBackend.ModeControlID.BODYHEIGHT_INCH].SetValue (bodyHeight_cm / 2.54f);
		m_Controls [(int)VentBackend.ModeControlID.IBW].SetValue (ibw);
		EventSystemExtension.TriggerParamRefresh ();
	}

	/// <summary>
	/// Any exception, including one for an unknown id, is caught and discarded, so the call then
	/// has no effect.
	/// </summary>
	void VentBackend.IPatientModelAutoset.setVentilationParameter (string id, float value)
	{
		try {
			m_Controls [(int)VentBackend.UnityID.ControlsHash [id]].ChangeValue (value);
		} catch (Exception) {
		}
	}

	/// <summary>
	/// True when the control is used in the given mode (the active or the previewed one).
	/// </summary>
	private bool TryGetParam (VentBackend.VentModeID mode, VentBackend.ModeControlID id1)
	{
		return m_Controls [(int)id1].ControlsMode (m_timingPhilosophy, mode);
	}

	/// <summary>
	/// param is assigned even when the result is false, so it is non-null whenever the slot is
	/// filled.
	/// </summary>
	private bool TryGetParam (VentBackend.VentModeID mode, VentBackend.ModeControlID id1, out ControlledParameter param)
	{
		param = m_Controls [(int)id1];
		return param.ControlsMode (m_timingPhilosophy, mode);
	}

	private bool TryGetParam (VentBackend.VentModeID mode, VentBackend.ModeControlID id1, VentBackend.ModeControlID id2, out ControlledParameter param)
	{
		// Tries id1, then id2; when both miss, param holds id2's control rather than null.
		return TryGetParam (mode, id1, out param) || TryGetParam (mode, id2, out param);
	}

	private bool TryGetParam (VentBackend.VentModeID mode, VentBackend.ModeControlID id1, VentBackend.ModeControlID id2, VentBackend.ModeControlID id3, out ControlledParameter param)
	{
		return TryGetParam (mode, id1, out param) || TryGetParam (mode, id2, out param) || TryGetParam (mode, id3, out param);
	}

	/// <summary>
	/// TI from rate and fractional I:E: rate 15 and I:E 0.5 give 4 × (1 - 1/1.5) = 1.333 s. A rate
	/// below MINIMUM_VALID, or an I:E not above 0, gives INFO_INVALID.
	/// </summary>
	private float calc_Ti_RateController (float rate, float i2e)
	{
		if (rate < Parameter.MINIMUM_VALID || i2e <= 0.0f) {
			return INFO_INVALID;
		}
		return 60.0f * (1.0f - 1.0f / (1.0f + i2e)) / rate;
	}

	/// <summary>
	/// Same as calc_Ti_RateController, but I:E arrives in control form and is first converted the
	/// way Control2Fractional does. Control 0 becomes 1, so rate 20 gives 3 × 0.5 = 1.5 s.
	/// </summary>
	private float calc_Ti_UserSetting (float rate, float i2e)
	{
		if (rate < Parameter.MINIMUM_VALID || i2e < Parameter.MINIMUM_VALID) {
			return INFO_INVALID;
		}
		i2e = i2e >= 0.0f ? 1.0f + i2e : 1.0f / (1.0f - i2e);
		return 60.0f * (1.0f - 1.0f / (1.0f + i2e)) / rate;
	}

	/// <summary>
	/// Carries values from the running mode into the preview, one block per setting, and each block
	/// acts only when its target controls the preview mode. Pressure targets take the APV or ASV
	/// controller's Pinsp when leaving those modes. Otherwise a PCONTROL, PINSP or PSUPPORT that
	/// the running mode lacked is filled from whichever of them it used.
	/// </summary>
	private void transitParameterValuesFromMode (VentBackend.VentModeID activeMode, VentBackend.VentModeID presetMode, float IBW)
	{
		ControlledParameter target, source;

		if (TryGetParam (presetMode, VentBackend.ModeControlID.PEEP_MBAR, out target)) {
			// PEEP and PLOW_APRV are copied into each other when the preview uses one and the
			// running mode used the other.
			if (TryGetParam (activeMode, VentBackend.ModeControlID.PLOW_APRV_MBAR, out source)) {
				target.AssignValue (source);
			}
		} else if (TryGetParam (presetMode, VentBackend.ModeControlID.PLOW_APRV_MBAR, out target)
			&& TryGetParam (activeMode, VentBackend.ModeControlID.PEEP_MBAR, out source)) {
			target.AssignValue (source);
		}

		if (TryGetParam (presetMode, VentBackend.ModeControlID.PCONTROL_MBAR, out target)) {
			// Leaving APV or ASV, the pressure target comes from the controller's current Pinsp
			// instead of from a control.
			if (VentBackend.VentModeIDExtension.ModeIs_APV (activeMode)) {
				target.SetValueIfValid (m_ventilator.getAPVController ().getControl_Pinsp ());
			} else if (VentBackend.VentModeIDExtension.ModeIs_ASV (activeMode)) {
				target.SetValueIfValid (m_ventilator.getASVController ().getControl_Pinsp ());
			} else if (!TryGetParam (activeMode, VentBackend.ModeControlID.PCONTROL_MBAR)) {
				if (TryGetParam (activeMode, VentBackend.ModeControlID.PINSP_MBAR, out source)) {
					target.AssignValue (source);
				} else if (TryGetParam (activeMode, VentBackend.ModeControlID.PSUPPORT_MBAR, out source)) {
					// The larger of the running PSUPPORT and the target's own value is used:
					// PSUPPORT 12 keeps a PCONTROL of 15, while PSUPPORT 20 raises it to 20.
					target.SetValueIfValid (Mathf.Max (source.GetValue (), target.GetValue ()));
				}
			}
		}

		// PINSP takes the larger of its own value and the running PSUPPORT when the running mode
		// had no PINSP.
		if (TryGetParam (presetMode, VentBackend.ModeControlID.PINSP_MBAR, out target)
			&& !TryGetParam (activeMode, VentBackend.ModeControlID.PINSP_MBAR)
			&& TryGetParam (activeMode, VentBackend.ModeControlID.PSUPPORT_MBAR, out source)) {
			target.SetValueIfValid (Mathf.Max (source.GetValue (), target.GetValue ()));
		}

		// PSUPPORT comes from the APV or ASV controller's Pinsp, or else from PCONTROL or PINSP
		// when the running mode had no PSUPPORT.
		if (TryGetParam (presetMode, VentBackend.ModeControlID.PSUPPORT_MBAR, out target)) {
			if (VentBackend.VentModeIDExtension.ModeIs_APV (activeMode)) {
				target.SetValueIfValid (m_ventilator.getAPVController ().getControl_Pinsp ());
			} else if (VentBackend.VentModeIDExtension.ModeIs_ASV (activeMode)) {
				target.SetValueIfValid (m_ventilator.getASVController ().getControl_Pinsp ());
			} else if (!TryGetParam (activeMode, VentBackend.ModeControlID.PSUPPORT_MBAR)
				&& TryGetParam (activeMode, VentBackend.ModeControlID.PCONTROL_MBAR, VentBackend.ModeControlID.PINSP_MBAR, out source)) {
				target.AssignValue (source);
			}
		}

		// Rate, and VT further down, are taken from the ASV controller only when leaving ASV.
		if (TryGetParam (presetMode, VentBackend.ModeControlID.RATE_BPM, out target) && VentBackend.VentModeIDExtension.ModeIs_ASV (activeMode)) {
			target.SetValueIfValid (m_ventilator.getASVController ().getControl_Rate ());
		}

		// If the preview uses I:E but the running mode did not, I:E goes back to its IBW default,
		// except when coming from APRV. Going from APVCMV to CMV or SIMV also resets it.
		if (TryGetParam (presetMode, VentBackend.ModeControlID.I_2_E, out target)) {
			if (!target.ControlsMode (m_timingPhilosophy, activeMode)) {
				if (activeMode != VentBackend.VentModeID.APRV) {
					target.InternalRevertToDefaultValue (presetMode, IBW);
				}
			} else if (activeMode == VentBackend.VentModeID.APVCMV
				&& (presetMode == VentBackend.VentModeID.CMV || presetMode == VentBackend.VentModeID.SIMV)) {
				target.InternalRevertToDefaultValue (presetMode, IBW);
			}
		} else if (!TryGetParam (activeMode, VentBackend.ModeControlID.TI_SEC) && TryGetParam (presetMode, VentBackend.ModeControlID.TI_SEC, out target)) {
			if (VentBackend.VentModeIDExtension.ModeIs_ASV (activeMode)) {
				VentBackend.IIASVController asv = m_ventilator.getASVController ();
				target.SetValueIfValid (calc_Ti_RateController (asv.getControl_Rate (), asv.getControl_I2E ()));
			} else {
				ControlledParameter i2e;
				TryGetParam (activeMode, VentBackend.ModeControlID.RATE_BPM, out source);
				if (source != null && TryGetParam (activeMode, VentBackend.ModeControlID.I_2_E, out i2e)) {
					target.SetValueIfValid (calc_Ti_UserSetting (source.GetValue (), i2e.GetValue ()));
				} else {
					float rate;
					if (source != null) {
						rate = source.GetValue ();
					} else {
						rate = m_Controls [(int)VentBackend.ModeControlID.RATE_BPM].getDefaultValue (presetMode, IBW);
					}
					target.SetValueIfValid (calc_Ti_UserSetting (rate, m_Controls [(int)VentBackend.ModeControlID.I_2_E].getDefaultValue (presetMode, IBW)));
				}
			}
		}

		if (TryGetParam (presetMode, VentBackend.ModeControlID.VT_ML, out target) && VentBackend.VentModeIDExtension.ModeIs_ASV (activeMode)) {
			target.SetValueIfValid (m_ventilator.getASVController ().getControl_VTarget ());
		}
	}

	/// <summary>
	/// Fixed factors: the limit formulas use VE = VT × 2 × 1, so VT 500 is treated as 1000.
	/// </summary>
	protected static float Factor_FlowPattern (ControlledParameter[] controls)
	{
		return 2.0f;
	}

	protected static float Factor_Sigh (ControlledParameter[] controls)
	{
		return 1.0f;
	}

	[Obsolete ("Was no action, just debug output.")]
	public void CatchValueChange (string buttonID, float valueChange)
	{
	}


	protected class CpHeight_cm : ControlledNumberParameter
	{
	}

	protected class CpHeight_inch : ControlledNumberParameter
	{
	}


	protected class CpPatient : ControlledEnumParameter
	{
	}


	protected class CpGender : ControlledEnumParameter
	{
	}


	protected class CpIBW : ControlledNumberParameter
	{
	}


	protected class CpMode : ControlledEnumParameter
	{
	}


	/// <summary>
	/// Range 0 to 100 in every mode, with no off setting.
	/// </summary>
	protected class CpLoudness_Control : ControlledNumberParameter
	{
		public override void initRange (VentBackend.VentModeID mode, ref float min, ref float max, ref VentBackend.ControlOffMode offMode)
		{
			min = 0.0f;
			max = 100.0f;
			offMode = VentBackend.ControlOffMode.NONE;
		}
	}

	protected class CpETS : ControlledNumberParameter
	{
	}


	protected class CpOxygen : ControlledNumberParameter
	{
	}


	/// <summary>
	/// Minimum is PEEP plus 5: PEEP 8 gives a minimum of 13.
	/// </summary>
	protected class CpPasvlimit : ControlledNumberParameter
	{
		public override bool _reloadDynamicLimits (VentBackend.VentConfigTimingPhilosophy vctp, VentBackend.VentModeID mode, bool backup, ControlledNumberParameter.Range range)
		{
			return range.setDynamicMin (0, m_siblings [(int)VentBackend.ModeControlID.PEEP_MBAR].GetCurrentValueFloat () + 5.0f);
		}
	}

	protected class CpPcontrol : ControlledNumberParameter
	{
	}


	/// <summary>
	/// In DUOPAP, PEEP is capped by two bounds: slot 0 at PHIGH_DUOPAP's LowerValue and slot 1 at
	/// PRESSURE_HIGH minus 15, so a high limit of 40 caps PEEP at 25. In other modes the cap is
	/// PASV_LIMIT minus 5, set only when TryGetOtherActiveValue finds that limit.
	/// </summary>
	protected class CpPEEP : ControlledNumberParameter
	{
		public override bool _reloadDynamicLimits (VentBackend.VentConfigTimingPhilosophy vctp, VentBackend.VentModeID mode, bool backup, ControlledNumberParameter.Range range)
		{
			if (mode == VentBackend.VentModeID.DUOPAP) {
				bool invalid = range.setDynamicMax (0, m_siblings [(int)VentBackend.ModeControlID.PHIGH_DUOPAP_MBAR].LowerValue ());
				invalid |= range.setDynamicMax (1, m_siblings [(int)VentBackend.ModeControlID.PRESSURE_HIGH_MBAR].GetCurrentValueFloat () - 15.0f);
				return invalid;
			}
			float pasvHigh = 0.0f;
			if (TryGetOtherActiveValue (VentBackend.ModeControlID.PASV_LIMIT_MBAR, ref pasvHigh)) {
				return range.setDynamicMax (0, pasvHigh - 5.0f);
			}
			return false;
		}
	}

	/// <summary>
	/// PHIGH's minimum follows PLOW's HigherValue, while CpPlow_APRV caps PLOW at PHIGH's
	/// LowerValue, so each bounds the other.
	/// </summary>
	protected class CpPhigh_APRV : ControlledNumberParameter
	{
		public override bool _reloadDynamicLimits (VentBackend.VentConfigTimingPhilosophy vctp, VentBackend.VentModeID mode, bool backup, ControlledNumberParameter.Range range)
		{
			return range.setDynamicMin (0, m_siblings [(int)VentBackend.ModeControlID.PLOW_APRV_MBAR].HigherValue ());
		}
	}

	protected class CpPhigh_DuoPAP : ControlledNumberParameter
	{
		public override bool _reloadDynamicLimits (VentBackend.VentConfigTimingPhilosophy vctp, VentBackend.VentModeID mode, bool backup, ControlledNumberParameter.Range range)
		{
			return range.setDynamicMin (0, m_siblings [(int)VentBackend.ModeControlID.PEEP_MBAR].HigherValue ());
		}
	}

	protected class CpPinsp : ControlledNumberParameter
	{
	}


	/// <summary>
	/// Slot 1 caps PLOW at the high pressure alarm limit minus 15.
	/// </summary>
	protected class CpPlow_APRV : ControlledNumberParameter
	{
		public override bool _reloadDynamicLimits (VentBackend.VentConfigTimingPhilosophy vctp, VentBackend.VentModeID mode, bool backup, ControlledNumberParameter.Range range)
		{
			bool invalid = range.setDynamicMax (0, m_siblings [(int)VentBackend.ModeControlID.PHIGH_APRV_MBAR].LowerValue ());
			invalid |= range.setDynamicMax (1, m_siblings [(int)VentBackend.ModeControlID.PRESSURE_HIGH_MBAR].GetCurrentValueFloat () - 15.0f);
			return invalid;
		}
	}

	/// <summary>
	/// Ramp maximum in two slots. Slot 0 is 200 in the listed modes. Slot 1 is a third of the
	/// inspiratory time in ms: THOCH or TI of 1.2 s gives 400; with I:E it is inspiratory fraction
	/// × 20000 / rate, so 0.5 at rate 20 gives 500. A rate at or below 0 returns before slot 1 is
	/// set.
	/// </summary>
	protected class CpPramp : ControlledNumberParameter
	{
		public override bool _reloadDynamicLimits (VentBackend.VentConfigTimingPhilosophy vctp, VentBackend.VentModeID mode, bool backup, ControlledNumberParameter.Range range)
		{
			bool invalid_min = false;
			if (mode == VentBackend.VentModeID.SPONT || mode == VentBackend.VentModeID.NIV || mode == VentBackend.VentModeID.ASV
				|| mode == VentBackend.VentModeID.IASV || mode == VentBackend.VentModeID.SIMV || mode == VentBackend.VentModeID.NIV_ST) {
				invalid_min = range.setDynamicMax (0, 200.0f);
			}
			float pramp_max = 200.0f;
			if (TryGetOtherActiveValue (VentBackend.ModeControlID.THOCH_SEC, ref pramp_max)
				|| TryGetOtherActiveValue (VentBackend.ModeControlID.TI_SEC, ref pramp_max)) {
				pramp_max *= 333.333f;
			} else if (TryGetOtherActiveValue (VentBackend.ModeControlID.I_2_E, ref pramp_max)) {
				float rate = m_siblings [(int)VentBackend.ModeControlID.RATE_BPM].GetCurrentValueFloat ();
				if (rate <= 0) {
					return false;
				}
				pramp_max = CpI_2_E.Control2InspiratoryFraction (pramp_max) * 20000 / rate;
			}
			// otherwise the fallback for calculated pramp max has been initialized
			invalid_min |= range.setDynamicMax (1, pramp_max);
			return invalid_min;
		}
	}

	protected class CpPercent_MinVol : ControlledNumberParameter
	{
	}


	protected class CpPsupport : ControlledNumberParameter
	{
	}


	/// <summary>
	/// Rate limits; backup selects the backup VT, I:E and TI siblings. The volume-controlled
	/// branches bound the cycle needed to deliver VE = VT × 2 at the allowed flows; other modes
	/// bound it by the inspiration plus a minimum expiration.
	/// </summary>
	protected class CpRate : ControlledNumberParameter
	{
		public override bool _reloadDynamicLimits (VentBackend.VentConfigTimingPhilosophy vctp, VentBackend.VentModeID mode, bool backup, ControlledNumberParameter.Range range)
		{
			VentBackend.ModeControlID cid_Vt = backup ? VentBackend.ModeControlID.BACKUP_VT_ML : VentBackend.ModeControlID.VT_ML;
			VentBackend.ModeControlID cid_I2E = backup ? VentBackend.ModeControlID.BACKUP_I_2_E : VentBackend.ModeControlID.I_2_E;
			VentBackend.ModeControlID cid_Ti = backup ? VentBackend.ModeControlID.BACKUP_TI_SEC : VentBackend.ModeControlID.TI_SEC;
			bool invalid_max = false;
			if (VentBackend.VentModeIDExtension.ModeIsVolumeControlled (mode)) {
				float valFF = Factor_FlowPattern (m_siblings) * Factor_Sigh (m_siblings);
				// VT 500 (VE 1000) at PEAK_FLOW 60 (QTI 1000) flows for 1 s. With TIP 0.5 the
				// cycle is max(1.7, 1.875) = 1.875, within 1.5 + 0.8, so the maximum rate is 32.
				if (vctp == VentBackend.VentConfigTimingPhilosophy.PEAKFLOW_TIP) {
					float Q = m_siblings [(int)VentBackend.ModeControlID.TIP_SEC].GetCurrentValueFloat ();
					float QTI = m_siblings [(int)VentBackend.ModeControlID.PEAK_FLOW].GetCurrentValueFloat () * 100.0f / 6.0f;
					float VE = m_siblings [(int)cid_Vt].GetCurrentValueFloat () * valFF;
					float TI = VE / QTI;
					float btot = Mathf.Max (TI + Q + 0.2f, (TI + Q) / 0.8f);
					btot = Mathf.Min (btot, TI + Q + 0.8f);
					invalid_max |= range.setDynamicMax (0, 60.0f / btot);
				} else if (vctp == VentBackend.VentConfigTimingPhilosophy.I2E_PAUSE) {
					float fIE = CpI_2_E.Control2InspiratoryFraction (m_siblings [(int)cid_I2E].GetCurrentValueFloat ());
					float TINSPP = m_siblings [(int)VentBackend.ModeControlID.PLATEAU_PC].GetCurrentValueFloat () / 100.0f;
					float VE = m_siblings [(int)cid_Vt].GetCurrentValueFloat () * valFF;
					float QMIN = Mathf.Max (0.1f, VE / QPEAK_MAX);
					float TMIN = VE / QPEAK_MIN;
					float TIMIN = Mathf.Max (0.0f, fIE - TINSPP);
					invalid_max |= range.setDynamicMin (0, 60.0f * TIMIN / TMIN);
					invalid_max |= range.setDynamicMax (0, 60.0f * TIMIN / QMIN);
				} else {
					float TI = m_siblings [(int)cid_Ti].GetCurrentValueFloat ();
					float TINSPP = m_siblings [(int)VentBackend.ModeControlID.PLATEAU_PC].GetCurrentValueFloat () / 100.0f;
					float btot = Mathf.Min ((TI + 0.8f) / (1.0f - TINSPP), Mathf.Max ((TI + 0.2f) / (1.0f - TINSPP), TI / (0.8f - TINSPP)));
					invalid_max |= range.setDynamicMax (0, 60.0f / btot);
				}
			} else {
				float btot;
				// With I:E in use the cycle must fit both phases: fractional I:E 0.5 gives
				// max(0.3, 0.3) = 0.3 s and a maximum rate of 200.
				if (ControlledParameterStateExtension.IsActiveOrPreset (m_siblings [(int)cid_I2E].State)) {
					float i_e = CpI_2_E.Control2Fractional (m_siblings [(int)cid_I2E].GetCurrentValueFloat ());
					btot = Mathf.Max (0.2f + 0.2f * i_e, 0.1f + 0.1f / i_e);
				} else {
					float tmin;
					if (mode == VentBackend.VentModeID.DUOPAP) {
						tmin = 0.2f;
					} else {
						// Otherwise the minimum expiration is a fifth of the longest cycle (60
						// over the range minimum), clamped to 0.2..0.8. A minimum rate of 5 gives
						// 12 s and so 0.8; with TI 1 the maximum rate is 60 / 1.8 = 33.3.
						float rate_max = 60.0f / range.Min;
						if (mode == VentBackend.VentModeID.APVSIMV || mode == VentBackend.VentModeID.DUOPAP) {
							rate_max = Mathf.Min (4.0f, rate_max);
						}
						tmin = Mathf.Max (0.2f, System.Math.Min (0.8f, 0.2f * rate_max));
					}
					float TI;
					if (ControlledParameterStateExtension.IsActiveOrPreset (m_siblings [(int)VentBackend.ModeControlID.THOCH_SEC].State)) {
						TI = m_siblings [(int)VentBackend.ModeControlID.THOCH_SEC].GetCurrentValueFloat ();
					} else {
						TI = m_siblings [(int)VentBackend.ModeControlID.TI_SEC].GetCurrentValueFloat ();
					}
					btot = TI + tmin;
				}
				invalid_max |= range.setDynamicMax (0, 60.0f / btot);
			}
			return invalid_max;
		}
	}


	protected class CpTI : ControlledNumberParameter
	{
		/// <summary>
		/// TI is dropped in modes that regard the timing philosophy when that philosophy is
		/// I2E_PAUSE, where I:E sets the timing instead.
		/// </summary>
		public override bool ControlsMode (VentBackend.VentConfigTimingPhilosophy vctp, VentBackend.VentModeID mode)
		{
			return base.ControlsMode (vctp, mode)
				&& (!VentBackend.VentModeIDExtension.RegardTimingPhilosophy (mode) || (vctp != VentBackend.VentConfigTimingPhilosophy.I2E_PAUSE));
		}

		/// <summary>
		/// A rate at or below 0 leaves the range untouched. Volume modes keep TI between the
		/// shortest flow time (at least 0.1) and the smaller of the longest flow time and the cycle
		/// minus plateau minus a minimum expiration: rate 15, 10 % plateau and VT 500 give 0.308 to
		/// min(60, 3.6 - 0.8) = 2.8. Other modes only cap TI at the cycle minus that expiration.
		/// </summary>
		public override bool _reloadDynamicLimits (VentBackend.VentConfigTimingPhilosophy vctp, VentBackend.VentModeID mode, bool backup, ControlledNumberParameter.Range range)
		{
			bool invalid_min = false;
			float rate = m_siblings [(int)VentBackend.ModeControlID.RATE_BPM].GetCurrentValueFloat ();
			if (rate <= 0) {
				return false;
			}
			float btot = 60.0f / rate;
			float btot2 = btot;
			if (VentBackend.VentModeIDExtension.ModeIsVolumeControlled (mode)) {
				float VE = m_siblings [(int)VentBackend.ModeControlID.VT_ML].GetCurrentValueFloat () * Factor_FlowPattern (m_siblings) * Factor_Sigh (m_siblings);
				float TINSP = m_siblings [(int)VentBackend.ModeControlID.PLATEAU_PC].GetCurrentValueFloat () / 100.0f;
				btot2 = Mathf.Min (4.0f, btot2);
				float tmin = Mathf.Min (0.8f, Mathf.Max (0.2f, 0.2f * btot2));
				invalid_min |= range.setDynamicMin (0, Mathf.Max (VE / QPEAK_MAX, 0.1f));
				invalid_min |= range.setDynamicMax (0, Mathf.Min (VE / QPEAK_MIN, btot * (1.0f - TINSP) - tmin));
			} else {
				if (mode == VentBackend.VentModeID.APVSIMV) {
					btot2 = Mathf.Min (4.0f, btot2);
				}
				float tmin = Mathf.Min (0.8f, Mathf.Max (0.2f, 0.2f * btot2));
				invalid_min |= range.setDynamicMax (0, btot - tmin);
			}
			return invalid_min;
		}
	}

	protected class CpI_2_E : ControlledNumberParameter
	{
		/// <summary>
		/// Control form to fractional I:E. 0 means 1:1; c above 0 means (1 + c):1, so 1 gives 2; c
		/// below 0 means 1:(1 - c), so -1 gives 0.5. Values below MINIMUM_VALID pass through
		/// unchanged.
		/// </summary>
		public static float Control2Fractional (float i2e_ctl)
		{
			if (i2e_ctl < MINIMUM_VALID) {
				return i2e_ctl;
			}
			if (i2e_ctl >= 0)
				return 1.0f + i2e_ctl;
			else
				return 1.0f / (1.0f - i2e_ctl);
		}

		/// <summary>
		/// Inverse of Control2Fractional: 0.5 gives -1 and 2 gives 1.
		/// </summary>
		public static float Fractional2Control (float i2e_fract)
		{
			if (i2e_fract < MINIMUM_VALID) {
				return i2e_fract;
			}
			if (i2e_fract < 1.0f)
				return 1.0f - 1.0f / i2e_fract;
			else
				return i2e_fract - 1.0f;
		}

		/// <summary>
		/// Share of the cycle spent in inspiration: 0.5 gives 1/3 and 2 gives 2/3.
		/// </summary>
		public static float Fractional2InspiratoryFraction (float i2e_fract)
		{
			return 1.0f - 1.0f / (1.0f + i2e_fract);
		}

		public static float Control2InspiratoryFraction (float ie_ctl)
		{ return Fractional2InspiratoryFraction (Control2Fractional (ie_ctl)); }

		/// <summary>
		/// Share spent in expiration: 0.5 gives 2/3.
		/// </summary>
		public static float ExpiratoryFraction (float i2e_fract)
		{
			return 1.0f / (1.0f + i2e_fract);
		}

		/// <summary>
		/// I:E applies only under the I2E_PAUSE philosophy.
		/// </summary>
		public override bool ControlsMode (VentBackend.VentConfigTimingPhilosophy vctp, VentBackend.VentModeID mode)
		{
			return base.ControlsMode (vctp, mode) && (vctp == VentBackend.VentConfigTimingPhilosophy.I2E_PAUSE);
		}

		/// <summary>
		/// Shows the control form as a ratio with one decimal in invariant culture: 1.5 shows
		/// 2.5:1, -2 shows 1:3.0 and 0 shows 1:1.
		/// </summary>
		public override string FormatValue (float value)
		{
			if (value < MINIMUM_VALID) {
				return INVALID_VALUE_DISPLAY;
			} else if (value > 0) {
				return (value += 1.0f).ToString ("0.0", CultureInfo.InvariantCulture) + ":1";
			} else if (value < 0) {
				return "1:" + (1.0f - value).ToString ("0.0", CultureInfo.InvariantCulture);
			} else {
				return "1:1";
			}
		}

		/// <summary>
		/// Limits are computed as fractional I:E and converted back to control form. In volume
		/// modes the minimum lets the shortest flow time plus the plateau fit, and the maximum
		/// keeps a minimum expiration and the longest flow time. Rate 15, 10 % plateau and VT 500
		/// give a minimum of 0.215 (control -3.65) and a maximum of min(4, 2.333) (control 1.333).
		/// </summary>
		public override bool _reloadDynamicLimits (VentBackend.VentConfigTimingPhilosophy vctp, VentBackend.VentModeID mode, bool backup, ControlledNumberParameter.Range range)
		{
			float rate = m_siblings [(int)VentBackend.ModeControlID.RATE_BPM].GetCurrentValueFloat ();
			if (rate <= 0) {
				return false;
			}
			bool invalid_min = false;
			float btot = 60.0f / rate;

			if (VentBackend.VentModeIDExtension.ModeIsVolumeControlled (mode)) {
				float TIp = Mathf.Min (btot, 4.0f);
				float tmin = Mathf.Min (0.8f, Mathf.Max (0.2f, 0.2f * TIp));
				float TINSP = m_siblings [(int)VentBackend.ModeControlID.PLATEAU_PC].GetCurrentValueFloat () / 100.0f;
				float TMIN = btot * TINSP;
				float VE = m_siblings [(int)VentBackend.ModeControlID.VT_ML].GetCurrentValueFloat () * Factor_FlowPattern (m_siblings) * Factor_Sigh (m_siblings);
				float QMIN = Mathf.Max (0.1f, VE / QPEAK_MAX);
				float TEye = Mathf.Min (btot - tmin - TMIN, VE / QPEAK_MIN);
				float i2e_min = (QMIN + TMIN) / (btot - QMIN - TMIN);
				float i2e_max = System.Math.Min ((btot - tmin) / tmin, TEye / (btot - TEye));
				invalid_min |= range.setDynamicMin (0, Fractional2Control (i2e_min));
				invalid_min |= range.setDynamicMax (0, Fractional2Control (i2e_max));
			} else {
				// Other modes: the shorter phase lasts at least 0.1 s, or 0.2 s above rate 80, and
				// the longer at most 12 s and the cycle minus 0.2. Rate 20 gives fractional 0.0345
				// to 14, which are controls -28 to 13.
				float tmin = (rate > 80) ? 0.2f : 0.1f;
				float tmax = Mathf.Min (12.0f, btot - 0.2f);
				invalid_min |= range.setDynamicMin (0, Fractional2Control (tmin / (btot - tmin)));
				invalid_min |= range.setDynamicMax (0, Fractional2Control (tmax / (btot - tmax)));
			}

			return invalid_min;
		}
	}

	protected class CpVT : ControlledNumberParameter
	{
		/// <summary>
		/// VT range from flow × time, divided by the factor 2. Under PEAKFLOW_TIP the flow may last
		/// from 0.1 s up to the cycle minus TIP minus a minimum expiration: rate 15, TIP 0.5 and
		/// PEAK_FLOW 60 give 2.7 s and a range of 50 to 1350. TIP is read as an edit value.
		/// </summary>
		public override bool _reloadDynamicLimits (VentBackend.VentConfigTimingPhilosophy vctp, VentBackend.VentModeID mode, bool backup, ControlledNumberParameter.Range range)
		{
			float rate = m_siblings [(int)VentBackend.ModeControlID.RATE_BPM].GetCurrentValueFloat ();
			if (rate <= 0) {
				return false;
			}
			bool invalid_min = false;
			float btot = 60.0f / rate;

			// The formulas are the inverted formulas to calculate necessary flows for given volumes and parameters

			float QMIN, QMAX, valFF = Factor_FlowPattern (m_siblings) * Factor_Sigh (m_siblings);
			if (vctp == VentBackend.VentConfigTimingPhilosophy.PEAKFLOW_TIP) {
				float Q = m_siblings [(int)VentBackend.ModeControlID.TIP_SEC].GetCurrentEditValueFloat ();
				float QTI = m_siblings [(int)VentBackend.ModeControlID.PEAK_FLOW].GetCurrentValueFloat () * 100.0f / 6.0f;
				float btot2 = Mathf.Min (0.8f, Mathf.Max (0.2f, 0.2f * Mathf.Min (btot, 4.0f)));
				float pause = btot - btot2 - Q;
				QMIN = (0.1f * QTI) / valFF;
				QMAX = (pause * QTI) / valFF;
			} else if (vctp == VentBackend.VentConfigTimingPhilosophy.I2E_PAUSE) {
				float TI = CpI_2_E.Control2InspiratoryFraction (m_siblings [(int)VentBackend.ModeControlID.I_2_E].GetCurrentEditValueFloat ()) * btot;
				float TB = TI - btot * (m_siblings [(int)VentBackend.ModeControlID.PLATEAU_PC].GetCurrentValueFloat () / 100.0f);
				QMIN = (TB * QPEAK_MIN) / valFF;
				QMAX = (TB * QPEAK_MAX) / valFF;
			} else {
				float TI = m_siblings [(int)VentBackend.ModeControlID.TI_SEC].GetCurrentValueFloat ();
				float TB = TI - btot * (m_siblings [(int)VentBackend.ModeControlID.PLATEAU_PC].GetCurrentValueFloat () / 100.0f);
				QMIN = (TB * QPEAK_MIN) / valFF;
				QMAX = (TB * QPEAK_MAX) / valFF;
			}

			invalid_min |= range.setDynamicMin (0, QMIN);
			invalid_min |= range.setDynamicMax (0, QMAX);

			return invalid_min;
		}
	}


	protected class CpFlow_trigger : ControlledNumberParameter
	{
	}


	protected class CpP_trigger : ControlledNumberParameter
	{
	}


	protected class CpPause : ControlledNumberParameter
	{
		public override bool ControlsMode (VentBackend.VentConfigTimingPhilosophy vctp, VentBackend.VentModeID mode)
		{
			// The plateau percentage is not used under PEAKFLOW_TIP, where TIP_SEC sets the pause.
			return base.ControlsMode (vctp, mode) && !(vctp == VentBackend.VentConfigTimingPhilosophy.PEAKFLOW_TIP);
		}

		public override bool _reloadDynamicLimits (VentBackend.VentConfigTimingPhilosophy vctp, VentBackend.VentModeID mode, bool backup, ControlledNumberParameter.Range range)
		{
			bool invalid_max = false;
			float rate = m_siblings [(int)VentBackend.ModeControlID.RATE_BPM].GetCurrentValueFloat ();
			if (rate <= 0) {
				return false;
			}
			float btot = 60.0f / rate;

			// The formulas are the inverted formulas to calculate necessary falls for minimum/maximum flow settings and given volume and I:E

			if (vctp == VentBackend.VentConfigTimingPhilosophy.I2E_PAUSE) {
				// Rate 15, an I:E control of -1 and VT 500 give TI 1.333, so the plateau may reach
				// 100 × (1.333 - 0.308) / 4 = 25.6 %. The minimum uses the longest flow time of 60
				// s and comes out far below 0.
				float VE = m_siblings [(int)VentBackend.ModeControlID.VT_ML].GetCurrentValueFloat () * Factor_FlowPattern (m_siblings) * Factor_Sigh (m_siblings);
				float QMIN = Mathf.Max (0.1f, VE / QPEAK_MAX);
				float QMAX = VE / QPEAK_MIN;
				float TI = btot * CpI_2_E.Control2InspiratoryFraction (m_siblings [(int)VentBackend.ModeControlID.I_2_E].GetCurrentEditValueFloat ());
				invalid_max |= range.setDynamicMin (0, 100.0f * (TI - QMAX) / btot);
				invalid_max |= range.setDynamicMax (0, 100.0f * (TI - QMIN) / btot);
			} else {
				float TI = m_siblings [(int)VentBackend.ModeControlID.TI_SEC].GetCurrentValueFloat ();
				float btot2 = Mathf.Min (4.0f, btot);
				float TIec = Mathf.Min (0.8f, Mathf.Max (0.2f, 0.2f * btot2));
				invalid_max |= range.setDynamicMax (0, 100.0f * (1.0f - (TIec + TI) / btot));
			}

			return invalid_max;
		}
	}


	protected class CpFlow : ControlledNumberParameter
	{
	}


	protected class CpTip : ControlledNumberParameter
	{
		public override bool ControlsMode (VentBackend.VentConfigTimingPhilosophy vctp, VentBackend.VentModeID mode)
		{
			// TIP applies only under PEAKFLOW_TIP.
			return base.ControlsMode (vctp, mode) && (vctp == VentBackend.VentConfigTimingPhilosophy.PEAKFLOW_TIP);
		}

		public override bool _reloadDynamicLimits (VentBackend.VentConfigTimingPhilosophy vctp, VentBackend.VentModeID mode, bool backup, ControlledNumberParameter.Range range)
		{
			float rate = m_siblings [(int)VentBackend.ModeControlID.RATE_BPM].GetCurrentValueFloat ();
			if (rate <= 0) {
				return false;
			}
			bool invalid_max = false;
			float btot = 60.0f / rate;

			// The formulas are the inverted formulas to calculate necessary falls for minimum/maximum flow settings and given volume and I:E

			float VE = m_siblings [(int)VentBackend.ModeControlID.VT_ML].GetCurrentValueFloat () * Factor_FlowPattern (m_siblings) * Factor_Sigh (m_siblings);
			float QTI = m_siblings [(int)VentBackend.ModeControlID.PEAK_FLOW].GetCurrentValueFloat () * 100.0f / 6.0f;
			float TIp = VE / QTI;
			float btot2 = Mathf.Min (0.8f, Mathf.Max (0.2f, 0.2f * Mathf.Min (4.0f, btot)));
			// TIP may use what remains of the cycle after the flow time and a minimum expiration:
			// VT 500, PEAK_FLOW 60 and rate 15 give 4 - 1 - 0.8 = 2.2.
			invalid_max |= range.setDynamicMax (0, btot - TIp - btot2);

			return invalid_max;
		}
	}


	protected class CpFlow_pattern : ControlledEnumParameter
	{
		// 1.5707964 PI/2 = 1.5707963267948966192313216916398
		public static float[] PatternFactors = { (float)Math.PI / 2.0f, 1.0f, 1.3333f, 2.0f };
	}


	/// <summary>
	/// Peak flow must deliver VE within the cycle minus TIP and a minimum expiration, and in no
	/// less than 0.1 s. VE 1000, rate 15 and TIP 0.5 give 1000 / 2.7 = 370.4 up to 10000.
	/// </summary>
	protected class CpPeak_flow : ControlledNumberParameter
	{
		public override bool _reloadDynamicLimits (VentBackend.VentConfigTimingPhilosophy vctp, VentBackend.VentModeID mode, bool backup, ControlledNumberParameter.Range range)
		{
			float rate = m_siblings [(int)VentBackend.ModeControlID.RATE_BPM].GetCurrentValueFloat ();
			if (rate <= 0) {
				return false;
			}
			bool invalid_min = false;
			float btot = 60.0f / rate;

			// The formulas are the inverted formulas to calculate necessary flows for minimum/maximum times to have and given volumes

			float VE = m_siblings [(int)VentBackend.ModeControlID.VT_ML].GetCurrentValueFloat () * Factor_FlowPattern (m_siblings) * Factor_Sigh (m_siblings);
			float Q = m_siblings [(int)VentBackend.ModeControlID.TIP_SEC].GetCurrentValueFloat ();
			float btot2 = Mathf.Min (4.0f, btot);
			float tiec = Mathf.Min (0.8f, Mathf.Max (0.2f, 0.2f * btot2));
			float TI = btot - tiec - Q;
			invalid_min |= range.setDynamicMin (0, VE / TI);
			invalid_min |= range.setDynamicMax (0, VE / 0.1f);

			return invalid_min;
		}
	}


	protected class CpT_low : ControlledNumberParameter
	{
		/// <summary>
		/// APRTLOW may take at most 60 s minus THOCH: THOCH 2 allows 58.
		/// </summary>
		public override bool _reloadDynamicLimits (VentBackend.VentConfigTimingPhilosophy vctp, VentBackend.VentModeID mode, bool backup, ControlledNumberParameter.Range range)
		{
			return range.setDynamicMax (0, 60.0f - m_siblings [(int)VentBackend.ModeControlID.THOCH_SEC].GetCurrentValueFloat ());
		}
	}


	protected class CpT_high : ControlledNumberParameter
	{
		/// <summary>
		/// With APRTLOW active, THOCH gets the rest of 60 s; otherwise it gets the cycle minus 0.2,
		/// so rate 12 allows 4.8. A rate below MINIMUM_VALID leaves the range untouched.
		/// </summary>
		public override bool _reloadDynamicLimits (VentBackend.VentConfigTimingPhilosophy vctp, VentBackend.VentModeID mode, bool backup, ControlledNumberParameter.Range range)
		{
			float TIec;
			float Tlow = 0.0f;
			if (TryGetOtherActiveValue (VentBackend.ModeControlID.APRTLOW_SEC, ref Tlow)) {
				TIec = 60.0f - Tlow;
			} else {
				float rate = m_siblings [(int)VentBackend.ModeControlID.RATE_BPM].GetCurrentValueFloat ();
				if (rate < MINIMUM_VALID) {
					return false;
				}
				TIec = 60.0f / rate - 0.2f;
			}
			return range.setDynamicMax (0, TIec);
		}
	}


	protected class CpTI_max : ControlledNumberParameter
	{
	}


	protected class CpTarget_shift_SpO2 : ControlledNumberParameter
	{
	}


	protected class CpTarget_shift_etCO2 : ControlledNumberParameter
	{
	}


	protected class CpPercentMinVol_Mode : ControlledEnumParameter
	{
	}


	protected class CpPEEP_Mode : ControlledEnumParameter
	{
	}


	protected class CpOxygen_Mode : ControlledEnumParameter
	{
	}


	protected class CpPatient_Condition : ControlledEnumParameter
	{
	}


	protected class CpQuick_Wean : ControlledEnumParameter
	{
	}


	protected class CpAuto_recruitment : ControlledEnumParameter
	{
	}


	protected class CpHigh_PEEP_limit : ControlledNumberParameter
	{
	}


	protected class CpLow_PEEP_limit : ControlledNumberParameter
	{
	}


	protected class CpMin_Oxygen : ControlledNumberParameter
	{
	}


	protected class CpAutomatic_SBT : ControlledEnumParameter
	{
	}


	protected class CpSBT_Time_after : ControlledNumberParameter
	{
	}


	protected class CpSBT_Time_before : ControlledNumberParameter
	{
	}


	protected class CpTime_before_starting_SBT : ControlledNumberParameter
	{
	}


	protected class CpTime_between_2_SBTs : ControlledNumberParameter
	{
	}


	protected class CpPsupport_max : ControlledNumberParameter
	{
	}


	protected class CpPtop : ControlledNumberParameter
	{
	}


	protected class CpEnd_PEEP : ControlledNumberParameter
	{
	}


	protected class CpPstart : ControlledNumberParameter
	{
	}


	protected class CpRamp_speed : ControlledNumberParameter
	{
	}


	protected class CpTpause : ControlledNumberParameter
	{
	}


	protected class CpApnea_backup : ControlledEnumParameter
	{
	}


	/// <summary>
	/// The alarm limit pairs start here. Each high limit's minimum follows its low partner's
	/// HigherValue, each low limit's maximum follows its high partner's LowerValue, and
	/// onModeControlChanged reloads the partner after a user change.
	/// </summary>
	protected class CpExpMinVol_high : ControlledNumberParameter
	{
		public override bool _reloadDynamicLimits (VentBackend.VentConfigTimingPhilosophy vctp, VentBackend.VentModeID mode, bool backup, ControlledNumberParameter.Range range)
		{
			return range.setDynamicMin (0, m_siblings [(int)VentBackend.ModeControlID.MONVOL_LOW].HigherValue ());
		}
	}


	protected class CpExpMinVol_low : ControlledNumberParameter
	{
		public override bool _reloadDynamicLimits (VentBackend.VentConfigTimingPhilosophy vctp, VentBackend.VentModeID mode, bool backup, ControlledNumberParameter.Range range)
		{
			return range.setDynamicMax (0, m_siblings [(int)VentBackend.ModeControlID._LIMITS_FIRST].LowerValue ());
		}
	}


	protected class CpfTotal_high : ControlledNumberParameter
	{
		public override bool _reloadDynamicLimits (VentBackend.VentConfigTimingPhilosophy vctp, VentBackend.VentModeID mode, bool backup, ControlledNumberParameter.Range range)
		{
			return range.setDynamicMin (0, m_siblings [(int)VentBackend.ModeControlID.RATE_LOW].HigherValue ());
		}
	}


	protected class CpfTotal_low : ControlledNumberParameter
	{
		public override bool _reloadDynamicLimits (VentBackend.VentConfigTimingPhilosophy vctp, VentBackend.VentModeID mode, bool backup, ControlledNumberParameter.Range range)
		{
			return range.setDynamicMax (0, m_siblings [(int)VentBackend.ModeControlID.RATE_HIGH].LowerValue ());
		}
	}


	protected class CpVt_high : ControlledNumberParameter
	{
		public override bool _reloadDynamicLimits (VentBackend.VentConfigTimingPhilosophy vctp, VentBackend.VentModeID mode, bool backup, ControlledNumberParameter.Range range)
		{
			return range.setDynamicMin (0, m_siblings [(int)VentBackend.ModeControlID.VT_LOW].HigherValue ());
		}
	}


	protected class CpVt_low : ControlledNumberParameter
	{
		public override bool _reloadDynamicLimits (VentBackend.VentConfigTimingPhilosophy vctp, VentBackend.VentModeID mode, bool backup, ControlledNumberParameter.Range range)
		{
			return range.setDynamicMax (0, m_siblings [(int)VentBackend.ModeControlID.VT_HIGH].LowerValue ());
		}
	}


	protected class CpPetCO2_high : ControlledNumberParameter
	{
		public override bool _reloadDynamicLimits (VentBackend.VentConfigTimingPhilosophy vctp, VentBackend.VentModeID mode, bool backup, ControlledNumberParameter.Range range)
		{
			return range.setDynamicMin (0, m_siblings [(int)VentBackend.ModeControlID.PETCO2_LOW].HigherValue ());
		}
	}


	protected class CpPetCO2_low : ControlledNumberParameter
	{
		public override bool _reloadDynamicLimits (VentBackend.VentConfigTimingPhilosophy vctp, VentBackend.VentModeID mode, bool backup, ControlledNumberParameter.Range range)
		{
			return range.setDynamicMax (0, m_siblings [(int)VentBackend.ModeControlID.PETCO2_HIGH].LowerValue ());
		}
	}


	/// <summary>
	/// Besides its low partner, PRESSURE_HIGH is read by CpPEEP and CpPlow_APRV, which is why a
	/// change to it reloads those as well.
	/// </summary>
	protected class CpPressure_high : ControlledNumberParameter
	{
		public override bool _reloadDynamicLimits (VentBackend.VentConfigTimingPhilosophy vctp, VentBackend.VentModeID mode, bool backup, ControlledNumberParameter.Range range)
		{
			return range.setDynamicMin (0, m_siblings [(int)VentBackend.ModeControlID.PRESSURE_LOW_MBAR].HigherValue ());
		}
	}


	protected class CpPressure_low : ControlledNumberParameter
	{
		public override bool _reloadDynamicLimits (VentBackend.VentConfigTimingPhilosophy vctp, VentBackend.VentModeID mode, bool backup, ControlledNumberParameter.Range range)
		{
			return range.setDynamicMax (0, m_siblings [(int)VentBackend.ModeControlID.PRESSURE_HIGH_MBAR].LowerValue ());
		}
	}


	protected class CpApnea_time : ControlledNumberParameter
	{
	}


	protected class CpSpO2_high : ControlledNumberParameter
	{
		public override bool _reloadDynamicLimits (VentBackend.VentConfigTimingPhilosophy vctp, VentBackend.VentModeID mode, bool backup, ControlledNumberParameter.Range range)
		{
			return range.setDynamicMin (0, m_siblings [(int)VentBackend.ModeControlID.SPO2_LOW_PC].HigherValue ());
		}
	}


	protected class CpSpO2_low : ControlledNumberParameter
	{
		public override bool _reloadDynamicLimits (VentBackend.VentConfigTimingPhilosophy vctp, VentBackend.VentModeID mode, bool backup, ControlledNumberParameter.Range range)
		{
			return range.setDynamicMax (0, m_siblings [(int)VentBackend.ModeControlID.SPO2_HIGH_PC].LowerValue ());
		}
	}


	protected class CpPulse_high : ControlledNumberParameter
	{
		public override bool _reloadDynamicLimits (VentBackend.VentConfigTimingPhilosophy vctp, VentBackend.VentModeID mode, bool backup, ControlledNumberParameter.Range range)
		{
			return range.setDynamicMin (0, m_siblings [(int)VentBackend.ModeControlID.PULSE_LOW_BPM].HigherValue ());
		}
	}


	protected class CpPulse_low : ControlledNumberParameter
	{
		public override bool _reloadDynamicLimits (VentBackend.VentConfigTimingPhilosophy vctp, VentBackend.VentModeID mode, bool backup, ControlledNumberParameter.Range range)
		{
			return range.setDynamicMax (0, m_siblings [(int)VentBackend.ModeControlID.PULSE_HIGH_BPM].LowerValue ());
		}
	}


	/// <summary>
	/// Filtered view over the shared control array for one mode: the preset view returns only
	/// controls in preset state, the active view only active ones, and null otherwise.
	/// ParameterLogic sets ModeID directly.
	/// </summary>
	protected class VentilationMode : IVentilationModeParameters
	{
		public VentBackend.VentModeID ModeID;

		private ParameterLogic m_Owner;
		private bool m_Preset;
		private ControlledParameter[] m_Controls;
		private VentBackend.ModeControlID m_cursor;

		public VentilationMode (ParameterLogic owner, bool preset)
		{
			m_Owner = owner;
			ModeID = VentBackend.VentModeID.VOID;
			m_Controls = m_Owner.m_Controls;
			m_Preset = preset;
		}

		/// <summary>
		/// The name is looked up by ModeID; both views hold VOID until the constructor assigns a
		/// mode.
		/// </summary>
		string IVentilationModeParameters.name { get { return VentBackend.UnityID.MODE_NAMES [(int)ModeID]; } }

		public ControlledParameter getControl (VentBackend.ModeControlID id)
		{
			ControlledParameter p = m_Controls [(int)id];
			if (m_Preset) {
				if (!ControlledParameterStateExtension.IsPreset (p.State)) {
					p = null;
				}
			} else {
				if (!ControlledParameterStateExtension.IsActive (p.State)) {
					p = null;
				}
			}
			return p;
		}

		/// <summary>
		/// Unknown ids are logged and give null.
		/// </summary>
		ControlledParameter IVentilationModeParameters.getControl (string unity_id)
		{
			try {
				return getControl (VentBackend.UnityID.ControlsHash [unity_id]);
			} catch (KeyNotFoundException) {
				Debug.LogError ("INVALID PARAMETER ID " + unity_id);
				return null;
			}
		}

		bool IVentilationModeParameters.TryGetValue (VentBackend.ModeControlID id, out ControlledParameter p)
		{
			return (p = getControl (id)) != null;
		}

		/// <summary>
		/// Unlike getControl(string), an unknown key throws here.
		/// </summary>
		bool IVentilationModeParameters.TryGetValue (string key, out ControlledParameter p)
		{
			return (p = getControl (VentBackend.UnityID.ControlsHash [key])) != null;
		}
	}

}
