using System;
using System.Collections.Generic;
using System.Linq;
using VentBackend;
using Xunit;

/// <summary>
/// The lung model, the ASV and APV controllers and the VentModel flow timer, through VentModel,
/// ParameterLogic_C6, MonitorLogic and the patient model wired as VentilatorLogic wires them.
/// </summary>
public class LungModelTests : SimulationTests
{
    public LungModelTests() : base("I_2_E")
    {
    }

    private float Monitored(mdl_outNum_full_set id) => monitor.GetMonitoredParamValue(id);

    [Fact]
    public void VolumeControlDeliversTheSetVolume()
    {
        Ventilate("(S)CMV", 30, ("VT", 450));
        // VentModel keeps the flow on for the step at the end of the flow time too (about 1 %).
        Assert.InRange(Monitored(mdl_outNum_full_set.MDL_O_VT), 450, 460);
        Assert.Equal(Monitored(mdl_outNum_full_set.MDL_O_VT), Monitored(mdl_outNum_full_set.VTE), 0);
    }

    [Fact]
    public void PressureControlGivesTheVolumeOfTheLungsTimeConstant()
    {
        Ventilate("PCV+", 30, ("Pcontrol", 15), ("PEEP", 5), ("Pramp", 0), ("Rate", 15), ("I_2_E", -1));
        // Ti 1.333 s, Te 2.667 s; the steady state of charging and emptying through R*C.
        float tau = patient.Resistance * patient.Compliance / 1000;
        float a = MathF.Exp(-1.3333f / tau), b = MathF.Exp(-2.6667f / tau);
        float expected = patient.Compliance * 15 * (1 - a) * (1 - b) / (1 - a * b);
        Assert.InRange(Monitored(mdl_outNum_full_set.VTE), 0.98f * expected, 1.02f * expected);
        Assert.Equal(5, Monitored(mdl_outNum_full_set.PEEP), 1);
    }

    [Fact]
    public void ASVReachesItsTargetsOverSomeBreaths()
    {
        Ventilate("ASV", 60, ("Percent_MinVol", 100));
        var status = (IASVStatus)monitor;
        Assert.InRange(status.getActualVolume(), 0.95f * status.getTargetVolume(), 1.05f * status.getTargetVolume());
        Assert.InRange(Monitored(mdl_outNum_full_set.MDL_O_V_EXP_MIN), 0.95f * status.getTargetMinuteVolume(), 1.05f * status.getTargetMinuteVolume());
    }

    [Fact]
    public void SpO2FollowsTheAlveolarCO2AndIEFollowsTheTiming()
    {
        Ventilate("PCV+", 30, ("Oxygen", 21), ("Rate", 15), ("I_2_E", -1));
        Assert.Equal("1:2.0", monitor.GetMonitoredParam("MDL_O_I_2_E").GetCurrentValueString());
        float normal = Monitored(mdl_outNum_full_set.MDL_O_SPO2);
        // On room air, less ventilation leaves more CO2 and less O2 in the alveoli.
        logic.GetParam("Rate").ChangeValue(6);
        Run(60);
        Assert.InRange(normal, 98, 99);
        Assert.InRange(Monitored(mdl_outNum_full_set.MDL_O_SPO2), 96, 97.5f);
    }

    [Fact]
    public void APVAdaptsThePressureToTheTargetVolume()
    {
        Ventilate("APVcmv", 40, ("VT", 350));
        Assert.Equal(350, Monitored(mdl_outNum_full_set.MDL_O_VT), 0);
        Assert.Equal(vent.getAPVController().getControl_Pinsp(), Monitored(mdl_outNum_full_set.Pinsp), 1);
    }

    [Fact]
    public void PatientTriggeredVolumeBreathKeepsItsFlowShape()
    {
        // Patient period 3 s against an SIMV cycle of 5 s: most mandatory breaths are triggered
        // inside the trigger window, where the cycle timer runs negative.
        patient.CustomModeSettingsFloat("pt_motiv", 1);
        patient.CustomModeSettingsFloat("otis_mod", 20 / patient.PatientRate - 1);
        var volumes = new List<float>();
        EventSystemExtension.StartBreath.AddListener(() => volumes.Add(Monitored(mdl_outNum_full_set.MDL_O_VT)));
        Ventilate("SIMV", 60, ("VT", 500), ("Rate", 12), ("Flow_pattern", 3), ("Psupport", 0));
        Assert.InRange(volumes.Count, 15, 25);
        Assert.InRange(volumes.Max(), 490, 510);
    }
}
