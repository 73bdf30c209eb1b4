/*
 * Recolors the chart control's elements to match a selected color theme. Eight named themes are
 * handed whole to ApplyColors. Every other theme value goes through a local palette instead: it
 * starts from DefaultColors, is overwritten for SkyBlue or LightGray, and is then pushed into the
 * title, the background, each existing view (XY, 3D, polar, Smith, 3D pie) and the horizontal and
 * vertical scroll bars. Tick and grid tones are derived from the palette by dividing alpha, and
 * series colors are dealt out from a palette array by position. A view that is null is skipped, so
 * the method works with whichever views the chart currently holds.
 */
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using Arction.RenderingDefinitions;
using Arction.WinForms.Charting.SeriesPolar;
using Arction.WinForms.Charting.Views.ViewRound;
using static Arction.RenderingDefinitions.ColorRD;

namespace Arction.WinForms.Charting
{
    public sealed partial class LightningChart : UserControl, IChartNode, IChartNodeInt
    {
        /// <summary>
        /// Sets colors of all elements to default values of given theme.
        /// </summary>
        private void ApplyLookAndFeel(ColorTheme theme)
        {
            // The comparisons run in sequence, so a theme reaches the else branch only after
            // failing all eight checks. A theme applied by ApplyColors returns without touching
            // any of the locals or derived colors below.
            if (theme == ColorTheme.CustomDynamicTheme)
            {
                // The custom dynamic theme is treated like the prepared themes: the whole theme
                // object held by the chart goes to ApplyColors, and nothing else in this method
                // runs.
                ApplyColors(this.CustomDynamicTheme);
            }
            else if (theme == ColorTheme.Magma)
            {
                ApplyColors(this.RedMagmaTheme);
            }
            else if (theme == ColorTheme.TurquoiseHexagon)
            {
                ApplyColors(this.TurquoiseHexagon);
            }
            else if (theme == ColorTheme.Paper)
            {
                ApplyColors(this.Paper);
            }
            else if (theme == ColorTheme.Auroras)
            {
                ApplyColors(this.Auroras);
            }
            else if (theme == ColorTheme.BrushedMetal)
            {
                ApplyColors(this.BrushedMetal);
            }
            else if (theme == ColorTheme.RedCarbon)
            {
                ApplyColors(this.RedCarbon);
            }
            else if (theme == ColorTheme.WorldCyberSpace)
            {
                ApplyColors(this.WorldCyberSpace);
            }
            else
            {
                // This is the baseline palette for every theme that reaches this branch. Each
                // local starts as a ColorRD conversion of the matching DefaultColors entry, and
                // the series array starts from the black-background list. SkyBlue and LightGray
                // overwrite these below, and any other theme value keeps them unchanged. A new
                // theme therefore needs either its own branch or acceptance of these defaults.
                ColorRD[] series = ExtensionsClass.ConvertArray<ColorRD>(DefaultColors.SeriesForBlackBackground);
                // Background and its gradient feed only the chart-wide fill assigned after the
                // branches. The graph area inside each view has its own pair, GraphBackground and
                // GraphBackgroundGradient.
                ColorRD Background = ExtensionsClass.ToColorRD(DefaultColors.Background);
                ColorRD BackgroundGradient = ExtensionsClass.ToColorRD(DefaultColors.BackgroundGradient);
                ColorRD GraphBackground = ExtensionsClass.ToColorRD(DefaultColors.GraphBackground);
                ColorRD GraphBackgroundGradient = ExtensionsClass.ToColorRD(DefaultColors.GraphBackgroundGradient);
                ColorRD Title = ExtensionsClass.ToColorRD(DefaultColors.Title);
                ColorRD GraphBorder = ExtensionsClass.ToColorRD(DefaultColors.GraphBorder);
                ColorRD AxisTitle = ExtensionsClass.ToColorRD(DefaultColors.AxisTitle);
                ColorRD XAxis = ExtensionsClass.ToColorRD(DefaultColors.XAxis);
                ColorRD PolarAxis = ExtensionsClass.ToColorRD(DefaultColors.PolarAxis);
                ColorRD YAxis = ExtensionsClass.ToColorRD(DefaultColors.YAxis);
                ColorRD AxisNibs2D = ExtensionsClass.ToColorRD(DefaultColors.AxisNibs2D);
                ColorRD AxisNibs3D = ExtensionsClass.ToColorRD(DefaultColors.AxisNibs3D);
                ColorRD AxisMajorDivTick = ExtensionsClass.ToColorRD(DefaultColors.AxisMajorDivTick);
                ColorRD AxisMajorDivTick3D = ExtensionsClass.ToColorRD(DefaultColors.AxisMajorDivTick3D);
                ColorRD AxisLabels = ExtensionsClass.ToColorRD(DefaultColors.AxisLabels);
                ColorRD AnnotationBorder = ExtensionsClass.ToColorRD(DefaultColors.AnnotationBorder);
                ColorRD AnnotationArrow = ExtensionsClass.ToColorRD(DefaultColors.AnnotationArrow);
                ColorRD AnnotFill = ExtensionsClass.ToColorRD(DefaultColors.AnnotFill);
                ColorRD AnnotFillGradient = ExtensionsClass.ToColorRD(DefaultColors.AnnotFillGradient);
                ColorRD Annottext = ExtensionsClass.ToColorRD(DefaultColors.Annottext);
                // These legend colors reach up to five legend objects: the XY legend boxes, the 3D
                // legend box, the polar and Smith legends, and the 3D pie legend. Not every legend
                // takes every entry.
                ColorRD LegendBox = ExtensionsClass.ToColorRD(DefaultColors.LegendBox);
                ColorRD LegendBoxGradient = ExtensionsClass.ToColorRD(DefaultColors.LegendBoxGradient);
                ColorRD LegendBoxBorder = ExtensionsClass.ToColorRD(DefaultColors.LegendBoxBorder);
                ColorRD LegendBoxCategory = ExtensionsClass.ToColorRD(DefaultColors.LegendBoxCategory);
                ColorRD LegendBoxText = ExtensionsClass.ToColorRD(DefaultColors.LegendBoxText);
                ColorRD LegendBoxCheckBox = ExtensionsClass.ToColorRD(DefaultColors.LegendBoxCheckBox);
                ColorRD LegendBoxCheckMark = ExtensionsClass.ToColorRD(DefaultColors.LegendBoxCheckMark);
                ColorRD LegendBoxShadow = ExtensionsClass.ToColorRD(DefaultColors.LegendBoxShadow);
                ColorRD LegendBoxValueLabels = ExtensionsClass.ToColorRD(DefaultColors.LegendBoxValueLabels);
                ColorRD LegendBoxValueUnits = ExtensionsClass.ToColorRD(DefaultColors.LegendBoxValueLabels);
                ColorRD DefaultLineSeriesCursor = ExtensionsClass.ToColorRD(DefaultColors.LineSeriesCursor);
                // The zoom-out rectangle line and fill start from the same DefaultColors entries
                // as the zoom-in ones. Both themed branches also give them matching values, so the
                // two drag directions look alike unless a branch is changed to split them.
                ColorRD ZoomRectangle = ExtensionsClass.ToColorRD(DefaultColors.ZoomRectangle);
                ColorRD ZoomOutRectangle = ExtensionsClass.ToColorRD(DefaultColors.ZoomRectangle);
                ColorRD ZoomRectangleFill = ExtensionsClass.ToColorRD(DefaultColors.ZoomRectangleFill);
                ColorRD ZoomOutRectangleFill = ExtensionsClass.ToColorRD(DefaultColors.ZoomRectangleFill);
                // In this method this value is read only as the second argument of
                // CalculateGradient(LineSeriesMinorTicks, 50), when isDark is set, for line,
                // high-low, bar, constant-line and pie coloring. It does not feed any axis minor
                // tick color.
                ColorRD LineSeriesMinorTicks = White;
                ColorRD ScrollBarBackgroundFillColorColor = ExtensionsClass.ToColorRD(DefaultColors.ScrollBar_BackgroundFill_Color);
                ColorRD ScrollBarBackgroundFillColorGradientColor = ExtensionsClass.ToColorRD(DefaultColors.ScrollBar_BackgroundFill_GradientColor);
                ColorRD ScrollBarBorderColor1 = ExtensionsClass.ToColorRD(DefaultColors.ScrollBar_Border_Color1);
                ColorRD ScrollBarBorderColor2 = ExtensionsClass.ToColorRD(DefaultColors.ScrollBar_Border_Color2);
                ColorRD ScrollBarButtonOptionsBorderColor = ExtensionsClass.ToColorRD(DefaultColors.ScrollBar_ButtonOptions_BorderColor);
                ColorRD ScrollBarButtonOptionsColor1 = ExtensionsClass.ToColorRD(DefaultColors.ScrollBar_ButtonOptions_Color1);
                ColorRD ScrollBarButtonOptionsColor2 = ExtensionsClass.ToColorRD(DefaultColors.ScrollBar_ButtonOptions_Color2);
                ColorRD ScrollBarButtonOptionsIconBorderColor = ExtensionsClass.ToColorRD(DefaultColors.ScrollBar_ButtonOptions_Icon_BorderColor);
                ColorRD ScrollBarButtonOptionsIconColor1 = ExtensionsClass.ToColorRD(DefaultColors.ScrollBar_ButtonOptions_Icon_Color1);
                ColorRD ScrollBarButtonOptionsIconColor2 = ExtensionsClass.ToColorRD(DefaultColors.ScrollBar_ButtonOptions_Icon_Color2);
                ColorRD ScrollBarScrollThumbOptionsBorderColor = ExtensionsClass.ToColorRD(DefaultColors.ScrollBar_ScrollThumbOptions_BorderColor);
                ColorRD ScrollBarScrollThumbOptionsColor1 = ExtensionsClass.ToColorRD(DefaultColors.ScrollBar_ScrollThumbOptions_Color1);
                ColorRD ScrollBarScrollThumbOptionsColor2 = ExtensionsClass.ToColorRD(DefaultColors.ScrollBar_ScrollThumbOptions_Color2);
                // CursorText starts from the data cursor table text default and is used only for
                // the column header text of the XY view's data cursor results.
                ColorRD CursorText = ExtensionsClass.ToColorRD(DefaultColors.DataCursorTableText);
                // This starts from the WM_NCMOUSEMOVE constant and is used only as the alpha
                // handed to SetAlpha for polar area-series fills. Neither theme branch changes it.
                int dataGridColor = WM_NCMOUSEMOVE;
                // This flag selects how series colors are produced. False uses the palette entry
                // as is; true first passes it through CalculateGradient with LineSeriesMinorTicks
                // at weight 50. Both themed branches set it to true, so only the default palette
                // takes the plain path.
                bool isDark = false;

                // A fresh Wall3DColors instance whose members go straight to GradientsColor for
                // the 3D view. No theme branch assigns to it, so the 3D walls get the same values
                // for every theme that reaches this branch.
                LightningChart.Wall3DColors wallColors = new LightningChart.Wall3DColors();
                // SkyBlue switches the series list to DefaultColors.Series instead of the
                // black-background list and assigns its own values to the palette locals. The
                // derived tick colors are computed only after this branch, so they pick up its
                // tick color.
                if (theme == ColorTheme.SkyBlue)
                {
                    series = ExtensionsClass.ConvertArray<ColorRD>(DefaultColors.Series);
                    Background = White;
                    BackgroundGradient = SteelBlue;
                    // The graph background and its gradient are derived from White and
                    // BackgroundGradient (SteelBlue here) with CalculateGradient weights 10 and
                    // 30. BackgroundGradient must be assigned before these two lines, or they
                    // would read the default value.
                    GraphBackground = White.CalculateGradient(BackgroundGradient, 10);
                    GraphBackgroundGradient = White.CalculateGradient(BackgroundGradient, 30);
                    Title = White;
                    GraphBorder = DarkBlue;
                    AxisTitle = RoyalBlue;
                    XAxis = RoyalBlue;
                    YAxis = RoyalBlue;
                    PolarAxis = RoyalBlue;
                    AxisNibs2D = AliceBlue;
                    AxisNibs3D = AliceBlue;
                    // Alpha 200 black is the source for the derived tick and grid colors computed
                    // after the branches. With this value the minor tick gets alpha 100, the major
                    // grid 50 and the minor grid 25.
                    AxisMajorDivTick = FromArgb(200, 0, 0, 0);
                    AxisMajorDivTick3D = FromArgb(200, 0, 0, 0);
                    AxisLabels = MidnightBlue;
                    AnnotationBorder = DarkBlue;
                    AnnotationArrow = DarkBlue;
                    AnnotFill = SkyBlue;
                    AnnotFillGradient = MidnightBlue;
                    Annottext = White;
                    LegendBox = DodgerBlue;
                    LegendBoxGradient = MidnightBlue;
                    // The four-argument FromArgb takes alpha first. Here the WM_NCMOUSEMOVE
                    // constant is the alpha of a dark blue border, and the legend shadow below
                    // uses it the same way.
                    LegendBoxBorder = FromArgb(WM_NCMOUSEMOVE, 0, 0, 200);
                    LegendBoxCategory = Cyan;
                    LegendBoxText = AliceBlue;
                    LegendBoxCheckBox = MidnightBlue;
                    LegendBoxCheckMark = Aqua;
                    LegendBoxShadow = FromArgb(WM_NCMOUSEMOVE, 0, 0, 64);
                    LegendBoxValueLabels = AliceBlue;
                    LegendBoxValueUnits = AliceBlue;
                    // The two-argument FromArgb lays alpha 120 over Navy, giving a translucent
                    // cursor line.
                    DefaultLineSeriesCursor = FromArgb(120, Navy);
                    ZoomRectangle = FromArgb(200, 0, 0, 100);
                    ZoomOutRectangle = FromArgb(200, 0, 0, 100);
                    ZoomRectangleFill = FromArgb(30, 0, 192, 255);
                    ZoomOutRectangleFill = FromArgb(30, 0, 192, 255);
                    LineSeriesMinorTicks = MidnightBlue;
                    // This turns on the blend of series colors with LineSeriesMinorTicks
                    // (MidnightBlue in this branch). Line, high-low, bar, constant-line and pie
                    // colors in the views below are therefore mixed with it at weight 50.
                    isDark = true;
                    ScrollBarBackgroundFillColorColor = White;
                    ScrollBarBackgroundFillColorGradientColor = SteelBlue;
                    ScrollBarBorderColor1 = SteelBlue;
                    ScrollBarBorderColor2 = LightSteelBlue;
                    ScrollBarButtonOptionsBorderColor = LightSteelBlue;
                    ScrollBarButtonOptionsColor1 = White;
                    ScrollBarButtonOptionsColor2 = SteelBlue;
                    ScrollBarButtonOptionsIconBorderColor = LightSteelBlue;
                    ScrollBarButtonOptionsIconColor1 = Black;
                    ScrollBarButtonOptionsIconColor2 = SteelBlue;
                    ScrollBarScrollThumbOptionsBorderColor = LightSteelBlue;
                    ScrollBarScrollThumbOptionsColor1 = White;
                    ScrollBarScrollThumbOptionsColor2 = SteelBlue;
                    CursorText = AliceBlue;
                }
                else if (theme == ColorTheme.LightGray)
                {
                    // LightGray follows the SkyBlue layout with neutral grays: the same series
                    // list, the same tick alpha of 200, and isDark true again. The blend partner
                    // is DarkGray here.
                    series = ExtensionsClass.ConvertArray<ColorRD>(DefaultColors.Series);
                    Background = White;
                    BackgroundGradient = FromArgb(210, 210, 210);
                    // Background is White in this branch, so the graph background is
                    // CalculateGradient of White with White at 10. The graph gradient uses the 210
                    // gray at weight 50.
                    GraphBackground = White.CalculateGradient(Background, 10);
                    GraphBackgroundGradient = White.CalculateGradient(BackgroundGradient, 50);
                    Title = DarkGray;
                    GraphBorder = DimGray;
                    AxisTitle = DarkGray;
                    // The three axis colors put the same constant in red, green and blue, which
                    // gives a neutral gray. The polar and Smith views later read PolarAxis for
                    // their axis lines and grids, so this line also sets their grid tone.
                    XAxis = FromArgb(WM_NCMOUSEMOVE, WM_NCMOUSEMOVE, WM_NCMOUSEMOVE);
                    YAxis = FromArgb(WM_NCMOUSEMOVE, WM_NCMOUSEMOVE, WM_NCMOUSEMOVE);
                    PolarAxis = FromArgb(WM_NCMOUSEMOVE, WM_NCMOUSEMOVE, WM_NCMOUSEMOVE);
                    AxisNibs2D = DimGray;
                    AxisNibs3D = DimGray;
                    AxisMajorDivTick = FromArgb(200, 0, 0, 0);
                    AxisMajorDivTick3D = FromArgb(200, 0, 0, 0);
                    AxisLabels = FromArgb(50, 50, 50);
                    AnnotationBorder = FromArgb(100, 100, 100);
                    AnnotationArrow = FromArgb(100, 100, 100);
                    AnnotFill = FromArgb(200, 200, 200);
                    AnnotFillGradient = FromArgb(150, 150, 150);
                    Annottext = Black;
                    LegendBox = WhiteSmoke;
                    LegendBoxGradient = Gainsboro;
                    LegendBoxBorder = FromArgb(WM_NCMOUSEMOVE, 150, 150, 150);
                    LegendBoxCategory = Black;
                    LegendBoxText = FromArgb(30, 30, 30);
                    LegendBoxCheckBox = Black;
                    LegendBoxCheckMark = DimGray;
                    LegendBoxShadow = FromArgb(WM_NCMOUSEMOVE, 0, 0, 0);
                    LegendBoxValueLabels = Black;
                    LegendBoxValueUnits = Black;
                    // Alpha 120 is laid over a dark gray of 40 in each channel for the cursor
                    // line, the same translucency the SkyBlue branch uses.
                    DefaultLineSeriesCursor = FromArgb(120, FromArgb(40, 40, 40));
                    ZoomRectangle = FromArgb(200, 50, 50, 50);
                    ZoomOutRectangle = FromArgb(200, 50, 50, 50);
                    ZoomRectangleFill = FromArgb(30, 50, 50, 50);
                    ZoomOutRectangleFill = FromArgb(30, 50, 50, 50);
                    // LineSeriesMinorTicks here is DarkGray, the blend partner for series colors
                    // since isDark is also true in this branch.
                    LineSeriesMinorTicks = DarkGray;
                    isDark = true;
                    ScrollBarBackgroundFillColorColor = White;
                    ScrollBarBackgroundFillColorGradientColor = DarkGray;
                    ScrollBarBorderColor1 = DarkGray;
                    ScrollBarBorderColor2 = LightGray;
                    ScrollBarButtonOptionsBorderColor = LightGray;
                    ScrollBarButtonOptionsColor1 = White;
                    ScrollBarButtonOptionsColor2 = DarkGray;
                    ScrollBarButtonOptionsIconBorderColor = Silver;
                    ScrollBarButtonOptionsIconColor1 = Black;
                    ScrollBarButtonOptionsIconColor2 = DarkGray;
                    ScrollBarScrollThumbOptionsBorderColor = LightGray;
                    ScrollBarScrollThumbOptionsColor1 = White;
                    ScrollBarScrollThumbOptionsColor2 = DarkGray;
                    // The cursor header text uses the same 30 gray as the legend text in this
                    // branch.
                    CursorText = FromArgb(30, 30, 30);
                }

                // These tones come from AxisMajorDivTick by integer division of its alpha, keeping
                // its RGB. Example with alpha 200: tickLine3D gets 100, tickMajorGrid3D gets 50,
                // and tickMinorGrid3D takes a quarter of tickLine3D, which is 25. With alpha 255
                // the results truncate to 127, 63 and 31. They feed the XY axes directly and the
                // polar axes after a new alpha is set.
                ColorRD tickLine3D = FromArgb(AxisMajorDivTick.A / 2, AxisMajorDivTick.R, AxisMajorDivTick.G, AxisMajorDivTick.B);
                ColorRD tickMajorGrid3D = FromArgb(AxisMajorDivTick.A / 4, AxisMajorDivTick.R, AxisMajorDivTick.G, AxisMajorDivTick.B);
                ColorRD tickMinorGrid3D = FromArgb(tickLine3D.A / 4, tickLine3D.R, tickLine3D.G, tickLine3D.B);

                // The same halving and quartering is applied to AxisMajorDivTick3D. These three
                // tones are used only for the 3D view's axes, so 2D and 3D tick tones can be
                // themed separately.
                ColorRD tickMajor3D = FromArgb(AxisMajorDivTick3D.A / 2, AxisMajorDivTick3D.R, AxisMajorDivTick3D.G, AxisMajorDivTick3D.B);
                ColorRD tickMajorGrid3D2 = FromArgb(AxisMajorDivTick3D.A / 4, AxisMajorDivTick3D.R, AxisMajorDivTick3D.G, AxisMajorDivTick3D.B);
                ColorRD tickMinorGrid3D2 = FromArgb(tickMajor3D.A / 4, tickMajor3D.R, tickMajor3D.G, tickMajor3D.B);

                //Title
                m_title.m_color = Title;

                //Background
                m_fillBackground.m_color = Background;
                // The title and chart background are written straight into their fields, with no
                // UI twin, and regardless of which views exist. The view elements below go through
                // ChartTools instead.
                m_fillBackground.m_colorGradient = BackgroundGradient;

                /////////////VIEWXY STARTS/////////////
                if (m_viewXY != null)
                {
                    // This block runs only when the XY view exists. "old" is a local alias of the
                    // current view, and all writes change it in place.
                    Views.ViewXY.ViewXY old = this.m_viewXY;

                    //Graph background
                    if (old.m_fillGraph != null)
                    {
                        // ChartTools.SetColor receives the ColorRD field and its UI counterpart by
                        // ref, together with the new value. The same three-argument pattern is
                        // used for most elements below. The graph fill is skipped when it is null.
                        ChartTools.SetColor(ref old.m_fillGraph.m_color, GraphBackground, ref old.m_fillGraph.m_colorUI);
                        ChartTools.SetColor(ref old.m_fillGraph.m_colorGradient, GraphBackgroundGradient, ref old.m_fillGraph.m_colorGradientUI);
                    }
                    // GraphBorder colors the margin border around the XY graph area.
                    ChartTools.SetColor(ref old.m_tbMarginBorder.m_Color, GraphBorder, ref old.m_tbMarginBorder.m_ColorUI);

                    // Each of the four zoom rectangle parts is null-checked separately. A missing
                    // part is simply skipped and the others are still colored.
                    if (old.m_zoomPanOptions != null)
                    {
                        if (old.m_zoomPanOptions.m_zoomRectLine != null)
                        {
                            ChartTools.SetColor(ref old.m_zoomPanOptions.m_zoomRectLine.m_color, ZoomRectangle, ref old.m_zoomPanOptions.m_zoomRectLine.m_colorUI);
                        }

                        if (old.m_zoomPanOptions.m_zoomOutRectLine != null)
                        {
                            ChartTools.SetColor(ref old.m_zoomPanOptions.m_zoomOutRectLine.m_color, ZoomOutRectangle, ref old.m_zoomPanOptions.m_zoomOutRectLine.m_colorUI);
                        }

                        if (old.m_zoomPanOptions.m_zoomRectFill != null)
                        {
                            ChartTools.SetColor(ref old.m_zoomPanOptions.m_zoomRectFill.m_color, ZoomRectangleFill, ref old.m_zoomPanOptions.m_zoomRectFill.m_colorUI);
                        }

                        if (old.m_zoomPanOptions.m_zoomOutRectFill != null)
                        {
                            ChartTools.SetColor(ref old.m_zoomPanOptions.m_zoomOutRectFill.m_color, ZoomOutRectangleFill, ref old.m_zoomPanOptions.m_zoomOutRectFill.m_colorUI);
                        }
                    }

                    if (old.m_listXAxes != null)
                    {
                        // On X axes, the title, major ticks, labels, axis line and scale nib take
                        // palette colors directly. The minor ticks and both grids take the
                        // alpha-reduced tones derived from AxisMajorDivTick.
                        foreach (var axis in old.m_listXAxes)
                        {
                            ChartTools.SetColor(ref axis.m_title.m_color, AxisTitle, ref axis.m_title.m_colorUI);
                            ChartTools.SetColor(ref axis.m_majorTickStyle.m_color, AxisMajorDivTick, ref axis.m_majorTickStyle.m_colorUI);
                            // The minor tick uses tickLine3D; with a tick alpha of 200 that color
                            // has alpha 100.
                            ChartTools.SetColor(ref axis.m_minorTickStyle.m_color, tickLine3D, ref axis.m_minorTickStyle.m_colorUI);
                            ChartTools.SetColor(ref axis.m_majorGrid.m_color, tickMajorGrid3D, ref axis.m_majorGrid.m_colorUI);
                            ChartTools.SetColor(ref axis.m_minorGrid.m_color, tickMinorGrid3D, ref axis.m_minorGrid.m_colorUI);
                            ChartTools.SetColor(ref axis.m_labelsFontColor, AxisLabels, ref axis.m_labelsFontColorUI);
                            ChartTools.SetColor(ref axis.m_axisColor, XAxis, ref axis.m_axisColorUI);
                            ChartTools.SetColor(ref axis.m_scaleNib.m_color, AxisNibs2D, ref axis.m_scaleNib.m_colorUI);
                        }
                    }

                    if (old.m_listYAxes != null)
                    {
                        // Y axes receive the same eight assignments as the X axes, from identical
                        // source colors, so both directions render alike.
                        foreach (var axis in old.m_listYAxes)
                        {
                            ChartTools.SetColor(ref axis.m_title.m_color, AxisTitle, ref axis.m_title.m_colorUI);
                            ChartTools.SetColor(ref axis.m_majorTickStyle.m_color, AxisMajorDivTick, ref axis.m_majorTickStyle.m_colorUI);
                            ChartTools.SetColor(ref axis.m_minorTickStyle.m_color, tickLine3D, ref axis.m_minorTickStyle.m_colorUI);
                            ChartTools.SetColor(ref axis.m_majorGrid.m_color, tickMajorGrid3D, ref axis.m_majorGrid.m_colorUI);
                            ChartTools.SetColor(ref axis.m_minorGrid.m_color, tickMinorGrid3D, ref axis.m_minorGrid.m_colorUI);
                            ChartTools.SetColor(ref axis.m_labelsFontColor, AxisLabels, ref axis.m_labelsFontColorUI);
                            ChartTools.SetColor(ref axis.m_axisColor, XAxis, ref axis.m_axisColorUI);
                            ChartTools.SetColor(ref axis.m_scaleNib.m_color, AxisNibs2D, ref axis.m_scaleNib.m_colorUI);
                        }
                    }

                    if (old.m_listAnnotations != null)
                    {
                        // Annotation border, arrow, fill (two colors) and text take the palette's
                        // annotation colors. The same five assignments are repeated for the 3D,
                        // polar, Smith and pie views.
                        foreach (var ann in old.m_listAnnotations)
                        {
                            ChartTools.SetColor(ref ann.m_lineStyleBorder.m_color, AnnotationBorder, ref ann.m_lineStyleBorder.m_colorUI);
                            ChartTools.SetColor(ref ann.m_lineStyleArrow.m_color, AnnotationArrow, ref ann.m_lineStyleArrow.m_colorUI);
                            ChartTools.SetColor(ref ann.m_fill.m_color, AnnotFill, ref ann.m_fill.m_colorUI);
                            ChartTools.SetColor(ref ann.m_fill.m_colorGradient, AnnotFillGradient, ref ann.m_fill.m_colorGradientUI);
                            ChartTools.SetColor(ref ann.m_textStyle.m_color, Annottext, ref ann.m_textStyle.m_colorUI);
                        }
                    }

                    //LINESERIES COLORING START
                    int ix = 0;
                    // Series are colored by position: each gets series[ix % series.Length], so
                    // with a five-entry palette the sixth series wraps to entry 0. When isDark is
                    // set, the entry is blended with LineSeriesMinorTicks at 50 before ToColor,
                    // because the line style's SetColor takes a Color. The series array must be
                    // non-empty, or the modulo throws DivideByZeroException as soon as any series
                    // exists.
                    foreach (var line in old.GetAllLineSeries())
                    {
                        if (isDark)
                        {
                            // Example: with isDark, the third line (ix 2) takes series[2], passes
                            // it through CalculateGradient with LineSeriesMinorTicks and 50, and
                            // then converts it to Color.
                            line.m_lineStyle.SetColor(ExtensionsClass.ToColor(series[ix % series.Length].CalculateGradient(LineSeriesMinorTicks, 50)));
                        }
                        else
                        {
                            line.m_lineStyle.SetColor(ExtensionsClass.ToColor(series[ix % series.Length]));
                        }
                        ix++;
                    }

                    // The index resets for each series family. A line series and a sample data
                    // block series at the same position therefore get the same palette entry. Here
                    // the color is assigned through the Color property rather than a line style.
                    ix = 0;
                    foreach (var line in old.m_listSampleDataBlockSeries)
                    {
                        if (isDark)
                        {
                            // The same isDark rule applies as for line series, with the result
                            // converted by ToColor before assignment.
                            line.Color = ExtensionsClass.ToColor(series[ix % series.Length].CalculateGradient(LineSeriesMinorTicks, 50));
                        }
                        else
                        {
                            line.Color = ExtensionsClass.ToColor(series[ix % series.Length]);
                        }
                        ix++;
                    }

                    ix = 0;
                    // Line collections follow the same rule, with their own counter starting again
                    // at 0.
                    foreach (var line in old.GetAllLineCollectionSeries())
                    {
                        if (isDark)
                        {
                            line.m_lineStyle.SetColor(ExtensionsClass.ToColor(series[ix % series.Length].CalculateGradient(LineSeriesMinorTicks, 50)));
                        }
                        else
                        {
                            line.m_lineStyle.SetColor(ExtensionsClass.ToColor(series[ix % series.Length]));
                        }
                        ix++;
                    }
                    //LINESERIES COLORING END//

                    //HIGHLOWSERIES COLORING START
                    ix = 0;
                    // High-low series take their line color by position, as above. A direct cast
                    // to Color does the conversion here instead of ExtensionsClass.ToColor.
                    foreach (var hilo in old.GetAllHighLowSeries())
                    {
                        if (isDark)
                        {
                            hilo.m_lineStyle.SetColor((Color)series[ix % series.Length].CalculateGradient(LineSeriesMinorTicks, 50));
                        }
                        else
                        {
                            hilo.m_lineStyle.SetColor((Color)series[ix % series.Length]);
                        }

                        // The fill is derived from hilo.m_lineStyle.m_color, which is read after
                        // the SetColor call above. It uses CalculateGradient with Black at 20 for
                        // the fill and with White at 40 for its gradient, so line and fill stay
                        // related.
                        ChartTools.SetColor(ref hilo.m_fill.m_color, hilo.m_lineStyle.m_color.CalculateGradient(Black, 20), ref hilo.m_fill.m_colorUI);
                        ChartTools.SetColor(ref hilo.m_fill.m_colorGradient, hilo.m_lineStyle.m_color.CalculateGradient(White, 40), ref hilo.m_fill.m_colorGradientUI);
                        ix++;
                    }//HIGHLOWSERIES COLORING END//


                    //BARSERIES COLORING START
                    ix = 0;
                    // Bars get only a fill, no line color. The positional palette entry, blended
                    // first when isDark is set, is passed through CalculateGradient with Black, 20
                    // for the fill color and with White, 40 for the gradient. A null bar list is
                    // skipped.
                    if (old.m_listBarSeries != null)
                    {
                        foreach (var bar in old.m_listBarSeries)
                        {
                            if (isDark)
                            {
                                // With isDark, two CalculateGradient calls are chained: first with
                                // LineSeriesMinorTicks at 50, then with Black or White.
                                ChartTools.SetColor(ref bar.m_fill.m_color, series[ix % series.Length].CalculateGradient(LineSeriesMinorTicks, 50).CalculateGradient(Black, 20), ref bar.m_fill.m_colorUI);
                                ChartTools.SetColor(ref bar.m_fill.m_colorGradient, series[ix % series.Length].CalculateGradient(LineSeriesMinorTicks, 50).CalculateGradient(White, 40), ref bar.m_fill.m_colorGradientUI);
                            }
                            else
                            {
                                ChartTools.SetColor(ref bar.m_fill.m_color, series[ix % series.Length].CalculateGradient(Black, 20), ref bar.m_fill.m_colorUI);
                                ChartTools.SetColor(ref bar.m_fill.m_colorGradient, series[ix % series.Length].CalculateGradient(White, 40), ref bar.m_fill.m_colorGradientUI);
                            }

                            ix++;
                        }
                    }//BARSERIES COLORING END//

                    //CONSTANTSERIES COLORING START
                    ix = 0;
                    // Constant lines use the positional entry passed through CalculateGradient
                    // with Black, 20. That is the same value the bar fill at the same position
                    // gets.
                    foreach (var constLine in old.m_listConstantLineSeries)
                    {
                        if (isDark)
                        {
                            ChartTools.SetColor(ref constLine.m_lineStyle.m_color, series[ix % series.Length].CalculateGradient(LineSeriesMinorTicks, 50).CalculateGradient(Black, 20), ref constLine.m_lineStyle.m_colorUI);
                        }
                        else
                        {
                            ChartTools.SetColor(ref constLine.m_lineStyle.m_color, series[ix % series.Length].CalculateGradient(Black, 20), ref constLine.m_lineStyle.m_colorUI);
                        }
                        ix++;
                    }//CONSTANTSERIES COLORING END//

                    // All cursors share one color, DefaultLineSeriesCursor, whatever their
                    // position.
                    if (old.m_listCursors != null)
                    {
                        foreach (var cur in old.m_listCursors)
                        {
                            ChartTools.SetColor(ref cur.m_lineStyle.m_color, DefaultLineSeriesCursor, ref cur.m_lineStyle.m_colorUI);
                        }
                    }

                    // Legend boxes are updated with SetUIColor, which takes the UI-side field
                    // first, then a Color, then the ColorRD field. Palette values are converted
                    // with ToColor or a cast. Null entries in the list are skipped.
                    if (old.m_listLegendBoxes != null)
                    {
                        foreach (var leg in old.m_listLegendBoxes)
                        {
                            if (leg != null)
                            {   //Legend Box Default Values
                                ChartTools.SetUIColor(ref leg.m_fill.m_colorUI, ExtensionsClass.ToColor(LegendBox), ref leg.m_fill.m_color);
                                ChartTools.SetUIColor(ref leg.m_fill.m_colorGradientUI, ExtensionsClass.ToColor(LegendBoxGradient), ref leg.m_fill.m_colorGradient);
                                ChartTools.SetUIColor(ref leg.m_colorBorderUI, ExtensionsClass.ToColor(LegendBoxBorder), ref leg.m_colorBorder);
                                ChartTools.SetUIColor(ref leg.m_colorCategoryUI, ExtensionsClass.ToColor(LegendBoxCategory), ref leg.m_colorCategory);
                                ChartTools.SetUIColor(ref leg.m_colorSeriesTitleUI, ExtensionsClass.ToColor(LegendBoxText), ref leg.m_colorSeriesTitle);
                                ChartTools.SetUIColor(ref leg.m_colorCheckBoxUI, ExtensionsClass.ToColor(LegendBoxCheckBox), ref leg.m_colorCheckBox);
                                // The check mark, shadow and value colors use a direct cast to
                                // Color rather than ToColor; both produce the Color argument that
                                // SetUIColor expects.
                                ChartTools.SetUIColor(ref leg.m_colorCheckMarkUI, (Color)LegendBoxCheckMark, ref leg.m_colorCheckMark);
                                ChartTools.SetUIColor(ref leg.m_shadow.m_colorUI, (Color)LegendBoxShadow, ref leg.m_shadow.m_color);
                                ChartTools.SetUIColor(ref leg.m_colorSeriesValueUI, (Color)LegendBoxValueLabels, ref leg.m_colorSeriesValue);
                                ChartTools.SetUIColor(ref leg.m_colorUnitsUI, (Color)LegendBoxValueUnits, ref leg.m_colorUnits);
                            }
                        }
                    }

                    // The header text of the data cursor's results table gets CursorText only when
                    // both the cursor and its results object exist.
                    if ((old.m_dataCursor != null) && (old.m_dataCursor.m_results != null))
                    {
                        old.m_dataCursor.m_results.SetColumnHeaderTextColor(ExtensionsClass.ToColor(CursorText));
                    }
                }
                /////////////VIEWXY ENDS/////////////

                /////////////VIEW3D STARTS/////////////
                if (m_view3D != null)
                {
                    // The 3D walls get lighting and grid strip colors from the Wall3DColors
                    // instance built above. SpecularPower is cast to float for GradientsColor.
                    GradientsColor(
                        m_view3D,
                        wallColors.Ambient,
                        wallColors.Diffuse,
                        wallColors.Emissive,
                        wallColors.Specular,
                        (float)wallColors.SpecularPower,
                        wallColors.GridStrip1,
                        wallColors.GridStrip2);
                    // Each axis returned by GetAxes takes YAxis for its line. Minor ticks use
                    // tickMajor3D, and the grids use tickMajorGrid3D2 and tickMinorGrid3D2, the
                    // tones derived from AxisMajorDivTick3D. These calls use SetUIColor, so the UI
                    // field comes first.
                    foreach (var axis in m_view3D.GetAxes())
                    {
                        ChartTools.SetUIColor(ref axis.m_axisColorUI, ExtensionsClass.ToColor(YAxis), ref axis.m_axisColor);
                        ChartTools.SetUIColor(ref axis.m_title.m_colorUI, ExtensionsClass.ToColor(AxisTitle), ref axis.m_title.m_color);
                        ChartTools.SetUIColor(ref axis.m_majorTickStyle.m_colorUI, ExtensionsClass.ToColor(AxisMajorDivTick3D), ref axis.m_majorTickStyle.m_color);
                        ChartTools.SetUIColor(ref axis.m_minorTickStyle.m_colorUI, ExtensionsClass.ToColor(tickMajor3D), ref axis.m_minorTickStyle.m_color);
                        ChartTools.SetUIColor(ref axis.m_majorGrid.m_colorUI, ExtensionsClass.ToColor(tickMajorGrid3D2), ref axis.m_majorGrid.m_color);
                        ChartTools.SetUIColor(ref axis.m_minorGrid.m_colorUI, ExtensionsClass.ToColor(tickMinorGrid3D2), ref axis.m_minorGrid.m_color);
                        ChartTools.SetUIColor(ref axis.m_labelsFontColorUI, ExtensionsClass.ToColor(AxisLabels), ref axis.m_labelsFontColor);
                        // The drag nib on 3D axes takes AxisNibs3D, separate from the 2D scale nib
                        // color.
                        ChartTools.SetUIColor(ref axis.m_axisDragNib.m_colorUI, ExtensionsClass.ToColor(AxisNibs3D), ref axis.m_axisDragNib.m_color);
                    }

                    // 3D annotations get the same five annotation colors as in the XY view.
                    foreach (var ann in m_view3D.m_listAnnotations)
                    {
                        ChartTools.SetColor(ref ann.m_lineStyleBorder.m_color, AnnotationBorder, ref ann.m_lineStyleBorder.m_colorUI);
                        ChartTools.SetColor(ref ann.m_lineStyleArrow.m_color, AnnotationArrow, ref ann.m_lineStyleArrow.m_colorUI);
                        ChartTools.SetColor(ref ann.m_fill.m_color, AnnotFill, ref ann.m_fill.m_colorUI);
                        ChartTools.SetColor(ref ann.m_fill.m_colorGradient, AnnotFillGradient, ref ann.m_fill.m_colorGradientUI);
                        ChartTools.SetColor(ref ann.m_textStyle.m_color, Annottext, ref ann.m_textStyle.m_colorUI);
                    }

                    //Legendbox3D colors
                    ChartTools.SetColor(ref m_view3D.m_legendBox3D.m_fill.m_color, LegendBox, ref m_view3D.m_legendBox3D.m_fill.m_colorUI);
                    // The 3D legend box receives the full legend palette, including value labels
                    // and units, through SetColor with the ColorRD field first.
                    ChartTools.SetColor(ref m_view3D.m_legendBox3D.m_fill.m_colorGradient, LegendBoxGradient, ref m_view3D.m_legendBox3D.m_fill.m_colorGradientUI);
                    ChartTools.SetColor(ref m_view3D.m_legendBox3D.m_colorBorder, LegendBoxBorder, ref m_view3D.m_legendBox3D.m_colorBorderUI);
                    ChartTools.SetColor(ref m_view3D.m_legendBox3D.m_colorCategory, LegendBoxCategory, ref m_view3D.m_legendBox3D.m_colorCategoryUI);
                    ChartTools.SetColor(ref m_view3D.m_legendBox3D.m_colorSeriesTitle, LegendBoxText, ref m_view3D.m_legendBox3D.m_colorSeriesTitleUI);
                    ChartTools.SetColor(ref m_view3D.m_legendBox3D.m_colorCheckBox, LegendBoxCheckBox, ref m_view3D.m_legendBox3D.m_colorCheckBoxUI);
                    ChartTools.SetColor(ref m_view3D.m_legendBox3D.m_colorCheckMark, LegendBoxCheckMark, ref m_view3D.m_legendBox3D.m_colorCheckMarkUI);
                    ChartTools.SetColor(ref m_view3D.m_legendBox3D.m_shadow.m_color, LegendBoxShadow, ref m_view3D.m_legendBox3D.m_shadow.m_colorUI);
                    ChartTools.SetColor(ref m_view3D.m_legendBox3D.m_colorSeriesValue, LegendBoxValueLabels, ref m_view3D.m_legendBox3D.m_colorSeriesValueUI);
                    ChartTools.SetColor(ref m_view3D.m_legendBox3D.m_colorUnits, LegendBoxValueUnits, ref m_view3D.m_legendBox3D.m_colorUnitsUI);
                }
                /////////////VIEW3D ENDS/////////////
                ColorRD axisColor = PolarAxis;
                // These are shared values for the polar and Smith views. Axis and grid colors both
                // come from PolarAxis, and labels come from AxisLabels. They are computed even
                // when neither view exists.
                ColorRD labelColor = AxisLabels;
                ColorRD gridColor = PolarAxis;

                // These alpha levels for polar and Smith ticks and grids are built by integer
                // halving of the WM_NCMOUSEMOVE constant. alphaHalf is alpha / 2 and alphaQuarter
                // is alphaHalf / 2, each rounded down.
                int alpha = WM_NCMOUSEMOVE;
                int alphaHalf = alpha / 2;
                int alphaQuarter = alphaHalf / 2;
                /////////////VIEWPOLAR STARTS/////////////
                if (m_viewPolar != null)
                {
                    //Graphic Options Default Values
                    Views.ViewPolar.ViewPolar old = this.m_viewPolar;

                    // In the polar view, the graph fill, zoom rectangle parts, annotations, axes,
                    // point-line series, area series and legend box are recolored. The graph fill
                    // and legend box are null-checked first.
                    if (old.m_fillGraph != null)
                    {
                        ChartTools.SetColor(ref old.m_fillGraph.m_color, GraphBackground, ref old.m_fillGraph.m_colorUI);
                        ChartTools.SetColor(ref old.m_fillGraph.m_colorGradient, GraphBackgroundGradient, ref old.m_fillGraph.m_colorGradientUI);
                    }

                    // Zoom-pan options come from GetZoomPanOptionsRound and are null-checked as a
                    // whole and then part by part, as in the XY view.
                    ZoomPanOptionsRound zoomPanOptions = old.GetZoomPanOptionsRound();
                    if (zoomPanOptions != null)
                    {
                        if (zoomPanOptions.m_zoomRectLine != null)
                        {
                            ChartTools.SetColor(ref zoomPanOptions.m_zoomRectLine.m_color, ZoomRectangle, ref zoomPanOptions.m_zoomRectLine.m_colorUI);
                        }
                        if (zoomPanOptions.m_zoomRectFill != null)
                        {
                            ChartTools.SetColor(ref zoomPanOptions.m_zoomRectFill.m_color, ZoomRectangleFill, ref zoomPanOptions.m_zoomRectFill.m_colorUI);
                        }
                        if (zoomPanOptions.m_zoomOutRectLine != null)
                        {
                            ChartTools.SetColor(ref zoomPanOptions.m_zoomOutRectLine.m_color, ZoomOutRectangle, ref zoomPanOptions.m_zoomOutRectLine.m_colorUI);
                        }
                        if (zoomPanOptions.m_zoomOutRectFill != null)
                        {
                            ChartTools.SetColor(ref zoomPanOptions.m_zoomOutRectFill.m_color, ZoomOutRectangleFill, ref zoomPanOptions.m_zoomOutRectFill.m_colorUI);
                        }
                    }

                    foreach (var ann in old.m_listAnnotations)
                    {
                        ChartTools.SetColor(ref ann.m_lineStyleBorder.m_color, AnnotationBorder, ref ann.m_lineStyleBorder.m_colorUI);
                        ChartTools.SetColor(ref ann.m_lineStyleArrow.m_color, AnnotationArrow, ref ann.m_lineStyleArrow.m_colorUI);
                        ChartTools.SetColor(ref ann.m_fill.m_color, AnnotFill, ref ann.m_fill.m_colorUI);
                        ChartTools.SetColor(ref ann.m_fill.m_colorGradient, AnnotFillGradient, ref ann.m_fill.m_colorGradientUI);
                        ChartTools.SetColor(ref ann.m_textStyle.m_color, Annottext, ref ann.m_textStyle.m_colorUI);
                    }

                    // Each polar axis gets its line and units in PolarAxis, and its angular grid
                    // in gridColor with alphaHalf. Its labels and title come from the palette, and
                    // its scale nib from PolarAxis passed through CalculateGradient with White,
                    // 30.
                    foreach (var axes in old.Axes)
                    {
                        ChartTools.SetColor(ref axes.m_axisColor, PolarAxis, ref axes.m_axisColorUI);
                        ChartTools.SetColor(ref axes.m_units.m_color, PolarAxis, ref axes.m_units.m_colorUI);

                        // The angular grid uses gridColor, which equals PolarAxis, handed to
                        // SetAlpha with alphaHalf, then cast back to ColorRD.
                        ChartTools.SetColor(ref axes.m_gridOptionsAngular.m_color, (ColorRD)SetAlpha((Color)gridColor, alphaHalf), ref axes.m_gridOptionsAngular.m_colorUI);
                        ChartTools.SetColor(ref axes.m_gridOptionsAngular.m_colLabelColor, AxisLabels, ref axes.m_gridOptionsAngular.m_colLabelColorUI);
                        ChartTools.SetColor(ref axes.m_title.m_color, AxisTitle, ref axes.m_title.m_colorUI);
                        ChartTools.SetColor(ref axes.m_scaleNib.m_color, PolarAxis.CalculateGradient(White, 30), ref axes.m_scaleNib.m_colorUI);

                        ChartTools.SetColor(ref axes.m_majorGrid.m_colLabelColor, AxisLabels, ref axes.m_majorGrid.m_colLabelColorUI);
                        ChartTools.SetColor(ref axes.m_minorGrid.m_colLabelColor, AxisLabels, ref axes.m_minorGrid.m_colLabelColorUI);

                        // The ticks and grids reuse the RGB of the XY-derived tones but are handed
                        // an explicit alpha through SetAlpha. Major ticks get alpha; minor ticks
                        // and the major grid get alphaHalf; the minor grid gets alphaQuarter.
                        ChartTools.SetColor(ref axes.m_majorTickStyle.m_color, (ColorRD)SetAlpha((Color)AxisMajorDivTick, alpha), ref axes.m_majorTickStyle.m_colorUI);
                        ChartTools.SetColor(ref axes.m_minorTickStyle.m_color, (ColorRD)SetAlpha((Color)tickLine3D, alphaHalf), ref axes.m_minorTickStyle.m_colorUI);
                        ChartTools.SetColor(ref axes.m_majorGrid.m_color, (ColorRD)SetAlpha((Color)tickMajorGrid3D, alphaHalf), ref axes.m_majorGrid.m_colorUI);
                        ChartTools.SetColor(ref axes.m_minorGrid.m_color, (ColorRD)SetAlpha((Color)tickMinorGrid3D, alphaQuarter), ref axes.m_minorGrid.m_colorUI);
                    }

                    //LINESERIES COLORING START
                    int ix = 0;
                    // Polar point-line series use the same positional palette rule and isDark
                    // blend as the XY line series, with their own counter.
                    foreach (var line in old.PointLineSeries)
                    {
                        if (isDark)
                        {
                            line.m_lineStyle.SetColor(ExtensionsClass.ToColor(series[ix % series.Length].CalculateGradient(LineSeriesMinorTicks, 50)));
                        }
                        else
                        {
                            line.m_lineStyle.SetColor(ExtensionsClass.ToColor(series[ix % series.Length]));
                        }
                        ix++;
                    }//LINESERIES COLORING END//

                    //AREASERIES COLORING START
                    List<AreaSeriesPolar> list_areaSeriesPolar = old.m_listAreaSeriesPolar;
                    // Area series index the palette by their list position i. The fill takes the
                    // entry with dataGridColor as alpha via SetAlpha, and the outline takes the
                    // entry passed through CalculateGradient with White, 30. No isDark blend is
                    // applied to area series.
                    for (int i = 0; i < list_areaSeriesPolar.Count; i++)
                    {
                        ChartTools.SetColor(ref list_areaSeriesPolar[i].m_fillColor, (ColorRD)SetAlpha((Color)series[i % series.Length], dataGridColor), ref list_areaSeriesPolar[i].m_fillColorUI);
                        // Example: the third area series (i 2) uses series[2] for both its
                        // translucent fill and its outline.
                        ChartTools.SetColor(ref list_areaSeriesPolar[i].m_lineStyle.m_color, series[i % series.Length].CalculateGradient(White, 30), ref list_areaSeriesPolar[i].m_lineStyle.m_colorUI);
                    }//AREASERIES COLORING END//

                    // The polar legend box gets fill, border, category, text, check box, check
                    // mark and shadow colors. Value label and units colors are not assigned for
                    // this view.
                    if (old.m_legendBox != null)
                    {
                        ChartTools.SetColor(ref old.m_legendBox.m_fill.m_color, LegendBox, ref old.m_legendBox.m_fill.m_colorUI);
                        ChartTools.SetColor(ref old.m_legendBox.m_fill.m_colorGradient, LegendBoxGradient, ref old.m_legendBox.m_fill.m_colorGradientUI);
                        ChartTools.SetColor(ref old.m_legendBox.m_colorBorder, LegendBoxBorder, ref old.m_legendBox.m_colorBorderUI);
                        ChartTools.SetColor(ref old.m_legendBox.m_colorCategory, LegendBoxCategory, ref old.m_legendBox.m_colorCategoryUI);
                        ChartTools.SetColor(ref old.m_legendBox.m_colorSeriesTitle, LegendBoxText, ref old.m_legendBox.m_colorSeriesTitleUI);
                        ChartTools.SetColor(ref old.m_legendBox.m_colorCheckBox, LegendBoxCheckBox, ref old.m_legendBox.m_colorCheckBoxUI);
                        ChartTools.SetColor(ref old.m_legendBox.m_colorCheckMark, LegendBoxCheckMark, ref old.m_legendBox.m_colorCheckMarkUI);
                        ChartTools.SetColor(ref old.m_legendBox.m_shadow.m_color, LegendBoxShadow, ref old.m_legendBox.m_shadow.m_colorUI);
                    }
                }
                /////////////VIEWPOLAR ENDS/////////////


                /////////////VIEWSMITH STARTS/////////////
                if (m_viewSmith != null)
                {
                    //Graphic Options Default Values
                    Views.ViewSmith.ViewSmith old = this.m_viewSmith;
                    // The Smith view mirrors the polar setup for the graph fill and the zoom
                    // rectangle parts, then colors its axis.
                    if (old.m_fillGraph != null)
                    {
                        ChartTools.SetColor(ref old.m_fillGraph.m_color, GraphBackground, ref old.m_fillGraph.m_colorUI);
                        ChartTools.SetColor(ref old.m_fillGraph.m_colorGradient, GraphBackgroundGradient, ref old.m_fillGraph.m_colorGradientUI);
                    }
                    ZoomPanOptionsRound zoomPanOptions = old.GetZoomPanOptionsRound();
                    if (zoomPanOptions != null)
                    {
                        if (zoomPanOptions.m_zoomRectLine != null)
                        {
                            ChartTools.SetColor(ref zoomPanOptions.m_zoomRectLine.m_color, ZoomRectangle, ref zoomPanOptions.m_zoomRectLine.m_colorUI);
                        }
                        if (zoomPanOptions.m_zoomRectFill != null)
                        {
                            ChartTools.SetColor(ref zoomPanOptions.m_zoomRectFill.m_color, ZoomRectangleFill, ref zoomPanOptions.m_zoomRectFill.m_colorUI);
                        }
                        if (zoomPanOptions.m_zoomOutRectLine != null)
                        {
                            ChartTools.SetColor(ref zoomPanOptions.m_zoomOutRectLine.m_color, ZoomOutRectangle, ref zoomPanOptions.m_zoomOutRectLine.m_colorUI);
                        }
                        if (zoomPanOptions.m_zoomOutRectFill != null)
                        {
                            ChartTools.SetColor(ref zoomPanOptions.m_zoomOutRectFill.m_color, ZoomOutRectangleFill, ref zoomPanOptions.m_zoomOutRectFill.m_colorUI);
                        }
                    }
                    // The real, imaginary and angular grids all use gridColor with alphaHalf, and
                    // labelColor for their labels. The angular ticks use the full alpha.
                    ChartTools.SetColor(ref old.m_Axis.m_GridOptionsReal.m_color, (ColorRD)SetAlpha((Color)gridColor, alphaHalf), ref old.m_Axis.m_GridOptionsReal.m_colorUI);
                    ChartTools.SetColor(ref old.m_Axis.m_gridOptionsAngular.m_color, (ColorRD)SetAlpha((Color)gridColor, alphaHalf), ref old.m_Axis.m_gridOptionsAngular.m_colorUI);
                    ChartTools.SetColor(ref old.m_Axis.m_gridOptionsAngular.m_colLabelColor, labelColor, ref old.m_Axis.m_gridOptionsAngular.m_colLabelColorUI);
                    ChartTools.SetColor(ref old.m_Axis.m_AngularTickStyle.m_color, (ColorRD)SetAlpha((Color)gridColor, alpha), ref old.m_Axis.m_AngularTickStyle.m_colorUI);
                    ChartTools.SetColor(ref old.m_Axis.m_GridOptionsReal.m_colLabelColor, labelColor, ref old.m_Axis.m_GridOptionsReal.m_colLabelColorUI);

                    ChartTools.SetColor(ref old.m_Axis.m_GridOptionsImg.m_colLabelColor, labelColor, ref old.m_Axis.m_GridOptionsImg.m_colLabelColorUI);
                    ChartTools.SetColor(ref old.m_Axis.m_GridOptionsImg.m_color, (ColorRD)SetAlpha((Color)gridColor, alphaHalf), ref old.m_Axis.m_GridOptionsImg.m_colorUI);

                    // The axis line and units take axisColor, which is PolarAxis.
                    ChartTools.SetColor(ref old.m_Axis.m_axisColor, axisColor, ref old.m_Axis.m_axisColorUI);
                    ChartTools.SetColor(ref old.m_Axis.m_units.m_color, axisColor, ref old.m_Axis.m_units.m_colorUI);
                    // m_viewSmith and old refer to the same view here, so these are the Smith
                    // view's own annotations.
                    foreach (var ann in m_viewSmith.m_listAnnotations)
                    {
                        ChartTools.SetColor(ref ann.m_lineStyleBorder.m_color, AnnotationBorder, ref ann.m_lineStyleBorder.m_colorUI);
                        ChartTools.SetColor(ref ann.m_lineStyleArrow.m_color, AnnotationArrow, ref ann.m_lineStyleArrow.m_colorUI);
                        ChartTools.SetColor(ref ann.m_fill.m_color, AnnotFill, ref ann.m_fill.m_colorUI);
                        ChartTools.SetColor(ref ann.m_fill.m_colorGradient, AnnotFillGradient, ref ann.m_fill.m_colorGradientUI);
                        ChartTools.SetColor(ref ann.m_textStyle.m_color, Annottext, ref ann.m_textStyle.m_colorUI);
                    }
                    // The Smith legend box gets the same seven legend assignments as the polar
                    // legend box.
                    if (old.m_legendBox != null)
                    {
                        ChartTools.SetColor(ref old.m_legendBox.m_fill.m_color, LegendBox, ref old.m_legendBox.m_fill.m_colorUI);
                        ChartTools.SetColor(ref old.m_legendBox.m_fill.m_colorGradient, LegendBoxGradient, ref old.m_legendBox.m_fill.m_colorGradientUI);
                        ChartTools.SetColor(ref old.m_legendBox.m_colorBorder, LegendBoxBorder, ref old.m_legendBox.m_colorBorderUI);
                        ChartTools.SetColor(ref old.m_legendBox.m_colorCategory, LegendBoxCategory, ref old.m_legendBox.m_colorCategoryUI);
                        ChartTools.SetColor(ref old.m_legendBox.m_colorSeriesTitle, LegendBoxText, ref old.m_legendBox.m_colorSeriesTitleUI);
                        ChartTools.SetColor(ref old.m_legendBox.m_colorCheckBox, LegendBoxCheckBox, ref old.m_legendBox.m_colorCheckBoxUI);
                        ChartTools.SetColor(ref old.m_legendBox.m_colorCheckMark, LegendBoxCheckMark, ref old.m_legendBox.m_colorCheckMarkUI);
                        ChartTools.SetColor(ref old.m_legendBox.m_shadow.m_color, LegendBoxShadow, ref old.m_legendBox.m_shadow.m_colorUI);
                    }
                }
                /////////////VIEWSMITH ENDS/////////////
                /////////////VIEWPIE3D STARTS/////////////
                if (m_viewPie3D != null)
                {
                    //Graphic Options
                    Views.ViewPie3D.ViewPie3D old = this.m_viewPie3D;

                    // In the 3D pie view, annotations, slice colors and the pie legend box are
                    // recolored, each only where its list or object is not null.
                    if (old.m_listAnnotations != null)
                    {
                        foreach (var ann in old.m_listAnnotations)
                        {
                            ChartTools.SetColor(ref ann.m_lineStyleBorder.m_color, AnnotationBorder, ref ann.m_lineStyleBorder.m_colorUI);
                            ChartTools.SetColor(ref ann.m_lineStyleArrow.m_color, AnnotationArrow, ref ann.m_lineStyleArrow.m_colorUI);
                            ChartTools.SetColor(ref ann.m_fill.m_color, AnnotFill, ref ann.m_fill.m_colorUI);
                            ChartTools.SetColor(ref ann.m_fill.m_colorGradient, AnnotFillGradient, ref ann.m_fill.m_colorGradientUI);
                            ChartTools.SetColor(ref ann.m_textStyle.m_color, Annottext, ref ann.m_textStyle.m_colorUI);
                        }
                    }

                    int ix = 0;
                    // Each slice takes the positional palette entry, blended with
                    // LineSeriesMinorTicks at 50 when isDark is set, written to m_colorPie and its
                    // UI twin. A null item list leaves the slices untouched.
                    if (old.m_listPieItems != null)
                    {
                        foreach (var pie in old.m_listPieItems)
                        {
                            if (isDark)
                            {
                                ChartTools.SetColor(ref pie.m_colorPie, series[ix % series.Length].CalculateGradient(LineSeriesMinorTicks, 50), ref pie.m_colorPieUI);
                            }
                            else
                                ChartTools.SetColor(ref pie.m_colorPie, series[ix % series.Length], ref pie.m_colorPieUI);
                            ix++;
                        }
                    }


                    // The pie legend receives the legend palette, including value labels and
                    // units, but no category color.
                    if (old.m_legendBox3DPie != null)
                    {
                        ChartTools.SetColor(ref old.m_legendBox3DPie.m_fill.m_color, LegendBox, ref old.m_legendBox3DPie.m_fill.m_colorUI);
                        ChartTools.SetColor(ref old.m_legendBox3DPie.m_fill.m_colorGradient, LegendBoxGradient, ref old.m_legendBox3DPie.m_fill.m_colorGradientUI);
                        ChartTools.SetColor(ref old.m_legendBox3DPie.m_colorBorder, LegendBoxBorder, ref old.m_legendBox3DPie.m_colorBorderUI);
                        ChartTools.SetColor(ref old.m_legendBox3DPie.m_colorSeriesTitle, LegendBoxText, ref old.m_legendBox3DPie.m_colorSeriesTitleUI);
                        ChartTools.SetColor(ref old.m_legendBox3DPie.m_colorCheckBox, LegendBoxCheckBox, ref old.m_legendBox3DPie.m_colorCheckBoxUI);
                        ChartTools.SetColor(ref old.m_legendBox3DPie.m_colorCheckMark, LegendBoxCheckMark, ref old.m_legendBox3DPie.m_colorCheckMarkUI);
                        ChartTools.SetColor(ref old.m_legendBox3DPie.m_shadow.m_color, LegendBoxShadow, ref old.m_legendBox3DPie.m_shadow.m_colorUI);
                        ChartTools.SetColor(ref old.m_legendBox3DPie.m_colorSeriesValue, LegendBoxValueLabels, ref old.m_legendBox3DPie.m_colorSeriesValueUI);
                        ChartTools.SetColor(ref old.m_legendBox3DPie.m_colorUnits, LegendBoxValueUnits, ref old.m_legendBox3DPie.m_colorUnitsUI);
                    }
                }
                /////////////VIEWPIE3D ENDS/////////////

                foreach (var item in this.m_listHorizontalScrollBars)
                {
                    // Horizontal scroll bars belong to the chart rather than to a view, so they
                    // are recolored for every theme that reaches this branch. Each bar gets
                    // background fill and gradient, two border colors, arrow button shape and icon
                    // colors, and thumb shape colors.
                    ChartTools.SetColor(ref item.m_backgroundFill.m_color, ScrollBarBackgroundFillColorColor, ref item.m_backgroundFill.m_colorUI);
                    ChartTools.SetColor(ref item.m_backgroundFill.m_colorGradient, ScrollBarBackgroundFillColorGradientColor, ref item.m_backgroundFill.m_colorGradientUI);

                    // The scroll bar border is drawn from two colors, each with its own UI twin.
                    ChartTools.SetColor(ref item.m_border.m_color1, ScrollBarBorderColor1, ref item.m_border.m_color1UI);
                    ChartTools.SetColor(ref item.m_border.m_color2, ScrollBarBorderColor2, ref item.m_border.m_color2UI);

                    // Arrow buttons take a shape border plus two shape colors.
                    ChartTools.SetColor(ref item.m_buttonOptions.m_buttonShape.m_colorBorder, ScrollBarButtonOptionsBorderColor, ref item.m_buttonOptions.m_buttonShape.m_colorBorderUI);
                    ChartTools.SetColor(ref item.m_buttonOptions.m_buttonShape.m_color1, ScrollBarButtonOptionsColor1, ref item.m_buttonOptions.m_buttonShape.m_color1UI);
                    ChartTools.SetColor(ref item.m_buttonOptions.m_buttonShape.m_color2, ScrollBarButtonOptionsColor2, ref item.m_buttonOptions.m_buttonShape.m_color2UI);

                    // The icons drawn on the buttons have their own two colors and a border,
                    // separate from the button shape.
                    ChartTools.SetColor(ref item.m_buttonOptions.m_symbol.m_color1, ScrollBarButtonOptionsIconColor1, ref item.m_buttonOptions.m_symbol.m_color1UI);
                    ChartTools.SetColor(ref item.m_buttonOptions.m_symbol.m_color2, ScrollBarButtonOptionsIconColor2, ref item.m_buttonOptions.m_symbol.m_color2UI);
                    ChartTools.SetColor(ref item.m_buttonOptions.m_symbol.m_colorBorder, ScrollBarButtonOptionsIconBorderColor, ref item.m_buttonOptions.m_symbol.m_colorBorderUI);

                    // The scroll thumb uses the same shape layout as the buttons, with its own
                    // border and two colors.
                    ChartTools.SetColor(ref item.m_scrollThumbOptions.m_buttonShape.m_colorBorder, ScrollBarScrollThumbOptionsBorderColor, ref item.m_scrollThumbOptions.m_buttonShape.m_colorBorderUI);
                    ChartTools.SetColor(ref item.m_scrollThumbOptions.m_buttonShape.m_color1, ScrollBarScrollThumbOptionsColor1, ref item.m_scrollThumbOptions.m_buttonShape.m_color1UI);
                    ChartTools.SetColor(ref item.m_scrollThumbOptions.m_buttonShape.m_color2, ScrollBarScrollThumbOptionsColor2, ref item.m_scrollThumbOptions.m_buttonShape.m_color2UI);
                }
                // Vertical scroll bars get exactly the same thirteen assignments from the same
                // locals, so both orientations always match.
                foreach (var item in this.m_listVerticalScrollBars)
                {
                    ChartTools.SetColor(ref item.m_backgroundFill.m_color, ScrollBarBackgroundFillColorColor, ref item.m_backgroundFill.m_colorUI);
                    ChartTools.SetColor(ref item.m_backgroundFill.m_colorGradient, ScrollBarBackgroundFillColorGradientColor, ref item.m_backgroundFill.m_colorGradientUI);

                    ChartTools.SetColor(ref item.m_border.m_color1, ScrollBarBorderColor1, ref item.m_border.m_color1UI);
                    ChartTools.SetColor(ref item.m_border.m_color2, ScrollBarBorderColor2, ref item.m_border.m_color2UI);

                    ChartTools.SetColor(ref item.m_buttonOptions.m_buttonShape.m_colorBorder, ScrollBarButtonOptionsBorderColor, ref item.m_buttonOptions.m_buttonShape.m_colorBorderUI);
                    ChartTools.SetColor(ref item.m_buttonOptions.m_buttonShape.m_color1, ScrollBarButtonOptionsColor1, ref item.m_buttonOptions.m_buttonShape.m_color1UI);
                    ChartTools.SetColor(ref item.m_buttonOptions.m_buttonShape.m_color2, ScrollBarButtonOptionsColor2, ref item.m_buttonOptions.m_buttonShape.m_color2UI);

                    ChartTools.SetColor(ref item.m_buttonOptions.m_symbol.m_color1, ScrollBarButtonOptionsIconColor1, ref item.m_buttonOptions.m_symbol.m_color1UI);
                    ChartTools.SetColor(ref item.m_buttonOptions.m_symbol.m_color2, ScrollBarButtonOptionsIconColor2, ref item.m_buttonOptions.m_symbol.m_color2UI);
                    ChartTools.SetColor(ref item.m_buttonOptions.m_symbol.m_colorBorder, ScrollBarButtonOptionsIconBorderColor, ref item.m_buttonOptions.m_symbol.m_colorBorderUI);

                    ChartTools.SetColor(ref item.m_scrollThumbOptions.m_buttonShape.m_colorBorder, ScrollBarScrollThumbOptionsBorderColor, ref item.m_scrollThumbOptions.m_buttonShape.m_colorBorderUI);
                    ChartTools.SetColor(ref item.m_scrollThumbOptions.m_buttonShape.m_color1, ScrollBarScrollThumbOptionsColor1, ref item.m_scrollThumbOptions.m_buttonShape.m_color1UI);
                    ChartTools.SetColor(ref item.m_scrollThumbOptions.m_buttonShape.m_color2, ScrollBarScrollThumbOptionsColor2, ref item.m_scrollThumbOptions.m_buttonShape.m_color2UI);
                }
            }
        }
    }
}
