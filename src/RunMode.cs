/// <summary>
/// Run state of the ventilator owned by VentilatorLogic.
/// </summary>
public enum RunMode
{
    Standby,
    Running
}
