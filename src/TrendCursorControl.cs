/*
 * Turns keyboard, mouse-wheel and pointer or touch input into a 0..1 value on whichever of three
 * sliders is active, and passes each change on through a static event. OnEnable picks the full,
 * left or right slider from the LayoutManager's layout and half-curve positions and stores it in
 * sli_freeze. It also sets the static freeze flag and raises mode and time-scale events, which
 * OnDisable undoes. Update then moves sli_freeze every frame, either by fixed steps or by mapping
 * the pointer's x onto screen-width edges taken from the ResolutionEdges entry for the current
 * aspect ratio. EditSlider sets the value with a short delay.
 */
using System.Collections.Generic;
using System;
using UnityEngine;
using UnityEngine.UI;

public class TrendCursorControl : MonoBehaviour
{
    public Image myImage;

    private bool b_isHalfSize;

    /// <summary>
    /// The slider that Update, AdjustSlider and the edge mapping write to. OnEnable points it at
    /// sli_full, sli_left or sli_right, so it changes each time the component is enabled.
    /// </summary>
    private UnityEngine.UI.Slider sli_freeze;

    [SerializeField]
    private Slider sli_full;
    [SerializeField]
    private Slider sli_left;
    [SerializeField]
    private Slider sli_right;

    /// <summary>
    /// Static, so it is shared by all instances; it is true from OnEnable until OnDisable.
    /// </summary>
    public static bool b_freezeIsActive = false;

    private float f_halfMax;
    private float f_max;

    /// <summary>
    /// Screen-width percentages for one aspect ratio. Update uses the entry whose aspectRatio
    /// equals the one for the current screen, or the entry named Default. The RightSide, Half and
    /// plain fields are picked by layout and half-curve state.
    /// </summary>
    [System.Serializable]
    public class ResolutionEdges
    {
        public string name = string.Empty;
        public Vector2 aspectRatio = new Vector2();
        public float leftEdgePercent;
        public float leftEdgePercentRightSide;
        public float rightEdgePercent;
        public float rightEdgePercentHalf;
        public float rightEdgePercentRightSide;
    }

    [SerializeField]
    private List<ResolutionEdges> list_resEdges = new List<ResolutionEdges>();
    /// <summary>
    /// Step sizes in slider units, applied once per frame while a key is held, so the speed depends
    /// on frame rate. A wheel notch applies three times the step.
    /// </summary>
    [SerializeField]
    private float f_arrowSpeedSlow = 0.0005f;
    [SerializeField]
    private float f_arrowSpeedNormal = 0.0035f;
    [SerializeField]
    private float f_arrowSpeedFast = 0.01f;
    /// <summary>
    /// Normalized pointer values below f_leftSnapRange become 0 and those above 1 minus
    /// f_rightSnapRange become 1. With 0.02, a value of 0.985 snaps to 1.
    /// </summary>
    [SerializeField]
    private float f_leftSnapRange = 0.02f;
    [SerializeField]
    private float f_rightSnapRange = 0.02f;

    private ResolutionEdges ref_defaultReso;
    private LayoutManager ref_layoutManager;
    private ResolutionEdges curResoEdges;

    /// <summary>
    /// Kept between frames. A pointer position that matches no branch in Update leaves the slider
    /// at the previous value.
    /// </summary>
    private float curNormValue;

    private float f_leftEdgeInPercent = 25;
    private float f_rightEdgeInPercent = 77.5f;
    private float f_rightEdgeInPercentHalf = 50;
    private float f_leftEdgeInPercentRightSide = 50;
    private float f_rightEdgeInPercentRightSide = 75;

    /// <summary>
    /// Raised by OnValueChanged with the new slider value.
    /// </summary>
    public static event Action<float> onUpdateTrendCursor;

    private float f_pendingSliderValue;

    /// <summary>
    /// Unity calls OnEnable before Start, so on first enable sli_freeze and ref_layoutManager are
    /// usually set already and these lookups are skipped.
    /// </summary>
    void Start()
    {
        if (myImage == null)
        {
            myImage = gameObject.GetComponent<Image>();
        }

       
        if (!sli_freeze)
        {
            sli_freeze = GetComponentInChildren<Slider>();
        }

        if (!ref_layoutManager)
        {
            ref_layoutManager = FindObjectOfType<LayoutManager>();
        }

        if (ref_defaultReso == null)
        {
            // Fallback for aspect ratios with no matching entry in list_resEdges. The name must be
            // exactly "Default".
            ref_defaultReso = list_resEdges.Find(delegate (ResolutionEdges res) { return res.name.Equals("Default"); });
        }
    }

