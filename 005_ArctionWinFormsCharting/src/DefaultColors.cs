using System.Drawing;
using Arction.WinForms.Charting;

namespace Arction.WinForms.Charting
{
    #region --- class DefaultColors ---
    /// <summary>
    /// Default colors.
    /// </summary>
    [global::System.ComponentModel.Description("Default colors.")]
    public static class DefaultColors
    {
        /// <summary>
        /// Default color theme.
        /// </summary>
        public const ColorTheme DefaultColorTheme = ColorTheme.Dark;

        #region --- Series ---
        /// <summary>
        /// Default colors
        /// </summary>
        [global::System.ComponentModel.Description("Default colors")]
        public static System.Drawing.Color[] Series
        {
            // Returns the stored array itself, not a copy. Writing an element, for example
            // Series[0] = Color.Blue, changes the palette for every later reader in the process.
            get
            {
                return m_seriesColors;
            }
        }
        /// <summary>
        /// Sixteen opaque colors. Entries 3 to 15 match SeriesForBlackBackground entry for entry,
        /// and only the first three differ. The two are separate arrays, so editing one leaves the
        /// other unchanged. Color equality compares the known-color name as well as the channels,
        /// so Color.DarkRed does not equal a FromArgb color with the same channels; compare
        /// ToArgb() values instead.
        /// </summary>
        private static System.Drawing.Color[] m_seriesColors = new System.Drawing.Color[]{
            Color.DarkRed,
            Color.FromArgb(255, 22, 120, 35),
            Color.FromArgb(255, 26, 71, 204),
            Color.FromArgb(255, 222, 140, 53),
            Color.FromArgb(255, 18, 151, 166),
            Color.FromArgb(255, 166, 18, 151),
            Color.FromArgb(255, 204, 57, 57),
            Color.FromArgb(255, 79, 204, 57),
            Color.FromArgb(255, 83, 170, 217),
            Color.FromArgb(255, 154, 204, 38),
            Color.FromArgb(255, 140, 108, 3),
            Color.FromArgb(255, 10, 122, 122),
            Color.FromArgb(255, 85, 42, 212),
            Color.FromArgb(255, 98, 19, 105),
            Color.FromArgb(255, 97, 128, 81),
            Color.FromArgb(255, 61, 24, 145),
        };
        #endregion --- Series ---

        #region --- Colors ---
        /// <summary>
        /// Default series colors against black background
        /// </summary>
        [global::System.ComponentModel.Description("Default series colors against black background")]
        public static System.Drawing.Color[] SeriesForBlackBackground
        {
            // As with Series, callers receive the shared array, and element writes are seen by all
            // later readers.
            get
            {
                return m_seriesColorsForBlackBackground;
            }
        }
        /// <summary>
        /// Also sixteen entries, the same length as Series, so an index valid in one palette is
        /// valid in the other. The first three entries are named colors; the rest match Series.
        /// </summary>
        private static System.Drawing.Color[] m_seriesColorsForBlackBackground = new System.Drawing.Color[]{
            Color.Yellow,
            Color.DodgerBlue,
            Color.MediumSpringGreen,
            Color.FromArgb(255, 222, 140, 53),
            Color.FromArgb(255, 18, 151, 166),
            Color.FromArgb(255, 166, 18, 151),
            Color.FromArgb(255, 204, 57, 57),
            Color.FromArgb(255, 79, 204, 57),
            Color.FromArgb(255, 83, 170, 217),
            Color.FromArgb(255, 154, 204, 38),
            Color.FromArgb(255, 140, 108, 3),
            Color.FromArgb(255, 10, 122, 122),
            Color.FromArgb(255, 85, 42, 212),
            Color.FromArgb(255, 98, 19, 105),
            Color.FromArgb(255, 97, 128, 81),
            Color.FromArgb(255, 61, 24, 145),
        };
        #endregion --- Colors ---

        #region --- DataCursor ---
        /// <summary>
        /// Data cursor border color
        /// </summary>
        public static Color DataCursorBorder = Color.White;

        /// <summary>
        /// Data cursor table border color 1
        /// </summary>
        public static Color DataCursorTableBorder1 = Color.FromArgb(150, Color.Orange.R, Color.Orange.G, Color.Orange.B);

        /// <summary>
        /// Data cursor table border color 2
        /// </summary>
        public static Color DataCursorTableBorder2 = Color.FromArgb(150, Color.Yellow.R, Color.Yellow.G, Color.Yellow.B);

