/*
 * Switches an image's sprite to reflect the priority of the active device alarms it subscribes to.
 * It registers a device-event callback at start and removes it on destroy. On each event carrying
 * the active-alarm flag, it scans the active alarm buffer for subscribed IDs and picks the sprite
 * at the alarm's priority index, falling back to sprite 0 when none match.
 */
using System.Collections;
using System.Collections.Generic;

using UnityEngine;
using UnityEngine.UI;

public class SpriteSwapOnMyAlarmEvent : MonoBehaviour
{
    public DeviceAlarmData.AlarmID[] mySubscribedAlarms;
    public Image myImage;

    public Sprite[] prioritizedSprites;
    // Use this for initialization
    void Start()
    {
        VentilatorLogic.Instance.monitorLogic.registerDeviceEventsCallback(DeviceEventsCallback);
    }

    void OnDestroy()
    {
        VentilatorLogic.Instance.monitorLogic.removeDeviceEventsCallback(DeviceEventsCallback);
    }

    void DeviceEventsCallback(IDeviceEvents sender, DeviceEventEvents events)
    {
        // Events without the active-alarm flag leave the sprite unchanged.
        if (DeviceEventEventsExtension.contains(events, DeviceEventEvents.ACTIVE_ALARM))
        {
            bool alarmMatcher = false;
            IList<DeviceAlarm> alarms = sender.getActiveAlarmBuffer();
            if (alarms.Count > 0)
            {
                foreach (DeviceAlarm dA in alarms)
                {
                    if (mySubscribedAlarms != null)
                    {
                        foreach (DeviceAlarmData.AlarmID subscr in mySubscribedAlarms)
                        {
                            if (subscr == dA.AlarmData.ID)
                            {
                                alarmMatcher = true;
                                // Every match sets the sprite, so the last matching alarm in
                                // buffer order decides the final sprite.
                                SetSpriteByPriority(dA.Priority);
                            }
                        }
                    }
                }
            }

            // An empty buffer also lands here and restores sprite 0.
            if (!alarmMatcher)
            {
                if (myImage != null)
                {
                    if (prioritizedSprites != null)
                    {
                        if (myImage.sprite != prioritizedSprites[0])
                        {
                            myImage.sprite = prioritizedSprites[0];
                        }
                    }
                }
            }
        }
    }

    void SetSpriteByPriority(int priority)
    {
        if (prioritizedSprites != null)
        {
            if (myImage != null)
            {
                // Priorities past the array end leave the sprite as it is: with three sprites,
                // priority 2 shows the third, and priority 3 changes nothing.
                if (prioritizedSprites.Length - 1 >= priority)
                {
                    if (myImage.sprite != prioritizedSprites[priority])
                    {
                        myImage.sprite = prioritizedSprites[priority];
                    }
                }
            }
        }
    }
}
