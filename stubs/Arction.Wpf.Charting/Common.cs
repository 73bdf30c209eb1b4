// Stand-in for the LightningChart WPF library's shared types (Arction.Wpf.Charting): points, fills, styles, fonts
// and enums, as the callers use them. Plain data; nothing is drawn.
using System.Windows;
using System.Windows.Media;

namespace Arction.Wpf.Charting
{
    public class PointDoubleXY
    {
        public PointDoubleXY() { }
        public PointDoubleXY(double x, double y) { X = x; Y = y; }
        public double X { get; set; }
        public double Y { get; set; }
    }

    public struct PointDouble3D
    {
        public PointDouble3D(double x, double y, double z) { X = x; Y = y; Z = z; }
        public double X { get; set; }
        public double Y { get; set; }
        public double Z { get; set; }
    }

    public class PointDoubleXYZ
    {
        public PointDoubleXYZ() { }
        public PointDoubleXYZ(double x, double y, double z) { X = x; Y = y; Z = z; }
        public double X { get; set; }
        public double Y { get; set; }
        public double Z { get; set; }
        public void SetValues(double x, double y, double z) { X = x; Y = y; Z = z; }
    }

    public class PointIntXY
    {
        public PointIntXY() { }
        public PointIntXY(int x, int y) { X = x; Y = y; }
        public int X { get; set; }
        public int Y { get; set; }
        public void SetValues(int x, int y) { X = x; Y = y; }
    }

    public struct SeriesPoint
    {
        public SeriesPoint(double x, double y) { X = x; Y = y; }
        public double X { get; set; }
        public double Y { get; set; }
    }

    public struct AreaSeriesPoint
    {
        public AreaSeriesPoint(double x, double y) { X = x; Y = y; }
        public double X { get; set; }
        public double Y { get; set; }
    }

    public struct SeriesPoint3D
    {
        public SeriesPoint3D(double x, double y, double z, Color color, float sizeFactor = 1f, object tag = null)
        {
            X = x; Y = y; Z = z; Color = color; _sizeFactor = sizeFactor; Tag = tag;
        }
        public SeriesPoint3D(double x, double y, double z) : this(x, y, z, Colors.White) { }
        public double X { get; set; }
        public double Y { get; set; }
        public double Z { get; set; }
        public Color Color { get; set; }
        /// <summary>
        /// The size factor sits in a private field, so it can be set only through the constructor
        /// and never read. LightningChart's SeriesPoint3D exposes it as SizeFactor.
        /// </summary>
        private readonly float _sizeFactor;
        public object Tag { get; set; }
    }

    public class WpfFont
    {
        /// <summary>
        /// The family is kept but cannot be read back here, because no Family property is exposed,
        /// unlike LightningChart's WpfFont.
        /// </summary>
        public WpfFont(double size) : this("Segoe UI", size) { }
        public WpfFont(string family, double size, bool bold = false, bool italic = false)
        {
            _family = family; Size = size; Bold = bold; Italic = italic;
        }
        private readonly string _family;
        public double Size { get; set; }
        public bool Bold { get; set; }
        public bool Italic { get; set; }
    }

    /// <summary>A filled area: background, band, area series.</summary>
    public class Fill
    {
        public Color Color { get; set; }
        public Color GradientColor { get; set; }
        public GradientFill GradientFill { get; set; }
        public double GradientDirection { get; set; }
        public RectFillStyle Style { get; set; }
    }

    public class LineStyle
    {
        public Color Color { get; set; } = Colors.White;
        public double Width { get; set; } = 1;
        public LinePattern Pattern { get; set; }
        public LineAntialias AntiAliasing { get; set; }
    }

    public class PointShapeStyle
    {
        public Shape Shape { get; set; }
        public Color Color1 { get; set; }
        public Color Color2 { get; set; }
        public Color BorderColor { get; set; }
        public double Width { get; set; }
        public double Height { get; set; }
        public double Angle { get; set; }
        public double BorderWidth { get; set; }
        public GradientFillPoint GradientFill { get; set; }
        public System.Windows.Media.Imaging.BitmapSource BitmapImage { get; set; }
        public int BitmapAlphaLevel { get; set; }
        public Color BitmapImageTintColor { get; set; }
    }

    public static class ColorExtensions
    {
        public static System.Drawing.Color ToWinFormsColor(this Color color) => System.Drawing.Color.FromArgb(color.A, color.R, color.G, color.B);
        public static Color ToPublicColor(this System.Drawing.Color color) => Color.FromArgb(color.A, color.R, color.G, color.B);
    }

