/*
 * Draws an XY plot, one curve buffer's values against another's, plus an optional grey reference
 * pair, into a render texture shown through a RawImage. Startup must run first: it measures the
 * panel, derives the pixel positions of the plot frame and axes in CalcValues, builds text labels
 * from layout-manager templates, and sets up a camera whose OnPostRender pass draws axes, tick
 * markers and curves as immediate-mode GL lines. Positions are pixels with y growing upward. A
 * buffer value is scaled against the MaxScale of its buffer's last Scales entry. StartDrawing and
 * StopDrawing toggle only the curves, and Shutdown frees the labels and the texture.
 */
using UnityEngine;
using UnityEngine.UI;

using System;
using System.Collections;
using System.Collections.Generic;

using UnityEngine.Assertions;

public class PVToolCurveDisplay : MonoBehaviour, IGraphicPanel
{
	/// <summary>
	/// Supplies label templates, margins, offsets, tick length and the line material; CalcValues,
	/// CreateLabels and OnPostRender all read it.
	/// </summary>
	public LayoutManager myLayoutManager;

	RectTransform				myRectTransform;
	RenderTexture				myRenderTexture;
	Camera						myCamera;
	float						myHeight;
	float						myWidth;
	/// <summary>
	/// These layout values stay zero until CalcValues runs and are recomputed on every label
	/// rebuild.
	/// </summary>
	float						rightLineX;
	float						baseLineY;
	float						baseLineX;
	float						xAxisPosY;
	float						yAxisPosX;
	float						axisLineLength;		// Length of axis display lines

	bool b_draw;
	bool b_drawRefCurve;

	/// <summary>
	/// Spawned label objects. DeleteLabels sets the list to null, and CreateLabels allocates a new
	/// one.
	/// </summary>
	List<RectTransform>			labels = new List<RectTransform> () ;
	Vector3						topleft = Vector3.zero;
	Vector3						bottomright = Vector3.zero;
	Vector3						zero		= Vector3.zero;
	/// <summary>
	/// Pixels per buffer unit. Only the x component of curveXScale and the y component of
	/// curveYScale are set, so scaling them by a value and adding them to zero gives a plot point.
	/// </summary>
	Vector3						curveXScale = Vector3.zero;
	Vector3						curveYScale = Vector3.zero;
	Vector3						v3_cursor1 = Vector3.zero;
	Vector3						v3_cursor2 = Vector3.zero;
	float						currentYScale;
	float						currentXScale;

	// Settings.
	[SerializeField] float				f_LabelRecreationRate = 2;    // [s]
	List<float>					vertTrendVals = new List<float> ();
	List<float>					horizTrendVals = new List<float> ();

	/// <summary>
	/// Horizontal values give x and vertical values give y. Entries at the same index form one
	/// plotted point.
	/// </summary>
	public CurveBuffer MyVerticalCurveBuffer;
    public CurveBuffer MyHorizontalCurveBuffer;

    /// <summary>
    /// Reference pair, plotted in grey only while DrawRefCurve and drawing are both on.
    /// </summary>
    public CurveBuffer ref_verticalCurveBuffer;
    public CurveBuffer ref_horizontalCurveBuffer;

    //REFERENCE CURVE
    public bool DrawRefCurve
    {
        get
        {
            return b_drawRefCurve;
        }
        set
        {
            b_drawRefCurve = value;
        }
    }

    void Update()
	{
	}


