/*
 * Moves a UI marker vertically to show a monitored ventilator value inside a configurable
 * light-blue band, and times how long the value stays in that band. Start resolves the main
 * parameter and the optional min/max bound parameters from the monitor logic. It subscribes to
 * their change events, or to a global ParamRefresh event when a bound id is not monitored, then
 * registers with VentStatus and starts a coroutine. Change events and the coroutine both go
 * through TranslateValueIntoUsableForPercent and SetLightBluePercent, which place the marker and
 * set b_withinRange. Update accumulates weanTimerRaw from b_withinRange, and the coroutine writes
 * it as hh:mm.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class PercentSlider : MonoBehaviour, IActivatable, IPercentable
{

    /// <summary>
    /// Monitor id used to look up m_Parameter in Start and again on every coroutine tick.
    /// </summary>
    public string param;
    public VentStatus.PercentSliderParams myParam = VentStatus.PercentSliderParams.PARAM_NONE;
    private bool active = true;
    private float currentPercent;
    /// <summary>
    /// MinY and MaxY limit the marker's local y. When bReversed is set, the clamps expect MinY to
    /// be the larger value.
    /// </summary>
    public float MaxY;
    public float MinY;
    public bool bReversed;
    /// <summary>
    /// True after a value inside [fLBMin, fLBMax]. False only after a value beyond the margin in
    /// SetLightBluePercent. Update reads it to run the weaning timer.
    /// </summary>
    public bool b_withinRange;
    /// <summary>
    /// Seconds spent out of range. Once it passes 120, Update clears weanTimerRaw.
    /// </summary>
    public float f_resetTimer;
    private Coroutine cor_UpdateValues;
    private VentStatus ref_ventStatus;
    public Parameter m_Parameter;
    public Parameter m_Param_Min;
    public Parameter m_Param_Max;
    private RectTransform myRect;
    private Image myImage;
    private bool bMinUnityIDsubscribed;
    private bool bMaxUnityIDsubscribed;
    public UnityEngine.UI.Text fLBMinUIText;
    public UnityEngine.UI.Text fLBMaxUIText;
    public string fLBMinUnityID = string.Empty;
    public string fLBMaxUnityID = string.Empty;
    /// <summary>
    /// Band bounds in parameter units. The min/max handlers overwrite them with the bound
    /// parameters' values.
    /// </summary>
    public float fLBMin = -4000f;
    public float fLBMax = -4000f;
    /// <summary>
    /// Local y positions that fLBMin and fLBMax map onto.
    /// </summary>
    public float fLBMinPosition;
    public float fLBMaxPosition = 100;
    public GameObject timeTextHolder;
    public Text timeText;
    bool countTimeText;
    /// <summary>
    /// Seconds accumulated inside the band. Update splits them into hours and minutes.
    /// </summary>
    public float weanTimerRaw;
    float hours;
    float minutes;

    /// <summary>
    /// While false, SetPercent, the bound handlers, Update and OnDestroy return early, and
    /// SetAsActive(false) stops the coroutine.
    /// </summary>
    private bool b_isActive = true;

    public string PercentID()
    {
        return param;
    }

    public void SetPercentID(string id)
    {
        param = id;
    }

    public float GetCurrentPercent()
    {
        return currentPercent;
    }
    /// <summary>
    /// Ignored while inactive. Otherwise stores the percent and moves the marker to
    /// TranslatePercentToYPos of it.
    /// </summary>
    public void SetPercent(float percent)
    {
        if (!b_isActive) return;

        currentPercent = percent;
        if (myRect != null)
            myRect.localPosition = new Vector2(myRect.localPosition.x, TranslatePercentToYPos(percent));
    }

    public void Activate(bool activate)
    {
        active = activate;
        if (myImage != null)
            myImage.enabled = activate;
    }

    /// <summary>
    /// Starting requires the object to be active in the hierarchy, because Unity cannot run a
    /// coroutine on an inactive GameObject.
    /// </summary>
    public void SetAsActive(bool value)
    {
        b_isActive = value;
        if (value)
        {
            if (this.gameObject.activeInHierarchy)
            {
                cor_UpdateValues = StartCoroutine(UpdateValues());
            }
        }
        else
        {
            if (cor_UpdateValues != null)
            {
                StopCoroutine(cor_UpdateValues);
            }
        }
    }

    public bool IsActive()
    {
        return b_isActive;
    }

    /// <summary>
    /// Maps 0..100 linearly from MinY toward MaxY. Example: MinY 0, MaxY 200 and percent 25 give
    /// 50. Reversed with MinY 200 and MaxY 0, the same percent gives 200 - 50 = 150.
    /// </summary>
    private float TranslatePercentToYPos(float percent)
    {
        float totalHeight = Mathf.Abs(MaxY - MinY);
        // These two ids deliver fractions, so they are scaled to percent first; 0.3 becomes 30.
        if(m_Parameter.UnityID == "Fspont_2_Ftotal" || m_Parameter.UnityID == "MLD_O_BSPONT")
        {
            percent *= 100;

        }
        if (percent < 0)
            percent = 0f;
        else if (percent > 100)
            percent = 100f;

        float yPos = ((percent / 100f) * totalHeight);

        if (bReversed)
            yPos = MinY - yPos;
        else
            yPos = MinY + yPos;

        // The clamp bounds swap when reversed because MinY is then the upper value.
        if (bReversed)
            yPos = Mathf.Clamp(yPos, MaxY, MinY);
        else
            yPos = Mathf.Clamp(yPos, MinY, MaxY);
        return yPos;
    }

    // Use this for initialization
    void Start()
    {
        myRect = this.gameObject.GetComponent<RectTransform>();
        myImage = this.gameObject.GetComponent<Image>();

        if (param != null && param != string.Empty)
        {
            // Unsubscribes from any serialized reference before replacing it, so the old parameter
            // no longer calls this handler.
            if (m_Parameter != null)
                m_Parameter.removeEventHandler(onParameterChanged);

            m_Parameter = VentilatorLogic.Instance.monitorLogic.GetMonitoredParam(param);
            if (m_Parameter != null)
            {
                m_Parameter.registerEventHandler(onParameterChanged);
                // Called once with _ANY to handle the parameter's current state without waiting
                // for a change.
                onParameterChanged(m_Parameter, ParameterEvents._ANY);
            }
            else
            {
                // Hides the marker when the id is not monitored.
                if (myImage != null)
                    myImage.enabled = false;
                Debug.LogError("GetParamValueForText.cs : Missing parameter id " + param, this.gameObject);
            }
        }

        // A monitored bound id is followed through its parameter's events. Otherwise the bound is
        // read from parameterLogic on every global ParamRefresh, and the flag records that
        // subscription for OnDestroy.
        if (fLBMinUnityID != string.Empty)
        {
            if (VentilatorLogic.Instance.monitorLogic.MonitorHashContainsID(fLBMinUnityID))
            {
                if (m_Param_Min != null)
                    m_Param_Min.removeEventHandler(OnMinParamChange);

                m_Param_Min = VentilatorLogic.Instance.monitorLogic.GetMonitoredParam(fLBMinUnityID);
                if (m_Param_Min != null)
                {
                    m_Param_Min.registerEventHandler(OnMinParamChange);
                    OnMinParamChange(m_Param_Min, ParameterEvents._ANY);
                }
                else
                {
                    Debug.LogError("PercentSlider.cs : Missing min parameter id " + fLBMinUnityID, this.gameObject);
                }
            }
            else
            {
                EventSystemExtension.ParamRefresh.AddListener(OnMinParamChangeUnityID);
                bMinUnityIDsubscribed = true;
            }

        }
        if (fLBMaxUnityID != string.Empty)
        {
            if (VentilatorLogic.Instance.monitorLogic.MonitorHashContainsID(fLBMaxUnityID))
            {
                if (m_Param_Max != null)
                    m_Param_Max.removeEventHandler(OnMaxParamChange);

                m_Param_Max = VentilatorLogic.Instance.monitorLogic.GetMonitoredParam(fLBMaxUnityID);
                if (m_Param_Max != null)
                {
                    m_Param_Max.registerEventHandler(OnMaxParamChange);
                    OnMaxParamChange(m_Param_Max, ParameterEvents._ANY);
                }
                else
                {
                    Debug.LogError("PercentSlider.cs : Missing max parameter id " + fLBMaxUnityID, this.gameObject);
                }
            }
            else
            {
                EventSystemExtension.ParamRefresh.AddListener(OnMaxParamChangeUnityID);
                bMaxUnityIDsubscribed = true;
            }
        }

        // Cached here and used both to register now and to unregister in OnDestroy.
        if (!ref_ventStatus)
        {
            ref_ventStatus = FindObjectOfType<VentStatus>();
        }
        if (b_isActive)
        {
            ref_ventStatus.OnPercentSliderEnable(this);
            // The null check keeps Start from launching a second coroutine when SetAsActive(true)
            // already started one.
            if (cor_UpdateValues == null)
            {
                cor_UpdateValues = StartCoroutine(UpdateValues());
            }
        }
    }

    /// <summary>
    /// Refresh handler for a bound that is not a monitored id. It reads the bound only while that
    /// parameter is active in the current mode; otherwise fLBMin keeps its previous value.
    /// </summary>
    private void OnMinParamChangeUnityID()
    {
        if (!b_isActive) return;

        if (VentilatorLogic.Instance.parameterLogic.IsParamActiveInCurrentMode(fLBMinUnityID))
        {

            fLBMin = VentilatorLogic.Instance.parameterLogic.GetParamInCurrentMode(fLBMinUnityID).GetValue();
            if (fLBMinUIText != null)
                fLBMinUIText.text = VentilatorLogic.Instance.parameterLogic.GetParamInCurrentMode(fLBMinUnityID).GetCurrentValueString();
        }
    }
    private void OnMaxParamChangeUnityID()
    {
        if (!b_isActive) return;

        if (VentilatorLogic.Instance.parameterLogic.IsParamActiveInCurrentMode(fLBMaxUnityID))
        {
            fLBMax = VentilatorLogic.Instance.parameterLogic.GetParamInCurrentMode(fLBMaxUnityID).GetValue();
            if (fLBMaxUIText != null)
                fLBMaxUIText.text = VentilatorLogic.Instance.parameterLogic.GetParamInCurrentMode(fLBMaxUnityID).GetCurrentValueString();
        }
    }
    private void OnMinParamChange(Parameter sender, ParameterEvents events)
    {
        if (!b_isActive) return;

        // Only VALUE events update the bound and its label.
        if (m_Param_Min != null && events.contains(ParameterEvents.VALUE))
        {
            fLBMin = m_Param_Min.GetValue();
            if (fLBMinUIText != null)
                fLBMinUIText.text = m_Param_Min.GetCurrentValueString();
        }
    }
    private void OnMaxParamChange(Parameter sender, ParameterEvents events)
    {
        if (!b_isActive) return;

        if (m_Param_Max != null && events.contains(ParameterEvents.VALUE))
        {
            fLBMax = m_Param_Max.GetValue();
            if (fLBMaxUIText != null)
                fLBMaxUIText.text = m_Param_Max.GetCurrentValueString();
        }
    }

    /// <summary>
    /// Removes the main-parameter handler and any ParamRefresh listeners, then unregisters from
    /// VentStatus. All of this is skipped while b_isActive is false.
    /// </summary>
    private void OnDestroy()
    {
        if (!b_isActive) return;

        if (m_Parameter != null)
        {
            m_Parameter.removeEventHandler(onParameterChanged);
            m_Parameter = null;
        }

        if (bMinUnityIDsubscribed)
        {
            EventSystemExtension.ParamRefresh.RemoveListener(OnMinParamChangeUnityID);
            bMinUnityIDsubscribed = false;
        }
        if (bMaxUnityIDsubscribed)
        {
            EventSystemExtension.ParamRefresh.RemoveListener(OnMaxParamChangeUnityID);
            bMaxUnityIDsubscribed = false;
        }

        ref_ventStatus.OnPercentSliderDisable(this);
    }

    /// <summary>
    /// A value equal to Parameter.NEGATIVE_INVALID hides the marker. Any other value shows it and
    /// repositions it.
    /// </summary>
    private void onParameterChanged(Parameter sender, ParameterEvents events)
    {
        if (m_Parameter != null)
        {
            float val = -555.0f;

            if (events.contains(ParameterEvents.VALUE))
            {
                val = m_Parameter.GetCurrentValueFloat();
              
                if (Mathf.Approximately(Parameter.NEGATIVE_INVALID, val))
                {
                    if (myImage != null)
                        myImage.enabled = false;
                }
                else
                {
                    if (myImage != null)
                        myImage.enabled = true;
                    TranslateValueIntoUsableForPercent(m_Parameter.GetCurrentValueFloat());
                }
            }
        }

    }

    /// <summary>
    /// Only the listed ids are positioned. Fspont_2_Ftotal is scaled by 100 first, and any other id
    /// only logs an error.
    /// </summary>
    private void TranslateValueIntoUsableForPercent(float value)
    {
        if (m_Parameter != null)
        {
            switch (m_Parameter.UnityID)
            {
                case "MDL_O_V_EXP_MIN":
                    SetLightBluePercent(value);
                    break;
                case "Fspont_2_Ftotal":
                    {
                        value *= 100;
                        SetLightBluePercent(value);
                    }
                    break;
                case "PEEP":
                    SetLightBluePercent(value);
                    break;
                case "MDL_O_OXYGEN":
                    SetLightBluePercent(value);
                    break;
                case "Pinsp":
                    SetLightBluePercent(value);
                    break;
                case "MDL_O_RSB_MONI":
                    SetLightBluePercent(value);
                    break;
                default:
                    Debug.LogError("There is no case in Percent slider for " + m_Parameter.UnityID);
                    break;
            }
        }
    }


    /// <summary>
    /// Maps value linearly from fLBMin..fLBMax onto fLBMinPosition..fLBMaxPosition, then clamps to
    /// MinY..MaxY. Example: bounds 5 and 10 with positions 0 and 100, value 7.5 gives percentVal
    /// 0.5 and y 50.
    /// </summary>
    private void SetLightBluePercent(float value)
    {
        float totalLBHeight = Mathf.Abs(fLBMaxPosition - fLBMinPosition);
        float rangeWidth = fLBMax - fLBMin;
        float percentVal = ((value - fLBMin) / rangeWidth);

        //Weaning timer control

        if (fLBMin <= value && value <= fLBMax)
        {
            // Any value inside the band, edges included, starts or keeps the timer running.
            ActivateLightBlueTimer(true);
            b_withinRange = true;
        }
        else if (fLBMin - (rangeWidth/100) > value || value > fLBMax + (rangeWidth / 100))
        {
            // Leaving the band needs a step beyond a margin of 1% of the range width, and values
            // inside that margin keep the previous state. Example: with a range of 5..10 the
            // margin is 0.05, so 10.03 keeps the state and 10.06 switches out of range.
            ActivateLightBlueTimer(false);
            b_withinRange = false;
        }

        // percentVal is not clamped, so the marker can move past the band positions up to the
        // MinY/MaxY limits.
        float yPos = percentVal * totalLBHeight;
        if (bReversed)
            yPos = fLBMinPosition - yPos;
        else
            yPos = fLBMinPosition + yPos;

        if (bReversed)
            yPos = Mathf.Clamp(yPos, MaxY, MinY);
        else
            yPos = Mathf.Clamp(yPos, MinY, MaxY);

        if (myRect != null)
            myRect.localPosition = new Vector2(myRect.localPosition.x, yPos);
    }

    /// <summary>
    /// Shows or hides the timer holder, only when both the holder and the text are assigned.
    /// </summary>
    private void ActivateLightBlueTimer(bool activate)
    {
        if (timeTextHolder != null && timeText != null)
        {
            if (activate)
                countTimeText = true;
            else
                countTimeText = false;
            timeTextHolder.SetActive(activate);
        }
    }

    // Update is called once per frame
    void Update()
    {
        // The timer neither counts nor resets in Standby or while inactive.
        if (VentilatorLogic.Instance.RunModeActive.Equals(RunMode.Standby)) return;
        if (!b_isActive) return;
        if (b_withinRange)
        {
            // Being in range restarts the out-of-range grace period.
            f_resetTimer = 0;
            
            weanTimerRaw += Time.deltaTime;
            if (timeTextHolder != null && timeText != null)
            {
                // Example: 4500 s gives 75 minutes, so hours 1 and minutes 15.
                minutes = Mathf.Floor(weanTimerRaw / 60);
                hours = 0;
                if (minutes >= 60)
                {
                    hours = Mathf.Floor(minutes / 60);
                    minutes = minutes % 60;
                }
            }
        }
        else
        {
            f_resetTimer += Time.deltaTime;
            // After 120 seconds continuously out of range the weaning time clears. Shorter
            // excursions keep the accumulated time.
            if (f_resetTimer > 2 * 60)
            {
                weanTimerRaw = 0;
            }
        }

    }

    /// <summary>
    /// Runs every two seconds, with one wait before and one after. Each tick re-fetches m_Parameter
    /// by id, repositions the marker and writes hours:minutes zero-padded to two digits, e.g.
    /// 01:15.
    /// </summary>
    private IEnumerator UpdateValues()
    {
        while (true)
        {
            yield return new WaitForSeconds(1f);
            m_Parameter = VentilatorLogic.Instance.monitorLogic.GetMonitoredParam(param);
            TranslateValueIntoUsableForPercent(m_Parameter.GetCurrentValueFloat());
            if (timeText != null)
                timeText.text = hours.ToString("00") + ":" + minutes.ToString("00");
            yield return new WaitForSeconds(1f);
        }
    }
}
