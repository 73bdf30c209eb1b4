/*
 * Renders the palette-based parts of a chart legend. These are colour-scale bars split into
 * palette steps, with contour separator strips, value labels and a border, plus per-series check
 * boxes, series names and small wireframe overlays. cslrq is the main path: it sizes each step
 * cell from the palette values, fills it through cslrp and overlays wireframe through cslrr. Text
 * is not drawn directly but queued as BatchTextDrawItem entries. Label placement is shared through
 * two caller-owned lists, measuredTexts and textItems: cslrq and cslrv append to them, and cslrs
 * scans them for overlaps. Every clip rectangle set on m_rd here is restored to the previous one
 * after drawing.
 */
using System;
using System.Collections.Generic;
using System.Drawing.Drawing2D;
using System.Linq;

using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using Arction.RenderingDefinitions;
using Arction.RenderingEngine;
using MediaColor = System.Windows.Media.Color;

namespace Arction.Wpf.ChartingMVVM
{
    public sealed partial class LightningChart : IWeakEventListener, IChartNode, IChartNodeInt
    {
        /// <summary>
        /// Draws series gradient surface.
        /// </summary>
        private void cslro(
            SurfaceFillStyle fillStyle,
            RectangleRD bounds,
            Fill fill,
            RectangleRD clipRect)
        {
            // With FromSurfacePoints the bounds are cut into ColorSpectrumArray.Length - 1 equal
            // bands laid left to right, each a gradient between two neighbouring spectrum colours,
            // so the strip runs through the whole spectrum; e.g. 5 colours over 200 px give four
            // 50 px bands. Any other style draws the given fill once over the full bounds.
            if (fillStyle == SurfaceFillStyle.FromSurfacePoints)
            {
                float gradientWidth = bounds.Width / (ColorSpectrumArray.Length - 1);
                float left = bounds.X;
                for (var i = 0; i < ColorSpectrumArray.Length - 1; i++)
                {
                    RectangleRD r1 = new RectangleRD(left, bounds.Y, gradientWidth, bounds.Height);
                    // The single fill object is reused: its colour pair is overwritten for each
                    // band, and csmdh draws the band before the next pass changes it.
                    fill.xmhzk = ColorSpectrumArray[i];
                    fill.xmhzo = ColorSpectrumArray[i + 1];
                    csmdh(r1, fill, true, clipRect);
                    // left advances in float, so neighbouring bands meet without rounding gaps.
                    left += gradientWidth;
                }
            }
            else
            {
                csmdh(bounds, fill, true, clipRect);
            }

        }


        /// <summary>
        /// Vertical counterpart of cslro, used by cslrq for each legend step cell. Bands are
        /// stacked top to bottom with height bounds.Height / (ColorSpectrumArray.Length - 1). The
        /// colour pair is assigned in the opposite order to cslro: index i + 1 goes to xmhzk and i
        /// goes to xmhzo.
        /// </summary>
        private void cslrp(
            SurfaceFillStyle fillStyle,
            RectangleRD bounds,
            Fill fill,
            RectangleRD clipRect)
        {
            if (fillStyle == SurfaceFillStyle.FromSurfacePoints)
            {
                float gradientHeight = bounds.Height / (ColorSpectrumArray.Length - 1);
                float top = bounds.Y;
                for (var i = 0; i < ColorSpectrumArray.Length - 1; i++)
                {
                    RectangleRD r1 = new RectangleRD(bounds.X, top, bounds.Width, gradientHeight);
                    fill.xmhzk = ColorSpectrumArray[i + 1];
                    fill.xmhzo = ColorSpectrumArray[i];
                    csmdh(r1, fill, true, clipRect);
                    top += gradientHeight;
                }
            }
            else
            {
                // For non-spectrum styles the fill prepared by the caller (in cslrq, the fill from
                // cslyw) covers the whole cell.
                csmdh(bounds, fill, true, clipRect);
            }
        }


