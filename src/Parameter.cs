/*
 * Base for named values that carry a unit: subclasses supply the current value, and this class
 * holds identity, the invalid-value sentinel and batched change notification. Callers bracket
 * changes with beginUpdate/endUpdate; dispatchEvent gathers ParameterEvents flags while an update
 * is open. The outermost endUpdate delivers the gathered flags to the registered ChangeHandlers as
 * one combined call. Static tables indexed by ParamUnit ordinal give each unit a formatter and a
 * display suffix, and helper functions convert units and format values, showing "---" for invalid
 * input.
 */
using System;
using System.Globalization;

public abstract class Parameter
{
	public enum ParamUnit
	{
		UNDEF,
		INT,
		I2E,
		PERCENT,
		CENTIMETERS,
		INCHES,
		MILLISECONDS,
		SECONDS_2F,
		SECONDS_1F,
		SECONDS,
		MINUTES,
		HOURS_MINUTES,
		MILLIBARS,
		MMHG,
		MILLILITRES,
		MILLIBARS_PER_SECOND,
		ONE_PER_MINUTE,
		BREATHS_PER_MINUTE,
		LITRES_PER_MINUTE,
		MILLILITRES_PER_MINUTE,
		MMILLIBARS_PER_LITRES_PER_SECOND,
		MILLILITRES_PER_MILLIBAR,
		MILLILITRES_PER_KILOGRAMM,
		MILLIBARS_SECOND,
		PERCENTCO2_PER_LITRE,
		ONE_PER_LITRES_PER_MINUTE,
		GRAMMS_PER_DECILITRE,
		MILLILITRES_PER_DECILITRE,
		KILOGRAMS,
		_COUNT
	}

    public delegate void ChangeHandler(Parameter sender, ParameterEvents events);
    public delegate float convertUnitFunc(float x);
    public delegate string formatFunc(float x);
    /// <summary>
    /// Sentinel meaning no valid value; IsValidValue rejects it and anything lower.
    /// </summary>
    public const float NEGATIVE_INVALID = -1e+6f;
    /// <summary>
    /// Converters pass values below this through unchanged, so the sentinel survives conversion.
    /// </summary>
    public const float MINIMUM_VALID = -999990f;
    public const string INVALID_VALUE_DISPLAY = "---";

    protected Parameter() { }

    public int ID { get { return m_ID; } }
    public string Name { get { return m_name; } set { m_name = value; } }
    public string LabelID { get { return m_labelID; } set { m_labelID = value; } }
    public string UnityID { get {return m_unityID; } }
    public string Unit { get { return m_unit; } set { m_unit = value; } }

    public float GetValue() { return GetCurrentValueFloat(); }
    public abstract float GetCurrentValueFloat();
    public abstract int GetCurrentValueInt();
    public abstract string GetCurrentValueString();

    public static bool IsValidValue(float x) {
		// NaN also fails, since any comparison with NaN is false.
		return x > NEGATIVE_INVALID;
    }

    public void registerEventHandler(ChangeHandler e) { m_changeHandler += e; }
    public void removeEventHandler(ChangeHandler e) { m_changeHandler -= e; }

    public void beginUpdate() { ++m_updating; }
    public void endUpdate()
    {
		// Only the outermost end flushes: after begin, begin, dispatchEvent(VALUE),
		// dispatchEvent(ALARM), end, end, a single call receives VALUE|ALARM. An unmatched
		// endUpdate does nothing.
		if (m_updating > 0 && --m_updating == 0 && m_changeFlags != 0)
		{
			ParameterEvents events = m_changeFlags;
			// Flags are cleared before dispatch, so a handler that dispatches again starts from
			// empty flags.
			m_changeFlags = 0;
			dispatchEvents(events);
		}
    }

	protected void dispatchEvent(ParameterEvents flags)
	{
		m_changeFlags |= flags;
		// Outside an update each dispatchEvent call is delivered immediately.
		if (m_updating == 0 && m_changeFlags != 0)
		{
			ParameterEvents events = m_changeFlags;
			m_changeFlags = 0;
			dispatchEvents(events);
		}
	}

	protected virtual void dispatchEvents(ParameterEvents flags)
	{
		if (m_changeHandler != null)
			m_changeHandler(this, flags);
	}

    private event ChangeHandler m_changeHandler;

    protected string m_name = String.Empty;
    protected string m_labelID = String.Empty;
    protected string m_unityID = String.Empty;
    protected string m_unit = String.Empty;

    protected int m_ID;

	protected int m_updating;

	// Combination of ParameterEvents.xxx
	private ParameterEvents m_changeFlags;

    // function tables -------------------------------------------------

    public static float convert_1(float x) {return x;}
    /// <summary>
    /// For example, 254 cm becomes 100 inch.
    /// </summary>
    public static float convert_cm_inch(float x) {return x < MINIMUM_VALID ? x : x / 2.54f;}
    public static float convert_mmHg_Torr(float x) {return x;}
    public static float convert_mmHg_kPa(float x) {return x < MINIMUM_VALID ? x : x * 1.33322239e-1f;}
    public static float convert_mbar_cmH2O(float x) {return x < MINIMUM_VALID ? x : x * 1.0197163f;}
    public static float convert_mbar_hPa(float x) {return x;}

