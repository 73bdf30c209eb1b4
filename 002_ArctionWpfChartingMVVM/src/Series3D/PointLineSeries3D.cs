/*
 * Holds a 3D point-line series that keeps its data in one of three array forms, chosen by
 * PointsType, and turns the active array into render data, hit tests and cursor tracking.
 * Dependency-property callbacks copy each new value into a backing field, free cached draw data
 * and call ckvgs. AddPoints, Clear and the CSV loader change the arrays under m_pointsLock and
 * keep the per-array counts and the active count xmilq in step. pcbzk later rebuilds point and
 * line draw data from the positions the view's krkfd returns. IsPositionOver and
 * GetNearestDataPoint reuse those positions plus a camera-sorted list of screen points, which is
 * rebuilt only while xmjbu is set; data and style changes set that flag and free draw data, so the
 * next build and hit test start from fresh state.
 */
namespace Arction.Wpf.ChartingMVVM.Series3D
{
    using System;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.Globalization;
    using System.IO;
    using System.Windows;


    /// <summary>
    /// 3D Point line series. Allows drawing a line with points, or just line, or just points.
    /// </summary>
    [Serializable]
    [Description("3D Point line series. Allows drawing a line with points, or just line, or just points.")]
    public class PointLineSeries3D : SeriesBase3D, DataCursor.IDataCursor<PointDouble3D>
    {
        /// <summary>
        /// Zero, the same length as the empty arrays the point fields start with.
        /// </summary>
        protected const int ciPointInitialSize = 0;

        /// <summary>
        /// Disposed by wwikr together with xmixh and the base draw data.
        /// </summary>
        [NonSerialized]
        internal Arction.RenderingEngine.DrawData xmirg;
        [NonSerialized]
        internal Arction.RenderingEngine.DrawData xmixh;
        /// <summary>
        /// World-space boxes, one per drawn point, built by CreatePointBoundingBoxes when points
        /// are 3D shapes; IsPositionOver tests the pick ray against them and builds them lazily
        /// when they are null.
        /// </summary>
        [NonSerialized]
        private SharpDX.BoundingBox[] m_pointBoxes;
        /// <summary>
        /// Set by the internal IsPositionOver when the last hit was on the line; the public
        /// overload reports it as overLine.
        /// </summary>
        [NonSerialized]
        internal bool xmjbe;
        /// <summary>
        /// Set when the last hit was on a point; the public overload reports it as overPoint only
        /// when xmjbe is false.
        /// </summary>
        [NonSerialized]
        internal bool xmjbf;
        /// <summary>
        /// Per-vertex colors, rebuilt by pcbzk for the line and by CreatePointColors for pixel
        /// points; FreeDrawData drops them.
        /// </summary>
        [NonSerialized]
        private Arction.RenderingDefinitions.ColorRD[] m_colors;
        /// <summary>
        /// pcbzk sets this when any individual point color has an alpha below 255, for example
        /// 0x80FF0000.
        /// </summary>
        [NonSerialized]
        internal bool xmjbg;
        /// <summary>
        /// Screen positions used by GetNearestDataPoint for line tracking, taken from view.ixlqv
        /// and rebuilt only while xmjbu is set.
        /// </summary>
        [NonSerialized]
        private PointWithIndex[] m_trackingPoints;
        /// <summary>
        /// Tracked position from the last cursor query, -1 after Clear or a tracking rebuild. In
        /// snap mode it holds a data index; on the line path it holds a position in
        /// m_trackingPoints.
        /// </summary>
        [NonSerialized]
        private int m_trackedIndex;
        /// <summary>
        /// True when the last cursor result lay on a line segment; veldv then answers with the line
        /// color.
        /// </summary>
        [NonSerialized]
        private bool m_trackedOnLine;
        /// <summary>
        /// Backing fields that mirror the dependency properties below; the change callbacks write
        /// them, and the render and hit-test code reads only these fields.
        /// </summary>
        internal Views.View3D.PointStyle3D m_pointStyle;
        internal LineStyle3D m_lineStyle;
        internal Titles.SeriesTitle3D m_title;
        internal PointsRenderOptimization3D m_pointOptimization;
        internal DataBreakingOptions m_dataBreaking;
        internal bool m_bClosedLine;
        /// <summary>
        /// Active point count, the used length of whichever array PointsType selects. tsvjt returns
        /// it, and tcyyi treats indices at or above it as missing.
        /// </summary>
        [NonSerialized]
        internal int xmilq;
        /// <summary>
        /// Used length of m_points, which after AddPoints can be smaller than the array because of
        /// spare capacity.
        /// </summary>
        [NonSerialized]
        internal int xmiwm;
        /// <summary>
        /// Used length of m_pointsCompact.
        /// </summary>
        [NonSerialized]
        internal int xmjbk;
        /// <summary>
        /// Used length of m_pointsCompactColored.
        /// </summary>
        [NonSerialized]
        internal int xmjbl;
        /// <summary>
        /// Disposed by FreeDrawData with the other draw data.
        /// </summary>
        [NonSerialized]
        internal Arction.RenderingEngine.DrawData xmjbm;
        internal bool m_bIndividualPointColors;
        internal bool m_bIndividualPointSizes;
        internal bool m_bMultiColorLine;
        internal PointsType3D m_pointsType;
        /// <summary>
        /// Passed as the last argument to MakePointDrawData3D when points are built as shapes.
        /// </summary>
        internal bool m_bUseGSForPixelRendering;
        [NonSerialized]
        internal object xmilc;
        [NonSerialized]
        internal object xmjbn;
        [NonSerialized]
        internal SharpDX.Matrix[] xmjbo;
        [NonSerialized]
        internal SharpDX.Matrix[] xmjbp;
        [NonSerialized]
        internal Arction.RenderingEngine.DrawData xmirp;
        [NonSerialized]
        internal Arction.RenderingEngine.DrawData xmjbq;
        [NonSerialized]
        internal object[] xmjbr;
        [NonSerialized]
        internal Arction.RenderingDefinitions.PointFloat3DWithIndex[] xmjbs;
        [NonSerialized]
        private SharpDX.Vector3 m_cameraPosition;
        [NonSerialized]
        private object m_pointsLock = new object();
        [NonSerialized]
        internal int xmjbd = -1;
        internal bool m_bLineVisible = true;
        internal bool m_bPointsVisible = true;
        /// <summary>
        /// The arrays start empty rather than null, so AddPoints can read Length before any data is
        /// set.
        /// </summary>
        internal SeriesPoint3D[] m_points = new SeriesPoint3D[0];
        internal SeriesPointCompact3D[] m_pointsCompact = new SeriesPointCompact3D[0];
        internal SeriesPointCompactColored3D[] m_pointsCompactColored = new SeriesPointCompactColored3D[0];
        /// <summary>
        /// Screen-point entries sorted nearest to the camera first; pcbzr fills the list and
        /// UpdateScreenPoints gives each entry its screen coordinates.
        /// </summary>
        [NonSerialized]
        internal List<vusbv> xmjbt = new List<vusbv>(0);
        /// <summary>
        /// Dirty flag for xmjbt and the tracking points. It starts true so the first query builds
        /// them, and every data or style change sets it again.
        /// </summary>
        [NonSerialized]
        internal bool xmjbu = true;

        /// <summary>
        /// Constructor.
        /// </summary>
        public PointLineSeries3D() : base(null, Axis3DBinding.Primary, Axis3DBinding.Primary, Axis3DBinding.Primary)
        {
            InitializeDefaults();
        }

        /// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="owner">Owner view.</param>
        /// <param name="xAxis">X axis binding.</param>
        /// <param name="yAxis">Y axis binding.</param>
        /// <param name="zAxis">Z axis binding.</param>
        public PointLineSeries3D(Views.View3D.View3D owner, Axis3DBinding xAxis, Axis3DBinding yAxis, Axis3DBinding zAxis) : base(owner, xAxis, yAxis, zAxis)
        {
            InitializeDefaults();
        }

        /// <summary>
        /// Creates the default child objects and pushes them into their dependency properties. The
        /// Create methods already call SetCurrentValue, and the repeated calls do nothing further
        /// because each change callback returns when the field already holds the value.
        /// </summary>
        private void InitializeDefaults()
        {
            CreateDefaultPointStyle();
            CreateDefaultLineStyle();
            CreateDefaultTitle();
            CreateDefaultDataBreaking();
            SetCurrentValue(PointStyleProperty, m_pointStyle);
            SetCurrentValue(LineStyleProperty, m_lineStyle);
            SetCurrentValue(TitleProperty, m_title);
            SetCurrentValue(DataBreakingProperty, m_dataBreaking);
        }

        /// <summary>
        /// Gets or sets point style settings. This is a dependency property.
        /// </summary>
        [Description("Gets or sets point style settings. This is a dependency property.")]
        public Views.View3D.PointStyle3D PointStyle
        {
            get { return (Views.View3D.PointStyle3D)this.GetValue(PointStyleProperty); }
            set { this.SetValue(PointStyleProperty, value); }
        }
        /// <summary>
        /// Defines <see cref="PointStyle"/> property.
        /// </summary>
        public static readonly DependencyProperty PointStyleProperty = DependencyProperty.Register(ryehn.relyo(38538), typeof(Views.View3D.PointStyle3D), typeof(PointLineSeries3D), new PropertyMetadata(null, new PropertyChangedCallback(OnPointStyleChanged)));
        /// <summary>
        /// Replaces the point style, drops the draw data built from the old one and calls ckvgs.
        /// The early return stops re-entry when the series pushes its own field through
        /// SetCurrentValue, as CreateDefaultPointStyle does.
        /// </summary>
        internal static void OnPointStyleChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var series = (PointLineSeries3D)d;
            var ps = (Views.View3D.PointStyle3D)e.NewValue;
            if (series.m_pointStyle == ps)
                return;
            // SetPointStyle disposes a different previous style and falls back to a default when
            // ps is null.
            series.SetPointStyle(ps);
            series.FreeDrawData();
            series.ckvgs(0, null);
        }

