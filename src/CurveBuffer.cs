/*
 * Holds one waveform's samples and picks its display scale automatically. Sample reads the current
 * value from the monitor, sets crossing flags against the active scale, and either writes into a
 * fixed sweep buffer (BufferSize above zero) or appends to a growing list (BufferSize zero).
 * AdjustActiveScale turns those flags into a new scale index, at each sweep wrap or, for growing
 * lists, inside ClearBuffer, and the flags are then reset. ClearBuffer can also snapshot the
 * growing list as a reference curve and hand a copy to CurveManager, while the Standby event drops
 * that snapshot.
 */
using UnityEngine;
using UnityEngine.Events;
using System.Collections.Generic;
using System.Linq;

[System.Serializable]
public class CurveBuffer
{
	/// <summary>
	/// Ranks one candidate scale inside AdjustActiveScale; Index points into Scales.
	/// </summary>
	public struct ScaleScore
	{
		public int Index;
		public float Score;
	}

	public string DisplayName;
    public string DisplayUnit;
	public string ID;
	public Color CurveColor;
	
	public int BufferSize;
	/// <summary>
	/// In sweep mode this has BufferSize entries that are overwritten in place; in growing mode it
	/// starts empty after each clear and gains one entry per Sample.
	/// </summary>
	public List<float> bufferValues;
	/// <summary>
	/// Reference snapshot taken by ClearBuffer; while it is not null, no new snapshot is taken.
	/// </summary>
	public List<float> storedBufferValues;
	/// <summary>
	/// Horizontal positions scaled to 0..1, one per slot; a bufferSize of 4 gives 0, 0.25, 0.5,
	/// 0.75.
	/// </summary>
	public List<float> bufferPositions;
	public string storedBufferDate = string.Empty;
	public string storedBufferTime = string.Empty;

	/// <summary>
	/// Sweep-mode write head, the next slot Sample fills; availableSamples counts the slots holding
	/// data and becomes BufferSize after the first wrap.
	/// </summary>
	public int currentSamplePosition = 0;
	public int availableSamples = 0;

	private VentCurveID m_curveId;
	private MonitorLogic m_Monitor;

	/// <summary>
	/// Set by Sample and read by AdjustActiveScale, they record what the signal did since the last
	/// rescale. Only PositiveNegative sets the two negative flags.
	/// </summary>
	private bool didCrossMaxValue = false;
	private bool didCrossMinValue = false;
	private bool didCrossMaxNegativeValue = false;
	private bool didCrossMinNegativeValue = false;

	public CurveScaleType myCurveScaleType;

	public AdditionalLine[] AdditionalLines;

	public ScaleDefinition[] Scales;
	public int ActiveScale;

	public float TimeScale;
	public int TimeDivisions;
	public int TimeLabelsEvery;
	
	public bool b_isHalfSize;
	public bool b_saveRefBuffer;
	public bool b_deleteRefBuffer;
	public bool b_isVertical;

	[SerializeField] private CurveManager myCurveManager;
	
	public CurveBuffer() { }
	
	/// <summary>
	/// The default path copies only the stored snapshot and positions, for reference curves; the PV
	/// path copies live values, scales and active scale. Neither path sets the monitor reference or
	/// subscribes to Standby, and the other fields keep their defaults.
	/// </summary>
	public CurveBuffer(CurveBuffer toCopy, bool isPVBuffer = false)
	{
		myCurveManager = Object.FindObjectOfType<CurveManager>();

		ID = toCopy.ID;
		DisplayName = toCopy.DisplayName;
		DisplayUnit = toCopy.DisplayUnit;
		BufferSize = toCopy.BufferSize;

		if (!isPVBuffer)
		{
			storedBufferDate = toCopy.storedBufferDate;
			storedBufferTime = toCopy.storedBufferTime;
			storedBufferValues = new List<float>(toCopy.storedBufferValues);
			bufferPositions = new List<float>(toCopy.bufferPositions);
			currentSamplePosition = 0;
			availableSamples = 0;
		}
		else
		{
			bufferValues = new List<float>(toCopy.bufferValues);
			Scales = new ScaleDefinition[toCopy.Scales.Length];
			System.Array.Copy(toCopy.Scales, Scales, toCopy.Scales.Length);
			ActiveScale = toCopy.ActiveScale;
		}
	}
	
