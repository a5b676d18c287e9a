/*
 * Adjusts the anti-aliasing level from the measured frame rate and shows a debug overlay. Start
 * reads the current level and the stored high-graphics choice, which caps the level at 8 or 4.
 * Update counts frames and, at the end of each measuring window, halves the level when the rate is
 * low and doubles it when it is high. It then derives the curve drawing quality from the result.
 */
using UnityEngine;
using UnityEngine.UI;

public class PerformanceSetter : MonoBehaviour
{
    public int minAA = 0;
    private int frameNum = 0;
    private float frameTime = 0;
    private int qualityAASetting;

    /// <summary>
    /// Tracks the stepped level, which can sit below the applied value when minAA floors it.
    /// </summary>
    public int QualityIndex { get { return qualityAASetting; } }

    [SerializeField]
    private Image img_allowExtraPerformance;

    [SerializeField]
    private Sprite spr_allowTrue;

    [SerializeField]
    private Sprite spr_allowFalse;

    public bool b_allowHighGraphics = false;

    #region Variables
    private float fps;
    public float MinFPS = 30f;
    public float MaxFPS = 55f;
    public int FramesToMeasure = 50;
    public float TimeToMeasure = 2f;
    public int maxAA = 8;
    #endregion

    void Start()
    {
        qualityAASetting = QualitySettings.antiAliasing;

        if (PlayerPrefs.HasKey("AllowHighGraphics"))
        {
            // Any stored value other than 0 counts as allowed.
            b_allowHighGraphics = PlayerPrefs.GetInt("AllowHighGraphics").Equals(0) ? false : true;
        }
        else
        {
            b_allowHighGraphics = false;
        }

        maxAA = b_allowHighGraphics ? 8 : 4;
    }

    void OnGUI()
    {
        if (ApplicationManager.Instance.b_debug)
        {
            GUI.Box(new Rect(15, 0, 280, 125), string.Empty);
            GUI.Label(new Rect(25, 00, 250, 25), "Detected Quality Index: " + qualityAASetting.ToString());
            GUI.Label(new Rect(25, 25, 250, 25), "Anti Aliasing: x" + QualitySettings.antiAliasing.ToString());
            GUI.Label(new Rect(25, 50, 250, 25), "High Graphics: " + (b_allowHighGraphics ? "enabled" : "disabled"));
            GUI.Label(new Rect(25, 75, 250, 25), "FPS: " + fps.ToString());
            GUI.Label(new Rect(25, 100, 250, 25), "Current Access Level: " + MANAGER_UserManagement.Instance.CurrentUser.GetAccessLevelString(Object_User.UserAccessLevel.NONE));
        }
    }

    void Update()
    {
        // Debug-only toggle that jumps straight to the new cap instead of stepping.
        if (Input.GetKeyDown(KeyCode.Q) && ApplicationManager.Instance.b_debug)
        {
            b_allowHighGraphics = !b_allowHighGraphics;

            maxAA = b_allowHighGraphics ? 8 : 4;

            qualityAASetting = maxAA;
            QualitySettings.antiAliasing = qualityAASetting;
        }

        frameNum++;
        // Unscaled time keeps the window in real seconds when the game's time scale changes.
        frameTime += Time.unscaledDeltaTime;

        // A window closes after 50 frames or 2 seconds, whichever comes first; at 60 fps that is
        // about 0.83 s.
        if (frameNum >= FramesToMeasure || frameTime >= TimeToMeasure)
        {
            fps = frameNum / frameTime;
            // Rates between MinFPS and MaxFPS leave the level alone.
            if (fps <= MinFPS)
            {
                // Halves the level (8, 4, 2, 0) to no lower than 0. The applied value is floored at minAA.
                qualityAASetting = qualityAASetting <= 2 ? 0 : qualityAASetting / 2;
                QualitySettings.antiAliasing = Mathf.Max(qualityAASetting, minAA);
            }

            if (fps >= MaxFPS)
            {
                // Doubles the level (0, 2, 4, 8), capped at maxAA.
                qualityAASetting = Mathf.Min(qualityAASetting < 2 ? 2 : qualityAASetting * 2, maxAA);
                QualitySettings.antiAliasing = Mathf.Min(qualityAASetting, maxAA);
            }

            // Curves and loops drop their extra line passes as anti-aliasing goes down.
            CurveDisplay.curCurveQuality = Mathf.Clamp(3 - qualityAASetting / 2, 0, 3);

            // Resetting both counters starts a fresh window.
            frameNum = 0;
            frameTime = 0;
        }
    }
}
