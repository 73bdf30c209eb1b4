using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Runtime.Serialization;
using System.Threading;

using Arction.WinForms.Charting.Views;
using Arction.RenderingEngine;
using Arction.RenderingDefinitions;
using Arction.WinForms.Charting;
using Arction.WinForms.Charting.TypeConverters;

namespace Arction.WinForms.Charting.Annotations
{
    using PointFloat = Arction.RenderingDefinitions.PointFloat;
    using SizeFloat = Arction.RenderingDefinitions.SizeFloat;
    using Shape = Arction.RenderingDefinitions.Shape;
    using Matrix = SharpDX.Matrix;
    using Vector2 = SharpDX.Vector2;
    using Vector3 = SharpDX.Vector3;

    /// <summary>
    /// Annotation base class.
    /// </summary>
    [Serializable]
    [TypeConverter(typeof(GeneralTypeConverter))]
    [Description("Annotation base class.")]
    public abstract class AnnotationBase : DraggableObject, IDDContainer
    {
        #region Variables

        /// <summary>
        /// Mouse operation in progress. vubia sets AnchorAdjust and Rotate when a press lands on
        /// those nibs, HandleUserOverResizeNib sets ResizeNib, HandleUserOverTargetNib sets
        /// TargetNib, and the drag branch sets Drag. On each move vubia reads it to pick rotate,
        /// resize, anchor, target or plain drag. Button up and deserialization put it back to None.
        /// </summary>
        internal enum ResizeState
        {
            None = 0,
            Drag = 1,
            AnchorAdjust = 2,
            ResizeNib = 3,
            Rotate = 4,
            TargetNib = 5
        }

        /// <summary>
        /// Part of the annotation that the last hit test found under the cursor. IsPositionOver
        /// clears it, lets DetectNibUnderCursor set a nib value, falls back to Body, and returns it
        /// to NotOver when nothing is hit. vubia saves the old value as prevNib, clears it, and
        /// compares again after base processing to detect a hover change.
        /// </summary>
        internal enum NibState
        {
            NotOver = 0,
            Body = 1,
            Anchor = 2,
            Resize = 3,
            Rotate = 4,
            Target = 5
        }

        #region Rendering data

        /// <summary>
        /// Owner view.
        /// </summary>
        [NonSerialized]
        internal ViewBase m_ownerView;

        /// <summary>
        /// Rendering data for arrow line in coordinate system 0.
        /// </summary>
        [NonSerialized]
        internal DrawData m_arrowLine0;

        /// <summary>
        /// Rendering data for arrow line in coordinate system 1.
        /// </summary>
        [NonSerialized]
        internal DrawData m_arrowLine1;

        /// <summary>
        /// Rendering data for arrow begin tip in coordinate system 0.
        /// </summary>
        [NonSerialized]
        internal DrawData m_arrowBeginTip0;

        /// <summary>
        /// Rendering data for arrow begin tip in coordinate system 1.
        /// </summary>
        [NonSerialized]
        internal DrawData m_arrowBeginTip1;

        /// <summary>
        /// Rendering data for arrow end tip in coordinate system 0.
        /// </summary>
        [NonSerialized]
        internal DrawData m_arrowEndTip0;

        /// <summary>
        /// Rendering data for arrow end tip in coordinate system 1.
        /// </summary>
        [NonSerialized]
        internal DrawData m_arrowEndTip1;

        /// <summary>
        /// Rendering data for border in coordinate system 0.
        /// </summary>
        [NonSerialized]
        internal DrawData m_borderData0;

        /// <summary>
        /// Rendering data for border in coordinate system 1.
        /// </summary>
        [NonSerialized]
        internal DrawData m_borderData1;

        /// <summary>
        /// Extra rendering data in coordinate system 0.
        /// </summary>
        [NonSerialized]
        internal DrawData m_extraData0;

        /// <summary>
        /// Extra rendering data in coordinate system 1.
        /// </summary>
        [NonSerialized]
        internal DrawData m_extraData1;

        /// <summary>
        /// Rendering data for shape fill in coordinate system 0.
        /// </summary>
        [NonSerialized]
        internal DrawData m_fillData0;

        /// <summary>
        /// Rendering data for shape fill in coordinate system 1.
        /// </summary>
        [NonSerialized]
        internal DrawData m_fillData1;

        /// <summary>
        /// Rendering data for shadow in coordinate system 0.
        /// </summary>
        [NonSerialized]
        internal DrawData m_shadowData0;

        /// <summary>
        /// Rendering data for shadow in coordinate system 1.
        /// </summary>
        [NonSerialized]
        internal DrawData m_shadowData1;

        /// <summary>
        /// Rendering data for resize nibs in coordinate system 0.
        /// </summary>
        [NonSerialized]
        internal DrawData[] m_resizeNibs0;

        /// <summary>
        /// Rendering data for resize nibs in coordinate system 1.
        /// </summary>
        [NonSerialized]
        internal DrawData[] m_resizeNibs1;

        /// <summary>
        /// Rendering data for rotate nib in coordinate system 0.
        /// </summary>
        [NonSerialized]
        internal DrawData m_rotateNib0;

        /// <summary>
        /// Rendering data for rotate nib in coordinate system 1.
        /// </summary>
        [NonSerialized]
        internal DrawData m_rotateNib1;

        /// <summary>
        /// Rendering data for anchor adjust nib in coordinate system 0.
        /// </summary>
        [NonSerialized]
        internal DrawData m_anchorNib0;

        /// <summary>
        /// Rendering data for anchor adjust nib in coordinate system 1.
        /// </summary>
        [NonSerialized]
        internal DrawData m_anchorNib1;

        /// <summary>
        /// Rendering data for target adjust nib in coordinate system 0.
        /// </summary>
        [NonSerialized]
        internal DrawData m_targetNib0;

        /// <summary>
        /// Rendering data for target adjust nib in coordinate system 1.
        /// </summary>
        [NonSerialized]
        internal DrawData m_targetNib1;

        /// <summary>
        /// GDI rendering data for arrow line.
        /// </summary>
        [NonSerialized]
        internal List<eexkt> m_gdiArrowLine;

        /// <summary>
        /// GDI rendering data for arrow begin tip.
        /// </summary>
        [NonSerialized]
        internal List<eexkt> m_gdiArrowBeginTip;

        /// <summary>
        /// GDI rendering data for arrow end tip.
        /// </summary>
        [NonSerialized]
        internal List<eexkt> m_gdiArrowEndTip;

        /// <summary>
        /// GDI rendering data for border.
        /// </summary>
        [NonSerialized]
        internal eexkt m_gdiBorder;

        /// <summary>
        /// GDI rendering data for fill.
        /// </summary>
        [NonSerialized]
        internal eexkt m_gdiFill;

        /// <summary>
        /// GDI rendering data for shadow.
        /// </summary>
        [NonSerialized]
        internal eexkt m_gdiShadow;

        #endregion Rendering data

        /// <summary>
        /// White line style of width 1. initBorderLineStyle rebuilds it together with the border
        /// style, and Dispose releases it. It is not serialized, and OnDeserialized does not
        /// recreate it.
        /// </summary>
        [NonSerialized]
        private LineStyle m_lineStyleTemp;

        #region User interaction data

        /// <summary>
        /// User interaction resize state.
        /// </summary>
        [NonSerialized]
        internal ResizeState m_resizeState;

        /// <summary>
        /// Angle on button down.
        /// </summary>
        [NonSerialized]
        internal double m_angleOnButtonDown;

        /// <summary>
        /// Current user interaction nib under mouse. 
        /// </summary>
        [NonSerialized]
        internal NibState m_nibUnderCursor;

        /// <summary>
        /// Size on mouse down. Graph sweeping page 0.
        /// </summary>
        [NonSerialized]
        internal SizeFloat m_sizeOnButtonDown0;

        /// <summary>
        /// Size on mouse down. Graph sweeping page 1.
        /// </summary>
        [NonSerialized]
        internal SizeFloat m_sizeOnButtonDown1;

        /// <summary>
        /// Render location on mouse down. Graph sweeping page 0.
        /// </summary>
        [NonSerialized]
        internal PointFloat m_renderLocationOnButtonDown0;

        /// <summary>
        /// Render location on mouse down. Graph sweeping page 1.
        /// </summary>
        [NonSerialized]
        internal PointFloat m_renderLocationOnButtonDown1;

        /// <summary>
        /// Box center on mouse down. Graph sweeping page 0.
        /// </summary>
        [NonSerialized]
        internal PointFloat m_boxCenterOnButtonDown0;

        /// <summary>
        /// Box center on mouse down. Graph sweeping page 1.
        /// </summary>
        [NonSerialized]
        internal PointFloat m_boxCenterOnButtonDown1;

        /// <summary>
        /// Mouse down location.
        /// </summary>
        [NonSerialized]
        internal PointFloat m_buttonDownLocation;

        /// <summary>
        /// Anchor on mouse down.
        /// </summary>
        [NonSerialized]
        internal PointFloat m_anchorOnButtonDown;

        /// <summary>
        /// Target on mouse down. Graph sweeping page 0.
        /// </summary>
        [NonSerialized]
        internal PointFloat m_targetOnButtonDown0;

        /// <summary>
        /// Target on mouse down. Graph sweeping page 1.
        /// </summary>
        [NonSerialized]
        internal PointFloat m_targetOnButtonDown1;

        /// <summary>
        /// Text location. Graph sweeping page 0.
        /// </summary>
        [NonSerialized]
        internal PointFloat m_textLocation0;

        /// <summary>
        /// Text location. Graph sweeping page 1.
        /// </summary>
        [NonSerialized]
        internal PointFloat m_textLocation1;

        /// <summary>
        /// Text center. Graph sweeping page 0.
        /// </summary>
        [NonSerialized]
        internal PointFloat m_textCenter0;

        /// <summary>
        /// Text center. Graph sweeping page 1.
        /// </summary>
        [NonSerialized]
        internal PointFloat m_textCenter1;

        #endregion User interaction data

        #region Rendering output data

        /// <summary>
        /// Box size in pixels for page 0, before any callout growth. BuildGeometry and
        /// BuildGdiGeometry write it, and a press copies it into m_sizeOnButtonDown0. The GDI
        /// rounded rectangle and ellipse builders read this page 0 value whatever page they build.
        /// </summary>
        [NonSerialized]
        internal SizeFloat m_renderSize0;
        [NonSerialized]
        internal SizeFloat m_renderSize1;
        /// <summary>
        /// Border bounds for page 0. At the end of BuildGeometry they are copied from
        /// m_borderBoundsTemp.
        /// </summary>
        [NonSerialized]
        internal RectangleRD m_borderBounds0;
        [NonSerialized]
        internal RectangleRD m_borderBounds1;
        /// <summary>
        /// Scratch rectangle that UpdateBorderBounds fills while a shape builder runs.
        /// BuildGeometry copies it into the page slot afterwards. When the border is hidden it is
        /// not recomputed, so the copy carries the value from the last build that drew a border.
        /// </summary>
        [NonSerialized]
        internal RectangleRD m_borderBoundsTemp;
        /// <summary>
        /// Arrow target for page 0 in screen pixels. UpdateGdiGeometry writes it before
        /// BuildGdiGeometry runs, and the GDI rectangle builders read it as the callout point.
        /// </summary>
        [NonSerialized]
        internal PointFloat m_targetLocation0;
        [NonSerialized]
        internal PointFloat m_targetLocation1;
        /// <summary>
        /// Screen point where the box anchor sits on page 0. Rotation by mouse measures cursor
        /// angles around this point, and the anchor nib is drawn here.
        /// </summary>
        [NonSerialized]
        internal PointFloat m_renderLocation0;
        [NonSerialized]
        internal PointFloat m_renderLocation1;
        /// <summary>
        /// Render size after callout growth. It equals m_renderSize0 for non-callout styles or when
        /// the target lies within the box extent.
        /// </summary>
        [NonSerialized]
        internal SizeFloat m_adjustedRenderSize0;
        [NonSerialized]
        internal SizeFloat m_adjustedRenderSize1;
        /// <summary>
        /// Anchor expressed as a fraction of the adjusted size. It starts equal to m_pnAnchor. When
        /// a callout enlarges the box it is recomputed so that the anchor keeps its pixel distance
        /// from the unchanged edge.
        /// </summary>
        [NonSerialized]
        internal PointFloat m_textureCenter;
        /// <summary>
        /// Four screen corners of the page 0 box, rounded to whole pixels, in the local order
        /// top-left, top-right, bottom-left, bottom-right. BuildGeometry replaces the whole array
        /// on every pass.
        /// </summary>
        [NonSerialized]
        internal PointFloat[] m_boxCorners0;
        [NonSerialized]
        internal PointFloat[] m_boxCorners1;
        /// <summary>
        /// Copy of the page 0 corners taken element by element when a press starts. Because the
        /// elements are copied, later BuildGeometry passes that swap m_boxCorners0 leave this
        /// snapshot alone while a resize or anchor drag uses it.
        /// </summary>
        [NonSerialized]
        internal PointFloat[] m_boxCornersOnButtonDown0;
        [NonSerialized]
        internal PointFloat[] m_boxCornersOnButtonDown1;
        /// <summary>
        /// Axis-aligned rectangle of the page 0 box, rebuilt at the end of BuildGeometry from the
        /// unrotated corner offsets centred on the transformed box centre.
        /// </summary>
        [NonSerialized]
        internal RectangleRD m_boxRect0;
        [NonSerialized]
        internal RectangleRD m_boxRect1;
        /// <summary>
        /// Screen centre of the rotated box for page 0. The callout edge search and the pointer
        /// triangles use it, and on a press it becomes the pivot that ComputeSideResize and
        /// ComputeCornerResize measure from.
        /// </summary>
        [NonSerialized]
        protected PointFloat m_pnRenderBoxCenter0;
        [NonSerialized]
        protected PointFloat m_pnRenderBoxCenter1;

        /// <summary>
        /// Fill for border style.
        /// </summary>
        internal Fill m_fillBorder;

        /// <summary>
        /// One measured width per text row, set by UpdateTextRows. Blank or whitespace-only rows
        /// get 0.
        /// </summary>
        internal float[] m_fRowWidths;
        /// <summary>
        /// Height of one text row, taken from eexfu.egxln for the current font. The text rectangle
        /// height is this value times the row count.
        /// </summary>
        internal float m_fRowHeight;
        /// <summary>
        /// Number of rows from the last split. set_text resets it to 0 so that the next
        /// UpdateTextRows splits again.
        /// </summary>
        internal int m_iRowCount;
        /// <summary>
        /// Text split into rows at any line break. set_text and CalculateAutoSize reset or refill
        /// it.
        /// </summary>
        internal string[] m_sRowStrings;

        /// <summary>
        /// Arrow line data shared by both pages. MakeLineAndArrowTips receives it by reference, so
        /// the object left from the previous build is handed back in. BuildGeometry then copies the
        /// reference into the page 0 or page 1 slot.
        /// </summary>
        [NonSerialized]
        private DrawData m_arrowLineTemp;
        [NonSerialized]
        private DrawData m_arrowBeginTipTemp;
        [NonSerialized]
        private DrawData m_arrowEndTipTemp;

        /// <summary>
        /// Has been constructed.
        /// </summary>
        private bool m_bConstructed;

        #endregion Rendering output data

        /// <summary>
        /// Fields from here to m_bLayerGrouping have no NonSerialized attribute and carry the
        /// annotation settings through serialization. The object-valued ones are owned by this
        /// annotation: the set_* helpers replace them and Dispose releases them.
        /// </summary>
        internal AnnotationNibStyle m_nibStyle;
        /// <summary>
        /// Normalised point inside the box that is pinned to the render location, default (0.5,
        /// 0.5). ComputeBoxTransform shifts the box by minus anchor times size. For a 100×50 box
        /// and the default anchor, that shift is (−50, −25), so the centre lands on the location.
        /// </summary>
        internal PointDoubleXY m_pnAnchor;
        /// <summary>
        /// Box location used when the location coordinate system is screen coordinates; default
        /// (150, 50). Dragging sets it to the press-time value plus the drag offset.
        /// </summary>
        internal PointDoubleXY m_pnLocationScreenCoords;
        /// <summary>
        /// Decides which value a drag changes: the axis values through
        /// AdjustLocationAxisValueByUser, m_pnLocationScreenCoords, or m_pnLocationRelativeOffset.
        /// </summary>
        internal CoordinateSystem m_locationCoordSystem;
        /// <summary>
        /// Target in screen coordinates, default (0, 0).
        /// </summary>
        internal PointDoubleXY m_targetScreenCoord;
        /// <summary>
        /// Box offset from the target, used with RelativeCoordinatesToTarget; default (0, −60). A
        /// drag sets it to the press-time offset plus the drag offset.
        /// </summary>
        internal PointDoubleXY m_pnLocationRelativeOffset;
        internal AnnotationTextStyle m_textStyle;
        /// <summary>
        /// Box size in screen pixels, default 100×50.
        /// </summary>
        internal SizeDoubleXY m_sizeScreenCoords;
        /// <summary>
        /// Arrow tip at the box end of the line. init sets it to Circle.
        /// </summary>
        internal ArrowStyle m_arrowStyleBegin;
        /// <summary>
        /// User fill settings. The geometry builders colour their triangles with m_fillColorArgb
        /// instead; ClearFillRenderingVariables calls laajj on this object.
        /// </summary>
        internal Fill m_fill;
        internal Shadow m_shadow;
        /// <summary>
        /// Border line settings. Every border polyline and UpdateBorderBounds use its width; the
        /// bounds grow by that width on each side.
        /// </summary>
        internal LineStyle m_lineStyleBorder;
        internal LineStyle m_lineStyleArrow;
        /// <summary>
        /// Rotation in degrees. ComputeBoxTransform applies it as a negative angle in radians.
        /// Mouse rotation keeps it within (−360, 360) through the % operator.
        /// </summary>
        internal double m_dAngle;
        /// <summary>
        /// Value exposed by LayerGrouping. Nothing in this class reads it while building geometry.
        /// </summary>
        internal bool m_bLayerGrouping;

        /// <summary>
        /// Location in axis values. UpdateGdiGeometry saves its X and Y before GetLocations and
        /// writes them back afterwards when the location is in screen coordinates.
        /// </summary>
        [NonSerialized]
        internal PointDoubleXY m_locationAxisValues;
        [NonSerialized]
        internal PointDoubleXY m_targetAxisValues;
        /// <summary>
        /// Screen location at the moment the button went down. The screen-coordinate drag and
        /// anchor adjust add the cursor movement to it.
        /// </summary>
        [NonSerialized]
        internal PointFloat m_locationScreenOnButtonDown;
        /// <summary>
        /// Relative offset at the press. It is captured both on ButtonDown and when the Selecting
        /// state is entered, and drags add their movement to it.
        /// </summary>
        [NonSerialized]
        internal PointFloat m_locationOffsetOnButtonDown;
        /// <summary>
        /// Direction in radians from the render location to the cursor when rotation started, with
        /// the y difference reversed. Each later move subtracts it from the current direction.
        /// </summary>
        [NonSerialized]
        internal double m_rotationStartDirection;
        /// <summary>
        /// m_dAngle when rotation started. The new angle is this value plus the change in cursor
        /// direction.
        /// </summary>
        [NonSerialized]
        internal double m_angleOnRotationStart;

        /// <summary>
        /// Marked for update.
        /// </summary>
        [NonSerialized]
        internal bool[] m_needsUpdate = new bool[2];

        /// <summary>
        /// Resize nib under mouse.
        /// </summary>
        [NonSerialized]
        internal int m_hoveredResizeNib = -1;

        /// <summary>
        /// Resize nib selected with button down.
        /// </summary>
        [NonSerialized]
        private int m_activeResizeNib = -1;

        /// <summary>
        /// Text draw items. They are recreated in the constructor, init and OnDeserialized; Dispose
        /// passes the list to ExtensionsClass.xcxdm and then drops it.
        /// </summary>
        [NonSerialized]
        internal List<BatchTextDrawItem> m_textDrawItems = new List<BatchTextDrawItem>();

        /// <summary>
        /// ARGB colour with alpha 100 passed to every fill triangle list, and used for the GDI
        /// shadow, in both engines. It is rebuilt to the same value after deserialization.
        /// </summary>
        [NonSerialized]
        private int m_fillColorArgb = ColorRD.FromArgb(100, ColorRD.Green).ToArgb();

        /// <summary>
        /// Measured text extent. Empty means measure again. set_text, FreeDrawData with mpmej or a
        /// freeing cause, and a text-style change notification in xvryd all empty it.
        /// </summary>
        [NonSerialized]
        internal RectangleRD m_textRect = RectangleRD.Empty;

        /// <summary>
        /// Shape and arrow layout, default RectangleArrow. HasArrow, HasArrowLine,
        /// GetRenderingNeeds and the builders all switch on it.
        /// </summary>
        internal AnnotationStyle m_style = AnnotationStyle.RectangleArrow;
        /// <summary>
        /// Coordinate system in which the target is given, default axis values.
        /// </summary>
        internal AnnotationTargetCoordinates m_targetCoordSystem = AnnotationTargetCoordinates.AxisValues;
        internal ArrowStyle m_arrowStyleEnd = ArrowStyle.Arrow;
        /// <summary>
        /// Requested arrow tip width/height ratio. The ArrowEndAspectRatio setter clamps it to at
        /// least 1e−6 and caches its square root in m_arrowTipAspect.
        /// </summary>
        internal double m_dArrowEndAspectRatio = 1.0;
        /// <summary>
        /// Square root of the tip ratio that is passed to MakeLineAndArrowTips. BuildGeometry
        /// recomputes it only when it is 0. For example, a ratio of 4 gives 2.
        /// </summary>
        [NonSerialized]
        internal double m_arrowTipAspect = 1.0;
        /// <summary>
        /// Each of the four allow flags makes CreateNibs build its nib. Without that nib,
        /// DetectNibUnderCursor cannot report it and the matching drag never starts.
        /// </summary>
        internal bool m_bAllowRotateByMouse = true;
        internal bool m_bAllowAnchorAdjustByMouse = true;
        internal bool m_bAllowResizeByMouse = true;
        internal bool m_bAllowTargetMoveByMouse = true;
        /// <summary>
        /// Border switch. The primary builders skip the outline when it is false, but the shape
        /// branch of BuildGeometry still runs for it when shape is true.
        /// </summary>
        internal bool m_bBorderVisible = true;
        /// <summary>
        /// Annotation text. Rows are split at any of "\r\n", "\n" or "\r".
        /// </summary>
        internal string m_strText = "Annotation";
        /// <summary>
        /// Padding in pixels around text. The AutoSizePadding setter keeps it at 0 or more, and it
        /// is used in text placement and in CalculateAutoSize.
        /// </summary>
        internal int m_iAutoSizePadding = 12;
        /// <summary>
        /// Requested corner radius. The setter keeps it at 1 or more, and the rounded builders cap
        /// it at half the box width and half the box height.
        /// </summary>
        internal int m_iCornerRoundRadius = 10;

        #endregion Variables

        #region Abstract

        /// <summary>
        /// Screen point the arrow or callout points to for the given graph size and page.
        /// GetRenderingNeeds drops the arrow when either coordinate is NaN.
        /// </summary>
        internal abstract PointFloat GetTargetLocation(double graphWidth, double graphHeight, int sweepIndex = 0);
        /// <summary>
        /// Screen point where the box anchor is placed. ComputeBoxTransform translates the box
        /// there, and it is the start of the arrow line.
        /// </summary>
        internal abstract PointFloat GetRenderLocation(double graphWidth, double graphHeight, int sweepIndex = 0);
        /// <summary>
        /// Box size in pixels before callout growth. GetLocations also returns it as the starting
        /// adjusted size.
        /// </summary>
        internal abstract SizeFloat GetRenderSize(double graphWidth, double graphHeight, int sweepIndex = 0);
        internal abstract SizeFloat GetCurrentSize();
        /// <summary>
        /// Called during a drag in axis-value location mode, after AdjustLocationAxisValueByUser.
        /// Setting the flag to true adds bit 32768 to the change notification that follows.
        /// </summary>
        internal abstract void RaiseLocationChangedByUser(ref bool cancelRendering);
        /// <summary>
        /// Called after MoveTargetLocationByUser while the target nib is dragged. A true flag adds
        /// bit 32768 to the notification.
        /// </summary>
        internal abstract void RaiseTargetChangedByUser(ref bool cancelRendering);
        /// <summary>
        /// Applies a resize from the press-time snapshot. vubia passes side changes in the order
        /// top, right, bottom, left, and passes keepAnchor false only for the axis-boundary drag of
        /// AnnotationXY.
        /// </summary>
        internal abstract void ResizeByUser(PointFloat renderLocation, PointFloat[] corners, SizeFloat size, PointFloat boxCenter, PointFloat renderLocation2, float deltaTop, float deltaRight, float deltaBottom, float deltaLeft, bool keepAnchor = true);
        /// <summary>
        /// True when the size follows the text. UseTriangleTextAlignment uses it to force
        /// centre-top text in triangles.
        /// </summary>
        internal abstract bool IsAutoSized();

        #endregion Abstract

        #region Initialization

        /// <summary>
        /// Default constructor.
        /// </summary>
        internal AnnotationBase()
        {
            // Builds default sub-objects without an owner view.
            init();
        }

        /// <summary>
        /// Constructor where the calling view object is specified.
        /// </summary>
        /// <param name="owner">Object that will contain this one.</param>
        public AnnotationBase(ViewBase owner)
            :
                base((IChartNode)owner)
        {
            // The constructor body sets these defaults before the owner is stored and init builds
            // the owned sub-objects.
            m_needsUpdate = new bool[2];
            m_hoveredResizeNib = -1;
            m_activeResizeNib = -1;
            m_textDrawItems = new List<BatchTextDrawItem>();
            m_fillColorArgb = ColorRD.FromArgb(100, ColorRD.Green).ToArgb();

            m_textRect = RectangleRD.Empty;

            m_style = AnnotationStyle.RectangleArrow;
            m_targetCoordSystem = AnnotationTargetCoordinates.AxisValues;

            m_arrowStyleEnd = ArrowStyle.Arrow;

            m_dArrowEndAspectRatio = 1.0;
            m_arrowTipAspect = 1.0;

            m_bAllowRotateByMouse = true;
            m_bAllowAnchorAdjustByMouse = true;
            m_bAllowResizeByMouse = true;
            m_bAllowTargetMoveByMouse = true;

            m_bBorderVisible = true;

            m_strText = "Annotation";
            m_iAutoSizePadding = 12;
            m_iCornerRoundRadius = 10;

            // Set owner.
            m_ownerView = owner;

            // Initialize
            init();
        }

        /// <summary>
        /// Initialize.
        /// </summary>
        private void init()
        {
            // Guards against a second init on the same instance. The flag is set only as the last
            // step, so an exception partway through leaves it false.
            if (m_bConstructed)
                throw new Exception("'init()' called multiple times.");

            // Each init* helper disposes any previous object and creates a new one with this
            // annotation as parent. On first construction all of them are null, so only the
            // creation runs.
            initSizeScreenCoord();
            initLocationScreenCoord();
            initAnchor();
            // 255 makes both default gradient colours fully opaque.
            initFill(255);
            initBorderLineStyle();
            initText();
            initNibStyle();
            initArrowLineStyle();

            // Default arrow has a circle at the box end and an arrowhead at the target.
            m_arrowStyleBegin = ArrowStyle.Circle;
            m_arrowStyleEnd = ArrowStyle.Arrow;

            initShadow();
            // tvsdf is the value that the AllowAnchorAdjust and AllowTargetMove setters produce
            // when both flags are true. Their transitions map tvsdd to anchor only, tvsde to
            // target only and tvsdc to neither, so this matches both defaults being true.
            m_bAllowSecondaryDragging = DraggableObject.xcihm.tvsdf;

            m_textLocation0 = default(PointFloat);
            // Page 1 text position starts at float.MinValue on both axes, unlike page 0 which
            // starts at zero. BuildGeometry or BuildGdiGeometry for page 1 overwrites it.
            m_textLocation1 = new PointFloat(float.MinValue, float.MinValue);
            m_textCenter0 = default(PointFloat);
            m_textCenter1 = default(PointFloat);

            // Border fill with no parent, set to a single white colour.
            // ClearFillRenderingVariables resets it together with m_fill, and Dispose releases it.
            m_fillBorder = new Fill((IChartNode)null);
            ChartTools.wxpne(ref m_fillBorder.qqfef, ColorRD.White, ref m_fillBorder.m_colorUI);
            m_fillBorder.m_enumStyle = RectFillStyle.ColorOnly;
            m_fillBorder.m_enumGradientFillType = GradientFill.Solid;

            // These two run after the other sub-objects, and like the rest they fall back cleanly
            // if a value already exists.
            initLocationRelativeOffset();
            initTargetScreenCoord();

            // Four slots per corner array. ComputeBoxTransform and the press snapshot in vubia
            // both loop over exactly four corners.
            m_boxCorners0 = new PointFloat[4];
            m_boxCorners1 = new PointFloat[4];
            m_boxCornersOnButtonDown0 = new PointFloat[4];
            m_boxCornersOnButtonDown1 = new PointFloat[4];

            m_textDrawItems = new List<BatchTextDrawItem>();

            m_locationAxisValues = new PointDoubleXY();
            m_targetAxisValues = new PointDoubleXY();
            // Marks construction as finished, so any further init call throws.
            m_bConstructed = true;
        }

        /// <summary>
        /// Runs after deserialization. Fields marked NonSerialized come back null, zero or false,
        /// so this rebuilds the caches and clears interaction state; init is not called here.
        /// </summary>
        [OnDeserialized()]
        protected void OnDeserialized(StreamingContext context)
        {
            // Axis values are NonSerialized and are recreated empty; GetLocations and the
            // subclasses refill them.
            m_locationAxisValues = new PointDoubleXY();

            // Page 0 is marked for a geometry rebuild and page 1 is not.
            m_needsUpdate = new bool[] { true, false };
            m_arrowTipAspect = 1.0;

            // Any press, hover or resize in progress when the object was saved is dropped.
            m_resizeState = ResizeState.None;
            m_hoveredResizeNib = -1;
            m_activeResizeNib = -1;

            m_locationAxisValues = new PointDoubleXY();

            // No nib counts as hovered until the next hit test.
            m_nibUnderCursor = NibState.NotOver;
            m_textDrawItems = new List<BatchTextDrawItem>();

            m_textRect = RectangleRD.Empty;

            // Text positions return to their constructor values, with page 1 at float.MinValue.
            m_textLocation0 = default(PointFloat);
            m_textLocation1 = new PointFloat(float.MinValue, float.MinValue);
            m_textCenter0 = default(PointFloat);
            m_textCenter1 = default(PointFloat);

            // Fresh four-element corner and snapshot arrays, as in init.
            m_boxCorners0 = new PointFloat[4];
            m_boxCorners1 = new PointFloat[4];
            m_boxCornersOnButtonDown0 = new PointFloat[4];
            m_boxCornersOnButtonDown1 = new PointFloat[4];

            m_fillColorArgb = ColorRD.FromArgb(100, ColorRD.Green).ToArgb();
            m_locationAxisValues = new PointDoubleXY();
            m_targetAxisValues = new PointDoubleXY();
        }

        /// <summary>
        /// Default box of 100×50 pixels.
        /// </summary>
        private void initSizeScreenCoord()
        {
            if (m_sizeScreenCoords != null)
                m_sizeScreenCoords.Dispose();

            m_sizeScreenCoords = new SizeDoubleXY(this, 100.0, 50.0);
        }

        /// <summary>
        /// Default screen location (150, 50).
        /// </summary>
        private void initLocationScreenCoord()
        {
            if (m_pnLocationScreenCoords != null)
                m_pnLocationScreenCoords.Dispose();

            m_pnLocationScreenCoords = new PointDoubleXY(this, 150.0, 50.0);
        }

