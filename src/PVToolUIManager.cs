using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Runs the PV tool screen: while the manoeuvre runs the PV display draws the volume loop buffer
/// against the pressure loop buffer; at its end the inflation and deflation limbs go to
/// PVAnalysis.eval, and the curve is kept as grey reference.
/// </summary>
public class PVToolUIManager : MonoBehaviour
{
    public static PVToolUIManager Instance;

    // Ventilator phases, as numbered in VentModel.
    private const int PHASE_INSP_PVTOOL = 5;
    private const int PHASE_EXP_PVTOOL_PFALL = 12;

    [SerializeField] private PVToolCurveDisplay pvCurveDisplay;
    [SerializeField] private CurveManager curveManager;
    [SerializeField] private Text txt_LIP;
    [SerializeField] private Text txt_UIP;
    [SerializeField] private Text txt_PDR;

    public float LIP = PVAnalysis.OFF_VALUE;
    public float UIP = PVAnalysis.OFF_VALUE;
    public float PDR = PVAnalysis.OFF_VALUE;

    private bool b_performingManeuver;
    private int curPhase;
    private int beginInsp, beginExp, endExp;

    public bool PerformingManeuver
    {
        get { return b_performingManeuver; }
    }

    /// <summary>
    /// Set by the ventilator on each phase change; marks where the inflation and the deflation
    /// limb begin and end in the loop buffers.
    /// </summary>
    public int CurPhase
    {
        get { return curPhase; }
        set
        {
            if (b_performingManeuver && pvCurveDisplay.MyVerticalCurveBuffer != null)
            {
                int samples = pvCurveDisplay.MyVerticalCurveBuffer.bufferValues.Count;
                if (value == PHASE_INSP_PVTOOL)
                {
                    beginInsp = samples;
                }
                else if (value == PHASE_EXP_PVTOOL_PFALL)
                {
                    beginExp = samples;
                }
                else if (curPhase == PHASE_EXP_PVTOOL_PFALL)
                {
                    endExp = samples;
                }
            }
            curPhase = value;
        }
    }

    void Awake()
    {
        Instance = this;
    }

    void Start()
    {
        EventSystemExtension.StartPVTool.AddListener(OnStartPVTool);
        EventSystemExtension.EndPVTool.AddListener(OnEndPVTool);
        EventSystemExtension.CancelPVTool.AddListener(OnCancelPVTool);
    }

    void OnDestroy()
    {
        EventSystemExtension.StartPVTool.RemoveListener(OnStartPVTool);
        EventSystemExtension.EndPVTool.RemoveListener(OnEndPVTool);
        EventSystemExtension.CancelPVTool.RemoveListener(OnCancelPVTool);
    }

    /// <summary>
    /// The start button of the PV tool screen.
    /// </summary>
    public void StartPVTool()
    {
        VentilatorLogic.Instance.parameterLogic.StartManeuver_PVTool();
    }

    void OnStartPVTool()
    {
        if (pvCurveDisplay.MyVerticalCurveBuffer == null)
        {
            pvCurveDisplay.MyVerticalCurveBuffer = curveManager.GetLoopBuffer("Volume");
            pvCurveDisplay.MyHorizontalCurveBuffer = curveManager.GetLoopBuffer("Paw");
            pvCurveDisplay.Startup();
        }
        pvCurveDisplay.ClearBuffer();
        beginInsp = beginExp = endExp = 0;
        b_performingManeuver = true;
        pvCurveDisplay.StartDrawing();
    }

    void OnEndPVTool()
    {
        b_performingManeuver = false;
        CurveBuffer volume = pvCurveDisplay.MyVerticalCurveBuffer;
        CurveBuffer pressure = pvCurveDisplay.MyHorizontalCurveBuffer;
        if (endExp <= beginExp)
        {
            endExp = volume.bufferValues.Count;
        }
        PVAnalysis.eval(pressure.bufferValues.ToArray(), volume.bufferValues.ToArray(),
            beginInsp, beginExp - beginInsp, beginExp, endExp - beginExp, out LIP, out UIP, out PDR);
        SetValueText(txt_LIP, LIP);
        SetValueText(txt_UIP, UIP);
        SetValueText(txt_PDR, PDR);

        pvCurveDisplay.ref_verticalCurveBuffer = new CurveBuffer(volume, true);
        pvCurveDisplay.ref_horizontalCurveBuffer = new CurveBuffer(pressure, true);
        pvCurveDisplay.DrawRefCurve = true;
    }

    void OnCancelPVTool()
    {
        b_performingManeuver = false;
        pvCurveDisplay.StopDrawing();
        pvCurveDisplay.ClearBuffer();
    }

    private void SetValueText(Text t, float value)
    {
        if (t != null)
        {
            t.text = value == PVAnalysis.OFF_VALUE ? "---" : value.ToString("0.0");
        }
    }
}
