/*
 * Rotates two dot objects about the z axis to mark a maximum and a minimum limit on a dial,
 * turning a percent into an angle between 118 and -118 degrees; each move call also activates its
 * dot, and a dot left unassigned is skipped.
 */
using UnityEngine;

public class DynamicLimitView : MonoBehaviour {
    public GameObject maxDot;
    public GameObject minDot;
    private float fMaxNegPercent = 0;

    private float fMaxPosPercent=100;
    private float fMinDegree=118;
    private float fMaxDegree=-118;

    public void MoveMaxLimitWithPercent(float percent)
    {
        if(maxDot != null)
        {
            maxDot.SetActive(true);
            float tempAngle = LimitValWithPercent(percent);
            maxDot.transform.localEulerAngles = new Vector3(0, 0, tempAngle);
        }
    }

    public void MoveMinLimitWithPercent(float percent)
    {
        if (minDot != null)
        {
            minDot.SetActive(true);
            float tempAngle = LimitValWithPercent(percent); 
            minDot.transform.localEulerAngles = new Vector3(0, 0, tempAngle);
        }
    }

    /// <summary>
    /// The angle is linear about 50 percent, which gives 0 degrees, at 2.36 degrees per percent, so
    /// the ends reach ±118: 75 gives (75-50)*-2.36 = -59 and 25 gives 59. Anything at or below 0
    /// becomes 118, and anything at or above 100 becomes -118.
    /// </summary>
    private float LimitValWithPercent(float AdjustedPercentCurrentVal)
    {
        float temp = 0;
        if (AdjustedPercentCurrentVal <= fMaxNegPercent)//Min
        {
            temp = fMinDegree;
        } else if ((AdjustedPercentCurrentVal >= fMaxPosPercent))//Max
        {
            temp = fMaxDegree;
        } else if (Mathf.Approximately(AdjustedPercentCurrentVal, 50))
        {
            temp = 0;
        }
        else if (AdjustedPercentCurrentVal > 50)
        {
            temp = (AdjustedPercentCurrentVal - 50) * -2.36f;
        }
        else
        {
            temp = Mathf.Abs(AdjustedPercentCurrentVal - 50) * 2.36f;
        }
        return temp;
    }
}