        /// <summary>
        /// Default anchor at the box centre.
        /// </summary>
        private void initAnchor()
        {
            if (m_pnAnchor != null)
                m_pnAnchor.Dispose();

            m_pnAnchor = new PointDoubleXY(this, 0.5, 0.5);
        }

        /// <summary>
        /// Linear gradient between two fixed colours at the given alpha. ChartTools.wxpnd is given
        /// each UI colour field together with its paired field.
        /// </summary>
        private void initFill(int alpha)
        {
            if (m_fill != null)
                m_fill.Dispose();

            m_fill = new Fill(this);
            ChartTools.wxpnd(ref m_fill.m_colorUI, ExtensionsClass.xcxbi(ColorRD.FromArgb(alpha, 255, 255, 192)), ref m_fill.qqfef);
            ChartTools.wxpnd(ref m_fill.m_colorGradientUI, ExtensionsClass.xcxbi(ColorRD.FromArgb(alpha, 255, 128, 0)), ref m_fill.qqfej);
            // Linear is chosen here, so the default fill is a gradient rather than a single
            // colour.
            m_fill.m_enumGradientFillType = GradientFill.Linear;
        }

        /// <summary>
        /// Border default: colour from DefaultColors.AnnotationBorder, width 2, normal
        /// antialiasing. The white temporary style is rebuilt alongside it.
        /// </summary>
        private void initBorderLineStyle()
        {
            if (m_lineStyleBorder != null)
                m_lineStyleBorder.Dispose();

            m_lineStyleBorder = new LineStyle(this);
            ChartTools.wxpne(ref m_lineStyleBorder.qqfef, ExtensionsClass.xcxbf(DefaultColors.AnnotationBorder), ref m_lineStyleBorder.m_colorUI);
            m_lineStyleBorder.m_dWidth = 2.0;
            m_lineStyleBorder.m_enumAntiAliasing = LineAntialias.Normal;

            // The temporary style is replaced on each border reset, and the old one is disposed
            // first.
            if (m_lineStyleTemp != null)
                m_lineStyleTemp.Dispose();

            m_lineStyleTemp = new LineStyle();
            ChartTools.wxpne(ref m_lineStyleTemp.qqfef, ColorRD.White, ref m_lineStyleTemp.m_colorUI);
            m_lineStyleTemp.m_dWidth = 1;
        }

        /// <summary>
        /// The text style is created with eexea.rdajo, and its shadow is turned off.
        /// </summary>
        private void initText()
        {
            if (m_textStyle != null)
                m_textStyle.Dispose();

            m_textStyle = new AnnotationTextStyle(this, eexea.rdajo);
            // Turns off the text shadow set on the new text style.
            m_textStyle.m_shadow.m_style = TextShadowStyle.Off;
        }

        /// <summary>
        /// Default nib appearance. CreateNibs reads its colour, alpha and size factor.
        /// </summary>
        private void initNibStyle()
        {
            if (m_nibStyle != null)
                m_nibStyle.Dispose();

            m_nibStyle = new AnnotationNibStyle(this);
        }

        /// <summary>
        /// Arrow default: colour from DefaultColors.AnnotationArrow, width 3, normal antialiasing.
        /// </summary>
        private void initArrowLineStyle()
        {
            if (m_lineStyleArrow != null)
                m_lineStyleArrow.Dispose();

            m_lineStyleArrow = new LineStyle(this);
            ChartTools.wxpne(ref m_lineStyleArrow.qqfef, ExtensionsClass.xcxbf(DefaultColors.AnnotationArrow), ref m_lineStyleArrow.m_colorUI);
            m_lineStyleArrow.m_dWidth = 3;
            m_lineStyleArrow.m_enumAntiAliasing = LineAntialias.Normal;
        }

        /// <summary>
        /// Shadow offset of 3 pixels right and down. BuildGeometry shifts the fill by it, and
        /// BuildGdiGeometry adds it to every fill point.
        /// </summary>
        private void initShadow()
        {
            if (m_shadow != null)
                m_shadow.Dispose();

            m_shadow = new Shadow(this);
            m_shadow.m_offset.m_iX = 3;
            m_shadow.m_offset.m_iY = 3;
        }

        /// <summary>
        /// Default offset (0, −60) from the target for relative placement.
        /// </summary>
        private void initLocationRelativeOffset()
        {
            if (m_pnLocationRelativeOffset != null)
                m_pnLocationRelativeOffset.Dispose();

            m_pnLocationRelativeOffset = new PointDoubleXY(this, 0.0, -60.0);
        }

        /// <summary>
        /// Default target at screen (0, 0).
        /// </summary>
        private void initTargetScreenCoord()
        {
            if (m_targetScreenCoord != null)
                m_targetScreenCoord.Dispose();

            m_targetScreenCoord = new PointDoubleXY(this, 0.0, 0.0);
        }

        #region Property set-help methods

        /// <summary>
        /// Replaces the nib style. The old object is disposed only when a different instance is
        /// assigned, so reassigning the same object keeps it alive. The new value is reparented
        /// through ylogk(this), and null falls back to a fresh default, so the field is never left
        /// null.
        /// </summary>
        private void set_nibstyle(AnnotationNibStyle value)
        {
            if (m_nibStyle != null && m_nibStyle != value)
                m_nibStyle.Dispose();

            m_nibStyle = value;

            // ylogk(this) attaches the assigned object to this annotation as its parent.
            if (m_nibStyle != null)
                m_nibStyle.ylogk(this);
            else
                initNibStyle();
        }

        /// <summary>
        /// Same replace, dispose and reparent pattern as set_nibstyle; null restores the centre
        /// anchor through initAnchor.
        /// </summary>
        private void set_anchor(PointDoubleXY value)
        {
            if (m_pnAnchor != null && m_pnAnchor != value)
                m_pnAnchor.Dispose();

            m_pnAnchor = value;

            if (m_pnAnchor != null)
                m_pnAnchor.ylogk(this);
            else
                initAnchor();
        }

        /// <summary>
        /// Same pattern for the screen location; null restores (150, 50).
        /// </summary>
        private void set_locscrcool(PointDoubleXY value)
        {
            if (m_pnLocationScreenCoords != null && m_pnLocationScreenCoords != value)
                m_pnLocationScreenCoords.Dispose();

            m_pnLocationScreenCoords = value;

            if (m_pnLocationScreenCoords != null)
                m_pnLocationScreenCoords.ylogk(this);
            else
                initLocationScreenCoord();
        }

        /// <summary>
        /// Same pattern for the target screen point; null restores (0, 0).
        /// </summary>
        private void set_tarscrcoo(PointDoubleXY value)
        {
            if (m_targetScreenCoord != null && m_targetScreenCoord != value)
                m_targetScreenCoord.Dispose();

            m_targetScreenCoord = value;

            if (m_targetScreenCoord != null)
                m_targetScreenCoord.ylogk(this);
            else
                initTargetScreenCoord();
        }

        /// <summary>
        /// Same pattern for the relative offset; null restores (0, −60).
        /// </summary>
        private void set_locrelofs(PointDoubleXY value)
        {
            if (m_pnLocationRelativeOffset != null && m_pnLocationRelativeOffset != value)
                m_pnLocationRelativeOffset.Dispose();

            m_pnLocationRelativeOffset = value;

            if (m_pnLocationRelativeOffset != null)
                m_pnLocationRelativeOffset.ylogk(this);
            else
                initLocationRelativeOffset();
        }

        /// <summary>
        /// Same pattern for the text style; null rebuilds it through initText with its shadow off.
        /// </summary>
        private void set_txtstyle(AnnotationTextStyle value)
        {
            if (m_textStyle != null && m_textStyle != value)
                m_textStyle.Dispose();

            m_textStyle = value;

            if (m_textStyle != null)
                m_textStyle.ylogk(this);
            else
                initText();
        }

        /// <summary>
        /// Same pattern for the size; null restores 100×50.
        /// </summary>
        private void set_sizscrcoo(SizeDoubleXY value)
        {
            if (m_sizeScreenCoords != null && m_sizeScreenCoords != value)
                m_sizeScreenCoords.Dispose();

            m_sizeScreenCoords = value;

            if (m_sizeScreenCoords != null)
                m_sizeScreenCoords.ylogk(this);
            else
                initSizeScreenCoord();
        }

        /// <summary>
        /// Same pattern for the fill; null rebuilds the opaque default gradient.
        /// </summary>
        private void set_fill(Fill value)
        {
            if (m_fill != null && m_fill != value)
                m_fill.Dispose();

            m_fill = value;

            if (m_fill != null)
                m_fill.ylogk(this);
            else
                initFill(255);
        }

        /// <summary>
        /// Same pattern for the shadow; null restores the 3-pixel offset.
        /// </summary>
        private void set_shadow(Shadow value)
        {
            if (m_shadow != null && m_shadow != value)
                m_shadow.Dispose();

            m_shadow = value;

            if (m_shadow != null)
                m_shadow.ylogk(this);
            else
                initShadow();
        }

        /// <summary>
        /// Same pattern for the border style; null also rebuilds the white temporary style, because
        /// initBorderLineStyle recreates both.
        /// </summary>
        private void set_linestylebor(LineStyle value)
        {
            if (m_lineStyleBorder != null && m_lineStyleBorder != value)
                m_lineStyleBorder.Dispose();

            m_lineStyleBorder = value;

            if (m_lineStyleBorder != null)
                m_lineStyleBorder.ylogk(this);
            else
                initBorderLineStyle();
        }

        /// <summary>
        /// Same pattern for the arrow line style; null restores width 3.
        /// </summary>
        private void set_linestylearo(LineStyle value)
        {
            if (m_lineStyleArrow != null && m_lineStyleArrow != value)
                m_lineStyleArrow.Dispose();

            m_lineStyleArrow = value;

            if (m_lineStyleArrow != null)
                m_lineStyleArrow.ylogk(this);
            else
                initArrowLineStyle();
        }

        /// <summary>
        /// Stores the text and drops the cached rows, row count and text rectangle, so the next
        /// UpdateTextRows or CalculateAutoSize splits and measures again. Null is accepted; both of
        /// those methods skip splitting for null or empty text.
        /// </summary>
        private void set_text(string value)
        {
            m_strText = value;
            m_sRowStrings = null;
            m_iRowCount = 0;
            m_textRect = RectangleRD.Empty;
        }

        #endregion Property set-help methods

        #endregion Initialization

        #region Methods

        /// <summary>
        /// Call to move annotation backwards or forwards in Z-order.
        /// </summary>
        /// <param name="action">How to move this annotation.</param>
        public void ChangeOrder(OrderChangeAction action)
        {
            // The reordering is not done here. It is sent up as a change notification with flag
            // 8192u and the enum name as the comment, and xvryd forwards it to the base class.
            xvryd(this, this, 8192u, action.ToString());
        }

        /// <summary>
        /// Dispose.
        /// </summary>
        /// <param name="disposing">Is called from Dispose().</param>
        protected override void Dispose(bool disposing)
        {
            // Only an explicit Dispose releases the owned sub-objects. The reference clearing
            // after this block runs on both paths.
            if (disposing == true)
            {
                if (m_pnAnchor != null)
                    m_pnAnchor.Dispose();

                if (m_locationAxisValues != null)
                    m_locationAxisValues.Dispose();

                if (m_pnLocationRelativeOffset != null)
                    m_pnLocationRelativeOffset.Dispose();

                if (m_pnLocationScreenCoords != null)
                    m_pnLocationScreenCoords.Dispose();

                if (m_targetAxisValues != null)
                    m_targetAxisValues.Dispose();

                if (m_targetScreenCoord != null)
                    m_targetScreenCoord.Dispose();

                if (m_sizeScreenCoords != null)
                    m_sizeScreenCoords.Dispose();

                if (m_fill != null)
                    m_fill.Dispose();

                if (m_fillBorder != null)
                    m_fillBorder.Dispose();

                if (m_lineStyleArrow != null)
                    m_lineStyleArrow.Dispose();

                if (m_lineStyleBorder != null)
                    m_lineStyleBorder.Dispose();

                // The text draw items are handed to ExtensionsClass.xcxdm rather than disposed one
                // by one here.
                if (m_textDrawItems != null)
                    ExtensionsClass.xcxdm(m_textDrawItems);

                if (m_lineStyleTemp != null)
                    m_lineStyleTemp.Dispose();

                if (m_nibStyle != null)
                    m_nibStyle.Dispose();

                if (m_shadow != null)
                    m_shadow.Dispose();

                if (m_textStyle != null)
                    m_textStyle.Dispose();

                // Arrow temporaries are released here, and only on the disposing path.
                FreeArrowData();
            }

            // References are cleared even when not disposing, so a finalized object holds nothing.
            m_pnLocationScreenCoords = null;
            m_pnLocationRelativeOffset = null;
            m_pnAnchor = null;
            m_targetScreenCoord = null;
            m_sizeScreenCoords = null;

            // With disposing true this also marks both pages and qqfet before dropping the GDI
            // references.
            ClearGdiData(disposing);
            // FreeRenderData releases and clears a page's draw data only when disposing is true;
            // otherwise these two calls do nothing.
            FreeRenderData(0, disposing);
            FreeRenderData(1, disposing);

            // Corner arrays are dropped, so any use of this annotation after Dispose meets null
            // arrays.
            m_boxCornersOnButtonDown0 = null;
            m_boxCornersOnButtonDown1 = null;
            m_boxCorners0 = null;
            m_boxCorners1 = null;

            m_resizeNibs0 = null;
            m_resizeNibs1 = null;
            m_fill = null;
            m_fillBorder = null;
            m_lineStyleArrow = null;
            m_lineStyleBorder = null;
            m_textDrawItems = null;
            m_lineStyleTemp = null;
            m_nibStyle = null;
            m_ownerView = null;
            m_shadow = null;
            m_textStyle = null;

            m_arrowBeginTipTemp = null;
            m_arrowEndTipTemp = null;
            m_arrowLineTemp = null;

            // The base class is released last, after this class has dropped its own references.
            base.Dispose(disposing);
        }

        /// <summary>
        /// Frees arrow rendering resources.
        /// </summary>
        private void FreeArrowData()
        {
            // Each arrow temporary is passed to ExtensionsClass.xcxec and then cleared. With the
            // temporaries null, the next MakeLineAndArrowTips call starts from nothing, as it must
            // after an arrow style change.
            ExtensionsClass.xcxec(m_arrowBeginTipTemp);
            ExtensionsClass.xcxec(m_arrowEndTipTemp);
            ExtensionsClass.xcxec(m_arrowLineTemp);

            // The page slots m_arrowLine0 and m_arrowLine1 are not touched here.
            m_arrowBeginTipTemp = null;
            m_arrowEndTipTemp = null;
            m_arrowLineTemp = null;
        }

        /// <summary>
        /// Frees the rendering resources.
        /// </summary>
        /// <param name="coordinateSystemIndex">Coordinate system index.</param>
        /// <param name="disposing">Disposing.</param>
        internal void FreeRenderData(int coordinateSystemIndex, bool disposing)
        {
            // Index 0 selects page 0, and any other value selects page 1. Without disposing,
            // neither branch does anything.
            if (coordinateSystemIndex == 0)
            {
                if (disposing)
                {
                    // DrawData.Dispose receives the whole resize nib array; the other items go one
                    // at a time through ExtensionsClass.xcxec.
                    DrawData.Dispose(m_resizeNibs0);
                    ExtensionsClass.xcxec(m_fillData0);
                    ExtensionsClass.xcxec(m_shadowData0);
                    ExtensionsClass.xcxec(m_arrowLine0);
                    ExtensionsClass.xcxec(m_arrowBeginTip0);
                    ExtensionsClass.xcxec(m_arrowEndTip0);
                    ExtensionsClass.xcxec(m_borderData0);
                    ExtensionsClass.xcxec(m_extraData0);
                    ExtensionsClass.xcxec(m_rotateNib0);
                    ExtensionsClass.xcxec(m_anchorNib0);
                    ExtensionsClass.xcxec(m_targetNib0);
                    // Marks page 0 for a rebuild. If the flag array is missing, a new all-false
                    // array is created instead.
                    if (m_needsUpdate != null) m_needsUpdate[0] = true; else m_needsUpdate = new bool[2];
                    m_fillData0 = null;
                    m_shadowData0 = null;
                    m_arrowLine0 = null;
                    // Only the page 0 branch also clears the shared arrow temporaries.
                    m_arrowLineTemp = null;
                    m_arrowBeginTip0 = null;
                    m_arrowBeginTipTemp = null;
                    m_arrowEndTip0 = null;
                    m_arrowEndTipTemp = null;
                    m_borderData0 = null;
                    m_extraData0 = null;
                    m_resizeNibs0 = null;
                    m_rotateNib0 = null;
                    m_anchorNib0 = null;
                    m_targetNib0 = null;
                }
            }
            else
            {
                // Page 1 releases the same set of items as page 0, apart from the arrow
                // temporaries.
                if (disposing)
                {
                    DrawData.Dispose(m_resizeNibs1);
                    ExtensionsClass.xcxec(m_fillData1);
                    ExtensionsClass.xcxec(m_shadowData1);
                    ExtensionsClass.xcxec(m_arrowLine1);
                    ExtensionsClass.xcxec(m_arrowBeginTip1);
                    ExtensionsClass.xcxec(m_arrowEndTip1);
                    ExtensionsClass.xcxec(m_borderData1);
                    ExtensionsClass.xcxec(m_extraData1);
                    ExtensionsClass.xcxec(m_rotateNib1);
                    ExtensionsClass.xcxec(m_anchorNib1);
                    ExtensionsClass.xcxec(m_targetNib1);
                    // Page 1 rebuild flag, with the same null handling as page 0.
                    if (m_needsUpdate != null) m_needsUpdate[1] = true; else m_needsUpdate = new bool[2];
                    m_fillData1 = null;
                    m_shadowData1 = null;
                    m_arrowLine1 = null;
                    m_arrowBeginTip1 = null;
                    m_arrowEndTip1 = null;
                    m_borderData1 = null;
                    m_extraData1 = null;
                    m_resizeNibs1 = null;
                    m_rotateNib1 = null;
                    m_anchorNib1 = null;
                    m_targetNib1 = null;
                }
            }
        }

        #region Overrides

        /// <summary>
        /// The container interface path uses the default cause mpmef. That cause is not one of the
        /// three freeing causes, so it only marks page 0 for update.
        /// </summary>
        void IDDContainer.FreeDrawData()
        {
            FreeDrawData(eexep.mpmef);
        }

        /// <summary>
        /// ylogk calls this with mpmef after a sub-object reports a change, vubia calls it with
        /// mpmel when the selection toggles, and xvryd calls it with mpmej when the text style
        /// changes. It is virtual so that subclasses can add their own handling.
        /// </summary>
        internal virtual void FreeDrawData(eexep cause = eexep.mpmef)
        {
            // Any cause other than mpmeh, mpmeg and mpmem only marks page 0 and the whole object
            // for update and keeps the draw data. Those three free it.
            if (cause != eexep.mpmeh && cause != eexep.mpmeg && cause != eexep.mpmem)
            {
                // Sets the inherited qqfet flag, which vubia and ClearGdiData also set when
                // geometry must be refreshed.
                qqfet = true;
                if (m_needsUpdate != null) m_needsUpdate[0] = true;

                // mpmej additionally forgets the text measurement, so the next build measures the
                // text again.
                if (cause == eexep.mpmej)
                    m_textRect = RectangleRD.Empty;

                return;
            }

            // Freeing path: drop the text measurement and arrow temporaries, free both pages, then
            // reset the fill caches.
            m_textRect = RectangleRD.Empty;
            FreeArrowData();

            // Only mpmeh, mpmeg and mpmem get past the check above, so dispose is always true here.
            bool dispose = cause == eexep.mpmeh | cause == eexep.mpmeg || cause == eexep.mpmem;
            // Both pages are freed in one call, whichever page triggered it.
            FreeRenderData(0, dispose);
            FreeRenderData(1, dispose);

            // Fill objects are reset last, after all draw data referring to them is gone.
            ClearFillRenderingVariables();
        }

        /// <summary>
        /// Calls laajj on the fill and on the border fill when they exist. Nothing else is changed.
        /// </summary>
        internal void ClearFillRenderingVariables()
        {
            if (m_fill != null)
                m_fill.laajj();

            if (m_fillBorder != null)
                m_fillBorder.laajj();
        }

        /// <summary>
        /// Drops references to the GDI data without disposing it. With disposing true it also flags
        /// both pages and qqfet. BuildGdiGeometry calls it with true before building anything.
        /// </summary>
        internal virtual void ClearGdiData(bool disposing)
        {
            if (disposing)
            {
                m_needsUpdate[0] = true;
                m_needsUpdate[1] = true;
                qqfet = true;
            }

            // All six GDI references are cleared, so a failed GDI build leaves nothing stale to
            // draw.
            m_gdiFill = null;
            m_gdiShadow = null;

            m_gdiArrowLine = null;
            m_gdiArrowBeginTip = null;
            m_gdiArrowEndTip = null;
            m_gdiBorder = null;
        }

        /// <summary>
        /// Throws a ChartException when qqfec is already a different, non-null view, so one
        /// annotation cannot serve two views at once. A null view returns false without throwing.
        /// </summary>
        internal bool IsAttachedTo(ViewBase view)
        {
            if (qqfec != null && view != null && (object)qqfec != view)
                throw new ChartException(this, MessageType.InvalidOwnerViewForItem, "Annotation object can not be assigned for two different views at the same time. Check annotation or view.", true);

            // True only when qqfec is this view and ExtensionsClass.xcxeb(qqfed, false) is also
            // true.
            return qqfec != null && view != null && (object)qqfec == view && ExtensionsClass.xcxeb(qqfed, false);
        }

        /// <summary>
        /// Simplifies checking that annotation has arrow.
        /// </summary>
        /// <returns>True if this annotation type has at least arrow end.</returns>
        internal bool HasArrow()
        {
            // Seven styles count here, including both callouts, which have a pointer but no line.
            // HasArrowLine lists only the five styles that draw a line.
            return m_style == AnnotationStyle.Arrow ||
                m_style == AnnotationStyle.Callout ||
                m_style == AnnotationStyle.EllipseArrow ||
                m_style == AnnotationStyle.RectangleArrow ||
                m_style == AnnotationStyle.RoundedRectangleArrow ||
                m_style == AnnotationStyle.RoundedCallout ||
                m_style == AnnotationStyle.TriangleArrow;
        }

        /// <summary>
        /// Splits text to rows and measures them.
        /// </summary>
        /// <param name="gdi">Check GDI rendering engine instead of the primary one.</param>
        internal void UpdateTextRows(bool gdi = false)
        {
            // The font is read before the engine check, so m_textStyle must not be null even when
            // the method returns early.
            SharedFont font = m_textStyle.qqfeg;

            // Without the requested engine (dsvhe for gdi, m_rd otherwise) nothing is changed.
            if (qqfed == null || (gdi && qqfed.dsvhe == null) || (!gdi && qqfed.m_rd == null))
                return;

            // rowCount keeps the previous row count and is replaced by the new one only when the
            // text is non-empty.
            int rowCount = m_iRowCount;
            m_sRowStrings = null;
            m_iRowCount = 0;
            // Empty or null text leaves m_sRowStrings null and m_iRowCount 0.
            if (m_strText != null && 0 < m_strText.Length)
            {
                // Splitting keeps empty rows, so blank lines count toward the height. At each
                // position the separators are tried in array order, so "\r\n" is one break. For
                // example, "A\r\nB\n\nC" gives four rows: A, B, an empty row and C.
                m_sRowStrings = m_strText.Split(new string[] { System.Environment.NewLine, "\n", "\r\n", "\r" }, System.StringSplitOptions.None);
                m_iRowCount = rowCount = m_sRowStrings.Length;
            }

            // Row height comes from eexfu.egxln given the font and the qqfed.dsvcm measuring
            // method, even on the GDI path.
            m_fRowHeight = eexfu.egxln(font, qqfed.dsvcm);

            // For a single row the width array first takes the current text width; the measuring
            // block below normally overwrites it.
            if (rowCount == 1)
                m_fRowWidths = new float[] { m_textRect.Width };

            // The measuring block runs whenever there is at least one row or the stored rectangle
            // is empty. A new rectangle is started and widened to the widest row.
            if (rowCount >= 1 || m_textRect.Height <= 0f || m_textRect.Width <= 0f)
            {
                if (m_strText != null && 0 < m_strText.Length)
                {
                    m_textRect = new RectangleRD();

                    m_fRowWidths = new float[rowCount];

                    for (int r = 0; r < rowCount; r++)
                    {
                        string str = m_sRowStrings[r];
                        // Whitespace-only rows get width 0 and are not measured, so they never
                        // widen the rectangle.
                        if (string.IsNullOrWhiteSpace(str))
                        {
                            m_fRowWidths[r] = 0;
                            continue;
                        }
                        // Each row is measured with the primary engine's qqfed.dsvcm.
                        RectangleRD trect = qqfed.dsvcm(str, font);
                        m_fRowWidths[r] = trect.Width;

                        m_textRect.Width = Math.Max(m_textRect.Width, trect.Width);
                    }
                }
            }

            // Height is the row height times the row count. For example, three rows of 14 pixels
            // give 42.
            m_textRect.Height = m_fRowHeight * rowCount;
        }

        /// <summary>
        /// Updates annotation geometry.
        /// </summary>
        /// <param name="graphWidth">Graph width.</param>
        /// <param name="graphHeight">Graph height.</param>
        /// <param name="sweepIndex">Graph sweeping page index.</param>
        internal void UpdateGeometry(double graphWidth, double graphHeight, int sweepIndex)
        {
            // Needs the primary engine. Without it the stored page data stays as it was.
            if (qqfed == null || qqfed.m_rd == null)
                return;

            bool arrow;
            bool shape;

            // Decides first whether an arrow and a shape are needed; a NaN target removes the
            // arrow.
            GetRenderingNeeds(out arrow, out shape, graphWidth, graphHeight, sweepIndex);

            PointFloat targetLocation;
            PointFloat renderLocation;
            SizeFloat renderSize;
            SizeFloat adjustedRenderSize;
            // gdi false: the primary path takes the subclass locations unchanged.
            GetLocations(graphWidth, graphHeight, sweepIndex, out targetLocation, out renderLocation, out renderSize, out adjustedRenderSize, false);

            // Only BuildGeometry writes the page slots and clears the update flag for this page.
            BuildGeometry(sweepIndex, arrow, shape, targetLocation, renderLocation, renderSize, adjustedRenderSize);
        }

