/*
 * Defines an annular wedge drawn on a polar view. It is bounded by a begin and end angle, set in
 * degrees and also kept in radians, and by a min and max amplitude on an assigned polar axis, and
 * it has its own fill, border line and title. Dependency-property callbacks copy each new value
 * into a cached m_ field and call ckvgs with invalidate flags. CalculateBounds reads those fields
 * and the axis to build the sector and border draw data and the title anchor, then clears
 * m_bShapeChanged. IsPositionOver and yspxp use the same axis mapping, iawko, to hit-test the
 * sector and to drag it around the circle by the angle the pointer has moved. The axis is stored
 * as an index and resolved into xmias once the sector is attached; the fill, title and border
 * style are disposed when replaced and recreated with defaults when missing.
 */
using System;
using System.Linq;
using System.Windows;
using System.ComponentModel;
using Arction.Wpf.ChartingMVVM.Views;
using Arction.RenderingDefinitions;
using Arction.Wpf.ChartingMVVM.Labels;
using Arction.Wpf.ChartingMVVM.Titles;
using Arction.RenderingEngine;
using Arction.Wpf.ChartingMVVM.Axes;
using Arction.Wpf.ChartingMVVM.TypeConverters;
using Arction.Wpf.ChartingMVVM.SeriesOHLC;
using Arction.Wpf.ChartingMVVM.SeriesPoint;
using Arction.Wpf.ChartingMVVM.Views.ViewPolar;
using Arction.Wpf.ChartingMVVM.SeriesBox;

using ryeao = Arction.Wpf.ChartingMVVM.Titles.TitleOrientation;
using ryehn = Arction.Wpf.ChartingMVVM.ResourceStrings;

namespace Arction.Wpf.ChartingMVVM.SeriesPolar
{
    /// <summary>
    /// Sector class.
    /// </summary>
    [Serializable]
    [TypeConverter(typeof(GeneralTypeConverter))]
    [Description("Sector class.")]
    public class Sector : DraggableObject, IDDContainer, ILegendBoxObjectContainer
    {
        #region public fields (Designer serializable)

        /// <summary>
        /// Edge style.
        /// </summary>
        [Description("Edge style.")]
        public enum BorderStyle
        {
            /// <summary>
            /// Border is not drawn.
            /// </summary>
            [Description("Border is not drawn.")]
            None,
            /// <summary>
            /// Border is drawn out of area.
            /// </summary>
            [Description("Border is drawn out of area.")]
            Outer,
            /// <summary>
            /// Border is drawn in center of edge.
            /// </summary>
            [Description("Border is drawn in center of edge.")]
            Center,
            /// <summary>
            /// Border is container in the sector draw area.
            /// </summary>
            [Description("Border is container in the sector draw area.")]
            Inner
        }

        /// <summary>
        /// Cached copy of BorderLocation, kept in step by OnBorderLocationChanged; CalculateBounds
        /// reads this field, not the dependency property, to decide how the border width shifts the
        /// edge radii and angles.
        /// </summary>
        internal BorderStyle m_edgeStyle = BorderStyle.None;
        /// <summary>
        /// Index into the owner view's polar axis list, where -1 means no axis. It is serialized,
        /// and yspxo uses it to resolve xmias when the sector is attached later.
        /// </summary>
        internal int m_iAssignPolarAxisIndex;
        /// <summary>
        /// Begin angle in degrees as entered; m_dBeginAngle holds the same angle in radians. The
        /// property callback and dragging always write both together, and IsPositionOver compares
        /// the degree values to tell the sweep direction.
        /// </summary>
        internal double m_dBeginAngleUI;
        internal double m_dBeginAngle;
        /// <summary>
        /// The 10 degree default matches the EndAngle dependency property default, and the radian
        /// field below starts from the same value, so both agree before any callback runs.
        /// </summary>
        internal double m_dEndAngleUI = 10;
        internal double m_dEndAngle = MathRoutines.DegreesAsRadians(10);
        /// <summary>
        /// Amplitude range of the sector in axis units, mirrored from MinAmplitude and
        /// MaxAmplitude; hit testing compares the pointer amplitude against both ends inclusively.
        /// </summary>
        internal double m_dMinAmplitude;
        /// <summary>
        /// Tolerance in radians. A sweep within 0.0001 of a full turn counts as a whole ring in
        /// IsPositionOver, and CalculateBounds still draws when the radial thickness is as low as
        /// minus this value.
        /// </summary>
        internal double m_dRoundingAccuracy = 0.0001;
        internal double m_dMaxAmplitude = 10;
        /// <summary>
        /// Mirror of Behind; the default true matches the dependency property default.
        /// </summary>
        internal bool m_bIsBehind = true;
        /// <summary>
        /// Set whenever a geometry input changes or draw data is freed, and cleared at the end of
        /// CalculateBounds. It is not serialized, so OnDeserialized sets it again.
        /// </summary>
        [NonSerialized]
        internal bool m_bShapeChanged = true;

        /// <summary>
        /// Bounds rectangle written by MakeCircleSectorDrawData during CalculateBounds.
        /// </summary>
        [NonSerialized]
        internal RectangleRD m_rcBounds;
        /// <summary>
        /// Title anchor in pixels, computed at the end of CalculateBounds; it stays at (-1, -1)
        /// until the first calculation.
        /// </summary>
        [NonSerialized]
        internal PointFloat m_ptTitleAnchor = new PointFloat(-1, -1);
        [NonSerialized]
        internal bool m_bBehind;

        /// <summary>
        /// Pixel geometry cached by CalculateBounds: the center comes from the axis, the radius is
        /// half of xmjng, and m_dOuterR and m_dInnerR are the two edge radii. A value of -1 marks
        /// one not yet calculated.
        /// </summary>
        [NonSerialized]
        PointFloat m_ptCenter = new PointFloat(-1, -1);
        [NonSerialized]
        double m_dOuterR = -1;
        [NonSerialized]
        double m_dInnerR = -1;
        [NonSerialized]
        double m_dRadius = -1;
        /// <summary>
        /// Drag state captured when the interaction enters Selecting: the sector's radian begin and
        /// end angles and the pointer angle at that moment. During Drag the new angles are these
        /// plus the pointer's angular movement since then.
        /// </summary>
        [NonSerialized]
        double m_dDragBeginAngle;
        [NonSerialized]
        double m_dDragEndAngle;
        [NonSerialized]
        double m_dDragStartAngle;

        private const bool m_bClipInsideGraphDefault = true;

        /// <summary>
        /// Border location relative to sector edge. This is a dependency property.
        /// </summary>
        public static readonly DependencyProperty BorderLocationProperty = DependencyProperty.Register(ryehn.relyo(37671), typeof(BorderStyle), typeof(Sector), new PropertyMetadata(BorderStyle.None, new PropertyChangedCallback(OnBorderLocationChanged)));

        /// <summary>
        /// Gets or sets border location relative to sector edge.
        /// </summary>
        [Description("Border location relative to sector edge.")]
        [DefaultValue(BorderStyle.None)]
        public BorderStyle BorderLocation
        {
            get { return (BorderStyle)GetValue(BorderLocationProperty); }
            set { SetValue(BorderLocationProperty, value); }
        }

        /// <summary>
        /// Gets or sets index of polar axis assigned to this series. Give -1 when you don't want to assign it yet to any axis. This is a dependency property.
        /// </summary>
        public static readonly DependencyProperty AssignPolarAxisIndexProperty = DependencyProperty.Register(ryehn.relyo(37672), typeof(int), typeof(Sector), new PropertyMetadata(0, new PropertyChangedCallback(OnAssignPolarAxisIndexChanged)));

        /// <summary>
        /// Gets or sets index of polar axis assigned to this series. Give -1 when you don't want to assign it yet to any axis.
        /// </summary>
        [Description("Gets or sets index of polar axis assigned to this series. Give -1 when you don't want to assign it yet to any axis. This is a dependency property.")]
        [DefaultValue(0)]
        public int AssignPolarAxisIndex
        {
            get { return (int)GetValue(AssignPolarAxisIndexProperty); }
            set { SetValue(AssignPolarAxisIndexProperty, value); }
        }

        #region Title

