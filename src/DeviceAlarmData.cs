/// <summary>
/// Holds a static table of per-alarm settings. Each DeviceAlarmData row ties an AlarmID to a label
/// key, a help key, three priority levels and four flags for silencing and pending behaviour. The
/// three static priority numbers rank Low as 1, Medium as 2 and High as 3, and the log managers
/// compare alarm priorities against these numbers. Items is built from constructor calls in enum
/// order, so the row at index n describes the AlarmID whose value is n, for NONE through P_LIMITED.
/// </summary>
public class DeviceAlarmData
{
    /// <summary>
    /// Static initializers run in textual order, so these three must stay above Items. If they were
    /// moved below it, every row would read them as 0. A higher number means a higher priority,
    /// which is why a descending sort by Priority puts High first.
    /// </summary>
    public static int alarmPriorityLow = 1;
    public static int alarmPriorityMedium = 2;
    public static int alarmPriorityHigh = 3;

    /// <summary>
    /// NONE through P_LIMITED are numbered 0 to 21 implicitly, so _COUNT is 22, which equals the
    /// number of rows in Items. For the index-to-ID match to hold, a new alarm has to go before
    /// _COUNT and get a row at the matching position.
    /// </summary>
    public enum AlarmID { NONE = 0,

        MINVOL_HIGH,
        MINVOL_LOW,
        RATE_HIGH,
        RATE_LOW,
        VT_HIGH,
        VT_LOW,
        PETCO2_HIGH,
        PETCO2_LOW,
        PAW_HIGH,
        PAW_LOW,
        SPO2_HIGH,
        SPO2_LOW,
        PULSE_HIGH,
        PULSE_LOW,
        APNEA,
        APNEAVENT,
        APNEAENDED,
        SPO2_LOW_HIGHPRIO,
        ASV_TARGET,
        INVERSE_RATIO,
        P_LIMITED,

        /// <summary>
        /// _COUNT is not an alarm. The members after it take explicit values from ToolsEvent, so
        /// they do not continue the 23, 24 sequence, and their numbers depend only on those
        /// constants.
        /// </summary>
        _COUNT,

        /// <summary>
        /// Tool event ids, never used for a DeviceAlarm: the ToolsEvent ids, so the tool events
        /// get their labels.
        /// </summary>
        PVTOOL_PRESSED = ToolsEvent.ID_PVTOOL_START,
        PVTOOL_EXPIRED = ToolsEvent.ID_PVTOOL_END,
        PVTOOL_CANCELLED = ToolsEvent.ID_PVTOOL_CANCELLED,
        INSPHOLD_PRESSED = ToolsEvent.ID_INSPHOLD_START,
        INSPHOLD_EXPIRED = ToolsEvent.ID_INSPHOLD_END,
        EXPHOLD_PRESSED = ToolsEvent.ID_EXPHOLD_START,
        EXPHOLD_EXPIRED = ToolsEvent.ID_EXPHOLD_END
    }

    /// <summary>
    /// For every row in Items, this equals the row's position in the array.
    /// </summary>
    public AlarmID ID;

    /// <summary>
    /// These hold keys rather than display text, and a pair can be shared. SPO2_LOW and
    /// SPO2_LOW_HIGHPRIO use identical keys and differ only in priority.
    /// </summary>
    public string ids_Label;
    public string ids_Help;

    /// <summary>
    /// Priority, PriorityOnSilence and SilenceTimeoutPriority are independent values on the 1 to 3
    /// scale. In Items they differ only for PAW_HIGH (3, 1, 3) and P_LIMITED (2, 1, 2), where the
    /// on-silence value is lower. NONE alone uses 0 for all three.
    /// </summary>
    public int Priority;
    public int PriorityOnSilence;
    public int SilenceTimeoutPriority;
    /// <summary>
    /// Among the rows in Items, only APNEA sets SilenceReset to true.
    /// </summary>
    public bool SilenceReset;
    /// <summary>
    /// Every row in Items leaves this flag and the next two false.
    /// </summary>
    public bool PendingOnSilence;               //this alarm should be pending until user silence it
    public bool PreventAlarmSilence;            //this alarm has higher/alwayshigh pendingOnSilence
    public bool PendingOnGuiConfirmation;       //this alarm should be pending until user confirm by GUI

