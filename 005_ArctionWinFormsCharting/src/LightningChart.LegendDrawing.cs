/*
 * Draws the series-specific parts of a legend box: a horizontal palette scale bar with separators
 * and value labels, a per-series checkbox, and legend entry text. khrkf lays the bar out step by
 * step. It fills each step through khrke and khrvl and overlays a wireframe or dot sample through
 * khrkg and the khrkn builder. It queues labels into the caller's labels and textItems lists,
 * which it grows together and prunes for overlap with khrkh. Drawing and queuing are gated by
 * khryr, which takes a candidate rectangle by ref and returns a bool; when it returns true, the
 * adjusted rectangle is used as the clip. Text is never drawn here; it is added as
 * BatchTextDrawItem entries for the caller to render.
 */
using System;
using System.Windows.Forms;
using System.Collections.Generic;
using Arction.WinForms.Charting.Views.ViewXY;
using Arction.WinForms.Charting.Axes;
using Arction.RenderingEngine;
using Arction.RenderingDefinitions;
using Arction.WinForms.Charting.Fonts;
using Arction.WinForms.Charting.InternalUtils;
using System.ComponentModel.Design;
using Arction.WinForms.Charting.Geometry;
using Arction.WinForms.Charting.Views;
using Arction.WinForms.Charting.Annotations;
using Arction.WinForms.Charting.Series3D;
using Arction.WinForms.Charting.SeriesPolar;
using Arction.WinForms.Charting.SeriesXY;
using Arction.WinForms.Charting.Tools; 

namespace Arction.WinForms.Charting
{
    public sealed partial class LightningChart : UserControl, IChartNode, IChartNodeInt
    {
        /// <summary>
        /// Fills a legend rectangle. With FromSurfacePoints the rectangle is cut into
        /// ColorSpectrumArray.Length - 1 bands stacked from top to bottom, and band i takes
        /// spectrum colors i+1 and i as its two fill colors. Any other style fills the whole
        /// rectangle with one khrvl call. For example, 5 spectrum colors and a height of 100 give 4
        /// bands of 25.
        /// </summary>
        private void khrke(SurfaceFillStyle fillStyle, RectangleRD rect, Fill fill, RectangleRD clipRect)
        {
            if (fillStyle == SurfaceFillStyle.FromSurfacePoints)
            {
                // The band height stays a float, so the bands add up to the full height without
                // pixel rounding.
                float stepSizeY = (rect.Height / (ColorSpectrumArray.Length - 1));
                float pos = rect.Y;
                for (int i = 0; i < ColorSpectrumArray.Length - 1; i++)
                {
                    RectangleRD stepRect = new RectangleRD(rect.X, pos, rect.Width, stepSizeY);
                    fill.qqfef = ColorSpectrumArray[i + 1];
                    fill.qqfej = ColorSpectrumArray[i];
                    khrvl(stepRect, fill, true, clipRect);
                    pos += stepSizeY;
                }
            }
            else
            {
                khrvl(rect, fill, true, clipRect);
            }
        }