    private void Update()
    {
        // Right or D is checked first, so it wins if both directions are held. Shift is checked
        // before Ctrl. The Slider clamps each result to its own min and max.
        if (Input.GetKey(KeyCode.RightArrow) || Input.GetKey(KeyCode.D))
        {
            if (Input.GetKey(KeyCode.LeftShift))
            {
                sli_freeze.value += f_arrowSpeedFast;
            }
            else if (Input.GetKey(KeyCode.LeftControl))
            {
                sli_freeze.value += f_arrowSpeedSlow;
            }
            else
            {
                sli_freeze.value += f_arrowSpeedNormal;
            }          
        }
        else if (Input.GetKey(KeyCode.LeftArrow) || Input.GetKey(KeyCode.A))
        {
            if (Input.GetKey(KeyCode.LeftShift))
            {
                sli_freeze.value -= f_arrowSpeedFast;
            }
            else if (Input.GetKey(KeyCode.LeftControl))
            {
                sli_freeze.value -= f_arrowSpeedSlow;
            }
            else
            {
                sli_freeze.value -= f_arrowSpeedNormal;
            }           
        }

        float f_mouseWheel = Input.GetAxis("Mouse ScrollWheel");
        // A nonzero wheel value between -0.01 and 0.01 is ignored.
        if(!f_mouseWheel.Equals(0))
        {
            if (f_mouseWheel > 0.01f)
            {
                if (Input.GetKey(KeyCode.LeftShift))
                {
                    sli_freeze.value += f_arrowSpeedFast * 3f;
                }
                else if (Input.GetKey(KeyCode.LeftControl))
                {
                    sli_freeze.value += f_arrowSpeedSlow * 3f;
                }
                else
                {
                    sli_freeze.value += f_arrowSpeedNormal * 3f;
                }
            }
            else if(f_mouseWheel < -0.01f)
            {
                if (Input.GetKey(KeyCode.LeftShift))
                {
                    sli_freeze.value -= f_arrowSpeedFast * 3f;
                }
                else if (Input.GetKey(KeyCode.LeftControl))
                {
                    sli_freeze.value -= f_arrowSpeedSlow * 3f;
                }
                else
                {
                    sli_freeze.value -= f_arrowSpeedNormal * 3f;
                }
            }
        }

        // The lookup runs every frame while the button is held, so a change in screen size takes
        // effect without a restart.
        if (Input.GetMouseButton(0))
        {
            float f_leftEdge = 0;
            float f_rightEdge = 0;
            Vector2 v_curResoAspectRatio = Utils.GetAspectRatio(Screen.width, Screen.height);
            curResoEdges = null;
            // Vector2.Equals compares exactly, so the entry's aspectRatio must match the value
            // GetAspectRatio returns for this screen.
            curResoEdges = list_resEdges.Find(delegate (ResolutionEdges res) { return res.aspectRatio.Equals(v_curResoAspectRatio); });

            if (curResoEdges == null)
            {
                curResoEdges = ref_defaultReso;
            }

            float f_fingerPos = 0;
            // On Windows the mouse x is used while the button is held. On other platforms only a
            // touch in the Began, Moved or Stationary phase counts, and otherwise the position stays 0, which lands
            // left of a positive left edge and sets the cursor to 0.
            if (Application.platform.ToString().StartsWith("Windows") || Application.platform.ToString().StartsWith("windows"))
            {
                f_fingerPos = Input.mousePosition.x;
            }
            else if (Input.touchCount > 0)
            {
                if (Input.GetTouch(0).phase == TouchPhase.Moved || Input.GetTouch(0).phase == TouchPhase.Stationary || Input.GetTouch(0).phase == TouchPhase.Began)
                {
                    f_fingerPos = Input.GetTouch(0).position.x;
                    Debug.LogError("Finger pos: " + f_fingerPos);
                }
            }

            // In layout 2 the edges depend on which side shows a half-size curve.
            if(ref_layoutManager.i_currentLayout.Equals(2))
            {
                bool b_leftIsSide = false;
                bool[] b_halfCurvesPos = ref_layoutManager.GetHalfCurvesPositions();
                bool b_leftIsHalf = b_halfCurvesPos[0];
                bool b_rightIsHalf = b_halfCurvesPos[1];

                // The left edge moves to leftEdgePercentRightSide only when the left side is not
                // half and the right side is.
                if(!b_leftIsHalf && b_rightIsHalf)
                {
                    b_leftIsSide = true;
                }

                f_leftEdge = ((float)Screen.width * (b_leftIsSide ? curResoEdges.leftEdgePercentRightSide : curResoEdges.leftEdgePercent)) * 0.01f;
                // The right edge is rightEdgePercentHalf when the left side is half; otherwise it
                // is rightEdgePercentRightSide.
                f_rightEdge = ((float)Screen.width * (b_leftIsHalf ? curResoEdges.rightEdgePercentHalf : curResoEdges.rightEdgePercentRightSide)) * 0.01f;
                if (f_fingerPos > f_leftEdge && f_fingerPos < f_rightEdge)
                {
                    // Example: a 1000 px screen with edges at 25 and 77.5 percent gives 250 and
                    // 775 px. A pointer at 500 gives (500-250)/525 ≈ 0.476, and a pointer at 260
                    // gives ≈ 0.019, which snaps to 0.
                    curNormValue = Mathf.InverseLerp(f_leftEdge, f_rightEdge, f_fingerPos);
                    if (curNormValue < f_leftSnapRange)
                    {
                        curNormValue = 0f;
                    }
                    else if (curNormValue > 1f - f_rightSnapRange)
                    {
                        curNormValue = 1f;
                    }
                }
                else if (f_fingerPos < f_leftEdge)
                {
                    curNormValue = 0f;
                }
                else if (!b_leftIsHalf && !b_rightIsHalf)
                {
                    // When neither side is half, a pointer beyond the inner right edge is checked
                    // against the wider rightEdgePercent. Between the two edges the value stays
                    // unchanged.
                    f_rightEdge = ((float)Screen.width * curResoEdges.rightEdgePercent) * 0.01f;
                    if (f_fingerPos > f_rightEdge)
                    {
                        curNormValue = 1f;
                    }
                }
                else if (f_fingerPos > f_rightEdge)
                {
                    curNormValue = 1f;
                }
            }
            else
            {
                // In other layouts the fixed leftEdgePercent and rightEdgePercent apply.
                f_leftEdge = ((float)Screen.width * curResoEdges.leftEdgePercent) * 0.01f;
                f_rightEdge = ((float)Screen.width * curResoEdges.rightEdgePercent) * 0.01f;
                if (f_fingerPos > f_leftEdge && f_fingerPos < f_rightEdge)
                {
                    curNormValue = Mathf.InverseLerp(f_leftEdge, f_rightEdge, f_fingerPos);
                    if (curNormValue < f_leftSnapRange)
                    {
                        curNormValue = 0f;
                    }
                    else if (curNormValue > 1f - f_rightSnapRange)
                    {
                        curNormValue = 1f;
                    }
                }
                else if (f_fingerPos < f_leftEdge)
                {
                    curNormValue = 0f;
                }
                else if (f_fingerPos > f_rightEdge)
                {
                    curNormValue = 1f;
                }
            }

            // A pointer exactly on an edge matches no branch, so the previous curNormValue is
            // written again.
            sli_freeze.value = curNormValue;
        }
    }

