using System.Linq;
using System.Reflection;
using UnityEngine;
using UnityEngine.UI;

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

    public static T Make<T>(string name, System.Action<T> serialize = null) where T : Component => UnityPlayer.SceneObject(name, serialize);

    /// <summary>
    /// A scene object (Make) whose widget references the setup left empty get fresh widgets as its
    /// children (a button with its label), so that an instance made from it has its own.
    /// </summary>
    public static T Scene<T>(string name, System.Action<T> setup = null) where T : Component => Make<T>(name, c =>
    {
        setup?.Invoke(c);
        foreach (FieldInfo f in typeof(T).GetFields(BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public))
        {
            System.Type type = f.FieldType;
            bool widget = type == typeof(GameObject) || type == typeof(CanvasGroup) || (typeof(Component).IsAssignableFrom(type) && !type.IsAbstract && (type.Namespace == "UnityEngine.UI" || type.Namespace == "TMPro"));
            if (!widget || (f.GetValue(c) is Object set && set))
                continue;
            GameObject go = new GameObject(f.Name);
            go.transform.SetParent(c.transform);
            f.SetValue(c, type == typeof(GameObject) ? go : go.AddComponent(type));
            if (type == typeof(Button))
                go.AddComponent<Text>();
        }
    });

    /// <summary>
    /// A setting's tile (ButtonRefHolder with its ParamControl) and the hot control with its slider
    /// that a click on the tile opens.
    /// </summary>
    public static HotButtonControl HotControl(string id, out ParamControl tile)
    {
        tile = Make<ButtonRefHolder>(id, b =>
        {
            b.unity_ID = id;
            b.gameObject.AddComponent<Button>();
            b.gameObject.AddComponent<ParamControl>().myBRef = b;
        }).GetComponent<ParamControl>();
        Slider slider = Make<Slider>("HotSlider");
        return Make<HotButtonControl>("HotButtonControl", h =>
        {
            h.gameObject.AddComponent<Image>();
            h.hotButtonControls = new[] { slider.gameObject };
            h.myHotSlider = slider;
            h.CurrentValueText = Make<Text>("Current");
        });
    }

    /// <summary>
    /// The alarm sound with a clip per priority, each played three times 3 s apart, then every
    /// secondRate seconds (0: no repeat).
    /// </summary>
    public static AlarmSoundManager AlarmSound(float secondRate)
    {
        return Make<AlarmSoundManager>("AlarmSound", a =>
        {
            a.gameObject.AddComponent<AudioSource>();
            a.AlarmSoundsByPriority = Enumerable.Range(0, 4).Select(i => AudioClip.Create("alarm" + i, 22050, 1, 44100, false)).ToArray();
            a.AST_ByPrio = Enumerable.Range(0, 4).Select(i => new AlarmSoundTiming { firstRate = 3, firstRatePlayNumber = 3, secondRate = secondRate }).ToArray();
            SetField(a, "go_alarmButton", new GameObject("AlarmButton"));
        });
    }

    public static void SetField(object target, string field, object value) => UnityPlayer.SetField(target, field, value);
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
    /// Picks the mode, changes the given settings, leaves standby and runs the given seconds.
    /// </summary>
    protected void Ventilate(string mode, float seconds, params (string id, float value)[] settings)
    {
        logic.SetActiveVentilationMode(mode);
        foreach (var s in settings)
            logic.GetParam(s.id).ChangeValue(s.value);
        logic.OffStandby();
        Run(seconds);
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