	// Override form interface.
	public void Startup()
	{

		myRectTransform 	= transform.GetComponent<RectTransform>();
	
		// Uses the last Scales entry. The same entry drives the labels, tick markers and pixel
		// scales below.
		currentXScale 		= MyHorizontalCurveBuffer.Scales[MyHorizontalCurveBuffer.Scales.Length-1].MaxScale;
		currentYScale 		= MyVerticalCurveBuffer.Scales[MyVerticalCurveBuffer.Scales.Length-1].MaxScale;

		// This first pass places the scale labels while curveXScale and curveYScale are still
		// zero. The second pass at the end places them correctly.
		CalcValues ();
		CreateLabels () ;
	
		// Render texture
		int textureWidth 	= Mathf.FloorToInt(myRectTransform.rect.width);
		int textureHeight 	= Mathf.FloorToInt(myRectTransform.rect.height);
		// Both sides start at 1, so a rect side of 1 pixel or less gives a one-pixel texture side.
		int xSize 			= 1;
		int ySize 			= 1;

		int i = 0;
		// Doubles the size until it reaches the rect width, so the texture side is the smallest
		// power of two at least as wide. Example: a width of 300 gives 512.
		while((1 << i) < textureWidth)
		{
			i++;
			xSize 			= (1 << i);
		}

		i = 0;
		while((1 << i) < textureHeight)
		{
			i++;
			ySize 			= (1 << i);
		}

		myRenderTexture 						= new RenderTexture(xSize , ySize , 0);
		myRenderTexture.useMipMap 				= true;
		myRenderTexture.autoGenerateMips 		= true;
		myRenderTexture.filterMode 				= FilterMode.Trilinear;
		myRenderTexture.anisoLevel 				= 8;

		// A cullingMask of 0 renders no scene objects. The texture gets only the near-transparent
		// grey clear plus whatever OnPostRender draws on this GameObject.
		myCamera 								= gameObject.GetComponent<Camera>();

		if(myCamera == null)
		{
			myCamera 							= gameObject.AddComponent<Camera>();
		}

		myCamera.cullingMask 					= 0;
		myCamera.clearFlags 					= CameraClearFlags.SolidColor;
		myCamera.backgroundColor 				= new Color(0.5f, 0.5f ,0.5f , 0.01f);
		myCamera.targetTexture 					= myRenderTexture;
		// Renders once immediately, so the texture holds the axes before the first regular frame.
		myCamera.Render();

		RawImage myRawImage 					= gameObject.GetComponent<RawImage>();

		if(myRawImage == null)
		{
			myRawImage 							= gameObject.AddComponent<RawImage>();
		}

		myRawImage.color 						= new Color(1.0f , 1.0f , 1.0f , 1.0f);
		myRawImage.texture 						= myRenderTexture;
		// Shows only the part of the texture the panel covers. For example, a width of 300 in a
		// 512 texture gives a u range of 300/512, about 0.586.
		myRawImage.uvRect 						= new Rect(0,0, (textureWidth * 1.0f) / xSize , (textureHeight * 1.0f)/ ySize);

		// For example, if rightLineX is 400, yAxisPosX is 50 and MaxScale is 10, each unit is 35
		// pixels wide.
		curveXScale = new Vector3((rightLineX - yAxisPosX) / MyHorizontalCurveBuffer.Scales[MyHorizontalCurveBuffer.Scales.Length-1].MaxScale, 0, 0);
		curveYScale = new Vector3(0, (topleft.y - xAxisPosY) / MyVerticalCurveBuffer.Scales[MyVerticalCurveBuffer.Scales.Length-1].MaxScale, 0);

		CalcValues () ;
		CreateLabels () ;
	}





	/// <summary>
	/// Rebuilds the layout and labels every f_LabelRecreationRate seconds (every 2 s by default),
	/// so changes to the rect size or the layout manager are picked up. The loop runs until the
	/// coroutine is stopped.
	/// </summary>
	IEnumerator RecreateLabels()
	{
		while (true)
		{
			CalcValues();
			CreateLabels();
			yield return new WaitForSeconds (f_LabelRecreationRate);
		}
	}





	void OnDestroy()
	{
		Shutdown();
	}





	/// <summary>
	/// Running this twice is tolerated for labels, because DeleteLabels skips a null list.
	/// </summary>
	public void Shutdown()
	{
		DeleteLabels();

		if(myRenderTexture != null)
		{
			myRenderTexture.Release();
			Destroy(myRenderTexture);
		}
	}

