/*
 * Draws the line-type and block-type XY series that belong to one X axis, together with their
 * error bars and series event markers, sending every draw call through rdxsi. RenderLineSeries
 * handles the series of the axis one at a time. For each one it checks the axis indices, narrows a
 * clip rectangle to the graph, the Y segment and the current X range, and then draws error bars,
 * the line and the point markers in that order, each optionally masked by a stencil made from the
 * series fill area; RenderSeriesEvents runs last. RenderBlockSeries lets each block series compute
 * its data, packs all of them into one draw package, and then submits either per series or as a
 * single batch at the end. Series fields such as transform values and OpenGL indices are set to
 * starting values before point conversion and reset from saved copies afterwards.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using Arction.RenderingDefinitions;
using Arction.RenderingEngine;
using Arction.Wpf.ChartingMVVM.Axes;
using Arction.Wpf.ChartingMVVM.EventMarkers;
using Arction.Wpf.ChartingMVVM.SeriesXY;
using Arction.Wpf.ChartingMVVM.Views.ViewXY;

namespace Arction.Wpf.ChartingMVVM
{
    public sealed partial class LightningChart : ContentControl, IWeakEventListener, IChartNode, IChartNodeInt, IDisposable
    {
        /// <summary>
        /// Render Line Series.
        /// </summary>
        private void RenderLineSeries(AxisX xAxis, double xMin, double xMax, int iEnumWallSide, double dTransformValue, int iTransformIndex)
        {
            // Every draw call below goes through rdxsi, so when it is null the method returns
            // without drawing anything.
            if(rdxsi == null)
            {
                return;
            }

            IList<PointLineSeriesBase> allLineSeries = m_viewXY.GetLineSeriesOfAxisX(xAxis);

            // The current clip rectangle is read here, before it is replaced a few lines below.
            // The stencil description built from it is reused for every series whose fill area is
            // stencilled.
            RectangleRD frontFacingElementsFilter = rdxsi.GetClipRectangle();
            RenderStateDesc stencilState3DClearArea = rdxsi.CreateStencilDesc(frontFacingElementsFilter, 0.0, ColorRD.White, ColorRD.White, 0.0);

            // Layered is the fallback when the view has no axis layout object. Only Stacked and
            // Segmented layouts later restrict a series to its own Y segment.
            YAxesLayout yAxisLayout = YAxesLayout.Layered;
            if(m_viewXY.m_axisLayout != null)
            {
                yAxisLayout = m_viewXY.m_axisLayout.m_YAxesLayout;
            }

            // Wall side 0 selects the axis's back graph rectangle and any other value selects the
            // front one. The same value later decides whether the current X range narrows the
            // clip.
            RectangleRD graphRect = (iEnumWallSide == 0) ? xAxis.m_graphRectBack : xAxis.m_graphRectFront;

            rdxsi.SetClipRectangle(rdxsm);
            // When the render state type is anything other than StateBuildingForDirectX, the clip
            // rectangle is set before the stencil is prepared; otherwise it is set after. Each
            // clip/stencil block below contains both branches, and exactly one of them runs.
            bool disableInRenderStatePass = rdxsh.RenderStateType != RenderProcessType.StateBuildingForDirectX;

            foreach (PointLineSeriesBase lineSeries in allLineSeries)
            {
                if (lineSeries.m_bVisible)
                {
                    // Only visible series with both axis indices assigned are handled here. Series
                    // flagged to clip their geometry on the GPU are skipped by this method.
                    if (lineSeries.m_iAssignXAxisIndex >= 0 && lineSeries.m_iAssignYAxisIndex >= 0 && !lineSeries.m_bClipGeometryInGPU)
                    {
                        // When CheckYAxes fails, CheckAxisIds2 is called to resolve the axis ids
                        // again before the index checks. A series whose X or Y index is still
                        // invalid afterwards stops the whole render with a ChartException.
                        if(!lineSeries.CheckYAxes(m_viewXY))
                        {
                            lineSeries.CheckAxisIds2(m_viewXY);
                        }

                        if (!m_viewXY.CheckAxisXIndex(lineSeries))
                        {
                            throw new ChartException(this, MessageType.InvalidAxisIndexForSeries, ErrorMessages.InvalidAxisIndexForLineSeries, false);
                        }
                        if (!m_viewXY.CheckAxisYIndex(lineSeries))
                        {
                            throw new ChartException(this, MessageType.InvalidAxisIndexForSeries, ErrorMessages.InvalidAxisIndexForLineSeries2, false);
                        }

                        if (lineSeries.XAxisUsed != null)
                        {
                            AxisY yAxis = lineSeries.YAxisUsed;
                            if (yAxis != null)
                            {
                                // The clip starts as the whole graph rectangle and is then
                                // narrowed in two steps: to the Y segment, then to the current X
                                // range. Each step intersects with the result of the previous one.
                                RectangleRD rFrontFacingElementsFilter = graphRect;

                                yAxis.GetGraphSegmentTopAndHeight(out float graphSegmentTop, out float graphSegmentHeight);

                                // A series limited to its stack segment, under a Stacked or
                                // Segmented layout, is clipped to a band of the graph's full width
                                // that runs from the segment top for the segment height,
                                // intersected with the graph rectangle.
                                if(lineSeries.m_bLimitYToStackSegment)
                                {
                                    if(yAxisLayout == YAxesLayout.Stacked || yAxisLayout == YAxesLayout.Segmented)
                                    {
                                        RectangleRD rSegment = new RectangleRD(m_viewXY.graphsBorder.Left, graphSegmentTop, m_viewXY.graphsBorder.Width, graphSegmentHeight);
                                        rSegment.Intersect(graphRect);
                                        rFrontFacingElementsFilter = rSegment;
                                    }
                                }

                                // On wall side 0, and only when the axis's current range index is
                                // inside the range list, the clip is further intersected with that
                                // range's rectangle. An out-of-range index leaves the clip
                                // unchanged.
                                if(iEnumWallSide == 0)
                                {
                                    int iRangeCount = xAxis.m_rangeInfo.m_ranges.Count;
                                    if((0 <= xAxis.m_iCurrentRangeIndex) && (xAxis.m_iCurrentRangeIndex < iRangeCount))
                                    {
                                        YRange range = xAxis.m_rangeInfo.m_ranges[xAxis.m_iCurrentRangeIndex];
                                        RectangleRD rangeRect = range.m_rect;

                                        // For a series drawn continuously over a scale break, the
                                        // range rectangle is widened by the break gap so the line
                                        // reaches across the gap. Example: X 100, width 200, gap
                                        // 10 gives width 210; on a reversed axis X also moves to
                                        // 90, so the extra width lies on the left.
                                        if(lineSeries.m_bContinuousOverScaleBreak)
                                        {
                                            if(0 <= range.m_iScaleBreakIndex)
                                            {
                                                float fGap = (float)xAxis.m_scaleBreaks[range.m_iScaleBreakIndex].m_dGap;
                                                rangeRect.Width += fGap;
                                                if(xAxis.m_bReversed)
                                                {
                                                    rangeRect.X -= fGap;
                                                }
                                            }
                                        }

                                        rangeRect.Intersect(rFrontFacingElementsFilter);
                                        rFrontFacingElementsFilter = rangeRect;
                                    }
                                }

                                // A clip of zero or negative width means no part of this series is
                                // visible, so all drawing of the series and its event markers is
                                // skipped.
                                if (!(rFrontFacingElementsFilter.Width <= 0.0f))
                                {
                                    RenderStateDesc fillRenderState = null;
                                    // The fill-area state exists only for series that have a fill.
                                    // It is the shape drawn into the stencil before each pass, so
                                    // error bars, line and points are masked to that area, and it
                                    // is disposed after the points pass.
                                    if(lineSeries.m_fill != null)
                                    {
                                        fillRenderState = CreateAreaIntersectionState(lineSeries, xMin, xMax, graphSegmentTop, graphSegmentHeight);
                                    }

                                    //
                                    // Render series
                                    //
                                    bool bHasErrorBars = false;
                                    FreeformPointLineSeries freeformSeries = null;
                                    // Error bars are only possible for PointLineSeries and
                                    // FreeformPointLineSeries, and only when X or Y errors are
                                    // switched on. The freeform reference kept here is also used
                                    // later to save and restore its X error bar index.
                                    if(lineSeries is PointLineSeries)
                                    {
                                        PointLineSeries pointLineSeries = lineSeries as PointLineSeries;
                                        bHasErrorBars = pointLineSeries.m_errorBarSettings.m_bShowXError || pointLineSeries.m_errorBarSettings.m_bShowYError;
                                    }
                                    else if(lineSeries is FreeformPointLineSeries)
                                    {
                                        freeformSeries = lineSeries as FreeformPointLineSeries;
                                        bHasErrorBars = freeformSeries.m_errorBarSettings.m_bShowXError || freeformSeries.m_errorBarSettings.m_bShowYError;
                                    }
                                    else
                                    {
                                        // do nothing
                                    }

                                    // Render error bars
                                    if (bHasErrorBars && lineSeries.m_iVisiblePointCount > 0)
                                    {
                                        // The error bar handlers are built with integer transform
                                        // 0, xMin as the transform value and dynamic X axis index
                                        // 0, not from this method's dTransformValue parameter.
                                        List<RenderStateDesc> handlerErrorBars = this.CreateErrorBarRenderHandler(lineSeries, xMin, xMax, 0, xMin, 0);

                                        if(disableInRenderStatePass)
                                        {
                                            rdxsi.SetClipRectangle(rFrontFacingElementsFilter);
                                        }

                                        // Stencil sequence: clear the stencil, apply the
                                        // clear-area state, draw the fill area into it, then start
                                        // stencil clipping, so the following draw only lands
                                        // inside the fill area. The stencil is cleared again once
                                        // the error bars are drawn.
                                        if(fillRenderState != null)
                                        {
                                            rdxsi.ClearStencil();
                                            rdxsi.SetStencilState(stencilState3DClearArea);
                                            rdxsi.DrawStencilArea(fillRenderState);
                                            rdxsi.BeginStencilClipping();
                                        }

                                        if(!disableInRenderStatePass)
                                        {
                                            rdxsi.SetClipRectangle(rFrontFacingElementsFilter);
                                        }

                                        rdxsi.DrawHandler(handlerErrorBars);

                                        if(fillRenderState != null)
                                        {
                                            rdxsi.ClearStencil();
                                        }
                                    }

                                    // Render line.
                                    if (lineSeries.m_bLineVisible && lineSeries.m_iVisiblePointCount > 0)
                                    {
                                        // Integer-type Y transforms keep the overwritten transform
                                        // value and OpenGL indices at the end of each list; every
                                        // other transform resets them from the saved copies below.
                                        bool bIntegerTransform = xAxis.IsYIntegerTypeTransform(iEnumWallSide);

                                        // Save transform and OpenGL indices.
                                        double dSavedTransformValue = lineSeries.dTransformValue;
                                        // The OpenGL index and the transform value are set to -1
                                        // and xMin so the float conversion starts from the
                                        // beginning of the data. For a freeform series the X error
                                        // bar index is also set to 0.
                                        int iSavedOpenGLIndex = lineSeries.m_iOpenGLPointSeriesIndex;
                                        int iSavedXErrorIndex = 0;
                                        if(freeformSeries != null)
                                        {
                                            iSavedXErrorIndex = freeformSeries.m_iSavedOpenGLErrorBarXLineIndex;
                                            freeformSeries.m_iSavedOpenGLErrorBarXLineIndex = 0;
                                        }

                                        // Set transform index and open GL index.
                                        lineSeries.m_iOpenGLPointSeriesIndex = -1;
                                        lineSeries.dTransformValue = xMin;

                                        bool bLineChartLooping = lineSeries.IsLoopLine();

                                        // On wall side 0, a series that has no draw ranges of its
                                        // own gets a draw range offset of 1. In every other case
                                        // the offset is 0.
                                        int iDrawRangeOffset = 0;
                                        if(iEnumWallSide == 0)
                                        {
                                            if(lineSeries.m_listDrawRanges.Count == 0)
                                            {
                                                iDrawRangeOffset = 1;
                                            }
                                        }

                                        List<int[]> drawRangeIndices = null;
                                        // The conversion returns one float point array per drawn
                                        // piece, plus the draw range indices as an out value. A
                                        // null result moves on to the next series, so that series'
                                        // points, event markers and VisibleXMin update are
                                        // skipped.
                                        List<PointFloat[]> lists = lineSeries.ConvertDoublePointsToFloatPointsForLineRendering(xMin, xMax, rdxkc, m_viewXY.m_iMarginLeft, m_viewXY.m_iMarginRight, iEnumWallSide, dTransformValue, iDrawRangeOffset, 0.0, false, out drawRangeIndices, true);

                                        if (lists == null)
                                        {
                                            continue;
                                        }

                                        for (int i = 0; i < lists.Count; i++)
                                        {
                                            PointFloat[] pointFloats = lists[i];
                                            // Arrays with fewer than two points cannot form a line
                                            // segment and are skipped.
                                            if(pointFloats == null || pointFloats.Length < 2)
                                            {
                                                continue;
                                            }

                                            // The configured width is kept in width0, because the
                                            // GDI branch below writes a computed width into the
                                            // series' own line style. The configured value is
                                            // written back once the line is drawn.
                                            float width0 = (float) lineSeries.m_lineStyle.m_dWidth;

                                            // The width is only recalculated when GDI line
                                            // compression is off and a GDI render has been
                                            // triggered.
                                            if(this.m_renderOptions != null && this.m_renderOptions.m_renderOptionsViewXY != null)
                                            {
                                                // Automatic line series compression must be disabled beforehand
                                                if(!this.m_renderOptions.m_renderOptionsViewXY.m_bGDILineSeriesCompression)
                                                {
                                                    // GDI rendering of line graphs
                                                    if(this.m_bTriggerGDIRender)
                                                    {
                                                        if(pointFloats.Length != 0)
                                                        {
                                                            // The smaller of the pixel X span and pixel Y span
                                                            // is divided by half the point count, then clamped
                                                            // to at most width0 and at least 0.05. Example: X
                                                            // span 400, Y span 300 and 600 points give 300 / 300
                                                            // = 1.0. With width0 = 0.5 the result becomes 0.5.
                                                            float fNewWidth = lineSeries.m_fPixelXMax - lineSeries.m_fPixelXMin;
                                                            if((lineSeries.m_fPixelYMax - lineSeries.m_fPixelYMin) < fNewWidth)
                                                            {
                                                                fNewWidth = (lineSeries.m_fPixelYMax - lineSeries.m_fPixelYMin);
                                                            }

                                                            lineSeries.m_lineStyle.m_dWidth = fNewWidth / ((float)pointFloats.Length / 2.0);

                                                            if(width0 < lineSeries.m_lineStyle.m_dWidth)
                                                            {
                                                                lineSeries.m_lineStyle.m_dWidth = width0;
                                                            }

                                                            // Constrict series width if necessary
                                                            if(lineSeries.m_lineStyle.m_dWidth < 0.05)
                                                            {
                                                                lineSeries.m_lineStyle.m_dWidth = 0.05;
                                                            }
                                                        }
                                                    }
                                                }
                                            }


                                            if(disableInRenderStatePass)
                                            {
                                                rdxsi.SetClipRectangle(rFrontFacingElementsFilter);
                                            }

                                            // The stencil is rebuilt for every point array,
                                            // because the previous pass's stencil may have been
                                            // cleared.
                                            if(fillRenderState != null)
                                            {
                                                rdxsi.ClearStencil();
                                                rdxsi.SetStencilState(stencilState3DClearArea);
                                                rdxsi.DrawStencilArea(fillRenderState);
                                                rdxsi.BeginStencilClipping();
                                            }

                                            if(!disableInRenderStatePass)
                                            {
                                                rdxsi.SetClipRectangle(rFrontFacingElementsFilter);
                                            }

                                            // The polyline uses the series line style, so any
                                            // width set by the GDI branch takes effect here. After
                                            // a successful draw the configured width is restored
                                            // and the render state is disposed.
                                            RenderStateDesc lineRenderState = rdxsi.PolylineDistributed(pointFloats, bLineChartLooping, lineSeries.m_lineStyle, true);
                                            if(lineRenderState != null)
                                            {
                                                rdxsi.DrawHandle(lineRenderState, true);
                                                lineSeries.m_lineStyle.m_dWidth = width0;
                                                lineRenderState.Dispose();
                                            }

                                            // The saved values are restored inside the list loop,
                                            // so each later array in lists starts again from the
                                            // saved transform value and OpenGL index.
                                            if(!bIntegerTransform)
                                            {
                                                lineSeries.dTransformValue = dSavedTransformValue;
                                                lineSeries.m_iOpenGLPointSeriesIndex = iSavedOpenGLIndex;
                                                if(freeformSeries != null)
                                                {
                                                    freeformSeries.m_iSavedOpenGLErrorBarXLineIndex = iSavedXErrorIndex;
                                                }
                                            }
                                        }
                                    }

                                    // Stencil clipping ends after the line pass, so the point
                                    // markers get a freshly built stencil.
                                    rdxsi.EndStencilClipping();

                                    // Render points
                                    if(lineSeries.m_bPointsVisible && lineSeries.m_iVisiblePointCount > 0)
                                    {
                                        // As with the line pass, the points' transform value and
                                        // OpenGL index are saved, then set to xMin and -1 for the
                                        // conversion, and restored once the markers are drawn. A
                                        // freeform series also has its point start index reset to
                                        // 0.
                                        double dSavedTransformValue = lineSeries.m_dPointsTransformValue;
                                        int iSavedOpenGLIndex = lineSeries.m_iOpenGLPointsIndex;

                                        lineSeries.m_dPointsTransformValue = xMin;
                                        lineSeries.m_iOpenGLPointsIndex = -1;

                                        if(lineSeries is FreeformPointLineSeries)
                                        {
                                            (lineSeries as FreeformPointLineSeries).m_iPointSeriesStartIndex = 0;
                                        }

                                        int[] pointColorsTemp = null;
                                        // The point conversion drops points closer together than
                                        // the series' point cull distance and returns per-point
                                        // colours in pointColorsTemp. These colours are passed to
                                        // the marker collection together with the colouring
                                        // target.
                                        PointFloat[] pointFloats = lineSeries.ConvertDoublePointsToFloatPointsForPointRendering(xMin, xMax, rdxkc, m_viewXY.m_iMarginLeft, m_viewXY.m_iMarginRight, 0, xMin, 1, lineSeries.m_pointCullDistance, out pointColorsTemp);

                                        if(disableInRenderStatePass)
                                        {
                                            rdxsi.SetClipRectangle(rFrontFacingElementsFilter);
                                        }

                                        if(fillRenderState != null)
                                        {
                                            rdxsi.ClearStencil();
                                            rdxsi.SetStencilState(stencilState3DClearArea);
                                            rdxsi.DrawStencilArea(fillRenderState);
                                            rdxsi.BeginStencilClipping();
                                        }

                                        if(!disableInRenderStatePass)
                                        {
                                            rdxsi.SetClipRectangle(rFrontFacingElementsFilter);
                                        }

                                        // Does series implement IPerPointColoredSeries?
                                        PointColoringTarget ct = (lineSeries is IPerPointColoredSeries) ? (lineSeries as IPerPointColoredSeries).PointColoringTaget : 0;

                                        rdxsi.DrawHandle(rdxsi.CreatePointMarkerCollection(pointFloats, ExtensionsClass.CreateFromSeriesMarkerPointShapeStyle(lineSeries.m_pointStyle), ct, pointColorsTemp), true);

                                        lineSeries.m_iOpenGLPointsIndex = iSavedOpenGLIndex;
                                        lineSeries.m_dPointsTransformValue = dSavedTransformValue;
                                    }

                                    // With the series drawn, the fill state is disposed and the
                                    // event markers are rendered, with wall side 0. The stencil is
                                    // then cleared and clipping ended, so the next series starts
                                    // with no mask.
                                    DrawData.Dispose(fillRenderState);
                                    this.RenderSeriesEvents(xMin, xMax, lineSeries, 0);
                                    rdxsi.ClearStencil();
                                    rdxsi.EndStencilClipping();

                                    // The statistics record xMin as the visible X minimum only for
                                    // series that reached this point.
                                    lineSeries.m_stat.VisibleXMin = xMin;
                                }
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Block series are drawn in two loops over blockSeriesList. The first lets each series
        /// compute its transformed values and colours and collects per-series axis and segment data
        /// into rdxse and mp. PackageAddBlockLine then builds one draw package from all of them.
        /// The second loop sets per-series clip, fill stencil, Y limits and line width, and submits
        /// each series right away when bActive3DGraph is true or once at the end otherwise.
        /// </summary>
        private void RenderBlockSeries(List<BlockSeriesBase> blockSeriesList, AxisX xAxis, double xMin, double xMax, int iEnumWallSide, int iTransformIndex)
        {
            bool bActive3DGraph = false;
            // CanRender decides whether anything is drawn at all and also reports through
            // bActive3DGraph which submission path is used.
            if(m_viewXY.CanRender<BlockSeriesBase>(xMin, xMax, rdxsi, iEnumWallSide, iTransformIndex, blockSeriesList, out bActive3DGraph) == false)
            {
                return;
            }

            RectangleRD graphRect;
            if(iEnumWallSide == 0)
            {
                graphRect = xAxis.m_graphRectBack;
            }
            else
            {
                graphRect = xAxis.m_graphRectFront;
            }

            YAxesLayout yAxisLayout = YAxesLayout.Layered;
            if(m_viewXY.m_axisLayout != null)
            {
                yAxisLayout = m_viewXY.m_axisLayout.m_YAxesLayout;
            }

            // The series batching flag is flipped here from its current value. It is set to false
            // at the end of the method whatever it was.
            rdxsi.SetSeriesBatching(!rdxsi.GetSeriesBatching());

            // This difference of rdxkc, rdxri and rdxrk is passed to each series' RenderLogic as
            // its upscaled width.
            int iUpscaledWidth = rdxkc - rdxri - rdxrk;
            bool bReversedDynamic = xAxis.m_bReversed;

            int iSeries = blockSeriesList.Count;

            // rdxse is kept between calls and only recreated when its AllStartIndex first
            // dimension no longer matches the series count. Each slot is indexed by the series
            // position in blockSeriesList.
            if(null == rdxse || rdxse.AllStartIndex.GetLength(0) != iSeries)
            {
                rdxse = new MultiSeriesCommonProperties(iSeries);
            }

            // These jagged arrays hold one slot per series. They are passed by ref to RenderLogic,
            // which fills the slot given by iSer, and the filled arrays are then handed to
            // PackageAddBlockLine.
            ColorRD[] lineColors = new ColorRD[iSeries];
            float[][] transformedYValues = new float[iSeries][];
            double[][,] transformedValues = new double[iSeries][,];
            float[][][] argbColors = new float[iSeries][][];
            float[][][,] zMats = new float[iSeries][][,];
            double[][][,] viewSpaceRelativeValues = new double[iSeries][][,];
            MultiSeriesProperties mp = new MultiSeriesProperties(iSeries);

            for(int iSer = 0; iSer < iSeries; iSer++)
            {
                // RenderLogic runs for every series in the list, including hidden ones, because
                // the package is built from the full set. Visibility is only checked in the second
                // loop.
                blockSeriesList[iSer].m_bSupportsSharedVariableDataBuffers = true;
                blockSeriesList[iSer].RenderLogic(xMin, xMax, iEnumWallSide, iTransformIndex, ref lineColors, ref transformedYValues, ref transformedValues, ref argbColors, ref zMats, ref viewSpaceRelativeValues, iUpscaledWidth, bReversedDynamic, rdxse, true, iSer);

                // The segment top and height collected into mp come from each series' own Y axis.
                // mp receives the same xMin and xMax for every series.
                blockSeriesList[iSer].YAxisUsed.GetGraphSegmentTopAndHeight(out float fSegmentTop, out float fSegmentHeight);

                rdxse.Color[iSer] = blockSeriesList[iSer].lineColor;
                mp.LimitToSegment[iSer] = blockSeriesList[iSer].m_eLimitYToSegment;
                mp.SegmentHeight[iSer] = fSegmentHeight;
                mp.SegmentTop[iSer] = fSegmentTop;
                mp.XAxis[iSer] = blockSeriesList[iSer].XAxisUsed;
                mp.YAxis[iSer] = blockSeriesList[iSer].YAxisUsed;
                mp.XMin[iSer] = xMin;
                mp.XMax[iSer] = xMax;
            }

            bool disableRenderStateSwitch = rdxsh.RenderStateType != RenderProcessType.StateBuildingForDirectX;

            DrawData package = null;
            rdxsi.PackageAddBlockLine(ref package, transformedValues, argbColors, viewSpaceRelativeValues, rdxse, mp);

            for(int iSer = 0; iSer < iSeries; iSer++)
            {
                BlockSeriesBase thisBlockSeries = blockSeriesList[iSer];
                if(thisBlockSeries.m_bVisible)
                {
                    if (thisBlockSeries.m_iAssignXAxisIndex >= 0 && thisBlockSeries.m_iAssignYAxisIndex >= 0)
                    {
                        // A series is considered when it has at least one block or CanRender
                        // allows it for this X span. Clipping, submission and event markers below,
                        // however, only run for series with more than one block.
                        if(thisBlockSeries.m_iBlockCount >= 1 || thisBlockSeries.CanRender(xMin, xMax))
                        {
                            AxisY thisYAxis = thisBlockSeries.YAxisUsed;
                            if (thisYAxis != null && thisBlockSeries.XAxisUsed != null)
                            {
                                int iRangeCount = xAxis.m_rangeInfo.m_ranges.Count;
                                bool bRangeIndexValid = (0 <= xAxis.m_iCurrentRangeIndex) && (xAxis.m_iCurrentRangeIndex < iRangeCount);
                                // When the current range index is invalid, yRange is a default
                                // value and is only used where bRangeIndexValid has already been
                                // checked.
                                YRange yRange = bRangeIndexValid ? xAxis.m_rangeInfo.m_ranges[xAxis.m_iCurrentRangeIndex] : default(YRange);

                                RectangleRD rFrontFacingElementsFilter = graphRect;
                                if(1 < thisBlockSeries.m_iBlockCount)
                                {
                                    thisYAxis.GetGraphSegmentTopAndHeight(out float graphSegmentTop, out float graphSegmentHeight);

                                    // With LimitYToSegment.Clip under a Stacked or Segmented
                                    // layout, the clip becomes the Y segment band. The band spans
                                    // the full graph border width, or the current range's X extent
                                    // when the border renders behind series and the range index is
                                    // valid, and is then intersected with the graph rectangle.
                                    if(thisBlockSeries.m_eLimitYToSegment == LimitYToSegment.Clip)
                                    {
                                        if(yAxisLayout == YAxesLayout.Stacked || yAxisLayout == YAxesLayout.Segmented)
                                        {
                                            RectangleRD rSegment = default(RectangleRD);
                                            if(!m_viewXY.Border.m_RenderBehindSeries || !bRangeIndexValid)
                                            {
                                                rSegment = new RectangleRD(m_viewXY.graphsBorder.Left, graphSegmentTop, m_viewXY.graphsBorder.Width, graphSegmentHeight);
                                            }
                                            else
                                            {
                                                rSegment = new RectangleRD(yRange.m_rect.X, graphSegmentTop, yRange.m_rect.Width, graphSegmentHeight);
                                            }

                                            rSegment.Intersect(graphRect);
                                            rFrontFacingElementsFilter = rSegment;
                                        }
                                    }

                                    if(iEnumWallSide == 0)
                                    {
                                        if((0 <= xAxis.m_iCurrentRangeIndex) && (xAxis.m_iCurrentRangeIndex < iRangeCount))
                                        {
                                            RectangleRD rCurRange = yRange.m_rect;
                                            rCurRange.Intersect(rFrontFacingElementsFilter);
                                            rFrontFacingElementsFilter = rCurRange;
                                        }
                                    }

                                    if(!(rFrontFacingElementsFilter.Width <= 0.0f))
                                    {
                                        // The clip/stencil order follows the same two-branch rule
                                        // as the line series, but here the clip is only set on the
                                        // 3D path. The batched path instead stores the clip in
                                        // rdxse.ClipRects.
                                        if (bActive3DGraph && disableRenderStateSwitch)
                                        {
                                            rdxsi.SetClipRectangle(rFrontFacingElementsFilter);
                                        }

                                        RenderStateDesc areaHandler = null;
                                        if(thisBlockSeries.m_fill != null)
                                        {
                                            // On the 3D path the fill area is drawn into the
                                            // stencil and disposed straight away. On the batched
                                            // path it is kept in rdxse.ClipAreas and used when the
                                            // whole batch is submitted.
                                            areaHandler = this.CreateAreaIntersectionState(thisBlockSeries, xMin, xMax, graphSegmentTop, graphSegmentHeight);

                                            if(bActive3DGraph)
                                            {
                                                rdxsi.SetStencilClearColor(rdxmq);
                                                rdxsi.ApplyStencilState(rdxsk);
                                                rdxsi.DrawStencilArea(areaHandler);
                                                rdxsi.BeginStencilClipping();
                                                object areaHandlerObject = areaHandler;
                                                DrawData.DisposeAndNull(ref areaHandlerObject);
                                            }
                                        }

                                        if (bActive3DGraph && !disableRenderStateSwitch)
                                        {
                                            rdxsi.SetClipRectangle(rFrontFacingElementsFilter);
                                        }

                                        // The default limits of double.MinValue and
                                        // double.MaxValue leave Y values unclamped. ClampToSegment
                                        // replaces them with the Y axis minimum and maximum,
                                        // stored in columns 0 and 1 of YAxisMinMax.
                                        double dMinY = double.MinValue;
                                        double dMaxY = double.MaxValue;
                                        if(thisBlockSeries.m_eLimitYToSegment == LimitYToSegment.ClampToSegment)
                                        {
                                            dMinY = thisBlockSeries.YAxisUsed.m_dMinimum;
                                            dMaxY = thisBlockSeries.YAxisUsed.m_dMaximum;
                                        }
                                        rdxse.YAxisMinMax[iSer, 0] = dMinY;
                                        rdxse.YAxisMinMax[iSer, 1] = dMaxY;

                                        float fSegmentLineWidth = (float)thisBlockSeries.m_dLineWidth;
                                        if (thisBlockSeries.IsHighlighted())
                                        {
                                            // A highlighted series is drawn 2 units wider than its
                                            // configured width, e.g. 1.5 becomes 3.5.
                                            fSegmentLineWidth += 2;
                                        }
                                        rdxse.LineWidth[iSer] = fSegmentLineWidth;

                                        if (bActive3DGraph)
                                        {
                                            rdxsi.SeriesMultiEntry(package, rdxse, disableRenderStateSwitch, iSer);
                                        }
                                        else
                                        {
                                            rdxse.ClipRects[iSer] = rFrontFacingElementsFilter;
                                            rdxse.ClipAreas[iSer] = areaHandler;
                                            rdxse.Fill = rdxqx;
                                            rdxse.StencilClearColor = rdxmq;
                                        }

                                        if(thisBlockSeries.m_fill != null)
                                        {
                                            rdxsi.EndStencilClipping();
                                        }

                                        if(bActive3DGraph)
                                        {
                                            this.RenderSeriesEvents(xMin, xMax, thisBlockSeries, iEnumWallSide);
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
            }

            // On the batched path every series is submitted in one call, with index -1 in place of
            // a single series index.
            if(!bActive3DGraph)
            {
                rdxsi.SeriesMultiEntry(package, rdxse, disableRenderStateSwitch, -1);
            }

            // Afterwards the clip is set back to the graph rectangle, batching is turned off and
            // cull mode is set to CounterClockwise for later drawing.
            rdxsi.SetClipRectangle(graphRect);
            rdxsi.SetSeriesBatching(false);
            rdxsi.SetRenderState(RenderState.CULLMODE, Cull.CounterClockwise);
        }

        /// <summary>
        /// Builds up to two render handlers, one for X error bars and one for Y error bars. Each
        /// handler is a single distributed polyline holding six points per error point. The list is
        /// empty for other series types, when points are not of type ErrorPoints, or when neither
        /// error direction is shown.
        /// </summary>
        private List<RenderStateDesc> CreateErrorBarRenderHandler(PointLineSeriesBase series, double xMinDouble, double xMaxDouble, int integerTransforms, double dTransformValue, int iDynamicXAxisIndex)
        {
            List<RenderStateDesc> errorRenderHandlers = new List<RenderStateDesc>();

            if (!(series is PointLineSeries || series is FreeformPointLineSeries))
            {
                return errorRenderHandlers;
            }

            // Get series capping- and stroke settings and check which errors are being shown.
            PointLineSeries pls = series as PointLineSeries;
            FreeformPointLineSeries fpls = series as FreeformPointLineSeries;
            ErrorBarSettings ebs = null;
            PointsType pointsType = PointsType.Normal;
            if (pls != null)
            {
                ebs = pls.m_errorBarSettings;
                pointsType = pls.m_pointsType;
            }
            else
            {
                ebs = fpls.m_errorBarSettings;
                pointsType = fpls.m_pointsType;
            }

            //in the beginning of this function we already check to see that it's a PointLineSeries of
            //a FreeformPointLineSeries, so we're not checking it again here
            if (ebs != null && pointsType == PointsType.ErrorPoints && (ebs.m_bShowXError || ebs.m_bShowYError))
            {
                int pointCap = ebs.m_iEndLength;

                SeriesErrorPoint[] errorPoints = null;

                if ((pls != null))
                {
                    // The series' error bar indices and dynamic X axis index are saved, set to
                    // starting values (X 0, Y -1, xMinDouble) for CalculateErrorPoints, then
                    // restored. The series therefore ends in the same state it was in before the
                    // call.
                    int tempOpenGLErrorBarXLineIndexSaving = pls.m_iSavedOpenGLErrorBarXLineIndex;
                    int tempOpenGLErrorBarYLineIndexSaving = pls.m_iSavedOpenGLErrorBarYLineIndex;
                    double tempDynamicXAxisInditSaving = pls.DynamicXAxisIndex;

                    pls.m_iSavedOpenGLErrorBarXLineIndex = 0;
                    pls.m_iSavedOpenGLErrorBarYLineIndex = -1;
                    pls.DynamicXAxisIndex = xMinDouble;

                    errorPoints = pls.CalculateErrorPoints(xMinDouble, xMaxDouble, rdxkc, m_viewXY.m_iMarginLeft, m_viewXY.m_iMarginRight, integerTransforms, dTransformValue, iDynamicXAxisIndex);

                    pls.m_iSavedOpenGLErrorBarXLineIndex = tempOpenGLErrorBarXLineIndexSaving;
                    pls.m_iSavedOpenGLErrorBarYLineIndex = tempOpenGLErrorBarYLineIndexSaving;
                    pls.DynamicXAxisIndex = tempDynamicXAxisInditSaving;
                }
                else
                {
                    // A freeform series only needs its error bar start index reset to 0 around the
                    // calculation.
                    int tempStartIndexSaving = fpls.errorBarForPointSeriesStartIndex;
                    fpls.errorBarForPointSeriesStartIndex = 0;
                    errorPoints = fpls.CalculateErrorPoints(xMinDouble, xMaxDouble, rdxkc, m_viewXY.m_iMarginLeft, m_viewXY.m_iMarginRight, integerTransforms, dTransformValue, iDynamicXAxisIndex);
                    fpls.errorBarForPointSeriesStartIndex = tempStartIndexSaving;
                }

                int errorPointsCount = 0;
                if (errorPoints != null)
                {
                    errorPointsCount = errorPoints.Length;
                }

                if (ebs.m_bShowXError && errorPointsCount > 0)
                {
                    {
                        // Each error point yields three point pairs: the horizontal bar, the cap
                        // at the minus end and the cap at the plus end.
                        PointFloat[] errorPointsArray = new PointFloat[errorPointsCount * 6];
                        float fXThickness = ebs.m_iXThickness / 2f;

                        for (int i = 0; i < errorPointsCount; i++)
                        {
                            float x0 = (float)errorPoints[i].X;
                            float y0 = (float)errorPoints[i].Y;

                            // Horizontal
                            errorPointsArray[i * 6].X = (float)(x0 - errorPoints[i].ErrorXMinus + fXThickness);
                            errorPointsArray[i * 6].Y = y0;
                            errorPointsArray[i * 6 + 1].X = (float)(x0 + errorPoints[i].ErrorXPlus - fXThickness);
                            errorPointsArray[i * 6 + 1].Y = y0;

                            // Vertical
                            errorPointsArray[i * 6 + 2].X = (float)(x0 - errorPoints[i].ErrorXMinus);
                            // pointCap is an int, so pointCap / 2 is integer division. With a cap
                            // length of 5, a cap runs from y0 - 2 to y0 + 3.
                            errorPointsArray[i * 6 + 2].Y = y0 - pointCap / 2;
                            errorPointsArray[i * 6 + 3].X = (float)(x0 - errorPoints[i].ErrorXMinus);
                            errorPointsArray[i * 6 + 3].Y = errorPointsArray[i * 6 + 2].Y + pointCap;

                            errorPointsArray[i * 6 + 4].X = (float)(x0 + errorPoints[i].ErrorXPlus);
                            errorPointsArray[i * 6 + 4].Y = errorPointsArray[i * 6 + 2].Y;
                            errorPointsArray[i * 6 + 5].X = (float)(x0 + errorPoints[i].ErrorXPlus);
                            errorPointsArray[i * 6 + 5].Y = errorPointsArray[i * 6 + 3].Y;
                        }

                        LineStyle errorLineStyle = new LineStyle(null);
                        errorLineStyle.m_dWidth = ebs.m_iXThickness;
                        errorLineStyle.lineColor = ebs.m_XErrorColor;
                        // A highlighted series blends the error colour 50 toward a highlight
                        // colour: rdxjh for Blink highlighting, which also increments rdxjz, or
                        // the default highlight colour otherwise.
                        if(series.IsHighlighted())
                        {
                            if(series.m_mouseHighlight == Highlight.Blink)
                            {
                                rdxjz++;
                                errorLineStyle.lineColor = errorLineStyle.lineColor.CalculateGradient(rdxjh, 50.0);
                            }
                            else
                            {
                                errorLineStyle.lineColor = errorLineStyle.lineColor.CalculateGradient(ExtensionsClass.ToColorRD(DefaultColors.Highlight), 50.0);
                            }
                        }

                        errorRenderHandlers.Add(rdxsi.PolylineDistributed(errorPointsArray, true, errorLineStyle, true));
                        errorLineStyle.Dispose();
                    }
                }

                if (ebs.m_bShowYError && errorPoints != null && 0 < errorPointsCount)
                {
                    {
                        PointFloat[] errorPointsArray = new PointFloat[errorPointsCount * 6];
                        // The half-thickness inset is negated on a reversed Y axis, so the
                        // vertical bar is still shortened toward y0 rather than lengthened.
                        float fYThickness = ebs.m_iYThickness / 2f;
                        if (series.YAxisUsed.m_bReversed)
                        {
                            fYThickness = -fYThickness;
                        }

                        for (int i = 0; i < errorPointsCount; i++)
                        {
                            float x0 = (float)errorPoints[i].X;
                            float y0 = (float)errorPoints[i].Y;

                            // Vertical and horisontals of the bar.
                            errorPointsArray[i * 6].X = x0;
                            errorPointsArray[i * 6].Y = (float)(y0 + errorPoints[i].ErrorYPlus - fYThickness);
                            errorPointsArray[i * 6 + 1].X = x0;
                            errorPointsArray[i * 6 + 1].Y = (float)(y0 - errorPoints[i].ErrorYMinus + fYThickness);

                            errorPointsArray[i * 6 + 2].X = x0 - pointCap / 2;
                            errorPointsArray[i * 6 + 2].Y = (float)(y0 + errorPoints[i].ErrorYPlus);
                            errorPointsArray[i * 6 + 3].X = errorPointsArray[i * 6 + 2].X + pointCap;
                            errorPointsArray[i * 6 + 3].Y = (float)(y0 + errorPoints[i].ErrorYPlus);

                            errorPointsArray[i * 6 + 4].X = errorPointsArray[i * 6 + 2].X;
                            errorPointsArray[i * 6 + 4].Y = (float)(y0 - errorPoints[i].ErrorYMinus);
                            errorPointsArray[i * 6 + 5].X = errorPointsArray[i * 6 + 3].X;
                            errorPointsArray[i * 6 + 5].Y = (float)(y0 - errorPoints[i].ErrorYMinus);
                        }

                        LineStyle errorLineStyle = new LineStyle(null);
                        errorLineStyle.m_dWidth = ebs.m_iYThickness;
                        errorLineStyle.lineColor = ebs.m_YErrorColor;
                        if (series.IsHighlighted())
                        {
                            if (series.m_mouseHighlight == Highlight.Blink)
                            {
                                rdxjz++;
                                errorLineStyle.lineColor = errorLineStyle.lineColor.CalculateGradient(rdxjh, 50);
                            }
                            else
                            {
                                errorLineStyle.lineColor = errorLineStyle.lineColor.CalculateGradient(ExtensionsClass.ToColorRD(DefaultColors.Highlight), 50);
                            }
                        }

                        errorRenderHandlers.Add(rdxsi.PolylineDistributed(errorPointsArray, true, errorLineStyle, true));
                        errorLineStyle.Dispose();
                    }
                }
            }

            return errorRenderHandlers;
        }

        /// <summary>
        /// Draw SeriesEventMarkers
        /// </summary>
        /// <param name="xMin"></param>
        /// <param name="xMax"></param>
        /// <param name="series"></param>
        /// <param name="iEnumWallSide"></param>
        private void RenderSeriesEvents(double xMin, double xMax, SeriesBaseXY series, int iEnumWallSide)
        {
            if (!series.CheckYAxes(m_viewXY))
            {
                series.CheckAxisIds2(m_viewXY);
            }

            if (!m_viewXY.CheckAxisXIndex(series))
            {
                throw new ChartException(this, MessageType.InvalidAxisIndexForSeries, ErrorMessages.InvalidAxisIndexForLineSeriesSeriesEvents, false);
            }
            if (!m_viewXY.CheckAxisYIndex(series))
            {
                throw new ChartException(this, MessageType.InvalidAxisIndexForSeries, ErrorMessages.InvalidAxisIndexForLineSeriesSeriesEvents2, false);
            }

            if (series.YAxisUsed == null || series.XAxisUsed == null)
            {
                return;
            }

            // Get 'YAxis' top and height values
            series.YAxisUsed.GetGraphSegmentTopAndHeight(out float yAxisTop, out float yaAxisHeight);

            // These flags are set through ref by RenderMarkerLogic. They are reported once, after
            // all markers are processed, as Information messages.
            bool bIgnoreNullResolverDataWarningWithoutLog = false;
            bool bIgnoreIsNotTrackableWarningWithoutLog = false;
            // Marker texts are collected in two lists according to the clip they need, and each
            // list is drawn in one batch after the markers.
            List<Arction.RenderingDefinitions.BatchTextDrawItem> auxPosTextDrawBatchList = new List<BatchTextDrawItem>();
            List<Arction.RenderingDefinitions.BatchTextDrawItem> surfPosTextDrawBatchList = new List<BatchTextDrawItem>();

            IList<SeriesEventMarker> eventMarkers = new List<SeriesEventMarker>();
            ExtremeDataAccessClass extremeDataAccess = null;
            bool bLinked = false;
            // HighLow, ProgressiveSingleLine, block and stock series supply extreme-value data to
            // the markers. Stock series leave bLinked false.
            if(series is PointLineSeriesBase)
            {
                PointLineSeriesBase pointLineSeries = series as PointLineSeriesBase;
                if(pointLineSeries.m_listSeriesEventMarkers != null)
                {
                    var list = pointLineSeries.m_listSeriesEventMarkers;
                    eventMarkers = list ?? new List<SeriesEventMarker>();
                }

                if(series is HighLowSeriesBase)
                {
                    extremeDataAccess = new ExtremeDataAccessClass((series as HighLowSeriesBase).m_extremeValues);
                }
                else if(series is ProgressiveSingleLineSeriesBase)
                {
                    extremeDataAccess = new ExtremeDataAccessClass((series as ProgressiveSingleLineSeriesBase).m_extremeValues);
                }

                bLinked = pointLineSeries.m_bLinked;
            }
            else if(series is BlockSeriesBase)
            {
                BlockSeriesBase blockSeries = series as BlockSeriesBase;
                if(blockSeries.m_listSeriesEventMarkers != null)
                {
                    var list = blockSeries.m_listSeriesEventMarkers;
                    eventMarkers = list ?? new List<SeriesEventMarker>();
                }

                extremeDataAccess = new ExtremeDataAccessClass(blockSeries.m_extremeValues);
                bLinked = blockSeries.m_bLinked;
            }
            else if(series is StockSeries)
            {
                StockSeries stockSeries = series as StockSeries;
                if(stockSeries.m_listSeriesEventMarkers != null)
                {
                    var list = stockSeries.m_listSeriesEventMarkers;
                    eventMarkers = list ?? new List<SeriesEventMarker>();
                }

                extremeDataAccess = new ExtremeDataAccessClass(stockSeries.m_extremeValues);
            }

            if(eventMarkers.Count > 0)
            {
                // The clip in effect on entry is kept so markers clipped inside the graph, and
                // their texts, can be drawn with it again.
                RectangleRD actualGraphRect = rdxsi.GetClipRectangle();

                // Starting pixel values are derived from rdxkc, rdxri and rdxrk. xAxisLast is null
                // at this point and the X axis was checked non-null above, so
                // CalculatePixelProperties runs and replaces these values.
                int iDynamicXAxisPixel = rdxkc - rdxri - rdxrk;
                float fXAxisMinPixel = rdxri;
                float fXAxisMaxPixel = rdxkc - rdxrk;

                AxisX xAxisLast = null;
                double xMinSaved = 0.0, xMaxSaved = 0.0, yMinSaved = 0.0;

                if(series.XAxisUsed != xAxisLast)
                {
                    this.CalculatePixelProperties(series, xMin, xMax, iEnumWallSide, ref iDynamicXAxisPixel, ref fXAxisMinPixel, ref fXAxisMaxPixel, out xAxisLast, ref xMinSaved, ref xMaxSaved, out yMinSaved);
                }

                foreach (SeriesEventMarker marker in eventMarkers)
                {
                    bool hasSecondPoint = false;

                    if (marker != null)
                    {
                        marker.CheckAxisIds2(series);
                    }

                    float firstPoint, firstPointY, secondPointY;
                    // RenderMarkerLogic returns whether the marker is drawn and gives its X pixel
                    // and one or two Y pixels. When hasSecondPoint is set, the same shape is drawn
                    // a second time at secondPointY.
                    if(marker.RenderMarkerLogic(extremeDataAccess, m_viewXY, series, xAxisLast, xMin, xMax, iEnumWallSide, 1, iDynamicXAxisPixel, fXAxisMinPixel, fXAxisMaxPixel, yAxisTop, yaAxisHeight, yMinSaved, xMinSaved, xMaxSaved, bLinked,
                                                ref bIgnoreNullResolverDataWarningWithoutLog, ref bIgnoreIsNotTrackableWarningWithoutLog, out hasSecondPoint, out firstPoint, out firstPointY, out secondPointY))
                    {
                        // Markers that are not clipped inside the graph are drawn with an empty
                        // clip rectangle, and their texts go to the aux list. Clipped markers use
                        // the saved graph clip and the surface list.
                        if(!marker.m_bClipInsideGraph)
                        {
                            rdxsi.SetClipRectangle(RectangleRD.Empty);
                            this.RenderMarkerShape<SeriesMarkerPointShapeStyle>(firstPoint, firstPointY, marker, iEnumWallSide, ref auxPosTextDrawBatchList, false);
                            if(hasSecondPoint)
                            {
                                this.RenderMarkerShape<SeriesMarkerPointShapeStyle>(firstPoint, secondPointY, marker, iEnumWallSide, ref auxPosTextDrawBatchList, false);
                            }
                        }
                        else
                        {
                            rdxsi.SetClipRectangle(actualGraphRect);
                            this.RenderMarkerShape<SeriesMarkerPointShapeStyle>(firstPoint, firstPointY, marker, iEnumWallSide, ref surfPosTextDrawBatchList, false);
                            if(hasSecondPoint)
                            {
                                this.RenderMarkerShape<SeriesMarkerPointShapeStyle>(firstPoint, secondPointY, marker, iEnumWallSide, ref surfPosTextDrawBatchList, false);
                            }
                        }
                    }
                }

                // Each text batch is drawn with the same clip its markers used.
                if (0 < auxPosTextDrawBatchList.Count)
                {
                    rdxsi.SetClipRectangle(RectangleRD.Empty);
                    rdxsi.DrawBatchTextDrawItems(auxPosTextDrawBatchList);
                }

                if(surfPosTextDrawBatchList.Count > 0)
                {
                    rdxsi.SetClipRectangle(actualGraphRect);
                    rdxsi.DrawBatchTextDrawItems(surfPosTextDrawBatchList);
                }

                if(bIgnoreNullResolverDataWarningWithoutLog == true)
                {
                    this.LCMsgHandler(MessageSeverity.Information, MessageType.InvalidSeriesResolverDataWithSeriesEventMarker,
                        this, ErrorMessages.InvalidSeriesResolverDataWithSeriesEventMarker, "", false, null);
                }

                if(bIgnoreIsNotTrackableWarningWithoutLog == true)
                {
                    this.LCMsgHandler(MessageSeverity.Information, MessageType.SeriesIsNotTrackable, this, ErrorMessages.SeriesNotTrackable, "", false, null);
                }
            }
        }
    }
}
