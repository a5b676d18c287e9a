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
