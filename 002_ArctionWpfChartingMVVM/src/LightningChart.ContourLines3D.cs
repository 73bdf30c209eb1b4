/*
 * Builds draw items for the legend scale of a paletted series and for the wireframe lines or dots
 * drawn over a 3D series grid. BuildViewSurfacePaletteInternal lays out a gradient bar from the
 * palette steps, with optional solid rectangles at step boundaries and value labels below the bar,
 * and fills caller-owned lists along the way. Update3DContourLines checks the series type and
 * wireframe setting, then passes a copied line style to ByMesh or ByWaterfall, which pick a line
 * or dot builder. Colours are blended with CalculateGradient using a 0–100 fraction. Every item
 * built here is queued with rdxsi.AddDrawItem.
 */
using Arction.RenderingDefinitions;
using Arction.Wpf.ChartingMVVM.Series3D;
using Arction.Wpf.ChartingMVVM.SeriesXY;
using Arction.Wpf.ChartingMVVM.Views;
using System;
using System.Collections.Generic;
using System.Drawing.Drawing2D;
using System.Windows;
using System.Windows.Controls;

namespace Arction.Wpf.ChartingMVVM
{
    public sealed partial class LightningChart : ContentControl, IWeakEventListener, IChartNode, IChartNodeInt, IDisposable
    {
        /// <summary>
        /// Appends the boundary rectangles to refRectArr and refFillArr, the labels to
        /// refLegendItemArr and dataTextArr, and queues a gradient polyline spanning rcFScale.
        /// arrSteps must hold at least one step, because its first and last entries are read
        /// without a check. The palette minimum and each step's m_dMaxValue set both the gradient
        /// stops and how far along the scale each boundary and label sits.
        /// </summary>
        private void BuildViewSurfacePaletteInternal(int iPosX, int iPosY, int iSurfaceHeight, object obj, LegendBoxBase colorBox, double penWidth, string strLabelNumberFormat, RectangleRD rcFScale, ValueRangePalette iPalette, List<PaletteStep> arrSteps, PointInt pointFRelativeScalePosition, List<PaletteLabelEntry> refLegendItemArr, List<BatchTextDrawItem> dataTextArr, List<RectangleRD> refRectArr, List<Fill> refFillArr)
        {
            LegendBoxSurfaces legendBoxSurfaces = GetLegendBoxSurfaces(colorBox);
            // num is the width of each boundary rectangle. The type checks below replace it, and
            // zero means no rectangles are added.
            float num = (float)penWidth;
            float scaleHeight = legendBoxSurfaces.m_iScaleSizeDim2;
            ColorRD textColor = colorBox.ValueLabelColor;
            SharedFont font = colorBox.m_fontValueText;
            // Twice the scale border width is added to the label Y so that labels sit below the
            // border as well as the scale.
            int borderOffset = legendBoxSurfaces.m_iScaleBorderWidth * 2;
            if (obj is WaterfallSeries3D)
            {
                num = (float)((((WaterfallSeries3D)obj).m_contourLineStyle == 0) ? 0.0 : penWidth);
            }
            else if (obj is SurfaceGridSeries3D)
            {
                num = (float)((((SurfaceGridSeries3D)obj).m_contourLineType == 0) ? 0.0 : penWidth);
            }
            else if (obj is SurfaceMeshSeries3D)
            {
                num = (float)((((SurfaceMeshSeries3D)obj).m_contourLineType == 0) ? 0.0 : penWidth);
            }
            else if (obj is IntensitySeriesBase)
            {
                IntensitySeriesBase intensitySeriesBase = (IntensitySeriesBase)obj;
                // For intensity series penWidth is ignored: 2 for a wireframe with contour lines,
                // otherwise 1 with contour lines and 0 without.
                if (intensitySeriesBase.m_wireframeType == SurfaceWireframeType.Wireframe && intensitySeriesBase.m_contourLineType != 0)
                {
                    num = 2f;
                }
                else
                {
                    num = (intensitySeriesBase.m_contourLineType == 0) ? 0f : 1f;
                }
                IntensityMeshSeries.CheckSeries(intensitySeriesBase);
            }
            // The gradient is drawn as one polyline from the top-left to the bottom-right corner
            // of rcFScale, stroked with the brush built below.
            BatchPolylineDrawItem batchPolylineDrawItem = new BatchPolylineDrawItem(BatchPolylineDrawItem.DrawItemType.GradientLine);
            PointFloat[] pts = new PointFloat[2]
            {
                new PointFloat(rcFScale.Location.X, rcFScale.Location.Y),
                new PointFloat(rcFScale.Right, rcFScale.Bottom)
            };
            batchPolylineDrawItem.SetPoints(pts);
            int count = arrSteps.Count;
            // The end colours given here are only a start, because InterpolationColors replaces
            // them at the end. Angle 0 makes the gradient run horizontally across rcFScale.
            LinearGradientBrush linearGradientBrush = new LinearGradientBrush(ExtensionsClass.ToWinFormsRectangle(rcFScale), ExtensionsClass.ToWinFormsColor(arrSteps[0].Color), ExtensionsClass.ToWinFormsColor(arrSteps[count - 1].Color), 0f);
            linearGradientBrush.WrapMode = WrapMode.TileFlipX;
            // At least two stops are allocated so that a one-step palette can still get the
            // closing stop at position 1 further down.
            ColorBlend colorBlend = new ColorBlend(Math.Max(count, 2));
            // num2 is the running X offset of the current step's left edge inside the scale. x and
            // num3 are the absolute scale origin.
            float num2 = pointFRelativeScalePosition.X;
            float y = pointFRelativeScalePosition.Y;
            float x = iPosX + num2;
            float num3 = iPosY + y;
            // num4 is the value span from the palette minimum to the last step's maximum. num6 is
            // the pixel width of step 0. Example: minimum 0, step maxima 10, 20, 40 and width 200
            // give a span of 40 and num6 = 200*10/40 = 50.
            double num4 = arrSteps[count - 1].m_dMaxValue - iPalette.m_dMinValue;
            double width = rcFScale.Width;
            double num5 = Math.Abs(arrSteps[0].m_dMaxValue - iPalette.m_dMinValue);
            float num6 = (float)(width * num5 / num4);
            if (0f < num)
            {
                // Rectangle at the right edge of step 0, coloured as step 0.
                RectangleRD item = new RectangleRD(x + num6, num3, num, scaleHeight);
                Fill item2 = new Fill(null);
                item2.Color = GetColorFromPalettedSeries(obj, arrSteps, 0);
                item2.m_enumGradientFillType = GradientFill.Solid;
                item2.m_enumStyle = RectFillStyle.ColorOnly;
                refRectArr.Add(item);
                refFillArr.Add(item2);
            }
            // Same span as num4, used as the denominator for the normalised gradient stop
            // positions.
            double num7 = arrSteps[count - 1].m_dMaxValue - iPalette.m_dMinValue;
            double minValue = iPalette.m_dMinValue;
            for (int i = 0; i < count; i++)
            {
                colorBlend.Colors[i] = ExtensionsClass.ToWinFormsColor(arrSteps[i].Color);
                // A stop's position is its upper bound as a fraction of the span. In the example
                // the positions are 0.25, 0.5 and 1.
                colorBlend.Positions[i] = (float)((arrSteps[i].m_dMaxValue - minValue) / num7);
                // Step 0's label is the palette minimum, placed at the left end of the scale. Each
                // later step takes the helper's text for the previous step, which marks the
                // boundary where the current step begins.
                string text = iPalette.m_dMinValue.ToString(strLabelNumberFormat);
                if (0 < i)
                {
                    text = LegendLabelHelper.GetLegendLabelTextForPaletteStep(obj, iPalette, i - 1);
                    // Width of step i in pixels, from the value gap to the previous step. In the
                    // example step 1 is 10*200/40 = 50 and step 2 is 20*200/40 = 100.
                    num5 = arrSteps[i].m_dMaxValue - arrSteps[i - 1].m_dMaxValue;
                    num6 = (float)(num5 * width / num4);
                }
                else
                {
                    // GDI+ requires blend positions to start at exactly 0 and end at exactly 1, or
                    // assigning InterpolationColors throws. Step 0's computed position is its
                    // upper bound, so it is overridden here. With several steps the last position
                    // is exactly 1 because num7 runs to the last step's maximum.
                    colorBlend.Positions[0] = 0f;
                }
                // Each step except the last gets a solid rectangle at its right edge, at the
                // running offset plus the step width, in that step's colour.
                if (0f < num && i < count - 1)
                {
                    RectangleRD item3 = new RectangleRD(iPosX + num2 + num6, num3, num, scaleHeight);
                    Fill item4 = new Fill(null);
                    item4.Color = GetColorFromPalettedSeries(obj, arrSteps, i);
                    item4.m_enumGradientFillType = GradientFill.Solid;
                    item4.m_enumStyle = RectFillStyle.ColorOnly;
                    refRectArr.Add(item3);
                    refFillArr.Add(item4);
                }
                // The label is centred on the step's left edge and placed below the scale and
                // surface heights. The rectangle location is truncated to whole pixels for the
                // duplicate checks, while the text is drawn at the float position.
                RectangleRD rcMeasuredSize = rdxnq(text, font);
                float x2 = iPosX + num2 - rcMeasuredSize.Width / 2f;
                float num8 = iPosY + pointFRelativeScalePosition.Y + iSurfaceHeight + scaleHeight + borderOffset;
                rcMeasuredSize.Location = new PointFloat((int)x2, (int)num8);
                // Labels of steps before the last are kept only when IsDuplicatePaletteValueText
                // does not report them against entries already recorded. Step 0 obeys the
                // palette's minimum-label flag, and later steps obey their own flag.
                if (i < count - 1 && !IsDuplicatePaletteValueText(refLegendItemArr, rcMeasuredSize))
                {
                    if ((i == 0) ? iPalette.m_bShowMinValueLegendLabel : arrSteps[i].m_bShowLegendLabel)
                    {
                        // The entry is added first so that the draw item can take the new entry's
                        // m_extraData by reference.
                        refLegendItemArr.Add(new PaletteLabelEntry(text, rcMeasuredSize, false));
                        BatchTextDrawItem item5 = new BatchTextDrawItem((object)legendBoxSurfaces, null, text, new PointFloat(x2, num8), font, textColor, Alignment.Near, Alignment.Near, 0.0, ref refLegendItemArr[refLegendItemArr.Count - 1].m_extraData);
                        item5.m_rectFTextMeasured = rdxnq(text, font);
                        dataTextArr.Add(item5);
                    }
                }
                else if (i == count - 1)
                {
                    string text2 = LegendLabelHelper.GetLegendLabelTextForPaletteStep(obj, iPalette, count - 1);
                    RectangleRD rcMeasuredSize2 = rdxnq(text2, font);
                    rcMeasuredSize2.Location = new PointFloat((int)(x2 + num6 + num), (int)num8);
                    if (arrSteps[count - 1].m_bShowLegendLabel && !IsDuplicatePaletteValueText(refLegendItemArr, rcMeasuredSize))
                    {
                        if (!IsDuplicatePaletteValueText(new List<PaletteLabelEntry> { new PaletteLabelEntry(text, rcMeasuredSize, false) }, rcMeasuredSize2))
                        {
                            refLegendItemArr.Add(new PaletteLabelEntry(text, rcMeasuredSize, false));
                            BatchTextDrawItem item6 = new BatchTextDrawItem((object)legendBoxSurfaces, null, text, new PointFloat(x2, num8), font, textColor, Alignment.Near, Alignment.Near, 0.0, ref refLegendItemArr[refLegendItemArr.Count - 1].m_extraData);
                            item6.m_rectFTextMeasured = rdxnq(text, font);
                            dataTextArr.Add(item6);
                        }
                    }
                }
                // The offset moves past the step and its boundary rectangle, so the rectangles
                // push later steps and labels to the right. The gradient stops, however, depend
                // only on values.
                num2 += num6 + num;
            }
            // The label for the scale's right end is centred on the final offset. It is recorded
            // with an empty rectangle.
            if (arrSteps[count - 1].m_bShowLegendLabel)
            {
                string text3 = LegendLabelHelper.GetLegendLabelTextForPaletteStep(obj, iPalette, count - 1);
                RectangleRD rcMeasuredSize3 = rdxnq(text3, font);
                refLegendItemArr.Add(new PaletteLabelEntry(text3, RectangleRD.Empty, false));
                BatchTextDrawItem item7 = new BatchTextDrawItem((object)legendBoxSurfaces, null, text3, new PointFloat(iPosX + num2 - rcMeasuredSize3.Width / 2f, iPosY + pointFRelativeScalePosition.Y + iSurfaceHeight + scaleHeight + borderOffset), font, textColor, Alignment.Near, Alignment.Near, 0.0, ref refLegendItemArr[refLegendItemArr.Count - 1].m_extraData);
                item7.m_rectFTextMeasured = rdxnq(text3, font);
                dataTextArr.Add(item7);
            }
            if (count == 1)
            {
                // A single step is drawn as one flat colour from 0 to 1.
                colorBlend.Colors[1] = colorBlend.Colors[0];
                colorBlend.Positions[1] = 1f;
            }
            // Assigning the blend here needs positions starting at 0 and ending at 1, which the
            // step-0 override and the single-step branch above provide.
            linearGradientBrush.InterpolationColors = colorBlend;
            batchPolylineDrawItem.m_brushLine = linearGradientBrush;
            rdxsi.AddDrawItem(batchPolylineDrawItem, true);
        }

