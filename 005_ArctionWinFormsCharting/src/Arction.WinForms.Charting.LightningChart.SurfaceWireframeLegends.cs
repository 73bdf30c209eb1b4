/*
 * Builds the wireframe previews and legend-box entries that the chart draws for surface,
 * waterfall, intensity and polar series. _DrawSurfaceWireframe picks a wireframe style from the
 * series type. It routes that style through _DrawSurfaceWireframeColoring or
 * _DrawWaterfallWireframe, which copy the line style and dispatch to the line or dot builders, and
 * then hands every returned draw item to dsvhe. The two legend-box methods lay out the series
 * title and queue text into the caller's texts and batchTextToDraw lists. They then lay out the
 * value scale and unit lines and finish with the checkbox through _DrawLegendBoxSeriesXY. Each
 * BatchTextDrawItem is created right after its Text entry so that it can take that entry's id by
 * reference.
 */
#pragma warning disable

namespace Arction.WinForms.Charting
{
    using System;
    using System.Collections.Generic;
    using System.Windows.Forms;
    using Arction.RenderingDefinitions;
    using Arction.RenderingEngine;
    using Arction.WinForms.Charting.Views;
    using Arction.WinForms.Charting.Titles;
    using Arction.WinForms.Charting.Series3D;
    using Arction.WinForms.Charting.SeriesXY;
    using Arction.WinForms.Charting.SeriesPolar;

    public sealed partial class LightningChart : UserControl, IChartNode, IChartNodeInt
    {
        #region Methods - Private, drawing, etc

        /// <summary>
        /// Only the four series types tested below produce a preview; any other object, or a
        /// wireframe type of None, leaves the list null and nothing is added. The palette's own
        /// Gradient type becomes the builders' gradient flag, while this method's gradient argument
        /// is forwarded in the requireUpdate position, where it swaps the two palette colors used
        /// for shading.
        /// </summary>
        private void _DrawSurfaceWireframe(object serie, float x, float y, float scaleDim1, float scaleDim2, float width, float height, List<PaletteStep> paletteSteps, int stepIndex, bool gradient)
        {
            List<IDrawItem> surfaceColoringWireframe = null;
            if (serie is SurfaceGridSeries3D)
            {
                var serieTmp = (SurfaceGridSeries3D)serie;
                if (serieTmp.m_wireframeType != SurfaceWireframeType3D.None)
                {
                    surfaceColoringWireframe = _DrawSurfaceWireframeColoring(x, y, width, height, serieTmp.m_lineStyleWireframe, serieTmp.m_wireframeType, paletteSteps, stepIndex, scaleDim1, scaleDim2, serieTmp.m_palette.m_type == PaletteType.Gradient, gradient);
                }
            }
            else if (serie is SurfaceMeshSeries3D)
            {
                var serieTmp = (SurfaceMeshSeries3D)serie;
                if (serieTmp.m_wireframeType != SurfaceWireframeType3D.None)
                {
                    surfaceColoringWireframe = _DrawSurfaceWireframeColoring(x, y, width, height, serieTmp.m_lineStyleWireframe, serieTmp.m_wireframeType, paletteSteps, stepIndex, scaleDim1, scaleDim2, serieTmp.m_palette.m_type == PaletteType.Gradient, gradient);
                }
            }
            else if (serie is WaterfallSeries3D)
            {
                var serieTmp = (WaterfallSeries3D)serie;
                if (serieTmp.m_wireframeStyle != WaterfallWireframeType.None)
                {
                    // The waterfall builder receives scaleDim1 and scaleDim2 in its depth and
                    // scaleDimDepth slots, which it forwards as the horizontal and vertical
                    // spacing of the grid.
                    surfaceColoringWireframe = _DrawWaterfallWireframe(x, y, width, height, scaleDim1, scaleDim2, serieTmp.m_lineStyleWireframe, serieTmp.m_wireframeStyle, paletteSteps, stepIndex, scaleDim1, scaleDim2, serieTmp.m_palette.m_type == PaletteType.Gradient, gradient);
                }
            }
            else if (serie is IntensitySeriesBase)
            {
                var serieTmp = (IntensitySeriesBase)serie;
                if (serieTmp.m_wireframeType != SurfaceWireframeType.None)
                {
                    // Intensity series store a 2D wireframe enum; AsSurfaceWireframeType3D maps it
                    // onto the 3D enum that the shared builder switches on.
                    surfaceColoringWireframe = _DrawSurfaceWireframeColoring(x, y, width, height, serieTmp.m_lineStyleWireframe, serieTmp.m_wireframeType.AsSurfaceWireframeType3D(), paletteSteps, stepIndex, scaleDim1, scaleDim2, serieTmp.m_palette.m_type == PaletteType.Gradient, gradient);
                }
            }

            if (surfaceColoringWireframe != null)
            {
                foreach (IDrawItem item in surfaceColoringWireframe)
                {
                    // Items are registered in the order the builder produced them, which for the
                    // wireframe builders means all vertical lines before the horizontal ones.
                    dsvhe.AddDrawnItem(item, true);
                }
            }
        }

