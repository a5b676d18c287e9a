using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using TMPro;

/// <summary>
/// This class controls apnea backup mode.
/// </summary>
public class BackupModeSwitch : MonoBehaviour
{
    public Text[] TextToChange;
    public TextMeshProUGUI[] altTextToChange;

    public Color col_regular, col_backup;
    private Coroutine cor_apneaEnded;
    private bool b_userInput = false;

    /// <summary>
    /// Real mode store (id) for backup mode
    /// </summary>
    private string str_realModeID = string.Empty;
    /// <summary>
    /// Seconds the apnea-ended alarm stays raised before it is cleared.
    /// </summary>
    [SerializeField] private float f_apneaEndedAlarmDuration = 2.0f;

    #region UNITY METHODS

    /// <summary>
    /// Start method.
    /// Adds listeners for the backup and user mode change events.
    /// </summary>
    private void Start()
    {
        EventSystemExtension.BackUp.AddListener(OnBackup);
        EventSystemExtension.UserModeChange.AddListener(OnUserModeChange);
    }

    /// <summary>
    /// OnDestroy method.
    /// Removes listeners for the backup and user mode change events.
    /// </summary>
    private void OnDestroy()
    {
        EventSystemExtension.BackUp.RemoveListener(OnBackup);
        EventSystemExtension.UserModeChange.RemoveListener(OnUserModeChange);
    }

    #endregion UNITY METHODS

    /// <summary>
    /// Event fired method for backup mode switch
    /// </summary>
    /// <param name="backup">True = switch to backup, False = switch back to real mode</param>
    private void OnBackup(bool backup)
    {
        if (backup)
        {
            SwitchToBackupMode();
        }
        else
        {
            SwitchBackToRealMode();
        }
    }

    private void OnUserModeChange(bool userInput)
    {
        b_userInput = userInput;
    }

    /// <summary>
    /// Switch from real mode to backup mode and update UI
    /// Get the current mode id, set the real mode id, set backup mode and update UI
    /// </summary>
    private void SwitchToBackupMode()
    {
        // Mode names are looked up by the enum's integer value, so MODE_NAMES must follow the
        // VentModeID order.
        VentBackend.VentModeID modeID = VentilatorLogic.Instance.parameterLogic.GetCurrentModeID();

        // Store current active Mode id
        str_realModeID = VentBackend.UnityID.MODE_NAMES[(int)modeID];

        // Set backup mode id as active mode
        modeID = VentilatorLogic.Instance.parameterLogic.GetBackupModeID();
        string alarmModeName = VentBackend.UnityID.MODE_NAMES[(int)modeID];
        VentilatorLogic.Instance.parameterLogic.SetActiveVentilationMode(alarmModeName);

        // Update UI
        LangScript lang = FindObjectOfType<LangScript>();
        foreach (Text text in TextToChange)
        {
            text.text = lang.GetModeNameTranslation(alarmModeName);
            text.color = col_backup;
        }
        foreach (TextMeshProUGUI text in altTextToChange)
        {
            text.text = lang.GetModeNameTranslation(alarmModeName);
            text.color = col_backup;
        }
    }

    /// <summary>
    /// Switch from backup mode to real mode and update UI
    /// Set the real mode id as the active mode and update UI
    /// </summary>
    private void SwitchBackToRealMode()
    {
        // With no stored real mode, nothing was switched to backup. A switch-back then changes
        // nothing and raises no alarm.
        if (string.IsNullOrEmpty(str_realModeID) || str_realModeID.Equals(string.Empty)) { return; }

        // if mode was not changed, switch back
        if (!b_userInput)
        {
            // Set real mode as the current mode
            VentilatorLogic.Instance.parameterLogic.SetActiveVentilationMode(str_realModeID);
        }

        // Update UI
        LangScript lang = FindObjectOfType<LangScript>();
        // Read after the possible restore, so the labels show whichever mode is now active.
        string name = VentilatorLogic.Instance.activeModeName;
        foreach (Text text in TextToChange)
        {
            text.text = lang.GetModeNameTranslation(name);
            text.color = col_regular;
        }
        foreach (TextMeshProUGUI text in altTextToChange)
        {
            text.text = lang.GetModeNameTranslation(name);
            text.color = col_regular;
        }

        // Reset real mode id to empty string
        str_realModeID = string.Empty;

        VentilatorLogic.Instance.monitorLogic.setAlarm(DeviceAlarmData.AlarmID.APNEAENDED);
        // A new apnea end restarts the timer, so the alarm is cleared a full duration after the
        // latest one.
        if (cor_apneaEnded != null)
        {
            StopCoroutine(cor_apneaEnded);
        }
        cor_apneaEnded = StartCoroutine(StopApneaEndedCoroutine());
    }

    private IEnumerator StopApneaEndedCoroutine()
    {
        // Realtime waiting is not affected by Time.timeScale.
        yield return new WaitForSecondsRealtime(f_apneaEndedAlarmDuration);
        VentilatorLogic.Instance.monitorLogic.clearAlarm(DeviceAlarmData.AlarmID.APNEAENDED);

        yield return null;
    }
}
