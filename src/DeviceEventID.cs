/// <summary>
/// Category codes for device events, spaced in blocks of 100 or more.
/// </summary>
public static class DeviceEventID
{
    /// <summary>
    /// Has no initialiser, so it is 0.
    /// </summary>
    public static int ALARM;                    //just for gui or log
    public static int SETTING_LIMIT = 1100;
    public static int SETTING_STARTUP = 1200;
    public static int SETTING_MODECONTROL = 1300;

    public static int SPECIAL = 1500;           //just for log, not for apnoe!

    public static int DEVICE = 1800;            //device state change event, like sensors, recovery alarm, start recording, etc...

}
