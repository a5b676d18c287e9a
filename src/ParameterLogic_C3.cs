/*
 * Builds the parameter controls for this ParameterLogic variant. _createControls fills m_Controls
 * with one nested Gen_Cp subclass per setting. Each subclass overrides some of getDefaultValue,
 * getResolution, getDecimalsAfterComma, initRange and initItems, returning fixed numbers,
 * IBW-banded tables or choices keyed on the ventilation mode. Several defaults read other slots
 * through m_siblings (21 Rate, 27 VT, 13 PEEP), so results chain: VT gives 8 × IBW, and the volume
 * alarm defaults scale that value. Mode-dependent choices test the bit at position (int)mode of a
 * uint mask.
 */
using System;
using VentModeID = VentBackend.VentModeID;
using ControlOffMode = VentBackend.ControlOffMode;

public class ParameterLogic_C3 : ParameterLogic
{
    /// <summary>
    /// Holds no state of its own; the monitor, ventilator and patient model go straight to the
    /// ParameterLogic base.
    /// </summary>
    public ParameterLogic_C3(MonitorLogic monitor, VentBackend.VentModel ventilator, VentBackend.IPatientModel patientModel) : base(monitor, ventilator, patientModel)
    {
    }

    /// <summary>
    /// Fills m_Controls by slot; in every call the second init argument equals the slot index it is
    /// stored in. Slots 0, 12, 22, 24, 26 and 28 are not assigned here. Sibling reads happen inside
    /// getDefaultValue at call time, not during init. So the order of these lines does not matter,
    /// but the slot numbers read by m_siblings elsewhere in this class do.
    /// </summary>
    protected override void _createControls()
    {
        m_Controls[1] = new Gen_CpHeight_cm().init("Height_cm", 1, 4294967295u, m_Controls, "Height [cm]", "LM_LanguageID_Label_PtCapBodyHeight", "cm");
        m_Controls[2] = new Gen_CpHeight_inch().init("Height_inch", 2, 4294967295u, m_Controls, "Height [inch]", "LM_LanguageID_Label_PtCapBodyHeight", "inch");
        m_Controls[3] = new Gen_CpPatient().init("Patient", 3, 4294967295u, m_Controls, "Patient", "");
        m_Controls[4] = new Gen_CpGender().init("Gender", 4, 4294967295u, m_Controls, "Gender", "");
        m_Controls[5] = new Gen_CpIBW().init("IBW", 5, 4294967295u, m_Controls, "IBW", "", "kg");
        m_Controls[6] = new Gen_CpMode().init("Mode", 6, 4294967295u, m_Controls, "Mode", "");
        m_Controls[7] = new Gen_CpLoudness_Control().init("Loudness_Control", 7, 4294967295u, m_Controls, "Loudness", "", "");
        m_Controls[8] = new Gen_CpETS().init("ETS", 8, 30648u, m_Controls, "ETS", "LM_LanguageID_Label_PtCapETS", "%");
        m_Controls[9] = new Gen_CpOxygen().init("Oxygen", 9, 32766u, m_Controls, "Oxygen", "LM_LanguageID_Label_PtCapOxygen", "%");
        m_Controls[10] = new Gen_CpPasvlimit().init("Pasvlimit", 10, 768u, m_Controls, "Pasvlimit", "LM_LanguageID_Label_PtCapPASVLimit", "mbar");
        m_Controls[11] = new Gen_CpPcontrol().init("Pcontrol", 11, 4u, m_Controls, "Pcontrol", "LM_LanguageID_Label_PtCapPcontrol", "mbar");
        // PEEP sits in slot 13, which the End PEEP, Pstart and Pressure (low) defaults read.
        // Renumbering it means changing those m_siblings[13] reads too.
        m_Controls[13] = new Gen_CpPEEP().init("PEEP", 13, 30718u, m_Controls, "PEEP", "LM_LanguageID_Label_PtCapPEEPCPAP", "mbar");
        m_Controls[14] = new Gen_CpPhigh_APRV().init("Phigh_APRV", 14, 2048u, m_Controls, "Phigh APRV", "LM_LanguageID_Label_PtCapPhigh", "mbar");
        m_Controls[15] = new Gen_CpPhigh_DuoPAP().init("Phigh_DuoPAP", 15, 1024u, m_Controls, "Phigh DuoPAP", "LM_LanguageID_Label_PtCapPhigh", "mbar");
        m_Controls[16] = new Gen_CpPinsp().init("Pinsp", 16, 24592u, m_Controls, "Pinsp", "LM_LanguageID_Label_PtCapPinsp", "mbar");
        m_Controls[17] = new Gen_CpPlow_APRV().init("Plow APRV", 17, 2048u, m_Controls, "Plow APRV", "LM_LanguageID_Label_PtCapPlow", "mbar");
        m_Controls[18] = new Gen_CpPramp().init("Pramp", 18, 32764u, m_Controls, "Pramp", "LM_LanguageID_Label_PtCapPramp", "ms");
        m_Controls[19] = new Gen_CpPercent_MinVol().init("Percent_MinVol", 19, 768u, m_Controls, "%MinVol", "LM_LanguageID_Label_PtCapPrentageMinVol", "%");
        m_Controls[20] = new Gen_CpPsupport().init("Psupport", 20, 13480u, m_Controls, "Psupport", "LM_LanguageID_Label_PtCapPsupport", "mbar");
        // Rate sits in slot 21. TI, T high and both ExpMinVol defaults read m_siblings[21], so
        // this index must stay in step with them.
        m_Controls[21] = new Gen_CpRate().init("Rate", 21, 25822u, m_Controls, "Rate", "LM_LanguageID_Label_PtCapRate", "b/min");
        m_Controls[23] = new Gen_CpTI().init("TI", 23, 24798u, m_Controls, "TI", "LM_LanguageID_Label_PtCapTinsp", "s");
        m_Controls[25] = new Gen_CpI_2_E().init("I_2_E", 25, 78u, m_Controls, "I:E", "LM_LanguageID_Label_PtCapIE", "");
        // VT sits in slot 27, which is read by both ExpMinVol defaults and both Vt alarm defaults.
        m_Controls[27] = new Gen_CpVT().init("VT", 27, 202u, m_Controls, "VT", "LM_LanguageID_Label_PtCapVT", "ml");
        m_Controls[29] = new Gen_CpFlow_trigger().init("Flow_trigger", 29, 32766u, m_Controls, "Flow trigger", "LM_LanguageID_Label_Flowtrigger", "l/min");
        m_Controls[30] = new Gen_CpP_trigger().init("P_trigger", 30, 32766u, m_Controls, "P trigger", "LM_LanguageID_Label_Ptrigger", "-cmH2O");
        m_Controls[31] = new Gen_CpPause().init("Pause", 31, 10u, m_Controls, "Pause", "", "%");
        m_Controls[32] = new Gen_CpTip().init("Tip", 32, 10u, m_Controls, "Tip", "", "s");
        m_Controls[33] = new Gen_CpFlow_pattern().init("Flow_pattern", 33, 10u, m_Controls, "Flow pattern", "");
        m_Controls[34] = new Gen_CpPeak_flow().init("Peak_flow", 34, 10u, m_Controls, "Peak flow", "", "l/min");
        m_Controls[35] = new Gen_CpT_low().init("T_low", 35, 2048u, m_Controls, "T low", "LM_LanguageID_Label_PtCapTlow", "s");
        m_Controls[36] = new Gen_CpT_high().init("T_high", 36, 3072u, m_Controls, "T high", "LM_LanguageID_Label_PtCapThigh", "s");
        m_Controls[37] = new Gen_CpTI_max().init("TI_max", 37, 28672u, m_Controls, "TI max", "LM_LanguageID_Label_PtCapTImax", "s");
        m_Controls[38] = new Gen_CpTarget_shift_SpO2().init("Target_shift_SpO2", 38, 512u, m_Controls, "Target shift SpO2", "", "%");
        m_Controls[39] = new Gen_CpTarget_shift_etCO2().init("Target_shift_etCO2", 39, 512u, m_Controls, "Target shift etCO2", "", "mmHg");
        m_Controls[40] = new Gen_CpPercentMinVol_Mode().init("PercentMinVol_Mode", 40, 512u, m_Controls, "%MinVol Mode", "");
        m_Controls[41] = new Gen_CpPEEP_Mode().init("PEEP_Mode", 41, 512u, m_Controls, "PEEP Mode", "");
        m_Controls[42] = new Gen_CpOxygen_Mode().init("Oxygen_Mode", 42, 512u, m_Controls, "Oxygen Mode", "");
        m_Controls[43] = new Gen_CpPatient_Condition().init("Patient_Condition", 43, 512u, m_Controls, "Patient Condition", "");
        m_Controls[44] = new Gen_CpQuick_Wean().init("Quick_Wean", 44, 512u, m_Controls, "Quick Wean", "");
        m_Controls[45] = new Gen_CpAuto_recruitment().init("Auto_recruitment", 45, 512u, m_Controls, "Auto recruitment", "");
        m_Controls[46] = new Gen_CpHigh_PEEP_limit().init("High_PEEP_limit", 46, 512u, m_Controls, "High PEEP limit", "", "mbar");
        m_Controls[47] = new Gen_CpLow_PEEP_limit().init("Low_PEEP_limit", 47, 512u, m_Controls, "Low PEEP limit", "", "mbar");
        m_Controls[48] = new Gen_CpMin_Oxygen().init("Min_Oxygen", 48, 512u, m_Controls, "Min Oxygen", "", "%");
        m_Controls[49] = new Gen_CpAutomatic_SBT().init("Automatic_SBT", 49, 512u, m_Controls, "Automatic SBT", "");
        m_Controls[50] = new Gen_CpSBT_Time_after().init("SBT_Time_after", 50, 512u, m_Controls, "SBT Time after", "", "HH:MM");
        m_Controls[51] = new Gen_CpSBT_Time_before().init("SBT_Time_before", 51, 512u, m_Controls, "SBT Time before", "", "HH:MM");
        m_Controls[52] = new Gen_CpTime_before_starting_SBT().init("Time_before_starting_SBT", 52, 512u, m_Controls, "Time before starting SBT", "", "min");
        m_Controls[53] = new Gen_CpTime_between_2_SBTs().init("Time_between_2_SBTs", 53, 512u, m_Controls, "Time between 2 SBTs", "", "min");
        m_Controls[54] = new Gen_CpPsupport_max().init("Psupport_max", 54, 512u, m_Controls, "Psupport max", "", "mbar");
        m_Controls[55] = new Gen_CpFlow().init("Flow", 55, 0u, m_Controls, "Flow", "", "");
        m_Controls[56] = new Gen_CpPtop().init("Ptop", 56, 32766u, m_Controls, "Ptop", "LM_LanguageID_Label_Ptop", "mbar");
        m_Controls[57] = new Gen_CpEnd_PEEP().init("End PEEP", 57, 32766u, m_Controls, "End PEEP", "LM_LanguageID_Label_EndPEEP", "mbar");
        m_Controls[58] = new Gen_CpPstart().init("Pstart", 58, 32766u, m_Controls, "Pstart", "LM_LanguageID_Label_Pstart", "mbar");
        m_Controls[59] = new Gen_CpRamp_speed().init("Ramp_speed", 59, 32766u, m_Controls, "Ramp speed", "", "mbar/s");
        m_Controls[60] = new Gen_CpTpause().init("Tpause", 60, 32766u, m_Controls, "Tpause", "", "s");
        m_Controls[61] = new Gen_CpApnea_backup().init("Apnea_backup", 61, 31912u, m_Controls, "Apnea backup", "");
        m_Controls[62] = new Gen_CpExpMinVol_high().init("ExpMinVol_high", 62, 32766u, m_Controls, "ExpMinVol (high)", "LM_LanguageID_Label_ParamExpMinVol", "l/min");
        m_Controls[63] = new Gen_CpExpMinVol_low().init("ExpMinVol_low", 63, 32766u, m_Controls, "ExpMinVol (low)", "LM_LanguageID_Label_ParamExpMinVol", "l/min");
        m_Controls[64] = new Gen_CpfTotal_high().init("fTotal_high", 64, 32766u, m_Controls, "fTotal (high)", "LM_LanguageID_Label_ParamfTotal", "b/min");
        m_Controls[65] = new Gen_CpfTotal_low().init("fTotal_low", 65, 32766u, m_Controls, "fTotal (low)", "LM_LanguageID_Label_ParamfTotal", "b/min");
        m_Controls[66] = new Gen_CpVt_high().init("Vt_high", 66, 32766u, m_Controls, "Vt (high)", "LM_LanguageID_Label_ParamVT", "ml");
        m_Controls[67] = new Gen_CpVt_low().init("Vt_low", 67, 32766u, m_Controls, "Vt (low)", "LM_LanguageID_Label_ParamVT", "ml");
        m_Controls[68] = new Gen_CpPetCO2_high().init("PetCO2_high", 68, 32766u, m_Controls, "PetCO2 (high)", "LM_LanguageID_Label_PetCO2", "mmHg");
        m_Controls[69] = new Gen_CpPetCO2_low().init("PetCO2_low", 69, 32766u, m_Controls, "PetCO2 (low)", "LM_LanguageID_Label_PetCO2", "mmHg");
        m_Controls[70] = new Gen_CpPressure_high().init("Pressure_high", 70, 32766u, m_Controls, "Pressure (high)", "LM_LanguageID_Label_Pressure", "mbar");
        m_Controls[71] = new Gen_CpPressure_low().init("Pressure_low", 71, 32766u, m_Controls, "Pressure (low)", "LM_LanguageID_Label_Pressure", "mbar");
        m_Controls[72] = new Gen_CpApnea_time().init("Apnea_time", 72, 32766u, m_Controls, "Apnea time", "LM_LanguageID_Label_PtCapApneaTime", "s");
        m_Controls[73] = new Gen_CpSpO2_high().init("SpO2_high", 73, 32766u, m_Controls, "SpO2 (high)", "", "%");
        m_Controls[74] = new Gen_CpSpO2_low().init("SpO2_low", 74, 32766u, m_Controls, "SpO2 (low)", "", "%");
        m_Controls[75] = new Gen_CpPulse_high().init("Pulse_high", 75, 32766u, m_Controls, "Pulse (high)", "", "1/min");
        m_Controls[76] = new Gen_CpPulse_low().init("Pulse_low", 76, 32766u, m_Controls, "Pulse (low)", "", "1/min");
    }