	/// <summary>
	/// Caches the buffers' current scale maxima. When either one changes, both are rewritten
	/// together.
	/// </summary>
	public void Refresh () 
	{
		if (MyVerticalCurveBuffer.GetScaleMax () != currentYScale ||
		    MyHorizontalCurveBuffer.GetScaleMax () != currentXScale)
		{
			currentXScale = MyHorizontalCurveBuffer.GetScaleMax ();
			currentYScale = MyVerticalCurveBuffer.GetScaleMax ();
		}
	}





	public void StartDrawing()
	{
		b_draw 						= true;
	}





	public void StopDrawing()
	{
		b_draw 						= false;
	}

	// Buffer management.

	public void ClearBuffer()
	{
		MyHorizontalCurveBuffer.ClearBuffer(true);
		MyVerticalCurveBuffer	.ClearBuffer(true);
	}


	/// <summary>
	/// Destroys each label's whole GameObject, not just its RectTransform.
	/// </summary>
	void DeleteLabels()
	{
		if (labels != null)
		{
			foreach (RectTransform label in labels)
			{
				Destroy (label.gameObject);
			}
			labels = null;
		}
	}
							
	/// <summary>
	/// Rebuilds all labels from scratch: the name and unit for each axis, then one numeric label
	/// per ScaleLabels value. Positions use the same bottom-up pixel space as the GL drawing.
	/// </summary>
	void CreateLabels()
	{
		DeleteLabels ();
		labels = new List<RectTransform> ();
		RectTransform rect;
		rect = CreateLabel (myLayoutManager.rect_PVnameYAxis, myLayoutManager.v2_PVpositionNameY_TL, AnchorPos.TL);
		// Looks up the translator on every rebuild. The returned text replaces the raw
		// DisplayName.
		LangScript lang = FindObjectOfType<LangScript> ();
		rect.GetComponent<Text> ().text = lang.GetCurveNameTranslation ( MyVerticalCurveBuffer.DisplayName);

		labels.Add (rect);

		rect = CreateLabel (myLayoutManager.rect_PVunitYAxis, myLayoutManager.v2_PVpositionUnitY_TL, AnchorPos.TL);
		rect.GetComponent<Text> ().text = MyVerticalCurveBuffer.DisplayUnit;

		labels.Add (rect);

		rect = CreateLabel (myLayoutManager.rect_PVnameXAxis,
			new Vector2 (bottomright.x - myLayoutManager.rect_PVnameXAxis.rect.width + 15, 
				baseLineY + myLayoutManager.rect_PVnameXAxis.rect.height + myLayoutManager.rect_PVnameXAxis.rect.height*.5f), AnchorPos.BL);
		rect.GetComponent <Text> ().text = lang.GetCurveNameTranslation(MyHorizontalCurveBuffer.DisplayName);

		labels.Add (rect);

		rect = CreateLabel (myLayoutManager.rect_PVunitXAxis,
			new Vector2 (bottomright.x - myLayoutManager.rect_PVunitXAxis.rect.width + 15, 
				baseLineY + myLayoutManager.rect_PVunitXAxis.rect.height), AnchorPos.BL);
		rect.GetComponent <Text> ().text = MyHorizontalCurveBuffer.DisplayUnit;

		labels.Add (rect);

		// Draw the scale labels on x-axis.
		float scale = curveXScale.x;
		for (int i = 0; i < MyHorizontalCurveBuffer.Scales[MyHorizontalCurveBuffer.Scales.Length-1].ScaleLabels.Length; i++)
		{
			// The same value-to-pixel mapping as the tick markers, so each label sits at the value
			// it prints.
			rect = CreateLabel (myLayoutManager.rect_PVlabelXAxis, new Vector2 (yAxisPosX + MyHorizontalCurveBuffer.Scales[MyHorizontalCurveBuffer.Scales.Length-1].ScaleLabels[i] * scale ,
												baseLineY - myLayoutManager.f_PVdeltaLabelX), AnchorPos.BL);
			rect.GetComponent <Text> ().text = ""+MyHorizontalCurveBuffer.Scales[MyHorizontalCurveBuffer.Scales.Length-1].ScaleLabels[i];

			labels.Add (rect);
		}

		// ...and on y-axis.
		scale = curveYScale.y;
		for (int i = 0; i < MyVerticalCurveBuffer.Scales[MyVerticalCurveBuffer.Scales.Length-1].ScaleLabels.Length; i++)
		{
			rect = CreateLabel (myLayoutManager.rect_PVlabelYAxis, 
				new Vector2 (topleft.x - myLayoutManager.f_PVdeltaLabelY , xAxisPosY + MyVerticalCurveBuffer.Scales[MyVerticalCurveBuffer.Scales.Length-1].ScaleLabels[i] * scale), 
				AnchorPos.BL);

			rect.GetComponent <Text> ().text = ""+MyVerticalCurveBuffer.Scales[MyVerticalCurveBuffer.Scales.Length-1].ScaleLabels[i];
			labels.Add (rect);
		}

	}

