/*
 * Holds open-high-low-close points for an XY chart and turns the visible part of them into
 * candlestick or bar geometry and render data. Points come in through AddPoints, the DataPoints
 * setter or LoadFromCSV. Each point is stored next to a parallel array of X axis values converted
 * from its Date, and the points must be in chronological order, which MakeDrawingData enforces.
 * MakeDrawingData builds item coordinates incrementally: it resumes after what the previous call
 * drew and can pack nearby points into one item. FormatCoordinatesVertically then turns those
 * coordinates into per-segment draw data, coloured by the series or by an event handler. The
 * stored coordinates also drive hit testing, item lookup and the data cursor, and FreeDrawData
 * resets all of this drawing state.
 */
using System;
using System.Drawing;                  
using System.IO;
using System.Collections.Generic;
using System.ComponentModel;           
using System.Globalization;            
using Arction.WinForms.Charting.SeriesXY;

using Arction.WinForms.Charting;
using Arction.WinForms.Charting.Views.ViewXY;
using Arction.WinForms.Charting.Axes;
using Arction.WinForms.Charting.DataCursor;
using Arction.WinForms.Charting.TypeConverters;
using Arction.WinForms.Charting.EventMarkers;
using Arction.WinForms.Charting.Titles;

using Arction.RenderingDefinitions;
using RendD    = Arction.RenderingDefinitions;
using RendE    = Arction.RenderingEngine;
using ChartTool = Arction.WinForms.Charting.ChartTools;

namespace Arction.WinForms.Charting.SeriesXY
{
	/// <summary>
	/// StockSeries represents a XY series which is drawn either as candle stick or bar (hloc).
	/// </summary>
	[TypeConverter(typeof(Arction.WinForms.Charting.TypeConverters.GeneralTypeConverter))]
    [Description("CandleStick series.")]
    [Serializable]
    public class StockSeries : SeriesBaseXY, IRealtimeShiftable, IDataReader, Arction.WinForms.Charting.DataCursor.IDataCursor<PointDouble2D>
    {

        #region CustomStockDataAppearanceEventHandler delegate
        /// <summary>
        /// The delegate to use for handlers that receive the CustomStockDataAppearance event.
        /// </summary>
        [Description("The delegate to use for handlers that receive the CustomStockDataAppearance event.")]
        public delegate void CustomStockDataAppearanceEventHandler(Object sender, CustomStockDataAppearanceEventArgs e);
        #endregion

        #region OldDataDroppedEventHandler delegate
        /// <summary>
        /// The delegate to use for handlers that receive the OldDataDropped event.
        /// </summary>
        [Description("The delegate to use for handlers that receive the OldDataDropped event.")]
        public delegate void OldDataDroppedEventHandler(Object sender, OldDataDroppedStockSeriesEventArgs e);
        #endregion

        #region Private constants
        protected const int     ciDataPointsInitialSize = 0;
        #endregion
        #region Public & Private Events
        /// <summary>
        /// Occurs when custom data appearance is needed
        /// </summary>        
        public event CustomStockDataAppearanceEventHandler CustomStockDataAppearance;

        /// <summary>
        /// Occurs when old data points have been dropped
        /// </summary>        
        [Description("Occurs when old data points have been dropped.")]
        public event OldDataDroppedEventHandler OldDataDropped;

        #endregion

        #region Private fields sensitive to run-time serialization

        /// <summary>
        /// Count of valid points at the start of m_aDataPoints and m_aXValues. Both arrays can be
        /// longer than this, because AddPoints grows them with spare capacity. Every loop, search
        /// and statistic therefore stops at this count, not at the array length.
        /// </summary>
        [NonSerialized]
        internal int                                        m_iPointCount;
        internal string                                     m_strName               = "Candle Stick Series";
        internal StockSeriesData[]                          m_aDataPoints           = new StockSeriesData[0];
        /// <summary>
        /// X axis values computed from each point's Date with DateTimeToAxisValue, index-aligned
        /// with m_aDataPoints. Searches, visibility tests and statistics read these values instead
        /// of converting the dates again.
        /// </summary>
        [NonSerialized]
        internal double[]                                   m_aXValues              = new double[0];
        internal SeriesTitle                                m_title;
        /// <summary>
        /// Render-side copies of the stick colors. SetColorStickUpUI and SetColorStickDownUI keep
        /// them equal to the serialized System.Drawing.Color fields, and OnDeserialized rebuilds
        /// them from those fields.
        /// </summary>
        [NonSerialized]
        internal RendD.ColorRD                              m_colorStickUp          = RendD.ColorRD.Green;
        [NonSerialized]
        internal RendD.ColorRD                              m_colorStickDown        = RendD.ColorRD.Red;
        /// <summary>
        /// Pixel gap added to the item width when CalculateXPackInterval measures how much X range
        /// one packed item occupies.
        /// </summary>
        [NonSerialized]
        internal int                                        m_iItemGap              = 2;
        /// <summary>
        /// Stick line width in pixels; it is also the thickness of the hit bands in IsPositionOver.
        /// The StickWidth setter keeps it at 1 or more.
        /// </summary>
        internal int                                        m_iStickWidth           = 2;
        /// <summary>
        /// Body width in pixels. Half of it centres each item on its X pixel in MakeDrawingData,
        /// and it is the default per-item width handed to CustomStockDataAppearance handlers.
        /// </summary>
        internal int                                        m_iItemWidth            = 9;
        /// <summary>
        /// Fills for rising and falling bodies. Construct derives their colors from the stick
        /// colors, and the FillUp and FillDown setters dispose a fill they replace.
        /// </summary>
        internal Fill                                       m_fillUp;
        internal Fill                                       m_fillDown;
        /// <summary>
        /// Disposed and cleared by Dispose and FreeAllResources.
        /// </summary>
        [NonSerialized]
        internal Fill                                       m_fillUpTemp;
        [NonSerialized]
        internal Fill                                       m_fillDownTemp;
        internal Border                                     m_border;
        /// <summary>
        /// Selects how the format methods build draw data. Bars gives lines only,
        /// OptimizedCandleStick adds rectangle draw data for the bodies, and CandleStick stores the
        /// coordinates so the bodies can be drawn from them.
        /// </summary>
        internal StockStyle                                 m_style                 = StockStyle.OptimizedCandleStick;
        internal bool                                       m_bBehindLineSeries;
        /// <summary>
        /// Serialized form of the stick colors exposed by ColorStickUp and ColorStickDown; the
        /// ColorRD fields are derived from these.
        /// </summary>
        private System.Drawing.Color                        m_colorStickUpUI;
        private System.Drawing.Color                        m_colorStickDownUI;


        [NonSerialized]
        internal double                                     m_dLimitX       = double.PositiveInfinity;
        /// <summary>
        /// Statistics exposed through Statistics. Data-changing methods keep PointCount and the X
        /// range current. MakeDrawingData widens the visible X and Y ranges over successive calls
        /// until FreeDrawData resets them.
        /// </summary>
        internal LineSeriesStat                             m_stat;

        /// <summary>
        /// Item coordinates of each axis segment
        /// </summary>
        [NonSerialized]     
        private List<List<StockSeriesPointCoordinates>>     m_listSegmentCoordinates   = new List<List<StockSeriesPointCoordinates>>();
        /// <summary>
        /// Last item written by MakeDrawingData, kept between calls. The first point of the next
        /// incremental call can be merged into it when that point lies within the pack distance.
        /// </summary>
        [NonSerialized] 
        private StockSeriesPointCoordinates                 m_lastCoordinates;       
        /// <summary>
        /// First data index of the item last hit by IsPositionOver, or -1 when nothing was hit.
        /// Together with m_iOverLastIndex it gives the range of points packed into that item, which
        /// GetItemOnUserInteractiveDeviceLocation reads.
        /// </summary>
        [NonSerialized]
        internal int                                        m_iOverIndex = -1;       
        [NonSerialized]
        internal int                                        m_iOverLastIndex = -1;  
        #endregion

        #region Non-serialized internal fields
        /// <summary>
        /// Fill colors, highlight blending included, remembered by FormatDataPointsNormal in
        /// CandleStick style for drawing the stored candle coordinates.
        /// </summary>
        [NonSerialized]
        internal RendD.ColorRD                              m_colorCandleUp;       
        [NonSerialized]
        internal RendD.ColorRD                              m_colorCandleUpGradient;       
        [NonSerialized]
        internal RendD.ColorRD                              m_colorCandleDown;       
        [NonSerialized]
        internal RendD.ColorRD                              m_colorCandleDownGradient;       
        [NonSerialized]
        internal bool                                       m_bDataUpdated;       
        /// <summary>
        /// X value up to which MakeDrawingData has already produced items, kept separately for the
        /// normal and the shifted range. The next call skips data before it. FreeDrawData resets
        /// both values to double.MinValue.
        /// </summary>
        [NonSerialized]
        internal double                                     m_dLastDrawnX;       
        [NonSerialized]
        internal double                                     m_dLastDrawnXShifted;       
        /// <summary>
        /// Index of the first point handled by the latest MakeDrawingData call, one per range;
        /// FreeDrawData resets it to -1.
        /// </summary>
        [NonSerialized]
        internal int                                        m_iFirstDrawnIndex;       
        [NonSerialized]
        internal int                                        m_iFirstDrawnIndexShifted;       
        /// <summary>
        /// Cleared by MakeDrawingData when no point has been drawn yet in the range being built.
        /// </summary>
        [NonSerialized]
        internal bool                                       m_bDrawContinued;       
        [NonSerialized]
        internal float                                      m_fScrollOffset;       
        /// <summary>
        /// Guards the read of the segment coordinates in SolveCoordinatesOfSeries, while m_dataLock
        /// guards the point arrays and the drawing pass.
        /// </summary>
        [NonSerialized]
        private  object                                     m_drawDataLock          = new object();
        /// <summary>
        /// Draw data groups, one per axis segment, indexed by the group number from
        /// GetCurrentDrawingGroup, the same index used for m_listSegmentCoordinates and
        /// m_listCandleGroups.
        /// </summary>
        [NonSerialized]
        internal List<SegmentDrawDataGroup>                 m_listLineUpGroups      = new List<SegmentDrawDataGroup>();
        [NonSerialized]
        internal List<SegmentDrawDataGroup>                 m_listLineDownGroups    = new List<SegmentDrawDataGroup>();
        [NonSerialized]
        internal List<SegmentDrawDataGroup>                 m_listRectGroups        = new List<SegmentDrawDataGroup>();
        /// <summary>
        /// Draw data for the shifted range, filled when the format methods get a non-zero xData.
        /// These lists are not split by segment.
        /// </summary>
        [NonSerialized]
        internal List<RendE.DrawData>                       m_listLineUpShifted     = new List<RendE.DrawData>();
        [NonSerialized]
        internal List<RendE.DrawData>                       m_listLineDownShifted   = new List<RendE.DrawData>();
        [NonSerialized]
        internal List<RendE.DrawData>                       m_listRectShifted       = new List<RendE.DrawData>();
        /// <summary>
        /// Coordinate batches kept for candle drawing, one list of batches per segment group.
        /// </summary>
        [NonSerialized]
        internal List<List<StockSeriesPointCoordinates[]>>  m_listCandleGroups      = new List<List<StockSeriesPointCoordinates[]>>();
        [NonSerialized]
        internal List<StockSeriesPointCoordinates[]>        m_listCandleShifted     = new List<StockSeriesPointCoordinates[]>();
        /// <summary>
        /// Set to true by FormatDataPointsNormal and to false by FormatDataPointsCustom.
        /// IsPositionOver reads it to decide whether the per-item widths in m_aItemWidths apply.
        /// </summary>
        [NonSerialized]
        internal bool                                       m_bDefaultAppearance;
        /// <summary>
        /// Per-item values returned by CustomStockDataAppearance handlers, each batch appended
        /// after the previous ones. FreeDrawData sets them to null, so a full redraw starts new
        /// arrays.
        /// </summary>
        [NonSerialized]
        internal int[]                                      m_aItemWidths;
        [NonSerialized]
        internal int[]                                      m_aBarUpColors;
        [NonSerialized]
        internal int[]                                      m_aBarDownColors;
        [NonSerialized]
        internal int[]                                      m_aFillUpColors;
        [NonSerialized]
        internal int[]                                      m_aFillUpGradientColors;
        [NonSerialized]
        internal int[]                                      m_aFillDownColors;
        [NonSerialized]
        internal int[]                                      m_aFillDownGradientColors;
        /// <summary>
        /// Index of the last point consumed by MakeDrawingData for each range, or -1 when nothing
        /// has been drawn. DeletePointsBeforeX lowers it by the number of points it removes.
        /// </summary>
        [NonSerialized]
        internal int                                        m_iLastDrawnIndex       = -1;
        [NonSerialized]
        internal int                                        m_iLastDrawnIndexShifted = -1;
        /// <summary>
        /// Two refresh flags, index 0 for the normal range and 1 for the shifted range. AddPoints
        /// clears index 0 in sweeping mode when the scroll position is past the axis maximum, and
        /// FreeDrawData sets both.
        /// </summary>
        [NonSerialized]
        internal bool[]                                     m_aRefreshFlags   = new bool[]{true, true};
        [NonSerialized]
        internal double                                     m_dPreviousX   = double.MinValue;
        #endregion

        #region Internal fields not sensitive to serialization

        /// <summary>
        /// Event markers attached to this series. The SeriesEventMarkers setter and
        /// OnObjectAfterComponentCreation attach each non-null marker to the series, and
        /// FreeDrawData and Dispose pass through to them.
        /// </summary>
        internal List<Arction.WinForms.Charting.EventMarkers.SeriesEventMarker>              m_listSeriesEventMarkers = new List<Arction.WinForms.Charting.EventMarkers.SeriesEventMarker>();
        /// <summary>
        /// When set to PackX, MakeDrawingData merges points closer than the pack interval into one
        /// item, and DeletePointsBeforeX keeps whole the pack that spans its cut.
        /// </summary>
        internal StockSeriesPacking                     m_packing;
        /// <summary>
        /// Ascending candidate pack intervals. CalculateXPackInterval uses them when the measured
        /// item span is too large for axis rounding, choosing the first entry larger than the span.
        /// </summary>
        private static readonly double[]                m_aTimeRangesAsSeconds = new double[] {
                                                                           1.5768e+08
                                                                         , 3.1536e+08
                                                                         , 6.3072e+08
                                                                         , 7.884e+08
                                                                         , 1.5768e+09
                                                                         , 3.1536e+09
                                                                         , 3.942e+09
                                                                         , 4.7304e+09
                                                                         , 6.3072e+09
                                                                         , 7.884e+09
                                                                         , 1.5768e+10
                                                                         , 3.1536e+10
                                                                         , 3.942e+10
                                                                         , 4.7304e+10
                                                                         , 6.3072e+10
                                                                         , 7.884e+10
                                                                         , 1.5768e+11
                                                                         , 3.1536e+11
                                                                   };
        /// <summary>
        /// Set through ScrollModePointsKeepLevel, whose setter keeps it between 1 and 100.
        /// </summary>
        internal int                                    m_iScrollModePointsKeepLevel = 5;
        
        #endregion

        /// <summary>
        /// Constructs new StockSeries.
        /// </summary>
        public StockSeries()
        {
            // The field initializers supply the data and style defaults; Construct then creates
            // the fill, border and title objects.
            Construct();
        }

        /// <summary>
        /// Constructs new StockSeries.
        /// </summary>
        public StockSeries(Arction.WinForms.Charting.Views.ViewXY.ViewXY owner, Arction.WinForms.Charting.Axes.AxisX axisX, Arction.WinForms.Charting.Axes.AxisY axisY) : base(owner)
        {       
            // Resets the data, style, color and drawing-state fields to the same values the field
            // initializers give, before the axes and owner are assigned.
            m_aDataPoints = new StockSeriesData[0];
            m_aXValues = new double[0];
            m_strName = "Candle Stick Series";            
            m_iStickWidth = 2;
            m_iItemWidth = 9;
            m_style = StockStyle.OptimizedCandleStick;
            m_iScrollModePointsKeepLevel = 5;
            m_colorStickUp = RendD.ColorRD.Green;
            m_colorStickDown = RendD.ColorRD.Red;
            m_iItemGap = 2;

            m_dLimitX = double.PositiveInfinity;
            
            m_listSegmentCoordinates = new List<List<StockSeriesPointCoordinates>>();

            m_iOverIndex = -1;
            m_iOverLastIndex = -1;
            m_drawDataLock = new object();
            m_listLineUpGroups = new List<SegmentDrawDataGroup>();
            m_listLineDownGroups = new List<SegmentDrawDataGroup>();
            m_listRectGroups = new List<SegmentDrawDataGroup>();
            m_listLineUpShifted = new List<RendE.DrawData>();
            m_listLineDownShifted = new List<RendE.DrawData>();
            m_listRectShifted = new List<RendE.DrawData>();
            m_listCandleGroups = new List<List<StockSeriesPointCoordinates[]>>();
            m_listCandleShifted = new List<StockSeriesPointCoordinates[]>();

            m_iLastDrawnIndex = -1;
            m_iLastDrawnIndexShifted = -1;
            m_aRefreshFlags = new bool[]{true, true};
            m_dPreviousX = double.MinValue;
            
            m_listSeriesEventMarkers = new List<Arction.WinForms.Charting.EventMarkers.SeriesEventMarker>();
            m_AxisY = axisY;            
            m_AxisX = axisX;                       
            AssignOwner(owner);

            Construct();
        }