    /// <summary>
    /// Height in centimetres: default 174, moved in steps of 2 between 30 and 250, with no off
    /// position in any mode.
    /// </summary>
    protected class Gen_CpHeight_cm : CpHeight_cm
    {
        public override float getDefaultValue(VentModeID mode, float IBW)
        {
            return 174;
        }

        public override float getResolution(float x)
        {
            return 2;
        }

        public override void initRange(VentModeID mode, ref float min, ref float max, ref ControlOffMode offMode)
        {
            min = 30;
            max = 250;
            offMode = ControlOffMode.NONE;
        }
    }

    /// <summary>
    /// Only the default of 69 and the range of 12 to 98 are set; the step size is inherited from
    /// CpHeight_inch.
    /// </summary>
    protected class Gen_CpHeight_inch : CpHeight_inch
    {
        public override float getDefaultValue(VentModeID mode, float IBW)
        {
            return 69;
        }

        public override void initRange(VentModeID mode, ref float min, ref float max, ref ControlOffMode offMode)
        {
            min = 12;
            max = 98;
            offMode = ControlOffMode.NONE;
        }
    }

    /// <summary>
    /// Sets only the option texts; the default and range come from the base class.
    /// </summary>
    protected class Gen_CpPatient : CpPatient
    {
        protected override void initItems()
        {
            m_valueList = new string[] { "adulds", "paediatrics", "neonates" };
        }
    }