        /// <summary>
        /// Gets or sets sector title. This is a dependency property.
        /// </summary>
        public static readonly DependencyProperty TitleProperty = DependencyProperty.Register(ryehn.relyo(37635), typeof(PolarSectorTitle), typeof(Sector), new PropertyMetadata(null, new PropertyChangedCallback(OnTitleChanged)));

        /// <summary>
        /// Disposes the previous title only when a different object replaces it, then adopts the
        /// new one by calling yspxo(this) on it. A null title is stored as null, and the sector's
        /// own yspxo creates a default title in that case.
        /// </summary>
        private void SetTitle(PolarSectorTitle title)
        {
            if (m_title != null && m_title != title)
                m_title.Dispose();
            m_title = title;
            if (m_title != null)
                m_title.yspxo(this);
        }
        /// <summary>
        /// Gets or sets sector title.
        /// </summary>
        [Description("Gets or sets sector title. This is a dependency property.")]
        public PolarSectorTitle Title
        {
            get { return (PolarSectorTitle)GetValue(TitleProperty); }
            set { SetValue(TitleProperty, value); }
        }

        /// <summary>
        /// Title owned by this sector. SetTitle and CreateDefaultTitle keep it equal to the Title
        /// property, and it is disposed when replaced or when the sector is disposed.
        /// </summary>
        internal PolarSectorTitle m_title;

        #endregion

        #region Fill

        /// <summary>
        /// Gets or sets fill. This is a dependency property.
        /// </summary>
        public static readonly DependencyProperty FillProperty = DependencyProperty.Register(ryehn.relyo(37645), typeof(Fill), typeof(Sector), new PropertyMetadata(null, new PropertyChangedCallback(OnFillChanged)));

        /// <summary>
        /// Returns at once when the same fill is passed, so the fill is neither disposed nor run
        /// through yspxo again. Otherwise the old fill is disposed, the new one is stored and
        /// yspxo(this) is called on it.
        /// </summary>
        private void SetFill(Fill f)
        {
            if (m_fill == f)
                return;
            if (m_fill != null)
                m_fill.Dispose();
            m_fill = f;
            if (m_fill != null)
                m_fill.yspxo(this);
        }
        /// <summary>
        /// Gets or sets fill.
        /// </summary>
        [Description("Gets or sets fill. This is a dependency property.")]
        public Fill Fill
        {
            get { return (Fill)GetValue(FillProperty); }
            set { SetValue(FillProperty, value); }
        }

        /// <summary>
        /// Fill owned by this sector. CalculateBounds takes its xmhzk as the base sector color, and
        /// OnDeserialized recomputes its colors, so it is expected to be non-null at those points.
        /// </summary>
        internal Fill m_fill;

        #endregion

        #region LineStyle

        /// <summary>
        /// Gets or sets borderline style. This is a dependency property.
        /// </summary>
        public static readonly DependencyProperty BorderlineStyleProperty = DependencyProperty.Register(ryehn.relyo(37640), typeof(LineStyle), typeof(Sector), new PropertyMetadata(null, new PropertyChangedCallback(OnBorderlineStyleChanged)));

        /// <summary>
        /// Disposes the previous border style only when a different object replaces it, then stores
        /// the new one and calls yspxo(this) on it.
        /// </summary>
        private void SetBorderlineStyle(LineStyle ls)
        {
            if (m_lineStyleBorder != null && m_lineStyleBorder != ls)
                m_lineStyleBorder.Dispose();
            m_lineStyleBorder = ls;
            if (m_lineStyleBorder != null)
                m_lineStyleBorder.yspxo(this);
        }
        /// <summary>
        /// Gets or sets borderline style.
        /// </summary>
        [Description("Gets or sets borderline style. This is a dependency property.")]
        public LineStyle BorderlineStyle
        {
            get { return (LineStyle)GetValue(BorderlineStyleProperty); }
            set { SetValue(BorderlineStyleProperty, value); }
        }

        /// <summary>
        /// Border style owned by this sector. CalculateBounds reads its width, pattern,
        /// anti-aliasing and color without a null check, so it must be set before bounds are
        /// calculated; yspxo recreates a default when it is null.
        /// </summary>
        internal LineStyle m_lineStyleBorder;

        #endregion

        #region BeginAngle

        /// <summary>
        /// Gets or sets sector begin angle. This is a dependency property.
        /// </summary>
        public static readonly DependencyProperty BeginAngleProperty = DependencyProperty.Register(ryehn.relyo(37656), typeof(double), typeof(Sector), new PropertyMetadata(0d, new PropertyChangedCallback(OnBeginAngleChanged)));

        /// <summary>
        /// Gets or sets sector begin angle.
        /// </summary>
        [Description("Gets or sets sector begin angle. This is a dependency property.")]
        [DefaultValue(typeof(double), "0")]
        public double BeginAngle
        {
            // The value is in degrees; OnBeginAngleChanged derives the radian copy used by drawing
            // and hit testing.
            get { return (double)GetValue(BeginAngleProperty); }
            set { SetValue(BeginAngleProperty, value); }
        }

        #endregion

        #region EndAngle

        /// <summary>
        /// Gets or sets sector end angle. This is a dependency property.
        /// </summary>
        public static readonly DependencyProperty EndAngleProperty = DependencyProperty.Register(ryehn.relyo(37869), typeof(double), typeof(Sector), new PropertyMetadata(10d, new PropertyChangedCallback(OnEndAngleChanged)));

        /// <summary>
        /// Gets or sets sector end angle.
        /// </summary>
        [Description("Gets or sets sector end angle. This is a dependency property.")]
        [DefaultValue(typeof(double), "10")]
        public double EndAngle
        {
            get { return (double)GetValue(EndAngleProperty); }
            set { SetValue(EndAngleProperty, value); }
        }

        #endregion

        #region MinAmplitude

        /// <summary>
        /// Gets or sets sector min amplitude. This is a dependency property.
        /// </summary>
        public static readonly DependencyProperty MinAmplitudeProperty = DependencyProperty.Register(ryehn.relyo(37876), typeof(double), typeof(Sector), new PropertyMetadata(0d, new PropertyChangedCallback(OnMinAmplitudeChanged)));

        /// <summary>
        /// Gets or sets sector min amplitude.
        /// </summary>
        [Description("Gets or sets sector min amplitude. This is a dependency property.")]
        [DefaultValue(typeof(double), "0")]
        public double MinAmplitude
        {
            get { return (double)GetValue(MinAmplitudeProperty); }
            set { SetValue(MinAmplitudeProperty, value); }
        }

        #endregion

        #region MaxAmplitude

        /// <summary>
        /// Gets or sets sector max amplitude. This is a dependency property.
        /// </summary>
        public static readonly DependencyProperty MaxAmplitudeProperty = DependencyProperty.Register(ryehn.relyo(37831), typeof(double), typeof(Sector), new PropertyMetadata(10d, new PropertyChangedCallback(OnMaxAmplitudeChanged)));

        /// <summary>
        /// Gets or sets sector max amplitude.
        /// </summary>
        [Description("Gets or sets sector max amplitude. This is a dependency property.")]
        [DefaultValue(typeof(double), "10")]
        public double MaxAmplitude
        {
            get { return (double)GetValue(MaxAmplitudeProperty); }
            set { SetValue(MaxAmplitudeProperty, value); }
        }

        #endregion

        #region Behind

        /// <summary>
        /// Gets or sets is the sector behind series or on front of it. This is a dependency property.
        /// </summary>
        public static readonly DependencyProperty BehindProperty = DependencyProperty.Register(ryehn.relyo(37834), typeof(bool), typeof(Sector), new PropertyMetadata(true, new PropertyChangedCallback(OnBehindChanged)));

        /// <summary>
        /// Gets or sets is the sector behind series or on front of it.
        /// </summary>
        [Description("Gets or sets is the sector behind series or on front of it. This is a dependency property.")]
        [DefaultValue(true)]
        public bool Behind
        {
            get { return (bool)GetValue(BehindProperty); }
            set { SetValue(BehindProperty, value); }
        }

        #endregion

        #region Visible

