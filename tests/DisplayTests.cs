using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

/// <summary>
/// Curves, loops, trends, PV tool and layout, through the display components on stand-in
/// GameObjects wired as the main scene wires them (C3, 1000 x 600 main area).
/// </summary>
public class DisplayTests : IDisposable
{
    /// <summary>
    /// Made anew for each test, since xUnit creates one instance of the class per test.
    /// </summary>
    private readonly VentilatorLogic vent;
    private readonly LayoutManager layout;
    private readonly CurveManager curves;
    private readonly TrendManager trends;
    private readonly ChangeCurveTiming timing;

    public DisplayTests()
    {
        // Clears whatever an earlier test left in the player before anything is created.
        UnityPlayer.Reset();
        new GameObject("ApplicationManager").AddComponent<ApplicationManager>();
        vent = new GameObject("VentilatorLogic").AddComponent<VentilatorLogic>();
        new GameObject("LangScript").AddComponent<LangScript>();

        // The five options are the full-curve time scales listed below. The caption Text is also
        // TimeText, so SetTime reads the option the dropdown shows, which after RefreshShownValue
        // is the first, 7 s.
        var dropdown = new GameObject("TimeScaleDropdown").AddComponent<Dropdown>();
        dropdown.AddOptions(new List<string> { "7 s", "14 s", "21 s", "28 s", "56 s" });
        timing = dropdown.gameObject.AddComponent<ChangeCurveTiming>();
        timing.TimeText = dropdown.captionText = dropdown.gameObject.AddComponent<Text>();
        dropdown.RefreshShownValue();

        layout = new GameObject("LayoutManager").AddComponent<LayoutManager>();
        layout.MainArea = Rect("MainArea", 1000, 600);
        layout.ref_changeCurTiming = timing;
        layout.LineMaterial = new Material((Shader)null);
        // Prefabs are kept under an inactive object, so only their instances run.
        Transform prefabs = new GameObject("Prefabs").transform;
        prefabs.gameObject.SetActive(false);
        // A single label prefab fills every axis name, unit and label slot of the curves, the
        // loops and the PV display.
        RectTransform label = Label(prefabs);
        layout.Curve_NameYAxis = layout.Curve_UnitYAxis = layout.Curve_UnitXAxis = layout.Curve_LabelXAxis = layout.Curve_LabelYAxis = label;
        layout.Loop_NameYAxis = layout.Loop_UnitYAxis = layout.Loop_NameXAxis = layout.Loop_UnitXAxis = layout.Loop_LabelXAxis = label;
        layout.rect_PVnameXAxis = layout.rect_PVunitXAxis = layout.rect_PVlabelXAxis = label;
        layout.rect_PVnameYAxis = layout.rect_PVunitYAxis = layout.rect_PVlabelYAxis = label;
        layout.PositionCurveTopLeft_TL = layout.PositionLoopTopLeft_TL = new Vector2(40, 20);
        layout.PositionCurveBottomRight_BR = layout.PositionLoopBottomRight_BR = new Vector2(20, 20);
        layout.gLoopBackground = Rect("LoopBackground", 0, 0, prefabs).gameObject;
        // The loop prefab carries a save button whose private date and time objects are labels;
        // the loop test clicks the copy of it under the drawn loop.
        var saveLoop = Rect("SaveLoop", 40, 40, layout.gLoopBackground.transform).gameObject;
        saveLoop.AddComponent<Image>();
        saveLoop.AddComponent<Button>();
        SetField(saveLoop.AddComponent<LoopSaveButton>(), "go_dateObject", Label(saveLoop.transform).gameObject);
        SetField(saveLoop.GetComponent<LoopSaveButton>(), "go_timeObject", Label(saveLoop.transform).gameObject);
        layout.gTrendFacade = Rect("TrendFacade", 0, 0, prefabs).gameObject;
        layout.gTrend = Rect("Trend", 0, 0, prefabs).gameObject;
        layout.gTrend.AddComponent<TrendUI>().OrderedValueColors = new List<Color> { Color.red, Color.white };
        // Layout 1 (the start layout): two panels side by side; layout 0: one above the other.
        layout.AvailableLayouts = new[] { Layout(new Rect(0, 0, 1, 0.5f), new Rect(0, 0.5f, 1, 0.5f)),
                                          Layout(new Rect(0, 0, 0.5f, 1), new Rect(0.5f, 0, 0.5f, 1)) };

        curves = new GameObject("CurveManager").AddComponent<CurveManager>();
        curves.layoutManager = layout;
        layout.myCurveManager = timing.sceneCurveManager = curves;
        timing.sceneLayoutManager = layout;
        // Index 0 is Paw, 1 is Flow and 2 is Volume; each list of scale maxima runs from small to
        // large.
        curves.CurveDefinitions = new[] {
            Curve("Paw", "PAW", CurveScaleType.PositiveOnly, 10, 20, 40, 60, 80),
            Curve("Flow", "Flow", CurveScaleType.Symmetric, 20, 40, 60, 80, 120),
            Curve("Volume", "Volume", CurveScaleType.PositiveOnly, 200, 400, 600, 800, 1200, 2000) };
        // Loop 0 plots Volume (definition 2) against Paw (definition 0), so its vertical buffer is
        // loopBuffers[2].
        curves.LoopIDArray = new[] { new LoopIDPair { VertCurveDefID = 2, HorizontalDefID = 0 } };
        curves.list_fullCurvesTimeScales = new[] { 7f, 14f, 21f, 28f, 56f }.Select(t => new CurveManager.CurveTimeScale(t, 2)).ToList();
        curves.list_halfCurvesTimeScales = new[] { 3.5f, 7f, 14f, 21f, 28f }.Select(t => new CurveManager.CurveTimeScale(t, 2)).ToList();

        trends = new GameObject("TrendManager").AddComponent<TrendManager>();
        trends.myLayoutManager = layout;
        layout.myTrendManager = trends;
        // Pcuff and a parameter without trend history get no trend but keep their index.
        trends.trendDefinitions = new[] { new TrendDefinition { ControlName = "Pcuff" }, new TrendDefinition { ControlName = "VDs/VTE", FirstID = "MDL_O_VDS_PER_VTE" },
                                          new TrendDefinition { ControlName = "Pressure", FirstID = "MDL_O_PMAX", SecondID = "PEEP" } };
        // This label is what the trend cursor text shows for the MDL_O_PMAX value, as "Ppeak : "
        // in the trend test.
        trends.ParamIDsToLabels = new List<ParamKeyToLabel> { new ParamKeyToLabel { key = "MDL_O_PMAX", label = "Ppeak" } };

        UnityPlayer.Frame();
        // Ventilation starts only after a first frame has run on all the components created above.
        vent.SetModeRunning();
    }