	public CurveBuffer(string displayName, string displayUnit, string id, int bufferSize,
		CurveScaleType scaleType, ScaleDefinition[] scaleDef, int activeScale, float timeScale,
		int timeDivisions, int timeLabelsEvery, Color curveColor, AdditionalLine[] additionalLines = null)
	{
		myCurveManager = Object.FindObjectOfType<CurveManager>();
		
		DisplayName = displayName;
		DisplayUnit = displayUnit;
		ID = id;
		BufferSize = bufferSize;

		// INITIALIZE ARRAY AND FILL IT WITH ZEROS
		bufferValues = new List<float>();
		bufferPositions = new List<float>();
		// With BufferSize zero the loop adds nothing, so growing-mode lists start empty.
		for(int a=0; a<BufferSize; a++)
		{
			bufferValues.Add(0.0f);
			bufferPositions.Add((float)a*1.0f/(float)bufferSize);
		}
		currentSamplePosition = 0;
		availableSamples = 0;

		m_Monitor = VentilatorLogic.Instance.monitorLogic;
		// Resolved once so Sample can read by id; the "VTE" curve is computed separately in Sample
		// and does not use this id.
		m_curveId = m_Monitor.LookupCurveIndex(ID);

		didCrossMaxValue = false;
		didCrossMinValue = false;
		didCrossMaxNegativeValue = false;
		didCrossMinNegativeValue = false;

		myCurveScaleType = scaleType;
		Scales = scaleDef;
		ActiveScale = activeScale;

		TimeScale = timeScale;
		TimeDivisions = timeDivisions;
		TimeLabelsEvery = timeLabelsEvery;

		CurveColor = curveColor;

		if(additionalLines != null && additionalLines.Length > 0)
		{
			AdditionalLines = additionalLines;
		}
        
		// Keeps the stored reference curve until standby, when OnResetStoredBuffer discards it.
		EventSystemExtension.Standby.AddListener(OnResetStoredBuffer);
	}

	public MonitorLogic MonitorLogicRef { get { return m_Monitor; } }

	public void SetCurveTimeScale(float nTimeScale)
	{
		// Layouts 0 and 1 search the full-width list and layout 2 the half-width list;
		// Mathf.Approximately lets a float from a dropdown match without being bit-identical.
		CurveManager.CurveTimeScale curveTimeScale = null;
		switch (myCurveManager.layoutManager.i_currentLayout) {
			case 0:
			case 1:
				curveTimeScale = myCurveManager.list_fullCurvesTimeScales.Find(cts => Mathf.Approximately(cts.timeScale, nTimeScale));
				break;
			case 2:
				curveTimeScale = myCurveManager.list_halfCurvesTimeScales.Find(cts => Mathf.Approximately(cts.timeScale, nTimeScale));
				break;
			// Layouts above 2 keep the dropdown options of the layout before, so either list may hold the value.
			default:
				curveTimeScale = myCurveManager.list_fullCurvesTimeScales.Find(cts => Mathf.Approximately(cts.timeScale, nTimeScale)) ?? myCurveManager.list_halfCurvesTimeScales.Find(cts => Mathf.Approximately(cts.timeScale, nTimeScale));
				break;
		}

		TimeScale = curveTimeScale.timeScale;
		// The cast truncates, so a time scale of 7.5 gives 7 divisions.
		TimeDivisions = (int)curveTimeScale.timeScale;
		TimeLabelsEvery = curveTimeScale.labelInterval;
	}
	

	private void OnResetStoredBuffer()
	{
		// Setting null re-enables the snapshot branch in ClearBuffer, which only saves while
		// storedBufferValues is null.
		storedBufferValues = null;
		b_saveRefBuffer = false;
		b_deleteRefBuffer = false;
	}
	
	public void ClearBuffer(bool forceClear = false)
	{
	    // While frozen, neither the head nor the flags are reset, so the frozen curve stays as
	    // drawn.
	    if (TrendCursorControl.b_freezeIsActive)
	    {
	        return;
	    }
		currentSamplePosition = 0;
		availableSamples = 0;

		// Only growing buffers are emptied; sweep buffers keep their values and are overwritten
		// from slot 0.
		if(BufferSize == 0)
		{
			// During a PV maneuver the loop keeps growing unless the caller forces the clear; the
			// crossing flags also survive, since this returns before they are reset.
			if (!forceClear && PVToolUIManager.Instance && PVToolUIManager.Instance.PerformingManeuver)
			{
				return;
			}

			if(b_saveRefBuffer && storedBufferValues == null)
			{
				// Copied before bufferValues is replaced below, so the snapshot holds the loop
				// just finished; b_isVertical selects which CurveManager slot receives a copy made
				// through the default copy path.
				storedBufferValues = new List<float>(bufferValues);
				b_saveRefBuffer = false;

				if(b_isVertical)
				{
					myCurveManager.ref_storedVERBuffer = new CurveBuffer(this);
				}
				else
				{
					myCurveManager.ref_storedHorBuffer = new CurveBuffer(this);
				}
			}
			else if (!b_saveRefBuffer && b_deleteRefBuffer)
			{
				OnResetStoredBuffer();
			}

			bufferValues = new List<float>();
			bufferPositions = new List<float>();
			// Must run before the flags are cleared below, as it reads them; it reflects every
			// sample since the previous clear.
			AdjustActiveScale();
		}
		
		didCrossMaxValue = false;
		didCrossMinValue = false;
		didCrossMaxNegativeValue = false;
		didCrossMinNegativeValue = false;
	}
	
