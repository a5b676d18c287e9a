using System;

/// <summary>
/// The ASV target graph data: axes, protection limits, target and actual point, Pinsp and the
/// target minute volume curve.
/// </summary>
public interface IASVStatus
{
	float getRateAxisMax();
	float getVolumeAxisMax();
	void getProtectionLimits(out float minRate, out float maxRate, out float minVolume, out float maxVolume);
	float getTargetRate();
	float getActualRate();
	float getTargetVolume();
	float getActualVolume();
	float getPinsp();
	float getTargetMinuteVolume();
	string getRateAxisMaxString();
	string getVolumeAxisMaxString();
	string getTargetRateString();
	string getActualRateString();
	string getTargetVolumeString();
	string getActualVolumeString();
	string getPinspString();
	string getTargetMinuteVolumeString();
	IASVMinVolPlot getTargetMinuteVolumePlot();
	string formatRate(float x);
	string formatVolume(float y);
	string formatMinuteVolume(float x);
}

/// <summary>
/// Points of the target minute volume curve: x rate, y volume.
/// </summary>
public interface IASVMinVolPlot
{
	bool hasNext();
	void next(out float x, out float y);
}

[Flags]
public enum ASVStatusEvents
{
	ACTUAL = 1,
	AXIS = 2,
	TARGET = 4,
	TARGET_MINUTEVOLUME = 8,
	PROTECTIONLIMITS = 16,
	_ANY = ACTUAL | AXIS | TARGET | TARGET_MINUTEVOLUME | PROTECTIONLIMITS
}
