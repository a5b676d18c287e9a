/*
 * Serializable panel descriptions: a name, a screen area and flags for which display types the
 * panel allows. Field adds its placement, current curve display and image, and copies the flags
 * from a model panel.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

[Serializable]
public class GraphicPanel
{
    public string Name;
    public Rect Area;
    public bool HasTwoFields = false;
    public bool WaveFormsAvailable = true;
    public bool TrendsAvailable = true;
    public bool LoopsAvailable = true;
    public bool VentStatusAvailable = true;
    public bool DynamicLungAvailable = true;
    public bool ASVGraphAvailable = true;
    public bool MonitoringAvailable = true;
}

[Serializable]
public class Field : GraphicPanel
{
    public RectTransform rt;
    public int position;
    public bool top;

    public CurveDisplay currentCD;
    public GraphicPanel parentGraphicPanel;
    public RawImage myCurrentImage;

    /// <summary>
    /// Copies the availability flags from the model panel. Name and Area keep their defaults.
    /// </summary>
    public Field(GraphicPanel model)
    {
        HasTwoFields = model.HasTwoFields;
        WaveFormsAvailable = model.WaveFormsAvailable;
        TrendsAvailable = model.TrendsAvailable;
        LoopsAvailable = model.LoopsAvailable;
        VentStatusAvailable = model.VentStatusAvailable;
        DynamicLungAvailable = model.DynamicLungAvailable;
        ASVGraphAvailable = model.ASVGraphAvailable;
        MonitoringAvailable = model.MonitoringAvailable;
    }

    public bool IsOnlyWaveformAvailable()
    {
        int myInt = 1;

        // Counts the true flags among trends, loops, vent status, dynamic lung and ASV graph.
        // WaveFormsAvailable and MonitoringAvailable are not counted.
        myInt -= Convert.ToInt32(TrendsAvailable) + Convert.ToInt32(LoopsAvailable) + Convert.ToInt32(VentStatusAvailable)
            + Convert.ToInt32(DynamicLungAvailable) + Convert.ToInt32(ASVGraphAvailable);

        // Clamping maps the result to a bool. All five false gives 1, which is true; two true
        // gives 1-2 = -1, clamped to 0, which is false.
        myInt = Mathf.Clamp(myInt, 0, 1);

        return Convert.ToBoolean(myInt);
    }
}