        /// <summary>
        /// Draws the wireframe of a surface grid, surface mesh, waterfall or intensity series over
        /// the area from (x, y) with size width by height and the given step spacing. Nothing is
        /// drawn when obj is none of these types or its wireframe type is zero. A gradient palette
        /// makes the line builders blend between neighbouring step colours.
        /// </summary>
        private void Update3DContourLines(object obj, float x, float y, float stepX, float stepY, float width, float height, List<PaletteStep> arrSteps, int iPaletteStepIndex)
        {
            List<BatchPolylineDrawItem> list = null;
            if (obj is SurfaceGridSeries3D)
            {
                SurfaceGridSeries3D surfaceGridSeries3D = obj as SurfaceGridSeries3D;
                if (surfaceGridSeries3D.m_wireframeType != 0)
                {
                    list = Update3DContourLinesInternalByMesh(x, y, width, height, stepX, stepY, surfaceGridSeries3D.m_lineStyleWireframe, surfaceGridSeries3D.m_wireframeType, arrSteps, iPaletteStepIndex, surfaceGridSeries3D.m_palette.m_type == PaletteType.Gradient);
                }
            }
            else if (obj is SurfaceMeshSeries3D)
            {
                SurfaceMeshSeries3D surfaceMeshSeries3D = obj as SurfaceMeshSeries3D;
                if (surfaceMeshSeries3D.m_wireframeType != 0)
                {
                    list = Update3DContourLinesInternalByMesh(x, y, width, height, stepX, stepY, surfaceMeshSeries3D.m_lineStyleWireframe, surfaceMeshSeries3D.m_wireframeType, arrSteps, iPaletteStepIndex, surfaceMeshSeries3D.m_palette.m_type == PaletteType.Gradient);
                }
            }
            else if (obj is WaterfallSeries3D)
            {
                WaterfallSeries3D waterfallSeries3D = obj as WaterfallSeries3D;
                if (waterfallSeries3D.m_wireframeStyle != 0)
                {
                    list = Update3DContourLinesInternalByWaterfall(x, y, width, height, stepX, stepY, waterfallSeries3D.m_lineStyleWireframe, waterfallSeries3D.m_wireframeStyle, arrSteps, iPaletteStepIndex, waterfallSeries3D.m_palette.m_type == PaletteType.Gradient);
                }
            }
            else if (obj is IntensitySeriesBase)
            {
                IntensitySeriesBase intensitySeriesBase = obj as IntensitySeriesBase;
                if (intensitySeriesBase.m_wireframeType != 0)
                {
                    // Intensity series keep a 2D wireframe enum, which is converted to the 3D enum
                    // that the mesh builder expects.
                    list = Update3DContourLinesInternalByMesh(x, y, width, height, stepX, stepY, intensitySeriesBase.m_lineStyleWireframe, ExtensionsClass.ToSurfaceWireframeType3D(intensitySeriesBase.m_wireframeType), arrSteps, iPaletteStepIndex, intensitySeriesBase.m_palette.m_type == PaletteType.Gradient);
                }
            }
            // list stays null when no wireframe applies, and then nothing is queued.
            if (list != null)
            {
                foreach (BatchPolylineDrawItem item in list)
                {
                    rdxsi.AddDrawItem(item, true);
                }
            }
        }