        /// <summary>
        /// Gets or sets is the series visible. This is a dependency property.
        /// </summary>
        public static readonly DependencyProperty VisibleProperty = DependencyProperty.Register(ryehn.relyo(37843), typeof(bool), typeof(Sector), new PropertyMetadata(true, new PropertyChangedCallback(OnVisibleChanged)));

        /// <summary>
        /// Gets or sets is the series visible.
        /// </summary>
        [Description("Gets or sets is the series visible. This is a dependency property.")]
        [DefaultValue(true)]
        public bool Visible
        {
            get { return (bool)GetValue(VisibleProperty); }
            set { SetValue(VisibleProperty, value); }
        }

        #endregion

        #region ShowInLegendBox

        /// <summary>
        /// Gets or sets if enlists the series title text in Legend box of the chart. This is a dependency property.
        /// </summary>
        public static readonly DependencyProperty ShowInLegendBoxProperty = DependencyProperty.Register(ryehn.relyo(37851), typeof(bool), typeof(Sector), new PropertyMetadata(true, new PropertyChangedCallback(OnShowInLegendBoxChanged)));

        /// <summary>
        /// Gets or sets if enlists the series title text in Legend box of the chart.
        /// </summary>
        [Description("Gets or sets if enlists the series title text in Legend box of the chart. This is a dependency property.")]
        [DefaultValue(true)]
        public bool ShowInLegendBox
        {
            get { return (bool)GetValue(ShowInLegendBoxProperty); }
            set { SetValue(ShowInLegendBoxProperty, value); }
        }

        /// <summary>
        /// Mirror of ShowInLegendBox, updated only by OnShowInLegendBoxChanged.
        /// </summary>
        internal bool m_bShowInLegendBox = true;

        #endregion

        #endregion

        #region public functions (API)

        /// <summary>
        /// Constructor.
        /// </summary>
        public Sector() 
            : base()
        {
            // Leaves xmias null and m_iAssignPolarAxisIndex at 0, so the axis is looked up later
            // in yspxo once the sector is attached.
            Initialize();
        }

        /// <summary>
        /// Constructor..
        /// </summary>
        /// <param name="owner">Owner.</param>
        /// <param name="axisPolar">Polar axis.</param>
        public Sector(ViewPolar owner, AxisPolar axisPolar)
            : base(owner)
        {
            // IndexOf returns -1 when the axis is not in the owner's list, and that -1 then stands
            // as the no-axis index. Without an owner or an axis the index falls back to 0.
            xmias = axisPolar;
            if (axisPolar != null && owner != null)
            {
                m_iAssignPolarAxisIndex = owner.m_listAxesPolar.IndexOf(axisPolar);
            }
            else
            {
                m_iAssignPolarAxisIndex = 0;
            }
            // Pushes the computed index into the dependency property so AssignPolarAxisIndex reads
            // the same value. WPF runs OnAssignPolarAxisIndexChanged only when the value differs
            // from the current 0.
            SetCurrentValue(AssignPolarAxisIndexProperty, m_iAssignPolarAxisIndex);
            Initialize();
        }

        #endregion

        #region internal functions

        /// <summary>
        /// Creates the three owned parts with defaults before the legend box object. Each
        /// CreateDefault method also sets the matching dependency property of the sector.
        /// </summary>
        void Initialize()
        {
            CreateDefaultFill();
            CreateDefaultTitle();
            CreateDefaultBorderlineStyle();

            m_legendBoxObject = new LegendBoxObject(this);
        }

        /// <summary>
        /// Runs the base step first. If an axis index is set but no axis is resolved, it looks the
        /// axis up in xmhzi.m_viewPolar.m_listAxesPolar; without xmhzi it returns false at once and
        /// leaves the title, fill and border unprocessed. Each owned part is then passed to its own
        /// yspxo, or recreated with defaults when null, and any change or recreation makes the
        /// result true.
        /// </summary>
        internal override bool yspxo(IChartNodeInt node)
        {
            bool changed = base.yspxo(node);

            if (0 <= m_iAssignPolarAxisIndex && xmias == null)
            {
                if (xmhzi == null)
                {
                    return false;
                }
                // Resolving the axis changes where the geometry comes from, so the shape is marked
                // for recalculation.
                m_bShapeChanged = true;
                xmias = xmhzi.m_viewPolar.m_listAxesPolar[m_iAssignPolarAxisIndex];
                changed = true;
            }
            if (m_title != null)
            {
                changed |= m_title.yspxo(this);
            }
            else
            {
                CreateDefaultTitle();
                changed = true;
            }
            if (m_fill != null)
            {
                changed |= m_fill.yspxo(this);
            }
            else
            {
                CreateDefaultFill();
                changed = true;
            }
            if (m_lineStyleBorder != null)
            {
                changed |= m_lineStyleBorder.yspxo(this);
            }
            else
            {
                CreateDefaultBorderlineStyle();
                changed = true;
            }
            return changed;
        }

        /// <summary>
        /// Fields marked NonSerialized come back as type defaults after deserialization. This
        /// restores the -1 sentinels and shape flag, rebuilds the legend box object, and recomputes
        /// xmhzk and xmhzo of the title, its shadow and the fill from their stored UI colors
        /// through jdoza. It dereferences m_title, its shadow and m_fill, so those must have been
        /// serialized non-null.
        /// </summary>
        [System.Runtime.Serialization.OnDeserialized]
        protected void OnDeserialized(System.Runtime.Serialization.StreamingContext context)
        {
            m_bShapeChanged = true;
            m_ptCenter = new PointFloat(-1, -1);
            m_rcBounds = new RectangleRD();
            m_dOuterR = -1;
            m_dInnerR = -1;
            m_dRadius = -1;
            m_ptTitleAnchor = new PointFloat();

            m_legendBoxObject = new LegendBoxObject(this);

            m_title.xmhzk = ExtensionsClass.jdoza(m_title.m_colorUI);
            m_title.m_shadow.xmhzk = ExtensionsClass.jdoza(m_title.m_shadow.m_colorUI);
            m_fill.xmhzk = ExtensionsClass.jdoza(m_fill.m_colorUI);
            m_fill.xmhzo = ExtensionsClass.jdoza(m_fill.m_colorGradientUI);
        }

        /// <summary>
        ///  Releases unmanaged and optionally managed resources
        /// </summary>
        /// <param name="disposing">True to release both managed and unmanaged resources; False to release only unmanaged resources.</param>
		protected override void Dispose(bool disposing)
        {
            // Owned parts and scaled draw data are released only on the managed path, but the
            // references below are cleared in both cases before the base class runs.
            if (disposing)
            {
                if (m_fill != null)
                    m_fill.Dispose();
                if (m_fillLegendIcon != null)
                    m_fillLegendIcon.Dispose();
                if (m_title != null)
                    m_title.Dispose();
                if (m_lineStyleBorder != null)
                    m_lineStyleBorder.Dispose();

                if (m_legendBoxObject != null)
                    m_legendBoxObject.Dispose();

                FreeScaledDrawData();
            }

            m_fill = null;
            m_fillLegendIcon = null;
            m_title = null;
            m_lineStyleBorder = null;
            m_drawDataSectorScaled = null;

            base.Dispose(disposing);
        }

        /// <summary>
        /// Explicit interface member that forwards to FreeDrawData, so calls through IDDContainer
        /// and calls inside the class take the same path.
        /// </summary>
        void IDDContainer.FreeDrawData()
        {
            FreeDrawData();
        }

        /// <summary>
        /// Drops the unscaled sector and border draw data, calls yidqo on the fill, and sets
        /// m_bShapeChanged so the shape counts as changed until the next CalculateBounds.
        /// </summary>
        internal void FreeDrawData()
        {
            DrawData.DisposeAndNull(ref m_drawDataSector);
            DrawData.DisposeAndNull(ref m_drawDataBorder);
            if (m_fill != null)
                m_fill.yidqo();
            m_bShapeChanged = true;
        }

        /// <summary>
        /// Releases the scaled sector data, the fill pattern data and the legend icon fill, nulls
        /// all three, and resets the legend box object's uasig and uasif rectangles to Empty.
        /// </summary>
        internal void FreeScaledDrawData()
        {
            DrawData.Dispose(m_drawDataSectorScaled);
            DrawData.Dispose(m_drawDataFillPattern);
            if (m_fillLegendIcon != null)
                m_fillLegendIcon.Dispose();

            m_drawDataSectorScaled = null;
            m_fillLegendIcon = null;
            m_drawDataFillPattern = null;
            if (m_legendBoxObject != null)
            {
                m_legendBoxObject.uasig = RectangleRD.Empty;
                m_legendBoxObject.uasif = RectangleRD.Empty;
            }
        }

