/*
 * Supplies the chart's default palette as static colors: single colors for data cursors, axes,
 * legend, titles, backgrounds, bars, walls, annotations and scroll bar parts, plus 16-entry series
 * palettes for general and black backgrounds. Most colors come in pairs, a public field with a Wpf
 * suffix and an internal field without it, each holding its own struct value, so reassigning one
 * never changes the other. Outside the class, the series palettes are reachable only through
 * getters that hand out the backing arrays. Scroll bar colors start as ColorRD values and are
 * copied channel by channel into WPF Color fields, which depends on C# running static field
 * initializers in textual order.
 */
using System.ComponentModel;
using System.Windows.Media;
using Arction.RenderingDefinitions;

namespace Arction.Wpf.ChartingMVVM
{

    /// <summary>
    /// Declared static, so it cannot be instantiated and every member is read through the type
    /// name. The DescriptionAttribute is only metadata for designers and tooling and changes no
    /// value.
    /// </summary>
    [Description("Default colors.")]
    public static class DefaultColors
    {
        #region Default color theme

        /// <summary>
        /// Default color theme
        /// </summary>
        public const ColorTheme DefaultColorTheme = ColorTheme.Dark;

        #endregion

        #region Functional colors

        #region DataCursor

        /// <summary>
        /// The public DataCursor *Wpf fields further down are initialized from these internal
        /// fields. They must stay below them, because C# runs static initializers in textual order
        /// and a copy placed above would read default(Color).
        /// </summary>
        internal static Color DataCursorBorder = Colors.White;

        /// <summary>
        /// An alpha of 150 out of 255 leaves the orange about 59% opaque (150 / 255 ≈ 0.59), while
        /// the named color's R, G and B channels are kept exactly.
        /// </summary>
        internal static Color DataCursorTableBorder = Color.FromArgb(150, Colors.Orange.R, Colors.Orange.G, Colors.Orange.B);

        /// <summary>
        /// Shares the table border's alpha of 150, so the two colors differ in hue only. No public
        /// Wpf copy of this value exists in the class.
        /// </summary>
        internal static Color DataCursorTableBorderHighlight = Color.FromArgb(150, Colors.Yellow.R, Colors.Yellow.G, Colors.Yellow.B);

        /// <summary>
        /// Neutral dark gray, with all three channels at 70, at alpha 200 (200 / 255 ≈ 78%). Only
        /// the alpha lets what lies behind show through.
        /// </summary>
        internal static Color DataCursorTableBack = Color.FromArgb(200, 70, 70, 70);

        /// <summary>
        /// Light gray's RGB with alpha forced to 200. Building it through FromArgb rather than
        /// using Colors.LightGray directly is what introduces the transparency.
        /// </summary>
        internal static Color DataCursorFill1 = Color.FromArgb(200, Colors.LightGray.R, Colors.LightGray.G, Colors.LightGray.B);

        /// <summary>
        /// Fill2 and Fill3 use named colors as they are, so unlike Fill1 they are fully opaque.
        /// </summary>
        internal static Color DataCursorFill2 = Colors.Green;

        /// <summary>
        /// The same turquoise as DataCursorLabelFill1 below, but at full alpha instead of 200.
        /// </summary>
        internal static Color DataCursorFill3 = Colors.MediumTurquoise;

        /// <summary>
        /// Turquoise at alpha 200 (≈78%), the translucent counterpart of DataCursorFill3.
        /// </summary>
        internal static Color DataCursorLabelFill1 = Color.FromArgb(200, Colors.MediumTurquoise.R, Colors.MediumTurquoise.G, Colors.MediumTurquoise.B);

        /// <summary>
        /// All four channels are at 255, giving fully opaque white written numerically. Like the
        /// highlight border, it has no public Wpf copy here.
        /// </summary>
        internal static Color DataCursorText = Color.FromArgb(255, 255, 255, 255);

        /// <summary>
        /// Copies the internal value once, at type initialization. Color is a struct, so a later
        /// write to DataCursorBorder leaves this field at white, and a write here leaves the
        /// internal field unchanged.
        /// </summary>
        public static Color DataCursorBorderWpf = DataCursorBorder;

        /// <summary>
        /// A snapshot of the 150-alpha orange above; neither field follows later writes to the
        /// other.
        /// </summary>
        public static Color DataCursorTableBorderWpf = DataCursorTableBorder;

        /// <summary>
        /// Holds the 70-gray at alpha 200 as it was when the type initialized.
        /// </summary>
        public static Color DataCursorTableBackWpf = DataCursorTableBack;

        /// <summary>
        /// Carries Fill1's alpha of 200 along with its light gray channels.
        /// </summary>
        public static Color DataCursorFill1Wpf = DataCursorFill1;

        /// <summary>
        /// Opaque green, copied from the internal field.
        /// </summary>
        public static Color DataCursorFill2Wpf = DataCursorFill2;

