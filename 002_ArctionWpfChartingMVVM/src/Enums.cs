/*
 * Declares the value sets the charting layer selects between. Most are plain enums whose members
 * number from 0 in declaration order unless given explicit values, so inserting or reordering
 * members changes the numbers that follow. Three are bit sets whose non-zero members are distinct
 * bits meant to be OR-combined: ChildPropertyChangedFlags, DeviceTypeFlags and GridLineSource. The
 * file also declares a struct that marks out a slice of an array, a highlight-change delegate, and
 * the internal IChartNodeInt interface for nodes of a chart object tree. The
 * ChildPropertyChangedFlags bits fit the uint flags parameter of
 * IChartNodeInt.ChildPropertyChanged. Many members carry System.ComponentModel Description
 * attributes, whose text reflection or TypeDescriptor-based tools can read.
 */
using System;
using System.ComponentModel;

namespace Arction.Wpf.ChartingMVVM
{
    /// <summary>
    /// Dynamic background image choice.
    /// </summary>
    public enum DynamicBackgroundImage
    {
        /// <summary>
        /// None is 0, so default(DynamicBackgroundImage) and any unset field of this type mean no
        /// background image. Custom is the last member (9), so adding an image before it renumbers
        /// Custom.
        /// </summary>
        None,
        BrickWall,
        Magma,
        Auroras,
        BrushedMetal,
        RedCarbon,
        Paper,
        TurquoiseHexagon,
        WorldCyberSpace,
        Custom,
    }

    /// <summary>
    /// Deefines how auto-sizing in Annotation can be done.
    /// </summary>
    [Description("AnnotationPolar sizing type.")]
    public enum AnnotationRoundSizing
    {
        /// <summary>
        /// Automatic is 0, so an unset value means the size follows the text content.
        /// ScreenCoordinates is 1.
        /// </summary>
        [Description("Automatic size by text content.")]
        Automatic,
        [Description("Manual size in screen coordinates.")]
        ScreenCoordinates,
    }

    /// <summary>
    /// Annotation style.
    /// </summary>
    [Description("Annotation style.")]
    public enum AnnotationStyle
    {
        /// <summary>
        /// Members run from 0 to 10 and mostly come in plain and with-arrow pairs: Rectangle 0 /
        /// RectangleArrow 1, RoundedRectangle 2 / RoundedRectangleArrow 3, Ellipse 7 / EllipseArrow
        /// 8, Triangle 9 / TriangleArrow 10. Inserting a member anywhere renumbers every member
        /// after it.
        /// </summary>
        [Description("Rectangle.")]
        Rectangle,
        [Description("Rectangle with arrow.")]
        RectangleArrow,
        [Description("Rounded rectangle.")]
        RoundedRectangle,
        [Description("Rounded rectangle with arrow.")]
        RoundedRectangleArrow,
        [Description("Arrow.")]
        Arrow,
        [Description("Call-out, rectangle.")]
        Callout,
        [Description("Call-out, rounded rectangle.")]
        RoundedCallout,
        [Description("Ellipse.")]
        Ellipse,
        [Description("Ellipse with arrow.")]
        EllipseArrow,
        [Description("Triangle.")]
        Triangle,
        [Description("Triangle with arrow.")]
        TriangleArrow,
    }

    /// <summary>
    /// Selector that chooses the coordinate system which is used for interpreting the target value.
    /// </summary>
    public enum AnnotationTargetCoordinates
    {
        /// <summary>
        /// ScreenCoordinates is 0 here and in CoordinateSystem, but AxisValues is 1 here and 2 in
        /// CoordinateSystem. Converting between the two enums by cast would therefore turn
        /// AxisValues into RelativeCoordinatesToTarget; convert by name instead.
        /// </summary>
        [Description("Use screen coordinates.")]
        ScreenCoordinates,
        [Description("Use axis values.")]
        AxisValues,
    }

    /// <summary>
    /// Deefines how auto-sizing in AnnotationXY can be done.
    /// </summary>
    [Description("AnnotationXY sizing type.")]
    public enum AnnotationXYSizing
    {
        /// <summary>
        /// Automatic (0) and ScreenCoordinates (1) match AnnotationRoundSizing value for value.
        /// AxisValuesBoundaries (2) exists only in this XY variant.
        /// </summary>
        [Description("Automatic size by text content.")]
        Automatic,
        [Description("Manual size in screen coordinates.")]
        ScreenCoordinates,
        [Description("Manual size from axis boundaries values.")]
        AxisValuesBoundaries,
    }

    /// <summary>
    /// Array process info for a thread.
    /// </summary>
    [Description("Array process info for a thread.")]
    public struct ArrayProcessThreadInfo
    {
        /// <summary>
        /// StartIndex and Count describe the range StartIndex through StartIndex + Count - 1. For
        /// example, StartIndex 25 with Count 25 covers indices 25 to 49. Being a struct, an
        /// instance is copied on assignment, and a default instance has both fields 0.
        /// </summary>
        [Description("Start array index")]
        public int StartIndex;
        /// <summary>
        /// A Count of 0 describes no elements. Nothing in the struct limits either field, so
        /// whoever fills it must keep StartIndex + Count within the array length.
        /// </summary>
        [Description("Count to process within the array")]
        public int Count;
    }

