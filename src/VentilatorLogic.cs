using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Builds the simulation (monitor, patient, lung model, ASV controller, ventilator, settings) in
/// Awake, owns the run state and advances the simulation each frame on scaled time.
/// </summary>
public class VentilatorLogic : MonoBehaviour
{
    public enum TimingType
    {
        PerBreath
    }

    /// <summary>
    /// The ventilator and the monitor always advance in the ventilator's own 20 ms step.
    /// </summary>
    const float STEP_SEC = 0.02f;

    public static VentilatorLogic Instance { get; private set; }

    public MonitorLogic monitorLogic { get; private set; }
    public DummyPatientModel patientModel { get; private set; }
    public VentBackend.LungModel rcModel { get; private set; }
    public VentBackend.VentModel ventModel { get; private set; }
    public ParameterLogic parameterLogic { get; private set; }
    public ParameterLogic myPM { get { return parameterLogic; } }
    public DummyParamSingletonsModeManager SingletonsModeManager { get; private set; }
    public VentBackend.VentConfigTimingPhilosophy ConfigTimingPhilosophy { get; private set; }
    public RunMode RunModeActive { get; private set; }

    public string activeModeName { get { return parameterLogic.ActiveVentilationMode.name; } }
    public string virtualModeName { get { return parameterLogic.VirtualVentilationMode.name; } }

    List<IUpdatableValueString> m_perBreathStrings = new List<IUpdatableValueString>();
    float m_stepTime;

    void Awake()
    {
        Instance = this;
        RunModeActive = RunMode.Standby;
        // The "TICode" choice of the config screen names the timing control that is shown.
        switch (PlayerPrefs.GetString("TICode", "TI"))
        {
            case "I_2_E": ConfigTimingPhilosophy = VentBackend.VentConfigTimingPhilosophy.I2E_PAUSE; break;
            case "Peak_flow": ConfigTimingPhilosophy = VentBackend.VentConfigTimingPhilosophy.PEAKFLOW_TIP; break;
            default: ConfigTimingPhilosophy = VentBackend.VentConfigTimingPhilosophy.TI_PAUSE; break;
        }
        monitorLogic = new MonitorLogic();
        patientModel = new DummyPatientModel();
        rcModel = new VentBackend.LungModel(monitorLogic, patientModel);
        VentBackend.ASVController asvController = new VentBackend.ASVController(rcModel, monitorLogic);
        ventModel = new VentBackend.VentModel(rcModel, patientModel, asvController, ConfigTimingPhilosophy);
        if (ApplicationManager.Instance.isC6)
        {
            parameterLogic = new ParameterLogic_C6(monitorLogic, ventModel, patientModel);
        }
        else
        {
            parameterLogic = new ParameterLogic_C3(monitorLogic, ventModel, patientModel);
        }
        ventModel.SetInput(parameterLogic);
        SingletonsModeManager = new DummyParamSingletonsModeManager(parameterLogic);
        EventSystemExtension.StartBreath.AddListener(PushPerBreathValues);
    }

    void OnDestroy()
    {
        EventSystemExtension.StartBreath.RemoveListener(PushPerBreathValues);
    }

    void Update()
    {
        m_stepTime += Time.deltaTime;
        if (m_stepTime < STEP_SEC)
        {
            return;
        }
        while (m_stepTime >= STEP_SEC)
        {
            m_stepTime -= STEP_SEC;
            ventModel.Interval(STEP_SEC);
            monitorLogic.Interval(STEP_SEC);
        }
        EventSystemExtension.TriggerRCModelInterval();
    }

    /// <summary>
    /// Leaves standby and ventilates in the active mode (the start button of the standby screen).
    /// </summary>
    public void SetModeRunning()
    {
        RunModeActive = RunMode.Running;
        parameterLogic.OffStandby();
        EventSystemExtension.TriggerStartRunMode();
    }

    public void SetModeStandby()
    {
        RunModeActive = RunMode.Standby;
        parameterLogic.OnStandby();
        EventSystemExtension.TriggerStandby();
    }

    public void RegisterUpdatableString(IUpdatableValueString updatable, TimingType timing)
    {
        m_perBreathStrings.Add(updatable);
        updatable.UpdateValue(GetValueString(updatable.ID()));
    }

    void PushPerBreathValues()
    {
        foreach (IUpdatableValueString updatable in m_perBreathStrings)
        {
            updatable.UpdateValue(GetValueString(updatable.ID()));
        }
    }

    /// <summary>
    /// A monitored value by its monitor id, otherwise the control with that unity id.
    /// </summary>
    string GetValueString(string id)
    {
        if (monitorLogic.MonitorHashContainsID(id))
        {
            return monitorLogic.GetMonitoredParam(id).GetCurrentValueString();
        }
        ControlledParameter p = parameterLogic.GetParam(id);
        return p != null ? p.GetCurrentValueString() : Parameter.INVALID_VALUE_DISPLAY;
    }
}
