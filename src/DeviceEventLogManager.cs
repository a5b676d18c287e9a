/*
 * Keeps the on-screen event log in step with the ventilator's event source. Start registers
 * DeviceEventsCallback with the monitor logic, and OnDestroy removes it. Each callback gathers
 * events from whichever of event history, active alarms and alarm history were flagged, grouping
 * them by a key of timestamp plus label. It then builds rows only for keys not seen before. Alarms
 * get a colored row through CreateNewAlarmEventEntry, and other non-special events get a text row
 * through CreateTextOfEvent, which also keeps a plain-text copy in list_allEventTexts. Each new
 * row is placed first, so the newest sits at the top.
 */
using UnityEngine;
using System.Collections.Generic;
using System;
using System.Linq;


public class DeviceEventLogManager : MonoBehaviour
{
    public LangScript L;

    public GameObject EventTextParent;
    public GameObject EventTextPrefab;

    [SerializeField] private GameObject go_eventEntryPrefab;
    [SerializeField] private Color col_lowEventBG = Color.white;
    [SerializeField] private Color col_highEventBG = Color.white;
    [SerializeField] private Color col_lowEventText = Color.white;
    [SerializeField] private Color col_highEventText = Color.white;



    /// <summary>
    /// Text rows already built for non-alarm events, checked so an event mapped here gets no second
    /// row.
    /// </summary>
    Dictionary<DeviceEvent, DeviceEventTextLogItem> deviceEventToText = new Dictionary<DeviceEvent, DeviceEventTextLogItem>();
    /// <summary>
    /// Plain-text copy of each non-alarm row in the order built, handed out through
    /// List_AllEventTexts.
    /// </summary>
    List<EventTextClass> list_allEventTexts = new List<EventTextClass>();

    /// <summary>
    /// Serializable triple of time, type and label for one non-alarm row.
    /// </summary>
    [Serializable]
    public class EventTextClass {

        public string str_timeStamp = string.Empty;
        public string str_type = string.Empty;
        public string str_content = string.Empty;

        public EventTextClass(string str_timeStamp, string str_type, string str_content) {
            this.str_timeStamp = str_timeStamp;
            this.str_type = str_type;
            this.str_content = str_content;
        }
    };

    Dictionary<DeviceAlarm, DeviceAlarmLogItem> deviceAlarmToText = new Dictionary<DeviceAlarm, DeviceAlarmLogItem>();

    /// <summary>
    /// Keys already turned into rows. A key seen once is skipped on every later callback, even if
    /// new events share it.
    /// </summary>
    Dictionary<string, List<DeviceEvent>> timeToAllEvents = new Dictionary<string, List<DeviceEvent>>();
    /// <summary>
    /// Every DeviceAlarm met so far, mapped to itself. It persists across callbacks and decides
    /// whether an event gets an alarm row or a text row.
    /// </summary>
    Dictionary<DeviceEvent, DeviceAlarm> alarmCheck = new Dictionary<DeviceEvent, DeviceAlarm>();

    // Use this for initialization
    void Start() {
        // L must be found before any alarm row is built, because CreateNewAlarmEventEntry
        // translates through it.
        L = FindObjectOfType<LangScript>();

        VentilatorLogic.Instance.monitorLogic.registerDeviceEventsCallback(DeviceEventsCallback);
    }

    void OnDestroy() {
        // The singleton may already be gone at teardown, so it is checked before unregistering.
        if (VentilatorLogic.Instance != null)
            VentilatorLogic.Instance.monitorLogic.removeDeviceEventsCallback(DeviceEventsCallback);
    }

    // Update is called once per frame
    void Update() {

    }

    void DeviceEventsCallback(IDeviceEvents sender, DeviceEventEvents events) {

        // Built fresh on each call, it collects this callback's events by key before they are
        // compared with timeToAllEvents.
        Dictionary<string, List<DeviceEvent>> eventDic = new Dictionary<string, List<DeviceEvent>>();

        if (events.contains(DeviceEventEvents.EVENT_HISTORY)) {
            var entries = sender.getAllEvents();

            foreach (DeviceEvent de in entries) {
                // The key is the timestamp, to the second, joined directly to the label. Events
                // sharing both land in one list, and Contains keeps a repeated event out of that
                // list.
                string timeString = de.formatTimestamp() + de.formatLabel();
                if (!eventDic.ContainsKey(timeString)) {
                    eventDic[timeString] = new List<DeviceEvent>();
                    eventDic[timeString].Add(de);
                } else if (!eventDic[timeString].Contains(de)) {
                    eventDic[timeString].Add(de);
                }
                // The event history holds the alarms too and is read first, so they are marked here.
                if (de is DeviceAlarm && !alarmCheck.ContainsKey(de))
                    alarmCheck[de] = (DeviceAlarm)de;
            }
        }

        if (events.contains(DeviceEventEvents.ACTIVE_ALARM)) {

            sender.getCurrentAlarm();
            var entries1 = sender.getActiveAlarmBuffer();
            if (entries1.Count > 0) {
                foreach (DeviceAlarm de in entries1) {
                    string timeString = de.formatTimestamp() + de.formatLabel();
                    if (!eventDic.ContainsKey(timeString)) {
                        eventDic[timeString] = new List<DeviceEvent>();
                        eventDic[timeString].Add(de);
                        if (!alarmCheck.ContainsKey(de))
                            alarmCheck[de] = de;
                    } else if (!eventDic[timeString].Contains(de)) {
                        eventDic[timeString].Add(de);
                        if (!alarmCheck.ContainsKey(de))
                            alarmCheck[de] = de;
                    }
                }
            }
        }

        if (events.contains(DeviceEventEvents.ALARM_HISTORY)) {
            var entries1 = sender.getAlarmHistory();
            foreach (DeviceAlarm de in entries1) {
                string timeString = de.formatTimestamp() + de.formatLabel();
                if (!eventDic.ContainsKey(timeString)) {
                    eventDic[timeString] = new List<DeviceEvent>();
                    eventDic[timeString].Add(de);
                    if (!alarmCheck.ContainsKey(de))
                        alarmCheck[de] = de;
                } else if (!eventDic[timeString].Contains(de)) {
                    eventDic[timeString].Add(de);
                    if (!alarmCheck.ContainsKey(de))
                        alarmCheck[de] = de;
                }
            }
        }

        // Each event in a new key becomes an alarm row if alarmCheck holds it. Otherwise it
        // becomes a text row, unless it is already mapped or is of class SPECIAL, which covers
        // every ToolsEvent.
        foreach (string key in eventDic.Keys) {
            if (!timeToAllEvents.ContainsKey(key)) {



                foreach (DeviceEvent de in eventDic[key]) {

                    if (alarmCheck.ContainsKey(de)) {
                        DeviceAlarm alarm = alarmCheck[de];
                        if (!deviceAlarmToText.ContainsKey(alarm)) {

                            CreateNewAlarmEventEntry(alarm);
                        }
                    } else if (!deviceEventToText.ContainsKey(de) && de.EventClass != DeviceEventClass.SPECIAL) {
                        deviceEventToText[de] = CreateTextOfEvent(de);
                    }


                }

                // The key is recorded after its rows are made, so the next callback that repeats
                // it builds nothing.
                timeToAllEvents[key] = eventDic[key];
            }
        }
    }

