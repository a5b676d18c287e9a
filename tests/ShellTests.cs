/*
 * Builds the shell's components with TestWorld.Scene, which fills each empty widget field with a
 * fresh child GameObject, and checks them through their private fields, read and written by
 * reflection with Get and Set. The constructor resets the player, clears the static
 * ExpiryMenu.onDateChecked callback and gives each test its own persistent data folder, so nothing
 * written by one test reaches another. App builds the ApplicationManager with the GUI key tables
 * from Resources and adds a GUITranslationTable beside it. CountPlays counts new starts of an
 * AudioSource frame by frame.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Reflection;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

/// <summary>
/// Start-up, trial and login, language, scenarios, patient editors, alarm and event logs and the bug
/// report, through the shell's components on stand-in GameObjects wired as the scenes wire them.
/// </summary>
public class ShellTests : IDisposable
{
    /// <summary>
    /// The shipped language files are read from the StreamingAssets folder in the test binaries'
    /// base directory.
    /// </summary>
    static readonly string LanguageDir = Path.Combine(AppContext.BaseDirectory, "StreamingAssets", "Languages", "Software Language Packet");

    public ShellTests()
    {
        UnityPlayer.Reset();
        // onDateChecked is static, so a callback left by an earlier test's ExpiryMenu would
        // otherwise still be registered here.
        ExpiryMenu.onDateChecked = null;
        // Each test instance gets a new GUID-named folder, so the bug report folder starts empty,
        // which the Single() in the bug report test relies on.
        UnityPlayer.PersistentDataPath = Path.Combine(Path.GetTempPath(), "ShellTests", Guid.NewGuid().ToString("N"));
    }

    public void Dispose() => UnityPlayer.Reset();

    [Fact]
    public void TheSplashChecksTheDateAndFadesIntoTheSimulator()
    {
        var expiry = TestWorld.Scene<ExpiryMenu>("ExpiryMenu");
        var startup = TestWorld.Scene<Startup>("Startup", s => Set(s, "ref_expiryMenu", expiry));
        // The splash's CanvasGroup is the child that TestWorld.Scene created because the field was
        // empty.
        var splash = Get<CanvasGroup>(startup, "cgr_splashScreen");

        UnityPlayer.Run(0.9f);
        // At 0.9 s the splash is still fully opaque. After 3.4 s in all it has faded to zero and
        // no longer blocks clicks.
        Assert.Equal(1f, splash.alpha);
        UnityPlayer.Run(2.5f);
        Assert.Equal(0f, splash.alpha);
        Assert.False(splash.blocksRaycasts);
    }

    [Fact]
    public void WithTheRefusingServiceTheTrialEndsAndALoginIsRefused()
    {
        var users = new GameObject("UserManagement").AddComponent<MANAGER_UserManagement>();
        var app = App();
        // In the test player the licence check is refused, so within a second the trial has run
        // out: time is frozen, the expired menu is fully shown and the label reads no time left.
        UnityPlayer.Run(1f);
        Assert.Equal(0f, Time.timeScale);
        Assert.Equal(1f, Get<CanvasGroup>(app, "cgr_trialExpiredMenu").alpha);
        Assert.Equal("Trial version: 0:00:00 left", Get<Text>(app, "txt_trialVersion").text);

        Get<InputField>(app, "if_credentials").text = "someone@example.org";
        Get<InputField>(app, "if_password").text = "secret";
        app.OnLogin();
        // Time.time is captured after the login attempt. The 2 s run must leave it unchanged,
        // because a refused login keeps timeScale at 0.
        float frozenAt = Time.time;
        UnityPlayer.Run(2f);

        // After the refusal, the credentials field is cleared, the user stays a trial user at
        // Basic level and the expired menu stays up.
        Assert.Equal(string.Empty, Get<InputField>(app, "if_credentials").text);
        Assert.True(users.b_isTrialVersion);
        Assert.Equal(0f, Time.timeScale);
        Assert.Equal(frozenAt, Time.time);
        Assert.Equal(1f, Get<CanvasGroup>(app, "cgr_trialExpiredMenu").alpha);
        Assert.Equal(Object_User.UserAccessLevel.Basic, users.CurrentUser.AccessLevel);
    }

    [Fact]
    public void ALanguageChangeReTranslatesTheLabels()
    {
        string en = File.ReadAllText(Path.Combine(LanguageDir, "languages", "enGB.txt"));
        string guiEn = Resources.Load<TextAsset>("GUITranslation/enDefault").text;
        // The German GUI table is the English default with one line changed, so that id's text
        // alone shows which table is in use. The key is matched with its trailing newline so that
        // only a whole line reading Active changes.
        App(Asset("deDE", guiEn.Replace("Active\n", "Aktiv\n")));
        // The LangScript pair is built the same way, with the Male line altered; its match uses
        // \r\n, unlike the \n used for the GUI table.
        TestWorld.Scene<LangScript>("LangScript", l => l.languageTexts = new List<TextAsset> { Asset("enGB", en), Asset("deDE", en.Replace("Male\r\n", "Maennlich\r\n")) });
        var label = TestWorld.Scene<TranslateRefHolder>("GenderLabel", h => h.id = "LM_LanguageID_Label_BtnGenderMale");
        // The option order makes index 1 deDE. GUITranslationDropDown is added only after the
        // options exist.
        var dropdown = new GameObject("Languages").AddComponent<Dropdown>();
        dropdown.AddOptions(new List<string> { "enGB", "deDE" });
        dropdown.gameObject.AddComponent<GUITranslationDropDown>();
        UnityPlayer.Frame();
        Assert.Equal("Male", label.T.text);
        Assert.Equal("Active", GUITranslationTable.Instance.GetTextByID("patient_activity_active"));

        dropdown.value = 1;
        // ChangeLanguage applies the dropdown's choice at once, with no further frame: it stores
        // the code in PlayerPrefs, and both the label and the GUI table re-translate.
        new GameObject("LanguageButton").AddComponent<LanguageChanger>().ChangeLanguage();

        Assert.Equal("deDE", PlayerPrefs.GetString("langCode"));
        Assert.Equal("Maennlich", label.T.text);
        Assert.Equal("Aktiv", GUITranslationTable.Instance.GetTextByID("patient_activity_active"));
    }

    [Fact]
    public void AScenarioAndChapterChosenOnTheScenarioScreenReachThePatientModel()
    {
        var vent = TestWorld.Build();
        var scenarios = TestWorld.Scene<DummyScenarioImplementor>("Scenarios", d => d.tempBVL = vent);
        var screen = TestWorld.Scene<ScenarioGUIManager>("ScenarioScreen", g => g.myDummyScenarioImplementor = scenarios);
        var forward = TestWorld.Scene<Button>("Forward");
        // The forward button is listed among the buttons to disable when a chapter change starts,
        // so its interactable state shows whether the change has finished.
        TestWorld.Scene<GetChapterForText>("Chapter", c => { c.ChapText = TestWorld.Scene<Text>("ChapterText"); c.buttonsToDisableOnChapterChangeStart = new[] { forward }; });
        UnityPlayer.Frame();

        // What the scenario and chapter radio lists send when a button is clicked.
        screen.SetScenarioIndex(1);
        // SetScenarioIndex and SetChapterIndex are the calls the radio lists make. Both values are
        // written to the patient model straight away.
        screen.SetChapterIndex(1);

        Assert.Equal(1, vent.patientModel.getCurrentScenario());
        Assert.Equal(1, vent.patientModel.getCurrentChapter());
        // The chapter screen is locked while the chapter changes, and free once the model has it.
        Assert.False(forward.interactable);
        // One frame lets the chapter change finish, and the forward button is interactable again.
        UnityPlayer.Frame();
        Assert.True(forward.interactable);
    }

    [Fact]
    public void TheComplianceEditorStepsTheModelToTheChosenChange()
    {
        var vent = TestWorld.Build();
        var editor = TestWorld.Scene<ComplianceEditor>("ComplianceEditor", e =>
        {
            // Steps of plus or minus 10, a 0.5 s delay before applying and 0.5 s per step are set
            // on the component before it starts.
            Set(e, "f_increaseIncrement", 10f);
            Set(e, "f_decreaseIncrement", -10f);
            Set(e, "f_delayBeforeApply", 0.5f);
            Set(e, "f_stepTime", 0.5f);
        });
        UnityPlayer.Frame();
        vent.SetModeRunning();
        // OnReset is called before the baseline is read, so the plus click is measured from the
        // editor's reset point.
        editor.OnReset();
        float before = vent.patientModel.GetCustomModeSettingFloat("frc_mod");

        editor.OnClick_Plus(true);
        UnityPlayer.Run(4f);

        // One plus click and a 4 s run, well past the 0.5 s delay and its steps, must leave
        // frc_mod 10 % above the baseline; for example, 0.8 becomes 0.88. The comparison is to
        // four decimal places.
        Assert.Equal(before * 1.1f, vent.patientModel.GetCustomModeSettingFloat("frc_mod"), 4);
    }

    [Fact]
    public void AnAlarmIsLoggedAndSoundsInItsPatternUntilSilenced()
    {
        var vent = TestWorld.Build();
        var lang = TestWorld.Scene<LangScript>("LangScript");
        var sound = TestWorld.AlarmSound(10);
        var log = TestWorld.Scene<DeviceAlarmLogManager>("AlarmLog", m =>
        {
            m.L = lang;
            // The row prefab and the alarm bar are built with Scene so that their own Text fields
            // exist. Each logged alarm appears as a DeviceAlarmLogItem under AlarmTextParent.
            Set(m, "go_BufferEntryPrefab", TestWorld.Scene<DeviceAlarmLogItem>("AlarmRow").gameObject);
            Set(m, "go_alarmBarTop", new GameObject("AlarmBar").AddComponent<Image>().gameObject);
        });
        UnityPlayer.Frame();

        // The alarm is raised directly on the monitor logic, with no ventilation running.
        vent.monitorLogic.setAlarm(DeviceAlarmData.AlarmID.MINVOL_LOW);
        var source = sound.GetComponent<AudioSource>();
        // Three plays 3 s apart, then the slower rate: none more within 10 s.
        Assert.Equal(3, CountPlays(source, 10f));
        var row = log.AlarmTextParent.transform.GetChild(0).GetComponent<DeviceAlarmLogItem>();
        Assert.Equal("Low minute volume", Get<Text>(row, "txt_msg").text);
        Assert.Equal("Low minute volume", Get<Text>(log, "txt_alarmBarTop").text);

        // SilenceAlarms stops the clip at once. A 15 s window, longer than the 10 s second rate,
        // then sees no new start.
        sound.SilenceAlarms();
        Assert.False(source.isPlaying);
        Assert.Equal(0, CountPlays(source, 15f));
    }

    [Fact]
    public void TheEventLogListsAConfirmedSettingChange()
    {
        var vent = TestWorld.Build();
        TestWorld.Scene<LangScript>("LangScript");
        var events = TestWorld.Scene<DeviceEventLogManager>("EventLog", m => m.EventTextPrefab = TestWorld.Scene<DeviceEventTextLogItem>("EventRow").gameObject);
        UnityPlayer.Frame();
        vent.SetModeRunning();
        UnityPlayer.Frame();
        // Entries logged by starting the mode are counted first, so only what follows the oxygen
        // change is checked.
        int logged = events.List_AllEventTexts.Count;

        var oxygen = vent.parameterLogic.GetParam(VentBackend.ModeControlID.OXYGEN);
        // One step up on oxygen, confirmed by EndEditing(true), is the change that must be logged.
        oxygen.StartEditing();
        oxygen.IncreaseEditValue();
        oxygen.EndEditing(true);
        UnityPlayer.Frame();

        // Exactly one new entry must appear. Its text starts with the setting's name and contains
        // an arrow.
        var entry = Assert.Single(events.List_AllEventTexts.Skip(logged));
        Assert.StartsWith("Oxygen ", entry.str_content);
        Assert.Contains("->", entry.str_content);
        Assert.Equal(entry.str_content, events.EventTextParent.transform.GetChild(0).GetComponent<DeviceEventTextLogItem>().Value.text);
    }

    [Fact]
    public void TheBugReportWritesItsFilesAndZip()
    {
        App();
        var vent = new GameObject("VentilatorLogic").AddComponent<VentilatorLogic>();
        TestWorld.Scene<DeviceEventLogManager>("EventLog", m => m.EventTextPrefab = TestWorld.Scene<DeviceEventTextLogItem>("EventRow").gameObject);
        new GameObject("MainCamera") { tag = "MainCamera" }.AddComponent<Camera>();
        var report = TestWorld.Scene<BugReport>("BugReport");
        UnityPlayer.Frame();
        // The bug report draws on the application manager, VentilatorLogic, the event log and a
        // camera tagged MainCamera. The user manager is added only after the first frame.
        new GameObject("UserManagement").AddComponent<MANAGER_UserManagement>();

        // Closing the window without sending lets the simulation run on.
        report.DisplayBugReportWindow(true);
        // Opening the window freezes time, and closing it without sending sets the scale back to
        // 1.
        Assert.Equal(0f, Time.timeScale);
        report.DisplayBugReportWindow(false);
        Assert.Equal(1f, Time.timeScale);

        var thankYou = Get<CanvasGroup>(report, "cgr_thankYou");
        // The thank-you panel is forced to 0 first, so any thank-you shown later would appear as a
        // change.
        thankYou.alpha = 0f;
        report.DisplayBugReportWindow(true);
        Get<InputField>(report, "if_comments").text = "curve stops";
        report.SendReport();
        // SendReport writes the folder, the CSV and the images, zips them and tries to send. The 8
        // s run lets those steps finish.
        UnityPlayer.Run(8f);

        // Single() holds only because each test has a fresh persistent data folder.
        string dir = Directory.GetDirectories(Path.Combine(Application.persistentDataPath, "Bug Reports")).Single();
        // The CSV holds tab-separated label and value pairs.
        string csv = File.ReadAllText(Path.Combine(dir, "BugReport.csv"));
        Assert.Contains("User Comments\tcurve stops", csv);
        Assert.Contains("Current Mode\t" + vent.activeModeName, csv);
        // The zip sits next to the folder under the same name with .zip appended. Entry names are
        // sorted ordinally so the check does not depend on the archive's order.
        using (var zip = ZipFile.OpenRead(dir + ".zip"))
        {
            Assert.Equal(new[] { "BugReport.csv", "monitoring1.png", "monitoring2.png", "monitoring3.png", "monitoring4.png", "screenshot.png" },
                         zip.Entries.Select(e => e.Name).OrderBy(n => n, StringComparer.Ordinal));
        }
        // No relay is reachable, so no thank-you: the window comes back for another try.
        Assert.Equal(0f, thankYou.alpha);
        Assert.Equal(1f, Get<CanvasGroup>(report, "cgr_bugReport").alpha);
    }

    // The application manager with the shipped GUI key tables, and the GUI translation table.
    static ApplicationManager App(params TextAsset[] languages)
    {
        // The translation table is created before the application manager is set up.
        new GameObject("GUITranslationTable").AddComponent<GUITranslationTable>();
        return TestWorld.Scene<ApplicationManager>("ApplicationManager", a =>
        {
            // These fields are set on the component before it starts. Any languages passed in
            // become the non-machine language list, which is empty when none are given.
            a.isC6 = true;
            a.keys = Resources.Load<TextAsset>("GUITranslation/keys");
            a.enDefault = Resources.Load<TextAsset>("GUITranslation/enDefault");
            a.LanguagesNonMachine = languages.ToList();
        });
    }

    static TextAsset Asset(string name, string text) => new TextAsset(text) { name = name };

    static void Set(object target, string field, object value) => TestWorld.SetField(target, field, value);

    /// <summary>
    /// Get reads any instance field, public or private, by name and casts it. A wrong name gives a
    /// null FieldInfo, and the call then throws a NullReferenceException.
    /// </summary>
    static T Get<T>(object target, string field) =>
        (T)target.GetType().GetField(field, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic).GetValue(target);

    /// <summary>
    /// Counts rising edges of isPlaying, one check per frame, starting from the state at the call,
    /// so a clip already playing when counting begins is not counted again.
    /// </summary>
    static int CountPlays(AudioSource source, float seconds)
    {
        int plays = 0;
        bool wasPlaying = source.isPlaying;
        // Each pass adds FrameTime, so the loop runs about seconds divided by FrameTime frames;
        // float accumulation can add one more frame.
        for (float t = 0; t < seconds; t += UnityPlayer.FrameTime)
        {
            UnityPlayer.Frame();
            if (source.isPlaying && !wasPlaying) plays++;
            wasPlaying = source.isPlaying;
        }
        return plays;
    }
}
