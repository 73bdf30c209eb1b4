/*
 * Draws the bar series of one X axis in a chart, one Y axis at a time. For each Y axis it collects
 * the visible series bound to that X/Y pair, fills the stack segment list, and moves the bar
 * rectangles into their stack positions. It then draws in three passes: all shadows, then each
 * series' bars followed by that series' value labels, then the deferred labels of stacked bars.
 * Every pass changes the renderer's shared clip rectangle and, for series with m_drawDataStencil,
 * its stencil, and then restores them. Bar rectangles, their original value indices and their
 * per-rectangle fills live in each series' m_container and are read by index in every pass.
 */
using System;
using System.Drawing;
using System.Runtime.Serialization.Formatters.Binary;
using System.Windows.Controls;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Forms.Integration;
using System.Windows.Shapes;
using System.Windows.Media;
using System.Windows.Documents;
using System.Linq;
using System.Runtime.Remoting;
using Arction.Wpf.ChartingMVVM.Axes;
using Arction.Wpf.ChartingMVVM.Views.ViewXY;
using Arction.Wpf.ChartingMVVM.SeriesYT;
using Arction.Wpf.ChartingMVVM.SeriesXY;
using Arction.RenderingDefinitions;
using Arction.RenderingEngine;
using Arction.Wpf.ChartingMVVM.Legend;

using BoolX = Arction.Wpf.ChartingMVVM.Axes.BoolX;
using GarbageCollector = Arction.Wpf.ChartingMVVM.SeriesYT.GarbageCollector;
using Label = Arction.Wpf.ChartingMVVM.LabelsAndTitles.Label;
using PageSetup = Arction.Wpf.ChartingMVVM.LabelsAndTitles.PageSetup;
using Title = Arction.Wpf.ChartingMVVM.LabelsAndTitles.Title;
using YTBar = Arction.Wpf.ChartingMVVM.SeriesYT.YTBar;
using YTBarGroup = Arction.Wpf.ChartingMVVM.SeriesYT.YTBarGroup;

using HighLowSeries = Arction.Wpf.ChartingMVVM.SeriesXY.HighLowSeries;
using Point = Arction.Wpf.ChartingMVVM.LabelsAndTitles.Point;
using LineSeries = Arction.Wpf.ChartingMVVM.SeriesXY.LineSeries;
using PointLineSeries = Arction.Wpf.ChartingMVVM.SeriesXY.PointLineSeries;
using PolarLineSeries = Arction.Wpf.ChartingMVVM.SeriesXY.PolarLineSeries;
using SampleDataSeries = Arction.Wpf.ChartingMVVM.SeriesYT.SampleDataSeries;
using System.ComponentModel.Design;
using System.Security.Policy;
using System.Windows.Media.Media3D;
using System.Drawing.Drawing2D;
using System.Windows.Markup;
using Rectangle = System.Drawing.Rectangle;
using DataGridTextColumn = System.Windows.Controls.DataGridTextColumn;
using Size = System.Windows.Size;
using MenuItem = System.Windows.Controls.MenuItem;
using StructData = Arction.RenderingDefinitions.StructData;
using System.ComponentModel.Composition;
using System.Windows.Forms;
using System.Windows.Media.Effects;
using RectangleRD = Arction.RenderingDefinitions.RectangleRD;
using Application = System.Windows.Application;
using Font = Arction.RenderingDefinitions.SharedFont;
using SFFont = System.Drawing.Font;
using ToolTip = System.Windows.Controls.ToolTip;
using System.ComponentModel.Composition.Hosting;

