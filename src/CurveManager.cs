/*
 * Keeps one running curve buffer and one loop buffer per curve definition and feeds them samples
 * in step with the ventilator run mode. Start builds both arrays, shows the first two curves
 * through the layout manager and subscribes to breath and curve events. While the run mode is
 * Running, FixedUpdate moves a time cursor that wraps at the time axis width and samples each
 * curve buffer at the matching slot. RestartDrawingCurves resets the cursor and clears the curve
 * buffers, and SetTimeAxisWidth changes the width and looks up divisions and label interval for
 * the current layout. Lookups by index or display name read the arrays built in Start, so they
 * need Start to have run.
 */
using UnityEngine;
using System.Collections.Generic;

public class CurveManager : MonoBehaviour
{

	#region Public Member Variables

	/// <summary>
    /// Reference to the layout manager in the scene. This is important to quickly find stuff 
    /// without using find in the following.
    /// </summary>
    public LayoutManager layoutManager;

	/// <summary>
	/// Indexed in step with curveBuffers and loopBuffers: entry i of each array is built from
	/// definition i in Start.
	/// </summary>
	public CurveDefinition[] CurveDefinitions;
	/// <summary>
	/// Each pair names two indexes into loopBuffers, one for the vertical and one for the
	/// horizontal axis of a loop.
	/// </summary>
	public LoopIDPair[] LoopIDArray;
    public CurveDefinition[] TrendDefinitions;

    public Color LoopColor;
	public Color TrendLineColor;
	public Color TrendFillColor;

	public CurveBuffer[] curveBuffers;
	public CurveBuffer[] loopBuffers;

	public CurveBuffer ref_storedHorBuffer;
	public CurveBuffer ref_storedVERBuffer;

    public int i_curCurveID;

	#endregion

	#region Private Member Variables

    /// <summary>
    /// Flag to update the curves or not.
    /// </summary>
    private bool updateCurves;

    /// <summary>
    /// Cursor position in seconds, kept in the range from 0 up to curveTimeAxisWidth by FixedUpdate
    /// and set back to 0 on restart.
    /// </summary>
    private float curveTime;
	private float trendTime;
	private float nextTrendUpdateTime;
	private float nextTrendUpdateIncrement;

    /// <summary>
    /// Width of the curve time axis
    /// </summary>
    private float curveTimeAxisWidth;

    /// <summary>
    /// Width of the trend time axis in seconds.
    /// </summary>
    private float curveTrendAxisWidth = 3600f;

    private int timeAxisDivisions;

    /// <summary>
    /// Interval of the labels on the time axis.
    /// </summary>
    private int timeAxisLabelsEvery = 2;

	/// <summary>
	/// Number of samples in each curve buffer.
	/// </summary>
	private int curveSampleNum = 1024;

    #endregion



    #region Serializable Curve Time Scale
    /// <summary>
    /// Pairs a time axis width in seconds with a label interval; SetTimeAxisWidth finds entries by
    /// width and takes the division count from the width's integer part.
    /// </summary>
    [System.Serializable]
    public class CurveTimeScale
    {
        public float timeScale;
        public int labelInterval;

        public CurveTimeScale(float timeScale, int labelInterval)
        {
            this.timeScale = timeScale;
            this.labelInterval = labelInterval;
        }
    }
    #endregion

    #region Time Scale Lists

    /// <summary>
    /// Entries are matched with Mathf.Approximately against the requested width, so every width the
    /// dropdowns offer needs an entry in the list used by the current layout.
    /// </summary>
    public List<CurveTimeScale> list_fullCurvesTimeScales = new List<CurveTimeScale>();
    public List<CurveTimeScale> list_halfCurvesTimeScales = new List<CurveTimeScale>();
    public List<CurveTimeScale> list_allCurvesTimeScales = new List<CurveTimeScale>();

    #endregion

    /// <summary>
    /// Increments before returning, so each call yields a value one higher than the last; with the
    /// counter at 0 the first call returns 1.
    /// </summary>
    public int GetCurCurveID()
    {
       return ++i_curCurveID;
    }

    /// <summary>
    /// Slot index into each curve buffer for the current cursor time, between 0 and curveSampleNum
    /// - 1.
    /// </summary>
    private int curveSamplePos;

    void Awake ()
    {
        // Default width is 11 seconds with 11 divisions when isC6 is set, otherwise 7 and 7, one
        // division per second; the buffers created in Start take these values.
        var isC6 = ApplicationManager.Instance.isC6;

        curveTimeAxisWidth = isC6 ? 11f : 7f;
        timeAxisDivisions = isC6 ? 11 : 7;

    }

