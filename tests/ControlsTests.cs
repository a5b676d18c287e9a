using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

/// <summary>
/// The mode and control screens on stand-in GameObjects wired as the scene wires them.
/// </summary>
public class ControlsTests
{
    /// <summary>
    /// Registers a fresh LangScript as the application manager's scene translations, so call it
    /// after the ApplicationManager exists (after Build or Running); mode names and unit labels are
    /// then looked up in it.
    /// </summary>
    static LangScript Lang()
    {
        LangScript lang = TestWorld.Make<LangScript>("LangScript");
        ApplicationManager.Instance.SceneLangScript = lang;
        return lang;
    }

    /// <summary>
    /// changesVirtual picks the role: the tests use true for the preview button, which sets the
    /// virtual mode, and false for the confirm button, which sets the active mode. Each mode button
    /// is keyed by its own name, so the buttons must be named after the modes.
    /// </summary>
    static ConfirmMode Confirm(string name, bool changesVirtual, params Button[] modes)
    {
        Text label = TestWorld.Make<Text>(name + " label");
        ConfirmMode confirm = TestWorld.Make<ConfirmMode>(name, c =>
        {
            c.gameObject.AddComponent<Button>();
            c.changesVirtual = changesVirtual;
            c.tToChange = label;
            List<ButtonToString> bs = new List<ButtonToString>();
            foreach (Button b in modes)
                bs.Add(new ButtonToString { b = b, s = b.name });
            c.BS = bs.ToArray();
        });
        // Hooks the click up as an inspector onClick entry would; without this, invoking onClick
        // on the confirm object does nothing.
        confirm.GetComponent<Button>().onClick.AddListener(confirm.CatchButtonClick);
        return confirm;
    }

    [Fact]
    public void PickPreviewCancelAndConfirmMode()
    {
        VentilatorLogic vent = TestWorld.Running("PCV+", 5);
        LangScript lang = Lang();
        Button spont = TestWorld.Make<Button>("SPONT"), simv = TestWorld.Make<Button>("SIMV");
        ConfirmMode preview = Confirm("Preview", true, spont, simv);
        ConfirmMode confirm = Confirm("Confirm", false, spont, simv);
        CloseOrCancel cancel = TestWorld.Make<CloseOrCancel>("Cancel");
        // One frame lets the new components start and hook up to the mode buttons before anything
        // is clicked.
        UnityPlayer.Frame();

        // Picking SIMV and pressing preview only previews it: the virtual mode changes and the
        // running PCV+ stays active.
        simv.onClick.Invoke();
        preview.GetComponent<Button>().onClick.Invoke();
        Assert.Equal("SIMV", vent.virtualModeName);
        Assert.Equal("PCV+", vent.activeModeName);
        Assert.Equal(lang.GetModeNameTranslation("SIMV"), preview.tToChange.text);
        // Cancelling sets the virtual mode back to the active one.
        cancel.CancelVirtualMode();
        Assert.Equal("PCV+", vent.virtualModeName);

        // Confirmed straight after another preview, SPONT runs with its own controls only.
        simv.onClick.Invoke();
        preview.GetComponent<Button>().onClick.Invoke();
        // Picking SPONT after SIMV was previewed means the last pick is the one confirmed.
        spont.onClick.Invoke();
        confirm.GetComponent<Button>().onClick.Invoke();
        Assert.Equal("SPONT", vent.activeModeName);
        Assert.False(vent.parameterLogic.IsParamActiveInCurrentMode("Rate"));
        // Picking the mode that already runs leaves the confirm button not interactable.
        spont.onClick.Invoke();
        Assert.False(confirm.GetComponent<Button>().interactable);
        // The default patient is passive: in SPONT nothing triggers a breath.
        UnityPlayer.Run(3);
        Assert.Equal(0, TestWorld.Breaths(10));
    }

