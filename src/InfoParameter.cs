/// <summary>
/// Holds a value identified by an InfoParameterID, whose unit is taken from the ID_2_UNIT table by
/// position. SetValue raises a VALUE event only when the stored value actually changes.
/// </summary>
public class InfoParameter : IndicatedParameter
{
	public InfoParameter(int id, ParamUnit idUnit)
		: base(id, idUnit) {}

	/// <summary>
	/// ID_2_UNIT must have one unit per InfoParameterID, in enum order.
	/// </summary>
	public InfoParameter(InfoParameterID id) : base((int)id, ID_2_UNIT[(int)id])
	{
		Name = id.ToString();
		if (id == InfoParameterID.IBW_0)
			m_Format = Parameter.formatIBW;
	}

	public void SetValue(float newValue)
	{
		if (!IsValidValue(newValue))
			newValue = NEGATIVE_INVALID;

		if (m_value == newValue)
			return;

		beginUpdate();
		try {
			m_value = newValue;
			m_haveDisplay = false;
			dispatchEvent(ParameterEvents.VALUE);
		}
		finally {
			endUpdate();
		}
	}

	// function tables -------------------------------------------------

	private static ParamUnit[] ID_2_UNIT =
	{
		ParamUnit.KILOGRAMS,
		ParamUnit.LITRES_PER_MINUTE,
		ParamUnit.MILLILITRES_PER_KILOGRAMM,
		ParamUnit.BREATHS_PER_MINUTE,
		ParamUnit.SECONDS_2F,
		ParamUnit.SECONDS_2F,
		ParamUnit.SECONDS_2F,
		ParamUnit.SECONDS_2F,
		ParamUnit.I2E,
		ParamUnit.SECONDS_1F
	};
}
