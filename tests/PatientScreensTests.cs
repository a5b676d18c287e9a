/*
 * Drives the scenario player, the gender button and the patient activity switch through components
 * made by TestWorld, and checks what reaches the Text read-outs and the patient model. Each test
 * starts from TestWorld.Build, which resets the player and creates the application manager and
 * VentilatorLogic. The class resets the player again on Dispose, so no objects or time from one
 * test carry into the next. Read-outs are created before the first UnityPlayer.Frame, and values
 * are asserted only after frames or runs have let the components update.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

/// <summary>
/// The scenario player and the patient data and mechanics screens, on stand-in GameObjects wired
/// as the scene wires them. Scenarios: 0 Default (passive, 174 cm male), 1 ARDS.
/// </summary>
public class PatientScreensTests : IDisposable
{
    /// <summary>
    /// Every test builds into the same static UnityPlayer, so resetting here clears the objects and
    /// state that TestWorld.Build and the scene objects leave behind.
    /// </summary>
    public void Dispose() => UnityPlayer.Reset();

    // A read-out on a Text, as the scene has them.
    static Text Label<T>(string name) where T : Component => TestWorld.Make<T>(name, c => c.gameObject.AddComponent<Text>()).GetComponent<Text>();

    [Fact]
    public void TheScenarioPlayerShowsItsStatusTimeAndTitle()
    {
        var vent = TestWorld.Build();
        // The scenario implementor gets VentilatorLogic through tempBVL, and the player gets the
        // implementor through myDummy, so play commands and the scenario read-outs share one chain
        // down to the ventilator.
        var scenarios = TestWorld.Make<DummyScenarioImplementor>("Scenarios", d => d.tempBVL = vent);
        var player = TestWorld.Make<PlayRunStopScenario>("PlayRunStop", p => p.myDummy = scenarios);
        var status = Label<GetScenarioValueForText>("Status");
        var time = Label<GetScenarioTime>("ScenarioTime");
        UnityPlayer.Frame();

        // Scenario 1 is chosen before the play command with index 0, so the run starts on it.
        // Indices 1 and 2, used later, give the paused and stopped states that the status
        // assertions show.
        scenarios.SetScenario(1);
        player.ChangeToPlaySwapOrRun(0);
        // The title panel opens on the chosen scenario.
        var title = Label<GetScenarioTitleForText>("ScenarioTitle");
        // The title label is made just after the play command, and like the status and clock it is
        // read only after this 90 s run.
        UnityPlayer.Run(90f);
        Assert.Equal("running", status.text);
        Assert.Equal("00:01", time.text);
        Assert.Equal("ARDS", title.text);

        // One frame after each command is enough for the status read-out to change, as the two
        // following assertions require.
        player.ChangeToPlaySwapOrRun(1);
        UnityPlayer.Frame();
        Assert.Equal("paused", status.text);
        player.ChangeToPlaySwapOrRun(2);
        UnityPlayer.Frame();
        Assert.Equal("Stopped", status.text);
    }

    [Fact]
    public void TheGenderButtonSetsThePatientAndItsIdealBodyWeight()
    {
        var vent = TestWorld.Build();
        var ibw = Label<IdealBodyWeight>("IBW");
        // setToGender 1 makes this the button for gender 1. The icon's private fields are set by
        // reflection before it starts: it stands for gender 1, and spr_on is the sprite it must
        // show once that gender is chosen.
        var female = TestWorld.Make<GetSetGender>("Female", g => { g.gameObject.AddComponent<Button>(); g.setToGender = 1; });
        Sprite on = new Sprite();
        var icon = TestWorld.Scene<GenderIcon>("FemaleIcon", g => { TestWorld.SetField(g, "i_myGender", 1); TestWorld.SetField(g, "spr_on", on); });
        UnityPlayer.Frame();
        // Before any click, the IBW read-out shows the default patient's value.
        Assert.Equal("70", ibw.text);

        female.SetGender();
        UnityPlayer.Frame();

        // SetGender writes gender 1 into the model's custom settings. The read-out, the model's
        // getIBW and the IBW parameter must then agree, the last two to one decimal place.
        Assert.Equal(1, (int)vent.patientModel.GetCustomModeSettingFloat("gender"));
        Assert.Equal("65", ibw.text);
        Assert.Equal(vent.patientModel.getIBW(), vent.parameterLogic.GetParam("IBW").GetValue(), 1);
        Assert.False(female.GetComponent<Button>().interactable);
        // img_Icon is private, so reflection reads the Image. The assertion needs the very Sprite
        // instance set above, not merely an equal one.
        Assert.Same(on, ((Image)typeof(GenderIcon).GetField("img_Icon", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(icon)).sprite);
    }

    [Fact]
    public void ThePatientActivitySwitchMakesThePatientTrigger()
    {
        var vent = TestWorld.Build();
        // pt_motiv goes to 2 at threshold 0 and to 5 at threshold 5, so after the 10 s run the
        // model must hold the later value, 5.
        var toActive = new[]
        {
            new PatientActivitySwitch.UpdateTick { timeThreshold = 0, valuesToEdit = new[] { ModifyCustomModeParamDirect.CustomModifiableParams.pt_motiv }, values = new[] { 2f } },
            new PatientActivitySwitch.UpdateTick { timeThreshold = 5, valuesToEdit = new[] { ModifyCustomModeParamDirect.CustomModifiableParams.pt_motiv }, values = new[] { 5f } },
        };
        var activity = TestWorld.Scene<PatientActivitySwitch>("PatientActivity", a => TestWorld.SetField(a, "list_passiveToActive", new List<PatientActivitySwitch.UpdateTick>(toActive)));
        // With apnea backup off in SPONT, the ventilator gives no breath of its own, so every
        // breath counted below has to come from the patient triggering.
        vent.parameterLogic.setApneaBackup(false);
        vent.parameterLogic.SetActiveVentilationMode("SPONT");
        vent.SetModeRunning();

        // The default patient is passive (ControlsTests: no breath in SPONT without backup).
        activity.SwitchTo("active");
        UnityPlayer.Run(10f);
        // Breaths counts StartBreath events over a further minute of frames.
        int breaths = TestWorld.Breaths(60f);

        Assert.Equal(5f, vent.patientModel.GetCustomModeSettingFloat("pt_motiv"));
        // The test treats pollSpontaneousRate as a period in milliseconds, so 60000 divided by it
        // is breaths per minute; for example, 3000 gives 20. A one-minute window can cut a breath
        // at either end, so the count may be one off.
        float expected = 60000f / vent.patientModel.pollSpontaneousRate();
        Assert.InRange(breaths, expected - 1, expected + 1);
    }
}
