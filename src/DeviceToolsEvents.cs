/// <summary>
/// Log events for the PV tool and for inspiratory and expiratory holds, all of class SPECIAL and
/// with no parameter. Each constructor casts an alarm-id value to int and keeps it as the event ID.
/// formatLabel switches on that ID, so each subclass gives text only for its own ids and returns an
/// empty string for any other. The ended event also shows its duration in seconds.
/// </summary>
public abstract class ToolsEvent : DeviceEvent {
    public const int ID_PVTOOL_START = 1501;
    public const int ID_PVTOOL_END = 1502;
    public const int ID_PVTOOL_CANCELLED = 1503;
    public const int ID_INSPHOLD_START = 1504;
    public const int ID_INSPHOLD_END = 1505;
    public const int ID_EXPHOLD_START = 1506;
    public const int ID_EXPHOLD_END = 1508;

    /// <summary>
    /// Class SPECIAL keeps these events out of the text rows DeviceEventLogManager builds, unless
    /// they are alarms.
    /// </summary>
    protected ToolsEvent(int id) : base(DeviceEventClass.SPECIAL, id, null) {

    }
};

public class ToolStartedEvent : ToolsEvent
{
    public ToolStartedEvent(DeviceAlarmData.AlarmID id) : base((int)id) {

    }

    public override string formatLabel() {
        string res = string.Empty;
        // Only start ids get text here, so an end or cancel id passed to this class yields an
        // empty label.
        switch(ID) {
            case (ID_PVTOOL_START):
                res = "PV tool started";
                break;
            case (ID_INSPHOLD_START):
                res = "Insp hold Started";
                break;
            case (ID_EXPHOLD_START):
                res = "Exp hold started";
                break;

        }
        return res;
    }
}

public class ToolEndedEvent : ToolsEvent
{
    float m_duration;
    public ToolEndedEvent(DeviceAlarmData.AlarmID id, float duration) : base((int)id)
    {
        m_duration = duration;
    }

    public override string formatLabel() {
        string res = string.Empty;
        switch (ID) {
            case (ID_PVTOOL_END):
                // One decimal place in the current culture, so a duration of 2.46 prints as "PV
                // tool 2.5 s".
                res = string.Format("PV tool {0:0.0} s", m_duration);
                break;
            case (ID_INSPHOLD_END):
                res = string.Format("Insp hold {0:0.0} s", m_duration);
                break;
            case (ID_EXPHOLD_END):
                res = string.Format("Exp hold {0:0.0} s", m_duration);
                break;
        }

        return res;
    }
}

public class ToolCancelledEvent : ToolsEvent
{
    public ToolCancelledEvent(DeviceAlarmData.AlarmID id) : base((int)id)
    {

    }
    public override string formatLabel() {
        string res = string.Empty;
        switch (ID) {
            // The PV tool is the only tool with a cancel label.
            case (ID_PVTOOL_CANCELLED):
                res = "PV tool cancelled";
                break;
        }

        return res;
    }
}
