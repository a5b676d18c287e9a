using UnityEngine;
using System;
using VentBackend;

/// <summary>
/// Predefined DeviceEvent class for use as an alarm event.
/// Adds three data members to DeviceMessage defining alarm class,
/// priority and Detection event Parameter. Although SourceDevice 
/// data element is maintanained in order to use filters correctly,
/// in fact only VentilationDevice will the SourceDevice for this class.
/// </summary>
[System.Serializable]
public class DeviceAlarm : DeviceEvent
{
    public DeviceAlarmData AlarmData;

    public DeviceAlarm(DeviceAlarmData.AlarmID id, Parameter param)
        : base(DeviceEventClass.ALARM, DeviceEventID.ALARM + (int)id, param)
    {
        // The alarm ID indexes DeviceAlarmData.Items directly, so it must lie within that table.
        AlarmData = DeviceAlarmData.Items[(int)id];

        // The priority comes from the alarm table, not from the caller.
        Priority = AlarmData.Priority;

    }
    public DeviceAlarmData.AlarmID AlarmId
    {
        get
        {

            // This returns NONE when no alarm data is set. The label and help methods below have
            // no such guard.
            return AlarmData != null ? AlarmData.ID : DeviceAlarmData.AlarmID.NONE;
        }
    }

    public override string formatLabel()
    {
        return AlarmData.ids_Label;
    }

    public override string formatHelp()
    {
        return AlarmData.ids_Help;
    }

}
