/*
 * Shows elapsed standby time as hh:mm:ss on a Text or TextMeshPro label. The time is static and
 * shared by all instances. Only an instance marked main adds frame time to it; the others just
 * display it, and Enable resets it for every instance.
 */
using UnityEngine;
using UnityEngine.UI;

using TMPro;

public class Standbytime : MonoBehaviour
{
    private Text text;
    private TextMeshProUGUI altText;
    static double standByTime = 0;


    [SerializeField]
    private bool isEnabled = false;
    [SerializeField]
    private bool b_isMain = false;

    [SerializeField]
    private bool b_hasInitialized = false;

    void Start()
    {
        text = this.GetComponent<Text>();

        if (!text)
        {
            altText = this.GetComponent<TextMeshProUGUI>();
        }

        if (!b_hasInitialized)
        {
            b_hasInitialized = true;
        }
    }

    public void Enable()
    {
        standByTime = 0;
        // Enabling takes effect only once Start has run.
        if (b_hasInitialized)
        {
            isEnabled = true;
        }
    }
    public void Disable()
    {
        isEnabled = false;
    }

    void Update()
    {
        if (isEnabled == true)
        {
            if (b_isMain)
            {
                standByTime += Time.deltaTime;
            }
            // Adding 100 and then dropping the first digit pads each part to two digits: 3725 s
            // gives 101, 102 and 105, shown as "01:02:05".
            int intTime = Mathf.RoundToInt((float)standByTime);
            var seconds = (intTime % 60) + 100;

            var minutes = Mathf.FloorToInt(intTime / 60) % 60 + 100;
            // Hours also wrap at 60.
            var hours = Mathf.FloorToInt(intTime / 3600) % 60 + 100;


            if (text)
            {
                text.text = string.Format("{0:D2}", hours).Substring(1) + ":" + string.Format("{0:D2}", minutes).Substring(1) + ":" + string.Format("{0:D2}", seconds).Substring(1);
            }
            else if (altText)
            {
                altText.text = string.Format("{0:D2}", hours).Substring(1) + ":" + string.Format("{0:D2}", minutes).Substring(1) + ":" + string.Format("{0:D2}", seconds).Substring(1);
            }
        }
        else
        {
            // While disabled, the label is cleared every frame.
            if (text)
            {
                text.text = string.Empty;
            }
            else if (altText)
            {
                altText.text = string.Empty;
            }
        }
    }
}
