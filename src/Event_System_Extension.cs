using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.Events;

//run this set as global code in order to use the system

//NOTE: all of these are meant for use with our parameter control as a way to say it was interacted with/pressed/triggered

// Is there a specific call sent when the current a currently selected control onscreen has its value updated?

//  Can we say UpdateValue(100) to the new control and it will update (if it uses the UpdateValue delegate?)

public class MyFloatEvent : UnityEvent<float>
{

}

public class MyBoolEvent : UnityEvent<bool>
{

}

public class MyStringEvent : UnityEvent<string>
{

}


/// <summary>
/// Static events shared by the whole application. Listeners stay attached across scenes until they
/// are removed.
/// </summary>
public class EventSystemExtension : EventSystem
{
    /**************************************************************
     * Begin Unity events 
     * Invoke the unity event if it has a listening function attached to it
     * So far all of these actually are instantiated
     * This list is probably a lot longer than it has to be.  Don't be 
     * afraid to go into this file and delete all of the unused code
     */

    public static UnityEvent ParamRefresh = new UnityEvent();

    public static void TriggerParamRefresh()
    {
        // The null checks only matter if some code sets a field to null, because each event is
        // created in its own initializer.
        if (ParamRefresh != null)
            ParamRefresh.Invoke();
    }

    public static MyStringEvent ParamLiveRefresh = new MyStringEvent();

    /// <summary>
    /// Nothing is invoked here, so ParamLiveRefresh listeners never receive this call.
    /// </summary>
    public static void TriggerParamLiveRefresh(string paramValue)
    {
        if (ParamLiveRefresh != null)
        {
        }
    }

    //do we want to somehow set how these values are passed? maybe its a number update, or maybe it's a new string? do we limit our api to one value per call? 




    public static UnityEvent ChangedCurve = new UnityEvent();

    public static void TriggerChangedCurve()
    {
        if (ChangedCurve != null)
            ChangedCurve.Invoke();
    }




    public static UnityEvent ResetCurves = new UnityEvent();

    public static void TriggerResetCurves()
    {
        if (ResetCurves != null)
            ResetCurves.Invoke();
    }



    public static UnityEvent ActivatePatientInfo = new UnityEvent();

    public static void TriggerActivatePatientInfo()
    {
        if (ActivatePatientInfo != null)
            ActivatePatientInfo.Invoke();
    }


    public static UnityEvent DeActivatePatientInfo = new UnityEvent();

    public static void TriggerDeActivatePatientInfo()
    {
        if (DeActivatePatientInfo != null)
            DeActivatePatientInfo.Invoke();
    }

    //when keyboard's used, we want to mark these items as dirty
    public static UnityEvent EndedEditingHotControl = new UnityEvent();

    public static void TriggerEndedEditingHotControl()
    {
        if (EndedEditingHotControl != null)
            EndedEditingHotControl.Invoke();
    }

    //sometimes we end up with layout groups without a good method to refresh their display after a change, so we've made this call to do it manually
    public static UnityEvent RefreshLayoutElements = new UnityEvent();

    public static void TriggerRefreshLayoutElements()
    {
        if (RefreshLayoutElements != null)
            RefreshLayoutElements.Invoke();
    }



    public static MyBoolEvent UserModeChange = new MyBoolEvent();

    public static void TriggerUserModeChange(bool userInput)
    {
        if (UserModeChange != null)
            UserModeChange.Invoke(userInput);
    }



    public static UnityEvent StartRunMode = new UnityEvent();

    public static void TriggerStartRunMode()
    {
        if (StartRunMode != null)
            StartRunMode.Invoke();
    }


    public static UnityEvent Standby = new UnityEvent();

    public static void TriggerStandby()
    {
        if (Standby != null)
            Standby.Invoke();
    }


    public static UnityEvent ModeChange = new UnityEvent();

    public static void TriggerModeChange()
    {
        if (ModeChange != null)
            ModeChange.Invoke();
    }


    public static UnityEvent VirtualModeChange = new UnityEvent();

    public static void TriggerVirtualModeChange()
    {
        if (VirtualModeChange != null)
            VirtualModeChange.Invoke();
    }


    /// <summary>
    /// DynamicLung refreshes on this event, so its animation rate follows how often the model fires
    /// it.
    /// </summary>
    public static UnityEvent RCModelInterval = new UnityEvent();

    public static void TriggerRCModelInterval()
    {
        if (RCModelInterval != null)
            RCModelInterval.Invoke();
    }


    /// <summary>
    /// Fired by SetScenario only after an index inside the model's range is selected.
    /// </summary>
    public static UnityEvent ChangeScenario = new UnityEvent();