        /// <summary>
        /// Returns true only when the value really changes, and in that case flags the shape.
        /// OnClipInsideGraphChanged calls ckvgs only on true.
        /// </summary>
        bool SetClipInsideGraph(bool value)
        {
            if (value == m_bClipInsideGraph)
                return false;
            m_bClipInsideGraph = value;
            m_bShapeChanged = true;
            return true;
        }

        /// <summary>
        /// Same pattern as SetClipInsideGraph: the field and shape flag change, and true is
        /// returned, only for a new value.
        /// </summary>
        bool SetCenterClipping(CenterClipping value)
        {
            if (value == m_CenterClipping)
                return false;
            m_CenterClipping = value;
            m_bShapeChanged = true;
            return true;
        }

        /// <summary>
        /// Replaces any existing border style with a new LineStyle of width 1, and mirrors the
        /// width into WidthProperty so the field and the property agree. The field is assigned
        /// before SetCurrentValue on the sector, so OnBorderlineStyleChanged finds
        /// m_lineStyleBorder already equal and returns without disposing the new style.
        /// </summary>
        void CreateDefaultBorderlineStyle()
        {
            if (m_lineStyleBorder != null)
                m_lineStyleBorder.Dispose();
            m_lineStyleBorder = new LineStyle(this);
            m_lineStyleBorder.m_dWidth = 1;
            m_lineStyleBorder.SetCurrentValue(LineStyle.WidthProperty, m_lineStyleBorder.m_dWidth);

            SetCurrentValue(BorderlineStyleProperty, m_lineStyleBorder);
        }

        /// <summary>
        /// Builds a hidden, center-oriented title with angle 0 and black text. Its shadow is off,
        /// has offset (1, 1) and a black contrast color at alpha 200. Each field value is then
        /// copied into its dependency property with SetCurrentValue, so reading the properties
        /// gives the same defaults.
        /// </summary>
        void CreateDefaultTitle()
        {
            if (m_title != null)
                m_title.Dispose();
            m_title = new PolarSectorTitle(this, ryeao.Center);
            m_title.m_shadow.yspxo(m_title);
            m_title.m_bVisible = false;
            m_title.m_strTitleText = ryehn.relyo(37703);
            m_title.m_dAngle = 0;
            ChartTools.xjasu(ref m_title.xmhzk, ColorRD.Black, ref m_title.m_colorUI);
            ChartTools.xjasu(ref m_title.m_shadow.xmhzk, ColorRD.FromArgb(200, ColorRD.Black), ref m_title.m_shadow.m_colorUI);
            m_title.m_shadow.m_style = TextShadowStyle.Off;
            m_title.m_shadow.m_offset.m_iX = 1;
            m_title.m_shadow.m_offset.m_iY = 1;

            m_title.SetCurrentValue(PolarSectorTitle.VisibleProperty, m_title.m_bVisible);
            m_title.SetCurrentValue(PolarSectorTitle.TextProperty, m_title.m_strTitleText);
            m_title.SetCurrentValue(PolarSectorTitle.AngleProperty, m_title.m_dAngle);
            m_title.SetCurrentValue(PolarSectorTitle.ColorProperty, ExtensionsClass.jdozb(m_title.xmhzk));
            m_title.m_shadow.SetCurrentValue(TextShadow.ContrastColorProperty, ExtensionsClass.jdozb(m_title.m_shadow.xmhzk));
            m_title.m_shadow.SetCurrentValue(TextShadow.StyleProperty, m_title.m_shadow.m_style);
            m_title.m_shadow.m_offset.SetCurrentValue(PointIntXY.XProperty, m_title.m_shadow.m_offset.m_iX);
            m_title.m_shadow.m_offset.SetCurrentValue(PointIntXY.YProperty, m_title.m_shadow.m_offset.m_iY);

            // m_title already refers to the new title, so OnTitleChanged sees no change and
            // returns; the title is neither disposed nor adopted a second time.
            SetCurrentValue(TitleProperty, m_title);
        }

        /// <summary>
        /// Replaces any existing fill with a solid fill that has a fixed ARGB main color and a gray
        /// gradient color at alpha 150. The values are mirrored into Fill's dependency properties
        /// before the fill is set on the sector.
        /// </summary>
        void CreateDefaultFill()
        {
            if (m_fill != null)
                m_fill.Dispose();
            m_fill = new Fill(this);
            ChartTools.xjast(ref m_fill.m_colorUI, ExtensionsClass.jdozb(ColorRD.FromArgb(200, 253, 178, 76)), ref m_fill.xmhzk);
            ChartTools.xjast(ref m_fill.m_colorGradientUI, ExtensionsClass.jdozb(ColorRD.FromArgb(150, ColorRD.Gray)), ref m_fill.xmhzo);
            m_fill.m_enumGradientFillType = GradientFill.Solid;

            m_fill.SetCurrentValue(Fill.ColorProperty, ExtensionsClass.jdozb(m_fill.xmhzk));
            m_fill.SetCurrentValue(Fill.GradientColorProperty, m_fill.m_colorGradientUI);
            m_fill.SetCurrentValue(Fill.GradientFillProperty, m_fill.m_enumGradientFillType);

            // m_fill is already this fill, so OnFillChanged returns early here.
            SetCurrentValue(FillProperty, m_fill);
        }

        /// <summary>
        /// When xmhzh is set and the event argument is a PointShapeStyle, LineStyle, Fill or
        /// RoundAxisTitle, both the series and the axes shape flags are added before forwarding to
        /// the base class, and the sender becomes this sector. Example: a border LineStyle change
        /// arriving with invalidate 0 is forwarded as SeriesShape | AxesShape.
        /// </summary>
        internal override void yspxn(object sender, object e, uint invalidate, string propertyPath)
        {
            if (xmhzh != null)
                if ((e is PointShapeStyle || e is LineStyle || e is Fill || e is RoundAxisTitle) == true)
                {
                    invalidate |= (uint)InvalidateFlags.SeriesShape;
                    invalidate |= (uint)InvalidateFlags.AxesShape;
                }

            base.yspxn(this, e, invalidate, propertyPath);
        }

        #endregion

        #region public fields

        /// <summary>
        /// Gets owner view.
        /// </summary>
		[Browsable(false)]
        [Description("Owner view.")]
        public ViewPolarBase OwnerView { get { return xmhzh as ViewPolarBase; } }

        /// <summary>
        /// Lets a Sector be used wherever a LegendBoxObject is expected. It returns the object
        /// created in Initialize or OnDeserialized.
        /// </summary>
        public static implicit operator LegendBoxObject(Sector s) { return s.m_legendBoxObject; }
        /// <summary>
        /// Returns the same legend box object as the implicit conversion, through the container
        /// interface.
        /// </summary>
        LegendBoxObject ILegendBoxObjectContainer.ypkyf() { return m_legendBoxObject; }

        /// <summary>
        /// Clears the data.
        /// </summary>
        public void Clear()
        {
        }

        /// <summary>
        /// Sets proper cursor for the sector.
        /// </summary>
        public override void SetProperCursor()
        {
            // The cursor follows the interaction state: a hand while dragging, a horizontal split
            // while resizing, and the default otherwise.
            if (this.xmhzw == InteractionState.Drag)
                SetChartCursor(MouseCursors.Hand);
            else if (this.xmhzw == InteractionState.Resize)
                SetChartCursor(MouseCursors.HSplit);
            else
                SetChartCursor(MouseCursors.Default);
        }

        #endregion

        #region internal fields

