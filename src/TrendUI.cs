using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Trend panel for one monitor trend: the empty trend frame plus the plotted history of its
/// parameters over timeRange, re-read on every trend update, with a cursor that shows the values
/// at its time in the name labels.
/// </summary>
public class TrendUI : EmptyTrendUI
{
    public IMonitorTrend m_trend;

    // Shared with a later TrendUI of the same parameters (LayoutManager).
    public List<List<float>> valueDataPoints;   // per parameter, Parameter.NEGATIVE_INVALID = no value
    public List<float> valueXVals;              // x pixel of each sample
    public List<float> valueXValTimes;          // age of each sample in seconds

    private Dictionary<string, string> keyToLabel = new Dictionary<string, string>();
    private TrendManager myTrendManager;
    private int cursorIndex = -1;

    public void InititializeDict(ParamKeyToLabel[] keysToLabels)
    {
        foreach (ParamKeyToLabel pair in keysToLabels)
        {
            keyToLabel[pair.key] = pair.label;
        }
    }

    public void StartTrend()
    {
        MonitoredParameter[] parameters = m_trend.getParameters();
        ParamFacade[] facades = new ParamFacade[parameters.Length];
        for (int i = 0; i < parameters.Length; i++)
        {
            facades[i] = new ParamFacade();
            string label;
            facades[i].Label = keyToLabel.TryGetValue(parameters[i].UnityID, out label) ? label : parameters[i].UnityID;
            facades[i].Unit = parameters[i].Unit;
        }
        if (valueDataPoints == null)
        {
            valueDataPoints = new List<List<float>>();
            foreach (MonitoredParameter p in parameters)
            {
                valueDataPoints.Add(new List<float>());
            }
            valueXVals = new List<float>();
            valueXValTimes = new List<float>();
        }
        CreateEmptyTrendUI(facades);

        myTrendManager = FindObjectOfType<TrendManager>();
        myTrendManager.OnUpdateTrendData += ReadPlots;
        EventSystemExtension.ChangeTrendTimeRange.AddListener(OnChangeTrendTimeRange);
        TrendCursorControl.onUpdateTrendCursor += OnUpdateTrendCursor;
        ReadPlots();
    }

    void OnDestroy()
    {
        if (myTrendManager != null)
        {
            myTrendManager.OnUpdateTrendData -= ReadPlots;
        }
        EventSystemExtension.ChangeTrendTimeRange.RemoveListener(OnChangeTrendTimeRange);
        TrendCursorControl.onUpdateTrendCursor -= OnUpdateTrendCursor;
    }

    /// <summary>
    /// Reads the trend's samples, newest first, back to timeRange; a new y range rebuilds the axis
    /// labels.
    /// </summary>
    private void ReadPlots()
    {
        float ymin, ymax;
        m_trend.getYRange(out ymin, out ymax);
        if (ymax != currentScale)
        {
            currentScale = ymax;
            CalcValues();
            CreateLabels();
        }

        valueXVals.Clear();
        valueXValTimes.Clear();
        foreach (List<float> series in valueDataPoints)
        {
            series.Clear();
        }
        IMonitorTrendPlots plots = m_trend.getPlots();
        float time;
        float[] y;
        while (plots.hasNext())
        {
            plots.next(out time, out y);
            if (time > timeRange)
            {
                break;
            }
            valueXValTimes.Add(time);
            valueXVals.Add(topleft.x + (timeRange - time) * curveXScale.x);
            for (int k = 0; k < valueDataPoints.Count; k++)
            {
                valueDataPoints[k].Add(y[k]);
            }
        }
    }

    private void OnChangeTrendTimeRange(float seconds)
    {
        timeRange = seconds;
        CalcValues();
        CreateLabels();
        ReadPlots();
    }

    /// <summary>
    /// value 0..1 runs from timeRange ago to now; the sample at that time is shown in the name
    /// labels.
    /// </summary>
    private void OnUpdateTrendCursor(float value)
    {
        float time = (1f - value) * timeRange;
        cursorIndex = valueXValTimes.FindIndex(t => t >= time);
        if (cursorIndex < 0)
        {
            return;
        }
        foreach (RectTransform r in labels)
        {
            Text t = r.GetComponent<Text>();
            for (int k = 0; k < ParamFacades.Length; k++)
            {
                if (t.text.StartsWith(ParamFacades[k].Label + " : "))
                {
                    float v = valueDataPoints[k][cursorIndex];
                    t.text = ParamFacades[k].Label + " : " + (Parameter.IsValidValue(v) ? v.ToString("0.##") : "---");
                }
            }
        }
    }

    protected override void OnPostRender()
    {
        base.OnPostRender();
        GL.PushMatrix();
        GL.LoadPixelMatrix();
        GL.Begin(GL.LINES);
        for (int k = 0; k < valueDataPoints.Count; k++)
        {
            GL.Color(OrderedValueColors[k]);
            List<float> series = valueDataPoints[k];
            for (int i = 1; i < series.Count; i++)
            {
                if (Parameter.IsValidValue(series[i - 1]) && Parameter.IsValidValue(series[i]))
                {
                    GL.Vertex(new Vector3(valueXVals[i - 1], xAxisPosY + series[i - 1] / currentScale * curveYScale.y, 0f));
                    GL.Vertex(new Vector3(valueXVals[i], xAxisPosY + series[i] / currentScale * curveYScale.y, 0f));
                }
            }
        }
        if (cursorIndex >= 0 && cursorIndex < valueXVals.Count)
        {
            GL.Color(Color.white);
            GL.Vertex(new Vector3(valueXVals[cursorIndex], xAxisPosY, 0f));
            GL.Vertex(new Vector3(valueXVals[cursorIndex], topleft.y, 0f));
        }
        GL.End();
        GL.PopMatrix();
    }
}
