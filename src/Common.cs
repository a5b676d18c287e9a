using UnityEngine;

/// <summary>
/// A panel the layout manager places on a field pair: curves, loops, PV tool, dynamic lung. Each
/// has its own Startup, Shutdown and Refresh; none is called through this interface.
/// </summary>
public interface IGraphicPanel
{
}

/// <summary>
/// Corner a label position is measured from.
/// </summary>
public enum AnchorPos
{
    TL,
    TR,
    BL,
    BR
}

/// <summary>
/// PositiveOnly: 0..MaxScale; Symmetric: -MaxScale..MaxScale; PositiveNegative: MinScale..MaxScale.
/// </summary>
public enum CurveScaleType
{
    PositiveOnly,
    Symmetric,
    PositiveNegative
}

/// <summary>
/// One step of a curve's scale ladder; the ladder is sorted ascending by size.
/// </summary>
[System.Serializable]
public class ScaleDefinition
{
    public float MaxScale;
    public float MinScale;
    public float[] ScaleLabels;
    public float[] ScaleMarkerPositions;
}

/// <summary>
/// One waveform as set up in the scene; its index is the curve id of the curve manager.
/// </summary>
[System.Serializable]
public class CurveDefinition
{
    public string DisplayName;
    public string DisplayUnit;
    public string ID;
    public CurveScaleType myCurveScaleType;
    public ScaleDefinition[] ScaleDefinitions;
    public int DefaultScale;
    public Color CurveColor;
    public AdditionalLine[] AdditionalLines;
}

/// <summary>
/// A loop: indices of its vertical and horizontal curve definitions.
/// </summary>
[System.Serializable]
public class LoopIDPair
{
    public int VertCurveDefID;
    public int HorizontalDefID;
}

/// <summary>
/// A trend as set up in the scene: the control it is picked with and up to three monitored ids.
/// </summary>
[System.Serializable]
public class TrendDefinition
{
    public string ControlName;
    public string FirstID;
    public string SecondID;
    public string ThirdID;
    public float[] Scales_Def;
}

/// <summary>
/// Stands for a parameter that an empty trend only names.
/// </summary>
public class ParamFacade
{
    public string Label { get; set; }
    public string Unit { get; set; }
}

/// <summary>
/// Parameter unity id and its display label.
/// </summary>
[System.Serializable]
public class ParamKeyToLabel
{
    public string key;
    public string label;
}
