/*
 * Wires speed, pause, version, update, display, performance, camera, loudness, Pcuff, date and
 * unit widgets by hand to Unity UI events, then reads the resulting Text, Time, Screen and
 * QualitySettings state. Both the constructor and Dispose reset the player, because tests here
 * change Time.timeScale, UnityPlayer.FrameTime, registered scenes and PlayerPrefs. Most checks
 * follow a click, a slider value or a confirmed parameter edit with a frame or a run, then assert
 * on the read-outs.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

/// <summary>
/// Simulation speed and pause, version and update check, display settings, alarm loudness, Pcuff and
/// the small widgets, through their components on stand-in GameObjects wired as the scenes wire them.
/// </summary>
public class WidgetTests : IDisposable
{
    public WidgetTests() => UnityPlayer.Reset();

    public void Dispose() => UnityPlayer.Reset();

    [Fact]
    public void SpeedButtonsPauseAndSliderSetTheSimulationSpeed()
    {
        TestWorld.Build();
        Text label = TestWorld.Make<Text>("SpeedLabel");
        // With preString "x", the label reads x followed by the current time scale.
        label.gameObject.AddComponent<ChangeTextWithTimeScale>().preString = "x";
        Text warning = TestWorld.Make<Text>("SpeedWarning");
        TestWorld.Make<SpeedText>("SpeedText", s => s.SpeedDisplayWarning = warning);
        Toggle speedToggle = TestWorld.Make<Toggle>("Speed8");
        var speed = speedToggle.gameObject.AddComponent<ChangeTimeScale>();
        speed.nTimeScale = 8f;
        // The toggle's listener changes the scale only when the toggle turns on, so turning it off
        // leaves the scale alone.
        speedToggle.onValueChanged.AddListener(on => { if (on) speed.ChangeToNewTimeScale(); });
        Toggle pauseToggle = TestWorld.Make<Toggle>("Pause");
        var pause = pauseToggle.gameObject.AddComponent<Pause>();
        // Pause gets the speed toggles by reflection, and the isOn check later shows that it
        // clears them when pausing.
        TestWorld.SetField(pause, "ref_timeToggles", new[] { speedToggle });
        pauseToggle.onValueChanged.AddListener(on => pause.OnClick());
        // The label also listens to the pause toggle, which lets it show x0 while time is frozen.
        pauseToggle.onValueChanged.AddListener(label.GetComponent<ChangeTextWithTimeScale>().ChangeTextWithPauseToggle);
        var slider = TestWorld.Make<Slider>("TimeSlider", s => s.maxValue = 10f);
        var sliderScale = slider.gameObject.AddComponent<ChangeTimeSlider>();
        sliderScale.mySlider = slider;
        slider.onValueChanged.AddListener(v => sliderScale.ChangeTimeScaleWithSlider());
        UnityPlayer.Frame();
        Assert.Equal("x1", label.text);

        speedToggle.OnPointerClick(null);
        UnityPlayer.Run(1f);
        Assert.Equal(8f, Time.timeScale);
        Assert.Equal("x8", label.text);
        // At 8x the speed warning is enabled.
        Assert.True(warning.enabled);

        pauseToggle.OnPointerClick(null);
        float pausedAt = Time.time;
        UnityPlayer.Run(1f);
        // While paused, a 1 s run leaves Time.time unchanged, the label reads x0 and the speed
        // toggle is off.
        Assert.Equal(pausedAt, Time.time);
        Assert.Equal("x0", label.text);
        Assert.False(speedToggle.isOn);

        pauseToggle.OnPointerClick(null);
        // A second click on pause restores the 8x scale that held before pausing.
        Assert.Equal(8f, Time.timeScale);
        // The UnPauseOnClick click sets the scale back to 1, and after one frame the speed warning
        // is off.
        new GameObject("Curves").AddComponent<UnPauseOnClick>().OnPointerClick(null);
        UnityPlayer.Frame();
        Assert.Equal(1f, Time.timeScale);
        Assert.False(warning.enabled);

        // Setting slider.value fires onValueChanged at once, so the scale and the label follow
        // without a frame.
        slider.value = 2f;
        Assert.Equal(2f, Time.timeScale);
        Assert.Equal("x2", label.text);
    }

    [Fact]
    public void TheVersionLabelsShowTheShippedVersionAndTheOfflineCheckEndsQuietly()
    {
        new GameObject("UserManagement").AddComponent<MANAGER_UserManagement>();
        Text simLabel = TestWorld.Make<Text>("SimVersion");
        // b_isSimNumber marks the simulator's version label. The other VersionNumber leaves it
        // false and shows the machine version.
        var sim = TestWorld.Make<VersionNumber>("SimVersionNumber", v => { TestWorld.SetField(v, "b_isSimNumber", true); TestWorld.SetField(v, "txt_versionNumber", simLabel); });
        Text machineLabel = TestWorld.Make<Text>("MachineVersion");
        TestWorld.Make<VersionNumber>("MachineVersionNumber", v => TestWorld.SetField(v, "txt_versionNumber", machineLabel));
        // The update objects start inactive, so any activeSelf of true can come only from the
        // update menu.
        GameObject menu = Inactive("UpdateMenu"), available = Inactive("UpdateAvailable"), loading = Inactive("Loading");
        var update = TestWorld.Make<UpdateMenu>("Update", u =>
        {
            TestWorld.SetField(u, "go_menu", menu);
            TestWorld.SetField(u, "go_updateAvailable", available);
            TestWorld.SetField(u, "go_loading", loading);
            TestWorld.SetField(u, "f_timeOutOnCheck", 5f);
        });
        UnityPlayer.Frame();
        Assert.Equal("Version 0.9.0", simLabel.text);
        Assert.Equal("1.1.1", machineLabel.text);
        Assert.Equal("0.9.0", sim.CurSimNumber);

        update.ForceUpdateCheck();
        // ForceUpdateCheck shows the loading object at once. With the check offline, loading is
        // hidden again within 0.5 s, well under the 5 s timeout, and neither menu opens.
        Assert.True(loading.activeSelf);
        UnityPlayer.Run(0.5f);
        Assert.False(loading.activeSelf);
        Assert.False(menu.activeSelf);
        Assert.False(available.activeSelf);
    }

    [Fact]
    public void FullScreenButtonsPerformanceAndCameraMovesWork()
    {
        Screen.fullScreen = false;
        // The test starts windowed, with high graphics allowed and 2x anti-aliasing, which the
        // performance setter raises from.
        PlayerPrefs.SetInt("AllowHighGraphics", 1);
        QualitySettings.antiAliasing = 2;
        GameObject enter = null, exit = null;
        Camera camera = null;
        Text displayCount = null;
        Transform lungView = null;
        // Scene loading goes through registered builders: Startup builds nothing, and the C6
        // builder creates the objects when LoadScene runs.
        UnityPlayer.RegisterScene("Startup", () => { });
        UnityPlayer.RegisterScene("C6", () =>
        {
            enter = new GameObject("FullscreenEnter") { tag = "Enter" };
            enter.AddComponent<Button>();
            exit = new GameObject("FullscreenExit") { tag = "Exit" };
            exit.AddComponent<Button>();
            new GameObject("Fullscreen").AddComponent<FullscreenToggle>();
            new GameObject("Performance").AddComponent<PerformanceSetter>();
            lungView = new GameObject("LungQuad").transform;
            // The lung quad sits at (0, 1, -2) with a scale of 4 by 3. The camera moves to that
            // position, and the FOV check later passes 3 and 4 from this scale.
            lungView.position = new Vector3(0, 1, -2);
            lungView.localScale = new Vector3(4, 3, 1);
            camera = TestWorld.Make<Camera>("Main Camera", c => c.gameObject.tag = "MainCamera");
            camera.gameObject.AddComponent<CameraController>().CameraPositions = new[] { new CameraPosition { positionName = "Lung", frameQuad = lungView } };
            displayCount = TestWorld.Make<Text>("DisplayCount");
            TestWorld.Make<AdditionalDisplays>("Displays", d =>
            {
                TestWorld.SetField(d, "debug", displayCount);
                TestWorld.SetField(d, "debug1", TestWorld.Make<Text>("TargetDisplay"));
                TestWorld.SetField(d, "list_additionalDisplays", new List<AdditionalDisplayElements> { new AdditionalDisplayElements { displayCamera = camera, displayCanvas = TestWorld.Make<Canvas>("Canvas2") } });
            });
        });
        SceneManager.LoadScene("C6");
        // After one frame in windowed mode, only the enter button is active and the display count
        // reads 1.
        UnityPlayer.Frame();
        Assert.True(enter.activeSelf);
        Assert.False(exit.activeSelf);
        Assert.Equal("1", displayCount.text);

        // Each button click switches Screen.fullScreen and swaps which button is active.
        enter.GetComponent<Button>().OnPointerClick(null);
        Assert.True(Screen.fullScreen);
        Assert.True(exit.activeSelf);
        exit.GetComponent<Button>().OnPointerClick(null);
        Assert.False(Screen.fullScreen);
        Assert.True(enter.activeSelf);

        // 100 frames a second is above MaxFPS: anti-aliasing climbs to the high-graphics ceiling.
        UnityPlayer.FrameTime = 0.01f;
        // At 0.01 s per frame, the 10 s run is 1000 frames, enough for anti-aliasing to step from
        // 2 up to 8.
        UnityPlayer.Run(10f);
        Assert.Equal(8, QualitySettings.antiAliasing);

        int finished = 0;
        UnityEngine.Events.UnityAction count = () => finished++;
        EventSystemExtension.CameraFinishedMove.AddListener(count);
        var controller = camera.GetComponent<CameraController>();
        controller.SetTargetString("Lung");
        // Over 3.5 s, CameraFinishedMove must fire exactly once, with the camera ending on the
        // quad's position and the Lung name.
        UnityPlayer.Run(3.5f);
        EventSystemExtension.CameraFinishedMove.RemoveListener(count);
        Assert.Equal(1, finished);
        Assert.Equal("Lung", controller.currentPosition);
        Assert.Equal(lungView.position, camera.transform.position);
        // The expected field of view is whatever RecalculateFOV returns for 3 and 4, taken from
        // the quad's scale.
        Assert.Equal(controller.RecalculateFOV(3, 4), camera.fieldOfView);
    }

    [Fact]
    public void AlarmLoudnessPcuffAndSmallWidgetsShowTheirValues()
    {
        VentilatorLogic vent = TestWorld.Build();
        var sound = TestWorld.AlarmSound(0);
        Text loudness = TestWorld.Make<Text>("LoudnessValue");
        TestWorld.Make<LoudnessController>("Loudness", l => { l.AlarmAudioSource = sound.GetComponent<AudioSource>(); l.myLoudnessVal = loudness; });
        Text ppeak = TestWorld.Make<Text>("MDL_O_PMAX");
        ppeak.gameObject.AddComponent<GetParamValueForText>().OutPutVal = "MDL_O_PMAX";
        Text pcuff = TestWorld.Make<Text>("Pcuff");
        pcuff.gameObject.AddComponent<PcuffCalculator>();
        Text date = TestWorld.Make<Text>("Date");
        date.gameObject.AddComponent<DateTimeText>().DTCSHARPFormat = "yyyy-MM-dd";
        Text loopDate = TestWorld.Make<Text>("LoopDate");
        TestWorld.Make<DisplayCurrentDate>("LoopDateDisplay", d => { TestWorld.SetField(d, "txt_target", loopDate); TestWorld.SetField(d, "format", "yyyy-MM-dd"); });
        // The unit preference is set before the first frame, so the label and the radio buttons
        // start from inches.
        PlayerPrefs.SetString("cmCode", "inches");
        Text unitLabel = TestWorld.Make<Text>("HeightUnit");
        var unitSetting = unitLabel.gameObject.AddComponent<PlayerSettingsString>();
        unitSetting.playerSettingsString = "cmCode";
        unitSetting.TranslateText = unitLabel;
        Button cm = TestWorld.Make<Button>("Unit_cm"), inches = TestWorld.Make<Button>("Unit_inches");
        TestWorld.Make<RadioButtonManager>("HeightUnits", r => r.MyRadioButtons = new[] { cm, inches }).gameObject.AddComponent<SetButtonByPlayerPref>().PlayerPrefCode = "cmCode";
        UnityPlayer.Frame();
        // SetButtonByPlayerPref picks the inches button from cmCode, leaving it not interactable
        // and cm interactable.
        Assert.Equal("inches", unitLabel.text);
        Assert.False(inches.interactable);
        Assert.True(cm.interactable);
        Assert.Equal(DateTime.Now.ToString("yyyy-MM-dd"), date.text);
        Assert.Equal(date.text, loopDate.text);
        // The loudness read-out shows 3 before any change.
        Assert.Equal("3", loudness.text);

        // A confirmed loudness step: the alarm volume and its read-out follow.
        ControlledParameter level = vent.parameterLogic.GetParam("Loudness_Control");
        // One confirmed step up on Loudness_Control moves the read-out from 3 to 4 after a frame.
        level.StartEditing();
        level.IncreaseEditValue();
        level.EndEditing(true);
        UnityPlayer.Frame();
        Assert.Equal("4", loudness.text);

        // The cuff pressure follows Ppeak up to its cap of 30.
        vent.parameterLogic.SetActiveVentilationMode("PCV+");
        // Pcontrol 35 pushes Ppeak past 30 within 10 s of running, so the assertion tests the
        // capped case rather than the case where Pcuff follows Ppeak.
        vent.parameterLogic.GetParam("Pcontrol").ChangeValue(35);
        vent.SetModeRunning();
        UnityPlayer.Run(10f);
        Assert.True(int.Parse(ppeak.text) > 30);
        Assert.Equal("30", pcuff.text);
    }

    /// <summary>
    /// Builds a GameObject that is switched off, so a later activeSelf of true can come only from
    /// the code under test.
    /// </summary>
    static GameObject Inactive(string name)
    {
        var go = new GameObject(name);
        go.SetActive(false);
        return go;
    }
}
