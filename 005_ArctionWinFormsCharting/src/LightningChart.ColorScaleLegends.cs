/*
 * Draws a legend's colour-scale bar for a value-range palette, laid out left to right, and queues
 * its value labels. khscl sizes the bar from the palette steps and takes one of two paths. For an
 * intensity series painted by Y with a gradient palette, it sets a clip and calls khscm, which
 * paints one GDI+ linear gradient across the bar and collects labels and separator strips.
 * Otherwise khscl fills one rectangle per step itself. Both paths draw the series' wireframe
 * pattern over the bar through khscn, which picks a line builder by series type; khsco serves
 * waterfall series. Labels go into the caller's labels list and text items into textItems rather
 * than being drawn here, and each clip change is saved with oawkr and put back with oawks after
 * drawing.
 */
namespace Arction.WinForms.Charting
{
    using Arction.RenderingDefinitions;
    using System;
    using System.Collections.Generic;
    using System.Windows.Forms;
    using Arction.WinForms.Charting.Views;

    /// <summary>
    /// Chart control.
    /// </summary>
    public sealed partial class LightningChart : UserControl, IChartNode, IChartNodeInt, IDisposable
    {
        /// <summary>
        /// The bar's top-left corner is x, y plus offset, and labels sit textMargin plus twice the
        /// scale border width below the bar. The labels list is both output and the record that
        /// khrkh checks each new label rectangle against, so its order of additions matters.
        /// </summary>
        void khscl(int x, int y, int textMargin, object series, double contourLineWidth, ColorRD color, SurfaceFillStyle fillStyle, string valueFormat, ValueRangePalette palette, LegendBoxBase legendBox, PointInt offset, List<eexfg> labels, List<BatchTextDrawItem> textItems)
        {
            LegendBoxSurfaces legend = khrkc(legendBox);

            // gapWidth is the width of the separator strips at step boundaries. It is set to 0 for
            // the four listed series types when their contour line setting has enum value 0; a
            // series of any other type keeps contourLineWidth.
            float gapWidth = (float)contourLineWidth;
            float borderWidth = legend.m_iScaleBorderWidth;
            float scaleWidth = legend.m_iScaleSizeDim1;
            float scaleHeight = legend.m_iScaleSizeDim2;
            float offsetX = offset.X;
            float offsetY = offset.Y;
            ColorRD textColor = legendBox.qqfhd;
            SharedFont font = legendBox.qqfid;
            SizeDoubleXY gridSize = legend.m_sizeGrid;
            float left = x + offsetX;
            float top = y + offsetY;
            if (series is Arction.WinForms.Charting.Series3D.WaterfallSeries3D)
                gapWidth = (int)(series as Arction.WinForms.Charting.Series3D.WaterfallSeries3D).m_contourLineStyle == 0 ? 0 : (float)contourLineWidth;
            else if (series is Arction.WinForms.Charting.Series3D.SurfaceGridSeries3D)
                gapWidth = (int)(series as Arction.WinForms.Charting.Series3D.SurfaceGridSeries3D).m_contourLineType == 0 ? 0 : (float)contourLineWidth;
            else if (series is Arction.WinForms.Charting.Series3D.SurfaceMeshSeries3D)
                gapWidth = (int)(series as Arction.WinForms.Charting.Series3D.SurfaceMeshSeries3D).m_contourLineType == 0 ? 0 : (float)contourLineWidth;
            else if (series is Arction.WinForms.Charting.SeriesXY.IntensitySeriesBase)
                gapWidth = (int)(series as Arction.WinForms.Charting.SeriesXY.IntensitySeriesBase).m_contourLineType == 0 ? 0 : (float)contourLineWidth;

            // When the count of qqfgx differs from the count of m_listSteps (a null list counts as
            // 0), xbpdv is called before qqfgy is read as the step list.
            if (palette.qqfgx.Count != ((palette.m_listSteps != null) ? palette.m_listSteps.Count : 0))
                palette.xbpdv();

            List<PaletteStep> steps = palette.qqfgy;
            int stepCount = steps.Count;
            // An empty palette draws nothing; this return also keeps steps[stepCount - 1] below in
            // range.
            if (stepCount < 1)
                return;

            // valueRange runs from the palette minimum to the last step's maximum; each segment's
            // width is its step's share of this range times the bar width.
            double valueRange = steps[stepCount - 1].m_dMaxValue - palette.m_dMinValue;
            double totalWidth = legend.m_iScaleSizeDim1;
            string labelText = "";
            RectangleRD labelRect = RectangleRD.Empty;

            // A bar width of zero or less returns before anything is drawn or queued.
            if (totalWidth <= 0)
                return;
            List<RectangleRD> separatorRects = new List<RectangleRD>(5);
            List<Fill> separatorFills = new List<Fill>(5);
            int separatorCount = 0;

            double stepRange = Math.Abs(steps[0].m_dMaxValue - palette.m_dMinValue);
            // Widths are whole pixels: the integer part is used and the fraction is carried in
            // remainder, and when the carry reaches 1 a segment gets one extra pixel. With width
            // 10, minimum 0 and step maxima 3.5, 7 and 10, step 0 gets 3 with 0.5 carried; step
            // 1's 3.5 gives 3, but the carry reaches 1 so it becomes 4; step 2 gets 3. The total
            // is 10.
            double remainder = totalWidth * stepRange / valueRange;
            float segmentWidth = (int)remainder;
            remainder -= segmentWidth;
            // segmentRect starts as step 0's segment at the bar's left edge.
            RectangleRD segmentRect = new RectangleRD((float)left, (float)top, (float)segmentWidth, (float)scaleHeight);
            LineStyle borderLine = new LineStyle();
            Fill segmentFill = null;

            // The legend's grid size is handed to the wireframe builders unchanged as gridWidth
            // and gridHeight.
            float gridWidth = (float)gridSize.Width;
            float gridHeight = (float)gridSize.Height;

            // The gradient branch is taken only for intensity series painted by Y whose palette
            // type is Gradient; every other case paints discrete per-step rectangles in the else
            // branch.
            if (series is Arction.WinForms.Charting.SeriesXY.IntensitySeriesBase && fillStyle == SurfaceFillStyle.PalettedByY && (series as Arction.WinForms.Charting.SeriesXY.IntensitySeriesBase).m_palette.m_type == PaletteType.Gradient)
            {
                RectangleRD scaleRect = new RectangleRD((float)left, (float)top, (float)scaleWidth, (float)scaleHeight);
                RectangleRD clipRect = scaleRect;
                // This branch draws only when khryr returns true for the whole bar; clipRect is
                // passed by reference, so khryr may change it before it becomes the clip.
                if (khryr(legendBox, ref clipRect, true))
                {
                    RectangleRD previousClip = dsvhe.oawkr();
                    dsvhe.oawks(clipRect);
                    // khscm paints the gradient and fills separatorRects, separatorFills and the
                    // label lists; the strips are painted only afterwards, so they lie over both
                    // the gradient and the wireframe.
                    khscm(x, y, textMargin, series, legendBox, contourLineWidth, valueFormat, scaleRect, palette, steps, offset, labels, textItems, separatorRects, separatorFills);


                    // The plain Wireframe type draws its pattern once across the whole bar using
                    // step 0; any other wireframe type is drawn per step, so each segment can take
                    // its own step.
                    if ((series as Arction.WinForms.Charting.SeriesXY.IntensitySeriesBase).m_wireframeType == SurfaceWireframeType.Wireframe)
                        khscn(series, left, top, gridWidth, gridHeight, scaleWidth, scaleHeight, steps, 0);
                    else
                    {
                        // This loop restarts at step 0 while remainder still holds the fraction
                        // from the first width computation, and it adds gapWidth after each
                        // segment.
                        for (int i = 0; i < stepCount; i++)
                        {
                            if (i == 0)
                                stepRange = steps[i].m_dMaxValue - palette.m_dMinValue;
                            else
                                stepRange = steps[i].m_dMaxValue - steps[i - 1].m_dMaxValue;
                            double fraction = stepRange * totalWidth / valueRange;
                            segmentWidth = (int)fraction;
                            fraction -= segmentWidth;
                            remainder += fraction;
                            if (1 <= remainder)
                            {
                                segmentWidth++;
                                remainder--;
                            }
                            // The last step's width is cut so the segment does not reach past
                            // scaleRect.Right.
                            if (i == stepCount - 1 && scaleRect.Right < x + offsetX + segmentWidth)
                                segmentWidth = scaleRect.Right - x - offsetX;
                            // A step whose rounded width is 0 draws no wireframe, but offsetX
                            // still moves on by the gap.
                            if (0 < segmentWidth)
                                khscn(series, x + offsetX, y + offsetY, gridWidth, gridHeight, segmentWidth, scaleHeight, steps, i);
                            offsetX += segmentWidth + gapWidth;
                        }
                    }
                    // Separator strips are painted while the bar's clip is still set, then the
                    // earlier clip is put back.
                    separatorCount = separatorRects.Count;
                    for (int i = 0; i < separatorCount; i++)
                        khsbw(separatorRects[i], separatorFills[i], false);
                    dsvhe.oawks(previousClip);
                    // The LineStyle created at the start is replaced by one set to the legend's
                    // border colour qqfif, the border width, a solid pattern and no antialiasing.
                    if (borderLine != null)
                        borderLine.Dispose();
                    borderLine = new LineStyle();
                    borderLine.qqfef = legend.qqfif;
                    borderLine.m_dWidth = (float)borderWidth;
                    borderLine.m_enumPattern = LinePattern.Solid;
                    borderLine.m_enumAntiAliasing = LineAntialias.None;
                    borderLine.qqfeq = eexeg.nyjwf;
                    // borderRect grows the bar by half the border width on each side, plus one
                    // pixel in width and height, so the stroke centred on the bar's edges falls
                    // inside the clip.
                    RectangleRD borderRect = new RectangleRD(scaleRect.Left - borderWidth / 2, scaleRect.Top - borderWidth / 2, scaleRect.Right + borderWidth / 2 - (scaleRect.Left - borderWidth / 2) + 1, scaleRect.Bottom + borderWidth / 2 - (scaleRect.Top - borderWidth / 2) + 1);
                    if (khryr(legendBox, ref borderRect, true))
                    {
                        previousClip = dsvhe.oawkr();
                        dsvhe.oawks(borderRect);
                        // Read in pairs, the eight points are the top, right, bottom and left
                        // edges of the bar, each pushed out by half the border width.
                        dsvhe.oawke(dsvhe.oawki(new PointFloat[]{
                            new PointFloat(scaleRect.Left - borderWidth / 2, scaleRect.Top - borderWidth / 2),
                            new PointFloat(scaleRect.Right + borderWidth / 2, scaleRect.Top - borderWidth / 2),
                            new PointFloat(scaleRect.Right + borderWidth / 2, scaleRect.Top - borderWidth / 2),
                            new PointFloat(scaleRect.Right + borderWidth / 2, scaleRect.Bottom + borderWidth / 2),
                            new PointFloat(scaleRect.Left - borderWidth / 2, scaleRect.Bottom + borderWidth / 2),
                            new PointFloat(scaleRect.Right + borderWidth / 2, scaleRect.Bottom + borderWidth / 2),
                            new PointFloat(scaleRect.Left - borderWidth / 2, scaleRect.Bottom + borderWidth / 2),
                            new PointFloat(scaleRect.Left - borderWidth / 2, scaleRect.Top - borderWidth / 2)}, true, borderLine, false), true);
                        dsvhe.oawks(previousClip);
                    }
                    
                    borderLine.Dispose();
                }
            }
            else
            {
                // segmentFill is still null here; step 0's fill is built by khrra with index 0.
                if (segmentFill != null)
                    segmentFill.Dispose();
                segmentFill = khrra(fillStyle, palette, steps, color, 0, true, false);
                RectangleRD clipRect = segmentRect;

                // Step 0's segment is drawn only when khryr accepts its rectangle.
                if (khryr(legendBox, ref clipRect, true))
                {
                    // m_viewXY.qqfll is swapped for the integer-rounded clip rectangle while khscu
                    // fills the segment, then restored, so the change lasts only for that fill.
                    RectangleRD previousArea = m_viewXY.qqfll;
                    m_viewXY.qqfll = new RectangleRD((int)clipRect.X, (int)clipRect.Y, (int)clipRect.Width, (int)clipRect.Height);
                    khscu(fillStyle, segmentRect, segmentFill, segmentRect);
                    m_viewXY.qqfll = previousArea;

                    RectangleRD previousClip = dsvhe.oawkr();
                    dsvhe.oawks(clipRect);
                    // Step 0's wireframe is laid out across the full bar width, but the clip just
                    // set limits what appears to step 0's clip rectangle.
                    khscn(series, left, top, gridWidth, gridHeight, (float)totalWidth, scaleHeight, steps, 0);
                    dsvhe.oawks(previousClip);
                }


                // labelSpacing is twice the scale border width; every label's top is top +
                // textMargin + scaleHeight + labelSpacing, below the bar.
                int labelSpacing = legend.m_iScaleBorderWidth * 2;
                // Index -1 is passed for the label at the bar's left edge, the one governed by
                // m_bShowMinValueLegendLabel; each boundary label uses the index of the step whose
                // maximum it marks.
                labelText = eexgw.fqrgf(series, palette, -1);
                labelRect = dsvcm.Invoke(labelText, font);
                float labelY = top + textMargin + scaleHeight + labelSpacing;
                // Labels are centred on their boundary: the measured width is halved and
                // subtracted from the boundary's x.
                float labelX = left - labelRect.Width / 2;
                // The stored rectangle rounds its location to whole pixels, while the text item
                // keeps the unrounded float position.
                labelRect.Location = new PointFloat((int)labelX, (int)labelY);
                if (palette.m_bShowMinValueLegendLabel)
                {
                    labels.Add(new eexfg(labelText, labelRect, false));
                    // The ref binds to the hende field of the label entry just appended, so the
                    // text item must be built after labels.Add.
                    BatchTextDrawItem textItem = new BatchTextDrawItem(legend, null, labelText, new PointFloat(labelX, labelY), font, textColor, Alignment.LeftTop, Alignment.LeftTop, 0, ref labels[labels.Count - 1].hende);
                    textItem.m_rectFTextMeasured = dsvcm.Invoke(labelText, font);
                    textItems.Add(textItem);
                }
                // offsetX now includes step 0's width, so segmentX is the right edge of the first
                // segment.
                offsetX = offsetX + segmentWidth;
                float segmentX = x + offsetX;
                // The strip covers the last gapWidth pixels inside the segment, coloured by khrkv
                // for that step; strips are only collected here and painted after all segments.
                if (0 < gapWidth)
                {
                    RectangleRD separatorRect = new RectangleRD(segmentX - gapWidth, top, gapWidth, scaleHeight);
                    separatorRects.Add(separatorRect);
                    Fill separatorFill = new Fill();
                    separatorFill.qqfef = khrkv(series, steps, 0);
                    separatorFill.m_enumStyle = RectFillStyle.ColorOnly;
                    separatorFill.m_enumGradientFillType = GradientFill.Solid;
                    separatorFills.Add(separatorFill);
                }
                // Later steps use the same whole-pixel rounding with the carried remainder; unlike
                // the gradient branch, no gap is added between segments, because each strip lies
                // inside its segment.
                for (int i = 1; i < stepCount; i++)
                {
                    stepRange = steps[i].m_dMaxValue - steps[i - 1].m_dMaxValue;
                    double fraction = stepRange * totalWidth / valueRange;
                    segmentWidth = (int)fraction;
                    fraction -= segmentWidth;
                    remainder += fraction;
                    if (1 <= remainder)
                    {
                        segmentWidth++;
                        remainder--;
                    }
                    segmentX = x + offsetX;
                    segmentRect = new RectangleRD(segmentX, top, segmentWidth, scaleHeight);
                    // The previous step's fill is disposed before khrra builds the fill for step
                    // i.
                    if (segmentFill != null)
                        segmentFill.Dispose();
                    segmentFill = khrra(fillStyle, palette, steps, color, i, true, false);
                    clipRect = segmentRect;
                    if (khryr(legendBox, ref clipRect, true))
                    {
                        RectangleRD previousArea = m_viewXY.qqfll;
                        m_viewXY.qqfll = new RectangleRD((int)clipRect.X, (int)clipRect.Y, (int)clipRect.Width, (int)clipRect.Height);
                        khscu(fillStyle, segmentRect, segmentFill, segmentRect);
                        m_viewXY.qqfll = previousArea;

                        RectangleRD previousClip = dsvhe.oawkr();
                        dsvhe.oawks(clipRect);
                        khscn(series, segmentX, top, gridWidth, gridHeight, segmentWidth, scaleHeight, steps, i);
                        dsvhe.oawks(previousClip);
                    }

                    // No strip follows the last step, so the bar's right end has none.
                    if (0 < gapWidth && i < stepCount - 1)
                    {
                        RectangleRD separatorRect = new RectangleRD(segmentX + segmentWidth - gapWidth, top, gapWidth, scaleHeight);
                        separatorRects.Add(separatorRect);
                        Fill separatorFill = new Fill();
                        separatorFill.qqfef = khrkv(series, steps, i);
                        separatorFill.m_enumStyle = RectFillStyle.ColorOnly;
                        separatorFill.m_enumGradientFillType = GradientFill.Solid;
                        separatorFills.Add(separatorFill);
                    }

                    // The label at a segment's left edge marks its boundary with step i - 1, so
                    // the text uses index i - 1 and its visibility comes from steps[i - 1].
                    labelText = eexgw.fqrgf(series, palette, i - 1);
                    labelRect = dsvcm.Invoke(labelText, font);
                    labelX = segmentX - labelRect.Width / 2;
                    labelRect.Location = new PointFloat((int)labelX, (int)labelY);
                    // An inner boundary label is added only when khrkh returns false against the
                    // labels already placed; one that fails this check gets no label.
                    if (i < stepCount - 1 && !khrkh(labels, labelRect))
                    {
                        if (steps[i - 1].m_bShowLegendLabel)
                        {
                            labels.Add(new eexfg(labelText, labelRect, false));
                            BatchTextDrawItem textItem = new BatchTextDrawItem(legend, null, labelText, new PointFloat(labelX, labelY), font, textColor, Alignment.LeftTop, Alignment.LeftTop, 0, ref labels[labels.Count - 1].hende);
                            textItem.m_rectFTextMeasured = dsvcm.Invoke(labelText, font);
                            textItems.Add(textItem);
                        }
                    }
                    else if (i == stepCount - 1)
                    {
                        // At the last step, the boundary label is also tested against lastRect,
                        // the final maximum label's rectangle placed segmentWidth further right.
                        // It is added only when the last step's flag is set and khrkh returns
                        // false in both tests.
                        string lastText = eexgw.fqrgf(series, palette, stepCount - 1);
                        RectangleRD lastRect = dsvcm.Invoke(lastText, font);
                        // lastRect's x is the boundary label's left plus segmentWidth, so it keeps
                        // the boundary label's half-width offset rather than its own.
                        lastRect.Location = new PointFloat((int)(labelX + segmentWidth), (int)labelY);
                        if (steps[stepCount - 1].m_bShowLegendLabel)
                            if (!khrkh(labels, labelRect))
                                if (!khrkh(new List<eexfg> { new eexfg(labelText, labelRect, false) }, lastRect))
                                {
                                    labels.Add(new eexfg(labelText, labelRect, false));
                                    BatchTextDrawItem textItem = new BatchTextDrawItem(legend, null, labelText, new PointFloat(labelX, labelY), font, textColor, Alignment.LeftTop, Alignment.LeftTop, 0, ref labels[labels.Count - 1].hende);
                                    textItem.m_rectFTextMeasured = dsvcm.Invoke(labelText, font);
                                    textItems.Add(textItem);
                                }
                    }
                    offsetX += segmentWidth;
                }
                // segmentX is now the end of the summed whole-pixel widths; the final label and
                // the border's right edge use it rather than left + scaleWidth.
                segmentX = x + offsetX;
                if (steps[stepCount - 1].m_bShowLegendLabel)
                {
                    labelText = eexgw.fqrgf(series, palette, stepCount - 1);
                    labelRect = dsvcm.Invoke(labelText, font);
                    // The final label's entry is stored with RectangleRD.Empty, while its text
                    // item gets the real centred position.
                    labels.Add(new eexfg(labelText, RectangleRD.Empty, false));
                    BatchTextDrawItem textItem = new BatchTextDrawItem(legend, null, labelText, new PointFloat(segmentX - labelRect.Width / 2, y + offset.Y + textMargin + scaleHeight + labelSpacing), font, textColor, Alignment.LeftTop, Alignment.LeftTop, 0, ref labels[labels.Count - 1].hende);
                    textItem.m_rectFTextMeasured = dsvcm.Invoke(labelText, font);
                    textItems.Add(textItem);
                }
                RectangleRD scaleRect = new RectangleRD((float)left, (float)top, (float)scaleWidth, (float)scaleHeight);
                // Strips are painted after every segment and clipped to the whole bar, and each
                // strip's fill is disposed once drawn.
                if (khryr(legendBox, ref scaleRect, true))
                {
                    RectangleRD previousClip = dsvhe.oawkr();
                    dsvhe.oawks(scaleRect);
                    separatorCount = separatorRects.Count;
                    for (int i = 0; i < separatorCount; i++)
                    {
                        khsbw(separatorRects[i], separatorFills[i], false);
                        separatorFills[i].Dispose();
                    }
                    dsvhe.oawks(previousClip);
                }
                float borderLeft;
                float borderTop;
                float borderRight;
                float borderBottom;
                borderLeft = left - borderWidth / 2;
                borderTop = top - borderWidth / 2;
                borderRight = segmentX + borderWidth / 2;
                borderBottom = top + scaleHeight + borderWidth / 2;
                // The clip is widened by a full border width on every side, so the border stroke
                // lies inside it.
                clipRect = new RectangleRD((float)left - borderWidth, (float)top - borderWidth, (float)scaleWidth + borderWidth * 2, (float)scaleHeight + borderWidth * 2);
                if (khryr(legendBox, ref clipRect, true))
                {
                    borderLine.qqfef = legend.qqfif;
                    borderLine.m_dWidth = (float)borderWidth;
                    borderLine.m_enumPattern = LinePattern.Solid;
                    borderLine.m_enumAntiAliasing = LineAntialias.None;
                    borderLine.qqfeq = eexeg.nyjwf;
                    RectangleRD previousClip = dsvhe.oawkr();
                    dsvhe.oawks(clipRect);
                    // The top and bottom edges run an extra half border width past each corner so
                    // the corners are filled; the vertical edges stay at borderLeft and
                    // borderRight.
                    dsvhe.oawke(dsvhe.oawki(new PointFloat[]{
                        new PointFloat(borderLeft - borderWidth / 2, borderTop),
                        new PointFloat(borderRight + borderWidth / 2, borderTop),
                        new PointFloat(borderRight, borderTop),
                        new PointFloat(borderRight, borderBottom),
                        new PointFloat(borderLeft - borderWidth / 2, borderBottom),
                        new PointFloat(borderRight + borderWidth / 2, borderBottom),
                        new PointFloat(borderLeft, borderBottom),
                        new PointFloat(borderLeft, borderTop)}, true, borderLine, false), true);
                    dsvhe.oawks(previousClip);
                }
                // The last step's fill and the border line are disposed once the bar is finished.
                if (segmentFill != null)
                    segmentFill.Dispose();
                borderLine.Dispose();
            }
        }

