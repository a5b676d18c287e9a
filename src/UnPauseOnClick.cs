using UnityEngine;
using UnityEngine.EventSystems;

//Script to attach to add some functionality to a gameobject - click to unpause

public class UnPauseOnClick : MonoBehaviour, IPointerClickHandler {
    //Normal Unpausing
    public float nTimeScale = 1.0f;

    /// <summary>
    /// Any click sets the time scale to nTimeScale, which is 1 by default.
    /// </summary>
    public void OnPointerClick(PointerEventData eventData) {
            EventSystemExtension.TriggerChangeTimeScale(nTimeScale);
    }
}
