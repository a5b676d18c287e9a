using System;
using System.Collections.Generic;

/// <summary>
/// The alarm and event lists of the monitor. The active alarm buffer is ordered by ascending
/// priority, so its last entry is the current alarm.
/// </summary>
public interface IDeviceEvents
{
	IList<DeviceAlarm> getActiveAlarmBuffer();
	IList<DeviceEvent> getAllEvents();
	IList<DeviceAlarm> getAlarmHistory();
	DeviceAlarm getCurrentAlarm();
	DeviceAlarm getRecentAlarm();
}

[Flags]
public enum DeviceEventEvents
{
	ACTIVE_ALARM = 1,
	ALARM_HISTORY = 2,
	EVENT_HISTORY = 4,
	_ANY = ACTIVE_ALARM | ALARM_HISTORY | EVENT_HISTORY
}

/// <summary>
/// The names are shown in the event log.
/// </summary>
public enum DeviceEventClass
{
	ALARM,
	SETTING_LIMIT,
	SETTING_MODE,
	SETTING_CONTROLS,
	SPECIAL
}