        /// <summary>
        /// Data cursor table background color
        /// </summary>
        public static Color DataCursorTableBack = Color.FromArgb(200, 70, 70, 70);

        /// <summary>
        /// Data cursor fill color 1
        /// </summary>
        public static Color DataCursorFill1 = Color.FromArgb(200, Color.LightGray.R, Color.LightGray.G, Color.LightGray.B);

        /// <summary>
        /// Data cursor fill color 2
        /// </summary>
        public static Color DataCursorFill2 = Color.Green;

        /// <summary>
        /// Data cursor fill color 3
        /// </summary>
        public static Color DataCursorFill3 = Color.MediumTurquoise;

        /// <summary>
        /// Data cursor label fill color
        /// </summary>
        public static Color DataCursorLabelFill1 = Color.FromArgb(200, Color.MediumTurquoise.R, Color.MediumTurquoise.G, Color.MediumTurquoise.B);

        /// <summary>
        /// Data cursor table text color
        /// </summary>
        public static Color DataCursorTableText = Color.FromArgb(255, 255, 255, 255);
        #endregion --- DataCursor ---

        #region --- BlinkGradientStart ---
        /// <summary>
        /// Blink gradient color 1
        /// </summary>
        [global::System.ComponentModel.Description("Blink gradient color 1")]
        public static Color BlinkGradientStart = Color.White;
        #endregion --- BlinkGradientStart ---

        #region --- BlinkGradientStop ---
        /// <summary>
        /// Blink gradient color 2
        /// </summary>
        [global::System.ComponentModel.Description("Blink gradient color 2")]
        public static Color BlinkGradientStop = Color.Black;
        #endregion --- BlinkGradientStop ---

        /// <summary>
        /// Gradient when blinking is not used, on mouse over.
        /// </summary>
        [global::System.ComponentModel.Description("Gradient when blinking is not used, on mouse over.")]
        public static Color SimpleHighlightGradient = Color.White;

        #region --- ErrorBars ---
        /// <summary>
        /// Error bars color
        /// </summary>
        [global::System.ComponentModel.Description("Error bars color")]
        public static Color ErrorBars = Color.FromArgb(200, Color.Silver.R, Color.Silver.G, Color.Silver.B);
        #endregion --- ErrorBars ---

        #region --- XAxis ---
        /// <summary>
        /// X axis color
        /// </summary>
        [global::System.ComponentModel.Description("X axis color")]
        public static Color XAxis = Color.Sienna;
        #endregion --- XAxis ---

        #region --- YAxis ---
        /// <summary>
        /// Y axis color
        /// </summary>
        [global::System.ComponentModel.Description("Y axis color")]
        public static Color YAxis = Color.DarkOrange;
        #endregion --- YAxis ---

        #region --- AxisNibs2D ---
        /// <summary>
        /// Axis scale nibs color, 2D
        /// </summary>
        [global::System.ComponentModel.Description("Axis scale nibs color, 2D")]
        public static Color AxisNibs2D = Color.DarkOrange;
        #endregion --- AxisNibs2D ---

        #region --- AxisNibs3D ---
        /// <summary>
        /// Axis scale nibs color, 3D
        /// </summary>
        [global::System.ComponentModel.Description("Axis scale nibs color, 3D")]
        public static Color AxisNibs3D = Color.Sienna;
        #endregion --- AxisNibs3D ---

        #region --- AxisUnits ---
        /// <summary>
        /// Axis units color
        /// </summary>
        [global::System.ComponentModel.Description("Axis units color")]
        public static Color AxisUnits = Color.Moccasin;
        #endregion --- AxisUnits ---

        #region --- AxisTitle ---
        /// <summary>
        /// Axis title color
        /// </summary>
        [global::System.ComponentModel.Description("Axis title color")]
        public static Color AxisTitle = Color.Orange;
        #endregion --- AxisTitle ---

        #region --- PolarAxis ---
        /// <summary>
        /// Polar units color
        /// </summary>
        [global::System.ComponentModel.Description("Polar units color")]
        public static Color PolarAxis = Color.Sienna;
        #endregion --- PolarAxis ---

        #region --- PolarAxisUnits ---
        /// <summary>
        /// Polar axis units color
        /// </summary>
        [global::System.ComponentModel.Description("Polar axis units color")]
        public static Color PolarAxisUnits = Color.White;
        #endregion --- PolarAxisUnits ---

        #region --- AxisTitleShadow ---
        /// <summary>
        /// Axis title shadow color
        /// </summary>
        [global::System.ComponentModel.Description("Axis title shadow color")]
        public static Color AxisTitleShadow = Color.FromArgb(120, Color.Black.R, Color.Black.G, Color.Black.B);
        #endregion --- AxisTitleShadow ---

