/*
 * Writes the current local date and time into txt_target, using format and the current culture.
 * With b_onUpdateLoop off, it writes once each time the object is enabled; with it on, it writes
 * repeatedly. GetText and SetText read and overwrite the label directly.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;
using System;

public class DisplayCurrentDate : MonoBehaviour
{
    [SerializeField] Text txt_target;
    [SerializeField] bool b_onUpdateLoop;
    [SerializeField] string format = string.Empty;
    [SerializeField] float f_updateEveryXSeconds = 1.0f;

    void OnEnable()
    {
        if (!b_onUpdateLoop)
        {
            string displayStr = DateTime.Now.ToString(format, System.Globalization.CultureInfo.CurrentCulture);
            txt_target.text = displayStr;
        }
        else
        {
            StartCoroutine(UpdateCoroutine());
        }
    }

    IEnumerator UpdateCoroutine()
    {
        while (b_onUpdateLoop)
        {
            string toDisplay = DateTime.Now.ToString(format, System.Globalization.CultureInfo.CurrentCulture);
            txt_target.text = toDisplay;

            // WaitForSeconds uses scaled time, so refreshes stop while Time.timeScale is 0, and
            // setting b_onUpdateLoop false ends the loop.
            yield return new WaitForSeconds(f_updateEveryXSeconds);
        }

        yield return null;
    }

    public string GetText()
    {
        return txt_target.text;
    }

    public void SetText(string text)
    {
        txt_target.text = text;
    }
}