    /// <summary>
    /// Arrow style.
    /// </summary>
    [Description("Arrow style.")]
    public enum ArrowStyle
    {
        /// <summary>
        /// None is 0, so an unset ArrowStyle draws no arrow.
        /// </summary>
        [Description("No arrow.")]
        None,
        [Description("Square.")]
        Square,
        [Description("Arrow.")]
        Arrow,
        [Description("Circle.")]
        Circle,
        [Description("Caliper.")]
        Caliper,
    }

    /// <summary>
    /// 3D series axis binding.
    /// </summary>
    [Description("3D series axis binding.")]
    public enum Axis3DBinding
    {
        /// <summary>
        /// Primary is 0, so a 3D series left unset binds to the primary axis.
        /// </summary>
        [Description("Bind to primary axis.")]
        Primary, 
        [Description("Bind to secondary axis.")]
        Secondary,
    }

    /// <summary>
    /// 3D axis alignment.
    /// </summary>
    [Description("3D axis alignment.")]
    public enum AxisAlignment3D
    {
        /// <summary>
        /// Inside is 0 and therefore the default, with Outside 1 and AtCorner 2.
        /// </summary>
        [Description("The axis is inside the 3D chart area.")]
        Inside,
        [Description("The axis is outside the 3D chart area.")]
        Outside,
        [Description("The axis is half inside and half outside the 3D chart area.")]
        AtCorner,
    }

    /// <summary>
    /// Specifies the angle type.
    /// </summary>
    public enum AxisAngleType
    {
        /// <summary>
        /// Relative is 0 and so the default angle type; Absolute is 1.
        /// </summary>
        [Description("Calculate's axis angle with respect to calculated angle origin.")]
        Relative,
        [Description("Calculate's axis angle with respect to mathematical angle origin.")]
        Absolute,
    }

    /// <summary>
    /// Axis binding.
    /// </summary>
    [Description("Axis binding.")]
    public enum AxisBinding
    {
        [Description("Bound to X-axis.")]
        XAxis,
        [Description("Bound to Y-axis.")]
        YAxis,
    }

    /// <summary>
    /// Specifies for which dimension is axis defined for.
    /// </summary>
    public enum AxisDimension
    {
        /// <summary>
        /// AxisDimension and AxisBinding both give X the value 0 and Y the value 1, so an explicit
        /// cast between them keeps the axis. AxisDimension3D follows the same order and adds Z as
        /// 2.
        /// </summary>
        [Description("X-axis.")]
        X,
        [Description("Y-axis.")]
        Y,
    }

    /// <summary>
    /// Axis dimensions for 3D charts.
    /// </summary>
    public enum AxisDimension3D
    {
        [Description("X-axis.")]
        X,
        [Description("Y-axis.")]
        Y,
        [Description("Z-axis.")]
        Z,
    }

    /// <summary>
    /// Method how to fill visible gaps between axis ranges.
    /// </summary>
    public enum AxisRangeGapStyle
    {
        [Description("Empty space.")]
        None,
        [Description("Use Fill.")]
        Fill,
        /// <summary>
        /// In the source text "\\" is the C# escape for one backslash, so the stored description
        /// ends with a single "\" character.
        /// </summary>
        [Description("Draw diagonal line down: \\")]
        DiagonalLineDown,
        [Description("Draw diagonal line up: /")]
        DiagonalLineUp,
    }

    /// <summary>
    /// 3D axis title alignment.
    /// </summary>
    [Description("3D axis title alignment.")]
    public enum AxisTitleAlignment3D
    {
        /// <summary>
        /// Values run 0 to 5. The three Inside members take 0 to 2 and the three Outside members
        /// take 3 to 5, each half in Center, Beginning, End order.
        /// </summary>
        [Description("The axis title is inside the 3D chart area, centered.")]
        InsideCenter,
        [Description("The axis title is inside the 3D chart area, in the beginning of axis.")]
        InsideBeginning,
        [Description("The axis title is inside the 3D chart area, in the end of axis.")]
        InsideEnd,
        [Description("The axis title is outside the 3D chart area, centered.")]
        OutsideCenter,
        [Description("The axis title is outside the 3D chart area, in the beginning of axis.")]
        OutsideBeginning,
        [Description("The axis title is outside the 3D chart area, in the end of axis.")]
        OutsideEnd,
    }

    /// <summary>
    /// Axis value type.
    /// </summary>
    [Description("Axis value type.")]
    public enum AxisValueType
    {
        /// <summary>
        /// Numbering starts at 1, so default(AxisValueType) is 0, which matches no member.
        /// Enum.IsDefined returns false for 0, and ToString gives "0". The values are explicit, so
        /// reordering these lines keeps every member's number.
        /// </summary>
        [Description("Number values.")]
        Number = 1,
        [Description("Time values.")]
        Time = 2,
        [Description("DateTime values.")]
        DateTime = 3,
        [Description("Map coordinates, degrees.")]
        MapCoordsDegrees = 4,
        [Description("Map coordinates, degrees, with N, E, S, W indication.")]
        MapCoordsDegNESW = 5,
        [Description("Map coordinates, degrees, arc minutes and seconds, with N, E, S, W indication.")]
        MapCoordsDegMinSecNESW = 6,
        [Description("Map coordinates, degrees, arc minutes and seconds, with N, E, S, W indication. Zero padding for minutes and seconds.")]
        MapCoordsDegPadMinSecNESW = 7,
    }

