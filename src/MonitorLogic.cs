/*
 * Gathers ventilator monitoring data from the backend and serves it to display and alarm
 * consumers. The backend pushes one sample per call to writeCurveData, which fills a ring of curve
 * values and ORs the sample flags into m_Flags_Accumulated, and one breath per call to
 * writePerBreathData, which updates every MonitoredParameter and the ASV status. Interval(dt) is
 * driven from outside: it advances the alarm-enable countdown and the trend sampler, feeds the
 * accumulated flags to the apnea watchdog and the tool start/end logic, then clears them. Alarm
 * and event changes are batched through begin/endUpdateDeviceEvents, so registered callbacks get
 * one OR-ed flag set per batch. The static MonitorHash map is shared by every instance.
 */
using UnityEngine; // for Event System stuff
using VentBackend;

using System;
using System.Collections.Generic;
using System.Collections; // for Event System stuff

/// <summary>
/// One instance holds all parameter, curve, trend, ASV and alarm state; the backend writes into it
/// through IVentilatorParameterDataSink, and views read it through IParameterLookup, IASVStatus and
/// IDeviceEvents.
/// </summary>
public class MonitorLogic : IParameterLookup, IVentilatorParameterDataSink, IASVStatus, IDeviceEvents {
	#region Monitor Hash and map between Monitored Params and the VentBackend Logic
	/// <summary>
	/// Maps each enum member's ToString() text to its value, so string ids from views can be
	/// resolved. It is static and filled by the first constructor only; Lookup,
	/// createTrend(string...) and GetMonitoredParam(string) all read it.
	/// </summary>
	public static Dictionary<string, VentBackend.mdl_outNum_full_set> MonitorHash;
	#endregion

	/// <summary>
	/// Volume curve value captured in OnEndInspiration, i.e. the newest Volume sample written
	/// before that event fired.
	/// </summary>
	private float f_volumeAtSOE;
	/// <summary>
	/// True from EndInspiration until the next StartInspiration; starts false.
	/// </summary>
	private bool b_isExpiring;

	public MonitorLogic() {
		// The null test means the shared map is built once; later instances reuse it unchanged.
		if (MonitorHash==null) {
			MonitorHash=new Dictionary<string, VentBackend.mdl_outNum_full_set> ();
			// The range runs from MDL_O_ETCO2 up to but not including MDL_O_SIZE, so every member
			// in that range gets an entry and the loop relies on ETCO2 being the lowest value.
			for (VentBackend.mdl_outNum_full_set i = VentBackend.mdl_outNum_full_set.MDL_O_ETCO2; i < VentBackend.mdl_outNum_full_set.MDL_O_SIZE; i++) {
				string n = i.ToString();
				MonitorHash.Add(n, i);
			} // for
		} // if

		// Indexed by the enum's integer value, so m_Params[(int)id] resolves for any id below
		// MDL_O_SIZE; slots below MDL_O_ETCO2 would stay null.
		m_Params = new MonitoredParameter[(int)VentBackend.mdl_outNum_full_set.MDL_O_SIZE];
		for(VentBackend.mdl_outNum_full_set i= VentBackend.mdl_outNum_full_set.MDL_O_ETCO2; i<VentBackend.mdl_outNum_full_set.MDL_O_SIZE; i++) {
			MonitoredParameter mp = new MonitoredParameter (i);
			m_Params [(int)i] = mp;
		} // for

		// initTrends calls enableHistory on m_Params, so the parameter array has to exist first.
		// Parameter event handlers are attached only after the event lists exist, so an alarm
		// event cannot reach empty state.
		initEvents ();
		initCurves ();
		initTrends ();

		m_ApneaWatchdog = new ApneaWatchdog (this);

		foreach (MonitoredParameter p in m_Params) {
			p.registerEventHandler (OnParameterEvent);
		}
		EventSystemExtension.StartInspiration.AddListener (OnStartInspiration);
		EventSystemExtension.EndInspiration.AddListener (OnEndInspiration);
	}

	public float VolumeAtSOE 	{
		get {
			return f_volumeAtSOE;
		}
	}

	public bool IsExpiring {
		get
		{
			return b_isExpiring;
		}
	}

	/// <summary>
	/// Marks the start of a new inspiration; VolumeAtSOE keeps its last value.
	/// </summary>
	public void OnStartInspiration() 	{
		b_isExpiring = false;
	}

	public void OnEndInspiration() 	{
		// Reads the latest written Volume sample; before any writeCurveData call this is 0.
		f_volumeAtSOE = GetCurveValue (VentCurveID.Volume);
		b_isExpiring = true;
	}

	public bool MonitorHashContainsID(string id) {
		return MonitorHash.ContainsKey (id);
	}
	
	#region Interval method
	/// <summary>
	/// Drives all time-based work; interval is in the same unit as TREND_CLOCKTIME and
	/// ALARM_SUPRESS_TIMEOUT. It consumes every flag OR-ed in by writeCurveData since the previous
	/// call and resets them at the end, so each flag reaches exactly one Interval call.
	/// </summary>
	public void Interval(float interval) {
		updateEvents(interval);
		updateTrends(interval);

		// The watchdog sees the union of all sample flags from this interval, not individual
		// samples.
		m_ApneaWatchdog.interval(interval,m_Flags_Accumulated);

		// Bit 1 of m_PressureLimited follows the backend P-limited flag; bit 2 is driven
		// separately by SetPressureLimited.
		UpdatePressureLimited
		(
			1,
			0!=(Flags_Virt_PLimited&m_Flags_Accumulated)
		);

		// The mask covers bits 0 to 11, which include ToolStarted (bit 5), ToolEnded (bit 6) and
		// PVTCancelled (bit 8); the tool-type bits 16 to 18 lie outside it and only qualify a
		// start or end.
		if(0!=(VWD_FLAGMASK_EVENTS&m_Flags_Accumulated))
		{
			// These are separate ifs, so if several tool-type bits accumulated in one interval,
			// each start event fires.
			if(0!=(Flags_Virt_ToolStarted&m_Flags_Accumulated))
			{
				if(0!=(Flags_Virt_PVTool&m_Flags_Accumulated))
				{
					EventSystemExtension.TriggerStartPVTool();
					AddDeviceEvent(new ToolStartedEvent(DeviceAlarmData.AlarmID.PVTOOL_PRESSED));
				}
				if(0!=(Flags_Virt_InspHold&m_Flags_Accumulated))
				{
					EventSystemExtension.TriggerStartInspHold();
					AddDeviceEvent(new ToolStartedEvent(DeviceAlarmData.AlarmID.INSPHOLD_PRESSED));
				}
				if(0!=(Flags_Virt_ExpHold&m_Flags_Accumulated))
				{
					EventSystemExtension.TriggerStartExpHold();
					AddDeviceEvent(new ToolStartedEvent(DeviceAlarmData.AlarmID.EXPHOLD_PRESSED));
				}
			} // ToolStarted

			/* As I understand it, an InspHold takes precedenct over a PVTool.
			 * 
			 * The below logic seeks from the end (current position in the logs) back to
			 * the sample where the tool started, in order to find out what just ended and
			 * how long it ran, and then readies the appropriate alarms.
			*/
			
			if(0!=(Flags_Virt_ToolEnded&m_Flags_Accumulated))
			{
				// m_CurveBufferAddr is the next slot to write, so decrementing first reads the
				// newest sample; from 0 it wraps to the last slot. At most one full buffer is
				// scanned.
				int i=(int)m_CurveBufferAddr;
				int ilen=m_FlagBuffer.Length;
				// t_ms counts samples stepped over before the start marker. If the marker is the
				// newest sample, t_ms is 0; if it is found on the 51st step back, 50 steps at 20
				// ms give 1000 ms, reported as 1.0 s.
				int t_ms=0;
	
				for(int j=0; j<ilen; j++)
				{
					i--;
					if(i<0)
					{
						i=(ilen-1);
					}
					uint curve_flags=m_FlagBuffer[i];
					if (0 != (Flags_Virt_ToolStarted&curve_flags)) 
					{
						// The else-if chain reports a single end event per marker, checking
						// InspHold, then ExpHold, then PVTool.
						if(0!=(Flags_Virt_InspHold&curve_flags))
						{
							EventSystemExtension.TriggerEndInspHold();
							AddDeviceEvent(new ToolEndedEvent(DeviceAlarmData.AlarmID.INSPHOLD_EXPIRED, t_ms/1000.0f));
						}
						else if(0!=(Flags_Virt_ExpHold&curve_flags))
						{
							EventSystemExtension.TriggerEndExpHold();
							AddDeviceEvent(new ToolEndedEvent(DeviceAlarmData.AlarmID.EXPHOLD_EXPIRED, t_ms/1000.0f));
						}
						else if(0!=(Flags_Virt_PVTool&curve_flags))
						{
							// Cancellation is taken from this interval's accumulated flags, not
							// from the flags stored with the start sample.
							if(0!=(Flags_Virt_PVTCancelled&m_Flags_Accumulated))
							{
								EventSystemExtension.TriggerCancelPVTool();
								AddDeviceEvent(new ToolCancelledEvent(DeviceAlarmData.AlarmID.PVTOOL_CANCELLED));
							}
							else
							{
								EventSystemExtension.TriggerEndPVTool();
								AddDeviceEvent(new ToolEndedEvent(DeviceAlarmData.AlarmID.PVTOOL_EXPIRED, t_ms/1000.0f));
							}
						}
						// The scan stops at the newest start marker; if none is found in the whole
						// buffer, no end event is reported.
						break; // for-loop jumps to end of C# for-block
					} // if tool start marker at (i)

					t_ms+=20;	// 20ms per time-quantum in the buffered curve data
				} // for
			} // ToolEnded
		}


		m_Flags_Accumulated=0;
	}
	#endregion

