/*
 * Forwards pointer down and pointer up on this object to the matching UnityEvent arrays, invoking
 * every event in array order.
 */
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;

public class SliderExtension : MonoBehaviour, IPointerUpHandler, IPointerDownHandler {
	
	[SerializeField]
	UnityEvent[] onUp;
	[SerializeField]
	UnityEvent[] onDown;
	
	public void OnPointerUp(PointerEventData eventData) {
        // Use onUp
        foreach (UnityEvent up in onUp) { up.Invoke(); }
	}
	
	public void OnPointerDown(PointerEventData eventData) {
        // Use onDown
        foreach (UnityEvent down in onDown) { down.Invoke(); }
    }

}