    /// <summary>
    /// Wheel action on axis.
    /// </summary>
    [Description("Wheel action on axis.")]
    public enum AxisWheelAction
    {
        /// <summary>
        /// Members carry no Description attribute. None is 0, so the default is no wheel action.
        /// </summary>
        None,
        Zoom,
        Pan,
        ZoomAll,
        PanAll,
    }

    /// <summary>
    /// 3D X-axis location.
    /// </summary>
    [Description("3D X-axis location.")]
    public enum AxisXLocation3D
    {
        [Description("Axis is shown in bottom front.")]
        BottomFront,
        [Description("Axis is shown in bottom back.")]
        BottomBack,
        [Description("Axis is shown in top front.")]
        TopFront,
        [Description("Axis is shown in top back.")]
        TopBack,
    }

    /// <summary>
    /// 3D Y-axis location.
    /// </summary>
    [Description("3D Y-axis location.")]
    public enum AxisYLocation3D
    {
        [Description("Axis is shown in front left.")]
        FrontLeft,
        [Description("Axis is shown in front right.")]
        FrontRight,
        [Description("Axis is shown in back left.")]
        BackLeft,
        [Description("Axis is shown in back right.")]
        BackRight,
    }

    /// <summary>
    /// 3D Z-axis location.
    /// </summary>
    [Description("3D Z-axis location.")]
    public enum AxisZLocation3D
    {
        [Description("Axis is shown in bottom left.")]
        BottomLeft,
        [Description("Axis is shown in bottom right.")]
        BottomRight,
        [Description("Axis is shown in top left.")]
        TopLeft,
        [Description("Axis is shown in top right.")]
        TopRight,
    }

    /// <summary>
    /// Bar draw item type for 3D bar draw data.
    /// </summary>
    [Description("Bar draw item type for 3D bar draw data.")]
    public enum BarDrawItemType3D
    {
        [Description("Draw item is title.")]
        Title,
        [Description("Draw item is value text.")]
        Value,
        [Description("Draw item is bar.")]
        Bar,
    }

    /// <summary>
    /// Shape of the 3D bar.
    /// </summary>
    public enum BarShape3D
    {
        /// <summary>
        /// The member named Simple is 0, the default shape, and its Description labels it a box.
        /// </summary>
        [Description("Box.")]
        Simple,
        [Description("Cylinder.")]
        Cylinder,
        [Description("Rounded cylinder.")]
        RoundedCylinder,
        [Description("Cone.")]
        Cone,
        [Description("Cone reversed.")]
        ReversedCone,
        [Description("Pyramid.")]
        Pyramid,
        [Description("Pyramid reversed.")]
        ReversedPyramid,
        [Description("Ellipsoid.")]
        Ellipsoid,
        [Description("Beveled.")]
        Beveled,
    }

    /// <summary>
    /// Bars view grouping for 3D.
    /// </summary>
    [Description("Bars view grouping for 3D.")]
    public enum BarViewGrouping3D
    {
        /// <summary>
        /// Unlike the 2D side, where BarsGrouping and BarsStacking are separate settings, this one
        /// enum covers both stacking and grouping for 3D bars. The stacked modes are 0 to 2, the
        /// grouped modes 3 to 5, and Manhattan is 6.
        /// </summary>
        [Description("Bars are stacked on index")]
        StackedIndexed,
        [Description("Bars stacked on X value")]
        StackedByXValue,
        [Description("Bars are stacked and stretched to produce certain sum.")]
        StackedStretchedToSum,
        [Description("Bars are shown next to each other for same index value and fitted to view.")]
        GroupedIndexedFitWidth,
        [Description("Grouped by index.")]
        GroupedIndexed,
        [Description("Grouped by X value.")]
        GroupedByXValue,
        [Description("Bars are shown in near-far view, first series in list nearest and last farthest.")]
        Manhattan,
    }

    /// <summary>
    /// Bars grouping.
    /// </summary>
    [Description("Bars grouping.")]
    public enum BarsGrouping
    {
        /// <summary>
        /// ByIndex is 0 and so the default grouping.
        /// </summary>
        [Description("Bars are drawn grouped by their indices.")]
        ByIndex,
        [Description("Bars are drawn grouped by their indices. Fit bar widths.")]
        ByIndexFitWidth,
        [Description("Bars are drawn grouped by their X values.")]
        ByLocation,
    }

    /// <summary>
    /// Bars orientation.
    /// </summary>
    [Description("Bars orientation.")]
    public enum BarsOrientation
    {
        /// <summary>
        /// Horizontal is 0, so an unset orientation is horizontal.
        /// </summary>
        Horizontal,
        Vertical,
    }