	public float GetScaleMax()
	{
		return Scales[ActiveScale].MaxScale;
	}

	public float GetNegativeScaleMax()
	{
		return Scales[ActiveScale].MinScale;
	}

	public void Sample(int newSamplePos)
	{
	    if (TrendCursorControl.b_freezeIsActive)
	    {
	        return;
	    }
		// SAMPLE DATA FROM MONITOR SCRIPT
		float sampleValue = 0;
		// While expiring, the sample is the volume at start of expiration minus the current
		// volume; 500 at SOE and 350 now gives (350 - 500) * -1 = 150. Outside expiration it is 0.
		if(ID.Equals("VTE")) {
			if(m_Monitor.IsExpiring)
			{
				sampleValue = m_Monitor.GetCurveValue(VentCurveID.Volume);
				sampleValue = sampleValue - m_Monitor.VolumeAtSOE;
				sampleValue = sampleValue * -1;
			}
			else
			{
				sampleValue = 0;
			}
		}
		else
		{
			sampleValue = m_Monitor.GetCurveValue(m_curveId);
		}

		// DETERMINE IF DATA CROSSES SPECIFIED SCALE VALUES
		//      SO WE CAN ADJUST THE SCALE HEIGHT

		switch(myCurveScaleType)
		{
			// The 40% test marks the scale as well used; with MaxScale 50 any sample above 20 sets
			// didCrossMinValue, which stops AdjustActiveScale from shrinking.
			case CurveScaleType.PositiveOnly:

				if(sampleValue > Scales[ActiveScale].MaxScale)
				{
					// OVER THE MAX
					didCrossMaxValue = true;
				}
				if(sampleValue > 0.4f * Scales[ActiveScale].MaxScale)
				{
					// MORE THAN 40% OF MAX VALUE
					didCrossMinValue = true;
				}

				break;

			// Magnitude is judged here, so -60 against MaxScale 50 counts as over the max.
			case CurveScaleType.Symmetric:

				if(Mathf.Abs(sampleValue) > Scales[ActiveScale].MaxScale)
				{
					// OVER THE MAX
					didCrossMaxValue = true;
				}
				if(Mathf.Abs(sampleValue) > 0.4f * Scales[ActiveScale].MaxScale)
				{
					// MORE THAN 40% OF MAX VALUE
					didCrossMinValue = true;
				}

				break;

			case CurveScaleType.PositiveNegative:
				
				// POSITIVE CHECK
				if(sampleValue > Scales[ActiveScale].MaxScale)
				{
					// OVER THE MAX
					didCrossMaxValue = true;
				}
				float compareValue = 0.4f * Scales[ActiveScale].MaxScale;
				if(sampleValue > compareValue)
				{
					// MORE THAN 40% OF MAX VALUE
					didCrossMinValue = true;
				}

				// NEGATIVE CHECK
				if(sampleValue < Scales[ActiveScale].MinScale)
				{
					// BELOW THE MAX NEGATIVE
					didCrossMaxNegativeValue = true;
				}
				// MinScale is treated as a negative bound; with MinScale -20 the 40% threshold is
				// -8.
				compareValue = 0.4f * Scales[ActiveScale].MinScale;
				if(sampleValue < compareValue)
				{
					// BELOW 40% OF MAX NEGATIVE VALUE
					didCrossMinNegativeValue = true;
				}

				break;
		}
		
		// STORE SAMPLE VALUE IN OR ARRAY IF REQUIRED
		if(BufferSize == 0)
		{
			// Growing mode ignores newSamplePos.
			bufferValues.Add(sampleValue);
		}
		else
		{
			// A head that moved backwards means the sweep wrapped: the tail from the old head and
			// the start up to newSamplePos get the same value, the buffer counts as full, the
			// scale is re-evaluated once per sweep, and the flags start fresh.
			if(newSamplePos < currentSamplePosition)
			{
				for(int a=currentSamplePosition; a<BufferSize; a++)
				{
					bufferValues[a] = sampleValue;
				}
				for(int a=0; a<newSamplePos; a++)
				{
					bufferValues[a] = sampleValue;
				}
				availableSamples = BufferSize;
				currentSamplePosition = newSamplePos;

				AdjustActiveScale();

				didCrossMaxValue = false;
				didCrossMinValue = false;
				didCrossMaxNegativeValue = false;
				didCrossMinNegativeValue = false;
			}
			else
			{
				// Every skipped slot gets the latest value: head 10 and newSamplePos 13 write
				// slots 10, 11 and 12, while equal positions write nothing. newSamplePos must not
				// exceed BufferSize.
				for(int a=currentSamplePosition; a<newSamplePos; a++)
				{
					bufferValues[a] = sampleValue;
				}
				availableSamples = Mathf.Max(availableSamples, newSamplePos);
				currentSamplePosition = newSamplePos;
			}
		}
	}
	
