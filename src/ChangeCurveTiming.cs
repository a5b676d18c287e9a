using UnityEngine;
using UnityEngine.UI;
using TMPro;
using System.Collections;

public class ConvertToFloat {
    public float ConvertFrom;
    public float ConvertTo;

}
/// <summary>
/// Applies a time axis width picked in the UI to the curve and layout managers, then closes the
/// picker.
/// </summary>
public class ChangeCurveTiming : MonoBehaviour
{
	public LayoutManager sceneLayoutManager;
	public CurveManager sceneCurveManager;
	public Text TimeText;
	public CloseOrCancel CloseScript;
	public Dropdown MyDropDown;

	private int timesValueChanged;
    public bool shouldConvert;
    public GameObject parentToCloseForC6;

    void Awake()
    {
        MyDropDown = this.gameObject.GetComponent<Dropdown>();
        var isC6 = ApplicationManager.Instance.isC6;
        // Preselects the "11 s" or "7 s" option to match CurveManager's default width for isC6; if
        // no label matches, the dropdown keeps its value.
        for (int i = 0; i < MyDropDown.options.Count; i++)
        {
            if (MyDropDown.options[i].text.Equals(isC6 ? "11 s" : "7 s")) {
                MyDropDown.value = i;
            }
        }
    }
    void OnEnable()
	{
	}

	void OnDisable ()
	{
	}

	public void CheckValues()
	{
	}

	/// <summary>
	/// Applies the time shown in the text
	/// </summary>
	public void SetTime()
	{
		if (TimeText != null)
		{
			SetSecondsWithText(TimeText);
		}        
	}

	public void SetSecondsWithText(Text t)
	{
		var newTiming = ParseSecondsStringWithText(t);
		ChangeTiming(newTiming);
	}

	public float ParseSecondsStringWithText (Text t) {
		return (ParseSecondsString(t.text));
	}

	public float ParseSecondsString(string seconds)
	{
		// Expects labels like "7 s" or "5.5 s" (point as decimal separator in every culture); text
		// that does not parse falls back to the default width of 11 or 7 seconds.
		string secondsOnly = seconds.Replace(" s", string.Empty);

        float output;

        if (float.TryParse(secondsOnly, System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.InvariantCulture, out output)) {
            return output;
        }

        var isC6 = ApplicationManager.Instance.isC6;
        return isC6 ? 11f : 7f;
    }

	/// <summary>
	/// This is the line that tells the Curve Manager and Layout Manager to do their thing.
	/// </summary>
	/// <param name="f">New time axis width in seconds</param>
	public void ChangeTiming(float f)
	{
        // The width is set before the restart so that sampling restarts against the new width.
        if (this.sceneLayoutManager && this.sceneCurveManager)
		{
            sceneCurveManager.SetTimeAxisWidth(f);
		    sceneLayoutManager.ChangeAllFieldTimes(f);
            this.sceneCurveManager.RestartDrawingCurves();
        }

        if(MyDropDown.gameObject.activeInHierarchy)
        {
            // Closing waits 0.2 s and is started only while active, since a coroutine cannot start
            // on an inactive object.
            StartCoroutine(WaitForClose());
        }
	}
    IEnumerator WaitForClose() {
        yield return new WaitForSeconds(0.2f);
        if (CloseScript != null)
        {
            CloseScript.Close();
        }
        if (parentToCloseForC6 != null) {
            parentToCloseForC6.SetActive(false);
        }
        yield return null;
    }
}