    /// <summary>
    /// Many of these enums list only some of LightningChart's members, and their numeric values
    /// need not match the library's. A number stored or cast from one therefore carries no meaning
    /// in the other.
    /// </summary>
    public enum ActiveView { ViewXY, View3D, ViewPie3D }
    public enum Alignment { Near, Center, Far }
    public enum AlignmentHorizontal { Left, Center, Right }
    public enum AlignmentInSegmentGap { Near }
    public enum AlignmentVertical { Top, Bottom }
    public enum AnnotationStyle { None, Arrow, BackgroundOnly, LabelOnlyBoxCallout, RightArrow, RoundedRectangle }
    public enum AnnotationTargetCoordinates { AxisValues }
    public enum ArrowStyle { None }
    public enum Axis3DBinding { Primary }
    public enum AxisBinding { X, XAxis, Both, Edges }
    public enum AxisValueType { Number, DateTime }
    public enum AxisWheelAction { DoScaling, Pan }
    public enum BarsGrouping { ByIndexFitWidth, Grouped }
    public enum BarsOrientation { Horizontal }
    public enum BarsTitleHorizontalAlign { Outer }
    public enum BarsTitleVerticalAlign { Middle }
    public enum BitmapSmoothing { Antialiasing }
    public enum ChartEventMarkerVerticalPosition { Top, Bottom, Custom }
    public enum ChartMessageType { Message }
    public enum ChartTitleAlignment { Center, CenterTop, LeftTop, TopRight, Right, LowerSide }
    public enum ColorTheme { LightGray }
    public enum ContourLineType3D { None }
    public enum CoordinateSystem { AxisValues, Graph, RelativeCoordinatesToTarget, XAxisValue_YAxisValue }
    public enum GPUPreference { DoNotScaleCharts }
    public enum GradientFill { Solid, Linear, Cylindrical }
    public enum GradientFillPoint { None, NoGradient, Solid }
    public enum Highlight { None, Off, Simple, Color, Bold, Tint }
    public enum LegendBoxCategorization { Dynamic, Series }
    public enum LegendBoxLayout { Flexible, Horizontal, Vertical }
    public enum LegendBoxPosition { TopRight }
    public enum LegendBoxPositionXY { TopRight, RightTop, RightBottom }
    public enum LightingScheme { None, Standard, MoreColors, ReducedAmbientHorizontal }
    public enum LineAntialias { None }
    /// <summary>
    /// No member is named here, so a LinePattern is only ever a number, 0 by default.
    /// LightningChart names its patterns.
    /// </summary>
    public enum LinePattern : ushort { }
    public enum LineSeriesSolveStatus { Success, NoData }
    public enum MeshModelRenderingOrder { AlphaDependent, LRTB, TransparenciesLast, Model_Wireframe }
    public enum OrientationModes { RotationsOnly }
    public enum PaletteType { Steps, Gradient }
    public enum PanDirection { Both, Vertical, X }
    public enum PixelFormat { Format32bppArgb }
    public enum PointShape3D { Box, Sphere }
    public enum PointsRenderOptimization { Quality, Level2 }
    public enum ProjectionType { Orthographic, LegacyOrthographic }
    public enum RectFillStyle { None, Color, ColorOnly, Gradient }
    public enum RectangleZoomMode { None }
    public enum RendererDeviceType { Cpu }
    public enum RightToLeftZoomActionXY { None, RevertAxisRanges, ZoomOut }
    public enum SampleFormat { DoubleArray, SingleFloat }
    public enum SeriesEventMarkerHorizontalPosition { Center }
    public enum SeriesEventMarkerVerticalPosition { Center }
    public enum SeriesMarkerPointShape { Ellipse, LeftBrace, Vertical }
    public enum Shape { Circle, LineX, Quadrilateral, RoundWithBorder, Star5, Triangle, VerticalDoubleArrow }
    public enum SurfaceLegendBoxTitlePosition { Left }
    public enum SurfaceWireframeType3D { None }
    public enum TextShadowStyle { Glow, Smooth, Thick }
    public enum UserInteractiveDeviceButtonAction { None, Disabled }
    public enum WheelZooming { Off, None, Horizontal, Vertical, X }
    public enum XAxisAutoPlacement { AllBottom, BottomOfAllViewportYAxes }
    public enum XAxisScrollMode { None, Sweeping, Strip, ScrollingWindowFollow }
    public enum XAxisTitleAlignmentHorizontal { Right }
    public enum XYAxisGridStrips { VerticalAxisGridStrips }
    public enum YAxesLayout { AlwaysVisible, Layered, Stacked }
    public enum YAxisAutoPlacement { AllLeft, LeftOfAllViewportXAxes, NonSegmented, Segmented }
}
