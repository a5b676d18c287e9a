using UnityEngine;
using UnityEngine.UI;

public static class UIEvents {

    public delegate void ButtonEvent(Button b);
   
    /// <summary>
    /// The window's Button is passed in, so handlers can tell which dialog was cancelled.
    /// </summary>
    public static event ButtonEvent ClosedByCancel; // triggered if window is closed (general, confirm, warning) by cancel

    public static void TriggerClosedByCancel(Button b) {
        if (ClosedByCancel != null) { ClosedByCancel(b); }
    }
}