	#region Trends
	/// <summary>
	/// Values are used as indexes into TrendTimes, so the two must stay in the same order.
	/// </summary>
	public enum TrendTime {
		ONE_HOUR,
		SIX_HOURS,
		TWELVE_HOURS,
		ONE_DAY
	}

	/// <summary>
	/// Trend window lengths in seconds.
	/// </summary>
	private static float[] TrendTimes = {
		3600, // an hour
		21600, // six hours
		43200, // 12 hours
		86400, // 24 hours
	};


	/// <summary>
	/// The number of trend samples a view shows is window / TREND_CLOCKTIME, truncated: ONE_HOUR
	/// gives 3600/22 = 163, ONE_DAY gives 86400/22 = 3927, which fits in the 4096-slot history.
	/// Every view is flagged so its next update reports a range change; selecting the current range
	/// does nothing.
	/// </summary>
	public void selectTrendTimeRange(TrendTime range) {
		if (m_trend_timeRangeIndx != range) {
			m_trend_timeRangeIndx = range;
			m_trend_bufferRange = (int)(TrendTimes [(int)m_trend_timeRangeIndx] / TREND_CLOCKTIME);
			foreach (TrendView t in m_trend_views) {
				t.changeTimeRange = true;
			}
		}
	}

	/// <summary>
	/// Views several parameters' shared history buffers. updateTrends calls update after each trend
	/// sample; a consumer polls fetchUpdate, then calls getPlots and walks hasNext/next from the
	/// newest sample back into the past.
	/// </summary>
	class TrendView : IMonitorTrend,IMonitorTrendPlots  {
		private MonitorLogic m_owner;
		IRangeSelector m_rangeSelector;
		public MonitoredParameter[] m_params;
		private MonitorTrendUpdate m_update;
		private uint m_plot_ReadPtr;
		private float [] m_data; 
		private int m_plot_time;
		private float m_ymin,m_ymax;
		/// <summary>
		/// Starts true so the first update after creation reports a range change.
		/// </summary>
		public bool changeTimeRange=true;

		public TrendView(MonitorLogic owner, IRangeSelector rangeSelector, MonitoredParameter[] items) {
			m_owner = owner;
			m_rangeSelector = rangeSelector;
			m_params = items;
			m_data=new float[items.Length];
			m_update = MonitorTrendUpdate.changeParameter;
		}

		~TrendView() {
			m_owner.m_trend_views.Remove (this);
		}

		/// <summary>
		/// index is the trend write pointer (the next slot) and len the number of samples in the
		/// window. min and max start at +1e6 and -1e6, so any history value narrows them through
		/// getHistoryMinMax.
		/// </summary>
		public void update(uint index,int len) {
			float max = -1e6f;
			float min = 1e6f;
			foreach (MonitoredParameter mp in m_params)
				mp.getHistoryMinMax (index, len, ref min, ref max);

			// A min still near its start value means no sample lowered it; it is then set to -1e6,
			// the value max starts from.
			if (min > 999990f)
				min = -1e6f;

			bool changed = m_rangeSelector.SelectRange (min, max, out m_ymin, out m_ymax);
			// A new status is stored only while the pending one ranks below changeParameter in the
			// enum's integer order, so a pending changeParameter is not overwritten before it is
			// fetched.
			if ((int)m_update < (int)MonitorTrendUpdate.changeParameter)
				m_update =  changed||changeTimeRange?MonitorTrendUpdate.changeRange:MonitorTrendUpdate.changeData;
			changeTimeRange=false;
		}

		#region IMonitorTrend interface implementation
		/// <summary>
		/// Returns the pending status and resets it to nop, so each status is delivered once.
		/// </summary>
		MonitorTrendUpdate IMonitorTrend.fetchUpdate()
		{
			MonitorTrendUpdate r = m_update;
			m_update = MonitorTrendUpdate.nop;
			if(!(m_update.Equals(MonitorTrendUpdate.nop)))
			{
				UnityEngine.Debug.Log("FETCH UPDATE: "+(int)m_update);
			}
			return r;
		}

		/// <summary>
		/// Reads the pending status without consuming it.
		/// </summary>
		MonitorTrendUpdate IMonitorTrend.GetUpdate()
		{
			return m_update;
		}

		void IMonitorTrend.SetUpdate(MonitorTrendUpdate status)
		{
			m_update=status;
		}

		void IMonitorTrend.getYRange(out float min, out float max) {
			min = m_ymin;
			max = m_ymax;
		}

		float IMonitorTrend.getTimeRange() {
			return MonitorLogic.TrendTimes[(int)m_owner.m_trend_timeRangeIndx];
		}

		int IMonitorTrend.getNumPlots() {
			return m_params.Length;
		}

		/// <summary>
		/// Restarts iteration at the newest sample, one slot before the write pointer. With a write
		/// pointer of 0, the uint subtraction wraps to 4294967295, and 4294967295 % 4096 = 4095,
		/// the last slot, because 4096 divides 2^32.
		/// </summary>
		IMonitorTrendPlots IMonitorTrend.getPlots() {
			m_plot_time = 0;
			m_plot_ReadPtr = m_owner.m_trend_writePtr;
			m_plot_ReadPtr--;
			m_plot_ReadPtr %= (uint)MonitorLogic.TREND_BUFFER_SIZE;

			return this;
		}

		MonitoredParameter[] IMonitorTrend.getParameters() {
			return m_params;
		}
		#endregion
		string IMonitorTrend.getTime() {
			return m_owner.m_trend_timestamp;
		}

		#region IMonitorTrendPlots interface implementation
		/// <summary>
		/// m_plot_time counts samples already returned, so a full window yields m_trend_bufferRange
		/// points.
		/// </summary>
		bool IMonitorTrendPlots.hasNext() {
			return m_plot_time < m_owner.m_trend_bufferRange;
		}

		/// <summary>
		/// time is 0 for the newest sample and grows by TREND_CLOCKTIME per step back. The modulo
		/// rewraps the read pointer after the previous decrement has passed below 0. The same
		/// m_data array is returned on every call and overwritten by the next call.
		/// </summary>
		void IMonitorTrendPlots.next(out float time, out float[] y) {
			time=m_plot_time*MonitorLogic.TREND_CLOCKTIME;
			m_plot_ReadPtr %= (uint)MonitorLogic.TREND_BUFFER_SIZE;

			int i = 0;
			foreach (MonitoredParameter mp in m_params)
			{
				m_data[i] = mp.getHistoryAt(m_plot_ReadPtr);
				i++;
			}
			y = m_data;
			m_plot_time++;
			m_plot_ReadPtr--;
		}
		#endregion
	}

	private TrendTime m_trend_timeRangeIndx;
	/// <summary>
	/// Number of trend samples in the selected window, derived in selectTrendTimeRange and
	/// initTrends.
	/// </summary>
	private int m_trend_bufferRange;

	/// <summary>
	/// Next slot to write in every trend parameter's history; all histories share this one pointer.
	/// </summary>
	private uint m_trend_writePtr;
	/// <summary>
	/// Time left before the next trend sample is taken.
	/// </summary>
	float m_trend_clock;

	/// <summary>
	/// Holds the values enableHistory returned; createTrend finds ids in it by (int)id and uses the
	/// found entries to index m_Params.
	/// </summary>
	private List<int>                  m_trend_Parameters;
	private List<TrendView>			 m_trend_views;
	private string					 m_trend_timestamp;

	/// <summary>
	/// Turns on history for one parameter and records it as trend-capable; createTrend refuses any
	/// parameter not added here.
	/// </summary>
	private void addTrend(VentBackend.mdl_outNum_full_set id)
	{
		m_trend_Parameters.Add(m_Params[(int)id].enableHistory());
	}