    /// <summary>
    /// Reverses OnEnable: it raises the mode event with -1000000, resets the time scale to 1,
    /// clears the static flag and raises a curve reset.
    /// </summary>
    public void OnDisable()
    {
        EventSystemExtension.TriggerChangeTrendCursorMode(-1000000);
        EventSystemExtension.TriggerChangeTimeScale(1);
        b_freezeIsActive = false;
        EventSystemExtension.TriggerResetCurves();
    }

    public void OnEnable()
    {
        if (!ref_layoutManager)
        {
            ref_layoutManager = FindObjectOfType<LayoutManager>();
        }

        // If both sides are half, the left slider wins. In layouts other than 2 the full slider is
        // always used. Exactly one of the three slider objects stays active.
        if (ref_layoutManager.i_currentLayout.Equals(2))
        {
            bool[] b_halfCurvesPos = ref_layoutManager.GetHalfCurvesPositions();
            bool b_leftIsHalf = b_halfCurvesPos[0];
            bool b_rightIsHalf = b_halfCurvesPos[1];

            if (b_leftIsHalf)
            {
                sli_left.gameObject.SetActive(true);
                sli_full.gameObject.SetActive(false);
                sli_right.gameObject.SetActive(false);
                sli_freeze = sli_left;
            }
            else if (b_rightIsHalf)
            {
                sli_right.gameObject.SetActive(true);
                sli_left.gameObject.SetActive(false);
                sli_full.gameObject.SetActive(false);
                sli_freeze = sli_right;
            }
            else
            {
                sli_full.gameObject.SetActive(true);
                sli_left.gameObject.SetActive(false);
                sli_right.gameObject.SetActive(false);
                sli_freeze = sli_full;
            }
        }
        else
        {
            sli_full.gameObject.SetActive(true);
            sli_left.gameObject.SetActive(false);
            sli_right.gameObject.SetActive(false);
            sli_freeze = sli_full;
        }
        // The flag is set and the events are raised only after sli_freeze is chosen.
        b_freezeIsActive = true;
        EventSystemExtension.TriggerChangeTrendCursorMode(0);
        EventSystemExtension.TriggerChangeTimeScale(1);
    }

    /// <summary>
    /// The value is applied 0.01 s later through Invoke by method name, so renaming AdjustSlider
    /// breaks this. Only the last value before the call fires is kept in f_pendingSliderValue.
    /// </summary>
    public void EditSlider(float value)
    {
        f_pendingSliderValue = value;
        Invoke("AdjustSlider", 0.01f);
    }

    public void AdjustSlider()
    {
        // Writes to whichever slider sli_freeze points at when the delayed call runs, which may
        // differ from the active one when EditSlider was called.
        sli_freeze.value = f_pendingSliderValue;
    }

    public void OnValueChanged(float value)
    {
        // Forwards every slider change, including those made by input in Update, to the static
        // listeners (the trend panels shown, if any).
        onUpdateTrendCursor?.Invoke(value);
    }
}
