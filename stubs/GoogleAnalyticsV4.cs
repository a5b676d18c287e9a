// Stands in for the Google Analytics plugin's GoogleAnalyticsV4: a MonoBehaviour singleton that only logs. Nothing is
// sent anywhere; while no scene object carries it, instance stays null and the project's analytics calls are skipped.
using UnityEngine;

public class GoogleAnalyticsV4 : MonoBehaviour
{
    public static GoogleAnalyticsV4 instance;

    void Awake()
    {
        if (instance == null) instance = this;
    }

    void OnDestroy()
    {
        if (instance == this) instance = null;
    }

    public void LogScreen(string title) => Debug.Log("Analytics screen: " + title);

    public void LogEvent(string eventCategory, string eventAction, string eventLabel, long value) =>
        Debug.Log("Analytics event: " + eventCategory + " / " + eventAction + " / " + eventLabel + " / " + value);
}