        /// <summary>
        /// The checkbox rectangle is a square with m_iCheckBoxSizeDim1 on each side, stored in the
        /// series' m_legendBoxHotSpots even when the row does not fit and nothing is drawn. For a
        /// series that is neither SeriesBase3D nor SeriesBaseXY, isVisible stays false and no
        /// rectangle is stored, so the box is drawn unchecked.
        /// </summary>
        private void _DrawLegendBoxSeriesXY(object serie, int x, int y, int scaleDim1, LegendBoxBase legend)
        {
            if (legend.m_bShowCheckboxes)
            {
                bool isVisible = false;
                int iX = x;
                int iY = y;
                if (serie is SeriesBase3D)
                {
                    isVisible = ((SeriesBase3D)serie).m_bVisible;
                    ((SeriesBase3D)serie).m_legendBoxHotSpots.CheckBoxRect = new RectangleRD(iX, iY, legend.m_iCheckBoxSizeDim1, legend.m_iCheckBoxSizeDim1);
                }
                else if (serie is SeriesBaseXY)
                {
                    isVisible = ((SeriesBaseXY)serie).m_bVisible;
                    ((SeriesBaseXY)serie).m_legendBoxHotSpots.CheckBoxRect = new RectangleRD(iX, iY, legend.m_iCheckBoxSizeDim1, legend.m_iCheckBoxSizeDim1);
                }
                RectangleRD checkBoxRect = new RectangleRD(iX, iY, legend.m_iCheckBoxSizeDim1, legend.m_iCheckBoxSizeDim1);
                // CheckLegendRowFits may shrink checkBoxRect through ref; the box is drawn only
                // when it returns true, clipped to the possibly reduced rectangle so that only the
                // part inside it appears.
                if (CheckLegendRowFits(legend, ref checkBoxRect, true) == true)
                {
                    // The previous clipping rectangle is saved here and restored right after
                    // drawing, so the temporary checkbox clip does not carry over into later
                    // drawing.
                    RectangleRD rectangleOld = dsvhe.GetAxisValuesClippingRect();
                    dsvhe.SetAxisClippingRect(checkBoxRect);
                    // The drawn box takes m_iCheckBoxSizeDim2 as its height, while the clip and
                    // stored rectangles are square in m_iCheckBoxSizeDim1.
                    dsvhe.Legend_DrawCheckBox(iX, iY, legend.m_iCheckBoxSizeDim1, legend.m_iCheckBoxSizeDim2, isVisible, legend.m_borderColor, legend.m_bkgnStyle);
                    dsvhe.SetAxisClippingRect(rectangleOld);
                }
            }
        }

        /// <summary>
        /// Works on a private copy of the series line style with anti-aliasing turned off, so
        /// colors assigned here and in the line builder do not touch the series' own style. The dot
        /// variants receive the top edge (startScaleDim2 - height) and a width shortened by half a
        /// horizontal step.
        /// </summary>
        private List<IDrawItem> _DrawSurfaceWireframeColoring(float startScaleDim1, float startScaleDim2, float width, float height, LineStyle wireframeStyle, SurfaceWireframeType3D surfaceWireframeType, List<PaletteStep> paletteSteps, int stepIndex, float surfaceScaleDim1, float surfaceScaleDim2, bool gradient, bool requireUpdate)
        {
            LineStyle lineStyleWireframe = new LineStyle(null);
            lineStyleWireframe.m_colorLine = wireframeStyle.m_colorLine;
            lineStyleWireframe.m_enumPattern = wireframeStyle.m_enumPattern;
            lineStyleWireframe.m_antiAliasingMode = AntiAliasingMode.None;
            lineStyleWireframe.m_dWidth = wireframeStyle.m_dWidth;
            // For WireframePalettedByY the copy takes the color of the current palette step; if
            // stepIndex is out of range, the series line color is kept.
            if (surfaceWireframeType == SurfaceWireframeType3D.WireframePalettedByY && stepIndex < paletteSteps.Count)
            {
                lineStyleWireframe.m_colorLine = paletteSteps[stepIndex].m_color;
            }

            List<IDrawItem> batchLinesList = null;
            switch (surfaceWireframeType)
            {
                case SurfaceWireframeType3D.None:                              
                    break;
                case SurfaceWireframeType3D.Wireframe: 
                case SurfaceWireframeType3D.WireframePalettedByY: 
                case SurfaceWireframeType3D.WireframePalettedByValue: 
                    // Plain and palette-based wireframes share one builder, which chooses between
                    // a single color and per-segment palette shading.
                    batchLinesList = _DrawSurfaceWireframeOrDotsColoredByY(startScaleDim1, startScaleDim2, width, height, surfaceScaleDim1, surfaceScaleDim2, surfaceWireframeType, paletteSteps, stepIndex, lineStyleWireframe, gradient, requireUpdate);
                    break;
                case SurfaceWireframeType3D.WireframeSourcePointColored:                    
                    // Shaded across the width by ColorSpectrumArray, independent of the palette
                    // steps.
                    batchLinesList = _DrawSurfaceWireframeColoredByXValue(startScaleDim1, startScaleDim2, width, height, surfaceScaleDim1, surfaceScaleDim2, surfaceWireframeType, lineStyleWireframe);                               
                    break;
                case SurfaceWireframeType3D.Dots:                               
                    // Plain dots pass false in the gradient position, where the paletted dot types
                    // pass the gradient flag.
                    batchLinesList = _DrawSurfaceDots(false, startScaleDim1, startScaleDim2 - height, surfaceScaleDim1, surfaceScaleDim2, width - surfaceScaleDim1 / 2, height, surfaceWireframeType, lineStyleWireframe.m_colorLine, paletteSteps, stepIndex, false, requireUpdate);
                    break;
                case SurfaceWireframeType3D.DotsPalettedByY:
                case SurfaceWireframeType3D.DotsPalettedByValue:             
                    batchLinesList = _DrawSurfaceDots(false, startScaleDim1, startScaleDim2 - height, surfaceScaleDim1, surfaceScaleDim2, width - surfaceScaleDim1 / 2, height, surfaceWireframeType, lineStyleWireframe.m_colorLine, paletteSteps, stepIndex, gradient, requireUpdate);
                    break;
                case SurfaceWireframeType3D.DotsSourcePointColored:                                       
                    batchLinesList = _DrawSurfaceDotsSourcePointColor(false, startScaleDim1, startScaleDim2 - height, width - surfaceScaleDim1 / 2, height, surfaceScaleDim1, surfaceScaleDim2);                                        
                    break;
                default:
                    break;
            }
            // The copy is disposed once the builder has returned its draw items.
            lineStyleWireframe.Dispose();
            return batchLinesList;
        }
              