        /// <summary>
        /// Builds and stores all primary draw data for one page. The shape builders fill draw
        /// objects passed by reference, and the replaced objects are then released in the store
        /// block.
        /// </summary>
        internal void BuildGeometry(int sweepIndex, bool arrow, bool shape,
            PointFloat targetLocation, PointFloat renderLocation,
            SizeFloat renderSize, SizeFloat adjustedRenderSize)
        {
            // The texture anchor starts equal to the anchor and changes only when a callout
            // enlarges the adjusted size.
            m_textureCenter.X = (float)m_pnAnchor.m_dX;
            m_textureCenter.Y = (float)m_pnAnchor.m_dY;

            #region Arrow Lines Geometry

            // The arrow runs from the render location, which is the anchor point on the box, to
            // the target. MakeLineAndArrowTips receives the temporaries by reference so it can
            // reuse the previous objects.
            if (arrow == true)
            {
                // Rebuilds the cached square root only when it is 0. For example, a ratio of 2.25
                // gives 1.5.
                if (m_arrowTipAspect == 0)
                    m_arrowTipAspect = Math.Sqrt(m_dArrowEndAspectRatio);

                // Begin and end tip styles, width, pattern, antialiasing and colour all come from
                // the arrow line style.
                qqfed.m_rd.MakeLineAndArrowTips(
                        new PointFloat[]
                            {
                                new PointFloat(renderLocation.X, renderLocation.Y),
                                new PointFloat(targetLocation.X, targetLocation.Y)
                            },
                        (float)m_lineStyleArrow.m_dWidth, m_lineStyleArrow.m_enumPattern, m_lineStyleArrow.m_iPatternScale,
                        m_lineStyleArrow.m_enumAntiAliasing,
                        m_lineStyleArrow.qqfeq, m_lineStyleArrow.qqfef.ToArgb(),
                        m_arrowStyleBegin, m_arrowStyleEnd, (float)m_arrowTipAspect,
                        ref m_arrowLineTemp, ref m_arrowBeginTipTemp, ref m_arrowEndTipTemp);
            }
            else
            {
                // Without an arrow, any leftover temporaries are freed so that the store block
                // copies nulls into the page slots.
                if (m_arrowLineTemp != null || m_arrowBeginTipTemp != null || m_arrowEndTipTemp != null)
                    FreeArrowData();
            }
            #endregion Arrow Lines Geometry

            #region Render box center

            // pnTxtPts receives the corners as floats for the builders, and renderingPoints
            // receives the same rounded values to store as m_boxCorners.
            Vector2[] pnTxtPts = new Vector2[4];
            PointFloat[] renderingPoints = new PointFloat[4];

            Vector2 boxCenter;
            Matrix transform;
            Vector2 topLeft;
            Vector2 topRight;
            Vector2 bottomLeft;
            // Returns the box centre in unrotated box space plus the full transform, and fills
            // both corner arrays.
            ComputeBoxTransform(renderLocation, renderSize, pnTxtPts, renderingPoints, out boxCenter, out transform, out topLeft, out topRight, out bottomLeft);

            // Maps the local centre to screen space. For a 100×50 box with the default anchor, no
            // rotation and location (200, 100), the local centre (50, 25) becomes (0, 0) after the
            // anchor shift and then (200, 100).
            boxCenter = Vector2.TransformCoordinate(boxCenter, transform);
            PointFloat renderBoxCenter = new PointFloat(boxCenter.X, boxCenter.Y);

            #endregion Render box center

            #region Shape rendering data

            // The existing page objects are fed to the builders so they can refill them in place.
            DrawData fillData = null;
            DrawData borderData = null;
            DrawData extraData = null;
            if (sweepIndex == 0)
            {
                fillData = m_fillData0;
                borderData = m_borderData0;
                extraData = m_extraData0;
            }
            else
            {
                fillData = m_fillData1;
                borderData = m_borderData1;
                extraData = m_extraData1;
            }

            // A visible border alone is enough to run a builder. Arrow style is not a shape, but
            // with the border visible it still reaches the rectangle case below.
            if (shape == true || m_bBorderVisible == true)
            {
                // The rectangle, arrow and callout styles share BuildRectangle, which adds a
                // pointer only for Callout.
                switch (m_style)
                {
                    case AnnotationStyle.Rectangle:
                    case AnnotationStyle.RectangleArrow:
                    // Arrow style falls in with the rectangles here, so it gets a box outline when
                    // reached.
                    case AnnotationStyle.Arrow:
                    case AnnotationStyle.Callout:
                        BuildRectangle(renderBoxCenter, pnTxtPts, targetLocation, ref fillData, ref borderData);
                        break;

                    case AnnotationStyle.RoundedRectangle:
                    case AnnotationStyle.RoundedRectangleArrow:
                    case AnnotationStyle.RoundedCallout:
                        BuildRoundedRectangle(transform, renderBoxCenter, targetLocation, renderSize, ref fillData, ref borderData, ref extraData);
                        break;

                    case AnnotationStyle.Ellipse:
                    case AnnotationStyle.EllipseArrow:
                        BuildEllipse(transform, renderBoxCenter, pnTxtPts, targetLocation, renderSize, ref fillData, ref borderData);
                        break;

                    case AnnotationStyle.Triangle:
                    case AnnotationStyle.TriangleArrow:
                        BuildTriangle(transform, renderBoxCenter, pnTxtPts, targetLocation, renderSize, ref fillData, ref borderData);
                        break;
                }

                // Callout styles extend the adjusted size towards the target.
                if (m_style == AnnotationStyle.RoundedCallout ||
                    m_style == AnnotationStyle.Callout)
                {
                    // Vector from the box centre to the target; the two projections below are
                    // taken against it.
                    Vector2 pArrowEnd = new Vector2();
                    pArrowEnd.X = targetLocation.X - boxCenter.X;
                    pArrowEnd.Y = targetLocation.Y - boxCenter.Y;

                    // Midpoint of corners 3 and 1. The vector to it is the reference for x, which
                    // changes the width.
                    Vector2 up = new Vector2();
                    up.X = (pnTxtPts[3].X + pnTxtPts[1].X) / 2f;
                    up.Y = (pnTxtPts[3].Y + pnTxtPts[1].Y) / 2f;

                    Vector2 pUp = new Vector2();
                    pUp.X = up.X - boxCenter.X;
                    pUp.Y = up.Y - boxCenter.Y;
                    // x is eexgm.gdxnu of the target vector against that reference. Only values
                    // beyond ±1 change the size.
                    float x = eexgm.gdxnu(pArrowEnd, pUp);

                    // Midpoint of corners 0 and 1. The vector to it is the reference for y, which
                    // changes the height.
                    Vector2 left = new Vector2();
                    left.X = (pnTxtPts[0].X + pnTxtPts[1].X) / 2f;
                    left.Y = (pnTxtPts[0].Y + pnTxtPts[1].Y) / 2f;

                    Vector2 pLeft = new Vector2();
                    pLeft.X = left.X - boxCenter.X;
                    pLeft.Y = left.Y - boxCenter.Y;
                    float y = eexgm.gdxnu(pArrowEnd, pLeft);

                    // Half the unadjusted width is the unit for the growth.
                    float half_w = renderSize.Width / 2f;
                    if (x > 1f)
                    {
                        // The width grows by the excess over 1 times half the width. For x = 3 and
                        // a width of 100, that is 2 × 50 = 100, giving 200. The texture anchor
                        // then keeps its distance from the left edge: 0.5 × 100 / 200 = 0.25.
                        adjustedRenderSize.Width += (x - 1f) * half_w;
                        if (adjustedRenderSize.Width != 0f)
                            m_textureCenter.X = (float)(m_pnAnchor.m_dX * renderSize.Width / adjustedRenderSize.Width);
                    }
                    else if (x < -1f)
                    {
                        // Same growth for x below −1. Here the anchor keeps its distance from the
                        // right edge: 1 − 0.5 × 100 / 200 = 0.75.
                        float off = x * -1f;
                        adjustedRenderSize.Width += (off - 1f) * half_w;
                        if (adjustedRenderSize.Width != 0f)
                            m_textureCenter.X = (float)(1.0 - (1.0 - m_pnAnchor.m_dX) * renderSize.Width / adjustedRenderSize.Width);
                    }

                    // Height growth follows the same rule with half the unadjusted height.
                    float half_h = renderSize.Height / 2f;
                    if (y > 1f)
                    {
                        // For y above 1 the anchor keeps its distance from the far edge. With
                        // anchor Y 0.5, height 50 and y = 3: height becomes 100 and anchor Y
                        // becomes 1 − 0.5 × 50 / 100 = 0.75.
                        adjustedRenderSize.Height += (y - 1f) * half_h;
                        if (adjustedRenderSize.Height != 0f)
                            m_textureCenter.Y = (float)(1.0 - (1.0 - m_pnAnchor.m_dY) * renderSize.Height / adjustedRenderSize.Height);
                    }
                    else if (y < -1f)
                    {
                        // For y below −1 the anchor keeps its distance from the near edge: 0.5 ×
                        // 50 / 100 = 0.25 in the same case.
                        float off = y * -1f;
                        adjustedRenderSize.Height += (off - 1f) * half_h;
                        if (adjustedRenderSize.Height != 0f)
                            m_textureCenter.Y = (float)(m_pnAnchor.m_dY * renderSize.Height / adjustedRenderSize.Height);
                    }
                }
            }

            // The shadow exists only when a fill was built.
            DrawData shadowData = null;
            if (fillData != null)
            {
                float shadowOffsetX = m_shadow.m_offset.m_iX;
                float shadowOffsetY = m_shadow.m_offset.m_iY;
                // The shadow is a copy of the fill shifted by the shadow offset through
                // ShiftDrawData2D, 3 pixels in each direction by default.
                shadowData = qqfed.m_rd.ShiftDrawData2D(fillData, shadowOffsetX, shadowOffsetY);
            }

            #endregion Shape rendering data

            // Text uses the style's alignment unless an auto-sized triangle forces centre and top.
            AlignmentHorizontal textHAlign = m_textStyle.m_enumHorizAlign;
            AlignmentVertical textVAlign = m_textStyle.m_enumVertAlign;
            // Auto-sized triangles always get centre-top text.
            if (UseTriangleTextAlignment() == true)
            {
                textHAlign = AlignmentHorizontal.Center;
                textVAlign = AlignmentVertical.Top;
            }

            PointFloat textLocation;
            PointFloat textCenter;
            // eexgm.gdxnt fills the text position and centre from the unadjusted size, the
            // location, the anchor, the alignment, the angle and the padding.
            eexgm.gdxnt(renderSize, renderLocation, new PointFloat((float)m_pnAnchor.m_dX, (float)m_pnAnchor.m_dY), textHAlign, textVAlign, m_dAngle, m_iAutoSizePadding, out textLocation, out textCenter);

            #region User interaction

            // The nibs stay null unless user interaction is on. The store block below then frees
            // any previous nibs and keeps nulls.
            DrawData[] resizeNibs = null;
            DrawData rotateNib = null;
            DrawData anchorNib = null;
            DrawData targetNib = null;
            // Nibs are built only for interactive annotations, using the rounded corners, the
            // location and the target.
            if (m_bUserInteraction == true)
            {
                CreateNibs(pnTxtPts, renderLocation, targetLocation, out resizeNibs, out rotateNib, out anchorNib, out targetNib);
            }

            #endregion User interaction

            #region Store on correct coordinate system index.

            // Stores the page 0 results. The old border, shadow and nib objects are released only
            // when the builder returned a different object, because a refill by reference returns
            // the same one.
            if (sweepIndex == 0)
            {
                // The arrow slots take the shared temporaries, which may be null when there is no
                // arrow.
                m_arrowLine0 = m_arrowLineTemp;
                m_arrowBeginTip0 = m_arrowBeginTipTemp;
                m_arrowEndTip0 = m_arrowEndTipTemp;

                m_targetLocation0 = targetLocation;
                m_renderLocation0 = renderLocation;
                m_renderSize0 = renderSize;
                m_adjustedRenderSize0 = adjustedRenderSize;
                // The fresh corner array replaces the previous one, so m_boxCorners0 is a new
                // object after each build.
                m_boxCorners0 = renderingPoints;
                m_pnRenderBoxCenter0 = renderBoxCenter;

                // Fill data is stored as returned.
                m_fillData0 = fillData;
                // Releases the previous border only when a new object came back from the builder.
                if (borderData != m_borderData0)
                    ExtensionsClass.xcxec(m_borderData0);

                m_borderData0 = borderData;
                m_extraData0 = extraData;

                // Copies the bounds from the last UpdateBorderBounds call.
                m_borderBounds0 = m_borderBoundsTemp;

                if (shadowData != m_shadowData0)
                    ExtensionsClass.xcxec(m_shadowData0);

                m_shadowData0 = shadowData;

                m_textLocation0 = textLocation;
                m_textCenter0 = textCenter;

                // CreateNibs always starts from a new array of nulls, so none of the old nib
                // objects are reused and all of them are freed.
                if (m_resizeNibs0 != null)
                {
                    for (int i = 0; i < m_resizeNibs0.Length; i++)
                        ExtensionsClass.xcxec(m_resizeNibs0[i]);
                }

                // May be null when interaction is off or resizing is not allowed.
                m_resizeNibs0 = resizeNibs;

                // Rotate, anchor and target nibs follow the same release-if-replaced rule.
                if (m_rotateNib0 != rotateNib)
                    ExtensionsClass.xcxec(m_rotateNib0);

                m_rotateNib0 = rotateNib;

                if (m_anchorNib0 != anchorNib)
                    ExtensionsClass.xcxec(m_anchorNib0);

                m_anchorNib0 = anchorNib;

                if (m_targetNib0 != targetNib)
                    ExtensionsClass.xcxec(m_targetNib0);

                m_targetNib0 = targetNib;

                // Builds an axis-aligned rectangle from the unrotated corner offsets, then centres
                // it on the transformed box centre.
                m_boxRect0 = new RectangleRD(topLeft.X, topLeft.Y, topRight.X - topLeft.X, bottomLeft.Y - topLeft.Y);
                //move to correct center location
                m_boxRect0.X += boxCenter.X;
                m_boxRect0.Y += boxCenter.Y;
                // Shifts by half the size to centre it. For a 100×50 box centred at (200, 100) the
                // result is (150, 75, 100, 50).
                m_boxRect0.X -= m_boxRect0.Width / 2f;
                m_boxRect0.Y -= m_boxRect0.Height / 2f;
            }
            else
            {
                // Page 1 stores the same set of results into its own fields.
                m_arrowLine1 = m_arrowLineTemp;
                m_arrowBeginTip1 = m_arrowBeginTipTemp;
                m_arrowEndTip1 = m_arrowEndTipTemp;

                m_targetLocation1 = targetLocation;
                m_renderLocation1 = renderLocation;
                m_renderSize1 = renderSize;
                m_adjustedRenderSize1 = adjustedRenderSize;
                m_boxCorners1 = renderingPoints;
                m_pnRenderBoxCenter1 = renderBoxCenter;

                m_fillData1 = fillData;

                if (borderData != m_borderData1)
                    ExtensionsClass.xcxec(m_borderData1);

                m_borderData1 = borderData;
                m_extraData1 = extraData;

                m_borderBounds1 = m_borderBoundsTemp;

                if (shadowData != m_shadowData1)
                    ExtensionsClass.xcxec(m_shadowData1);

                m_shadowData1 = shadowData;

                m_textLocation1 = textLocation;
                m_textCenter1 = textCenter;

                if (m_resizeNibs1 != null)
                {
                    for (int i = 0; i < m_resizeNibs1.Length; i++)
                        ExtensionsClass.xcxec(m_resizeNibs1[i]);
                }

                m_resizeNibs1 = resizeNibs;

                if (m_rotateNib1 != rotateNib)
                    ExtensionsClass.xcxec(m_rotateNib1);

                m_rotateNib1 = rotateNib;

                if (m_anchorNib1 != anchorNib)
                    ExtensionsClass.xcxec(m_anchorNib1);

                m_anchorNib1 = anchorNib;

                if (m_targetNib1 != targetNib)
                    ExtensionsClass.xcxec(m_targetNib1);

                m_targetNib1 = targetNib;

                // The page 1 rectangle is taken straight from transformed corners 0, 1 and 2.
                m_boxRect1 = new RectangleRD(pnTxtPts[0].X, pnTxtPts[0].Y,
                    pnTxtPts[1].X - pnTxtPts[0].X, pnTxtPts[2].Y - pnTxtPts[0].Y);
            }

            //Mark as updated
            m_needsUpdate[sweepIndex] = false;

            #endregion Store on correct coordinate system index.
        }

        /// <summary>
        /// Computes the box transform and its corner points.
        /// </summary>
        internal void ComputeBoxTransform(PointFloat renderLocation, SizeFloat size, Vector2[] ptData, PointFloat[] pointXY,
            out Vector2 renderCenter, out Matrix transform, out Vector2 topLeft, out Vector2 topRight, out Vector2 bottomLeft)
        {
            // Local corners have their origin at the box's top-left and use the unrotated size.
            topLeft.X = 0;
            topLeft.Y = 0;

            topRight.X = size.Width;
            topRight.Y = 0;

            bottomLeft.X = 0;
            bottomLeft.Y = size.Height;

            Vector2 bottomRight;
            bottomRight.X = size.Width;
            bottomRight.Y = size.Height;

            // This centre stays in local space; callers transform it themselves.
            renderCenter.X = (topLeft.X + topRight.X) / 2f;
            renderCenter.Y = (topLeft.Y + bottomLeft.Y) / 2f;

            // Moves the anchor point to the origin, so the rotation turns the box around its
            // anchor.
            Matrix anchorTranslation = Matrix.Translation((float)(-m_pnAnchor.m_dX * size.Width), (float)(-m_pnAnchor.m_dY * size.Height), 0);

            Matrix rotation = Matrix.Identity;
            // Zero degrees keeps the identity matrix, so rotation-free boxes avoid trigonometry.
            if (m_dAngle != 0.0)
                rotation = Matrix.RotationZ((float)(-MathRoutines.DegreesAsRadians(m_dAngle)));

            // The final translation puts the anchor at the render location.
            Matrix locationTranslation = Matrix.Translation(renderLocation.X, renderLocation.Y, 0);
            // Applied in the order anchor shift, rotation, location. With no rotation, a 100×50
            // box with the default anchor at (200, 100) gets corners (150, 75), (250, 75), (150,
            // 125) and (250, 125).
            transform = anchorTranslation * rotation * locationTranslation;

            // Corners are transformed in the order top-left, top-right, bottom-left, bottom-right.
            Vector2.TransformCoordinate(new Vector2[] { topLeft, topRight, bottomLeft, bottomRight }, ref transform, ptData);
            for (int i = 0; i < 4; i++)
            {
                // Rounding to whole pixels; both output arrays get the rounded values.
                ptData[i].X = MathRoutines.RoundToInt(ptData[i].X);
                ptData[i].Y = MathRoutines.RoundToInt(ptData[i].Y);
                pointXY[i].X = ptData[i].X;
                pointXY[i].Y = ptData[i].Y;
            }
        }

        #region Overridables

        /// <summary>
        /// Tells if current state has arrow and shape rendering.
        /// </summary>
        /// <param name="arrow">Arrow rendering needed.</param>
        /// <param name="shape">Shape rendering needed.</param>
        /// <param name="graphWidth">Graph width.</param>
        /// <param name="graphHeight">Graph height.</param>
        /// <param name="sweepIndex">Graph sweep page index.</param>
        internal virtual void GetRenderingNeeds(out bool arrow, out bool shape, double graphWidth, double graphHeight, int sweepIndex = 0)
        {
            // An arrow line is possible only for the five arrow styles.
            arrow = HasArrowLine();

            // The target is checked only when an arrow style is set.
            if (arrow)
            {
                //Infinite point?
                PointFloat pn = GetTargetLocation(graphWidth, graphHeight, sweepIndex);
                // A NaN coordinate drops the arrow. Infinite values are not excluded by this test.
                arrow = !float.IsNaN(pn.X) && !float.IsNaN(pn.Y);
            }

            // Every style listed here is a shape; Arrow is not in the list.
            shape = m_style == AnnotationStyle.Rectangle ||
                m_style == AnnotationStyle.RectangleArrow ||
                m_style == AnnotationStyle.Callout ||
                m_style == AnnotationStyle.RoundedCallout ||
                m_style == AnnotationStyle.RoundedRectangle ||
                m_style == AnnotationStyle.RoundedRectangleArrow ||
                m_style == AnnotationStyle.Ellipse ||
                m_style == AnnotationStyle.EllipseArrow ||
                m_style == AnnotationStyle.Triangle ||
                m_style == AnnotationStyle.TriangleArrow;
        }

        /// <summary>
        /// Obtains annotation target and render locations.
        /// </summary>
        /// <param name="graphWidth">Graph width.</param>
        /// <param name="graphHeight">Graph height.</param>
        /// <param name="sweepIndex">Graph sweep page index.</param>
        /// <param name="targetLocation">Annotation target location, where the arrow points to.</param>
        /// <param name="renderLocation">Annotation box location.</param>
        /// <param name="renderSize">Size of the rendering box.</param>
        /// <param name="adjustedRenderSize">Adjusted size of the rendering box.</param>
        /// <param name="gdi">Called for GDI rendering.</param>
        internal virtual void GetLocations(double graphWidth, double graphHeight, int sweepIndex,
            out PointFloat targetLocation, out PointFloat renderLocation,
            out SizeFloat renderSize, out SizeFloat adjustedRenderSize, bool gdi = false)
        {
            // The three subclass getters are called in a fixed order: target, location, size.
            targetLocation = GetTargetLocation(graphWidth, graphHeight, sweepIndex);

            renderLocation = GetRenderLocation(graphWidth, graphHeight, sweepIndex);

            renderSize = GetRenderSize(graphWidth, graphHeight, sweepIndex);
            // The adjusted size starts as the render size and grows only in the callout step of
            // BuildGeometry or BuildGdiGeometry.
            adjustedRenderSize = renderSize;
        }

        internal bool UseTriangleTextAlignment()
        {
            // Requires both auto sizing and a triangle style.
            return IsAutoSized() && (m_style == AnnotationStyle.Triangle || m_style == AnnotationStyle.TriangleArrow);
        }

        internal bool HasArrowLine()
        {
            // The callout styles are absent here even though HasArrow includes them.
            return m_style == AnnotationStyle.RectangleArrow ||
                 m_style == AnnotationStyle.Arrow ||
                 m_style == AnnotationStyle.RoundedRectangleArrow ||
                 m_style == AnnotationStyle.EllipseArrow ||
                 m_style == AnnotationStyle.TriangleArrow;
        }

        internal bool HasFill()
        {
            // False for Arrow style and for a fill style of None.
            return m_style != AnnotationStyle.Arrow && m_fill.m_enumStyle != RectFillStyle.None;
        }

        /// <summary>
        /// Adds rectangle rendering data.
        /// </summary>
        /// <param name="renderBoxCenter">Center of the rendering box.</param>
        /// <param name="ptData">Box corner points.</param>
        /// <param name="pnLocationCoord">Target location for annotation arrow.</param>
        /// <param name="fillData">Fill rendering data to update.</param>
        /// <param name="borderData">Border rendering data to update.</param>
        internal void BuildRectangle(PointFloat renderBoxCenter, Vector2[] ptData, PointFloat pnLocationCoord,
            ref DrawData fillData, ref DrawData borderData)
        {
            // Builds a rectangle from two triangles, plus a pointer triangle for Callout. For the
            // pointer it searches the edges, narrows the pointer base to half an edge, then writes
            // the fill list and the outline with the pointer spliced in.
            PointFloat pnTarget = new PointFloat();
            PointFloat pnTxtPts = new PointFloat();

            bool target0 = false;
            bool target1 = false;
            bool target2 = false;
            bool target3 = false;
            bool found = false;

            // The edge search runs only for Callout. The other rectangle styles leave every target
            // flag false.
            if (m_style == AnnotationStyle.Callout)
            {
                if (!found)
                {
                    PointFloat[] cross01 = new PointFloat[]
                    {
                        new PointFloat(ptData[0].X, ptData[0].Y),
                        new PointFloat(ptData[1].X, ptData[1].Y),
                    };

                    // Edges are tried in the order 0–1, 2–3, 0–2, 1–3. The first edge for which
                    // MathRoutines.sdayk accepts the box centre and the target wins, and its end
                    // points become pnTarget and pnTxtPts.
                    if (MathRoutines.sdayk(renderBoxCenter, pnLocationCoord, cross01))
                    {
                        pnTarget = cross01[0];
                        pnTxtPts = cross01[1];
                        found = true;
                        target0 = true;
                    }
                }

                if (!found)
                {
                    // Edge 2–3 sets target1.
                    PointFloat[] cross23 = new PointFloat[]
                    {
                        new PointFloat(ptData[2].X, ptData[2].Y),
                        new PointFloat(ptData[3].X, ptData[3].Y),
                    };

                    if (MathRoutines.sdayk(renderBoxCenter, pnLocationCoord, cross23))
                    {
                        pnTarget = cross23[0];
                        pnTxtPts = cross23[1];
                        found = true;
                        target1 = true;
                    }
                }

                if (!found)
                {
                    // Edge 0–2 sets target2.
                    PointFloat[] cross02 = new PointFloat[]
                    {
                        new PointFloat(ptData[0].X, ptData[0].Y),
                        new PointFloat(ptData[2].X, ptData[2].Y),
                    };

                    if (MathRoutines.sdayk(renderBoxCenter, pnLocationCoord, cross02))
                    {
                        pnTarget = cross02[0];
                        pnTxtPts = cross02[1];
                        found = true;
                        target2 = true;
                    }
                }

                if (!found)
                {
                    // Edge 1–3 sets target3.
                    PointFloat[] cross13 = new PointFloat[]
                    {
                        new PointFloat(ptData[1].X, ptData[1].Y),
                        new PointFloat(ptData[3].X, ptData[3].Y),
                    };

                    if (MathRoutines.sdayk(renderBoxCenter, pnLocationCoord, cross13))
                    {
                        pnTarget = cross13[0];
                        pnTxtPts = cross13[1];
                        found = true;
                        target3 = true;
                    }
                }

                // Narrows the pointer base to half of the hit edge, using the points
                // ChartTools.wxplo returns for 0.25, 0.5 and 0.75.
                if (target1 | target2 | target0 | target3)
                {
                    PointFloat p25 = ChartTools.wxplo(pnTarget, pnTxtPts, 0.25F);
                    PointFloat p50 = ChartTools.wxplo(pnTarget, pnTxtPts, 0.5f);
                    PointFloat p75 = ChartTools.wxplo(pnTarget, pnTxtPts, 0.75F);

                    // Squared distances from the target to the 25% and 75% points.
                    float d1 = (pnLocationCoord.X - p25.X) * (pnLocationCoord.X - p25.X) +
                        (pnLocationCoord.Y - p25.Y) * (pnLocationCoord.Y - p25.Y);
                    float d2 = (pnLocationCoord.X - p75.X) * (pnLocationCoord.X - p75.X) +
                        (pnLocationCoord.Y - p75.Y) * (pnLocationCoord.Y - p75.Y);

                    // The half nearer the target becomes the base: 25%–50% when the 25% point is
                    // nearer, otherwise 50%–75%.
                    if (d1 < d2)
                    {
                        pnTarget = p25;
                        pnTxtPts = p50;
                    }
                    else
                    {
                        pnTarget = p50;
                        pnTxtPts = p75;
                    }
                }
            }

            // Six vertices make the triangles (0, 3, 2) and (0, 1, 3). A found callout edge adds
            // three vertices for the pointer.
            int pointCount = 6;
            if (m_style == AnnotationStyle.Callout & found)
            {
                pointCount += 3;
            }

            PointFloat[] ptList = new PointFloat[pointCount];
            int index = 0;
            // Both triangles share the diagonal from corner 0 to corner 3.
            ptList[index].X = ptData[0].X; ptList[index++].Y = ptData[0].Y;
            ptList[index].X = ptData[3].X; ptList[index++].Y = ptData[3].Y;
            ptList[index].X = ptData[2].X; ptList[index++].Y = ptData[2].Y;
            ptList[index].X = ptData[0].X; ptList[index++].Y = ptData[0].Y;
            ptList[index].X = ptData[1].X; ptList[index++].Y = ptData[1].Y;
            ptList[index].X = ptData[3].X; ptList[index++].Y = ptData[3].Y;

            // The vertex order of the pointer triangle depends on the edge: edges 2–3 and 0–2 list
            // base, base, tip, while 0–1 and 1–3 put the tip in the middle.
            if (target1 | target2)
            {
                ptList[index].X = pnTarget.X; ptList[index++].Y = pnTarget.Y;
                ptList[index].X = pnTxtPts.X; ptList[index++].Y = pnTxtPts.Y;
                ptList[index].X = pnLocationCoord.X; ptList[index++].Y = pnLocationCoord.Y;
            }
            else if (target0 | target3)
            {
                ptList[index].X = pnTarget.X; ptList[index++].Y = pnTarget.Y;
                ptList[index].X = pnLocationCoord.X; ptList[index++].Y = pnLocationCoord.Y;
                ptList[index].X = pnTxtPts.X; ptList[index++].Y = pnTxtPts.Y;
            }

            // The fill is always coloured with m_fillColorArgb.
            qqfed.m_rd.MakeTriangleListDrawData(ref fillData, ptList, m_fillColorArgb);

            //Line
            if (m_bBorderVisible)
            {
                // The outline is the closed path 0, 1, 3, 2, 0 of five points, with three pointer
                // points inserted on the hit edge.
                int pointCount2 = 5;
                if (m_style == AnnotationStyle.Callout & found)
                {
                    pointCount2 += 3;
                }

                PointFloat[] pnBorderEdges = new PointFloat[pointCount2];
                int i = 0;
                // Starts at corner 0, so edge 0–1 is walked forwards.
                pnBorderEdges[i].X = ptData[0].X; pnBorderEdges[i++].Y = ptData[0].Y;

                // On edge 0–1 the detour reads base, tip, base in edge order.
                if (target0)
                {
                    pnBorderEdges[i].X = pnTarget.X; pnBorderEdges[i++].Y = pnTarget.Y;
                    pnBorderEdges[i].X = pnLocationCoord.X; pnBorderEdges[i++].Y = pnLocationCoord.Y;
                    pnBorderEdges[i].X = pnTxtPts.X; pnBorderEdges[i++].Y = pnTxtPts.Y;
                }

                pnBorderEdges[i].X = ptData[1].X; pnBorderEdges[i++].Y = ptData[1].Y;

                if (target3)
                {
                    pnBorderEdges[i].X = pnTarget.X; pnBorderEdges[i++].Y = pnTarget.Y;
                    pnBorderEdges[i].X = pnLocationCoord.X; pnBorderEdges[i++].Y = pnLocationCoord.Y;
                    pnBorderEdges[i].X = pnTxtPts.X; pnBorderEdges[i++].Y = pnTxtPts.Y;
                }

                pnBorderEdges[i].X = ptData[3].X; pnBorderEdges[i++].Y = ptData[3].Y;

                // The outline walks edge 2–3 from corner 3 back to corner 2, so that detour is
                // written in reverse.
                if (target1)
                {
                    pnBorderEdges[i].X = pnTxtPts.X; pnBorderEdges[i++].Y = pnTxtPts.Y;
                    pnBorderEdges[i].X = pnLocationCoord.X; pnBorderEdges[i++].Y = pnLocationCoord.Y;
                    pnBorderEdges[i].X = pnTarget.X; pnBorderEdges[i++].Y = pnTarget.Y;
                }

                pnBorderEdges[i].X = ptData[2].X; pnBorderEdges[i++].Y = ptData[2].Y;

                // Edge 0–2 is also walked backwards, from 2 to 0, so its detour is reversed too.
                if (target2)
                {
                    pnBorderEdges[i].X = pnTxtPts.X; pnBorderEdges[i++].Y = pnTxtPts.Y;
                    pnBorderEdges[i].X = pnLocationCoord.X; pnBorderEdges[i++].Y = pnLocationCoord.Y;
                    pnBorderEdges[i].X = pnTarget.X; pnBorderEdges[i++].Y = pnTarget.Y;
                }

                // Repeats corner 0 to close the outline.
                pnBorderEdges[i].X = ptData[0].X; pnBorderEdges[i++].Y = ptData[0].Y;

                // Width, pattern, antialiasing and colour come from the border style.
                qqfed.m_rd.MakeLineDrawData(ref borderData,
                        pnBorderEdges, false,
                        (float)m_lineStyleBorder.m_dWidth, m_lineStyleBorder.m_enumPattern,
                        m_lineStyleBorder.m_iPatternScale, m_lineStyleBorder.m_enumAntiAliasing,
                        m_lineStyleBorder.qqfef.ToArgb(), m_lineStyleBorder.qqfeq, true, false);

                // Records the outline extent for m_borderBounds.
                UpdateBorderBounds(pnBorderEdges);
            }
        }

        /// <summary>
        /// Adds ellipse rendering data.
        /// </summary>
        /// <param name="matrix">Model matrix for input data.</param>
        /// <param name="renderBoxCenter">Center of the rendering box.</param>
        /// <param name="ptData">Box corner points.</param>
        /// <param name="pnLocationCoord">Target location for annotation arrow.</param>
        /// <param name="adjustedRenderSize">Render size.</param>
        /// <param name="fillData">Fill rendering data.</param>
        /// <param name="borderData">Border rendering data.</param>
        internal void BuildEllipse(Matrix matrix, PointFloat renderBoxCenter, Vector2[] ptData, PointFloat pnLocationCoord,
            SizeFloat adjustedRenderSize,
            ref DrawData fillData, ref DrawData borderData)
        {
            // The segment count grows with the square root of the larger side.
            double max = adjustedRenderSize.Width;
            if (adjustedRenderSize.Height > max) max = adjustedRenderSize.Height;
            // 4 plus twice the whole part of √(2 × max). For a largest side of 100: √200 ≈ 14.1,
            // so 4 + 28 = 32 points.
            int ptCount = 4 + 2 * (int)(Math.Sqrt(2.0 * max));
            // A radius of 0.5 makes a unit-diameter circle, which the scaling below stretches to
            // the box size.
            Vector2 plVector = new Vector2(.5f, 0);
            Matrix matrixTemp = Matrix.Identity;
            Vector2[] radiUs = new Vector2[ptCount];
            for (int i = 0; i < ptCount; i++)
            {
                // Each point uses the rotation from the previous iteration, so point i lies at
                // angle i × 2π / n, starting at 0.
                radiUs[i] = Vector2.TransformCoordinate(plVector, matrixTemp);
                matrixTemp = Matrix.RotationZ((i + 1) * 2f * (float)Math.PI / ptCount);
            }

            // Scales to the size, then moves the centre to (w/2, h/2) so the ellipse fills the
            // local box before the box transform.
            Matrix matrix2 = Matrix.Scaling(adjustedRenderSize.Width, adjustedRenderSize.Height, 1.0f);
            Matrix matrix3 = Matrix.Translation(adjustedRenderSize.Width / 2f, adjustedRenderSize.Height / 2f, 0.0f);
            // Applied in the order scale, centre shift, box transform.
            Matrix matrixF = matrix2 * matrix3 * matrix;

            Vector2[] ptList2D = new Vector2[radiUs.Length];
            Vector2.TransformCoordinate(radiUs, ref matrixF, ptList2D);

            // One triangle per segment, made of the segment end points and the box centre.
            // Thirty-two segments give 96 vertices.
            int pointCount = ptCount * 3; // triangle fan
            PointFloat[] ptList = new PointFloat[pointCount];
            int index = 0;
            for (int i = 0; i < ptCount; i++)
            {
                // The last segment wraps back to point 0 to close the fan.
                if (i >= ptCount - 1) //special last piece of ellipse.
                {
                    ptList[index].X = ptList2D[i].X; ptList[index++].Y = ptList2D[i].Y;
                    ptList[index].X = ptList2D[0].X; ptList[index++].Y = ptList2D[0].Y;
                    ptList[index].X = renderBoxCenter.X; ptList[index++].Y = renderBoxCenter.Y;
                }
                else
                {
                    ptList[index].X = ptList2D[i].X; ptList[index++].Y = ptList2D[i].Y;
                    ptList[index].X = ptList2D[i + 1].X; ptList[index++].Y = ptList2D[i + 1].Y;
                    ptList[index].X = renderBoxCenter.X; ptList[index++].Y = renderBoxCenter.Y;
                }
            }

            if (index != pointCount)
            {
                Array.Resize(ref ptList, index);
            }
            // The fill uses m_fillColorArgb like the other shapes.
            qqfed.m_rd.MakeTriangleListDrawData(ref fillData, ptList, m_fillColorArgb);

            //Line
            if (m_bBorderVisible)
            {
                // The outline is all points plus point 0 again, n + 1 points in total.
                PointFloat[] pnBorderEdges = new PointFloat[ptCount + 1];
                int index2 = 0;

                for (int i = 0; i < ptCount; i++)
                {
                    pnBorderEdges[index2].X = ptList2D[i].X;
                    pnBorderEdges[index2++].Y = ptList2D[i].Y;
                }
                // Closes the outline.
                pnBorderEdges[index2].X = ptList2D[0].X;
                pnBorderEdges[index2++].Y = ptList2D[0].Y;

                qqfed.m_rd.MakeLineDrawData(ref borderData,
                    pnBorderEdges, false,
                    (float)m_lineStyleBorder.m_dWidth, m_lineStyleBorder.m_enumPattern,
                    m_lineStyleBorder.m_iPatternScale, m_lineStyleBorder.m_enumAntiAliasing,
                    m_lineStyleBorder.qqfef.ToArgb(), m_lineStyleBorder.qqfeq, true, false);

                UpdateBorderBounds(pnBorderEdges);
            }
        }