	/// <summary>
	/// Only the parameters listed below can be trended. The default window is one hour.
	/// </summary>
	private void initTrends() {
		m_trend_clock = 0;
		m_trend_writePtr = 0;
		m_trend_Parameters = new List<int>();
		m_trend_views = new List<TrendView>();
		addTrend(VentBackend.mdl_outNum_full_set.MDL_O_ETCO2);
		addTrend(VentBackend.mdl_outNum_full_set.MDL_O_SPO2);
		addTrend(VentBackend.mdl_outNum_full_set.MDL_O_R_INSP);
		addTrend(VentBackend.mdl_outNum_full_set.MDL_O_C);
		addTrend(VentBackend.mdl_outNum_full_set.MDL_O_PMAX);
		addTrend(VentBackend.mdl_outNum_full_set.MDL_O_INTR_PEEP);
		addTrend(VentBackend.mdl_outNum_full_set.MDL_O_PULSE_OUT);
		addTrend(VentBackend.mdl_outNum_full_set.MDL_O_P_TRANSPULMONARY);
		addTrend(VentBackend.mdl_outNum_full_set.MDL_O_F_TOTAL);
		addTrend(VentBackend.mdl_outNum_full_set.MDL_O_F_CONTROL);
		addTrend(VentBackend.mdl_outNum_full_set.MDL_O_F_SPONT);
		addTrend(VentBackend.mdl_outNum_full_set.MDL_O_RC_EXP);
		addTrend(VentBackend.mdl_outNum_full_set.MDL_O_RC_INSP);
		addTrend(VentBackend.mdl_outNum_full_set.MDL_O_VT);
		addTrend(VentBackend.mdl_outNum_full_set.MDL_O_VLEAK);
		addTrend(VentBackend.mdl_outNum_full_set.MDL_O_MV_LEAK);
		addTrend(VentBackend.mdl_outNum_full_set.MDL_O_V_EXP_MIN);
		addTrend(VentBackend.mdl_outNum_full_set.MDL_O_V_EXP_MIN_S);
		addTrend(VentBackend.mdl_outNum_full_set.MDL_O_ALV_VENT);
		addTrend(VentBackend.mdl_outNum_full_set.MDL_O_OXYGEN);
		addTrend(VentBackend.mdl_outNum_full_set.MDL_O_ALV_V);
		addTrend(VentBackend.mdl_outNum_full_set.MDL_O_CO2_ELIM);
		addTrend(VentBackend.mdl_outNum_full_set.MDL_O_CO2_SLOPE);
		addTrend(VentBackend.mdl_outNum_full_set.MDL_O_F_MX_INSP);
		addTrend(VentBackend.mdl_outNum_full_set.MDL_O_F_MX_EXP);
		addTrend(VentBackend.mdl_outNum_full_set.MDL_O_P_MEAN);
		addTrend(VentBackend.mdl_outNum_full_set.MDL_O_SPO2_FIO2);
		addTrend(VentBackend.mdl_outNum_full_set.MDL_O_P_TP_I);
		addTrend(VentBackend.mdl_outNum_full_set.MDL_O_P_TP_E);
		addTrend(VentBackend.mdl_outNum_full_set.MDL_O_RSB_MONI);
		addTrend(VentBackend.mdl_outNum_full_set.MDL_O_P01);
		addTrend(VentBackend.mdl_outNum_full_set.VTESpont);
		addTrend(VentBackend.mdl_outNum_full_set.PEEP);
		addTrend(VentBackend.mdl_outNum_full_set.Cstat);
		addTrend(VentBackend.mdl_outNum_full_set.FetCO2);
		addTrend(VentBackend.mdl_outNum_full_set.VTE);
		addTrend(VentBackend.mdl_outNum_full_set.Fspont_2_Ftotal);
		addTrend(VentBackend.mdl_outNum_full_set.MDL_O_T_INSP);
		addTrend(VentBackend.mdl_outNum_full_set.MDL_O_T_EXP);
		addTrend(VentBackend.mdl_outNum_full_set.MDL_O_PTP);
		addTrend(VentBackend.mdl_outNum_full_set.MDL_O_P_PLAT);
		addTrend(VentBackend.mdl_outNum_full_set.VDaw);
		addTrend(VentBackend.mdl_outNum_full_set.MDL_O_VDS_PER_VTE);
		addTrend(VentBackend.mdl_outNum_full_set.MDL_O_V_EXP_CO2);
		addTrend(VentBackend.mdl_outNum_full_set.MDL_O_V_INSP_CO2);
		addTrend(VentBackend.mdl_outNum_full_set.PI);
		addTrend(VentBackend.mdl_outNum_full_set.PVI);
		addTrend(VentBackend.mdl_outNum_full_set.MDL_O_SPO2_QI);
		addTrend (VentBackend.mdl_outNum_full_set.Pinsp);
		m_trend_timeRangeIndx = TrendTime.ONE_HOUR;
		m_trend_bufferRange = (int)(TrendTimes [(int)m_trend_timeRangeIndx] / TREND_CLOCKTIME);
	}

	/// <summary>
	/// The clock counts down. When it reaches 0 or below it is topped up by 22 rather than reset,
	/// keeping the remainder: clock 1 with interval 3 gives -2, then 20. Only one sample is taken
	/// per call, even if interval exceeds 22.
	/// </summary>
	private void updateTrends(float interval)
	{
		m_trend_clock -= interval;	// how long it has been since last checked
		if (m_trend_clock <= 0) {
			m_trend_clock += TREND_CLOCKTIME;

			// Local wall-clock time of the newest trend sample, as hours:minutes.
			m_trend_timestamp=System.DateTime.Now.ToString("HH:mm");
			// for all parameters stored in m_trend_Parameters
			foreach(int i in m_trend_Parameters)
				// Tell the current parameter to add its value to it's historic buffer
				m_Params [i].updateHistory (m_trend_writePtr);
			// If the array index is at the end of the buffer array size,
			if (TREND_BUFFER_SIZE <= (++m_trend_writePtr))
				// Set the array index to 0
				m_trend_writePtr = 0;
			// Views are told the pointer after it has advanced, i.e. the slot the next sample will
			// use.
			foreach (TrendView tv in m_trend_views)
				tv.update (m_trend_writePtr, m_trend_bufferRange);
		}
	}

	/// <summary>
	/// Returns null if any requested id was never added by initTrends. Otherwise the view is
	/// registered so updateTrends refreshes it, and its parameters keep the requested order.
	/// </summary>
	public IMonitorTrend createTrend(IRangeSelector rangeSelector, VentBackend.mdl_outNum_full_set[] idParam)
	{
		TrendView trendView=null;
		MonitoredParameter[] items = new MonitoredParameter[idParam.Length];
		{
			bool satisfied = true;
			for (int i = 0; i < idParam.Length; i++) {
				int k = m_trend_Parameters.IndexOf((int)idParam[i]);
				if (k < 0) {
					satisfied = false;
					break;
				}
				items[i] = m_Params[m_trend_Parameters[k]];
			} // for

			if (satisfied) {
				trendView = new TrendView(this, rangeSelector, items);
				m_trend_views.Add(trendView);
			}
		}
		return trendView;
	}

	/// <summary>
	/// Resolves names through MonitorHash; any unknown name makes the result null.
	/// </summary>
	public IMonitorTrend createTrend(IRangeSelector rangeSelector, string[] idParam)
	{
		VentBackend.mdl_outNum_full_set[] ids=new VentBackend.mdl_outNum_full_set[idParam.Length];

		bool satisfied = true;
		for (int i = 0; i < idParam.Length; i++) {
			if (!MonitorHash.TryGetValue(idParam[i], out ids[i])) {
				satisfied = false;
				break;
			}
		}

		return (satisfied) ? createTrend (rangeSelector,ids) : null;
	}

	/// <summary>
	/// Wraps a single id so the array overload does the validation.
	/// </summary>
	public IMonitorTrend createTrend(IRangeSelector rangeSelector, VentBackend.mdl_outNum_full_set idParam)
	{
		VentBackend.mdl_outNum_full_set[] a = new VentBackend.mdl_outNum_full_set[] { idParam };
		return (createTrend (rangeSelector, a));
	}

	public IMonitorTrend createTrend(IRangeSelector rangeSelector, string idParam)
	{
		string[] a = new string[] { idParam };
		return (createTrend (rangeSelector, a));
	}
	#endregion

	#region curve data and interface
	/// <summary>
	/// m_CurveData holds the newest value of each curve. m_CurveBuffer[curve, slot] and
	/// m_FlagBuffer[slot] form a ring indexed by m_CurveBufferAddr, the next slot to write.
	/// </summary>
	private float[] m_CurveData;
	private float[,] m_CurveBuffer;
	private uint[] m_FlagBuffer;
	private uint m_CurveBufferAddr;

