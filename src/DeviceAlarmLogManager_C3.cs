/*
 * Drives an alarm log panel and two top alarm bar windows from the ventilator monitor's
 * device-event callback. Start registers DeviceEventsCallback and OnDestroy removes it. Each
 * callback works from a new copy of the active alarm buffer. While alarms are active,
 * ToggleAlarmsCoroutine cycles high and medium alarms (or only low ones, if there are none)
 * through the bar, using the HP window for High and the LP window otherwise. Each alarm is also
 * kept once in a history list. With no active alarms, both windows hide and the panel lists the
 * history until OnResetButtonClick clears it.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using System.Linq;

public class DeviceAlarmLogManager_C3 : MonoBehaviour {

    public LangScript L;
    public GameObject AlarmTextParent;

    /// <summary>
    /// The coroutine keeps at most one of these two windows active at a time.
    /// </summary>
    public GameObject LPAlarmBarWindow;
    public Text LPAlarmBarWindowText;
    public GameObject HPAlarmBarWindow;
    public Text HPAlarmBarWindowText;

    [SerializeField]
    private GameObject go_infoButton;
    /// <summary>
    /// Entries use the HP prefab only for Priority 3; Medium and Low entries both use the LP
    /// prefab.
    /// </summary>
    [SerializeField]
    private GameObject go_HPBufferEntryPrefab;
    [SerializeField]
    private GameObject go_LPBufferEntryPrefab;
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
    /// Holds each alarm seen active since the last reset, in first-seen order. Only
    /// OnResetButtonClick empties it.
    /// </summary>
    private List<DeviceAlarm> list_historyBuffer = new List<DeviceAlarm>();
    private List<DeviceAlarm> list_currentAlarmsToDisplay = new List<DeviceAlarm>();
    private List<DeviceAlarm> list_currentBufferToDisplay = new List<DeviceAlarm>();
    private Coroutine cor_toggleAlarmsCoroutine;

    void Start () {
        // Overrides any Inspector-assigned LangScript with the first one found in the scene.
        L = FindObjectOfType<LangScript>();
        ref_APU = GetComponent<AlarmPopUp>();
        // VentilatorLogic.Instance and its monitorLogic must exist by the time Start runs.
        VentilatorLogic.Instance.monitorLogic.registerDeviceEventsCallback(DeviceEventsCallback);
	}

    private void OnDestroy() {
        if (VentilatorLogic.Instance != null) {
            VentilatorLogic.Instance.monitorLogic.removeDeviceEventsCallback(DeviceEventsCallback);
        }
    }

    /// <summary>
    /// The callback enables this button only when nothing is active and the history has entries, so
    /// no rotation is running here.
    /// </summary>
    public void OnResetButtonClick() {
        list_historyBuffer.Clear();
        list_currentBufferToDisplay.Clear();
        go_infoButton.SetActive(false);
        btn_reset.interactable = false;
        btn_reset.GetComponentInChildren<Text>().color = col_resetTextDisabled;

        // Destroy is deferred to the end of the frame, so this index loop still reaches every
        // child.
        for (int x = 0; x < AlarmTextParent.transform.childCount; x++) {
            Destroy(AlarmTextParent.transform.GetChild(x).gameObject);
        }
    }

    private void DeviceEventsCallback(IDeviceEvents sender, DeviceEventEvents events) {
        // Copying into a new list lets the filters below work on a snapshot of the buffer.
        List<DeviceAlarm> activeAlarms = new List<DeviceAlarm>(sender.getActiveAlarmBuffer());

        list_currentAlarmsToDisplay.Clear();
        list_currentBufferToDisplay.Clear();
        if (activeAlarms.Count > 0) {   // if there are active alarms, disable reset button and pop up pertinent alarm text in the alarm bar
            btn_reset.interactable = false;
            go_infoButton.SetActive(false);
            btn_reset.GetComponentInChildren<Text>().color = col_resetTextDisabled;

            // An alarm whose Priority is not 1, 2 or 3 matches none of these filters, so it never
            // appears in either window, though it is still listed in the panel.
            List<DeviceAlarm> HighPriorityAlarms = new List<DeviceAlarm>(activeAlarms.FindAll(alarm => alarm.Priority.Equals(DeviceAlarmData.alarmPriorityHigh)));
            List<DeviceAlarm> MediumPriorityAlarms = new List<DeviceAlarm>(activeAlarms.FindAll(alarm => alarm.Priority.Equals(DeviceAlarmData.alarmPriorityMedium)));
            List<DeviceAlarm> LowPriorityAlarms = new List<DeviceAlarm>(activeAlarms.FindAll(alarm => alarm.Priority.Equals(DeviceAlarmData.alarmPriorityLow)));

            int totalActiveAlarms = activeAlarms.Count;
            int highPriorityCount = HighPriorityAlarms.Count;
            int mediumPriorityCount = MediumPriorityAlarms.Count;
            int lowPriorityCount = LowPriorityAlarms.Count;

            if (highPriorityCount <= 0 && mediumPriorityCount <= 0) {
                // no high or medium means only low alarms in our buffer (or 0)
                list_currentAlarmsToDisplay.AddRange(LowPriorityAlarms);
            } else {
                // Example: active [Low A, Medium B, High C] rotates C then B, while A appears only
                // in the panel. List.Sort is not stable, so equal priorities may swap order.
                list_currentAlarmsToDisplay.AddRange(HighPriorityAlarms);
                list_currentAlarmsToDisplay.AddRange(MediumPriorityAlarms);
                // The sort is descending by priority, so high alarms rotate before medium ones.
                list_currentAlarmsToDisplay.Sort((a, b) => b.Priority.CompareTo(a.Priority));
            }

            // This reset must come before the restart, because the old index may be past the end
            // of the rebuilt list.
            i_displayAlarmIndex = 0;

            if (cor_toggleAlarmsCoroutine != null) {
                StopCoroutine(cor_toggleAlarmsCoroutine);
            }
            // The coroutine runs to its first yield inside StartCoroutine, so a window is updated
            // before this call returns.
            cor_toggleAlarmsCoroutine = StartCoroutine(ToggleAlarmsCoroutine());
            list_currentBufferToDisplay.AddRange(activeAlarms);
            foreach (DeviceAlarm curAlarm in activeAlarms) {
                // Because Contains relies on DeviceAlarm equality, repeated callbacks for the same
                // alarm add it only once.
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

            // Both windows are hidden because the rotation may have left either one active.
            LPAlarmBarWindow.SetActive(false);
            HPAlarmBarWindow.SetActive(false);

            // The history list is non-empty only when alarms were seen since the last reset. In
            // that case the panel shows them and the reset button is enabled.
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
        // Formats the timestamp as 24-hour hours and minutes, such as 09:30, without the date.
        string str_entryTime = alarm.Timestamp.ToString("HH:mm");
        string str_alarmText = L.GetTranslatedText(alarm.formatLabel());
        string str_alarmHelpText = L.GetTranslatedText(alarm.formatHelp());
        str_entryTextArray[0] = str_entryTime;
        str_entryTextArray[1] = str_alarmText;
        str_entryTextArray[2] = str_alarmHelpText;
        Color color_BGColor = (alarm.Priority.Equals(DeviceAlarmData.alarmPriorityHigh)) ? col_highPrioBG : col_lowToMedPrioBG;
        Color color_TextColor = (alarm.Priority.Equals(DeviceAlarmData.alarmPriorityHigh)) ? col_highPrioText : col_lowToMedPrioText;
        // The prefab choice alone sets the look: High uses the HP prefab and every other priority
        // uses the LP one.
        GameObject ref_go_bufferEntry = Instantiate((alarm.Priority.Equals(DeviceAlarmData.alarmPriorityHigh)) ? go_HPBufferEntryPrefab : go_LPBufferEntryPrefab, AlarmTextParent.transform);
        // Moving each new entry to the front reverses the build order, so [A, B, C] appears as C,
        // B, A in the hierarchy.
        ref_go_bufferEntry.transform.SetAsFirstSibling();
        DeviceAlarmLogItem_C3 ref_item = ref_go_bufferEntry.GetComponent<DeviceAlarmLogItem_C3>();
        // The item receives only the three texts and the popup reference.
        ref_item.Set(str_entryTextArray, ref_APU);
    }

    /// <summary>
    /// Every f_alarmToggleEvery seconds (3 by default), shows the next rotation alarm in the HP
    /// window if it is High, otherwise in the LP window, and hides the other window. The index
    /// wraps, so three alarms give 0, 1, 2, 0. The loop ends when the list is empty.
    /// </summary>
    private IEnumerator ToggleAlarmsCoroutine() {
        DeviceAlarm curAlarm;

        while (true) {
            if (list_currentAlarmsToDisplay.Count > 0) {
                curAlarm = list_currentAlarmsToDisplay[i_displayAlarmIndex];
                if (curAlarm.Priority.Equals(DeviceAlarmData.alarmPriorityHigh)) {
                    LPAlarmBarWindow.SetActive(false);
                    HPAlarmBarWindow.SetActive(true);
                    HPAlarmBarWindowText.text = L.GetTranslatedText(curAlarm.formatLabel());
                } else {
                    HPAlarmBarWindow.SetActive(false);
                    LPAlarmBarWindow.SetActive(true);
                    LPAlarmBarWindowText.text = L.GetTranslatedText(curAlarm.formatLabel());
                }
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