        /// <summary>
        /// Gets or sets if line is visible. This is a dependency property.
        /// </summary>
        [Description("Gets or sets if line is visible. This is a dependency property.")]
        [DefaultValue(true)]
        public bool LineVisible
        {
            get { return (bool)this.GetValue(LineVisibleProperty); }
            set { this.SetValue(LineVisibleProperty, value); }
        }
        /// <summary>
        /// Defines <see cref="LineVisible"/> property.
        /// </summary>
        public static readonly DependencyProperty LineVisibleProperty = DependencyProperty.Register(ryehn.relyo(38559), typeof(bool), typeof(PointLineSeries3D), new PropertyMetadata(true, new PropertyChangedCallback(OnLineVisibleChanged)));
        /// <summary>
        /// Same pattern for line visibility: store, free draw data, call ckvgs. pcbzk returns
        /// before building anything when both the line and the points are hidden.
        /// </summary>
        internal static void OnLineVisibleChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var series = (PointLineSeries3D)d;
            bool newValue = (bool)e.NewValue;
            if (series.m_bLineVisible == newValue)
                return;
            series.m_bLineVisible = newValue;
            series.FreeDrawData();
            series.ckvgs(0, null);
        }

        /// <summary>
        /// Gets or sets if points are visible. This is a dependency property.
        /// </summary>
        [Description("Gets or sets if points are visible. This is a dependency property.")]
        [DefaultValue(true)]
        public bool PointsVisible
        {
            get { return (bool)this.GetValue(PointsVisibleProperty); }
            set { this.SetValue(PointsVisibleProperty, value); }
        }
        /// <summary>
        /// Defines <see cref="PointsVisible"/> property.
        /// </summary>
        public static readonly DependencyProperty PointsVisibleProperty = DependencyProperty.Register(ryehn.relyo(38755), typeof(bool), typeof(PointLineSeries3D), new PropertyMetadata(true, new PropertyChangedCallback(OnPointsVisibleChanged)));
        /// <summary>
        /// Same pattern for point visibility; hidden points are also skipped by hit testing and by
        /// veldv.
        /// </summary>
        internal static void OnPointsVisibleChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var series = (PointLineSeries3D)d;
            bool newValue = (bool)e.NewValue;
            if (series.m_bPointsVisible == newValue)
                return;
            series.m_bPointsVisible = newValue;
            series.FreeDrawData();
            series.ckvgs(0, null);
        }

        /// <summary>
        /// Gets or sets line style. This is a dependency property.
        /// </summary>
        [Description("Gets or sets line style. This is a dependency property.")]
        public LineStyle3D LineStyle
        {
            get { return this.GetValue(LineStyleProperty) as LineStyle3D; }
            set { this.SetValue(LineStyleProperty, value); }
        }
        /// <summary>
        /// Defines <see cref="LineStyle"/> property.
        /// </summary>
        public static readonly DependencyProperty LineStyleProperty = DependencyProperty.Register(ryehn.relyo(38773), typeof(LineStyle3D), typeof(PointLineSeries3D), new PropertyMetadata(null, new PropertyChangedCallback(OnLineStyleChanged)));
        /// <summary>
        /// Unlike the other style callbacks this one also calls wwikr after FreeDrawData;
        /// SetLineStyle disposes a different previous style and falls back to a default on null.
        /// </summary>
        internal static void OnLineStyleChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var series = (PointLineSeries3D)d;
            var ls = (LineStyle3D)e.NewValue;
            if (series.m_lineStyle == ls)
                return;
            series.SetLineStyle(ls);
            series.FreeDrawData();
            series.wwikr();
            series.ckvgs(0, null);
        }

        /// <summary>
        /// Gets or sets series title. This is a dependency property.
        /// </summary>
        [Description("Gets or sets series title. This is a dependency property.")]
        public Titles.SeriesTitle3D Title
        {
            get { return (Titles.SeriesTitle3D)this.GetValue(TitleProperty); }
            set { this.SetValue(TitleProperty, value); }
        }
        /// <summary>
        /// Defines <see cref="Title"/> property.
        /// </summary>
        public static readonly DependencyProperty TitleProperty = DependencyProperty.Register(ryehn.relyo(38779), typeof(Titles.SeriesTitle3D), typeof(PointLineSeries3D), new PropertyMetadata(null, new PropertyChangedCallback(OnTitleChanged)));
        /// <summary>
        /// A title change only calls ckvgs; no draw data is freed because pcbzk does not use the
        /// title.
        /// </summary>
        internal static void OnTitleChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var series = (PointLineSeries3D)d;
            var title = (Titles.SeriesTitle3D)e.NewValue;
            if (series.m_title == title)
                return;
            series.SetTitle(title);
            series.ckvgs(0, null);
        }

        /// <summary>
        /// Gets or sets point rendering optimization. This is a dependency property.
        /// </summary>
        [Description("Gets or sets point rendering optimization. This is a dependency property.")]
        [DefaultValue(PointsRenderOptimization3D.None)]
        public PointsRenderOptimization3D PointsOptimization
        {
            get { return (PointsRenderOptimization3D)this.GetValue(PointsOptimizationProperty); }
            set { this.SetValue(PointsOptimizationProperty, value); }
        }
        /// <summary>
        /// Defines <see cref="PointsOptimization"/> property.
        /// </summary>
        public static readonly DependencyProperty PointsOptimizationProperty = DependencyProperty.Register(ryehn.relyo(38725), typeof(PointsRenderOptimization3D), typeof(PointLineSeries3D), new PropertyMetadata(PointsRenderOptimization3D.None, new PropertyChangedCallback(OnPointsOptimizationChanged)));
        /// <summary>
        /// Only stores the value and calls ckvgs without freeing draw data; pcbzk picks pixel or
        /// shape rendering from m_pointOptimization on its next build.
        /// </summary>
        internal static void OnPointsOptimizationChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var series = (PointLineSeries3D)d;
            var value = (PointsRenderOptimization3D)e.NewValue;
            if (series.m_pointOptimization == value)
                return;
            series.m_pointOptimization = value;
            series.ckvgs(0, null);
        }

        /// <summary>
        /// Gets or sets series point type. This is a dependency property.
        /// </summary>
        [Description("Gets or sets series point type. This is a dependency property.")]
        public PointsType3D PointsType
        {
            get { return (PointsType3D)this.GetValue(PointsTypeProperty); }
            set { this.SetValue(PointsTypeProperty, value); }
        }
        /// <summary>
        /// Defines <see cref="PointsType"/> property.
        /// </summary>
        public static readonly DependencyProperty PointsTypeProperty = DependencyProperty.Register(ryehn.relyo(38669), typeof(PointsType3D), typeof(PointLineSeries3D), new PropertyMetadata(PointsType3D.Points, new PropertyChangedCallback(OnPointsTypeChanged)));

        /// <summary>
        /// Has no equality check, so setting the same type again still marks screen points dirty
        /// through SetPointsType and calls ckvgs.
        /// </summary>
        private static void OnPointsTypeChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var series = (PointLineSeries3D)d;
            var newValue = (PointsType3D)e.NewValue;
            series.SetPointsType(newValue);
            series.ckvgs(0, null);
            // Compact points carry no color, and pcbzk ignores IndividualPointColors for
            // CompactPoints, so an informational message is posted when both are set.
            if (newValue == PointsType3D.CompactPoints && series.IndividualPointColors && series.xmhzi != null)
            {
                series.xmhzi.cslvn(MessageSeverity.Information, MessageType.InvalidPropertySetting, series, ryehn.relyo(38516), "", false, null);
            }
        }

        /// <summary>
        /// Defines <see cref="PointCount"/> property.
        /// </summary>
        public static readonly DependencyProperty PointCountProperty = DependencyProperty.Register(ryehn.relyo(38712), typeof(int), typeof(PointLineSeries3D), new PropertyMetadata(0, new PropertyChangedCallback(OnPointCountChanged)));
        /// <summary>
        /// Left empty: PointCount is written only through SetCurrentValue by the series itself and
        /// needs no reaction.
        /// </summary>
        internal static void OnPointCountChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
        }

        /// <summary>
        /// Get point count stored in the <see cref="Points"/> array. This is a dependency property.
        /// </summary>
        [Description("Get point count stored in the Points array. This is a dependency property.")]
        public int PointCount
        {
            // Read-only to callers; the series keeps it equal to xmilq after each data change.
            get { return (int)this.GetValue(PointCountProperty); }
        }

        /// <summary>
        /// Gets or sets points array. This is a dependency property.
        /// </summary>
        [Description("Gets or sets points array. This is a dependency property.")]
        public SeriesPoint3D[] Points
        {
            get { return (SeriesPoint3D[])this.GetValue(PointsProperty); }
            set { this.SetValue(PointsProperty, value); }
        }
        /// <summary>
        /// Defines <see cref="Points"/> property.
        /// </summary>
        public static readonly DependencyProperty PointsProperty = DependencyProperty.Register(ryehn.relyo(38738), typeof(SeriesPoint3D[]), typeof(PointLineSeries3D), new PropertyMetadata(null, new PropertyChangedCallback(OnPointsChanged)));
        /// <summary>
        /// Stores the new array and takes its full length as the used count xmiwm. The active count
        /// follows only when Points is the current type, so arrays of inactive types can be set
        /// before switching.
        /// </summary>
        private static void OnPointsChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var series = (PointLineSeries3D)d;
            var p = (SeriesPoint3D[])e.NewValue;
            if (series.m_points == p)
                return;
            series.m_points = p;
            series.xmiwm = p == null ? 0 : p.Length;
            if (series.m_pointsType == PointsType3D.Points)
                series.xmilq = (p == null ? 0 : series.xmiwm);
            // Screen points must be rebuilt from the new data.
            series.xmjbu = true;
            // PointCount reflects the active count, which stays unchanged when another type is
            // active.
            series.SetCurrentValue(PointCountProperty, series.xmilq);
            series.FreeDrawData();
            series.ckvgs(0, null);
        }

        /// <summary>
        /// Gets or sets compact points array. This is a dependency property.
        /// </summary>
        [Description("Gets or sets compact points array. This is a dependency property.")]
        public SeriesPointCompact3D[] PointsCompact
        {
            get { return this.GetValue(PointsCompactProperty) as SeriesPointCompact3D[]; }
            set { this.SetValue(PointsCompactProperty, value); }
        }
        /// <summary>
        /// Defines <see cref="PointsCompact"/> property.
        /// </summary>
        public static readonly DependencyProperty PointsCompactProperty = DependencyProperty.Register(ryehn.relyo(38747), typeof(SeriesPointCompact3D[]), typeof(PointLineSeries3D), new PropertyMetadata(null, new PropertyChangedCallback(OnPointsCompactChanged)));
        /// <summary>
        /// Same steps as OnPointsChanged, for the compact array and its count xmjbk.
        /// </summary>
        private static void OnPointsCompactChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var series = d as PointLineSeries3D;
            var p = e.NewValue as SeriesPointCompact3D[];
            if (series.m_pointsCompact == p)
                return;
            series.m_pointsCompact = p;
            series.xmjbk = (p == null ? 0 : p.Length);
            if (series.m_pointsType == PointsType3D.CompactPoints)
                series.xmilq = (p == null ? 0 : series.xmjbk);
            series.xmjbu = true;
            series.SetCurrentValue(PointCountProperty, series.xmilq);
            series.FreeDrawData();
            series.ckvgs(0, null);
        }

        /// <summary>
        /// Colored compact points array. 
        /// </summary>
        [Description("Colored compact points array.")]
        public SeriesPointCompactColored3D[] PointsCompactColored
        {
            get { return this.GetValue(PointsCompactColoredProperty) as SeriesPointCompactColored3D[]; }
            set { this.SetValue(PointsCompactColoredProperty, value); }
        }
        /// <summary>
        /// Defines <see cref="PointsCompactColored"/> property.
        /// </summary>
        public static readonly DependencyProperty PointsCompactColoredProperty = DependencyProperty.Register(ryehn.relyo(38701), typeof(SeriesPointCompactColored3D[]), typeof(PointLineSeries3D), new PropertyMetadata(null, new PropertyChangedCallback(OnPointsCompactColoredChanged)));
        /// <summary>
        /// Same steps as OnPointsChanged, for the colored compact array and its count xmjbl.
        /// </summary>
        private static void OnPointsCompactColoredChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var series = d as PointLineSeries3D;
            var p = e.NewValue as SeriesPointCompactColored3D[];
            if (series.m_pointsCompactColored == p)
                return;
            series.m_pointsCompactColored = p;
            series.xmjbl = (p == null ? 0 : p.Length);
            if (series.m_pointsType == PointsType3D.CompactPointsColor)
                series.xmilq = (p == null ? 0 : series.xmjbl);
            series.xmjbu = true;
            series.SetCurrentValue(PointCountProperty, series.xmilq);
            series.FreeDrawData();
            series.ckvgs(0, null);
        }

        /// <summary>
        /// Gets or sets if each point can have different color. This is a dependency property.
        /// </summary>
        [Description("Gets or sets if each point can have different color. This is a dependency property.")]
        [DefaultValue(false)]
        public bool IndividualPointColors
        {
            get { return (bool)this.GetValue(IndividualPointColorsProperty); }
            set { this.SetValue(IndividualPointColorsProperty, value); }
        }

        /// <summary>
        /// Defines <see cref="IndividualPointColors"/> property.
        /// </summary>
        public static readonly DependencyProperty IndividualPointColorsProperty = DependencyProperty.Register(ryehn.relyo(38674), typeof(bool), typeof(PointLineSeries3D), new PropertyMetadata(false, new PropertyChangedCallback(OnIndividualPointColorsChanged)));
        /// <summary>
        /// Stores the flag and frees draw data; the message matches the one in OnPointsTypeChanged,
        /// covering the case where the two properties are set in the other order.
        /// </summary>
        internal static void OnIndividualPointColorsChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var series = (PointLineSeries3D)d;
            var value = (bool)e.NewValue;
            if (series.m_bIndividualPointColors == value)
                return;
            series.m_bIndividualPointColors = value;
            series.FreeDrawData();
            series.ckvgs(0, null);

            if (value && series.m_pointsType == PointsType3D.CompactPoints && series.xmhzi != null)
            {
                series.xmhzi.cslvn(MessageSeverity.Information, MessageType.InvalidPropertySetting, series, ryehn.relyo(38631), "", false, null);
            }
        }

        /// <summary>
        /// Gets or sets if each point can have different size. This is a dependency property.
        /// </summary>
        [Description("Gets or sets if each point can have different size. This is a dependency property.")]
        [DefaultValue(false)]
        public bool IndividualPointSizes
        {
            get { return (bool)this.GetValue(IndividualPointSizesProperty); }
            set { this.SetValue(IndividualPointSizesProperty, value); }
        }

        /// <summary>
        /// Defines <see cref="IndividualPointSizes"/> property.
        /// </summary>
        public static readonly DependencyProperty IndividualPointSizesProperty = DependencyProperty.Register(ryehn.relyo(38892), typeof(bool), typeof(PointLineSeries3D), new PropertyMetadata(false, new PropertyChangedCallback(OnIndividualPointSizesChanged)));
        /// <summary>
        /// Individual sizes take effect only for the Points type, since pcbzk reads SizeFactor from
        /// SeriesPoint3D alone.
        /// </summary>
        internal static void OnIndividualPointSizesChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var series = (PointLineSeries3D)d;
            var value = (bool)e.NewValue;
            if (series.m_bIndividualPointSizes == value)
                return;
            series.m_bIndividualPointSizes = value;
            series.FreeDrawData();
            series.ckvgs(0, null);
        }

        /// <summary>
        /// Gets or sets if draw lines with color gradients between points. This is a dependency property.
        /// </summary>
        [Description("Gets or sets if draw lines with color gradients between points. This is a dependency property.")]
        [DefaultValue(false)]
        public bool MultiColorLine
        {
            get { return (bool)this.GetValue(MultiColorLineProperty); }
            set { this.SetValue(MultiColorLineProperty, value); }
        }

        /// <summary>
        /// Defines <see cref="MultiColorLine"/> property.
        /// </summary>
        public static readonly DependencyProperty MultiColorLineProperty = DependencyProperty.Register(ryehn.relyo(38855), typeof(bool), typeof(PointLineSeries3D), new PropertyMetadata(false, new PropertyChangedCallback(OnMultiColorLineChanged)));
        /// <summary>
        /// Decides whether pcbzk passes the per-vertex m_colors or the line style's single color to
        /// MakeLineDrawData3D.
        /// </summary>
        internal static void OnMultiColorLineChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var series = (PointLineSeries3D)d;
            var value = (bool)e.NewValue;
            if (series.m_bMultiColorLine == value)
                return;
            series.m_bMultiColorLine = value;
            series.FreeDrawData();
            series.ckvgs(0, null);
        }

        /// <summary>
        /// Data breaking options.
        /// </summary>
        [Description("Data breaking options.")]
        public DataBreakingOptions DataBreaking
        {
            get { return (DataBreakingOptions)this.GetValue(DataBreakingProperty); }
            set { this.SetValue(DataBreakingProperty, value); }
        }

        /// <summary>
        /// Defines <see cref="DataBreaking"/> property.
        /// </summary>
        public static readonly DependencyProperty DataBreakingProperty = DependencyProperty.Register(ryehn.relyo(38856), typeof(DataBreakingOptions), typeof(PointLineSeries3D), new PropertyMetadata(null, new PropertyChangedCallback(OnDataBreakingChanged)));
        /// <summary>
        /// Swaps the breaking options through SetDataBreaking and frees draw data, because breaking
        /// changes how pcbzk splits the line into segments.
        /// </summary>
        internal static void OnDataBreakingChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var series = (PointLineSeries3D)d;
            var obj = (DataBreakingOptions)e.NewValue;
            if (series.m_dataBreaking == obj)
                return;
            series.SetDataBreaking(obj);
            series.FreeDrawData();
            series.ckvgs(0, null);
        }

        /// <summary>
        /// Gets or sets if line is closed. This is a dependency property.
        /// </summary>
        [Description("Connects end and start point by drawing line between them. This is a dependency property.")]
        public bool ClosedLine
        {
            get { return (bool)this.GetValue(ClosedLineProperty); }
            set { this.SetValue(ClosedLineProperty, value); }
        }
        /// <summary>
        /// Defines <see cref="ClosedLine"/> property.
        /// </summary>
        public static readonly DependencyProperty ClosedLineProperty = DependencyProperty.Register(ryehn.relyo(38875), typeof(bool), typeof(PointLineSeries3D), new PropertyMetadata(false, new PropertyChangedCallback(OnClosedLineChanged)));
        /// <summary>
        /// Stores the flag and frees draw data; IsPositionOver reads it to leave out the last point
        /// box when at least three points exist.
        /// </summary>
        internal static void OnClosedLineChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var series = (PointLineSeries3D)d;
            var newValue = (bool)e.NewValue;
            if (series.m_bClosedLine == newValue)
                return;
            series.m_bClosedLine = newValue;
            series.FreeDrawData();
            series.ckvgs(0, null);
        }

        /// <summary>
        /// Transparency render mode. This is a dependency property.
        /// </summary>
        [Description("Transparency render mode. This is a dependency property.")]
        [DefaultValue(Arction.Wpf.ChartingMVVM.TransparencyRenderMode.Unordered)]
        public TransparencyRenderMode TransparencyRenderMode
        {
            get { return (TransparencyRenderMode)this.GetValue(TransparencyRenderModeProperty); }
            set { this.SetValue(TransparencyRenderModeProperty, value); }
        }
        /// <summary>
        /// Defines <see cref="TransparencyRenderMode"/> property.
        /// </summary>
        public static readonly DependencyProperty TransparencyRenderModeProperty = ChartNode.ckvgk<TransparencyRenderMode, PointLineSeries3D>(ryehn.relyo(38816), Arction.Wpf.ChartingMVVM.TransparencyRenderMode.Unordered, new PropertyChangedCallback(OnTransparencyRenderModeChanged), null, null);
        /// <summary>
        /// kpxdi reports whether the mode actually changed; ckvgs is called only when it returns
        /// true.
        /// </summary>
        internal static void OnTransparencyRenderModeChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var series = (PointLineSeries3D)d;
            if (series.kpxdi((TransparencyRenderMode)e.NewValue))
                series.ckvgs(0, null);
        }

        /// <summary>
        /// Freezable clones start from this parameterless instance, which runs InitializeDefaults.
        /// </summary>
        protected override Freezable CreateInstanceCore()
        {
            return new PointLineSeries3D();
        }

        /// <summary>
        /// Fields marked NonSerialized come back as default values, and their initializers do not
        /// run during deserialization. The lock, the hit index and the screen-point list are
        /// therefore recreated here; without the lock, the first AddPoints would try to lock on
        /// null.
        /// </summary>
        [System.Runtime.Serialization.OnDeserialized]
        protected void OnDeserialized(System.Runtime.Serialization.StreamingContext context)
        {
            m_pointsLock = new object();
            xmjbd = -1;
            xmjbt = new List<vusbv>(0);
        }

        /// <summary>
        /// Index of the point or line segment found by the last hit test.
        /// </summary>
        public int LastHitTestIndex { get { return xmjbd; } }

        /// <summary>
        /// Adds points to the end.
        /// </summary>
        /// <param name="points">Points</param>
        /// <param name="invalidateChart">Refresh the chart automatically.</param>
        /// <returns>New total points count.</returns>
        public int AddPoints(SeriesPoint3D[] points, bool invalidateChart)
        {
            // Points of the wrong type are not converted: a warning is posted when xmhzi passes
            // jdpbu, and the used count of m_points is returned unchanged.
            if (m_pointsType != PointsType3D.Points)
            {
                if (ExtensionsClass.jdpbu(xmhzi, false))
                    xmhzi.cslvn(MessageSeverity.Warning, MessageType.DataPointTypeMismatch, this, ryehn.relyo(37197), "", false, null);
                return xmiwm;
            }

            // The lock keeps the array swap, copy and count update together against pcbzk and
            // Clear, which take the same lock.
            lock (m_pointsLock)
            {
                // Marks the series data as changed and the axis minimum and maximum as stale.
                xmili = true;
                m_bMinMaxCalculated = false;

                bool needsNotification = false;
                // Grows only when the used count plus the new points exceeds capacity. The new
                // length is 1.5 times the needed count, so 10 used plus 4 added gives 6 * 14 / 4 =
                // 21 slots, leaving room for later appends.
                if (xmiwm + points.Length > m_points.Length)
                {
                    int newLen = 6 * (xmiwm + points.Length) / 4;
                    SeriesPoint3D[] tmp = null;
                    try
                    {
                        tmp = new SeriesPoint3D[newLen];
                    }
                    catch (System.OutOfMemoryException)
                    {
                        // On OutOfMemoryException one forced collection is tried before a second
                        // allocation; if that also fails, the error is reported and nothing is
                        // appended.
                        System.GC.Collect();
                        try
                        {
                            tmp = new SeriesPoint3D[newLen];
                        }
                        catch (OutOfMemoryException oom)
                        {
                            if (ExtensionsClass.jdpbu(xmhzi, false))
                                xmhzi.cslvn(MessageSeverity.RecoverableError, MessageType.MemoryAllocationError, this, ryehn.relyo(37155), oom.StackTrace, false, oom);
                            return xmiwm;
                        }
                    }

                    // Only the used prefix is copied; slots beyond it in the new array keep
                    // default values.
                    Array.Copy(m_points, tmp, xmiwm);
                    m_points = tmp;
                    needsNotification = true;
                }

                // Appends at the used count rather than at the array end, so spare capacity is
                // filled first.
                Array.Copy(points, 0, m_points, xmiwm, points.Length);
                xmiwm += points.Length;
                xmilq = xmiwm;

                // A reallocated array is published so the Points property refers to the live
                // buffer. The property callback recomputes xmilq from the array length, which
                // includes spare capacity, so the real count is saved and restored around the
                // call.
                if (needsNotification)
                {
                    int pointCountTmp = xmilq;
                    SetCurrentValue(PointsProperty, m_points);
                    xmilq = pointCountTmp;
                }

                // PointCount reports the used count, not the array length.
                SetCurrentValue(PointCountProperty, xmilq);
            }

            // yspxn with this as sender frees the draw data and forwards the notification.
            if (invalidateChart)
                yspxn(this, this, 0, "");

            return xmiwm;
        }

        /// <summary>
        /// Adds points to the end.
        /// </summary>
        /// <param name="points">Points</param>
        /// <param name="invalidateChart">Refresh the chart automatically.</param>
        /// <returns>New total points count.</returns>
        public int AddPoints(SeriesPointCompact3D[] points, bool invalidateChart)
        {
            // A type mismatch posts a warning and returns the compact count unchanged.
            if (m_pointsType != PointsType3D.CompactPoints)
            {
                if (ExtensionsClass.jdpbu(xmhzi, false))
                    xmhzi.cslvn(MessageSeverity.Warning, MessageType.DataPointTypeMismatch, this, ryehn.relyo(37182), "", false, null);
                return xmjbk;
            }

            lock (m_pointsLock)
            {
                xmili = true;
                m_bMinMaxCalculated = false;

                bool needsNotification = false;
                if (xmjbk + points.Length > m_pointsCompact.Length)
                {
                    // Same 1.5 growth as for m_points; on this path the out-of-memory retry also
                    // waits for pending finalizers after the collection.
                    int newLen = 6 * (xmjbk + points.Length) / 4;
                    SeriesPointCompact3D[] tmp = null;
                    try
                    {
                        tmp = new SeriesPointCompact3D[newLen];
                    }
                    catch (OutOfMemoryException)
                    {
                        System.GC.Collect();
                        System.GC.WaitForPendingFinalizers();
                        try
                        {
                            tmp = new SeriesPointCompact3D[newLen];
                        }
                        catch (OutOfMemoryException oom)
                        {
                            if (ExtensionsClass.jdpbu(xmhzi, false))
                                xmhzi.cslvn(MessageSeverity.RecoverableError, MessageType.MemoryAllocationError, this, ryehn.relyo(37140), oom.StackTrace, false, oom);
                            return xmjbk;
                        }
                    }

                    Array.Copy(m_pointsCompact, tmp, xmjbk);
                    m_pointsCompact = tmp;
                    needsNotification = true;
                }

                // Appends after the used compact points, filling spare capacity first.
                Array.Copy(points, 0, m_pointsCompact, xmjbk, points.Length);
                xmjbk += points.Length;
                xmilq = xmjbk;

                if (needsNotification)
                {
                    // The callback would set xmilq to the array length including spare slots, so
                    // the real count is put back.
                    int pointCountTmp = xmilq;
                    SetCurrentValue(PointsCompactProperty, m_pointsCompact);
                    xmilq = pointCountTmp;
                }

                SetCurrentValue(PointCountProperty, xmilq);
            }

            if (invalidateChart)
                yspxn(this, this, 0, "");

            return xmjbk;
        }

        /// <summary>
        /// Adds points to the end.
        /// </summary>
        /// <param name="points">Points</param>
        /// <param name="invalidateChart">Refresh the chart automatically.</param>
        /// <returns>New total points count.</returns>
        public int AddPoints(SeriesPointCompactColored3D[] points, bool invalidateChart)
        {
            // A type mismatch posts a warning and returns the colored count unchanged.
            if (m_pointsType != PointsType3D.CompactPointsColor)
            {
                if (ExtensionsClass.jdpbu(xmhzi, false))
                    xmhzi.cslvn(MessageSeverity.Warning, MessageType.DataPointTypeMismatch, this, ryehn.relyo(37359), "", false, null);
                return xmjbl;
            }

            lock (m_pointsLock)
            {
                xmili = true;
                m_bMinMaxCalculated = false;

                bool needsNotification = false;
                if (xmjbl + points.Length > m_pointsCompactColored.Length)
                {
                    // Colored points grow by 6/5 instead of 6/4: 10 used plus 4 added gives 84 / 5
                    // = 16 slots with integer division.
                    int newLen = 6 * (xmjbl + points.Length) / 5;
                    SeriesPointCompactColored3D[] tmp = null;
                    try
                    {
                        tmp = new SeriesPointCompactColored3D[newLen];
                    }
                    catch (OutOfMemoryException)
                    {
                        System.GC.Collect();
                        System.GC.WaitForPendingFinalizers();
                        try
                        {
                            tmp = new SeriesPointCompactColored3D[newLen];
                        }
                        catch (OutOfMemoryException oom)
                        {
                            if (ExtensionsClass.jdpbu(xmhzi, false))
                                xmhzi.cslvn(MessageSeverity.RecoverableError, MessageType.MemoryAllocationError, this, ryehn.relyo(37317), oom.StackTrace, false, oom);
                            return xmjbl;
                        }
                    }

                    Array.Copy(m_pointsCompactColored, tmp, xmjbl);
                    m_pointsCompactColored = tmp;
                    needsNotification = true;
                }

                Array.Copy(points, 0, m_pointsCompactColored, xmjbl, points.Length);
                xmjbl += points.Length;
                xmilq = xmjbl;

                if (needsNotification)
                {
                    // The count is saved and restored for the same reason as in the other two
                    // overloads.
                    int pointCountTmp = xmilq;
                    SetCurrentValue(PointsCompactColoredProperty, m_pointsCompactColored);
                    xmilq = pointCountTmp;
                }

                SetCurrentValue(PointCountProperty, xmilq);
            }

            if (invalidateChart)
                yspxn(this, this, 0, "");

            return xmjbl;
        }

        /// <summary>
        /// Switches which array and count are active. The per-array counts keep their values, so
        /// switching back restores the earlier count; any other enum value leaves xmilq unchanged.
        /// </summary>
        private void SetPointsType(PointsType3D pointsType)
        {
            m_pointsType = pointsType;
            xmjbu = true;
            if (m_pointsType == PointsType3D.Points)
            {
                xmilq = xmiwm;
            }
            else if (m_pointsType == PointsType3D.CompactPoints)
            {
                xmilq = xmjbk;
            }
            else if (m_pointsType == PointsType3D.CompactPointsColor)
            {
                xmilq = xmjbl;
            }
        }

        /// <summary>
        /// Removes all points.
        /// </summary>
        public override void Clear()
        {
            // Replaces all three arrays with empty ones and zeroes every count under the lock, so
            // a build in progress never sees a mix of old and new state.
            lock (m_pointsLock)
            {
                xmili = true;
                m_points = new SeriesPoint3D[0];
                m_pointsCompact = new SeriesPointCompact3D[0];
                m_pointsCompactColored = new SeriesPointCompactColored3D[0];
                xmilq = 0;
                xmiwm = 0;
                xmjbk = 0;
                xmjbl = 0;
                // The tracked index is reset because it could point past the new empty data.
                m_trackedIndex = -1;
                xmjbu = true;

                // Pushing the empty arrays through SetCurrentValue runs the change callbacks,
                // which find the fields already equal and return.
                SetCurrentValue(PointsProperty, m_points);
                SetCurrentValue(PointsCompactProperty, m_pointsCompact);
                SetCurrentValue(PointsCompactColoredProperty, m_pointsCompactColored);
                SetCurrentValue(PointCountProperty, xmilq);
            }
            // Notifies outside the lock; with this as sender, yspxn frees the draw data.
            yspxn(this, this, 0, "");
        }

        /// <summary>
        /// True only when a breaking options object exists and is enabled.
        /// </summary>
        internal bool pcbzi()
        {
            return (m_dataBreaking != null && m_dataBreaking.m_bEnabled);
        }

        /// <summary>
        /// Returns the point at index, advancing index past points that count as breaks. With xmhzm
        /// set, a point breaks when any coordinate is NaN; otherwise when any coordinate equals
        /// m_dValue. For example, with m_dValue -1 and points (1,2,3), (-1,0,0), (4,5,6), a call
        /// with index 1 returns (4,5,6) and leaves index at 2.
        /// </summary>
        internal PointDouble3D pcbzj(ref int index)
        {
            var p = tcyyi(index);
            if (pcbzi())
            {
                while (index < tsvjt() && ((m_dataBreaking.xmhzm && (Double.IsNaN(p.X) || Double.IsNaN(p.Y) || Double.IsNaN(p.Z))) ||
                    (!m_dataBreaking.xmhzm && (p.X == m_dataBreaking.m_dValue || p.Y == m_dataBreaking.m_dValue || p.Z == m_dataBreaking.m_dValue))))
                {
                    // Past the last point tcyyi returns a point of NaN values, which ends the loop
                    // in NaN mode and stops it by the bound otherwise.
                    p = tcyyi(++index);
                }
            }
            return p;
        }

        /// <summary>
        /// Rebuilds point and line draw data from the positions view.krkfd returns. Old meshes and
        /// draw data are released first, so each call starts clean. Nothing happens without a
        /// renderer, and nothing is built when both parts are hidden or no positions come back.
        /// </summary>
        internal void pcbzk()
        {
            if (xmhzi == null || xmhzi.m_rd == null)
                return;

            if (xmikz == null || xmila == null || xmilb == null)
                kpxdh();

            xmhzi.m_rd.DisposeMesh(ref xmilc);
            Arction.RenderingEngine.DrawData.DisposeAndNull(ref xmirp);
            Arction.RenderingEngine.DrawData.DisposeAndNull(ref xmjbq);
            xmjbo = null;
            xmjbp = null;
            m_pointBoxes = null;
            // xmjbw records whether the transparency mode is OrderingTriangles.
            xmjbw = m_transparencyRenderMode == Arction.Wpf.ChartingMVVM.TransparencyRenderMode.OrderingTriangles;

            if (!m_bLineVisible && !m_bPointsVisible)
                return;

            // Cleared once a build starts; every data change sets it back to true.
            xmili = false;

            var rd = xmhzi.m_rd;
            var view = xmhzh as Views.View3D.View3D;

            bool breaks = pcbzi();
            lock (m_pointsLock)
            {
                // Each position carries the source index of its point, which is used below to
                // fetch colors and sizes from the source arrays.
                xmjbs = view.krkfd(this);
                if (xmjbs == null || xmjbs.Length < 1)
                {
                    return;
                }

                int pointCount = xmjbs.Length;

                if (m_bPointsVisible && m_pointStyle != null)
                {
                    // Sizes come only from SeriesPoint3D and compact points carry no color, so
                    // these two flags narrow the settings by point type.
                    bool bIndividualPointSizes = m_bIndividualPointSizes && m_pointsType == PointsType3D.Points;
                    bool bIndividualPointColors = m_bIndividualPointColors && !(m_pointsType == PointsType3D.CompactPoints);

                    int newCount = pointCount;
                    // When the first and last positions coincide, the last one is left out of the
                    // point draw data so that spot is not drawn twice; five positions whose fifth
                    // equals the first give four points.
                    if (1 < newCount && xmjbs[0].X == xmjbs[pointCount - 1].X && xmjbs[0].Y == xmjbs[pointCount - 1].Y && xmjbs[0].Z == xmjbs[pointCount - 1].Z)
                        newCount--;


                    // Pixel optimization hands the positions straight to the renderer, with either
                    // per-point colors or the material's diffuse color.
                    if (m_pointOptimization == PointsRenderOptimization3D.Pixels)
                    {
                        if (bIndividualPointColors)
                        {
                            CreatePointColors();
                            xmjbq = xmhzi.m_rd.MakePointDrawData3D(xmjbs, m_colors, newCount);
                        }
                        else
                        {
                            xmjbq = xmhzi.m_rd.MakePointDrawData3D(xmjbs, m_material.xmiig.m_diffuseColor, newCount);
                        }
                    }
                    else
                    {
                        // Shape path: copies positions into vectors and fills optional per-point
                        // color and size arrays of the same length; arrays left null mean uniform
                        // values.
                        var pointsList = new SharpDX.Vector3[newCount];
                        int[] pointsColors = null;
                        SharpDX.Vector2[] pointsSizes2d = null;
                        SharpDX.Vector3[] pointsSizes = null;

                        if (bIndividualPointColors)
                        {
                            pointsColors = new int[newCount];
                        }
                        if (bIndividualPointSizes)
                        {
                            if (m_pointStyle.m_shapeType == ShapeType.Shape2D)
                                pointsSizes2d = new SharpDX.Vector2[newCount];
                            else
                                pointsSizes = new SharpDX.Vector3[newCount];
                        }

                        // Reset before the loop, then set if any point color is not fully opaque.
                        xmjbg = false;
                        for (int n = 0; n < newCount; n++)
                        {
                            if (bIndividualPointColors)
                            {
                                // Colors are looked up by the source index carried with each
                                // position; an index beyond the array leaves the slot at zero.
                                if (m_pointsType == PointsType3D.Points && m_points != null && xmjbs[n].Index < m_points.Length)
                                {
                                    pointsColors[n] = ExtensionsClass.jdozc(m_points[xmjbs[n].Index].Color);
                                }
                                else if (m_pointsType == PointsType3D.CompactPointsColor && m_pointsCompactColored != null && xmjbs[n].Index < m_pointsCompactColored.Length)
                                {
                                    pointsColors[n] = m_pointsCompactColored[xmjbs[n].Index].Color;
                                }
                            }
                            // A size factor scales all three axes equally for 3D shapes and both
                            // axes for 2D shapes.
                            if (bIndividualPointSizes && m_points != null && xmjbs[n].Index < m_points.Length)
                            {
                                if (m_pointStyle.m_shapeType == ShapeType.Shape3D)
                                {
                                    pointsSizes[n] = new SharpDX.Vector3(m_points[xmjbs[n].Index].SizeFactor, m_points[xmjbs[n].Index].SizeFactor, m_points[xmjbs[n].Index].SizeFactor);
                                }
                                else
                                {
                                    pointsSizes2d[n] = new SharpDX.Vector2(m_points[xmjbs[n].Index].SizeFactor, m_points[xmjbs[n].Index].SizeFactor);
                                }
                            }
                            pointsList[n].X = xmjbs[n].X;
                            pointsList[n].Y = xmjbs[n].Y;
                            pointsList[n].Z = xmjbs[n].Z;

                            if (pointsColors != null)
                            {
                                // Tests the alpha byte of the packed ARGB value: 0xFF000000 is
                                // opaque, while 0x80FF0000 has alpha 0x80 and sets xmjbg.
                                xmjbg |= ((pointsColors[n] & 0xff000000) != 0xff000000);
                            }
                        }

                        // Point style settings for the renderer; 3D shapes take their color from
                        // the material.
                        var pss = ExtensionsClass.jdpdm(m_pointStyle);
                        if (m_pointStyle.m_shapeType == ShapeType.Shape3D)
                        {
                            pss.color1 = m_material.xmiig.m_diffuseColor.ToArgb();
                        }
                        else
                        {
                            if (m_pointStyle.m_shape2D != null && m_pointStyle.m_shape2D.m_enumShape == Shape.Bitmap)
                            {
                                // Bitmap 2D shapes get a texture made from the shape's bitmap data
                                // and alpha level.
                                pss.textureID = xmhzi.m_rd.CreateTexture(m_pointStyle.m_shape2D.xmhzd, m_pointStyle.m_shape2D.m_iBitmapAlphaLevel);
                                m_pointStyle.m_shape2D.xmhzc = pss.textureID; // Record to be able to dispose
                            }
                        }

                        xmhzi.m_rd.MakePointDrawData3D(ref xmjbq, pointsList, pointsColors, pointsSizes2d, pointsSizes, pss, this.m_bUseGSForPixelRendering);
                    }

                    // Boxes for ray picking are built only when user interaction is on and points
                    // are 3D shapes.
                    if (m_bUserInteraction && m_pointStyle.m_shapeType == ShapeType.Shape3D)
                    {
                        CreatePointBoundingBoxes(newCount);
                    }
                }

                // A line needs at least two positions.
                if (m_bLineVisible && 1 < pointCount)
                {
                    float lineWidth = (float)m_lineStyle.m_dWidth;
                    var bak = m_lineStyle.m_enumLineOptimization;
                    bool restoreWidthSign = false;
                    // Under DirectX 9 with rdxqb set, a Speed-optimized line width is passed
                    // negated; the original width is put back after the draw data is made.
                    if (xmhzi.m_rd.GetDirectX() == 9 && xmhzi.rdxqb)
                    {
                        if (m_lineStyle.m_enumLineOptimization == LineOptimization.Speed)
                        {
                            restoreWidthSign = true;
                            m_lineStyle.m_dWidth = -m_lineStyle.m_dWidth;
                        }
                    }

                    // For non-Speed solid lines a sphere mesh is placed at each vertex, filling
                    // the joints between segments.
                    if (m_lineStyle.m_enumLineOptimization != LineOptimization.Speed && m_lineStyle.m_enumPattern == LinePattern.Solid)
                    {
                        // Add point by point spheres to the line.
                        Arction.RenderingEngine.DrawData.DisposeAndNull(ref xmjbn);

                        // Subdivisions scale at 20 per unit of width and never go below 3: width
                        // 0.1 gives 2, raised to 3, and width 1 gives 20.
                        int maxDiv = (int)(20.0f * lineWidth);
                        if (maxDiv < 3)
                            maxDiv = 3;
                        xmjbn = rd.CreateSphere(lineWidth, maxDiv, maxDiv);
                        xmhzi.m_rd.ChangeVerticeColors3D(xmjbn, m_lineStyle.xmhzk);

                        // The matrix array is reused when large enough, so it may hold more
                        // entries than pointCount.
                        if (xmjbp == null || xmjbp.Length < pointCount)
                            xmjbp = new SharpDX.Matrix[pointCount];
                        for (int i = 0; i < pointCount; i++)
                        {
                            xmjbp[i] = SharpDX.Matrix.Translation((float)xmjbs[i].X, (float)xmjbs[i].Y, (float)xmjbs[i].Z);
                        }
                    }

                    SharpDX.Vector3[] lineList = null;
                    // With data breaking, segments are emitted as separate vertex pairs, and only
                    // between positions whose source indices are consecutive or wrap from xmilq -
                    // 1 back to 0. Indices 0,1,2,5,6 give pairs (0,1), (1,2) and (5,6); the gap
                    // from 2 to 5 is skipped, and the 10-slot arrays are trimmed to 6.
                    if (breaks)
                    {
                        lineList = new SharpDX.Vector3[pointCount * 2];
                        int newCount = 0;
                        // m_colors is overwritten here after the point draw data has already been
                        // made from it.
                        m_colors = new Arction.RenderingDefinitions.ColorRD[pointCount * 2];
                        // Types other than Points use the material's diffuse color for every
                        // vertex of the broken line.
                        var defLineColor = ExtensionsClass.jdoza(m_material.DiffuseColor);
                        for (int n = 0; n < pointCount - 1; n++)
                        {
                            if (xmjbs[n].Index == xmjbs[n + 1].Index - 1 || (xmjbs[n].Index == xmilq - 1 && xmjbs[n + 1].Index == 0))
                            {
                                lineList[newCount].X = xmjbs[n].X;
                                lineList[newCount].Y = xmjbs[n].Y;
                                lineList[newCount].Z = xmjbs[n].Z;
                                if (m_pointsType == PointsType3D.Points)
                                {
                                    m_colors[newCount] = ExtensionsClass.jdoza(m_points[xmjbs[n].Index].Color);
                                }
                                else
                                {
                                    m_colors[newCount] = defLineColor;
                                }
                                newCount++;

                                lineList[newCount].X = xmjbs[n + 1].X;
                                lineList[newCount].Y = xmjbs[n + 1].Y;
                                lineList[newCount].Z = xmjbs[n + 1].Z;
                                if (m_pointsType == PointsType3D.Points)
                                {
                                    m_colors[newCount] = ExtensionsClass.jdoza(m_points[xmjbs[n + 1].Index].Color);
                                }
                                else
                                {
                                    m_colors[newCount] = defLineColor;
                                }
                                newCount++;
                            }
                        }

                        // Trims both arrays to the vertices actually written so positions and
                        // colors stay the same length.
                        if (lineList.Length != newCount)
                        {
                            Array.Resize(ref lineList, newCount);
                            Array.Resize(ref m_colors, newCount);
                        }
                    }
                    else
                    {
                        // Without breaking, the positions form one continuous strip with one color
                        // per vertex.
                        lineList = new SharpDX.Vector3[pointCount];
                        m_colors = new Arction.RenderingDefinitions.ColorRD[pointCount];
                        // The material's diffuse color fills the vertices of CompactPoints, which
                        // carry no color of their own.
                        var lineColor = m_material.xmiig.m_diffuseColor;
                        for (int n = 0; n < pointCount; n++)
                        {
                            lineList[n].X = xmjbs[n].X;
                            lineList[n].Y = xmjbs[n].Y;
                            lineList[n].Z = xmjbs[n].Z;
                            if (m_pointsType == PointsType3D.Points)
                            {
                                m_colors[n] = ExtensionsClass.jdoza(m_points[xmjbs[n].Index].Color);
                            }
                            else if (m_pointsType == PointsType3D.CompactPointsColor)
                            {
                                int col = m_pointsCompactColored[xmjbs[n].Index].Color;
                                m_colors[n] = Arction.RenderingDefinitions.ColorRD.FromArgb(col);
                            }
                            else
                            {
                                m_colors[n] = lineColor;
                            }
                        }
                    }

                    // Per-vertex colors are used only with MultiColorLine; otherwise the line
                    // style's single color applies.
                    if (m_bMultiColorLine)
                    {
                        xmirp = xmhzi.m_rd.MakeLineDrawData3D(lineList, breaks, (float)m_lineStyle.m_dWidth, m_lineStyle.m_enumLineOptimization, m_lineStyle.m_enumPattern, m_lineStyle.m_iPatternScale, m_lineStyle.m_enumAntiAliasing, m_colors, m_lineStyle.xmhzv);
                    }
                    else
                    {
                        xmirp = xmhzi.m_rd.MakeLineDrawData3D(lineList, breaks, (float)m_lineStyle.m_dWidth, m_lineStyle.m_enumLineOptimization, m_lineStyle.m_enumPattern, m_lineStyle.m_iPatternScale, m_lineStyle.m_enumAntiAliasing, m_lineStyle.xmhzk, m_lineStyle.xmhzv);
                    }

                    // Restores the positive width saved before the negation.
                    if (restoreWidthSign)
                    {
                        m_lineStyle.m_dWidth = lineWidth;
                        m_lineStyle.m_enumLineOptimization = bak;
                    }
                }
            }
        }

        /// <summary>
        /// Builds one axis-aligned box per point from the point style size, centred on the position
        /// and scaled by the size factor when individual sizes apply. Size 2 x 4 x 6 at (10, 0, 0)
        /// with factor 1 gives minimum (9, -2, -3) and maximum (11, 2, 3). Without positions or a
        /// size the boxes are cleared, so hit testing has nothing to test.
        /// </summary>
        private void CreatePointBoundingBoxes(int count)
        {
            if (xmjbs == null || m_pointStyle == null || m_pointStyle.m_size == null)
            {
                m_pointBoxes = null;
                return;
            }

            m_pointBoxes = new SharpDX.BoundingBox[count];
            SharpDX.Vector3 boxMi, boxMa;
            float s = 1.0f;
            for (int i = 0; i < count; i++)
            {
                boxMi.X = (float)(-m_pointStyle.m_size.m_dWidth * 0.5);
                boxMi.Y = (float)(-m_pointStyle.m_size.m_dHeight * 0.5);
                boxMi.Z = (float)(-m_pointStyle.m_size.m_dDepth * 0.5);

                boxMa.X = (float)(+m_pointStyle.m_size.m_dWidth * 0.5);
                boxMa.Y = (float)(+m_pointStyle.m_size.m_dHeight * 0.5);
                boxMa.Z = (float)(+m_pointStyle.m_size.m_dDepth * 0.5);

                var translation = new SharpDX.Vector3((float)(xmjbs[i].X), xmjbs[i].Y, xmjbs[i].Z);

                if (m_bIndividualPointSizes && m_pointsType == PointsType3D.Points && m_points != null)
                {
                    s = m_points[i].SizeFactor;
                }
                // Scaling is applied before translation, so the box grows around its centre rather
                // than around the origin.
                var m = SharpDX.Matrix.Scaling(s) * SharpDX.Matrix.Translation(translation);

                m_pointBoxes[i].Maximum = SharpDX.Vector3.TransformCoordinate(boxMa, m);
                m_pointBoxes[i].Minimum = SharpDX.Vector3.TransformCoordinate(boxMi, m);
            }
        }

        /// <summary>
        /// Disposes each non-null element and nulls its slot; the array itself stays.
        /// </summary>
        private void DisposeExtraObjects()
        {
            if (xmjbr != null)
            {
                int n = xmjbr.Length;
                for (int i = 0; i < n; i++)
                {
                    if (xmjbr[i] != null)
                    {
                        ExtensionsClass.jdpbv(xmjbr[i] as IDisposable);
                        xmjbr[i] = null;
                    }
                }
            }
        }

        /// <summary>
        /// Releases the base draw data, then this series' own three extra draw data objects.
        /// </summary>
        internal override void wwikr()
        {
            base.wwikr();

            Arction.RenderingEngine.DrawData.DisposeAndNull(ref xmiil);
            Arction.RenderingEngine.DrawData.DisposeAndNull(ref xmixh);
            Arction.RenderingEngine.DrawData.DisposeAndNull(ref xmirg);
        }

        /// <summary>
        /// Releases all cached meshes and draw data, frees a bitmap texture when one is recorded,
        /// and marks data, min/max and screen points as stale so the next build and hit test start
        /// over.
        /// </summary>
        internal override void FreeDrawData()
        {
            ExtensionsClass.jdpbv(xmilc as IDisposable);
            xmilc = null;
            ExtensionsClass.jdpbv(xmjbn as IDisposable);
            xmjbn = null;
            Arction.RenderingEngine.DrawData.DisposeAndNull(ref xmirp);
            Arction.RenderingEngine.DrawData.DisposeAndNull(ref xmjbq);
            Arction.RenderingEngine.DrawData.DisposeAndNull(ref xmjbm);

            // A recorded texture id of zero or more means pcbzk created a bitmap texture that must
            // be released.
            if (m_pointStyle != null && m_pointStyle.m_shape2D != null && 0 <= m_pointStyle.m_shape2D.xmhzc)
            {
                ExtensionsClass.jdpcf(xmhzi, ref m_pointStyle.m_shape2D.xmhzc);
            }

            xmili = true;
            m_bMinMaxCalculated = false;
            m_colors = null;
            // wwikr also drops the base draw data and the three extra objects.
            wwikr();
            xmjbu = true;

            DisposeExtraObjects();
        }

        /// <summary>
        /// Child objects are disposed only on explicit disposal; their references are dropped in
        /// both cases before the base runs.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                if (xmilc != null)
                {
                    ExtensionsClass.jdpbv(xmilc as IDisposable);
                    xmilc = null;
                }
                if (m_lineStyle != null)
                    m_lineStyle.Dispose();
                if (m_pointStyle != null)
                    m_pointStyle.Dispose();
                if (m_title != null)
                    m_title.Dispose();
                // The 2D shape is disposed separately after the point style and then detached.
                if (m_pointStyle != null && m_pointStyle.m_shape2D != null)
                {
                    m_pointStyle.m_shape2D.Dispose();
                    m_pointStyle.m_shape2D = null;
                }
                if (m_dataBreaking != null)
                    m_dataBreaking.Dispose();
                DisposeExtraObjects();
            }

            m_lineStyle = null;
            m_pointStyle = null;
            m_title = null;
            xmilc = null;
            m_dataBreaking = null;

            base.Dispose(disposing);
        }

        /// <summary>
        /// Passes device events unchanged to the base.
        /// </summary>
        internal override bool ttswl(UserInteractiveDeviceEventArgs args, UserInteractiveDeviceEventType device, SharpDX.Ray ray, ryeax param)
        {
            return base.ttswl(args, device, ray, param);
        }

        /// <summary>
        /// Tests if the given screen position is over the line or a point of the series.
        /// </summary>
        /// <param name="x">X coordinate.</param>
        /// <param name="y">Y coordinate.</param>
        /// <param name="index">Index of the hit point or line segment.</param>
        /// <param name="overLine">True if the position is over the line.</param>
        /// <param name="overPoint">True if the position is over a point.</param>
        /// <param name="useDIP">Coordinates are in device independent pixels.</param>
        /// <returns>True if the position is over the series.</returns>
        public bool IsPositionOver(int x, int y, out int index, out bool overLine, out bool overPoint, bool useDIP = false)
        {
            // Outputs are reset first, so a miss reports index -1 and both flags false.
            index = -1;
            overLine = false;
            overPoint = false;
            if (xmhzi == null || xmhzi.rdxix == null)
                return false;
            // DIP coordinates are converted once here; the internal overload then gets useDIP
            // false so they are not converted twice.
            if (useDIP)
                UserInteractiveObject.ssbrd(ref x, ref y);
            // Pick ray through the screen position, used for 3D distances in the internal test.
            var r = xmhzi.rdxix.krkfm(new SharpDX.Vector2(x, y));
            float param2d;
            // The internal test returns false whenever user interaction is off, so the flag is
            // forced on for this call and restored afterwards.
            bool userInteractionTmp = m_bUserInteraction;
            m_bUserInteraction = true;
            bool isOver = IsPositionOver(x, y, r, out param2d, false);
            m_bUserInteraction = userInteractionTmp;
            if (isOver)
            {
                // A line hit wins over a point hit because the internal test returns before
                // checking points once any segment is hit.
                index = xmjbd;
                if (xmjbe)
                    overLine = true;
                else if (xmjbf)
                    overPoint = true;
            }
            return isOver;
        }

        /// <summary>
        /// Hit test in two stages: line segments first, then points. Any line hit returns at once
        /// with the nearest segment; only when no segment is hit are points tested, 3D shapes by
        /// ray-box intersection and 2D shapes by screen rectangles. intersection receives the
        /// distance from the ray origin to the hit, or float.MaxValue on a miss.
        /// </summary>
        internal override bool IsPositionOver(int x, int y, SharpDX.Ray ray, out float intersection, bool useDIP = false)
        {
            if (!m_bUserInteraction)
            {
                intersection = float.MaxValue;
                return false;
            }

            if (xmikz == null || xmila == null || xmilb == null)
                kpxdh();

            intersection = float.MaxValue;
            xmjbf = false;
            xmjbe = false;
            // Collects segment hits; a hit is appended only when nearer than every earlier one.
            var lineHits = new List<LineHit>();
            SharpDX.Vector3 hitPoint;

            // Segments are tested only while line draw data exists, so a hidden or unbuilt line
            // yields no line hits.
            if (xmirp != null)
            {
                SharpDX.Vector3 p1;
                SharpDX.Vector3 p2;

                // Uses the positions cached by the last build, or asks the view when none are
                // cached.
                Arction.RenderingDefinitions.PointFloat3DWithIndex[] pointsInScreenTmp = null;
                if (xmjbs != null)
                    pointsInScreenTmp = xmjbs;
                else
                    pointsInScreenTmp = xmhzi.m_view3D.krkfd(this);

                if (pointsInScreenTmp != null)
                {
                    float minLineIntersect = float.MaxValue;
                    // Each pair of consecutive positions is tested as one segment.
                    for (int i = 0; i < pointsInScreenTmp.Length - 1; i++)
                    {
                        p1 = new SharpDX.Vector3((float)pointsInScreenTmp[i].X, (float)pointsInScreenTmp[i].Y, (float)pointsInScreenTmp[i].Z);
                        p2 = new SharpDX.Vector3((float)pointsInScreenTmp[i + 1].X, (float)pointsInScreenTmp[i + 1].Y, (float)pointsInScreenTmp[i + 1].Z);

                        var screenCoordIntersection = float.NaN;
                        SharpDX.Vector3 point3dIntersection = new SharpDX.Vector3();
                        if (IsOverLine(p1, p2, ray.Position, x, y, out screenCoordIntersection, out point3dIntersection, useDIP))
                        {
                            // Since only nearer hits are recorded, the list holds decreasing
                            // distances.
                            if (screenCoordIntersection < minLineIntersect)
                            {
                                minLineIntersect = screenCoordIntersection;
                                LineHit hit = new LineHit();
                                hit.Index = pointsInScreenTmp[i].Index;
                                hit.Distance = screenCoordIntersection;
                                hit.Intersection = point3dIntersection;
                                hit.RayPosition = ray.Position;
                                lineHits.Add(hit);
                            }
                        }
                    }
                }
            }

            if (0 < lineHits.Count)
            {
                // Sorting by squared distance from intersection to ray origin puts the nearest hit
                // first.
                lineHits.Sort(new Comparison<LineHit>(CompareLineHits));
                intersection = lineHits[0].Distance;
                // The reported index is the source index of the segment's first position.
                xmjbd = lineHits[0].Index;
                xmjbe = true;
                return (true);
            }

            // Tracks the nearest point hit separately from the line stage.
            float intersectionPoints = float.MaxValue;
            if (m_bPointsVisible)
            {
                if (m_pointStyle.m_shapeType == ShapeType.Shape3D)
                {
                    // Boxes are built lazily when the last build skipped them, for example because
                    // user interaction was off at build time.
                    if (m_pointBoxes == null)
                    {
                        Arction.RenderingDefinitions.PointFloat3DWithIndex[] tpts = null;
                        if (xmjbs != null)
                            tpts = xmjbs;
                        else if (xmhzi != null && xmhzi.m_view3D != null)
                            tpts = xmhzi.m_view3D.krkfd(this);
                        if (tpts != null)
                        {
                            var ptCount = tpts.Length;
                            int num;
                            // With a closed line and at least three points, the last position gets
                            // no box.
                            if (m_bClosedLine && 3 <= xmilq)
                            {
                                num = 1;
                            }
                            else
                            {
                                num = 0;
                            }
                            CreatePointBoundingBoxes(ptCount - num);
                        }
                    }
                    if (m_pointBoxes != null)
                    {
                        int count = m_pointBoxes.Length;
                        for (int i = 0; i < count; i++)
                        {
                            // Every box is tested, and the one whose entry point lies nearest the
                            // ray origin wins.
                            if (ray.Intersects(ref m_pointBoxes[i], out hitPoint))
                            {
                                float intersection2 = SharpDX.Vector3.Distance(ray.Position, hitPoint);
                                if (intersection2 < intersectionPoints)
                                {
                                    intersectionPoints = intersection2;
                                    // Box i belongs to position i of xmjbs, whose source index is
                                    // reported.
                                    xmjbd = xmjbs[i].Index;
                                    xmjbf = true;
                                }
                            }
                        }
                    }
                }
                else
                {
                    // 2D shapes are tested in screen space against the camera-sorted list, which
                    // is refreshed only while xmjbu is set.
                    UpdateScreenPoints();
                    float sizeHorizontal = (float)m_pointStyle.m_shape2D.m_dWidth;
                    float sizeVertical = (float)m_pointStyle.m_shape2D.m_dHeight;
                    bool useIndiSize = m_bIndividualPointSizes && m_pointsType == PointsType3D.Points;
                    for (int n = 0; n < xmjbt.Count; n++)
                    {
                        if (useIndiSize)
                        {
                            // Individual sizes scale the shape's width and height by the point's
                            // SizeFactor, looked up by source index.
                            sizeHorizontal = (float)m_pointStyle.m_shape2D.m_dWidth * m_points[xmjbt[n].wqduw].SizeFactor;
                            sizeVertical = (float)m_pointStyle.m_shape2D.m_dHeight * m_points[xmjbt[n].wqduw].SizeFactor;
                        }

                        // Builds a rectangle centred on the screen position; a 10 x 6 shape at
                        // (100, 50) covers x 95..105 and y 47..53, edges included.
                        var l = xmjbt[n].wqduv.X - sizeHorizontal / 2;
                        var t = xmjbt[n].wqduv.Y - sizeVertical / 2;

                        if (l <= x && x <= l + sizeHorizontal)
                        {
                            if (t <= y && y <= t + sizeVertical)
                            {
                                // The hit distance is measured from the ray origin to the point's
                                // world position.
                                var p = xmhzi.m_view3D.ConvertSeriesValueTo3DWorldCoord(this, xmjbt[n].wqduu.X, xmjbt[n].wqduu.Y, xmjbt[n].wqduu.Z);
                                intersectionPoints = SharpDX.Vector3.Distance(ray.Position, new SharpDX.Vector3((float)p.X, (float)p.Y, (float)p.Z));
                                xmjbd = xmjbt[n].wqduw;
                                xmjbf = true;
                                // The list is sorted nearest to the camera first, so the first
                                // match is the front-most point and the scan stops there.
                                break;
                            }
                        }
                    }
                }
            }

            // A point hit reports its distance; otherwise intersection stays float.MaxValue.
            if (float.MaxValue > intersectionPoints)
            {
                intersection = intersectionPoints;
                return (true);
            }

            return (false);
        }

        /// <summary>
        /// Rebuilds xmjbt and its screen coordinates only when xmjbu is set, clearing the flag
        /// first. pcbzr refills and sorts the list, the view returns one screen point per entry,
        /// and Parallel.For copies them in; each iteration writes only its own slot.
        /// </summary>
        private void UpdateScreenPoints()
        {
            var updater = new ScreenPointUpdater();
            updater.Series = this;

            if (xmjbu)
            {
                xmjbu = false;
                pcbzr(xmhzi.m_view3D);
                updater.ScreenPoints = xmhzi.m_view3D.ixlqu(this, xmjbt);

                // When ixlqu returns null, the entries keep their marker coordinates.
                if (updater.ScreenPoints != null)
                    System.Threading.Tasks.Parallel.For(0, updater.ScreenPoints.Length, new Action<int>(updater.Update));
            }
        }

        /// <summary>
        /// Projects both segment ends to the screen and measures the cursor's distance to the
        /// projected segment. The threshold is half a diameter: 1 pixel for Speed lines, otherwise
        /// the line width times 10 when a renderer exists, so width 2 allows 10 pixels. On a hit,
        /// the world point and its distance to the ray origin are returned.
        /// </summary>
        private bool IsOverLine(SharpDX.Vector3 p1, SharpDX.Vector3 p2, SharpDX.Vector3 rayPos, float x, float y, out float resultLineIntersect, out SharpDX.Vector3 point3dIntersection, bool useDIP = false)
        {
            resultLineIntersect = float.NaN;
            point3dIntersection = new SharpDX.Vector3();

            var sp1 = xmhzi.m_view3D.krkfi(p1, useDIP);
            var sp2 = xmhzi.m_view3D.krkfi(p2, useDIP);
            var pt0 = new PointFloat(sp1.X, sp1.Y);
            var pt1 = new PointFloat(sp2.X, sp2.Y);
            var ptm = new PointFloat(x, y);

            PointFloat ptClosest;
            float aRatio;
            // Gives the cursor's distance to the projected segment together with the closest point
            // and aRatio, the position along the segment.
            var minDist = MathRoutines.PointDistanceFromLine(pt0, pt1, ptm, out ptClosest, out aRatio);
            float diameter = (float)(m_lineStyle.m_dWidth);
            if (m_lineStyle.m_enumLineOptimization == LineOptimization.Speed)
                diameter = 1.0f;
            else if (xmhzi != null && xmhzi.m_rd != null)
                diameter *= 10.0f;

            PointFloat inter;

            // A NaN distance counts as a miss.
            if (!float.IsNaN(minDist) && minDist <= diameter / 2)
            {
                if (ChartTools.SolvePointBetweenPoints(pt0, pt1, aRatio, out inter))
                {
                    var pi1 =
                        new PointFloatXYZ((IChartNode)null, p1.X, p1.Y, p1.Z);
                    var pi2 =
                        new PointFloatXYZ((IChartNode)null, p2.X, p2.Y, p2.Z);

                    // The same ratio is applied to the 3D ends to get the world point of the hit.
                    var pinter = ChartTools.SolvePointBetweenPoints(pi1, pi2, aRatio);
                    point3dIntersection = new SharpDX.Vector3((float)pinter.X, (float)pinter.Y, (float)pinter.Z);
                    resultLineIntersect = SharpDX.Vector3.Distance(point3dIntersection, rayPos);
                    return (true);
                }
            }

            return false;
        }

        /// <summary>
        /// Orders hits by ascending squared distance from the intersection to the ray origin;
        /// squared values keep the order without taking the root.
        /// </summary>
        private int CompareLineHits(LineHit a1, LineHit a2)
        {
            float dist1 = SharpDX.Vector3.DistanceSquared(a1.Intersection, a1.RayPosition);
            float dist2 = SharpDX.Vector3.DistanceSquared(a2.Intersection, a2.RayPosition);
            if (dist1 < dist2)
                return (-1);
            if (dist1 == dist2)
                return (0);
            return (1);
        }

        /// <summary>
        /// Appends the world position of each point, using pcbzj to skip break points; pcbzj
        /// advances the loop counter itself. A point is left out only when all three coordinates
        /// equal double.MinValue.
        /// </summary>
        internal void pcbzq<T>(ref T points) where T : IList<SharpDX.Vector3>
        {
            for (int i = 0; i < tsvjt(); i++)
            {
                PointDouble3D p = pcbzj(ref i);
                if (p.X != double.MinValue || p.Y != double.MinValue || p.Z != double.MinValue)
                {
                    // Each coordinate is converted through its own axis: xmikz for X, xmila for Y,
                    // xmilb for Z.
                    points.Add(new SharpDX.Vector3(xmikz.ValueTo3DWorldCoord(p.X), xmila.ValueTo3DWorldCoord(p.Y), xmilb.ValueTo3DWorldCoord(p.Z)));
                }
            }
        }

        /// <summary>
        /// Entry of the screen-point list: the point's data values in wqduu, its screen position in
        /// wqduv, and its index in the source array in wqduw.
        /// </summary>
        internal struct vusbv
        {
            public PointDouble3D wqduu;
            public PointInt wqduv;
            public int wqduw;

            public vusbv(SeriesPoint3D p, int index)
            {
                wqduu = new PointDouble3D(p.X, p.Y, p.Z);
                // int.MinValue + 1 marks a screen position not yet filled; entries outside the
                // axis range when clipping keep it.
                wqduv = new PointInt(int.MinValue + 1, int.MinValue + 1);
                wqduw = index;
            }

            public vusbv(SeriesPointCompact3D p, int index)
            {
                wqduu = new PointDouble3D(p.X, p.Y, p.Z);
                wqduv = new PointInt(int.MinValue + 1, int.MinValue + 1);
                wqduw = index;
            }

            public vusbv(SeriesPointCompactColored3D p, int index)
            {
                wqduu = new PointDouble3D(p.X, p.Y, p.Z);
                wqduv = new PointInt(int.MinValue + 1, int.MinValue + 1);
                wqduw = index;
            }
        }

        /// <summary>
        /// Carries the series and the view's screen points into the Parallel.For delegate.
        /// </summary>
        private sealed class ScreenPointUpdater
        {
            public PointLineSeries3D Series;
            public PointInt[] ScreenPoints;

            public ScreenPointUpdater()
            {
            }

            /// <summary>
            /// Copies the screen position for entry v into the list unless clipping rejects it.
            /// </summary>
            internal void Update(int v)
            {
                vusbv p = Series.xmjbt[v];
                double x = p.wqduu.X;
                double y = p.wqduu.Y;
                double z = p.wqduu.Z;
                bool process = true;
                // Clipping uses the primary axes' minimum and maximum for all three coordinates;
                // with an X range of 0..10, a value of 12 keeps its marker.
                if (Series.xmhzi.m_view3D.m_bClipDrawingOnAxesRange)
                {
                    if (x < Series.xmhzi.m_view3D.m_XAxisPrimary3D.m_dMinimum || x > Series.xmhzi.m_view3D.m_XAxisPrimary3D.m_dMaximum || y < Series.xmhzi.m_view3D.m_YAxisPrimary3D.m_dMinimum || y > Series.xmhzi.m_view3D.m_YAxisPrimary3D.m_dMaximum || z < Series.xmhzi.m_view3D.m_ZAxisPrimary3D.m_dMinimum || z > Series.xmhzi.m_view3D.m_ZAxisPrimary3D.m_dMaximum)
                    {
                        process = false;
                    }
                }

                if (process)
                {
                    p.wqduv.X = ScreenPoints[v].X;
                    p.wqduv.Y = ScreenPoints[v].Y;
                    // The struct must be written back because the list indexer returns a copy.
                    Series.xmjbt[v] = p;
                }
            }
        }

        /// <summary>
        /// One segment hit: source index, distance to the ray origin, and the two points
        /// CompareLineHits sorts by.
        /// </summary>
        private struct LineHit
        {
            public int Index;
            public float Distance;
            [NonSerialized] public SharpDX.Vector3 Intersection;
            [NonSerialized] public SharpDX.Vector3 RayPosition;
        }

        /// <summary>
        /// Cursor position and whether the current best match lies on a segment; auto layout lets
        /// the runtime order the fields.
        /// </summary>
        [System.Runtime.InteropServices.StructLayout(System.Runtime.InteropServices.LayoutKind.Auto)]
        private struct TrackingInput
        {
            public Arction.RenderingDefinitions.PointFloat Position;
            public bool OnLine;
        }

        /// <summary>
        /// Working state of the segment search: the segment ends, closest point, last distance,
        /// squared tolerance and matched data index.
        /// </summary>
        [System.Runtime.InteropServices.StructLayout(System.Runtime.InteropServices.LayoutKind.Auto)]
        private struct TrackingState
        {
            public float Distance;
            public Arction.RenderingDefinitions.PointFloat Start;
            public Arction.RenderingDefinitions.PointFloat End;
            public Arction.RenderingDefinitions.PointFloat Closest;
            public float Tolerance;
            public int Index;
        }

        /// <summary>
        /// Tests the segment from state.Start to state.End against the cursor. Within
        /// state.Tolerance it snaps: nearestPoint becomes the closest point on the segment,
        /// distance becomes 0 and the match is marked as on the line; otherwise only state.Distance
        /// and state.Closest change.
        /// </summary>
        private static void CheckSegment(ref Arction.RenderingDefinitions.PointFloat nearestPoint, ref float distance, int index, ref TrackingInput input, ref TrackingState state)
        {
            float c;
            state.Distance = MathRoutines.inghb(
                state.Start, state.End, input.Position,
                out state.Closest, out c);
            if (state.Distance < state.Tolerance)
            {
                nearestPoint = state.Closest;
                state.Index = index;
                distance = 0.0f;
                input.OnLine = true;
            }
        }

        /// <summary>
        /// Per-line parser state for LoadFromCSV: the separators, the target list for the active
        /// point type, and a success flag.
        /// </summary>
        private sealed class CsvLineParser
        {
            public char Separator;
            public PointLineSeries3D Series;
            public char DecimalSeparator;
            public List<SeriesPoint3D> Points;
            public List<SeriesPointCompact3D> PointsCompact;
            public bool Success;
            public List<SeriesPointCompactColored3D> PointsCompactColored;

            public CsvLineParser()
            {
            }

            /// <summary>
            /// Accepts three to five fields: X, Y, Z, then an optional packed ARGB color and an
            /// optional size factor. With ';' as separator, a line of 1;2;3;-65536;1.5 yields a
            /// point whose color is built from -65536 and whose size factor is 1.5.
            /// </summary>
            internal bool ParsePoint(string s)
            {
                string[] s1 = s.Split(this.Separator);
                int n1 = s1.Length;
                // Fewer than three or more than five fields reject the line.
                if (n1 < 3 || n1 > 5)
                {
                    return false;
                }
                SeriesPoint3D a1 = new SeriesPoint3D(0.0, 0.0, 0.0);
                a1.X = this.Series.kpxdp(s1[0], this.DecimalSeparator);
                a1.Y = this.Series.kpxdp(s1[1], this.DecimalSeparator);
                a1.Z = this.Series.kpxdp(s1[2], this.DecimalSeparator);

                if (n1 > 3)
                {
                    // int.Parse throws on a malformed color field rather than returning false.
                    int z = int.Parse(s1[3]);
                    a1.Color = ExtensionsClass.jdozb(Arction.RenderingDefinitions.ColorRD.FromArgb(z));
                }

                if (n1 > 4)
                {
                    a1.SizeFactor = this.Series.kpxdq(s1[4], this.DecimalSeparator);
                }

                this.Points.Add(a1);
                return true;
            }

            /// <summary>
            /// Reads the first three fields as X, Y and Z; extra fields are ignored.
            /// </summary>
            internal bool ParseCompactPoint(string s)
            {
                string[] s1 = s.Split(this.Separator);
                SeriesPointCompact3D a1 = new SeriesPointCompact3D();
                a1.X = this.Series.kpxdq(s1[0], this.DecimalSeparator);
                a1.Y = this.Series.kpxdq(s1[1], this.DecimalSeparator);
                a1.Z = this.Series.kpxdq(s1[2], this.DecimalSeparator);

                this.PointsCompact.Add(a1);
                return true;
            }

            /// <summary>
            /// Requires a fourth field holding an integer color; a value that fails int.TryParse
            /// marks the whole load as failed.
            /// </summary>
            internal bool ParseCompactColoredPoint(string s)
            {
                string[] s1 = s.Split(this.Separator);
                SeriesPointCompactColored3D a1 = new SeriesPointCompactColored3D();
                a1.X = this.Series.kpxdq(s1[0], this.DecimalSeparator);
                a1.Y = this.Series.kpxdq(s1[1], this.DecimalSeparator);
                a1.Z = this.Series.kpxdq(s1[2], this.DecimalSeparator);
                int col;
                if (!int.TryParse(s1[3], out col))
                {
                    this.Success = false;
                    return false;
                }

                a1.Color = col;
                this.PointsCompactColored.Add(a1);
                return true;
            }
        }

        /// <summary>
        /// Loads points from a CSV file.
        /// </summary>
        /// <param name="file">File path.</param>
        /// <param name="separator">Separator.</param>
        /// <returns>True if loading succeeded.</returns>
        public override bool LoadFromCSV(string file, SeparatorCSV separator)
        {
            // Parses into a fresh list for the active type and replaces data only once the whole
            // file succeeded, so a failed load leaves the existing points untouched.
            CsvLineParser f = new CsvLineParser();
            f.Series = this;
            // xjasb is checked first; false ends the load before anything is parsed.
            f.Success = ChartTools.xjasb(file);
            if (f.Success == false)
                return false;
            f.Points = null;
            f.PointsCompact = null;
            f.PointsCompactColored = null;

            // Splits the SeparatorCSV choice into field and decimal separator characters.
            ChartTools.xjarg(separator, out f.Separator, out f.DecimalSeparator);
            try
            {
                ChartTools.asyie lineContent = null;
                // The parser method and the list it fills are picked together by point type, so
                // only one of the three lists is created.
                if (m_pointsType == PointsType3D.Points)
                {
                    f.Points = new List<SeriesPoint3D>();
                    lineContent = f.ParsePoint;
                }
                else if (m_pointsType == PointsType3D.CompactPoints)
                {
                    f.PointsCompact = new List<SeriesPointCompact3D>();
                    lineContent = f.ParseCompactPoint;
                }
                else if (m_pointsType == PointsType3D.CompactPointsColor)
                {
                    f.PointsCompactColored = new List<SeriesPointCompactColored3D>();
                    lineContent = f.ParseCompactColoredPoint;
                }
                else
                    throw new NotSupportedException();

                // xjase feeds each line to the chosen parser; Item1 of its result decides success.
                Tuple<bool, String> ret = ChartTools.xjase(file, separator, lineContent);
                f.Success = ret.Item1;
            }
            catch (Exception eb)
            {
                // Any exception, including the NotSupportedException for an unknown type, turns
                // into a failed load and an informational message.
                f.Success = false;
                xmhzi.cslvn(MessageSeverity.Information, MessageType.LoadingFromFileFailed, this, ryehn.relyo(37328) + eb.ToString(), eb.StackTrace, false, eb);
            }

            // Assigning through the public properties runs the change callbacks, which update the
            // counts, PointCount and draw data.
            if (f.Success)
            {
                if (m_pointsType == PointsType3D.CompactPoints)
                    PointsCompact = f.PointsCompact.ToArray();
                else if (m_pointsType == PointsType3D.Points)
                    Points = f.Points.ToArray();
                else if (m_pointsType == PointsType3D.CompactPointsColor)
                    PointsCompactColored = f.PointsCompactColored.ToArray();
                else
                    throw new NotSupportedException();
            }

            return f.Success;
        }

        /// <summary>
        /// Saves points to a CSV file.
        /// </summary>
        /// <param name="file">File path.</param>
        /// <param name="separator">Separator.</param>
        /// <returns>True if saving succeeded.</returns>
        public override bool SaveToCSV(string file, SeparatorCSV separator)
        {
            // Writes a first line of fixed strings joined by the separator, then one line per
            // active point up to xmilq, so spare capacity left by AddPoints is not written. Points
            // rows hold X, Y, Z, color and size factor; compact rows X, Y, Z; colored rows X, Y, Z
            // and the packed color. Any exception returns false.
            bool success = false;
            try
            {
                // xjasc is called on the path before File.CreateText creates or overwrites the
                // file.
                ChartTools.xjasc(file);
                using (StreamWriter sw = File.CreateText(file))
                {
                    char separatorChar;
                    char decimalChar;
                    ChartTools.xjarg(separator, out separatorChar, out decimalChar);
                    string line;
                    if (m_pointsType == PointsType3D.Points)
                    {
                        // A null array writes nothing after the file is created, and success stays
                        // false.
                        if (m_points != null)
                        {
                            sw.WriteLine(ryehn.relyo(37263) + separatorChar.ToString() + ryehn.relyo(37261) + separatorChar.ToString() +
                                                     ryehn.relyo(37259) + separatorChar.ToString() + ryehn.relyo(37257) +
                                                     separatorChar.ToString() + ryehn.relyo(37267));
                            for (int i = 0; i < xmilq; i++)
                            {
                                var p = m_points[i];
                                // Coordinates go through xjarh with the decimal character; the
                                // size factor always uses the invariant culture.
                                line = string.Format(ryehn.relyo(37272) + separatorChar.ToString() + ryehn.relyo(38500) + separatorChar.ToString() +
                                                  ryehn.relyo(38496) + separatorChar.ToString() + ryehn.relyo(38508) +
                                                  separatorChar.ToString() + ryehn.relyo(38504),
                                    ChartTools.xjarh(p.X, decimalChar), ChartTools.xjarh(p.Y, decimalChar),
                                    ChartTools.xjarh(p.Z, decimalChar),
                                    ChartTools.xjarn(p.Color),
                                    p.SizeFactor.ToString(CultureInfo.InvariantCulture));
                                sw.WriteLine(line);
                            }

                            success = true;
                        }
                    }
                    else if (m_pointsType == PointsType3D.CompactPoints)
                    {
                        if (m_pointsCompact != null)
                        {
                            sw.WriteLine(ryehn.relyo(37263) + separatorChar.ToString() + ryehn.relyo(37261) + separatorChar.ToString() +
                                         ryehn.relyo(37259) + separatorChar.ToString());
                            for (int i = 0; i < xmilq; i++)
                            {
                                var p = m_pointsCompact[i];
                                // Compact coordinates are formatted through xjari rather than
                                // xjarh.
                                line = string.Format(ryehn.relyo(37272) + separatorChar.ToString() + ryehn.relyo(38500) +
                                                  separatorChar.ToString() + ryehn.relyo(38496),
                                    ChartTools.xjari(p.X, decimalChar), ChartTools.xjari(p.Y, decimalChar),
                                    ChartTools.xjari(p.Z, decimalChar));
                                sw.WriteLine(line);
                            }

                            success = true;
                        }
                    }
                    else if (m_pointsType == PointsType3D.CompactPointsColor)
                    {
                        if (m_pointsCompactColored != null)
                        {
                            sw.WriteLine(ryehn.relyo(37263) + separatorChar.ToString() + ryehn.relyo(37261) + separatorChar.ToString() +
                                         ryehn.relyo(37259) + separatorChar.ToString() + ryehn.relyo(37257));
                            for (int i = 0; i < xmilq; i++)
                            {
                                var p = m_pointsCompactColored[i];
                                // The packed color is written as a plain invariant integer, the
                                // form ParseCompactColoredPoint reads back.
                                line = string.Format(ryehn.relyo(37272) + separatorChar.ToString() + ryehn.relyo(38500) +
                                                  separatorChar.ToString() + ryehn.relyo(38496) + separatorChar.ToString() +
                                                  ryehn.relyo(38508),
                                    ChartTools.xjari(p.X, decimalChar), ChartTools.xjari(p.Y, decimalChar),
                                    ChartTools.xjari(p.Z, decimalChar),
                                    p.Color.ToString(CultureInfo.InvariantCulture));
                                sw.WriteLine(line);
                            }

                            success = true;
                        }
                    }
                    else
                        throw new NotSupportedException();

                    sw.Flush();
                }
            }
            catch
            {
                success = false;
            }

            return success;
        }

        /// <summary>
        /// Routes change notifications from child objects and the series itself, then forwards
        /// every one to the base with this as source.
        /// </summary>
        internal override void yspxn(object source, object sender, uint flags, string propertyName)
        {
            // A 2D point style is hit tested in screen space, so its changes mark screen points
            // dirty; the null check keeps a null source from matching a null style.
            if (source == m_pointStyle && m_pointStyle != null)
            {
                if (m_pointStyle.m_shapeType == ShapeType.Shape2D)
                    xmjbu = true;
            }

            // Changes from the point style, material or data breaking alter what pcbzk builds, so
            // draw data is freed.
            if (source == m_pointStyle || sender == m_material || sender == m_dataBreaking)
            {
                FreeDrawData();
                wwikr();
            }
            if (sender == m_lineStyle)
            {
                FreeDrawData();
                wwikr();
            }
            // The series' own changes, such as those from AddPoints or Clear, drop draw data so
            // the next pcbzk rebuilds it.
            if (sender == this)
            {
                FreeDrawData();
            }

            base.yspxn(this, sender, flags, propertyName);
        }

        /// <summary>
        /// Attaches each child to this series, replacing a missing one with a default; the result
        /// is true if the base or any existing child reported true.
        /// </summary>
        internal override bool yspxo(IChartNodeInt source)
        {
            var ret = base.yspxo(source);

            if (m_pointStyle == null)
                CreateDefaultPointStyle();
            else
                ret |= m_pointStyle.yspxo(this);

            if (m_title == null)
                CreateDefaultTitle();
            else
                ret |= m_title.yspxo(this);

            if (m_lineStyle == null)
                CreateDefaultLineStyle();
            else
                ret |= m_lineStyle.yspxo(this);

            if (m_dataBreaking == null)
                CreateDefaultDataBreaking();
            else
                ret |= m_dataBreaking.yspxo(this);

            return ret;
        }

        /// <summary>
        /// Does not dispose a previous style; SetPointStyle disposes it before calling here, and
        /// yspxo calls here only when the style is null.
        /// </summary>
        private void CreateDefaultPointStyle()
        {
            m_pointStyle = new Views.View3D.PointStyle3D((IChartNode)this);
            SetCurrentValue(PointStyleProperty, m_pointStyle);
        }

        /// <summary>
        /// Disposes the previous style only when a different one arrives, attaches the new one, or
        /// creates a default on null, so m_pointStyle is non-null afterwards.
        /// </summary>
        private void SetPointStyle(Views.View3D.PointStyle3D ps)
        {
            if (m_pointStyle != ps)
            {
                if (m_pointStyle != null)
                    m_pointStyle.Dispose();
            }
            m_pointStyle = ps;
            if (m_pointStyle != null)
            {
                m_pointStyle.yspxo(this);
            }
            else
            {
                CreateDefaultPointStyle();
            }

            // 2D shapes are hit tested in screen space, so their screen points need rebuilding.
            if (m_pointStyle.m_shapeType == ShapeType.Shape2D)
                xmjbu = true;
        }

        /// <summary>
        /// Same replace-or-default pattern for the line style.
        /// </summary>
        private void SetLineStyle(LineStyle3D ls)
        {
            if (m_lineStyle != ls)
            {
                if (m_lineStyle != null)
                    m_lineStyle.Dispose();
            }
            m_lineStyle = ls;
            if (m_lineStyle != null)
            {
                m_lineStyle.yspxo(this);
            }
            else
            {
                CreateDefaultLineStyle();
            }
        }

        /// <summary>
        /// Same replace-or-default pattern for the title.
        /// </summary>
        private void SetTitle(Titles.SeriesTitle3D title)
        {
            if (m_title != title)
            {
                if (m_title != null)
                    m_title.Dispose();
            }
            m_title = title;
            if (m_title != null)
            {
                m_title.yspxo(this);
            }
            else
            {
                CreateDefaultTitle();
            }
        }

        /// <summary>
        /// Same replace-or-default pattern for the data breaking options.
        /// </summary>
        private void SetDataBreaking(DataBreakingOptions bpo)
        {
            if (m_dataBreaking != null && m_dataBreaking != bpo)
                m_dataBreaking.Dispose();
            m_dataBreaking = bpo;
            if (m_dataBreaking != null)
            {
                m_dataBreaking.yspxo(this);
            }
            else
            {
                CreateDefaultDataBreaking();
            }
        }

        /// <summary>
        /// Returns an empty string.
        /// </summary>
        /// <returns>Empty string.</returns>
        public override string ToString()
        {
            return "";
        }

        /// <summary>
        /// Builds a hidden title with angle 0, red text and a yellow drop shadow offset by 1 in X
        /// and Y, then copies each field into its dependency property so properties and fields
        /// report the same values.
        /// </summary>
        private void CreateDefaultTitle()
        {
            m_title = new Titles.SeriesTitle3D((IChartNode)this, ryeao.qsple);
            m_title.m_bVisible = false;
            m_title.m_dAngle = 0;
            ChartTools.xjasu(ref m_title.xmhzk, Arction.RenderingDefinitions.ColorRD.Red, ref m_title.m_colorUI);
            ChartTools.xjasu(ref m_title.m_shadow.xmhzk, Arction.RenderingDefinitions.ColorRD.Yellow, ref m_title.m_shadow.m_colorUI);
            m_title.m_shadow.m_style = Arction.Wpf.ChartingMVVM.TextShadowStyle.DropShadow;
            m_title.m_shadow.m_offset.m_iX = 1;
            m_title.m_shadow.m_offset.m_iY = 1;
            m_title.m_strTitleText = ryehn.relyo(37247);

            m_title.SetCurrentValue(Titles.TitleBase.VisibleProperty, m_title.m_bVisible);
            m_title.SetCurrentValue(Titles.TitleBase.AngleProperty, m_title.m_dAngle);
            m_title.m_shadow.SetCurrentValue(TextShadow.DropColorProperty, ExtensionsClass.jdozb(m_title.m_shadow.xmhzk));
            m_title.m_shadow.SetCurrentValue(TextShadow.StyleProperty, m_title.m_shadow.m_style);
            m_title.m_shadow.m_offset.SetCurrentValue(PointIntXY.XProperty, m_title.m_shadow.m_offset.m_iX);
            m_title.m_shadow.m_offset.SetCurrentValue(PointIntXY.YProperty, m_title.m_shadow.m_offset.m_iY);
            m_title.SetCurrentValue(Titles.TitleBase.TextProperty, m_title.m_strTitleText);
            SetCurrentValue(TitleProperty, m_title);
        }

        /// <summary>
        /// Disposes any previous style and creates a default line in yellow.
        /// </summary>
        private void CreateDefaultLineStyle()
        {
            if (m_lineStyle != null)
                m_lineStyle.Dispose();
            m_lineStyle = new LineStyle3D((IChartNode)this);
            ChartTools.xjasu(ref m_lineStyle.xmhzk, Arction.RenderingDefinitions.ColorRD.Yellow, ref m_lineStyle.m_colorUI);
            SetCurrentValue(LineStyleProperty, m_lineStyle);
        }

        /// <summary>
        /// Disposes any previous options and creates defaults attached to this series.
        /// </summary>
        private void CreateDefaultDataBreaking()
        {
            if (m_dataBreaking != null)
                m_dataBreaking.Dispose();
            m_dataBreaking = new DataBreakingOptions((ChartNode)this);
            SetCurrentValue(DataBreakingProperty, m_dataBreaking);
        }

        /// <summary>
        /// Fills m_colors with one color per cached position, looked up by source index; for
        /// CompactPoints the array keeps default values because those points carry no color.
        /// </summary>
        private void CreatePointColors()
        {
            int n = xmjbs.Length;
            m_colors = new Arction.RenderingDefinitions.ColorRD[n];
            if (m_pointsType == PointsType3D.Points)
            {
                for (int i = 0; i < n; i++)
                {
                    var index = xmjbs[i].Index;
                    m_colors[i] = Arction.RenderingDefinitions.ColorRD.FromArgb(m_points[index].Color.A, m_points[index].Color.R, m_points[index].Color.G, m_points[index].Color.B);
                }
            }
            else if (m_pointsType == PointsType3D.CompactPointsColor)
            {
                for (int i = 0; i < n; i++)
                {
                    m_colors[i] = Arction.RenderingDefinitions.ColorRD.FromArgb(m_pointsCompactColored[xmjbs[i].Index].Color);
                }
            }
        }

        /// <summary>
        /// Returns the title's color value.
        /// </summary>
        internal override Arction.RenderingDefinitions.ColorRD wwikp()
        {
            return m_title.xmhzk;
        }

        /// <summary>
        /// Returns the active count, so loops bounded by it never reach spare capacity.
        /// </summary>
        internal override int tsvjt()
        {
            return xmilq;
        }

        /// <summary>
        /// Reads the point at index from the active array. A missing active array, or an index at
        /// or beyond xmilq, gives a point of three NaN values instead of throwing; pcbzj relies on
        /// this when it steps past the last point.
        /// </summary>
        internal override PointDouble3D tcyyi(int index)
        {
            var p = new PointDouble3D(Double.NaN, Double.NaN, Double.NaN);
            // Only the active array is checked; the others may be null without effect.
            if (((m_pointsType == PointsType3D.Points && m_points == null)) ||
                ((m_pointsType == PointsType3D.CompactPoints && m_pointsCompact == null)) ||
                ((m_pointsType == PointsType3D.CompactPointsColor && m_pointsCompactColored == null)))
            {
                return p;
            }
            // Indices at or beyond the active count lie outside the data even when the array has
            // spare slots.
            if (xmilq <= index)
                return p;

            if (m_pointsType == PointsType3D.Points)
            {
                p.X = m_points[index].X;
                p.Y = m_points[index].Y;
                p.Z = m_points[index].Z;
            }
            else if (m_pointsType == PointsType3D.CompactPoints)
            {
                p.X = m_pointsCompact[index].X;
                p.Y = m_pointsCompact[index].Y;
                p.Z = m_pointsCompact[index].Z;
            }
            else if (m_pointsType == PointsType3D.CompactPointsColor)
            {
                p.X = m_pointsCompactColored[index].X;
                p.Y = m_pointsCompactColored[index].Y;
                p.Z = m_pointsCompactColored[index].Z;
            }

            return p;
        }

        /// <summary>
        /// Rebuilds xmjbt from the active array, one entry per used point, then sorts it nearest to
        /// the camera first. The camera position is stored first because CompareCameraDistance
        /// reads it during the sort.
        /// </summary>
        internal void pcbzr(Views.View3D.View3D view)
        {
            m_cameraPosition = view.m_camera.xmijf;
            if (xmjbt == null)
                xmjbt = new List<vusbv>(xmilq);
            else
            {
                xmjbt.Clear();
                // Capacity is set to the count after clearing, so the list does not grow step by
                // step while entries are added.
                xmjbt.Capacity = xmilq;
            }
            if (m_pointsType == PointsType3D.Points)
            {
                for (int i = 0; i < xmilq; i++)
                {
                    var t = new vusbv(m_points[i], i);
                    xmjbt.Add(t);
                }
            }
            else if (m_pointsType == PointsType3D.CompactPoints)
            {
                for (int i = 0; i < xmilq; i++)
                {
                    var t = new vusbv(m_pointsCompact[i], i);
                    xmjbt.Add(t);
                }
            }
            else if (m_pointsType == PointsType3D.CompactPointsColor)
            {
                if (m_pointsCompactColored != null)
                {
                    for (int i = 0; i < xmilq; i++)
                    {
                        var t = new vusbv(m_pointsCompactColored[i], i);
                        xmjbt.Add(t);
                    }
                }
            }
            // Sorting by camera distance lets 2D hit testing stop at the front-most match.
            xmjbt.Sort(new Comparison<vusbv>(CompareCameraDistance));
        }

        /// <summary>
        /// Compares squared distances from each entry's data values to the stored camera position,
        /// in ascending order.
        /// </summary>
        private int CompareCameraDistance(vusbv a1, vusbv a2)
        {
            var p1 = new SharpDX.Vector3((float)a1.wqduu.X, (float)a1.wqduu.Y, (float)a1.wqduu.Z);
            var p2 = new SharpDX.Vector3((float)a2.wqduu.X, (float)a2.wqduu.Y, (float)a2.wqduu.Z);
            float dist1 = SharpDX.Vector3.DistanceSquared(p1, m_cameraPosition);
            float dist2 = SharpDX.Vector3.DistanceSquared(p2, m_cameraPosition);
            if (dist1 < dist2)
                return (-1);
            if (dist1 == dist2)
                return (0);
            return (1);
        }

        /// <summary>
        /// Title text, or an empty string when no title exists.
        /// </summary>
        internal override string tyqkf()
        {
            if (m_title == null)
                return ("");
            return (m_title.m_strTitleText);
        }

        /// <summary>
        /// Picks the color shown for the tracked item: the line color when the cursor is on the
        /// line or points are hidden; otherwise the tracked point's own color when individual
        /// colors apply and a point is tracked, else the material color for 3D shapes or the 2D
        /// shape color.
        /// </summary>
        internal override Arction.RenderingDefinitions.ColorRD veldv()
        {
            if (m_trackedOnLine || !m_bPointsVisible)
            {
                return m_lineStyle.xmhzk;
            }
            // Compact points carry no color, so they skip the per-point lookup.
            if (m_pointsType == PointsType3D.CompactPoints)
            {
                if (m_pointStyle.m_shapeType == ShapeType.Shape3D)
                {
                    return ExtensionsClass.jdoza(m_material.m_diffuseColorUI);
                }
                else
                {
                    return m_pointStyle.m_shape2D.xmhze;
                }
            }
            else if (m_pointsType == PointsType3D.CompactPointsColor)
            {
                if (m_bIndividualPointColors && m_pointsCompactColored != null && 0 <= m_trackedIndex)
                {
                    return (new Arction.RenderingDefinitions.ColorRD(m_pointsCompactColored[m_trackedIndex].Color));
                }
                else
                {
                    if (m_pointStyle.m_shapeType == ShapeType.Shape3D)
                    {
                        return ExtensionsClass.jdoza(m_material.m_diffuseColorUI);
                    }
                    else
                    {
                        return m_pointStyle.m_shape2D.xmhze;
                    }
                }
            }

            if (m_bIndividualPointColors && m_points != null && 0 <= m_trackedIndex)
            {
                return ExtensionsClass.jdoza(m_points[m_trackedIndex].Color);
            }
            else
            {
                if (m_pointStyle.m_shapeType == ShapeType.Shape3D)
                {
                    return ExtensionsClass.jdoza(m_material.m_diffuseColorUI);
                }
                else
                {
                    return m_pointStyle.m_shape2D.xmhze;
                }
            }
        }

        /// <summary>
        /// Finds what the data cursor should show at a screen position. In snap mode, or when the
        /// line is hidden, the nearest screen point wins. Otherwise segments are searched, first
        /// around the previously tracked position, then all of them; a result on a segment becomes
        /// series values by intersecting the cursor's pick ray with the segment in world space.
        /// distance 0 signals a snap within tolerance.
        /// </summary>
        PointDouble3D Arction.Wpf.ChartingMVVM.DataCursor.IDataCursor<PointDouble3D>.GetNearestDataPoint(Arction.RenderingDefinitions.PointFloat position, Arction.Wpf.ChartingMVVM.DataCursor.DataCursor cursor, out Arction.RenderingDefinitions.PointFloat nearestPoint, out float distance)
        {
            TrackingInput input = default(TrackingInput);
            input.Position = position;
            nearestPoint = Arction.RenderingDefinitions.PointFloat.NaN;
            distance = float.MaxValue;
            // Nothing to track: no points, series hidden, both parts hidden, or tracking disabled;
            // nearestPoint stays NaN and distance float.MaxValue.
            if (xmilq < 1 || !m_bVisible || (!m_bLineVisible && !m_bPointsVisible) || !m_bEnableCursorTracking)
            {
                return PointDouble3D.jtlgx;
            }

            var view = xmhzh as Views.View3D.View3D;
            var result = PointDouble3D.jtlgx;
            nearestPoint = Arction.RenderingDefinitions.PointFloat.NaN;
            // Captured before UpdateScreenPoints can clear xmjbu, so the tracking points below are
            // rebuilt whenever the screen list was stale.
            bool needsUpdate = xmjbu;

            // Snap mode ignores segments and picks the screen point nearest the cursor.
            if (cursor.m_bSnapToNearestDataPoint || !m_bLineVisible)
            {
                UpdateScreenPoints();
                // nearestIndex stays -1 when the list is empty, leaving the fallback result.
                int nearestIndex = -1;
                for (int n = 0; n < xmjbt.Count; n++)
                {
                    var screenPoint = new Arction.RenderingDefinitions.PointFloat(
                        xmjbt[n].wqduv.X,
                        xmjbt[n].wqduv.Y);
                    // Entries still holding the int.MinValue + 1 marker lie far from any cursor
                    // position, so they win only when nothing else does.
                    var r = MathRoutines.inggy(input.Position, screenPoint);
                    if (r < distance)
                    {
                        distance = r;
                        nearestPoint = screenPoint;
                        nearestIndex = xmjbt[n].wqduw;
                    }
                }

                if (0 <= nearestIndex)
                {
                    // Here m_trackedIndex holds the data index of the nearest point.
                    m_trackedIndex = nearestIndex;
                    result = tcyyi(m_trackedIndex);
                }
                // Snap results are marked as not on the line, so veldv picks a point color unless
                // points are hidden.
                m_trackedOnLine = false;
                return result;
            }

            if (needsUpdate)
            {
                // The view supplies tracking points from the cached positions; the tracked
                // position is reset because it referred to the old array.
                Arction.RenderingDefinitions.PointFloat3DWithIndex[] screenPoints = view.krkfd(this);
                m_trackingPoints = view.ixlqv(screenPoints);
                m_trackedIndex = -1;
                UpdateScreenPoints();
            }

            input.OnLine = false;

            // state starts zeroed; Index is set to -1 below to mean no match yet.
            TrackingState state = default(TrackingState);
            if (m_trackingPoints != null && m_trackingPoints.Length != 0)
            {
                // Tolerance is the square of the pixel tolerance, so 5 pixels gives 25, and it is
                // compared directly with the values MathRoutines.inghb returns.
                state.Tolerance = (float)(cursor.m_dPixelToleranceForTracking * cursor.m_dPixelToleranceForTracking);
                state.Distance = float.MaxValue;
                state.Index = -1;
                PointWithIndex current, next;
                // With TrackSeries on, the segment after the tracked position is tested first and
                // then the one before it, so a cursor moving along the line keeps its segment.
                if ((0 <= m_trackedIndex) && cursor.m_bTrackSeries)
                {
                    current = m_trackingPoints[m_trackedIndex];
                    state.Start.X = current.X;
                    state.Start.Y = current.Y;

                    int nextIndex = m_trackedIndex + 1;
                    if (nextIndex < m_trackingPoints.Length)
                    {
                        next = m_trackingPoints[nextIndex];
                        // A segment exists only between tracking points whose data indices are
                        // consecutive.
                        if ((current.Index + 1) == next.Index)
                        {
                            state.End.X = next.X;
                            state.End.Y = next.Y;

                            CheckSegment(ref nearestPoint, ref distance, current.Index, ref input, ref state);
                            if (distance == 0.0f && !input.OnLine)
                            {
                                m_trackedIndex++;
                                return tcyyi(next.Index);
                            }
                        }
                    }

                    // When the segment after did not snap, the segment ending at the tracked
                    // position is tried.
                    if (0.0f < distance)
                    {
                        int previousIndex = m_trackedIndex - 1;
                        if (0 <= previousIndex)
                        {
                            state.End = state.Start;

                            current = m_trackingPoints[previousIndex];
                            if ((current.Index + 1) == m_trackingPoints[m_trackedIndex].Index)
                            {
                                state.Start.X = current.X;
                                state.Start.Y = current.Y;

                                CheckSegment(ref nearestPoint, ref distance, current.Index, ref input, ref state);
                                // A snap on the previous segment moves the tracked position back
                                // to that segment's start.
                                if (distance == 0.0f)
                                {
                                    m_trackedIndex = previousIndex;
                                    if (!input.OnLine)
                                        return tcyyi(current.Index);
                                }
                            }
                        }
                    }
                }

                // Full search when the fast path found nothing.
                if (0.0f < distance)
                {
                    current = m_trackingPoints[0];
                    int previousDataIndex = current.Index;
                    state.Start.X = current.X;
                    state.Start.Y = current.Y;
                    input.OnLine = false;

                    // Walks the tracking points in order, keeping the segment start in state.Start
                    // and its data index in previousDataIndex.
                    for (int i = 1; i < m_trackingPoints.Length; i++)
                    {
                        next = m_trackingPoints[i];
                        state.End.X = next.X;
                        state.End.Y = next.Y;

                        float ratio;
                        state.Distance = MathRoutines.inghb(state.Start, state.End, input.Position, out state.Closest, out ratio);
                        // Where data indices jump, the two ends are treated as separate points
                        // instead of a segment: the NaN distance sends them to the point checks
                        // below.
                        if ((previousDataIndex + 1) != next.Index)
                            state.Distance = float.NaN;

                        if (float.IsNaN(state.Distance))
                        {
                            // Each end replaces the best match only when strictly nearer, and the
                            // match is marked as not on the line.
                            state.Distance = MathRoutines.inggy(input.Position, state.Start);
                            if (state.Distance < distance)
                            {
                                distance = state.Distance;
                                nearestPoint = state.Start;
                                state.Index = m_trackingPoints[i - 1].Index;
                                m_trackedIndex = i - 1;
                                input.OnLine = false;
                            }
                            state.Distance = MathRoutines.inggy(input.Position, state.End);
                            if (state.Distance < distance)
                            {
                                distance = state.Distance;
                                nearestPoint = state.End;
                                state.Index = next.Index;
                                m_trackedIndex = i;
                                input.OnLine = false;
                            }
                        }
                        else if (state.Distance < distance)
                        {
                            nearestPoint = state.Closest;
                            input.OnLine = true;
                            state.Index = m_trackingPoints[i - 1].Index;
                            m_trackedIndex = i - 1;
                            // Stops early when within tolerance with TrackSeries on and the
                            // tracking position equals the data index, marking a snap with
                            // distance 0.
                            if (m_trackedIndex == state.Index && cursor.m_bTrackSeries && state.Distance <= state.Tolerance)
                            {
                                distance = 0.0f;
                                break;
                            }
                            distance = state.Distance;
                        }

                        // The current end becomes the next start, also after a gap.
                        state.Start = state.End;
                        previousDataIndex = next.Index;
                    }
                }

                // Turns the best match into a result; state.Index is the data index of the point,
                // or of the segment's first point when on the line.
                if (distance < float.MaxValue && 0 <= state.Index)
                {
                    var point = tcyyi(state.Index);
                    m_trackedOnLine = input.OnLine;
                    if (!input.OnLine)
                    {
                        // A point match within tolerance also counts as a snap when TrackSeries is
                        // on.
                        if (state.Distance <= state.Tolerance && cursor.m_bTrackSeries)
                        {
                            distance = 0.0f;
                        }
                        return point;
                    }

                    // The segment's second point is the next data index, since segments exist only
                    // between consecutive indices; both ends are converted to world coordinates
                    // for the ray intersection.
                    state.Index = state.Index + 1;
                    var nextPoint = tcyyi(state.Index);
                    SeriesPoint3D[] seriesPoints = new SeriesPoint3D[] { new SeriesPoint3D(point.X, point.Y, point.Z), new SeriesPoint3D(nextPoint.X, nextPoint.Y, nextPoint.Z) };
                    CoordXYZ[] worldPoints = view.ConvertSeriesPointsTo3DWorldCoords((SeriesBase3D)this, seriesPoints);
                    Arction.RenderingDefinitions.PointFloat3D pt;
                    // Intersects the pick ray through the cursor with the world segment, then
                    // converts the point found back to series values.
                    MathRoutines.inghd(xmhzi.rdxix.krkfm(ExtensionsClass.jdpew(input.Position)), ExtensionsClass.jdpeu(worldPoints[0]), ExtensionsClass.jdpeu(worldPoints[1]), out pt);
                    result = view.Convert3DWorldCoordToSeriesValue(this, pt.X, pt.Y, pt.Z);
                }
            }
            return result;
        }

        /// <summary>
        /// Ray-based variant of the search that measures distances from the pick ray to each
        /// position and segment in world space. In snap mode, or with the line hidden, the nearest
        /// position wins; otherwise a segment wins unless one of its ends is strictly nearer.
        /// minIndex -1 marks a segment hit whose world point is converted back to series values,
        /// and screenPoint receives the result projected to the screen.
        /// </summary>
        private PointDouble3D FindNearestDataPoint(Arction.RenderingDefinitions.PointFloat position, bool snapToPoint, out Arction.RenderingDefinitions.PointFloat screenPoint)
        {
            screenPoint = Arction.RenderingDefinitions.PointFloat.NaN;
            if (xmilq < 1 || !m_bVisible || (!m_bLineVisible && !m_bPointsVisible))
                return PointDouble3D.jtlgx;

            var view = xmhzh as Views.View3D.View3D;

            Arction.RenderingDefinitions.PointFloat3DWithIndex[] pointsInScreen = null;
            // Prefers the cached positions and asks the view only when none are cached.
            if (xmjbs != null)
                pointsInScreen = xmjbs;
            else if (xmhzi != null && view != null)
                pointsInScreen = view.krkfd(this);

            int minIndex = -1;
            if (pointsInScreen != null)
            {
                // Pick ray through the cursor position, used for every distance below.
                var ray = view.krkfm(new SharpDX.Vector2(position.X, position.Y));

                float minDist = float.MaxValue;
                var minToPoint = Arction.RenderingDefinitions.PointFloat3D.NaN;

                if (snapToPoint || !m_bLineVisible)
                {
                    for (int i = 0; i < pointsInScreen.Length; i++)
                    {
                        var p = ExtensionsClass.jdper(pointsInScreen[i]);
                        Arction.RenderingDefinitions.PointFloat3D intersectPoint;
                        var dist = MathRoutines.inghc(ray, p, out intersectPoint);
                        if (dist < minDist)
                        {
                            minDist = dist;
                            minIndex = i;
                        }
                    }
                    var value = new PointDouble3D(m_points[minIndex].X, m_points[minIndex].Y, m_points[minIndex].Z);
                    PointInt screen = view.ConvertSeriesValueToScreenCoord(this, value.X, value.Y, value.Z);
                    screenPoint = new Arction.RenderingDefinitions.PointFloat((float)screen.X, (float)screen.Y);

                    return value;
                }

                var point1 = ExtensionsClass.jdper(pointsInScreen[0]);
                for (int i = 1; i < pointsInScreen.Length; i++)
                {
                    var point2 = ExtensionsClass.jdper(pointsInScreen[i]);

                    Arction.RenderingDefinitions.PointFloat3D minIntersection;
                    float minLine = MathRoutines.inghd(ray, point1, point2, out minIntersection);

                    Arction.RenderingDefinitions.PointFloat3D inter1;
                    var dist1 = MathRoutines.inghc(ray, point1, out inter1);

                    Arction.RenderingDefinitions.PointFloat3D inter2;
                    var dist2 = MathRoutines.inghc(ray, point2, out inter2);

                    // Endpoint checks come first, but a later segment nearer than all of them
                    // replaces them and resets minIndex to -1.
                    if (dist1 < minLine && dist1 < minDist)
                    {
                        minDist = dist1;
                        minToPoint = inter1;
                        minIndex = i - 1;
                    }
                    if (dist2 < minLine && dist2 < minDist)
                    {
                        minDist = dist2;
                        minToPoint = inter2;
                        minIndex = i;
                    }
                    if (minLine < minDist)
                    {
                        minDist = minLine;
                        minToPoint = minIntersection;
                        minIndex = -1;
                    }

                    // The current end becomes the start of the next segment.
                    point1 = point2;
                }

                // A value below float.MaxValue means at least one position or segment was
                // measured.
                if (minDist < float.MaxValue)
                {
                    PointDouble3D value;
                    if (0 <= minIndex)
                    {
                        value = new PointDouble3D(m_points[minIndex].X, m_points[minIndex].Y, m_points[minIndex].Z);
                    }
                    else
                    {
                        value = view.Convert3DWorldCoordToSeriesValue(this, minToPoint.X, minToPoint.Y, minToPoint.Z);
                    }
                    PointInt screen = view.ConvertSeriesValueToScreenCoord(this, value.X, value.Y, value.Z);
                    screenPoint = new Arction.RenderingDefinitions.PointFloat((float)screen.X, (float)screen.Y);

                    return value;
                }
            }

            // No positions: the same fallback value as the early return.
            return PointDouble3D.jtlgx;
        }
    }
}
