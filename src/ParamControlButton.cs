/*
 * Sets up a parameter control from the values and objects held by its ButtonRefHolder. ParamModel
 * parses the maximum, minimum and current numbers from text fields, and ParamControllerView
 * collects the object references. Start then picks the control kind: a bar when a bar object
 * exists, otherwise radial when the object carries a Button. For a bar, it pairs the child
 * InputCatch objects named with "top" and "bottom", gives each its grey bar, and applies a zero
 * change to both.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

using TMPro;

public class ParamModel
{
    public double MaxValue;
    public double MinValue;
    public double CurrentValue;
    public double OriginalValue;

    public double RangeAtMax;
    public double RangeAtMin;

    public ParamModel(ButtonRefHolder bRH)
    {
        // Each value comes from the primary field when that reference tests true, else from the
        // alt field; a failed parse leaves the value at 0.
        double.TryParse(!!bRH.maxValue ? bRH.maxValue.text : bRH.altMaxValue.text, out MaxValue);
        double.TryParse(!!bRH.minValue ? bRH.minValue.text : bRH.altMinValue.text, out MinValue);
        if (!!bRH.Value)
        {
            // OriginalValue keeps the first parsed value and stays 0 when the text doesn't parse.
            if (double.TryParse(bRH.Value.text, out CurrentValue))
            {
                OriginalValue = CurrentValue;
            }
        }
        else
        {
            if (double.TryParse(bRH.altValue.text, out CurrentValue))
            {
                OriginalValue = CurrentValue;
            }
        }
    }
}

public class ParamControllerView
{
    public GameObject tri;
    public GameObject bar;
    public Button CurrentValButton;

    public Button MaxValButton;
    public Button MinValButton;

    public ParamControllerView(GameObject g, ButtonRefHolder bRH)
    {
        CurrentValButton = g.GetComponent<Button>();
        tri = bRH.tri;
        bar = bRH.bar;
        List<Button> tmp = new List<Button>();
        tmp.AddRange(g.GetComponentsInChildren<Button>());
    }
}

public class ParamControlButton : MonoBehaviour
{
    public enum ControlType
    {
        None,
        Radial,
        Bar
    }

    ParamModel _myParam;
    ParamControllerView _myParamView;
    ButtonRefHolder _myRefs;

    InputCatch _MaxInputCatch;
    InputCatch _CurrentInputCatch;
    InputCatch _MinInputCatch;

    /// <summary>
    /// Stays None when neither a bar nor a Button is found.
    /// </summary>
    public ControlType _myControlType = ControlType.None;

    // Use this for initialization
    void Start()
    {
        _myRefs = this.gameObject.GetComponent<ButtonRefHolder>();
        _myParam = new ParamModel(_myRefs);
        _myParamView = new ParamControllerView(this.gameObject, _myRefs);
        if (_myParamView.bar != null)
        {
            _myControlType = ControlType.Bar;
            InputCatch[] myInputCatches = this.gameObject.GetComponentsInChildren<InputCatch>();

            // Names are matched case-insensitively by substring, so a child named "TopHandle"
            // counts; if several match, the last one found wins.
            foreach (InputCatch iC in myInputCatches)
            {
                if (iC.gameObject.name.ToLower().Contains("top"))
                {
                    _MaxInputCatch = iC;
                }
                else if (iC.gameObject.name.ToLower().Contains("bottom"))
                {
                    _MinInputCatch = iC;
                }
            }

            // Linking and setup happen only when both ends exist; a bar with just one end gets
            // neither an opposite nor a grey bar.
            if (_MaxInputCatch && _MinInputCatch)
            {
                _MaxInputCatch._myOppositeInputCatch = _MinInputCatch;
                _MinInputCatch._myOppositeInputCatch = _MaxInputCatch;

                foreach (Transform t in _myParamView.bar.transform)
                {
                    // Only direct children of the bar are searched here, by exact lowercase name.
                    if (t.gameObject.name.ToLower() == "gray_top")
                    {
                        _MaxInputCatch._myGreyBar = t.gameObject.GetComponent<RectTransform>();
                    }
                    else if (t.gameObject.name.ToLower() == "gray_bottom")
                    {
                        _MinInputCatch._myGreyBar = t.gameObject.GetComponent<RectTransform>();
                    }
                }

                // ChangeValues(0) runs only after the opposite and grey bar references are set.
                _MaxInputCatch.ChangeValues(0);
                _MinInputCatch.ChangeValues(0);
            }

        }
        else if (_myParamView.CurrentValButton != null)
        {
            _myControlType = ControlType.Radial;
        }
    }

    public void TakeValueFromControl(float value, string name)
    {
    }
}
