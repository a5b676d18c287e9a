using System;
using UnityEngine;

namespace VentBackend
{
	/// <summary>
	/// The patient's lung as one resistance R and one compliance C (from the patient model), with
	/// the patient's muscle pressure on patient-triggered breaths. Each 20 ms step the ventilator
	/// gives the flow that brings the airway pressure to the control pressure, at most the control
	/// flow either way (0 = valves closed). It writes a curve sample every step and, at each breath
	/// start, the values measured over the breath that just ended.
	/// </summary>
	public class LungModel : IVentilatorParameters
	{
		private const float DT = 0.02f;
		private const int AVERAGED_BREATHS = 8;
		private const uint CFLAGS_PLATEAU = 0x1;
		private const uint CFLAGS_INSPIRATION = 0x2;
		private const uint CFLAGS_CBREATH = 0x4;
		private const uint CFLAGS_INSPMASK = 0x3000;
		private const uint CFLAGS_INSPHOLDING = 0x20000;
		private const uint CFLAGS_EXPHOLDING = 0x40000;

		/// <summary>
		/// The ASV controller's output, handed on with each breath's values (MonitorLogic reads
		/// [2] Pinsp, [3] target Vt, [4] target minute volume ml/min, [6] PEEP, [21] target rate,
		/// [29] pressure limit).
		/// </summary>
		public readonly float[] ASVOutput = new float[30];
		public float Peep { get; private set; }

		private readonly DummyPatientModel m_Patient;
		private readonly IVentilatorParameterDataSink m_Sink;
		private readonly float[] m_Values = new float[(int)mdl_outNum_full_set.MDL_O_SIZE];
		private readonly float[] m_RingTimes = new float[AVERAGED_BREATHS];
		private readonly float[] m_RingVte = new float[AVERAGED_BREATHS];
		private readonly bool[] m_RingSpont = new bool[AVERAGED_BREATHS];
		private int m_Breaths;

		private float m_LungVolume;		// ml above the relaxed lung
		private float m_Flow;			// ml/s
		private float m_Paw;
		private float m_MuscleTime = float.MaxValue;	// s since the patient's effort began

		// the breath running now
		private bool m_BreathRunning, m_Spont;
		private int m_Steps, m_InspSteps;
		private float m_Vti, m_Vte, m_Ppeak, m_Pplat, m_PawSum, m_PeakInspFlow, m_PeakExpFlow, m_BreathVolume;
		private float m_LastVti, m_LastVte, m_LastVPRatio = Parameter.NEGATIVE_INVALID;

		public LungModel(IVentilatorParameterDataSink sink, DummyPatientModel patient)
		{
			m_Patient = patient;
			m_Sink = sink;
			for (int i = 0; i < m_Values.Length; i++)
				m_Values[i] = Parameter.NEGATIVE_INVALID;
			setMechanics();
		}

		public void Interval(uint flags, float pressure, float flow)
		{
			float R = m_Patient.Resistance, C = m_Patient.Compliance;
			setMechanics();
			if ((flags & CFLAGS_INSPIRATION) != 0)
				beginBreath((flags & CFLAGS_CBREATH) != 0, (flags & CFLAGS_PLATEAU) != 0);

			// The effort is a half sine over 40 % of the patient's breath period, starting with
			// the breath the patient triggered.
			float effortTime = m_Patient.PatientRate > 0 ? 24 / m_Patient.PatientRate : 0;
			float pmus = m_MuscleTime < effortTime ? m_Patient.PatientEffort * Mathf.Sin(Mathf.PI * m_MuscleTime / effortTime) : 0;
			m_MuscleTime += DT;

			// With the airway held at the control pressure the volume moves exponentially toward
			// (pressure + pmus) * C with the time constant R*C; the mean flow of that step is used
			// unless it exceeds the allowed flow.
			float tau = Mathf.Max(1e-4f, R * C / 1000);
			float target = (pressure + pmus) * C;
			float volume = target + (m_LungVolume - target) * Mathf.Exp(-DT / tau);
			m_Flow = (volume - m_LungVolume) / DT;
			bool limited = Math.Abs(m_Flow) >= flow;
			if (limited)
				m_Flow = Math.Sign(m_Flow) * flow;
			m_LungVolume += m_Flow * DT;
			m_Paw = limited ? m_LungVolume / C - pmus + m_Flow * R / 1000 : pressure;
			// The chest wall is taken to carry half the elastance.
			float peso = m_LungVolume / (2 * C) - pmus;

			m_Steps++;
			m_PawSum += m_Paw;
			m_Ppeak = Math.Max(m_Ppeak, m_Paw);
			if ((flags & CFLAGS_INSPMASK) != 0)
			{
				m_InspSteps++;
				m_Pplat = m_Paw;
			}
			// A hold closes the valves: the pressure held at its end is the plateau (inspiratory
			// hold) or, less the set PEEP, the intrinsic PEEP (expiratory hold).
			if ((flags & CFLAGS_INSPHOLDING) != 0)
				m_Pplat = m_Paw;
			if ((flags & CFLAGS_EXPHOLDING) != 0)
				set(mdl_outNum_full_set.MDL_O_INTR_PEEP, m_Paw - Peep);
			if (m_Flow > 0)
				m_Vti += m_Flow * DT;
			else
				m_Vte -= m_Flow * DT;
			m_PeakInspFlow = Math.Max(m_PeakInspFlow, m_Flow);
			m_PeakExpFlow = Math.Max(m_PeakExpFlow, -m_Flow);
			m_BreathVolume += m_Flow * DT;

			// CO2 reaches the airway once the dead space is breathed out.
			float deadSpace = ASVLogic.C_VDS_PER_KG * m_Patient.getIBW();
			float etco2 = m_Values[(int)mdl_outNum_full_set.MDL_O_ETCO2];
			float pco2 = m_Flow < 0 && etco2 > 0 ? etco2 * Mathf.Clamp01((m_Vte - deadSpace) / deadSpace) : 0;
			m_Sink.writeCurveData(flags, m_Paw, peso, m_Paw - peso, m_Flow * 0.06f, m_BreathVolume, pco2, pco2 / 7.13f);
		}

