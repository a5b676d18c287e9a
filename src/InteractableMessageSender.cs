/*
 * Watches the Button's interactable state and, on each change, calls SendMessage with the
 * configured method name and the new state. lastCaughtChange starts true, so a button that starts
 * non-interactable sends false on the first Update.
 */
using UnityEngine;
using UnityEngine.UI;
using Valve.Newtonsoft.Json;
using Valve.Newtonsoft.Json.Linq;
using TMPro;

public class InteractableMessageSender : MonoBehaviour {

    private Button myButton;

    public string MessageWithInteracableParam;

    private bool lastCaughtChange = true;

    void Start()
    {
        myButton = this.gameObject.GetComponent<Button>();
    }

    void Update()
    {
        if (myButton != null)
        {
            if (lastCaughtChange != myButton.interactable)
            {
                lastCaughtChange = myButton.interactable;
                this.gameObject.SendMessage(MessageWithInteracableParam, myButton.interactable);
            }
        }
    }

}
