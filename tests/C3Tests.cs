/*
 * Drives the ventilator's power button, start screen and standby timer as a user would, then
 * checks the run mode, the standby overlay, the breaths and the monitored volume. A second test
 * edits Pramp through the hot-button control and checks the step size and the slower peak flow.
 */
using UnityEngine;
using UnityEngine.UI;
using Xunit;

/// <summary>
/// The C3 ventilator: its power button, standby screen and timer, and its own control rule.
/// </summary>
public class C3Tests
{
    [Fact]
    public void PowerButtonShowsStartScreen_BreathsMonitored_ThenStandby()
    {
        VentilatorLogic vent = TestWorld.Build(false);
        CanvasGroup standbyScreen = TestWorld.Make<CanvasGroup>("Standby screen");
        TestWorld.Make<StandbyMenu>("StandbyMenu", m => TestWorld.SetField(m, "cgr_myCanvasGroup", standbyScreen));
        GameObject screen = new GameObject("Screen");
        // The screen starts inactive, so the check after the first power click shows that the
        // click activated it.
        screen.SetActive(false);
        Button start = TestWorld.Make<Button>("Start ventilation");
        start.transform.SetParent(screen.transform);
        start.onClick.AddListener(vent.SetModeRunning);
        Standbytime timer = TestWorld.Make<Standbytime>("Standby time", t => { t.gameObject.AddComponent<Text>(); TestWorld.SetField(t, "b_isMain", true); });
        C3_powerButton power = TestWorld.Make<C3_powerButton>("Power", p => p.toggleObjects = new[] { screen });
        UnityPlayer.Frame();

        // Called directly with null event data in place of a real pointer event.
        power.OnPointerClick(null);
        Assert.True(screen.activeInHierarchy);
        vent.parameterLogic.SetActiveVentilationMode("(S)CMV");
        start.onClick.Invoke();

        Assert.Equal(RunMode.Running, vent.RunModeActive);
        Assert.Equal(0f, standbyScreen.alpha);
        Assert.True(TestWorld.Breaths(30) >= 7);
        float vt = vent.parameterLogic.GetParam("Vt").GetValue();
        // The delivered volume must lie within 10 % of the set Vt, e.g. 450 to 550 for a Vt of
        // 500.
        Assert.InRange(TestWorld.Monitored("VTE"), 0.9f * vt, 1.1f * vt);

        power.OnPointerClick(null);
        timer.Enable();
        Assert.Equal(0, TestWorld.Breaths(65));
        Assert.Equal(RunMode.Standby, vent.RunModeActive);
        Assert.Equal(VentBackend.VentilatorState.STANDBY, vent.ventModel.getState());
        Assert.Equal(1f, standbyScreen.alpha);
        // 65 seconds written as hours, minutes and seconds: 0 h, 1 min, 5 s.
        Assert.Equal("00:01:05", timer.GetComponent<Text>().text);
    }

    [Fact]
    public void PrampDefaultsTo100AndStepsBy25OnC3_VentilatorRampsSlower()
    {
        VentilatorLogic vent = TestWorld.Running("PCV+", 20, false);
        float peakFlow = TestWorld.Monitored("MDL_O_F_MX_INSP");
        HotButtonControl hot = TestWorld.HotControl("Pramp", out ParamControl pramp);
        UnityPlayer.Frame();
        Assert.Equal(100f, vent.parameterLogic.GetParam("Pramp").GetValue());

        pramp.OnPointerClick(null);
        // One decrement from the default 100 gives 75, so a step is 25.
        hot.DecreaseActiveParam();
        Assert.Equal(75f, vent.SingletonsModeManager.GetEditValueFloat("Pramp", false));
        // Nine increments from 75 reach 75 + 9 × 25 = 300, the value confirmed below.
        for (int i = 0; i < 9; i++)
        {
            UnityPlayer.Frame();
            hot.IncreaseActiveParam();
        }
        hot.ConfirmHotButton();

        Assert.Equal(300f, vent.parameterLogic.GetParam("Pramp").GetValue());
        UnityPlayer.Run(20);
        Assert.True(TestWorld.Monitored("MDL_O_F_MX_INSP") < 0.9f * peakFlow);
    }
}