        /// <summary>
        /// Draws legendbox surfaces.
        /// </summary>
        private void cslrq(
            int x,
            int y,
            int scaleOffsetY,
            object series,
            double contourLineWidth,
            ColorRD baseColor,
            SurfaceFillStyle fillStyle,
            ValueRangePalette palette,
            Views.LegendBoxBase legendBox,
            PointInt origin,
            List<ryebv> measuredTexts,
            List<BatchTextDrawItem> textItems)
        {
            // Scale geometry comes from the object returned by cslrn: border width, bar length
            // (m_iScaleSizeDim1), bar height (m_iScaleSizeDim2) and grid size. Cells start inside
            // the border, at x, y plus origin plus border width.
            var surfaces = cslrn(legendBox);
            float lineWidth = (float)contourLineWidth;
            float borderWidth = surfaces.m_iScaleBorderWidth;
            float scaleWidth = surfaces.m_iScaleSizeDim1;
            float h = surfaces.m_iScaleSizeDim2;
            float offsetX = origin.X + borderWidth;
            float offsetY = origin.Y + borderWidth;
            ColorRD softEdgeColor = legendBox.xmicl;
            SharedFont font = legendBox.m_fontValueText;
            var gridSize = surfaces.m_sizeGrid;
            float left = x + offsetX;
            float top = y + offsetY;

            // Separators take bar length only when the series draws contour lines. For these four
            // series types a None contour setting forces width 0, and other types keep
            // contourLineWidth. The width is then rounded to whole pixels, so 2.6 becomes 3.
            if (series is Series3D.WaterfallSeries3D)
                lineWidth = (float)((series as Series3D.WaterfallSeries3D).m_contourLineStyle == ContourLineTypeWaterfall.None ? 0.0 : contourLineWidth);
            else if (series is Series3D.SurfaceGridSeries3D)
                lineWidth = (float)((series as Series3D.SurfaceGridSeries3D).m_contourLineType == ContourLineType3D.None ? 0.0 : contourLineWidth);
            else if (series is Series3D.SurfaceMeshSeries3D)
                lineWidth = (float)((series as Series3D.SurfaceMeshSeries3D).m_contourLineType == ContourLineType3D.None ? 0.0 : contourLineWidth);
            else if (series is SeriesXY.IntensitySeriesBase)
                lineWidth = (float)((series as SeriesXY.IntensitySeriesBase).m_contourLineType == ContourLineTypeXY.None ? 0.0 : contourLineWidth);
            //round contour line thickness
            lineWidth = (int)(lineWidth + 0.5f);
            // xmicd and xmice are rebuilt by kjwon whenever either is missing or its count differs
            // from m_listSteps, so the bottom-up list read next matches the current steps.
            var count = palette.m_listSteps != null ? palette.m_listSteps.Count : 0;
            if (palette.xmicd == null || palette.xmicd.Count != count || palette.xmice == null || palette.xmice.Count != count)
                palette.kjwon();
            var listStepsBottomUp = palette.xmice;
            var stepCount = listStepsBottomUp.Count;
            if (stepCount < 1)
                return;

            var valueRange = 1.0;
            double availableWidth = surfaces.m_iScaleSizeDim1;
            var stepRange = 1.0;

            // With steps present, the length left for cells is the scale length minus one
            // separator per step. valueRange spans from the palette minimum to the last step's
            // maximum, and the first cell uses the first step's distance from the minimum.
            if (palette.m_listSteps != null && palette.m_listSteps.Count > 0)
            {
                valueRange = listStepsBottomUp[stepCount - 1].m_dMaxValue - palette.m_dMinValue;
                availableWidth -= stepCount * lineWidth;
                stepRange = Math.Abs(listStepsBottomUp[0].m_dMaxValue - palette.m_dMinValue);
            }

            var text = "";
            var textRect = RectangleRD.Empty;

            // If separators consume the whole scale (e.g. 10 steps of 3 px in a 30 px scale), no
            // room is left and nothing is drawn.
            if (availableWidth <= 0)
                return;

            // Cell widths are proportional to value spans and truncated to whole pixels, with the
            // dropped fractions carried in remainder. The loop below adds a pixel whenever the
            // carry reaches 1, so the cells add up to availableWidth. Example: availableWidth 90,
            // minimum 0 and step maxima 10, 30, 40 give 22.5 → 22 (carry 0.5), 45 → 45 (carry
            // 0.5), then 22.5 → 22 with the carry reaching 1.0 → 23, totalling 90.
            var remainder = availableWidth * stepRange / valueRange;
            var stepWidth = (float)(int)remainder;
            remainder -= stepWidth;
            var stepRect = new RectangleRD(left, top, stepWidth, h);
            // Fill for step 0; it is disposed and rebuilt for each later step and disposed once
            // more at the end.
            Fill fill = cslyw(fillStyle, palette, listStepsBottomUp, baseColor, 0, true, false);
            var gridWidth = (float)gridSize.Width;
            var gridHeight = (float)gridSize.Height;

            var rect = stepRect;
            // csmgn receives rect by ref and its result decides whether the cell is drawn at all.
            // The adjusted rect serves as the clip for both the fill and the wireframe overlay, so
            // neither spills outside the cell.
            if (csmgn(legendBox, ref rect, false))
            {
                cslrp(fillStyle, stepRect, fill, rect);
                var rect2 = m_rd.GetClipRect();
                m_rd.SetClipRect(rect);
                cslrr(series, left, top, gridWidth, gridHeight, stepWidth, h, listStepsBottomUp, 0);
                m_rd.SetClipRect(rect2);
            }

            // The separator after the first cell is a solid strip lineWidth pixels wide at the
            // cell's right edge, coloured by cslsg for step 0. It reuses the step fill switched to
            // solid, which works because that fill is replaced before the next cell is drawn.
            if (lineWidth > 0f)
            {
                stepRect = new RectangleRD((float)(int)(left + stepWidth), (float)(int)top, lineWidth, h);
                fill.xmhzk = cslsg(series, listStepsBottomUp, 0);
                fill.m_enumGradientFillType = GradientFill.Solid;
                fill.m_enumStyle = RectFillStyle.ColorOnly;
                var rect2 = new RectangleRD(stepRect.X, stepRect.Y, stepRect.Width, stepRect.Height);
                if (csmgn(legendBox, ref rect2, false))
                    csmdh(stepRect, fill, true, rect2);
            }

            // Labels sit below the bar, separated from it by twice the border width.
            var labelGap = surfaces.m_iScaleBorderWidth * 2;
            // Index -1 is passed to tatwq for the label at the bar's left end, centred on that
            // edge. When m_bShowMinValueLegendLabel is off the label is not added to
            // measuredTexts, so it blocks no later label.
            text = ryedj.tatwq(series, palette, -1);
            var labelX = 0f;
            var labelY = 0f;

            if (!string.IsNullOrEmpty(text))
            {
                textRect = this.rdxnq(text, font);
                labelX = x + offsetX - textRect.Width / 2f;
                labelY = y + origin.Y + scaleOffsetY + h + labelGap;
                textRect.Location = new PointFloat((float)(int)labelX, (float)(int)labelY);
                if (palette.m_bShowMinValueLegendLabel)
                {
                    measuredTexts.Add(new ryebv(text, textRect, false));
                    // The queued item receives the lmaqf field of the entry just added, by ref;
                    // cslrs later reads lmaqf for overlap checks.
                    textItems.Add(new BatchTextDrawItem(surfaces, null, text, new PointFloat(labelX, labelY), font, softEdgeColor, Alignment.Near, Alignment.Near, 0.0, ref measuredTexts[measuredTexts.Count - 1].lmaqf));
                }
            }

            // offsetX now points just past the first cell and its separator; from here on x +
            // offsetX is the left edge of the current cell.
            offsetX += stepWidth + lineWidth;

            for (var i = 1; i < stepCount; i++)
            {
                // Each later step's span is its maximum minus the previous maximum, scaled and
                // truncated with the same carry as the first cell.
                stepRange = listStepsBottomUp[i].m_dMaxValue - listStepsBottomUp[i - 1].m_dMaxValue;
                var exactWidth = stepRange * availableWidth / valueRange;
                stepWidth = (int)exactWidth;
                exactWidth -= stepWidth;
                remainder += exactWidth;
                if (1.0 <= remainder)
                {
                    stepWidth++;
                    remainder -= 1.0;
                }

                stepRect = new RectangleRD(x + offsetX, y + offsetY, stepWidth, h);
                // The previous step's fill is released before a new one is made for step i.
                if (fill != null)
                    fill.Dispose();
                fill = cslyw(fillStyle, palette, listStepsBottomUp, baseColor, i, true, false);
                rect = stepRect;
                if (csmgn(legendBox, ref rect, false))
                {
                    cslrp(fillStyle, stepRect, fill, rect);
                    var rect2 = m_rd.GetClipRect();
                    m_rd.SetClipRect(rect);
                    cslrr(series, x + offsetX, y + offsetY, gridWidth, gridHeight, stepWidth, h, listStepsBottomUp, i);
                    m_rd.SetClipRect(rect2);
                }

                // The label for boundary i - 1 is centred on the left edge of cell i, i.e. on the
                // separator between steps i - 1 and i. For intermediate cells it is queued only
                // when it overlaps no label already measured and step i - 1 allows its label.
                text = ryedj.tatwq(series, palette, i - 1);
                textRect = this.rdxnq(text, font);
                labelX = x + offsetX - textRect.Width / 2f;
                labelY = y + origin.Y + scaleOffsetY + h + labelGap;
                textRect.Location = new PointFloat((float)(int)labelX, (float)(int)labelY);
                if (i < stepCount - 1 && !cslrs(measuredTexts, textRect))
                {
                    if (listStepsBottomUp[i - 1].m_bShowLegendLabel)
                    {
                        measuredTexts.Add(new ryebv(text, textRect, false));
                        textItems.Add(new BatchTextDrawItem(surfaces, null, text, new PointFloat(labelX, labelY), font, softEdgeColor, Alignment.Near, Alignment.Near, 0.0, ref measuredTexts[measuredTexts.Count - 1].lmaqf));
                    }
                }
                else if (i == stepCount - 1)
                {
                    // For the last cell the boundary label must also leave room for the label at
                    // the bar's right end. That label's position is estimated by shifting this
                    // label's x by the cell width and separator. If the two would overlap, the
                    // boundary label is dropped in favour of the end label.
                    var lastText = ryedj.tatwq(series, palette, stepCount - 1);
                    var lastTextRect = this.rdxnq(lastText, font);
                    lastTextRect.Location = new PointFloat((float)(int)(labelX + stepWidth + lineWidth), (float)(int)labelY);
                    if (listStepsBottomUp[i - 1].m_bShowLegendLabel && !cslrs(measuredTexts, textRect))
                    {
                        if (!cslrs(new List<ryebv>
                        {
                            new ryebv(text, textRect, false)
                        }, lastTextRect))
                        {
                            measuredTexts.Add(new ryebv(text, textRect, false));
                            textItems.Add(new BatchTextDrawItem(surfaces, null, text, new PointFloat(labelX, labelY), font, softEdgeColor, Alignment.Near, Alignment.Near, 0.0, ref measuredTexts[measuredTexts.Count - 1].lmaqf));
                        }
                    }
                }

                // Separators between cells are drawn here for every cell but the last; the one
                // after the last cell is drawn after the loop.
                if (lineWidth > 0f && i < stepCount - 1)
                {
                    stepRect = new RectangleRD((float)(int)(x + offsetX + stepWidth), (float)(int)(y + offsetY), lineWidth, h);
                    fill.xmhzk = cslsg(series, listStepsBottomUp, i);
                    fill.m_enumStyle = RectFillStyle.ColorOnly;
                    fill.m_enumGradientFillType = GradientFill.Solid;
                    var rect2 = new RectangleRD(stepRect.X, stepRect.Y, stepRect.Width, stepRect.Height);
                    if (csmgn(legendBox, ref rect2, false))
                        csmdh(stepRect, fill, true, rect2);
                }

                offsetX += stepWidth + lineWidth;
            }

            if (lineWidth > 0f && 0 < stepCount)
            {
                // offsetX is now past the final separator slot, so subtracting lineWidth places
                // this strip right after the last cell, coloured for the last step.
                stepRect = new RectangleRD((float)(int)(x + offsetX - lineWidth), (float)(int)(y + offsetY), lineWidth, h);
                fill.xmhzk = cslsg(series, listStepsBottomUp, stepCount - 1);
                fill.m_enumStyle = RectFillStyle.ColorOnly;
                fill.m_enumGradientFillType = GradientFill.Solid;
                var rect2 = new RectangleRD(stepRect.X, stepRect.Y, stepRect.Width, stepRect.Height);
                if (csmgn(legendBox, ref rect2, false))
                    csmdh(stepRect, fill, true, rect2);
            }

            // The end label is queued whenever the last step allows it, centred on the bar's right
            // end; its measuredTexts entry starts with an empty rectangle.
            if (listStepsBottomUp[stepCount - 1].m_bShowLegendLabel)
            {
                text = ryedj.tatwq(series, palette, stepCount - 1);
                textRect = this.rdxnq(text, font);
                measuredTexts.Add(new ryebv(text, RectangleRD.Empty, false));
                var labelLeft = (int)(x + offsetX - textRect.Width / 2f);
                var labelTop = (int)(y + origin.Y + scaleOffsetY + h + labelGap);
                textItems.Add(new BatchTextDrawItem(surfaces, null, text, new PointFloat(labelLeft, labelTop), font, softEdgeColor, Alignment.Near, Alignment.Near, 0.0, ref measuredTexts[measuredTexts.Count - 1].lmaqf));
                // rect3 is the measured text size offset by the label position, used for the
                // overlap scan below.
                var rect3 = textRect;
                rect3.X += labelLeft;
                rect3.Y += labelTop;
                // Walks back over earlier queued items while they overlap the end label, removing
                // each, and stops at the first item that does not overlap. If the walk reaches
                // index 0, that item stays and the end label itself, by then at index 1, is
                // removed. The same index is removed from measuredTexts, so the two lists must
                // stay index-aligned.
                for (var j = textItems.Count - 2; 0 <= j; j--)
                {
                    var m_rectFTextMeasured = textItems[j].m_rectFTextMeasured;
                    if (!rect3.IntersectsWith(m_rectFTextMeasured))
                        break;
                    if (j == 0)
                    {
                        textItems.RemoveAt(j + 1);
                        measuredTexts.RemoveAt(j + 1);
                    }
                    else
                    {
                        textItems.RemoveAt(j);
                        measuredTexts.RemoveAt(j);
                    }
                }
            }

            //draw borders
            var borderLeft = left - borderWidth / 2f;
            // Border coordinates sit half a border width outside the cell area, so a stroke
            // borderWidth wide centred on them covers the border band. The right edge follows
            // offsetX, the accumulated end of the cells.
            var borderTop = top - borderWidth / 2f;
            var borderRight = x + offsetX + borderWidth / 2f;
            var borderBottom = top + h + borderWidth / 2f;
            // The clip covers the whole bar plus the full border width on every side.
            rect = new RectangleRD(left - borderWidth, top - borderWidth, scaleWidth + borderWidth * 2f, h + borderWidth * 2f);
            if (csmgn(legendBox, ref rect, false))
            {
                var rect2 = m_rd.GetClipRect();
                // The points form four pairs, one per side: top, right, bottom, left. The
                // horizontal sides extend half a border width past each end so the corners are
                // filled.
                PointFloat[] data =
                {
                    new PointFloat(borderLeft - borderWidth / 2f, borderTop), new PointFloat(borderRight + borderWidth / 2f, borderTop),
                    new PointFloat(borderRight, borderTop), new PointFloat(borderRight, borderBottom), new PointFloat(borderLeft - borderWidth / 2f, borderBottom),
                    new PointFloat(borderRight + borderWidth / 2f, borderBottom), new PointFloat(borderLeft, borderBottom), new PointFloat(borderLeft, borderTop)
                };
                // Solid, non-antialiased stroke of borderWidth in the colour from surfaces.xmidh.
                var drawData = m_rd.MakeLineDrawData(data, true, borderWidth, LinePattern.Solid, 1, LineAntialias.None, surfaces.xmidh.ToArgb(), LineJointMitering.Medium, true, false);
                m_rd.SetClipRect(rect);
                m_rd.DrawWithDrawData(drawData);
                DrawData.Dispose(drawData);
                m_rd.SetClipRect(rect2);
            }
            // Releases the fill of the last step drawn.
            if (fill != null)
                fill.Dispose();
        }


