/*
 * Tests how raised alarms reach the alarm bar and log, the event log, the alarm sound, and an
 * alarm's tint and sprite. Each test resets UnityPlayer, builds a ventilator through TestWorld and
 * wires its screen components, filling private fields by reflection. It then steps frames and
 * raises or clears alarms through monitorLogic. Finally it checks the resulting texts, pop-up,
 * audio state, colour and sprite.
 */
using System.Linq;
using System.Reflection;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

/// <summary>
/// The alarm screens beyond ShellTests: the C3 alarm bar and log with the pop-up, alarms in the event
/// log, a second alarm's sound, and the alarm tint and sprite.
/// </summary>
public class AlarmAndLogTests : System.IDisposable
{
    /// <summary>
    /// xUnit builds a new instance for each test and disposes it afterwards, so resetting in both
    /// places keeps player state from passing between tests.
    /// </summary>
    public AlarmAndLogTests() => UnityPlayer.Reset();

    public void Dispose() => UnityPlayer.Reset();

    [Fact]
    public void TheC3AlarmLogOpenedDuringAlarmsShowsTheHighAlarmFirstAndItsRowOpensThePopUp()
    {
        var vent = TestWorld.Build(false);
        TestWorld.Make<LangScript>("LangScript");
        // PETCO2_LOW is raised first and PAW_LOW second, yet the asserts below expect PAW_LOW's
        // text "Low pressure" on the high-priority bar and in the first row.
        vent.monitorLogic.setAlarm(DeviceAlarmData.AlarmID.PETCO2_LOW);
        vent.monitorLogic.setAlarm(DeviceAlarmData.AlarmID.PAW_LOW);
        AlarmPopUp popUp = null;
        var log = TestWorld.Make<DeviceAlarmLogManager_C3>("AlarmLog", m =>
        {
            popUp = m.gameObject.AddComponent<AlarmPopUp>();
            popUp.popUpTitle = new GameObject("Title").AddComponent<Text>();
            popUp.popUpText = new GameObject("Help").AddComponent<Text>();
            popUp.BlockObject = new GameObject("Block");
            // Starting inactive means activeSelf at the later assert can only be true if clicking
            // the row opened the pop-up.
            popUp.BlockObject.SetActive(false);
            m.AlarmTextParent = new GameObject("Rows");
            m.HPAlarmBarWindow = new GameObject("HighBar");
            m.LPAlarmBarWindow = new GameObject("LowBar");
            m.HPAlarmBarWindowText = m.HPAlarmBarWindow.AddComponent<Text>();
            m.LPAlarmBarWindowText = m.LPAlarmBarWindow.AddComponent<Text>();
            TestWorld.SetField(m, "go_HPBufferEntryPrefab", TestWorld.Scene<DeviceAlarmLogItem_C3>("HighRow").gameObject);
            TestWorld.SetField(m, "go_LPBufferEntryPrefab", TestWorld.Scene<DeviceAlarmLogItem_C3>("LowRow").gameObject);
            TestWorld.SetField(m, "go_infoButton", new GameObject("Info"));
            var reset = new GameObject("Reset");
            reset.AddComponent<Text>();
            TestWorld.SetField(m, "btn_reset", reset.AddComponent<Button>());
        });
        // The log has no rows or bars to check until this frame has run, since the alarms were set
        // before it existed.
        UnityPlayer.Frame();

        Assert.True(log.HPAlarmBarWindow.activeSelf);
        Assert.Equal("Low pressure", log.HPAlarmBarWindowText.text);
        var top = log.AlarmTextParent.transform.GetChild(0).GetComponent<DeviceAlarmLogItem_C3>();
        // The row's private button is fired straight through onClick, because there is no input
        // module to deliver a click.
        Field<Button>(top, "btn_bufferEntryBtn").onClick.Invoke();
        Assert.True(popUp.BlockObject.activeSelf);
        Assert.Equal("Low pressure", popUp.popUpTitle.text);
        Assert.Equal("The peak airway pressure did not reach the low limit.", popUp.popUpText.text);
    }

