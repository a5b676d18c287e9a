namespace VentBackend
{
	/// <summary>
	/// The control settings the ventilator reads: the active value of a control, whether or not the
	/// control is active in the current mode.
	/// </summary>
	public interface IVentilatorSettings
	{
		float getFloat(ModeControlID id);
		int getInt(ModeControlID id);
	}
}
