/// <summary>
/// How often AlarmSoundManager repeats the sound of one alarm priority: an immediate first play unless
/// firstRate is negative, then up to firstRatePlayNumber plays every firstRate seconds, then one every
/// secondRate seconds (none when secondRate is 0 or less).
/// </summary>
[System.Serializable]
public class AlarmSoundTiming
{
    public float firstRate;
    public int firstRatePlayNumber;
    public float secondRate;
}