        /// <summary>
        /// Waterfall counterpart of the mesh dispatcher. It builds a private LineStyle copy so that
        /// builders which recolour it leave the series' own wireframe style unchanged. The copy is
        /// disposed after the items are built.
        /// </summary>
        private List<BatchPolylineDrawItem> Update3DContourLinesInternalByWaterfall(float startX, float startZ, float lengthX, float lengthZ, float stepX, float stepZ, LineStyle wireframeLine, WaterfallWireframeType wireframeType, List<PaletteStep> arrSteps, int iPaletteStepIndex, bool bGradient)
        {
            LineStyle lineStyle = new LineStyle(null);
            lineStyle.Color = wireframeLine.Color;
            lineStyle.m_enumPattern = wireframeLine.m_enumPattern;
            lineStyle.m_dWidth = wireframeLine.m_dWidth;
            if (wireframeType == WaterfallWireframeType.WireframePalettedByY)
            {
                // Paletted-by-Y lines take the current palette step's colour instead of the
                // wireframe colour.
                lineStyle.Color = arrSteps[iPaletteStepIndex].Color;
            }
            List<BatchPolylineDrawItem> result = null;
            switch (wireframeType)
            {
                case WaterfallWireframeType.Wireframe:
                    result = Update3DContourLinesInternal(startX, startZ, lengthX, lengthZ, stepX, stepZ, SurfaceWireframeType3D.Wireframe, arrSteps, iPaletteStepIndex, lineStyle, bGradient);
                    break;
                case WaterfallWireframeType.WireframePalettedByY:
                    result = Update3DContourLinesInternal(startX, startZ, lengthX, lengthZ, stepX, stepZ, SurfaceWireframeType3D.WireframePalettedByY, arrSteps, iPaletteStepIndex, lineStyle, bGradient);
                    break;
                case WaterfallWireframeType.WireframeSourcePointColored:
                    result = Update3DContourLinesInternalSourcePointColored(startX, startZ, lengthX, lengthZ, stepX, stepZ, SurfaceWireframeType3D.WireframeSourcePointColored, lineStyle);
                    break;
                case WaterfallWireframeType.None:
                    break;
            }
            lineStyle.Dispose();
            return result;
        }

