/*
 * Writes a monitored parameter's value into the attached Text, wrapped in LeadingString and
 * PostString with an optional name prefix. With GetOnStart set, it reads once in Start; otherwise
 * Update reads again every frame. A parameter that cannot be found shows "Not Available".
 */
using ValnoLor;
using UnityEngine;
using UnityEngine.UI;

[RequireComponent(typeof(Text))]
//This is an earlier version of the script we use to get a parameter value and display it as text in the interface
//It can be used to output any parameter value not just the ones specifically in the UI like GetParamValueForText.cs.
public class GetParamValueForTextOnDemand : MonoBehaviour
{
    private Text myText;
    public bool GetOnStart;
    public string LeadingString = string.Empty;
    public string PostString = string.Empty;
    public bool ShowName = true;

    public string ParamID_orig = string.Empty;


    private void Start()
    {
        // GetParam writes to myText, so callers rely on Start having run first.
        myText = gameObject.GetComponent<Text>();
        if(GetOnStart && ParamID_orig != string.Empty)
        {
            GetParam(ParamID_orig);
        }
    }

    private void Update()
    {
        // An empty ID stops polling. With GetOnStart true, the text changes only when GetParam is
        // called again.
        if(ParamID_orig != string.Empty && !GetOnStart)
        {
            GetParam(ParamID_orig);
        }
    }

    public void GetParam(string ParamID)
    {
        Parameter MyParam = VentilatorLogic.Instance.monitorLogic.GetMonitoredParam(ParamID);

        if(MyParam != null)
        {
            // The value branch is chosen by whether the _ANY flag set includes VALUE. The other
            // branch prints "Not Available" with the same prefix rules.
            ParameterEvents events = ParameterEvents._ANY;
            if (events.contains(ParameterEvents.VALUE))
            {
                string s = MyParam.GetCurrentValueString();
                // Only this exact string becomes "---"; any other string is shown as returned.
                if (s == "-2147483648")
                {
                    s = "---";
                }

                if(ShowName)
                {
                    // The prefix comes from Name first, then LabelID, then the requested ID.
                    // Example: Name "Ppeak", value "20", LeadingString "(" and PostString ")" give
                    // "(Ppeak : 20)".
                    if(MyParam.Name != string.Empty)
                    {
                        s = MyParam.Name + " : " + s;
                    }
                    else if(MyParam.LabelID != string.Empty)
                    {
                        s = MyParam.LabelID + " : " + s;
                    }
                    else
                    {
                        s = ParamID + " : " + s;
                    }
                }
                myText.text = LeadingString + s + PostString;
            }
            else
            {
                string s = "Not Available";
                if (ShowName)
                {
                    if (MyParam.Name != string.Empty)
                    {
                        s = MyParam.Name + " : " + s;
                    }
                    else if (MyParam.LabelID != string.Empty)
                    {
                        s = MyParam.LabelID + " : " + s;
                    }
                    else
                    {
                        s = ParamID + " : " + s;
                    }
                }
                myText.text = LeadingString + s + PostString;
            }
        }
        else
        {
            string s = "Not Available";
            // With no parameter found, only the requested ID can serve as the prefix.
            if (ShowName)
            {
                s = ParamID + " : " + s;
            }
            myText.text = LeadingString + s + PostString;
        }

        MyParam = null;
    }
}
