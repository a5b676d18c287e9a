/// <summary>
/// Where the lung model writes its output: writeCurveData once per 20 ms step with the flags of
/// that step, writePerBreathData once per breath start with the monitored values (indexed by
/// mdl_outNum_full_set, at most -1e6 = invalid) and the ASV controller's output.
/// </summary>
public interface IVentilatorParameterDataSink
{
	void writeCurveData(uint flags, float Paw, float Peso, float Ptp, float Flow, float Volume, float PCO2, float FCO2);
	void writePerBreathData(VentBackend.TriggerType trigger, float[] values, float[] asvOutput);
}