        /// <summary>
        /// Adds triangle rendering data.
        /// </summary>
        /// <param name="matrix">Model matrix for input data.</param>
        /// <param name="renderBoxCenter">Center of the rendering box.</param>
        /// <param name="ptData">Box corner points.</param>
        /// <param name="pnLocationCoord">Target location for annotation arrow.</param>
        /// <param name="adjustedRenderSize">Render size.</param>
        /// <param name="fillData">Fill rendering data.</param>
        /// <param name="borderData">Border rendering data.</param>
        internal void BuildTriangle(Matrix matrix, PointFloat renderBoxCenter,
            Vector2[] ptData, PointFloat pnLocationCoord,
            SizeFloat adjustedRenderSize,
            ref DrawData fillData, ref DrawData borderData)
        {
            // Triangle with corners 0 and 1 as its base and the midpoint of corners 2 and 3 as its
            // apex. The target plays no part.
            PointFloat[] pnTxtPtsBase = new PointFloat[3];
            pnTxtPtsBase[0].X = ptData[0].X;
            pnTxtPtsBase[0].Y = ptData[0].Y;
            pnTxtPtsBase[1].X = ptData[1].X;
            pnTxtPtsBase[1].Y = ptData[1].Y;
            // Apex at the midpoint of the opposite side.
            pnTxtPtsBase[2].X = (ptData[2].X + ptData[3].X) / 2f;
            pnTxtPtsBase[2].Y = (ptData[2].Y + ptData[3].Y) / 2f;

            PointFloat[] ptList = new PointFloat[3];
            ptList[0].X = pnTxtPtsBase[0].X;
            ptList[0].Y = pnTxtPtsBase[0].Y;
            ptList[1].X = pnTxtPtsBase[1].X;
            ptList[1].Y = pnTxtPtsBase[1].Y;
            ptList[2].X = pnTxtPtsBase[2].X;
            ptList[2].Y = pnTxtPtsBase[2].Y;

            // MakeTriangleDrawData with true, unlike the list call used by the rectangle and
            // ellipse builders.
            qqfed.m_rd.MakeTriangleDrawData(ref fillData, ptList, m_fillColorArgb, true);
            //Line
            if (m_bBorderVisible)
            {
                // Closed outline of four points.
                PointFloat[] ptBorder = new PointFloat[4];
                int index = 0;
                for (int i = 0; i < 3; i++)
                {
                    ptBorder[index].X = pnTxtPtsBase[i].X;
                    ptBorder[index++].Y = pnTxtPtsBase[i].Y;
                }
                ptBorder[index].X = pnTxtPtsBase[0].X;
                ptBorder[index++].Y = pnTxtPtsBase[0].Y;

                // This overload returns a new object, so BuildGeometry releases the previous
                // border data.
                borderData = qqfed.m_rd.MakeLineDrawData(ptBorder,
                    false,
                    (float)m_lineStyleBorder.m_dWidth, m_lineStyleBorder.m_enumPattern,
                    m_lineStyleBorder.m_iPatternScale, m_lineStyleBorder.m_enumAntiAliasing,
                    m_lineStyleBorder.qqfef.ToArgb(), m_lineStyleBorder.qqfeq, true, false);

                UpdateBorderBounds(ptBorder);
            }
        }

        /// <summary>
        /// Adds rounded rectangle rendering data.
        /// </summary>
        /// <param name="matrix">Model matrix for input data.</param>
        /// <param name="renderBoxCenter">Center of the rendering box.</param>
        /// <param name="pnLocationCoord">Target location for annotation arrow.</param>
        /// <param name="adjustedRenderSize">Render size.</param>
        /// <param name="fillData">Fill rendering data.</param>
        /// <param name="borderData">Border rendering data.</param>
        /// <param name="extraData">Internal rendering data.</param>
        internal void BuildRoundedRectangle(Matrix matrix, PointFloat renderBoxCenter, PointFloat pnLocationCoord,
            SizeFloat adjustedRenderSize,
            ref DrawData fillData, ref DrawData borderData, ref DrawData extraData)
        {
            // The radius is capped at half the width and half the height. With radius 10 and a
            // 100×15 box it becomes 7.5.
            float radiusSize2D = m_iCornerRoundRadius;
            if (adjustedRenderSize.Width < radiusSize2D * 2F) radiusSize2D = adjustedRenderSize.Width / 2F;
            if (adjustedRenderSize.Height < radiusSize2D * 2F) radiusSize2D = adjustedRenderSize.Height / 2F;

            // Points for a full circle: 4 plus twice the whole part of √(2r). For r = 10 that is 4
            // + 2 × 4 = 12.
            int pointStepsForZeroAngle = 4 + 2 * (int)(Math.Sqrt(2.0 * radiusSize2D));
            // Always adds up to the next multiple of 4, even when the count is already one: 12
            // becomes 16.
            pointStepsForZeroAngle = pointStepsForZeroAngle + 4 - pointStepsForZeroAngle % 4;
            // Small radii use a fixed 8 points, two steps per corner.
            if (radiusSize2D <= 4) pointStepsForZeroAngle = 8;
            // Steps per quarter circle. For 16 points that is 4.
            int stepsPerBoundary = pointStepsForZeroAngle / 4;

            Vector2 size2D = new Vector2(radiusSize2D, 0);
            Matrix matrixTemp = Matrix.Identity;
            // Holds 4 × steps + 1 points around the circle, with the first and last at (r, 0). The
            // size leaves three spare slots.
            Vector2[] radiUs = new Vector2[pointStepsForZeroAngle + 4];
            int global_index = 0;
            // The first quarter runs from (r, 0) through the rotated points to (0, r) at index
            // steps.
            radiUs[0].X = radiusSize2D;
            radiUs[0].Y = 0;
            for (int i = 1; i < stepsPerBoundary; i++)
            {
                matrixTemp = Matrix.RotationZ(i * 2f * (float)Math.PI / pointStepsForZeroAngle);
                global_index++;
                radiUs[global_index] = Vector2.TransformCoordinate(size2D, matrixTemp);
            }

            // Places (0, r) exactly at index steps instead of relying on a rotated value.
            global_index++;
            radiUs[global_index].X = 0;
            radiUs[global_index].Y = radiusSize2D;
            global_index++;
            int localArraySize = stepsPerBoundary + 1;

            // Mirrors the first quarter into the other three. The second flips X, the third
            // negates both, and the fourth flips Y, with indices counting from the previous
            // quarter end.
            for (int i = 1; i <= stepsPerBoundary; i++)
            {
                radiUs[global_index].X = -radiUs[stepsPerBoundary - i].X;
                radiUs[global_index].Y = radiUs[stepsPerBoundary - i].Y;
                radiUs[global_index + stepsPerBoundary].X = -radiUs[i].X;
                radiUs[global_index + stepsPerBoundary].Y = -radiUs[i].Y;
                radiUs[global_index + stepsPerBoundary * 2].X = radiUs[stepsPerBoundary - i].X;
                radiUs[global_index + stepsPerBoundary * 2].Y = -radiUs[stepsPerBoundary - i].Y;
                global_index++;
            }

            // Each corner arc takes steps + 1 consecutive points, so neighbouring arcs share their
            // end points.
            Vector2[] ptEdgeTL = new Vector2[localArraySize];
            Array.Copy(radiUs, 0, ptEdgeTL, 0, localArraySize);

            Vector2[] ptEdgeBL = new Vector2[localArraySize];
            Array.Copy(radiUs, stepsPerBoundary, ptEdgeBL, 0, localArraySize);

            Vector2[] ptEdgeBR = new Vector2[localArraySize];
            Array.Copy(radiUs, 2 * stepsPerBoundary, ptEdgeBR, 0, localArraySize);

            // The last arc copies one point fewer and closes with point 0.
            Vector2[] ptEdgeTR = new Vector2[localArraySize];
            Array.Copy(radiUs, 3 * stepsPerBoundary, ptEdgeTR, 0, localArraySize - 1); //note skip one
            // Ends the last arc on the very first point so the ring closes exactly.
            ptEdgeTR[stepsPerBoundary] = radiUs[0];   //connect with first point

            // Drops the fractional part of the box translation before the arcs are placed. Matrix
            // is a value type, so the caller's transform is unchanged.
            matrix.TranslationVector = new Vector3((float)(int)matrix.TranslationVector.X, (float)(int)matrix.TranslationVector.Y, matrix.TranslationVector.Z);
            // Each arc is moved to its corner centre inside the box and then through the box
            // transform. ptEdgeBR goes to (r, r) and ptEdgeTL to (w − r, h − r).
            matrixTemp = Matrix.Translation(radiusSize2D, radiusSize2D, 0) * matrix;
            Vector2.TransformCoordinate(ptEdgeBR, ref matrixTemp, ptEdgeBR);
            matrixTemp = Matrix.Translation(radiusSize2D, adjustedRenderSize.Height - radiusSize2D, 0) * matrix;
            Vector2.TransformCoordinate(ptEdgeBL, ref matrixTemp, ptEdgeBL);
            matrixTemp = Matrix.Translation(adjustedRenderSize.Width - radiusSize2D, adjustedRenderSize.Height - radiusSize2D, 0) * matrix;
            Vector2.TransformCoordinate(ptEdgeTL, ref matrixTemp, ptEdgeTL);
            matrixTemp = Matrix.Translation(adjustedRenderSize.Width - radiusSize2D, radiusSize2D, 0) * matrix;
            Vector2.TransformCoordinate(ptEdgeTR, ref matrixTemp, ptEdgeTR);

            // End points where the arcs meet the straight sides, taken from the first or last
            // point of each arc.
            Vector2 ptBR = new Vector2(ptEdgeBR[0].X, ptEdgeBR[0].Y);
            Vector2 ptBL = new Vector2(ptEdgeBL[stepsPerBoundary].X, ptEdgeBL[stepsPerBoundary].Y);
            Vector2 ptTR = new Vector2(ptEdgeTR[stepsPerBoundary].X, ptEdgeTR[stepsPerBoundary].Y);
            Vector2 ptTL = new Vector2(ptEdgeTL[0].X, ptEdgeTL[0].Y);

            matrix.M41 = MathRoutines.RoundToInt(matrix.M41);
            matrix.M42 = MathRoutines.RoundToInt(matrix.M42);

            // The mul* points are the transformed arc centres; each arc's fan of triangles meets
            // at its centre.
            Vector2 pBR = new Vector2(ptEdgeBR[stepsPerBoundary].X, ptEdgeBR[stepsPerBoundary].Y);
            Vector2 mulBR = Vector2.TransformCoordinate(new Vector2(radiusSize2D, radiusSize2D), matrix);
            Vector2 pTR = new Vector2(ptEdgeTR[0].X, ptEdgeTR[0].Y);
            Vector2 mulTR = Vector2.TransformCoordinate(new Vector2(adjustedRenderSize.Width - radiusSize2D, radiusSize2D), matrix);
            Vector2 mulBL = Vector2.TransformCoordinate(new Vector2(radiusSize2D, adjustedRenderSize.Height - radiusSize2D), matrix);
            Vector2 pBL = new Vector2(ptEdgeBL[0].X, ptEdgeBL[0].Y);
            Vector2 mulTL = Vector2.TransformCoordinate(new Vector2(adjustedRenderSize.Width - radiusSize2D, adjustedRenderSize.Height - radiusSize2D), matrix);
            Vector2 pTL = new Vector2(ptEdgeTL[stepsPerBoundary].X, ptEdgeTL[stepsPerBoundary].Y);

            PointFloat pnTarget = new PointFloat();
            PointFloat pnTxtPts = new PointFloat();

            bool target0 = false,
            target1 = false,
            target2 = false,
            target3 = false;

            bool found0 = false,
            found1 = false,
            found2 = false,
            found3 = false;

            // Only RoundedCallout searches for a pointer edge. It tries the four straight sides
            // first, then the four arcs.
            if (m_style == AnnotationStyle.RoundedCallout)
            {
                bool found = false;

                if (!found)
                {
                    PointFloat[] cross = new PointFloat[]
                    {
                        new PointFloat(pBR.X, pBR.Y),
                        new PointFloat(pTR.X, pTR.Y),
                    };

                    // A straight side is accepted through MathRoutines.sdayk with the box centre
                    // and the target, as in BuildRectangle.
                    if (MathRoutines.sdayk(renderBoxCenter, pnLocationCoord, cross))
                    {
                        pnTarget = cross[0];
                        pnTxtPts = cross[1];
                        found = true;
                        target0 = true;
                    }
                }

                if (!found)
                {
                    PointFloat[] cross = new PointFloat[]
                    {
                        new PointFloat(pBL.X, pBL.Y),
                        new PointFloat(pTL.X, pTL.Y),
                    };

                    if (MathRoutines.sdayk(renderBoxCenter, pnLocationCoord, cross))
                    {
                        pnTarget = cross[0];
                        pnTxtPts = cross[1];
                        found = true;
                        target1 = true;
                    }
                }

                if (!found)
                {
                    PointFloat[] cross = new PointFloat[]
                    {
                        new PointFloat(ptBR.X, ptBR.Y),
                        new PointFloat(ptBL.X, ptBL.Y),
                    };

                    if (MathRoutines.sdayk(renderBoxCenter, pnLocationCoord, cross))
                    {
                        pnTarget = cross[0];
                        pnTxtPts = cross[1];
                        found = true;
                        target2 = true;
                    }
                }

                if (!found)
                {
                    PointFloat[] cross = new PointFloat[]
                    {
                        new PointFloat(ptTR.X, ptTR.Y),
                        new PointFloat(ptTL.X, ptTL.Y),
                    };

                    if (MathRoutines.sdayk(renderBoxCenter, pnLocationCoord, cross))
                    {
                        pnTarget = cross[0];
                        pnTxtPts = cross[1];
                        found = true;
                        target3 = true;
                    }
                }

                // If no straight side is accepted, the arcs are tried in the order BR, BL, TR, TL.
                if (!found)
                {
                    // eexgm.gdxnv turns the arc into a point array for the same MathRoutines.sdayk
                    // test.
                    PointFloat[] cross = eexgm.gdxnv(ptEdgeBR);
                    if (MathRoutines.sdayk(renderBoxCenter, pnLocationCoord, cross))
                    {
                        pnTarget = cross[0];
                        // For an arc hit the pointer base spans the whole arc, from its first
                        // point to its last.
                        pnTxtPts = cross[localArraySize - 1];
                        found = true;
                        found0 = true;
                    }
                }

                if (!found)
                {
                    PointFloat[] cross = eexgm.gdxnv(ptEdgeBL);
                    if (MathRoutines.sdayk(renderBoxCenter, pnLocationCoord, cross))
                    {
                        pnTarget = cross[0];
                        pnTxtPts = cross[localArraySize - 1];
                        found = true;
                        found2 = true;
                    }
                }

                if (!found)
                {
                    PointFloat[] cross = eexgm.gdxnv(ptEdgeTR);
                    if (MathRoutines.sdayk(renderBoxCenter, pnLocationCoord, cross))
                    {
                        pnTarget = cross[0];
                        pnTxtPts = cross[localArraySize - 1];
                        found = true;
                        found1 = true;
                    }
                }

                if (!found)
                {
                    PointFloat[] cross = eexgm.gdxnv(ptEdgeTL);
                    if (MathRoutines.sdayk(renderBoxCenter, pnLocationCoord, cross))
                    {
                        pnTarget = cross[0];
                        pnTxtPts = cross[localArraySize - 1];
                        found = true;
                        found3 = true;
                    }
                }
            }

            // Only straight-side hits narrow the base to half a side. Arc hits keep the whole arc.
            if (target1 | target2 | target0 | target3)
            {
                PointFloat p25 = ChartTools.wxplo(pnTarget, pnTxtPts, 0.25F);
                PointFloat p50 = ChartTools.wxplo(pnTarget, pnTxtPts, 0.5f);
                PointFloat p75 = ChartTools.wxplo(pnTarget, pnTxtPts, 0.75F);

                float d1 = (pnLocationCoord.X - p25.X) * (pnLocationCoord.X - p25.X) +
                    (pnLocationCoord.Y - p25.Y) * (pnLocationCoord.Y - p25.Y);
                float d2 = (pnLocationCoord.X - p75.X) * (pnLocationCoord.X - p75.X) +
                    (pnLocationCoord.Y - p75.Y) * (pnLocationCoord.Y - p75.Y);

                if (d1 < d2)
                {
                    pnTarget = p25;
                    pnTxtPts = p50;
                }
                else
                {
                    pnTarget = p50;
                    pnTxtPts = p75;
                }
            }

            // Triangle count: one per arc step, which totals pointStepsForZeroAngle, plus six for
            // the straight parts. With 16 steps that is 22 triangles, or 66 vertices.
            int pointCount = pointStepsForZeroAngle + 6;

            if (found2 | found3 | found0 | found1)
            {
                // An arc hit replaces that arc's steps with two triangles: 12 + 2 + 6 = 20 with 16
                // steps.
                pointCount = pointStepsForZeroAngle * 3 / 4 + 2 + 6;
            }
            else if (target1 | target2 | target0 | target3)
            {
                // A straight-side hit adds one pointer triangle: 23 with 16 steps.
                pointCount = pointStepsForZeroAngle + 6 + 1;
            }

            // Three vertices per triangle. The list is trimmed later if fewer are written.
            int newIndex = pointCount * 3;
            PointFloat[] ptList = new PointFloat[newIndex];

            int TLindex = 0;

            // rounded corner at bottom-right
            if (found0)
            {
                // The hit corner becomes two triangles: one from the arc ends to the arc centre,
                // and one from the arc ends to the target.
                ptList[TLindex].X = pnTarget.X; ptList[TLindex++].Y = pnTarget.Y;
                ptList[TLindex].X = pnTxtPts.X; ptList[TLindex++].Y = pnTxtPts.Y;
                ptList[TLindex].X = mulBR.X; ptList[TLindex++].Y = mulBR.Y;
                ptList[TLindex].X = pnTarget.X; ptList[TLindex++].Y = pnTarget.Y;
                ptList[TLindex].X = pnLocationCoord.X; ptList[TLindex++].Y = pnLocationCoord.Y;
                ptList[TLindex].X = pnTxtPts.X; ptList[TLindex++].Y = pnTxtPts.Y;
            }
            else
            {
                // An ordinary corner is a fan from each arc step to the arc centre.
                for (int i = 0; i < stepsPerBoundary; i++)
                {
                    ptList[TLindex].X = ptEdgeBR[i].X; ptList[TLindex++].Y = ptEdgeBR[i].Y;
                    ptList[TLindex].X = ptEdgeBR[i + 1].X; ptList[TLindex++].Y = ptEdgeBR[i + 1].Y;
                    ptList[TLindex].X = mulBR.X; ptList[TLindex++].Y = mulBR.Y;
                }
            }

            // rounded corner at bottom-left
            if (found2)
            {
                ptList[TLindex].X = pnTarget.X; ptList[TLindex++].Y = pnTarget.Y;
                ptList[TLindex].X = pnTxtPts.X; ptList[TLindex++].Y = pnTxtPts.Y;
                ptList[TLindex].X = mulBL.X; ptList[TLindex++].Y = mulBL.Y;
                ptList[TLindex].X = pnTarget.X; ptList[TLindex++].Y = pnTarget.Y;
                ptList[TLindex].X = pnLocationCoord.X; ptList[TLindex++].Y = pnLocationCoord.Y;
                ptList[TLindex].X = pnTxtPts.X; ptList[TLindex++].Y = pnTxtPts.Y;
            }
            else
            {
                for (int i = 0; i < stepsPerBoundary; i++)
                {
                    ptList[TLindex].X = ptEdgeBL[i].X; ptList[TLindex++].Y = ptEdgeBL[i].Y;
                    ptList[TLindex].X = ptEdgeBL[i + 1].X; ptList[TLindex++].Y = ptEdgeBL[i + 1].Y;
                    ptList[TLindex].X = mulBL.X; ptList[TLindex++].Y = mulBL.Y;
                }
            }

            // rounded corner at top-left
            if (found3)
            {
                ptList[TLindex].X = pnTarget.X; ptList[TLindex++].Y = pnTarget.Y;
                ptList[TLindex].X = pnTxtPts.X; ptList[TLindex++].Y = pnTxtPts.Y;
                ptList[TLindex].X = mulTL.X; ptList[TLindex++].Y = mulTL.Y;
                ptList[TLindex].X = pnTarget.X; ptList[TLindex++].Y = pnTarget.Y;
                ptList[TLindex].X = pnLocationCoord.X; ptList[TLindex++].Y = pnLocationCoord.Y;
                ptList[TLindex].X = pnTxtPts.X; ptList[TLindex++].Y = pnTxtPts.Y;
            }
            else
            {
                for (int i = 0; i < stepsPerBoundary; i++)
                {
                    ptList[TLindex].X = ptEdgeTL[i].X; ptList[TLindex++].Y = ptEdgeTL[i].Y;
                    ptList[TLindex].X = ptEdgeTL[i + 1].X; ptList[TLindex++].Y = ptEdgeTL[i + 1].Y;
                    ptList[TLindex].X = mulTL.X; ptList[TLindex++].Y = mulTL.Y;
                }
            }

            // rounded corner at top-right
            if (found1)
            {
                ptList[TLindex].X = pnTarget.X; ptList[TLindex++].Y = pnTarget.Y;
                ptList[TLindex].X = pnTxtPts.X; ptList[TLindex++].Y = pnTxtPts.Y;
                ptList[TLindex].X = mulTR.X; ptList[TLindex++].Y = mulTR.Y;
                ptList[TLindex].X = pnTarget.X; ptList[TLindex++].Y = pnTarget.Y;
                ptList[TLindex].X = pnLocationCoord.X; ptList[TLindex++].Y = pnLocationCoord.Y;
                ptList[TLindex].X = pnTxtPts.X; ptList[TLindex++].Y = pnTxtPts.Y;
            }
            else
            {
                for (int i = 0; i < stepsPerBoundary; i++)
                {
                    ptList[TLindex].X = ptEdgeTR[i].X; ptList[TLindex++].Y = ptEdgeTR[i].Y;
                    ptList[TLindex].X = ptEdgeTR[i + 1].X; ptList[TLindex++].Y = ptEdgeTR[i + 1].Y;
                    ptList[TLindex].X = mulTR.X; ptList[TLindex++].Y = mulTR.Y;
                }
            }

            // Six triangles cover the straight parts between the four arcs.
            ptList[TLindex].X = pBR.X; ptList[TLindex++].Y = pBR.Y;
            ptList[TLindex].X = ptTR.X; ptList[TLindex++].Y = ptTR.Y;
            ptList[TLindex].X = ptBR.X; ptList[TLindex++].Y = ptBR.Y;
            ptList[TLindex].X = pBR.X; ptList[TLindex++].Y = pBR.Y;
            ptList[TLindex].X = pTR.X; ptList[TLindex++].Y = pTR.Y;
            ptList[TLindex].X = ptTR.X; ptList[TLindex++].Y = ptTR.Y;
            ptList[TLindex].X = ptBL.X; ptList[TLindex++].Y = ptBL.Y;
            ptList[TLindex].X = pTL.X; ptList[TLindex++].Y = pTL.Y;
            ptList[TLindex].X = pBL.X; ptList[TLindex++].Y = pBL.Y;
            ptList[TLindex].X = ptBL.X; ptList[TLindex++].Y = ptBL.Y;
            ptList[TLindex].X = ptTL.X; ptList[TLindex++].Y = ptTL.Y;
            ptList[TLindex].X = pTL.X; ptList[TLindex++].Y = pTL.Y;
            ptList[TLindex].X = ptBR.X; ptList[TLindex++].Y = ptBR.Y;
            ptList[TLindex].X = ptTL.X; ptList[TLindex++].Y = ptTL.Y;
            ptList[TLindex].X = ptBL.X; ptList[TLindex++].Y = ptBL.Y;
            ptList[TLindex].X = ptBR.X; ptList[TLindex++].Y = ptBR.Y;
            ptList[TLindex].X = ptTR.X; ptList[TLindex++].Y = ptTR.Y;
            ptList[TLindex].X = ptTL.X; ptList[TLindex++].Y = ptTL.Y;

            // The vertex order of the pointer triangle depends on the side, as in BuildRectangle.
            if (target0)
            {
                ptList[TLindex].X = pnTarget.X; ptList[TLindex++].Y = pnTarget.Y;
                ptList[TLindex].X = pnLocationCoord.X; ptList[TLindex++].Y = pnLocationCoord.Y;
                ptList[TLindex].X = pnTxtPts.X; ptList[TLindex++].Y = pnTxtPts.Y;
            }
            else if (target2)
            {
                ptList[TLindex].X = pnTarget.X; ptList[TLindex++].Y = pnTarget.Y;
                ptList[TLindex].X = pnTxtPts.X; ptList[TLindex++].Y = pnTxtPts.Y;
                ptList[TLindex].X = pnLocationCoord.X; ptList[TLindex++].Y = pnLocationCoord.Y;
            }
            else if (target1)
            {
                ptList[TLindex].X = pnTarget.X; ptList[TLindex++].Y = pnTarget.Y;
                ptList[TLindex].X = pnTxtPts.X; ptList[TLindex++].Y = pnTxtPts.Y;
                ptList[TLindex].X = pnLocationCoord.X; ptList[TLindex++].Y = pnLocationCoord.Y;
            }
            else if (target3)
            {
                ptList[TLindex].X = pnTarget.X; ptList[TLindex++].Y = pnTarget.Y;
                ptList[TLindex].X = pnLocationCoord.X; ptList[TLindex++].Y = pnLocationCoord.Y;
                ptList[TLindex].X = pnTxtPts.X; ptList[TLindex++].Y = pnTxtPts.Y;
            }

            // Shortens the list to what was written.
            if (TLindex != newIndex)
                Array.Resize(ref ptList, TLindex);

            // The fill goes through MakeTriangleDrawData with true.
            qqfed.m_rd.MakeTriangleDrawData(ref fillData, ptList, m_fillColorArgb, true);

            // Outline length: four arcs of steps + 1 points plus a closing point, which is 4 ×
            // steps + 5. An arc hit uses three arcs plus three pointer points, and a side hit uses
            // four arcs plus three.
            int pointCountB = 8 + 4 * (stepsPerBoundary - 1) + 1;
            if (found2 | found3 | found0 | found1)
            {
                pointCountB = 3 * (stepsPerBoundary + 1) + 3 + 1;
            }
            else if (target1 | target2 | target0 | target3)
            {
                pointCountB = 4 * (stepsPerBoundary + 1) + 3 + 1;
            }
            PointFloat[] ptBorder = new PointFloat[pointCountB];

            int index = 0;

            // The outline runs BR arc, side 0, TR arc, side 3, TL arc, side 1, BL arc, side 2. A
            // hit arc is replaced by base, tip, base.
            if (found0)
            {
                ptBorder[index].X = pnTarget.X; ptBorder[index++].Y = pnTarget.Y;
                ptBorder[index].X = pnLocationCoord.X; ptBorder[index++].Y = pnLocationCoord.Y;
                ptBorder[index].X = pnTxtPts.X; ptBorder[index++].Y = pnTxtPts.Y;
            }
            else
            {
                for (int i = 0; i < localArraySize; i++)
                {
                    ptBorder[index].X = ptEdgeBR[i].X; ptBorder[index++].Y = ptEdgeBR[i].Y;
                }
            }

            // Side detours sit between the arcs they join.
            if (target0)
            {
                ptBorder[index].X = pnTarget.X; ptBorder[index++].Y = pnTarget.Y;
                ptBorder[index].X = pnLocationCoord.X; ptBorder[index++].Y = pnLocationCoord.Y;
                ptBorder[index].X = pnTxtPts.X; ptBorder[index++].Y = pnTxtPts.Y;
            }

            if (found1)
            {
                ptBorder[index].X = pnTarget.X; ptBorder[index++].Y = pnTarget.Y;
                ptBorder[index].X = pnLocationCoord.X; ptBorder[index++].Y = pnLocationCoord.Y;
                ptBorder[index].X = pnTxtPts.X; ptBorder[index++].Y = pnTxtPts.Y;
            }
            else
            {
                for (int i = 0; i < localArraySize; i++)
                {
                    ptBorder[index].X = ptEdgeTR[i].X; ptBorder[index++].Y = ptEdgeTR[i].Y;
                }
            }

            if (target3)
            {
                ptBorder[index].X = pnTarget.X; ptBorder[index++].Y = pnTarget.Y;
                ptBorder[index].X = pnLocationCoord.X; ptBorder[index++].Y = pnLocationCoord.Y;
                ptBorder[index].X = pnTxtPts.X; ptBorder[index++].Y = pnTxtPts.Y;
            }

            if (found3)
            {
                ptBorder[index].X = pnTarget.X; ptBorder[index++].Y = pnTarget.Y;
                ptBorder[index].X = pnLocationCoord.X; ptBorder[index++].Y = pnLocationCoord.Y;
                ptBorder[index].X = pnTxtPts.X; ptBorder[index++].Y = pnTxtPts.Y;
            }
            else
            {
                for (int i = 0; i < localArraySize; i++)
                {
                    ptBorder[index].X = ptEdgeTL[i].X; ptBorder[index++].Y = ptEdgeTL[i].Y;
                }
            }

            // Sides 1 and 2 are walked backwards along the ring, so their detours are reversed.
            if (target1)
            {
                ptBorder[index].X = pnTxtPts.X; ptBorder[index++].Y = pnTxtPts.Y;
                ptBorder[index].X = pnLocationCoord.X; ptBorder[index++].Y = pnLocationCoord.Y;
                ptBorder[index].X = pnTarget.X; ptBorder[index++].Y = pnTarget.Y;
            }

            if (found2)
            {
                ptBorder[index].X = pnTarget.X; ptBorder[index++].Y = pnTarget.Y;
                ptBorder[index].X = pnLocationCoord.X; ptBorder[index++].Y = pnLocationCoord.Y;
                ptBorder[index].X = pnTxtPts.X; ptBorder[index++].Y = pnTxtPts.Y;
            }
            else
            {
                for (int i = 0; i < localArraySize; i++)
                {
                    ptBorder[index].X = ptEdgeBL[i].X; ptBorder[index++].Y = ptEdgeBL[i].Y;
                }
            }

            if (target2)
            {
                ptBorder[index].X = pnTxtPts.X; ptBorder[index++].Y = pnTxtPts.Y;
                ptBorder[index].X = pnLocationCoord.X; ptBorder[index++].Y = pnLocationCoord.Y;
                ptBorder[index].X = pnTarget.X; ptBorder[index++].Y = pnTarget.Y;
            }

            // The closing point is written even when the border is hidden.
            ptBorder[index].X = ptBorder[0].X; ptBorder[index++].Y = ptBorder[0].Y;
            // When the border is hidden, the borderData passed in by reference is left as it was.
            if (m_bBorderVisible)
            {
                borderData = qqfed.m_rd.MakeLineDrawData(ptBorder, false,
                    (float)m_lineStyleBorder.m_dWidth, m_lineStyleBorder.m_enumPattern,
                    m_lineStyleBorder.m_iPatternScale, m_lineStyleBorder.m_enumAntiAliasing,
                    m_lineStyleBorder.qqfef.ToArgb(), m_lineStyleBorder.qqfeq, true, false);

                UpdateBorderBounds(ptBorder);
            }
        }

