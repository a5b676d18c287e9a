/*
 * Runs the splash screen: the logo eases from its current scale to a target scale over waitTime
 * seconds. The expiry date check starts once 34% of that time has passed, and when ExpiryMenu
 * reports the date checked, the splash canvas fades out.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class Startup : MonoBehaviour {

    [SerializeField]
    private ExpiryMenu ref_expiryMenu;

    [SerializeField]
    private CanvasGroup cgr_splashScreen;
    GameObject go_splashScreen;
    [SerializeField]
    private float waitTime = 3f;
    [SerializeField]
    private Vector3 v3startSize = Vector3.zero;
    [SerializeField]
    private Vector3 v3TargetSize = Vector3.zero;

    void Start () {
        go_splashScreen = cgr_splashScreen.gameObject;

        ExpiryMenu.onDateChecked += OnStartupProceed;

        if (GoogleAnalyticsV4.instance)
        {
            GoogleAnalyticsV4.instance.LogScreen("Splash");
        }
        StartCoroutine(SplashCoroutine());
    }

    IEnumerator SplashCoroutine()
    {
        float timer = 0;
        v3startSize = go_splashScreen.transform.localScale;

        bool hasTriggered = false;
        //Scales the logo, and checks for a valid date to continue to the next scene
        while (timer < waitTime)
        {
            timer += Time.deltaTime;
            float t = timer / waitTime;

            // Sine easing starts fast and slows near the end: halfway through, t = 0.5 becomes
            // about 0.71.
            t = Mathf.Sin(t * Mathf.PI * 0.5f);
            go_splashScreen.transform.localScale = Vector3.Lerp(v3startSize, v3TargetSize, t);

            // With waitTime 3, this fires once, at 1.02 s.
            if(!hasTriggered && timer >= waitTime - (waitTime * 0.01f * 66))
            {
                hasTriggered = true;
                CheckForDate();
            }
            yield return null;
        }

        yield return null;
    }

    void CheckForDate()
    {
        ref_expiryMenu.CheckDate();
    }

    // Confirm we can enter application - called by ExpiryMenu delegate once all required info has been verified.
    void OnStartupProceed()
    {
        // The fade lasts 66% of waitTime, which is 1.98 s with the default of 3.
        Utils.FadeTargetCanvasGroup_SmootherStep(cgr_splashScreen, (waitTime * 0.01f * 66), 0, false, false, false);
    }
}
