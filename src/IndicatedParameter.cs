/*
 * Shows a read-only measured value. Its unit conversion and unit text are chosen once in the
 * constructor from PlayerPrefs, and the formatter is picked by the original unit. The display
 * string is built on first request and cached while m_haveDisplay is set.
 */
using UnityEngine;
using UnityEngine.UI;
using VentBackend;

public class IndicatedParameter : Parameter
{
    protected float m_value;
    string m_display;

    protected bool m_haveDisplay;

    /// <summary>
    /// These are overwritten in the constructor: m_Format always, and m_Convert when a unit
    /// preference applies.
    /// </summary>
    protected formatFunc m_Format = formatInteger;
    protected convertUnitFunc m_Convert = convert_1;

    public IndicatedParameter(int id, ParamUnit idUnit)
    {
        m_ID = id;
        m_value = NEGATIVE_INVALID;
        // The unit text follows the unit chosen in the preferences, as the value does.
        string unit = UNIT_STR[(int)idUnit];
        switch (idUnit)
        {
            case ParamUnit.CENTIMETERS:
                if (PlayerPrefs.GetString("cmCode") == "inches")
                {
                    m_Convert = convert_cm_inch;
                    unit = UNIT_STR[(int)ParamUnit.INCHES];
                }
                break;
            case ParamUnit.MILLIBARS:
                {
                    string s = PlayerPrefs.GetString("pressure");
                    // "hPa" converts and shows hPa, and "mbar" keeps the value and shows mbar. Any
                    // other string converts to cmH2O and keeps the default text for MILLIBARS.
                    if (s == "hPa")
                    {
                        m_Convert = convert_mbar_hPa;
                        unit = s;
                    }
                    else if (s != "mbar")
                    {
                        m_Convert = convert_mbar_cmH2O;
                    }
                    else
                    {
                        unit = s;
                    }
                }
                break;
            case ParamUnit.MMHG:
                {
                    // Only "Torr" and "kPa" convert; any other string keeps the value and the
                    // default unit text.
                    string s = PlayerPrefs.GetString("CO2");
                    if (s == "Torr")
                    {
                        m_Convert = convert_mmHg_Torr;
                        unit = s;
                    }
                    else if (s == "kPa")
                    {
                        m_Convert = convert_mmHg_kPa;
                        unit = s;
                    }
                }
                break;
            default:
                break;
        }
        Unit = unit;
        // Indexed by the original unit, not the converted one, so a converted value keeps the
        // format of its source unit.
        m_Format = Parameter.Formats[(int)idUnit];
    }

    public bool HasValidValue { get { return m_value > NEGATIVE_INVALID; } }

    public override float GetCurrentValueFloat()
    {
        return m_value;
    }

    public override int GetCurrentValueInt()
    {
        // Truncates toward zero, unlike the rounding used by ControlledNumberParameter.
        return (int)m_value;
    }

    public virtual string formatValue(float x)
    {
        return m_Format(x);
    }

    /// <summary>
    /// Converts and formats on the first call only; later calls return the cached string until
    /// m_haveDisplay is cleared.
    /// </summary>
    public override string GetCurrentValueString()
    {
        if (!m_haveDisplay)
        {
            m_haveDisplay = true;
            m_display = formatValue( m_Convert(m_value) );
        }
        return m_display;
    }
}
