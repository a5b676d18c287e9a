using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Small helpers shared by the screens: canvas fades, tag replacement in translated texts, epoch time,
/// a reachability test and the screen aspect ratio.
/// </summary>
public static class Utils
{
    /// <summary>
    /// Runs the coroutines of this static class, which cannot start them itself.
    /// </summary>
    private class UtilsCoroutineHost : MonoBehaviour { }

    private static UtilsCoroutineHost host;
    private static readonly Dictionary<CanvasGroup, Coroutine> runningFades = new Dictionary<CanvasGroup, Coroutine>();

    private static UtilsCoroutineHost Host
    {
        get
        {
            if (host == null)
            {
                GameObject go = new GameObject("_utilsCoroutineHost");
                UnityEngine.Object.DontDestroyOnLoad(go);
                host = go.AddComponent<UtilsCoroutineHost>();
                runningFades.Clear();
            }
            return host;
        }
    }

    /// <summary>
    /// Fades the group's alpha to targetAlpha over duration seconds on a smootherstep curve. interactable
    /// and blocksRaycasts are set at once; unscaledTime makes the fade run on real time, so it also runs
    /// while the time scale is 0. A new fade of the same group replaces the one still running.
    /// </summary>
    public static void FadeTargetCanvasGroup_SmootherStep(CanvasGroup cg, float duration, float targetAlpha, bool interactable = false, bool blocksRaycasts = false, bool unscaledTime = false)
    {
        if (cg == null)
        {
            return;
        }
        cg.interactable = interactable;
        cg.blocksRaycasts = blocksRaycasts;

        Coroutine running;
        if (runningFades.TryGetValue(cg, out running) && running != null && host != null)
        {
            host.StopCoroutine(running);
        }
        runningFades[cg] = Host.StartCoroutine(FadeCoroutine(cg, duration, targetAlpha, unscaledTime));
    }

    private static IEnumerator FadeCoroutine(CanvasGroup cg, float duration, float targetAlpha, bool unscaledTime)
    {
        float startAlpha = cg.alpha;
        float timer = 0f;
        while (timer < duration && cg != null)
        {
            float t = timer / duration;
            cg.alpha = Mathf.Lerp(startAlpha, targetAlpha, t * t * t * (t * (t * 6f - 15f) + 10f));
            yield return null;
            timer += unscaledTime ? Time.unscaledDeltaTime : Time.deltaTime;
        }
        if (cg != null)
        {
            cg.alpha = targetAlpha;
            runningFades.Remove(cg);
        }
    }

    /// <summary>
    /// Replaces the tags {0}, {1}, ... of a translated text by the values, in order.
    /// </summary>
    public static string ReplaceTagsWith(string text, params string[] values)
    {
        for (int i = 0; i < values.Length; i++)
        {
            text = text.Replace("{" + i + "}", values[i]);
        }
        return text;
    }

    /// <summary>
    /// The current Unix time in whole seconds.
    /// </summary>
    public static string GetEpochAsString()
    {
        return DateTimeOffset.UtcNow.ToUnixTimeSeconds().ToString();
    }

    /// <summary>
    /// Local time of a Unix time in seconds.
    /// </summary>
    public static DateTime GetDateFromEpochInt(int epoch)
    {
        return DateTimeOffset.FromUnixTimeSeconds(epoch).LocalDateTime;
    }

    /// <summary>
    /// Requests the url and reports 0 when it answered, 1 when the request failed and 2 when it did not
    /// finish within five seconds.
    /// </summary>
    public static IEnumerator TestNetworkReachability(Action<int> onResult, string url)
    {
        WWW request = new WWW(url);
        float timer = 0f;
        while (!request.isDone && timer < 5f)
        {
            timer += Time.unscaledDeltaTime;
            yield return null;
        }
        if (!request.isDone)
        {
            onResult(2);
        }
        else
        {
            onResult(string.IsNullOrEmpty(request.error) ? 0 : 1);
        }
    }

    /// <summary>
    /// The width and height divided by their greatest common divisor, e.g. 1920 x 1080 gives 16 x 9.
    /// </summary>
    public static Vector2 GetAspectRatio(int w, int h)
    {
        int a = w, b = h;
        while (b != 0)
        {
            int r = a % b;
            a = b;
            b = r;
        }
        return a == 0 ? new Vector2(w, h) : new Vector2(w / a, h / a);
    }
}
