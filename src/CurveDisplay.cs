using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Live waveform panel for one curve buffer, drawn as a sweep into the field's RawImage. It
/// rebuilds its axes and labels whenever the buffer's scale maximum changes.
/// </summary>
public class CurveDisplay : MonoBehaviour, IGraphicPanel
{
    /// <summary>
    /// 4 minus this is the number of half-pixel-offset passes per line; set from the measured
    /// performance (PerformanceSetter).
    /// </summary>
    public static int curCurveQuality;

	//Set through parent
    public LayoutManager myLayoutManager;
    public bool halfSize;
    public bool bCanShowTriggerTri;
    RectTransform myRectTransform;
    float currentScale;
    List<RectTransform> labels;

	//Curve Data (changes regularily)
	public CurveBuffer MyCurveBuffer;

    //Camera, Rendertexture
    RenderTexture myRenderTexture;
    Camera myCamera;

    float myHeight;
    float myWidth;

    //Axis Data
    Vector3 topleft;                //Keep for all changes (calculated in CalcValues())
    Vector3 bottomright;            //Keep for all changes (calculated in CalcValues())
    float rightLineX;               //Keep for all changes (calculated in CalcValues())
    float baseLineY;                //Keep for all changes (calculated in CalcValues())
    float xAxisPosY;
    int yAxisLines;
    float yAxisDelta;               //Keep for all changes (calculated in CalcValues())
    int xAxisLines;                 //is changed during runtime (calculated in CalcValues())
    float xAxisDelta;               //is changed during runtime (calculated in CalcValues())
    float axisLineLength;           //Keep for all changes (calculated in CalcValues())
    Vector3 zero;                   //Keep for all changes (calculated in CalcValues())
    Vector3 curveXScale;            //is changed during runtime (calculated in CalcValues())
    Vector3 curveYScale;            //is changed during runtime (calculated in CalcValues())
    List<Vector3> curvePoints = new List<Vector3>();    //texture pixels of the available samples (calculated in Refresh())

    /// <summary>
    /// The argument is unused; values are re-read from the curve buffer.
    /// </summary>
    public void ChangeTimeScale( float nTimeScale)
    {
		if( MyCurveBuffer != null )
		{
	        CalcValues();
	        CreateLabels();
		}
    }

    /// <summary>
    /// updates the curve objects - if new data has been delivered to buffer classes
    /// </summary>
    private void Update()
    {
        Refresh();
    }

    /// <summary>
    /// destroys the created label objects
    /// </summary>
    private void DeleteLabels()
    {
        if (labels != null)
        {
            foreach (RectTransform r in labels)
            {
                Destroy(r.gameObject);
            }

            labels = null;
        }
    }