        /// <summary>
        /// Opaque turquoise, copied from the internal field.
        /// </summary>
        public static Color DataCursorFill3Wpf = DataCursorFill3;

        /// <summary>
        /// Translucent turquoise at alpha 200, copied from DataCursorLabelFill1.
        /// </summary>
        public static Color DataCursorLabelFill1Wpf = DataCursorLabelFill1;

        #endregion

        #region Series

        /// <summary>
        /// Default colors
        /// </summary>
        [Description("Default colors")]
        public static Color[] SeriesWpf
        {
            // Returns the backing array itself, not a copy, so writing an element changes the
            // palette for every later reader of SeriesWpf. Valid indices are 0 through 15.
            get { return DefaultSeries; }
        }
        internal static Color[] Series
        {
            // Backed by a separate array with identical entries, so edits made through SeriesWpf
            // do not reach this palette, and edits here do not reach that one.
            get { return DefaultSeriesInternal; }
        }

        #endregion

        #region SeriesForBlack

        /// <summary>
        /// Default series colors against black background
        /// </summary>
        [Description("Default series colors against black background")]
        public static Color[] SeriesForBlackBackgroundWpf
        {
            // Works like SeriesWpf and returns its array directly. This palette differs from the
            // default one only in its first three entries.
            get { return DefaultSeriesBlackBackground; }
        }

        /// <summary>
        /// Default series colors against black background
        /// </summary>
        [Description("Default series colors against black background")]
        internal static Color[] SeriesForBlackBackground
        {
            // The internal twin, backed by its own array, so it stays independent of element
            // writes made through SeriesForBlackBackgroundWpf.
            get { return DefaultSeriesBlackBackgroundInternal; }
        }

        #endregion

        #region WPF

        /// <summary>
        /// Wpf Definition BlinkGradientStart.
        /// </summary>
        [Description("Blink gradient color 1")]
        public static Color BlinkGradientStartWpf = Colors.White;

        /// <summary>
        /// From here on, each public *Wpf color has an internal twin declared next to it with its
        /// own initializer, usually the same value. The two are not linked, so changing a default
        /// means editing both.
        /// </summary>
        internal static Color BlinkGradientStart = Colors.White;

        /// <summary>
        /// Wpf Definition BlinkGradientStop.
        /// </summary>
        [Description("Blink gradient color 2")]
        public static Color BlinkGradientStopWpf = Colors.Black;

        /// <summary>
        /// Black, the opposite end from the white start color.
        /// </summary>
        internal static Color BlinkGradientStop = Colors.Black;

        /// <summary>
        /// Wpf Definition SimpleHighlightGradient.
        /// </summary>
        [Description("Gradient when blinking is not used, on mouse over.")]
        public static Color SimpleHighlightGradientWpf = Colors.White;

        /// <summary>
        /// The same white as BlinkGradientStart; per its description, this color applies on mouse
        /// over when blinking is not used.
        /// </summary>
        internal static Color SimpleHighlightGradient = Colors.White;

        /// <summary>
        /// Wpf Definition ErrorBars.
        /// </summary>
        [Description("Error bars color")]
        public static Color ErrorBarsWpf = Color.FromArgb(200, Colors.Silver.R, Colors.Silver.G, Colors.Silver.B);

        /// <summary>
        /// Differs from ErrorBarsWpf: this internal value keeps Silver at full alpha, while the
        /// public one uses alpha 200 (≈78%). The field a caller reads therefore changes the
        /// opacity.
        /// </summary>
        internal static Color ErrorBars = Colors.Silver;

        /// <summary>
        /// Wpf Definition XAxis.
        /// </summary>
        [Description("X axis color")]
        public static Color XAxisWpf = Colors.Sienna;

        /// <summary>
        /// The X axis uses Sienna and the Y axis DarkOrange, and the nib colors below reuse these
        /// two hues.
        /// </summary>
        internal static Color XAxis = Colors.Sienna;

        /// <summary>
        /// Wpf Definition YAxis.
        /// </summary>
        [Description("Y axis color")]
        public static Color YAxisWpf = Colors.DarkOrange;

        /// <summary>
        /// DarkOrange, the same hue that AxisNibs2D uses.
        /// </summary>
        internal static Color YAxis = Colors.DarkOrange;

        /// <summary>
        /// Wpf Definition AxisNibs2D.
        /// </summary>
        [Description("Axis scale nibs color, 2D")]
        public static Color AxisNibs2DWpf = Colors.DarkOrange;

        /// <summary>
        /// The 2D nibs share the Y axis DarkOrange, while the 3D nibs below use the X axis Sienna.
        /// </summary>
        internal static Color AxisNibs2D = Colors.DarkOrange;

        /// <summary>
        /// Wpf Definition AxisNibs3D.
        /// </summary>
        [Description("Axis scale nibs color, 3D")]
        public static Color AxisNibs3DWpf = Colors.Sienna;

