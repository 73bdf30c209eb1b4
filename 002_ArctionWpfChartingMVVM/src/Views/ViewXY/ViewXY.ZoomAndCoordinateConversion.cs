/*
 * Zooms the chart's axes around a screen point and converts data values into screen pixel
 * coordinates for single points, point arrays and intensity grids. ZoomAtPoint brackets its work
 * between bkiyg and bkiyl and keeps the counter xmhzi.rdxns raised under the lock xmhzi.rdxmj
 * while it works. It writes each zoomed axis's new range into xmjmd and xmjme before bkiyl runs.
 * The conversion methods share one mapping: a pixel span from the margins (or from the axis's own
 * xmjos bounds), a start pixel at the low end that moves to the other end when the axis is
 * reversed, and a slope whose sign flips to match. Axes that are not Linear go through dcfeu, with
 * the Y axis's converted bounds held in xmjlr and xmjlq.
 */
namespace Arction.Wpf.ChartingMVVM.Views.ViewXY {
public partial class ViewXY : View2D {

    /// <summary>
    /// Keeps the data value under point fixed and shrinks each axis's range by factor (a factor
    /// above 1 zooms in, below 1 zooms out). X axes always zoom around the point when zoomX is set.
    /// Y axes either all zoom around their own range centres, or only the axes of the graph segment
    /// under the point zoom around it.
    /// </summary>
    internal void ZoomAtPoint(Arction.RenderingEngine.PointInt point, double factor, bool zoomX, bool zoomY, bool segmentOnly, bool notifyChange) {
        // One pixel is taken off the far side of the span so the last pixel row or column is the
        // end of the range, not one past it.
        int pixelOffset = 1;
        // Without xmhzi no pixel geometry exists, so the call does nothing, not even the bkiyg
        // notification.
        if ((object)xmhzi == null) {
            return;
        }
        // bkiyg gets copies of the axis lists and runs before the plot-area test, so it is called
        // even when the point falls outside the plot area and no zoom follows.
        bkiyg((object)m_listXAxes != null ? new System.Collections.Generic.List<Arction.Wpf.ChartingMVVM.Axes.AxisX>(m_listXAxes) : null, (object)m_listYAxes != null ? new System.Collections.Generic.List<Arction.Wpf.ChartingMVVM.Axes.AxisY>(m_listYAxes) : null);
        // The bounds are strict, so a point lying exactly on a margin edge is treated as outside
        // and is ignored.
        if (point.X > m_iMarginLeft && point.X < xmhzi.rdxkc - m_iMarginRight && point.Y > m_iMarginTop && point.Y < xmhzi.rdxkb - m_iMarginBottom) {
            // Clamping to 0.001 keeps the later divisions by factor finite and positive; one call
            // can zoom out at most a thousandfold.
            if (factor < 0.001) {
                factor = 0.001;
            }
            bool changed;
            // The counter is raised under the lock before any axis changes and lowered under the
            // same lock at the end of the method, so the two blocks must stay paired.
            object syncRoot = xmhzi.rdxmj;
            bool lockTaken = false;
            try {
                global::System.Threading.Monitor.Enter(syncRoot, ref lockTaken);
                xmhzi.rdxns++;
            }
            finally {
                if (lockTaken) {
                    global::System.Threading.Monitor.Exit(syncRoot);
                }
            }
            changed = true;
            if (zoomX) {
                System.Collections.Generic.IList<Arction.Wpf.ChartingMVVM.Axes.AxisX> xAxes = m_listXAxes;
                foreach (Arction.Wpf.ChartingMVVM.Axes.AxisX axisX in xAxes ?? System.Linq.Enumerable.Empty<Arction.Wpf.ChartingMVVM.Axes.AxisX>()) {
                    if (axisX.m_bZoomingEnabled) {
                        // Presetting the current range means an axis whose conversions give NaN
                        // keeps its old minimum and maximum.
                        axisX.xmjmd = axisX.m_dMinimum;
                        axisX.xmjme = axisX.m_dMaximum;
                        // When fpfls returns null for this axis at the point, the axis is skipped
                        // and keeps the preset range.
                        ryecr scan = axisX.fpfls(point.X, point.Y, 0, false);
                        if (!(scan == (ryecr)null)) {
                            double left, right;
                            if (axisX.m_scaleType == Arction.Wpf.ChartingMVVM.Axes.ScaleType.Linear) {
                                double center = 0d;
                                // center is the axis value under the pointer; a NaN result leaves
                                // the preset range.
                                axisX.fpfky(point.X, out center, false);
                                if (!double.IsNaN(center)) {
                                    // before and after are the pixel distances from the point to
                                    // the near and far ends of the span taken from xmhzi.rdxke,
                                    // rdxkf and rdxkg; after stops one pixel short of the end.
                                    int width = xmhzi.rdxke - xmhzi.rdxkf - xmhzi.rdxkg;
                                    int before = point.X - xmhzi.rdxkf;
                                    int after = xmhzi.rdxke - xmhzi.rdxkg - point.X - pixelOffset;
                                    // In the fpfkt case the new range is found in pixels: the span
                                    // shrinks by factor around the point, and both ends are turned
                                    // back into values with fpflw. The smaller value becomes the
                                    // minimum whatever order the two ends come back in.
                                    if (axisX.fpfkt()) {
                                        double span = 1d / factor * width;
                                        int leftCoord = (int)(point.X - span * before / width);
                                        int rightCoord = (int)(point.X + span * after / width);
                                        double leftValue = axisX.fpflw(leftCoord);
                                        double rightValue = axisX.fpflw(rightCoord);
                                        if (!double.IsNaN(leftValue) && !double.IsNaN(rightValue)) {
                                            if (leftValue < rightValue) {
                                                axisX.xmjmd = leftValue;
                                                axisX.xmjme = rightValue;
                                            }
                                            else {
                                                axisX.xmjmd = rightValue;
                                                axisX.xmjme = leftValue;
                                            }
                                        }
                                    }
                                    else {
                                        // The value range shrinks by factor and is split in the
                                        // same ratio as the pixel distances. Example: range 100,
                                        // factor 2, width 800, before 200, after 599 gives
                                        // newRange 50, minimum center-12.5 and maximum
                                        // center+37.44.
                                        double range = axisX.m_dMaximum - axisX.m_dMinimum;
                                        double newRange = 1d / factor * range;
                                        if (!axisX.m_bReversed) {
                                            axisX.xmjmd = center - newRange * before / width;
                                            axisX.xmjme = center + newRange * after / width;
                                        }
                                        else {
                                            // On a reversed axis the left side of the screen is
                                            // the high end, so the before and after shares swap.
                                            axisX.xmjmd = center - newRange * after / width;
                                            axisX.xmjme = center + newRange * before / width;
                                        }
                                    }
                                }
                            }
                            else {
                                // For non-linear axes the pixel distances themselves shrink by
                                // factor, and fpfky turns the two new end pixels back into values.
                                // The reversed flag decides which end becomes the minimum.
                                int before = point.X - xmhzi.rdxkf;
                                int after = xmhzi.rdxke - xmhzi.rdxkg - point.X;
                                double beforeSpan = 1d / factor * before;
                                double afterSpan = 1d / factor * after;
                                axisX.fpfky(point.X - (int)beforeSpan, out left, false);
                                axisX.fpfky(point.X + (int)afterSpan, out right, false);
                                if (!double.IsNaN(left) && !double.IsNaN(right)) {
                                    if (!axisX.m_bReversed) {
                                        axisX.xmjmd = left;
                                        axisX.xmjme = right;
                                    }
                                    else {
                                        axisX.xmjmd = right;
                                        axisX.xmjme = left;
                                    }
                                }
                            }
                        }
                    }
                }
            }
            if (zoomY) {
                System.Collections.Generic.IList<Arction.Wpf.ChartingMVVM.Axes.AxisY> yAxes;
                // All Y axes zoom together only when the layout is Stacked or Segmented,
                // segmentOnly is false, more than one Y axis exists, and it is not the case that
                // m_zoomPanOptions.m_bAltEnabled is set while cslwc() has the rwglv bit set. In
                // every other case only the segment under the point zooms.
                bool zoomAllYAxes = !(m_zoomPanOptions.m_bAltEnabled && (xmhzi.cslwc() & ryeay.rwglv) != 0)
                    && (m_axisLayout.m_YAxesLayout == Arction.Wpf.ChartingMVVM.Views.ViewXY.YAxesLayout.Stacked ||
                        m_axisLayout.m_YAxesLayout == Arction.Wpf.ChartingMVVM.Views.ViewXY.YAxesLayout.Segmented)
                    && !segmentOnly
                    && ((object)m_listYAxes != null ? m_listYAxes.Count : 0) > 1;
                if (zoomAllYAxes) {
                    yAxes = m_listYAxes;
                    foreach (Arction.Wpf.ChartingMVVM.Axes.AxisY axisY in yAxes ?? System.Linq.Enumerable.Empty<Arction.Wpf.ChartingMVVM.Axes.AxisY>()) {
                        if (axisY.m_bZoomingEnabled) {
                            if (axisY.m_scaleType == Arction.Wpf.ChartingMVVM.Axes.ScaleType.Linear) {
                                // Here the zoom is centred on the middle of each axis's range, not
                                // on the pointer. Example: minimum 0, maximum 10, factor 2 gives
                                // 2.5 to 7.5.
                                double center = (axisY.m_dMinimum + axisY.m_dMaximum) / 2d;
                                double halfRange = (axisY.m_dMaximum - axisY.m_dMinimum) / factor / 2d;
                                axisY.xmjmd = center - halfRange;
                                axisY.xmjme = center + halfRange;
                            }
                            else {
                                // Non-linear axes are zoomed in screen space: the coordinate span
                                // around its centre shrinks by factor, and CoordToValue maps the
                                // new ends back to values.
                                float minCoord = axisY.ValueToCoord(axisY.m_dMinimum, true);
                                float maxCoord = axisY.ValueToCoord(axisY.m_dMaximum, true);
                                float centerCoord = (minCoord + maxCoord) / 2f;
                                float halfSpan = (float)(System.Math.Abs((maxCoord - minCoord) / 2f) / factor);
                                // On a non-reversed axis the minimum lies at the larger screen Y
                                // (lower on screen), so the minimum takes the centre plus
                                // halfSpan; a reversed axis takes the opposite.
                                if (axisY.m_bReversed) {
                                    minCoord = centerCoord - halfSpan;
                                    maxCoord = centerCoord + halfSpan;
                                }
                                else {
                                    minCoord = centerCoord + halfSpan;
                                    maxCoord = centerCoord - halfSpan;
                                }
                                double newMin;
                                axisY.CoordToValue(minCoord, out newMin, true);
                                double newMax;
                                axisY.CoordToValue(maxCoord, out newMax, true);
                                axisY.xmjmd = newMin;
                                axisY.xmjme = newMax;
                            }
                        }
                    }
                }
                else {
                    // Only segments whose top-to-bottom range contains point.Y are zoomed, and
                    // within them only the Y axes that GetYAxesInSegment returns.
                    Arction.Wpf.ChartingMVVM.Views.ViewXY.GraphSegmentInfo segments = xmigi;
                    for (int segment = 0; segment < segments.SegmentCount; segment++) {
                        float top = segments.SegmentTops[segment];
                        float height = segments.SegmentBottoms[segment] - top;
                        if (point.Y >= top && point.Y <= segments.SegmentBottoms[segment]) {
                            yAxes = GetYAxesInSegment(segment);
                            foreach (Arction.Wpf.ChartingMVVM.Axes.AxisY axisY in yAxes ?? System.Linq.Enumerable.Empty<Arction.Wpf.ChartingMVVM.Axes.AxisY>()) {
                                if (axisY.m_bZoomingEnabled) {
                                    if (axisY.m_scaleType == Arction.Wpf.ChartingMVVM.Axes.ScaleType.Linear) {
                                        // kwhvu gives the value at the pointer row within this
                                        // segment. The range is split by the pointer's distance to
                                        // the top and to the last row. Example: height 401,
                                        // pointer 100 rows below top, range 40, factor 2 gives
                                        // newRange 20, minimum center-15 and maximum center+5.
                                        double center = axisY.kwhvu(point.Y, top, height);
                                        double range = axisY.m_dMaximum - axisY.m_dMinimum;
                                        double newRange = 1d / factor * range;
                                        double above = point.Y - top;
                                        // below is measured to the last row (height - 1), matching
                                        // the divisor height - pixelOffset, so above plus below
                                        // equals that divisor.
                                        double below = top + (height - 1f) - point.Y;
                                        if (!axisY.m_bReversed) {
                                            axisY.xmjmd = center - newRange * (double)below / ((double)height - (double)pixelOffset);
                                            axisY.xmjme = center + newRange * (double)above / ((double)height - (double)pixelOffset);
                                        }
                                        else {
                                            axisY.xmjmd = center - newRange * above / ((double)height - (double)pixelOffset);
                                            axisY.xmjme = center + newRange * below / ((double)height - (double)pixelOffset);
                                        }
                                    }
                                    else {
                                        // For non-linear Y axes the two new end rows (pointer
                                        // minus aboveSpan, pointer plus belowSpan) are converted
                                        // back with kwhvu. The row higher on screen gives the
                                        // maximum unless the axis is reversed.
                                        axisY.kwhvu(point.Y, top, height);
                                        double above = point.Y - top;
                                        double below = top + (height - pixelOffset) - point.Y;
                                        double aboveSpan = 1d / factor * above;
                                        double belowSpan = 1d / factor * below;
                                        double topValue = axisY.kwhvu((float)(point.Y - aboveSpan), top, height);
                                        double bottomValue = axisY.kwhvu((float)(point.Y + belowSpan), top, height);
                                        if (!axisY.m_bReversed) {
                                            axisY.xmjmd = bottomValue;
                                            axisY.xmjme = topValue;
                                        }
                                        else {
                                            axisY.xmjmd = topValue;
                                            axisY.xmjme = bottomValue;
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
            }
            if (changed) {
                // bkiyl receives fresh copies of the axis lists together with notifyChange; the
                // true argument is passed unchanged.
                bkiyl((object)m_listXAxes != null ? new System.Collections.Generic.List<Arction.Wpf.ChartingMVVM.Axes.AxisX>(m_listXAxes) : null, (object)m_listYAxes != null ? new System.Collections.Generic.List<Arction.Wpf.ChartingMVVM.Axes.AxisY>(m_listYAxes) : null, true, notifyChange);
                // bkixz and bkiym run only when xmigf is false.
                if (!xmigf) {
                    bkixz(m_listXAxes, m_listYAxes);
                    bkiym();
                }
                if ((object)m_autoLabelLocator != null) {
                    m_autoLabelLocator.gwrtw();
                }
                // svtcy is left at sxstf after a zoom; krkgd below sets it to sxstc.
                svtcy = Arction.Wpf.ChartingMVVM.Views.View2D.upnbc.sxstf;
            }
            // Matches the increment made before the zoom, under the same lock object.
            syncRoot = xmhzi.rdxmj;
            lockTaken = false;
            try {
                global::System.Threading.Monitor.Enter(syncRoot, ref lockTaken);
                xmhzi.rdxns--;
            }
            finally {
                if (lockTaken) {
                    global::System.Threading.Monitor.Exit(syncRoot);
                }
            }
        }
    }

    /// <summary>
    /// Runs the base behaviour first, then sets svtcy to sxstc.
    /// </summary>
    internal override void krkgd() {
        base.krkgd();
        svtcy = Arction.Wpf.ChartingMVVM.Views.View2D.upnbc.sxstc;
    }

    /// <summary>
    /// Converts one data point to a screen point in the given segment. X comes from the axis's own
    /// fpfkv, Y from a mapping of the axis range onto segment rows top to top+height-1. Returns NaN
    /// for both coordinates when xmhzi is null.
    /// </summary>
    internal Arction.RenderingDefinitions.PointFloat ValueToScreenPoint(double xValue, double yValue, float segmentTop, float segmentHeight, Arction.Wpf.ChartingMVVM.Axes.AxisX axisX, Arction.Wpf.ChartingMVVM.Axes.AxisY axisY) {
        if ((object)xmhzi == null) {
            return new Arction.RenderingDefinitions.PointFloat(float.NaN, float.NaN);
        }
        Arction.RenderingDefinitions.PointFloat result;
        result = new Arction.RenderingDefinitions.PointFloat();
        double scale = 0d;
        result.X = axisX.fpfkv(xValue, false, null);
        if (axisY.m_scaleType == Arction.Wpf.ChartingMVVM.Axes.ScaleType.Linear) {
            // When the axis range is zero the scale stays 0, so every value lands on the bottom
            // row, or on the top row when the axis is reversed.
            if (axisY.m_dMaximum - axisY.m_dMinimum != 0d) {
                scale = (segmentHeight - 1f) / (axisY.m_dMaximum - axisY.m_dMinimum);
            }
            // Example: top 10, height 101, range 0 to 50 gives scale 2. A value of 10 maps to row
            // 90 when not reversed (110 - 20) and to row 30 when reversed (10 + 20).
            if (axisY.m_bReversed) {
                result.Y = segmentTop - (float)((yValue - axisY.m_dMinimum) * -scale);
            }
            else {
                result.Y = segmentTop + (float)segmentHeight - 1f - (float)((yValue - axisY.m_dMinimum) * scale);
            }
        }
        else {
            // Non-linear Y maps dcfeu(yValue) between xmjlr and xmjlq onto the same height - 1
            // rows; no zero-range check is made here.
            if (axisY.m_bReversed) {
                result.Y = segmentTop + (float)((axisY.dcfeu(yValue) - axisY.xmjlr) * (segmentHeight - 1f) / (axisY.xmjlq - axisY.xmjlr));
            }
            else {
                result.Y = segmentTop + segmentHeight - 1f - (float)((axisY.dcfeu(yValue) - axisY.xmjlr) * (segmentHeight - 1f) / (axisY.xmjlq - axisY.xmjlr));
            }
        }
        return result;
    }

    /// <summary>
    /// Converts many points using xMin and xMax for the X range, not the axis's own minimum and
    /// maximum, while Y uses the axis range. Returns an empty array (not null) when points is null
    /// or xmhzi is missing.
    /// </summary>
    internal Arction.RenderingDefinitions.PointFloat[] ValuesToScreenPoints(Arction.RenderingDefinitions.PointFloat[] points, float segmentTop, float segmentHeight, double xMin, double xMax, Arction.Wpf.ChartingMVVM.Axes.AxisX axisX, Arction.Wpf.ChartingMVVM.Axes.AxisY axisY) {
        if (points == null || (object)xmhzi == null) {
            return new Arction.RenderingDefinitions.PointFloat[0];
        }
        int count = points.Length;
        Arction.RenderingDefinitions.PointFloat[] result = new Arction.RenderingDefinitions.PointFloat[count];
        double xScale = 0d;
        double yScale = 0d;
        // When both axes are Linear a single loop computes X and Y from a start pixel and signed
        // slopes. Otherwise X and Y are filled in two separate passes below.
        if (axisY.m_scaleType == Arction.Wpf.ChartingMVVM.Axes.ScaleType.Linear && axisX.m_scaleType == Arction.Wpf.ChartingMVVM.Axes.ScaleType.Linear) {
            if (xMax - xMin != 0d) {
                // The X pixel span is rdxkc - 1 minus both margins; a zero value range leaves the
                // slope 0, so all points land on the start pixel.
                xScale = (xmhzi.rdxkc - 1 - m_iMarginLeft - m_iMarginRight) / (xMax - xMin);
            }
            if (axisY.m_dMaximum - axisY.m_dMinimum != 0d) {
                yScale = (segmentHeight - 1f) / (axisY.m_dMaximum - axisY.m_dMinimum);
            }
            float startX = m_iMarginLeft;
            float startY = segmentTop + segmentHeight - 1f;
            // A reversed axis starts from the opposite edge and negates its slope, so values grow
            // toward the usual start side.
            if (axisX.m_bReversed) {
                startX = xmhzi.rdxkc - m_iMarginRight;
                xScale = -xScale;
            }
            if (axisY.m_bReversed) {
                startY = segmentTop;
                yScale = -yScale;
            }
            double yMin = axisY.m_dMinimum;
            for (int i = 0; i < count; i++) {
                result[i].X = startX + (float)((points[i].X - xMin) * xScale);
                result[i].Y = startY - (float)((points[i].Y - yMin) * yScale);
            }
            return result;
        }
        // Mixed case: X is filled first with a linear or dcfeu mapping, then Y is filled by its
        // own pass into the same result array.
        if (axisX.m_scaleType == Arction.Wpf.ChartingMVVM.Axes.ScaleType.Linear) {
            if (xMax - xMin != 0d) {
                xScale = (xmhzi.rdxkc - 1 - m_iMarginLeft - m_iMarginRight) / (xMax - xMin);
            }
            if (axisX.m_bReversed) {
                for (int i = 0; i < count; i++) {
                    result[i].X = (float)xmhzi.rdxkc - (float)m_iMarginRight - (float)((points[i].X - xMin) * xScale);
                }
            }
            else {
                for (int i = 0; i < count; i++) {
                    result[i].X = m_iMarginLeft + (float)((points[i].X - xMin) * xScale);
                }
            }
        }
        else {
            // The X range for the dcfeu mapping is dcfeu(xMax) - dcfeu(xMin), taken once outside
            // the loop.
            double logMin = axisX.dcfeu(xMin);
            double logRange = axisX.dcfeu(xMax) - logMin;
            double xValue;
            if (axisX.m_bReversed) {
                for (int i = 0; i < count; i++) {
                    xValue = points[i].X;
                    result[i].X = (float)xmhzi.rdxkc - (float)m_iMarginRight - (float)((axisX.dcfeu(xValue) - logMin) * (float)(xmhzi.rdxkc - 1 - m_iMarginLeft - m_iMarginRight) / logRange);
                }
            }
            else {
                for (int i = 0; i < count; i++) {
                    xValue = points[i].X;
                    result[i].X = m_iMarginLeft + (float)((axisX.dcfeu(xValue) - logMin) * (float)(xmhzi.rdxkc - 1 - m_iMarginLeft - m_iMarginRight) / logRange);
                }
            }
        }
        // Same Y mapping as ValueToScreenPoint, applied per point.
        if (axisY.m_scaleType == Arction.Wpf.ChartingMVVM.Axes.ScaleType.Linear) {
            if (axisY.m_dMaximum - axisY.m_dMinimum != 0d) {
                yScale = (segmentHeight - 1f) / (axisY.m_dMaximum - axisY.m_dMinimum);
            }
            if (axisY.m_bReversed) {
                for (int i = 0; i < count; i++) {
                    result[i].Y = segmentTop - (float)((points[i].Y - axisY.m_dMinimum) * -yScale);
                }
            }
            else {
                for (int i = 0; i < count; i++) {
                    result[i].Y = segmentTop + (float)segmentHeight - 1f - (float)((points[i].Y - axisY.m_dMinimum) * yScale);
                }
            }
        }
        else {
            double yValue;
            if (axisY.m_bReversed) {
                for (int i = 0; i < count; i++) {
                    yValue = points[i].Y;
                    result[i].Y = segmentTop + (float)((axisY.dcfeu(yValue) - axisY.xmjlr) * (segmentHeight - 1f) / (axisY.xmjlq - axisY.xmjlr));
                }
            }
            else {
                for (int i = 0; i < count; i++) {
                    yValue = points[i].Y;
                    result[i].Y = segmentTop + segmentHeight - 1f - (float)((axisY.dcfeu(yValue) - axisY.xmjlr) * (segmentHeight - 1f) / (axisY.xmjlq - axisY.xmjlr));
                }
            }
        }
        return result;
    }

    /// <summary>
    /// Fills renderPoints, one inner array per column, for an intensity grid. All inputs are packed
    /// into a rebiy state object whose methods then run per column through Parallel.For, with
    /// ryedd.jsskx as the parallel options. If data or xmhzi is null, renderPoints becomes null.
    /// </summary>
    internal void ConvertIntensityPoints(ref Arction.RenderingDefinitions.IntensityRenderingPoint[][] renderPoints, Arction.Wpf.ChartingMVVM.SeriesXY.IntensitySeriesBase series, bool primaryFlag, bool secondaryFlag, Arction.Wpf.ChartingMVVM.SeriesXY.IntensityGridValuesDataOrder dataOrder, int axisXIndex, Arction.Wpf.ChartingMVVM.SeriesXY.IntensityPoint[,] data, float segmentTop, float segmentHeight, double xMin, double xMax, Arction.Wpf.ChartingMVVM.Axes.AxisX axisX, Arction.Wpf.ChartingMVVM.Axes.AxisY axisY, int columnCount, int rowCount) {
        Views.ViewXY.ViewXY.rebiy state = new global::Arction.Wpf.ChartingMVVM.Views.ViewXY.ViewXY.rebiy();
        state.pamfz = rowCount;
        state.pamga = data;
        state.pamgb = xMin;
        state.pamge = columnCount;
        state.pamgf = primaryFlag;
        state.pamgg = series;
        state.pamgh = secondaryFlag;
        state.pamgj = axisX;
        state.pamgk = this;
        state.pamgl = segmentTop;
        state.pamgm = axisY;
        state.pamgn = segmentHeight;
        if (state.pamga == null || (object)xmhzi == null) {
            renderPoints = null;
            return;
        }
        // Only the outer array is replaced when its size does not match columnCount by rowCount; a
        // new outer array starts with null rows.
        if (renderPoints == null || renderPoints.Length != state.pamge || renderPoints[0].Length != state.pamfz) {
            renderPoints = new Arction.RenderingDefinitions.IntensityRenderingPoint[state.pamge][];
        }
        state.pamfy = renderPoints;
        state.pamgc = 0d;
        state.pamgd = 0d;
        Arction.Wpf.ChartingMVVM.Views.ViewXY.ViewXY.rebiy target = state;
        // pamgi holds the ARGB value of white for the per-column work.
        Arction.RenderingDefinitions.ColorRD white = Arction.RenderingDefinitions.ColorRD.White;
        target.pamgi = white.ToArgb();
        // When both axes are Linear, one rebiz pass handles each column and the method returns
        // without the separate Y pass below. In this branch the Y slope is divided by minimum
        // minus maximum, so it has the opposite sign of the slope used in the later Y pass.
        if (state.pamgj.m_scaleType == Arction.Wpf.ChartingMVVM.Axes.ScaleType.Linear && state.pamgm.m_scaleType == Arction.Wpf.ChartingMVVM.Axes.ScaleType.Linear) {
            Views.ViewXY.ViewXY.rebiz linearState = new global::Arction.Wpf.ChartingMVVM.Views.ViewXY.ViewXY.rebiz();
            linearState.rhxai = state;
            if (xMax - linearState.rhxai.pamgb != 0d) {
                linearState.rhxai.pamgc = (xmhzi.rdxkc - 1 - m_iMarginLeft - m_iMarginRight) / (xMax - linearState.rhxai.pamgb);
            }
            if (linearState.rhxai.pamgm.m_dMaximum - linearState.rhxai.pamgm.m_dMinimum != 0d) {
                linearState.rhxai.pamgd = (linearState.rhxai.pamgn - 1f) / (linearState.rhxai.pamgm.m_dMinimum - linearState.rhxai.pamgm.m_dMaximum);
            }
            float startX = m_iMarginLeft;
            float endX = xmhzi.rdxkc - m_iMarginRight;
            // For the first X axis, when xmjos and xmjoo are set, their pixel bounds, scale
            // (ywtpm.uelrp) and value bounds (cunxb, cunxc) replace the margin-based span and
            // xMin.
            if (axisXIndex == 0 && linearState.rhxai.pamgj.xmjos != (ryecr)null && linearState.rhxai.pamgj.xmjoo != null) {
                startX = (int)linearState.rhxai.pamgj.xmjos.cunxg.Left;
                endX = (int)linearState.rhxai.pamgj.xmjos.cunxg.Right;
                linearState.rhxai.pamgc = linearState.rhxai.pamgj.xmjoo.ywtpm.uelrp;
                linearState.rhxai.pamgb = linearState.rhxai.pamgj.xmjos.cunxb;
                xMax = linearState.rhxai.pamgj.xmjos.cunxc;
            }
            linearState.rhxae = startX;
            // rhxah starts from LightningChart.rdxna and is negated together with the X slope on a
            // reversed axis.
            linearState.rhxah = LightningChart.rdxna;
            if (linearState.rhxai.pamgj.m_bReversed) {
                linearState.rhxae = endX;
                linearState.rhxai.pamgc = -linearState.rhxai.pamgc;
                linearState.rhxah = -linearState.rhxah;
            }
            linearState.rhxaf = linearState.rhxai.pamgl + (float)linearState.rhxai.pamgn - 1f;
            if (linearState.rhxai.pamgm.m_bReversed) {
                linearState.rhxaf = linearState.rhxai.pamgl;
                linearState.rhxai.pamgd = -linearState.rhxai.pamgd;
            }
            linearState.rhxag = linearState.rhxai.pamgm.m_dMinimum;
            // Runs rwmmo once for each column index from 0 to columnCount - 1.
            global::System.Threading.Tasks.Parallel.For(0, linearState.rhxai.pamge, ryedd.jsskx, linearState.rwmmo);
            return;
        }
        // A Logarithmic X axis runs its X pass through rebja, or through rebjb when reversed. Any
        // other X case, including a Linear X axis with a non-linear Y axis, goes to the rebjc
        // pass. After either, the Y pass below runs.
        if (state.pamgj.m_scaleType == Arction.Wpf.ChartingMVVM.Axes.ScaleType.Logarithmic) {
            Views.ViewXY.ViewXY.rebja logState = new global::Arction.Wpf.ChartingMVVM.Views.ViewXY.ViewXY.rebja();
            logState.hjwqk = state;
            logState.hjwqh = logState.hjwqk.pamgj.dcfeu(logState.hjwqk.pamgb);
            double logMax = logState.hjwqk.pamgj.dcfeu(xMax);
            logState.hjwqj = logMax - logState.hjwqh;
            logState.hjwqi = xmhzi.rdxkc - 1 - m_iMarginLeft - m_iMarginRight;
            if (logState.hjwqk.pamgj.m_bReversed) {
                Views.ViewXY.ViewXY.rebjb reversedLogState = new global::Arction.Wpf.ChartingMVVM.Views.ViewXY.ViewXY.rebjb();
                reversedLogState.mcioy = logState;
                reversedLogState.mciox = xmhzi.rdxkc - m_iMarginRight;
                global::System.Threading.Tasks.Parallel.For(0, reversedLogState.mcioy.hjwqk.pamge, ryedd.jsskx, reversedLogState.jgjhi);
            }
            else {
                global::System.Threading.Tasks.Parallel.For(0, logState.hjwqk.pamge, ryedd.jsskx, logState.wsfum);
            }
        }
        else {
            Views.ViewXY.ViewXY.rebjc otherState = new global::Arction.Wpf.ChartingMVVM.Views.ViewXY.ViewXY.rebjc();
            otherState.rheuk = state;
            if (xMax - otherState.rheuk.pamgb != 0d) {
                otherState.rheuk.pamgc = (xmhzi.rdxkc - 1 - m_iMarginLeft - m_iMarginRight) / (xMax - otherState.rheuk.pamgb);
            }
            if (otherState.rheuk.pamgm.m_dMaximum - otherState.rheuk.pamgm.m_dMinimum != 0d) {
                otherState.rheuk.pamgd = (otherState.rheuk.pamgn - 1f) / (otherState.rheuk.pamgm.m_dMaximum - otherState.rheuk.pamgm.m_dMinimum);
            }
            otherState.rheuj = xmhzi.rdxkc - m_iMarginRight;
            if (axisXIndex == 0 && otherState.rheuk.pamgj.xmjos != (ryecr)null && otherState.rheuk.pamgj.xmjoo != null) {
                otherState.rheuj = otherState.rheuk.pamgj.xmjos.cunxg.Right;
                otherState.rheuk.pamgc = otherState.rheuk.pamgj.xmjoo.ywtpm.uelrp;
                otherState.rheuk.pamgb = otherState.rheuk.pamgj.xmjos.cunxb;
                xMax = otherState.rheuk.pamgj.xmjos.cunxc;
            }
            if (otherState.rheuk.pamgj.m_bReversed) {
                global::System.Threading.Tasks.Parallel.For(0, otherState.rheuk.pamge, ryedd.jsskx, otherState.xqskz);
            }
            else {
                global::System.Threading.Tasks.Parallel.For(0, otherState.rheuk.pamge, ryedd.jsskx, otherState.rheuk.aweun);
            }
        }
        // Y pass for every case except both-linear: one of four per-column methods on the state
        // object is chosen by Y scale type and reversal.
        if (state.pamgm.m_scaleType == Arction.Wpf.ChartingMVVM.Axes.ScaleType.Linear) {
            if (state.pamgm.m_dMaximum - state.pamgm.m_dMinimum != 0d) {
                state.pamgd = (state.pamgn - 1f) / (state.pamgm.m_dMaximum - state.pamgm.m_dMinimum);
            }
            if (state.pamgm.m_bReversed) {
                global::System.Threading.Tasks.Parallel.For(0, state.pamge, ryedd.jsskx, state.aweuo);
            }
            else {
                global::System.Threading.Tasks.Parallel.For(0, state.pamge, ryedd.jsskx, state.aweup);
            }
        }
        else {
            if (state.pamgm.m_bReversed) {
                global::System.Threading.Tasks.Parallel.For(0, state.pamge, ryedd.jsskx, state.aweuq);
            }
            else {
                global::System.Threading.Tasks.Parallel.For(0, state.pamge, ryedd.jsskx, state.aweur);
            }
        }
    }

    /// <summary>
    /// Converts points to screen coordinates rounded to whole pixels, reusing result when its
    /// length already matches. Pixel bounds and X scale come from the axis's xmjos and xmjor when
    /// they exist, otherwise from the margins. result becomes null when points or xmhzi is null.
    /// </summary>
    internal void ConvertPointsRounded(int index, Arction.RenderingEngine.PointDouble2D[] points, float segmentTop, float segmentHeight, double xMin, double xMax, Arction.Wpf.ChartingMVVM.Axes.AxisX axisX, Arction.Wpf.ChartingMVVM.Axes.AxisY axisY, ref Arction.RenderingDefinitions.PointFloat[] result) {
        if (points == null || (object)xmhzi == null) {
            result = null;
            return;
        }
        int count = points.Length;
        if (result == null || result.Length != count) {
            result = new Arction.RenderingDefinitions.PointFloat[count];
        }
        double xScale = 0d;
        double yScale = 0d;
        ryecq axisScale = axisX.xmjor;
        double range = xMax - xMin;
        float left = 0f;
        float right = 0f;
        // right is one pixel inside the bound's right edge, so a reversed axis starts on the last
        // drawable column.
        if (axisX.xmjos != (ryecr)null) {
            left = axisX.xmjos.cunxg.Left;
            right = axisX.xmjos.cunxg.Right - 1f;
        }
        else {
            left = m_iMarginLeft;
            right = xmhzi.rdxkc - m_iMarginRight - 1;
        }
        // A scale from xmjor takes priority over one computed from xMin and xMax.
        if (axisScale != null) {
            xScale = axisScale.uelrp;
        }
        else if (range != 0d) {
            xScale = (xmhzi.rdxkc - 1 - m_iMarginLeft - m_iMarginRight) / range;
        }
        float startX = left;
        if (axisX.m_bReversed) {
            startX = right;
            xScale = -xScale;
        }
        range = axisY.m_dMaximum - axisY.m_dMinimum;
        if (range != 0d) {
            yScale = (segmentHeight - 1f) / range;
        }
        float startY = segmentTop + segmentHeight - 1f;
        if (axisY.m_bReversed) {
            startY = segmentTop;
            yScale = -yScale;
        }
        double yMin = axisY.m_dMinimum;
        // When fpfkt holds, the value range is swapped for xmjos.cunxb and cunxc after the scale
        // is fixed, so only the offset changes, not the slope.
        if (axisX.fpfkt()) {
            xMin = axisX.xmjos.cunxb;
            xMax = axisX.xmjos.cunxc;
        }
        // Both Linear: each coordinate is the start pixel plus the value's offset times the signed
        // slope, rounded with RoundToInt.
        if (axisX.m_scaleType == Arction.Wpf.ChartingMVVM.Axes.ScaleType.Linear && axisY.m_scaleType == Arction.Wpf.ChartingMVVM.Axes.ScaleType.Linear) {
            for (int i = 0; i < count; i++) {
                result[i].X = Arction.Wpf.ChartingMVVM.MathRoutines.RoundToInt(startX + (float)((points[i].X - xMin) * xScale));
                result[i].Y = Arction.Wpf.ChartingMVVM.MathRoutines.RoundToInt(startY - (float)((points[i].Y - yMin) * yScale));
            }
        }
        else {
            // Any non-linear axis goes to ConvertNonLinearPoints, which rounds by default.
            ConvertNonLinearPoints(points, segmentHeight - 1f, xMin, xMax, axisX, axisY, result, xScale, yScale, startX, startY);
        }
    }
    /// <summary>
    /// Same mapping as ConvertPointsRounded but always margin-based and unrounded, returning a new
    /// array each call. Unlike ValuesToScreenPoints, it returns null rather than an empty array for
    /// missing input.
    /// </summary>
    internal Arction.RenderingDefinitions.PointFloat[] ValuesToScreen(Arction.RenderingEngine.PointDouble2D[] points, float segmentTop, float segmentHeight, double xMin, double xMax, Arction.Wpf.ChartingMVVM.Axes.AxisX axisX, Arction.Wpf.ChartingMVVM.Axes.AxisY axisY) {
        if (points == null || (object)xmhzi == null) {
            return null;
        }
        int count = points.Length;
        Arction.RenderingDefinitions.PointFloat[] result = new Arction.RenderingDefinitions.PointFloat[count];
        double xScale = 0d;
        double yScale = 0d;
        double range = xMax - xMin;
        if (range != 0d) {
            xScale = (xmhzi.rdxkc - 1 - m_iMarginLeft - m_iMarginRight) / range;
        }
        range = axisY.m_dMaximum - axisY.m_dMinimum;
        if (range != 0d) {
            yScale = (segmentHeight - 1f) / range;
        }
        float startX = m_iMarginLeft;
        float startY = segmentTop + segmentHeight - 1f;
        if (axisX.m_bReversed) {
            startX = xmhzi.rdxkc - m_iMarginRight;
            xScale = -xScale;
        }
        if (axisY.m_bReversed) {
            startY = segmentTop;
            yScale = -yScale;
        }
        double yMin = axisY.m_dMinimum;
        if (axisX.m_scaleType == Arction.Wpf.ChartingMVVM.Axes.ScaleType.Linear && axisY.m_scaleType == Arction.Wpf.ChartingMVVM.Axes.ScaleType.Linear) {
            for (int i = 0; i < count; i++) {
                result[i].X = startX + (float)((points[i].X - xMin) * xScale);
                result[i].Y = startY - (float)((points[i].Y - yMin) * yScale);
            }
        }
        else {
            // Rounding is turned off so the result keeps fractional pixels.
            ConvertNonLinearPoints(points, segmentHeight - 1f, xMin, xMax, axisX, axisY, result, xScale, yScale, startX, startY, false);
        }
        return result;
    }

    /// <summary>
    /// Maps each point axis by axis: a Linear axis uses the slope and start pixel from the caller,
    /// any other axis maps dcfeu of the value across the pixel range. Example: width 800,
    /// dcfeu(xMin) 0, dcfeu(xMax) 3, a point with dcfeu 1.5 lands at startX + 400.
    /// </summary>
    private void ConvertNonLinearPoints(Arction.RenderingEngine.PointDouble2D[] points, float yPixelRange, double xMin, double xMax, Arction.Wpf.ChartingMVVM.Axes.AxisX axisX, Arction.Wpf.ChartingMVVM.Axes.AxisY axisY, Arction.RenderingDefinitions.PointFloat[] result, double xScale, double yScale, float startX, float startY, bool round = true) {
        // The X pixel width comes from the axis's own bounds when xmjos is set, otherwise from the
        // margins.
        float width = 0f;
        if (axisX.xmjos != (ryecr)null) {
            width = axisX.xmjos.cunxg.Width;
        }
        else {
            width = xmhzi.rdxkc - 1 - m_iMarginLeft - m_iMarginRight;
        }
        double logXMin = axisX.dcfeu(xMin);
        double logXRange = axisX.dcfeu(xMax) - logXMin;
        // Callers already moved startX and startY to the far edge for reversed axes; negating the
        // converted range makes the offsets run back from there.
        if (axisX.m_bReversed) {
            logXRange = -logXRange;
        }
        double yMin = axisY.m_dMinimum;
        double logYMin = axisY.xmjlr;
        double logYRange = axisY.xmjlq - logYMin;
        if (axisY.m_bReversed) {
            logYRange = -logYRange;
        }
        bool xLinear = axisX.m_scaleType == Arction.Wpf.ChartingMVVM.Axes.ScaleType.Linear;
        bool yLinear = axisY.m_scaleType == Arction.Wpf.ChartingMVVM.Axes.ScaleType.Linear;
        for (int count = points.Length, i = 0; i < count; i++) {
            if (xLinear) {
                result[i].X = startX + (float)((points[i].X - xMin) * xScale);
            }
            else {
                result[i].X = startX + (float)((axisX.dcfeu(points[i].X) - logXMin) * width / logXRange);
            }
            if (yLinear) {
                result[i].Y = startY - (float)((points[i].Y - yMin) * yScale);
            }
            else {
                result[i].Y = startY - (float)((axisY.dcfeu(points[i].Y) - logYMin) * yPixelRange / logYRange);
            }
            // Rounding happens after both coordinates are computed, so either mapping path can be
            // rounded.
            if (round) {
                result[i].X = Arction.Wpf.ChartingMVVM.MathRoutines.RoundToInt((float)result[i].X);
                result[i].Y = Arction.Wpf.ChartingMVVM.MathRoutines.RoundToInt((float)result[i].Y);
            }
        }
    }

    /// <summary>
    /// Turns a pixel drag distance into a value distance on one axis. Y uses its graph segment
    /// height, X uses the plot width or widthPixels. Any axis that is neither AxisX nor AxisY gives
    /// 0.
    /// </summary>
    internal double PixelDeltaToValueDelta(Arction.Wpf.ChartingMVVM.Axes.AxisXYBase axis, int deltaX, int deltaY, int widthPixels = -1, double visibleRange = -1d) {
        double result = 0d;
        if (axis is Arction.Wpf.ChartingMVVM.Axes.AxisY) {
            double valuePerPixel = 0d;
            float top, height;
            ((Arction.Wpf.ChartingMVVM.Axes.AxisY)axis).GetGraphSegmentTopAndHeight(out top, out height);
            // Example: range 100 over a 201-row segment gives 0.5 per pixel, so deltaY 10 gives 5;
            // a one-row segment leaves the result 0.
            double pixelRange = height - 1f;
            if (pixelRange != 0d) {
                valuePerPixel = (axis.m_dMaximum - axis.m_dMinimum) / pixelRange;
            }
            result = deltaY * valuePerPixel;
            // A reversed axis flips the sign, so the same drag moves values the other way.
            if (axis.m_bReversed) {
                result = -result;
            }
        }
        else if (axis is Arction.Wpf.ChartingMVVM.Axes.AxisX) {
            if ((object)xmhzi == null) {
                return 0d;
            }
            double valuePerPixel = 0d;
            double width = 0d;
            // widthPixels replaces the margin-based width only when positive; the default -1 keeps
            // the margin-based width.
            if (0 < widthPixels) {
                width = widthPixels;
            }
            else {
                width = xmhzi.rdxkc - 1 - m_iMarginLeft - m_iMarginRight;
            }
            if (width != 0d) {
                // visibleRange replaces the axis range whenever it is 0 or more, so passing 0
                // makes the result 0.
                if (0d <= visibleRange) {
                    valuePerPixel = visibleRange / width;
                }
                else {
                    valuePerPixel = (axis.m_dMaximum - axis.m_dMinimum) / width;
                }
            }
            result = deltaX * valuePerPixel;
            if (axis.m_bReversed) {
                result = -result;
            }
        }
        return result;
    }
}
}