        /// <summary>
        /// Stores the bounds of the border points, grown with the border width.
        /// </summary>
        private void UpdateBorderBounds(PointFloat[] pointXY)
        {
            // Bounds of the points, grown by the border width on every side. Points spanning x
            // 10–110 and y 20–70 with width 2 give (8, 18, 104, 54).
            float minX = float.MaxValue;
            float minY = float.MaxValue;
            float maxX = float.MinValue;
            float maxY = float.MinValue;
            int dataPointCount = pointXY.Length;
            for (int i = 0; i < dataPointCount; i++)
            {
                if (pointXY[i].X < minX) minX = pointXY[i].X;
                if (maxX < pointXY[i].X) maxX = pointXY[i].X;
                if (pointXY[i].Y < minY) minY = pointXY[i].Y;
                if (maxY < pointXY[i].Y) maxY = pointXY[i].Y;
            }

            // The border width is counted once on each side.
            float thickness = (float)m_lineStyleBorder.m_dWidth;
            m_borderBoundsTemp = new RectangleRD(minX - thickness, minY - thickness,
                (maxX - minX) + thickness * 2.0f, (maxY - minY) + thickness * 2.0f);
        }

        /// <summary>
        /// Updates GDI rendering geometry.
        /// </summary>
        /// <param name="graphWidth">Graph width.</param>
        /// <param name="graphHeight">Graph height.</param>
        /// <param name="sweepIndex">Sweeping page.</param>
        internal void UpdateGdiGeometry(double graphWidth, double graphHeight, int sweepIndex)
        {
            // Needs the primary engine as well as the GDI engine.
            if (qqfed == null || qqfed.m_rd == null)
                return;

            // Frees this page's primary draw data first, so GDI and primary geometry are not both
            // kept for one page.
            FreeRenderData(sweepIndex, true);

            // Text rows are measured only when a GDI engine exists.
            if (qqfed.dsvhe != null)
            {
                UpdateTextRows(true);
            }

            bool arrow;
            bool shape;
            GetRenderingNeeds(out arrow, out shape, graphWidth, graphHeight, sweepIndex);

            PointFloat targetLocation;
            PointFloat renderLocation = default(PointFloat);
            SizeFloat renderSize;
            SizeFloat adjustedRenderSize;

            PointFloat temporaryRenderLocation = default(PointFloat);
            PointDoubleXY originalLocationAxisValues = new PointDoubleXY();
            // For screen-coordinate location, the render location is computed from the axis values
            // with qqffl.mhwpt and qqffm.egjfl, and the axis values are saved before GetLocations.
            if (m_locationCoordSystem == CoordinateSystem.ScreenCoordinates && qqffl != null && qqffm != null)
            {
                temporaryRenderLocation.X = qqffl.mhwpt(m_locationAxisValues.X, graphWidth, graphHeight);
                temporaryRenderLocation.Y = qqffm.egjfl(m_locationAxisValues.Y);

                originalLocationAxisValues.X = m_locationAxisValues.X;
                originalLocationAxisValues.Y = m_locationAxisValues.Y;
            }

            // gdi true lets overrides treat this call differently.
            GetLocations(graphWidth, graphHeight, sweepIndex, out targetLocation, out renderLocation, out renderSize, out adjustedRenderSize, true);

            // Replaces GetLocations' render location with the one computed above and restores the
            // saved axis values, undoing any change GetLocations made to them.
            if (m_locationCoordSystem == CoordinateSystem.ScreenCoordinates && qqffl != null && qqffm != null)
            {
                renderLocation = temporaryRenderLocation;

                m_locationAxisValues.X = originalLocationAxisValues.X;
                m_locationAxisValues.Y = originalLocationAxisValues.Y;
            }

            // Stores locations and adjusted size for the page before the build. BuildGdiGeometry
            // writes them again.
            if (sweepIndex == 0)
            {
                m_renderLocation0.X = renderLocation.X;
                m_renderLocation0.Y = renderLocation.Y;
                m_targetLocation0.X = targetLocation.X;
                m_targetLocation0.Y = targetLocation.Y;
                m_adjustedRenderSize0 = adjustedRenderSize;
            }
            else
            {
                m_renderLocation1.X = renderLocation.X;
                m_renderLocation1.Y = renderLocation.Y;
                m_targetLocation1.X = targetLocation.X;
                m_targetLocation1.Y = targetLocation.Y;
                m_adjustedRenderSize1 = adjustedRenderSize;
            }

            // The temporary copy of the axis values is released.
            originalLocationAxisValues.Dispose();

            // Builds the GDI shapes, shadow and text placement for this page.
            BuildGdiGeometry(sweepIndex, arrow, shape, targetLocation, renderLocation, renderSize, adjustedRenderSize);
        }

        /// <summary>
        /// Builds GDI rendering geometry.
        /// </summary>
        /// <param name="sweepIndex">Sweeping page index.</param>
        /// <param name="arrow">Arrow rendering needed.</param>
        /// <param name="shape">Shape rendering needed.</param>
        /// <param name="targetLocation">Annotation target location, where the arrow points to.</param>
        /// <param name="renderLocation">Annotation box location.</param>
        /// <param name="renderSize">Size of the rendering box.</param>
        /// <param name="adjustedRenderSize">Adjusted size of the rendering box.</param>
        internal void BuildGdiGeometry(int sweepIndex, bool arrow, bool shape, PointFloat targetLocation, PointFloat renderLocation,
            SizeFloat renderSize, SizeFloat adjustedRenderSize)
        {
            // Clears all GDI data and flags both pages first, so an early return leaves nothing
            // stale.
            ClearGdiData(true);

            // Without a GDI engine nothing is built.
            if (qqfed == null || qqfed.dsvhe == null)
                return;

            // The texture anchor starts equal to the anchor, as on the primary path.
            m_textureCenter.X = (float)m_pnAnchor.m_dX;
            m_textureCenter.Y = (float)m_pnAnchor.m_dY;

            // Size and location are stored per page, so hit tests and press snapshots use the GDI
            // build's values.
            if (sweepIndex == 0)
            {
                m_renderLocation0 = renderLocation;
                m_renderSize0 = renderSize;
                m_adjustedRenderSize0 = adjustedRenderSize;
            }
            else
            {
                m_renderLocation1 = renderLocation;
                m_renderSize1 = renderSize;
                m_adjustedRenderSize1 = adjustedRenderSize;
            }

            // The GDI engine's dsvhe.oawlg produces the line and both tips as lists.
            if (arrow)
            {
                qqfed.dsvhe.oawlg(new PointFloat[] { new PointFloat(renderLocation.X, renderLocation.Y), new PointFloat(targetLocation.X, targetLocation.Y) },
                    m_lineStyleArrow, m_arrowStyleBegin, m_arrowStyleEnd, out m_gdiArrowLine, out m_gdiArrowBeginTip, out m_gdiArrowEndTip);
            }

            // Repeats the ComputeBoxTransform setup, but without rounding the corners to whole
            // pixels.
            Vector2 topLeft;
            topLeft.X = 0f;
            topLeft.Y = 0f;
            Vector2 topRight;
            topRight.X = renderSize.Width;
            topRight.Y = 0f;
            Vector2 bottomLeft;
            bottomLeft.X = 0f;
            bottomLeft.Y = renderSize.Height;
            Vector2 bottomRight;
            bottomRight.X = renderSize.Width;
            bottomRight.Y = renderSize.Height;
            Vector2 center;
            center.X = (topLeft.X + topRight.X) / 2f;
            center.Y = (topLeft.Y + bottomLeft.Y) / 2f;

            Matrix anchorTranslation = Matrix.Translation((float)(-m_pnAnchor.m_dX * renderSize.Width), (float)(-m_pnAnchor.m_dY * renderSize.Height), 0f);
            Matrix rotation = Matrix.Identity;
            if (m_dAngle != 0d)
                rotation = Matrix.RotationZ((float)(-MathRoutines.DegreesAsRadians(m_dAngle)));

            Matrix locationTranslation = Matrix.Translation(renderLocation.X, renderLocation.Y, 0f);
            // Applied in the order anchor shift, rotation, location, as in ComputeBoxTransform.
            Matrix transform = anchorTranslation * rotation * locationTranslation;
            Vector2[] corners = new Vector2[] { topLeft, topRight, bottomLeft, bottomRight };
            // The corners are transformed in place in the same array.
            Vector2.TransformCoordinate(corners, ref transform, corners);

            // The local centre (w/2, h/2) is mapped to the screen and stored per page.
            center = Vector2.TransformCoordinate(center, transform);
            PointFloat renderBoxCenter = new PointFloat(center.X, center.Y);
            if (sweepIndex == 0)
                m_pnRenderBoxCenter0 = renderBoxCenter;
            else
                m_pnRenderBoxCenter1 = renderBoxCenter;

            // Only a shape starts a GDI build; a visible border alone does not, unlike the primary
            // path.
            if (shape)
            {
                if (m_style == AnnotationStyle.Rectangle || m_style == AnnotationStyle.RectangleArrow || m_style == AnnotationStyle.Callout)
                    BuildGdiRectangle(transform, renderBoxCenter, corners, out m_gdiFill, out m_gdiBorder);
                else if (m_style == AnnotationStyle.RoundedRectangle || m_style == AnnotationStyle.RoundedRectangleArrow || m_style == AnnotationStyle.RoundedCallout)
                    BuildGdiRoundedRectangle(transform, renderBoxCenter, corners, out m_gdiFill, out m_gdiBorder);
                else if (m_style == AnnotationStyle.Ellipse || m_style == AnnotationStyle.EllipseArrow)
                    BuildGdiEllipse(transform, renderBoxCenter, corners, out m_gdiFill, out m_gdiBorder);
                else if (m_style == AnnotationStyle.Triangle || m_style == AnnotationStyle.TriangleArrow)
                    BuildGdiTriangle(transform, renderBoxCenter, corners, out m_gdiFill, out m_gdiBorder);

                // Same callout growth as BuildGeometry, but the adjusted size is stored right here
                // for the page.
                if (m_style == AnnotationStyle.RoundedCallout || m_style == AnnotationStyle.Callout)
                {
                    Vector2 pArrowEnd;
                    pArrowEnd.X = targetLocation.X - center.X;
                    pArrowEnd.Y = targetLocation.Y - center.Y;

                    Vector2 up;
                    up.X = (corners[3].X + corners[1].X) / 2f;
                    up.Y = (corners[3].Y + corners[1].Y) / 2f;

                    Vector2 pUp;
                    pUp.X = up.X - center.X;
                    pUp.Y = up.Y - center.Y;
                    float x = eexgm.gdxnu(pArrowEnd, pUp);

                    Vector2 left;
                    left.X = (corners[0].X + corners[1].X) / 2f;
                    left.Y = (corners[0].Y + corners[1].Y) / 2f;

                    Vector2 pLeft;
                    pLeft.X = left.X - center.X;
                    pLeft.Y = left.Y - center.Y;
                    float y = eexgm.gdxnu(pArrowEnd, pLeft);

                    float half_w = renderSize.Width / 2f;
                    if (x > 1f)
                    {
                        adjustedRenderSize.Width += (x - 1f) * half_w;
                        if (adjustedRenderSize.Width != 0f)
                            m_textureCenter.X = (float)(m_pnAnchor.m_dX * renderSize.Width / adjustedRenderSize.Width);
                    }
                    else if (x < -1f)
                    {
                        float off = x * -1f;
                        adjustedRenderSize.Width += (off - 1f) * half_w;
                        if (adjustedRenderSize.Width != 0f)
                            m_textureCenter.X = (float)(1d - (1d - m_pnAnchor.m_dX) * renderSize.Width / adjustedRenderSize.Width);
                    }

                    float half_h = renderSize.Height / 2f;
                    if (y > 1f)
                    {
                        adjustedRenderSize.Height += (y - 1f) * half_h;
                        if (adjustedRenderSize.Height != 0f)
                            m_textureCenter.Y = (float)(1d - (1d - m_pnAnchor.m_dY) * renderSize.Height / adjustedRenderSize.Height);
                    }
                    else if (y < -1f)
                    {
                        float off = y * -1f;
                        adjustedRenderSize.Height += (off - 1f) * half_h;
                        if (adjustedRenderSize.Height != 0f)
                            m_textureCenter.Y = (float)(m_pnAnchor.m_dY * renderSize.Height / adjustedRenderSize.Height);
                    }

                    // Stores the enlarged size for this page.
                    if (sweepIndex == 0)
                        m_adjustedRenderSize0 = adjustedRenderSize;
                    else
                        m_adjustedRenderSize1 = adjustedRenderSize;
                }
            }

            // A shadow is made only when the fill has points in bywag.
            if (m_gdiFill != null && m_gdiFill.bywag != null && 0 < m_gdiFill.bywag.Count)
            {
                float shadowOffsetX = m_shadow.m_offset.m_iX;
                float shadowOffsetY = m_shadow.m_offset.m_iY;
                int count = m_gdiFill.bywag.Count;
                PointFloat[] shadowPoints = new PointFloat[count];
                PointFloat[] fillPoints = m_gdiFill.bywag.ToArray();
                for (int i = 0; i < count; i++)
                {
                    shadowPoints[i].X = fillPoints[i].X + shadowOffsetX;
                    shadowPoints[i].Y = fillPoints[i].Y + shadowOffsetY;
                }

                DrawData shadowData = null;
                // The shadow copies every fill point shifted by the shadow offset and uses
                // m_fillColorArgb.
                qqfed.dsvhe.oawla(ref shadowData, shadowPoints, ColorRD.FromArgb(m_fillColorArgb), false);
                m_gdiShadow = shadowData as eexkt;
            }

            PointFloat textLocation;
            PointFloat textCenter;
            // The text alignment is used as set, with no triangle override.
            eexgm.gdxnt(renderSize, renderLocation, new PointFloat((float)m_pnAnchor.m_dX, (float)m_pnAnchor.m_dY),
                m_textStyle.m_enumHorizAlign, m_textStyle.m_enumVertAlign, m_dAngle,
                m_iAutoSizePadding, out textLocation, out textCenter);
            if (sweepIndex == 0)
            {
                m_textLocation0 = textLocation;
                m_textCenter0 = textCenter;
            }
            else
            {
                m_textLocation1 = textLocation;
                m_textCenter1 = textCenter;
            }

            //Mark as up to date.
            m_needsUpdate[sweepIndex] = true;
        }

        /// <summary>
        /// GDI version of BuildRectangle. The callout point is always m_targetLocation0, whatever
        /// the page.
        /// </summary>
        private void BuildGdiRectangle(Matrix matrix, PointFloat renderBoxCenter, Vector2[] ptData, out eexkt fillData, out eexkt borderData)
        {
            fillData = null;
            borderData = null;

            PointFloat pnTarget = default(PointFloat);
            PointFloat pnTxtPts = default(PointFloat);
            bool target0 = false;
            bool target1 = false;
            bool target2 = false;
            bool target3 = false;
            bool found = false;

            // Nothing is built without a GDI engine; both outputs stay null.
            if (qqfed == null || qqfed.dsvhe == null)
                return;

            // The page 0 target is read here even when building page 1.
            PointFloat target = m_targetLocation0;

            // Same edge order and half-edge narrowing as BuildRectangle.
            if (m_style == AnnotationStyle.Callout)
            {
                if (!found)
                {
                    PointFloat[] cross = new PointFloat[] { new PointFloat(ptData[0].X, ptData[0].Y), new PointFloat(ptData[1].X, ptData[1].Y) };
                    if (MathRoutines.sdayk(renderBoxCenter, target, cross))
                    {
                        pnTarget = cross[0];
                        pnTxtPts = cross[1];
                        found = true;
                        target0 = true;
                    }
                }

                if (!found)
                {
                    PointFloat[] cross = new PointFloat[] { new PointFloat(ptData[2].X, ptData[2].Y), new PointFloat(ptData[3].X, ptData[3].Y) };
                    if (MathRoutines.sdayk(renderBoxCenter, target, cross))
                    {
                        pnTarget = cross[0];
                        pnTxtPts = cross[1];
                        found = true;
                        target1 = true;
                    }
                }

                if (!found)
                {
                    PointFloat[] cross = new PointFloat[] { new PointFloat(ptData[0].X, ptData[0].Y), new PointFloat(ptData[2].X, ptData[2].Y) };
                    if (MathRoutines.sdayk(renderBoxCenter, target, cross))
                    {
                        pnTarget = cross[0];
                        pnTxtPts = cross[1];
                        found = true;
                        target2 = true;
                    }
                }

                if (!found)
                {
                    PointFloat[] cross = new PointFloat[] { new PointFloat(ptData[1].X, ptData[1].Y), new PointFloat(ptData[3].X, ptData[3].Y) };
                    if (MathRoutines.sdayk(renderBoxCenter, target, cross))
                    {
                        pnTarget = cross[0];
                        pnTxtPts = cross[1];
                        found = true;
                        target3 = true;
                    }
                }

                // Keeps the half of the edge nearer the target as the pointer base.
                if (target1 | target2 | target0 | target3)
                {
                    PointFloat p25 = ChartTools.wxplo(pnTarget, pnTxtPts, 0.25f);
                    PointFloat p50 = ChartTools.wxplo(pnTarget, pnTxtPts, 0.5f);
                    PointFloat p75 = ChartTools.wxplo(pnTarget, pnTxtPts, 0.75f);
                    float d1 = (target.X - p25.X) * (target.X - p25.X) + (target.Y - p25.Y) * (target.Y - p25.Y);
                    float d2 = (target.X - p75.X) * (target.X - p75.X) + (target.Y - p75.Y) * (target.Y - p75.Y);
                    if (d1 < d2)
                    {
                        pnTarget = p25;
                        pnTxtPts = p50;
                    }
                    else
                    {
                        pnTarget = p50;
                        pnTxtPts = p75;
                    }
                }
            }

            // Two triangles, plus three vertices when a pointer edge was found.
            int pointCount = 6;
            if (m_style == AnnotationStyle.Callout & found)
                pointCount += 3;

            PointFloat[] ptList = new PointFloat[pointCount];
            int index = 0;
            ptList[index].X = ptData[0].X; ptList[index++].Y = ptData[0].Y;
            ptList[index].X = ptData[3].X; ptList[index++].Y = ptData[3].Y;
            ptList[index].X = ptData[2].X; ptList[index++].Y = ptData[2].Y;
            ptList[index].X = ptData[0].X; ptList[index++].Y = ptData[0].Y;
            ptList[index].X = ptData[1].X; ptList[index++].Y = ptData[1].Y;
            ptList[index].X = ptData[3].X; ptList[index++].Y = ptData[3].Y;
            if (target1 | target2)
            {
                ptList[index].X = pnTarget.X; ptList[index++].Y = pnTarget.Y;
                ptList[index].X = pnTxtPts.X; ptList[index++].Y = pnTxtPts.Y;
                ptList[index].X = target.X; ptList[index++].Y = target.Y;
            }
            else if (target0 | target3)
            {
                ptList[index].X = pnTarget.X; ptList[index++].Y = pnTarget.Y;
                ptList[index].X = target.X; ptList[index++].Y = target.Y;
                ptList[index].X = pnTxtPts.X; ptList[index++].Y = pnTxtPts.Y;
            }

            // The GDI engine's dsvhe.oawla builds the fill with m_fillColorArgb.
            DrawData drawData = null;
            qqfed.dsvhe.oawla(ref drawData, ptList, ColorRD.FromArgb(m_fillColorArgb), false);
            fillData = drawData as eexkt;

            // Outline order and reversed detours as in BuildRectangle.
            if (m_bBorderVisible)
            {
                int pointCount2 = 5;
                if (m_style == AnnotationStyle.Callout & found)
                    pointCount2 += 3;

                PointFloat[] pnBorderEdges = new PointFloat[pointCount2];
                int i = 0;
                pnBorderEdges[i].X = ptData[0].X; pnBorderEdges[i++].Y = ptData[0].Y;
                if (target0)
                {
                    pnBorderEdges[i].X = pnTarget.X; pnBorderEdges[i++].Y = pnTarget.Y;
                    pnBorderEdges[i].X = target.X; pnBorderEdges[i++].Y = target.Y;
                    pnBorderEdges[i].X = pnTxtPts.X; pnBorderEdges[i++].Y = pnTxtPts.Y;
                }
                pnBorderEdges[i].X = ptData[1].X; pnBorderEdges[i++].Y = ptData[1].Y;
                if (target3)
                {
                    pnBorderEdges[i].X = pnTarget.X; pnBorderEdges[i++].Y = pnTarget.Y;
                    pnBorderEdges[i].X = target.X; pnBorderEdges[i++].Y = target.Y;
                    pnBorderEdges[i].X = pnTxtPts.X; pnBorderEdges[i++].Y = pnTxtPts.Y;
                }
                pnBorderEdges[i].X = ptData[3].X; pnBorderEdges[i++].Y = ptData[3].Y;
                if (target1)
                {
                    pnBorderEdges[i].X = pnTxtPts.X; pnBorderEdges[i++].Y = pnTxtPts.Y;
                    pnBorderEdges[i].X = target.X; pnBorderEdges[i++].Y = target.Y;
                    pnBorderEdges[i].X = pnTarget.X; pnBorderEdges[i++].Y = pnTarget.Y;
                }
                pnBorderEdges[i].X = ptData[2].X; pnBorderEdges[i++].Y = ptData[2].Y;
                if (target2)
                {
                    pnBorderEdges[i].X = pnTxtPts.X; pnBorderEdges[i++].Y = pnTxtPts.Y;
                    pnBorderEdges[i].X = target.X; pnBorderEdges[i++].Y = target.Y;
                    pnBorderEdges[i].X = pnTarget.X; pnBorderEdges[i++].Y = pnTarget.Y;
                }
                pnBorderEdges[i].X = ptData[0].X; pnBorderEdges[i++].Y = ptData[0].Y;

                // The GDI engine's dsvhe.oawki takes the border style object directly.
                borderData = qqfed.dsvhe.oawki(pnBorderEdges, false, m_lineStyleBorder, true);
            }
        }