    [Fact]
    public void TheEventLogShowsAnAlarmAsATranslatedAlarmRow()
    {
        var vent = TestWorld.Build();
        TestWorld.Make<LangScript>("LangScript");
        var events = TestWorld.Make<DeviceEventLogManager>("EventLog", m =>
        {
            m.EventTextParent = new GameObject("Rows");
            m.EventTextPrefab = TestWorld.Scene<DeviceEventTextLogItem>("EventRow").gameObject;
            TestWorld.SetField(m, "go_eventEntryPrefab", TestWorld.Scene<DeviceEventLogItem>("AlarmRow").gameObject);
        });
        UnityPlayer.Frame();
        // The count is taken before the alarm, so the equality check below proves the alarm added
        // an alarm row rather than another event text.
        int texts = events.List_AllEventTexts.Count;

        vent.monitorLogic.setAlarm(DeviceAlarmData.AlarmID.PAW_LOW);

        var row = events.EventTextParent.transform.GetChild(0).GetComponent<DeviceEventLogItem>();
        Assert.Equal("High priority alarm", Field<Text>(row, "txt_type").text);
        Assert.Equal("Low pressure", Field<Text>(row, "txt_msg").text);
        Assert.Equal(texts, events.List_AllEventTexts.Count);
    }

    [Fact]
    public void ASecondAlarmRaisedAfterTheFirstHasFallenSilentSoundsAtOnce()
    {
        var vent = TestWorld.Build();
        // Three plays 3 s apart, then no repeat.
        var sound = TestWorld.AlarmSound(0);
        UnityPlayer.Frame();
        vent.monitorLogic.setAlarm(DeviceAlarmData.AlarmID.MINVOL_LOW);
        // Ten seconds outlasts three plays 3 s apart (starting near 0, 3 and 6 s), so the source
        // must be idle when the second alarm comes.
        UnityPlayer.Run(10f);
        var source = sound.GetComponent<AudioSource>();
        Assert.False(source.isPlaying);

        // Raised within the same wall-clock second as the first alarm, as in this test.
        vent.monitorLogic.setAlarm(DeviceAlarmData.AlarmID.PAW_LOW);
        // A single frame is enough, since the second alarm is expected to sound at once rather
        // than wait out any pause.
        UnityPlayer.Frame();

        Assert.True(source.isPlaying);
    }

    [Fact]
    public void ASubscribedAlarmTintsItsGraphicAndSwapsItsSpriteUntilCleared()
    {
        var vent = TestWorld.Build();
        var tint = TestWorld.Make<ColorChangeOnAlarm>("PressureLabel", c =>
        {
            c.gameObject.AddComponent<Image>();
            c.mySubscribedAlarms = new[] { DeviceAlarmData.AlarmID.PAW_LOW };
            // Only index 3 is red, so the red asserted after PAW_LOW shows that alarm picks entry
            // 3. The white after clearing comes from entry 0, matching sprites[3] and sprites[0]
            // below.
            c.prioritizedColors = new[] { Color.white, Color.white, Color.white, Color.red };
        });
        var sprites = Enumerable.Range(0, 4).Select(i => new Sprite()).ToArray();
        var swap = TestWorld.Make<SpriteSwapOnMyAlarmEvent>("PressureIcon", s =>
        {
            s.myImage = s.gameObject.AddComponent<Image>();
            s.mySubscribedAlarms = new[] { DeviceAlarmData.AlarmID.PAW_LOW };
            s.prioritizedSprites = sprites;
        });
        UnityPlayer.Frame();

        // No frame is stepped between setAlarm or clearAlarm and the asserts, so tint and sprite
        // must change during the call itself.
        vent.monitorLogic.setAlarm(DeviceAlarmData.AlarmID.PAW_LOW);
        Assert.Equal(Color.red, tint.GetComponent<Image>().color);
        Assert.Same(sprites[3], swap.myImage.sprite);

        vent.monitorLogic.clearAlarm(DeviceAlarmData.AlarmID.PAW_LOW);
        Assert.Equal(Color.white, tint.GetComponent<Image>().color);
        Assert.Same(sprites[0], swap.myImage.sprite);
    }

    /// <summary>
    /// GetField finds only fields declared on the runtime type, not private ones of a base class. A
    /// misspelt name gives null, so GetValue throws NullReferenceException, and a wrong T throws
    /// InvalidCastException.
    /// </summary>
    static T Field<T>(object target, string field) =>
        (T)target.GetType().GetField(field, BindingFlags.Instance | BindingFlags.NonPublic).GetValue(target);
}
