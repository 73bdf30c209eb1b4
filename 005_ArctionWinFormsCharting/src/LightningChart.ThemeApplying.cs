/*
 * Applies a ThemeBasics color theme across a LightningChart. It sets the chart title and
 * background first, then themes each view that is present (XY, 3D, polar, Smith and 3D pie), and
 * finally the horizontal and vertical scroll bars. All shared colors are computed once into locals
 * at the top, and every view section reads from that one set, so axes, annotations, legends and
 * zoom rectangles match across views. Per-item colors come from a fresh color array requested for
 * each group with that group's count, either from preset theme colors or generated from a base
 * color built from the theme's hue, saturation and strength. Series that draw through a
 * value-range palette each receive their own new palette object filled from the theme's custom
 * palette.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using Arction.RenderingDefinitions;
using Arction.WinForms.Charting.SeriesXY;
using Arction.WinForms.Charting.Series3D;
using Arction.WinForms.Charting.Views.ViewXY;


namespace Arction.WinForms.Charting
{
    public sealed partial class LightningChart : UserControl, IChartNode, IChartNodeInt, IDisposable
    {
        /// <summary>
        /// Writes the theme onto the chart's existing objects in place and returns nothing. Each
        /// view section runs only when its view field is non-null, so a chart that has only an XY
        /// view skips the 3D, polar, Smith and pie code entirely. Series and axis colors depend on
        /// position inside each list, because item i reads entry i of the array built for that
        /// list. Reordering series therefore changes which color each one receives, even with the
        /// same theme.
        /// </summary>
        private void _SETTHEME(ThemeBasics basics)
        {
            //-------------------------------------------------------------------------------------------------
            //Beállítjuk a témát a Theme objektumból

            #region Színek beállítása
            ColorRD ZoomRectColor = basics.ZoomRectcolor.ToCurrentPlat();
            // Gradient partner for series colors: XY point fills, band fills, polygon gradient
            // fills and freeform event marker symbols all call CalculateGradient from the series
            // color toward this value with gradientStrength.
            ColorRD colorGradient = basics.ColorToGradient;
            // Each group that reads colorList first reassigns it with a new array requested for
            // that group's count, so item i of a group is matched with entry i of its own array.
            ColorRD[] colorList = null;
            // Alpha argument shared by filled shapes: XY polygons, high-low fills, 3D polygons and
            // rectangles, polar area fills, polar sectors and pie slices all pass e to WithAlpha.
            int e = basics.AlphaLevel;
            // Read again only for chart event marker labels when MultiColorSeries is off; after
            // the ForceLabelsWhite override below it holds the white color instead of
            // basics.AxisLabelColor.
            ColorRD axisLabelColor = basics.AxisLabelColor;
            ColorRD titleColor = basics.ChartTitleColor;
            // Series-title text color for the legend boxes of the XY, 3D, polar, Smith and pie
            // views.
            ColorRD legendColor = basics.LegendTextColor;
            // Axis label text color. In MultiColorAxis mode it is replaced by the per-axis color
            // unless ForceLabelsWhite is set, in which case this white value is kept for labels.
            ColorRD axisTitleLabelColor = basics.AxisTitleColor;
            // Single marker color used for XY chart event markers and polar event markers when
            // MultiColorSeries is false.
            ColorRD markerUni = basics.MarkerSingleColor;
            // Base color for generated color lists: ColorHSVA builds a color from MasterHueDeg,
            // ColorSaturation and ColorStrength with a last argument of 1, and CalcGradient pulls
            // it toward the zoom rectangle color with strength 20. It is passed to
            // GetThemeColorsFromBase for every group when UsePresetColors is false.
            ColorRD additionalColor = (ColorRD)ChartTools.CalcGradient(ChartTools.ColorHSVA(basics.MasterHueDeg, basics.ColorSaturation, basics.ColorStrength, 1), (Color)ZoomRectColor, 20);

            // ha arra van kérve, hogy erős legyen a feliratok világos színe, akkor ezzel lecseréljük, bármilyen tengelyesnél.
            if (basics.ForceLabelsWhite)
            {
                // The four text colors are replaced by the same CreateColor(255, 255, 255, 1)
                // value, so axis labels, legend series titles, the chart title and axis titles
                // share it. Each multi-color axis branch further down checks ForceLabelsWhite
                // again, so a per-axis color does not overwrite this label color.
                axisLabelColor = (ColorRD)CreateColor(255, 255, 255, 1);
                legendColor = (ColorRD)CreateColor(255, 255, 255, 1);
                titleColor = (ColorRD)CreateColor(255, 255, 255, 1);
                axisTitleLabelColor = (ColorRD)CreateColor(255, 255, 255, 1);
            }


            // Default color for axis lines, titles and ticks on every axis handled while
            // MultiColorAxis is off.
            ColorRD axisColor = basics.AxisColor;
            // Strength passed to CalculateGradient for series-derived shades such as point fills,
            // bar, area and high-low fills, error bars, band fills, constant lines and polar
            // lines, and for the legend gradient fill.
            double gradientStrength = basics.GradientStrength;
            // Chart-wide background colors; the plot-area fill of each view uses the separate
            // graph background pair below.
            ColorRD backgroundColor = basics.BackgroundColor;
            ColorRD backGroundGradientColor = basics.BackgroundGradientColor;

            // Plot-area fill pair shared by the XY, polar and Smith views.
            ColorRD graphBackgroundColor = basics.GraphBackgroundColor;
            ColorRD graphBackgroundGradientColor = basics.GraphBackgroundGradientColor;


            // Border color written to the XY view's margin border.
            ColorRD borderColor = basics.BorderColor;

            // Alpha values for ticks and grid lines, each obtained by halving: major ticks 160,
            // major grid 160 / 2 = 80, minor ticks 80, minor grid 80 / 2 = 40. Changing
            // axisMainTick rescales all four together; 200 would give 100, 100 and 50.
            int axisMainTick = 160;
            int axisGrid = axisMainTick / 2;

            int axisMinTick = axisGrid;
            int axisMinGrid = axisMinTick / 2;

            // Annotation colors computed once and reused by the XY, 3D, polar, Smith and pie
            // annotation loops, so annotations look alike in every view.
            ColorRD annotationBorder = basics.AnnotationBorderColor;
            // Arrow line takes the border color with alpha argument 150.
            ColorRD annotationArrow = (ColorRD)WithAlpha(basics.AnnotationBorderColor, 150);
            // Fill alpha is the border's own alpha lowered by 30 and clamped at zero: A = 255
            // gives 225, A = 40 gives 10, and A = 20 gives 0 because 20 - 30 is not above zero. A
            // = 30 also gives 0 since the test is strictly greater than zero.
            ColorRD annotationFill = (ColorRD)WithAlpha(basics.AnnotationBorderColor, basics.AnnotationBorderColor.A - 30 > 0 ? basics.AnnotationBorderColor.A - 30 : 0);
            // The gradient half of the annotation fill uses a fixed alpha argument of 150,
            // independent of the border's alpha used for the main fill.
            ColorRD annotationGradientFill = (ColorRD)WithAlpha(basics.AnnotationBorderColor, 150);
            // Annotation text has its own theme color rather than being derived from the border.
            ColorRD annotationText = basics.AnnotationTextColor;

            // Zoom and zoom-out frames get alpha argument 150 and both fills get 50. These four
            // values are reused unchanged for the XY, polar and Smith zoom options.
            ColorRD zoomFrameColor = (ColorRD)WithAlpha(basics.ZoomRectcolor, 150);
            ColorRD zoomOutFrameColor = (ColorRD)WithAlpha(basics.ZoomRectcolor, 150);
            ColorRD zoomRectFill = (ColorRD)WithAlpha(basics.ZoomRectcolor, 50);
            ColorRD zoomRectFillEmpty = (ColorRD)WithAlpha(basics.ZoomRectcolor, 50);
            // Scroll bar shades come from two base colors with different alpha arguments: the
            // background-fill color at 150, 100, 255, 200, 230, 180 and 175, and the front-fill
            // color at 240, 126, 100, 255, 80 and 150. All of them are applied at the end to
            // horizontal and vertical scroll bars alike.
            ColorRD scrollBarBackground = (ColorRD)WithAlpha(basics.ScrollBarBackgroundFillColor, 150);
            ColorRD scrollBarBackgroundGradient = (ColorRD)WithAlpha(basics.ScrollBarBackgroundFillColor, 100);
            ColorRD scrollBarDarkUI = (ColorRD)WithAlpha(basics.ScrollBarBackgroundFillColor, 255);
            ColorRD scrollBarLightUI = (ColorRD)WithAlpha(basics.ScrollBarBackgroundFillColor, 200);
            ColorRD scrollBarDarkUI2 = (ColorRD)WithAlpha(basics.ScrollBarFrontFillColor, 240);
            ColorRD scrollBarLightUI2 = (ColorRD)WithAlpha(basics.ScrollBarFrontFillColor, 126);
            ColorRD scrollBarGradientUI = (ColorRD)WithAlpha(basics.ScrollBarFrontFillColor, 100);
            ColorRD scrollBarBackgroundFill = (ColorRD)WithAlpha(basics.ScrollBarBackgroundFillColor, 230);
            ColorRD scrollBarBackgroundFillGradient = (ColorRD)WithAlpha(basics.ScrollBarBackgroundFillColor, 180);
            ColorRD scrollBarBackgroundFillGradientInnner = (ColorRD)WithAlpha(basics.ScrollBarBackgroundFillColor, 175);

            // Front-fill color at alpha argument 255 becomes the scroll thumb border; the two
            // thumb gradient stops use 80 and 150.
            ColorRD scrollBarSymbolUI = (ColorRD)WithAlpha(basics.ScrollBarFrontFillColor, 255);
            ColorRD scrollBarScrollThumbFillGradient = (ColorRD)WithAlpha(basics.ScrollBarFrontFillColor, 80);
            ColorRD scrollBarScrollThumbFillGradient2 = (ColorRD)WithAlpha(basics.ScrollBarFrontFillColor, 150);
            // Sector fill color used when MultiColorSeries is off; it still receives alpha e, like
            // the multi-color case.
            ColorRD sectorColor = basics.SectorSingleColor;
            // Legend color theme
            ColorRD legendFillColor = basics.LegendFillColor.ToRD();
            // Gradient fill: LegendFillGradientColor pulled toward black by the same
            // GradientStrength used for series shades.
            ColorRD legendFillGradientColor = basics.LegendFillGradientColor.ToRD().CalculateGradient(ColorRD.Black, basics.GradientStrength);
            // Border and units colors are computed alike (toward white, 80), as are category and
            // shadow colors (toward white, 40); value text sits between at 60 and the check box
            // goes toward black at 100.
            ColorRD legendBorder = basics.LegendFillColor.ToRD().CalculateGradient(ColorRD.White, 80);
            ColorRD legendCheckBoxColor = basics.LegendFillColor.ToRD().CalculateGradient(ColorRD.Black, 100);
            // Fixed white for the check mark, independent of any theme setting.
            ColorRD legendRectBorder = ColorRD.White;
            ColorRD legendSubTitleColor = basics.LegendFillColor.ToRD().CalculateGradient(ColorRD.White, 40);
            ColorRD legendShadowColor = basics.LegendFillColor.ToRD().CalculateGradient(ColorRD.White, 40);
            ColorRD legendSubTitleRectBorder = basics.LegendFillColor.ToRD().CalculateGradient(ColorRD.White, 60);
            ColorRD legendCategoryAndTitleRectBorder = basics.LegendFillColor.ToRD().CalculateGradient(ColorRD.White, 80);
            #endregion

            #region Title
            //---------------TITLE----------------
            m_title.m_color = titleColor;
            #endregion

            #region BackgroundAndBorder
            //---------------BACKGROUND----------------
            //Background beállítása
            //Alapértelmezetten valamilyen szín és nem background kép

            if ((int)basics.DynamicBackgroundImage != 0)
            {
                // A nonzero DynamicBackgroundImage selects a bitmap together with its layout and
                // fill style. Zero clears any image left by an earlier theme, while layout and
                // style keep whatever values they had.
                m_fillBackground.m_bitmapFill.Image = BackgroundImgTypeToBitmapImg(basics.DynamicBackgroundImage);
                m_fillBackground.m_bitmapFill.m_enumLayout = basics.DynamicBackgroundLayout;
                m_fillBackground.m_enumStyle = basics.DynamicBackgroundFillStyle;
            }
            else
            {
                m_fillBackground.m_bitmapFill.Image = null;
            }

            // Background color, gradient color and a fixed 45-degree gradient direction are
            // written whether or not an image was chosen.
            m_fillBackground.m_color = backgroundColor;
            m_fillBackground.m_colorGradient = backGroundGradientColor;
            m_fillBackground.m_dGradientDirection = 45.0;

            // XY view section. It themes the plot fill, margin border and zoom rectangle, then
            // axes, annotations, intensity palettes, each series family, layers, cursors, event
            // markers, legend boxes and the data cursor, in that order.
            if (m_viewXY != null)
            {
                // dviking is a local alias of the XY view; it and m_viewXYINTERNAL below refer to
                // the same object.
                var dviking = m_viewXY;
                if (dviking.m_fillGraph != null)
                {
                    // ChartTools.SetColor receives the color field and its paired UI field by
                    // reference, with the new value between them; the same call shape repeats for
                    // most elements below.
                    ChartTools.SetColor(ref dviking.m_fillGraph.m_color, graphBackgroundColor, ref dviking.m_fillGraph.m_colorUI);
                    ChartTools.SetColor(ref dviking.m_fillGraph.m_colorGradient, graphBackgroundGradientColor, ref dviking.m_fillGraph.m_colorGradientUI);
                }
                // Margin border takes the theme border color through the same field and UI pair.
                ChartTools.SetColor(ref dviking.m_tbMarginBorder.m_colorBorder, borderColor, ref dviking.m_tbMarginBorder.m_ColorUI);

                // Each zoom rectangle part is checked for null separately, so a null line or fill
                // does not stop the other parts from being themed.
                if (dviking.m_zoomPanOptions != null)
                {
                    if (dviking.m_zoomPanOptions.m_zoomRectLine != null)
                        ChartTools.SetColor(ref dviking.m_zoomPanOptions.m_zoomRectLine.m_color, zoomFrameColor, ref dviking.m_zoomPanOptions.m_zoomRectLine.m_colorUI);

                    if (dviking.m_zoomPanOptions.m_zoomRectFill != null)
                        ChartTools.SetColor(ref dviking.m_zoomPanOptions.m_zoomRectFill.m_color, zoomRectFill, ref dviking.m_zoomPanOptions.m_zoomRectFill.m_colorUI);

                    if (dviking.m_zoomPanOptions.m_zoomOutRectLine != null)
                        ChartTools.SetColor(ref dviking.m_zoomPanOptions.m_zoomOutRectLine.m_color, zoomOutFrameColor, ref dviking.m_zoomPanOptions.m_zoomOutRectLine.m_colorUI);

                    if (dviking.m_zoomPanOptions.m_zoomOutRectFill != null)
                        ChartTools.SetColor(ref dviking.m_zoomPanOptions.m_zoomOutRectFill.m_color, zoomRectFillEmpty, ref dviking.m_zoomPanOptions.m_zoomOutRectFill.m_colorUI);
                }
                #endregion
                #region Nullairt       
                // X axes: colorList is requested with the X axis count so axis i reads entry i.
                // Preset mode takes theme colors directly; otherwise colors are generated from
                // additionalColor.
                if (dviking.m_listXAxes != null)
                {
                    //Kulon ciklusban végigmegyünk minden tengelyen és akkor állítjuk be neki a színeket
                    if (basics.UsePresetColors)
                        colorList = GetThemeColors(basics, dviking.m_listXAxes.Count).ToArrayCopy();
                    else
                        colorList = GetThemeColorsFromBase(basics, dviking.m_listXAxes.Count, additionalColor).ToArrayCopy();
                    for (int i = 0; i < dviking.m_listXAxes.Count; i++)
                    {
                        // The three working colors restart from the shared defaults on every
                        // iteration, so one axis's multi-color values do not carry into the next
                        // axis.
                        ColorRD axisColoring = axisColor;
                        ColorRD axisTitleLabColoring = axisTitleLabelColor;
                        ColorRD axisTickCol = axisColor;
                        // MultiColorAxis mode: the axis color is list entry i pulled toward
                        // ZoomRectColor with strength 50. Labels follow that color unless
                        // ForceLabelsWhite keeps them white, and tick color is the label color
                        // pulled toward the axis color by 50, which with unforced labels pairs the
                        // axis color with itself.
                        if (basics.MultiColorAxis)
                        {
                            axisColoring = colorList[i].CalculateGradient(ZoomRectColor, 50);
                            if (!basics.ForceLabelsWhite)
                            {
                                axisTitleLabColoring = axisColoring;
                            }
                            axisTickCol = axisTitleLabColoring.CalculateGradient(axisColoring, 50);
                        }

                        // Label text gets the label color, while title, axis line and scale nib
                        // get the axis color; the nib is additionally pulled toward white by 30.
                        ChartTools.SetColor(ref dviking.m_listXAxes[i].m_labelsFontColor, axisTitleLabColoring, ref dviking.m_listXAxes[i].m_labelsFontColorUI);
                        ChartTools.SetColor(ref dviking.m_listXAxes[i].m_title.m_color, axisColoring, ref dviking.m_listXAxes[i].m_title.m_colorUI);
                        ChartTools.SetColor(ref dviking.m_listXAxes[i].m_axisColor, axisColoring, ref dviking.m_listXAxes[i].m_axisColorUI);
                        ChartTools.SetColor(ref dviking.m_listXAxes[i].m_scaleNib.m_color, axisColoring.CalculateGradient(ColorRD.White, 30), ref dviking.m_listXAxes[i].m_scaleNib.m_colorUI);

                        // Ticks and grid reuse axisTickCol with the alpha ladder from above: 160
                        // for major ticks, 80 for minor ticks and major grid, 40 for minor grid.
                        ChartTools.SetColor(ref dviking.m_listXAxes[i].m_majorTickStyle.m_color, (ColorRD)WithAlpha((Color)axisTickCol, axisMainTick), ref dviking.m_listXAxes[i].m_majorTickStyle.m_colorUI);
                        ChartTools.SetColor(ref dviking.m_listXAxes[i].m_minorTickStyle.m_color, (ColorRD)WithAlpha((Color)axisTickCol, axisMinTick), ref dviking.m_listXAxes[i].m_minorTickStyle.m_colorUI);
                        ChartTools.SetColor(ref dviking.m_listXAxes[i].m_majorGrid.m_color, (ColorRD)WithAlpha((Color)axisTickCol, axisGrid), ref dviking.m_listXAxes[i].m_majorGrid.m_colorUI);
                        ChartTools.SetColor(ref dviking.m_listXAxes[i].m_minorGrid.m_color, (ColorRD)WithAlpha((Color)axisTickCol, axisMinGrid), ref dviking.m_listXAxes[i].m_minorGrid.m_colorUI);
                    }
                }


                // Y axes use the same scheme as the X axes. colorList is rebuilt for the Y axis
                // count, so the first Y axis again reads entry 0 and can share its color with the
                // first X axis.
                if (dviking.m_listYAxes != null)
                {
                    if (basics.UsePresetColors)
                        colorList = GetThemeColors(basics, dviking.m_listYAxes.Count).ToArrayCopy();
                    else
                        colorList = GetThemeColorsFromBase(basics, dviking.m_listYAxes.Count, additionalColor).ToArrayCopy();
                    for (int i = 0; i < dviking.m_listYAxes.Count; i++)
                    {
                        ColorRD axisColoring = axisColor;
                        ColorRD axisTitleLabColoring = axisTitleLabelColor;
                        ColorRD axisTickCol = axisColor;
                        if (basics.MultiColorAxis)
                        {
                            axisColoring = colorList[i].CalculateGradient(ZoomRectColor, 50);
                            if (!basics.ForceLabelsWhite)
                            {
                                axisTitleLabColoring = axisColoring;
                            }
                            axisTickCol = axisTitleLabColoring.CalculateGradient(axisColoring, 50);
                        }
                        // Same field mapping as the X axes: label color for text, axis color for
                        // title, line and nib.
                        ChartTools.SetColor(ref dviking.m_listYAxes[i].m_labelsFontColor, axisTitleLabColoring, ref dviking.m_listYAxes[i].m_labelsFontColorUI);
                        ChartTools.SetColor(ref dviking.m_listYAxes[i].m_title.m_color, axisColoring, ref dviking.m_listYAxes[i].m_title.m_colorUI);
                        ChartTools.SetColor(ref dviking.m_listYAxes[i].m_axisColor, axisColoring, ref dviking.m_listYAxes[i].m_axisColorUI);
                        ChartTools.SetColor(ref dviking.m_listYAxes[i].m_scaleNib.m_color, axisColoring.CalculateGradient(ColorRD.White, 30), ref dviking.m_listYAxes[i].m_scaleNib.m_colorUI);

                        // Same alpha ladder as the X axes: 160, 80, 80 and 40.
                        ChartTools.SetColor(ref dviking.m_listYAxes[i].m_majorTickStyle.m_color, (ColorRD)WithAlpha((Color)axisTickCol, axisMainTick), ref dviking.m_listYAxes[i].m_majorTickStyle.m_colorUI);
                        ChartTools.SetColor(ref dviking.m_listYAxes[i].m_minorTickStyle.m_color, (ColorRD)WithAlpha((Color)axisTickCol, axisMinTick), ref dviking.m_listYAxes[i].m_minorTickStyle.m_colorUI);
                        ChartTools.SetColor(ref dviking.m_listYAxes[i].m_majorGrid.m_color, (ColorRD)WithAlpha((Color)axisTickCol, axisGrid), ref dviking.m_listYAxes[i].m_majorGrid.m_colorUI);
                        ChartTools.SetColor(ref dviking.m_listYAxes[i].m_minorGrid.m_color, (ColorRD)WithAlpha((Color)axisTickCol, axisMinGrid), ref dviking.m_listYAxes[i].m_minorGrid.m_colorUI);

                    }
                }

                //ANNOTATIONS
                if (dviking.m_listAnnotations != null)
                {
                    // Every XY annotation receives the same five colors; annotations get no
                    // per-item variation.
                    var annotationList = dviking.m_listAnnotations;
                    foreach (var item in annotationList)
                    {
                        ChartTools.SetColor(ref item.m_lineStyleBorder.m_color, annotationBorder, ref item.m_lineStyleBorder.m_colorUI);
                        ChartTools.SetColor(ref item.m_lineStyleArrow.m_color, annotationArrow, ref item.m_lineStyleArrow.m_colorUI);
                        ChartTools.SetColor(ref item.m_fill.m_color, annotationFill, ref item.m_fill.m_colorUI);
                        ChartTools.SetColor(ref item.m_fill.m_colorGradient, annotationGradientFill, ref item.m_fill.m_colorGradientUI);
                        ChartTools.SetColor(ref item.m_textStyle.m_color, annotationText, ref item.m_textStyle.m_colorUI);
                    }
                }
                #endregion
                /*-----Palette-------------*/
                var m_viewXYINTERNAL = dviking;

                //alap újból lekérése
                var intensitySeriesList = m_viewXYINTERNAL.GetAllIntensitySeries();
                // Every intensity series gets a new palette built from basics.CustomPalette: only
                // the minimum value and the steps are taken, each step passed through
                // CopyPaletteStep. Assigning a separate object per series keeps the series
                // palettes and the theme palette as distinct instances.
                for (int i = 0; i < intensitySeriesList.Count; i++)
                {
                    ValueRangePalette tPalette = new ValueRangePalette();
                    // The fresh palette's step list is emptied first, so it ends up holding
                    // exactly the copied steps in the theme's order.
                    tPalette.m_listSteps.Clear();
                    tPalette.m_dMinValue = basics.CustomPalette.m_dMinValue;

                    for (int k = 0; k < basics.CustomPalette.m_listSteps.Count; k++)
                    {
                        tPalette.m_listSteps.Add(CopyPaletteStep(basics.CustomPalette.m_listSteps[k]));
                    }


                    //egyszerűen felülíjuk ezzel
                    intensitySeriesList[i].m_palette = tPalette;
                }
                //--------------------------------------------
                #region SeriesXY
                var sXY = m_viewXYINTERNAL.GetAllLineSeries();
                // Line series: each gets its own palette copy, built like the intensity series,
                // then its line color and point fill from entry i of a list sized for all line
                // series.
                if (basics.UsePresetColors)
                {
                    colorList = GetThemeColors(basics, sXY.Count).ToArrayCopy();
                }
                else
                {
                    colorList = GetThemeColorsFromBase(basics, sXY.Count, additionalColor).ToArrayCopy();
                }
                for (int i = 0; i < sXY.Count; i++)
                {
                    //-------------------------------
                    //init
                    ValueRangePalette tPalette = new ValueRangePalette();
                    tPalette.m_listSteps.Clear();
                    // Same palette copy as above, read here through the MinValue and Steps
                    // properties.
                    tPalette.m_dMinValue = basics.CustomPalette.MinValue;


                    for (int k = 0; k < basics.CustomPalette.Steps.Count; k++)
                    {
                        tPalette.m_listSteps.Add(CopyPaletteStep(basics.CustomPalette.m_listSteps[k]));
                    }


                    //egyszerűen felülíjuk ezzel
                    sXY[i].m_palette = tPalette;
                    //--------------------------
                    sXY[i].m_lineStyle.SetColor((Color)colorList[i]);
                    // Point fill is the line color pulled toward colorGradient by
                    // gradientStrength.
                    ChartTools.SetColor(ref sXY[i].m_pointStyle.m_color1, colorList[i].CalculateGradient(colorGradient, gradientStrength), ref sXY[i].m_pointStyle.m_color1UI);

                    // FreeformPointLineSeries also colors its X and Y error bars, pulled toward
                    // white, and each of its series event markers. Marker symbols get the
                    // colorGradient-pulled color with alpha argument 180, and marker borders get
                    // the same pulled color without an alpha change.
                    if (sXY[i] is FreeformPointLineSeries)
                    {
                        ChartTools.SetColor(ref ((FreeformPointLineSeries)sXY[i]).m_errorBarSettings.m_colorX, colorList[i].CalculateGradient(ColorRD.White, gradientStrength), ref ((FreeformPointLineSeries)sXY[i]).m_errorBarSettings.m_colorXUI);
                        ChartTools.SetColor(ref ((FreeformPointLineSeries)sXY[i]).m_errorBarSettings.m_colorY, colorList[i].CalculateGradient(ColorRD.White, gradientStrength), ref ((FreeformPointLineSeries)sXY[i]).m_errorBarSettings.m_colorYUI);
                        ChartTools.SetColor(ref sXY[i].m_pointStyle.m_color1, colorList[i].CalculateGradient(colorGradient, gradientStrength), ref sXY[i].m_pointStyle.m_color1UI);
                        for (int a = 0; a < sXY[i].m_listSeriesEventMarkers.Count; a++)
                        {
                            ChartTools.SetColor(ref sXY[i].m_listSeriesEventMarkers[a].m_symbol.m_color1, (ColorRD)WithAlpha((Color)colorList[i].CalculateGradient(colorGradient, gradientStrength), 180), ref sXY[i].m_listSeriesEventMarkers[a].m_symbol.m_color1UI);
                            ChartTools.SetColor(ref sXY[i].m_listSeriesEventMarkers[a].m_symbol.m_colorBorder, colorList[i].CalculateGradient(colorGradient, gradientStrength), ref sXY[i].m_listSeriesEventMarkers[a].m_symbol.m_colorBorderUI);
                        }
                    }

                }

                //-----------Layers----------
                var layers = m_viewXYINTERNAL.m_listLayers;
                // Only PersistentSeriesRenderingIntensityLayer entries receive a palette copy;
                // other layer types in the list are left as they are.
                for (int i = 0; i < layers.Count; i++)
                {


                    if (layers[i] is PersistentSeriesRenderingIntensityLayer)
                    {
                        ValueRangePalette tPalette = new ValueRangePalette();
                        tPalette.m_listSteps.Clear();
                        tPalette.m_dMinValue = basics.CustomPalette.m_dMinValue;

                        for (int k = 0; k < basics.CustomPalette.m_listSteps.Count; k++)
                        {
                            tPalette.m_listSteps.Add(CopyPaletteStep(basics.CustomPalette.m_listSteps[k]));
                        }


                        //egyszerűen felülíjuk ezzel
                        ((PersistentSeriesRenderingIntensityLayer)layers[i]).m_palette = tPalette;
                    }
                }


                // Polygon series: fill and gradient both take alpha e; the gradient side is first
                // pulled toward colorGradient while the main fill uses the list color as it is.
                var polygonList = m_viewXYINTERNAL.m_listPolygonSeries;
                if (basics.UsePresetColors)
                {
                    colorList = GetThemeColors(basics, polygonList.Count).ToArrayCopy();
                }
                else
                {
                    colorList = GetThemeColorsFromBase(basics, polygonList.Count, additionalColor).ToArrayCopy();
                }
                for (int i = 0; i < polygonList.Count; i++)
                {
                    ChartTools.SetColor(ref polygonList[i].m_fill.m_colorGradient, (ColorRD)WithAlpha((Color)colorList[i].CalculateGradient(colorGradient, gradientStrength), e), ref polygonList[i].m_fill.m_colorGradientUI);
                    ChartTools.SetColor(ref polygonList[i].m_fill.m_color, (ColorRD)WithAlpha((Color)colorList[i], e), ref polygonList[i].m_fill.m_colorUI);
                }
                //Sample seriesek
                if (basics.UsePresetColors)
                {
                    // Sample data block series take the list color converted through ToColor and
                    // cast back to ColorRD, assigned straight to m_color without the SetColor
                    // field and UI pair.
                    colorList = GetThemeColors(basics, m_viewXYINTERNAL.m_listSampleDataBlockSeries.Count).ToArrayCopy();
                }
                else
                {
                    colorList = GetThemeColorsFromBase(basics, m_viewXYINTERNAL.m_listSampleDataBlockSeries.Count, additionalColor).ToArrayCopy();
                }
                for (int i = 0; i < m_viewXYINTERNAL.m_listSampleDataBlockSeries.Count; i++)
                {
                    m_viewXYINTERNAL.m_listSampleDataBlockSeries[i].m_color = (ColorRD)colorList[i].ToColor();
                }

                // Line collections only set their line style color from entry i.
                var multiLines = m_viewXYINTERNAL.GetAllLineCollectionSeries();
                if (basics.UsePresetColors)
                {
                    colorList = GetThemeColors(basics, multiLines.Count).ToArrayCopy();
                }
                else
                {
                    colorList = GetThemeColorsFromBase(basics, multiLines.Count, additionalColor).ToArrayCopy();
                }
                for (int i = 0; i < multiLines.Count; i++)
                {
                    multiLines[i].m_lineStyle.SetColor((Color)colorList[i]);
                }
                //Digital series
                var digilines = m_viewXYINTERNAL.m_listDigitalLineSeries;
                if (basics.UsePresetColors)
                {
                    // Digital, lite freeform and lite line series each get their own list sized by
                    // their count and write it through the m_color and m_colorRef pair.
                    colorList = GetThemeColors(basics, digilines.Count).ToArrayCopy();
                }
                else
                {
                    colorList = GetThemeColorsFromBase(basics, digilines.Count, additionalColor).ToArrayCopy();
                }
                for (int i = 0; i < digilines.Count; i++)
                {
                    ChartTools.SetColor(ref digilines[i].m_color, (ColorRD)colorList[i].ToColor(), ref digilines[i].m_colorRef);
                }

                //LiteFreeForm
                var liteFreeFormLines = m_viewXYINTERNAL.m_listLiteFreeformLineSeries;
                if (basics.UsePresetColors)
                {
                    // Lite freeform lines follow the same pattern with a list sized to their own
                    // count.
                    colorList = GetThemeColors(basics, liteFreeFormLines.Count).ToArrayCopy();
                }
                else
                {
                    colorList = GetThemeColorsFromBase(basics, liteFreeFormLines.Count, additionalColor).ToArrayCopy();
                }
                for (int i = 0; i < liteFreeFormLines.Count; i++)
                {
                    ChartTools.SetColor(ref liteFreeFormLines[i].m_color, (ColorRD)colorList[i].ToColor(), ref liteFreeFormLines[i].m_colorRef);
                }
                //Lite
                var liteFreeFormLines2 = m_viewXYINTERNAL.m_listLiteLineSeries;
                if (basics.UsePresetColors)
                {
                    // Lite line series follow the same pattern with their own list.
                    colorList = GetThemeColors(basics, liteFreeFormLines2.Count).ToArrayCopy();
                }
                else
                {
                    colorList = GetThemeColorsFromBase(basics, liteFreeFormLines2.Count, additionalColor).ToArrayCopy();
                }
                for (int i = 0; i < liteFreeFormLines2.Count; i++)
                {
                    ChartTools.SetColor(ref liteFreeFormLines2[i].m_color, (ColorRD)colorList[i].ToColor(), ref liteFreeFormLines2[i].m_colorRef);
                }

                //Bands

                var bands = m_viewXYINTERNAL.Bands;
                if (basics.UsePresetColors)
                {
                    // Band fills use the list color pulled toward colorGradient, with no alpha
                    // change.
                    colorList = GetThemeColors(basics, bands.Count).ToArrayCopy();
                }
                else
                {
                    colorList = GetThemeColorsFromBase(basics, bands.Count, additionalColor).ToArrayCopy();
                }
                for (int i = 0; i < bands.Count; i++)
                {
                    ChartTools.SetColor(ref bands[i].m_fill.m_color, colorList[i].CalculateGradient(colorGradient, gradientStrength), ref bands[i].m_fill.m_colorUI);
                }
                //GetHighLowList
                var highlows = m_viewXYINTERNAL.GetAllHighLowSeries();
                // High-low family: each item gets its own palette copy, a line color, and fills at
                // alpha e, with the main fill pulled toward black and the gradient fill toward
                // white.
                if (basics.UsePresetColors)
                {
                    colorList = GetThemeColors(basics, highlows.Count).ToArrayCopy();
                }
                else
                {
                    colorList = GetThemeColorsFromBase(basics, highlows.Count, additionalColor).ToArrayCopy();
                }
                for (int i = 0; i < highlows.Count; i++)
                {
                    //-------------------------------
                    //init
                    ValueRangePalette tPalette = new ValueRangePalette();
                    tPalette.m_listSteps.Clear();
                    tPalette.m_dMinValue = basics.CustomPalette.m_dMinValue;


                    for (int k = 0; k < basics.CustomPalette.m_listSteps.Count; k++)
                    {
                        tPalette.m_listSteps.Add(CopyPaletteStep(basics.CustomPalette.m_listSteps[k]));
                    }


                    //egyszerűen felülíjuk ezzel
                    highlows[i].m_palette = tPalette;
                    //----------------------------
                    highlows[i].m_lineStyle.SetColor((Color)colorList[i]);


                    // AreaSeries additionally pulls its high-side point style toward white.
                    if (highlows[i] is AreaSeries)
                    {
                        ChartTools.SetColor(ref ((AreaSeries)highlows[i]).m_pointStyleHigh.m_color1, colorList[i].CalculateGradient(ColorRD.White, gradientStrength), ref ((AreaSeries)highlows[i]).m_pointStyleHigh.m_color1UI);

                    }

                    // For example with gradientStrength 30, the main fill is the list color pulled
                    // 30 toward black and the gradient fill the same color pulled 30 toward white,
                    // both given alpha e.
                    ChartTools.SetColor(ref highlows[i].m_fill.m_color, (ColorRD)WithAlpha((Color)colorList[i].CalculateGradient(ColorRD.Black, gradientStrength), e), ref highlows[i].m_fill.m_colorUI);
                    ChartTools.SetColor(ref highlows[i].m_fill.m_colorGradient, (ColorRD)WithAlpha((Color)colorList[i].CalculateGradient(ColorRD.White, gradientStrength), e), ref highlows[i].m_fill.m_colorGradientUI);
                    // HighLowSeries also fills its reverse region and colors its low line with
                    // Invert of the same shades, so the reverse fill and low line show the
                    // inverted color of the normal fill and line, still at alpha e.
                    if (highlows[i] is HighLowSeries)
                    {
                        ChartTools.SetColor(ref highlows[i].m_fillReverse.m_color, (ColorRD)WithAlpha(Invert((Color)colorList[i].CalculateGradient(ColorRD.Black, gradientStrength)), e), ref highlows[i].m_fillReverse.m_colorUI);
                        ChartTools.SetColor(ref highlows[i].m_fillReverse.m_colorGradient, (ColorRD)WithAlpha(Invert((Color)colorList[i].CalculateGradient(ColorRD.White, gradientStrength)), e), ref highlows[i].m_fillReverse.m_colorGradientUI);
                        highlows[i].m_lineStyleLow.SetColor(Invert((Color)colorList[i]));
                    }
                }

                //Barseries
                var barList = m_viewXYINTERNAL.m_listBarSeries;
                // Bars: fill is the list color pulled toward black and the gradient toward white,
                // both by gradientStrength and without alpha e.
                if (barList != null)
                {
                    if (basics.UsePresetColors)
                    {
                        colorList = GetThemeColors(basics, barList.Count).ToArrayCopy();
                    }
                    else
                    {
                        colorList = GetThemeColorsFromBase(basics, barList.Count, additionalColor).ToArrayCopy();
                    }
                    for (int i = 0; i < barList.Count; i++)
                    {
                        ChartTools.SetColor(ref barList[i].m_fill.m_color, colorList[i].CalculateGradient(ColorRD.Black, gradientStrength), ref barList[i].m_fill.m_colorUI);
                        ChartTools.SetColor(ref barList[i].m_fill.m_colorGradient, colorList[i].CalculateGradient(ColorRD.White, gradientStrength), ref barList[i].m_fill.m_colorGradientUI);
                    }
                }

                //Constantline
                var constanList = m_viewXYINTERNAL.m_listConstantLineSeries;
                // Constant lines take the list color pulled toward black by gradientStrength.
                if (constanList != null)
                {
                    if (basics.UsePresetColors)
                    {
                        colorList = GetThemeColors(basics, constanList.Count).ToArrayCopy();
                    }
                    else
                    {
                        colorList = GetThemeColorsFromBase(basics, constanList.Count, additionalColor).ToArrayCopy();
                    }
                    for (int i = 0; i < constanList.Count; i++)
                    {
                        ChartTools.SetColor(ref constanList[i].m_lineStyle.m_color, colorList[i].CalculateGradient(ColorRD.Black, gradientStrength), ref constanList[i].m_lineStyle.m_colorUI);
                    }
                }
                //Cursors
                var cursorList = m_viewXYINTERNAL.m_listCursors;
                // Cursors use GetThemeColorsSimple regardless of UsePresetColors.
                if (cursorList != null)
                {
                    colorList = GetThemeColorsSimple(basics, cursorList.Count).ToArrayCopy();

                    for (int i = 0; i < cursorList.Count; i++)
                    {
                        ChartTools.SetColor(ref cursorList[i].m_lineStyle.m_color, colorList[i], ref cursorList[i].m_lineStyle.m_colorUI);
                    }
                }
                // Chart event markers use SetColorBack, which takes the UI field first and a
                // System.Drawing.Color value. With MultiColorSeries each marker's symbol and label
                // take entry i; otherwise every symbol takes markerUni and every label takes
                // axisLabelColor.
                var eventMarkerList = m_viewXYINTERNAL.m_listChartEventMarkers;
                if (eventMarkerList != null)
                {
                    if (basics.MultiColorSeries)
                    {
                        colorList = GetThemeColorsSimple(basics, eventMarkerList.Count).ToArrayCopy();
                        for (int i = 0; i < eventMarkerList.Count; i++)
                        {
                            ChartTools.SetColorBack(ref eventMarkerList[i].m_symbol.m_color1UI, (System.Drawing.Color)colorList[i], ref eventMarkerList[i].m_symbol.m_color1);
                            ChartTools.SetColorBack(ref eventMarkerList[i].m_label.m_colorUI, (System.Drawing.Color)colorList[i], ref eventMarkerList[i].m_label.m_color);
                        }
                    }
                    else
                    {
                        for (int i = 0; i < eventMarkerList.Count; i++)
                        {
                            ChartTools.SetColorBack(ref eventMarkerList[i].m_symbol.m_color1UI, (System.Drawing.Color)markerUni, ref eventMarkerList[i].m_symbol.m_color1);
                            ChartTools.SetColorBack(ref eventMarkerList[i].m_label.m_colorUI, (System.Drawing.Color)axisLabelColor, ref eventMarkerList[i].m_label.m_color);
                        }
                    }

                }


                //Legendbox
                var legendBoxList = m_viewXYINTERNAL.m_listLegendBoxes;
                // Every non-null legend box gets the same legend colors; null entries in the list
                // are skipped.
                if (legendBoxList != null)
                {
                    for (int i = 0; i < legendBoxList.Count; i++)
                    {
                        if (legendBoxList[i] != null)
                        {
                            // Fill, gradient, border, category, series title, check box, check
                            // mark, shadow, value and units map in order to the legend locals
                            // computed at the top.
                            ChartTools.SetColorBack(ref legendBoxList[i].m_fill.m_colorUI, legendFillColor.ToColor(), ref legendBoxList[i].m_fill.m_color);
                            ChartTools.SetColorBack(ref legendBoxList[i].m_fill.m_colorGradientUI, legendFillGradientColor.ToColor(), ref legendBoxList[i].m_fill.m_colorGradient);
                            ChartTools.SetColorBack(ref legendBoxList[i].m_colorBorderUI, legendBorder.ToColor(), ref legendBoxList[i].m_colorBorder);
                            ChartTools.SetColorBack(ref legendBoxList[i].m_colorCategoryUI, legendSubTitleColor.ToColor(), ref legendBoxList[i].m_colorCategory);
                            ChartTools.SetColorBack(ref legendBoxList[i].m_colorSeriesTitleUI, legendColor.ToColor(), ref legendBoxList[i].m_colorSeriesTitle);
                            ChartTools.SetColorBack(ref legendBoxList[i].m_colorCheckBoxUI, legendCheckBoxColor.ToColor(), ref legendBoxList[i].m_colorCheckBox);
                            ChartTools.SetColorBack(ref legendBoxList[i].m_colorCheckMarkUI, legendRectBorder.ToColor(), ref legendBoxList[i].m_colorCheckMark);
                            ChartTools.SetColorBack(ref legendBoxList[i].m_shadow.m_colorUI, legendShadowColor.ToColor(), ref legendBoxList[i].m_shadow.m_color);
                            ChartTools.SetColorBack(ref legendBoxList[i].m_colorSeriesValueUI, legendSubTitleRectBorder.ToColor(), ref legendBoxList[i].m_colorSeriesValue);
                            ChartTools.SetColorBack(ref legendBoxList[i].m_colorUnitsUI, legendCategoryAndTitleRectBorder.ToColor(), ref legendBoxList[i].m_colorUnits);
                        }
                    }

                }

                // The data cursor result table is updated only when both the cursor and its
                // results object exist; the text color goes through UpdateTextColor instead of
                // being written as a field.
                if (m_viewXYINTERNAL.m_dataCursor != null && m_viewXYINTERNAL.m_dataCursor.m_results != null)
                {
                    m_viewXYINTERNAL.m_dataCursor.m_results.UpdateTextColor(basics.DataCursorResultTableTextColor);
                }

            }


            // 3D view section: axes, walls, series, polygons, rectangles, annotations and the 3D
            // legend box. The walls are updated from View3DWallsColoring while keeping the
            // specular power already set on the back wall's material.
            if (m_view3D != null)
            {
                var view = m_view3D;
                // 3D axes follow the XY axis rules but write through SetColorBack with
                // System.Drawing colors. Minor ticks use axisGrid, which equals axisMinTick at 80.
                var _3axlis = view.GetAxes();
                if (basics.UsePresetColors)
                {
                    colorList = GetThemeColors(basics, _3axlis.Count).ToArrayCopy();
                }
                else
                {
                    colorList = GetThemeColorsFromBase(basics, _3axlis.Count, additionalColor).ToArrayCopy();
                }
                for (int i = 0; i < _3axlis.Count; i++)
                {
                    ColorRD axisColoring = axisColor;
                    ColorRD axisTitleLabColoring = axisTitleLabelColor;
                    ColorRD axisTickCol = axisColor;
                    if (basics.MultiColorAxis)
                    {
                        // Same multi-color rule as the XY axes: list entry pulled toward
                        // ZoomRectColor by 50, labels following unless forced white.
                        axisColoring = colorList[i].CalculateGradient(ZoomRectColor, 50);
                        if (!basics.ForceLabelsWhite)
                        {
                            axisTitleLabColoring = axisColoring;
                        }
                        axisTickCol = axisTitleLabColoring.CalculateGradient(axisColoring, 50);
                    }

                    ChartTools.SetColorBack(ref _3axlis[i].m_axisColorUI, ColorUtils.ToDrawingColor(axisColoring.Color), ref _3axlis[i].m_axisColor);
                    ChartTools.SetColorBack(ref _3axlis[i].m_title.m_colorUI, ColorUtils.ToDrawingColor(axisColoring.Color), ref _3axlis[i].m_title.m_color);

                    ChartTools.SetColorBack(ref _3axlis[i].m_majorTickStyle.m_colorUI, WithAlpha((Color)axisTickCol, axisMainTick), ref _3axlis[i].m_majorTickStyle.m_color);
                    ChartTools.SetColorBack(ref _3axlis[i].m_minorTickStyle.m_colorUI, WithAlpha((Color)axisTickCol, axisGrid), ref _3axlis[i].m_minorTickStyle.m_color);
                    ChartTools.SetColorBack(ref _3axlis[i].m_labelsFontColorUI, ColorUtils.ToDrawingColor(axisTitleLabColoring.Color), ref _3axlis[i].m_labelsFontColor);
                    // Drag nib pulled toward white by 30, matching the scale nib on XY axes.
                    ChartTools.SetColorBack(ref _3axlis[i].m_axisDragNib.m_colorUI, axisColoring.CalculateGradient(ColorRD.White, 30).ToColor(), ref _3axlis[i].m_axisDragNib.m_color);
                    ChartTools.SetColorBack(ref _3axlis[i].m_majorGrid.m_colorUI, WithAlpha((Color)axisTickCol, axisGrid), ref _3axlis[i].m_majorGrid.m_color);
                    ChartTools.SetColorBack(ref _3axlis[i].m_minorGrid.m_colorUI, WithAlpha((Color)axisTickCol, axisMinGrid), ref _3axlis[i].m_minorGrid.m_color);
                }
                /*------Walls---*/
                UpdateWallTheme(view, basics.View3DWallsColoring.Ambient, basics.View3DWallsColoring.Diffuse, basics.View3DWallsColoring.Emissive, basics.View3DWallsColoring.Specular, view.m_wallBack.m_material.m_material.m_fSpecularPower, basics.View3DWallsColoring.GridStrip1, basics.View3DWallsColoring.GridStrip2);
                // colorList covers all 3D series, but bars and point-line series index it with
                // their own counters, each starting at 0. For series [Bar, PointLine, Bar] the
                // first bar and the point-line both take entry 0 and the second bar takes entry 1;
                // surface grid, surface mesh and waterfall series get palette copies and advance
                // neither counter.
                var _3series = view.GetAll3DSeries();
                if (basics.UsePresetColors)
                {
                    colorList = GetThemeColors(basics, _3series.Count).ToArrayCopy();
                }
                else
                {
                    colorList = GetThemeColorsFromBase(basics, _3series.Count, additionalColor).ToArrayCopy();
                }
                int BarenIndex = 0, ContourIndex = 0;
                for (int i = 0; i < _3series.Count; i++)
                {
                    //Bar3D
                    if (_3series[i] is BarSeries3D)
                    {
                        // Bar material diffuse color takes the bar counter's entry, then the
                        // counter moves on.
                        ChartTools.SetColorBack(ref (((BarSeries3D)_3series[i]).m_material.m_diffuseColorUI), (System.Drawing.Color)colorList[BarenIndex], ref ((BarSeries3D)_3series[i]).m_material.m_material.m_diffuseColor);
                        BarenIndex += 1;
                    }
                    //Pointline3D
                    else if (_3series[i] is PointLineSeries3D)
                    {
                        // Point-line series set both the line color and the material diffuse color
                        // from the same entry.
                        ChartTools.SetColor(ref (((PointLineSeries3D)_3series[i]).m_lineStyle.m_color), colorList[ContourIndex], ref ((PointLineSeries3D)_3series[i]).m_lineStyle.m_colorUI);
                        ChartTools.SetColorBack(ref (((PointLineSeries3D)_3series[i]).m_material.m_diffuseColorUI), (System.Drawing.Color)colorList[ContourIndex], ref ((PointLineSeries3D)_3series[i]).m_material.m_material.m_diffuseColor);
                        ContourIndex += 1;
                    }

                    else if (_3series[i] is SurfaceGridSeries3D)
                    {
                        //-------------------------------
                        //init
                        ValueRangePalette tPalette = new ValueRangePalette();
                        // Surface grid, surface mesh and waterfall branches each build a separate
                        // palette copy, like the XY series.
                        tPalette.m_listSteps.Clear();
                        tPalette.m_dMinValue = basics.CustomPalette.m_dMinValue;


                        for (int k = 0; k < basics.CustomPalette.m_listSteps.Count; k++)
                        {
                            tPalette.m_listSteps.Add(CopyPaletteStep(basics.CustomPalette.m_listSteps[k]));
                        }


                        //egyszerűen felülíjuk ezzel
                        ((SurfaceGridSeries3D)_3series[i]).m_palette = tPalette;
                        //--------------------------
                    }
                    else if (_3series[i] is SurfaceMeshSeries3D)
                    {
                        //-------------------------------
                        //init
                        ValueRangePalette tPalette = new ValueRangePalette();
                        tPalette.m_listSteps.Clear();
                        tPalette.m_dMinValue = basics.CustomPalette.m_dMinValue;


                        for (int k = 0; k < basics.CustomPalette.m_listSteps.Count; k++)
                        {
                            tPalette.m_listSteps.Add(CopyPaletteStep(basics.CustomPalette.m_listSteps[k]));
                        }


                        //egyszerűen felülíjuk ezzel
                        ((SurfaceMeshSeries3D)_3series[i]).m_palette = tPalette;
                        //--------------------------
                    }
                    else if (_3series[i] is WaterfallSeries3D)
                    {

                        //-------------------------------
                        //init
                        ValueRangePalette tPalette = new ValueRangePalette();
                        tPalette.m_listSteps.Clear();
                        tPalette.m_dMinValue = basics.CustomPalette.m_dMinValue;


                        for (int k = 0; k < basics.CustomPalette.m_listSteps.Count; k++)
                        {
                            tPalette.m_listSteps.Add(CopyPaletteStep(basics.CustomPalette.m_listSteps[k]));
                        }


                        //egyszerűen felülíjuk ezzel
                        ((WaterfallSeries3D)_3series[i]).m_palette = tPalette;
                        //--------------------------
                    }
                }


                // 3D polygons and rectangles set their material diffuse color to the list color
                // with alpha e.
                var _polygonList = view.Polygons;
                if (basics.UsePresetColors)
                {
                    colorList = GetThemeColors(basics, _polygonList.Count).ToArrayCopy();
                }
                else
                {
                    colorList = GetThemeColorsFromBase(basics, _polygonList.Count, additionalColor).ToArrayCopy();
                }
                for (int i = 0; i < _polygonList.Count; i++)
                {
                    ChartTools.SetColor(ref _polygonList[i].m_material.m_material.m_diffuseColor, (ColorRD)WithAlpha((Color)colorList[i], e), ref _polygonList[i].m_material.m_diffuseColorUI);
                }

                var _rectList = view.Rectangles;
                if (basics.UsePresetColors)
                {
                    colorList = GetThemeColors(basics, _rectList.Count).ToArrayCopy();
                }
                else
                {
                    colorList = GetThemeColorsFromBase(basics, _rectList.Count, additionalColor).ToArrayCopy();
                }
                for (int i = 0; i < _rectList.Count; i++)
                {
                    ChartTools.SetColor(ref _rectList[i].m_rectangleFill.m_material.m_material.m_diffuseColor, (ColorRD)WithAlpha((Color)colorList[i], e), ref _rectList[i].m_rectangleFill.m_material.m_diffuseColorUI);
                }

                //Annotations 
                var annotationList = view.m_listAnnotations;
                // 3D annotations take the same five shared annotation colors as the other views.
                for (int i = 0; i < annotationList.Count; i++)
                {
                    ChartTools.SetColor(ref annotationList[i].m_lineStyleBorder.m_color, annotationBorder, ref annotationList[i].m_lineStyleBorder.m_colorUI);
                    ChartTools.SetColor(ref annotationList[i].m_lineStyleArrow.m_color, annotationArrow, ref annotationList[i].m_lineStyleArrow.m_colorUI);
                    ChartTools.SetColor(ref annotationList[i].m_fill.m_color, annotationFill, ref annotationList[i].m_fill.m_colorUI);
                    ChartTools.SetColor(ref annotationList[i].m_fill.m_colorGradient, annotationGradientFill, ref annotationList[i].m_fill.m_colorGradientUI);
                    ChartTools.SetColor(ref annotationList[i].m_textStyle.m_color, annotationText, ref annotationList[i].m_textStyle.m_colorUI);
                }




                //Legendbox3D
                ChartTools.SetColor(ref view.m_legendBox3D.m_fill.m_color, legendFillColor, ref view.m_legendBox3D.m_fill.m_colorUI);
                // 3D legend box uses the same legend colors as the XY legend boxes but through
                // SetColor with ColorRD values.
                ChartTools.SetColor(ref view.m_legendBox3D.m_fill.m_colorGradient, legendFillGradientColor, ref view.m_legendBox3D.m_fill.m_colorGradientUI);
                ChartTools.SetColor(ref view.m_legendBox3D.m_colorBorder, legendBorder, ref view.m_legendBox3D.m_colorBorderUI);
                ChartTools.SetColor(ref view.m_legendBox3D.m_colorCategory, legendSubTitleColor, ref view.m_legendBox3D.m_colorCategoryUI);
                ChartTools.SetColor(ref view.m_legendBox3D.m_colorSeriesTitle, legendColor, ref view.m_legendBox3D.m_colorSeriesTitleUI);
                ChartTools.SetColor(ref view.m_legendBox3D.m_colorCheckBox, legendCheckBoxColor, ref view.m_legendBox3D.m_colorCheckBoxUI);
                ChartTools.SetColor(ref view.m_legendBox3D.m_colorCheckMark, legendRectBorder, ref view.m_legendBox3D.m_colorCheckMarkUI);
                ChartTools.SetColor(ref view.m_legendBox3D.m_shadow.m_color, legendShadowColor, ref view.m_legendBox3D.m_shadow.m_colorUI);
                ChartTools.SetColor(ref view.m_legendBox3D.m_colorSeriesValue, legendSubTitleRectBorder, ref view.m_legendBox3D.m_colorSeriesValueUI);
                ChartTools.SetColor(ref view.m_legendBox3D.m_colorUnits, legendCategoryAndTitleRectBorder, ref view.m_legendBox3D.m_colorUnitsUI);
            }

            // Polar view section: plot fill, zoom options obtained from GetZoomPanOptions, area
            // and line series, event markers, sectors, annotations, axes and legend box.
            if (m_viewPolar != null)
            {
                #region dviking
                var dviking = m_viewPolar;
                if (dviking.m_fillGraph != null)
                {
                    ChartTools.SetColor(ref dviking.m_fillGraph.m_color, graphBackgroundColor, ref dviking.m_fillGraph.m_colorUI);
                    ChartTools.SetColor(ref dviking.m_fillGraph.m_colorGradient, graphBackgroundGradientColor, ref dviking.m_fillGraph.m_colorGradientUI);
                }

                var zoomPanOptionsRound = dviking.GetZoomPanOptions();
                if (zoomPanOptionsRound != null)
                {
                    if (zoomPanOptionsRound.m_zoomRectLine != null)
                        ChartTools.SetColor(ref zoomPanOptionsRound.m_zoomRectLine.m_color, zoomFrameColor, ref zoomPanOptionsRound.m_zoomRectLine.m_colorUI);

                    if (zoomPanOptionsRound.m_zoomRectFill != null)
                        ChartTools.SetColor(ref zoomPanOptionsRound.m_zoomRectFill.m_color, zoomRectFill, ref zoomPanOptionsRound.m_zoomRectFill.m_colorUI);

                    if (zoomPanOptionsRound.m_zoomOutRectLine != null)
                        ChartTools.SetColor(ref zoomPanOptionsRound.m_zoomOutRectLine.m_color, zoomOutFrameColor, ref zoomPanOptionsRound.m_zoomOutRectLine.m_colorUI);

                    if (zoomPanOptionsRound.m_zoomOutRectFill != null)
                        ChartTools.SetColor(ref zoomPanOptionsRound.m_zoomOutRectFill.m_color, zoomRectFillEmpty, ref zoomPanOptionsRound.m_zoomOutRectFill.m_colorUI);

                }
                #endregion
                //areaseries
                var shavenIndxAll = dviking.m_listAreaSeriesPolar;
                // Polar area series: palette copy per series, fill from entry i at alpha e, and
                // the line pulled toward white by gradientStrength.
                if (basics.UsePresetColors)
                {
                    colorList = GetThemeColors(basics, shavenIndxAll.Count).ToArrayCopy();
                }
                else
                {
                    colorList = GetThemeColorsFromBase(basics, shavenIndxAll.Count, additionalColor).ToArrayCopy();
                }
                for (int i = 0; i < shavenIndxAll.Count; i++)
                {
                    //-------------------------------
                    //init
                    ValueRangePalette tPalette = new ValueRangePalette();
                    tPalette.m_listSteps.Clear();
                    tPalette.m_dMinValue = basics.CustomPalette.m_dMinValue;


                    for (int k = 0; k < basics.CustomPalette.m_listSteps.Count; k++)
                    {
                        tPalette.m_listSteps.Add(CopyPaletteStep(basics.CustomPalette.m_listSteps[k]));
                    }


                    //egyszerűen felülíjuk ezzel
                    shavenIndxAll[i].m_palette = tPalette;
                    //----------------------------
                    ChartTools.SetColor(ref shavenIndxAll[i].m_fillColor, (ColorRD)WithAlpha((Color)colorList[i], e), ref shavenIndxAll[i].m_fillColorUI);
                    ChartTools.SetColor(ref shavenIndxAll[i].m_lineStyle.m_color, colorList[i].CalculateGradient(ColorRD.White, gradientStrength), ref shavenIndxAll[i].m_lineStyle.m_colorUI);
                }

                //PointLinePolar
                var shavenIndx = dviking.m_listPolarLineSeries;
                // Polar line series: line from entry i, point fill pulled toward white by
                // gradientStrength, then the palette copy.
                if (basics.UsePresetColors)
                {
                    colorList = GetThemeColors(basics, shavenIndx.Count).ToArrayCopy();
                }
                else
                {
                    colorList = GetThemeColorsFromBase(basics, shavenIndx.Count, additionalColor).ToArrayCopy();
                }
                for (int i = 0; i < shavenIndx.Count; i++)
                {
                    ChartTools.SetColor(ref shavenIndx[i].m_lineStyle.m_color, colorList[i], ref shavenIndx[i].m_lineStyle.m_colorUI);
                    ChartTools.SetColor(ref shavenIndx[i].m_pointStyle.m_color1, colorList[i].CalculateGradient(ColorRD.White, gradientStrength), ref shavenIndx[i].m_pointStyle.m_color1UI);
                    //-------------------------------
                    //init
                    ValueRangePalette tPalette = new ValueRangePalette();
                    tPalette.m_listSteps.Clear();
                    tPalette.m_dMinValue = basics.CustomPalette.MinValue;


                    for (int k = 0; k < basics.CustomPalette.Steps.Count; k++)
                    {
                        tPalette.m_listSteps.Add(CopyPaletteStep(basics.CustomPalette.m_listSteps[k]));
                    }


                    //egyszerűen felülíjuk ezzel
                    shavenIndx[i].m_palette = tPalette;
                    //--------------------------
                }


                //Polar eventMarkers
                var _shaven_eventList = dviking.m_listEventMarkers;
                // The color list is built for every event marker even when MultiColorSeries is
                // off, in which case each symbol takes markerUni instead.
                if (basics.UsePresetColors)
                {
                    colorList = GetThemeColors(basics, _shaven_eventList.Count).ToArrayCopy();
                }
                else
                {
                    colorList = GetThemeColorsFromBase(basics, _shaven_eventList.Count, additionalColor).ToArrayCopy();
                }
                for (int i = 0; i < _shaven_eventList.Count; i++)
                {
                    if (basics.MultiColorSeries)
                    {
                        ChartTools.SetColor(ref _shaven_eventList[i].m_symbol.m_color1, colorList[i], ref _shaven_eventList[i].m_symbol.m_color1UI);
                    }
                    else
                    {
                        ChartTools.SetColor(ref _shaven_eventList[i].m_symbol.m_color1, markerUni, ref _shaven_eventList[i].m_symbol.m_color1UI);
                    }
                }

                //Sectors--
                var shaveSecLine = dviking.m_listSectors;
                // Sectors follow the same switch, using sectorColor when MultiColorSeries is off;
                // both paths apply alpha e.
                if (basics.UsePresetColors)
                {
                    colorList = GetThemeColors(basics, shaveSecLine.Count).ToArrayCopy();
                }
                else
                {
                    colorList = GetThemeColorsFromBase(basics, shaveSecLine.Count, additionalColor).ToArrayCopy();
                }
                for (int i = 0; i < shaveSecLine.Count; i++)
                {
                    if (basics.MultiColorSeries)
                    {
                        ChartTools.SetColor(ref shaveSecLine[i].m_fill.m_color, (ColorRD)WithAlpha((Color)colorList[i], e), ref shaveSecLine[i].m_fill.m_colorUI);
                    }
                    else
                    {
                        ChartTools.SetColor(ref shaveSecLine[i].m_fill.m_color, (ColorRD)WithAlpha((Color)sectorColor, e), ref shaveSecLine[i].m_fill.m_colorUI);
                    }

                }

                //Annotations 

                for (int i = 0; i < dviking.m_listAnnotations.Count; i++)
                {
                    // Polar annotations take the shared annotation colors.
                    ChartTools.SetColor(ref dviking.m_listAnnotations[i].m_lineStyleBorder.m_color, annotationBorder, ref dviking.m_listAnnotations[i].m_lineStyleBorder.m_colorUI);
                    ChartTools.SetColor(ref dviking.m_listAnnotations[i].m_lineStyleArrow.m_color, annotationArrow, ref dviking.m_listAnnotations[i].m_lineStyleArrow.m_colorUI);
                    ChartTools.SetColor(ref dviking.m_listAnnotations[i].m_fill.m_color, annotationFill, ref dviking.m_listAnnotations[i].m_fill.m_colorUI);
                    ChartTools.SetColor(ref dviking.m_listAnnotations[i].m_fill.m_colorGradient, annotationGradientFill, ref dviking.m_listAnnotations[i].m_fill.m_colorGradientUI);
                    ChartTools.SetColor(ref dviking.m_listAnnotations[i].m_textStyle.m_color, annotationText, ref dviking.m_listAnnotations[i].m_textStyle.m_colorUI);

                }

                //Axis
                if (basics.UsePresetColors)
                {
                    // Polar axes: colors are requested for dviking.Axes.Count, and the loop below
                    // runs over the returned array's length, indexing Axes with the same i.
                    colorList = GetThemeColors(basics, dviking.Axes.Count).ToArrayCopy();
                }
                else
                {
                    colorList = GetThemeColorsFromBase(basics, dviking.Axes.Count, additionalColor).ToArrayCopy();
                }
                for (int i = 0; i < colorList.Length; i++)
                {
                    ColorRD axisColoring = axisColor;
                    ColorRD axisTitleLabColoring = axisTitleLabelColor;
                    ColorRD axisTickCol = axisColor;
                    if (basics.MultiColorAxis)
                    {
                        // Same multi-color rule as the XY axes.
                        axisColoring = colorList[i].CalculateGradient(ZoomRectColor, 50);

                        if (!basics.ForceLabelsWhite)
                        {
                            axisTitleLabColoring = axisColoring;
                        }
                        axisTickCol = axisTitleLabColoring.CalculateGradient(axisColoring, 50);
                    }
                    // Axis line, units and title take the axis color; angular grid, major grid and
                    // minor grid labels take the label color.
                    ChartTools.SetColor(ref dviking.Axes[i].m_axisColor, axisColoring, ref dviking.Axes[i].m_axisColorUI);
                    ChartTools.SetColor(ref dviking.Axes[i].m_units.m_color, axisColoring, ref dviking.Axes[i].m_units.m_colorUI);
                    // Grid and tick alphas here: angular grid 80, major ticks 160, minor ticks 80,
                    // major grid 80, minor grid 40.
                    ChartTools.SetColor(ref dviking.Axes[i].m_gridOptionsAngular.m_color, (ColorRD)WithAlpha((Color)axisTickCol, axisGrid), ref dviking.Axes[i].m_gridOptionsAngular.m_colorUI);
                    ChartTools.SetColor(ref dviking.Axes[i].m_gridOptionsAngular.m_colLabelColor, axisTitleLabColoring, ref dviking.Axes[i].m_gridOptionsAngular.m_colLabelColorUI);
                    ChartTools.SetColor(ref dviking.Axes[i].m_title.m_color, axisColoring, ref dviking.Axes[i].m_title.m_colorUI);
                    ChartTools.SetColor(ref dviking.Axes[i].m_scaleNib.m_color, axisColoring.CalculateGradient(ColorRD.White, 30), ref dviking.Axes[i].m_scaleNib.m_colorUI);
                    ChartTools.SetColor(ref dviking.Axes[i].m_majorGrid.m_colLabelColor, axisTitleLabColoring, ref dviking.Axes[i].m_majorGrid.m_colLabelColorUI);
                    ChartTools.SetColor(ref dviking.Axes[i].m_minorGrid.m_colLabelColor, axisTitleLabColoring, ref dviking.Axes[i].m_minorGrid.m_colLabelColorUI);
                    ChartTools.SetColor(ref dviking.Axes[i].m_majorTickStyle.m_color, (ColorRD)WithAlpha((Color)axisTickCol, axisMainTick), ref dviking.Axes[i].m_majorTickStyle.m_colorUI);
                    ChartTools.SetColor(ref dviking.Axes[i].m_minorTickStyle.m_color, (ColorRD)WithAlpha((Color)axisTickCol, axisGrid), ref dviking.Axes[i].m_minorTickStyle.m_colorUI);
                    ChartTools.SetColor(ref dviking.Axes[i].m_majorGrid.m_color, (ColorRD)WithAlpha((Color)axisTickCol, axisGrid), ref dviking.Axes[i].m_majorGrid.m_colorUI);
                    ChartTools.SetColor(ref dviking.Axes[i].m_minorGrid.m_color, (ColorRD)WithAlpha((Color)axisTickCol, axisMinGrid), ref dviking.Axes[i].m_minorGrid.m_colorUI);
                }
                //Legendbox
                if (dviking.m_legendBox != null)
                {
                    // Polar legend box is themed only when present, with the same legend locals.
                    ChartTools.SetColor(ref dviking.m_legendBox.m_fill.m_color, legendFillColor, ref dviking.m_legendBox.m_fill.m_colorUI);
                    ChartTools.SetColor(ref dviking.m_legendBox.m_fill.m_colorGradient, legendFillGradientColor, ref dviking.m_legendBox.m_fill.m_colorGradientUI);
                    ChartTools.SetColor(ref dviking.m_legendBox.m_colorBorder, legendBorder, ref dviking.m_legendBox.m_colorBorderUI);
                    ChartTools.SetColor(ref dviking.m_legendBox.m_colorCategory, legendSubTitleColor, ref dviking.m_legendBox.m_colorCategoryUI);
                    ChartTools.SetColor(ref dviking.m_legendBox.m_colorSeriesTitle, legendColor, ref dviking.m_legendBox.m_colorSeriesTitleUI);
                    ChartTools.SetColor(ref dviking.m_legendBox.m_colorCheckBox, legendCheckBoxColor, ref dviking.m_legendBox.m_colorCheckBoxUI);
                    ChartTools.SetColor(ref dviking.m_legendBox.m_colorCheckMark, legendRectBorder, ref dviking.m_legendBox.m_colorCheckMarkUI);
                    ChartTools.SetColor(ref dviking.m_legendBox.m_shadow.m_color, legendShadowColor, ref dviking.m_legendBox.m_shadow.m_colorUI);
                    ChartTools.SetColor(ref dviking.m_legendBox.m_colorSeriesValue, legendSubTitleRectBorder, ref dviking.m_legendBox.m_colorSeriesValueUI);
                    ChartTools.SetColor(ref dviking.m_legendBox.m_colorUnits, legendCategoryAndTitleRectBorder, ref dviking.m_legendBox.m_colorUnitsUI);
                }
            }
            // Smith view section; view and kukac both refer to m_viewSmith. It themes plot fill,
            // zoom options, annotations, series, event markers, its single axis and legend box.
            if (m_viewSmith != null)
            {
                var view = m_viewSmith;
                var kukac = m_viewSmith;
                if (kukac.m_fillGraph != null)
                {
                    ChartTools.SetColor(ref kukac.m_fillGraph.m_color, graphBackgroundColor, ref kukac.m_fillGraph.m_colorUI);
                    ChartTools.SetColor(ref kukac.m_fillGraph.m_colorGradient, graphBackgroundGradientColor, ref kukac.m_fillGraph.m_colorGradientUI);
                }

                var smithZoomPanOptions = kukac.GetZoomPanOptions();
                if (smithZoomPanOptions != null)
                {
                    if (smithZoomPanOptions.m_zoomRectLine != null)
                        ChartTools.SetColor(ref smithZoomPanOptions.m_zoomRectLine.m_color, zoomFrameColor, ref smithZoomPanOptions.m_zoomRectLine.m_colorUI);

                    if (smithZoomPanOptions.m_zoomRectFill != null)
                        ChartTools.SetColor(ref smithZoomPanOptions.m_zoomRectFill.m_color, zoomRectFill, ref smithZoomPanOptions.m_zoomRectFill.m_colorUI);

                    if (smithZoomPanOptions.m_zoomOutRectLine != null)
                        ChartTools.SetColor(ref smithZoomPanOptions.m_zoomOutRectLine.m_color, zoomOutFrameColor, ref smithZoomPanOptions.m_zoomOutRectLine.m_colorUI);

                    if (smithZoomPanOptions.m_zoomOutRectFill != null)
                        ChartTools.SetColor(ref smithZoomPanOptions.m_zoomOutRectFill.m_color, zoomRectFillEmpty, ref smithZoomPanOptions.m_zoomOutRectFill.m_colorUI);
                }

                //Annotations 
                for (int i = 0; i < kukac.m_listAnnotations.Count; i++)
                {
                    // Smith annotations take the shared annotation colors.
                    ChartTools.SetColor(ref kukac.m_listAnnotations[i].m_lineStyleBorder.m_color, annotationBorder, ref kukac.m_listAnnotations[i].m_lineStyleBorder.m_colorUI);
                    ChartTools.SetColor(ref kukac.m_listAnnotations[i].m_lineStyleArrow.m_color, annotationArrow, ref kukac.m_listAnnotations[i].m_lineStyleArrow.m_colorUI);
                    ChartTools.SetColor(ref kukac.m_listAnnotations[i].m_fill.m_color, annotationFill, ref kukac.m_listAnnotations[i].m_fill.m_colorUI);
                    ChartTools.SetColor(ref kukac.m_listAnnotations[i].m_fill.m_colorGradient, annotationGradientFill, ref kukac.m_listAnnotations[i].m_fill.m_colorGradientUI);
                    ChartTools.SetColor(ref kukac.m_listAnnotations[i].m_textStyle.m_color, annotationText, ref kukac.m_listAnnotations[i].m_textStyle.m_colorUI);

                }

                //Smithlines
                var smithIndxLines = kukac.GetAllSeries();
                // Smith series take entry i for the line and the same color pulled toward white by
                // a fixed 20 for points, not by gradientStrength.
                if (basics.UsePresetColors)
                {
                    colorList = GetThemeColors(basics, smithIndxLines.Count).ToArrayCopy();
                }
                else
                {
                    colorList = GetThemeColorsFromBase(basics, smithIndxLines.Count, additionalColor).ToArrayCopy();
                }
                for (int i = 0; i < smithIndxLines.Count; i++)
                {
                    ChartTools.SetColor(ref smithIndxLines[i].m_lineStyle.m_color, colorList[i], ref smithIndxLines[i].m_lineStyle.m_colorUI);
                    ChartTools.SetColor(ref smithIndxLines[i].m_pointStyle.m_color1, colorList[i].CalculateGradient(ColorRD.White, 20), ref smithIndxLines[i].m_pointStyle.m_color1UI);
                }

                //Smith EventMarkers

                var smithindxEvent = kukac.m_listEventMarkers;
                // Smith event markers always use entry i from their list; no MultiColorSeries
                // switch is applied here.
                if (basics.UsePresetColors)
                {
                    colorList = GetThemeColors(basics, smithindxEvent.Count).ToArrayCopy();
                }
                else
                {
                    colorList = GetThemeColorsFromBase(basics, smithindxEvent.Count, additionalColor).ToArrayCopy();
                }
                for (int i = 0; i < smithindxEvent.Count; i++)
                {
                    ChartTools.SetColor(ref smithindxEvent[i].m_symbol.m_color1, colorList[i], ref smithindxEvent[i].m_symbol.m_color1UI);

                }
                // A one-entry list is requested for the single Smith axis, and colorList[0] serves
                // it when MultiColorAxis is set.
                if (basics.UsePresetColors)
                {
                    colorList = GetThemeColors(basics, 1).ToArrayCopy();
                }
                else
                {
                    colorList = GetThemeColorsFromBase(basics, 1, additionalColor).ToArrayCopy();
                }
                ColorRD axisColoring = axisColor;
                ColorRD axisTitleLabColoring = axisTitleLabelColor;
                ColorRD axisTickCol = axisColor;
                if (basics.MultiColorAxis)
                {
                    axisColoring = colorList[0].CalculateGradient(ZoomRectColor, 50);
                    if (!basics.ForceLabelsWhite)
                    {
                        axisTitleLabColoring = axisColoring;
                    }
                    axisTickCol = axisTitleLabColoring.CalculateGradient(axisColoring, 50);
                }
                // Real, imaginary and angular grids use alpha 80 and the angular ticks 160; their
                // label colors and the axis line and units follow the same split as the polar
                // axes.
                ChartTools.SetColor(ref kukac.m_Axis.m_GridOptionsReal.m_color, (ColorRD)WithAlpha((Color)axisTickCol, axisGrid), ref kukac.m_Axis.m_GridOptionsReal.m_colorUI);
                ChartTools.SetColor(ref kukac.m_Axis.m_gridOptionsAngular.m_color, (ColorRD)WithAlpha((Color)axisTickCol, axisGrid), ref kukac.m_Axis.m_gridOptionsAngular.m_colorUI);
                ChartTools.SetColor(ref kukac.m_Axis.m_gridOptionsAngular.m_colLabelColor, axisTitleLabColoring, ref kukac.m_Axis.m_gridOptionsAngular.m_colLabelColorUI);
                ChartTools.SetColor(ref kukac.m_Axis.m_AngularTickStyle.m_color, (ColorRD)WithAlpha((Color)axisTickCol, axisMainTick), ref kukac.m_Axis.m_AngularTickStyle.m_colorUI);
                ChartTools.SetColor(ref kukac.m_Axis.m_GridOptionsReal.m_colLabelColor, axisTitleLabColoring, ref kukac.m_Axis.m_GridOptionsReal.m_colLabelColorUI);
                ChartTools.SetColor(ref kukac.m_Axis.m_GridOptionsImg.m_colLabelColor, axisTitleLabColoring, ref kukac.m_Axis.m_GridOptionsImg.m_colLabelColorUI);
                ChartTools.SetColor(ref kukac.m_Axis.m_GridOptionsImg.m_color, (ColorRD)WithAlpha((Color)axisTickCol, axisGrid), ref kukac.m_Axis.m_GridOptionsImg.m_colorUI);
                ChartTools.SetColor(ref kukac.m_Axis.m_axisColor, axisColoring, ref kukac.m_Axis.m_axisColorUI);
                ChartTools.SetColor(ref kukac.m_Axis.m_units.m_color, axisColoring, ref kukac.m_Axis.m_units.m_colorUI);


                //Legend
                if (view.m_legendBox != null)
                {
                    // Smith legend box takes the shared legend colors when present.
                    ChartTools.SetColor(ref view.m_legendBox.m_fill.m_color, legendFillColor, ref view.m_legendBox.m_fill.m_colorUI);
                    ChartTools.SetColor(ref view.m_legendBox.m_fill.m_colorGradient, legendFillGradientColor, ref view.m_legendBox.m_fill.m_colorGradientUI);
                    ChartTools.SetColor(ref view.m_legendBox.m_colorBorder, legendBorder, ref view.m_legendBox.m_colorBorderUI);
                    ChartTools.SetColor(ref view.m_legendBox.m_colorCategory, legendSubTitleColor, ref view.m_legendBox.m_colorCategoryUI);
                    ChartTools.SetColor(ref view.m_legendBox.m_colorSeriesTitle, legendColor, ref view.m_legendBox.m_colorSeriesTitleUI);
                    ChartTools.SetColor(ref view.m_legendBox.m_colorCheckBox, legendCheckBoxColor, ref view.m_legendBox.m_colorCheckBoxUI);
                    ChartTools.SetColor(ref view.m_legendBox.m_colorCheckMark, legendRectBorder, ref view.m_legendBox.m_colorCheckMarkUI);
                    ChartTools.SetColor(ref view.m_legendBox.m_shadow.m_color, legendShadowColor, ref view.m_legendBox.m_shadow.m_colorUI);
                    ChartTools.SetColor(ref view.m_legendBox.m_colorSeriesValue, legendSubTitleRectBorder, ref view.m_legendBox.m_colorSeriesValueUI);
                    ChartTools.SetColor(ref view.m_legendBox.m_colorUnits, legendCategoryAndTitleRectBorder, ref view.m_legendBox.m_colorUnitsUI);
                }

            }

            // 3D pie view: annotations, slice colors and legend box, each guarded by a null check.
            if (m_viewPie3D != null)
            {
                var view2 = m_viewPie3D;
                if (view2.m_listAnnotations != null)
                {
                    var annotationList = view2.m_listAnnotations;
                    foreach (var item in annotationList)
                    {
                        ChartTools.SetColor(ref item.m_lineStyleBorder.m_color, annotationBorder, ref item.m_lineStyleBorder.m_colorUI);
                        ChartTools.SetColor(ref item.m_lineStyleArrow.m_color, annotationArrow, ref item.m_lineStyleArrow.m_colorUI);
                        ChartTools.SetColor(ref item.m_fill.m_color, annotationFill, ref item.m_fill.m_colorUI);
                        ChartTools.SetColor(ref item.m_fill.m_colorGradient, annotationGradientFill, ref item.m_fill.m_colorGradientUI);
                        ChartTools.SetColor(ref item.m_textStyle.m_color, annotationText, ref item.m_textStyle.m_colorUI);
                    }
                }
                if (view2.m_listPieItems != null)
                {
                    if (basics.UsePresetColors)
                    {
                        colorList = GetThemeColors(basics, view2.m_listPieItems.Count).ToArrayCopy();
                    }
                    else
                    {
                        colorList = GetThemeColorsFromBase(basics, view2.m_listPieItems.Count, additionalColor).ToArrayCopy();
                    }
                    for (int i = 0; i < view2.m_listPieItems.Count; i++)
                    {
                        // Slice i takes entry i with alpha e.
                        ChartTools.SetColor(ref view2.m_listPieItems[i].m_colorPie, (ColorRD)WithAlpha((Color)colorList[i], e), ref view2.m_listPieItems[i].m_colorPieUI);
                    }
                }

                //Legendbox3D
                if (view2.m_legendBox3DPie != null)
                {
                    // Pie legend box takes the shared legend colors.
                    ChartTools.SetColor(ref view2.m_legendBox3DPie.m_fill.m_color, legendFillColor, ref view2.m_legendBox3DPie.m_fill.m_colorUI);
                    ChartTools.SetColor(ref view2.m_legendBox3DPie.m_fill.m_colorGradient, legendFillGradientColor, ref view2.m_legendBox3DPie.m_fill.m_colorGradientUI);
                    ChartTools.SetColor(ref view2.m_legendBox3DPie.m_colorBorder, legendBorder, ref view2.m_legendBox3DPie.m_colorBorderUI);
                    ChartTools.SetColor(ref view2.m_legendBox3DPie.m_colorSeriesTitle, legendColor, ref view2.m_legendBox3DPie.m_colorSeriesTitleUI);
                    ChartTools.SetColor(ref view2.m_legendBox3DPie.m_colorCheckBox, legendCheckBoxColor, ref view2.m_legendBox3DPie.m_colorCheckBoxUI);
                    ChartTools.SetColor(ref view2.m_legendBox3DPie.m_colorCheckMark, legendRectBorder, ref view2.m_legendBox3DPie.m_colorCheckMarkUI);
                    ChartTools.SetColor(ref view2.m_legendBox3DPie.m_shadow.m_color, legendShadowColor, ref view2.m_legendBox3DPie.m_shadow.m_colorUI);
                    ChartTools.SetColor(ref view2.m_legendBox3DPie.m_colorSeriesValue, legendSubTitleRectBorder, ref view2.m_legendBox3DPie.m_colorSeriesValueUI);
                    ChartTools.SetColor(ref view2.m_legendBox3DPie.m_colorUnits, legendCategoryAndTitleRectBorder, ref view2.m_legendBox3DPie.m_colorUnitsUI);
                }
            }

            #region ScrollBars
            // Scroll bars are themed whether or not any view exists, after all view sections;
            // horizontal and vertical bars receive identical colors.
            var sbHright = m_listHorizontalScrollBars;
            foreach (var horiK in sbHright)
            {
                // Background fill at alphas 150 and 100, border pair at 255 and 200, all from the
                // background-fill base.
                ChartTools.SetColor(ref horiK.m_backgroundFill.m_color, scrollBarBackground, ref horiK.m_backgroundFill.m_colorUI);
                ChartTools.SetColor(ref horiK.m_backgroundFill.m_colorGradient, scrollBarBackgroundGradient, ref horiK.m_backgroundFill.m_colorGradientUI);

                ChartTools.SetColor(ref horiK.m_border.m_color1, scrollBarDarkUI, ref horiK.m_border.m_color1UI);
                ChartTools.SetColor(ref horiK.m_border.m_color2, scrollBarLightUI, ref horiK.m_border.m_color2UI);

                // Button shape uses the front-fill color at 240, 126 and 100, while the button
                // symbol uses background-fill shades at 180, 175 and 230.
                ChartTools.SetColor(ref horiK.m_buttonOptions.m_buttonShape.m_colorBorder, scrollBarDarkUI2, ref horiK.m_buttonOptions.m_buttonShape.m_colorBorderUI);
                ChartTools.SetColor(ref horiK.m_buttonOptions.m_buttonShape.m_color1, scrollBarLightUI2, ref horiK.m_buttonOptions.m_buttonShape.m_color1UI);
                ChartTools.SetColor(ref horiK.m_buttonOptions.m_buttonShape.m_color2, scrollBarGradientUI, ref horiK.m_buttonOptions.m_buttonShape.m_color2UI);

                ChartTools.SetColor(ref horiK.m_buttonOptions.m_symbol.m_color1, scrollBarBackgroundFillGradient, ref horiK.m_buttonOptions.m_symbol.m_color1UI);
                ChartTools.SetColor(ref horiK.m_buttonOptions.m_symbol.m_color2, scrollBarBackgroundFillGradientInnner, ref horiK.m_buttonOptions.m_symbol.m_color2UI);
                ChartTools.SetColor(ref horiK.m_buttonOptions.m_symbol.m_colorBorder, scrollBarBackgroundFill, ref horiK.m_buttonOptions.m_symbol.m_colorBorderUI);

                // Thumb border at 255 and thumb gradient stops at 80 and 150, all from the
                // front-fill color.
                ChartTools.SetColor(ref horiK.m_scrollThumbOptions.m_buttonShape.m_colorBorder, scrollBarSymbolUI, ref horiK.m_scrollThumbOptions.m_buttonShape.m_colorBorderUI);
                ChartTools.SetColor(ref horiK.m_scrollThumbOptions.m_buttonShape.m_color1, scrollBarScrollThumbFillGradient, ref horiK.m_scrollThumbOptions.m_buttonShape.m_color1UI);
                ChartTools.SetColor(ref horiK.m_scrollThumbOptions.m_buttonShape.m_color2, scrollBarScrollThumbFillGradient2, ref horiK.m_scrollThumbOptions.m_buttonShape.m_color2UI);
            }
            var sbVirgin = m_listVerticalScrollBars;
            // Vertical scroll bars repeat the horizontal mapping field for field.
            foreach (var vertiK in sbVirgin)
            {
                ChartTools.SetColor(ref vertiK.m_backgroundFill.m_color, scrollBarBackground, ref vertiK.m_backgroundFill.m_colorUI);
                ChartTools.SetColor(ref vertiK.m_backgroundFill.m_colorGradient, scrollBarBackgroundGradient, ref vertiK.m_backgroundFill.m_colorGradientUI);

                ChartTools.SetColor(ref vertiK.m_border.m_color1, scrollBarDarkUI, ref vertiK.m_border.m_color1UI);
                ChartTools.SetColor(ref vertiK.m_border.m_color2, scrollBarLightUI, ref vertiK.m_border.m_color2UI);

                ChartTools.SetColor(ref vertiK.m_buttonOptions.m_buttonShape.m_colorBorder, scrollBarDarkUI2, ref vertiK.m_buttonOptions.m_buttonShape.m_colorBorderUI);
                ChartTools.SetColor(ref vertiK.m_buttonOptions.m_buttonShape.m_color1, scrollBarLightUI2, ref vertiK.m_buttonOptions.m_buttonShape.m_color1UI);
                ChartTools.SetColor(ref vertiK.m_buttonOptions.m_buttonShape.m_color2, scrollBarGradientUI, ref vertiK.m_buttonOptions.m_buttonShape.m_color2UI);

                ChartTools.SetColor(ref vertiK.m_buttonOptions.m_symbol.m_color1, scrollBarBackgroundFillGradient, ref vertiK.m_buttonOptions.m_symbol.m_color1UI);
                ChartTools.SetColor(ref vertiK.m_buttonOptions.m_symbol.m_color2, scrollBarBackgroundFillGradientInnner, ref vertiK.m_buttonOptions.m_symbol.m_color2UI);
                ChartTools.SetColor(ref vertiK.m_buttonOptions.m_symbol.m_colorBorder, scrollBarBackgroundFill, ref vertiK.m_buttonOptions.m_symbol.m_colorBorderUI);

                ChartTools.SetColor(ref vertiK.m_scrollThumbOptions.m_buttonShape.m_colorBorder, scrollBarSymbolUI, ref vertiK.m_scrollThumbOptions.m_buttonShape.m_colorBorderUI);
                ChartTools.SetColor(ref vertiK.m_scrollThumbOptions.m_buttonShape.m_color1, scrollBarScrollThumbFillGradient, ref vertiK.m_scrollThumbOptions.m_buttonShape.m_color1UI);
                ChartTools.SetColor(ref vertiK.m_scrollThumbOptions.m_buttonShape.m_color2, scrollBarScrollThumbFillGradient2, ref vertiK.m_scrollThumbOptions.m_buttonShape.m_color2UI);
            }
            #endregion


            //-------------------------------------------------------------------------------------------------         
        }



        #endregion
    }

}
