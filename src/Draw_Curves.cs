/*
 * Plots a scrolling line graph with immediate-mode GL in OnPostRender, so it must sit on a camera.
 * DrawValue stores a scaled value in the slot for the elapsed time; OnPostRender draws axes and
 * curve in the container's world space and wraps to slot 0 when the last slot fills. Enable
 * restarts the sweep, and nothing is drawn before Enable and a first DrawValue.
 */
using UnityEngine;

public class Draw_Curves : MonoBehaviour
{


    public Material lineMaterial;
    public RectTransform container;

    public Vector2 topLeft;
    public Vector2 size;

    public string id;

    public float axisMarkerLength;
    public float xAxisPosition;
    public float yAxisMarkerDist;
    public int yAxisMarkerNum;
    public float xAxisMarkerDist;
    public int xAxisMarkerNum;

    public float visibleTimeInterval;
    public int curveXResolution;
    public float curveValueOffset;
    public float curveValueScale;
    public float curveTimeScale;

    public float scaleFactor = 2.0f;

    public Color curveColor;

    private bool isEnabled;

    private float curveTime;
    private float curveSinusTime;

    bool hasFullRow;
    int curveValuePosition;
    float valueXScale;
    float[] values;

    private float curValue;

    public bool testCurve = false;


    private void Start()
    {
        values = new float[curveXResolution];
        // Width of one slot: the span of the x markers spread over the slots, e.g. 11 markers 10
        // apart and 100 slots give 1 unit per slot.
        valueXScale = xAxisMarkerDist * (xAxisMarkerNum - 1) / curveXResolution;
    }


    public void Enable()
    {
        isEnabled = true;
        curveTime = 0.0f;
        hasFullRow = false;
        curveValuePosition = 0;
        curveSinusTime = 0;
    }

    public void Disable()
    {
        isEnabled = false;
    }

    public void DrawValue(float nVal)
    {
        testCurve = true;
        curveTime += Time.deltaTime;
        curveSinusTime += Time.deltaTime * curveTimeScale;

        // Slot from elapsed time: with visibleTimeInterval 5 and 100 slots, 1.23 s gives slot 24,
        // clamped to the last slot.
        int newValuePosition = Mathf.Min(Mathf.FloorToInt(curveTime / visibleTimeInterval * curveXResolution), curveXResolution - 1);

        float value = nVal * scaleFactor;

        // Fills every slot skipped since the last call with the same value, so low frame rates
        // leave no gaps; slot 0 is written only on wraparound.
        while (newValuePosition > curveValuePosition)
        {
            curveValuePosition++;
            values[curveValuePosition] = value;
        }

        curValue = value;
    }

    void OnPostRender()
    {
        if (isEnabled && testCurve)
        {
            Vector3 rightDir = container.transform.right * container.transform.lossyScale.x;
            Vector3 upDir = container.transform.up * container.transform.lossyScale.y;

            Vector3 topLeftWorld = container.transform.position + (topLeft.x * rightDir) + (topLeft.y * upDir);

            //Draw axes BEGIN
            lineMaterial.SetPass(0);
            GL.Begin(GL.LINES);
            GL.Color(Color.white);

            //Vertical axis and end line
            GL.Vertex(topLeftWorld);
            GL.Vertex(topLeftWorld + size.y * upDir);

            //Horizontal axis and end line
            GL.Vertex(topLeftWorld + xAxisPosition * upDir);
            GL.Vertex(topLeftWorld + xAxisPosition * upDir + size.x * rightDir);

            //Vertical axis makers
            for (int i = 0; i < yAxisMarkerNum; i++)
            {
                GL.Vertex(topLeftWorld - yAxisMarkerDist * i * upDir);
                GL.Vertex(topLeftWorld - yAxisMarkerDist * i * upDir - axisMarkerLength * rightDir);
            }

            //Horizontal axis makers
            for (int i = 0; i < xAxisMarkerNum; i++)
            {
                GL.Vertex(topLeftWorld + xAxisMarkerDist * i * rightDir + xAxisPosition * upDir);
                GL.Vertex(topLeftWorld + xAxisMarkerDist * i * rightDir - axisMarkerLength * upDir + xAxisPosition * upDir);
            }

            //Draw axes END


            //DrawCurve
            GL.Color(curveColor);

            for (int i = 0; i < curveXResolution - 1; i++)
            {

                // Before the first wrap only segments behind the write position are drawn;
                // afterwards all except the segment starting there, leaving a gap between new and
                // old data.
                if (i < curveValuePosition || (hasFullRow && i != curveValuePosition))
                {

                    GL.Vertex(topLeftWorld + (i * valueXScale * rightDir) + (xAxisPosition + values[i]) * upDir);
                    GL.Vertex(topLeftWorld + ((i + 1) * valueXScale * rightDir) + (xAxisPosition + values[i+1]) * upDir);
                }
            }

            GL.End();

            // After the last slot, time restarts and slot 0 takes the latest value so the new pass
            // continues from it.
            if (curveValuePosition >= curveXResolution - 1)
            {
                curveTime = 0.0f;
                curveValuePosition = 0;
                values[curveValuePosition] = curValue;
                hasFullRow = true;
            }
        }
    }

}