	// ADJUST SCALE FOR THE CURVE
	private void AdjustActiveScale()
	{
		// Each indicator is 1 to grow, -1 to shrink (never past 40%) and 0 to keep. For
		// PositiveOnly and Symmetric the negative flags stay false, so symbolIndicatorNeg is
		// always -1 there.
		int symbolIndicatorPos = 0;
		int symbolIndicatorNeg = 0;

		if(didCrossMaxValue)
		{
			symbolIndicatorPos = 1;
		}
		else if(!didCrossMinValue)
		{
			symbolIndicatorPos = -1;
		}

		if(didCrossMaxNegativeValue)
		{
			symbolIndicatorNeg = 1;
		}
		else if (!didCrossMinNegativeValue)
		{
			symbolIndicatorNeg = -1;
		}

		if(!(symbolIndicatorPos==0 && symbolIndicatorNeg==0))
		{
			List<ScaleScore> ScaleScores = new List<ScaleScore>();
			for(int i=0; i<Scales.Length; i++)
			{
				float deltaPOS = 0.0f;
				float deltaNEG = 0.0f;

				if(symbolIndicatorPos<0)
				{
					if(Scales[i].MaxScale < Scales[ActiveScale].MaxScale)
					{
						// With maxima 10, 20 and 50, active 20 and a shrink request, 10 scores
						// 1/(20-10) = 0.1, 20 scores 0 and 50 scores -1, so the nearest smaller
						// scale ranks highest.
						deltaPOS = 1.0f / (0.0f - (Scales[i].MaxScale - Scales[ActiveScale].MaxScale));
					}
					else if (Scales[i].MaxScale > Scales[ActiveScale].MaxScale)
					{
						deltaPOS = -1.0f;
					}
				}
				else if(symbolIndicatorPos>0)
				{
					if(Scales[i].MaxScale > Scales[ActiveScale].MaxScale)
					{
						deltaPOS = 1.0f / (0.0f + (Scales[i].MaxScale - Scales[ActiveScale].MaxScale));
					}
					else if (Scales[i].MaxScale < Scales[ActiveScale].MaxScale)
					{
						deltaPOS = -1.0f;
					}
				}
				else
				{
					if(Scales[i].MaxScale == Scales[ActiveScale].MaxScale)
					{
						deltaPOS = 1.0f;
					}
					else
					{
						deltaPOS = -1.0f;
					}
				}

				if(symbolIndicatorNeg<0)
				{
				 	if(Scales[i].MinScale > Scales[ActiveScale].MinScale)
					{
					 	// Shrinking the negative side favours a MinScale closer to zero; scales
					 	// sharing the active MinScale add 0 here.
					 	deltaNEG = 1.0f / (0.0f + (Scales[i].MinScale - Scales[ActiveScale].MinScale));
					}
					else if (Scales[i].MinScale < Scales[ActiveScale].MinScale)
					{
						deltaNEG = -1.0f;
					}
				}
				else if(symbolIndicatorNeg>0)
				{
				 	if(Scales[i].MinScale < Scales[ActiveScale].MinScale)
					{
					 	deltaNEG = 1.0f / (0.0f - (Scales[i].MinScale - Scales[ActiveScale].MinScale));
					}
					else if (Scales[i].MinScale > Scales[ActiveScale].MinScale)
					{
						deltaNEG = -1.0f;
					}
				}
				else
				{
					if(Scales[i].MinScale == Scales[ActiveScale].MinScale)
					{
						deltaNEG = 1.0f;
					}
					else
					{
						deltaNEG = -1.0f;
					}
				}

				ScaleScore newScore = new ScaleScore();
				newScore.Index = i;
				// One rejected side makes the whole candidate -1. The active scale scores at least
				// 0 on each side, so a -1 candidate never wins and the index stays put when
				// nothing is better.
				if(deltaPOS>=0 && deltaNEG>=0)
				{
					newScore.Score = deltaPOS + deltaNEG;
				}
				else
				{
					newScore.Score = -1.0f;
				}
				ScaleScores.Add(newScore);
			}
			// A descending sort puts the best score first; Scales must not be empty for First.
			ScaleScores.Sort((a, b) => { return b.Score.CompareTo(a.Score); });
			ActiveScale = ScaleScores.First().Index;
		}

	}

	private void OnDestroy()
	{
		// Removes the Standby subscription made by the main constructor.
		EventSystemExtension.Standby.RemoveListener(OnResetStoredBuffer);
	}
}
