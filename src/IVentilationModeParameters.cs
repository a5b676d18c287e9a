/// <summary>
/// The controls of one mode (the running one or the preview) by unity id. getControl logs and
/// returns null for an unknown id; TryGetValue(string, ...) throws KeyNotFoundException for one.
/// </summary>
public interface IVentilationModeParameters
{
	string name { get; }
	ControlledParameter getControl(string unityId);
	bool TryGetValue(VentBackend.ModeControlID id, out ControlledParameter p);
	bool TryGetValue(string key, out ControlledParameter p);
}