        /// <summary>
        /// Draws a horizontal palette scale bar for the series at position plus the offsets, and
        /// queues its value labels below it. Each palette step gets a width proportional to its
        /// value span and is followed by a dots-wide separator. Labels are appended to labels and
        /// textItems together, so the two lists grow in step and can be pruned together at the end.
        /// </summary>
        private void khrkf(int offsetX, int offsetY, int labelOffsetY, object series, double dotSize, ColorRD color, SurfaceFillStyle fillStyle, ValueRangePalette palette,
            Views.LegendBoxBase legendBox, PointInt position, List<eexfg> labels, List<BatchTextDrawItem> textItems)
        {
            LegendBoxSurfaces lbs = khrkc(legendBox);
            float dots = (float)dotSize;
            float borderSize = (float)lbs.m_iScaleBorderWidth;
            float scaleBarSizeDim1 = lbs.m_iScaleSizeDim1;
            float scaleBarSizeDim2 = lbs.m_iScaleSizeDim2;
            // xR walks along the bar. It starts one border width inside position and advances by
            // each step's width plus the separator width.
            float xR = position.X + borderSize;
            float yR = position.Y + borderSize;
            ColorRD colorLegend = legendBox.qqfhd;
            SharedFont legendFont = legendBox.qqfid;

            SizeDoubleXY legendBoxGridSize = lbs.m_sizeGrid;
            // x0,y0 is the top-left corner of the first step; the min label and the outer border
            // are anchored to it.
            float x0 = (float)offsetX + xR;
            float y0 = (float)offsetY + yR;

            // Separators appear only when the series draws contour lines: a contour setting of 0
            // makes dots 0, otherwise it stays dotSize. Series of other types keep dotSize.
            if (series is WaterfallSeries3D)
            {
                dots = (float)((series as WaterfallSeries3D).m_contourLineStyle == 0 ? 0 : dotSize);
            }
            else if (series is SurfaceGridSeries3D)
            {
                dots = (float)((series as SurfaceGridSeries3D).m_contourLineType == 0 ? 0 : dotSize);
            }
            else if (series is SurfaceMeshSeries3D)
            {
                dots = (float)((series as SurfaceMeshSeries3D).m_contourLineType == 0 ? 0 : dotSize);
            }
            else if (series is IntensitySeriesBase)
            {
                dots = (float)((series as IntensitySeriesBase).m_contourLineType == 0 ? 0 : dotSize);
            }
            // Rounded to whole pixels; for example, 2.5 becomes 3 and 2.4 becomes 2.
            dots = (int)(dots + 0.5f);
            int listStepsSize = palette.m_listSteps != null ? palette.m_listSteps.Count : 0;

            // qqfgx and qqfgy should each hold one entry per item of m_listSteps. If either is
            // null or its count differs, palette.xbpdv() is called before qqfgy is read.
            if(palette.qqfgx == null ||
                palette.qqfgx.Count != listStepsSize ||
                palette.qqfgy == null ||
                palette.qqfgy.Count != listStepsSize)
            {
                palette.xbpdv();
            }

            List<PaletteStep> validSteps = palette.qqfgy;

            int iStepCount = validSteps.Count;

            // With no valid steps nothing is drawn, not even the border.
            if (iStepCount < 1)
            {
                return;
            }

            // These defaults stay in effect only when m_listSteps is null or empty; in that case
            // the first step takes the whole scale length.
            double dValueRange = 1;
            double stepLength = lbs.m_iScaleSizeDim1;
            double dValueStep=1;
            if(palette.m_listSteps != null && palette.m_listSteps.Count>0)
            {
                // The value range runs from the palette minimum to the last step's maximum. The
                // separators' total width is taken off the bar length before it is shared out; for
                // example, a 200-pixel scale with 4 steps and dots of 2 leaves 192 pixels for the
                // steps.
                dValueRange = validSteps[iStepCount - 1].m_dMaxValue - palette.m_dMinValue;
                stepLength = stepLength - iStepCount * dots;
                dValueStep= Math.Abs(validSteps[0].m_dMaxValue - palette.m_dMinValue);
            }

            
            string label = "";
            RectangleRD textSize = RectangleRD.Empty;

            // Stop when the separators use up the whole scale length; this also keeps step widths
            // from going negative.
            if (stepLength <= 0)
                return;

            // The first step spans from the palette minimum to its own maximum. Only whole pixels
            // are drawn, and the leftover fraction is kept in stepLengthPerStep and carried into
            // the following steps.
            double stepLengthPerStep = stepLength * dValueStep / dValueRange; ;
            float iStepLength = (int)stepLengthPerStep;
            stepLengthPerStep -= iStepLength; // throw away whole pixels

            RectangleRD recf = new RectangleRD(x0, y0, iStepLength, scaleBarSizeDim2);
            Fill fillRecf = khrra(fillStyle, palette, validSteps, color, 0, true, false);
            float wFV = (float)legendBoxGridSize.Width;
            float hFV = (float)legendBoxGridSize.Height;

            RectangleRD newClip = recf; 
            // When khryr returns true, the adjusted newClip clips both the fill and the wireframe
            // overlay of this step; otherwise the step is skipped.
            if (khryr(legendBox, ref newClip, false))
            {
                khrke(fillStyle, recf, fillRecf, newClip);

                // The renderer clip is swapped only around khrkg and restored right after, so
                // later drawing is not limited to this step.
                RectangleRD oldClip = m_rd.GetClipRect();
                m_rd.SetClipRect(newClip);
                khrkg(series, x0, y0, wFV, hFV, iStepLength, scaleBarSizeDim2, validSteps, 0);
                m_rd.SetClipRect(oldClip);
            }

            // The separator after the first step reuses the step's fill object, switched to a
            // solid color from khrkv for step 0, and is drawn at whole-pixel coordinates.
            if (dots > 0)
            {
                recf = new RectangleRD((int)(x0 + iStepLength), (int)y0, dots, scaleBarSizeDim2);
                fillRecf.qqfef = khrkv(series, validSteps, 0);
                fillRecf.m_enumGradientFillType = GradientFill.Solid;
                fillRecf.m_enumStyle = RectFillStyle.ColorOnly;

                RectangleRD newClip2 = new RectangleRD(recf.X, recf.Y, recf.Width, recf.Height);
                if (khryr(legendBox, ref newClip2, false))
                {
                    khrvl(recf, fillRecf, true, newClip2);
                }
            }

            // Labels sit below the bar, offset by its height plus both border widths.
            int w2 = lbs.m_iScaleBorderWidth * 2;
            label = eexgw.fqrgf(series, palette, -1); // -1 == min step
            float sW = 0;
            float sH = 0;
            if (!string.IsNullOrEmpty(label))
            {
                // The min label is centered horizontally on x0.
                textSize = dsvcm.Invoke(label, legendFont);

                sW = x0 - (textSize.Width / 2);
                sH = offsetY + position.Y + labelOffsetY + scaleBarSizeDim2 + w2;

                textSize.Location = new PointFloat((int)sW, (int)sH);
                // The min label is measured and positioned in any case, but queued only when
                // m_bShowMinValueLegendLabel is set, and it is not checked against labels already
                // in the list.
                if (palette.m_bShowMinValueLegendLabel)
                {
                    labels.Add(new eexfg(label, textSize, false));
                    textItems.Add(new BatchTextDrawItem(lbs, null, label, new PointFloat(sW, sH), legendFont, colorLegend, Alignment.Near, Alignment.Near, 0.0, ref labels[labels.Count - 1].hende));
                }
            }

            xR += iStepLength + dots;

            //"Inner" steps start from 1 (0 is low bound)
            for (int j = 1; j < iStepCount; j++)
            {
                // Each inner step's width is its value span scaled to the bar; for example, a span
                // of 10 in a range of 30 on 200 pixels is 66.67. Fractions accumulate and add one
                // pixel each time their sum reaches 1, so three equal steps come out as 66, 67 and
                // 67, totalling 200.
                dValueStep = validSteps[j].m_dMaxValue - validSteps[j - 1].m_dMaxValue;
                double thisStepLength = dValueStep * stepLength / dValueRange;
                iStepLength = (int)thisStepLength;
                thisStepLength -= iStepLength; // throw away whole pixels
                stepLengthPerStep += thisStepLength;

                if (1.0 <= stepLengthPerStep)
                {
                    iStepLength++;
                    stepLengthPerStep -= 1.0;
                }

                // Inner steps are placed at offsetX and offsetY plus xR, which already includes
                // the border.
                recf = new RectangleRD(offsetX + xR, offsetY + yR, iStepLength, scaleBarSizeDim2);
                // Each step gets a fresh fill from khrra for its own index, and the previous fill
                // is disposed first.
                if (fillRecf != null)
                {
                    fillRecf.Dispose();
                }
                fillRecf = khrra(fillStyle, palette, validSteps, color, j, true, false);

                newClip = recf;
                if (khryr(legendBox, ref newClip, false))
                {
                    khrke(fillStyle, recf, fillRecf, newClip);

                    RectangleRD oldClip = m_rd.GetClipRect();
                    m_rd.SetClipRect(newClip);
                    khrkg(series, offsetX + xR, offsetY + yR, wFV, hFV, iStepLength, scaleBarSizeDim2, validSteps, j);
                    m_rd.SetClipRect(oldClip);
                }
                // The label at the start of step j shows the boundary value of step j - 1 and is
                // centered on that x position.
                label = eexgw.fqrgf(series, palette, j - 1);
                textSize = dsvcm.Invoke(label, legendFont);                
                sW = offsetX + xR - (textSize.Width / 2);
                sH = offsetY + position.Y + labelOffsetY + scaleBarSizeDim2 + w2;
                textSize.Location = new PointFloat((int)sW, (int)sH);

                // An inner label is queued only if it overlaps no label already queued and step j
                // - 1 allows a label.
                if (j < iStepCount - 1 && !khrkh(labels, textSize))
                {
                    if (validSteps[j - 1].m_bShowLegendLabel)
                    {
                        labels.Add(new eexfg(label, textSize, false));
                        textItems.Add(new BatchTextDrawItem(lbs, null, label, new PointFloat(sW, sH), legendFont, colorLegend, Alignment.Near, Alignment.Near, 0.0, ref labels[labels.Count - 1].hende));
                    }
                }
                else if (j == iStepCount - 1)
                {
                    // At the boundary before the last step, the label is also dropped if it would
                    // overlap the max label. The max label's box is estimated at this label's left
                    // edge, shifted by the last step's width and the separator.
                    string lastLabel = eexgw.fqrgf(series, palette, iStepCount - 1);
                    RectangleRD lastTextSize = dsvcm.Invoke(lastLabel, legendFont);
                    lastTextSize.Location = new PointFloat((int)(sW + iStepLength + dots), (int)(sH));

                    if (validSteps[j - 1].m_bShowLegendLabel)
                    {
                        //If previous (label to min value) does not overlap with this label (if max label is visible anyway)
                        if (!khrkh(labels, textSize) && !khrkh(new List<eexfg>() { new eexfg(label, textSize, false) }, lastTextSize))
                        {
                            labels.Add(new eexfg(label, textSize, false));
                            textItems.Add(new BatchTextDrawItem(lbs, null, label, new PointFloat(sW, sH), legendFont, colorLegend, Alignment.Near, Alignment.Near, 0.0, ref labels[labels.Count - 1].hende));
                        }
                    }
                }
                // Separators follow every inner step except the last; the one after the last step
                // is drawn after the loop.
                if (dots > 0 && j < iStepCount - 1)
                {
                    recf = new RectangleRD((int)(offsetX + xR + iStepLength), (int)(offsetY + yR), dots, scaleBarSizeDim2);

                    fillRecf.qqfef = khrkv(series, validSteps, j);
                    fillRecf.m_enumStyle = RectFillStyle.ColorOnly;
                    fillRecf.m_enumGradientFillType = GradientFill.Solid;

                    RectangleRD newClip2 = new RectangleRD(recf.X, recf.Y, recf.Width, recf.Height);
                    if (khryr(legendBox, ref newClip2, false))
                    {
                        khrvl(recf, fillRecf, true, newClip2);
                    }
                }
                xR += iStepLength + dots;

            }
            //drawn last bit till max
            if (dots > 0 && 0 < iStepCount)
            {
                // The closing separator sits just before the final xR and takes the last step's
                // color.
                recf = new RectangleRD((int)(offsetX + xR - dots), (int)(offsetY + yR), dots, scaleBarSizeDim2);
                fillRecf.qqfef = khrkv(series, validSteps, iStepCount - 1);
                fillRecf.m_enumStyle = RectFillStyle.ColorOnly;
                fillRecf.m_enumGradientFillType = GradientFill.Solid;

                RectangleRD newClip2 = new RectangleRD(recf.X, recf.Y, recf.Width, recf.Height);
                if (khryr(legendBox, ref newClip2, false))
                {
                    khrvl(recf, fillRecf, true, newClip2);
                }
            }

            //label last elements!
            if (validSteps[iStepCount - 1].m_bShowLegendLabel)
            {
                label = eexgw.fqrgf(series, palette, iStepCount - 1);
                textSize = dsvcm.Invoke(label, legendFont);

                // The max label is added with an empty box and, unlike the other labels here,
                // without an overlap check first. Its overlaps are resolved afterwards against
                // textItems.
                eexfg lastLab = new eexfg(label, RectangleRD.Empty, false);
                labels.Add(lastLab);
                int lWx = (int)(offsetX + xR - textSize.Width / 2);
                int lWy = (int)(offsetY + position.Y + labelOffsetY + scaleBarSizeDim2 + w2);
                textItems.Add(new BatchTextDrawItem(lbs, null, label, new PointFloat(lWx, lWy), legendFont, colorLegend, Alignment.Near, Alignment.Near,
                    0.0, ref labels[labels.Count - 1].hende));
                // tSizeFinal is the measured box moved to the label's drawing position, and it is
                // used for the overlap test below.
                RectangleRD tSizeFinal = textSize;
                
                tSizeFinal.X += lWx;
                tSizeFinal.Y += lWy;

                //------------ prune here text so it does not overlap with never drawing range min or max values
                for (int j = textItems.Count - 2; 0 <= j; j--)
                {
                    RectangleRD curPos = textItems[j].m_rectFTextMeasured;
                    if (!tSizeFinal.IntersectsWith(curPos))
                    {
                        break;
                    }
                    if (j == 0)
                    {
                        //Equals to min value:
                        textItems.RemoveAt(j + 1);
                        labels.RemoveAt(j + 1);
                    }
                    else
                    {
                        textItems.RemoveAt(j);
                        labels.RemoveAt(j);
                    }

                }
            }

            //Draw an outer border for everything (min value, dots and max value)
            float legendMinX = x0 - borderSize / 2;
            // The border corners lie half a border width outside the bar, so a line of width
            // borderSize centered on them has its inner edge on the bar's edge.
            float legendMinY = y0 - borderSize / 2;
            float legendMaxX = offsetX + xR + borderSize / 2;
            float legendMaxY = y0 + scaleBarSizeDim2 + borderSize / 2;

            // The clip covers the full scale size plus one border width on every side of x0,y0.
            newClip = new RectangleRD(x0 - borderSize, y0 - borderSize, scaleBarSizeDim1 + borderSize * 2, scaleBarSizeDim2 + borderSize * 2);
            if (khryr(legendBox, ref newClip, false))
            {
                RectangleRD oldClip = m_rd.GetClipRect();
                // The points pair up as the top, right, bottom and left edges. The top and bottom
                // edges extend half a border width past the corners so the thick lines close the
                // corners.
                DrawData dd = m_rd.MakeLineDrawData(new PointFloat[] {
                    new PointFloat(legendMinX - borderSize / 2, legendMinY),
                    new PointFloat(legendMaxX + borderSize / 2, legendMinY),
                    new PointFloat(legendMaxX, legendMinY),
                    new PointFloat(legendMaxX, legendMaxY),
                    new PointFloat(legendMinX - borderSize / 2, legendMaxY),
                    new PointFloat(legendMaxX + borderSize / 2, legendMaxY),
                    new PointFloat(legendMinX, legendMaxY),
                    new PointFloat(legendMinX, legendMinY)
                }, true, borderSize, LinePattern.Solid, 1, LineAntialias.Disabled, lbs.qqfif.ToArgb(), LineJointMitering.Disabled, true, false);

                m_rd.SetClipRect(newClip);
                m_rd.DrawWithDrawData(dd);
                DrawData.Dispose(dd);
                m_rd.SetClipRect(oldClip);
            }

            // The last fill from khrra is disposed here; earlier fills were disposed as the loop
            // replaced them.
            if (fillRecf != null)
            {
                fillRecf.Dispose();
            }
        }

