/*
 * Keeps a confirm button non-interactable while its HotButtonControl reports a slider finalizing,
 * polling that state each frame and writing interactable only when it changes.
 */
using UnityEngine;
using UnityEngine.UI;

public class ConfirmHotBControl : MonoBehaviour {

    public HotButtonControl myHBC;
    Button myButton;

    void Start ()
    {
        if (myHBC == null)
        {
            // Without an assigned control, it is looked up on the parent object.
            myHBC = transform.parent.gameObject.GetComponent<HotButtonControl>();
        }
        if (myButton == null)
        {
            myButton = gameObject.GetComponent<Button>();
        }
    }

	void Update ()
    {
        if (myHBC != null && myButton != null)
        {
            if (myHBC.SliderFinalizing() && myButton.interactable)
            {
                myButton.interactable = false;
            }
            else if (!myHBC.SliderFinalizing() && !myButton.interactable)
            {
                myButton.interactable = true;
            }
        }

    }
}
