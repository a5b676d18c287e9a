namespace VentBackend
{
	/// <summary>
	/// The patient the ventilator breathes for. VentModel asks it for the spontaneous period at
	/// each breath start and while waiting in expiration; ParameterLogic gets the patient data
	/// (height, gender, IBW) from it.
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
	}
}