        /// <summary>
        /// Scaled and fill-pattern data are released by FreeScaledDrawData, and sector and border
        /// data by FreeDrawData. None of them is serialized.
        /// </summary>
        [NonSerialized]
        internal DrawData m_drawDataSectorScaled;
        [NonSerialized]
        internal DrawData m_drawDataFillPattern;
        /// <summary>
        /// Fill for the legend icon, disposed and nulled by FreeScaledDrawData and by Dispose.
        /// </summary>
        internal Fill m_fillLegendIcon;
        [NonSerialized]
        internal DrawData m_drawDataSector;
        [NonSerialized]
        internal DrawData m_drawDataBorder;
        /// <summary>
        /// Not serialized, so OnDeserialized creates a new one.
        /// </summary>
        [NonSerialized]
        internal LegendBoxObject m_legendBoxObject;

        #endregion

        #region internal functions 

        /// <summary>
        /// Handles one pointer event. The sector goes Idle and reports no change when xmhzi or its
        /// m_rd is missing, or when ClipInsideGraph is on and the event is outside the graph.
        /// Otherwise the base updates xmhzw. This method then records drag start values on
        /// Selecting, moves the sector on Drag, returns to Idle on Release when xmiam is false,
        /// sets the cursor unless another handler already did, and returns whether xmhzw differs
        /// from xmhzx.
        /// </summary>
        internal override bool yspxp(UserInteractiveDeviceEventArgs args, UserInteractiveDeviceEventType eventType, ryeax info, bool cursorHandled, bool outsideGraph, bool otherHandled)
        {
            var view = xmhzi;
            if (view == null ||
                view.m_rd == null ||
                this.ClipInsideGraph && outsideGraph)
            {
                xmhzw = UserInteractiveObject.InteractionState.Idle;
                return false;
            }

            base.yspxp(args, eventType, info, cursorHandled, outsideGraph, otherHandled);

            if (xmhzw == UserInteractiveObject.InteractionState.Selecting)
            {
                double r2;
                // Maps the pointer with the same half-size radius as IsPositionOver, and stores
                // the pointer angle together with the sector's angles at that moment.
                xmias.iawko(m_iMouseX, m_iMouseY, xmias.xmjng / 2, out m_dDragStartAngle, out r2);
                m_dDragBeginAngle = m_dBeginAngle;
                m_dDragEndAngle = m_dEndAngle;
            }
            else if (this.xmhzw == InteractionState.Drag)
            {
                double angD, r2;
                angD = 0;
                xmias.iawko(m_iMouseX, m_iMouseY, xmias.xmjng / 2, out angD, out r2);
                // Example: the pointer was at 1.0 rad on Selecting and is now at 1.2 rad, so delta
                // is 0.2. A sector from 0 to 0.1745 rad (0° to 10°) moves to 0.2 to 0.3745 rad,
                // about 11.46° to 21.46°. Both edges shift by the same delta, so the sweep width
                // is kept.
                double delta = angD - m_dDragStartAngle;
                m_dBeginAngle = m_dDragBeginAngle + delta;
                m_dEndAngle = m_dDragEndAngle + delta;
                m_dBeginAngleUI = MathRoutines.RadiansAsDegrees(m_dBeginAngle);
                m_dEndAngleUI = MathRoutines.RadiansAsDegrees(m_dEndAngle);
                // These raise OnBeginAngleChanged and OnEndAngleChanged, but the UI fields already
                // hold the new values, so those handlers return early. The properties just catch
                // up, and the redraw is requested through xmhzy instead.
                SetCurrentValue(BeginAngleProperty, m_dBeginAngleUI);
                SetCurrentValue(EndAngleProperty, m_dEndAngleUI);

                //Do the graphics
                xmhzy = true;
            }
            else if (this.xmhzw == InteractionState.Release && xmiam == false)
            {
                xmhzw = InteractionState.Idle;
            }

            if (!cursorHandled)
                SetProperCursor();

            // Any change of interaction state, including entering or leaving Drag, requests a
            // redraw as well.
            if (this.xmhzx != this.xmhzw)
                xmhzy = true;

            return this.xmhzx != this.xmhzw;
        }

        /// <summary>
        /// Handler for applications losing focus.
        /// </summary>
        internal void OnApplicationLostFocus()
        {
            // Forces the state to Idle, so a drag in progress stops moving the sector on later
            // pointer events.
            this.xmhzw = UserInteractiveObject.InteractionState.Idle;
        }

        /// <summary>
        /// Returns true/false depending if given point is over the object point.
        /// </summary>
        /// <param name="x"></param>
        /// <param name="y"></param>
        /// <param name="useDIP"></param>
        /// <returns></returns>
        public override bool IsPositionOver(int x, int y, bool useDIP = false)
        {
            // A sector without an axis, or an invisible one, never reports a hit.
            if (xmias == null || this.m_bVisible == false)
            {
                return false;
            }

            // When useDIP is true, x and y are first passed through ssbrd before being mapped to
            // the axis.
            if (useDIP)
                UserInteractiveObject.ssbrd(ref x, ref y);

            double angleRad, amplitude;
            // Converts the pixel position to an angle and an amplitude, using the same half-size
            // radius as CalculateBounds.
            xmias.iawko(x, y, xmias.xmjng / 2, out angleRad, out amplitude);

            // With InnerCircle center clipping, points inside the axis's inner circle are
            // rejected: an amplitude below the axis minimum on a normal axis, or above the axis
            // maximum on a reversed one.
            if (m_CenterClipping == CenterClipping.InnerCircle && !xmias.m_bAmplitudeReversed && amplitude < xmias.m_dMinAmplitude || m_CenterClipping == CenterClipping.InnerCircle && xmias.m_bAmplitudeReversed && amplitude > xmias.m_dMaxAmplitude)
                return false;

            // Inclusive amplitude test used by every branch below.
            bool amplitudeInRange = m_dMinAmplitude <= amplitude && amplitude <= m_dMaxAmplitude;
            // A sweep of 2π minus 0.0001 or more, in either direction, makes the sector a full
            // ring, so only amplitude matters. Example: 0° to 360° gives a sweep of 6.2832 rad,
            // which is at least 6.2831, so it counts as a full ring.
            if (m_dEndAngle - m_dBeginAngle >= (2 * Math.PI) - m_dRoundingAccuracy || m_dEndAngle - m_dBeginAngle <= -(2 * Math.PI) + m_dRoundingAccuracy)
            {
                return amplitudeInRange;
            }

            // C# % keeps the sign of the dividend, so negative angles stay negative here and get
            // 2π added on the next lines, giving values in [0, 2π). Example: −30° is −0.5236 rad,
            // which becomes 5.7596 rad.
            double beginAngle = m_dBeginAngle % (2 * Math.PI);
            double endAngle = m_dEndAngle % (2 * Math.PI);
            beginAngle = beginAngle < 0 ? beginAngle + (2 * Math.PI) : beginAngle;
            endAngle = endAngle < 0 ? endAngle + (2 * Math.PI) : endAngle;
            double beginAngleUI = m_dBeginAngleUI;
            double endAngleUI = m_dEndAngleUI;

            // After normalization the order of begin and end may no longer match the sweep
            // direction, so the original degree values decide which arc is meant. When the degrees
            // also run from higher to lower (e.g. 90° to 30°, normalized 1.5708 and 0.5236), the
            // point must lie between end and begin.
            if (endAngle < beginAngle)
            {
                // An increasing sweep that crosses zero, e.g. 350° to 370°, normalizes to begin
                // 6.1087 and end 0.1745. Together the three tests accept angles at or above begin,
                // or at or below end. So 0.1 rad passes and 3.0 rad fails.
                if (beginAngleUI < endAngleUI)
                {
                    if (amplitudeInRange)
                    {
                        if (beginAngle <= angleRad && angleRad <= endAngle)
                            return true;
                        if (beginAngle <= angleRad && angleRad >= endAngle)
                            return true;
                        if (beginAngle >= angleRad && angleRad <= endAngle)
                            return true;
                        return false;
                    }
                    return false;
                }
                else
                    return amplitudeInRange && (beginAngle >= angleRad && angleRad >= endAngle);
            }
            else
            {
                // Normalized end at or after begin while the degrees decrease, e.g. 10° to −20°,
                // gives begin 0.1745 and end 6.0214. The sweep runs backward through zero, and the
                // tests accept angles at or below begin or at or above end. Otherwise the plain
                // range begin ≤ angle ≤ end applies.
                if (beginAngleUI > endAngleUI)
                {
                    if (amplitudeInRange)
                    {
                        if (beginAngle >= angleRad && angleRad >= endAngle)
                            return true;
                        if (beginAngle >= angleRad && angleRad <= endAngle)
                            return true;
                        if (beginAngle <= angleRad && angleRad >= endAngle)
                            return true;
                        return false;
                    }
                    return false;
                }
                else
                    return amplitudeInRange && (beginAngle <= angleRad && angleRad <= endAngle);
            }
        }

