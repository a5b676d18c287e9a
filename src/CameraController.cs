using System;
using UnityEngine;

public class CameraController : MonoBehaviour
{
    public string currentPosition = string.Empty;

    public float duration = 3.0f;
    public float referenceAspectRatio = 1.3333334f;
    public float referenceFOV = 60f;
    public string testString;
    public bool Moving;
    public CameraPosition[] CameraPositions;
    private CameraPosition StartingCameraPostion;

    private float increment = 0f;
    public float percentMoved = 0f;
    private float f_startYPos;
    [SerializeField]
    private float f_bobbingDuration;
    [SerializeField]
    private float f_bobbingMin;
    [SerializeField]
    private float f_bobbingMax;
    [SerializeField]
    private CanvasGroup cgr_buttonPanel;

    private float oldScreenHeight;
    private float oldScreenWidth;
    private float OldFOV;

    [SerializeField]
    private float dist = 100;

    /// <summary>
    /// Corrects the camera's field of view when the screen height or screen width, and therefore aspect ratio changes,
    /// preventing objects in the camera's frame being moved out of the frame by the change.
    /// </summary>
    /// <param name="frameHeight"> The height of the frame/quad housing the camera</param>
    /// <param name="frameWidth"> The width of the frame/quad housing the camera</param>
    /// <returns>The correct field of view as a float</returns>
    public float RecalculateFOV(float frameHeight, float frameWidth)
    {
        // Only the screen size is used in this calculation. The starting FOV read here does not
        // feed into the result.
        float startingFieldOfView = Camera.main.fieldOfView;

        // Recording the screen size here stops Update from treating the current size as a change
        // on the next frame.
        oldScreenHeight = Screen.height;
        oldScreenWidth = Screen.width;

        // This gives the vertical FOV that fits the frame height at distance dist. 114.59156 is 2
        // * 180/pi: it doubles the half-angle and converts radians to degrees. For example, a
        // height of 100 at dist 100 gives atan(0.5) * 114.59 = 53.13 degrees.
        float calcVerticalFromHeigth = Mathf.Atan((frameHeight)/(2*dist));
        calcVerticalFromHeigth *= 114.59156f;
        
        // This is the height/width ratio, for example 1080/1920 = 0.5625.
        float newCalcVerticalScale = ((float) Screen.height/(float) Screen.width);


        float calcVerticalFromWidth = Mathf.Atan((frameWidth)/(2*dist));     
        calcVerticalFromWidth *= 114.59156f;
        
        // The horizontal FOV is turned into the vertical FOV for this aspect ratio. A width of
        // 133.33 gives 67.38 degrees horizontal. Then tan(33.69 degrees) * 0.5625 = 0.375, and
        // atan of that, doubled, is 41.1 degrees vertical.
        float calcVertical = Mathf.Atan((Mathf.Tan((calcVerticalFromWidth/2)*0.0174532925f))*newCalcVerticalScale);

        calcVertical *= 114.59156f;

        float newFOV = calcVertical;

        // The larger angle is kept, so both the frame's width and its height fit on screen. In the
        // example, 53.13 beats 41.1.
        if (calcVerticalFromHeigth > calcVertical)
        {
            newFOV = calcVerticalFromHeigth;
        }


        // Unity's perspective FOV must stay strictly between 0 and 180 degrees.
        newFOV = Mathf.Clamp(newFOV,1f,179f);

        return newFOV;
    }

	// Use this for initialization
	void Start ()
	{
	    // f_startYPos and the bobbing fields are not read anywhere.
	    f_startYPos = transform.position.y;

        oldScreenHeight = Screen.height;
        oldScreenWidth = Screen.width;
        // OldFOV is the start value that ChangeZoom lerps from during the first move.
        OldFOV = Camera.main.fieldOfView;

        // If we don't have a starting point, and current position specified by the programmer wasn't specified in
        // an attribute, make one 
        if (StartingCameraPostion == null && currentPosition == string.Empty)
	    {
	        StartingCameraPostion = new CameraPosition();
            StartingCameraPostion.frameQuad = transform;
            currentPosition = "_startedHere";
	        StartingCameraPostion.positionName = "_startedHere";
	        Debug.Log("Starting camera position " + StartingCameraPostion.frameQuad);
	    }
        else if (StartingCameraPostion == null) // If our starting camera position is null but we have a currentPosition attribute specified
	    {
	        // If several entries share a name, the last match wins.
	        foreach (CameraPosition cp in CameraPositions)
	        {
                // Set current
	            if (cp.positionName == currentPosition)
	            {
	                StartingCameraPostion = cp;
	            }

	        }

	        // A name that matches no entry still gets a position at the camera's transform,
	        // keeping that name.
	        if (StartingCameraPostion == null) // If after all this algorithm we still have no starting camera position then we never matched.
	        {
	            StartingCameraPostion = new CameraPosition();
                StartingCameraPostion.frameQuad = transform;
                if (currentPosition == string.Empty)
                {
                    currentPosition = "_startedHere";
                    StartingCameraPostion.positionName = "_startedHere";
                }
                else
                {
                    StartingCameraPostion.positionName = currentPosition;
                }

                
	        }
	    }
	}

    /// <summary>
    /// Sets the test string, which tells the camera controller what position to switch to.
    /// </summary>
    /// <param name="targetName">The camera position to switch to.</param>
    public void SetTargetString(string targetName)
    {
        // New targets are ignored while a move is running, so the lerp origin and percentMoved
        // stay consistent.
        if (Moving == false)
        {
            testString = targetName;
            // The explicit bool cast uses Unity's object test, which is false for a destroyed
            // CanvasGroup as well as for null.
            if ((bool) cgr_buttonPanel)
            {
                Utils.FadeTargetCanvasGroup_SmootherStep(cgr_buttonPanel, 0.5f, 0f, false, false, false);
            }
        }
    }