        /// <summary>
        /// Mirrors _DrawSurfaceWireframeColoring for waterfall types by mapping each
        /// WaterfallWireframeType to its SurfaceWireframeType3D counterpart; depth and
        /// scaleDimDepth become the horizontal and vertical grid spacing. Any other type, None
        /// included, returns null.
        /// </summary>
        private List<IDrawItem> _DrawWaterfallWireframe(float startScaleDim1, float startScaleDim2, float width, float height, float depth, float scaleDimDepth, LineStyle wireframeStyle, WaterfallWireframeType waterfallWireframeType, List<PaletteStep> paletteSteps, int stepIndex, float surfaceScaleDim1, float surfaceScaleDim2, bool gradient, bool requireUpdate)
        {
            LineStyle lineStyleWireframe = new LineStyle(null);
            lineStyleWireframe.m_colorLine = wireframeStyle.m_colorLine;
            lineStyleWireframe.m_enumPattern = wireframeStyle.m_enumPattern;
            lineStyleWireframe.m_antiAliasingMode = AntiAliasingMode.None;
            lineStyleWireframe.m_dWidth = wireframeStyle.m_dWidth;
            // Requires stepIndex to be a valid index into paletteSteps whenever the type is
            // WireframePalettedByY.
            if (waterfallWireframeType == WaterfallWireframeType.WireframePalettedByY)
            {
                lineStyleWireframe.m_colorLine = paletteSteps[stepIndex].m_color;
            }

            List<IDrawItem> batchLinesList = null;
            switch (waterfallWireframeType)
            {
                case WaterfallWireframeType.Wireframe:    
                    batchLinesList = _DrawSurfaceWireframeOrDotsColoredByY(startScaleDim1, startScaleDim2, width, height, depth, scaleDimDepth, SurfaceWireframeType3D.Wireframe, paletteSteps, stepIndex, lineStyleWireframe, gradient, requireUpdate);  
                    break;
                case WaterfallWireframeType.WireframePalettedByY:              
                    batchLinesList = _DrawSurfaceWireframeOrDotsColoredByY(startScaleDim1, startScaleDim2, width, height, depth, scaleDimDepth, SurfaceWireframeType3D.WireframePalettedByY, paletteSteps, stepIndex, lineStyleWireframe, gradient, requireUpdate);
                    break;
                case WaterfallWireframeType.WireframeSourcePointColored:
                    batchLinesList = _DrawSurfaceWireframeColoredByXValue(startScaleDim1, startScaleDim2, width, height, depth, scaleDimDepth, SurfaceWireframeType3D.WireframeSourcePointColored, lineStyleWireframe);                   
                    break;
                default:
                    break;
            }

            lineStyleWireframe.Dispose();
            return batchLinesList;
        }