        /// <summary>
        /// Draws series on "surface chart" style legendbox.
        /// </summary>
        private void cslrr(
            object series,
            float left,
            float top,
            float gridWidth,
            float gridHeight,
            float width,
            float height,
            List<PaletteStep> steps,
            int stepIndex)
        {
            // Builds wireframe draw data for one legend cell according to the series type and
            // draws it in one call. Grid, mesh and intensity series go through cslry, and
            // waterfall series through cslrz. Intensity wireframe types are first converted with
            // ExtensionsClass.jdpch, and the gradient flag is true when the series palette type is
            // Gradient. Other series types, or a wireframe set to None, leave list null and draw
            // nothing.
            List<DrawData> list = null;

            if (series is Series3D.SurfaceGridSeries3D)
            {
                Series3D.SurfaceGridSeries3D surfaceGridSeries3D = series as Series3D.SurfaceGridSeries3D;
                if (surfaceGridSeries3D.m_wireframeType != SurfaceWireframeType3D.None)
                    list = cslry(left, top, width, height, gridWidth, gridHeight, surfaceGridSeries3D.m_lineStyleWireframe, surfaceGridSeries3D.m_wireframeType, steps, stepIndex, surfaceGridSeries3D.m_palette.m_type == PaletteType.Gradient);
            }
            else if (series is Series3D.SurfaceMeshSeries3D)
            {
                Series3D.SurfaceMeshSeries3D surfaceMeshSeries3D = series as Series3D.SurfaceMeshSeries3D;
                if (surfaceMeshSeries3D.m_wireframeType != SurfaceWireframeType3D.None)
                    list = cslry(left, top, width, height, gridWidth, gridHeight, surfaceMeshSeries3D.m_lineStyleWireframe, surfaceMeshSeries3D.m_wireframeType, steps, stepIndex, surfaceMeshSeries3D.m_palette.m_type == PaletteType.Gradient);
            }
            else if (series is Series3D.WaterfallSeries3D)
            {
                Series3D.WaterfallSeries3D waterfallSeries3D = series as Series3D.WaterfallSeries3D;
                if (waterfallSeries3D.m_wireframeStyle != WaterfallWireframeType.None)
                    list = cslrz(left, top, width, height, gridWidth, gridHeight, waterfallSeries3D.m_lineStyleWireframe, waterfallSeries3D.m_wireframeStyle, steps, stepIndex, waterfallSeries3D.m_palette.m_type == PaletteType.Gradient);
            }
            else if (series is SeriesXY.IntensitySeriesBase)
            {
                SeriesXY.IntensitySeriesBase intensitySeriesBase = series as SeriesXY.IntensitySeriesBase;
                if (intensitySeriesBase.m_wireframeType != SurfaceWireframeType.None)
                    list = cslry(left, top, width, height, gridWidth, gridHeight, intensitySeriesBase.m_lineStyleWireframe, ExtensionsClass.jdpch(intensitySeriesBase.m_wireframeType), steps, stepIndex, intensitySeriesBase.m_palette.m_type == PaletteType.Gradient);
            }

            if (list != null)
            {
                // All parts are merged into one DrawData, drawn, then disposed.
                DrawData drawData = m_rd.CombineDrawData(list, false, true);
                m_rd.DrawWithDrawData(drawData);
                DrawData.Dispose(drawData);
            }
        }