    [Fact]
    public void ModeViewsOpenTheFirstAndCloseWhenRemoved()
    {
        // A fresh player with no ventilator, since ModeManager alone is tested here.
        UnityPlayer.Reset();
        ModeKeyValue[] entries = new ModeKeyValue[2];
        for (int i = 0; i < entries.Length; i++)
        {
            Button button = TestWorld.Make<Button>("Mode button " + i, b =>
            {
                b.gameObject.AddComponent<Image>();
                ActiveStateSpriteSwap swap = b.gameObject.AddComponent<ActiveStateSpriteSwap>();
                // Empty label arrays, so the swap has no label references left unset.
                swap.MaxMin = new Text[0];
                swap.AltMaxMin = new TMPro.TextMeshProUGUI[0];
            });
            entries[i] = new ModeKeyValue { bButton = button, gMode = new GameObject("Mode view " + i) };
        }
        GameObject firstView = entries[0].gMode;
        ModeManager modes = TestWorld.Make<ModeManager>("ModeManager", m =>
        {
            m.gDefault = new GameObject("Default view");
            // With these two flags the first entry's view opens on enable and the default view is
            // hidden.
            m.bTriggerFirst = true;
            m.FirstOnEnable = true;
            m.gModeKeyVal = entries;
        });
        UnityPlayer.Frame();
        Assert.True(firstView.activeSelf);
        Assert.False(modes.gDefault.activeSelf);

        // Suppressed for one disable and enable only.
        modes.CloseAll();
        // The flag lasts one disable and enable only: the second enable opens the first view
        // again.
        modes.NotFirstOnEnableThisTime();
        modes.gameObject.SetActive(false);
        modes.gameObject.SetActive(true);
        Assert.False(firstView.activeSelf);
        modes.gameObject.SetActive(false);
        modes.gameObject.SetActive(true);
        Assert.True(firstView.activeSelf);

        // Removing the entry whose view is open closes that view, clears its button's active state
        // and shows the default view instead.
        modes.RemoveModeKeyValue(entries[0]);
        Assert.False(firstView.activeSelf);
        Assert.False(entries[0].bButton.GetComponent<ActiveStateSpriteSwap>().GetActiveState());
        Assert.True(modes.gDefault.activeSelf);
    }

    [Fact]
    public void InAsvPressureHighAndPasvlimitStayTenApart()
    {
        VentilatorLogic vent = TestWorld.Running("ASV", 1);
        ControlledParameter high = vent.parameterLogic.GetParam("Pressure_high"), limit = vent.parameterLogic.GetParam("Pasvlimit");
        // A tile carrying the Pressure_high id and a value text, as the scene has for this
        // control, so the refresh has it to update.
        TestWorld.Make<ButtonRefHolder>("Pressure_high", b =>
        {
            b.unity_ID = "Pressure_high";
            b.Value = TestWorld.Make<Text>("Value");
        });
        float before = high.GetValue();
        // The pair starts 10 apart: Pressure_high 30 would put Pasvlimit at 20.
        Assert.Equal(before - 10, limit.GetValue());

        // Lowering Pressure_high by 5 takes Pasvlimit down by 5 too, to 15 below the starting
        // Pressure_high.
        high.ChangeValue(before - 5);
        EventSystemExtension.TriggerParamRefresh();
        Assert.Equal(before - 5, high.GetValue());
        Assert.Equal(before - 15, limit.GetValue());

        // Pasvlimit stops at its minimum, PEEP + 5, and Pressure_high is raised to 10 above it.
        high.ChangeValue(limit.GetDynamicMin());
        EventSystemExtension.TriggerParamRefresh();
        Assert.Equal(limit.GetDynamicMin(), limit.GetValue());
        Assert.Equal(limit.GetDynamicMin() + 10, high.GetValue());
    }

    [Fact]
    public void ChangeSettingWithHotControlAndConfirm_VentilatorUsesIt()
    {
        VentilatorLogic vent = TestWorld.Running("PCV+", 5);
        // Makes the Pcontrol tile and the hot control with its slider; the frame lets them start
        // before the click.
        HotButtonControl hot = TestWorld.HotControl("Pcontrol", out ParamControl pcontrol);
        UnityPlayer.Frame();
        float before = vent.parameterLogic.GetParam("Pcontrol").GetValue();

        // Clicking the tile opens the hot control, which shows its Image after a frame.
        pcontrol.OnPointerClick(null);
        UnityPlayer.Frame();
        Assert.True(hot.GetComponent<Image>().enabled);
        // Moving the slider between activate and deactivate only holds a pending value: a second
        // later the setting is still unchanged.
        hot.SliderActivated();
        hot.myHotSlider.value = before + 5;
        hot.SliderDeActivated();
        UnityPlayer.Run(1);
        Assert.Equal(before, vent.parameterLogic.GetParam("Pcontrol").GetValue());
        hot.ConfirmHotButton();

        Assert.Equal(before + 5, vent.parameterLogic.GetParam("Pcontrol").GetValue());
        // Confirming writes the value and clears the global reference to the open hot control; the
        // next frame hides it.
        Assert.Null(GlobalVariables.hotParamControl);
        UnityPlayer.Frame();
        Assert.False(hot.GetComponent<Image>().enabled);
        UnityPlayer.Run(20);
        float peep = vent.parameterLogic.GetParam("PEEP").GetValue();
        // The peak pressure is expected within 1 of PEEP plus the new Pcontrol: with PEEP 5 and
        // Pcontrol 15 raised to 20, that is 24 to 26.
        Assert.InRange(TestWorld.Monitored("MDL_O_PMAX"), peep + before + 4, peep + before + 6);
    }

