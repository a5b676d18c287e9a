/*
 * Repeats a button's click while it is held down. Pointer down starts a 0.3 second delay; after
 * that, Update invokes onClick every frame until the pointer is released or leaves the button, or
 * the component is disabled.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

public class OnHoldButtonActivateOnClicks : MonoBehaviour, IPointerDownHandler, IPointerUpHandler, IPointerExitHandler
{
    float timeToWait;
    public Button myButton;

    bool currentlyPressed;
    float delayForHoldAction = 0.3f;
    // Use this for initialization
    void Start () {

        if(myButton == null)
        {
            myButton = gameObject.GetComponent<Button>();
        }
	}
	
	// Update is called once per frame
	void Update () {


        // This fires once per frame rather than at a fixed rate, and it stops once the button is
        // no longer interactable; a tap shorter than 0.3 seconds fires nothing from here.
        if (currentlyPressed && myButton != null && myButton.IsInteractable() && (Time.time > timeToWait) )
        {
            if(myButton.onClick != null)
            {
                myButton.onClick.Invoke();
            }

        }
	}

    public void OnPointerDown(PointerEventData eventData)
    {
        currentlyPressed = true;
        timeToWait = Time.time + delayForHoldAction;
    }

    public void OnPointerUp(PointerEventData eventData)
    {
        currentlyPressed = false;
    }

    public void OnPointerExit(PointerEventData eventData)
    {
        currentlyPressed = false;
    }

    void OnDisable()
    {
        currentlyPressed = false;
    }
}
