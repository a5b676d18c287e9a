/*
 * Switches the RectTransform's pivot y between TopPivotPosy and BottomPivotPos while keeping pivot
 * x, which shifts the rect relative to its anchored position. Calls made before Start has cached
 * the RectTransform do nothing.
 */
using UnityEngine;
using UnityEngine.UI;

public class RectPositionChanger : MonoBehaviour
{

    RectTransform myRectTransform;
    public float TopPivotPosy;
    public float BottomPivotPos = 1.9f;
    

    // Use this for initialization
    void Start()
    {
        myRectTransform = this.gameObject.GetComponent<RectTransform>();
    }

    public void SetPositionBottomOrTop(bool top)
    {
        if (top)
        {
            SetTopPosition();
        }
        else
        {
            SetBottomPosition();
        }
    }

    public void SetTopPosition()
    {
        if (myRectTransform != null)
        {
            myRectTransform.pivot = new Vector2(myRectTransform.pivot.x, TopPivotPosy);
        }
    }

    public void SetBottomPosition()
    {
        if (myRectTransform != null)
        {
            myRectTransform.pivot = new Vector2(myRectTransform.pivot.x, BottomPivotPos);
        }
    }
}