        /// <summary>
        /// Here width is the drawing width, scaleDimDepth the drawing height, depth the horizontal
        /// spacing and yDepth the vertical spacing, matching the order in which callers pass width,
        /// height and the two scale steps. The width is split into ColorSpectrumArray.Length - 1
        /// equal color bands, and every line is shaded between the two spectrum colors of the band
        /// in which it starts.
        /// </summary>
        List<IDrawItem> _DrawSurfaceWireframeColoredByXValue(float startScaleDim1, float startScaleDim2, float width, float scaleDimDepth, float depth, float yDepth, SurfaceWireframeType3D wireframeType, LineStyle lineStyleWireframe)
        {
            List<IDrawItem> batchLinesList = new List<IDrawItem>();

            ColorRD colorStart = ColorRD.Red;
            ColorRD colorEnd = ColorRD.Violet;

            PointFloat[] pt = new PointFloat[2];
               
            int colorSpectrumIndex = 0;

            // Lines start one unit before startScaleDim2, and the grid spans from yTarget to
            // yTarget - scaleDimDepth.
            float yTarget = startScaleDim2 - 1;
            int colorSpectrumArrayLength = ColorSpectrumArray.Length;
            // Example: a width of 100 with a five-color spectrum gives colorStep 25, that is, four
            // bands of 25 units each.
            float colorStep = width / (colorSpectrumArrayLength - 1);
            float colorItterator = startScaleDim1;
            
            // Vertical lines are placed at every depth step from the left edge while x is still
            // less than the right edge, so none lands exactly on the right edge.
            for (float x = startScaleDim1; x < startScaleDim1 + width; x += depth)
            {
                // The strict test stops the band index at Length - 2, because x never reaches
                // startScaleDim1 + width; colorSpectrumIndex + 1 therefore stays inside the array.
                if (colorItterator + colorStep < x)
                {
                    colorItterator += colorStep;
                    ++colorSpectrumIndex;
                }
                // Example: with colorStep 25 and x at startScaleDim1 + 30, the band start has
                // moved to startScaleDim1 + 25 and the index to 1. The percent is then 5 / 25 *
                // 100 = 20, which is passed to CalculateGradient between spectrum colors 1 and 2.
                double gradientPercent = ((double)(x - colorItterator) / (double)colorStep) * 100.0F;

                colorStart = ColorSpectrumArray[colorSpectrumIndex];
                colorEnd = ColorSpectrumArray[colorSpectrumIndex + 1];

                pt[0] = new PointFloat(x, yTarget);
                pt[1] = new PointFloat(x, yTarget - scaleDimDepth);

                // A fresh style per line carries the computed color plus the wireframe's
                // anti-aliasing, pattern, width and pattern scale; it is disposed once
                // AddConnectedLineStrip has returned its item.
                var lineStyle = new LineStyle(null);
                lineStyle.m_colorLine = colorStart.CalculateGradient(colorEnd, gradientPercent);
                lineStyle.m_enumAntiAliasing = lineStyleWireframe.m_enumAntiAliasing;
                lineStyle.m_antiAliasingMode = lineStyleWireframe.m_antiAliasingMode;
                lineStyle.m_enumPattern = lineStyleWireframe.m_enumPattern;
                lineStyle.m_dWidth = lineStyleWireframe.m_dWidth;
                lineStyle.m_iPatternScale = lineStyleWireframe.m_iPatternScale;

                batchLinesList.Add(dsvhe.AddConnectedLineStrip(pt, true, lineStyle, false));
                lineStyle.Dispose();
            }
            // Horizontal rows step from yTarget by yDepth while they stay inside the height. Each
            // row is cut into depth-long segments so that every segment gets its own color, and
            // band tracking restarts for every row.
            for (float yIt = yTarget; yTarget - scaleDimDepth < yIt; yIt -= yDepth)
            {
                colorItterator = startScaleDim1;
                colorSpectrumIndex = 0;
                for (float xIt = startScaleDim1; xIt < startScaleDim1 + width; xIt += depth)
                {
                    // The last segment is pulled back so that it ends exactly at startScaleDim1 +
                    // width, and the following increment ends the loop. Example: with width 100
                    // and depth 30, segments start at 0, 30 and 60, and then at 70 instead of 90.
                    if((startScaleDim1 + width) < (xIt + depth))
                    {
                        xIt = startScaleDim1 + width - depth;
                        
                    }
                    if (colorItterator + colorStep < xIt)
                    {
                        colorItterator += colorStep;
                        ++colorSpectrumIndex;
                    }
                    double gradientPercent = ((double)(xIt - colorItterator) / (double)colorStep) * 100.0F;
                    colorStart = ColorSpectrumArray[colorSpectrumIndex];
                    colorEnd = ColorSpectrumArray[colorSpectrumIndex + 1];

                    pt[0] = new PointFloat(xIt, yIt);
                    pt[1] = new PointFloat(xIt + depth, yIt);
                    var lineStyle = new LineStyle(null);
                    lineStyle.m_colorLine = colorStart.CalculateGradient(colorEnd, gradientPercent);
                    lineStyle.m_enumAntiAliasing = lineStyleWireframe.m_enumAntiAliasing;
                    lineStyle.m_antiAliasingMode = lineStyleWireframe.m_antiAliasingMode;
                    lineStyle.m_enumPattern = lineStyleWireframe.m_enumPattern;
                    lineStyle.m_dWidth = lineStyleWireframe.m_dWidth;
                    lineStyle.m_iPatternScale = lineStyleWireframe.m_iPatternScale;

                    batchLinesList.Add(dsvhe.AddConnectedLineStrip(pt, true, lineStyle, false));
                    lineStyle.Dispose();
                }
            }

            return batchLinesList;
        }