    /// <summary>
    /// Resets the player so that the next test's constructor starts from an empty scene.
    /// </summary>
    public void Dispose() => UnityPlayer.Reset();

    [Fact]
    public void CurvesFillFromTheVentilationAndFollowATimeScaleChange()
    {
        UnityPlayer.Run(3.5f);
        CurveBuffer paw = curves.curveBuffers[0];
        // The drawn Paw curve is found by its buffer, not by its place in the hierarchy.
        CurveDisplay display = layout.MainArea.GetComponentsInChildren<CurveDisplay>().First(d => d.MyCurveBuffer == paw);
        // 3.5 s of a 7 s sweep: half the 1024 samples, and pressure rises above PEEP.
        Assert.InRange(paw.availableSamples, 500, 520);
        Assert.True(paw.bufferValues.Take(paw.availableSamples).Max() > 10f);

        // There is one drawn point per available sample: the highest sample gives the highest
        // point, and x grows from the first point to the last.
        var points = (List<Vector3>)Field(display, "curvePoints");
        Assert.Equal(paw.availableSamples, points.Count);
        int highest = paw.bufferValues.IndexOf(paw.bufferValues.Take(paw.availableSamples).Max());
        Assert.Equal(points.Max(p => p.y), points[highest].y);
        Assert.True(points[0].x < points[points.Count - 1].x);

        // After a switch to 14 s, 3.5 s fill a quarter of the sweep, about 256 of 1024 samples.
        // The count therefore restarts at the change instead of continuing from about 512.
        timing.TimeText.text = "14 s";
        timing.SetTime();
        UnityPlayer.Run(3.5f);
        Assert.Equal(14f, paw.TimeScale);
        Assert.InRange(paw.availableSamples, 250, 262);
    }

    [Fact]
    public void ALoopIsDrawnAndAReferenceLoopSaved()
    {
        ClickField(1);
        curves.CreateLoop(0);
        LoopsDisplay loop = layout.MainArea.GetComponentInChildren<LoopsDisplay>();
        Assert.Same(curves.loopBuffers[2], loop.MyVerticalCurveBuffer);
        UnityPlayer.Run(3f);
        // The loop points drawn are the samples of the current breath.
        var drawnVolumes = (List<float>)Field(loop, "vertTrendVals");
        Assert.True(drawnVolumes.Count > 10);
        Assert.Equal(loop.MyVerticalCurveBuffer.bufferValues.Count, drawnVolumes.Count);

        loop.GetComponentInChildren<LoopSaveButton>().GetComponent<Button>().onClick.Invoke();
        UnityPlayer.Run(8f);
        Assert.NotNull(curves.ref_storedVERBuffer);
        Assert.True(loop.HasStoredBuffer());
        Assert.True(loop.MyVerticalCurveBuffer.storedBufferValues.Max() > 100f);
    }