        /// <summary>
        /// Copies the wireframe colour, pattern and width into a private LineStyle, forces system
        /// anti-aliasing, and picks a dot or line builder by type. Every call here uses bStart true
        /// for the dot builders. ByDots takes the steps before the lengths, unlike the other
        /// builders.
        /// </summary>
        private List<BatchPolylineDrawItem> Update3DContourLinesInternalByMesh(float startX, float startZ, float lengthX, float lengthZ, float stepX, float stepZ, LineStyle wireFrameLine, SurfaceWireframeType3D wireFrameType, List<PaletteStep> arrSteps, int iPaletteStepIndex, bool bGradient)
        {
            LineStyle lineStyle = new LineStyle(null);
            lineStyle.Color = wireFrameLine.Color;
            lineStyle.m_enumPattern = wireFrameLine.m_enumPattern;
            lineStyle.RenderAntiAliasing = RenderAntiAliasingMode.System;
            lineStyle.m_dWidth = wireFrameLine.m_dWidth;
            List<BatchPolylineDrawItem> result = null;
            switch (wireFrameType)
            {
                case SurfaceWireframeType3D.Dots:
                    // Plain dots get the wireframe colour and no gradient. The Z length is cut by
                    // half a step so that the dot rows, which sit at cell centres, stay inside the
                    // area.
                    result = Update3DContourLinesInternalByDots(true, startX, startZ, stepX, stepZ, lengthX, lengthZ - stepZ / 2f, wireFrameType, lineStyle.Color, arrSteps, iPaletteStepIndex, false, false);
                    break;
                case SurfaceWireframeType3D.DotsPalettedByY:
                case SurfaceWireframeType3D.DotsPalettedByValue:
                    // bGradient is passed as the alternate flag, but ByDots clears it for any type
                    // other than DotsPalettedByY.
                    result = Update3DContourLinesInternalByDots(true, startX, startZ, stepX, stepZ, lengthX, lengthZ - stepZ / 2f, wireFrameType, lineStyle.Color, arrSteps, iPaletteStepIndex, bGradient, false);
                    break;
                case SurfaceWireframeType3D.DotsSourcePointColored:
                    result = Update3DContourLinesInternalByDotsSourcePointColored(true, startX, startZ, lengthX, lengthZ, stepX, stepZ);
                    break;
                case SurfaceWireframeType3D.Wireframe:
                case SurfaceWireframeType3D.WireframePalettedByY:
                case SurfaceWireframeType3D.WireframePalettedByValue:
                    result = Update3DContourLinesInternal(startX, startZ, lengthX, lengthZ, stepX, stepZ, wireFrameType, arrSteps, iPaletteStepIndex, lineStyle, bGradient);
                    break;
                case SurfaceWireframeType3D.WireframeSourcePointColored:
                    result = Update3DContourLinesInternalSourcePointColored(startX, startZ, lengthX, lengthZ, stepX, stepZ, wireFrameType, lineStyle);
                    break;
                case SurfaceWireframeType3D.None:
                    break;
            }
            lineStyle.Dispose();
            return result;
        }

