namespace VentBackend
{
	/// <summary>
	/// The ASV controller VentModel asks at each ASV breath start for the breath's pressure and
	/// timing.
	/// </summary>
	public interface IIASVController
	{
		void sleep();

		void start();

		/// <summary>
		/// Called at each breath start in ASV, before the getters below.
		/// </summary>
		void beginInspiration();

		/// <summary>
		/// Inspiratory pressure above PEEP, mbar.
		/// </summary>
		float getControl_Pinsp();

		/// <summary>
		/// Breaths per minute, above 0.
		/// </summary>
		float getControl_Rate();

		/// <summary>
		/// Ti/Te as a fraction, e.g. 0.5 for 1:2.
		/// </summary>
		float getControl_I2E();

		bool getControl_PressureLimited();

		/// <summary>
		/// Target tidal volume, ml.
		/// </summary>
		float getControl_VTarget();

		/// <summary>
		/// Highest airway pressure (absolute), mbar.
		/// </summary>
		void setParam_Plimit(float mbar);

		/// <summary>
		/// %MinVol, percent of the normal minute volume for the IBW.
		/// </summary>
		void setParam_MinVol(float percent);
	}
}
