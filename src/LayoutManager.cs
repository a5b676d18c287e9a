/*
 * Splits a screen area into numbered display fields and manages what each field shows: waveform
 * curves, loops, trends and four kinds of full-panel tab (lung, settings, monitoring and ASV
 * graph). Each two-field GraphicPanel of the chosen LayoutType yields an upper field at an odd
 * position and its lower partner at the next even one. Clicking any field, loop, trend or tab goes
 * through FieldClicked, which sets selectedField and snapshots the pair's content into
 * curDisplayObj. The Create methods then fill the selected pair or a given position and record
 * what they placed in dictionaries keyed by field position; loops, trends and tabs hide both
 * fields of their pair and carry a button mapped to the upper field. Switching layouts either
 * rebuilds from those dictionaries by position number or, with saved layouts enabled, stores them
 * per layout index and refills from the saved copy, while a tab rebuilt elsewhere sends what it
 * covered back to its old place through SendPanelToPos.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

public class LayoutManager : MonoBehaviour
{
    /// <summary>
    /// Snapshot of what the last clicked field pair held, built by CreateDisplayObject inside
    /// FieldClicked. SendPanelToPos replays it at a tab's former position when the tab moves.
    /// FieldClicked sets it to null for fields that only allow waveforms.
    /// </summary>
    public DisplayObject curDisplayObj = new DisplayObject();
    /// <summary>
    /// Filled by CreateASVGraph with whatever occupied the pair before the ASV graph took it.
    /// ChangeOptionsOnMode reads only its panelString to decide which tab to put back when the mode
    /// stops being ASV.
    /// </summary>
    public DisplayObject displayObjReplacedByASV = new DisplayObject();
    /// <summary>
    /// Activated at the end of every FieldClicked call when it is assigned.
    /// </summary>
    public GameObject fieldContentSelector;
    /// <summary>
    /// Prefabs handed to the MakeLungTest component of each tab: gLung for the dynamic lung,
    /// gCheckSettings for the settings tab, gMonitoring for the monitoring tab and gASVGraph for
    /// the ASV graph.
    /// </summary>
    public GameObject gLung;
    public GameObject gCheckSettings;
    public GameObject gMonitoring;
    public GameObject gASVGraph;
    /// <summary>
    /// Instantiated for trends built from an IMonitorTrend. Every CreateTrendObject overload
    /// returns early when it is null, including the ParamFacade overloads, which instantiate
    /// gTrendFacade instead.
    /// </summary>
    public GameObject gTrend;
    /// <summary>
    /// Instantiated for empty trend panels built from ParamFacade arrays; an EmptyTrendUI is added
    /// when the prefab carries none.
    /// </summary>
    public GameObject gTrendFacade;
    /// <summary>
    /// SelectLayout activates it only for layout index 3 and deactivates it for every other valid
    /// index.
    /// </summary>
    public GameObject gBigLung;
    /// <summary>
    /// Instantiated as the background object of each loop display; a RectTransform is added when
    /// the prefab has none.
    /// </summary>
    public GameObject gLoopBackground;
    /// <summary>
    /// Tint for every field's RawImage, applied when fields are built and again whenever CleanField
    /// empties a field.
    /// </summary>
    public Color fieldBackgroundColor;
    /// <summary>
    /// Current trigger triangle colour, switched between the two colours below by
    /// SetPressureTrigger and SetFlowTrigger.
    /// </summary>
    public Color triggerTriColor;
    public Color flowTrigColor;
    public Color pressureTrigColor;
    /// <summary>
    /// This material and the curve, loop, trend and PV drawing settings below are only stored in
    /// this class; none of its methods reads them.
    /// </summary>
    public Material LineMaterial;
    public RectTransform Curve_NameYAxis;
    public RectTransform Curve_ExtraValueYAxis;
    public RectTransform Curve_LabelXAxis;
    public RectTransform Curve_LabelYAxis;
    public RectTransform Curve_UnitXAxis;
    public RectTransform Curve_UnitYAxis;
    public Vector2 PositionCurveName_TL;
    public Vector2 PositionCurveExtraValue_TL;
    public Vector2 PositionCurveUnitY_TL;
    public Vector2 PositionCurveUnitX_BR;
    public Vector2 PositionCurveTopLeft_TL;
    public Vector2 PositionCurveBottomRight_BR;
    public float DeltaCurveLabelY;
    public float DeltaCurveLabelX;
    public float ExtraDrawWidth;
    public float ExtraDrawHeight;
    public float AxisLineLength;
    [Space]
    [Header("• LOOP Variables ")]
    public RectTransform Loop_NameYAxis;
    public RectTransform Loop_LabelYAxis;
    public RectTransform Loop_LabelXAxis;
    public RectTransform Loop_NameXAxis;
    public RectTransform Loop_UnitXAxis;
    public RectTransform Loop_UnitYAxis;
    public Vector2 PositionLoopNameY_TL;
    public Vector2 PositionLoopNameX_TL;
    public Vector2 PositionLoopUnitY_TL;
    public Vector2 PositionLoopUnitX_BR;
    public Vector2 PositionLoopTopLeft_TL;
    public Vector2 PositionLoopBottomRight_BR;
    public float DeltaLoopLabelY;
    public float DeltaLoopLabelX;
    public float ExtraLoopDrawWidth;
    public float ExtraLoopDrawHeight;
    public float f_bottomOffsetY;
    public float AxisLoopLineLength;
    [Space]
    [Header("• TREND Variables ")]
    public float DeltaTrendLabelY;
    public float DeltaTrendLabelX;
    public float ExtraTrendDrawWidth;
    public float ExtraTrendDrawHeight;
    public float ExtraTrendXAxis;
    public float f_PVextraCurveDrawWidth;
    public float f_PVextraCurveDrawHeight;
    public float f_PVaxisLineLength;
    public float f_PVbottomOffsetY;
    public float f_PVdeltaLabelX;
    public float f_PVdeltaLabelY;
    /// <summary>
    /// Both freeze offsets default to 120 in code; values saved in the Inspector take precedence
    /// over these initialisers.
    /// </summary>
    public float f_freezeCurveTimeXOffset = 120;
    public float f_freezeCurveTimeXHalfOffset = 120;
    [Space]
    [Header("• PV CURVE Variables ")]
    public Vector2 v2_PVpositionTL = Vector2.zero;
    public Vector2 v2_PVpositionBR = Vector2.zero;
    public Vector2 v2_PVpositionUnitY_TL = Vector2.zero;
    public Vector2 v2_PVpositionNameY_TL = Vector2.zero;
    public RectTransform rect_PVnameXAxis;
    public RectTransform rect_PVunitXAxis;
    public RectTransform rect_PVlabelXAxis;
    public RectTransform rect_PVnameYAxis;
    public RectTransform rect_PVunitYAxis;
    public RectTransform rect_PVlabelYAxis;

    //local referneces
    private List<GraphButton> graphButtons = new List<GraphButton>();
    /// <summary>
    /// Pending render-texture copies queued by StoreNewTextureDuo and consumed, one matching id per
    /// call, by CopyRenderToTarget.
    /// </summary>
    private List<TexturesDuo> list_texturesDuo = new List<TexturesDuo>();

    [Space]
    public RectTransform MainArea;
    /// <summary>
    /// Looked up with FindObjectOfType on first use when left unassigned; trends restored by
    /// position are created through it.
    /// </summary>
    public TrendManager myTrendManager;
    /// <summary>
    /// Looked up the same way in LoadDefaultIntoSaves when unassigned; it resolves default curve
    /// and loop ids into CurveBuffers.
    /// </summary>
    public CurveManager myCurveManager;
    /// <summary>
    /// Indexed by layout number. Start builds index 1, SelectLayout accepts any index in range, and
    /// LoadDefaultIntoSaves reads DefLayoutForC6 from the same index.
    /// </summary>
    public LayoutType[] AvailableLayouts;
    //For keeping track of all curvebuffers created
    public int i_curveID = 0;
    /// <summary>
    /// Incremented once per Update call, so it counts frames since this component started updating.
    /// </summary>
    public int i_frameCountDisplay = 0;
    /// <summary>
    /// Field position to Field, starting at 1. Each two-field GraphicPanel adds an upper field at
    /// an odd key and its lower partner at the next even key, so the second such panel gives keys 3
    /// and 4.
    /// </summary>
    private Dictionary<int, Field> positionToField = new Dictionary<int, Field>();
    /// <summary>
    /// Every clickable object's Button to its Field. Plain fields map to themselves; loop, trend
    /// and tab buttons map to the upper field of the pair they cover, so clicking them selects that
    /// upper field.
    /// </summary>
    public Dictionary<Button, Field> buttonToField = new Dictionary<Button, Field>();
    /// <summary>
    /// Saved-layout key under which SelectLayout stores the current arrangement before switching;
    /// the keyed CreateLayout updates it to the layout just built.
    /// </summary>
    private int iLastLayoutPos = 1;
    /// <summary>
    /// Last index SelectLayout received while ref_changeCurTiming was set; it picks which time
    /// options the dropdown lists.
    /// </summary>
    public int i_currentLayout = 1;
    /// <summary>
    /// Per-layout snapshots of tab positions, curves, loops and trends, used only on the
    /// bC6WithSavedLayouts path and seeded by LoadDefaultIntoSaves.
    /// </summary>
    private Dictionary<int, SavedLayouts> SavedLayoutsDict = new Dictionary<int, SavedLayouts>();
    private Field selectedField;
    /// <summary>
    /// Waveform buffer currently shown at each field position, upper or lower. Entries are dropped
    /// when the field is cleaned or covered by a loop, trend or tab, and the plain CreateLayout
    /// redraws the remaining ones at the same position numbers.
    /// </summary>
    private Dictionary<int, CurveBuffer> fieldPosToCurrentCurveBuffer = new Dictionary<int, CurveBuffer>();
    /// <summary>
    /// Loop buffer pair, vertical as Key and horizontal as Value, keyed by the upper position of
    /// the pair it covers. The plain CreateLayout keeps these entries so loops can be rebuilt after
    /// the fields are recreated.
    /// </summary>
    private Dictionary<int, KeyValuePair<CurveBuffer, CurveBuffer>> fieldPosToCurrentCurveBufferPair = new Dictionary<int, KeyValuePair<CurveBuffer, CurveBuffer>>();
    /// <summary>
    /// Loop background GameObject per upper position; it is destroyed together with the pair entry
    /// whenever the loop is replaced or removed.
    /// </summary>
    private Dictionary<int, GameObject> fieldPosToLoopGameObject = new Dictionary<int, GameObject>();
    /// <summary>
    /// Trend GameObject per upper position, created by the CreateTrendObject overloads.
    /// </summary>
    private Dictionary<int, GameObject> fieldPositionToTrendGameObject = new Dictionary<int, GameObject>();
    /// <summary>
    /// Time range handed to each new TrendUI; changed only through SetTrendTimeRange.
    /// </summary>
    private float trendTimeRange = 3600f;
    /// <summary>
    /// Trend manager array index per field position, recorded through IDTrendByArrayPosWith and
    /// copied into display snapshots and saved layouts.
    /// </summary>
    private Dictionary<int, int> fieldPositionToTrendArrayPosition = new Dictionary<int, int>();
    /// <summary>
    /// First TrendUI created for each combined parameter id; later trends with the same id take its
    /// value lists. Nothing in this class removes entries.
    /// </summary>
    private Dictionary<string, TrendUI> myTrendUIs = new Dictionary<string, TrendUI>();
    private List<TrendUI> allTrendUIs = new List<TrendUI>();
    /// <summary>
    /// Shown by FieldClicked only when the clicked field has DynamicLungAvailable, hidden
    /// otherwise.
    /// </summary>
    public GameObject WaveFormOffButton;
    /// <summary>
    /// Chooses the saved-layout path in SelectLayout: store the current arrangement under the
    /// previous layout's key, then rebuild from the new layout's saved copy.
    /// </summary>
    public bool bC6WithSavedLayouts;
    /// <summary>
    /// Time dropdown helper read by SelectLayout and by the positional CreateCurveDisplay; the
    /// latter uses it without a null check, so it must be assigned before curves are created by
    /// position.
    /// </summary>
    public ChangeCurveTiming ref_changeCurTiming;
    //Buttons
    public ParamKeyToLabel[] allParamsToLabelIds;//contains all Str, to change
    /// <summary>
    /// Upper field position where each tab was last created, keyed by lung, settings, asvgraph or
    /// monitoring. Entries are only overwritten and never removed, so lookups also check that the
    /// tab's Button still exists before trusting one.
    /// </summary>
    private Dictionary<string, int> CreatePanelFromUpperPos = new Dictionary<string, int>();
    /// <summary>
    /// The live tab buttons, each null while its tab is not shown. Each button sits on the tab's
    /// own GameObject, so destroying the button's GameObject removes the whole tab.
    /// </summary>
    public Button LungButton;
    public Button SettingsButton;
    public Button ASVButton;
    public Button MonitoringButton;
    public Button btn_selectLung;
    public Button btn_selectVentStatus;
    public Button btn_selectASV;
    public Button btn_selectMonitoring;

    void Start()
    {
        // Subscribed here and removed in OnDestroy, so a mode change can take down the ASV graph
        // while this component lives.
        EventSystemExtension.ModeChange.AddListener(ChangeOptionsOnMode);
        // Builds layout index 1 without saves, so AvailableLayouts needs at least two entries;
        // this matches the initial iLastLayoutPos and i_currentLayout of 1.
        CreateLayout(AvailableLayouts[1]);
        // Default tabs: lung on the pair starting at field 3 and settings on the pair starting at
        // field 5, each only if the layout produced that field.
        if (positionToField.ContainsKey(3))
        {
            CreateDynamicLung(3);
        }
        if (positionToField.ContainsKey(5))
        {
            CreateSettingsTab(5);
        }
    }

    #region public Methods and delegates

    public Field SelectedField
    {
        get { return selectedField; }
    }

    void Update()
    {
        i_frameCountDisplay++;
        // GetKey is true on every frame the key is held, so the time-scale event fires each frame
        // rather than once per press.
        if (UnityEngine.Input.GetKey(KeyCode.Keypad4))
        {
            EventSystemExtension.TriggerChangeTimeScale(4f);
        }
    }

    /// <summary>
    /// returns 2 bools, 1st for a curve at position 1, 2 or 3 or 4, 2nd for a curve at position 5, 6, 7, or 8
    /// </summary>
    /// <returns></returns>
    public bool[] GetHalfCurvesPositions()
    {
        // Walks keys 1 to Count and reports whether any waveform sits at positions 1 to 4 and
        // whether any sits above 4, leaving early once both are found. Example: curves only at 2
        // and 6 give {true, true}; a curve only at 5 gives {false, true}. The walk relies on keys
        // running from 1 without gaps, as CreateLayout numbers them.
        bool bUpper = false;
        bool bLower = false;
        for (int i = 1; i <= positionToField.Count; i++)
        {
            // Unity's implicit bool conversion treats an absent or destroyed CurveDisplay as
            // false.
            if (positionToField[i].currentCD)
            {
                if (i.Equals(1) || i.Equals(2) || i.Equals(3) || i.Equals(4))
                {
                    bUpper = true;
                    if (bLower)
                    {
                        break;
                    }
                }
                else
                {
                    bLower = true;
                    if (bUpper)
                    {
                        break;
                    }
                }
            }
        }
        return new bool[2] { bUpper, bLower };
    }

    public void StoreNewTextureDuo(RenderTexture rendToStore, Texture2D textureToStore, int curveId)
    {
        // Stays queued until CopyRenderToTarget is called with the same curve id.
        list_texturesDuo.Add(new TexturesDuo(rendToStore, textureToStore, curveId));
    }

    public void CopyRenderToTarget(int curveID)
    {
        // Only the first queued entry with this id is copied and then removed; with no match
        // nothing happens.
        TexturesDuo myDuo = list_texturesDuo.Find(val => val.id.Equals(curveID));
        if (myDuo != null)
        {
            // Graphics.CopyTexture needs the two textures to have compatible sizes and formats.
            Graphics.CopyTexture(myDuo.rend, myDuo.targetTexture);
            list_texturesDuo.Remove(myDuo);
        }
    }

    void OnDestroy()
    {
        EventSystemExtension.ModeChange.RemoveListener(ChangeOptionsOnMode);
    }

    public void ChangeOptionsOnMode()
    {
        // Acts only when the active mode's name is no longer ASV and an ASV graph exists: the
        // graph is removed, both fields of its pair are shown again, and a tab is put back at that
        // upper position.
        if (VentilatorLogic.Instance.parameterLogic.ActiveVentilationMode.name != "ASV"
            && ASVButton != null)
        {
            // The position is read before the mapping is removed; the ASV button maps to the upper
            // field of its pair.
            int asvPos = buttonToField[ASVButton].position;
            buttonToField.Remove(ASVButton);
            int second = asvPos + 1;
            positionToField[asvPos].rt.gameObject.SetActive(true);
            positionToField[second].rt.gameObject.SetActive(true);
            Destroy(ASVButton.gameObject);
            ASVButton = null;

            // The replacement prefers the tab the ASV graph displaced; if that tab already exists
            // elsewhere, another absent tab is created instead, and nothing is created when all
            // three exist. Example: ASV replaced settings, settings now lives elsewhere and lung
            // exists too, so monitoring is created here if absent. When ASV replaced a curve,
            // loop, trend or empty pair, panelString is empty and the default branch logs instead.
            if (displayObjReplacedByASV != null)
            {
                switch (displayObjReplacedByASV.panelString)
                {
                    case "lung":
                        // Lung case: recreate the lung if it is gone; otherwise fall back to
                        // settings, then monitoring.
                        if (LungButton)
                        {
                            if (SettingsButton)
                            {
                                if (!MonitoringButton)
                                {
                                    CreateMonitoringTab(asvPos);
                                }
                            }
                            else
                            {
                                CreateSettingsTab(asvPos);
                            }
                        }
                        else
                        {
                            CreateDynamicLung(asvPos);
                        }
                        break;
                    case "settings":
                        // Settings case: settings first, then lung, then monitoring.
                        if (SettingsButton)
                        {
                            if (LungButton)
                            {
                                if (!MonitoringButton)
                                {
                                    CreateMonitoringTab(asvPos);
                                }
                            }
                            else
                            {
                                CreateDynamicLung(asvPos);
                            }
                        }
                        else
                        {
                            CreateSettingsTab(asvPos);
                        }
                        break;
                    case "monitoring":
                        // Monitoring case: monitoring first, then lung, then settings.
                        if (MonitoringButton)
                        {
                            if (LungButton)
                            {
                                if (!SettingsButton)
                                {
                                    CreateSettingsTab(asvPos);
                                }
                            }
                            else
                            {
                                CreateDynamicLung(asvPos);
                            }
                        }
                        else
                        {
                            CreateMonitoringTab(asvPos);
                        }
                        break;
                    default:
                        Debug.LogError("Couldn't restore previous graph: " + displayObjReplacedByASV.panelString);
                        break;
                }
            }
        }
    }
    #endregion

    #region field handling - GUI Interaction Handling

    /// <summary>
    /// Called whenever a field is clicked, deals with creating all necessary things for modifiable fields, e.g. in-/decrement buttons and storing the current clicked field
    /// </summary>
    public void FieldClicked(Button b)
    {
        // Outside the isC6 case, mainModeManager.CloseAll runs first whenever that manager exists.
        if (!ApplicationManager.Instance.isC6)
        {
            if (ApplicationManager.Instance.mainModeManager)
            {
                ApplicationManager.Instance.mainModeManager.CloseAll();
            }
        }
        // The button must be registered in buttonToField, which each Create method here does for
        // the buttons it adds.
        selectedField = buttonToField[b];
        if (!selectedField.IsOnlyWaveformAvailable())
        {
            // The whole pair is snapshotted from its upper position, since curves, loops, trends
            // and tabs are all keyed by the upper field. Example: clicking lower field 4 snapshots
            // the pair 3 and 4 from key 3.
            int allPos = selectedField.position;
            if (!selectedField.top)
            {
                allPos -= 1;
            }
            if (positionToField.ContainsKey(allPos))
            {
                CreateDisplayObject(allPos);
            }
        }
        else
        {
            // Waveform-only fields get no snapshot, so curDisplayObj stays null until a field
            // allowing more is clicked.
            curDisplayObj = null;
        }
        if (selectedField.DynamicLungAvailable)
        {
            if (WaveFormOffButton != null)
            {
                WaveFormOffButton.SetActive(true);
            }
        }
        else
        {
            if (WaveFormOffButton != null)
            {
                WaveFormOffButton.SetActive(false);
            }
        }
        if (fieldContentSelector != null)
        {
            fieldContentSelector.SetActive(true);
        }
    }

    public void CreateDisplayObject(int upPos)
    {
        // Builds a DisplayObject for the pair starting at upPos from the current dictionaries:
        // upper and lower curves, the loop pair, the trend index, and the name of any tab
        // remembered at upPos whose button still exists. The result replaces curDisplayObj and is
        // what SendPanelToPos recreates elsewhere.
        DisplayObject newDispObj = new DisplayObject();
        if (fieldPosToCurrentCurveBuffer.ContainsKey(upPos))
        {
            newDispObj.cbTOP = fieldPosToCurrentCurveBuffer[upPos];
        }
        if (fieldPosToCurrentCurveBuffer.ContainsKey(upPos + 1))
        {
            newDispObj.cbBOT = fieldPosToCurrentCurveBuffer[upPos + 1];
        }
        if (fieldPosToCurrentCurveBufferPair.ContainsKey(upPos))
        {
            newDispObj.cbVERTICAL = fieldPosToCurrentCurveBufferPair[upPos].Key;
            newDispObj.cbHORIZONTAL = fieldPosToCurrentCurveBufferPair[upPos].Value;
        }
        if (fieldPositionToTrendArrayPosition.ContainsKey(upPos))
        {
            newDispObj.trend = fieldPositionToTrendArrayPosition[upPos];
        }
        // A stale CreatePanelFromUpperPos entry is ignored when its button is null.
        foreach (string panelStr in CreatePanelFromUpperPos.Keys)
        {
            if (upPos == CreatePanelFromUpperPos[panelStr])
            {
                Button targetBtn = null;
                switch (panelStr)
                {
                    case "lung":
                        targetBtn = LungButton;
                        break;
                    case "settings":
                        targetBtn = SettingsButton;
                        break;
                    case "asvgraph":
                        targetBtn = ASVButton;
                        break;
                    case "monitoring":
                        targetBtn = MonitoringButton;
                        break;
                    default:
                        break;
                }
                if (targetBtn)
                {
                    newDispObj.panelString = panelStr;
                }
            }
        }
        curDisplayObj = newDispObj;
    }

    public void WaveFormOff()
    {
        // Clears the selected field. When it is an upper field covered by a tab, loop or trend,
        // ChangeFromPanel removes that cover first, and the selection then moves to the lower
        // field through FieldClicked so the next choice lands below.
        if (selectedField != null)
        {
            bool rememberChangedPanel = false;
            if (selectedField.top)
            {
                rememberChangedPanel = ChangeFromPanel();
            }
            // Cleaning comes after ChangeFromPanel because that call may have moved selectedField
            // to the upper field of the removed cover.
            CleanField(selectedField);
            if (rememberChangedPanel && positionToField.ContainsKey(selectedField.position + 1))
            {
                selectedField = positionToField[selectedField.position + 1];
                foreach (Button btn in buttonToField.Keys)
                {
                    if (buttonToField[btn] == selectedField)
                    {
                        FieldClicked(btn);
                    }
                }
            }

            // If the upper field stayed selected and is now empty, the lower curve becomes
            // eligible for the trigger triangle; CheckTrigAvailable with an even position grants
            // it when the upper field holds no curve.
            if (selectedField.top)
            {
                int bottomPos = selectedField.position + 1;
                if (positionToField.ContainsKey(bottomPos) && positionToField[bottomPos].currentCD != null)
                {
                    CheckTrigAvailable(positionToField[bottomPos].currentCD, bottomPos);
                }
            }
        }
    }

    /// <summary>
    /// Copies the pressure colour into triggerTriColor; nothing else is updated here.
    /// </summary>
    public void SetPressureTrigger()
    {
        triggerTriColor = pressureTrigColor;
    }

    public void SetFlowTrigger()
    {
        triggerTriColor = flowTrigColor;
    }

    /// <summary>
    /// Keeps at most one trigger triangle per pair, preferring the upper curve. Example: a curve
    /// placed at 3 shows its triangle and turns off the one at 4; a curve placed at 4 shows it only
    /// while field 3 holds no curve.
    /// </summary>
    private void CheckTrigAvailable(CurveDisplay cd, int position)
    {
        //odd number = top -> can show
        int parity = position % 2;
        if (parity == 1)
        {
            cd.bCanShowTriggerTri = true;
            int bottomPos = position + 1;
            if (positionToField.ContainsKey(bottomPos) && positionToField[bottomPos].currentCD != null)
            {
                positionToField[bottomPos].currentCD.bCanShowTriggerTri = false;
            }
        }
        // even = bot -> dont
        else
        {
            int topPos = position - 1;
            // If the upper position is not a field, the flag on cd is left unchanged.
            if (positionToField.ContainsKey(topPos))
            {
                //if another curve is already attached above, it shows the trigger instead
                if (positionToField[topPos].currentCD != null)
                {
                    positionToField[topPos].currentCD.bCanShowTriggerTri = true;
                    cd.bCanShowTriggerTri = false;
                }
                else
                {
                    cd.bCanShowTriggerTri = true;
                }
            }
        }
    }
    #endregion

    #region layout manipulation

    /// <summary>
    /// Switches to AvailableLayouts[iLayoutNum] and ignores out-of-range indices. The dropdown's
    /// time options are rebuilt first from the layout index and the isC6 flag, keeping the current
    /// choice where possible, then the layout is rebuilt directly or through the saved-layout path.
    /// </summary>
    public void SelectLayout(int iLayoutNum)
    {
        if (iLayoutNum > -1 && iLayoutNum < AvailableLayouts.Length)
        {

            if (ref_changeCurTiming)
            {
                // The Dropdown reference is fetched lazily from the helper's own GameObject.
                if (ref_changeCurTiming.MyDropDown == null)
                {
                    ref_changeCurTiming.MyDropDown = ref_changeCurTiming.gameObject.GetComponent<Dropdown>();
                }
                this.i_currentLayout = iLayoutNum;
                // The shown time text is read before ClearOptions so the previous choice can be
                // looked up in the new list.
                string chosenTimeOption = ref_changeCurTiming.TimeText.text;
                switch (this.i_currentLayout)
                {
                    // Layout 0 lists the longer times; a choice absent from the new list is mapped
                    // to its nearest entry.
                    case 0:
                        ref_changeCurTiming.MyDropDown.ClearOptions();
                        if (ApplicationManager.Instance.isC6)
                        {
                            ref_changeCurTiming.MyDropDown.AddOptions(new List<string>
                            { "11 s","22 s", "33 s", "66 s","MessedUpContent" });
                            // 5.5 s is absent from this list, so timing moves to 11 and index 0,
                            // the 11 s option, is selected.
                            if (chosenTimeOption.Equals("5.5 s"))
                            {
                                ref_changeCurTiming.ChangeTiming(11);
                                ref_changeCurTiming.MyDropDown.value = 0;
                            }
                            else if (chosenTimeOption.Equals("66 s"))
                            {
                                // The list has five entries, so Count - 2 is index 3, the 66 s
                                // option.
                                ref_changeCurTiming.MyDropDown.value = ref_changeCurTiming.MyDropDown.options.Count - 2;
                            }
                            else
                            {
                                // Matched by text; List.Find gives null when nothing matches and
                                // IndexOf then yields -1.
                                int indexOfWantedOption = ref_changeCurTiming.MyDropDown.options.IndexOf(ref_changeCurTiming.MyDropDown.options.Find(opt => { return opt.text.Equals(chosenTimeOption); }));
                                ref_changeCurTiming.MyDropDown.value = indexOfWantedOption;
                            }
                        }
                        else
                        {
                            ref_changeCurTiming.MyDropDown.AddOptions(new List<string>
                            { "7 s", "14 s", "21 s", "28 s", "56 s" });
                            // 3.5 s is absent from this list; timing becomes 7 and index 0, the 7
                            // s option, is selected.
                            if (chosenTimeOption.Equals("3.5 s"))
                            {
                                ref_changeCurTiming.ChangeTiming(7);
                                ref_changeCurTiming.MyDropDown.value = 0;
                            }
                            else if (chosenTimeOption.Equals("56 s"))
                            {
                                // Count - 1 is index 4, the 56 s option.
                                ref_changeCurTiming.MyDropDown.value = ref_changeCurTiming.MyDropDown.options.Count - 1;
                            }
                            else
                            {
                                int indexOfWantedOption = ref_changeCurTiming.MyDropDown.options.IndexOf(ref_changeCurTiming.MyDropDown.options.Find(opt => { return opt.text.Equals(chosenTimeOption); }));
                                ref_changeCurTiming.MyDropDown.value = indexOfWantedOption;
                            }
                        }
                        // RefreshShownValue updates the caption after value was set from code.
                        ref_changeCurTiming.MyDropDown.RefreshShownValue();
                        break;
                    // Layout 1 uses the same lists as layout 0 but only remaps the shortest time,
                    // since 66 s and 56 s are present and found by text.
                    case 1:
                        ref_changeCurTiming.MyDropDown.ClearOptions();
                        if (ApplicationManager.Instance.isC6)
                        {
                            ref_changeCurTiming.MyDropDown.AddOptions(new List<string>
                            { "11 s","22 s", "33 s", "66 s","MessedUpContent" });
                            if (chosenTimeOption.Equals("5.5 s"))
                            {
                                ref_changeCurTiming.ChangeTiming(11);
                                ref_changeCurTiming.MyDropDown.value = 0;
                            }
                            else
                            {
                                int indexOfWantedOption = ref_changeCurTiming.MyDropDown.options.IndexOf(ref_changeCurTiming.MyDropDown.options.Find(opt => { return opt.text.Equals(chosenTimeOption); }));
                                ref_changeCurTiming.MyDropDown.value = indexOfWantedOption;
                            }
                        }
                        else
                        {
                            ref_changeCurTiming.MyDropDown.AddOptions(new List<string>
                            { "7 s", "14 s", "21 s", "28 s", "56 s" });
                            if (chosenTimeOption.Equals("3.5 s"))
                            {
                                ref_changeCurTiming.ChangeTiming(7);
                                ref_changeCurTiming.MyDropDown.value = 0;
                            }
                            else
                            {
                                int indexOfWantedOption = ref_changeCurTiming.MyDropDown.options.IndexOf(ref_changeCurTiming.MyDropDown.options.Find(opt => { return opt.text.Equals(chosenTimeOption); }));
                                ref_changeCurTiming.MyDropDown.value = indexOfWantedOption;
                            }
                        }
                        ref_changeCurTiming.MyDropDown.RefreshShownValue();

                        break;
                    // Layout 2 lists the shorter times and leaves out the longest one.
                    case 2:
                        ref_changeCurTiming.MyDropDown.ClearOptions();
                        if (ApplicationManager.Instance.isC6)
                        {
                            ref_changeCurTiming.MyDropDown.AddOptions(new List<string>
                            { "5.5 s", "11 s","22 s", "33 s","MessedUpContent" });
                            // 66 s is absent here; timing becomes 33 and Count - 2, index 3,
                            // selects the 33 s option.
                            if (chosenTimeOption.Equals("66 s"))
                            {
                                ref_changeCurTiming.ChangeTiming(33);
                                ref_changeCurTiming.MyDropDown.value = ref_changeCurTiming.MyDropDown.options.Count - 2;
                            }
                            else
                            {
                                int indexOfWantedOption = ref_changeCurTiming.MyDropDown.options.IndexOf(ref_changeCurTiming.MyDropDown.options.Find(opt => { return opt.text.Equals(chosenTimeOption); }));
                                ref_changeCurTiming.MyDropDown.value = indexOfWantedOption;
                            }
                        }
                        else
                        {
                            ref_changeCurTiming.MyDropDown.AddOptions(new List<string>
                            { "3.5 s", "7 s", "14 s", "21 s", "28 s" });
                            // 56 s is absent here; timing becomes 28 and Count - 1, index 4,
                            // selects the 28 s option.
                            if (chosenTimeOption.Equals("56 s"))
                            {
                                ref_changeCurTiming.ChangeTiming(28);
                                ref_changeCurTiming.MyDropDown.value = ref_changeCurTiming.MyDropDown.options.Count - 1;
                            }
                            else
                            {
                                int indexOfWantedOption = ref_changeCurTiming.MyDropDown.options.IndexOf(ref_changeCurTiming.MyDropDown.options.Find(opt => { return opt.text.Equals(chosenTimeOption); }));
                                ref_changeCurTiming.MyDropDown.value = indexOfWantedOption;
                            }
                        }
                        ref_changeCurTiming.MyDropDown.RefreshShownValue();
                        break;
                    default:
                        //do nothing
                        break;
                }
            }

            // The current arrangement is saved under the previous layout's key before the new
            // layout is built, and that build then makes iLastLayoutPos the new key; reversing the
            // order would file the old state under the new key.
            if (bC6WithSavedLayouts)
            {
                SaveCurrentLayoutState(iLastLayoutPos);
                CreateLayout(AvailableLayouts[iLayoutNum], iLayoutNum);
            }
            else
            {
                // Without saves, the rebuild carries curves, loops and tabs over by field position
                // number.
                CreateLayout(AvailableLayouts[iLayoutNum]);
            }
            if (iLayoutNum == 3 && gBigLung != null)
            {
                gBigLung.SetActive(true);
            }
            else if (gBigLung != null)
            {
                gBigLung.SetActive(false);
            }
        }
    }

    /// <summary>
    /// delete all existing fields and create all necessary details from the currentLayout object
    /// </summary>
    /// <param name="currentLayout">LayoutType ScrObj, which has the layout which should be created</param>
    private void CreateLayout(LayoutType currentLayout)
    {
        // Tears down and rebuilds all fields from currentLayout while keeping content by position
        // number: remembered curve buffers and loop pairs survive, and each tab is recreated at
        // its old upper position when the new field there permits it. The -1 start values mean the
        // tab was not shown.
        int asvPos = -1;
        int settingsPos = -1;
        int lungPos = -1;
        int monitoringPos = -1;

        //save the data of non lung and non vent
        if (LungButton != null)
        {
            Destroy(LungButton.gameObject);
            // If a tab button exists but its key is absent, TryGetValue writes 0, which matches no
            // field because positions start at 1.
            CreatePanelFromUpperPos.TryGetValue("lung", out lungPos);
        }
        if (SettingsButton != null)
        {
            Destroy(SettingsButton.gameObject);
            CreatePanelFromUpperPos.TryGetValue("settings", out settingsPos);
        }
        if (ASVButton != null)
        {
            Destroy(ASVButton.gameObject);
            CreatePanelFromUpperPos.TryGetValue("asvgraph", out asvPos);
        }
        if (MonitoringButton != null)
        {
            Destroy(MonitoringButton.gameObject);
            CreatePanelFromUpperPos.TryGetValue("monitoring", out monitoringPos);
        }

        // Loop GameObjects are destroyed but fieldPosToCurrentCurveBufferPair keeps its entries so
        // the loops can be rebuilt below.
        foreach (int pos in fieldPosToCurrentCurveBufferPair.Keys)
        {
            if (fieldPosToLoopGameObject.ContainsKey(pos))
            {
                Button btnObj = fieldPosToLoopGameObject[pos].GetComponent<Button>();
                if (btnObj != null && buttonToField.ContainsKey(btnObj))
                {
                    buttonToField.Remove(btnObj);
                }
                Destroy(fieldPosToLoopGameObject[pos]);
                fieldPosToLoopGameObject.Remove(pos);
            }
        }

        // Keys are copied first because the trend dictionary is modified inside the loop.
        List<int> keys = new List<int>();
        //Trend
        keys.AddRange(fieldPositionToTrendGameObject.Keys);
        for (int i = 0; i < keys.Count; i++)
        {
            int pos = keys[i];
            if (fieldPositionToTrendGameObject.ContainsKey(pos))
            {
                Button btnObj = fieldPositionToTrendGameObject[pos].GetComponent<Button>();
                if (btnObj != null && buttonToField.ContainsKey(btnObj))
                {
                    buttonToField.Remove(btnObj);
                }
                Destroy(fieldPositionToTrendGameObject[pos]);
                fieldPositionToTrendGameObject.Remove(pos);
                // The curve entry at a trend's position is dropped so no waveform is redrawn under
                // it.
                if (fieldPosToCurrentCurveBuffer.ContainsKey(pos))
                {
                    fieldPosToCurrentCurveBuffer.Remove(pos);
                }
            }
        }

        // Positions are copied before the field objects are destroyed; both maps are then cleared,
        // so buttons of the old layout no longer select anything.
        List<int> fieldPositions = new List<int>();
        foreach (int key in positionToField.Keys)
        {
            fieldPositions.Add(key);
        }
        for (int i = 0; i < fieldPositions.Count; i++)
        {
            if (positionToField[fieldPositions[i]].rt != null)
            {
                Destroy(positionToField[fieldPositions[i]].rt.gameObject);
            }
        }

        buttonToField.Clear();
        positionToField.Clear();
        List<int> caughtPositions = new List<int>();
        // Numbering restarts at 1 and counts only panels with two fields; a panel without them
        // adds no field and uses no number.
        int count = 1;

        for (int i = 0; i < currentLayout.GraphicPanels.Length; i++)
        {
            GraphicPanel p = currentLayout.GraphicPanels[i];
            if (p.HasTwoFields)
            {
                //always create two fields from the layout panel
                for (int j = 0; j < 2; j++)
                {
                    // j = 0 makes the upper field and j = 1 the lower one.
                    Field f = new Field(p);
                    if (j == 0)
                    {
                        f.top = true;
                    }
                    else
                    {
                        f.top = false;
                    }
                    f.parentGraphicPanel = p;
                    f.Name = "Field " + count;

                    //create GameObject and RectTransfrom
                    GameObject rtObj = new GameObject();
                    rtObj.name = f.Name;
                    RectTransform rt = rtObj.AddComponent<RectTransform>();

                    //subject to change -> MainArea as parent
                    rt.SetParent(MainArea);
                    rt.localPosition = Vector3.zero;
                    rt.localScale = Vector3.one;
                    rt.localRotation = Quaternion.identity;

                    // Top-left pivot and anchors make anchoredPosition the field's top-left
                    // corner, with downward offsets as negative y.
                    rt.pivot = new Vector2(0f, 1f);
                    rt.anchorMin = new Vector2(0f, 1f);
                    rt.anchorMax = new Vector2(0f, 1f);

                    float scaleY = .5f;
                    float posFactor = j * scaleY;

                    // Panel Area is a fraction of MainArea. Example: Area min (0.5, 0.25) and size
                    // 0.5 by 0.5 in an 800 by 600 MainArea give the upper field at (400, -150)
                    // sized 400 by 150, and the lower one at (400, -300), since posFactor adds
                    // half the panel height for j = 1.
                    rt.anchoredPosition = new Vector2(p.Area.min.x * MainArea.rect.width, -(p.Area.min.y + posFactor * p.Area.height) * MainArea.rect.height);
                    rt.sizeDelta = new Vector2(p.Area.width * MainArea.rect.width, p.Area.height * MainArea.rect.height * scaleY);

                    f.rt = rt;
                    // Area is copied after sizing so it reflects the field's final rect.
                    f.Area = rt.rect;

                    RawImage wfLung = rtObj.AddComponent<RawImage>();
                    wfLung.color = fieldBackgroundColor;

                    f.myCurrentImage = wfLung;

                    Button b = rtObj.AddComponent<Button>();
                    // The lambda captures b, so each field's click passes its own button to
                    // FieldClicked.
                    b.onClick.RemoveAllListeners();
                    b.onClick.AddListener(() => { FieldClicked(b); });

                    buttonToField[b] = f;
                    positionToField[count] = f;
                    f.position = count;
                    // A curve remembered at this number is drawn again, even if the new layout
                    // puts that number somewhere else on screen.
                    if (fieldPosToCurrentCurveBuffer.ContainsKey(count) && fieldPosToCurrentCurveBuffer[count] != null)
                    {
                        CreateCurveDisplay(fieldPosToCurrentCurveBuffer[count], count);
                    }
                    // Loop positions are only gathered here and built after the tabs, so a tab
                    // restored at the same position takes precedence.
                    if (fieldPosToCurrentCurveBufferPair.ContainsKey(count))
                    {
                        caughtPositions.Add(count);
                    }
                    count++;
                }
            }
        }

        // Each tab returns only when its old upper position still exists and the field there
        // allows that tab; restoring it removes that pair from the loop list.
        if (lungPos != -1 && positionToField.ContainsKey(lungPos) && positionToField[lungPos].DynamicLungAvailable &&
            positionToField[lungPos] != null && positionToField[lungPos].parentGraphicPanel != null)
        {
            CreateDynamicLung(lungPos);
            if (caughtPositions.Contains(lungPos))
            {
                caughtPositions.Remove(lungPos);
            }
            if (caughtPositions.Contains(lungPos + 1))
            {
                caughtPositions.Remove(lungPos + 1);
            }
        }

        if (settingsPos != -1 && positionToField.ContainsKey(settingsPos) && positionToField[settingsPos].VentStatusAvailable &&
            positionToField[settingsPos] != null && positionToField[settingsPos].parentGraphicPanel != null)
        {
            CreateSettingsTab(settingsPos);
            if (caughtPositions.Contains(settingsPos))
            {
                caughtPositions.Remove(settingsPos);
            }
            if (caughtPositions.Contains(settingsPos + 1))
            {
                caughtPositions.Remove(settingsPos + 1);
            }
        }
        if (asvPos != -1 && positionToField.ContainsKey(asvPos) && positionToField[asvPos].VentStatusAvailable &&
            positionToField[asvPos] != null && positionToField[asvPos].parentGraphicPanel != null)
        {
            CreateASVGraph(asvPos);
            if (caughtPositions.Contains(asvPos))
            {
                caughtPositions.Remove(asvPos);
            }
            if (caughtPositions.Contains(asvPos + 1))
            {
                caughtPositions.Remove(asvPos + 1);
            }
        }
        if (monitoringPos != -1 && positionToField.ContainsKey(monitoringPos) && positionToField[monitoringPos].MonitoringAvailable &&
            positionToField[monitoringPos] != null && positionToField[monitoringPos].parentGraphicPanel != null)
        {
            CreateMonitoringTab(monitoringPos);
            if (caughtPositions.Contains(monitoringPos))
            {
                caughtPositions.Remove(monitoringPos);
            }
            if (caughtPositions.Contains(monitoringPos + 1))
            {
                caughtPositions.Remove(monitoringPos + 1);
            }
        }
        // Remaining loop positions are rebuilt when the field allows loops and both buffers are
        // known.
        foreach (int blockedPos in caughtPositions)
        {
            if (positionToField[blockedPos] != null && positionToField[blockedPos].LoopsAvailable &&
                positionToField[blockedPos].parentGraphicPanel != null && fieldPosToCurrentCurveBufferPair.ContainsKey(blockedPos))
            {
                if (fieldPosToCurrentCurveBufferPair[blockedPos].Key != null)
                {
                    if (fieldPosToCurrentCurveBufferPair[blockedPos].Value != null)
                    {
                        Debug.LogWarning("CREATE LOOP " + fieldPosToCurrentCurveBufferPair[blockedPos].Key.DisplayName + ", " + fieldPosToCurrentCurveBufferPair[blockedPos].Value.DisplayName);
                        CreateLoopDisplay(fieldPosToCurrentCurveBufferPair[blockedPos].Key, fieldPosToCurrentCurveBufferPair[blockedPos].Value, blockedPos);
                    }
                }
            }
        }
    }

    /// <summary>
    /// Saves the Current Arrangement of the Layout
    /// </summary>
    /// <param name="LayoutKey"></param>
    private void SaveCurrentLayoutState(int LayoutKey)
    {
        // Moves the live arrangement into SavedLayoutsDict[LayoutKey] and tears the screen down:
        // tab positions, trend indices, curve buffers and loop pairs are copied, their objects
        // destroyed, each field cleaned and destroyed, and positionToField emptied. Tab positions
        // are reset to -1 first, meaning absent unless a live button supplies one.
        if (!SavedLayoutsDict.ContainsKey(LayoutKey))
        {
            SavedLayoutsDict[LayoutKey] = new SavedLayouts();
        }
        SavedLayoutsDict[LayoutKey].lungPos = -1;
        SavedLayoutsDict[LayoutKey].settingsPos = -1;
        SavedLayoutsDict[LayoutKey].asvPos = -1;
        SavedLayoutsDict[LayoutKey].monitoringPos = -1;
        if (LungButton != null)
        {
            Destroy(LungButton.gameObject);
            CreatePanelFromUpperPos.TryGetValue("lung", out SavedLayoutsDict[LayoutKey].lungPos);
        }
        if (SettingsButton != null)
        {
            Destroy(SettingsButton.gameObject);
            CreatePanelFromUpperPos.TryGetValue("settings", out SavedLayoutsDict[LayoutKey].settingsPos);
        }
        if (ASVButton != null)
        {
            Destroy(ASVButton.gameObject);
            CreatePanelFromUpperPos.TryGetValue("asvgraph", out SavedLayoutsDict[LayoutKey].asvPos);
        }
        if (MonitoringButton != null)
        {
            Destroy(MonitoringButton.gameObject);
            CreatePanelFromUpperPos.TryGetValue("monitoring", out SavedLayoutsDict[LayoutKey].monitoringPos);
        }

        //TREND SAVE

        SavedLayoutsDict[LayoutKey].positionToTrendArrayPosition.Clear();
        // Trend indices are copied and then cleared, so the next layout starts without them.
        foreach (int key in fieldPositionToTrendArrayPosition.Keys)
        {
            SavedLayoutsDict[LayoutKey].positionToTrendArrayPosition[key] = fieldPositionToTrendArrayPosition[key];
        }
        fieldPositionToTrendArrayPosition.Clear();

        SavedLayoutsDict[LayoutKey].positionsToCurveBuffers.Clear();
        // Null buffers are not saved.
        foreach (int key in fieldPosToCurrentCurveBuffer.Keys)
        {
            if (fieldPosToCurrentCurveBuffer.ContainsKey(key))
            {
                if (fieldPosToCurrentCurveBuffer[key] != null)
                {
                    SavedLayoutsDict[LayoutKey].positionsToCurveBuffers[key] = fieldPosToCurrentCurveBuffer[key];
                }
            }
        }
        fieldPosToCurrentCurveBuffer.Clear();
        SavedLayoutsDict[LayoutKey].positionsToCurveBufferPair.Clear();
        // Loop pairs are saved and their objects destroyed in the same pass.
        foreach (int key in fieldPosToCurrentCurveBufferPair.Keys)
        {
            SavedLayoutsDict[LayoutKey].positionsToCurveBufferPair[key] = fieldPosToCurrentCurveBufferPair[key];

            if (fieldPosToLoopGameObject.ContainsKey(key))
            {
                Button btnObj = fieldPosToLoopGameObject[key].GetComponent<Button>();
                if (btnObj != null && buttonToField.ContainsKey(btnObj))
                {
                    buttonToField.Remove(btnObj);
                }
                Destroy(fieldPosToLoopGameObject[key]);
                fieldPosToLoopGameObject.Remove(key);
            }
        }
        fieldPosToLoopGameObject.Clear();
        fieldPosToCurrentCurveBufferPair.Clear();

        List<int> keys = new List<int>();
        //Trend
        keys.AddRange(fieldPositionToTrendGameObject.Keys);
        for (int i = 0; i < keys.Count; i++)
        {
            int pos = keys[i];
            if (fieldPositionToTrendGameObject.ContainsKey(pos))
            {
                Button btnObj = fieldPositionToTrendGameObject[pos].GetComponent<Button>();
                if (btnObj != null && buttonToField.ContainsKey(btnObj))
                {
                    buttonToField.Remove(btnObj);
                }
                Destroy(fieldPositionToTrendGameObject[pos]);
                fieldPositionToTrendGameObject.Remove(pos);
                if (fieldPosToCurrentCurveBuffer.ContainsKey(pos))
                {
                    fieldPosToCurrentCurveBuffer.Remove(pos);
                }
            }
        }

        // CleanField shuts down each CurveDisplay before its field's GameObject is destroyed.
        foreach (int posKey in positionToField.Keys)
        {
            CleanField(positionToField[posKey]);
            Destroy(positionToField[posKey].rt.gameObject);
        }
        positionToField.Clear();

    }

    /// <summary>
    /// Zugriff auf neuer Programm / Ansicht
    /// </summary>
    /// <param name="LayoutKey"></param>
    public void LoadDefaultIntoSaves(int LayoutKey)
    {
        // Seeds the saved slot for a layout index from its DefLayoutForC6 defaults, giving the
        // saved-layout path something to fill. Tab positions are overwritten; curve, loop and
        // trend defaults are written by position on top of existing entries. Curves and loops are
        // skipped when no CurveManager can be found.
        if (AvailableLayouts[LayoutKey].DefLayoutForC6 != null)
        {
            if (!SavedLayoutsDict.ContainsKey(LayoutKey))
            {
                SavedLayoutsDict[LayoutKey] = new SavedLayouts();
            }
            SavedLayoutsDict[LayoutKey].lungPos = AvailableLayouts[LayoutKey].DefLayoutForC6.lungPos;
            SavedLayoutsDict[LayoutKey].settingsPos = AvailableLayouts[LayoutKey].DefLayoutForC6.settingsPos;
            SavedLayoutsDict[LayoutKey].asvPos = AvailableLayouts[LayoutKey].DefLayoutForC6.asvPos;
            SavedLayoutsDict[LayoutKey].monitoringPos = AvailableLayouts[LayoutKey].DefLayoutForC6.monitoringPos;
            //gets Curvebuffers from the curveManager
            if (myCurveManager == null)
            {
                myCurveManager = FindObjectOfType<CurveManager>();
            }
            if (myCurveManager != null)
            {
                if (AvailableLayouts[LayoutKey].DefLayoutForC6.CurvesDefaults != null)
                {
                    for (int k = 0; k < AvailableLayouts[LayoutKey].DefLayoutForC6.CurvesDefaults.Count; k++)
                    {
                        // Example: a default with position 3 stores, under key 3, the buffer the
                        // CurveManager returns for that default's id.
                        SavedLayoutsDict[LayoutKey].positionsToCurveBuffers[AvailableLayouts[LayoutKey].DefLayoutForC6.CurvesDefaults[k].position] = myCurveManager.GetCurveBufferWithID(AvailableLayouts[LayoutKey].DefLayoutForC6.CurvesDefaults[k].idForCurveManager);
                    }
                }
                if (AvailableLayouts[LayoutKey].DefLayoutForC6.LoopsDefaults != null)
                {
                    for (int k = 0; k < AvailableLayouts[LayoutKey].DefLayoutForC6.LoopsDefaults.Count; k++)
                    {
                        SavedLayoutsDict[LayoutKey].positionsToCurveBufferPair[AvailableLayouts[LayoutKey].DefLayoutForC6.LoopsDefaults[k].position] = myCurveManager.GetLoopCurveBufferKeyValPairByID(AvailableLayouts[LayoutKey].DefLayoutForC6.LoopsDefaults[k].idForCurveManager);
                    }
                }
            }
            if (AvailableLayouts[LayoutKey].DefLayoutForC6.TrendsDefaults != null)
            {
                for (int k = 0; k < AvailableLayouts[LayoutKey].DefLayoutForC6.TrendsDefaults.Count; k++)
                {
                    SavedLayoutsDict[LayoutKey].positionToTrendArrayPosition[AvailableLayouts[LayoutKey].DefLayoutForC6.TrendsDefaults[k].position] = AvailableLayouts[LayoutKey].DefLayoutForC6.TrendsDefaults[k].idForTrendManagerArray;
                }
            }
        }
    }

    /// <summary>
    /// create the chosen Layout with its stored Saves
    /// </summary>
    /// <param name="currentLayout"></param>
    /// <param name="SavedLayoutKey"></param>
    private void CreateLayout(LayoutType currentLayout, int SavedLayoutKey)
    {
        // Builds the fields exactly as the plain CreateLayout does but carries no live content
        // over; everything shown afterwards comes from the saved slot. It expects
        // SaveCurrentLayoutState to have already torn down the previous fields.
        Debug.LogWarning("Create Layout 2");
        iLastLayoutPos = SavedLayoutKey;//save it, so you can store it later


        // Stays empty on this path, so the tab checks in FillFromSavedLayout remove nothing from
        // it.
        List<int> caughtPositions = new List<int>();
        int count = 1;
        //CREATE ALL FIELDS
        for (int i = 0; i < currentLayout.GraphicPanels.Length; i++)
        {
            GraphicPanel p = currentLayout.GraphicPanels[i];
            if (p.HasTwoFields)//always create two fields from the layout panel
            {
                for (int j = 0; j < 2; j++)
                {
                    Field f = new Field(p);
                    if (j == 0)
                    {
                        f.top = true;
                    }
                    else
                    {
                        f.top = false;
                    }
                    f.parentGraphicPanel = p;
                    f.Name = "Field " + count;


                    //create GameObject and RectTransfrom
                    GameObject rtObj = new GameObject();
                    rtObj.name = f.Name;
                    RectTransform rt = rtObj.AddComponent<RectTransform>();

                    //subject to change -> MainArea as parent
                    rt.SetParent(MainArea);
                    rt.localPosition = Vector3.zero;
                    rt.localScale = Vector3.one;
                    rt.localRotation = Quaternion.identity;

                    rt.pivot = new Vector2(0, 1);
                    rt.anchorMin = new Vector2(0, 1);
                    rt.anchorMax = new Vector2(0, 1);

                    float scaleY = 0.5f;
                    float posFactor = j * scaleY;

                    // Same geometry as the plain CreateLayout: upper field at the panel's top,
                    // lower field offset by half the panel height.
                    rt.anchoredPosition = new Vector2(p.Area.min.x * MainArea.rect.width, -(p.Area.min.y + posFactor * p.Area.height) * MainArea.rect.height);
                    rt.sizeDelta = new Vector2(p.Area.width * MainArea.rect.width, p.Area.height * MainArea.rect.height * scaleY);

                    f.rt = rt;
                    f.Area = rt.rect;

                    RawImage wfLung = rtObj.AddComponent<RawImage>();
                    wfLung.color = fieldBackgroundColor;

                    f.myCurrentImage = wfLung;

                    Button b = rtObj.AddComponent<Button>();
                    b.onClick.RemoveAllListeners();
                    b.onClick.AddListener(() => { FieldClicked(b); });

                    // Buttons and positions are registered here; nothing is drawn until
                    // FillFromSavedLayout runs.
                    buttonToField[b] = f;


                    positionToField[count] = f;

                    f.position = count;

                    count++;
                }
            }
        }

        //Fill all fields from the saved data

        FillFromSavedLayout(SavedLayoutKey, caughtPositions);
    }

    /// <summary>
    /// Fills the layout with data
    /// </summary>
    /// <param name="SavedLayoutKey">ID for which layout to fill in</param>
    /// <param name="caughtPositions"></param>
    private void FillFromSavedLayout(int SavedLayoutKey, List<int> caughtPositions)
    {
        // Recreates content in order: curves, then tabs, then trends through the TrendManager,
        // then loops. Loops come last and each calls CheckAndDestroyOtherPanels, so a loop saved
        // at a tab's position replaces that tab. An unknown key does nothing.
        if (SavedLayoutsDict.ContainsKey(SavedLayoutKey))
        {
            foreach (int forcurveposition in SavedLayoutsDict[SavedLayoutKey].positionsToCurveBuffers.Keys)
            {
                // Each positional CreateCurveDisplay call also reapplies the dropdown's current
                // timing.
                CreateCurveDisplay(SavedLayoutsDict[SavedLayoutKey].positionsToCurveBuffers[forcurveposition], forcurveposition);
            }
            // A value of -1 marks a tab that was not shown when the layout was saved.
            int lungPos = SavedLayoutsDict[SavedLayoutKey].lungPos;
            int settingsPos = SavedLayoutsDict[SavedLayoutKey].settingsPos;
            int asvPos = SavedLayoutsDict[SavedLayoutKey].asvPos;
            int monitoringPos = SavedLayoutsDict[SavedLayoutKey].monitoringPos;
            if (lungPos != -1 && positionToField.ContainsKey(lungPos) && positionToField[lungPos].DynamicLungAvailable &&
            positionToField[lungPos] != null && positionToField[lungPos].parentGraphicPanel != null)
            {
                CreateDynamicLung(lungPos);
                if (caughtPositions.Contains(lungPos))
                {
                    caughtPositions.Remove(lungPos);
                }
                if (caughtPositions.Contains(lungPos + 1))
                {
                    caughtPositions.Remove(lungPos + 1);
                }
            }

            if (settingsPos != -1 && positionToField.ContainsKey(settingsPos) && positionToField[settingsPos].VentStatusAvailable &&
                positionToField[settingsPos] != null && positionToField[settingsPos].parentGraphicPanel != null)
            {
                CreateSettingsTab(settingsPos);
                if (caughtPositions.Contains(settingsPos))
                {
                    caughtPositions.Remove(settingsPos);
                }
                if (caughtPositions.Contains(settingsPos + 1))
                {
                    caughtPositions.Remove(settingsPos + 1);
                }
            }
            if (asvPos != -1 && positionToField.ContainsKey(asvPos) && positionToField[asvPos].VentStatusAvailable &&
                positionToField[asvPos] != null && positionToField[asvPos].parentGraphicPanel != null)
            {
                CreateASVGraph(asvPos);
                if (caughtPositions.Contains(asvPos))
                {
                    caughtPositions.Remove(asvPos);
                }
                if (caughtPositions.Contains(asvPos + 1))
                {
                    caughtPositions.Remove(asvPos + 1);
                }
            }
            if (monitoringPos != -1 && positionToField.ContainsKey(monitoringPos) && positionToField[monitoringPos].MonitoringAvailable &&
                positionToField[monitoringPos] != null && positionToField[monitoringPos].parentGraphicPanel != null)
            {
                CreateMonitoringTab(monitoringPos);
                if (caughtPositions.Contains(monitoringPos))
                {
                    caughtPositions.Remove(monitoringPos);
                }
                if (caughtPositions.Contains(monitoringPos + 1))
                {
                    caughtPositions.Remove(monitoringPos + 1);
                }
            }

            // Trends are placed by position through the TrendManager rather than by calling
            // CreateTrendObject directly.
            foreach (int forTrendKey in SavedLayoutsDict[SavedLayoutKey].positionToTrendArrayPosition.Keys)
            {
                CreateTrendThroughManagerAndPosition(SavedLayoutsDict[SavedLayoutKey].positionToTrendArrayPosition[forTrendKey], forTrendKey);
            }

            foreach (int forLoopsKey in SavedLayoutsDict[SavedLayoutKey].positionsToCurveBufferPair.Keys)
            {
                if (SavedLayoutsDict[SavedLayoutKey].positionsToCurveBufferPair[forLoopsKey].Key != null)
                {
                    if (SavedLayoutsDict[SavedLayoutKey].positionsToCurveBufferPair[forLoopsKey].Value != null)
                    {
                        CreateLoopDisplay(SavedLayoutsDict[SavedLayoutKey].positionsToCurveBufferPair[forLoopsKey].Key, SavedLayoutsDict[SavedLayoutKey].positionsToCurveBufferPair[forLoopsKey].Value, forLoopsKey);
                    }
                }
            }

        }
    }
    #endregion

    #region curve display

    /// <summary>
    /// Takes a CurveBuffer to create a CurveDisplay at the currently selected field.
    /// If there's another field beneath that one, changes the selected field to that one
    /// </summary>
    /// <param name="curveBuffer">The curve to create</param>
    /// <returns></returns>
    public RectTransform CreateCurveDisplay(CurveBuffer curveBuffer)
    {
        // Returns a fresh RectTransform when nothing is selected or the selected field has no
        // rect.
        if (selectedField != null)
        {
            if (selectedField.rt != null)
            {
                // Removes any tab, loop or trend the selected field belongs to, reshows that pair
                // and selects its upper field, so the curve goes into the upper field.
                bool rememberChangedPanel = ChangeFromPanel();
                CleanField(selectedField);
                CurveDisplay cd = selectedField.rt.gameObject.AddComponent<CurveDisplay>();
                selectedField.currentCD = cd;
                if (selectedField.LoopsAvailable)
                {
                    // Fields that also allow loops draw their curve at half size.
                    cd.halfSize = true;
                }
                selectedField.rt.gameObject.name = "Curve Display " + curveBuffer.DisplayName;
                cd.myLayoutManager = this;
                cd.MyCurveBuffer = curveBuffer;
                cd.Startup();
                // Trigger ownership is settled after Startup so the new display's flag is the last
                // one set.
                CheckTrigAvailable(cd, selectedField.position);
                fieldPosToCurrentCurveBuffer[selectedField.position] = curveBuffer;
                // After replacing a cover, selection moves to the lower field and FieldClicked
                // runs for its button, refreshing curDisplayObj and the selector; the method then
                // returns the lower field's rect.
                if (rememberChangedPanel && positionToField.ContainsKey(selectedField.position + 1))
                {
                    selectedField = positionToField[selectedField.position + 1];
                    foreach (Button btn in buttonToField.Keys)
                    {
                        if (buttonToField[btn] == selectedField)
                        {
                            FieldClicked(btn);
                        }
                    }
                }
                return selectedField.rt;
            }
            else
            {
                // Failures return fresh RectTransform instances rather than null.
                return new RectTransform();
            }
        }
        else
        {
            return new RectTransform();
        }
    }

    /// <summary>
    /// creates a curveDisplay at a given position (only top and even is ok)
    /// </summary>
    /// <param name="curveBuffer">curveBuffer that the curve is based on</param>
    /// <param name="fieldPosition">where to put it</param>
    /// <returns></returns>
    public RectTransform CreateCurveDisplay(CurveBuffer curveBuffer, int fieldPosition)
    {

        // Same setup at a fixed position without touching tabs or selection, then reapplies the
        // dropdown's current time so the new curve starts on the shown scale.
        if (positionToField.ContainsKey(fieldPosition))
        {
            if (positionToField[fieldPosition].rt != null)
            {
                CleanField(positionToField[fieldPosition]);
                CurveDisplay cd = positionToField[fieldPosition].rt.gameObject.AddComponent<CurveDisplay>();
                positionToField[fieldPosition].currentCD = cd;
                if (positionToField[fieldPosition].LoopsAvailable)
                {
                    cd.halfSize = true;
                }
                CheckTrigAvailable(cd, fieldPosition);
                positionToField[fieldPosition].rt.gameObject.name = "Curve Display " + curveBuffer.DisplayName;
                cd.myLayoutManager = this;
                cd.MyCurveBuffer = curveBuffer;
                cd.Startup();
                fieldPosToCurrentCurveBuffer[fieldPosition] = curveBuffer;

                string currentSecStepVal = ref_changeCurTiming.TimeText.text;
                if (ApplicationManager.Instance.isC6)
                {
                    // Maps the shown text to a numeric timing; text not in the list for the
                    // current mode leaves timing unchanged. Example: with isC6 off and 14 s shown,
                    // ChangeTiming(14) is called.
                    switch (currentSecStepVal)
                    {
                        case "5.5 s":
                            ref_changeCurTiming.ChangeTiming(5.5f);
                            break;
                        case "11 s":
                            ref_changeCurTiming.ChangeTiming(11f);
                            break;
                        case "22 s":
                            ref_changeCurTiming.ChangeTiming(22);
                            break;
                        case "33 s":
                            ref_changeCurTiming.ChangeTiming(33);
                            break;
                        case "66 s":
                            ref_changeCurTiming.ChangeTiming(66);
                            break;
                        default:
                            break;
                    }
                }
                else
                {
                    switch (currentSecStepVal)
                    {
                        case "3.5 s":
                            ref_changeCurTiming.ChangeTiming(3.5F);
                            break;
                        case "7 s":
                            ref_changeCurTiming.ChangeTiming(7);
                            break;
                        case "14 s":
                            ref_changeCurTiming.ChangeTiming(14);
                            break;
                        case "21 s":
                            ref_changeCurTiming.ChangeTiming(21);
                            break;
                        case "28 s":
                            ref_changeCurTiming.ChangeTiming(28);
                            break;
                        case "56 s":
                            ref_changeCurTiming.ChangeTiming(56);
                            break;
                        default:
                            break;
                    }
                }
                return positionToField[fieldPosition].rt;
            }
            else
            {
                return new RectTransform();
            }
        }
        else
        {
            return new RectTransform();
        }
    }

    /// <summary>
    /// increment and return the curve ID 
    /// </summary>
    /// <returns>New Curve ID</returns>
    public int GetCurveID()
    {
        // Pre-increment, so the first id handed out is 1 and each call returns a new number.
        i_curveID++;
        return i_curveID;
    }


    /// <summary>
    /// Cleans the given field of any curve data and resets the background image to the background color
    /// </summary>
    /// <param name="f">The field to clean</param>
    public void CleanField(Field f)
    {
        // Does nothing for a field without a CurveDisplay, so an empty field is left untouched.
        if (f.currentCD != null)
        {
            // Shutdown runs before the name and image are reset and the buffer entry is dropped.
            f.currentCD.Shutdown();
            f.rt.gameObject.name = "Field " + f.position;
            RawImage wfLung = f.rt.gameObject.GetComponent<RawImage>();
            if (wfLung != null)
            {
                wfLung.color = fieldBackgroundColor;
                wfLung.texture = null;
            }
            f.currentCD = null;
            if (fieldPosToCurrentCurveBuffer.ContainsKey(f.position))
            {
                fieldPosToCurrentCurveBuffer.Remove(f.position);
            }

        }
    }
    #endregion

    #region loop display

    /// <summary>
    /// Takes two CurveBuffers for a CurveGrid, which gets displayed at the currently selected Field and the top field beneath is disabled
    /// </summary>
    /// <param name="curveVerticalBuffer">The upper curve</param>
    /// <param name="curveHorizontalBuffer">The lower curvee</param>
    /// <returns></returns>
    public RectTransform CreateLoopDisplay(CurveBuffer curveVerticalBuffer, CurveBuffer curveHorizontalBuffer)
    {
        // Builds a loop over the whole GraphicPanel of the selected pair: the upper and lower
        // positions are worked out from whichever half was clicked, any tab, loop or trend there
        // is removed, waveform entries are dropped, and both fields are cleaned and hidden behind
        // the new loop object.
        if (selectedField != null)
        {
            if (selectedField.rt != null)
            {
                CleanField(selectedField);
                int curUpperPos;
                int curLowerPos;
                if (selectedField.top)
                {
                    curUpperPos = selectedField.position;
                    curLowerPos = selectedField.position + 1;
                }
                else
                {
                    curUpperPos = selectedField.position - 1;
                    curLowerPos = selectedField.position;
                }
                // Runs before the new loop is registered, so an old loop at this upper position is
                // destroyed rather than overwritten.
                CheckAndDestroyOtherPanels(curUpperPos);



                if (positionToField.ContainsKey(curUpperPos))
                {
                    if (fieldPosToCurrentCurveBuffer.ContainsKey(curUpperPos))
                    {
                        fieldPosToCurrentCurveBuffer.Remove(curUpperPos);
                    }
                    if (fieldPosToCurrentCurveBuffer.ContainsKey(curLowerPos))
                    {
                        fieldPosToCurrentCurveBuffer.Remove(curLowerPos);
                    }
                    if (positionToField.ContainsKey(curUpperPos))
                    {
                        GraphicPanel p = positionToField[curUpperPos].parentGraphicPanel;

                        // Instantiated without a parent and reparented to MainArea below.
                        GameObject newGObj = Instantiate(gLoopBackground);

                        newGObj.name = "Loop Display " + curveHorizontalBuffer.DisplayName + " " + curveVerticalBuffer.DisplayName;
                        RectTransform rt = newGObj.GetComponent<RectTransform>();
                        if (rt == null)
                        {
                            rt = newGObj.AddComponent<RectTransform>();
                        }
                        //subject to change -> MainArea as parent
                        rt.SetParent(MainArea);
                        rt.localPosition = Vector3.zero;
                        rt.localScale = Vector3.one;
                        rt.localRotation = Quaternion.identity;

                        rt.pivot = new Vector2(0, 1);
                        rt.anchorMin = new Vector2(0, 1);
                        rt.anchorMax = new Vector2(0, 1);

                        // scaleY 1 and posFactor 0 place the object at the panel's top-left with
                        // the panel's full height.
                        float scaleY = 1f;
                        float posFactor = 0 * scaleY;

                        rt.anchoredPosition = new Vector2(p.Area.min.x * MainArea.rect.width, -(p.Area.min.y + posFactor * p.Area.height) * MainArea.rect.height);
                        rt.sizeDelta = new Vector2(p.Area.width * MainArea.rect.width, p.Area.height * MainArea.rect.height * scaleY);

                        // The vertical buffer becomes the Key and the horizontal one the Value of
                        // the stored pair.
                        LoopsDisplay loopDisplay = newGObj.gameObject.AddComponent<LoopsDisplay>();
                        loopDisplay.myLayoutManager = this;
                        loopDisplay.MyVerticalCurveBuffer = curveVerticalBuffer;
                        loopDisplay.MyHorizontalCurveBuffer = curveHorizontalBuffer;
                        loopDisplay.Startup();
                        KeyValuePair<CurveBuffer, CurveBuffer> curveBufferPair = new KeyValuePair<CurveBuffer, CurveBuffer>(curveVerticalBuffer, curveHorizontalBuffer);
                        fieldPosToCurrentCurveBufferPair[curUpperPos] = curveBufferPair;

                        fieldPosToLoopGameObject[curUpperPos] = newGObj;
                        // The loop's button maps to the upper field, so clicking the loop selects
                        // the pair through its upper half.
                        Button b = newGObj.AddComponent<Button>();
                        b.onClick.RemoveAllListeners();
                        b.onClick.AddListener(() => { FieldClicked(b); });


                        CleanField(positionToField[curUpperPos]);

                        // Fields are hidden rather than destroyed so they can be shown again when
                        // the loop is removed.
                        positionToField[curUpperPos].rt.gameObject.SetActive(false);
                        CleanField(positionToField[curLowerPos]);
                        positionToField[curLowerPos].rt.gameObject.SetActive(false);

                        buttonToField[b] = positionToField[curUpperPos];

                        return rt;
                    }
                    else
                    {
                        return new RectTransform();
                    }
                }
                else
                {
                    return new RectTransform();
                }
            }
            else
            {
                return new RectTransform();
            }
        }
        else
        {
            return new RectTransform();
        }
    }

    /// <summary>
    /// Same as the selected-field overload but for an explicit position; used by layout restores
    /// and by SendPanelToPos. Hiding the fields is skipped unless both halves exist.
    /// </summary>
    public RectTransform CreateLoopDisplay(CurveBuffer curveVerticalBuffer, CurveBuffer curveHorizontalBuffer, int position)
    {
        if (positionToField.ContainsKey(position))
        {
            if (positionToField[position].rt != null)
            {
                CleanField(positionToField[position]);
                int curUpperPos;
                int curLowerPos;
                if (positionToField[position].top)
                {
                    curUpperPos = positionToField[position].position;
                    curLowerPos = positionToField[position].position + 1;
                }
                else
                {
                    curUpperPos = positionToField[position].position - 1;
                    curLowerPos = positionToField[position].position;
                }
                CheckAndDestroyOtherPanels(curUpperPos);
                if (fieldPosToCurrentCurveBuffer.ContainsKey(curUpperPos))
                {
                    fieldPosToCurrentCurveBuffer.Remove(curUpperPos);
                }
                if (fieldPosToCurrentCurveBuffer.ContainsKey(curLowerPos))
                {
                    fieldPosToCurrentCurveBuffer.Remove(curLowerPos);
                }
                if (positionToField.ContainsKey(curUpperPos))
                {
                    GraphicPanel p = positionToField[curUpperPos].parentGraphicPanel;

                    GameObject newGObj = Instantiate(gLoopBackground);

                    newGObj.name = "Loop Display " + curveHorizontalBuffer.DisplayName + " " + curveVerticalBuffer.DisplayName;
                    RectTransform rt = newGObj.GetComponent<RectTransform>();
                    if (rt == null)
                    {
                        rt = newGObj.AddComponent<RectTransform>();
                    }
                    //subject to change -> MainArea as parent
                    rt.SetParent(MainArea);
                    rt.localPosition = Vector3.zero;
                    rt.localScale = Vector3.one;
                    rt.localRotation = Quaternion.identity;

                    rt.pivot = new Vector2(0, 1);
                    rt.anchorMin = new Vector2(0, 1);
                    rt.anchorMax = new Vector2(0, 1);

                    float scaleY = 1f;
                    float posFactor = 0 * scaleY;

                    rt.anchoredPosition = new Vector2(p.Area.min.x * MainArea.rect.width, -(p.Area.min.y + posFactor * p.Area.height) * MainArea.rect.height);
                    rt.sizeDelta = new Vector2(p.Area.width * MainArea.rect.width, p.Area.height * MainArea.rect.height * scaleY);

                    LoopsDisplay loopDisplay = newGObj.gameObject.AddComponent<LoopsDisplay>();
                    loopDisplay.myLayoutManager = this;
                    loopDisplay.MyVerticalCurveBuffer = curveVerticalBuffer;
                    loopDisplay.MyHorizontalCurveBuffer = curveHorizontalBuffer;
                    loopDisplay.Startup();
                    KeyValuePair<CurveBuffer, CurveBuffer> curveBufferPair = new KeyValuePair<CurveBuffer, CurveBuffer>(curveVerticalBuffer, curveHorizontalBuffer);
                    fieldPosToCurrentCurveBufferPair[curUpperPos] = curveBufferPair;

                    fieldPosToLoopGameObject[curUpperPos] = newGObj;
                    Button b = newGObj.AddComponent<Button>();
                    b.onClick.RemoveAllListeners();
                    b.onClick.AddListener(() => { FieldClicked(b); });


                    if (positionToField.ContainsKey(curUpperPos) && positionToField.ContainsKey(curLowerPos))
                    {
                        CleanField(positionToField[curUpperPos]);
                        positionToField[curUpperPos].rt.gameObject.SetActive(false);
                        CleanField(positionToField[curLowerPos]);
                        positionToField[curLowerPos].rt.gameObject.SetActive(false);
                    }
                    buttonToField[b] = positionToField[curUpperPos];
                    return rt;
                }
                else
                {
                    return new RectTransform();
                }
            }
            else
            {
                return new RectTransform();
            }
        }
        else
        {
            return new RectTransform();
        }
    }


    #endregion

    #region trend gameobject

    /// <summary>
    /// Creates an empty trend panel from the given parameter facades at the currently selected field pair.
    /// </summary>
    /// <param name="paramFacade">The parameters the trend shows</param>
    /// <returns></returns>
    public RectTransform CreateTrendObject(ParamFacade[] paramFacade)
    {
        // Creates an EmptyTrendUI from the gTrendFacade prefab over the selected pair, with the
        // same pair resolution, cleanup and hiding steps as the loop display.
        if (gTrend != null)
        {
            if (selectedField != null)
            {
                if (selectedField.rt != null)
                {
                    CleanField(selectedField);
                    int curUpperPos;
                    int curLowerPos;
                    if (selectedField.top)
                    {
                        curUpperPos = selectedField.position;
                        curLowerPos = selectedField.position + 1;
                    }
                    else
                    {
                        curUpperPos = selectedField.position - 1;
                        curLowerPos = selectedField.position;
                    }
                    CheckAndDestroyOtherPanels(curUpperPos);
                    if (positionToField.ContainsKey(curUpperPos))
                    {
                        if (fieldPosToCurrentCurveBuffer.ContainsKey(curUpperPos))
                        {
                            fieldPosToCurrentCurveBuffer.Remove(curUpperPos);
                        }
                        if (fieldPosToCurrentCurveBuffer.ContainsKey(curLowerPos))
                        {
                            fieldPosToCurrentCurveBuffer.Remove(curLowerPos);
                        }
                        if (positionToField.ContainsKey(curUpperPos))
                        {
                            GraphicPanel p = positionToField[curUpperPos].parentGraphicPanel;

                            GameObject newGObj = Instantiate(gTrendFacade);
                            newGObj.name = "Trend Object";
                            RectTransform rt = newGObj.GetComponent<RectTransform>();
                            if (rt == null)
                            {
                                rt = newGObj.AddComponent<RectTransform>();
                            }
                            //subject to change -> MainArea as parent
                            rt.SetParent(MainArea);
                            rt.localPosition = Vector3.zero;
                            rt.localScale = Vector3.one;
                            rt.localRotation = Quaternion.identity;

                            rt.pivot = new Vector2(0, 1);
                            rt.anchorMin = new Vector2(0, 1);
                            rt.anchorMax = new Vector2(0, 1);

                            float scaleY = 1f;
                            float posFactor = 0 * scaleY;

                            rt.anchoredPosition = new Vector2(p.Area.min.x * MainArea.rect.width, -(p.Area.min.y + posFactor * p.Area.height) * MainArea.rect.height);
                            rt.sizeDelta = new Vector2(p.Area.width * MainArea.rect.width, p.Area.height * MainArea.rect.height * scaleY);

                            EmptyTrendUI trendUI = newGObj.gameObject.GetComponent<EmptyTrendUI>();
                            if (trendUI == null)
                            {
                                trendUI = newGObj.gameObject.AddComponent<EmptyTrendUI>();
                            }
                            // Each facade label equal to a key in allParamsToLabelIds is replaced
                            // in place by that entry's label, so the caller's array elements
                            // change too, before CreateEmptyTrendUI receives them.
                            for (int i = 0; i < paramFacade.Length; i++)
                            {
                                for (int j = 0; j < allParamsToLabelIds.Length; j++)
                                {
                                    if (paramFacade[i].Label == allParamsToLabelIds[j].key)
                                    {
                                        paramFacade[i].Label = allParamsToLabelIds[j].label;
                                    }
                                }
                            }
                            trendUI.CreateEmptyTrendUI(paramFacade);
                            // Only the GameObject is recorded; no trend array index is stored on
                            // this path.
                            fieldPositionToTrendGameObject[curUpperPos] = newGObj;
                            Button b = newGObj.AddComponent<Button>();
                            b.onClick.RemoveAllListeners();
                            b.onClick.AddListener(() => { FieldClicked(b); });


                            CleanField(positionToField[curUpperPos]);
                            positionToField[curUpperPos].rt.gameObject.SetActive(false);
                            CleanField(positionToField[curLowerPos]);
                            positionToField[curLowerPos].rt.gameObject.SetActive(false);

                            buttonToField[b] = positionToField[curUpperPos];

                            return rt;
                        }
                        else
                        {
                            return new RectTransform();
                        }
                    }
                    else
                    {
                        return new RectTransform();
                    }
                }
                else
                {
                    return new RectTransform();
                }
            }
            else
            {
                return new RectTransform();
            }
        }
        else
        {
            return new RectTransform();
        }
    }

    /// <summary>
    /// toSet a trend Timerange, e.g. old 1 -> new 60, changes all, triggers event
    /// </summary>
    /// <param name="nTimeRange"></param>
    public void SetTrendTimeRange(float nTimeRange)
    {
        // Only an actual change raises the event. Example: from the default 3600, setting 60 fires
        // once and setting 60 again does nothing. New TrendUIs read trendTimeRange when created.
        if (trendTimeRange != nTimeRange)
        {
            trendTimeRange = nTimeRange;
            EventSystemExtension.TriggerChangeTrendTimeRange(nTimeRange);
        }
    }

    /// <summary>
    /// Sets the FieldPos to the Trenindex so it gets looked up when creating the GameObject
    /// </summary>
    /// <param name="arrayPosition">Position of the Array in TrendData Manager</param>
    /// <param name="fieldPosition">Position on the Screen (-1 - no Position)</param>
    public void IDTrendByArrayPosWith(int arrayPosition, int fieldPosition = -1)
    {
        // A position of -1 means use the selected field; with neither a position nor a selection
        // nothing is recorded.
        if (fieldPosition != -1)
        {
            fieldPositionToTrendArrayPosition[fieldPosition] = arrayPosition;
        }
        else if (selectedField != null)
        {
            // Keyed by the upper field of the pair, as the trend object is.
            fieldPositionToTrendArrayPosition[selectedField.top ? selectedField.position : selectedField.position - 1] = arrayPosition;
        }
    }

    /// <summary>
    /// Delegates to TrendManager.CreateTrend, finding the manager with FindObjectOfType when
    /// unassigned; without one, nothing is created.
    /// </summary>
    public void CreateTrendThroughManagerAndPosition(int arrayPosition, int fieldPosition)
    {
        if (myTrendManager == null)
        {
            myTrendManager = FindObjectOfType<TrendManager>();
        }
        if (myTrendManager != null)
        {
            myTrendManager.CreateTrend(arrayPosition, fieldPosition);
        }

    }

    #endregion

    /// <summary>
    /// Creates a TrendUI from the gTrend prefab over the selected pair and starts it, with the same
    /// pair resolution, cleanup and hiding as the loop display.
    /// </summary>
    public RectTransform CreateTrendObject(IMonitorTrend m)
    {
        if (gTrend != null)
        {
            if (selectedField != null)
            {
                if (selectedField.rt != null)
                {
                    CleanField(selectedField);
                    int curUpperPos;
                    int curLowerPos;
                    if (selectedField.top)
                    {
                        curUpperPos = selectedField.position;
                        curLowerPos = selectedField.position + 1;
                    }
                    else
                    {
                        curUpperPos = selectedField.position - 1;
                        curLowerPos = selectedField.position;
                    }
                    CheckAndDestroyOtherPanels(curUpperPos);
                    if (positionToField.ContainsKey(curUpperPos))
                    {
                        if (fieldPosToCurrentCurveBuffer.ContainsKey(curUpperPos))
                        {
                            fieldPosToCurrentCurveBuffer.Remove(curUpperPos);
                        }
                        if (fieldPosToCurrentCurveBuffer.ContainsKey(curLowerPos))
                        {
                            fieldPosToCurrentCurveBuffer.Remove(curLowerPos);
                        }
                        if (positionToField.ContainsKey(curUpperPos))
                        {
                            GraphicPanel p = positionToField[curUpperPos].parentGraphicPanel;

                            GameObject newGObj = Instantiate(gTrend);
                            // Names the object after the first one or two parameters, if there
                            // are any.
                            newGObj.name = "Trend Object" + ((m != null && m.getParameters().Length > 0) ? ": " + m.getParameters()[0].UnityID + (m.getParameters().Length > 1 ? " // " + m.getParameters()[1].UnityID : string.Empty) : string.Empty);
                            RectTransform rt = newGObj.GetComponent<RectTransform>();
                            if (rt == null)
                            {
                                rt = newGObj.AddComponent<RectTransform>();
                            }
                            //subject to change -> MainArea as parent
                            rt.SetParent(MainArea);
                            rt.localPosition = Vector3.zero;
                            rt.localScale = Vector3.one;
                            rt.localRotation = Quaternion.identity;

                            rt.pivot = new Vector2(0, 1);
                            rt.anchorMin = new Vector2(0, 1);
                            rt.anchorMax = new Vector2(0, 1);

                            float scaleY = 1f;
                            float posFactor = 0 * scaleY;

                            rt.anchoredPosition = new Vector2(p.Area.min.x * MainArea.rect.width, -(p.Area.min.y + posFactor * p.Area.height) * MainArea.rect.height);
                            rt.sizeDelta = new Vector2(p.Area.width * MainArea.rect.width, p.Area.height * MainArea.rect.height * scaleY);

                            TrendUI trendUI = newGObj.gameObject.GetComponent<TrendUI>();
                            if (trendUI == null)
                            {
                                trendUI = newGObj.gameObject.AddComponent<TrendUI>();
                            }
                            // Time range, label dictionary and trend source are all set before
                            // StartTrend.
                            trendUI.timeRange = trendTimeRange;
                            trendUI.InititializeDict(allParamsToLabelIds);
                            trendUI.m_trend = m;
                            if (m != null)
                            {
                                // Trends are matched by the concatenation of their parameters'
                                // UnityIDs, with Random used when that is empty. Example:
                                // parameters A then B give AB, while B then A give BA.
                                string id = string.Empty;
                                foreach (MonitoredParameter param in m.getParameters())
                                {
                                    id += param.UnityID;
                                }
                                if (id == string.Empty)
                                {
                                    id = "Random";
                                }
                                if (!myTrendUIs.ContainsKey(id))
                                {
                                    myTrendUIs[id] = trendUI;
                                }
                                else
                                {
                                    // A repeat id takes the first registered TrendUI's value
                                    // lists, so a trend recreated for the same parameters starts
                                    // from the data gathered so far.
                                    trendUI.valueDataPoints = myTrendUIs[id].valueDataPoints;
                                    trendUI.valueXVals = myTrendUIs[id].valueXVals;
                                    trendUI.valueXValTimes = myTrendUIs[id].valueXValTimes;
                                }
                            }
                            trendUI.StartTrend();
                            fieldPositionToTrendGameObject[curUpperPos] = newGObj;
                            Button b = newGObj.AddComponent<Button>();
                            b.onClick.RemoveAllListeners();
                            b.onClick.AddListener(() => { FieldClicked(b); });


                            CleanField(positionToField[curUpperPos]);
                            positionToField[curUpperPos].rt.gameObject.SetActive(false);
                            CleanField(positionToField[curLowerPos]);
                            positionToField[curLowerPos].rt.gameObject.SetActive(false);

                            buttonToField[b] = positionToField[curUpperPos];

                            return rt;
                        }
                        else
                        {
                            return new RectTransform();
                        }
                    }
                    else
                    {
                        return new RectTransform();
                    }
                }
                else
                {
                    return new RectTransform();
                }
            }
            else
            {
                return new RectTransform();
            }
        }
        else
        {
            return new RectTransform();
        }
    }
    /// <summary>
    /// Positional form of the IMonitorTrend overload, placing a trend at a known field position
    /// with otherwise the same steps.
    /// </summary>
    public RectTransform CreateTrendObject(IMonitorTrend m, int position)
    {
        if (gTrend != null)
        {
            if (positionToField.ContainsKey(position))
            {
                if (positionToField[position].rt != null)
                {
                    CleanField(positionToField[position]);
                    int curUpperPos;
                    int curLowerPos;
                    if (positionToField[position].top)
                    {
                        curUpperPos = positionToField[position].position;
                        curLowerPos = positionToField[position].position + 1;
                    }
                    else
                    {
                        curUpperPos = positionToField[position].position - 1;
                        curLowerPos = positionToField[position].position;
                    }
                    CheckAndDestroyOtherPanels(curUpperPos);
                    if (positionToField.ContainsKey(curUpperPos))
                    {
                        if (fieldPosToCurrentCurveBuffer.ContainsKey(curUpperPos))
                        {
                            fieldPosToCurrentCurveBuffer.Remove(curUpperPos);
                        }
                        if (fieldPosToCurrentCurveBuffer.ContainsKey(curLowerPos))
                        {
                            fieldPosToCurrentCurveBuffer.Remove(curLowerPos);
                        }
                        if (positionToField.ContainsKey(curUpperPos))
                        {
                            GraphicPanel p = positionToField[curUpperPos].parentGraphicPanel;

                            GameObject newGObj = Instantiate(gTrend);
                            newGObj.name = "Trend Object";
                            RectTransform rt = newGObj.GetComponent<RectTransform>();
                            if (rt == null)
                            {
                                rt = newGObj.AddComponent<RectTransform>();
                            }
                            //subject to change -> MainArea as parent
                            rt.SetParent(MainArea);
                            rt.localPosition = Vector3.zero;
                            rt.localScale = Vector3.one;
                            rt.localRotation = Quaternion.identity;

                            rt.pivot = new Vector2(0, 1);
                            rt.anchorMin = new Vector2(0, 1);
                            rt.anchorMax = new Vector2(0, 1);

                            float scaleY = 1f;
                            float posFactor = 0 * scaleY;

                            rt.anchoredPosition = new Vector2(p.Area.min.x * MainArea.rect.width, -(p.Area.min.y + posFactor * p.Area.height) * MainArea.rect.height);
                            rt.sizeDelta = new Vector2(p.Area.width * MainArea.rect.width, p.Area.height * MainArea.rect.height * scaleY);

                            TrendUI trendUI = newGObj.gameObject.GetComponent<TrendUI>();
                            if (trendUI == null)
                            {
                                trendUI = newGObj.gameObject.AddComponent<TrendUI>();
                            }
                            trendUI.timeRange = trendTimeRange;
                            trendUI.InititializeDict(allParamsToLabelIds);
                            trendUI.m_trend = m;
                            if (m != null)
                            {
                                string id = string.Empty;
                                foreach (MonitoredParameter param in m.getParameters())
                                {
                                    id += param.UnityID;
                                }
                                if (id == string.Empty)
                                {
                                    id = "Random";
                                }
                                if (!myTrendUIs.ContainsKey(id))
                                {
                                    myTrendUIs[id] = trendUI;
                                }
                                else
                                {
                                    trendUI.valueDataPoints = myTrendUIs[id].valueDataPoints;
                                    trendUI.valueXVals = myTrendUIs[id].valueXVals;
                                    trendUI.valueXValTimes = myTrendUIs[id].valueXValTimes;
                                }
                            }
                            trendUI.StartTrend();
                            fieldPositionToTrendGameObject[curUpperPos] = newGObj;
                            Button b = newGObj.AddComponent<Button>();
                            b.onClick.RemoveAllListeners();
                            b.onClick.AddListener(() => { FieldClicked(b); });


                            CleanField(positionToField[curUpperPos]);
                            positionToField[curUpperPos].rt.gameObject.SetActive(false);
                            CleanField(positionToField[curLowerPos]);
                            positionToField[curLowerPos].rt.gameObject.SetActive(false);

                            buttonToField[b] = positionToField[curUpperPos];

                            return rt;
                        }
                        else
                        {
                            return new RectTransform();
                        }
                    }
                    else
                    {
                        return new RectTransform();
                    }
                }
                else
                {
                    return new RectTransform();
                }
            }
            else
            {
                return new RectTransform();
            }
        }
        else
        {
            return new RectTransform();
        }
    }

    /// <summary>
    /// Positional form of the ParamFacade overload, with the same label rewrite and the
    /// gTrendFacade prefab.
    /// </summary>
    public RectTransform CreateTrendObject(ParamFacade[] paramFacade, int position)
    {
        if (gTrend != null)
        {
            if (positionToField.ContainsKey(position))
            {
                if (positionToField[position].rt != null)
                {
                    CleanField(positionToField[position]);
                    int curUpperPos;
                    int curLowerPos;
                    if (positionToField[position].top)
                    {
                        curUpperPos = positionToField[position].position;
                        curLowerPos = positionToField[position].position + 1;
                    }
                    else
                    {
                        curUpperPos = positionToField[position].position - 1;
                        curLowerPos = positionToField[position].position;
                    }
                    CheckAndDestroyOtherPanels(curUpperPos);
                    if (positionToField.ContainsKey(curUpperPos))
                    {
                        if (fieldPosToCurrentCurveBuffer.ContainsKey(curUpperPos))
                        {
                            fieldPosToCurrentCurveBuffer.Remove(curUpperPos);
                        }
                        if (fieldPosToCurrentCurveBuffer.ContainsKey(curLowerPos))
                        {
                            fieldPosToCurrentCurveBuffer.Remove(curLowerPos);
                        }
                        if (positionToField.ContainsKey(curUpperPos))
                        {
                            GraphicPanel p = positionToField[curUpperPos].parentGraphicPanel;

                            GameObject newGObj = Instantiate(gTrendFacade);
                            newGObj.name = "Trend Object";
                            RectTransform rt = newGObj.GetComponent<RectTransform>();
                            if (rt == null)
                            {
                                rt = newGObj.AddComponent<RectTransform>();
                            }
                            //subject to change -> MainArea as parent
                            rt.SetParent(MainArea);
                            rt.localPosition = Vector3.zero;
                            rt.localScale = Vector3.one;
                            rt.localRotation = Quaternion.identity;

                            rt.pivot = new Vector2(0, 1);
                            rt.anchorMin = new Vector2(0, 1);
                            rt.anchorMax = new Vector2(0, 1);

                            float scaleY = 1f;
                            float posFactor = 0 * scaleY;

                            rt.anchoredPosition = new Vector2(p.Area.min.x * MainArea.rect.width, -(p.Area.min.y + posFactor * p.Area.height) * MainArea.rect.height);
                            rt.sizeDelta = new Vector2(p.Area.width * MainArea.rect.width, p.Area.height * MainArea.rect.height * scaleY);

                            EmptyTrendUI trendUI = newGObj.gameObject.GetComponent<EmptyTrendUI>();
                            if (trendUI == null)
                            {
                                trendUI = newGObj.gameObject.AddComponent<EmptyTrendUI>();
                            }
                            for (int i = 0; i < paramFacade.Length; i++)
                            {
                                for (int j = 0; j < allParamsToLabelIds.Length; j++)
                                {
                                    if (paramFacade[i].Label == allParamsToLabelIds[j].key)
                                    {
                                        paramFacade[i].Label = allParamsToLabelIds[j].label;
                                    }
                                }
                            }
                            trendUI.CreateEmptyTrendUI(paramFacade);
                            fieldPositionToTrendGameObject[curUpperPos] = newGObj;
                            Button b = newGObj.AddComponent<Button>();
                            b.onClick.RemoveAllListeners();
                            b.onClick.AddListener(() => { FieldClicked(b); });


                            CleanField(positionToField[curUpperPos]);
                            positionToField[curUpperPos].rt.gameObject.SetActive(false);
                            CleanField(positionToField[curLowerPos]);
                            positionToField[curLowerPos].rt.gameObject.SetActive(false);

                            buttonToField[b] = positionToField[curUpperPos];

                            return rt;
                        }
                        else
                        {
                            return new RectTransform();
                        }
                    }
                    else
                    {
                        return new RectTransform();
                    }
                }
                else
                {
                    return new RectTransform();
                }
            }
            else
            {
                return new RectTransform();
            }
        }
        else
        {
            return new RectTransform();
        }
    }
    #region panel handling

    /// <summary>
    /// Send a newly created Panel to the last Position of the DisplayObject
    /// </summary>
    /// <param name="targetPos">last Pos of the DisplayObject</param>
    public void SendPanelToPos(int targetPos)
    {
        // Completes a tab swap: targetPos is where the moved tab used to be, and curDisplayObj
        // holds what the tab has just covered, which is recreated there. A targetPos of -1 means
        // the tab was not shown before and nothing moves. Example: lung on pair 1 and 2, user
        // picks lung on pair 3 and 4 holding two curves; the lung moves to 3 and both curves are
        // drawn at 1 and 2.
        if (!targetPos.Equals(-1))
        {
            KeyValuePair<bool, int> keyVal = curDisplayObj.IsWaveForm();
            // Waveforms first: case 1 draws the upper curve and empties the lower field, case 2
            // the reverse, case 3 both.
            if (keyVal.Key)
            {
                switch (keyVal.Value)
                {
                    case 1:
                        CreateCurveDisplay(curDisplayObj.cbTOP, targetPos);
                        CleanField(positionToField[targetPos + 1]);
                        break;
                    case 2:
                        CreateCurveDisplay(curDisplayObj.cbBOT, targetPos + 1);
                        CleanField(positionToField[targetPos]);
                        break;
                    case 3:
                        CreateCurveDisplay(curDisplayObj.cbTOP, targetPos);
                        CreateCurveDisplay(curDisplayObj.cbBOT, targetPos + 1);
                        break;
                    default:
                        Debug.LogError("The Pair Value should never be " + keyVal.Value);
                        break;
                }
                //create WF
            }
            else if (curDisplayObj.IsLoop())
            {
                //create Loop
                CreateLoopDisplay(curDisplayObj.cbVERTICAL, curDisplayObj.cbHORIZONTAL, targetPos);
            }
            else if (curDisplayObj.isTrend())
            {
                //create Trend
                CreateTrendThroughManagerAndPosition(curDisplayObj.trend, targetPos);
            }
            else if (curDisplayObj.IsGraphic())
            {
                // Tabs are recreated by name, which restores a tab displaced by another tab.
                switch (curDisplayObj.panelString)
                {
                    case "lung":
                        CreateDynamicLung(targetPos);
                        break;
                    case "settings":
                        CreateSettingsTab(targetPos);
                        break;
                    case "asvgraph":
                        CreateASVGraph(targetPos);
                        break;
                    case "monitoring":
                        CreateMonitoringTab(targetPos);
                        break;
                    default:
                        Debug.LogError("ERROR - PANEL STRING: " + curDisplayObj.panelString + " WAS NOT RECOGNIZED");
                        break;
                }
            }
        }
    }

    /// <summary>
    /// Checks all LUTs and destroys all occurences of Panels around the upPosition
    /// </summary>
    /// <param name="upPos">the UpPosition Field where all other Panels around should be destroyed, atm only 2 have to check, but they can be enlarged</param>
    public void CheckAndDestroyOtherPanels(int upPos)
    {

        // Clears what covers the pair starting at upPos: any tab remembered there whose button
        // still exists, a loop and its buffer pair, or a trend and its array index. Fields are
        // reshown for loops and trends; after a tab is removed they stay hidden, since each caller
        // here covers the pair again.
        List<string> allkeys = new List<string>();
        allkeys.AddRange(CreatePanelFromUpperPos.Keys);
        for (int i = 0; i < allkeys.Count; i++)
        {
            if (CreatePanelFromUpperPos[allkeys[i]] == upPos)
            {
                switch (allkeys[i])
                {
                    case "lung":
                        if (LungButton != null)
                        {
                            // The mapping goes first, then the tab object, then the reference, so
                            // later checks see no lung tab.
                            buttonToField.Remove(LungButton);
                            Destroy(LungButton.gameObject);
                            LungButton = null;
                        }
                        break;
                    case "settings":
                        if (SettingsButton != null)
                        {
                            buttonToField.Remove(SettingsButton);
                            Destroy(SettingsButton.gameObject);
                            SettingsButton = null;
                        }
                        break;
                    case "asvgraph":
                        if (ASVButton != null)
                        {
                            buttonToField.Remove(ASVButton);
                            Destroy(ASVButton.gameObject);
                            ASVButton = null;
                        }
                        break;
                    case "monitoring":
                        if (MonitoringButton != null)
                        {
                            buttonToField.Remove(MonitoringButton);
                            Destroy(MonitoringButton.gameObject);
                            MonitoringButton = null;
                        }
                        break;
                    default:
                        break;
                }
            }
        }
        // Loop removal needs both the buffer pair and the GameObject at upPos.
        if (fieldPosToCurrentCurveBufferPair.ContainsKey(upPos) && fieldPosToLoopGameObject.ContainsKey(upPos))
        {
            int lowerPos = upPos + 1;
            if (positionToField.ContainsKey(upPos) && positionToField.ContainsKey(lowerPos))
            {
                positionToField[upPos].rt.gameObject.SetActive(true);
                positionToField[lowerPos].rt.gameObject.SetActive(true);
            }
            Button btnObj = fieldPosToLoopGameObject[upPos].GetComponent<Button>();

            if (btnObj != null && buttonToField.ContainsKey(btnObj))
            {
                buttonToField.Remove(btnObj);
            }
            Destroy(fieldPosToLoopGameObject[upPos]);
            fieldPosToLoopGameObject.Remove(upPos);
            fieldPosToCurrentCurveBufferPair.Remove(upPos);
        }
        // Trend removal also drops the array index, so later snapshots of this pair no longer
        // report a trend.
        if (fieldPositionToTrendGameObject.ContainsKey(upPos))
        {
            int lowerPos = upPos + 1;
            if (positionToField.ContainsKey(upPos) && positionToField.ContainsKey(lowerPos))
            {
                positionToField[upPos].rt.gameObject.SetActive(true);
                positionToField[lowerPos].rt.gameObject.SetActive(true);
            }
            Button btnObj = fieldPositionToTrendGameObject[upPos].GetComponent<Button>();

            if (btnObj != null && buttonToField.ContainsKey(btnObj))
            {
                buttonToField.Remove(btnObj);
            }
            Destroy(fieldPositionToTrendGameObject[upPos]);
            fieldPositionToTrendGameObject.Remove(upPos);
            fieldPositionToTrendArrayPosition.Remove(upPos);
        }
    }

    public void CreateDynamicLung()
    {
        // Only one lung tab exists at a time: an existing one is removed and its pair reshown, its
        // upper position is kept in pos, the lung is built on the selected pair, and
        // SendPanelToPos moves what the selection held back to pos.
        if (selectedField != null && selectedField.DynamicLungAvailable)
        {
            //kill others and remember position
            int pos = -1;
            if (LungButton != null)
            {
                pos = buttonToField[LungButton].position;
                buttonToField.Remove(LungButton);
                int second = pos + 1;
                positionToField[pos].rt.gameObject.SetActive(true);
                positionToField[second].rt.gameObject.SetActive(true);
                Destroy(LungButton.gameObject);
                LungButton = null;

            }

            CreateDynamicLung(selectedField.position, selectedField.top);
            // pos stays -1 when there was no lung before, which SendPanelToPos ignores.
            SendPanelToPos(pos);
        }
    }

    /// <summary>
    /// Creates a panel from the given position, makes GameObject with script MakeLung and B
    /// </summary>
    /// <param name="positionToFieldIndex">FieldPosition which should be used as base</param>
    /// <param name="top">Whether or not it comes from the top half</param>
    /// <returns></returns>
    public RectTransform CreateDynamicLung(int positionToFieldIndex, bool top = true)
    {
        // Resolves the pair from a position and which half it is. Example: (4, false) gives upper
        // 3 and lower 4. The position is remembered before the field check, then a MakeLungTest
        // object sized to the whole GraphicPanel is built with a button mapped to the upper field,
        // and both fields are hidden.
        int upperPos;
        int lowerPos;
        if (top)
        {
            upperPos = positionToFieldIndex;
            lowerPos = positionToFieldIndex + 1;
        }
        else
        {
            upperPos = positionToFieldIndex - 1;
            lowerPos = positionToFieldIndex;
        }
        CheckAndDestroyOtherPanels(upperPos);
        CreatePanelFromUpperPos["lung"] = upperPos;//Remember the Panels!
        if (fieldPosToCurrentCurveBuffer.ContainsKey(upperPos))
        {
            fieldPosToCurrentCurveBuffer.Remove(upperPos);
        }
        if (fieldPosToCurrentCurveBuffer.ContainsKey(lowerPos))
        {
            fieldPosToCurrentCurveBuffer.Remove(lowerPos);
        }
        if (positionToField.ContainsKey(upperPos))
        {
            GraphicPanel p = positionToField[upperPos].parentGraphicPanel;

            GameObject newGObj = new GameObject();

            newGObj.name = "Dynamic Lung";
            RectTransform rt = newGObj.AddComponent<RectTransform>();

            //subject to change -> MainArea as parent
            rt.SetParent(MainArea);
            rt.localPosition = Vector3.zero;
            rt.localScale = Vector3.one;
            rt.localRotation = Quaternion.identity;

            rt.pivot = new Vector2(0, 1);
            rt.anchorMin = new Vector2(0, 1);
            rt.anchorMax = new Vector2(0, 1);

            float scaleY = 1f;
            float posFactor = 0 * scaleY;

            rt.anchoredPosition = new Vector2(p.Area.min.x * MainArea.rect.width, -(p.Area.min.y + posFactor * p.Area.height) * MainArea.rect.height);
            rt.sizeDelta = new Vector2(p.Area.width * MainArea.rect.width, p.Area.height * MainArea.rect.height * scaleY);

            // MakeLungTest receives the prefab to show; the settings, monitoring and ASV tabs
            // reuse it with their own prefabs.
            newGObj.AddComponent<MakeLungTest>().gLung = gLung;

            Button b = newGObj.AddComponent<Button>();
            b.onClick.RemoveAllListeners();
            b.onClick.AddListener(() => { FieldClicked(b); });

            buttonToField[b] = positionToField[upperPos];

            // Stored so later calls can find, move or remove the lung tab.
            LungButton = b;

            positionToField[upperPos].rt.gameObject.SetActive(false);
            positionToField[lowerPos].rt.gameObject.SetActive(false);
            return rt;
        }
        else
        {
            return new RectTransform();
        }
    }

    /// <summary>
    /// Creates a settings tab at current selected position
    /// </summary>
    public void CreateSettingsTab()
    {
        // Same single-instance move as the lung, gated by VentStatusAvailable: an existing
        // settings tab is removed and its position kept, the tab is built at the selection, and
        // what it covered goes back to the old position.
        if (selectedField != null && selectedField.VentStatusAvailable)
        {
            //kill others and remember position
            int pos = -1;
            if (SettingsButton != null)
            {
                pos = buttonToField[SettingsButton].position;
                buttonToField.Remove(SettingsButton);
                int second = pos + 1;
                positionToField[pos].rt.gameObject.SetActive(true);
                positionToField[second].rt.gameObject.SetActive(true);
                Destroy(SettingsButton.gameObject);
                SettingsButton = null;

            }

            CreateSettingsTab(selectedField.position, selectedField.top);
            SendPanelToPos(pos);
        }
    }

    /// <summary>
    /// Creates a panel from the given position, makes GameObject with script MakeLung and B
    /// </summary>
    /// <param name="positionToFieldIndex">FieldPosition which should be used as base</param>
    /// <param name="top">Whether or not it comes from the top half</param>
    /// <returns></returns>
    public RectTransform CreateSettingsTab(int positionToFieldIndex, bool top = true)
    {
        // Same pair resolution and build as CreateDynamicLung, with gCheckSettings as the prefab
        // and SettingsButton as the stored button.
        int upperPos;
        int lowerPos;
        if (top)
        {
            upperPos = positionToFieldIndex;
            lowerPos = positionToFieldIndex + 1;
        }
        else
        {
            upperPos = positionToFieldIndex - 1;
            lowerPos = positionToFieldIndex;
        }
        CheckAndDestroyOtherPanels(upperPos);
        CreatePanelFromUpperPos["settings"] = upperPos;//Remember the Panels!
        if (fieldPosToCurrentCurveBuffer.ContainsKey(upperPos))
        {
            fieldPosToCurrentCurveBuffer.Remove(upperPos);
        }
        if (fieldPosToCurrentCurveBuffer.ContainsKey(lowerPos))
        {
            fieldPosToCurrentCurveBuffer.Remove(lowerPos);
        }
        if (positionToField.ContainsKey(upperPos))
        {
            GraphicPanel p = positionToField[upperPos].parentGraphicPanel;

            GameObject newGObj = new GameObject();

            newGObj.name = "Vent Status";
            RectTransform rt = newGObj.AddComponent<RectTransform>();

            //subject to change -> MainArea as parent
            rt.SetParent(MainArea);
            rt.localPosition = Vector3.zero;
            rt.localScale = Vector3.one;
            rt.localRotation = Quaternion.identity;

            rt.pivot = new Vector2(0, 1);
            rt.anchorMin = new Vector2(0, 1);
            rt.anchorMax = new Vector2(0, 1);

            float scaleY = 1f;
            float posFactor = 0 * scaleY;

            rt.anchoredPosition = new Vector2(p.Area.min.x * MainArea.rect.width, -(p.Area.min.y + posFactor * p.Area.height) * MainArea.rect.height);
            rt.sizeDelta = new Vector2(p.Area.width * MainArea.rect.width, p.Area.height * MainArea.rect.height * scaleY);

            newGObj.AddComponent<MakeLungTest>().gLung = gCheckSettings;

            Button b = newGObj.AddComponent<Button>();
            b.onClick.RemoveAllListeners();
            b.onClick.AddListener(() => { FieldClicked(b); });

            buttonToField[b] = positionToField[upperPos];

            SettingsButton = b;

            positionToField[upperPos].rt.gameObject.SetActive(false);
            positionToField[lowerPos].rt.gameObject.SetActive(false);
            return rt;
        }
        else
        {
            return new RectTransform();
        }
    }

    /// <summary>
    /// Creates a monitoring tab at current selected position
    /// </summary>
    public void CreateMonitoringTab()
    {
        // Monitoring counterpart of the lung and settings tab moves, gated by MonitoringAvailable.
        if (selectedField != null && selectedField.MonitoringAvailable)
        {
            //kill others and remember position
            int pos = -1;
            if (MonitoringButton != null)
            {
                pos = buttonToField[MonitoringButton].position;
                buttonToField.Remove(MonitoringButton);
                int second = pos + 1;
                positionToField[pos].rt.gameObject.SetActive(true);
                positionToField[second].rt.gameObject.SetActive(true);
                Destroy(MonitoringButton.gameObject);
                MonitoringButton = null;

            }

            CreateMonitoringTab(selectedField.position, selectedField.top);
            SendPanelToPos(pos);
        }
    }

    /// <summary>
    /// Creates a panel from the given position, makes GameObject with script MakeLung and B
    /// </summary>
    /// <param name="positionToFieldIndex">FieldPosition which should be used as base</param>
    /// <param name="top">Whether or not it comes from the top half</param>
    /// <returns></returns>
    public RectTransform CreateMonitoringTab(int positionToFieldIndex, bool top = true)
    {
        // Builds the monitoring tab with gMonitoring and stores MonitoringButton, following the
        // same steps as CreateDynamicLung.
        int upperPos;
        int lowerPos;
        if (top)
        {
            upperPos = positionToFieldIndex;
            lowerPos = positionToFieldIndex + 1;
        }
        else
        {
            upperPos = positionToFieldIndex - 1;
            lowerPos = positionToFieldIndex;
        }
        CheckAndDestroyOtherPanels(upperPos);
        CreatePanelFromUpperPos["monitoring"] = upperPos;//Remember the Panels!
        if (fieldPosToCurrentCurveBuffer.ContainsKey(upperPos))
        {
            fieldPosToCurrentCurveBuffer.Remove(upperPos);
        }
        if (fieldPosToCurrentCurveBuffer.ContainsKey(lowerPos))
        {
            fieldPosToCurrentCurveBuffer.Remove(lowerPos);
        }
        if (positionToField.ContainsKey(upperPos))
        {
            GraphicPanel p = positionToField[upperPos].parentGraphicPanel;

            GameObject newGObj = new GameObject();

            newGObj.name = "Monitoring Status";
            RectTransform rt = newGObj.AddComponent<RectTransform>();

            //subject to change -> MainArea as parent
            rt.SetParent(MainArea);
            rt.localPosition = Vector3.zero;
            rt.localScale = Vector3.one;
            rt.localRotation = Quaternion.identity;

            rt.pivot = new Vector2(0, 1);
            rt.anchorMin = new Vector2(0, 1);
            rt.anchorMax = new Vector2(0, 1);

            float scaleY = 1f;
            float posFactor = 0 * scaleY;

            rt.anchoredPosition = new Vector2(p.Area.min.x * MainArea.rect.width, -(p.Area.min.y + posFactor * p.Area.height) * MainArea.rect.height);
            rt.sizeDelta = new Vector2(p.Area.width * MainArea.rect.width, p.Area.height * MainArea.rect.height * scaleY);

            newGObj.AddComponent<MakeLungTest>().gLung = gMonitoring;

            Button b = newGObj.AddComponent<Button>();
            b.onClick.RemoveAllListeners();
            b.onClick.AddListener(() => { FieldClicked(b); });

            buttonToField[b] = positionToField[upperPos];

            MonitoringButton = b;

            positionToField[upperPos].rt.gameObject.SetActive(false);
            positionToField[lowerPos].rt.gameObject.SetActive(false);
            return rt;
        }
        else
        {
            return new RectTransform();
        }
    }

    /// <summary>
    /// Creates a ASV tab at current selected position
    /// </summary>
    public void CreateASVGraph()
    {
        // ASV counterpart, gated by ASVGraphAvailable; pos stays -1 when no ASV graph existed, so
        // nothing is moved.
        int pos = -1;
        if (selectedField != null && selectedField.ASVGraphAvailable)
        {
            //kill others and remember position

            if (ASVButton != null)
            {
                pos = buttonToField[ASVButton].position;
                buttonToField.Remove(ASVButton);
                int second = pos + 1;
                positionToField[pos].rt.gameObject.SetActive(true);
                positionToField[second].rt.gameObject.SetActive(true);
                Destroy(ASVButton.gameObject);
                ASVButton = null;

            }

            CreateASVGraph(selectedField.position, selectedField.top);
            SendPanelToPos(pos);
        }
    }

    /// <summary>
    /// Creates a panel from the given position, makes GameObject with script MakeLung and B
    /// </summary>
    /// <param name="positionToFieldIndex">FieldPosition which should be used as base</param>
    /// <param name="top">Whether or not it comes from the top half</param>
    /// <returns></returns>
    public RectTransform CreateASVGraph(int positionToFieldIndex, bool top = true)
    {
        // Unlike the other tab builders, this first records in displayObjReplacedByASV what
        // occupies the pair, so ChangeOptionsOnMode can restore a tab after the mode changes.
        int upperPos;
        int lowerPos;
        if (top)
        {
            upperPos = positionToFieldIndex;
            lowerPos = positionToFieldIndex + 1;
        }
        else
        {
            upperPos = positionToFieldIndex - 1;
            lowerPos = positionToFieldIndex;
        }

        displayObjReplacedByASV = new DisplayObject();
        if (fieldPosToCurrentCurveBuffer.ContainsKey(upperPos))
        {
            displayObjReplacedByASV.cbTOP = fieldPosToCurrentCurveBuffer[upperPos];
        }
        if (fieldPosToCurrentCurveBuffer.ContainsKey(upperPos + 1))
        {
            displayObjReplacedByASV.cbBOT = fieldPosToCurrentCurveBuffer[upperPos + 1];
        }
        if (fieldPosToCurrentCurveBufferPair.ContainsKey(upperPos))
        {
            displayObjReplacedByASV.cbVERTICAL = fieldPosToCurrentCurveBufferPair[upperPos].Key;
            displayObjReplacedByASV.cbHORIZONTAL = fieldPosToCurrentCurveBufferPair[upperPos].Value;
        }
        if (fieldPositionToTrendArrayPosition.ContainsKey(upperPos))
        {
            displayObjReplacedByASV.trend = fieldPositionToTrendArrayPosition[upperPos];
        }
        // A tab name is recorded only if its button still exists.
        foreach (string panelStr in CreatePanelFromUpperPos.Keys)
        {
            if (upperPos == CreatePanelFromUpperPos[panelStr])
            {
                Button targetBtn = null;
                switch (panelStr)
                {
                    case "lung":
                        targetBtn = LungButton;
                        break;
                    case "settings":
                        targetBtn = SettingsButton;
                        break;
                    case "asvgraph":
                        targetBtn = ASVButton;
                        break;
                    case "monitoring":
                        targetBtn = MonitoringButton;
                        break;
                    default:
                        break;
                }
                if (targetBtn)
                {
                    displayObjReplacedByASV.panelString = panelStr;
                }
            }
        }
        // The snapshot must be taken before this call, which destroys what was recorded.
        CheckAndDestroyOtherPanels(upperPos);
        CreatePanelFromUpperPos["asvgraph"] = upperPos;//Remember the Panels!
        if (fieldPosToCurrentCurveBuffer.ContainsKey(upperPos))
        {
            fieldPosToCurrentCurveBuffer.Remove(upperPos);
        }
        if (fieldPosToCurrentCurveBuffer.ContainsKey(lowerPos))
        {
            fieldPosToCurrentCurveBuffer.Remove(lowerPos);
        }
        if (positionToField.ContainsKey(upperPos))
        {
            GraphicPanel p = positionToField[upperPos].parentGraphicPanel;

            GameObject newGObj = new GameObject();

            newGObj.name = "ASV Graph";
            RectTransform rt = newGObj.AddComponent<RectTransform>();

            //subject to change -> MainArea as parent
            rt.SetParent(MainArea);
            rt.localPosition = Vector3.zero;
            rt.localScale = Vector3.one;
            rt.localRotation = Quaternion.identity;

            rt.pivot = new Vector2(0, 1);
            rt.anchorMin = new Vector2(0, 1);
            rt.anchorMax = new Vector2(0, 1);

            float scaleY = 1f;
            float posFactor = 0 * scaleY;

            rt.anchoredPosition = new Vector2(p.Area.min.x * MainArea.rect.width, -(p.Area.min.y + posFactor * p.Area.height) * MainArea.rect.height);
            rt.sizeDelta = new Vector2(p.Area.width * MainArea.rect.width, p.Area.height * MainArea.rect.height * scaleY);

            newGObj.AddComponent<MakeLungTest>().gLung = gASVGraph;

            Button b = newGObj.AddComponent<Button>();
            b.onClick.RemoveAllListeners();
            b.onClick.AddListener(() => { FieldClicked(b); });

            buttonToField[b] = positionToField[upperPos];

            ASVButton = b;

            positionToField[upperPos].rt.gameObject.SetActive(false);
            positionToField[lowerPos].rt.gameObject.SetActive(false);
            return rt;
        }
        else
        {
            return new RectTransform();
        }
    }

    #endregion

    /// <summary>
    /// Change from the current panel (if different than new one)
    /// </summary>
    /// <returns></returns>
    public bool ChangeFromPanel()
    {
        // Removes the cover that selectedField belongs to, trying the settings, monitoring, lung
        // and ASV tabs, then a loop, then a trend; the first match is removed, its pair reshown
        // and true returned, and tabs also move the selection to their upper field. Returns false
        // when nothing covers the selection. Example: with the monitoring tab on pair 5 and 6
        // selected, both fields reappear, selectedField becomes field 5 and true is returned.
        if (SettingsButton != null)
        {
            if (SettingsButton != null && buttonToField.ContainsKey(SettingsButton) && selectedField == buttonToField[SettingsButton])
            {
                int pos = buttonToField[SettingsButton].position;
                buttonToField.Remove(SettingsButton);
                int second = pos + 1;
                positionToField[pos].rt.gameObject.SetActive(true);
                positionToField[second].rt.gameObject.SetActive(true);
                selectedField = positionToField[pos];
                Destroy(SettingsButton.gameObject);
                SettingsButton = null;
                return true;
            }
        }
        if (MonitoringButton != null)
        {
            if (MonitoringButton != null && buttonToField.ContainsKey(MonitoringButton) && selectedField == buttonToField[MonitoringButton])
            {
                int pos = buttonToField[MonitoringButton].position;
                buttonToField.Remove(MonitoringButton);
                int second = pos + 1;
                positionToField[pos].rt.gameObject.SetActive(true);
                positionToField[second].rt.gameObject.SetActive(true);
                selectedField = positionToField[pos];
                Destroy(MonitoringButton.gameObject);
                MonitoringButton = null;
                return true;
            }
        }
        if (LungButton != null)
        {
            if (LungButton != null && buttonToField.ContainsKey(LungButton) && selectedField == buttonToField[LungButton])
            {
                int pos = buttonToField[LungButton].position;
                buttonToField.Remove(LungButton);
                int second = pos + 1;
                positionToField[pos].rt.gameObject.SetActive(true);
                positionToField[second].rt.gameObject.SetActive(true);
                selectedField = positionToField[pos];
                Destroy(LungButton.gameObject);
                LungButton = null;
                return true;
            }
        }
        if (ASVButton != null)
        {
            if (ASVButton != null && buttonToField.ContainsKey(ASVButton) && selectedField == buttonToField[ASVButton])
            {
                int pos = buttonToField[ASVButton].position;
                buttonToField.Remove(ASVButton);
                int second = pos + 1;
                positionToField[pos].rt.gameObject.SetActive(true);
                positionToField[second].rt.gameObject.SetActive(true);
                selectedField = positionToField[pos];
                Destroy(ASVButton.gameObject);
                ASVButton = null; 
                return true;
            }
        }
        // Loops and trends are keyed by the upper position, which matches selectedField when it
        // was chosen through the loop's or trend's button.
        if (fieldPosToCurrentCurveBufferPair.ContainsKey(selectedField.position) && fieldPosToLoopGameObject.ContainsKey(selectedField.position))
        {
            int upperPos = selectedField.position;
            int lowerPos = upperPos + 1;
            positionToField[upperPos].rt.gameObject.SetActive(true);
            positionToField[lowerPos].rt.gameObject.SetActive(true);
            Button btnObj = fieldPosToLoopGameObject[upperPos].GetComponent<Button>();

            if (btnObj != null && buttonToField.ContainsKey(btnObj))
            {
                buttonToField.Remove(btnObj);
            }
            Destroy(fieldPosToLoopGameObject[upperPos]);
            fieldPosToLoopGameObject.Remove(upperPos);
            fieldPosToCurrentCurveBufferPair.Remove(upperPos);
            return true;
        }
        if (fieldPositionToTrendGameObject.ContainsKey(selectedField.position))
        {
            int upperPos = selectedField.position;
            int lowerPos = upperPos + 1;
            if (positionToField.ContainsKey(upperPos) && positionToField.ContainsKey(lowerPos))
            {
                positionToField[upperPos].rt.gameObject.SetActive(true);
                positionToField[lowerPos].rt.gameObject.SetActive(true);
            }
            Button btnObj = fieldPositionToTrendGameObject[selectedField.position].GetComponent<Button>();

            if (btnObj != null && buttonToField.ContainsKey(btnObj))
            {
                buttonToField.Remove(btnObj);
            }
            Destroy(fieldPositionToTrendGameObject[selectedField.position]);
            // The trend index mapping is dropped too, as in CheckAndDestroyOtherPanels.
            fieldPositionToTrendGameObject.Remove(upperPos);
            fieldPositionToTrendArrayPosition.Remove(upperPos);
            return true;
        }

        return false;
    }

    /// <summary>
    /// Changes the time scale of every curve currently shown in a field
    /// </summary>
    /// <param name="nTimeScale">new time scale</param>
    public void ChangeAllFieldTimes(float nTimeScale)
    {
        // Only CurveDisplay components attached to fields are updated; loops and trends are not
        // reached here.
        foreach (Field field in positionToField.Values)
        {
            if (field != null && field.currentCD != null)
            {
                field.currentCD.ChangeTimeScale(nTimeScale);
            }
        }
    }

    /// <summary>
    /// Snapshot of one field pair's content used to move or restore it. An empty instance has null
    /// buffers, trend -1 and an empty panelString, and each query below reports false for it.
    /// SendPanelToPos checks them in the order waveform, loop, trend, tab.
    /// </summary>
    public class DisplayObject
    {
        /// <summary>
        /// Possible combinations
        /// TOP = null
        /// BOT = null
        /// VERTICAL = null
        /// HORIZONTAL = null
        /// trend = -1
        /// panelStr = string.empty
        /// </summary>
        public CurveBuffer cbTOP;
        /// <summary>
        /// cbTOP and cbBOT are waveforms for the upper and lower field; the horizontal and vertical
        /// buffers together form a loop.
        /// </summary>
        public CurveBuffer cbBOT;
        public CurveBuffer cbHORIZONTAL;
        public CurveBuffer cbVERTICAL;
        /// <summary>
        /// A value of -1 means no trend; any other value is a trend manager array index.
        /// </summary>
        public int trend = -1;
        public string panelString = string.Empty;

        public DisplayObject()
        {
        }

        public DisplayObject(CurveBuffer cbTOP, CurveBuffer cbBOT, CurveBuffer cbHORIZONTAL, CurveBuffer cbVERTICAL, int trend, string panelString)
        {
            this.cbTOP = cbTOP;
            this.cbBOT = cbBOT;
            this.cbHORIZONTAL = cbHORIZONTAL;
            this.cbVERTICAL = cbVERTICAL;
            this.trend = trend;
            this.panelString = panelString;
        }

        /// <summary>
        /// returns 1 for upperWF, 2 for lowerWF and 3 for both, with false and 0 if no WF cb found
        /// </summary>
        /// <returns></returns>
        public KeyValuePair<bool, int> IsWaveForm()
        {
            // Example: only cbBOT set gives (true, 2); both set give (true, 3); neither gives
            // (false, 0).
            bool bOne = false;
            int waveformCase = 0;
            if (cbTOP != null && cbBOT == null)
            {
                bOne = true;
                waveformCase = 1;
            }
            else if (cbBOT != null && cbTOP == null)
            {
                bOne = true;
                waveformCase = 2;
            }
            else if (cbBOT != null && cbTOP != null)
            {
                bOne = true;
                waveformCase = 3;
            }
            else
            {
                return new KeyValuePair<bool, int>(false, 0);
            }
            return new KeyValuePair<bool, int>(bOne, waveformCase);
        }

        public bool IsLoop()
        {
            bool bLoop = false;
            // Either buffer alone counts as a loop; SendPanelToPos passes both on to
            // CreateLoopDisplay.
            if (cbHORIZONTAL != null || cbVERTICAL != null)
            {
                bLoop = true;
            }
            return bLoop;
        }

        public bool isTrend()
        {
            bool bTrend = false;
            if (!trend.Equals(-1))
            {
                bTrend = true;
            }
            return bTrend;
        }

        public bool IsGraphic()
        {
            bool bGraphic = false;
            // Null and empty both mean no tab.
            if (!string.IsNullOrEmpty(panelString))
            {
                bGraphic = true;
            }
            return bGraphic;
        }
    }

    /// <summary>
    /// Pairs a tab button with its name and upper position.
    /// </summary>
    [Serializable]
    public class GraphButton
    {
        public Button btnObj;
        public string btnName = string.Empty;
        public int upPos;

        public GraphButton(string btnName, Button btnObj, int upPos)
        {
            this.btnName = btnName;
            this.btnObj = btnObj;
            this.upPos = upPos;
        }
    }

    /// <summary>
    /// A render texture and the Texture2D it is copied into, matched by curve id in
    /// CopyRenderToTarget.
    /// </summary>
    [Serializable]
    public class TexturesDuo
    {
        public RenderTexture rend;
        public Texture2D targetTexture;
        public int id;

        public TexturesDuo(RenderTexture rend, Texture2D targetTexture, int id)
        {
            this.rend = rend;
            this.targetTexture = targetTexture;
            this.id = id;
        }
    }
}