    // Use this for initialization, not awake
    // because otherwise every script coupling to the curve manager directly has problems
	void Start ()
	{
		// init reference points
		var vent = VentilatorLogic.Instance;
		
        // Create running curve/loop buffers and curves/loops.
		curveBuffers = new CurveBuffer[CurveDefinitions.Length];
		loopBuffers = new CurveBuffer[CurveDefinitions.Length];


		for (int i = 0; i < CurveDefinitions.Length; i++)
		{
			curveBuffers[i] = new CurveBuffer(
                CurveDefinitions[i].DisplayName, 
                CurveDefinitions[i].DisplayUnit, 
                CurveDefinitions[i].ID, 
                curveSampleNum, // sample array size 
                CurveDefinitions[i].myCurveScaleType, 
                CurveDefinitions[i].ScaleDefinitions,
                CurveDefinitions[i].DefaultScale,  // displayed width on screen
                curveTimeAxisWidth, 
                timeAxisDivisions,
                timeAxisLabelsEvery, 
                CurveDefinitions[i].CurveColor, 
                null);
			
			// Same settings as the curve buffer, but with a sample array size of 0 and the shared
			// LoopColor instead of the curve's own colour.
			loopBuffers[i] = new CurveBuffer(
                CurveDefinitions[i].DisplayName, 
                CurveDefinitions[i].DisplayUnit, 
                CurveDefinitions[i].ID, 
                0, 
                CurveDefinitions[i].myCurveScaleType, 
                CurveDefinitions[i].ScaleDefinitions, 
                CurveDefinitions[i].DefaultScale, 
                curveTimeAxisWidth, 
                timeAxisDivisions,
                timeAxisLabelsEvery,
                LoopColor, 
                null);
            
            // Definitions with extra lines get both buffers rebuilt with those lines attached,
            // replacing the pair created just above.
            if (CurveDefinitions[i].AdditionalLines != null && CurveDefinitions[i].AdditionalLines.Length > 0)
            {
                curveBuffers[i] = new CurveBuffer(
                    CurveDefinitions[i].DisplayName, 
                    CurveDefinitions[i].DisplayUnit, 
                    CurveDefinitions[i].ID, 
                    curveSampleNum, 
                    CurveDefinitions[i].myCurveScaleType, 
                    CurveDefinitions[i].ScaleDefinitions, 
                    CurveDefinitions[i].DefaultScale, 
                    curveTimeAxisWidth, 
                    timeAxisDivisions,
                    timeAxisLabelsEvery,
                    CurveDefinitions[i].CurveColor, 
                    CurveDefinitions[i].AdditionalLines);

                loopBuffers[i] = new CurveBuffer(
                    CurveDefinitions[i].DisplayName, 
                    CurveDefinitions[i].DisplayUnit, 
                    CurveDefinitions[i].ID, 
                    0, 
                    CurveDefinitions[i].myCurveScaleType, 
                    CurveDefinitions[i].ScaleDefinitions, 
                    CurveDefinitions[i].DefaultScale, 
                    curveTimeAxisWidth, 
                    timeAxisDivisions,
                    timeAxisLabelsEvery,
                    LoopColor,
                    CurveDefinitions[i].AdditionalLines);
            }
		}
        
        // Needs at least two curve definitions and an assigned layoutManager; the first two
        // buffers go to display positions 1 and 2.
        this.layoutManager.CreateCurveDisplay(this.curveBuffers[0], 1);
        
		this.layoutManager.CreateCurveDisplay(this.curveBuffers[1], 2);

		// Each breath start clears the loop buffers so every breath draws a fresh loop; the other
		// three events restart the running curves.
		EventSystemExtension.StartBreath.AddListener(this.SampleLoops);
		EventSystemExtension.ChangeTrendCursorMode.AddListener(this.RestartDrawingCurves);
        EventSystemExtension.ChangedCurve.AddListener(this.RestartDrawingCurves);
        EventSystemExtension.ResetCurves.AddListener(this.RestartDrawingCurves);

        if (this.layoutManager != null) {
            for (int i = 0; i < layoutManager.AvailableLayouts.Length; i++) {
                this.layoutManager.LoadDefaultIntoSaves(i);
            }
        }
	}

    /// <summary>
    /// Removes the same four listeners added in Start so the shared events stop calling into this
    /// destroyed component.
    /// </summary>
    void OnDestroy()
    {
        EventSystemExtension.StartBreath.RemoveListener(this.SampleLoops);
        EventSystemExtension.ChangeTrendCursorMode.RemoveListener(this.RestartDrawingCurves);
        EventSystemExtension.ChangedCurve.RemoveListener(this.RestartDrawingCurves);
        EventSystemExtension.ResetCurves.RemoveListener(this.RestartDrawingCurves);
    }