    public List<EventTextClass> List_AllEventTexts {
        get {
            return list_allEventTexts;
        }
    }

    DeviceEventTextLogItem CreateTextOfEvent(DeviceEvent de) {
        // This time format drops seconds and puts month first, unlike the key. The class name
        // loses its SETTING_ prefix before TranslateType, so SETTING_CONTROLS shows as Control,
        // SETTING_LIMIT as Alarm and SETTING_MODE as Mode.
        list_allEventTexts.Add(new EventTextClass(de.Timestamp.ToString("MM-dd HH:mm"), TranslateType(de.EventClass.ToString().Replace("SETTING_", string.Empty)), de.formatLabel()));

        GameObject newEvent = Instantiate(EventTextPrefab);
        DeviceEventTextLogItem log = newEvent.GetComponent<DeviceEventTextLogItem>();

        if (log == null) {
            log = newEvent.AddComponent<DeviceEventTextLogItem>();
        }

        // Without a parent the row stays at the scene root and is not reordered.
        if (EventTextParent != null) {
            newEvent.transform.SetParent(EventTextParent.transform, false);
            // First sibling puts the newest row at the top of the list.
            newEvent.transform.SetAsFirstSibling();
        }

        log.Time_Stamp.text = de.Timestamp.ToString("MM-dd HH:mm");
        log.Type.text = TranslateType(de.EventClass.ToString().Replace("SETTING_", string.Empty));
        log.Value.text = de.formatLabel();

        return log;
    }

    /// <summary>
    /// Maps the two known codes; anything else is lowercased and then capitalized, e.g. "MODE"
    /// becomes "Mode". An empty string throws on chars[0].
    /// </summary>
    public string TranslateType(string type) {
        string newType = type.ToLower();

        // The switch tests the original string, not the lowercased copy, so only exact upper-case
        // CONTROLS or LIMIT are mapped.
        switch (type) {
            case ("CONTROLS"):
                newType = "Control";
                break;
            case ("LIMIT"):
                newType = "Alarm";
                break;
            default:
                char[] chars = newType.ToCharArray();
                string firstLetter = chars[0].ToString();
                firstLetter = firstLetter.ToUpper();
                newType = firstLetter;
                for (int i = 1; i < chars.Length; i++) {
                    newType += chars[i];
                }
                break;
        }

        return newType;
    }

    void CreateNewAlarmEventEntry(DeviceAlarm da) {

        int index = da.AlarmData.Priority - 1;

        if (index > 2 || index < 0)
            index = 0;

        // EventTextParent must be assigned here, since its transform is read directly.
        GameObject eventGO = Instantiate(go_eventEntryPrefab, EventTextParent.transform);
        eventGO.transform.SetAsFirstSibling();

        DeviceEventLogItem log =  eventGO.GetComponent<DeviceEventLogItem>();

        if (log == null) {
            log = eventGO.AddComponent<DeviceEventLogItem>();
        }

        string priorityLabelKey = string.Empty;
        Color newBG = Color.white;
        Color newText = Color.white;

        // Low and medium share the low colors. Any other priority leaves priorityLabelKey empty,
        // so that empty key gets translated.
        switch(da.Priority) {
            case 1:
                priorityLabelKey = "LM_LanguageID_Label_EventGroupLowPrioAlarm";
                newBG = col_lowEventBG;
                newText = col_lowEventText;
                break;
            case 2:
                priorityLabelKey = "LM_LanguageID_Label_EventGroupMediumPrioAlarm";
                newBG = col_lowEventBG;
                newText = col_lowEventText;
                break;
            case 3:
                priorityLabelKey = "LM_LanguageID_Label_EventGroupHighPrioAlarm";
                newBG = col_highEventBG;
                newText = col_highEventText;
                break;
            default:
                break;
        }

        string[] stringArray = { string.Empty, string.Empty, string.Empty };
        stringArray[0] = da.Timestamp.ToString("MM-dd HH:mm");
        stringArray[1] = L.GetTranslatedText(priorityLabelKey);
        // The alarm label itself is used as the translation key.
        stringArray[2] = L.GetTranslatedText(da.formatLabel());

        log.Set(stringArray, newBG, newText);
    }
}