        /// <summary>
        /// Sienna, matching XAxis and PolarAxis.
        /// </summary>
        internal static Color AxisNibs3D = Colors.Sienna;

        /// <summary>
        /// Wpf Definition AxisUnits.
        /// </summary>
        [Description("Axis units color")]
        public static Color AxisUnitsWpf = Colors.Moccasin;

        /// <summary>
        /// Opaque Moccasin; the polar axis units use white instead.
        /// </summary>
        internal static Color AxisUnits = Colors.Moccasin;

        /// <summary>
        /// Wpf Definition AxisMajorDivTick3D.
        /// </summary>
        [Description("Axis major div tick 3D ")]
        public static Color AxisMajorDivTick3DWpf = Color.FromArgb(200, 0, 0, 0);

        /// <summary>
        /// Black at alpha 200. The 2D major tick color further down is white at the same alpha.
        /// </summary>
        internal static Color AxisMajorDivTick3D = Color.FromArgb(200, 0, 0, 0);

        /// <summary>
        /// Wpf Definition AxisTitle.
        /// </summary>
        [Description("Axis title color")]
        public static Color AxisTitleWpf = Colors.Orange;

        /// <summary>
        /// Opaque orange; its shadow below is black at alpha 120.
        /// </summary>
        internal static Color AxisTitle = Colors.Orange;

        /// <summary>
        /// Wpf Definition PolarAxis.
        /// </summary>
        [Description("Polar units color")]
        public static Color PolarAxisWpf = Colors.Sienna;

        /// <summary>
        /// The polar axis repeats the X axis Sienna, while its units use white rather than the
        /// Moccasin of AxisUnits.
        /// </summary>
        internal static Color PolarAxis = Colors.Sienna;

        /// <summary>
        /// Wpf Definition PolarAxisUnits.
        /// </summary>
        [Description("Polar axis units color")]
        public static Color PolarAxisUnitsWpf = Colors.White;

        /// <summary>
        /// Opaque white, so polar unit labels are drawn without transparency.
        /// </summary>
        internal static Color PolarAxisUnits = Colors.White;

        /// <summary>
        /// Wpf Definition AxisTitleShadow.
        /// </summary>
        [Description("Axis title shadow color")]
        public static Color AxisTitleShadowWpf = Color.FromArgb(120, 0, 0, 0);

        /// <summary>
        /// Alpha 120 gives about 47% opacity (120 / 255 ≈ 0.47), lighter than the title shadow's
        /// 180.
        /// </summary>
        internal static Color AxisTitleShadow = Color.FromArgb(120, 0, 0, 0);

        /// <summary>
        /// Wpf Definition LegendBox.
        /// </summary>
        [Description("Legend box color")]
        public static Color LegendBoxWpf = Color.FromArgb(180, 40, 40, 40);

        /// <summary>
        /// Gray at 40 on each channel with alpha 180 (≈71%). Its gradient partner below is black at
        /// the same alpha, so the pair differs only in RGB.
        /// </summary>
        internal static Color LegendBox = Color.FromArgb(180, 40, 40, 40);

        /// <summary>
        /// Wpf Definition LegendBoxGradient.
        /// </summary>
        [Description("Legend box gradient color")]
        public static Color LegendBoxGradientWpf = Color.FromArgb(180, 0, 0, 0);

        /// <summary>
        /// Black at alpha 180, matching the legend box color's alpha.
        /// </summary>
        internal static Color LegendBoxGradient = Color.FromArgb(180, 0, 0, 0);

        /// <summary>
        /// Wpf Definition LegendBoxShadow.
        /// </summary>
        [Description("Legend box shadow color")]
        public static Color LegendBoxShadowWpf = Color.FromArgb(140, 0, 0, 0);

        /// <summary>
        /// Black at alpha 140 (≈55%), fainter than the legend box fill.
        /// </summary>
        internal static Color LegendBoxShadow = Color.FromArgb(140, 0, 0, 0);

        /// <summary>
        /// Wpf Definition LegendBoxCheckBox.
        /// </summary>
        [Description("Legend box checkbox border color")]
        public static Color LegendBoxCheckBoxWpf = Color.FromArgb(140, 255, 255, 255);

        /// <summary>
        /// White at alpha 140: the same alpha as the legend shadow, but with the opposite RGB.
        /// </summary>
        internal static Color LegendBoxCheckBox = Color.FromArgb(140, 255, 255, 255);

        /// <summary>
        /// Wpf Definition LegendBoxCheckMark.
        /// </summary>
        [Description("Legend box checkbox mark color")]
        public static Color LegendBoxCheckMarkWpf = Colors.Khaki;

        /// <summary>
        /// Opaque Khaki for the check mark, set apart from the translucent white checkbox border.
        /// </summary>
        internal static Color LegendBoxCheckMark = Colors.Khaki;

        /// <summary>
        /// Wpf Definition LegendBoxBorder.
        /// </summary>
        [Description("Legend box border color")]
        public static Color LegendBoxBorderWpf = Color.FromArgb(40, 255, 255, 255);

