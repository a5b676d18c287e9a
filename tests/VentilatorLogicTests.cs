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

    [Fact]
    public void Standby_StopsBreaths()
    {
        VentilatorLogic vent = TestWorld.Build();
        CanvasGroup standbyScreen = TestWorld.Make<CanvasGroup>("Standby screen");
        TestWorld.Make<StandbyMenu>("StandbyMenu", m => TestWorld.SetField(m, "cgr_myCanvasGroup", standbyScreen));
        C3_powerButton power = TestWorld.Make<C3_powerButton>("Power", p => p.toggleObjects = new GameObject[0]);
        UnityPlayer.Frame();
        vent.parameterLogic.SetActiveVentilationMode("PCV+");
        vent.SetModeRunning();
        Assert.Equal(0f, standbyScreen.alpha);
        Assert.True(TestWorld.Breaths(20) > 0);

        power.OnPointerClick(null);

        Assert.Equal(0, TestWorld.Breaths(30));
        Assert.Equal(RunMode.Standby, vent.RunModeActive);
        Assert.Equal(VentBackend.VentilatorState.STANDBY, vent.ventModel.getState());
        Assert.Equal(1f, standbyScreen.alpha);
    }

    [Fact]
    public void ModeConfirmedWhileRunning_TakesEffect()
    {
        // The default patient is passive: in SPONT nothing triggers a breath.
        VentilatorLogic vent = TestWorld.Running("PCV+", 10);

        vent.parameterLogic.SetActiveVentilationMode("SPONT");
        UnityPlayer.Run(3);

        Assert.Equal("SPONT", vent.activeModeName);
        Assert.Equal(0, TestWorld.Breaths(10));
    }
}
