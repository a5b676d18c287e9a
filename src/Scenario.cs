using System.Collections.Generic;

/// <summary>
/// A scenario as loaded from a .sce file (JSON): its name, the patient settings it starts from
/// (only those that differ from the default scenario) and its chapters.
/// </summary>
public class Scenario
{
    /// <summary>
    /// Index of the default scenario, the first in name order.
    /// </summary>
    public const int Scenario_default = 0;

    public string name;
    public Dictionary<string, float> settings;
    public Chapter[] chapters;
}
