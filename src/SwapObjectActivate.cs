/*
 * Chooses which of two objects ActivateGO acts on. Switching to one object deactivates the other
 * but leaves the chosen one's state alone until ActivateGO is called. Start falls back to the
 * default object when no target is set.
 */
using UnityEngine;

public class SwapObjectActivate : MonoBehaviour
{
    public GameObject dGameObject;
    public GameObject SwappedGameObject;
    public GameObject toActivateGameObject;

    // Use this for initialization
    void Start()
    {
        if (toActivateGameObject == null)
        {
            toActivateGameObject = dGameObject;
        }
    }

    public void ChangeToDefault()
    {
        toActivateGameObject = dGameObject;

        if (SwappedGameObject != null)
        {
            SwappedGameObject.SetActive(false);
        }
    }

    public void ChangeToSwapped()
    {
        toActivateGameObject = SwappedGameObject;

        if (dGameObject != null)
        {
            dGameObject.SetActive(false);
        }
    }

    public void ActivateGO(bool activate)
    {
        toActivateGameObject.SetActive(activate);
    }
}
