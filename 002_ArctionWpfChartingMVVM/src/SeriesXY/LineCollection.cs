/*
 * Holds a chart series made of independent straight segments, each from point A to point B, and
 * turns them into renderer draw data. Segments come in through the Lines property, whose callback
 * swaps the array under a lock and refreshes the statistics. CreateDrawObjects projects the
 * segments to screen points and builds cached draw data per X axis, while CreateLineDrawObject
 * builds draw data through the live renderer instead. Draw mode 0 is the main pass and any other
 * mode is the highlight pass; FreeDrawData disposes each pass's draw data and sets its invalid
 * flag, and a successful build clears that flag. Hit tests, data-cursor snapping, stacking limits
 * and CSV load/save all read the same m_aLineSegments array, which can be null after Clear.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.IO;
using System.Threading.Tasks;
using System.ComponentModel;

using Arction.Wpf.ChartingMVVM.DataCursor;
using Arction.Wpf.ChartingMVVM.Axes;

using Arction.RenderingEngine;
using Arction.RenderingDefinitions;
using drawdataCirc = Arction.RenderingEngine.DrawData;
using PointFloatRD = Arction.RenderingDefinitions.PointFloat;

namespace Arction.Wpf.ChartingMVVM.SeriesXY
{
    /// <summary>
    /// Line collection. Just a bunch of lines, going from point A to B. This is not a polyline. 
    /// </summary>	
    [Serializable]
    [Description("Line collection. Just a bunch of lines, going from point A to B. This is not a polyline. ")]
    public class LineCollection : SeriesBaseXY,
                                  IDataCursor<PointDouble2D>
    {
        #region CONSTANTS

        /// <summary>
        /// Starting length of the two point cache arrays. CreateDrawObjects reuses the cache when
        /// the point count equals m_iCachePointCount, and replaces it with smaller arrays only when
        /// fewer than this many points are needed.
        /// </summary>
        [NonSerialized]
        private static readonly int CachePointCountDefault = 8;
        
        #endregion


        #region DATA

        // Same as drawdataLine but for selected range
        [NonSerialized]
        internal drawdataCirc drawdataLineSelected = null;

        // Used when mouse highlighting is enabled.
        [NonSerialized]
        internal drawdataCirc drawdataLinesHighlight = null;

        /// <summary>
        /// Draw data returned by the live renderer's AddLineSegments when CreateLineDrawObject runs
        /// in draw mode 0.
        /// </summary>
        [NonSerialized]
        internal LiveDrawData liveDrawDataMain = null;

        /// <summary>
        /// Draw data returned by the live renderer's AddLineSegments when CreateLineDrawObject runs
        /// in any non-zero draw mode.
        /// </summary>
        [NonSerialized]
        internal LiveDrawData liveDrawDataHighlight = null;

        /// <summary>
        /// Label draw data for the main pass, disposed by FreeCursorAndLabelDrawData and Dispose.
        /// </summary>
        [NonSerialized]
        internal drawdataCirc drawdataLabelMain = null;

        /// <summary>
        /// Label draw data for the highlight pass, disposed by FreeCursorAndLabelDrawData and
        /// Dispose.
        /// </summary>
        [NonSerialized]
        internal drawdataCirc drawdataLabelHighlight = null;

        /// <summary>
        /// Backing object for TitleProperty. InitTheming_Title keeps it in sync with the property,
        /// and its text supplies the legend name.
        /// </summary>
        internal Titles.SeriesTitle m_title = null;

        /// <summary>
        /// Backing object for LineStyleProperty. Its width, pattern, pattern scale, anti-aliasing
        /// and color feed every draw data built here, and the default is black, width 2.
        /// </summary>
        internal LineStyle m_lineStyle = null;

        /// <summary>
        /// Statistics rebuilt by UpdateStatistics and published through StatisticsProperty.
        /// </summary>
        internal LineSeriesStat m_stat;

        /// <summary>
        /// Mirror of BehindProperty, written only when the value actually changes.
        /// </summary>
        internal bool m_bBehind = false;

        /// <summary>
        /// The segment data read by drawing, hit testing, statistics and CSV export. It starts
        /// empty, and it can become null through Clear or by assigning null to Lines, so most
        /// readers check for null first.
        /// </summary>
        internal SegmentLine[] m_aLineSegments = new SegmentLine[0];

        /// <summary>
        /// Recreated in OnDeserialized because it is not serialized. In this class it is taken only
        /// while the Lines callback swaps the array and recomputes statistics.
        /// </summary>
        [NonSerialized]
        // Prevent race conditions when modifying the collection while drawing.
        private object objLock = new object();

        // List of drawdata for normal lines
        [NonSerialized]
        internal List<DrawDataRange> drawdataLine = new List<DrawDataRange>();

        /// <summary>
        /// True while the main-pass draw data needs rebuilding. FreeDrawData(0) sets it, and a
        /// CreateDrawObjects run in mode 0 that produces points clears it.
        /// </summary>
        [NonSerialized]
        internal bool invalidMain = true;

        /// <summary>
        /// True while the highlight-pass draw data needs rebuilding. It follows the same rules as
        /// invalidMain for non-zero draw modes.
        /// </summary>
        [NonSerialized]
        internal bool invalidHighlight = true;

        /// <summary>
        /// Length of the cached point arrays. It is serialized, so OnDeserialized can rebuild both
        /// arrays at this size and the cache-hit test keeps matching.
        /// </summary>
        private int m_iCachePointCount = CachePointCountDefault;

        /// <summary>
        /// Cached data-space points, two per segment. CreateDrawObjects reuses it when the needed
        /// length equals m_iCachePointCount.
        /// </summary>
        [NonSerialized]
        private PointDouble2D[] m_aPoints = new PointDouble2D[CachePointCountDefault];

        /// <summary>
        /// Cached screen points matching m_aPoints one to one.
        /// </summary>
        [NonSerialized]
        private PointFloatRD[] m_aScreenPoints = new PointFloatRD[CachePointCountDefault];

        #endregion


        #region INIT

        /// <summary>
        /// Builds a series with no owner or axes. CreateInstanceCore uses it to produce Freezable
        /// clones.
        /// </summary>
        public LineCollection()
            : base()
        {
            // Sets up the default line style and title and publishes invalid statistics.
            Construct();
        }
        /// <summary>
        /// Builds a series attached to a view and a pair of axes.
        /// </summary>
        public LineCollection(Views.ViewXY.ViewXY owner,
                              AxisX axisX,
                              AxisY axisY)
            : base((IChartNode)owner)
        {
            // The axes are stored first, then the chart parent is set, then Construct creates the
            // default style and title bound to this series.
            this.axisY = axisY;
            this.axisX = axisX;
            SetParentChart(owner);
            Construct();
        }
        /// <summary>
        /// Rebuilds the fields that serialization skips so later draw and hit-test calls find
        /// non-null collections and a working lock.
        /// </summary>
        [System.Runtime.Serialization.OnDeserialized]
        protected void OnDeserialized(System.Runtime.Serialization.StreamingContext context)
        {
            // Replaced with an empty list, because CreateDrawObjects and IsPositionOver iterate
            // this list directly.
            drawdataLine = new List<DrawDataRange>();
            objLock = new object();
            // The cache arrays are sized from the deserialized m_iCachePointCount so they match
            // the length CreateDrawObjects compares against.
            m_aPoints = new PointDouble2D[m_iCachePointCount];
            m_aScreenPoints = new PointFloatRD[m_iCachePointCount];
        }
        #region IDisposable Members

        /// <summary>
        /// Releases the title, the line style and every draw data object. References are set to
        /// null in either case, and the base class is disposed last.
        /// </summary>
        protected override
        void Dispose(bool disposing)
        {
            // Owned objects are disposed only on the explicit dispose path, not from a finalizer.
            if (disposing)
            {
                if (m_title != null)
                    m_title.Dispose();
                if (m_lineStyle != null)
                    m_lineStyle.Dispose();
                drawdataCirc.DisposeAndNull(ref drawdataLabelMain);
                drawdataCirc.DisposeAndNull(ref drawdataLabelHighlight);
                // Disposes the draw data held in every per-axis range before the list reference is
                // dropped below.
                drawdataLine.DisposeAll();
                drawdataLineSelected.DisposeIfNotNull();
                drawdataCirc.DisposeAndNull(ref drawdataLinesHighlight);
                if (liveDrawDataMain != null)
                    liveDrawDataMain.Dispose();
                if (liveDrawDataHighlight != null)
                    liveDrawDataHighlight.Dispose();
            }
            // These references are set to null whether or not disposing is true, so later calls
            // see null rather than disposed objects.
            m_title = null;
            m_lineStyle = null;
            drawdataLabelMain = null;
            drawdataLabelHighlight = null;
            drawdataLine = null;
            drawdataLineSelected = null;
            drawdataLinesHighlight = null;
            liveDrawDataMain = null;
            liveDrawDataHighlight = null;
            base.Dispose(disposing);
        }
        #endregion

        /// <summary>
        /// Runs the base setup, then creates the default line style and title. The statistics start
        /// as invalid and are published so bindings see a defined value.
        /// </summary>
        protected override
        void Construct()
        {
            base.Construct();
            InitTheming_LineStyle();
            InitTheming_Title();
            m_stat.StatDataValid = false;
            SetCurrentValue(StatisticsProperty, m_stat);
        }
        /// <summary>
        /// Replaces the title with a new default bound to this series, disposing any previous one.
        /// m_title is assigned before SetCurrentValue, so the TitleProperty callback finds the same
        /// object and returns early instead of running again.
        /// </summary>
        void InitTheming_Title()
        {
            if (m_title != null)
                m_title.Dispose();
            m_title = new Titles.SeriesTitle((IChartNode)this);
            // The shadow is given the new title as its parent so it follows the title.
            m_title.m_shadow.OnParentChanged(m_title);
            // Keeps the title inside the graph margins.
            m_title.m_bLimitInsideGraphMargins = true;
            SetCurrentValue(TitleProperty, m_title);
        }
        /// <summary>
        /// Replaces the line style with a default: black, width 2.0 and normal anti-aliasing. Both
        /// the internal fields and the matching dependency properties are set, so the two views of
        /// the style agree.
        /// </summary>
        void InitTheming_LineStyle()
        {
            if (m_lineStyle != null)
                m_lineStyle.Dispose();
            m_lineStyle = new LineStyle((IChartNode)this);
            // SetColor writes both the rendering color and the UI color from the same black value.
            ChartTools.SetColor(ref m_lineStyle.m_colorReal, ColorRD.Black, ref m_lineStyle.m_colorUI);
            m_lineStyle.m_dWidth = 2.0;
            m_lineStyle.m_enumAntiAliasing = Arction.Wpf.ChartingMVVM.LineAntialias.Normal;
            m_lineStyle.SetCurrentValue(ChartingMVVM.LineStyle.ColorProperty, m_lineStyle.m_colorReal.ToWPF());
            m_lineStyle.SetCurrentValue(ChartingMVVM.LineStyle.WidthProperty, m_lineStyle.m_dWidth);
            m_lineStyle.SetCurrentValue(ChartingMVVM.LineStyle.AntiAliasingProperty, m_lineStyle.m_enumAntiAliasing);
            // The LineStyleProperty callback sees that m_lineStyle is already this object and
            // returns without re-entering InitTheming_LineStyle.
            SetCurrentValue(LineStyleProperty, m_lineStyle);
        }
        /// <summary>
        /// Gives the title text as the legend name and returns whether the series should appear in
        /// the legend box.
        /// </summary>
        internal
        override
        bool HasLegendBoxData(out string name)
        {
            name = m_title.m_strTitleText;
            return m_bShowInLegendBox;
        }
        internal
        override
        ColorRD GetColorTitle()
        {
            return m_title.m_colorReal;
        }
        internal
        override
        Titles.SeriesTitle GetSeriesTitle()
        {
            return m_title;
        }
        /// <summary>
        /// Finds the Y range the segments cover inside the X window [xStart, xEnd]. Segments that
        /// cross a window edge are clipped by linear interpolation. Each endpoint adds 0 when left
        /// of xStart, 1 when inside and 3 when right of xEnd, so the sum is 0 or 6 for segments
        /// fully outside (skipped), 2 for both endpoints inside, 1 or 4 for one endpoint inside,
        /// and 3 for a segment spanning the whole window. The method returns true even when no
        /// segment qualifies; yLow then stays double.MaxValue and yHigh stays double.MinValue.
        /// </summary>
        internal
        bool GetStackLimits(out double yLow, out double yHigh, double xStart, double xEnd, bool outsideEnabled)
        {
            yLow = double.MaxValue;
            yHigh = double.MinValue;
            foreach (SegmentLine seg in this.m_aLineSegments)
            {
                // Two endpoints with the same X add the same value twice, giving 0, 2 or 6. So the
                // cases below that divide by AX - BX are reached only when the X values differ.
                int state = 0;
                if (seg.AX >= xStart)
                    state += seg.AX > xEnd ? 3 : 1;
                if (seg.BX >= xStart)
                    state += seg.BX > xEnd ? 3 : 1;
                switch (state)
                {
                    // Both endpoints are inside the window, so both Y values count as they are.
                    case 2:
                        if (seg.AY < yLow)
                            yLow = seg.AY;
                        if (seg.AY > yHigh)
                            yHigh = seg.AY;
                        if (seg.BY < yLow)
                            yLow = seg.BY;
                        if (seg.BY > yHigh)
                            yHigh = seg.BY;
                        break;
                    // One endpoint is inside and the other is left of xStart. The line is
                    // evaluated at xStart, and the endpoint with the larger X, which is the inside
                    // one, is added. Example: A(0,0), B(10,10) with window [5,20] gives slope 1, y
                    // 5 at xStart, and B's y of 10, so the range is 5..10.
                    case 1:
                        double slope = (seg.AY - seg.BY) / (seg.AX - seg.BX);
                        double yConst = seg.AY - slope * seg.AX;
                        double yStartCalc = xStart * slope + yConst;
                        double yStartSeg = seg.AX > seg.BX ? seg.AY : seg.BY;
                        if (yStartCalc < yLow)
                            yLow = yStartCalc;
                        if (yStartCalc > yHigh)
                            yHigh = yStartCalc;
                        if (yStartSeg < yLow)
                            yLow = yStartSeg;
                        if (yStartSeg > yHigh)
                            yHigh = yStartSeg;
                        break;
                    // One endpoint is inside and the other is right of xEnd. The line is evaluated
                    // at xEnd, and the endpoint with the smaller X, which is the inside one, is
                    // added.
                    case 4:
                        double slope4 = (seg.AY - seg.BY) / (seg.AX - seg.BX);
                        double yConst4 = seg.AY - slope4 * seg.AX;
                        double yEndCalc = xEnd * slope4 + yConst4;
                        double yEndSeg = seg.AX < seg.BX ? seg.AY : seg.BY;
                        if (yEndCalc < yLow)
                            yLow = yEndCalc;
                        if (yEndCalc > yHigh)
                            yHigh = yEndCalc;
                        if (yEndSeg < yLow)
                            yLow = yEndSeg;
                        if (yEndSeg > yHigh)
                            yHigh = yEndSeg;
                        break;
                    // The segment spans the whole window, so only the interpolated Y values at
                    // both edges count. Example: A(0,0), B(10,10) with window [2,5] gives slope 1
                    // and intercept 0, so yLow is 2 and yHigh is 5.
                    case 3:
                        double slope3 = (seg.AY - seg.BY) / (seg.AX - seg.BX);
                        double yConst3 = seg.AY - slope3 * seg.AX;
                        double yStartCalc3 = xStart * slope3 + yConst3;
                        double yEndCalc3 = xEnd * slope3 + yConst3;
                        if (yStartCalc3 < yLow)
                            yLow = yStartCalc3;
                        if (yStartCalc3 > yHigh)
                            yHigh = yStartCalc3;
                        if (yEndCalc3 < yLow)
                            yLow = yEndCalc3;
                        if (yEndCalc3 > yHigh)
                            yHigh = yEndCalc3;
                        break;
                }
            }
            return true;
        }
        /// <summary>
        /// Used by the TitleProperty callback. It adopts the given title and re-parents it,
        /// disposing the old one only when it is a different object. Null falls back to a freshly
        /// built default title.
        /// </summary>
        void InitTheming_Title(Titles.SeriesTitle title)
        {
            if (m_title != null && m_title != title)
                m_title.Dispose();
            m_title = title;
            if (m_title != null)
                m_title.OnParentChanged(this);
            else
                InitTheming_Title();
        }
        /// <summary>
        /// Used by the LineStyleProperty callback. It adopts the given style and re-parents it,
        /// disposing the old one only when it is a different object. Null falls back to a freshly
        /// built default style.
        /// </summary>
        void InitTheming_LineStyle(LineStyle ls)
        {
            if (m_lineStyle != null && m_lineStyle != ls)
                m_lineStyle.Dispose();
            m_lineStyle = ls;
            if (m_lineStyle != null)
                m_lineStyle.OnParentChanged(this);
            else
                InitTheming_LineStyle();
        }

        #endregion


        #region PROPERTIES

        /// <summary>
        /// Reads and writes the dependency property. The change callback below keeps m_title in
        /// step with it.
        /// </summary>
        [	Description("Gets or sets series title. This is a dependency property.") ]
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

        //Register for dependency property
        public static readonly DependencyProperty TitleProperty =
                DependencyProperty.Register("Title", typeof(Titles.SeriesTitle), typeof(LineCollection),
                new PropertyMetadata(null,
                                            (s, e) =>
                                            {
                                                // Runs after TitleProperty changes. It skips the
                                                // work when the field already holds this object,
                                                // which happens when InitTheming_Title published its
                                                // own new title.
                                                Titles.SeriesTitle newValue = (Titles.SeriesTitle)e.NewValue;

                                                LineCollection src = (LineCollection)s;
                                                if (src.m_title == newValue)
                                                    return;
                                                // Disposes a replaced title, re-parents the new one,
                                                // or builds a default when null was assigned, before
                                                // change listeners are notified.
                                                src.InitTheming_Title(newValue);
                                                src.NotifyChanged(0u, null);
                                           }
                                       )
        );

        /// <summary>
        /// Reads and writes the dependency property. The change callback below keeps m_lineStyle in
        /// step with it.
        /// </summary>
        [	Description("Gets or sets line style. This is a dependency property.") ]
        public virtual LineStyle LineStyle
        {
            get
            {
                return (LineStyle)GetValue(LineStyleProperty);
            }
            set
            {
                SetValue(LineStyleProperty, value);
            }
        }

        //Register for dependency property
        public static readonly DependencyProperty LineStyleProperty =
                DependencyProperty.Register("LineStyle", typeof(LineStyle), typeof(LineCollection),
                new PropertyMetadata(null, (s, e) =>
                                            {
                                                // Runs after LineStyleProperty changes. Re-assigning
                                                // the style already held returns early, so the
                                                // series is neither re-parented nor notified.
                                                LineStyle newValue = (LineStyle)e.NewValue;

                                                LineCollection src = (LineCollection)s;
                                                if (src.m_lineStyle == newValue)
                                                    return;
                                                src.InitTheming_LineStyle(newValue);
                                                src.NotifyChanged(32u, null);
                                           }
                                       )
        );

        /// <summary>
        /// The getter uses an 'as' cast, so it returns null when the property holds null or a value
        /// of another type.
        /// </summary>
        [ Description("Gets or sets line segments. This is a dependency property.")]
        public SegmentLine[] Lines
        {
            get
            {
                SegmentLine[] value = GetValue(LinesProperty) as SegmentLine[];
                return value;
            }
            set
            {
                SetValue(LinesProperty, value);
            }
        }

        //Register for dependency property
        public static readonly DependencyProperty LinesProperty =
                DependencyProperty.Register("Lines", typeof(SegmentLine[]), typeof(LineCollection),
                new PropertyMetadata(null,
                                            (s, e) =>
                                            {
                                                // Stores the array reference itself. Assigning the
                                                // same instance again returns early, so after
                                                // editing elements in place the caller needs
                                                // InvalidateData to refresh the statistics.
                                                SegmentLine[] newValue = (SegmentLine[])e.NewValue;

                                                LineCollection src = (LineCollection)s;

                                                // The comparison, the swap and the statistics update
                                                // all run under objLock, and returning from inside
                                                // the lock releases it. NotifyChanged is called
                                                // after the lock is released.
                                                lock (src.objLock )
                                                {
                                                if (src.m_aLineSegments == newValue)
                                                    return;
                                                    src.m_aLineSegments = newValue;
                                                    src.UpdateStatistics();
                                                }
                                                src.NotifyChanged(32u, null);
                                           }
                                       )
        );

        /// <summary>
        /// Read-only from outside. UpdateStatistics pushes new values with SetCurrentValue.
        /// </summary>
        [	Description("Gets statistics of the series. This is a dependency property.")]
        public LineSeriesStat Statistics
        {
            get
            {
                return (LineSeriesStat)GetValue(StatisticsProperty);
            }
        }

        //Register for dependency property
        public static readonly DependencyProperty StatisticsProperty =
                DependencyProperty.Register("Statistics", typeof(LineSeriesStat), typeof(LineCollection),
                    new PropertyMetadata(default(LineSeriesStat),
                                         UserInteractiveObject.OnValueChanged)
        );

        /// <summary>
        /// Changing the value goes through Theming_BehindChanged, which updates m_bBehind.
        /// </summary>
        [	Description("LineCollection will be drawn behind bars.") ]
        [	DefaultValue(false) ]
        public bool Behind
        {
            get	{ return (bool)GetValue(BehindProperty); }
            set { SetValue(BehindProperty, value); }
        }

        /// <summary>
        /// Copies the new Behind value into m_bBehind and notifies the chart, doing nothing when
        /// the value is unchanged.
        /// </summary>
        static
        void Theming_BehindChanged(DependencyObject s,
                                    DependencyPropertyChangedEventArgs e)
        {
            LineCollection src = (LineCollection)s;
            bool newValue = (bool)e.NewValue;

            if (src.m_bBehind == newValue)
                return;
            src.m_bBehind = newValue;
            src.NotifyChanged(0u, null);
        }

        //Register for dependency property
        public static readonly DependencyProperty BehindProperty =
                DependencyProperty.Register("Behind", typeof(bool), typeof(LineCollection),
                new PropertyMetadata(false, Theming_BehindChanged)
        );

        /// <summary>
        /// Registered through ChartNode.Register with the interactive-element change callback.
        /// </summary>
        [	Description("Cursor tracking enabled. This is a dependency property.") ]
        [	DefaultValue(false)]
        public bool CursorTrackEnabled
        {
            get { return (bool)GetValue(CursorTrackEnabledProperty); }
            set { SetValue(CursorTrackEnabledProperty, value); }
        }

        //Register for dependency property
        public static readonly DependencyProperty CursorTrackEnabledProperty =
                ChartNode.Register<bool, LineCollection>("CursorTrackEnabled", true,
                                                         UserInteractiveObject.OnElementChanged, null, null);
        #endregion


        /// <summary>
        /// <seealso cref="System.Windows.Freezable.CreateInstanceCore" />
        /// </summary>
        /// <remarks>
        /// Derived from Freezable.
        /// </remarks>
        protected
        override
        Freezable CreateInstanceCore()
        {
            // Freezable cloning needs a new, empty instance of this exact type, so the
            // parameterless constructor is used.
            return new LineCollection();
        }

        /// <summary>
        /// Reports whether a screen position touches any drawn segment. It checks the per-axis main
        /// draw data first and the highlight draw data second. Positions in device-independent
        /// units are scaled to pixels first, because the draw data is in pixels.
        /// </summary>
        public
        override
        bool IsPositionOver(int x, int y, bool useDIP = false)
        {
            // Without a render state nothing has been drawn, so nothing can be hit.
            if (renderState == null)
                return false;

            // optimization, is position inside target node?
            if (!base.IsPositionOver(x, y, useDIP))
                return false;

            if (useDIP)
                UserInteractiveObject.ScaleDipToPixels(ref x, ref y);

            // Each range belongs to one X axis, and a hit in any of them counts.
            foreach (var range in this.drawdataLine)
            {
                if (range.IsMouseOver(x, y, this.renderState.m_rd))
                    return true;
            }

            if (this.renderState.m_rd.IsMouseOverDrawData(this.drawdataLinesHighlight, (float)x, (float)y))
                return true;

            return false;
        }

        /// <summary>
        /// Builds the cached draw data for one pass. Segments are filtered and projected to screen
        /// points, one angle is computed per segment, and the renderer is asked for line-segment
        /// draw data in the line style's width, pattern and color. Highlighted series get 2 extra
        /// pixels of width. In mode 0 the result is stored in the range for the current X axis, and
        /// in any other mode it replaces drawdataLinesHighlight. The method returns early, leaving
        /// the invalid flag set, when there is no renderer, no axes, no segments or nothing
        /// drawable.
        /// </summary>
        internal
        void CreateDrawObjects(double yLow, double yHigh, int drawMode)
        {
            if (renderState == null)
                return;
            if (renderState.m_rd == null)
                return;

            if (axisX == null || axisY == null)
                return;

            if (m_aLineSegments == null)
                return;

            // Every segment contributes two points, A and B, so the worst case is twice the
            // segment count.
            int count = this.m_aLineSegments.Length;
            int arrayCount = count * 2;

            PointDouble2D[] aPoints = null;
            PointFloatRD[] aScreenPoints = null;

            // Cache policy. An exact length match reuses the stored arrays. A need of fewer than 8
            // points replaces the cache with exact-size arrays. Larger needs get new arrays each
            // call that are not stored. Example: 3 segments need 6 points, so the cache becomes
            // length 6 and the next 3-segment call reuses it, while 10 segments get fresh
            // 20-element arrays every time.
            if (arrayCount == m_iCachePointCount)
            {
                aPoints = this.m_aPoints;
                aScreenPoints = this.m_aScreenPoints;
            }
            else if (arrayCount < CachePointCountDefault)
            {
                m_aPoints = new PointDouble2D[arrayCount];
                m_aScreenPoints = new PointFloatRD[arrayCount];
                m_iCachePointCount = arrayCount;
                aPoints = this.m_aPoints;
                aScreenPoints = this.m_aScreenPoints;
            }
            else
            {
                aPoints = new PointDouble2D[arrayCount];
                aScreenPoints = new PointFloatRD[arrayCount];
            }

            // Copy points to array, also check against limits
            int currentCount = 0;
            for (int i = 0; i < count; i++)
            {
                // Because && binds tighter than ||, every segment passes when
                // m_bLimitYToStackSegment is false. When it is true, all four exclusion tests must
                // fail; the last two drop a segment whose endpoints both lie below the Y axis
                // minimum or both lie above its maximum.
                if (!m_bLimitYToStackSegment || !(this.m_aLineSegments[i].AX < yLow && this.m_aLineSegments[i].BX <= yLow) &&
                    !(yHigh < this.m_aLineSegments[i].AX && yHigh < this.m_aLineSegments[i].BX) &&
                    !(this.m_aLineSegments[i].AY < this.axisY.m_dMinimum && this.m_aLineSegments[i].BY < this.axisY.m_dMinimum) &&
                    !(this.axisY.m_dMaximum < this.m_aLineSegments[i].AY && this.axisY.m_dMaximum < this.m_aLineSegments[i].BY))
                {
                    // Zero-length segments, where A equals B, are skipped.
                    if (this.m_aLineSegments[i].AX !=
                        this.m_aLineSegments[i].BX ||
                        this.m_aLineSegments[i].AY !=
                        this.m_aLineSegments[i].BY)
                    {
                        // Both points carry the segment's index in Tag. CalculateLineSlopes uses
                        // it to find the original segment when the two ends land on the same
                        // pixel.
                        aPoints[currentCount].X = this.m_aLineSegments[i].AX;
                        aPoints[currentCount].Y = this.m_aLineSegments[i].AY;
                        aPoints[currentCount++].Tag = i;
                        aPoints[currentCount].X = this.m_aLineSegments[i].BX;
                        aPoints[currentCount].Y = this.m_aLineSegments[i].BY;
                        aPoints[currentCount++].Tag = i;

                    }
                }
            }
            // With no drawable points no draw data is built, and the invalid flag for this pass
            // stays set.
            if (currentCount == 0)
                return;

            // Array.Resize assigns a new, shorter array to the local variable only, so the cached
            // m_aPoints keeps its length for the next cache check.
            if (currentCount != arrayCount)
                Array.Resize(ref aPoints, currentCount);
            var chart = (Views.ViewXY.ViewXY)chartControl_;

            // Get Y coords on screen assuming entire tile view (not just the graph view).
            float yTop = 0, yHeight = 0;
            // Gets the top and height of this Y axis's graph segment, which the projection below
            // needs.
            axisY.GetGraphSegmentTopAndHeight(out yTop, out yHeight);

            // Converts the data points to pixel coordinates for this draw mode, using the Y limits
            // passed in.
            chart.Points2D_ValueToScreenCoords(drawMode,
                                               aPoints,
                                               yTop,
                                               yHeight,
                                               yLow,
                                               yHigh,
                                               axisX, axisY,
                                               ref aScreenPoints);
            // The draw data is grouped per X axis by UniqueId. The range for the current axis is
            // found here, or created and added after the loop if it is missing.
            int idx = -1;
            if (this.drawdataLine.Count > 0)
            {
                for (int i = 0; i < this.drawdataLine.Count; i++)
                {
                    if (this.drawdataLine[i].IsForAxis(this.axisX.UniqueId))
                    {
                        idx = i;
                        break;
                    }
                }
            }
            if (idx < 0)
            {
                this.drawdataLine.Add(new DrawDataRange(this.axisX.UniqueId));
                idx = this.drawdataLine.Count - 1;
            }

            // One angle per segment, taken from consecutive pairs of screen points.
            float[] aSlopes = CalculateLineSlopes(aScreenPoints, aPoints);

            // Both highlight kinds widen the line by 2 pixels and keep the style's own color.
            if (this.IsHighlighted())
            {
                // HIGHLIGHT
                float sizeExtraOnMouseOver = 0;
                if (this.m_mouseHighlight == ChartingMVVM.Highlight.Blink)
                {
                    sizeExtraOnMouseOver = 2;
                }
                else
                {
                    sizeExtraOnMouseOver = 2;
                }

                // Main pass. A disposed drawdataLineSelected is dropped first so the renderer
                // never receives a disposed object to refill.
                if (drawMode == 0)
                {
                    if (this.drawdataLineSelected != null && this.drawdataLineSelected.Disposed == true)
                        this.drawdataLineSelected = null;

                    drawdataCirc drawData = null;
                    // Only the first axis range reuses drawdataLineSelected as the object to
                    // update. Other ranges start from null and get new draw data.
                    if (idx == 0)
                        drawData = this.drawdataLineSelected;

                    this.renderState.m_rd.MakeLineSegmentsDrawData(
                        ref drawData,
                        aScreenPoints,
                        aSlopes,
                        (float)(this.m_lineStyle.m_dWidth + sizeExtraOnMouseOver),
                        this.m_lineStyle.m_enumPattern,
                        this.m_lineStyle.m_iPatternScale,
                        this.m_lineStyle.m_enumAntiAliasing,
                        this.m_lineStyle.m_colorReal.ToArgb());
                    // The range takes the draw data, and for range 0 the same object is remembered
                    // as drawdataLineSelected so FreeDrawData can keep it for the next build.
                    this.drawdataLine[idx].AddDrawData(drawData);
                    if (idx == 0)
                        this.drawdataLineSelected = drawData;
                }
                else
                {
                    // Highlight pass. A disposed object is dropped, and the renderer then fills
                    // drawdataLinesHighlight directly through ref.
                    if (this.drawdataLinesHighlight != null && this.drawdataLinesHighlight.Disposed == true)
                        this.drawdataLinesHighlight = null;

                    this.renderState.m_rd.MakeLineSegmentsDrawData(
                                    ref this.drawdataLinesHighlight,
                                    aScreenPoints,
                                    aSlopes,
                                    (float)(this.m_lineStyle.m_dWidth + sizeExtraOnMouseOver),
                                    this.m_lineStyle.m_enumPattern,
                                    this.m_lineStyle.m_iPatternScale,
                                    this.m_lineStyle.m_enumAntiAliasing,
                                    this.m_lineStyle.m_colorReal.ToArgb());
                }
            }
            else
            {
                // NORMAL (NON-HIGHLIGHTED)
                if (drawMode == 0)
                {
                    // A disposed drawdataLineSelected is dropped so it is not passed back to the
                    // renderer.
                    if (this.drawdataLineSelected != null && this.drawdataLineSelected.Disposed == true)
                        this.drawdataLineSelected = null;

                    drawdataCirc drawData = null;
                    if (idx == 0)
                        drawData = this.drawdataLineSelected;

                    // MAIN
                    this.renderState.m_rd.MakeLineSegmentsDrawData(
                        ref drawData,
                        aScreenPoints,
                        aSlopes,
                        (float)m_lineStyle.m_dWidth,
                        m_lineStyle.m_enumPattern,
                        m_lineStyle.m_iPatternScale,
                        m_lineStyle.m_enumAntiAliasing,
                        m_lineStyle.m_colorReal.ToArgb());
                    // The range takes the draw data, and for range 0 the same object is remembered
                    // as drawdataLineSelected.
                    this.drawdataLine[idx].AddDrawData(drawData);
                    if (idx == 0)
                        this.drawdataLineSelected = drawData;
                }
                else
                {
                    // Highlight pass without highlighting: the style's plain width is used, and
                    // drawdataLinesHighlight is rebuilt in place.
                    if (this.drawdataLinesHighlight != null && this.drawdataLinesHighlight.Disposed == true)
                        this.drawdataLinesHighlight = null;

                    this.renderState.m_rd.MakeLineSegmentsDrawData(
                        ref this.drawdataLinesHighlight,
                        aScreenPoints,
                        aSlopes,
                        (float)m_lineStyle.m_dWidth,
                        m_lineStyle.m_enumPattern,
                        m_lineStyle.m_iPatternScale,
                        m_lineStyle.m_enumAntiAliasing,
                        m_lineStyle.m_colorReal.ToArgb());
                }
            }
            // The pass just built is marked valid, so it is not rebuilt until FreeDrawData marks
            // it invalid again.
            if (drawMode == 0)
                this.invalidMain = false;
            else
                this.invalidHighlight = false;

            // The statistics are refreshed from the current segment array after each successful
            // build.
            this.UpdateStatistics();
        }

        /// <summary>
        /// Returns the indexes of segments whose drawn line passes within half the line width plus
        /// 1 pixel of the given screen position. Example: width 2 gives a tolerance of 2/2 + 1 = 2
        /// pixels. The result is null when an axis is missing or the chart is not a ViewXY, and an
        /// empty list when there are no segments.
        /// </summary>
        public List<int> GetSegmentsAtPoint(double x, double y, bool useDIP = true)
        {
            if (this.axisX == null || this.axisY == null)
                return null;
            var chart = this.chartControl_ as Views.ViewXY.ViewXY;
            if (chart == null)
                return null;

            double xValue;
            this.axisX.CoordToValue((int)x, out xValue, false, useDIP);

            double yValue;
            this.axisY.CoordToValue((float)y, out yValue, useDIP);

            // A null segment array gives a count of 0, so both loops are skipped and the list
            // comes back empty.
            int count = this.m_aLineSegments != null ? this.m_aLineSegments.Length : 0;

            // Get Y coors on screen. (Just top area.)
            float yTop, yHeight;
            this.axisY.GetGraphSegmentTopAndHeight(out yTop, out yHeight);
            
            var foundIndexes = new List<int>(count);

            PointFloat point = new PointFloat((float)x, (float)y);
            // Device-independent input is scaled by the DPI factors so it matches the pixel
            // coordinates that Point2DtoScreen returns.
            if (useDIP)
            {
                point.X *= DpiHelper.DpiXFactor;
                point.Y *= DpiHelper.DpiYFactor;
            }
            float deviationMax = (float)(this.m_lineStyle.m_dWidth / 2d) + 1f;
            // Below 100000 segments a plain loop runs, and the indexes come out in ascending
            // order.
            if (count < 100000)
            {
                for (int i = 0; i < count; i++)
                {
                    double X1 = this.m_aLineSegments[i].AX;
                    double Y1 = this.m_aLineSegments[i].AY;
                    double X2 = this.m_aLineSegments[i].BX;
                    double Y2 = this.m_aLineSegments[i].BY;
                    PointFloatRD p1 = chart.Point2DtoScreen(X1, Y1, yTop, yHeight, this.axisX, this.axisY);
                    PointFloatRD p2 = chart.Point2DtoScreen(X2, Y2, yTop, yHeight, this.axisX, this.axisY);

                    // Cheap rejection first: a segment is skipped when both of its ends lie more
                    // than the tolerance away on the same side, in X or in Y.
                    if (point.X < p1.X - deviationMax && point.X < p2.X - deviationMax)
                        continue;
                    if (p1.X + deviationMax < point.X && p2.X + deviationMax < point.X)
                        continue;
                    if (point.Y < p1.Y - deviationMax && point.Y < p2.Y - deviationMax)
                        continue;
                    if (p1.Y + deviationMax < point.Y && p2.Y + deviationMax < point.Y)
                        continue;

                    var start = new PointFloat(p1.X, p1.Y);
                    var end = new PointFloat(p2.X, p2.Y);

                    // Only segments that pass the box test pay for the exact point-to-line
                    // distance.
                    if (MathRoutines.PointDistanceFromLine(start, end, point) <= deviationMax)
                        foundIndexes.Add(i);
                }
            }
            else
            {
                // Too many points, use parallelization.
                Parallel.For(0, count, ParallelHelper.Options, () => new List<int>(),
                    (i, loopState, local) =>
                    {
                        double X1 = this.m_aLineSegments[i].AX;
                        double Y1 = this.m_aLineSegments[i].AY;
                        double X2 = this.m_aLineSegments[i].BX;
                        double Y2 = this.m_aLineSegments[i].BY;
                        PointFloatRD p1 = chart.Point2DtoScreen(X1, Y1, yTop, yHeight, this.axisX, this.axisY);
                        PointFloatRD p2 = chart.Point2DtoScreen(X2, Y2, yTop, yHeight, this.axisX, this.axisY);

                        if (point.X < p1.X - deviationMax && point.X < p2.X - deviationMax)
                            return local;
                        if (p1.X + deviationMax < point.X && p2.X + deviationMax < point.X)
                            return local;
                        if (point.Y < p1.Y - deviationMax && point.Y < p2.Y - deviationMax)
                            return local;
                        if (p1.Y + deviationMax < point.Y && p2.Y + deviationMax < point.Y)
                            return local;

                        var start = new PointFloat(p1.X, p1.Y);
                        var end = new PointFloat(p2.X, p2.Y);

                        if (MathRoutines.PointDistanceFromLine(start, end, point) <= deviationMax)
                            local.Add(i);

                        return local;
                    },
                    (results) => 
                    {
                        lock (foundIndexes)
                        {
                            foundIndexes.AddRange(results);
                        }
                    });
            }

            return foundIndexes;
        }
        /// <summary>
        /// Calculate array of line directions.
        /// </summary>
        private
        float[] CalculateLineSlopes(PointFloatRD[] aScreenCoords, PointDouble2D[] aPoints)
        {
            // Each segment occupies two consecutive screen points, so there is one angle per pair.
            int pointCount = aScreenCoords.Length / 2;
            var aResult = new float[pointCount];
            
            for (int i = 0; i < pointCount; i++)
            {
                // When both ends project to the same pixel, the screen delta gives no direction.
                // The original data segment, found through Tag, is used instead: equal X gives
                // π/2, equal Y gives 0, and any other case takes the angle from the data deltas.
                if (aScreenCoords[i * 2 + 1].Y == aScreenCoords[i * 2].Y
                    && aScreenCoords[i * 2 + 1].X == aScreenCoords[i * 2].X)
                {
                    // Points have this same pixel position.
                    int index = (int)aPoints[i * 2].Tag;
                    if (this.m_aLineSegments[index].AX == this.m_aLineSegments[index].BX)
                    {
                        // Vertical line
                        aResult[i] = (float)(System.Math.PI * 0.5);
                    }
                    else if (this.m_aLineSegments[index].AY == this.m_aLineSegments[index].BY)
                    {
                        // Horizontal line
                        aResult[i] = 0;
                    }
                    else
                    {
                        // The Y delta goes first and the X delta second, as in the screen-space
                        // call below.
                        aResult[i] = ChartTools.FindSlopeAndCorrectInvalidAngle(
                                    (float)(this.m_aLineSegments[index].BY - this.m_aLineSegments[index].AY),
                                    (float)(this.m_aLineSegments[index].BX - this.m_aLineSegments[index].AX));
                    }
                }
                else
                {                    
                    // In the usual case the angle comes from the screen-space delta, ΔY then ΔX,
                    // of the segment's two projected points.
                    aResult[i] = ChartTools.FindSlopeAndCorrectInvalidAngle(
                                aScreenCoords[i * 2 + 1].Y - aScreenCoords[i * 2].Y,
                                aScreenCoords[i * 2 + 1].X - aScreenCoords[i * 2].X);
                }
            }
            return aResult;
        }

        /// <summary>
        /// Updates the statistics and invalidates the data.
        /// </summary>
        public
        override
        void InvalidateData()
        {
            // The statistics are recomputed before the base class invalidates, so anything
            // reacting to the invalidation reads current values.
            UpdateStatistics();
            base.InvalidateData();
        }

        /// <summary>
        /// Builds draw data for one pass through the live renderer instead of the cached draw data
        /// objects. Every segment is passed, including zero-length ones, and the cache arrays are
        /// not used. The pass's existing draw data, including the kept object, is freed first, so
        /// it is cleared even when the method then returns early.
        /// </summary>
        internal
        void CreateLineDrawObject(double yLow, double yHigh, int drawMode)
        {
            FreeDrawData(drawMode, true);

            if (renderState == null || renderState.m_rd == null)
                return;

            if (m_aLineSegments == null)
                return;

            int count = this.m_aLineSegments.Length;
            // Points are laid out A, B per segment, which is the pairing that AddLineSegments
            // consumes.
            PointDouble2D[] aPoints = new PointDouble2D[count * 2];
            int pointIndex = 0;

            for (int i = 0; i < count; i++)
            {
                aPoints[pointIndex].X = this.m_aLineSegments[i].AX;
                aPoints[pointIndex++].Y = this.m_aLineSegments[i].AY;
                aPoints[pointIndex].X = this.m_aLineSegments[i].BX;
                aPoints[pointIndex++].Y = this.m_aLineSegments[i].BY;
            }

            var chart = (Views.ViewXY.ViewXY)chartControl_;

            float yTop = 0, yHeight = 0;
            axisY.GetGraphSegmentTopAndHeight(out yTop, out yHeight);

            PointFloatRD[] aScreenPoints = new PointFloatRD[aPoints.Length];
            chart.Points2D_ValueToScreenCoords(drawMode,
                                               aPoints,
                                               yTop,
                                               yHeight,
                                               yLow,
                                               yHigh,
                                               axisX, axisY,
                                               ref aScreenPoints);

            // Highlighted series use a temporary style whose color is a 50 gradient between the
            // line color and a highlight color. Blink takes the render state's highlight color and
            // Simple takes light blue, both 2 pixels wider; any other mode blends the line color
            // with itself at the original width.
            if (this.IsHighlighted())
            {
                ColorRD highlightColor = DefaultColors.LightBlueTransparent.ToColorRD();
                float sizeExtraOnMouseOver = 0;

                if (m_mouseHighlight == ChartingMVVM.Highlight.Blink)
                {
                    highlightColor = this.renderState.HighlightColor;
                    sizeExtraOnMouseOver = 2;
                }
                else if (m_mouseHighlight == ChartingMVVM.Highlight.Simple)
                {
                    highlightColor = DefaultColors.LightBlueTransparent.ToColorRD();
                    sizeExtraOnMouseOver = 2;
                }
                else
                {
                    highlightColor = m_lineStyle.m_colorReal;
                }

                // Create gradient between the color of the line style and the current highlight color
                var ls = new LineStyle((IChartNode)null);
                ls.m_dWidth = this.m_lineStyle.m_dWidth + sizeExtraOnMouseOver;
                ls.m_enumPattern = this.m_lineStyle.m_enumPattern;
                ls.m_iPatternScale = this.m_lineStyle.m_iPatternScale;
                ls.m_enumStyle = this.m_lineStyle.m_enumStyle;
                ls.m_colorReal = this.m_lineStyle.m_colorReal.CalculateGradient(highlightColor, 50d);
                ls.m_enumAntiAliasing = this.m_lineStyle.m_enumAntiAliasing;
                if (drawMode == 0)
                    this.liveDrawDataMain = this.renderState.LiveRenderer.AddLineSegments(aScreenPoints, true, ls, true);
                else
                    this.liveDrawDataHighlight = this.renderState.LiveRenderer.AddLineSegments(aScreenPoints, true, ls, true);
                // The temporary style is disposed once the live renderer has been given it.
                ls.Dispose();
                return;
            }

            // Not highlighted: the series' own style is used unchanged for whichever pass is being
            // built.
            if (drawMode == 0)
            {
                this.liveDrawDataMain = this.renderState.LiveRenderer.AddLineSegments(aScreenPoints, true, this.m_lineStyle, true);
                return;
            }
            this.liveDrawDataHighlight = this.renderState.LiveRenderer.AddLineSegments(aScreenPoints, true, this.m_lineStyle, true);
        }
        /// <summary>
        /// Disposes all draw data, drops the segment array, and reports the change to the chart
        /// through OnChildChanged.
        /// </summary>
        public
        override
        void Clear()
        {
            FreeDrawData(true);
            this.m_aLineSegments = null;
            OnChildChanged(this, this, 0u, "");
        }

        /// <summary>
        /// Frees the drawdata of the given draw mode.
        /// </summary>
        /// <param name="drawMode"></param>
        /// <param name="freeMainDrawData">
        /// Also dispose the kept drawdata.
        /// </param>
        internal
        void FreeDrawData(int drawMode, bool freeMainDrawData = false)
        {
            // The base class frees its own draw data without the kept objects, and the title's
            // draw data is freed as well.
            base.FreeDrawData(false);
            if (m_title != null)
                m_title.FreeDrawData();

            if (drawMode == 0)
            {
                // With freeMainDrawData, every range and the kept drawdataLineSelected are
                // disposed.
                if (freeMainDrawData)
                {
                    this.drawdataLine.DisposeAll();
                    drawdataCirc.DisposeAndNull(ref this.drawdataLineSelected);
                }
                else
                {
                    // Without it, every range's draw data is disposed except drawdataLineSelected,
                    // which survives so CreateDrawObjects can refill it for range 0. The ranges
                    // are then removed.
                    foreach (DrawDataRange range in this.drawdataLine)
                    {
                        foreach (drawdataCirc data in range.l_drawdata)
                        {
                            drawdataCirc dataCast = data as drawdataCirc;
                            if (dataCast != null && dataCast != this.drawdataLineSelected)
                                dataCast.Dispose();
                        }
                    }
                    this.drawdataLine.Clear();
                }
                // Whatever was freed, this pass must be rebuilt before it draws again.
                this.invalidMain = true;
            }
            else
            {
                // The highlight draw data is disposed only when freeMainDrawData is set, but the
                // pass is marked invalid either way.
                if (freeMainDrawData)
                {
                    drawdataCirc.DisposeAndNull(ref this.drawdataLinesHighlight);
                }
                this.invalidHighlight = true;
            }
        }

        /// <summary>
        /// Frees both passes, then clears the title's last measured rectangles so its layout is
        /// computed again.
        /// </summary>
        internal
        override
        void FreeDrawData(bool freeMainDrawData = false)
        {
            FreeDrawData(0, freeMainDrawData);
            FreeDrawData(1, freeMainDrawData);

            if (m_title != null)
            {
                m_title.rectLast = RectangleRD.Empty;
                m_title.rectLastOutside = RectangleRD.Empty;
            }
        }

        /// <summary>
        /// Disposes this series' label draw data for both passes, then lets the base class free its
        /// cursor and label data.
        /// </summary>
        internal
        override void FreeCursorAndLabelDrawData()
        {
            drawdataCirc.DisposeAndNull(ref this.drawdataLabelMain);
            drawdataCirc.DisposeAndNull(ref this.drawdataLabelHighlight);

            base.FreeCursorAndLabelDrawData();
        }

        public
        override
        String ToString()
        {
            // Always returns an empty string.
            return "";
        }
        /// <summary>
        /// Recomputes point count and X/Y extents from the segment array, then publishes them
        /// through StatisticsProperty. PointCount is twice the segment count, and VisiblePointCount
        /// is set to the segment count. Example: one segment (0,1)-(4,-2) gives X 0..4, Y -2..1 and
        /// PointCount 2. With a null array the statistics are published as invalid; with an empty
        /// array they are valid but the minimums stay at double.MaxValue and the maximums at
        /// double.MinValue.
        /// </summary>
        internal
        void UpdateStatistics()
        {
            m_stat.PointCount = 0;
            m_stat.StatDataValid = false;
            m_stat.VisiblePointCount = 0;

            if (m_aLineSegments != null)
            {
                int count = this.m_aLineSegments.Length;

                m_stat.PointCount = count * 2;

                double xMin = double.MaxValue;
                double xMax = double.MinValue;
                double yMin = double.MaxValue;
                double yMax = double.MinValue;

                for (int i = 0; i < count; i++)
                {
                    // X values
                    if (m_aLineSegments[i].AX < xMin)
                        xMin = m_aLineSegments[i].AX;
                    if (m_aLineSegments[i].AX > xMax)
                        xMax = m_aLineSegments[i].AX;

                    if (m_aLineSegments[i].BX < xMin)
                        xMin = m_aLineSegments[i].BX;
                    if (m_aLineSegments[i].BX > xMax)
                        xMax = m_aLineSegments[i].BX;

                    //Y values
                    if (this.m_aLineSegments[i].AY < yMin)
                        yMin = m_aLineSegments[i].AY;
                    if (this.m_aLineSegments[i].AY > yMax)
                        yMax = m_aLineSegments[i].AY;

                    if (this.m_aLineSegments[i].BY < yMin)
                        yMin = m_aLineSegments[i].BY;
                    if (this.m_aLineSegments[i].BY > yMax)
                        yMax = m_aLineSegments[i].BY;
                }

                // The visible extents are the same as the full extents, because no view clipping
                // is applied here.
                m_stat.VisibleXMin = xMin;
                m_stat.VisibleXMax = xMax;
                m_stat.VisibleYMin = yMin;
                m_stat.VisibleYMax = yMax;

                m_stat.XMin = xMin;
                m_stat.XMax = xMax;


                m_stat.VisiblePointCount = count;
                m_stat.StatDataValid = true;
            }

            // SetCurrentValue is used so the value changes without replacing any binding on
            // Statistics.
            SetCurrentValue(StatisticsProperty, m_stat);
        }

        internal
        override
        bool OnParentChanged(IChartNodeInt parent)
        {
            // Passes the new parent down to the line style and the title, creating defaults for
            // either one that is missing. The result is true if any of the three calls reported
            // true.
            bool invalidEvent = base.OnParentChanged(parent);

            if (m_lineStyle != null)
                invalidEvent |= m_lineStyle.OnParentChanged(this);
            else
                InitTheming_LineStyle();
            if (m_title != null)
                invalidEvent |= m_title.OnParentChanged(this);
            else
                InitTheming_Title();
            return invalidEvent;
        }

        #region ------------------------------- LOAD AND SAVE -------------------------------

        /// <summary>
        /// Reads segments from a CSV file, four numbers per row in the order AX, AY, BX, BY. It
        /// returns false for an invalid file or when ChartTools reports failure. On success the
        /// segments replace Lines, which runs the property callback that updates the statistics and
        /// notifies the chart.
        /// </summary>
        public override bool LoadFromCSV(String file, SeparatorCSV separator)
        {
            if (!ChartTools.ValidateFile(file))
                return false;

            List<SegmentLine> l = new List<SegmentLine>();

            char cc, cd;
            // Splits the separator setting into the column character, used for splitting here, and
            // the decimal character.
            ChartTools.ExctractColDecFromSeparator(separator, out cc, out cd);

            ChartTools.LineParser fCheck =
                (string line) =>
                {
                    var vals = line.Split(cc);
                    // A row whose field count is not exactly four is rejected by returning false
                    // to the line parser.
                    if (vals.Length != 4)
                        return false;
                    SegmentLine seg = new SegmentLine();
                    seg.AX = ExctractDouble(vals[0]);
                    seg.AY = ExctractDouble(vals[1]);
                    seg.BX = ExctractDouble(vals[2]);
                    seg.BY = ExctractDouble(vals[3]);
                    l.Add(seg);
                    return true;
                };

            // Item1 of the returned tuple decides success. On failure the collected list is
            // discarded and Lines is left unchanged.
            var tupleSuccess = ChartTools.LoadFromCSV(file, separator, fCheck);
            if (tupleSuccess.Item1)
            {
                this.Lines = l.ToArray();
                return true;
            }
            return false;
        }

        /// <summary>
        /// Writes a header row and then one row per segment, using the column and decimal
        /// separators from the separator setting. File.CreateText creates or overwrites the file.
        /// When the segment array is null an empty file is written and true is still returned.
        /// </summary>
        public override bool SaveToCSV(String file, SeparatorCSV separator)
        {
            bool result = false;

            ChartTools.GetFileInfoFromPath(file);
            using (StreamWriter sw = System.IO.File.CreateText(file))
            {
                if (m_aLineSegments != null)
                {
                    SegmentLine[] line = this.m_aLineSegments;
                    char colSep, decSep;
                    ChartTools.ExctractColDecFromSeparator(separator, out colSep, out decSep);
                    // The header ends with a column separator, while the data rows written below
                    // do not.
                    sw.WriteLine("AX" + colSep + "AY" + colSep + "BX" + colSep + "BY" + colSep);

                    int count = line.Length;
                    for (int i = 0; i < count; i++)
                    {
                        var seg = line[i];

                        // DoubleToString applies the chosen decimal separator, so the numbers do
                        // not collide with the column separator.
                        var str = string.Format("{0}{1}{2}{3}{4}{5}{6}", ChartTools.DoubleToString(seg.AX,
                            decSep), colSep,
                            ChartTools.DoubleToString(seg.AY, decSep), colSep,
                            ChartTools.DoubleToString(seg.BX, decSep), colSep,
                            ChartTools.DoubleToString(seg.BY, decSep));
                        sw.WriteLine(str);
                    }
                }
                // Reached only when nothing above has thrown; an exception from opening or writing
                // the file propagates to the caller.
                result = true;
            }
            return result;
        }
        #endregion

        #region IDataCursorImplementation<PointDouble2D> Members

        /// <summary>
        /// Finds the data point the cursor should show for a screen position. The result is NaN
        /// when the series is hidden, has no segments, or no X axis segment lies under the point.
        /// Segments entirely outside the axis segment's view range are skipped.
        /// </summary>
        PointDouble2D IDataCursor<PointDouble2D>.GetNearestDataPoint(PointFloatRD point, DataCursor.DataCursor cursor, out PointFloatRD snappedScreenP2D, out float dist)
        {
            dist = float.MaxValue;
            int visiblePointCount = this.m_aLineSegments != null ? this.m_aLineSegments.Length : 0;
            if (this.m_bVisible == false || visiblePointCount < 1)
            {
                snappedScreenP2D = new PointFloatRD(float.NaN, float.NaN);
                return new PointDouble2D(double.NaN, double.NaN);
            }

            // The axis segment under the pointer supplies the view range and the value-to-pixel
            // mapping used for every segment below.
            int intGraphX = this.axisX.CoordToX(point.X);
            AxisSegmentX currentAxisSegment = this.axisX.GetAxisSegmentAtPoint((int)point.X, (int)point.Y, intGraphX, false);

            if (currentAxisSegment == null)
            {
                snappedScreenP2D = new PointFloatRD(float.NaN, float.NaN);
                return new PointDouble2D(double.NaN, double.NaN);
            }

            float closestDist = float.MaxValue;
            var closestScreenPoint = new PointFloatRD(float.NaN, float.NaN);
            var closestDataPoint = new PointDouble2D(double.NaN, double.NaN);
            for (int i = 0; i < visiblePointCount; i++)
            {
                SegmentLine segment = this.m_aLineSegments[i];

                double tempX1 = segment.AX;
                double tempY1 = segment.AY;

                double tempX2 = segment.BX;
                double tempY2 = segment.BY;

                // don't process points that are outside visible screen area
                if (tempX1 < currentAxisSegment.ViewMin &&
                    tempX2 < currentAxisSegment.ViewMin)
                {
                    continue;
                }
                if (currentAxisSegment.ViewMax < tempX1 &&
                    currentAxisSegment.ViewMax < tempX2)
                {
                    continue;
                }

                // Snap mode measures the distance to both endpoints of each segment. Ties use <=,
                // so a later endpoint wins over an earlier one at the same distance.
                if (cursor.m_bSnapToNearestDataPoint)
                {
                    // Adding 0.5 before the int cast rounds to the nearest pixel, and a reversed
                    // axis shifts one more pixel left. Example: 10.6 becomes 11.1 and truncates to
                    // 11.
                    float pixelX1 = this.axisX.m_bReversed ?
                        this.axisX.ValueToX(tempX1, false, currentAxisSegment) + 0.5f - 1 :
                        this.axisX.ValueToX(tempX1, false, currentAxisSegment) + 0.5f;
                    // A NaN pixel, where the value cannot be mapped, skips that endpoint.
                    if (!float.IsNaN(pixelX1))
                    {
                        var screenPoint1 = new PointFloatRD();
                        screenPoint1.X = (int)pixelX1;
                        screenPoint1.Y = (float)Math.Floor(this.axisY.ValueToY(tempY1) + 0.5);
                        float dist1 = MathRoutines.DistancePointPoint(point, screenPoint1);
                        if (dist1 <= closestDist)
                        {
                            closestDist = dist1;
                            closestDataPoint.X = tempX1;
                            closestDataPoint.Y = tempY1;
                            closestScreenPoint = screenPoint1;
                        }
                    }

                    float pixelX2 = this.axisX.m_bReversed ?
                        this.axisX.ValueToX(tempX2, false, currentAxisSegment) + 0.5f - 1 :
                        this.axisX.ValueToX(tempX2, false, currentAxisSegment) + 0.5f;
                    if (!float.IsNaN(pixelX2))
                    {
                        var screenPoint2 = new PointFloatRD();
                        screenPoint2.X = (int)pixelX2;
                        screenPoint2.Y = (float)Math.Floor(this.axisY.ValueToY(tempY2) + 0.5);
                        float dist2 = MathRoutines.DistancePointPoint(point, screenPoint2);
                        if (dist2 <= closestDist)
                        {
                            closestDist = dist2;
                            closestDataPoint.X = tempX2;
                            closestDataPoint.Y = tempY2;
                            closestScreenPoint = screenPoint2;

                        }
                    }
                }
                else
                {
                    bool isOverPoint;
                    // Without snapping, the base-class helper compares the pointer against the
                    // segment and updates the closest distance, screen point and data point
                    // through ref.
                    AnalyzePointClosestMouse(point,
                                             ref closestDist,
                                             ref closestScreenPoint,
                                             ref closestDataPoint,
                                             tempX1,
                                             tempY1,
                                             tempX2,
                                             tempY2,
                                             currentAxisSegment,
                                             this.m_bLimitYToStackSegment,
                                             out isOverPoint,
                                             false);
                }
            }

            // The best match across all visible segments; it stays NaN when none qualified.
            snappedScreenP2D = closestScreenPoint;
            return closestDataPoint;
        }

        internal
        override
        string GetLegendBoxMarkerText()
        {
            // Without a title the legend marker text is empty.
            if (m_title == null)
                return "";
            return m_title.m_strTitleText;
        }
        internal
        override
        ColorRD GetLegendBoxColor()
        {
            // The legend color is the line style's rendering color.
            return m_lineStyle.m_colorReal;
        }

        #endregion
    }
}