        /// <summary>
        /// GDI rounded rectangle. It sizes from m_renderSize0 and takes its callout point from
        /// m_targetLocation0, whatever the page.
        /// </summary>
        private void BuildGdiRoundedRectangle(Matrix matrix, PointFloat renderBoxCenter, Vector2[] ptData, out eexkt fillData, out eexkt borderData)
        {
            fillData = null;
            borderData = null;

            if (qqfed == null || qqfed.dsvhe == null)
                return;

            // Radius capped at half the page 0 width and half the page 0 height.
            float radius = m_iCornerRoundRadius;
            if (m_renderSize0.Width < 2f * radius) radius = m_renderSize0.Width / 2f;
            if (m_renderSize0.Height < 2f * radius) radius = m_renderSize0.Height / 2f;

            // Same count as the primary builder, without the fixed 8 for small radii. With r = 2:
            // 4 + 2 × 2 = 8, which rounds up to 12.
            int pointSteps = 4 + 2 * (int)Math.Sqrt(2d * radius);
            pointSteps = pointSteps + 4 - pointSteps % 4;
            int stepsPerBoundary = pointSteps / 4;

            Vector2 size2D = new Vector2(radius, 0f);
            Matrix rotation = Matrix.Identity;
            // A full circle of pointSteps points at radius r.
            Vector2[] circle = new Vector2[pointSteps];
            for (int i = 0; i < pointSteps; i++)
            {
                circle[i] = Vector2.TransformCoordinate(size2D, rotation);
                // Point i is at angle i × 2π / pointSteps.
                rotation = Matrix.RotationZ((i + 1) * 2f * (float)Math.PI / pointSteps);
            }

            // Arcs of steps + 1 points copied from the circle, with neighbours sharing end points.
            int localArraySize = stepsPerBoundary + 1;
            Vector2[] ptEdgeTL = new Vector2[localArraySize];
            Array.Copy(circle, 0, ptEdgeTL, 0, localArraySize);
            Vector2[] ptEdgeBL = new Vector2[localArraySize];
            Array.Copy(circle, stepsPerBoundary, ptEdgeBL, 0, localArraySize);
            Vector2[] ptEdgeBR = new Vector2[localArraySize];
            Array.Copy(circle, 2 * stepsPerBoundary, ptEdgeBR, 0, localArraySize);
            Vector2[] ptEdgeTR = new Vector2[localArraySize];
            // The circle holds only pointSteps points, so the last arc copies one fewer and wraps
            // to circle[0].
            Array.Copy(circle, 3 * stepsPerBoundary, ptEdgeTR, 0, localArraySize - 1);
            ptEdgeTR[stepsPerBoundary] = circle[0];

            // Straight-side end points and arc centres in local box space, all transformed by the
            // box matrix below.
            float w = m_renderSize0.Width;
            float h = m_renderSize0.Height;
            Vector2 leftTop = new Vector2(0f, radius);
            Vector2 leftBottom = new Vector2(0f, h - radius);
            Vector2 rightTop = new Vector2(w, radius);
            Vector2 rightBottom = new Vector2(w, h - radius);
            Vector2 topLeft = new Vector2(radius, 0f);
            Vector2 centerBR = new Vector2(radius, radius);
            Vector2 topRight = new Vector2(w - radius, 0f);
            Vector2 centerTR = new Vector2(w - radius, radius);
            Vector2 centerBL = new Vector2(radius, h - radius);
            Vector2 bottomLeft = new Vector2(radius, h);
            Vector2 centerTL = new Vector2(w - radius, h - radius);
            Vector2 bottomRight = new Vector2(w - radius, h);

            // Arcs are moved to their corner centres, then through the box transform.
            Matrix cornerMatrix = Matrix.Translation(radius, radius, 0f) * matrix;
            Vector2.TransformCoordinate(ptEdgeBR, ref cornerMatrix, ptEdgeBR);
            cornerMatrix = Matrix.Translation(radius, h - radius, 0f) * matrix;
            Vector2.TransformCoordinate(ptEdgeBL, ref cornerMatrix, ptEdgeBL);
            cornerMatrix = Matrix.Translation(w - radius, h - radius, 0f) * matrix;
            Vector2.TransformCoordinate(ptEdgeTL, ref cornerMatrix, ptEdgeTL);
            cornerMatrix = Matrix.Translation(w - radius, radius, 0f) * matrix;
            Vector2.TransformCoordinate(ptEdgeTR, ref cornerMatrix, ptEdgeTR);

            // The reference points are transformed without truncating the translation.
            leftTop = Vector2.TransformCoordinate(leftTop, matrix);
            leftBottom = Vector2.TransformCoordinate(leftBottom, matrix);
            rightTop = Vector2.TransformCoordinate(rightTop, matrix);
            rightBottom = Vector2.TransformCoordinate(rightBottom, matrix);
            topLeft = Vector2.TransformCoordinate(topLeft, matrix);
            centerBR = Vector2.TransformCoordinate(centerBR, matrix);
            topRight = Vector2.TransformCoordinate(topRight, matrix);
            centerTR = Vector2.TransformCoordinate(centerTR, matrix);
            centerBL = Vector2.TransformCoordinate(centerBL, matrix);
            bottomLeft = Vector2.TransformCoordinate(bottomLeft, matrix);
            centerTL = Vector2.TransformCoordinate(centerTL, matrix);
            bottomRight = Vector2.TransformCoordinate(bottomRight, matrix);

            PointFloat pnTarget = default(PointFloat);
            PointFloat pnTxtPts = default(PointFloat);
            bool target0 = false, target1 = false, target2 = false, target3 = false;
            bool foundBR = false, foundTR = false, foundBL = false, foundTL = false;

            // The target comes from page 0, as in BuildGdiRectangle.
            PointFloat target = m_targetLocation0;

            // Sides are tried in the order topLeft–topRight, bottomLeft–bottomRight,
            // leftTop–leftBottom, rightTop–rightBottom, then the arcs BR, BL, TR, TL.
            if (m_style == AnnotationStyle.RoundedCallout)
            {
                bool found = false;

                if (!found)
                {
                    PointFloat[] cross = new PointFloat[] { new PointFloat(topLeft.X, topLeft.Y), new PointFloat(topRight.X, topRight.Y) };
                    if (MathRoutines.sdayk(renderBoxCenter, target, cross))
                    {
                        pnTarget = cross[0];
                        pnTxtPts = cross[1];
                        found = true;
                        target0 = true;
                    }
                }

                if (!found)
                {
                    PointFloat[] cross = new PointFloat[] { new PointFloat(bottomLeft.X, bottomLeft.Y), new PointFloat(bottomRight.X, bottomRight.Y) };
                    if (MathRoutines.sdayk(renderBoxCenter, target, cross))
                    {
                        pnTarget = cross[0];
                        pnTxtPts = cross[1];
                        found = true;
                        target1 = true;
                    }
                }

                if (!found)
                {
                    PointFloat[] cross = new PointFloat[] { new PointFloat(leftTop.X, leftTop.Y), new PointFloat(leftBottom.X, leftBottom.Y) };
                    if (MathRoutines.sdayk(renderBoxCenter, target, cross))
                    {
                        pnTarget = cross[0];
                        pnTxtPts = cross[1];
                        found = true;
                        target2 = true;
                    }
                }

                if (!found)
                {
                    PointFloat[] cross = new PointFloat[] { new PointFloat(rightTop.X, rightTop.Y), new PointFloat(rightBottom.X, rightBottom.Y) };
                    if (MathRoutines.sdayk(renderBoxCenter, target, cross))
                    {
                        pnTarget = cross[0];
                        pnTxtPts = cross[1];
                        found = true;
                        target3 = true;
                    }
                }

                // An arc hit uses the arc's first and last points as the pointer base.
                if (!found)
                {
                    PointFloat[] cross = eexgm.gdxnv(ptEdgeBR);
                    if (MathRoutines.sdayk(renderBoxCenter, target, cross))
                    {
                        pnTarget = cross[0];
                        pnTxtPts = cross[localArraySize - 1];
                        found = true;
                        foundBR = true;
                    }
                }

                if (!found)
                {
                    PointFloat[] cross = eexgm.gdxnv(ptEdgeBL);
                    if (MathRoutines.sdayk(renderBoxCenter, target, cross))
                    {
                        pnTarget = cross[0];
                        pnTxtPts = cross[localArraySize - 1];
                        found = true;
                        foundBL = true;
                    }
                }

                if (!found)
                {
                    PointFloat[] cross = eexgm.gdxnv(ptEdgeTR);
                    if (MathRoutines.sdayk(renderBoxCenter, target, cross))
                    {
                        pnTarget = cross[0];
                        pnTxtPts = cross[localArraySize - 1];
                        found = true;
                        foundTR = true;
                    }
                }

                if (!found)
                {
                    PointFloat[] cross = eexgm.gdxnv(ptEdgeTL);
                    if (MathRoutines.sdayk(renderBoxCenter, target, cross))
                    {
                        pnTarget = cross[0];
                        pnTxtPts = cross[localArraySize - 1];
                        found = true;
                        foundTL = true;
                    }
                }
            }

            // Only straight-side hits are narrowed to half a side.
            if (target1 | target2 | target0 | target3)
            {
                PointFloat p25 = ChartTools.wxplo(pnTarget, pnTxtPts, 0.25f);
                PointFloat p50 = ChartTools.wxplo(pnTarget, pnTxtPts, 0.5f);
                PointFloat p75 = ChartTools.wxplo(pnTarget, pnTxtPts, 0.75f);
                float d1 = (target.X - p25.X) * (target.X - p25.X) + (target.Y - p25.Y) * (target.Y - p25.Y);
                float d2 = (target.X - p75.X) * (target.X - p75.X) + (target.Y - p75.Y) * (target.Y - p75.Y);
                if (d1 < d2)
                {
                    pnTarget = p25;
                    pnTxtPts = p50;
                }
                else
                {
                    pnTarget = p50;
                    pnTxtPts = p75;
                }
            }

            // Same triangle counts as BuildRoundedRectangle.
            int pointCount = pointSteps + 6;
            if (foundBL | foundTL | foundBR | foundTR)
                pointCount = pointSteps * 3 / 4 + 2 + 6;
            else if (target1 | target2 | target0 | target3)
                pointCount = pointSteps + 6 + 1;

            int newIndex = pointCount * 3;
            PointFloat[] ptList = new PointFloat[newIndex];
            int index = 0;

            // A hit corner becomes two triangles pointing at the target; other corners are fans to
            // their arc centre.
            if (foundBR)
            {
                ptList[index].X = pnTarget.X; ptList[index++].Y = pnTarget.Y;
                ptList[index].X = pnTxtPts.X; ptList[index++].Y = pnTxtPts.Y;
                ptList[index].X = centerBR.X; ptList[index++].Y = centerBR.Y;
                ptList[index].X = pnTarget.X; ptList[index++].Y = pnTarget.Y;
                ptList[index].X = target.X; ptList[index++].Y = target.Y;
                ptList[index].X = pnTxtPts.X; ptList[index++].Y = pnTxtPts.Y;
            }
            else
            {
                for (int i = 0; i < stepsPerBoundary; i++)
                {
                    ptList[index].X = ptEdgeBR[i].X; ptList[index++].Y = ptEdgeBR[i].Y;
                    ptList[index].X = ptEdgeBR[i + 1].X; ptList[index++].Y = ptEdgeBR[i + 1].Y;
                    ptList[index].X = centerBR.X; ptList[index++].Y = centerBR.Y;
                }
            }

            if (foundBL)
            {
                ptList[index].X = pnTarget.X; ptList[index++].Y = pnTarget.Y;
                ptList[index].X = pnTxtPts.X; ptList[index++].Y = pnTxtPts.Y;
                ptList[index].X = centerBL.X; ptList[index++].Y = centerBL.Y;
                ptList[index].X = pnTarget.X; ptList[index++].Y = pnTarget.Y;
                ptList[index].X = target.X; ptList[index++].Y = target.Y;
                ptList[index].X = pnTxtPts.X; ptList[index++].Y = pnTxtPts.Y;
            }
            else
            {
                for (int i = 0; i < stepsPerBoundary; i++)
                {
                    ptList[index].X = ptEdgeBL[i].X; ptList[index++].Y = ptEdgeBL[i].Y;
                    ptList[index].X = ptEdgeBL[i + 1].X; ptList[index++].Y = ptEdgeBL[i + 1].Y;
                    ptList[index].X = centerBL.X; ptList[index++].Y = centerBL.Y;
                }
            }

            if (foundTL)
            {
                ptList[index].X = pnTarget.X; ptList[index++].Y = pnTarget.Y;
                ptList[index].X = pnTxtPts.X; ptList[index++].Y = pnTxtPts.Y;
                ptList[index].X = centerTL.X; ptList[index++].Y = centerTL.Y;
                ptList[index].X = pnTarget.X; ptList[index++].Y = pnTarget.Y;
                ptList[index].X = target.X; ptList[index++].Y = target.Y;
                ptList[index].X = pnTxtPts.X; ptList[index++].Y = pnTxtPts.Y;
            }
            else
            {
                for (int i = 0; i < stepsPerBoundary; i++)
                {
                    ptList[index].X = ptEdgeTL[i].X; ptList[index++].Y = ptEdgeTL[i].Y;
                    ptList[index].X = ptEdgeTL[i + 1].X; ptList[index++].Y = ptEdgeTL[i + 1].Y;
                    ptList[index].X = centerTL.X; ptList[index++].Y = centerTL.Y;
                }
            }

            if (foundTR)
            {
                ptList[index].X = pnTarget.X; ptList[index++].Y = pnTarget.Y;
                ptList[index].X = pnTxtPts.X; ptList[index++].Y = pnTxtPts.Y;
                ptList[index].X = centerTR.X; ptList[index++].Y = centerTR.Y;
                ptList[index].X = pnTarget.X; ptList[index++].Y = pnTarget.Y;
                ptList[index].X = target.X; ptList[index++].Y = target.Y;
                ptList[index].X = pnTxtPts.X; ptList[index++].Y = pnTxtPts.Y;
            }
            else
            {
                for (int i = 0; i < stepsPerBoundary; i++)
                {
                    ptList[index].X = ptEdgeTR[i].X; ptList[index++].Y = ptEdgeTR[i].Y;
                    ptList[index].X = ptEdgeTR[i + 1].X; ptList[index++].Y = ptEdgeTR[i + 1].Y;
                    ptList[index].X = centerTR.X; ptList[index++].Y = centerTR.Y;
                }
            }

            // Six triangles cover the straight parts between the arcs.
            ptList[index].X = topLeft.X; ptList[index++].Y = topLeft.Y;
            ptList[index].X = centerTR.X; ptList[index++].Y = centerTR.Y;
            ptList[index].X = centerBR.X; ptList[index++].Y = centerBR.Y;
            ptList[index].X = topLeft.X; ptList[index++].Y = topLeft.Y;
            ptList[index].X = topRight.X; ptList[index++].Y = topRight.Y;
            ptList[index].X = centerTR.X; ptList[index++].Y = centerTR.Y;
            ptList[index].X = centerBL.X; ptList[index++].Y = centerBL.Y;
            ptList[index].X = bottomRight.X; ptList[index++].Y = bottomRight.Y;
            ptList[index].X = bottomLeft.X; ptList[index++].Y = bottomLeft.Y;
            ptList[index].X = centerBL.X; ptList[index++].Y = centerBL.Y;
            ptList[index].X = centerTL.X; ptList[index++].Y = centerTL.Y;
            ptList[index].X = bottomRight.X; ptList[index++].Y = bottomRight.Y;
            ptList[index].X = leftTop.X; ptList[index++].Y = leftTop.Y;
            ptList[index].X = rightBottom.X; ptList[index++].Y = rightBottom.Y;
            ptList[index].X = leftBottom.X; ptList[index++].Y = leftBottom.Y;
            ptList[index].X = leftTop.X; ptList[index++].Y = leftTop.Y;
            ptList[index].X = rightTop.X; ptList[index++].Y = rightTop.Y;
            ptList[index].X = rightBottom.X; ptList[index++].Y = rightBottom.Y;

            // Pointer triangle for a straight-side hit, in the same vertex orders as the primary
            // builder.
            if (target0)
            {
                ptList[index].X = pnTarget.X; ptList[index++].Y = pnTarget.Y;
                ptList[index].X = target.X; ptList[index++].Y = target.Y;
                ptList[index].X = pnTxtPts.X; ptList[index++].Y = pnTxtPts.Y;
            }
            else if (target2)
            {
                ptList[index].X = pnTarget.X; ptList[index++].Y = pnTarget.Y;
                ptList[index].X = pnTxtPts.X; ptList[index++].Y = pnTxtPts.Y;
                ptList[index].X = target.X; ptList[index++].Y = target.Y;
            }
            else if (target1)
            {
                ptList[index].X = pnTarget.X; ptList[index++].Y = pnTarget.Y;
                ptList[index].X = pnTxtPts.X; ptList[index++].Y = pnTxtPts.Y;
                ptList[index].X = target.X; ptList[index++].Y = target.Y;
            }
            else if (target3)
            {
                ptList[index].X = pnTarget.X; ptList[index++].Y = pnTarget.Y;
                ptList[index].X = target.X; ptList[index++].Y = target.Y;
                ptList[index].X = pnTxtPts.X; ptList[index++].Y = pnTxtPts.Y;
            }

            // Shortens the list to what was written.
            if (index != newIndex)
                Array.Resize(ref ptList, index);

            DrawData drawData = null;
            qqfed.dsvhe.oawla(ref drawData, ptList, ColorRD.FromArgb(m_fillColorArgb), false);
            fillData = drawData as eexkt;

            // The outline is built only when the border is visible.
            if (m_bBorderVisible)
            {
                // Same outline lengths as BuildRoundedRectangle.
                int pointCountB = 8 + 4 * (stepsPerBoundary - 1) + 1;
                if (foundBL | foundTL | foundBR | foundTR)
                    pointCountB = 3 * (stepsPerBoundary + 1) + 3 + 1;
                else if (target1 | target2 | target0 | target3)
                    pointCountB = 4 * (stepsPerBoundary + 1) + 3 + 1;

                PointFloat[] ptBorder = new PointFloat[pointCountB];
                int b = 0;

                if (foundBR)
                {
                    ptBorder[b].X = pnTarget.X; ptBorder[b++].Y = pnTarget.Y;
                    ptBorder[b].X = target.X; ptBorder[b++].Y = target.Y;
                    ptBorder[b].X = pnTxtPts.X; ptBorder[b++].Y = pnTxtPts.Y;
                }
                else
                {
                    for (int i = 0; i < localArraySize; i++)
                    {
                        ptBorder[b].X = ptEdgeBR[i].X; ptBorder[b++].Y = ptEdgeBR[i].Y;
                    }
                }

                if (target0)
                {
                    ptBorder[b].X = pnTarget.X; ptBorder[b++].Y = pnTarget.Y;
                    ptBorder[b].X = target.X; ptBorder[b++].Y = target.Y;
                    ptBorder[b].X = pnTxtPts.X; ptBorder[b++].Y = pnTxtPts.Y;
                }

                if (foundTR)
                {
                    ptBorder[b].X = pnTarget.X; ptBorder[b++].Y = pnTarget.Y;
                    ptBorder[b].X = target.X; ptBorder[b++].Y = target.Y;
                    ptBorder[b].X = pnTxtPts.X; ptBorder[b++].Y = pnTxtPts.Y;
                }
                else
                {
                    for (int i = 0; i < localArraySize; i++)
                    {
                        ptBorder[b].X = ptEdgeTR[i].X; ptBorder[b++].Y = ptEdgeTR[i].Y;
                    }
                }

                if (target3)
                {
                    ptBorder[b].X = pnTarget.X; ptBorder[b++].Y = pnTarget.Y;
                    ptBorder[b].X = target.X; ptBorder[b++].Y = target.Y;
                    ptBorder[b].X = pnTxtPts.X; ptBorder[b++].Y = pnTxtPts.Y;
                }

                if (foundTL)
                {
                    ptBorder[b].X = pnTarget.X; ptBorder[b++].Y = pnTarget.Y;
                    ptBorder[b].X = target.X; ptBorder[b++].Y = target.Y;
                    ptBorder[b].X = pnTxtPts.X; ptBorder[b++].Y = pnTxtPts.Y;
                }
                else
                {
                    for (int i = 0; i < localArraySize; i++)
                    {
                        ptBorder[b].X = ptEdgeTL[i].X; ptBorder[b++].Y = ptEdgeTL[i].Y;
                    }
                }

                if (target1)
                {
                    ptBorder[b].X = pnTxtPts.X; ptBorder[b++].Y = pnTxtPts.Y;
                    ptBorder[b].X = target.X; ptBorder[b++].Y = target.Y;
                    ptBorder[b].X = pnTarget.X; ptBorder[b++].Y = pnTarget.Y;
                }

                if (foundBL)
                {
                    ptBorder[b].X = pnTarget.X; ptBorder[b++].Y = pnTarget.Y;
                    ptBorder[b].X = target.X; ptBorder[b++].Y = target.Y;
                    ptBorder[b].X = pnTxtPts.X; ptBorder[b++].Y = pnTxtPts.Y;
                }
                else
                {
                    for (int i = 0; i < localArraySize; i++)
                    {
                        ptBorder[b].X = ptEdgeBL[i].X; ptBorder[b++].Y = ptEdgeBL[i].Y;
                    }
                }

                if (target2)
                {
                    ptBorder[b].X = pnTxtPts.X; ptBorder[b++].Y = pnTxtPts.Y;
                    ptBorder[b].X = target.X; ptBorder[b++].Y = target.Y;
                    ptBorder[b].X = pnTarget.X; ptBorder[b++].Y = pnTarget.Y;
                }

                // Closes the ring by repeating its first point.
                ptBorder[b].X = ptBorder[0].X; ptBorder[b++].Y = ptBorder[0].Y;
                borderData = qqfed.dsvhe.oawki(ptBorder, false, m_lineStyleBorder, true);
            }
        }

        /// <summary>
        /// GDI ellipse sized from m_renderSize0, using the same fan construction as BuildEllipse.
        /// </summary>
        private void BuildGdiEllipse(Matrix matrix, PointFloat renderBoxCenter, Vector2[] ptData, out eexkt fillData, out eexkt borderData)
        {
            fillData = null;
            borderData = null;

            if (qqfed == null || qqfed.dsvhe == null)
                return;

            // Segment count from the larger page 0 side: 4 + 2 × floor(√(2 × max)).
            double max = m_renderSize0.Width;
            if (m_renderSize0.Height > max) max = m_renderSize0.Height;
            int ptCount = 4 + 2 * (int)Math.Sqrt(2d * max);
            Vector2 plVector = new Vector2(0.5f, 0f);
            Matrix matrixTemp = Matrix.Identity;
            Vector2[] points = new Vector2[ptCount];
            for (int i = 0; i < ptCount; i++)
            {
                points[i] = Vector2.TransformCoordinate(plVector, matrixTemp);
                matrixTemp = Matrix.RotationZ((i + 1) * 2f * (float)Math.PI / ptCount);
            }

            // Scale, then centre shift, then box transform, as in BuildEllipse.
            Matrix scaling = Matrix.Scaling(m_renderSize0.Width, m_renderSize0.Height, 1f);
            Matrix translation = Matrix.Translation(m_renderSize0.Width / 2f, m_renderSize0.Height / 2f, 0f);
            Matrix matrixF = scaling * translation * matrix;
            // The points are transformed in place.
            Vector2.TransformCoordinate(points, ref matrixF, points);

            // One triangle per segment, wrapping to point 0 at the end.
            int pointCount = ptCount * 3;
            PointFloat[] ptList = new PointFloat[pointCount];
            int index = 0;
            for (int i = 0; i < ptCount; i++)
            {
                if (i >= ptCount - 1)
                {
                    ptList[index].X = points[i].X; ptList[index++].Y = points[i].Y;
                    ptList[index].X = points[0].X; ptList[index++].Y = points[0].Y;
                    ptList[index].X = renderBoxCenter.X; ptList[index++].Y = renderBoxCenter.Y;
                }
                else
                {
                    ptList[index].X = points[i].X; ptList[index++].Y = points[i].Y;
                    ptList[index].X = points[i + 1].X; ptList[index++].Y = points[i + 1].Y;
                    ptList[index].X = renderBoxCenter.X; ptList[index++].Y = renderBoxCenter.Y;
                }
            }

            if (index != pointCount)
                Array.Resize(ref ptList, index);

            DrawData drawData = null;
            qqfed.dsvhe.oawla(ref drawData, ptList, ColorRD.FromArgb(m_fillColorArgb), false);
            fillData = drawData as eexkt;

            // The closed outline has n + 1 points.
            if (m_bBorderVisible)
            {
                PointFloat[] pnBorderEdges = new PointFloat[ptCount + 1];
                int index2 = 0;
                for (int i = 0; i < ptCount; i++)
                {
                    pnBorderEdges[index2].X = points[i].X;
                    pnBorderEdges[index2++].Y = points[i].Y;
                }
                pnBorderEdges[index2].X = points[0].X;
                pnBorderEdges[index2++].Y = points[0].Y;
                borderData = qqfed.dsvhe.oawki(pnBorderEdges, false, m_lineStyleBorder, true);
            }
        }

        /// <summary>
        /// GDI triangle with corners 0 and 1 as the base and the midpoint of corners 2 and 3 as the
        /// apex.
        /// </summary>
        private void BuildGdiTriangle(Matrix matrix, PointFloat renderBoxCenter, Vector2[] ptData, out eexkt fillData, out eexkt borderData)
        {
            fillData = null;
            borderData = null;

            if (qqfed == null || qqfed.dsvhe == null)
                return;

            // Same three vertices as BuildTriangle.
            PointFloat[] pnTxtPtsBase = new PointFloat[3];
            pnTxtPtsBase[0].X = ptData[0].X;
            pnTxtPtsBase[0].Y = ptData[0].Y;
            pnTxtPtsBase[1].X = ptData[1].X;
            pnTxtPtsBase[1].Y = ptData[1].Y;
            pnTxtPtsBase[2].X = (ptData[2].X + ptData[3].X) / 2f;
            pnTxtPtsBase[2].Y = (ptData[2].Y + ptData[3].Y) / 2f;

            PointFloat[] ptList = new PointFloat[3];
            ptList[0].X = pnTxtPtsBase[0].X;
            ptList[0].Y = pnTxtPtsBase[0].Y;
            ptList[1].X = pnTxtPtsBase[1].X;
            ptList[1].Y = pnTxtPtsBase[1].Y;
            ptList[2].X = pnTxtPtsBase[2].X;
            ptList[2].Y = pnTxtPtsBase[2].Y;

            DrawData drawData = null;
            // The fill uses m_fillColorArgb through dsvhe.oawla.
            qqfed.dsvhe.oawla(ref drawData, ptList, ColorRD.FromArgb(m_fillColorArgb), false);
            fillData = drawData as eexkt;

            if (m_bBorderVisible)
            {
                PointFloat[] ptBorder = new PointFloat[4];
                int index = 0;
                for (int i = 0; i < 3; i++)
                {
                    ptBorder[index].X = pnTxtPtsBase[i].X;
                    ptBorder[index++].Y = pnTxtPtsBase[i].Y;
                }
                ptBorder[index].X = pnTxtPtsBase[0].X;
                ptBorder[index++].Y = pnTxtPtsBase[0].Y;
                borderData = qqfed.dsvhe.oawki(ptBorder, false, m_lineStyleBorder, true);
            }
        }

        /// <summary>
        /// Creates annotation user interaction nib rendering data.
        /// </summary>
        /// <param name="ptData">Box corner points.</param>
        /// <param name="renderLocation">Render location, anchor nib location.</param>
        /// <param name="targetLocation">Target location, target nib location.</param>
        /// <param name="resizeNibs">Resize nibs.</param>
        /// <param name="rotateNib">Rotation nib.</param>
        /// <param name="anchorNib">Anchor adjust nib.</param>
        /// <param name="targetNib">Target move nib.</param>
        internal void CreateNibs(Vector2[] ptData, PointFloat renderLocation, PointFloat targetLocation,
            out DrawData[] resizeNibs, out DrawData rotateNib, out DrawData anchorNib, out DrawData targetNib)
        {
            // All outputs start as null, so disabled nibs stay null and cannot be hit.
            resizeNibs = null;
            rotateNib = null;
            anchorNib = null;
            targetNib = null;

            // The nibs are drawn only by the primary engine.
            if (qqfed == null || qqfed.m_rd == null)
                return;

            IRenderingEngine es = qqfed.m_rd;

            // Midpoints of the four sides: 0–1, 0–2, 1–3 and 2–3.
            PointFloat p01 = new PointFloat();
            p01.X = (ptData[0].X + ptData[1].X) / 2f;
            p01.Y = (ptData[0].Y + ptData[1].Y) / 2f;

            PointFloat p02 = new PointFloat();
            p02.X = (ptData[0].X + ptData[2].X) / 2f;
            p02.Y = (ptData[0].Y + ptData[2].Y) / 2f;

            PointFloat p13 = new PointFloat();
            p13.X = (ptData[1].X + ptData[3].X) / 2f;
            p13.Y = (ptData[1].Y + ptData[3].Y) / 2f;

            PointFloat p23 = new PointFloat();
            p23.X = (ptData[2].X + ptData[3].X) / 2f;
            p23.Y = (ptData[2].Y + ptData[3].Y) / 2f;

            // Body colour is the nib style colour as set.
            ColorRD bodyFill = m_nibStyle.qqfef;
            // Dot colour is half of each RGB channel with the nib alpha. For (200, 100, 50) that
            // gives (100, 50, 25).
            ColorRD dotFill = new ColorRD((byte)m_nibStyle.m_iAlpha,
                (byte)(m_nibStyle.qqfef.R / 2),
                (byte)(m_nibStyle.qqfef.G / 2),
                (byte)(m_nibStyle.qqfef.B / 2));
            // Line colour is a tenth of each channel: (20, 10, 5) for the same colour.
            ColorRD lineFill = new ColorRD((byte)m_nibStyle.m_iAlpha,
                (byte)(m_nibStyle.qqfef.R / 10),
                (byte)(m_nibStyle.qqfef.G / 10),
                (byte)(m_nibStyle.qqfef.B / 10));

            float w;
            float h;

            // Eight resize nibs. Indices 0–3 sit on the corners, and 4–7 on the midpoints of sides
            // 0–1, 1–3, 2–3 and 0–2. vubia switches on these same indices to decide which sides
            // change.
            if (m_bAllowResizeByMouse == true)
            {
                resizeNibs = new DrawData[8];
                PointFloat[] pts = new PointFloat[4];
                for (int i = 0; i < 4; i++) { pts[i].X = ptData[i].X; pts[i].Y = ptData[i].Y; }

                // Resize nibs are 7 pixels times the size factor.
                w = (float)(7 * m_nibStyle.m_dSizeFactor);
                h = (float)(7 * m_nibStyle.m_dSizeFactor);

                // Corner squares are turned 45° beyond the box angle, so they look like diamonds
                // against the side nibs.
                PointShapeData s1 = new PointShapeData(Shape.Square, w, h, bodyFill.ToArgb(),
                    lineFill.ToArgb(),
                    ColorRD.Transparent.ToArgb(), dotFill.ToArgb(),
                    1f, (float)m_dAngle + 45f, 1f);

                // Each corner nib gets its own draw object from the 4-element copy of the corners.
                for (int i = 0; i < 4; i++)
                    es.MakeShapeListDrawData(ref resizeNibs[i],
                        new PointFloat[] { pts[i] }, s1, false, false, null, default(PointColoringTarget));

                // Side nibs are squares aligned with the box.
                PointShapeData s2 = new PointShapeData(Shape.Square, w, h, bodyFill.ToArgb(),
                    lineFill.ToArgb(),
                    ColorRD.Transparent.ToArgb(), dotFill.ToArgb(),
                    1f, (float)m_dAngle, 1f);

                // Nib 4 shares its position p01 with the rotate nib.
                es.MakeShapeListDrawData(ref resizeNibs[4],
                    new PointFloat[] { p01 }, s2, false, false, null, default(PointColoringTarget));
                es.MakeShapeListDrawData(ref resizeNibs[5],
                    new PointFloat[] { p13 }, s2, false, false, null, default(PointColoringTarget));
                es.MakeShapeListDrawData(ref resizeNibs[6],
                    new PointFloat[] { p23 }, s2, false, false, null, default(PointColoringTarget));
                es.MakeShapeListDrawData(ref resizeNibs[7],
                    new PointFloat[] { p02 }, s2, false, false, null, default(PointColoringTarget));
            }

            // The rotate nib is a triangle of 12×14 times the size factor, also at p01. Resize
            // nibs are hit-tested first, so the smaller resize nib wins where they overlap.
            if (m_bAllowRotateByMouse == true)
            {
                w = (float)(12 * m_nibStyle.m_dSizeFactor);
                h = (float)(14 * m_nibStyle.m_dSizeFactor);

                // Body, line and dot colours are all set, with the dot drawn in the line colour.
                PointShapeData s = new PointShapeData(Shape.TriangleDown,
                    w, h, bodyFill.ToArgb(),
                    lineFill.ToArgb(), lineFill.ToArgb(), lineFill.ToArgb(),
                    1f, (float)m_dAngle, 1f);

                // Placed at the midpoint of side 0–1.
                es.MakeShapeListDrawData(ref rotateNib,
                    new PointFloat[] { p01 }, s, false, false, null, default(PointColoringTarget));
            }

            // The anchor nib is a 13-pixel star at the render location, which is the anchor point.
            if (m_bAllowAnchorAdjustByMouse == true)
            {
                w = (float)(13 * m_nibStyle.m_dSizeFactor);
                h = (float)(13 * m_nibStyle.m_dSizeFactor);

                PointShapeData s = new PointShapeData(Shape.Star,
                    w, h, bodyFill.ToArgb(), lineFill.ToArgb(),
                    ColorRD.Transparent.ToArgb(), dotFill.ToArgb(),
                    1f, (float)m_dAngle, 1f);

                // Drawn exactly where the box is pinned, so dragging it moves the anchor.
                es.MakeShapeListDrawData(ref anchorNib,
                    new PointFloat[] { new PointFloat(renderLocation.X, renderLocation.Y) },
                    s, false, false, null, default(PointColoringTarget));
            }

            // The target nib is an 11-pixel circle at the target. It is not rotated with the box.
            if (m_bAllowTargetMoveByMouse == true)
            {
                w = (float)(11 * m_nibStyle.m_dSizeFactor);
                h = (float)(11 * m_nibStyle.m_dSizeFactor);

                // The last shape argument is 3 here, while the other nibs use 1.
                PointShapeData s = new PointShapeData(
                    Shape.Circle,
                    w, h, bodyFill.ToArgb(),
                    lineFill.ToArgb(),
                    ColorRD.Transparent.ToArgb(),
                    dotFill.ToArgb(),
                    1f, 0f, 3f);

                es.MakeShapeListDrawData(ref targetNib,
                    new PointFloat[] { new PointFloat(targetLocation.X, targetLocation.Y) },
                    s, false, false, null, default(PointColoringTarget));
            }
        }