    /// <summary>
    /// Update is called once per frame
    /// </summary>
    void Update ()
	{
	    if (Moving == false)
	    {
	        if (currentPosition.Equals("Room"))
	        {
	        }
	    }
	    

	    // If we are changing height of the screen, or width of the screen, and we have a starting camera position
        // AKA, we know where this camera resides - this fixes the problems with camera frustrum issues, changing screen size
        if (Mathf.Approximately(oldScreenHeight,Screen.height) == false || Mathf.Approximately(oldScreenWidth,Screen.width) == false
	        && StartingCameraPostion != null)
	    {
	        // Set our field of view to be the same as before, plus any change in aspect ratio.
	        Camera.main.fieldOfView = RecalculateFOV(StartingCameraPostion.frameQuad.localScale.y, StartingCameraPostion.frameQuad.localScale.x);

	        Debug.Log("redoing fov");

	        OldFOV = Camera.main.fieldOfView;

	    }

        // If we are not already looking in the direction or at the position of the quad tagged in the testString
	   if (currentPosition != testString)
        {
            // Call our iterative zoom/pan algorithm
            SetCameraPositionByName(testString);
        }
    }

    /// <summary>
    /// Iterative method which can change our camera's viewpoint based off a string argument
    /// </summary>
    /// <param name="name">The string name of the approximate place to move the camera to, or direction in which to look.</param>
    void SetCameraPositionByName(string name)
    {
        // The lerps read StartingCameraPostion.frameQuad, so no move can start without a start
        // position.
        if (StartingCameraPostion != null)
        {
            foreach (CameraPosition cp in CameraPositions)
            {
                // If this is the quad/position we want to focus on currently, and we aren't already there, and the frame isn't null
                if (testString == cp.positionName && currentPosition != cp.positionName && cp.frameQuad != null)
                {
                    // If we haven't already sent our message about moving, send it
                    if (Moving == false)
                    {
                        // The start event fires once per move, on its first frame.
                        EventSystemExtension.TriggerCameraStartedMove();
                        Moving = true;
                    }

                    // If our time scale is normal or paused, we still want to send this iterative message so that we arrive at our new destination
                    // We do this using unscaled delta time
                    float timeScale = Time.timeScale;
                    float deltaTime = Time.deltaTime;
                    // When paused (timeScale 0), this switches to unscaled time so that moves
                    // still finish in real time.
                    if (timeScale < 0.01f)
                    {
                        timeScale = 1.0f;
                        deltaTime = Time.unscaledDeltaTime;
                    }
                    // Amount to change each frame
                    increment = deltaTime / timeScale / duration;
                    // Add our amount/percentage change
                    percentMoved += increment;
                    // All three steps must run every frame, so none is folded into a short-circuit
                    // test. The target FOV is recomputed each frame, so a resize during a move is
                    // followed.
                    bool moveZoom = ChangeZoom(RecalculateFOV(cp.frameQuad.localScale.y, cp.frameQuad.localScale.x));
                    bool moveRotate = LerpRotation(cp.frameQuad);
                    bool movePosition = LerpPosition(cp.frameQuad.position);
                    // If we move in the direction we want to
                    if (movePosition && moveRotate && moveZoom)
                    {
                        // On arrival the reached position becomes the origin of the next move, and
                        // percentMoved is reset for it.
                        OldFOV = Camera.main.fieldOfView;
                        currentPosition = testString;
                        percentMoved = 0f;
                        StartingCameraPostion = cp;
                        // We have finished moving
                        Moving = false;
                        EventSystemExtension.TriggerCameraFinishedMove();
                        
                    }

                }

            }
        }

    }


    bool LerpPosition(Vector3 targetPos)
    {
        // At or past 1, the camera snaps exactly to the target, so overshoot from the last
        // increment is absorbed.
        if (percentMoved >= 1.0f)
        {
            transform.position = targetPos;
            return true;
        }

        Vector3 pos = Vector3.Lerp(StartingCameraPostion.frameQuad.position, targetPos, percentMoved);
        transform.position = pos;
        return false;
    }

    bool LerpRotation(Transform targetTrans)
    {
        if (percentMoved >= 1.0f)
        {
            transform.rotation = targetTrans.rotation;
            return true;
        }

        Quaternion tempRot = Quaternion.Lerp(StartingCameraPostion.frameQuad.rotation, targetTrans.rotation, percentMoved);
        transform.rotation = tempRot;
        return false;
    }

    /// <summary>
    /// Lerping Euler angles does not wrap at 360. For example, 350 to 10 turns 340 degrees the long
    /// way.
    /// </summary>
    bool LerpRotation(Vector3 targetRot)
    {
        if (percentMoved >= 1.0f)
        {
            transform.eulerAngles = targetRot;
            return true;
        }

        Vector3 tempRot = Vector3.Lerp(StartingCameraPostion.frameQuad.rotation.eulerAngles, targetRot, percentMoved);
        transform.eulerAngles = tempRot;
        return false;
    }

   
    /// <summary>
    /// Iterative, zoom calculation
    /// </summary>
    /// <param name="targetFov">The desired changed field of view</param>
    /// <returns>If we are approximately at our target field of view</returns>
    bool ChangeZoom(float targetFov)
    {
        if (percentMoved >= 1.0f)
        {
            Camera.main.fieldOfView = targetFov;
            return true;
        }

        // This lerps from OldFOV, which is updated only on arrival or on a resize, so the start
        // FOV stays fixed during a move.
        float newFOV = Mathf.Lerp(OldFOV, targetFov, percentMoved);
        Camera.main.fieldOfView = newFOV;

        return false;

    }

}