    protected class Gen_CpGender : CpGender
    {
        protected override void initItems()
        {
            m_valueList = new string[] { "Male", "Female" };
        }
    }

    /// <summary>
    /// Only the step changes here: IBW moves in thousandths of its unit, and the default and range
    /// are inherited.
    /// </summary>
    protected class Gen_CpIBW : CpIBW
    {
        public override float getResolution(float x)
        {
            return 0.001f;
        }
    }

    protected class Gen_CpMode : CpMode
    {
        /// <summary>
        /// Returns 8, which is the zero-based position of "ASV" in the list below.
        /// </summary>
        public override float getDefaultValue(VentModeID mode, float IBW)
        {
            return 8;
        }

        protected override void initItems()
        {
            // Position 0 holds the placeholder "--". The default of 8 above matches this order, so
            // inserting an entry before "ASV" shifts what 8 points at.
            m_valueList = new string[] { "--", "(S)CMV", "PCV+", "SIMV", "PSIMV+", "SPONT", "APVcmv", "APVsimv", "ASV", "I-ASV", "DuoPAP", "APRV", "NIV", "NIV-ST", "nCPAP-PS" };
        }
    }

    protected class Gen_CpLoudness_Control : CpLoudness_Control
    {
        /// <summary>
        /// Returns 3, the middle of the 1 to 5 range set below.
        /// </summary>
        public override float getDefaultValue(VentModeID mode, float IBW)
        {
            return 3;
        }

        public override void initRange(VentModeID mode, ref float min, ref float max, ref ControlOffMode offMode)
        {
            min = 1;
            max = 5;
            offMode = ControlOffMode.NONE;
        }
    }

    protected class Gen_CpETS : CpETS
    {
        public override float getDefaultValue(VentModeID mode, float IBW)
        {
            // The mask 1976 has bits 3, 4, 5, 7, 8, 9 and 10 set. A mode whose integer value is
            // one of those gets 25, and every other mode gets 35. Example: value 6 gives 1u << 6 =
            // 64, and 64 & 1976 = 0, so the result is 35. C# masks an int shift count to its low
            // five bits, so a value of 35 tests bit 3.
            uint mask = 1976u;
            float res;
            if ((mask & (1u << (int)mode)) != 0)
                res = 25;
            else
                res = 35;
            return res;
        }

        /// <summary>
        /// Unlike the default, the range does not depend on the mode: 5 to 80 with no off position.
        /// </summary>
        public override void initRange(VentModeID mode, ref float min, ref float max, ref ControlOffMode offMode)
        {
            min = 5;
            max = 80;
            offMode = ControlOffMode.NONE;
        }
    }

    protected class Gen_CpOxygen : CpOxygen
    {
        /// <summary>
        /// Oxygen defaults to 50 inside a 21 to 100 range.
        /// </summary>
        public override float getDefaultValue(VentModeID mode, float IBW)
        {
            return 50;
        }

        public override void initRange(VentModeID mode, ref float min, ref float max, ref ControlOffMode offMode)
        {
            min = 21;
            max = 100;
            offMode = ControlOffMode.NONE;
        }
    }

    protected class Gen_CpPasvlimit : CpPasvlimit
    {
        /// <summary>
        /// Pasvlimit and Pcontrol below share the 5 to 60 range; only their defaults differ (30
        /// here, 15 there).
        /// </summary>
        public override float getDefaultValue(VentModeID mode, float IBW)
        {
            return 30;
        }

        public override void initRange(VentModeID mode, ref float min, ref float max, ref ControlOffMode offMode)
        {
            min = 5;
            max = 60;
            offMode = ControlOffMode.NONE;
        }
    }

    protected class Gen_CpPcontrol : CpPcontrol
    {
        public override float getDefaultValue(VentModeID mode, float IBW)
        {
            return 15;
        }

        public override void initRange(VentModeID mode, ref float min, ref float max, ref ControlOffMode offMode)
        {
            min = 5;
            max = 60;
            offMode = ControlOffMode.NONE;
        }
    }

    protected class Gen_CpPEEP : CpPEEP
    {
        /// <summary>
        /// This default of 5 also becomes the End PEEP, Pstart and Pressure (low) defaults through
        /// slot 13.
        /// </summary>
        public override float getDefaultValue(VentModeID mode, float IBW)
        {
            return 5;
        }

        public override void initRange(VentModeID mode, ref float min, ref float max, ref ControlOffMode offMode)
        {
            min = 0;
            max = 50;
            offMode = ControlOffMode.NONE;
        }
    }

    protected class Gen_CpPhigh_APRV : CpPhigh_APRV
    {
        /// <summary>
        /// Phigh APRV and Phigh DuoPAP are set identically: default 20, range 0 to 60, no off
        /// position.
        /// </summary>
        public override float getDefaultValue(VentModeID mode, float IBW)
        {
            return 20;
        }

        public override void initRange(VentModeID mode, ref float min, ref float max, ref ControlOffMode offMode)
        {
            min = 0;
            max = 60;
            offMode = ControlOffMode.NONE;
        }
    }

    protected class Gen_CpPhigh_DuoPAP : CpPhigh_DuoPAP
    {
        public override float getDefaultValue(VentModeID mode, float IBW)
        {
            return 20;
        }

        public override void initRange(VentModeID mode, ref float min, ref float max, ref ControlOffMode offMode)
        {
            min = 0;
            max = 60;
            offMode = ControlOffMode.NONE;
        }
    }

    protected class Gen_CpPinsp : CpPinsp
    {
        public override float getDefaultValue(VentModeID mode, float IBW)
        {
            return 15;
        }