		/// <summary>
		/// Closes the breath that ran until now, sends its values with this breath's trigger, and
		/// starts measuring the new one. A start of ventilation (PLATEAU) is no breath: the time up
		/// to the first breath is not measured, and the averages begin anew.
		/// </summary>
		private void beginBreath(bool patientTriggered, bool ventilationStart)
		{
			if (m_BreathRunning)
			{
				int slot = m_Breaths++ % AVERAGED_BREATHS;
				m_RingTimes[slot] = m_Steps * DT;
				m_RingVte[slot] = m_Vte;
				m_RingSpont[slot] = m_Spont;
				float time = 0, vte = 0, vteSpont = 0;
				int spont = 0, n = Math.Min(m_Breaths, AVERAGED_BREATHS);
				for (int i = 0; i < n; i++)
				{
					time += m_RingTimes[i];
					vte += m_RingVte[i];
					if (m_RingSpont[i])
					{
						spont++;
						vteSpont += m_RingVte[i];
					}
				}
				float fTotal = 60 * n / time, fSpont = 60 * spont / time, peep = m_Paw;
				float minuteVolume = vte * 0.06f / time;
				float ibw = m_Patient.getIBW();
				// Alveolar ventilation, with the dead space of 2.2 ml/kg IBW, sets the CO2:
				// PaCO2 = 0.863 * VCO2 / VA (mmHg, ml/min, l/min).
				float alveolar = Math.Max(0.1f, minuteVolume - fTotal * ASVLogic.C_VDS_PER_KG * ibw / 1000);
				float etco2 = Math.Min(150, 0.863f * m_Patient.CO2Production / alveolar);
				// Alveolar gas equation (PaCO2 taken as etCO2, PaO2 as the alveolar PO2, mmHg) and
				// Severinghaus' dissociation curve: FiO2 21 % at 40 mmHg gives PAO2 100, SpO2 97.7 %.
				float pao2 = Math.Max(0, m_Patient.FiO2 / 100 * (760 - 47) - etco2 / 0.8f);
				float spo2 = 100 / (23400 / (pao2 * pao2 * pao2 + 150 * pao2) + 1);

				m_LastVti = m_Vti;
				m_LastVte = m_Vte;
				m_LastVPRatio = m_Ppeak > peep ? m_Vti / (m_Ppeak - peep) : Parameter.NEGATIVE_INVALID;
				set(mdl_outNum_full_set.MDL_O_VT, m_Vti);
				set(mdl_outNum_full_set.VTE, m_Vte);
				if (m_Spont)
					set(mdl_outNum_full_set.VTESpont, m_Vte);
				set(mdl_outNum_full_set.MDL_O_PMAX, m_Ppeak);
				set(mdl_outNum_full_set.MDL_O_P_PLAT, m_Pplat);
				set(mdl_outNum_full_set.MDL_O_P_MEAN, m_PawSum / m_Steps);
				set(mdl_outNum_full_set.PEEP, peep);
				set(mdl_outNum_full_set.Pinsp, m_Ppeak - peep);
				set(mdl_outNum_full_set.MDL_O_V_EXP_MIN, minuteVolume);
				set(mdl_outNum_full_set.MDL_O_V_EXP_MIN_S, vteSpont * 0.06f / time);
				set(mdl_outNum_full_set.MDL_O_ALV_VENT, alveolar);
				set(mdl_outNum_full_set.MDL_O_F_TOTAL, fTotal);
				set(mdl_outNum_full_set.MDL_O_RR_TOTAL, fTotal);
				set(mdl_outNum_full_set.MDL_O_F_SPONT, fSpont);
				set(mdl_outNum_full_set.MDL_O_F_CONTROL, fTotal - fSpont);
				set(mdl_outNum_full_set.Fspont_2_Ftotal, fSpont / fTotal);
				set(mdl_outNum_full_set.MDL_O_T_INSP, m_InspSteps * DT);
				set(mdl_outNum_full_set.MDL_O_T_EXP, (m_Steps - m_InspSteps) * DT);
				set(mdl_outNum_full_set.MDL_O_I_2_E, m_InspSteps / (float)(m_Steps - m_InspSteps));
				set(mdl_outNum_full_set.MDL_O_F_MX_INSP, m_PeakInspFlow * 0.06f);
				set(mdl_outNum_full_set.MDL_O_F_MX_EXP, m_PeakExpFlow * 0.06f);
				set(mdl_outNum_full_set.MDL_O_RSB_MONI, m_Vte > 0 ? fTotal * 1000 / m_Vte : Parameter.NEGATIVE_INVALID);
				set(mdl_outNum_full_set.VDaw, ASVLogic.C_VDS_PER_KG * ibw);
				set(mdl_outNum_full_set.MDL_O_VLEAK, 0);
				set(mdl_outNum_full_set.MDL_O_MV_LEAK, 0);
				set(mdl_outNum_full_set.MDL_O_ETCO2, etco2);
				set(mdl_outNum_full_set.FetCO2, etco2 / 7.13f);
				set(mdl_outNum_full_set.MDL_O_SPO2, spo2);
				set(mdl_outNum_full_set.MDL_O_OXYGEN, m_Patient.FiO2);
			}
			m_Sink.writePerBreathData(patientTriggered ? TriggerType.PATIENT_SUPPORT : TriggerType.TIME, (float[])m_Values.Clone(), (float[])ASVOutput.Clone());

			m_BreathRunning = !ventilationStart;
			if (ventilationStart)
				m_Breaths = 0;
			m_Spont = patientTriggered;
			if (patientTriggered)
				m_MuscleTime = 0;
			m_Steps = m_InspSteps = 0;
			m_Vti = m_Vte = m_Ppeak = m_PawSum = m_PeakInspFlow = m_PeakExpFlow = m_BreathVolume = 0;
		}

