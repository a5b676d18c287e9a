/*
 * Binds one on-screen parameter control, keyed by unity_ID, to the ventilator parameter system.
 * Start registers the control with the language script and gathers its buttons. Each button is
 * wired to start parameter modification and gets a ParamControl tagged as current, min or max.
 * While the object is enabled, every ParamRefresh pulls value texts, enum icons, triangle and bar
 * percentages and dynamic limit dots from the mode manager. Awake, Start and OnEnable each
 * re-check PlayerPrefs unit and timing choices. Awake also rewrites unit label ids before Start
 * hands the object to the language script. Unity calls Awake, then OnEnable, then Start, so the
 * first enable comes before any button wiring.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;
using System.Linq;
using System;
using TMPro;



/// <summary>
/// Holds the view references of one parameter control and keeps them in step with the manager's
/// value for unity_ID in the current or the virtual mode.
/// </summary>
public class ButtonRefHolder : MonoBehaviour
{
    /// <summary>
    /// Key for every manager query. When it is null or empty, StartCheck stops after language
    /// registration, and OnEnable and OnDisable skip the refresh subscription. StartCheck rewrites
    /// "Height_cm" to "Height_inch" when inches are chosen.
    /// </summary>
    public string unity_ID;

    /// <summary>
    /// When assigned, ChangeValueText sends the manager's enum value to this icon and writes no
    /// value, min or max texts.
    /// </summary>
    public IconEnumerator ref_iconEnumerator;

    // Normal Published Value
    public Text Value;
    /// <summary>
    /// Used only when Value is unassigned; the same fallback pattern applies to altMinValue and
    /// altMaxValue.
    /// </summary>
    public TextMeshProUGUI altValue;

    // Min Editable Value
    public Text minValue;
    public TextMeshProUGUI altMinValue;

    // Max Editable Value
    public Text maxValue;
    public TextMeshProUGUI altMaxValue;

    [SerializeField]
    Text txt_SliderValue;

    /// <summary>
    /// Labels whose ids AwakeCheck may swap to the stored unit and which ToggleEnabled recolours.
    /// </summary>
    public List<IdText> idTexts = new List<IdText>();

    /// <summary>
    /// Triangle marker. StartCheck takes its TriView, and UpdateDots clones it to make the dynamic
    /// limit dots.
    /// </summary>
    public GameObject tri;
    /// <summary>
    /// Supplies both the fill Image (Awake) and the BarView (StartCheck); a bar with a BarView
    /// switches StartCheck to the monitored-parameter path.
    /// </summary>
    public GameObject bar;
    /// <summary>
    /// If left unassigned in the inspector, Awake looks for it among the direct children by name.
    /// </summary>
    [SerializeField]
    GameObject go_altBar;
    public GameObject icon;

    /// <summary>
    /// Filled once in StartCheck, either with this object's own Button or with every child Button.
    /// </summary>
    public List<Button> _myButtons = new List<Button>();
    /// <summary>
    /// Built alongside _myButtons; the indexer assignment means a button seen twice keeps one
    /// entry.
    /// </summary>
    public Dictionary<Button, ParamControl> _myParamControls = new Dictionary<Button, ParamControl>();

    /// <summary>
    /// Passed to every manager query. It chooses virtual-mode or current-mode activity checks in
    /// PermaOffDisableCheck.
    /// </summary>
    public bool bIsVirtual;

    public ActiveMode[] validAndActiveForModes;

    GameObject go_minLimitDot;
    GameObject go_maxLimitDot;

    /// <summary>
    /// Fill driven by the triangle percent in UpdateTriangleWithPercent.
    /// </summary>
    Image img_barFill;
    Image img_altBarFill;

    /// <summary>
    /// When true, ChangeValueText shows the off state whenever the value reads "OFF" or matches its
    /// min or max text.
    /// </summary>
    [SerializeField]
    bool b_canBeOff = false;

    /// <summary>
    /// CheckIfPermaOff only ever sets this to true. Only PermaOffBoolChange can clear it.
    /// </summary>
    public bool PermantentlyOff = false;

    /// <summary>
    /// Maps every unit label id to the PlayerPrefs key of its unit family. Any label of a family
    /// can then be swapped to the unit the user stored.
    /// </summary>
    Dictionary<string, string> IdToPlayerSettingKey = new Dictionary<string, string>
    {
        { "LM_LanguageID_Label_PtUnitscm", "cmCode" },
        { "LM_LanguageID_Label_PtUnitinch", "cmCode" },

        { "LM_LanguageID_Label_PtUnitPressurecmH20", "pressure" },
        { "LM_LanguageID_Label_PtUnitPressurehPa", "pressure" },
        { "LM_LanguageID_Label_PtUnitPressurembar", "pressure" },

        { "LM_LanguageID_Label_PtUnitmmHg", "CO2" },
        { "LM_LanguageID_Label_PtUnitTorr", "CO2" },
        {"LM_LanguageID_Label_PtUnitkPa", "CO2" },
    };

    /// <summary>
    /// Clearing the flag reactivates the object, but OnEnable re-runs CheckIfPermaOff at once. A
    /// control whose timing choice excludes it is set off again and, after Start has run, disabled
    /// again.
    /// </summary>
    public void PermaOffBoolChange(bool permaOff)
    {
        PermantentlyOff = permaOff;
        gameObject.SetActive(!PermantentlyOff);
    }

    /// <summary>
    /// Counter that limits the unit-label rewrite to the first Awake, since Awake is public and may
    /// be called again.
    /// </summary>
    int iAwakeCheck = 0;
    public void Awake()
    {
        if (bar && !img_barFill)
        {
            img_barFill = bar.GetComponent<Image>();
        }
        // Only direct children are searched, and the first name starting with "Alt bar" wins.
        if (!go_altBar)
        {
            for (int i = 0; i < transform.childCount; i++)
            {
                if (transform.GetChild(i).name.StartsWith("Alt bar"))
                {
                    go_altBar = transform.GetChild(i).gameObject;
                    break;
                }
            }
        }
        if (go_altBar && !img_altBarFill)
        {
            img_altBarFill = go_altBar.GetComponent<Image>();
        }
        // Run here so the flag is already set when OnEnable follows Awake.
        CheckIfPermaOff();
        if (iAwakeCheck == 0)
        {
            AwakeCheck();
        }
    }

    /// <summary>
    /// For each label id found in IdToPlayerSettingKey, reads the stored unit and replaces the id
    /// with that unit's label. For example, a pressure label with the "pressure" preference set to
    /// "hPa" becomes the hPa label id. A missing or unrecognised stored unit leaves the id as it
    /// is.
    /// </summary>
    private void AwakeCheck()
    {
        iAwakeCheck++;
        for (int i = 0; i < idTexts.Count; i++)
        {
            IdText idText = idTexts[i];
            if (IdToPlayerSettingKey.ContainsKey(idText.id))
            {
                string key = IdToPlayerSettingKey[idText.id];
                switch (key)
                {
                    case "cmCode":
                        if (PlayerPrefs.GetString(key) == "inches")
                        {
                            idText.id = "LM_LanguageID_Label_PtUnitinch";
                        }
                        else if (PlayerPrefs.GetString(key) == "cm")
                        {
                            idText.id = "LM_LanguageID_Label_PtUnitscm";
                        }
                        break;
                    case "pressure":
                        if (PlayerPrefs.GetString(key) == "cmH2O")
                        {
                            idText.id = "LM_LanguageID_Label_PtUnitPressurecmH20";
                        }
                        else if (PlayerPrefs.GetString(key) == "hPa")
                        {
                            idText.id = "LM_LanguageID_Label_PtUnitPressurehPa";
                        }
                        else if (PlayerPrefs.GetString(key) == "mbar")
                        {
                            idText.id = "LM_LanguageID_Label_PtUnitPressurembar";
                        }
                        break;

                    case "CO2":
                        if (PlayerPrefs.GetString(key) == "mmHg")
                        {
                            idText.id = "LM_LanguageID_Label_PtUnitmmHg";
                        }
                        else if (PlayerPrefs.GetString(key) == "Torr")
                        {
                            idText.id = "LM_LanguageID_Label_PtUnitTorr";
                        }
                        else if (PlayerPrefs.GetString(key) == "kPa")
                        {
                            idText.id = "LM_LanguageID_Label_PtUnitkPa";
                        }
                        break;
                    default:
                        break;
                }
            }
        }
    }

    /// <summary>
    /// Guards StartCheck to one run. OnEnable also reads it to tell the first enable, which comes
    /// before Start, from later ones.
    /// </summary>
    public int startChecked = 0;
    void Start()
    {
        // Buttons and listeners are wired even for a permanently-off control, and only then is it
        // hidden.
        CheckIfPermaOff();
        if (startChecked == 0)
        {
            StartCheck();
            if (PermantentlyOff)
            {
                PermaOffDisableCheck();
            }
        }
    }

    void StartCheck()
    {
        startChecked++;
        if (unity_ID == "Height_cm" && (PlayerPrefs.GetString("cmCode")) == "inches")
        {
            unity_ID = "Height_inch";
            VentilatorLogic.Instance.myPM.getPatientHeightInch();
        }
        if (VentilatorLogic.Instance != null)
        {
            DummyParamSingletonsModeManager manager = VentilatorLogic.Instance.SingletonsModeManager;
            if (manager != null)
            {
                LangScript lang = ApplicationManager.Instance.SceneLangScript;
                if (lang != null && this != null)
                {
                    // Registration happens before the empty-ID check, so controls without unity_ID
                    // are still handed to the language script.
                    lang.AddAndFillButtonRef(this);
                }
                else
                {
                    Debug.Log("BR lang script or itself was null");
                }

                if (unity_ID == null || unity_ID == string.Empty)
                {
                    return;
                }
                // This object's own Button takes precedence; child Buttons are collected only when
                // it has none.
                Button b = gameObject.GetComponent<Button>();

                if (b == null)
                {
                    Button[] _buttons = gameObject.GetComponentsInChildren<Button>();
                    _myButtons.AddRange(_buttons);
                }
                else
                {
                    _myButtons.Add(b);
                }


                if (tri != null)
                {
                    triScript = tri.GetComponent<TriView>();
                }
                if (bar != null)
                {
                    barScript = bar.GetComponent<BarView>();
                }

                manager.CatchUnregistered(this);

                // Each listener captures its own loop button, so the manager is told which of the
                // control's buttons was pressed.
                foreach (Button _but in _myButtons)
                {
                    _but.onClick.AddListener(() =>
                    {
                        manager.StartParamModification(this, _but);
                    });

                    // Reuses a ParamControl already on the button, otherwise adds one.
                    ParamControl paramControl = _but.GetComponent<ParamControl>();
                    if (paramControl == null) { 
                        
                        paramControl = _but.gameObject.AddComponent<ParamControl>();
                    }

                    paramControl.myBRef = this;

                    // Type is chosen by position and case-insensitive name. This object's own
                    // button is Current, a name containing "bottom" is Min, and one containing
                    // "top" is Max. "bottom" is tested first, so a name with both becomes Min, and
                    // any other name keeps its existing type.
                    if (paramControl.gameObject == this.gameObject)
                    {
                        paramControl._myParamControlType = ParamControl.ParamControlledType.Current;
                    }

                    else if (paramControl.gameObject.name.ToLower().Contains("bottom"))
                    {
                        paramControl._myParamControlType = ParamControl.ParamControlledType.Min;
                    }
                    else if (paramControl.gameObject.name.ToLower().Contains("top"))
                    {
                        paramControl._myParamControlType = ParamControl.ParamControlledType.Max;
                    }


                    // First Text found under this object, itself included, so every button of the
                    // control shares one label.
                    paramControl.myLabel = gameObject.GetComponentInChildren<Text>();

                    _myParamControls[_but] = paramControl;
                }




                //l2r - Add monitored parameters

                if (barScript != null)
                {
                    // Bars with a current-value line follow a live monitored parameter. The
                    // previous handler is removed first so a repeated run does not subscribe
                    // twice, and the handler is called once with _ANY to paint the line
                    // immediately.
                    if (barScript.CurrentValLine && sParamCurrentForBar != string.Empty)
                    {
                        if (m_Parameter != null)
                        {
                            m_Parameter.removeEventHandler(OnBarCurrentParamChange);
                        }
                        m_Parameter = VentilatorLogic.Instance.monitorLogic.GetMonitoredParam(sParamCurrentForBar);
                        if (m_Parameter != null)
                        {
                            m_Parameter.registerEventHandler(OnBarCurrentParamChange);
                            OnBarCurrentParamChange(m_Parameter, ParameterEvents._ANY);
                        }
                        else
                        {
                            Debug.LogError("GetParamValueForText.cs : Missing parameter id " + sParamCurrentForBar, gameObject);
                        }
                    }
                }
                else
                {
                    // Controls without a bar look up their control in the active mode and record
                    // whether it has dynamic min or max limits.
                    Parameter modeControl = VentilatorLogic.Instance.parameterLogic.ActiveVentilationMode.getControl(unity_ID);
                    if (modeControl != null && modeControl is ControlledNumberParameter)
                    {
                        m_CN_Parameter = (ControlledNumberParameter)modeControl;
                        hasDynamicMaxLimit = m_CN_Parameter.HasDynamicMax();
                        hasDynamicMinLimit = m_CN_Parameter.HasDynamicMin();
                        if (hasDynamicMinLimit || hasDynamicMaxLimit)
                        {
                            bIsDynamicallyLimited = true;
                        }
                    }
                }
            }
        }
    }

    /// <summary>
    /// The "TICode" preference, defaulting to "TI", names which of I_2_E, TI and Peak_flow is
    /// shown; the other two are flagged off. Tip is shown only when TICode is "Peak_flow". For
    /// example, TICode "I_2_E" flags TI, Peak_flow and Tip. The flag is never cleared here.
    /// </summary>
    void CheckIfPermaOff()
    {
        if (unity_ID == "I_2_E" || unity_ID == "TI" || unity_ID == "Peak_flow")
        {
            string toCheckInAgainst;
            toCheckInAgainst = PlayerPrefs.GetString("TICode", "TI");
            if (toCheckInAgainst != unity_ID)
            {
                PermantentlyOff = true;
            }
        }

        if (unity_ID == "Tip")
        {
            string toCheckInAgainst;
            toCheckInAgainst = PlayerPrefs.GetString("TICode", "TI");
            if (toCheckInAgainst != "Peak_flow")
            {
                PermantentlyOff = true;
            }
        }
    }

    /// <summary>
    /// Refreshes the view immediately, then on every ParamRefresh. On the first enable Start has
    /// not run (startChecked is 0), so Start performs the disable instead.
    /// </summary>
    public void OnEnable()
    {
        CheckIfPermaOff();
        if (unity_ID == null || unity_ID == string.Empty)
        {
            return;
        }
        EventSystemExtension.ParamRefresh.AddListener(ParamChange);
        UpdateView();

        if (PermantentlyOff && startChecked != 0)
        {
            PermaOffDisableCheck();
        }
    }

    /// <summary>
    /// Deactivates the object except in one case. A TI control stays on when TI is active in its
    /// mode, virtual or current per bIsVirtual, and neither I_2_E nor Peak_flow is. Any other
    /// unity_ID is always deactivated. Deactivation triggers OnDisable, which drops the refresh
    /// listener.
    /// </summary>
    private void PermaOffDisableCheck()
    {
        bool bKeepOn = false;
        if (unity_ID == "TI")
        {
            if (bIsVirtual)
            {
                if (VentilatorLogic.Instance.myPM.IsParamActiveInVirtualMode("TI"))
                {
                    if (!VentilatorLogic.Instance.myPM.IsParamActiveInVirtualMode("I_2_E") && !VentilatorLogic.Instance.myPM.IsParamActiveInVirtualMode("Peak_flow"))
                    {
                        bKeepOn = true;
                        Debug.Log("Keep on true");
                    }
                }
            }

            if (!bIsVirtual)
            {
                if (VentilatorLogic.Instance.myPM.IsParamActiveInCurrentMode("TI"))
                {
                    if (!VentilatorLogic.Instance.myPM.IsParamActiveInCurrentMode("I_2_E") && !VentilatorLogic.Instance.myPM.IsParamActiveInCurrentMode("Peak_flow"))
                    {
                        bKeepOn = true;
                        Debug.Log("Keep on true");
                    }
                }
            }
        }

        gameObject.SetActive(bKeepOn);
    }

    public void OnDisable()
    {
        // Same guard as OnEnable, so listener removal mirrors the add.
        if (unity_ID == null || unity_ID == string.Empty)
        {
            return;
        }
        EventSystemExtension.ParamRefresh.RemoveListener(ParamChange);
    }

    public void ParamChange()
    {
        UpdateView();
    }

    /// <summary>
    /// Does nothing until VentilatorLogic and its mode manager exist.
    /// </summary>
    void UpdateView()
    {
        DummyParamSingletonsModeManager manager = null;

        if (VentilatorLogic.Instance != null)
        {
            manager = VentilatorLogic.Instance.SingletonsModeManager;
        }
        if (manager != null)
        {
            ChangeValueText(manager);
            UpdateDots(manager);
            UpdateTriangleWithPercent(manager);
            UpdateBarWithPercent(manager);
        }
    }

    /// <summary>
    /// Without an icon enumerator it writes the value, min and max strings. With one it forwards
    /// the enum value. Both paths act only while the parameter is active.
    /// </summary>
    private void ChangeValueText(DummyParamSingletonsModeManager manager)
    {
        if (!ref_iconEnumerator)
        {
            if (manager.IsParamActive(unity_ID, bIsVirtual))
            {

                string newValue = manager.ReturnNewValue(unity_ID, bIsVirtual);
                // "NID" from the manager means there is no value to show. It also suppresses the
                // min and max writes below, which check newValue rather than their own strings.
                if (newValue != "NID")
                {
                    // In ASV, Pasvlimit and Pressure_high are kept exactly 10 apart. For example,
                    // Pasvlimit at 30 with Pressure_high at 35 sets Pressure_high to 40.
                    // Pressure_high at 50 with Pasvlimit at 30 sets Pasvlimit to 40.
                    if (VentilatorLogic.Instance.activeModeName.Equals("ASV"))
                    {
                        if (unity_ID.Equals("Pasvlimit"))
                        {
                            float editValue = manager.GetEditValueFloat(unity_ID, bIsVirtual);
                            float p_high = manager.GetEditValueFloat("Pressure_high", bIsVirtual);
                            if (!Mathf.Approximately(editValue + 10f, p_high))
                                VentilatorLogic.Instance.parameterLogic.GetParam("Pressure_high").ChangeValue(editValue + 10f);
                        }
                        else if (unity_ID.Equals("Pressure_high"))
                        {
                            float editValue = manager.GetEditValueFloat(unity_ID, bIsVirtual);
                            float plimit = manager.GetEditValueFloat("Pasvlimit", bIsVirtual);
                            if (!Mathf.Approximately(plimit + 10f, editValue))
                                VentilatorLogic.Instance.parameterLogic.GetParam("Pasvlimit").ChangeValue(editValue - 10f);
                            // This raises Pressure_high back up to Pasvlimit + 10 if Pasvlimit,
                            // held above its own minimum, could not follow it down.
                            plimit = manager.GetEditValueFloat("Pasvlimit", bIsVirtual);
                            if (editValue < plimit + 10f)
                                VentilatorLogic.Instance.parameterLogic.GetParam("Pressure_high").ChangeValue(plimit + 10f);

                        }
                    }
                    if (Value)
                    {
                        Value.text = newValue;
                    }
                    else if (altValue)
                    {
                        altValue.text = newValue;
                    }
                    else
                    {
                        Debug.LogError("Text is Null on " + gameObject.name);
                    }
                }

                string newMinValue = manager.ReturnNewMinValue(unity_ID, bIsVirtual);

                if (newValue != "NID")
                {
                    if (minValue)
                    {
                        minValue.text = newMinValue;
                    }
                    else if (altMinValue)
                    {
                        altMinValue.text = newMinValue;
                    }
                }

                string newMaxValue = manager.ReturnNewMaxValue(unity_ID, bIsVirtual);
                
                if (newValue != "NID")
                {
                    if (maxValue)
                    {
                        maxValue.text = newMaxValue;
                    }
                    else if (altMaxValue)
                    {
                        altMaxValue.text = newMaxValue;
                    }
                }


                // Off state is detected by comparing strings. With min text "5" and value "5",
                // SetToOff runs after the value text has been written.
                if (b_canBeOff)
                {
                    if (newValue.Equals(newMinValue) || newValue.Equals(newMaxValue) || newValue.Equals("OFF"))
                    {
                        SetToOff();
                    }
                    else
                    {
                        SetToOn();
                    }
                }
            }
        }

        else
        {
            if (manager.IsParamActive(unity_ID, bIsVirtual))
            {
                int newEnumValue = manager.ReturnNewEnumValue(unity_ID, bIsVirtual);
                // -1 means the manager has no enum value; the icon keeps its current state.
                if (newEnumValue == -1)
                {
                    return;
                }
                ref_iconEnumerator.ConvertEnumToValue(newEnumValue);
            }
        }

    }

    [SerializeField]
    private Image img_off;

    /// <summary>
    /// Other layouts need nothing here because ChangeValueText rewrites the value text on every
    /// refresh before this is called.
    /// </summary>
    void SetToOn()
    {
        if (ApplicationManager.Instance.isC6)
        {
            img_off.enabled = false;
        }
    }

    /// <summary>
    /// On C6 an overlay image marks off; otherwise the freshly written value text is replaced with
    /// "Off", using altValue when Value is unassigned.
    /// </summary>
    void SetToOff()
    {
        if (ApplicationManager.Instance.isC6)
        {
            img_off.enabled = true;
        }

        else if (Value)
        {
            Value.text = "Off";
        }
        else
        {
            altValue.text = "Off";
        }
    }

    void CheckStringOffImages(string off, Image check)
    {

    }

    /// <summary>
    /// On the first call where a tri exists and no DynamicLimitView does, two orange copies of the
    /// triangle are built at 1.2x scale. Their TriView is destroyed at once so they do not act as
    /// triangles, and they are handed to DynamicLimitView and ActiveStateSpriteSwap. After that,
    /// each refresh shows a dot only while the manager reports an active dynamic limit, then
    /// positions it.
    /// </summary>
    private void UpdateDots(DummyParamSingletonsModeManager manager)
    {
        if (!dynLimView && tri)
        {
            Color _orange = new Color();
            ColorUtility.TryParseHtmlString("#FF9900FF", out _orange);
            dynLimView = gameObject.AddComponent<DynamicLimitView>();
            ActiveStateSpriteSwap ass = GetComponent<ActiveStateSpriteSwap>();
            GameObject newMin = Instantiate(tri, this.transform);
            dynLimView.minDot = newMin;
            DestroyImmediate(newMin.GetComponent<TriView>());
            newMin.GetComponent<Image>().color = _orange;
            newMin.name = "min";
            newMin.transform.localScale *= 1.2f;
            GameObject newMax = Instantiate(tri, this.transform);
            dynLimView.maxDot = newMax;
            DestroyImmediate(newMax.GetComponent<TriView>());
            newMax.GetComponent<Image>().color = _orange;
            newMax.name = "max";
            newMax.transform.localScale *= 1.2f;
            ass.DynMinLim = newMin.GetComponent<Image>();
            ass.DynMaxLim = newMax.GetComponent<Image>();
        }
        if (dynLimView != null)
        {
            if (manager.IsParamActive(unity_ID, bIsVirtual))
            {
                if (dynLimView.maxDot != null)
                {
                    hasDynamicMaxLimit = manager.HasActiveDynamicMax(unity_ID, bIsVirtual);
                    // SetActive is called only when the state actually changes.
                    if (dynLimView.maxDot.activeSelf != hasDynamicMaxLimit)
                    {
                        dynLimView.maxDot.SetActive(hasDynamicMaxLimit);
                    }

                    if (hasDynamicMaxLimit)
                    {
                        UpdateMaxDot(manager);
                    }
                }

                if (dynLimView.minDot != null)
                {
                    hasDynamicMinLimit = manager.HasActiveDynamicMin(unity_ID, bIsVirtual);
                    if (dynLimView.minDot.activeSelf != hasDynamicMinLimit)
                    {
                        dynLimView.minDot.SetActive(hasDynamicMinLimit);
                    }

                    if (hasDynamicMinLimit)
                    {
                        UpdateMinDot(manager);
                    }
                }
            }
        }
    }

    /// <summary>
    /// Moves the max dot to the manager's dynamic-max percentage along the control.
    /// </summary>
    void UpdateMaxDot(DummyParamSingletonsModeManager manager)
    {
        if (hasDynamicMaxLimit)
        {
            float percent = manager.ReturnNewDynamicMaxPercent(unity_ID, bIsVirtual);
            dynLimView.MoveMaxLimitWithPercent(percent);
        }
    }

    /// <summary>
    /// Moves the min dot to the manager's dynamic-min percentage along the control.
    /// </summary>
    void UpdateMinDot(DummyParamSingletonsModeManager manager)
    {
        if (hasDynamicMinLimit)
        {
            float percent = manager.ReturnNewDynamicMinPercent(unity_ID, bIsVirtual);
            dynLimView.MoveMinLimitWithPercent(percent);
        }
    }

    /// <summary>
    /// If assigned in the inspector, UpdateDots uses it as is and creates no dots.
    /// </summary>
    public DynamicLimitView dynLimView;
    TriView triScript;

    /// <summary>
    /// The manager percentage, 0 to 100, moves the triangle, and the fill is mapped into
    /// 17.5%–82.5%. For example, 50 gives 0.5, 0 gives 0.175 and 100 gives 0.825; Lerp clamps
    /// values outside the range. The alt bar uses slider min and max instead: min 0, max 20 and
    /// value 5 give 0.25, then 33.75, so fillAmount is 0.3375. The alt bar is updated without the
    /// active check.
    /// </summary>
    void UpdateTriangleWithPercent(DummyParamSingletonsModeManager manager)
    {
        if (triScript != null)
        {
            if (manager.IsParamActive(unity_ID, bIsVirtual))
            {
                float percent = manager.ReturnNewTriPercent(unity_ID, bIsVirtual);
                triScript.MoveTriWithPercent(percent);
                if (img_barFill)
                {
                    float clamped = Mathf.Lerp(17.5f, 82.5f, percent * .01f);
                    img_barFill.fillAmount = clamped * .01f;
                }
            }
        }

        if (img_altBarFill)
        {
            float maxValue = manager.GetMaxValueFloatForSlider(unity_ID, bIsVirtual);
            float minValue = manager.GetMinValueFloatForSlider(unity_ID, bIsVirtual);
            float curVal = manager.GetEditValueFloat(unity_ID, bIsVirtual);

            float percent = Mathf.InverseLerp(minValue, maxValue, curVal);
            float clamped = Mathf.Lerp(17.5f, 82.5f, percent);
            img_altBarFill.fillAmount = clamped * .01f;
        }
    }

    bool bIsDynamicallyLimited;
    /// <summary>
    /// Set from the mode control in StartCheck, then refreshed from the manager in UpdateDots on
    /// every view update.
    /// </summary>
    bool hasDynamicMaxLimit;
    bool hasDynamicMinLimit;

    ControlledNumberParameter m_CN_Parameter;
    /// <summary>
    /// Name of the monitored parameter whose live value drives the bar's current-value line; left
    /// empty, no subscription is made.
    /// </summary>
    public string sParamCurrentForBar = string.Empty;
    BarView barScript;
    Parameter m_Parameter;

    /// <summary>
    /// Ignores events without VALUE. When the BarView names both a max and a min id, the line is
    /// placed relative to those two parameters; otherwise it is placed relative to this control's
    /// own unity_ID.
    /// </summary>
    void OnBarCurrentParamChange(Parameter sender, ParameterEvents events)
    {
        DummyParamSingletonsModeManager manager = VentilatorLogic.Instance.SingletonsModeManager;
        if (events.contains(ParameterEvents.VALUE))
        {
            if (barScript.unity_ID_Max != string.Empty && barScript.unity_ID_Max != null && barScript.unity_ID_Min != string.Empty && barScript.unity_ID_Min != null)
            {
                float val = m_Parameter.GetCurrentValueFloat();
                float pos = manager.CurrentValPercentPositionTwoIDs(val, barScript.unity_ID_Max, barScript.unity_ID_Min, bIsVirtual);
                barScript.SetCurrentValText(m_Parameter.GetCurrentValueString());
                barScript.MoveCurrentValueLine(pos);
            }
            else
            {
                float val = m_Parameter.GetCurrentValueFloat();
                float pos = manager.CurrentValPercentPositionOneID(val, unity_ID, bIsVirtual);
                barScript.SetCurrentValText(m_Parameter.GetCurrentValueString());
                barScript.MoveCurrentValueLine(pos);
            }
        }
    }

    /// <summary>
    /// Uses the same split as OnBarCurrentParamChange: a BarView naming both ids has its limits
    /// computed from that pair, otherwise from unity_ID.
    /// </summary>
    void UpdateBarWithPercent(DummyParamSingletonsModeManager manager)
    {
        if (barScript != null)
        {
            if (barScript.unity_ID_Max != string.Empty && barScript.unity_ID_Max != null && barScript.unity_ID_Min != string.Empty && barScript.unity_ID_Min != null)
            {
                float maxval = manager.ReturnNewBarMaxWithUnityIds(barScript.unity_ID_Max, barScript.unity_ID_Min, bIsVirtual);
                float minval = manager.ReturnNewBarMinWithUnityIds(barScript.unity_ID_Min, barScript.unity_ID_Max, bIsVirtual);
                barScript.MoveMaxBarPercent(maxval, 10f);
                barScript.MoveMinBarPercent(minval);


            }
            else
            {
                float maxval = manager.ReturnNewBarMaxPercent(unity_ID, bIsVirtual);
                float minval = manager.ReturnNewBarMinPercent(unity_ID, bIsVirtual);
                barScript.MoveMaxBarPercent(maxval, 10f);
                barScript.MoveMinBarPercent(minval);
            }
        }
    }

    [SerializeField]
    Color col_enabled = Color.black;
    [SerializeField]
    Color col_disabled = Color.grey;

    /// <summary>
    /// Looks up the Value, Min and Max texts by exact child name only when they are unassigned; any
    /// not found stay null and are skipped. The alt TextMeshPro texts are not recoloured here.
    /// </summary>
    public void ToggleEnabled(bool isEnabled)
    {
        if (!Value)
        {
            Value = GetComponentsInChildren<Text>().ToList().Find(txt => txt.name.Equals("Value"));
        }
        if (!minValue)
        {
            minValue = GetComponentsInChildren<Text>().ToList().Find(txt => txt.name.Equals("Min"));
        }
        if (!maxValue)
        {
            maxValue = GetComponentsInChildren<Text>().ToList().Find(txt => txt.name.Equals("Max"));
        }

        if (isEnabled)
        {
            if (Value) { Value.color = col_enabled; }
            if (minValue) { minValue.color = col_enabled; }
            if (maxValue) { maxValue.color = col_enabled; }
            foreach (IdText idText in idTexts)
            {
                if (idText.T)
                {
                    idText.T.color = col_enabled;
                }
            }
        }

        else
        {
            if (Value) { Value.color = col_disabled; }
            if (minValue) { minValue.color = col_disabled; }
            if (maxValue) { maxValue.color = col_disabled; }
            foreach (IdText idText in idTexts)
            {
                if (idText.T)
                {
                    idText.T.color = col_disabled;
                }
            }
        }
    }
}
