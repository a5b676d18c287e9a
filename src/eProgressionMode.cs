/// <summary>
/// How a scenario moves through its chapters: scripted (0) or by hand (1), as
/// DummyScenarioImplementor stores it.
/// </summary>
public enum eProgressionMode
{
    Automatic = 0,
    Manual = 1
}
