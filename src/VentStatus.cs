/*
 * Shows a green frame and an hours:minutes timer while every tracked percent slider is within
 * range in Running mode. On Start, each child of this object gets a placeholder PercentSlider
 * whose parameter comes from the child's index. When a real slider enables, the placeholder's
 * settings are copied into it and the placeholder is deactivated. On disable, the settings are
 * copied back and the placeholder is reactivated. CheckForValues polls forever at
 * f_checkUpdateRate; it judges the placeholders while all of them are active, and the registered
 * real sliders otherwise.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class VentStatus : MonoBehaviour {
    #region PRIVATE VARs
    // list of all possible parameters for ventilator status
    public enum PercentSliderParams {
        PARAM_OXYGEN = 0,
        PARAM_PEEP,
        PARAM_MINVOL,
        PARAM_PINSP,
        PARAM_RSB,
        PARAM_SPONT,
        PARAM_NONE,
    }
    /// <summary>
    /// Found lazily by tag and name prefix in CheckForValues, and looked up again on each green
    /// tick until both exist.
    /// </summary>
    GameObject go_greenFrame;
    Text txt_timer;
    [SerializeField]
    float f_checkUpdateRate;
    Coroutine cor_CheckValues;
    // list of referneces of every percent slider instance override
    List<PercentSlider> list_allSliderParameters = new List<PercentSlider>();
    // list of every percent slider instance that is present in editor
    List<PercentSlider> list_allVirtualSliderParameters = new List<PercentSlider>();
    /// <summary>
    /// Seconds of in-range time, shown as the timer.
    /// </summary>
    int i_secondsCount;
    /// <summary>
    /// Seconds of out-of-range time since the last green tick; reaching 120 clears i_secondsCount.
    /// </summary>
    int i_timerBeforeReset;
    #endregion
    #region MONO RELATED
    void Start() {
        // Cache VirtualSliders
        for (int i = 0; i < transform.childCount; i++) {
            GameObject go = transform.GetChild(i).gameObject;
            // Children that already carry a PercentSlider are skipped and never enter the
            // placeholder list, but their index still uses up an enum value.
            if (!go.GetComponent<PercentSlider>()) {
                PercentSlider temp = go.AddComponent<PercentSlider>();
                temp.myParam = (PercentSliderParams)i;
                temp.SetAsActive(false);
                list_allVirtualSliderParameters.Add(temp);
            }
        }
        //Start Coroutine
        cor_CheckValues = StartCoroutine(CheckForValues());
    }
    #endregion
    #region PUBLIC METHODS
    /// <summary>
    /// Settings are copied only when the placeholder's param is non-empty, so an unset placeholder
    /// does not overwrite the real slider's own values.
    /// </summary>
    public void OnPercentSliderEnable(PercentSlider enabledSlider) {
        // disable virtual slider of same type
        PercentSlider virtSlider = list_allVirtualSliderParameters.Find(val => val.myParam.Equals(enabledSlider.myParam));
        if (!virtSlider) {
            Debug.LogError("Child of Vent Status with param: " + enabledSlider.myParam.ToString() + " was not found");
        } else {
            // transfer values
            if (virtSlider.param != null && virtSlider.param != string.Empty) {
                enabledSlider.bReversed = virtSlider.bReversed;
                enabledSlider.b_withinRange = virtSlider.b_withinRange;
                enabledSlider.fLBMax = virtSlider.fLBMax;
                enabledSlider.fLBMaxPosition = virtSlider.fLBMaxPosition;
                enabledSlider.fLBMaxUnityID = virtSlider.fLBMaxUnityID;
                enabledSlider.fLBMin = virtSlider.fLBMin;
                enabledSlider.fLBMinPosition = virtSlider.fLBMinPosition;
                enabledSlider.fLBMinUnityID = virtSlider.fLBMinUnityID;
                enabledSlider.MaxY = virtSlider.MaxY;
                enabledSlider.MinY = virtSlider.MinY;
                enabledSlider.myParam = virtSlider.myParam;
                enabledSlider.param = virtSlider.param;
                enabledSlider.m_Parameter = virtSlider.m_Parameter;
                enabledSlider.m_Param_Max = virtSlider.m_Param_Max;
                enabledSlider.m_Param_Min = virtSlider.m_Param_Min;
                enabledSlider.f_resetTimer = virtSlider.f_resetTimer;
                enabledSlider.weanTimerRaw = virtSlider.weanTimerRaw;
            }
            virtSlider.SetAsActive(false);
        }
        // add new instance to table
        PercentSlider res = list_allSliderParameters.Find(val => val.myParam.Equals(enabledSlider.myParam));
        // Only one real slider per parameter is registered; a second one is logged and left out,
        // although its placeholder is still deactivated.
        if (res) {
            Debug.Log("real percent slider: " + enabledSlider.myParam.ToString() + " already exists!");
        } else {
            list_allSliderParameters.Add(enabledSlider);
        }
    }
    /// <summary>
    /// The real slider's state is copied into the placeholder without condition, so it survives
    /// while no real slider exists; the real slider is then unregistered.
    /// </summary>
    public void OnPercentSliderDisable(PercentSlider toCopy) {
        // enable virtual slider
        PercentSlider virtSlider = list_allVirtualSliderParameters.Find(val => val.myParam.Equals(toCopy.myParam));
        if (!virtSlider) {
            Debug.LogError("Child of Vent Status with param: " + toCopy.myParam.ToString() + " was not found");
        } else {
            // transfer values
            virtSlider.bReversed = toCopy.bReversed;
            virtSlider.b_withinRange = toCopy.b_withinRange;
            virtSlider.fLBMax = toCopy.fLBMax;
            virtSlider.fLBMaxPosition = toCopy.fLBMaxPosition;
            virtSlider.fLBMaxUnityID = toCopy.fLBMaxUnityID;
            virtSlider.fLBMin = toCopy.fLBMin;
            virtSlider.fLBMinPosition = toCopy.fLBMinPosition;
            virtSlider.fLBMinUnityID = toCopy.fLBMinUnityID;
            virtSlider.MaxY = toCopy.MaxY;
            virtSlider.MinY = toCopy.MinY;
            virtSlider.myParam = toCopy.myParam;
            virtSlider.param = toCopy.param;
            virtSlider.m_Parameter = toCopy.m_Parameter;
            virtSlider.m_Param_Max = toCopy.m_Param_Max;
            virtSlider.m_Param_Min = toCopy.m_Param_Min;
            virtSlider.f_resetTimer = toCopy.f_resetTimer;
            virtSlider.weanTimerRaw = toCopy.weanTimerRaw;
            virtSlider.SetAsActive(true);
        }
        // remove old instance from table
        if (list_allSliderParameters.Contains(toCopy)) {
            list_allSliderParameters.Remove(toCopy);
        } else {
            Debug.LogWarning("list does NOT contain slider: " + toCopy.myParam.ToString() + " even though it's being disabled.");
        }
    }
    #endregion
    #region COROUTINES
    IEnumerator CheckForValues() {
        while (true) {
            if (VentilatorLogic.Instance.RunModeActive.Equals(RunMode.Running)) {
                int counter = 0;
                // Stays true only when every placeholder is active, which is the case when no real
                // slider has taken over any of them; with an empty placeholder list it also stays
                // true.
                bool LBisUsed = true;
                foreach (PercentSlider LBChild in list_allVirtualSliderParameters) {
                    if (!LBChild.IsActive()) {
                        LBisUsed = false;
                    }
                }
                if (LBisUsed) { // checks for limit boxes
                    foreach (PercentSlider child1 in list_allVirtualSliderParameters) {
                        counter += child1.b_withinRange ? 1 : 0;
                    }
                } else { // checks for actual percent sliders
                    foreach (PercentSlider child1 in list_allSliderParameters) {
                        counter += child1.b_withinRange ? 1 : 0;
                    }
                }
                // Compared against the count of whichever list was checked above.
                if (counter >= (LBisUsed ? list_allVirtualSliderParameters.Count : list_allSliderParameters.Count)) {
                    // display is green if all limit boxes / real percent sliders are all within their limits
                    i_secondsCount += (int)f_checkUpdateRate;
                    i_timerBeforeReset = 0;
                    // Fetch references for timer and its respective frame
                    if (!go_greenFrame || !txt_timer) {
                        // A child whose name starts with G- gives the frame and one starting with
                        // T- gives the timer text; later matches overwrite earlier ones.
                        GameObject go_ventStatus = GameObject.FindGameObjectWithTag("VentStatus");
                        if (go_ventStatus) {
                            for (int i = 0; i < go_ventStatus.transform.childCount; i++) {
                                if (go_ventStatus.transform.GetChild(i).name.StartsWith("G-")) {
                                    go_greenFrame = go_ventStatus.transform.GetChild(i).gameObject;
                                }
                                if (go_ventStatus.transform.GetChild(i).name.StartsWith("T-")) {
                                    txt_timer = go_ventStatus.transform.GetChild(i).gameObject.GetComponent<Text>();
                                }
                            }
                        }
                    }
                    // Update and display timer and frame
                    if (go_greenFrame && txt_timer) {
                        go_greenFrame.SetActive(true);
                        txt_timer.gameObject.SetActive(true);
                        // Integer division keeps whole minutes: 3725 seconds gives 62 minutes,
                        // which becomes 1 hour and 2 minutes, shown as 01:02.
                        float minutes = (i_secondsCount / 60);
                        float hours = 0;
                        if (minutes >= 60) {
                            hours = Mathf.Floor(minutes / 60);
                            minutes = minutes % 60;
                        }
                        txt_timer.text = hours.ToString("00") + ":" + minutes.ToString("00");
                    }
                } else {
                    // resets timer after a couple of seconds of red state
                    i_timerBeforeReset += (int)f_checkUpdateRate;
                    // Counted from the last green tick: with a 2-second interval, 60 red ticks in
                    // a row clear the count, and any green tick in between restarts that wait.
                    if (i_timerBeforeReset >= 120) {
                        i_secondsCount = 0;
                    }
                    // Hide frame and timer if it was present
                    if (go_greenFrame && txt_timer) {
                        go_greenFrame.SetActive(false);
                        txt_timer.gameObject.SetActive(false);
                    }
                }
            } else {
                // Leaving Running mode clears both counters, so the timer starts from zero on the
                // next run.
                i_timerBeforeReset = 0;
                i_secondsCount = 0;
            }
            // Scaled-time wait, so polling and counting stop while Time.timeScale is 0.
            yield return new WaitForSeconds(f_checkUpdateRate);
        }
    }
    #endregion
}
