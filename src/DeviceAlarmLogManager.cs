/*
 * Drives an alarm log panel and a rotating top alarm bar from the ventilator monitor's
 * device-event callback. Start registers DeviceEventsCallback and OnDestroy removes it. Each
 * callback rebuilds the display from a fresh copy of the active alarm buffer. While alarms are
 * active, ToggleAlarmsCoroutine cycles high and medium alarms (or only low ones, if there are
 * none) through the bar, and each alarm is recorded once in a history list. When nothing is
 * active, the bar hides and the panel lists the history until OnResetButtonClick clears it.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using System.Linq;

public class DeviceAlarmLogManager : MonoBehaviour {

    public LangScript L;
    public GameObject AlarmTextParent;

    public GameObject LPAlarmBarWindow;
    public Text LPAlarmBarWindowText;
    public GameObject HPAlarmBarWindow;
    public Text HPAlarmBarWindowText;

    [SerializeField]
    private GameObject go_alarmBarTop;
    [SerializeField]
    private Text txt_alarmBarTop;

    [SerializeField]
    private GameObject go_infoButton;
    [SerializeField]
    private GameObject go_BufferEntryPrefab;
    [SerializeField]
    private Button btn_reset;

    [SerializeField]
    private float f_alarmToggleEvery = 3f;
    [SerializeField]
    private Color col_lowToMedPrioBG = Color.white;
    [SerializeField]
    private Color col_highPrioBG = Color.white;
    [SerializeField]
    private Color col_lowToMedPrioText = Color.white;
    [SerializeField]
    private Color col_highPrioText = Color.white;
    [SerializeField]
    private Color col_resetTextEnabled = Color.white;
    [SerializeField]
    private Color col_resetTextDisabled = Color.white;

    private AlarmPopUp ref_APU;
    private int i_displayAlarmIndex = 0;
    private Dictionary<string, DeviceAlarmLogItem> timeOfAlarmToText = new Dictionary<string, DeviceAlarmLogItem>();
    /// <summary>
    /// Holds every alarm seen active since the last reset, in order of first appearance. Only
    /// OnResetButtonClick clears it.
    /// </summary>
    private List<DeviceAlarm> list_historyBuffer = new List<DeviceAlarm>();
    private List<DeviceAlarm> list_currentAlarmsToDisplay = new List<DeviceAlarm>();
    private List<DeviceAlarm> list_currentBufferToDisplay = new List<DeviceAlarm>();
    /// <summary>
    /// Keeps the single running rotation so it can be stopped before a new one starts or when
    /// alarms clear.
    /// </summary>
    private Coroutine cor_toggleAlarmsCoroutine;

    void Start () {
        // Replaces any LangScript assigned in the Inspector with the first one found in the scene.
        L = FindObjectOfType<LangScript>();
        ref_APU = GetComponent<AlarmPopUp>();
        // Because this runs in Start, VentilatorLogic.Instance and its monitorLogic must already
        // exist when this component starts.
        VentilatorLogic.Instance.monitorLogic.registerDeviceEventsCallback(DeviceEventsCallback);
	}

    private void OnDestroy() {
        if (VentilatorLogic.Instance != null) {
            VentilatorLogic.Instance.monitorLogic.removeDeviceEventsCallback(DeviceEventsCallback);
        }
    }

    /// <summary>
    /// The callback enables this button only when no alarms are active and the history is
    /// non-empty, so the rotation is already stopped by the time this runs.
    /// </summary>
    public void OnResetButtonClick() {
        list_historyBuffer.Clear();
        list_currentBufferToDisplay.Clear();
        go_infoButton.SetActive(false);
        btn_reset.interactable = false;
        btn_reset.GetComponentInChildren<Text>().color = col_resetTextDisabled;

        // Destroy takes effect at the end of the frame, so childCount and GetChild(x) stay stable
        // while this loop visits every child.
        for (int x = 0; x < AlarmTextParent.transform.childCount; x++) {
            Destroy(AlarmTextParent.transform.GetChild(x).gameObject);
        }
    }

    private void DeviceEventsCallback(IDeviceEvents sender, DeviceEventEvents events) {
        List<DeviceAlarm> activeAlarms = new List<DeviceAlarm>(sender.getActiveAlarmBuffer());

        list_currentAlarmsToDisplay.Clear();
        list_currentBufferToDisplay.Clear();
        if (activeAlarms.Count > 0) {   // if there are active alarms, disable reset button and pop up pertinent alarm text in the alarm bar
            btn_reset.interactable = false;
            go_infoButton.SetActive(false);
            btn_reset.GetComponentInChildren<Text>().color = col_resetTextDisabled;

            // Alarms whose Priority is not 1, 2 or 3 land in none of these lists and never rotate
            // in the bar, but they still get a log entry below.
            List<DeviceAlarm> HighPriorityAlarms = new List<DeviceAlarm>(activeAlarms.FindAll(alarm => alarm.Priority.Equals(DeviceAlarmData.alarmPriorityHigh)));
            List<DeviceAlarm> MediumPriorityAlarms = new List<DeviceAlarm>(activeAlarms.FindAll(alarm => alarm.Priority.Equals(DeviceAlarmData.alarmPriorityMedium)));
            List<DeviceAlarm> LowPriorityAlarms = new List<DeviceAlarm>(activeAlarms.FindAll(alarm => alarm.Priority.Equals(DeviceAlarmData.alarmPriorityLow)));

            int highPriorityCount = HighPriorityAlarms.Count;
            int mediumPriorityCount = MediumPriorityAlarms.Count;
            int lowPriorityCount = LowPriorityAlarms.Count;

            if (highPriorityCount <= 0 && mediumPriorityCount <= 0) {
                // no high or medium means only low alarms in our buffer (or 0)
                list_currentAlarmsToDisplay.AddRange(LowPriorityAlarms);
            } else {
                // Example: active [Low A, Medium B, High C] gives the rotation [C, B]. A stays out
                // of the bar but is still listed in the panel. List.Sort is not stable, so alarms
                // of equal priority may not keep their buffer order.
                list_currentAlarmsToDisplay.AddRange(HighPriorityAlarms);
                list_currentAlarmsToDisplay.AddRange(MediumPriorityAlarms);
                // The sort is descending by priority, so high (3) comes before medium (2) in the
                // rotation.
                list_currentAlarmsToDisplay.Sort((a, b) => b.Priority.CompareTo(a.Priority));
            }

            // Resetting the index is required before restarting: the previous index could exceed
            // the new list's length and read out of range.
            i_displayAlarmIndex = 0;

            if (cor_toggleAlarmsCoroutine != null) {
                StopCoroutine(cor_toggleAlarmsCoroutine);
            }
            // StartCoroutine runs the coroutine up to its first yield immediately, so the bar
            // shows the first alarm during this call.
            cor_toggleAlarmsCoroutine = StartCoroutine(ToggleAlarmsCoroutine());
            list_currentBufferToDisplay.AddRange(activeAlarms);
            foreach (DeviceAlarm curAlarm in activeAlarms) {
                // Contains uses DeviceAlarm equality, so an alarm already recorded is not added
                // again on later callbacks.
                if (!list_historyBuffer.Contains(curAlarm)) {
                    list_historyBuffer.Add(curAlarm);
                }
            }

            for (int x = 0; x < AlarmTextParent.transform.childCount; x++) {
                Destroy(AlarmTextParent.transform.GetChild(x).gameObject);
            }

            foreach (DeviceAlarm curAlarm in list_currentBufferToDisplay) {
                CreateBufferEntry(curAlarm);
            }

        } else {    // no active alarms. enable reset button and pop up alarm history buffer items
            if (cor_toggleAlarmsCoroutine != null) {
                StopCoroutine(cor_toggleAlarmsCoroutine);
            }
            go_alarmBarTop.SetActive(false);

            // The history is non-empty only if alarms were seen since the last reset. In that case
            // the panel lists them and the reset button is enabled.
            if (list_historyBuffer.Count > 0) {
                btn_reset.interactable = true;
                btn_reset.GetComponentInChildren<Text>().color = col_resetTextEnabled;
                go_infoButton.SetActive(true);
                list_currentBufferToDisplay.AddRange(list_historyBuffer);

                for (int x = 0; x < AlarmTextParent.transform.childCount; x++) {
                    Destroy(AlarmTextParent.transform.GetChild(x).gameObject);
                }

                foreach (DeviceAlarm curAlarm in list_currentBufferToDisplay) {
                    CreateBufferEntry(curAlarm);
                }
            } else {
                btn_reset.interactable = false;
                btn_reset.GetComponentInChildren<Text>().color = col_resetTextDisabled;
                go_infoButton.SetActive(false);
            }
        }
    }

    private void CreateBufferEntry(DeviceAlarm alarm) {
        string[] str_entryTextArray = { string.Empty, string.Empty, string.Empty };
        // Uses 24-hour hours and minutes, such as 14:05, with no date.
        string str_entryTime = alarm.Timestamp.ToString("HH:mm");
        string str_alarmText = L.GetTranslatedText(alarm.formatLabel());
        string str_alarmHelpText = L.GetTranslatedText(alarm.formatHelp());
        str_entryTextArray[0] = str_entryTime;
        str_entryTextArray[1] = str_alarmText;
        str_entryTextArray[2] = str_alarmHelpText;
        // Only High gets the high-priority colours; Medium and Low share one pair.
        Color color_BGColor = (alarm.Priority.Equals(DeviceAlarmData.alarmPriorityHigh)) ? col_highPrioBG : col_lowToMedPrioBG;
        Color color_TextColor = (alarm.Priority.Equals(DeviceAlarmData.alarmPriorityHigh)) ? col_highPrioText : col_lowToMedPrioText;
        GameObject ref_go_bufferEntry = Instantiate(go_BufferEntryPrefab, AlarmTextParent.transform);
        // Each new entry moves to the first sibling slot, so a list built from [A, B, C] ends up
        // ordered C, B, A in the hierarchy.
        ref_go_bufferEntry.transform.SetAsFirstSibling();
        DeviceAlarmLogItem ref_item = ref_go_bufferEntry.GetComponent<DeviceAlarmLogItem>();
        ref_item.Set(str_entryTextArray, ref_APU, color_BGColor, color_TextColor);
    }

    /// <summary>
    /// Shows the alarm at i_displayAlarmIndex, waits f_alarmToggleEvery seconds (3 by default),
    /// then advances and wraps; with three alarms the index runs 0, 1, 2, 0. It stops once the list
    /// is empty. The callback clears the list and restarts or stops this coroutine within one call,
    /// so the index stays in range.
    /// </summary>
    private IEnumerator ToggleAlarmsCoroutine() {
        DeviceAlarm curAlarm;

        while (true) {
            if (list_currentAlarmsToDisplay.Count > 0) {
                curAlarm = list_currentAlarmsToDisplay[i_displayAlarmIndex];
                go_alarmBarTop.GetComponent<Image>().color = (curAlarm.Priority.Equals(DeviceAlarmData.alarmPriorityHigh)) ? col_highPrioBG : col_lowToMedPrioBG;
                txt_alarmBarTop.color = (curAlarm.Priority.Equals(DeviceAlarmData.alarmPriorityHigh)) ? col_highPrioText : col_lowToMedPrioText;
                txt_alarmBarTop.text = L.GetTranslatedText(curAlarm.formatLabel());
                go_alarmBarTop.SetActive(true);
                yield return new WaitForSeconds(f_alarmToggleEvery);
                i_displayAlarmIndex++;
                if (i_displayAlarmIndex.Equals(list_currentAlarmsToDisplay.Count)) {
                    i_displayAlarmIndex = 0;
                }
            } else {
                break;
            }
        }
        yield return null;
    }
}
