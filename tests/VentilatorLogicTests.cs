/*
 * Starts PCV+ from standby on a fresh TestWorld and runs 30 s of frames. It then checks that the
 * monitored total rate is within one of the set Rate, that VTE lies between 100 and 2000, and that
 * a GetValueForText read-out made before the run shows the monitor's own VTE string.
 */
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class VentilatorLogicTests
{
    [Fact]
    public void StartingVentilation_BreathsReachMonitorAndRegisteredReadOut()
    {
        VentilatorLogic vent = TestWorld.Build();
        GameObject go = new GameObject("VTE read-out");
        Text text = go.AddComponent<Text>();
        go.AddComponent<GetValueForText>().Value_ID = "VTE";
        Assert.Equal(RunMode.Standby, vent.RunModeActive);

        vent.parameterLogic.SetActiveVentilationMode("PCV+");
        vent.SetModeRunning();
        UnityPlayer.Run(30);

        Assert.Equal(RunMode.Running, vent.RunModeActive);
        Assert.Equal("PCV+", vent.activeModeName);
        float rate = vent.parameterLogic.GetParam("Rate").GetValue();
        Assert.InRange(TestWorld.Monitored("MDL_O_F_TOTAL"), rate - 1, rate + 1);
        Assert.InRange(TestWorld.Monitored("VTE"), 100, 2000);
        Assert.Equal(vent.monitorLogic.GetMonitoredParam("VTE").GetCurrentValueString(), text.text);
    }
}