    /// <summary>
    /// Copies each argument into its field with no checks or defaults. Rows pass them by position:
    /// priority, on-silence priority, silence-timeout priority, then SilenceReset,
    /// PendingOnSilence, PreventAlarmSilence and PendingOnGuiConfirmation. A swapped column changes
    /// the meaning of a row without any error.
    /// </summary>
    public DeviceAlarmData( AlarmID alarmId, 
                            string langId, 
                            string langHelpId, 
                            int alarmPriority, 
                            int alarmPriorityOnSilence, 
                            int alarmSilenceTimeoutPriority, 
                            bool alarmSilenceReset, 
                            bool alarmPendingOnSilence,
                            bool alarmPreventAlarmSilence,
                            bool alarmPendingOnGuiConfirmation
        )
    {
        ID = alarmId;
        ids_Label = langId;
        ids_Help = langHelpId;
        Priority = alarmPriority;
        PriorityOnSilence = alarmPriorityOnSilence;
        SilenceTimeoutPriority = alarmSilenceTimeoutPriority;
        SilenceReset = alarmSilenceReset;
        PendingOnSilence = alarmPendingOnSilence;
        PreventAlarmSilence = alarmPreventAlarmSilence;
        PendingOnGuiConfirmation = alarmPendingOnGuiConfirmation;
    }