	// Creates a text label using the given relative position, see AnchorPos enum from Common.
	//
	RectTransform CreateLabel(RectTransform orig, Vector2 pos, AnchorPos ap)
	{
		// The copy is reparented and its local transform reset, so the template's scene placement
		// does not carry over.
		RectTransform rect = Instantiate (orig);
		rect.SetParent (myRectTransform);
		rect.localPosition		= Vector3.zero;
		rect.localRotation		= Quaternion.identity;
		rect.localScale			= Vector3.one;
		// The arithmetic treats the panel's top edge as y = 0 with y growing downward. BL and BR
		// turn a distance from the bottom into a negative offset; for example, a height of 300
		// with pos.y 40 gives -260. Any other enum value leaves the label at the zero position set
		// above.
		switch (ap)
		{
		case AnchorPos.TL:
			rect.anchoredPosition = new Vector2(pos.x, -pos.y);
			break;
		case AnchorPos.TR:
			rect.anchoredPosition = new Vector2(myRectTransform.rect.width - pos.x, -pos.y);
			break;
		case AnchorPos.BL:
			rect.anchoredPosition = new Vector2(pos.x, -myRectTransform.rect.height + pos.y);
			break;
		case AnchorPos.BR:
			rect.anchoredPosition = new Vector2(myRectTransform.rect.width - pos.x, -myRectTransform.rect.height + pos.y);
			break;
		}
		return rect;
	}





	void CalcValues()
	{
		myHeight				= myRectTransform.rect.height;
		myWidth					= myRectTransform.rect.width;
		// Layout margins are measured from the top and bottom edges, but y is flipped here to grow
		// upward. This matches GL.LoadPixelMatrix, whose origin is the bottom-left corner.
		topleft					= new Vector3(myLayoutManager.v2_PVpositionTL.x , myHeight - myLayoutManager.v2_PVpositionTL.y, 0);
		bottomright 			= new Vector3(myWidth - myLayoutManager.v2_PVpositionBR.x , myLayoutManager.v2_PVpositionBR.y , 0);
		rightLineX				= bottomright.x - myLayoutManager.f_PVextraCurveDrawWidth;
		baseLineY 				= bottomright.y + myLayoutManager.f_PVextraCurveDrawHeight;
		baseLineX				= topleft.x + myLayoutManager.f_PVextraCurveDrawWidth;
		// A symmetric vertical scale puts the x axis midway up the plot. For example, topleft.y
		// 280 and baseLineY 40 give 160. Otherwise the axis sits on the base line.
		xAxisPosY 				= (MyVerticalCurveBuffer.myCurveScaleType == CurveScaleType.Symmetric ? (0.5f)*(topleft.y + baseLineY): baseLineY );
		// A symmetric horizontal scale centres the y axis between baseLineX and the right margin.
		// Otherwise it sits at baseLineX.
		yAxisPosX 				= MyHorizontalCurveBuffer.myCurveScaleType == CurveScaleType.Symmetric ? baseLineX + 0.5f*(bottomright.x - baseLineX) : baseLineX;
		axisLineLength			= myLayoutManager.f_PVaxisLineLength ;
		// Pixel position of value (0, 0). Every curve vertex is offset from it.
		zero					= new Vector3 (yAxisPosX , xAxisPosY , 0);
	}