	private void initCurves()
	{
		// At the 20 ms per sample assumed by Interval, 5000 samples cover 100 s of curve history.
		int CurveBufferWords=5000;
		m_FlagBuffer=new uint[CurveBufferWords];
		m_CurveData=new float[(int)VentCurveID.MAX_CURVES];
		m_CurveBuffer=new float[(int)VentCurveID.MAX_CURVES,CurveBufferWords];
		m_CurveBufferAddr=0;
	}

	/// <summary>
	/// Stores one sample: Ptrach is always written as 0. The whole sample and its flags go into the
	/// current ring slot, the address wraps at 5000, and the flags are OR-ed into
	/// m_Flags_Accumulated for the next Interval.
	/// </summary>
	void IVentilatorParameterDataSink.writeCurveData(uint flags, float Paw, float Peso, float Ptp, float Flow, float Volume, float PCO2, float FCO2)
	{
		m_CurveData [(int)VentCurveID.Paw] = Paw;
		m_CurveData [(int)VentCurveID.Ptrach] = 0;
		m_CurveData [(int)VentCurveID.Peso] = Peso;
		m_CurveData [(int)VentCurveID.Flow] = Flow;
		m_CurveData [(int)VentCurveID.Volume] = Volume;
		m_CurveData [(int)VentCurveID.PCO2] = PCO2;
		m_CurveData [(int)VentCurveID.FCO2] = FCO2;
		m_CurveData [(int)VentCurveID.Ptp] = Ptp;

		m_FlagBuffer[m_CurveBufferAddr] = flags;
		for (int i = 0; i < (int)VentCurveID.MAX_CURVES; i++)
			m_CurveBuffer [i, m_CurveBufferAddr] = m_CurveData [i];
		
		m_CurveBufferAddr++;
		m_CurveBufferAddr %= (uint)m_FlagBuffer.Length;
		m_Flags_Accumulated|=flags;
	}

	/// <summary>
	/// Unknown names fall back to Paw. "VTE" and "Volume" map to the same curve, and the pressure
	/// name is matched only as "PAW".
	/// </summary>
	public VentCurveID LookupCurveIndex(string id) 	{ /* Used in ICurve interface */
		VentCurveID index = VentCurveID.Paw;
		switch (id) {
		default:		index = VentCurveID.Paw;		break;
		case "PAW":		index = VentCurveID.Paw;		break;
		case "Ptrach":	index = VentCurveID.Ptrach;		break;
		case "Peso":	index = VentCurveID.Peso;		break;
		case "Flow":	index = VentCurveID.Flow;		break;
		case "Volume":	index = VentCurveID.Volume;		break;
		case "PCO2":	index = VentCurveID.PCO2;		break;
		case "FCO2":	index = VentCurveID.FCO2;		break;
		case "Ptranspulm":	index = VentCurveID.Ptp;	break;
		case "VTE":		index = VentCurveID.Volume;		break;
		}
		return index;
	}
	
	/// <summary>
	/// Returns the newest written value; the index is not range-checked beyond the array bounds.
	/// </summary>
	public float GetCurveValue(VentCurveID indx) {
		return m_CurveData [(int)indx];
	}
	#endregion

	#region Monitor Parameter Access and update
	/// <summary>
	/// The id is used directly as the array index, so ids outside 0 to MDL_O_SIZE-1 throw
	/// IndexOutOfRangeException.
	/// </summary>
	public MonitoredParameter GetMonitoredParam(VentBackend.mdl_outNum_full_set id) 
	{
		return m_Params[(int)id];
	}

	public float GetMonitoredParamValue(VentBackend.mdl_outNum_full_set id) 
	{
		return m_Params[(int)id].GetCurrentValueFloat();
	}

	#region IParameterLookup interface implementation
	/// <summary>
	/// Returns null for unknown names instead of throwing.
	/// </summary>
	Parameter IParameterLookup.Lookup(string pid)
	{
		MonitoredParameter mp = null;
		if(MonitorHash.ContainsKey(pid)){
			mp=m_Params[(int)MonitorHash[pid]];
		}
		return mp;
	}
	#endregion

	/// <summary>
	/// Uses the dictionary indexer, so an unknown name throws KeyNotFoundException, unlike Lookup.
	/// </summary>
	public MonitoredParameter GetMonitoredParam (string unityId)
	{
		return GetMonitoredParam (MonitorHash [unityId]);
	}

	#endregion

	private MonitoredParameter[] m_Params;

	#region SPE mandatory data write
	/// <summary>
	/// values is indexed by the enum and needs at least MDL_O_SIZE entries. The parameter updates
	/// and breath triggers run inside one event batch, so alarms raised by SetValue reach callbacks
	/// as a single dispatch. ASV status is updated after the batch has closed.
	/// </summary>
	void IVentilatorParameterDataSink.writePerBreathData(TriggerType trigger, float[] values,float[] asvOutput)
	{
		beginUpdateDeviceEvents ();
		try {
			for (int i = 0; i < (int)mdl_outNum_full_set.MDL_O_SIZE; i++)
				m_Params [i].SetValue (values [i]);
			
			// Relies on enum order: every trigger at or after SPONT counts as spontaneous.
			if (TriggerType.SPONT <= trigger)
				EventSystemExtension.TriggerSpontBreath ();

			EventSystemExtension.TriggerStartBreath ();
		}
		finally {
			endUpdateDeviceEvents ();
		}

		updateASVStatus (asvOutput);
	}

	#region IASVStatus interface implementation
	/// <summary>
	/// Defaults shown until the first breath arrives; NEGATIVE_INVALID marks a target that is not
	/// available.
	/// </summary>
	private float m_asv_volumeAxisMax=800;
	private float m_asv_minVolume;
	private float m_asv_minRate=5;
	private float m_asv_maxRate=60;
	private float m_asv_maxVolume=600;
	private float m_asv_targetRate=Parameter.NEGATIVE_INVALID;
	private float m_asv_targetVolume=Parameter.NEGATIVE_INVALID;
	private float m_asv_targetMinuteVolume=Parameter.NEGATIVE_INVALID;
	private float m_asv_pInsp=Parameter.NEGATIVE_INVALID;
	private ASVStatusCallback m_asv_callback;

	public delegate void ASVStatusCallback (IASVStatus sender,ASVStatusEvents events);

	/// <summary>
	/// The new callback is called at once with _ANY, so it can draw the current state before the
	/// next breath.
	/// </summary>
	public void registerASVStatusCallback(ASVStatusCallback callback)
	{
		m_asv_callback += callback;
		callback (this, ASVStatusEvents._ANY); // ensure current status given to callback
	}

	public void removeASVStatusCallback(ASVStatusCallback callback)
	{
		m_asv_callback -= callback;
	}

	/// <summary>
	/// Candidate volume axis maxima, in ascending order as getAscendingArrayHiBound requires.
	/// </summary>
	private static float[] ASV_VT_SCALE = { 10.0f, 25.0f, 50.0f, 100.0f, 200.0f, 400.0f, 800.0f,  1600.0f,  3200.0f }; //number of volume axis scales to use with the loop graph

	/// <summary>
	/// Returns the first element not below x, or the last element if x exceeds all of them: x = 650
	/// gives 800, x = 5000 gives 3200, x = 0 gives 10.
	/// </summary>
	private static float getAscendingArrayHiBound(float[] arr,float x)
	{
		int i;
		int max_index = arr.Length - 1;
		int best_index = max_index;
		for(i=0; i<=max_index; i++)
		{
			float y = arr[i];
			if(x <= y)
			{
				best_index=i;
				break;
			}
		}
		return(arr[best_index]);
	}

	/// <summary>
	/// The rate axis is fixed at 60, matching getRateAxisMaxString.
	/// </summary>
	float IASVStatus.getRateAxisMax()
	{
		return(60.0f);
	}

	float IASVStatus.getVolumeAxisMax()
	{
		return(m_asv_volumeAxisMax);
	}

	void IASVStatus.getProtectionLimits(out float minRate,out float maxRate,out float minVolume,out float maxVolume)
	{
		minRate=m_asv_minRate;
		maxRate=m_asv_maxRate;
		minVolume=m_asv_minVolume;
		maxVolume=m_asv_maxVolume;
	}

	float IASVStatus.getTargetRate()
	{
		return(m_asv_targetRate);
	}

	float IASVStatus.getActualRate()
	{
		return(GetMonitoredParamValue(mdl_outNum_full_set.MDL_O_RR_TOTAL));
	}

	float IASVStatus.getTargetVolume()
	{
		return(m_asv_targetVolume);
	}

	float IASVStatus.getActualVolume()
	{
		return(GetMonitoredParamValue(mdl_outNum_full_set.MDL_O_VT));
	}

	float IASVStatus.getPinsp()
	{
		return(m_asv_pInsp);
	}

