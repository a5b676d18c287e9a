/*
 * Serializable layout definitions: a LayoutType names a set of graphic panels plus a default slot
 * arrangement, and each default entry pairs a panel position with an index into a curve or trend
 * manager. SavedLayouts is the runtime counterpart, mapping positions to curve buffers, buffer
 * pairs or trend array indices.
 */
using System.Collections.Generic;
using UnityEngine;

[System.Serializable]
public class LayoutType
{
	public string Name;

	public GraphicPanel[] GraphicPanels;
	public DefaultLayout DefLayoutForC6;
}

[System.Serializable] public class DefaultLayout
{
	/// <summary>
	/// Each position starts at -1 and keeps that value unless the layout data assigns a slot.
	/// </summary>
	public int lungPos = -1; public int settingsPos = -1; public int asvPos = -1; public int monitoringPos = -1;

	[SerializeField] public List<CurveDefaultDef> CurvesDefaults;
	[SerializeField] public List<LoopDefaultDef> LoopsDefaults;
	[SerializeField] public List<TrendDefaultDef> TrendsDefaults;
}

[System.Serializable] public class CurveDefaultDef
{
	public int  position;
	public int idForCurveManager;
}

[System.Serializable] public class LoopDefaultDef
{
	public int position;
	public int idForCurveManager;
}

[System.Serializable] public class TrendDefaultDef
{
	public int position;
	public int idForTrendManagerArray;
}

public class SavedLayouts
{
	public int lungPos = -1, settingsPos = -1, asvPos = -1, monitoringPos = -1;

	public Dictionary<int, CurveBuffer> positionsToCurveBuffers = new Dictionary<int, CurveBuffer>();
	public Dictionary<int, KeyValuePair<CurveBuffer, CurveBuffer>> positionsToCurveBufferPair = new Dictionary<int, KeyValuePair<CurveBuffer, CurveBuffer>>();
	public Dictionary<int, int> positionToTrendArrayPosition = new Dictionary<int, int>();
}
