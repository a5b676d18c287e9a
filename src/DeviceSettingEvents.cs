/// <summary>
/// Records a change to a controlled setting as old value, new value and unit, all read from the
/// parameter when the event is built. CreateModeControChange picks the subclass by the parameter's
/// id range. Ids from Limit_MaxPAW upward become limit events, ids from Mode_Pause up to that bound
/// become mode-control events, and lower ids become startup events. Each subclass sets its event
/// class and adds the parameter id to its own DeviceEventID base.
/// </summary>
public abstract class DeviceSettingEvent : DeviceEvent {
    public string SetValOld;
    public string SetValNew;
    public string SetValUnit;

    protected DeviceSettingEvent(DeviceEventClass eventClass, int id, ControlledParameter param) : base(eventClass, id, param) {
        SetValNew = param.GetCurrentValueString();
        SetValUnit = param.Unit;
        // The new value and unit are read before FinalizeEventLog is called, and its result is
        // kept as the old value.
        SetValOld = param.FinalizeEventLog();
    }

    public static DeviceEvent CreateModeControChange(ControlledParameter param) {
        int id = param.ID;
        VentBackend.ModeControlID controlId = (VentBackend.ModeControlID)id;

        // The higher bound is tested first, so a limit id never falls through to the mode-control
        // branch.
        if(controlId >= VentBackend.ModeControlID.Limit_MaxPAW) {
            return new DeviceLimitSettingEvent(param);
        }

        if(controlId >= VentBackend.ModeControlID.Mode_Pause) {
            return new ModeControlEvent(param);
        }
        return new StartupSettingEvent(param);
    }

    public override string ToString() {
        // Same text as formatLabel, with the timestamp in front.
        return formatTimestamp() + " " + Param.Name + " " + SetValOld + " -> " + SetValNew + " " + SetValUnit;
    }

    public override string formatLabel() {
        return Param.Name + " " + SetValOld + " -> " + SetValNew + " " + SetValUnit;
    }
};

public class DeviceLimitSettingEvent : DeviceSettingEvent {
    public DeviceLimitSettingEvent(ControlledParameter param) :
        base(DeviceEventClass.SETTING_LIMIT, DeviceEventID.SETTING_LIMIT + param.ID, param) {

    }
};

public class StartupSettingEvent : DeviceSettingEvent {
    public StartupSettingEvent(ControlledParameter param) :
        base(DeviceEventClass.SETTING_MODE, DeviceEventID.SETTING_STARTUP + param.ID, param) {

    }
};

public class ModeControlEvent : DeviceSettingEvent {

    public ModeControlEvent(ControlledParameter param) :
        base(DeviceEventClass.SETTING_CONTROLS, DeviceEventID.SETTING_MODECONTROL + param.ID, param) {

    }
}
