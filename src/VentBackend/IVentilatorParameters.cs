namespace VentBackend
{
	/// <summary>
	/// The lung and pneumatics that VentModel ventilates, stepped once per 20 ms.
	/// </summary>
	public interface IVentilatorParameters
	{
		/// <summary>
		/// pressure: the airway pressure to reach (mbar); flow: the largest flow allowed for it
		/// (ml/s, 0 = valves closed); flags: VentModel's flags of this step, passed on unchanged.
		/// </summary>
		void Interval(uint flags, float pressure, float flow);

		/// <summary>
		/// Airway flow in ml/s, into the patient positive.
		/// </summary>
		float getFlow_ml_per_sec();

		float getPaw();

		/// <summary>
		/// Expiratory time constant in ms; 0 or less when none is measured.
		/// </summary>
		float getMeasured_RCExp();

		/// <summary>
		/// Inspired volume per inspiratory pressure above PEEP of the last breath, ml/mbar.
		/// </summary>
		float getMeasured_VPRatio();

		float getMeasured_Vti();

		float getMeasured_Vte();

		void setPEEP(float mbar);
	}
}