	float IASVStatus.getTargetMinuteVolume()
	{
		return(m_asv_targetMinuteVolume);
	}

	string IASVStatus.getRateAxisMaxString()
	{
		return Parameter.format(Parameter.ParamUnit.BREATHS_PER_MINUTE, 60);
	}

	string IASVStatus.getVolumeAxisMaxString()
	{
		return Parameter.format(Parameter.ParamUnit.MILLILITRES,m_asv_volumeAxisMax);
	}

	string IASVStatus.getTargetRateString()
	{
		return Parameter.format(Parameter.ParamUnit.BREATHS_PER_MINUTE,m_asv_targetRate);
	}

	string IASVStatus.getActualRateString()
	{
		return Parameter.format(Parameter.ParamUnit.BREATHS_PER_MINUTE, GetMonitoredParamValue(mdl_outNum_full_set.MDL_O_RR_TOTAL));
	}

	string IASVStatus.getTargetVolumeString()
	{
		return Parameter.format(Parameter.ParamUnit.MILLILITRES,m_asv_targetVolume);
	}

	string IASVStatus.getActualVolumeString()
	{
		return Parameter.format(Parameter.ParamUnit.MILLILITRES, GetMonitoredParamValue(mdl_outNum_full_set.MDL_O_VT));
	}

	string IASVStatus.getPinspString()
	{
		return Parameter.format(Parameter.ParamUnit.MILLIBARS, m_asv_pInsp);
	}

	string IASVStatus.getTargetMinuteVolumeString()
	{
		return Parameter.format(Parameter.ParamUnit.LITRES_PER_MINUTE,m_asv_targetMinuteVolume);
	}

	/// <summary>
	/// A new iterator is built from the current target and axis on each call.
	/// </summary>
	IASVMinVolPlot IASVStatus.getTargetMinuteVolumePlot()
	{
		return(new ASVMinVolPlot(m_asv_targetMinuteVolume,m_asv_volumeAxisMax));
	}

	string IASVStatus.formatRate(float x)
	{
		return Parameter.format(Parameter.ParamUnit.BREATHS_PER_MINUTE, x);
	}

	string IASVStatus.formatVolume(float y)
	{
		return Parameter.format(Parameter.ParamUnit.MILLILITRES, y);
	}

	string IASVStatus.formatMinuteVolume(float x)
	{
		return Parameter.format(Parameter.ParamUnit.LITRES_PER_MINUTE, x);
	}

	/// <summary>
	/// Yields points on the curve rate × volume = target minute volume. Example: target 6 L/min
	/// gives 6000 ml; with axis 800 the first point is (7.5, 800). The later points are (8, 750),
	/// (9, 666.7) and so on up to (59, 101.7).
	/// </summary>
	private class ASVMinVolPlot : IASVMinVolPlot {
		private float m_volPerMinute;
		private float m_volMax;
		private int m_index;
		private float m_rate;
		private float m_volume;

		public ASVMinVolPlot(float volPerMinute, float volMax) {
			m_volPerMinute = volPerMinute * 1000.0f;	// litres to ml
			m_volMax = volMax;
			findFirst();
		}

		bool IASVMinVolPlot.hasNext() {
			return m_index < 60;
		}

		void IASVMinVolPlot.next(out float x, out float y) {
			x = m_rate;
			y = m_volume;
			findNext();
		}

		private void findFirst() {
			// A non-positive target or axis sets m_index to 60, so hasNext is false at once; the
			// same happens when the first rate is already 60 or more.
			if ((m_volPerMinute > 0.0f) && (m_volMax > 0.0f)) {
				m_volume = m_volMax;
				m_rate = m_volPerMinute / m_volume;
				m_index = (int)m_rate;
			}
			else {
				m_index = 60;	// nothing to plot
			}
		}

		/// <summary>
		/// Later points use the next integer rates after the first one; once m_index reaches 60, no
		/// further point is computed.
		/// </summary>
		private void findNext() {
			if (++m_index < 60) {
				m_rate = m_index;
				m_volume = m_volPerMinute / m_rate;
			}
		}
	}
	#endregion

	/// <summary>
	/// Computes the ASV limits from the backend output array and measured parameters. Example: with
	/// ibw 70, C 50, Rspont 25, peep 5 and pip_limit 40, the candidates are 1000, 1540, 60 and
	/// 1050, so the max is 60. That is below the min volume of max(308, 20) = 308, so the max is
	/// raised to 308.
	/// </summary>
	private void calculateASVSafetyLimits(float[] asvOutput,out float _minVolume,out float _maxVolume,out float _minRate,out float _maxRate)
	{
		bool paedsOrNeonate=false;
		float ibw=GetMonitoredParamValue(mdl_outNum_full_set.MDL_O_IBW);
		float peep=asvOutput[6];
		float Rspont=asvOutput[29];
		float pip_limit=100000.0f;
		// If PMAX has no upper limit, pip_limit stays at 100000 and does not constrain the max
		// volume.
		ControlledParameter upperLimit=m_Params[(int)mdl_outNum_full_set.MDL_O_PMAX].UpperLimit;
		if(null!=upperLimit)
		{
			pip_limit=upperLimit.GetCurrentValueFloat();
		}
		float C=GetMonitoredParamValue(mdl_outNum_full_set.MDL_O_C);
		float vmax=2.2f*ibw;	// Patient VT max (ml)
		float vsd=ALARM_SUPRESS_TIMEOUT*vmax;

		// Compliance is clamped to the range 5 to 120 before use.
		if(C<5.0f)
		{
			C=5.0f;
		}
		else if(120.0f<C)
		{
			C=120.0f;
		}

		_maxVolume=C*(Rspont-peep);	// now (C*dp) at positive PEEP
		_maxVolume=Mathf.Min(_maxVolume,vsd);	// avoid excessive deltaP if in apnoea
		_maxVolume=Mathf.Min(_maxVolume,1.5f*pip_limit);	// avoid excessive deltaP due to high pressure limit
		_maxVolume=Mathf.Min(_maxVolume,15.0f*ibw);	// hard limit for maximum pressure support
		_minVolume=System.Math.Max(2*vmax,20);
		if(_maxVolume < _minVolume)
		{
			_maxVolume=_minVolume;	// Don't letter lower than minimum
		}

		// RC1 is RC_EXP clamped to 0.1 to 3. With RC1 = 0.6, T1min = 0.6 and T1max = 1.2, so the
		// max rate is 60/1.8 = 33.3, rounded to 33.
		float RC1=System.Math.Min(3.0f,System.Math.Max(0.1f,GetMonitoredParamValue(mdl_outNum_full_set.MDL_O_RC_EXP)));
		float T1min=System.Math.Max(0.5f,RC1);
		float T1max=System.Math.Max(0.5f,2.0f*RC1);
		float MV;
		// paedsOrNeonate is set false above, so the adult table is the one used here.
		if(paedsOrNeonate)
		{
			if(ibw>=21)
			{
				MV=15.0f;
			}
			else if(ibw>=9)
			{
				MV=20.0f;
			}
			else if(ibw>=6)
			{
				MV=25.0f;
			}
			else
			{
				MV=30.0f;
			}
		}
		else
		{
			if(ibw>=60)
			{
				MV=10.0f;
			}
			else if(ibw>=40)
			{
				MV=12.0f;
			}
			else if(ibw>=30)
			{
				MV=14.0f;
			}
			else
			{
				MV=15.0f;
			}
		}
		// System.Math.Round rounds halves to even by default: MV 10 gives 5, and MV 15 gives 7.5,
		// which rounds to 8.
		_minRate=(float)System.Math.Round(0.5*MV);
		_maxRate=System.Math.Min(60.0f,(60.0f/(T1min+T1max)));
		if(_maxRate<_minRate)
		{
			_maxRate=_minRate;	// _max is no less than _min
		}
		else
		{
			_maxRate=(float)System.Math.Round(_maxRate);	// Decimate _max to integer number of breaths
		}
	}