        public override void initRange(VentModeID mode, ref float min, ref float max, ref ControlOffMode offMode)
        {
            // Pinsp's floor is 3, while the other pressure controls in this class start at 0 or 5.
            min = 3;
            max = 60;
            offMode = ControlOffMode.NONE;
        }
    }

    protected class Gen_CpPlow_APRV : CpPlow_APRV
    {
        /// <summary>
        /// Plow APRV defaults to 5 with a lower ceiling of 35, against 60 for the Phigh controls.
        /// </summary>
        public override float getDefaultValue(VentModeID mode, float IBW)
        {
            return 5;
        }

        public override void initRange(VentModeID mode, ref float min, ref float max, ref ControlOffMode offMode)
        {
            min = 0;
            max = 35;
            offMode = ControlOffMode.NONE;
        }
    }

    protected class Gen_CpPramp : CpPramp
    {
        public override float getDefaultValue(VentModeID mode, float IBW)
        {
            return 100;
        }

        /// <summary>
        /// A fixed step of 25 divides the 0 to 2000 range into 80 steps; the default of 100 is four
        /// steps above 0.
        /// </summary>
        public override float getResolution(float x)
        {
            return 25;
        }

        public override void initRange(VentModeID mode, ref float min, ref float max, ref ControlOffMode offMode)
        {
            min = 0;
            max = 2000;
            offMode = ControlOffMode.NONE;
        }
    }

    protected class Gen_CpPercent_MinVol : CpPercent_MinVol
    {
        public override float getDefaultValue(VentModeID mode, float IBW)
        {
            return 100;
        }

        /// <summary>
        /// Moves in steps of 5 between 25 and 350, defaulting to 100.
        /// </summary>
        public override float getResolution(float x)
        {
            return 5;
        }

        public override void initRange(VentModeID mode, ref float min, ref float max, ref ControlOffMode offMode)
        {
            min = 25;
            max = 350;
            offMode = ControlOffMode.NONE;
        }
    }

    protected class Gen_CpPsupport : CpPsupport
    {
        public override float getDefaultValue(VentModeID mode, float IBW)
        {
            return 15;
        }

        public override void initRange(VentModeID mode, ref float min, ref float max, ref ControlOffMode offMode)
        {
            min = 0;
            max = 60;
            offMode = ControlOffMode.NONE;
        }
    }

    protected class Gen_CpRate : CpRate
    {
        /// <summary>
        /// IBW bands are tested top to bottom with strict less-than, and the first match wins.
        /// Examples: IBW 5 gives 38, IBW exactly 8 gives 25 (not 32), and IBW 70 gives 12. The mode
        /// argument is ignored. Because TI, T high and ExpMinVol build on this value, changing a
        /// band shifts their defaults too.
        /// </summary>
        public override float getDefaultValue(VentModeID mode, float IBW)
        {
            return (
                    IBW < 5.8f ? 38 :
                    IBW < 8 ? 32 :
                    IBW < 20 ? 25 :
                    IBW < 29.9f ? 19 :
                    IBW < 39 ? 17 :
                    IBW < 59 ? 15 : 12);
        }

        /// <summary>
        /// Below 80 the step is 1, from 80 up to 100 it is 2, and from 100 on it is 5. Within the
        /// 80 ceiling set below, only the value 80 itself uses step 2.
        /// </summary>
        public override float getResolution(float x)
        {
            return (
                    x < 80 ? 1 :
                    x < 100 ? 2 : 5);
        }

        public override void initRange(VentModeID mode, ref float min, ref float max, ref ControlOffMode offMode)
        {
            // Two masks are checked in turn, and each branch returns early. 17544 has bits 3, 7,
            // 10 and 14 set and gives a minimum of 1. 70 has bits 1, 2 and 6 set and gives a
            // minimum of 4. Any other mode gets a minimum of 5. The masks share no bits, so order
            // does not change the result. Example: value 2 misses 17544 (17544 & 4 = 0) but hits
            // 70 (70 & 4 = 4), so the minimum is 4. Every branch uses max 80 and no off position.
            uint mask;

            mask = 17544u;
            if ((mask & (1u << (int)mode)) != 0)
            {
                min = 1;
                max = 80;
                offMode = ControlOffMode.NONE;
                return;
            }
            mask = 70u;
            if ((mask & (1u << (int)mode)) != 0)
            {
                min = 4;
                max = 80;
                offMode = ControlOffMode.NONE;
                return;
            }
            min = 5;
            max = 80;
            offMode = ControlOffMode.NONE;
        }
    }

    protected class Gen_CpTI : CpTI
    {
        /// <summary>
        /// Computes a fifth of one breath period at the default rate: 60 / (Rate × 5). IBW 70 gives
        /// Rate 12, so 60 / 60 = 1.0 s. IBW 10 gives Rate 25, so 60 / 125 = 0.48 s.
        /// </summary>
        public override float getDefaultValue(VentModeID mode, float IBW)
        {
            return (60f / (m_siblings[21].getDefaultValue(mode, IBW) * 5));
        }

        /// <summary>
        /// Two decimals below 10 and one from 10 up to the 12 ceiling.
        /// </summary>
        public override int getDecimalsAfterComma(float x)
        {
            return (x < 10 ? 2 : 1);
        }

        /// <summary>
        /// Step 0.01 below 1, 0.05 from 1 to under 3, and 0.1 from 3 on. The default of 0.48 for
        /// IBW 10 moves in hundredths, while 1.0 moves in 0.05 steps.
        /// </summary>
        public override float getResolution(float x)
        {
            return (
                    x < 1 ? 0.01f :
                    x < 3 ? 0.05f : 0.1f);
        }

        public override void initRange(VentModeID mode, ref float min, ref float max, ref ControlOffMode offMode)
        {
            min = 0.1f;
            max = 12;
            offMode = ControlOffMode.NONE;
        }
    }

    protected class Gen_CpI_2_E : CpI_2_E
    {
        public override float getDefaultValue(VentModeID mode, float IBW)
        {
            // The default of -3 lies in the 0.1-step band below, because -3 < -3 is false.
            return -3;
        }

        /// <summary>
        /// Steps are 1 below -3, 0.1 from -3 up to just under 3, and 1 again at 3, which is also
        /// the range maximum.
        /// </summary>
        public override float getResolution(float x)
        {
            return (
                    x < -3 ? 1 :
                    x < 3 ? 0.1f : 1);
        }

        public override void initRange(VentModeID mode, ref float min, ref float max, ref ControlOffMode offMode)
        {
            min = -8;
            max = 3;
            offMode = ControlOffMode.NONE;
        }
    }

    protected class Gen_CpVT : CpVT
    {
        /// <summary>
        /// Scales with IBW alone: IBW 70 gives 560. Vt (high), Vt (low) and both ExpMinVol defaults
        /// build on this result.
        /// </summary>
        public override float getDefaultValue(VentModeID mode, float IBW)
        {
            return 8 * IBW;
        }

        /// <summary>
        /// Step 5 below 100, 10 from 100 to under 1000, and 50 from 1000 on; the 560 example moves
        /// in tens.
        /// </summary>
        public override float getResolution(float x)
        {
            return (
                    x < 100 ? 5 :
                    x < 1000 ? 10 : 50);
        }

