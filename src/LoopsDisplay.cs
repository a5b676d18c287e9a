/*
 * Draws a loop plot, with the horizontal buffer's values on x and the vertical buffer's on y, into
 * a RenderTexture that a RawImage on the same GameObject shows. Startup caches the RectTransform,
 * computes pixel geometry in CalcValues, builds text labels from that geometry, and sets up a
 * camera that renders no scene objects, so only its clear colour and the GL lines from
 * OnPostRender reach the texture. Update calls Refresh every frame, and Refresh rebuilds geometry
 * and labels only when either buffer's scale maximum changes. Startup must run before the first
 * Update, because CalcValues reads the RectTransform that Startup caches. While the trend cursor
 * is on, OnPostRender stops reading the live buffers and redraws the last captured loop.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.Rendering;
using UnityEngine.UI;


public class LoopsDisplay : MonoBehaviour, IGraphicPanel {

    /// <summary>
    /// Supplies the label templates, offsets, positions and line material used for the layout and
    /// drawing.
    /// </summary>
    public LayoutManager myLayoutManager;
    RectTransform myRectTransform;

    /// <summary>
    /// Scale maxima seen at the last rebuild; Refresh compares them with the buffers' current
    /// values to decide whether to rebuild.
    /// </summary>
    float currentYScale, currentXScale;

    /// <summary>
    /// Label instances made by CreateLabels; set to null by DeleteLabels.
    /// </summary>
    List<RectTransform> labels;
    public CurveBuffer MyVerticalCurveBuffer, MyHorizontalCurveBuffer;
    RenderTexture myRenderTexture;
    Camera myCamera;

    float myHeight, myWidth;

    /// <summary>
    /// Pixel positions with the origin at the bottom-left, matching GL.LoadPixelMatrix, which is
    /// why y values are taken as height minus a top offset.
    /// </summary>
    Vector3 topleft, pressureTopLeft, bottomright;

    float rightLineX, baseLineY, baseLineX, xAxisPosY, yAxisPosX, axisLineLength;

    /// <summary>
    /// zero is the pixel position of the data origin; curveXScale and curveYScale hold pixels per
    /// data unit, so a sample maps to zero + h * curveXScale + v * curveYScale.
    /// </summary>
    Vector3 zero, curveXScale, curveYScale;

    /// <summary>
    /// Set by OnEnableReferenceLoop; the grey reference loop is drawn only while this is true.
    /// </summary>
    bool b_displayReferenceLoop;

    void Update()
	{
        Refresh();
	}

    /// <summary>
    /// Copies stored reference values, date and time from the curve manager into both buffers, but
    /// only when both stored buffers exist and their display names match this panel's buffers. A
    /// name mismatch clears the stored values instead. If the manager holds no stored buffers,
    /// nothing changes and the result depends on values already present. Returns true only when
    /// both buffers hold stored values.
    /// </summary>
    public bool HasStoredBuffer()
    {
        if (myLayoutManager.myCurveManager.ref_storedHorBuffer != null && myLayoutManager.myCurveManager.ref_storedVERBuffer != null)
        {
            if (MyHorizontalCurveBuffer.DisplayName.Equals(myLayoutManager.myCurveManager.ref_storedHorBuffer.DisplayName) && MyVerticalCurveBuffer.DisplayName.Equals(myLayoutManager.myCurveManager.ref_storedVERBuffer.DisplayName))
            {
                MyHorizontalCurveBuffer.storedBufferValues = myLayoutManager.myCurveManager.ref_storedHorBuffer.storedBufferValues;
                MyHorizontalCurveBuffer.storedBufferDate = myLayoutManager.myCurveManager.ref_storedHorBuffer.storedBufferDate;
                MyHorizontalCurveBuffer.storedBufferTime = myLayoutManager.myCurveManager.ref_storedHorBuffer.storedBufferTime;

                MyVerticalCurveBuffer.storedBufferValues = myLayoutManager.myCurveManager.ref_storedVERBuffer.storedBufferValues;
                MyVerticalCurveBuffer.storedBufferDate = myLayoutManager.myCurveManager.ref_storedVERBuffer.storedBufferDate;
                MyVerticalCurveBuffer.storedBufferTime = myLayoutManager.myCurveManager.ref_storedVERBuffer.storedBufferTime;
            }
            else
            {
                // OnPostRender draws the reference loop only when both stored lists are non-null,
                // so clearing them hides a reference taken from a different pair of curves.
                MyVerticalCurveBuffer.storedBufferValues = null;
                MyHorizontalCurveBuffer.storedBufferValues = null;
            }
        }
        return (!(MyVerticalCurveBuffer.storedBufferValues == null) & !(MyHorizontalCurveBuffer.storedBufferValues == null));
    }

    /// <summary>
    /// Date and time are kept only on the vertical buffer; GetDateAndTime reads them back from the
    /// same buffer.
    /// </summary>
    public void SetDateAndTime(string date, string time)
    {
        MyVerticalCurveBuffer.storedBufferDate = date;
        MyVerticalCurveBuffer.storedBufferTime = time;
    }

    public string[] GetDateAndTime()
    {
        return new string[] { MyVerticalCurveBuffer.storedBufferDate, MyVerticalCurveBuffer.storedBufferTime };
    }

    /// <summary>
    /// Sets the save and delete flags on both buffers to opposite values, so turning the loop on
    /// sets save and clears delete, and turning it off does the reverse; b_isVertical tells each
    /// buffer which axis it feeds.
    /// </summary>
    public void OnEnableReferenceLoop(bool toggle)
    {
        b_displayReferenceLoop = toggle;

        MyHorizontalCurveBuffer.b_saveRefBuffer = toggle;
        MyHorizontalCurveBuffer.b_deleteRefBuffer = !toggle;
        MyHorizontalCurveBuffer.b_isVertical = false;

        MyVerticalCurveBuffer.b_saveRefBuffer = toggle;
        MyVerticalCurveBuffer.b_deleteRefBuffer = !toggle;
        MyVerticalCurveBuffer.b_isVertical = true;
    }
	
    /// <summary>
    /// Destroys each label's GameObject and nulls the list, so calling this again, or before any
    /// labels exist, does nothing.
    /// </summary>
    void DeleteLabels()
	{
		if (labels!=null)
		{
			foreach (RectTransform rt in labels)
			{
				Destroy(rt.gameObject);
			}
			labels=null;
		}
	}
	
	/// <summary>
	/// Rebuilds every label from scratch. It must run after CalcValues, because the positions use
	/// bottomright, baseLineY, yAxisPosX, xAxisPosY and the two scale vectors. Curve names go
	/// through LangScript for translation; units are shown as they stand.
	/// </summary>
	void CreateLabels()
	{
		DeleteLabels();
		labels = new List<RectTransform>();

        RectTransform newlabel = CreateLabel(myLayoutManager.Loop_NameYAxis, myLayoutManager.PositionLoopNameY_TL, AnchorPos.TL);
        LangScript l = FindObjectOfType<LangScript>();
        newlabel.GetComponent<Text>().text = l.GetCurveNameTranslation(MyVerticalCurveBuffer.DisplayName);
		labels.Add(newlabel);

        newlabel = CreateLabel(myLayoutManager.Loop_UnitYAxis, myLayoutManager.PositionLoopUnitY_TL, AnchorPos.TL);
        newlabel.GetComponent<Text>().text = MyVerticalCurveBuffer.DisplayUnit;
        labels.Add(newlabel);

        // The axis name sits above its unit label: the name at baseLineY + nameHeight + 0.5 *
        // unitHeight, the unit at baseLineY + unitHeight, both right-aligned against bottomright.x
        // with 15 px of overhang.
        newlabel = CreateLabel(myLayoutManager.Loop_NameXAxis, new Vector2(bottomright.x - myLayoutManager.Loop_NameXAxis.rect.width + 15, baseLineY + myLayoutManager.Loop_NameXAxis.rect.height + myLayoutManager.Loop_UnitXAxis.rect.height * 0.5f), AnchorPos.BL);
        newlabel.GetComponent<Text>().text = l.GetCurveNameTranslation(MyHorizontalCurveBuffer.DisplayName);
        labels.Add(newlabel);
        
		newlabel = CreateLabel(myLayoutManager.Loop_UnitXAxis, new Vector2(bottomright.x - myLayoutManager.Loop_UnitXAxis.rect.width + 15, baseLineY + myLayoutManager.Loop_UnitXAxis.rect.height), AnchorPos.BL);
        newlabel.GetComponent<Text>().text = MyHorizontalCurveBuffer.DisplayUnit;
		labels.Add(newlabel);

		// Each x tick label goes at yAxisPosX + value * pixelsPerUnit; for example, yAxisPosX 100,
		// 2 px per unit and label value 10 give x = 120.
		float fSX = curveXScale.x;
        for (int i = 0; i < MyHorizontalCurveBuffer.Scales[MyHorizontalCurveBuffer.ActiveScale].ScaleLabels.Length; i++)
        {
            newlabel = CreateLabel(myLayoutManager.Loop_LabelXAxis, new Vector2(yAxisPosX + MyHorizontalCurveBuffer.Scales[MyHorizontalCurveBuffer.ActiveScale].ScaleLabels[i] * fSX, baseLineY - myLayoutManager.DeltaLoopLabelX), AnchorPos.BL);
			// Concatenating with string.Empty turns the float into text using default formatting.
			newlabel.GetComponent<Text>().text = string.Empty + MyHorizontalCurveBuffer.Scales[MyHorizontalCurveBuffer.ActiveScale].ScaleLabels[i];
			labels.Add(newlabel);
		}

        float fSY = curveYScale.y;
        for (int i = 0; i < MyVerticalCurveBuffer.Scales[MyVerticalCurveBuffer.ActiveScale].ScaleLabels.Length; i++)
        {
            // Y tick labels are placed DeltaCurveLabelY to the left of the plot's left edge, at
            // the same height as the matching tick mark.
            newlabel = CreateLabel(myLayoutManager.Curve_LabelYAxis, new Vector2(topleft.x - myLayoutManager.DeltaCurveLabelY, xAxisPosY + MyVerticalCurveBuffer.Scales[MyVerticalCurveBuffer.ActiveScale].ScaleLabels[i] * fSY), AnchorPos.BL);
            newlabel.GetComponent<Text>().text = string.Empty + MyVerticalCurveBuffer.Scales[MyVerticalCurveBuffer.ActiveScale].ScaleLabels[i];
            labels.Add(newlabel);
        }
    }
	
	/// <summary>
	/// Clones a template under this panel and turns a corner-relative offset into an
	/// anchoredPosition measured from the top-left with y negative downward. For example, with a
	/// parent height of 300, BL with pos (50, 40) gives (50, -260), and TL with the same pos gives
	/// (50, -40).
	/// </summary>
	RectTransform CreateLabel(RectTransform orig, Vector2 pos, AnchorPos ap)
	{
        RectTransform lab = Instantiate(orig);
		// SetParent keeps world placement by default, so local position, rotation and scale are
		// reset right after.
		lab.SetParent(myRectTransform); 
		lab.localPosition = Vector3.zero;
		lab.localRotation = Quaternion.identity;
		lab.localScale = Vector3.one;
		switch (ap)
		{
			case AnchorPos.TL:
				lab.anchoredPosition = new Vector2(pos.x, -pos.y);
			break; 
			
			case AnchorPos.TR:
				lab.anchoredPosition = new Vector2(myRectTransform.rect.width - pos.x, -pos.y);
			break; 
			
			case AnchorPos.BL:
				lab.anchoredPosition = new Vector2(pos.x, -myRectTransform.rect.height + pos.y);
			break; 
			
			case AnchorPos.BR:
				lab.anchoredPosition = new Vector2(myRectTransform.rect.width - pos.x, -myRectTransform.rect.height + pos.y);
			break; 		
		}
        return lab;
	}
    


    /// <summary>
    /// Call once to set the panel up. The order matters: the scale maxima are cached before
    /// CalcValues, and labels are built only after the geometry exists.
    /// </summary>
    public void Startup()
	{
        EventSystemExtension.ChangeTrendCursorMode.AddListener(IncrementTrendCursorPosition);

        myRectTransform = transform.GetComponent<RectTransform>();
		currentYScale = MyVerticalCurveBuffer.GetScaleMax();
        currentXScale = MyHorizontalCurveBuffer.GetScaleMax();

		CalcValues();
		CreateLabels();
		
		//setup texture
		int width = Mathf.FloorToInt(myRectTransform.rect.width);
		int height = Mathf.FloorToInt(myRectTransform.rect.height);
		int tWidth = 1;
		int tHeight = 1;
		int bitCounter = 0;
		//get the nearest power of 2 for width
		while((1<<bitCounter)<width)
		{
			bitCounter++;
			tWidth = 1<<bitCounter;
		}
		//get the nearest power of 2 for height
		bitCounter=0;
		while((1<<bitCounter)<height)
		{
			bitCounter++;
			tHeight = 1<<bitCounter;
		}
		// No depth buffer is needed for flat lines; mipmaps with trilinear and anisotropic
		// filtering smooth the scaled texture.
		myRenderTexture = new RenderTexture(tWidth, tHeight, 0);
		myRenderTexture.useMipMap = true;
		myRenderTexture.autoGenerateMips = true;
		myRenderTexture.filterMode = FilterMode.Trilinear;
		myRenderTexture.anisoLevel = 8;


        // Reuses an existing Camera or adds one, so calling Startup again does not stack cameras.
        myCamera = gameObject.GetComponent<Camera>();
        if (myCamera == null)
        {
            myCamera = gameObject.AddComponent<Camera>();
        }
        // A culling mask of 0 renders no scene objects, so each frame is just the clear to a
        // nearly transparent grey plus the GL lines drawn in OnPostRender.
        myCamera.cullingMask = 0;
		myCamera.clearFlags = CameraClearFlags.SolidColor;
		myCamera.backgroundColor = new Color(0.5f,0.5f,0.5f, 0.01f);
        myCamera.targetTexture = myRenderTexture;
        
        // Renders once immediately so the texture holds a cleared frame before it is first
        // displayed.
        myCamera.Render();
		
		RawImage myRawImage = gameObject.GetComponent<RawImage>();
        if (myRawImage == null)
        {
            myRawImage = gameObject.AddComponent<RawImage>();
        }
		myRawImage.color = new Color(1,1,1,1);
		myRawImage.texture = myRenderTexture;
		// Crops the texture to the part the rect covers; for example, 300 of 512 pixels gives a U
		// range of about 0.586.
		myRawImage.uvRect = new Rect(0,0,width*1.0f/tWidth,height*1.0f/tHeight);
	}
	
    void OnDestroy()
    {
        // Unsubscribes first, so the cursor event no longer reaches a destroyed component.
        EventSystemExtension.ChangeTrendCursorMode.RemoveListener(IncrementTrendCursorPosition);
        Shutdown();
    }

	/// <summary>
	/// Frees the labels and the render texture, releasing GPU memory before destroying the asset.
	/// </summary>
	public void Shutdown()
	{
        DeleteLabels();
        if (myRenderTexture != null)
        {
            myRenderTexture.Release();
            Destroy(myRenderTexture);
        }
	}
	
	/// <summary>
	/// Recomputes only when a scale maximum has changed, so an unchanged scale costs two
	/// comparisons per frame.
	/// </summary>
	public void Refresh()
	{
		if (MyVerticalCurveBuffer.GetScaleMax()!=currentYScale || MyHorizontalCurveBuffer.GetScaleMax()!=currentXScale)
		{
			currentYScale = MyVerticalCurveBuffer.GetScaleMax();
            currentXScale = MyHorizontalCurveBuffer.GetScaleMax();
            CalcValues();
			CreateLabels();
		}
	}
	
	/// <summary>
	/// Converts layout offsets into pixel positions from the current rect size and each buffer's
	/// scale type.
	/// </summary>
	void CalcValues()
	{
		myHeight = myRectTransform.rect.height;
		myWidth = myRectTransform.rect.width;

		topleft = new Vector3(myLayoutManager.PositionLoopTopLeft_TL.x, myHeight - myLayoutManager.PositionLoopTopLeft_TL.y, 0);

        // For the three pressure IDs, the left edge x is multiplied by a factor chosen by the
        // active scale: 2.5, 1.85 or 1.25 for scales 0, 1 and 2. For example, an offset of 40 at
        // scale 0 gives x = 100. Any other scale index leaves the factor at 0, which puts that
        // edge at x = 0.
        if (MyHorizontalCurveBuffer.ID.Equals("PAW") || MyHorizontalCurveBuffer.ID.Equals("Peso") || MyHorizontalCurveBuffer.ID.Equals("Ptranspulm"))
        {
            float f = 0;
                if (MyHorizontalCurveBuffer.ActiveScale.Equals(0))
                {
                    f = 2.5f;
                }
                else if (MyHorizontalCurveBuffer.ActiveScale.Equals(1))
                {
                    f = 1.85f;
                }
                else if (MyHorizontalCurveBuffer.ActiveScale.Equals(2))
                {
                    f = 1.25f;
                }
            pressureTopLeft = new Vector3(myLayoutManager.PositionLoopTopLeft_TL.x * f, myHeight - myLayoutManager.PositionLoopTopLeft_TL.y, 0);
        }
        else
        {
            pressureTopLeft = topleft;
        }


		// Measured inward from the right edge, with y taken from the bottom.
		bottomright = new Vector3(myWidth - myLayoutManager.PositionLoopBottomRight_BR.x, myLayoutManager.PositionLoopBottomRight_BR.y, 0);

        // The drawing area is inset from the frame by the layout's extra width and height.
        rightLineX = bottomright.x - myLayoutManager.ExtraLoopDrawWidth;
		baseLineY = bottomright.y + myLayoutManager.ExtraLoopDrawHeight;

        if (MyHorizontalCurveBuffer.ID.Equals("PAW") || MyHorizontalCurveBuffer.ID.Equals("Peso") || MyHorizontalCurveBuffer.ID.Equals("Ptranspulm"))
        {
            baseLineX = pressureTopLeft.x + myLayoutManager.ExtraLoopDrawWidth;
        }
        else
        {
            baseLineX = topleft.x + myLayoutManager.ExtraLoopDrawWidth;
        }

        // A symmetric vertical scale puts the x axis midway between top and baseline; for example,
        // top 280 and base 40 give 160. Otherwise the x axis lies on the baseline.
        xAxisPosY = (MyVerticalCurveBuffer.myCurveScaleType == CurveScaleType.Symmetric) ? 0.5f * (topleft.y + baseLineY) : baseLineY;
        // A symmetric horizontal scale centres the y axis between baseLineX and the right edge;
        // otherwise the y axis lies on baseLineX.
        yAxisPosX = (MyHorizontalCurveBuffer.myCurveScaleType == CurveScaleType.Symmetric) ? (baseLineX + 0.5f * (bottomright.x - baseLineX)) : baseLineX;
		axisLineLength = myLayoutManager.AxisLineLength;

		zero = new Vector3(yAxisPosX, xAxisPosY, 0);
		// Pixels per unit are chosen so the scale maximum lands on rightLineX, or on the top edge
		// for y; for example, rightLineX 460, yAxisPosX 60 and a maximum of 20 give 20 px per
		// unit.
		curveXScale = new Vector3((rightLineX - yAxisPosX) / MyHorizontalCurveBuffer.GetScaleMax(), 0, 0);
		curveYScale = new Vector3 (0, (topleft.y - xAxisPosY) / MyVerticalCurveBuffer.GetScaleMax(), 0);
	}

    /// <summary>
    /// Copies of the samples last drawn from the live buffers; they are replayed while the trend
    /// cursor is on.
    /// </summary>
    List<float> vertTrendVals = new List<float>();
    List<float> horizTrendVals = new List<float>();
    /// <summary>
    /// The value -1000000 means the trend cursor is off; any other value freezes the loop.
    /// </summary>
    float trendCursorPosition = -1000000;

    /// <summary>
    /// Only distinguishes the sentinel from everything else: any other increment sets the position
    /// to 0, which switches to frozen mode, and the increment's size is not used.
    /// </summary>
    public void IncrementTrendCursorPosition(float increment)
    {
        if (increment != -1000000)
        {
            trendCursorPosition = 0;
        }
        else
        {
            trendCursorPosition = -1000000;
        }
    }

	/// <summary>
	/// Runs after this camera renders and draws pixel-space GL lines into the render texture; every
	/// two vertices form one line segment.
	/// </summary>
	void OnPostRender()
	{
		GL.PushMatrix();
		myLayoutManager.LineMaterial.SetPass(0);
		GL.LoadPixelMatrix();
		GL.Begin(GL.LINES);
        // Each line is drawn several times with 0.5 px offsets to thicken it; the pass count is 4
        // minus the integer value of the current curve quality, so value 0 gives 4 passes and 3
        // gives 1.
        int qualityMultiplier = 4 - (int)(CurveDisplay.curCurveQuality);

        GL.Color(Color.white);
        for (int i = 0; i < qualityMultiplier; i++)
        {
            // The baseline is thickened downward, one half-pixel per pass.
            GL.Vertex(new Vector3(topleft.x, baseLineY - 0.5f * i));
            GL.Vertex(new Vector3(bottomright.x + topleft.x - 35, baseLineY - 0.5f * i));
        }

        // With a symmetric vertical scale, an extra horizontal line marks the zero level.
        if (MyVerticalCurveBuffer.myCurveScaleType.Equals(CurveScaleType.Symmetric))
        {
            GL.Vertex(new Vector3(topleft.x, xAxisPosY));
            GL.Vertex(new Vector3(bottomright.x + topleft.x, xAxisPosY));
        }

		float fSX = curveXScale.x;
        // X tick marks run down from the baseline by axisLineLength plus the pass count; both
        // branches emit the same vertices.
        for (int i = 0; i < MyHorizontalCurveBuffer.Scales[MyHorizontalCurveBuffer.ActiveScale].ScaleMarkerPositions.Length; i++)
        {
            for (int ii = 0; ii < qualityMultiplier; ii++)
            {
                Vector3 myVector = new Vector3(ii * 0.5f, 0, 0);

                if (MyHorizontalCurveBuffer.ID.Equals("PAW") || MyHorizontalCurveBuffer.ID.Equals("Peso") || MyHorizontalCurveBuffer.ID.Equals("Ptranspulm"))
                {
                    GL.Vertex(new Vector3(yAxisPosX + MyHorizontalCurveBuffer.Scales[MyHorizontalCurveBuffer.ActiveScale].ScaleMarkerPositions[i] * fSX, baseLineY, 0) + myVector);
                    GL.Vertex(new Vector3(yAxisPosX + MyHorizontalCurveBuffer.Scales[MyHorizontalCurveBuffer.ActiveScale].ScaleMarkerPositions[i] * fSX, baseLineY - axisLineLength - qualityMultiplier, 0) + myVector);
                }
                else
                {
                    GL.Vertex(new Vector3(yAxisPosX + MyHorizontalCurveBuffer.Scales[MyHorizontalCurveBuffer.ActiveScale].ScaleMarkerPositions[i] * fSX, baseLineY, 0) + myVector);
                    GL.Vertex(new Vector3(yAxisPosX + MyHorizontalCurveBuffer.Scales[MyHorizontalCurveBuffer.ActiveScale].ScaleMarkerPositions[i] * fSX, baseLineY - axisLineLength - qualityMultiplier, 0) + myVector);
                }
            }

		}

        GL.Color(Color.white);
        // The left axis runs from 10 px above the top down to either the bottom offset (symmetric
        // scale) or the x axis; pressure curves get a second vertical line at the shifted left
        // edge.
        for (int i = 0; i < qualityMultiplier; i++)
        {
            GL.Vertex(new Vector3(topleft.x + 0.5f * i, topleft.y + 10));
            GL.Vertex(new Vector3(topleft.x + 0.5f * i, (MyVerticalCurveBuffer.myCurveScaleType.Equals(CurveScaleType.Symmetric)) ? (bottomright.y + myLayoutManager.f_bottomOffsetY) : xAxisPosY));

            if (MyHorizontalCurveBuffer.ID.Equals("PAW") || MyHorizontalCurveBuffer.ID.Equals("Peso") || MyHorizontalCurveBuffer.ID.Equals("Ptranspulm"))
            {
                GL.Vertex(new Vector3(pressureTopLeft.x + 0.5f * i, topleft.y + 10));
                GL.Vertex(new Vector3(pressureTopLeft.x + 0.5f * i, (MyVerticalCurveBuffer.myCurveScaleType.Equals(CurveScaleType.Symmetric)) ? (bottomright.y + myLayoutManager.f_bottomOffsetY) : xAxisPosY));
            }
        }

        float fSY = curveYScale.y;
        // Y tick marks extend left from the plot's left edge, thickened downward.
        for (int I = 0; I < MyVerticalCurveBuffer.Scales[MyVerticalCurveBuffer.ActiveScale].ScaleMarkerPositions.Length; I++)
        {
            for (int ii = 0; ii < qualityMultiplier; ii++)
            {
                Vector3 myVector = new Vector3(0, ii * 0.5f, 0);

                GL.Vertex(new Vector3(topleft.x, xAxisPosY + MyVerticalCurveBuffer.Scales[MyVerticalCurveBuffer.ActiveScale].ScaleMarkerPositions[I] * fSY, 0) - myVector);
                GL.Vertex(new Vector3(topleft.x - axisLineLength, xAxisPosY + MyVerticalCurveBuffer.Scales[MyVerticalCurveBuffer.ActiveScale].ScaleMarkerPositions[I] * fSY, 0) - myVector);
            }
		}
            // Each additional line is vertical at an x value. It starts from the line's own yValue
            // and takes the active parameter's current value when that parameter is active. If
            // parsing fails, TryParse sets the value to 0, which places the line on the y axis.
            if (MyHorizontalCurveBuffer.AdditionalLines != null && MyHorizontalCurveBuffer.AdditionalLines.Length > 0)
            {
                
                foreach (AdditionalLine AL in MyHorizontalCurveBuffer.AdditionalLines)
                {
                    GL.Color(AL.lineColor);
                    float AdditionalValue = AL.yValue;

                    if (VentilatorLogic.Instance.SingletonsModeManager.IsParamActive(AL.id))
                    {
                        string sValue = VentilatorLogic.Instance.SingletonsModeManager.ReturnNewValue(AL.id);
                        float.TryParse(sValue, out AdditionalValue);
                    }
                    // The limit lines always run from the top down to the base line.
                    float y1 = baseLineY;
                    // In "(S)CMV" this line is not drawn at all. In ASV it keeps the value found
                    // above. In other modes it uses Pressure_high minus 10, so "30" gives 20.
                    if (AL.id.Equals("Pasvlimit"))
                    {
                        if (!VentilatorLogic.Instance.activeModeName.Equals("(S)CMV"))
                        {
                            if (!VentilatorLogic.Instance.activeModeName.Equals("ASV"))
                            {
                                string pHigh = VentilatorLogic.Instance.SingletonsModeManager.ReturnNewValue("Pressure_high");
                                float.TryParse(pHigh, out AdditionalValue);
                                AdditionalValue -= 10;
                            }
                            float xVal = curveXScale.x * AdditionalValue + yAxisPosX;

                            // Lines more than 50 px past the right inset are skipped.
                            if (xVal < rightLineX + 50)
                            {
                                for (int ii = 0; ii < qualityMultiplier; ii++)
                                {
                                    // Each pass draws the unshifted line again plus a copy shifted
                                    // 0.5 px per pass.
                                    GL.Vertex(new Vector3(curveXScale.x * AdditionalValue + yAxisPosX, topleft.y, 0));
                                    GL.Vertex(new Vector3(curveXScale.x * AdditionalValue + yAxisPosX, y1, 0));

                                    GL.Vertex(new Vector3((curveXScale.x * AdditionalValue + yAxisPosX) + 0.5f * ii, topleft.y, 0));
                                    GL.Vertex(new Vector3((curveXScale.x * AdditionalValue + yAxisPosX) + 0.5f * ii, y1, 0));
                                }
                            }
                        }
                    }
                    else
                    {
                        float xVal = curveXScale.x * AdditionalValue + yAxisPosX;

                        if (xVal < rightLineX + 50)
                        {
                            for (int ii = 0; ii < qualityMultiplier; ii++)
                            {
                                GL.Vertex(new Vector3(curveXScale.x * AdditionalValue + yAxisPosX, topleft.y, 0));
                                GL.Vertex(new Vector3(curveXScale.x * AdditionalValue + yAxisPosX, y1, 0));

                                GL.Vertex(new Vector3((curveXScale.x * AdditionalValue + yAxisPosX) + 0.5f * ii, topleft.y, 0));
                                GL.Vertex(new Vector3((curveXScale.x * AdditionalValue + yAxisPosX) + 0.5f * ii, y1, 0));
                            }
                        }
                    }
                    
                }
            }

            // The loop itself is drawn only while Time.timeScale is below 5.5.
            GL.Color(MyVerticalCurveBuffer.CurveColor);
            if (Time.timeScale < 5.5f)
            {
                bool canDraw = true;
                // A volume against CO2 loop is drawn only while the monitor reports expiration.
                if (MyHorizontalCurveBuffer.ID.Equals("VTE") && MyVerticalCurveBuffer.ID.Equals("PCO2") || MyHorizontalCurveBuffer.ID.Equals("VTE") && MyVerticalCurveBuffer.ID.Equals("FCO2"))
                {
                    if (!MyHorizontalCurveBuffer.MonitorLogicRef.IsExpiring)
                    {
                        canDraw = false;
                    }
                }

                if (Mathf.Approximately(trendCursorPosition, -1000000))
                {
                    if (canDraw)
                    {
                        // Zeroes leading samples above 0.1, stopping at the first sample at or
                        // below 0.1, and writes the change back into the live buffer; for example,
                        // [0.5, 0.3, 0.05, 0.4] becomes [0, 0, 0.05, 0.4].
                        if (MyHorizontalCurveBuffer.ID.Equals("VTE") && MyVerticalCurveBuffer.ID.Equals("PCO2") || MyHorizontalCurveBuffer.ID.Equals("VTE") && MyVerticalCurveBuffer.ID.Equals("FCO2"))
                        {
                            for (int i = 0; i < MyVerticalCurveBuffer.bufferValues.Count; i++)
                            {
                                if (MyVerticalCurveBuffer.bufferValues[i] > 0.1f)
                                {
                                    MyVerticalCurveBuffer.bufferValues[i] = 0;
                                }
                                else
                                {
                                    break;
                                }
                            }
                        }
                        vertTrendVals.Clear();
                        horizTrendVals.Clear();
                        // Uses the shorter buffer's length so every index is valid in both
                        // buffers.
                        int count1 = MyVerticalCurveBuffer.bufferValues.Count;
                        if (count1 > MyHorizontalCurveBuffer.bufferValues.Count) count1 = MyHorizontalCurveBuffer.bufferValues.Count;
                        for (int i = 1; i < count1; i++)
                        {
                            for (int ii = 0; ii < qualityMultiplier; ii++)
                            {
                                Vector3 myVector = new Vector3(ii * 0.5f, 0, 0);
                                float value1 = MyHorizontalCurveBuffer.bufferValues[i - 1];
                                float value2 = MyHorizontalCurveBuffer.bufferValues[i];

                                GL.Vertex(zero + value1 * curveXScale + MyVerticalCurveBuffer.bufferValues[i - 1] * curveYScale + myVector);
                                GL.Vertex(zero + value2 * curveXScale + MyVerticalCurveBuffer.bufferValues[i] * curveYScale + myVector);

                                // Passes after the first also add a vertically shifted copy; in
                                // the first pass it would repeat the unshifted segment.
                                if (!Mathf.Approximately(0, ii))
                                {
                                    myVector = new Vector3(0, ii * 0.5f, 0);

                                    GL.Vertex(zero + value1 * curveXScale + MyVerticalCurveBuffer.bufferValues[i - 1] * curveYScale + myVector);
                                    GL.Vertex(zero + value2 * curveXScale + MyVerticalCurveBuffer.bufferValues[i] * curveYScale + myVector);
                                }
                            }
                            // Captures exactly the samples drawn, adding the first point once;
                            // with fewer than two samples both lists stay empty.
                            if (i == 1)
                            {
                                vertTrendVals.Add(MyVerticalCurveBuffer.bufferValues[i - 1]);
                                horizTrendVals.Add(MyHorizontalCurveBuffer.bufferValues[i - 1]);
                            }
                            vertTrendVals.Add(MyVerticalCurveBuffer.bufferValues[i]);
                            horizTrendVals.Add(MyHorizontalCurveBuffer.bufferValues[i]);
                        }

                        // The reference loop is drawn in grey at single width, and the curve
                        // colour is restored afterwards.
                        if (!(MyVerticalCurveBuffer.storedBufferValues == null || MyHorizontalCurveBuffer.storedBufferValues == null) && b_displayReferenceLoop)
                        {
                            GL.Color(Color.grey);
                            count1 = MyVerticalCurveBuffer.storedBufferValues.Count;
                            if (count1 > MyHorizontalCurveBuffer.storedBufferValues.Count) count1 = MyHorizontalCurveBuffer.storedBufferValues.Count;
                            for (int i = 1; i < count1; i++)
                            {
                                GL.Vertex(zero + MyHorizontalCurveBuffer.storedBufferValues[i - 1] * curveXScale + MyVerticalCurveBuffer.storedBufferValues[i - 1] * curveYScale);
                                GL.Vertex(zero + MyHorizontalCurveBuffer.storedBufferValues[i] * curveXScale + MyVerticalCurveBuffer.storedBufferValues[i] * curveYScale);
                            }
                            GL.Color(MyVerticalCurveBuffer.CurveColor);
                        }
                    }
                    
                }
                else
                {
                    // In frozen mode the captured samples are redrawn at single width; the lists
                    // are not refilled, so the loop stays fixed until the cursor returns to the
                    // sentinel.
                    if (canDraw)
                    {
                        int count2 = vertTrendVals.Count;
                        if (count2 > horizTrendVals.Count) count2 = horizTrendVals.Count;

                        for (int i = 1; i < count2; i++)
                        {
                            GL.Vertex(zero + horizTrendVals[i - 1] * curveXScale + vertTrendVals[i - 1] * curveYScale);
                            GL.Vertex(zero + horizTrendVals[i] * curveXScale + vertTrendVals[i] * curveYScale);
                        }
                    }
                }

            }
		GL.End();
		GL.PopMatrix();
	}

}