        /// <summary>
        /// Calculates bounds for this sector plus other objects that make up this sector such as title.
        /// </summary>
        internal void CalculateBounds()
        {
            // Needs both xmias and xmhzi, and an axis size of at least 1 pixel. In those cases it
            // returns with the cached geometry and m_bShapeChanged left as they were.
            if (this.xmias == null || this.xmhzi == null)
                return;

            if (xmias.xmjng < 1)
                return;

            // Center and radius come from the axis. The radius is half of xmjng, the same value
            // that the iawko calls use.
            m_ptCenter = xmias.bhyte;
            m_dRadius = xmias.xmjng / 2;

            double innerR, outerR;//amplitude pixels here

            innerR = 0;
            outerR = 0;

            if (xmias != null)
            {
                double a, n, xMinAbsolute, xMaxAbsolute;
                // iawkl yields two values, and only their minimum and maximum are used, in the
                // Center clipping formulas below.
                xmias.iawkl(out a, out n);
                xMinAbsolute = Math.Min(a, n);
                xMaxAbsolute = Math.Max(a, n);

                // On a reversed axis, InnerCircle caps both amplitudes at the axis maximum, and
                // Center caps them at m_dRadius / xMaxAbsolute + axis minimum; any other mode uses
                // the sector values as they are. Example for Center: radius 200 px, xMaxAbsolute
                // 20, axis minimum 0 and sector maximum 15 give outerR = min(15, 10) = 10.
                if (xmias.m_bAmplitudeReversed)
                {
                    if (m_CenterClipping == CenterClipping.InnerCircle)
                    {
                        outerR = Math.Min(m_dMaxAmplitude, xmias.m_dMaxAmplitude);
                        innerR = Math.Min(m_dMinAmplitude, xmias.m_dMaxAmplitude);
                    }
                    else if (m_CenterClipping == CenterClipping.Center)
                    {
                        outerR = Math.Min(m_dMaxAmplitude, m_dRadius / xMaxAbsolute + xmias.m_dMinAmplitude);
                        innerR = Math.Min(m_dMinAmplitude, m_dRadius / xMaxAbsolute + xmias.m_dMinAmplitude);
                    }
                    else
                    {
                        outerR = m_dMaxAmplitude;
                        innerR = m_dMinAmplitude;
                    }
                }
                else
                {
                    // On a normal axis, outerR is taken from the sector minimum and innerR from
                    // the sector maximum. Each is raised to at least the axis minimum
                    // (InnerCircle), or to m_dRadius / xMinAbsolute + axis maximum (Center).
                    if (m_CenterClipping == CenterClipping.InnerCircle)
                    {
                        outerR = Math.Max(m_dMinAmplitude, xmias.m_dMinAmplitude);
                        innerR = Math.Max(m_dMaxAmplitude, xmias.m_dMinAmplitude);
                    }
                    else if (m_CenterClipping == CenterClipping.Center)
                    {
                        outerR = Math.Max(m_dMinAmplitude, m_dRadius / xMinAbsolute + xmias.m_dMaxAmplitude);
                        innerR = Math.Max(m_dMaxAmplitude, m_dRadius / xMinAbsolute + xmias.m_dMaxAmplitude);
                    }
                    else
                    {
                        outerR = m_dMinAmplitude;
                        innerR = m_dMaxAmplitude;
                    }
                }

                // Turns the two amplitudes into pixel distances from the center, using iawkn at
                // the begin angle for outerR and at the end angle for innerR.
                m_dOuterR = m_ptCenter.DistanceTo(xmias.iawkn(m_dBeginAngle, outerR));
                m_dInnerR = m_ptCenter.DistanceTo(xmias.iawkn(m_dEndAngle, innerR));
            }

            // Angular offsets in radians; they stay 0 for the Center and None border styles.
            double beginOffset = 0;
            double endOffset = 0;
            double beginAngle = m_dBeginAngle;
            double endAngle = m_dEndAngle;

            double borderLineWidth = m_lineStyleBorder.m_dWidth;

            // Border adjustment needs a positive width; on a normal axis it also needs the sector
            // maximum ≥ outerR and the sector minimum ≤ outerR. Inner example: width 4, m_dOuterR
            // 100 and m_dInnerR 50 become 102 and 48, with beginOffset = atan(2/102) ≈ 0.0196 rad
            // and endOffset = atan(2/48) ≈ 0.0416 rad. Outer applies the same amounts with
            // opposite signs.
            if (0 < m_lineStyleBorder.m_dWidth)
            {
                if (xmias.m_bAmplitudeReversed || (!xmias.m_bAmplitudeReversed && m_dMaxAmplitude >= outerR))
                {
                    if (xmias.m_bAmplitudeReversed || (!xmias.m_bAmplitudeReversed && m_dMinAmplitude <= outerR))
                    {
                        switch (m_edgeStyle)
                        {
                            case BorderStyle.Inner:
                                {
                                    m_dOuterR += borderLineWidth / 2;
                                    m_dInnerR -= borderLineWidth / 2;
                                    beginOffset = Math.Atan(borderLineWidth / 2 / m_dOuterR);
                                    endOffset = Math.Atan(borderLineWidth / 2 / m_dInnerR);
                                }
                                break;

                            case BorderStyle.Outer:
                                {
                                    m_dOuterR -= borderLineWidth / 2;
                                    m_dInnerR += borderLineWidth / 2;
                                    beginOffset = -Math.Atan(borderLineWidth / 2 / m_dOuterR);
                                    endOffset = -Math.Atan(borderLineWidth / 2 / m_dInnerR);
                                }
                                break;
                        }
                    }
                }
            }

            // Angles are measured from the axis's rendered start angle, and a reversed axis
            // negates the sector angles. Example: begin 0, end 0.5 and rendered angle 0 on a
            // reversed axis give 0 and −0.5, which the swap below turns into −0.5 and 0.
            if (xmias.m_bReversed == true)
            {
                beginAngle = -m_dBeginAngle + xmias.m_dAngularAxisRenderedAngleRad;
                endAngle = -m_dEndAngle + xmias.m_dAngularAxisRenderedAngleRad;
            }
            else
            {
                beginAngle = m_dBeginAngle + xmias.m_dAngularAxisRenderedAngleRad;
                endAngle = m_dEndAngle + xmias.m_dAngularAxisRenderedAngleRad;
            }

            // The swap makes sure the draw data always receives begin ≤ end.
            if (endAngle < beginAngle)
            {
                double temp = beginAngle;
                beginAngle = endAngle;
                endAngle = temp;
            }

            PointFloat[] shadow;
            shadow = null;

            // The normal color is the fill's xmhzk. While the sector is not Idle, Blink increments
            // xmhzi.rdxjz and uses xmhzi.rdxjh, and Simple uses DefaultColors.srgim through jdoza.
            // Other highlight modes keep the normal color.
            var usedFillColor = m_fill.xmhzk;
            if (this.xmhzw != InteractionState.Idle)
            {
                if (m_mouseHighlight == Highlight.Blink)
                {
                    xmhzi.rdxjz++;
                    usedFillColor = xmhzi.rdxjh;
                }
                else if (m_mouseHighlight == Highlight.Simple)
                {
                    usedFillColor = ExtensionsClass.jdoza(DefaultColors.srgim);
                }
            }

            // The previous border data is released first, so no stale border remains when the
            // conditions below build none.
            DrawData.DisposeAndNull(ref m_drawDataBorder);
            double outerRClippedR;
            double innerRClippedR;

            // With ClipInsideGraph on, both radii are capped at xmias.m_ViewBase.xmihk.
            // outerRClippedR comes from m_dInnerR and innerRClippedR from m_dOuterR. Example:
            // m_dInnerR 150, m_dOuterR 40 and a limit of 120 give 120 and 40, a difference of 80.
            if (m_bClipInsideGraph)
            {
                var clipInsideGraphAmplitudePix = xmias.m_ViewBase.xmihk;
                outerRClippedR = Math.Min(m_dInnerR, clipInsideGraphAmplitudePix);
                innerRClippedR = Math.Min(m_dOuterR, clipInsideGraphAmplitudePix);
            }
            else
            {
                outerRClippedR = m_dInnerR;
                innerRClippedR = m_dOuterR;
            }

            // Radial thickness in pixels passed to MakeCircleSectorDrawData. The tolerance on the
            // next test lets tiny negative rounding errors still draw.
            var amplitudeDiff = outerRClippedR - innerRClippedR;
            //if same same as 0, don't draw anything.
            if (amplitudeDiff >= -m_dRoundingAccuracy)
            {
                // When clipping shortened the shape, MakeCircleSectorDrawData is called twice. The
                // first call uses the unclipped radius m_dInnerR, and its shadow points feed the
                // border while its bounds go to a discarded rectangle. The second call uses the
                // clipped radius and writes m_rcBounds. In the example above these are radius 150
                // with thickness 110, then radius 120 with thickness 80.
                if (m_bClipInsideGraph && outerRClippedR != m_dInnerR) //drawable shapes differ
                {
                    RectangleRD notNeeded = new RectangleRD();
                    xmhzi.m_rd.MakeCircleSectorDrawData(m_ptCenter, beginAngle, endAngle, beginOffset, endOffset, m_dInnerR, usedFillColor, usedFillColor, m_dInnerR - m_dOuterR, ref shadow, ref notNeeded, ref m_drawDataSector);
                    PointFloat[] backGroundshadow = null;
                    xmhzi.m_rd.MakeCircleSectorDrawData(m_ptCenter, beginAngle, endAngle, beginOffset, endOffset, outerRClippedR, usedFillColor, usedFillColor, amplitudeDiff, ref backGroundshadow, ref m_rcBounds, ref m_drawDataSector);
                }
                else
                {
                    // Without a clipping difference one call provides the draw data, the shadow
                    // points for the border and m_rcBounds.
                    xmhzi.m_rd.MakeCircleSectorDrawData(m_ptCenter, beginAngle, endAngle, beginOffset, endOffset, outerRClippedR, usedFillColor, usedFillColor, amplitudeDiff, ref shadow, ref m_rcBounds, ref m_drawDataSector);
                }
            }

            // A border is built from the shadow points only when they exist, the width is
            // positive, the style is not None, and the same amplitude conditions as above hold.
            // The line uses the style's pattern, scale, anti-aliasing and color; in every other
            // case m_drawDataBorder is set to null.
            if (shadow != null && 0 < borderLineWidth && m_edgeStyle != BorderStyle.None)
            {
                if (xmias.m_bAmplitudeReversed || (!xmias.m_bAmplitudeReversed && m_dMaxAmplitude >= outerR))
                {
                    if (xmias.m_bAmplitudeReversed || (!xmias.m_bAmplitudeReversed && m_dMinAmplitude <= outerR))
                    {
                        m_drawDataBorder = xmhzi.m_rd.MakeLineDrawData(shadow, false, //connect ends
                                                                 (float)borderLineWidth, m_lineStyleBorder.m_enumPattern,
                                                                 m_lineStyleBorder.m_iPatternScale, m_lineStyleBorder.m_enumAntiAliasing,
                                                                 m_lineStyleBorder.xmhzk.ToArgb(), m_lineStyleBorder.xmhzv, true);
                    }
                    else
                        m_drawDataBorder = null;
                }
                else
                    m_drawDataBorder = null;
            }
            else
                m_drawDataBorder = null;

            // The title sits at the middle of the (possibly swapped) begin and end angles, wrapped
            // by % into one turn.
            double centerAngle = (beginAngle + (endAngle - beginAngle) / 2) % (2 * Math.PI);
            // The title size is measured by rdxnq from the title text and the title's xmhzl.
            var titleBoundsTemp = xmhzi.rdxnq(m_title.m_strTitleText, m_title.xmhzl);
            // Places the anchor along the center angle at m_iRadialOffsetPercentage of m_dInnerR,
            // with each term truncated to int. Y is subtracted, so positive angles move the anchor
            // toward smaller y. Example: center angle π/2, m_dInnerR 100 and 50 percent leave x
            // unchanged and give y = center.Y − 50.
            float xAnchor = (m_ptCenter.X + (int)(m_dInnerR * m_title.m_iRadialOffsetPercentage / 100 * Math.Cos(centerAngle)));
            float yAnchor = (m_ptCenter.Y - (int)(m_dInnerR * m_title.m_iRadialOffsetPercentage / 100 * Math.Sin(centerAngle)));
            if (centerAngle < 0)
                centerAngle += (2 * Math.PI);
            // Moves the anchor by half the title size along the center angle; in the example x
            // gains 0 and y gains half the title height. The title's m_pointOffset is added after
            // that.
            xAnchor = (float)(xAnchor + (int)(Math.Cos(centerAngle) * titleBoundsTemp.Width / 2));
            yAnchor = (float)(yAnchor + (int)(Math.Sin(centerAngle) * titleBoundsTemp.Height / 2));
            m_ptTitleAnchor = new PointFloat(xAnchor, yAnchor);
            m_ptTitleAnchor.X += m_title.m_pointOffset.X;
            m_ptTitleAnchor.Y += m_title.m_pointOffset.Y;
            // Marks the cached geometry as up to date.
            m_bShapeChanged = false;
        }
        #endregion

