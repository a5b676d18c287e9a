/// <summary>
/// Gives the Parameter that a pid string names, through its single Lookup method.
/// </summary>
public interface IParameterLookup
{
	Parameter Lookup(string pid);
}