        /// <summary>
        /// Initializes the colors, fills, border and title.
        /// </summary>
        protected override void Construct()
        {
            // The base class initializes first; the stick colors, fills, border and title of this
            // series are set after it.
            base.Construct();

            // Stick colors are set before the fills are created, because SetFillUp and SetFillDown
            // derive the body colors from them. Lime replaces the Green given by the field
            // initializer and the constructor.
            m_colorStickUp = RendD.ColorRD.Lime;
            m_colorStickDown = RendD.ColorRD.Red;

            // Going through the UI setters stores both the System.Drawing.Color used by the
            // properties and serialization and the ColorRD copy used for rendering.
            SetColorStickUpUI(ExtensionsClass.ToColor(m_colorStickUp));
            SetColorStickDownUI(ExtensionsClass.ToColor(m_colorStickDown));
            SetFillUp();
            SetFillDown();
            SetFillBorder();
            SetTitle();
        }
        private void SetFillUp()
        {
            // Builds the default rising-body fill. Its main color is the up stick color. Its
            // gradient color is that stick color blended 50 toward black and given alpha 150,
            // drawn as a cylindrical gradient with direction 0.
            m_fillUp = new Fill(this);                               
            ChartTool.SetColorProperties
                (   ref m_fillUp.m_colorUI
                    , (System.Drawing.Color)m_colorStickUp
                ,   ref m_fillUp.m_color
                    );            
            ChartTool.SetColorProperties
                (   ref m_fillUp.m_colorGradientUI
                    , (System.Drawing.Color)RendD.ColorRD.FromArgb(150, m_colorStickUp.CalculateGradient(RendD.ColorRD.Black, 50))
                ,   ref m_fillUp.m_colorGradient
                   );
              m_fillUp.m_enumGradientFillType = GradientFill.Cylindrical;
              m_fillUp.m_dGradientDirection = 0;
        }
        private void SetFillDown()
        { 
              // Same construction as SetFillUp, using the down stick color.
              m_fillDown = new Fill(this);
              ChartTool.SetColorProperties
                  (   ref m_fillDown.m_colorUI
                      , (System.Drawing.Color)m_colorStickDown
                  ,   ref m_fillDown.m_color
                      );            
              ChartTool.SetColorProperties
                  (   ref m_fillDown.m_colorGradientUI
                      , (System.Drawing.Color)RendD.ColorRD.FromArgb(150, m_colorStickDown.CalculateGradient(RendD.ColorRD.Black, 50))
                  ,   ref m_fillDown.m_colorGradient
                      );
              m_fillDown.m_enumGradientFillType = GradientFill.Cylindrical;
              m_fillDown.m_dGradientDirection = 0;
        }
        private void SetFillBorder()
        {
            m_border = new Border(this);
        }
        private void SetTitle()
        {
            m_title = new Arction.WinForms.Charting.Titles.SeriesTitle(this);                                                                
        }

        /// <summary>
        /// Keeps the serialized System.Drawing.Color and its render ColorRD equal; every stick
        /// color change made in this class goes through here.
        /// </summary>
        private void SetColorStickUpUI(System.Drawing.Color color)
        {
            m_colorStickUpUI = color;
            m_colorStickUp = m_colorStickUpUI.ToColorRD();
        }
        private void SetColorStickDownUI(System.Drawing.Color color)
        {
            m_colorStickDownUI = color;
            m_colorStickDown = m_colorStickDownUI.ToColorRD();
        }

        /// <summary>
        /// Releases the fills, border, title and event markers.
        /// </summary>
        /// <param name="disposing"></param>
        protected override void Dispose(bool disposing)
        {
            // Children are disposed only when disposing is true. The references are cleared in
            // both cases before the base class runs.
            if(disposing)
            {
                if(m_title != null)
                    m_title.Dispose();
                
                if(m_fillDown != null)
                    m_fillDown.Dispose();

                if(m_fillUp != null)
                    m_fillUp.Dispose();

                if(m_border != null)
                    m_border.Dispose();

                if(m_fillDownTemp != null)
                    m_fillDownTemp.Dispose();
                
                if(m_fillUpTemp != null)
                    m_fillUpTemp.Dispose();

                if(m_listSeriesEventMarkers != null)
                    m_listSeriesEventMarkers.DisposeList();
            }

            m_border = null;
            m_fillDownTemp = null;
            m_fillUpTemp = null;
            m_title = null;
            m_fillDown=null; 
            m_fillUp=null;

            base.Dispose (disposing);
        }

        #region Property setters
        /// <summary>
        /// Disposes the current title, adopts the new one and attaches it to this series. A null
        /// title recreates a default one, so GetLegendBoxData and GetLegendBoxColor always find a
        /// title.
        /// </summary>
        private void SetTitle(Arction.WinForms.Charting.Titles.SeriesTitle title)
        {
            if(m_title!=null)
                m_title.Dispose();
              m_title = title;
              if(m_title != null)
                  m_title.OnObjectAfterComponentCreation(this);
                else
                  SetTitle();
        }
        private void SetFillUp(Fill fill)
        {
            // Assigning the fill already in use returns here; otherwise that fill would be
            // disposed and then adopted.
            if (m_fillUp == fill)
                return;
            
            if(m_fillUp!=null)
                m_fillUp.Dispose();
              // A null fill recreates the default one. FormatDataPointsNormal and
              // GenerateColorPalettesForStockSeries read m_fillUp without a null check.
              m_fillUp = fill;
              if(m_fillUp != null)
                  m_fillUp.OnObjectAfterComponentCreation(this);
                else
                  SetFillUp();
        }
        private void SetFillDown(Fill fill)
        {
              if (m_fillDown == fill)
                  return;

            if (m_fillDown != null)
                    m_fillDown.Dispose();
              m_fillDown = fill;
              if(m_fillDown != null)
                  m_fillDown.OnObjectAfterComponentCreation(this);
              else
                  SetFillDown();
        }       
        private void SetFillBorder(Border border)
        {
            // Attaches the new border to this series; a null border recreates a default one.
            m_border = border;
            if(m_border != null)
                m_border.OnObjectAfterComponentCreation(this);
            else
                SetFillBorder();
        }
        #endregion

        /// <summary>
        /// Replaces all data with the given array, null included, and rebuilds the X value array
        /// from each Date. The point count becomes the full array length, so every element counts
        /// as a point and the next AddPoints call reallocates.
        /// </summary>
        private void SetDataPoints(StockSeriesData[] data)
        {
            int old = (data != null ? data.Length : 0);
            lock (m_dataLock)
            {
                m_aDataPoints = data;
                if (m_aDataPoints != null)
                {
                    m_aXValues = new double[m_aDataPoints.Length];
                    for (int i = 0; i < m_aDataPoints.Length; i++)
                    {
                        // The conversion goes through m_AxisX, so an X axis must be assigned
                        // before data is set.
                        m_aXValues[i] = m_AxisX.DateTimeToAxisValue(m_aDataPoints[i].Date);
                    }
                }
                else
                {
                    m_aXValues = null;
                }

                // The X range statistics are updated only when the owner chart is alive and an X
                // axis exists; otherwise StatDataValid keeps its previous value.
                m_iPointCount = old;
                //prepare statistics 
                m_stat.PointCount = old;
                if ((old > 0) && ExtensionsClass.IsChartAlive(m_Owner, false) && (m_AxisX != null))
                {
                    m_stat.XMin = m_aXValues[0];
                    m_stat.XMax = m_aXValues[old - 1];
                    m_stat.StatDataValid = true;
                }
            }
        }

