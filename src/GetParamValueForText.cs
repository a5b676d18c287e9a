using ValnoLor;
using UnityEngine;
using UnityEngine.UI;

[RequireComponent(typeof(Text))]
//Attach this script as a component to a GameObject that has a text component, so you can show the value of the desired parameter
public class GetParamValueForText : MonoBehaviour 
{
    //Which parameter value you would like to display
    public string OutPutVal;
    //The text component that is going to be outputting the parameter value but is not neccesarily on the same game object
    private Text textForOutPut;
    private Parameter m_Parameter;
    private bool OnlyUnityID;
    //This is used only during testing and prints out values so they can be checked
    [SerializeField]
    private bool test;

    //If you have no assigned your text component in the interface we will do this for you.
    //Also checks to make sure if you are supposed to be outputting the correct parameter value based on user preference (cm vs inches)
    //and outputs the value as a string (rounded to zero decimal places in practice, but can be easily adapted if needed)
    private void Start()
    {
        if (textForOutPut == null)
        {
            textForOutPut = gameObject.GetComponent<Text>();
        }

        // The PlayerPrefs unit preference overrides the inspector choice, so one component can
        // show either unit. Any other OutPutVal is left unchanged.
        if(OutPutVal == "Height_cm" && PlayerPrefs.GetString("cmCode") == "inches")
        {
            OutPutVal = "Height_inch";
        }
        else if (OutPutVal == "Height_inch" && PlayerPrefs.GetString("cmCode") == "cm")
        {
            OutPutVal = "Height_cm";
        }

        // Height subscribes to ParamRefresh so the value updates when the unit preference changes.
        // OnDestroy removes that listener using the same OutPutVal test.
        if (OutPutVal == "Height_cm")
        {
             textForOutPut.text = VentilatorLogic.Instance.myPM.getPatientHeightCM().ToString("0");
              EventSystemExtension.ParamRefresh.AddListener(ParamChange);
        }
        else if(OutPutVal == "Height_inch")
        {
            textForOutPut.text = VentilatorLogic.Instance.myPM.getPatientHeightInch().ToString();
            EventSystemExtension.ParamRefresh.AddListener(ParamChange);
        }

        if(OutPutVal != "Height_cm" && OutPutVal != "Height_inch")
        {
            // IDs the monitor knows are driven by the parameter's own change events. Any other ID
            // falls back to ParamRefresh and is looked up through the mode manager.
            if (VentilatorLogic.Instance.monitorLogic.MonitorHashContainsID(OutPutVal))
            {
                if (m_Parameter != null)
                {
                    m_Parameter.removeEventHandler(onParameterChanged);
                }

                m_Parameter = VentilatorLogic.Instance.monitorLogic.GetMonitoredParam(OutPutVal);
                if (m_Parameter != null)
                {
                    m_Parameter.registerEventHandler(onParameterChanged);
                    // Called once by hand so the text is filled before the first real change event
                    // arrives.
                    onParameterChanged(m_Parameter, ParameterEvents._ANY);
                }
                else
                {

                    Debug.LogError("GetParamValueForText.cs : Missing parameter id " + OutPutVal, this.gameObject);
                }
            }
            else
            {
                EventSystemExtension.ParamRefresh.AddListener(OnUnityIDParamChange);
                OnlyUnityID = true;
            }

        }
    }

    private void OnEnable()
    {
        if (textForOutPut == null)
        {
            textForOutPut = gameObject.GetComponent<Text>();
        }

        // The unit check runs again on enable because the preference may have changed while the
        // object was inactive.
        if (OutPutVal == "Height_cm" && PlayerPrefs.GetString("cmCode") == "inches")
        {
            OutPutVal = "Height_inch";
        }
        else if (OutPutVal == "Height_inch" && PlayerPrefs.GetString("cmCode") == "cm")
        {
            OutPutVal = "Height_cm";
        }

        if (OutPutVal == "Height_cm")
        {
            textForOutPut.text = VentilatorLogic.Instance.myPM.getPatientHeightCM().ToString("0");
        }
        else if (OutPutVal == "Height_inch")
        {
            // Unlike ParamChange, this path and the one in Start show inches without the "0"
            // format.
            textForOutPut.text = VentilatorLogic.Instance.myPM.getPatientHeightInch().ToString();
        }
    }