    [Fact]
    public void ApneaBackupOnAndOff()
    {
        // The default patient is passive, so SPONT runs into apnea.
        VentilatorLogic vent = TestWorld.Running("SPONT", 1);
        Lang();
        ModeManager modes = TestWorld.Make<ModeManager>("ModeManager", m =>
        {
            m.gModeKeyVal = new ModeKeyValue[0];
            // Sets the private per-mode list so that SPONT starts with backup off.
            TestWorld.SetField(m, "list_backupStatusForModes", new List<ModeBackupEnabled> { new ModeBackupEnabled { modeName = "SPONT", isEnabled = false } });
        });
        Button enable = TestWorld.Make<Button>("Backup on", b => b.gameObject.AddComponent<Image>().gameObject.AddComponent<BackupEnableBtn>());
        enable.onClick.AddListener(() => modes.EnableBackupForMode(false));
        // The b_isDisableBtn flag marks this BackupEnableBtn as the off button.
        Button disable = TestWorld.Make<Button>("Backup off", b => { b.gameObject.AddComponent<Image>(); TestWorld.SetField(b.gameObject.AddComponent<BackupEnableBtn>(), "b_isDisableBtn", true); });
        disable.onClick.AddListener(() => modes.DisableBackupForMode(false));
        TestWorld.Make<BackupModeSwitch>("BackupModeSwitch", s => { s.TextToChange = new Text[0]; s.altTextToChange = new TMPro.TextMeshProUGUI[0]; });
        // After a frame both buttons show the backup state: on is enabled and off is disabled
        // while backup is off.
        UnityPlayer.Frame();
        Assert.False(vent.parameterLogic.getApneaBackup());
        Assert.True(enable.interactable);
        Assert.False(disable.interactable);

        // Without backup the passive patient gets no breath in 60 s; once backup is on, more than
        // 3 breaths start within 30 s.
        Assert.Equal(0, TestWorld.Breaths(60));
        enable.onClick.Invoke();
        Assert.True(vent.parameterLogic.getApneaBackup());
        Assert.True(TestWorld.Breaths(30) > 3);

        disable.onClick.Invoke();
        Assert.False(vent.parameterLogic.getApneaBackup());
    }

    [Fact]
    public void MonitoredValuesAreLabelledInTheChosenUnits()
    {
        // The config screen stores the choices before the simulation is built; they are kept away
        // from the PlayerPrefs file the start reads.
        UnityPlayer.PersistentDataPath = System.IO.Path.Combine(System.IO.Path.GetTempPath(), "SimulationTests");
        // Reset first, then the choices are stored, before VentilatorLogic is built, so the
        // monitor takes them as it is created.
        UnityPlayer.Reset();
        PlayerPrefs.SetString("pressure", "mbar");
        PlayerPrefs.SetString("CO2", "kPa");
        new GameObject("_appManager").AddComponent<ApplicationManager>();
        // Only the monitor is needed, so no mode is started.
        MonitorLogic monitor = new GameObject("VentilatorLogic").AddComponent<VentilatorLogic>().monitorLogic;
        Assert.Equal("mbar", monitor.GetMonitoredParam("MDL_O_PMAX").Unit);
        Assert.Equal("kPa", monitor.GetMonitoredParam("MDL_O_ETCO2").Unit);
    }

    [Fact]
    public void ReadOutShowsMonitoredValueWithUnitAfterBreath()
    {
        // Built but left in standby, so the first frame has no measured value and the read-out
        // shows "---".
        VentilatorLogic vent = TestWorld.Build();
        PlayerPrefs.SetString("pressure", "cmH2O");
        LangScript lang = Lang();
        Text value = null, unit = null;
        ButtonRefHolder panel = TestWorld.Make<ButtonRefHolder>("Ppeak", b =>
        {
            value = TestWorld.Make<Text>("Value");
            value.transform.SetParent(b.transform);
            value.gameObject.AddComponent<GetParamValueForText>().OutPutVal = "MDL_O_PMAX";
            unit = TestWorld.Make<Text>("Unit");
            unit.transform.SetParent(b.transform);
            // The unit label is listed under the mbar id, yet the test expects the cmH2O
            // translation, so the label is expected to follow the stored unit.
            b.idTexts.Add(new IdText { id = "LM_LanguageID_Label_PtUnitPressurembar", T = unit });
        });
        UnityPlayer.Frame();
        Assert.Equal("---", value.text);

        // Starting PCV+ and running 10 s gives breaths, so the read-out takes the monitor's own
        // formatted string.
        vent.parameterLogic.SetActiveVentilationMode("PCV+");
        vent.SetModeRunning();
        UnityPlayer.Run(10);

        Assert.Equal(vent.monitorLogic.GetMonitoredParam("MDL_O_PMAX").GetCurrentValueString(), value.text);
        Assert.NotEqual("---", value.text);
        Assert.Equal(lang.GetTranslatedText("LM_LanguageID_Label_PtUnitPressurecmH20"), unit.text);
    }
}