	/// <summary>
	/// Clears only while drawing is active; in standby the loops keep their last content.
	/// </summary>
	public void SampleLoops()
	{
		if (this.updateCurves)
		{
			foreach (var loopBuffer in loopBuffers)
			{
				loopBuffer.ClearBuffer(false);
			}
		}
	}

	#region Curve Buffer Lists
    /// <summary>
    /// Returns null for any id outside the buffer array instead of throwing.
    /// </summary>
    public CurveBuffer GetCurveBufferWithID(int id) {
        if (id > -1 && id < curveBuffers.Length) {
            return curveBuffers[id];
        }

        return null;
    }

	/// <summary>
	/// Out-of-range ids are ignored without raising ChangedCurve; a valid id displays the buffer
	/// and then fires the event, which restarts curve drawing through the listener added in Start.
	/// </summary>
	public void CreateCurve(int id)
	{
        if (id > -1 && id < curveBuffers.Length)
        {
            layoutManager.CreateCurveDisplay( curveBuffers[id]);
			EventSystemExtension.TriggerChangedCurve();
        }
    }

    // Incase we need to do stuff later on in curve mngr.
    public void CurveOffForCurveManager()
    {
        EventSystemExtension.TriggerChangedCurve();
    }

    /// <summary>
    /// The pair holds the vertical loop buffer as key and the horizontal one as value, or null for
    /// both when the id, either definition index or either buffer is invalid, so callers must check
    /// for null.
    /// </summary>
    public KeyValuePair<CurveBuffer, CurveBuffer> GetLoopCurveBufferKeyValPairByID(int id)
	{
		var result = new KeyValuePair<CurveBuffer, CurveBuffer>(null, null);
		if (id > -1 && id < LoopIDArray.Length)
		{
            if (LoopIDArray[id].VertCurveDefID > -1 && LoopIDArray[id].VertCurveDefID < loopBuffers.Length && LoopIDArray[id].HorizontalDefID > -1 && LoopIDArray[id].HorizontalDefID < loopBuffers.Length)
			{
				if (loopBuffers[LoopIDArray[id].HorizontalDefID] == null) {                    
					return result;
				}
				if (loopBuffers[LoopIDArray[id].VertCurveDefID] == null) {
					return result;
				}
				result = new KeyValuePair<CurveBuffer, CurveBuffer>(loopBuffers[LoopIDArray[id].VertCurveDefID], loopBuffers[LoopIDArray[id].HorizontalDefID]);
				return result;
			}
			
            return result;
		}
		return result;
	}

	/// <summary>
	/// Uses the same checks as GetLoopCurveBufferKeyValPairByID and does nothing when any of them
	/// fails.
	/// </summary>
	public void CreateLoop(int id)
	{
		if (id > -1 && id < LoopIDArray.Length)
		{
            if (LoopIDArray[id].VertCurveDefID > -1 && LoopIDArray[id].VertCurveDefID < loopBuffers.Length && LoopIDArray[id].HorizontalDefID > -1 && LoopIDArray[id].HorizontalDefID < loopBuffers.Length)
            {
                if (loopBuffers[LoopIDArray[id].HorizontalDefID] == null) {
                    return;
			    }
                if (loopBuffers[LoopIDArray[id].VertCurveDefID] == null) {
                    return;
                }
                layoutManager.CreateLoopDisplay(loopBuffers[LoopIDArray[id].VertCurveDefID], loopBuffers[LoopIDArray[id].HorizontalDefID]);
            }
		}
	}
    #endregion

    // Update is called once per frame
    void Update ()
    {
    }

	void FixedUpdate()
	{
        var vent = VentilatorLogic.Instance;

        // Running starts drawing if it was stopped, and that restart clears the buffers; Standby
        // stops sampling. Any other run mode leaves updateCurves as it was.
        switch (vent.RunModeActive)
		{
			case RunMode.Running:
				if (!this.updateCurves)
				{
					this.RestartDrawingCurves();
				}
				break;

			case RunMode.Standby:
				this.updateCurves = false;
				break;
		}

		// Sample all Buffers
		
		if (this.updateCurves)
		{
			// Inside FixedUpdate Time.deltaTime is the fixed step. Example with width 7 and 1024
			// samples: a cursor at 3.5 s gives floor(3.5 * 1024 / 7) = 512, at 6.99 s it gives
			// 1022, and the clamp keeps the slot below 1024; past 7 s the cursor wraps to the left
			// edge and overwrites old samples.
			this.curveTime = Mathf.Repeat(this.curveTime + Time.deltaTime, this.curveTimeAxisWidth);
            
            this.curveSamplePos = Mathf.Clamp(
				Mathf.FloorToInt(this.curveTime * this.curveSampleNum / this.curveTimeAxisWidth),
				0, this.curveSampleNum - 1
			);

			for (int i = 0; i < curveBuffers.Length; i++)
			{
                // sample all curves we got -> adds new value at "now"
                this.curveBuffers[i].Sample(this.curveSamplePos);
			}

			foreach (var loopBuffer in this.loopBuffers)
			{
                // there is no need to store loops over a whole waveform.
				loopBuffer.Sample(0);
			}

			// Grows only while drawing, and RestartDrawingCurves does not reset it.
			this.trendTime += Time.deltaTime;
		}
	}