        /// <inheritdoc/>
        internal override bool vubia(UserInteractiveDeviceEventArgs mouseData, UserInteractiveDeviceEventType eventType, eexej deviceIndex, bool suppressCursor, bool limitInsideMargins, bool overrideResize)
        {
            // Keeps the previous hover result for change detection, then clears it before base
            // processing.
            NibState prevNib = m_nibUnderCursor;
            m_nibUnderCursor = NibState.NotOver;

            // Invisible or non-interactive annotations take no mouse input.
            if (!m_bVisible || !m_bUserInteraction)
                return false;

            if (qqfed == null)
                return false;

            // The cursor position comes from qqfed.dsvax and is converted to float.
            Double2 cursor = qqfed.dsvax;
            float x = (float)cursor.X;
            float y = (float)cursor.Y;

            //Get sweep page index
            int sweepIndex = DetectPositionOverSweepPageIndex((int)x);

            // Base processing runs first, with eexej.kgptj in place of the incoming device index.
            // Its result is the starting value of handled.
            bool handled = base.vubia(mouseData, eventType, eexej.kgptj, suppressCursor, limitInsideMargins, overrideResize);
            // snapKey comes from the eexek.mbrce bit in qqfed.khroj(). It snaps rotation to 15°
            // steps and makes resizing proportional or symmetric.
            bool snapKey = (qqfed.khroj() & eexek.mbrce) != 0;
            bool buttonDown = mouseData.IsButtonPressed(UserInteractiveDeviceButton.Primary);
            // argsModifier comes from mouseData.alyul. When set, hover changes during a move do
            // not trigger the early refresh.
            bool argsModifier = mouseData.alyul();

            //is already processing another object
            if (qqfer == InteractionState.OtherUserInteractiveDeviceButtonOpen ||
                qqfer == InteractionState.OtherUserInteractiveDeviceButtonRelease ||
                qqfer == InteractionState.OtherUserInteractiveDeviceButtonSelected ||
                qqfer == InteractionState.OtherUserInteractiveDeviceButtonSelecting)
                return true;

            // Reached only when no other object's button interaction is open. limited is true for
            // an AnnotationXY with m_bLimitInsideGraphMargins when the caller asks for the limit,
            // and it blocks the press snapshots and most of the handling below.
            bool limited = false;

            if (this is AnnotationXY && ((AnnotationXY)this).m_bLimitInsideGraphMargins & limitInsideMargins)
                limited = true;

            // On ButtonDown the screen location and relative offset are captured for a later drag.
            if (eventType == UserInteractiveDeviceEventType.ButtonDown && !limited)
            {
                m_locationScreenOnButtonDown.X = (float)m_pnLocationScreenCoords.m_dX;
                m_locationScreenOnButtonDown.Y = (float)m_pnLocationScreenCoords.m_dY;
                m_locationOffsetOnButtonDown.X = (float)m_pnLocationRelativeOffset.m_dX;
                m_locationOffsetOnButtonDown.Y = (float)m_pnLocationRelativeOffset.m_dY;
            }

            // A click toggles selection and returns; nothing is moved on a click.
            if (eventType == UserInteractiveDeviceEventType.ButtonClicked && !limited)
            {
                // Selected or hovered annotations become selected, but only if at least one nib
                // interaction is allowed.
                if (qqfer == InteractionState.Selected ||
                    qqfer == InteractionState.IdleOver)
                {
                    // qqfeu is the value the Selected property exposes.
                    if (m_bAllowResizeByMouse || m_bAllowRotateByMouse || m_bAllowAnchorAdjustByMouse || m_bAllowTargetMoveByMouse)
                    {
                        qqfeu = true;
                        handled = true;
                        qqfet = true;

                        // mpmel only marks for update, so the nibs appear on the next build.
                        FreeDrawData(eexep.mpmel);
                    }
                }

                // A context-menu selection deselects.
                if (qqfer == InteractionState.ContextMenuSelecting)
                {
                    qqfeu = false;
                    handled = true;
                    qqfet = true;

                    FreeDrawData(eexep.mpmel);
                }

                // Click handling ends here.
                return handled;
            }

            // On entering Selecting, everything later moves are measured from is captured for the
            // cursor's page.
            if (qqfer == InteractionState.Selecting && !limited)
            {
                // The press position is the reference for every drag offset.
                m_buttonDownLocation.X = x;
                m_buttonDownLocation.Y = y;

                m_locationOffsetOnButtonDown.Y = (float)m_pnLocationRelativeOffset.m_dY;
                m_locationOffsetOnButtonDown.X = (float)m_pnLocationRelativeOffset.m_dX;

                // Anchor at the press, reported as OldAnchor when the anchor changes.
                m_anchorOnButtonDown.X = (float)m_pnAnchor.m_dX;
                m_anchorOnButtonDown.Y = (float)m_pnAnchor.m_dY;

                // Wheel modifications start over with each new press.
                ResetWheelState();

                // Corners are copied element by element so that later rebuilds cannot change the
                // snapshot.
                if (sweepIndex == 0)
                {
                    for (int i = 0; i < 4; i++)
                        m_boxCornersOnButtonDown0[i] = m_boxCorners0[i];

                    m_sizeOnButtonDown0 = m_renderSize0;
                    m_renderLocationOnButtonDown0 = m_renderLocation0;
                    m_boxCenterOnButtonDown0 = m_pnRenderBoxCenter0;
                    m_targetOnButtonDown0.X = m_targetLocation0.X;
                    m_targetOnButtonDown0.Y = m_targetLocation0.Y;
                }
                else if (sweepIndex == 1)
                {
                    for (int i = 0; i < 4; i++)
                        m_boxCornersOnButtonDown1[i] = m_boxCorners1[i];

                    m_sizeOnButtonDown1 = m_renderSize1;
                    m_renderLocationOnButtonDown1 = m_renderLocation1;
                    m_boxCenterOnButtonDown1 = m_pnRenderBoxCenter1;
                    m_targetOnButtonDown1.X = m_targetLocation1.X;
                    m_targetOnButtonDown1.Y = m_targetLocation1.Y;
                }
            }

            // Nib interactions apply only while the annotation is selected.
            if (qqfeu)
            {
                handled = true;

                // Press-time corners for the cursor's page; page 0 is the fallback.
                PointFloat[] pts = m_boxCornersOnButtonDown0;
                if (sweepIndex == 0)
                    pts = m_boxCornersOnButtonDown0;
                else if (sweepIndex == 1)
                    pts = m_boxCornersOnButtonDown1;

                // Decides which nib operation this press starts.
                if (qqfer == InteractionState.Selecting && !limited)
                {
                    // The anchor nib starts anchor adjustment and ends the event at once.
                    if (NibState.Anchor == m_nibUnderCursor)
                    {
                        m_resizeState = ResizeState.AnchorAdjust;
                        if (!suppressCursor) SetChartCursor(MouseCursors.Hand);
                        return true;
                    }
                    else if (NibState.Resize == m_nibUnderCursor)
                    {
                        // Resize nib: the cursor shows size-all, and the virtual handler sets the
                        // resize states.
                        if (!suppressCursor) SetChartCursor(MouseCursors.SizeAll);
                        HandleUserOverResizeNib();
                    }
                    else if (NibState.Rotate == m_nibUnderCursor)
                    {
                        // Rotation stores the start angle and the start direction of the cursor as
                        // seen from the render location.
                        m_resizeState = ResizeState.Rotate;
                        m_angleOnButtonDown = m_dAngle;

                        double dx = 0, dy = 0;

                        if (sweepIndex == 0)
                        {
                            // The y difference is reversed (location minus cursor). A cursor 10
                            // right of and 10 above the location gives (10, 10), which is 45°.
                            dx = x - m_renderLocation0.X;
                            dy = m_renderLocation0.Y - y;
                        }
                        else if (sweepIndex == 1)
                        {
                            dx = x - m_renderLocation1.X;
                            dy = m_renderLocation1.Y - y;
                        }

                        // The direction is normalised before Atan2.
                        double r = Math.Sqrt(dx * dx + dy * dy);
                        dx /= r;
                        dy /= r;

                        // Start direction in radians, from −π to π.
                        m_rotationStartDirection = Math.Atan2(dy, dx);
                        m_angleOnRotationStart = m_dAngle;

                        if (!suppressCursor) SetChartCursor(MouseCursors.Rotate);

                        // qqfer switches to Rotate, which SetProperCursor also reads.
                        qqfer = InteractionState.Rotate;
                    }
                    else if (NibState.Target == m_nibUnderCursor)
                    {
                        // Target nib: the virtual handler sets TargetNib and Selecting.
                        HandleUserOverTargetNib();
                    }
                }

                // When the hovered nib changes during a plain move, a refresh is requested and the
                // event ends without applying any drag.
                if (eventType == UserInteractiveDeviceEventType.Moved && !argsModifier && !limited && prevNib != m_nibUnderCursor)
                {
                    qqfet = true;
                    return true;
                }

                // Moves with the primary button down apply the active operation from the press
                // snapshot.
                if (eventType == UserInteractiveDeviceEventType.Moved & buttonDown && sweepIndex != -1 && !limited)
                {
                    // Press-time location, target and box centre for the cursor's page, or zeros
                    // if the page is neither 0 nor 1.
                    PointFloat renderLocationOnDown = new PointFloat(0, 0);
                    PointFloat targetOnDown = new PointFloat(0, 0);
                    PointFloat boxCenterOnDown = new PointFloat(0, 0);

                    if (sweepIndex == 0)
                    {
                        renderLocationOnDown = m_renderLocationOnButtonDown0;
                        targetOnDown = m_targetOnButtonDown0;
                        boxCenterOnDown = m_boxCenterOnButtonDown0;
                    }
                    else if (sweepIndex == 1)
                    {
                        renderLocationOnDown = m_renderLocationOnButtonDown1;
                        targetOnDown = m_targetOnButtonDown1;
                        boxCenterOnDown = m_boxCenterOnButtonDown1;
                    }

                    // The rotation adds the change in cursor direction to the start angle.
                    if (m_resizeState == ResizeState.Rotate)
                    {
                        double dx = 0, dy = 0;
                        if (sweepIndex == 0)
                        {
                            dx = x - m_renderLocation0.X;
                            dy = m_renderLocation0.Y - y;
                        }
                        else if (sweepIndex == 1)
                        {
                            dx = x - m_renderLocation1.X;
                            dy = m_renderLocation1.Y - y;
                        }

                        double r = Math.Sqrt(dx * dx + dy * dy);
                        dx /= r;
                        dy /= r;
                        // For example, a start direction of 45°, a current direction of 90° and a
                        // start angle of 10° give 55°.
                        double ang = Math.Atan2(dy, dx) - m_rotationStartDirection;
                        m_dAngle = m_angleOnRotationStart + MathRoutines.RadiansAsDegrees(ang);
                        // C# % keeps the sign, so the angle stays between −360 and 360.
                        m_dAngle %= 360;

                        // Snapping picks the nearer of the multiples of 15 above and below. For
                        // 37: 37 % 15 = 7, so the choices are 30 and 45, and 30 is nearer.
                        if (snapKey)
                        {
                            double d1 = m_dAngle - m_dAngle % 15 + 15;
                            double d2 = m_dAngle - m_dAngle % 15;
                            if (Math.Abs(m_dAngle - d1) < Math.Abs(m_dAngle - d2))
                                m_dAngle = d1;
                            else
                                m_dAngle = d2;
                        }

                        // Handlers may set CancelRendering, which adds bit 32768 to the
                        // notification.
                        bool ev_handled = false;
                        uint d = 0u;
                        if (m_rotatedByUser != null)
                        {
                            RotatedByUserEventArgs ee = new RotatedByUserEventArgs();
                            ee.Annotation = this;
                            ee.CancelRendering = ev_handled;
                            ee.NewAngle = m_dAngle;
                            m_rotatedByUser(this, ee);
                            ev_handled = ee.CancelRendering;
                        }

                        // Bit 32768 carries the cancel request into xvryd.
                        if (ev_handled) d |= 32768u;

                        // The angle change is reported through xvryd with an empty comment.
                        xvryd(this, this, d, "");
                    }
                    else if (m_resizeState == ResizeState.ResizeNib && m_activeResizeNib >= 0 && sweepIndex != -1)
                    {
                        // Side changes are passed on as top h1, right w1, bottom h0 and left w0.
                        float w0 = 0;
                        float w1 = 0;
                        float h1 = 0;
                        float h0 = 0;

                        float renderW = 0;
                        float renderH = 0;

                        // Half of the press-time size is the distance that each side change
                        // scales.
                        if (sweepIndex == 0)
                        {
                            renderW = m_sizeOnButtonDown0.Width / 2.0f;
                            renderH = m_sizeOnButtonDown0.Height / 2.0f;
                        }
                        else if (sweepIndex == 1)
                        {
                            renderW = m_sizeOnButtonDown1.Width / 2.0f;
                            renderH = m_sizeOnButtonDown1.Height / 2.0f;
                        }

                        // The nib index decides which sides move: corners move two, and side nibs
                        // move one.
                        switch (m_activeResizeNib)
                        {
                            // Corner 0 touches the top and left sides.
                            case 0:
                                if (snapKey)
                                {
                                    // Proportional resize: the change along the half-diagonal is
                                    // split in the ratio of the half sides. With half sizes 40 and
                                    // 30, l = 50; a change of 10 gives top 6 and left 8.
                                    float l = (float)Math.Sqrt(renderW * renderW + renderH * renderH);
                                    float ln = ComputeCornerResize(pts[0], x, y, l, boxCenterOnDown);
                                    h1 = ln * renderH / l;
                                    w0 = renderW * ln / l;
                                }
                                else
                                {
                                    // Without snap, each adjacent side follows the cursor
                                    // separately.
                                    h1 = ComputeSideResize(pts[0], pts[1], x, y, renderH, boxCenterOnDown);
                                    w0 = ComputeSideResize(pts[0], pts[2], x, y, renderW, boxCenterOnDown);
                                }
                                break;
                            // Corner 1 touches the top and right sides.
                            case 1:
                                if (snapKey)
                                {
                                    float l = (float)Math.Sqrt(renderW * renderW + renderH * renderH);
                                    float ln = ComputeCornerResize(pts[1], x, y, l, boxCenterOnDown);
                                    h1 = ln * renderH / l;
                                    w1 = renderW * ln / l;
                                }
                                else
                                {
                                    h1 = ComputeSideResize(pts[0], pts[1], x, y, renderH, boxCenterOnDown);
                                    w1 = ComputeSideResize(pts[1], pts[3], x, y, renderW, boxCenterOnDown);
                                }
                                break;
                            // Corner 2 touches the bottom and left sides.
                            case 2:
                                if (snapKey)
                                {
                                    float l = (float)Math.Sqrt(renderW * renderW + renderH * renderH);
                                    float ln = ComputeCornerResize(pts[2], x, y, l, boxCenterOnDown);
                                    h0 = ln * renderH / l;
                                    w0 = renderW * ln / l;
                                }
                                else
                                {
                                    h0 = ComputeSideResize(pts[2], pts[3], x, y, renderH, boxCenterOnDown);
                                    w0 = ComputeSideResize(pts[0], pts[2], x, y, renderW, boxCenterOnDown);
                                }
                                break;
                            // Corner 3 touches the bottom and right sides.
                            case 3:
                                if (snapKey)
                                {
                                    float l = (float)Math.Sqrt(renderW * renderW + renderH * renderH);
                                    float ln = ComputeCornerResize(pts[3], x, y, l, boxCenterOnDown);
                                    h0 = ln * renderH / l;
                                    w1 = renderW * ln / l;
                                }
                                else
                                {
                                    h0 = ComputeSideResize(pts[2], pts[3], x, y, renderH, boxCenterOnDown);
                                    w1 = ComputeSideResize(pts[1], pts[3], x, y, renderW, boxCenterOnDown);
                                }
                                break;
                            // Nib 4 on side 0–1 moves the top. With snap, the bottom moves by the
                            // same amount.
                            case 4:
                                h1 = ComputeSideResize(pts[0], pts[1], x, y, renderH, boxCenterOnDown);
                                if (snapKey) h0 = h1;
                                break;
                            // Nib 5 on side 1–3 moves the right side; snap mirrors it to the left.
                            case 5:
                                w1 = ComputeSideResize(pts[1], pts[3], x, y, renderW, boxCenterOnDown);
                                if (snapKey) w0 = w1;
                                break;
                            // Nib 6 on side 2–3 moves the bottom; snap mirrors it to the top.
                            case 6:
                                h0 = ComputeSideResize(pts[2], pts[3], x, y, renderH, boxCenterOnDown);
                                if (snapKey) h1 = h0;
                                break;
                            // Nib 7 on side 0–2 moves the left side; snap mirrors it to the right.
                            case 7:
                                w0 = ComputeSideResize(pts[0], pts[2], x, y, renderW, boxCenterOnDown);
                                if (snapKey) w1 = w0;
                                break;
                        }

                        // The subclass applies the changes to the press-time snapshot, with the
                        // anchor kept. The render location is passed for both location arguments.
                        if (sweepIndex == 0)
                            ResizeByUser(m_renderLocationOnButtonDown0, m_boxCornersOnButtonDown0, m_sizeOnButtonDown0, m_boxCenterOnButtonDown0, m_renderLocationOnButtonDown0, h1, w1, h0, w0, true);
                        else if (sweepIndex == 1)
                            ResizeByUser(m_renderLocationOnButtonDown1, m_boxCornersOnButtonDown1, m_sizeOnButtonDown1, m_boxCenterOnButtonDown1, m_renderLocationOnButtonDown1, h1, w1, h0, w0, true);
                    }
                    else if (m_resizeState == ResizeState.AnchorAdjust && sweepIndex != -1)
                    {
                        // The grab offset between the press point and the anchor position keeps
                        // the anchor from jumping to the cursor.
                        Vector2 grabOffset;
                        grabOffset.X = m_buttonDownLocation.X - renderLocationOnDown.X;
                        grabOffset.Y = m_buttonDownLocation.Y - renderLocationOnDown.Y;

                        // Where the anchor should now be, in screen pixels.
                        float delta_x = x - grabOffset.X;
                        float delta_y = y - grabOffset.Y;

                        // The box axes are measured from corner 2, towards corner 3 and towards
                        // corner 0.
                        Vector2 xAxis;
                        xAxis.X = pts[3].X - pts[2].X;
                        xAxis.Y = pts[3].Y - pts[2].Y;

                        Vector2 yAxis;
                        yAxis.X = pts[0].X - pts[2].X;
                        yAxis.Y = pts[0].Y - pts[2].Y;

                        Vector2 vmouse;
                        vmouse.X = delta_x - pts[2].X;
                        vmouse.Y = delta_y - pts[2].Y;

                        // u1 and u2 are eexgm.gdxnu of the anchor vector against each axis.
                        float u1 = eexgm.gdxnu(vmouse, xAxis);
                        float u2 = eexgm.gdxnu(vmouse, yAxis);

                        // Anchor X takes u1 directly. Anchor Y takes 1 − u2, because u2 is
                        // measured from corner 2 towards corner 0 while anchor Y counts from
                        // corner 0's side.
                        m_pnAnchor.m_dX = u1;
                        m_pnAnchor.m_dY = 1.0 - u2;

                        // In the anchor-enabled states tvsdd and tvsdf, the location also follows
                        // the cursor in its own coordinate system.
                        if (m_bAllowSecondaryDragging == DraggableObject.xcihm.tvsdd ||
                            m_bAllowSecondaryDragging == DraggableObject.xcihm.tvsdf)
                        {
                            // Axis-value locations are moved by the overridable
                            // MoveValueLocationByUser.
                            if (m_locationCoordSystem == CoordinateSystem.AxisValues)
                            {
                                MoveValueLocationByUser(x, y, ExtensionsClass.xcxbo(renderLocationOnDown));
                            }
                            else if (m_locationCoordSystem == CoordinateSystem.ScreenCoordinates)
                            {
                                // Screen location is the press value plus the cursor movement.
                                m_pnLocationScreenCoords.m_dX = m_locationScreenOnButtonDown.X + (x - m_buttonDownLocation.X);
                                m_pnLocationScreenCoords.m_dY = m_locationScreenOnButtonDown.Y + (y - m_buttonDownLocation.Y);
                            }
                            else if (m_locationCoordSystem == CoordinateSystem.RelativeCoordinatesToTarget)
                            {
                                // Relative offset is the press value plus the cursor movement.
                                m_pnLocationRelativeOffset.m_dX = m_locationOffsetOnButtonDown.X + (x - m_buttonDownLocation.X);
                                m_pnLocationRelativeOffset.m_dY = m_locationOffsetOnButtonDown.Y + (y - m_buttonDownLocation.Y);
                            }
                        }

                        // Handlers get the new anchor and the anchor at the press. CancelRendering
                        // adds bit 32768.
                        uint d = 0u;
                        bool ev_handled = false;
                        if (m_anchorAdjustedByUser != null)
                        {
                            AnchorAdjustedByUserEventArgs ee = new AnchorAdjustedByUserEventArgs();
                            ee.Annotation = this;
                            ee.CancelRendering = ev_handled;
                            ee.NewAnchor = new Charting.PointFloat((float)m_pnAnchor.m_dX, (float)m_pnAnchor.m_dY);
                            // The old anchor comes from the press snapshot, not from the previous
                            // move.
                            ee.OldAnchor = ExtensionsClass.xcxbo(m_anchorOnButtonDown);
                            m_anchorAdjustedByUser(this, ee);

                            ev_handled = ee.CancelRendering;
                        }

                        if (ev_handled) d |= 32768u;

                        // The anchor change is reported through xvryd.
                        xvryd(this, this, d, "");
                    }
                    else if (m_resizeState == ResizeState.TargetNib && sweepIndex != -1)
                    {
                        // The offset between the press point and the target at the press keeps the
                        // grab point under the cursor.
                        Charting.PointFloat offset = new Charting.PointFloat(
                            m_buttonDownLocation.X - targetOnDown.X,
                            m_buttonDownLocation.Y - targetOnDown.Y);

                        // The subclass moves the target; the base version does nothing.
                        MoveTargetLocationByUser(x, y, offset);

                        uint d = 0u;
                        bool ev_handled = false;
                        // The subclass raises its own event and may request cancelling.
                        RaiseTargetChangedByUser(ref ev_handled);
                        if (ev_handled) d |= 32768u;

                        xvryd(this, this, d, "");
                    }
                }

                // Wheel input is passed on only while hovering or after release.
                int wheelDelta = (int)mouseData.Delta;
                if (qqfer == InteractionState.IdleOver ||
                    qqfer == InteractionState.Release)
                {
                    HandleWheelStateChanged(wheelDelta, eventType);
                }
            }

            //finish resizing
            if (eventType == UserInteractiveDeviceEventType.ButtonUp)
            {
                // Button up ends any nib operation.
                m_hoveredResizeNib = -1;
                m_activeResizeNib = -1;
                m_resizeState = ResizeState.None;

                // A selected annotation stops here, so a release never falls into the drag code.
                if (qqfeu)
                    return handled;
            }

            //process dragging
            if (qqfer == InteractionState.Drag && !limited)
            {
                // Plain drag applies only when no nib operation is active.
                if (m_resizeState == ResizeState.None || m_resizeState == ResizeState.Drag)
                {
                    m_resizeState = ResizeState.Drag;
                    handled = true;
                    bool sizing = false;
                    // Nothing moves unless dragging is allowed.
                    if (m_bAllowDragging)
                    {
                        //Check if XY axis sizing
                        if (this is AnnotationXY && ((AnnotationXY)this).m_sizing == AnnotationXYSizing.AxisValuesBoundaries)
                        {
                            sizing = true;
                        }

                        // An AnnotationXY sized by axis values is moved by resizing every side by
                        // the drag offset, without keeping the anchor.
                        if (sizing)
                        {
                            // qqffa and qqffb are added to press-time values below, so they act as
                            // the drag offset. An offset of (10, 5) gives top −5, right 10, bottom
                            // 5 and left −10.
                            if (sweepIndex == 0)
                                ResizeByUser(m_renderLocationOnButtonDown0, m_boxCornersOnButtonDown0, m_sizeOnButtonDown0, m_boxCenterOnButtonDown0, m_renderLocationOnButtonDown0, -qqffb, qqffa, qqffb, -qqffa, false);
                            else if (sweepIndex == 1)
                                ResizeByUser(m_renderLocationOnButtonDown1, m_boxCornersOnButtonDown1, m_sizeOnButtonDown1, m_boxCenterOnButtonDown1, m_renderLocationOnButtonDown1, -qqffb, qqffa, qqffb, -qqffa, false);
                        }
                        else
                        {
                            // Each coordinate system updates its own location value and raises its
                            // matching event.
                            bool ev_handled = false;
                            if (m_locationCoordSystem == CoordinateSystem.AxisValues)
                            {
                                // The subclass converts the drag into axis values, then raises its
                                // event.
                                AdjustLocationAxisValueByUser(sweepIndex);

                                RaiseLocationChangedByUser(ref ev_handled);
                            }
                            else if (m_locationCoordSystem == CoordinateSystem.ScreenCoordinates)
                            {
                                // New screen location is the press value plus the drag offset.
                                m_pnLocationScreenCoords.m_dX = qqffa + m_locationScreenOnButtonDown.X;
                                m_pnLocationScreenCoords.m_dY = qqffb + m_locationScreenOnButtonDown.Y;

                                // Handlers receive the new screen location and may cancel
                                // rendering.
                                if (m_locationScreenCoordinatesChangedByUser != null)
                                {
                                    LocationScreenCoordinatesChangedByUserEventArgs ee = new LocationScreenCoordinatesChangedByUserEventArgs();
                                    ee.Annotation = this;
                                    ee.CancelRendering = ev_handled;
                                    ee.X = (float)m_pnLocationScreenCoords.m_dX;
                                    ee.Y = (float)m_pnLocationScreenCoords.m_dY;
                                    m_locationScreenCoordinatesChangedByUser(this, ee);
                                    ev_handled = ee.CancelRendering;
                                }
                            }
                            else if (m_locationCoordSystem == CoordinateSystem.RelativeCoordinatesToTarget)
                            {
                                // New relative offset is the press value plus the drag offset.
                                m_pnLocationRelativeOffset.m_dY = qqffb + m_locationOffsetOnButtonDown.Y;
                                m_pnLocationRelativeOffset.m_dX = qqffa + m_locationOffsetOnButtonDown.X;

                                if (m_locationRelativeOffsetChangedByUser != null)
                                {
                                    LocationRelativeOffsetChangedByUserEventArgs ee = new LocationRelativeOffsetChangedByUserEventArgs();
                                    ee.Annotation = this;
                                    ee.CancelRendering = ev_handled;
                                    ee.X = (float)m_pnLocationRelativeOffset.m_dX;
                                    ee.Y = (float)m_pnLocationRelativeOffset.m_dY;
                                    m_locationRelativeOffsetChangedByUser(this, ee);
                                    ev_handled = ee.CancelRendering;
                                }
                            }

                            // The cancel request becomes bit 32768 in the notification.
                            uint d = 0u;
                            if (ev_handled) d |= 32768u;

                            xvryd(this, this, d, "");
                        }
                    }
                }
            }

            // Either the base result or true when any branch above handled the event.
            return handled;
        }

        /// <inheritdoc/>
        public override void SetProperCursor()
        {
            // Cursor priority: drag shows a hand, resize shows size-all, rotation shows rotate,
            // anchor adjust shows a hand, any hovered resize nib shows size-all, a selected
            // non-idle annotation shows a hand, and everything else shows the default.
            if (qqfer == InteractionState.Drag)
                SetChartCursor(MouseCursors.Hand);
            else if (qqfer == InteractionState.Resize ||
                m_resizeState == ResizeState.ResizeNib || (m_bAllowResizeByMouse && NibState.Resize == m_nibUnderCursor))
                SetChartCursor(MouseCursors.SizeAll);
            else if (qqfer == InteractionState.Rotate ||
                m_resizeState == ResizeState.Rotate || (m_bAllowRotateByMouse && NibState.Rotate == m_nibUnderCursor))
                SetChartCursor(MouseCursors.Rotate);
            else if (qqfer == InteractionState.Selected &&
                m_resizeState == ResizeState.AnchorAdjust)
                SetChartCursor(MouseCursors.Hand);
            else if (NibState.Resize == m_nibUnderCursor || (m_resizeState == ResizeState.ResizeNib && m_hoveredResizeNib >= 0))
                SetChartCursor(MouseCursors.SizeAll);
            else if (qqfeu && qqfer != InteractionState.Idle)
                SetChartCursor(MouseCursors.Hand);
            else
                SetChartCursor(MouseCursors.Default);
        }

        /// <summary>
        /// Detects graph sweep page index of horizontal position.
        /// </summary>
        /// <param name="x">The x.</param>
        protected virtual int DetectPositionOverSweepPageIndex(int x)
        {
            // The base version treats every position as page 0; subclasses with two pages override
            // it.
            return 0;
        }

        /// <summary>
        /// Reset mouse wheel modifications
        /// </summary>
        protected virtual void ResetWheelState()
        { }

        /// <summary>
        /// Adjusts location axis values based on user position.
        /// </summary>
        /// <param name="sweepPageIndex">Graph sweeping page index.</param>
        protected virtual void AdjustLocationAxisValueByUser(int sweepPageIndex)
        {
        }

        /// <summary>
        /// Process mouse wheel state changes.
        /// </summary>
        /// <param name="change">Wheel state change.</param>
        /// <param name="eventType">State of the user interactions.</param>
        protected virtual void HandleWheelStateChanged(int change, UserInteractiveDeviceEventType eventType)
        { }

        /// <summary>
        /// Moves the location of the target, by screen coordinates.
        /// </summary>
        /// <param name="x">X.</param>
        /// <param name="y">Y.</param>
        /// <param name="buttonDownFromTargetRenderCenter">Button down offset from target.</param>
        protected virtual void MoveTargetLocationByUser(float x, float y, Charting.PointFloat buttonDownFromTargetRenderCenter)
        { }

        /// <summary>
        /// Moves the value location, by screen coordinates.
        /// </summary>
        /// <param name="x">X.</param>
        /// <param name="y">Y.</param>
        /// <param name="pnRenderLocationCoordOnButtonDown">Render location on button down.</param>
        protected virtual void MoveValueLocationByUser(float x, float y, Charting.PointFloat pnRenderLocationCoordOnButtonDown)
        {
        }

        /// <summary>
        /// Handle user interaction over resize nib.
        /// </summary>
        protected virtual void HandleUserOverResizeNib()
        {
            // Resize goes through the qqfer Resize state as well as ResizeNib.
            m_resizeState = ResizeState.ResizeNib;
            qqfer = InteractionState.Resize;
        }

        /// <summary>
        /// Raises button down event.
        /// </summary>
        internal void RaiseButtonDown()
        {
            // Exposes the base button-down event to other code in the assembly.
            InvokeButtonDownEvent();
        }

        /// <summary>
        /// Handle user interaction over target nib.
        /// </summary>
        protected virtual void HandleUserOverTargetNib()
        {
            // Target moves keep qqfer in Selecting rather than switching to a separate state.
            m_resizeState = ResizeState.TargetNib;
            qqfer = InteractionState.Selecting;
        }

        /// <summary>
        /// Tells over which nib user is interacting.
        /// </summary>
        /// <param name="x">X.</param>
        /// <param name="y">Y.</param>
        /// <param name="sweepIndex">Graph sweeping page index.</param>
        private void DetectNibUnderCursor(float x, float y, int sweepIndex)
        {
            // Hit order is anchor, then resize nibs from last to first, then rotate, then target.
            // The first hit wins, and no hit leaves m_nibUnderCursor unchanged.
            if (sweepIndex == -1)
                return;

            // Page 0 nibs by default; page 1 replaces them below.
            DrawData drawAnchor = m_anchorNib0;
            DrawData[] drawSizeIndicators = m_resizeNibs0;
            DrawData drawRotate = m_rotateNib0;
            DrawData drawTarget = m_targetNib0;
            if (sweepIndex == 1)
            {
                drawAnchor = m_anchorNib1;
                drawSizeIndicators = m_resizeNibs1;
                drawRotate = m_rotateNib1;
                drawTarget = m_targetNib1;
            }

            // Without the primary engine no nib can be hit.
            if (qqfed == null || qqfed.m_rd == null)
            {
                m_nibUnderCursor = NibState.NotOver;
                return;
            }

            IRenderingEngine engine = qqfed.m_rd;

            // The anchor nib is checked first, so it wins over any nib it overlaps.
            if (engine.IsMouseOverDrawData(drawAnchor, x, y))
            {
                m_nibUnderCursor = NibState.Anchor;
                return;
            }

            if (drawSizeIndicators != null)
            {
                // Later resize nibs are checked first, so side nibs win over corner nibs.
                for (int i = drawSizeIndicators.Length - 1; i >= 0; i--)
                {
                    if (engine.IsMouseOverDrawData(drawSizeIndicators[i], x, y))
                    {
                        m_hoveredResizeNib = i;
                        // The active nib is fixed only on a button-down event; hovering updates
                        // only m_hoveredResizeNib.
                        if (m_userInteractiveDeviceEventType == UserInteractiveDeviceEventType.ButtonDown)
                        {
                            m_activeResizeNib = i;
                        }
                        m_nibUnderCursor = NibState.Resize;
                        return;
                    }
                }
            }

            // Rotate is checked after the resize nibs, so resize nib 4 at the same midpoint takes
            // priority.
            if (engine.IsMouseOverDrawData(drawRotate, x, y))
            {
                m_nibUnderCursor = NibState.Rotate;
                return;
            }

            // The target nib is checked last.
            if (engine.IsMouseOverDrawData(drawTarget, x, y))
            {
                m_nibUnderCursor = NibState.Target;
            }
        }

        /// <summary>
        /// Gets the GDI or the primary rendering engine.
        /// </summary>
        /// <param name="gdi">Get the GDI rendering engine.</param>
        private IRenderingEngine GetRenderingEngine(bool gdi = true)
        {
            // Returns null when there is no qqfed.
            if (qqfed == null)
                return null;

            // The default true returns the GDI engine m_reGDI.
            if (gdi) return qqfed.m_reGDI;
            return qqfed.m_rd;
        }

        /// <summary>
        /// Computes side length change needed to snap selected side to mouse.
        /// </summary>
        /// <param name="side0">Start point of the side.</param>
        /// <param name="side1">End point of the side.</param>
        /// <param name="mouseX">Mouse screen coordinate x component.</param>
        /// <param name="mouseY">Mouse screen coordinate y component.</param>
        /// <param name="distance">Linear distance to the side point.</param>
        /// <param name="anchor">Anchor screen coordinates.</param>
        private float ComputeSideResize(PointFloat side0, PointFloat side1,
            float mouseX, float mouseY, float distance, PointFloat anchor)
        {
            // Returns the change in distance between the pivot and a side that puts the side under
            // the cursor while keeping the grab offset. The result scales the press-time half
            // extent.
            PointFloat s = new PointFloat();
            s.X = (side0.X + side1.X) / 2f;
            s.Y = (side0.Y + side1.Y) / 2f;

            // u is the grab offset between the press point and the side midpoint.
            Vector2 u = new Vector2();
            u.X = m_buttonDownLocation.X - s.X;
            u.Y = m_buttonDownLocation.Y - s.Y;

            // zOrigo runs from the pivot, the press-time box centre, to the side midpoint.
            Vector2 zOrigo = new Vector2();
            zOrigo.X = s.X - anchor.X;
            zOrigo.Y = s.Y - anchor.Y;

            // zOrigo2 runs from the pivot to the current cursor.
            Vector2 zOrigo2 = new Vector2();
            zOrigo2.X = mouseX - anchor.X;
            zOrigo2.Y = mouseY - anchor.Y;

            // dv is where the side midpoint should now be, seen from the pivot.
            Vector2 dv = new Vector2();
            dv.X = zOrigo2.X - u.X;
            dv.Y = zOrigo2.Y - u.Y;

            // dn is eexgm.gdxnu of that target against the original pivot-to-side vector.
            float dn = eexgm.gdxnu(dv, zOrigo);

            // dn = 1 gives no change. With dn = 1.5 and a half extent of 30, the side moves 15.
            return distance * (dn - 1F);
        }

        /// <summary>
        /// Computes length change needed to snap selected corner point to mouse.
        /// </summary>
        /// <param name="point">Corner point.</param>
        /// <param name="mouseX">Mouse screen coordinate x component.</param>
        /// <param name="mouseY">Mouse screen coordinate y component.</param>
        /// <param name="distanceToCenter">Linear distance to the center.</param>
        /// <param name="anchor">Anchor screen coordinates.</param>
        private float ComputeCornerResize(PointFloat point, float mouseX, float mouseY, float distanceToCenter, PointFloat anchor)
        {
            // Same calculation as ComputeSideResize, with the corner itself in place of a side
            // midpoint.
            Vector2 u = new Vector2();
            u.X = m_buttonDownLocation.X - point.X;
            u.Y = m_buttonDownLocation.Y - point.Y;

            Vector2 zOrigo = new Vector2();
            zOrigo.X = point.X - anchor.X;
            zOrigo.Y = point.Y - anchor.Y;

            Vector2 zOrigo2 = new Vector2();
            zOrigo2.X = mouseX - anchor.X;
            zOrigo2.Y = mouseY - anchor.Y;

            // Where the corner should now be, seen from the pivot.
            Vector2 dv = new Vector2();
            dv.X = zOrigo2.X - u.X;
            dv.Y = zOrigo2.Y - u.Y;

            float dn = eexgm.gdxnu(dv, zOrigo);

            // The change scales the half-diagonal. dn = 1.2 with l = 50 gives 10.
            return distanceToCenter * (dn - 1F);
        }