    /// <summary>
    /// Bars stacking.
    /// </summary>
    [Description("Bars stacking.")]
    public enum BarsStacking
    {
        /// <summary>
        /// None is 0, so bars are side by side unless stacking is chosen.
        /// </summary>
        [Description("Bars are shown side-by-side.")]
        None,
        [Description("Bars are stacked.")]
        Stack,
        [Description("Bars are stacked and stretched to produce certain sum.")]
        StackStretchToSum,
    }

    /// <summary>
    /// Bar labels horizontal alignment.
    /// </summary>
    [Description("Bar labels horizontal alignment.")]
    public enum BarsTitleHorizontalAlign
    {
        /// <summary>
        /// Numbering starts at 1, so the zero value, which an unset field holds, is not a named
        /// alignment.
        /// </summary>
        [Description("Align to left edge of the bar.")]
        BarLeft = 1,
        [Description("Align to center of the bar.")]
        BarCenter = 2,
        [Description("Align to right edge of the bar.")]
        BarRight = 3,
    }

    /// <summary>
    /// Bar labels vertical alignment.
    /// </summary>
    [Description("Bar labels vertical alignment.")]
    public enum BarsTitleVerticalAlign
    {
        /// <summary>
        /// Unlike BarsTitleHorizontalAlign, this enum starts at 0, so BarTop is the default.
        /// </summary>
        [Description("Align to bar top.")]
        BarTop,
        [Description("Align to bar center.")]
        BarCenter,
        [Description("Align to bottom of the bar.")]
        BarBottom,
        [Description("Align to stack segment top (if multiple Y-axis segments are used, or graph top if not).")]
        StackSegmentTop,
        [Description("Align to stack segment bottom (if multiple Y-axis segments are used, or graph bottom if not).")]
        StackSegmentBottom,
    }

    /// <summary>
    /// Bitmap fill layout.
    /// </summary>
    [Description("Bitmap fill layout.")]
    public enum BitmapFillLayout
    {
        /// <summary>
        /// Center is 0 and the default layout. Stretch here is 1, while in FillLayout Stretch is 0.
        /// </summary>
        [Description("Center the image.")]
        Center,
        [Description("Stretch to fit width and height.")]
        Stretch,
        [Description("Tile images.")]
        Tile,
        [Description("Fit image to fill area and keep original image aspect ratio.")]
        Fit,
    }

    /// <summary>
    /// Bitmap smoothing options
    /// </summary>
    [Description("Bitmap smoothing options")]
    public enum BitmapSmoothing
    {
        /// <summary>
        /// The values are explicit and skip 4 and 5. A cast from 4 or 5 gives an unnamed value that
        /// Enum.IsDefined rejects, so keep the listed numbers when adding or reordering members.
        /// </summary>
        None = 0,
        Point = 1,
        Linear = 2,
        Anisotropic = 3,
        PyramidalQuad = 6,
        GaussianQuad = 7,
    }

    /// <summary>
    /// Border type.
    /// </summary>
    [Description("Border type.")]
    public enum BorderType
    {
        /// <summary>
        /// None is 0, so an unset border type draws no border.
        /// </summary>
        [Description("No border.")]
        None,
        [Description("Border is inside the object.")]
        Inner,
        [Description("Border is outside the object.")]
        Outer,
    }

    /// <summary>
    /// Clipping at the center of the graph.
    /// </summary>
    [Description("Clipping at the center of the graph.")]
    public enum CenterClipping
    {
        /// <summary>
        /// None is 0, so an unset value applies no clipping at the center.
        /// </summary>
        [Description("No clipping, data values can move over the center to the opposite side of the chart.")]
        None,
        [Description("Data values are clipped if their amplitude value passes the center of the chart.")]
        Center,
        [Description("Data values are clipped at the edge of the InnerCircle, which is at the innermost Amplitude value of the corresponding axis. This value is either the minimum or the maximum AmplitudeAxis value depending on the axis being reversed.")]
        InnerCircle,
    }

    /// <summary>
    /// Explicit values 0 to 4 follow the members from Top down to Bottom.
    /// </summary>
    [Description("Chart event marker vertical position.")]
    public enum ChartEventMarkerVerticalPosition
    {
        [Description("Top.")]
        Top = 0,
        [Description("Graph top.")]
        GraphTop = 1,
        [Description("Graph center.")]
        GraphCenter = 2,
        [Description("Graph bottom.")]
        GraphBottom = 3,
        [Description("Bottom.")]
        Bottom = 4,
    }

    /// <summary>
    /// The twelve members number 0 to 11 in three groups: the top alignments 0 to 4, LeftCenter 5
    /// and RightCenter 6, and the bottom alignments 7 to 11.
    /// </summary>
    [Description("Chart title align.")]
    public enum ChartTitleAlignment
    {
        [Description("Align top-left.")]
        TopLeft,
        [Description("Align to top-left margin.")]
        TopLeftMargin,
        [Description("Align top center.")]
        TopCenter,
        [Description("Align to right margin.")]
        TopRightMargin,
        [Description("Align to top-right.")]
        TopRight,
        [Description("Align left center.")]
        LeftCenter,
        [Description("Align right center.")]
        RightCenter,
        [Description("Align bottom-left.")]
        BottomLeft,
        [Description("Align bottom-left margin.")]
        BottomLeftMargin,
        [Description("Align bottom center.")]
        BottomCenter,
        [Description("Align bottom-right margin.")]
        BottomRightMargin,
        [Description("Align bottom-right.")]
        BottomRight,
    }