        public override void initRange(VentModeID mode, ref float min, ref float max, ref ControlOffMode offMode)
        {
            min = 20;
            max = 2000;
            offMode = ControlOffMode.NONE;
        }
    }

    protected class Gen_CpFlow_trigger : CpFlow_trigger
    {
        public override float getDefaultValue(VentModeID mode, float IBW)
        {
            return 5;
        }

        /// <summary>
        /// One decimal below 10 and none from 10 up to the 20 ceiling.
        /// </summary>
        public override int getDecimalsAfterComma(float x)
        {
            return (x < 10 ? 1 : 0);
        }

        /// <summary>
        /// Step 0.1 below 2 and 0.5 from 2 on, so the default of 5 moves in half steps.
        /// </summary>
        public override float getResolution(float x)
        {
            return (x < 2 ? 0.1f : 0.5f);
        }

        public override void initRange(VentModeID mode, ref float min, ref float max, ref ControlOffMode offMode)
        {
            // The mask 32696 has bits 3, 4, 5 and 7 to 14 set. Both branches give the same 1 to 20
            // range; only the off mode differs. A mode whose bit is set has no off position, and
            // any other mode allows MAX_OFF. Example: value 0 tests 1, and 32696 & 1 = 0, so
            // MAX_OFF applies.
            uint mask = 32696u;

            if ((mask & (1u << (int)mode)) != 0)
            {
                min = 1;
                max = 20;
                offMode = ControlOffMode.NONE;
                return;
            }

            min = 1;
            max = 20;
            offMode = ControlOffMode.MAX_OFF;
        }
    }

    protected class Gen_CpP_trigger : CpP_trigger
    {
        public override float getDefaultValue(VentModeID mode, float IBW)
        {
            return 2;
        }

        public override int getDecimalsAfterComma(float x)
        {
            // One decimal at every value, unlike Flow trigger, which drops its decimal from 10 up.
            return 1;
        }

        public override float getResolution(float x)
        {
            return (x < 2 ? 0.1f : 0.5f);
        }

        public override void initRange(VentModeID mode, ref float min, ref float max, ref ControlOffMode offMode)
        {
            // Same mask and same branch scheme as Flow trigger, with a 0.1 to 15 range. The bit
            // decides only whether MAX_OFF is allowed.
            uint mask = 32696u;

            if ((mask & (1u << (int)mode)) != 0)
            {
                min = 0.1f;
                max = 15;
                offMode = ControlOffMode.NONE;
                return;
            }

            min = 0.1f;
            max = 15;
            offMode = ControlOffMode.MAX_OFF;
        }
    }

    protected class Gen_CpPause : CpPause
    {
        public override float getDefaultValue(VentModeID mode, float IBW)
        {
            return 0;
        }

        /// <summary>
        /// Fixed step of 5 over 0 to 70, starting at 0.
        /// </summary>
        public override float getResolution(float x)
        {
            return 5;
        }

        public override void initRange(VentModeID mode, ref float min, ref float max, ref ControlOffMode offMode)
        {
            min = 0;
            max = 70;
            offMode = ControlOffMode.NONE;
        }
    }

    protected class Gen_CpTip : CpTip
    {
        public override float getDefaultValue(VentModeID mode, float IBW)
        {
            return 0;
        }

        /// <summary>
        /// One decimal with a 0.1 step over 0 to 8, defaulting to 0.
        /// </summary>
        public override int getDecimalsAfterComma(float x)
        {
            return 1;
        }

        public override float getResolution(float x)
        {
            return 0.1f;
        }

        public override void initRange(VentModeID mode, ref float min, ref float max, ref ControlOffMode offMode)
        {
            min = 0;
            max = 8;
            offMode = ControlOffMode.NONE;
        }
    }

    protected class Gen_CpFlow_pattern : CpFlow_pattern
    {
        public override float getDefaultValue(VentModeID mode, float IBW)
        {
            // Returns 1, the zero-based position of "50% Decel" in the list below.
            return 1;
        }

        protected override void initItems()
        {
            m_valueList = new string[] { "Square", "50% Decel", "Sine", "100% Decel" };
        }
    }

    protected class Gen_CpPeak_flow : CpPeak_flow
    {
        /// <summary>
        /// Defaults to 60 in a 1 to 195 range; the step size is inherited.
        /// </summary>
        public override float getDefaultValue(VentModeID mode, float IBW)
        {
            return 60;
        }

        public override void initRange(VentModeID mode, ref float min, ref float max, ref ControlOffMode offMode)
        {
            min = 1;
            max = 195;
            offMode = ControlOffMode.NONE;
        }
    }

    protected class Gen_CpT_low : CpT_low
    {
        public override float getDefaultValue(VentModeID mode, float IBW)
        {
            // IBW bands use strict less-than, first match wins. The 3 to under 9 bands both give
            // 0.3, and the last two both give 0.6. Examples: IBW 10 gives 0.4 and IBW 70 gives
            // 0.6.
            return (
                    IBW < 3 ? 0.2f :
                    IBW < 6 ? 0.3f :
                    IBW < 9 ? 0.3f :
                    IBW < 21 ? 0.4f :
                    IBW < 40 ? 0.5f :
                    IBW < 60 ? 0.6f : 0.6f);
        }

        public override int getDecimalsAfterComma(float x)
        {
            return (x < 10 ? 2 : 1);
        }

        /// <summary>
        /// Same step scheme as TI: 0.01 below 1, 0.05 below 3, 0.1 above. The default band values
        /// fall in the 0.01 step.
        /// </summary>
        public override float getResolution(float x)
        {
            return (
                    x < 1 ? 0.01f :
                    x < 3 ? 0.05f : 0.1f);
        }

        public override void initRange(VentModeID mode, ref float min, ref float max, ref ControlOffMode offMode)
        {
            min = 0.2f;
            max = 40;
            offMode = ControlOffMode.NONE;
        }
    }

    protected class Gen_CpT_high : CpT_high
    {
        public override float getDefaultValue(VentModeID mode, float IBW)
        {
            // The mask 1024 is bit 10 alone. A mode with value 10 gets the same rate-derived time
            // as TI: 60 / (Rate × 5), which is 1.0 s for IBW 70. Every other mode uses the IBW
            // table, so IBW 70 gives 5.4 and IBW 5 gives 1.7. The 3 to 9 bands in T low are equal,
            // but here they differ (1.7 and 2.1).
            uint mask;
            float res;

            mask = 1024u;
            if ((mask & (1u << (int)mode)) != 0)
                res = (60 / (m_siblings[21].getDefaultValue(mode, IBW) * 5));
            else
                res = (
                        IBW < 3 ? 1.4f :
                        IBW < 6 ? 1.7f :
                        IBW < 9 ? 2.1f :
                        IBW < 21 ? 2.6f :
                        IBW < 40 ? 3.5f :
                        IBW < 60 ? 4.4f : 5.4f);
            return res;
        }

        public override int getDecimalsAfterComma(float x)
        {
            return (x < 10 ? 2 : 1);
        }

        public override float getResolution(float x)
        {
            return (
                    x < 1 ? 0.01f :
                    x < 3 ? 0.05f : 0.1f);
        }

