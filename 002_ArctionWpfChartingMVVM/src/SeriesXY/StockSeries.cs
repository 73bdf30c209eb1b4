/*
 * Implements a candlestick and OHLC bar series for an XY chart view. Dated open, close, high and
 * low records live in a growable array, with a parallel array of X-axis values kept beside it. For
 * one render pass, GetPointCoordinates turns the records after the last rendered one into pixel
 * objects, and with packing on it merges neighbours that fall within one time interval.
 * CreateDefaultDrawData or CreateCustomDrawData then build line and rectangle draw data from those
 * objects and store it per viewport segment. Hit testing, coordinate solving and the data cursor
 * read the same per-segment coordinate lists, so they find nothing until a pass has filled them.
 * Data, axis values and statistics are guarded by m_lockData, and FreeDrawData resets the
 * incremental indices so the next pass rebuilds everything.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;
using System.IO;
using System.Runtime.Serialization;
using System.Windows;
using System.Windows.Media;
using Arction.RenderingEngine;
using Arction.RenderingDefinitions;
using Arction.Wpf.ChartingMVVM;
using Arction.Wpf.ChartingMVVM.Axes;
using Arction.Wpf.ChartingMVVM.DataCursor;
using Arction.Wpf.ChartingMVVM.EventMarkers;
using Arction.Wpf.ChartingMVVM.Titles;
using Arction.Wpf.ChartingMVVM.TypeConverters;
using Arction.Wpf.ChartingMVVM.Views.ViewXY;

namespace Arction.Wpf.ChartingMVVM.SeriesXY
{
    /// <summary>
    /// CandleStick series.
    /// </summary>
    [Serializable]
    [Description("CandleStick series.")]
    [TypeConverter(typeof(GeneralTypeConverter))]
    public class StockSeries : SeriesBaseXY, IRealtimeShiftable, IDataReader, IDataCursor<PointDouble2D>
    {
        #region Fields

        /// <summary>
        /// Title shown in the legend box. GetLegendBoxText and GetLegendBoxColorRD read its fields
        /// directly, so assigning null through Title makes OnTitleUpdated create a default title
        /// instead of leaving the field empty.
        /// </summary>
        internal Titles.SeriesTitle m_title = null;
        /// <summary>
        /// Fill for objects whose close is above open. CreateDefaultDrawData and
        /// DataPointsForCustomStockDataAppearance read its solid and gradient render colours as the
        /// up body colours.
        /// </summary>
        internal Fill m_fillUp = null;
        /// <summary>
        /// Fill for objects whose close is below open; the down counterpart of m_fillUp, read the
        /// same way.
        /// </summary>
        internal Fill m_fillDown = null;
        /// <summary>
        /// Outline scheme replaced through FillBorder; Connect relinks it to this series after
        /// deserialization.
        /// </summary>
        internal Border m_border = null;
        /// <summary>
        /// Mirrors the Behind property and is written only by OnBehindPropChanged.
        /// </summary>
        internal bool m_bBehindLineSeries = false;
        /// <summary>
        /// Running statistics: point count, full and visible X range, visible Y range and a
        /// validity flag. OnDataPoints, AddPoints and GetPointCoordinates update it, and
        /// FreeDrawData resets the visible parts to MinValue/MaxValue sentinels and marks it
        /// invalid.
        /// </summary>
        internal LineSeriesStat m_stat;
        /// <summary>
        /// WPF form of the up stick colour, mirrored by ColorStickUp. It is serialized, so
        /// OnDeserialized rebuilds the non-serialized render colour from it through
        /// OnColorStickUpUpdated.
        /// </summary>
        private Color m_colorStickUpUI; //Stick Up color UI
        /// <summary>
        /// WPF form of the down stick colour; it is kept and restored the same way as the up
        /// colour.
        /// </summary>
        private Color m_colorStickDownUI; //Stick Down color UI
        /// <summary>
        /// Mirrors Packing. When On, GetPointCoordinates merges neighbouring records into one drawn
        /// object, and DeletePointsBeforeX cuts only at the end of a whole packed object.
        /// </summary>
        internal StockSeriesPacking m_packing;
        protected const int ciDataPointsInitialSize = 0;
        /// <summary>
        /// Number of valid records at the front of m_aDataPoints and m_aXValues. AddPoints grows
        /// the arrays with spare capacity, so loops and searches are bounded by this count, not by
        /// the array length.
        /// </summary>
        [NonSerialized]
        internal int m_iPointCount = 0;
        [NonSerialized]
        internal Fill m_fillSpare1;
        [NonSerialized]
        internal Fill m_fillSpare2;
        /// <summary>
        /// Last object produced by GetPointCoordinates. It is kept between passes so the next
        /// incremental main pass can keep widening a packed object that was still open when the
        /// previous pass ended.
        /// </summary>
        [NonSerialized]
        private StockSeriesPointCoordinates m_lastPointCoordinates;
        /// <summary>
        /// Fill colours after highlight blending. CreateDefaultDrawData stores them only in the
        /// CandleStick style, where candle bodies are drawn later from m_listCandlePoints rather
        /// than built immediately.
        /// </summary>
        [NonSerialized]
        internal ColorRD m_colorFillUpRD;
        [NonSerialized]
        internal ColorRD m_colorFillUpGradientRD;
        [NonSerialized]
        internal ColorRD m_colorFillDownRD;
        [NonSerialized]
        internal ColorRD m_colorFillDownGradientRD;
        [NonSerialized]
        internal bool m_bStateFlag;
        /// <summary>
        /// X value up to which the main pass (scroll index 0) has produced geometry.
        /// GetPointCoordinates never starts before it, so each pass only adds new points;
        /// FreeDrawData sets it to double.MinValue to force a full rebuild.
        /// </summary>
        [NonSerialized]
        internal double m_dLastRenderedX;
        /// <summary>
        /// The same limit for the scroll pass (scroll index 1), advanced and reset in the same
        /// places as the main one.
        /// </summary>
        [NonSerialized]
        internal double m_dLastRenderedXScroll;
        /// <summary>
        /// First data index drawn by the most recent main pass; set to -1 by FreeDrawData.
        /// </summary>
        [NonSerialized]
        internal int m_iStartIndex;
        /// <summary>
        /// First data index drawn by the most recent scroll pass; set to -1 by FreeDrawData.
        /// </summary>
        [NonSerialized]
        internal int m_iStartIndexScroll;
        /// <summary>
        /// Cleared by GetPointCoordinates whenever the pass has not rendered any point yet, that is
        /// when its last rendered index is -1.
        /// </summary>
        [NonSerialized]
        internal bool m_bIncrementalRender;
        [NonSerialized]
        internal float m_fShiftX;
        /// <summary>
        /// True after CreateDefaultDrawData and false after CreateCustomDrawData. IsPositionOver
        /// reads it to decide whether per-object widths from m_aiItemWidths replace each stored
        /// rectangle width.
        /// </summary>
        [NonSerialized]
        internal bool m_bDefaultAppearance;
        /// <summary>
        /// Per-object item widths returned by the CustomStockDataAppearance handler, appended pass
        /// after pass in object order. It is null before the first custom pass and again after
        /// FreeDrawData.
        /// </summary>
        [NonSerialized]
        internal int[] m_aiItemWidths;
        /// <summary>
        /// Per-object ARGB colours returned by the handler, with the same order and length as
        /// m_aiItemWidths. CreateCustomDrawData reads the up and down stick colours by index; the
        /// fill colour arrays grow alongside them.
        /// </summary>
        [NonSerialized]
        internal int[] m_aiColorsBarUp;
        [NonSerialized]
        internal int[] m_aiColorsBarDown;
        [NonSerialized]
        internal int[] m_aiColorsCandleFillUp;
        [NonSerialized]
        internal int[] m_aiColorsCandleFillUpGradient;
        [NonSerialized]
        internal int[] m_aiColorsCandleFillDown;
        [NonSerialized]
        internal int[] m_aiColorsCandleFillDownGradient;

        /// <summary>
        /// Records in ascending date order. GetPointCoordinates throws InvalidDataException at the
        /// first point whose X value is below the previous one. Only the first m_iPointCount
        /// entries are valid.
        /// </summary>
        internal StockSeriesData[] m_aDataPoints = new StockSeriesData[0];
        /// <summary>
        /// Axis value of each record's Date, computed by DateTimeToAxisValue when data arrives and
        /// index-aligned with m_aDataPoints. Rendering and binary searches then compare plain
        /// doubles instead of converting dates again.
        /// </summary>
        [NonSerialized]
        internal double[] m_aXValues = new double[0];
        internal string m_strName = "Candle Stick Series";
        /// <summary>
        /// Pixel width of sticks and Bars ticks, coerced to at least 1. IsPositionOver uses half of
        /// it, in integer division, as the hit band around a stick.
        /// </summary>
        internal int m_iStickWidth = 2;
        /// <summary>
        /// Pixel width of each candle body or Bars object. GetPointCoordinates centres and snaps
        /// objects by half of it, and packing adds it to the shadow width to size the merge
        /// interval.
        /// </summary>
        internal int m_iItemWidth = 9;
        internal StockStyle m_style = StockStyle.OptimizedCandleStick;
        /// <summary>
        /// Mirrors ScrollModePointsKeepLevel after coercion into 1..100, where values above 100
        /// become 10.
        /// </summary>
        internal int m_iScrollModePointsKeepLevel = 5;
        /// <summary>
        /// Render colour of up sticks. Construct overwrites this initial value with Lime so that it
        /// matches the ColorStickUp property default.
        /// </summary>
        [NonSerialized]
        internal ColorRD m_colorStickUpRD = ColorRD.Green; //Stick Up color	
        [NonSerialized]
        internal ColorRD m_colorStickDownRD = ColorRD.Red; //Stick Down color
        /// <summary>
        /// Added to the item width in GetOptimlaTimeInterval, so one packing interval covers at
        /// least an object plus its shadow in pixels.
        /// </summary>
        [NonSerialized]
        internal int m_iStickShadowWidth = 2; //Stick Shadow width
        [NonSerialized]
        internal double m_dXLimit = double.PositiveInfinity;
        //Stock series point coordinates list for optimization.
        [NonSerialized]
        private List<List<StockSeriesPointCoordinates>> m_listPointCoordinates = new List<List<StockSeriesPointCoordinates>>();
        //Gets stock series data index over a mouse pointer. -1 if stock series is not shown in mouse pointer location.
        [NonSerialized]
        internal int m_iMouseOverIndex = -1;
        //Gets stock series data end index over a mouse pointer when using data packing. -1 if stock series is not shown in mouse pointer location.
        [NonSerialized]
        internal int m_iMouseOverLastIndex = -1;
        //The lock object for point coordinates.
        [NonSerialized]
        private object m_lockPointCoordinates = new object();
        /// <summary>
        /// Draw data per viewport segment for up sticks or bars. Through
        /// GetStockSeriesPointCoordinatesListIndex it stays index-aligned with the down and fill
        /// lists, m_listPointCoordinates and m_listCandlePoints.
        /// </summary>
        [NonSerialized]
        internal List<RectanglePointCollection> m_listDrawDataUp = new List<RectanglePointCollection>();
        [NonSerialized]
        internal List<RectanglePointCollection> m_listDrawDataDown = new List<RectanglePointCollection>();
        [NonSerialized]
        internal List<RectanglePointCollection> m_listDrawDataFill = new List<RectanglePointCollection>();
        /// <summary>
        /// Draw data built in scroll passes. Each scroll pass appends one entry per list, with no
        /// per-segment indexing.
        /// </summary>
        [NonSerialized]
        internal List<DrawData> m_listScrollDrawDataUp = new List<DrawData>();
        [NonSerialized]
        internal List<DrawData> m_listScrollDrawDataDown = new List<DrawData>();
        [NonSerialized]
        internal List<DrawData> m_listScrollDrawDataFill = new List<DrawData>();
        /// <summary>
        /// Object arrays per viewport segment for the candlestick styles, from which candle bodies
        /// are drawn. CreateDefaultDrawData adds only in the CandleStick style;
        /// CreateCustomDrawData adds for both candle styles.
        /// </summary>
        [NonSerialized]
        internal List<List<StockSeriesPointCoordinates[]>> m_listCandlePoints = new List<List<StockSeriesPointCoordinates[]>>();
        /// <summary>
        /// Object arrays from scroll passes; CombinePointArrays joins the first two of them into
        /// one array.
        /// </summary>
        [NonSerialized]
        internal List<StockSeriesPointCoordinates[]> m_listScrollCandlePoints = new List<StockSeriesPointCoordinates[]>();
        //Gets last rendered data point index.
        [NonSerialized]
        internal int m_iLastRenderedIndex = -1;
        //Gets last rendered data point index when scrolling.
        [NonSerialized]
        internal int m_iLastRenderedIndexScroll = -1;
        /// <summary>
        /// Redraw flags for the main and scroll passes. AddPoints clears the first one when a
        /// sweeping X axis has scrolled past its maximum, and FreeDrawData sets both again.
        /// </summary>
        [NonSerialized]
        internal bool[] m_abRedraw = new bool[] { true, true };
        // Gets or sets time when series points were last changed, used in blinking.
        [NonSerialized]
        internal double m_dPointsChangedTime = double.MinValue;
        /// <summary>
        /// Event markers attached to this series. OnSeriesEventMarkersCollectionChanged replaces a
        /// null assignment with an empty collection, so the field is never left null by the setter.
        /// </summary>
        internal SeriesEventMarkerCollection m_listSeriesEventMarkers = new SeriesEventMarkerCollection();
        #endregion
        #region Constructors

        /// <summary>
        /// Public constructor to create a new StockSeries object.
        /// </summary>
		public StockSeries() : base()
        {
            // Construct builds the default fills, border and title and syncs the colours; every
            // other field keeps its initializer value.
            Construct();
        }

        /// <summary>
        /// Constructor to create a new StockSeries object.
        /// </summary>
		public StockSeries(ViewXY owner, AxisX axisX, AxisY axisY) : base(owner)
        {
            // These assignments repeat the field initializer values. The axes are then stored and
            // the owner set before Construct creates the default sub-objects.
            m_aDataPoints = new StockSeriesData[0];

            this.m_aXValues = new double[0];
            m_strName = "Candle Stick Series";

            m_iStickWidth = 2;
            m_iItemWidth = 9;
            m_style = StockStyle.OptimizedCandleStick;
            m_iScrollModePointsKeepLevel = 5;

            m_colorStickUpRD = ColorRD.Green; //Stick Up color	
            m_colorStickDownRD = ColorRD.Red; //Stick Down color
            m_iStickShadowWidth = 2; //Stick Shadow width
            m_dXLimit = double.PositiveInfinity;
            m_listPointCoordinates = new List<List<StockSeriesPointCoordinates>>(); //Series point coordinates for optimization.
            m_iMouseOverIndex = -1;
            m_iMouseOverLastIndex = -1;
            m_lockPointCoordinates = new object(); //The lock object for point coordinates.
            m_listDrawDataUp = new List<RectanglePointCollection>();
            m_listDrawDataDown = new List<RectanglePointCollection>();
            m_listDrawDataFill = new List<RectanglePointCollection>();
            m_listScrollDrawDataUp = new List<DrawData>();
            m_listScrollDrawDataDown = new List<DrawData>();
            m_listScrollDrawDataFill = new List<DrawData>();
            m_listCandlePoints = new List<List<StockSeriesPointCoordinates[]>>();
            m_listScrollCandlePoints = new List<StockSeriesPointCoordinates[]>();
            m_iLastRenderedIndex = -1;
            m_iLastRenderedIndexScroll = -1;

            m_abRedraw = new bool[]{true, true};
            m_dPointsChangedTime = double.MinValue;
            m_listSeriesEventMarkers = new SeriesEventMarkerCollection();

            m_axisY = axisY;
            m_axisX = axisX;
            SetOwner(owner);

            Construct();
        }

        /// <summary>
        /// Constructs all the member objects and initializes them to their default values.
        /// </summary>
        protected override void Construct()
        {
            // The base runs first. Pushing m_aDataPoints into DataPointsProperty makes the
            // property show the current array, and OnDataPointsChanged returns at once because the
            // two references are equal.
            base.Construct();

            this.SetCurrentValue(StockSeries.DataPointsProperty, m_aDataPoints);
            //Also needed because color constructors will default to uintialized structures.
            m_colorStickUpRD = ColorRD.Lime;
            m_colorStickDownRD = ColorRD.Red;

            // Syncs the WPF colours from the render colours so that the fills created next, and
            // the property values set below, all start from Lime and Red.
            OnColorStickUpUpdated(ExtensionsClass.ToColor(m_colorStickUpRD));
            OnColorStickDownUpdated(ExtensionsClass.ToColor(m_colorStickDownRD));

            // These must run after the colour sync, because CreateFillUp and CreateFillDown derive
            // their colours from m_colorStickUpRD and m_colorStickDownRD.
            CreateFillUp();
            CreateFillDown();
            CreateBorder();
            CreateTitle();

            //Stick width/outline color.
            this.SetCurrentValue(StockSeries.ColorStickUpProperty, m_colorStickUpUI);
            //Stick width/outline color.
            this.SetCurrentValue(StockSeries.ColorStickDownProperty, m_colorStickDownUI);

            // Assigning through the property runs OnSeriesEventMarkersCollectionChanged, which
            // stores the collection, connects it to this series and requests a render.
            SeriesEventMarkers = new SeriesEventMarkerCollection();
        }

        /// <summary>
        /// Creates fill scheme for when close is above open.
        /// </summary>
        private void CreateFillUp()
        {
            // Builds the up fill. Its solid colour is the up stick colour, and its gradient colour
            // is that colour blended 50% toward black with alpha 150; the gradient is cylindrical
            // at direction 0. SetColor writes both the WPF and render forms, and the fill's own
            // dependency properties are then set to the same values so bindings see them.
            m_fillUp = new Fill(this);
            ChartTools.SetColor(ref m_fillUp.m_colorUI, (Color)m_colorStickUpRD, ref m_fillUp.m_colorRD);
            ChartTools.SetColor(ref m_fillUp.m_colorGradientUI, (Color)ColorRD.FromArgb(150, m_colorStickUpRD.CalculateGradient(ColorRD.Black, 50.0)), ref m_fillUp.m_colorGradientRD);
            m_fillUp.m_enumGradientFillType = GradientFill.Cylindrical;
            m_fillUp.m_dGradientDirection = 0;
            m_fillUp.SetCurrentValue(Fill.ColorProperty, m_fillUp.m_colorUI);
            m_fillUp.SetCurrentValue(Fill.GradientColorProperty, m_fillUp.m_colorGradientUI);
            m_fillUp.SetCurrentValue(Fill.GradientFillProperty, m_fillUp.m_enumGradientFillType);
            m_fillUp.SetCurrentValue(Fill.GradientDirectionProperty, m_fillUp.m_dGradientDirection);

            // OnFillUpPropChanged returns at once here because m_fillUp already holds this object,
            // so the fill is not disposed or rebuilt.
            this.SetCurrentValue(StockSeries.FillUpProperty, m_fillUp);
        }

        /// <summary>
        /// Creates fill scheme for when close is below open.
        /// </summary>
        private void CreateFillDown()
        {
            // Builds the down fill the same way from the down stick colour: the same alpha 150 and
            // 50% black gradient, cylindrical at direction 0.
            m_fillDown = new Fill(this);
            ChartTools.SetColor(ref m_fillDown.m_colorUI, (Color)m_colorStickDownRD, ref m_fillDown.m_colorRD);
            ChartTools.SetColor(ref m_fillDown.m_colorGradientUI, (Color)ColorRD.FromArgb(150, m_colorStickDownRD.CalculateGradient(ColorRD.Black, 50.0)), ref m_fillDown.m_colorGradientRD);
            m_fillDown.m_enumGradientFillType = GradientFill.Cylindrical;
            m_fillDown.m_dGradientDirection = 0;
            m_fillDown.SetCurrentValue(Fill.ColorProperty, m_fillDown.m_colorUI);
            m_fillDown.SetCurrentValue(Fill.GradientColorProperty, m_fillDown.m_colorGradientUI);
            m_fillDown.SetCurrentValue(Fill.GradientFillProperty, m_fillDown.m_enumGradientFillType);
            m_fillDown.SetCurrentValue(Fill.GradientDirectionProperty, m_fillDown.m_dGradientDirection);

            this.SetCurrentValue(StockSeries.FillDownProperty, m_fillDown);
        }

        /// <summary>
        /// Creates outline scheme.
        /// </summary>
        private void CreateBorder()
        {
            // Creates the default outline and publishes it, so FillBorder never reads null after
            // construction.
            m_border = new Border(this);
            this.SetCurrentValue(StockSeries.FillBorderProperty, m_border);
        }

        /// <summary>
        /// Creates series title.
        /// </summary>
        private void CreateTitle()
        {
            // Creates the default title. Setting TitleProperty re-enters OnTitlePropChanged, which
            // returns at once because m_title already equals the new value.
            m_title = new SeriesTitle(this);
            this.SetCurrentValue(StockSeries.TitleProperty, m_title);
        }

        /// <summary>
        /// The WPF and render colours change together here. The stick colour property callbacks,
        /// Construct and OnDeserialized all route through this pair of methods.
        /// </summary>
        private void OnColorStickUpUpdated(Color color)
        {
            m_colorStickUpUI = color;
            m_colorStickUpRD = ExtensionsClass.ToColorRD(m_colorStickUpUI);
        }

        private void OnColorStickDownUpdated(Color color)
        {
            m_colorStickDownUI = color;
            m_colorStickDownRD = ExtensionsClass.ToColorRD(m_colorStickDownUI);
        }

        #endregion
        #region Dispose
        /// <summary>
        /// Manually release native resources.
        /// </summary>
        /// <param name="disposing"></param>
        protected override void Dispose(bool disposing)
        {
            // Owned objects are disposed only on an explicit dispose. The references are cleared
            // either way, so nothing disposed can be reached after base.Dispose runs.
            if (disposing)
            {
                if (m_title != null) m_title.Dispose();
                if (m_fillDown != null) m_fillDown.Dispose();
                if (m_fillUp != null) m_fillUp.Dispose();
                if (m_border != null) m_border.Dispose();
                if (m_fillSpare2 != null) m_fillSpare2.Dispose();
                if (m_fillSpare1 != null) m_fillSpare1.Dispose();
                if (this.m_listSeriesEventMarkers != null) m_listSeriesEventMarkers.DisposeAll<SeriesEventMarker>();
            }
            m_border = null;
            m_fillSpare2 = null;
            m_fillSpare1 = null;
            m_title = null;
            m_fillDown = null;
            m_fillUp = null;
            base.Dispose(disposing);
        }
        #endregion
        #region Private Methods

        /// <summary>
        /// Common method for setting the series title value including calling all
        /// needed methods to finish the operation(update statistics, render).
        /// It can also be used to restore the title value to default values by 
        /// passing a null reference.
        /// </summary>
        private void OnTitleUpdated(Titles.SeriesTitle title)
        {
            // Disposes the old title before replacing it. A null argument creates a default title
            // through CreateTitle; otherwise the new title is connected to this series.
            if(m_title != null)
                m_title.Dispose();

	    	m_title = title;
            if(m_title != null)
                m_title.Connect(this);
            else
                CreateTitle();
        }

        /// <summary>
        /// Common method for setting the fill up title value including calling all
        /// needed methods to finish the operation(update statistics, render).
        /// It can also be used to restore the title value to default values by 
        /// passing a null reference.
        /// </summary>
        private void OnFillUpUpdated(Fill fill)
        {
            // The same instance returns early, so a fill that is still in use is never disposed.
            if(m_fillUp == fill)
                return;

            if(m_fillUp != null)
                m_fillUp.Dispose();

	    	m_fillUp = fill;
            if(m_fillUp != null)
                m_fillUp.Connect(this);
            else
                CreateFillUp();
        }

		/// <summary>
        /// Common method for setting the fill down title value including calling all
        /// needed methods to finish the operation(update statistics, render).
        /// It can also be used to restore the title value to default values by 
        /// passing a null reference.
        /// </summary>
        private void OnFillDownUpdated(Fill fill)
        {
            if(m_fillDown == fill)
                return;

            if(m_fillDown != null)
                m_fillDown.Dispose();

	    	m_fillDown = fill;
            if(m_fillDown != null)
                m_fillDown.Connect(this);
            else
                CreateFillDown();
        }

		/// <summary>
        /// Common method for setting the border value including calling all
        /// needed methods to finish the operation(update statistics, render).
        /// It can also be used to restore the border value to default values by 
        /// passing a null reference.
        /// </summary>
        private void OnBorderUpdated(Border border)
        {
	    	// Stores and connects the new border without disposing the old one; a null argument
	    	// makes CreateBorder install a default border.
	    	m_border = border;
            if(m_border != null)
                m_border.Connect(this);
            else
                CreateBorder();
        }

        #region UpdateData
        /// <summary>
        /// Common method for points updating including calling all needed methods to finish the operation(update statistics, render).
        /// </summary>
		private void OnDataPoints(StockSeriesData[] value)
		{
            // Replaces the whole data set. The new array's length becomes the point count, so it
            // carries no spare capacity until AddPoints grows it.
            int iLength = value != null ? value.Length : 0;
			lock(m_lockData)
			{
			    m_aDataPoints = value;

			    //The X-axes transformations are for X-axis values are not automatically performed - must do manually.
			    if(m_aDataPoints != null)
			    {
			        // The X values are rebuilt in full for the new array, one DateTimeToAxisValue
			        // call per record.
			        m_aXValues = new double[m_aDataPoints.Length];
			        for(int i = 0; i < m_aDataPoints.Length; i++)
			            m_aXValues[i] = m_axisX.DateTimeToAxisValue(m_aDataPoints[i].Date);
			    }
				else
				    m_aXValues = null;

				m_iPointCount = iLength;
				
				// Publishes DataCount; the DataCount property has no setter, so this is how it
				// changes.
				SetCurrentValue(StockSeries.DataCountProperty, m_iPointCount);
				
				m_stat.PointCount = iLength;
				// The full X range comes from the first and last axis values, which relies on
				// ascending dates. It is recorded only when the chart is usable and an X axis is
				// attached.
				if(iLength > 0 && ExtensionsClass.IsUsable(m_chart, false) && m_axisX != null)
				{
				    m_stat.XMin = m_aXValues[0];
				    m_stat.XMax = m_aXValues[iLength - 1];
				    m_stat.StatDataValid = true;
				}
			}
		}

        ///<summary>
        /// Add points to series.
        /// </summary>
        /// <param name="points">array of StockSeriesData to add to the series</param>
        /// <param name="invalidateChart">when true, chart is rendered after adding points</param>
        /// <returns>StockSeriesData Count</returns>
        public int AddPoints(StockSeriesData[] points, bool invalidateChart)
        {
            // Null or empty input leaves the data unchanged and just returns the current count.
            if(points == null)
                return m_iPointCount;
            if(points.Length == 0)
                return m_iPointCount;

		    lock(m_lockData)
		    {
		        // Recovers from a null array left by assigning null to DataPoints, starting again
		        // from empty arrays.
		        if(m_aDataPoints == null || m_aXValues == null)
		        {
		            m_aDataPoints = new StockSeriesData[0];
		            m_aXValues = new double[0];
		        }

		        //Grow the data array if necessary
		        if(m_iPointCount + points.Length > m_aDataPoints.Length)
		        {
		            // New capacity is 1.5 times the needed count in integer arithmetic. For
		            // example, 100 stored plus 10 added gives 6*110/4 = 165 slots, so the next 55
		            // added points fit without reallocating.
		            int iNewSize = 6 * (m_iPointCount + points.Length)/4;
					StockSeriesData[] newPoints = null;
					double[] newAxisValues = null;

					// Both new arrays are allocated before either old one is replaced, so a failed
					// allocation leaves the series unchanged.
					try
					{
						newPoints = new StockSeriesData[iNewSize];
						newAxisValues = new double[iNewSize];
					}
					catch(OutOfMemoryException)
					{
						//Memory allocation failed, try to allocate memory using GC.Collect().
                        GC.Collect();
						try
						{					
							newPoints = new StockSeriesData[iNewSize];
							newAxisValues = new double[iNewSize];
						}
						catch(OutOfMemoryException ev)
						{
                            // If the retry after GC.Collect also fails, a recoverable memory error
                            // is reported (when the chart is usable) and the new points are
                            // dropped.
                            if (ExtensionsClass.IsUsable(m_chart, false))
                                m_chart.ReportMessage(MessageSeverity.RecoverableError, MessageType.MemoryAllocationError, this, "051", ev.StackTrace, false, ev);
							return m_iPointCount;//we respond by ignoring the new data on memory allocation error!
						}
					}
							
		            // Copies the valid prefix, then appends the new records; only the appended
		            // slots need new axis values.
		            Array.Copy(m_aDataPoints, newPoints, m_iPointCount);
		            Array.Copy(points, 0, newPoints,m_iPointCount,points.Length);
		            m_aDataPoints = newPoints;

				    Array.Copy(this.m_aXValues, newAxisValues, m_iPointCount);
				    for(int j = m_iPointCount; j < m_iPointCount + points.Length; j++)
					    newAxisValues[j] = m_axisX.DateTimeToAxisValue(m_aDataPoints[j].Date);

				    this.m_aXValues = newAxisValues;
		        }
		        else
		        {
		            // The spare capacity is enough, so the new records and their axis values are
		            // written in place after the valid prefix.
		            Array.Copy(points, 0, m_aDataPoints, m_iPointCount, points.Length);
								
		            for(int i = 0; i < points.Length; i++)
		                this.m_aXValues[i + m_iPointCount] = m_axisX.DateTimeToAxisValue(points[i].Date);
		        }

			    m_iPointCount += points.Length; //add up the total
				
			    //Update statistics
			    m_stat.PointCount = m_iPointCount;
				
			    // Refreshes the full X range from the first and last valid axis values, as
			    // OnDataPoints does.
			    if(m_iPointCount > 0 && ExtensionsClass.IsUsable(m_chart, false) && m_axisX != null)
			    {
			        m_stat.XMin = m_aXValues[0];
			        m_stat.XMax = m_aXValues[m_iPointCount-1];
			        m_stat.StatDataValid = true;
			    }
            }

            //Trigger render
		    lock(m_lockPointsChanged)
		    {
			    // m_aDataPoints already holds this array, so OnDataPointsChanged returns without
			    // rebuilding; the call only refreshes the property value that bindings see.
			    SetCurrentValue(StockSeries.DataPointsProperty, m_aDataPoints);
		    }

			SetCurrentValue(StockSeries.DataCountProperty, m_iPointCount);
			
            //Update the chart
            bool axisXScrollIsFull = false;
            // In sweeping mode, a scroll position past the axis maximum means the sweep has filled
            // the view; the flag below then turns off the main-pass redraw.
            if (ExtensionsClass.IsUsable(m_chart, false) && (this.m_axisX != null))
            {
                axisXScrollIsFull = m_axisX.m_enumScrollMode == XAxisScrollMode.Sweeping && m_axisX.m_dScrollPos > m_axisX.m_dMaximum;
            }

			// The main-pass redraw is skipped while a full sweep is showing, but the scroll-pass
			// redraw is always requested.
			m_abRedraw[0] = !axisXScrollIsFull;
			m_abRedraw[1] = true;

            // Rendering happens only on request, so callers adding points in bursts can render
            // once at the end.
            if(invalidateChart)
                FireRender(this, this, 0u, "");
            return m_iPointCount;
        }
        #endregion UpdateData

        /// <summary>
        /// Converts records, from the first one this pass has not produced yet, into pixel objects;
        /// scroll index 0 is the main pass and 1 the scroll pass, each with its own last rendered
        /// index and X. It returns null when axes, chart or points are missing, when every point
        /// lies before the visible minimum, or when nothing is left to add. Otherwise it returns
        /// one object per drawn record or packed group, and also refreshes statistics and this
        /// segment's coordinate list used for hit testing.
        /// </summary>
        internal unsafe StockSeriesPointCoordinates[] GetPointCoordinates(double dXMin, double dXMax, int iGraphMarginRight, int iGraphMarginLeft, int iGraphPaddingWidth, int iScrollIndex, double dXLimitMin, int iPointsBefore, double dTimeOffsetSeconds)
        {
            //Validate - cannot do anything without these two axes to calculate point values from Model values to pixels...
            if ((m_axisY == null) || (m_axisX == null) || (m_chart == null) || this.m_iPointCount < 1) 
                return null;

            //Get graph segment top and height.
            float fGraphSegmentTop, fGraphSegmentHeight;
            // The Y pixel geometry comes from the Y axis's graph segment, so stacked segments map
            // values into their own band.
            m_axisY.GetGraphSegmentTopAndHeight(out fGraphSegmentTop, out fGraphSegmentHeight);

            double dSclX = 1, dSclY = 1;
            bool bReversedX = m_axisX.m_bReversed, bReversedY = m_axisY.m_bReversed;

            // dL and dR are the left and right pixel ends of the plot; a reversed X axis measures
            // from dR, which is pulled in by one pixel.
            double dL = iGraphMarginLeft;
            double dR = iGraphMarginRight - iGraphPaddingWidth;
            if (bReversedX) dR--;
            double dWidth = (iGraphMarginRight - dL) - iGraphPaddingWidth;

            double dRangeYMin = m_axisY.m_dMinimum, dRangeYMax = m_axisY.m_dMaximum;
            bool bIsLogY = m_axisY.m_scaleType == Arction.Wpf.ChartingMVVM.Axes.ScaleType.Logarithmic;
            bool bIsLogX = m_axisX.m_scaleType == Arction.Wpf.ChartingMVVM.Axes.ScaleType.Logarithmic;

            double dBaseMinT = m_axisX.LogTransform(dXMin);
            double dBaseMaxT = m_axisX.LogTransform(dXMax);
            // Pixels per axis unit. With margins 50 and 851, no padding and range 0..100, the
            // scale is (851-1-50)/100 = 8, so the value 25 lands at 50+25*8 = 250. A zero range
            // leaves the scale at 1.
            if (dXMax - dXMin != 0) dSclX = (iGraphMarginRight - 1 - iGraphMarginLeft - iGraphPaddingWidth) / (dXMax - dXMin);
            // Y pixels per unit. A segment height of 401 over 0..100 gives 400/100 = 4.
            if (dRangeYMax - dRangeYMin != 0) dSclY = (fGraphSegmentHeight - 1) / (dRangeYMax - dRangeYMin);

            bool bMultiAxesXScaled = false;
            // A multi-axis scaled main pass takes its pixel range, scale and min/max from the X
            // viewport segment. It also skips the clamp below that prevents redrawing already
            // rendered records.
            if(iScrollIndex == 0 && m_axisX.IsMultiAxisScaled(iScrollIndex) && m_axisX.m_viewportSegment != null && m_axisX.m_viewportRuntimeOwner != null)
            {
                dL = m_axisX.m_viewportSegment.UserInteractiveRange.Left;
                dR = m_axisX.m_viewportSegment.UserInteractiveRange.Right;
                dSclX = m_axisX.m_viewportRuntimeOwner.m_axisXScale.Scale;
                dWidth = m_axisX.m_viewportSegment.UserInteractiveRange.Width;
                dXMin = m_axisX.m_viewportSegment.Minimum;
                dXMax = m_axisX.m_viewportSegment.Maximum;
                bMultiAxesXScaled = true;
            }

            int iStartPointDraw = 0;
            StockSeriesPointCoordinates[] aPoints=null;

            lock (m_lockData)
            {
                // Everything from here reads data and axis values under m_lockData, so AddPoints
                // and Clear cannot change the arrays mid-pass.
                double dLastXValue = this.m_aXValues[this.m_iPointCount - 1];
                //If last point X value is below Minimum X value, then do not render anything!
                double dXMinActual = Math.Max(dXMin, dXLimitMin);
                if (dLastXValue < dXMinActual)
                {
                    return null;
                }

                // Raises the start to where this pass already produced geometry, so an incremental
                // pass only adds new points.
                if (iScrollIndex == 0)
                    dXMinActual = Math.Max(dXMinActual, this.m_dLastRenderedX);
                else
                    dXMinActual = Math.Max(dXMinActual, this.m_dLastRenderedXScroll);

                // One past the last rendered record, used as the search hint. A value of 0 means
                // this pass has rendered nothing yet, which clears the incremental flag.
                int iLastRenderedIndex = this.m_iLastRenderedIndex + 1;
                if (iScrollIndex == 1)
                {
                    iLastRenderedIndex = this.m_iLastRenderedIndexScroll + 1;
                }

                if (iLastRenderedIndex == 0)
                {
                    this.m_bIncrementalRender = false;
                }

                //Find the first X index to draw
                iStartPointDraw = FindXRangeMinIndex(dXMinActual, iLastRenderedIndex);
                iStartPointDraw -= Math.Min(iStartPointDraw, iPointsBefore);
                // Apart from the multi-axis case, a pass never regenerates records it has already
                // produced.
                if (!bMultiAxesXScaled)
                {
                    if (iScrollIndex == 0)
                    {
                        if (iStartPointDraw <= this.m_iLastRenderedIndex)
                            iStartPointDraw = this.m_iLastRenderedIndex + 1;
                    }
                    else
                    {
                        if (iStartPointDraw <= this.m_iLastRenderedIndexScroll)
                            iStartPointDraw = this.m_iLastRenderedIndexScroll + 1;
                    }
                }

                // A negative start comes from FindXRangeMinIndex when there is nothing at or after
                // the minimum.
                if (iStartPointDraw < 0)
                {
                    return null;
                }

                if (iScrollIndex == 1)
                {
                    this.m_iStartIndexScroll = iStartPointDraw;
                }
                else
                {
                    this.m_iStartIndex = iStartPointDraw;
                }

                // The visible range starts at the first drawn record; its end is provisionally the
                // last record and is lowered if the loop stops early.
                if (iStartPointDraw <= this.m_iPointCount - 1)
                {
                    this.m_stat.XMin = this.m_aXValues[0];
                    this.m_stat.VisibleXMin = this.m_aXValues[iStartPointDraw];
                }

                //Object count != displayed data point count(packing)
                int iObjectPointCount = 0;

                if (this.m_iPointCount > 0)
                {
                    this.m_stat.XMax = this.m_aXValues[this.m_iPointCount - 1];
                    this.m_stat.VisibleXMax = this.m_aXValues[this.m_iPointCount - 1];
                    this.m_stat.StatDataValid = true;
                }
                else
                {
                    this.m_stat.StatDataValid = false;
                }

                // When statistics are valid, the visible Y range continues from earlier passes, so
                // an incremental pass widens it rather than replacing it.
                double dVisibleMinY = double.MaxValue;
                double dVisibleMaxY = double.MinValue;

                if (this.m_stat.StatDataValid)
                {
                    dVisibleMinY = this.m_stat.VisibleYMin;
                    dVisibleMaxY = this.m_stat.VisibleYMax;
                }

                if (m_axisX.m_bReversed)
                {
                    m_axisX.CalculateCoordinate(dXMin, dXMin, dXMax);
                    m_axisX.CalculateCoordinate(dXMax, dXMin, dXMax);
                }
                else
                {
                    m_axisX.CalculateCoordinate(dXMax, dXMin, dXMax);
                    m_axisX.CalculateCoordinate(dXMin, dXMin, dXMax);
                }

                int iRenderedPointIndex = 0;
                double dPointValueX = 0;
                // Half the item width: objects are centred on their X and snapped by this amount.
                float fPointCoordinateX_offset = this.m_iItemWidth / 2.0f;
                bool bBoundsChanged = false; //Become true, when rendering stops before the last data point
                float fPointCoordinateX = 0;
                DateTime dtTempDate;
                double dPackTimeMax;
                // With packing on, the start moves to the record nearest the aligned interval
                // start. It then walks back while consecutive gaps stay within the interval, so a
                // whole group is rebuilt from its first record; outside multi-axis scaling, old
                // draw data is freed because the groups are regenerated.
                if (this.m_packing == StockSeriesPacking.On)
                {
                    dPackTimeMax = GetOptimlaTimeInterval(dXMin, dXMax, out dtTempDate);
                    //Find closest date.
                    iStartPointDraw = FindXRangeMinIndex(m_axisX.DateTimeToAxisValue(dtTempDate), iLastRenderedIndex);
                    // For example, with an interval of 60 and X values 40, 100, 130, 160, starting
                    // at 160 walks back through gaps of 30 and 30 to 100, then stops because
                    // 100-40 exceeds 60.
                    while(0 < iStartPointDraw && this.m_aXValues[iStartPointDraw] - this.m_aXValues[iStartPointDraw - 1] <=
                        dPackTimeMax)
                    {
                        iStartPointDraw--;
                    }
                    if (!bMultiAxesXScaled)
                    {
                        FreeDrawData(false);
                    }
                }
                else
                {
                    dPackTimeMax = 0;
                }

                // Room for the worst case of one object per remaining record, plus one slot; the
                // array is trimmed to the real object count at the end.
                int iPointCountToDraw = this.m_iPointCount - iStartPointDraw + 1;
                if (iPointCountToDraw < 0)
                    iPointCountToDraw *= -1;

                aPoints = new StockSeriesPointCoordinates[iPointCountToDraw];

                // Picks this segment's slot in the parallel lists and empties its coordinate list,
                // so the list describes only the objects built in this pass.
                int iListIndex = GetStockSeriesPointCoordinatesListIndex();
                this.m_listPointCoordinates[iListIndex].Clear();

                if(iStartPointDraw >= m_aDataPoints.Length)
                    return null;
                // Date of the first drawn record; it later becomes the packing group's start.
                dtTempDate = m_aDataPoints[iStartPointDraw].Date; //used for packing

                // Pins the result array; pPointsCurrent fills slots in order and only advances
                // when an object is finished.
                fixed (StockSeriesPointCoordinates* aPointsPtr = &aPoints[0])
                {
                    StockSeriesData oPoint;
                    StockSeriesPointCoordinates* pPointsCurrent = aPointsPtr;
                    bool bAddNewObject = true;
                    // The main pass continues the object left open by the previous pass when that
                    // object ends at or before the start and the gap from its last record is
                    // within the packing interval. Without packing the interval is 0, so only
                    // equal X values continue.
                    if(iScrollIndex == 0 && 0 < iStartPointDraw && this.m_lastPointCoordinates.LastIndex <= iStartPointDraw &&
                        this.m_aXValues[iStartPointDraw] - this.m_aXValues[m_lastPointCoordinates.LastIndex] <= dPackTimeMax)
                    {
                        bAddNewObject = false;
                    }

                    int i = iStartPointDraw;
                    // Sentinel values for the previous open and close, replaced by the preceding
                    // record's values when the pass does not start at index 0.
                    double dPointValue_OpenYPrev = double.MaxValue;
                    double dPointValue_CloseYPrev = double.MinValue;
                    float fYValuePrev = float.MinValue;
                    if (0 < i)
                    {
                        dPointValue_OpenYPrev = m_aDataPoints[i - 1].Open;
                        dPointValue_CloseYPrev = m_aDataPoints[i - 1].Close;
                    }
                    StockSeriesPointCoordinates* pPointsPrev = null;
                    double dPackStartX = 0;
                    if (this.m_packing == StockSeriesPacking.On)
                    {
                        dPackStartX = m_axisX.DateTimeToAxisValue(dtTempDate);
                    }
                    // The order check starts from the record before the first drawn one, so a
                    // descending step across the pass boundary is also caught.
                    double dPointValueX_Prev = 0 < i ? this.m_aXValues[i - 1] : this.m_aXValues[i];

                    for (; i < this.m_iPointCount; i++)
                    {
                        oPoint = m_aDataPoints[i];
                        iRenderedPointIndex++;

                        dPointValueX = this.m_aXValues[i];
                        // Unsorted data stops the pass with an exception naming the offending
                        // index, rather than being sorted.
                        if (dPointValueX < dPointValueX_Prev)
                        {
                            throw new InvalidDataException("Data points must be in a X axis ascending order. Unable to continue data reading and sorting is too slow.\n"  +
                                "Point in conflict is data point index: " + i);
                        }
                        dPointValueX_Prev = dPointValueX;

                        // The time offset shifts only the drawing position; the order check above
                        // uses the raw value.
                        dPointValueX += dTimeOffsetSeconds;

                        //calculate screen x coordinates for point
                        if (bIsLogX)
                        {
                            if (bReversedX)
                                fPointCoordinateX = (float)(dR - (m_axisX.LogTransform(dPointValueX) - dBaseMinT) * (dWidth - 1.0) / (dBaseMaxT - dBaseMinT));
                            else
                                fPointCoordinateX = (float)(dL + (m_axisX.LogTransform(dPointValueX) - dBaseMinT) * (dWidth - 1.0) / (dBaseMaxT - dBaseMinT));
                        }
                        else
                        {
                            if (bReversedX)
                                fPointCoordinateX = (float)(dR - ((dPointValueX - dXMin) * dSclX));
                            else
                                fPointCoordinateX = (float)(dL + ((dPointValueX - dXMin) * dSclX));
                        }

                        // Snaps so the body's left edge falls on a whole pixel. With item width 9
                        // the offset is 4.5, so 100.3 becomes round(95.8)+4.5 = 100.5.
                        fPointCoordinateX = MathRoutines.RoundToInt(fPointCoordinateX - fPointCoordinateX_offset) + fPointCoordinateX_offset;

                        // Stops at the right end. The test uses the previous record's X against
                        // dXMax plus the packing interval, so a group crossing the edge is
                        // finished; the pixel test below checks the object edge against the graph
                        // width, mirrored for a reversed axis.
                        if (i > 0)
                        {
                            double dDataPrev = this.m_aXValues[i - 1];
                            if (dXMax + dPackTimeMax < dDataPrev)
                            {
                                // Records where this pass stopped, so the next incremental pass
                                // resumes from here.
                                this.m_stat.VisibleXMax = dDataPrev;
                                if (iScrollIndex == 0)
                                    this.m_dLastRenderedX = dDataPrev;
                                else
                                    this.m_dLastRenderedXScroll = dDataPrev;
                                bBoundsChanged = true;
                                break; //if point is above XMax... then exit!
                            }
                            //Margins are width before and after chart
                            if (m_axisX.m_bReversed ? fPointCoordinateX + fPointCoordinateX_offset < this.m_chart.m_viewXY.m_iMarginLeft :
                                this.m_chart.m_iGraphWidth + this.m_chart.m_viewXY.m_iMarginLeft < fPointCoordinateX - fPointCoordinateX_offset)
                            {
                                dDataPrev = this.m_aXValues[i - 1];
                                this.m_stat.VisibleXMax = dDataPrev;
                                if (iScrollIndex == 0)
                                    this.m_dLastRenderedX = dDataPrev;
                                else
                                    this.m_dLastRenderedXScroll = dDataPrev;
                                bBoundsChanged = true;
                                break; //if point is below graph start from left or above graph end on the right side.
                            }
                        }

                        //calculate screen y coordinates of open, close, low and high.
                        float fPointCoordinateY_p1 = GetPointY(fGraphSegmentTop, fGraphSegmentHeight, dSclY, dRangeYMin, bReversedY, bIsLogY, oPoint.Open);
                        float fPointCoordinateY_p2 = GetPointY(fGraphSegmentTop, fGraphSegmentHeight, dSclY, dRangeYMin, bReversedY, bIsLogY, oPoint.Close);
                        float fPointCoordinateLowY = GetPointY(fGraphSegmentTop, fGraphSegmentHeight, dSclY, dRangeYMin, bReversedY, bIsLogY, oPoint.Low);
                        float fPointCoordinateHighY = GetPointY(fGraphSegmentTop, fGraphSegmentHeight, dSclY, dRangeYMin, bReversedY, bIsLogY, oPoint.High);

                        // The visible Y range is tracked in data values from High and Low, not
                        // from pixels.
                        if (dVisibleMaxY < oPoint.High)
                            dVisibleMaxY = oPoint.High;
                        if (oPoint.Low < dVisibleMinY)
                            dVisibleMinY = oPoint.Low;

                        //Handles an overlapping data points. 
                        if (Math.Abs(fPointCoordinateY_p1 - fPointCoordinateY_p2) < 1)  //if the open-close range too small - less than 1 pixel in height!
                        {
                            fPointCoordinateY_p2 = fPointCoordinateY_p1 + 1;
                        }

                        //Calculate coordinates to point - do packing
                        if (m_packing == StockSeriesPacking.On && iStartPointDraw < i)
                        {
                            //Continue packing
                            if (dPointValueX < dPackStartX + dPackTimeMax)
                            {
                                //Assign back low and high values
                                if(bReversedY)
                                {
                                    if(pPointsPrev->Low.Y < fPointCoordinateLowY)
                                        fPointCoordinateLowY = pPointsPrev->Low.Y;
                                    if(fPointCoordinateHighY < pPointsPrev->High.Y)
                                        fPointCoordinateHighY = pPointsPrev->High.Y;
                                }
                                else
                                {
                                    if(fPointCoordinateLowY < pPointsPrev->Low.Y)
                                        fPointCoordinateLowY = pPointsPrev->Low.Y;
                                    if(pPointsPrev->High.Y < fPointCoordinateHighY)
                                        fPointCoordinateHighY = pPointsPrev->High.Y;
                                }
                                pPointsPrev->Low.Y = fPointCoordinateLowY;
                                pPointsPrev->High.Y = fPointCoordinateHighY;

                                // The body spans from the group's first open Y (fYValuePrev is not
                                // updated by merges) to this record's close Y. Its direction
                                // compares the group's first open with this close, so open 10 and
                                // close 12 make the group an up object.
                                float fRectTop = fPointCoordinateY_p2 < fYValuePrev ? fPointCoordinateY_p2 : fYValuePrev;
                                float fRectHeight = fPointCoordinateY_p2 - fYValuePrev;
                                if(fRectHeight < 0)
                                    fRectHeight *= -1;

                                dPointValue_CloseYPrev = oPoint.Close;
                                pPointsPrev->Range.Y = fRectTop;
                                pPointsPrev->Range.Height = fRectHeight;
                                pPointsPrev->CloseAboveOpen = dPointValue_OpenYPrev < dPointValue_CloseYPrev;
                                pPointsPrev->LastIndex = i;
                                // The merged object is written both to the carried-over last
                                // object and to its entry in the coordinate list, so hit tests see
                                // the widened group.
                                this.m_lastPointCoordinates = *pPointsPrev;
                                this.m_listPointCoordinates[iListIndex][iObjectPointCount - 1] = *pPointsPrev;
                                continue;
                            }
                            // This record lies beyond the interval and starts a new group.
                            dPackStartX = dPointValueX;
                        }

                        if (bAddNewObject)
                        {
                            pPointsCurrent->Index = i;
                            pPointsCurrent->LastIndex = i;
                            pPointsCurrent->CloseAboveOpen = oPoint.Open < oPoint.Close;
                            // The body rectangle starts at the snapped centre minus half the
                            // width; its top is the smaller of the open and close Y, and its
                            // height is their distance.
                            pPointsCurrent->Range = new RectangleRD(fPointCoordinateX - fPointCoordinateX_offset,
                                fPointCoordinateY_p1 < fPointCoordinateY_p2 ? fPointCoordinateY_p1 : fPointCoordinateY_p2,
                                this.m_iItemWidth,
                                Math.Abs(fPointCoordinateY_p1 - fPointCoordinateY_p2));
                            pPointsCurrent->Low = new PointFloat(fPointCoordinateX, fPointCoordinateLowY);
                            pPointsCurrent->High = new PointFloat(fPointCoordinateX, fPointCoordinateHighY);

                            pPointsCurrent->Transaction = oPoint.Transaction;
                            pPointsCurrent->Volume = oPoint.Volume;
                        }
                        else
                        {
                            //Continue the previously packed object.
                            *pPointsCurrent = this.m_lastPointCoordinates;

                            pPointsCurrent->LastIndex = i;
                            pPointsCurrent->CloseAboveOpen = m_aDataPoints[this.m_lastPointCoordinates.LastIndex].Open < oPoint.Close;

                            //correct the new height
                            float fTop = m_lastPointCoordinates.Range.Top;
                            float fBottom = m_lastPointCoordinates.Range.Bottom;
                            // The body grows to cover both the old extent and this record's open
                            // and close.
                            if(fPointCoordinateY_p1 < fPointCoordinateY_p2)
                            {
                                if(fPointCoordinateY_p1 < fTop)
                                    fTop = fPointCoordinateY_p1;
                                if(fBottom < fPointCoordinateY_p2)
                                    fBottom = fPointCoordinateY_p2;
                            }
                            else
                            {
                                if(fPointCoordinateY_p2 < fTop)
                                    fTop = fPointCoordinateY_p2;
                                if(fBottom < fPointCoordinateY_p1)
                                    fBottom = fPointCoordinateY_p1;
                            }

                            pPointsCurrent->Range = new RectangleRD(fPointCoordinateX - fPointCoordinateX_offset,
                                fTop,
                                this.m_iItemWidth,
                                fBottom - fTop);

                            float fLowY = m_lastPointCoordinates.Low.Y;
                            float fHighY = m_lastPointCoordinates.High.Y;

                            if(bReversedY)
                            {
                                if(fPointCoordinateLowY < fLowY) fLowY = fPointCoordinateLowY;
                                if(fHighY < fPointCoordinateHighY) fHighY = fPointCoordinateHighY;
                            }
                            else
                            {
                                if(fLowY < fPointCoordinateLowY) fLowY = fPointCoordinateLowY;
                                if(fPointCoordinateHighY < fHighY) fHighY = fPointCoordinateHighY;
                            }

                            //correct the new data point low and high point coordinates
                            pPointsCurrent->Low = new PointFloat(fPointCoordinateX, fLowY);
                            pPointsCurrent->High = new PointFloat(fPointCoordinateX, fHighY);

                            pPointsCurrent->Transaction = oPoint.Transaction;
                            pPointsCurrent->Volume = oPoint.Volume;
                            bAddNewObject = true;
                        }
						
                        // Each finished object goes into the segment's coordinate list and the
                        // result array, and the pointer moves to the next free slot.
                        this.m_listPointCoordinates[iListIndex].Add(*pPointsCurrent);

                        pPointsPrev = pPointsCurrent;
                        this.m_lastPointCoordinates = *pPointsCurrent;
                        iObjectPointCount++;
                        pPointsCurrent = &aPointsPtr[iObjectPointCount];
                        // The open, close and open-Y kept here are what the next record's merge
                        // uses as the group's start values.
                        dPointValue_OpenYPrev = oPoint.Open;
                        dPointValue_CloseYPrev = oPoint.Close;
                        fYValuePrev = fPointCoordinateY_p1;
                    }

                    // When the loop stops early, the record at i was not drawn, so i-1 is the last
                    // rendered one. For example, stopping at index 50 records 49.
                    if (iScrollIndex == 0)
                    {
                        this.m_iLastRenderedIndex = i - 1;
                    }
                    else
                    {
                        this.m_iLastRenderedIndexScroll = i - 1;
                    }
                }

                // If the loop ran to the end, this pass is complete up to the last record's X.
                if (this.m_iPointCount > 0 && !bBoundsChanged)
                {
                    if (iScrollIndex == 0)
                    {
                        this.m_dLastRenderedX = dLastXValue;
                    }
                    else
                    {
                        this.m_dLastRenderedXScroll = dLastXValue;
                    }
                }

                this.m_stat.VisibleYMax = dVisibleMaxY;
                this.m_stat.VisibleYMin = dVisibleMinY;
                this.m_stat.VisiblePointCount = iRenderedPointIndex;
                this.m_stat.StatDataValid = true;

                //Cut the array to display number of data points
                Array.Resize(ref aPoints, iObjectPointCount);
            }

            return aPoints;
        }

        /// <summary>
        /// Optimal time interval when time is packed between 2 X axis values.
        /// </summary>
        /// <param name="dXMin">Min X value</param>
        /// <param name="dXMax">Max X value</param>
        /// <param name="dtValue">Axis DateTime value at dXMin.</param>
        /// <returns></returns>
        private double GetOptimlaTimeInterval(double dXMin, double dXMax, out DateTime dtValue)
        {
            // Converts the pixel span of one object plus its shadow into axis units; for example,
            // item width 9 plus shadow 2 measures the value distance across 11 pixels.
            double[] aSeconds;
            this.m_axisX.CoordsToValues(new int[] { 0, m_iItemWidth + m_iStickShadowWidth }, out aSeconds, false);
            double dDistance = aSeconds[1] - aSeconds[0];
            if (dDistance < 0)
                dDistance *= -1;

            double dResultingSeconds = double.NaN;
            bool bReady = false;

            // Spans below one year go to the axis's GetTimeRangeFromDouble to get the interval.
            if (dDistance < (365.0 * 24.0 * 3600.0))
            {
                //Use precision on all levels from seconds to years
                dResultingSeconds = this.m_axisX.GetTimeRangeFromDouble(dDistance);
                bReady = true;
            }
            else
            {
                //Optimize on years only
                for (int i = 0; i < m_aTimeRangesAsSeconds.Length; i++)
                {
                    if (dDistance < m_aTimeRangesAsSeconds[i])
                    {
                        dResultingSeconds = m_aTimeRangesAsSeconds[i];
                        bReady = true;
                        break;
                    }
                }
            }

            // Aligns the date: it subtracts half an interval, then rounds down to a whole multiple
            // in ticks. With a 60 s interval, 10:00:45 becomes 10:00:15 and then 10:00:00.
            if (bReady)
            {
                dtValue = m_axisX.AxisValueToDateTime(dXMin);
                //Round to optimal top left corner.
                long lTicks = dtValue.Ticks - (long)(dResultingSeconds * TimeSpan.TicksPerSecond / 2);
                lTicks = lTicks - (lTicks % (long)(dResultingSeconds * TimeSpan.TicksPerSecond));
                dtValue = new DateTime(lTicks);
                return dResultingSeconds;
            }
            else
            {
                // A span beyond the largest table entry returns the raw distance and the unaligned
                // date.
                dtValue = m_axisX.AxisValueToDateTime(dXMin);
                return dDistance;
            }
        }

        /// <summary>
        /// Gets calculated point Y value.
        /// </summary>
        private float GetPointY(float fTop, float fHeight, double dSclY, double dMin, bool bReversedY,
            bool bLog, double dValue)
        {
            // Linear axis: a normal axis gives top+height-1-(v-min)*scale, a reversed one gives
            // top+(v-min)*scale. With top 20, height 401, min 0 and scale 4, the value 25 gives
            // 320 normally and 120 reversed; a log axis uses the axis log minimum and maximum
            // instead.
            float fResult = 0;
            if(bLog)
            {
                if(bReversedY)
                {
                    fResult = fTop + (float)(((m_axisY.LogTransform(dValue) - m_axisY.m_dLogMinimum) * (fHeight - 1.0)) / (m_axisY.m_dLogMaximum - m_axisY.m_dLogMinimum));
                }
                else
                {
                    fResult = fTop + fHeight - 1 - (float)(((m_axisY.LogTransform(dValue) - m_axisY.m_dLogMinimum) * (fHeight - 1.0)) / (m_axisY.m_dLogMaximum - m_axisY.m_dLogMinimum));
                }
            }
            else
            {
                if(bReversedY)
                {
                    fResult = fTop + (float)((dValue - dMin) * dSclY);
                }
                else
                {
                    fResult = fTop + fHeight - 1 - (float)((dValue - dMin) * dSclY);
                }
            }
            return fResult;
        }

        /// <summary>
        /// Gets coordinate solving result.
        /// </summary>
        /// <param name="fXTarget">mouse X</param>
        /// <param name="iIndex">-1(all) or Stock series index or Visible range index</param>
        /// <param name="iType">Get the stock series point for -1(all), point coordinates optimization lists 0, or point ranges for 1 </param>
        /// <returns></returns>
        internal LineSeriesCoordinateSolveResult GetStockSeriesPointFromXCoord(float fXTarget, int iIndex, int iType = -1)
        {
            // Finds the object nearest a mouse X from the coordinates of the last render pass. It
            // picks the viewport segment containing that X, then binary searches that segment's
            // list. With no points or no coordinates it reports NoPointsFound; an X outside every
            // segment returns the blank result.
            LineSeriesCoordinateSolveResult csr = new LineSeriesCoordinateSolveResult();
            csr.CoordTop = 0;
            csr.CoordBottom = 0;
            csr.NearestX = 0;
            if (this.m_iPointCount < 1)
            {
                csr.SolveStatus = LineSeriesSolveStatus.NoPointsFound;
                return csr;
            }

            lock(m_lockPointCoordinates)
            {
                if(this.m_listPointCoordinates != null && 0 < this.m_listPointCoordinates.Count)
                {
                    int iGraphSegmentInd = -1;
                    // The containment test uses each segment's own Y, so only the X position
                    // decides the segment.
                    for(int iGraphSeg = 0; iGraphSeg < m_axisX.m_viewportRuntimeOwner.m_viewportsMinMax.Count; iGraphSeg++)
                    {
                        ViewportSegment rpc = m_axisX.m_viewportRuntimeOwner.m_viewportsMinMax[iGraphSeg];
                        if(rpc.UserInteractiveRange.Contains(fXTarget, rpc.UserInteractiveRange.Y))
                        {
                            iGraphSegmentInd = iGraphSeg;
                            break;
                        }
                    }
                    if(iGraphSegmentInd < 0 || this.m_listPointCoordinates.Count <= iGraphSegmentInd)
                        return csr;

                    //Get the stock series point for a point coordinates optimization list
                    return GetSolveResultWithCoordOptim((int)fXTarget, m_listPointCoordinates[iGraphSegmentInd].ToArray());
                }
                else
                {
                    csr.SolveStatus = LineSeriesSolveStatus.NoPointsFound;
                }
            }
            return csr;
        }

        /// <summary>
        /// Gets stock series point for a point coordinates optimization list.
        /// </summary>
        /// <param name="iX">mouse X coordinate</param>
        /// <param name="aPoints">coordinate table</param>
        /// <returns></returns>
        private LineSeriesCoordinateSolveResult GetSolveResultWithCoordOptim(int iX, StockSeriesPointCoordinates[] aPoints)
        {
            // Binary search over object centre pixels, which ascend left to right (a reversed X
            // axis swaps the narrowing). The closest centre seen is kept as it narrows. With
            // centres 10, 20, 30, 40 and mouse 27, it visits 20 and then 30, ends with 30, and
            // returns that object's index and body top and bottom.
            LineSeriesCoordinateSolveResult csr = new LineSeriesCoordinateSolveResult();
            //Do fast point search with binary search algorithm.
            int iDeltaMouseX = Int32.MaxValue;
            int iLastClosestDelta = Int32.MaxValue;
            int i1 = 0;
            int i2 = aPoints.Length - 1;
            // An empty coordinate array has nothing to snap to.
            if(i2 < 0)
            {
                return new LineSeriesCoordinateSolveResult() { SolveStatus = LineSeriesSolveStatus.NoPointsFound };
            }
            bool bReversedX = m_axisX.m_bReversed;
            while(true)
            {
                int iIndex = (i1 + i2)/2;
                StockSeriesPointCoordinates oPoint = aPoints[iIndex];
                // Centre of the body rectangle, truncated to whole pixels like the mouse X.
                int iPointX = (int)(oPoint.Range.Left + oPoint.Range.Right)/2;
                // Once narrowed to two neighbours, the lower one and then the upper one replace
                // the best found only if strictly closer.
                if(iIndex == i1)
                {
                    //if difference between mouse and point coordinate is smaller, then assign those values
                    if(Math.Abs(iPointX - iX) < Math.Abs(csr.NearestX - iX))
                    {
                        //Done to support nonequidistant points
                        csr.NearestX = iPointX;
                        csr.CoordTop = oPoint.Range.Top;
                        csr.CoordBottom = oPoint.Range.Bottom;
                        csr.MinIndex = oPoint.Index;
                        csr.PointCount = 1;
                    }
                    else if(iIndex + 1 == i2) //Handle the case when the next point if farther away than the current
                    {
                        oPoint = aPoints[iIndex + 1];
                        iPointX = (int)(oPoint.Range.Left + oPoint.Range.Right)/2;
                        if(Math.Abs(iPointX - iX) < Math.Abs(csr.NearestX - iX))
                        {
                            //Done to support nonequidistant points
                            csr.NearestX = iPointX;
                            csr.CoordTop = oPoint.Range.Top;
                            csr.CoordBottom = oPoint.Range.Bottom;
                            csr.MinIndex = oPoint.Index;
                        }
                        csr.PointCount = 1;
                    }
                    csr.SolveStatus = LineSeriesSolveStatus.OK;
                    return csr;
                }
                else if(iPointX < iX)
                {
                    iDeltaMouseX = iX - iPointX;
                    if(bReversedX)
                        i2 = iIndex;
                    else
                        i1 = iIndex;
                }
                else if(iX < iPointX)
                {
                    iDeltaMouseX = iPointX - iX;
                    if(bReversedX)
                        i1 = iIndex;
                    else
                        i2 = iIndex;
                }
                else
                {
                    // An exact centre hit returns that object immediately.
                    csr.NearestX = iPointX;
                    csr.CoordTop = oPoint.Range.Top;
                    csr.CoordBottom = oPoint.Range.Bottom;
                    csr.SolveStatus = LineSeriesSolveStatus.OK;
                    csr.MinIndex = oPoint.Index;
                    return csr;
                }
                // Tracks the best centre seen during narrowing, so the final answer is not limited
                // to the last two candidates.
                if(iDeltaMouseX < iLastClosestDelta)
                {
                    iLastClosestDelta = iDeltaMouseX;
                    csr.NearestX = iPointX;
                    csr.CoordTop = oPoint.Range.Top;
                    csr.CoordBottom = oPoint.Range.Bottom;
                    csr.MinIndex = oPoint.Index;
                }
            }
        }

        /// <summary>
        /// Generate Draw data after unpacking
        /// </summary>
        /// <param name="iScrollIndex"></param>
        /// <param name="aPoints"></param>
        internal void CustomDataPointUnpack(int iScrollIndex, ref StockSeriesPointCoordinates[] aPoints)
        {
            // The custom path runs only when something is subscribed to CustomStockDataAppearance;
            // otherwise the shared default colours apply.
            if(CustomStockDataAppearance != null)
                CreateCustomDrawData(iScrollIndex, ref aPoints);
            else
                CreateDefaultDrawData(iScrollIndex, ref aPoints);
        }

        /// <summary>
        /// Create draw data with custom data point appearance(highlighting etc)
        /// </summary>
        /// <param name="iScrollIndex"></param>
        /// <param name="aPoints"></param>
        private void CreateCustomDrawData(int iScrollIndex, ref StockSeriesPointCoordinates[] aPoints)
        {
            if(m_axisX == null || m_axisY == null)
                return;
            // Marks custom appearance, so IsPositionOver uses per-object widths.
            m_bDefaultAppearance = false;
            // The handler's colours and widths are appended last to the m_ai arrays in the same
            // order as the objects, so index i is read past the older entries.
            DataPointsForCustomStockDataAppearance(ref aPoints);
            // The handler's values for this pass sit at the end of the accumulated arrays. For
            // example, 100 earlier entries plus 20 objects now gives an offset of 100.
            int iOffset = m_aiItemWidths.Length - aPoints.Length;

            List<DrawData> listDrawData = new List<DrawData>();
            int iLen = aPoints.Length;
            for (int i = 0; i < iLen; i++)
            {
                StockSeriesPointCoordinates point = aPoints[i];
                // Centre X of the body; each stick runs vertically through it from High to Low.
                float fPointX = (point.Range.Left + point.Range.Right) / 2f;
                float fHighY = point.High.Y;
                float fLowY = point.Low.Y;

                //Vertical stick from high to low
                PointFloat[] aStick = new PointFloat[2];
                aStick[0].X = fPointX;
                aStick[0].Y = fHighY;
                aStick[1].X = fPointX;
                aStick[1].Y = fLowY;

                // Direction picks the per-object up or down stick colour set by the handler.
                ColorRD color = point.CloseAboveOpen ? ColorRD.FromArgb(m_aiColorsBarUp[iOffset + i]) : ColorRD.FromArgb(m_aiColorsBarDown[iOffset + i]);

                // Highlighting blends each object's colour 50% toward the chart blink colour or
                // the default highlight colour; in blink mode the chart blink counter is raised
                // once per object.
                if (IsHighlighted())
                {
                    if (m_mouseHighlight == Highlight.Blink)
                    {
                        this.m_bHighlightActive = true;
                        m_chart.m_iBlinkCounter++;
                        color = color.CalculateGradient(m_chart.m_colorBlinkRD, 50.0);
                    }
                    else
                    {
                        this.m_bHighlightActive = true;
                        color = color.CalculateGradient(ExtensionsClass.ToColorRD(DefaultColors.Highlight), 50.0);
                    }
                }
                else
                    this.m_bHighlightActive = false;

                // Every style gets a stick drawn at the stick width; custom widths affect only the
                // Bars ticks.
                listDrawData.Add(m_chart.m_rd.MakeLineDrawData(aStick, false, m_iStickWidth, LinePattern.Solid, 1,
                    LineAntialias.None, color.ToArgb(), LineJointMitering.Automatic, true, false));

                // Bars style adds a left tick at the open and a right tick at the close, each half
                // the custom item width long.
                if (m_style == StockStyle.Bars)
                {
                    float fHalfWidth = m_aiItemWidths[iOffset + i] / 2f;
                    float fPointFromX = fPointX - fHalfWidth;
                    float fPointToX = fPointX + fHalfWidth;
                    float fPointCoordinateY_p1 = point.Range.Top;
                    float fPointCoordinateY_p2 = point.Range.Bottom;
                    // With a reversed Y axis the body top and bottom are swapped, so the ticks
                    // stay on the open and close prices.
                    if (m_axisY.m_bReversed)
                    {
                        fPointCoordinateY_p1 = point.Range.Bottom;
                        fPointCoordinateY_p2 = point.Range.Top;
                    }

                    PointFloat[] aLeftTick = new PointFloat[2];
                    PointFloat[] aRightTick = new PointFloat[2];
                    if (point.CloseAboveOpen)
                    {
                        PointFloat p1 = new PointFloat(fPointFromX, fPointCoordinateY_p2);
                        // A reversed X axis mirrors the ticks, so the open tick stays on the left
                        // of the display.
                        if (m_axisX.m_bReversed)
                            p1.X = fPointToX;
                        PointFloat p2 = new PointFloat(fPointX, fPointCoordinateY_p2);
                        PointFloat p3 = new PointFloat(fPointX, fPointCoordinateY_p1);
                        PointFloat p4 = new PointFloat(fPointToX, fPointCoordinateY_p1);
                        if (m_axisX.m_bReversed)
                            p4.X = fPointFromX;
                        aLeftTick[0] = p1;
                        aLeftTick[1] = p2;
                        aRightTick[0] = p3;
                        aRightTick[1] = p4;
                    }
                    else
                    {
                        PointFloat p1 = new PointFloat(fPointFromX, fPointCoordinateY_p1);
                        if (m_axisX.m_bReversed)
                            p1.X = fPointToX;
                        PointFloat p2 = new PointFloat(fPointX, fPointCoordinateY_p1);
                        PointFloat p3 = new PointFloat(fPointX, fPointCoordinateY_p2);
                        PointFloat p4 = new PointFloat(fPointToX, fPointCoordinateY_p2);
                        if (m_axisX.m_bReversed)
                            p4.X = fPointFromX;
                        aLeftTick[0] = p1;
                        aLeftTick[1] = p2;
                        aRightTick[0] = p3;
                        aRightTick[1] = p4;
                    }

                    listDrawData.Add(m_chart.m_rd.MakeLineDrawData(aLeftTick, false, m_iStickWidth, LinePattern.Solid, 1,
                        LineAntialias.None, color.ToArgb(), LineJointMitering.Automatic, true, false));
                    listDrawData.Add(m_chart.m_rd.MakeLineDrawData(aRightTick, false, m_iStickWidth, LinePattern.Solid, 1,
                        LineAntialias.None, color.ToArgb(), LineJointMitering.Automatic, true, false));
                }
            }

            int iListIndex = -1;
            if (iScrollIndex == 0)
            {
                iListIndex = GetStockSeriesPointCoordinatesListIndex();
                // Main-pass draw data is combined into one entry and added to this segment's up
                // list; scroll passes append the list shifted by zero.
                DrawData combined = m_chart.m_rd.CombineDrawData(listDrawData, false, true);
                m_listDrawDataUp[iListIndex].AddDrawData(combined);
            }
            else
            {
                DrawData shifted = m_chart.m_rd.ShiftDataX(listDrawData, 0f);
                m_listScrollDrawDataUp.Add(shifted);
            }

            // In candle styles the objects are also stored so the bodies can be filled from them
            // later.
            if (m_style == StockStyle.CandleStick || m_style == StockStyle.OptimizedCandleStick)
            {
                if (iScrollIndex == 0)
                {
                    m_listCandlePoints[iListIndex].Add(aPoints);
                    return;
                }
                m_listScrollCandlePoints.Add(aPoints);
            }
        }

        #region Optimization lists
        /// <summary>
        /// Gets StockSeriesPointCoordinates list index for coordinates calculated from current axis.
        /// </summary>
        /// <returns>list index</returns>
        internal int GetStockSeriesPointCoordinatesListIndex()
        {
            // With any X scroll mode there is a single segment: slot 0 is created in all five
            // parallel lists if missing and always returned.
            if (m_axisX.m_enumScrollMode != XAxisScrollMode.None)
            {
                if (m_listDrawDataDown.Count < 1)
                    m_listDrawDataDown.Add(new RectanglePointCollection(m_axisX.m_viewportSegment));
                if (m_listDrawDataUp.Count < 1)
                    m_listDrawDataUp.Add(new RectanglePointCollection(m_axisX.m_viewportSegment));
                if (m_listDrawDataFill.Count < 1)
                    m_listDrawDataFill.Add(new RectanglePointCollection(m_axisX.m_viewportSegment));
                if (m_listPointCoordinates.Count < 1)
                    m_listPointCoordinates.Add(new List<StockSeriesPointCoordinates>());
                if (m_listCandlePoints.Count < 1)
                    m_listCandlePoints.Add(new List<StockSeriesPointCoordinates[]>());
                return 0;
            }
            // Otherwise it looks for an existing slot whose interactive range equals the current
            // viewport segment, checking the down, up and fill lists in turn.
            if (0 < m_listDrawDataDown.Count)
            {
                for (int i = 0; i < m_listDrawDataDown.Count; i++)
                {
                    if (m_listDrawDataDown[i].UserInteractiveRangeIsEqual(m_axisX.m_viewportSegment))
                    {
                        return i;
                    }
                }
            }
            for (int i = 0; i < m_listDrawDataUp.Count; i++)
            {
                if (m_listDrawDataUp[i].UserInteractiveRangeIsEqual(m_axisX.m_viewportSegment))
                {
                    return i;
                }
            }
            for (int i = 0; i < m_listDrawDataFill.Count; i++)
            {
                if (m_listDrawDataFill[i].UserInteractiveRangeIsEqual(m_axisX.m_viewportSegment))
                {
                    return i;
                }
            }
            // No match adds a new slot to all five lists, so they stay index-aligned, and returns
            // the index of that slot.
            m_listDrawDataDown.Add(new RectanglePointCollection(m_axisX.m_viewportSegment));
            m_listDrawDataUp.Add(new RectanglePointCollection(m_axisX.m_viewportSegment));
            m_listDrawDataFill.Add(new RectanglePointCollection(m_axisX.m_viewportSegment));
            m_listPointCoordinates.Add(new List<StockSeriesPointCoordinates>());
            m_listCandlePoints.Add(new List<StockSeriesPointCoordinates[]>());
            return this.m_listPointCoordinates.Count - 1;
        }

        #endregion Optimization lists

        /// <summary>
        /// Create draw data with default data point appearance.
        /// </summary>
        /// <param name="iScrollIndex"></param>
        /// <param name="aPoints"></param>
        internal void CreateDefaultDrawData(int iScrollIndex, ref StockSeriesPointCoordinates[] aPoints)
        {
            // Builds draw data with the series' own colours: up and down sticks as line data, plus
            // Bars ticks or candle fills depending on the style.
            if(m_axisX == null || m_axisY == null)
                return;
            m_bDefaultAppearance = true;
            ColorRD colorRD = m_colorStickUpRD;
            ColorRD colorRD_DN_up = m_colorStickDownRD;
            ColorRD colorFillUp = m_fillUp.m_colorRD;
            ColorRD colorFillDown = m_fillDown.m_colorRD;
            ColorRD colorFillUpGrad = m_fillUp.m_colorGradientRD;
            ColorRD colorFillDownGrad = m_fillDown.m_colorGradientRD;

            // Highlighting blends all six colours 50% toward the blink or highlight colour and
            // raises the blink counter once per call.
            if(IsHighlighted())
            {
                if(m_mouseHighlight == Highlight.Blink)
                {
                    this.m_bHighlightActive = true;
                    m_chart.m_iBlinkCounter++;
                    colorRD = colorRD.CalculateGradient(m_chart.m_colorBlinkRD, 50.0);
                    colorRD_DN_up = colorRD_DN_up.CalculateGradient(m_chart.m_colorBlinkRD, 50.0);
                    colorFillUp = colorFillUp.CalculateGradient(m_chart.m_colorBlinkRD, 50.0);
                    colorFillDown = colorFillDown.CalculateGradient(m_chart.m_colorBlinkRD, 50.0);
                    colorFillUpGrad = colorFillUpGrad.CalculateGradient(m_chart.m_colorBlinkRD, 50.0);
                    colorFillDownGrad = colorFillDownGrad.CalculateGradient(m_chart.m_colorBlinkRD, 50.0);
                }
                else
                {
                    this.m_bHighlightActive = true;
                    colorRD = colorRD.CalculateGradient(ExtensionsClass.ToColorRD(DefaultColors.Highlight), 50.0);
                    colorRD_DN_up = colorRD_DN_up.CalculateGradient(ExtensionsClass.ToColorRD(DefaultColors.Highlight), 50.0);
                    colorFillUp = colorFillUp.CalculateGradient(ExtensionsClass.ToColorRD(DefaultColors.Highlight), 50.0);
                    colorFillDown = colorFillDown.CalculateGradient(ExtensionsClass.ToColorRD(DefaultColors.Highlight), 50.0);
                    colorFillUpGrad = colorFillUpGrad.CalculateGradient(ExtensionsClass.ToColorRD(DefaultColors.Highlight), 50.0);
                    colorFillDownGrad = colorFillDownGrad.CalculateGradient(ExtensionsClass.ToColorRD(DefaultColors.Highlight), 50.0);
                }
            }
            else
                this.m_bHighlightActive = false;

            // Temporary line styles supply width, pattern, antialias and joint settings for the
            // two stick colours; they are disposed at the end.
            LineStyle oLStyle = new LineStyle(null);
            LineStyle oLStyle_DN_up = new LineStyle(null);
            oLStyle.m_colorRD = colorRD;
            oLStyle.m_dWidth = m_iStickWidth;
            oLStyle_DN_up.m_colorRD = colorRD_DN_up;
            oLStyle_DN_up.m_dWidth = m_iStickWidth;
            //Convert points to polyline
            PointFloat[] aTempPointsUp = new PointFloat[aPoints.Length * 2];
            PointFloat[] aTempPointsDown = new PointFloat[aPoints.Length * 2];
            PointFloat[] aTempPointsBar = null, aTempPointsBarDown = null;

            int iLen = aPoints.Length;
            int iPointsUpCounter = 0, iPointsDownCounter = 0;
            if (m_style == StockStyle.Bars)
            {
                // Four points per object for Bars: two for the open tick and two for the close
                // tick.
                aTempPointsBar = new PointFloat[aPoints.Length * 4];
                aTempPointsBarDown = new PointFloat[aPoints.Length * 4];
            }

            bool bReversedX = m_axisX.m_bReversed;

            for (int i = 0; i < iLen; i++)
            {
                StockSeriesPointCoordinates point = aPoints[i];
                float fPointX = (point.Range.Left + point.Range.Right) / 2;
                // The left tick end is rounded to a whole pixel.
                float fPointFromX = MathRoutines.RoundToInt(point.Range.Left);
                float fPointToX = point.Range.Right;

                float fPointCoordinateY_p1 = point.Range.Top;
                float fPointCoordinateY_p2 = point.Range.Bottom;

                // Swapping on a reversed Y axis keeps the first Y on the open side for up objects.
                if (m_axisY.m_bReversed)
                {
                    fPointCoordinateY_p1 = point.Range.Bottom;
                    fPointCoordinateY_p2 = point.Range.Top;
                }

                if(point.CloseAboveOpen) //if close>open
                {
                    aTempPointsUp[iPointsUpCounter * 2] = point.High;
                    aTempPointsUp[iPointsUpCounter * 2 + 1] = point.Low;

                    if (m_style == StockStyle.Bars)
                    {
                        // For an up object, p1 to p2 is the open tick on the left and p3 to p4 the
                        // close tick on the right; a reversed X axis swaps the outer ends.
                        PointFloat p1 = new PointFloat(fPointFromX, fPointCoordinateY_p2);
                        if(bReversedX)
                            p1.X = fPointToX;
                        PointFloat p2 = new PointFloat(fPointX, fPointCoordinateY_p2);
                        PointFloat p3 = new PointFloat(fPointX, fPointCoordinateY_p1);
                        PointFloat p4 = new PointFloat(fPointToX, fPointCoordinateY_p1);
                        if (bReversedX)
                            p4.X = fPointFromX;
                        aTempPointsBar[iPointsUpCounter * 4] = p1;
                        aTempPointsBar[iPointsUpCounter * 4 + 1] = p2;
                        aTempPointsBar[iPointsUpCounter * 4 + 2] = p3;
                        aTempPointsBar[iPointsUpCounter * 4 + 3] = p4;
                    }

                    iPointsUpCounter++;
                }
                else
                {
                    aTempPointsDown[iPointsDownCounter * 2] = point.High;
                    aTempPointsDown[iPointsDownCounter * 2 + 1] = point.Low;

                    if (m_style == StockStyle.Bars)
                    {
                        // For a down object the open sits at the body top, so the tick order uses
                        // the top first; a reversed X axis again swaps the outer ends.
                        PointFloat p1 = new PointFloat(fPointFromX, fPointCoordinateY_p1);
                        if (bReversedX)
                            p1.X = fPointToX;
                        PointFloat p2 = new PointFloat(fPointX, fPointCoordinateY_p1);
                        PointFloat p3 = new PointFloat(fPointX, fPointCoordinateY_p2);
                        PointFloat p4 = new PointFloat(fPointToX, fPointCoordinateY_p2);
                        if (bReversedX)
                            p4.X = fPointFromX;
                        aTempPointsBarDown[iPointsDownCounter * 4] = p1;
                        aTempPointsBarDown[iPointsDownCounter * 4 + 1] = p2;
                        aTempPointsBarDown[iPointsDownCounter * 4 + 2] = p3;
                        aTempPointsBarDown[iPointsDownCounter * 4 + 3] = p4;
                    }

                    iPointsDownCounter++;
                }
            }

            int iListIndex = GetStockSeriesPointCoordinatesListIndex();

            switch (this.m_style)
            {
                case StockStyle.Bars:
                    // Bars vertices are all stick pairs first and then all tick pairs, 6 points
                    // per object; for example 3 up objects give 6 stick points plus 12 tick
                    // points.
                    PointFloat[] barVertices = new PointFloat[iPointsUpCounter * 6];
                    Array.Copy(aTempPointsUp, barVertices, iPointsUpCounter*2);
                    Array.Copy(aTempPointsBar, 0, barVertices, iPointsUpCounter * 2, iPointsUpCounter * 4);

                    PointFloat[] barDownVertices = new PointFloat[iPointsDownCounter * 6];
                    Array.Copy(aTempPointsDown, barDownVertices, iPointsDownCounter * 2);
                    Array.Copy(aTempPointsBarDown, 0, barDownVertices, iPointsDownCounter * 2, iPointsDownCounter * 4);

                    if (iScrollIndex == 0)
                    {
                        m_listDrawDataUp[iListIndex].AddDrawData(this.m_chart.m_rd.MakeLineDrawData(barVertices, true,
                            (float)oLStyle.m_dWidth, oLStyle.m_enumPattern, oLStyle.m_iPatternScale,
                            oLStyle.m_enumAntiAliasing, oLStyle.m_colorRD.ToArgb(),
                            oLStyle.m_enumLineJoint,
                            true, false));
                        m_listDrawDataDown[iListIndex].AddDrawData(this.m_chart.m_rd.MakeLineDrawData(barDownVertices, true,
                            (float)oLStyle_DN_up.m_dWidth, oLStyle_DN_up.m_enumPattern, oLStyle_DN_up.m_iPatternScale,
                            oLStyle_DN_up.m_enumAntiAliasing, oLStyle_DN_up.m_colorRD.ToArgb(),
                            oLStyle_DN_up.m_enumLineJoint,
                            true, false));
                    }
                    else
                    {
                        m_listScrollDrawDataUp.Add(this.m_chart.m_rd.MakeLineDrawData(barVertices, true,
                            (float)oLStyle.m_dWidth, oLStyle.m_enumPattern, oLStyle.m_iPatternScale,
                            oLStyle.m_enumAntiAliasing, oLStyle.m_colorRD.ToArgb(),
                            oLStyle.m_enumLineJoint,
                            true, false));
                        m_listScrollDrawDataDown.Add(this.m_chart.m_rd.MakeLineDrawData(barDownVertices, true,
                            (float)oLStyle_DN_up.m_dWidth, oLStyle_DN_up.m_enumPattern, oLStyle_DN_up.m_iPatternScale,
                            oLStyle_DN_up.m_enumAntiAliasing, oLStyle_DN_up.m_colorRD.ToArgb(),
                            oLStyle_DN_up.m_enumLineJoint,
                            true, false));
                    }
                    break;

                // The optimized style trims the stick arrays and builds the body rectangles right
                // away with MakeRectangleDrawData, using the up and down fill colours.
                case StockStyle.OptimizedCandleStick:
                    //Resize the up and down arrays.
                    Array.Resize(ref aTempPointsUp, iPointsUpCounter * 2);
                    Array.Resize(ref aTempPointsDown, iPointsDownCounter * 2);
                    if (iScrollIndex == 0)
                    {
                        m_listDrawDataUp[iListIndex].AddDrawData(this.m_chart.m_rd.MakeLineDrawData(aTempPointsUp, true,
                            (float)oLStyle.m_dWidth, oLStyle.m_enumPattern, oLStyle.m_iPatternScale,
                            oLStyle.m_enumAntiAliasing, oLStyle.m_colorRD.ToArgb(),
                            oLStyle.m_enumLineJoint,
                            true, false));
                        m_listDrawDataDown[iListIndex].AddDrawData(this.m_chart.m_rd.MakeLineDrawData(aTempPointsDown, true,
                            (float)oLStyle_DN_up.m_dWidth, oLStyle_DN_up.m_enumPattern, oLStyle_DN_up.m_iPatternScale,
                            oLStyle_DN_up.m_enumAntiAliasing, oLStyle_DN_up.m_colorRD.ToArgb(),
                            oLStyle_DN_up.m_enumLineJoint,
                            true, false));

                        m_listDrawDataFill[iListIndex].AddDrawData(this.m_chart.m_rd.MakeRectangleDrawData(aPoints, colorFillUp,
                            colorFillUpGrad, colorFillDown, colorFillDownGrad, m_fillUp.m_enumGradientFillType,
                            m_fillDown.m_enumGradientFillType));
                    }
                    else
                    {
                        m_listScrollDrawDataUp.Add(this.m_chart.m_rd.MakeLineDrawData(aTempPointsUp, true,
                            (float)oLStyle.m_dWidth, oLStyle.m_enumPattern, oLStyle.m_iPatternScale,
                            oLStyle.m_enumAntiAliasing, oLStyle.m_colorRD.ToArgb(),
                            oLStyle.m_enumLineJoint,
                            true, false));
                        m_listScrollDrawDataDown.Add(this.m_chart.m_rd.MakeLineDrawData(aTempPointsDown, true,
                            (float)oLStyle_DN_up.m_dWidth, oLStyle_DN_up.m_enumPattern, oLStyle_DN_up.m_iPatternScale,
                            oLStyle_DN_up.m_enumAntiAliasing, oLStyle_DN_up.m_colorRD.ToArgb(),
                            oLStyle_DN_up.m_enumLineJoint,
                            true, false));
                        m_listScrollDrawDataFill.Add(this.m_chart.m_rd.MakeRectangleDrawData(aPoints, colorFillUp,
                            colorFillUpGrad, colorFillDown, colorFillDownGrad, m_fillUp.m_enumGradientFillType,
                            m_fillDown.m_enumGradientFillType));
                    }
                    break;

                // The plain CandleStick style draws sticks now and stores the objects and blended
                // fill colours, so bodies are produced later from m_listCandlePoints.
                case StockStyle.CandleStick:
                    //Resize the up and down arrays.
                    Array.Resize(ref aTempPointsUp, iPointsUpCounter * 2);
                    Array.Resize(ref aTempPointsDown, iPointsDownCounter * 2);
                    if (iScrollIndex == 0)
                    {
                        m_listDrawDataUp[iListIndex].AddDrawData(this.m_chart.m_rd.MakeLineDrawData(aTempPointsUp, true,
                            (float)oLStyle.m_dWidth, oLStyle.m_enumPattern, oLStyle.m_iPatternScale,
                            oLStyle.m_enumAntiAliasing, oLStyle.m_colorRD.ToArgb(),
                            oLStyle.m_enumLineJoint,
                            true, false));
                        m_listDrawDataDown[iListIndex].AddDrawData(this.m_chart.m_rd.MakeLineDrawData(aTempPointsDown, true,
                            (float)oLStyle_DN_up.m_dWidth, oLStyle_DN_up.m_enumPattern, oLStyle_DN_up.m_iPatternScale,
                            oLStyle_DN_up.m_enumAntiAliasing, oLStyle_DN_up.m_colorRD.ToArgb(),
                            oLStyle_DN_up.m_enumLineJoint,
                            true, false));
                        m_listCandlePoints[iListIndex].Add(aPoints);
                    }
                    else
                    {
                        m_listScrollDrawDataUp.Add(this.m_chart.m_rd.MakeLineDrawData(aTempPointsUp, true,
                            (float)oLStyle.m_dWidth, oLStyle.m_enumPattern, oLStyle.m_iPatternScale,
                            oLStyle.m_enumAntiAliasing, oLStyle.m_colorRD.ToArgb(),
                            oLStyle.m_enumLineJoint,
                            true, false));
                        m_listScrollDrawDataDown.Add(this.m_chart.m_rd.MakeLineDrawData(aTempPointsDown, true,
                            (float)oLStyle_DN_up.m_dWidth, oLStyle_DN_up.m_enumPattern, oLStyle_DN_up.m_iPatternScale,
                            oLStyle_DN_up.m_enumAntiAliasing, oLStyle_DN_up.m_colorRD.ToArgb(),
                            oLStyle_DN_up.m_enumLineJoint,
                            true, false));
                        m_listScrollCandlePoints.Add(aPoints);
                    }
                    m_colorFillUpRD = colorFillUp;
                    m_colorFillUpGradientRD = colorFillUpGrad;
                    m_colorFillDownRD = colorFillDown;
                    m_colorFillDownGradientRD = colorFillDownGrad;
                    break;
            }

            oLStyle.Dispose();
            oLStyle_DN_up.Dispose();

        }

        /// <summary>
        /// Collects the data points and default appearance values, lets the user customize them
        /// and stores the result for rendering.
        /// </summary>
        private void DataPointsForCustomStockDataAppearance(ref StockSeriesPointCoordinates[] aPoints)
        {
            // Prepares one entry per object: the record at the object's first index, the current
            // item width and the current colours as ARGB. These arrays are handed to the handler
            // to change.
            int iCount = aPoints.Length;
            StockSeriesData[] data = new StockSeriesData[iCount];
            int[] aiWidths = new int[iCount];
            int[] aiColorsBarUp = new int[iCount];
            int[] aiColorsBarDown = new int[iCount];
            int[] aiColorsCandleFillUp = new int[iCount];
            int[] aiColorsCandleFillUpGrad = new int[iCount];
            int[] aiColorsCandleFillDown = new int[iCount];
            int[] aiColorsCandleFillDownGrad = new int[iCount];
            int iColorBarUp = m_colorStickUpRD.ToArgb();
            int iColorBarDown = m_colorStickDownRD.ToArgb();
            int iColorFillUp = m_fillUp.m_colorRD.ToArgb();
            int iColorFillUpGrad = m_fillUp.m_colorGradientRD.ToArgb();
            int iColorFillDown = m_fillDown.m_colorRD.ToArgb();
            int iColorFillDownGrad = m_fillDown.m_colorGradientRD.ToArgb();

            for (int i = 0; i < iCount; i++)
            {
                // A packed object is represented by the record at its first index.
                data[i] = m_aDataPoints[aPoints[i].Index];
                aiWidths[i] = m_iItemWidth;
                aiColorsBarUp[i] = iColorBarUp;
                aiColorsBarDown[i] = iColorBarDown;
                aiColorsCandleFillUp[i] = iColorFillUp;
                aiColorsCandleFillUpGrad[i] = iColorFillUpGrad;
                aiColorsCandleFillDown[i] = iColorFillDown;
                aiColorsCandleFillDownGrad[i] = iColorFillDownGrad;
            }

            CustomStockDataAppearanceEventArgs e = new CustomStockDataAppearanceEventArgs();
            e.BarDownColors = aiColorsBarDown;
            e.BarUpColors = aiColorsBarUp;
            e.CandleFillDownColors = aiColorsCandleFillDown;
            e.CandleFillDownGradientColors = aiColorsCandleFillDownGrad;
            e.CandleFillUpColors = aiColorsCandleFillUp;
            e.CandleFillUpGradientColors = aiColorsCandleFillUpGrad;
            e.Data = data;
            e.ItemWidths = aiWidths;

            // The handler may edit the arrays in place or replace them on the event arguments; the
            // arrays are read back afterwards.
            CustomStockDataAppearance(this, e);

            aiColorsBarDown = e.BarDownColors;
            aiColorsBarUp = e.BarUpColors;
            aiColorsCandleFillDown = e.CandleFillDownColors;
            aiColorsCandleFillDownGrad = e.CandleFillDownGradientColors;
            aiColorsCandleFillUp = e.CandleFillUpColors;
            aiColorsCandleFillUpGrad = e.CandleFillUpGradientColors;
            aiWidths = e.ItemWidths;

            // The first custom pass after FreeDrawData stores the arrays as they are.
            if(this.m_aiItemWidths == null)
            {
                m_aiItemWidths = aiWidths;
                m_aiColorsBarUp = aiColorsBarUp;
                m_aiColorsBarDown = aiColorsBarDown;
                m_aiColorsCandleFillUp = aiColorsCandleFillUp;
                m_aiColorsCandleFillUpGradient = aiColorsCandleFillUpGrad;
                m_aiColorsCandleFillDown = aiColorsCandleFillDown;
                m_aiColorsCandleFillDownGradient = aiColorsCandleFillDownGrad;
                return;
            }

            // Later passes append. For example, 100 stored plus 20 new gives 120 entries, and
            // CreateCustomDrawData reads the last 20.
            int iOldSize = m_aiItemWidths.Length;
            int iNewSize = iCount + iOldSize;
            int[] aiWidthsNew = new int[iNewSize];
            Array.Copy(m_aiItemWidths, 0, aiWidthsNew, 0, iOldSize);
            Array.Copy(aiWidths, 0, aiWidthsNew, iOldSize, iCount);
            m_aiItemWidths = aiWidthsNew;

            int[] aiBarsUpNew = new int[iNewSize];
            Array.Copy(m_aiColorsBarUp, 0, aiBarsUpNew, 0, iOldSize);
            Array.Copy(aiColorsBarUp, 0, aiBarsUpNew, iOldSize, iCount);
            m_aiColorsBarUp = aiBarsUpNew;

            int[] aiBarsDownNew = new int[iNewSize];
            Array.Copy(m_aiColorsBarDown, 0, aiBarsDownNew, 0, iOldSize);
            Array.Copy(aiColorsBarDown, 0, aiBarsDownNew, iOldSize, iCount);
            m_aiColorsBarDown = aiBarsDownNew;

            int[] aiBarFillUpNew = new int[iNewSize];
            Array.Copy(m_aiColorsCandleFillUp, 0, aiBarFillUpNew, 0, iOldSize);
            Array.Copy(aiColorsCandleFillUp, 0, aiBarFillUpNew, iOldSize, iCount);
            m_aiColorsCandleFillUp = aiBarFillUpNew;

            int[] aiBarFillUpGradNew = new int[iNewSize];
            Array.Copy(m_aiColorsCandleFillUpGradient, 0, aiBarFillUpGradNew, 0, iOldSize);
            Array.Copy(aiColorsCandleFillUpGrad, 0, aiBarFillUpGradNew, iOldSize, iCount);
            m_aiColorsCandleFillUpGradient = aiBarFillUpGradNew;

            int[] aiBarFillDownNew = new int[iNewSize];
            Array.Copy(m_aiColorsCandleFillDown, 0, aiBarFillDownNew, 0, iOldSize);
            Array.Copy(aiColorsCandleFillDown, 0, aiBarFillDownNew, iOldSize, iCount);
            m_aiColorsCandleFillDown = aiBarFillDownNew;

            int[] aiBarFillDownGradNew = new int[iNewSize];
            Array.Copy(m_aiColorsCandleFillDownGradient, 0, aiBarFillDownGradNew, 0, iOldSize);
            Array.Copy(aiColorsCandleFillDownGrad, 0, aiBarFillDownGradNew, iOldSize, iCount);
            m_aiColorsCandleFillDownGradient = aiBarFillDownGradNew;
        }

        /// <summary>
        /// Tests if specified position is over the stock series.
        /// </summary>
        /// <param name="x">The X value of the position to test.</param>
        /// <param name="y">The Y value of the position to test.</param>
        /// <returns>true if over the object, false if not</returns>
        public override bool IsPositionOver(int x, int y, bool useDIP = false)
        {
            // Tests whether a pixel hits a drawn object using the coordinates from the last pass.
            // It resets the hovered index first, then checks the body rectangle (candle styles), a
            // stick-wide band around the High–Low line, and for Bars the open and close tick
            // bands. On a hit it stores the object's first and last record index for
            // GetItemOnUserInteractiveDeviceLocation.
            m_iMouseOverIndex = -1;

            //Return if mouse location is not over series marker.
            if(!base.IsPositionOver(x, y, useDIP)) 
                return false;

            // DIP input is converted to pixels, because the stored coordinates are in pixels.
            if (useDIP)
                UserInteractiveObject.ConvertDIPToPixels(ref x, ref y);

            if(this.m_listPointCoordinates == null)
                return false;

            float fX = (float)x;
            float fY = (float)y;

            PointFloat pt = new PointFloat(x, y);

            // Finds the viewport segment containing the point; only that segment's objects are
            // tested.
            int iGraphSegmentInd = -1;
            for(int iGraphSeg = 0; iGraphSeg < m_axisX.m_viewportRuntimeOwner.m_viewportsMinMax.Count; iGraphSeg++)
            {
                ViewportSegment rpc = m_axisX.m_viewportRuntimeOwner.m_viewportsMinMax[iGraphSeg];
                if(rpc.UserInteractiveRange.Contains(x, y))
                {
                    iGraphSegmentInd = iGraphSeg;
                    break;
                }
            }
            if(iGraphSegmentInd < 0 || this.m_listPointCoordinates.Count <= iGraphSegmentInd)
                return false;

            List<StockSeriesPointCoordinates> listPoints = m_listPointCoordinates[iGraphSegmentInd];
            int iPointCount = listPoints.Count;
            for(int i = 0; i < iPointCount; i++)
            {
                StockSeriesPointCoordinates oPoint = listPoints[i];
                // With custom appearance, the body is re-centred with the handler's width for the
                // entry at the same position in m_aiItemWidths.
                if(!m_bDefaultAppearance)
                {
                    float fXDynamic = oPoint.Range.Left + oPoint.Range.Width/2;
                    if(m_aiItemWidths == null)
                        return false;
                    oPoint.Range.X = fXDynamic - m_aiItemWidths[i]/2f;
                    oPoint.Range.Width = m_aiItemWidths[i];
                }
                if(m_style == StockStyle.OptimizedCandleStick || m_style == StockStyle.CandleStick)
                {
                    if(oPoint.Range.Contains(pt.X, pt.Y))
                    {
                        m_iMouseOverIndex = oPoint.Index;
                        m_iMouseOverLastIndex = oPoint.LastIndex;
                        return true;
                    }
                }

                //Special case
                //Vertical line top and low.
                //Total line between points top and low.
                float fTempX = oPoint.High.X - m_iStickWidth/2;
                float fTempX2 = fTempX + m_iStickWidth;
                float fTempY = Math.Min(oPoint.High.Y, oPoint.Low.Y);
                float fTempY2 = fTempY + Math.Abs(oPoint.High.Y - oPoint.Low.Y);
                if (fTempX <= fX && fX <= fTempX2 && fTempY <= fY && fY <= fTempY2)
                {
                    m_iMouseOverIndex = oPoint.Index;
                    m_iMouseOverLastIndex = oPoint.LastIndex;
                    return true;
                }

                // Bars ticks are tested as bands one stick width tall around the open and close Y,
                // extended horizontally on each tick's side of the stick.
                if (m_style == StockStyle.Bars)
                {
                    if(oPoint.CloseAboveOpen)
                    {
                        //Horizontal close line 1 - left.
                        //Render line to Low point.
                        fTempY = oPoint.Range.Bottom - m_iStickWidth/2;
                        if(m_axisY.m_bReversed)
                            fTempY = oPoint.Range.Top - m_iStickWidth/2;
                        fTempY2 = fTempY + m_iStickWidth;
                        if(m_axisX.m_bReversed)
                        {
                            fTempX2 = Math.Max(oPoint.Range.Left, oPoint.Low.X);
                            fTempX2 = Math.Max(fTempX, oPoint.Range.Right);
                            fTempX = fTempX2 - Math.Abs(oPoint.Range.Left - oPoint.Low.X);
                        }
                        else
                        {
                            fTempX = Math.Min(oPoint.Range.Left, oPoint.Low.X);
                            fTempX = Math.Min(fTempX, oPoint.Range.Right);
                            fTempX2 = fTempX + Math.Abs(oPoint.Range.Left - oPoint.Low.X);
                        }
                        if (fTempX <= fX && fX <= fTempX2 && fTempY <= fY && fY <= fTempY2)
                        {
                            m_iMouseOverIndex = oPoint.Index;
                            m_iMouseOverLastIndex = oPoint.LastIndex;
                            return true;
                        }
                        //Horizontal close line 2 - right.
                        //Render Open line to High point.
                        fTempY = oPoint.Range.Top - m_iStickWidth/2;
                        if(m_axisY.m_bReversed)
                            fTempY = oPoint.Range.Bottom - m_iStickWidth/2;
                        fTempY2 = fTempY + m_iStickWidth;
                        if(m_axisX.m_bReversed)
                        {
                            fTempX = Math.Min(oPoint.Range.Left, oPoint.Low.X);
                            fTempX = Math.Min(fTempX, oPoint.Range.Right);
                            fTempX2 = fTempX + Math.Abs(oPoint.Range.Left - oPoint.Low.X);
                        }
                        else
                        {
                            fTempX2 = Math.Max(oPoint.Range.Left, oPoint.Low.X);
                            fTempX2 = Math.Max(fTempX, oPoint.Range.Right);
                            fTempX = fTempX2 - Math.Abs(oPoint.Range.Left - oPoint.Low.X);
                        }
                        if (fTempX <= fX && fX <= fTempX2 && fTempY <= fY && fY <= fTempY2)
                        {
                            m_iMouseOverIndex = oPoint.Index;
                            m_iMouseOverLastIndex = oPoint.LastIndex;
                            return true;
                        }
                    }
                    else
                    {
                        //Horizontal open line 1 - left.
                        //Render line to High point.
                        fTempY = oPoint.Range.Top - m_iStickWidth/2;
                        if(m_axisY.m_bReversed)
                            fTempY = oPoint.Range.Bottom - m_iStickWidth/2;
                        fTempY2 = fTempY + m_iStickWidth;
                        if(m_axisX.m_bReversed)
                        {
                            fTempX2 = Math.Max(oPoint.Range.Left, oPoint.Low.X);
                            fTempX2 = Math.Max(fTempX, oPoint.Range.Right);
                            fTempX = fTempX2 - Math.Abs(oPoint.Range.Left - oPoint.Low.X);
                        }
                        else
                        {
                            fTempX = Math.Min(oPoint.Range.Left, oPoint.Low.X);
                            fTempX = Math.Min(fTempX, oPoint.Range.Right);
                            fTempX2 = fTempX + Math.Abs(oPoint.Range.Left - oPoint.Low.X);
                        }
                        if (fTempX <= fX && fX <= fTempX2 && fTempY <= fY && fY <= fTempY2)
                        {
                            m_iMouseOverIndex = oPoint.Index;
                            m_iMouseOverLastIndex = oPoint.LastIndex;
                            return true;
                        }
                        //Horizontal close line 2 - right.
                        //Render Close line to Low point.
                        fTempY = oPoint.Range.Bottom - m_iStickWidth/2;
                        if(m_axisY.m_bReversed)
                            fTempY = oPoint.Range.Top - m_iStickWidth/2;
                        fTempY2 = fTempY + m_iStickWidth;
                        if(m_axisX.m_bReversed)
                        {
                            fTempX = Math.Min(oPoint.Range.Left, oPoint.Low.X);
                            fTempX = Math.Min(fTempX, oPoint.Range.Right);
                            fTempX2 = fTempX + Math.Abs(oPoint.Range.Left - oPoint.Low.X);
                        }
                        else
                        {
                            fTempX2 = Math.Max(oPoint.Range.Left, oPoint.Low.X);
                            fTempX2 = Math.Max(fTempX, oPoint.Range.Right);
                            fTempX = fTempX2 - Math.Abs(oPoint.Range.Left - oPoint.Low.X);
                        }
                        if (fTempX <= fX && fX <= fTempX2 && fTempY <= fY && fY <= fTempY2)
                        {
                            m_iMouseOverIndex = oPoint.Index;
                            m_iMouseOverLastIndex = oPoint.LastIndex;
                            return true;
                        }
                    }
                }
            }
            return false;
        }

        internal override bool OnUserInteractiveDeviceEvent(UserInteractiveDeviceEventArgs evt,
            UserInteractiveDeviceEventType eventType,
            ViewPortRuntime oCoordsys, bool bTestOnly,
            bool bDontTest, bool bDontCapture)
        {
 	        // No stock-specific handling; the event goes straight to the base class.
 	        return base.OnUserInteractiveDeviceEvent (evt, eventType,
                oCoordsys, bTestOnly, bDontTest, bDontCapture);
        }

        /// <summary>
        /// Gets series data item when Axes and series has been connected.	
        /// </summary>
        /// <param name="item">item value</param>
        /// <returns></returns>
        public bool GetItemOnUserInteractiveDeviceLocation(out StockSeriesData item)
        {
            // Returns the record under the mouse from the last IsPositionOver hit, or false with
            // an empty record when there is no valid hit.
            if(m_iMouseOverIndex < 0 || this.m_iPointCount -1 < this.m_iMouseOverIndex)
            {
                item = new StockSeriesData();
                return false;
            }

            // For a packed object the records are combined: open and date come from the first
            // record, close and tag from the last, High is the maximum, Low the minimum, and
            // volume and transaction are summed. For example, (O10 C12 H13 L9 V100) and (O12 C11
            // H15 L10 V50) give O10 C11 H15 L9 V150.
            if(m_iMouseOverIndex < this.m_iMouseOverLastIndex) //Has some combined items?
            {
                item = new StockSeriesData();
                item.Date = m_aDataPoints[this.m_iMouseOverIndex].Date;
                item.Open = m_aDataPoints[this.m_iMouseOverIndex].Open;
                item.Close = m_aDataPoints[this.m_iMouseOverIndex].Close;
                item.Low = m_aDataPoints[this.m_iMouseOverIndex].Low;
                item.High = m_aDataPoints[this.m_iMouseOverIndex].High;
                item.Transaction = m_aDataPoints[this.m_iMouseOverIndex].Transaction;
                item.Volume = m_aDataPoints[this.m_iMouseOverIndex].Volume;
                item.Tag = m_aDataPoints[this.m_iMouseOverIndex].Tag;

                for(int i = this.m_iMouseOverIndex + 1; i <= this.m_iMouseOverLastIndex; i++)
                {
                    item.Transaction += m_aDataPoints[i].Transaction;
                    item.Volume += m_aDataPoints[i].Volume;
                    if(item.High < m_aDataPoints[i].High)
                        item.High = m_aDataPoints[i].High;
                    if(m_aDataPoints[i].Low < item.Low)
                        item.Low = m_aDataPoints[i].Low;
                }
                item.Close = m_aDataPoints[this.m_iMouseOverLastIndex].Close;
                item.Tag = m_aDataPoints[this.m_iMouseOverLastIndex].Tag;
            }
            else
                item = m_aDataPoints[this.m_iMouseOverIndex];
            return true;
        }

        /// <summary>
        /// Gets X Axis min and max values and return series visibility state.
        /// </summary>
        public bool GetXMinMax(out double dXMin, out double dXMax)
        {
            // Reports the first and last axis values; it returns false with zeros when there are
            // no points or no usable chart and X axis.
            dXMin = 0;
            dXMax = 0;
            if (this.m_iPointCount <= 0)
                return false;

            if (ExtensionsClass.IsUsable(this.m_chart, false) && this.m_axisX != null)
            {
                dXMin = this.m_aXValues[0];
                dXMax = this.m_aXValues[this.m_iPointCount - 1];
                return true;
            }
            return false;
        }

        /// <summary>
        /// Gets series minimum and maximum values in the specified X-axis values range. ignoreZeros = true -> Zero Y values are ignored.
        /// </summary>
        /// <param name="yMin">Minimum</param>
        /// <param name="yMax">Maximum</param>
        /// <param name="xRangeMin">X minimum to search from</param>
        /// <param name="xRangeMax">X maximum to search by</param>
        /// <param name="ignoreZeros">True -> Zero Y values are ignored.</param>
        /// <returns></returns>
        public bool GetMinMaxFromXRange(out double yMin, out double yMax, double xRangeMin, double xRangeMax, bool ignoreZeros)
        {
            if (this.m_chart == null || this.m_axisX == null)
            {
                yMin = 0;
                yMax = 0;
                return false;
            }

            // The search returns the record just before the range start; if every record lies
            // before the range, the start is set to the count so the loop does nothing.
            int startPointDraw = FindXRangeMinIndex(xRangeMin, 0);
            if (startPointDraw < 0)
                startPointDraw = (this.m_iPointCount > 0 && this.m_aXValues[this.m_iPointCount - 1] < xRangeMin) ? this.m_iPointCount : 0;

            double dMinY = double.MaxValue;
            double dMaxY = double.MinValue;
            double dPointValue;
            bool bWorked = false;
            // Only High and Low feed the result, since they bound open and close. The function
            // returns false when no record lies in range, leaving MaxValue and MinValue.
            for (int i = startPointDraw; i < this.m_iPointCount; i++)
            {
                if (this.m_aXValues[i] > xRangeMax)
                    break;

                dPointValue = this.m_aDataPoints[i].High;
                if (!ignoreZeros || dPointValue != 0)
                {
                    if (dPointValue > dMaxY)
                        dMaxY = dPointValue;
                    if (dPointValue < dMinY)
                        dMinY = dPointValue;
                }

                dPointValue = this.m_aDataPoints[i].Low;
                if (!ignoreZeros || dPointValue != 0)
                {
                    if (dPointValue > dMaxY)
                        dMaxY = dPointValue;
                    if (dPointValue < dMinY)
                        dMinY = dPointValue;
                }

                bWorked = true;
            }

            yMin = dMinY;
            yMax = dMaxY;
            return bWorked;
        }

        /// <summary>
        /// Find data point array start Index when rendering from xMin.
        /// </summary>
        /// <param name="minX">Axis Value X min</param>
        /// <param name="lastRenderedIndex">Last rendered index to be used as starting point.</param>
        /// <returns></returns>
        private int FindXRangeMinIndex(double minX, int lastRenderedIndex)
        {
            // Returns the last index whose X is below minX, or 0 when none is. It returns -1 when
            // there are no points, a missing axis or chart, or when every point lies before minX.
            if (m_iPointCount == 0)
                return -1;
            if (m_chart == null || m_axisY == null || m_axisX == null)
                return -1;

            if (m_aXValues[this.m_iPointCount - 1] < minX)
                return -1;
            // The hint is used as the search start only while it is inside the data; otherwise the
            // search starts at 0.
            int start = 0;
            if (lastRenderedIndex < this.m_iPointCount)
                start = lastRenderedIndex;

            int i1 = start, i2 = this.m_iPointCount - 1;
            //First check if targetPointer is lower, than current searching ranges
            if (m_aXValues[start] > minX)
            {
                i1 = 0;
                i2 = start;
            }

            // Ceiling midpoint with "minX <= x" narrowing down. For X values 10, 20, 30, 40 and
            // minX 25, the range goes 0..3, then 0..1, then 1..1, returning index 1 (X 20).
            while (i1 != i2)
            {
                //Get new medium point
                int iMedium = (int)Math.Ceiling(((double)i1 + (double)i2) / 2);

                if (minX <= this.m_aXValues[iMedium])
                {
                    i2 = iMedium - 1;
                }
                else
                {
                    i1 = iMedium;
                }
            }

            return i1;
        }
        #endregion
        #region Data loading/saving

        /// <summary>
        /// Clears all the series data and empties the series completely.
        /// </summary>
        public override void Clear()
        {
            //Important to lock while changing point data (because
            //clear is done by assigning new empty array to the data):
            lock(m_lockData)
            {
                // Replaces the data with an empty array under the lock, so a render pass never
                // sees a half-cleared array.
                m_aDataPoints = new StockSeriesData[0];

                m_iPointCount = 0;

                // Set statistics
                m_stat.PointCount = this.m_iPointCount;
                m_stat.StatDataValid = false;
            }
			
			//Trigger render
            SetCurrentValue(StockSeries.DataPointsProperty, m_aDataPoints);
            SetCurrentValue(StockSeries.DataCountProperty, m_iPointCount);
            // Drops all geometry and incremental state, then renders the empty series.
            FreeDrawData(false);
			
		    FireRender(this, this, 0u, ""); //Trigger render for starting new loading

        }

		/// <summary>
        /// Releases the rendering engine's generated rendering data of series
        /// and calls overriden method for viewports.
        /// </summary>
        internal override void FreeDrawData(bool bUnlockMutexToo = false)
        {
            // Besides freeing draw data, this resets every incremental marker (last rendered
            // indices and X, start indices, redraw flags), so the next GetPointCoordinates starts
            // from scratch.
            base.FreeDrawData(bUnlockMutexToo);

            if(m_title != null) 
				m_title.FreeDrawData();
				
			// Visible statistics go back to sentinels that any real value replaces.
			m_stat.PointCount = this.m_iPointCount;
			m_stat.VisiblePointCount = 0;
			m_stat.VisibleXMax = double.MinValue;
			m_stat.VisibleXMin = double.MaxValue;
			m_stat.VisibleYMax = double.MinValue;
			m_stat.VisibleYMin = double.MaxValue;
			m_stat.StatDataValid = false;
						
			m_dLastRenderedX = m_dLastRenderedXScroll = double.MinValue;
            if (m_abRedraw == null)
            {
                m_abRedraw = new bool[2];
            }
			m_abRedraw[0] = true;
            m_abRedraw[1] = true;

			m_iStartIndex = -1;
			m_iStartIndexScroll = -1;
			m_iLastRenderedIndex = -1;
			m_iLastRenderedIndexScroll = -1;
			// Disposes the per-segment collections and the scroll draw data; coordinate lists and
			// stored candle objects are cleared too.
			m_listDrawDataDown.DisposeItems();
			DrawData.Dispose(m_listScrollDrawDataDown);
			m_listDrawDataUp.DisposeItems();
			DrawData.Dispose(m_listScrollDrawDataUp);
			m_listDrawDataFill.DisposeItems();
			DrawData.Dispose(m_listScrollDrawDataFill);
			m_listPointCoordinates.Clear();
			if(m_fillDown != null)
			    m_fillDown.ClearInitialGradientColors();
			if(m_fillUp != null)
			    m_fillUp.ClearInitialGradientColors();
            if (m_listCandlePoints != null)
                m_listCandlePoints.Clear();
            if (m_listScrollCandlePoints != null)
                m_listScrollCandlePoints.Clear();
			
			// Dropping the custom appearance arrays makes the next custom pass store fresh arrays
			// with an offset of 0.
			m_aiItemWidths = null;
			m_aiColorsBarDown = null;
			m_aiColorsBarUp = null;
			m_aiColorsCandleFillDown = null;
			m_aiColorsCandleFillDownGradient = null;
			m_aiColorsCandleFillUp = null;
			m_aiColorsCandleFillUpGradient = null;

			m_fShiftX = 0.0f;
			
			// Event markers release their own draw data along with the series.
			if(this.m_listSeriesEventMarkers != null)
			{
		        foreach (SeriesEventMarker em in m_listSeriesEventMarkers)
		            em.FreeDrawData(false);
			}
        }
		
        /// <summary>
        /// Disposes native resources.
        /// </summary>
		internal override void DisposeDXNative()
		{
			// After the base release, the spare fills are disposed and cleared, so a later dispose
			// skips them.
			base.DisposeDXNative();
			if(m_fillSpare1 != null)
			{
				 m_fillSpare1.Dispose();
				 m_fillSpare1 = null;
			}			
			if(m_fillSpare2 != null)
			{
				 m_fillSpare2.Dispose();
				 m_fillSpare2 = null;
			}
		}

        /// <summary>
        /// Moves draw data.
        /// </summary>
        internal void CustomShiftData(float fShiftX)
        {
            // Shifts only the body rectangles of every stored object; the High and Low points keep
            // their X.
            for (int g = m_listPointCoordinates.Count, j = 0; j < g; j++)
            {
                List<StockSeriesPointCoordinates> arpc = this.m_listPointCoordinates[j];
                for (int i = 0; i < arpc.Count; i++)
                {
                    StockSeriesPointCoordinates ree = arpc[i];
                    ree.Range = new RectangleRD(ree.Range.X + fShiftX, ree.Range.Y, ree.Range.Width, ree.Range.Height);
                    arpc[i] = ree;
                }
            }
        }

        /// <summary>
        /// Moves custom draw data.
        /// </summary>
        internal void CustomShiftData(ref StockSeriesPointCoordinates[] aPoints, float fShiftX)
        {
            // Null or empty arrays are left alone; otherwise each body moves by the shift, in
            // place.
            if(aPoints == null)
                return;
            if(aPoints.Length == 0)
                return;
            int i1 = aPoints.Length;
            for (int i = 0; i < i1;i++)
            {
                aPoints[i].Range.X += fShiftX;
            }
        }

        /// <summary>
        /// Combines the first two point arrays of the list into one array and clears the list.
        /// </summary>
        internal StockSeriesPointCoordinates[] CombinePointArrays(List<StockSeriesPointCoordinates[]> listPoints, float fShiftX)
        {
            // None or one array needs no joining; a single array is returned as is and the list is
            // emptied.
            if (listPoints == null)
                return null;
            if (listPoints.Count == 0)
                return null;
            if (listPoints.Count == 1)
            {
                StockSeriesPointCoordinates[] aSingle = listPoints[0];
                listPoints.Clear();
                return aSingle;
            }
            StockSeriesPointCoordinates[] aFirst = listPoints[0];
            StockSeriesPointCoordinates[] aCombined = new StockSeriesPointCoordinates[aFirst.Length + listPoints[1].Length];
            // The first array is shifted in place before copying, so the list entry and the result
            // share the shifted bodies; entries after the second are removed by Clear.
            CustomShiftData(ref aFirst, fShiftX);
            Array.Copy(listPoints[0], 0, aCombined, 0, aFirst.Length);
            Array.Copy(listPoints[1], 0, aCombined, aFirst.Length, listPoints[1].Length);
            listPoints.Clear();
            if (aCombined.Length < 1)
                return null;
            return aCombined;
        }

        /// <summary>
        /// Method to execute after deserialization is done.
        /// </summary>
        [OnDeserialized]
		protected void OnDeserialized(StreamingContext context)
		{
            // Rebuilds all transient state a fresh object gets from field initializers, because
            // non-serialized fields arrive with default values.
            this.m_listDrawDataDown = new List<RectanglePointCollection>();
            this.m_listScrollDrawDataDown = new List<DrawData>();
            this.m_listDrawDataUp = new List<RectanglePointCollection>();
            this.m_listScrollDrawDataUp = new List<DrawData>();
            this.m_listDrawDataFill = new List<RectanglePointCollection>();
            this.m_listScrollDrawDataFill = new List<DrawData>();
            this.m_listCandlePoints = new List<List<StockSeriesPointCoordinates[]>>();
            this.m_listScrollCandlePoints = new List<StockSeriesPointCoordinates[]>();
            this.m_listPointCoordinates = new List<List<StockSeriesPointCoordinates>>();
            this.m_iMouseOverIndex = -1;
            // New lock objects are needed, because deserialization does not restore them.
            this.m_lockData = new object();
            this.m_dXLimit = double.PositiveInfinity;
            this.m_lockPointCoordinates = new object();

            this.m_iLastRenderedIndex = -1;
            this.m_iLastRenderedIndexScroll = -1;

            this.m_abRedraw = new bool[]{true,true};
            this.m_dPointsChangedTime = double.MinValue;

			//freshly deserialized object, assign new instance of color structures based on primitive color value:
            OnColorStickUpUpdated(m_colorStickUpUI);
            OnColorStickDownUpdated(m_colorStickDownUI);
		}

		internal override bool GetLegendBoxText(out string strSeriesLabel)
		{
			// The legend shows the title text and reports whether the series is shown in the
			// legend.
			strSeriesLabel = m_title.m_strTitleText;
			return m_bShowInLegendBox;
		}

		internal override ColorRD GetLegendBoxColorRD()
		{
			return m_title.m_colorRD;
		}

		/// <summary>
		///	Updates statistics immediately within OnUpdated, recalculates limits and fires
		/// an event to render.
		/// </summary>
		internal override void FireRender(object sender, object target, uint updateFlags, string updateDescr)
		{
		    // A change raised by a fill also sets flag 32u, the same flag the appearance property
		    // callbacks pass.
		    if(target is Fill)
		        updateFlags |= 32u;

		    base.FireRender(this, target, updateFlags, updateDescr);
		}

		/// <summary>
		/// Connect chart node to its owner chart node.
		/// </summary>
		/// <param name="owner">owner node, that invokes connect to all of its subnodes</param>
		/// <returns>true, if the connect operation did any actual change to data connected.</returns>
		internal override bool Connect(IChartNodeInt owner)
		{
			// A series without fills has not been built yet, so Construct creates every default;
			// otherwise the existing sub-objects and markers are reconnected, and any change they
			// report is returned.
			bool bOperationResult = base.Connect(owner);
			if(m_fillUp == null) //Serializations didn't connect it?
			{
				Construct();
				bOperationResult = true;
			}
			else
			{            
				bOperationResult |= m_fillUp.Connect(this);
				bOperationResult |= m_fillDown.Connect(this);
				bOperationResult |= m_border.Connect(this);
                bOperationResult |= m_title.Connect(this);

                if (this.m_listSeriesEventMarkers != null)
                {
                    foreach (SeriesEventMarker em in m_listSeriesEventMarkers)
                    {
                        if (em != null)
                        {
                            bOperationResult |= em.Connect(this);
                        }
                    }
                }
			}
			return bOperationResult;
		}

		/// <summary>
        /// Load data from comma separated file in format "date,open,close,high,low,volume,transaction"
        /// Also note any differing custom format settings on your regional settings. (Regional date, time settings & digit separators, decimal point).
        /// Load is synchronous, blocking call for chart rendering. This will also override all existing series points.
        /// </summary>
        /// <param name="file">Full path to csv file.</param>
        /// <returns>bool true for successfull load, false for unseccessfull load</returns>
        public override bool LoadFromCSV(string file, SeparatorCSV separator)
        {
            // Each line must hold exactly seven fields, in the same column order SaveToCSV writes;
            // other lines report false to ReadCSVLines.
            if(!ChartTools.ExistsFile(file)) //Important to make sure the file is available
                return false;
            char cDecimalSeparatorInFile, chSeparatorF;
            ChartTools.GetCharSeparators(separator, out chSeparatorF, out cDecimalSeparatorInFile);

            List<StockSeriesData> listData = new List<StockSeriesData>();

            ChartTools.StringLineCallBackAssignValue action = (line) =>
                {
                    string[] sstrTest = line.Split(new char[] { chSeparatorF });
                    if(sstrTest.Length != 7)
                        return false;
                    StockSeriesData ssd = new StockSeriesData();
                    DateTime dtDateOut;
                    try
                    {
                        // Dates try the library's exact formats in invariant culture, then
                        // DateTime.Parse in the current culture. If that throws, TryParse in
                        // invariant culture runs, which leaves DateTime.MinValue when it also
                        // fails.
                        if(DateTime.TryParseExact(sstrTest[0], ChartTools.sm_sstrDateTimeFormats,
                            CultureInfo.InvariantCulture, DateTimeStyles.AllowWhiteSpaces, out dtDateOut))
                            ssd.Date = dtDateOut;
                        else
                            ssd.Date = DateTime.Parse(sstrTest[0]);
                    }
                    catch
                    {
                        DateTime.TryParse(sstrTest[0], CultureInfo.InvariantCulture, DateTimeStyles.AllowWhiteSpaces, out dtDateOut);
                        ssd.Date = dtDateOut;
                    }
                    ssd.Open = ParseDouble(sstrTest[1]);
                    ssd.Close = ParseDouble(sstrTest[2]);
                    ssd.High = ParseDouble(sstrTest[3]);
                    ssd.Low = ParseDouble(sstrTest[4]);
                    ssd.Volume = UInt64.Parse(sstrTest[5]);
                    ssd.Transaction = ParseDouble(sstrTest[6]);
                    listData.Add(ssd);
                    return true;
                };

            // Only a successful read replaces the data. Assigning DataPoints goes through
            // OnDataPointsChanged, which rebuilds the axis values and requests a render.
            if(ChartTools.ReadCSVLines(file, separator, action).Item1)
            {
                this.DataPoints = listData.ToArray();
                return true;
            }
            return false;
        }

        /// <summary>
        /// Frees memory allocated for chart series by deleting old samples.
        /// Use this method when you want to free chart memory. If you are rendering next, you should also call clear on AxisX to free axis memory too.
        /// Can be use in scanning cases. If used in sweeping case, data buffers are already freed up - so no need to do this.
        /// </summary>
		/// <param name="xValue"></param>
        /// <param name="axis">from which axis to delete points.</param>
        /// <param name="compactMemory">Compact memory usage. This is automatically done. </param>
		public void DeletePointsBeforeX(double xValue, AxisX axis, bool compactMemory = true)
        {
            // Removes every record whose X is below xValue, keeping the records' order.
            lock (m_lockData)
            {
                if (m_iPointCount < 1 || this.m_aXValues == null || this.m_aDataPoints == null)
                    return;

                // Nothing lies before the first record, so nothing is removed.
                if (xValue <= m_aXValues[0])
                    return;

                //Search index to delete all points before
                int i1 = 0;
                int i2 = m_iPointCount - 1;
                // The same search as FindXRangeMinIndex. For X values 10, 20, 30, 40 and xValue 25
                // it ends at index 1, so two records are removed.
                while (i1 != i2)
                {
                    int hh = (int)Math.Ceiling(((double)i1 + (double)i2) / 2);
                    if (xValue <= this.m_aXValues[hh])
                    {
                        i2 = hh - 1;
                    }
                    else
                    {
                        i1 = hh;
                    }
                }
				
                //Delete up to this point array index
                int iBytesToCopyBefore = i1 + 1;
                int iTargetIndex = iBytesToCopyBefore;

                //If packing was used then keep packed objects whole.
                if (this.m_packing == StockSeriesPacking.On)
                {
                    int iIndex = GetStockSeriesPointCoordinatesListIndex();
                    if (iIndex < m_listPointCoordinates.Count && 0 < m_listPointCoordinates[iIndex].Count)
                    {
                        for (int i = 0; i < m_listPointCoordinates[iIndex].Count; i++)
                        {
                            StockSeriesPointCoordinates rect = m_listPointCoordinates[iIndex][i];
                            if (iTargetIndex <= rect.LastIndex)
                                break;
                            iBytesToCopyBefore = rect.LastIndex + 1;
                        }
                    }
                }
                    
                //Delete
                int iLenRemaining = this.m_aDataPoints.Length - iBytesToCopyBefore;
                StockSeriesData[] aPoints = new StockSeriesData[iLenRemaining];
                double[] aValues = new double[iLenRemaining];

                // Rendered indices shift down by the same amount and are clamped at -1, so
                // incremental rendering stays aligned with the shortened arrays.
                m_iPointCount -= iBytesToCopyBefore;
                this.m_iLastRenderedIndex -= iBytesToCopyBefore;
                this.m_iLastRenderedIndexScroll -= iBytesToCopyBefore;
                if (this.m_iLastRenderedIndex < -1)
                    this.m_iLastRenderedIndex = -1;
                if (this.m_iLastRenderedIndexScroll < -1)
                    this.m_iLastRenderedIndexScroll = -1;

                // Only the remaining valid records are copied; the new arrays still have the old
                // spare length.
                Array.Copy(this.m_aDataPoints, iBytesToCopyBefore, aPoints, 0, this.m_iPointCount);
                Array.Copy(this.m_aXValues, iBytesToCopyBefore, aValues, 0, this.m_iPointCount);

                m_aDataPoints = aPoints;
                m_aXValues = aValues;

                // Republishes the new array and drops all geometry, so the next pass rebuilds from
                // the shortened data.
                SetCurrentValue(StockSeries.DataPointsProperty, this.m_aDataPoints);
                FreeDrawData(false);
            }
        }

        internal void OnOldDataDropped(double dXMin, double dXMax)
        {
            // Raised only when there is a subscriber. The arguments carry the drop limit and the
            // smallest remaining X value, as supplied by the caller.
            if(OldDataDropped != null)
            {
                OldDataDroppedStockSeriesEventArgs e = new OldDataDroppedStockSeriesEventArgs();
                e.DroppedBeforeX = dXMax;
                e.ExistingDataPointMinX = dXMin;
                e.Series = this;
                OldDataDropped(this, e);
            }
        }

        /// <summary>
        /// Save series data to a comma separated file.
        /// </summary>
        /// <param name="file">Full path to csv file.</param>
        /// <param name="separator">Separator settings.</param>
        /// <returns>true when the file was written</returns>
        public override bool SaveToCSV(string file, SeparatorCSV separator)
        {
            // Replaces the file with a header line and one line per valid record, each formatted
            // from EncryptedStrings format parts joined by the chosen separator.
            bool bResult = false;
            ChartTools.PrepareFile(file);
            using (StreamWriter writer = File.CreateText(file))
            {
                if (m_aDataPoints != null)
                {
                    StockSeriesData point;
                    char chSeparator, cDecimalSeparator;
                    ChartTools.GetCharSeparators(separator, out chSeparator, out cDecimalSeparator);
                    writer.WriteLine(string.Concat(new string[] {
                        EncryptedStrings.Get(36049), chSeparator.ToString(),
                        EncryptedStrings.Get(36060), chSeparator.ToString(),
                        EncryptedStrings.Get(36007), chSeparator.ToString(),
                        EncryptedStrings.Get(36001), chSeparator.ToString(),
                        EncryptedStrings.Get(36012), chSeparator.ToString(),
                        EncryptedStrings.Get(36008), chSeparator.ToString(),
                        EncryptedStrings.Get(36017) }));

                    // Writes at most the valid count, and never more than the array holds.
                    int iCount = Math.Min(m_iPointCount, m_aDataPoints.Length);
                    string strLine;
                    for (int i = 0; i < iCount; i++)
                    {
                        point = m_aDataPoints[i];
                        strLine = string.Format(string.Concat(new string[] {
                            EncryptedStrings.Get(35973), chSeparator.ToString(),
                            EncryptedStrings.Get(35969), chSeparator.ToString(),
                            EncryptedStrings.Get(35981), chSeparator.ToString(),
                            EncryptedStrings.Get(35977), chSeparator.ToString(),
                            EncryptedStrings.Get(35989), chSeparator.ToString(),
                            EncryptedStrings.Get(35985), chSeparator.ToString(),
                            EncryptedStrings.Get(35997) }),
                            ChartTools.FormatDateTime(point.Date),
                            ChartTools.FormatDouble(point.Open, cDecimalSeparator),
                            ChartTools.FormatDouble(point.Close, cDecimalSeparator),
                            ChartTools.FormatDouble(point.High, cDecimalSeparator),
                            ChartTools.FormatDouble(point.Low, cDecimalSeparator),
                            ChartTools.FormatFloat(point.Volume, cDecimalSeparator),
                            ChartTools.FormatDouble(point.Transaction, cDecimalSeparator));
                        writer.WriteLine(strLine);
                    }
                }
                // Returns true once the writer has opened the file, even when there was no data to
                // write.
                bResult = true;
            }
            return bResult;
        }

        /// <summary>
        /// Occurs when custom data point appearance is requested.
        /// </summary>
        public event CustomStockDataAppearanceEventHandler CustomStockDataAppearance;
        /// <summary>
        /// Occurs when old data points have been dropped.
        /// </summary>
        [Description("Occurs when old data points have been dropped.")]
        public event OldDataDroppedEventHandler OldDataDropped;
		
		/// <summary>
		/// Common method for setting the title value including calling all
		/// needed methods to finish the operation(update statistics, render).
		/// It can also be used to restore the title value to default values by 
		/// passing a null reference.
		/// </summary>
		internal static void OnTitlePropChanged(DependencyObject owner, DependencyPropertyChangedEventArgs args)
		{
			// Each property callback follows the same pattern: compare with the mirrored field,
			// stop if equal, otherwise update the field and request a render with an update flag.
			StockSeries fnColorMap = (StockSeries)owner;
			Titles.SeriesTitle newValue = (Titles.SeriesTitle)args.NewValue;
			if(fnColorMap.m_title == newValue) return;//No changes made
			fnColorMap.OnTitleUpdated(newValue);
			fnColorMap.FireRender(0u, null);
		}

		/// <summary>
        ///  Gets or sets name of series. This is a dependency property.
        /// </summary>
        [DefaultValue("Candle Stick Series")]
        [Description("Gets or sets name of series. This is a dependency property.")]
        public string Name
        {
            get
            {
                return (string)GetValue(NameProperty);
            }
            set
            {
                SetValue(NameProperty, value);
            }
        }
		
		/// <summary>
        /// using a DependencyProperty as the backing store.
        /// </summary>
        public static readonly DependencyProperty DataCountProperty =
            DependencyProperty.Register("DataCount", typeof(int), typeof(StockSeries),
                new PropertyMetadata(0, UserInteractiveObject.OnDataCountChanged)); 

        /// <summary>
        /// Gets series data count. This is a dependency property.
        /// </summary>
        [Description("Gets series data count. This is a dependency property.")]
        public int DataCount
        {
            get
            {
                return (int)GetValue(DataCountProperty);
            }
        }
						
		/// <summary>
		/// Gets or sets series title. This is a dependency property.
		/// </summary>
        [Description("Gets or sets series title. This is a dependency property.")]
		public Titles.SeriesTitle Title
		{
			get
			{
				return (Titles.SeriesTitle)GetValue(TitleProperty);
			}
			set
			{
				SetValue(TitleProperty, value);
			}
		}
		  
		/// <summary>
        /// using a DependencyProperty as the backing store.
        /// </summary>
        public static readonly DependencyProperty TitleProperty =
            DependencyProperty.Register("Title", typeof (Titles.SeriesTitle), typeof (StockSeries), 
                new PropertyMetadata(null, OnTitlePropChanged)); 
		
		/// <summary>
		/// Common method for setting the Name value including calling all
		/// needed methods to finish the operation(update statistics, render).
		/// </summary>
		internal static void OnNamePropChanged(DependencyObject owner, DependencyPropertyChangedEventArgs args)
		{
			// A name change updates the mirrored field and requests a render with flag 64u.
			StockSeries fnColorMap = (StockSeries)owner;
			string newValue = (string)args.NewValue;
			if(fnColorMap.m_strName == newValue) return;//No changes made
			fnColorMap.m_strName = newValue;
			fnColorMap.FireRender(64u, null);
		}
		 
		/// <summary>
        /// using a DependencyProperty as the backing store.
        /// </summary>
        public static readonly DependencyProperty NameProperty =
            DependencyProperty.Register("Name", typeof (string), typeof (StockSeries), 
                new PropertyMetadata("Candle Stick Series", OnNamePropChanged)); 
                
		/// <summary>
        /// Gets or sets fill, when series Close value greater than Open. This is a dependency property.
        /// </summary>
        [Description("Gets or sets fill, when series Close value greater than Open. This is a dependency property.")]
        public Fill FillUp
        {
            get
            {
                return (Fill)GetValue(FillUpProperty);
            }
            set
            {
                SetValue(FillUpProperty, value);
            }
        }

        /// <summary>
        /// using a DependencyProperty as the backing store.
        /// </summary>
        public static readonly DependencyProperty FillUpProperty =
            DependencyProperty.Register("FillUp", typeof(Fill), typeof(StockSeries),
                new PropertyMetadata(null, OnFillUpPropChanged));
								
		/// <summary>
		/// Common method for setting the FillUp value including calling all
		/// needed methods to finish the operation(update statistics, render).
		/// </summary>
		internal static void OnFillUpPropChanged(DependencyObject owner, DependencyPropertyChangedEventArgs args)
		{
			// Disposal and replacement go through OnFillUpUpdated, so a null value brings back the
			// default up fill.
			StockSeries fnColorMap = (StockSeries)owner;
			Fill newValue = (Fill)args.NewValue;
			if(fnColorMap.m_fillUp == newValue) return;//No changes made
			fnColorMap.OnFillUpUpdated(newValue);
			fnColorMap.FireRender(32u, null);
		}
		
		/// <summary>
        /// Gets or sets fill, when series Close value less than Open. This is a dependency property.
        /// </summary>
        [Description("Gets or sets fill, when series Close value less than Open. This is a dependency property.")]
        public Fill FillDown
        {
            get
            {
                return (Fill)GetValue(FillDownProperty);
            }
            set
            {
                SetValue(FillDownProperty, value);
            }
        }

        /// <summary>
        /// using a DependencyProperty as the backing store.
        /// </summary>
        public static readonly DependencyProperty FillDownProperty =
            DependencyProperty.Register("FillDown", typeof(Fill), typeof(StockSeries),
                new PropertyMetadata(null, OnFillDownPropChanged));
												
		/// <summary>
		/// Common method for setting the FillDown value including calling all
		/// needed methods to finish the operation(update statistics, render).
		/// </summary>
		internal static void OnFillDownPropChanged(DependencyObject owner, DependencyPropertyChangedEventArgs args)
		{
			// Disposal and replacement go through OnFillDownUpdated, so a null value brings back
			// the default down fill.
			StockSeries fnColorMap = (StockSeries)owner;
			Fill newValue = (Fill)args.NewValue;
			if(fnColorMap.m_fillDown == newValue) return;//No changes made
			fnColorMap.OnFillDownUpdated(newValue);
			fnColorMap.FireRender(32u, null);
		}
		
        /// <summary>
        /// Gets or sets stick color, when series Close value greater than Open. This is a dependency property.
        /// </summary>
        [DefaultValue(typeof(Color), "Lime")]
        [Description("Gets or sets stick color, when series Close value greater than Open. This is a dependency property.")]
        public Color ColorStickUp
        {
            get
            {
                return ((Color)(this.GetValue(ColorStickUpProperty)));
            }
            set
            {
                this.SetValue(ColorStickUpProperty, value);
            }
        }

        /// <summary>
        /// using a DependencyProperty as the backing store.
        /// </summary>
        public static readonly DependencyProperty ColorStickUpProperty =
            DependencyProperty.Register("ColorStickUp", typeof(Color), typeof(StockSeries), 
                new PropertyMetadata(Colors.Lime, OnColorStickUpPropChanged));
						
		/// <summary>
		/// Common method for setting the ColorUp value including calling all
		/// needed methods to finish the operation(update statistics, render).
		/// </summary>
		internal static void OnColorStickUpPropChanged(DependencyObject owner, DependencyPropertyChangedEventArgs args)
		{
			// The WPF and render colours update together; the new colour takes effect on the next
			// draw-data build.
			StockSeries fnColorMap = (StockSeries)owner;
			Color newValue = (Color)args.NewValue;
			if(fnColorMap.m_colorStickUpUI == newValue) return;//No changes made
			fnColorMap.OnColorStickUpUpdated(newValue);
			fnColorMap.FireRender(32u, null);
		}
		
		/// <summary>
        /// Gets or sets stick color, when series Close value less than Open. This is a dependency property.
        /// </summary>
        [DefaultValue(typeof(Color), "Red")]
        [Description("Gets or sets stick color, when series Close value less than Open. This is a dependency property.")]
        public Color ColorStickDown
        {
            get
            {
                return (Color)GetValue(ColorStickDownProperty);
            }
            set
            {
                SetValue(ColorStickDownProperty, value);
            }
        }

        /// <summary>
        /// using a DependencyProperty as the backing store.
        /// </summary>
        public static readonly DependencyProperty ColorStickDownProperty =
            DependencyProperty.Register("ColorStickDown", typeof(Color), typeof(StockSeries), 
                new PropertyMetadata(Colors.Red, OnColorStickDownPropChanged));
				
		/// <summary>
		/// Common method for setting the ColorStickDown value including calling all
		/// needed methods to finish the operation(update statistics, render).
		/// </summary>
		internal static void OnColorStickDownPropChanged(DependencyObject owner, DependencyPropertyChangedEventArgs args)
		{
			// Same as the up colour callback, for the down stick colour.
			StockSeries fnColorMap = (StockSeries)owner;
			Color newValue = (Color)args.NewValue;
			if(fnColorMap.m_colorStickDownUI == newValue) return;//No changes made
			fnColorMap.OnColorStickDownUpdated(newValue);
			fnColorMap.FireRender(32u, null);
		}

        /// <summary>
        /// Gets or sets stick width. This is a dependency property.
        /// </summary>
        [DefaultValue(2)]
        [Description("Gets or sets stick width. This is a dependency property.")]
        public int StickWidth
        {
            get
            {
                return (int)this.GetValue(StickWidthProperty);
            }
            set
            {
                this.SetValue(StickWidthProperty, value);
            }
        }

        /// <summary>
        /// StickWidthProperty
        /// </summary>
        public static readonly DependencyProperty StickWidthProperty =
            ChartNode.DPRSI<int, StockSeries>("StickWidth", 2,
                new PropertyChangedCallback(OnStickWidthPropChanged),
                new ChartNode.CoerceCallback(CoerceStickWidthPropValue), null);
		
		/// <summary>
		/// The width arrives already coerced to at least 1 by CoerceStickWidthPropValue.
		/// </summary>
		internal static void OnStickWidthPropChanged(DependencyObject owner, DependencyPropertyChangedEventArgs args)
		{
			StockSeries fnColorMap = (StockSeries)owner;
			int newValue = (int)args.NewValue;
			if(fnColorMap.m_iStickWidth == newValue) return;//No changes made
			fnColorMap.m_iStickWidth = newValue;
			fnColorMap.FireRender(32u, null);
		}

		/// <summary>
        /// Gets or sets item width. This is a dependency property.
        /// </summary>
        [DefaultValue(9)]
        [Description("Gets or sets item width. This is a dependency property.")]
        public int ItemWidth
        {
            get
            {
                return (int)this.GetValue(ItemWidthProperty);
            }
            set
            {
                this.SetValue(ItemWidthProperty, value);
            }
        }

        /// <summary>
        /// ItemWidthProperty 
        /// </summary>
        public static readonly DependencyProperty ItemWidthProperty =
            ChartNode.DPRSI<int, StockSeries>("ItemWidth", 9,
            new PropertyChangedCallback(OnItemWidthPropChanged),
            new ChartNode.CoerceCallback(CoerceItemWidthPropValue), null);
       	
		/// <summary>
		/// The width arrives already coerced to at least 1; GetPointCoordinates uses it for
		/// snapping and body width on the next pass.
		/// </summary>
		internal static void OnItemWidthPropChanged(DependencyObject owner, DependencyPropertyChangedEventArgs args)
		{
			StockSeries fnColorMap = (StockSeries)owner;
			int newValue = (int)args.NewValue;
			if(fnColorMap.m_iItemWidth == newValue) return;//No changes made
			fnColorMap.m_iItemWidth = newValue;
			fnColorMap.FireRender(32u, null);
		}
		
		/// <summary>
        /// Gets or sets fill border. This is a dependency property.
        /// </summary>
        [Description("Gets or sets fill border. This is a dependency property.")]
        public Border FillBorder
        {
            get
            {
                return (Border)GetValue(FillBorderProperty);
            }
            set
            {
                SetValue(FillBorderProperty, value);
            }
        }

        /// <summary>
        /// using a DependencyProperty as the backing store.
        /// </summary>
        public static readonly DependencyProperty FillBorderProperty =
            DependencyProperty.Register("FillBorder", typeof(Border), typeof(StockSeries),
                                        new PropertyMetadata(null, OnFillBorderPropChanged));
		/// <summary>
		/// Common method for setting the FillBorder value including calling all
		/// needed methods to finish the operation(update statistics, render).
		/// </summary>
		internal static void OnFillBorderPropChanged(DependencyObject owner, DependencyPropertyChangedEventArgs args)
		{
			// Routes through OnBorderUpdated, where null installs a default border.
			StockSeries fnColorMap = (StockSeries)owner;
			Border newValue = (Border)args.NewValue;
			if(fnColorMap.m_border == newValue) return;//No changes made
			fnColorMap.OnBorderUpdated(newValue);
			fnColorMap.FireRender(32u, null);
		}

		/// <summary>
        /// Gets or sets stock style. This is a dependency property.
        /// </summary>
        [DefaultValue(StockStyle.OptimizedCandleStick)]
        [Description("Gets or sets stock style. This is a dependency property.")]
        public StockStyle Style
        {
			get
			{
				return (StockStyle)GetValue(StyleProperty);
			}
			set
			{
				SetValue(StyleProperty, value);
			}
		}

        /// <summary>
        /// using a DependencyProperty as the backing store.
        /// </summary>
        public static readonly DependencyProperty StyleProperty =
            DependencyProperty.Register("Style", typeof(StockStyle), typeof(StockSeries),
                new PropertyMetadata(StockStyle.OptimizedCandleStick, OnStylePropChanged));
        
        /// <summary>
        /// Common method for setting the Style value including calling all
        /// needed methods to finish the operation(update statistics, render).
        /// </summary>
        internal static void OnStylePropChanged(DependencyObject owner, DependencyPropertyChangedEventArgs args)
        {
			// A style change takes effect the next time draw data is built.
			StockSeries fnColorMap = (StockSeries)owner;
            StockStyle newValue = (StockStyle)args.NewValue;
			if(fnColorMap.m_style == newValue) return;//No changes made
			fnColorMap.m_style = newValue;
			fnColorMap.FireRender(32u, null);
        }
        
		/// <summary>
        /// Gets or sets if stockSeries is drawn behind line series. This is a dependency property.
        /// </summary>
        [DefaultValue(false)]
        [Description("Gets or sets if stockSeries is drawn behind line series. This is a dependency property.")]
        public bool Behind
        {
            get
            {
                return (bool)GetValue(BehindProperty);
            }
            set
            {
                SetValue(BehindProperty, value);
            }
        }

        /// <summary>
        /// using a DependencyProperty as the backing store.
        /// </summary>
        public static readonly DependencyProperty BehindProperty =
            DependencyProperty.Register("Behind", typeof (bool), typeof (StockSeries), 
                new PropertyMetadata(false, OnBehindPropChanged));
        
		/// <summary>
        /// Common method for setting the Behind value including calling all
        /// needed methods to finish the operation(update statistics, render).
        /// </summary>
        internal static void OnBehindPropChanged(DependencyObject owner, DependencyPropertyChangedEventArgs args)
        {
			// Only the mirrored flag changes here; the render is requested with no flag.
			StockSeries fnColorMap = (StockSeries)owner;
            bool newValue = (bool)args.NewValue;
			if(fnColorMap.m_bBehindLineSeries == newValue) return;//No changes made
			fnColorMap.m_bBehindLineSeries = newValue;
			fnColorMap.FireRender(0u, null);
        }
		
		/// <summary>
        /// Gets or sets series data points. This is a dependency property.
        /// </summary>
        [Description("Gets or sets series data points. This is a dependency property.")]        
		public StockSeriesData[] DataPoints
        {
			get
			{
				return this.GetValue(DataPointsProperty) as StockSeriesData[];
			}
			set
			{
				this.SetValue(DataPointsProperty, value);
			}
        }

        /// <summary>
        /// using a DependencyProperty as the backing store.
        /// </summary>
        public static readonly DependencyProperty DataPointsProperty =
            DependencyProperty.Register("DataPoints", typeof(StockSeriesData[]), typeof(StockSeries),
                new PropertyMetadata(null, OnDataPointsChanged));
                
		/// <summary>
        /// Occurs when data series have been changed.
        /// </summary>		
		internal static void OnDataPointsChanged(DependencyObject owner, DependencyPropertyChangedEventArgs args)
		{
			// OnDataPoints replaces the whole data set, including the axis values and point count,
			// before the render request. A reference equal to the current array is ignored.
			StockSeries fnColorMap = (StockSeries)owner;
			StockSeriesData[] newValue = (StockSeriesData[])args.NewValue;
			if(fnColorMap.m_aDataPoints == newValue) return;//No changes made
			fnColorMap.OnDataPoints(newValue);
			fnColorMap.FireRender(32u, null);
		}	
        
        /// <summary>
        /// Gets or sets series event markers. This is a dependency property.
        /// </summary>
        [Description("Gets or sets series event markers. This is a dependency property.")]
		public SeriesEventMarkerCollection SeriesEventMarkers
		{
			get
			{
				return ((SeriesEventMarkerCollection)(this.GetValue(SeriesEventMarkersProperty)));
			}
			set
			{
				this.SetValue(SeriesEventMarkersProperty, value);
			}
		}

        /// <summary>
        /// using a DependencyProperty as the backing store.
        /// </summary>
        public static readonly DependencyProperty SeriesEventMarkersProperty =
            DependencyProperty.Register("SeriesEventMarkers", typeof(SeriesEventMarkerCollection),
                typeof(StockSeries), new PropertyMetadata(null, OnSeriesEventMarkersCollectionChanged));
            
		/// <summary>
		/// Common method for setting the Events value including calling all
		/// needed methods to finish the operation(update statistics, render).
		/// </summary>
		internal static void OnSeriesEventMarkersCollectionChanged(DependencyObject owner, DependencyPropertyChangedEventArgs args)
		{
			StockSeries fnColorMap = (StockSeries)owner;
			SeriesEventMarkerCollection newValue = (SeriesEventMarkerCollection)args.NewValue;
            // The same non-null collection is ignored. A null value is replaced by an empty
            // collection, and every marker in a new collection is connected to this series.
            if (fnColorMap.m_listSeriesEventMarkers == newValue && newValue != null) return;//No changes made
			fnColorMap.m_listSeriesEventMarkers = newValue;

            if (fnColorMap.m_listSeriesEventMarkers != null)
            {
                foreach (SeriesEventMarker em in fnColorMap.m_listSeriesEventMarkers)
                {
                    em.Connect(fnColorMap);
                }
            }
            else
            {
                fnColorMap.m_listSeriesEventMarkers = new SeriesEventMarkerCollection();
            }

			fnColorMap.FireRender(32u, null);
		}
        
		/// <summary>
        /// Gets or sets how often the draw data is cleared when using X axis scroll mode. This is a dependency property.
        /// </summary>
        [DefaultValue(5)]
        [Description("Gets or sets how often the draw data is cleared when using X axis scroll mode. This is a dependency property.")]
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
        /// using a DependencyProperty as the backing store.
        /// </summary>
        public static readonly DependencyProperty ScrollModePointsKeepLevelProperty =
            ChartNode.DPRSI<int, StockSeries>("ScrollModePointsKeepLevel", 5,
                new PropertyChangedCallback(OnScrollModePointsKeepLevelPropChanged),
                new ChartNode.CoerceCallback(CoerceScrollModePointsKeepLevelPropValue), null);

        /// <summary>
        /// Only updates the mirrored field; unlike the other callbacks it requests no render.
        /// </summary>
        internal static void OnScrollModePointsKeepLevelPropChanged(DependencyObject owner, DependencyPropertyChangedEventArgs args)
        {
            StockSeries fnColorMap = (StockSeries)owner;
            int newValue = (int)args.NewValue;
            fnColorMap.m_iScrollModePointsKeepLevel = newValue;
        }
        
        /// <summary>
        /// Values above 100 become 10 and values below 1 become 1.
        /// </summary>
        private static object CoerceScrollModePointsKeepLevelPropValue(DependencyObject owner, object baseValue)
        {
            // Coerce invalid values
            int iVal = (int)baseValue;
            if (iVal > 100)
                iVal = 10;
            if (iVal < 1)
                iVal = 1;
            return iVal;
        }

        /// <summary>
        /// Stick width is clamped to at least 1 pixel.
        /// </summary>
        internal static object CoerceStickWidthPropValue(DependencyObject owner, object baseValue)
        {
            // Coerce invalid values
            int iVal = (int)baseValue;
            if(iVal < 1)
                iVal = 1;
            return iVal;
        }

        /// <summary>
        /// Item width is clamped to at least 1 pixel.
        /// </summary>
        internal static object CoerceItemWidthPropValue(DependencyObject owner, object baseValue)
		{
            // Coerce invalid values
            int iVal = (int)baseValue;
			if(iVal < 1)
				iVal = 1;
			return iVal;
		}       	

		/// <summary>
		/// Common method for setting the property on statistics.
        /// <para>
        /// Gets line series stat.
        /// </para>
		/// </summary>
        [Description("Gets statistics of the series. This is a dependency property.")]
        public LineSeriesStat Statistics
		{
			get
			{
				return (LineSeriesStat)GetValue(StatisticsProperty);
			}
		}
		
		/// <summary>
        /// using a DependencyProperty as the backing store.
        /// </summary>
        public static readonly DependencyProperty StatisticsProperty =
        DependencyProperty.Register("Statistics", typeof(LineSeriesStat), typeof(StockSeries),
                new PropertyMetadata(new LineSeriesStat(), UserInteractiveObject.OnDataCountChanged));
		
        /// <summary>
        /// Series packing setting. This is a dependency property.
        /// </summary>
		public static readonly DependencyProperty PackingProperty =
			ChartNode.DPRSI<StockSeriesPacking, StockSeries>("Packing", StockSeriesPacking.On,
			new PropertyChangedCallback(OnPackingChanged), null, null);

		/// <summary>
		/// Common method for setting the packing value including calling all
		/// needed methods to finish the operation(update statistics, render).
		/// </summary>
		internal static void OnPackingChanged(DependencyObject owner, DependencyPropertyChangedEventArgs args)
		{
			// A packing change requests a render with flag 32u; GetPointCoordinates applies the
			// new setting on its next pass.
			StockSeries fnColorMap = (StockSeries)owner;
			StockSeriesPacking newValue = (StockSeriesPacking)args.NewValue;
			if(fnColorMap.m_packing == newValue) return;//No changes made
			fnColorMap.m_packing = newValue;
			fnColorMap.FireRender(32u, null);
		}

        /// <summary>
        /// using DependencyProperty CursorTrackEnabled.
        /// </summary>
        public static readonly DependencyProperty CursorTrackEnabledProperty =
			ChartNode.DPRSI<bool, StockSeries>("CursorTrackEnabled", true,
			new PropertyChangedCallback(UserInteractiveObject.OnCursorTrackingChanged), null, null);

        /// <summary>
		/// Cursor tracking enabled. This is a dependency property.
		/// </summary>
		[DefaultValue(false)]
        [Description("Cursor tracking enabled. This is a dependency property.")]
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

        #region ICloneable Members

        /// <summary>
        /// Freezable cloning starts from a default instance built by the parameterless constructor.
        /// </summary>
        protected override System.Windows.Freezable CreateInstanceCore()
        {
            return new StockSeries();
        }

        #endregion

        //Gets or sets time ranges as seconds.
        private static readonly double[] m_aTimeRangesAsSeconds = new double[]{
            3600.0 * 24.0 * 365.0 * 5.0, 3600.0 * 24.0 * 365.0 * 10.0, 3600.0 * 24.0 * 365.0 * 20.0,
            3600.0 * 24.0 * 365.0 * 25.0, 3600.0 * 24.0 * 365.0 * 50.0, 3600.0 * 24.0 * 365.0 * 100.0,
            3600.0 * 24.0 * 365.0 * 125.0, 3600.0 * 24.0 * 365.0 * 150.0, 3600.0 * 24.0 * 365.0 * 200.0,
            3600.0 * 24.0 * 365.0 * 250.0, 3600.0 * 24.0 * 365.0 * 500.0, 3600.0 * 24.0 * 365.0 * 1000.0,
            3600.0 * 24.0 * 365.0 * 1250.0, 3600.0 * 24.0 * 365.0 * 1500.0, 3600.0 * 24.0 * 365.0 * 2000.0,
            3600.0 * 24.0 * 365.0 * 2500.0, 3600.0 * 24.0 * 365.0 * 5000.0, 3600.0 * 24.0 * 365.0 * 10000.0};

        /// <summary>
        /// Gets X value for IDataSeries.
        /// </summary>
        /// <param name="iIndex"></param>
        /// <returns></returns>
        double IDataReader.GetXValue(int iIndex)
        {
            // Returns the cached axis value, or NaN outside the valid range or without an X axis.
            if(this.m_axisX != null && this.m_aDataPoints != null && 0 <= iIndex && iIndex < this.m_iPointCount)
                return this.m_aXValues[iIndex];
            return double.NaN;
        }

        /// <summary>
        /// Gets Y value for IDataSeries.
        /// </summary>		
        double IDataReader.GetYValue(int iIndex)
        {
            // The Y value is the midpoint of open and close; open 10 and close 14 give 12.
            if(m_aDataPoints != null && 0 <= iIndex && iIndex < this.m_iPointCount)
                return (m_aDataPoints[iIndex].Open + m_aDataPoints[iIndex].Close)/2;
            return double.NaN;
        }

        /// <summary>
        /// Gets Count of data records from Series specified.
        /// </summary>
        int IDataReader.NumDataCount()
        {
            // Reports only valid records, not the spare capacity of the arrays.
            return this.m_iPointCount;
        }

        internal override string GetTitleText()
        {
            if(this.m_title == null)
                return "";
            return this.m_title.m_strTitleText;
        }
        
        /// <summary>
        /// Gets series color of the item under the data cursor.
        /// </summary>
        internal override ColorRD SeriesColor()
        {
            // Colour of the record under the data cursor: the down fill colour when close is below
            // open, otherwise (ties included) the up fill colour.
            if(0 <= this.m_iCursorIndex && 0 < this.m_iPointCount)
            {
                if(this.m_aDataPoints[this.m_iCursorIndex].Close < this.m_aDataPoints[this.m_iCursorIndex].Open)
                    return this.m_fillDown.m_colorRD;
                return this.m_fillUp.m_colorRD;
            }
            return (ColorRD)DefaultColors.SeriesColor;
        }
		#region Data cursor interface

        /// <summary>
        /// Gets the index of the data point from this series closest to the given pointer value x by using binary search.
        /// The input x value represents axis value, NOT as screen pixel.
        /// </summary>
        /// <param name="x">The value to search the data point</param>
        /// <returns></returns>
        private int PinPointDataPointByXval(double x)
        {
             // Returns the last index whose X is at or below x, or 0 when x lies before every
             // record.
             if (m_aXValues == null || m_aXValues.Length < 1 || m_iPointCount < 0)
                return -1;

             int i1 = 0;
             int i2 = m_iPointCount - 1;

             while (i1 != i2)
             {
                 //Get new medium point
                 int iMedium = (int)Math.Ceiling(((double)i1 + (double)i2) / 2);
                 if (x < m_aXValues[iMedium])
                     i2 = iMedium - 1;
                 else
                     i1 = iMedium;
             }

             return i1;
        }

        /// <summary>
        /// Finds the nearest data point to the specified mouse position.
        /// The mouse position <paramref name="mousePosition"/> must be specified in screen pixel co-ordinates. 
        /// </summary>
        /// <param name="mousePosition">The mouse position, that the nearest point must be located with regards to (as the reference point).</param>
        /// <param name="dataCursor">The parameters of the data cursor.</param>
        /// <param name="closestPointPosition">The location of the found nearest point in pixel co-ordinates.</param>
        /// <param name="distFromMouse">The distance between found nearest data point and the current mouse position</param>
        /// <returns>The found nearest point as its X and Y value.</returns>
        PointDouble2D IDataCursor<PointDouble2D>.GetNearestDataPoint(PointFloat mousePosition, DataCursor.DataCursor dataCursor, 
            out PointFloat closestPointPosition, out float distFromMouse)
        {
            // Snaps the data cursor to a record near the mouse, then picks a Y on it. It sets
            // m_iCursorIndex for SeriesColor, and returns NaN values when the mouse is outside
            // every segment or the axis reports no segment.
            distFromMouse = float.MaxValue;
            PointFloat pointClosest = new PointFloat(float.NaN, float.NaN);
            PointDouble2D resultPoint = new PointDouble2D(double.NaN, double.NaN);

            int iGraphSegmentInd = -1;
            for(int iGraphSeg = 0; iGraphSeg < m_axisX.m_viewportRuntimeOwner.m_viewportsMinMax.Count; iGraphSeg++)
            {
                ViewportSegment rpc = m_axisX.m_viewportRuntimeOwner.m_viewportsMinMax[iGraphSeg];
                if(rpc.UserInteractiveRange.Contains(mousePosition.X, mousePosition.Y))
                {
                    iGraphSegmentInd = iGraphSeg;
                    break;
                }
            }

            int iSolveXval = m_axisX.GetSegmentIndex(mousePosition.X);

            if(iGraphSegmentInd < 0 || this.m_listPointCoordinates.Count <= iGraphSegmentInd || iSolveXval < 0)
            {
                closestPointPosition = pointClosest;
                return resultPoint;
            }

            List<StockSeriesPointCoordinates> listPointCoords = m_listPointCoordinates[iGraphSegmentInd];
            int iPointCoordCount = listPointCoords.Count;
            int iSnappedBarIndex = -1;
            // Before any pass has filled this segment's coordinates, the whole data array is
            // searched by axis value, and the nearer of the found record and the next one is
            // chosen.
            if(iPointCoordCount < 1)
            {
                //no optimized results, not ready yet - searching the whole data points array.
                double dSolveXval2;
                m_axisX.CoordToValue((int)mousePosition.X, out dSolveXval2, false);

                int iIndexByXvalDataPoint = PinPointDataPointByXval(dSolveXval2);
                if(0 <= iIndexByXvalDataPoint)
                {
                    double dTicksXvalPointNorm = m_axisX.DateTimeToAxisValue(m_aDataPoints[iIndexByXvalDataPoint].Date);
                    if(iIndexByXvalDataPoint < m_iPointCount - 1)
                    {
                        double dTicksXvalPointNormNextPoint = m_axisX.DateTimeToAxisValue(m_aDataPoints[iIndexByXvalDataPoint + 1].Date);
                        iSnappedBarIndex = Math.Abs(dSolveXval2 - dTicksXvalPointNorm) <
                            Math.Abs(dSolveXval2 - dTicksXvalPointNormNextPoint)
                            ? iIndexByXvalDataPoint : iIndexByXvalDataPoint + 1;
                    }
                    else
                        iSnappedBarIndex = iIndexByXvalDataPoint;
                }
            }
            else
            {
                // With coordinates available, the pixel-space binary search snaps to an object and
                // takes its record index and body edges.
                LineSeriesCoordinateSolveResult csr = GetSolveResultWithCoordOptim((int)mousePosition.X, listPointCoords.ToArray());

                if(csr.SolveStatus == LineSeriesSolveStatus.OK)
                {
                    iSnappedBarIndex = csr.MinIndex;
                    if(Math.Abs(mousePosition.Y - csr.CoordBottom) < Math.Abs(mousePosition.Y - csr.CoordTop))
                        pointClosest.Y = csr.CoordBottom;
                    else
                        pointClosest.Y = csr.CoordTop;
                }
            }

            //if data is snapped to a bar
            if(0 <= iSnappedBarIndex)
            {
                resultPoint.X = m_axisX.DateTimeToAxisValue(m_aDataPoints[iSnappedBarIndex].Date);

                double dOpenVal = m_aDataPoints[iSnappedBarIndex].Open;
                double dCloseVal = m_aDataPoints[iSnappedBarIndex].Close;
                double dLowVal = m_aDataPoints[iSnappedBarIndex].Low;
                double dHighVal = m_aDataPoints[iSnappedBarIndex].High;

                // Open, close, low and high are compared in screen pixels; starting from open, a
                // price replaces the best only when strictly closer to the mouse Y.
                double[] adShpt = new double[]{dCloseVal, dLowVal, dHighVal};

                float fScreenPxloc1 = m_axisY.GetCoordinate(dOpenVal);

                //Search the value closest to the mouse in screen pixels
                double dResult = dOpenVal;
                
                for(int i = 0; i < adShpt.Length; i++)
                {
                    float fScreenPxloc2 = m_axisY.GetCoordinate(adShpt[i]);
                    if(Math.Abs(mousePosition.Y - fScreenPxloc2) < Math.Abs(mousePosition.Y - fScreenPxloc1))
                    {
                        fScreenPxloc1 = fScreenPxloc2;
                        dResult = adShpt[i];
                    }
                }

                pointClosest.X = m_axisX.ValueToCoord(resultPoint.X, false, null);
                // When tracking the series, the cursor snaps to the nearest price. Otherwise it
                // follows the mouse Y while inside the High–Low span and snaps to the nearest
                // price when outside it.
                if(dataCursor.m_bTrackSeries)
                {
                    resultPoint.Y = dResult;
                    pointClosest.Y = fScreenPxloc1;
                }
                else
                {
                    float fHighPos = m_axisY.GetCoordinate(dHighVal);
                    float fLowPos = m_axisY.GetCoordinate(dLowVal);

                    // just in case
                    if(fHighPos < fLowPos)
                        Tools.Swap<float>(ref fHighPos, ref fLowPos);

                    if(fLowPos <= mousePosition.Y && mousePosition.Y <= fHighPos)
                    {
                        pointClosest.Y = mousePosition.Y;
                        double dValueY;
                        m_axisY.GetValueAt(mousePosition.Y, out dValueY);
                        resultPoint.Y = dValueY;
                    }
                    else
                    {
                        pointClosest.Y = fScreenPxloc1;
                        resultPoint.Y = dResult;
                    }
                }
            }
            // Stored even when no record was found, so SeriesColor falls back to the default
            // colour for a negative index.
            this.m_iCursorIndex = iSnappedBarIndex;

            closestPointPosition = pointClosest;
            return resultPoint;

        }
		#endregion

        /// <summary>
        /// The delegate to use for handlers that receive the CustomStockDataAppearance event.
        /// </summary>
        [Description("The delegate to use for handlers that receive the CustomStockDataAppearance event.")]
        public delegate void CustomStockDataAppearanceEventHandler(object sender, CustomStockDataAppearanceEventArgs e);

        /// <summary>
        /// The delegate to use for handlers that receive the OldDataDropped event.
        /// </summary>
        [Description("The delegate to use for handlers that receive the OldDataDropped event.")]
        public delegate void OldDataDroppedEventHandler(object sender, OldDataDroppedStockSeriesEventArgs e);
    }
}
