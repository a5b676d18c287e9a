/*
 * Keeps a camera-move button usable only while the scene camera is idle and is neither at nor
 * heading to this button's target, and sends the camera to that target when clicked. Start fills
 * in missing button and camera references, subscribes CheckStatus to camera start and finish
 * events as myCamSubStatus selects, and runs one check at once; OnDestroy removes the same
 * subscriptions using the same flags. A click reaches SetTargetString either through an onClick
 * listener added in Start or through OnPointerClick, depending on bUsePointerClickEvent.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

using UnityEngine.Events;
using UnityEngine.EventSystems;

public class MoveButtonObserver : MonoBehaviour, IPointerClickHandler {

    /// <summary>
    /// Target position name sent to the camera on click and compared with the camera's current and
    /// pending positions.
    /// </summary>
    public string checkPositionString;
    public CameraController sceneCamController;
    public Button myButton;
    private IActivatable myActivatable;

    public bool bDynamicallyMade;
    public bool bUsePointerClickEvent;
    public bool CheckStatusOnStart = true;

    [SerializeField]
    public List<string> checkPositionStrings;    

    public CamSubStatus myCamSubStatus;
    /// <summary>
    /// Chooses which camera move events re-run CheckStatus; NONE subscribes to neither, so only the
    /// check made in Start applies.
    /// </summary>
    public enum CamSubStatus { BOTH, START, END, NONE }

    // Use this for initialization
    void Start()
    {

        if(myButton == null)
        {
            myButton = gameObject.GetComponent<Button>();
        }

        if (sceneCamController == null)
        {
            sceneCamController = FindObjectOfType<CameraController>();

            // The listener is added only when the camera had to be found here rather than set in
            // the inspector, and only for dynamically made buttons that don't use OnPointerClick,
            // so a click takes one path to SetTargetString.
            if(bDynamicallyMade && !bUsePointerClickEvent)
            {
                myButton.onClick.AddListener(() => { sceneCamController.SetTargetString(checkPositionString); });
            }
        }
               

        myActivatable = gameObject.GetComponent<IActivatable>();

        if (CheckStatusOnStart)
        {
            if (myCamSubStatus == CamSubStatus.BOTH)
            {
                EventSystemExtension.CameraFinishedMove.AddListener(CheckStatus);
                EventSystemExtension.CameraStartedMove.AddListener(CheckStatus);                
            }            
            else if(myCamSubStatus == CamSubStatus.START)
            {
                EventSystemExtension.CameraStartedMove.AddListener(CheckStatus);
            }
            else if(myCamSubStatus == CamSubStatus.END)
            {
                EventSystemExtension.CameraFinishedMove.AddListener(CheckStatus);
            }

            CheckStatus();
        }
        
    }

    /// <summary>
    /// Mirrors Start's subscriptions, so it removes the right listeners only if CheckStatusOnStart
    /// and myCamSubStatus are the same as when Start ran.
    /// </summary>
    private void OnDestroy()
    {
        if (CheckStatusOnStart)
        {
            if (myCamSubStatus == CamSubStatus.BOTH)
            {
                EventSystemExtension.CameraFinishedMove.RemoveListener(CheckStatus);
                EventSystemExtension.CameraStartedMove.RemoveListener(CheckStatus);
            }            
            else if (myCamSubStatus == CamSubStatus.START)
            {
                EventSystemExtension.CameraStartedMove.RemoveListener(CheckStatus);
            }
            else if (myCamSubStatus == CamSubStatus.END)
            {
                EventSystemExtension.CameraFinishedMove.RemoveListener(CheckStatus);
            }
        }
    }

    void CheckStatus()
    {
        bool freeToMove = true;
        // For example, with target "A" and the camera at "A", moving, or about to go to "A",
        // freeToMove becomes false.
        if (sceneCamController.Moving || sceneCamController.testString == checkPositionString || sceneCamController.currentPosition == checkPositionString || checkPositionStrings.Contains(sceneCamController.currentPosition) || checkPositionStrings.Contains(sceneCamController.testString))
        {
            freeToMove = false;
        }

        // A Button takes priority and has both its interactable state and its image set; an
        // IActivatable on the same object is told the result only when there is no Button.
        if (myButton != null)
        {
            myButton.interactable = freeToMove;

            if (myButton.image != null)
            {
                myButton.image.enabled = freeToMove;
            }
        }
        else if(myActivatable != null)
        {
            myActivatable.Activate(freeToMove);            
        }
        
    }

    public void OnPointerClick(PointerEventData eventData)
    {
        if (bUsePointerClickEvent)
        {
            sceneCamController.SetTargetString(checkPositionString);
        }
    }


}
