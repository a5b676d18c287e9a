using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;
using TMPro;
using UnityEngine.Events;

/// <summary>
/// Pairs a time dropdown with the ChangeCurveTiming component it drives.
/// </summary>
[System.Serializable]
public class TimeScaleControllers
{
    public Dropdown TimeDropDown;
    public ChangeCurveTiming CCT;
}
public class TimeScaleDropDownController : MonoBehaviour {
    [SerializeField]
    public List<TimeScaleControllers> CurveTimeControllers;

    // Use this for initialization
    void Start () {
		
	}
	
	// Update is called once per frame
	void Update () {
		
	}
}
