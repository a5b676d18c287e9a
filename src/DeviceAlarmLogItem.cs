/*
 * Fills one alarm log row from a string array and two colors, and opens the shared alarm popup
 * with that entry's title and text when its button is clicked.
 */
using UnityEngine;
using UnityEngine.UI;

public class DeviceAlarmLogItem : MonoBehaviour {

    [SerializeField] private Text txt_timeStamp;
    [SerializeField] private Text txt_msg;
    [SerializeField] private Button btn_bufferEntryBtn;
    [SerializeField] private Image img_bufferEntryBG;
    private AlarmPopUp ref_APU;
    private string str_APUTitle = string.Empty;
    private string str_APUContent = string.Empty;

    /// <summary>
    /// stringArray needs at least three entries: timestamp, message (also the popup title) and
    /// popup body.
    /// </summary>
    public void Set(string[] stringArray, AlarmPopUp APU, Color colorBG, Color colorText)
    {
        txt_timeStamp.text = stringArray[0];
        txt_msg.text = stringArray[1];
        str_APUTitle = stringArray[1];
        str_APUContent = stringArray[2];

        txt_timeStamp.color = colorText;
        txt_msg.color = colorText;
        img_bufferEntryBG.color = colorBG;
        ref_APU = APU;
        // Clearing listeners first keeps a reused row from opening the popup for an old entry.
        btn_bufferEntryBtn.onClick.RemoveAllListeners();
        btn_bufferEntryBtn.onClick.AddListener(delegate {DisplayAPU(); });
    }

    private void DisplayAPU()
    {
           ref_APU.popUpTitle.text = str_APUTitle;
           ref_APU.popUpText.text = str_APUContent;
           ref_APU.BlockObject.SetActive(true);
    }
}
