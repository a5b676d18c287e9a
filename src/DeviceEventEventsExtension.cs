using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
public static class DeviceEventEventsExtension
{
    
    /// <summary> check if me contains test </summary>
    public static bool contains(this DeviceEventEvents me, DeviceEventEvents test)
    {
        return (me & test) != 0;
    }
}