    /// <summary>
    /// Rows follow enum order, starting with NONE at index 0. There is no row for _COUNT or for the
    /// tool IDs. The NONE row's priority of 0 matches none of the three named levels.
    /// </summary>
    public static DeviceAlarmData[] Items = {

        new DeviceAlarmData(AlarmID.NONE,           "", "",                    
            0,  0,      0,      false,      false,      false,      false),

        new DeviceAlarmData(AlarmID.MINVOL_HIGH,    "LM_LanguageID_Alarm_highminutevolume", "LM_LanguageID_Label_HelpAlarm_highminutevolume",                    
            alarmPriorityHigh,  alarmPriorityHigh,      alarmPriorityHigh,      false,      false,      false,      false),

        new DeviceAlarmData(AlarmID.MINVOL_LOW,     "LM_LanguageID_Alarm_lowminutevolume", "LM_LanguageID_Label_HelpAlarm_lowminutevolume",                    
            alarmPriorityHigh,  alarmPriorityHigh,      alarmPriorityHigh,      false,      false,      false,      false),

        new DeviceAlarmData(AlarmID.RATE_HIGH,      "LM_LanguageID_Alarm_highfrequency", "LM_LanguageID_Label_HelpAlarm_highfrequency",                    
            alarmPriorityMedium, alarmPriorityMedium,      alarmPriorityMedium,      false,      false,      false,      false),

        new DeviceAlarmData(AlarmID.RATE_LOW,       "LM_LanguageID_Alarm_lowfrequency", "LM_LanguageID_Label_HelpAlarm_lowfrequency",                    
            alarmPriorityMedium, alarmPriorityMedium,      alarmPriorityMedium,      false,      false,      false,      false),

        new DeviceAlarmData(AlarmID.VT_HIGH,        "LM_LanguageID_Alarm_VThigh", "LM_LanguageID_Label_HelpAlarm_VThigh",                    
            alarmPriorityMedium,  alarmPriorityMedium,      alarmPriorityMedium,      false,      false,      false,      false),
 
        new DeviceAlarmData(AlarmID.VT_LOW,         "LM_LanguageID_Alarm_VTlow", "LM_LanguageID_Label_HelpAlarm_VTlow",                    
            alarmPriorityMedium,  alarmPriorityMedium,      alarmPriorityMedium,      false,      false,      false,      false),
 
        new DeviceAlarmData(AlarmID.PETCO2_HIGH,    "LM_LanguageID_Alarm_PetCO2high", "LM_LanguageID_Label_HelpAlarm_PetCO2high",
            alarmPriorityMedium, alarmPriorityMedium,      alarmPriorityMedium,      false,      false,      false,      false),
 
        new DeviceAlarmData(AlarmID.PETCO2_LOW,     "LM_LanguageID_Alarm_PetCO2low", "LM_LanguageID_Label_HelpAlarm_PetCO2low",
            alarmPriorityMedium, alarmPriorityMedium,      alarmPriorityMedium,      false,      false,      false,      false),

        new DeviceAlarmData(AlarmID.PAW_HIGH,       "LM_LanguageID_Alarm_highpressure", "LM_LanguageID_Label_HelpAlarm_highpressure",                    
            alarmPriorityHigh,  alarmPriorityLow,       alarmPriorityHigh,      false,      false,      false,      false),

        new DeviceAlarmData(AlarmID.PAW_LOW,        "LM_LanguageID_Alarm_lowpressure", "LM_LanguageID_Label_HelpAlarm_lowpressure",                    
            alarmPriorityHigh,  alarmPriorityHigh,      alarmPriorityHigh,      false,      false,      false,      false),

        new DeviceAlarmData(AlarmID.SPO2_HIGH,      "LM_LanguageID_Alarm_HighSpO2", "LM_LanguageID_Label_HelpAlarm_HighSpO2",
            alarmPriorityLow, alarmPriorityLow,      alarmPriorityLow,      false,      false,      false,      false),

        new DeviceAlarmData(AlarmID.SPO2_LOW,       "LM_LanguageID_Alarm_LowSpO2", "LM_LanguageID_Label_HelpAlarm_LowSpO2",
            alarmPriorityMedium, alarmPriorityMedium,      alarmPriorityMedium,      false,      false,      false,      false),

        new DeviceAlarmData(AlarmID.PULSE_HIGH,     "LM_LanguageID_Alarm_HighPulse", "LM_LanguageID_Label_HelpAlarm_HighPulse",
            alarmPriorityMedium, alarmPriorityMedium,      alarmPriorityMedium,      false,      false,      false,      false),

        new DeviceAlarmData(AlarmID.PULSE_LOW,      "LM_LanguageID_Alarm_LowPulse", "LM_LanguageID_Label_HelpAlarm_LowPulse",
            alarmPriorityMedium, alarmPriorityMedium,      alarmPriorityMedium,      false,      false,      false,      false),

        new DeviceAlarmData(AlarmID.APNEA,          "LM_LanguageID_Alarm_apnea", "LM_LanguageID_Label_HelpAlarm_apnea",                    
            alarmPriorityHigh,  alarmPriorityHigh,      alarmPriorityHigh,      true,       false,      false,      false),
        
        new DeviceAlarmData(AlarmID.APNEAVENT,      "LM_LanguageID_Alarm_apneaventilation", "LM_LanguageID_Label_HelpAlarm_apneaventilation",                    
            alarmPriorityLow,  alarmPriorityLow,      alarmPriorityLow,      false,      false,      false,      false),

        new DeviceAlarmData(AlarmID.APNEAENDED,     "LM_LanguageID_Alarm_Apneaventilationended", "LM_LanguageID_Label_HelpAlarm_Apneaventilationended",
            alarmPriorityLow,  alarmPriorityLow,      alarmPriorityLow,      false,      false,      false,      false),

        new DeviceAlarmData(AlarmID.SPO2_LOW_HIGHPRIO,  "LM_LanguageID_Alarm_LowSpO2", "LM_LanguageID_Label_HelpAlarm_LowSpO2",
            alarmPriorityHigh, alarmPriorityHigh, alarmPriorityHigh, false, false, false, false),

        new DeviceAlarmData(AlarmID.ASV_TARGET,     "LM_LanguageID_Alarm_ASVCannotmeettarget", "LM_LanguageID_Label_HelpAlarm_ASVCannotmeettarget",
            alarmPriorityLow, alarmPriorityLow, alarmPriorityLow, false, false, false, false),

        new DeviceAlarmData(AlarmID.INVERSE_RATIO,  "LM_LanguageID_Alarm_IRV", "LM_LanguageID_Label_HelpAlarm_IRV",
            alarmPriorityLow, alarmPriorityLow, alarmPriorityLow, false, false, false, false),

        new DeviceAlarmData(AlarmID.P_LIMITED,      "LM_LanguageID_Alarm_pressurelimitation", "LM_LanguageID_Label_HelpAlarm_pressurelimitation",
            alarmPriorityMedium, alarmPriorityLow, alarmPriorityMedium, false, false, false, false),
    };

};
