/*
 * Builds the rubber-band rectangle for rectangle zooming in an XY view, and also dispatches some
 * band and Y-axis interaction state. UpdateZoomRectangle runs on each drag update. While
 * xmiga.xeggy is false it first picks the zoom X and Y axes and stores the start point in xmiga.
 * It then records the end point, stores a direction value in xmiga.xeggx and computes pixel bounds
 * for the active RectangleZoomMode, using the about-origin helpers and
 * LimitZoomRectangleVertically. If a needed axis is missing it calls bkjbh and returns.
 * CalculateMinMaxCoordinatesFromUserInteractiveDeviceLocation computes bounds from a start/stop
 * pair with its own range-about-origin helpers. The margins, xmhzi sizes and m_zoomPanOptions are
 * read throughout.
 */
using System;
using System.Collections.Generic;
using Arction.RenderingDefinitions;
using Arction.RenderingEngine;
using Arction.Wpf.ChartingMVVM.Axes;
using Arction.Wpf.ChartingMVVM.SeriesXY;
namespace Arction.Wpf.ChartingMVVM.Views.ViewXY
{
    public partial class ViewXY
    {
        /// <summary>
        /// Takes the drag start and current end in pixels and leaves the result in xmiga.xeggp,
        /// xeggq, xeggr and xeggs (min X, min Y, max X, max Y). The chosen axes in xmiga.xeggw and
        /// xmiga.xeggv decide whether the zoom can proceed at all.
        /// </summary>
        private void UpdateZoomRectangle(int startX, int startY, int endX, int endY)
        {
            // Defaults used when no zoom/pan options exist: a free two-direction rectangle, no
            // aspect ratio and no clipping to the graph.
            RectangleZoomMode zoomMode = RectangleZoomMode.HorizontalAndVertical;
            ViewAspectRatio aspectRatio = ViewAspectRatio.Off;
            bool limitInsideGraph = false;
            if (m_zoomPanOptions != null)
            {
                zoomMode = m_zoomPanOptions.m_rectangleZoomMode;
                if (m_zoomPanOptions.m_aspectRatio != null)
                { aspectRatio = m_zoomPanOptions.m_aspectRatio.m_aspectRatio; }
                limitInsideGraph = m_zoomPanOptions.m_bRectangleZoomLimitInsideGraph;
            }
            int minX, maxX, minY, maxY;
            Action cancelZoom;
            // Axis selection and the start point are captured only while xmiga.xeggy is false, and
            // the flag is set straight away. Later calls therefore keep the first start point in
            // xeggt and the first axes, even if startX or startY change, until something else
            // clears the flag.
            if (m_listXAxes != null && m_listYAxes != null && !xmiga.xeggy)
            {
                xmiga.yeydf();
                xmiga.xeggy = true;
                AxisY zoomYAxis = null;
                // Takes the first zoom-enabled Y axis. In a layered layout it wins at once.
                // Otherwise it is kept only if its graph segment contains endY (both ends
                // inclusive), else the search goes on. Example: segments 0–200 and 200–400 with
                // endY 250 give the second axis; endY 200 gives the first.
                for (int index = 0; index < m_listYAxes.Count; index++)
                {
                    if (m_listYAxes[index].m_bZoomingEnabled)
                    {
                        zoomYAxis = m_listYAxes[index];
                        if (m_axisLayout != null && m_axisLayout.m_YAxesLayout == YAxesLayout.Layered)
                        { break; }
                        float segmentTop, segmentHeight;
                        zoomYAxis.GetGraphSegmentTopAndHeight(out segmentTop, out segmentHeight);
                        if (segmentTop <= endY && endY <= segmentTop + segmentHeight)
                        { break; }
                        else
                        { zoomYAxis = null; }
                    }
                }
                // The X axis comes from GetZoomingXAxis and is picked once per capture, like the Y
                // axis, without any position test.
                AxisX zoomXAxis = GetZoomingXAxis();
                xmiga.xeggt.X = startX;
                xmiga.xeggt.Y = startY;
                xmiga.xeggw = zoomXAxis;
                xmiga.xeggv = zoomYAxis;
            }
            xmiga.yeyde();
            // xeggx receives rebiw.grtxw for no movement, or grtxx / grtxy by direction. In the XY
            // about-origin mode the start and end are compared with the pixel of the X zoom
            // origin, and grtxy is chosen when they lie on opposite sides. xeggu still holds the
            // previous call's end point here, because it is overwritten only further down.
            if (zoomMode == RectangleZoomMode.AboutXYZoomOrigin && xmiga.xeggw != null)
            {
                if (startX == endX && startY == endY)
                { xmiga.xeggx = rebiw.grtxw; }
                else
                {
                    AxisX axis = xmiga.xeggw;
                    float coord = axis.fpfkv(axis.m_dZoomOrigin, false, null);
                    bool startBeforeOrigin = xmiga.xeggt.X < coord;
                    bool endBeforeOrigin = xmiga.xeggu.X < coord;
                    xmiga.xeggx = (startBeforeOrigin ^ endBeforeOrigin) ? rebiw.grtxy : rebiw.grtxx;
                }
            }
            else if (zoomMode == RectangleZoomMode.Vertical)
            {
                if (startY < endY)
                { xmiga.xeggx = rebiw.grtxx; }
                else if (endY < startY)
                { xmiga.xeggx = rebiw.grtxy; }
                else
                { xmiga.xeggx = rebiw.grtxw; }
            }
            else if (zoomMode == RectangleZoomMode.AboutYAxisZoomOrigin)
            {
                // grtxy is chosen only for a leftward drag whose Y zoom-origin pixel lies above
                // endY. Without a Y axis the origin falls back to startY, so the test becomes a
                // leftward and downward drag.
                if (startX == endX && startY == endY)
                { xmiga.xeggx = rebiw.grtxw; }
                else
                {
                    int originY = startY;
                    AxisY yAxis = xmiga.xeggv;
                    if (yAxis != null)
                    { originY = (int)yAxis.kwhvt(yAxis.m_dZoomOrigin); }
                    xmiga.xeggx = (endX < startX && originY < endY) ? rebiw.grtxy : rebiw.grtxx;
                }
            }
            else
            {
                if (startX < endX)
                { xmiga.xeggx = rebiw.grtxx; }
                else if (endX < startX)
                { xmiga.xeggx = rebiw.grtxy; }
                else
                { xmiga.xeggx = rebiw.grtxw; }
            }
            // The start and end values are paired into xmiga's min/max fields and copied to
            // locals. These are the bounds that survive when the mode or aspect-ratio step below
            // does not replace them.
            ChartTools.xjasl<int>(startX, endX, out xmiga.xeggp, out xmiga.xeggr);
            ChartTools.xjasl<int>(startY, endY, out xmiga.xeggq, out xmiga.xeggs);
            minX = xmiga.xeggp;
            maxX = xmiga.xeggr;
            minY = xmiga.xeggq;
            maxY = xmiga.xeggs;
            // The end point is stored only after the direction tests above, which read the earlier
            // value.
            xmiga.xeggu.X = endX;
            xmiga.xeggu.Y = endY;
            // Every early exit below goes through cancelZoom, so bkjbh is the single cancel path.
            cancelZoom = bkjbh;
            // Checks that the mode has the axes it needs. The free and all about-origin modes need
            // both axes, Horizontal needs only X, and Vertical needs only Y. An unknown mode
            // always cancels.
            switch (zoomMode)
            {
                case RectangleZoomMode.HorizontalAndVertical:
                case RectangleZoomMode.AboutXAxisZoomOrigin:
                case RectangleZoomMode.AboutYAxisZoomOrigin:
                case RectangleZoomMode.AboutXYZoomOrigin:
                    if (xmiga.xeggw == null || xmiga.xeggv == null)
                    {
                        cancelZoom();
                        return;
                    }
                    break;
                case RectangleZoomMode.Horizontal:
                    if (xmiga.xeggw == null)
                    {
                        cancelZoom();
                        return;
                    }
                    break;
                case RectangleZoomMode.Vertical:
                    if (xmiga.xeggv == null)
                    {
                        cancelZoom();
                        return;
                    }
                    break;
                default:
                    cancelZoom();
                    return;
            }
            // Without an aspect ratio, each mode reshapes the dragged bounds itself. With one, the
            // rectangle is mapped through axis values in the else branch.
            if (aspectRatio == ViewAspectRatio.Off)
            {
                switch (zoomMode)
                {
                    case RectangleZoomMode.AboutXYZoomOrigin:
                        // Both extents are mirrored about the axis zoom origins. A helper returns
                        // false when limiting is on and the origin lies outside the axis range,
                        // and the zoom is then cancelled.
                        if (!CalculateXZoomAboutOrigin(endX, limitInsideGraph, out minX, out maxX)) { cancelZoom(); return; }
                        if (!CalculateYZoomAboutOrigin(endY, limitInsideGraph, out minY, out maxY)) { cancelZoom(); return; }
                        break;
                    case RectangleZoomMode.AboutXAxisZoomOrigin:
                        if (!CalculateXZoomAboutOrigin(endX, limitInsideGraph, out minX, out maxX)) { cancelZoom(); return; }
                        LimitZoomRectangleVertically(limitInsideGraph, ref minY, ref maxY);
                        break;
                    case RectangleZoomMode.AboutYAxisZoomOrigin:
                        if (!CalculateYZoomAboutOrigin(endY, limitInsideGraph, out minY, out maxY)) { cancelZoom(); return; }
                        // X keeps the dragged span and is passed to xjaso with the horizontal
                        // pixel limits: m_iMarginLeft - 1 and the view width minus the right
                        // margin minus 1.
                        if (limitInsideGraph)
                        { ChartTools.xjaso<int>(m_iMarginLeft - 1, xmhzi.rdxkc - m_iMarginRight - 1, ref minX, ref maxX); }
                        break;
                    case RectangleZoomMode.Horizontal:
                        // Horizontal mode always spans the full plot height. Example: top margin
                        // 20, bottom margin 30 and rdxkb 500 give 21..469.
                        minY = m_iMarginTop + 1;
                        maxY = xmhzi.rdxkb - m_iMarginBottom - 1;
                        if (limitInsideGraph)
                        { ChartTools.xjaso<int>(m_iMarginLeft - 1, xmhzi.rdxkc - m_iMarginRight - 1, ref minX, ref maxX); }
                        break;
                    case RectangleZoomMode.Vertical:
                        // Vertical mode always spans the full plot width between the same
                        // horizontal limits used above.
                        minX = m_iMarginLeft - 1;
                        maxX = xmhzi.rdxkc - m_iMarginRight - 1;
                        LimitZoomRectangleVertically(limitInsideGraph, ref minY, ref maxY);
                        break;
                    case RectangleZoomMode.HorizontalAndVertical:
                        if (limitInsideGraph)
                        {
                            // For an upward drag with limiting on, the height is kept and the
                            // bottom edge is pinned to startY before the horizontal and vertical
                            // limits are applied.
                            if (endY < startY)
                            {
                                int height = maxY - minY;
                                maxY = startY;
                                minY = maxY - height;
                            }
                            ChartTools.xjaso<int>(m_iMarginLeft - 1, xmhzi.rdxkc - m_iMarginRight - 1, ref minX, ref maxX);
                        }
                        LimitZoomRectangleVertically(limitInsideGraph, ref minY, ref maxY);
                        break;
                    default:
                        cancelZoom();
                        return;
                }
            }
            else
            {
                // The aspect-ratio mapping runs only when the configured X and Y axis indexes are
                // inside their lists. Otherwise the ordered start/end bounds are kept unchanged.
                if (m_zoomPanOptions.m_aspectRatio.m_iXAxisIndex < ((m_listXAxes != null) ? m_listXAxes.Count : 0) && m_zoomPanOptions.m_aspectRatio.m_iXAxisIndex >= 0)
                {
                    if (m_zoomPanOptions.m_aspectRatio.m_iYAxisIndex < ((m_listYAxes != null) ? m_listYAxes.Count : 0) && m_zoomPanOptions.m_aspectRatio.m_iYAxisIndex >= 0)
                    {
                        double valueY1, valueY2, valueX2, valueX1;
                        AxisX xAxis = null;
                        AxisY yAxis = null;
                        // bkiyn turns the pixel rectangle into axis values and also returns the
                        // axes it used. bkiyp then maps each corner back to pixels.
                        bkiyn(minX, minY, maxX, maxY, out valueY1, out valueY2, out valueX1, out valueX2, false, out xAxis, out yAxis);
                        // The default vertical area comes from the margins and rdxkd. It is
                        // replaced by the Y axis segment when bkiyn returned an axis.
                        float coordTop = m_iMarginTop + 1;
                        float coordHeight = xmhzi.rdxkd - m_iMarginBottom - m_iMarginTop - 2;
                        if (yAxis != null)
                        {
                            yAxis.GetGraphSegmentTopAndHeight(out coordTop, out coordHeight);
                        }
                        PointFloat min = bkiyp(valueX1, valueY1, coordTop, coordHeight, xAxis, yAxis);
                        PointFloat max = bkiyp(valueX2, valueY2, coordTop, coordHeight, xAxis, yAxis);
                        // The float corners are truncated to int, not rounded.
                        minX = (int)min.X;
                        minY = (int)min.Y;
                        maxX = (int)max.X;
                        maxY = (int)max.Y;
                    }
                }
            }
            // The final bounds are written back so that xmiga always holds the last computed
            // rectangle.
            xmiga.xeggp = minX;
            xmiga.xeggq = minY;
            xmiga.xeggr = maxX;
            xmiga.xeggs = maxY;
        }
        /// <summary>
        /// In a layered layout Y is limited to the full plot height, and only when limitInsideGraph
        /// is set. Otherwise Y is always limited to the selected Y axis segment, whatever the flag.
        /// Callers reach this only after the mode check confirmed xmiga.xeggv.
        /// </summary>
        private void LimitZoomRectangleVertically(bool limitInsideGraph, ref int minY, ref int maxY)
        {
            if (m_axisLayout != null && m_axisLayout.m_YAxesLayout == YAxesLayout.Layered)
            {
                if (limitInsideGraph)
                {
                    ChartTools.xjaso<int>(m_iMarginTop + 1, xmhzi.rdxkb - m_iMarginBottom - 1, ref minY, ref maxY);
                }
            }
            else
            {
                float coordTop, coordHeight;
                xmiga.xeggv.GetGraphSegmentTopAndHeight(out coordTop, out coordHeight);
                ChartTools.xjaso<int>((int)coordTop, (int)(coordTop + coordHeight), ref minY, ref maxY);
            }
        }
        /// <summary>
        /// Builds an X span symmetric about the zoom origin in axis values: the distance is from
        /// the origin to the value at endX. With limiting, it fails if the origin is outside [min,
        /// max], and otherwise shrinks the distance to fit. Example: min 0, max 100, origin 30, end
        /// value 80 give distance 50, cut to 30, so the range is 0..60.
        /// </summary>
        private bool CalculateXZoomAboutOrigin(int endX, bool limitInsideGraph, out int minX, out int maxX)
        {
            AxisX xAxis = xmiga.xeggw;
            if (xAxis == null)
            {
                minX = maxX = 0;
                return false;
            }
            double value;
            xAxis.fpfky(endX, out value, false);
            double distance = Math.Abs(value - xAxis.m_dZoomOrigin);
            if (limitInsideGraph)
            {
                if (xAxis.m_dZoomOrigin < xAxis.m_dMinimum || xAxis.m_dMaximum < xAxis.m_dZoomOrigin)
                { minX = maxX = 0; return false; }
                if (xAxis.m_dZoomOrigin - distance < xAxis.m_dMinimum) { distance = xAxis.m_dZoomOrigin - xAxis.m_dMinimum; }
                if (xAxis.m_dMaximum < xAxis.m_dZoomOrigin + distance) { distance = xAxis.m_dMaximum - xAxis.m_dZoomOrigin; }
            }
            // Both ends are converted to pixels and passed through xjasl into minX and maxX.
            minX = (int)xAxis.fpfkv(xAxis.m_dZoomOrigin - distance, false, null);
            maxX = (int)xAxis.fpfkv(xAxis.m_dZoomOrigin + distance, false, null);
            ChartTools.xjasl<int>(minX, maxX, out minX, out maxX);
            return true;
        }
        /// <summary>
        /// Y counterpart, using the axis from xmiga.xeggv. kwhvm gives the value at endY, which is
        /// measured against the zoom origin.
        /// </summary>
        private bool CalculateYZoomAboutOrigin(int endY, bool limitInsideGraph, out int minY, out int maxY)
        {
            AxisY yAxis = xmiga.xeggv;
            double value;
            yAxis.kwhvm(endY, out value);
            double distance = value - yAxis.m_dZoomOrigin;
            if (distance < 0)
            { distance = -distance; }
            double rangeMin = yAxis.m_dMinimum, rangeMax = yAxis.m_dMaximum;
            // Limiting applies to a layered layout only with limitInsideGraph, but to every
            // non-layered layout regardless of the flag. With no m_axisLayout the unlimited branch
            // is used.
            if ((m_axisLayout != null && m_axisLayout.m_YAxesLayout == YAxesLayout.Layered && limitInsideGraph) || (m_axisLayout != null && m_axisLayout.m_YAxesLayout != YAxesLayout.Layered))
            {
                if (yAxis.m_dZoomOrigin < yAxis.m_dMinimum || yAxis.m_dMaximum < yAxis.m_dZoomOrigin)
                { minY = maxY = 0; return false; }
                distance = yAxis.m_dZoomOrigin - value;
                if (distance < 0)
                { distance = -distance; }
                // If the lower end falls below the minimum, the range becomes [min, origin +
                // (origin − min)]. An upper end past the maximum is then clipped, and the lower
                // end mirrored to match. Example: min 0, max 100, origin 80, value 20 give
                // 20..140, clipped to 60..100.
                if (yAxis.m_dZoomOrigin - distance < yAxis.m_dMinimum)
                { rangeMin = yAxis.m_dMinimum; rangeMax = yAxis.m_dZoomOrigin + (yAxis.m_dZoomOrigin - yAxis.m_dMinimum); }
                else
                { rangeMin = yAxis.m_dZoomOrigin - distance; rangeMax = yAxis.m_dZoomOrigin + distance; }
                if (yAxis.m_dMaximum < rangeMax)
                {
                    distance = rangeMax - yAxis.m_dMaximum;
                    rangeMax = yAxis.m_dMaximum;
                    rangeMin = yAxis.m_dZoomOrigin - (rangeMax - yAxis.m_dZoomOrigin);
                }
            }
            else
            {
                rangeMin = yAxis.m_dZoomOrigin - distance;
                rangeMax = yAxis.m_dZoomOrigin + distance;
            }
            // Values are converted to pixels with kwhvt, truncated, and paired into minY and maxY.
            minY = (int)yAxis.kwhvt(rangeMin);
            maxY = (int)yAxis.kwhvt(rangeMax);
            ChartTools.xjasl<int>(minY, maxY, out minY, out maxY);
            return true;
        }
        /// <summary>
        /// Returns early without options, without an aspect-ratio object, or when its mode equals
        /// default(ViewAspectRatio). The target ratio is the plot width over its height, each minus
        /// two border pixels.
        /// </summary>
        private void ApplyAspectRatioToZoomRectangle(int originX, int originY, int endX, int endY, ref int minX, ref int maxX, ref int minY, ref int maxY)
        {
            if (m_zoomPanOptions == null || m_zoomPanOptions.m_aspectRatio == null || m_zoomPanOptions.m_aspectRatio.m_aspectRatio == default(ViewAspectRatio))
            {
                return;
            }
            double graphWidth = xmhzi.rdxkc - m_iMarginLeft - m_iMarginRight - 2;
            double graphHeight = xmhzi.rdxkb - m_iMarginTop - m_iMarginBottom - 2;
            AxisX xAxis = m_listXAxes[m_zoomPanOptions.m_aspectRatio.m_iXAxisIndex];
            AxisY yAxis = m_listYAxes[m_zoomPanOptions.m_aspectRatio.m_iYAxisIndex];
            double ratio = graphWidth / graphHeight;
            double width = maxX - minX;
            double height = maxY - minY;
            // Grows the smaller side to match the ratio. Example: an 800×400 plot gives ratio 2,
            // so a 100×100 drag becomes 200×100; a 300×100 drag becomes 300×150.
            if (width < height * ratio)
            {
                width = height * ratio;
            }
            else
            {
                height = width / ratio;
            }
            // With limiting on, a side larger than the plot is cut to the plot size and the other
            // side is scaled by the same factor, keeping the ratio.
            if (m_zoomPanOptions.m_bRectangleZoomLimitInsideGraph)
            {
                if (graphWidth < width)
                {
                    double scale = graphWidth / width;
                    width = graphWidth;
                    height *= scale;
                }
                if (graphHeight < height)
                {
                    double scale = graphHeight / height;
                    height = graphHeight;
                    width *= scale;
                }
            }
            // About-origin placement centres the rectangle on the origin. Otherwise the rectangle
            // grows from the origin toward the end point on each axis.
            if (m_zoomPanOptions.m_bRectangleZoomAboutOrigin)
            {
                minX = originX - (int)(width / 2);
                maxX = minX + (int)width;
                minY = originY - (int)(height / 2);
                maxY = minY + (int)height;
            }
            else
            {
                if (originX < endX)
                {
                    minX = originX;
                    maxX = minX + (int)width;
                }
                else
                {
                    minX = originX - (int)width;
                    maxX = originX;
                }
                if (originY < endY)
                {
                    minY = originY;
                    maxY = minY + (int)height;
                }
                else
                {
                    maxY = originY;
                    minY = maxY - (int)height;
                }
            }
            if (m_zoomPanOptions.m_bRectangleZoomLimitInsideGraph)
            {
                if (this.ZoomPanOptions.m_bRectangleZoomAboutOrigin)
                {
                    // Each overflowing edge is pulled in to the limit. The half size is recomputed
                    // from the origin, and the other half is derived through the ratio. The checks
                    // run left, right, top, bottom, so a later clamp can override an earlier one.
                    if (minX < m_iMarginLeft - 1) { minX = m_iMarginLeft - 1; int halfWidth = originX - minX; maxX = originX + halfWidth; int halfHeight = (int)(halfWidth / ratio); minY = originY - halfHeight; maxY = originY + halfHeight; }
                    if (xmhzi.rdxkc - m_iMarginRight - 1 < maxX) { maxX = xmhzi.rdxkc - m_iMarginRight - 1; int halfWidth = maxX - originX; minX = originX - halfWidth; int halfHeight = (int)(halfWidth / ratio); minY = originY - halfHeight; maxY = originY + halfHeight; }
                    if (minY < m_iMarginTop + 1) { minY = m_iMarginTop + 1; int halfHeight = originY - minY; maxY = originY + halfHeight; int halfWidth = (int)(halfHeight * ratio); minX = originX - halfWidth; maxX = originX + halfWidth; }
                    if (xmhzi.rdxkb - m_iMarginBottom - 1 < maxY) { maxY = xmhzi.rdxkb - m_iMarginBottom - 1; int halfHeight = maxY - originY; minY = originY - halfHeight; int halfWidth = (int)(halfHeight * ratio); minX = originX - halfWidth; maxX = originX + halfWidth; }
                }
                else
                {
                    // Left overflow: the width becomes the gap from the left limit to the origin,
                    // and the height follows from the ratio, placed above or below the origin
                    // according to endY.
                    if (minX < m_iMarginLeft - 1)
                    {
                        minX = m_iMarginLeft - 1;
                        maxX = originX;
                        width = maxX - minX;
                        if (endY < originY)
                        {
                            maxY = originY;
                            minY = maxY - (int)(width / ratio);
                            height = maxY - minY;
                        }
                        else
                        {
                            minY = originY;
                            maxY = minY + (int)(width / ratio);
                            height = maxY - minY;
                        }
                    }
                    // Top overflow: the top is pinned to the limit and the bottom stays at originY
                    // or endY. The width is then re-derived from the height and extended left or
                    // right of the origin by endX.
                    if (minY < m_iMarginTop + 1)
                    {
                        minY = m_iMarginTop + 1;
                        if (endY < originY)
                        {
                            maxY = originY;
                        }
                        else
                        {
                            maxY = endY;
                        }
                        height = maxY - minY;
                        if (endX < originX)
                        {
                            maxX = originX;
                            minX = maxX - (int)(height * ratio);
                            width = maxX - minX;
                        }
                        else
                        {
                            minX = originX;
                            maxX = minX + (int)(height * ratio);
                            width = maxX - minX;
                        }
                    }
                    // Right overflow: the width runs from the origin to the right limit, and the
                    // height is re-derived and placed by endY.
                    if (xmhzi.rdxkc - m_iMarginRight - 1 < maxX)
                    {
                        maxX = xmhzi.rdxkc - m_iMarginRight - 1;
                        minX = originX;
                        width = maxX - minX;
                        if (endY < originY)
                        {
                            maxY = originY;
                            minY = (int)(maxY - width / ratio);
                        }
                        else
                        {
                            minY = originY;
                            maxY = (int)(minY + width / ratio);
                        }
                        height = maxY - minY;
                    }
                    // Bottom overflow: the bottom is pinned and the top is taken from the smaller
                    // of originY and endY. The width is re-derived and extended toward endX.
                    if (xmhzi.rdxkb - m_iMarginBottom - 1 < maxY)
                    {
                        maxY = xmhzi.rdxkb - m_iMarginBottom - 1;
                        if (originY < endY)
                        {
                            minY = originY;
                        }
                        else
                        {
                            minY = endY;
                        }
                        height = maxY - minY;
                        if (originX < endX)
                        {
                            minX = originX;
                            maxX = (int)(minX + height * ratio);
                        }
                        else
                        {
                            maxX = originX;
                            minX = (int)(maxX - height * ratio);
                        }
                    }
                }
            }
        }
        /// <summary>
        /// Returns true only in the free and Horizontal modes, when stopX &lt;= startX; this
        /// includes no horizontal movement. Horizontal mode starts Y at m_iMarginTop itself.
        /// Vertical mode collapses the height to zero when no zoom Y axis lies at startY.
        /// </summary>
        protected bool CalculateMinMaxCoordinatesFromUserInteractiveDeviceLocation(int startX, int stopX, int startY, int stopY, out int minX, out int maxX, out int minY, out int maxY)
        {
            bool reversed = false;
            int graphTop = m_iMarginTop + 1, graphBottom = xmhzi.rdxkb - m_iMarginBottom - 1, graphLeft = m_iMarginLeft + 1, graphRight = xmhzi.rdxkc - m_iMarginRight - 1;
            AxisY yAxis = null;
            if (m_zoomPanOptions.m_rectangleZoomMode == RectangleZoomMode.HorizontalAndVertical)
            {
                ChartTools.xjasl<int>(startX, stopX, out minX, out maxX);
                reversed = stopX <= startX;
                ChartTools.xjasl<int>(startY, stopY, out minY, out maxY);
                yAxis = GetZoomingYAxisAt(startY);
            }
            else if (m_zoomPanOptions.m_rectangleZoomMode == RectangleZoomMode.Horizontal)
            {
                ChartTools.xjasl<int>(startX, stopX, out minX, out maxX);
                reversed = stopX <= startX;
                minY = m_iMarginTop;
                maxY = xmhzi.rdxkb - m_iMarginBottom - 1;
            }
            else if (m_zoomPanOptions.m_rectangleZoomMode == RectangleZoomMode.Vertical)
            {
                ChartTools.xjasl<int>(startY, stopY, out minY, out maxY);
                yAxis = GetZoomingYAxisAt(startY);
                if (yAxis == null) { maxY = minY; }
                minX = m_iMarginLeft;
                maxX = xmhzi.rdxkc - m_iMarginRight - 1;
            }
            else if (m_zoomPanOptions.m_rectangleZoomMode == RectangleZoomMode.AboutXYZoomOrigin)
            {
                GetXRangeAboutZoomOrigin(startX, stopX, out minX, out maxX);
                GetYRangeAboutZoomOrigin(startY, stopY, out minY, out maxY, out yAxis);
            }
            else if (m_zoomPanOptions.m_rectangleZoomMode == RectangleZoomMode.AboutXAxisZoomOrigin)
            {
                GetXRangeAboutZoomOrigin(startX, stopX, out minX, out maxX);
                ChartTools.xjasl<int>(startY, stopY, out minY, out maxY);
            }
            else if (m_zoomPanOptions.m_rectangleZoomMode == RectangleZoomMode.AboutYAxisZoomOrigin)
            {
                GetYRangeAboutZoomOrigin(startY, stopY, out minY, out maxY, out yAxis);
                ChartTools.xjasl<int>(startX, stopX, out minX, out maxX);
            }
            else
            {
                ChartTools.xjasl<int>(startX, stopX, out minX, out maxX);
                ChartTools.xjasl<int>(startY, stopY, out minY, out maxY);
            }
            // In non-layered layouts Y is limited to the segment of the Y axis found at startY.
            // The Horizontal and X-about-origin modes leave yAxis null, so they skip this.
            if (m_axisLayout.m_YAxesLayout != YAxesLayout.Layered && yAxis != null)
            {
                float coordTop, coordHeight;
                yAxis.GetGraphSegmentTopAndHeight(out coordTop, out coordHeight);
                if (minY < coordTop) { minY = (int)coordTop; }
                if ((coordTop + coordHeight) < maxY) { maxY = (int)(coordTop + coordHeight); }
            }
            // The final limit keeps all four edges inside the plot, one pixel in from each margin.
            if (m_zoomPanOptions.m_bRectangleZoomLimitInsideGraph)
            {
                if (minX < graphLeft) { minX = graphLeft; }
                if (graphRight < maxX) { maxX = graphRight; }
                if (minY < graphTop) { minY = graphTop; }
                if (graphBottom < maxY) { maxY = graphBottom; }
            }
            return reversed;
        }
        /// <summary>
        /// Mirrors stopX about the pixel of the X zoom origin, so startX matters only when no zoom
        /// X axis exists. Example: origin pixel 400 and stopX 350 give 350..450; stopX 500 gives
        /// 300, swapped to 300..500.
        /// </summary>
        private void GetXRangeAboutZoomOrigin(int startX, int stopX, out int min, out int max)
        {
            AxisX xAxis = GetZoomingXAxis();
            if (xAxis != null)
            {
                int zeroCoordinateLocation = (int)xAxis.ValueToCoord(xAxis.m_dZoomOrigin, true);
                min = stopX;
                int zeroRelative = zeroCoordinateLocation - min;
                max = zeroCoordinateLocation + zeroRelative;
                if (max < min)
                {
                    int tmp = max;
                    max = min;
                    min = tmp;
                }
            }
            else
            {
                ChartTools.xjasl<int>(startX, stopX, out min, out max);
            }
        }
        /// <summary>
        /// Same mirroring in Y, about the kwhvt pixel of the origin. The axis is chosen at startY
        /// and returned so the caller can limit to its segment.
        /// </summary>
        private void GetYRangeAboutZoomOrigin(int startY, int stopY, out int min, out int max, out AxisY yAxis)
        {
            yAxis = GetZoomingYAxisAt(startY);
            if (yAxis != null)
            {
                int zeroCoordinateLocation = (int)yAxis.kwhvt(yAxis.m_dZoomOrigin);
                min = stopY;
                int zeroRelative = zeroCoordinateLocation - min;
                max = zeroCoordinateLocation + zeroRelative;
                if (max < min)
                {
                    int tmp = max;
                    max = min;
                    min = tmp;
                }
            }
            else
            {
                ChartTools.xjasl<int>(startY, stopY, out min, out max);
            }
        }
        /// <summary>
        /// A visible zoom-enabled axis returns at once. Otherwise the first hidden zoom-enabled
        /// axis is kept. A null list is replaced by ryeaq&lt;AxisX&gt;.mkitd for the loop.
        /// </summary>
        private AxisX GetZoomingXAxis()
        {
            AxisX returnAxis = null;
            IList<AxisX> xAxes = m_listXAxes;
            foreach (AxisX tmpAxis in xAxes ?? ryeaq<AxisX>.mkitd)
            {
                if (tmpAxis.m_bZoomingEnabled)
                {
                    if (tmpAxis.m_bVisible)
                    { return tmpAxis; }
                    else
                    { if (returnAxis == null) { returnAxis = tmpAxis; } }
                }
            }
            return returnAxis;
        }
        /// <summary>
        /// In a layered layout the visibility rule of GetZoomingXAxis applies. Otherwise only a
        /// zoom-enabled axis whose segment contains y (inclusive) is returned, and the result is
        /// null if none does.
        /// </summary>
        private AxisY GetZoomingYAxisAt(int y)
        {
            AxisY returnAxis = null;
            float coordTop, coordHeight;
            IList<AxisY> yAxes = m_listYAxes;
            foreach (AxisY tmpAxis in yAxes ?? ryeaq<AxisY>.mkitd)
            {
                if (tmpAxis.m_bZoomingEnabled)
                {
                    if (m_axisLayout.m_YAxesLayout == YAxesLayout.Layered)
                    {
                        if (tmpAxis.m_bVisible)
                        { return tmpAxis; }
                        else
                        { if (returnAxis == null) { returnAxis = tmpAxis; } }
                    }
                    else
                    {
                        tmpAxis.GetGraphSegmentTopAndHeight(out coordTop, out coordHeight);
                        if (coordTop <= y && y <= coordTop + coordHeight)
                        { return tmpAxis; }
                    }
                }
            }
            return returnAxis;
        }
        /// <summary>
        /// Forwards the state to the legend box chosen by the series' m_iLegendBoxIndex. It does
        /// nothing without a series or when there are no legend boxes.
        /// </summary>
        private void NotifyLegendBox(bool state, SeriesBaseXY series)
        {
            if (series != null && m_listLegendBoxes != null && 0 < m_listLegendBoxes.Count)
            {
                m_listLegendBoxes[series.m_iLegendBoxIndex].onprw(state, series);
            }
        }
        /// <summary>
        /// Limits a point to the plot interior, one pixel in from each margin, and reports which
        /// sides moved it. Example: left margin 50, rdxkc 600 and right margin 20 allow x 51..579,
        /// so x 10 becomes 51 with clampedLeft set.
        /// </summary>
        private void ClampToGraphArea(ref int x, ref int y, out bool clampedLeft, out bool clampedRight, out bool clampedTop, out bool clampedBottom)
        {
            clampedLeft = clampedRight = clampedTop = clampedBottom = false;
            if (x < m_iMarginLeft + 1) { x = m_iMarginLeft + 1; clampedLeft = true; }
            if (y < m_iMarginTop + 1) { y = m_iMarginTop + 1; clampedTop = true; }
            int maxX = xmhzi.rdxkc - m_iMarginRight;
            int maxY = xmhzi.rdxkb - m_iMarginBottom;
            if (maxX - 1 < x) { x = maxX - 1; clampedRight = true; }
            if (maxY - 1 < y) { y = maxY - 1; clampedBottom = true; }
        }
        /// <summary>
        /// The band becomes the active object in xmidx.hqqbf when nothing is active, the band is
        /// resizing, or band.xmiow is set. A series that was active before is added to seriesList
        /// first so it gets idled.
        /// </summary>
        private void SetBandAsActiveObject(List<SeriesBaseXY> seriesList, Band band, SeriesBaseXY series, UserInteractiveObject.InteractionState state)
        {
            if (xmidx.hqqbf == null || band.xmhzw == UserInteractiveObject.InteractionState.Resize || band.xmiow)
            {
                if (xmidx.hqqbf != band && xmidx.hqqbf is SeriesBaseXY && !seriesList.Contains(xmidx.hqqbf as SeriesBaseXY)) { seriesList.Add(xmidx.hqqbf as SeriesBaseXY); }
                xmidx.hqqbf = band;
            }
            // Every listed series except xmidy is set idle, and bands among them also have xmiow
            // cleared.
            foreach (SeriesBaseXY tmpSeries in seriesList)
            {
                if (tmpSeries != xmidy)
                {
                    ViewBase.SetInteractiveObjectToIdle(tmpSeries);
                    if (tmpSeries is Band) { (tmpSeries as Band).xmiow = false; }
                }
            }
            // The given series is idled unless it is the band or xmidy. If its xmhzx is still not
            // Idle afterwards, it takes the requested state.
            if (series != band && series != xmidy)
            {
                ViewBase.SetInteractiveObjectToIdle(series);
                if (series.xmhzx != UserInteractiveObject.InteractionState.Idle)
                { series.xmhzx = state; }
            }
        }
        /// <summary>
        /// Returns false without xmhzi. Otherwise it returns whether an axis took over the
        /// interaction, or whether a dragged series found an axis it can be dropped on.
        /// </summary>
        private bool HandleYAxesUserInteraction(UserInteractiveDeviceEventArgs args, UserInteractiveDeviceEventType eventType, bool interactive)
        {
            if (xmhzi == null) { return false; }
            bool foundAxisUI = false, seriesMoveOnAxisFound = false, seriesBlockedFound = false;
            IList<AxisY> yAxes = m_listYAxes;
            foreach (AxisY tmpAxis in yAxes ?? ryeaq<AxisY>.mkitd)
            {
                // An axis is processed unless it is xmidy while idle.
                if (xmidy != tmpAxis || tmpAxis.xmhzw != UserInteractiveObject.InteractionState.Idle)
                {
                    tmpAxis.yspxp(args, eventType, ryeax.wrncf, true, interactive, false);
                    if (xmidx.hqqbf is SeriesBaseXY)
                    {
                        SeriesBaseXY series = xmidx.hqqbf as SeriesBaseXY;
                        if (series.xmhzw == UserInteractiveObject.InteractionState.Drag)
                        {
                            // While a series is dragged, an axis counts as a drop target only if
                            // it allows series drag-drop, its xmjpc equals yfdiz.jlhko, and it
                            // differs from the series' xmiar. Any other processed axis marks the
                            // drag as blocked.
                            if (tmpAxis.m_bAllowSeriesDragDrop && tmpAxis.xmjpc == Axes.AxisXYBase.yfdiz.jlhko && tmpAxis != series.xmiar)
                            { seriesMoveOnAxisFound = true; }
                            else
                            { seriesBlockedFound = true; }
                        }
                    }
                    // Any non-idle axis becomes the active object, so the last such axis in the
                    // list wins. Its resize or drag state also sets m_map.xmjdu.
                    if (tmpAxis.xmhzw != UserInteractiveObject.InteractionState.Idle)
                    {
                        xmidx.hqqbf = tmpAxis;
                        foundAxisUI = true;
                        if (tmpAxis.xmjlm != UserInteractiveObject.InteractionState.Idle || tmpAxis.xmhzw == UserInteractiveObject.InteractionState.Drag)
                        {
                            if (m_map != null) { m_map.xmjdu = true; }
                        }
                    }
                }
            }
            // A drop target takes priority over a blocked result: the cursor becomes Hand and the
            // call reports handled.
            if (seriesMoveOnAxisFound)
            {
                SetChartCursor(MouseCursors.Hand);
                foundAxisUI = true;
            }
            else if (seriesBlockedFound)
            {
                // The cursor for a blocked drag depends on the active object type and uses the
                // pointer position from xmhzi.rdxmb.
                Double2 position = xmhzi.rdxmb;
                int mouseX = (int)position.X, mouseY = (int)position.Y;
                if (xmidx.hqqbf is ConstantLine)
                {
                    if (xmhzi.IsPositionOver(mouseX, mouseY))
                    { SetChartCursor(MouseCursors.HSplit); }
                }
                else if (xmidx.hqqbf is Band)
                {
                    if (xmhzi.IsPositionOver(mouseX, mouseY))
                    { (xmidx.hqqbf as Band).SetProperCursor(); }
                }
                else
                {
                    // A dragged non-series object gets the No cursor, and a series gets it only
                    // when dragging is disabled on it. A cursor already set to No is left
                    // unchanged.
                    UserInteractiveObject uio = xmidx.hqqbf as UserInteractiveObject;
                    if (uio != null && uio.xmhzw == UserInteractiveObject.InteractionState.Drag && xmhzi.Cursor != MouseCursors.No)
                    {
                        if (uio is SeriesBaseXY)
                        {
                            if ((uio as SeriesBaseXY).m_bDisableDragging)
                            { SetChartCursor(MouseCursors.No); }
                        }
                        else
                        { SetChartCursor(MouseCursors.No); }
                    }
                }
            }
            return foundAxisUI;
        }
    }
}
