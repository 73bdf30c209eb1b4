/*
 * Builds, caches and draws the render data for stock series, and draws horizontal constant lines,
 * inside the chart's XY view. csmfp updates a stock series' cached draw data for one segment. It
 * either rebuilds the data from freshly computed point coordinates or, when only the axis has
 * advanced, shifts the existing data sideways by the distance the axis maximum moved. It records
 * that maximum in series.xmiwr so the next call can measure the distance. csmfq sets the clip
 * rectangle and draws what csmfp stored for the same segment and buffer slot, and draws nothing
 * from empty buffers. csmfr walks the view's constant lines, keeps a cached line per line object,
 * clips it to the current X span and draws it on the requested layer.
 */
using Arction.RenderingDefinitions;
using Arction.RenderingEngine;
using Arction.Wpf.ChartingMVVM.Axes;
using Arction.Wpf.ChartingMVVM.SeriesXY;
using Arction.Wpf.ChartingMVVM.Views.ViewXY;
using System;
using System.Windows;
using System.Windows.Controls;

namespace Arction.Wpf.ChartingMVVM
{
    /// <summary>
    /// Chart control.
    /// </summary>
    public sealed partial class LightningChart :
        ContentControl,
        System.Windows.IWeakEventListener,
        IChartNode,
        IChartNodeInt,
        IDisposable
    {
        /// <summary>
        /// Updates the cached draw data of a stock series. Segment 0 stores its data per buffer
        /// slot in xmizf, xmizg, xmizh and xmizl, while any other index uses the plain lists xmizi,
        /// xmizj, xmizk and xmizm. minimum and maximum are the axis range passed to qftrc.
        /// firstNewValue is the axis value that new coordinates start from, unless stale data move
        /// it back.
        /// </summary>
        private void csmfp(Arction.Wpf.ChartingMVVM.SeriesXY.StockSeries series, double minimum, double maximum, int segmentIndex, double firstNewValue)
        {
            // When either axis reference is missing, yspxo is asked to bind the series to the
            // view. The second check then leaves without touching any buffer if binding still left
            // one missing.
            if ((object)series.xmiaq == null || (object)series.xmiar == null)
            {
                series.yspxo(this.m_viewXY);
            }

            if ((object)series.xmiaq == null || (object)series.xmiar == null)
            {
                return;
            }

            bool shiftOnly = false;
            float shift = 0.0f;

            Arction.Wpf.ChartingMVVM.Axes.AxisX axisX = series.xmiaq;
            // A pending rebuild of segment 0 is flagged in xmiri when fpfks reports the segment
            // and axisX.xmjol is zero or more. The flag is read into rebuild below and cleared
            // once the rebuild runs.
            if (axisX.fpfks(segmentIndex))
            {
                if (segmentIndex == 0 && !(0 > axisX.xmjol))
                {
                    series.xmiri[segmentIndex] = true;
                }
            }

            bool rebuild = series.xmiri[segmentIndex];

            // qftrj picks which slot of segment 0's per-slot buffers this call reads and writes.
            // csmfq calls it too, so drawing uses the slot filled here.
            int bufferSlot = series.qftrj();

            // Segment 0 is rebuilt when both main buffers are empty or when the first entry of
            // either is null. With xmizv set, under either style, an empty xmizh or one starting
            // with null also forces a rebuild. Segment 1 only checks for emptiness: it rebuilds
            // when xmizj and xmizi are both empty, or when xmizk is empty while xmizv is set with
            // OptimizedCandleStick.
            if (segmentIndex == 0)
            {
                if (series.xmizg[bufferSlot].qbhsz.Count + series.xmizf[bufferSlot].qbhsz.Count < 1 ||
                    (0 < series.xmizg[bufferSlot].qbhsz.Count && (object)(series.xmizg[bufferSlot].qbhsz[0]) == null) ||
                    (0 < series.xmizf[bufferSlot].qbhsz.Count && (object)(series.xmizf[bufferSlot].qbhsz[0]) == null) ||
                    (series.xmizv && series.m_style == StockStyle.OptimizedCandleStick && (series.xmizh[bufferSlot].qbhsz.Count < 1 || (object)(series.xmizh[bufferSlot].qbhsz[0]) == null)) ||
                    (series.xmizv && series.m_style != StockStyle.OptimizedCandleStick && (series.xmizh[bufferSlot].qbhsz.Count < 1 || (object)(series.xmizh[bufferSlot].qbhsz[0]) == null)))
                {
                    rebuild = true;
                }
            }
            else if (series.xmizj.Count + series.xmizi.Count < 1 || (series.xmizv && series.m_style == StockStyle.OptimizedCandleStick && series.xmizk.Count < 1))
            {
                rebuild = true;
            }

            // When axisX.xmjon is set and points are stored, the last point's date is turned into
            // an axis value. If xmizr lies below it, points exist beyond the stored position, so a
            // rebuild is forced starting from xmizr instead of the passed firstNewValue. Example:
            // xmizr 10 with the last point at 12 makes dataBehind true and firstNewValue 10.
            double lastPointValue = -1.0;
            bool dataBehind = false;
            if (axisX.xmjon && series.xmiyx > 0)
            {
                lastPointValue = axisX.DateTimeToAxisValue(series.m_aDataPoints[series.xmiyx - 1].Date);
                if (series.xmizr < lastPointValue)
                {
                    dataBehind = true;
                    firstNewValue = series.xmizr;
                }
            }

            // xmhzr holds the highlight state at build time. The per-point path of csmfq later
            // overwrites it.
            series.xmhzr = series.IsHighlighted();

            if (rebuild || dataBehind)
            {
                // Rebuild path: firstNewValue is kept in xmizw and the segment's pending flag is
                // cleared. The next call rebuilds again only if fpfks or empty buffers ask for it.
                series.xmizw = firstNewValue;

                series.xmiri[segmentIndex] = false;

                // startIndex and offset stay 0 for both segments. previousValue is the segment's
                // stored value: xmizr for 0, xmizs for 1, and 0 for any other index. It is
                // compared with currentValue, which reads the same field again after qftrc has
                // run.
                int startIndex = 0;
                double previousValue = 0.0;

                if (segmentIndex == 0)
                {
                    startIndex = 0;
                    previousValue = series.xmizr;
                }
                else if (segmentIndex == 1)
                {
                    startIndex = 0;
                    previousValue = series.xmizs;
                }

                double offset = 0.0;

                // qftrc computes the new point coordinates for the range, using rdxkc and the
                // view's left and right margins. A null result means qftrh is not called and the
                // stored coordinates stay as they are.
                Arction.RenderingDefinitions.StockSeriesPointCoordinates[] coordinates = series.qftrc(minimum, maximum, this.rdxkc, this.m_viewXY.m_iMarginLeft, this.m_viewXY.m_iMarginRight, segmentIndex, firstNewValue, startIndex, offset);
                double currentValue = 0.0;

                if (segmentIndex == 0)
                {
                    currentValue = series.xmizr;
                }
                else
                {
                    currentValue = series.xmizs;
                }

                // In scrolling mode the shift is the difference between the fpfkv results for two
                // values. With stale data these are the previous maximum xmiwr and the new
                // maximum; otherwise they are the segment value before and after qftrc. Example:
                // fpfkv giving 400 for the old value and 450 for the new yields a shift of -50. A
                // previousValue of double.MinValue leaves the shift at 0.
                if (axisX.xmjon && previousValue != double.MinValue && axisX.m_enumScrollMode == XAxisScrollMode.Scrolling)
                {
                    if (dataBehind)
                    {
                        shift = (float)(axisX.fpfkv(series.xmiwr, false, null) - axisX.fpfkv(maximum, false, null));
                    }
                    else
                    {
                        shift = (float)(axisX.fpfkv(previousValue, false, null) - axisX.fpfkv(currentValue, false, null));
                    }
                }

                if (coordinates != null)
                {
                    // coordinates is passed by ref, so qftrh may replace the array it receives.
                    series.qftrh(segmentIndex, ref coordinates);
                }
            }
            else if (axisX.xmjon)
            {
                if (axisX.m_enumScrollMode == XAxisScrollMode.Scrolling)
                {
                    shift = (float)(axisX.fpfkv(series.xmiwr, false, null) - axisX.fpfkv(maximum, false, null));
                    shift = this.csmfl(series, shift);
                }

                shiftOnly = true;
            }

            // Up to three draw data objects and one coordinate array come out of this call. Each
            // one that is non-null is handed to the matching buffer of the segment.
            Arction.RenderingEngine.DrawData firstData;
            Arction.RenderingEngine.DrawData secondData;
            Arction.RenderingEngine.DrawData thirdData;
            Arction.RenderingDefinitions.StockSeriesPointCoordinates[] pointCoordinates;

            firstData = null;
            secondData = null;
            thirdData = null;
            pointCoordinates = null;

            if (segmentIndex == 0)
            {
                if (axisX.m_enumScrollMode == XAxisScrollMode.Scrolling)
                {
                    // Shift only: ShiftDataX moves the slot's existing draw data by shift. The
                    // first stored coordinate array is taken out, the list is cleared, and qftro
                    // shifts the array before it is added back below.
                    if (shiftOnly)
                    {
                        firstData = this.m_rd.ShiftDataX(series.xmizf[bufferSlot].qbhsz, shift);
                        secondData = this.m_rd.ShiftDataX(series.xmizg[bufferSlot].qbhsz, shift);
                        thirdData = this.m_rd.ShiftDataX(series.xmizh[bufferSlot].qbhsz, shift);

                        pointCoordinates = series.xmizl[bufferSlot][0];
                        series.xmizl[bufferSlot].Clear();
                        series.qftro(ref pointCoordinates, shift);
                    }
                    else
                    {
                        // After a rebuild, a previous maximum beyond the current one cancels the
                        // shift, so the new data are combined without an offset.
                        if (series.xmiwr > maximum)
                        {
                            shift = 0;
                        }

                        firstData = this.m_rd.CombineDrawData(series.xmizf[bufferSlot].qbhsz, shift, true);
                        secondData = this.m_rd.CombineDrawData(series.xmizg[bufferSlot].qbhsz, shift, true);
                        thirdData = this.m_rd.CombineDrawData(series.xmizh[bufferSlot].qbhsz, shift, true);
                        pointCoordinates = series.qftrp(series.xmizl[bufferSlot], shift);
                    }

                    // qftrn is told the shift applied in this call on every scrolling path,
                    // including after a rebuild.
                    series.qftrn(shift);
                }
                else
                {
                    // Outside scrolling mode shift is always 0, since it is only assigned in
                    // scrolling branches. The CombineDrawData overload taking false is used
                    // instead of a shift value.
                    firstData = this.m_rd.CombineDrawData(series.xmizf[bufferSlot].qbhsz, false, true);
                    secondData = this.m_rd.CombineDrawData(series.xmizg[bufferSlot].qbhsz, false, true);
                    thirdData = this.m_rd.CombineDrawData(series.xmizh[bufferSlot].qbhsz, false, true);
                    pointCoordinates = series.qftrp(series.xmizl[bufferSlot], shift);
                }

                // Each non-null result is passed to its slot buffer through axnrw; a null result
                // leaves that buffer as it is.
                if ((object)firstData != null)
                {
                    series.xmizf[bufferSlot].axnrw(firstData);
                }

                if ((object)secondData != null)
                {
                    series.xmizg[bufferSlot].axnrw(secondData);
                }

                if ((object)thirdData != null)
                {
                    series.xmizh[bufferSlot].axnrw(thirdData);
                }

                if (pointCoordinates != null)
                {
                    series.xmizl[bufferSlot].Add(pointCoordinates);
                }
            }
            else
            {
                // Segment 1 has no per-slot buffers and no shift-only path. Its lists are always
                // combined, with the computed shift in scrolling mode and the false overload
                // otherwise.
                if (axisX.m_enumScrollMode == XAxisScrollMode.Scrolling)
                {
                    firstData = this.m_rd.CombineDrawData(series.xmizi, shift, true);
                    secondData = this.m_rd.CombineDrawData(series.xmizj, shift, true);
                    thirdData = this.m_rd.CombineDrawData(series.xmizk, shift, true);

                    series.qftrn(shift);

                    pointCoordinates = series.qftrp(series.xmizm, shift);
                }
                else
                {
                    firstData = this.m_rd.CombineDrawData(series.xmizi, false, true);
                    secondData = this.m_rd.CombineDrawData(series.xmizj, false, true);
                    thirdData = this.m_rd.CombineDrawData(series.xmizk, false, true);

                    pointCoordinates = series.qftrp(series.xmizm, shift);
                }

                if ((object)firstData != null)
                {
                    series.xmizi.Add(firstData);
                }

                if ((object)secondData != null)
                {
                    series.xmizj.Add(secondData);
                }

                if ((object)thirdData != null)
                {
                    series.xmizk.Add(thirdData);
                }

                if (pointCoordinates != null)
                {
                    series.xmizm.Add(pointCoordinates);
                }
            }

            // The maximum is kept for the next call, which measures the scroll distance from it.
            // This runs on every path that passed the axis check.
            series.xmiwr = maximum;
        }

        /// <summary>
        /// Draws one segment of a stock series from the buffers csmfp filled. The clip rectangle is
        /// set first. Next come the first entries of the two main draw-data buffers. Last come the
        /// bodies, either as prepared draw data or as one csmdi call per point.
        /// </summary>
        private void csmfq(int segmentIndex, Arction.Wpf.ChartingMVVM.SeriesXY.StockSeries series, Arction.RenderingDefinitions.RectangleRD graphArea)
        {
            int bufferSlot;

            // With m_bLimitYToStackSegment set and a Stacked or Segmented Y layout, drawing is
            // clipped to the band of the series' Y axis across the graph width. A layered layout,
            // which is also assumed when no axis layout object exists, clips to the whole graph
            // area.
            if (series.m_bLimitYToStackSegment)
            {
                float segmentTop = 0.0f;
                float segmentHeight = 0.0f;
                series.xmiar.GetGraphSegmentTopAndHeight(out segmentTop, out segmentHeight);
                YAxesLayout layout = YAxesLayout.Layered;

                if ((object)this.m_viewXY.m_axisLayout != null)
                {
                    layout = this.m_viewXY.m_axisLayout.m_YAxesLayout;
                }

                if (layout == YAxesLayout.Stacked || layout == YAxesLayout.Segmented)
                {
                    Arction.RenderingDefinitions.RectangleRD segmentRect = new Arction.RenderingDefinitions.RectangleRD(graphArea.Left, segmentTop, graphArea.Width, segmentHeight);
                    graphArea.Intersect(segmentRect);
                    this.m_rd.SetClipRect(segmentRect);
                }
                else
                {
                    this.m_rd.SetClipRect(graphArea);
                }
            }
            else
            {
                this.m_rd.SetClipRect(graphArea);
            }

            // Each guard checks that the buffer has entries before reading index 0, so an empty
            // buffer simply draws nothing.
            bufferSlot = series.qftrj();

            if (segmentIndex == 0)
            {
                if (0 < series.xmizf.Count && 0 < series.xmizf[bufferSlot].qbhsz.Count)
                {
                    this.m_rd.DrawWithDrawData(series.xmizf[bufferSlot].qbhsz[0]);
                }

                if (0 < series.xmizg.Count && 0 < series.xmizg[bufferSlot].qbhsz.Count)
                {
                    this.m_rd.DrawWithDrawData(series.xmizg[bufferSlot].qbhsz[0]);
                }
            }
            else
            {
                if (0 < series.xmizi.Count)
                {
                    this.m_rd.DrawWithDrawData(series.xmizi[0]);
                }

                if (0 < series.xmizj.Count)
                {
                    this.m_rd.DrawWithDrawData(series.xmizj[0]);
                }
            }

            // With xmizv set, style 0 draws each point's Range through csmdi, using xmizn/xmizo
            // for rising points and xmizp/xmizq for falling ones. OptimizedCandleStick draws the
            // prepared xmizh or xmizk data instead. Other styles add nothing here.
            if (series.xmizv)
            {
                if (series.m_style == 0)
                {
                    Arction.RenderingDefinitions.StockSeriesPointCoordinates[] coordinates = null;

                    if (segmentIndex == 0 && 0 < series.xmizl.Count && 0 < series.xmizl[bufferSlot].Count)
                    {
                        coordinates = series.xmizl[bufferSlot][0];
                    }
                    else if (segmentIndex == 1 && 0 < series.xmizm.Count)
                    {
                        coordinates = series.xmizm[0];
                    }

                    // Missing coordinates end the method, since no drawing follows this block.
                    if (coordinates == null)
                    {
                        return;
                    }

                    int count = coordinates.Length;
                    for (int index = 0; index < count; index++)
                    {
                        Arction.RenderingDefinitions.StockSeriesPointCoordinates point = coordinates[index];
                        Arction.RenderingDefinitions.PointFloat pixelOffset = new Arction.RenderingDefinitions.PointFloat(0.5f, 0.5f);

                        // The series' Fill object is recoloured for this one point and restored
                        // after csmdi. This leaves m_fillUp and m_fillDown with their own colours
                        // once drawing is done.
                        Fill fill = point.CloseAboveOpen ? series.m_fillUp : series.m_fillDown;

                        Arction.RenderingDefinitions.ColorRD savedColor = fill.xmhzk;
                        Arction.RenderingDefinitions.ColorRD savedGradientColor = fill.xmhzo;

                        fill.xmhzk = point.CloseAboveOpen ? series.xmizn : series.xmizp;
                        fill.xmhzo = point.CloseAboveOpen ? series.xmizo : series.xmizq;

                        this.csmdi(point.Range, pixelOffset, fill, true, graphArea, 0.0f, series.m_border.Style, (float)series.m_border.m_dWidth, series.m_border.xmhze, series.m_border.xmhzf, series.xmiym != null);

                        fill.xmhzk = savedColor;
                        fill.xmhzo = savedGradientColor;
                    }
                }
                else if (series.m_style == StockStyle.OptimizedCandleStick)
                {
                    if (segmentIndex == 0)
                    {
                        if (0 < series.xmizh.Count && 0 < series.xmizh[bufferSlot].qbhsz.Count)
                        {
                            this.m_rd.DrawWithDrawData(series.xmizh[bufferSlot].qbhsz[0]);
                        }
                    }
                    else
                    {
                        if (0 < series.xmizk.Count)
                        {
                            this.m_rd.DrawWithDrawData(series.xmizk[0]);
                        }
                    }
                }
            }
            else
            {
                // Without xmizv, each point is drawn on its own with a width from xmizx and
                // colours from xmjaa to xmjad. All of these arrays are indexed by the point's
                // position in the coordinate array, so they must be at least as long as that
                // array.
                Arction.RenderingDefinitions.StockSeriesPointCoordinates[] coordinates = null;

                if (segmentIndex == 0 && 0 < series.xmizl.Count && 0 < series.xmizl[bufferSlot].Count)
                {
                    coordinates = series.xmizl[bufferSlot][0];
                }
                else if (segmentIndex == 1 && 0 < series.xmizm.Count)
                {
                    coordinates = series.xmizm[0];
                }

                if (coordinates == null)
                {
                    return;
                }

                int count = coordinates.Length;
                for (int index = 0; index < count; index++)
                {
                    Arction.RenderingDefinitions.StockSeriesPointCoordinates point = coordinates[index];
                    Arction.RenderingDefinitions.PointFloat pixelOffset = new Arction.RenderingDefinitions.PointFloat(0.5f, 0.5f);

                    Fill fill = point.CloseAboveOpen ? series.m_fillUp : series.m_fillDown;

                    Arction.RenderingDefinitions.ColorRD savedColor = fill.xmhzk;
                    Arction.RenderingDefinitions.ColorRD savedGradientColor = fill.xmhzo;

                    Arction.RenderingDefinitions.RectangleRD range = coordinates[index].Range;
                    // The rectangle is narrowed to xmizx[index] around the same centre. With X 10,
                    // Width 8 and xmizx 4, X becomes 10 + 4 - 2 = 12 and Width becomes 4.
                    range.X = range.X + range.Width / 2.0f - series.xmizx[index] / 2.0f;
                    range.Width = (float)series.xmizx[index];

                    // Rising points (CloseAboveOpen) take their ARGB colour pair from xmjaa and
                    // xmjab, and falling points from xmjac and xmjad.
                    if (point.CloseAboveOpen)
                    {
                        fill.xmhzk = Arction.RenderingDefinitions.ColorRD.FromArgb(series.xmjaa[index]);
                        fill.xmhzo = Arction.RenderingDefinitions.ColorRD.FromArgb(series.xmjab[index]);
                    }
                    else
                    {
                        fill.xmhzk = Arction.RenderingDefinitions.ColorRD.FromArgb(series.xmjac[index]);
                        fill.xmhzo = Arction.RenderingDefinitions.ColorRD.FromArgb(series.xmjad[index]);
                    }

                    // A highlighted series blends both colours halfway (weight 50) toward rdxjh
                    // when blinking, counting the blink in rdxjz. Otherwise it blends toward the
                    // default highlight colour. xmhzr is set per point, so after the loop it
                    // reflects the last point drawn.
                    if (series.IsHighlighted())
                    {
                        if (series.m_mouseHighlight == Highlight.Blink)
                        {
                            series.xmhzr = true;
                            this.rdxjz++;
                            fill.xmhzk = fill.xmhzk.CalculateGradient(this.rdxjh, 50.0);
                            fill.xmhzo = fill.xmhzo.CalculateGradient(this.rdxjh, 50.0);
                        }
                        else
                        {
                            series.xmhzr = true;
                            fill.xmhzk = fill.xmhzk.CalculateGradient(ExtensionsClass.jdoza(DefaultColors.srgim), 50.0);
                            fill.xmhzo = fill.xmhzo.CalculateGradient(ExtensionsClass.jdoza(DefaultColors.srgim), 50.0);
                        }
                    }
                    else
                    {
                        series.xmhzr = false;
                    }

                    this.csmdi(range, pixelOffset, fill, true, graphArea, 0.0f, series.m_border.Style, (float)series.m_border.m_dWidth, series.m_border.xmhze, series.m_border.xmhzf, series.xmiym != null);

                    fill.xmhzk = savedColor;
                    fill.xmhzo = savedGradientColor;
                }
            }
        }

        /// <summary>
        /// Draws the view's constant lines that belong to axisX on the given layer, clipped to the
        /// part of the X span being drawn for segmentIndex. Each line keeps its horizontal draw
        /// data in xmirp between calls. That data is rebuilt only when missing, when discarded by
        /// the highlight checks, or when fpfks reports the segment.
        /// </summary>
        private void csmfr(Arction.Wpf.ChartingMVVM.Axes.AxisX axisX, ryeaw layer, int segmentIndex, Arction.RenderingDefinitions.RectangleRD graphArea)
        {
            if ((object)this.m_viewXY.m_listConstantLineSeries == null || this.m_viewXY.m_listConstantLineSeries.Count < 1)
            {
                return;
            }

            // Each line sets anti-aliasing from its own style, so the renderer's state is saved
            // here and restored after the loop.
            bool antiAliasWasActive = this.m_rd.AntiAliasActive();

            float segmentTop = 0.0f;
            float segmentHeight = 0.0f;
            float lineY;
            bool skip = false;

            YAxesLayout layout = YAxesLayout.Layered;

            if ((object)this.m_viewXY.m_axisLayout != null)
            {
                layout = this.m_viewXY.m_axisLayout.m_YAxesLayout;
            }

            // The finally block disposes the enumerator even when a ChartException leaves the
            // loop.
            System.Windows.FreezableCollection<Arction.Wpf.ChartingMVVM.SeriesXY.ConstantLine>.Enumerator enumerator = this.m_viewXY.m_listConstantLineSeries.GetEnumerator();
            try
            {
                while (enumerator.MoveNext())
                {
                    Arction.Wpf.ChartingMVVM.SeriesXY.ConstantLine line = enumerator.Current;

                    // Only visible lines with both axis indexes assigned are handled. yspxo
                    // rebinds a line that eyyjs reports as not bound to this view. A line whose
                    // axes the view then rejects raises a ChartException rather than being
                    // skipped.
                    if (line.m_iAssignXAxisIndex >= 0 && line.m_iAssignYAxisIndex >= 0 && line.m_bVisible)
                    {
                        if (!line.eyyjs(this.m_viewXY))
                        {
                            line.yspxo(this.m_viewXY);
                        }

                        if (!this.m_viewXY.bkizp(line))
                        {
                            throw new ChartException(this, MessageType.InvalidAxisIndexForSeries, ryehn.relyo(31764), false);
                        }

                        if ((object)line.xmiaq == (object)axisX)
                        {
                            if (!this.m_viewXY.bkizq(line))
                            {
                                throw new ChartException(this, MessageType.InvalidAxisIndexForSeries, ryehn.relyo(31958), false);
                            }

                            // Lines with m_bIsBehind are drawn only in layer 0 and the others only
                            // in layer gofgw.
                            if ((line.m_bIsBehind && layer == 0) || (!line.m_bIsBehind && layer == ryeaw.gofgw))
                            {
                                Arction.Wpf.ChartingMVVM.Axes.AxisY axisY = line.xmiar;
                                axisY.GetGraphSegmentTopAndHeight(out segmentTop, out segmentHeight);
                                // eyykb can set skip, which leaves the line undrawn in this pass.
                                line.eyykb(ref skip);

                                if (!skip)
                                {
                                    // Cached draw data are disposed when xmhzw differs from xmhzx,
                                    // when the line is highlighted, or when xmhzw is nonzero while
                                    // mouse highlighting is on. The line is then rebuilt with the
                                    // current width and colour.
                                    if ((line.xmhzw != 0 && line.m_mouseHighlight != 0) || (((line.xmhzw != line.xmhzx) || line.IsHighlighted())))
                                    {
                                        Arction.RenderingEngine.DrawData.DisposeAndNull(ref line.xmirp);
                                    }

                                    this.m_rd.EnableAntiAlias(line.m_lineStyle.m_enumAntiAliasing == LineAntialias.Normal);

                                    // gap stays -1 unless axisX.xmjos is set with a non-negative
                                    // cunxf, in which case it comes from that entry of xmjpa.
                                    float gap = -1.0f;
                                    bool reversed = axisX.m_bReversed;

                                    if (axisX.xmjos != null && 0 <= axisX.xmjos.cunxf)
                                    {
                                        gap = (float)axisX.xmjpa[axisX.xmjos.cunxf].m_dGap;
                                    }

                                    // The default horizontal span comes from xmjoj for segment 0
                                    // and from xmjok otherwise.
                                    float left = segmentIndex == 0 ? line.xmiaq.xmjoj.Left : line.xmiaq.xmjok.Left;
                                    float right = segmentIndex == 0 ? line.xmiaq.xmjoj.Right : line.xmiaq.xmjok.Right;

                                    bool refreshSegment = axisX.fpfks(segmentIndex);
                                    if (line.xmirp == null || refreshSegment)
                                    {
                                        if (line.xmirp != null)
                                        {
                                            Arction.RenderingEngine.DrawData.DisposeAndNull(ref line.xmirp);
                                        }

                                        // lineY is the position kwhvo gives for the line's value
                                        // within the Y segment band, rounded to a whole number.
                                        lineY = MathRoutines.RoundToInt(axisY.kwhvo(line.m_dValue, segmentTop, segmentHeight));

                                        // On a refresh with xmjos set, the span runs from the edge
                                        // stored in xmipc to the edge of cunxg plus the gap, and
                                        // the new edge is saved for the next refresh. While xmipb
                                        // is set, the default edge is kept instead of xmipc.
                                        // Example, not reversed: xmipc 300, cunxg.Right 340 and
                                        // gap 5 give left 300, right 345 and xmipc 345. Reversed
                                        // axes mirror this using Left minus the gap.
                                        if (axisX.xmjos != null && refreshSegment)
                                        {
                                            if (reversed)
                                            {
                                                if (!line.xmipb)
                                                {
                                                    right = line.xmipc;
                                                }

                                                left = (int)(axisX.xmjos.cunxg.Left - gap);
                                                line.xmipc = (int)left;
                                            }
                                            else
                                            {
                                                if (!line.xmipb)
                                                {
                                                    left = line.xmipc;
                                                }

                                                right = axisX.xmjos.cunxg.Right + gap;
                                                line.xmipc = (int)right;
                                            }
                                        }

                                        // xmioo is the line's band. It starts at rdxkf, is rdxke
                                        // minus rdxkf and rdxkg wide, and has the line width as
                                        // height, centred on lineY. Both segments get the same
                                        // rectangle.
                                        if (segmentIndex == 0)
                                        {
                                            line.xmioo = new Arction.RenderingDefinitions.RectangleRD(this.rdxkf, (int)(lineY - line.m_lineStyle.m_dWidth / 2.0), this.rdxke - this.rdxkf - this.rdxkg, (int)line.m_lineStyle.m_dWidth);
                                        }
                                        else
                                        {
                                            line.xmioo = new Arction.RenderingDefinitions.RectangleRD(this.rdxkf, (int)(lineY - line.m_lineStyle.m_dWidth / 2.0), this.rdxke - this.rdxkf - this.rdxkg, (int)line.m_lineStyle.m_dWidth);
                                        }

                                        // A highlighted line is drawn 2 wider and has its colour
                                        // blended halfway toward a highlight colour. That colour
                                        // is rdxjh when blinking, with the blink counted in rdxjz,
                                        // and the default highlight colour otherwise.
                                        if (line.IsHighlighted())
                                        {
                                            Arction.RenderingDefinitions.ColorRD highlightColor = ExtensionsClass.jdoza(DefaultColors.srgim);

                                            float widthIncrease = 0.0f;

                                            if (line.m_mouseHighlight == Highlight.Blink)
                                            {
                                                line.xmhzr = true;
                                                highlightColor = this.rdxjh;
                                                this.rdxjz = this.rdxjz + 1;
                                                widthIncrease = 2.0f;
                                            }
                                            else
                                            {
                                                line.xmhzr = true;
                                                highlightColor = ExtensionsClass.jdoza(DefaultColors.srgim);
                                                widthIncrease = 2.0f;
                                            }

                                            // The line runs at lineY from rdxri to rdxkc minus
                                            // rdxrk. The clip rectangle set below trims it to the
                                            // current span.
                                            line.xmirp = this.m_rd.MakeLineDrawData(new Arction.RenderingDefinitions.PointFloat[] { new Arction.RenderingDefinitions.PointFloat(this.rdxri, lineY), new Arction.RenderingDefinitions.PointFloat(this.rdxkc - this.rdxrk, lineY) }, false, (float)(line.m_lineStyle.m_dWidth + widthIncrease), line.m_lineStyle.m_enumPattern, line.m_lineStyle.m_iPatternScale, line.m_lineStyle.m_enumAntiAliasing, line.m_lineStyle.xmhzk.CalculateGradient(highlightColor, 50.0).ToArgb(), line.m_lineStyle.xmhzv, true, false);
                                        }
                                        else
                                        {
                                            line.xmhzr = false;
                                            line.xmirp = this.m_rd.MakeLineDrawData(new Arction.RenderingDefinitions.PointFloat[] { new Arction.RenderingDefinitions.PointFloat(this.rdxri, lineY), new Arction.RenderingDefinitions.PointFloat(this.rdxkc - this.rdxrk, lineY) }, false, (float)line.m_lineStyle.m_dWidth, line.m_lineStyle.m_enumPattern, line.m_lineStyle.m_iPatternScale, line.m_lineStyle.m_enumAntiAliasing, line.m_lineStyle.xmhzk.ToArgb(), line.m_lineStyle.xmhzv, true, false);
                                        }
                                    }

                                    // The clip keeps the graph area's height but spans only left
                                    // to right. For example, left 300 and right 345 give a clip 45
                                    // wide.
                                    Arction.RenderingDefinitions.RectangleRD clipRect = graphArea;
                                    clipRect.X = left;
                                    clipRect.Width = right - left;

                                    // xmipb is cleared after the first draw, so later refreshes
                                    // extend from the stored edge in xmipc.
                                    line.xmipb = false;

                                    // A line limited to its stack segment is clipped to its Y band
                                    // within the span, intersected with the graph area, in Stacked
                                    // or Segmented layouts. In the layered layout it uses the span
                                    // clip.
                                    if (line.m_bLimitYToStackSegment)
                                    {
                                        if (layout == YAxesLayout.Stacked || layout == YAxesLayout.Segmented)
                                        {
                                            Arction.RenderingDefinitions.RectangleRD segmentClip = new Arction.RenderingDefinitions.RectangleRD(clipRect.Left, segmentTop, clipRect.Width, segmentHeight);
                                            segmentClip.Intersect(graphArea);
                                            this.m_rd.SetClipRect(segmentClip);
                                        }
                                        else
                                        {
                                            this.m_rd.SetClipRect(clipRect);
                                        }
                                    }
                                    else
                                    {
                                        this.m_rd.SetClipRect(clipRect);
                                    }

                                    // With xmiym set, the stencil is cleared and filled from
                                    // rdxqx. The shape csmbz builds for the axis range and Y band
                                    // is then removed from it before the line is drawn, and
                                    // stenciling is switched off afterwards. Without xmiym, xmiyn
                                    // is set to null.
                                    if (line.xmiym == null)
                                    {
                                        line.xmiyn = null;
                                    }
                                    else
                                    {
                                        this.m_rd.ClearStencil(this.rdxmq, 0);
                                        this.m_rd.DrawDataAsStencil(this.rdxqx);

                                        Arction.RenderingEngine.DrawData stencilData = this.csmbz(line, axisX.m_dMinimum, axisX.m_dMaximum, segmentTop, segmentHeight);
                                        this.m_rd.ClearDataFromStencil(stencilData);
                                        Arction.RenderingEngine.DrawData.Dispose(stencilData);
                                    }

                                    this.m_rd.DrawWithDrawData(line.xmirp);

                                    if (line.xmiym != null)
                                    {
                                        this.m_rd.DisableStencil();
                                    }

                                    // On a segment refresh the data built in this call are dropped
                                    // after drawing. The next call therefore finds xmirp null and
                                    // builds it again.
                                    if (refreshSegment)
                                    {
                                        Arction.RenderingEngine.DrawData.DisposeAndNull(ref line.xmirp);
                                    }
                                }
                            }
                        }
                    }
                }
            }
            finally
            {
                enumerator.Dispose();
            }

            // Restores the anti-aliasing state saved before the loop.
            this.m_rd.EnableAntiAlias(antiAliasWasActive);
        }
    }
}