	/// <summary>
	/// Reads pInsp from index 2, target volume from 3, target minute volume from 4 (divided by 1000
	/// for the litres-per-minute formatting) and target rate from 21. Non-positive targets become
	/// NEGATIVE_INVALID. Each comparison is exact float equality, and each change adds its event
	/// flag.
	/// </summary>
	private void updateASVStatus(float [] asvOutput)
	{
		float	minVolume,maxVolume,minRate,maxRate;

		calculateASVSafetyLimits(asvOutput,out minVolume,out maxVolume,out minRate,out maxRate);

		m_asv_pInsp=asvOutput[2];
		float targetMinuteVolume=asvOutput[4];
		float targetVolume=asvOutput[3];
		float targetRate=asvOutput[21];

		targetMinuteVolume=(targetMinuteVolume > 0.0f) ? (targetMinuteVolume/1000.0f) : Parameter.NEGATIVE_INVALID;
		targetVolume=(targetVolume > 0.0f) ? targetVolume : Parameter.NEGATIVE_INVALID;
		targetRate=(targetRate > 0.0f) ? targetRate : Parameter.NEGATIVE_INVALID;

		// The axis must fit both the protection max volume and the measured VT: max 308 and VT 450
		// give 800.
		float volumeAxisMax=getAscendingArrayHiBound(ASV_VT_SCALE,System.Math.Max(maxVolume,GetMonitoredParamValue(mdl_outNum_full_set.MDL_O_VT)));

		// ACTUAL is always set, so registered callbacks fire on every breath even when nothing
		// else changed.
		ASVStatusEvents eflags=ASVStatusEvents.ACTUAL;
		if(m_asv_volumeAxisMax != volumeAxisMax)
		{
			m_asv_volumeAxisMax=volumeAxisMax;
			eflags|=ASVStatusEvents.AXIS;
		}
		if(m_asv_targetMinuteVolume != targetMinuteVolume)
		{
			m_asv_targetMinuteVolume=targetMinuteVolume;
			eflags|=ASVStatusEvents.TARGET_MINUTEVOLUME|ASVStatusEvents.TARGET;
		}

		if((m_asv_targetRate != targetRate)
		   ||(m_asv_targetVolume != targetVolume))
		{
			m_asv_targetRate=targetRate;
			m_asv_targetVolume=targetVolume;
			eflags |= ASVStatusEvents.TARGET;
		}

		if((m_asv_minVolume != minVolume)
		   ||(m_asv_maxVolume != maxVolume)
		   ||(m_asv_minRate != minRate)
		   ||(m_asv_maxRate != maxRate))
		{
			m_asv_minVolume=minVolume;
			m_asv_maxVolume=maxVolume;
			m_asv_minRate=minRate;
			m_asv_maxRate=maxRate;
			eflags |= ASVStatusEvents.PROTECTIONLIMITS;
		}

		// The alarm is re-evaluated only when the target minute volume or the limits changed.
		// Example: limits 308 ml × 5 = 1540 and 308 ml × 33 = 10164, with a 7 L/min target (7000
		// ml), fall inside, so ASV_TARGET is cleared.
		if(0!=(eflags&(ASVStatusEvents.TARGET_MINUTEVOLUME|ASVStatusEvents.PROTECTIONLIMITS))) // need to know both TMV and limits
		{
			if(0 < m_asv_targetMinuteVolume)
			{
				float mv_min=m_asv_minVolume*m_asv_minRate;
				float mv_max=m_asv_maxVolume*m_asv_maxRate;
				float mv_target=1000*m_asv_targetMinuteVolume;
				if((mv_min > mv_target)||(mv_max < mv_target))
				{
					setAlarm(DeviceAlarmData.AlarmID.ASV_TARGET);
				}
				else 
				{
					clearAlarm(DeviceAlarmData.AlarmID.ASV_TARGET);
				}				
			}
			else
			{
				clearAlarm(DeviceAlarmData.AlarmID.ASV_TARGET);
			}
		}

		if(null!=m_asv_callback)
		{
			m_asv_callback(this,eflags);
		}
	}
	#endregion

	#region Monitor support
	/// <summary>
	/// 4096 samples at 22 s each span 90112 s, longer than the one-day window.
	/// </summary>
	private const int TREND_BUFFER_SIZE = 4096; // Larger buffer, with index knowledge to avoid needing to delete these elements.. IT moves instead removes
	private const float TREND_CLOCKTIME = 22.0f;

	/*Virtual Flags (backed from the BackEnd PispBufRdIndex)*/
	private const uint	Flags_Virt_Loop = (1<<1);
	private const uint	Flags_Virt_ToolInUse = (1<<2);
	private const uint	Flags_Virt_ToolStarted = (1<<5);
	private const uint	Flags_Virt_ToolEnded = (1<<6);
	private const uint	Flags_Virt_PVTCancelled = (1<<8);
	private const uint	Flags_Virt_PLimited =(1<<14);
	private const uint	Flags_Virt_PVTool = (1<<16);
	private const uint	Flags_Virt_InspHold = (1<<17);
	private const uint	Flags_Virt_ExpHold = (1<<18);


	/// <summary>
	/// Bits 0 to 11; see the check in Interval.
	/// </summary>
	private const uint VWD_FLAGMASK_EVENTS = 0x0FFF;

	/// <summary>
	/// While any of these bits arrived in an interval, the watchdog does not add apnea time.
	/// </summary>
	private const uint VWD_FLAGMASK_APNEAPAUSE=
	                                       (1u<<15)
	                                       |Flags_Virt_PVTool
	                                       |Flags_Virt_InspHold
	                                       |Flags_Virt_ExpHold;

	/*Logic use declarations..*/
	uint m_Flags_Accumulated=0;
 
	/// <summary>
	/// Each caller owns one bit of m_PressureLimited. The P_LIMITED alarm changes only when the
	/// combined mask moves between zero and non-zero: setting bit 1 while bit 2 is already set
	/// changes 2 to 3 and makes no alarm call.
	/// </summary>
	private void UpdatePressureLimited(uint flag, bool value)
	{
		uint newPressureLimited = m_PressureLimited;
		if (value)
			newPressureLimited |= flag;
		else
			newPressureLimited &= ~flag; 
		if ((0 == m_PressureLimited) != (0 == newPressureLimited))
		{
			if (0 != newPressureLimited)
				setAlarm(DeviceAlarmData.AlarmID.P_LIMITED);
			else
				clearAlarm(DeviceAlarmData.AlarmID.P_LIMITED);
		}
		m_PressureLimited = newPressureLimited;

	}
	public void SetPressureLimited(bool value)
	{
		UpdatePressureLimited(2,value);
	}
	#endregion

	#region Monitor Events
	public delegate void DeviceEventCallback (IDeviceEvents sender, DeviceEventEvents events);

	/// <summary>
	/// Delay before alarms are engaged after EnableAlarms; also the multiplier for vsd in
	/// calculateASVSafetyLimits.
	/// </summary>
	const float ALARM_SUPRESS_TIMEOUT=10.0f;

	/// <summary>
	/// m_events_alarmEngaged works as a state: 0 means suppressed, 1 means counting down and 2
	/// means engaged. Parameter alarms are switched off, in one batch, only if they were engaged;
	/// the state always returns to 0.
	/// </summary>
	public void SupressAlarms()
	{
		if (2 <= m_events_alarmEngaged) {
			beginUpdateDeviceEvents ();
			try {
				foreach (MonitoredParameter p in m_Params)
					p.SetAlarmsEnabled (false);
			}
			finally {
				endUpdateDeviceEvents();
			}
		}
		m_events_alarmEngaged = 0;
	}

	/// <summary>
	/// Starts the countdown only from state 0, so calling again during the countdown or while
	/// engaged does not restart it.
	/// </summary>
	public void EnableAlarms()
	{
		if (m_events_alarmEngaged < 1) {
			m_events_alarmEngaged = 1;
			m_events_alarmSupressed_time = ALARM_SUPRESS_TIMEOUT;
		}
	}

	#region EventLog Class
	/// <summary>
	/// Keeps at most MAX_ITEM_COUNT items through logEvent. When full, each item shifts down one
	/// place, dropping index 0, and the new item goes last; methods inherited from List, such as
	/// Add, apply no limit.
	/// </summary>
	private class LimitedList<T> : List<T> {
		public static int MAX_ITEM_COUNT=200;
		public LimitedList() {}
		public T logEvent(T evt) {
			if(MAX_ITEM_COUNT<=Count)
			{
				for (int i = 0; i < Count - 1; i++)
					this [i] = this [i + 1];
				this [Count - 1] = evt;
			}
			else
			{
				Add(evt);
			}
			return (evt);
		}
	}
	#endregion

	#region ActiveAlarms Class
	/// <summary>
	/// Active alarms kept in the order comparePriorities defines; getCurrentAlarm reports the last
	/// entry.
	/// </summary>
	private class ActiveAlarms : List<DeviceAlarm> {
		public ActiveAlarms() {}

		public int FindAlarm(DeviceAlarmData.AlarmID id) {
			int id_index = -1;
			for (int i = 0; i < Count; i++) {
				if (base[i].AlarmId == id) {
					id_index = i;
					break;
				}
			}
			return (id_index);
		}

