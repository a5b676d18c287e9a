using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Builds an empty trend frame: axes drawn into a render texture by a camera with nothing to cull,
/// plus per-parameter name, unit and minute labels. Call CreateEmptyTrendUI before the first
/// render, since OnPostRender reads the layout manager and axis values it sets.
/// </summary>
public class EmptyTrendUI : MonoBehaviour {

    [SerializeField]
    public List<Color> OrderedValueColors;

    float yScaleDivisions = 2f;
    public float timeRange = 3600f;

    float heightDivisor = 1f;
    float widthDivisor = 1f;
    public Text TimeLabel;

	LayoutManager myLayoutManager; 
    protected ParamFacade[] ParamFacades;

	RectTransform myRectTransform;
	protected float currentScale;
	RenderTexture myRenderTexture;
	Camera myCamera;

	float YAxisTop;
	float YAxisBottom;

	float myHeight;
	float myWidth;

	protected Vector3 topleft; 
	Vector3 bottomright;
	float rightLineX;
	float baseLineY;
	protected float xAxisPosY;
	int yAxisLines;
	float yAxisDelta;
	int xAxisLines;
	float xAxisDelta;
	float axisLineLength;
	Vector3 zero;
	protected Vector3 curveXScale;
	protected Vector3 curveYScale;

	protected List<RectTransform> labels;

	/// <summary>
	/// The layout manager may also be fetched in CreateEmptyTrendUI, because that can run before
	/// Start when the panel is built and filled in the same frame.
	/// </summary>
	private void Start()
	{
		myLayoutManager = FindObjectOfType<LayoutManager>();
	}

    /// <summary>
    /// Creates the Trend UI
    /// </summary>
	public void CreateEmptyTrendUI( ParamFacade[] paramFacades )
	{
		this.ParamFacades = paramFacades;

        if (myLayoutManager == null)
        {
            myLayoutManager = FindObjectOfType<LayoutManager>();
        }

		// Startup already calls CalcValues, so this second call only recomputes the same axis
		// values.
		Startup();
        CalcValues();
	}

    /// <summary>
    /// Updates the current time to the time label
    /// </summary>
    private void Update()
    {
        if (TimeLabel != null)
        {
            DateTime time = DateTime.Now;
            TimeLabel.text = time.ToString("HH:mm");
        } 
    }
		
	/// <summary>
	/// Runs after this object's camera renders, drawing straight into its target texture in pixel
	/// coordinates. Axis values stay zero until CalcValues has run, so every line collapses to the
	/// origin before then.
	/// </summary>
	protected virtual void OnPostRender()
	{
        GL.PushMatrix();

        myLayoutManager.LineMaterial.SetPass(0);
        GL.LoadPixelMatrix();
        GL.Begin(GL.LINES);

        //X Axis
        GL.Color(Color.white);
        GL.Vertex(new Vector3(topleft.x, xAxisPosY, 0f));            //Main Base Line
        GL.Vertex(new Vector3(bottomright.x, xAxisPosY, 0f));

            // Ticks start at the left edge and stop one step short of rightLineX, because the
            // delta divides the width by the line count rather than by the gaps.
            for( int i = 0; i < xAxisLines; ++i )
		    {
			    GL.Vertex(new Vector3(topleft.x + i*xAxisDelta, xAxisPosY, 0f));         //Axis Lines
			    GL.Vertex(new Vector3(topleft.x + i*xAxisDelta, xAxisPosY -  axisLineLength, 0f));
		    }

        //Y Axis
        GL.Color(Color.white);
        GL.Vertex(topleft);                                //Main Y Axis Line
        GL.Vertex(new Vector3(topleft.x, xAxisPosY, 0f));

            // With 3 lines the ticks sit at the baseline, the middle and topleft.y, as the delta
            // divides by lines minus one.
            for (int i = 0; i < yAxisLines; ++i)
		    {
			    GL.Vertex(new Vector3(topleft.x, xAxisPosY + i*yAxisDelta, 0f));
			    GL.Vertex(new Vector3(topleft.x  - axisLineLength, xAxisPosY + i*yAxisDelta, 0f));
		    }

	    GL.End();
	    GL.PopMatrix();
	}