        #region --- LegendBox ---
        /// <summary>
        /// Legend box color
        /// </summary>
        [global::System.ComponentModel.Description("Legend box color")]
        public static Color LegendBox = Color.FromArgb(180, 40, 40, 40);
        #endregion --- LegendBox ---

        #region --- LegendBoxGradient ---
        /// <summary>
        /// Legend box gradient color
        /// </summary>
        [global::System.ComponentModel.Description("Legend box gradient color")]
        public static Color LegendBoxGradient = Color.FromArgb(180, 0, 0, 0);
        #endregion --- LegendBoxGradient ---

        #region --- LegendBoxShadow ---
        /// <summary>
        /// Legend box shadow color
        /// </summary>
        [global::System.ComponentModel.Description("Legend box shadow color")]
        public static Color LegendBoxShadow = Color.FromArgb(140, Color.Black.R, Color.Black.G, Color.Black.B);
        #endregion --- LegendBoxShadow ---

        #region --- LegendBoxCheckBox ---
        /// <summary>
        /// Legend box checkbox border color
        /// </summary>
        [global::System.ComponentModel.Description("Legend box checkbox border color")]
        public static Color LegendBoxCheckBox = Color.FromArgb(140, Color.White.R, Color.White.G, Color.White.B);
        #endregion --- LegendBoxCheckBox ---

        #region --- LegendBoxCheckMark ---
        /// <summary>
        /// Legend box checkbox mark color
        /// </summary>
        [global::System.ComponentModel.Description("Legend box checkbox mark color")]
        public static Color LegendBoxCheckMark = Color.Khaki;
        #endregion --- LegendBoxCheckMark ---

        #region --- LegendBoxBorder ---
        /// <summary>
        /// Legend box border color
        /// </summary>
        [global::System.ComponentModel.Description("Legend box border color")]
        public static Color LegendBoxBorder = Color.FromArgb(40, Color.White.R, Color.White.G, Color.White.B);
        #endregion --- LegendBoxBorder ---

        #region --- LegendBoxText ---
        /// <summary>
        /// Legend box text color
        /// </summary>
        [global::System.ComponentModel.Description("Legend box text color")]
        public static Color LegendBoxText = Color.White;
        #endregion --- LegendBoxText ---

        #region --- LegendBoxCategory ---
        /// <summary>
        /// Legend box category text color
        /// </summary>
        [global::System.ComponentModel.Description("Legend box category text color")]
        public static Color LegendBoxCategory = Color.White;
        #endregion --- LegendBoxCategory ---

        #region --- ZoomRectangle ---
        /// <summary>
        /// Zoom rectangle border color
        /// </summary>
        [global::System.ComponentModel.Description("Zoom rectangle border color")]
        public static Color ZoomRectangle = Color.FromArgb(200, Color.White.R, Color.White.G, Color.White.B);
        #endregion --- ZoomRectangle ---

        #region --- ZoomRectangleFill ---
        /// <summary>
        /// Zoom rectangle fill color
        /// </summary>
        [global::System.ComponentModel.Description("Zoom rectangle fill color")]
        public static Color ZoomRectangleFill = Color.FromArgb(30, Color.Orange.R, Color.Orange.G, Color.Orange.B);
        #endregion --- ZoomRectangleFill ---

        #region --- Title ---
        /// <summary>
        /// Title color
        /// </summary>
        [global::System.ComponentModel.Description("Title color")]
        public static Color Title = Color.OrangeRed;
        #endregion --- Title ---

        #region --- TitleShadow ---
        /// <summary>
        /// Title shadow color
        /// </summary>
        [global::System.ComponentModel.Description("Title shadow color")]
        public static Color TitleShadow = Color.FromArgb(180, Color.Black.R, Color.Black.G, Color.Black.B);
        #endregion --- TitleShadow ---

        #region --- AxisLabels ---
        /// <summary>
        /// Axis labels color
        /// </summary>
        [global::System.ComponentModel.Description("Axis labels color")]
        public static Color AxisLabels = Color.White;
        #endregion --- AxisLabels ---

        #region --- Background ---
        /// <summary>
        /// Background color
        /// </summary>
        [global::System.ComponentModel.Description("Background color")]
        public static Color Background = System.Drawing.Color.Gray;
        #endregion --- Background ---