        /// <summary>
        /// White at alpha 40, about 16% opaque (40 / 255 ≈ 0.16), the faintest color in the legend
        /// group.
        /// </summary>
        internal static Color LegendBoxBorder = Color.FromArgb(40, 255, 255, 255);

        /// <summary>
        /// Wpf Definition LegendBoxText.
        /// </summary>
        [Description("Legend box text color")]
        public static Color LegendBoxTextWpf = Colors.White;

        /// <summary>
        /// Opaque white text.
        /// </summary>
        internal static Color LegendBoxText = Colors.White;

        /// <summary>
        /// Wpf Definition LegendBoxCategory.
        /// </summary>
        [Description("Legend box category text color")]
        public static Color LegendBoxCategoryWpf = Colors.White;

        /// <summary>
        /// The same opaque white as the legend text, so categories and items do not differ by color
        /// by default.
        /// </summary>
        internal static Color LegendBoxCategory = Colors.White;

        /// <summary>
        /// Wpf Definition ZoomRectangle.
        /// </summary>
        [Description("Zoom rectangle border color")]
        public static Color ZoomRectangleWpf = Color.FromArgb(200, 255, 255, 255);

        /// <summary>
        /// White at alpha 200, paired with a much fainter fill below.
        /// </summary>
        internal static Color ZoomRectangle = Color.FromArgb(200, 255, 255, 255);

        /// <summary>
        /// Wpf Definition ZoomRectangleFill.
        /// </summary>
        [Description("Zoom rectangle fill color")]
        public static Color ZoomRectangleFillWpf = Color.FromArgb(30, 255, 165, 0);

        /// <summary>
        /// Alpha 30 leaves the fill about 12% opaque (30 / 255 ≈ 0.12), so what lies beneath the
        /// rectangle stays visible.
        /// </summary>
        internal static Color ZoomRectangleFill = Color.FromArgb(30, 255, 165, 0);

        /// <summary>
        /// Wpf Definition Title.
        /// </summary>
        [Description("Title color")]
        public static Color TitleWpf = Colors.OrangeRed;

        /// <summary>
        /// Opaque OrangeRed for the chart title.
        /// </summary>
        internal static Color Title = Colors.OrangeRed;

        /// <summary>
        /// Wpf Definition TitleShadow.
        /// </summary>
        [Description("Title shadow color")]
        public static Color TitleShadowWpf = Color.FromArgb(180, 0, 0, 0);

        /// <summary>
        /// Black at alpha 180 (≈71%), denser than the axis title shadow's 120.
        /// </summary>
        internal static Color TitleShadow = Color.FromArgb(180, 0, 0, 0);

        /// <summary>
        /// Wpf Definition AxisLabels.
        /// </summary>
        [Description("Axis labels color")]
        public static Color AxisLabelsWpf = Colors.White;

        /// <summary>
        /// Opaque white axis labels.
        /// </summary>
        internal static Color AxisLabels = Colors.White;

        /// <summary>
        /// Wpf Definition Background.
        /// </summary>
        [Description("Background color")]
        public static Color BackgroundWpf = Colors.Gray;

        /// <summary>
        /// Gray background with a black gradient color below. The graph area has its own separate
        /// pair, GraphBackground and GraphBackgroundGradient.
        /// </summary>
        internal static Color Background = Colors.Gray;

        /// <summary>
        /// Wpf Definition BackgroundGradient.
        /// </summary>
        [Description("Background gradient color")]
        public static Color BackgroundGradientWpf = Colors.Black;

        /// <summary>
        /// Black, the second color of the outer background pair.
        /// </summary>
        internal static Color BackgroundGradient = Colors.Black;

        /// <summary>
        /// Wpf Definition GraphBorder.
        /// </summary>
        [Description("Graph border color")]
        public static Color GraphBorderWpf = Color.FromArgb(255, 128, 64, 0);

        /// <summary>
        /// Opaque, built from explicit channels rather than a named color.
        /// </summary>
        internal static Color GraphBorder = Color.FromArgb(255, 128, 64, 0);

        /// <summary>
        /// Wpf Definition GraphBackground.
        /// </summary>
        [Description("Graph background color")]
        public static Color GraphBackgroundWpf = Color.FromArgb(255, 64, 64, 64);

        /// <summary>
        /// Opaque dark gray with 64 on each channel, with black as its gradient partner below.
        /// </summary>
        internal static Color GraphBackground = Color.FromArgb(255, 64, 64, 64);

        /// <summary>
        /// Wpf Definition GraphBackgroundGradient.
        /// </summary>
        [Description("Graph background gradient color")]
        public static Color GraphBackgroundGradientWpf = Colors.Black;

        /// <summary>
        /// Black, matching the outer background's gradient color.
        /// </summary>
        internal static Color GraphBackgroundGradient = Colors.Black;

