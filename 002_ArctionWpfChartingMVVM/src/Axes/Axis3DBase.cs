/*
 * Provides the shared behavior of an axis along the X, Y or Z dimension of a 3D view: default
 * appearance, conversion between axis values and world coordinates centered on zero, tick spacing
 * from label size, and mouse hit testing, scaling and scrolling. Construction writes each default
 * into a backing field and then mirrors it into its dependency property, and the property-changed
 * callbacks copy later values back into the fields that the conversion and drag code read. Mouse
 * handling is a small state machine: IsOver records which part a picking ray hits, and
 * HandleUserInteraction starts a drag on button down by taking a snapshot of the pointer and
 * range. Later rays are converted against that snapshot and the resulting range is applied.
 * FreeDrawData and Dispose release the cached draw data and label items, and OnDeserialized
 * rebuilds the non-serialized state.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing.Design;
using System.Linq;
using System.Runtime.Serialization;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Media;

using Arction.RenderingDefinitions;
using Arction.RenderingEngine;

using Arction.Wpf.ChartingMVVM.Titles;
using Arction.Wpf.ChartingMVVM.TypeConverters;
using Arction.Wpf.ChartingMVVM.Views.View3D;

using SharpDX;

namespace Arction.Wpf.ChartingMVVM.Axes
{
    /// <summary>
    ///3D axis base class.
    /// </summary>
    [System.Serializable]
    [TypeConverter(typeof(GeneralTypeConverter))]
    [Description("3D axis base class.")]
    public class Axis3DBase : AxisBase
    {
        #region variables

        /// <summary>
        /// Cached render data for this axis. Every field marked NonSerialized is lost when the axis
        /// is serialized and must be rebuilt or re-created afterwards.
        /// </summary>
        [System.NonSerialized]
        internal DrawData m_lastDrawDataMinorLng;
        [System.NonSerialized]
        internal DrawData m_headDrawData;
        [System.NonSerialized]
        internal DrawData m_headLineDrawData;
        [System.NonSerialized]
        internal DrawData m_gridLinesDrawDataMajor;
        [System.NonSerialized]
        internal DrawData m_gridLinesDrawDataMinor;
        /// <summary>
        /// Label draw items for this axis. This is the only list that Construct, OnDeserialized and
        /// yspxo re-create; FreeDrawData leaves it in place.
        /// </summary>
        [System.NonSerialized]
        internal List<BatchTextDrawItem> m_batchTextDrawItems;
        /// <summary>
        /// Selects which view extent (width, height or depth) the coordinate conversions and ray
        /// lookups use. It is set once in the constructor and is serialized.
        /// </summary>
        internal AxisDimension3D m_dimension;
        /// <summary>
        /// Not serialized, and set to null by Dispose.
        /// </summary>
        [System.NonSerialized]
        internal double[] m_arrayTicksMajor;
        [System.NonSerialized]
        internal BatchTextDrawItem m_textDrawItemMinimum;
        [System.NonSerialized]
        internal BatchTextDrawItem m_textDrawItemMaximum;
        [System.NonSerialized]
        internal List<BatchTextDrawItem> m_batchTextDrawItemsMajor;
        [System.NonSerialized]
        internal List<BatchTextDrawItem> m_batchTextDrawItemsMinor;
        [System.NonSerialized]
        internal bool m_bFailedToFindTicks;
        [System.NonSerialized]
        internal double m_dFailedToFindTicksLastMin;

        /// <summary>
        /// Default axis label gap.
        /// </summary>
        internal const float d_fLabelTicksGapDefault3D = 0.5f;
        /// <summary>
        /// Axis alignment
        /// </summary>
        internal AxisAlignment3D m_alignment;
        /// <summary>
        /// 3D axis title.
        /// </summary>
        internal AxisTitle3D m_title;
        /// <summary>
        /// 3D axis units title.
        /// </summary>
        internal AxisTitle3D m_units;
        /// <summary>
        /// Axis reversed
        /// </summary>
        internal bool m_bReversed;

        /// <summary>
        /// 3D axis material.
        /// </summary>
        internal Material3D m_material;
        /// <summary>
        /// Axis nib renderer. 3D.
        /// </summary>
        internal AxisDragNib3D m_axisDragNib;

        /// <summary>
        /// Enable dragging axis to always snap to walls nearest division line.
        /// </summary>
        internal bool m_bMouseDragSnapToDiv;

        /// <summary>
        /// Last picking ray handed to HandleUserInteraction, IsOver or IsOverTickArea. The drag
        /// conversions and IsPositionOver read it back, so it must be current before those run.
        /// </summary>
        [NonSerialized]
        private Ray m_mouseBoundingBoxRay;
        /// <summary>
        /// Hit-test volumes in world space. IsOver tests the two nib boxes first, then the axis
        /// box, then the tick area box, and treats a zero-size axis box as no hit.
        /// </summary>
        [NonSerialized]
        internal BoundingBox m_boundingBoxAxis;
        [NonSerialized]
        internal BoundingBox m_boundingBoxTickOutArea;
        [NonSerialized]
        internal BoundingBox m_boundingBoxNibMin;
        [NonSerialized]
        internal BoundingBox m_boundingBoxNibMax;
        /// <summary>
        /// Pointer position and axis range captured when a drag starts. Every later move is
        /// measured against this snapshot rather than against the range as already changed, so
        /// movements do not add up across events.
        /// </summary>
        [NonSerialized]
        private int m_iMouseDownX;
        [NonSerialized]
        private int m_iMouseDownY;
        [NonSerialized]
        private double m_dMouseDownMinimum;
        [NonSerialized]
        private double m_dMouseDownMaximum;
        [NonSerialized]
        private double m_dMouseDownViewRangeMin;
        [NonSerialized]
        private double m_dMouseDownViewRangeMax;
        /// <summary>
        /// Plane that the mouse-down ray and the current ray are both intersected with to measure
        /// drag movement along the axis. OnDeserialized resets it to a default Plane.
        /// </summary>
        [NonSerialized]
        internal Plane m_planeMousePlane;
        /// <summary>
        /// Distance from the picking ray origin to the last hit point found by IsOver.
        /// </summary>
        [NonSerialized]
        internal float m_fDistanceFromCameraToAxis;

        /// <summary>
        /// Part of the axis under the pointer (nib, line or nothing), written by IsPositionOver.
        /// </summary>
        [NonSerialized]
        internal UserAction3D m_tempActivePart;
        /// <summary>
        /// Current drag mode. It persists between events until both buttons are released or a
        /// ButtonUp arrives.
        /// </summary>
        [NonSerialized]
        internal UserMouseAction m_tempUserMouseAction;

        /// <summary>
        /// Set whenever hover, drag or draw-data state changes, so the next render rebuilds
        /// content. Both flags start true, so the first render measures and builds everything.
        /// </summary>
        [NonSerialized]
        internal bool m_bContentInvalidated = true;
        [NonSerialized]
        internal bool m_bRemeasure = true;

        /// <summary>
        /// User can scale the axis range with the nibs.
        /// </summary>
        internal bool m_bAllowMouseScaling = true;
        /// <summary>
        /// User can scroll the axis range by dragging the axis line.
        /// </summary>
        internal bool m_bAllowMouseScrolling = true;

        #endregion variables

        #region dependency properties

        /// <summary>
        /// This is a dependency property.
        /// </summary>
        public static readonly DependencyProperty CornerAlignmentProperty =
            DependencyProperty.Register("CornerAlignment",
                                        typeof(AxisAlignment3D), typeof(Axis3DBase),
                                        new PropertyMetadata(AxisAlignment3D.Outside, OnCornerAlignmentChanged));

        /// <summary>
        /// 3D axis title dependency property.
        /// </summary>
        public static readonly DependencyProperty TitleProperty =
            DependencyProperty.Register("Title",
                                        typeof(AxisTitle3D), typeof(Axis3DBase),
                                        new PropertyMetadata(null, OnTitleChanged));
        /// <summary>
        /// Axis units dependency property.
        /// </summary>
        public static readonly DependencyProperty UnitsProperty =
            DependencyProperty.Register("Units",
                                        typeof(AxisTitle3D), typeof(Axis3DBase),
                                        new PropertyMetadata(null, OnUnitsChanged));
        /// <summary>
        /// Axis reversed dependency property.
        /// </summary>
        public static readonly DependencyProperty ReversedProperty =
            DependencyProperty.Register("Reversed",
                                        typeof(bool), typeof(Axis3DBase),
                                        new PropertyMetadata(false, OnReversedChanged));
        /// <summary>
        /// 3D axis material dependency property.
        /// </summary>
        public static readonly DependencyProperty MaterialProperty =
            DependencyProperty.Register("Material",
                                        typeof(Material3D), typeof(Axis3DBase),
                                        new PropertyMetadata(null, OnMaterialChanged));
        /// <summary>
        /// Scale nibs dependency property.
        /// </summary>
        public static readonly DependencyProperty ScaleNibsProperty =
            DependencyProperty.Register("ScaleNibs",
                                        typeof(AxisDragNib3D), typeof(Axis3DBase),
                                        new PropertyMetadata(null, OnScaleNibsChanged));
        /// <summary>
        /// Axis allow scaling dependency property.
        /// </summary>
        public static readonly DependencyProperty AllowScalingProperty =
            DependencyProperty.Register("AllowScaling",
                                        typeof(bool), typeof(Axis3DBase),
                                        new PropertyMetadata(true, OnAllowScalingChanged));
        /// <summary>
        /// Axis allow scrolling dependency property.
        /// </summary>
        public static readonly DependencyProperty AllowScrollingProperty =
            DependencyProperty.Register("AllowScrolling",
                                        typeof(bool), typeof(Axis3DBase),
                                        new PropertyMetadata(true, OnAllowScrollingChanged));
        /// <summary>
        /// Axis drag snap to div dependency property.
        /// </summary>
        public static readonly DependencyProperty DragSnapToDivProperty =
            DependencyProperty.Register("DragSnapToDiv",
                                        typeof(bool), typeof(Axis3DBase),
                                        new PropertyMetadata(false, OnDragSnapToDivChanged));
        /// <summary>
        /// Axis label tick gap dependency property.
        /// </summary>
        public static readonly DependencyProperty LabelTicksGapProperty =
            ChartNode.DependencyRegisterShort<double, Axis3DBase>("LabelTicksGap", d_fLabelTicksGapDefault3D,
                                                                  OnLabelTickGapChanged,
                                                                  dcfhk,
                                                                  ValidateLabelTickGapValue);

        /// <summary>
        /// Overrides inherited metadata for this type only: Maximum defaults to 100 and affects
        /// rendering, and AxisThickness defaults to 0.5. Both values match the ones Construct
        /// writes into the backing fields.
        /// </summary>
        static Axis3DBase()
        {
            MaximumProperty.OverrideMetadata(typeof(Axis3DBase),
                new FrameworkPropertyMetadata(100d, FrameworkPropertyMetadataOptions.AffectsRender,
                                              new PropertyChangedCallback(dcffr),
                                              new CoerceValueCallback(new ChartNode.mowsf(dcfhh).Invoke)));
            AxisThicknessProperty.OverrideMetadata(typeof(Axis3DBase),
                new PropertyMetadata(0.5,
                                     new PropertyChangedCallback(dcfga),
                                     new CoerceValueCallback(new ChartNode.mowsf(dcfhj).Invoke)));
        }

        #endregion dependency properties

        #region construction

        /// <summary>
        /// Stores the remeasure flag and dimension before Construct runs, and forces the value type
        /// to Number in both the field and the dependency property.
        /// </summary>
        internal Axis3DBase(Views.View3D.View3DBase owner, bool remeasure,
                            AxisDimension3D dimension)
            : base(owner)
        {
            m_bRemeasure = remeasure;
            m_dimension = dimension;

            m_valueType = AxisValueType.Number;
            this.SetCurrentValue(ValueTypeProperty, m_valueType);

            Construct();
        }

        /// <summary>
        /// Initializes default values and child objects.
        /// </summary>
        protected override void Construct()
        {
            // The base setup runs first, so the overrides below win over any defaults it sets.
            base.Construct();

            // Each default is written into its backing field first and then pushed into the
            // matching dependency property with SetCurrentValue. This keeps GetValue and the
            // fields in agreement without replacing values that come from bindings or styles.
            xmjlz = ExtensionsClass.jdoza(DefaultColors.srgip);
            m_dAxisThickness = 0.5;
            m_alignment = AxisAlignment3D.Outside;
            m_dMinimum = 0;
            m_dMaximum = 100;
            m_dLabelTickGap = 0.5;

            // Child objects are created before the dependency property values are set. Each create
            // call also stores its new object in the matching dependency property.
            _CreateMaterial();
            _CreateTitle();
            _CreateUnits();
            CreateDragNib();

            this.SetCurrentValue(AxisColorProperty, ExtensionsClass.jdozb(xmjlz));
            this.SetCurrentValue(AxisThicknessProperty, m_dAxisThickness);
            this.SetCurrentValue(MinimumProperty, m_dMinimum);
            this.SetCurrentValue(MaximumProperty, m_dMaximum);
            this.SetCurrentValue(LabelTicksGapProperty, m_dLabelTickGap);

            // Created last; the shown code does not let this list be null after construction.
            m_batchTextDrawItems = new List<BatchTextDrawItem>();
        }

        /// <summary>
        /// Dispose managed resources.
        /// </summary>
        /// <param name="disposing"></param>
        protected override void Dispose(bool disposing)
        {
            // Child objects and draw data are disposed only on the managed path (disposing true).
            // The references below are set to null in both cases, so the axis never keeps pointers
            // to released resources.
            if (disposing)
            {
                if (m_title != null) { m_title.Dispose(); }
                if (m_units != null) { m_units.Dispose(); }
                if (m_axisDragNib != null) { m_axisDragNib.Dispose(); }
                if (m_textDrawItemMinimum != null) { m_textDrawItemMinimum.Dispose(); }
                if (m_textDrawItemMaximum != null) { m_textDrawItemMaximum.Dispose(); }
                // The three label item lists are emptied with
                // ExtensionsClass.DisposeAndClearArray, which is applied to each list separately.
                if (m_batchTextDrawItems != null) { ExtensionsClass.DisposeAndClearArray(m_batchTextDrawItems); }
                if (m_batchTextDrawItemsMajor != null) { ExtensionsClass.DisposeAndClearArray(m_batchTextDrawItemsMajor); }
                if (m_batchTextDrawItemsMinor != null) { ExtensionsClass.DisposeAndClearArray(m_batchTextDrawItemsMinor); }
                if (m_material != null) { m_material.Dispose(); }

                ExtensionsClass.jdpbv(m_headLineDrawData);
                ExtensionsClass.jdpbv(m_lastDrawDataMinorLng);
                ExtensionsClass.jdpbv(m_headDrawData);
                ExtensionsClass.jdpbv(m_gridLinesDrawDataMajor);
                ExtensionsClass.jdpbv(m_gridLinesDrawDataMinor);
            }

            m_headLineDrawData = null;
            m_lastDrawDataMinorLng = null;
            m_headDrawData = null;
            m_gridLinesDrawDataMajor = null;
            m_gridLinesDrawDataMinor = null;
            m_arrayTicksMajor = null;
            m_axisDragNib = null;
            m_textDrawItemMinimum = null;
            m_textDrawItemMaximum = null;
            m_batchTextDrawItems = null;
            m_batchTextDrawItemsMajor = null;
            m_batchTextDrawItemsMinor = null;
            m_material = null;

            m_title = null;
            m_units = null;

            // The base class is disposed last, after this class has released its own children.
            base.Dispose(disposing);
        }

        private void _CreateMaterial()
        {
            // The new material is stored in the field before SetCurrentValue. The
            // OnMaterialChanged callback that follows then sees the same instance and returns
            // early without invalidating.
            m_material = new Material3D(this);
            this.SetCurrentValue(MaterialProperty, m_material);
        }

        private void _CreateTitle()
        {
            // Builds the default title: visible, angle 0, centered outside the axis, with its drop
            // shadow turned off but given a 1,1 offset.
            m_title = new AxisTitle3D(this, axisTitleType3D: AxisTitleType3D.Title);
            m_title.m_strTitleText = "3D axis title";
            m_title.m_dAngle = 0;
            ChartTools.xjast(ref m_title.m_colorUI, DefaultColors.AxisTitle3DColor, ref m_title.xmhzk);
            // The shadow color is derived from the title color with CalculateGradient, using the
            // semi-transparent black ColorRD(200,0,0,0) and the value 50.
            var shadowColorRD = m_title.xmhzk.CalculateGradient(new ColorRD(200, 0, 0, 0), 50);
            ChartTools.xjast(ref m_title.m_shadow.m_colorUI, ExtensionsClass.jdozb(shadowColorRD), ref m_title.m_shadow.xmhzk);
            m_title.m_shadow.m_style = TextShadowStyle.Off;
            m_title.m_shadow.m_offset.m_iX = 1;
            m_title.m_shadow.m_offset.m_iY = 1;
            m_title.m_bVisible = true;
            m_title.m_alignment = AxisTitleAlignment3D.OutsideCenter;

            // Each field set above is mirrored into its dependency property in turn, so the
            // property system and the fields start out equal.
            m_title.SetCurrentValue(AxisTitle3D.TextProperty, m_title.m_strTitleText);
            m_title.SetCurrentValue(AxisTitle3D.AngleProperty, m_title.m_dAngle);
            m_title.SetCurrentValue(AxisTitle3D.ColorProperty, m_title.m_colorUI);
            m_title.m_shadow.SetCurrentValue(TextShadow.DropColorProperty, m_title.m_shadow.m_colorUI);
            m_title.m_shadow.SetCurrentValue(TextShadow.StyleProperty, m_title.m_shadow.m_style);
            m_title.m_shadow.m_offset.SetCurrentValue(PointIntXY.XProperty, m_title.m_shadow.m_offset.m_iX);
            m_title.m_shadow.m_offset.SetCurrentValue(PointIntXY.YProperty, m_title.m_shadow.m_offset.m_iY);
            m_title.SetCurrentValue(AxisTitle3D.VisibleProperty, m_title.m_bVisible);
            m_title.SetCurrentValue(AxisTitle3D.AlignmentProperty, m_title.m_alignment);
            this.SetCurrentValue(TitleProperty, m_title);
        }

        private void _CreateUnits()
        {
            // The units title starts hidden, 8 world units from the axis and aligned to the
            // outside end, with its shadow off.
            m_units = new AxisTitle3D(this, axisTitleType3D: AxisTitleType3D.Units);
            m_units.m_bVisible = false;
            m_units.m_dAngle = 0;
            m_units.m_dDistanceToAxis = 8d;
            m_units.m_strTitleText = "Units";
            m_units.m_alignment = AxisTitleAlignment3D.OutsideEnd;
            ChartTools.xjast(ref m_units.m_colorUI, DefaultColors.AxisUnitsTitle3DColor, ref m_units.xmhzk);
            m_units.m_shadow.m_style = TextShadowStyle.Off;

            m_units.SetCurrentValue(AxisTitle3D.VisibleProperty, m_units.m_bVisible);
            m_units.SetCurrentValue(AxisTitle3D.AngleProperty, m_units.m_dAngle);
            m_units.SetCurrentValue(AxisTitle3D.DistanceToAxisProperty, m_units.m_dDistanceToAxis);
            m_units.SetCurrentValue(AxisTitle3D.TextProperty, m_units.m_strTitleText);
            m_units.SetCurrentValue(AxisTitle3D.AlignmentProperty, m_units.m_alignment);
            m_units.SetCurrentValue(AxisTitle3D.ColorProperty, m_units.m_colorUI);
            m_units.m_shadow.SetCurrentValue(TextShadow.StyleProperty, m_units.m_shadow.m_style);
            this.SetCurrentValue(UnitsProperty, m_units);
        }

        /// <summary>
        /// Instantiate AxisTickstyle objects.
        /// </summary>
        protected override void CreateMajorTickStyle()
        {
            // Major ticks are black, 2 long and aligned Far; minor ticks below are dark gray, 1
            // long and also aligned Far.
            base.CreateMajorTickStyle();

            ChartTools.xjast(ref m_majorTickStyle.m_colorUI, Colors.Black, ref m_majorTickStyle.xmhzk);
            m_majorTickStyle.m_iLineLength = 2;
            m_majorTickStyle.m_enumAlignment = Alignment.Far;

            m_majorTickStyle.SetCurrentValue(AxisTickStyle.ColorProperty, m_majorTickStyle.m_colorUI);
            m_majorTickStyle.SetCurrentValue(AxisTickStyle.LineLengthProperty, m_majorTickStyle.m_iLineLength);
            m_majorTickStyle.SetCurrentValue(AxisTickStyle.AlignmentProperty, m_majorTickStyle.m_enumAlignment);
        }

        /// <summary>
        /// Instantiate AxisTickstyle objects.
        /// </summary>
        protected override void CreateMinorTickStyle()
        {
            base.CreateMinorTickStyle();

            ChartTools.xjast(ref m_minorTickStyle.m_colorUI, Colors.DarkGray, ref m_minorTickStyle.xmhzk);
            m_minorTickStyle.m_iLineLength = 1;
            m_minorTickStyle.m_enumAlignment = Alignment.Far;

            m_minorTickStyle.SetCurrentValue(AxisTickStyle.ColorProperty, m_minorTickStyle.m_colorUI);
            m_minorTickStyle.SetCurrentValue(AxisTickStyle.LineLengthProperty, m_minorTickStyle.m_iLineLength);
            m_minorTickStyle.SetCurrentValue(AxisTickStyle.AlignmentProperty, m_minorTickStyle.m_enumAlignment);
        }

        /// <summary>
        /// Instantiate grid options objects.
        /// </summary>
        protected override void CreateMajorGrid()
        {
            // The major grid is solid and visible, using the default grid color at one quarter of
            // its alpha. For an alpha of 255, integer division gives 63.
            base.CreateMajorGrid();

            m_majorGrid.m_bVisible = true;
            m_majorGrid.m_enumPattern = LinePattern.Solid;
            var gridColorRD = ColorRD.FromArgb(DefaultColors.GridColor.A / 4, (int)DefaultColors.GridColor.R, (int)DefaultColors.GridColor.G, (int)DefaultColors.GridColor.B);
            System.Windows.Media.Color gridColor = ExtensionsClass.jdozb(gridColorRD);
            ChartTools.xjast(ref m_majorGrid.m_colorUI, gridColor, ref m_majorGrid.xmhzk);

            m_majorGrid.SetCurrentValue(GridOptions.VisibleProperty, m_majorGrid.m_bVisible);
            m_majorGrid.SetCurrentValue(GridOptions.PatternProperty, m_majorGrid.m_enumPattern);
            m_majorGrid.SetCurrentValue(GridOptions.ColorProperty, m_majorGrid.m_colorUI);
        }

        /// <summary>
        /// Instantiate grid options objects.
        /// </summary>
        protected override void CreateMinorGrid()
        {
            base.CreateMinorGrid();

            // The minor grid uses one eighth of the default grid alpha, which is 31 for an alpha
            // of 255. This makes it fainter than the major grid.
            m_minorGrid.m_bVisible = true;
            m_minorGrid.m_enumPattern = LinePattern.Solid;
            System.Windows.Media.Color gridColor = (System.Windows.Media.Color)ColorRD.FromArgb(DefaultColors.GridColor.A / 8, (int)DefaultColors.GridColor.R, (int)DefaultColors.GridColor.G, (int)DefaultColors.GridColor.B);
            ChartTools.xjast(ref m_minorGrid.m_colorUI, gridColor, ref m_minorGrid.xmhzk);

            m_minorGrid.SetCurrentValue(GridOptions.VisibleProperty, m_minorGrid.m_bVisible);
            m_minorGrid.SetCurrentValue(GridOptions.ColorProperty, m_minorGrid.m_colorUI);
            m_minorGrid.SetCurrentValue(GridOptions.PatternProperty, m_minorGrid.m_enumPattern);
        }

        /// <summary>
        /// Create drag nib object.
        /// </summary>
        protected void CreateDragNib()
        {
            // The new nib object is stored in the field before SetCurrentValue, so
            // OnScaleNibsChanged sees no change and returns early.
            m_axisDragNib = new AxisDragNib3D(this);
            this.SetCurrentValue(ScaleNibsProperty, m_axisDragNib);
        }

        /// <summary>
        /// Releases all cached geometry and per-render label items but keeps the title, units,
        /// material, nibs and m_batchTextDrawItems. It then marks the content invalidated so the
        /// next render rebuilds them.
        /// </summary>
        internal override void FreeDrawData()
        {
            base.FreeDrawData();

            ExtensionsClass.jdpbv(m_headLineDrawData);
            ExtensionsClass.jdpbv(m_lastDrawDataMinorLng);
            ExtensionsClass.jdpbv(m_headDrawData);
            // The grid line data goes through DrawData.DisposeAndNull, while the head and minor
            // data above go through ExtensionsClass.jdpbv and are set to null by hand below.
            DrawData.DisposeAndNull(ref m_gridLinesDrawDataMinor);
            DrawData.DisposeAndNull(ref m_gridLinesDrawDataMajor);
            if (m_textDrawItemMinimum != null) { m_textDrawItemMinimum.Dispose(); }
            if (m_textDrawItemMaximum != null) { m_textDrawItemMaximum.Dispose(); }
            if (m_batchTextDrawItemsMajor != null) { ExtensionsClass.DisposeAndClearArray(m_batchTextDrawItemsMajor); }
            if (m_batchTextDrawItemsMinor != null) { ExtensionsClass.DisposeAndClearArray(m_batchTextDrawItemsMinor); }

            m_headLineDrawData = null;
            m_lastDrawDataMinorLng = null;
            m_headDrawData = null;
            m_textDrawItemMinimum = null;
            m_batchTextDrawItemsMajor = null;
            m_textDrawItemMaximum = null;
            m_batchTextDrawItemsMinor = null;
            m_bContentInvalidated = true;
        }

        #region Serialize
        /// <summary>
        /// Runs after deserialization because constructors and Construct are not run then. Every
        /// NonSerialized field would otherwise hold its default value, and m_batchTextDrawItems
        /// would be null.
        /// </summary>
        [OnDeserialized]
        protected void OnDeserialized(StreamingContext context)
        {
            //Restore unserializable fields.

            m_planeMousePlane = new Plane();
            m_tempActivePart = UserAction3D.Nothing;

            m_tempUserMouseAction = UserMouseAction.NoChangeOnAxis;

            // Forces a full remeasure and rebuild on the first render after loading.
            m_bRemeasure = true;
            m_bContentInvalidated = true;
            m_batchTextDrawItems = new List<BatchTextDrawItem>(); //new after deserialization!
        }
        #endregion

        /// <summary>
        /// Stores the new title and, if it is not null, attaches it to this axis with yspxo. A null
        /// title is kept as null; no default title is re-created.
        /// </summary>
        private void SetTitle(AxisTitle3D title)
        {
            m_title = title;
            if (m_title != null)
            {
                m_title.yspxo(this);
            }
        }

        private void SetUnits(AxisTitle3D units)
        {
            m_units = units;
            if (m_units != null)
            {
                m_units.yspxo(this);
            }
        }

        /// <summary>
        /// Unlike the title and units, a null material is replaced with a fresh default.
        /// _CreateMaterial writes that default back into the Material property, so reading Material
        /// never returns null afterwards.
        /// </summary>
        private void SetMaterial(Material3D material)
        {
            m_material = material;
            if (m_material != null)
            {
                m_material.yspxo(this);
            }
            else
            {
                _CreateMaterial();
            }
        }

        /// <summary>
        /// A null nib object is also replaced with a default from CreateDragNib, which writes it
        /// back into ScaleNibs.
        /// </summary>
        private void SetScaleNibs(AxisDragNib3D nibs)
        {
            m_axisDragNib = nibs;
            if (m_axisDragNib != null)
            {
                m_axisDragNib.yspxo(this);
            }
            else
            {
                CreateDragNib();
            }
        }

        #endregion construction

        #region helper functions

        /// <summary>
        /// Returns the axis value in the specified world coordinate.
        /// </summary>
        /// <param name="_value">World coordinate.</param>
        /// <param name="_dimensionLength">Length of the dimension.</param>
        /// <returns>Axis value in the specified world coordinate.</returns>
        internal double CoordToValue(double _value, double _dimensionLength)
        {
            // Linear case: value = minimum + (length/2 ± coord) × range/length. The world axis
            // runs from -length/2 to +length/2. For example, with range 0..100 and length 200,
            // coordinate 0 gives 50 and -100 gives 0. When Reversed is set, -100 gives 100.
            double dValue = 0;
            if (m_scaleType == AxisScaleType.Linear)
            {
                double dRange = m_dMaximum - m_dMinimum;
                // If the length is zero, the scale stays 0 and every coordinate maps to the
                // minimum.
                if (_dimensionLength != 0)
                {
                    dValue = dRange / _dimensionLength;
                }

                if (m_bReversed == true)
                {
                    return m_dMinimum + ((_dimensionLength / 2) - _value) * dValue;
                }
                else
                {
                    return m_dMinimum + ((_dimensionLength / 2) + _value) * dValue;
                }
            }
            else //logarithmic
            {
                return LogCoordToValue(_value, _dimensionLength);
            }
        }

        /// <summary>
        /// Returns axis value of the given world coordinate.
        /// </summary>
        /// <param name="coord">World coordinate.</param>
        /// <returns>Returns axis value of the given world coordinate.</returns>
        public double World3DCoordToValue(float coord)
        {
            // Returns NaN if the owner view is not a View3D, its dimensions are not set, or the
            // axis dimension matches none of X, Y or Z. Otherwise it converts against the matching
            // view extent.
            if (m_view3D as View3D == null)
            {
                return double.NaN;
            }
            var view = m_view3D as View3D;
            if (view.m_dimensions == null)
            {
                return double.NaN;
            }
            if (m_dimension == AxisDimension3D.X)
            {
                return CoordToValue(coord, view.m_dimensions.m_dWidth);
            }
            else if (m_dimension == AxisDimension3D.Y)
            {
                return CoordToValue(coord, view.m_dimensions.m_dHeight);
            }
            else if (m_dimension == AxisDimension3D.Z)
            {
                return CoordToValue(coord, view.m_dimensions.m_dDepth);
            }
            return double.NaN;
        }

        /// <summary>
        /// Returns the world 3D coordinate in the specified axis value.
        /// </summary>
        /// <param name="value">Axis value in the axis range.</param>
        /// <returns>World coordinate in the specified axis value.</returns>
        public float ValueTo3DWorldCoord(double value)
        {
            // Inverse of World3DCoordToValue, with the same NaN results when the view, its
            // dimensions or the axis dimension cannot be resolved.
            if (m_view3D as View3D == null)
            {
                return float.NaN;
            }
            var view = m_view3D as View3D;
            if (view.m_dimensions == null)
            {
                return float.NaN;
            }
            if (m_dimension == AxisDimension3D.X)
            {
                return ValueToCoord(value, view.m_dimensions.m_dWidth);
            }
            else if (m_dimension == AxisDimension3D.Y)
            {
                return ValueToCoord(value, view.m_dimensions.m_dHeight);
            }
            else if (m_dimension == AxisDimension3D.Z)
            {
                return ValueToCoord(value, view.m_dimensions.m_dDepth);
            }
            return float.NaN;
        }

        private double LogCoordToValue(double _value, double _dimensionLength)
        {
            // The log position starts from SafeLogE of the minimum and spans the nice range
            // (m_dNiceMaximum - m_dNiceMinimum) across the whole length. The result is raised back
            // with Math.Pow using m_dLogBase.
            double dTestMin = SafeLogE(m_dMinimum);
            double dTestMax = m_dNiceMaximum - m_dNiceMinimum;
            if (m_bReversed == true)
            {
                double dTestValue = dTestMin + (dTestMax * ((_dimensionLength / 2) - _value) / _dimensionLength);
                return Math.Pow(m_dLogBase, dTestValue);
            }
            else
            {
                double dTestValue = dTestMin + (dTestMax * ((_dimensionLength / 2) + _value) / _dimensionLength);
                return Math.Pow(m_dLogBase, dTestValue);
            }
        }

        internal float ValueToCoord(double _value, double _dimensionLength)
        {
            // Linear case: coord = -length/2 + (value - minimum) × length/range. For example, with
            // range 0..100 and length 200, value 25 gives -50. When Reversed is set, the sign of
            // the result flips and value 25 gives 50. A zero range gives scale 0, so every value
            // maps to the start of the axis.
            double dValue = 0;
            if (m_scaleType == AxisScaleType.Linear)
            {
                if (m_dMaximum - m_dMinimum != 0)
                {
                    dValue = _dimensionLength / (m_dMaximum - m_dMinimum);
                }

                if (m_bReversed == true)
                {
                    return (float)((_dimensionLength / 2) - ((_value - m_dMinimum) * dValue));
                }
                else
                {
                    return (float)(-(_dimensionLength / 2) + ((_value - m_dMinimum) * dValue));
                }
            }
            else
            {
                return LogValueToCoord(_value, (float)_dimensionLength);
            }
        }

        internal void ValuesToCoords(double[] _arrayValues, double _dimensionLength, ref float[] _arrayOutCoords)
        {
            // An empty or null input sets the output to null. The output array is reused when its
            // length already matches, so callers can pass the same buffer each frame.
            if (_arrayValues == null || _arrayValues.Length < 1)
            {
                _arrayOutCoords = null;
                return;
            }

            if (_arrayOutCoords == null || _arrayOutCoords.Length != _arrayValues.Length)
            {
                _arrayOutCoords = new float[_arrayValues.Length];
            }
            if (m_scaleType == AxisScaleType.Linear)
            {
                double dValue = 0;
                double dDimLen = (double)_dimensionLength;
                if (m_dMaximum - m_dMinimum != 0)
                {
                    dValue = (dDimLen / (m_dMaximum - m_dMinimum));
                }
                // Reversed is handled by negating both the length and the scale. Dividing the
                // length by -2 then gives a start of -length/2 normally, or +length/2 when
                // reversed, so one loop formula covers both cases. For example, with length 200
                // reversed, the start is 100, the scale is -2, and value 25 gives 50.
                if (m_bReversed == true)
                {
                    dDimLen = -dDimLen;
                    dValue = -dValue;
                }

                dDimLen = dDimLen / -2;
                double dMinimum = m_dMinimum;
                for (int i = 0; i < _arrayValues.Length; i++)
                {
                    _arrayOutCoords[i] = (float)(dDimLen + ((_arrayValues[i] - dMinimum) * dValue));
                }
            }
            else
            {
                for (int i = 0; i < _arrayValues.Length; i++)
                {
                    _arrayOutCoords[i] = LogValueToCoord(_arrayValues[i], (float)_dimensionLength);
                }
            }
        }

        /// <summary>
        /// Converts a 2D grid of surface values into coordinates along this axis, using the same
        /// sign trick as ValuesToCoords. The output array is reused when both of its dimensions
        /// match.
        /// </summary>
        internal void SurfacePointsToCoords(SurfacePoint[,] _arraySurfacePoints, double _dimensionLength, ref float[,] _arrayOutCoords)
        {
            //MakeLocalCopyForMultiThread
            var l1_value = new
            {
                _arraySurfacePoints = _arraySurfacePoints
            };

            if (l1_value._arraySurfacePoints == null || l1_value._arraySurfacePoints.Length < 1)
            {
                _arrayOutCoords = null;
                return;
            }

            int iDim0Len = l1_value._arraySurfacePoints.GetLength(0);
            int iDim1Len = l1_value._arraySurfacePoints.GetLength(1);
            if (_arrayOutCoords == null || _arrayOutCoords.GetLength(0) != iDim0Len || _arrayOutCoords.GetLength(1) != iDim1Len)
            {
                _arrayOutCoords = new float[iDim0Len, iDim1Len];
            }

            float[,] _arrayOutCoords2 = _arrayOutCoords;
            if (m_scaleType == AxisScaleType.Linear)
            {
                double value = 0;
                if (m_dMaximum - m_dMinimum != 0)
                {
                    value = (_dimensionLength / (m_dMaximum - m_dMinimum));
                }
                if (m_bReversed == true)
                {
                    _dimensionLength = -_dimensionLength;
                    value = -value;
                }

                float fHalfDim = (float)-(_dimensionLength / 2);
                double dMinimu = m_dMinimum;
                // The parallel loop runs over the shorter or equal dimension and the serial inner
                // loop over the longer one. For example, a 10×1000 grid gives 10 parallel tasks of
                // 1000 points each. Each task writes whole rows or columns, so no two tasks write
                // the same cell.
                if (iDim0Len <= iDim1Len)
                {
                    //More op per loop
                    Parallel.For(0, iDim0Len,
                       (i) =>
                    {
                        for (int j = 0; j < iDim1Len; j++)
                        {
                            _arrayOutCoords2[i, j] = (float)(((l1_value._arraySurfacePoints[i, j].Value - dMinimu) * value)) + fHalfDim;
                        }
                    });
                }
                else
                {
                    Parallel.For(0, iDim1Len,
                        (j) =>
                    {
                        for (int i = 0; i < iDim0Len; i++)
                        {
                            _arrayOutCoords2[i, j] = (float)(((l1_value._arraySurfacePoints[i, j].Value - dMinimu) * value)) + fHalfDim;
                        }
                    });
                }
            }
            else
            {
                // The logarithmic case runs serially over every cell with LogValueToCoord.
                for (int i = 0; i < iDim0Len; i++)
                {
                    for (int j = 0; j < iDim1Len; j++)
                    {
                        _arrayOutCoords2[i, j] = LogValueToCoord(l1_value._arraySurfacePoints[i, j].Value, (float)_dimensionLength);
                    }
                }
            }
        }

        /// <summary>
        /// Places a value by its SafeLogE position within the nice range, which is held in log
        /// space. For example, with nice range 0..2 and length 200, a value whose SafeLogE is 1
        /// lands at coordinate 0. Negative values are first raised to 0.
        /// </summary>
        internal float LogValueToCoord(double _value, double _dimensionLength)
        {

            float fCoord = 0;
            if (_value < 0)
            {
                _value = 0;
            }
            if (m_bReversed == true)
            {
                fCoord = (float)((_dimensionLength / 2) - (((SafeLogE(_value) - m_dNiceMinimum) * _dimensionLength) / (m_dNiceMaximum - m_dNiceMinimum)));
            }
            else
            {
                fCoord = (float)(-(_dimensionLength / 2) + (((SafeLogE(_value) - m_dNiceMinimum) * _dimensionLength) / (m_dNiceMaximum - m_dNiceMinimum)));
            }

            return fCoord;
        }

        /// <summary>
        /// Gets the label text of the axis maximum value.
        /// </summary>
        /// <returns>Maximum value as text</returns>
        internal string GetMaximumValueText()
        {
            // Builds the text of the axis maximum for the tick-count estimate in GetTickValues.
            // The format depends on the value type, and the initial assignment covers value types
            // not matched below.
            string _MinimumText = m_dMaximum.ToString(ryehn.relyo(83943));
            if (m_valueType == AxisValueType.Number)
            {
                _MinimumText = m_dMaximum.ToString(ryehn.relyo(83943));
            }
            else if (m_valueType == AxisValueType.Time)
            {
                // Time values are treated as seconds and turned into a DateTime from the TimeSpan
                // ticks. The format string comes from AxisBase.dcfez applied to the range width.
                string strTimeSpanFormat = AxisBase.dcfez(m_dMaximum - m_dMinimum);
                if (m_dMaximum >= 0)
                {
                    DateTime dtMaximum = DateTime.MaxValue;
                    try
                    {
                        TimeSpan ts = TimeSpan.FromSeconds(m_dMaximum);
                        dtMaximum = new DateTime(ts.Ticks);

                    }
                    catch { }
                    _MinimumText = dtMaximum.ToString(strTimeSpanFormat);
                }
                else
                {
                    // Negative maxima are formatted from their absolute value with a prefix string
                    // put in front.
                    DateTime dtMaximum = DateTime.MaxValue;
                    try
                    {
                        TimeSpan ts = TimeSpan.FromSeconds(-m_dMaximum);
                        dtMaximum = new DateTime(ts.Ticks);
                    }
                    catch { }
                    _MinimumText = ryehn.relyo(83938) + dtMaximum.ToString(strTimeSpanFormat);
                }
            }
            else if (m_valueType == AxisValueType.DateTime)
            {
                // DateTime values are offset by the date origin. Each of year, month and day adds
                // (origin - 1), so an origin of 1/1/1 adds nothing. If an addition throws, the
                // last date that was assigned is the one formatted.
                string strDateTimeFormat = AxisBase.dcfez(m_dMaximum - m_dMinimum);
                if (m_dMaximum >= 0)
                {
                    DateTime _dtMaximumDate = DateTime.MaxValue;
                    try
                    {
                        TimeSpan ts = TimeSpan.FromSeconds(m_dMaximum);
                        _dtMaximumDate = new DateTime(ts.Ticks);
                        if ((m_iDateOriginYears - 1) != 0)
                        {
                            _dtMaximumDate = _dtMaximumDate.AddYears(m_iDateOriginYears - 1);
                        }

                        if ((m_iDateOriginMonths - 1) != 0)
                        {
                            _dtMaximumDate = _dtMaximumDate.AddMonths(m_iDateOriginMonths - 1);
                        }

                        if ((m_iDateOriginDay - 1) != 0)
                        {
                            _dtMaximumDate = _dtMaximumDate.AddDays(m_iDateOriginDay - 1);
                        }
                    }
                    catch { }//ArgumentOutOfRangeException
                    _MinimumText = _dtMaximumDate.ToString(strDateTimeFormat);
                }
                else
                {
                    DateTime _dtMaximumDate = DateTime.MaxValue;
                    try
                    {
                        TimeSpan ts = TimeSpan.FromSeconds(-m_dMaximum);
                        _dtMaximumDate = new DateTime(ts.Ticks);
                        if ((m_iDateOriginYears - 1) != 0)
                        {
                            _dtMaximumDate = _dtMaximumDate.AddYears(m_iDateOriginYears - 1);
                        }

                        if ((m_iDateOriginMonths - 1) != 0)
                        {
                            _dtMaximumDate = _dtMaximumDate.AddMonths(m_iDateOriginMonths - 1);
                        }

                        if ((m_iDateOriginDay - 1) != 0)
                        {
                            _dtMaximumDate = _dtMaximumDate.AddDays(m_iDateOriginDay - 1);
                        }
                    }
                    catch { }
                    _MinimumText = ryehn.relyo(83938) + _dtMaximumDate.ToString(strDateTimeFormat);
                }
            }
            else
            {
                // The remaining value types are formatted per dimension: FormatAxisValue for X and
                // Z, and the plain numeric format for Y.
                if (m_dimension == AxisDimension3D.X)
                {
                    _MinimumText = FormatAxisValue(m_dMaximum, "", ryehn.relyo(83936), true);
                }
                else if (m_dimension == AxisDimension3D.Y)
                {
                    _MinimumText = m_dMaximum.ToString(ryehn.relyo(83943));
                }
                else if (m_dimension == AxisDimension3D.Z)
                {
                    _MinimumText = FormatAxisValue(m_dMaximum, "", ryehn.relyo(83936), true);
                }
            }

            return _MinimumText;
        }

        /// <summary>
        /// Returns tick values of the axis between the given screen points.
        /// </summary>
        /// <param name="pntMinim">Screen point of the axis minimum.</param>
        /// <param name="pntMaxim">Screen point of the axis maximum.</param>
        /// <param name="request">Result message.</param>
        /// <returns>Axis values.</returns>
        internal double[] GetTickValues(SharpDX.Vector2 pntMinim, SharpDX.Vector2 pntMaxim, out string request)
        {
            //Calculate max divisions from drawable width/height and font size
            //Determine what a sensible round number (i.e. the answer will be sensible) of divisions is the maximum number of divisions
            //Round down the number of divisions to something sensible

            int divisions = 1;

            // Measures the maximum value's text in the labels font. That size acts as the typical
            // label footprint that decides how many divisions fit.
            string strTexTheight = GetMaximumValueText();
            Arction.RenderingDefinitions.RectangleRD rdLabelText3D = xmhzi.rdxnq(strTexTheight, m_labelsFont);

            double divMagnitude = CalculateDivMagnitude(pntMinim, pntMaxim, out divisions, rdLabelText3D);
            // A NaN magnitude produces a null tick array, with the reason written to request.
            if (double.IsNaN(divMagnitude))
            {
                request = ryehn.relyo(83948);
                return null;
            }

            double minDisplay = m_dMinimum;
            double maxDisplay = m_dMaximum;

            return dcfev(divMagnitude, minDisplay, maxDisplay, out request);
        }

        /// <summary>
        /// Gets division magnitude and the number of divisions that fit between the given points.
        /// </summary>
        internal double CalculateDivMagnitude(SharpDX.Vector2 pntMinim, SharpDX.Vector2 pntMaxim, out int _divCount, RectangleRD rdTextSize)
        {
            // The available length is the pixel distance between the two projected endpoints,
            // capped by both xmhzi.rdxkb and xmhzi.rdxkc.
            int divisions;
            float fPos = (pntMinim - pntMaxim).Length();
            if (xmhzi.rdxkb < fPos)
            {
                fPos = xmhzi.rdxkb;
            }
            if (xmhzi.rdxkc < fPos)
            {
                fPos = xmhzi.rdxkc;
            }

            // The label footprint along the axis direction, at the current label angle, is raised
            // to at least the text width and height. This keeps rotated labels from packing too
            // tightly.
            float largestDim = ryedc.rhdlm(rdTextSize, m_dLabelsAngle, pntMinim - pntMaxim);
            if (largestDim < rdTextSize.Width)
            {
                largestDim = rdTextSize.Width;
            }
            if (largestDim < rdTextSize.Height)
            {
                largestDim = rdTextSize.Height;
            }


            // The division count is the length divided by the footprint grown by the spacing
            // percent. For example, 400 px with a 40 px footprint and 25 % spacing gives 400 / 50
            // = 8 divisions, so the range 0..100 gets a magnitude of 12.5.
            divisions = (int)(fPos / (largestDim * (100 + m_dAutoDivSpacePercent) / 100));

            double divMagnitude;
            // Zero or one division uses the whole range as the magnitude. The absolute value is
            // then kept at or above cdMinRange, so a zero or tiny range cannot give a zero step.
            if (divisions <= 1)
            {
                divMagnitude = m_dMaximum - m_dMinimum;
            }
            else
            {
                divMagnitude = (m_dMaximum - m_dMinimum) / divisions;
            }

            divMagnitude = Math.Max(Math.Abs(divMagnitude), cdMinRange);

            _divCount = divisions;

            // When the maximum falls on a division boundary (remainder below m_cdDIT), one more
            // division is counted. For example, 100 % 12.5 = 0, so the count becomes 9.
            if ((m_dMaximum % divMagnitude) < m_cdDIT)
            {
                _divCount = _divCount + 1;
            }

            return divMagnitude;
        }
        #endregion helper functions

        #region user interaction

        /// <summary>
        /// Collects the walls of the owning View3D whose spcct or spccu result is this axis.
        /// Returns null when the axis has no view, and an empty list when no wall matches.
        /// </summary>
        public List<WallBase> GetGridWalls()
        {
            if (m_view3D == null)
            {
                return null;
            }
            List<WallBase> gridWalls = new List<WallBase>();

            var v3DT = (m_view3D as View3D);
            foreach (var wall in v3DT.m_listWalls)
            {
                if (wall.spcct() == this)
                {
                    gridWalls.Add(wall);
                }
                else if (wall.spccu() == this)
                {
                    gridWalls.Add(wall);
                }
            }
            return gridWalls;
        }

        /// <summary>
        /// Handles mouse interaction with the axis: scaling from the nibs and scrolling from the axis line.
        /// </summary>
        internal bool HandleUserInteraction(UserInteractiveDeviceEventArgs args,
                            UserInteractiveDeviceEventType deviceEventType,
                            Ray mouseBoundingBoxRay, ryeax originViewId)
        {
            // The previous hover part, drag mode and interaction state are saved so the end of the
            // method can report whether anything changed.
            m_mouseBoundingBoxRay = mouseBoundingBoxRay;
            var tempActivePart = m_tempActivePart;
            var tempAxisActive = m_tempUserMouseAction;
            var oldMouseInteractionState = m_xMouseInteractionState;

            // The base handler runs before any early return, so it sees every event even when the
            // view cannot be resolved.
            base.yspxp(args, deviceEventType, ryeax.wrncf, true, false, false);

            if (xmhzi.rdxix == null)
            {
                return false;
            }
            var view3D = xmhzi.rdxix;

            bool bMouseLeftDown = args.IsButtonPressed(UserInteractiveDeviceButton.Primary);
            bool bMouseRightDown = args.IsButtonPressed(UserInteractiveDeviceButton.Secondary);
            // A primary button press over a nib, with scaling allowed, starts a drag of that range
            // end. The pointer position, range and nice range are stored, and the method returns
            // at once with no other state change.
            if (m_tempActivePart == UserAction3D.OverAxisMin && m_bAllowMouseScaling)
            {
                if ((deviceEventType == UserInteractiveDeviceEventType.ButtonDown) &&
                    bMouseLeftDown == true)
                {//Start drag (min) - resize range minimum
                    m_tempUserMouseAction = UserMouseAction.DragMinimum;

                    m_iMouseDownX = m_iMouseX;
                    m_iMouseDownY = m_iMouseY;
                    m_dMouseDownMinimum = m_dMinimum;
                    m_dMouseDownMaximum = m_dMaximum;
                    m_dMouseDownViewRangeMin = m_dNiceMinimum;
                    m_dMouseDownViewRangeMax = m_dNiceMaximum;

                    return true;
                }
            }
            else if (m_tempActivePart == UserAction3D.OverAxisMax && m_bAllowMouseScaling)
            {
                if ((deviceEventType == UserInteractiveDeviceEventType.ButtonDown) &&
                    bMouseLeftDown == true)
                {//Start drag (max) - resize range maximum
                    m_tempUserMouseAction = UserMouseAction.DragMaximum;

                    m_iMouseDownX = m_iMouseX;
                    m_iMouseDownY = m_iMouseY;
                    m_dMouseDownMinimum = m_dMinimum;
                    m_dMouseDownMaximum = m_dMaximum;
                    m_dMouseDownViewRangeMin = m_dNiceMinimum;
                    m_dMouseDownViewRangeMax = m_dNiceMaximum;

                    return true;
                }
            }

            // While dragging the minimum on a linear axis, the range change is the value under the
            // current ray minus the value under the mouse-down point. Both values are computed
            // against the range at mouse down, and the difference is negated when the nib is
            // reversed.
            if (m_tempUserMouseAction == UserMouseAction.DragMinimum)
            { // resize (min end)
                m_xMouseInteractionState = UserInteractiveObject.InteractionState.Drag;

                if (m_scaleType == AxisScaleType.Linear)
                {
                    double valueDown, valueMove;
                    if (GetDragValues(ref m_mouseBoundingBoxRay, view3D, out valueDown, out valueMove))
                    {
                        double valueDiff = 0;
                        if (m_axisDragNib.m_bReversed == true)
                        {
                            valueDiff = valueDown - valueMove;
                        }
                        else
                        {
                            valueDiff = valueMove - valueDown;
                        }

                        // With snapping on, the new minimum is rounded to the nearest multiple of
                        // the major division magnitude. For example, a down-minimum of 0 moved by
                        // 12.3 with magnitude 10 becomes 10. The value is applied only if it
                        // differs from the current minimum and stays below the maximum.
                        if (m_bMouseDragSnapToDiv)
                        {
                            double dNewMin = ChartTools.RoundToNearestInterval(m_dMouseDownMinimum + valueDiff, m_dMajorDivMagnitude);

                            if (dNewMin != m_dMinimum && dNewMin < m_dMaximum)
                            {
                                SetMinimum(dNewMin);
                            }
                        }
                        else
                        {
                            double dNewMin = m_dMouseDownMinimum + valueDiff;
                            if (dNewMin != m_dMinimum && dNewMin < m_dMaximum)
                            {
                                SetMinimum(dNewMin);
                            }
                        }
                    }
                }
                else
                {//log

                    // On a logarithmic axis the new minimum comes straight from GetLogDragValue.
                    // With snapping on, it is passed through ChartTools.xjara with the log base.
                    double minw = GetLogDragValue(view3D, mouseBoundingBoxRay, m_dMouseDownMinimum);
                    double dNewMin = minw;
                    if (m_bMouseDragSnapToDiv)
                    {
                        dNewMin = ChartTools.xjara(minw, m_dLogBase);
                    }

                    bool bNoSet = false;
                    // Values below m_dZeroLogClamp are clamped to it. If the minimum already sits
                    // at or below the clamp, nothing is set, which stops repeated identical
                    // updates while the pointer is held past the start.
                    if (dNewMin < m_dZeroLogClamp)
                    {
                        dNewMin = m_dZeroLogClamp;
                        if (m_dMinimum <= m_dZeroLogClamp)
                        {
                            bNoSet = true;
                        }
                    }
                    if (!bNoSet)
                    {
                        if (dNewMin != m_dMinimum && dNewMin < m_dMaximum)
                        {
                            SetMinimum(dNewMin);
                        }
                    }
                }
            }
            else if (m_tempUserMouseAction == UserMouseAction.DragMaximum)
            { // resize (max end)
                // The maximum end follows the same rules, except that the new value must stay
                // above the minimum. The logarithmic branch applies no lower clamp.
                m_xMouseInteractionState = UserInteractiveObject.InteractionState.Drag;

                if (m_scaleType == AxisScaleType.Linear)
                {
                    double valueDown, valueMove;
                    if (GetDragValues(ref m_mouseBoundingBoxRay, view3D, out valueDown, out valueMove))
                    {
                        double valueDiff = 0;
                        if (m_axisDragNib.m_bReversed == true)
                        {
                            valueDiff = valueDown - valueMove;
                        }
                        else
                        {
                            valueDiff = valueMove - valueDown;
                        }

                        if (m_bMouseDragSnapToDiv)
                        {
                            double dNewMax = ChartTools.RoundToNearestInterval(m_dMouseDownMaximum + valueDiff, m_dMajorDivMagnitude);

                            if (dNewMax != m_dMaximum && m_dMinimum < dNewMax)
                            {
                                SetMaximum(dNewMax);
                            }
                        }
                        else
                        {
                            double dNewMax = m_dMouseDownMaximum + valueDiff;
                            if (dNewMax != m_dMaximum && m_dMinimum < dNewMax)
                            {
                                SetMaximum(dNewMax);
                            }
                        }
                    }
                }
                else //log
                {
                    double maxw = GetLogDragValue(view3D, mouseBoundingBoxRay, m_dMouseDownMaximum);
                    double dNewMax = maxw;
                    if (m_bMouseDragSnapToDiv)
                    {
                        dNewMax = ChartTools.xjara(maxw, m_dLogBase);
                    }

                    if (dNewMax != m_dMaximum && m_dMinimum < dNewMax)
                    {
                        SetMaximum(dNewMax);
                    }
                }
            }

            // Hovering over a nib or dragging one counts as drag status. Unless a drag is already
            // in progress, that shows as IdleOver, and it also stops the axis-line scroll from
            // starting.
            bool bDragStatus = ((m_tempUserMouseAction == UserMouseAction.DragMinimum) ||
                               (m_tempUserMouseAction == UserMouseAction.DragMaximum) ||
                               (m_tempActivePart == UserAction3D.OverAxisMin) ||
                               (m_tempActivePart == UserAction3D.OverAxisMax));
            if (bDragStatus && m_xMouseInteractionState != UserInteractiveObject.InteractionState.Drag)
            {
                m_xMouseInteractionState = UserInteractiveObject.InteractionState.IdleOver;
            }
            // A press on the axis line, with scrolling allowed and no nib involved, starts
            // scrolling the whole range. It takes the same snapshot as a nib drag.
            if (m_tempActivePart == UserAction3D.OverAxisLine && !bDragStatus)
            {
                if (m_bAllowMouseScrolling)
                {
                    if ((deviceEventType == UserInteractiveDeviceEventType.ButtonDown) &&
                        (bMouseLeftDown == true))
                    {//Start drag - scroll whole axis range
                        m_tempUserMouseAction = UserMouseAction.DragWhole;

                        m_iMouseDownX = m_iMouseX;
                        m_iMouseDownY = m_iMouseY;
                        m_dMouseDownMinimum = m_dMinimum;
                        m_dMouseDownMaximum = m_dMaximum;
                        m_dMouseDownViewRangeMin = m_dNiceMinimum;
                        m_dMouseDownViewRangeMax = m_dNiceMaximum;
                        return true;
                    }
                }
            }

            // Scrolling acts only on Moved events and shifts both ends by the same amount, so the
            // range width is kept. For example, a 0..100 range moved by 15 becomes 15..115.
            if (m_tempUserMouseAction == UserMouseAction.DragWhole && deviceEventType == UserInteractiveDeviceEventType.Moved)
            {//draging axis whole
                m_xMouseInteractionState = UserInteractiveObject.InteractionState.Drag;

                double dMin, dMax;

                double dSetMinimum = m_dMinimum;
                double dSetMaximum = m_dMaximum;
                double dTempMinimum = dSetMinimum;
                double dTempMaximum = dSetMaximum;
                bool bNoSet = false;
                if (m_scaleType == AxisScaleType.Linear)
                {
                    if (GetDragValues(ref m_mouseBoundingBoxRay, view3D, out dMin, out dMax))
                    {
                        double dMouseMoveHereDiff = dMin - dMax;
                        if (dMouseMoveHereDiff != 1)
                        {
                            double dRange = m_dMaximum - m_dMinimum;
                            dTempMinimum = m_dMouseDownMinimum + dMouseMoveHereDiff;
                            dTempMaximum = dTempMinimum + dRange;
                        }
                    }
                }
                else
                { //log
                    // On a logarithmic axis the movement is measured in world space: the
                    // mouse-down pixel and the current ray are both intersected with the mouse
                    // plane. Both snapshot ends are shifted by that offset along the axis and
                    // converted back to values.
                    SharpDX.Ray ray = view3D.krkfm(new Vector2(m_iMouseDownX, m_iMouseDownY));
                    SharpDX.Vector3 localIntersect;
                    m_planeMousePlane.Intersects(ref ray, out localIntersect);

                    SharpDX.Vector3 localIntersectRay;
                    m_planeMousePlane.Intersects(ref m_mouseBoundingBoxRay, out localIntersectRay);

                    double dimensionLength = 0;
                    float movement = 0;
                    if (this is AxisX3D)
                    {
                        dimensionLength = view3D.m_dimensions.m_dWidth;
                        movement = localIntersect.X - localIntersectRay.X;
                    }
                    else if (this is AxisY3D)
                    {
                        dimensionLength = view3D.m_dimensions.m_dHeight;
                        movement = localIntersect.Y - localIntersectRay.Y;
                    }
                    else if (this is AxisZ3D)
                    {
                        dimensionLength = view3D.m_dimensions.m_dDepth;
                        movement = localIntersect.Z - localIntersectRay.Z;
                    }

                    float fTempMin = ValueToCoord(m_dMouseDownMinimum, dimensionLength) + movement;
                    float fTempMax = ValueToCoord(m_dMouseDownMaximum, dimensionLength) + movement;

                    dTempMinimum = CoordToValue(fTempMin, dimensionLength);
                    dTempMaximum = CoordToValue(fTempMax, dimensionLength);

                    // The scrolled minimum is clamped the same way as in the nib drag. If the axis
                    // is already at the clamp, the range is left unchanged.
                    if (dTempMinimum < m_dZeroLogClamp)
                    {
                        dTempMinimum = m_dZeroLogClamp;
                        if (m_dMinimum <= m_dZeroLogClamp)
                        {
                            bNoSet = true;
                        }
                    }
                }

                if (bNoSet == false)
                {
                    if (dTempMinimum != m_dMinimum || dTempMaximum != m_dMaximum)
                    {
                        SetRange(dTempMinimum, dTempMaximum);
                    }
                }
                // dcffd receives the range as it was before this move, whether or not SetRange
                // ran.
                dcffd(dSetMinimum, dSetMaximum);
            }

            // Once neither button is held, any drag ends: the cursor is reset if a drag was
            // active, and the state becomes IdleOver or Idle depending on whether a part is still
            // under the pointer.
            if (bMouseLeftDown == false && bMouseRightDown == false)
            {//Stop drag
                if (m_tempUserMouseAction != UserMouseAction.NoChangeOnAxis)
                {
                    SetChartCursor(MouseCursors.Default);
                }
                m_tempUserMouseAction = UserMouseAction.NoChangeOnAxis;

                if (m_tempActivePart != UserAction3D.Nothing)
                {
                    m_xMouseInteractionState = UserInteractiveObject.InteractionState.IdleOver;
                }
                else
                {
                    m_xMouseInteractionState = UserInteractiveObject.InteractionState.Idle;
                }
            }

            // ButtonUp ends the drag even if a button flag still reads as pressed. A non-idle
            // state becomes Release, and the content is invalidated so the final range is redrawn.
            if (deviceEventType == UserInteractiveDeviceEventType.ButtonUp)
            {
                //Stop drag
                m_tempUserMouseAction = UserMouseAction.NoChangeOnAxis;

                if (m_xMouseInteractionState != UserInteractiveObject.InteractionState.Idle)
                {
                    m_xMouseInteractionState = UserInteractiveObject.InteractionState.Release;
                    m_bContentInvalidated = true;
                }

            }
            else if (deviceEventType == UserInteractiveDeviceEventType.ButtonClicked)
            {
                // Clicks and double clicks mark the axis Selected or Open, but only when the
                // pointer is over one of its parts.
                if (m_tempActivePart != UserAction3D.Nothing)
                {
                    m_xMouseInteractionState = UserInteractiveObject.InteractionState.Selected;
                }
            }
            else if (deviceEventType == UserInteractiveDeviceEventType.ButtonDoubleClicked)
            {
                if (m_tempActivePart != UserAction3D.Nothing)
                {
                    m_xMouseInteractionState = UserInteractiveObject.InteractionState.Open;
                }
            }

            // xmhzy and m_bContentInvalidated are set only when the hover part, drag mode or
            // interaction state changed during this call. The return value is also true when the
            // state differs from m_xMouseInteractionStatePrevious.
            xmhzy = (tempActivePart != m_tempActivePart
                     || tempAxisActive != m_tempUserMouseAction
                     || oldMouseInteractionState != m_xMouseInteractionState);

            m_bContentInvalidated = xmhzy;

            return (xmhzy || m_xMouseInteractionState != m_xMouseInteractionStatePrevious);
        }

        /// <summary>
        /// Computes the value under the current ray for a logarithmic nib drag. The down-time value
        /// is placed on the axis, shifted by the world movement between the two plane
        /// intersections, and converted back to a value.
        /// </summary>
        private double GetLogDragValue(Views.View3D.View3DBase pnt, Ray rayFromMouse, double dMouseDownHere)
        {
            SharpDX.Ray rayMouseDownScreen = pnt.krkfm(new Vector2(m_iMouseDownX, m_iMouseDownY));
            SharpDX.Vector3 localIntersect;
            m_planeMousePlane.Intersects(ref rayMouseDownScreen, out localIntersect);
            SharpDX.Vector3 localIntersectRay;
            m_planeMousePlane.Intersects(ref rayFromMouse, out localIntersectRay);

            double dCoord = 0;
            double dimensionLength = 0;

            double dSetMinimum = m_dMinimum;
            double dSetMaximum = m_dMaximum;
            double dSetViewRangeMin = m_dNiceMinimum;
            double dSetViewRangeMax = m_dNiceMaximum;

            // Range and nice range are swapped to the mouse-down snapshot so that both conversions
            // use the geometry as it was at mouse down. All four are restored before returning,
            // and callers see them unchanged.
            m_dMinimum = m_dMouseDownMinimum;
            m_dMaximum = m_dMouseDownMaximum;
            m_dNiceMinimum = m_dMouseDownViewRangeMin;
            m_dNiceMaximum = m_dMouseDownViewRangeMax;

            if (this is AxisX3D)
            {
                float predict = ValueToCoord(dMouseDownHere, pnt.m_dimensions.m_dWidth);
                // The sign of the movement follows the nib Reversed flag, matching the value
                // difference used in the linear drag.
                float movement = (m_axisDragNib.m_bReversed) ? (localIntersect.X - localIntersectRay.X) : (localIntersectRay.X - localIntersect.X);
                dCoord = predict + movement;
                dimensionLength = pnt.m_dimensions.m_dWidth;
            }
            else if (this is AxisY3D)
            {
                float predict = ValueToCoord(dMouseDownHere, pnt.m_dimensions.m_dHeight);
                float movement = (m_axisDragNib.m_bReversed) ? (localIntersect.Y - localIntersectRay.Y) : (localIntersectRay.Y - localIntersect.Y);
                dCoord = predict + movement;
                dimensionLength = pnt.m_dimensions.m_dHeight;
            }
            else if (this is AxisZ3D)
            {
                float predict = ValueToCoord(dMouseDownHere, pnt.m_dimensions.m_dDepth);
                float movement = (m_axisDragNib.m_bReversed) ? (localIntersect.Z - localIntersectRay.Z) : (localIntersectRay.Z - localIntersect.Z);
                dCoord = predict + movement;
                dimensionLength = pnt.m_dimensions.m_dDepth;
            }

            double dValue = CoordToValue(dCoord, dimensionLength);

            m_dMinimum = dSetMinimum;
            m_dMaximum = dSetMaximum;
            m_dNiceMinimum = dSetViewRangeMin;
            m_dNiceMaximum = dSetViewRangeMax;

            return dValue;
        }

        /// <summary>
        /// Returns the axis values under the stored pixel xmiab, xmiac and under the given ray,
        /// both projected onto the mouse plane. Returns false, with both outputs 0, when the axis
        /// type is none of AxisX3D, AxisY3D or AxisZ3D.
        /// </summary>
        private bool GetDragValues(ref Ray rayFromMouse, View3DBase pnt, out double dMinimum2, out double dMaximum2)
        {
            dMinimum2 = 0;
            dMaximum2 = 0;

            SharpDX.Ray ray = pnt.krkfm(new Vector2(xmiab, xmiac));

            var localIntersect = new SharpDX.Vector3();
            var localIntersectRay = new SharpDX.Vector3();
            m_planeMousePlane.Intersects(ref ray, out localIntersect);
            m_planeMousePlane.Intersects(ref rayFromMouse, out localIntersectRay);

            double dDownCoord = 0;
            double dMoveCoord = 0;
            double dimensionLength;
            if (this is AxisX3D)
            {
                dDownCoord = localIntersect.X;
                dMoveCoord = localIntersectRay.X;
                dimensionLength = xmhzi.m_view3D.m_dimensions.m_dWidth;
            }
            else if (this is AxisY3D)
            {
                dDownCoord = localIntersect.Y;
                dMoveCoord = localIntersectRay.Y;
                dimensionLength = xmhzi.m_view3D.m_dimensions.m_dHeight;
            }
            else if (this is AxisZ3D)
            {
                dDownCoord = localIntersect.Z;
                dMoveCoord = localIntersectRay.Z;
                dimensionLength = xmhzi.m_view3D.m_dimensions.m_dDepth;
            }
            else
            {
                return false;
            }

            // The conversion temporarily uses the mouse-down range and then restores the current
            // range. Values from successive moves then stay relative to one fixed scale.
            double dSetMinimum = m_dMinimum;
            double dSetMaximum = m_dMaximum;
            m_dMinimum = m_dMouseDownMinimum;
            m_dMaximum = m_dMouseDownMaximum;
            dMinimum2 = CoordToValue(dDownCoord, dimensionLength);
            dMaximum2 = CoordToValue(dMoveCoord, dimensionLength);

            m_dMinimum = dSetMinimum;
            m_dMaximum = dSetMaximum;
            return true;
        }

        /// <summary>
        /// Evaluates drag values for a given pixel and down-time range. xmiab and xmiac are
        /// restored afterwards, but m_iMouseX, m_iMouseY and the two mouse-down range fields keep
        /// the values passed in.
        /// </summary>
        internal void GetDragValuesAt(int _iX, int _iY, double _dMin, double _dMax, out double _test1, out double _test2)
        {
            int iCurrentMouseDownX = xmiab;
            int iCurrentMouseDownY = xmiac;

            xmiab = xmhzi.rdxix.m_pnMouseDownCoord.X;
            xmiac = xmhzi.rdxix.m_pnMouseDownCoord.Y;

            m_iMouseX = _iX;
            m_iMouseY = _iY;
            m_dMouseDownMinimum = _dMin;
            m_dMouseDownMaximum = _dMax;

            SharpDX.Ray ray = xmhzi.rdxix.krkfm(new Vector2(_iX, _iY));
            GetDragValues(ref ray, xmhzi.rdxix, out _test1, out _test2);

            xmiab = iCurrentMouseDownX;
            xmiac = iCurrentMouseDownY;
        }

        /// <summary>
        /// Sets proper cursor type.
        /// </summary>
        public override void SetProperCursor()
        {
            // Every active case uses the Scroll3D cursor. Only Selecting or IdleOver with scaling
            // and scrolling both disabled, or any other state, falls back to Default.
            if (m_xMouseInteractionState == UserInteractiveObject.InteractionState.Selecting) //SELECTING
            {
                if (m_bAllowMouseScaling && (m_tempUserMouseAction == UserMouseAction.DragMinimum || m_tempUserMouseAction == UserMouseAction.DragMaximum))
                {
                    SetChartCursor(MouseCursors.Scroll3D);
                }
                else if (m_bAllowMouseScrolling)
                {
                    SetChartCursor(MouseCursors.Scroll3D);
                }
                else
                {
                    SetChartCursor(MouseCursors.Default);
                }
            }
            else if (m_xMouseInteractionState == UserInteractiveObject.InteractionState.IdleOver) //OVER
            {
                if (m_bAllowMouseScaling && (m_tempActivePart == UserAction3D.OverAxisMin || m_tempActivePart == UserAction3D.OverAxisMax))
                {
                    SetChartCursor(MouseCursors.Scroll3D);
                }
                else if (m_bAllowMouseScrolling)
                {
                    SetChartCursor(MouseCursors.Scroll3D);
                }
                else
                {
                    SetChartCursor(MouseCursors.Default);
                }
            }
            else if (m_xMouseInteractionState == UserInteractiveObject.InteractionState.Release ||
                     m_xMouseInteractionState == UserInteractiveObject.InteractionState.Drag ||
                     m_xMouseInteractionState == UserInteractiveObject.InteractionState.Selected) //IDLE DRAG FINGER
            {
                SetChartCursor(MouseCursors.Scroll3D);
            }
            else
            {
                SetChartCursor(MouseCursors.Default);
            }
        }

        /// <summary>
        /// Specifies whether the user clicked on the specified location
        /// </summary>
        /// <param name="x">Pixel position on the x axis.</param>
        /// <param name="y">Pixel position on the y coordinate.</param>
        /// <param name="useDIP">Units.</param>
        /// <returns>Whether the user clicked in the specified scale</returns>
        public override bool IsPositionOver(int x, int y, bool useDIP = false)
        {
            // Returns false until the chart and its renderer are set. Otherwise it hit-tests the
            // stored picking ray and writes the part that was hit into m_tempActivePart.
            if (xmhzi == null || xmhzi.m_rd == null)
            {
                return false;
            }

            //Fix values to DIP form
            if (useDIP)
            {
                ConvertMouseCoordinates(ref x, ref y);
            }

            bool bIsOver = IsOver(x, y, m_mouseBoundingBoxRay, out float fOverDistance, out m_tempActivePart);

            return bIsOver;
        }

        internal bool IsOver(int iX, int iY, Ray _boundingBoxRay, out float fOverDistance, out UserAction3D activePart)
        {
            fOverDistance = float.MaxValue;
            activePart = UserAction3D.Nothing;
            m_mouseBoundingBoxRay = _boundingBoxRay;
            // With user interaction disabled, nothing is reported as hit, so no drag can start.
            if (m_bUserInteraction == false)
            {
                return false;
            }

            if ((m_boundingBoxAxis.Maximum - m_boundingBoxAxis.Minimum).LengthSquared() == 0)
            {
                return false;
            }
            SharpDX.Vector3 pointOnPlane;

            // Nibs are tested before the axis body, so where they overlap a nib wins. Each hit
            // records the ray-origin distance and invalidates the content so hover styling can
            // redraw.
            if (_boundingBoxRay.Intersects(ref m_boundingBoxNibMin, out pointOnPlane))
            {
                fOverDistance = SharpDX.Vector3.Distance(_boundingBoxRay.Position, pointOnPlane);
                activePart = UserAction3D.OverAxisMin;
                m_bContentInvalidated = true;
                m_fDistanceFromCameraToAxis = fOverDistance;
                return true;
            }
            else if (_boundingBoxRay.Intersects(ref m_boundingBoxNibMax, out pointOnPlane))
            {
                fOverDistance = SharpDX.Vector3.Distance(_boundingBoxRay.Position, pointOnPlane);
                activePart = UserAction3D.OverAxisMax;
                m_bContentInvalidated = true;
                m_fDistanceFromCameraToAxis = fOverDistance;
                return true;
            }

            // The axis line counts as hit through either its own box or the tick area box beside
            // it.
            var isBoundingCubeX = (_boundingBoxRay.Intersects(ref m_boundingBoxAxis, out pointOnPlane));
            if (!isBoundingCubeX)
            {
                isBoundingCubeX = (_boundingBoxRay.Intersects(ref m_boundingBoxTickOutArea, out pointOnPlane));
            }

            if (isBoundingCubeX)
            {
                fOverDistance = SharpDX.Vector3.Distance(_boundingBoxRay.Position, pointOnPlane);
                activePart = UserAction3D.OverAxisLine;
                m_bContentInvalidated = true;
                m_fDistanceFromCameraToAxis = fOverDistance;
                return isBoundingCubeX;
            }

            return false;
        }

        /// <summary>
        /// Picking ray to world space.
        /// </summary>
        /// <param name="_boundingBoxRay"></param>
        /// <param name="fOverDistance"></param>
        /// <returns></returns>
        internal bool IsOverTickArea(Ray _boundingBoxRay, out float fOverDistance)
        {
            // Tests only the tick area box. fOverDistance stays float.MaxValue when the ray
            // misses.
            fOverDistance = float.MaxValue;
            m_mouseBoundingBoxRay = _boundingBoxRay;
            SharpDX.Vector3 pointOnPlane;

            var isBoundingCubeX = _boundingBoxRay.Intersects(ref m_boundingBoxTickOutArea, out pointOnPlane);
            if (isBoundingCubeX)
            {
                fOverDistance = SharpDX.Vector3.Distance(_boundingBoxRay.Position, pointOnPlane);
                return true;
            }

            return false;
        }

        public double[] GetMajorTicks()
        {
            // Custom values are returned as the stored array itself.
            if (m_customAxisValues != null)
            {
                return m_customAxisValues;
            }

            if (m_scaleType == AxisScaleType.Linear)
            {
                // Linear ticks are GridDivCount + 1 evenly spaced values with the end points set
                // exactly. For example, 0..100 with 4 divisions gives 0, 25, 50, 75, 100. With a
                // count of 0 the single slot is written twice and ends up holding the maximum.
                double[] dTicks = new double[m_iGridDivCount + 1];
                double dTickStep = (m_dMaximum - m_dMinimum) / m_iGridDivCount;
                dTicks[0] = m_dMinimum;
                for (int i = 1; i < m_iGridDivCount; i++)
                {
                    dTicks[i] = m_dMinimum + (i * dTickStep);
                }
                dTicks[m_iGridDivCount] = m_dMaximum;
                return dTicks;
            }
            else
            {//log
                return dcfes();
            }
        }

        /// <summary>
        /// Maps a ray to an axis value through the tick area box only, using the hit point's
        /// component along this axis. Returns NaN on a miss.
        /// </summary>
        internal double GetValueAtRay(Ray rayMouse)
        {
            SharpDX.Vector3 pointOnPlane;

            var isBoundingCubeX = rayMouse.Intersects(ref m_boundingBoxTickOutArea, out pointOnPlane);
            if (isBoundingCubeX)
            {
                if (m_dimension == AxisDimension3D.X)
                {
                    return CoordToValue(pointOnPlane.X, xmhzi.rdxix.m_dimensions.m_dWidth);
                }
                else if (m_dimension == AxisDimension3D.Y)
                {
                    return CoordToValue(pointOnPlane.Y, xmhzi.rdxix.m_dimensions.m_dHeight);
                }
                else if (m_dimension == AxisDimension3D.Z)
                {
                    return CoordToValue(pointOnPlane.Z, xmhzi.rdxix.m_dimensions.m_dDepth);
                }
            }

            return double.NaN;
        }

        /// <summary>
        /// Same as GetValueAtRay but returns the raw world coordinate instead of a value.
        /// </summary>
        internal float GetCoordAtRay(Ray rayMouse)
        {
            SharpDX.Vector3 pointOnPlane;

            var isBoundingCubeX = rayMouse.Intersects(ref m_boundingBoxTickOutArea, out pointOnPlane);
            if (isBoundingCubeX)
            {
                if (m_dimension == AxisDimension3D.X)
                {
                    return pointOnPlane.X;
                }
                else if (m_dimension == AxisDimension3D.Y)
                {
                    return pointOnPlane.Y;
                }
                else if (m_dimension == AxisDimension3D.Z)
                {
                    return pointOnPlane.Z;
                }
            }

            return float.NaN;
        }

        /// <summary>
        /// Gets custom axis tick index using value.
        /// </summary>
        /// <param name="_dValue">Tick value.</param>
        /// <returns>Index of the custom tick, or -1 if not found.</returns>
        internal int GetCustomAxisTickIndex(double _dValue)
        {
            // Uses exact equality and returns the first match, so a value computed with rounding
            // error is not found.
            if (m_listCustomAxisTicks != null)
            {
                if (0 < m_listCustomAxisTicks.Count)
                {
                    for (int i = 0; i < m_listCustomAxisTicks.Count; i++)
                    {
                        if (m_listCustomAxisTicks[i].m_dValue == _dValue)
                        {
                            return i;
                        }
                    }
                }
            }

            return -1;
        }
        #endregion user interaction

        /// <summary>
        /// Re-attaches the child objects to this axis and recreates the label list if it is
        /// missing. Every child is visited even after one reports true, because the results are
        /// OR-ed together.
        /// </summary>
        internal override bool yspxo(IChartNodeInt pnt)
        {
            bool bResult = base.yspxo(pnt);
            if (m_batchTextDrawItems == null)
            {
                m_batchTextDrawItems = new List<BatchTextDrawItem>();
            }
            if (m_material != null)
            {
                bResult |= m_material.yspxo(this);
            }
            if (m_title != null)
            {
                bResult |= m_title.yspxo(this);
            }
            if (m_units != null)
            {
                bResult |= m_units.yspxo(this);
            }
            if (m_axisDragNib != null)
            {
                bResult |= m_axisDragNib.yspxo(this);
            }
            return bResult;
        }

        internal override void yspxn(object ircff, object ircfg, uint ircfh, string ircfi)
        {
            // Draw data is released before the base handling runs, and this axis is passed on
            // instead of ircff.
            FreeDrawData();
            base.yspxn(this, ircfg, ircfh, ircfi);
        }

        #region dependency property changed functions

        /// <summary>
        /// Alignment changes the axis geometry, so cached draw data is freed before ckvgs. A value
        /// equal to the current one is ignored.
        /// </summary>
        internal static void OnCornerAlignmentChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            Axis3DBase axis = (Axis3DBase)d;
            AxisAlignment3D enumCornerAlignment = (AxisAlignment3D)e.NewValue;
            if (axis.m_alignment == enumCornerAlignment)
            {
                return;
            }
            axis.m_alignment = enumCornerAlignment;
            axis.FreeDrawData();
            axis.ckvgs(0, null);
        }

        internal static void OnTitleChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            Axis3DBase axis = (Axis3DBase)d;
            AxisTitle3D title = (AxisTitle3D)e.NewValue;
            // The early return applies only to an unchanged non-null title. Assigning null again
            // still calls SetTitle and ckvgs.
            if (axis.m_title == title && title != null)
            {
                return;
            }
            axis.SetTitle(title);
            axis.ckvgs(0, null);
        }

        internal static void OnUnitsChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            Axis3DBase axis = (Axis3DBase)d;
            AxisTitle3D units = (AxisTitle3D)e.NewValue;
            if (axis.m_units == units && units != null)
            {
                return;
            }
            axis.SetUnits(units);
            axis.ckvgs(0, null);
        }

        /// <summary>
        /// Reversed calls ckvgs with a different flag value than the other handlers here. Equal
        /// values return early.
        /// </summary>
        internal static void OnReversedChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            Axis3DBase axis = (Axis3DBase)d;
            bool bReversed = (bool)e.NewValue;
            if (axis.m_bReversed == bReversed)
            {
                return;
            }
            axis.m_bReversed = bReversed;
            axis.ckvgs(2048u, null);
        }

        internal static void OnMaterialChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            Axis3DBase axis = (Axis3DBase)d;
            Material3D material = (Material3D)e.NewValue;
            // A null material is replaced inside SetMaterial. That replacement re-enters this
            // callback with the new instance, which returns early because the field already holds
            // it.
            if (axis.m_material == material)
            {
                return;
            }
            axis.SetMaterial(material);
            axis.ckvgs(0, null);
        }

        internal static void OnScaleNibsChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            Axis3DBase axis = (Axis3DBase)d;
            AxisDragNib3D nibs = (AxisDragNib3D)e.NewValue;
            // Like the material, a null nib object is replaced with a default inside SetScaleNibs
            // before ckvgs runs.
            if (axis.m_axisDragNib == nibs)
            {
                return;
            }
            axis.SetScaleNibs(nibs);
            axis.ckvgs(0, null);
        }

        internal static void OnAllowScalingChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            Axis3DBase axis = (Axis3DBase)d;
            bool value = (bool)e.NewValue;
            // These flags are read by HandleUserInteraction and SetProperCursor when each event is
            // handled, so a change takes effect on the next mouse event.
            if (axis.m_bAllowMouseScaling == value)
            {
                return;
            }
            axis.m_bAllowMouseScaling = value;
            axis.ckvgs(0, null);
        }

        internal static void OnAllowScrollingChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            Axis3DBase axis = (Axis3DBase)d;
            bool value = (bool)e.NewValue;
            if (axis.m_bAllowMouseScrolling == value)
            {
                return;
            }
            axis.m_bAllowMouseScrolling = value;
            axis.ckvgs(0, null);
        }

        internal static void OnDragSnapToDivChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            Axis3DBase axis = (Axis3DBase)d;
            bool value = (bool)e.NewValue;
            if (axis.m_bMouseDragSnapToDiv == value)
            {
                return;
            }
            // Turning snapping on also clears KeepDivCountOnRangeChange in both its field and its
            // property. Turning it off leaves that setting unchanged.
            axis.m_bMouseDragSnapToDiv = value;

            //Cannot keep both.
            if (axis.m_bMouseDragSnapToDiv)
            {
                axis.m_bKeepDivCount = false;
                axis.SetCurrentValue(KeepDivCountOnRangeChangeProperty, false);
            }
            axis.ckvgs(0, null);
        }

        #endregion dependency property changed functions

        #region dependency properties

        /// <summary>
        /// Gets owner view.
        /// </summary>
        [Browsable(false)]
        [Description("Gets owner view.")]
        public View3DBase OwnerView
        {
            // Null when the owner is not a View3DBase.
            get { return m_view3D as View3DBase; }
        }

        /// <summary>
        /// Gets or sets alignment in the corner of 3D chart space. This is a dependency property.
        /// </summary>
        [DefaultValue(AxisAlignment3D.Outside)]
        [Description("Gets or sets alignment in the corner of 3D chart space. This is a dependency property.")]
        public AxisAlignment3D CornerAlignment
        {
            // Each property reads and writes through its dependency property. The registered
            // callbacks then copy the new value into the backing field that the rest of the class
            // uses.
            get { return (AxisAlignment3D)GetValue(CornerAlignmentProperty); }
            set { SetValue(CornerAlignmentProperty, value); }
        }

        /// <summary>
        /// Gets or sets axis title. This is a dependency property.
        /// </summary>
        [Description("Gets or sets axis title. This is a dependency property.")]
        public AxisTitle3D Title
        {
            get { return (AxisTitle3D)GetValue(TitleProperty); }
            set { SetValue(TitleProperty, value); }

        }
        /// <summary>
        /// Gets or sets axis units. This is a dependency property.
        /// </summary>
        [Description("Gets or sets axis units. This is a dependency property.")]
        public AxisTitle3D Units
        {
            get { return (AxisTitle3D)GetValue(UnitsProperty); }
            set { SetValue(UnitsProperty, value); }
        }

        /// <summary>
        /// Gets or sets axis reversed. Set true if you want to have low values higher and the high values lower on the graph. This is a dependency property.
        /// </summary>
        [DefaultValue(false)]
        [Description("Gets or sets axis reversed. Set true if you want to have low values higher and the high values lower on the graph. This is a dependency property.")]
        public bool Reversed
        {
            // When true, the value-to-coordinate conversions mirror the axis, putting the minimum
            // at +length/2.
            get { return (bool)GetValue(ReversedProperty); }
            set { SetValue(ReversedProperty, value); }
        }

        /// <summary>
        /// Gets or sets axis material. This is a dependency property.
        /// </summary>
        [Description("Gets or sets axis material. This is a dependency property.")]
        public Material3D Material
        {
            get { return (Material3D)GetValue(MaterialProperty); }
            set { SetValue(MaterialProperty, value); }
        }

        /// <summary>
        /// Gets or sets scale nib appearance. This is a dependency property.
        /// </summary>
        [Description("Gets or sets scale nib appearance. This is a dependency property.")]
        public AxisDragNib3D ScaleNibs
        {
            get { return (AxisDragNib3D)GetValue(ScaleNibsProperty); }
            set { SetValue(ScaleNibsProperty, value); }
        }

        /// <summary>
        /// Gets or sets if axis min and max values can be adjusted by user. Draws scale nibs in the ends of the axis. This is a dependency property.
        /// </summary>
        [DefaultValue(true)]
        [Description("Gets or sets if axis min and max values can be adjusted by user. Draws scale nibs in the ends of the axis. This is a dependency property.")]
        public bool AllowScaling
        {
            // Disabling this stops new nib drags. A nib drag already in progress continues until
            // release.
            get { return (bool)GetValue(AllowScalingProperty); }
            set { SetValue(AllowScalingProperty, value); }
        }

        /// <summary>
        /// Gets or sets if axis scrolling is allowed by user. Drag from axis line. This is a dependency property.
        /// </summary>
        [DefaultValue(true)]
        [Description("Gets or sets if axis scrolling is allowed by user. Drag from axis line. This is a dependency property.")]
        public bool AllowScrolling
        {
            get { return (bool)GetValue(AllowScrollingProperty); }
            set { SetValue(AllowScrollingProperty, value); }
        }

        /// <summary>
        /// Gets or sets if axis scrolling or scaling snaps to divisions. This is a dependency property.
        /// </summary>
        [DefaultValue(false)]
        [Description("Gets or sets if axis scrolling or scaling snaps to divisions. This is a dependency property.")]
        public bool DragSnapToDiv
        {
            // Turning this on clears KeepDivCountOnRangeChange. It rounds linear nib drags to the
            // major division and sends logarithmic ones through ChartTools.xjara; whole-axis
            // scrolling is not snapped.
            get { return (bool)GetValue(DragSnapToDivProperty); }
            set { SetValue(DragSnapToDivProperty, value); }
        }

        /// <summary>
        /// Gets or sets gap between labels and ticks. Value is in world coordinate values. This is a dependency property.
        /// </summary>
        [DefaultValue(d_fLabelTicksGapDefault3D)]
        [Description(@"Gets or sets gap between labels and ticks. Value is in world coordinate values. This is a dependency property.")]
        public double LabelTicksGap
        {
            get { return (double)GetValue(LabelTicksGapProperty); }
            set { SetValue(LabelTicksGapProperty, value); }
        }

        #endregion dependency properties

        #region enums

        /// <summary>
        /// Part of the axis under the pointer, set by IsOver.
        /// </summary>
        internal enum UserAction3D
        {
            Nothing,
            OverAxisLine,
            OverAxisMin,
            OverAxisMax
        }

        /// <summary>
        /// Drag mode set on button down over a nib or the axis line and cleared on release.
        /// </summary>
        internal enum UserMouseAction
        {
            NoChangeOnAxis,
            DragWhole,
            DragMinimum,
            DragMaximum
        }

        #endregion enums
    }
}
