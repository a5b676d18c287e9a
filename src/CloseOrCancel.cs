/*
 * Closes a panel from a UI action. It first reports the close to UIEvents and toggles a linked
 * button's active state, then hides the parent and optionally re-shows another object;
 * CancelVirtualMode separately cancels the virtual ventilation mode.
 */
using UnityEngine;
using UnityEngine.UI;


public class CloseOrCancel : MonoBehaviour {

    public GameObject gParentToClose;
    public GameObject gObjectToRestore;
    public GameObject gBlockRestoreIfActive;
    public ActiveStateSpriteSwap aButtonToRestore;

    public void Close()
    {
        if (aButtonToRestore != null)
        {
            UIEvents.TriggerClosedByCancel(aButtonToRestore.myButton);
            aButtonToRestore.ActiveStateToggle();
        }

        if (gParentToClose != null)
        {
            gParentToClose.SetActive(false);
        }

        if (gObjectToRestore != null)
        {
            if (gBlockRestoreIfActive != null)
            {
                // The restored object comes back only while the blocking object is inactive, so an
                // open blocker keeps it hidden.
                gObjectToRestore.SetActive(!gBlockRestoreIfActive.activeSelf);
            }
            else
            {
                gObjectToRestore.SetActive(true);
            }
        }
    }

    public void CancelVirtualMode()
    {
        VentilatorLogic.Instance.parameterLogic.CancelVirtualVentilationMode();
    }
}