        /// <summary>
        /// Paints the bar as one horizontal gradient and records separator strips and label text
        /// items for khscl, which sets the clip before the call and paints the strips afterwards.
        /// Widths here are unrounded floats, and gaps are added between segments.
        /// </summary>
        void khscm(int x, int y, int textMargin, object series, LegendBoxBase legendBox, double contourLineWidth, string valueFormat, RectangleRD scaleRect, ValueRangePalette palette, List<PaletteStep> steps, PointInt offset, List<eexfg> labels, List<BatchTextDrawItem> textItems, List<RectangleRD> separatorRects, List<Fill> separatorFills)
        {
            LegendBoxSurfaces legend = khrkc(legendBox);
            float gapWidth = (float)contourLineWidth;
            float scaleHeight = legend.m_iScaleSizeDim2;
            ColorRD textColor = legendBox.qqfhd;
            SharedFont font = legendBox.qqfid;
            int labelSpacing = legend.m_iScaleBorderWidth * 2;
            if (series is Arction.WinForms.Charting.Series3D.WaterfallSeries3D)
            {
                gapWidth = (int)(series as Arction.WinForms.Charting.Series3D.WaterfallSeries3D).m_contourLineStyle == 0 ? 0 : (float)contourLineWidth;
            }
            else if (series is Arction.WinForms.Charting.Series3D.SurfaceGridSeries3D)
            {
                gapWidth = (int)(series as Arction.WinForms.Charting.Series3D.SurfaceGridSeries3D).m_contourLineType == 0 ? 0 : (float)contourLineWidth;
            }
            else if (series is Arction.WinForms.Charting.Series3D.SurfaceMeshSeries3D)
            {
                gapWidth = (int)(series as Arction.WinForms.Charting.Series3D.SurfaceMeshSeries3D).m_contourLineType == 0 ? 0 : (float)contourLineWidth;
            }
            else if (series is Arction.WinForms.Charting.SeriesXY.IntensitySeriesBase)
            {
                Arction.WinForms.Charting.SeriesXY.IntensitySeriesBase intensity = (series as Arction.WinForms.Charting.SeriesXY.IntensitySeriesBase);
                // For intensity series the gap is fixed: 2 with the Wireframe type and a nonzero
                // contour type, 1 for any other nonzero contour type, and 0 when the contour type
                // is 0; contourLineWidth is not used.
                gapWidth = intensity.m_wireframeType == SurfaceWireframeType.Wireframe && (int)intensity.m_contourLineType != 0 ? 2 : (int)intensity.m_contourLineType == 0 ? 0 : 1;
            }

            // gradientRect is given the bar's top-left and bottom-right corners.
            eexkt gradientRect = new eexkt(eexkt.gquub.ywqyj);
            Arction.RenderingDefinitions.PointFloat[] corners = new Arction.RenderingDefinitions.PointFloat[]{new Arction.RenderingDefinitions.PointFloat(scaleRect.Location.X, scaleRect.Location.Y),
                new Arction.RenderingDefinitions.PointFloat(scaleRect.Right, scaleRect.Bottom)};
            gradientRect.ihopa(corners);
            int stepCount = steps.Count;
            // With angle 0 the brush runs left to right over scaleRect. Its two end colours are
            // overridden once InterpolationColors is assigned at the end, and TileFlipX mirrors
            // the gradient for any area outside that rectangle.
            System.Drawing.Drawing2D.LinearGradientBrush brush = new System.Drawing.Drawing2D.LinearGradientBrush(ExtensionsClass.xcxbg(scaleRect), ExtensionsClass.ToWinFormsColor(steps[0].qqfef),
                ExtensionsClass.ToWinFormsColor(steps[stepCount - 1].qqfef), 0);
            brush.WrapMode = System.Drawing.Drawing2D.WrapMode.TileFlipX;
            // The ColorBlend has one colour and one position per step.
            System.Drawing.Drawing2D.ColorBlend blend = new System.Drawing.Drawing2D.ColorBlend(stepCount);
            float offsetX = offset.X;
            float offsetY = offset.Y;
            float left = x + offsetX;
            float top = y + offsetY;
            double valueRange = steps[stepCount - 1].m_dMaxValue - palette.m_dMinValue;
            double totalWidth = scaleRect.Width;

            double stepRange = Math.Abs(steps[0].m_dMaxValue - palette.m_dMinValue);
            float segmentWidth = (float)(totalWidth * stepRange / valueRange);
            // The first strip starts right after step 0's segment.
            if (0 < gapWidth)
            {
                RectangleRD separatorRect = new RectangleRD(left + segmentWidth, top, gapWidth, scaleHeight);
                separatorRects.Add(separatorRect);
                Fill separatorFill = new Fill();
                separatorFill.qqfef = khrkv(series, steps, 0);
                separatorFill.m_enumGradientFillType = GradientFill.Solid;
                separatorFill.m_enumStyle = RectFillStyle.ColorOnly;
                separatorFills.Add(separatorFill);
            }
            double blendRange = steps[stepCount - 1].m_dMaxValue - palette.m_dMinValue;
            double minValue = palette.m_dMinValue;
            for (int i = 0; i < stepCount; i++)
            {
                blend.Colors[i] = ExtensionsClass.ToWinFormsColor(steps[i].qqfef);
                // Each step's colour sits at its maximum's fraction of the range, and position 0
                // is forced to 0; the last is (max − min) / range = 1, as GDI+ requires blend
                // positions to start at 0 and end at 1. With minimum 0 and maxima 25, 50 and 100,
                // the positions are 0, 0.5 and 1.
                blend.Positions[i] = (float)((steps[i].m_dMaxValue - minValue) / blendRange);
                // The first label is the palette minimum formatted with valueFormat; later labels
                // come from fqrgf with index i - 1.
                string labelText = palette.m_dMinValue.ToString(valueFormat);
                if (0 < i)
                {
                    labelText = eexgw.fqrgf(series, palette, i - 1);
                    stepRange = steps[i].m_dMaxValue - steps[i - 1].m_dMaxValue;
                    segmentWidth = (float)(stepRange * totalWidth / valueRange);
                }
                else
                    blend.Positions[0] = 0;
                // Strips sit just after segment i, and none follows the last step.
                if (0 < gapWidth && i < stepCount - 1)
                {
                    RectangleRD separatorRect = new RectangleRD(x + offsetX + segmentWidth, top, gapWidth, scaleHeight);
                    separatorRects.Add(separatorRect);
                    Fill separatorFill = new Fill();
                    separatorFill.qqfef = khrkv(series, steps, i);
                    separatorFill.m_enumGradientFillType = GradientFill.Solid;
                    separatorFill.m_enumStyle = RectFillStyle.ColorOnly;
                    separatorFills.Add(separatorFill);
                }
                RectangleRD labelRect = dsvcm.Invoke(labelText, font);
                // Each label is centred on x + offsetX, the current segment's left edge, which
                // already includes earlier gaps.
                float labelX = x + offsetX - labelRect.Width / 2;
                float labelY = y + offset.Y + textMargin + scaleHeight + labelSpacing;
                labelRect.Location = new PointFloat((int)labelX, (int)labelY);
                if (i < stepCount - 1 && !khrkh(labels, labelRect))
                {
                    // The first label depends on m_bShowMinValueLegendLabel; later ones depend on
                    // steps[i]'s own flag.
                    if (i == 0 ? palette.m_bShowMinValueLegendLabel : steps[i].m_bShowLegendLabel)
                    {
                        labels.Add(new eexfg(labelText, labelRect, false));
                        BatchTextDrawItem textItem = new BatchTextDrawItem(legend, null, labelText, new PointFloat(labelX, labelY), font, textColor, Alignment.LeftTop, Alignment.LeftTop, 0, ref labels[labels.Count - 1].hende);
                        textItem.m_rectFTextMeasured = dsvcm.Invoke(labelText, font);
                        textItems.Add(textItem);
                    }
                }
                else if (i == stepCount - 1)
                {
                    string lastText = eexgw.fqrgf(series, palette, stepCount - 1);
                    RectangleRD lastRect = dsvcm.Invoke(lastText, font);
                    // lastRect's x adds the gap as well as the segment width, matching how offsetX
                    // advances.
                    lastRect.Location = new PointFloat((int)(labelX + segmentWidth + gapWidth), (int)labelY);
                    if (steps[stepCount - 1].m_bShowLegendLabel)
                        if (!khrkh(labels, labelRect))
                            if (!khrkh(new List<eexfg> { new eexfg(labelText, labelRect, false) }, lastRect))
                            {
                                labels.Add(new eexfg(labelText, labelRect, false));
                                BatchTextDrawItem textItem = new BatchTextDrawItem(legend, null, labelText, new PointFloat(labelX, labelY), font, textColor, Alignment.LeftTop, Alignment.LeftTop, 0, ref labels[labels.Count - 1].hende);
                                textItem.m_rectFTextMeasured = dsvcm.Invoke(labelText, font);
                                textItems.Add(textItem);
                            }
                }
                // Adding the gap after each segment pushes later segments, strips and labels to
                // the right.
                offsetX += segmentWidth + gapWidth;
            }
            // The final maximum label is centred on the right end reached by the loop, and its
            // entry is stored with an empty rectangle.
            if (steps[stepCount - 1].m_bShowLegendLabel)
            {
                string labelText = eexgw.fqrgf(series, palette, stepCount - 1);
                RectangleRD labelRect = dsvcm.Invoke(labelText, font);
                labels.Add(new eexfg(labelText, RectangleRD.Empty, false));
                BatchTextDrawItem textItem = new BatchTextDrawItem(legend, null, labelText, new PointFloat(x + offsetX - labelRect.Width / 2, y + offset.Y + textMargin + scaleHeight + labelSpacing), font, textColor, Alignment.LeftTop, Alignment.LeftTop, 0, ref labels[labels.Count - 1].hende);
                textItem.m_rectFTextMeasured = dsvcm.Invoke(labelText, font);
                textItems.Add(textItem);
            }
            // The blend is assigned only after every colour and position is filled; the brush is
            // then attached to gradientRect and drawn with oawke.
            brush.InterpolationColors = blend;
            gradientRect.bywal = brush;
            dsvhe.oawke(gradientRect, true);
        }

