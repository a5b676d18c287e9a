namespace VentBackend
{
	/// <summary>
	/// Tube resistance coefficients per inner diameter in half-mm steps from 2.5 mm to 10 mm, for
	/// the ATC, which VentModel keeps switched off. The coefficients themselves are not known, so
	/// the tables hold zeros.
	/// </summary>
	public static class TubeCoefficients
	{
		public static readonly float[] ET_TUBE = new float[16];
		public static readonly float[] TT_TUBE = new float[16];
	}
}
