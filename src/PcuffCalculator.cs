/*
 * Copies the peak-pressure text from the object named MDL_O_PMAX into this object's Text every
 * frame, capped at 30.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using System;

public class PcuffCalculator : MonoBehaviour
{
    private Text txt_myText;
    private Text txt_pPeak;

    // ================
    //      Methods
    // ================
    private void Start()
    {
        if ( !txt_myText ) { txt_myText = GetComponent<Text>(); }
    }

    void Update ()
    {
        // The source object is searched by name each frame until it is found.
        if ( !txt_pPeak )
        {
            var go_cur = GameObject.Find("MDL_O_PMAX");

            if( !go_cur ) { return; }

            txt_pPeak = go_cur.GetComponent<Text>();
        }

        if ( txt_pPeak.text.StartsWith ( "-" ) ) { return; }
        
        // A reading of 42 shows 30 and 25 shows 25; text starting with a minus sign was skipped
        // above.
        txt_myText.text = Int32.Parse(txt_pPeak.text) > 30 ? "30" : txt_pPeak.text;
    }
}