        /// <summary>
        /// Checks whether the rectangle intersects any of the measured texts.
        /// </summary>
        private bool cslrs(List<ryebv> measuredTexts, RectangleRD bounds)
        {
            // Linear scan that returns true on the first stored lmaqf rectangle intersecting
            // bounds; an empty list yields false.
            foreach (ryebv item in measuredTexts)
            {
                if (item.lmaqf.IntersectsWith(bounds))
                    return true;
            }
            return false;
        }


        /// <summary>
        /// Draw wireframe on intensitygrid.
        /// </summary>
        private void cslrt(
            object series,
            float left,
            float top,
            float gridWidth,
            float gridHeight,
            float width,
            float height,
            List<PaletteStep> steps,
            int stepIndex,
            bool invert)
        {
            // Same dispatch as cslrr, but through cslrw and cslrx, passing invert through.
            // Waterfall series receive gridWidth and gridHeight twice, once as grid size and once
            // as cell size.
            List<DrawData> list = null;
            if (series is Series3D.SurfaceGridSeries3D)
            {
                Series3D.SurfaceGridSeries3D surfaceGridSeries3D = series as Series3D.SurfaceGridSeries3D;
                if (surfaceGridSeries3D.m_wireframeType != SurfaceWireframeType3D.None)
                    list = cslrw(left, top, width, height, surfaceGridSeries3D.m_lineStyleWireframe, surfaceGridSeries3D.m_wireframeType, steps, stepIndex, gridWidth, gridHeight, surfaceGridSeries3D.m_palette.m_type == PaletteType.Gradient, invert);
            }
            else if (series is Series3D.SurfaceMeshSeries3D)
            {
                Series3D.SurfaceMeshSeries3D surfaceMeshSeries3D = series as Series3D.SurfaceMeshSeries3D;
                if (surfaceMeshSeries3D.m_wireframeType != SurfaceWireframeType3D.None)
                    list = cslrw(left, top, width, height, surfaceMeshSeries3D.m_lineStyleWireframe, surfaceMeshSeries3D.m_wireframeType, steps, stepIndex, gridWidth, gridHeight, surfaceMeshSeries3D.m_palette.m_type == PaletteType.Gradient, invert);
            }
            else if (series is Series3D.WaterfallSeries3D)
            {
                Series3D.WaterfallSeries3D waterfallSeries3D = series as Series3D.WaterfallSeries3D;
                if (waterfallSeries3D.m_wireframeStyle != WaterfallWireframeType.None)
                    list = cslrx(left, top, width, height, gridWidth, gridHeight, waterfallSeries3D.m_lineStyleWireframe, waterfallSeries3D.m_wireframeStyle, steps, stepIndex, gridWidth, gridHeight, waterfallSeries3D.m_palette.m_type == PaletteType.Gradient, invert);
            }
            else if (series is SeriesXY.IntensitySeriesBase)
            {
                SeriesXY.IntensitySeriesBase intensitySeriesBase = series as SeriesXY.IntensitySeriesBase;
                if (intensitySeriesBase.m_wireframeType != SurfaceWireframeType.None)
                    list = cslrw(left, top, width, height, intensitySeriesBase.m_lineStyleWireframe, ExtensionsClass.jdpch(intensitySeriesBase.m_wireframeType), steps, stepIndex, gridWidth, gridHeight, intensitySeriesBase.m_palette.m_type == PaletteType.Gradient, invert);
            }

            if (list != null)
            {
                DrawData drawData = m_rd.CombineDrawData(list, false, true);
                m_rd.DrawWithDrawData(drawData);
                DrawData.Dispose(drawData);
            }
        }


