/*
 * Plays repeating alarm sounds for the ventilator's current device alarm and lets the user silence
 * them for two minutes. A monitor callback stores the latest alarm and its timestamp. Each frame,
 * Update compares them with the alarm last started. When they differ, it resets the repeat
 * schedule through StartNewAlarm, then passes the clip and timing for the alarm's priority to
 * PlayCurrentAlarm. SilenceAlarms toggles a silenced state, which Update counts down on screen and
 * ends by itself. Volume follows a loudness parameter whenever parameters refresh.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class AlarmSoundManager : MonoBehaviour
{
    public Text silenceCountDownText;
    /// <summary>
    /// Indexed directly by DeviceAlarm.Priority and paired entry for entry with AST_ByPrio, so
    /// index 2 holds the clip whose timing is AST_ByPrio[2].
    /// </summary>
    public AudioClip[] AlarmSoundsByPriority;
    public AlarmSoundTiming[] AST_ByPrio;

    private AudioSource myAudioSource;
    private bool silenceAlarms = false;
    /// <summary>
    /// The Time.time value at which silencing ends; it is only read while silenceAlarms is true.
    /// </summary>
    private float alarmWaitSilencedTime;
    /// <summary>
    /// Silence length in seconds; the "2:00" label text written elsewhere matches this value of
    /// 120.
    /// </summary>
    private float alarmTimer = 120;
    [SerializeField] private GameObject go_alarmButton;

    /// <summary>
    /// previousAlarm and previousTimeStamp identify the alarm whose repeat schedule is running, and
    /// Update compares them with currentAlarm every frame.
    /// </summary>
    private DeviceAlarm previousAlarm;
    private string previousTimeStamp = string.Empty;
    private DeviceAlarm currentAlarm;
    private string currentAlarmTimeStamp = string.Empty;
    /// <summary>
    /// Seconds since the last repeat. It only advances inside PlayCurrentAlarm, so it stays frozen
    /// while alarms are silenced.
    /// </summary>
    private float currentAlarmTimeCount = 0;
    private int timesAlarmPlayed = 0;
    /// <summary>
    /// Time.time of the last play; PlayCurrentAlarm waits at least 2 seconds after it before any
    /// new play.
    /// </summary>
    private float justPlayedTime = 0;

    /// <summary>
    /// A first call stops any sound and starts the silence window; a second call ends the silence
    /// early and hides the countdown.
    /// </summary>
    public void SilenceAlarms()
    {
        if (!silenceAlarms)
        {
            if (myAudioSource != null && myAudioSource.isPlaying)
            {
                myAudioSource.Stop();
            }
            silenceAlarms = true;
            // Example: calling at Time.time 30 keeps alarms silent until 150.
            alarmWaitSilencedTime = Time.time + alarmTimer;
            if (silenceCountDownText != null)
            {
                if (!silenceCountDownText.IsActive())
                {
                    silenceCountDownText.gameObject.SetActive(true);
                }
                silenceCountDownText.text = "2:00";
            }
        }
        else
        {
            silenceAlarms = false;
            alarmWaitSilencedTime = 0;
            if (silenceCountDownText != null)
            {
                if (silenceCountDownText.IsActive())
                {
                    silenceCountDownText.gameObject.SetActive(false);
                }
                silenceCountDownText.text = "2:00";
            }
        }
    }

    /// <summary>
    /// Changes the volume only when the Loudness_Control parameter is active; otherwise the current
    /// volume is kept.
    /// </summary>
    void ChangeVolumeOnParamRefesh()
    {
        if (myAudioSource != null)
        {
            if (VentilatorLogic.Instance.SingletonsModeManager.IsParamActive("Loudness_Control", false))
            {
                float newLoudnessLevel = VentilatorLogic.Instance.parameterLogic.getControlledParameter(false, "Loudness_Control").GetCurrentValueFloat();
                // The parameter is scaled down by ten, so a value of 7 gives a volume of 0.7.
                myAudioSource.volume = newLoudnessLevel / 10f;
                return;
            }
        }
    }

    // Use this for initialization
    void Start()
    {
        if (myAudioSource == null)
        {
            // Without an AudioSource here or assigned earlier, Update does nothing at all.
            myAudioSource = gameObject.GetComponent<AudioSource>();
        }
        //Setting up events.
        VentilatorLogic.Instance.monitorLogic.registerDeviceEventsCallback(DeviceEventsCallback);
        EventSystemExtension.ParamRefresh.AddListener(ChangeVolumeOnParamRefesh);

        // Applied once at start so the volume is correct before the first parameter refresh
        // arrives.
        ChangeVolumeOnParamRefesh();
    }

    private void OnDestroy()
    {
        if (VentilatorLogic.Instance != null)
        {
            VentilatorLogic.Instance.monitorLogic.removeDeviceEventsCallback(DeviceEventsCallback);
        }
        EventSystemExtension.ParamRefresh.RemoveListener(ChangeVolumeOnParamRefesh);
    }

    /// <summary>
    /// Invoked by the monitor logic. Events without ACTIVE_ALARM only hide the button and keep
    /// currentAlarm, so Update shows the button again on its next unsilenced frame if that alarm's
    /// id is not NONE.
    /// </summary>
    private void DeviceEventsCallback(IDeviceEvents sender, DeviceEventEvents events)
    {
        if (events.contains(DeviceEventEvents.ACTIVE_ALARM))
        {
            DeviceAlarm newAlarm = sender.getCurrentAlarm();

            if (newAlarm != null)
            {
                currentAlarm = newAlarm;
                currentAlarmTimeStamp = newAlarm.formatTimestamp();
            }
            else
            {
                // Clearing currentAlarm stops Update from playing or showing anything until a new
                // alarm arrives.
                currentAlarm = null;
                currentAlarmTimeStamp = string.Empty;
                if (go_alarmButton.activeInHierarchy) { go_alarmButton.SetActive(false); }

            }
        }
        else
        {
            if (go_alarmButton.activeInHierarchy) { go_alarmButton.SetActive(false); }
        }
    }

    // Update is called once per frame
    void Update()
    {
        if (myAudioSource != null)
        {
            // While silenced, PlayCurrentAlarm is not called, so the repeat count and timer resume
            // where they stopped once silence ends.
            if (!silenceAlarms)
            {
                if (currentAlarm != null && AlarmSoundsByPriority != null && AST_ByPrio != null)
                {

                    if (previousAlarm != null)
                    {
                        // A new alarm restarts the repeat count when the id or the timestamp
                        // differs from the last one started and neither id is NONE, so the same
                        // alarm arriving again with a fresh timestamp starts over.
                        if ((currentAlarm.AlarmId != previousAlarm.AlarmId || currentAlarmTimeStamp != previousTimeStamp) && currentAlarm.AlarmId != DeviceAlarmData.AlarmID.NONE && previousAlarm.AlarmId != DeviceAlarmData.AlarmID.NONE)
                        {
                            StartNewAlarm();
                        }
                    }
                    else
                    {
                        // The very first alarm has nothing to compare with and always starts a
                        // fresh schedule.
                        StartNewAlarm();
                    }

                    // Priority is used straight as an index, so both arrays must hold one entry
                    // for every priority value or this throws.
                    PlayCurrentAlarm(AlarmSoundsByPriority[currentAlarm.Priority], AST_ByPrio[currentAlarm.Priority]);

                    if (!go_alarmButton.activeInHierarchy)
                    {
                        //Only display the alarm button when an actual alarm is triggered.
                        if (!currentAlarm.AlarmId.Equals(DeviceAlarmData.AlarmID.NONE))
                        { go_alarmButton.SetActive(true); }
                    }
                }

            }
            else
            {
                //Silencing alarms until alarmWaitSilencedTime
                float seconds = alarmWaitSilencedTime - Time.time;
                // Keeps "2:00" visible for the first half second, since 119.9 seconds would
                // already read "1:59".
                if (seconds < 119.5f)
                {
                    if (silenceCountDownText != null)
                    {
                        float secs = Mathf.Floor(seconds % 60);
                        float mins = Mathf.Floor(seconds / 60);
                        // Example: 75.3 seconds left gives mins 1 and secs 15, shown as "1:15".
                        silenceCountDownText.text = mins.ToString("0") + ":" + secs.ToString("00");
                    }
                }

                // Silence ends on its own here, and sound resumes on the following frame.
                if (Time.time >= alarmWaitSilencedTime)
                {
                    silenceAlarms = false;
                    if (silenceCountDownText != null)
                    {
                        if (silenceCountDownText.IsActive())
                        {
                            silenceCountDownText.gameObject.SetActive(false);
                        }
                    }
                }
            }
        }
    }

    /// <summary>
    /// Prepares the AudioSource for a new alarm by stopping the previous sound
    /// and renewing time and repeat count.
    /// </summary>
    void StartNewAlarm()
    {
        if (myAudioSource != null && myAudioSource.isPlaying)
        {
            myAudioSource.Stop();
        }
        // Recording the alarm here means Update's comparison does not restart it again on the next
        // frame.
        previousAlarm = currentAlarm;
        previousTimeStamp = currentAlarmTimeStamp;
        timesAlarmPlayed = 0;
        currentAlarmTimeCount = 0;
    }

    /// <summary>
    /// Triggers the Audio and sets up the delay between repeats.
    /// Called in every frame, but only creates new triggers every x secs.
    /// </summary>
    /// <param name="a">Prio0-3 AudioClip corresponding to Device Alarm Priority</param>
    /// <param name="at">Prio0-3 Timing Object saying how often the sound should be repeated</param>
    void PlayCurrentAlarm(AudioClip a, AlarmSoundTiming at)
    {
        // A null clip for this priority plays nothing and does not advance the repeat timer.
        if (a != null)
        {
            currentAlarmTimeCount += Time.deltaTime;

            // A new play needs both a 2-second gap since the last one and an idle AudioSource, so
            // a clip longer than its rate stretches the spacing.
            if (Time.time > justPlayedTime + 2f)
            {
                if (!myAudioSource.isPlaying)
                {
                    // This id never sounds, although the timer keeps running.
                    if(currentAlarm.AlarmId.Equals(DeviceAlarmData.AlarmID.APNEAENDED))
                    {
                        return;
                    }
                    // The first play ignores the timer and does not reset it, because
                    // StartNewAlarm has just zeroed it.
                    if (timesAlarmPlayed == 0 && at.firstRate > -0.5f)
                    {
                        //First time to play
                        myAudioSource.PlayOneShot(a);
                        justPlayedTime = Time.time;
                        timesAlarmPlayed++;
                    }
                    else if (timesAlarmPlayed < at.firstRatePlayNumber && currentAlarmTimeCount >= at.firstRate)
                    {
                        myAudioSource.PlayOneShot(a);
                        currentAlarmTimeCount = 0;
                        timesAlarmPlayed++;
                        justPlayedTime = Time.time;
                    }
                    else if (at.secondRate > 0f && currentAlarmTimeCount >= at.secondRate)
                    {
                        myAudioSource.PlayOneShot(a);
                        currentAlarmTimeCount = 0;
                        timesAlarmPlayed++;
                        justPlayedTime = Time.time;
                    }
                }
            }
        }
    }
}
