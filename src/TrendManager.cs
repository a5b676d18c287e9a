/*
 * Builds one monitor trend per trend definition at Start, keeps buffers of recent trend values by
 * key, and hands trends to the layout manager for display. Start fills m_trends in step with
 * trendDefinitions, and adds a storage entry in list_trendValueDataPoints for Pcuff and for each
 * trend the monitor creates. The entry is keyed by the first one or two parameter UnityIDs. While
 * the ventilator is running, Update polls the update flag of the first non-null trend: redrawAxis
 * raises OnRedrawAxis, and any other non-nop flag copies each trend's newest value into the
 * buffers and raises OnUpdateTrendData. Time range changes arrive through the ChangeTrendTimeRange
 * event, which Start subscribes to and OnDestroy removes.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// 各種トレンドに関する操作を行うクラスです
/// </summary>
public class TrendManager : MonoBehaviour {

	/// <summary>
	/// Optional; when null, Start skips the label hand-off and both CreateTrend overloads do
	/// nothing.
	/// </summary>
	public LayoutManager myLayoutManager;
	/// <summary>
	/// Indexed by CreateTrend; Start may replace a null or empty Scales_Def here in place with the
	/// default scale list.
	/// </summary>
	public TrendDefinition[] trendDefinitions;		//定義から配列を作る
	
    /// <summary>
    /// Copied into a new array for the layout manager in Start, so later edits to this list are not
    /// seen there.
    /// </summary>
    [SerializeField]
    public List<ParamKeyToLabel> ParamIDsToLabels = new List<ParamKeyToLabel>();
    
	/// <summary>
	/// Index i here stays aligned with trendDefinitions: Pcuff entries, definitions without FirstID
	/// and trends the monitor cannot create hold null.
	/// </summary>
	private List<IMonitorTrend> m_trends = new List<IMonitorTrend>();

    /// <summary>
    /// Each entry's value is a list of channels (0 for the first parameter, 1 for the second), each
    /// capped at 3600 samples by Update.
    /// </summary>
    [SerializeField]
	private List<TrendKeyValuePair> list_trendValueDataPoints = new List<TrendKeyValuePair>();
    
    // Init
	private void Start() {
		if(myLayoutManager != null){
	        //サイズの管理はlayoutManagerに移行中
	        myLayoutManager.allParamsToLabelIds = ParamIDsToLabels.ToArray();
		}
		// Removed again in OnDestroy so the event does not keep calling into this component.
		EventSystemExtension.ChangeTrendTimeRange.AddListener(SelectTrendTimeRange);
        // CreateTrend all available 
        for(int i = 0; i < trendDefinitions.Length; ++i) {
            // Pcuff gets a storage slot under its control name but no trend object.
            if(trendDefinitions[i].ControlName.Equals("Pcuff")) {
                // Pcuff takes a null in m_trends to keep indices aligned, so CreateTrend for it
                // builds a placeholder from its IDs.
                TrendKeyValuePair entry = new TrendKeyValuePair("Pcuff", new List<List<float>>());
                list_trendValueDataPoints.Add(entry);
                m_trends.Add(null);
                continue;
            }
            // A definition without FirstID gets neither a trend object nor a storage slot.
            if (trendDefinitions[i].FirstID != null && trendDefinitions[i].FirstID != string.Empty) { // First is needed!!
                // A null or empty scale list gets the default 21-step list; TrendScaleSelector
                // indexes into it, so it needs at least one value.
                if (trendDefinitions[i].Scales_Def == null) {
                    trendDefinitions[i].Scales_Def = new float[] { 1.0f, 1.2f, 1.6f, 2.0f, 3.0f, 4.0f, 5.0f, 6.0f, 7.0f, 8.0f, 10.0f, 12.0f, 16.0f, 20.0f, 32.0f, 56.0f, 120.0f, 240.0f, 480.0f, 960.0f, 2000.0f };
                }
                if (trendDefinitions[i].Scales_Def.Length == 0) {
                    trendDefinitions[i].Scales_Def = new float[] { 1.0f, 1.2f, 1.6f, 2.0f, 3.0f, 4.0f, 5.0f, 6.0f, 7.0f, 8.0f, 10.0f, 12.0f, 16.0f, 20.0f, 32.0f, 56.0f, 120.0f, 240.0f, 480.0f, 960.0f, 2000.0f };
                }
                TrendScaleSelector trendScaleSelector = new TrendScaleSelector(trendDefinitions[i].Scales_Def);
                IMonitorTrend newTrend;
                // Non-empty IDs are collected in order, so the monitor receives one, two or three
                // of them.
                List<string> foundIDs = new List<string>();
                foundIDs.Add(trendDefinitions[i].FirstID);
                if (trendDefinitions[i].SecondID != null && trendDefinitions[i].SecondID != string.Empty) {
                    foundIDs.Add(trendDefinitions[i].SecondID);
                }
                if (trendDefinitions[i].ThirdID != null && trendDefinitions[i].ThirdID != string.Empty) {
                    foundIDs.Add(trendDefinitions[i].ThirdID);
                }
                newTrend =  VentilatorLogic.Instance.monitorLogic.createTrend(trendScaleSelector, foundIDs.ToArray());
                // Added even when null, keeping m_trends index i matched to trendDefinitions index
                // i.
                m_trends.Add(newTrend);
                // A null trend gets no storage entry, so no buffer exists for its IDs.
                if (newTrend == null){
                	Debug.Log("m is null for "+trendDefinitions[i].FirstID+" and "+ trendDefinitions[i].SecondID + " and "+ trendDefinitions[i].ThirdID);
                	continue;
                }
                // Key is the first UnityID plus the second if present, e.g. "A" and "B" give "AB";
                // Update builds the same key to find this entry.
                string trendKey = newTrend.getParameters()[0].UnityID;
                if (newTrend.getParameters().Length > 1) {
                    trendKey += newTrend.getParameters()[1].UnityID;
                }
                TrendKeyValuePair trendTestValues = new TrendKeyValuePair(trendKey, new List<List<float>>());
                list_trendValueDataPoints.Add(trendTestValues);
            } else { // WARNING! missing definition
                m_trends.Add(null);
            }
        }
	}

	/// <summary>
	/// Matches a Text's label against ControlName; three names show a not-available message
	/// instead. Every definition with a matching name is created, not only the first.
	/// </summary>
	public void CreateTrendWithTextAsset(Text t) {
		string tName = t.text;
		if (tName.Equals("Pcuff") || tName.Equals("Oxygenation Control") || tName.Equals("Ventilation Control")  ){
			UserMessage warning = FindObjectOfType<UserMessage>();
			warning.SetActiveAndSetText("ERROR_function_not_available");
			return;
		}
		
		for(int i = 0; i < trendDefinitions.Length; ++i) {
			if (tName.Equals(trendDefinitions[i].ControlName)) {
				CreateTrend(i);
			}
		}
	}

	/// <summary>
	/// Shows definition i: the real trend if one exists, else a placeholder of labels with unit
	/// "---" built from the definition's IDs; the layout entry is then tagged with i at position
	/// -1. Out-of-range i or no layout manager does nothing.
	/// </summary>
	public void CreateTrend(int i) { // "int i" == trend definition ID / index
		if (i > -1 && i < m_trends.Count && myLayoutManager != null) { // i is definitions ID
			if (m_trends [i] != null) {
                Debug.Log("Create trend object");
                myLayoutManager.CreateTrendObject(m_trends[i]);
			} else {
				List<ParamFacade> newSet = new List<ParamFacade>();
				// A null ID passes this check, since only string.Empty is excluded.
				if (trendDefinitions[i].FirstID != string.Empty) {
					ParamFacade f;
					f = new ParamFacade ();
					f.Label = trendDefinitions [i].FirstID;
					f.Unit = "---";
					newSet.Add (f);
				}
				if (trendDefinitions[i].SecondID != string.Empty) {
					ParamFacade f;
					f = new ParamFacade ();
					f.Label = trendDefinitions [i].SecondID;
					f.Unit = "---";
					newSet.Add (f);
				}
				if (trendDefinitions[i].ThirdID != string.Empty) {
					ParamFacade f;
					f = new ParamFacade ();
					f.Label = trendDefinitions [i].ThirdID;
					f.Unit = "---";
					newSet.Add (f);
				}
				myLayoutManager.CreateTrendObject (newSet.ToArray ());
                Debug.LogWarning("Create Empty parameter Trend!");
			}
			myLayoutManager.IDTrendByArrayPosWith (i, -1);
		}
	}

    /// <summary>
    /// Same as CreateTrend(int), but places the trend at the given layout position and records that
    /// position with i.
    /// </summary>
    public void CreateTrend(int i, int position) { // "int i" == trend definition ID / index
        if (i > -1 && i < m_trends.Count && myLayoutManager != null) { // i is definitions ID
            if (m_trends [i] != null) {
                myLayoutManager.CreateTrendObject(m_trends[i], position);
			} else {
				List<ParamFacade> newSet = new List<ParamFacade>();
				if (trendDefinitions[i].FirstID != string.Empty) {
					ParamFacade f;
					f = new ParamFacade ();
					f.Label = trendDefinitions [i].FirstID;
					f.Unit = "---";
					newSet.Add (f);
				}
				if (trendDefinitions[i].SecondID != string.Empty) {
					ParamFacade f;
					f = new ParamFacade ();
					f.Label = trendDefinitions [i].SecondID;
					f.Unit = "---";
					newSet.Add (f);
				}
				if (trendDefinitions[i].ThirdID != string.Empty) {
					ParamFacade f;
					f = new ParamFacade ();
					f.Label = trendDefinitions [i].ThirdID;
					f.Unit = "---";
					newSet.Add (f);
				}
				myLayoutManager.CreateTrendObject(newSet.ToArray(), position);
                Debug.Log("Create Empty parameter Trend...");
			}
			myLayoutManager.IDTrendByArrayPosWith (i, position);
        }
    }

	void Update() {
        // Nothing is sampled or reset unless Running, so a pending flag waits until running
        // resumes.
        if (VentilatorLogic.Instance.RunModeActive != RunMode.Running){
            return;
        }
		// Only the first existing trend's update flag is read and reset, so it drives the refresh
		// of every trend.
		IMonitorTrend firstTrend = m_trends.Find(t => t != null);
		if (firstTrend == null) {
			return;
		}
		MonitorTrendUpdate trendUpdate = firstTrend.GetUpdate();
        if (!trendUpdate.Equals(MonitorTrendUpdate.nop)) {
            // A redraw request only raises OnRedrawAxis; no data is stored in that frame.
            if (trendUpdate.Equals(MonitorTrendUpdate.redrawAxis)) {
                if (OnRedrawAxis != null) {
                    OnRedrawAxis();
                }
            } else {
			
                //Storing Trends in a List
                foreach (IMonitorTrend m in m_trends) {
                    if (m == null) {
                        continue;
                    }
                    // Only the first plot point of each trend is stored; later points are read
                    // through and dropped.
                    IMonitorTrendPlots plots = m.getPlots();
                    float x;
                    float[] y;
                    bool isFirstTime = true;
                    while (plots.hasNext()) {
                        plots.next(out x, out y);
                        if (isFirstTime) {
                            isFirstTime = false;
						
                            //Get value for this trend
                            List<float> values = new List<float>();
                            // NEGATIVE_INVALID marks a missing sample and is not stored; y[1] is
                            // only read when the trend has two or more parameters.
                            if (y [0] != Parameter.NEGATIVE_INVALID) {
                                values.Add(y [0]);
                            }
                            
                            string key = m.getParameters()[0].UnityID;
                           
                            if (m.getParameters().Length > 1) {
                                key += m.getParameters()[1].UnityID;
                                if (y [1] != Parameter.NEGATIVE_INVALID) {
                                    values.Add(y [1]);
                                }
                            }
                            // Found by the same key Start built, so an entry exists for each
                            // non-null trend.
                            TrendKeyValuePair trendPair = list_trendValueDataPoints.Find(entry => entry.key.Equals(key));
                            //Lookup and insert into list
                            if ((trendPair.value.Count).Equals(0)) {
                                // The first sample creates channel 0.
                                trendPair.value.Add(new List<float>());
                            }
                            if (values.Count < 1){
                            }else{
                            //Upscale Frequency
                            for (int u = 0; u < 22; ++u) {
                            	// Each sample is written 22 times, so one update adds 22 entries
                            	// per channel and the 3600 cap holds about 163 updates.
                            	trendPair.value[0].Add(values[0]);
                            }
                            
                            }
                            if (values.Count > 1) {
                                // Channel 1 is created on the first two-value sample. If only y[1]
                                // is valid, values holds just that and it goes into channel 0.
                                if ((trendPair.value.Count).Equals(1)) {
                                    trendPair.value.Add(new List<float>());
                                }
                                for (int u = 0; u < 22; ++u) {
                            	trendPair.value[1].Add(values[1]);
                            }
                            }
                            //Loop and remove if > x - Storage Limiting
                            for (int i = 0; i < trendPair.value.Count; ++i) {
                                // The oldest samples are dropped from the front, e.g. 3622 entries
                                // lose the first 22.
                                if (trendPair.value[i].Count > 3600) {
                                    trendPair.value[i].RemoveRange(0, trendPair.value[i].Count - 3600);
                                }
                            }
                        }
                    }
                }
                if (OnUpdateTrendData != null) {
                    OnUpdateTrendData();
                }
            }
        }
        // Runs after either branch and for nop too, clearing the flag of the first trend only.
        firstTrend.SetUpdate(MonitorTrendUpdate.nop);
	}
	
	private void OnDestroy() {
		EventSystemExtension.ChangeTrendTimeRange.RemoveListener(SelectTrendTimeRange);
	}

	/// <summary>
	/// Hands a time range picked in seconds to the monitor as the smallest of its ranges (1, 6, 12,
	/// 24 h) that covers it.
	/// </summary>
	private void SelectTrendTimeRange(float seconds) {
		// A value equal to a limit keeps the smaller range: exactly 3600 s stays ONE_HOUR, 3601 s
		// gives SIX_HOURS.
		MonitorLogic.TrendTime range = seconds > 43200f ? MonitorLogic.TrendTime.ONE_DAY
			: seconds > 21600f ? MonitorLogic.TrendTime.TWELVE_HOURS
			: seconds > 3600f ? MonitorLogic.TrendTime.SIX_HOURS : MonitorLogic.TrendTime.ONE_HOUR;
		VentilatorLogic.Instance.monitorLogic.selectTrendTimeRange(range);
	}

	/// <summary>
	/// Returns the live buffer list, not a copy, so callers see later appends and trimming.
	/// </summary>
	public List<List<float>> GetTrendData(string key) {
		TrendKeyValuePair trendPair = list_trendValueDataPoints.Find(entry => entry.key.Equals(key));
        return trendPair.value;
	}



    /// <summary>
    /// Picks a y-axis maximum from an ascending scale list: the first value at or above the data
    /// maximum, else the last value; the minimum is always 0. It starts at the middle entry, index
    /// 10 (10.0) for the default list; a max of 9.5 selects 10.0 and 2500 selects 2000.
    /// </summary>
    private class TrendScaleSelector : IRangeSelector {
        private float[] m_max;
        int m_select;

        public TrendScaleSelector(float[] ymax) {
            m_max = ymax;
            m_select = m_max.Length / 2;
        }
        bool IRangeSelector.SelectRange(float min, float max, out float rangeMin, out float rangeMax) {
            rangeMin = 0.0f;
            rangeMax = m_max[m_select];
            bool changed = false;
            // Invalid bounds keep the current scale and report no change.
            if(min > Parameter.NEGATIVE_INVALID && max > Parameter.NEGATIVE_INVALID) {
                int sel = m_max.Length - 1;
                for(int i = 0; i < m_max.Length; ++i) {
                    if (m_max[i] >= max) {
                        sel = i;
                        break;
                    }
                }
                rangeMax = m_max[sel];
                // True only when the chosen scale differs from the one chosen on the previous
                // call.
                changed = sel != m_select;
                m_select = sel;
            }
            return changed;
        }
    }
    public event Action OnRedrawAxis;
    public event Action OnUpdateTrendData;
}
