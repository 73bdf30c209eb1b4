/*
 * Applies the colors of a ThemeBasics object to the chart's title, its background, each view (XY,
 * 3D, polar, Smith, 3D pie) whose field is non-null, and finally the horizontal and vertical
 * scroll bars. The method first derives shared local colors from the theme, then walks each view's
 * axes, series, annotations and legends and writes their colors. Per-item colors come from one
 * palette array, rebuilt for each group to match that group's count, so indexing restarts at 0 for
 * every group. Series that take value-range palettes each get a new ValueRangePalette filled step
 * by step from theme.CustomPalette.
 */
namespace Arction.Wpf.ChartingMVVM
{
    /// <summary>
    /// Chart control.
    /// </summary>
    public sealed partial class LightningChart : System.Windows.Controls.ContentControl, System.Windows.IWeakEventListener, IChartNode, IChartNodeInt, System.IDisposable
    {
        /// <summary>
        /// Takes a theme and pushes its colors into the chart's objects in a fixed order: title and
        /// background, then the XY, 3D, polar, Smith and 3D pie views, each only when its field is
        /// non-null, then the scroll bars. Most writes use SetCurrentValue. In WPF this changes a
        /// dependency property's effective value without replacing its value source, so bindings on
        /// those properties stay in place. Nothing is returned. Calling it again with another theme
        /// overwrites the same properties, so the last theme applied wins.
        /// </summary>
        private void cslwq(ThemeBasics theme)
        {
            // balabel is the theme's zoom rectangle color passed through ToCurrentPlat and cast to
            // ColorRD. It is the blend target when multi-color axes mix a palette entry toward it
            // by 50, and the second color in pSeries3DColor. The zoom rectangle colors further
            // down are taken from theme.ZoomRectcolor directly, not from this variable.
            Arction.RenderingDefinitions.ColorRD balabel = (Arction.RenderingDefinitions.ColorRD)theme.ZoomRectcolor.ToCurrentPlat();
            // bfillcolor is the blend target for point-style fills, polygon gradients, band fills
            // and series event markers. In each case a palette entry is moved toward it by
            // dGradStrength through CalculateGradient.
            Arction.RenderingDefinitions.ColorRD bfillcolor = theme.ColorToGradient;
            // The one palette array shared by every group below. Each group that indexes it
            // reassigns it first with a count matching that group. Because of this, the first item
            // of every group reads entry 0, and a palette built for one group is not read by the
            // next.
            Arction.RenderingDefinitions.ColorRD[] listPalette = null;
            // iAlpha comes from theme.AlphaLevel. It is the second argument of cslob, csloa or
            // cslnz for polygon series, high-low fills, 3D polygons and rectangles, polar area
            // fills, sectors and pie slices.
            int iAlpha = theme.AlphaLevel;
            // bMasterColorTitles colors the chart title. bMasterColorLegBox becomes the series
            // title color of the XY, 3D and pie legend boxes, but not of the polar and Smith
            // legend boxes.
            Arction.RenderingDefinitions.ColorRD bMasterColorTitles = theme.ChartTitleColor;
            Arction.RenderingDefinitions.ColorRD bMasterColorLegBox = theme.LegendTextColor;
            // cbColor3 is the single symbol color that XY chart event markers and polar event
            // markers fall back to when theme.MultiColorSeries is false.
            Arction.RenderingDefinitions.ColorRD cbColor3 = theme.MarkerSingleColor;
            // Built by passing the theme's hue in degrees, saturation, strength and a fourth
            // argument of 1 to ChartTools.ColorHSVA. The result is blended by
            // ChartTools.CalcGradient toward balabel, cast to a WPF Color, with an amount of 20.
            // It is only ever the third argument of csloe, so it affects colors only where
            // theme.hwmxw is false.
            Arction.RenderingDefinitions.ColorRD pSeries3DColor = (Arction.RenderingDefinitions.ColorRD)ChartTools.CalcGradient(ChartTools.ColorHSVA(theme.MasterHueDeg,
                theme.ColorSaturation, theme.ColorStrength, 1), (System.Windows.Media.Color)balabel, 20);
            // Although the variable holds theme.AxisTitleColor, it is the default for axis labels
            // (LabelsColorProperty). Axis titles get axisColorMain in the loops below.
            Arction.RenderingDefinitions.ColorRD bMasterColorAxisTitles = (Arction.RenderingDefinitions.ColorRD)theme.AxisTitleColor;
            // The three text colors are overridden before any axis or legend loop reads them. Each
            // loop copies bMasterColorAxisTitles at the start of an iteration, and in multi-color
            // mode it also skips its own label override while this flag is set, so forced labels
            // survive MultiColorAxis. All three get the same cslny(255, 255, 255, 1d) value.
            if (theme.ForceLabelsWhite)
            {
                bMasterColorLegBox = (Arction.RenderingDefinitions.ColorRD)cslny(255, 255, 255, 1d);
                bMasterColorTitles = (Arction.RenderingDefinitions.ColorRD)cslny(255, 255, 255, 1d);
                bMasterColorAxisTitles = (Arction.RenderingDefinitions.ColorRD)cslny(255, 255, 255, 1d);
            }
            // bAxisColor is the default axis line, title and nib color. It is also the base for
            // ticks and grid lines whenever theme.MultiColorAxis is false.
            Arction.RenderingDefinitions.ColorRD bAxisColor = theme.AxisColor;
            // dGradStrength is the amount given to CalculateGradient for the series, band and
            // polygon blends. legendfillgradcolor reads theme.GradientStrength directly, which is
            // the same value.
            double dGradStrength = theme.GradientStrength;
            // The chart-wide background pair goes to m_fillBackground. The graph background pair
            // goes to the graph fill of the XY, polar and Smith views. borderColor is used only
            // for the XY margin border.
            Arction.RenderingDefinitions.ColorRD backgroundColor = theme.BackgroundColor;
            Arction.RenderingDefinitions.ColorRD backgroundGradientColor = theme.BackgroundGradientColor;
            Arction.RenderingDefinitions.ColorRD graphbackgroundColor = theme.GraphBackgroundColor;
            Arction.RenderingDefinitions.ColorRD graphbackgroundGradientColor = theme.GraphBackgroundGradientColor;
            Arction.RenderingDefinitions.ColorRD borderColor = theme.BorderColor;
            // Four gridalpha values are derived from the constant WM_NCMOUSEMOVE by halving with
            // truncation. gridalpha is used for major ticks, gridalpha1 (half) for minor ticks,
            // gridalpha2 (the same as gridalpha1) for major grid lines, and gridalpha3 (half
            // again) for minor grid lines. Each is passed to cslnz together with the grid base
            // color. For a start value of 161, the chain gives 161, 80, 80 and 40.
            int gridalpha = WM_NCMOUSEMOVE;
            // Casting the double quotient to int truncates toward zero. For non-negative inputs
            // this matches integer division, so 81 / 2.0 = 40.5 becomes 40.
            int gridalpha1 = (int)(gridalpha / (double)2);

            // gridalpha2 copies gridalpha1, so major grid lines share the minor-tick value.
            // gridalpha3 is the only further halving.
            int gridalpha2 = gridalpha1;
            int gridalpha3 = (int)(gridalpha2 / (double)2);

            // These five annotation colors are computed once and reused by every annotation loop:
            // the XY, 3D, polar, Smith and pie annotations all get the same border, arrow, fill,
            // fill gradient and text colors.
            Arction.RenderingDefinitions.ColorRD labelborderColor = (Arction.RenderingDefinitions.ColorRD)theme.AnnotationBorderColor;
            // The arrow line color is cslob(AnnotationBorderColor, 150). dGradientColor makes the
            // identical call, so the arrow color and the annotation fill's gradient color come out
            // the same.
            Arction.RenderingDefinitions.ColorRD xygradientStartColor = (Arction.RenderingDefinitions.ColorRD)cslob(theme.AnnotationBorderColor, 150);
            // The second argument is the border color's A component minus 30, clamped so it never
            // goes below 0. For example, A = 255 gives 225, A = 31 gives 1, and A = 30 or A = 10
            // both give 0, because the test needs A to be strictly greater than 30.
            Arction.RenderingDefinitions.ColorRD xygradientColor = (Arction.RenderingDefinitions.ColorRD)cslob(theme.AnnotationBorderColor, theme.AnnotationBorderColor.A > 30 ? theme.AnnotationBorderColor.A - 30 : 0);
            Arction.RenderingDefinitions.ColorRD dGradientColor = (Arction.RenderingDefinitions.ColorRD)cslob(theme.AnnotationBorderColor, 150);
            // labelfillColor2 is the annotation text color, taken unchanged from
            // theme.AnnotationTextColor.
            Arction.RenderingDefinitions.ColorRD labelfillColor2 = (Arction.RenderingDefinitions.ColorRD)theme.AnnotationTextColor;
            // The zoom-in and zoom-out rectangle lines both get cslob(ZoomRectcolor, 150), and
            // both rectangle fills get cslob(ZoomRectcolor, 50). The same four values are reused
            // for the XY, polar and Smith zoom options.
            Arction.RenderingDefinitions.ColorRD ZoomColor3 = (Arction.RenderingDefinitions.ColorRD)cslob(theme.ZoomRectcolor, 150);
            Arction.RenderingDefinitions.ColorRD ZoomColor4 = (Arction.RenderingDefinitions.ColorRD)cslob(theme.ZoomRectcolor, 150);
            Arction.RenderingDefinitions.ColorRD ZoomColor5 = (Arction.RenderingDefinitions.ColorRD)cslob(theme.ZoomRectcolor, 50);
            Arction.RenderingDefinitions.ColorRD ZoomColor6 = (Arction.RenderingDefinitions.ColorRD)cslob(theme.ZoomRectcolor, 50);
            // All scroll bar colors are derived here and applied identically to horizontal and
            // vertical scroll bars at the end. The background fill color with 150 and 100 gives
            // the background fill and its gradient, 255 and 200 give the two border colors, and
            // 230, 180 and 175 give the button symbol border, Color1 and Color2.
            Arction.RenderingDefinitions.ColorRD ScrollbarFillColor1 = (Arction.RenderingDefinitions.ColorRD)cslob(theme.ScrollBarBackgroundFillColor, 150);
            Arction.RenderingDefinitions.ColorRD ScrollbarFillColor2 = (Arction.RenderingDefinitions.ColorRD)cslob(theme.ScrollBarBackgroundFillColor, 100);
            Arction.RenderingDefinitions.ColorRD ScrollbarBorderColor1 = (Arction.RenderingDefinitions.ColorRD)cslob(theme.ScrollBarBackgroundFillColor, 255);
            Arction.RenderingDefinitions.ColorRD ScrollbarBorderColor2 = (Arction.RenderingDefinitions.ColorRD)cslob(theme.ScrollBarBackgroundFillColor, 200);
            // From the front fill color: 240, the constant WM_DISPLAYCHANGE and 100 give the
            // button shape's border, Color1 and Color2, while 255, 80 and 150 further down give
            // the scroll thumb's border, Color1 and Color2.
            Arction.RenderingDefinitions.ColorRD ScrollbarFillColor3 = (Arction.RenderingDefinitions.ColorRD)cslob(theme.ScrollBarFrontFillColor, 240);
            Arction.RenderingDefinitions.ColorRD ScrollbarFillColor4 = (Arction.RenderingDefinitions.ColorRD)cslob(theme.ScrollBarFrontFillColor, WM_DISPLAYCHANGE);
            Arction.RenderingDefinitions.ColorRD ScrollbarFillColor5 = (Arction.RenderingDefinitions.ColorRD)cslob(theme.ScrollBarFrontFillColor, 100);
            Arction.RenderingDefinitions.ColorRD ScrollbarBorderColor3 = (Arction.RenderingDefinitions.ColorRD)cslob(theme.ScrollBarBackgroundFillColor, 230);
            Arction.RenderingDefinitions.ColorRD ScrollbarBorderColor4 = (Arction.RenderingDefinitions.ColorRD)cslob(theme.ScrollBarBackgroundFillColor, 180);
            Arction.RenderingDefinitions.ColorRD ScrollbarBorderColor5 = (Arction.RenderingDefinitions.ColorRD)cslob(theme.ScrollBarBackgroundFillColor, 175);
            Arction.RenderingDefinitions.ColorRD ScrollbarHighlightColor1 = (Arction.RenderingDefinitions.ColorRD)cslob(theme.ScrollBarFrontFillColor, 255);
            Arction.RenderingDefinitions.ColorRD ScrollbarHighlightColor2 = (Arction.RenderingDefinitions.ColorRD)cslob(theme.ScrollBarFrontFillColor, 80);
            Arction.RenderingDefinitions.ColorRD ScrollbarHighlightColor4 = (Arction.RenderingDefinitions.ColorRD)cslob(theme.ScrollBarFrontFillColor, 150);

            // polarColor is the single sector fill color used when theme.MultiColorSeries is
            // false. It still goes through cslob with iAlpha, like the multi-color path.
            Arction.RenderingDefinitions.ColorRD polarColor = theme.SectorSingleColor;
            // Most legend colors come from theme.LegendFillColor, converted with jdoza and moved
            // toward white or black by fixed amounts. The gradient color instead comes from
            // LegendFillGradientColor moved toward black by GradientStrength, and the check mark
            // is plain ColorRD.White. Note that the category and value-label colors are the same
            // computation (white, 40), and so are the border and shadow colors (white, 80).
            Arction.RenderingDefinitions.ColorRD legendfillcolor = theme.LegendFillColor.jdoza();
            Arction.RenderingDefinitions.ColorRD legendfillgradcolor = theme.LegendFillGradientColor.jdoza().CalculateGradient(Arction.RenderingDefinitions.ColorRD.Black, theme.GradientStrength);
            Arction.RenderingDefinitions.ColorRD legendbordercolor = theme.LegendFillColor.jdoza().CalculateGradient(Arction.RenderingDefinitions.ColorRD.White, 80);
            Arction.RenderingDefinitions.ColorRD legendcategorycolor = theme.LegendFillColor.jdoza().CalculateGradient(Arction.RenderingDefinitions.ColorRD.White, 40);
            Arction.RenderingDefinitions.ColorRD legendcheckboxcolor = theme.LegendFillColor.jdoza().CalculateGradient(Arction.RenderingDefinitions.ColorRD.Black, 100);
            Arction.RenderingDefinitions.ColorRD legendcheckmarkcolor = Arction.RenderingDefinitions.ColorRD.White;
            Arction.RenderingDefinitions.ColorRD legendvaluelabelcolor = theme.LegendFillColor.jdoza().CalculateGradient(Arction.RenderingDefinitions.ColorRD.White, 40);
            Arction.RenderingDefinitions.ColorRD legendunitslabelcolor = theme.LegendFillColor.jdoza().CalculateGradient(Arction.RenderingDefinitions.ColorRD.White, 60);
            Arction.RenderingDefinitions.ColorRD legendshadowColor = theme.LegendFillColor.jdoza().CalculateGradient(Arction.RenderingDefinitions.ColorRD.White, 80);

            // The chart title is colored first. Like every ColorRD written below, the value is
            // converted with jdozb before SetCurrentValue.
            m_title.SetCurrentValue(Arction.Wpf.ChartingMVVM.Titles.TitleBase.ColorProperty, bMasterColorTitles.jdozb());
            // When the theme has a dynamic background image, the image (via cslwn), its layout and
            // the fill style all come from the theme. Otherwise only the image is cleared to null,
            // and the fill style keeps whatever value it had before.
            if (theme.DynamicBackgroundImage != null)
            {
                m_fillBackground.m_bitmapFill.SetCurrentValue(Arction.Wpf.ChartingMVVM.BitmapFill.ImageProperty, cslwn(theme.DynamicBackgroundImage));
                m_fillBackground.m_bitmapFill.SetCurrentValue(Arction.Wpf.ChartingMVVM.BitmapFill.ImageFillLayoutProperty, theme.DynamicBackgroundLayout);
                m_fillBackground.SetCurrentValue(Arction.Wpf.ChartingMVVM.Fill.StyleProperty, theme.DynamicBackgroundFillStyle);
            }
            else
            {
                m_fillBackground.m_bitmapFill.SetCurrentValue(Arction.Wpf.ChartingMVVM.BitmapFill.ImageProperty, null);
            }
            // Background color, gradient color and a gradient direction of 45 are written whether
            // or not an image was set. This is why they come after the image branch.
            m_fillBackground.SetCurrentValue(Arction.Wpf.ChartingMVVM.Fill.ColorProperty, backgroundColor.jdozb());
            m_fillBackground.SetCurrentValue(Arction.Wpf.ChartingMVVM.Fill.GradientColorProperty, backgroundGradientColor.jdozb());
            m_fillBackground.SetCurrentValue(Arction.Wpf.ChartingMVVM.Fill.GradientDirectionProperty, (double)45);
            // The whole XY block is skipped when the chart has no XY view. Inside it, each kind of
            // axis, series or decoration gets its own palette sized to its own count.
            if (m_viewXY != null)
            {
                var viewxy = m_viewXY;
                // The graph fill is only colored when it exists. The margin border right after it
                // is written without a null check.
                if (viewxy.m_fillGraph != null)
                {
                    viewxy.m_fillGraph.SetCurrentValue(Arction.Wpf.ChartingMVVM.Fill.ColorProperty, graphbackgroundColor.jdozb());
                    viewxy.m_fillGraph.SetCurrentValue(Arction.Wpf.ChartingMVVM.Fill.GradientColorProperty, graphbackgroundGradientColor.jdozb());
                }
                viewxy.m_tbMarginBorder.SetCurrentValue(Arction.Wpf.ChartingMVVM.Views.ThinBorder.ColorProperty, borderColor.jdozb());
                // When the zoom-pan options exist, zoom-in and zoom-out rectangle lines and fills
                // get the four zoom colors computed at the top.
                if (viewxy.m_zoomPanOptions != null)
                {
                    viewxy.m_zoomPanOptions.m_zoomRectLine.SetCurrentValue(Arction.Wpf.ChartingMVVM.LineStyle.ColorProperty, ZoomColor3.jdozb());
                    viewxy.m_zoomPanOptions.m_zoomOutRectLine.SetCurrentValue(Arction.Wpf.ChartingMVVM.LineStyle.ColorProperty, ZoomColor4.jdozb());
                    viewxy.m_zoomPanOptions.m_zoomRectFill.SetCurrentValue(Arction.Wpf.ChartingMVVM.Fill.ColorProperty, ZoomColor5.jdozb());
                    viewxy.m_zoomPanOptions.m_zoomOutRectFill.SetCurrentValue(Arction.Wpf.ChartingMVVM.Fill.ColorProperty, ZoomColor6.jdozb());
                }

                // X axes coloring
                if (viewxy.m_listXAxes != null)
                {
                    // This is the palette pattern repeated for every group below. theme.hwmxw
                    // selects cslof(theme, count) or csloe(theme, count, pSeries3DColor), and the
                    // result goes through ExtensionsClass.jdpcx<ColorRD> to become an array. Each
                    // loop then indexes entries 0 to count - 1, so it relies on the array having
                    // at least as many entries as were requested.
                    if (theme.hwmxw)
                    {
                        listPalette = ExtensionsClass.jdpcx<Arction.RenderingDefinitions.ColorRD>(cslof(theme, viewxy.m_listXAxes.Count));
                    }
                    else
                    {
                        listPalette = ExtensionsClass.jdpcx<Arction.RenderingDefinitions.ColorRD>(csloe(theme, viewxy.m_listXAxes.Count, pSeries3DColor));
                    }
                    // Each axis starts from the shared colors, and MultiColorAxis replaces them
                    // with palette-based ones. Example with MultiColorAxis on and ForceLabelsWhite
                    // off: axis 2 takes listPalette[2] moved 50 toward balabel as its line, title
                    // and label color, and its grid base blends that label color with the same
                    // color. With ForceLabelsWhite on, labels keep the forced value, and the grid
                    // base becomes the forced color moved 50 toward the axis color.
                    for (int i = 0; i < viewxy.m_listXAxes.Count; i++)
                    {
                        Arction.RenderingDefinitions.ColorRD axisColorMain = bAxisColor;
                        Arction.RenderingDefinitions.ColorRD bMasterColorAxisLabel = bMasterColorAxisTitles;
                        Arction.RenderingDefinitions.ColorRD bMasterColorGridMedium = bAxisColor;
                        if (theme.MultiColorAxis)
                        {
                            axisColorMain = listPalette[i].CalculateGradient(balabel, 50);
                            if (!theme.ForceLabelsWhite)
                            {
                                bMasterColorAxisLabel = axisColorMain;
                            }
                            bMasterColorGridMedium = bMasterColorAxisLabel.CalculateGradient(axisColorMain, 50);
                        }
                        viewxy.m_listXAxes[i].SetCurrentValue(Arction.Wpf.ChartingMVVM.Axes.AxisBase.LabelsColorProperty, bMasterColorAxisLabel.jdozb());
                        viewxy.m_listXAxes[i].m_title.SetCurrentValue(Arction.Wpf.ChartingMVVM.Titles.TitleBase.ColorProperty, axisColorMain.jdozb());
                        viewxy.m_listXAxes[i].SetCurrentValue(Arction.Wpf.ChartingMVVM.Axes.AxisBase.AxisColorProperty, axisColorMain.jdozb());
                        // The scale nib is the axis color moved 30 toward white, so it stays a
                        // lighter shade of whichever axis color was chosen above.
                        viewxy.m_listXAxes[i].m_scaleNib.SetCurrentValue(Arction.Wpf.ChartingMVVM.Axes.AxisDragNib.ColorProperty, axisColorMain.CalculateGradient(Arction.RenderingDefinitions.ColorRD.White, 30).jdozb());
                        // Ticks and grid lines share one base color and differ only in the
                        // gridalpha level passed to cslnz. From strongest to weakest the order is:
                        // major ticks, then minor ticks and major grid (equal), then minor grid.
                        viewxy.m_listXAxes[i].m_majorTickStyle.SetCurrentValue(Arction.Wpf.ChartingMVVM.Axes.AxisTickStyle.ColorProperty, cslnz(bMasterColorGridMedium, gridalpha).jdozb());
                        viewxy.m_listXAxes[i].m_minorTickStyle.SetCurrentValue(Arction.Wpf.ChartingMVVM.Axes.AxisTickStyle.ColorProperty, cslnz(bMasterColorGridMedium, gridalpha1).jdozb());
                        viewxy.m_listXAxes[i].m_majorGrid.SetCurrentValue(Arction.Wpf.ChartingMVVM.GridOptions.ColorProperty, cslnz(bMasterColorGridMedium, gridalpha2).jdozb());
                        viewxy.m_listXAxes[i].m_minorGrid.SetCurrentValue(Arction.Wpf.ChartingMVVM.GridOptions.ColorProperty, cslnz(bMasterColorGridMedium, gridalpha3).jdozb());
                    }
                }

                // Y axes coloring
                if (viewxy.m_listYAxes != null)
                {
                    // The Y axes build their own palette from the Y axis count. Because the
                    // palette index restarts at 0, the first X axis and the first Y axis get the
                    // same palette entry when MultiColorAxis is on.
                    if (theme.hwmxw)
                    {
                        listPalette = ExtensionsClass.jdpcx<Arction.RenderingDefinitions.ColorRD>(cslof(theme, viewxy.m_listYAxes.Count));
                    }
                    else
                    {
                        listPalette = ExtensionsClass.jdpcx<Arction.RenderingDefinitions.ColorRD>(csloe(theme, viewxy.m_listYAxes.Count, pSeries3DColor));
                    }
                    for (int i = 0; i < viewxy.m_listYAxes.Count; i++)
                    {
                        Arction.RenderingDefinitions.ColorRD axisColorMain = bAxisColor;
                        Arction.RenderingDefinitions.ColorRD bMasterColorAxisLabel = bMasterColorAxisTitles;
                        Arction.RenderingDefinitions.ColorRD bMasterColorGridMedium = bAxisColor;
                        if (theme.MultiColorAxis)
                        {
                            axisColorMain = listPalette[i].CalculateGradient(balabel, 50);
                            if (!theme.ForceLabelsWhite)
                            {
                                bMasterColorAxisLabel = axisColorMain;
                            }
                            bMasterColorGridMedium = bMasterColorAxisLabel.CalculateGradient(axisColorMain, 50);
                        }
                        viewxy.m_listYAxes[i].SetCurrentValue(Arction.Wpf.ChartingMVVM.Axes.AxisBase.LabelsColorProperty, bMasterColorAxisLabel.jdozb());
                        viewxy.m_listYAxes[i].m_title.SetCurrentValue(Arction.Wpf.ChartingMVVM.Titles.TitleBase.ColorProperty, axisColorMain.jdozb());
                        viewxy.m_listYAxes[i].SetCurrentValue(Arction.Wpf.ChartingMVVM.Axes.AxisBase.AxisColorProperty, axisColorMain.jdozb());
                        viewxy.m_listYAxes[i].m_scaleNib.SetCurrentValue(Arction.Wpf.ChartingMVVM.Axes.AxisDragNib.ColorProperty, axisColorMain.CalculateGradient(Arction.RenderingDefinitions.ColorRD.White, 30).jdozb());
                        viewxy.m_listYAxes[i].m_majorTickStyle.SetCurrentValue(Arction.Wpf.ChartingMVVM.Axes.AxisTickStyle.ColorProperty, cslnz(bMasterColorGridMedium, gridalpha).jdozb());
                        viewxy.m_listYAxes[i].m_minorTickStyle.SetCurrentValue(Arction.Wpf.ChartingMVVM.Axes.AxisTickStyle.ColorProperty, cslnz(bMasterColorGridMedium, gridalpha1).jdozb());
                        viewxy.m_listYAxes[i].m_majorGrid.SetCurrentValue(Arction.Wpf.ChartingMVVM.GridOptions.ColorProperty, cslnz(bMasterColorGridMedium, gridalpha2).jdozb());
                        viewxy.m_listYAxes[i].m_minorGrid.SetCurrentValue(Arction.Wpf.ChartingMVVM.GridOptions.ColorProperty, cslnz(bMasterColorGridMedium, gridalpha3).jdozb());
                    }
                }

                // Every XY annotation gets the same five colors: border line, arrow line, fill,
                // fill gradient and text.
                if (viewxy.m_listAnnotations != null)
                {
                    var annotationsXY = viewxy.m_listAnnotations;
                    for (int i = 0; i < annotationsXY.Count; i++)
                    {
                        annotationsXY[i].m_lineStyleBorder.SetCurrentValue(Arction.Wpf.ChartingMVVM.LineStyle.ColorProperty, labelborderColor.jdozb());
                        annotationsXY[i].m_lineStyleArrow.SetCurrentValue(Arction.Wpf.ChartingMVVM.LineStyle.ColorProperty, xygradientStartColor.jdozb());
                        annotationsXY[i].m_fill.SetCurrentValue(Arction.Wpf.ChartingMVVM.Fill.ColorProperty, xygradientColor.jdozb());
                        annotationsXY[i].m_fill.SetCurrentValue(Arction.Wpf.ChartingMVVM.Fill.GradientColorProperty, dGradientColor.jdozb());
                        annotationsXY[i].m_textStyle.SetCurrentValue(Arction.Wpf.ChartingMVVM.Annotations.AnnotationTextStyle.ColorProperty, labelfillColor2.jdozb());
                    }
                }
                // Every intensity series gets a separate new ValueRangePalette, never one object
                // shared across series. The minimum value is copied from
                // theme.CustomPalette.m_dMinValue, and each theme step is added after passing
                // through cslwp.
                var intensitySeries = viewxy.GetAllIntensitySeries();
                for (int i = 0; i < intensitySeries.Count; i++)
                {
                    var newPalette = new Arction.Wpf.ChartingMVVM.ValueRangePalette();
                    // Clearing the fresh list first means the palette ends up holding only the
                    // steps added in the loop below, one per theme step, whatever the constructor
                    // placed there.
                    newPalette.m_listSteps.Clear();
                    newPalette.m_dMinValue = theme.CustomPalette.m_dMinValue;
                    for (int ii = 0; ii < theme.CustomPalette.m_listSteps.Count; ii++)
                    {
                        newPalette.m_listSteps.Add(cslwp(theme.CustomPalette.m_listSteps[ii]));
                    }
                    intensitySeries[i].SetCurrentValue(Arction.Wpf.ChartingMVVM.SeriesXY.IntensitySeriesBase.ValueRangePaletteProperty, newPalette);
                }
                // Line series are colored by position in GetAllLineSeries: series i gets
                // listPalette[i] for its line and a blend of it for its points.
                var lineSeriesList = viewxy.GetAllLineSeries();
                if (theme.hwmxw)
                {
                    listPalette = ExtensionsClass.jdpcx<Arction.RenderingDefinitions.ColorRD>(cslof(theme, lineSeriesList.Count));
                }
                else
                {
                    listPalette = ExtensionsClass.jdpcx<Arction.RenderingDefinitions.ColorRD>(csloe(theme, lineSeriesList.Count, pSeries3DColor));
                }
                for (int i = 0; i < lineSeriesList.Count; i++)
                {
                    var newPalette = new Arction.Wpf.ChartingMVVM.ValueRangePalette();
                    newPalette.m_listSteps.Clear();
                    // This copy reads the public MinValue and Steps.Count, while the intensity,
                    // high-low and 3D copies read m_dMinValue and m_listSteps.Count. Each step is
                    // still taken from m_listSteps[ii].
                    newPalette.m_dMinValue = theme.CustomPalette.MinValue;
                    for (int ii = 0; ii < theme.CustomPalette.Steps.Count; ii++)
                    {
                        newPalette.m_listSteps.Add(cslwp(theme.CustomPalette.m_listSteps[ii]));
                    }
                    // Point fill Color1 is the palette entry moved toward bfillcolor by
                    // dGradStrength. The line color on the next lines is the raw palette entry, so
                    // points and line share a hue but differ in shade.
                    lineSeriesList[i].m_pointStyle.SetCurrentValue(Arction.Wpf.ChartingMVVM.PointShapeStyleBase<Arction.Wpf.ChartingMVVM.Shape>.Color1Property, listPalette[i].CalculateGradient(bfillcolor, dGradStrength).jdozb());
                    lineSeriesList[i].SetCurrentValue(Arction.Wpf.ChartingMVVM.SeriesXY.PointLineSeriesBase.ValueRangePaletteProperty, newPalette);
                    lineSeriesList[i].m_lineStyle.SetCurrentValue(Arction.Wpf.ChartingMVVM.LineStyle.ColorProperty, listPalette[i].jdozb());
                    // Only FreeformPointLineSeries get the extra colors. X and Y error bars both
                    // get the palette entry moved toward white by dGradStrength. The series' event
                    // markers are recolored only inside this branch, so event markers on other
                    // line series kinds keep their colors.
                    if (lineSeriesList[i] is Arction.Wpf.ChartingMVVM.SeriesXY.FreeformPointLineSeries)
                    {
                        (lineSeriesList[i] as Arction.Wpf.ChartingMVVM.SeriesXY.FreeformPointLineSeries).m_errorBarSettings.SetCurrentValue(Arction.Wpf.ChartingMVVM.Views.ViewXY.ErrorBarSettings.XColorProperty, listPalette[i].CalculateGradient(Arction.RenderingDefinitions.ColorRD.White, dGradStrength).jdozb());
                        (lineSeriesList[i] as Arction.Wpf.ChartingMVVM.SeriesXY.FreeformPointLineSeries).m_errorBarSettings.SetCurrentValue(Arction.Wpf.ChartingMVVM.Views.ViewXY.ErrorBarSettings.YColorProperty, listPalette[i].CalculateGradient(Arction.RenderingDefinitions.ColorRD.White, dGradStrength).jdozb());
                        for (int ii = 0; ii < lineSeriesList[i].m_listSeriesEventMarkers.Count; ii++)
                        {
                            // The marker symbol's Color1 is the point-fill blend passed through
                            // cslob with 180 and handed to SetCurrentValue without jdozb. Its
                            // border gets the same blend without the cslob step.
                            lineSeriesList[i].m_listSeriesEventMarkers[ii].m_symbol.SetCurrentValue(Arction.Wpf.ChartingMVVM.PointShapeStyleBase<Arction.Wpf.ChartingMVVM.SeriesMarkerPointShape>.Color1Property, cslob((System.Windows.Media.Color)listPalette[i].CalculateGradient(bfillcolor, dGradStrength), 180));
                            lineSeriesList[i].m_listSeriesEventMarkers[ii].m_symbol.SetCurrentValue(Arction.Wpf.ChartingMVVM.PointShapeStyleBase<Arction.Wpf.ChartingMVVM.SeriesMarkerPointShape>.BorderColorProperty, listPalette[i].CalculateGradient(bfillcolor, dGradStrength).jdozb());
                        }
                    }
                }
                // Only xmigo entries of type PersistentSeriesRenderingIntensityLayer get a new
                // palette built from the theme's custom palette. Entries of other types are left
                // unchanged.
                var xmigo = viewxy.xmigo;
                for (int i = 0; i < xmigo.Count; i++)
                {
                    if (xmigo[i] is Arction.Wpf.ChartingMVVM.Views.ViewXY.PersistentSeriesRenderingIntensityLayer)
                    {
                        var newPalette = new Arction.Wpf.ChartingMVVM.ValueRangePalette();
                        newPalette.m_listSteps.Clear();
                        newPalette.m_dMinValue = theme.CustomPalette.m_dMinValue;
                        for (int ii = 0; ii < theme.CustomPalette.m_listSteps.Count; ii++)
                        {
                            newPalette.m_listSteps.Add(cslwp(theme.CustomPalette.m_listSteps[ii]));
                        }
                        (xmigo[i] as Arction.Wpf.ChartingMVVM.Views.ViewXY.PersistentSeriesRenderingIntensityLayer).SetCurrentValue(Arction.Wpf.ChartingMVVM.Views.ViewXY.PersistentSeriesRenderingIntensityLayer.ValueRangePaletteProperty, newPalette);
                    }
                }
                // Polygon series get their own palette sized to m_listPolygonSeries.Count.
                var polygonSeriesList = viewxy.m_listPolygonSeries;
                if (theme.hwmxw)
                {
                    listPalette = ExtensionsClass.jdpcx<Arction.RenderingDefinitions.ColorRD>(cslof(theme, polygonSeriesList.Count));
                }
                else
                {
                    listPalette = ExtensionsClass.jdpcx<Arction.RenderingDefinitions.ColorRD>(csloe(theme, polygonSeriesList.Count, pSeries3DColor));
                }
                for (int i = 0; i < polygonSeriesList.Count; i++)
                {
                    // The fill gradient color is the palette entry moved toward bfillcolor, and
                    // the fill color is the raw entry. Both are cast to a WPF Color and passed
                    // through cslob with iAlpha, and the result is set directly without jdozb.
                    polygonSeriesList[i].m_fill.SetCurrentValue(Arction.Wpf.ChartingMVVM.Fill.GradientColorProperty, cslob((System.Windows.Media.Color)listPalette[i].CalculateGradient(bfillcolor, dGradStrength), iAlpha));
                    polygonSeriesList[i].m_fill.SetCurrentValue(Arction.Wpf.ChartingMVVM.Fill.ColorProperty, cslob((System.Windows.Media.Color)listPalette[i], iAlpha));
                }
                // Sample data block, digital line, lite freeform and lite line series all take the
                // raw palette entry through BlockSeriesBase.ColorProperty. Each list builds its
                // own palette from its own count.
                if (theme.hwmxw)
                {
                    listPalette = ExtensionsClass.jdpcx<Arction.RenderingDefinitions.ColorRD>(cslof(theme, viewxy.m_listSampleDataBlockSeries.Count));
                }
                else
                {
                    listPalette = ExtensionsClass.jdpcx<Arction.RenderingDefinitions.ColorRD>(csloe(theme, viewxy.m_listSampleDataBlockSeries.Count, pSeries3DColor));
                }
                for (int i = 0; i < viewxy.m_listSampleDataBlockSeries.Count; i++)
                {
                    viewxy.m_listSampleDataBlockSeries[i].SetCurrentValue(Arction.Wpf.ChartingMVVM.SeriesXY.BlockSeriesBase.ColorProperty, listPalette[i].jdozb());
                }
                // Line collection series only get their line style color, as the raw palette
                // entry.
                var lineCollectionSeriesList = viewxy.GetAllLineCollectionSeries();
                if (theme.hwmxw)
                {
                    listPalette = ExtensionsClass.jdpcx<Arction.RenderingDefinitions.ColorRD>(cslof(theme, lineCollectionSeriesList.Count));
                }
                else
                {
                    listPalette = ExtensionsClass.jdpcx<Arction.RenderingDefinitions.ColorRD>(csloe(theme, lineCollectionSeriesList.Count, pSeries3DColor));
                }
                for (int i = 0; i < lineCollectionSeriesList.Count; i++)
                {
                    lineCollectionSeriesList[i].m_lineStyle.SetCurrentValue(Arction.Wpf.ChartingMVVM.LineStyle.ColorProperty, listPalette[i].jdozb());
                }
                var digitalLineSeriesList = viewxy.m_listDigitalLineSeries;
                if (theme.hwmxw)
                {
                    listPalette = ExtensionsClass.jdpcx<Arction.RenderingDefinitions.ColorRD>(cslof(theme, digitalLineSeriesList.Count));
                }
                else
                {
                    listPalette = ExtensionsClass.jdpcx<Arction.RenderingDefinitions.ColorRD>(csloe(theme, digitalLineSeriesList.Count, pSeries3DColor));
                }
                for (int i = 0; i < digitalLineSeriesList.Count; i++)
                {
                    digitalLineSeriesList[i].SetCurrentValue(Arction.Wpf.ChartingMVVM.SeriesXY.BlockSeriesBase.ColorProperty, listPalette[i].jdozb());
                }
                var lightliteFreeformLineSeriesList = viewxy.m_listLiteFreeformLineSeries;
                if (theme.hwmxw)
                {
                    listPalette = ExtensionsClass.jdpcx<Arction.RenderingDefinitions.ColorRD>(cslof(theme, lightliteFreeformLineSeriesList.Count));
                }
                else
                {
                    listPalette = ExtensionsClass.jdpcx<Arction.RenderingDefinitions.ColorRD>(csloe(theme, lightliteFreeformLineSeriesList.Count, pSeries3DColor));
                }
                for (int i = 0; i < lightliteFreeformLineSeriesList.Count; i++)
                {
                    lightliteFreeformLineSeriesList[i].SetCurrentValue(Arction.Wpf.ChartingMVVM.SeriesXY.BlockSeriesBase.ColorProperty, listPalette[i].jdozb());
                }
                var lightlineCollectionSeriesList = viewxy.m_listLiteLineSeries;
                if (theme.hwmxw)
                {
                    listPalette = ExtensionsClass.jdpcx<Arction.RenderingDefinitions.ColorRD>(cslof(theme, lightlineCollectionSeriesList.Count));
                }
                else
                {
                    listPalette = ExtensionsClass.jdpcx<Arction.RenderingDefinitions.ColorRD>(csloe(theme, lightlineCollectionSeriesList.Count, pSeries3DColor));
                }
                for (int i = 0; i < lightlineCollectionSeriesList.Count; i++)
                {
                    lightlineCollectionSeriesList[i].SetCurrentValue(Arction.Wpf.ChartingMVVM.SeriesXY.BlockSeriesBase.ColorProperty, listPalette[i].jdozb());
                }
                // Bands get a fill color moved toward bfillcolor by dGradStrength, the same blend
                // used for line series point fills.
                var colorBands = viewxy.Bands;
                if (theme.hwmxw)
                {
                    listPalette = ExtensionsClass.jdpcx<Arction.RenderingDefinitions.ColorRD>(cslof(theme, colorBands.Count));
                }
                else
                {
                    listPalette = ExtensionsClass.jdpcx<Arction.RenderingDefinitions.ColorRD>(csloe(theme, colorBands.Count, pSeries3DColor));
                }
                for (int i = 0; i < colorBands.Count; i++)
                {
                    colorBands[i].m_fill.SetCurrentValue(Arction.Wpf.ChartingMVVM.Fill.ColorProperty, listPalette[i].CalculateGradient(bfillcolor, dGradStrength).jdozb());
                }
                // Every series from GetAllHighLowSeries gets a new value-range palette, a line
                // color and a fill. The two type checks below are separate if statements, not an
                // else-if chain, and each adds colors for its own type.
                var highLowSeries = viewxy.GetAllHighLowSeries();
                if (theme.hwmxw)
                {
                    listPalette = ExtensionsClass.jdpcx<Arction.RenderingDefinitions.ColorRD>(cslof(theme, highLowSeries.Count));
                }
                else
                {
                    listPalette = ExtensionsClass.jdpcx<Arction.RenderingDefinitions.ColorRD>(csloe(theme, highLowSeries.Count, pSeries3DColor));
                }
                for (int i = 0; i < highLowSeries.Count; i++)
                {
                    var newPalette = new Arction.Wpf.ChartingMVVM.ValueRangePalette();
                    newPalette.m_listSteps.Clear();
                    newPalette.m_dMinValue = theme.CustomPalette.m_dMinValue;
                    for (int ii = 0; ii < theme.CustomPalette.m_listSteps.Count; ii++)
                    {
                        newPalette.m_listSteps.Add(cslwp(theme.CustomPalette.m_listSteps[ii]));
                    }
                    // Area series additionally get a high point style color: the palette entry
                    // moved toward white by dGradStrength.
                    if (highLowSeries[i] is Arction.Wpf.ChartingMVVM.SeriesXY.AreaSeries)
                    {
                        ((Arction.Wpf.ChartingMVVM.SeriesXY.AreaSeries)highLowSeries[i]).m_pointStyleHigh.SetCurrentValue(Arction.Wpf.ChartingMVVM.PointShapeStyleBase<Arction.Wpf.ChartingMVVM.Shape>.Color1Property, listPalette[i].CalculateGradient(Arction.RenderingDefinitions.ColorRD.White, dGradStrength).jdozb());
                    }
                    // HighLowSeries additionally get a reverse fill, from black to white blends,
                    // and a low line. Both pass through csloa with iAlpha, whereas the main fill
                    // below uses cslnz.
                    if (highLowSeries[i] is Arction.Wpf.ChartingMVVM.SeriesXY.HighLowSeries)
                    {
                        highLowSeries[i].m_fillReverse.SetCurrentValue(Arction.Wpf.ChartingMVVM.Fill.ColorProperty, csloa(listPalette[i].CalculateGradient(Arction.RenderingDefinitions.ColorRD.Black, dGradStrength), iAlpha).jdozb());
                        highLowSeries[i].m_fillReverse.SetCurrentValue(Arction.Wpf.ChartingMVVM.Fill.GradientColorProperty, csloa(listPalette[i].CalculateGradient(Arction.RenderingDefinitions.ColorRD.White, dGradStrength), iAlpha).jdozb());
                        highLowSeries[i].m_lineStyleLow.SetCurrentValue(Arction.Wpf.ChartingMVVM.LineStyle.ColorProperty, csloa(listPalette[i], iAlpha).jdozb());
                    }
                    highLowSeries[i].SetCurrentValue(Arction.Wpf.ChartingMVVM.SeriesXY.PointLineSeriesBase.ValueRangePaletteProperty, newPalette);
                    highLowSeries[i].m_lineStyle.SetCurrentValue(Arction.Wpf.ChartingMVVM.LineStyle.ColorProperty, listPalette[i].jdozb());
                    // The main fill runs from the palette entry moved toward black to the entry
                    // moved toward white, both by dGradStrength, with iAlpha applied through
                    // cslnz.
                    highLowSeries[i].m_fill.SetCurrentValue(Arction.Wpf.ChartingMVVM.Fill.ColorProperty, cslnz(listPalette[i].CalculateGradient(Arction.RenderingDefinitions.ColorRD.Black, dGradStrength), iAlpha).jdozb());
                    highLowSeries[i].m_fill.SetCurrentValue(Arction.Wpf.ChartingMVVM.Fill.GradientColorProperty, cslnz(listPalette[i].CalculateGradient(Arction.RenderingDefinitions.ColorRD.White, dGradStrength), iAlpha).jdozb());
                }
                // Bar fills use the same black-to-white blend pair as high-low fills, but with no
                // alpha step.
                if (viewxy.m_listBarSeries != null)
                {
                    if (theme.hwmxw)
                    {
                        listPalette = ExtensionsClass.jdpcx<Arction.RenderingDefinitions.ColorRD>(cslof(theme, viewxy.m_listBarSeries.Count));
                    }
                    else
                    {
                        listPalette = ExtensionsClass.jdpcx<Arction.RenderingDefinitions.ColorRD>(csloe(theme, viewxy.m_listBarSeries.Count, pSeries3DColor));
                    }
                    for (int i = 0; i < viewxy.m_listBarSeries.Count; i++)
                    {
                        viewxy.m_listBarSeries[i].m_fill.SetCurrentValue(Arction.Wpf.ChartingMVVM.Fill.ColorProperty, listPalette[i].CalculateGradient(Arction.RenderingDefinitions.ColorRD.Black, dGradStrength).jdozb());
                        viewxy.m_listBarSeries[i].m_fill.SetCurrentValue(Arction.Wpf.ChartingMVVM.Fill.GradientColorProperty, listPalette[i].CalculateGradient(Arction.RenderingDefinitions.ColorRD.White, dGradStrength).jdozb());
                    }
                }
                // Constant lines get the palette entry moved toward black by dGradStrength, so
                // they come out darker than plain line series of the same index.
                if (viewxy.m_listConstantLineSeries != null)
                {
                    if (theme.hwmxw)
                    {
                        listPalette = ExtensionsClass.jdpcx<Arction.RenderingDefinitions.ColorRD>(cslof(theme, viewxy.m_listConstantLineSeries.Count));
                    }
                    else
                    {
                        listPalette = ExtensionsClass.jdpcx<Arction.RenderingDefinitions.ColorRD>(csloe(theme, viewxy.m_listConstantLineSeries.Count, pSeries3DColor));
                    }
                    for (int i = 0; i < viewxy.m_listConstantLineSeries.Count; i++)
                    {
                        viewxy.m_listConstantLineSeries[i].m_lineStyle.SetCurrentValue(Arction.Wpf.ChartingMVVM.LineStyle.ColorProperty, listPalette[i].CalculateGradient(Arction.RenderingDefinitions.ColorRD.Black, dGradStrength).jdozb());
                    }
                }
                // Cursors build their palette with cslog(theme, count) whatever theme.hwmxw is,
                // and pSeries3DColor is not involved.
                if (viewxy.m_listCursors != null)
                {
                    listPalette = ExtensionsClass.jdpcx<Arction.RenderingDefinitions.ColorRD>(cslog(theme, viewxy.m_listCursors.Count));
                    for (int i = 0; i < viewxy.m_listCursors.Count; i++)
                    {
                        viewxy.m_listCursors[i].m_lineStyle.SetCurrentValue(Arction.Wpf.ChartingMVVM.LineStyle.ColorProperty, listPalette[i].jdozb());
                    }
                }
                // With MultiColorSeries on, chart event markers take cslog palette entries by
                // index. With it off, every marker gets the single MarkerSingleColor, and
                // listPalette is not rebuilt.
                if (viewxy.m_listChartEventMarkers != null)
                {
                    if (theme.MultiColorSeries)
                    {
                        listPalette = ExtensionsClass.jdpcx<Arction.RenderingDefinitions.ColorRD>(cslog(theme, viewxy.m_listChartEventMarkers.Count));
                        for (int i = 0; i < viewxy.m_listChartEventMarkers.Count; i++)
                        {
                            viewxy.m_listChartEventMarkers[i].m_symbol.SetCurrentValue(Arction.Wpf.ChartingMVVM.PointShapeStyleBase<Arction.Wpf.ChartingMVVM.Shape>.Color1Property, listPalette[i].jdozb());
                        }
                    }
                    else
                    {
                        for (int i = 0; i < viewxy.m_listChartEventMarkers.Count; i++)
                        {
                            viewxy.m_listChartEventMarkers[i].m_symbol.SetCurrentValue(Arction.Wpf.ChartingMVVM.PointShapeStyleBase<Arction.Wpf.ChartingMVVM.Shape>.Color1Property, cbColor3.jdozb());
                        }
                    }
                }
                // Null entries in the legend box list are skipped. Each remaining box gets the
                // legend colors computed at the top, and its series title gets bMasterColorLegBox,
                // so it follows ForceLabelsWhite.
                if (viewxy.m_listLegendBoxes != null)
                {
                    for (int i = 0; i < viewxy.m_listLegendBoxes.Count; i++)
                    {
                        if (viewxy.m_listLegendBoxes[i] != null)
                        {
                            viewxy.m_listLegendBoxes[i].m_fill.SetCurrentValue(Arction.Wpf.ChartingMVVM.Fill.ColorProperty, legendfillcolor.jdozb());
                            viewxy.m_listLegendBoxes[i].m_fill.SetCurrentValue(Arction.Wpf.ChartingMVVM.Fill.GradientColorProperty, legendfillgradcolor.jdozb());
                            viewxy.m_listLegendBoxes[i].SetCurrentValue(Arction.Wpf.ChartingMVVM.Views.LegendBoxBase.BorderColorProperty, legendbordercolor.jdozb());
                            viewxy.m_listLegendBoxes[i].SetCurrentValue(Arction.Wpf.ChartingMVVM.Views.ViewXY.LegendBoxXY.CategoryColorProperty, legendcategorycolor.jdozb());
                            viewxy.m_listLegendBoxes[i].SetCurrentValue(Arction.Wpf.ChartingMVVM.Views.LegendBoxBase.SeriesTitleColorProperty, bMasterColorLegBox.jdozb());
                            viewxy.m_listLegendBoxes[i].SetCurrentValue(Arction.Wpf.ChartingMVVM.Views.LegendBoxBase.CheckBoxColorProperty, legendcheckboxcolor.jdozb());
                            viewxy.m_listLegendBoxes[i].SetCurrentValue(Arction.Wpf.ChartingMVVM.Views.LegendBoxBase.CheckMarkColorProperty, legendcheckmarkcolor.jdozb());
                            // ValueLabelColor receives the white-60 blend, UnitsColor receives the
                            // white-80 blend and the shadow receives the white-40 blend. The same
                            // mapping repeats for the 3D, polar, Smith and pie legend boxes.
                            viewxy.m_listLegendBoxes[i].SetCurrentValue(Arction.Wpf.ChartingMVVM.Views.LegendBoxBase.ValueLabelColorProperty, legendunitslabelcolor.jdozb());
                            viewxy.m_listLegendBoxes[i].SetCurrentValue(Arction.Wpf.ChartingMVVM.Views.LegendBoxBase.UnitsColorProperty, legendshadowColor.jdozb());
                            viewxy.m_listLegendBoxes[i].m_shadow.SetCurrentValue(Arction.Wpf.ChartingMVVM.Shadow.ColorProperty, legendvaluelabelcolor.jdozb());
                        }
                    }
                }
                // The data cursor's result table text color is handed to hahdw only when both the
                // data cursor and its results object exist.
                if (viewxy.m_dataCursor != null && viewxy.m_dataCursor.m_results != null)
                {
                    viewxy.m_dataCursor.m_results.hahdw(theme.DataCursorResultTableTextColor);
                }
            }
            // The 3D view block colors the axes from GetAxes, the walls, the series, polygons,
            // rectangles, annotations and the legend box.
            if (m_view3D != null)
            {
                var view3d = m_view3D;
                var axesList = view3d.GetAxes();
                if (theme.hwmxw)
                {
                    listPalette = ExtensionsClass.jdpcx<Arction.RenderingDefinitions.ColorRD>(cslof(theme, axesList.Count));
                }
                else
                {
                    listPalette = ExtensionsClass.jdpcx<Arction.RenderingDefinitions.ColorRD>(csloe(theme, axesList.Count, pSeries3DColor));
                }

                // Axes coloring
                for (int i = 0; i < axesList.Count; i++)
                {
                    // The 3D axes choose colors exactly as the XY axes do. The differences are
                    // that the nib is m_axisDragNib with AxisDragNib3D.ColorProperty, and that the
                    // palette is sized to all 3D axes together.
                    Arction.RenderingDefinitions.ColorRD axisColorMain = bAxisColor;
                    Arction.RenderingDefinitions.ColorRD bMasterColorAxisLabel = bMasterColorAxisTitles;
                    Arction.RenderingDefinitions.ColorRD bMasterColorGridMedium = bAxisColor;
                    if (theme.MultiColorAxis)
                    {
                        axisColorMain = listPalette[i].CalculateGradient(balabel, 50);
                        if (!theme.ForceLabelsWhite)
                        {
                            bMasterColorAxisLabel = axisColorMain;
                        }
                        bMasterColorGridMedium = bMasterColorAxisLabel.CalculateGradient(axisColorMain, 50);
                    }
                    axesList[i].m_majorTickStyle.SetCurrentValue(Arction.Wpf.ChartingMVVM.Axes.AxisTickStyle.ColorProperty, cslnz(bMasterColorGridMedium, gridalpha).jdozb());
                    axesList[i].m_minorTickStyle.SetCurrentValue(Arction.Wpf.ChartingMVVM.Axes.AxisTickStyle.ColorProperty, cslnz(bMasterColorGridMedium, gridalpha1).jdozb());
                    axesList[i].SetCurrentValue(Arction.Wpf.ChartingMVVM.Axes.AxisBase.AxisColorProperty, axisColorMain.jdozb());
                    axesList[i].m_title.SetCurrentValue(Arction.Wpf.ChartingMVVM.Titles.TitleBase.ColorProperty, axisColorMain.jdozb());
                    axesList[i].m_axisDragNib.SetCurrentValue(Arction.Wpf.ChartingMVVM.Axes.AxisDragNib3D.ColorProperty, axisColorMain.CalculateGradient(Arction.RenderingDefinitions.ColorRD.White, 30).jdozb());
                    axesList[i].SetCurrentValue(Arction.Wpf.ChartingMVVM.Axes.AxisBase.LabelsColorProperty, bMasterColorAxisLabel.jdozb());
                    axesList[i].m_majorGrid.SetCurrentValue(Arction.Wpf.ChartingMVVM.GridOptions.ColorProperty, cslnz(bMasterColorGridMedium, gridalpha2).jdozb());
                    axesList[i].m_minorGrid.SetCurrentValue(Arction.Wpf.ChartingMVVM.GridOptions.ColorProperty, cslnz(bMasterColorGridMedium, gridalpha3).jdozb());
                }
                // Wall materials get the theme's ambient, diffuse, emissive and specular colors
                // and two grid strip colors. The specular power argument is read from the back
                // wall's current material, so the value already on the back wall is carried into
                // the call.
                cslwr(view3d, theme.View3DWallsColoring.Ambient, theme.View3DWallsColoring.Diffuse, theme.View3DWallsColoring.Emissive, theme.View3DWallsColoring.Specular, view3d.m_wallBack.m_material.xmiig.m_fSpecularPower,
                    theme.View3DWallsColoring.GridStrip1, theme.View3DWallsColoring.GridStrip2);

                // Series coloring
                var series3DList = view3d.GetAll3DSeries();
                // The palette is sized to the total count of 3D series of all kinds, while the
                // counters below index it per kind.
                if (theme.hwmxw)
                {
                    listPalette = ExtensionsClass.jdpcx<Arction.RenderingDefinitions.ColorRD>(cslof(theme, series3DList.Count));
                }
                else
                {
                    listPalette = ExtensionsClass.jdpcx<Arction.RenderingDefinitions.ColorRD>(csloe(theme, series3DList.Count, pSeries3DColor));
                }
                // count1 numbers bar series and count2 numbers point-line series, each starting at
                // 0, so neither can exceed the palette length. Example list [PointLine, Bar, Bar,
                // Surface, PointLine]: the first point-line series gets entry 0, the bars get
                // entries 0 and 1, the surface gets a value-range palette, and the last point-line
                // series gets entry 1.
                int count1 = 0;
                int count2 = 0;
                for (int i = 0; i < series3DList.Count; i++)
                {
                    if (series3DList[i] is Arction.Wpf.ChartingMVVM.Series3D.BarSeries3D)
                    {
                        (series3DList[i] as Arction.Wpf.ChartingMVVM.Series3D.BarSeries3D).m_material.SetCurrentValue(Arction.Wpf.ChartingMVVM.Views.View3D.Material3D.DiffuseColorProperty, listPalette[count1].jdozb());
                        count1++;
                    }
                    else if (series3DList[i] is Arction.Wpf.ChartingMVVM.Series3D.PointLineSeries3D)
                    {
                        (series3DList[i] as Arction.Wpf.ChartingMVVM.Series3D.PointLineSeries3D).m_lineStyle.SetCurrentValue(Arction.Wpf.ChartingMVVM.LineStyle3D.ColorProperty, listPalette[count2].jdozb());
                        (series3DList[i] as Arction.Wpf.ChartingMVVM.Series3D.PointLineSeries3D).m_material.SetCurrentValue(Arction.Wpf.ChartingMVVM.Views.View3D.Material3D.DiffuseColorProperty, listPalette[count2].jdozb());
                        count2++;
                    }
                    else if (series3DList[i] is Arction.Wpf.ChartingMVVM.Series3D.SurfaceGridSeries3D)
                    {
                        // Surface grid, surface mesh and waterfall series each get a separate
                        // contour palette copied from the theme's custom palette. They do not
                        // advance either counter.
                        var newPalette = new Arction.Wpf.ChartingMVVM.ValueRangePalette();
                        newPalette.m_listSteps.Clear();
                        newPalette.m_dMinValue = theme.CustomPalette.m_dMinValue;
                        for (int ii = 0; ii < theme.CustomPalette.m_listSteps.Count; ii++)
                        {
                            newPalette.m_listSteps.Add(cslwp(theme.CustomPalette.m_listSteps[ii]));
                        }
                        (series3DList[i] as Arction.Wpf.ChartingMVVM.Series3D.SurfaceGridSeries3D).SetCurrentValue(Arction.Wpf.ChartingMVVM.Series3D.SurfaceSeries3DBase.ContourPaletteProperty, newPalette);
                    }
                    else if (series3DList[i] is Arction.Wpf.ChartingMVVM.Series3D.SurfaceMeshSeries3D)
                    {
                        var newPalette = new Arction.Wpf.ChartingMVVM.ValueRangePalette();
                        newPalette.m_listSteps.Clear();
                        newPalette.m_dMinValue = theme.CustomPalette.m_dMinValue;
                        for (int ii = 0; ii < theme.CustomPalette.m_listSteps.Count; ii++)
                        {
                            newPalette.m_listSteps.Add(cslwp(theme.CustomPalette.m_listSteps[ii]));
                        }
                        (series3DList[i] as Arction.Wpf.ChartingMVVM.Series3D.SurfaceMeshSeries3D).SetCurrentValue(Arction.Wpf.ChartingMVVM.Series3D.SurfaceSeries3DBase.ContourPaletteProperty, newPalette);
                    }
                    else if (series3DList[i] is Arction.Wpf.ChartingMVVM.Series3D.WaterfallSeries3D)
                    {
                        var newPalette = new Arction.Wpf.ChartingMVVM.ValueRangePalette();
                        newPalette.m_listSteps.Clear();
                        newPalette.m_dMinValue = theme.CustomPalette.m_dMinValue;
                        for (int ii = 0; ii < theme.CustomPalette.m_listSteps.Count; ii++)
                        {
                            newPalette.m_listSteps.Add(cslwp(theme.CustomPalette.m_listSteps[ii]));
                        }
                        (series3DList[i] as Arction.Wpf.ChartingMVVM.Series3D.WaterfallSeries3D).SetCurrentValue(Arction.Wpf.ChartingMVVM.Series3D.SurfaceSeries3DBase.ContourPaletteProperty, newPalette);
                    }
                }
                // 3D polygons and rectangles set their material diffuse color from the palette
                // entry passed through cslob with iAlpha, then converted with ToCurrentPlat rather
                // than jdozb.
                var polygonList = view3d.Polygons;
                if (theme.hwmxw)
                {
                    listPalette = ExtensionsClass.jdpcx<Arction.RenderingDefinitions.ColorRD>(cslof(theme, polygonList.Count));
                }
                else
                {
                    listPalette = ExtensionsClass.jdpcx<Arction.RenderingDefinitions.ColorRD>(csloe(theme, polygonList.Count, pSeries3DColor));
                }
                for (int i = 0; i < polygonList.Count; i++)
                {
                    polygonList[i].m_material.SetCurrentValue(Arction.Wpf.ChartingMVVM.Views.View3D.Material3D.DiffuseColorProperty, cslob((System.Windows.Media.Color)listPalette[i], iAlpha).ToCurrentPlat());
                }
                var rectList = view3d.Rectangles;
                if (theme.hwmxw)
                {
                    listPalette = ExtensionsClass.jdpcx<Arction.RenderingDefinitions.ColorRD>(cslof(theme, rectList.Count));
                }
                else
                {
                    listPalette = ExtensionsClass.jdpcx<Arction.RenderingDefinitions.ColorRD>(csloe(theme, rectList.Count, pSeries3DColor));
                }
                for (int i = 0; i < rectList.Count; i++)
                {
                    rectList[i].m_rectangleFill.m_material.SetCurrentValue(Arction.Wpf.ChartingMVVM.Views.View3D.Material3D.DiffuseColorProperty, cslob((System.Windows.Media.Color)listPalette[i], iAlpha).ToCurrentPlat());
                }
                // The 3D annotations list is looped without a null check and gets the same five
                // annotation colors as the XY view.
                var annotations = view3d.m_listAnnotations;
                for (int i = 0; i < annotations.Count; i++)
                {
                    annotations[i].m_lineStyleBorder.SetCurrentValue(Arction.Wpf.ChartingMVVM.LineStyle.ColorProperty, labelborderColor.jdozb());
                    annotations[i].m_lineStyleArrow.SetCurrentValue(Arction.Wpf.ChartingMVVM.LineStyle.ColorProperty, xygradientStartColor.jdozb());
                    annotations[i].m_fill.SetCurrentValue(Arction.Wpf.ChartingMVVM.Fill.ColorProperty, xygradientColor.jdozb());
                    annotations[i].m_fill.SetCurrentValue(Arction.Wpf.ChartingMVVM.Fill.GradientColorProperty, dGradientColor.jdozb());
                    annotations[i].m_textStyle.SetCurrentValue(Arction.Wpf.ChartingMVVM.Annotations.AnnotationTextStyle.ColorProperty, labelfillColor2.jdozb());
                }

                // Legendbox3D color
                view3d.m_legendBox3D.m_fill.SetCurrentValue(Arction.Wpf.ChartingMVVM.Fill.ColorProperty, legendfillcolor.jdozb());
                // The 3D legend box is written without a null check, using the same legend colors
                // as the XY legend boxes, including bMasterColorLegBox for series titles.
                view3d.m_legendBox3D.m_fill.SetCurrentValue(Arction.Wpf.ChartingMVVM.Fill.GradientColorProperty, legendfillgradcolor.jdozb());
                view3d.m_legendBox3D.SetCurrentValue(Arction.Wpf.ChartingMVVM.Views.LegendBoxBase.BorderColorProperty, legendbordercolor.jdozb());
                view3d.m_legendBox3D.SetCurrentValue(Arction.Wpf.ChartingMVVM.Views.View3D.LegendBox3D.CategoryColorProperty, legendcategorycolor.jdozb());
                view3d.m_legendBox3D.SetCurrentValue(Arction.Wpf.ChartingMVVM.Views.LegendBoxBase.SeriesTitleColorProperty, bMasterColorLegBox.jdozb());
                view3d.m_legendBox3D.SetCurrentValue(Arction.Wpf.ChartingMVVM.Views.LegendBoxBase.CheckBoxColorProperty, legendcheckboxcolor.jdozb());
                view3d.m_legendBox3D.SetCurrentValue(Arction.Wpf.ChartingMVVM.Views.LegendBoxBase.CheckMarkColorProperty, legendcheckmarkcolor.jdozb());
                view3d.m_legendBox3D.m_shadow.SetCurrentValue(Arction.Wpf.ChartingMVVM.Shadow.ColorProperty, legendvaluelabelcolor.jdozb());
                view3d.m_legendBox3D.SetCurrentValue(Arction.Wpf.ChartingMVVM.Views.LegendBoxBase.ValueLabelColorProperty, legendunitslabelcolor.jdozb());
                view3d.m_legendBox3D.SetCurrentValue(Arction.Wpf.ChartingMVVM.Views.LegendBoxBase.UnitsColorProperty, legendshadowColor.jdozb());
            }
            // The polar block colors the graph fill, zoom options, area and line series, event
            // markers, sectors, annotations, axes and legend.
            if (m_viewPolar != null)
            {
                var viewpolar = m_viewPolar;
                if (viewpolar.m_fillGraph != null)
                {
                    viewpolar.m_fillGraph.SetCurrentValue(Arction.Wpf.ChartingMVVM.Fill.ColorProperty, graphbackgroundColor.jdozb());
                    viewpolar.m_fillGraph.SetCurrentValue(Arction.Wpf.ChartingMVVM.Fill.GradientColorProperty, graphbackgroundGradientColor.jdozb());
                }
                // The polar zoom options come from wxqfv() and are only colored when that call
                // returns non-null.
                var zoomOpts = viewpolar.wxqfv();
                if (zoomOpts != null)
                {
                    zoomOpts.m_zoomRectLine.SetCurrentValue(Arction.Wpf.ChartingMVVM.LineStyle.ColorProperty, ZoomColor3.jdozb());
                    zoomOpts.m_zoomOutRectLine.SetCurrentValue(Arction.Wpf.ChartingMVVM.LineStyle.ColorProperty, ZoomColor4.jdozb());
                    zoomOpts.m_zoomRectFill.SetCurrentValue(Arction.Wpf.ChartingMVVM.Fill.ColorProperty, ZoomColor5.jdozb());
                    zoomOpts.m_zoomOutRectFill.SetCurrentValue(Arction.Wpf.ChartingMVVM.Fill.ColorProperty, ZoomColor6.jdozb());
                }
                // Area and line series are fetched together, but each list builds its own palette
                // from its own count, so the first area series and the first line series share
                // entry 0.
                var seriesAreaList = viewpolar.m_listAreaSeriesPolar;
                var seriesLinePolarList = viewpolar.m_listPolarLineSeries;
                if (theme.hwmxw)
                {
                    listPalette = ExtensionsClass.jdpcx<Arction.RenderingDefinitions.ColorRD>(cslof(theme, seriesAreaList.Count));
                }
                else
                {
                    listPalette = ExtensionsClass.jdpcx<Arction.RenderingDefinitions.ColorRD>(csloe(theme, seriesAreaList.Count, pSeries3DColor));
                }
                for (int i = 0; i < seriesAreaList.Count; i++)
                {
                    var newPalette = new Arction.Wpf.ChartingMVVM.ValueRangePalette();
                    newPalette.m_listSteps.Clear();
                    newPalette.m_dMinValue = theme.CustomPalette.m_dMinValue;
                    for (int ii = 0; ii < theme.CustomPalette.m_listSteps.Count; ii++)
                    {
                        newPalette.m_listSteps.Add(cslwp(theme.CustomPalette.m_listSteps[ii]));
                    }
                    // The area fill color is the palette entry with iAlpha via cslob, converted
                    // with ToCurrentPlat. The outline is the entry moved toward white by
                    // dGradStrength.
                    seriesAreaList[i].SetCurrentValue(Arction.Wpf.ChartingMVVM.SeriesPolar.AreaSeriesPolar.FillColorProperty, cslob((System.Windows.Media.Color)listPalette[i], iAlpha).ToCurrentPlat());
                    seriesAreaList[i].m_lineStyle.SetCurrentValue(Arction.Wpf.ChartingMVVM.LineStyle.ColorProperty, listPalette[i].CalculateGradient(Arction.RenderingDefinitions.ColorRD.White, dGradStrength).jdozb());
                }
                if (theme.hwmxw)
                {
                    listPalette = ExtensionsClass.jdpcx<Arction.RenderingDefinitions.ColorRD>(cslof(theme, seriesLinePolarList.Count));
                }
                else
                {
                    listPalette = ExtensionsClass.jdpcx<Arction.RenderingDefinitions.ColorRD>(csloe(theme, seriesLinePolarList.Count, pSeries3DColor));
                }
                for (int i = 0; i < seriesLinePolarList.Count; i++)
                {
                    // A polar line series gets the raw entry for its line, the white blend for its
                    // points, and its own copy of the theme's value-range palette through
                    // SeriesBaseRound.PaletteProperty.
                    seriesLinePolarList[i].m_lineStyle.SetCurrentValue(Arction.Wpf.ChartingMVVM.LineStyle.ColorProperty, listPalette[i].jdozb());
                    seriesLinePolarList[i].m_pointStyle.SetCurrentValue(Arction.Wpf.ChartingMVVM.PointShapeStyleBase<Arction.Wpf.ChartingMVVM.Shape>.Color1Property, listPalette[i].CalculateGradient(Arction.RenderingDefinitions.ColorRD.White, dGradStrength).jdozb());
                    var newPalette = new Arction.Wpf.ChartingMVVM.ValueRangePalette();
                    newPalette.m_listSteps.Clear();
                    newPalette.m_dMinValue = theme.CustomPalette.MinValue;
                    for (int ii = 0; ii < theme.CustomPalette.Steps.Count; ii++)
                    {
                        newPalette.m_listSteps.Add(cslwp(theme.CustomPalette.m_listSteps[ii]));
                    }
                    seriesLinePolarList[i].SetCurrentValue(Arction.Wpf.ChartingMVVM.SeriesRound.SeriesBaseRound.PaletteProperty, newPalette);
                }
                // The palette is rebuilt for the event markers even when MultiColorSeries is off.
                // In that case every marker gets cbColor3 and the palette is not read.
                var eventmarkers = viewpolar.m_listEventMarkers;
                if (theme.hwmxw)
                {
                    listPalette = ExtensionsClass.jdpcx<Arction.RenderingDefinitions.ColorRD>(cslof(theme, eventmarkers.Count));
                }
                else
                {
                    listPalette = ExtensionsClass.jdpcx<Arction.RenderingDefinitions.ColorRD>(csloe(theme, eventmarkers.Count, pSeries3DColor));
                }
                for (int i = 0; i < eventmarkers.Count; i++)
                {
                    if (theme.MultiColorSeries)
                    {
                        eventmarkers[i].m_symbol.SetCurrentValue(Arction.Wpf.ChartingMVVM.PointShapeStyleBase<Arction.Wpf.ChartingMVVM.Shape>.Color1Property, listPalette[i].jdozb());
                    }
                    else
                    {
                        eventmarkers[i].m_symbol.SetCurrentValue(Arction.Wpf.ChartingMVVM.PointShapeStyleBase<Arction.Wpf.ChartingMVVM.Shape>.Color1Property, cbColor3.jdozb());
                    }
                }
                var sectorsList = viewpolar.m_listSectors;
                if (theme.hwmxw)
                {
                    listPalette = ExtensionsClass.jdpcx<Arction.RenderingDefinitions.ColorRD>(cslof(theme, sectorsList.Count));
                }
                else
                {
                    listPalette = ExtensionsClass.jdpcx<Arction.RenderingDefinitions.ColorRD>(csloe(theme, sectorsList.Count, pSeries3DColor));
                }
                // With MultiColorSeries on, sector i gets listPalette[i] with iAlpha. With it off,
                // all sectors get polarColor with the same iAlpha.
                for (int i = 0; i < sectorsList.Count; i++)
                {
                    if (theme.MultiColorSeries)
                    {
                        sectorsList[i].m_fill.SetCurrentValue(Arction.Wpf.ChartingMVVM.Fill.ColorProperty, cslob((System.Windows.Media.Color)listPalette[i], iAlpha));
                    }
                    else
                    {
                        sectorsList[i].m_fill.SetCurrentValue(Arction.Wpf.ChartingMVVM.Fill.ColorProperty, cslob((System.Windows.Media.Color)polarColor, iAlpha));
                    }
                }
                // Polar annotations get the same five colors as the other views, and the list is
                // looped without a null check.
                for (int i = 0; i < viewpolar.m_listAnnotations.Count; i++)
                {
                    viewpolar.m_listAnnotations[i].m_lineStyleBorder.SetCurrentValue(Arction.Wpf.ChartingMVVM.LineStyle.ColorProperty, labelborderColor.jdozb());
                    viewpolar.m_listAnnotations[i].m_lineStyleArrow.SetCurrentValue(Arction.Wpf.ChartingMVVM.LineStyle.ColorProperty, xygradientStartColor.jdozb());
                    viewpolar.m_listAnnotations[i].m_fill.SetCurrentValue(Arction.Wpf.ChartingMVVM.Fill.ColorProperty, xygradientColor.jdozb());
                    viewpolar.m_listAnnotations[i].m_fill.SetCurrentValue(Arction.Wpf.ChartingMVVM.Fill.GradientColorProperty, dGradientColor.jdozb());
                    viewpolar.m_listAnnotations[i].m_textStyle.SetCurrentValue(Arction.Wpf.ChartingMVVM.Annotations.AnnotationTextStyle.ColorProperty, labelfillColor2.jdozb());
                }
                if (theme.hwmxw)
                {
                    listPalette = ExtensionsClass.jdpcx<Arction.RenderingDefinitions.ColorRD>(cslof(theme, viewpolar.Axes.Count));
                }
                else
                {
                    listPalette = ExtensionsClass.jdpcx<Arction.RenderingDefinitions.ColorRD>(csloe(theme, viewpolar.Axes.Count, pSeries3DColor));
                }
                // The loop is bounded by the palette length, which was requested for
                // viewpolar.Axes.Count. Axes[i] is indexed by the same i, so the two counts are
                // expected to match.
                for (int i = 0; i < listPalette.Length; i++)
                {
                    var axisColorMain = bAxisColor;
                    Arction.RenderingDefinitions.ColorRD bMasterColorAxisLabel = bMasterColorAxisTitles;

                    Arction.RenderingDefinitions.ColorRD bMasterColorGridMedium = bAxisColor;
                    if (theme.MultiColorAxis)
                    {
                        axisColorMain = listPalette[i].CalculateGradient(balabel, 50);
                        if (!theme.ForceLabelsWhite)
                        {
                            bMasterColorAxisLabel = axisColorMain;
                        }
                        bMasterColorGridMedium = bMasterColorAxisLabel.CalculateGradient(axisColorMain, 50);
                    }
                    viewpolar.Axes[i].SetCurrentValue(Arction.Wpf.ChartingMVVM.Axes.AxisRoundBase.AxisColorProperty, axisColorMain.jdozb());
                    // The angular grid options take both the label color and a grid color at
                    // gridalpha2, like the major grid.
                    viewpolar.Axes[i].m_gridOptionsAngular.SetCurrentValue(Arction.Wpf.ChartingMVVM.GridOptionsRound.LabelsColorProperty, bMasterColorAxisLabel.jdozb());
                    viewpolar.Axes[i].m_gridOptionsAngular.SetCurrentValue(Arction.Wpf.ChartingMVVM.GridOptions.ColorProperty, cslnz(bMasterColorGridMedium, gridalpha2).jdozb());
                    viewpolar.Axes[i].m_title.SetCurrentValue(Arction.Wpf.ChartingMVVM.Titles.TitleBase.ColorProperty, axisColorMain.jdozb());
                    viewpolar.Axes[i].m_scaleNib.SetCurrentValue(Arction.Wpf.ChartingMVVM.Axes.AxisDragNib.ColorProperty, axisColorMain.CalculateGradient(Arction.RenderingDefinitions.ColorRD.White, 30).jdozb());
                    viewpolar.Axes[i].m_units.SetCurrentValue(Arction.Wpf.ChartingMVVM.Titles.TitleBase.ColorProperty, axisColorMain.jdozb());
                    viewpolar.Axes[i].m_majorTickStyle.SetCurrentValue(Arction.Wpf.ChartingMVVM.Axes.AxisTickStyle.ColorProperty, cslnz(bMasterColorGridMedium, gridalpha).jdozb());
                    viewpolar.Axes[i].m_minorTickStyle.SetCurrentValue(Arction.Wpf.ChartingMVVM.Axes.AxisTickStyle.ColorProperty, cslnz(bMasterColorGridMedium, gridalpha1).jdozb());
                    // The major and minor grids each get the label color through
                    // GridOptionsRound.LabelsColorProperty and a line color through
                    // GridOptions.ColorProperty, at gridalpha2 and gridalpha3 respectively.
                    viewpolar.Axes[i].m_majorGrid.SetCurrentValue(Arction.Wpf.ChartingMVVM.GridOptionsRound.LabelsColorProperty, bMasterColorAxisLabel.jdozb());
                    viewpolar.Axes[i].m_minorGrid.SetCurrentValue(Arction.Wpf.ChartingMVVM.GridOptionsRound.LabelsColorProperty, bMasterColorAxisLabel.jdozb());
                    viewpolar.Axes[i].m_majorGrid.SetCurrentValue(Arction.Wpf.ChartingMVVM.GridOptions.ColorProperty, cslnz(bMasterColorGridMedium, gridalpha2).jdozb());
                    viewpolar.Axes[i].m_minorGrid.SetCurrentValue(Arction.Wpf.ChartingMVVM.GridOptions.ColorProperty, cslnz(bMasterColorGridMedium, gridalpha3).jdozb());
                }
                // Unlike the XY, 3D and pie legends, the polar legend's series title gets the
                // white-60 blend, not bMasterColorLegBox, so ForceLabelsWhite does not reach it.
                if (viewpolar.m_legendBox != null)
                {
                    viewpolar.m_legendBox.m_fill.SetCurrentValue(Arction.Wpf.ChartingMVVM.Fill.ColorProperty, legendfillcolor.jdozb());
                    viewpolar.m_legendBox.m_fill.SetCurrentValue(Arction.Wpf.ChartingMVVM.Fill.GradientColorProperty, legendfillgradcolor.jdozb());
                    viewpolar.m_legendBox.SetCurrentValue(Arction.Wpf.ChartingMVVM.Views.LegendBoxBase.BorderColorProperty, legendbordercolor.jdozb());
                    viewpolar.m_legendBox.SetCurrentValue(Arction.Wpf.ChartingMVVM.Views.ViewPolar.LegendBoxPolar.CategoryColorProperty, legendcategorycolor.jdozb());
                    viewpolar.m_legendBox.SetCurrentValue(Arction.Wpf.ChartingMVVM.Views.LegendBoxBase.SeriesTitleColorProperty, legendunitslabelcolor.jdozb());
                    viewpolar.m_legendBox.SetCurrentValue(Arction.Wpf.ChartingMVVM.Views.LegendBoxBase.CheckBoxColorProperty, legendcheckboxcolor.jdozb());
                    viewpolar.m_legendBox.SetCurrentValue(Arction.Wpf.ChartingMVVM.Views.LegendBoxBase.CheckMarkColorProperty, legendcheckmarkcolor.jdozb());
                    viewpolar.m_legendBox.m_shadow.SetCurrentValue(Arction.Wpf.ChartingMVVM.Shadow.ColorProperty, legendvaluelabelcolor.jdozb());
                    viewpolar.m_legendBox.SetCurrentValue(Arction.Wpf.ChartingMVVM.Views.LegendBoxBase.ValueLabelColorProperty, legendunitslabelcolor.jdozb());
                    viewpolar.m_legendBox.SetCurrentValue(Arction.Wpf.ChartingMVVM.Views.LegendBoxBase.UnitsColorProperty, legendshadowColor.jdozb());
                }
            }
            // The Smith block colors the graph fill, zoom options, annotations, series, event
            // markers, the single axis and the legend.
            if (m_viewSmith != null)
            {
                var viewsmith = m_viewSmith;
                if (viewsmith.m_fillGraph != null)
                {
                    viewsmith.m_fillGraph.SetCurrentValue(Arction.Wpf.ChartingMVVM.Fill.ColorProperty, graphbackgroundColor.jdozb());
                    viewsmith.m_fillGraph.SetCurrentValue(Arction.Wpf.ChartingMVVM.Fill.GradientColorProperty, graphbackgroundGradientColor.jdozb());
                }
                var zoomOpts = viewsmith.wxqfv();
                if (zoomOpts != null)
                {
                    zoomOpts.m_zoomRectLine.SetCurrentValue(Arction.Wpf.ChartingMVVM.LineStyle.ColorProperty, ZoomColor3.jdozb());
                    zoomOpts.m_zoomOutRectLine.SetCurrentValue(Arction.Wpf.ChartingMVVM.LineStyle.ColorProperty, ZoomColor4.jdozb());
                    zoomOpts.m_zoomRectFill.SetCurrentValue(Arction.Wpf.ChartingMVVM.Fill.ColorProperty, ZoomColor5.jdozb());
                    zoomOpts.m_zoomOutRectFill.SetCurrentValue(Arction.Wpf.ChartingMVVM.Fill.ColorProperty, ZoomColor6.jdozb());
                }

                for (int i = 0; i < viewsmith.m_listAnnotations.Count; i++)
                {
                    viewsmith.m_listAnnotations[i].m_lineStyleBorder.SetCurrentValue(Arction.Wpf.ChartingMVVM.LineStyle.ColorProperty, labelborderColor.jdozb());
                    viewsmith.m_listAnnotations[i].m_lineStyleArrow.SetCurrentValue(Arction.Wpf.ChartingMVVM.LineStyle.ColorProperty, xygradientStartColor.jdozb());
                    viewsmith.m_listAnnotations[i].m_fill.SetCurrentValue(Arction.Wpf.ChartingMVVM.Fill.ColorProperty, xygradientColor.jdozb());
                    viewsmith.m_listAnnotations[i].m_fill.SetCurrentValue(Arction.Wpf.ChartingMVVM.Fill.GradientColorProperty, dGradientColor.jdozb());
                    viewsmith.m_listAnnotations[i].m_textStyle.SetCurrentValue(Arction.Wpf.ChartingMVVM.Annotations.AnnotationTextStyle.ColorProperty, labelfillColor2.jdozb());
                }
                // Series come from wxqft(). Point colors are moved toward white by a fixed 20
                // instead of dGradStrength.
                var seriesliniear = viewsmith.wxqft();
                if (theme.hwmxw)
                {
                    listPalette = ExtensionsClass.jdpcx<Arction.RenderingDefinitions.ColorRD>(cslof(theme, seriesliniear.Count));
                }
                else
                {
                    listPalette = ExtensionsClass.jdpcx<Arction.RenderingDefinitions.ColorRD>(csloe(theme, seriesliniear.Count, pSeries3DColor));
                }
                for (int i = 0; i < seriesliniear.Count; i++)
                {
                    seriesliniear[i].m_lineStyle.SetCurrentValue(Arction.Wpf.ChartingMVVM.LineStyle.ColorProperty, listPalette[i].jdozb());
                    seriesliniear[i].m_pointStyle.SetCurrentValue(Arction.Wpf.ChartingMVVM.PointShapeStyleBase<Arction.Wpf.ChartingMVVM.Shape>.Color1Property, listPalette[i].CalculateGradient(Arction.RenderingDefinitions.ColorRD.White, 20).jdozb());
                }
                // Smith event markers always take palette entries by index. There is no
                // MultiColorSeries check here, unlike the XY and polar markers.
                var eventmarkers = viewsmith.m_listEventMarkers;
                if (theme.hwmxw)
                {
                    listPalette = ExtensionsClass.jdpcx<Arction.RenderingDefinitions.ColorRD>(cslof(theme, eventmarkers.Count));
                }
                else
                {
                    listPalette = ExtensionsClass.jdpcx<Arction.RenderingDefinitions.ColorRD>(csloe(theme, eventmarkers.Count, pSeries3DColor));
                }
                for (int i = 0; i < eventmarkers.Count; i++)
                {
                    eventmarkers[i].m_symbol.SetCurrentValue(Arction.Wpf.ChartingMVVM.PointShapeStyleBase<Arction.Wpf.ChartingMVVM.Shape>.Color1Property, listPalette[i].jdozb());
                }
                // The Smith view has one axis object, so a one-entry palette is requested and only
                // entry 0 is read in multi-color mode.
                if (theme.hwmxw)
                {
                    listPalette = ExtensionsClass.jdpcx<Arction.RenderingDefinitions.ColorRD>(cslof(theme, 1));
                }
                else
                {
                    listPalette = ExtensionsClass.jdpcx<Arction.RenderingDefinitions.ColorRD>(csloe(theme, 1, pSeries3DColor));
                }

                Arction.RenderingDefinitions.ColorRD axisColorMain = bAxisColor;
                Arction.RenderingDefinitions.ColorRD bMasterColorAxisLabel = bMasterColorAxisTitles;

                Arction.RenderingDefinitions.ColorRD bMasterColorGridMedium = bAxisColor;
                if (theme.MultiColorAxis)
                {
                    axisColorMain = listPalette[0].CalculateGradient(balabel, 50);
                    if (!theme.ForceLabelsWhite)
                    {
                        bMasterColorAxisLabel = axisColorMain;
                    }
                    bMasterColorGridMedium = bMasterColorAxisLabel.CalculateGradient(axisColorMain, 50);
                }
                // The real, angular and imaginary grid options all get the gridalpha2 grid color
                // and the axis label color. Only the angular tick style uses the stronger
                // gridalpha level.
                viewsmith.m_Axis.m_GridOptionsReal.SetCurrentValue(Arction.Wpf.ChartingMVVM.GridOptions.ColorProperty, cslnz(bMasterColorGridMedium, gridalpha2).jdozb());
                viewsmith.m_Axis.m_gridOptionsAngular.SetCurrentValue(Arction.Wpf.ChartingMVVM.GridOptions.ColorProperty, cslnz(bMasterColorGridMedium, gridalpha2).jdozb());
                viewsmith.m_Axis.m_gridOptionsAngular.SetCurrentValue(Arction.Wpf.ChartingMVVM.GridOptionsRound.LabelsColorProperty, bMasterColorAxisLabel.jdozb());
                viewsmith.m_Axis.m_AngularTickStyle.SetCurrentValue(Arction.Wpf.ChartingMVVM.Axes.AxisTickStyle.ColorProperty, cslnz(bMasterColorGridMedium, gridalpha).jdozb());
                viewsmith.m_Axis.m_GridOptionsReal.SetCurrentValue(Arction.Wpf.ChartingMVVM.GridOptionsRound.LabelsColorProperty, bMasterColorAxisLabel.jdozb());
                viewsmith.m_Axis.m_GridOptionsImg.SetCurrentValue(Arction.Wpf.ChartingMVVM.GridOptionsRound.LabelsColorProperty, bMasterColorAxisLabel.jdozb());
                viewsmith.m_Axis.m_GridOptionsImg.SetCurrentValue(Arction.Wpf.ChartingMVVM.GridOptions.ColorProperty, cslnz(bMasterColorGridMedium, gridalpha2).jdozb());
                viewsmith.m_Axis.m_units.SetCurrentValue(Arction.Wpf.ChartingMVVM.Titles.TitleBase.ColorProperty, axisColorMain.jdozb());
                viewsmith.m_Axis.SetCurrentValue(Arction.Wpf.ChartingMVVM.Axes.AxisRoundBase.AxisColorProperty, axisColorMain.jdozb());
                // The Smith legend matches the polar one: its series title gets the white-60 blend
                // rather than bMasterColorLegBox.
                if (viewsmith.m_legendBox != null)
                {
                    viewsmith.m_legendBox.m_fill.SetCurrentValue(Arction.Wpf.ChartingMVVM.Fill.ColorProperty, legendfillcolor.jdozb());
                    viewsmith.m_legendBox.m_fill.SetCurrentValue(Arction.Wpf.ChartingMVVM.Fill.GradientColorProperty, legendfillgradcolor.jdozb());
                    viewsmith.m_legendBox.SetCurrentValue(Arction.Wpf.ChartingMVVM.Views.LegendBoxBase.BorderColorProperty, legendbordercolor.jdozb());
                    viewsmith.m_legendBox.SetCurrentValue(Arction.Wpf.ChartingMVVM.Views.LegendBoxBase.SeriesTitleColorProperty, legendunitslabelcolor.jdozb());
                    viewsmith.m_legendBox.SetCurrentValue(Arction.Wpf.ChartingMVVM.Views.LegendBoxBase.CheckBoxColorProperty, legendcheckboxcolor.jdozb());
                    viewsmith.m_legendBox.SetCurrentValue(Arction.Wpf.ChartingMVVM.Views.LegendBoxBase.CheckMarkColorProperty, legendcheckmarkcolor.jdozb());
                    viewsmith.m_legendBox.SetCurrentValue(Arction.Wpf.ChartingMVVM.Views.LegendBoxBase.ValueLabelColorProperty, legendunitslabelcolor.jdozb());
                    viewsmith.m_legendBox.SetCurrentValue(Arction.Wpf.ChartingMVVM.Views.LegendBoxBase.UnitsColorProperty, legendshadowColor.jdozb());
                    viewsmith.m_legendBox.m_shadow.SetCurrentValue(Arction.Wpf.ChartingMVVM.Shadow.ColorProperty, legendvaluelabelcolor.jdozb());
                }
            }
            // The 3D pie block null-checks its annotation list, slice list and legend box, then
            // colors each one that exists.
            if (m_viewPie3D != null)
            {
                var view3d = m_viewPie3D;

                //annotations
                if (view3d.m_listAnnotations != null)
                {
                    var annotations = view3d.m_listAnnotations;
                    for (int i = 0; i < annotations.Count; i++)
                    {
                        annotations[i].m_lineStyleBorder.SetCurrentValue(Arction.Wpf.ChartingMVVM.LineStyle.ColorProperty, labelborderColor.jdozb());
                        annotations[i].m_lineStyleArrow.SetCurrentValue(Arction.Wpf.ChartingMVVM.LineStyle.ColorProperty, xygradientStartColor.jdozb());
                        annotations[i].m_fill.SetCurrentValue(Arction.Wpf.ChartingMVVM.Fill.ColorProperty, xygradientColor.jdozb());
                        annotations[i].m_fill.SetCurrentValue(Arction.Wpf.ChartingMVVM.Fill.GradientColorProperty, dGradientColor.jdozb());
                        annotations[i].m_textStyle.SetCurrentValue(Arction.Wpf.ChartingMVVM.Annotations.AnnotationTextStyle.ColorProperty, labelfillColor2.jdozb());
                    }
                }

                //series
                if (view3d.m_listPieItems != null)
                {
                    // Pie slice i gets listPalette[i] passed through cslob with iAlpha and set
                    // without jdozb.
                    if (theme.hwmxw)
                    {
                        listPalette = ExtensionsClass.jdpcx<Arction.RenderingDefinitions.ColorRD>(cslof(theme, view3d.m_listPieItems.Count));
                    }
                    else
                    {
                        listPalette = ExtensionsClass.jdpcx<Arction.RenderingDefinitions.ColorRD>(csloe(theme, view3d.m_listPieItems.Count, pSeries3DColor));
                    }
                    for (int i = 0; i < view3d.m_listPieItems.Count; i++)
                    {
                        view3d.m_listPieItems[i].SetCurrentValue(Arction.Wpf.ChartingMVVM.Views.ViewPie3D.PieSlice.ColorProperty, cslob((System.Windows.Media.Color)listPalette[i], iAlpha));
                    }
                }

                //legend
                if (view3d.m_legendBox3DPie != null)
                {
                    // The pie legend box gets the same legend colors as the XY and 3D legends,
                    // including bMasterColorLegBox for series titles.
                    view3d.m_legendBox3DPie.m_fill.SetCurrentValue(Arction.Wpf.ChartingMVVM.Fill.ColorProperty, legendfillcolor.jdozb());
                    view3d.m_legendBox3DPie.m_fill.SetCurrentValue(Arction.Wpf.ChartingMVVM.Fill.GradientColorProperty, legendfillgradcolor.jdozb());
                    view3d.m_legendBox3DPie.SetCurrentValue(Arction.Wpf.ChartingMVVM.Views.LegendBoxBase.BorderColorProperty, legendbordercolor.jdozb());
                    view3d.m_legendBox3DPie.SetCurrentValue(Arction.Wpf.ChartingMVVM.Views.LegendBoxBase.SeriesTitleColorProperty, bMasterColorLegBox.jdozb());
                    view3d.m_legendBox3DPie.SetCurrentValue(Arction.Wpf.ChartingMVVM.Views.LegendBoxBase.CheckBoxColorProperty, legendcheckboxcolor.jdozb());
                    view3d.m_legendBox3DPie.SetCurrentValue(Arction.Wpf.ChartingMVVM.Views.LegendBoxBase.CheckMarkColorProperty, legendcheckmarkcolor.jdozb());
                    view3d.m_legendBox3DPie.m_shadow.SetCurrentValue(Arction.Wpf.ChartingMVVM.Shadow.ColorProperty, legendvaluelabelcolor.jdozb());
                    view3d.m_legendBox3DPie.SetCurrentValue(Arction.Wpf.ChartingMVVM.Views.LegendBoxBase.ValueLabelColorProperty, legendunitslabelcolor.jdozb());
                    view3d.m_legendBox3DPie.SetCurrentValue(Arction.Wpf.ChartingMVVM.Views.LegendBoxBase.UnitsColorProperty, legendshadowColor.jdozb());
                }
            }

            // Scroll bars are colored after all views and regardless of which views exist. Each
            // horizontal bar gets its background fill, border, button shape, button symbol and
            // thumb colors from the values computed at the top.
            foreach (var horizontalScrollbar in m_listHorizontalScrollBars)
            {
                horizontalScrollbar.m_backgroundFill.SetCurrentValue(Arction.Wpf.ChartingMVVM.Fill.ColorProperty, ScrollbarFillColor1.jdozb());
                horizontalScrollbar.m_backgroundFill.SetCurrentValue(Arction.Wpf.ChartingMVVM.Fill.GradientColorProperty, ScrollbarFillColor2.jdozb());
                horizontalScrollbar.m_border.SetCurrentValue(Arction.Wpf.ChartingMVVM.Border.Color1Property, ScrollbarBorderColor1.jdozb());
                horizontalScrollbar.m_border.SetCurrentValue(Arction.Wpf.ChartingMVVM.Border.Color2Property, ScrollbarBorderColor2.jdozb());
                horizontalScrollbar.m_buttonOptions.m_buttonShape.SetCurrentValue(Arction.Wpf.ChartingMVVM.PointShapeStyleBase<Arction.Wpf.ChartingMVVM.Shape>.BorderColorProperty, ScrollbarFillColor3.jdozb());
                horizontalScrollbar.m_buttonOptions.m_buttonShape.SetCurrentValue(Arction.Wpf.ChartingMVVM.PointShapeStyleBase<Arction.Wpf.ChartingMVVM.Shape>.Color1Property, ScrollbarFillColor4.jdozb());
                horizontalScrollbar.m_buttonOptions.m_buttonShape.SetCurrentValue(Arction.Wpf.ChartingMVVM.PointShapeStyleBase<Arction.Wpf.ChartingMVVM.Shape>.Color2Property, ScrollbarFillColor5.jdozb());
                horizontalScrollbar.m_buttonOptions.m_symbol.SetCurrentValue(Arction.Wpf.ChartingMVVM.PointShapeStyleBase<Arction.Wpf.ChartingMVVM.Shape>.Color1Property, ScrollbarBorderColor4.jdozb());
                horizontalScrollbar.m_buttonOptions.m_symbol.SetCurrentValue(Arction.Wpf.ChartingMVVM.PointShapeStyleBase<Arction.Wpf.ChartingMVVM.Shape>.Color2Property, ScrollbarBorderColor5.jdozb());
                horizontalScrollbar.m_buttonOptions.m_symbol.SetCurrentValue(Arction.Wpf.ChartingMVVM.PointShapeStyleBase<Arction.Wpf.ChartingMVVM.Shape>.BorderColorProperty, ScrollbarBorderColor3.jdozb());
                horizontalScrollbar.m_scrollThumbOptions.m_buttonShape.SetCurrentValue(Arction.Wpf.ChartingMVVM.PointShapeStyleBase<Arction.Wpf.ChartingMVVM.Shape>.BorderColorProperty, ScrollbarHighlightColor1.jdozb());
                horizontalScrollbar.m_scrollThumbOptions.m_buttonShape.SetCurrentValue(Arction.Wpf.ChartingMVVM.PointShapeStyleBase<Arction.Wpf.ChartingMVVM.Shape>.Color1Property, ScrollbarHighlightColor2.jdozb());
                horizontalScrollbar.m_scrollThumbOptions.m_buttonShape.SetCurrentValue(Arction.Wpf.ChartingMVVM.PointShapeStyleBase<Arction.Wpf.ChartingMVVM.Shape>.Color2Property, ScrollbarHighlightColor4.jdozb());
            }
            // Vertical scroll bars receive exactly the same colors as the horizontal ones, so the
            // two directions always match after a theme is applied.
            foreach (var verticalScrollbar in m_listVerticalScrollBars)
            {
                verticalScrollbar.m_backgroundFill.SetCurrentValue(Arction.Wpf.ChartingMVVM.Fill.ColorProperty, ScrollbarFillColor1.jdozb());
                verticalScrollbar.m_backgroundFill.SetCurrentValue(Arction.Wpf.ChartingMVVM.Fill.GradientColorProperty, ScrollbarFillColor2.jdozb());
                verticalScrollbar.m_border.SetCurrentValue(Arction.Wpf.ChartingMVVM.Border.Color1Property, ScrollbarBorderColor1.jdozb());
                verticalScrollbar.m_border.SetCurrentValue(Arction.Wpf.ChartingMVVM.Border.Color2Property, ScrollbarBorderColor2.jdozb());
                verticalScrollbar.m_buttonOptions.m_buttonShape.SetCurrentValue(Arction.Wpf.ChartingMVVM.PointShapeStyleBase<Arction.Wpf.ChartingMVVM.Shape>.BorderColorProperty, ScrollbarFillColor3.jdozb());
                verticalScrollbar.m_buttonOptions.m_buttonShape.SetCurrentValue(Arction.Wpf.ChartingMVVM.PointShapeStyleBase<Arction.Wpf.ChartingMVVM.Shape>.Color1Property, ScrollbarFillColor4.jdozb());
                verticalScrollbar.m_buttonOptions.m_buttonShape.SetCurrentValue(Arction.Wpf.ChartingMVVM.PointShapeStyleBase<Arction.Wpf.ChartingMVVM.Shape>.Color2Property, ScrollbarFillColor5.jdozb());
                verticalScrollbar.m_buttonOptions.m_symbol.SetCurrentValue(Arction.Wpf.ChartingMVVM.PointShapeStyleBase<Arction.Wpf.ChartingMVVM.Shape>.Color1Property, ScrollbarBorderColor4.jdozb());
                verticalScrollbar.m_buttonOptions.m_symbol.SetCurrentValue(Arction.Wpf.ChartingMVVM.PointShapeStyleBase<Arction.Wpf.ChartingMVVM.Shape>.Color2Property, ScrollbarBorderColor5.jdozb());
                verticalScrollbar.m_buttonOptions.m_symbol.SetCurrentValue(Arction.Wpf.ChartingMVVM.PointShapeStyleBase<Arction.Wpf.ChartingMVVM.Shape>.BorderColorProperty, ScrollbarBorderColor3.jdozb());
                verticalScrollbar.m_scrollThumbOptions.m_buttonShape.SetCurrentValue(Arction.Wpf.ChartingMVVM.PointShapeStyleBase<Arction.Wpf.ChartingMVVM.Shape>.BorderColorProperty, ScrollbarHighlightColor1.jdozb());
                verticalScrollbar.m_scrollThumbOptions.m_buttonShape.SetCurrentValue(Arction.Wpf.ChartingMVVM.PointShapeStyleBase<Arction.Wpf.ChartingMVVM.Shape>.Color1Property, ScrollbarHighlightColor2.jdozb());
                verticalScrollbar.m_scrollThumbOptions.m_buttonShape.SetCurrentValue(Arction.Wpf.ChartingMVVM.PointShapeStyleBase<Arction.Wpf.ChartingMVVM.Shape>.Color2Property, ScrollbarHighlightColor4.jdozb());
            }
        }
    }
}
