namespace VentBackend
{
	/// <summary>
	/// Held (unused) by DummyScenarioImplementor; the patient model it reads is
	/// VentilatorLogic.Instance.patientModel.
	/// </summary>
	public class ValnolorAPI
	{
	}
}