        public override void initRange(VentModeID mode, ref float min, ref float max, ref ControlOffMode offMode)
        {
            min = 0.1f;
            max = 40;
            offMode = ControlOffMode.NONE;
        }
    }

    protected class Gen_CpTI_max : CpTI_max
    {
        public override float getDefaultValue(VentModeID mode, float IBW)
        {
            return 1.5f;
        }

        /// <summary>
        /// Within the 1 to 3 range, values are shown with two decimals.
        /// </summary>
        public override int getDecimalsAfterComma(float x)
        {
            return (x < 10 ? 2 : 1);
        }

        /// <summary>
        /// With the 1 to 3 range below, in-range values use the 0.05 step; the 0.01 branch applies
        /// only below 1.
        /// </summary>
        public override float getResolution(float x)
        {
            return (x < 1 ? 0.01f : 0.05f);
        }

        public override void initRange(VentModeID mode, ref float min, ref float max, ref ControlOffMode offMode)
        {
            min = 1;
            max = 3;
            offMode = ControlOffMode.NONE;
        }
    }

    protected class Gen_CpTarget_shift_SpO2 : CpTarget_shift_SpO2
    {
        /// <summary>
        /// Zero shift by default, adjustable from -5 to 5.
        /// </summary>
        public override float getDefaultValue(VentModeID mode, float IBW)
        {
            return 0;
        }

        public override void initRange(VentModeID mode, ref float min, ref float max, ref ControlOffMode offMode)
        {
            min = -5;
            max = 5;
            offMode = ControlOffMode.NONE;
        }
    }

    protected class Gen_CpTarget_shift_etCO2 : CpTarget_shift_etCO2
    {
        /// <summary>
        /// Zero shift by default; the range is lopsided, from -20 to 10.
        /// </summary>
        public override float getDefaultValue(VentModeID mode, float IBW)
        {
            return 0;
        }

        public override void initRange(VentModeID mode, ref float min, ref float max, ref ControlOffMode offMode)
        {
            min = -20;
            max = 10;
            offMode = ControlOffMode.NONE;
        }
    }

    protected class Gen_CpPercentMinVol_Mode : CpPercentMinVol_Mode
    {
        /// <summary>
        /// Only the option texts are set; the same two-entry Manual/Automatic list is used by the
        /// PEEP and Oxygen mode controls below.
        /// </summary>
        protected override void initItems()
        {
            m_valueList = new string[] { "Manual", "Automatic" };
        }
    }

    protected class Gen_CpPEEP_Mode : CpPEEP_Mode
    {
        protected override void initItems()
        {
            m_valueList = new string[] { "Manual", "Automatic" };
        }
    }

    protected class Gen_CpOxygen_Mode : CpOxygen_Mode
    {
        protected override void initItems()
        {
            m_valueList = new string[] { "Manual", "Automatic" };
        }
    }

    protected class Gen_CpPatient_Condition : CpPatient_Condition
    {
        protected override void initItems()
        {
            // Position 0 is "OFF", followed by three named conditions.
            m_valueList = new string[] { "OFF", "ARDS", "Brain injury", "Chronic hypercapnea" };
        }
    }

    protected class Gen_CpQuick_Wean : CpQuick_Wean
    {
        protected override void initItems()
        {
            m_valueList = new string[] { "Disabled", "Enabled" };
        }
    }

    protected class Gen_CpAuto_recruitment : CpAuto_recruitment
    {
        protected override void initItems()
        {
            m_valueList = new string[] { "OFF", "ON" };
        }
    }

    protected class Gen_CpHigh_PEEP_limit : CpHigh_PEEP_limit
    {
        /// <summary>
        /// High limit: default 15 in 7 to 24. Low limit below: default 5, at its 5 minimum, in 5 to
        /// 22. Each range is set on its own, and neither reads the other.
        /// </summary>
        public override float getDefaultValue(VentModeID mode, float IBW)
        {
            return 15;
        }

        public override void initRange(VentModeID mode, ref float min, ref float max, ref ControlOffMode offMode)
        {
            min = 7;
            max = 24;
            offMode = ControlOffMode.NONE;
        }
    }

    protected class Gen_CpLow_PEEP_limit : CpLow_PEEP_limit
    {
        public override float getDefaultValue(VentModeID mode, float IBW)
        {
            return 5;
        }

        public override void initRange(VentModeID mode, ref float min, ref float max, ref ControlOffMode offMode)
        {
            min = 5;
            max = 22;
            offMode = ControlOffMode.NONE;
        }
    }

    protected class Gen_CpMin_Oxygen : CpMin_Oxygen
    {
        /// <summary>
        /// The default of 30 sits at the top of the 21 to 30 range.
        /// </summary>
        public override float getDefaultValue(VentModeID mode, float IBW)
        {
            return 30;
        }

        public override void initRange(VentModeID mode, ref float min, ref float max, ref ControlOffMode offMode)
        {
            min = 21;
            max = 30;
            offMode = ControlOffMode.NONE;
        }
    }

    protected class Gen_CpAutomatic_SBT : CpAutomatic_SBT
    {
        protected override void initItems()
        {
            m_valueList = new string[] { "Disabled", "Enabled" };
        }
    }

    protected class Gen_CpSBT_Time_after : CpSBT_Time_after
    {
        /// <summary>
        /// Default 480 with step 30 over 0 to 1410. Both 480 and the SBT Time before default of
        /// 1200 are multiples of 30. 1410 is 47 × 30, so stepping from 0 lands on the maximum
        /// exactly.
        /// </summary>
        public override float getDefaultValue(VentModeID mode, float IBW)
        {
            return 480;
        }
        public override float getResolution(float x)
        {
            return 30;
        }

        public override void initRange(VentModeID mode, ref float min, ref float max, ref ControlOffMode offMode)
        {
            min = 0;
            max = 1410;
            offMode = ControlOffMode.NONE;
        }
    }

    protected class Gen_CpSBT_Time_before : CpSBT_Time_before
    {
        /// <summary>
        /// Same step and range as SBT Time after; only the default differs.
        /// </summary>
        public override float getDefaultValue(VentModeID mode, float IBW)
        {
            return 1200;
        }

        public override float getResolution(float x)
        {
            return 30;
        }

        public override void initRange(VentModeID mode, ref float min, ref float max, ref ControlOffMode offMode)
        {
            min = 0;
            max = 1410;
            offMode = ControlOffMode.NONE;
        }
    }

    protected class Gen_CpTime_before_starting_SBT : CpTime_before_starting_SBT
    {
        /// <summary>
        /// Default 30 with step 10 over 10 to 120.
        /// </summary>
        public override float getDefaultValue(VentModeID mode, float IBW)
        {
            return 30;
        }

        public override float getResolution(float x)
        {
            return 10;
        }

        public override void initRange(VentModeID mode, ref float min, ref float max, ref ControlOffMode offMode)
        {
            min = 10;
            max = 120;
            offMode = ControlOffMode.NONE;
        }
    }

    protected class Gen_CpTime_between_2_SBTs : CpTime_between_2_SBTs
    {
        /// <summary>
        /// The default of 30 equals the minimum; steps of 10 run up to 240.
        /// </summary>
        public override float getDefaultValue(VentModeID mode, float IBW)
        {
            return 30;
        }

