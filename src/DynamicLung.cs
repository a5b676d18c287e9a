/*
 * Drives a lung and heart illustration from ventilator model values. Startup subscribes Refresh to
 * RCModelInterval and DiaphragmOnSpontBreath to SpontBreath, and Shutdown removes both. On each
 * interval, Refresh first predicts compliance and inspiratory resistance from the patient's
 * height. It then compares measured values against these predictions to choose the bronchial,
 * heart, lung grid and lung cutout sprites, and it shows or hides the pulse and diaphragm images.
 * The green frame stays on only when the bronchial and elastance checks that run all land in their
 * normal bands.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Linq;
using VentBackend;

/// <summary>
/// One row of lung sprites for a single condition. Refresh indexes it with LungSize, which is
/// clamped to 0-9, so each row needs ten sprites.
/// </summary>
[System.Serializable]
public class LungSpriteContainer
{
    public Sprite[] lungs;
}

//basic structure for each of the graphic panel files
public class DynamicLung : MonoBehaviour, IGraphicPanel
{
    /// <summary>
    /// Cached model host; Refresh does nothing while this is null.
    /// </summary>
    private VentilatorLogic _sceneVent;

    //if we are going to C6 format, we want to be able to turn off the grid and the green frame when appropriate
    public bool bIsC6 = false;


    public Image Bronchial_Tubes;
    public Image Lung_Cutouts;
    public Image Lung_grid_image;
    public Image Heart_Main;

    public Image Pulse;
    public Image Diaphragm;

    /// <summary>
    /// The sprite arrays are only used at their expected lengths: 4 bronchial, 5 grid and 6 heart
    /// sprites. With any other length, that part of Refresh is skipped.
    /// </summary>
    public Sprite[] BronchialSprites;
    public Sprite[] LungGrids;
    public Sprite[] HeartSprites;

    /// <summary>
    /// Indexed by LungCondition, which ranges 0-4, so five entries are needed.
    /// </summary>
    public LungSpriteContainer[] LungConditions;

    [SerializeField] GameObject go_greenFrame;
    //predicted compliance value based on metawin table
    float IBWdivisor;
    /// <summary>
    /// Predicted static compliance, derived from height in Refresh and divided into the measured
    /// Cstat to get the elastance ratio.
    /// </summary>
    float CRSpredicted;
    float CRSpredictedDevisor;
    //index' of what our panel is currently displaying
    int LungSize; //0-9
    /// <summary>
    /// Both indices are rewritten on every Refresh, and together they select the lung cutout
    /// sprite.
    /// </summary>
    int LungCondition; //0-4


    // Use this for initialization
    void Start()
    {
        Startup();
    }

    /// <summary>
    /// Previous unsmoothed lung index. Refresh averages the new index with it so the lung size
    /// changes in half steps.
    /// </summary>
    float oldLungSize;
    float currentPulse;
    /// <summary>
    /// Seconds since the last pulse reset; it runs from -0.2 up to one beat period.
    /// </summary>
    float pulseWaitTime;
    public void Startup()
    {
        EventSystemExtension.RCModelInterval.AddListener(Refresh);
        EventSystemExtension.SpontBreath.AddListener(DiaphragmOnSpontBreath);

        _sceneVent = VentilatorLogic.Instance;

        ControlledParameter newParam = VentilatorLogic.Instance.parameterLogic.GetParam(ModeControlID.IBW);
        // IBWdivisor is the reciprocal of ideal body weight, so tidal volume can be scaled per
        // kilogram. An IBW of zero would make it infinite.
        IBWdivisor = 1/newParam.GetCurrentValueFloat();

        //Referencing Global stuff from GSM
        if (_sceneVent == null)
        {
            // Fallback lookup used when the singleton is not yet set.
            _sceneVent = GameObject.FindObjectOfType<VentilatorLogic>();
        }

        if (_sceneVent != null)
        {
            if (_sceneVent.myPM != null)
            {
            }
        }
        else
        {
            Debug.LogError("No VentilatorLogic found in scene by " + name);
        }
    }

    /// <summary>
    /// Shows the diaphragm and records the moment it appeared; Refresh hides it once more than 0.3
    /// s have passed.
    /// </summary>
    public void DiaphragmOnSpontBreath()
    {
        if(Diaphragm != null)
        {
            Diaphragm.enabled = true;
            spontDiaphgragmStartTime = Time.time;
        }
    }

    /// <summary>
    /// Band limits for the measured-to-predicted resistance ratio: 4/3 ≈ 1.333 and 20/9 ≈ 2.222.
    /// </summary>
    const float f_normalRangeMin = 1 + (1.0f / 3.0f);
    const float f_normalRangeMax = 2 + (2.0f / 9.0f);

    /// <summary>
    /// Swaps the grid only when exactly five grids are assigned, which matches the five lung
    /// conditions.
    /// </summary>
    void SetLungGrids(){
        if ((LungGrids.Length == 5) && (Lung_grid_image != null)) {
            Lung_grid_image.sprite = LungGrids [LungCondition];
        }
    }

    float spontDiaphgragmStartTime;
    float spontDiaphragmTimer;
    public void Refresh()
    {
        //refresh IBW in here since it might be changed during run if needed
        ControlledParameter newParam = VentilatorLogic.Instance.parameterLogic.GetParam(ModeControlID.IBW);


        // Re-read on every tick so that IBW changes during a run affect lung size.
        IBWdivisor = 1 / newParam.GetCurrentValueFloat();

        // Starts true; any abnormal bronchial or elastance band clears it for this tick.
        bool greenFrame=true;
        float CurrentScenarioHeight = VentilatorLogic.Instance.patientModel.GetCustomModeSettingFloat("height");
        // Height 100 gives 0.000395*100^2.38 ≈ 22.7. Height 170 uses the quadratic and gives
        // -0.0028*28900 + 1.3493*170 - 84.268 ≈ 64.2.
        if (CurrentScenarioHeight <= 135)
        {
            CRSpredicted = 0.000395f * Mathf.Pow(CurrentScenarioHeight, 2.38f);
        } else
        {
            CRSpredicted = -0.0028f * Mathf.Pow(CurrentScenarioHeight, 2f) + 1.3493f * CurrentScenarioHeight - 84.268f;
        }

        CRSpredictedDevisor = 1.0f / CRSpredicted;

        if (Lung_Cutouts != null && _sceneVent != null)
        {
            // All visuals freeze when no lung sprites are assigned or when time runs at 5.5x or
            // faster.
            if (LungConditions.Length > 0 && Time.timeScale < 5.5f)
            {
                //spontaneous breathing assist animation
                if (Diaphragm != null)
                {
                    //if we have a diaphragm and it's showing we want to time how long it has been active
                    if (Diaphragm.enabled)
                    {
                        // The timer only advances while the diaphragm is visible, measuring from
                        // the SpontBreath time.
                        spontDiaphragmTimer = (Time.time - spontDiaphgragmStartTime);
                    }
                    //once it has been active for 300 ms, we're done with it
                    if (spontDiaphragmTimer > 0.3f)
                    {
                        Diaphragm.enabled = false;
                        spontDiaphragmTimer = 0;
                    }
                }




                //bronchial tubes
                if (Bronchial_Tubes != null)
                {
                    if (BronchialSprites.Length == 4)
                    {

                        float measuredRInsp = _sceneVent.rcModel.getMonitoringValue(mdl_outNum_full_set.MDL_O_R_INSP);


                        float R_InspPredicted = -1;
                        if (CurrentScenarioHeight <= 210)
                        {
                            // Height 170 gives (1.993 - 1.564)*10.2 + 5 ≈ 9.38. Above 210, a fixed
                            // 5.5 is used.
                            R_InspPredicted = (1.993f - 0.0092f * CurrentScenarioHeight) * 10.2f + 5;
                        } else
                        {
                            R_InspPredicted = 5.5f;
                        }

                        // A ratio near -1 picks sprite 3. Above 2.222 picks sprite 0, between
                        // 1.333 and 2.222 picks sprite 1, and at or below 1.333 picks sprite 2,
                        // which is the only band that keeps the frame green. A NaN ratio fails
                        // every comparison and falls through to the final else.
                        float newScaleValue = measuredRInsp / R_InspPredicted;
                        if (Mathf.Approximately(newScaleValue, -1f))
                        {
                            Bronchial_Tubes.sprite = BronchialSprites[3];
                            greenFrame = false;
                        }
                        else if (newScaleValue > f_normalRangeMax)
                        {
                            Bronchial_Tubes.sprite = BronchialSprites[0];
                            greenFrame = false;
                        }
                        else if (newScaleValue <= f_normalRangeMax && newScaleValue > f_normalRangeMin)
                        {
                            Bronchial_Tubes.sprite = BronchialSprites[1];
                            greenFrame = false;
                        }
                        else if (newScaleValue <= f_normalRangeMin)
                        {
                            Bronchial_Tubes.sprite = BronchialSprites[2];
                        }
                        else
                        {
                            Debug.Log("Invalid value!");
                            greenFrame = false;
                        }
                    }
                }

                //heart
                if (Heart_Main != null)
                {
                    if (HeartSprites.Length == 6)
                    {
                        float SPO2_val = _sceneVent.rcModel.getMonitoringValue(mdl_outNum_full_set.MDL_O_SPO2);
                        // An SpO2 reading of about -1 selects sprite 0, and the volume and outflow
                        // checks are then skipped.
                        if (Mathf.Approximately(SPO2_val, -1f))
                        {
                            Heart_Main.sprite = HeartSprites[0];
                        }
                        else {
                            float heartOutflow = _sceneVent.rcModel.getMonitoringValue(mdl_outNum_full_set.MDL_O_HLI_OUT);
                            float volume = _sceneVent.rcModel.getVolume();
                            float measuredVti = _sceneVent.rcModel.getMeasured_Vti();

                            // With volume about zero, sprite 1 is shown whatever the heart
                            // outflow.
                            if (Mathf.Approximately(0.0f, volume))
                            {
                                if (heartOutflow < 0.1)
                                {
                                    Heart_Main.sprite = HeartSprites[1];
                                }
                                else if (heartOutflow <= 0.2)
                                {
                                    Heart_Main.sprite = HeartSprites[1];
                                }
                                else
                                {
                                    Heart_Main.sprite = HeartSprites[1];
                                }
                            }
                            else
                            {
                                // When measured Vti matches the volume, outflow below 0.1 picks
                                // sprite 2, up to 0.2 picks sprite 4, and above that picks sprite
                                // 5. A mismatch picks sprite 3.
                                if (Mathf.Approximately(measuredVti, volume))
                                {
                                    if (heartOutflow < 0.1)
                                    {
                                        Heart_Main.sprite = HeartSprites[2];

                                    }
                                    else if (heartOutflow <= 0.2)
                                    {
                                        Heart_Main.sprite = HeartSprites[4];
                                    }
                                    else
                                    {
                                        Heart_Main.sprite = HeartSprites[5];
                                    }
                                }
                                else
                                {
                                    Heart_Main.sprite = HeartSprites[3];
                                }
                            }
                        }
                    }
                }


                //pulse indicator
                if (Pulse != null)
                {
                    pulseWaitTime += Time.deltaTime;
                    currentPulse = _sceneVent.rcModel.getMonitoringValue(mdl_outNum_full_set.MDL_O_PULSE_OUT);

                    // The threshold is one beat period minus 0.2 s. At 60 bpm, the timer resets
                    // after 0.8 s to -0.2, so the pulse is hidden for 0.2 s of each 1 s beat. A
                    // pulse of 0 keeps it hidden.
                    if (currentPulse > 0 && pulseWaitTime > (60.0f / currentPulse - 0.2f))
                    {
                        pulseWaitTime = -0.2f;
                    }

                    if (currentPulse == 0 || pulseWaitTime < 0)
                    {
                        Pulse.enabled = false;
                    }
                    else
                    {
                        Pulse.enabled = true;
                    }
                }

                //elastance
                float CStat = VentilatorLogic.Instance.monitorLogic.GetMonitoredParam("Cstat").GetValue();
                // With Cstat 50 and a predicted 64.2, the ratio is about 0.78, which gives
                // condition 2. Only the band 0.79-1.18 counts as normal. Ratios of 0.39 or below,
                // negatives and NaN all fall into condition 4.
                float ElastRatio = CStat / CRSpredicted;
                if (1.18 < ElastRatio)
                {
                    LungCondition = 0;
                    SetLungGrids();
                    greenFrame = false;
                }
                else if ( 0.79 < ElastRatio && ElastRatio <= 1.18)
                {
                    LungCondition = 1;
                    SetLungGrids();
                }
                else if ( 0.55 < ElastRatio && ElastRatio <= 0.79)
                {
                    LungCondition = 2;
                    SetLungGrids();
                    greenFrame = false;
                }
                else if ( 0.39 < ElastRatio && ElastRatio <= 0.55)
                {
                    LungCondition = 3;
                    SetLungGrids();
                    greenFrame = false;
                }
                else
                { 
                    LungCondition = 4;
                    SetLungGrids();
                    greenFrame = false;
                }



                //lungs
                float IBWDerivedView = _sceneVent.rcModel.getVolume() * IBWdivisor;
                // Volume per kg of IBW. At 10 or below, the index is round(0.7*x) - 1, averaged
                // with the previous raw index and then truncated: x = 8 gives 6 - 1 = 5, and with
                // a previous value of 3 the result is 4. Above 10, round(4 + 0.3*x) - 1 is used
                // without smoothing, so x = 20 gives 9. Both paths clamp to 0-9.
                if (IBWDerivedView <= 10)
                {
                    float lungsCalc = 0.7f * IBWDerivedView;
                    lungsCalc = Mathf.Round(lungsCalc);
                    lungsCalc--;
                    float newLerpedSize = Mathf.Lerp(oldLungSize, lungsCalc, 0.5f);
                    oldLungSize = lungsCalc;

                    LungSize = Mathf.Clamp((int)(newLerpedSize), 0, 9);
                }
                else 
                {
                    float lungsCalc = 4 + 0.3f * IBWDerivedView;
                    lungsCalc = Mathf.Round(lungsCalc);
                    lungsCalc--;
                    LungSize = Mathf.Clamp((int)(lungsCalc), 0, 9);
                }


                // Both indices are clamped or limited to 0-4 and 0-9 above, so this lookup only
                // needs the arrays to be fully populated.
                Lung_Cutouts.sprite = LungConditions[LungCondition].lungs[LungSize];

                // Unity's null check on the object; the frame is optional.
                if (go_greenFrame)
                {
                    go_greenFrame.SetActive(greenFrame);
                }
            }
        }


    }

    /// <summary>
    /// Removes the subscriptions made in Startup so that a destroyed panel no longer receives
    /// Refresh or SpontBreath calls.
    /// </summary>
    public void Shutdown()
    {
        EventSystemExtension.Standby.RemoveListener(Shutdown);
        EventSystemExtension.RCModelInterval.RemoveListener(Refresh);
        EventSystemExtension.SpontBreath.RemoveListener(DiaphragmOnSpontBreath);
    }
}