    /// <summary>
    /// Creates the Image Objects where the curves, as well as the X and Y axis will be drawn into
    /// </summary>
	public void Startup()
	{
		myRectTransform = this.transform.GetComponent<RectTransform>();
		CalcValues();

		CreateLabels();

		// Texture sides are the next power of two at or above the display size. For a width of
		// 700, that gives 1024.
		int displayWidth = Mathf.FloorToInt(myRectTransform.rect.width);
		int displayHeight = Mathf.FloorToInt(myRectTransform.rect.height);

		//calc texture size
		int textureWidth = 1;
		int textureHeight = 1;

		int i = 0;

		while( (int)(Mathf.Pow(2, i)) < displayWidth )
		{
		    ++i;
		    textureWidth = (int)(Mathf.Pow(2, i));
		}

		i = 0;
		while( (int)(Mathf.Pow(2, i)) < displayHeight )
		{
		    ++i;
		    textureHeight = (int)(Mathf.Pow(2, i));
		}

        //unity camera render texture solution 
		myRenderTexture = new RenderTexture(textureWidth, textureHeight, 0);
        myRenderTexture.useMipMap = true;
        myRenderTexture.autoGenerateMips = true;
        myRenderTexture.filterMode = FilterMode.Trilinear;
        myRenderTexture.anisoLevel = 8;

		myCamera = this.gameObject.GetComponent<Camera>();
		// Reuses an existing camera so repeated Startup calls do not stack cameras. A culling mask
		// of 0 means only the GL lines from OnPostRender reach the texture.
		if( myCamera == null )
        {
			myCamera = this.gameObject.AddComponent<Camera>();
		}

		myCamera.cullingMask = 0;
		myCamera.clearFlags = CameraClearFlags.SolidColor;
		// Nearly transparent grey clear colour, so the panel behind shows through except where
		// lines are drawn.
		myCamera.backgroundColor = new Color(.5f, .5f, .5f, 0.01f);
		myCamera.targetTexture = myRenderTexture;
		myCamera.Render();

		//Unity-own analog to setting the mesh renderer - grap the image component and display the render texture final solution
        RawImage image = this.gameObject.GetComponent <RawImage>();

        if (image == null)
        {
            image = this.gameObject.AddComponent<RawImage>();
		}

		image.color = new Color(1f, 1f, 1f, 1f);
		image.texture = myRenderTexture;
		// Shows only the used part of the power-of-two texture. For a width of 700 on 1024, u
		// spans 0 to about 0.68.
		image.uvRect = new Rect(0f, 0f, (float)displayWidth * (1f / (float)textureWidth), ((float)displayHeight * (1f / (float)textureHeight)));
	}

    /// <summary>
    /// calculates the x and y values out of the given parameters
    /// </summary>
	protected void CalcValues()
	{
		myHeight = myRectTransform.rect.height;
		myWidth = myRectTransform.rect.width;

        // get window dimensions
		topleft = new Vector3(myLayoutManager.PositionCurveTopLeft_TL.x, myHeight - myLayoutManager.PositionCurveTopLeft_TL.y, 1f);
        YAxisTop = myHeight - myLayoutManager.PositionCurveTopLeft_TL.y;
		bottomright = new Vector3(myWidth - myLayoutManager.PositionCurveBottomRight_BR.x, myLayoutManager.PositionCurveBottomRight_BR.y, 1f);
		rightLineX = bottomright.x - myLayoutManager.ExtraDrawWidth;
		baseLineY = myLayoutManager.ExtraDrawHeight;

		xAxisPosY = baseLineY;
        YAxisBottom = xAxisPosY;

		yAxisLines = 3;
		// Divides by lines minus one so the top tick lands exactly on topleft.y.
		yAxisDelta = (topleft.y - xAxisPosY) / (float)(yAxisLines - 1);

		xAxisLines = 13;
		xAxisDelta = (rightLineX - topleft.x) / (float)xAxisLines;

		axisLineLength = myLayoutManager.AxisLineLength;

        zero = new Vector3(topleft.x, xAxisPosY, 0f);
		// Pixels per second from the first tick (timeRange ago) to the last tick (now), as the
		// minute labels place them; timeRange defaults to 3600 seconds, or one hour.
		curveXScale = new Vector3( (xAxisLines - 1)*xAxisDelta/timeRange , 0f, 0f);
		float minValue = 0f;
		float maxValue = 1f;
		// The y scale maps a fixed value range of 0 to 1 onto the full axis height.
		float max = maxValue - minValue;
		curveYScale = new Vector3( 0f, (topleft.y - xAxisPosY)/max, 0f );
	}

    /// <summary>
    /// Destroys all labels
    /// </summary>
	private void DeleteLabels()
	{
		if(labels != null)
		{
			foreach(RectTransform r in labels )
			{
				Destroy (r.gameObject);
			}

			labels = null;
		}
	}