    /// <summary>
    /// Sync is 0, so the default update type is synchronous. Members have no Description
    /// attributes.
    /// </summary>
    public enum ChartUpdateTypes
    {
        Sync,
        Async,
        LimitedFrameRate
    }

    /// <summary>
    /// ChildPropertyChanged flags.
    /// </summary>
    [Description("ChildPropertyChanged flags.")]
    public enum ChildPropertyChangedFlags
    {
        /// <summary>
        /// Each of the 22 non-zero members is a different single bit, from 0x1 up to 0x200000, so
        /// they can be OR-combined and tested with bitwise AND. For example, FreeSeriesDrawData |
        /// UpdateLegendBox is 0x100020, and (value &amp; FreeSeriesDrawData) != 0 finds the first
        /// flag in it again. The enum has no [Flags] attribute, so ToString on that combination
        /// prints "1048608" instead of member names.
        /// </summary>
        None = 0,
        [Description("All series draw data must be freed, so root level can reconstruct it.")]
        FreeAllSeriesDrawData = 0x1,
        [Description("Update chart title.")]
        UpdateChartTitle = 0x2,
        [Description("Disable zooming.")]
        DisableZoom = 0x4,
        [Description("Do auto Y fit now.")]
        DoAutoYFit = 0x8,
        [Description("Free all series legendbox icon.")]
        FreeAllSeriesLegendIcons = 0x10,
        [Description("Draw data of certain series must be freed, so root level can reconstruct it.")]
        FreeSeriesDrawData = 0x20,
        [Description("Free a series legendbox icon.")]
        FreeSeriesLegendIcon = 0x40,
        [Description("All series draw data of certain axis must be freed, so root level can reconstruct it.")]
        FreeAllSeriesDrawDataOfAxis = 0x80,
        [Description("Free certain draw data synchronized to main thread. Use this to make LightningChartPro free draw data from object finalizer.")]
        FreeCertainDrawDataSynchronized = 0x100,
        [Description("Free scrollbar draw data.")]
        FreeScrollBarDrawData = 0x200,
        [Description("Free everything.")]
        FreeAllDrawData = 0x400,
        [Description("Free all draw data of 3D series where this 3D axis is bound.")]
        FreeAllSeriesDrawDataOf3DAxis = 0x800,
        [Description("Surface palette sorting must be updated.")]
        InvalidateSurfacePaletteSorting = 0x1000,
        [Description("Annotation order must be changed in list of annotations.")]
        ChangeAnnotationOrder = 0x2000,
        [Description("Free map draw data.")]
        FreeMapData = 0x4000,
        [Description("Cancel rendering.")]
        CancelRendering = 0x8000,
        [Description("Recalculate autolabel.")]
        RecalculateAutolabel = 0x10000,
        [Description("Free annotation bound to this axis.")]
        FreeAnnotationsOfAxis = 0x20000,
        [Description("Free non-shiftable series draw data.")]
        FreeNonShiftableSeriesDrawDataOfAxis = 0x40000,
        [Description("Free annotation bound to this axis.")]
        DirtyDrawData = 0x80000,
        [Description("Update LegendBox as some related property has changed.")]
        UpdateLegendBox = 0x100000,
        /// <summary>
        /// This flag holds bit 21, the highest in use. A further flag would be 0x400000, which
        /// still fits below the sign bit of int and in the uint flags parameter.
        /// </summary>
        [Description("View3D rotation or zoom has changed.")]
        View3DRotationAndOrZoomChanged = 0x200000,
    }

    /// <summary>
    /// Clip direction.
    /// </summary>
    [Description("Clip direction.")]
    public enum ClipDirection
    {
        /// <summary>
        /// None is 0, so clipping is off until X or Y is chosen.
        /// </summary>
        [Description("None. Don't clip, disabled.")]
        None,
        [Description("Clip in X direction.")]
        X,
        [Description("Clip in Y direction.")]
        Y,
    }

    /// <summary>
    /// Selection of different color themes.
    /// </summary>
    public enum ColorTheme
    {
        /// <summary>
        /// Several names also appear in DynamicBackgroundImage, but with different numbers: Magma
        /// is 4 here and 2 there, and TurquoiseHexagon is 3 here and 7 there. Convert between the
        /// two enums by name, never by cast. Dark is 0 and so the default theme.
        /// </summary>
        Dark,
        LightGray,
        SkyBlue,
        TurquoiseHexagon,
        Magma,
        Auroras,
        BrushedMetal,
        RedCarbon,
        Paper,
        WorldCyberSpace,
        CustomDynamicTheme,
    }