    /// <summary>
    /// creates labels that are rendered later on
    /// </summary>
    private void CreateLabels()
    {
        DeleteLabels();

        labels = new List<RectTransform>();

        //Name Label
        RectTransform label = CreateLabel(myLayoutManager.Curve_NameYAxis, myLayoutManager.PositionCurveName_TL, AnchorPos.TL);
        label.GetComponent<Text>().text = MyCurveBuffer.DisplayName;
        labels.Add(label);

        //Unit Label - could also be used for Y column name
        label = CreateLabel(myLayoutManager.Curve_UnitYAxis, myLayoutManager.PositionCurveUnitY_TL, AnchorPos.TL);
        label.GetComponent<Text>().text = MyCurveBuffer.DisplayUnit;
        labels.Add(label);

        //X Unit Label - could also be used for X column name
        label = CreateLabel(myLayoutManager.Curve_UnitXAxis, new Vector2(myLayoutManager.PositionCurveUnitX_BR.x, myLayoutManager.PositionCurveUnitX_BR.y + xAxisPosY), AnchorPos.BR);
        labels.Add(label);
        
        // creates the number values for the x axis
        for ( int i = 0; i < xAxisLines; i+=MyCurveBuffer.TimeLabelsEvery)
        {
            if( i > 0 ) // skip first/0 value
            {
                label = CreateLabel(myLayoutManager.Curve_LabelXAxis, new Vector2(topleft.x + i*xAxisDelta, xAxisPosY - myLayoutManager.DeltaCurveLabelX), AnchorPos.BL);
                label.GetComponent<Text>().text = "" + Mathf.RoundToInt(i*MyCurveBuffer.TimeScale/(float)(xAxisLines - 1));
                labels.Add(label);
            }
        }

        // creates the number values for the y axis
        ScaleDefinition scale = MyCurveBuffer.Scales[MyCurveBuffer.ActiveScale];
        for (int i = 0; i < scale.ScaleLabels.Length; i++)
        {
            label = CreateLabel(myLayoutManager.Curve_LabelYAxis, new Vector2(topleft.x - myLayoutManager.DeltaCurveLabelY, xAxisPosY + scale.ScaleLabels[i] * curveYScale.y), AnchorPos.BL);
            label.GetComponent<Text>().text = string.Empty + scale.ScaleLabels[i];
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

        //We need to keep it like this to make it editor friendly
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
    /// Creates the Image Objects where the curves, as well as the X and Y axis will be drawn into
    /// </summary>
    public void Startup()
    {
        myRectTransform = this.transform.GetComponent<RectTransform>();

		//Curve data setup
		currentScale = MyCurveBuffer.GetScaleMax();
        CalcValues();
        CreateLabels();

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

        myRenderTexture = new RenderTexture(textureWidth, textureHeight, 0);
        myRenderTexture.useMipMap = true;
        myRenderTexture.autoGenerateMips = true;
        myRenderTexture.filterMode = FilterMode.Trilinear;
        myRenderTexture.anisoLevel = 8;

        myCamera = this.gameObject.GetComponent<Camera>();
        if( myCamera == null )
        {
            myCamera = this.gameObject.AddComponent<Camera>();
        }
            
        myCamera.cullingMask = 0;
        myCamera.clearFlags = CameraClearFlags.SolidColor;
        myCamera.backgroundColor = new Color(.5f, .5f, .5f, 0.01f);
        myCamera.targetTexture = myRenderTexture;
        myCamera.Render();

        RawImage image = this.gameObject.GetComponent <RawImage>();
        if (image == null)
        {
            image = this.gameObject.AddComponent<RawImage>();
        }

        image.color = new Color(1f, 1f, 1f, 1f);
        image.texture = myRenderTexture;
        image.uvRect = new Rect(0f, 0f, (float)displayWidth * (1f / (float)textureWidth), ((float)displayHeight * (1f / (float)textureHeight)));
    }

    private void OnDestroy()
    {
        Shutdown     ();
    }

    /// <summary>
    /// The render texture is released before it is destroyed. The component then removes itself,
    /// which also triggers OnDestroy and a second, null-guarded pass.
    /// </summary>
    public void Shutdown()
    {
        DeleteLabels();

        //if texture exists 
        if(myRenderTexture != null)
        {
            myRenderTexture.Release();
            Destroy(myRenderTexture);
        }

        //if camera exists
        if(myCamera != null)
        {
            Destroy (myCamera);
            myCamera = null;
        }

        //Destroy self
        Destroy(this);
    }

    /// <summary>
    /// Checks if there are any changes in the curve data
    /// </summary>
	public void Refresh()
	{
		// Compares floats exactly, so any change in the maximum rebuilds the labels.
		if( MyCurveBuffer.GetScaleMax() != currentScale )
		{
			currentScale = MyCurveBuffer.GetScaleMax();
			CalcValues();
			CreateLabels();
		}

		curvePoints.Clear();
		for (int i = 0; i < MyCurveBuffer.availableSamples; i++)
		{
			curvePoints.Add(zero + MyCurveBuffer.bufferPositions[i] * curveXScale + MyCurveBuffer.bufferValues[i] * curveYScale);
		}
    }

    /// <summary>
    /// Draws axes, scale markers, extra lines and the sweep into the render texture in pixel
    /// coordinates. The segment into the write head is left out, so a gap parts the new sweep from
    /// the old one.
    /// </summary>
    private void OnPostRender()
    {
        int passes = 4 - curCurveQuality;
        GL.PushMatrix();
        myLayoutManager.LineMaterial.SetPass(0);
        GL.LoadPixelMatrix();
        GL.Begin(GL.LINES);

        GL.Color(Color.white);
        GL.Vertex(new Vector3(topleft.x, xAxisPosY, 0f));
        GL.Vertex(new Vector3(rightLineX, xAxisPosY, 0f));
        GL.Vertex(new Vector3(topleft.x, topleft.y, 0f));
        GL.Vertex(new Vector3(topleft.x, baseLineY, 0f));
        for (int i = 0; i < xAxisLines; i++)
        {
            GL.Vertex(new Vector3(topleft.x + i * xAxisDelta, xAxisPosY, 0f));
            GL.Vertex(new Vector3(topleft.x + i * xAxisDelta, xAxisPosY - axisLineLength, 0f));
        }
        foreach (float marker in MyCurveBuffer.Scales[MyCurveBuffer.ActiveScale].ScaleMarkerPositions)
        {
            GL.Vertex(new Vector3(topleft.x, xAxisPosY + marker * curveYScale.y, 0f));
            GL.Vertex(new Vector3(topleft.x - axisLineLength, xAxisPosY + marker * curveYScale.y, 0f));
        }

        if (MyCurveBuffer.AdditionalLines != null)
        {
            foreach (AdditionalLine AL in MyCurveBuffer.AdditionalLines)
            {
                float value = AL.yValue;
                if (VentilatorLogic.Instance.SingletonsModeManager.IsParamActive(AL.id))
                {
                    float.TryParse(VentilatorLogic.Instance.SingletonsModeManager.ReturnNewValue(AL.id), out value);
                }
                GL.Color(AL.lineColor);
                GL.Vertex(new Vector3(topleft.x, xAxisPosY + value * curveYScale.y, 0f));
                GL.Vertex(new Vector3(rightLineX, xAxisPosY + value * curveYScale.y, 0f));
            }
        }

        // Curves are not drawn at time scales of 5.5 or above.
        if (Time.timeScale < 5.5f)
        {
            GL.Color(MyCurveBuffer.CurveColor);
            for (int i = 1; i < curvePoints.Count; i++)
            {
                if (i == MyCurveBuffer.currentSamplePosition)
                {
                    continue;
                }
                for (int ii = 0; ii < passes; ii++)
                {
                    Vector3 offset = new Vector3(0f, ii * 0.5f, 0f);
                    GL.Vertex(curvePoints[i - 1] + offset);
                    GL.Vertex(curvePoints[i] + offset);
                }
            }
        }

        GL.End();
        GL.PopMatrix();
    }

    /// <summary>
    /// calculate the view of the axis as well as the place they are displayed
    /// </summary>
	private void CalcValues()
	{
        //window dimensions
        myHeight = myRectTransform.rect.height;
        myWidth = myRectTransform.rect.width;

        // get window dimensions
        topleft = new Vector3(myLayoutManager.PositionCurveTopLeft_TL.x, myHeight - myLayoutManager.PositionCurveTopLeft_TL.y, 1f);
        bottomright = new Vector3(myWidth - myLayoutManager.PositionCurveBottomRight_BR.x, myLayoutManager.PositionCurveBottomRight_BR.y, 1f);
        rightLineX = bottomright.x - myLayoutManager.ExtraDrawWidth;
        baseLineY = bottomright.y + myLayoutManager.ExtraDrawHeight;

        // The x axis sits where 0 falls: on the base line, in the middle for Symmetric, or at the
        // negative part's share of the height for PositiveNegative (MinScale is negative).
        float zeroShare = MyCurveBuffer.myCurveScaleType == CurveScaleType.Symmetric ? 0.5f
            : MyCurveBuffer.myCurveScaleType == CurveScaleType.PositiveNegative ? MyCurveBuffer.GetNegativeScaleMax() / (MyCurveBuffer.GetNegativeScaleMax() - MyCurveBuffer.GetScaleMax()) : 0f;
        xAxisPosY = baseLineY + zeroShare * (topleft.y - baseLineY);

        //x and y scales 
        yAxisDelta = (topleft.y - xAxisPosY) / (float)(yAxisLines - 1);
		// One more line than divisions, so both ends of the time range get a tick.
		xAxisLines = MyCurveBuffer.TimeDivisions + 1;
        xAxisDelta = (rightLineX - topleft.x) / (float)xAxisLines;


        axisLineLength = myLayoutManager.AxisLineLength;
        //Curve Data
        zero = new Vector3(topleft.x, xAxisPosY, 0f);

        curveXScale = new Vector3( (float)(xAxisLines-1) * (rightLineX - topleft.x)/(float)xAxisLines , 0f, 0f);
		// Divides by the buffer's scale maximum; a zero maximum gives an infinite scale.
		curveYScale = new Vector3( 0f, (topleft.y - xAxisPosY)/MyCurveBuffer.GetScaleMax(), 0f );
    }
}
