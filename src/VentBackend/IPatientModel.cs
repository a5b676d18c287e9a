namespace VentBackend
{
	/// <summary>
	/// The patient the ventilator breathes for. VentModel asks it for the spontaneous period at
	/// each breath start and while waiting in expiration; ParameterLogic gets the patient data
	/// (height, gender, IBW) from it. The lung model reads the mechanics and drive properties.
	/// </summary>
	public interface IPatientModel
	{
		/// <summary>
		/// Called at every breath start. Returns the patient's next spontaneous period in ms, 0 when
		/// the patient does not breathe on its own.
		/// </summary>
		int beginInspiration(TriggerType trigger, bool mandatoryVolume, float mechanicalRate, float peep, float target, float fio2, float mechanicalIE);

		/// <summary>
		/// The same period as beginInspiration, polled while no breath is triggered.
		/// </summary>
		int pollSpontaneousRate();

		void initAutoset(IPatientModelAutoset autoset);

		void setHeight_cm(float cm, bool standby);

		/// <summary>
		/// 0 male, 1 female.
		/// </summary>
		void setGender(int gender, bool standby);

		float getIBW();

		float calculateIBW(int gender, float height_cm);

		/// <summary>
		/// Airway resistance, mbar/(l/s).
		/// </summary>
		float Resistance { get; }

		/// <summary>
		/// Respiratory system compliance, ml/mbar.
		/// </summary>
		float Compliance { get; }

		/// <summary>
		/// Spontaneous rate, 1/min; 0 for a passive patient.
		/// </summary>
		float PatientRate { get; }

		/// <summary>
		/// Peak inspiratory muscle pressure of a spontaneous breath, mbar; 0 for a passive patient.
		/// </summary>
		float PatientEffort { get; }

		/// <summary>
		/// Metabolic rate relative to normal (1 = normal).
		/// </summary>
		float MetabolicRate { get; }

		/// <summary>
		/// CO2 production, ml/min.
		/// </summary>
		float CO2Production { get; }
	}
}