    /// <summary>
    /// None (0), FastColorZones (1) and FastPalettedZones (2) match ContourLineTypeXY. After those,
    /// the 3D enum splits line types by Y field and Value field (3 to 6), whereas the XY enum has
    /// only ColorLine 3 and PalettedLine 4. A cast from XY to 3D therefore lands on the ByY
    /// variants.
    /// </summary>
    [Description("The contour line type for Surface series, 3D.")]
    public enum ContourLineType3D
    {
        [Description("No contour line.")]
        None,
        [Description("Performance optimized thin vertical zones based on Y-field (height). All lines use same color.")]
        FastColorZones,
        [Description("Performance optimized thin zone at palette step edge based on Y-field (height in the 3D Surface series data point), various colors set by the palette.")]
        FastPalettedZones,
        [Description("The contour lines is calculated based on Y-field (height in the 3D Surface series data point). Single color.")]
        ColorLineByY,
        [Description("The contour lines are calculated based on Y-field (height in the 3D Surface series data point). Various colors set by the palette.")]
        PalettedLineByY,
        [Description("The contour lines are calculated based on Value-field (in the 3D Surface series data point). Single color.")]
        ColorLineByValue,
        [Description("The contour lines are calculated based on Value-field (in the 3D Surface series data point). Various colors set by the palette.")]
        PalettedLineByValue,
    }

    /// <summary>
    /// Contour line type.
    /// </summary>
    [Description("The contour line type for Intensity/Color map series, 2D.")]
    public enum ContourLineTypeXY
    {
        [Description("No contour line.")]
        None,
        [Description("Performance optimized thin vertical zones based on intensityValue (height). All lines use same color.")]
        FastColorZones,
        [Description("Performance optimized thin zone at palette step edge based on intensityValue (height), various colors set by the palette.")]
        FastPalettedZones,
        [Description("The contour lines are made with actual lines. Single color.")]
        ColorLine,
        [Description("The contour lines are made with actual lines. Various colors set by the palette.")]
        PalettedLine,
    }

    /// <summary>
    /// Coordinate postfix.
    /// </summary>
    public enum CoordPostfix
    {
        /// <summary>
        /// N, E, S, W are 0 to 3, in clockwise compass order.
        /// </summary>
        [Description("North.")]
        N,
        [Description("East.")]
        E,
        [Description("South.")]
        S,
        [Description("West.")]
        W,
    }

    /// <summary>
    /// Coordinate system selector.
    /// </summary>
    [Description("Coordinate system selector.")]
    public enum CoordinateSystem
    {
        /// <summary>
        /// ScreenCoordinates is 0 and so the default. CoordinateSystem3DPie repeats the first two
        /// values and has no AxisValues.
        /// </summary>
        [Description("Use screen coordinates.")]
        ScreenCoordinates,
        [Description("Use relative screen coordinates to target.")]
        RelativeCoordinatesToTarget,
        [Description("Use axis values.")]
        AxisValues,
    }

    /// <summary>
    /// Coordinate system selector for 3DPie.
    /// </summary>
    [Description("Coordinate system selector for 3DPie.")]
    public enum CoordinateSystem3DPie
    {
        [Description("Use screen coordinates.")]
        ScreenCoordinates,
        [Description("Use relative screen coordinates to target.")]
        RelativeCoordinatesToTarget,
    }

    /// <summary>
    /// Culling 3D triangles.
    /// </summary>
    [Description("Culling of 3D triangles.")]
    public enum Cull
    {
        /// <summary>
        /// Numbering starts at 1, so the zero value, which an unset field holds, is not a named
        /// culling mode. None is 1.
        /// </summary>
        [Description("No culling, render all triangles regardless of their facing.")]
        None = 1,
        [Description("Cull clockwise defined triangles.")]
        Clockwise = 2,
        [Description("Cull counterclockwise defined triangles")]
        CounterClockwise = 3,
    }

    /// <summary>
    /// Cursor styles.
    /// </summary>
    [Description("Cursor styles.")]
    public enum CursorStyle
    {
        /// <summary>
        /// VerticalNoTracking is 0, so an unset cursor style does not track series values.
        /// </summary>
        [Description("Vertical cursor. No series values tracking.")]
        VerticalNoTracking,
        [Description("Hair cross vertical cursor. Resolves values from series and draws horizontal line at the section of cursor and series.")]
        HairCrossTracking,
        [Description("Point tracking. Resolves values from series and draws a point with selected style at the section of cursor and series.")]
        PointTracking,
    }

    /// <summary>
    /// Tick and grid line style.
    /// </summary>
    public enum CustomTickStyle
    {
        /// <summary>
        /// TickAndGrid is 0, so an unset style draws both the tick and the grid line.
        /// </summary>
        [Description("Tick and grid line.")]
        TickAndGrid,
        [Description("Tick only.")]
        Tick,
        [Description("Grid line only.")]
        Grid,
    }

    /// <summary>
    /// DX Feature level.
    /// </summary>
    [Description("DX Feature level.")]
    public enum DXFeatureLevel
    {
        /// <summary>
        /// The values grow with the version number, so comparisons such as level &gt;= DX_10_0
        /// order feature levels. Unknown is 0 and sorts below every named level.
        /// </summary>
        Unknown = 0,
        DX_9_1 = 0x9100,
        DX_9_2 = 0x9200,
        DX_9_3 = 0x9300,
        DX_10_0 = 0xA000,
        DX_10_1 = 0xA100,
        DX_11_0 = 0xB000,
    }

