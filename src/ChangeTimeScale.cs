/*
 * Sends this object's configured time scale through the shared time-scale event.
 */
using UnityEngine;

public class ChangeTimeScale : MonoBehaviour
{
    public float nTimeScale = 1f;

    public void ChangeToNewTimeScale()
    {
        EventSystemExtension.TriggerChangeTimeScale(nTimeScale);
    }
}