        /// <summary>
        /// Parameters mean the same as in _DrawSurfaceWireframeColoredByXValue: scaleDimDepth is
        /// the height, depth the horizontal spacing and yDepth the vertical spacing. With gradient
        /// set, vertical lines are cut into yDepth segments, and segments and horizontal rows are
        /// shaded by their index between two neighbouring palette colors; without it every line
        /// gets one color.
        /// </summary>
        List<IDrawItem> _DrawSurfaceWireframeOrDotsColoredByY(float startScaleDim1, float startScaleDim2, float width, float scaleDimDepth, float depth, float yDepth, SurfaceWireframeType3D surfaceWireframeType, List<PaletteStep> paletteSteps, int stepIndex, LineStyle lineStyleWireframe, bool gradient, bool requireUpdate)
        {
            List<IDrawItem> batchLinesList = new List<IDrawItem>();            

            // stepIndex must index paletteSteps. The neighbouring color is the previous step, or
            // the same color at index 0, which gives a flat shade.
            ColorRD colorStart = paletteSteps[stepIndex].m_color;
            ColorRD colorEnd = ((1 <= stepIndex)) ? paletteSteps[stepIndex - 1].m_color : (colorStart);

            double gradientPercent = 0.0;
            // The number of vertical steps across the height, used to turn a segment index into a
            // percentage. Example: a height of 40 with yDepth 10 gives 4, so segments 0 to 3 get
            // 0, 25, 50 and 75 percent.
            double xStepPercent = scaleDimDepth / yDepth;

            // Plain Wireframe ignores the incoming gradient flag, so every line uses the style's
            // color.
            if (surfaceWireframeType == SurfaceWireframeType3D.Wireframe)
            {
                gradient = false;
                colorStart = lineStyleWireframe.m_colorLine;
            }
            else if (surfaceWireframeType == SurfaceWireframeType3D.WireframePalettedByY ||
                    surfaceWireframeType == SurfaceWireframeType3D.WireframePalettedByValue)
            {
                // Paletted types write the step color into the passed style, which is the caller's
                // private copy, so that non-gradient lines also take the palette color.
                lineStyleWireframe.m_colorLine = colorStart;
                // requireUpdate swaps the two colors, which reverses the direction of the shading.
                if(requireUpdate)
                {
                    var tempColor = colorStart;
                    colorStart = colorEnd;
                    colorEnd = tempColor;
                }
            }

            //preallocate, so that less GC pressure at running time
            PointFloat[] pt = new PointFloat[2];

            // Shifts the start by one unit, the same offset that yTarget applies in the spectrum
            // builder.
            startScaleDim2--;

            // yDepth may be clamped during the vertical pass, so the original spacing is kept here
            // to restore it for the horizontal rows.
            float originalScaleToDraw = yDepth;

            //vertical lines
            for (float i = startScaleDim1; i < startScaleDim1 + width; i += depth)
            {                
                if (gradient)
                {
                    gradientPercent = 0.0;

                    // A spacing larger than the height is reduced to the height, so a column still
                    // gets one full segment.
                    if (scaleDimDepth < yDepth)
                    {
                        yDepth = scaleDimDepth;
                    }

                    bool limit = true;
                    for (float j = startScaleDim2; startScaleDim2 - scaleDimDepth < j && limit; j -= yDepth)
                    {
                        // When the next step would pass the top edge, the segment is moved so that
                        // it ends exactly at startScaleDim2 - scaleDimDepth, and limit stops the
                        // loop after it. Example: with height 25 and yDepth 10, segments cover 0
                        // to 10, 10 to 20 and then 15 to 25 units from the start, so the last
                        // overlaps the previous one.
                        if (j - yDepth < startScaleDim2 - scaleDimDepth)
                        {
                            j = startScaleDim2 - scaleDimDepth + yDepth;
                            limit = false;
                        }

                        // The percent grows with the segment index rather than with the exact
                        // position, so a clamped last segment still gets the next index's percent.
                        var gradientPercent2 = 100.0 * gradientPercent / xStepPercent;

                        pt[0] = new PointFloat(i, j);
                        pt[1] = new PointFloat(i, j - yDepth);

                        var lineStyle = new LineStyle(null);
                        // colorEnd is the base of CalculateGradient and colorStart its target, and
                        // the percent rises with each segment away from the start.
                        lineStyle.m_colorLine = colorEnd.CalculateGradient(colorStart, gradientPercent2);
                        lineStyle.m_enumAntiAliasing = lineStyleWireframe.m_enumAntiAliasing;
                        lineStyle.m_antiAliasingMode = lineStyleWireframe.m_antiAliasingMode;
                        lineStyle.m_enumPattern = lineStyleWireframe.m_enumPattern;
                        lineStyle.m_dWidth = lineStyleWireframe.m_dWidth;
                        lineStyle.m_iPatternScale = lineStyleWireframe.m_iPatternScale;

                        batchLinesList.Add(dsvhe.AddConnectedLineStrip(pt, true, lineStyle, false));
                        gradientPercent++;
                        lineStyle.Dispose();
                       
                    }
                }
                else
                {
                    // Without gradient, each column is a single full-height line in the wireframe
                    // style.
                    pt[0] = new PointFloat(i, startScaleDim2);
                    pt[1] = new PointFloat(i, startScaleDim2 - scaleDimDepth);
                    
                    batchLinesList.Add(dsvhe.AddConnectedLineStrip(pt, true, lineStyleWireframe, false));
                   
                }
                
            }


            // Row shading restarts at index 0, and the rows use the unclamped spacing.
            gradientPercent = 0.0;
            yDepth = originalScaleToDraw;

            //horisontal lines
            for (float i = startScaleDim2; startScaleDim2 - scaleDimDepth < i; i -= yDepth)
            {
                // A fresh style per row copies the wireframe's settings; only its color depends on
                // gradient.
                var lineStyle = new LineStyle(null);
                lineStyle.m_enumAntiAliasing = lineStyleWireframe.m_enumAntiAliasing;
                lineStyle.m_antiAliasingMode = lineStyleWireframe.m_antiAliasingMode;
                lineStyle.m_enumPattern = lineStyleWireframe.m_enumPattern;
                lineStyle.m_dWidth = lineStyleWireframe.m_dWidth;
                lineStyle.m_iPatternScale = lineStyleWireframe.m_iPatternScale;

                pt[0] = new PointFloat(startScaleDim1, i);
                pt[1] = new PointFloat(startScaleDim1 + width, i);
                
                if (gradient)
                {
                    var gradientPercent2 = 100.0 * gradientPercent / xStepPercent;
                    lineStyle.m_colorLine = colorEnd.CalculateGradient(colorStart, gradientPercent2);
                    batchLinesList.Add(dsvhe.AddConnectedLineStrip(pt, true, lineStyle, false));
                    gradientPercent++;
                }
                else
                {                    
                    lineStyle.m_colorLine = lineStyleWireframe.m_colorLine;
                    batchLinesList.Add(dsvhe.AddConnectedLineStrip(pt, true, lineStyle, false));
                }
                lineStyle.Dispose();
            }

            return batchLinesList;
        }

        /// <summary>
        /// With FromSurfacePoints, the rectangle is split into ColorSpectrumArray.Length - 1 equal
        /// slices, each filled as a gradient between two neighbouring spectrum colors. Any other
        /// style fills the whole rectangle once with fill2DotFill as given. Example: a width of 100
        /// with five colors gives four slices of 25 units.
        /// </summary>
        private void _DrawSurfaceFill(SurfaceFillStyle surfaceFillStyle, RectangleRD rect2DotFill, Fill fill2DotFill, RectangleRD rectanglePalettePolygon)
        {
            if (surfaceFillStyle == SurfaceFillStyle.FromSurfacePoints)
            {

                float FillSize = rect2DotFill.Width / (float)(ColorSpectrumArray.Length - 1);
                float itVal = rect2DotFill.X;
                for (int i = 0; i < ColorSpectrumArray.Length - 1; ++i)
                {

                    var fillRect = new RectangleRD(itVal, rect2DotFill.Y, FillSize, rect2DotFill.Height);

                    // The passed fill is modified in place and keeps the last pair of spectrum
                    // colors after the loop.
                    fill2DotFill.m_colorStart = ColorSpectrumArray[i];
                    fill2DotFill.m_colorEnd = ColorSpectrumArray[i + 1];

                    _Fill_SimpleWay(fillRect, fill2DotFill, true);


                    itVal += FillSize;
                }
            }
            else
            {
                _Fill_SimpleWay(rect2DotFill, fill2DotFill, true);
            }
        }