        /// <summary>
        /// Wpf Definition AxisMajorDivTick.
        /// </summary>
        [Description("Axis major division tick color")]
        public static Color AxisMajorDivTickWpf = Color.FromArgb(200, 255, 255, 255);

        /// <summary>
        /// White at alpha 200. The 3D major tick color above is black at the same alpha.
        /// </summary>
        internal static Color AxisMajorDivTick = Color.FromArgb(200, 255, 255, 255);

        /// <summary>
        /// Wpf Definition Bars.
        /// </summary>
        [Description("Bar series color.")]
        public static Color BarsWpf = Color.FromArgb(180, Colors.Orange.R, Colors.Orange.G, Colors.Orange.B);

        /// <summary>
        /// Orange's RGB at alpha 180 (≈71%). The gradient color below uses OrangeRed at the same
        /// alpha, so the pair differs only in hue.
        /// </summary>
        internal static Color Bars = Color.FromArgb(180, Colors.Orange.R, Colors.Orange.G, Colors.Orange.B);

        /// <summary>
        /// Wpf Definition BarsGradient.
        /// </summary>
        [Description("Bar series gradient color")]
        public static Color BarsGradientWpf = Color.FromArgb(180, Colors.OrangeRed.R, Colors.OrangeRed.G, Colors.OrangeRed.B);

        /// <summary>
        /// OrangeRed at alpha 180, built the same way as Bars.
        /// </summary>
        internal static Color BarsGradient = Color.FromArgb(180, Colors.OrangeRed.R, Colors.OrangeRed.G, Colors.OrangeRed.B);

        /// <summary>
        /// Wpf Definition Walls.
        /// </summary>
        [Description("Walls color")]
        public static Color WallsWpf = Colors.White;

        /// <summary>
        /// Opaque white walls.
        /// </summary>
        internal static Color Walls = Colors.White;

        /// <summary>
        /// Wpf Definition WallGridStrip1.
        /// </summary>
        [Description("Wall grid strip color 1")]
        public static Color WallGridStrip1Wpf = Color.FromArgb(255, 192, 255, 255);

        /// <summary>
        /// Opaque, with green and blue at 255 and red at 192. Strip 2 below is Silver.
        /// </summary>
        internal static Color WallGridStrip1 = Color.FromArgb(255, 192, 255, 255);

        /// <summary>
        /// Wpf Definition WallGridStrip2.
        /// </summary>
        [Description("Wall grid strip color 2")]
        public static Color WallGridStrip2Wpf = Colors.Silver;

        /// <summary>
        /// Silver, the same color AxisGridStrips uses.
        /// </summary>
        internal static Color WallGridStrip2 = Colors.Silver;

        /// <summary>
        /// Wpf Definition AxisGridStrips.
        /// </summary>
        [Description("Axis grid strips fill")]
        public static Color AxisGridStripsWpf = Colors.Silver;

        /// <summary>
        /// Opaque Silver, shared with WallGridStrip2.
        /// </summary>
        internal static Color AxisGridStrips = Colors.Silver;

        /// <summary>
        /// Wpf Definition AnnotationBorder.
        /// </summary>
        [Description("Annotation border color")]
        public static Color AnnotationBorderWpf = Colors.Black;

        /// <summary>
        /// Opaque black annotation border.
        /// </summary>
        internal static Color AnnotationBorder = Colors.Black;

        /// <summary>
        /// Wpf Definition AnnotationArrow.
        /// </summary>
        [Description("Annotation arrow color")]
        public static Color AnnotationArrowWpf = Colors.Goldenrod;

        /// <summary>
        /// Opaque Goldenrod annotation arrow.
        /// </summary>
        internal static Color AnnotationArrow = Colors.Goldenrod;

        /// <summary>
        /// Wpf Definition LineSeriesCursor.
        /// </summary>
        [Description("Line series cursor color")]
        public static Color LineSeriesCursorWpf = Color.FromArgb(120, Colors.Red.R, Colors.Red.G, Colors.Red.B);

        /// <summary>
        /// Red's RGB at alpha 120 (≈47%), so data stays visible under the cursor line.
        /// </summary>
        internal static Color LineSeriesCursor = Color.FromArgb(120, Colors.Red.R, Colors.Red.G, Colors.Red.B);

        /// <summary>
        /// Wpf Definition AnnotationFill.
        /// Annotation fill color
        /// </summary>
        [Description("Annotation fill color")]
        public static Color AnnotFillWpf = Color.FromArgb(255, 255, 255, 192);

        /// <summary>
        /// Both the public and internal names use the shortened AnnotFill form, and the gradient
        /// and text colors below share that prefix.
        /// </summary>
        internal static Color AnnotFill = Color.FromArgb(255, 255, 255, 192);

        /// <summary>
        /// Annotation gradient fill color.
        /// </summary>
        [Description("Annotation gradient fill color")]
        public static Color AnnotFillGradientWpf = Color.FromArgb(255, 255, 128, 0);