        /// <summary>
        /// Tells if position is over the annotation or its nibs.
        /// </summary>
        /// <param name="x">X in screen pixels.</param>
        /// <param name="y">Y in screen pixels.</param>
        /// <param name="useDIP">Coordinates are device independent pixels.</param>
        /// <returns>True if over.</returns>
        public override bool IsPositionOver(int x, int y, bool useDIP = false)
        {
            // Nib hits take priority over the body. Each call starts from NotOver.
            m_nibUnderCursor = NibState.NotOver;
            if (qqfed == null || qqfed.m_rd == null)
                return false;

            // Device-independent coordinates are converted in place first.
            if (useDIP) UserInteractiveObject.ggtcf(ref x, ref y);

            // The page comes from qqffl.mhwpl when it exists; negative results fall back to page
            // 0.
            int sweepIndex = qqffl != null ? qqffl.mhwpl(x) : 0;
            if (sweepIndex < 0)
                sweepIndex = 0;

            //Check for user nibs
            DetectNibUnderCursor(x, y, sweepIndex);
            // A hit on any nib counts as over the annotation.
            if (m_nibUnderCursor != NibState.NotOver)
                return true;

            // Body is set provisionally and reset to NotOver if nothing is hit.
            m_nibUnderCursor = NibState.Body;
            DrawData[] array = null;

            Charting.PointFloat pn;
            Charting.PointFloat pn2;
            // Page 0 falls back to page 1 data when all of its shape and arrow data are null.
            if (sweepIndex == 0)
            {
                // Fill, border, arrow line and both tips are tested.
                if (m_fillData0 != null || m_borderData0 != null || m_arrowLine0 != null || m_arrowBeginTip0 != null || m_arrowEndTip0 != null)
                    array = new DrawData[] { m_fillData0, m_borderData0, m_arrowLine0, m_arrowBeginTip0, m_arrowEndTip0 };
                else
                    array = new DrawData[] { m_fillData1, m_borderData1, m_arrowLine1, m_arrowBeginTip1, m_arrowEndTip1 };

                pn = ExtensionsClass.xcxbo(m_textLocation0);
                pn2 = ExtensionsClass.xcxbo(m_textCenter0);
            }
            else
            {
                array = new DrawData[] { m_fillData1, m_borderData1, m_arrowLine1, m_arrowBeginTip1, m_arrowEndTip1 };

                pn = ExtensionsClass.xcxbo(m_textLocation1);
                pn2 = ExtensionsClass.xcxbo(m_textCenter1);
            }

            // Returns as soon as any draw object reports the cursor over it.
            for (int i = 0; i < array.Length; i++)
                if (qqfed.m_rd.IsMouseOverDrawData(array[i], (float)x, (float)y))
                    return true;

            // Text counts only for a visible text style on an AnnotationXY. It is tested with the
            // text rectangle size and the angle.
            if (m_textStyle.m_bVisible && this is AnnotationXY &&
                eexgm.gdxnz(new Charting.PointFloat((float)x, (float)y),
                    pn, pn2,
                    new Charting.SizeFloat(m_textRect.Width, m_textRect.Height), m_dAngle))
                return true;

            // Nothing was hit.
            m_nibUnderCursor = NibState.NotOver;
            return false;
        }

        #endregion Overridables

        #endregion Overrides

        /// <summary>
        /// Adjusts values if incorrect.
        /// </summary>
        internal override bool ylogk(IChartNodeInt parent)
        {
            // Passes this annotation as parent to every owned sub-object. |= keeps calling each
            // one even after an earlier change.
            bool up = base.ylogk(parent);

            // Each sub-object reports whether it changed.
            if (m_sizeScreenCoords != null)
                up |= m_sizeScreenCoords.ylogk(this);

            if (m_pnLocationScreenCoords != null)
                up |= m_pnLocationScreenCoords.ylogk(this);

            if (m_pnAnchor != null)
                up |= m_pnAnchor.ylogk(this);

            if (m_fill != null)
                up |= m_fill.ylogk(this);

            if (m_lineStyleBorder != null)
                up |= m_lineStyleBorder.ylogk(this);

            if (m_lineStyleArrow != null)
                up |= m_lineStyleArrow.ylogk(this);

            if (m_shadow != null)
                up |= m_shadow.ylogk(this);

            if (m_textStyle != null)
                up |= m_textStyle.ylogk(this);

            if (m_pnLocationRelativeOffset != null)
                up |= m_pnLocationRelativeOffset.ylogk(this);

            if (m_nibStyle != null)
                up |= m_nibStyle.ylogk(this);

            if (m_targetScreenCoord != null)
                up |= m_targetScreenCoord.ylogk(this);

            // Any change marks the geometry for update; mpmef does not free anything.
            if (up)
            {
                FreeDrawData(eexep.mpmef);
            }

            return up;
        }

        /// <summary>
        /// Called for item state change event, resets text measurement when text style changes.
        /// </summary>
        internal override void xvryd(object sender, object emitter, uint args, string comment)
        {
            // A notification from the text style drops the text measurement before it is passed
            // on.
            if (sender == (object)m_textStyle)
            {
                m_textRect = RectangleRD.Empty;
                FreeDrawData(eexep.mpmej);
            }

            // The notification is always forwarded with this annotation as sender.
            base.xvryd(this, emitter, args, comment);
        }

        /// <summary>
        /// Calculates automatic size for the text.
        /// </summary>
        /// <param name="textRect">Text rectangle.</param>
        /// <param name="resultSize">Calculated size.</param>
        internal void CalculateAutoSize(RectangleRD textRect, ref SizeFloat resultSize)
        {
            // Computes a box size that fits the text plus padding, splitting the text the same way
            // as UpdateTextRows.
            int cc = 0;
            m_sRowStrings = null;
            if (!string.IsNullOrEmpty(m_strText))
            {
                // Rows split at any line break, keeping empty rows.
                m_sRowStrings = m_strText.Split(new string[] { System.Environment.NewLine, "\n", "\r\n", "\r" }, System.StringSplitOptions.None);
                cc = m_sRowStrings.Length;
            }

            float maxW = 0;
            int maxCount = 0;
            float maxH = 0;
            // maxH ends as the height of the last measured row.
            for (int ks = 0; ks < cc; ks++)
            {
                RectangleRD ks1 = qqfed.dsvcm(m_sRowStrings[ks], m_textStyle.qqfeg);
                // Rows are measured with qqfed.dsvcm and the text style font.
                maxH = ks1.Height;
                // Left or right multiline alignment keeps the widest row.
                if (m_textStyle.MultiLineTextHorizontalAlign != AlignmentHorizontal.Center)
                {
                    if (ks1.Width > maxW)
                        maxW = ks1.Width;
                }
                else
                {
                    // Centred alignment keeps the row whose width plus maxH times its index is
                    // largest; ties go to the later row.
                    if ((float)(ks1.Width + maxH * ks) >= maxW + (maxH * maxCount))
                    {
                        maxW = ks1.Width;
                        maxCount = ks;
                    }
                }
            }

            // A single row gives a square whose side is width plus height plus twice the padding.
            // An 80×14 text with padding 12 gives 118×118.
            if (cc == 1)
            {
                resultSize.Width = textRect.Width + textRect.Height + 2 * m_iAutoSizePadding;
                resultSize.Height = resultSize.Width;
                return;
            }

            // Widest row plus text height plus twice the padding; the height adds another twice
            // the padding. For 100, 42 and 12: width 166, height 190.
            if (m_textStyle.MultiLineTextHorizontalAlign != AlignmentHorizontal.Center)
            {
                resultSize.Width = maxW + textRect.Height + 2 * m_iAutoSizePadding;
                resultSize.Height = resultSize.Width + 2 * m_iAutoSizePadding;
            }
            else
            {
                // Centred text adds maxH times the kept row index, or times 2 when that index is
                // 1. For a width of 90 at row 2 with maxH 14 and padding 12: 90 + 28 + 24 = 142
                // wide and 156 high.
                resultSize.Width = maxW + maxH * (maxCount == 1 ? 2 : maxCount) + 2 * m_iAutoSizePadding;
                resultSize.Height = resultSize.Width + maxH;
            }
        }

        /// <inheritdoc/>
        public override string ToString()
        {
            // Returns an empty string.
            return "";
        }

        #endregion Methods

        #region Events

        #region AnchorAdjustedByUser

        /// <summary>
        /// The delegate to use for handlers that receive the AnchorAdjustedByUser event.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">A AnchorAdjustedByUserEventArgs that contains the event data.</param>
        [Description("The delegate to use for handlers that receive the AnchorAdjustedByUser event.")]
        public delegate void AnchorAdjustedByUserEventHandler(object sender, AnchorAdjustedByUserEventArgs e);

        /// <summary>
        /// NonSerialized, so subscribers are not saved with the annotation.
        /// </summary>
        [NonSerialized]
        private AnchorAdjustedByUserEventHandler m_anchorAdjustedByUser;

        /// <summary>
        /// Occurs when 'Anchor' point has been adjusted.
        /// </summary>
        [Description("Anchor has been adjusted by user.")]
        public event AnchorAdjustedByUserEventHandler AnchorAdjustedByUser
        {
            // Lock-free subscribe: combine with the current delegate and swap only if the field is
            // unchanged. The loop retries when another thread changed it in between, so no handler
            // is lost.
            add
            {
                AnchorAdjustedByUserEventHandler handler = m_anchorAdjustedByUser;
                AnchorAdjustedByUserEventHandler value2;
                do
                {
                    value2 = handler;
                    AnchorAdjustedByUserEventHandler value3 = (AnchorAdjustedByUserEventHandler)Delegate.Combine(value2, value);
                    // CompareExchange returns the value it found. Equality with value2 means the
                    // swap took place.
                    handler = Interlocked.CompareExchange<AnchorAdjustedByUserEventHandler>(ref m_anchorAdjustedByUser, value3, value2);
                }
                while ((object)handler != value2);
            }
            // Same retry loop, using Delegate.Remove.
            remove
            {
                AnchorAdjustedByUserEventHandler handler = m_anchorAdjustedByUser;
                AnchorAdjustedByUserEventHandler value2;
                do
                {
                    value2 = handler;
                    AnchorAdjustedByUserEventHandler value3 = (AnchorAdjustedByUserEventHandler)Delegate.Remove(value2, value);
                    handler = Interlocked.CompareExchange<AnchorAdjustedByUserEventHandler>(ref m_anchorAdjustedByUser, value3, value2);
                }
                while ((object)handler != value2);
            }
        }

        #endregion AnchorAdjustedByUser

        #region LocationRelativeOffsetChangedByUser

        /// <summary>
        /// The delegate to use for handlers that receive the LocationRelativeOffsetChangedByUser event.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">A LocationRelativeOffsetChangedByUserEventArgs that contains the event data.</param>
        [Description("The delegate to use for handlers that receive the LocationRelativeOffsetChangedByUser event.")]
        public delegate void LocationRelativeOffsetChangedByUserEventHandler(object sender, LocationRelativeOffsetChangedByUserEventArgs e);

        /// <summary>
        /// NonSerialized, so subscribers are not saved with the annotation.
        /// </summary>
        [NonSerialized]
        private LocationRelativeOffsetChangedByUserEventHandler m_locationRelativeOffsetChangedByUser;

        /// <summary>
        /// Occurs when 'LocationRelativeOffset' has been changed by user.
        /// </summary>
        [Description("Location relative screen coordinate offset has been changed by user.")]
        public event LocationRelativeOffsetChangedByUserEventHandler LocationRelativeOffsetChangedByUser
        {
            // Same compare-and-swap subscribe loop as AnchorAdjustedByUser.
            add
            {
                LocationRelativeOffsetChangedByUserEventHandler handler = m_locationRelativeOffsetChangedByUser;
                LocationRelativeOffsetChangedByUserEventHandler value2;
                do
                {
                    value2 = handler;
                    LocationRelativeOffsetChangedByUserEventHandler value3 = (LocationRelativeOffsetChangedByUserEventHandler)Delegate.Combine(value2, value);
                    handler = Interlocked.CompareExchange<LocationRelativeOffsetChangedByUserEventHandler>(ref m_locationRelativeOffsetChangedByUser, value3, value2);
                }
                while ((object)handler != value2);
            }
            // Same compare-and-swap unsubscribe loop.
            remove
            {
                LocationRelativeOffsetChangedByUserEventHandler handler = m_locationRelativeOffsetChangedByUser;
                LocationRelativeOffsetChangedByUserEventHandler value2;
                do
                {
                    value2 = handler;
                    LocationRelativeOffsetChangedByUserEventHandler value3 = (LocationRelativeOffsetChangedByUserEventHandler)Delegate.Remove(value2, value);
                    handler = Interlocked.CompareExchange<LocationRelativeOffsetChangedByUserEventHandler>(ref m_locationRelativeOffsetChangedByUser, value3, value2);
                }
                while ((object)handler != value2);
            }
        }

        #endregion LocationRelativeOffsetChangedByUser

        #region LocationScreenCoordinatesChangedByUser

        /// <summary>
        /// The delegate to use for handlers that receive the LocationScreenCoordinatesChangedByUser event.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">A LocationScreenCoordinatesChangedByUserEventArgs that contains the event data.</param>
        [Description("The delegate to use for handlers that receive the LocationScreenCoordinatesChangedByUser event.")]
        public delegate void LocationScreenCoordinatesChangedByUserEventHandler(object sender, LocationScreenCoordinatesChangedByUserEventArgs e);

        /// <summary>
        /// NonSerialized, so subscribers are not saved with the annotation.
        /// </summary>
        [NonSerialized]
        private LocationScreenCoordinatesChangedByUserEventHandler m_locationScreenCoordinatesChangedByUser;

        /// <summary>
        /// Occurs when the 'LocationScreenCoordinates' point has been adjusted.
        /// </summary>
        [Description("Location screen coordinates have been changed by user.")]
        public event LocationScreenCoordinatesChangedByUserEventHandler LocationScreenCoordinatesChangedByUser
        {
            // Same compare-and-swap subscribe loop.
            add
            {
                LocationScreenCoordinatesChangedByUserEventHandler handler = m_locationScreenCoordinatesChangedByUser;
                LocationScreenCoordinatesChangedByUserEventHandler value2;
                do
                {
                    value2 = handler;
                    LocationScreenCoordinatesChangedByUserEventHandler value3 = (LocationScreenCoordinatesChangedByUserEventHandler)Delegate.Combine(value2, value);
                    handler = Interlocked.CompareExchange<LocationScreenCoordinatesChangedByUserEventHandler>(ref m_locationScreenCoordinatesChangedByUser, value3, value2);
                }
                while ((object)handler != value2);
            }
            // Same compare-and-swap unsubscribe loop.
            remove
            {
                LocationScreenCoordinatesChangedByUserEventHandler handler = m_locationScreenCoordinatesChangedByUser;
                LocationScreenCoordinatesChangedByUserEventHandler value2;
                do
                {
                    value2 = handler;
                    LocationScreenCoordinatesChangedByUserEventHandler value3 = (LocationScreenCoordinatesChangedByUserEventHandler)Delegate.Remove(value2, value);
                    handler = Interlocked.CompareExchange<LocationScreenCoordinatesChangedByUserEventHandler>(ref m_locationScreenCoordinatesChangedByUser, value3, value2);
                }
                while ((object)handler != value2);
            }
        }

        #endregion LocationScreenCoordinatesChangedByUser

        #region RotatedByUser

        /// <summary>
        /// The delegate to use for handlers that receive the RotatedByUser event.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">A RotatedByUserEventArgs that contains the event data.</param>
        [Description("The delegate to use for handlers that receive the RotatedByUser event.")]
        public delegate void RotatedByUserEventHandler(object sender, RotatedByUserEventArgs e);

        /// <summary>
        /// NonSerialized, so subscribers are not saved with the annotation.
        /// </summary>
        [NonSerialized]
        private RotatedByUserEventHandler m_rotatedByUser;

        /// <summary>
        /// Occurs when the rotation has been adjusted by user.
        /// </summary>
        [Description("Annotation has been rotated by user.")]
        public event RotatedByUserEventHandler RotatedByUser
        {
            // Same compare-and-swap subscribe loop.
            add
            {
                RotatedByUserEventHandler handler = m_rotatedByUser;
                RotatedByUserEventHandler value2;
                do
                {
                    value2 = handler;
                    RotatedByUserEventHandler value3 = (RotatedByUserEventHandler)Delegate.Combine(value2, value);
                    handler = Interlocked.CompareExchange<RotatedByUserEventHandler>(ref m_rotatedByUser, value3, value2);
                }
                while ((object)handler != value2);
            }
            // Same compare-and-swap unsubscribe loop.
            remove
            {
                RotatedByUserEventHandler handler = m_rotatedByUser;
                RotatedByUserEventHandler value2;
                do
                {
                    value2 = handler;
                    RotatedByUserEventHandler value3 = (RotatedByUserEventHandler)Delegate.Remove(value2, value);
                    handler = Interlocked.CompareExchange<RotatedByUserEventHandler>(ref m_rotatedByUser, value3, value2);
                }
                while ((object)handler != value2);
            }
        }

        #endregion RotatedByUser

        #endregion Events

        #region Properties

        /// <summary>
        /// Visibility.
        /// </summary>
        [DefaultValue(true)]
        [Description("Defines if annotation is visible.")]
        public bool Visible
        {
            get
            {
                return m_bVisible;
            }
            set
            {
                // Writes the inherited visibility flag; vubia ignores input while it is false. The
                // change is reported with args 0 and an empty comment; xvryd forwards it unchanged
                // because the sender is not the text style.
                m_bVisible = value;
                xvryd(this, this, 0u, "");
            }
        }

        /// <summary>
        /// Main layout style.
        /// </summary>
        [DefaultValue(AnnotationStyle.RectangleArrow)]
        [Description("Style selects the main layout of annotation.")]
        public AnnotationStyle Style
        {
            get
            {
                return m_style;
            }
            set
            {
                // A style change is only reported. The next build picks the new shapes through
                // GetRenderingNeeds.
                m_style = value;
                xvryd(this, this, 0u, "");
            }
        }

        /// <summary>
        /// Style for the nibs users can use to interact with the mouse.
        /// </summary>
        [Description("Nib style. Appearance of the mouse-interactive nibs.")]
        public AnnotationNibStyle NibStyle
        {
            get
            {
                return m_nibStyle;
            }
            set
            {
                // The helper disposes a replaced nib style and falls back to a default on null.
                set_nibstyle(value);
                xvryd(this, this, 0u, "");
            }
        }

        /// <summary>
        /// Point within the annotation at which the annotation is "anchored" to the location.
        /// Default = (0.5, 0.5), which is the center.
        /// </summary>
        [Description("Location where the anchor point is placed, within the control.")]
        public PointDoubleXY Anchor
        {
            get
            {
                return m_pnAnchor;
            }
            set
            {
                // Null restores the centre anchor.
                set_anchor(value);
                xvryd(this, this, 0u, "");
            }
        }

        /// <summary>
        /// Is this annotation in "Selected" state. Selected state shows the nibs
        /// for resizing, rotating and anchor adjustment.
        /// </summary>
        [DefaultValue(false)]
        [Description("Defines if annotation is in 'Selected' state, allowing resizing, rotating and anchor adjustment.")]
        public bool Selected
        {
            get
            {
                return qqfeu;
            }
            set
            {
                // Sets qqfeu directly, the same flag that clicks toggle in vubia.
                qqfeu = value;
                xvryd(this, this, 0u, "");
            }
        }

        /// <summary>
        /// Location of the annotation.
        /// </summary>
        [Description("Location as screen coordinates.")]
        public PointDoubleXY LocationScreenCoords
        {
            get
            {
                return m_pnLocationScreenCoords;
            }
            set
            {
                // Null restores the default screen location.
                set_locscrcool(value);
                xvryd(this, this, 0u, "");
            }
        }

        /// <summary>
        /// Coordinate system for location.
        /// </summary>
        [DefaultValue(CoordinateSystem.ScreenCoordinates)]
        [Description("Location coordinate system selection.")]
        public CoordinateSystem LocationCoordinateSystem
        {
            get
            {
                return m_locationCoordSystem;
            }
            set
            {
                // Decides which value a later drag changes.
                m_locationCoordSystem = value;
                xvryd(this, this, 0u, "");
            }
        }

        /// <summary>
        /// Coordinate system for target alignment.
        /// </summary>
        [DefaultValue(AnnotationTargetCoordinates.AxisValues)]
        [Description("Target coordinate system selection.")]
        public AnnotationTargetCoordinates TargetCoordinateSystem
        {
            get
            {
                return m_targetCoordSystem;
            }
            set
            {
                // Target coordinate system; the subclass getters interpret it.
                m_targetCoordSystem = value;
                xvryd(this, this, 0u, "");
            }
        }

        /// <summary>
        /// Point where annotation points at.
        /// </summary>
        [Description("Target as screen coordinates.")]
        public PointDoubleXY TargetScreenCoords
        {
            get
            {
                return m_targetScreenCoord;
            }
            set
            {
                // Null restores (0, 0).
                set_tarscrcoo(value);
                xvryd(this, this, 0u, "");
            }
        }

        /// <summary>
        /// Offset between the target and the annotation location.
        /// </summary>
        [Description("Location offset in pixels, relative to location.")]
        public PointDoubleXY LocationRelativeOffset
        {
            get
            {
                return m_pnLocationRelativeOffset;
            }
            set
            {
                // Null restores (0, −60).
                set_locrelofs(value);
                xvryd(this, this, 0u, "");
            }
        }

        /// <summary>
        /// Text style for this annotation.
        /// </summary>
        [Description("Text style. Appearance of the text.")]
        public AnnotationTextStyle TextStyle
        {
            get
            {
                return m_textStyle;
            }
            set
            {
                // Null rebuilds the default text style with its shadow off.
                set_txtstyle(value);
                xvryd(this, this, 0u, "");
            }
        }

        /// <summary>
        /// Size as screen coordinates.
        /// </summary>
        [Description("Size as screen coordinates.")]
        public SizeDoubleXY SizeScreenCoords
        {
            get
            {
                return m_sizeScreenCoords;
            }
            set
            {
                // Null restores 100×50.
                set_sizscrcoo(value);
                xvryd(this, this, 0u, "");
            }
        }

        /// <summary>
        /// Arrow style at the start point.
        /// </summary>
        [Description("Lead arrow style, in the beginning of line.")]
        [DefaultValue(ArrowStyle.None)]
        public ArrowStyle ArrowStyleBegin
        {
            get
            {
                return m_arrowStyleBegin;
            }
            set
            {
                // Frees the arrow temporaries first, so the next build makes arrow objects from
                // scratch for the new tip.
                FreeArrowData();
                m_arrowStyleBegin = value;
                xvryd(this, this, 0u, "");
            }
        }

        /// <summary>
        /// Arrow style at the end point.
        /// </summary>
        [Description("Lead arrow style, in Target location.")]
        [DefaultValue(ArrowStyle.Arrow)]
        public ArrowStyle ArrowStyleEnd
        {
            get
            {
                return m_arrowStyleEnd;
            }
            set
            {
                // Same freeing as ArrowStyleBegin.
                FreeArrowData();
                m_arrowStyleEnd = value;
                xvryd(this, this, 0u, "");
            }
        }

        /// <summary>
        /// Arrow end aspect ratio.
        /// </summary>
        [DefaultValue(1.0f)]
        [Description("Arrow end aspect ratio (width / height).")]
        public double ArrowEndAspectRatio
        {
            get
            {
                return m_dArrowEndAspectRatio;
            }
            set
            {
                // Values below 1e−6, including zero and negatives, are raised to 1e−6.
                m_dArrowEndAspectRatio = value;
                // Lower bound for the tip ratio.
                if (m_dArrowEndAspectRatio < 1e-06)
                    m_dArrowEndAspectRatio = 1e-06;
                // Caches the square root for BuildGeometry. A ratio of 4 gives 2.
                m_arrowTipAspect = Math.Sqrt(m_dArrowEndAspectRatio);
                xvryd(this, this, 0u, "");
            }
        }

        /// <summary>
        /// Allow rotate by user mouse interactions.
        /// </summary>
        [DefaultValue(true)]
        [Description("Allow rotation by user.")]
        public bool AllowRotate
        {
            get
            {
                return m_bAllowRotateByMouse;
            }
            set
            {
                // An AnnotationXY sized to axis-value boundaries refuses to enable rotation.
                // Disabling is always allowed.
                bool restricted = false;

                // The refusal is logged through qqfed.khrnr only when ExtensionsClass.xcxeb(qqfed,
                // false) is true.
                if (this is AnnotationXY && ((AnnotationXY)this).m_sizing == AnnotationXYSizing.AxisValuesBoundaries)
                {
                    if (value == true)
                    {
                        restricted = true;
                        if (ExtensionsClass.xcxeb(qqfed, false))
                            qqfed.khrnr(MessageSeverity.Information, MessageType.InvalidPropertySetting, this,
                                "Rotation of 'AnnotationXY' is not permitted when rectangle border coordinates are synced to axis values."
                                , "", false, null);
                    }
                }

                // A refused setting leaves the flag and raises no notification.
                if (!restricted)
                {
                    m_bAllowRotateByMouse = value;
                    xvryd(this, this, 0u, "");
                }
            }
        }

        /// <summary>
        /// Allow anchor adjust by user mouse nib interaction.
        /// </summary>
        [DefaultValue(true)]
        [Description("Allow anchor adjust by user.")]
        public bool AllowAnchorAdjust
        {
            get
            {
                return m_bAllowAnchorAdjustByMouse;
            }
            set
            {
                // No change: return without touching the secondary dragging state.
                if (m_bAllowAnchorAdjustByMouse == value)
                    return;
                m_bAllowAnchorAdjustByMouse = value;

                // Enabling moves default to tvsdd and tvsde to tvsdf. Disabling moves tvsdd to
                // tvsdc and tvsdf to tvsde.
                if (value == true)
                {
                    if (m_bAllowSecondaryDragging == default(DraggableObject.xcihm))
                        m_bAllowSecondaryDragging = DraggableObject.xcihm.tvsdd;
                    else if (m_bAllowSecondaryDragging == DraggableObject.xcihm.tvsde)
                        m_bAllowSecondaryDragging = DraggableObject.xcihm.tvsdf;
                }
                else
                {
                    // Disabling removes the anchor part of the combined state.
                    if (m_bAllowSecondaryDragging == DraggableObject.xcihm.tvsdd)
                        m_bAllowSecondaryDragging = DraggableObject.xcihm.tvsdc;
                    else if (m_bAllowSecondaryDragging == DraggableObject.xcihm.tvsdf)
                        m_bAllowSecondaryDragging = DraggableObject.xcihm.tvsde;
                }

                xvryd(this, this, 0u, "");
            }
        }

        /// <summary>
        /// Allow resize by user mouse nib interaction.
        /// </summary>
        [DefaultValue(true)]
        [Description("Allow resizing by user.")]
        public bool AllowResize
        {
            get
            {
                return m_bAllowResizeByMouse;
            }
            set
            {
                m_bAllowResizeByMouse = value;
                xvryd(this, this, 0u, "");
            }
        }

        /// <summary>
        /// Allow target move by user mouse nib interaction.
        /// </summary>
        [DefaultValue(true)]
        [Description("Allow user to move target.")]
        public bool AllowTargetMove
        {
            get
            {
                return m_bAllowTargetMoveByMouse;
            }
            set
            {
                // No change: return early.
                if (m_bAllowTargetMoveByMouse == value)
                    return;
                m_bAllowTargetMoveByMouse = value;

                // Enabling moves default to tvsde and tvsdd to tvsdf.
                if (value == true)
                {
                    if (m_bAllowSecondaryDragging == default(DraggableObject.xcihm))
                        m_bAllowSecondaryDragging = DraggableObject.xcihm.tvsde;
                    else if (m_bAllowSecondaryDragging == DraggableObject.xcihm.tvsdd)
                        m_bAllowSecondaryDragging = DraggableObject.xcihm.tvsdf;
                }
                else
                {
                    // Disabling moves tvsde to tvsdc and tvsdf to tvsdd.
                    if (m_bAllowSecondaryDragging == DraggableObject.xcihm.tvsde)
                        m_bAllowSecondaryDragging = DraggableObject.xcihm.tvsdc;
                    else if (m_bAllowSecondaryDragging == DraggableObject.xcihm.tvsdf)
                        m_bAllowSecondaryDragging = DraggableObject.xcihm.tvsdd;
                }

                xvryd(this, this, 0u, "");
            }
        }

        /// <summary>
        /// Fill for the annotation.
        /// </summary>
        [Description("Fill.")]
        public Fill Fill
        {
            get
            {
                return m_fill;
            }
            set
            {
                // Null rebuilds the opaque default gradient.
                set_fill(value);
                xvryd(this, this, 0u, "");
            }
        }

        /// <summary>
        /// Shadow for annotation.
        /// </summary>
        [Description("Shadow beneath the object.")]
        public Shadow Shadow
        {
            get
            {
                return m_shadow;
            }
            set
            {
                // Null restores the default shadow offset.
                set_shadow(value);
                xvryd(this, this, 0u, "");
            }
        }

        /// <summary>
        /// Line style for annotation border.
        /// </summary>
        [Description("Border line style.")]
        public LineStyle BorderLineStyle
        {
            get
            {
                return m_lineStyleBorder;
            }
            set
            {
                // Null rebuilds both the border style and the white temporary style.
                set_linestylebor(value);
                xvryd(this, this, 0u, "");
            }
        }

        /// <summary>
        /// Draw border.
        /// </summary>
        [DefaultValue(true)]
        [Description("Defines if border is visible.")]
        public bool BorderVisible
        {
            get
            {
                return m_bBorderVisible;
            }
            set
            {
                // Hidden borders skip the outline in the primary builders.
                m_bBorderVisible = value;
                xvryd(this, this, 0u, "");
            }
        }

        /// <summary>
        /// Line style for the arrow.
        /// </summary>
        [Description("Arrow line style.")]
        public LineStyle ArrowLineStyle
        {
            get
            {
                return m_lineStyleArrow;
            }
            set
            {
                // Null restores width 3.
                set_linestylearo(value);
                xvryd(this, this, 0u, "");
            }
        }

        /// <summary>
        /// String text for the annotation.
        /// </summary>
        [DefaultValue("Annotation")]
        [Description("Annotation text.")]
        public string Text
        {
            get
            {
                return m_strText;
            }
            set
            {
                // Clears the row cache before the notification, so the next measurement uses the
                // new text.
                set_text(value);
                xvryd(this, this, 0u, "");
            }
        }

        /// <summary>
        /// AutoSize extra padding in pixels.
        /// </summary>
        [DefaultValue(12)]
        [Description("Padding between text and borders when automatic size is used.")]
        public int AutoSizePadding
        {
            get
            {
                return m_iAutoSizePadding;
            }
            set
            {
                // Negative padding becomes 0.
                if (value < 0)
                    value = 0;
                m_iAutoSizePadding = value;
                xvryd(this, this, 0u, "");
            }
        }

        /// <summary>
        /// Rotation angle for the annotation, in decimal degrees.
        /// </summary>
        [DefaultValue(typeof(double), "0")]
        [Description("Rotation angle, in degrees.")]
        public double RotateAngle
        {
            get
            {
                return m_dAngle;
            }
            set
            {
                // An AnnotationXY sized to axis-value boundaries accepts only 0. Other values are
                // refused and logged.
                bool restricted = false;

                // Zero is always accepted, so such annotations can always be straightened.
                if (this is AnnotationXY && ((AnnotationXY)this).m_sizing == AnnotationXYSizing.AxisValuesBoundaries
                    && value != 0)
                {
                    restricted = true;
                    if (ExtensionsClass.xcxeb(qqfed, false))
                        qqfed.khrnr(MessageSeverity.Information, MessageType.InvalidPropertySetting, this,
                            "Rotation of 'AnnotationXY' is not permitted when rectangle border coordinates are synced to axis values."
                            , "", false, null);
                }

                // A refused angle leaves m_dAngle and raises no notification.
                if (!restricted)
                {
                    m_dAngle = value;
                    xvryd(this, this, 0u, "");
                }
            }
        }

        /// <summary>
        /// Corner rounding radius for the annotation, in pixels.
        /// </summary>
        [DefaultValue(10)]
        [Description("Corner rounding radius, in pixels.")]
        public int CornerRoundRadius
        {
            get
            {
                return m_iCornerRoundRadius;
            }
            set
            {
                // Values below 1 become 1. The builders also cap the radius at half of each side.
                if (value < 1)
                    value = 1;
                m_iCornerRoundRadius = value;
                xvryd(this, this, 0u, "");
            }
        }

        /// <summary>
        /// Tells if text will be rendered on layers.
        /// </summary>
        [DefaultValue(false)]
        [Description("Text is rendered on layers.")]
        public bool LayerGrouping
        {
            get
            {
                return m_bLayerGrouping;
            }
            set
            {
                // Stores the flag and reports the change.
                m_bLayerGrouping = value;
                xvryd(this, this, 0u, "");
            }
        }

        #endregion Properties
    }
}