        /// <summary>
        /// Draws the wireframe or dot sample of a surface, waterfall or intensity series over one
        /// scale-bar step. The builder is chosen by series type and runs only when that series'
        /// wireframe setting is not None. Its draw data are combined, drawn once and disposed.
        /// Other series types draw nothing. gradient is true when the series palette type is
        /// Gradient.
        /// </summary>
        private void khrkg(object series, float x, float y, float gridWidth, float gridHeight, float width, float height, List<PaletteStep> steps, int stepIndex)
        {
            List<DrawData> list = null;
            if (series is SurfaceGridSeries3D)
            {
                SurfaceGridSeries3D surf = series as SurfaceGridSeries3D;
                if (surf.m_wireframeType != SurfaceWireframeType3D.None)
                {
                   list = khrkn(x, y, width, height, gridWidth, gridHeight, surf.m_lineStyleWireframe, surf.m_wireframeType, steps, stepIndex, surf.m_palette.m_type == PaletteType.Gradient);
                }
            }
            else if (series is SurfaceMeshSeries3D)
            {
                SurfaceMeshSeries3D surf = series as SurfaceMeshSeries3D;
                if (surf.m_wireframeType != SurfaceWireframeType3D.None)
                {
                   list = khrkn(x, y, width, height, gridWidth, gridHeight, surf.m_lineStyleWireframe, surf.m_wireframeType, steps, stepIndex, surf.m_palette.m_type == PaletteType.Gradient);
                }
            }
            else if (series is WaterfallSeries3D)
            {
                WaterfallSeries3D surf = series as WaterfallSeries3D;
                if (surf.m_wireframeStyle != WaterfallWireframeType.None)
                {
                   list = khrko(x, y, width, height, gridWidth, gridHeight, surf.m_lineStyleWireframe, surf.m_wireframeStyle, steps, stepIndex, surf.m_palette.m_type == PaletteType.Gradient);
                }
            }
            else if (series is IntensitySeriesBase)
            {
                IntensitySeriesBase surf = series as IntensitySeriesBase;
                if (surf.m_wireframeType != QualityType.None)
                {
                   // Intensity series store a QualityType, which ExtensionsClass.xcxeo converts to
                   // a SurfaceWireframeType3D for the shared builder.
                   list = khrkn(x, y, width, height, gridWidth, gridHeight, surf.m_lineStyleWireframe, ExtensionsClass.xcxeo(surf.m_wireframeType), steps, stepIndex, surf.m_palette.m_type == PaletteType.Gradient);
                }
            }

            if (list != null)
            {
                DrawData comb = m_rd.CombineDrawData(list, false, true);
                m_rd.DrawWithDrawData(comb);
                DrawData.Dispose(comb);
            }
        }