        /// <summary>
        /// Draws checkbox to legendbox for series containign this legendbox.
        /// </summary>
        private void cslru(object series, int x, int y, int itemHeight, Views.LegendBoxBase legendBox)
        {
            // With checkboxes hidden, nothing is drawn and no rectangle is stored on the series.
            if (legendBox.m_bShowCheckboxes)
            {

                bool flag = false;
                int left = x;
                var top = y;
                // The box is a square whose side is xmide, with its top-left corner at x, y.
                var checkBoxRect = new RectangleRD((float)left, (float)top, (float)legendBox.xmide, (float)legendBox.xmide);

                // If csmgn leaves any part of the box, the series visibility sets the checked
                // state. The adjusted box, truncated to whole pixels (12.7 → 12), is stored in the
                // series' xmiik.uasif.
                if (csmgn(legendBox, ref checkBoxRect, false))
                {
                    if (series is Arction.Wpf.ChartingMVVM.Series3D.SeriesBase3D)
                    {
                        flag = (series as Arction.Wpf.ChartingMVVM.Series3D.SeriesBase3D).m_bVisible;
                        (series as Arction.Wpf.ChartingMVVM.Series3D.SeriesBase3D).xmiik.uasif = new RectangleRD((float)(int)checkBoxRect.X, (float)(int)checkBoxRect.Y, (float)(int)checkBoxRect.Width, (float)(int)checkBoxRect.Height);
                    }
                    else if (series is Arction.Wpf.ChartingMVVM.SeriesXY.SeriesBaseXY)
                    {
                        flag = (series as Arction.Wpf.ChartingMVVM.SeriesXY.SeriesBaseXY).m_bVisible;
                        (series as Arction.Wpf.ChartingMVVM.SeriesXY.SeriesBaseXY).xmiik.uasif = new RectangleRD((float)(int)checkBoxRect.X, (float)(int)checkBoxRect.Y, (float)(int)checkBoxRect.Width, (float)(int)checkBoxRect.Height);
                    }
                    else if (series is Arction.Wpf.ChartingMVVM.SeriesPolar.PointLineSeriesPolar)
                    {
                        flag = (series as Arction.Wpf.ChartingMVVM.SeriesPolar.PointLineSeriesPolar).m_bVisible;
                        (series as Arction.Wpf.ChartingMVVM.SeriesPolar.PointLineSeriesPolar).xmiik.uasif = new RectangleRD((float)(int)checkBoxRect.X, (float)(int)checkBoxRect.Y, (float)(int)checkBoxRect.Width, (float)(int)checkBoxRect.Height);
                    }
                    else if (series is Arction.Wpf.ChartingMVVM.Views.ViewXY.PersistentSeriesRenderingIntensityLayer)
                    {
                        // A persistent intensity layer is always shown checked and stores no
                        // rectangle.
                        flag = true;
                    }
                    var rect = m_rd.GetClipRect();
                    m_rd.SetClipRect(checkBoxRect);
                    // DrawCheckBox gets the original left, top and full size, so a partly hidden
                    // box is cut off by the clip rather than shrunk.
                    m_rd.DrawCheckBox(left, top, legendBox.xmide, legendBox.xmico, flag, legendBox.xmici, legendBox.xmicj);
                    m_rd.SetClipRect(rect);
                    return;
                }

                // A fully hidden box sets the stored rectangle to Empty for the three series
                // kinds, so a rectangle from an earlier draw is not left behind.
                if (series is Arction.Wpf.ChartingMVVM.Series3D.SeriesBase3D)
                {
                    (series as Arction.Wpf.ChartingMVVM.Series3D.SeriesBase3D).xmiik.uasif = RectangleRD.Empty;
                    return;
                }

                if (series is Arction.Wpf.ChartingMVVM.SeriesXY.SeriesBaseXY)
                {
                    (series as Arction.Wpf.ChartingMVVM.SeriesXY.SeriesBaseXY).xmiik.uasif = RectangleRD.Empty;
                    return;
                }

                if (series is Arction.Wpf.ChartingMVVM.SeriesPolar.PointLineSeriesPolar)
                {
                    (series as Arction.Wpf.ChartingMVVM.SeriesPolar.PointLineSeriesPolar).xmiik.uasif = RectangleRD.Empty;
                    return;
                }

            }
        } //- cslru