        public override float getResolution(float x)
        {
            return 10;
        }

        public override void initRange(VentModeID mode, ref float min, ref float max, ref ControlOffMode offMode)
        {
            min = 30;
            max = 240;
            offMode = ControlOffMode.NONE;
        }
    }

    protected class Gen_CpPsupport_max : CpPsupport_max
    {
        /// <summary>
        /// Defaults to 12 within 6 to 25.
        /// </summary>
        public override float getDefaultValue(VentModeID mode, float IBW)
        {
            return 12;
        }

        public override void initRange(VentModeID mode, ref float min, ref float max, ref ControlOffMode offMode)
        {
            min = 6;
            max = 25;
            offMode = ControlOffMode.NONE;
        }
    }

    protected class Gen_CpFlow : CpFlow
    {
        /// <summary>
        /// Defaults to 15 within 2 to 80; the step size is inherited.
        /// </summary>
        public override float getDefaultValue(VentModeID mode, float IBW)
        {
            return 15;
        }

        public override void initRange(VentModeID mode, ref float min, ref float max, ref ControlOffMode offMode)
        {
            min = 2;
            max = 80f;

            offMode = ControlOffMode.NONE;
        }
    }

    protected class Gen_CpPtop : CpPtop
    {
        /// <summary>
        /// Defaults to 35 within 25 to 60.
        /// </summary>
        public override float getDefaultValue(VentModeID mode, float IBW)
        {
            return 35;
        }

        public override void initRange(VentModeID mode, ref float min, ref float max, ref ControlOffMode offMode)
        {
            min = 25;
            max = 60;
            offMode = ControlOffMode.NONE;
        }
    }

    protected class Gen_CpEnd_PEEP : CpEnd_PEEP
    {
        public override float getDefaultValue(VentModeID mode, float IBW)
        {
            // Copies PEEP's default from slot 13, which gives 5. Its own range of 0 to 20 is
            // narrower than PEEP's 0 to 50.
            return m_siblings[13].getDefaultValue(mode, IBW);
        }

        public override void initRange(VentModeID mode, ref float min, ref float max, ref ControlOffMode offMode)
        {
            min = 0;
            max = 20;
            offMode = ControlOffMode.NONE;
        }
    }

    protected class Gen_CpPstart : CpPstart
    {
        public override float getDefaultValue(VentModeID mode, float IBW)
        {
            // Like End PEEP, takes PEEP's default of 5 from slot 13 and uses a 0 to 20 range.
            return m_siblings[13].getDefaultValue(mode, IBW);
        }

        public override void initRange(VentModeID mode, ref float min, ref float max, ref ControlOffMode offMode)
        {
            min = 0;
            max = 20;
            offMode = ControlOffMode.NONE;
        }
    }

    protected class Gen_CpRamp_speed : CpRamp_speed
    {
        /// <summary>
        /// Defaults to 3 within 2 to 5.
        /// </summary>
        public override float getDefaultValue(VentModeID mode, float IBW)
        {
            return 3;
        }

        public override void initRange(VentModeID mode, ref float min, ref float max, ref ControlOffMode offMode)
        {
            min = 2;
            max = 5;
            offMode = ControlOffMode.NONE;
        }
    }

    protected class Gen_CpTpause : CpTpause
    {
        /// <summary>
        /// Defaults to 0 within 0 to 30; the step size is inherited.
        /// </summary>
        public override float getDefaultValue(VentModeID mode, float IBW)
        {
            return 0;
        }

        public override void initRange(VentModeID mode, ref float min, ref float max, ref ControlOffMode offMode)
        {
            min = 0;
            max = 30;
            offMode = ControlOffMode.NONE;
        }
    }

    protected class Gen_CpApnea_backup : CpApnea_backup
    {
        public override float getDefaultValue(VentModeID mode, float IBW)
        {
            // Returns 1, the zero-based position of "true" in the list below.
            return 1;
        }

        protected override void initItems()
        {
            m_valueList = new string[] { "false", "true" };
        }
    }

    protected class Gen_CpExpMinVol_high : CpExpMinVol_high
    {
        public override float getDefaultValue(VentModeID mode, float IBW)
        {
            // Computes 0.0015 × Rate default × VT default. Both sibling defaults depend only on
            // IBW, so the result does too. IBW 70: 0.0015 × 12 × 560 = 10.08.
            return
                0.0015f
                * m_siblings[21].getDefaultValue(mode, IBW)
                * m_siblings[27].getDefaultValue(mode, IBW);
        }

        /// <summary>
        /// No decimals from 10 up, so the 10.08 example shows as a whole number; below 10, one
        /// decimal.
        /// </summary>
        public override int getDecimalsAfterComma(float x)
        {
            return (x < 10 ? 1 : 0);
        }

        /// <summary>
        /// Step 0.1 below 1, 0.5 from 1 to under 10, and 1 from 10 on; 10.08 therefore moves in
        /// whole units.
        /// </summary>
        public override float getResolution(float x)
        {
            return (
                    x < 1 ? 0.1f :
                    x < 10 ? 0.5f : 1);
        }

        public override void initRange(VentModeID mode, ref float min, ref float max, ref ControlOffMode offMode)
        {
            // The mask 20478 has bits 1 to 11 and 14 set. Both branches give the 0.1 to 50 range;
            // a set bit means no off position, and otherwise MAX_OFF is allowed. Example: value 0
            // tests 1, and 20478 & 1 = 0, so MAX_OFF applies.
            uint mask = 20478u;

            if ((mask & (1u << (int)mode)) != 0)
            {
                min = 0.1f;
                max = 50;
                offMode = ControlOffMode.NONE;
                return;
            }

            min = 0.1f;
            max = 50;
            offMode = ControlOffMode.MAX_OFF;
        }
    }

    protected class Gen_CpExpMinVol_low : CpExpMinVol_low
    {
        public override float getDefaultValue(VentModeID mode, float IBW)
        {
            // Same product as the high limit with factor 0.0006, which is 0.4 times the high
            // default. IBW 70: 0.0006 × 12 × 560 = 4.032, which falls in the 0.5-step, one-decimal
            // band.
            return
                0.0006f
                * m_siblings[21].getDefaultValue(mode, IBW)
                * m_siblings[27].getDefaultValue(mode, IBW);
        }

        public override int getDecimalsAfterComma(float x)
        {
            return (x < 10 ? 1 : 0);
        }

        public override float getResolution(float x)
        {
            return (
                    x < 1 ? 0.1f :
                    x < 10 ? 0.5f : 1);
        }

        public override void initRange(VentModeID mode, ref float min, ref float max, ref ControlOffMode offMode)
        {
            // Same mask 20478 as the high limit. The fallback here allows MIN_OFF instead of
            // MAX_OFF.
            uint mask = 20478u;

            if ((mask & (1u << (int)mode)) != 0)
            {
                min = 0.1f;
                max = 50;
                offMode = ControlOffMode.NONE;
                return;
            }

            min = 0.1f;
            max = 50;
            offMode = ControlOffMode.MIN_OFF;
        }
    }