    /// <summary>
    /// Specifies the RenderingEngine device type.
    /// </summary>
    [Flags]
    public enum DeviceTypeFlags
    {
        /// <summary>
        /// DX9 | DX11 is 3, which has no member of its own; with [Flags], ToString prints it as
        /// "DX9, DX11". Because None is 0, HasFlag(None) is true for every value.
        /// </summary>
        None = 0,
        DX9 = 1,
        DX11 = 2,
    }

    /// <summary>
    /// Directions.
    /// </summary>
    [Description("Directions.")]
    public enum Direction
    {
        [Description("None.")]
        None,
        [Description("Right.")]
        Right,
        [Description("Up.")]
        Up,
        [Description("Left.")]
        Left,
        [Description("Down.")]
        Down,
        /// <summary>
        /// Vertical (5) and Horizontal (6) are ordinary sequential values, not bit combinations.
        /// For example, Up | Down is 2 | 4 = 6, which is Horizontal, so OR-ing directions does not
        /// produce a meaningful result.
        /// </summary>
        [Description("Vertical (right).")]
        Vertical,
        [Description("Horizontal (down).")]
        Horizontal,
    }

    /// <summary>
    /// Double click operation.
    /// </summary>
    [Description("Double click zoom/pan operation.")]
    public enum DoubleClickAction3D
    {
        /// <summary>
        /// Off is 0, so double-click zooming is disabled until it is set.
        /// </summary>
        [Description("Disabled.")]
        Off,
        [Description("Zoom to fit all data and LabelsArea (the graph) to area limited by margins and ZoomPadding.")]
        ZoomToDataAndLabelsArea,
    }

    /// <summary>
    /// Enhanced anti-aliasing.
    /// </summary>
    [Description("Enhanced anti-aliasing. Anti-aliasing is made in GPU shader.")]
    public enum EnhancedAntiAliasing
    {
        /// <summary>
        /// On is 0, so an unset value means enhanced anti-aliasing is used.
        /// </summary>
        [Description("Use enhanced anti-aliasing.  ")]
        On,
        [Description("Use only if anti-aliasing is not supported in hardware.")]
        IfNotSupportedByHardware,
        [Description("Don't use enhanced anti-aliasing. Anti-aliasing in hardware is used, if it's supported and enabled in object's settings.")]
        Off,
    }

    /// <summary>
    /// Event marker symbol.
    /// </summary>
    [Description("Event marker symbol.")]
    public enum EventMarkerSymbol
    {
        /// <summary>
        /// Flag is 0 and so the default marker symbol.
        /// </summary>
        [Description("Flag symbol.")]
        Flag,
        [Description("Flag with a lightning on it.")]
        FlagLightning,
        [Description("Rectangle.")]
        Rectangle,
        [Description("Circle (or oval).")]
        Circle,
        [Description("Triangle.")]
        Triangle,
    }

    /// <summary>
    /// Fill layout.
    /// </summary>
    [Description("Fill layout.")]
    public enum FillLayout
    {
        /// <summary>
        /// Stretch is 0 and Tile is 1 here, whereas BitmapFillLayout numbers them 1 and 2. The two
        /// enums cannot be cast into each other.
        /// </summary>
        [Description("Stretch layout. Image is stretched to rectangle draw area.")]
        Stretch,
        [Description("Tile. Use also tile count properties.")]
        Tile,
    }

    /// <summary>
    /// Fonts rendering quality.
    /// </summary>
    [Description("Fonts rendering quality.")]
    public enum FontsRenderingQuality
    {
        /// <summary>
        /// Values rise with quality from Low (0) to High (2), and the default is the fastest,
        /// non-anti-aliased setting.
        /// </summary>
        [Description("No anti-aliasing, best performance.")]
        Low,
        [Description("Anti-aliased fonts.")]
        Mid,
        [Description("Best anti-aliasing, lowest performance.")]
        High,
    }

    /// <summary>
    /// GPU preference. Is only applicable with D11 device.
    /// </summary>
    [Description("GPU preference. Is only applicable with D11 device.")]
    public enum GPUPreference
    {
        /// <summary>
        /// SystemSetting is 0, so by default the choice of GPU is not overridden.
        /// </summary>
        [Description("Use default GPU.")]
        SystemSetting,
        [Description("Try to select high performance GPU.")]
        PreferHighPerformanceGraphics,
        [Description("Try to select GPU at CPU/Motherboard, which usually uses less power than separate GPU.")]
        PreferLowPowerGraphics,
    }

    /// <summary>
    /// Gradient fill type.
    /// </summary>
    [Description("Gradient fill type.")]
    public enum GradientFill
    {
        /// <summary>
        /// Solid (0) and Linear (1) match GradientFillPoint. Value 2, however, is Radial here and
        /// Edge there, and the Edge description matches RadialStretched (3) here.
        /// </summary>
        [Description("Solid fill, no gradient.")]
        Solid,
        [Description("Linear gradient.")]
        Linear,
        [Description("Gradient is shaded towards circle edges.")]
        Radial,
        [Description("Gradient is shaded towards area edges like ellipse.")]
        RadialStretched,
        [Description("Gradient is shaded from color1 to color2 and back to color1..")]
        Cylindrical,
    }