        #region AddPoints
        /// <summary>
        /// Add Points to the series
        /// </summary>
        /// <param name="points">
        /// <para>Array of StockSeriesData data type.</para>
        /// <para>Every array item represents one candle stick, which is built from values: Date, Open, High, Low, Close, Volume and Transaction.</para>
        /// </param>
        /// <param name="invalidateChart">True to invalidate chart.</param>
        public int AddPoints(StockSeriesData[] points, bool invalidateChart)
        {
            // With nothing to add, the current count is returned unchanged and no notification is
            // sent.
            if(points == null || points.Length == 0)
                return m_iPointCount;
            
            lock(m_dataLock)
            {
                // Null arrays, for example after DataPoints was set to null, are replaced with
                // empty ones so the copies below have a source.
                if(m_aDataPoints == null || m_aXValues == null)
                {
                    m_aDataPoints = new StockSeriesData[0];
                    m_aXValues = new double[0];
                }

                if(m_iPointCount + points.Length > m_aDataPoints.Length)
                {//resize buffer if needed

                    // The buffer grows to one and a half times the needed size, leaving room for
                    // later calls to take the cheaper in-place path. For example, 100 stored
                    // points plus 20 new ones allocate 6 * 120 / 4 = 180 slots.
                    int newDataPointsLength =  (int) (6 * (m_iPointCount + points.Length) / 4.0);
                    StockSeriesData[] newDataPoints = null;
                    double[] newDataPointsX = null; 
                    try
                    {
                        newDataPoints = new StockSeriesData[newDataPointsLength];
                        newDataPointsX = new double[newDataPointsLength];
                    }
                    catch(OutOfMemoryException)
                    {
                        // A failed allocation triggers one garbage collection and one retry. If
                        // the retry also fails, the error is logged to a live chart, the data is
                        // left unchanged and the old count is returned.
                        GC.Collect();
                        try
                        {
                            newDataPoints = new StockSeriesData[newDataPointsLength];
                            newDataPointsX = new double[newDataPointsLength];
                        }
                        catch (OutOfMemoryException ex)
                        {
                            if(ExtensionsClass.IsChartAlive(m_Owner, false))
                                m_Owner.LogMessage(MessageSeverity.RecoverableError, MessageType.MemoryAllocationError, this, "OutOfMemoryException while trying to allocate buffer for the data. When uploading large data sets, point skipping feature is recommended", ex.StackTrace, false, ex);                           
                            return m_iPointCount;
                        }
                    }
                    
                    // Only the used part of the old arrays is copied. The new points follow it,
                    // and only their X values are converted from Date.
                    Array.Copy(m_aDataPoints, newDataPoints, m_iPointCount);
                    Array.Copy(points, 0, newDataPoints, m_iPointCount, points.Length);
                    m_aDataPoints = newDataPoints;

                    Array.Copy(m_aXValues, newDataPointsX, m_iPointCount);

                    for(int i = m_iPointCount; i < (m_iPointCount + points.Length); i++)
                        newDataPointsX[i] = m_AxisX.DateTimeToAxisValue(m_aDataPoints[i].Date);

                    m_aXValues = newDataPointsX;
                }
                else
                { //fill rest of the buffer                                      
                    // With enough spare capacity, the points are copied into it and only their X
                    // values are converted.
                    Array.Copy(points, 0, m_aDataPoints, m_iPointCount, points.Length);
                    
                    for(int i = 0; i < points.Length; i++)
                        m_aXValues[i + m_iPointCount] = m_AxisX.DateTimeToAxisValue(points[i].Date);
                }

                m_iPointCount += points.Length;
                m_stat.PointCount = m_iPointCount;

                // The X range statistics take the first and last stored values, which relies on
                // the chronological order MakeDrawingData enforces.
                if((m_iPointCount > 0) && ExtensionsClass.IsChartAlive(m_Owner, false) && (m_AxisX != null))
                {//update statistics
                    m_stat.XMin = m_aXValues[0];
                    m_stat.XMax = m_aXValues[m_iPointCount - 1];
                    m_stat.StatDataValid = true;
                }
            }

            // In sweeping scroll mode with the scroll position past the axis maximum, the
            // normal-range refresh flag is cleared; in every other case both flags end up set.
            bool triggerprocess = false;
            if(ExtensionsClass.IsChartAlive(m_Owner, false) && (m_AxisX!=null))
                triggerprocess = (m_AxisX.m_enumScrollMode==XAxisScrollMode.Sweeping ) && (m_AxisX.m_dScrollPos > m_AxisX.m_dMaximum);
            m_aRefreshFlags[0] = !triggerprocess;
            m_aRefreshFlags[1] = true;
            
            // Without invalidateChart the data is stored, but no change notification is sent.
            if(invalidateChart)
                NotifyChanged(this, this, 0u, "");
            return m_iPointCount;
        }
        #endregion
        #region Rendering
        /// <summary>
        /// Solves the item coordinates of the visible data.
        /// </summary>
        /// <param name="firstValue">First visible X value.</param>
        /// <param name="lastValue">Last visible X value.</param>
        /// <param name="graphRight">Right edge of the graph in pixels.</param>
        /// <param name="graphLeft">Left edge of the graph in pixels.</param>
        /// <param name="graphRightMargin">Margin subtracted from the right edge.</param>
        /// <param name="rangeIndex">0 for the normal range, 1 for the shifted range.</param>
        /// <param name="skippingDistance">X value before which data is skipped.</param>
        /// <param name="dataPackCount">Count of points to start before the first visible point.</param>
        /// <param name="xShift">Offset added to X values.</param>
        /// <returns>Item coordinates, or null.</returns>
        internal unsafe RendD.StockSeriesPointCoordinates[] MakeDrawingData(double firstValue, double lastValue, int graphRight, int graphLeft, int graphRightMargin, int rangeIndex, double skippingDistance, int dataPackCount, double xShift)
        {
            // Produces one item per drawn point, or per pack of points, starting after what the
            // previous call for the same range already drew. It returns null when the axes, owner
            // or data are missing, or when no data lies at or after the skipping point.
            if(m_AxisY == null || m_AxisX == null || m_Owner == null || m_iPointCount < 1)
                return null;

            float graphTop, graphHeight;             
            // graphTop and graphHeight give the Y axis segment in pixels; SolveYCoordinate uses
            // them to map values to rows.
            m_AxisY.GetGraphSegmentTopAndHeight(out graphTop, out graphHeight);
            
            double DistanceBetweenGridLines = 1;  
            double Yscalefactor = 1;  

            bool xAxisIsReversed   = m_AxisX.m_bReversed;            
            bool yAxisIsReversed   = m_AxisY.m_bReversed;            

            // Positions on a reversed X axis are measured from the right edge, which loses one
            // pixel here.
            double localXPos = graphLeft;
            double localXRight = graphRight - graphRightMargin;
            if(xAxisIsReversed)
                localXRight--;

            double localXPlotAreaWidth = graphRight - localXPos - graphRightMargin;

            double minValue = m_AxisY.m_dMinimum;
            double maxValue = m_AxisY.m_dMaximum;

            bool bLogAxis = m_AxisY.m_scaleType == ScaleType.Logarithmic;
            bool bLogX = m_AxisX.m_scaleType == ScaleType.Logarithmic;

            // Positions on a log-scale X axis are measured between the logarithms of both ends of
            // the visible range.
            double distanceToStartValue = m_AxisX.LogOf(firstValue);
            double distanceToStartValue2 = m_AxisX.LogOf(lastValue);

            //Convert to unit distance calculation ahead of time for faster performance
            if((lastValue - firstValue) != 0)
                DistanceBetweenGridLines = (graphRight - 1 - graphLeft - graphRightMargin) / (lastValue - firstValue);

            if((maxValue - minValue) != 0)
                Yscalefactor = (graphHeight - 1f) / (maxValue - minValue);

            bool bIgnoreSkippingDistance = false;
            // When the normal range is active on an axis with a segment layout, the current
            // segment's rectangle, pixel scale and value range replace the arguments, and the
            // already-drawn checks below are skipped.
            if(rangeIndex == 0 && m_AxisX.IsRangeActive(rangeIndex) && m_AxisX.m_currentSegment != null && m_AxisX.m_segmentLayout != null)
            {
                localXPos = m_AxisX.m_currentSegment.m_rectArea.Left;
                localXRight = m_AxisX.m_currentSegment.m_rectArea.Right;
                DistanceBetweenGridLines = m_AxisX.m_segmentLayout.m_scale.m_dPixelsPerValue;
                localXPlotAreaWidth = m_AxisX.m_currentSegment.m_rectArea.Width;
                firstValue = m_AxisX.m_currentSegment.m_dMinimum;
                lastValue = m_AxisX.m_currentSegment.m_dMaximum;
                bIgnoreSkippingDistance = true;
            }

            int dataPos = 0;
            StockSeriesPointCoordinates[] cs = null;
            lock (m_dataLock)
            {
                // If the last point lies before both the first visible value and the skipping
                // distance, nothing is visible.
                double lastX = m_aXValues[m_iPointCount - 1];
                double usedskippingDistance = Math.Max(firstValue, skippingDistance);
                if (lastX < usedskippingDistance)
                    return null;

                // The skipping point also moves up to what this range already drew, so successive
                // calls only add new points.
                if (rangeIndex == 0)
                    usedskippingDistance = Math.Max(usedskippingDistance, m_dLastDrawnX);
                else
                    usedskippingDistance = Math.Max(usedskippingDistance, m_dLastDrawnXShifted);

                // A last drawn index of -1 plus 1 gives 0 when nothing has been drawn yet. The
                // search then starts at the beginning and the continuation flag is cleared.
                int previousFirstVisibleIndex = m_iLastDrawnIndex + 1;
                if (rangeIndex == 1)
                    previousFirstVisibleIndex = m_iLastDrawnIndexShifted + 1;

                if (previousFirstVisibleIndex == 0)
                    m_bDrawContinued = false;

                // XValueToIndex returns the last point whose X is below the skipping value.
                // Stepping back by dataPackCount, never below 0, includes some earlier points:
                // position 7 with 3 gives 4, and position 2 with 3 gives 0.
                dataPos = XValueToIndex(usedskippingDistance, previousFirstVisibleIndex);
                dataPos -= Math.Min(dataPos, dataPackCount);
            
                // Outside segment mode, points already drawn for this range are never produced
                // again.
                if(!bIgnoreSkippingDistance)
                {
                    if (rangeIndex == 0)
                    {
                        if (dataPos <= m_iLastDrawnIndex)
                            dataPos = m_iLastDrawnIndex + 1;
                    }
                    else if (dataPos <= m_iLastDrawnIndexShifted)
                        dataPos = m_iLastDrawnIndexShifted + 1;
                }

                // A negative position means no starting point was found, so nothing is drawn.
                if(dataPos < 0)
                    return null;

                if(rangeIndex == 1)
                    m_iFirstDrawnIndexShifted = dataPos;
                else
                    m_iFirstDrawnIndex = dataPos;

                if(dataPos <= m_iPointCount - 1)
                {
                    m_stat.XMin = m_aXValues[0];
                    m_stat.VisibleXMin = m_aXValues[dataPos];
                }
            
                int drawnCount = 0;
                if(m_iPointCount > 0)
                {               
                    m_stat.XMax = m_aXValues[m_iPointCount - 1];
                    m_stat.VisibleXMax = m_aXValues[m_iPointCount - 1];
                    m_stat.StatDataValid = true;
                }
                else
                    m_stat.StatDataValid = false;

                // The visible Y extremes start from the values kept in the statistics, so the
                // range widens over incremental calls. FreeDrawData resets them to double.MaxValue
                // and double.MinValue.
                double localYMin = double.MaxValue;
                double localYMax = double.MinValue; 

                if(m_stat.StatDataValid)
                {
                    localYMin = m_stat.VisibleYMin;
                    localYMax = m_stat.VisibleYMax;
                }

                // Both ends of the range are registered with the X axis; the order of the two
                // calls depends on whether the axis is reversed.
                if(m_AxisX.m_bReversed)
                {
                    m_AxisX.RegisterValueRange(firstValue, firstValue, lastValue);
                    m_AxisX.RegisterValueRange(lastValue, firstValue, lastValue);
                }
                else
                {
                    m_AxisX.RegisterValueRange(lastValue, firstValue, lastValue);
                    m_AxisX.RegisterValueRange(firstValue, firstValue, lastValue);
                }

                int dataPointCount = 0;
                double XValue = 0;
                float halfitemwidth = m_iItemWidth / 2f;
                bool maxX = false;
                float xCoordFloat = 0f;
                DateTime datapointtime;
                double packDistance;

                // With packing, drawing restarts at the pack-aligned start time. The start then
                // walks back while consecutive points are within the pack distance, so the run
                // containing the start is not split. Outside segment mode, all previous draw data
                // is freed first.
                if(m_packing == StockSeriesPacking.PackX)
                {
                    packDistance = CalculateXPackInterval(firstValue, lastValue, out datapointtime);
                    dataPos = XValueToIndex(m_AxisX.DateTimeToAxisValue(datapointtime), previousFirstVisibleIndex);
                    for (; 0 < dataPos && (m_aXValues[dataPos] - m_aXValues[dataPos - 1]) <= packDistance; dataPos--)
                    { }

                    if(!bIgnoreSkippingDistance)
                        FreeDrawData();
                }
                else
                    packDistance = 0;

                // Room for every remaining point plus one, because the write pointer advances one
                // slot past the last written item. The array is trimmed to the real count at the
                // end.
                int vcount = (m_iPointCount - dataPos + 1);
                if(vcount < 0)
                    vcount *= -1;
                cs = new StockSeriesPointCoordinates[vcount];
                // This call rebuilds the coordinate list of the current segment group, so the
                // group's earlier items are cleared first.
                int sc = GetCurrentDrawingGroup();
                m_listSegmentCoordinates[sc].Clear();

                if(dataPos >= m_aDataPoints.Length)
                    return null;
            
                datapointtime = m_aDataPoints[dataPos].Date;

                // Coordinates are written through a pinned pointer. ctr2 always points at the next
                // free slot, and CPrevious at the last written item, which packing then updates in
                // place.
                fixed(StockSeriesPointCoordinates *cs2 = &cs[0])
                {
                    StockSeriesPointCoordinates *ctr2 = cs2;

                    // In the normal range, the previous call's last item may end at or before the
                    // start point with the gap to it within the pack distance. The first point is
                    // then merged into that item instead of opening a new one. Without packing the
                    // distance is 0, so only a point at the same X is merged.
                    bool addz = true;
                    if(rangeIndex == 0 && 0 < dataPos && m_lastCoordinates.LastIndex <= dataPos
                        && (m_aXValues[dataPos] - m_aXValues[m_lastCoordinates.LastIndex]) <= packDistance)
                        addz = false;

                    int dataIndex = dataPos;
                
                    double L = double.MaxValue;
                    double H = double.MinValue;
                
                    float prevY = float.MinValue;
                    // L holds the open of the latest new item and H the latest close, both
                    // starting from the point before dataPos. A packed item therefore counts as
                    // rising when its last close exceeds its first open.
                    if(0 < dataIndex)
                    {
                        L = m_aDataPoints[dataIndex - 1].Open;
                        H = m_aDataPoints[dataIndex - 1].Close;
                    }
                    StockSeriesPointCoordinates *CPrevious = null;
                    double PreviousPackedXPoint = 0;
                    if(m_packing == StockSeriesPacking.PackX)
                        PreviousPackedXPoint = m_AxisX.DateTimeToAxisValue(datapointtime);

                    // The chronological check starts from the point before dataPos, so the order
                    // is also enforced across the boundary between calls.
                    double PreviousXValue = (0 < dataIndex) ? m_aXValues[dataIndex - 1] : m_aXValues[dataIndex];

                    for(; dataIndex < m_iPointCount; dataIndex++)
                    {
                        StockSeriesData dataDraw = m_aDataPoints[dataIndex];

                        dataPointCount++;         
                        XValue = m_aXValues[dataIndex];
                        // Points must not go backwards in X; a decrease throws
                        // InvalidDataException naming the offending index.
                        if(XValue < PreviousXValue)
                            throw new InvalidDataException(string.Format("Data must be in chronological order. Invalid data point at index {0}.", dataIndex));

                        PreviousXValue = XValue;

                        // xShift moves items into the shifted range; the chronological check above
                        // uses the unshifted value.
                        XValue += xShift;

                        if(bLogX)
                        {
                            if(xAxisIsReversed)
                                xCoordFloat = (float)(localXRight - (m_AxisX.LogOf(XValue) - distanceToStartValue) * (localXPlotAreaWidth - 1) / (distanceToStartValue2 - distanceToStartValue));
                            else
                                xCoordFloat = (float)(localXPos + (m_AxisX.LogOf(XValue) - distanceToStartValue) * (localXPlotAreaWidth - 1) / (distanceToStartValue2 - distanceToStartValue));
                        }
                        else if(xAxisIsReversed)
                            xCoordFloat = (float)(localXRight - (XValue - firstValue) * DistanceBetweenGridLines);
                        else
                            xCoordFloat = (float)(localXPos + (XValue - firstValue) * DistanceBetweenGridLines);

                        // Snaps the item's left edge to a whole pixel while X stays at the item's
                        // centre. With item width 9, half is 4.5, so 100.3 becomes round(95.8) +
                        // 4.5 = 100.5 and the body spans 96 to 105.
                        xCoordFloat = MathRoutines.RoundToInt(xCoordFloat - halfitemwidth) + halfitemwidth; 

                        // The loop stops once the previous point lies beyond the visible end plus
                        // the pack distance, or this item would start outside the chart. The
                        // previous point's X then becomes the visible maximum and the resume point
                        // for the next call.
                        if(dataIndex > 0)
                        {
                            double cc = m_aXValues[dataIndex - 1];
                            if(lastValue + packDistance < cc)
                            {
                                m_stat.VisibleXMax = cc;
                                if(rangeIndex == 0)
                                    m_dLastDrawnX = cc;
                                else
                                    m_dLastDrawnXShifted = cc;
                                maxX = true;
                                break;
                            }

                            bool outOfView;
                            if(m_AxisX.m_bReversed)
                                outOfView = xCoordFloat + halfitemwidth < m_Owner.m_viewXY.m_iMarginLeft;
                            else
                                outOfView = m_Owner.m_iChartWidth + m_Owner.m_viewXY.m_iMarginLeft < xCoordFloat - halfitemwidth;

                            if(outOfView)
                            {
                                cc = m_aXValues[dataIndex - 1];
                                m_stat.VisibleXMax = cc;
                                if(rangeIndex == 0)
                                    m_dLastDrawnX = cc;
                                else
                                    m_dLastDrawnXShifted = cc;
                                maxX = true;
                                break;
                            }
                        }

                        float yOpen  = SolveYCoordinate(graphTop, graphHeight, Yscalefactor, minValue, yAxisIsReversed, bLogAxis, dataDraw.Open);
                        float yClose = SolveYCoordinate(graphTop, graphHeight, Yscalefactor, minValue, yAxisIsReversed, bLogAxis, dataDraw.Close);
                        float yLow   = SolveYCoordinate(graphTop, graphHeight, Yscalefactor, minValue, yAxisIsReversed, bLogAxis, dataDraw.Low);
                        float yHigh  = SolveYCoordinate(graphTop, graphHeight, Yscalefactor, minValue, yAxisIsReversed, bLogAxis, dataDraw.High);
                    
                        // The visible Y range follows the highs and lows of every point reaching
                        // this stage, merged pack members included.
                        if(localYMax < dataDraw.High)
                            localYMax = dataDraw.High;
                        if(dataDraw.Low < localYMin)
                            localYMin = dataDraw.Low;

                        // A body thinner than one pixel gets a height of one, by moving the close
                        // pixel one row below the open.
                        if(Math.Abs(yOpen - yClose) < 1f)
                            yClose = yOpen + 1f;

                        // Inside a pack the point is folded into the previous item. The wicks
                        // widen to the extreme low and high pixels, with the comparison flipped on
                        // a reversed Y axis, and the body runs from the pack's first open pixel to
                        // this close. LastIndex records this point, both stored copies of the item
                        // are replaced, and no new slot is used.
                        if(m_packing == StockSeriesPacking.PackX && dataPos < dataIndex)
                        {
                            if(XValue < PreviousPackedXPoint + packDistance)
                            {
                                if(yAxisIsReversed)
                                {
                                    if(CPrevious->Low.Y < yLow)
                                        yLow = CPrevious->Low.Y;
                                    if(yHigh < CPrevious->High.Y)
                                        yHigh = CPrevious->High.Y;
                                }
                                else
                                {
                                    if(yLow < CPrevious->Low.Y)
                                        yLow = CPrevious->Low.Y;
                                    if(CPrevious->High.Y < yHigh)
                                        yHigh = CPrevious->High.Y;
                                }
                                CPrevious->Low.Y = yLow;
                                CPrevious->High.Y = yHigh;
                                float nextY = yClose < prevY ? yClose : prevY;
                                float nextHegt = yClose - prevY;
                                if(nextHegt < 0)
                                    nextHegt = -nextHegt;
                                H = dataDraw.Close;
                                CPrevious->Range.Y = nextY;
                                CPrevious->Range.Height = nextHegt;
                                CPrevious->CloseAboveOpen = L < H;
                                CPrevious->LastIndex = dataIndex;
                                m_lastCoordinates = *CPrevious;
                                m_listSegmentCoordinates[sc][drawnCount - 1] = *CPrevious;
                                continue;
                            }
                            // A point beyond the pack interval opens a new pack, measured from its
                            // own X.
                            PreviousPackedXPoint = XValue;
                        }

                        // A new item: the body rectangle spans the open and close pixels at the
                        // item width, and Low and High hold the wick ends at the centre X.
                        if(addz)
                        {
                            ctr2->Index = dataIndex;
                            ctr2->LastIndex = dataIndex;
                            ctr2->CloseAboveOpen = dataDraw.Open < dataDraw.Close;
                            ctr2->Range = new RendD.RectangleRD(xCoordFloat - halfitemwidth, (yOpen < yClose) ? yOpen : yClose, m_iItemWidth, Math.Abs(yOpen - yClose));
                            ctr2->Low = new RendD.PointFloat(xCoordFloat, yLow);
                            ctr2->High = new RendD.PointFloat(xCoordFloat, yHigh);
                            ctr2->Transaction = dataDraw.Transaction;
                            ctr2->Volume = dataDraw.Volume;
                        }
                        else 
                        {
                            *ctr2 = m_lastCoordinates;
                            // The point merges into the previous call's last item. The body and
                            // wick widen to include this point, the item moves to this point's X,
                            // and its direction compares the open of that item's last point with
                            // this close. addz then turns true, so only the first point of a call
                            // can merge this way.
                            ctr2->LastIndex = dataIndex;
                            ctr2->CloseAboveOpen = m_aDataPoints[m_lastCoordinates.LastIndex].Open < dataDraw.Close;
                            float ctopR = m_lastCoordinates.Range.Top;
                            float cbottomR = m_lastCoordinates.Range.Bottom;
                            if(yOpen < yClose)
                            {
                                if(yOpen < ctopR)
                                    ctopR = yOpen;
                                if(cbottomR < yClose)
                                    cbottomR = yClose;
                            }
                            else
                            {
                                if(yClose < ctopR)
                                    ctopR = yClose;
                                if(cbottomR < yOpen)
                                    cbottomR = yOpen;
                            }
                            ctr2->Range = new RendD.RectangleRD(xCoordFloat - halfitemwidth, ctopR, m_iItemWidth, cbottomR - ctopR);
                            float ctopL = m_lastCoordinates.Low.Y;
                            float cbottomL = m_lastCoordinates.High.Y;
                            if(yAxisIsReversed)
                            {
                                if(yLow < ctopL)
                                    ctopL = yLow;
                                if(cbottomL < yHigh)
                                    cbottomL = yHigh;
                            }
                            else
                            {
                                if(ctopL < yLow)
                                    ctopL = yLow;
                                if(yHigh < cbottomL)
                                    cbottomL = yHigh;
                            }
                            ctr2->Low = new RendD.PointFloat(xCoordFloat, ctopL);
                            ctr2->High = new RendD.PointFloat(xCoordFloat, cbottomL);
                            ctr2->Transaction = dataDraw.Transaction;
                            ctr2->Volume = dataDraw.Volume;
                            addz = true;
                        }
                        // Each finished item is also appended to the segment list that hit testing
                        // and the data cursor search.
                        m_listSegmentCoordinates[sc].Add(*ctr2);
                        CPrevious = ctr2;
                        m_lastCoordinates = *ctr2;
                        drawnCount++;
                        ctr2 = &cs2[drawnCount]; 
                        L = dataDraw.Open;
                        H = dataDraw.Close;
                        prevY = yOpen;
                    }

                    // Records the last consumed point; after an early stop this is the point
                    // before the one that ended the loop.
                    if(rangeIndex == 0)
                        m_iLastDrawnIndex = dataIndex - 1;
                    else
                        m_iLastDrawnIndexShifted = dataIndex - 1;
                }

                // If the loop ran to the end of the data, the range counts as drawn up to the last
                // stored X.
                if(m_iPointCount > 0 && !maxX)
                {
                    if(rangeIndex == 0)
                        m_dLastDrawnX = lastX;
                    else
                        m_dLastDrawnXShifted = lastX;
                }

                m_stat.VisibleYMax = localYMax;
                m_stat.VisibleYMin = localYMin;
                m_stat.VisiblePointCount = dataPointCount;
                m_stat.StatDataValid = true;
            
                // Trims the array to the items actually written, which is fewer than the points
                // when packing or merging happened.
                Array.Resize(ref cs, drawnCount);
            }
            return cs;
        }
        #endregion
        /// <summary>
        /// Solves the X interval used in packing, and the start time of the packed items.
        /// </summary>
        private double CalculateXPackInterval(double minsample, double maxsample, out DateTime packStart)
        {
            double[] xvalue;

            // X span of one item slot: the value distance between pixel 0 and the item width plus
            // the gap, for example 9 + 2 = 11 pixels. The span is made positive for reversed axes.
            m_AxisX.CoordsToValues(new int[2] { 0, m_iItemWidth + m_iItemGap }, out xvalue, false);
            double xvalue12 = xvalue[1] - xvalue[0];
            if (xvalue12 < 0)
                xvalue12 = -xvalue12;        
            double xpackvalue = double.NaN;
            bool match = false;
            // Spans below this threshold are rounded by the axis to a time interval; larger spans
            // take the first table entry above them. If no entry is larger, the raw span is
            // returned and the start time is not aligned.
            if (xvalue12 < 3.1536e+07)
            {
                xpackvalue = m_AxisX.RoundToTimeInterval(xvalue12);
                match = true;
            }
            else for (int i = 0; i < m_aTimeRangesAsSeconds.Length; i++)
            {
                if (xvalue12 < m_aTimeRangesAsSeconds[i])
                {
                    xpackvalue = m_aTimeRangesAsSeconds[i];
                    match = true;
                    break;
                }
            }
            if (match)
            {
                // Aligns the pack start. Half an interval is subtracted from the first visible
                // time, then the ticks are floored to a multiple of the interval; 10e6 is ten
                // million, the number of DateTime ticks in a second. With a 10-second interval
                // (1e8 ticks), 1,234,567,890 ticks become 1,184,567,890 and then 1,100,000,000.
                packStart = m_AxisX.AxisValueToDateTime(minsample);
                long ticks = packStart.Ticks - (long)(xpackvalue * 10e6 / 2);
                ticks -= ticks % ((long)(xpackvalue * 10e6));
                packStart = new System.DateTime(ticks);
                return xpackvalue;
            }
            packStart = m_AxisX.AxisValueToDateTime(minsample);
            return xvalue12;
        }