    //Clears references before leaving the scene
    private void OnDestroy()
    {
        if(m_Parameter != null)
        {
            m_Parameter.removeEventHandler(onParameterChanged);
            m_Parameter = null;
        }

        if(OutPutVal == "Height_cm" || OutPutVal == "Height_inch")
        {
            EventSystemExtension.ParamRefresh.RemoveListener(ParamChange);
        }

        if (OnlyUnityID)
        {
            EventSystemExtension.ParamRefresh.RemoveListener(OnUnityIDParamChange);
        }
    }

    //This is called when the user changes preferences for cm vs inches
    //Ensures the displayed value is converted and uptodate based on the current user preference.
    private void ParamChange()
    {
        if (OutPutVal == "Height_cm")
        {
            textForOutPut.text = VentilatorLogic.Instance.myPM.getPatientHeightCM().ToString("0");
        }
        else if (OutPutVal == "Height_inch")
        {
            textForOutPut.text = VentilatorLogic.Instance.myPM.getPatientHeightInch().ToString("0");
        }
    }

    private void Update()
    {
        if (test)
        {
            if(m_Parameter.ID.Equals(1))
            {
                Debug.Log("**SpO2**");
            }

            string s = m_Parameter.GetCurrentValueString();
            // These strings are treated as no-value markers and shown as "---".
            if (s == "-2147483648" || s == "-1000000.00" || s == "-1000000.0" || s == "-1000000")
            {
                s = "---";
            }

            textForOutPut.text = s;
            Debug.LogWarning(m_Parameter.ID + " " + s);
        }
    }

    //When notified by the Parameter that it has changed we get the parameter value as a string 
    //and if we do not have a invalid value (-1000000.00 or NID etc) we output it to the gameobject's text component
    private void onParameterChanged(Parameter sender, ParameterEvents events)
    {
        if (events.contains(ParameterEvents.VALUE))
        {
            // Fspont_2_Ftotal is shown as a percentage and capped at 100. For example 0.456
            // becomes "45.6", and 0.9999 becomes 99.99, which is shown as "100.0".
            if (m_Parameter.UnityID != "Fspont_2_Ftotal")
            {
                string s = m_Parameter.GetCurrentValueString();
                if (s == "-2147483648" || s == "-1000000.00" || s == "-1000000.0" || s == "-1000000")
                {
                    s = "---";
                }

                textForOutPut.text = s;
            }
            else
            {

                string vap = m_Parameter.GetCurrentValueString();
                if (vap == "-2147483648" || vap == "-1000000.00" || vap == "-1000000.0" || vap == "-1000000")
                {
                    vap = "---";
                }
                else
                {
                    float value = m_Parameter.GetCurrentValueFloat();
                    value = value * 100;
                    // Approximately catches float error just under 100, so a true ratio of 1
                    // displays as "100".
                    if (Mathf.Approximately(100, value) || value >= 100)
                    {
                        vap = "100";
                    }
                    else
                    {
                        vap = value.ToString("0.0");
                    }
                }
                textForOutPut.text = vap;
            }
            
        }
    }

    private void OnUnityIDParamChange()
    {
        ChangeValueText();
    }

    private void ChangeValueText()
    {
        bool monitor = false;
        // Passing false for the monitor flag looks up a setting value rather than a monitored one.
        // Nothing is written when the parameter is inactive, so the previous text stays.
        if (VentilatorLogic.Instance.SingletonsModeManager.IsParamActive(this.OutPutVal, monitor) == true)
        {
            string newValue = VentilatorLogic.Instance.SingletonsModeManager.ReturnNewValue(this.OutPutVal, monitor);

            if(OutPutVal.Equals("Pinsp"))
            {
                Debug.Log("VALUE: " + newValue);
            }

            // "NID" and "-1000000.00" mean no value and are displayed as "---".
            if (newValue != "NID" && newValue != "-1000000.00" && textForOutPut != null)
            {
                textForOutPut.text = newValue;
            }
            else if (textForOutPut != null)
            {
                textForOutPut.text = "---";
            }
        }
    }
}