        /// <summary>
        /// Draws series name to legendbox.
        /// </summary>
        private void cslrv(
            Views.LegendBoxBase legendBox,
            int x,
            int y,
            int column,
            int row,
            int columnWidth,
            int rowHeight,
            int scrollX,
            int scrollY,
            int margin,
            SharedFont font,
            ColorRD color,
            List<ryebv> measuredTexts,
            int index,
            out bool clipped,
            List<BatchTextDrawItem> textItems)
        {
            // An out parameter must be assigned on every return path, including the early returns
            // below.
            clipped = false;
            // Entries with null or empty text produce no queued item.
            if (measuredTexts[index].lmaqe == null)
                return;
            var text = measuredTexts[index].lmaqe ?? "";
            if (string.IsNullOrEmpty(text))
                return;
            // Grid position minus scroll offset; e.g. x 10, margin 4, column 2, columnWidth 100
            // and scrollX 30 give 10 + 4 + 200 - 30 = 184.
            var left = x + margin + column * columnWidth - scrollX;
            var top = y + margin + row * rowHeight - scrollY;
            var textRect = this.rdxnq(text, font);
            var rect = new RectangleRD((float)left, (float)top, textRect.Width, textRect.Height);
            if (csmgn(legendBox, ref rect, false))
            {
                // When the adjusted rect is narrower than the text, csmgl shortens text and rect,
                // using rdxnq as the measuring function.
                if (rect.Width < textRect.Width)
                    csmgl(ref text, font, rdxnq, ref rect, left);
                // The item is queued at the unadjusted left and top, with
                // measuredTexts[index].lmaqf passed by ref.
                textItems.Add(new BatchTextDrawItem(legendBox, null, text, new PointFloat((float)left, (float)top), font, color, Alignment.Near, Alignment.Near, 0.0, ref measuredTexts[index].lmaqf));
            }
        }