        /// <summary>
        /// Lays out the legend entry of a surface-type series: title lines, the title rectangle
        /// stored on the series, the value scale, unit text and the checkbox. Text is queued into
        /// texts and batchTextToDraw, while the checkbox is drawn directly; nothing happens when
        /// visible is false.
        /// </summary>
        private void _DrawLegendBoxSurfaces(int x, int y, object serie, SharedFont font, int scaleSizeDim1, bool gradient, int checkBoxX, int checkBoxY, bool flag, bool visible, double angle, ColorRD gradientColor, SurfaceFillStyle surfaceFillStyle, BorderedFilledTitle titleSerie, ValueRangePalette palette, string strUnit, int scaleDim1, int textSizeDim2, ref PointInt offsetValue, ref PointInt editLegendSize, ref PointInt heightAddition, List<Text> texts, List<BatchTextDrawItem> batchTextToDraw, LegendBoxBase legend)
        {
            if (!visible)
            {
                return;
            }
            // vs supplies the scale visibility, the title position and the scale size used below.
            var vs = _ExtractLegendBoxSurfaces(legend);
            // A title without newlines gives one line, and an empty title still yields one empty
            // line.
            string[] titleval = titleSerie.m_strTitleText.Split('\n');
            var fontUnit = legend.m_fontUnits;
            // The height of a fixed sample string in the legend font. It later offsets the unit
            // text by half a line, and it is set to zero below when the series palette is
            // inactive.
            int stepOfFontToDraw = (int)dsvcm(@"NO[]", legend.m_fontLegend).Height;
            // Every title line uses the height of the first line as its line step.
            int fontSizeDimTitle = (int)dsvcm(titleval[0], font).Height;
            // itBegin shifts a title with fewer lines than textSizeDim2 so that it ends where a
            // textSizeDim2-line title would. Example: textSizeDim2 3 with a two-line title gives
            // itBegin 1, so the first line sits one line step down.
            int itBegin = textSizeDim2 - titleval.Length;
            // With m_bUseSeriesTitlesColors set, TryGenerateSeriesColor is called with the series
            // and the legend font color.
            ColorRD fontColor = legend.m_bUseSeriesTitlesColors ? this.TryGenerateSeriesColor(serie, legend.m_fontColor) : legend.m_fontColor;

            if (serie is IntensitySeriesBase)
            {
                if ((serie as IntensitySeriesBase).m_palette.IsActive() == false)
                {
                    stepOfFontToDraw = 0;
                }
            }
            else if (serie is SurfaceSeries3DBase)
            {
                if ((serie as SurfaceSeries3DBase).m_palette.IsActive() == false)
                {
                    stepOfFontToDraw = 0;
                }
            }
            else if (serie is PointLineSeriesPolar)
            {
                if ((serie as PointLineSeriesPolar).m_palette.IsActive() == false)
                {
                    stepOfFontToDraw = 0;
                }
            }

            int iDrawX = 0;
            int iDrawY = 0;
            int serieWidth = 0;
            int serieHeight = 0;

            // Horizontal titles are used when the scale is hidden or the title position is Top;
            // otherwise the title is rotated 90 degrees.
            if (vs.m_bVisible == false || (vs.m_bVisible == true && vs.m_surfaceScaleTitlePosition == SurfaceLegendBoxTitlePosition.Top))
            {
                iDrawX = x + offsetValue.X;
                iDrawY = y + itBegin * fontSizeDimTitle + offsetValue.Y;
                for (int i = 0; i < titleval.Length; ++i)
                {
                    string text = titleval[i];
                    RectangleRD fontRectangle = dsvcm(text, font);
                    RectangleRD rowRectangle = new RectangleRD(iDrawX, iDrawY, fontRectangle.Width, fontRectangle.Height);
                    // A line is laid out only if CheckLegendRowFits accepts it. The ref rectangle
                    // may come back narrower, and then the text is truncated to that width; lines
                    // that do not fit are skipped and add nothing to the title size.
                    if (CheckLegendRowFits(legend, ref rowRectangle, false) == true)
                    {
                        if (rowRectangle.Width < fontRectangle.Width)
                        {
                            TruncateLegendText(ref text, font, dsvcm, ref rowRectangle, iDrawX);
                        }
                        texts.Add(new Text(text, RectangleRD.Empty, false));
                        // The draw item is created right after its Text entry so that it can take
                        // that entry's m_id by reference.
                        batchTextToDraw.Add(new BatchTextDrawItem(vs, null, text, new PointFloat(x + offsetValue.X, y + (i + itBegin) * fontSizeDimTitle + offsetValue.Y), font, fontColor, Alignment.Leftside, Alignment.Leftside, 0.0, ref texts[texts.Count - 1].m_id));
                        // The title height grows by one line step for each placed line, and the
                        // width tracks the widest line after truncation.
                        serieHeight += fontSizeDimTitle;
                        int textWidth = (int)dsvcm(text, font).Width;
                        if (serieWidth < textWidth)
                        {
                            serieWidth = textWidth;
                        }
                    }
                }
            }
            else
            {
                // When the legend's scale is shorter than scaleSizeDim1, the checkbox moves down
                // by the difference.
                if (vs.m_iScaleSizeDim1 < scaleSizeDim1)
                {
                    checkBoxY = checkBoxY + (scaleSizeDim1 - vs.m_iScaleSizeDim1);
                }
                // Rotated lines are placed side by side, one line step apart in x and shifted back
                // by half a step. After the loop, iDrawY is moved back by the longest line so that
                // the title rectangle extends from y in the direction the rotated text runs.
                iDrawX = x + (itBegin * fontSizeDimTitle) + offsetValue.X - (fontSizeDimTitle / 2);
                iDrawY = y + offsetValue.Y;

                for (int i = 0; i < titleval.Length; ++i)
                {
                    string text = titleval[i];
                    texts.Add(new Text(text, RectangleRD.Empty, false));
                    batchTextToDraw.Add(new BatchTextDrawItem(vs, null, text, new PointFloat(x + (i + itBegin) * fontSizeDimTitle + offsetValue.X - fontSizeDimTitle / 2, y + offsetValue.Y), font, fontColor, Alignment.Leftside, Alignment.Bottom, 90.0, ref texts[texts.Count - 1].m_id));
                    RectangleRD fontRectangle = dsvcm(text, font);
                    // For rotated text, the measured height adds to the width and the longest
                    // measured width becomes the height.
                    serieWidth = serieWidth + (int)fontRectangle.Height;
                    int fontRectangleWidth = (int)fontRectangle.Width;
                    if (serieHeight < fontRectangleWidth)
                    {
                        serieHeight = fontRectangleWidth;
                    }
                }
                iDrawY = iDrawY - serieHeight;
            }

            // The title rectangle is stored in m_legendBoxHotSpots for the three series families
            // tested here; other objects get none.
            if (serie is SeriesBaseXY)
            {
                (serie as SeriesBaseXY).m_legendBoxHotSpots.TitleRect = new RectangleRD(iDrawX, iDrawY, serieWidth, serieHeight);
            }
            else if (serie is SeriesBase3D)
            {
                ((SeriesBase3D)serie).m_legendBoxHotSpots.TitleRect = new RectangleRD(iDrawX, iDrawY, serieWidth, serieHeight);
            }
            else if (serie is PointLineSeriesPolar)
            {
                (serie as PointLineSeriesPolar).m_legendBoxHotSpots.TitleRect = new RectangleRD(iDrawX, iDrawY, serieWidth, serieHeight);
            }

            if (!(vs == null) && vs.m_bVisible == true)
            {
                // The scale and the unit text are laid out only while the legend's scale is
                // visible.
                _DrawLegendBoxSurfacesScale(x, y, scaleDim1, serie, gradient, angle, gradientColor, surfaceFillStyle, palette, legend, editLegendSize, texts, batchTextToDraw);

                if (!string.IsNullOrEmpty(strUnit))
                {
                    string[] strings = strUnit.Split('\n');
                    RectangleRD unitTextMeasurement = dsvcm(strings[0], fontUnit);
                    int unitTextHeight = (int)unitTextMeasurement.Height;
                    int drawX = heightAddition.X;
                    // Unit lines start past the scale, at heightAddition plus scaleDim1 plus half
                    // the sample-string height (zero for an inactive palette), and advance by the
                    // first line's height for each line.
                    int drawY = heightAddition.Y + scaleDim1 + stepOfFontToDraw / 2;
                    for (int i = 0; i < strings.Length; ++i)
                    {
                        string text = strings[i];
                        texts.Add(new Text(text, RectangleRD.Empty, false));

                        var textToDraw = new BatchTextDrawItem(vs, null, text, new PointFloat(x + drawX, y + drawY), fontUnit, legend.m_unitsColor, Alignment.Leftside, Alignment.Leftside, 0.0, ref texts[texts.Count - 1].m_id);
                        textToDraw.m_rectFTextMeasured = dsvcm(text, fontUnit);
                        batchTextToDraw.Add(textToDraw);

                        drawY = drawY + unitTextHeight;
                    }
                }
            }

            // The checkbox comes last, at a checkBoxY that may have been shifted for a rotated
            // title.
            if (legend.m_bShowCheckboxes)
            {
                _DrawLegendBoxSeriesXY(serie, checkBoxX, checkBoxY, scaleDim1, legend);
            }
        }

