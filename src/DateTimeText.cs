/*
 * Writes the current local date and time, formatted with the DTCSHARPFormat pattern, into a Text
 * taken from the same object when none is assigned, once in Start and then every fixed step unless
 * bOnlyOnCreation is set.
 */
using UnityEngine;
using UnityEngine.UI;
using System;


public class DateTimeText : MonoBehaviour {
   
    public Text myDateTimeText; // possibly set me
    public string DTCSHARPFormat;
    public bool bOnlyOnCreation;
	// Use this for initialization
	void Start () {
       if(myDateTimeText == null)
        {
                myDateTimeText = this.gameObject.GetComponent<Text>();
        }
        if (myDateTimeText != null)
        {
            DateTime d = System.DateTime.Now;
            myDateTimeText.text = d.ToString(DTCSHARPFormat);
        }
    }

    void FixedUpdate() {
        if (myDateTimeText != null  && !bOnlyOnCreation)
        {
            DateTime d = System.DateTime.Now;
            myDateTimeText.text = d.ToString(DTCSHARPFormat);
        }
    }
}