		/// <summary>
		/// Any alarm with the same id is removed first, so an id is never listed twice. The new
		/// alarm is inserted before the first entry it does not rank above.
		/// </summary>
		public void AddAlarm(DeviceAlarm e) {
			ClearAlarm(e.AlarmId);
			int insert_at = 0;
			for (; insert_at < Count; insert_at++) {
				if (0 >= e.comparePriorities(base[insert_at])) break;
			}
			if (insert_at >= Count)
				Add(e);
			else
				Insert(insert_at, e);

            // Analytics are logged only when the analytics singleton exists.
            if (GoogleAnalyticsV4.instance)
				GoogleAnalyticsV4.instance.LogEvent("Alarms", "Alarm started", e.AlarmData.ids_Label + " " + e.Priority.ToString(), 1);
        }
		/// <summary>
		/// Removes every entry bound to this parameter; i is not advanced after a removal, because
		/// the next entry shifts into slot i. Only the id of the last removed entry is logged.
		/// </summary>
		public bool ClearAlarm(Parameter param)
		{
			bool found = false;
			int i=0;
			DeviceAlarmData.AlarmID alarm = DeviceAlarmData.AlarmID.NONE;
            while (i<Count) {
				if (this [i].Param == param) {
                    alarm = this[i].AlarmId;
					this.RemoveAt (i);
					found = true;
				} else
					i++;
			}
            if ((DeviceAlarmData.AlarmID.NONE != alarm) && GoogleAnalyticsV4.instance)
				GoogleAnalyticsV4.instance.LogEvent("Alarms", "Alarm Ended", alarm.ToString(), 1);
            return found;
		}

		/// <summary>
		/// Removes all entries with this id. The end is logged whenever the analytics singleton
		/// exists, whether or not anything was removed.
		/// </summary>
		public bool ClearAlarm(DeviceAlarmData.AlarmID id) {
			bool found = false;
			int i=0;
			while (i<Count) {
				if (this [i].AlarmId == id) {
					this.RemoveAt (i);
					found = true;
				} else
					i++;
			}
            if (GoogleAnalyticsV4.instance)
				GoogleAnalyticsV4.instance.LogEvent("Alarms", "Alarm Ended", id.ToString(), 1);
            return found;
		}
	}
	#endregion

	#region ApneaWatchdog
	/// <summary>
	/// Apnea state machine owned by MonitorLogic and fed once per Interval. It starts idle (the
	/// enum's first value) and does not count apnea time until reset(true) moves it to ventilation.
	/// </summary>
	private class ApneaWatchdog
	{
		private enum WD_State { idle, ventilation, apnea, backupVentilation }
		private MonitorLogic m_Owner;
		private WD_State m_State;
		private bool m_BackupMode;
		private float m_apneaTime;
		private float m_apneaTimeout=60;
		private int m_apneaReset_Countdown;
		private const int APNEARESET_COUNT=3;
		
		public ApneaWatchdog(MonitorLogic owner)
		{
			m_Owner=owner;
		}

		/* Watchdog alarm and timer state machine*/
		private void transitState(WD_State state)
		{
			// Alarm side effects depend on the pair of old and new states. For example, going from
			// backupVentilation to ventilation clears APNEAVENT and raises APNEAENDED, while going
			// from apnea to idle only clears APNEA.
			if(m_State!=state)
			{
				switch(state)
				{
				default:
				case WD_State.idle:
					switch(m_State){
					default:
						break;
					case WD_State.apnea:
						m_Owner.clearAlarm(DeviceAlarmData.AlarmID.APNEA);
						break;
					case WD_State.backupVentilation:
						m_Owner.clearAlarm(DeviceAlarmData.AlarmID.APNEAVENT);
						break;
					}
					break;
				case WD_State.ventilation:
					switch(m_State){
					default:
						break;
					case WD_State.apnea:
						m_Owner.clearAlarm(DeviceAlarmData.AlarmID.APNEA);
						break;
					case WD_State.backupVentilation:
						m_Owner.clearAlarm(DeviceAlarmData.AlarmID.APNEAVENT);
						m_Owner.setAlarm(DeviceAlarmData.AlarmID.APNEAENDED);
						break;
					}
					break;
				case WD_State.apnea:
					switch(m_State){
					case WD_State.idle:
						m_apneaReset_Countdown=APNEARESET_COUNT;
						m_Owner.setAlarm(DeviceAlarmData.AlarmID.APNEA);
						break;
					case WD_State.ventilation:
						m_apneaReset_Countdown=APNEARESET_COUNT;
						m_Owner.setAlarm(DeviceAlarmData.AlarmID.APNEA);
						break;
					default:
						break;
					case WD_State.backupVentilation:
						m_Owner.clearAlarm(DeviceAlarmData.AlarmID.APNEAVENT);
						m_Owner.setAlarm(DeviceAlarmData.AlarmID.APNEA);
						break;
					}
					break;
				case WD_State.backupVentilation:	// either timeout or reset
					switch(m_State){
					case WD_State.idle:
						m_apneaReset_Countdown=APNEARESET_COUNT;
						m_Owner.setAlarm(DeviceAlarmData.AlarmID.APNEAVENT);
						break;
					case WD_State.ventilation:
						m_apneaReset_Countdown=APNEARESET_COUNT;
						m_Owner.setAlarm(DeviceAlarmData.AlarmID.APNEAVENT);
						break;
					case WD_State.apnea:
						m_Owner.clearAlarm(DeviceAlarmData.AlarmID.APNEA);
						m_Owner.setAlarm(DeviceAlarmData.AlarmID.APNEAVENT);
						break;
					default:
						break;
					}
					break;
				}
				m_State=state;
			}
		}
		/// <summary>
		/// The enum order places apnea and backupVentilation at or above apnea. A breath (Loop
		/// flag) resets the countdown but zeros apnea time only in ventilation, so a breath alone
		/// does not leave an apnea state here. With timeout 60 and dt 1, sixty intervals without
		/// Loop or pause bits trigger the transition.
		/// </summary>
		public void interval(float dt,uint flags)
		{
			if (0 != (flags&Flags_Virt_ToolInUse)) 
			{
				/* look for tool use */
				/* if a tool starts and was in apnea then
				 * there needs to be three non-use intervals before apnea is reported again.
				 * Hence an apnea alarm will interupt Use(T)-Apnea(T)-Use(T)-NonUse(T)-NonUse(T)-Apnea-Timedout */
				if(WD_State.apnea<=m_State)
				{
					if(0>=(--m_apneaReset_Countdown))
					{
						transitState(WD_State.ventilation);
					}
				}
				m_apneaTime=0.0f;
			} 
			else 
			{
				/* look for breath */
				if (0 != (flags & Flags_Virt_Loop)) 
				{
					m_apneaReset_Countdown=APNEARESET_COUNT;
					if(WD_State.ventilation == m_State)
					{
						m_apneaTime=0.0f;
					}
				}
				else
				{
					/* computer apnea */
					if((WD_State.ventilation==m_State)&&(m_apneaTime<m_apneaTimeout)
					    &&(0==(flags&VWD_FLAGMASK_APNEAPAUSE))) 
					{
						m_apneaTime+=dt;
						if(m_apneaTimeout<=m_apneaTime)
						{
							transitState(m_BackupMode ? WD_State.backupVentilation : WD_State.apnea);
						}
					}
				}
			}
		}
		
		/// <summary>
		/// Zeroes the timer. Enabling moves to ventilation and clears any apnea alarm; disabling
		/// moves to idle.
		/// </summary>
		public void reset(bool enable)
		{
			m_apneaTime=0.0f;
			transitState(enable ? WD_State.ventilation : WD_State.idle);
		}
		
		/// <summary>
		/// Switching backup mode while an apnea state is active swaps APNEA and APNEAVENT.
		/// </summary>
		public void setBackupModeEnabled(bool enable)
		{
			if(m_BackupMode!=enable)
			{
				m_BackupMode=enable;
				if(enable)
				{
					if(m_State==WD_State.apnea){
						transitState(WD_State.backupVentilation);
					}
				}
				else
				{
					if(m_State==WD_State.backupVentilation)
					{
						transitState(WD_State.apnea);
					}
				}
			}
		}
		
		/// <summary>
		/// Lowering the timeout below the time already elapsed triggers at once: with 25 elapsed
		/// and a new timeout of 20, the state moves to apnea or backup immediately.
		/// </summary>
		public void setTimeout(float timeout)
		{
			m_apneaTimeout=timeout;
			if((m_State==WD_State.ventilation)&&(m_apneaTime>=m_apneaTimeout))
			{
				transitState(m_BackupMode ? WD_State.backupVentilation : WD_State.apnea);
			}
		}
	}
	#endregion

	private MonitorLogic.ApneaWatchdog m_ApneaWatchdog;

	public void resetApneaWatchdog(bool enableWatchdog)
	{
		m_ApneaWatchdog.reset(enableWatchdog);
	}
	
	public void setApneaTime(float time)
	{
		m_ApneaWatchdog.setTimeout(time);
	}
	
	public void setApneaBackup(bool enable)
	{
		m_ApneaWatchdog.setBackupModeEnabled(enable);
	}
	