        /// <summary>
        /// Returns true as soon as any label's hende box intersects rect; an empty list gives
        /// false.
        /// </summary>
        private bool khrkh(List<eexfg> labels, RectangleRD rect)
        {
            foreach (eexfg label in labels)
            {
                if (label.hende.IntersectsWith(rect))
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Uses the same dispatch as khrkg, but goes through khrkl and khrkm, which also receive
        /// the reverse flag.
        /// </summary>
        private void khrki(object series, float x, float y, float gridWidth, float gridHeight, float width, float height, List<PaletteStep> steps, int stepIndex, bool reverse)
        {
            List<DrawData> list = null;
            if (series is SurfaceGridSeries3D)
            {
                SurfaceGridSeries3D surf = series as SurfaceGridSeries3D;
                if (surf.m_wireframeType != SurfaceWireframeType3D.None)
                {
                    list = khrkl(x, y, width, height, surf.m_lineStyleWireframe, surf.m_wireframeType, steps, stepIndex, gridWidth, gridHeight, surf.m_palette.m_type == PaletteType.Gradient, reverse);
                }
            }
            else if (series is SurfaceMeshSeries3D)
            { 
                SurfaceMeshSeries3D surf = series as SurfaceMeshSeries3D;
                if (surf.m_wireframeType != SurfaceWireframeType3D.None)
                {
                    list = khrkl(x, y, width, height, surf.m_lineStyleWireframe, surf.m_wireframeType, steps, stepIndex, gridWidth, gridHeight, surf.m_palette.m_type == PaletteType.Gradient, reverse);
                }
            }
            else if (series is WaterfallSeries3D)
            { 
                WaterfallSeries3D surf = series as WaterfallSeries3D;
                if (surf.m_wireframeStyle != WaterfallWireframeType.None)
                {
                    list = khrkm(x, y, width, height, gridWidth, gridHeight, surf.m_lineStyleWireframe, surf.m_wireframeStyle, steps, stepIndex, gridWidth, gridHeight, surf.m_palette.m_type == PaletteType.Gradient, reverse);
                }
            }
            else if (series is IntensitySeriesBase)
            { 
                IntensitySeriesBase surf = series as IntensitySeriesBase;
                if (surf.m_wireframeType != QualityType.None)
                {
                    list = khrkl(x, y, width, height, surf.m_lineStyleWireframe, ExtensionsClass.xcxeo(surf.m_wireframeType), steps, stepIndex, gridWidth, gridHeight, surf.m_palette.m_type == PaletteType.Gradient, reverse);
                }

            }

            if (list != null)
            {
                DrawData comb = m_rd.CombineDrawData(list, false, true);
                m_rd.DrawWithDrawData(comb);
                DrawData.Dispose(comb);
            }
        }

        /// <summary>
        /// When the legend box shows checkboxes, draws a checkbox of size qqfhw at x,y that shows
        /// whether the series is visible. The adjusted box, rounded to whole pixels, is stored in
        /// the series' qqfni.vkbur. When khryr returns false the stored box is reset to Empty
        /// instead.
        /// </summary>
        private void khrkj(object series, int x, int y, int index, LegendBoxBase legendBox)
        {
            //Start drawing checkbox
            if (legendBox.m_bShowCheckboxes)
            {
                bool cbChecked = false;
                int dx = x;
                int dy = y;

                RectangleRD checkBoxSize = new RectangleRD(dx, dy, legendBox.qqfhw, legendBox.qqfhw);
                if (this.khryr(legendBox, ref checkBoxSize, false)) 
                {
                    if (series is SeriesBase3D)
                    {
                        cbChecked = (series as SeriesBase3D).m_bVisible;
                        (series as SeriesBase3D).qqfni.vkbur = new RectangleRD((int)checkBoxSize.X, (int)checkBoxSize.Y, (int)checkBoxSize.Width, (int)checkBoxSize.Height);
                    }
                    else if (series is SeriesBaseXY)
                    {
                        cbChecked = (series as SeriesBaseXY).m_bVisible;
                        (series as SeriesBaseXY).qqfni.vkbur = new RectangleRD((int)checkBoxSize.X, (int)checkBoxSize.Y, (int)checkBoxSize.Width, (int)checkBoxSize.Height);
                    }
                    else if (series is PointLineSeriesPolar)
                    {
                        cbChecked = (series as PointLineSeriesPolar).m_bVisible;
                        (series as PointLineSeriesPolar).qqfni.vkbur = new RectangleRD((int)checkBoxSize.X, (int)checkBoxSize.Y, (int)checkBoxSize.Width, (int)checkBoxSize.Height);
                    }
                    else if (series is PersistentSeriesRenderingIntensityLayer)
                    {
                        // Persistent intensity layers are always drawn checked, and no box is
                        // stored for them.
                        cbChecked = true;
                    }

                    // Clipping to the adjusted box cuts a partly accepted checkbox to that box.
                    RectangleRD oldClip = m_rd.GetClipRect();
                    m_rd.SetClipRect(checkBoxSize);
                    m_rd.DrawCheckBox(dx, dy, legendBox.qqfhw, legendBox.qqfhg, cbChecked, legendBox.qqfha, legendBox.qqfhb);
                    m_rd.SetClipRect(oldClip);
                }
                else
                {
                    //Update checkbox position for mouse detection
                    if (series is SeriesBase3D)
                    {
                        (series as SeriesBase3D).qqfni.vkbur = RectangleRD.Empty;
                    }
                    else if (series is SeriesBaseXY)
                    {
                        (series as SeriesBaseXY).qqfni.vkbur = RectangleRD.Empty;
                    }
                    else if (series is PointLineSeriesPolar)
                    {
                        (series as PointLineSeriesPolar).qqfni.vkbur = RectangleRD.Empty;
                    }
                }
            }
        }

        /// <summary>
        /// Queues one legend entry's text in the cell for column and row, shifted by the margin and
        /// by the scroll offsets. For example, x 10, margin 4, column 2, columnWidth 80 and scrollX
        /// 30 give dx 144. Null or empty text queues nothing. columnHidden is set to false and is
        /// not changed afterwards.
        /// </summary>
        private void khrkk(LegendBoxBase legendBox, int x, int y, int column, int row, int columnWidth, int rowHeight, int scrollX, int scrollY, int margin,
            SharedFont font, ColorRD color, List<eexfg> labels, int labelIndex, out bool columnHidden, List<BatchTextDrawItem> textItems)
        {
            columnHidden = false; //Column is totally hidden

            if (labels[labelIndex].hendd == null)
            {
                return;
            }
            string str = labels[labelIndex].hendd ?? ""; 
            if (string.IsNullOrEmpty(str))
            {
                return;
            }

            int dx = x + margin + column * columnWidth - scrollX;
            int dy = y + margin + row * rowHeight - scrollY;

            RectangleRD textSize = dsvcm.Invoke(str, font);
            RectangleRD textHitTestSize = new RectangleRD(dx, dy, textSize.Width, textSize.Height);

            if (khryr(legendBox, ref textHitTestSize, false))
            {

                // If khryr narrowed the box below the measured width, the text and box are passed
                // to khryp by ref before queuing.
                if (textHitTestSize.Width < textSize.Width)
                {
                    //Clip overflowing title
                    khryp(ref str, font, dsvcm, ref textHitTestSize, dx);
                }

                textItems.Add(new BatchTextDrawItem(legendBox, null, str, new PointFloat(dx, dy), font, color, Alignment.Near, Alignment.Near, 0.0, ref labels[labelIndex].hende));
            }
        }

        /// <summary>
        /// Builds the wireframe or dot sample for one palette step from a copy of the series line
        /// style, so per-step color changes leave the series style alone. Dot types go to khrkr or
        /// khrks with false as the first argument, y raised by height, and the width cut by half a
        /// grid cell. Wireframe types go to khrkt or khrkp, with reverse passed on. Plain Dots
        /// never use the gradient flag, and None returns null.
        /// </summary>
        private List<DrawData> khrkl(float x, float y, float width, float height, LineStyle lineStyle, SurfaceWireframeType3D wireframeType, List<PaletteStep> steps, int stepIndex,
            float gridWidth, float gridHeight, bool gradient, bool reverse)
        {
            //copy linestyle here (as they have different default params (we don't want to disturb other server mode drawing here which may have different lline style (such as mesh wireframe)).
            LineStyle lsXRange = new LineStyle((IChartNode)null);
            lsXRange.qqfef = lineStyle.qqfef;
            lsXRange.m_enumPattern = lineStyle.m_enumPattern;
            lsXRange.qqfeq = eexeg.nyjwf; //don't draw ends
            lsXRange.m_dWidth = lineStyle.m_dWidth;

            // For WireframePalettedByY the line takes this step's color, but only when stepIndex
            // is within steps.
            if (wireframeType == SurfaceWireframeType3D.WireframePalettedByY)
            {
                if (stepIndex < steps.Count)
                {
                    lsXRange.qqfef = steps[stepIndex].qqfef;
                }
            }

            List<DrawData> list = null;
            switch (wireframeType)
            {
                case SurfaceWireframeType3D.Dots:
                    list = khrkr(false, x, y - height, gridWidth, gridHeight, width - gridWidth / 2, height, wireframeType, lsXRange.qqfef, steps, stepIndex, false, reverse);
                    break;
                case SurfaceWireframeType3D.DotsPalettedByY:
                case SurfaceWireframeType3D.DotsPalettedByValue:
                    list = khrkr(false, x, y - height, gridWidth, gridHeight, width - gridWidth / 2, height, wireframeType, lsXRange.qqfef, steps, stepIndex, gradient, reverse);
                    break;
                case SurfaceWireframeType3D.DotsSourcePointColored:
                    list = khrks(false, x, y - height, width - gridWidth / 2, height, gridWidth, gridHeight);
                    break;

                case SurfaceWireframeType3D.Wireframe:
                case SurfaceWireframeType3D.WireframePalettedByY:
                case SurfaceWireframeType3D.WireframePalettedByValue:
                    list = khrkt(x, y, width, height, gridWidth, gridHeight, wireframeType, steps, stepIndex, lsXRange, gradient, reverse);
                    break;
                case SurfaceWireframeType3D.WireframeSourcePointColored:
                    list = khrkp(x, y, width, height, gridWidth, gridHeight, wireframeType, lsXRange);
                    break;
                case SurfaceWireframeType3D.None:
                    break;
            }
            // The copied style is disposed before the list is returned.
            lsXRange.Dispose();
            return list;
        }

        /// <summary>
        /// Waterfall counterpart of khrkl. Its three wireframe types map onto the matching
        /// SurfaceWireframeType3D values for khrkt and khrkp. Any other value, None included,
        /// returns null.
        /// </summary>
        private List<DrawData> khrkm(float x, float y, float width, float height, float gridWidth, float gridHeight, LineStyle lineStyle, WaterfallWireframeType wireframeType, 
            List<PaletteStep> steps, int stepIndex, float cellWidth, float cellHeight, bool gradient, bool reverse)
        {
            //copy linestyle here (as they have different default params (we don't want to disturb other server mode drawing here which may have different lline style (such as mesh wireframe)).
            LineStyle lsXRange = new LineStyle((IChartNode)null);
            lsXRange.qqfef = lineStyle.qqfef;
            lsXRange.m_enumPattern = lineStyle.m_enumPattern;
            lsXRange.qqfeq = eexeg.nyjwf; //don't draw ends
            lsXRange.m_dWidth = lineStyle.m_dWidth;

            if (wireframeType == WaterfallWireframeType.WireframePalettedByY)
            {
                if (stepIndex < steps.Count)
                {
                    lsXRange.qqfef = steps[stepIndex].qqfef;
                }
            }

            List<DrawData> list = null;
            switch (wireframeType)
            {
                case WaterfallWireframeType.Wireframe:
                    list = khrkt(x, y, width, height, gridWidth, gridHeight, SurfaceWireframeType3D.Wireframe, steps, stepIndex, lsXRange, gradient, reverse);
                    break;
                case WaterfallWireframeType.WireframePalettedByY:
                    list = khrkt(x, y, width, height, gridWidth, gridHeight, SurfaceWireframeType3D.WireframePalettedByY, steps, stepIndex, lsXRange, gradient, reverse);
                    break;
                case WaterfallWireframeType.WireframeSourcePointColored:
                    list = khrkp(x, y, width, height, gridWidth, gridHeight, SurfaceWireframeType3D.WireframeSourcePointColored, lsXRange);
                    break;
            }
            lsXRange.Dispose();
            return list;
        }

        /// <summary>
        /// Counterpart of khrkl, reached from khrkg for the horizontal scale bar. Dot types pass
        /// true as the first argument, keep y, and cut the height rather than the width by half a
        /// grid cell. Wireframe types go to khrku or khrkq. It takes no reverse flag and does not
        /// replace the line color per step.
        /// </summary>
        private List<DrawData> khrkn(float x, float y, float width, float height, float gridWidth, float gridHeight, LineStyle lineStyle, SurfaceWireframeType3D wireframeType, 
            List<PaletteStep> steps, int stepIndex, bool gradient)
        {
            //copy linestyle here (as they have different default params (we don't want to disturb other server mode drawing here which may have different lline style (such as mesh wireframe)).
            LineStyle lsXRange = new LineStyle((IChartNode)null);
            lsXRange.qqfef = lineStyle.qqfef;
            lsXRange.m_enumPattern = lineStyle.m_enumPattern;
            lsXRange.qqfeq = eexeg.nyjwf; //don't draw ends
            lsXRange.m_dWidth = lineStyle.m_dWidth;

            List<DrawData> list = null;
            switch (wireframeType)
            {
                case SurfaceWireframeType3D.Dots:
                    list = khrkr(true, x, y, gridWidth, gridHeight, width, height - gridHeight / 2, wireframeType, lsXRange.qqfef, steps, stepIndex, false, false);
                    break;
                case SurfaceWireframeType3D.DotsPalettedByY:
                case SurfaceWireframeType3D.DotsPalettedByValue:
                    list = khrkr(true, x, y, gridWidth, gridHeight, width, height - gridHeight / 2, wireframeType, lsXRange.qqfef, steps, stepIndex, gradient, false);
                    break;
                case SurfaceWireframeType3D.DotsSourcePointColored:
                    list = khrks(true, x, y, width, height, gridWidth, gridHeight);
                    break;
                case SurfaceWireframeType3D.Wireframe:
                case SurfaceWireframeType3D.WireframePalettedByY:
                case SurfaceWireframeType3D.WireframePalettedByValue:
                    list = khrku(x, y, width, height, gridWidth, gridHeight, wireframeType, steps, stepIndex, lsXRange, gradient);
                    break;
                case SurfaceWireframeType3D.WireframeSourcePointColored:
                    list = khrkq(x, y, width, height, gridWidth, gridHeight, wireframeType, lsXRange);
                    break;
                case SurfaceWireframeType3D.None:
                    break;
            }
            lsXRange.Dispose();
            return list;
        }
    }
}