    public static void TriggerChangeScenario()
    {
        if (ChangeScenario != null)
            ChangeScenario.Invoke();
    }

    public static UnityEvent ChangeChapter = new UnityEvent();

    public static void TriggerChangeChapter()
    {
        if (ChangeChapter != null)
            ChangeChapter.Invoke();
    }

    public static UnityEvent StartPVTool = new UnityEvent();

    public static void TriggerStartPVTool()
    {
        if (StartPVTool != null)
            StartPVTool.Invoke();
    }

    public static UnityEvent EndPVTool = new UnityEvent();

    public static void TriggerEndPVTool()
    {
        if (EndPVTool != null)
            EndPVTool.Invoke();
    }

    public static UnityEvent CancelPVTool = new UnityEvent();

    public static void TriggerCancelPVTool()
    {
        if (CancelPVTool != null)
            CancelPVTool.Invoke();
    }


    public static UnityEvent StartInspHold = new UnityEvent();

    public static void TriggerStartInspHold()
    {
        if (StartInspHold != null)
        {
            Debug.LogWarning("TriggerStartInspHold");
            StartInspHold.Invoke();
        }
    }

    public static UnityEvent EndInspHold = new UnityEvent();

    public static void TriggerEndInspHold()
    {
        if (EndInspHold != null)
        {
            Debug.LogWarning("TriggerEndInspHold");
            EndInspHold.Invoke();
        }
    }


    public static UnityEvent StartExpHold = new UnityEvent();

    public static void TriggerStartExpHold()
    {
        if (StartExpHold != null)
        {
            Debug.LogWarning("TriggerStartExpHold");
            StartExpHold.Invoke();
        }
    }

    public static UnityEvent EndExpHold = new UnityEvent();

    public static void TriggerEndExpHold()
    {
        if (EndExpHold != null)
        {
            Debug.LogWarning("TriggerEndExpHold");
            EndExpHold.Invoke();
        }
    }


    public static UnityEvent StartInspiration = new UnityEvent();

    public static void TriggerStartInspiration()
    {
        if (StartInspiration != null)
            StartInspiration.Invoke();
    }

    public static UnityEvent EndInspiration = new UnityEvent();

    public static void TriggerEndInspiration()
    {
        if (EndInspiration != null)
            EndInspiration.Invoke();
    }

    public static UnityEvent SpontBreath = new UnityEvent();

    public static void TriggerSpontBreath()
    {
        if (SpontBreath != null)
            SpontBreath.Invoke();
    }

    public static UnityEvent StartBreath = new UnityEvent();

    public static void TriggerStartBreath()
    {
        if (StartBreath != null)
            StartBreath.Invoke();
    }


    public static UnityEvent CameraStartedMove = new UnityEvent();

    public static void TriggerCameraStartedMove()
    {
        if (CameraStartedMove != null)
            CameraStartedMove.Invoke();
    }

    public static UnityEvent CameraFinishedMove = new UnityEvent();

    public static void TriggerCameraFinishedMove()
    {
        if (CameraFinishedMove != null)
            CameraFinishedMove.Invoke();
    }




    /// <summary>
    /// Any code that raises this should also change Time.timeScale itself, because DynamicLung
    /// stops animating at a time scale of 5.5 or more.
    /// </summary>
    public static MyFloatEvent ChangeTimeScale = new MyFloatEvent();

    //why is this using a unity event and not the unity function listener?
    public static void TriggerChangeTimeScale(float newTimeScale)
    {
        if (ChangeTimeScale != null){
            ChangeTimeScale.Invoke(newTimeScale);
        }
    }

    //our strip charts are set inside of virtual mode with custom amounts for trends, but they don't go that way or these values any more so
    public static MyFloatEvent ChangeTrendCursorMode = new MyFloatEvent();

    public static void TriggerChangeTrendCursorMode(float trendCursorIncrement)
    {
        if (ChangeTrendCursorMode != null)
            ChangeTrendCursorMode.Invoke(trendCursorIncrement);
    }

    public static MyFloatEvent ChangeTrendTimeRange = new MyFloatEvent();

    public static void TriggerChangeTrendTimeRange(float trendTime)
    {
        if (ChangeTrendTimeRange != null)
            ChangeTrendTimeRange.Invoke(trendTime);
    }

    //our strip charts have an 'always be recording' option
    public static MyBoolEvent BackUp = new MyBoolEvent();

    public static void TriggerBackUp(bool bIsBackUp)
    {
        if (BackUp != null)
            BackUp.Invoke(bIsBackUp);
    }


}