        private float SolveYCoordinate(float graphTop, float graphHeight, double scaleFactor, double minValue, bool reversed, bool logarithmic, double value)
        {
            // Maps a value to a pixel row; on a normal axis the minimum sits on the bottom row,
            // top + height - 1. For example, top 20, height 401 and range 0 to 100 (scale 4) put
            // 25 at 20 + 400 - 100 = 320, or at 20 + 100 = 120 when reversed. Log axes use the
            // axis's log minimum and maximum instead of the scale factor.
            float y = 0f;
            if(logarithmic)
            {
                if(reversed)
                    y = graphTop + (float)((m_AxisY.LogOf(value) - m_AxisY.m_dLogMinimum) * (graphHeight - 1d) / (m_AxisY.m_dLogMaximum - m_AxisY.m_dLogMinimum));
                else
                    y = graphTop + graphHeight - 1f - (float)((m_AxisY.LogOf(value) - m_AxisY.m_dLogMinimum) * (graphHeight - 1d) / (m_AxisY.m_dLogMaximum - m_AxisY.m_dLogMinimum));
            }
            else if(reversed)
                y = graphTop - (float)((value - minValue) * -scaleFactor);
            else
                y = graphTop + graphHeight - 1f - (float)((value - minValue) * scaleFactor);
            return y;
        }

        #region IDataReader
        double IDataReader.GetXfromData(int iPosition)
        {
            // Returns NaN outside the stored points or without an X axis.
            if(m_AxisX != null && m_aDataPoints != null && (0 <= iPosition) && (iPosition < m_iPointCount))
                return m_aXValues[iPosition];
            else
                return double.NaN;
        }

        double IDataReader.GetYfromData(int iPosition)
        {
            // The Y value reported for a point is the midpoint of its open and close: open 10 and
            // close 14 give 12.
            if(m_aDataPoints != null && (0 <= iPosition) && (iPosition < m_iPointCount))
                return (m_aDataPoints[iPosition].Open + m_aDataPoints[iPosition].Close) / 2d;
            else
                return double.NaN;
        }

        int IDataReader.GetDataCount()
        {
            return m_iPointCount;
        }
        #endregion
        /// <summary>
        /// Solves the item coordinates. This method does not take into account if series is assigned to axes currently.
        /// </summary>
        /// <param name="xData">X coordinate in pixels</param>
        /// <param name="yAxisIndex">Index of Y axis which is used to find series segment</param>
        /// <returns>res</returns>
        internal LineSeriesCoordinateSolveResult SolveCoordinatesOfSeries(float xData, int yAxisIndex, int xAxisIndex = -1)
        {
            //Make sure that data exists
            if(m_iPointCount < 1)
                return new LineSeriesCoordinateSolveResult
                {
                    SolveStatus = LineSeriesSolveStatus.NoPointsFound
                };

            //Find series segment
            lock(m_drawDataLock)
            {
                // Picks the axis segment whose area contains the X pixel, tested at the segment's
                // own top so that only X matters, and searches that segment's stored coordinates.
                // A pixel outside every known segment gives a default result.
                if(m_listSegmentCoordinates != null && 0 < m_listSegmentCoordinates.Count)
                {//iterate trough all segments
                    int iSegment = -1;
                    for(int i = 0; i < m_AxisX.m_segmentLayout.m_listSegments.Count; i++)
                    {
                        AxisSegment seg = m_AxisX.m_segmentLayout.m_listSegments[i];
                        if(seg.m_rectArea.Contains(xData, seg.m_rectArea.Y))
                        {
                            iSegment = i;
                            break;
                        }
                    }
                    if(iSegment < 0 || m_listSegmentCoordinates.Count <= iSegment)
                        return new LineSeriesCoordinateSolveResult();
               
                    //Solve item coordinates from segment
                    return SolveCoordinatesInSegment((int)xData, m_listSegmentCoordinates[iSegment].ToArray());
                }
                else
                {
                    return new LineSeriesCoordinateSolveResult
                     {
                             SolveStatus = LineSeriesSolveStatus.NoPointsFound
                     };
                }
            }
        }
        /// <summary>
        /// Solve the series item coordinates in a segment
        /// </summary>
        /// <param name="xData">X coordinate in pixels</param>
        /// <param name="coords">Coordinates in the segment</param>
        private LineSeriesCoordinateSolveResult SolveCoordinatesInSegment(int xData, StockSeriesPointCoordinates[] coords)
        {
            // Binary search over item centres, which ascend in X, or descend on a reversed axis.
            // The nearest centre seen while narrowing is kept. When one or two candidates remain,
            // the closer one is returned with status OK; an exact centre hit returns at once.
            LineSeriesCoordinateSolveResult res = new LineSeriesCoordinateSolveResult();

            int minDist = Int32.MaxValue;
            int tmpRawMinDist = Int32.MaxValue;

            //Binary search
            int loIdx = 0; 
            int hiIdx = coords.Length - 1;

            if(hiIdx < 0)
                return new LineSeriesCoordinateSolveResult
                {
                        SolveStatus = LineSeriesSolveStatus.NoPointsFound
                };

            bool reversed = m_AxisX.m_bReversed;
            while(true)
            {
                int idx = (loIdx + hiIdx) / 2;
                var b = coords[idx];

                // An item's centre is the midpoint of its body's left and right edges, truncated
                // to an int.
                int tmp = (int)(b.Range.Left + b.Range.Right) / 2;
                
                // For centres 10, 20, 30 and 40 and x 27: centre 20 moves lo to 1 and centre 30
                // moves hi to 2. With lo 1 and hi 2, candidate 20 is not closer than the kept 30,
                // so 30 is returned.
                if(idx == loIdx)
                {
                    if(Math.Abs(tmp - xData) < Math.Abs(res.NearestX - xData))
                    {
                        res.NearestX = tmp;
                        res.CoordTop = b.Range.Top;
                        res.CoordBottom = b.Range.Bottom;
                        res.MinIndex = b.Index;
                        res.PointCount = 1;
                    }
                    else if(idx + 1 == hiIdx)
                    {
                            b = coords[hiIdx];
                            tmp = (int)(b.Range.Left + b.Range.Right) / 2;

                        if(Math.Abs(tmp - xData) < Math.Abs(res.NearestX - xData))
                        {
                            res.NearestX = tmp;
                            res.CoordTop = b.Range.Top;
                            res.CoordBottom = b.Range.Bottom;
                            res.MinIndex = b.Index;
                        }

                        res.PointCount = 1;
                    }

                    res.SolveStatus = LineSeriesSolveStatus.OK;
                    return res;
                }
                if(tmp < xData)
                {
                    tmpRawMinDist = xData - tmp;
                    // On a reversed axis the centres decrease with the index, so the bounds move
                    // the other way.
                    if(reversed)
                        hiIdx = idx;
                    else
                        loIdx = idx;
                }
                else if(xData < tmp)
                {
                    tmpRawMinDist = tmp - xData;
                    if(reversed)
                        loIdx = idx;
                    else
                        hiIdx = idx;
                }
                else //Exact match
                {
                    res.NearestX = tmp;
                    res.CoordTop = b.Range.Top;
                    res.CoordBottom = b.Range.Bottom;
                    res.SolveStatus = LineSeriesSolveStatus.OK;
                    res.MinIndex = b.Index;
                    return res;
                }

                if(tmpRawMinDist < minDist)
                {
                    minDist = tmpRawMinDist;
                        res.NearestX = tmp;
                        res.CoordTop = b.Range.Top;
                        res.CoordBottom = b.Range.Bottom;
                        res.MinIndex = b.Index;
                }
            }
        }

        internal void FormatCoordinatesVertically(int xData, ref StockSeriesPointCoordinates[] coords)
        {
            // Any CustomStockDataAppearance handler switches the batch to per-item colors and
            // widths; otherwise the series-wide colors are used. An xData of 0 stores the results
            // for the normal range, any other value for the shifted range.
            if(CustomStockDataAppearance != null)
            {
                FormatDataPointsCustom(xData, ref coords);
                return;
            }
            FormatDataPointsNormal(xData, ref coords);
        }

        private void FormatDataPointsCustom(int xData, ref StockSeriesPointCoordinates[] coords)
        {
            if(m_AxisX == null || m_AxisY == null)
                return;

            // Marks the custom path for IsPositionOver, then raises the appearance event for this
            // batch before any item is drawn.
            m_bDefaultAppearance = false;
            GenerateColorPalettesForStockSeries(ref coords);
            int offset = m_aItemWidths.Length - coords.Length;

            List<RendE.DrawData> dd = new List<RendE.DrawData>();

            for(int p = 0; p < coords.Length; p++)
            {
                StockSeriesPointCoordinates c = coords[p];

                // Each item gets its own stick line from the high to the low pixel at the body
                // centre, so a packed item draws as one stick.
                float x = (c.Range.Left + c.Range.Right) / 2f;

                float y = c.High.Y;
                float y2 = c.Low.Y;
                RendD.PointFloat[] points = new RendD.PointFloat[2];
                points[0].X = x;
                points[0].Y = y;
                points[1].X = x;
                points[1].Y = y2;

                //color selection
                RendD.ColorRD col;
                // This batch's entries were appended last in the stored arrays, so position p is
                // read past the older entries.
                if(c.CloseAboveOpen)
                    col = RendD.ColorRD.FromArgb(m_aBarUpColors[offset + p]);
                else
                    col = RendD.ColorRD.FromArgb(m_aBarDownColors[offset + p]);

                //mouse highlight
                if(IsHighlighted())
                {
                    // Highlighting blends each item's color 50 toward the owner's blink color,
                    // counting one blink per item, or toward the simple highlight gradient.
                    if(m_mouseHighlight == Highlight.Blink)
                    {
                        m_bHighlighted = true;
                        m_Owner.m_iBlinkCounter++;
                        col = col.CalculateGradient(m_Owner.m_colorBlink, 50);
                    }
                    else
                    {
                        m_bHighlighted = true;
                        col = col.CalculateGradient(DefaultColors.SimpleHighlightGradient.ToColorRD(), 50);
                    }
                }
                else
                    m_bHighlighted = false;

                //stick
                dd.Add(m_Owner.m_rd.MakeLineDrawData(points, false, m_iStickWidth, RendD.LinePattern.Solid, 1, 0, col.ToArgb(), LineJointMitering.Round, true, false));

                //line over bars
                if(m_style == StockStyle.Bars)
                {
                    // Bars draw an open tick and a close tick, each half of the item's custom
                    // width. Rising items put the open on the lower body edge at the left and the
                    // close on the upper edge at the right; falling items do the reverse. A
                    // reversed X axis swaps the sides and a reversed Y axis swaps the edges.
                    float localItemWidth = m_aItemWidths[offset + p] / 2f;
                    float bl = x - localItemWidth;
                    float br = x + localItemWidth;
                    float ytop = c.Range.Top;
                    float ybottom = c.Range.Bottom;

                    if(m_AxisY.m_bReversed)
                    {
                        ytop = c.Range.Bottom;
                        ybottom = c.Range.Top;
                    }

                    //bars
                    RendD.PointFloat[] p1 = new RendD.PointFloat[2];
                    RendD.PointFloat[] p2 = new RendD.PointFloat[2];

                    if(c.CloseAboveOpen)
                    {
                        RendD.PointFloat barTop = new RendD.PointFloat(bl, ybottom);
                        if(m_AxisX.m_bReversed)
                            barTop.X = br;

                        RendD.PointFloat barTopRight = new RendD.PointFloat(x, ybottom);
                        RendD.PointFloat barBottomRight = new RendD.PointFloat(x, ytop);

                        RendD.PointFloat barBottom = new RendD.PointFloat(br, ytop);
                        if(m_AxisX.m_bReversed)
                            barBottom.X = bl;
                        p1[0] = barTop;
                        p1[1] = barTopRight;
                        p2[0] = barBottomRight;
                        p2[1] = barBottom;
                    }
                    else
                    {
                        RendD.PointFloat barTop = new RendD.PointFloat(bl, ytop);
                        if(m_AxisX.m_bReversed)
                            barTop.X = br;
                        RendD.PointFloat barTopRight = new RendD.PointFloat(x, ytop);
                        RendD.PointFloat barBottomRight = new RendD.PointFloat(x, ybottom);
                        RendD.PointFloat barBottom = new RendD.PointFloat(br, ybottom);
                        if(m_AxisX.m_bReversed)
                            barBottom.X = bl;
                        p1[0] = barTop;
                        p1[1] = barTopRight;
                        p2[0] = barBottomRight;
                        p2[1] = barBottom;
                    }
                    dd.Add(m_Owner.m_rd.MakeLineDrawData(p1, false, m_iStickWidth, RendD.LinePattern.Solid, 1, 0, col.ToArgb(), LineJointMitering.Round, true, false));
                    dd.Add(m_Owner.m_rd.MakeLineDrawData(p2, false, m_iStickWidth, RendD.LinePattern.Solid, 1, 0, col.ToArgb(), LineJointMitering.Round, true, false));
                }
            }

            // In the normal range, all lines of the batch are combined into one draw data in the
            // current group's up list, whatever each item's direction, since the color is set per
            // item. The shifted range gets one shifted entry instead.
            int vv = -1;
            if(xData == 0)
            {
                vv = GetCurrentDrawingGroup();
                RendE.DrawData td = m_Owner.m_rd.CombineDrawData(dd, false, true);

                m_listLineUpGroups[vv].AddDrawData(td);
            }
            else
            {
                RendE.DrawData td = m_Owner.m_rd.ShiftDataX(dd, 0);
                m_listLineUpShifted.Add(td);
            }

            //Update coordinate collection
            if(m_style == StockStyle.CandleStick || m_style == StockStyle.OptimizedCandleStick)
            {
                // Candle styles keep the coordinates for drawing the bodies; Bars needs no bodies.
                if(xData == 0)
                    m_listCandleGroups[vv].Add(coords);
                else
                    m_listCandleShifted.Add(coords);
            }
        }

