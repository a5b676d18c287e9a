/*
 * Fills an uncolored alarm log row and opens the shared popup with its message and details on
 * click.
 */
using UnityEngine;
using UnityEngine.UI;

public class DeviceAlarmLogItem_C3 : MonoBehaviour
{
    [SerializeField] private Text txt_timeStamp;
    [SerializeField] private Text txt_msg;
    [SerializeField] private Button btn_bufferEntryBtn;
    private AlarmPopUp ref_APU;
    private string str_APUTitle = string.Empty;
    private string str_APUContent = string.Empty;

    /// <summary>
    /// stringArray needs at least three entries: index 0 timestamp, 1 message and popup title, 2
    /// popup body.
    /// </summary>
    public void Set(string[] stringArray, AlarmPopUp APU)
    {
        txt_timeStamp.text = stringArray[0];
        txt_msg.text = stringArray[1];
        str_APUTitle = stringArray[1];
        str_APUContent = stringArray[2];
        ref_APU = APU;
        // Removing old listeners first makes a reused row show only its latest entry.
        btn_bufferEntryBtn.onClick.RemoveAllListeners();
        btn_bufferEntryBtn.onClick.AddListener(delegate { DisplayAPU(); });
    }

    private void DisplayAPU()
    {
        ref_APU.popUpTitle.text = str_APUTitle;
        ref_APU.popUpText.text = str_APUContent;
        ref_APU.BlockObject.SetActive(true);
    }
}