        /// <summary>
        /// Colours lines by position along Z using ColorSpectrumArray. The Z length is split into
        /// Length-1 equal bands, and a line takes a blend between its band's two end colours.
        /// Example: 5 spectrum colours and lengthZ 100 give bands of 25, so z 30 lies in band 1 at
        /// fraction (30-25)/25*100 = 20.
        /// </summary>
        private List<BatchPolylineDrawItem> Update3DContourLinesInternalSourcePointColored(float startX, float startZ, float lengthX, float lengthZ, float stepX, float stepZ, SurfaceWireframeType3D wireFrameType, LineStyle ls)
        {
            List<BatchPolylineDrawItem> list = new List<BatchPolylineDrawItem>();
            ColorRD red = ColorRD.Red;
            ColorRD violet = ColorRD.Violet;
            PointFloat[] pts = new PointFloat[2];
            int num = ColorSpectrumArray.Length;
            float num2 = lengthZ / (num - 1);
            float num3 = startZ;
            int num4 = 0;
            // Full-width lines along X at each Z step, each in one colour from its Z position.
            for (float num5 = startZ; num5 < startZ + lengthZ; num5 += stepZ)
            {
                // The band index moves forward by at most one band per row.
                if (num3 + num2 < num5)
                {
                    num3 += num2;
                    num4++;
                }
                double fraction = (num5 - num3) / num2 * 100f;
                red = ColorSpectrumArray[num4];
                violet = ColorSpectrumArray[num4 + 1];
                pts[0] = new PointFloat(startX, num5);
                pts[1] = new PointFloat(startX + lengthX, num5);
                // A fresh LineStyle is made per line because each line has its own colour. It
                // copies the pattern and anti-aliasing settings and is disposed once the item
                // exists.
                LineStyle ls2 = new LineStyle(null);
                ls2.Color = red.CalculateGradient(violet, fraction);
                ls2.m_enumAntiAliasing = ls.m_enumAntiAliasing;
                ls2.RenderAntiAliasing = ls.RenderAntiAliasing;
                ls2.m_enumPattern = ls.m_enumPattern;
                ls2.m_dWidth = ls.m_dWidth;
                ls2.m_iPatternScale = ls.m_iPatternScale;
                list.Add(rdxsi.ToPolylineWithColorLineStrip(pts, true, ls2, false));
                ls2.Dispose();
            }
            // Lines along Z are drawn as one segment per Z step so that the colour can change
            // along each line.
            for (float num6 = startX; num6 < startX + lengthX; num6 += stepX)
            {
                num3 = startZ;
                num4 = 0;
                for (float num7 = startZ; num7 < startZ + lengthZ; num7 += stepZ)
                {
                    // The last segment is moved back so that it ends exactly at startZ + lengthZ.
                    // The following increment then ends the loop.
                    if (startZ + lengthZ < num7 + stepZ)
                    {
                        num7 = startZ + lengthZ - stepZ;
                    }
                    if (num3 + num2 < num7)
                    {
                        num3 += num2;
                        num4++;
                    }
                    double fraction2 = (num7 - num3) / num2 * 100f;
                    red = ColorSpectrumArray[num4];
                    violet = ColorSpectrumArray[num4 + 1];
                    pts[0] = new PointFloat(num6, num7);
                    pts[1] = new PointFloat(num6, num7 + stepZ);
                    LineStyle ls3 = new LineStyle(null);
                    ls3.Color = red.CalculateGradient(violet, fraction2);
                    ls3.m_enumAntiAliasing = ls.m_enumAntiAliasing;
                    ls3.RenderAntiAliasing = ls.RenderAntiAliasing;
                    ls3.m_enumPattern = ls.m_enumPattern;
                    ls3.m_dWidth = ls.m_dWidth;
                    ls3.m_iPatternScale = ls.m_iPatternScale;
                    list.Add(rdxsi.ToPolylineWithColorLineStrip(pts, true, ls3, false));
                    ls3.Dispose();
                }
            }
            return list;
        }