    /// <summary>
    /// Rounds to the nearest whole number before printing, e.g. 72.6 prints "73".
    /// </summary>
    public static string formatInteger(float x) {return IsValidValue(x) ? ((int)(Math.Round(x, 0))).ToString() : INVALID_VALUE_DISPLAY;}
	public static string format1f(float x) {return IsValidValue(x) ? x.ToString("F1", CultureInfo.InvariantCulture) : INVALID_VALUE_DISPLAY;}
	public static string format2f(float x) {return IsValidValue(x) ? x.ToString("F2", CultureInfo.InvariantCulture) : INVALID_VALUE_DISPLAY;}
	public static string format3f(float x) {return IsValidValue(x) ? x.ToString("F3", CultureInfo.InvariantCulture) : INVALID_VALUE_DISPLAY;}
	public static string formatI2E(float x)
	{
		// Ratios print as I:E; for example 2.0 gives "2.0:1", 12 gives "12:1", 0.5 gives "1:2.0"
		// and 0.05 gives "1:20". Values within 0.01 of 1 give "1:1", and values outside 0.01..99,
		// including the sentinel, give "---".
		if (x < 0.01f || x > 99)
			return INVALID_VALUE_DISPLAY;
		else if (Math.Abs(x - 1) < 0.01f)
			return "1:1";
		else if (x > 9.5)
			return ((int)(Math.Round(x, 0))).ToString() + ":1";
		else if (x > 1)
			return x.ToString("F1", CultureInfo.InvariantCulture) + ":1";
		else if (x < 1f / 9.5f)
			return "1:" + ((int)(Math.Round(1.0 / x, 0))).ToString();
		else
			return "1:" + (1/x).ToString("F1", CultureInfo.InvariantCulture);
	}
	/// <summary>
	/// For example, 25.4 prints "25.4" and 75.6 prints "76".
	/// </summary>
	public static string formatIBW(float x) {return x < 30 ? format1f(x) : formatInteger(x);}
	public static string formatTime_HHNN(float x)
	{
		if (!IsValidValue(x))
			return INVALID_VALUE_DISPLAY;

		// Treats x as seconds and rounds to whole minutes, then splits into hours and minutes:
		// 5460 gives 91 minutes, which prints "01:31".
		int xt = (int)(Math.Round(x / 60));
		int xh = xt / 60;
		xt -= xh * 60;

		return xh.ToString("D2", CultureInfo.InvariantCulture) + ":" +
			xt.ToString("D2", CultureInfo.InvariantCulture);
	}

	public static string format(ParamUnit unit, float x)
	{
		// The unit must be below _COUNT to index the table.
		return Formats[(int)unit](x);
	}

	public static string OFF_VALUE_DISPLAY = "OFF";

	/// <summary>
	/// There are 29 entries, one per ParamUnit before _COUNT and in enum order; a new unit needs an
	/// entry here at the same position.
	/// </summary>
	public static formatFunc[] Formats = new formatFunc[29]
	{
		format1f,
		formatInteger,
		formatI2E,
		formatInteger,
		formatInteger,
		formatInteger,
		formatInteger,
		format2f,
		format1f,
		formatInteger,
		formatInteger,
		formatTime_HHNN,
		formatInteger,
		formatInteger,
		formatInteger,
		formatInteger,
		formatInteger,
		formatInteger,
		format1f,
		format1f,
		format1f,
		formatInteger,
		format1f,
		format1f,
		format1f,
		format1f,
		format1f,
		format1f,
		formatInteger
	};

	/// <summary>
	/// Suffixes follow the same ParamUnit order as Formats.
	/// </summary>
	public static string[] UNIT_STR = new string[] {
		"",
		"",
		"",
		"%",
		"cm",
		"inch",
		"ms",
		"s",
		"s",
		"s",
		"min",
		"",
		"cmH2O",
		"mmHg",
		"ml",
		"cmH2O/s",
		"1/min",
		"b/min",
		"l/min",
		"ml/min",
		"cmH2O/(l/s)",
		"ml/cmH2O",
		"ml/kg",
		"mbar/s",
		"%CO2/l",
		"1/(l/min)",
		"g/dl",
		"ml/dl",
		"kg"
	};
}

///////////////////////////////////////////////////////////////////////////////

public static class ParameterEventsExtension
{
    /// <summary>
    /// True if any bit is shared: VALUE|ALARM contains VALUE.
    /// </summary>
    public static bool contains(this ParameterEvents me, ParameterEvents test) { return (me & test) != 0; }
	/// <summary>
	/// True only if every bit of test is set; an empty test always passes.
	/// </summary>
	public static bool containsAll(this ParameterEvents me, ParameterEvents test) { return (me & test) == test; }
};