        #region false calls

        public override string ToString()
        {
            return "";
        }

        #endregion

        #region public properties

        /// <summary>
        /// Gets or sets if the sector should be drawn outside the main chart circle.
        /// </summary>
		[Description("Defines if the sector should be drawn outside the main chart circle.")]
        [DefaultValue(true)]
        public bool ClipInsideGraph
        {
            // The getter reads the field that OnClipInsideGraphChanged updates. The setter goes
            // through the dependency property, so the callback, SetClipInsideGraph and ckvgs all
            // run.
            get { return m_bClipInsideGraph; }
            set
            {
                this.SetValue(ClipInsideGraphProperty, value);
            }
        }

        /// <summary>
        /// Gets or sets how the sector should be clipped at the middle of the graph center.
        /// </summary>
		[Description("Defines how the sector should be clipped at the center of the graph.")]
        [DefaultValue(CenterClipping.Center)]
        public CenterClipping CenterClipping
        {
            // Same pattern as ClipInsideGraph: reads come from the field, and writes go through
            // CenterClippingProperty and its callback.
            get { return m_CenterClipping; }
            set
            {
                this.SetValue(CenterClippingProperty, value);
            }
        }

        #endregion

        #region internal properties

        /// <summary>
        /// The backing field defaults to true, matching the dependency property default;
        /// CalculateBounds and yspxp read the field.
        /// </summary>
        private bool m_bClipInsideGraph = true;
        /// <summary>
        /// Defines if the sector should be drawn outside the main chart circle.
        /// </summary>
        public static readonly DependencyProperty ClipInsideGraphProperty = DependencyProperty.Register(ryehn.relyo(37803), typeof(bool), typeof(Sector),
                                                            new PropertyMetadata(true,
                                                                new PropertyChangedCallback(OnClipInsideGraphChanged)));

        /// <summary>
        /// The backing field defaults to Center, matching the dependency property default;
        /// CalculateBounds and IsPositionOver read the field.
        /// </summary>
        private CenterClipping m_CenterClipping = CenterClipping.Center;
        /// <summary>
        /// Defines how the sector should be clipped at the center of the graph.
        /// </summary>
        public static readonly DependencyProperty CenterClippingProperty = DependencyProperty.Register(ryehn.relyo(37819), typeof(CenterClipping), typeof(Sector),
                                                            new PropertyMetadata(CenterClipping.Center,
                                                                new PropertyChangedCallback(OnCenterClippingChanged)));
        #endregion

        #region protected

        /// <summary>
        /// Create cloneable instance.
        /// </summary>
        /// <returns></returns>
        protected override System.Windows.Freezable CreateInstanceCore()
        {
            // Freezable cloning needs a fresh instance, and the parameterless constructor gives it
            // a default fill, title and border.
            return new Sector();
        }