        /// <summary>
        /// Builds grid lines at each Z step along X and at each X step along Z. With bGradient,
        /// colours blend from the previous palette step's colour to the current one by column. For
        /// palette step 0 both colours are the same, so the result is flat.
        /// </summary>
        private List<BatchPolylineDrawItem> Update3DContourLinesInternal(float startX, float startZ, float lengthX, float lengthZ, float stepX, float stepZ, SurfaceWireframeType3D wireFrameType, List<PaletteStep> arrSteps, int iPaletteStepIndex, LineStyle ls, bool bGradient)
        {
            List<BatchPolylineDrawItem> list = new List<BatchPolylineDrawItem>();
            ColorRD color = arrSteps[iPaletteStepIndex].Color;
            ColorRD color2 = ((1 <= iPaletteStepIndex) ? arrSteps[iPaletteStepIndex - 1].Color : color);
            // A plain wireframe never uses a gradient and keeps the line style colour.
            if (wireFrameType == SurfaceWireframeType3D.Wireframe)
            {
                bGradient = false;
                color = ls.Color;
            }
            else if (wireFrameType == SurfaceWireframeType3D.WireframePalettedByY || wireFrameType == SurfaceWireframeType3D.WireframePalettedByValue)
            {
                // This recolours the LineStyle passed in, which in the calls shown is the
                // dispatcher's private copy.
                ls.Color = color;
            }
            PointFloat[] pts = new PointFloat[2];
            double num = 0.0;
            // num2 is the number of steps across X and is the denominator of the blend fraction.
            // Example: lengthX 100 and stepX 10 give 10, so segment k gets fraction 10k.
            double num2 = lengthX / stepX;
            for (float num3 = startZ; num3 < startZ + lengthZ; num3 += stepZ)
            {
                if (bGradient)
                {
                    num = 0.0;
                    // In gradient mode each row is split into stepX segments so that each can have
                    // its own colour. The bound stops one unit short of the right edge.
                    for (float num4 = startX; num4 < startX + lengthX - 1f; num4 += stepX)
                    {
                        // The last segment is moved back so that it ends at startX + lengthX - 1.
                        if (startX + lengthX - 1f < num4 + stepX)
                        {
                            num4 = startX + lengthX - stepX - 1f;
                        }
                        double fraction = 100.0 * num / num2;
                        pts[0] = new PointFloat(num4, num3);
                        pts[1] = new PointFloat(num4 + stepX, num3);
                        LineStyle ls2 = new LineStyle(null);
                        ls2.Color = color2.CalculateGradient(color, fraction);
                        ls2.m_enumAntiAliasing = ls.m_enumAntiAliasing;
                        ls2.RenderAntiAliasing = ls.RenderAntiAliasing;
                        ls2.m_enumPattern = ls.m_enumPattern;
                        ls2.m_dWidth = ls.m_dWidth;
                        ls2.m_iPatternScale = ls.m_iPatternScale;
                        list.Add(rdxsi.ToPolylineWithColorLineStrip(pts, true, ls2, false));
                        ls2.Dispose();
                        num++;
                    }
                }
                else
                {
                    // Without a gradient, each row is a single line with the shared style.
                    pts[0] = new PointFloat(startX, num3);
                    pts[1] = new PointFloat(startX + lengthX, num3);
                    list.Add(rdxsi.ToPolylineWithColorLineStrip(pts, true, ls, false));
                }
            }
            num = 0.0;
            num2 = lengthX / stepX;
            // Each column is one full-length line along Z. In gradient mode its colour comes from
            // the column counter, in the same way as the row segments.
            for (float num5 = startX; num5 < startX + lengthX; num5 += stepX)
            {
                pts[0] = new PointFloat(num5, startZ);
                pts[1] = new PointFloat(num5, startZ + lengthZ);
                if (bGradient)
                {
                    LineStyle ls3 = new LineStyle(null);
                    ls3.m_enumAntiAliasing = ls.m_enumAntiAliasing;
                    ls3.RenderAntiAliasing = ls.RenderAntiAliasing;
                    ls3.m_enumPattern = ls.m_enumPattern;
                    ls3.m_dWidth = ls.m_dWidth;
                    ls3.m_iPatternScale = ls.m_iPatternScale;
                    double fraction2 = 100.0 * num / num2;
                    ls3.Color = color2.CalculateGradient(color, fraction2);
                    list.Add(rdxsi.ToPolylineWithColorLineStrip(pts, true, ls3, false));
                    ls3.Dispose();
                    num++;
                }
                else
                {
                    list.Add(rdxsi.ToPolylineWithColorLineStrip(pts, true, ls, false));
                }
            }
            return list;
        }

