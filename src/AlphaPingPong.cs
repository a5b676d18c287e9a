/*
 * Pulses a Text's alpha every frame while keeping its colour, sweeping between 1+f_minValue and
 * 1+f_maxValue and back, each sweep taking f_duration seconds.
 */
using UnityEngine;
using UnityEngine.UI;

public class AlphaPingPong : MonoBehaviour {
    [SerializeField]
    private Text txt_toPingPong;
    [SerializeField]
    private float f_maxValue, f_minValue, f_duration;
    
    void Start () {
        if (!txt_toPingPong) {
            txt_toPingPong = GetComponent<Text>();
        }
    }

    void Update() {
        // The limits are offsets from 1, so -0.8 and 0 swing alpha between 0.2 and 1 with eased
        // ends.
        Color c = new Color(txt_toPingPong.color.r, txt_toPingPong.color.g, txt_toPingPong.color.b, 1.0f + Mathf.SmoothStep(f_minValue, f_maxValue, Mathf.PingPong(Time.time/f_duration, 1.0f)));
        txt_toPingPong.color = c;
    }
}