        #region --- BackgroundGradient ---
        /// <summary>
        /// Background gradient color
        /// </summary>
        [global::System.ComponentModel.Description("Background gradient color")]
        public static Color BackgroundGradient = System.Drawing.Color.Black;
        #endregion --- BackgroundGradient ---

        #region --- GraphBorder ---
        /// <summary>
        /// Graph border color
        /// </summary>
        [global::System.ComponentModel.Description("Graph border color")]
        public static Color GraphBorder = Color.FromArgb(255, 128, 64, 0);
        #endregion --- GraphBorder ---

        #region --- GraphBackground ---
        /// <summary>
        /// Graph background color
        /// </summary>
        [global::System.ComponentModel.Description("Graph background color")]
        public static Color GraphBackground = Color.FromArgb(255, 64, 64, 64);
        #endregion --- GraphBackground ---

        #region --- GraphBackgroundGradient ---
        /// <summary>
        /// Graph background gradient color
        /// </summary>
        [global::System.ComponentModel.Description("Graph background gradient color")]
        public static Color GraphBackgroundGradient = System.Drawing.Color.Black;
        #endregion --- GraphBackgroundGradient ---

        #region --- AxisMajorDivTick ---
        /// <summary>
        /// Axis major division tick color
        /// </summary>
        [global::System.ComponentModel.Description("Axis major division tick color")]
        public static Color AxisMajorDivTick = Color.FromArgb(200, 255, 255, 255);
        #endregion --- AxisMajorDivTick ---

        #region --- AxisMajorDivTick3D ---
        /// <summary>
        /// Axis major division tick color for 3D chart
        /// </summary>
        public static Color AxisMajorDivTick3D = Color.FromArgb(200, 0, 0, 0);
        #endregion --- AxisMajorDivTick3D ---

        #region --- Bars ---
        /// <summary>
        /// Bar series color.
        /// </summary>
        [global::System.ComponentModel.Description("Bar series color.")]
        public static Color Bars = Color.FromArgb(180, Color.Orange.R, Color.Orange.G, Color.Orange.B);
        #endregion --- Bars ---

        #region --- BarsGradient ---
        /// <summary>
        /// Bar series gradient color
        /// </summary>
        [global::System.ComponentModel.Description("Bar series gradient color")]
        public static Color BarsGradient = Color.FromArgb(180, Color.OrangeRed.R, Color.OrangeRed.G, Color.OrangeRed.B);
        #endregion --- BarsGradient ---

        #region --- Walls ---
        /// <summary>
        /// Walls color
        /// </summary>
        [global::System.ComponentModel.Description("Walls color")]
        public static Color Walls = Color.White;
        #endregion --- Walls ---

        #region --- WallGridStrip1 ---
        /// <summary>
        /// Wall grid strip color 1
        /// </summary>
        [global::System.ComponentModel.Description("Wall grid strip color 1")]
        public static Color WallGridStrip1 = Color.FromArgb(255, 192, 255, 255);
        #endregion --- WallGridStrip1 ---

        #region --- WallGridStrip2 ---
        /// <summary>
        /// Wall grid strip color 2
        /// </summary>
        [global::System.ComponentModel.Description("Wall grid strip color 2")]
        public static Color WallGridStrip2 = Color.Silver;
        #endregion --- WallGridStrip2 ---

        #region --- AxisGridStrips ---
        /// <summary>
        /// Axis grid strips fill
        /// </summary>
        [global::System.ComponentModel.Description("Axis grid strips fill")]
        public static Color AxisGridStrips = Color.FromArgb(15, 128, 128, 128);
        #endregion --- AxisGridStrips ---

        #region --- AnnotationBorder ---
        /// <summary>
        /// Annotation border color
        /// </summary>
        [global::System.ComponentModel.Description("Annotation border color")]
        public static Color AnnotationBorder = Color.Black;
        #endregion --- AnnotationBorder ---

        #region --- AnnotationArrow ---
        /// <summary>
        /// Annotation arrow color
        /// </summary>
        [global::System.ComponentModel.Description("Annotation arrow color")]
        public static Color AnnotationArrow = Color.Goldenrod;
        #endregion --- AnnotationArrow ---

        #region --- LineSeriesCursor ---
        /// <summary>
        /// Line series cursor color
        /// </summary>
        [global::System.ComponentModel.Description("Line series cursor color")]
        public static Color LineSeriesCursor = Color.FromArgb(120, Color.Red.R, Color.Red.G, Color.Red.B);
        #endregion --- LineSeriesCursor ---

