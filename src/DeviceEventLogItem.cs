/*
 * Fills one alarm row of the event log. Set takes the time, type and message strings in that order
 * and paints all three texts in one color over a background color.
 */
using UnityEngine;
using UnityEngine.UI;

public class DeviceEventLogItem : MonoBehaviour
{

    [SerializeField] private Text txt_timeStamp;
    [SerializeField] private Text txt_type;
    [SerializeField] private Text txt_msg;

    [SerializeField] private Image img_bufferEntryBG;

    /// <summary>
    /// stringArray needs at least three entries, or the indexing throws.
    /// </summary>
    public void Set( string[] stringArray,  Color colorBG, Color colorText ) {

        txt_timeStamp.text = stringArray[0];
        txt_type.text = stringArray[1];
        txt_msg.text = stringArray[2];

        txt_timeStamp.color = colorText;
        txt_type.color = colorText;
        txt_msg.color = colorText;
        img_bufferEntryBG.color = colorBG;
    }
}
