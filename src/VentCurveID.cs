/// <summary>
/// The curves the monitor buffers; the values index its curve arrays.
/// </summary>
public enum VentCurveID
{
	Paw = 0,
	Ptrach,
	Peso,
	Flow,
	Volume,
	PCO2,
	FCO2,
	Ptp,
	MAX_CURVES
}
