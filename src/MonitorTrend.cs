/// <summary>
/// One trend view: the parameters it plots, their y range and time range, and the pending update.
/// </summary>
public interface IMonitorTrend
{
	MonitorTrendUpdate fetchUpdate();
	MonitorTrendUpdate GetUpdate();
	void SetUpdate(MonitorTrendUpdate status);
	void getYRange(out float min, out float max);
	float getTimeRange();
	int getNumPlots();
	IMonitorTrendPlots getPlots();
	MonitoredParameter[] getParameters();
	string getTime();
}

/// <summary>
/// Walks the samples back from the newest; time is the age of the sample in seconds.
/// </summary>
public interface IMonitorTrendPlots
{
	bool hasNext();
	void next(out float time, out float[] y);
}

/// <summary>
/// Ordered: an update at changeParameter or above is not downgraded by new data.
/// </summary>
public enum MonitorTrendUpdate
{
	nop = 0,
	changeData,
	changeRange,
	changeParameter,
	redrawAxis
}

/// <summary>
/// Picks the displayed y range for the data range; min -1e6 means no data. Returns whether the
/// range changed.
/// </summary>
public interface IRangeSelector
{
	bool SelectRange(float min, float max, out float rangeMin, out float rangeMax);
}
