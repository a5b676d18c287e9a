/*
 * Tints a UI graphic by the highest priority among active device alarms whose IDs it subscribes
 * to. It registers a callback with the monitor logic in Start and removes it in OnDestroy. It
 * recolours only when an event reports active-alarm changes.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class ColorChangeOnAlarm : MonoBehaviour {

    public DeviceAlarmData.AlarmID [] mySubscribedAlarms;
    public MaskableGraphic myMG;
    public Color [] prioritizedColors;


	void Awake () {
        if (myMG == null)
        {
            // Resolved in Awake so the graphic is known before Start registers the callback.
            myMG = gameObject.GetComponent<MaskableGraphic>();
        }
	}
	
    void Start()
    {
        VentilatorLogic.Instance.monitorLogic.registerDeviceEventsCallback(DeviceEventsCallback);
    }

    void OnDestroy()
    {
        // The singleton is checked for null so teardown does not dereference a missing instance.
        if (VentilatorLogic.Instance != null)
        {
            VentilatorLogic.Instance.monitorLogic.removeDeviceEventsCallback(DeviceEventsCallback);
        }
    }

    void DeviceEventsCallback(IDeviceEvents sender, DeviceEventEvents events)
    {
        if (events.contains(DeviceEventEvents.ACTIVE_ALARM) == true)
        {
			// Zero is the fallback, so prioritizedColors[0] is shown when no subscribed alarm is
			// active.
			int maxPrio = 0;

            IList<DeviceAlarm> allDeviceAlarms = sender.getActiveAlarmBuffer();

            if (allDeviceAlarms.Count > 0 && mySubscribedAlarms != null)
            {
                foreach (DeviceAlarm deviceAlarm in allDeviceAlarms)
                {
                    foreach (DeviceAlarmData.AlarmID id in mySubscribedAlarms)
                    {
                        if (id == deviceAlarm.AlarmData.ID)
                        {
                            // Example: subscribed alarms active with priorities 1 and 3 give
                            // maxPrio 3 and colour index 3; priorities are used directly as array
                            // indices.
                            if (deviceAlarm.Priority > maxPrio)
                            {
                                maxPrio = deviceAlarm.Priority;
                            }
                        }
                    }
                }
            }

            // The colour is written only when it differs from the current one.
            if (myMG != null && prioritizedColors != null && myMG.color != prioritizedColors[maxPrio])
            {
                myMG.color = prioritizedColors[maxPrio];
            }
        }
    }




	
}