    [Fact]
    public void ATrendHoldsTheRunAndItsRangeAndCursorWork()
    {
        ClickField(1);
        // The text "Pressure" matches the ControlName of the third trend definition, which trends
        // MDL_O_PMAX together with PEEP.
        trends.CreateTrendWithTextAsset(Text("Pressure"));
        TrendUI trend = layout.MainArea.GetComponentInChildren<TrendUI>();
        UnityPlayer.Run(70f);
        // One trend sample every 22 s, the newest first.
        float[] ppeak = trend.valueDataPoints[0].Where(v => v != Parameter.NEGATIVE_INVALID).ToArray();
        Assert.InRange(ppeak.Length, 3, 4);
        Assert.True(ppeak[0] > 10f);
        Assert.True(trend.valueXVals[0] > trend.valueXVals[1]);
        // The data key joins the two IDs, MDL_O_PMAX + PEEP, and its first series ends with the
        // newest shown value.
        Assert.Equal(ppeak[0], trends.GetTrendData("MDL_O_PMAXPEEP")[0].Last());

        var range = new GameObject("TrendRange").AddComponent<ChangeTrendsTime>();
        UnityPlayer.Frame();
        // 21600 s is 6 h; both the trend model and the TrendUI take it over.
        range.ChangeTrendTimeToSend(21600f);
        range.SetTrendTime();
        Assert.Equal(21600f, trend.m_trend.getTimeRange());
        Assert.Equal(21600f, trend.timeRange);

        // Enabling the cursor sets the static freeze flag, and disabling it clears the flag.
        var cursor = TrendCursor();
        cursor.gameObject.SetActive(true);
        Assert.True(TrendCursorControl.b_freezeIsActive);
        // Moving the slider to 1 puts the cursor on the newest sample, whose text uses the "0.##"
        // format; e.g. 23.456 shows as "Ppeak : 23.46".
        cursor.EditSlider(1f);
        UnityPlayer.Run(0.1f);
        Assert.Contains(trend.GetComponentsInChildren<Text>(), t => t.text == "Ppeak : " + ppeak[0].ToString("0.##"));
        cursor.gameObject.SetActive(false);
        Assert.False(TrendCursorControl.b_freezeIsActive);
    }

    [Fact]
    public void ThePVToolRunYieldsTheInflectionPoints()
    {
        var window = Rect("PVToolWindow", 600, 400);
        var pvDisplay = window.gameObject.AddComponent<PVToolCurveDisplay>();
        pvDisplay.myLayoutManager = layout;
        var pvManager = new GameObject("PVToolUIManager").AddComponent<PVToolUIManager>();
        SetField(pvManager, "pvCurveDisplay", pvDisplay);
        SetField(pvManager, "curveManager", curves);
        UnityPlayer.Run(5f);

        pvManager.StartPVTool();
        // The manoeuvre must begin within 20 s and end within a further 60 s. After it, both
        // inflection pressures are set and the lower lies below the upper.
        Assert.True(RunUntil(() => pvManager.PerformingManeuver, 20));
        Assert.True(RunUntil(() => !pvManager.PerformingManeuver, 60));
        Assert.NotEqual(PVAnalysis.OFF_VALUE, pvManager.LIP);
        Assert.NotEqual(PVAnalysis.OFF_VALUE, pvManager.UIP);
        Assert.True(pvManager.LIP < pvManager.UIP);
        Assert.True(pvDisplay.ref_verticalCurveBuffer.bufferValues.Count > 50);
    }

    [Fact]
    public void ALayoutChangeMovesThePanels()
    {
        RectTransform lung = layout.LungButton.GetComponent<RectTransform>();
        // In layout 1 the second panel starts halfway across: 0.5 × 1000 = 500.
        Assert.Equal(new Vector2(500, 0), lung.anchoredPosition);

        layout.SelectLayout(0);
        UnityPlayer.Frame();
        lung = layout.LungButton.GetComponent<RectTransform>();
        // Layout 0 stacks the panels: the second starts 0.5 × 600 = 300 down and is 1000 × 300. A
        // two-field panel gives each field half its height, so the Paw field is 1000 × 150.
        Assert.Equal(new Vector2(0, -300), lung.anchoredPosition);
        Assert.Equal(new Vector2(1000, 300), lung.sizeDelta);
        var pawField = layout.MainArea.GetComponentsInChildren<CurveDisplay>().First(d => d.MyCurveBuffer == curves.curveBuffers[0]).GetComponent<RectTransform>();
        Assert.Equal(new Vector2(1000, 150), pawField.sizeDelta);
        Assert.Equal("7 s", timing.MyDropDown.options[timing.MyDropDown.value].text);

        // Layout 3 keeps the time options of the layout before.
        layout.AvailableLayouts = layout.AvailableLayouts.Concat(layout.AvailableLayouts).ToArray();
        layout.SelectLayout(3);
        timing.TimeText.text = "14 s";
        timing.SetTime();
        Assert.Equal(14f, curves.curveBuffers[0].TimeScale);
    }

