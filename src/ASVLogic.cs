using System;
using VentBackend;

internal class ASVLogic
{
    /// <summary>
    /// This is the dead-space volume per kg of IBW. Twice this gives Vt_SafetyMin.
    /// </summary>
    public const float C_VDS_PER_KG = 2.2f;   // 2.2ml/kg IBW (according to VDS)
    public const float C_VT_KG_MAX = 22.0f;  // originally: 22
    public const float C_FREQ_MIN = 5.0f;   // 5BPM  //Changed for 2D Scenario UI
    public const float C_FREQ_MAXMAX = 60.0f;  // originally: 40

    private ParameterLogic m_ParameterLogic;
    private Parameter m_PercentMinVol;

    private float m_IBW;
    private float m_MV_Factor;

    private float m_MV_Target;     // [ml/min] corresponding to 100%, depends on IBW
    private float m_Vt_Target;
    private float m_Rate_Target;

    private float m_Vt_Actual;     // Expected Vt based on target choosen
    private float m_Rate_Actual;   // Expected Rate based on target choosen

    private float m_Vt_Axis;       // set Vt midway between Vt_SafetyMax and Vt_SafetyMin
    private float m_Rate_Axis;     // set Rate midway between Rate_SafetyMax and Rate_Safety_Min

    /// <summary>
    /// MV_Target/5 corresponds to C_FREQ_MIN = 5 breaths per minute.
    /// </summary>
    private float m_Vt_SafetyMax;  // above this, risk of auto-PEEP (set to MV_Target/5, but not greater than 22.0*IBW), where 5BPM minimum
    private float m_Vt_SafetyMin;  // below this, risk of alveolar collapse (set to 4.4*IBW, twice the VDS of 2.2ml/kg IBW)
    private float m_Rate_SafetyMax;// above this, risk of dynamic hyperinflation (not defined yet)
    private float m_Rate_SafetyMin = C_FREQ_MIN;// below this, there is no longer any point in continuing with ASV - we suggest you revert to volume controlled ventilation.
    public ASVLogic(ParameterLogic parameterLogic, MonitorLogic monitorLogic)
    {
        m_ParameterLogic = parameterLogic;

        Parameter startupParam = m_ParameterLogic.GetStartupParam(StartupControlID.IBW);
        // Loads IBW with the safety minimum that follows from it.
        updateIBW();
        // The same handler serves both startup parameters and tells them apart by ID.
        startupParam.registerEventHandler(onStartupValueChanged);

        startupParam = m_ParameterLogic.GetStartupParam(StartupControlID.ACTIVEMODE);
        startupParam.registerEventHandler(onStartupValueChanged);

        // m_MV_Factor is still 0 here, so the target computed below is 0 until the MINVOL_PC value
        // changes.
        setParam_PercentMinVol(m_ParameterLogic.ActiveVentilationMode.getControl(UnityID.CTL_UID[(int)ModeControlID.MINVOL_PC]));

        updateMVTarget();
    }

    private void setParam_PercentMinVol(Parameter param)
    {
        // Handlers are moved from the old parameter to the new one only on a change, so the same
        // parameter is never registered twice.
        if (m_PercentMinVol != param)
        {
            if (m_PercentMinVol != null)
            {
                m_PercentMinVol.removeEventHandler(onModeControlChanged);
            }

            m_PercentMinVol = param;

            if (m_PercentMinVol != null)
            {
                m_PercentMinVol.registerEventHandler(onModeControlChanged);
            }
        }
    }

    private void updateMVTarget()
    {
        m_MV_Target = calculateMVTarget(m_IBW, m_MV_Factor);

        // With a target of 7000 and IBW 70: min(7000/5, 22 * 70) = min(1400, 1540) = 1400.
        m_Vt_SafetyMax = Math.Min((m_MV_Target / C_FREQ_MIN), C_VT_KG_MAX * m_IBW);
    }

    /// <summary>
    /// The target minute volume for an IBW and a %MinVol; ASVController breathes to it too.
    /// </summary>
    public static float calculateMVTarget(float IBW, float MV_Factor)
    {
        // Below 30 kg IBW the per-kg volume rises linearly as weight falls. IBW 15 gives 322.22 -
        // 111.11 = 211.11, and IBW 27 gives 122.22. From 30 kg on it is a flat 100.
        float MV_ml = (IBW < 30f)
                    ? 322.22222f - (200 * IBW / 27)
                    : 100f;
        // For example, IBW 70 with a factor of 100 gives 100 * 70 * 100 / 100 = 7000.
        return (MV_ml * IBW * MV_Factor) / 100f;   //ml/min
    }

    /// <summary>
    /// Otis' rate of least work (1/min) for an alveolar ventilation per minute and a dead space in
    /// the same volume unit, and a time constant in minutes: f = (sqrt(1 + 2a VA/Vd) - 1)/a with
    /// a = 2 pi^2 RC. ASVController and the patient model breathe at it.
    /// </summary>
    public static float calculateOtisRate(float alveolarVentilation, float deadSpace, float rcMinutes)
    {
        float a = 2 * (float)Math.PI * (float)Math.PI * rcMinutes;
        return ((float)Math.Sqrt(Math.Max(1, 1 + 2 * a * alveolarVentilation / deadSpace)) - 1) / a;
    }

    private void updateMVPercent()
    {
        ControlledParameter param = m_ParameterLogic.ActiveVentilationMode.getControl(UnityID.CTL_UID[(int)ModeControlID.MINVOL_PC]);

        if (param != null)
        {
            float newMVPercent = param.GetCurrentValueFloat();
            // Recalculation happens only on a real change, which avoids repeat work on duplicate
            // events.
            if (m_MV_Factor != newMVPercent)
            {
                m_MV_Factor = newMVPercent;
                updateMVTarget();
            }
        }
    }

    private void updateIBW()
    {
        float newValue = m_ParameterLogic.getStartupValueFloat(StartupControlID.IBW);
        if (m_IBW != newValue)
        {
            m_IBW = newValue;
            // For example, IBW 70 gives 2 * 2.2 * 70 = 308.
            m_Vt_SafetyMin = 2 * C_VDS_PER_KG * m_IBW;
            updateMVTarget();
        }
    }

    private void onStartupValueChanged(Parameter sender, ParameterEvents events)
    {
        if (events.contains(ParameterEvents.VALUE))
        {
            switch ((StartupControlID)sender.ID)
            {
                case StartupControlID.IBW:
                    updateIBW();
                    break;
                case StartupControlID.ACTIVEMODE:
                    // A mode switch changes which MINVOL_PC parameter exists, so the handler is
                    // moved before the value is read.
                    setParam_PercentMinVol(m_ParameterLogic.ActiveVentilationMode.getControl(UnityID.CTL_UID[(int)ModeControlID.MINVOL_PC]));
                    updateMVPercent();
                    break;
            }
        }
    }

    private void onModeControlChanged(Parameter sender, ParameterEvents events)
    {
        if (events.contains(ParameterEvents.VALUE))
        {
            if (sender.ID == (int)ModeControlID.MINVOL_PC)
            {
                updateMVPercent();
            }
        }
    }

    ~ASVLogic()
    {
        // Passing null removes the handler from the current MINVOL_PC parameter.
        setParam_PercentMinVol(null);

        m_ParameterLogic.GetStartupParam(StartupControlID.IBW).removeEventHandler(onStartupValueChanged);
        m_ParameterLogic.GetStartupParam(StartupControlID.ACTIVEMODE).removeEventHandler(onStartupValueChanged);
    }
}