        /// <summary>
        /// Builds one multipoint item of dots at cell centres coloured from ColorSpectrumArray. The
        /// arrays are sized as columns times rows, counting one more than length divided by step in
        /// each direction and at least 1. Example: lengthX 100 and stepX 10 give 11 columns. Slots
        /// that the loops do not reach keep their default values.
        /// </summary>
        private List<BatchPolylineDrawItem> Update3DContourLinesInternalByDotsSourcePointColored(bool bStart, float startX, float startZ, float lengthX, float lengthZ, float stepX, float stepZ)
        {
            List<BatchPolylineDrawItem> list = new List<BatchPolylineDrawItem>();
            ColorRD red = ColorRD.Red;
            ColorRD violet = ColorRD.Violet;
            float num = (int)(lengthX / stepX + 1f);
            float num2 = (int)(lengthZ / stepZ + 1f);
            int num3 = (int)(Math.Max(1f, num) * Math.Max(1f, num2));
            PointFloat[] array = new PointFloat[num3];
            ColorRD[] array2 = new ColorRD[num3];
            int num4 = 0;
            int num5 = ColorSpectrumArray.Length;
            if (bStart)
            {
                // With bStart, colour depends on Z, using bands of lengthZ/(Length-1). The rows
                // stop half a step before lengthZ so that the centre points stay inside.
                float num6 = lengthZ / (num5 - 1);
                for (float num7 = 0f; num7 < lengthX; num7 += stepX)
                {
                    float num8 = 0f;
                    int num9 = 0;
                    for (float num10 = 0f; num10 < lengthZ - stepZ / 2f; num10 += stepZ)
                    {
                        if (num8 + num6 < num10)
                        {
                            num8 += num6;
                            num9++;
                        }
                        double fraction = (num10 - num8) / num6 * 100f;
                        red = ColorSpectrumArray[num9];
                        violet = ColorSpectrumArray[num9 + 1];
                        array2[num4] = red.CalculateGradient(violet, fraction);
                        array[num4++] = new PointFloat(startX + num7 + stepX / 2f, startZ + num10 + stepZ / 2f);
                    }
                }
            }
            else
            {
                // Without bStart, rows run from lengthZ downward and colour depends on X, using
                // bands of lengthX/(Length-1).
                float num11 = lengthX / (num5 - 1);
                for (float num12 = lengthZ; 0f < num12 - stepZ / 2f; num12 -= stepZ)
                {
                    float num13 = 0f;
                    int num14 = 0;
                    for (float num15 = 0f; num15 < lengthX; num15 += stepX)
                    {
                        if (num13 + num11 < num15)
                        {
                            num13 += num11;
                            num14++;
                        }
                        double fraction2 = (num15 - num13) / num11 * 100f;
                        red = ColorSpectrumArray[num14];
                        violet = ColorSpectrumArray[num14 + 1];
                        array2[num4] = red.CalculateGradient(violet, fraction2);
                        array[num4++] = new PointFloat(startX + num15 + stepX / 2f, startZ + num12 - stepZ / 2f);
                    }
                }
            }
            list.Add(rdxsi.ToMultiPointWithColor(array, array2));
            return list;
        }

