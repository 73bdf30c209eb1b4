/*
 * Holds the shared data and logic for series that store a low and a high Y value at each X.
 * HighLowSeries reads both values, while AreaSeries takes its low side from m_dBaseValue. Points
 * live in m_points in ascending X order, and only the first m_iPointCount entries are in use.
 * SolvePointCoordinates turns the visible part into pixel coordinates and remembers where it
 * stopped, so the next pass can continue from there; DeletePointsBeforeX trims old points and
 * shifts those remembered indices. Rendering results are cached in many NonSerialized draw-data
 * lists and per-scale column caches, which FreeDrawData empties and which the cursor, hit-test and
 * value-solving methods read. Point data is guarded by m_lockDataSetManipulationAccess and column
 * caches by m_lockCursorResolverData, while dependency-property callbacks copy new values into the
 * m_ fields and call ckvgs only when a value actually changes.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.Linq;
using System.Runtime.Serialization;
using System.Windows;
using Arction.Wpf.ChartingMVVM;
using Arction.Wpf.ChartingMVVM.Axes;
using Arction.Wpf.ChartingMVVM.DataCursor;
using Arction.Wpf.ChartingMVVM.EventMarkers;
using Arction.Wpf.ChartingMVVM.Titles;
using Arction.RenderingDefinitions;
using Arction.RenderingEngine;
using Arction.Wpf.ChartingMVVM.TypeConverters;
using Arction.Wpf.ChartingMVVM.Views.ViewXY;

// High-low series.

namespace Arction.Wpf.ChartingMVVM.SeriesXY
{
	/// <summary>
	/// HighLow series.
	/// </summary>
	[Serializable]
	[Description("HighLow series.")]
	[TypeConverter(typeof(GeneralTypeConverter))]
	public class HighLowSeriesBase : PointLineSeriesBase, ITrackable, IRealtimeShiftable, IPerPointColoredSeries,
		IDataReader, ISingleLineSeriesSolveResultReturningSeries, IDataCursor<PointDouble2D>
	{
    
    #region Internal member variables.

    /// <summary>
    /// Mirrors the Antialias dependency property. OnAntialiasChanged writes it only when the new
    /// value differs, and then signals ckvgs with 32u.
    /// </summary>
    internal bool m_bAntialias = false;
    internal Fill m_fill = null;
    internal Fill m_fillReverse = null;
    /// <summary>
    /// Mirrors UseLimits. Together with the two limits below, whose initial values 100 and 10 equal
    /// the defaults registered for ExceedLimitProperty and DeceedLimitProperty, field and property
    /// agree before any callback has run.
    /// </summary>
    internal bool m_bUseLimits = false;
    internal double m_dExceedLimit = 100.0;
    internal double m_dDeceedLimit = 10.0;
    /// <summary>
    /// The color fields come in pairs: these three hold the WPF colors, and the NonSerialized
    /// ColorRD fields further down hold the rendering form. Only the WPF copies survive
    /// serialization, which is why OnDeserialized rebuilds the rendering copies from them through
    /// UpdateRenderColors.
    /// </summary>
    private System.Windows.Media.Color m_colorSimpleHighlightUI;
    private System.Windows.Media.Color m_colorExceedUI;
    private System.Windows.Media.Color m_colorDeceedUI;
    /// <summary>
    /// Mirrors ScrollModePointsKeepLevel. The coerce callback keeps the property within 1 to 100,
    /// and the initial 5 equals the registered default.
    /// </summary>
    internal int m_iScrollModePointsKeepLevel = 5;

    /// <summary>
    /// Point storage where the array length is capacity, not count: only indices below
    /// m_iPointCount hold data, and they are kept in ascending X. The binary searches in
    /// SolveYValueAtXValue and DeletePointsBeforeX and the first/last reads in GetXMinMax depend on
    /// that order. DeletePointsBeforeX replaces the whole array, so do not hold a reference to it
    /// across calls that take m_lockDataSetManipulationAccess.
    /// </summary>
    internal HighLowSeriesPoint[] m_points = new HighLowSeriesPoint[ciPointInitialSize];

    #endregion

    #region Private (non-internal) member variables.

    /// <summary>
    /// Initial capacity of m_points. With 0 the series starts with an empty array, so every reader
    /// must check m_iPointCount before indexing.
    /// </summary>
    protected const int ciPointInitialSize = 0;

    #endregion

    #region Private (non-internal) auxiliary variables.

    /// <summary>
    /// Vertex buffer of the rendering device.
    /// </summary>
    [NonSerialized]
    internal object m_vertexBuffer = null;

    /// <summary>
    /// Second vertex buffer of the rendering device.
    /// </summary>
    [NonSerialized]
    internal object m_vertexBuffer2 = null;

    /// <summary>
    /// Simple highlight color in rendering format.
    /// </summary>
    [NonSerialized]
    internal ColorRD m_colorSimpleHighlight = Arction.RenderingDefinitions.ColorRD.FromArgb(128, Arction.RenderingDefinitions.ColorRD.White);

    /// <summary>
    /// Exceed color in rendering format.
    /// </summary>
    [NonSerialized]
    internal ColorRD m_colorExceed = Arction.RenderingDefinitions.ColorRD.Red;

    /// <summary>
    /// Deceed color in rendering format.
    /// </summary>
    [NonSerialized]
    internal ColorRD m_colorDeceed = Arction.RenderingDefinitions.ColorRD.Green;

    /// <summary>
    /// Temporary data caching structure used for implementing fast "solving columns".
    /// </summary>
    internal struct DrawColumnCache
    {
    	/// <summary>
    	/// Constructor.
    	/// </summary>
    	/// <param name="columns">Draw columns.</param>
    	/// <param name="completed">Completed flag.</param>
    	public DrawColumnCache(Arction.RenderingDefinitions.DrawColumnForArea[] columns, bool completed = false)
    	{
    		// Stores the given array reference as is, without copying. Completed defaults to
    		// false, so a freshly built cache counts as unfinished until a caller sets the flag.
    		Columns = columns;
    		Completed = completed;
    	}

    	/// <summary>
    	/// Draw columns.
    	/// </summary>
    	public Arction.RenderingDefinitions.DrawColumnForArea[] Columns;

    	/// <summary>
    	/// Completed flag.
    	/// </summary>
    	public bool Completed;
    }

    /// <summary>
    /// Temporary data caching structures used for counting cursor metrics and
    /// implementing fast "solving columns".
    /// </summary>
    [NonSerialized]
    internal List<ryeby<DrawColumnForArea>> m_drawColumnsPrimary = new List<ryeby<DrawColumnForArea>>();

    /// <summary>
    /// Draw column caches of the second chart scale.
    /// </summary>
    [NonSerialized]
    internal List<ryeby<DrawColumnForArea>> m_drawColumnsSecondary = new List<ryeby<DrawColumnForArea>>();

    #endregion

    #region Private (non-internal) temporary drawing resource variables.

    /// <summary>
    /// Used for storing temporary data in internal functions (used for speeding up the code).
    /// </summary>
    [NonSerialized]
    internal List<TriangleDrawDataList> m_lineLowTriangles = new List<TriangleDrawDataList>();

    /// <summary>
    /// Used for storing temporary data in internal functions (used for speeding up the code).
    /// </summary>
    [NonSerialized]
    internal List<DrawData> m_lineLowDrawData = new List<DrawData>();

    /// <summary>
    /// Used for storing temporary data in internal functions (used for speeding up the code).
    /// </summary>
    [NonSerialized]
    internal List<TriangleDrawDataList> m_lineHighTriangles = new List<TriangleDrawDataList>();

    /// <summary>
    /// Used for storing temporary data in internal functions (used for speeding up the code).
    /// </summary>
    [NonSerialized]
    internal List<DrawData> m_lineHighDrawData = new List<DrawData>();

    /// <summary>
    /// Used for storing temporary data in internal functions (used for speeding up the code).
    /// </summary>
    [NonSerialized]
    internal List<TriangleDrawDataList> m_fillTriangles = new List<TriangleDrawDataList>();

    /// <summary>
    /// Used for storing temporary data in internal functions (used for speeding up the code).
    /// </summary>
    [NonSerialized]
    internal List<DrawData> m_fillDrawData = new List<DrawData>();

    /// <summary>
    /// Used for storing temporary data in internal functions (used for speeding up the code).
    /// </summary>
    [NonSerialized]
    internal List<TriangleDrawDataList> m_fillReverseTriangles = new List<TriangleDrawDataList>();

    /// <summary>
    /// Used for storing temporary data in internal functions (used for speeding up the code).
    /// </summary>
    [NonSerialized]
    internal List<DrawData> m_fillReverseDrawData = new List<DrawData>();

    /// <summary>
    /// Used for storing temporary data in internal functions (used for speeding up the code).
    /// </summary>
    [NonSerialized]
    internal List<TriangleDrawDataList> m_pointsLowTriangles = new List<TriangleDrawDataList>();

    /// <summary>
    /// Used for storing temporary data in internal functions (used for speeding up the code).
    /// </summary>
    [NonSerialized]
    internal List<DrawData> m_pointsLowDrawData = new List<DrawData>();

    /// <summary>
    /// Used for storing temporary data in internal functions (used for speeding up the code).
    /// </summary>
    [NonSerialized]
    internal List<TriangleDrawDataList> m_pointsHighTriangles = new List<TriangleDrawDataList>();

    /// <summary>
    /// Used for storing temporary data in internal functions (used for speeding up the code).
    /// </summary>
    [NonSerialized]
    internal List<DrawData> m_pointsHighDrawData = new List<DrawData>();

    /// <summary>
    /// Style to use with points above the line i.e. points with higher values.
    /// </summary>
    internal PointShapeStyle m_pointStyleHigh = null;

    /// <summary>
    /// Style to use with points below the line i.e. points with lower values.
    /// </summary>
    internal PointShapeStyle m_pointStyleLow = null;

    /// <summary>
    /// Visibility of the points with lower values.
    /// </summary>
    internal bool m_bPointsVisibleLow = false;

    /// <summary>
    /// Visibility of the points with higher values.
    /// </summary>
    internal bool m_bPointsVisibleHigh = false;

    /// <summary>
    /// Line style that is used to draw the lower line between low values.
    /// </summary>
    internal LineStyle m_lineStyleLow = null;

    /// <summary>
    /// Visibility of the lower line.
    /// </summary>
    internal bool m_bLineVisibleLow = true;

    /// <summary>
    /// Used for storing temporary data in internal functions (used for speeding up the code).
    /// </summary>
    [NonSerialized]
    internal float m_fMarkerSizeCombined = 0.0f;

    /// <summary>
    /// Used for storing temporary data in internal functions (used for speeding up the code).
    /// </summary>
    [NonSerialized]
    internal float m_fMarkerSizeCombined2 = 0.0f;

    /// <summary>
    /// Used for storing temporary data in internal functions (used for speeding up the code).
    /// </summary>
    [NonSerialized]
    internal bool m_bOutline = false;

    /// <summary>
    /// Used for storing temporary data in internal functions (used for speeding up the code).
    /// </summary>
    [NonSerialized]
    internal float m_fMarkerOutlineSizeCombined = 0.0f;

    /// <summary>
    /// Used for storing temporary data in internal functions (used for speeding up the code).
    /// </summary>
    [NonSerialized]
    internal float m_fMarkerOutlineSizeCombined2 = 0.0f;

    /// <summary>
    /// Used for storing temporary data in internal functions (used for speeding up the code).
    /// </summary>
    [NonSerialized]
    internal DrawColumnForArea m_drawColumnTemp;

    /// <summary>
    /// Fill of the legend icon.
    /// </summary>
    internal Fill m_fillLegendIcon = null;

    /// <summary>
    /// Used for storing temporary data in internal functions (used for speeding up the code).
    /// </summary>
    [NonSerialized]
    internal DrawData m_drawDataLine = null;

    /// <summary>
    /// Used for storing temporary data in internal functions (used for speeding up the code).
    /// </summary>
    [NonSerialized]
    internal DrawData m_drawDataLineLow = null;

    /// <summary>
    /// Used for storing temporary data in internal functions (used for speeding up the code).
    /// </summary>
    [NonSerialized]
    internal DrawData m_drawMarkersHigh = null;

    /// <summary>
    /// Used for storing temporary data in internal functions (used for speeding up the code).
    /// </summary>
    [NonSerialized]
    internal DrawData m_drawMarkersLow = null;

    #endregion

    /// <summary>
    /// Delegate for event OldDataDroppedHandler.
    /// </summary>
    [Description("Delegate for event OldDataDroppedHandler.")]
    public delegate void OldDataDroppedEventHandler(object sender, OldDataDroppedHighLowSeriesBaseEventArgs e);

    /// <summary>
    /// Occurs when old data points have been dropped.
    /// </summary>
    [field: NonSerialized]
    [Description("Occurs when old data points have been dropped.")]
    public event OldDataDroppedEventHandler OldDataDropped;

    /// <summary>
    /// Line that the data cursor tracked last.
    /// </summary>
    private enum TrackedLine : int
    {
        /// <summary>
        /// Values written to m_trackedLine by GetNearestDataPoint; veldv reads them to pick which
        /// line's color to report.
        /// </summary>
        Low = 0,
        High = 1
    }

    /// <summary>
    /// Last line chosen by GetNearestDataPoint. It starts as Low, the zero value, but veldv still
    /// falls back to the main line color while m_lineStyleLow is null.
    /// </summary>
    [NonSerialized]
    private TrackedLine m_trackedLine;

        #region Auxiliary developer experience improving private variables (data verification).

        /// <summary>
        /// Used for storing temporary data in internal functions (used for speeding up the code).
        /// </summary>
        [NonSerialized]
        internal bool m_bUsePerPointColorData = true;

        /// <summary>
        /// Used for storing temporary data in internal functions (used for speeding up the code).
        /// </summary>
        [NonSerialized]
        internal bool m_bDrawDataCreated;

        #endregion

    #region Auxiliary developer experience improving private variables (point resolver data).

    /// <summary>
    /// Used for storing temporary data in internal functions (used for speeding up the code).
    /// </summary>
    [NonSerialized]
    internal PointColoringTarget m_pointColoringTarget;

    #endregion

    #region Construction, registeration and cleanup.

    /// <summary>
    /// Construct this class.
    /// This function is internal member function and should not be called by the programmer.
    /// </summary>
    internal HighLowSeriesBase() : base()
    {
    }

        /// <summary>
        /// Construct this class.
        /// This function is internal member function and should not be called by the programmer.
        /// </summary>
        /// <param name="owner">View to which to register the series.</param>
        /// <param name="axisX">X axis.</param>
        /// <param name="axisY">Y axis.</param>
        public HighLowSeriesBase(Views.ViewXY.ViewXY owner, AxisX axisX, AxisY axisY)
            : base(owner)
        {
            // Both axes are stored before eyyjr(owner) runs, so anything reached through that call
            // already sees m_axisX and m_axisY set.
            this.m_axisY = axisY;

            m_axisX = axisX;

            eyyjr(owner);
        }

    /// <summary>
    /// Construct internal resources. This function is not called by programmer, but automatically.
    /// </summary>
    protected override void Construct()
    {
        // base.Construct runs first so the base-created members exist. The inherited m_pointStyle
        // is then disposed and cleared, since this series keeps separate high and low point styles
        // in m_pointStyleHigh and m_pointStyleLow.
        base.Construct();

        if (m_pointStyle != null) { m_pointStyle.Dispose(); m_pointStyle = null; }

        // Create 2D fills for this XY series.
        CreateFill();
        // Builds m_fill in yellow and m_fillReverse in purple. Both methods dispose any earlier
        // instance first, so Construct can run again without holding on to old fills.
        CreateReversedFill();

        // UI colors are derived from the rendering-color initializers first, so the
        // SetCurrentValue calls below push red, green and alpha-128 white into the properties. The
        // change callbacks then find the same ColorRD already stored and return without signalling
        // ckvgs.
        UpdateUIColors();

        this.SetCurrentValue(ExceedColorProperty, this.m_colorExceedUI);
        this.SetCurrentValue(DeceedColorProperty, this.m_colorDeceedUI);

        this.SetCurrentValue(SimpleHighlightColorProperty, this.m_colorSimpleHighlightUI);
    }

        /// <summary>
        /// Each of these setters keeps a WPF color and its rendering conversion in step. jdoza
        /// takes the System.Windows.Media.Color and yields the ColorRD that drawing uses.
        /// </summary>
        private void SetDeceedColor(System.Windows.Media.Color color)
        {
            this.m_colorDeceedUI = color;
            this.m_colorDeceed = ExtensionsClass.jdoza(this.m_colorDeceedUI);
        }

        private void SetExceedColor(System.Windows.Media.Color color)
        {
            this.m_colorExceedUI = color;
            this.m_colorExceed = ExtensionsClass.jdoza(this.m_colorExceedUI);
        }

        private void SetSimpleHighlightColor(System.Windows.Media.Color color)
        {
            this.m_colorSimpleHighlightUI = color;
            this.m_colorSimpleHighlight = ExtensionsClass.jdoza(this.m_colorSimpleHighlightUI);
        }

        /// <summary>
        /// Converts rendering colors to WPF colors, the direction used at construction.
        /// UpdateRenderColors below goes the other way and runs after deserialization, when only
        /// the WPF copies were kept.
        /// </summary>
        private void UpdateUIColors()
        {
            this.m_colorDeceedUI = ExtensionsClass.jdozb(this.m_colorDeceed);
            this.m_colorExceedUI = ExtensionsClass.jdozb(this.m_colorExceed);
            this.m_colorSimpleHighlightUI = ExtensionsClass.jdozb(this.m_colorSimpleHighlight);
        }

        private void UpdateRenderColors()
        {
            this.m_colorDeceed = ExtensionsClass.jdoza(this.m_colorDeceedUI);
            this.m_colorExceed = ExtensionsClass.jdoza(this.m_colorExceedUI);
            this.m_colorSimpleHighlight = ExtensionsClass.jdoza(this.m_colorSimpleHighlightUI);
        }

        /// <summary>
        /// Create fill.
        /// </summary>
        protected virtual void CreateFill()
    {
        // The previous fill is disposed before it is replaced, so the series owns one normal fill
        // at a time; the new Fill gets this series as its parent node.
        if (this.m_fill != null)
        {
            this.m_fill.Dispose();
        }

        this.m_fill = new Fill((IChartNode)this);
        // The default color goes through ChartTools.xjasu with both m_color and m_colorUI passed
        // by reference. m_color is then mirrored into Fill.ColorProperty, and the fill is
        // published through FillProperty. OnFillChanged then sees the same reference already in
        // m_fill and does not call SetFill again.
        ChartTools.xjasu(ref this.m_fill.m_color, ColorRD.Yellow, ref this.m_fill.m_colorUI);
        this.m_fill.SetCurrentValue(Fill.ColorProperty, ExtensionsClass.jdozb(this.m_fill.m_color));
        this.SetCurrentValue(FillProperty, this.m_fill);
    }

    /// <summary>
    /// Create fill for reverse zone.
    /// </summary>
    protected virtual void CreateReversedFill()
    {
        if (this.m_fillReverse != null)
        {
            this.m_fillReverse.Dispose();
        }

        // Follows the same pattern as CreateFill but with purple. The reverse fill is not
        // published to any dependency property of this series; it is reached only through
        // m_fillReverse.
        this.m_fillReverse = new Fill((IChartNode)this);
        ChartTools.xjasu(ref this.m_fillReverse.m_color, ColorRD.Purple, ref this.m_fillReverse.m_colorUI);
        this.m_fillReverse.SetCurrentValue(Fill.ColorProperty, ExtensionsClass.jdozb(this.m_fillReverse.m_color));
    }

    /// <summary>
    /// Create line style.
    /// </summary>
    protected override void CreateLineStyle()
    {
        // Replaces the base defaults with a 2-pixel lime line with normal antialiasing. The fields
        // are set first and then copied into the LineStyle dependency properties, so both views of
        // the style agree.
        base.CreateLineStyle();

        m_lineStyle.m_dWidth = 2;
        m_lineStyle.m_enumAntiAliasing = LineAntialias.Normal;
        ChartTools.xjasu(ref m_lineStyle.m_color, ColorRD.Lime, ref m_lineStyle.m_colorUI);

        m_lineStyle.SetCurrentValue(LineStyle.WidthProperty, this.m_lineStyle.m_dWidth);
        m_lineStyle.SetCurrentValue(LineStyle.AntiAliasingProperty, this.m_lineStyle.m_enumAntiAliasing);
        m_lineStyle.SetCurrentValue(LineStyle.ColorProperty, ExtensionsClass.jdozb(this.m_lineStyle.m_color));
    }

    /// <summary>
    /// Create series title.
    /// </summary>
    protected override void CreateTitle()
    {
        // Resets the title to empty text, right/top alignment, no shadow and black color. As with
        // the other defaults, the fields are written first and the matching dependency properties
        // afterwards.
        base.CreateTitle();

        // Initial settings for new series.
        this.m_title.m_shadow.m_style = TextShadowStyle.Off;
        this.m_title.m_strTitleText = "";
        this.m_title.m_enumHorizAlign = AlignmentHorizontal.Right;
        this.m_title.m_enumVertAlign = AlignmentVertical.Top;
        // The old font reference is disposed before a new descriptor and font are built, so
        // repeated CreateTitle calls do not keep earlier font resources alive.
        if (this.m_title.m_fontRef != null)
        {
            this.m_title.m_fontRef.Dispose();
        }

        this.m_title.m_fontDescriptor
            = ryeap.npvxz(ryeao.qspkz);
        this.m_title.m_fontRef
            = ExtensionsClass.jdpdx(this.m_title.m_fontDescriptor, this.m_title);
        ChartTools.xjasu(ref this.m_title.m_color, ColorRD.Black, ref this.m_title.m_colorUI);

        this.m_title.m_shadow.SetCurrentValue(TextShadow.StyleProperty, this.m_title.m_shadow.m_style);
        this.m_title.SetCurrentValue(TitleBase.TextProperty, this.m_title.m_strTitleText);
        this.m_title.SetCurrentValue(SeriesTitle.HorizontalAlignProperty, this.m_title.m_enumHorizAlign);
        this.m_title.SetCurrentValue(SeriesTitle.VerticalAlignProperty, this.m_title.m_enumVertAlign);
        this.m_title.SetCurrentValue(TitleBase.FontProperty, this.m_title.m_fontRef);
        this.m_title.SetCurrentValue(TitleBase.ColorProperty, ExtensionsClass.jdozb(this.m_title.m_color));
        // Publishes the configured title through the series' TitleProperty as the last step, once
        // all its fields and properties are set.
        this.SetCurrentValue(TitleProperty, m_title);
    }
    
    /// <summary>
    /// Gets title of the series and if legend box content is visible.
    /// </summary>
    /// <param name="title">Name of the series which is used as a description in legend box.</param>
    /// <returns>True if shown in legend box.</returns>
    internal override bool wwiko(
            out string title)
    {
        // Returns the raw title text together with m_bShowInLegendBox. An empty title still
        // reports true when legend display is on.
        title = m_title.m_strTitleText;
        return m_bShowInLegendBox;
    }

    /// <summary>
    /// Gets the title color.
    /// </summary>
    /// <returns>Title color.</returns>
    internal override Arction.RenderingDefinitions.ColorRD wwikp()
	{
		// Returns the rendering-format title color, not the WPF copy kept in m_colorUI.
		return m_title.m_color;
	}

        /// <summary>
        /// Reads one point's values. For AreaSeries the low value is always m_dBaseValue instead of
        /// the stored YLow, so both series kinds interpolate the same way. There is no bounds
        /// check, so index must be below m_iPointCount.
        /// </summary>
        internal void GetPointValues(int index, out double x, out double yLow, out double yHigh)
        {
            x = m_points[index].X;

            AreaSeries areaSeries = this as AreaSeries;
            if (areaSeries != null)
            {
                yLow = areaSeries.m_dBaseValue;
            }
            else
            {
                yLow = m_points[index].YLow;
            }

            yHigh = m_points[index].YHigh;
        }

        /// <summary>
        /// Finds the cursor's low and high Y pixel coordinates at pixel X. When interpolate is
        /// false, x snaps to the column's NearestX and the column coordinates are used; the same
        /// happens when x already equals NearestX. Otherwise the two points around x are converted
        /// to pixels and interpolated linearly. Example: x1 100, x2 110, yLow from 200 to 180 and x
        /// 104 give 200 + 0.4 × (−20) = 192.
        /// </summary>
        internal void InterpolateCoordinates(ref float x, LineSeriesCoordinateSolveResult solveResult, bool interpolate, ref float yLowCoord, ref float yHighCoord, double sectionMin, double sectionMax)
		{
            int pointCount = this.m_iPointCount;
			if (interpolate)
			{
				float x1 = solveResult.NearestX;
				float x2 = solveResult.NearestX;
				// snapping
				if (x == solveResult.NearestX)
				{
					// return original point
					yLowCoord = solveResult.CoordBottom;
					yHighCoord = solveResult.CoordTop;
					return;
	            }

	            // Tells whether x lies on the side of NearestX that belongs to the earlier point:
	            // left of it on a normal X axis, right of it on a reversed one. Example: NearestX
	            // 120, x 115, axis not reversed gives true, so the segment from MinIndex − 1 to
	            // MinIndex is used.
	            bool beforeNearest = solveResult.NearestX < x && this.m_axisX.m_bReversed || x < solveResult.NearestX && !this.m_axisX.m_bReversed;

				// The chart scale and scale section under x are looked up because fpfkv converts
				// point X values to pixels relative to that section.
				int chartScaleIndex = this.m_axisX.fpfkq(x);

				PolyLineChartScaleSection section = this.m_axisX.fpfls((int)x, 0, chartScaleIndex, true);

	            double pointX;
	            double pointYLow;
	            double pointYHigh;

	            if (beforeNearest)
	            {
	                // There is no point before the first one, so x snaps to the column values
	                // instead of extrapolating.
	                int index = solveResult.MinIndex - 1;
	                if (index < 0)
	                {
	                    // just return original point without interpolation
	                    x = solveResult.NearestX;
	                    yLowCoord = solveResult.CoordBottom;
	                    yHighCoord = solveResult.CoordTop;
	                    return;
	                }

	                // index + 1 must still be a stored point, which holds whenever index <
	                // pointCount − 1; otherwise the column values are used.
	                if (index < pointCount - 1)
	                {
	                    this.GetPointValues(index, out pointX, out pointYLow, out pointYHigh);
	                    x1 = this.m_axisX.fpfkv(pointX, false, section);
	                    float yLow1 = this.m_axisY.kwhvt(pointYLow);
	                    float yHigh1 = this.m_axisY.kwhvt(pointYHigh);
	                    this.GetPointValues(index + 1, out pointX, out pointYLow, out pointYHigh);
	                    x2 = this.m_axisX.fpfkv(pointX, false, section);
	                    float yLow2 = this.m_axisY.kwhvt(pointYLow);
	                    float yHigh2 = this.m_axisY.kwhvt(pointYHigh);
	                    // deltaX is the pixel gap between the two points. Each Y moves by the same
	                    // fraction (x − x1)/deltaX along its own segment, with low and high
	                    // handled independently.
	                    float deltaX = x2 - x1;
	                    float deltaY = yLow2 - yLow1;
	                    yLowCoord = yLow1 + (x - x1) / deltaX * deltaY;
	                    deltaY = yHigh2 - yHigh1;
	                    yHighCoord = yHigh1 + (x - x1) / deltaX * deltaY;
	                    return;
	                }

	                // just return original point without interpolation
	                x = solveResult.NearestX;
	                yLowCoord = solveResult.CoordBottom;
	                yHighCoord = solveResult.CoordTop;
	                return;
	            }

	            // x is on the later side of NearestX, so the segment runs from MinIndex to
	            // MinIndex + 1.
	            int minIndex = solveResult.MinIndex;
	            if (minIndex < pointCount - 1)
	            {
	                this.GetPointValues(minIndex, out pointX, out pointYLow, out pointYHigh);
	                x1 = this.m_axisX.fpfkv(pointX, false, section);
	                float yLow1 = this.m_axisY.kwhvt(pointYLow);
	                float yHigh1 = this.m_axisY.kwhvt(pointYHigh);
	                this.GetPointValues(minIndex + 1, out pointX, out pointYLow, out pointYHigh);
	                x2 = this.m_axisX.fpfkv(pointX, false, section);
	                float yLow2 = this.m_axisY.kwhvt(pointYLow);
	                float yHigh2 = this.m_axisY.kwhvt(pointYHigh);
	                float deltaX = x2 - x1;
	                float deltaY = yLow2 - yLow1;
	                yLowCoord = yLow1 + (x - x1) / deltaX * deltaY;
	                deltaY = yHigh2 - yHigh1;
	                yHighCoord = yHigh1 + (x - x1) / deltaX * deltaY;
	            }
	            return;
	        }
            // Snapping mode: the cursor sits exactly on the column's pixel X with the column's top
            // and bottom coordinates.
            x = solveResult.NearestX;
			yLowCoord = solveResult.CoordBottom;
			yHighCoord = solveResult.CoordTop;
        }

        #endregion

        #region Cleanup.

        /// <summary>
        /// Free internal resources. This function is not called by programmer, but automatically.
        /// </summary>
        /// <param name="disposing"></param>
        protected override void Dispose(bool disposing)
    {
        // Owned sub-objects are disposed only on explicit disposal. Their references are cleared
        // in both cases, so later calls do not reach released objects.
        if (disposing)
        {
            if (m_fill != null)
            {
                m_fill.Dispose();
            }

            if (m_fillReverse != null)
            {
                m_fillReverse.Dispose();
            }

            if (m_fillLegendIcon != null)
            {
                m_fillLegendIcon.Dispose();
            }

            if (m_lineStyleLow != null)
            {
                m_lineStyleLow.Dispose();
            }

            if (this.m_pointStyleHigh != null)
            {
                this.m_pointStyleHigh.Dispose();
            }

            if (m_pointStyleLow != null)
            {
                m_pointStyleLow.Dispose();
            }

            if (m_fillLegendIcon != null)
            {
                m_fillLegendIcon.Dispose();
            }

            // FreeDrawData runs while m_fill, m_fillReverse and the chart fields still hold their
            // objects, because it reads them to release draw data and to decide per-point
            // coloring.
            FreeDrawData(false);
        }

        // These references are cleared whether or not disposing is set. base.Dispose runs last,
        // after this class has dropped its own references.
        m_fill = null;
        m_fillReverse = null;
        m_fillLegendIcon = null;
        m_vertexBuffer = null;
        m_vertexBuffer2 = null;

        m_lineStyleLow = null;
        this.m_pointStyleHigh = null;
        m_pointStyleLow = null;

        base.Dispose(disposing);
    }

        #endregion

        /// <summary>
        /// Recalculate series statistics.
        /// Called automatically when min-max statistics may have changed.
        /// </summary>
        public override void InvalidateData()
    {
            // The first and last points are the X extremes because points are kept in ascending X.
            // On an empty series XMin and XMax keep their previous values.
            if (this.m_iPointCount > 0)
        {
            m_stat.XMin = m_points[0].X;
            m_stat.XMax = m_points[m_iPointCount - 1].X;
        }

        // Call base InvalidateData();
        base.InvalidateData();
    }

    #region Property set functions.

    /// <summary>
    /// Change fill.
    /// </summary>
    /// <param name="fill">New fill.</param>
    private void SetFill(Fill fill)
    {
        // The same reference needs no change, and in particular the current fill is not disposed.
        if (this.m_fill == fill)
        {
            return;
        }

        // The replaced fill is disposed here, so a Fill object handed to this series should not
        // stay in use elsewhere afterwards.
        if (this.m_fill != null)
        {
            this.m_fill.Dispose();
        }

        this.m_fill = fill;

        // A non-null fill is attached to this series through yspxo. A null value falls through to
        // CreateFill, which builds a default and writes it back into FillProperty, so m_fill is
        // never left null after SetFill.
        if (this.m_fill != null)
        {
            this.m_fill.yspxo(this);
            return;
        }

        CreateFill();
    }

    #endregion

        /// <summary>
        /// Point coloring target.
        /// </summary>
        Arction.RenderingDefinitions.PointColoringTarget IPerPointColoredSeries.PointColoringTaget
        {
        get
        {
                // This explicit interface member returns the field that
                // OnIndividualPointColoringChanged keeps in step with
                // IndividualPointColoringProperty.
                return this.m_pointColoringTarget;
        }
    }

    /// <summary>
    /// Free all the temporary (buffered internally, for the sake of drawing speed) draw data.
    /// Note: The internal code can re-create all the necessary draw data when/if needed.
    /// </summary>
    internal override void FreeDrawData(bool disposing = false)
    {
        // Every cached triangle and draw-data list goes through jdpbf. The lists are passed by
        // value, so the fields keep their list objects for later drawing to refill.
        ExtensionsClass.jdpbf<TriangleDrawDataList>(m_fillTriangles);
        ExtensionsClass.jdpbf<TriangleDrawDataList>(m_fillReverseTriangles);
        ExtensionsClass.jdpbf<DrawData>(m_fillDrawData);
        ExtensionsClass.jdpbf<DrawData>(m_fillReverseDrawData);
        ExtensionsClass.jdpbf<TriangleDrawDataList>(xmixb);
        ExtensionsClass.jdpbf<DrawData>(xmixc);
        ExtensionsClass.jdpbf<TriangleDrawDataList>(m_lineHighTriangles);
        ExtensionsClass.jdpbf<DrawData>(m_lineHighDrawData);
        ExtensionsClass.jdpbf<TriangleDrawDataList>(m_lineLowTriangles);
        ExtensionsClass.jdpbf<DrawData>(m_lineLowDrawData);
        ExtensionsClass.jdpbf<TriangleDrawDataList>(xmixf);
        ExtensionsClass.jdpbf<DrawData>(xmixg);
        ExtensionsClass.jdpbf<TriangleDrawDataList>(m_pointsHighTriangles);
        ExtensionsClass.jdpbf<DrawData>(m_pointsHighDrawData);
        ExtensionsClass.jdpbf<TriangleDrawDataList>(m_pointsLowTriangles);
        ExtensionsClass.jdpbf<DrawData>(m_pointsLowDrawData);

        // Emptying the column caches makes SolveYCoordAtXCoord report NoPointsFound until new
        // columns are built.
        if (m_drawColumnsPrimary != null)
        {
            m_drawColumnsPrimary.Clear();
        }

        if (m_drawColumnsSecondary != null)
        {
            m_drawColumnsSecondary.Clear();
        }

        if (m_fill != null)
        {
            m_fill.yidqo();
        }

        if (m_fillReverse != null)
        {
            m_fillReverse.yidqo();
        }

        if (m_fillLegendIcon != null)
        {
            m_fillLegendIcon.yidqo();
        }

        // DisposeAndNull also clears its field. The marker and xmixd entries go through Dispose
        // and are set to null a few lines later, so every one of these fields ends up null.
        DrawData.DisposeAndNull(ref xmirg);
        DrawData.DisposeAndNull(ref m_drawDataLine);
        DrawData.DisposeAndNull(ref xmixh);
        DrawData.DisposeAndNull(ref m_drawDataLineLow);
        DrawData.Dispose(xmixd);
        DrawData.Dispose(m_drawMarkersLow);
        DrawData.Dispose(m_drawMarkersHigh);
        // Vertex buffers are released through the chart's rendering device when the chart check
        // passes and a device exists. Otherwise, if any gradient or draw data is still held,
        // LightningChart.cslxl(1, true) is called instead. Either way both buffer fields are
        // nulled afterwards.
        if (ExtensionsClass.jdpbu(m_chart, false) && m_chart.m_rd != null)
        {
            m_chart.m_rd.DisposeVertexBuffer(ref m_vertexBuffer);
            m_chart.m_rd.DisposeVertexBuffer(ref m_vertexBuffer2);
        }
        else if (HasGradientOrDrawData())
        {
            LightningChart.cslxl(1, true);
        }

        // Gradient bitmaps are released after the vertex buffers. DisposeFillBitmaps checks each
        // fill for null itself.
        DisposeFillBitmaps();
        m_vertexBuffer = null;
        m_vertexBuffer2 = null;
        xmixd = null;
        m_drawMarkersLow = null;
        m_drawMarkersHigh = null;
        xmiwi = -1;

        // Decides whether the next draw needs per-point color data, checking in this order. A
        // palette turns it off and a non-empty xmiym turns it on. An AreaSeries needs it unless
        // its fill is ColorOnly without gradient; any other non-HighLowSeries, or one without
        // fill, does not. A HighLowSeries with a ColorOnly fill that either has no gradient or has
        // a ColorOnly reverse fill follows whether the reverse fill has a gradient. Example: both
        // fills ColorOnly with gradients Disabled give false. Every other fill setup turns it on.
        bool usePerPointColorData;
        if (m_bUsePalette)
        {
            usePerPointColorData = false;
        }
        else if (xmiym != null && xmiym.Length != 0)
        {
            usePerPointColorData = true;
        }
        else if (this is AreaSeries
            && m_fill != null
            && !(m_fill.m_enumStyle == RectFillStyle.ColorOnly
                && m_fill.m_enumGradientFillType == RectGradientFillType.Disabled))
        {
            usePerPointColorData = true;
        }
        else if (!(this is HighLowSeries) || m_fill == null)
        {
            usePerPointColorData = false;
        }
        else if (m_fill.m_enumStyle == RectFillStyle.ColorOnly
            && (m_fill.m_enumGradientFillType == RectGradientFillType.Disabled
                || m_fillReverse.m_enumStyle == RectFillStyle.ColorOnly))
        {
            usePerPointColorData = m_fillReverse.m_enumGradientFillType != RectGradientFillType.Disabled;
        }
        else
        {
            usePerPointColorData = true;
        }

        // The decision is stored for the drawing code, and m_bDrawDataCreated is set to false to
        // record that no draw data exists now.
        this.m_bUsePerPointColorData = usePerPointColorData;

        this.m_bDrawDataCreated = false;

        // base.FreeDrawData runs last, after this class has released its own lists and buffers.
        base.FreeDrawData(disposing);
    }

        /// <summary>
        /// Returns true when any fill still has a left or right gradient bitmap, or any vertex
        /// buffer or line draw data is still held. FreeDrawData consults it only when the rendering
        /// device cannot be reached.
        /// </summary>
        private bool HasGradientOrDrawData()
        {
            bool hasData = false;

            if (m_fill != null)
            {
                hasData = m_fill.m_bitmapLeftGrad != null
                    || m_fill.m_bitmapRightGrad != null;
            }

            if (m_fillReverse != null)
            {
                hasData = hasData
                    || m_fillReverse.m_bitmapLeftGrad != null
                    || m_fillReverse.m_bitmapRightGrad != null;
            }

            if (m_fillLegendIcon != null)
            {
                hasData = hasData
                    || m_fillLegendIcon.m_bitmapLeftGrad != null
                    || m_fillLegendIcon.m_bitmapRightGrad != null;
            }

            if (this.m_vertexBuffer != null)
            {
                hasData = true;
            }

            if (this.m_vertexBuffer2 != null)
            {
                hasData = true;
            }

            if (xmirg != null)
            {
                hasData = true;
            }

            if (m_drawDataLine != null)
            {
                hasData = true;
            }

            if (xmixh != null)
            {
                hasData = true;
            }

            if (m_drawDataLineLow != null)
            {
                hasData = true;
            }

            if (xmixd != null)
            {
                hasData = true;
            }

            return hasData;
        }

        internal void DisposeFillBitmaps()
        {
            // Dispose all attached gradient bitmaps.
            if (m_fill != null && m_fill.m_bitmapFill != null && 0 <= m_fill.m_bitmapFill.m_iData)
            {
                // Only bitmap fills with a non-negative m_iData are released; a negative value is
                // skipped. The handle is passed by reference to jdpcf with m_chart, and the
                // normal, reverse and legend-icon fills are handled the same way.
                ExtensionsClass.jdpcf(m_chart, ref m_fill.m_bitmapFill.m_iData);
            }
            if (m_fillReverse != null && m_fillReverse.m_bitmapFill != null && 0 <= m_fillReverse.m_bitmapFill.m_iData)
            {
                ExtensionsClass.jdpcf(m_chart, ref m_fillReverse.m_bitmapFill.m_iData);
            }
            if (this.m_fillLegendIcon != null && m_fillLegendIcon.m_bitmapFill != null && 0 <= this.m_fillLegendIcon.m_bitmapFill.m_iData)
            {
                ExtensionsClass.jdpcf(this.m_chart, ref this.m_fillLegendIcon.m_bitmapFill.m_iData);
            }
        }

        internal override void wwikr()
        {
            // After the base step only the two line draw-data objects are released and nulled.
            // Unlike FreeDrawData, fills, markers and column caches are kept.
            base.wwikr();

            DrawData.DisposeAndNull(ref m_drawDataLine);
            DrawData.DisposeAndNull(ref m_drawDataLineLow);
        }

        #region XMin and XMax.

        /// <summary>
        /// Gets the series X axis metrics, can be used to scale the axis to fit the series content.
        /// </summary>
        /// <param name="xMin"></param>
        /// <param name="xMax"></param>
        /// <returns></returns>
        public override bool GetXMinMax(out double xMin, out double xMax)
    {
            // Outputs are zeroed first, so an empty series returns false with 0 and 0.
            xMin = 0;
            xMax = 0;

            // Ascending X order makes the first and last points the extremes, so no scan is
            // needed.
            if (this.m_iPointCount > 0)
        {
            xMin = m_points[0].X;
            xMax = m_points[this.m_iPointCount - 1].X;
            return true;
        }
        return false;
    }

    #endregion

    #region Axis autofitting functions.

    /// <summary>
    /// Gets the Y min-max values for this series visible points, based on given X axis range.
    /// This function is internal. Use higher-level functionalities or inherited class functions to do the automatic fitting.
    /// </summary>
    /// <param name="yMin">Y minimum value reserved for the variable, which is given to this function.</param>
    /// <param name="yMax">Y maximum value reserved for the variable, which is given to this function.</param>
    /// <param name="xRangeMin">Minimum of X axis value limitation.</param>
    /// <param name="xRangeMax">Maximum of X axis value limitation.</param>
    /// <param name="ignoreZeros">If set to true then ignore all point values equal to zero.</param>
    /// <returns>True if succeeded to auto-fit.</returns>
    public override bool GetMinMaxFromXRange(out double yMin, out double yMax, double xRangeMin, double xRangeMax, bool ignoreZeros)
    {
        // Starts at the point at or just before xRangeMin, so the segment crossing the left edge
        // counts. Example: X values 0, 10, 20, 30 and xRangeMin 15 start at index 1, the point
        // with X = 10.
        int firstPointIndex = SeekVisibleRangeStartPointIndex(xRangeMin, 0);
        // −1 means there is no data or all points lie left of the range. Starting at m_iPointCount
        // skips the loop, and the method returns false.
        if (firstPointIndex < 0)
            firstPointIndex = this.m_iPointCount;
        // Both bounds start outside any real value, so the first accepted Y replaces both.
        double yMinTemp = double.MaxValue;
        double yMaxTemp = double.MinValue;

        bool success = false;
            for (int i = firstPointIndex; i < this.m_iPointCount; i++)
        {
            // Points are sorted, so the first point beyond xRangeMax ends the scan.
            if (m_points[i].X > xRangeMax)
                break;
            // High and low values are folded into one min/max pair. With ignoreZeros, a zero is
            // skipped for that side only.
            double y = this.m_points[i].YHigh;
            if (!ignoreZeros || y != 0)
            {
                if (y > yMaxTemp)
                    yMaxTemp = y;
                if (y < yMinTemp)
                    yMinTemp = y;
            }

            y = this.m_points[i].YLow;
            if (!ignoreZeros || y != 0)
            {
                if (y > yMaxTemp)
                    yMaxTemp = y;
                if (y < yMinTemp)
                    yMinTemp = y;
            }

            // success is set for every point reached, even one whose values were both skipped as
            // zeros. A range holding only zeros therefore returns true with yMin = double.MaxValue
            // and yMax = double.MinValue.
            success = true;
        }
        yMin = yMinTemp;
        yMax = yMaxTemp;

        return success;
    }

    #endregion

    #region Data Solving

    /// <summary>
    /// Solves the screen coordinates of the visible data points.
    /// </summary>
    /// <param name="xAxisMin">X axis minimum.</param>
    /// <param name="xAxisMax">X axis maximum.</param>
    /// <param name="width">Width of the graph area.</param>
    /// <param name="marginLeft">Left margin.</param>
    /// <param name="marginRight">Right margin.</param>
    /// <param name="chartScaleIndex">Chart scale index.</param>
    /// <param name="minimumX">Minimum X value to solve.</param>
    /// <param name="extraPointCount">Number of points to solve before the visible range.</param>
    /// <param name="lowCoords">Coordinates of the low values.</param>
    /// <param name="xOffset">X coordinate offset.</param>
    /// <param name="colors">Point colors.</param>
    /// <returns>Coordinates of the high values.</returns>
    internal PointFloat[] SolvePointCoordinates(double xAxisMin, double xAxisMax, int width, int marginLeft, int marginRight, int chartScaleIndex, double minimumX, int extraPointCount, out PointFloat[] lowCoords, double xOffset, out int[] colors)
    {
        // Outputs start as an empty color array and null low coordinates, which is what callers
        // receive on every early return.
        colors = new int[0];
        lowCoords = null;
        // Nothing can be solved without both axes, a chart and at least one point.
        if (m_axisY == null || m_axisX == null || m_chart == null || m_iPointCount < 1)
        {
            return null;
        }

        float graphTop, graphHeight;
        // graphTop and graphHeight give the Y axis segment in pixels; every Y coordinate below is
        // measured from graphTop.
        m_axisY.GetGraphSegmentTopAndHeight(out graphTop, out graphHeight);
        bool xReversed = m_axisX.m_bReversed;
        bool yReversed = m_axisY.m_bReversed;
        double left = marginLeft;
        double right = width - marginRight;
        // On a reversed X axis the right edge moves one pixel inward.
        if (xReversed)
        {
            right--;
        }
        double graphWidth = width - left - marginRight;
        double yAxisMin = m_axisY.m_dMinimum;
        double yAxisMax = m_axisY.m_dMaximum;
        bool yLogarithmic = m_axisY.m_scaleType == ScaleType.Logarithmic;
        bool xLogarithmic = m_axisX.m_scaleType == ScaleType.Logarithmic;
        // Log-space limits for the logarithmic X branch, computed up front even when the axis is
        // linear.
        double xAxisMinLog = m_axisX.dcfeu(xAxisMin);
        double xAxisMaxLog = m_axisX.dcfeu(xAxisMax);
        double xScale = 1.0;
        double yScale = 1.0;
        // Pixels per X unit. Example: width 800, margins 50 and 50 and range 0 to 100 give (800 −
        // 1 − 100)/100 = 6.99. A zero range keeps the scale at 1 and avoids a division by zero.
        if (xAxisMax - xAxisMin != 0.0)
        {
            xScale = (width - 1 - marginLeft - marginRight) / (xAxisMax - xAxisMin);
        }
        // Pixels per Y unit. Example: graph height 301 and range 0 to 10 give 300/10 = 30; a zero
        // range keeps 1.
        if (yAxisMax - yAxisMin != 0.0)
        {
            yScale = (graphHeight - 1f) / (yAxisMax - yAxisMin);
        }
        // For scale 0, when the axis has both m_chartScaleBack and xmjoo, the edges, width, X
        // scale and X limits come from those objects. This overrides the xAxisMin and xAxisMax
        // passed in.
        if (chartScaleIndex == 0 && m_axisX.m_chartScaleBack != null && m_axisX.xmjoo != null)
        {
            left = m_axisX.m_chartScaleBack.cunxg.Left;
            right = m_axisX.m_chartScaleBack.cunxg.Right;
            xScale = m_axisX.xmjoo.ywtpm.uelrp;
            graphWidth = m_axisX.m_chartScaleBack.cunxg.Width;
            xAxisMin = m_axisX.m_chartScaleBack.cunxb;
            xAxisMax = m_axisX.m_chartScaleBack.cunxc;
        }

        // startIndex is the first point to convert; highCoords stays null if the locked section
        // returns early.
        int startIndex = -1;
        PointFloat[] highCoords = null;
        // Per-point colors are copied only when a coloring target is set; otherwise the colors
        // array keeps zeros.
        bool useColors = m_pointColoringTarget != PointColoringTarget.Off;

        // The array and count are read under the data lock, so DeletePointsBeforeX cannot swap
        // m_points in the middle of the pass.
        lock (m_lockDataSetManipulationAccess)
        {
            // Points before minimumX are skipped as well. If even the last point lies left of
            // startX, nothing is visible.
            double startX = Math.Max(xAxisMin, minimumX);
            if (m_points[m_iPointCount - 1].X < startX)
            {
                return null;
            }

            // xmiwt == −1 means no earlier pass left an end index, so the start is searched. The
            // search begins at the index saved for this scale, xmiwo for scale 0 or xmiwp for
            // scale 1, and never starts earlier than xmiwq. Otherwise the pass resumes right after
            // the last point solved before.
            if (xmiwt == -1)
            {
                startX = Math.Max(startX, xmiwq);
                int seekStartIndex = xmiwo;
                if (chartScaleIndex == 1)
                {
                    seekStartIndex = xmiwp;
                }
                startIndex = SeekVisibleRangeStartPointIndex(startX, seekStartIndex);
            }
            else
            {
                startIndex = xmiwt + 1;
            }

            // Steps back extraPointCount points. Example: startIndex 7 with 3 extra points gives
            // 4, and an index below the extra count clamps to 0.
            if (startIndex < extraPointCount)
            {
                startIndex = 0;
            }
            else
            {
                startIndex -= extraPointCount;
            }

            // When fpfks reports true for this scale, the start is searched again from xAxisMin,
            // seeded one point before the current start.
            if (m_axisX.fpfks(chartScaleIndex))
            {
                startIndex = SeekVisibleRangeStartPointIndex(xAxisMin, 0 < startIndex ? startIndex - 1 : 0);
            }

            // A negative index from the search means no point reaches the start value.
            if (startIndex < 0)
            {
                return null;
            }

            // The start is saved for this scale, so the next search begins near it.
            if (chartScaleIndex == 1)
            {
                xmiwp = startIndex;
            }
            else
            {
                xmiwo = startIndex;
            }

            // Records the total count and the X of the first point considered.
            m_stat.PointCount = m_iPointCount;
            if (startIndex <= m_iPointCount - 1)
            {
                m_stat.VisibleXMin = m_points[startIndex].X;
            }

            // For AreaSeries the low side is fixed at m_dBaseValue, and lowCoords stays null
            // because only high coordinates are produced.
            bool isHighLow = this is HighLowSeries;
            double baseValue = 0.0;
            if (!isHighLow)
            {
                baseValue = ((AreaSeries)this).m_dBaseValue;
            }

            // Upper bound on output points; the arrays are trimmed to the real count after the
            // loop.
            int capacity = m_iPointCount - startIndex + 1;
            highCoords = new PointFloat[capacity];
            colors = new int[capacity];
            if (isHighLow)
            {
                lowCoords = new PointFloat[capacity];
            }

            int count = 0;
            double visibleYMin = double.MaxValue;
            double visibleYMax = double.MinValue;
            // tsvir may seed the visible Y range before the loop folds in each written point's
            // values.
            tsvir(this, ref visibleYMin, ref visibleYMax, m_iPointCount - 1);
            // Counts every point the loop reaches, including points dropped by data breaking,
            // because it is incremented before those checks.
            int visiblePointCount = 0;
            bool stoppedAtRangeEnd = false;
            double x = 0.0;
            double yHigh = 0.0;
            double yLow = 0.0;
            if (!isHighLow)
            {
                yLow = baseValue;
            }
            float lastXCoord = 0f;
            double roundedX = 0.0;
            // Pixel span of the Y segment, used by the logarithmic mapping.
            double yRangeInPixels = graphHeight - 1.0;
            // Data breaking drops a point whose X or high value equals m_dataBreaking.m_dValue, or
            // is NaN when xmhzm is set. A dropped point adds no coordinate, so its neighbours
            // become adjacent in the output.
            bool dataBreaking = tsvio();
            bool breakOnNaN = dataBreaking && m_dataBreaking.xmhzm;

            for (int i = startIndex; i < m_iPointCount; i++)
            {
                visiblePointCount++;
                float yHighCoord = 0f;
                float yLowCoord = 0f;
                x = m_points[i].X;
                yHigh = m_points[i].YHigh;

                if (dataBreaking
                    && ((breakOnNaN && ChartTools.xjary(yHigh))
                        || (breakOnNaN && ChartTools.xjary(x))
                        || yHigh == m_dataBreaking.m_dValue
                        || x == m_dataBreaking.m_dValue))
                {
                    continue;
                }

                // The low value is read only for HighLowSeries; for AreaSeries yLow stays at the
                // base value set before the loop.
                if (isHighLow)
                {
                    yLow = m_points[i].YLow;
                }

                // Same break test for the low side. A low value equal to the break value counts
                // only when it differs from baseValue, which is 0 for HighLowSeries.
                if (dataBreaking
                    && ((breakOnNaN && isHighLow && ChartTools.xjary(yLow))
                        || (breakOnNaN && ChartTools.xjary(x))
                        || (yLow == m_dataBreaking.m_dValue && yLow != baseValue)
                        || x == m_dataBreaking.m_dValue))
                {
                    continue;
                }

                double xCoord;
                // Logarithmic X maps the log value linearly onto graphWidth − 1 pixels. A reversed
                // axis measures from the right edge instead of the left.
                if (xLogarithmic)
                {
                    if (xReversed)
                    {
                        xCoord = right - (m_axisX.dcfeu(m_points[i].X) - xAxisMinLog) * (graphWidth - 1.0) / (xAxisMaxLog - xAxisMinLog);
                    }
                    else
                    {
                        xCoord = left + (m_axisX.dcfeu(m_points[i].X) - xAxisMinLog) * (graphWidth - 1.0) / (xAxisMaxLog - xAxisMinLog);
                    }
                }
                else if (xReversed)
                {
                    xCoord = right - (m_points[i].X - xAxisMin) * xScale;
                }
                else
                {
                    xCoord = left + (m_points[i].X - xAxisMin) * xScale;
                }

                // Pixel Y grows downwards. A normal axis measures up from the segment bottom,
                // graphTop + graphHeight − 1, and a reversed one down from graphTop.
                if (yLogarithmic)
                {
                    if (yReversed)
                    {
                        yHighCoord = graphTop + (float)((m_axisY.dcfeu(yHigh) - m_axisY.xmjlr) * yRangeInPixels / (m_axisY.xmjlq - m_axisY.xmjlr));
                        yLowCoord = graphTop + (float)((m_axisY.dcfeu(yLow) - m_axisY.xmjlr) * yRangeInPixels / (m_axisY.xmjlq - m_axisY.xmjlr));
                    }
                    else
                    {
                        yHighCoord = graphTop + graphHeight - 1f - (float)((m_axisY.dcfeu(yHigh) - m_axisY.xmjlr) * yRangeInPixels / (m_axisY.xmjlq - m_axisY.xmjlr));
                        yLowCoord = graphTop + graphHeight - 1f - (float)((m_axisY.dcfeu(yLow) - m_axisY.xmjlr) * yRangeInPixels / (m_axisY.xmjlq - m_axisY.xmjlr));
                    }
                }
                else if (yReversed)
                {
                    // Subtracting the negated product equals adding (value − min) × yScale, so
                    // larger values lie further below graphTop.
                    yLowCoord = graphTop - (float)((yLow - yAxisMin) * -yScale);
                    yHighCoord = graphTop - (float)((yHigh - yAxisMin) * -yScale);
                }
                else
                {
                    // Example: graphTop 20, height 301, yScale 30 and value 5 give 20 + 300 − 150
                    // = 170.
                    yLowCoord = graphTop + graphHeight - 1f - (float)((yLow - yAxisMin) * yScale);
                    yHighCoord = graphTop + graphHeight - 1f - (float)((yHigh - yAxisMin) * yScale);
                }

                // xOffset shifts the pixel, then the value is rounded half away from zero by
                // adding or subtracting 0.5 before truncation. Example: 399.5 becomes 400 and −2.7
                // becomes −3.
                roundedX = xCoord + xOffset;
                if (roundedX < 0.0)
                {
                    roundedX = (int)(roundedX - 0.5);
                }
                else
                {
                    roundedX = (int)(roundedX + 0.5);
                }
                float xCoordRounded = (float)roundedX;

                // The loop stops once the previous point already reached xAxisMax, so the first
                // point at or beyond the right edge is the last one output. That point's X, its
                // unrounded pixel X and its index are saved in xmiwq, xmixk and xmiwt for the next
                // pass.
                if (i > 0 && m_points[i - 1].X >= xAxisMax)
                {
                    m_stat.VisibleXMax = m_points[i - 1].X;
                    xmiwq = m_points[i - 1].X;
                    xmixk = lastXCoord;
                    xmiwt = i - 1;
                    stoppedAtRangeEnd = true;
                    break;
                }

                // High and low use the same rounded X, so both coordinates of a point share one
                // pixel column.
                highCoords[count].X = xCoordRounded;
                highCoords[count].Y = yHighCoord;
                // The cast requires the stored point type to implement IColorPointInt whenever a
                // coloring target is set.
                if (useColors)
                {
                    colors[count] = ((IColorPointInt)m_points[i]).ColorInt;
                }
                if (isHighLow)
                {
                    lowCoords[count].X = xCoordRounded;
                    lowCoords[count].Y = yLowCoord;
                }
                count++;

                // The visible Y range covers both the high and the low value of every written
                // point.
                if (yHigh < visibleYMin)
                {
                    visibleYMin = yHigh;
                }
                if (yHigh > visibleYMax)
                {
                    visibleYMax = yHigh;
                }
                if (yLow < visibleYMin)
                {
                    visibleYMin = yLow;
                }
                if (yLow > visibleYMax)
                {
                    visibleYMax = yLow;
                }

                // Unrounded pixel X of this point, kept for the stop bookkeeping above.
                lastXCoord = (float)xCoord;
            }

            // When the loop ran to the end, the last point becomes the resume position. The next
            // pass then continues after it, minus extraPointCount, and mostly solves newly added
            // points.
            if (m_iPointCount > 0 && !stoppedAtRangeEnd)
            {
                xmiwq = m_points[m_iPointCount - 1].X;
                xmixk = lastXCoord;
                xmiwt = m_iPointCount - 1;
            }

            m_stat.VisibleYMax = visibleYMax;
            m_stat.VisibleYMin = visibleYMin;
            m_stat.VisiblePointCount = visiblePointCount;
            // Outputs are trimmed to the number of points actually written, so all returned arrays
            // have the same length.
            Array.Resize(ref highCoords, count);
            Array.Resize(ref colors, count);
            if (lowCoords != null)
            {
                Array.Resize(ref lowCoords, count);
            }
        }

        return highCoords;
    }

    /// <summary>
    /// Gets the first X coordinate of the existing draw data.
    /// </summary>
    /// <param name="axisX">X axis.</param>
    /// <param name="coord">First X coordinate.</param>
    /// <returns>True if a coordinate was found.</returns>
    internal bool GetFirstXCoord(AxisX axisX, out float coord)
    {
        // Collects the draw data of the first entry of each triangle list plus every plain
        // draw-data list. It asks the rendering device for each one's first X and keeps the
        // smallest on a normal axis or the largest on a reversed one.
        bool ascending = !axisX.m_bReversed;
        float minCoord = float.MaxValue;
        float maxCoord = float.MinValue;
        float value;
        List<DrawData> drawDataList = new List<DrawData>();

        if (m_fillTriangles != null && m_fillTriangles.Count > 0 && m_fillTriangles[0].qbhsz != null)
        {
            drawDataList.AddRange(m_fillTriangles[0].qbhsz);
        }
        if (m_fillDrawData != null)
        {
            drawDataList.AddRange(m_fillDrawData);
        }
        if (m_fillReverseTriangles != null && m_fillReverseTriangles.Count > 0 && m_fillReverseTriangles[0].qbhsz != null)
        {
            drawDataList.AddRange(m_fillReverseTriangles[0].qbhsz);
        }
        if (m_fillReverseDrawData != null)
        {
            drawDataList.AddRange(m_fillReverseDrawData);
        }
        if (m_lineLowTriangles != null && m_lineLowTriangles.Count > 0 && m_lineLowTriangles[0].qbhsz != null)
        {
            drawDataList.AddRange(m_lineLowTriangles[0].qbhsz);
        }
        if (m_lineLowDrawData != null)
        {
            drawDataList.AddRange(m_lineLowDrawData);
        }
        if (m_lineHighTriangles != null && m_lineHighTriangles.Count > 0 && m_lineHighTriangles[0].qbhsz != null)
        {
            drawDataList.AddRange(m_lineHighTriangles[0].qbhsz);
        }
        if (m_lineHighDrawData != null)
        {
            drawDataList.AddRange(m_lineHighDrawData);
        }
        if (m_pointsHighTriangles != null && m_pointsHighTriangles.Count > 0 && m_pointsHighTriangles[0].qbhsz != null)
        {
            drawDataList.AddRange(m_pointsHighTriangles[0].qbhsz);
        }
        if (m_pointsHighDrawData != null)
        {
            drawDataList.AddRange(m_pointsHighDrawData);
        }
        if (m_pointsLowTriangles != null && m_pointsLowTriangles.Count > 0 && m_pointsLowTriangles[0].qbhsz != null)
        {
            drawDataList.AddRange(m_pointsLowTriangles[0].qbhsz);
        }
        if (m_pointsLowDrawData != null)
        {
            drawDataList.AddRange(m_pointsLowDrawData);
        }
        if (xmixb != null && xmixb.Count > 0 && xmixb[0].qbhsz != null)
        {
            drawDataList.AddRange(xmixb[0].qbhsz);
        }
        if (xmixc != null)
        {
            drawDataList.AddRange(xmixc);
        }
        if (xmixf != null && xmixf.Count > 0 && xmixf[0].qbhsz != null)
        {
            drawDataList.AddRange(xmixf[0].qbhsz);
        }
        if (xmixg != null)
        {
            drawDataList.AddRange(xmixg);
        }

        for (int i = 0; i < drawDataList.Count; i++)
        {
            DrawData drawData = drawDataList[i];
            if (m_chart.m_rd.GetFirstXCoord(drawData, out value))
            {
                if (ascending && value < minCoord)
                {
                    minCoord = value;
                }
                else if (!ascending && value > maxCoord)
                {
                    maxCoord = value;
                }
            }
        }

        // A sentinel still in place means no draw data reported a coordinate, and the method
        // returns false.
        if (ascending)
        {
            coord = minCoord;
            return coord < float.MaxValue;
        }

        coord = maxCoord;
        return coord > float.MinValue;
    }

    /// <summary>
    /// Seek visible data-point range start point array index.
    /// </summary>
    /// <param name="startXValue">X value of the start of the visible range.</param>
    /// <param name="currentRangeStartPointIndex">Start index of the current visible range.</param>
    /// <returns></returns>
    protected int SeekVisibleRangeStartPointIndex(double startXValue, int currentRangeStartPointIndex)
    {
        // Finds the index of the point at or just before startXValue, starting from a hint index.
        // It returns −1 when there are no points or all lie left of startXValue, and 0 when the
        // walk finds nothing.
        int pointIndex = 0;
        int rangePointIndex = currentRangeStartPointIndex;

        // check the trivial cases
            if (this.m_iPointCount == 0)
            return -1;

            if (m_points[this.m_iPointCount - 1].X < startXValue)
            return -1;

        int iVisibleRangeStartPointIndex = 0;

        // get the point set where we seek the point
            if (rangePointIndex < this.m_iPointCount)
        {
            // A hint past the current count, for example after points were deleted, is ignored and
            // the search starts at 0.
            iVisibleRangeStartPointIndex = rangePointIndex;
        }

        bool bFound = false;

        // With the hint to the right of the target, the search walks left to the last point with X
        // ≤ startXValue. Example: X 0, 10, 20, 30, hint 3 and start 15 give index 1.
        if (m_points[iVisibleRangeStartPointIndex].X > startXValue)
        {
            // we need to seek backwards
            for (int i = iVisibleRangeStartPointIndex; i >= 0; --i)
            {
                if (m_points[i].X <= startXValue)
                {
                    pointIndex = i;
                    bFound = true;
                    break;
                }
            }
        }
        else
        {
            // we need to seek forward
            for (int i = iVisibleRangeStartPointIndex; i < this.m_iPointCount; ++i)
            {
                // With the hint at or left of the target, the search walks right to the first X ≥
                // startXValue and steps back one if it overshot, so the segment crossing
                // startXValue is kept. Example: hint 0 and start 15 reach X 20 at index 2, then
                // step back to 1.
                if (startXValue <= m_points[i].X)
                {
                    pointIndex = i;
                    if (startXValue < m_points[i].X && pointIndex > 0)
                        pointIndex--;
                    bFound = true;
                    break;
                }
            }
        }

        // Reached only when the leftward walk passes index 0, because every point from the hint
        // back lies right of startXValue.
        if (!bFound)
            return 0;

        return pointIndex;
    }

    #endregion

    #region Coordinate and value solving.

    double IDataReader.veldw(int index)
    {
        // The range check uses m_points.Length, the capacity, rather than m_iPointCount; only
        // indices outside the array give NaN.
        if (m_points != null && 0 <= index && index < m_points.Length)
        {
            return m_points[index].X;
        }
        return double.NaN;
    }

    double IDataReader.veldx(int index)
    {
        // Works like the X reader but returns the high value.
        if (m_points != null && 0 <= index && index < m_points.Length)
        {
            return m_points[index].YHigh;
        }
        return double.NaN;
    }

    /// <summary>
    /// Finds the draw column nearest to the given X coordinate.
    /// </summary>
    /// <param name="x">X coordinate.</param>
    /// <param name="columnCaches">Draw column caches.</param>
    /// <param name="cacheIndex">Index of the cache holding the column.</param>
    /// <returns>Index of the column within the cache.</returns>
    private int FindColumnIndex(float x, List<ryeby<DrawColumnForArea>> columnCaches, out int cacheIndex)
    {
        // Two-level binary search: first the cache whose range starts at or before x, then the
        // column inside it. The ceiling midpoint lets low = mid always make progress. Example:
        // caches starting at pixels 0, 100 and 200 with x 150 select cache 1.
        cacheIndex = -1;
        if (columnCaches == null)
        {
            return -1;
        }
        int high = columnCaches.Count - 1;
        int low = 0;
        // On a reversed axis pixel X falls as the index rises, so the test uses each cache's last
        // column and the directions swap.
        if (this.m_axisX.m_bReversed)
        {
            while (low != high)
            {
                int mid = (int)Math.Ceiling(((double)low + (double)high) / 2.0);
                if (x < columnCaches[mid].pkrmr[columnCaches[mid].pkrmr.Length - 1].iX)
                {
                    low = mid;
                    continue;
                }
                high = mid - 1;
            }
        }
        else
        {
            while (low != high)
            {
                int mid = (int)Math.Ceiling(((double)low + (double)high) / 2.0);
                if (x < columnCaches[mid].pkrmr[0].iX)
                {
                    high = mid - 1;
                }
                else
                {
                    low = mid;
                }
            }
        }
        cacheIndex = low;
        DrawColumnForArea[] columns = columnCaches[low].pkrmr;
        int columnLow = 0;
        int columnHigh = columns.Length - 1;

        if (this.m_axisX.m_bReversed)
        {
            while (columnLow != columnHigh)
            {
                int mid = (int)Math.Ceiling(((double)columnLow + (double)columnHigh) / 2.0);
                if (x < columns[mid].iX)
                {
                    columnLow = mid;
                    continue;
                }
                columnHigh = mid - 1;
            }
        }
        else
        {
            while (columnLow != columnHigh)
            {
                int mid = (int)Math.Ceiling(((double)columnLow + (double)columnHigh) / 2.0);
                if (x < columns[mid].iX)
                {
                    columnHigh = mid - 1;
                }
                else
                {
                    columnLow = mid;
                }
            }
        }

        return columnLow;
    }

    /// <summary>
    /// Internal function which solves the data point directly above/below the specified X coordinate.
    /// This function is used for example for solving data for mouse cursoring functions.
    /// </summary>
    /// <param name="x">X coordinate at which the Y value shall be solved.</param>
    /// <param name="useDIP">Indicates if x-coordinate value is in device independent pixels.</param>
    /// <returns>Solve result structure.</returns>
    public LineSeriesCoordinateSolveResult SolveYCoordAtXCoord(float x, bool useDIP = false)
    {
        // −1 marks not found. The cache is located under the cursor lock, and the solve itself
        // runs in SolveYCoordAtXCoordInternal, which takes the lock again.
        int chartScaleIndex = -1;
        int columnCacheIndex = -1;
        if (useDIP)
        {
            // DIP input is converted to device pixels first, because the column caches hold pixel
            // positions.
            x = DpiHelper.DipToPx(x, true);
        }
        lock (m_lockCursorResolverData)
        {
            // fpfkq gives the chart scale under x. A negative result means x lies on no scale, and
            // the call ends with NoPointsFound.
            chartScaleIndex = this.m_axisX.fpfkq(x);
            if (chartScaleIndex < 0)
            {
                LineSeriesCoordinateSolveResult result = default(LineSeriesCoordinateSolveResult);
                result.SolveStatus = LineSeriesSolveStatus.NoPointsFound;
                return result;
            }
            // Scale 0 reads the primary caches and any other scale the secondary ones. The first
            // cache whose pkrmp..pkrmq range contains x is used.
            List<ryeby<DrawColumnForArea>> columnCaches = (chartScaleIndex == 0) ? this.m_drawColumnsPrimary : this.m_drawColumnsSecondary;
            if (columnCaches != null && 0 < columnCaches.Count)
            {
                for (int i = 0; i < columnCaches.Count; i++)
                {
                    ryeby<DrawColumnForArea> item = columnCaches[i];
                    if (item.pkrmp <= x && x <= item.pkrmq)
                    {
                        columnCacheIndex = i;
                        break;
                    }
                }
            }
        }
        if (columnCacheIndex == -1)
        {
            return new LineSeriesCoordinateSolveResult
            {
                SolveStatus = LineSeriesSolveStatus.NoPointsFound
            };
        }
        return this.SolveYCoordAtXCoordInternal(x, chartScaleIndex, columnCacheIndex);
    }

    /// <summary>
    /// Internal function which solves the data point directly above/below the specified X coordinate.
    /// This function is used for example for solving data for mouse cursoring functions.
    /// </summary>
    /// <param name="x">X coordinate at which the Y value shall be solved.</param>
    /// <param name="chartScaleIndex">Chart scale index.</param>
    /// <param name="drawColumnIndex">Index of the draw column cache, or -1 to search.</param>
    /// <returns>Solve result structure.</returns>
    internal LineSeriesCoordinateSolveResult SolveYCoordAtXCoordInternal(float x, int chartScaleIndex, int drawColumnIndex = -1)
    {
        // Coordinates start at 0, so a failed solve returns zeros with NoPointsFound.
        LineSeriesCoordinateSolveResult result = default(LineSeriesCoordinateSolveResult);
        result.CoordTop = 0f;
        result.CoordBottom = 0f;
        result.NearestX = 0f;
        if (m_iPointCount < 1)
        {
            result.SolveStatus = LineSeriesSolveStatus.NoPointsFound;
            return result;
        }

        lock (m_lockCursorResolverData)
        {
            // With a known cache index the columns are solved directly. The index must be valid
            // for that scale's list.
            if (0 <= drawColumnIndex)
            {
                // use previously solved column index to speed up
                if (chartScaleIndex == 1)
                {
                    SolveColumnAtCoord((int)x, ref result, this.m_drawColumnsSecondary[drawColumnIndex].pkrmr);
                }
                else
                {
                    SolveColumnAtCoord((int)x, ref result, this.m_drawColumnsPrimary[drawColumnIndex].pkrmr);
                }
                return result;
            }

            List<ryeby<DrawColumnForArea>> list;

            // solve the draw column index -> need to iterate
            if (chartScaleIndex == 1)
            {
                list = this.m_drawColumnsSecondary;
            }
            else
            {
                list = this.m_drawColumnsPrimary;
            }

            // Without an index, every cache covering x is solved. When several caches cover x, the
            // OK result whose NearestX lies closest to x wins.
            if (list != null && 0 < list.Count)
            {
                // Starts above any pixel distance, so the first OK result is always taken.
                float nearestDistance = int.MaxValue;
                LineSeriesCoordinateSolveResult nearestResult = result;
                for (int j = 0; j < list.Count; j++)
                {
                    ryeby<DrawColumnForArea> item = list[j];
                    if (item.pkrmp <= x && x <= item.pkrmq)
                    {
                        DrawColumnForArea[] columns = item.pkrmr;
                        if (columns != null && columns.Length != 0)
                        {
                            SolveColumnAtCoord((int)x, ref result, columns);
                            if (result.SolveStatus == LineSeriesSolveStatus.OK)
                            {
                                float distance = Math.Abs(result.NearestX - x);
                                if (distance < nearestDistance)
                                {
                                    nearestDistance = distance;
                                    nearestResult = result;
                                }
                            }
                        }
                    }
                }
                if (nearestResult.SolveStatus == LineSeriesSolveStatus.OK)
                {
                    return nearestResult;
                }
            }
            result.SolveStatus = LineSeriesSolveStatus.NoPointsFound;
        }
        return result;
    }

    /// <summary>
    /// Trims rendered geometry on the old side of xValue. The value becomes one pixel X, and every
    /// draw data in all the triangle and draw-data lists is cut there. The cut keeps data after
    /// that pixel on a normal axis and before it on a reversed axis, where older values lie to the
    /// right.
    /// </summary>
    internal void DeleteDrawDataBeforeX(AxisX axisX, double xValue)
    {
        // ValueToCoord(xValue, true) gives the cut position in the same pixel space as the draw
        // data.
        float end = axisX.ValueToCoord(xValue, true);
        if (this.m_fillTriangles != null)
        {
            for (int i = 0; i < this.m_fillTriangles.Count; i++)
            {
                for (int j = 0; j < this.m_fillTriangles[i].qbhsz.Count; j++)
                {
                    DrawData drawData = this.m_fillTriangles[i].qbhsz[j];
                    if (axisX.m_bReversed)
                    {
                        m_chart.m_rd.DeleteRenderingDataAfterX(drawData, end);
                    }
                    else
                    {
                        m_chart.m_rd.DeleteRenderingDataBeforeX(drawData, end);
                    }
                }
            }
        }
        if (this.m_fillDrawData != null)
        {
            for (int i = 0; i < this.m_fillDrawData.Count; i++)
            {
                DrawData drawData = this.m_fillDrawData[i];
                if (axisX.m_bReversed)
                {
                    m_chart.m_rd.DeleteRenderingDataAfterX(drawData, end);
                }
                else
                {
                    m_chart.m_rd.DeleteRenderingDataBeforeX(drawData, end);
                }
            }
        }
        if (this.m_fillReverseTriangles != null)
        {
            for (int i = 0; i < this.m_fillReverseTriangles.Count; i++)
            {
                for (int j = 0; j < this.m_fillReverseTriangles[i].qbhsz.Count; j++)
                {
                    DrawData drawData = this.m_fillReverseTriangles[i].qbhsz[j];
                    if (axisX.m_bReversed)
                    {
                        m_chart.m_rd.DeleteRenderingDataAfterX(drawData, end);
                    }
                    else
                    {
                        m_chart.m_rd.DeleteRenderingDataBeforeX(drawData, end);
                    }
                }
            }
        }
        if (this.m_fillReverseDrawData != null)
        {
            for (int i = 0; i < this.m_fillReverseDrawData.Count; i++)
            {
                DrawData drawData = this.m_fillReverseDrawData[i];
                if (axisX.m_bReversed)
                {
                    m_chart.m_rd.DeleteRenderingDataAfterX(drawData, end);
                }
                else
                {
                    m_chart.m_rd.DeleteRenderingDataBeforeX(drawData, end);
                }
            }
        }
        if (this.m_lineLowTriangles != null)
        {
            for (int i = 0; i < this.m_lineLowTriangles.Count; i++)
            {
                for (int j = 0; j < this.m_lineLowTriangles[i].qbhsz.Count; j++)
                {
                    DrawData drawData = this.m_lineLowTriangles[i].qbhsz[j];
                    if (axisX.m_bReversed)
                    {
                        m_chart.m_rd.DeleteRenderingDataAfterX(drawData, end);
                    }
                    else
                    {
                        m_chart.m_rd.DeleteRenderingDataBeforeX(drawData, end);
                    }
                }
            }
        }
        if (this.m_lineLowDrawData != null)
        {
            for (int i = 0; i < this.m_lineLowDrawData.Count; i++)
            {
                DrawData drawData = this.m_lineLowDrawData[i];
                if (axisX.m_bReversed)
                {
                    m_chart.m_rd.DeleteRenderingDataAfterX(drawData, end);
                }
                else
                {
                    m_chart.m_rd.DeleteRenderingDataBeforeX(drawData, end);
                }
            }
        }
        if (this.m_lineHighTriangles != null)
        {
            for (int i = 0; i < this.m_lineHighTriangles.Count; i++)
            {
                for (int j = 0; j < this.m_lineHighTriangles[i].qbhsz.Count; j++)
                {
                    DrawData drawData = this.m_lineHighTriangles[i].qbhsz[j];
                    if (axisX.m_bReversed)
                    {
                        m_chart.m_rd.DeleteRenderingDataAfterX(drawData, end);
                    }
                    else
                    {
                        m_chart.m_rd.DeleteRenderingDataBeforeX(drawData, end);
                    }
                }
            }
        }
        if (this.m_lineHighDrawData != null)
        {
            for (int i = 0; i < this.m_lineHighDrawData.Count; i++)
            {
                DrawData drawData = this.m_lineHighDrawData[i];
                if (axisX.m_bReversed)
                {
                    m_chart.m_rd.DeleteRenderingDataAfterX(drawData, end);
                }
                else
                {
                    m_chart.m_rd.DeleteRenderingDataBeforeX(drawData, end);
                }
            }
        }
        if (this.m_pointsHighTriangles != null)
        {
            for (int i = 0; i < this.m_pointsHighTriangles.Count; i++)
            {
                for (int j = 0; j < this.m_pointsHighTriangles[i].qbhsz.Count; j++)
                {
                    DrawData drawData = this.m_pointsHighTriangles[i].qbhsz[j];
                    if (axisX.m_bReversed)
                    {
                        m_chart.m_rd.DeleteRenderingDataAfterX(drawData, end);
                    }
                    else
                    {
                        m_chart.m_rd.DeleteRenderingDataBeforeX(drawData, end);
                    }
                }
            }
        }
        if (this.m_pointsHighDrawData != null)
        {
            for (int i = 0; i < this.m_pointsHighDrawData.Count; i++)
            {
                DrawData drawData = this.m_pointsHighDrawData[i];
                if (axisX.m_bReversed)
                {
                    m_chart.m_rd.DeleteRenderingDataAfterX(drawData, end);
                }
                else
                {
                    m_chart.m_rd.DeleteRenderingDataBeforeX(drawData, end);
                }
            }
        }
        if (this.m_pointsLowTriangles != null)
        {
            for (int i = 0; i < this.m_pointsLowTriangles.Count; i++)
            {
                for (int j = 0; j < this.m_pointsLowTriangles[i].qbhsz.Count; j++)
                {
                    DrawData drawData = this.m_pointsLowTriangles[i].qbhsz[j];
                    if (axisX.m_bReversed)
                    {
                        m_chart.m_rd.DeleteRenderingDataAfterX(drawData, end);
                    }
                    else
                    {
                        m_chart.m_rd.DeleteRenderingDataBeforeX(drawData, end);
                    }
                }
            }
        }
        if (this.m_pointsLowDrawData != null)
        {
            for (int i = 0; i < this.m_pointsLowDrawData.Count; i++)
            {
                DrawData drawData = this.m_pointsLowDrawData[i];
                if (axisX.m_bReversed)
                {
                    m_chart.m_rd.DeleteRenderingDataAfterX(drawData, end);
                }
                else
                {
                    m_chart.m_rd.DeleteRenderingDataBeforeX(drawData, end);
                }
            }
        }
        if (this.xmixb != null)
        {
            for (int i = 0; i < this.xmixb.Count; i++)
            {
                for (int j = 0; j < this.xmixb[i].qbhsz.Count; j++)
                {
                    DrawData drawData = this.xmixb[i].qbhsz[j];
                    if (axisX.m_bReversed)
                    {
                        m_chart.m_rd.DeleteRenderingDataAfterX(drawData, end);
                    }
                    else
                    {
                        m_chart.m_rd.DeleteRenderingDataBeforeX(drawData, end);
                    }
                }
            }
        }
        if (this.xmixc != null)
        {
            for (int i = 0; i < this.xmixc.Count; i++)
            {
                DrawData drawData = this.xmixc[i];
                if (axisX.m_bReversed)
                {
                    m_chart.m_rd.DeleteRenderingDataAfterX(drawData, end);
                }
                else
                {
                    m_chart.m_rd.DeleteRenderingDataBeforeX(drawData, end);
                }
            }
        }
        if (this.xmixf != null)
        {
            for (int i = 0; i < this.xmixf.Count; i++)
            {
                for (int j = 0; j < this.xmixf[i].qbhsz.Count; j++)
                {
                    DrawData drawData = this.xmixf[i].qbhsz[j];
                    if (axisX.m_bReversed)
                    {
                        m_chart.m_rd.DeleteRenderingDataAfterX(drawData, end);
                    }
                    else
                    {
                        m_chart.m_rd.DeleteRenderingDataBeforeX(drawData, end);
                    }
                }
            }
        }
        if (this.xmixg != null)
        {
            for (int i = 0; i < this.xmixg.Count; i++)
            {
                DrawData drawData = this.xmixg[i];
                if (axisX.m_bReversed)
                {
                    m_chart.m_rd.DeleteRenderingDataAfterX(drawData, end);
                }
                else
                {
                    m_chart.m_rd.DeleteRenderingDataBeforeX(drawData, end);
                }
            }
        }
        // Primary caches that start before the cut are dropped from the front of the list.
        // Example: with five caches and the first kept at index 2, entries 2 to 4 move to 0 to 2
        // and the last two are removed. If no cache starts at or after the cut, or the first one
        // already does, the list is left as is.
        if (this.m_drawColumnsPrimary != null)
        {
            if (this.m_drawColumnsPrimary != null && 0 < this.m_drawColumnsPrimary.Count)
            {
                int firstKeptIndex = -1;
                for (int i = 0; i < this.m_drawColumnsPrimary.Count; i++)
                {
                    if (end <= this.m_drawColumnsPrimary[i].pkrmp)
                    {
                        firstKeptIndex = i;
                        break;
                    }
                }
                if (0 < firstKeptIndex)
                {
                    for (int i = firstKeptIndex; i < this.m_drawColumnsPrimary.Count; i++)
                    {
                        this.m_drawColumnsPrimary[i - firstKeptIndex] = this.m_drawColumnsPrimary[i];
                    }
                    this.m_drawColumnsPrimary.RemoveRange(this.m_drawColumnsPrimary.Count - firstKeptIndex, firstKeptIndex);
                }
            }
            // Whenever the primary list exists, the secondary caches are cleared entirely rather
            // than trimmed.
            if (this.m_drawColumnsSecondary != null)
            {
                this.m_drawColumnsSecondary.Clear();
            }
        }
    }

    /// <summary>
    /// Solve results.
    /// </summary>
    /// <param name="x">X coordinate.</param>
    /// <param name="result">Solve result.</param>
    /// <param name="columns">Draw columns.</param>
    private void SolveColumnAtCoord(int x, ref LineSeriesCoordinateSolveResult result, Arction.RenderingDefinitions.DrawColumnForArea[] columns)
    {
        // Binary search over a column array sorted by pixel X, descending on a reversed axis. A
        // position outside the first or last column clamps to that column.
        if (columns == null)
        {
            result.SolveStatus = LineSeriesSolveStatus.NoPointsFound;
            return;
        }
        int low = 0;
        int high = columns.Length - 1;
        bool axisXReversed = this.m_axisX.m_bReversed;
        if (axisXReversed)
        {
            if (columns[low].iX <= x)
            {
                this.SetResultFromColumn(ref result, columns[low]);
                return;
            }
            if (x <= columns[high].iX)
            {
                this.SetResultFromColumn(ref result, columns[high]);
                return;
            }
        }
        else
        {
            if (x <= columns[low].iX)
            {
                this.SetResultFromColumn(ref result, columns[low]);
                return;
            }
            if (columns[high].iX <= x)
            {
                this.SetResultFromColumn(ref result, columns[high]);
                return;
            }
        }
        // The bisection keeps x between columns[low] and columns[high], and an exact pixel match
        // returns at once.
        int mid = high / 2;
        for (;;)
        {
            DrawColumnForArea column = columns[mid];
            if (x < column.iX)
            {
                if (axisXReversed)
                {
                    low = mid;
                }
                else
                {
                    high = mid;
                }
            }
            else if (column.iX < x)
            {
                if (axisXReversed)
                {
                    high = mid;
                }
                else
                {
                    low = mid;
                }
            }
            else
            {
                this.SetResultFromColumn(ref result, column);
                return;
            }
            // Once the bracket is two neighbours, the closer column wins, with ties going to high.
            // Example: columns at 10, 12, 15, 20 and x 14 give low 1 (12 < 14), then high 2 (15 >
            // 14); distances 2 and 1 select the column at 15.
            if (high - low < 2)
            {
                break;
            }
            mid = (high + low) / 2;
        }
        if (Math.Abs(columns[low].iX - x) < Math.Abs(columns[high].iX - x))
        {
            this.SetResultFromColumn(ref result, columns[low]);
            return;
        }
        this.SetResultFromColumn(ref result, columns[high]);
    }

    /// <summary>
    /// Fills the solve result from a draw column.
    /// </summary>
    /// <param name="result">Solve result.</param>
    /// <param name="column">Draw column.</param>
    private void SetResultFromColumn(ref LineSeriesCoordinateSolveResult result, Arction.RenderingDefinitions.DrawColumnForArea column)
    {
        // Copies the column's first point index, pixel X and point count, then picks which Y
        // extremes become CoordTop and CoordBottom.
        result.MinIndex = column.iMinIndex;
        result.NearestX = column.iX;
        result.PointCount = column.iPointsInColumn;
        result.SolveStatus = LineSeriesSolveStatus.OK;

        // The choice depends on whether Y is reversed, whether this is a HighLowSeries, and the
        // sign of iReverseCount. On a normal Y axis with a non-negative iReverseCount, CoordTop is
        // fLowMinY and CoordBottom is fHighMaxY.
        if (this.m_axisY.m_bReversed)
        {
            if (this is HighLowSeries)
            {
                if (0 <= column.iReverseCount)
                {
                    result.CoordTop = column.fHighMinY;
                    result.CoordBottom = column.fLowMaxY;
                }
                else
                {
                    result.CoordTop = column.fLowMinY;
                    result.CoordBottom = column.fHighMaxY;
                }
            }
            else
            {
                result.CoordTop = column.fHighMaxY;
                result.CoordBottom = column.fHighMinY;
            }
        }
        else if (0 <= column.iReverseCount)
        {
            result.CoordTop = column.fLowMinY;
            result.CoordBottom = column.fHighMaxY;
        }
        else
        {
            result.CoordTop = column.fHighMinY;
            result.CoordBottom = column.fLowMaxY;
        }
    }

    /// <summary>
    /// Internal function which solves the data point directly above/below the specified X value.
    /// This function is used for example for solving data for mouse cursoring functions.
    /// </summary>
    /// <param name="x">X value at which the Y value shall be solved.</param>
    /// <returns>Solve result structure.</returns>
    public LineSeriesValueSolveResult SolveYValueAtXValue(double x)
    {
        // Solves in value space by binary search over point X. An exact match reports the min and
        // max across all points sharing that X; otherwise the two points around x are interpolated
        // linearly. An x outside the first and last point, a NaN x or an empty series yields
        // NoPointsFound.
        LineSeriesValueSolveResult result = default(LineSeriesValueSolveResult);
            if (this.m_iPointCount < 1 || ChartTools.xjary(x))
        {
            result.SolveStatus = LineSeriesSolveStatus.NoPointsFound;
            return result;
        }
            result.SolveStatus = LineSeriesSolveStatus.OK;
        int low = 0;
            int high = this.m_iPointCount - 1;
        double midX = 0.0;

        lock (m_lockDataSetManipulationAccess)
        {
            for (;;)
            {
                // When low and high are one apart, mid equals low, and the search stops narrowing
                // there.
                int mid = (low + high) / 2;
                midX = m_points[mid].X;
                if (midX == x)
                {
                    result.NearestX = midX;
                    result.NearestDataPointIndex = mid;
                    this.GetMinMaxAtIndex(mid, ref result);
                    break;
                }
                if (mid == low)
                {
                    // Between two neighbours the closer one becomes mid. An exact hit on high
                    // returns that point's own values without merging duplicates.
                    if (low + 1 == high)
                    {
                        double highX = m_points[high].X;
                        double lowX = m_points[mid].X;
                        if (highX == x)
                        {
                            result.NearestX = x;
                            result.NearestDataPointIndex = high;
                            result.YMin = m_points[high].YLow;
                            result.YMax = m_points[high].YHigh;
                            break;
                        }
                        if (Math.Abs(highX - x) < Math.Abs(lowX - x))
                        {
                            mid = high;
                        }
                    }
                    // Interpolation uses mid and the point on x's side of it. Example: X 0, 10, 20
                    // and x 14 end with mid 1 (X 10), so points 1 and 2 are used with fraction 0.4
                    // and point 1 is reported as nearest.
                    int lastIndex = this.m_iPointCount - 1;
                    double x1 = 0.0;
                    double yLow1 = 0.0;
                    double yHigh1 = 0.0;
                    double x2 = 0.0;
                    double yLow2 = 0.0;
                    double yHigh2 = 0.0;
                    if (m_points[mid].X < x)
                    {
                        x1 = m_points[mid].X;
                        yLow1 = m_points[mid].YLow;
                        yHigh1 = m_points[mid].YHigh;
                        if (mid < lastIndex)
                        {
                            x2 = m_points[mid + 1].X;
                            yLow2 = m_points[mid + 1].YLow;
                            yHigh2 = m_points[mid + 1].YHigh;
                            result = this.InterpolateValues(x, result, x1, x2, yLow1, yLow2, yHigh1, yHigh2);
                            if (Math.Abs(x1 - x) < Math.Abs(x2 - x))
                            {
                                result.NearestDataPointIndex = mid;
                            }
                            else
                            {
                                result.NearestDataPointIndex = mid + 1;
                            }
                            break;
                        }
                        // x lies right of the last point, so there is no value to interpolate
                        // towards.
                        result.NearestX = double.NaN;
                        result.SolveStatus = LineSeriesSolveStatus.NoPointsFound;
                        break;
                    }
                    if (0 < mid)
                    {
                        x1 = m_points[mid - 1].X;
                        yLow1 = m_points[mid - 1].YLow;
                        yHigh1 = m_points[mid - 1].YHigh;
                        x2 = m_points[mid].X;
                        yLow2 = m_points[mid].YLow;
                        yHigh2 = m_points[mid].YHigh;
                        result = this.InterpolateValues(x, result, x1, x2, yLow1, yLow2, yHigh1, yHigh2);
                        if (Math.Abs(x1 - x) < Math.Abs(x2 - x))
                        {
                            result.NearestDataPointIndex = mid - 1;
                        }
                        else
                        {
                            result.NearestDataPointIndex = mid;
                        }
                        break;
                    }
                    // x lies left of the first point.
                    result.NearestX = double.NaN;
                    result.SolveStatus = LineSeriesSolveStatus.NoPointsFound;
                    break;
                }
                if (midX < x)
                {
                    low = mid;
                }
                else
                {
                    high = mid;
                }
            }
        }
        return result;
    }

    private LineSeriesValueSolveResult InterpolateValues(double x, LineSeriesValueSolveResult result, double x1, double x2, double yLow1, double yLow2, double yHigh1, double yHigh2)
    {
        // Interpolates both sides linearly. Example: x1 10, x2 20, low from 2 to 6 and x 14 give 2
        // + 0.4 × 4 = 3.6. Two points with equal X get the midpoint of their values instead of a
        // division by zero.
        double deltaX = x2 - x1;
        double deltaLow = yLow2 - yLow1;
        double deltaHigh = yHigh2 - yHigh1;
        result.NearestX = x;

        if (deltaX != 0.0)
        {
            result.YMin = yLow1 + (x - x1) / deltaX * deltaLow;
            result.YMax = yHigh1 + (x - x1) / deltaX * deltaHigh;
        }
        else
        {
            result.YMin = yLow1 + deltaLow / 2.0;
            result.YMax = yHigh1 + deltaHigh / 2.0;
        }

        return result;
    }

    /// <summary>
    /// Gets the min and max of all points sharing the X value of the given point.
    /// </summary>
    /// <param name="index">Point index.</param>
    /// <param name="result">Solve result.</param>
    private void GetMinMaxAtIndex(int index, ref LineSeriesValueSolveResult result)
    {
        // Walks outward from index in both directions while X stays equal, since sorted storage
        // keeps duplicate X values adjacent. YMax becomes the largest high and YMin the smallest
        // low.
        double x = m_points[index].X;
        result.YMax = double.MinValue;
        result.YMin = double.MaxValue;
        for (int i = index; i >= 0; i--)
        {
            if (m_points[i].X != x)
            {
                break;
            }
            if (result.YMax < m_points[i].YHigh)
            {
                result.YMax = m_points[i].YHigh;
            }
            if (m_points[i].YLow < result.YMin)
            {
                result.YMin = m_points[i].YLow;
            }
        }
        for (int j = index + 1; j < this.m_iPointCount; j++)
        {
            if (m_points[j].X != x)
            {
                break;
            }
            if (result.YMax < m_points[j].YHigh)
            {
                result.YMax = m_points[j].YHigh;
            }
            if (m_points[j].YLow < result.YMin)
            {
                result.YMin = m_points[j].YLow;
            }
        }
    }

    #endregion

    #region Serialization.

    /// <summary>
    /// This function (called after the deserialization has been done) performs final initialization actions.
    /// </summary>
    /// <param name="context"></param>
    [OnDeserialized]
    private void OnDeserialized(StreamingContext context)
    {
        // Deserialization does not restore NonSerialized fields, so every cache list is recreated
        // empty and per-point color use is reset to true.
        this.m_fillTriangles = new List<TriangleDrawDataList>();
        this.m_fillDrawData = new List<DrawData>();
        this.m_fillReverseTriangles = new List<TriangleDrawDataList>();
        this.m_fillReverseDrawData = new List<DrawData>();
        this.xmixb = new List<TriangleDrawDataList>();
        this.xmixc = new List<DrawData>();
        this.m_lineHighTriangles = new List<TriangleDrawDataList>();
        this.m_lineHighDrawData = new List<DrawData>();
        this.m_lineLowTriangles = new List<TriangleDrawDataList>();
        this.m_lineLowDrawData = new List<DrawData>();
        this.xmixf = new List<TriangleDrawDataList>();
        this.xmixg = new List<DrawData>();
        this.m_pointsHighTriangles = new List<TriangleDrawDataList>();
        this.m_pointsHighDrawData = new List<DrawData>();
        this.m_pointsLowTriangles = new List<TriangleDrawDataList>();
        this.m_pointsLowDrawData = new List<DrawData>();
        this.m_drawColumnsPrimary = new List<ryeby<DrawColumnForArea>>();
        this.m_drawColumnsSecondary = new List<ryeby<DrawColumnForArea>>();
        this.m_bUsePerPointColorData = true;

        // Only the WPF colors were serialized, so the rendering colors are rebuilt from them.
        UpdateRenderColors();
    }

    #endregion

    internal override bool yspxo(IChartNodeInt sender)
    {
        // Propagates yspxo, with this series as sender, to the base, both point styles, the title,
        // both fills and every non-null event marker. It returns true if any of them reported a
        // change, and returns false at once when iklkn is set.
        if (iklkn)
        {
            return false;
        }

        bool changed = base.yspxo(sender);

        if (this.m_pointStyleHigh != null)
        {
            changed |= this.m_pointStyleHigh.yspxo(this);
        }

        if (m_pointStyleLow != null)
        {
            changed |= m_pointStyleLow.yspxo(this);
        }

        if (m_title != null)
        {
            changed |= m_title.yspxo(this);
        }

        if (m_fill != null)
        {
            changed |= m_fill.yspxo(this);
        }

        if (m_fillReverse != null)
        {
            changed |= m_fillReverse.yspxo(this);
        }

        if (m_listSeriesEventMarkers != null)
        {
            foreach (SeriesEventMarker current in this.m_listSeriesEventMarkers)
            {
                if (current != null)
                {
                    changed |= current.yspxo(this);
                }
            }
        }

        return changed;
    }

    /// <summary>
    /// Checks if the given position is over the series.
    /// </summary>
    /// <param name="x">X coordinate.</param>
    /// <param name="y">Y coordinate.</param>
    /// <param name="useDIP">Indicates if the coordinates are in device independent pixels.</param>
    /// <returns>True if the position is over the series.</returns>
    public override bool IsPositionOver(
        int x, int y, bool useDIP = false)
    {
            // DIP input is converted with ssbrd, then cheap tests reject positions outside the X
            // axis. Positions outside the Y segment are rejected when m_bLimitYToStackSegment is
            // set, and so are calls without a chart or rendering device and positions inside the
            // view's margins. Only after that are the cached geometries hit tested: fills first,
            // then lines, then points, returning on the first hit.
            if (useDIP)
            {
                UserInteractiveObject.ssbrd(ref x, ref y);
            }

            // Check if mouse is outside axis range, this is done quicker and should speed up response when moving mouse quickly over the graph.
        if (!SeriesBaseXY.eyyka(x, y, this.m_axisX)) return false;
            if (this.m_bLimitYToStackSegment && this.m_axisY != null)
            {
                float segmentTop;
                float segmentHeight;
                this.m_axisY.GetGraphSegmentTopAndHeight(out segmentTop, out segmentHeight);
                if (y < segmentTop || segmentTop + segmentHeight < y)
                {
                    return false;
                }
            }
        if (m_chart == null || m_chart.m_rd == null) return false;
        ViewXY viewXY = this.m_view as ViewXY;
            if (viewXY != null && ExtensionsClass.jdpbu(m_chart, false))
        {
            if (y < viewXY.m_iMarginTop || m_chart.rdxkb - viewXY.m_iMarginBottom < y
                || x < viewXY.m_iMarginLeft || m_chart.rdxkc - viewXY.m_iMarginRight < x)
            {
                return false;
            }
        }
        // Receives the hit index from the triangle tests; only the boolean result is used.
        int index = 0;

        for (int i = 0; i < this.m_fillTriangles.Count; i++)
        {
            for (int j = 0; j < this.m_fillTriangles[i].qbhsz.Count; j++)
            {
                if (this.m_fillTriangles[i].axnsa(x, y, m_chart.m_rd, 1f, out index))
                {
                    return true;
                }
            }
        }
        for (int i = 0; i < this.m_fillReverseTriangles.Count; i++)
        {
            for (int j = 0; j < this.m_fillReverseTriangles[i].qbhsz.Count; j++)
            {
                if (this.m_fillReverseTriangles[i].axnsa(x, y, m_chart.m_rd, 1f, out index))
                {
                    return true;
                }
            }
        }
        for (int i = 0; i < this.m_fillDrawData.Count; i++)
        {
            DrawData drawData = this.m_fillDrawData[i];
            if (m_chart.m_rd.IsMouseOverTriangleDrawData(drawData, x, y, 1f, out index))
            {
                return true;
            }
        }
        for (int i = 0; i < this.m_fillReverseDrawData.Count; i++)
        {
            DrawData drawData = this.m_fillReverseDrawData[i];
            if (m_chart.m_rd.IsMouseOverTriangleDrawData(drawData, x, y, 1f, out index))
            {
                return true;
            }
        }
        // Lines are tested with axnrz and IsMouseOverDrawData, which take no 1f argument, unlike
        // the fill and point tests.
        for (int i = 0; i < this.m_lineHighTriangles.Count; i++)
        {
            if (this.m_lineHighTriangles[i].axnrz(x, y, m_chart.m_rd))
            {
                return true;
            }
        }
        for (int i = 0; i < this.m_lineHighDrawData.Count; i++)
        {
            DrawData drawData = this.m_lineHighDrawData[i];
            if (m_chart.m_rd.IsMouseOverDrawData(drawData, x, y))
            {
                return true;
            }
        }
        for (int i = 0; i < this.m_lineLowTriangles.Count; i++)
        {
            if (this.m_lineLowTriangles[i].axnrz(x, y, m_chart.m_rd))
            {
                return true;
            }
        }
        for (int i = 0; i < this.m_lineLowDrawData.Count; i++)
        {
            DrawData drawData = this.m_lineLowDrawData[i];
            if (m_chart.m_rd.IsMouseOverDrawData(drawData, x, y))
            {
                return true;
            }
        }
        for (int i = 0; i < this.m_pointsLowTriangles.Count; i++)
        {
            if (this.m_pointsLowTriangles[i].axnsa(x, y, m_chart.m_rd, 1f, out index))
            {
                return true;
            }
        }
        for (int i = 0; i < this.m_pointsHighTriangles.Count; i++)
        {
            if (this.m_pointsHighTriangles[i].axnsa(x, y, m_chart.m_rd, 1f, out index))
            {
                return true;
            }
        }
        for (int i = 0; i < this.m_pointsLowDrawData.Count; i++)
        {
            DrawData drawData = this.m_pointsLowDrawData[i];
            if (m_chart.m_rd.IsMouseOverTriangleDrawData(drawData, x, y, 1f, out index))
            {
                return true;
            }
        }
        for (int i = 0; i < this.m_pointsHighDrawData.Count; i++)
        {
            DrawData drawData = this.m_pointsHighDrawData[i];
            if (m_chart.m_rd.IsMouseOverTriangleDrawData(drawData, x, y, 1f, out index))
            {
                return true;
            }
        }
        return false;
    }

    /// <summary>
    /// Raises the OldDataDropped event.
    /// </summary>
    /// <param name="existingDataPointMinX">Minimum X of the remaining data points.</param>
    /// <param name="droppedBeforeX">X value before which the data was dropped.</param>
    internal void RaiseOldDataDropped(double existingDataPointMinX, double droppedBeforeX)
    {
        // The event object is built only when a handler is attached. It carries the series, the
        // cut X and the smallest remaining X.
        if (OldDataDropped != null)
        {
            OldDataDroppedHighLowSeriesBaseEventArgs oldDataDroppedEvent
                = new OldDataDroppedHighLowSeriesBaseEventArgs();
            oldDataDroppedEvent.DroppedBeforeX = droppedBeforeX;
            oldDataDroppedEvent.ExistingDataPointMinX = existingDataPointMinX;
            oldDataDroppedEvent.Series = this;
            OldDataDropped(this, oldDataDroppedEvent);
        }
    }
    
    /// <summary>
    /// Delete data points from previous X axes intervals.
    /// </summary>
    /// <param name="xValue">Delete data points starting from this X axes value.
    /// Data points before this X value will be deleted. Use DateTime.ToOADate() for TimeSpans</param>
    public void DeletePointsBeforeX(double xValue)
    {
        // Old points are removed under the data lock, so no coordinate pass reads the array while
        // it is swapped.
        lock (m_lockDataSetManipulationAccess)
        {
            // Nothing happens when the series is empty or xValue does not lie past the first
            // point.
            if (m_iPointCount < 1 || m_points == null || xValue <= m_points[0].X)
            {
                return;
            }

            // Binary search for the last index with X ≤ xValue, where the ceiling midpoint keeps l
            // = m from looping forever. Example: X 0, 10, 20, 30 and xValue 15 go m 2 (X 20) to r
            // 1, then m 1 (X 10) to l 1, so 2 points are deleted. A point exactly at xValue is
            // deleted too.
            int l = 0, r = m_iPointCount - 1;

            while (l != r)
            {
                int m = (int)Math.Ceiling(((double)l + (double)r) / 2.0);

                if (xValue < m_points[m].X)
                    r = m - 1;
                else
                    l = m;
            }

            int iNumberOfPointsToDelete = l + 1;

            {
                // The new array has room for 1.5 times the remaining points. Example: 2 remaining
                // points give 6 × 2 / 4 = 3 slots. Deleting every point yields an empty array.
                int iNewPointsCurrentArraySize
                    = (6 * (m_iPointCount - iNumberOfPointsToDelete)) / 4;

                HighLowSeriesPoint[] newPoints
                    = null;
                // On OutOfMemoryException, a garbage collection is forced and the allocation is
                // retried once. A second failure is reported to the chart when its check passes,
                // and the method returns with the points unchanged.
                try
                {
                    newPoints
                        = new HighLowSeriesPoint[iNewPointsCurrentArraySize];
                }
                catch (OutOfMemoryException)
                {
                    GC.Collect();
                    try
                    {
                        newPoints
                            = new HighLowSeriesPoint[iNewPointsCurrentArraySize];
                    }
                    catch (OutOfMemoryException exception)
                    {
                        if (ExtensionsClass.jdpbu(m_chart, false))
                        {
                            m_chart.cslvn(
                                MessageSeverity.RecoverableError
                                , MessageType.MemoryAllocationError
                                , this
                                , ryehn.relyo(65384)
                                , exception.StackTrace, false, exception);
                        }
                        return;
                    }
                }

                // Copy old data points to a temporary array.
                Array.Copy(m_points, iNumberOfPointsToDelete, newPoints, 0, m_iPointCount - iNumberOfPointsToDelete);

                // Modify point array reference to the new array.
                m_points = newPoints;

                // Reset current point count since we deleted some data points from the beginning.
                m_iPointCount = m_iPointCount - iNumberOfPointsToDelete;

                // Update point statistics.
                m_stat.PointCount = this.m_iPointCount;
                // X statistics are updated only when points remain; otherwise they keep their old
                // values.
                if (this.m_iPointCount > 0)
                {
                    m_stat.XMin = m_points[0].X;
                    m_stat.XMax = m_points[this.m_iPointCount - 1].X;
                }

                // Adjust current change detection index.
                xmird -= iNumberOfPointsToDelete;
                // Stored indices move left by the deleted count and clamp at −1. For xmiwt, −1
                // makes the next SolvePointCoordinates pass search its start again instead of
                // resuming.
                if (xmird < -1)
                {
                    xmird = -1;
                }

                // Adjust X coordinate per scale seeking starting index
                this.xmiwt -= iNumberOfPointsToDelete;
                if (this.xmiwt < -1)
                {
                    this.xmiwt = -1;
                }
            }
        }
    }

        /// <summary>
        /// Gets the index of the draw data lists for the current chart scale, adding new lists when needed.
        /// </summary>
        /// <returns>Draw data list index.</returns>
        internal int GetDrawDataListIndex()
        {
            // Picks the index into the parallel draw-data lists for the axis' current
            // m_chartScaleBack. Without an X axis it returns −1.
            if (m_axisX == null)
            {
                return -1;
            }
            // In any scroll mode one entry per list is used. Missing entries are created lazily,
            // only for visible lines and points, and index 0 is returned.
            if (m_axisX.m_enumScrollMode != XAxisScrollMode.None)
            {
                if (this.m_fillTriangles.Count < 1)
                {
                    this.m_fillTriangles.Add(new TriangleDrawDataList(m_axisX.m_chartScaleBack));
                }
                if (this.m_fillReverseTriangles.Count < 1)
                {
                    this.m_fillReverseTriangles.Add(new TriangleDrawDataList(m_axisX.m_chartScaleBack));
                }
                if (m_bLineVisible && this.m_lineHighTriangles.Count < 1)
                {
                    this.m_lineHighTriangles.Add(new TriangleDrawDataList(m_axisX.m_chartScaleBack));
                }
                if (this.m_bLineVisibleLow && this.m_lineLowTriangles.Count < 1)
                {
                    this.m_lineLowTriangles.Add(new TriangleDrawDataList(m_axisX.m_chartScaleBack));
                }
                if (this.m_bPointsVisibleHigh && this.m_pointsHighTriangles.Count < 1)
                {
                    this.m_pointsHighTriangles.Add(new TriangleDrawDataList(m_axisX.m_chartScaleBack));
                }
                if (this.m_bPointsVisibleLow && this.m_pointsLowTriangles.Count < 1)
                {
                    this.m_pointsLowTriangles.Add(new TriangleDrawDataList(m_axisX.m_chartScaleBack));
                }
                return 0;
            }
            // Otherwise the first list holding an entry for m_chartScaleBack decides the index.
            // Lists of hidden lines and points are not searched.
            int index = -1;
            if (0 < this.m_fillTriangles.Count)
            {
                for (int i = 0; i < this.m_fillTriangles.Count; i++)
                {
                    if (this.m_fillTriangles[i].axnry(m_axisX.m_chartScaleBack))
                    {
                        index = i;
                        break;
                    }
                }
            }
            if (index < 0)
            {
                for (int j = 0; j < this.m_fillReverseTriangles.Count; j++)
                {
                    if (this.m_fillReverseTriangles[j].axnry(m_axisX.m_chartScaleBack))
                    {
                        index = j;
                        break;
                    }
                }
            }
            if (index < 0 && m_bLineVisible)
            {
                for (int k = 0; k < this.m_lineHighTriangles.Count; k++)
                {
                    if (this.m_lineHighTriangles[k].axnry(m_axisX.m_chartScaleBack))
                    {
                        index = k;
                        break;
                    }
                }
            }
            if (index < 0 && this.m_bLineVisibleLow)
            {
                for (int l = 0; l < this.m_lineLowTriangles.Count; l++)
                {
                    if (this.m_lineLowTriangles[l].axnry(m_axisX.m_chartScaleBack))
                    {
                        index = l;
                        break;
                    }
                }
            }
            if (index < 0 && this.m_bPointsVisibleHigh)
            {
                for (int m = 0; m < this.m_pointsHighTriangles.Count; m++)
                {
                    if (this.m_pointsHighTriangles[m].axnry(m_axisX.m_chartScaleBack))
                    {
                        index = m;
                        break;
                    }
                }
            }
            if (index < 0 && this.m_bPointsVisibleLow)
            {
                for (int n = 0; n < this.m_pointsLowTriangles.Count; n++)
                {
                    if (this.m_pointsLowTriangles[n].axnry(m_axisX.m_chartScaleBack))
                    {
                        index = n;
                        break;
                    }
                }
            }
            // With no match, a new entry is appended to both fill lists and to the lists of
            // visible lines and points. The index is then the last fill entry.
            if (index < 0)
            {
                this.m_fillTriangles.Add(new TriangleDrawDataList(m_axisX.m_chartScaleBack));
                this.m_fillReverseTriangles.Add(new TriangleDrawDataList(m_axisX.m_chartScaleBack));
                if (m_bLineVisible)
                {
                    this.m_lineHighTriangles.Add(new TriangleDrawDataList(m_axisX.m_chartScaleBack));
                }
                if (this.m_bLineVisibleLow)
                {
                    this.m_lineLowTriangles.Add(new TriangleDrawDataList(m_axisX.m_chartScaleBack));
                }
                if (this.m_bPointsVisibleHigh)
                {
                    this.m_pointsHighTriangles.Add(new TriangleDrawDataList(m_axisX.m_chartScaleBack));
                }
                if (this.m_bPointsVisibleLow)
                {
                    this.m_pointsLowTriangles.Add(new TriangleDrawDataList(m_axisX.m_chartScaleBack));
                }
            }
            return index < 0 ? this.m_fillTriangles.Count - 1 : index;
        }

        /// <summary>
        /// Gets the color of the line that the data cursor tracks.
        /// </summary>
        /// <returns>Line color.</returns>
        internal override ColorRD veldv()
        {
            // Reports the low line color only when the cursor last tracked the low line and a low
            // style exists; otherwise it reports the main line color.
            if (m_trackedLine != TrackedLine.Low || m_lineStyleLow == null)
            {
                return m_lineStyle.m_color;
            }
            return m_lineStyleLow.m_color;
        }

        /// <summary>
        /// Finds the nearest data point for a data cursor at a pixel position. The column caches
        /// solve the X, and a position beyond the first or last point on its outer side gives a NaN
        /// point. Otherwise the low or high line nearest the cursor Y is chosen, and its pixel
        /// position is converted back to axis values.
        /// </summary>
        PointDouble2D IDataCursor<PointDouble2D>.GetNearestDataPoint(PointFloat position, DataCursor.DataCursor cursor, out PointFloat nearestCoord, out float distance)
        {
            distance = float.MaxValue;
            nearestCoord = new PointFloat(float.NaN, float.NaN);
            PointDouble2D nearestPoint = new PointDouble2D(double.NaN, double.NaN);
            // Both the column solve and the scale section are required; without either, the NaN
            // point is returned.
            LineSeriesCoordinateSolveResult solveResult = SolveYCoordAtXCoord(position.X, false);
            int chartScaleIndex = m_axisX.fpfkq(position.X);
            PolyLineChartScaleSection section = m_axisX.fpfls((int)position.X, 0, chartScaleIndex, true);
            if (solveResult.SolveStatus == LineSeriesSolveStatus.OK && section != null)
            {
                float x = position.X;
                if (m_axisX.m_bReversed)
                {
                    // On a reversed axis the area beyond the last point lies left of NearestX. The
                    // column holds the last point when MinIndex + PointCount − 1 is the final
                    // index.
                    if (x < solveResult.NearestX && solveResult.MinIndex + solveResult.PointCount - 1 == m_iPointCount - 1)
                    {
                        return nearestPoint;
                    }
                    if (solveResult.NearestX < x && solveResult.MinIndex == 0)
                    {
                        return nearestPoint;
                    }
                }
                else
                {
                    if (x < solveResult.NearestX && solveResult.MinIndex == 0)
                    {
                        return nearestPoint;
                    }
                    if (solveResult.NearestX < x && solveResult.MinIndex + solveResult.PointCount - 1 == m_iPointCount - 1)
                    {
                        return nearestPoint;
                    }
                }

                float yLowCoord = 0f;
                float yHighCoord = 0f;
                // Interpolation runs unless the cursor snaps to data points; with snapping, x
                // moves to the column's NearestX.
                InterpolateCoordinates(ref x, solveResult, !cursor.m_bSnapToNearestDataPoint, ref yLowCoord, ref yHighCoord, section.cunxb, section.cunxc);
                nearestCoord.X = x;
                // Ties go to the high line, and the choice is stored in m_trackedLine for veldv.
                if (Math.Abs(position.Y - yLowCoord) < Math.Abs(position.Y - yHighCoord))
                {
                    nearestCoord.Y = yLowCoord;
                    m_trackedLine = TrackedLine.Low;
                }
                else
                {
                    nearestCoord.Y = yHighCoord;
                    m_trackedLine = TrackedLine.High;
                }

                double xValue;
                double yValue;
                ClipArea clipArea;
                // When tyqkj returns true for the coordinate, the NaN point is returned; otherwise
                // the pixel X and Y are converted to axis values.
                if (tyqkj(nearestCoord, out clipArea))
                {
                    return nearestPoint;
                }
                m_axisX.fpfky((int)nearestCoord.X, out xValue, false);
                m_axisY.kwhvm(nearestCoord.Y, out yValue);
                nearestPoint.X = xValue;
                nearestPoint.Y = yValue;
            }
            return nearestPoint;
        }

        #region Dependency property callbacks.

        /// <summary>
        /// The callbacks below share one shape: cast, compare with the field, store, then call
        /// ckvgs. An equal value returns early so no signal is sent. Drawing settings signal 32u,
        /// while cursor tracking, point coloring and ContinuousOverScaleBreak signal 0u.
        /// </summary>
        internal static void OnAntialiasChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            HighLowSeriesBase series = (HighLowSeriesBase)d;
            bool value = (bool)e.NewValue;
            if (series.m_bAntialias == value)
            {
                return;
            }
            series.m_bAntialias = value;
            series.ckvgs(32u, null);
        }

        internal static void OnScrollingStabilizingChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            HighLowSeriesBase series = (HighLowSeriesBase)d;
            bool value = (bool)e.NewValue;
            if (series.m_bScrollModeShiftPixelRounding == value)
            {
                return;
            }
            series.m_bScrollModeShiftPixelRounding = value;
            series.ckvgs(32u, null);
        }

        /// <summary>
        /// SetFill disposes the previous fill and attaches the new one; a null value makes SetFill
        /// create a default fill.
        /// </summary>
        internal static void OnFillChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            HighLowSeriesBase series = (HighLowSeriesBase)d;
            Fill value = (Fill)e.NewValue;
            if (series.m_fill == value)
            {
                return;
            }
            series.SetFill(value);
            series.ckvgs(32u, null);
        }

        internal static void OnExceedColorChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            HighLowSeriesBase series = (HighLowSeriesBase)d;
            // Colors are compared in rendering form after conversion, and only the ColorRD field
            // is written here.
            ColorRD value = ExtensionsClass.jdoza((System.Windows.Media.Color)e.NewValue);
            if (series.m_colorExceed == value)
            {
                return;
            }
            series.m_colorExceed = value;
            series.ckvgs(32u, null);
        }

        internal static void OnDeceedColorChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            HighLowSeriesBase series = (HighLowSeriesBase)d;
            ColorRD value = ExtensionsClass.jdoza((System.Windows.Media.Color)e.NewValue);
            if (series.m_colorDeceed == value)
            {
                return;
            }
            series.m_colorDeceed = value;
            series.ckvgs(32u, null);
        }

        internal static void OnUseLimitsChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            HighLowSeriesBase series = (HighLowSeriesBase)d;
            bool value = (bool)e.NewValue;
            if (series.m_bUseLimits == value)
            {
                return;
            }
            series.m_bUseLimits = value;
            series.ckvgs(32u, null);
        }

        internal static void OnExceedLimitChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            HighLowSeriesBase series = (HighLowSeriesBase)d;
            double value = (double)e.NewValue;
            if (series.m_dExceedLimit == value)
            {
                return;
            }
            series.m_dExceedLimit = value;
            series.ckvgs(32u, null);
        }

        internal static void OnDeceedLimitChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            HighLowSeriesBase series = (HighLowSeriesBase)d;
            double value = (double)e.NewValue;
            if (series.m_dDeceedLimit == value)
            {
                return;
            }
            series.m_dDeceedLimit = value;
            series.ckvgs(32u, null);
        }

        internal static void OnSimpleHighlightColorChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            HighLowSeriesBase series = (HighLowSeriesBase)d;
            ColorRD value = ExtensionsClass.jdoza((System.Windows.Media.Color)e.NewValue);
            if (series.m_colorSimpleHighlight == value)
            {
                return;
            }
            series.m_colorSimpleHighlight = value;
            series.ckvgs(32u, null);
        }

        /// <summary>
        /// This callback has no equality check and sends no ckvgs signal. The coerce callback has
        /// already clamped the value.
        /// </summary>
        internal static void OnScrollModePointsKeepLevelChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            HighLowSeriesBase series = (HighLowSeriesBase)d;
            int value = (int)e.NewValue;
            series.m_iScrollModePointsKeepLevel = value;
        }

        internal static void OnCursorTrackEnabledChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            HighLowSeriesBase series = (HighLowSeriesBase)d;
            bool value = (bool)e.NewValue;
            if (series.m_bEnableCursorTracking == value)
            {
                return;
            }
            series.m_bEnableCursorTracking = value;
            series.ckvgs(0u, null);
        }

        internal static void OnIndividualPointColoringChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            HighLowSeriesBase series = (HighLowSeriesBase)d;
            PointColoringTarget value = (PointColoringTarget)e.NewValue;
            if (series.m_pointColoringTarget == value)
            {
                return;
            }
            series.m_pointColoringTarget = value;
            series.ckvgs(0u, null);
        }

        internal static void OnContinuousOverScaleBreakChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            HighLowSeriesBase series = (HighLowSeriesBase)d;
            bool value = (bool)e.NewValue;
            if (series.m_bContinuousOverScaleBreak == value)
            {
                return;
            }
            series.m_bContinuousOverScaleBreak = value;
            series.ckvgs(0u, null);
        }

        /// <summary>
        /// Clamps into 1 to 100. Example: 0 becomes 1 and 250 becomes 100.
        /// </summary>
        private static object CoerceScrollModePointsKeepLevel(DependencyObject d, object baseValue)
        {
            int value = (int)baseValue;
            if (value > 100)
            {
                value = 100;
            }
            if (value < 1)
            {
                value = 1;
            }
            return value;
        }

        #endregion

        #region Properties.

        /// <summary>
        /// Gets or sets if draw antialiased.
        /// </summary>
        [Description("Gets or sets if draw antialiased. This is a dependency property.")]
        [DefaultValue(false)]
        public bool Antialias
        {
            // These properties read and write through GetValue and SetValue, so the m_ fields
            // change only through the change callbacks.
            get
            {
                return (bool)this.GetValue(AntialiasProperty);
            }
            set
            {
                this.SetValue(AntialiasProperty, value);
            }
        }

        /// <summary>
        /// Gets or sets if stabilize scrolling mode by rounding shifting to nearest integer pixel position.
        /// </summary>
        [Description("Gets or sets if stabilize scrolling mode by rounding shifting to nearest integer pixel position. This is a dependency property.")]
        [DefaultValue(false)]
        public bool ScrollingStabilizing
        {
            get
            {
                return (bool)this.GetValue(ScrollingStabilizingProperty);
            }
            set
            {
                this.SetValue(ScrollingStabilizingProperty, value);
            }
        }

        /// <summary>
        /// Gets or sets normal fill.
        /// </summary>
        [Description("Gets or sets normal fill. This is a dependency property.")]
        public Fill Fill
        {
            get
            {
                return (Fill)this.GetValue(FillProperty);
            }
            set
            {
                this.SetValue(FillProperty, value);
            }
        }

        /// <summary>
        /// Gets or sets exceed color.
        /// </summary>
        [Description("Gets or sets exceed color. This is a dependency property..")]
        [DefaultValue(typeof(System.Windows.Media.Color), "Red")]
        public System.Windows.Media.Color ExceedColor
        {
            get
            {
                return (System.Windows.Media.Color)this.GetValue(ExceedColorProperty);
            }
            set
            {
                this.SetValue(ExceedColorProperty, value);
            }
        }

        /// <summary>
        /// Gets or sets deceed color.
        /// </summary>
        [Description("Gets or sets deceed fill. This is a dependency property.")]
        [DefaultValue(typeof(System.Windows.Media.Color), "Green")]
        public System.Windows.Media.Color DeceedColor
        {
            get
            {
                return (System.Windows.Media.Color)this.GetValue(DeceedColorProperty);
            }
            set
            {
                this.SetValue(DeceedColorProperty, value);
            }
        }

        /// <summary>
        /// Gets or sets if use limits.
        /// </summary>
        [Description("Gets or sets if use limits. This is a dependency property.")]
        [DefaultValue(false)]
        public bool UseLimits
        {
            get
            {
                return (bool)this.GetValue(UseLimitsProperty);
            }
            set
            {
                this.SetValue(UseLimitsProperty, value);
            }
        }

        /// <summary>
        /// Gets or sets exceed limit.
        /// </summary>
        [Description("Gets or sets exceed limit. This is a dependency property.")]
        [DefaultValue(typeof(double), "100")]
        public double ExceedLimit
        {
            get
            {
                return (double)this.GetValue(ExceedLimitProperty);
            }
            set
            {
                this.SetValue(ExceedLimitProperty, value);
            }
        }

        /// <summary>
        /// Gets or sets deceed limit.
        /// </summary>
        [Description("Gets or sets deceed limit (value \"of below\"). This is a dependency property.")]
        [DefaultValue(typeof(double), "10")]
        public double DeceedLimit
        {
            get
            {
                return (double)this.GetValue(DeceedLimitProperty);
            }
            set
            {
                this.SetValue(DeceedLimitProperty, value);
            }
        }

        /// <summary>
        /// Gets or sets simple highlight color.
        /// </summary>
        [Description("Gets or sets simple highlight color when user interactive device is over. This is a dependency property.")]
        public System.Windows.Media.Color SimpleHighlightColor
        {
            get
            {
                return (System.Windows.Media.Color)this.GetValue(SimpleHighlightColorProperty);
            }
            set
            {
                this.SetValue(SimpleHighlightColorProperty, value);
            }
        }

        /// <summary>
        /// Gets or sets individual point coloring target.
        /// </summary>
        public PointColoringTarget IndividualPointColoring
        {
            // The getter reads m_pointColoringTarget instead of GetValue, so it shows the value
            // stored by OnIndividualPointColoringChanged.
            get
            {
                return m_pointColoringTarget;
            }
            set
            {
                this.SetValue(IndividualPointColoringProperty, value);
            }
        }

        /// <summary>
        /// Gets or sets how often the draw data is cleared when using X axis scroll mode.
        /// </summary>
        [Description("Gets or sets how often the draw data is cleared when using X axis scroll mode. This is a dependency property.")]
        [DefaultValue(typeof(int), "5")]
        public int ScrollModePointsKeepLevel
        {
            get
            {
                return (int)this.GetValue(ScrollModePointsKeepLevelProperty);
            }
            set
            {
                this.SetValue(ScrollModePointsKeepLevelProperty, value);
            }
        }

        /// <summary>
        /// Draws a connecting area over ExcludeRange gap, if this flag is set.
        /// </summary>
        [Description("Draws a connecting area over ExcludeRange gap, if this flag is set. This is a dependency property.")]
        [DefaultValue(false)]
        public bool ContinuousOverScaleBreak
        {
            get
            {
                return (bool)this.GetValue(ContinuousOverScaleBreakProperty);
            }
            set
            {
                this.SetValue(ContinuousOverScaleBreakProperty, value);
            }
        }

        /// <summary>
        /// Gets or sets if cursor tracking is enabled.
        /// </summary>
        [Description("Gets or sets if cursor tracking is enabled. This is a dependency property.")]
        [DefaultValue(true)]
        public bool CursorTrackEnabled
        {
            get
            {
                return (bool)this.GetValue(CursorTrackEnabledProperty);
            }
            set
            {
                this.SetValue(CursorTrackEnabledProperty, value);
            }
        }

        #endregion

        #region Dependency properties.

        /// <summary>
        /// Defaults here equal the field initializers above, e.g. false for m_bAntialias and 100.0
        /// for m_dExceedLimit.
        /// </summary>
        public static readonly DependencyProperty AntialiasProperty = DependencyProperty.Register(
            ryehn.relyo(65318), typeof(bool), typeof(HighLowSeriesBase),
            new PropertyMetadata(false, new PropertyChangedCallback(OnAntialiasChanged)));

        public static readonly DependencyProperty ScrollingStabilizingProperty = DependencyProperty.Register(
            ryehn.relyo(65324), typeof(bool), typeof(HighLowSeriesBase),
            new PropertyMetadata(false, new PropertyChangedCallback(OnScrollingStabilizingChanged)));

        public static readonly DependencyProperty FillProperty = DependencyProperty.Register(
            ryehn.relyo(65287), typeof(Fill), typeof(HighLowSeriesBase),
            new PropertyMetadata(null, new PropertyChangedCallback(OnFillChanged)));

        public static readonly DependencyProperty ExceedColorProperty = DependencyProperty.Register(
            ryehn.relyo(65282), typeof(System.Windows.Media.Color), typeof(HighLowSeriesBase),
            new PropertyMetadata(System.Windows.Media.Colors.Red, new PropertyChangedCallback(OnExceedColorChanged)));

        public static readonly DependencyProperty DeceedColorProperty = DependencyProperty.Register(
            ryehn.relyo(65302), typeof(System.Windows.Media.Color), typeof(HighLowSeriesBase),
            new PropertyMetadata(System.Windows.Media.Colors.Green, new PropertyChangedCallback(OnDeceedColorChanged)));

        public static readonly DependencyProperty UseLimitsProperty = DependencyProperty.Register(
            ryehn.relyo(65306), typeof(bool), typeof(HighLowSeriesBase),
            new PropertyMetadata(false, new PropertyChangedCallback(OnUseLimitsChanged)));

        public static readonly DependencyProperty ExceedLimitProperty = DependencyProperty.Register(
            ryehn.relyo(65504), typeof(double), typeof(HighLowSeriesBase),
            new PropertyMetadata(100.0, new PropertyChangedCallback(OnExceedLimitChanged)));

        public static readonly DependencyProperty DeceedLimitProperty = DependencyProperty.Register(
            ryehn.relyo(65524), typeof(double), typeof(HighLowSeriesBase),
            new PropertyMetadata(10.0, new PropertyChangedCallback(OnDeceedLimitChanged)));

        /// <summary>
        /// The default is white at alpha 128, the WPF form of the m_colorSimpleHighlight
        /// initializer.
        /// </summary>
        public static readonly DependencyProperty SimpleHighlightColorProperty = DependencyProperty.Register(
            ryehn.relyo(65528), typeof(System.Windows.Media.Color), typeof(HighLowSeriesBase),
            new PropertyMetadata(
                System.Windows.Media.Color.FromArgb(128, System.Windows.Media.Colors.White.R, System.Windows.Media.Colors.White.G, System.Windows.Media.Colors.White.B),
                new PropertyChangedCallback(OnSimpleHighlightColorChanged)));

        /// <summary>
        /// Registered through ChartNode.ckvgk with default 5 and CoerceScrollModePointsKeepLevel,
        /// so values reaching the callback lie within 1 to 100.
        /// </summary>
        public static readonly DependencyProperty ScrollModePointsKeepLevelProperty = ChartNode.ckvgk<int, HighLowSeriesBase>(
            ryehn.relyo(65491), 5, new PropertyChangedCallback(OnScrollModePointsKeepLevelChanged),
            new ChartNode.mowsf(CoerceScrollModePointsKeepLevel), null);

        public static readonly DependencyProperty CursorTrackEnabledProperty = DependencyProperty.Register(
            ryehn.relyo(65449), typeof(bool), typeof(HighLowSeriesBase),
            new PropertyMetadata(true, new PropertyChangedCallback(OnCursorTrackEnabledChanged)));

        /// <summary>
        /// With Off, SolvePointCoordinates copies no per-point colors.
        /// </summary>
        public static readonly DependencyProperty IndividualPointColoringProperty = DependencyProperty.Register(
            ryehn.relyo(65414), typeof(PointColoringTarget), typeof(HighLowSeriesBase),
            new PropertyMetadata(PointColoringTarget.Off, new PropertyChangedCallback(OnIndividualPointColoringChanged)));

        public static readonly DependencyProperty ContinuousOverScaleBreakProperty = DependencyProperty.Register(
            ryehn.relyo(65438), typeof(bool), typeof(HighLowSeriesBase),
            new PropertyMetadata(false, new PropertyChangedCallback(OnContinuousOverScaleBreakChanged)));

        #endregion
	}
}