        /// <summary>
        /// A formatted variant of _DrawLegendBoxSurfaces: scale values go through valueFormat, and
        /// title lines are placed without fitting or truncation. The title color switches to the
        /// legend highlight color when the series is in the IdleOver state and title-hover
        /// highlighting is enabled, or when it reports IsHighlighted.
        /// </summary>
        private void _DrawLegendBoxSurfacesWithFormat(int x, int y, int checkBoxX, int checkBoxY, object serie, SharedFont font, bool flag, bool visible, double angle, ColorRD gradientColor, SurfaceFillStyle surfaceFillStyle, BorderedFilledTitle titleSerie, ValueRangePalette palette, string valueFormat, string strUnit, int scaleDim1, int textSizeDim2, ref PointInt offsetValue, ref PointInt editLegendSize, ref PointInt heightAddition, List<Text> texts, List<BatchTextDrawItem> batchTextToDraw, LegendBoxBase legend)
        {
            if (!visible)
            {
                return;
            }
            var vs = _ExtractLegendBoxSurfaces(legend);
            string[] titleval = titleSerie.m_strTitleText.Split('\n');
            var fontUnit = legend.m_fontUnits;
            // The line step here comes from the title's own font, while the lines themselves are
            // drawn in font.
            int fontSizeDimTitle = (int)dsvcm(titleval[0], titleSerie.m_fontTitle).Height;
            int itBegin = textSizeDim2 - titleval.Length;
            ColorRD fontColor = legend.m_bUseSeriesTitlesColors ? this.TryGenerateSeriesColor(serie, legend.m_fontColor) : legend.m_fontColor;

            if (serie is IntensitySeriesBase)
            {
                var serieTmp = (IntensitySeriesBase)serie;
                if ((serieTmp.m_interactionState == UserInteractiveObject.InteractionState.IdleOver && legend.m_bHighlightSeriesWhenMouseOverTitle) || serieTmp.IsHighlighted())
                {
                    fontColor = legend.m_highlightColor;
                }
            }
            else if (serie is SurfaceSeries3DBase)
            {
                var serieTmp = (SurfaceSeries3DBase)serie;
                if ((serieTmp.m_interactionState == UserInteractiveObject.InteractionState.IdleOver && legend.m_bHighlightSeriesWhenMouseOverTitle) || serieTmp.IsHighlighted())
                {
                    fontColor = legend.m_highlightColor;
                }
            }
            else if (serie is PointLineSeriesPolar)
            {
                var serieTmp = (PointLineSeriesPolar)serie;
                if ((serieTmp.m_interactionState == UserInteractiveObject.InteractionState.IdleOver && legend.m_bHighlightSeriesWhenMouseOverTitle) || serieTmp.IsHighlighted())
                {
                    fontColor = legend.m_highlightColor;
                }
            }

            int iDrawY = 0;
            int serieWidth = 0;
            int serieHeight = 0;

            // The title layout depends only on the title position; the scale's visibility is not
            // considered here.
            if (vs.m_surfaceScaleTitlePosition == SurfaceLegendBoxTitlePosition.Top)
            {
                iDrawY = y + itBegin * fontSizeDimTitle + offsetValue.Y;
                for (int i = 0; i < titleval.Length; ++i)
                {
                    string text = titleval[i];
                    texts.Add(new Text(text, RectangleRD.Empty, false));
                    var textToDraw = new BatchTextDrawItem(vs, null, text, new PointFloat(x + offsetValue.X, y + (i + itBegin) * fontSizeDimTitle + offsetValue.Y), font, fontColor, Alignment.Leftside, Alignment.Leftside, 0.0, ref texts[texts.Count - 1].m_id);
                    // The measured rectangle is stored on the item and reused for the width.
                    textToDraw.m_rectFTextMeasured = dsvcm(text, font);
                    batchTextToDraw.Add(textToDraw);
                    serieHeight += fontSizeDimTitle;
                    int textWidth = (int)textToDraw.m_rectFTextMeasured.Width;
                    if (serieWidth < textWidth)
                    {
                        serieWidth = textWidth;
                    }
                }
            }
            else
            {
                iDrawY = y + offsetValue.Y;
                for (int i = 0; i < titleval.Length; ++i)
                {
                    string text = titleval[i];
                    texts.Add(new Text(text, RectangleRD.Empty, false));
                    // Rotated lines sit one line step apart in x, with no half-step shift.
                    batchTextToDraw.Add(new BatchTextDrawItem(vs, null, text, new PointFloat(x + (i + itBegin) * fontSizeDimTitle + offsetValue.X, y + offsetValue.Y), font, fontColor, Alignment.Leftside, Alignment.Bottom, 90.0, ref texts[texts.Count - 1].m_id));
                    RectangleRD fontRectangle = dsvcm(text, font);
                    serieWidth += (int)fontRectangle.Height;
                    int fontRectangleWidth = (int)fontRectangle.Width;
                    if (serieHeight < fontRectangleWidth)
                    {
                        serieHeight = fontRectangleWidth;
                    }
                }
                iDrawY -= serieHeight;
            }

            if (vs != null && vs.m_bVisible == true)
            {
                _DrawLegendBoxSurfacesScaleWithFormat(x, y, scaleDim1, serie, angle, gradientColor, surfaceFillStyle, valueFormat, palette, legend, editLegendSize, texts, batchTextToDraw);

                if (!string.IsNullOrEmpty(strUnit))
                {
                    // Unit lines are queued last line first, starting at heightAddition and moving
                    // back one first-line height each time, so the first line ends up farthest
                    // from the start. For two lines a and b, b is placed at heightAddition.Y and a
                    // one line before it.
                    string[] strings = strUnit.Split('\n');
                    int drawX = heightAddition.X;
                    int drawY = heightAddition.Y;
                    int unitTextHeight = (int)dsvcm(strings[0], fontUnit).Height;
                    for (int i = 0; i < strings.Length; ++i)
                    {
                        string text = strings[strings.Length - i - 1];
                        texts.Add(new Text(text, RectangleRD.Empty, false));

                        var textToDraw = new BatchTextDrawItem(vs, null, text, new PointFloat(x + drawX, y + drawY), fontUnit, legend.m_unitsColor, Alignment.Leftside, Alignment.Leftside, 0.0, ref texts[texts.Count - 1].m_id);
                        textToDraw.m_rectFTextMeasured = dsvcm(text, fontUnit);
                        batchTextToDraw.Add(textToDraw);

                        drawY -= unitTextHeight;
                    }
                }
            }

            // Called without a test; _DrawLegendBoxSeriesXY itself does nothing unless the legend
            // shows checkboxes.
            _DrawLegendBoxSeriesXY(serie, checkBoxX, checkBoxY, scaleDim1, legend);
        }

        #endregion
#pragma warning restore
    }
}