        /// <summary>
        /// Draw wireframe style lines to surface grid.
        /// </summary>
        private List<DrawData> cslrw(
            float left,
            float top,
            float width,
            float height,
            LineStyle wireframeLineStyle,
            SurfaceWireframeType3D wireframeType,
            List<PaletteStep> steps,
            int stepIndex,
            float gridWidth,
            float gridHeight,
            bool gradient,
            bool invert)
        {
            //copy wf line style for palette
            LineStyle lineStyle = new LineStyle(null);
            // Works on a copy, so replacing the colour for paletted-by-Y wireframe leaves the
            // series' own LineStyle unchanged. xmhzv is set to ryeau.dpcxi rather than copied.
            lineStyle.xmhzk = wireframeLineStyle.xmhzk;
            lineStyle.m_enumPattern = wireframeLineStyle.m_enumPattern;
            lineStyle.xmhzv = ryeau.dpcxi;
            lineStyle.m_dWidth = wireframeLineStyle.m_dWidth;

            //change wf color according to palette step if needed
            if (wireframeType == SurfaceWireframeType3D.WireframePalettedByY && stepIndex < steps.Count)
                lineStyle.xmhzk = steps[stepIndex].xmhzk;

            List<DrawData> list = null;
            // Dot styles start at top - height and span width - gridWidth / 2 (e.g. width 40 and
            // grid 8 give 36). Plain Dots always passes gradient false, while the paletted dot
            // styles pass the palette's gradient flag. Line styles get the full cell rectangle.
            switch (wireframeType)
            {
                case SurfaceWireframeType3D.Dots:
                    list = cslsc(false, left, top - height, gridWidth, gridHeight, width - gridWidth / 2f, height, wireframeType, lineStyle.xmhzk, steps, stepIndex, false, invert);
                    break;
                case SurfaceWireframeType3D.DotsPalettedByY:
                case SurfaceWireframeType3D.DotsPalettedByValue:
                    list = cslsc(false, left, top - height, gridWidth, gridHeight, width - gridWidth / 2f, height, wireframeType, lineStyle.xmhzk, steps, stepIndex, gradient, invert);
                    break;
                case SurfaceWireframeType3D.DotsSourcePointColored:
                    list = cslsd(false, left, top - height, width - gridWidth / 2f, height, gridWidth, gridHeight);
                    break;
                case SurfaceWireframeType3D.Wireframe:
                case SurfaceWireframeType3D.WireframePalettedByY:
                case SurfaceWireframeType3D.WireframePalettedByValue:
                    list = cslse(left, top, width, height, gridWidth, gridHeight, wireframeType, steps, stepIndex, lineStyle, gradient, invert);
                    break;
                case SurfaceWireframeType3D.WireframeSourcePointColored:
                    list = cslsa(left, top, width, height, gridWidth, gridHeight, wireframeType, lineStyle);
                    break;
                case SurfaceWireframeType3D.None:
                    break;
            }

            // The temporary style is disposed before returning; only the draw data list leaves the
            // method, and None returns null.
            lineStyle.Dispose();
            return list;
        }


