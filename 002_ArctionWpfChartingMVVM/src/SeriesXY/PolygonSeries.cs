/*
 * Draws an XY chart series as a filled polygon with an optional outline, built from an array of
 * data points, and exposes its settings as WPF dependency properties. Each property's change
 * callback copies the new value into an internal backing field and raises a change flag. During
 * rendering, Calculate reads the points under m_syncRoot, updates statistics, closes the outline,
 * converts points to screen coordinates and triangulates the area. It then builds line and
 * triangle draw data, either into per-perspective lists (coordinate system 0) or into single
 * draw-data fields. Hit testing, the data cursor and hover highlighting read that cached draw
 * data, FreeDrawData discards it so the next Calculate rebuilds it, and points can be loaded from
 * and saved to CSV files.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using System.Windows;
using System.Xml.Serialization;
using Arction.RenderingDefinitions;
using Arction.RenderingEngine;
using Arction.Wpf.ChartingMVVM.Axes;
using Arction.Wpf.ChartingMVVM.DataCursor;
using Arction.Wpf.ChartingMVVM.Maps;
using Arction.Wpf.ChartingMVVM.Series3D;
using Arction.Wpf.ChartingMVVM.Titles;
using Arction.Wpf.ChartingMVVM.Views;
using Arction.Wpf.ChartingMVVM.Views.ViewXY;

namespace Arction.Wpf.ChartingMVVM.SeriesXY
{
    /// <summary>
    /// Polygon series. Points must be in clockwise order.
    /// </summary>
    [Serializable()]
    [Description("Polygon series. Points must be in clockwise order.")]
    public class PolygonSeries : SeriesBaseXY, IDataCursor<PointDouble2D>
    {
    #region dependency properties

        /// <summary>
        /// Triangulation conversion progress indication.
        /// </summary>
        [Description("Triangulation conversion progress indication.")]
        public enum ConversionProgress
        {
            /// <summary>
            /// Conversion is running.
            /// </summary>
            [Description("Conversion is running.")]
            Running,

            /// <summary>
            /// Conversion is done.
            /// </summary>
            [Description("Conversion is done.")]
            Done,
        }

        /// <summary>
        /// Gets or sets if antialias area is drawn. This is a dependency property.
        /// </summary>
        [Description("Gets or sets if antialias area is drawn. This is a dependency property.")]
        [DefaultValue(false)]
        public bool Antialias
        {
            get => (bool)GetValue(AntialiasProperty);
            set => SetValue(AntialiasProperty, value);
        }
        /// <summary>
        /// Identifies the Arction.Wpf.ChartingMVVM.SeriesXY.PolygonSeries.Antialias dependency property.
        /// </summary>
        public static readonly DependencyProperty AntialiasProperty = DependencyProperty.Register(
            nameof(Antialias), typeof(bool), typeof(PolygonSeries), new PropertyMetadata(false, (s, e) =>
                {
                    // Every property callback below follows the same pattern: cast the sender,
                    // compare the new value with the backing field, and return early when they
                    // match. This makes writes that come back through SetCurrentValue end without
                    // a second change notification.
                    PolygonSeries ownerT = (PolygonSeries)s;
                    bool validValue = (bool)e.NewValue;

                    if (ownerT.m_bAntialias == validValue)
                    {
                        return;
                    }

                    ownerT.m_bAntialias = validValue;
                    // Antialias is reported with flag 32u, the same value InvalidateData passes to
                    // force recalculation.
                    ownerT.OnPropertyChanged(32u, null);
                })
        );
        /// <summary>
        /// Backing field read by the rendering code; the callback above keeps it in step with
        /// AntialiasProperty.
        /// </summary>
        internal bool m_bAntialias = false;

        /// <summary>
        /// Gets or sets series title. This is a dependency property.
        /// </summary>
        [Description("Gets or sets series title. This is a dependency property.")]
        public PolygonSeriesTitle Title { get => (PolygonSeriesTitle) GetValue(TitleProperty); set => SetValue(TitleProperty, value); }
        /// <summary>
        /// Identifies the Arction.Wpf.ChartingMVVM.SeriesXY.PolygonSeries.Title dependency property.
        /// </summary>
        public static readonly DependencyProperty TitleProperty = DependencyProperty.Register(
            nameof(Title), typeof(PolygonSeriesTitle), typeof(PolygonSeries), new PropertyMetadata(null, (s, e) =>
                {
                    PolygonSeries ownerT = (PolygonSeries)s;
                    PolygonSeriesTitle validValue = (PolygonSeriesTitle)e.NewValue;

                    if (ownerT.m_title == validValue)
                    {
                        return;
                    }

                    // ConstructTitle disposes the previous title when a different one arrives.
                    // Setting Title to null builds a fresh default title, which calls
                    // SetCurrentValue(TitleProperty, ...) and re-enters this callback. The
                    // re-entry finds m_title equal to the new value and returns, so only this
                    // outer call reaches OnPropertyChanged.
                    ownerT.ConstructTitle(validValue);
                    ownerT.OnPropertyChanged(0u, null);
                })
        );
        /// <summary>
        /// Title whose text feeds the legend box text and whose color feeds the legend box color; a
        /// null assignment is replaced by a new default, so after a Title change it is not left
        /// null.
        /// </summary>
        internal PolygonSeriesTitle m_title;

        /// <summary>
        /// Gets or sets polygon fill. This is a dependency property.
        /// </summary>
        [Description("Gets or sets polygon fill. This is a dependency property.")]
        public Fill Fill { get => (Fill)GetValue(FillProperty); set => SetValue(FillProperty, value); }
        /// <summary>
        /// Identifies the Arction.Wpf.ChartingMVVM.SeriesXY.PolygonSeries.Fill dependency property.
        /// </summary>
        public static readonly DependencyProperty FillProperty = DependencyProperty.Register(
            nameof(Fill), typeof(Fill), typeof(PolygonSeries), new PropertyMetadata(null, (s, e) =>
                {
                    PolygonSeries ownerT = (PolygonSeries)s;
                    Fill validValue = (Fill)e.NewValue;

                    if (ownerT.m_fill == validValue)
                    {
                        return;
                    }

                    // Same replace-or-rebuild rule as Title: a different fill disposes the old
                    // one, and null is replaced by a new default Fill from ConstructPalette.
                    ownerT.ConstructFill(validValue);
                    ownerT.OnPropertyChanged(0u, null);
                })
        );
        internal Fill m_fill;

        /// <summary>
        /// Gets or sets border style. This is a dependency property.
        /// </summary>
        [Description("Gets or sets border style. This is a dependency property.")]
        public LineStyle Border { get => (LineStyle)GetValue(BorderProperty); set => SetValue(BorderProperty, value); }
        /// <summary>
        /// Identifies the Arction.Wpf.ChartingMVVM.SeriesXY.PolygonSeries.Border dependency property.
        /// </summary>
        public static readonly DependencyProperty BorderProperty = DependencyProperty.Register(
            nameof(Border), typeof(LineStyle), typeof(PolygonSeries), new PropertyMetadata(null, (s, e) =>
                {
                    PolygonSeries ownerT = (PolygonSeries)s;
                    LineStyle validValue = (LineStyle)e.NewValue;

                    if (ownerT.m_lineStyle == validValue)
                    {
                        return;
                    }

                    // Same replace-or-rebuild rule for the border LineStyle; null falls back to
                    // the defaults set in ConstructLP (black, width 2, normal antialiasing).
                    ownerT.ConstructBorder(validValue);
                    ownerT.OnPropertyChanged(0u, null);
                })
        );
        internal LineStyle m_lineStyle;

        /// <summary>
        /// Gets or sets if show border. This is a dependency property.
        /// </summary>
        [Description("Gets or sets if show border. This is a dependency property.")]
        [DefaultValue(true)]
        public bool BorderVisible
        {
            get => (bool)GetValue(BorderVisibleProperty);
            set => SetValue(BorderVisibleProperty, value);
        }
        /// <summary>
        /// Identifies the Arction.Wpf.ChartingMVVM.SeriesXY.PolygonSeries.BorderVisible dependency property.
        /// </summary>
        public static readonly DependencyProperty BorderVisibleProperty = DependencyProperty.Register(
            nameof(BorderVisible), typeof(bool), typeof(PolygonSeries), new PropertyMetadata(true, (s, e) =>
                {
                    PolygonSeries ownerT = (PolygonSeries)s;
                    bool validValue = (bool)e.NewValue;

                    if (ownerT.m_bBorderVisible == validValue)
                    {
                        return;
                    }

                    ownerT.m_bBorderVisible = validValue;
                    // Showing or hiding the border raises 32u; Calculate reads m_bBorderVisible to
                    // decide whether any outline draw data is built at all.
                    ownerT.OnPropertyChanged(32u, null);
                })
        );
        /// <summary>
        /// Starts true to match the dependency property's default metadata.
        /// </summary>
        internal bool m_bBorderVisible = true;

        /// <summary>
        /// Gets or sets series points. This is a dependency property.
        /// </summary>
        [Description("Gets or sets series points. This is a dependency property.")]
        public PointDouble2D[] Points { get => GetValue(PointsProperty) as PointDouble2D[]; set => SetValue(PointsProperty, value); }
        /// <summary>
        /// Identifies the Arction.Wpf.ChartingMVVM.SeriesXY.PolygonSeries.Points dependency property.
        /// </summary>
        public static readonly DependencyProperty PointsProperty = DependencyProperty.Register(
            nameof(Points), typeof(PointDouble2D[]), typeof(PolygonSeries), new PropertyMetadata(null, (s, e) =>
                {
                    PolygonSeries ownerT = (PolygonSeries)s;
                    PointDouble2D[] validValue = (PointDouble2D[])e.NewValue;

                    if (ownerT.m_aPoints == validValue)
                    {
                        return;
                    }

                    // SetPoints swaps the array, count and statistics count under the lock. The
                    // count is then mirrored into PointCountProperty: a 5-element array makes
                    // PointCount 5, and null makes it 0.
                    ownerT.SetPoints(validValue);
                    ownerT.SetCurrentValue(PointCountProperty, ownerT.m_iPointCount);
                    ownerT.OnPropertyChanged(32u, null);
                })
        );
        /// <summary>
        /// Starts as an empty array, not null; SetPoints and Dispose can later store null, so
        /// several readers check for null before using it.
        /// </summary>
        internal PointDouble2D[] m_aPoints = new PointDouble2D[0];

        /// <summary>
        /// Gets or sets simple highlight color when user interactive device over. This is a dependency property.
        /// </summary>
        [Description("Gets or sets simple highlight color when user interactive device over. This is a dependency property.")]
        public System.Windows.Media.Color SimpleHighlightColor
        {
            get => (System.Windows.Media.Color)GetValue(SimpleHighlightColorProperty);
            set => SetValue(SimpleHighlightColorProperty, value);
        }
        /// <summary>
        /// Identifies the Arction.Wpf.ChartingMVVM.SeriesXY.PolygonSeries.SimpleHighlightColor dependency property.
        /// </summary>
        public static readonly DependencyProperty SimpleHighlightColorProperty = DependencyProperty.Register(
            nameof(SimpleHighlightColor), typeof(System.Windows.Media.Color), typeof(PolygonSeries), new PropertyMetadata(System.Windows.Media.Color.FromArgb(128, System.Windows.Media.Colors.White.R, System.Windows.Media.Colors.White.G, System.Windows.Media.Colors.White.B), (s, e) =>
                {
                    PolygonSeries ownerT = (PolygonSeries)s;
                    System.Windows.Media.Color validValue = (System.Windows.Media.Color)e.NewValue;

                    // Color is a value type, so this compares ARGB components, not references.
                    if (ownerT.m_colorSimpleHighlightUI == validValue)
                    {
                        return;
                    }
                    // Keeps the WPF Color and its render-side ColorRD copy together, because
                    // rendering reads the ColorRD and the dependency property holds the WPF value.
                    ownerT.SetSimpleHighlight(validValue);
                    ownerT.OnPropertyChanged(32u, null);
                })
        );
        internal System.Windows.Media.Color m_colorSimpleHighlightUI;

        /// <summary>
        /// Gets or sets if draw behind series. This is a dependency property.
        /// </summary>
        [Description("Gets or sets if draw behind series. This is a dependency property.")]
        [DefaultValue(false)]
        public bool Behind { get => (bool)GetValue(BehindProperty); set => SetValue(BehindProperty, value); }
        /// <summary>
        /// Identifies the Arction.Wpf.ChartingMVVM.SeriesXY.PolygonSeries.Behind dependency property.
        /// </summary>
        public static readonly DependencyProperty BehindProperty = DependencyProperty.Register(
            nameof(Behind), typeof(bool), typeof(PolygonSeries), new PropertyMetadata(false, (s, e) =>
                {
                    PolygonSeries ownerT = (PolygonSeries)s;
                    bool validValue = (bool)e.NewValue;

                    if (ownerT.m_bBehind == validValue)
                    {
                        return;
                    }

                    ownerT.m_bBehind = validValue;
                    // Behind is raised with flag 0u, as Title, Fill and Border are, rather than
                    // 32u.
                    ownerT.OnPropertyChanged(0u, null);
                })
        );
        /// <summary>
        /// Starts false to match the dependency property's default metadata.
        /// </summary>
        internal bool m_bBehind = false;

        /// <summary>
        /// Gets statistics of the series. This is a dependency property.
        /// </summary>
        [Description("Gets statistics of the series. This is a dependency property.")]
        public LineSeriesStat Statistics => (LineSeriesStat)GetValue(StatisticsProperty);
        /// <summary>
        /// Identifies the Arction.Wpf.ChartingMVVM.SeriesXY.PolygonSeries.Statistics dependency property.
        /// </summary>
        public static readonly DependencyProperty StatisticsProperty = DependencyProperty.Register(
            nameof(Statistics), typeof(LineSeriesStat), typeof(PolygonSeries), new PropertyMetadata(default(LineSeriesStat), new PropertyChangedCallback(UserInteractiveObject.OnPropertyValueChanged))
        );
        /// <summary>
        /// Statistics filled by Calculate (X and Y extents and point count) and by SetPoints (point
        /// count). StatDataValid stays false until a Calculate pass finishes the min/max scan.
        /// </summary>
        [NonSerialized]
        internal LineSeriesStat statsDA;
        /// <summary>
        /// Intersections of poligon lines is allowed.
        /// </summary>
        [Description("Intersections of poligon lines is allowed.")]
        public bool IntersectionsAllowed
        {
            get => (bool)GetValue(IntersectionsAllowedProperty);
            set => SetValue(IntersectionsAllowedProperty, value);
        }
        /// <summary>
        /// Identifies the Arction.Wpf.ChartingMVVM.SeriesXY.PolygonSeries.IntersectionsAllowed dependency property.
        /// </summary>
        public static readonly DependencyProperty IntersectionsAllowedProperty = DependencyProperty.Register(
            nameof(IntersectionsAllowed), typeof(bool), typeof(PolygonSeries), new PropertyMetadata(false, (s, e) =>
                {
                    PolygonSeries ownerT = (PolygonSeries)s;
                    bool validValue = (bool)e.NewValue;

                    if (ownerT.m_intersectionsAllowed == validValue)
                    {
                        return;
                    }

                    ownerT.m_intersectionsAllowed = validValue;
                    // The stored flag is handed to the triangulator in CalcPolygonTriangles.
                    ownerT.OnPropertyChanged(32u, null);
                })
        );
        internal bool m_intersectionsAllowed;

        /// <summary>
        /// Identifies the point count dependency property.
        /// </summary>
        public static readonly DependencyProperty PointCountProperty = DependencyProperty.Register(
            "PointCount", typeof(int), typeof(PolygonSeries), new PropertyMetadata(0, new PropertyChangedCallback(UserInteractiveObject.OnPropertyValueChanged))
        );

        /// <summary>
        /// Minimum signed cross product an ear must reach in the ear-test overload of
        /// PointInTriangle; smaller values, including zero for collinear corners, reject the
        /// candidate.
        /// </summary>
        private static float EPSILON = (float)0.000000001;

        /// <summary>
        /// Cursor tracking enabled. This is a dependency property.
        /// </summary>
        [Description("Cursor tracking enabled. This is a dependency property.")]
        [DefaultValue(false)]
        public bool CursorTrackEnabled
        {
            get { return (bool)GetValue(CursorTrackEnabledProperty); }
            set { SetValue(CursorTrackEnabledProperty, value); }
        }
        /// <summary>
        /// Identifies the Arction.Wpf.ChartingMVVM.SeriesXY.PolygonSeries.CursorTrackEnabled dependency property.
        /// </summary>
        public static readonly DependencyProperty CursorTrackEnabledProperty = ChartNode.AddProperty<bool, PolygonSeries>(nameof(CursorTrackEnabled), true,
            new PropertyChangedCallback(UserInteractiveObject.OnTrackedPropertyChanged),
            null, null);

    #endregion

        /// <summary>
        /// Flat triangle list from the triangulator in data coordinates, three consecutive points
        /// per triangle; used for the fill and for the center-of-gravity title anchor.
        /// </summary>
        [NonSerialized]
        internal PointDouble2D[] m_aPointsFromTriangulation;
        [NonSerialized]
        internal DrawData m_drawDataArea;
        [NonSerialized]
        internal DrawData m_drawDataBorder;
        /// <summary>
        /// The Thin variants hold a one-pixel copy of the outline built with pattern value -1; the
        /// plain ones use the border's own width and pattern.
        /// </summary>
        [NonSerialized]
        internal DrawData m_drawDataBorderThin;
        [NonSerialized]
        internal DrawData m_drawDataGridBorder;
        [NonSerialized]
        internal DrawData m_drawDataGridBorderThin;
        /// <summary>
        /// Screen-space bounding box for coordinate systems other than 0, clipped to the viewport;
        /// IsPositionOver uses it as a quick rejection before the precise tests.
        /// </summary>
        [NonSerialized]
        internal RectangleRD m_rectBoundingBox;
        /// <summary>
        /// Number of points in m_aPoints; Calculate loops to this count and returns early when it
        /// is below 1.
        /// </summary>
        [NonSerialized]
        internal int m_iPointCount;
        /// <summary>
        /// Cleared by SetPoints, so points assigned through the property are not flagged as
        /// designer-generated.
        /// </summary>
        internal bool m_bPointsCreatedByDesignerRandomizer;
        [NonSerialized]
        internal PointFloat m_pTitleAlignmentCenterGravity;
        /// <summary>
        /// Triangle vertices converted to screen coordinates; feeds the fill draw data and the
        /// inside test in the data cursor.
        /// </summary>
        [NonSerialized]
        internal PointFloat[] m_aPointsTranslated;
        /// <summary>
        /// Outline vertices in screen coordinates, including the closing copy of point 0 when
        /// Calculate appends one, so its length can be m_aPoints.Length + 1.
        /// </summary>
        [NonSerialized]
        internal PointFloat[] m_rdPoints;
        [NonSerialized]
        internal ColorRD m_colorSimpleHighlightRD = ColorRD.FromArgb(128, ColorRD.White);
        /// <summary>
        /// The three DrawDataList lists and m_rdinRPList are parallel: CalcPolygonQuadList appends
        /// one entry to each at a time. A single index then refers, in all four, to the draw data
        /// and clipped box built for one perspective matrix of the X axis.
        /// </summary>
        [NonSerialized]
        internal List<DrawDataList> m_areaRPList = new List<DrawDataList>();
        [NonSerialized]
        internal List<DrawDataList> m_lineRPList = new List<DrawDataList>();
        [NonSerialized]
        internal List<DrawDataList> m_lineList = new List<DrawDataList>();
        [NonSerialized]
        internal List<RectangleRD> m_rdinRPList = new List<RectangleRD>();
        /// <summary>
        /// Set false before Calculate's stack-segment test and true once the series passes it, so
        /// it tells whether the last full Calculate pass placed the polygon on screen.
        /// </summary>
        [NonSerialized]
        internal bool m_bSetVisible = true;
        /// <summary>
        /// Set by SetPoints, Dispose and InvalidateData; CalcPolygonTriangles does nothing while it
        /// is false.
        /// </summary>
        private bool m_bTrianglesDirty = true;

        /// <summary>
        /// Initializes an instance of Arction.Wpf.ChartingMVVM.SeriesXY.PolygonSeries class using default constructor.
        /// </summary>
        public PolygonSeries()
        {
            // No owner or axes are set here; Calculate returns without drawing until both axes and
            // a chart with an XY view are present.
            Construct();
        }

        /// <summary>
        /// Creates an instance of Arction.Wpf.ChartingMVVM.SeriesXY.PolygonSeries class.
        /// </summary>
        /// <param name="owner">View which owns the object. Null if no owner is specified.</param>
        /// <param name="axisX">X axis.</param>
        /// <param name="axisY">Y axis.</param>
        public PolygonSeries(
            Views.ViewXY.ViewXY owner,
            AxisX axisX,
            AxisY axisY)
            : base((IChartNode)owner)
        {
            // Axes are assigned before View_PropertyChanged and Construct, so both run with the
            // axes already in place.
            m_axisY = axisY;
            m_axisX = axisX;

            View_PropertyChanged(owner);
            Construct();
        }

        /// <summary>
        /// Constructs the object and sets default values.
        /// </summary>
        protected override void Construct()
        {
            // Children are built in the order fill, border, title. Each helper disposes an
            // existing instance first, so Construct can run again, as SetOwners does when the
            // title is null.
            base.Construct();

            ConstructPalette();
            ConstructLP();
            ConstructTitle();

            statsDA.StatDataValid = false;

            // m_colorSimpleHighlightRD starts as white with alpha 128. Passing it back through
            // SetSimpleHighlight makes the WPF color and the render color agree before both
            // dependency properties are seeded.
            SetSimpleHighlight(m_colorSimpleHighlightRD.ToColor());
            SetCurrentValue(StatisticsProperty, statsDA);
            SetCurrentValue(SimpleHighlightColorProperty, m_colorSimpleHighlightUI);
        }

        /// <summary>
        /// Sets simple highlight color.
        /// </summary>
        /// <param name="value">Simple highlight color.</param>
        private void SetSimpleHighlight(System.Windows.Media.Color value)
        {
            m_colorSimpleHighlightUI = value;
            m_colorSimpleHighlightRD = m_colorSimpleHighlightUI.ToColorRD();
        }

        /// <summary>
        /// This method constructs object into new state by disposing childs and setting default values.
        /// </summary>
        /// <param name="disposing"></param>
        protected override void Dispose(bool disposing)
        {
            // Children are disposed only when disposing is true. The references and the points are
            // cleared in both cases, so later calls see null.
            if (disposing)
            {
                if (m_title != null)
                {
                    m_title.Dispose();
                }

                if (m_fill != null)
                {
                    m_fill.Dispose();
                }

                if (m_lineStyle != null)
                {
                    m_lineStyle.Dispose();
                }

            }
            // Marks the triangulation stale so any later Calculate on this instance triangulates
            // again.
            m_bTrianglesDirty = true;
            m_title = null;
            m_fill = null;
            m_lineStyle = null;
            m_aPoints = null;
            base.Dispose(disposing);
        }

        /// <summary>
        /// Contructs title.
        /// </summary>
        private void ConstructTitle()
        {
            // Any existing title is disposed before being replaced.
            if (m_title != null)
            {
                m_title.Dispose();
            }

            m_title = new PolygonSeriesTitle(this);

            // The new title's shadow gets the title as its owner, and LimitInsideGraphMargins is
            // turned on in both the field and the dependency property so the two match.
            m_title.m_shadow.SetOwners(m_title);

            m_title.m_bLimitInsideGraphMargins = true;

            m_title.SetCurrentValue(PolygonSeriesTitle.LimitInsideGraphMarginsProperty, m_title.m_bLimitInsideGraphMargins);

            // SetCurrentValue re-enters the Title callback, which returns at once because m_title
            // already holds this instance.
            SetCurrentValue(TitleProperty, m_title);
        }

        /// <summary>
        /// Contructs fill.
        /// </summary>
        private void ConstructPalette()
        {
            if (m_fill != null)
            {
                m_fill.Dispose();
            }

            m_fill = new Fill(this);

            // The Fill callback finds m_fill already equal to this value and returns without
            // disposing it.
            SetCurrentValue(FillProperty, m_fill);
        }

        /// <summary>
        /// Contructs line style.
        /// </summary>
        private void ConstructLP()
        {
            if (m_lineStyle != null)
            {
                m_lineStyle.Dispose();
            }

            m_lineStyle = new LineStyle(this);

            // Default border: black written to both the render and WPF color fields, width 2,
            // normal antialiasing; each value is then pushed to the matching LineStyle dependency
            // property.
            ChartTools.SetColors(ref m_lineStyle.m_colorRD, ColorRD.Black, ref m_lineStyle.m_colorUI);
            m_lineStyle.m_dWidth = 2;
            m_lineStyle.m_enumAntiAliasing = LineAntialias.Normal;

            m_lineStyle.SetCurrentValue(LineStyle.ColorProperty, m_lineStyle.m_colorUI);
            m_lineStyle.SetCurrentValue(LineStyle.WidthProperty, m_lineStyle.m_dWidth);
            m_lineStyle.SetCurrentValue(LineStyle.AntiAliasingProperty, m_lineStyle.m_enumAntiAliasing);

            SetCurrentValue(BorderProperty, m_lineStyle);
        }

        /// <summary>
        /// Implementation of GetLegendBoxText interface function.
        /// </summary>
        /// <param name="strText">Result text. Return empty string if none.</param>
        /// <returns>Return true if legend box text found.</returns>
        internal override bool GetLegendBoxText(out string strText)
        {
            // The title text is always returned; the boolean result depends only on
            // m_bShowInLegendBox.
            strText = m_title.m_strTitleText;
            return m_bShowInLegendBox;
        }

        /// <summary>
        /// Implementation of GetLegendBoxColor interface function.
        /// </summary>
        /// <returns>Legend box color.</returns>
        internal override ColorRD GetLegendBoxColor()
        {
            // Legend color comes from the title's color, not from the fill or the border.
            return m_title.m_colorRD;
        }

        /// <summary>
        /// Sets title.
        /// </summary>
        /// <param name="value">Title.</param>
        private void ConstructTitle(PolygonSeriesTitle value)
        {
            // The old title is disposed only when a different instance replaces it, so assigning
            // the same object again keeps it alive.
            if (m_title != null && m_title != value)
            {
                m_title.Dispose();
            }

            m_title = value;

            if (m_title != null)
            {
                // Reattaches the incoming title to this series as owner; null goes to the
                // default-building overload instead.
                m_title.SetOwners(this);
            }
            else
            {
                ConstructTitle();
            }
        }

        /// <summary>
        /// Sets fill.
        /// </summary>
        /// <param name="value">Fill.</param>
        private void ConstructFill(Fill value)
        {
            if (m_fill != null && m_fill != value)
            {
                m_fill.Dispose();
            }

            m_fill = value;

            if (m_fill != null)
            {
                m_fill.SetOwners(this);
            }
            else
            {
                ConstructPalette();
            }
        }

        /// <summary>
        /// Sets border.
        /// </summary>
        /// <param name="value">Border.</param>
        private void ConstructBorder(LineStyle value)
        {
            if (m_lineStyle != null && m_lineStyle != value)
            {
                m_lineStyle.Dispose();
            }

            m_lineStyle = value;

            if (m_lineStyle != null)
            {
                m_lineStyle.SetOwners(this);
            }
            else
            {
                ConstructLP();
            }
        }

        /// <summary>
        /// Sets polygon points.
        /// </summary>
        /// <param name="value">Polygon points.</param>
        private void SetPoints(PointDouble2D[] value)
        {
            // A null array counts as zero points. m_aPoints is still set to null, so later readers
            // of m_aPoints treat null as an empty array.
            int iCount = (value == null) ? 0 : value.Length;

            // Calculate holds m_syncRoot while reading m_aPoints and m_iPointCount, so the array
            // and the count change together and a render pass does not see one updated without the
            // other.
            lock (m_syncRoot)
            {
                m_aPoints = value;
                m_bTrianglesDirty = true;
                m_iPointCount = iCount;

                m_bPointsCreatedByDesignerRandomizer = false;
                statsDA.PointCount = m_iPointCount;
            }
        }

        internal void Calculate(float viewXStart, float viewYStart, double stackXStart, double stackXEnd, int iCoordSys, RectangleRD rdViewportRenc)
        {
            // Nothing is drawn without both axes and an XY view. Zero points or a hidden series
            // also return before any draw data is built or statistics are touched.
            if (m_axisY == null || m_axisX == null || m_chart == null || m_chart.m_viewXY == null)
            {
                return;
            }
            else if (m_iPointCount < 1 || !m_bVisible)
            {
                return;
            }

            // Y axis range in data units, compared with the polygon's Y extent in the visibility
            // test below.
            double yMinGraph = m_axisY.m_dMinimum;
            double yMaxGraph = m_axisY.m_dMaximum;

            lock (m_syncRoot)
            {
                // Statistics are marked invalid while they are rebuilt and valid again after the
                // scan.
                statsDA.StatDataValid = false;

                double xValue;
                double yValue;
                // Min starts at MaxValue and max at MinValue, so the first point sets both; for
                // example, points (1,4), (3,2), (2,6) give X 1..3 and Y 2..6.
                double xMin = Double.MaxValue;
                double xMax = Double.MinValue;
                double yMin = Double.MaxValue;
                double yMax = Double.MinValue;
                int iAllPointCount = m_iPointCount;
                statsDA.PointCount = iAllPointCount;

                for (int iPoint = 0; iPoint < iAllPointCount; iPoint++)
                {
                    xValue = m_aPoints[iPoint].X;
                    yValue = m_aPoints[iPoint].Y;

                    if (yValue < yMin)
                    {
                        yMin = yValue;
                    }

                    if (yMax < yValue)
                    {
                        yMax = yValue;
                    }

                    if (xValue < xMin)
                    {
                        xMin = xValue;
                    }

                    if (xMax < xValue)
                    {
                        xMax = xValue;
                    }
                }

                // The extents are stored as visible ranges; the X extent is written twice, as
                // XMin/XMax and VisibleXMin/VisibleXMax.
                statsDA.XMin = xMin;
                statsDA.XMax = xMax;
                statsDA.VisibleYMax = yMax;
                statsDA.VisibleYMin = yMin;
                statsDA.VisibleXMin = xMin;
                statsDA.VisibleXMax = xMax;
                statsDA.StatDataValid = true;

                // m_bSetVisible drops to false here and is raised only after the test below, so
                // the early return leaves it false.
                m_bSetVisible = false;

                // If series is not visible on screen then ignore.
                if (m_bLimitYToStackSegment == true)
                {
                    // For a series limited to its stack segment, a data box wholly outside the
                    // stack X span or the Y axis range ends the pass without draw data. For
                    // example, xMax 5 with stackXStart 10 returns here.
                    if (xMax < stackXStart || stackXEnd < xMin || yMax < yMinGraph || yMaxGraph < yMin)
                    {
                        return;
                    }
                }

                m_bSetVisible = true;

                PointDouble2D[] pAddPoint;
                // The outline must end where it starts. When the last point differs from the
                // first, a copy one element longer is made with point 0 appended, so A,B,C,D
                // becomes A,B,C,D,A. An already closed array is used as is.
                if (m_aPoints[0].X != m_aPoints[iAllPointCount - 1].X || m_aPoints[0].Y != m_aPoints[iAllPointCount - 1].Y)
                {
                    PointDouble2D[] pTemp = new PointDouble2D[iAllPointCount + 1];
                    Array.Copy(m_aPoints, pTemp, iAllPointCount);
                    pTemp[iAllPointCount].X = m_aPoints[0].X;
                    pTemp[iAllPointCount].Y = m_aPoints[0].Y;
                    pAddPoint = pTemp;
                }
                else
                {
                    pAddPoint = m_aPoints;
                }

                // Converts the closed outline to screen coordinates in m_rdPoints, passed by ref
                // so the call can reuse or replace the array.
                m_chart.m_viewXY.ConvertScaleForPoints(iCoordSys, pAddPoint, viewXStart, viewYStart, stackXStart, stackXEnd, m_axisX, m_axisY, ref m_rdPoints);

                int iMax = m_rdPoints.Length;
                // Slot index shared by all four per-perspective lists; only the coordinate-system
                // 0 branches use it.
                int iPolyIndex = CalcPolygonQuadList();


                #region Create Border

                if (m_bBorderVisible)
                {
                    int iBorderColor = m_lineStyle.m_colorRD.ToArgb();
                    // While the mouse is over the series and highlighting is on, the border color
                    // is blended at 50 with a highlight color. Simple highlighting uses the fixed
                    // line-highlight default; any other mode uses the chart's animated color and
                    // advances the chart's animation counter on each pass.
                    if (m_mouseHighlight != Highlight.None && m_iMouseOverCurrentState != 0)
                    {                        
                        if (m_mouseHighlight == Highlight.Simple)
                        {
                            iBorderColor = m_lineStyle.m_colorRD.CalculateGradient(DefaultColors.LineHighlight.ToColorRD(), 50).ToArgb();
                        }
                        else
                        {
                            m_chart.m_iAnimationValue++;
                            iBorderColor = m_lineStyle.m_colorRD.CalculateGradient(m_chart.m_colorToAnimateRD, 50).ToArgb();
                        }
                    }

                    // Coordinate system 0 appends the new draw data to the slot's lists; any other
                    // value replaces the single border fields. Both cases build two lines from the
                    // same points: one with the border's width and pattern, and a one-pixel line
                    // with pattern value -1.
                    if (iCoordSys == 0)
                    {
                        DrawData bdNew = m_chart.m_rd.MakeLineDrawData(m_rdPoints, false, (float)m_lineStyle.m_dWidth, m_lineStyle.m_enumPattern, m_lineStyle.m_iPatternScale, m_lineStyle.m_enumAntiAliasing, iBorderColor, m_lineStyle.m_aColorBandRD, true, false);
                        m_lineRPList[iPolyIndex].Add(bdNew);
                        bdNew = m_chart.m_rd.MakeLineDrawData(m_rdPoints, false, 1, unchecked((LinePattern)(-1)), m_lineStyle.m_iPatternScale, m_lineStyle.m_enumAntiAliasing, iBorderColor, m_lineStyle.m_aColorBandRD, true, false);
                        m_lineList[iPolyIndex].Add(bdNew);
                    }
                    else
                    {
                        m_drawDataBorder = m_chart.m_rd.MakeLineDrawData(m_rdPoints, false, (float)m_lineStyle.m_dWidth, m_lineStyle.m_enumPattern, m_lineStyle.m_iPatternScale, m_lineStyle.m_enumAntiAliasing, iBorderColor, m_lineStyle.m_aColorBandRD, true, false);
                        m_drawDataBorderThin = m_chart.m_rd.MakeLineDrawData(m_rdPoints, false, 1, unchecked((LinePattern)(-1)), m_lineStyle.m_iPatternScale, m_lineStyle.m_enumAntiAliasing, iBorderColor, m_lineStyle.m_aColorBandRD, true, false);
                    }
                }

                #endregion


                #region Calc bounding box

                // Opposite corners of the data bounding box, converted to screen coordinates as a
                // two-point array.
                PointDouble2D[] pBoxGraphPoints = new PointDouble2D[2];
                pBoxGraphPoints[0] = new PointDouble2D(xMin, yMin);
                pBoxGraphPoints[1] = new PointDouble2D(xMax, yMax);

                PointFloat[] aBoundingBoxRD = null;
                m_chart.m_viewXY.ConvertScaleForPoints(iCoordSys, pBoxGraphPoints, viewXStart, viewYStart, stackXStart, stackXEnd, m_axisX, m_axisY, ref aBoundingBoxRD);

                if (iCoordSys == 0)
                {
                    // Screen Y can run opposite to data Y, so Min and Abs normalise the corners.
                    // Screen points (300,200) and (100,50) give X 100, Y 50, width 200, height
                    // 150. The box is then clipped to the viewport.
                    RectangleRD rdBounding = new RectangleRD(Math.Min(aBoundingBoxRD[0].X, aBoundingBoxRD[1].X), Math.Min(aBoundingBoxRD[0].Y, aBoundingBoxRD[1].Y), Math.Abs(aBoundingBoxRD[1].X - aBoundingBoxRD[0].X), Math.Abs(aBoundingBoxRD[1].Y - aBoundingBoxRD[0].Y));
                    rdBounding.Intersect(rdViewportRenc);
                    m_rdinRPList[iPolyIndex] = rdBounding;
                }
                else
                {
                    m_rectBoundingBox = new RectangleRD(Math.Min(aBoundingBoxRD[0].X, aBoundingBoxRD[1].X), Math.Min(aBoundingBoxRD[0].Y, aBoundingBoxRD[1].Y), Math.Abs(aBoundingBoxRD[1].X - aBoundingBoxRD[0].X), Math.Abs(aBoundingBoxRD[1].Y - aBoundingBoxRD[0].Y));
                    m_rectBoundingBox.Intersect(rdViewportRenc);
                }

                #endregion


                #region Calc/ reserve Fill areas

                // Triangulates the unclosed m_aPoints when the dirty flag is set. The triangle
                // vertices are then converted to screen coordinates for the fill.
                CalcPolygonTriangles();

                m_chart.m_viewXY.ConvertScaleForPoints(iCoordSys, m_aPointsFromTriangulation, viewXStart, viewYStart, stackXStart, stackXEnd, m_axisX, m_axisY, ref m_aPointsTranslated);

                // For CenterOfGravity alignment, the triangle vertices are copied, closed by
                // repeating the first one, and passed to CalcPolygonCenterOfGravity. The result is
                // converted to the screen point that anchors the title.
                if (m_title.m_enumHorizAlign == PolygonTitleAlignmentHorizontal.CenterOfGravity && 0 < m_aPointsFromTriangulation.Length)
                {
                    List<PointDouble2D> Points = new List<PointDouble2D>();
                    for (int i = 0; i < m_aPointsFromTriangulation.Length; i++)
                    {
                        Points.Add(m_aPointsFromTriangulation[i]);
                    }

                    Points.Add(Points[0]);

                    PointDouble2D CenterOfGravity = ChartTools.CalcPolygonCenterOfGravity(Points.ToArray());

                    m_pTitleAlignmentCenterGravity = m_chart.m_viewXY.ConvertScaleForSinglePoint(CenterOfGravity.X, CenterOfGravity.Y, viewXStart, viewYStart, m_axisX, m_axisY);
                }

                if (iCoordSys == 0)
                {
                    DrawData RPTemp = null;
                    // Fill triangles are built in white. The last argument is true when exactly
                    // one axis is reversed: X reversed only gives true, both reversed gives false.
                    // One mirrored axis flips the screen order of each triangle's corners, and two
                    // mirrored axes cancel out.
                    m_chart.m_rd.MakeTriangleDrawData(ref RPTemp, m_aPointsTranslated, ColorRD.White, m_axisY.m_bReversed ^ m_axisX.m_bReversed);
                    m_areaRPList[iPolyIndex].Add(RPTemp);
                }
                else
                {
                    m_chart.m_rd.MakeTriangleDrawData(ref m_drawDataArea, m_aPointsTranslated, ColorRD.White, m_axisY.m_bReversed ^ m_axisX.m_bReversed);
                }

                #endregion
            }
        }

        /// <summary>
        /// Gets the Y range of the points within given X range.
        /// </summary>
        /// <param name="yInclusiveMin">Minimum point Y.</param>
        /// <param name="yInclusiveMax">Maximum point Y.</param>
        /// <param name="xInclusiveMin">Minimum point X.</param>
        /// <param name="xInclusiveMax">Maximum point X.</param>
        /// <param name="bidDeltaToZeroValue">If true then y is ignored if y value is 0.</param>
        /// <returns>Always returns true.</returns>
        internal bool IsCompletedToStackSegmentCompletely(out double yInclusiveMin, out double yInclusiveMax, double xInclusiveMin, double xInclusiveMax, bool bidDeltaToZeroValue)
        {
            // Scans every element of m_aPoints, not just m_iPointCount, counting only points whose
            // X lies in the inclusive range. With bidDeltaToZeroValue set, a Y of exactly 0 is
            // skipped. For example, (0,5), (2,0), (4,-3) with range 0..3 and the flag set gives
            // min = max = 5.
            int iPointCount = (m_aPoints == null) ? 0 : m_aPoints.Length;

            yInclusiveMin = Double.MaxValue;
            yInclusiveMax = Double.MinValue;

            for (int iPoint = 0; iPoint < iPointCount; iPoint++)
            {
                if (xInclusiveMin <= m_aPoints[iPoint].X && m_aPoints[iPoint].X <= xInclusiveMax)
                {
                    //within visible X range
                    if (bidDeltaToZeroValue == true && m_aPoints[iPoint].Y == 0)
                    {
                        continue;
                    }

                    if (m_aPoints[iPoint].Y < yInclusiveMin)
                    {
                        yInclusiveMin = m_aPoints[iPoint].Y;
                    }

                    if (yInclusiveMax < m_aPoints[iPoint].Y)
                    {
                        yInclusiveMax = m_aPoints[iPoint].Y;
                    }
                }
            }

            // The result carries no information. When no point qualifies, the outputs stay at
            // Double.MaxValue and Double.MinValue, so callers detect the empty case from them.
            return true;
        }

        /// <summary>
        /// Gets minimum and maximum values of the polygon points.
        /// </summary>
        /// <param name="xMin">Minimum point X.</param>
        /// <param name="xMax">Maximum point X.</param>
        /// <param name="yMin">Minimum point Y.</param>
        /// <param name="yMax">Maximum point Y.</param>
        /// <returns>Return true if any points found. Otherwise returns false.</returns>
        public bool GetMinMaxValues(out double xMin, out double xMax, out double yMin, out double yMax)
        {
            xMin = 0;
            xMax = 0;
            yMin = 0;
            yMax = 0;

            // Null or empty points return false with all four outputs at 0; otherwise the scan
            // below fills them.
            int iPointCount = (m_aPoints == null) ? 0 : m_aPoints.Length;
            if (iPointCount < 1)
            {
                return false;
            }

            xMin = double.MaxValue;
            xMax = double.MinValue;
            yMin = double.MaxValue;
            yMax = double.MinValue;

            for (int iPoint = 0; iPoint < iPointCount; iPoint++)
            {
                if (m_aPoints[iPoint].X < xMin)
                {
                    xMin = m_aPoints[iPoint].X;
                }
                if (m_aPoints[iPoint].X > xMax)
                {
                    xMax = m_aPoints[iPoint].X;
                }

                if (m_aPoints[iPoint].Y < yMin)
                {
                    yMin = m_aPoints[iPoint].Y;
                }
                if (m_aPoints[iPoint].Y > yMax)
                {
                    yMax = m_aPoints[iPoint].Y;
                }
            }

            return true;
        }

        /// <summary>
        /// Clears polygon points from series. Overrides parent method.
        /// </summary>
        public override void Clear()
        {
            // A count of 0 makes Calculate return before building anything, and FreeDrawData drops
            // geometry left from earlier passes.
            m_aPoints = new PointDouble2D[0];
            m_iPointCount = 0;

            FreeDrawData();
        }

        /// <summary>
        /// This method is internal.
        /// </summary>
        /// <param name="iCoordSys"></param>
        private void FreeDrawDataPlanar(int iCoordSys)
        {
            // iCoordSys 0 disposes every per-perspective entry and empties the parallel rectangle
            // list. Any other value disposes the single border, thin border and area objects and
            // empties the bounding box.
            if (iCoordSys == 0)
            {
                m_lineRPList.DisposeAndClear();
                m_lineList.DisposeAndClear();
                m_areaRPList.DisposeAndClear();
                m_rdinRPList.Clear();
            }
            else
            {
                DrawData.DisposeAndNull(ref m_drawDataBorder);
                DrawData.DisposeAndNull(ref m_drawDataBorderThin);
                DrawData.DisposeAndNull(ref m_drawDataArea);
                m_rectBoundingBox = RectangleRD.Empty;
            }

            if (m_fill != null)
            {
                m_fill.DestroyTemporaryObjects();
            }
        }


        /// <summary>
        /// Free draw data.
        /// </summary>
        /// <param name="bDestroyAll">Detroy all.</param>
        internal override void FreeDrawData(bool bDestroyAll = false)
        {
            // Frees the title's draw data and both coordinate-system variants, so nothing from a
            // previous layout remains for hit tests.
            base.FreeDrawData(bDestroyAll);

            if (m_title != null)
            {
                m_title.FreeDrawData();
            }

            FreeDrawDataPlanar(0);
            FreeDrawDataPlanar(1);

            if (m_fill != null)
            {
                m_fill.DestroyTemporaryObjects();
            }
        }

        /// <summary>
        /// This method is internal.
        /// </summary>
        internal override void FreeDrawDataOfColorGridXY()
        {
            // Only the grid border draw data is released here; the polygon's own area and border
            // stay.
            base.FreeDrawDataOfColorGridXY();
            DrawData.DisposeAndNull(ref m_drawDataGridBorder);
            DrawData.DisposeAndNull(ref m_drawDataGridBorderThin);
        }

        /// <summary>
        /// Frees fill resources.
        /// </summary>
        internal void FreeFillResources()
        {
            // A negative slot index means no temporary fill slot is held. ReleaseFreeSlot receives
            // the index by ref, so it can update the stored value.
            if (0 <= m_fill.m_bitmapFill.m_iTemporaryFillSlot)
            {
                m_chart.ReleaseFreeSlot(ref m_fill.m_bitmapFill.m_iTemporaryFillSlot);
            }
        }

        /// <summary>
        /// Somene has changed child object property.
        /// </summary>
        /// <param name="RelatedObject">Related object.</param>
        /// <param name="SenderObject">Sender object.</param>
        /// <param name="enumPropChange">Property change.</param>
        /// <param name="strPropertyName">Optional property name, can be empty if not required.</param>
        [Description("Child object property has changed.")]
        internal override void OnChildPropertyChanged(object RelatedObject, object SenderObject, uint enumPropChange, string strPropertyName)
        {
            // Changes from the border style or the title add flag 32u before being passed up, with
            // this series reported as the related object.
            if (SenderObject == m_lineStyle)
            {
                enumPropChange |= 32u;
            }

            if (RelatedObject == m_title)
            {
                enumPropChange |= 32u;
            }

            base.OnChildPropertyChanged(this, SenderObject, enumPropChange, strPropertyName);
        }

        /// <summary>
        /// Sets owner class instance pointers for sub objects.
        /// This method is internal.
        /// </summary>
        /// <returns>Return true if owners were fully set/unset false if owners were proviously set.</returns>
        [Description("Set subnode owners.")]
        internal override bool SetOwners(IChartNodeInt objOwner)
        {
            //check if we do not have valid owner chain, then we need to reconstruct series by its sub elements.
            bool bSet = base.SetOwners(objOwner);

            // A null title makes Construct rebuild fill, border and title with defaults, and the
            // result is forced true. Otherwise each existing child is re-owned and its result is
            // ORed in.
            if (m_title == null)
            {
                Construct();
                bSet = true;
            }
            else
            {
                bSet |= m_title.SetOwners(this);
            }

            if (m_fill != null)
            {
                bSet |= m_fill.SetOwners(this);
            }

            if (m_lineStyle != null)
            {
                bSet |= m_lineStyle.SetOwners(this);
            }

            return bSet;
        }

        /// <summary>
        /// Forces series to recalculate title position, lines if data points or their alignment have been changed. Overrides parent method.
        /// </summary>
        public override void InvalidateData()
        {
            // Forces the next Calculate to triangulate again even when the Points array reference
            // is unchanged, for example after its elements were edited in place.
            m_bTrianglesDirty = true;
            OnChildPropertyChanged(this, this, 32u, ""); // this is forcing calculation to happens
        }

        /// <summary>
        /// User interactive device event callback function.
        /// This method is internal.
        /// </summary>
        /// <param name="objArgs">User interactive device arguments.</param>
        /// <param name="enumEventType">Event type.</param>
        /// <param name="rdViewPortEnc">Current graph viewport rectangle.</param>
        /// <param name="bMouseOverSeries">True if has mouse is over series.</param>
        /// <param name="bSetHighlight">If set highlight.</param>
        /// <param name="bSetToolTip">If set tooltip.</param>
        /// <returns>If handled the event. If true then event sources does not broadcast to other objects.</returns>
        internal override bool OnUserInteractiveDeviceEvent(UserInteractiveDeviceEventArgs objArgs, UserInteractiveDeviceEventType enumEventType, ViewportArea rdViewPortEnc, bool bMouseOverSeries, bool bSetHighlight, bool bSetToolTip)
        {
            //for the very low level logic user interative device processing.
            bool bHandled = base.OnUserInteractiveDeviceEvent(objArgs, enumEventType, rdViewPortEnc, bMouseOverSeries, bSetHighlight, bSetToolTip);

            // Invalidate draw results so changes will be applied.
            if (m_iMouseOverLastState != m_iMouseOverCurrentState)
            {
                // A change in hover state frees all draw data, so the next Calculate rebuilds the
                // border with or without the highlight color.
                FreeDrawData();
            }

            return bHandled;
        }

        /// <summary>
        /// Gets if control position is over this series.
        /// </summary>
        /// <param name="useDIP">True if position is relative to control DIP. False if position is absolute.</param>
        /// <param name="x"></param>
        /// <param name="y"></param>
        /// <returns></returns>
        public override bool IsPositionOver(int x, int y, bool useDIP = false)
        {
            // Without a chart or renderer there is no draw data to test.
            if (m_chart == null || m_chart.m_rd == null)
            {
                return false;
            }

            // Coordinates in device-independent units are converted to pixels before any
            // comparison.
            if (useDIP)
            {
                UserInteractiveObject.ConvertDIPToPixels(ref x, ref y);
            }

            // A point above or below the Y axis's stack segment is never over a series limited to
            // that segment.
            if (m_bLimitYToStackSegment == true && m_axisY != null)
            {
                float viewY;
                float viewHeight;
                m_axisY.GetGraphSegmentTopAndHeight(out viewY, out viewHeight);
                if (y < viewY || viewY + viewHeight < y)
                {
                    return false;
                }
            }

            // If the point lies in any clipped per-perspective box, the bounding-box rejection
            // below is skipped; otherwise a point outside m_rectBoundingBox returns false at once.
            bool bTest = true;
            if (m_rdinRPList != null)
            {
                foreach (RectangleRD box in m_rdinRPList)
                {
                    if (box.X <= x && x <= box.Right
                        && box.Y <= y && y <= box.Bottom)
                    {
                        bTest = false;
                        break;
                    }
                }
            }

            // if mouse is in rectangle make per point mouse over test
            if (bTest == true &&
                (x < m_rectBoundingBox.Left || m_rectBoundingBox.Right < x || y < m_rectBoundingBox.Top || m_rectBoundingBox.Bottom < y))
            {
                return false;
            }


            // Precise tests run on the filled triangles first, then on the full-width borders; the
            // thin one-pixel lines are not tested.
            foreach (DrawDataList area in m_areaRPList)
            {
                if (area.IsMouseOver(x, y, m_chart.m_rd))
                {
                    return true;
                }
            }

            if (m_chart.m_rd.IsMouseOverDrawData(m_drawDataArea, x, y))
            {
                return true;
            }

            foreach (DrawDataList line in m_lineRPList)
            {
                if (line.IsMouseOver(x, y, m_chart.m_rd))
                {
                    return true;
                }
            }

            if (m_chart.m_rd.IsMouseOverDrawData(m_drawDataBorder, x, y))
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// Loads polygon points from CSV file.
        /// </summary>
        /// <param name="file">Import file.</param>
        /// <param name="separator">CSV separator.</param>
        /// <returns>True if succeeded.</returns>
        public override bool LoadFromCSV(string file, SeparatorCSV separator)
        {
            // Returns false when the file is missing or the reader reports failure; Points are
            // replaced only on success.
            if (!ChartTools.FileExists(file))
            {
                return false;
            }

            char TripletSeparator;
            char ValueSeparator;
            ChartTools.GetSeparator(separator, out TripletSeparator, out ValueSeparator);

            List<PointDouble2D> aFilePoints = new List < PointDouble2D >();
            var result = ChartTools.LoadFromCSVFile(file, separator, (sLine) =>
            {
                // Each line must split into exactly two fields, X then Y; any other count makes
                // the callback return false for that line.
                string[] iRowVal = sLine.Split(TripletSeparator);
                if (iRowVal.Length != 2)
                {
                    return false;
                }

                PointDouble2D Point = default(PointDouble2D);
                // Each field goes through the GetValue overload that takes a string, not the
                // DependencyObject GetValue.
                Point.X = GetValue(iRowVal[0]);
                Point.Y = GetValue(iRowVal[1]);
                aFilePoints.Add(Point);
                return true;
            });

            // Item1 of the tuple returned by LoadFromCSVFile is its success flag.
            if (result.Item1)
            {
                // Assigning through the Points property runs its callback, so SetPoints,
                // PointCount and the change notification happen as for any other assignment.
                Points = aFilePoints.ToArray();
                return true;
            }

            return false;
        }

        /// <summary>
        /// Saves polygon points to CSV file.
        /// </summary>
        /// <param name="file">Export file.</param>
        /// <param name="separator">CSV separator.</param>
        /// <returns>True if succeeded.</returns>
        public override bool SaveToCSV(string file, SeparatorCSV separator)
        {
            bool bReturn = false;
            // Create writer
            ChartTools.CreateDirectoryForFile(file);

            // File.CreateText creates or overwrites the file, and the using block closes the
            // writer.
            using (StreamWriter objFile = File.CreateText(file))
            {
                // With null points the file is left empty, without a header, and the method still
                // returns true.
                if (m_aPoints != null)
                {
                    PointDouble2D bPoint;
                    char TripletSeparator;
                    char ValueSeparator;
                    ChartTools.GetSeparator(separator, out TripletSeparator, out ValueSeparator);

                    // The header is X, separator, Y, separator, so it ends with a separator while
                    // data lines do not.
                    objFile.WriteLine("X" + TripletSeparator.ToString() + "Y" + TripletSeparator.ToString());
                    int iPointCount = m_aPoints.Length;
                    for (int i = 0; i < iPointCount; i++)
                    {
                        bPoint = m_aPoints[i];
                        // Each value passes through CalcValueWithSeparator, is formatted with
                        // seven decimals, and is joined to the other with the triplet separator.
                        string sLine =
                                String.Format("{0:0.0000000}" + TripletSeparator.ToString() + "{1:0.0000000}",
                                              ChartTools.CalcValueWithSeparator(bPoint.X, ValueSeparator),
                                              ChartTools.CalcValueWithSeparator(bPoint.Y, ValueSeparator));
                        objFile.WriteLine(sLine);
                    }
                }

                bReturn = true;
            }

            return bReturn;
        }

        /// <summary>
        /// Converts polygon to triangles
        /// </summary>
        private void CalcPolygonTriangles()
        {
            // Does nothing while the flag is clear or when points are null, leaving
            // m_aPointsFromTriangulation as it was.
            if (!m_bTrianglesDirty)
            {
                return;
            }

            if (m_aPoints == null)
            {
                return;
            }

            List<PointDouble2D> points = new List<PointDouble2D>();
            bool cw = false;
            MapConverter mp = new MapConverter( true );
            // MapConverter fills points with triangle vertices, three per triangle; the winding
            // output cw is not read here.
            mp.MakeTriangles( m_aPoints, points, out cw, m_intersectionsAllowed );
            m_aPointsFromTriangulation = points.ToArray();
        }

        /// <summary>
        /// Checks if point is inside triangle.
        /// </summary>
        /// <param name="ax"></param>
        /// <param name="ay"></param>
        /// <param name="bx"></param>
        /// <param name="by"></param>
        /// <param name="cx"></param>
        /// <param name="cy"></param>
        /// <param name="px"></param>
        /// <param name="py"></param>
        /// <returns></returns>
        private static bool PointInTriangle(double ax, double ay, double bx, double by, double cx, double cy, double px, double py)
        {
            // Edge vectors AB, BC, CA and vectors from each corner to P; each 2D cross product
            // tells on which side of an edge P lies.
            double abX = bx - ax;
            double abY = by - ay;

            double bcX = cx - bx;
            double bcY = cy - by;

            double caX = ax - cx;
            double caY = ay - cy;

            double apX = px - ax;
            double apY = py - ay;

            double cpX = px - cx;
            double cpY = py - cy;

            double bpX = px - bx;
            double bpY = py - by;
            double abp = abX * apY - abY * apX;
            double bcp = bcX * bpY - bcY * bpX;
            double cap = caX * cpY - caY * cpX;

            // P counts as inside when all three cross products are >= 0, so points on an edge are
            // included. With A(0,0), B(1,0), C(0,1), P(0.2,0.2) gives 0.2, 0.6, 0.2 and is inside,
            // while P(1,1) gives bcp = -1 and is outside. With the opposite corner order an
            // interior point gives all negatives, so only one orientation accepts it.
            return abp >= 0 && cap >= 0 && bcp >= 0;
        }

        /// <summary>
        /// Checks if triangle is valid and contains no other polygon point.
        /// </summary>
        /// <param name="aSamples"></param>
        /// <param name="iIndex"></param>
        /// <param name="iLastIndex"></param>
        /// <param name="iProcessIndex"></param>
        /// <param name="iPointCount"></param>
        /// <param name="aPointIndex"></param>
        /// <returns></returns>
        private static bool PointInTriangle(PointDouble2D[] aSamples, int iIndex, int iLastIndex, int iProcessIndex, int iPointCount, int[] aPointIndex)
        {
            // Index arguments are positions in aPointIndex, the list of remaining vertices; A, B
            // and C are the candidate ear's corners in walk order.
            double Ax = aSamples[aPointIndex[iIndex]].X; double Ay = aSamples[aPointIndex[iIndex]].Y;
            double Bx = aSamples[aPointIndex[iLastIndex]].X; double By = aSamples[aPointIndex[iLastIndex]].Y;
            double Cx = aSamples[aPointIndex[iProcessIndex]].X; double Cy = aSamples[aPointIndex[iProcessIndex]].Y;
            // Rejects the ear when (B-A) x (C-A) is below EPSILON, meaning the corner turns the
            // other way or the three points are collinear. A(0,0), B(1,0), C(0,1) gives 1 and
            // passes.
            if (EPSILON > (Bx - Ax) * (Cy - Ay) - (By - Ay) * (Cx - Ax))
            {
                return false;
            }

            // Each of the first iPointCount remaining vertices is tested, except those equal to a
            // corner; any lying inside or on an edge rejects the ear. Skipping coordinate-equal
            // points keeps duplicates, such as a repeated closing point, from blocking the ear.
            for (int i = 0; i < iPointCount; i++)
            {
                double Px = aSamples[aPointIndex[i]].X; double Py = aSamples[aPointIndex[i]].Y;
                if (Px != Ax || Py != Ay)
                {
                    if (Px != Bx || Py != By)
                    {
                        if (Px != Cx || Py != Cy)
                        {
                            if (PointInTriangle(Ax, Ay, Bx, By, Cx, Cy, Px, Py))
                            {
                                return false;
                            }
                        }
                    }
                }
            }
            return true;
        }

        /// <summary>
        /// Converts polygon to triangles.
        /// </summary>
        /// <param name="aSamples">Polygon points.</param>
        /// <param name="iPoints">Triangle presentations.</param>
        /// <param name="bClockwisePointOrder">If polygon orietation is clockwise.</param>
        /// <returns>Return true if success.</returns>
        internal static bool Triangulate_EC(PointDouble2D[] aSamples, List<PointDouble2D> iPoints, ref bool bClockwisePointOrder)
        {
            // Ear clipping: takes three consecutive remaining vertices, emits them as a triangle
            // when the ear test passes, and removes the middle one, repeating until two remain.
            // Fewer than 3 points return false and add nothing to iPoints.
            bool bReturn = true;
            int iPointCount = aSamples.Length;
            if (iPointCount < 3)
            {
                return false;
            }

            /* allocate and initialize list of Vertices in polygon */
            int[] aPointIndex = new int[iPointCount];

            // The sign of the area decides the walk order. A positive area keeps the original
            // index order and reports clockwise; otherwise the order is reversed, so 4 points map
            // to indices 3,2,1,0, and the flag is false.
            double PolyArea = ChartTools.CalcPolygonArea(aSamples);
            if (PolyArea > 0)
            {
                bClockwisePointOrder = true;
                for (int i = 0; i < iPointCount; i++) aPointIndex[i] = i;
            }
            else
            {
                bClockwisePointOrder = false;
                for (int i = 0; i < iPointCount; i++) aPointIndex[i] = (iPointCount - 1) - i;
            }


            // v counts the remaining vertices; count allows 2*v attempts without a successful clip
            // before the loop gives up, and is reset after each clip.
            int v = iPointCount;
            int count = 2 * v;
            for (int iNextIndex = v - 1; v > 2; )
            {
                /* if we loop, it is probably a non-simple polygon */
                if (0 >= count--)
                {
                    // Once the attempts run out: if three vertices remain and the first and third
                    // coincide, the remainder has no area and the triangles found so far are
                    // returned as success. Otherwise false is returned, with triangles already
                    // added left in iPoints.
                    int iIndex0 = aPointIndex[0];
                    int iIndex2 = aPointIndex[2];

                    if (v == 3 && aSamples[iIndex0].X == aSamples[iIndex2].X && aSamples[iIndex0].Y == aSamples[iIndex2].Y)
                    {
                        return true;
                    }

                    bReturn = false;

                    break;    /* bad polygon */
                }

                // Picks three consecutive positions with wrap-around. With 4 vertices iNextIndex
                // starts at 3, so the first candidate is positions 3, 0, 1, and the middle
                // position becomes the start of the next attempt.
                int iLastIndex = iNextIndex;
                if (v <= iLastIndex)
                {
                    iLastIndex = 0;    /* loop */
                }

                iNextIndex = iLastIndex + 1;
                if (v <= iNextIndex)
                {
                    iNextIndex = 0;    /* loop */
                }

                int iProcessIndex = iNextIndex + 1;
                if (v <= iProcessIndex)
                {
                    iProcessIndex = 0;  /* loop */
                }

                // Argument order matters: the overload's iIndex, iLastIndex and iProcessIndex
                // receive iLastIndex, iNextIndex and iProcessIndex, so the corners tested are
                // last, next, process in that order.
                if (PointInTriangle(aSamples, iLastIndex, iNextIndex, iProcessIndex, v, aPointIndex))
                {
                    int Index0 = aPointIndex[iLastIndex];
                    int Index1 = aPointIndex[iNextIndex];
                    int Index2 = aPointIndex[iProcessIndex];

                    // Emits the triangle as three consecutive points, then removes the middle
                    // vertex by shifting later entries left; removing position 0 from [0,1,2,3]
                    // leaves [1,2,3] with v = 3.
                    iPoints.Add(aSamples[Index0]);
                    iPoints.Add(aSamples[Index1]);
                    iPoints.Add(aSamples[Index2]);

                    int i = iNextIndex;
                    for ( int t = iNextIndex + 1; t < v; t++)
                    {
                        aPointIndex[i] = aPointIndex[t];
                        i++;
                    }
                    v--;

                    count = 2 * v;   /* reset error detection counter */
                }
            }

            // Only the failure branch clears bReturn. A full run emits n-2 triangles, so 5 points
            // give 3 triangles and 9 entries in iPoints.
            return bReturn;
        }

        /// <summary>
        /// Finds the slot whose draw-data lists were created for the X axis's current perspective
        /// matrix, searching the area, outline and thin outline lists in turn. If none matches, one
        /// new entry is appended to each of the four parallel lists and the new last index is
        /// returned, so the result is always a valid index.
        /// </summary>
        internal int CalcPolygonQuadList()
        {
            int retVal = -1;
            if (0 < m_areaRPList.Count)
            {
                for (int i = 0; i < m_areaRPList.Count; i++)
                {
                    if (m_areaRPList[i].IsPerspectiveMatrixAssigned(m_axisX.m_perspectiveMatrix))
                    {
                        retVal = i;
                        break;
                    }
                }
            }

            if (retVal < 0)
            {
                for (int i = 0; i < m_lineRPList.Count; i++)
                {
                    if (m_lineRPList[i].IsPerspectiveMatrixAssigned(m_axisX.m_perspectiveMatrix))
                    {
                        retVal = i;
                        break;
                    }
                }
            }

            if (retVal < 0)
            {
                for (int i = 0; i < m_lineList.Count; i++)
                {
                    if (m_lineList[i].IsPerspectiveMatrixAssigned(m_axisX.m_perspectiveMatrix))
                    {
                        retVal = i;
                        break;
                    }
                }
            }

            if (retVal < 0)
            {
                m_areaRPList.Add(new DrawDataList(m_axisX.m_perspectiveMatrix));
                m_lineList.Add(new DrawDataList(m_axisX.m_perspectiveMatrix));
                m_lineRPList.Add(new DrawDataList(m_axisX.m_perspectiveMatrix));
                m_rdinRPList.Add(new RectangleRD());

                retVal = m_areaRPList.Count - 1;
            }

            return retVal;
        }

        /// <summary>
        /// OnDeserialized method.
        /// </summary>
        /// <param name="context"></param>
        [System.Runtime.Serialization.OnDeserialized()]
        protected void OnDeserialized(System.Runtime.Serialization.StreamingContext context)
        {
            // Fields marked NonSerialized are not restored, so the render highlight color is
            // rebuilt from the serialized WPF color, and the rectangle list and bounding box are
            // recreated.
            SetSimpleHighlight(m_colorSimpleHighlightUI);

            m_rdinRPList = new List<RectangleRD>();
            m_rectBoundingBox = new RectangleRD();
        }


        /// <summary>
        /// Gets title plain text or empty string.
        /// </summary>
        /// <returns>String.</returns>
        internal override string GetTitlePlainText()
        {
            // A null title yields an empty string.
            if (m_title == null)
            {
                return "";
            }

            return m_title.m_strTitleText;
        }


        /// <summary>
        /// Gets fill color.
        /// </summary>
        /// <returns>Fill color.</returns>
        internal override ColorRD GetFillColor()
        {
            // Fill color comes straight from the current Fill's render color.
            return m_fill.m_colorRD;
        }

        /// <summary>
        /// Gets the nearest data point to a screen (device) coordinate.
        /// </summary>
        /// <param name="screenLocation">Screen location in pixels.</param>
        /// <param name="dataCursor">Data Cursor.</param>
        /// <param name="rdOutput">Nearest data point position in pixels.</param>
        /// <param name="distance">Distance from screenLocation, returns float.MaxValue if none found.</param>
        /// <returns>Data point.</returns>
        PointDouble2D IDataCursor<PointDouble2D>.GetNearestDataPoint(PointFloat screenLocation, DataCursor.DataCursor dataCursor, out PointFloat rdOutput, out float distance)
        {
            // The starting values mean no hit: NaN point and screen position with float.MaxValue
            // distance.
            distance = float.MaxValue;
            var closestPointScreenRd = new PointFloat(float.NaN, float.NaN);
            var nonSelectablePoint = new PointDouble2D(double.NaN, double.NaN);
            rdOutput = closestPointScreenRd;
            // These defaults are returned as is when there is no translated geometry yet, the
            // series is hidden, or it has no points.
            if (m_aPointsTranslated == null || !m_bVisible || m_iPointCount < 1)
            {
                return nonSelectablePoint;
            }

            //find polygon line segment that is closest to current x coordinate
            int closestXIndex = m_axisX.IndexCO(screenLocation.X);
            // Looks up the X axis view record for the cursor column. Its AdditionalField rectangle
            // becomes the clip area, with Y and height replaced by the stack segment when the
            // series is limited to it.
            ViewPointRecord closestXViewPoint = m_axisX.ViewRecordCO((int)screenLocation.X, 0, closestXIndex, true);
            if (closestXViewPoint == null)
            {
                return nonSelectablePoint;
            }

            float dbestDistanceScreenPixelsXColumnRenC = float.MaxValue;
            int iBestSelectablePointID = -1;
            RectangleRD rdClip = closestXViewPoint.AdditionalField;
            if (m_bLimitYToStackSegment == true)
            {
                float viewY;
                float viewHeight;
                m_axisY.GetGraphSegmentTopAndHeight(out viewY, out viewHeight);
                rdClip.Y = viewY;
                rdClip.Height = viewHeight;
            }

            // Snap mode: the outline vertex nearest in screen pixels wins, skipping vertices
            // outside the clip when limited to a stack segment. Its index is kept so the data
            // values can be read back from m_aPoints.
            if (dataCursor.m_bSnapToNearestDataPoint == true)
            {
                if (m_rdPoints == null)
                {
                    return nonSelectablePoint;
                }

                // The loop covers m_rdPoints, which can include the closing duplicate of point 0.
                for (int iPointID = 0; iPointID < m_rdPoints.Length; iPointID++)
                {
                    PointFloat dCurrentScreenDataPointRC = m_rdPoints[iPointID];
                    if (m_bLimitYToStackSegment == true)
                    {
                        if (rdClip.Contains(dCurrentScreenDataPointRC) == false)
                        {
                            continue;
                        }
                    }

                    float dtDistanceScreenPixelsRC = MathRoutines.GetDistance(screenLocation, dCurrentScreenDataPointRC);
                    if (dtDistanceScreenPixelsRC < dbestDistanceScreenPixelsXColumnRenC)
                    {
                        dbestDistanceScreenPixelsXColumnRenC = dtDistanceScreenPixelsRC;
                        closestPointScreenRd.X = dCurrentScreenDataPointRC.X;
                        closestPointScreenRd.Y = dCurrentScreenDataPointRC.Y;

                        iBestSelectablePointID = iPointID;
                    }
                }
            }
            else if (MathRoutines.CheckInsideOrCrossesAny(screenLocation, m_aPointsTranslated))
            {
                //polygon
                double closestX;
                // Reached when the cursor lies inside or on the filled triangles, so the data
                // value under the cursor is reported. When limited to a stack segment, the Y pixel
                // is first clamped to the clip: y 20 with clip 50..250 becomes 50.
                m_axisX.CalcValueCO((int)screenLocation.X, out closestX, false);
                double closestY;
                float fClicked = screenLocation.Y;
                if (m_bLimitYToStackSegment == true)
                {
                    if (fClicked < rdClip.Y)
                    {
                        fClicked = rdClip.Y;
                    }
                    else if (rdClip.Bottom < fClicked)
                    {
                        fClicked = rdClip.Bottom;
                    }

                    m_axisY.CoordToValue(fClicked, out closestY);
                }
                else
                {
                    m_axisY.CoordToValue(screenLocation.Y, out closestY);
                }

                nonSelectablePoint.X = closestX;
                nonSelectablePoint.Y = closestY;
                closestPointScreenRd.X = screenLocation.X;
                closestPointScreenRd.Y = fClicked;
                // Distance 0 makes this the best possible hit, so the report block below always
                // runs.
                dbestDistanceScreenPixelsXColumnRenC = 0;
            }
            else if (m_rdPoints != null)
            {
                //range
                PointFloat[] aLineRPTest = new PointFloat[2];
                // Otherwise the outline segments from vertex i-1 to vertex i are walked. Points
                // returned by GetCrossingPointOfTwoLines for each segment, with the segment's end
                // X values and indices, go to CollectSelectablePoints, and the best screen point
                // and distance come back through its ref arguments. iBestSelectablePointID stays
                // -1 in this branch.
                PointFloat lastPointXYRenC = m_rdPoints[0];
                int bestIndex = 0;
                for (int i = 1; i < m_rdPoints.Length; i++)
                {
                    PointFloat thisPointdRenC = m_rdPoints[i];
                    List<PointFloat> localIntersectionsRenC = GetCrossingPointOfTwoLines(lastPointXYRenC, thisPointdRenC, rdClip, closestXViewPoint, closestXIndex);

                    List<PointFloat> allVertexialPoints = new List<PointFloat>(m_rdPoints.Length);
                    if (localIntersectionsRenC != null && 0 < localIntersectionsRenC.Count)
                    {
                        allVertexialPoints.AddRange(localIntersectionsRenC);
                    }

                    aLineRPTest[0] = lastPointXYRenC;
                    aLineRPTest[1] = thisPointdRenC;

                    List<bool> allequalsRenC = CheckEquals(allVertexialPoints, aLineRPTest);
                    // Receives a ref index output that this method does not read afterwards.
                    long fakeIndex = -1;

                    CollectSelectablePoints(allVertexialPoints, allequalsRenC, lastPointXYRenC.X,
                        i - 1, 1, thisPointdRenC.X,
                        i, 1, screenLocation, ref closestPointScreenRd, ref fakeIndex, ref bestIndex, ref dbestDistanceScreenPixelsXColumnRenC);


                    // The segment's end becomes the next segment's start.
                    lastPointXYRenC = thisPointdRenC;
                }
            }

            //report calculated result
            if (dbestDistanceScreenPixelsXColumnRenC < float.MaxValue)//if found
            {
                // Runs only when some branch recorded a distance below float.MaxValue.
                double pointViewXGraph; //sampling X
                double pointViewYGraph; //aggregation Y

                if (0 <= iBestSelectablePointID)
                {
                    // m_rdPoints can hold a closing copy of point 0 at index m_aPoints.Length, so
                    // that index maps back to 0; with 4 points, snapping to index 4 reports point
                    // 0.
                    if (m_aPoints.Length <= iBestSelectablePointID) //this is aggr point
                    {
                        iBestSelectablePointID = 0;
                    }

                    pointViewXGraph = m_aPoints[iBestSelectablePointID].X;
                    pointViewYGraph = m_aPoints[iBestSelectablePointID].Y;
                }
                else
                {
                    // Without a vertex index, the data values are recomputed from the chosen
                    // screen point. This also replaces the values set in the inside branch with
                    // this conversion.
                    m_axisX.CalcValueCO((int)closestPointScreenRd.X, out pointViewXGraph, false);
                    m_axisY.CoordToValue(closestPointScreenRd.Y, out pointViewYGraph);
                }

                nonSelectablePoint.X = pointViewXGraph;
                nonSelectablePoint.Y = pointViewYGraph;
                rdOutput = closestPointScreenRd;
                distance = dbestDistanceScreenPixelsXColumnRenC;
            }

            return nonSelectablePoint;
        }

        /// <summary>
        /// ToString.
        /// </summary>
        /// <returns>String representation.</returns>
        public override string ToString()
        {
            // Returns an empty string whatever the title or points are.
            return "";
        }

        /// <summary>
        /// Creates a new instance of the series.
        /// </summary>
        /// <returns>New instance.</returns>
        protected override Freezable CreateInstanceCore()
        {
            // Freezable cloning calls this to get a new blank instance; the default constructor
            // gives it a default fill, border and title.
            return new PolygonSeries();
        }
    }
}