		private void set(mdl_outNum_full_set id, float value) => m_Values[(int)id] = value;

		/// <summary>
		/// The lung's own values need no breath to be measured; ASV reads them from the start.
		/// </summary>
		private void setMechanics()
		{
			float R = m_Patient.Resistance, C = m_Patient.Compliance;
			set(mdl_outNum_full_set.MDL_O_IBW, m_Patient.getIBW());
			set(mdl_outNum_full_set.MDL_O_C, C);
			set(mdl_outNum_full_set.Cstat, C);
			set(mdl_outNum_full_set.MDL_O_R_INSP, R);
			set(mdl_outNum_full_set.MDL_O_RC_EXP, R * C / 1000);
			set(mdl_outNum_full_set.MDL_O_RC_INSP, R * C / 1000);
		}

		public float getFlow_ml_per_sec() => m_Flow;

		public float getPaw() => m_Paw;

		/// <summary>
		/// R (mbar/(l/s)) times C (ml/mbar) is the time constant in ms.
		/// </summary>
		public float getMeasured_RCExp() => m_Patient.Resistance * m_Patient.Compliance;

		public float getMeasured_VPRatio() => m_LastVPRatio;

		public float getMeasured_Vti() => m_LastVti;

		public float getMeasured_Vte() => m_LastVte;

		public void setPEEP(float mbar) => Peep = mbar;

		/// <summary>
		/// The value last sent for this output; -1e6 when none was measured.
		/// </summary>
		public float getMonitoringValue(mdl_outNum_full_set id) => m_Values[(int)id];

		/// <summary>
		/// Volume delivered since the breath began, ml.
		/// </summary>
		public float getVolume() => m_BreathVolume;
	}
}