	/// <summary>
	/// Loop buffers are not touched here; SampleLoops clears them at each breath.
	/// </summary>
	private void ClearCurveBuffers()
	{
		foreach (var curveBuffer in this.curveBuffers)
		{
			curveBuffer.ClearBuffer(false);
		}
	}

	/// <summary>
	/// ChangeCurveTiming calls this and the layout manager's update before RestartDrawingCurves.
	/// Passing the current width again does nothing.
	/// </summary>
	public void SetTimeAxisWidth(float newValue)
	{
        if (newValue != curveTimeAxisWidth)
        {
            // store the new axis width
            curveTimeAxisWidth = newValue;

            // pass the new time scale to every curve buffer
            foreach (var curveBuffer in curveBuffers)
            {
                curveBuffer.SetCurveTimeScale(curveTimeAxisWidth);
            }

            // Layouts 0 and 1 use the full-curve list, layout 2 the half-curve list, later layouts
            // (which keep the options of the layout before) either list. newValue must have an
            // entry in the list used; that entry supplies width, divisions and label interval.
            CurveTimeScale curveTimeScale = null;
            switch (layoutManager.i_currentLayout)
            {    
                case 0:
                case 1:
                     curveTimeScale = list_fullCurvesTimeScales.Find(cts => Mathf.Approximately(cts.timeScale, newValue));
                     break;
                case 2:
                     curveTimeScale = list_halfCurvesTimeScales.Find(cts => Mathf.Approximately(cts.timeScale, newValue));
                     break;
                default:
                    curveTimeScale = list_fullCurvesTimeScales.Find(cts => Mathf.Approximately(cts.timeScale, newValue)) ?? list_halfCurvesTimeScales.Find(cts => Mathf.Approximately(cts.timeScale, newValue));
                    break;
            }

            curveTimeAxisWidth = curveTimeScale.timeScale;
            // Divisions are the integer part of the width, so 5.5 s gives 5 divisions and 11 s
            // gives 11.
            timeAxisDivisions = (int)curveTimeScale.timeScale;
            timeAxisLabelsEvery = curveTimeScale.labelInterval;
        }

	}

    /// <summary>
    /// Function Overload Triggered by EventSystem
    /// </summary>
    /// <param name="increment">Trigger Value for Starting/Stopping</param>
	public void RestartDrawingCurves(float increment)
	{
		// Only this exact sentinel value restarts drawing; any other value the event carries is
		// ignored.
		if (increment == -1000000.0f)
		{
			RestartDrawingCurves();
		}
	}

	/// <summary>
	/// Moves cursor and slot back to the left edge and clears all curve buffers; loop buffers are
	/// left alone.
	/// </summary>
	public void RestartDrawingCurves()
	{
		this.updateCurves = true;
		this.curveTime = 0.0f;
		this.curveSamplePos = 0;
		this.ClearCurveBuffers();
	}

	/// <summary>
	/// Finds the loop buffer with the given display name.
	/// </summary>
	public CurveBuffer GetLoopBuffer(string id)
	{
		// Linear search with ordinal, case-sensitive Equals on DisplayName; the first match wins,
		// and no match logs an error and returns null.
		for (int i = 0; i < loopBuffers.Length; i++)			
		{
			if (loopBuffers[i].DisplayName.Equals(id))
			{
				return loopBuffers[i];
			}
		}
		Debug.LogError("Could not find loop buffer with id: " + id);
		return null;
	}

	/// <summary>
	/// Finds the curve buffer with the given display name.
	/// </summary>
	/// <param name="id">Identifier name</param>
	public CurveBuffer GetCurveBuffer(string id)
    {
		for (int i = 0; i < curveBuffers.Length; i++)
		{
			if (curveBuffers[i].DisplayName.Equals(id))
			{
				return curveBuffers[i];
			}
		}

		Debug.LogError("Could not find curve buffer with id: " + id);
		return null;
	}
}
