/// <summary>
/// A float display (CurveValueSampler); nothing registers one, so it needs no members here.
/// </summary>
public interface IUpdatableValueFloat
{
}

/// <summary>
/// A display the ventilator pushes the value of ID() into once it is registered.
/// </summary>
public interface IUpdatableValueString
{
	string ID();
	void UpdateValue(string value);
}
