/// <summary>
/// The derived info values, slots 0..9 of ParameterLogic's info parameters: 0 IBW, 1 minute
/// volume, 2 Vt/kg, 3 rate, 4 Ti, 5 Te, 6 pause time, 7 Tlow, 8 I:E, 9 PV manoeuvre time.
/// IBW_0 is slot 0 under the name InfoParameter gives its IBW format.
/// </summary>
public enum InfoParameterID
{
	IBW = 0,
	IBW_0 = 0
}