        internal int GetCurrentDrawingGroup()
        {
            // In scroll modes everything lives in group 0, whose lists are created on first use.
            // Otherwise the group for the current X segment is looked up in the down, up and rect
            // lists in turn. When none matches, a new group is appended to all five lists and its
            // index returned.
            if(m_AxisX.m_enumScrollMode != XAxisScrollMode.None)
            {
                if(m_listLineDownGroups.Count < 1)
                    m_listLineDownGroups.Add(new SegmentDrawDataGroup(m_AxisX.m_currentSegment));
                if(m_listLineUpGroups.Count < 1)
                    m_listLineUpGroups.Add(new SegmentDrawDataGroup(m_AxisX.m_currentSegment));
                if(m_listRectGroups.Count < 1)
                    m_listRectGroups.Add(new SegmentDrawDataGroup(m_AxisX.m_currentSegment));
                if(m_listSegmentCoordinates.Count < 1)    
                    m_listSegmentCoordinates.Add(new List<StockSeriesPointCoordinates>());
                if(m_listCandleGroups.Count < 1)
                    m_listCandleGroups.Add(new List<StockSeriesPointCoordinates[]>());

                return 0;
            }

            if(0 < m_listLineDownGroups.Count)
            {
                for(int i = 0; i < m_listLineDownGroups.Count; i++)
                {
                    if(m_listLineDownGroups[i].IsSameSegment(m_AxisX.m_currentSegment))
                        return i;
                }
            }

            for(int i = 0; i < m_listLineUpGroups.Count; i++)
            {
                if(m_listLineUpGroups[i].IsSameSegment(m_AxisX.m_currentSegment))
                    return i;
            }

            for(int i = 0; i < m_listRectGroups.Count; i++)
            {
                if(m_listRectGroups[i].IsSameSegment(m_AxisX.m_currentSegment))
                    return i;
            }

            m_listLineDownGroups.Add(new SegmentDrawDataGroup(m_AxisX.m_currentSegment));
            m_listLineUpGroups.Add(new SegmentDrawDataGroup(m_AxisX.m_currentSegment));
            m_listRectGroups.Add(new SegmentDrawDataGroup(m_AxisX.m_currentSegment));
            m_listSegmentCoordinates.Add(new List<StockSeriesPointCoordinates>());
            m_listCandleGroups.Add(new List<StockSeriesPointCoordinates[]>());

            return m_listSegmentCoordinates.Count - 1;
        }

        internal void FormatDataPointsNormal(int xData, ref StockSeriesPointCoordinates[] coords)
        {
            if(m_AxisX == null || m_AxisY == null)
                return;

            // Series-wide colors: the stick colors outline the items and the two fill color pairs
            // paint the bodies.
            m_bDefaultAppearance = true;

            //outline colors
            Arction.RenderingDefinitions.ColorRD gcolorUp=m_colorStickUp;
            Arction.RenderingDefinitions.ColorRD gcolorDown=m_colorStickDown;
            //fill colors
            Arction.RenderingDefinitions.ColorRD gcolorGradientUp=m_fillUp.m_color;
            Arction.RenderingDefinitions.ColorRD gcolorGradientDown=m_fillDown.m_color;
            Arction.RenderingDefinitions.ColorRD gcolorGradientUp2=m_fillUp.m_colorGradient;
            Arction.RenderingDefinitions.ColorRD gcolorGradientDown2=m_fillDown.m_colorGradient;

            // Highlighting blends all six colors by 50, toward the blink color, counting one
            // blink, or toward the simple highlight gradient.
            if(IsHighlighted())
            {
                if(m_mouseHighlight == Highlight.Blink)
                {
                    m_bHighlighted = true;
                    m_Owner.m_iBlinkCounter++;
                    gcolorUp = gcolorUp.CalculateGradient(m_Owner.m_colorBlink, 50);
                    gcolorDown = gcolorDown.CalculateGradient(m_Owner.m_colorBlink, 50);
                    gcolorGradientUp = gcolorGradientUp.CalculateGradient(m_Owner.m_colorBlink, 50);
                    gcolorGradientDown = gcolorGradientDown.CalculateGradient(m_Owner.m_colorBlink, 50);
                    gcolorGradientUp2 = gcolorGradientUp2.CalculateGradient(m_Owner.m_colorBlink, 50);
                    gcolorGradientDown2 = gcolorGradientDown2.CalculateGradient(m_Owner.m_colorBlink, 50);
                }
                else
                {
                    m_bHighlighted = true;
                    gcolorUp = gcolorUp.CalculateGradient(DefaultColors.SimpleHighlightGradient.ToColorRD(), 50);
                    gcolorDown = gcolorDown.CalculateGradient(DefaultColors.SimpleHighlightGradient.ToColorRD(), 50);
                    gcolorGradientUp = gcolorGradientUp.CalculateGradient(DefaultColors.SimpleHighlightGradient.ToColorRD(), 50);
                    gcolorGradientDown = gcolorGradientDown.CalculateGradient(DefaultColors.SimpleHighlightGradient.ToColorRD(), 50);
                    gcolorGradientUp2 = gcolorGradientUp2.CalculateGradient(DefaultColors.SimpleHighlightGradient.ToColorRD(), 50);
                    gcolorGradientDown2 = gcolorGradientDown2.CalculateGradient(DefaultColors.SimpleHighlightGradient.ToColorRD(), 50);
                }
            }
            else
                m_bHighlighted = false;

            // Temporary line styles carry the width and color into MakeLineDrawData; they are
            // disposed at the end of the method.
            LineStyle lsUp=new LineStyle((IChartNode)null);
            LineStyle lsDown=new LineStyle((IChartNode)null);
            //line style colors
            lsUp.m_color = gcolorUp;
            lsUp.m_dWidth = m_iStickWidth;
            lsDown.m_color = gcolorDown;
            lsDown.m_dWidth = m_iStickWidth;

            // Rising and falling items are collected separately, two points (high, low) per stick
            // plus four per item for bar ticks. The arrays are sized for the case where all items
            // go one way. For example, 5 items with 3 rising fill 6 of the 10 rising stick slots;
            // the arrays are then trimmed or copied.
            RendD.PointFloat[] p_lu = new RendD.PointFloat[coords.Length * 2];
            RendD.PointFloat[] p_ld = new RendD.PointFloat[coords.Length * 2];
            RendD.PointFloat[] p_lsu = null;
            RendD.PointFloat[] p_lsd = null;

            int lenCoords = coords.Length;
            int lenLu = 0;
            int lenLd = 0;

            if(m_style == StockStyle.Bars)
            {
                p_lsu = new RendD.PointFloat[coords.Length * 2 * 2];
                p_lsd = new RendD.PointFloat[coords.Length * 2 * 2];
            }

            bool reversed = m_AxisX.m_bReversed;
            for(int i = 0; i < lenCoords; i++)
            {
                StockSeriesPointCoordinates c = coords[i];

                float x = (c.Range.Left + c.Range.Right) / 2f;

                // Bar ticks start at the body's left edge rounded to a whole pixel; the right edge
                // is used as it is.
                float left = MathRoutines.RoundToInt(c.Range.Left);
                float right = c.Range.Right;
                float barTopY = c.Range.Top;
                float barBottomY = c.Range.Bottom;
                if (m_AxisY.m_bReversed)
                {
                    barTopY = c.Range.Bottom;
                    barBottomY = c.Range.Top;
                }

                // Same tick layout as FormatDataPointsCustom: a rising item has its open on the
                // lower edge at the left and its close on the upper edge at the right.
                if(c.CloseAboveOpen)
                {
                    p_lu[lenLu * 2] = c.High;
                    p_lu[lenLu * 2 + 1] = c.Low;

                    if(m_style == StockStyle.Bars)
                    {
                        RendD.PointFloat barTop = new RendD.PointFloat(left, barBottomY);
                        if(reversed)
                            barTop.X = right;
                        RendD.PointFloat barTopRight = new RendD.PointFloat(x, barBottomY);
                        RendD.PointFloat barBottomRight = new RendD.PointFloat(x, barTopY);
                        RendD.PointFloat barBottom = new RendD.PointFloat(right, barTopY);
                        if(reversed)
                            barBottom.X = left;
                        p_lsu[lenLu * 4] = barTop;
                        p_lsu[lenLu * 4 + 1] = barTopRight;
                        p_lsu[lenLu * 4 + 2] = barBottomRight;
                        p_lsu[lenLu * 4 + 3] = barBottom;
                    }

                    lenLu++;
                }
                else
                {
                    p_ld[lenLd * 2] = c.High;
                    p_ld[lenLd * 2 + 1] = c.Low;

                    if(m_style == StockStyle.Bars)
                    {
                        RendD.PointFloat barTop = new RendD.PointFloat(left, barTopY);
                        if(reversed)
                            barTop.X = right;
                        RendD.PointFloat barTopRight = new RendD.PointFloat(x, barTopY);
                        RendD.PointFloat barBottomRight = new RendD.PointFloat(x, barBottomY);
                        RendD.PointFloat barBottom = new RendD.PointFloat(right, barBottomY);
                        if(reversed)
                            barBottom.X = left;
                        p_lsd[lenLd * 4] = barTop;
                        p_lsd[lenLd * 4 + 1] = barTopRight;
                        p_lsd[lenLd * 4 + 2] = barBottomRight;
                        p_lsd[lenLd * 4 + 3] = barBottom;
                    }
                    lenLd++;
                }
            }

            int group = GetCurrentDrawingGroup();


            switch(m_style)
            {
                // Stick pairs and tick quadruples are joined into one array per direction, so 3
                // rising items give 6 + 12 = 18 points, drawn with the rising or the falling line
                // style.
                case StockStyle.Bars:
                RendD.PointFloat[] lu_complete = new RendD.PointFloat[lenLu * 2 + lenLu * 4];
                System.Array.Copy(p_lu, lu_complete, lenLu * 2);
                System.Array.Copy(p_lsu, 0, lu_complete, lenLu * 2, lenLu * 4);
                RendD.PointFloat[] ld_complete = new RendD.PointFloat[lenLd * 2 + lenLd * 4];
                System.Array.Copy(p_ld, ld_complete, lenLd * 2);
                System.Array.Copy(p_lsd, 0, ld_complete, lenLd * 2, lenLd * 4);
                if(xData == 0)
                {
                    m_listLineUpGroups[group].AddDrawData(m_Owner.m_rd.MakeLineDrawData(lu_complete, true, (float)lsUp.m_dWidth, lsUp.m_enumPattern, lsUp.m_iPatternScale, lsUp.m_enumAntiAliasing, lsUp.m_color.ToArgb(), lsUp.m_jointMitering, true, false));
                    m_listLineDownGroups[group].AddDrawData(m_Owner.m_rd.MakeLineDrawData(ld_complete, true, (float)lsDown.m_dWidth, lsDown.m_enumPattern, lsDown.m_iPatternScale, lsDown.m_enumAntiAliasing, lsDown.m_color.ToArgb(), lsDown.m_jointMitering, true, false));
                }
                else
                {
                    m_listLineUpShifted.Add(m_Owner.m_rd.MakeLineDrawData(lu_complete, true, (float)lsUp.m_dWidth, lsUp.m_enumPattern, lsUp.m_iPatternScale, lsUp.m_enumAntiAliasing, lsUp.m_color.ToArgb(), lsUp.m_jointMitering, true, false));
                    m_listLineDownShifted.Add(m_Owner.m_rd.MakeLineDrawData(ld_complete, true, (float)lsDown.m_dWidth, lsDown.m_enumPattern, lsDown.m_iPatternScale, lsDown.m_enumAntiAliasing, lsDown.m_color.ToArgb(), lsDown.m_jointMitering, true, false));
                }
                break;

                // Sticks are drawn as lines per direction, plus one rectangle draw data for all
                // bodies, built from the coordinates with both fill color pairs and both gradient
                // types.
                case StockStyle.OptimizedCandleStick:
                System.Array.Resize(ref p_lu, lenLu * 2);
                System.Array.Resize(ref p_ld, lenLd * 2);

                if(xData == 0)
                {
                    //line
                    m_listLineUpGroups[group].AddDrawData(m_Owner.m_rd.MakeLineDrawData(p_lu, true, (float)lsUp.m_dWidth, lsUp.m_enumPattern, lsUp.m_iPatternScale, lsUp.m_enumAntiAliasing, lsUp.m_color.ToArgb(), lsUp.m_jointMitering, true, false));
                    m_listLineDownGroups[group].AddDrawData(m_Owner.m_rd.MakeLineDrawData(p_ld, true, (float)lsDown.m_dWidth, lsDown.m_enumPattern, lsDown.m_iPatternScale, lsDown.m_enumAntiAliasing, lsDown.m_color.ToArgb(), lsDown.m_jointMitering, true, false));
                    //rect
                    m_listRectGroups[group].AddDrawData(m_Owner.m_rd.MakeRectangleDrawData(coords, gcolorGradientUp, gcolorGradientUp2, gcolorGradientDown, gcolorGradientDown2, m_fillUp.m_enumGradientFillType, m_fillDown.m_enumGradientFillType));
                }
                else
                {
                    //line
                    m_listLineUpShifted.Add(m_Owner.m_rd.MakeLineDrawData(p_lu, true, (float)lsUp.m_dWidth, lsUp.m_enumPattern, lsUp.m_iPatternScale, lsUp.m_enumAntiAliasing, lsUp.m_color.ToArgb(), lsUp.m_jointMitering, true, false));
                    m_listLineDownShifted.Add(m_Owner.m_rd.MakeLineDrawData(p_ld, true, (float)lsDown.m_dWidth, lsDown.m_enumPattern, lsDown.m_iPatternScale, lsDown.m_enumAntiAliasing, lsDown.m_color.ToArgb(), lsDown.m_jointMitering, true, false));
                    //rect
                    m_listRectShifted.Add(m_Owner.m_rd.MakeRectangleDrawData(coords, gcolorGradientUp, gcolorGradientUp2, gcolorGradientDown, gcolorGradientDown2, m_fillUp.m_enumGradientFillType, m_fillDown.m_enumGradientFillType));
                }

                break;

                // Sticks are drawn as lines. The coordinates are stored for body drawing, and the
                // fill colors, highlight included, are remembered in the m_colorCandle fields.
                case StockStyle.CandleStick:
                System.Array.Resize(ref p_lu, lenLu * 2);
                System.Array.Resize(ref p_ld, lenLd * 2);

                if(xData == 0)
                {
                    //line
                    m_listLineUpGroups[group].AddDrawData(m_Owner.m_rd.MakeLineDrawData(p_lu, true, (float)lsUp.m_dWidth, lsUp.m_enumPattern, lsUp.m_iPatternScale, lsUp.m_enumAntiAliasing, lsUp.m_color.ToArgb(), lsUp.m_jointMitering, true, false));
                    m_listLineDownGroups[group].AddDrawData(m_Owner.m_rd.MakeLineDrawData(p_ld, true, (float)lsDown.m_dWidth, lsDown.m_enumPattern, lsDown.m_iPatternScale, lsDown.m_enumAntiAliasing, lsDown.m_color.ToArgb(), lsDown.m_jointMitering, true, false));

                    //rect
                    m_listCandleGroups[group].Add(coords);
                }
                else
                {
                    //line
                    m_listLineUpShifted.Add(m_Owner.m_rd.MakeLineDrawData(p_lu, true, (float)lsUp.m_dWidth, lsUp.m_enumPattern, lsUp.m_iPatternScale, lsUp.m_enumAntiAliasing, lsUp.m_color.ToArgb(), lsUp.m_jointMitering, true, false));
                    m_listLineDownShifted.Add(m_Owner.m_rd.MakeLineDrawData(p_ld, true, (float)lsDown.m_dWidth, lsDown.m_enumPattern, lsDown.m_iPatternScale, lsDown.m_enumAntiAliasing, lsDown.m_color.ToArgb(), lsDown.m_jointMitering, true, false));

                    //rect
                    m_listCandleShifted.Add(coords);
                }
                m_colorCandleUp = gcolorGradientUp;                      
                m_colorCandleUpGradient = gcolorGradientUp2;                     
                m_colorCandleDown = gcolorGradientDown;                    
                m_colorCandleDownGradient = gcolorGradientDown2;                   


                break;
            }

            lsUp.Dispose();
            lsDown.Dispose();
        }
        private void GenerateColorPalettesForStockSeries(ref StockSeriesPointCoordinates[] coords)
        {
            // Prefills the per-item arrays with series defaults and hands them to
            // CustomStockDataAppearance, together with a copy of each item's data point. It then
            // reads every array back, so a handler may edit entries or replace whole arrays.
            int size = coords.Length;

            StockSeriesData[] dataPointsTransfer = new StockSeriesData[size];
            int[] itemWidths = new int[size];
            int[] linesUp = new int[size];
            int[] linesDown = new int[size];
            int[] gradientsUp = new int[size];
            int[] gradientsUp2 = new int[size];
            int[] gradientsDown = new int[size];
            int[] gradientsDown2 = new int[size];

            int oLineUp = m_colorStickUp.ToArgb();
            int oLineDown = m_colorStickDown.ToArgb();
            int oGradientUp = m_fillUp.m_color.ToArgb();
            int oGradientUp2 = m_fillUp.m_colorGradient.ToArgb();
            int oGradientDown = m_fillDown.m_color.ToArgb();
            int oGradientDown2 = m_fillDown.m_colorGradient.ToArgb();

            for(int i = 0; i < size; i++)
            {
                // coords[i].Index is the first point of a packed item, so handlers see only that
                // point's data.
                StockSeriesData data = m_aDataPoints[coords[i].Index];
                dataPointsTransfer[i] = data;
                itemWidths[i] = m_iItemWidth;
                linesUp[i] = oLineUp;
                linesDown[i] = oLineDown;
                gradientsUp[i] = oGradientUp;
                gradientsUp2[i] = oGradientUp2;
                gradientsDown[i] = oGradientDown;
                gradientsDown2[i] = oGradientDown2;
            }

            //Raise the event
            CustomStockDataAppearanceEventArgs er = new CustomStockDataAppearanceEventArgs();
            er.BarDownColors = linesDown;
            er.BarUpColors = linesUp;
            er.CandleFillDownColors = gradientsDown;
            er.CandleFillDownGradientColors = gradientsDown2;
            er.CandleFillUpColors = gradientsUp;
            er.CandleFillUpGradientColors = gradientsUp2;
            er.Data = dataPointsTransfer;
            er.ItemWidths = itemWidths;

            // A handler that replaces an array must supply at least size entries, because each
            // batch's entries are read and copied size at a time.
            CustomStockDataAppearance(this, er);

            linesDown = er.BarDownColors;
            linesUp = er.BarUpColors;
            gradientsDown = er.CandleFillDownColors;
            gradientsDown2 = er.CandleFillDownGradientColors;
            gradientsUp = er.CandleFillUpColors;
            gradientsUp2 = er.CandleFillUpGradientColors;
            itemWidths = er.ItemWidths;

            //Resize seriesColors arrays if needed

            if(m_aItemWidths == null)
            {
                // The first batch after a reset adopts the arrays as returned. Later batches are
                // appended, so earlier batches keep their values for drawing and hit testing.
                m_aItemWidths = itemWidths;
                m_aBarUpColors = linesUp;
                m_aBarDownColors = linesDown;
                m_aFillUpColors = gradientsUp;
                m_aFillUpGradientColors = gradientsUp2;
                m_aFillDownColors = gradientsDown;
                m_aFillDownGradientColors = gradientsDown2;
            }
            else
            {
                // Each array grows by size: the old entries come first and this batch follows
                // them, which is where FormatDataPointsCustom looks for them.
                int oldseriesColorsLength = m_aItemWidths.Length;

                int newLength = size + oldseriesColorsLength;

                int[] as2 = new int[newLength];
                Array.Copy(m_aItemWidths, 0, as2, 0, oldseriesColorsLength);
                Array.Copy(itemWidths, 0, as2, oldseriesColorsLength, size);
                m_aItemWidths = as2;

                int[] as3 = new int[newLength];
                Array.Copy(m_aBarUpColors, 0, as3, 0, oldseriesColorsLength);
                Array.Copy(linesUp, 0, as3, oldseriesColorsLength, size);
                m_aBarUpColors = as3;

                int[] as4 = new int[newLength];
                Array.Copy(m_aBarDownColors, 0, as4, 0, oldseriesColorsLength);
                Array.Copy(linesDown, 0, as4, oldseriesColorsLength, size);
                m_aBarDownColors = as4;

                int[] as5 = new int[newLength];
                Array.Copy(m_aFillUpColors, 0, as5, 0, oldseriesColorsLength);
                Array.Copy(gradientsUp, 0, as5, oldseriesColorsLength, size);
                m_aFillUpColors = as5;

                int[] as6 = new int[newLength];
                Array.Copy(m_aFillUpGradientColors, 0, as6, 0, oldseriesColorsLength);
                Array.Copy(gradientsUp2, 0, as6, oldseriesColorsLength, size);
                m_aFillUpGradientColors = as6;

                int[] as7 = new int[newLength];
                Array.Copy(m_aFillDownColors, 0, as7, 0, oldseriesColorsLength);
                Array.Copy(gradientsDown, 0, as7, oldseriesColorsLength, size);
                m_aFillDownColors = as7;

                int[] as8 = new int[newLength];
                Array.Copy(m_aFillDownGradientColors, 0, as8, 0, oldseriesColorsLength);
                Array.Copy(gradientsDown2, 0, as8, oldseriesColorsLength, size);
                m_aFillDownGradientColors = as8;
            }
        }

