/// <summary>
/// A display the ventilator pushes the value of control ID() into once it is registered.
/// </summary>
public interface IUpdatableValueFloat
{
	string ID();
	void UpdateValue(float value);
}

public interface IUpdatableValueString
{
	string ID();
	void UpdateValue(string value);
}
