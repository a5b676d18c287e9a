using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using Valve.Newtonsoft.Json;

/// <summary>
/// The simulated patient. Its mechanics and drive follow named settings ("r_mech", "frc_mod",
/// "pt_motiv", "otis_mod", "xm", "height", "gender"). The scenarios in
/// StreamingAssets/scenarios give the initial settings (the default scenario's, overlaid by the
/// selected one's); the live settings are the initial ones with the chapters up to the current
/// one applied in order. The patient screens change both through the calls below.
/// </summary>
public class DummyPatientModel : VentBackend.IPatientModel
{
    /// <summary>
    /// mbar/(l/s), the "r_mech" setting.
    /// </summary>
    public float Resistance { get { return GetCustomModeSettingFloat("r_mech"); } }

    /// <summary>
    /// The compliance predicted for the height, by the formulas DynamicLung uses (174 cm gives
    /// about 66 ml/mbar), scaled by "frc_mod".
    /// </summary>
    public float Compliance
    {
        get
        {
            float height = GetCustomModeSettingFloat("height");
            float predicted = height <= 135 ? 0.000395f * Mathf.Pow(height, 2.38f) : -0.0028f * height * height + 1.3493f * height - 84.268f;
            return predicted * GetCustomModeSettingFloat("frc_mod");
        }
    }

    /// <summary>
    /// A passive patient (effort at or below 0.002, as PatientActivitySwitch counts it) has rate 0.
    /// An active one breathes at Otis' rate of least work for the alveolar ventilation that its
    /// CO2 production needs at a PaCO2 of 40 mmHg, scaled by 1 + "otis_mod". A normal adult
    /// (174 cm, R 9, C 66) gives about 12 /min.
    /// </summary>
    public float PatientRate
    {
        get
        {
            if (PatientEffort <= 0.002f)
                return 0;
            float alveolarVentilation = 0.863f * CO2Production / 40f;
            float rate = ASVLogic.calculateOtisRate(alveolarVentilation, ASVLogic.C_VDS_PER_KG * getIBW() / 1000, Resistance * Compliance / 60000f);
            return rate * (1 + GetCustomModeSettingFloat("otis_mod"));
        }
    }

    /// <summary>
    /// Peak inspiratory muscle pressure in mbar, the "pt_motiv" setting.
    /// </summary>
    public float PatientEffort { get { return GetCustomModeSettingFloat("pt_motiv"); } }

    /// <summary>
    /// 1 + "xm"; the metabolic rate screen keeps "xm" within -0.3 and 0.3.
    /// </summary>
    public float MetabolicRate { get { return 1 + GetCustomModeSettingFloat("xm"); } }

    /// <summary>
    /// ml/min: 200 for 70 kg IBW, scaled by IBW^0.75 and the metabolic rate.
    /// </summary>
    public float CO2Production { get { return 200f * Mathf.Pow(getIBW() / 70f, 0.75f) * MetabolicRate; } }

    /// <summary>
    /// The oxygen the ventilator gives (the Oxygen setting, %), as handed over at the last breath.
    /// </summary>
    public float FiO2 { get; private set; }

    private List<Scenario> _scenarios = new List<Scenario>();
    private Dictionary<string, float> _initial;
    private Dictionary<string, float> _live;
    private int _scenario;
    private int _chapter;
    private float _scenarioStart;
    private VentBackend.IPatientModelAutoset _autoset;

    /// <summary>
    /// Loads every .sce file in StreamingAssets/scenarios, in name order (the first is the
    /// default scenario), and selects the default scenario.
    /// </summary>
    public DummyPatientModel()
    {
        string[] files = Directory.GetFiles(Path.Combine(Application.streamingAssetsPath, "scenarios"), "*.sce");
        Array.Sort(files, StringComparer.Ordinal);
        foreach (string file in files)
            _scenarios.Add(JsonConvert.DeserializeObject<Scenario>(File.ReadAllText(file)));
        selectScenario(Scenario.Scenario_default);
    }

    public int beginInspiration(VentBackend.TriggerType trigger, bool mandatoryVolume, float mechanicalRate, float peep, float target, float fio2, float mechanicalIE)
    {
        FiO2 = fio2;
        return pollSpontaneousRate();
    }