        /// <summary>
        /// Picks a line builder by series type: khscp for surface grid, surface mesh and intensity
        /// series, and khsco for waterfall series, each told whether the series palette is a
        /// Gradient. A wireframe type of enum value 0, or a series of any other type, leaves lines
        /// null, and nothing is drawn.
        /// </summary>
        void khscn(object series, float x, float y, float gridWidth, float gridHeight, float width, float height, List<PaletteStep> steps, int stepIndex)
        {
            List<eexkt> lines = null;
            if (series is Arction.WinForms.Charting.Series3D.SurfaceGridSeries3D)
            {
                Arction.WinForms.Charting.Series3D.SurfaceGridSeries3D grid = series as Arction.WinForms.Charting.Series3D.SurfaceGridSeries3D;
                if ((int)grid.m_wireframeType != 0)
                    lines = khscp(x, y, width, height, gridWidth, gridHeight, grid.m_lineStyleWireframe, grid.m_wireframeType, steps, stepIndex,
                        grid.m_palette.m_type == Arction.WinForms.Charting.PaletteType.Gradient);
            }
            else if (series is Arction.WinForms.Charting.Series3D.SurfaceMeshSeries3D)
            {
                Arction.WinForms.Charting.Series3D.SurfaceMeshSeries3D mesh = series as Arction.WinForms.Charting.Series3D.SurfaceMeshSeries3D;
                if ((int)mesh.m_wireframeType != 0)
                    lines = khscp(x, y, width, height, gridWidth, gridHeight, mesh.m_lineStyleWireframe, mesh.m_wireframeType, steps, stepIndex,
                        mesh.m_palette.m_type == Arction.WinForms.Charting.PaletteType.Gradient);
            }
            else if (series is Arction.WinForms.Charting.Series3D.WaterfallSeries3D)
            {
                Arction.WinForms.Charting.Series3D.WaterfallSeries3D waterfall = series as Arction.WinForms.Charting.Series3D.WaterfallSeries3D;
                if ((int)waterfall.m_wireframeStyle != 0)
                    lines = khsco(x, y, width, height, gridWidth, gridHeight, waterfall.m_lineStyleWireframe, waterfall.m_wireframeStyle, steps, stepIndex, waterfall.m_palette.m_type == Arction.WinForms.Charting.PaletteType.Gradient);
            }
            else if (series is Arction.WinForms.Charting.SeriesXY.IntensitySeriesBase)
            {
                Arction.WinForms.Charting.SeriesXY.IntensitySeriesBase intensity = series as Arction.WinForms.Charting.SeriesXY.IntensitySeriesBase;
                // The intensity series' wireframe type is converted with ExtensionsClass.xcxeo
                // before being passed to khscp.
                if ((int)intensity.m_wireframeType != 0)
                    lines = khscp(x, y, width, height, gridWidth, gridHeight, intensity.m_lineStyleWireframe, ExtensionsClass.xcxeo(intensity.m_wireframeType), steps, stepIndex, intensity.m_palette.m_type == Arction.WinForms.Charting.PaletteType.Gradient);
            }
            
            // Each line built by the chosen builder is drawn with oawke.
            if (lines != null)
                foreach (eexkt line in lines)
                    dsvhe.oawke(line, true);
        }