        /// <summary>
        /// An opaque gradient partner to the annotation fill above.
        /// </summary>
        internal static Color AnnotFillGradient = Color.FromArgb(255, 255, 128, 0);

        /// <summary>
        /// Annotation text color
        /// </summary>
        [Description("Annotation text color")]
        public static Color AnnottextWpf = Color.FromArgb(255, 0, 0, 0);

        /// <summary>
        /// Opaque black written as explicit channels.
        /// </summary>
        internal static Color Annottext = Color.FromArgb(255, 0, 0, 0);

        /// <summary>
        /// Wpf Definition LegendBoxValueLabels ;
        /// </summary>
        [Description("LegendBox value labels color")]
        public static Color LegendBoxValueLabelsWpf = Color.FromArgb(255, 255, 255, 255);

        /// <summary>
        /// Opaque white written as explicit channels.
        /// </summary>
        internal static Color LegendBoxValueLabels = Color.FromArgb(255, 255, 255, 255);

        /// <summary>
        /// Wpf Definiton LegendBoxUnits;
        /// </summary>
        [Description("LegendBox Units Color")]
        public static Color LegendBoxUnitsWpf = Color.FromArgb(255, 255, 255, 255);

        /// <summary>
        /// Opaque white, the same as the legend value labels.
        /// </summary>
        internal static Color LegendBoxUnits = Color.FromArgb(255, 255, 255, 255);

        /// <summary>
        /// Public, but with no Wpf suffix and no internal twin, unlike the fields above it; opaque
        /// black.
        /// </summary>
        [Description("Map item title")]
        public static Color MapItemTitle = Color.FromArgb(255, 0, 0, 0);

        #endregion

        #region RenderingDefinitions

        #region ARGB

        /// <summary>
        /// ScrollBar_BackgroundFill_Color.
        /// </summary>
        internal static readonly ColorRD ScrollBar_BackgroundFill_Color = ColorRD.FromArgb(150, ColorRD.White);

        /// <summary>
        /// ScrollBar_BackgroundFill_GradientColor.
        /// </summary>
        internal static readonly ColorRD ScrollBar_BackgroundFill_GradientColor = ColorRD.FromArgb(150, ColorRD.Orange);

        /// <summary>
        /// ScrollBar_Border_Color1.
        /// </summary>
        internal static readonly ColorRD ScrollBar_Border_Color1 = ColorRD.Orange.CalculateGradient(ColorRD.Black, 70d);

        /// <summary>
        /// ScrollBar_Border_Color2.
        /// </summary>
        internal static readonly ColorRD ScrollBar_Border_Color2 = ColorRD.Orange.CalculateGradient(ColorRD.Black, 70d);

        /// <summary>
        /// ScrollBar_ButtonOptions_BorderColor.
        /// </summary>
        internal static readonly ColorRD ScrollBar_ButtonOptions_BorderColor = ColorRD.FromArgb(200, ColorRD.Black);

        /// <summary>
        /// ScrollBar_ButtonOptions_Color1.
        /// </summary>
        internal static readonly ColorRD ScrollBar_ButtonOptions_Color1 = ColorRD.FromArgb(240, 240, 240);

        /// <summary>
        /// ScrollBar_ButtonOptions_Color2.
        /// </summary>
        internal static readonly ColorRD ScrollBar_ButtonOptions_Color2 = ColorRD.FromArgb(100, 100, 100);

        /// <summary>
        /// ScrollBar_ButtonOptions_Icon_BorderColor.
        /// </summary>
        internal static readonly ColorRD ScrollBar_ButtonOptions_Icon_BorderColor = ColorRD.FromArgb(128, ColorRD.Black);

        /// <summary>
        /// ScrollBar_ButtonOptions_Icon_Color1.
        /// </summary>
        internal static readonly ColorRD ScrollBar_ButtonOptions_Icon_Color1 = ColorRD.FromArgb(200, ColorRD.Orange);

        /// <summary>
        /// ScrollBar_ButtonOptions_Icon_Color2.
        /// </summary>
        internal static readonly ColorRD ScrollBar_ButtonOptions_Icon_Color2 = ColorRD.FromArgb(200, ColorRD.Black);

        /// <summary>
        /// ScrollBar_ScrollThumbOptions_BorderColor.
        /// </summary>
        internal static readonly ColorRD ScrollBar_ScrollThumbOptions_BorderColor = ColorRD.FromArgb(200, ColorRD.Black);

        /// <summary>
        /// ScrollBar_ScrollThumbOptions_Color1.
        /// </summary>
        internal static readonly ColorRD ScrollBar_ScrollThumbOptions_Color1 = ColorRD.FromArgb(240, 240, 240);

        /// <summary>
        /// ScrollBar_ScrollThumbOptions_Color2.
        /// </summary>
        internal static readonly ColorRD ScrollBar_ScrollThumbOptions_Color2 = ColorRD.FromArgb(100, 100, 100);

