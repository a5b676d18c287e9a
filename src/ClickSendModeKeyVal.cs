/*
 * Forwards a UI click to a ModeManager, asking it to add the assigned mode key value and passing
 * along an optional button label.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class ClickSendModeKeyVal : MonoBehaviour, IPointerClickHandler
{

    public ModeKeyValue mkvToSend;
    public ModeManager modeManagerToSendTo;
    public Text buttonText;

    public void OnPointerClick (PointerEventData eventData)
    {
        // The click is ignored unless the value, the manager, and the value's button and mode
        // objects are all assigned.
        if (mkvToSend != null && modeManagerToSendTo != null && mkvToSend.bButton != null && mkvToSend.gMode != null)
        {
            if (buttonText != null)
            {
                modeManagerToSendTo.AddModeKeyValue(mkvToSend, buttonText);
            }
            else
            {
                modeManagerToSendTo.AddModeKeyValue(mkvToSend, null);
            }
        }
    }
}