    /// <summary>
    /// The spontaneous period in ms, 0 while the patient does not breathe.
    /// </summary>
    public int pollSpontaneousRate()
    {
        float rate = PatientRate;
        return rate > 0 ? Mathf.RoundToInt(60000f / rate) : 0;
    }

    /// <summary>
    /// Keeps the ventilator's settings so that a scenario change can push its patient data too.
    /// </summary>
    public void initAutoset(VentBackend.IPatientModelAutoset autoset)
    {
        _autoset = autoset;
        pushStartupParameters();
    }

    public void setHeight_cm(float cm, bool standby)
    {
        CustomModeSettingsFloat("height", cm);
        if (standby)
            modifyInitialParameter("height", cm);
    }

    public void setGender(int gender, bool standby)
    {
        CustomModeSettingsFloat("gender", gender);
        if (standby)
            modifyInitialParameter("gender", gender);
    }

    public float getIBW()
    {
        return calculateIBW((int)GetCustomModeSettingFloat("gender"), GetCustomModeSettingFloat("height"));
    }

    /// <summary>
    /// Devine's formula (gender 0 male, 1 female) for adults; below about 125 cm (male) or 135 cm
    /// (female) Traub-Kichen's child formula gives more and is used. Example: a man of 180 cm
    /// gives 75.1 kg.
    /// </summary>
    public float calculateIBW(int gender, float height_cm)
    {
        float devine = (gender == 1 ? 45.5f : 50f) + 0.91f * (height_cm - 152.4f);
        return height_cm < (gender == 1 ? 135f : 125f) ? Mathf.Max(devine, 2.396f * Mathf.Exp(0.01863f * height_cm)) : devine;
    }

    /// <summary>
    /// Unknown keys read as 0.
    /// </summary>
    public float GetCustomModeSettingFloat(string key)
    {
        float value;
        _live.TryGetValue(key, out value);
        return value;
    }

    public float CustomModeSettingsFloat(string key, float value)
    {
        _live[key] = value;
        return value;
    }

    /// <summary>
    /// Changes the value the patient starts from: a chapter change rebuilds the live settings
    /// from it. A scenario change starts again from the scenario's values.
    /// </summary>
    public void modifyInitialParameter(string key, float value)
    {
        _initial[key] = value;
    }

    public List<string> printScenarioNames()
    {
        List<string> names = new List<string>();
        for (int i = 0; i < _scenarios.Count; i++)
            names.Add(i + ": " + _scenarios[i].name);
        return names;
    }

    public int getNumberOfScenarios()
    {
        return _scenarios.Count;
    }

    public int getCurrentScenario()
    {
        return _scenario;
    }

    /// <summary>
    /// Starts the scenario at its first chapter (-1 if it has none), restarts the scenario time
    /// and pushes its patient data to the ventilator's settings.
    /// </summary>
    public void selectScenario(int index)
    {
        _scenario = index;
        _initial = new Dictionary<string, float>(_scenarios[Scenario.Scenario_default].settings);
        foreach (KeyValuePair<string, float> setting in _scenarios[index].settings)
            _initial[setting.Key] = setting.Value;
        _scenarioStart = Time.time;
        selectChapter(_scenarios[index].chapters.Length > 0 ? 0 : -1);
        pushStartupParameters();
    }

    public int getChapterCount()
    {
        return _scenarios[_scenario].chapters.Length;
    }

    public int getCurrentChapter()
    {
        return _chapter;
    }

    public void selectChapter(int chapter)
    {
        _chapter = chapter;
        _live = new Dictionary<string, float>(_initial);
        for (int i = 0; i <= chapter; i++)
            foreach (KeyValuePair<string, float> setting in _scenarios[_scenario].chapters[i].settings)
                _live[setting.Key] = setting.Value;
    }

    /// <summary>
    /// Seconds of model time since the scenario was selected.
    /// </summary>
    public float getScenarioTime()
    {
        return Time.time - _scenarioStart;
    }

    private void pushStartupParameters()
    {
        if (_autoset == null)
            return;
        _autoset.beginUpdate();
        _autoset.setStartupParameters((int)GetCustomModeSettingFloat("gender"), GetCustomModeSettingFloat("height"), getIBW());
        _autoset.endUpdate();
    }
}