        /// <summary>
        /// Draws actual wireframe style for waterfall series.
        /// </summary>
        private List<DrawData> cslrx(
            float left,
            float top,
            float width,
            float height,
            float gridWidth,
            float gridHeight,
            LineStyle wireframeLineStyle,
            WaterfallWireframeType wireframeType,
            List<PaletteStep> steps,
            int stepIndex,
            float cellWidth,
            float cellHeight,
            bool gradient,
            bool invert)
        {
            // Copies the wireframe style as cslrw does, so the step colour can replace the colour
            // without touching the series' style.
            LineStyle lineStyle = new LineStyle(null);
            lineStyle.xmhzk = wireframeLineStyle.xmhzk;
            lineStyle.m_enumPattern = wireframeLineStyle.m_enumPattern;
            lineStyle.xmhzv = ryeau.dpcxi;
            lineStyle.m_dWidth = wireframeLineStyle.m_dWidth;

            if ((wireframeType == WaterfallWireframeType.WireframePalettedByY) && stepIndex < steps.Count)
                lineStyle.xmhzk = steps[stepIndex].xmhzk;

            List<DrawData> list = null;
            // Maps the three waterfall wireframe kinds onto the matching surface kinds so cslse
            // and cslsa can be shared; any other value, such as None, returns null.
            switch (wireframeType)
            {
                case WaterfallWireframeType.Wireframe:
                    list = cslse(left, top, width, height, gridWidth, gridHeight, SurfaceWireframeType3D.Wireframe, steps, stepIndex, lineStyle, gradient, invert);
                    break;
                case WaterfallWireframeType.WireframePalettedByY:
                    list = cslse(left, top, width, height, gridWidth, gridHeight, SurfaceWireframeType3D.WireframePalettedByY, steps, stepIndex, lineStyle, gradient, invert);
                    break;
                case WaterfallWireframeType.WireframeSourcePointColored:
                    list = cslsa(left, top, width, height, gridWidth, gridHeight, SurfaceWireframeType3D.WireframeSourcePointColored, lineStyle);
                    break;
            }

            lineStyle.Dispose();
            return list;
        }
    } // -LightningChart
} // - Arction.Wpf.ChartingMVVM
