/*
 * Deactivates every GameObject in ToDisable whenever this component is disabled, including when
 * its own GameObject is deactivated.
 */
using UnityEngine;

public class OnDisableDeactivate : MonoBehaviour {

    public GameObject[] ToDisable;   

	private void Start()
	{

	}

	private void OnDisable()
    {
        DisableToDisableObjects();
    }

	void DisableToDisableObjects()
	{
        if (ToDisable != null)
        {
            foreach (GameObject go in ToDisable)
            {
                go.SetActive(false);
            }
        }
	}
}
