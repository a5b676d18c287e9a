using UnityEngine;
using UnityEngine.UI;

public class BarView : MonoBehaviour
{
    public Text currentValText;
    public RectTransform CurrentValLine;
    public string unity_ID_Max;
    public string unity_ID_Min;
    public RectTransform GrayBarBottom;
    public RectTransform GrayBarTop;
    public RectTransform RedTop;
    public RectTransform BlueTop;
    public float pixelHeight = 100; //can be replaced by ScreenPixels, should be in unity units.

    public void SetCurrentValText(string valText)
    {
        if (currentValText != null)
        {
            currentValText.text = valText;

            // "---" stands for no reading and hides the value line; any other text shows it again.
            if (currentValText.text == "---")
            {
                CurrentValLine.gameObject.SetActive(false);
            }
            else if (!CurrentValLine.gameObject.activeSelf && currentValText.text != "---")
            {
                CurrentValLine.gameObject.SetActive(true);
            }

        }
    }

    public void MoveCurrentValueLine(float percent)
    {
        if (CurrentValLine != null && CurrentValLine.gameObject.activeSelf)
        {
            // Percent is clamped to 0 to 100 so the marker never leaves the bar.
            if (percent < 0)
            {
                percent = 0;
            }
            else if (percent > 100)
            {
                percent = 100;
            }
            //Partition is measured in Screen Pixels. Needs normalization depending on screen.
            float onePercent = pixelHeight / 100;
            CurrentValLine.anchoredPosition = new Vector2(CurrentValLine.anchoredPosition.x, -onePercent * percent); //anchoredPosition so that the amount can be positive or negative to move the rect
        }
    }

    private void MoveBlueLimitationBar(float percent)
    {
        if (percent < 0)
        {
            percent = 0;
        }
        else if (percent > 100)
        {
            percent = 100;
        }
        //Partition is measured in Screen Pixels. Needs normalization depending on screen.
        float onePercent = pixelHeight / 100;
        BlueTop.sizeDelta = new Vector2(BlueTop.sizeDelta.x, onePercent * percent);
    }

    /// <summary>
    /// The blue bar always takes its own percent, 10 when none is given, not the gray bar's value.
    /// </summary>
    public void MoveMaxBarPercent(float percent, float blueLimitPercent = 10f)
    {
        if (percent < 0)
        {
            percent = 0;
        }
        else if (percent > 100)
        {
            percent = 100;
        }
        //Partition is measured in Screen Pixels. Needs normalization depending on screen.
        float onePercent = pixelHeight / 100;
        float apply = onePercent * percent;
        if (GrayBarTop != null)
        {
            GrayBarTop.sizeDelta = new Vector2(GrayBarTop.sizeDelta.x, apply);
        }
        
        if (BlueTop != null)
        {
            MoveBlueLimitationBar(blueLimitPercent);
        }
    }

    public void MoveMinBarPercent(float percent)
    {
        if (percent < 0)
        {
            percent = 0;
        }
        else if (percent > 100)
        {
            percent = 100;
        }
        //Partition is measured in Screen Pixels. Needs normalization depending on screen.
        float onePercent = pixelHeight / 100;
        float apply = onePercent * percent;
        if (GrayBarBottom != null)
        {
            GrayBarBottom.sizeDelta = new Vector2(GrayBarBottom.sizeDelta.x, apply);
        }
    }
}