        /// <summary>
        /// Check mouse location is over specified position.
        /// </summary>
        /// <param name="x">Mouse X coordinate.</param>
        /// <param name="y">Mouse Y coordinate.</param>
        /// <param name="useDIP">Determines if the coordinates are in DIP client coordinate system. If this is false, client device coordinate system is used.</param>
        public override bool IsPositionOver(int x, int y, bool useDIP = false)
        {
            // Resetting first means a miss leaves no stale hit for
            // GetItemOnUserInteractiveDeviceLocation.
            m_iOverIndex = -1;
            if(!base.IsPositionOver(x, y, useDIP))
                return false;

            // DIP input is converted to device coordinates before it is compared with the stored
            // item coordinates.
            if(useDIP)
                UserInteractiveObject.ToDeviceCoords(ref x, ref y);

            if(m_listSegmentCoordinates == null)
                return false;

            float fx = (float)x;
            float fy = (float)y;
            PointFloat mouse = new PointFloat(x, y);
            int iSegment = -1;
            //iterate trough all segments
            for(int i = 0; i < m_AxisX.m_segmentLayout.m_listSegments.Count; i++)
            {
                AxisSegment seg = m_AxisX.m_segmentLayout.m_listSegments[i];
                if(seg.m_rectArea.Contains((float)x, (float)y))
                {
                    iSegment = i;
                    break;
                }
            }
            // Only the segment under the point is searched, and the first item hit wins.
            if(iSegment < 0 || m_listSegmentCoordinates.Count <= iSegment)
                return false;

            List<StockSeriesPointCoordinates> coords = m_listSegmentCoordinates[iSegment];

            int coordsLen = coords.Count;

            for(int i = 0; i < coordsLen; i++)
            {
                StockSeriesPointCoordinates c = coords[i];

                // With custom appearance, each body is re-centred at its width from m_aItemWidths,
                // indexed by the item's position in the segment list.
                if(!m_bDefaultAppearance)
                {
                    float centerXb = c.Range.Left + c.Range.Width / 2f;
                    if(m_aItemWidths == null)
                        return false;
                    c.Range.X = centerXb - m_aItemWidths[i] / 2f;
                    c.Range.Width = m_aItemWidths[i];
                }

                // In the candle styles, the body rectangle is tested first.
                if(m_style == StockStyle.CandleStick || m_style == StockStyle.OptimizedCandleStick)
                    if(c.Range.Contains(mouse.X, mouse.Y))
                    {
                        m_iOverIndex = c.Index;
                        m_iOverLastIndex = c.LastIndex;
                        return true;
                    }

                //stick
                float left = c.High.X - (float)(m_iStickWidth / 2);
                // Stick hit box: stick-width wide at the wick X, starting m_iStickWidth / 2 left
                // of it by integer division (width 3 gives 1), and spanning from the high pixel to
                // the low pixel.
                float right = left + m_iStickWidth;
                float bottom = Math.Min(c.High.Y, c.Low.Y);
                float top = bottom + Math.Abs(c.High.Y - c.Low.Y);

                if(left <= fx && fx <= right && bottom <= fy && fy <= top)
                {
                    m_iOverIndex = c.Index;
                    m_iOverLastIndex = c.LastIndex;
                    return true;
                }

                // Bars also hit on their ticks. Each band is one stick width tall, starting
                // m_iStickWidth / 2 above the open or close edge, and half the body wide on the
                // side where FormatDataPointsNormal draws that tick. The edges and sides swap on
                // reversed axes.
                if(m_style == StockStyle.Bars)
                {
                    if(c.CloseAboveOpen)
                    {
                        bottom = c.Range.Bottom - m_iStickWidth / 2;

                        if(m_AxisY.m_bReversed)
                            bottom = c.Range.Top - m_iStickWidth / 2;

                        top = bottom + m_iStickWidth;

                        if(m_AxisX.m_bReversed)
                        {
                            right = Math.Max(c.Range.Left, c.Low.X);
                            right = Math.Max(left, c.Range.Right);
                            left = right - Math.Abs(c.Range.Left - c.Low.X);
                        }
                        else
                        {
                            left = Math.Min(c.Range.Left, c.Low.X);
                            left = Math.Min(left, c.Range.Right);
                            right = left + Math.Abs(c.Range.Left - c.Low.X);
                        }


                        if(left <= fx && fx <= right && bottom <= fy && fy <= top)
                        {
                            m_iOverIndex = c.Index;
                            m_iOverLastIndex = c.LastIndex;
                            return true;
                        }


                        bottom = c.Range.Top - m_iStickWidth / 2;
                        if(m_AxisY.m_bReversed)
                            bottom = c.Range.Bottom - m_iStickWidth / 2;

                        top = bottom + m_iStickWidth;

                        if(m_AxisX.m_bReversed)
                        {
                            left = Math.Min(c.Range.Left, c.Low.X);
                            left = Math.Min(left, c.Range.Right);
                            right = left + Math.Abs(c.Range.Left - c.Low.X);
                        }
                        else
                        {
                            right = Math.Max(c.Range.Left, c.Low.X);
                            right = Math.Max(left, c.Range.Right);
                            left = right - Math.Abs(c.Range.Left - c.Low.X);
                        }


                        if(left <= fx && fx <= right && bottom <= fy && fy <= top)
                        {
                            m_iOverIndex = c.Index;
                            m_iOverLastIndex = c.LastIndex;
                            return true;
                        }
                    }
                    else
                    {
                        bottom = c.Range.Top - m_iStickWidth / 2;
                        if(m_AxisY.m_bReversed)
                            bottom = c.Range.Bottom - m_iStickWidth / 2;

                        top = bottom + m_iStickWidth;

                        if(m_AxisX.m_bReversed)
                        {
                            right = Math.Max(c.Range.Left, c.Low.X);
                            right = Math.Max(left, c.Range.Right);
                            left = right - Math.Abs(c.Range.Left - c.Low.X);
                        }
                        else
                        {
                            left = Math.Min(c.Range.Left, c.Low.X);
                            left = Math.Min(left, c.Range.Right);
                            right = left + Math.Abs(c.Range.Left - c.Low.X);
                        }



                        if(left <= fx && fx <= right && bottom <= fy && fy <= top)
                        {
                            m_iOverIndex = c.Index;
                            m_iOverLastIndex = c.LastIndex;
                            return true;
                        }

                        bottom = c.Range.Bottom - m_iStickWidth / 2;
                        if(m_AxisY.m_bReversed)
                            bottom = c.Range.Top - m_iStickWidth / 2;

                        top = bottom + m_iStickWidth;

                        if(m_AxisX.m_bReversed)
                        {
                            left = Math.Min(c.Range.Left, c.Low.X);
                            left = Math.Min(left, c.Range.Right);
                            right = left + Math.Abs(c.Range.Left - c.Low.X);
                        }
                        else
                        {
                            right = Math.Max(c.Range.Left, c.Low.X);
                            right = Math.Max(left, c.Range.Right);
                            left = right - Math.Abs(c.Range.Left - c.Low.X);
                        }


                        if(left <= fx && fx <= right && bottom <= fy && fy <= top)
                        {
                            m_iOverIndex = c.Index;
                            m_iOverLastIndex = c.LastIndex;
                            return true;
                        }
                    }
                }
            }

            // No stick, body or tick in the segment contains the point.
            return false;
        }


        internal override bool HandleUserInteractiveDevice(UserInteractiveDeviceEventArgs args, UserInteractiveDeviceEventType priorityType, InteractionPoint updatedCoords, bool vialeftshift, bool viarighshift, bool handled)
        {
            return base.HandleUserInteractiveDevice(args, priorityType, updatedCoords, vialeftshift, viarighshift, handled);
        }


        /// <summary>
        /// Returns the data item which is under UserInteractiveDevice location.
        /// </summary>
        public bool GetItemOnUserInteractiveDeviceLocation(out StockSeriesData item)
        {
            // Reports the item from the last hit test. An index of -1, or one beyond the data,
            // gives false and an empty item.
            if(m_iOverIndex < 0 || (m_iPointCount - 1) < m_iOverIndex)
            {
                item = new StockSeriesData();
                return false;
            }

            // A packed item is rebuilt as one bar. The date and open come from its first point,
            // transaction and volume are summed, and the high and low are the extremes over the
            // range (highs 5, 7 and 6 give 7). The close and tag come from its last point.
            if(m_iOverIndex < m_iOverLastIndex)
            {
                item = new StockSeriesData();
                item.Date = m_aDataPoints[m_iOverIndex].Date;
                item.Open = m_aDataPoints[m_iOverIndex].Open;
                item.Close = m_aDataPoints[m_iOverIndex].Close;
                item.Low = m_aDataPoints[m_iOverIndex].Low;
                item.High = m_aDataPoints[m_iOverIndex].High;
                item.Transaction = m_aDataPoints[m_iOverIndex].Transaction;
                item.Volume = m_aDataPoints[m_iOverIndex].Volume;
                item.Tag = m_aDataPoints[m_iOverIndex].Tag;

                for(int i = m_iOverIndex + 1; i <= m_iOverLastIndex; i++)
                {
                    item.Transaction += m_aDataPoints[i].Transaction;
                    item.Volume += m_aDataPoints[i].Volume;
                    if(item.High < m_aDataPoints[i].High)
                        item.High = m_aDataPoints[i].High;
                    if(m_aDataPoints[i].Low < item.Low)
                        item.Low = m_aDataPoints[i].Low;
                }

                item.Close = m_aDataPoints[m_iOverLastIndex].Close;
                item.Tag = m_aDataPoints[m_iOverLastIndex].Tag;
            }
            else
                item = m_aDataPoints[m_iOverIndex];

            return true;
        }

        /// <summary>
        /// Gets the X range of data.
        /// </summary>
        public bool GetXMinMax(out double dXMin, out double dXMax)
        {
            dXMin = 0;
            dXMax = 0;

            if(m_iPointCount <= 0)
                return false;

            //Is owner and axis connected to this series
            if(ExtensionsClass.IsChartAlive(m_Owner, false) && (m_AxisX != null))
            {
                // The first and last stored X values are the range, because the data is kept in
                // chronological order.
                dXMin = m_aXValues[0];
                dXMax = m_aXValues[m_iPointCount - 1];
                return true;
            }
            return false;
        }

        /// <summary>
        /// Gets Y data range that is visible from specified X range.
        /// </summary>
        public bool GetMinMaxFromXRange(out double yMin, out double yMax, double xRangeMin, double xRangeMax, bool ignoreZeros)
        {
            if(m_Owner == null || m_AxisX == null)
            {
                yMin = 0d;
                yMax = 0d;

                return false;
            }

            // The scan starts at the last point before xRangeMin, so one point left of the range
            // is included. A result of -1 starts at the end when xRangeMin is past the last point,
            // and at 0 otherwise.
            int start = XValueToIndex(xRangeMin, 0);
            if(start < 0)
                start = (m_iPointCount > 0 && m_aXValues[m_iPointCount - 1] < xRangeMin) ? m_iPointCount : 0;

            double localYMin = double.MaxValue;
            double localYMax = double.MinValue;

            double Y;
            bool bValid = false;

            // The scan stops at the first point beyond xRangeMax.
            for(int i = start; i < m_iPointCount; i++)
            {
                if(m_aXValues[i] > xRangeMax)
                    break;

                //High
                Y = m_aDataPoints[i].High;

                // With ignoreZeros, a High or Low of exactly 0 is left out of the range.
                if(!(ignoreZeros && Y == 0))
                {
                    if(Y > localYMax)
                        localYMax = Y;

                    if(Y < localYMin)
                        localYMin = Y;
                }

                //Low
                Y = m_aDataPoints[i].Low;

                if(!(ignoreZeros && Y == 0))
                {
                    if(Y > localYMax)
                        localYMax = Y;

                    if(Y < localYMin)
                        localYMin = Y;
                }

                // bValid marks that at least one point was scanned, even if all of its values were
                // skipped as zeros. In that case yMin and yMax keep double.MaxValue and
                // double.MinValue.
                bValid = true;
            }

            yMin = localYMin;
            yMax = localYMax;

            return bValid;
        }

