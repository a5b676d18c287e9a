/*
 * Holds the time, type and value texts that CreateTextOfEvent fills for one non-alarm row.
 */
using UnityEngine;
using UnityEngine.UI;

public class DeviceEventTextLogItem : MonoBehaviour {
    public Text Time_Stamp;
    public Text Type;
    public Text Value;

}
