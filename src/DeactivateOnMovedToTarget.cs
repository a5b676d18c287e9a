/*
 * Implements IActivatable by showing or hiding its own GameObject.
 */
using UnityEngine;

public class DeactivateOnMovedToTarget : MonoBehaviour, IActivatable
{

    public void Activate(bool active)
    {
        this.gameObject.SetActive(active);
    }
}