    /// <summary>
    /// Time left in the countdown before alarms engage.
    /// </summary>
    private float m_events_alarmSupressed_time;
    private int m_events_alarmEngaged;
    private event DeviceEventCallback m_events_callback;
    private LimitedList<DeviceEvent> m_events_allEvents;
    private LimitedList<DeviceAlarm> m_events_alarmHistory;
    private ActiveAlarms m_events_activeAlarms;
    private DeviceAlarm m_recentAlarm;
    /// <summary>
    /// Flags waiting to be dispatched; they are OR-ed together during a batch.
    /// </summary>
    private DeviceEventEvents m_events_changeFlags;
    /// <summary>
    /// Nesting depth of begin/endUpdateDeviceEvents; callbacks are held back while it is above 0.
    /// </summary>
    private int m_events_updating;
	private uint m_PressureLimited;

    private void initEvents ()
    {
        m_events_allEvents = new LimitedList<DeviceEvent>();
        m_events_alarmHistory = new LimitedList<DeviceAlarm>();
        m_events_activeAlarms = new ActiveAlarms();
        m_events_alarmSupressed_time = ALARM_SUPRESS_TIMEOUT;
        m_events_alarmEngaged = 0;
    }

    /// <summary>
    /// Only in state 1: the countdown runs, and at 0 or below the state becomes 2 and every
    /// parameter's alarms are enabled in one batch. With the 10 set by EnableAlarms and intervals
    /// of 0.5, this takes 20 calls.
    /// </summary>
    private void updateEvents (float interval)
    {
        if (1 == m_events_alarmEngaged) {
            m_events_alarmSupressed_time -= interval;
            if (0 >= m_events_alarmSupressed_time) {
                m_events_alarmEngaged = 2;
                beginUpdateDeviceEvents ();
                try {
                    foreach (MonitoredParameter p in m_Params)
                        p.SetAlarmsEnabled (true);
                }
                finally {
                    endUpdateDeviceEvents();
                }
            }
        }
    }

    /// <summary>
    /// The event is logged with the 200-item limit; EVENT_HISTORY is dispatched now, or at the end
    /// of the open batch.
    /// </summary>
    public void AddDeviceEvent(DeviceEvent e)
    {
        m_events_allEvents.logEvent(e);
        dispatchDeviceEventEvent (DeviceEventEvents.EVENT_HISTORY);
    }

    public void AddModeControlEvent(ControlledParameter param)
    {
        AddDeviceEvent(DeviceSettingEvent.CreateModeControChange(param));
    }
		
    public void SetLimits (VentBackend.mdl_outNum_full_set id, ControlledParameter upperLimit, DeviceAlarmData.AlarmID upperLimitAlarmId, ControlledParameter lowerLimit, DeviceAlarmData.AlarmID lowerLimitAlarmId)
    {
        MonitoredParameter mp = m_Params [(int)id];
        mp.SetLimits (upperLimit, upperLimitAlarmId, lowerLimit, lowerLimitAlarmId);
    }
		
	#region IDeviceEvents interface implementation
	/// <summary>
	/// The callback is called at once with _ANY, so it starts from the current state.
	/// </summary>
	public void registerDeviceEventsCallback(DeviceEventCallback e)
	{
		m_events_callback += e;
		e(this, DeviceEventEvents._ANY); // ensure current status given to callback
	}
		
	public void removeDeviceEventsCallback(DeviceEventCallback e)
	{
		m_events_callback -= e;
	}

	/// <summary>
	/// These read-only wrappers view the live lists, so they reflect later changes.
	/// </summary>
	System.Collections.Generic.IList<DeviceAlarm> IDeviceEvents.getActiveAlarmBuffer()
	{
		return m_events_activeAlarms.AsReadOnly();
	}

	System.Collections.Generic.IList<DeviceEvent> IDeviceEvents.getAllEvents()
	{
		return m_events_allEvents.AsReadOnly();
	}

	System.Collections.Generic.IList<DeviceAlarm> IDeviceEvents.getAlarmHistory()
	{
		return m_events_alarmHistory.AsReadOnly();
	}

	/// <summary>
	/// Returns the last entry of the active list, or null when none is active.
	/// </summary>
	DeviceAlarm IDeviceEvents.getCurrentAlarm()
	{
		DeviceAlarm e=null;
		if(0<m_events_activeAlarms.Count)
		{
			e=m_events_activeAlarms[m_events_activeAlarms.Count-1];
		}
		return(e);
	}

	DeviceAlarm IDeviceEvents.getRecentAlarm()
	{
		return(m_recentAlarm);
	}
    #endregion

    #region Device Control Event Dispatch
    /// <summary>
    /// Pair each begin with an end, in try/finally as the callers do. With depth 2, the first end
    /// leaves depth 1 and no dispatch happens; the second sends one callback with all flags
    /// collected.
    /// </summary>
    public void beginUpdateDeviceEvents()
    {
        m_events_updating++;
    }

    public void endUpdateDeviceEvents()
    {
        // The depth is clamped at 0, so an extra end does not leave a negative depth that would
        // block later dispatches.
        if(--m_events_updating <= 0)
        {
            m_events_updating=0;
            dispatchDeviceEventEvents();
        }
    }

    /// <summary>
    /// Pending flags are cleared before the callback runs, so events raised inside a callback start
    /// a new dispatch instead of being lost.
    /// </summary>
    private void dispatchDeviceEventEvents()
    {
        if(0 == m_events_updating)
        {
            if(0 != m_events_changeFlags)
            {
                DeviceEventEvents flags = m_events_changeFlags;
                m_events_changeFlags = 0;
                if(null != m_events_callback){
                    m_events_callback(this, flags);
                }
            }
        }
    }

   private void dispatchDeviceEventEvent(DeviceEventEvents flags)
    {
        m_events_changeFlags|=flags;
        dispatchDeviceEventEvents();
    }

	#endregion

    #region ActiveAlarms Control
	/// <summary>
	/// Dispatches only if something was removed. m_recentAlarm is dropped when it belonged to this
	/// parameter or when no alarms remain.
	/// </summary>
	public void clearAlarm(Parameter param)
	{
		if (m_events_activeAlarms.ClearAlarm(param)) {
			if (((null != m_recentAlarm) && (param == m_recentAlarm.Param)) || (0 == m_events_activeAlarms.Count)) {
				m_recentAlarm = null;
			}
			dispatchDeviceEventEvent (DeviceEventEvents.ACTIVE_ALARM);
		}
	}

	public void clearAlarm(DeviceAlarmData.AlarmID id)
	{
		if (m_events_activeAlarms.ClearAlarm(id)) {
			if (((null != m_recentAlarm) && (id == m_recentAlarm.AlarmId)) || (0 == m_events_activeAlarms.Count)) {
				m_recentAlarm = null;
			}
			dispatchDeviceEventEvent (DeviceEventEvents.ACTIVE_ALARM);
		}
	}
    /// <summary>
    /// Returns false and changes nothing if an alarm with this id is already active; param is not
    /// compared. A new alarm goes into the active list, the alarm history and the event log, with
    /// one combined dispatch.
    /// </summary>
    public bool setAlarm (DeviceAlarmData.AlarmID id, Parameter param)
    {
        bool newAlarm = m_events_activeAlarms.FindAlarm(id) < 0;
        if(newAlarm)
        {
            m_recentAlarm = new DeviceAlarm(id, param);
            m_events_activeAlarms.AddAlarm(m_recentAlarm);
            m_events_alarmHistory.Add(m_recentAlarm);
            m_events_allEvents.logEvent(m_recentAlarm);
            dispatchDeviceEventEvent(DeviceEventEvents.ACTIVE_ALARM | DeviceEventEvents.ALARM_HISTORY | DeviceEventEvents.EVENT_HISTORY);
        }
        return(newAlarm);
    }

    public bool setAlarm (DeviceAlarmData.AlarmID id)
    {
        return(setAlarm(id, null));
    }
    #endregion

    /// <summary>
    /// An ALARM event first clears every alarm tied to the parameter. The parameter's current alarm
    /// is raised again only when alarms are engaged (state 2) and ActiveAlarmID is non-zero, so
    /// during suppression or the countdown the alarm is cleared but not raised. Both steps reach
    /// callbacks as one dispatch.
    /// </summary>
    private void OnParameterEvent (Parameter sender, ParameterEvents events)
    {
        if (events.contains (ParameterEvents.ALARM)) {
            beginUpdateDeviceEvents ();
            try {
                MonitoredParameter p = (MonitoredParameter)sender;
                clearAlarm (p);	// clear since there was an alarm event
                if ((2 <= m_events_alarmEngaged) && (0 != p.ActiveAlarmID)) {
                    setAlarm (p.ActiveAlarmID, p);
                }
            }
            finally {
                endUpdateDeviceEvents ();
            }
        }
    }

	#endregion
}