        private int XValueToIndex(double xValue, int startIndexForSearch)
        {
            // Returns the last index whose X is strictly below xValue, or the search start when no
            // such index exists. It returns -1 with no data, missing axes or xValue past the last
            // point. For X values 0, 10, 20 and 30: 20 gives 1, 0 gives 0 and 35 gives -1.
            if(m_iPointCount == 0)
                return -1;
            if(m_Owner == null || (m_AxisY == null) || m_AxisX == null)
                return -1;

            if(m_aXValues[m_iPointCount - 1] < xValue)
                return -1;

            int lastFirstSearchIndex = 0;
            // startIndexForSearch limits the search to the tail when its X is not above xValue,
            // and to the head up to it otherwise. A start past the data falls back to 0.
            if(startIndexForSearch < m_iPointCount)
                lastFirstSearchIndex = startIndexForSearch;

            int lo = lastFirstSearchIndex;
            int hi = m_iPointCount - 1;
            if(m_aXValues[lastFirstSearchIndex] > xValue)
            {
                lo = 0;
                hi = lastFirstSearchIndex;
            }

            while(lo != hi)
            {
                // Rounding the middle up keeps the loop moving when lo and hi differ by one.
                int middle = (int)Math.Ceiling((lo + hi) / 2.0);
                if(xValue <= m_aXValues[middle])
                    hi = middle - 1;
                else
                    lo = middle;
            }

            return lo;
        }

        #region ClearPoints()

        /// <summary>
        /// Removes all data points from the StockSeries
        /// </summary>
        /// <example>
        /// <code language="C#">
        ///     stockSeries1.Clear();
        /// </code>
        /// </example>
        public override void Clear()
        {
            // Only the point array and the count are reset under the lock; the draw data is freed
            // and the change notified afterwards.
            lock(m_dataLock)
            {
                //Release points
                m_aDataPoints = new StockSeriesData[0];
                m_iPointCount = 0;

                //Update statistics
                m_stat.PointCount = m_iPointCount;
                m_stat.StatDataValid = false;
            }

            FreeDrawData();
            
            NotifyChanged(this, this, 0u, "");
        }
        #endregion      
        /// <summary>
        /// Frees the draw data and resets the visible statistics.
        /// </summary>
        internal override void FreeDrawData(bool nowDelete = false)
        {
            // Returns the series to the not-yet-drawn state. The next MakeDrawingData call starts
            // from the first visible point, and the visible statistics restart from sentinels. All
            // per-segment and shifted draw data, stored coordinates and custom palettes are
            // released.
            base.FreeDrawData(nowDelete);

            if(m_title != null)
                m_title.FreeDrawData();

            //Update dependend statistics

            m_stat.PointCount = m_iPointCount;
            m_stat.VisiblePointCount = 0;
            m_stat.VisibleXMax = double.MinValue;
            m_stat.VisibleXMin = double.MaxValue;
            m_stat.VisibleYMax = double.MinValue;
            m_stat.VisibleYMin = double.MaxValue;
            m_stat.StatDataValid = false;
            m_dLastDrawnX = m_dLastDrawnXShifted = double.MinValue;

            //Clear draw data buffers
            if(m_aRefreshFlags == null)
                m_aRefreshFlags = new bool[2];
            m_aRefreshFlags[0] = true;
            m_aRefreshFlags[1] = true;
            m_iFirstDrawnIndex = -1;
            m_iFirstDrawnIndexShifted = -1;
            m_iLastDrawnIndex = -1;
            m_iLastDrawnIndexShifted = -1;
            
            m_listLineDownGroups.DisposeList();
            RendE.DrawData.Dispose(m_listLineDownShifted);
            m_listLineUpGroups.DisposeList();
            RendE.DrawData.Dispose(m_listLineUpShifted);
            m_listRectGroups.DisposeList();
            RendE.DrawData.Dispose(m_listRectShifted);
            m_listSegmentCoordinates.Clear();

            if(m_fillDown != null)
                m_fillDown.FreeDrawDataFillWin();
            if(m_fillUp != null)
                m_fillUp.FreeDrawDataFillWin();

            if(m_listCandleGroups != null)m_listCandleGroups.Clear();
            if(m_listCandleShifted != null)m_listCandleShifted.Clear();
            m_aItemWidths = null;
            m_aBarDownColors = null;
            m_aBarUpColors = null;
            m_aFillDownColors = null;
            m_aFillDownGradientColors = null;
            m_aFillUpColors = null;
            m_aFillUpGradientColors = null;
            m_fScrollOffset = 0f;

            if(m_listSeriesEventMarkers != null)
                foreach(Arction.WinForms.Charting.EventMarkers.SeriesEventMarker marker in m_listSeriesEventMarkers)
                    marker.FreeDrawData(false);
        }

        /// <summary>
        /// Removed data cache when control is closing
        /// </summary>
        internal override void FreeAllResources()
        {
            // Beyond the base cleanup, only the temporary fills are released here.
            base.FreeAllResources();

            if(m_fillUpTemp != null)
            {
                m_fillUpTemp.Dispose();
                m_fillUpTemp = null;
            }

            if(m_fillDownTemp != null)
            {
                m_fillDownTemp.Dispose();
                m_fillDownTemp = null;
            }
        }

        internal void OffsetRectsLeft(float value)
        {
            // List elements are structs, so each one is copied out, its body moved by value in X
            // and written back; the wick points are not moved.
            int countList = m_listSegmentCoordinates.Count;
            for(int i = 0; i < countList; i++)
            {
                List<StockSeriesPointCoordinates> list = m_listSegmentCoordinates[i];
                for(int j = 0; j < list.Count; j++)
                {
                    StockSeriesPointCoordinates cord = list[j];
                    cord.Range = new RendD.RectangleRD(cord.Range.X + value, cord.Range.Y, cord.Range.Width, cord.Range.Height);

                    list[j] = cord;
                }
            }
        }

        internal void OffsetRectsLeft(ref StockSeriesPointCoordinates[] cords, float value)
        {
            if(cords == null)
                return;
            if(cords.Length == 0)
                return;

            int length = cords.Length;
            for(int i = 0; i < length; i++)
            {
                // Array elements are changed in place, so the caller's array sees the shift.
                cords[i].Range.X += value;
            }
        }

        internal StockSeriesPointCoordinates[] CombineList(List<StockSeriesPointCoordinates[]> list, float value)
        {
            // A null or empty list gives null; a single array is returned as it is.
            if(list == null)
                return null;
            if(list.Count == 0)
                return null;
            if(list.Count == 1)
            {
                StockSeriesPointCoordinates[] ret = list[0];
                list.Clear();
                return ret;
            }

            // With two or more arrays, the first is shifted by value in place and joined with the
            // second; arrays after the second are not included. The list is emptied in every
            // non-empty case.
            StockSeriesPointCoordinates[] first = list[0];
            StockSeriesPointCoordinates[] ret2 = new StockSeriesPointCoordinates[first.Length + list[1].Length];

            OffsetRectsLeft(ref first, value);

            System.Array.Copy(list[0], 0, ret2, 0, first.Length);
            System.Array.Copy(list[1], 0, ret2, first.Length, list[1].Length);

            list.Clear();

            if(ret2.Length < 1)
                return null;
            return ret2;
        }

        /// <summary>
        /// Reinitializes the non-serialized fields after deserialization.
        /// </summary>
        [System.Runtime.Serialization.OnDeserialized]
        protected void OnDeserialized(System.Runtime.Serialization.StreamingContext context)
        {
            // Serialization skips the draw state, locks and caches, so they are recreated here
            // with their constructor values.
            m_listLineDownGroups = new List<SegmentDrawDataGroup>();
            m_listLineDownShifted = new List<RendE.DrawData>();

            m_listLineUpGroups = new List<SegmentDrawDataGroup>();
            m_listLineUpShifted = new List<RendE.DrawData>();

            m_listRectGroups = new List<SegmentDrawDataGroup>();
            m_listRectShifted = new List<RendE.DrawData>();

            m_listCandleGroups = new List<List<StockSeriesPointCoordinates[]>>();
            m_listCandleShifted = new List<StockSeriesPointCoordinates[]>();

            m_listSegmentCoordinates = new List<List<StockSeriesPointCoordinates>>();    

            m_iOverIndex = -1;

            m_dataLock = new object();

            m_dLimitX = double.PositiveInfinity;
            m_drawDataLock = new object();

            m_iLastDrawnIndex = -1;
            m_iLastDrawnIndexShifted = -1;
            m_aRefreshFlags = new bool[]{true, true};
            m_dPreviousX = double.MinValue;

            //Reinitialize non serialized fields

            SetColorStickUpUI(m_colorStickUpUI);
            // The ColorRD stick colors are NonSerialized, so both are rebuilt from the serialized
            // System.Drawing.Color values.
            SetColorStickDownUI(m_colorStickDownUI);
        }

        /// <summary>
        /// Used for legend box drawing
        /// </summary>
        internal override bool GetLegendBoxData(out string text)
        {
            //Get text from series title
            text = m_title.m_strTitleText;
            // The legend text comes from the title; the return value says whether the series is
            // listed in the legend.
            return m_bShowInLegendBox;
        }

        /// <summary>
        /// Used for legend box drawing
        /// </summary>
        internal override RendD.ColorRD GetLegendBoxColor()
        {
            //Get color from series title
            return m_title.m_color;
        }

        internal override void NotifyChanged(object sender, object changedObject, uint mode, string description)
        {
            // Changes reported by a Fill carry the same 32u flag the appearance setters pass. The
            // series itself is always the sender passed on.
            if(changedObject is Fill)
                mode |= 32u;

            base.NotifyChanged(this, changedObject, mode, description);
        }

        /// <summary>
        /// Attaches the child objects to this series.
        /// </summary>
        internal override bool OnObjectAfterComponentCreation(IChartNodeInt parent)
        {
            // Without an up fill, Construct creates all the children. Otherwise the existing
            // fills, border, title and markers are attached to this series, and their results are
            // combined.
            bool ret = base.OnObjectAfterComponentCreation(parent);
            if(m_fillUp == null)
            {
                Construct();
                ret = true;
            }
            else
            {
                ret |= m_fillUp.OnObjectAfterComponentCreation(this);
                ret |= m_fillDown.OnObjectAfterComponentCreation(this);
                ret |= m_border.OnObjectAfterComponentCreation(this);
                ret |= m_title.OnObjectAfterComponentCreation(this);

                if(m_listSeriesEventMarkers != null)
                {
                    foreach(Arction.WinForms.Charting.EventMarkers.SeriesEventMarker esm in m_listSeriesEventMarkers)
                        if(esm != null)
                            ret |= esm.OnObjectAfterComponentCreation(this);
                }
            }
            return ret;
        }

        /// <summary>
        /// Loads the data from a CSV file
        /// </summary>
        /// <example>
        /// <para>Here is a data example. Sample data files can also be found from Shared_CSharp_SamplesData-folder.</para>
        /// <code language="C#">//LightningChartUltimate example
        /// 
        /// //*.csv-file data must have following format: 
        /// //Date Open High Low Close Volume Transaction
        /// //"2008-12-30",82.33,83,82.2,82.75,93577515,9.17
        /// //"2008-12-29",82.6,82.96,82.96,82.81,97140998,8.913424569
        /// //"2008-12-26",81.8,82.29,81.5,82.29,51010890,5.227857796
        /// //eg. Loading stock data from csv file 'CandleStick_IN.csv' to stockSeries1 CandleStickSeries.
        /// //Note: Check first that the file exists in the specified path
        /// stockSeries1.LoadFromCSV(@"C:\data_folder\CandleStick_IN.csv", SeparatorCSV.Semicolon);
        /// 
        /// //Render
        /// lightningChart1.ViewXY.ZoomToFit();
        /// </code>
        /// </example>
        public override bool LoadFromCSV(string file, SeparatorCSV separator)
        {
            // Returns false when the file check fails or parsing reports failure. On success the
            // parsed points replace all data through DataPoints; they are not appended.
            if(!ChartTool.CheckCSVFile(file))
                return false;

            char cSeparator;
            char cDecSeparator;
            // Take seperator
            ChartTools.SetSeperatorChar(separator, out cSeparator, out cDecSeparator);

            // Parse all
            List<StockSeriesData> list = new List<StockSeriesData>();
            // Each line must have exactly seven fields, read in the order Date, Open, Close, High,
            // Low, Volume, Transaction, the order SaveToCSV writes. Any other line makes the parse
            // function return false.
            ChartTools.Parse parse = delegate (string para)
            {
                string[] res = para.Split(cSeparator);
                if(res.Length != 7)
                    return false;

                StockSeriesData data = new StockSeriesData();

                DateTime dt;
                try
                {
                    // Dates first try the exact formats in ChartTool.m_aDateTimeStrings under the
                    // invariant culture, then DateTime.Parse in the current culture. If that
                    // throws, TryParse with the invariant culture is used, and a failure there
                    // leaves the default DateTime.
                    if(DateTime.TryParseExact(res[0], ChartTool.m_aDateTimeStrings, CultureInfo.InvariantCulture, DateTimeStyles.AllowWhiteSpaces, out dt))
                    {
                        data.Date = dt;
                    }
                    else
                    {
                        data.Date = DateTime.Parse(res[0]);
                    }
                }
                catch
                {
                    DateTime.TryParse(res[0], CultureInfo.InvariantCulture, DateTimeStyles.AllowWhiteSpaces, out dt);
                    data.Date = dt;
                }

                data.Open = SolveXYSeriesDataDoubleValue(res[1]);
                data.Close = SolveXYSeriesDataDoubleValue(res[2]);
                data.High = SolveXYSeriesDataDoubleValue(res[3]);
                data.Low = SolveXYSeriesDataDoubleValue(res[4]);
                // Volume must be a whole number, since ulong.Parse throws on a fractional value or
                // one below zero.
                data.Volume = ulong.Parse(res[5]);
                data.Transaction = SolveXYSeriesDataDoubleValue(res[6]);
                list.Add(data);
                return true;
            };

            if(!ChartTool.GetDataWithParsingFunction(file, separator, parse).Item1)
                return false;

            DataPoints = list.ToArray();
            return true;
        }

        /// <summary>
        /// Deletes the data points which are before the specified X value.
        /// </summary>
        /// <param name="xValue">Delete data points which X-coordinate value is before this value.</param>
        /// <param name="axis">Specify X axis.</param>
        /// <param name="compactMemory">Move points in series array to remove unused indexes.</param>
        public void DeletePointsBeforeX(double xValue, Arction.WinForms.Charting.Axes.AxisX axis, bool compactMemory = true)
        {
            lock (m_dataLock)
            {
            // Nothing happens with no data, or when xValue is at or before the first point.
            if (m_iPointCount < 1 || m_aXValues == null || m_aDataPoints == null)
                return;

            if (xValue <= m_aXValues[0])
                return;

            // Binary search for the last point whose X is below xValue; everything up to and
            // including it is removed. For X values 0, 10, 20 and 30 and xValue 25 it stops at
            // index 2, removing three points.
            int lo = 0;
            int hi = m_iPointCount - 1;

            //Iterate trough x-values till specified value is found            
            while (lo != hi)
            {
                int middle = (int)Math.Ceiling((lo + hi) / 2.0);
                if (xValue <= m_aXValues[middle])
                    hi = middle - 1;
                else
                    lo = middle;
            }

            int startOldData = lo + 1;
            int startDrawData = startOldData;

            // With packing, the cut moves back to the start of the drawn pack containing it, so
            // the pack stays whole. For packs covering points 0-3, 4-7 and 8-11 and a cut at 6,
            // points 0-3 are removed and 4-7 stay.
            if (m_packing == StockSeriesPacking.PackX)
            {
                int ekc = GetCurrentDrawingGroup();
                if (ekc < m_listSegmentCoordinates.Count && 0 < m_listSegmentCoordinates[ekc].Count)
                {
                    for (int i = 0; i < m_listSegmentCoordinates[ekc].Count; i++)
                    {
                        StockSeriesPointCoordinates coords = m_listSegmentCoordinates[ekc][i];
                        if (startDrawData <= coords.LastIndex)
                            break;
                        startOldData = coords.LastIndex + 1;
                    }
                }
            }

            // The new arrays keep the old spare capacity beyond the used points; only the kept
            // points are copied.
            int count = m_aDataPoints.Length - startOldData;
            StockSeriesData[] newDataArray = new StockSeriesData[count];
            double[] xArray = new double[count];

            //Actual copying of points
            m_iPointCount -= startOldData;
            // Drawn indexes move down by the removed count, stopping at -1; FreeDrawData then
            // clears all drawing state.
            m_iLastDrawnIndex -= startOldData;
            m_iLastDrawnIndexShifted -= startOldData;
            if (m_iLastDrawnIndex < -1)
                m_iLastDrawnIndex = -1;
            if (m_iLastDrawnIndexShifted < -1)
                m_iLastDrawnIndexShifted = -1;
            Array.Copy(m_aDataPoints, startOldData, newDataArray, 0, m_iPointCount);
            Array.Copy(m_aXValues, startOldData, xArray, 0, m_iPointCount);
            m_aDataPoints = newDataArray;
            m_aXValues = xArray;
            FreeDrawData();
            }
        }