        #endregion

        #region dependency handlers

        /// <summary>
        /// Updates the cached border style and requests a series shape update only when the value
        /// actually changes.
        /// </summary>
        internal static void OnBorderLocationChanged(DependencyObject sender, DependencyPropertyChangedEventArgs e)
        {
            Sector s = sender as Sector;

            var edgeStyle = (BorderStyle)e.NewValue;
            if (s.m_edgeStyle == edgeStyle)
                return;
            s.m_edgeStyle = edgeStyle;

            s.ckvgs((uint)InvalidateFlags.SeriesShape, null);
        }

        /// <summary>
        /// Once a view is present, -1 detaches the axis, a valid index resolves it from the list,
        /// and any other value throws. Series and axes shapes are invalidated only if the resolved
        /// axis differs from the old one, and the stored index becomes -1 whenever no axis results.
        /// </summary>
        internal static void OnAssignPolarAxisIndexChanged(DependencyObject sender, DependencyPropertyChangedEventArgs e)
        {
            Sector s = sender as Sector;
            int axisIndex = (int)e.NewValue;
            // Before a view is present only the index is stored; the axis is resolved from it
            // when the sector is attached.
            if (s.xmhzh == null)
            {
                s.xmias = null;
                s.m_iAssignPolarAxisIndex = axisIndex;
            }
            else
            {
                var axisOld = s.xmias;
                if (axisIndex == -1)
                {
                    s.xmias = null;

                }
                else if (0 <= axisIndex && axisIndex < s.xmhzi.m_viewPolar.m_listAxesPolar.Count)
                {
                    s.xmias = s.xmhzi.m_viewPolar.m_listAxesPolar[axisIndex];
                }
                else
                    throw new Exception(ryehn.relyo(37696));

                if (s.xmias != axisOld)
                    s.ckvgs((uint)(InvalidateFlags.SeriesShape | InvalidateFlags.AxesShape), null);
                s.m_iAssignPolarAxisIndex = s.xmias != null ? axisIndex : -1;
            }
        }

        /// <summary>
        /// Returns early when m_title already equals the new value, which happens when
        /// CreateDefaultTitle sets the property. Otherwise SetTitle swaps the title and ckvgs is
        /// called with flags 0.
        /// </summary>
        internal static void OnTitleChanged(DependencyObject sender, DependencyPropertyChangedEventArgs e)
        {
            Sector s = sender as Sector;

            PolarSectorTitle title = (PolarSectorTitle)e.NewValue;
            if (s.m_title == title)
                return;
            s.SetTitle(title);

            s.ckvgs(0, null);
        }

        /// <summary>
        /// Only the legend is invalidated, and only when the flag really changes.
        /// </summary>
        internal static void OnShowInLegendBoxChanged(DependencyObject sender, DependencyPropertyChangedEventArgs e)
        {
            Sector s = sender as Sector;

            bool show = (bool)e.NewValue;
            if (s.m_bShowInLegendBox == show)
            {
                return;
            }
            s.m_bShowInLegendBox = show;

            s.ckvgs((uint)InvalidateFlags.Legend, null);
        }

        /// <summary>
        /// A new fill invalidates both series and axes shapes, the same pair yspxn adds for fill
        /// events.
        /// </summary>
        internal static void OnFillChanged(DependencyObject sender, DependencyPropertyChangedEventArgs e)
        {
            Sector s = sender as Sector;

            Fill f = (Fill)e.NewValue;
            if (s.m_fill == f)
                return;
            s.SetFill(f);

            s.ckvgs((uint)(InvalidateFlags.SeriesShape | InvalidateFlags.AxesShape), null);
        }

        /// <summary>
        /// A new border style invalidates the series shape only.
        /// </summary>
        internal static void OnBorderlineStyleChanged(DependencyObject sender, DependencyPropertyChangedEventArgs e)
        {
            Sector s = sender as Sector;

            LineStyle ls = (LineStyle)e.NewValue;
            if (s.m_lineStyleBorder == ls)
                return;
            s.SetBorderlineStyle(ls);

            s.ckvgs((uint)InvalidateFlags.SeriesShape, null);
        }

        /// <summary>
        /// Converts degrees to radians for drawing and hit testing, e.g. 90 becomes 1.5708.
        /// </summary>
        internal static void OnBeginAngleChanged(DependencyObject sender, DependencyPropertyChangedEventArgs e)
        {
            Sector s = sender as Sector;

            double v = (double)e.NewValue;
            if (s.m_dBeginAngleUI == v)
                return;
            s.m_dBeginAngleUI = v;

            s.m_dBeginAngle = MathRoutines.DegreesAsRadians(s.m_dBeginAngleUI);

            s.ckvgs((uint)InvalidateFlags.SeriesShape, null);
        }

        /// <summary>
        /// No order against the begin angle is enforced; CalculateBounds swaps the angles, and
        /// IsPositionOver reads the direction from the degree values.
        /// </summary>
        internal static void OnEndAngleChanged(DependencyObject sender, DependencyPropertyChangedEventArgs e)
        {
            Sector s = sender as Sector;

            double v = (double)e.NewValue;
            if (s.m_dEndAngleUI == v)
                return;
            s.m_dEndAngleUI = v;

            s.m_dEndAngle = MathRoutines.DegreesAsRadians(s.m_dEndAngleUI);

            s.ckvgs((uint)InvalidateFlags.SeriesShape, null);
        }

        /// <summary>
        /// No order against MaxAmplitude is enforced; the values are used as given by
        /// CalculateBounds and IsPositionOver.
        /// </summary>
        internal static void OnMinAmplitudeChanged(DependencyObject sender, DependencyPropertyChangedEventArgs e)
        {
            Sector s = sender as Sector;

            double v = (double)e.NewValue;
            if (s.m_dMinAmplitude == v)
                return;
            s.m_dMinAmplitude = v;

            s.ckvgs((uint)InvalidateFlags.SeriesShape, null);
        }

        /// <summary>
        /// Stores the new maximum and requests a series shape update only on change.
        /// </summary>
        internal static void OnMaxAmplitudeChanged(DependencyObject sender, DependencyPropertyChangedEventArgs e)
        {
            Sector s = sender as Sector;

            double v = (double)e.NewValue;
            if (s.m_dMaxAmplitude == v)
                return;
            s.m_dMaxAmplitude = v;

            s.ckvgs((uint)InvalidateFlags.SeriesShape, null);
        }

        /// <summary>
        /// Changes only the front or back placement, so ckvgs is called with no invalidate flags.
        /// </summary>
        internal static void OnBehindChanged(DependencyObject sender, DependencyPropertyChangedEventArgs e)
        {
            Sector s = sender as Sector;

            bool b = (bool)e.NewValue;
            if (s.m_bIsBehind == b)
                return;
            s.m_bIsBehind = b;

            s.ckvgs(0, null);
        }

        /// <summary>
        /// m_bVisible belongs to the base class and is read by IsPositionOver, so hidden sectors
        /// report no hits.
        /// </summary>
        internal static void OnVisibleChanged(DependencyObject sender, DependencyPropertyChangedEventArgs e)
        {
            Sector s = sender as Sector;

            bool b = (bool)e.NewValue;
            if (s.m_bVisible == b)
                return;
            s.m_bVisible = b;

            s.ckvgs(0, null);

        }

        /// <summary>
        /// Clipping inside graph.
        /// </summary>
        private static void OnClipInsideGraphChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            // Ignores a sender that is not a Sector, and calls ckvgs only when SetClipInsideGraph
            // reports a real change.
            Sector s = d as Sector;
            if (s != null)
            {
                if (s.SetClipInsideGraph((bool)e.NewValue))
                    s.ckvgs(0, null);
            }
        }

        /// <summary>
        /// Handler for clipping change.
        /// </summary>
        private static void OnCenterClippingChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            // Ignores a sender that is not a Sector, and calls ckvgs only when SetCenterClipping
            // reports a real change.
            Sector s = d as Sector;
            if (s != null)
            {
                if (s.SetCenterClipping((CenterClipping)e.NewValue))
                    s.ckvgs(0, null);
            }
        }

        #endregion
    }
}
