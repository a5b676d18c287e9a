using System;
using System.Collections.Generic;
using System.Linq;
using VentBackend;
using Xunit;

/// <summary>
/// The rules the core types carry, through ParameterLogic, MonitorLogic and VentModel wired with
/// the project's own lung, patient and ASV classes (as VentilatorLogic wires them).
/// </summary>
public class CoreTests : SimulationTests
{
    [Fact]
    public void PickingAModeActivatesItsControls()
    {
        logic.SetVirtualVentilationMode("PCV+");
        Assert.True(logic.GetParam("Pcontrol").State.IsPreset());
        Assert.False(logic.GetParam("Pcontrol").State.IsActive());

        logic.SetActiveVentilationMode("PCV+");
        Assert.Equal(VentModeID.PCMV, logic.GetCurrentModeID());
        Assert.True(logic.GetParam("Pcontrol").State.IsActive());
        Assert.True(logic.GetParam("Percent_MinVol").State.IsIdle());
    }

    [Fact]
    public void LeavingTheStartModeBeforeASVRanKeepsTheVolumeSetting()
    {
        // An ASV that never breathed has no volume target, so VT keeps its default, not its minimum.
        logic.SetActiveVentilationMode("(S)CMV");
        Assert.NotEqual(logic.GetParam("VT").GetMinValue(), logic.GetParam("VT").GetActiveValueFloat());
    }

    [Fact]
    public void PreviewTakesOverSettingsButLeavesTheRunningOnes()
    {
        logic.SetActiveVentilationMode("PCV+");
        logic.GetParam("PEEP").ChangeValue(8f);

        logic.SetVirtualVentilationMode("APRV");
        Assert.Equal(8f, logic.GetParam("Plow APRV").GetCurrentValueFloat());
        logic.CancelVirtualVentilationMode();
        Assert.Equal(8f, logic.GetParam("PEEP").GetActiveValueFloat());
    }

    [Fact]
    public void UserChangeMovesTheLimitsOfItsSiblings()
    {
        // The start mode is ASV: its pressure limit stays 5 mbar above PEEP.
        logic.GetParam("PEEP").ChangeValue(12f);
        Assert.Equal(17f, logic.GetParam("Pasvlimit").GetDynamicMin());
    }

    [Fact]
    public void MonitoredValuePastItsLimitRaisesTheAlarmAndLogsIt()
    {
        Ventilate("PCV+", 15);
        logic.GetParam("Vt_high").ChangeValue(monitor.GetMonitoredParamValue(mdl_outNum_full_set.MDL_O_VT) / 2);
        Run(10);

        var events = (IDeviceEvents)monitor;
        Assert.Equal(DeviceAlarmData.AlarmID.VT_HIGH, events.getCurrentAlarm().AlarmId);
        Assert.Contains(events.getAllEvents(), e => e is DeviceAlarm alarm && alarm.AlarmId == DeviceAlarmData.AlarmID.VT_HIGH);
        Assert.Contains(events.getAllEvents(), e => e.EventClass == DeviceEventClass.SETTING_LIMIT);
    }

    [Fact]
    public void AnInverseRatioSetInStandbyIsAlarmedOnStart()
    {
        // Ti 2.5 s of a 4 s breath.
        Ventilate("PCV+", 1, ("Rate", 15), ("TI", 2.5f));
        Assert.Contains(((IDeviceEvents)monitor).getActiveAlarmBuffer(), a => a.AlarmId == DeviceAlarmData.AlarmID.INVERSE_RATIO);
    }

    [Fact]
    public void HoldsAreLoggedAndMeasureThePlateauAndTheIntrinsicPEEP()
    {
        // A time constant of 2 s against Ti 1 s and Te 2 s: the lung neither fills nor empties.
        patient.CustomModeSettingsFloat("r_mech", 30);
        Ventilate("PCV+", 30, ("TI", 1), ("Rate", 20));
        var plateaus = new List<float>();
        monitor.GetMonitoredParam("MDL_O_P_PLAT").registerEventHandler((p, e) => plateaus.Add(p.GetValue()));
        logic.StartManeuver_InspHold();
        Run(5);
        float held = VentilatorLogic.Instance.rcModel.getPaw();
        Run(10);

        Assert.True(held < monitor.GetMonitoredParamValue(mdl_outNum_full_set.MDL_O_PMAX) - 2);
        Assert.Contains(plateaus, p => Math.Abs(p - held) < 0.01f);
        var labels = ((IDeviceEvents)monitor).getAllEvents().Select(e => e.formatLabel()).ToList();
        Assert.Contains("Insp hold Started", labels);
        Assert.Contains("Insp hold 10.0 s", labels);

        logic.StartManeuver_ExpHold();
        Run(5);
        float intrinsic = VentilatorLogic.Instance.rcModel.getPaw() - logic.GetParam("PEEP").GetValue();
        Run(10);
        Assert.True(intrinsic > 1);
        Assert.Equal(intrinsic, monitor.GetMonitoredParamValue(mdl_outNum_full_set.MDL_O_INTR_PEEP), 2);
    }

    [Fact]
    public void ApneaStartsTheBackupMode()
    {
        // The default patient does not breathe on its own.
        logic.SetActiveVentilationMode("SPONT");
        logic.setApneaBackup(true);
        logic.OffStandby();
        Run(60);

        Assert.Equal(VentilatorState.BACKUP_VENTILATION, vent.getState());
        Assert.Equal(VentModeID.PCMV, logic.GetBackupModeID());

        // Resuming SPONT while another mode is previewed drops the preview.
        logic.SetVirtualVentilationMode("(S)CMV");
        logic.SetActiveVentilationMode("SPONT");
        Assert.NotEqual(VentilatorState.BACKUP_VENTILATION, vent.getState());
        Assert.False(logic.GetParam("Rate").State.IsActive());
    }
}
