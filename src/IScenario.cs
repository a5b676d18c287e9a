/// <summary>
/// The scenario player a scene drives (scenario and chapter lists, run state, progression).
/// DummyScenarioImplementor implements it; nothing calls it through this interface.
/// </summary>
public interface IScenario
{
}
