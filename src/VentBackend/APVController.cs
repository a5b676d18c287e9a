using UnityEngine;

namespace VentBackend
{
	public interface IAPVController
	{
		/// <summary>
		/// The inspiratory pressure above PEEP now applied, mbar.
		/// </summary>
		float getControl_Pinsp();
	}

	/// <summary>
	/// Adaptive pressure ventilation: each mandatory breath the inspiratory pressure moves toward
	/// the pressure the last breath's volume per pressure says the target volume needs, by at most
	/// MAX_STEP, between MIN_PRESSURE and the pressure limit.
	/// </summary>
	public class APVController : IAPVController
	{
		private const float START_PRESSURE = 10;	// mbar above PEEP, first breath after start
		private const float MIN_PRESSURE = 5;
		private const float MAX_STEP = 2;

		public float P_control = START_PRESSURE;
		public bool P_limit;
		private bool m_Awake;

		public void sleep() => m_Awake = false;

		/// <summary>
		/// Begins again from the start pressure only when it was asleep.
		/// </summary>
		public void start()
		{
			if (!m_Awake)
				P_control = START_PRESSURE;
			m_Awake = true;
			P_limit = false;
		}

		/// <summary>
		/// pLimit is absolute. vpRatio of 0 or less (no breath measured yet) keeps the pressure.
		/// For example, target 500 ml with 40 ml/mbar wants 12.5 mbar; from 10 it gets there in
		/// two breaths.
		/// </summary>
		public void update(int cycleTime_ms, float vtTarget_ml, float peep_mbar, float pLimit_mbar, float vpRatio, float vti_ml, float vte_ml)
		{
			float wanted = vpRatio > 0 ? vtTarget_ml / vpRatio : P_control;
			P_control = Mathf.Max(MIN_PRESSURE, P_control + Mathf.Clamp(wanted - P_control, -MAX_STEP, MAX_STEP));
			P_limit = P_control > pLimit_mbar - peep_mbar;
			if (P_limit)
				P_control = pLimit_mbar - peep_mbar;
		}

		public float getControl_Pinsp() => P_control;
	}
}
