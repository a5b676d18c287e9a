using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Shows the alarm volume each frame, as a 0 to 100 percent on the tri view and as a rounded 0
/// to 10 value.
/// </summary>
public class LoudnessController : MonoBehaviour {

	public AudioSource AlarmAudioSource;
	public TriView myTriView;
    public Text myLoudnessVal;
	
	void CheckCurrentVolume()
    {
        if (AlarmAudioSource != null)
        {
            float temp = AlarmAudioSource.volume * 100;
            if (myTriView != null)
            {

                myTriView.MoveTriWithPercent(temp);
            }
            if (myLoudnessVal != null)
            {
                // A volume of 0.75 gives 75 percent and shows as "8", since "0" formatting rounds
                // 7.5 to the nearest whole number.
                string _volume = (temp / 10).ToString("0");
                myLoudnessVal.text = _volume;
            }
        }
    }

    void Start()
    {
        CheckCurrentVolume();
    }

	void Update () {
		CheckCurrentVolume();
	}

}
