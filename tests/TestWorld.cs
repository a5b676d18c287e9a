using UnityEngine;

/// <summary>
/// Shared test helper: a fresh player with the objects the ventilator's scene holds for the
/// simulation (the application manager and VentilatorLogic), built behind the licence gate.
/// </summary>
public static class TestWorld
{
    public static VentilatorLogic Build(bool isC6 = true)
    {
        UnityPlayer.Reset();
        new GameObject("_appManager").AddComponent<ApplicationManager>().isC6 = isC6;
        return new GameObject("VentilatorLogic").AddComponent<VentilatorLogic>();
    }

    /// <summary>
    /// Picks the mode and presses the standby screen's start button, then runs the given seconds.
    /// </summary>
    public static VentilatorLogic Running(string mode, float seconds, bool isC6 = true)
    {
        VentilatorLogic vent = Build(isC6);
        vent.parameterLogic.SetActiveVentilationMode(mode);
        vent.SetModeRunning();
        UnityPlayer.Run(seconds);
        return vent;
    }

    public static float Monitored(string id)
    {
        return VentilatorLogic.Instance.monitorLogic.GetMonitoredParam(id).GetValue();
    }

    /// <summary>
    /// Runs the given seconds and returns the number of breaths started meanwhile.
    /// </summary>
    public static int Breaths(float seconds)
    {
        int breaths = 0;
        UnityEngine.Events.UnityAction count = () => breaths++;
        EventSystemExtension.StartBreath.AddListener(count);
        UnityPlayer.Run(seconds);
        EventSystemExtension.StartBreath.RemoveListener(count);
        return breaths;
    }

    /// <summary>
    /// A scene object: the component's serialized fields are set before Awake and OnEnable, as
    /// when a scene loads.
    /// </summary>
    public static T Make<T>(string name, System.Action<T> serialize = null) where T : Component
    {
        GameObject go = new GameObject(name);
        go.SetActive(false);
        T c = go.AddComponent<T>();
        serialize?.Invoke(c);
        go.SetActive(true);
        return c;
    }

    public static void SetField(object target, string field, object value)
    {
        target.GetType().GetField(field, System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Public).SetValue(target, value);
    }
}

/// <summary>
/// Base of the tests that drive the simulation's objects directly, as VentilatorLogic wires them
/// (C6), each test on a fresh player, with the timing control the config screen stores ("TI",
/// "I_2_E" or "Peak_flow").
/// </summary>
public abstract class SimulationTests
{
    protected readonly MonitorLogic monitor;
    protected readonly DummyPatientModel patient;
    protected readonly VentBackend.VentModel vent;
    protected readonly ParameterLogic logic;

    protected SimulationTests(string tiCode = "TI")
    {
        // The timing choice is kept away from the PlayerPrefs file the start reads.
        UnityPlayer.PersistentDataPath = System.IO.Path.Combine(System.IO.Path.GetTempPath(), "SimulationTests");
        UnityPlayer.Reset();
        PlayerPrefs.SetString("TICode", tiCode);
        new GameObject("_appManager").AddComponent<ApplicationManager>().isC6 = true;
        VentilatorLogic sim = new GameObject("VentilatorLogic").AddComponent<VentilatorLogic>();
        monitor = sim.monitorLogic;
        patient = sim.patientModel;
        vent = sim.ventModel;
        logic = sim.parameterLogic;
    }

    /// <summary>
    /// Steps the ventilator and the monitor in VentilatorLogic's 20 ms step without frames, so
    /// also in standby.
    /// </summary>
    protected void Run(float seconds)
    {
        for (int i = 0; i < seconds * 50; i++)
        {
            vent.Interval(0.02f);
            monitor.Interval(0.02f);
        }
    }
}
