using UnityEngine;

namespace VentBackend
{
	/// <summary>
	/// Adaptive support ventilation. At each breath start it takes the target minute volume from
	/// %MinVol and the IBW, the rate of least work (Otis) for the measured expiratory time
	/// constant, and moves both into the protection limits MonitorLogic computed at the last
	/// breath; the volume per breath follows from them. The inspiratory pressure is adapted toward
	/// that volume as APV does, within the pressure limit.
	/// </summary>
	public class ASVController : IIASVController
	{
		private readonly LungModel m_Lung;
		private readonly IASVStatus m_Status;
		private readonly APVController m_Pressure = new APVController();
		private float m_Plimit = 100;
		private float m_MinVol = 100;
		private float m_Rate = 15;
		private float m_I2E = 0.5f;
		private float m_Vt = Parameter.NEGATIVE_INVALID;	// no volume target before the first breath

		public ASVController(LungModel lung, IASVStatus status)
		{
			m_Lung = lung;
			m_Status = status;
		}

		/// <summary>
		/// Asleep it sends no targets (zeros are "no target" to the ASV display).
		/// </summary>
		public void sleep()
		{
			m_Pressure.sleep();
			System.Array.Clear(m_Lung.ASVOutput, 0, m_Lung.ASVOutput.Length);
		}

		public void start() => m_Pressure.start();

		/// <summary>
		/// For example IBW 70, 100 %, RC 0.6 s: 7000 ml/min, and Otis gives about 14 /min (500 ml)
		/// before the protection limits apply.
		/// </summary>
		public void beginInspiration()
		{
			float ibw = m_Lung.getMonitoringValue(mdl_outNum_full_set.MDL_O_IBW);
			float rc = m_Lung.getMonitoringValue(mdl_outNum_full_set.MDL_O_RC_EXP);
			float deadSpace = ASVLogic.C_VDS_PER_KG * ibw;
			float minuteVolume = ASVLogic.calculateMVTarget(ibw, m_MinVol);
			// Otis for the alveolar ventilation MV - f Vd; it converges in a few rounds from the
			// last rate.
			for (int i = 0; i < 4; i++)
				m_Rate = ASVLogic.calculateOtisRate(minuteVolume - m_Rate * deadSpace, deadSpace, rc / 60);

			float minRate, maxRate, minVolume, maxVolume;
			m_Status.getProtectionLimits(out minRate, out maxRate, out minVolume, out maxVolume);
			minRate = Mathf.Max(minRate, ASVLogic.C_FREQ_MIN);
			maxRate = Mathf.Min(maxRate, ASVLogic.C_FREQ_MAXMAX);
			// A volume moved into its limits takes the rate that still gives the minute volume.
			m_Vt = Mathf.Clamp(minuteVolume / Mathf.Clamp(m_Rate, minRate, maxRate), minVolume, maxVolume);
			m_Rate = Mathf.Clamp(minuteVolume / m_Vt, minRate, maxRate);

			// Expiration lasts three time constants, kept between I:E 1:2 and 1:4.
			float cycle = 60 / m_Rate;
			float expiration = Mathf.Clamp(3 * rc, 2 * cycle / 3, 0.8f * cycle);
			m_I2E = (cycle - expiration) / expiration;

			m_Pressure.update(Mathf.RoundToInt(1000 * cycle), m_Vt, m_Lung.Peep, m_Plimit, m_Lung.getMeasured_VPRatio(), m_Lung.getMeasured_Vti(), m_Lung.getMeasured_Vte());

			m_Lung.ASVOutput[2] = m_Pressure.P_control;
			m_Lung.ASVOutput[3] = m_Vt;
			m_Lung.ASVOutput[4] = minuteVolume;
			m_Lung.ASVOutput[6] = m_Lung.Peep;
			m_Lung.ASVOutput[21] = m_Rate;
			m_Lung.ASVOutput[29] = m_Plimit;
		}

		public float getControl_Pinsp() => m_Pressure.P_control;

		public float getControl_Rate() => m_Rate;

		public float getControl_I2E() => m_I2E;

		public bool getControl_PressureLimited() => m_Pressure.P_limit;

		public float getControl_VTarget() => m_Vt;

		public void setParam_Plimit(float mbar) => m_Plimit = mbar;

		public void setParam_MinVol(float percent) => m_MinVol = percent;
	}
}