    protected class Gen_CpfTotal_high : CpfTotal_high
    {
        public override float getDefaultValue(VentModeID mode, float IBW)
        {
            // Defaults to 40 within 0 to 99.
            return 40;
        }

        public override void initRange(VentModeID mode, ref float min, ref float max, ref ControlOffMode offMode)
        {
            min = 0;
            max = 99;
            offMode = ControlOffMode.NONE;
        }
    }

    protected class Gen_CpfTotal_low : CpfTotal_low
    {
        /// <summary>
        /// The default of 0 equals the minimum of the 0 to 99 range.
        /// </summary>
        public override float getDefaultValue(VentModeID mode, float IBW)
        {
            return 0;
        }

        public override void initRange(VentModeID mode, ref float min, ref float max, ref ControlOffMode offMode)
        {
            min = 0;
            max = 99;
            offMode = ControlOffMode.NONE;
        }
    }

    protected class Gen_CpVt_high : CpVt_high
    {
        public override float getDefaultValue(VentModeID mode, float IBW)
        {
            // Computes 1.5 × VT default: IBW 70 gives 1.5 × 560 = 840.
            return 1.5f * m_siblings[27].getDefaultValue(mode, IBW);
        }

        public override float getResolution(float x)
        {
            // Step 5 below 100, 10 below 500, and 50 from 500 on. The switch to 50 comes at 500
            // here, against 1000 for VT, so 840 moves in fifties.
            return (
                    x < 100 ? 5 :
                    x < 500 ? 10 : 50);
        }

        public override void initRange(VentModeID mode, ref float min, ref float max, ref ControlOffMode offMode)
        {
            min = 10;
            max = 3000;
            // MAX_OFF is allowed in every mode; no mask is checked.
            offMode = ControlOffMode.MAX_OFF;
        }
    }

    protected class Gen_CpVt_low : CpVt_low
    {
        public override float getDefaultValue(VentModeID mode, float IBW)
        {
            // Computes 0.5 × VT default: IBW 70 gives 280, which moves in steps of 10.
            return 0.5f * m_siblings[27].getDefaultValue(mode, IBW);
        }

        public override float getResolution(float x)
        {
            return (
                    x < 100 ? 5 :
                    x < 500 ? 10 : 50);
        }

        public override void initRange(VentModeID mode, ref float min, ref float max, ref ControlOffMode offMode)
        {
            min = 10;
            max = 3000;
            // MIN_OFF is allowed in every mode.
            offMode = ControlOffMode.MIN_OFF;
        }
    }

    protected class Gen_CpPetCO2_high : CpPetCO2_high
    {
        /// <summary>
        /// Defaults to 60 within 1 to 100, with no off position.
        /// </summary>
        public override float getDefaultValue(VentModeID mode, float IBW)
        {
            return 60;
        }

        public override void initRange(VentModeID mode, ref float min, ref float max, ref ControlOffMode offMode)
        {
            min = 1;
            max = 100;
            offMode = ControlOffMode.NONE;
        }
    }

    protected class Gen_CpPetCO2_low : CpPetCO2_low
    {
        /// <summary>
        /// Defaults to 30 within 1 to 100; MIN_OFF is allowed in every mode.
        /// </summary>
        public override float getDefaultValue(VentModeID mode, float IBW)
        {
            return 30;
        }

        public override void initRange(VentModeID mode, ref float min, ref float max, ref ControlOffMode offMode)
        {
            min = 1;
            max = 100;
            offMode = ControlOffMode.MIN_OFF;
        }
    }

    protected class Gen_CpPressure_high : CpPressure_high
    {
        public override float getDefaultValue(VentModeID mode, float IBW)
        {
            // Math.Max(15, 40) is constant, so the default is 40 for every mode and IBW.
            return Math.Max(15, 40);
        }

        public override void initRange(VentModeID mode, ref float min, ref float max, ref ControlOffMode offMode)
        {
            min = 15;
            max = 70;
            offMode = ControlOffMode.NONE;
        }
    }

    protected class Gen_CpPressure_low : CpPressure_low
    {
        public override float getDefaultValue(VentModeID mode, float IBW)
        {
            // Takes PEEP's default of 5 from slot 13, inside this control's 4 to 60 range.
            return m_siblings[13].getDefaultValue(mode, IBW);
        }

        public override void initRange(VentModeID mode, ref float min, ref float max, ref ControlOffMode offMode)
        {
            min = 4;
            max = 60;
            offMode = ControlOffMode.NONE;
        }
    }

    protected class Gen_CpApnea_time : CpApnea_time
    {
        /// <summary>
        /// Defaults to 20 within 15 to 60.
        /// </summary>
        public override float getDefaultValue(VentModeID mode, float IBW)
        {
            return 20;
        }

        public override void initRange(VentModeID mode, ref float min, ref float max, ref ControlOffMode offMode)
        {
            // The mask 16382 has bits 1 to 13 set. Both branches give 15 to 60; a set bit means no
            // off position, and otherwise MAX_OFF is allowed. Example: value 0 tests 1, and 16382
            // & 1 = 0, so MAX_OFF applies.
            uint mask = 16382u;

            if ((mask & (1u << (int)mode)) != 0)
            {
                min = 15;
                max = 60;
                offMode = ControlOffMode.NONE;
                return;
            }

            min = 15;
            max = 60;
            offMode = ControlOffMode.MAX_OFF;
        }
    }

    protected class Gen_CpSpO2_high : CpSpO2_high
    {
        public override float getDefaultValue(VentModeID mode, float IBW)
        {
            // Returns the inherited NEGATIVE_INVALID constant instead of a number inside the 71 to
            // 100 range below, for every mode and IBW.
            return NEGATIVE_INVALID;
        }

        public override void initRange(VentModeID mode, ref float min, ref float max, ref ControlOffMode offMode)
        {
            // MAX_OFF is allowed in every mode.
            min = 71;
            max = 100;
            offMode = ControlOffMode.MAX_OFF;
        }
    }

    protected class Gen_CpSpO2_low : CpSpO2_low
    {
        public override float getDefaultValue(VentModeID mode, float IBW)
        {
            // Defaults to 90 within 70 to 99, with no off position.
            return 90;
        }

        public override void initRange(VentModeID mode, ref float min, ref float max, ref ControlOffMode offMode)
        {
            min = 70;
            max = 99;
            offMode = ControlOffMode.NONE;
        }
    }

    protected class Gen_CpPulse_high : CpPulse_high
    {
        public override float getDefaultValue(VentModeID mode, float IBW)
        {
            // Defaults to 140 within 35 to 235.
            return 140;
        }

        public override void initRange(VentModeID mode, ref float min, ref float max, ref ControlOffMode offMode)
        {
            min = 35;
            max = 235;
            offMode = ControlOffMode.NONE;
        }
    }

    protected class Gen_CpPulse_low : CpPulse_low
    {
        public override float getDefaultValue(VentModeID mode, float IBW)
        {
            // Defaults to 50 within 30 to 230; this range and the high limit's overlap over 35 to
            // 230.
            return 50;
        }

        public override void initRange(VentModeID mode, ref float min, ref float max, ref ControlOffMode offMode)
        {
            min = 30;
            max = 230;
            offMode = ControlOffMode.NONE;
        }
    }
}
