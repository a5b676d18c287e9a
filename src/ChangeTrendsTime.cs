using UnityEngine;

public class ChangeTrendsTime : MonoBehaviour
{
    /// <summary>
    /// This value is held and sent only when SetTrendTime is called, not on every change.
    /// </summary>
    public float fTrendTime = 3600; //this is our next time in seconds that we send (we do this as Updating the logic constantly - even when this isn't set seems to break it. )
    private LayoutManager myLayoutManager;

    private void Start()
    {
        myLayoutManager = FindObjectOfType<LayoutManager>();
    }

    public void ChangeTrendTimeToSend(float nTime)
    {
        fTrendTime = nTime;
    }

    public void SetTrendTime()
    {
        // If no LayoutManager exists in the scene, SetTrendTime does nothing.
        if (myLayoutManager != null)
        {
            myLayoutManager.SetTrendTimeRange(fTrendTime);
        }
    }
}