namespace Arction.Wpf.ChartingMVVM
{
    public sealed partial class LightningChart : ContentControl, IWeakEventListener, IChartNode
    {
        /// <summary>
        /// Draws every bar series tied to xAxis. When calculatePositions is true, each collected
        /// series recomputes its bar rectangles and empties its cached rectangle and index lists
        /// before stacking rebuilds them. When xAxisSegment is given, its cunxb and cunxc replace
        /// the axis minimum and maximum used for stencils, and its cunxg rectangle replaces the
        /// horizontal limits used to cull labels. graphRect is the plot area used for clipping and
        /// for culling shadows and labels.
        /// </summary>
        private void csmge(AxisX xAxis, RectangleRD graphRect, bool calculatePositions, ryecr xAxisSegment = null)
        {
            // The starting value is overwritten by GetGraphSegmentTopAndHeight before it is read;
            // from then on it holds the top pixel of the current Y axis segment.
            float curr_ft = (float)graphRect.Left;
            float segmentHeight;

            // The value range handed to CreateStencilDrawData; it defaults to the full X axis
            // range.
            double minimum = xAxis.m_dMinimum;
            double maximum = xAxis.m_dMaximum;
            if (xAxisSegment != null)
            {
                minimum = xAxisSegment.cunxb;
                maximum = xAxisSegment.cunxc;
            }

            // Layered is assumed when the view has no axis layout object. Only the Stacked and
            // Segmented layouts let m_bLimitYToStackSegment clip a series to its own Y segment.
            YAxesLayout yaxesLayout = YAxesLayout.Layered;
            if (m_viewXY.m_axisLayout != null)
            {
                yaxesLayout = m_viewXY.m_axisLayout.m_YAxesLayout;
            }

            //loop all Y-axes and draw bars related to that Y-axis
            int yAxisCount = (m_viewXY.m_listYAxes != null) ? m_viewXY.m_listYAxes.Count : 0;
            // Each Y axis is taken through collection, stacking, shadows, bars and labels before
            // the next one starts, so anything drawn for a later axis is painted over earlier
            // ones.
            for (int i = 0; i < yAxisCount; i++)
            {
                AxisY axisY = m_viewXY.m_listYAxes[i];

                // Holds the series that pass every filter below for this X/Y pair; all later
                // passes iterate only this list.
                List<BarSeries> barSeriesList = new List<BarSeries>();
                axisY.GetGraphSegmentTopAndHeight(out curr_ft, out segmentHeight);
                // Length of the longest value array among the collected series. For example,
                // series with 3, 7 and 5 values give 7, which is then passed to the segment
                // counting.
                int maxValueCount = 0;
                // Pixel coordinate of X value 0, handed to MoveCalculatedPositionsToStackIndex for
                // this Y axis.
                float zeroCoord = xAxis.ConvertValueToCoord(0.0, false, null);
                // Passed by reference to IsAnythingToRender for each candidate series; a series is
                // collected only while the flag stays false.
                bool nothingToRender = false;
                int barSeriesCount = (m_viewXY.m_listBarSeries != null) ? m_viewXY.m_listBarSeries.Count : 0;
                for (int j = 0; j < barSeriesCount; j++)
                {
                    BarSeries barSeries = m_viewXY.m_listBarSeries[j];
                    if (barSeries.m_bVisible)
                    {
                        // The stack index is refreshed for every visible series, including those
                        // on other axes, before the axis filters are checked.
                        barSeries.SetStackIndex(m_viewXY);

                        // A visible series that the view does not report as containing it stops
                        // the whole render with a ChartException.
                        if (!m_viewXY.DoesXYViewContainBarSeries(barSeries))
                        {
                            throw new ChartException(this, MessageType.InvalidAxisIndexForSeries, "BarSeries is not contained.", false);
                        }

                        // Only series whose X axis is the one being drawn go on; for those, the
                        // view must also contain that X axis or a ChartException is thrown.
                        if (barSeries.m_xAxis == xAxis)
                        {
                            if (!m_viewXY.DoesXYViewContainAxisX(barSeries))
                            {
                                throw new ChartException(this, MessageType.InvalidAxisIndexForSeries, "AxisX is not contained.", false);
                            }

                            // The series must belong to the current Y axis and have a value array;
                            // a null array skips it without error.
                            if (barSeries.m_yAxis == axisY && barSeries.m_aValues != null)
                            {
                                barSeries.IsAnythingToRender(ref nothingToRender);
                                if (!nothingToRender)
                                {
                                    barSeriesList.Add(barSeries);
                                    if (calculatePositions)
                                    {
                                        // Positions are first computed against graphRect; the
                                        // stacking steps below then move them.
                                        barSeries.CalculateBarPosition(graphRect);

                                        if (barSeries.m_container != null)
                                        {
                                            // Both lists are emptied together so the rectangle
                                            // list and its matching original value indices stay
                                            // the same length; the label pass reads them by the
                                            // same index.
                                            barSeries.m_container.m_alRectangleArrayForShadows.Clear();
                                            barSeries.m_container.m_alOriginalIndices.Clear(); //original indexes need to be recalculated
                                        }
                                    }
                                    int valueCount = barSeries.m_aValues.Length;
                                    if (valueCount > maxValueCount)
                                    {
                                        maxValueCount = valueCount;
                                    }
                                }
                            }
                        }
                    }
                }

                // CountRectanglesInEachStackSegment fills the segment list and returns the count
                // that is passed on. The list is stored on the Y axis. The count, the list and the
                // graph bottom feed DistanceInYFromCoord, whose result
                // MoveCalculatedPositionsToStackIndex needs, so the three calls must run in this
                // order.
                List<StackSegmentInfo> stStackSegmentsInThisYRange = new List<StackSegmentInfo>();
                int maximumCountSoFar = CountRectanglesInEachStackSegment(barSeriesList, maxValueCount, ref stStackSegmentsInThisYRange);
                axisY.m_stackSegmentsForXAxis = stStackSegmentsInThisYRange;
                // rdxkb minus the bottom margin; with rdxkb 600 and a margin of 40 this is 560.
                int graphBottom = rdxkb - m_viewXY.m_iMarginBottom;
                int yDistance = DistanceInYFromCoord(axisY, maximumCountSoFar, stStackSegmentsInThisYRange, graphBottom);
                MoveCalculatedPositionsToStackIndex(xAxis, axisY, maximumCountSoFar, zeroCoord, stStackSegmentsInThisYRange, yDistance, xAxisSegment);
                // Both ends are cleared first so that a Y axis with no segments leaves them null
                // rather than holding values from an earlier Y axis. After the loop they hold the
                // segments of the last Y axis processed.
                xAxis.m_firstRectangleStackSegment = null;
                xAxis.m_lastRectangleStackSegment = null;
                if (stStackSegmentsInThisYRange.Count > 0)
                {
                    xAxis.m_firstRectangleStackSegment = stStackSegmentsInThisYRange[0];
                    xAxis.m_lastRectangleStackSegment = stStackSegmentsInThisYRange[stStackSegmentsInThisYRange.Count - 1];
                }


                //render shadows first if so requested
                //assuming render viewport is unchanged during this routine
                float viewLeft = graphRect.Left;
                float viewRight = graphRect.Right;
                float viewTop = graphRect.Top;
                float viewBottom = graphRect.Bottom;
                // The plot edges used below to cull shadows, and vertical limits used to cull
                // labels that lie outside the plot.
                int seriesCount = barSeriesList.Count;

                // Shadow pass: every shadow of this Y axis is drawn before any bar of it, so a
                // shadow never lies over a bar of another series on the same axis.
                for (int j = 0; j < seriesCount; j++)
                {
                    BarSeries barSeries = barSeriesList[j];

                    // Positions are computed again here, whatever calculatePositions was.
                    barSeries.CalculateBarPosition(graphRect);
                    if (barSeries.m_container == null)
                    {
                        return;
                    }

                    // The same container list serves as the bar rectangles in the bar and label
                    // passes, so its count is the rectangle count everywhere below.
                    int rectangleCount = barSeries.m_container.m_alRectangleArrayForShadows.Count;
                    // Refreshes curr_ft and segmentHeight from this series' own Y axis for its
                    // stencil and segment clip.
                    barSeries.m_yAxis.GetGraphSegmentTopAndHeight(out curr_ft, out segmentHeight);

                    //draw stencil for Y Axis stack segment
                    DrawData stencil = null;
                    // The stencil path applies only when the series has m_drawDataStencil;
                    // otherwise the series' m_stencildd reference is cleared.
                    bool useStencil = barSeries.m_drawDataStencil != null;
                    if (useStencil)
                    {
                        stencil = CreateStencilDrawData(barSeries, minimum, maximum, curr_ft, segmentHeight);
                    }
                    else
                    {
                        barSeries.m_stencildd = null;
                    }

                    if (barSeries.m_shadow.m_bVisible)
                    {
                        // The current clip is saved here and restored after the shadow is drawn.
                        RectangleRD clipRect = m_rd.GetClipRect();
                        m_rd.SetClipRect(graphRect);
                        RectangleRD[] shadowRects = new RectangleRD[rectangleCount];
                        for (int k = 0; k < rectangleCount; k++)
                        {
                            RectangleRD barRect = barSeries.m_container.m_alRectangleArrayForShadows[k];

                            // A shadow is culled when the union of the bar and its offset copy
                            // lies wholly outside the view on any side. Example: bar Right 95,
                            // offset X 5, viewLeft 110 gives max(100, 95) = 100 < 110, so it is
                            // culled. A culled slot keeps Width 0.
                            if (Math.Max(barRect.Right + barSeries.m_shadow.m_offset.m_iX, barRect.Right) < viewLeft || viewRight < Math.Min(barRect.Left, barRect.Left + barSeries.m_shadow.m_offset.m_iX) || Math.Max(barRect.Bottom, barRect.Bottom + barSeries.m_shadow.m_offset.m_iY) < viewTop || viewBottom < Math.Min(barRect.Top, barRect.Top + barSeries.m_shadow.m_offset.m_iY))
                            {
                                shadowRects[k].Width = 0f;
                            }
                            else
                            {
                                // The visible shadow is the bar rectangle shifted by the shadow
                                // offset, keeping the bar's size.
                                shadowRects[k].X = barRect.X + barSeries.m_shadow.m_offset.m_iX;
                                shadowRects[k].Y = barRect.Y + barSeries.m_shadow.m_offset.m_iY;
                                shadowRects[k].Width = barRect.Width;
                                shadowRects[k].Height = barRect.Height;
                            }
                        }

                        // The previous shadow draw data is disposed before it is replaced, so each
                        // series keeps one set at a time.
                        DrawData.Dispose(barSeries.m_shadowdd);
                        // Fill and edge colors are all the shadow color, with a border width of 0.
                        barSeries.m_shadowdd = m_rd.MakeRectListDrawData(shadowRects, barSeries.m_shadow.m_colorSolidFill, barSeries.m_shadow.m_colorSolidFill, 0, 0f, barSeries.m_shadow.m_colorSolidFill);

                        // When a series is limited to its segment, drawing is clipped to the Y
                        // segment intersected with graphRect. For example, a graphRect from top 50
                        // with height 400 and a segment from top 250 with height 200 give a clip
                        // from 250 with height 200.
                        if (barSeries.m_bLimitYToStackSegment && (yaxesLayout == YAxesLayout.Stacked || yaxesLayout == YAxesLayout.Segmented))
                        {
                            RectangleRD renderRect = new RectangleRD(graphRect.Left, curr_ft, graphRect.Width, segmentHeight);
                            renderRect.Intersect(graphRect);
                            m_rd.SetClipRect(renderRect);
                            // The clip rectangle is drawn into the stencil, then the series
                            // stencil data is cleared from it, before the shadow is drawn under
                            // that mask.
                            if (useStencil)
                            {
                                DrawData dd = m_rd.MakeRectListDrawData(new RectangleRD[]
                                {
                                renderRect
                                }, ColorRD.White, ColorRD.White, Direction.Left, 0f, ColorRD.White);
                                m_rd.DrawDataAsStencil(dd);
                                m_rd.ClearDataFromStencil(stencil);
                                DrawData.Dispose(dd);
                            }
                        }
                        else
                        {
                            // Without segment limiting, the shadow is clipped to the whole plot
                            // area.
                            m_rd.SetClipRect(graphRect);

                            if (useStencil)
                            {
                                DrawData dd2 = m_rd.MakeRectListDrawData(new RectangleRD[]
                                {
                                    graphRect
                                }, ColorRD.White, ColorRD.White, Direction.Left, 0f, ColorRD.White);
                                m_rd.DrawDataAsStencil(dd2);
                                m_rd.ClearDataFromStencil(stencil);

                                DrawData.Dispose(dd2);
                            }
                        }

                        // Drawn under the clip and stencil just set; the clip saved before the
                        // shadow is then put back.
                        m_rd.DrawWithDrawData(barSeries.m_shadowdd);
                        m_rd.SetClipRect(clipRect);
                    }
                    else
                    {
                        // No shadow draw data is kept while the shadow is hidden.
                        barSeries.m_shadowdd = null;
                    }
                    // The stencil is turned off after each series so the next series starts
                    // without a mask.
                    if (useStencil)
                    {
                        m_rd.DisableStencil();
                    }

                    // The stencil data for this series is released; the bar pass builds it again.
                    DrawData.Dispose(stencil);
                }

                // Five parallel lists for stacked-bar labels that are drawn after all bars. The
                // same index in each list describes one label, so entries must always be added to
                // all five together.
                var listDrawItemColsCollection = new List<List<BatchTextDrawItem>>();
                var listBarSeries = new List<BarSeries>();
                var listDistances = new List<RectangleRD>();
                var listClipRects = new List<RectangleRD>();
                var listSetClipRect = new List<bool>();

                // Bar pass: for each series in turn, prepare the fills, apply any highlight, set
                // up the clip and stencil, draw the bars, then place its labels.
                for (int j = 0; j < seriesCount; j++)
                {
                    BarSeries barSeries = barSeriesList[j];
                    barSeries.m_yAxis.GetGraphSegmentTopAndHeight(out curr_ft, out segmentHeight);

                    DrawData stencil = null;
                    bool renderClippedTextsAndRectangles = barSeries.m_drawDataStencil != null;
                    if (renderClippedTextsAndRectangles)
                    {
                        stencil = CreateStencilDrawData(barSeries, minimum, maximum, curr_ft, segmentHeight);
                    }
                    else
                    {
                        barSeries.m_stencildd = null;
                    }

                    RectangleRD clipRect = m_rd.GetClipRect();
                    // The highlight state is stored on the series for this frame, and also decides
                    // below whether the fills are tinted and restored.
                    bool highlighted = barSeries.IsHighlighted();

                    barSeries.m_bHighlighed = highlighted;
                    int rectangleCount = barSeries.m_container.m_alRectangleArrayForShadows.Count;
                    if (0 < rectangleCount)
                    {
                        // The bitmap tint defaults to white. With a bitmap style, the fill's own
                        // tint is used, and a texture is created when an image exists but its
                        // handle is negative or already disposed.
                        ColorRD fromBitmapColor = ColorRD.White;
                        if ((barSeries.m_fill.m_enumStyle == RectFillStyle.Bitmap || barSeries.m_fill.m_enumStyle == RectFillStyle.ColorOverBitmap) && barSeries.m_fill.m_bitmapFill != null)
                        {
                            fromBitmapColor = barSeries.m_fill.m_bitmapFill.m_colorFill;
                            if (barSeries.m_fill.m_bitmapFill.m_image != null && (barSeries.m_fill.m_bitmapFill.m_hTexture < 0 || m_rd.IsTextureDisposed(barSeries.m_fill.m_bitmapFill.m_hTexture)))
                            {
                                barSeries.m_fill.m_bitmapFill.m_hTexture = m_rd.CreateTexture(barSeries.m_fill.m_bitmapFill.m_currentBitmap, barSeries.m_fill.m_bitmapFill.m_iImageAlpha);
                            }
                        }

                        // Appends copies of the series fill until there is a fill for each
                        // rectangle, so every rectangle index has its own fill entry.
                        while (barSeries.m_container.m_alFills.Count < rectangleCount)
                        {
                            barSeries.m_container.m_alFills.Add(Fill.GetCopy(barSeries.m_fill, true));
                        }

                        // When fills outnumber rectangles, AddInstance is called once for each
                        // extra fill, with the rectangle count and the surplus.
                        if (barSeries.m_container.m_alFills.Count > barSeries.m_container.m_alRectangleArrayForShadows.Count)
                        {
                            for (int k = barSeries.m_container.m_alRectangleArrayForShadows.Count; k < barSeries.m_container.m_alFills.Count; k++)
                            {
                                barSeries.AddInstance(barSeries.m_container.m_alRectangleArrayForShadows.Count, barSeries.m_container.m_alFills.Count - barSeries.m_container.m_alRectangleArrayForShadows.Count);
                            }
                        }

                        // The original colors and gradient type are saved so the highlight tint
                        // applied below can be undone once the bars are drawn.
                        int count = barSeries.m_container.m_alFills.Count;
                        ColorRD colorSolidFill = barSeries.m_fill.m_colorSolidFill;
                        ColorRD colorSegmentFillBottom = barSeries.m_fill.m_colorSegmentFillBottom;
                        GradientFill enumGradientFillType = barSeries.m_fill.m_enumGradientFillType;
                        if (highlighted)
                        {
                            // Blink increments rdxjz and blends each fill's colors with rdxjh
                            // through CalculateGradient at 50; Simple blends them with the default
                            // highlight color instead. The bitmap tint is blended only for the
                            // Bitmap and ColorOverBitmap styles.
                            if (barSeries.m_mouseHighlight == Highlight.Blink)
                            {
                                rdxjz++;
                                for (int j2 = 0; j2 < count; j2++)
                                {
                                    barSeries.m_container.m_alFills[j2].m_colorSolidFill = colorSolidFill.CalculateGradient(rdxjh, 50.0);
                                    barSeries.m_container.m_alFills[j2].m_colorSegmentFillBottom = colorSegmentFillBottom.CalculateGradient(rdxjh, 50.0);
                                    if (barSeries.m_fill.m_enumStyle == RectFillStyle.Bitmap || barSeries.m_fill.m_enumStyle == RectFillStyle.ColorOverBitmap)
                                    {
                                        barSeries.m_container.m_alFills[j2].m_bitmapFill.m_colorFill = fromBitmapColor.CalculateGradient(rdxjh, 50.0);
                                    }

                                    barSeries.m_container.m_alFills[j2].m_enumGradientFillType = enumGradientFillType;
                                }
                            }
                            else if (barSeries.m_mouseHighlight == Highlight.Simple)
                            {
                                for (int l = 0; l < count; l++)
                                {
                                    barSeries.m_container.m_alFills[l].m_colorSolidFill = colorSolidFill.CalculateGradient(DefaultColors.HighlightElementColor.Color, 50.0);
                                    barSeries.m_container.m_alFills[l].m_colorSegmentFillBottom = colorSegmentFillBottom.CalculateGradient(DefaultColors.HighlightElementColor.Color, 50.0);
                                    if (barSeries.m_fill.m_enumStyle == RectFillStyle.Bitmap || barSeries.m_fill.m_enumStyle == RectFillStyle.ColorOverBitmap)
                                    {
                                        barSeries.m_container.m_alFills[l].m_bitmapFill.m_colorFill = fromBitmapColor.CalculateGradient(DefaultColors.HighlightElementColor.Color, 50.0);
                                    }

                                    barSeries.m_container.m_alFills[l].m_enumGradientFillType = enumGradientFillType;
                                }
                            }
                        }

                        // Same clip choice as the shadow pass, except that the stencil is cleared
                        // with rdxmq and the bar rectangles themselves, drawn with the border
                        // width, form the stencil mark.
                        m_rd.SetClipRect(graphRect);
                        if (barSeries.m_bLimitYToStackSegment && (yaxesLayout == YAxesLayout.Stacked || yaxesLayout == YAxesLayout.Segmented))
                        {
                            RectangleRD renderRect = new RectangleRD(graphRect.Left, curr_ft, graphRect.Width, segmentHeight);
                            renderRect.Intersect(graphRect);
                            m_rd.SetClipRect(renderRect);
                            if (renderClippedTextsAndRectangles)
                            {
                                m_rd.ClearStencil(rdxmq, 0);

                                DrawData dd = m_rd.MakeRectListDrawData(barSeries.m_container.m_alRectangleArrayForShadows.ToArray(), ColorRD.White, ColorRD.White, Direction.Left, (float)barSeries.m_dBorderWidth, ColorRD.White);
                                m_rd.DrawDataAsStencil(dd);
                                m_rd.ClearDataFromStencil(stencil);
                                DrawData.Dispose(dd);
                            }
                        }
                        else
                        {
                            m_rd.SetClipRect(graphRect);
                            if (renderClippedTextsAndRectangles)
                            {
                                m_rd.ClearStencil(rdxmq, 0);

                                DrawData dd2 = m_rd.MakeRectListDrawData(barSeries.m_container.m_alRectangleArrayForShadows.ToArray(), ColorRD.White, ColorRD.White, Direction.Left, (float)barSeries.m_dBorderWidth, ColorRD.White);
                                m_rd.DrawDataAsStencil(dd2);
                                m_rd.ClearDataFromStencil(stencil);

                                DrawData.Dispose(dd2);
                            }
                        }

                        // Bars are drawn with the per-rectangle fills and the series border; the
                        // stencil flag tells DrawRectangles whether a mask is active.
                        DrawRectangles(barSeries.m_container.m_alRectangleArrayForShadows, barSeries.m_container.m_alFills, 0.0, (float)barSeries.m_dBorderWidth, barSeries.m_border, renderClippedTextsAndRectangles);
                        if (renderClippedTextsAndRectangles)
                        {
                            m_rd.DisableStencil();
                        }

                        // Undoes the highlight by putting the saved colors back on the series fill
                        // and on every per-rectangle fill.
                        if (highlighted)
                        {
                            barSeries.m_fill.m_colorSolidFill = colorSolidFill;
                            barSeries.m_fill.m_colorSegmentFillBottom = colorSegmentFillBottom;
                            for (int m = 0; m < count; m++)
                            {
                                barSeries.m_container.m_alFills[m].m_colorSolidFill = colorSolidFill;
                                barSeries.m_container.m_alFills[m].m_colorSegmentFillBottom = colorSegmentFillBottom;
                                barSeries.m_container.m_alFills[m].m_bitmapFill.m_colorFill = fromBitmapColor;
                            }
                        }
                    }

                    // The stencil data is released before the labels, which are drawn without a
                    // stencil.
                    DrawData.Dispose(stencil);
                    // Label pass: each rectangle maps back to its value through
                    // m_alOriginalIndices, and a negative entry falls back to the rectangle's own
                    // position. For example, entry -1 at rectangle 2 reads m_aValues[2].
                    for (int n = 0; n < rectangleCount; n++)
                    {
                        RectangleRD barRect = barSeries.m_container.m_alRectangleArrayForShadows[n];
                        int valueIndex = barSeries.m_container.m_alOriginalIndices[n];
                        if (valueIndex < 0)
                        {
                            valueIndex = n;
                        }

                        // A label is made only when the label style is visible and the value has
                        // non-empty Text.
                        if (barSeries.m_labelStyle.m_bVisible && barSeries.m_aValues[valueIndex].Text != null && barSeries.m_aValues[valueIndex].Text.Length > 0)
                        {
                            double barValue = barSeries.m_aValues[valueIndex].Value;
                            Alignment horizontalAlignment = Alignment.Center;
                            Alignment verticalAlignment = Alignment.Center;
                            int labelX = 0;
                            float labelY = 0f;

                            bool useStackSegment = false;
                            // BarTop and BarBottom anchor at a bar edge, BarCenter at the bar's
                            // middle, and StackSegmentTop and StackSegmentBottom at the Y
                            // segment's edges. Outside moves the anchor away by m_iDistance plus
                            // the width of an Outer border, and inside moves it inward. Example:
                            // BarTop at Y 120, outside, distance 4 and outer border 2 give labelY
                            // 114 with Near alignment.
                            if (barSeries.m_labelStyle.m_enumVertAlign == BarsTitleVerticalAlign.BarTop)
                            {
                                labelY = MathRoutines.RoundToInt(barRect.Y);

                                if (barSeries.m_labelStyle.m_bOutside)
                                {
                                    verticalAlignment = Alignment.Near;
                                    labelY -= (float)barSeries.m_labelStyle.m_iDistance;
                                    if (barSeries.m_labelStyle.m_border.m_style == BorderType.Outer)
                                    {
                                        labelY -= (float)barSeries.m_labelStyle.m_border.m_dWidth;
                                    }
                                }
                                else
                                {
                                    verticalAlignment = Alignment.Far;
                                    labelY += (float)barSeries.m_labelStyle.m_iDistance;
                                    if (barSeries.m_labelStyle.m_border.m_style == BorderType.Outer)
                                    {
                                        labelY += (float)barSeries.m_labelStyle.m_border.m_dWidth;
                                    }
                                }
                            }
                            else if (barSeries.m_labelStyle.m_enumVertAlign == BarsTitleVerticalAlign.BarCenter)
                            {
                                labelY = MathRoutines.RoundToInt(barRect.Y + barRect.Height / 2f);
                                verticalAlignment = Alignment.Center;
                            }
                            else if (barSeries.m_labelStyle.m_enumVertAlign == BarsTitleVerticalAlign.BarBottom)
                            {
                                labelY = MathRoutines.RoundToInt(barRect.Y + barRect.Height);
                                if (barSeries.m_labelStyle.m_bOutside)
                                {
                                    verticalAlignment = Alignment.Far;
                                    labelY += (float)barSeries.m_labelStyle.m_iDistance;
                                    if (barSeries.m_labelStyle.m_border.m_style == BorderType.Outer)
                                    {
                                        labelY += (float)barSeries.m_labelStyle.m_border.m_dWidth;
                                    }
                                }
                                else
                                {
                                    verticalAlignment = Alignment.Near;
                                    labelY -= (float)barSeries.m_labelStyle.m_iDistance;
                                    if (barSeries.m_labelStyle.m_border.m_style == BorderType.Outer)
                                    {
                                        labelY -= (float)barSeries.m_labelStyle.m_border.m_dWidth;
                                    }
                                }
                            }
                            else if (barSeries.m_labelStyle.m_enumVertAlign == BarsTitleVerticalAlign.StackSegmentTop)
                            {
                                // Segment-anchored labels save the current clip and set
                                // RectangleRD.Empty as the clip while drawn; the saved clip is put
                                // back after the label.
                                useStackSegment = true;
                                labelY = curr_ft;
                                if (barSeries.m_labelStyle.m_bOutside)
                                {
                                    verticalAlignment = Alignment.Near;
                                    labelY -= (float)barSeries.m_labelStyle.m_iDistance;
                                    if (barSeries.m_labelStyle.m_border.m_style == BorderType.Outer)
                                    {
                                        labelY -= (float)barSeries.m_labelStyle.m_border.m_dWidth;
                                    }
                                }
                                else
                                {
                                    verticalAlignment = Alignment.Far;
                                    labelY += (float)barSeries.m_labelStyle.m_iDistance;
                                    if (barSeries.m_labelStyle.m_border.m_style == BorderType.Outer)
                                    {
                                        labelY += (float)barSeries.m_labelStyle.m_border.m_dWidth;
                                    }
                                }
                            }
                            else if (barSeries.m_labelStyle.m_enumVertAlign == BarsTitleVerticalAlign.StackSegmentBottom)
                            {
                                useStackSegment = true;
                                labelY = curr_ft + segmentHeight;
                                if (barSeries.m_labelStyle.m_bOutside)
                                {
                                    verticalAlignment = Alignment.Far;
                                    labelY += (float)barSeries.m_labelStyle.m_iDistance;
                                    if (barSeries.m_labelStyle.m_border.m_style == BorderType.Outer)
                                    {
                                        labelY += (float)barSeries.m_labelStyle.m_border.m_dWidth;
                                    }
                                }
                                else
                                {
                                    verticalAlignment = Alignment.Near;
                                    labelY -= (float)barSeries.m_labelStyle.m_iDistance;
                                    if (barSeries.m_labelStyle.m_border.m_style == BorderType.Outer)
                                    {
                                        labelY -= (float)barSeries.m_labelStyle.m_border.m_dWidth;
                                    }
                                }
                            }

                            // normalTexts marks labels in stacking modes; these are queued in the
                            // parallel lists and drawn after all series, while unstacked labels
                            // are drawn at once.
                            bool normalTexts = false;
                            if (barSeries.m_labelStyle.m_enumHorizAlign == BarsTitleHorizontalAlign.BarCenter)
                            {
                                labelX = MathRoutines.RoundToInt(barRect.X + barRect.Width / 2f);
                                horizontalAlignment = Alignment.Center;
                            }
                            else
                            {
                                bool atLeftEdge = false;
                                // Without stacking, the side depends on the value's sign and the
                                // axis direction. BarLeft takes the left edge for non-negative
                                // values on a normal axis, and a negative value or a reversed axis
                                // each flip it, so both together cancel. Example: BarRight, normal
                                // axis, value -3 gives the left edge.
                                if (m_viewXY.m_barViewOptions.m_enumStacking == BarsStacking.None)
                                {
                                    bool leftEdgeForValue = (barSeries.m_labelStyle.m_enumHorizAlign == BarsTitleHorizontalAlign.BarLeft && !barSeries.m_xAxis.m_bReversed && 0.0 <= barValue) || (barSeries.m_labelStyle.m_enumHorizAlign == BarsTitleHorizontalAlign.BarLeft && barSeries.m_xAxis.m_bReversed && barValue < 0.0) || (barSeries.m_labelStyle.m_enumHorizAlign == BarsTitleHorizontalAlign.BarRight && barSeries.m_xAxis.m_bReversed && 0.0 <= barValue) || (barSeries.m_labelStyle.m_enumHorizAlign == BarsTitleHorizontalAlign.BarRight && !barSeries.m_xAxis.m_bReversed && barValue < 0.0);
                                    atLeftEdge = leftEdgeForValue;
                                }
                                else
                                {
                                    // With stacking, only the requested side and the axis
                                    // direction matter; the value's sign is ignored.
                                    atLeftEdge = ((barSeries.m_labelStyle.m_enumHorizAlign == BarsTitleHorizontalAlign.BarLeft && !barSeries.m_xAxis.m_bReversed) || (barSeries.m_labelStyle.m_enumHorizAlign == BarsTitleHorizontalAlign.BarRight && barSeries.m_xAxis.m_bReversed));
                                    normalTexts = true;
                                }

                                // At the left edge, outside places the label left of the bar with
                                // Near alignment, and inside moves it right into the bar with Far
                                // alignment. Distances are truncated to int because labelX is an
                                // integer.
                                if (atLeftEdge)
                                {
                                    labelX = MathRoutines.RoundToInt(barRect.X);
                                    if (barSeries.m_labelStyle.m_bOutside)
                                    {
                                        horizontalAlignment = Alignment.Near;
                                        labelX -= (int)barSeries.m_labelStyle.m_iDistance;
                                        if (barSeries.m_labelStyle.m_border.m_style == BorderType.Outer)
                                        {
                                            labelX -= (int)barSeries.m_labelStyle.m_border.m_dWidth;
                                        }
                                    }
                                    else
                                    {
                                        horizontalAlignment = Alignment.Far;
                                        labelX += (int)barSeries.m_labelStyle.m_iDistance;
                                        if (barSeries.m_labelStyle.m_border.m_style == BorderType.Outer)
                                        {
                                            labelX += (int)barSeries.m_labelStyle.m_border.m_dWidth;
                                        }
                                    }
                                }
                                else
                                {
                                    // At the right edge the directions mirror the left edge:
                                    // outside moves the label right, inside moves it left into the
                                    // bar.
                                    labelX = MathRoutines.RoundToInt(barRect.X + barRect.Width);
                                    if (barSeries.m_labelStyle.m_bOutside)
                                    {
                                        horizontalAlignment = Alignment.Far;
                                        labelX += (int)barSeries.m_labelStyle.m_iDistance;
                                        if (barSeries.m_labelStyle.m_border.m_style == BorderType.Outer)
                                        {
                                            labelX += (int)barSeries.m_labelStyle.m_border.m_dWidth;
                                        }
                                    }
                                    else
                                    {
                                        horizontalAlignment = Alignment.Near;
                                        labelX -= (int)barSeries.m_labelStyle.m_iDistance;
                                        if (barSeries.m_labelStyle.m_border.m_style == BorderType.Outer)
                                        {
                                            labelX -= (int)barSeries.m_labelStyle.m_border.m_dWidth;
                                        }
                                    }
                                }
                            }

                            // The style's pixel offset is added last, after the alignment and
                            // distance adjustments.
                            labelX += barSeries.m_labelStyle.m_offset.m_iX;
                            labelY += barSeries.m_labelStyle.m_offset.m_iY;

                            // Stays Empty unless the label is segment-anchored; it is also queued
                            // with deferred labels so their clip can be restored.
                            RectangleRD savedClipRect = RectangleRD.Empty;
                            if (useStackSegment)
                            {
                                savedClipRect = m_rd.GetClipRect();
                                m_rd.SetClipRect(RectangleRD.Empty);
                            }
                            else
                            {
                                m_rd.SetClipRect(graphRect);
                            }

                            var drawItems = new List<BatchTextDrawItem>();
                            Font font = barSeries.m_labelStyle.m_font;
                            // The measured text size is cached on the value and measured again
                            // only when the cache is empty or was taken with a different font
                            // size.
                            if (barSeries.m_aValues[valueIndex].m_rdStringSize == RectangleRD.Empty || barSeries.m_aValues[valueIndex].m_rdStringSizeSizeX != font.Size)
                            {
                                barSeries.m_aValues[valueIndex].m_rdStringSize = rdxnq(barSeries.m_aValues[valueIndex].Text, font);
                                barSeries.m_aValues[valueIndex].m_rdStringSizeSizeX = font.Size;
                            }

                            RectangleRD value = barSeries.m_aValues[valueIndex].m_rdStringSize;
                            var batchTextDrawItem = new BatchTextDrawItem(barSeries, null, barSeries.m_aValues[valueIndex].Text, new PointFloat((float)labelX, labelY), font, barSeries.m_labelStyle.m_color, horizontalAlignment, verticalAlignment, barSeries.m_labelStyle.m_dAngle, ref value);
                            // The label rectangle is centered on the rotated anchor point, so
                            // culling and the background both use the position after rotation.
                            var pointFloat = CalculateRotatedPoint(batchTextDrawItem, rdxnq);
                            var labelRect = new RectangleRD(pointFloat.X - value.Width / 2f, pointFloat.Y - value.Height / 2f, value.Width, value.Height);

                            // The horizontal limits are rdxkc and the left margin, or the cunxg
                            // bounds when an X axis segment is given.
                            float rightLimit = (float)rdxkc;
                            float leftLimit = m_viewXY.m_iMarginLeft;
                            if (xAxisSegment != null)
                            {
                                leftLimit = xAxisSegment.cunxg.Left;
                                rightLimit = xAxisSegment.cunxg.Right;
                            }

                            // A label is skipped when it lies outside any limit. On a reversed
                            // axis the left test uses the label's Right instead of its Left, so a
                            // label that only partly crosses the left limit is kept. Example: left
                            // limit 60, label from 50 to 90: culled on a normal axis, kept on a
                            // reversed one.
                            bool outOfView = false;
                            if (xAxis.m_bReversed)
                            {
                                outOfView = (labelRect.Right < 0f || rightLimit < labelRect.Left || labelRect.Right < leftLimit || labelRect.Bottom < viewTop || viewBottom < labelRect.Top);
                            }
                            else
                            {
                                outOfView = (labelRect.Right < 0f || rightLimit < labelRect.Left || labelRect.Left < leftLimit || labelRect.Bottom < viewTop || viewBottom < labelRect.Top);
                            }

                            if (!outOfView)
                            {
                                if (normalTexts)
                                {
                                    // Queues the series, label rectangle, saved clip and segment
                                    // flag at the same index that its draw items will take in the
                                    // draw item list.
                                    listBarSeries.Add(barSeries);
                                    listDistances.Add(labelRect);
                                    listClipRects.Add(savedClipRect);
                                    listSetClipRect.Add(useStackSegment);
                                }
                                else
                                {
                                    // Unstacked labels draw their background now, clipped to the
                                    // segment intersected with the label rectangle when limited,
                                    // otherwise to graphRect.
                                    if (barSeries.m_bLimitYToStackSegment && (yaxesLayout == YAxesLayout.Stacked || yaxesLayout == YAxesLayout.Segmented))
                                    {
                                        RectangleRD renderRect = new RectangleRD(graphRect.Left, curr_ft, graphRect.Width, segmentHeight);
                                        renderRect.Intersect(labelRect);
                                        m_rd.SetClipRect(renderRect);
                                    }
                                    else
                                    {
                                        m_rd.SetClipRect(graphRect);
                                    }
                                    DrawRectangleXYLayer(labelRect, new PointFloat(0.5f, 0.5f), barSeries.m_labelStyle.m_fill, !barSeries.m_labelStyle.m_bOutside, m_viewXY.m_bTransparent, barSeries.m_labelStyle.m_dAngle, barSeries.m_labelStyle.m_border.m_style, (float)barSeries.m_labelStyle.m_border.m_dWidth, barSeries.m_labelStyle.m_border.m_colorLeftSide, barSeries.m_labelStyle.m_border.m_colorRightSide, false);
                                }

                                // Shadow text items are added before the label itself so the label
                                // text is drawn over them.
                                if (barSeries.m_labelStyle.m_shadow != null)
                                {
                                    drawItems.AddRange(barSeries.m_labelStyle.m_shadow.AddShadows(batchTextDrawItem));
                                }

                                drawItems.Add(batchTextDrawItem);
                                if (normalTexts)
                                {
                                    listDrawItemColsCollection.Add(drawItems);
                                }
                                else
                                {
                                    // Text is clipped to the segment within graphRect, or to
                                    // graphRect, rather than to the label rectangle used for the
                                    // background.
                                    if (barSeries.m_bLimitYToStackSegment && (yaxesLayout == YAxesLayout.Stacked || yaxesLayout == YAxesLayout.Segmented))
                                    {
                                        RectangleRD renderRect = new RectangleRD(graphRect.Left, curr_ft, graphRect.Width, segmentHeight);
                                        renderRect.Intersect(graphRect);
                                        m_rd.SetClipRect(renderRect);
                                    }
                                    else
                                    {
                                        m_rd.SetClipRect(graphRect);
                                    }
                                    m_rd.DrawRotatedStringBatch(drawItems, false);
                                }
                            }

                            // Only segment-anchored labels replaced the clip with Empty, so only
                            // they put the saved clip back.
                            if (useStackSegment)
                            {
                                m_rd.SetClipRect(savedClipRect);
                            }
                        }
                    }

                    // Restores the clip that was current when this series' bar pass began.
                    m_rd.SetClipRect(clipRect);
                }

                // Queued stacked-bar labels are drawn only after every series of this Y axis has
                // drawn its bars, so later bars cannot cover them.
                if (0 < listBarSeries.Count)
                {
                    int labelCount = listBarSeries.Count;
                    for (int labelIndex = 0; labelIndex < labelCount; labelIndex++)
                    {
                        BarSeries barSeries = listBarSeries[labelIndex];
                        RectangleRD rectangleDistance = listDistances[labelIndex];
                        List<BatchTextDrawItem> drawItems = listDrawItemColsCollection[labelIndex];
                        bool restoreClipRect = listSetClipRect[labelIndex];
                        RectangleRD renderRectangle2 = listClipRects[labelIndex];
                        // The background is clipped to the label rectangle, intersected with the
                        // segment when limited; the text is then clipped to the segment within
                        // graphRect, or to graphRect.
                        if (barSeries.m_bLimitYToStackSegment && (yaxesLayout == YAxesLayout.Stacked || yaxesLayout == YAxesLayout.Segmented))
                        {
                            RectangleRD renderRect = new RectangleRD(graphRect.Left, curr_ft, graphRect.Width, segmentHeight);
                            renderRect.Intersect(rectangleDistance);
                            m_rd.SetClipRect(renderRect);
                        }
                        else
                        {
                            m_rd.SetClipRect(rectangleDistance);
                        }
                        DrawRectangleXYLayer(rectangleDistance, new PointFloat(0.5f, 0.5f), barSeries.m_labelStyle.m_fill, !barSeries.m_labelStyle.m_bOutside, m_viewXY.m_bTransparent, barSeries.m_labelStyle.m_dAngle, barSeries.m_labelStyle.m_border.m_style, (float)barSeries.m_labelStyle.m_border.m_dWidth, barSeries.m_labelStyle.m_border.m_colorLeftSide, barSeries.m_labelStyle.m_border.m_colorRightSide, false);
                        if (barSeries.m_bLimitYToStackSegment && (yaxesLayout == YAxesLayout.Stacked || yaxesLayout == YAxesLayout.Segmented))
                        {
                            RectangleRD renderRect = new RectangleRD(graphRect.Left, curr_ft, graphRect.Width, segmentHeight);
                            renderRect.Intersect(graphRect);
                            m_rd.SetClipRect(renderRect);
                        }
                        else
                        {
                            m_rd.SetClipRect(graphRect);
                        }
                        m_rd.DrawRotatedStringBatch(drawItems, false);

                        // Segment-anchored labels put back the clip that was saved when they were
                        // queued.
                        if (restoreClipRect)
                        {
                            m_rd.SetClipRect(renderRectangle2);
                        }
                    }
                }
            }
        }
    }
}