        /// <summary>
        /// ScrollBar_BackgroundFill_Color.
        /// </summary>
        public static readonly Color ScrollBar_BackgroundFill_ColorWPF = Color.FromArgb(ScrollBar_BackgroundFill_Color.A, ScrollBar_BackgroundFill_Color.R, ScrollBar_BackgroundFill_Color.G, ScrollBar_BackgroundFill_Color.B);

        /// <summary>
        /// ScrollBar_BackgroundFill_GradientColor.
        /// </summary>
        public static readonly Color ScrollBar_BackgroundFill_GradientColorWPF = Color.FromArgb(ScrollBar_BackgroundFill_GradientColor.A, ScrollBar_BackgroundFill_GradientColor.R, ScrollBar_BackgroundFill_GradientColor.G, ScrollBar_BackgroundFill_GradientColor.B);

        /// <summary>
        /// ScrollBar_Border_Color1.
        /// </summary>
        public static readonly Color ScrollBar_Border_Color1WPF = Color.FromArgb(ScrollBar_Border_Color1.A, ScrollBar_Border_Color1.R, ScrollBar_Border_Color1.G, ScrollBar_Border_Color1.B);

        /// <summary>
        /// ScrollBar_Border_Color2.
        /// </summary>
        public static readonly Color ScrollBar_Border_Color2WPF = Color.FromArgb(ScrollBar_Border_Color2.A, ScrollBar_Border_Color2.R, ScrollBar_Border_Color2.G, ScrollBar_Border_Color2.B);

        /// <summary>
        /// ScrollBar_ButtonOptions.
        /// </summary>
        public static readonly Color ScrollBar_ButtonOptions_BorderColorWPF = Color.FromArgb(ScrollBar_ButtonOptions_BorderColor.A, ScrollBar_ButtonOptions_BorderColor.R, ScrollBar_ButtonOptions_BorderColor.G, ScrollBar_ButtonOptions_BorderColor.B);

        /// <summary>
        /// ScrollBar_ButtonOptions_Color1.
        /// </summary>
        public static readonly Color ScrollBar_ButtonOptions_Color1WPF = Color.FromArgb(ScrollBar_ButtonOptions_Color1.A, ScrollBar_ButtonOptions_Color1.R, ScrollBar_ButtonOptions_Color1.G, ScrollBar_ButtonOptions_Color1.B);

        /// <summary>
        /// ScrollBar_ButtonOptions_Color2.
        /// </summary>
        public static readonly Color ScrollBar_ButtonOptions_Color2WPF = Color.FromArgb(ScrollBar_ButtonOptions_Color2.A, ScrollBar_ButtonOptions_Color2.R, ScrollBar_ButtonOptions_Color2.G, ScrollBar_ButtonOptions_Color2.B);

        /// <summary>
        /// ScrollBar_ButtonOptions_Icon.
        /// </summary>
        public static readonly Color ScrollBar_ButtonOptions_Icon_BorderColorWPF = Color.FromArgb(ScrollBar_ButtonOptions_Icon_BorderColor.A, ScrollBar_ButtonOptions_Icon_BorderColor.R, ScrollBar_ButtonOptions_Icon_BorderColor.G, ScrollBar_ButtonOptions_Icon_BorderColor.B);

        /// <summary>
        /// ScrollBar_ButtonOptions_Icon_Color1.
        /// </summary>
        public static readonly Color ScrollBar_ButtonOptions_Icon_Color1WPF = Color.FromArgb(ScrollBar_ButtonOptions_Icon_Color1.A, ScrollBar_ButtonOptions_Icon_Color1.R, ScrollBar_ButtonOptions_Icon_Color1.G, ScrollBar_ButtonOptions_Icon_Color1.B);

        /// <summary>
        /// ScrollBar_ButtonOptions_Icon_Color2.
        /// </summary>
        public static readonly Color ScrollBar_ButtonOptions_Icon_Color2WPF = Color.FromArgb(ScrollBar_ButtonOptions_Icon_Color2.A, ScrollBar_ButtonOptions_Icon_Color2.R, ScrollBar_ButtonOptions_Icon_Color2.G, ScrollBar_ButtonOptions_Icon_Color2.B);

        /// <summary>
        /// ScrollBar_ScrollThumbOptions.
        /// </summary>
        public static readonly Color ScrollBar_ScrollThumbOptions_BorderColorWPF = Color.FromArgb(ScrollBar_ScrollThumbOptions_BorderColor.A, ScrollBar_ScrollThumbOptions_BorderColor.R, ScrollBar_ScrollThumbOptions_BorderColor.G, ScrollBar_ScrollThumbOptions_BorderColor.B);

        /// <summary>
        /// ScrollBar_ScrollThumbOptions_Color1.
        /// </summary>
        public static readonly Color ScrollBar_ScrollThumbOptions_Color1WPF = Color.FromArgb(ScrollBar_ScrollThumbOptions_Color1.A, ScrollBar_ScrollThumbOptions_Color1.R, ScrollBar_ScrollThumbOptions_Color1.G, ScrollBar_ScrollThumbOptions_Color1.B);