        #region --- MapItemTitle ---
        /// <summary>
        /// Map item title
        /// </summary>
        [global::System.ComponentModel.Description("Map item title")]
        public static Color MapItemTitle = Color.Black;
        #endregion --- MapItemTitle ---

        #region --- AnnotFill ---
        /// <summary>
        /// Annotation gradient fill color
        /// </summary>
        [global::System.ComponentModel.Description("Annotation gradient fill color")]
        public static Color AnnotFill = System.Drawing.Color.FromArgb(255, 255, 255, 192);
        #endregion --- AnnotFill ---

        #region --- AnnotFillGradient ---
        /// <summary>
        /// Annotation gradient fill color
        /// </summary>
        [global::System.ComponentModel.Description("Annotation gradient fill color")]
        public static Color AnnotFillGradient = System.Drawing.Color.FromArgb(255, 255, 128, 0);
        #endregion --- AnnotFillGradient ---

        #region --- Annottext ---
        /// <summary>
        /// Annotation text color
        /// </summary>
        [global::System.ComponentModel.Description("Annotation text color")]
        public static Color Annottext = System.Drawing.Color.FromArgb(255, 0, 0, 0);
        #endregion --- Annottext ---

        #region --- LegendBoxValueLabels ---
        /// <summary>
        /// LegendBox value labels color
        /// </summary>
        [global::System.ComponentModel.Description("LegendBox value labels color")]
        public static Color LegendBoxValueLabels = System.Drawing.Color.FromArgb(255, 255, 255, 255);
        #endregion --- LegendBoxValueLabels ---

        #region --- LegendBoxUnits ---
        /// <summary>
        /// LegendBox Units color
        /// </summary>
        [global::System.ComponentModel.Description("LegendBox Units color")]
        public static Color LegendBoxUnits = System.Drawing.Color.FromArgb(255, 255, 255, 255);
        #endregion --- LegendBoxUnits ---

        /// <summary>
        /// Background color for the scroll bars fill.
        /// </summary>
        public static readonly Color ScrollBar_BackgroundFill_Color = Color.FromArgb((int)150, Color.White);

        /// <summary>
        /// Background gradient color for the scroll bars fill.
        /// </summary>
        public static readonly Color ScrollBar_BackgroundFill_GradientColor = Color.FromArgb(150, Color.Orange);

        /// <summary>
        /// Border start color.
        /// </summary>
        public static readonly Color ScrollBar_Border_Color1 = ChartTools.CalcGradient(Color.Orange, Color.Black, 70.0d);

        /// <summary>
        /// Border start color.
        /// </summary>
        public static readonly Color ScrollBar_Border_Color2 =  ChartTools.CalcGradient(Color.Orange, Color.Black, 70.0d);

        /// <summary>
        /// The border color for the buttons.
        /// </summary>
        public static readonly Color ScrollBar_ButtonOptions_BorderColor = Color.FromArgb(200, Color.Black);

        /// <summary>
        /// The start color of the buttons gradient.
        /// </summary>
        public static readonly Color ScrollBar_ButtonOptions_Color1 = Color.FromArgb(240, 240, 240);

        /// <summary>
        /// The stop color of the buttons gradient.
        /// </summary>
        public static readonly Color ScrollBar_ButtonOptions_Color2 = Color.FromArgb(100, 100, 100);

        /// <summary>
        /// The border color for the buttons icons.
        /// </summary>
        public static readonly Color ScrollBar_ButtonOptions_Icon_BorderColor = Color.FromArgb(128, Color.Black);

        /// <summary>
        /// The start color of the buttons icons gradient.
        /// </summary>
        public static readonly Color ScrollBar_ButtonOptions_Icon_Color1 = Color.FromArgb(200, Color.Orange);

        /// <summary>
        /// The end color of the buttons icons gradient.
        /// </summary>
        public static readonly Color ScrollBar_ButtonOptions_Icon_Color2 = Color.FromArgb(200, Color.Black);

        /// <summary>
        /// The scrolling rectangle border color.
        /// </summary>
        public static readonly Color ScrollBar_ScrollThumbOptions_BorderColor = Color.FromArgb(200, Color.Black);

        /// <summary>
        /// The scrolling rectangle gradient start color.
        /// </summary>
        public static readonly Color ScrollBar_ScrollThumbOptions_Color1 = Color.FromArgb(240, 240, 240);

        /// <summary>
        /// The scrolling rectangle gradient stop color.
        /// </summary>
        public static readonly Color ScrollBar_ScrollThumbOptions_Color2 = Color.FromArgb(100, 100, 100);
    }
    #endregion --- class DefaultColors ---
}
