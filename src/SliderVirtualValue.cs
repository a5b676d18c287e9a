/*
 * Swaps a value label between a real Text and a virtual Text on this object that previews where a
 * slider is headed. DisplayText shows the virtual text only in Running mode unless bypass is set.
 * Bypass also makes SetValue write a signed percent, so 12.4 becomes "+12%", -5 becomes "-5%" and
 * 0 becomes "0%". Each method fetches the virtual Text itself if Start has not run yet.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class SliderVirtualValue : MonoBehaviour {
    [SerializeField]
    private Text txt_realValue;
    private Text txt_virtualValue;

    private bool b_isCompliance;

	public void Start() {

        txt_virtualValue = GetComponent<Text>();
        // Hide virtualText (value which shows where the slider should move to)
        txt_virtualValue.enabled = false;
    }

    public void DisplayText(bool bypass = false) {
        b_isCompliance = bypass;
        if (VentilatorLogic.Instance.RunModeActive.Equals(RunMode.Running) || bypass) {
            // Hide the realText
            txt_realValue.enabled = false;
            // Display the virtualText
            if (!txt_virtualValue) {
                txt_virtualValue = GetComponent<Text>();
            }
            txt_virtualValue.enabled = true;
        }
    }
    public void SetValue(float virtValue) {
        if (!txt_virtualValue) {
            txt_virtualValue = GetComponent<Text>();
        }
        if (!b_isCompliance) {
            txt_virtualValue.text = virtValue.ToString();
        } else {
            txt_virtualValue.text = (virtValue > 0 ? "+" : string.Empty) + virtValue.ToString("0") + "%";
        }
    }
    public void HideText() {
        // Display the realText
        txt_realValue.enabled = true;
        // Hide the Virtual Text
        if (!txt_virtualValue) {
            txt_virtualValue = GetComponent<Text>();
        }
        txt_virtualValue.enabled = false;
    }

}