    /// <summary>
    /// Gradient fill type.
    /// </summary>
    [Description("Gradient fill type.")]
    public enum GradientFillPoint
    {
        [Description("Solid fill, no gradient.")]
        Solid,
        [Description("Linear gradient.")]
        Linear,
        [Description("Gradient is shaded towards area edges like ellipse.")]
        Edge,
    }

    /// <summary>
    /// Source axis for wall grid.
    /// </summary>
    [Description("Grid source axis for wall.")]
    public enum GridAxis
    {
        /// <summary>
        /// None is 0 here, which shifts Primary to 1 and Secondary to 2. In Axis3DBinding, Primary
        /// is 0 and Secondary 1.
        /// </summary>
        [Description("No grid.")]
        None,
        [Description("Primary axis.")]
        Primary,
        [Description("Secondary axis.")]
        Secondary,
    }

    /// <summary>
    /// Both equals Custom | Normal (0x1 | 0x2 = 0x3) and so covers both sources. A test such as
    /// (source &amp; Custom) != 0 holds for Custom and for Both. No member is 0, so
    /// default(GridLineSource) is unnamed and its ToString gives "0".
    /// </summary>
    [Flags]
    public enum GridLineSource
    {
        [Description("Rendering both custom and normal items.")]
        Both = 0x3,
        [Description("Custom items are rendered.")]
        Custom = 0x1,
        [Description("Normal items are rendered.")]
        Normal = 0x2,
    }

    /// <summary>
    /// How SmithGrid work.
    /// </summary>
    public enum GridTypeSmith
    {
        /// <summary>
        /// Distance is 0 and so the default. Members have no Description attributes.
        /// </summary>
        Distance,
        DivCount,
    }

    /// <summary>
    /// Grid visibility order
    /// </summary>
    [Description("Grid visibility order")]
    public enum GridVisibilityOrder
    {
        /// <summary>
        /// BehindSeries is 0, so grid lines are drawn behind series by default.
        /// </summary>
        [Description("Grid lines behind series.")]
        BehindSeries,
        [Description("Grid lines in front of series.")]
        FrontOfSeries,
    }

    /// <summary>
    /// User-over highlighting
    /// </summary>
    [Description("User-over highlighting")]
    public enum Highlight
    {
        /// <summary>
        /// None is 0, so highlighting is off unless chosen.
        /// </summary>
        [Description("No highlight.")]
        None,
        [Description("Highlight with brighter color, and possibly thicker object.")]
        Simple,
        [Description("Highlight with blinking color, and possibly thicker object.")]
        Blink,
    }

    /// <summary>
    /// Reason/source for highlighting event. 
    /// </summary>
    [Description("Reason/source for highlighting event. ")]
    public enum HighlightStateSource
    {
        /// <summary>
        /// Hover is 0 and so the default source. Members have no Description attributes.
        /// </summary>
        Hover,
        LegendBox,
        UserSet,
    }

    /// <summary>
    /// Handler for highlighted state changes.
    /// </summary>
    public delegate void HighlightedStateEventHandler(object sender, HighlightedStateEventArgs e);

    /// <summary>
    /// Horizontal scrollbar alignment.
    /// </summary>
    [Description("Horizontal scroll bar alignment.")]
    public enum HorizontalScrollBarAlignment
    {
        /// <summary>
        /// None is 0, so an unset scrollbar has no alignment.
        /// </summary>
        [Description("No alignment.")]
        None,
        [Description("Scrollbar is horizontally aligned below the graph area.")]
        BelowGraph,
        [Description("Scrollbar is horizontally aligned to the center of the graph area.")]
        GraphCenter,
        [Description("Scrollbar is horizontally aligned above the graph area.")]
        AboveGraph,
    }

    /// <summary>
    /// Node in the chart object tree.
    /// </summary>
    internal interface IChartNodeInt
    {
        /// <summary>
        /// The interface is internal, so only this assembly can implement or reference it.
        /// Following Parent from node to node walks up toward the root of the chart object tree.
        /// </summary>
        IChartNodeInt Parent { get; }

        /// <summary>
        /// Chart gives direct access to the owning chart object without walking the Parent chain.
        /// </summary>
        LightningChart Chart { get; }

        /// <summary>
        /// flags is a uint, so a ChildPropertyChangedFlags value has to be cast explicitly, for
        /// example (uint)(ChildPropertyChangedFlags.FreeSeriesDrawData |
        /// ChildPropertyChangedFlags.UpdateLegendBox). A value-type newValue is boxed when passed
        /// as object.
        /// </summary>
        void ChildPropertyChanged(object sender, object newValue, uint flags, string propertyName);

        /// <summary>
        /// Takes another tree node and answers whether this node lies beneath it in the tree.
        /// </summary>
        bool IsDescendantOf(IChartNodeInt node);
    }
}
