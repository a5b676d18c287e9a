namespace VentBackend
{
	/// <summary>
	/// Lets the patient model push startup values into the settings. Calls may be bracketed by
	/// beginUpdate/endUpdate (nesting); setVentilationParameter takes a control unity id and ignores
	/// unknown ids.
	/// </summary>
	public interface IPatientModelAutoset
	{
		void beginUpdate();
		void endUpdate();
		void setStartupParameters(int gender, float bodyHeight_cm, float ibw);
		void setVentilationParameter(string unityId, float value);
	}
}