    /// <summary>
    /// creates the labels for the axis as well as the name of the parameter
    /// </summary>
	protected void CreateLabels()
	{
		DeleteLabels();

		labels = new List<RectTransform>();

        RectTransform label;
        List<string> units = new List<string>();

        //all names are set, all labels are created and drawn
        for (int i = 0; i < ParamFacades.Length; i++)
        {
            if (ParamFacades[i].Label != string.Empty)
            {
                // Names are spaced by half the plotting width per index, since yScaleDivisions is
                // 2.
                label = CreateLabel(myLayoutManager.Curve_NameYAxis, new Vector2(myLayoutManager.PositionCurveName_TL.x + i * ((rightLineX - topleft.x) / yScaleDivisions), myLayoutManager.PositionCurveName_TL.y), AnchorPos.TL);
                label.GetComponent<Text>().text = ParamFacades[i].Label + " : ---";
                label.GetComponent<Text>().color = OrderedValueColors[i];
                labels.Add(label);

                label.GetComponent<Text>().color = OrderedValueColors[i];
                labels.Add(label);

                units.Add(ParamFacades[i].Unit);

                // Units are judged once, when the last parameter is reached. The list then holds
                // one entry per labelled parameter.
                if (i == (ParamFacades.Length - 1))
                {
                    //are all the same unit types or is each unit unique
                    bool isSameUnit = true;

                    foreach (string unit in units)
                    {
                        if (unit != units[0])
                        {
                            isSameUnit = false;
                        }
                    }

                    if (isSameUnit)
                    {
                        label = CreateLabel(myLayoutManager.Curve_UnitYAxis, myLayoutManager.PositionCurveUnitY_TL, AnchorPos.TL);
                        label.GetComponent<Text>().text = units[0];
                        labels.Add(label);
                    }
                    else
                    {
                        // Indexes units by the number of collected units, one per labelled
                        // parameter.
                        for (int j = 0; j < units.Count; j++)
                        {
                            label = CreateLabel(myLayoutManager.Curve_UnitYAxis, myLayoutManager.PositionCurveUnitY_TL, AnchorPos.TL);
                            label.GetComponent<Text>().text = units[j];
                            label.GetComponent<Text>().color = OrderedValueColors[j];
                            labels.Add(label);
                        }
                    }
                }
            }
        }

		label = CreateLabel(myLayoutManager.Curve_UnitXAxis, new Vector2(myLayoutManager.PositionCurveUnitX_BR.x, myLayoutManager.PositionCurveUnitX_BR.y + xAxisPosY), AnchorPos.BR);
		label.GetComponent<Text>().text = "min";
		labels.Add(label);

        // creates the number values for the x axis
        for ( int i = (xAxisLines-2); i >=0 ; i-=2 )
        {
            if( i > 0 ) // skip first/0 value - we use 3...1 instead of 2..0
			{
				label = CreateLabel(myLayoutManager.Curve_LabelXAxis, new Vector2(topleft.x + (i-1)*xAxisDelta, xAxisPosY - myLayoutManager.DeltaCurveLabelX), AnchorPos.BL);
				label.GetComponent<Text>().text = "-" + Mathf.RoundToInt((xAxisLines-i)*timeRange/60f /(xAxisLines - 1));
				labels.Add(label);
			}
		}

        // creates the number values for the y axis
		for( int i = 0; i < yAxisLines; ++i )  
		{
			label = CreateLabel(myLayoutManager.Curve_LabelYAxis, new Vector2(topleft.x - myLayoutManager.DeltaCurveLabelY, xAxisPosY + i*yAxisDelta), AnchorPos.BL);
			// currentScale is the trend's y maximum (set by TrendUI); an empty trend reads 0.
			label.GetComponent<Text>().text = "" + Mathf.RoundToInt(i*currentScale/(float)(yAxisLines - 1));
			labels.Add(label);
		}
	}

    /// <summary>
    /// creates the label itself
    /// </summary>
	private RectTransform CreateLabel( RectTransform orig, Vector2 pos, AnchorPos ap )
	{
        RectTransform rt = Instantiate<RectTransform>( orig );

		rt.SetParent(myRectTransform);

		rt.localPosition = Vector3.zero;
		rt.localRotation = Quaternion.identity;
		rt.localScale = Vector3.one;

		switch( ap )
		{
		case AnchorPos.TL:
			rt.anchoredPosition = new Vector2(pos.x, -pos.y);
			break;
		case AnchorPos.TR:
			rt.anchoredPosition = new Vector2(myRectTransform.rect.width - pos.x, -pos.y);
			break;
		case AnchorPos.BL:
			rt.anchoredPosition = new Vector2(pos.x, -myRectTransform.rect.height + pos.y);
			break;
		case AnchorPos.BR:
			rt.anchoredPosition = new Vector2(myRectTransform.rect.width - pos.x, -myRectTransform.rect.height + pos.y);
			break;
		}

        return rt;
    }
		
    /// <summary>
    /// takes a width in display units and calculates the respective width in pixels
    /// </summary>
	private float ConvertWidthToPxPerUnit(float x)
	{
		if( myRectTransform != null )
		{
			float totalPx = rightLineX - topleft.x;
			float pxPerUnit = totalPx/widthDivisor;
			float px = x*pxPerUnit;
			return px;
		}

		return 0f;
	}

    /// <summary>
    /// takes a height in display units and calculates the respective height in pixels
    /// </summary>
    private float ConvertHeightToPxPerUnit(float y)
	{
		if( myRectTransform != null )
		{
			float totalPx = YAxisTop - YAxisBottom;
			float pxPerUnit = totalPx/heightDivisor;
			float px = y*pxPerUnit;
			return px;
		}

		return 0f;
	}
}