	void OnPostRender()
	{
		GL.PushMatrix();

		{
			// Sets the line material.
			myLayoutManager.LineMaterial.SetPass (0);

			GL.LoadPixelMatrix();

		// Draw graphics curve layout lines
			GL.Begin (GL.LINES);

			// Each line is drawn this many times, 0.5 pixel apart, to make it look thicker. For
			// example, quality 1 gives 3 passes at offsets 0, 0.5 and 1.0.
			int passes = 4 - CurveDisplay.curCurveQuality;

			// Draw the base line.
			GL.Color(Color.grey);
			for (int j = 0; j < passes; j++)
			{
				GL.Vertex (new Vector3(topleft.x, baseLineY - (0.5f)* j , 0));
				GL.Vertex (new Vector3(bottomright.x + topleft.x - 35, baseLineY - (0.5f)* j, 0));
			}

			// Draw relevant x axis.
			if (MyVerticalCurveBuffer.myCurveScaleType.Equals(CurveScaleType.Symmetric))
			{
				// Symmetric x axis through the middle, drawn once without thickening passes.
				GL.Vertex(new Vector3(topleft.x, xAxisPosY, 0));
				GL.Vertex(new Vector3(bottomright.x + topleft.x, xAxisPosY, 0));
			}

			// Draw the scale markers on x-axis.
			float scale = curveXScale.x;
			for ( int i = 0; i < MyHorizontalCurveBuffer.Scales[MyHorizontalCurveBuffer.Scales.Length-1].ScaleMarkerPositions.Length; i++)
			{
				for (int j = 0; j < passes; j++)
				{
					Vector3 par = new Vector3(j * 0.5f ,  0 , 0 ) ;
					GL.Vertex ( new Vector3(yAxisPosX + MyHorizontalCurveBuffer.Scales[MyHorizontalCurveBuffer.Scales.Length-1].ScaleMarkerPositions[i] * scale, baseLineY, 0) + par) ;
					// The tick length grows by passes pixels, so thicker lines also get longer ticks.
					GL.Vertex ( new Vector3(yAxisPosX + MyHorizontalCurveBuffer.Scales[MyHorizontalCurveBuffer.Scales.Length-1].ScaleMarkerPositions[i] * scale, baseLineY - axisLineLength - passes, 0) + par) ;
				}
			}

			// Draw the y-axis line.
			GL.Color(Color.grey);
			for (int j = 0; j < passes; j++)
			{
				GL.Vertex(new Vector3(topleft.x + (0.5f* j), topleft.y, 0));
				// A symmetric vertical scale extends the y axis down to the bottom offset.
				// Otherwise it stops at the x axis.
				GL.Vertex(new Vector3(topleft.x + (0.5f* j), MyVerticalCurveBuffer.myCurveScaleType.Equals(CurveScaleType.Symmetric) 
					? bottomright.y +  myLayoutManager.f_PVbottomOffsetY : xAxisPosY, 0 )) ;
			}

			// Draw the scale markers on y-axis.
			scale = curveYScale.y;
			for ( int i = 0; i < MyVerticalCurveBuffer.Scales[MyVerticalCurveBuffer.Scales.Length-1].ScaleMarkerPositions.Length; i++)
			{
				for (int j = 0; j < passes; j++)
				{
					Vector3 par = new Vector3( 0 , j * 0.5f , 0 ) ;
					GL.Vertex ( new Vector3(topleft.x , xAxisPosY + MyVerticalCurveBuffer.Scales[MyVerticalCurveBuffer.Scales.Length-1].ScaleMarkerPositions[i] * scale, 0) - par) ;
					// Y ticks point left from the axis by axisLineLength. Each pass is shifted 0.5
					// pixel down.
					GL.Vertex ( new Vector3(topleft.x - axisLineLength , xAxisPosY + MyVerticalCurveBuffer.Scales[MyVerticalCurveBuffer.Scales.Length-1].ScaleMarkerPositions[i] * scale, 0) - par) ;
				}
			}

			if (b_draw == true)
			{
				// Number of points available in both curves.
				int count = 0;


				// Plot reference curve in grey

				if(b_drawRefCurve == true)
				{
					GL.End ()		;
					GL.Begin(GL.LINES);
					
					GL.Color(Color.grey);

					count  = ref_verticalCurveBuffer.bufferValues.Count;
					// Plots only indices present in both buffers, so buffers of unequal length
					// never index past the shorter one.
					if(count > ref_horizontalCurveBuffer.bufferValues.Count) 
					{
						count = ref_horizontalCurveBuffer.bufferValues.Count;
					}
					
					// Starts at 1 because each segment joins point i-1 to point i. With fewer than
					// two points nothing is drawn.
					for(int i = 1; i < count; ++i)
					{
						for (int repeat = 0 ; repeat < passes ; repeat ++)
						{
							Vector3 par = new Vector3( repeat*0.5f  , 0 , 0) ;
							// For example, with zero (50, 40), h = 2, v = 3, 35 pixels per x unit
							// and 24 per y unit, the point is (120, 112).
							Vector3 leftvertex = zero + ref_horizontalCurveBuffer.bufferValues[i - 1] * curveXScale +
							                     (ref_verticalCurveBuffer.bufferValues[i - 1] * curveYScale) ;
							GL.Vertex(leftvertex + par);
							
							Vector3 rightvertex = zero + ref_horizontalCurveBuffer.bufferValues[i] * curveXScale +
							                      (ref_verticalCurveBuffer.bufferValues[i] * curveYScale) ;
							GL.Vertex(rightvertex + par);
							// True only on the first pass. Later passes also draw a copy shifted
							// upward, so the curve thickens in both directions.
							if (!Mathf.Approximately (0 , repeat))
							{
								par = new Vector3( 0 , repeat*0.5f , 0 ) ;
								GL.Vertex(leftvertex + par);
								GL.Vertex(rightvertex + par);
								
							}
						}
						
					}
				}

				// Restarts the line batch before the main curve, whether or not the reference
				// curve was drawn.
				GL.End ()		;
				GL.Begin(GL.LINES);

				// Plot red lines
				count  = MyVerticalCurveBuffer.bufferValues.Count		;
				if(count > MyHorizontalCurveBuffer.bufferValues.Count) 
				{
					count = MyHorizontalCurveBuffer.bufferValues.Count;
				}
				
				for(int i = 1; i < count; ++i)
				{
					GL.Color(Color.red);

					for (int repeat = 0 ; repeat < passes ; repeat ++)
					{
						Vector3 par = new Vector3(repeat*0.5f , 0 , 0) ;
						Vector3 leftvertex = zero + MyHorizontalCurveBuffer.bufferValues[i - 1] * curveXScale +
											                  (MyVerticalCurveBuffer.bufferValues[i - 1] * curveYScale) ;
						GL.Vertex(leftvertex + par);

						Vector3 rightvertex = zero + MyHorizontalCurveBuffer.bufferValues[i] * curveXScale +
												              (MyVerticalCurveBuffer.bufferValues[i] * curveYScale) ;
						GL.Vertex(rightvertex + par);
						if (!Mathf.Approximately (0 , repeat))
						{
							par = new Vector3( 0 , repeat*0.5f , 0 ) ;
							GL.Vertex(leftvertex + par);
							GL.Vertex(rightvertex + par);

						}
					}
				}
			}
			// Closes whichever line batch is still open, including the axis batch when curves are
			// not drawn.
			GL.End();
		GL.PopMatrix();
		}
	}

} //class