        /// <summary>
        /// Builds waterfall wireframe lines by copying colour, pattern and width into a temporary
        /// LineStyle and handing it to khscr or khscq under the matching surface wireframe type.
        /// For WireframePalettedByY, the line colour becomes the colour of steps[stepIndex]. None,
        /// or any value not listed, returns null, which khscn treats as nothing to draw. The
        /// temporary style is disposed before the method returns.
        /// </summary>
        List<eexkt> khsco(float x, float y, float width, float height, float gridWidth, float gridHeight, LineStyle lineStyle, WaterfallWireframeType wireframeType, List<PaletteStep> steps, int stepIndex, bool gradient)
        {
            LineStyle wireLine = new LineStyle();
            wireLine.qqfef = lineStyle.qqfef;
            wireLine.m_enumPattern = lineStyle.m_enumPattern;
            wireLine.m_dWidth = lineStyle.m_dWidth;
            if (wireframeType == WaterfallWireframeType.WireframePalettedByY)
                wireLine.qqfef = steps[stepIndex].qqfef;
            List<eexkt> lines = null;
            switch (wireframeType)
            {
                case WaterfallWireframeType.Wireframe: lines = khscr(x, y, width, height, gridWidth, gridHeight, SurfaceWireframeType3D.Wireframe, steps, stepIndex, wireLine, gradient); break;
                case WaterfallWireframeType.WireframePalettedByY: lines = khscr(x, y, width, height, gridWidth, gridHeight, SurfaceWireframeType3D.WireframePalettedByY, steps, stepIndex, wireLine, gradient); break;
                // The source-point-coloured type goes to khscq, which takes neither the steps nor
                // the gradient flag.
                case WaterfallWireframeType.WireframeSourcePointColored: lines = khscq(x, y, width, height, gridWidth, gridHeight, SurfaceWireframeType3D.WireframeSourcePointColored, wireLine); break;
                case WaterfallWireframeType.None: break;
            }
            wireLine.Dispose();
            return lines;
        }
    }
}