        internal void OnOldDataDropped(double existingDataPointMinX, double droppedBeforeX)
        {
            // Raises OldDataDropped only when a handler is attached, passing the drop boundary and
            // the smallest remaining X.
            if(OldDataDropped != null)
            {
                OldDataDroppedStockSeriesEventArgs e = new OldDataDroppedStockSeriesEventArgs();
                e.DroppedBeforeX = droppedBeforeX;
                e.ExistingDataPointMinX = existingDataPointMinX;
                e.Series = this;
                OldDataDropped(this, e);
            }
        }

    /// <summary>
    /// Makes  a CSV file containing the data in external table format
    /// </summary>
    /// <example>
    /// <code language="C#">
    ///  //*.csv-file data has following format: 
    /// //Date Open Close High Low Volume Transaction
    /// stockSeries1.SaveToCSV(@"C:\data_folder\CandleStick_IN.csv", SeparatorCSV.Semicolon);
    /// </code>
    /// </example>
    public override bool SaveToCSV(string file, SeparatorCSV separator)
    {
        // Creates the folder and the file, overwriting any existing file, then writes a header and
        // one line per stored point. The result is true once the file is written, even when there
        // is no data, in which case the file stays empty.
        bool ret = false;

        ChartTool.CreateFolder(file);

        using (StreamWriter sw = File.CreateText(file))
        {     
                
            if(m_aDataPoints != null)
            {
                StockSeriesData data;

                char cSeparator;
                char cDecSeparator;
                ChartTools.SetSeperatorChar(separator,out cSeparator,out cDecSeparator);

                string header = "Date"+cSeparator
                               +"Open"+cSeparator
                               +"Close"+cSeparator
                               +"High"+cSeparator
                               +"Low"+cSeparator
                               +"Volume"+cSeparator
                               +"Transaction";

                sw.WriteLine(header);

                for(int i = 0; i < m_iPointCount; i++)
                {   
                    data = m_aDataPoints[i];

                    // The date is written quoted through VRHToStringOaDate, and the numbers use
                    // the separator's decimal character. The column order matches what LoadFromCSV
                    // reads.
                    string sLine = String.Format("\"{0}\""+cSeparator
                                                +"{1}"+cSeparator
                                                +"{2}"+cSeparator
                                                +"{3}"+cSeparator
                                                +"{4}"+cSeparator
                                                +"{5}"+cSeparator
                                                +"{6}"
                        ,ChartTools.VRHToStringOaDate(data.Date)
                        ,ChartTools.VRHToStringDouble(data.Open,cDecSeparator)
                        ,ChartTools.VRHToStringDouble(data.Close,cDecSeparator)
                        ,ChartTools.VRHToStringDouble(data.High,cDecSeparator)
                        ,ChartTools.VRHToStringDouble(data.Low,cDecSeparator)
                        ,ChartTools.VRHToStringFloat((float)data.Volume,cDecSeparator)
                        ,ChartTools.VRHToStringDouble(data.Transaction,cDecSeparator));

                    sw.WriteLine(sLine);
                }
            }

            ret = true;

        }
            
            return ret;
    }

        internal override string GetTitleText()
        {
            if(m_title == null)
                return "";
            return m_title.m_strTitleText;
        }

        internal override RendD.ColorRD GetDataCursorColor()
        {
            // Uses the point under the data cursor. A rising or unchanged point (close not below
            // open) gives the up fill color and a falling one the down fill color; with no cursor
            // point, the default label fill is returned.
            if(0 <= m_iDataCursorIndex && 0 < m_iPointCount)
            {
                if(!(m_aDataPoints[m_iDataCursorIndex].Close < m_aDataPoints[m_iDataCursorIndex].Open))
                    return m_fillUp.m_color;
                return m_fillDown.m_color;
            }
            return (RendD.ColorRD)DefaultColors.DataCursorLabelFill1;
        }

        private int XValueToIndexFloor(double xValue)
        {
            // Like XValueToIndex but counting equal values: returns the last index with X at or
            // below xValue, or 0 if all are above. For 0, 10, 20 and 30: 20 gives 2, 25 gives 2
            // and -5 gives 0.
            if(m_aXValues == null || m_aXValues.Length < 1 || m_iPointCount < 1)
                return -1;

            int lo = 0;
            int hi = m_iPointCount - 1;
            while(lo != hi)
            {
                int middle = (int)Math.Ceiling((lo + hi) / 2.0);
                if(xValue < m_aXValues[middle])
                    hi = middle - 1;
                else
                    lo = middle;
            }
            return lo;
        }

        PointDouble2D Arction.WinForms.Charting.DataCursor.IDataCursor<PointDouble2D>.GetNearestDataPoint(RendD.PointFloat location, Arction.WinForms.Charting.DataCursor.DataCursor cursor, out RendD.PointFloat nearestCoordinate, out float distance)
        {
            // The defaults are a NaN point and a NaN coordinate, returned when the location lies
            // in no segment or its segment has no coordinate list.
            distance = float.MaxValue;
            RendD.PointFloat coord = new RendD.PointFloat(float.NaN, float.NaN);
            PointDouble2D point = new PointDouble2D(double.NaN, double.NaN);

            int iSegment = -1;
            for(int i = 0; i < m_AxisX.m_segmentLayout.m_listSegments.Count; i++)
            {
                if(m_AxisX.m_segmentLayout.m_listSegments[i].m_rectArea.Contains(location.X, location.Y))
                {
                    iSegment = i;
                    break;
                }
            }
            int segmentIndex = m_AxisX.GetSegmentIndexAt(location.X);
            if(iSegment < 0 || m_listSegmentCoordinates.Count <= iSegment || segmentIndex < 0)
            {
                nearestCoordinate = coord;
                return point;
            }

            List<StockSeriesPointCoordinates> coords = m_listSegmentCoordinates[iSegment];
            int index = -1;
            // Before any items are drawn in the segment, the pixel is converted to an X value and
            // the closer of the neighbouring points is chosen. With points at 10 and 20, the value
            // 16 picks 20.
            if(coords.Count < 1)
            {
                double xValue;
                m_AxisX.CoordToValueInternal((int)location.X, out xValue, false);
                int lowerIndex = XValueToIndexFloor(xValue);
                if(0 <= lowerIndex)
                {
                    double lowerX = m_AxisX.DateTimeToAxisValue(m_aDataPoints[lowerIndex].Date);
                    if(lowerIndex < m_iPointCount - 1)
                    {
                        double upperX = m_AxisX.DateTimeToAxisValue(m_aDataPoints[lowerIndex + 1].Date);
                        index = Math.Abs(xValue - lowerX) < Math.Abs(xValue - upperX) ? lowerIndex : lowerIndex + 1;
                    }
                    else
                        index = lowerIndex;
                }
            }
            else
            {
                // Otherwise the item nearest in X is found among the drawn coordinates; a packed
                // item resolves to its first point.
                LineSeriesCoordinateSolveResult res = SolveCoordinatesInSegment((int)location.X, coords.ToArray());
                if(res.SolveStatus == LineSeriesSolveStatus.OK)
                {
                    index = res.MinIndex;
                    if(Math.Abs(location.Y - res.CoordBottom) < Math.Abs(location.Y - res.CoordTop))
                        coord.Y = res.CoordBottom;
                    else
                        coord.Y = res.CoordTop;
                }
            }

            if(0 <= index)
            {
                // Of open, close, low and high, the value whose pixel row is nearest the location
                // wins, with open kept on ties.
                point.X = m_AxisX.DateTimeToAxisValue(m_aDataPoints[index].Date);
                double open = m_aDataPoints[index].Open;
                double close = m_aDataPoints[index].Close;
                double low = m_aDataPoints[index].Low;
                double high = m_aDataPoints[index].High;
                double[] values = new double[] { close, low, high };
                float nearestY = m_AxisY.ValueToCoordFloat(open);
                double nearestValue = open;
                for(int i = 0; i < values.Length; i++)
                {
                    float valueY = m_AxisY.ValueToCoordFloat(values[i]);
                    if(Math.Abs(location.Y - valueY) < Math.Abs(location.Y - nearestY))
                    {
                        nearestY = valueY;
                        nearestValue = values[i];
                    }
                }
                coord.X = m_AxisX.ValueToCoordInternal(point.X, false, null);
                // With tracking, the cursor snaps to that value. Without it, a location inside the
                // high-low span keeps its own Y, converted back to a value, and one outside the
                // span snaps to the nearest value.
                if(cursor.m_bTrackSeries)
                {
                    point.Y = nearestValue;
                    coord.Y = nearestY;
                }
                else
                {
                    float highY = m_AxisY.ValueToCoordFloat(high);
                    float lowY = m_AxisY.ValueToCoordFloat(low);
                    if(highY < lowY)
                        RendE.Tools.Swap(ref highY, ref lowY);
                    if(lowY <= location.Y && location.Y <= highY)
                    {
                        coord.Y = location.Y;
                        double yValue;
                        m_AxisY.CoordToValueFloat(location.Y, out yValue);
                        point.Y = yValue;
                    }
                    else
                    {
                        coord.Y = nearestY;
                        point.Y = nearestValue;
                    }
                }
            }
            // Stored for GetDataCursorColor; it is -1 when nothing was found.
            m_iDataCursorIndex = index;
            nearestCoordinate = coord;
            return point;
        }

        #region Properties
        /// <summary>
        /// Series title.
        /// </summary>
        [Description("Series title.")]
        public Arction.WinForms.Charting.Titles.SeriesTitle Title
        {
            get { return m_title; }
            set
            {
                SetTitle(value);
                NotifyChanged(this, this, 0u, "");
            }
        }

        /// <summary>
        /// Name of series.
        /// </summary>
        [Description("Name of series.")]
        [DefaultValue("Candle Stick Series")]
        public string Name
        {
            get { return m_strName; }
            set
            {
                m_strName = value;
                NotifyChanged(this, this, 64u, "");
            }
        }

        /// <summary>
        /// Fill when series Close value greater than Open.
        /// </summary>
        [Description("Fill when series Close value greater than Open.")]
        public Fill FillUp
        {
            get { return m_fillUp; }
            set
            {
                SetFillUp(value);
                NotifyChanged(this, this, 32u, "");
            }
        }

        /// <summary>
        /// Fill when series Close value less than Open.
        /// </summary>
        [Description("Fill when series Close value less than Open.")]
        public Fill FillDown
        {
            get { return m_fillDown; }
            set
            {
                SetFillDown(value);
                NotifyChanged(this, this, 32u, "");
            }
        }

        /// <summary>
        /// Stick color when series Close value greater than Open.
        /// </summary>
        [Description("Stick color when series Close value greater than Open.")]
        [DefaultValue(typeof(System.Drawing.Color), "Green")]
        public System.Drawing.Color ColorStickUp
        {
            get { return m_colorStickUpUI; }
            set
            {
                SetColorStickUpUI(value);
                NotifyChanged(this, this, 32u, "");
            }
        }

        /// <summary>
        /// Stick color when series Close value less than Open.
        /// </summary>
        [Description("Stick color when series Close value less than Open.")]
        [DefaultValue(typeof(System.Drawing.Color), "Red")]
        public System.Drawing.Color ColorStickDown
        {
            get { return m_colorStickDownUI; }
            set
            {
                SetColorStickDownUI(value);
                NotifyChanged(this, this, 32u, "");
            }
        }

        /// <summary>
        /// Stick width.
        /// </summary>
        [Description("Stick width.")]
        [DefaultValue(2)]
        public int StickWidth
        {
            get { return m_iStickWidth; }
            set
            {
                // Values below 1 become 1.
                m_iStickWidth = value < 1 ? 1 : value;
                NotifyChanged(this, this, 32u, "");
            }
        }

        /// <summary>
        /// Item width.
        /// </summary>
        [Description("Item width.")]
        [DefaultValue(9)]
        public int ItemWidth
        {
            get { return m_iItemWidth; }
            set
            {
                // Values below 1 become 1.
                m_iItemWidth = value < 1 ? 1 : value;
                NotifyChanged(this, this, 32u, "");
            }
        }

        /// <summary>
        /// Fill border.
        /// </summary>
        [Description("Fill border.")]
        public Border FillBorder
        {
            get { return m_border; }
            set
            {
                SetFillBorder(value);
                NotifyChanged(this, this, 32u, "");
            }
        }

        /// <summary>
        /// Stock style.
        /// </summary>
        [Description("Stock style.")]
        [DefaultValue(StockStyle.OptimizedCandleStick)]
        public StockStyle Style
        {
            get { return m_style; }
            set
            {
                m_style = value;
                NotifyChanged(this, this, 32u, "");
            }
        }

        /// <summary>
        /// StockSeries is drawn behind line series.
        /// </summary>
        [Description("StockSeries is drawn behind line series.")]
        [DefaultValue(false)]
        public bool Behind
        {
            get { return m_bBehindLineSeries; }
            set
            {
                m_bBehindLineSeries = value;
                NotifyChanged(this, this, 0u, "");
            }
        }

        /// <summary>
        /// Series points.
        /// </summary>
        [Description("Series points.")]
        public StockSeriesData[] DataPoints
        {
            get { return m_aDataPoints; }
            set
            {
                // SetDataPoints keeps the array itself and sets the count to its full length; the
                // 32u notification follows.
                SetDataPoints(value);
                NotifyChanged(this, this, 32u, "");
            }
        }

        /// <summary>
        /// Series data count.
        /// </summary>
        [Description("Series data count.")]
        public int DataCount
        {
            get { return m_iPointCount; }
        }

        /// <summary>
        /// Series event markers.
        /// </summary>
        [Description("Series event markers.")]
        public List<Arction.WinForms.Charting.EventMarkers.SeriesEventMarker> SeriesEventMarkers
        {
            get { return m_listSeriesEventMarkers; }
            set
            {
                // A null list is replaced by an empty one, and each non-null marker is attached to
                // this series.
                m_listSeriesEventMarkers = value;
                if(m_listSeriesEventMarkers != null)
                {
                    foreach(Arction.WinForms.Charting.EventMarkers.SeriesEventMarker marker in m_listSeriesEventMarkers)
                        if(marker != null)
                            marker.OnObjectAfterComponentCreation(this);
                }
                else
                    m_listSeriesEventMarkers = new List<Arction.WinForms.Charting.EventMarkers.SeriesEventMarker>();
                NotifyChanged(this, this, 32u, "");
            }
        }

        /// <summary>
        /// Statistics of the series.
        /// </summary>
        [Description("Statistics of the series.")]
        public LineSeriesStat Statistics
        {
            get { return m_stat; }
        }

        /// <summary>
        /// Packing state. If packing is On, several data values will be packed to a single rendered item.
        /// </summary>
        [Description("Packing state.If packing is On, several data values will be packed to a single rendered item.")]
        public StockSeriesPacking Packing
        {
            get { return m_packing; }
            set
            {
                // Assigning the current value sends no notification.
                if(value != m_packing)
                {
                    m_packing = value;
                    NotifyChanged(this, this, 32u, "");
                }
            }
        }

        /// <summary>
        /// Tells how often the draw data is cleared when using X-axis scroll mode.
        /// </summary>
        [Description("Tells how often the draw data is cleared when using X-axis scroll mode.")]
        [DefaultValue(typeof(int), "5")]
        public int ScrollModePointsKeepLevel
        {
            get { return m_iScrollModePointsKeepLevel; }
            set
            {
                // Values above 100 are stored as 10 and values below 1 as 1. This setter sends no
                // change notification.
                if(value > 100)
                    value = 10;
                if(value < 1)
                    value = 1;
                m_iScrollModePointsKeepLevel = value;
            }
        }

        /// <summary>
        /// Cursor tracking enabled.
        /// </summary>
        [Description("Cursor tracking enabled.")]
        [DefaultValue(true)]
        public bool CursorTrackEnabled
        {
            get { return m_bEnableCursorTracking; }
            set
            {
                m_bEnableCursorTracking = value;
                NotifyChanged(this, this, 0u, "");
            }
        }
        #endregion
    }
}
