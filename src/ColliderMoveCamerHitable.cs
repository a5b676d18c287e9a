/*
 * Lets a collider-bearing object, when clicked, send its MoveButtonObserver's position string to
 * the scene camera controller. Activate switches between this collider-based clicking and the
 * canvas's UI raycasting, so enabling one disables the other.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;


[RequireComponent(typeof(Collider))]
[RequireComponent(typeof(MoveButtonObserver))]
public class ColliderMoveCamerHitable : MonoBehaviour, IPointerClickHandler, IActivatable {

    public CameraController sceneCamController;
    MoveButtonObserver myMBObserver;
	Collider myCollider;
    public Canvas myCanv;
    /// <summary>
    /// Starts true, so clicks work before Activate is ever called.
    /// </summary>
    bool currentlyActive = true;

    void Start()
    {
        if (sceneCamController == null)
        {
            // Falls back to the first CameraController found in the scene when none is assigned in
            // the inspector.
            sceneCamController = FindObjectOfType<CameraController>();
        }

        myMBObserver = gameObject.GetComponent<MoveButtonObserver>();
        myCollider = gameObject.GetComponent<Collider>();
    }


	#region IPointerClickHandler implementation

	public void OnPointerClick (PointerEventData eventData)
	{
        if (currentlyActive)
        {
		    sceneCamController.SetTargetString(myMBObserver.checkPositionString);
        }
	}

    public void Activate(bool active)
    {
        // The canvas raycaster is set to the opposite of the flag, so UI hits on myCanv stop while
        // this collider accepts clicks.
        GraphicRaycaster DeacitvateGrafRayCast = myCanv.GetComponent<GraphicRaycaster>();
        if (DeacitvateGrafRayCast != null)
        {
            DeacitvateGrafRayCast.enabled = !active;
        }
        currentlyActive = active;
		if (myCollider != null)
		{
			myCollider.enabled = active;
		}
    }

	#endregion
}