        /// <summary>
        /// ScrollBar_ScrollThumbOptions_Color2.
        /// </summary>
        public static readonly Color ScrollBar_ScrollThumbOptions_Color2WPF = Color.FromArgb(ScrollBar_ScrollThumbOptions_Color2.A, ScrollBar_ScrollThumbOptions_Color2.R, ScrollBar_ScrollThumbOptions_Color2.G, ScrollBar_ScrollThumbOptions_Color2.B);

        #endregion

        #endregion

        #endregion

        #region Default colors

        /// <summary>
        /// Default series colors.
        /// </summary>
        static Color[] DefaultSeries = new Color[]
        {
            Colors.DarkRed,
            Color.FromArgb(255,  22, 120,  35),
            Color.FromArgb(255,  26,  71, 204),
            Color.FromArgb(255, 222, 140,  53),
            Color.FromArgb(255,  18, 151, 166),
            Color.FromArgb(255, 166,  18, 151),
            Color.FromArgb(255, 204,  57,  57),
            Color.FromArgb(255,  79, 204,  57),
            Color.FromArgb(255,  83, 170, 217),
            Color.FromArgb(255, 154, 204,  38),
            Color.FromArgb(255, 140, 108,   3),
            Color.FromArgb(255,  10, 122, 122),
            Color.FromArgb(255,  85,  42, 212),
            Color.FromArgb(255,  98,  19, 105),
            Color.FromArgb(255,  97, 128,  81),
            Color.FromArgb(255,  61,  24, 145),
        };

        /// <summary>
        /// Private, like DefaultSeries, and reached from outside only through the Series getter.
        /// All 16 entries equal DefaultSeries entry for entry, but as a separate array it changes
        /// independently.
        /// </summary>
        static Color[] DefaultSeriesInternal = new Color[]
        {
            Colors.DarkRed,
            Color.FromArgb(255,  22, 120,  35),
            Color.FromArgb(255,  26,  71, 204),
            Color.FromArgb(255, 222, 140,  53),
            Color.FromArgb(255,  18, 151, 166),
            Color.FromArgb(255, 166,  18, 151),
            Color.FromArgb(255, 204,  57,  57),
            Color.FromArgb(255,  79, 204,  57),
            Color.FromArgb(255,  83, 170, 217),
            Color.FromArgb(255, 154, 204,  38),
            Color.FromArgb(255, 140, 108,   3),
            Color.FromArgb(255,  10, 122, 122),
            Color.FromArgb(255,  85,  42, 212),
            Color.FromArgb(255,  98,  19, 105),
            Color.FromArgb(255,  97, 128,  81),
            Color.FromArgb(255,  61,  24, 145),
        };


        /// <summary>
        /// Default series colors against black background.
        /// </summary>
        static Color[] DefaultSeriesBlackBackground = new Color[]
        {
            Colors.Yellow,
            Colors.DodgerBlue,
            Colors.MediumSpringGreen,
            Color.FromArgb(255, 222, 140,  53),
            Color.FromArgb(255,  18, 151, 166),
            Color.FromArgb(255, 166,  18, 151),
            Color.FromArgb(255, 204,  57,  57),
            Color.FromArgb(255,  79, 204,  57),
            Color.FromArgb(255,  83, 170, 217),
            Color.FromArgb(255, 154, 204,  38),
            Color.FromArgb(255, 140, 108,   3),
            Color.FromArgb(255,  10, 122, 122),
            Color.FromArgb(255,  85,  42, 212),
            Color.FromArgb(255,  98,  19, 105),
            Color.FromArgb(255,  97, 128,  81),
            Color.FromArgb(255,  61,  24, 145),
        };

        /// <summary>
        /// Matches DefaultSeriesBlackBackground entry for entry in a separate array. From index 3
        /// on, both black-background palettes repeat the default palette, so only indices 0 to 2
        /// differ.
        /// </summary>
        static Color[] DefaultSeriesBlackBackgroundInternal = new Color[]
        {
            Colors.Yellow,
            Colors.DodgerBlue,
            Colors.MediumSpringGreen,
            Color.FromArgb(255, 222, 140,  53),
            Color.FromArgb(255,  18, 151, 166),
            Color.FromArgb(255, 166,  18, 151),
            Color.FromArgb(255, 204,  57,  57),
            Color.FromArgb(255,  79, 204,  57),
            Color.FromArgb(255,  83, 170, 217),
            Color.FromArgb(255, 154, 204,  38),
            Color.FromArgb(255, 140, 108,   3),
            Color.FromArgb(255,  10, 122, 122),
            Color.FromArgb(255,  85,  42, 212),
            Color.FromArgb(255,  98,  19, 105),
            Color.FromArgb(255,  97, 128,  81),
            Color.FromArgb(255,  61,  24, 145),
        };

        #endregion
    }
}