    [Fact]
    public void ASettingTileWithOnlyATextMeshShowsOff()
    {
        // With b_canBeOff set, an Oxygen value of 21 makes the tile's TextMeshPro value read Off.
        vent.parameterLogic.GetParam("Oxygen").ChangeValue(21);
        ButtonRefHolder tile = TestWorld.Make<ButtonRefHolder>("Oxygen", b =>
        {
            b.unity_ID = "Oxygen";
            b.altValue = new GameObject("Value").AddComponent<TMPro.TextMeshProUGUI>();
            SetField(b, "b_canBeOff", true);
        });
        Assert.Equal("Off", tile.altValue.text);
    }

    // ---- scene parts ----

    private static bool RunUntil(Func<bool> done, int maxSeconds)
    {
        for (int i = 0; i < maxSeconds && !done(); i++)
        {
            UnityPlayer.Run(1f);
        }
        return done();
    }

    /// <summary>
    /// buttonToField maps each field button to its field; First throws if no field has the
    /// position.
    /// </summary>
    private void ClickField(int position)
    {
        layout.buttonToField.First(b => b.Value.position == position).Key.onClick.Invoke();
    }

    private TrendCursorControl TrendCursor()
    {
        // The object stays inactive while its parts are added, so the cursor's enable handling
        // runs only when a test activates it.
        var go = new GameObject("TrendCursor");
        go.SetActive(false);
        var slider = new GameObject("Slider").AddComponent<Slider>();
        slider.transform.SetParent(go.transform);
        var cursor = go.AddComponent<TrendCursorControl>();
        slider.onValueChanged.AddListener(cursor.OnValueChanged);
        // One slider serves as the full, left and right slider.
        SetField(cursor, "sli_full", slider);
        SetField(cursor, "sli_left", slider);
        SetField(cursor, "sli_right", slider);
        return cursor;
    }

    /// <summary>
    /// With no parent, the object stays at the root of the scene.
    /// </summary>
    private static RectTransform Rect(string name, float width, float height, Transform parent = null)
    {
        var rt = new GameObject(name).AddComponent<RectTransform>();
        rt.SetParent(parent);
        rt.sizeDelta = new Vector2(width, height);
        return rt;
    }

    private static RectTransform Label(Transform parent)
    {
        RectTransform rt = Rect("Label", 60, 20, parent);
        rt.gameObject.AddComponent<Text>();
        return rt;
    }

    private static Text Text(string text)
    {
        var t = new GameObject("Text").AddComponent<Text>();
        t.text = text;
        return t;
    }

    private static LayoutType Layout(Rect top, Rect bottom)
    {
        // Each panel has two fields, which is why a panel's height is split in two.
        return new LayoutType { GraphicPanels = new[] { new GraphicPanel { Area = top, HasTwoFields = true }, new GraphicPanel { Area = bottom, HasTwoFields = true } } };
    }

    private static CurveDefinition Curve(string name, string id, CurveScaleType type, params float[] maxima)
    {
        // Each maximum becomes a scale from 0 with labels and markers at 0, half and the maximum;
        // e.g. 40 gives 0, 20, 40.
        return new CurveDefinition
        {
            DisplayName = name, DisplayUnit = "", ID = id, myCurveScaleType = type, DefaultScale = 1, CurveColor = Color.white,
            ScaleDefinitions = maxima.Select(m => new ScaleDefinition { MaxScale = m, MinScale = 0, ScaleLabels = new[] { 0, m / 2, m }, ScaleMarkerPositions = new[] { 0, m / 2, m } }).ToArray()
        };
    }

    /// <summary>
    /// Reads a private instance field by name. For a missing name GetField returns null, and the
    /// call then throws.
    /// </summary>
    private static object Field(object o, string name)
    {
        return o.GetType().GetField(name, BindingFlags.Instance | BindingFlags.NonPublic).GetValue(o);
    }

    private static void SetField(object o, string name, object value)
    {
        o.GetType().GetField(name, BindingFlags.Instance | BindingFlags.NonPublic).SetValue(o, value);
    }
}
