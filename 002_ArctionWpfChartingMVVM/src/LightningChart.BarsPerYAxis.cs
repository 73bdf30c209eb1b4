/*
 * Draws the bar series of one X axis, one Y axis at a time. For each Y axis it collects the
 * visible, non-rotated bar series bound to both axes and passes them to the
 * YAxes_DrawSegmentOfBars helpers, which split them into segments. It records the first and last
 * segment on the axis, then draws the bars in three passes: shadows, then fills, borders and
 * labels, then label badges and texts that were held back for stacked bars. All passes share the
 * renderer's clip rectangle and stencil. Each pass sets the state it needs and then clears or
 * restores it, so the order of those calls matters.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Drawing;
using Arction.RenderingDefinitions;
using System.IO;
using System.Windows.Media.Animation;

using Arction.RenderingEngine;

using System.Windows.Shapes;
using System.Windows.Documents;
using System.Windows.Controls.Primitives;
using System.Windows.Interop;

using Arction.Wpf.ChartingMVVM.Axes;
using Arction.Wpf.ChartingMVVM.SeriesXY;
using Line = System.Windows.Shapes.Line;
using Path = System.Windows.Shapes.Path;

namespace Arction.Wpf.ChartingMVVM
{
    public sealed partial class LightningChart : ContentControl, IWeakEventListener, IChartNode, IChartNodeInt, IDisposable
    {
        /// <summary>
        /// Draws every Y axis's bars for axisX inside rdGraph. barRange, when given, narrows the X
        /// range used for segmenting and for stencil outlines. bFill controls whether the rectangle
        /// lists are computed and then emptied while the series are collected. A series with a bad
        /// X or Y axis index throws ChartException, which stops drawing for all remaining axes.
        /// </summary>
        private void YAxes_DrawBars(AxisX axisX, RectangleRD rdGraph, bool bFill, BarRange barRange = null)
        {
            float fSegmentTop = 0.0f;
            float fSegmentHeight = 0.0f;
            // The X range defaults to the axis's own minimum and maximum. For example, with an
            // axis of 0..100 and a barRange of m_nMin 10 and m_nMax 20, the segment helpers and
            // GenerateDrawDataForStencilOutline receive 10..20 instead.
            double dMinX = axisX.m_dMinimum;
            double dMaxX = axisX.m_dMaximum;
            if (barRange != null)
            {
                dMinX = barRange.m_nMin;
                dMaxX = barRange.m_nMax;
            }
            // The clip rectangle in force on entry. It is put back after the shadow pass of each
            // series that has a visible shadow, and after each series in the fill and label pass.
            RectangleRD rectSavedClip = this.m_rd.GetClipRect();
            // A null Y axis list counts as zero axes, so the method then draws nothing.
            int iYAxesCount = (this.m_viewXY.m_listYAxes != null) ? this.m_viewXY.m_listYAxes.Count : 0;
            for (int iIndexYAxis = 0; iIndexYAxis < iYAxesCount; iIndexYAxis++)
            {
                AxisY axisY = this.m_viewXY.m_listYAxes[iIndexYAxis];

                // The segment's top and height come from the axis. They feed the zero position,
                // the clip band used for stacked or segmented layouts, and the StackSegmentTop and
                // StackSegmentBottom label positions.
                axisY.GetGraphSegmentTopAndHeight(out fSegmentTop, out fSegmentHeight);

                List<BarSeries> listSeriesInYAxis = new List<BarSeries>();
                int iLengthMax = 0;
                // Pixel position of Y value 0 inside this axis's segment. It is handed to
                // YAxes_DrawSegmentOfBars as the baseline position.
                float fSegZeroPos = axisY.YToPosEx(0, fSegmentTop, fSegmentHeight);
                // Declared once per Y axis and passed by reference to each series'
                // IsAxisYZoomRotated. It is read straight after each call to decide whether that
                // series is collected.
                bool isRotated = false;

                int iSeriesCount = (this.m_viewXY.m_listBarSeries != null) ? this.m_viewXY.m_listBarSeries.Count : 0;
                for (int iSeries = 0; iSeries < iSeriesCount; iSeries++)
                {
                    BarSeries series = this.m_viewXY.m_listBarSeries[iSeries];

                    if (series.m_bVisible)
                    {
                        // Re-subscribes the series to its WPF-side dependencies when they are no
                        // longer valid for this view, before any of its data is read.
                        if (!series.HasValidWPFSpecificDependencies(this.m_viewXY))
                            series.SubscribeToWPFSpecificDependencies(this.m_viewXY);

                        // The X axis index is checked for every visible series, including series
                        // that belong to other X axes, before they are filtered by axis.
                        if (!this.m_viewXY.HasGoodAxisXIndex(series))
                            throw new ChartException(this, MessageType.InvalidAxisIndexForSeries, "YAxes_DrawBars(): series.m_iIndexAxisX", false);
                        if (series.AxisX == axisX)
                        {
                            // The Y axis index is checked only for series already matched to
                            // axisX.
                            if (!this.m_viewXY.HasGoodAxisYIndex(series))
                                throw new ChartException(this, MessageType.InvalidAxisIndexForSeries, "YAxes_DrawBars(): series.m_iIndexAxisY", false);
                            // Series whose value array is null are skipped completely. They are
                            // not drawn and they do not count toward iLengthMax.
                            if (series.AxisY == axisY && series.m_aValues != null)
                            {
                                series.IsAxisYZoomRotated(ref isRotated);
                                if (!isRotated)
                                {
                                    listSeriesInYAxis.Add(series);
                                    // When bFill is set, the rectangles are computed against
                                    // rdGraph and the rectangle and index lists are then emptied.
                                    // The shadow pass calls CalculateBarRectangles again for each
                                    // collected series before it reads them.
                                    if (bFill)
                                    {
                                        series.CalculateBarRectangles(rdGraph);
                                        series.m_rectCalcPool.m_rectCalc.Clear();
                                        series.m_rectCalcPool.m_rectIndices.Clear();
                                    }
                                    // iLengthMax ends as the longest value array among the
                                    // collected series. For example, lengths 5, 8 and 3 give 8,
                                    // which is passed to the segment calculation.
                                    int iBarsCountInSeries = series.m_aValues.Length;
                                    if (iBarsCountInSeries > iLengthMax)
                                        iLengthMax = iBarsCountInSeries;
                                }
                            }
                        }
                    }
                }

                // The segment list is filled by YAxes_DrawSegmentOfBars_CalculateNextIndex, which
                // also returns the segment count. The same list object is stored on the axis as
                // m_panningBars and is then used to get the horizontal bounds and to draw the
                // segments.
                List<BarSegment> listSegments = new List<BarSegment>();
                int iSegmentCount = this.YAxes_DrawSegmentOfBars_CalculateNextIndex(listSeriesInYAxis, iLengthMax, ref listSegments, dMinX, dMaxX);
                axisY.m_panningBars = listSegments;
                int iSegmentBounds = this.YAxes_DrawSegmentOfBars_GetHorzBounds(axisX, iSegmentCount, listSegments, barRange);
                this.YAxes_DrawSegmentOfBars(axisX, fSegmentTop, fSegmentHeight, axisY, iSegmentBounds, iSegmentCount, fSegZeroPos, listSegments);

                // Reset on every call so the axis never keeps segments from an earlier draw. With
                // at least one segment they point to the first and last list entries.
                axisY.m_firstBarSegment = null;
                axisY.m_lastBarSegment = null;
                if (iSegmentCount > 0)
                {
                    axisY.m_firstBarSegment = listSegments[0];
                    axisY.m_lastBarSegment = listSegments[listSegments.Count - 1];
                }

                // The graph edges are cached here for the off-graph tests on shadow rectangles and
                // on label boxes.
                float fGraphLeft = rdGraph.Left;
                float fGraphRight = rdGraph.Right;
                float fGraphTop = rdGraph.Top;
                float fGraphBottom = rdGraph.Bottom;
                // Layered is the default when the view has no axis layout object. Only Stacked and
                // Segmented layouts enable the per-segment clip band used below.
                YAxesLayout layout = YAxesLayout.Layered;
                if (this.m_viewXY.m_axisLayout != null)
                    layout = this.m_viewXY.m_axisLayout.m_YAxesLayout;

                // This is the number of collected series, not the number of bars; each loop below
                // walks the series in that order.
                int iBarCount = listSeriesInYAxis.Count;

                //Draw shadows
                for (int iBarSeries = 0; iBarSeries < iBarCount; iBarSeries++) // Looping series
                {
                    BarSeries series = listSeriesInYAxis[iBarSeries];
                    // The rectangles are recomputed for this series so that m_rectCalcPool holds
                    // current rectangles for both the shadow and the fill pass.
                    series.CalculateBarRectangles(rdGraph);
                    DrawData stencilSource = null;
                    // A stencil is used only when the series has m_drawDamage. Without it, any
                    // earlier m_damagedDrawData reference is dropped.
                    bool hasStencil = series.m_drawDamage != null;
                    if (hasStencil)
                    {
                        // The outline is built from the X range and this segment. The stencil is
                        // cleared with rdxmq and 0, then rdxqx is drawn into it, before the
                        // shadow-specific stencil steps below.
                        stencilSource = this.GenerateDrawDataForStencilOutline(series, dMinX, dMaxX, fSegmentTop, fSegmentHeight);

                        m_rd.ClearStencil(rdxmq, 0);
                        m_rd.DrawDataAsStencil(rdxqx);
                    }
                    else
                    {
                        series.m_damagedDrawData = null;
                    }

                    if (series.m_shadow.m_bVisible)
                    {
                        this.m_rd.SetClipRect(rdGraph);
                        if (series.m_rectCalcPool == null)
                        {
                            return;
                        }
                        // One shadow rectangle is made per bar rectangle, in the same order. A bar
                        // is culled when the union of the bar and its offset copy lies wholly
                        // outside the graph; culled entries get Width 0. For example, a bar
                        // spanning 100..120 with X offset 5 spans 100..125, and is culled if the
                        // graph's left edge is 130.
                        RectangleRD[] sourceShadowRects = new RectangleRD[series.m_rectCalcPool.m_rectCalc.Count];
                        for (int i = 0; i < series.m_rectCalcPool.m_rectCalc.Count; i++)
                        {
                            var rect = series.m_rectCalcPool.m_rectCalc[i];
                            var left = Math.Min(rect.Left, rect.Left + series.m_shadow.m_offset.m_iX);
                            var right = Math.Max(rect.Right + series.m_shadow.m_offset.m_iX, rect.Right);
                            var bottom = Math.Max(rect.Bottom, rect.Bottom + series.m_shadow.m_offset.m_iY);
                            var top = Math.Min(rect.Top, rect.Top + series.m_shadow.m_offset.m_iY);
                            if (right < fGraphLeft || fGraphRight < left || bottom < fGraphTop || fGraphBottom < top)
                            {
                                sourceShadowRects[i].Width = 0;
                            }
                            else
                            {
                                // Visible shadows are the bar rectangle moved by the shadow
                                // offset, keeping the bar's size.
                                sourceShadowRects[i].X = rect.X + series.m_shadow.m_offset.m_iX;
                                sourceShadowRects[i].Y = rect.Y + series.m_shadow.m_offset.m_iY;
                                sourceShadowRects[i].Width = rect.Width;
                                sourceShadowRects[i].Height = rect.Height;
                            }
                        }

                        // The previous shadow draw data is disposed before it is replaced. The new
                        // one stays on the series until the next draw, or until the shadow is
                        // hidden.
                        DrawData.Dispose(series.m_damagedDrawData1);
                        // Shadow color is used for both gradient ends and the border color, with
                        // border width 0, so each shadow is a flat rectangle.
                        series.m_damagedDrawData1 = m_rd.MakeRectListDrawData(
                            sourceShadowRects,
                            series.m_shadow.m_colorTransparency,
                            series.m_shadow.m_colorTransparency,
                            Direction.LeftToRight,
                            0.0f,
                            series.m_shadow.m_colorTransparency);

                        // With m_bLimitYToStackSegment in a Stacked or Segmented layout, drawing
                        // is clipped to the band of this Y axis's segment, intersected with the
                        // graph. For example, a graph with top 50 and height 400 and a segment
                        // with top 250 and height 200 give a band from 250 to 450.
                        if (series.m_bLimitYToStackSegment && (layout == YAxesLayout.Stacked || layout == YAxesLayout.Segmented))
                        {
                            //Clip rect is now clamped to its new Y-axis segment
                            RectangleRD crRect = new RectangleRD(rdGraph.Left, fSegmentTop, rdGraph.Width, fSegmentHeight);
                            crRect.Intersect(rdGraph);
                            this.m_rd.SetClipRect(crRect);

                            // A white rectangle over the clip area is drawn into the stencil, and
                            // then the area from stencilSource is removed from it, before the
                            // shadow batch is drawn. The temporary rectangle data is disposed
                            // straight away.
                            if (hasStencil)
                            {
                                DrawData bgFill = m_rd.MakeRectListDrawData
                                ( new RectangleRD[] {crRect},
                                  ColorRD.White,
                                  ColorRD.White,
                                  Direction.LeftToRight,
                                  0.0f,
                                  ColorRD.White);

                                this.m_rd.DrawDataAsStencil(bgFill);
                                this.m_rd.ClearDataFromStencil(stencilSource);
                                DrawData.Dispose(bgFill);
                            }
                        }
                        else
                        {
                            // Without the segment limit, the shadows and their stencil rectangle
                            // cover the whole graph area instead of one segment band.
                            this.m_rd.SetClipRect(rdGraph);
                            if (hasStencil)
                            {
                                DrawData bgFill = m_rd.MakeRectListDrawData
                                (
                                    new RectangleRD[] { rdGraph },
                                    ColorRD.White,
                                    ColorRD.White,
                                    Direction.LeftToRight,
                                    0.0f,
                                    ColorRD.White);

                                this.m_rd.DrawDataAsStencil(bgFill);
                                this.m_rd.ClearDataFromStencil(stencilSource);
                                DrawData.Dispose(bgFill);
                            }
                        }

                        //Draw batch of shadow rects
                        this.m_rd.DrawWithDrawData(series.m_damagedDrawData1);
                        // Puts back the clip that was in force on entry, so the next series'
                        // shadow starts from the same state.
                        this.m_rd.SetClipRect(rectSavedClip);
                    }
                    else
                    {
                        // With the shadow hidden, its cached draw data is freed and set to null,
                        // so a later draw with the shadow visible builds it anew.
                        DrawData.Dispose(series.m_damagedDrawData1);
                        series.m_damagedDrawData1 = null;
                    }

                    // The stencil is switched off and the outline data freed for each series, so
                    // no stencil state carries into the next series or the fill pass.
                    if (hasStencil)
                    {
                        this.m_rd.DisableStencil();
                    }
                    DrawData.Dispose(stencilSource);
                }

                //Draw fills and borders
                List<List<BatchTextDrawItem>> labelTextBatches = new List<List<BatchTextDrawItem>>();
                List<BarSeries> badgeSeries = new List<BarSeries>();
                List<RectangleRD> badgeRects = new List<RectangleRD>();
                List<RectangleRD> badgeSavedClips = new List<RectangleRD>();
                List<bool> badgePostDraw = new List<bool>();
                for (int iBarSeries = 0; iBarSeries < iBarCount; iBarSeries++) // Looping series
                {
                    BarSeries series = listSeriesInYAxis[iBarSeries];

                    // Each series builds its own stencil outline again for the fill pass; the
                    // outline made in the shadow pass has already been disposed.
                    DrawData stencilSource = null;
                    bool hasStencil = series.m_drawDamage != null;
                    if (hasStencil)
                    {
                        stencilSource = this.GenerateDrawDataForStencilOutline(series, dMinX, dMaxX, fSegmentTop, fSegmentHeight);
                    }
                    else
                    {
                        series.m_damagedDrawData = null;
                    }

                    // When a series has no computed rectangles, its fill block is skipped and its
                    // label loop runs zero times.
                    int aBars = series.m_rectCalcPool.m_rectCalc.Count;
                    if (0 < aBars)
                    {
                        // The highlight state is stored on the series as m_bCurrentlyHighlighted.
                        // While highlighted, the highlight options' gradient is computed toward
                        // black at 50.
                        bool bSeriesHighlight = series.IsHighlighted();
                        if (bSeriesHighlight)
                            series.m_highlightOptions.CalculateGradient(ColorRD.Black, 50.0);
                        series.m_bCurrentlyHighlighted = bSeriesHighlight;
                        // Bitmap-based fills need a renderer texture. One is created from the
                        // image data and alpha when the handle is negative or the renderer reports
                        // it disposed, and only when an image is set.
                        if (series.m_fill.m_enumStyle == RectFillStyle.Bitmap || series.m_fill.m_enumStyle == RectFillStyle.ColorOverBitmap)
                        {
                            if (series.m_fill.m_bitmapFill.m_image != null)
                            {
                                if (series.m_fill.m_bitmapFill.m_iRdTextureHandle < 0 || this.m_rd.IsTextureDisposed(series.m_fill.m_bitmapFill.m_iRdTextureHandle))
                                {
                                    series.m_fill.m_bitmapFill.m_iRdTextureHandle = this.m_rd.CreateTexture(series.m_fill.m_bitmapFill.m_imageData, series.m_fill.m_bitmapFill.m_iImageAlpha);
                                }
                            }
                        }
                        // Per-bar fills are grown by copying the series fill until there is at
                        // least one for each rectangle; existing entries are kept. For example, 3
                        // fills and 5 rectangles give two appended copies.
                        while (series.m_rectCalcPool.m_fillsForRect.Count < aBars)
                        {
                            series.m_rectCalcPool.m_fillsForRect.Add(Fill.Copy(series.m_fill, true));
                        }
                        // Gradient vertex data is marked dirty on every per-bar fill, so gradients
                        // are rebuilt for the current rectangle sizes.
                        foreach (var fill in series.m_rectCalcPool.m_fillsForRect)
                        {
                            if (fill.m_gradientModifier != null)
                                fill.m_gradientModifier.MarkVertexDataDirty();
                            if (fill.m_gradientModifier2 != null)
                                fill.m_gradientModifier2.MarkVertexDataDirty();
                        }
                        // When fills outnumber rectangles, RemoveRectCalc is called with the
                        // rectangle count as the start and the surplus as the count.
                        if (series.m_rectCalcPool.m_fillsForRect.Count > series.m_rectCalcPool.m_rectCalc.Count)
                        {
                            for (var i = series.m_rectCalcPool.m_rectCalc.Count; i < series.m_rectCalcPool.m_fillsForRect.Count; i++)
                                series.RemoveRectCalc(series.m_rectCalcPool.m_rectCalc.Count, series.m_rectCalcPool.m_fillsForRect.Count - series.m_rectCalcPool.m_rectCalc.Count);
                        }
                        // The series fill's colors, gradient direction and gradient type are
                        // captured here. The highlight code blends from them, and the same values
                        // are written back after drawing.
                        var aBarFills = series.m_rectCalcPool.m_fillsForRect.Count;
                        var originalFillColor = series.m_fill.m_colorStart;
                        var originalGradColor = series.m_fill.m_colorEnd;
                        var originalBitmapColor = series.m_fill.m_bitmapFill.m_colorBitmapColor;
                        var originalGradientDirection = series.m_fill.m_dGradientDirection;
                        var originalFillStyle = series.m_fill.m_enumGradientFillType;

                        if (bSeriesHighlight)
                        {
                            if (series.m_mouseHighlight == Highlight.Blink)
                            {
                                // In Blink mode, rdxjz is incremented once per draw of a
                                // highlighted series. Each per-bar fill's colors are set to the
                                // series colors blended 50 toward rdxjh. Any per-bar colors are
                                // replaced during the highlight.
                                this.rdxjz++;
                                for (int i = 0; i < aBarFills; i++)
                                {
                                    series.m_rectCalcPool.m_fillsForRect[i].m_colorStart = originalFillColor.CalculateGradient(this.rdxjh, 50.0);
                                    series.m_rectCalcPool.m_fillsForRect[i].m_colorEnd = originalGradColor.CalculateGradient(this.rdxjh, 50.0);
                                    series.m_rectCalcPool.m_fillsForRect[i].m_bitmapFill.m_colorBitmapColor = originalBitmapColor.CalculateGradient(this.rdxjh, 50.0);
                                    series.m_rectCalcPool.m_fillsForRect[i].m_enumGradientFillType = originalFillStyle;
                                }
                            }
                            else if (series.m_mouseHighlight == Highlight.Simple)
                            {
                                // In Simple mode, each per-bar fill gets the series colors blended
                                // 50 toward DefaultColors.SeriesFillHighlight, with the gradient
                                // type reset to the series one.
                                for (int i = 0; i < aBarFills; i++)
                                {
                                    series.m_rectCalcPool.m_fillsForRect[i].m_colorStart = originalFillColor.CalculateGradient(DefaultColors.SeriesFillHighlight.ToColorRD(), 50.0);
                                    series.m_rectCalcPool.m_fillsForRect[i].m_colorEnd = originalGradColor.CalculateGradient(DefaultColors.SeriesFillHighlight.ToColorRD(), 50.0);
                                    series.m_rectCalcPool.m_fillsForRect[i].m_bitmapFill.m_colorBitmapColor = originalBitmapColor.CalculateGradient(DefaultColors.SeriesFillHighlight.ToColorRD(), 50.0);
                                    series.m_rectCalcPool.m_fillsForRect[i].m_enumGradientFillType = originalFillStyle;
                                }
                            }
                        }

                        // Each per-bar gradient direction is saved so it can be restored after
                        // drawing. Bars with negative values then get 360 minus the series
                        // direction modulo 360. For example, a direction of 90 or 450 becomes 270,
                        // and 0 becomes 360.
                        int countGradDir = series.m_rectCalcPool.m_fillsForRect.Count;
                        List<double> originalGradientDirectionList = null;
                        if (0 < countGradDir)
                        {
                            originalGradientDirectionList = new List<double>(countGradDir);
                            for (int i = 0; i < countGradDir; i++)
                            {
                                // Storing original gradient directions into a list
                                originalGradientDirectionList.Add(series.m_rectCalcPool.m_fillsForRect[i].m_dGradientDirection);
                            }
                            // Reverse gradient direction for all bars with negative values
                            for (int i = 0; i < countGradDir; i++)
                            {
                                if (series.m_rectCalcPool.m_rectValues[i] < 0)
                                {
                                    series.m_rectCalcPool.m_fillsForRect[i].m_dGradientDirection = 360 - originalGradientDirection % 360;
                                }
                            }
                        }

                        // Same clip choice as in the shadow pass. When a stencil is used, the bar
                        // rectangles, drawn with the series border width, go into the freshly
                        // cleared stencil, and then the outline area is removed from it.
                        if (series.m_bLimitYToStackSegment && (layout == YAxesLayout.Stacked || layout == YAxesLayout.Segmented))
                        {
                            //Clip rect is now clamped to its new Y-axis segment
                            RectangleRD crRect = new RectangleRD(rdGraph.Left, fSegmentTop, rdGraph.Width, fSegmentHeight);
                            crRect.Intersect(rdGraph);
                            this.m_rd.SetClipRect(crRect);
                            if (hasStencil)
                            {
                                m_rd.ClearStencil(this.rdxmq, 0);
                                DrawData barBorders = m_rd.MakeRectListDrawData(series.m_rectCalcPool.m_rectCalc.ToArray(),
                                    ColorRD.White,
                                    ColorRD.White,
                                    Direction.LeftToRight,
                                    (float)series.m_dBorderWidth,
                                    ColorRD.White);
                                this.m_rd.DrawDataAsStencil(barBorders);
                                this.m_rd.ClearDataFromStencil(stencilSource);
                                DrawData.Dispose(barBorders);
                            }
                        }
                        else
                        {
                            this.m_rd.SetClipRect(rdGraph);
                            //Clip rect is now in original position
                            if (hasStencil)
                            {
                                m_rd.ClearStencil(this.rdxmq, 0);
                                DrawData barBorders = m_rd.MakeRectListDrawData(series.m_rectCalcPool.m_rectCalc.ToArray(),
                                    ColorRD.White,
                                    ColorRD.White,
                                    Direction.LeftToRight,
                                    (float)series.m_dBorderWidth,
                                    ColorRD.White);
                                this.m_rd.DrawDataAsStencil(barBorders);
                                this.m_rd.ClearDataFromStencil(stencilSource);
                                DrawData.Dispose(barBorders);
                            }
                        }

                        // Draws all bar rectangles of the series with their matching per-bar
                        // fills, and tells the drawing code whether the stencil is active.
                        DrawBarFillsAndBorders(series.m_rectCalcPool.m_rectCalc, series.m_rectCalcPool.m_fillsForRect, 0.0, (float)series.m_dBorderWidth, series.m_highlightOptions, hasStencil);
                        if (hasStencil)
                        {
                            this.m_rd.DisableStencil();
                        }

                        // Puts back the saved per-bar gradient directions, so the negative-value
                        // flip does not build up across draws.
                        if (originalGradientDirectionList != null)
                        {
                            // Setting gradient back
                            for (int i = 0; i < countGradDir; i++)
                            {
                                series.m_rectCalcPool.m_fillsForRect[i].m_dGradientDirection = originalGradientDirectionList[i];
                            }
                        }

                        // After a highlight, the series fill and every per-bar fill get the
                        // captured colors back. Per-bar colors therefore end up equal to the
                        // series colors.
                        if (bSeriesHighlight)
                        {
                            series.m_fill.m_colorStart = originalFillColor;
                            series.m_fill.m_colorEnd = originalGradColor;
                            for (int i = 0; i < aBarFills; ++i)
                            {
                                series.m_rectCalcPool.m_fillsForRect[i].m_colorStart = originalFillColor;
                                series.m_rectCalcPool.m_fillsForRect[i].m_colorEnd = originalGradColor;
                                series.m_rectCalcPool.m_fillsForRect[i].m_bitmapFill.m_colorBitmapColor = originalBitmapColor;
                            }
                        }
                    }

                    // The clip is cleared before labels are drawn; each label then sets the clip
                    // it needs.
                    DrawData.Dispose(stencilSource);
                    this.m_rd.SetClipRect(RectangleRD.Empty);

                    //Draw bar titles
                    for (int ix = 0; ix < aBars; ix++)
                    {
                        // m_rectIndices maps a rectangle back to its value. A negative index falls
                        // back to the rectangle's own position ix.
                        RectangleRD rectSeries = series.m_rectCalcPool.m_rectCalc[ix];
                        int valueIndex = series.m_rectCalcPool.m_rectIndices[ix];
                        if (valueIndex < 0)
                            valueIndex = ix;

                        // A label is drawn only when the label style is visible and the value's
                        // text is non-null and non-empty.
                        if (series.m_labelStyle.m_bVisible && series.m_aValues[valueIndex].Text != null && series.m_aValues[valueIndex].Text.Length > 0)
                        {
                            SharedFont font = series.m_labelStyle.m_fontTextSharedDevice;
                            // The text size is cached on the value. It is measured again through
                            // rdxnq only when the cache is empty or the font size has changed
                            // since it was measured.
                            if (series.m_aValues[valueIndex].m_rectTextSize == RectangleRD.Empty || series.m_aValues[valueIndex].m_fTextFontSize != font.Size)
                            {
                                series.m_aValues[valueIndex].m_rectTextSize = rdxnq(series.m_aValues[valueIndex].Text, font);
                                series.m_aValues[valueIndex].m_fTextFontSize = font.Size;
                            }
                            RectangleRD rectBarTitle = series.m_aValues[valueIndex].m_rectTextSize;

                            //Adjust rect by label rotation because DrawRotatedString later operates with that
                            if (series.m_labelStyle.m_dAngle % 360.0 != 0.0)
                            {
                                float Tx, Ty, Bx, By;

                                var rotationInRadians = SharpDX.MathUtil.DegreesToRadians((float)series.m_labelStyle.m_dAngle);
                                Arction.RenderingEngine.RenderingEngineBase.RotateRect(rectBarTitle.Width, rectBarTitle.Height, rotationInRadians, out Tx, out Ty, out Bx, out By);
                                rectBarTitle.Width = Tx - Ty;
                                rectBarTitle.Height = Bx - By;
                            }

                            double value = series.m_aValues[valueIndex].Value;

                            Alignment halign = Alignment.Center;
                            Alignment valign = Alignment.Center;
                            int x = 0;
                            float y = 0.0f;
                            bool bPostDraw = false;
                            bool bDeferBadge = false;
                            // BarCenter places the label's vertical center at the rounded middle
                            // of the bar.
                            if (series.m_labelStyle.m_enumVertAlign == BarsTitleVerticalAlign.BarCenter)
                            {
                                y = MathRoutines.RoundToInt(rectSeries.Y + rectSeries.Height / 2);
                                valign = Alignment.Center;
                            }
                            else if (series.m_labelStyle.m_enumVertAlign == BarsTitleVerticalAlign.BarTop || series.m_labelStyle.m_enumVertAlign == BarsTitleVerticalAlign.BarBottom)
                            {
                                // bAlignToBarStart picks the rectangle's top edge (its Y) instead
                                // of its bottom edge. With no stacking or with Stack, it depends
                                // on the alignment, axis reversal and value sign. BarTop on a
                                // normal axis with value 0 or more gives true. BarBottom on a
                                // normal axis gives true only for negative values. Other stacking
                                // modes ignore the sign.
                                bool bAlignToBarStart = false;
                                int iDistance = series.m_labelStyle.m_iDistance;
                                float fBorderWidth = (float)series.m_labelStyle.m_border.m_dWidth;
                                if (m_viewXY.m_barViewOptions.m_enumStacking == BarsStacking.None || m_viewXY.m_barViewOptions.m_enumStacking == BarsStacking.Stack)
                                {
                                    bool bStackBarNegativeAlign = false;
                                    if (series.m_labelStyle.m_enumVertAlign == BarsTitleVerticalAlign.BarTop && !series.AxisY.m_bReversed && 0.0 <= value)
                                    {
                                        bStackBarNegativeAlign = true;
                                    }
                                    else if (series.m_labelStyle.m_enumVertAlign == BarsTitleVerticalAlign.BarTop && series.AxisY.m_bReversed && value < 0.0)
                                    {
                                        bStackBarNegativeAlign = true;
                                    }
                                    else if (series.m_labelStyle.m_enumVertAlign == BarsTitleVerticalAlign.BarBottom && series.AxisY.m_bReversed && 0.0 <= value)
                                    {
                                        bStackBarNegativeAlign = true;
                                    }
                                    else if (series.m_labelStyle.m_enumVertAlign == BarsTitleVerticalAlign.BarBottom && !series.AxisY.m_bReversed)
                                    {
                                        bStackBarNegativeAlign = value < 0.0;
                                    }
                                    bAlignToBarStart = bStackBarNegativeAlign;
                                }
                                else
                                {
                                    bAlignToBarStart = series.m_labelStyle.m_enumVertAlign == BarsTitleVerticalAlign.BarTop && !series.AxisY.m_bReversed || series.m_labelStyle.m_enumVertAlign == BarsTitleVerticalAlign.BarBottom && series.AxisY.m_bReversed;
                                }
                                // Labels of any stacking mode other than None are held back and
                                // drawn after all series of this axis.
                                bDeferBadge = m_viewXY.m_barViewOptions.m_enumStacking != BarsStacking.None;

                                if (bAlignToBarStart)
                                {
                                    // Start-aligned labels are anchored at the rounded top edge of
                                    // the rectangle, with distance and border width moving them as
                                    // given.
                                    y = MathRoutines.RoundToInt(rectSeries.Y);
                                }
                                else
                                {
                                    // End-aligned labels start at the bottom edge, moved up by the
                                    // title height when inside and down when outside. Distance and
                                    // border width are negated so the steps below move them the
                                    // other way. For example, Y 100, height 50, title height 12,
                                    // distance 5, inside: 150 - 12 = 138, then 138 + (-5) = 133.
                                    y = MathRoutines.RoundToInt(rectSeries.Y + rectSeries.Height);
                                    if (series.m_labelStyle.m_bOutside == false)
                                    {
                                        y -= rectBarTitle.Height;
                                    }
                                    else
                                    {
                                        y += rectBarTitle.Height;
                                    }
                                    iDistance = -iDistance;
                                    fBorderWidth = -fBorderWidth;
                                }

                                // Outside labels use Near alignment and are moved by minus the
                                // distance. Inside labels use Far and are moved by plus the
                                // distance. The label border width is added to the distance only
                                // for Outer borders.
                                if (series.m_labelStyle.m_bOutside)
                                {
                                    valign = Alignment.Near;
                                    y -= iDistance;
                                    if (series.m_labelStyle.m_border.m_style == BorderType.Outer)
                                    {
                                        y -= fBorderWidth;
                                    }
                                }
                                else
                                {
                                    valign = Alignment.Far;
                                    y += iDistance;
                                    if (series.m_labelStyle.m_border.m_style == BorderType.Outer)
                                    {
                                        y += fBorderWidth;
                                    }
                                }
                            }
                            else if (series.m_labelStyle.m_enumVertAlign == BarsTitleVerticalAlign.StackSegmentTop)
                            {
                                // StackSegmentTop anchors the label to the segment's top edge
                                // instead of the bar. It turns on bPostDraw so the label is drawn
                                // without the graph clip; outside labels sit above the segment.
                                bPostDraw = true;
                                y = fSegmentTop;
                                if (series.m_labelStyle.m_bOutside)
                                {
                                    valign = Alignment.Near;
                                    y -= series.m_labelStyle.m_iDistance;
                                    if (series.m_labelStyle.m_border.m_style == BorderType.Outer)
                                    {
                                        y -= (float)series.m_labelStyle.m_border.m_dWidth;
                                    }
                                }
                                else
                                {
                                    valign = Alignment.Far;
                                    y += series.m_labelStyle.m_iDistance;
                                    if (series.m_labelStyle.m_border.m_style == BorderType.Outer)
                                    {
                                        y += (float)series.m_labelStyle.m_border.m_dWidth;
                                    }
                                }
                            }
                            else if (series.m_labelStyle.m_enumVertAlign == BarsTitleVerticalAlign.StackSegmentBottom)
                            {
                                // StackSegmentBottom anchors to the segment's bottom edge. Outside
                                // labels go below it with Far alignment, and inside labels go
                                // above it with Near alignment.
                                bPostDraw = true;
                                y = fSegmentTop + fSegmentHeight;
                                if (series.m_labelStyle.m_bOutside)
                                {
                                    valign = Alignment.Far;
                                    y += series.m_labelStyle.m_iDistance;
                                    if (series.m_labelStyle.m_border.m_style == BorderType.Outer)
                                    {
                                        y += (float)series.m_labelStyle.m_border.m_dWidth;
                                    }
                                }
                                else
                                {
                                    valign = Alignment.Near;
                                    y -= series.m_labelStyle.m_iDistance;
                                    if (series.m_labelStyle.m_border.m_style == BorderType.Outer)
                                    {
                                        y -= (float)series.m_labelStyle.m_border.m_dWidth;
                                    }
                                }
                            }

                            // BarLeft and BarRight use the bar's rounded edges, and BarCenter its
                            // rounded middle. The border width is cast to int here, so a width of
                            // 1.5 moves the label by 1. A horizontal alignment value not matched
                            // below leaves x at 0 before the offset.
                            if (series.m_labelStyle.m_enumHorizAlign == BarsTitleHorizontalAlign.BarLeft)
                            {
                                x = MathRoutines.RoundToInt(rectSeries.X);
                                if (series.m_labelStyle.m_bOutside)
                                {
                                    halign = Alignment.Near;
                                    x -= series.m_labelStyle.m_iDistance;
                                    if (series.m_labelStyle.m_border.m_style == BorderType.Outer)
                                    {
                                        x -= (int)series.m_labelStyle.m_border.m_dWidth;
                                    }
                                }
                                else
                                {
                                    halign = Alignment.Far;
                                    x += series.m_labelStyle.m_iDistance;
                                    if (series.m_labelStyle.m_border.m_style == BorderType.Outer)
                                    {
                                        x += (int)series.m_labelStyle.m_border.m_dWidth;
                                    }
                                }
                            }
                            else if (series.m_labelStyle.m_enumHorizAlign == BarsTitleHorizontalAlign.BarCenter)
                            {
                                x = MathRoutines.RoundToInt(rectSeries.X + rectSeries.Width / 2);
                                halign = Alignment.Center;
                            }
                            else if (series.m_labelStyle.m_enumHorizAlign == BarsTitleHorizontalAlign.BarRight)
                            {
                                x = MathRoutines.RoundToInt(rectSeries.X + rectSeries.Width);
                                if (series.m_labelStyle.m_bOutside)
                                {
                                    halign = Alignment.Far;
                                    x += series.m_labelStyle.m_iDistance;
                                    if (series.m_labelStyle.m_border.m_style == BorderType.Outer)
                                    {
                                        x += (int)series.m_labelStyle.m_border.m_dWidth;
                                    }
                                }
                                else
                                {
                                    halign = Alignment.Near;
                                    x -= series.m_labelStyle.m_iDistance;
                                    if (series.m_labelStyle.m_border.m_style == BorderType.Outer)
                                    {
                                        x -= (int)series.m_labelStyle.m_border.m_dWidth;
                                    }
                                }
                            }

                            // The user offset is added last, after all alignment, distance and
                            // border adjustments.
                            x += series.m_labelStyle.m_offset.m_iX;
                            y += series.m_labelStyle.m_offset.m_iY;

                            // Post-draw labels save the current clip and clear it, and the saved
                            // value is restored after this label. Other labels clip to the graph
                            // and keep Empty as their saved clip, which the deferred pass then
                            // applies.
                            RectangleRD savedClipRect = RectangleRD.Empty;
                            if (bPostDraw)
                            {
                                savedClipRect = this.m_rd.GetClipRect();
                                this.m_rd.SetClipRect(RectangleRD.Empty);
                            }
                            else
                            {
                                this.m_rd.SetClipRect(rdGraph);
                            }

                            List<BatchTextDrawItem> labelTextShadowBatch = new List<BatchTextDrawItem>();
                            // The item is built with the cached measured size passed by reference.
                            // PreTransformTextPositionAndSize returns the point on which
                            // rectBoundRot2 is centered, using rectMeasured as its size.
                            RectangleRD rectMeasured = series.m_aValues[valueIndex].m_rectTextSize;
                            BatchTextDrawItem item = new BatchTextDrawItem(
                                series,
                                null,
                                series.m_aValues[valueIndex].Text,
                                new PointFloat(x, y),
                                font,
                                series.m_labelStyle.m_colorText,
                                halign,
                                valign,
                                series.m_labelStyle.m_dAngle,
                                ref rectMeasured);

                            PointFloat p2 = PreTransformTextPositionAndSize(item, rdxnq);
                            RectangleRD rectBoundRot2 = new RectangleRD(
                                    p2.X - (rectMeasured.Width / 2.0f),
                                    p2.Y - (rectMeasured.Height / 2.0f),
                                    rectMeasured.Width,
                                    rectMeasured.Height
                            );
                            // Labels whose box lies wholly left or right of the graph, wholly
                            // above 0, or wholly below rdxkb are skipped entirely. They get no
                            // badge and no text.
                            if (!(rectBoundRot2.Right < fGraphLeft || fGraphRight < rectBoundRot2.Left || rectBoundRot2.Bottom < 0 || this.rdxkb < rectBoundRot2.Top))
                            {
                                // The item is re-anchored to the center of the box with Center
                                // alignment on both axes, so the text and its badge share one
                                // center.
                                item.m_pnLocation.X = rectBoundRot2.X + rectBoundRot2.Width / 2.0f;
                                item.m_pnLocation.Y = rectBoundRot2.Y + rectBoundRot2.Height / 2.0f;
                                item.m_enumHorizontalAlign = Alignment.Center;
                                item.m_enumVerticalAlign = Alignment.Center;

                                // Deferred labels store the series, box, saved clip and post-draw
                                // flag in the parallel lists. Their badge is drawn in the last
                                // pass.
                                if (bDeferBadge)
                                {
                                    badgeSeries.Add(series);
                                    badgeRects.Add(rectBoundRot2);
                                    badgeSavedClips.Add(savedClipRect);
                                    badgePostDraw.Add(bPostDraw);
                                }
                                else
                                {
                                    // Immediate badges in a limited stacked or segmented layout
                                    // are clipped to the segment band, without intersecting it
                                    // with the graph.
                                    if (series.m_bLimitYToStackSegment && (layout == YAxesLayout.Stacked || layout == YAxesLayout.Segmented))
                                    {
                                        RectangleRD crRect = new RectangleRD(rdGraph.Left, fSegmentTop, rdGraph.Width, fSegmentHeight);
                                        this.m_rd.SetClipRect(crRect);
                                    }
                                    DrawBadge(
                                        rectBoundRot2,
                                        new PointFloat(0.5f, 0.5f),
                                        series.m_labelStyle.m_fill,
                                        !series.m_labelStyle.m_bOutside,
                                        m_viewXY.m_reverseLabelBackgroundForDarkTheme,
                                        series.m_labelStyle.m_dAngle,
                                        series.m_labelStyle.m_border.m_style,
                                        (float)series.m_labelStyle.m_border.m_dWidth,
                                        series.m_labelStyle.m_border.m_colorOuterBorder,
                                        series.m_labelStyle.m_border.m_colorInnerBorder,
                                        false);
                                }

                                // Popout shadow items from the label shadow are added before the
                                // text item itself, so they are drawn underneath it in the same
                                // batch.
                                if (series.m_labelStyle.m_shadow != null)
                                {
                                    labelTextShadowBatch.AddRange(series.m_labelStyle.m_shadow.CreatePopoutTextItems(item));
                                }
                                labelTextShadowBatch.Add(item);

                                if (bDeferBadge)
                                {
                                    labelTextBatches.Add(labelTextShadowBatch);
                                }
                                else
                                {
                                    // For immediate text, the limited layout clips to the band
                                    // intersected with the graph. Outside labels clear the clip.
                                    // Otherwise the clip set for this label stays in force.
                                    if (series.m_bLimitYToStackSegment && (layout == YAxesLayout.Stacked || layout == YAxesLayout.Segmented))
                                    {
                                        //Clip rect is now clamped to its new Y-axis segment
                                        RectangleRD crRect = new RectangleRD(rdGraph.Left, fSegmentTop, rdGraph.Width, fSegmentHeight);
                                        crRect.Intersect(rdGraph);
                                        this.m_rd.SetClipRect(crRect);
                                    }
                                    else if (series.m_labelStyle.m_bOutside)
                                    {
                                        this.m_rd.SetClipRect(RectangleRD.Empty);
                                    }
                                    m_rd.DrawRotatedStringBatch(labelTextShadowBatch, false);
                                }
                            }

                            if (bPostDraw)
                                m_rd.SetClipRect(savedClipRect);
                        }
                    }
                    // Restores the clip from method entry after each series, undoing the per-label
                    // clip changes.
                    this.m_rd.SetClipRect(rectSavedClip);
                }

                //Draw deferred label badges and texts
                if (0 < badgeSeries.Count)
                {
                    // Deferred badges and texts are drawn in the order they were collected, after
                    // the fills of every series on this Y axis.
                    int iBadgeCount = badgeSeries.Count;
                    for (int iBadge = 0; iBadge < iBadgeCount; iBadge++)
                    {
                        BarSeries series = badgeSeries[iBadge];
                        RectangleRD rectBadge = badgeRects[iBadge];
                        List<BatchTextDrawItem> labelTextBatch = labelTextBatches[iBadge];
                        bool bPostDraw = badgePostDraw[iBadge];
                        RectangleRD savedClipRect = badgeSavedClips[iBadge];

                        DrawData stencilSource = null;
                        bool hasStencil = series.m_drawDamage != null;
                        // The stencil is cleared, filled with rdxqx, and the series' outline is
                        // removed from it, before the badge is drawn.
                        if (hasStencil)
                        {
                            stencilSource = this.GenerateDrawDataForStencilOutline(series, dMinX, dMaxX, fSegmentTop, fSegmentHeight);

                            m_rd.ClearStencil(this.rdxmq, 0);
                            m_rd.DrawDataAsStencil(this.rdxqx);
                            m_rd.ClearDataFromStencil(stencilSource);
                        }
                        else
                        {
                            series.m_damagedDrawData = null;
                        }

                        // Limited layouts clip the badge to the segment band. Other labels use
                        // their saved clip, which is Empty for labels that were not post-drawn.
                        if (series.m_bLimitYToStackSegment && (layout == YAxesLayout.Stacked || layout == YAxesLayout.Segmented))
                        {
                            RectangleRD crRect = new RectangleRD(rdGraph.Left, fSegmentTop, rdGraph.Width, fSegmentHeight);
                            this.m_rd.SetClipRect(crRect);
                        }
                        else
                        {
                            this.m_rd.SetClipRect(savedClipRect);
                        }

                        // The outline data is freed once its area has been removed from the
                        // stencil; DrawBadge receives hasStencil so it knows the stencil is
                        // active.
                        DrawData.Dispose(stencilSource);

                        DrawBadge(
                            rectBadge,
                            new PointFloat(0.5f, 0.5f),
                            series.m_labelStyle.m_fill,
                            !series.m_labelStyle.m_bOutside,
                            m_viewXY.m_reverseLabelBackgroundForDarkTheme,
                            series.m_labelStyle.m_dAngle,
                            series.m_labelStyle.m_border.m_style,
                            (float)series.m_labelStyle.m_border.m_dWidth,
                            series.m_labelStyle.m_border.m_colorOuterBorder,
                            series.m_labelStyle.m_border.m_colorInnerBorder,
                            hasStencil);

                        // The text batch in a limited layout is clipped to the band intersected
                        // with the graph. Otherwise it keeps the clip set for the badge.
                        if (series.m_bLimitYToStackSegment && (layout == YAxesLayout.Stacked || layout == YAxesLayout.Segmented))
                        {
                            //Clip rect is now clamped to its new Y-axis segment
                            RectangleRD crRect = new RectangleRD(rdGraph.Left, fSegmentTop, rdGraph.Width, fSegmentHeight);
                            crRect.Intersect(rdGraph);
                            this.m_rd.SetClipRect(crRect);
                        }
                        m_rd.DrawRotatedStringBatch(labelTextBatch, false);

                        // Post-draw labels get their saved clip back, and the stencil is switched
                        // off, before the next deferred label.
                        if (bPostDraw)
                            m_rd.SetClipRect(savedClipRect);

                        if (hasStencil)
                        {
                            m_rd.DisableStencil();
                        }
                    }
                }
            }
        }
    }
}