        /// <summary>
        /// Builds one multipoint item of dots at cell centres. Plain Dots use colorDefault, and the
        /// other types use the current palette step's colour. Only DotsPalettedByY with bAlternate
        /// blends from the previous step's colour to the current one, line by line.
        /// </summary>
        private List<BatchPolylineDrawItem> Update3DContourLinesInternalByDots(bool bStart, float startX, float startZ, float stepX, float stepZ, float lengthX, float lengthZ, SurfaceWireframeType3D wireType, ColorRD colorDefault, List<PaletteStep> arrSteps, int iPaletteStepIndex, bool bAlternate, bool bFast)
        {
            ColorRD colorRD = arrSteps[iPaletteStepIndex].Color;
            ColorRD color = ((1 <= iPaletteStepIndex) ? arrSteps[iPaletteStepIndex - 1].Color : colorRD);
            // num and num2 are the column and row counts, each one more than length divided by
            // step. They size the point arrays and serve as blend denominators.
            float num = (int)(lengthX / stepX + 1f);
            float num2 = (int)(lengthZ / stepZ + 1f);
            int num3 = (int)(Math.Max(1f, num) * Math.Max(1f, num2));
            if (wireType != SurfaceWireframeType3D.DotsPalettedByY)
            {
                bAlternate = false;
            }
            PointFloat[] array = new PointFloat[num3];
            ColorRD[] array2 = new ColorRD[num3];
            ColorRD color2 = colorRD;
            if (wireType == SurfaceWireframeType3D.Dots)
            {
                color2 = colorDefault;
            }
            double num4 = 0.0;
            int num5 = 0;
            if (bStart)
            {
                // Columns run from lengthX down to 0 inclusive. Example: lengthX 100 and stepX 10
                // give 11 columns, with blend fractions 0, 100/11, 200/11 and so on.
                for (float num6 = lengthX; 0f <= num6; num6 -= stepX)
                {
                    if (bAlternate)
                    {
                        double fraction = 100.0 * num4 / num;
                        color2 = color.CalculateGradient(colorRD, fraction);
                        num4 += 1.0;
                    }
                    for (float num7 = 0f; num7 < lengthZ; num7 += stepZ)
                    {
                        array2[num5] = color2;
                        array[num5++] = new PointFloat(startX + num6 + stepX / 2f, startZ + num7 + stepZ / 2f);
                    }
                }
            }
            else if (bFast)
            {
                // bFast fills rows upward from 0, placing each point half a step below its row
                // value.
                for (float num8 = 0f; num8 < lengthZ; num8 += stepZ)
                {
                    if (bAlternate)
                    {
                        double fraction2 = 100.0 * num4 / num2;
                        color2 = color.CalculateGradient(colorRD, fraction2);
                        num4 += 1.0;
                    }
                    for (float num9 = 0f; num9 < lengthX; num9 += stepX)
                    {
                        array2[num5] = color2;
                        array[num5++] = new PointFloat(startX + num9 + stepX / 2f, startZ + num8 - stepZ / 2f);
                    }
                }
            }
            else
            {
                // The default path fills rows downward from lengthZ and stops once a row's centre
                // would reach 0.
                for (float num10 = lengthZ; 0f < num10 - stepZ / 2f; num10 -= stepZ)
                {
                    if (bAlternate)
                    {
                        double fraction3 = 100.0 * num4 / num2;
                        color2 = color.CalculateGradient(colorRD, fraction3);
                        num4 += 1.0;
                    }
                    for (float num11 = 0f; num11 < lengthX; num11 += stepX)
                    {
                        array2[num5] = color2;
                        array[num5++] = new PointFloat(startX + num11 + stepX / 2f, startZ + num10 - stepZ / 2f);
                    }
                }
            }
            return new List<BatchPolylineDrawItem>(1) { rdxsi.ToMultiPointWithColor(array, array2) };
        }

        /// <summary>
        /// With FromSurfacePoints, the bounds are split from the top into Length-1 equal horizontal
        /// bands of ColorSpectrumArray. Each band is filled with the next colour and bordered with
        /// the current one. Example: height 120 and 5 colours give four bands of 30. Any other
        /// style draws the bounds once with the brush as given.
        /// </summary>
        private void OnFillOscilloscopeBorder(SurfaceFillStyle segmentFillType, RectangleRD rcSerieBounds, Fill brush, RectangleRD borderRect)
        {
            if (segmentFillType == SurfaceFillStyle.FromSurfacePoints)
            {
                float num = rcSerieBounds.Height / (ColorSpectrumArray.Length - 1);
                float num2 = rcSerieBounds.Y;
                for (int i = 0; i < ColorSpectrumArray.Length - 1; i++)
                {
                    RectangleRD rectangleRD = new RectangleRD(rcSerieBounds.X, num2, rcSerieBounds.Width, num);
                    // The same Fill is recoloured for every band, so it keeps the last band's
                    // colours after the loop.
                    brush.Color = ColorSpectrumArray[i + 1];
                    brush.BorderColor = ColorSpectrumArray[i];
                    DynamicsRectDrawMethod(rectangleRD, brush, true);
                    num2 += num;
                }
            }
            else
            {
                DynamicsRectDrawMethod(rcSerieBounds, brush, true);
            }
        }
    }
}
