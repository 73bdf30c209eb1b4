/*
 * Draws a palette scale legend for surface, waterfall and intensity series: a vertical stack of
 * colored bands, one per palette step. It also draws the legend checkbox token for a series.
 * DrawLegend1D sizes each band from its share of the palette's value range, fills it, overlays
 * wireframe lines through DrawSeriesLinesForLegendScale, adds optional separators and a border,
 * and queues value labels into the caller's positions and batchTextDrawItems lists instead of
 * drawing text. DrawSeriesLinesForLegendScale picks a line builder by series type, and
 * SurfaceScaleWithWireframeLines or WaterfallScaleWithWireframeLines choose a generator whose
 * LineDrawData is drawn with rdxsi.LineShape. Each draw replaces the rdxsi clip rectangle and
 * restores it afterwards, and band fills also overwrite m_viewXY.CoordsRectangleScreenUnclipped.
 * The checkbox flag sets the stacking direction: top to bottom when set, bottom to top when clear.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Windows;
using Arction.RenderingDefinitions;
using Arction.Wpf.ChartingMVVM.Views;
using Arction.Wpf.ChartingMVVM.Series3D;
using Arction.Wpf.ChartingMVVM.SeriesXY;

namespace Arction.Wpf.ChartingMVVM
{
    public sealed partial class LightningChart : System.Windows.Controls.ContentControl, System.Windows.IWeakEventListener, IChartNode, IChartNodeInt, System.IDisposable
    {
        #region draw legend

        /// <summary>
        /// Draws the scale for the series in sender at (x, y) offset by posInt, and appends its
        /// value labels to positions and batchTextDrawItems. Because SubStringExists is checked
        /// against positions, labels queued by earlier calls can suppress labels here. Nothing is
        /// drawn when the palette has no steps or when separators leave no height for color.
        /// </summary>
        void DrawLegend1D(int x, int y, int rowHeight, object sender, bool checkbox, double fCheckboxSize, ColorRD checkBoxColorTicks, SurfaceFillStyle surfaceFillStyle, ValueRangePalette vpStyle, LegendBoxBase lb, PointInt posInt, List<BatchTextBounds> positions, List<BatchTextDrawItem> batchTextDrawItems)
        {
            // Scale geometry comes from the legend box surfaces: border width, the two scale
            // dimensions, and the grid cell size that later sets wireframe line spacing.
            LegendBoxSurfaces lbs = GetLegendBoxSurfaces(lb);
            ColorRD fontColor = lb.m_colorValueText;
            SharedFont font = lb.m_fontValueText;

            int borderWidth = lbs.m_iScaleBorderWidth;
            SizeDoubleXY gridSize = lbs.m_sizeGrid;

            // The scale starts one rowHeight below posInt.Y, and space is reused below for label
            // and border positions.
            float space = posInt.Y + rowHeight;
            float checkBoxSpace = (float)fCheckboxSize;

            float topOffset = borderWidth;
            float height = lbs.m_iScaleSizeDim1;
            float width = lbs.m_iScaleSizeDim2;

            // The scale is inset by the border width on both axes, so the border drawn at the end
            // surrounds it.
            float xOffset = posInt.X + topOffset;
            float yOffset = space + topOffset;

            // For these four series types checkBoxSpace stops being the checkbox size and becomes
            // the thickness of the separator between bands: 1 pixel when contour lines are
            // enabled, 0 otherwise. Any other sender keeps fCheckboxSize as the separator
            // thickness.
            if (sender is WaterfallSeries3D)
            {
                checkBoxSpace = (sender as WaterfallSeries3D).m_contourLineStyle == ContourLineTypeWaterfall.None ? 0 : 1;

            }
            else if (sender is SurfaceGridSeries3D)
            {
                checkBoxSpace = (sender as SurfaceGridSeries3D).m_contourLineType == ContourLineType3D.None ? 0 : 1;

            }
            else if (sender is SurfaceMeshSeries3D)
            {
                checkBoxSpace = (sender as SurfaceMeshSeries3D).m_contourLineType == ContourLineType3D.None ? 0 : 1;

            }
            else if (sender is IntensitySeriesBase)
            {
                checkBoxSpace = (sender as IntensitySeriesBase).m_contourLineType == ContourLineTypeXY.None ? 0 : 1;

            }


            // Without checkbox the bands stack upward, so yOffset starts at the bottom edge of the
            // scale and each band subtracts its height before it is drawn.
            if (!checkbox)
            {
                yOffset += height;
            }

            float X = x + xOffset;

            //if palette doesn't match steps list, then rebuild it.
            if (vpStyle.Steps.Count != (vpStyle.m_listSteps != null ? vpStyle.m_listSteps.Count : 0))
                vpStyle.RebuildStepsList();
            //Draw scale surface
            List<PaletteStep> vpSteps = vpStyle.StepsList;
            int nSteps = vpSteps.Count;

            // Returning here happens before any Fill is created, so nothing needs disposing.
            if (nSteps < 1)
                return;

            //Calculates the primary screen space heights for each palette level
            //based on the values of each palette level.


            //Total value height.
            double totalValueRange = vpSteps[nSteps - 1].m_dMaxValue - vpStyle.m_dMinValue;
            //Legend height minus the space allocated for the contour line.
            double colorSurfaceHeight = height - ((nSteps - 1) * checkBoxSpace);
            string sValueForLegend = "";
            RectangleRD tBounds = RectangleRD.Empty;

            // colorSurfaceHeight is the scale height minus one separator per gap between bands.
            // For example, height 100 with 5 steps and 1-pixel separators leaves 96. If the
            // separators use up the whole height, nothing is drawn.
            if (colorSurfaceHeight <= 0)
                return;

            double sum = 0;
            
            // Band heights are truncated to whole pixels and the dropped fractions add up in sum.
            // The loop adds a pixel whenever sum reaches 1, so rounding loss does not accumulate.
            // Example: colorSurfaceHeight 100, palette minimum 0, step maxima 30.5, 61 and 100.
            // Band 0 gets 30 (sum 0.5), band 1 gets 30 plus the carried pixel, 31 (sum 0), and
            // band 2 gets 39, filling all 100 pixels.
            double value = Math.Abs(vpSteps[0].m_dMaxValue - vpStyle.m_dMinValue);
            sum = (colorSurfaceHeight * value) / totalValueRange;
            int h = (int)((colorSurfaceHeight * value) / totalValueRange);
            sum = sum - h;

            if (!checkbox)
            {
                // Bottom-up stacking moves up by the first band's height, so the band covers y +
                // yOffset to y + yOffset + h.
                yOffset -= h;

            }
            //Actual scale color surface stacking begins from top.
            float yScaleBottom = y + yOffset + h;

            // yScaleTop and yScaleBottom hold the scale's outer edges for the border. They are set
            // again after the loop according to the stacking direction.
            float yScaleTop = y + space;

            // Coordinates are cast to int, so the band lands on whole pixels.
            RectangleRD filledColorRect = new RectangleRD((float)((int)X), (float)((int)(y + yOffset)), (float)((int)width), (float)((int)h));
            // This fill is reused. It is recolored for the separator, disposed and recreated for
            // each later step, and disposed after the border is drawn.
            Fill f = ScaleSurface_CreateFill(surfaceFillStyle, vpStyle, vpSteps, checkBoxColorTicks, 0, false, checkbox);

            float coordsHW = (float)gridSize.Width;
            float coordsHH = (float)gridSize.Height;

            RectangleRD rg = filledColorRect;

            
            // ShouldDrawScaleLegeldColorSurface decides whether to draw and may adjust rg through
            // ref. The adjusted rectangle becomes both the unclipped coordinate rectangle for the
            // fill and the clip for the wireframe lines.
            if (ShouldDrawScaleLegeldColorSurface(lb, ref rg, true))
            {
                RectangleRD clippedungarea = new RectangleRD((int)rg.X, (int)rg.Y, (int)rg.Width, (int)rg.Height);
                m_viewXY.CoordsRectangleScreenUnclipped = clippedungarea;

                ScaleSurface_DrawFill(surfaceFillStyle, filledColorRect, f, clippedungarea);

                // The current rdxsi clip is saved and restored, so the wireframe lines stay inside
                // this band without affecting later drawing. The lines start at the band's bottom
                // edge (y + yOffset + h) and span h - 1 pixels upward.
                RectangleRD backupRect = rdxsi.GetClipRectangle();
                rdxsi.SetClipRectangle(rg);

                //DrawSeries axis lines

                DrawSeriesLinesForLegendScale(sender, X, y + yOffset + h, coordsHW, coordsHH, width, h - 1, vpSteps, 0,checkbox);

                rdxsi.SetClipRectangle(backupRect);
            }
            // A separator of checkBoxSpace pixels follows the first band. It goes above the band
            // when stacking upward, and below it (after skipping the band) when stacking downward.
            if (0 < checkBoxSpace)
            {
                if (!checkbox)
                {
                    yOffset -= checkBoxSpace;

                }
                else
                {
                    yOffset += h;
                }
                //Line separator
                filledColorRect = new RectangleRD((float)((int)X), (float)((int)(y + yOffset)), (float)((int)width), (float)((int)checkBoxSpace));

                // The separator reuses the step fill, switched to one solid color taken from
                // GetDataPointColor for this step.
                f.m_colorA = GetDataPointColor(sender, vpSteps, 0);
                f.m_enumGradientFillType = GradientFill.Solid;
                f.m_enumStyle = RectFillStyle.ColorOnly;

                rg = new RectangleRD(filledColorRect.X, filledColorRect.Y, filledColorRect.Width, filledColorRect.Height);
                if (ShouldDrawScaleLegeldColorSurface(lb, ref rg, true))
                {
                    // The separator saves CoordsRectangleScreenUnclipped before drawing and puts
                    // the previous value back after.
                    RectangleRD coordsRectCache = m_viewXY.CoordsRectangleScreenUnclipped;
                    m_viewXY.CoordsRectangleScreenUnclipped = new RectangleRD((int)rg.X, (int)rg.Y, (int)rg.Width, (int)rg.Height);
                    ScaleSurface_DrawFill(filledColorRect, f, true);
                    m_viewXY.CoordsRectangleScreenUnclipped = coordsRectCache;
                }
                // In downward stacking yOffset now moves past the separator, so the next band
                // starts below it.
                if (checkbox)
                {
                    yOffset += checkBoxSpace;

                }
            }
            else
            {
                // With no separator, downward stacking only needs to skip the first band's height.
                if (checkbox)
                {
                    yOffset += h;

                }
            }

            string sValue = "";
            // Index -1 asks GetLabelText for the label at the palette minimum. It sits at the
            // bottom edge of the scale when stacking upward and at the top edge when stacking
            // downward.
            sValue = ValueRangePaletteScale.GetLabelText(sender, vpStyle, -1);
            tBounds = rdxnq(sValue, font);
            // Labels sit to the right of the scale, one rowHeight plus the border width past its
            // right edge.
            float labelX = X + width + rowHeight + topOffset;
            float yOffsetCoord = y + space + height + topOffset;

            if (checkbox)
            {
                yOffsetCoord = y + space + topOffset;//for ticks
            }
            tBounds.Location = new PointFloat((int)labelX, (int)yOffsetCoord);
            // The bounds entry must be added before the draw item, because the draw item is built
            // from a ref to that entry's loc field.
            if (vpStyle.m_bShowMinValueLegendLabel)
            {
                positions.Add(new BatchTextBounds(sValue, tBounds,false));
                batchTextDrawItems.Add(new BatchTextDrawItem(lbs,null, sValue, new PointFloat(labelX, yOffsetCoord), font, fontColor, Alignment.MiddleLeft, Alignment.Far, 0, ref positions[positions.Count - 1].loc));
            }
                
            //Iterate foreach item in the palette
            for (int i = 1; i < nSteps; i++)
            {
                //Calculate the Y start position for each palette level
                value = (vpSteps[i].m_dMaxValue - vpSteps[i - 1].m_dMaxValue);
                // Band i's height is its value range's share of colorSurfaceHeight, truncated. The
                // fraction goes into sum and becomes an extra pixel once sum reaches 1, as in the
                // example above.
                double x2 = (value * colorSurfaceHeight) / totalValueRange;
                h = (int)x2;
                x2 -= h;

                sum += x2;

                if (sum >= 1)
                {
                    h += 1;
                    sum -= 1;
                }
                //Stack scale color surface.

                if (!checkbox)
                {
                    // Bottom-up stacking moves up by this band's height before drawing it.
                    yOffset -= h;

                }
                yOffsetCoord = y + yOffset;
                filledColorRect = new RectangleRD((int)X, (int)yOffsetCoord, (int)width, (int)h);


                // The previous step's fill is disposed before a new one is created for step i.
                if (f != null)
                    f.Dispose();

                f = ScaleSurface_CreateFill(surfaceFillStyle, vpStyle, vpSteps, checkBoxColorTicks, i, false,checkbox);

                rg = filledColorRect;
                // Same sequence as step 0: fill within the adjusted rectangle, then wireframe
                // lines clipped to it, then the clip restored.
                if (ShouldDrawScaleLegeldColorSurface(lb, ref rg, true))
                {
                    RectangleRD clippedungarea = new RectangleRD((int)rg.X, (int)rg.Y, (int)rg.Width, (int)rg.Height);
                    m_viewXY.CoordsRectangleScreenUnclipped = clippedungarea;

                    ScaleSurface_DrawFill(surfaceFillStyle, filledColorRect, f, clippedungarea);

                    RectangleRD backupRect = rdxsi.GetClipRectangle();
                    rdxsi.SetClipRectangle(rg);
                    //Draw axis lines
                    DrawSeriesLinesForLegendScale(sender, X, yOffsetCoord + h, coordsHW, coordsHH, width, h - 1, vpSteps, i, checkbox);

                    rdxsi.SetClipRectangle(backupRect);
                }


                // Bottom-up stacking reserves the separator above the band. Downward stacking
                // first moves past the band just drawn.
                if (!checkbox)
                {
                    yOffset -= checkBoxSpace;

                }
                else
                {
                    yOffset += h;
                }
                yOffsetCoord = y + yOffset;
                // Separators go only between bands, so none follows the last step. The fill is
                // recolored to step i's data point color.
                if (0 < checkBoxSpace && i < nSteps - 1)
                {
                    //Line separator
                    filledColorRect = new RectangleRD((int)X, (int)(yOffsetCoord), (int)width, (int)checkBoxSpace);
                    f.m_colorA = GetDataPointColor(sender, vpSteps, i);
                    f.m_enumStyle = RectFillStyle.ColorOnly;
                    f.m_enumGradientFillType = GradientFill.Solid;

                    rg = new RectangleRD(filledColorRect.X, filledColorRect.Y, filledColorRect.Width, filledColorRect.Height);
                    if (ShouldDrawScaleLegeldColorSurface(lb, ref rg, true))
                    {
                        RectangleRD coordsRectCache = m_viewXY.CoordsRectangleScreenUnclipped;
                        m_viewXY.CoordsRectangleScreenUnclipped = new RectangleRD((int)rg.X, (int)rg.Y, (int)rg.Width, (int)rg.Height);
                        ScaleSurface_DrawFill(filledColorRect, f, true);
                        m_viewXY.CoordsRectangleScreenUnclipped = coordsRectCache;
                    }
                }
                yOffsetCoord = y + yOffset;

                // The label for index i - 1 marks the boundary between bands i - 1 and i. Its y is
                // placed at that boundary, shifted by half a separator thickness.
                sValueForLegend = ValueRangePaletteScale.GetLabelText(sender, vpStyle, i - 1);
                tBounds = rdxnq(sValueForLegend, font);

                if (!checkbox)
                {
                    yOffsetCoord = yOffsetCoord + checkBoxSpace + h + checkBoxSpace / 2;
                }
                else
                {
                    yOffsetCoord = yOffsetCoord - h + checkBoxSpace / 2;
                }
                tBounds.Location = new PointFloat((int)labelX, (int)yOffsetCoord);

                // Intermediate labels are skipped when SubStringExists matches their bounds
                // against labels already queued, or when step i - 1 has m_bShowLegendLabel off.
                if (i < nSteps - 1 && !SubStringExists(positions, tBounds))
                {
                    if (vpSteps[i - 1].m_bShowLegendLabel)
                    {
                        positions.Add(new BatchTextBounds(sValueForLegend, tBounds,false));
                        var d =new BatchTextDrawItem(lbs, null, sValueForLegend, new PointFloat(labelX, yOffsetCoord), font, fontColor, Alignment.MiddleLeft, Alignment.Far, 0, ref positions[positions.Count - 1].loc);
                        d.m_rectFTextMeasured = rdxnq(sValueForLegend, font);
                        batchTextDrawItems.Add(d);
                    }
                }
                else if (i == nSteps-1)
                {
                    // On the last step, the boundary label between the last two bands is queued
                    // only when three conditions hold: the last step shows labels, SubStringExists
                    // finds no match in positions, and the label does not match tSizes. tSizes
                    // holds the maximum-value label's bounds, placed at y + space + rowHeight and
                    // shifted by half its text height.
                    string sVal = ValueRangePaletteScale.GetLabelText(sender, vpStyle, nSteps-1);
                    RectangleRD tSizes = rdxnq(sVal, font);
                    float scalrY = y + space + rowHeight;
                    if (checkbox)
                    {
                        scalrY += tSizes.Height / 2;
                    }
                    else
                    {
                        scalrY -= tSizes.Height / 2;
                    }
                    tSizes.Location = new PointFloat((int)labelX, (int)(scalrY));
                    if (vpSteps[nSteps - 1].m_bShowLegendLabel && !SubStringExists(positions, tBounds))
                    {
                        if (!SubStringExists(new List<BatchTextBounds>() {new BatchTextBounds(sValueForLegend, tBounds,false) }, tSizes))
                        {
                            positions.Add(new BatchTextBounds(sValueForLegend, tBounds,false));
                            var d= new BatchTextDrawItem(lbs, null, sValueForLegend, new PointFloat(labelX, yOffsetCoord), font, fontColor, Alignment.MiddleLeft, Alignment.Far, 0, ref positions[positions.Count - 1].loc);
                            d.m_rectFTextMeasured = rdxnq(sValueForLegend, font);
                            batchTextDrawItems.Add(d);
                        }
                    }
                }

                // Downward stacking skips the separator slot after this band, so the next band
                // starts past it.
                if (checkbox)
                {
                    yOffset += checkBoxSpace;

                }
            }

            // filledColorRect now holds the last rectangle assigned. Its top or bottom becomes the
            // scale's far edge and the y of the maximum-value label.
            if (!checkbox)
            {
                yScaleTop = filledColorRect.Y;
                yOffsetCoord = yScaleTop;

            }
            else
            {
                yScaleTop += topOffset;
                yScaleBottom = filledColorRect.Y + filledColorRect.Height;
                yOffsetCoord = yScaleBottom;
            }

            //Draw scale value text for last item.
            if (vpSteps[nSteps - 1].m_bShowLegendLabel)
            {
                // The maximum-value label is queued with empty bounds and is not checked with
                // SubStringExists.
                sValueForLegend = ValueRangePaletteScale.GetLabelText(sender, vpStyle, nSteps-1);
                tBounds = rdxnq(sValueForLegend, font);

                positions.Add(new BatchTextBounds(sValueForLegend, RectangleRD.Empty,false));
                var bNew= new BatchTextDrawItem(lbs, null, sValueForLegend, new PointFloat(labelX, yOffsetCoord), font, fontColor, Alignment.MiddleLeft, Alignment.Far, 0, ref positions[positions.Count - 1].loc);
                bNew.m_rectFTextMeasured = rdxnq(sValueForLegend, font);
                batchTextDrawItems.Add(bNew);
            }
            //Calculate and draw the spectrum's bounding rectangle.
            float yBoundRectTop, clipX, clipR, clipB;
            RectangleRD rKeepClip;
            // The border lies half a border width outside the scale on every side. The +1 in width
            // and height keeps the right and bottom edge coordinates inside rKeepClip.
            yBoundRectTop = yScaleTop - topOffset / 2;
            clipX = X - topOffset / 2;
            clipR = X + width + topOffset / 2;
            clipB = yScaleBottom + topOffset / 2;

            rKeepClip = new RectangleRD(clipX, yBoundRectTop, clipR - clipX + 1, clipB - yBoundRectTop + 1);
            
            if (ShouldDrawScaleLegeldColorSurface(lb, ref rKeepClip, true))
            {
                // The border uses the legend's outer border color, a width equal to the border
                // width, and no antialiasing.
                LineStyle ls = new LineStyle(null);
                ls.m_colorA = lbs.m_outerBorderColor;
                ls.m_dWidth = topOffset;
                ls.m_enumPattern = LinePattern.Solid;
                ls.m_enumAntiAliasing = LineAntialias.None;
                ls.m_enumSegmentLengthUnits = CoordUnits.Pixels;
                RectangleRD clipBackup = rdxsi.GetClipRectangle();
                rdxsi.SetClipRectangle(rKeepClip);


                // The inner LineShape builds line data from eight points covering the four edges,
                // with the horizontal edges extended by half a border width at each end. The outer
                // LineShape call draws that data.
                rdxsi.LineShape(rdxsi.LineShape(new PointFloat[] {
                        new PointFloat(clipX- topOffset / 2, yBoundRectTop),
                        new PointFloat(clipR + topOffset / 2, yBoundRectTop),
                        new PointFloat(clipR, yBoundRectTop),
                        new PointFloat(clipR, clipB),
                        new PointFloat(clipX - topOffset / 2, clipB),
                        new PointFloat(clipR + topOffset / 2, clipB),
                        new PointFloat(clipX, clipB),
                        new PointFloat(clipX, yBoundRectTop)
                        }, true, ls, false), true);

                rdxsi.SetClipRectangle(clipBackup);

                ls.Dispose();
            }
            // Disposes the fill of the last step.
            if (f != null)
                f.Dispose();
        }

        /// <summary>
        /// Draws the series' visibility checkbox at (x, y) when the legend box shows checkboxes; it
        /// is checked when the series' m_bVisible is set. For 3D and XY series the checkbox
        /// rectangle is also stored on the series' legend box token. Any other object gets an
        /// unchecked box and no stored rectangle.
        /// </summary>
        void DrawSeriesLegendToken1D(object ctrl, int x, int y, int rowHeight, LegendBoxBase lb)
        {
            if (lb.m_bShowCheckboxes)
            {
                bool isChecked = false;
                int xOffset = x;
                int yOffset = y;
                if(ctrl is SeriesBase3D)
                {
                    isChecked = (ctrl as SeriesBase3D).m_bVisible;
                    (ctrl as SeriesBase3D).m_legendBoxToken.CheckboxRectangle = new RectangleRD((float)xOffset, (float)yOffset, (float)lb.m_iCheckboxSize, (float)lb.m_iCheckboxSize); 
                }
                else if(ctrl is SeriesBaseXY)
                {
                    isChecked = (ctrl as SeriesBaseXY).m_bVisible;
                    (ctrl as SeriesBaseXY).m_legendBoxToken.CheckboxRectangle = new RectangleRD((float)xOffset, (float)yOffset, (float)lb.m_iCheckboxSize, (float)lb.m_iCheckboxSize);
                }

                RectangleRD clippedungarea = new RectangleRD((float)xOffset, (float)yOffset, (float)lb.m_iCheckboxSize, (float)lb.m_iCheckboxSize);
                // Drawing is clipped to the checkbox rectangle as adjusted by
                // ShouldDrawScaleLegeldColorSurface, and the previous clip is restored afterwards.
                if (ShouldDrawScaleLegeldColorSurface(lb, ref clippedungarea, true))
                {
                    RectangleRD cr = rdxsi.GetClipRectangle();
                    rdxsi.SetClipRectangle(clippedungarea);

                    rdxsi.DrawCheckbox(xOffset, yOffset, lb.m_iCheckboxSize, lb.m_checkboxColor, isChecked, lb.m_checkboxBackgroundColor, lb.m_checkboxBorderColor);

                    rdxsi.SetClipRectangle(cr);
                }
            }
        }


        //EACH SERIES DRAWS THE LINE ONTO LEGENDBOX
        void DrawSeriesLinesForLegendScale(object ctrl, float xOffset, float yOffset, float surfaceCoordsWidth, float surfaceCoordsHeight, float surfaceScreenWidth, float scaleValueChangedScreenHeight, List<PaletteStep> vpSteps, int valueRangePaletteStepIndex, bool checkbox)
        {
            // Overlays one band's wireframe lines for the series in ctrl. Each supported series
            // type with its wireframe enabled gets line data from the matching builder, and the
            // gradient flag is set when its palette type is Gradient. Unsupported types or
            // disabled wireframes draw nothing.
            List<LineDrawData> lineDrawData = null;

            if (ctrl is SurfaceGridSeries3D)
            {
                SurfaceGridSeries3D series = ctrl as SurfaceGridSeries3D;
                if (series.m_wireframeType != SurfaceWireframeType3D.None)
                {
                    lineDrawData = SurfaceScaleWithWireframeLines(xOffset, yOffset, surfaceScreenWidth, scaleValueChangedScreenHeight, series.m_lineStyleWireframe, series.m_wireframeType, vpSteps, valueRangePaletteStepIndex, surfaceCoordsWidth, surfaceCoordsHeight, series.m_palette.m_type == PaletteType.Gradient, checkbox);
                }
            }
            else if (ctrl is SurfaceMeshSeries3D)
            {
                SurfaceMeshSeries3D series = ctrl as SurfaceMeshSeries3D;
                if (series.m_wireframeType != SurfaceWireframeType3D.None)
                {
                    lineDrawData = SurfaceScaleWithWireframeLines(xOffset, yOffset, surfaceScreenWidth, scaleValueChangedScreenHeight, series.m_lineStyleWireframe, series.m_wireframeType, vpSteps, valueRangePaletteStepIndex, surfaceCoordsWidth, surfaceCoordsHeight, series.m_palette.m_type == PaletteType.Gradient, checkbox);
                }
            }
            else if (ctrl is WaterfallSeries3D)
            {
                WaterfallSeries3D series = ctrl as WaterfallSeries3D;
                if (series.m_wireframeStyle != WaterfallWireframeType.None)
                {
                    lineDrawData = WaterfallScaleWithWireframeLines(xOffset, yOffset, surfaceScreenWidth, scaleValueChangedScreenHeight, surfaceCoordsWidth, surfaceCoordsHeight, series.m_lineStyleWireframe, series.m_wireframeStyle, vpSteps, valueRangePaletteStepIndex, surfaceCoordsWidth, surfaceCoordsHeight, series.m_palette.m_type == PaletteType.Gradient, checkbox);
                }
            }
            else if (ctrl is IntensitySeriesBase)
            {
               // Intensity series use a 2D wireframe enum, which is converted to the 3D enum so
               // they share the surface builder.
               IntensitySeriesBase series = ctrl as IntensitySeriesBase;
               if (series.m_wireframeType != SurfaceWireframeType.None)
               {
                   lineDrawData =
                       SurfaceScaleWithWireframeLines(xOffset, yOffset, surfaceScreenWidth, scaleValueChangedScreenHeight,
                           series.m_lineStyleWireframe, series.m_wireframeType.Convert(),
                           vpSteps, valueRangePaletteStepIndex, surfaceCoordsWidth, surfaceCoordsHeight,
                           series.m_palette.m_type == PaletteType.Gradient, checkbox);
               }
            }
            // Each LineDrawData is drawn in turn under the clip rectangle the caller set.
            if (lineDrawData != null)
            {
                foreach (LineDrawData data in lineDrawData)
                {
                    rdxsi.LineShape(data, true);
                }
            }
        }



        /// <summary>
        /// Builds wireframe line data for one band of a surface or intensity series. A fresh
        /// LineStyle copies the series' color, pattern and width, with pixel segment units. The
        /// copy matters because SurfaceScaleWithWireframeLines_SourcePoints overwrites m_colorA of
        /// the style it receives. WireframePalettedByY takes the current step's color when the
        /// index is within the step list. Returns null for None or any unlisted type.
        /// </summary>
        List<LineDrawData> SurfaceScaleWithWireframeLines(float x, float y, float surfaceScreenWidth, float scaleValueChangedScreenHeight, LineStyle lineStyle, SurfaceWireframeType3D wireFrameType, List<PaletteStep> vpSteps, int valueRangePaletteStepIndex, float surfaceCoordsWidth, float surfaceCoordsHeight, bool paletteIsGradient, bool checkbox)
        {
            LineStyle ls = new LineStyle(null);
            ls.m_colorA = lineStyle.m_colorA;
            ls.m_enumPattern = lineStyle.m_enumPattern;
            ls.m_enumSegmentLengthUnits = CoordUnits.Pixels;
            ls.m_dWidth = lineStyle.m_dWidth;

            if (wireFrameType == SurfaceWireframeType3D.WireframePalettedByY &&
                valueRangePaletteStepIndex < vpSteps.Count)
                ls.m_colorA = vpSteps[valueRangePaletteStepIndex].m_colorA;

            List<LineDrawData> lineDrawData = null;
            switch (wireFrameType)
            {
                case SurfaceWireframeType3D.None:
                default:
                    break;
                // Dot types receive the band's top edge (y minus the band height) and a width
                // shortened by half a grid cell. Plain Dots never uses the gradient.
                case SurfaceWireframeType3D.Dots:
                    lineDrawData = SurfaceScaleWithWireframeLines_Dots(false, x, y - scaleValueChangedScreenHeight,
                        surfaceCoordsWidth, surfaceCoordsHeight,
                        surfaceScreenWidth - surfaceCoordsWidth / 2, scaleValueChangedScreenHeight,
                        wireFrameType, ls.m_colorA, vpSteps, valueRangePaletteStepIndex, false,checkbox);
                    break;
                case SurfaceWireframeType3D.DotsPalettedByY:
                case SurfaceWireframeType3D.DotsPalettedByValue:
                    lineDrawData = SurfaceScaleWithWireframeLines_Dots(false, x, y - scaleValueChangedScreenHeight,
                        surfaceCoordsWidth, surfaceCoordsHeight, surfaceScreenWidth - surfaceCoordsWidth / 2,
                        scaleValueChangedScreenHeight,
                        wireFrameType, ls.m_colorA, vpSteps, valueRangePaletteStepIndex, paletteIsGradient, checkbox);
                    break;
                case SurfaceWireframeType3D.DotsSourcePointColored:
                    lineDrawData = SurfaceScaleWithWireframeLines_DotsSourcePointColored(false,
                        x, y - scaleValueChangedScreenHeight, surfaceScreenWidth - surfaceCoordsWidth / 2,
                        scaleValueChangedScreenHeight, surfaceCoordsWidth, surfaceCoordsHeight);
                    break;
                // The three wireframe types share one builder, which chooses fixed or palette
                // colors from wireFrameType.
                case SurfaceWireframeType3D.Wireframe:
                case SurfaceWireframeType3D.WireframePalettedByY:
                case SurfaceWireframeType3D.WireframePalettedByValue:
                    lineDrawData = SurfaceScaleWithWireframeLines_SourcePoints(x, y, surfaceScreenWidth,
                        scaleValueChangedScreenHeight, surfaceCoordsWidth, surfaceCoordsHeight,
                        wireFrameType, vpSteps, valueRangePaletteStepIndex, ls, paletteIsGradient, checkbox);
                    break;
                case SurfaceWireframeType3D.WireframeSourcePointColored:
                    lineDrawData = SurfaceScaleWithWireframeLines_SourcePointColored(x, y, surfaceScreenWidth,
                        scaleValueChangedScreenHeight, surfaceCoordsWidth, surfaceCoordsHeight, wireFrameType, ls);
                    break;
            }

            // The copied style is disposed once the line data has been built.
            ls.Dispose();

            return lineDrawData;
        }

        /// <summary>
        /// Waterfall counterpart of SurfaceScaleWithWireframeLines: it maps each waterfall
        /// wireframe type to the matching surface type and reuses the same builders. For
        /// WireframePalettedByY, valueRangePaletteStepIndex must be a valid index into vpSteps. Any
        /// other type returns null.
        /// </summary>
        List<LineDrawData> WaterfallScaleWithWireframeLines(float x, float y, float surfaceScreenWidth, float scaleValueChangedScreenHeight, float surfaceCoordsWidth, float surfaceCoordsHeight, LineStyle lineStyle, WaterfallWireframeType wireframeStyle, List<PaletteStep> vpSteps, int valueRangePaletteStepIndex, float linesCoordsWidth, float linesCoordsHeight, bool paletteIsGradient, bool checkbox)
        {
            LineStyle ls = new LineStyle(null);
            ls.m_colorA = lineStyle.m_colorA;
            ls.m_enumPattern = lineStyle.m_enumPattern;
            ls.m_enumSegmentLengthUnits = CoordUnits.Pixels;
            ls.m_dWidth = lineStyle.m_dWidth;
            if (wireframeStyle == WaterfallWireframeType.WireframePalettedByY)
            {
                ls.m_colorA = vpSteps[valueRangePaletteStepIndex].m_colorA;
            }

            List<LineDrawData> lineDrawData = null;
            switch (wireframeStyle)
            {
                case WaterfallWireframeType.Wireframe:
                    lineDrawData = SurfaceScaleWithWireframeLines_SourcePoints(x, y, surfaceScreenWidth, scaleValueChangedScreenHeight, surfaceCoordsWidth, surfaceCoordsHeight, SurfaceWireframeType3D.Wireframe, vpSteps, valueRangePaletteStepIndex, ls, paletteIsGradient, checkbox);
                    break;
                case WaterfallWireframeType.WireframePalettedByY:
                    lineDrawData = SurfaceScaleWithWireframeLines_SourcePoints(x, y, surfaceScreenWidth, scaleValueChangedScreenHeight, surfaceCoordsWidth, surfaceCoordsHeight, SurfaceWireframeType3D.WireframePalettedByY, vpSteps, valueRangePaletteStepIndex, ls, paletteIsGradient, checkbox);
                    break;
                case WaterfallWireframeType.WireframeSourcePointColored:
                    lineDrawData =
                        SurfaceScaleWithWireframeLines_SourcePointColored(x, y, surfaceScreenWidth,
                            scaleValueChangedScreenHeight, surfaceCoordsWidth, surfaceCoordsHeight,
                            SurfaceWireframeType3D.WireframeSourcePointColored, ls);
                    break;
            }

            ls.Dispose();

            return lineDrawData;
        }

        /// <summary>
        /// Colors the wireframe across the spectrum regardless of the palette. The width is split
        /// into ColorSpectrumArray.Length - 1 equal ranges, and each line's color is interpolated
        /// between the two spectrum entries around its x. Vertical lines come every
        /// surfaceCoordsWidth pixels. Horizontal lines come every surfaceCoordsHeight pixels upward
        /// and are built from one-cell segments, so each segment gets its own color.
        /// </summary>
        List<LineDrawData> SurfaceScaleWithWireframeLines_SourcePointColored(float x, float y, float surfaceScreenWidth, float scaleValueChangedScreenHeight, float surfaceCoordsWidth, float surfaceCoordsHeight, SurfaceWireframeType3D wireframeType, LineStyle lineStyleWireframe)
        {
            List<LineDrawData> lineDrawData = new List<LineDrawData>();

            ColorRD clrStart = ColorRD.Red;
            ColorRD clrEnd = ColorRD.Violet;

            PointFloat[] p = new PointFloat[2];

            // Lines start one pixel above the band's bottom edge.
            y -= 1;
            //Handle X-lines
            int nRangeCount = ColorSpectrumArray.Length;
            float spectrumSizePerRange = (float)(surfaceScreenWidth / (nRangeCount - 1));
            float rangeStart = x;

            int iRange = 0;


            //Draw lines
            for (float xcoord = x; xcoord < x + surfaceScreenWidth; xcoord += surfaceCoordsWidth)
            {
                //Calculate color range and lerp
                if (rangeStart + spectrumSizePerRange < xcoord)
                {
                    // Once x passes the current range's end, rangeStart moves forward by one range
                    // per line.
                    rangeStart += spectrumSizePerRange;
                    iRange++;
                }
                // lerp is the position within the current range in percent. Example: width 100 and
                // 5 spectrum colors give 25-pixel ranges. A line at x + 30 falls in range 1 with
                // lerp (30 - 25) / 25 * 100 = 20, that is 20% from color 1 toward color 2.
                double lerp = (xcoord - rangeStart) / spectrumSizePerRange * 100.0;
                clrStart = ColorSpectrumArray[iRange];
                clrEnd = ColorSpectrumArray[iRange + 1];

                p[0] = new PointFloat((float)xcoord, (float)y);
                p[1] = new PointFloat((float)xcoord, (float)(y - scaleValueChangedScreenHeight));

                LineStyle ls = new LineStyle(null);
                ls.m_colorA = clrStart.CalculateGradient(clrEnd, lerp);
                ls.m_enumAntiAliasing = lineStyleWireframe.m_enumAntiAliasing;
                ls.m_enumSegmentLengthUnits = lineStyleWireframe.m_enumSegmentLengthUnits;
                ls.m_enumPattern = lineStyleWireframe.m_enumPattern;
                ls.m_dWidth = lineStyleWireframe.m_dWidth;
                ls.m_iPatternScale = lineStyleWireframe.m_iPatternScale;

                lineDrawData.Add(rdxsi.LineShape(p, true, ls, false));

                ls.Dispose();
            }


            //Handle Y-lines
            for (float ycoord = y; y - scaleValueChangedScreenHeight < ycoord; ycoord -= surfaceCoordsHeight)
            {
                // Each horizontal row restarts the spectrum walk from the left edge.
                rangeStart = x;
                iRange = 0;
                for (float xcoord = x; xcoord < x + surfaceScreenWidth; xcoord += surfaceCoordsWidth)
                {
                    // The last segment in a row is pulled back to end exactly at the right edge,
                    // which also makes the loop stop after it.
                    if (x + surfaceScreenWidth < xcoord + surfaceCoordsWidth)
                    {
                        xcoord = x + surfaceScreenWidth - surfaceCoordsWidth;
                    }
                    //Calculate color range and lerp
                    if (rangeStart + spectrumSizePerRange < xcoord)
                    {
                        rangeStart += spectrumSizePerRange;
                        iRange++;
                    }
                    double lerp = (xcoord - rangeStart) / spectrumSizePerRange * 100.0;
                    clrStart = ColorSpectrumArray[iRange];
                    clrEnd = ColorSpectrumArray[iRange + 1];

                    p[0] = new PointFloat((float)xcoord, (float)ycoord);
                    p[1] = new PointFloat((float)(xcoord + surfaceCoordsWidth), (float)ycoord);

                    LineStyle ls = new LineStyle(null);
                    ls.m_colorA = clrStart.CalculateGradient(clrEnd, lerp);
                    ls.m_enumAntiAliasing = lineStyleWireframe.m_enumAntiAliasing;
                    ls.m_enumSegmentLengthUnits = lineStyleWireframe.m_enumSegmentLengthUnits;
                    ls.m_enumPattern = lineStyleWireframe.m_enumPattern;
                    ls.m_dWidth = lineStyleWireframe.m_dWidth;
                    ls.m_iPatternScale = lineStyleWireframe.m_iPatternScale;

                    lineDrawData.Add(rdxsi.LineShape(p, true, ls, false));

                    ls.Dispose();
                }
            }

            return lineDrawData;
        }

        /// <summary>
        /// Builds wireframe line data for one band using palette colors. Wireframe uses the style's
        /// own color with no gradient. The paletted types recolor the style to the step's color,
        /// and with a gradient palette each segment is interpolated from the previous step's color
        /// to this step's color. In checkbox (downward) stacking the two colors are swapped, since
        /// the previous step's band then lies above rather than below.
        /// </summary>
        List<LineDrawData> SurfaceScaleWithWireframeLines_SourcePoints(float x, float y, float surfaceScreenWidth, float scaleValueChangedScreenHeight, float surfaceCoordsWidth, float surfaceCoordsHeight, SurfaceWireframeType3D wireframeType, List<PaletteStep> vpSteps, int valueRangePaletteStepIndex, LineStyle lineStyleWireframe, bool paletteIsGradient, bool checkbox)
        {
            List<LineDrawData> lineDrawData = new List<LineDrawData>();

            //Select color
            ColorRD clrCurrentPaletteLevel = vpSteps[valueRangePaletteStepIndex].m_colorA;
            // Step 0 has no previous step, so its own color is used for both ends.
            ColorRD clrPrevPaletteLevel = 1 <= valueRangePaletteStepIndex ? vpSteps[valueRangePaletteStepIndex - 1].m_colorA : clrCurrentPaletteLevel;
            double div = 0;
            // yOffsetPerLine is the band height measured in grid cells, and lerp = 100 * div /
            // yOffsetPerLine rises from 0 across the band. Example: height 40 and cell height 10
            // give 4 cells, with segment colors at 0, 25, 50 and 75 percent.
            double yOffsetPerLine = scaleValueChangedScreenHeight / surfaceCoordsHeight;

            if (wireframeType == SurfaceWireframeType3D.Wireframe)
            {
                paletteIsGradient = false;
                clrCurrentPaletteLevel = lineStyleWireframe.m_colorA;
            }
            else if (wireframeType == SurfaceWireframeType3D.WireframePalettedByY || wireframeType == SurfaceWireframeType3D.WireframePalettedByValue)
            {
                // This writes the caller's style, which is the copy made by
                // SurfaceScaleWithWireframeLines or WaterfallScaleWithWireframeLines.
                lineStyleWireframe.m_colorA = clrCurrentPaletteLevel;


                if (checkbox)
                {
                    ColorRD tem = clrCurrentPaletteLevel;
                    clrCurrentPaletteLevel = clrPrevPaletteLevel;
                    clrPrevPaletteLevel = tem;
                }
            }

            PointFloat[] p = new PointFloat[2];

            //Handle lines
            y -= 1;

            ////Handle X-lines
            float yTemp = surfaceCoordsHeight;
            
            // The gradient branch may shrink surfaceCoordsHeight to the band height, so the
            // original cell height is kept in yTemp and restored before the horizontal lines.
            for (float xcoord = x; xcoord < x + surfaceScreenWidth; xcoord += surfaceCoordsWidth)
            {
                if (paletteIsGradient)
                {
                    div = 0;
                    if (scaleValueChangedScreenHeight < surfaceCoordsHeight)
                        surfaceCoordsHeight = scaleValueChangedScreenHeight;//step size fix
                    bool changeLast = true;
                    for (float ycoord = y; y - scaleValueChangedScreenHeight < ycoord && changeLast; ycoord -= surfaceCoordsHeight)
                    {
                        // When the next segment would pass the band's top, this one is moved to
                        // end exactly at the top, and changeLast stops the loop after it is drawn.
                        if (ycoord - surfaceCoordsHeight < y - scaleValueChangedScreenHeight)//step size fix
                        {
                            ycoord = y - scaleValueChangedScreenHeight + surfaceCoordsHeight;
                            changeLast = false;
                        }
                        double lerp = 100.0 * div / yOffsetPerLine;

                        p[0] = new PointFloat((float)xcoord, (float)ycoord);
                        p[1] = new PointFloat((float)xcoord, (float)(ycoord - surfaceCoordsHeight));

                        LineStyle ls = new LineStyle(null);
                        ls.m_colorA = clrPrevPaletteLevel.CalculateGradient(clrCurrentPaletteLevel, lerp);
                        ls.m_enumAntiAliasing = lineStyleWireframe.m_enumAntiAliasing;
                        ls.m_enumSegmentLengthUnits = lineStyleWireframe.m_enumSegmentLengthUnits;
                        ls.m_enumPattern = lineStyleWireframe.m_enumPattern;
                        ls.m_dWidth = lineStyleWireframe.m_dWidth;
                        ls.m_iPatternScale = lineStyleWireframe.m_iPatternScale;

                        lineDrawData.Add(rdxsi.LineShape(p, true, ls, false));
                        div += 1;

                        ls.Dispose();
                    }
                }
                else
                {
                    // Without a gradient, each vertical line is one segment spanning the band in
                    // the wireframe style's color.
                    p[0] = new PointFloat((float)xcoord, (float)y);
                    p[1] = new PointFloat((float)xcoord, (float)(y - scaleValueChangedScreenHeight));

                    
                    lineDrawData.Add(rdxsi.LineShape(p, true, lineStyleWireframe, false));
                }
            }

       

            ////Handle Y-lines

            div = 0;
            
            surfaceCoordsHeight = yTemp;
            // Horizontal lines run every cell height upward from the bottom, full band width. With
            // a gradient, div restarts at 0, so their colors follow the same percent walk as the
            // vertical segments.
            for (float ycoord = y; y - scaleValueChangedScreenHeight < ycoord; ycoord -= surfaceCoordsHeight)
            {
                LineStyle ls = new LineStyle(null);
                ls.m_enumAntiAliasing = lineStyleWireframe.m_enumAntiAliasing;
                ls.m_enumSegmentLengthUnits = lineStyleWireframe.m_enumSegmentLengthUnits;
                ls.m_enumPattern = lineStyleWireframe.m_enumPattern;
                ls.m_dWidth = lineStyleWireframe.m_dWidth;
                ls.m_iPatternScale = lineStyleWireframe.m_iPatternScale;

                p[0] = new PointFloat((float)x, (float)ycoord);
                p[1] = new PointFloat((float)(x + surfaceScreenWidth), (float)ycoord);

                if (paletteIsGradient)
                {
                    double lerp = (100.0 * div) / yOffsetPerLine;
                    ls.m_colorA = clrPrevPaletteLevel.CalculateGradient(clrCurrentPaletteLevel, lerp);
                    lineDrawData.Add(rdxsi.LineShape(p, true, ls, false));
                    div += 1;
                }
                else
                {
                    ls.m_colorA = lineStyleWireframe.m_colorA;
                    lineDrawData.Add(rdxsi.LineShape(p, true, ls, false));
                }

                ls.Dispose();
            }

            return lineDrawData;
        }

        /// <summary>
        /// Fills one band. With FromSurfacePoints the rectangle is split into
        /// ColorSpectrumArray.Length - 1 equal-width slices, and each slice gets consecutive
        /// spectrum entries as m_colorA and m_colorB. This overwrites those two colors on the fill
        /// passed in. Any other style fills the whole rectangle with the fill unchanged.
        /// </summary>
        void ScaleSurface_DrawFill(SurfaceFillStyle surfaceFillStyle, RectangleRD filledColorRect, Fill fill, RectangleRD clippedArea)
        {
            if (surfaceFillStyle == SurfaceFillStyle.FromSurfacePoints)
            {
                //Split the area into spectrum ranges
                float rangeWidth = filledColorRect.Width / (ColorSpectrumArray.Length - 1);
                float rangeX = filledColorRect.X;
                for (int i = 0; i < ColorSpectrumArray.Length - 1; i++)
                {
                    RectangleRD rangeRect = new RectangleRD(rangeX, filledColorRect.Y, rangeWidth, filledColorRect.Height);
                    fill.m_colorA = ColorSpectrumArray[i];
                    fill.m_colorB = ColorSpectrumArray[i + 1];
                    ScaleSurface_DrawFill(rangeRect, fill, true);
                    rangeX += rangeWidth;
                }
                return;
            }
            ScaleSurface_DrawFill(filledColorRect, fill, true);
        }

        #endregion




    }
}
