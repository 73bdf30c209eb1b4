/*
 * Computes the pixel layout of the XY graph's Y-axis segments, fits the axes to the data (with an
 * optional locked aspect ratio or a map fit), finds which series and Y axes belong together, and
 * releases rendering resources. GetGraphSegmentInfo reads the precalculated positions of the Y
 * axes or of the axis-layout segments. ZoomToFit frees series draw data, changes axis ranges and
 * invalidates the rendering device. The Free* methods form a cascade: FreeDrawData(renderingType)
 * stores the target type, then the parameterless FreeDrawData frees bar series, series,
 * annotations, legend boxes, cursors and the data cursor before calling the base class. Many steps
 * set m_rd.m_bRedraw and m_autoLabelLocator.m_bRecalculate so the next render rebuilds from
 * scratch. Dispose releases owned lists and objects and then nulls the fields, and the
 * OnDeserialized handler recreates the transient lists and helpers.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Runtime.Serialization;
using System.Windows;
using Arction.RenderingDefinitions;
using Arction.RenderingEngine;
using Arction.Wpf.ChartingMVVM.Axes;
using Arction.Wpf.ChartingMVVM.Annotations;
using Arction.Wpf.ChartingMVVM.EventMarkers;
using Arction.Wpf.ChartingMVVM.Maps;
using Arction.Wpf.ChartingMVVM.SeriesXY;
using Arction.Wpf.ChartingMVVM.TypeConverters;

namespace Arction.Wpf.ChartingMVVM.Views.ViewXY
{
    /// <summary>
    /// [表y:XY图形视图]仅用于绘制二维图表。
    /// </summary>
    [Serializable]
    [TypeConverter(typeof(GeneralTypeConverter))]
    [Description("XY graph view. Allows super-fast data visualization in XY graph.")]
    public partial class ViewXY : View2D
    {
        /// <summary>
        /// 获取图形段信息。
        /// </summary>
        [Description("Gets graph segment info.")]
        public GraphSegmentInfo GetGraphSegmentInfo()
        {
            // Without a rendering device or at least one Y axis, this object is returned as
            // constructed, and none of its segment arrays or heights are assigned here.
            GraphSegmentInfo res = new GraphSegmentInfo();
            if (m_rd != null && m_listYAxes != null && m_listYAxes.Count >= 1)
            {
                // These defaults (20 pixel gap, Layered layout, auto-shrink on) apply only when no
                // axis layout object exists; otherwise the layout's own values replace them.
                int iSegmentsGap = 20;
                YAxesLayout layout = YAxesLayout.Layered;
                bool bAutoShrinkFreeSpace = true;
                var dynamicSegmentCount = 0;

                if (m_axisLayout != null)
                {
                    iSegmentsGap = m_axisLayout.m_iSegmentsGap;
                    layout = m_axisLayout.m_YAxesLayout;
                    bAutoShrinkFreeSpace = m_axisLayout.m_bAutoShrinkSegmentsGap;

                    if (m_axisLayout.m_listYAxisSegments != null)
                    {
                        // For the Segmented layout the segment count is the number of segment
                        // objects defined in the axis layout, and it stays 0 when that list is
                        // null.
                        dynamicSegmentCount = m_axisLayout.m_listYAxisSegments.Count;
                    }
                }

                // Stacked gives one segment per Y axis. Layered shares one segment. Segmented
                // keeps the count taken from the layout's segment list.
                if (layout == YAxesLayout.Stacked)
                {
                    dynamicSegmentCount = m_listYAxes.Count;
                }
                else if (layout == YAxesLayout.Layered)
                {
                    dynamicSegmentCount = 1;
                }

                // The usable height lies between the top and bottom margins, less one pixel on
                // each side. For example, a 600 pixel height with a top margin of 40 and a bottom
                // margin of 60 gives 498, and the first segment starts at 41.
                res.GraphHeight = m_rd.m_iHeight - m_iMarginBottom - m_iMarginTop - 2;

                res.FirstSegmentTop = m_iMarginTop + 1;

                // This ends up equal to the number of Y axes. It is kept as a float so the stacked
                // height division below is done in floating point.
                float fAllSpaces = 0;
                if (m_listYAxes != null)
                {
                    foreach (var axis in m_listYAxes)
                    {
                        fAllSpaces = fAllSpaces + 1;
                    }
                }

                res.SegmentCount = 1;

                // Layered returns one entry per Y axis even though dynamicSegmentCount is 1 here.
                // Each entry's top and bottom come from that axis's precalculated top and height,
                // so the entries can overlap.
                if (layout == YAxesLayout.Layered)
                {
                    res.SegmentCount =(int) fAllSpaces;

                    res.SegmentTops = new float[res.SegmentCount];
                    res.SegmentBottoms = new float[res.SegmentCount];

                    for (int i = 0; i < res.SegmentCount; i++)
                    {
                        res.SegmentTops[i] = m_listYAxes[i].m_preCalculatedMinY;
                        res.SegmentBottoms[i] = res.SegmentTops[i] + m_listYAxes[i].m_preCalculatedHeight;
                    }
                }
                else if (layout == YAxesLayout.Segmented && dynamicSegmentCount <= 1 ||
                         layout == YAxesLayout.Stacked && fAllSpaces <= 1)
                {
                    // This single-segment case covers Segmented with zero or one defined segment
                    // and Stacked with a single axis. With no defined segments, the top falls back
                    // to the margin edge; otherwise it uses the first axis's precalculated top.
                    // SegmentCount stays at 1.
                    if (dynamicSegmentCount == 0)
                    {
                        res.SegmentTops = new float[1] { m_iMarginTop + 1 };
                    }
                    else
                    {
                        res.SegmentTops = new float[1] { m_listYAxes[0].m_preCalculatedMinY };
                    }

                    // The bottom is measured from FirstSegmentTop, which is still margin top + 1
                    // at this point, plus the first axis's precalculated height.
                    res.SegmentBottoms = new float[1] { res.FirstSegmentTop + m_listYAxes[0].m_preCalculatedHeight };
                }
                else if (layout == YAxesLayout.Stacked)
                {
                    // Stacked with two or more axes starts from the full graph height and
                    // subtracts one gap between each pair of axes.
                    float fYRendHeightInclSpaces = res.GraphHeight;

                    if (fAllSpaces > 1)
                    {
                        // Worked example: with GraphHeight 498, three axes and a 20 pixel gap, the
                        // gaps take 2 × 20 = 40 pixels, and each axis gets (498 − 40) / 3 ≈
                        // 152.67, which rounds to 153.
                        var iAllSpacesHeight = (fAllSpaces - 1) * iSegmentsGap;

                        float fAllAxesHeight = (fYRendHeightInclSpaces - iAllSpacesHeight) /
                                               fAllSpaces;
                        int iAxHeight;
                        iAxHeight = (int)(MathRoutines.RoundToInt(fAllAxesHeight));

                        if (iAxHeight <= 1 && bAutoShrinkFreeSpace)
                        {
                            // When the rounded axis height is 1 pixel or less and auto-shrink is
                            // on, the gap is tried at every smaller value down to 0. The loop
                            // stops at the first gap that leaves each axis more than 1 pixel. With
                            // a gap of 0, the whole height is divided evenly.
                            for (int i = iSegmentsGap - 1; i >= 0; i--)
                            {
                                iAllSpacesHeight = (fAllSpaces - 1) * i;
                                fAllAxesHeight = (fYRendHeightInclSpaces - iAllSpacesHeight) /
                                                 fAllSpaces;

                                if (fAllAxesHeight > 1)
                                {
                                    //fits now
                                    break;
                                }
                            }
                        }
                    }

                    // The stacked arrays hold one entry per axis, in list order. Each top and
                    // bottom is taken from that axis's precalculated top and height.
                    res.SegmentCount = (int)fAllSpaces;
                    res.SegmentTops = new float[res.SegmentCount];
                    res.SegmentBottoms = new float[res.SegmentCount];

                    int iD = res.SegmentCount - 1;
                    {
                        for (int i = 0; i <= iD; i++)
                        {
                            res.SegmentTops[i] = m_listYAxes[i].m_preCalculatedMinY;
                            res.SegmentBottoms[i] = res.SegmentTops[i] + m_listYAxes[i].m_preCalculatedHeight;
                        }
                    }
                }
                else if (layout == YAxesLayout.Segmented)
                {
                    // This branch is reached only when dynamicSegmentCount is 2 or more, a value
                    // that can come only from the layout's segment list. So m_axisLayout and its
                    // list are non-null here, and each segment supplies its own m_fMinY and
                    // m_fHeight.
                    res.SegmentCount = dynamicSegmentCount;

                    res.SegmentTops = new float[dynamicSegmentCount];
                    res.SegmentBottoms = new float[dynamicSegmentCount];

                    for (int i = 0; i < dynamicSegmentCount; i++)
                    {
                        res.SegmentTops[i] = m_axisLayout.m_listYAxisSegments[i].m_fMinY;
                        res.SegmentBottoms[i] = res.SegmentTops[i] + m_axisLayout.m_listYAxisSegments[i].m_fHeight;
                    }

                    res.FirstSegmentTop = m_axisLayout.m_listYAxisSegments[0].m_fMinY;
                }

                // Whenever at least one segment was produced, the first segment's top replaces the
                // earlier FirstSegmentTop value, so the two always agree.
                if (res.SegmentTops.Length > 0)
                {
                    res.FirstSegmentTop = res.SegmentTops[0];
                }
            }

            return res;
        }

        /// <summary>
        /// 视图自动缩放。适应所有轴，以便显示所有系列数据。
        /// </summary>
        [Description("View autoscale. Fits all axes so that all series data is shown.")]
        public void ZoomToFit()
        {
            // Without a rendering device there is nothing to measure or redraw, so the fit is
            // skipped entirely.
            if (m_rd == null)
            {
                return;
            }

            m_rd.SelectManagedGraphics();

            // Series draw data is freed without the buffering flag, so every series rebuilds its
            // geometry against the new ranges on the next render.
            FreeSeriesDrawData(false);

            // When a map type is active, the map is fitted to its stored fit bounds and the
            // axis-based fit below is skipped. Fit takes its arguments in the order left, bottom,
            // right, top.
            if (m_map != null && m_map.m_mapType != Map.MapType.None)
            {
                double l = m_map.m_dFitLeft;
                double r = m_map.m_dFitRight;
                double b = m_map.m_dFitBottom;
                double t = m_map.m_dFitTop;
                m_map.m_useAxes = true;
                m_map.Fit(l, b, r, t);
            }
            // normal 2D data graph
            else
            {
                // In AutoStretch mode each axis is fitted on its own, so X and Y scales are
                // unrelated. Axes that have no owner yet are attached to this view first, so the
                // fit can reach the view's series.
                if (m_zoomPanOptions.m_aspectRatio.m_aspectRatio == ViewAspectRatio.AutoStretch)
                {
                    if (m_listXAxes != null)
                    {
                        foreach (var axis in m_listXAxes)
                        {
                            if (axis.m_owner == null)
                            {
                                axis.UpdateOwner(this);
                            }
                            bool improvedStartEnd;
                            axis.Fit(out improvedStartEnd, false);
                        }
                    }

                    if (m_listYAxes != null)
                    {
                        foreach (var axis in m_listYAxes)
                        {
                            bool temp;
                            bool bIgnoreZeros = m_zoomPanOptions.m_bIgnoreZerosInLogFit;
                            //ranges might be not updated
                            if (axis.m_owner == null)
                            {
                                axis.UpdateOwner(this);
                            }
                            // Y axes fit through UpdateExtremesFromData, which receives the
                            // configured margin in pixels and the option to ignore zeros on
                            // logarithmic fits.
                            axis.UpdateExtremesFromData(true, 0, m_zoomPanOptions.m_iViewFitYMarginPixels, out temp, false, bIgnoreZeros, false, 0, 0);
                        }
                    }
                }
                // aspect ratio mode is on
                else
                {
                    // In an aspect-ratio mode only the single X/Y pair named by the option indices
                    // is fitted. If either index is negative or past the end of its list (a null
                    // list counts as empty), the view is only invalidated and the method returns
                    // before the auto-label reset.
                    AspectRatioOptions options = m_zoomPanOptions.m_aspectRatio;
                    // no valid AR options, do not set aspect ratio
                    if (options.m_iXAxisIndex < 0 || (m_listXAxes?.Count ?? 0) <= options.m_iXAxisIndex ||
                        options.m_iYAxisIndex < 0 || (m_listYAxes?.Count ?? 0) <= options.m_iYAxisIndex)
                    {
                        m_rd.Invalidate(true);
                        return;
                    }

                    AxisX axisX = m_listXAxes?[options.m_iXAxisIndex];
                    AxisY axisY = m_listYAxes?[options.m_iYAxisIndex];
                    bool temp;
                    bool bIgnoreZeros = m_zoomPanOptions.m_bIgnoreZerosInLogFit;
                    // Both axes of the pair are first fitted to the data. One range is then
                    // widened so that the data-to-pixel ratio matches the desired aspect ratio.
                    axisX.Fit(out temp, true);

                    axisY.UpdateExtremesFromData(true, 0, m_zoomPanOptions.m_iViewFitYMarginPixels, out temp, true, bIgnoreZeros, false, 0, 0);
                    var middleY = (axisY.m_dMaximum + axisY.m_dMinimum) / 2d;

                    // desired AR
                    var arDesired = (double)(m_rd.m_iWidth - m_iMarginLeft - m_iMarginRight) / (m_rd.m_iHeight - m_iMarginTop - m_iMarginBottom);
                    // The desired ratio starts as the plot area's pixel width divided by its
                    // height; an 800 × 400 plot area gives 2.0. Manual multiplies this by the
                    // user's ratio, and AutoLatitude corrects it for the vertical data midpoint
                    // through the map helper.
                    var arOption = options.m_aspectRatio;
                    if (ViewAspectRatio.Manual == arOption)
                    {
                        arDesired = options.m_dManualAspectRatioWH * arDesired;
                    }
                    else if (ViewAspectRatio.AutoLatitude == arOption)
                    {
                        arDesired = Map.GetCorrectedLatitudeAspectRatio(arDesired, middleY);
                    }

                    var xRangeW = axisX.m_dMaximum - axisX.m_dMinimum;
                    var yRangeW = axisY.m_dMaximum - axisY.m_dMinimum;
                    var middleX = (axisX.m_dMaximum + axisX.m_dMinimum) / 2d;

                    var newMinimumX = xRangeW;
                    var newMinimumY = yRangeW;

                    // Only one range is grown at first. For example, with arDesired = 2, an X
                    // range of 10 and a Y range of 10, the X range becomes 10 × 2 = 20 and the Y
                    // range stays 10.
                    if (arDesired < 1.0)
                    {
                        newMinimumY = xRangeW / arDesired;
                    }
                    else
                    {
                        newMinimumX = yRangeW * arDesired;
                    }

                    // don't let anything to disappear
                    if (newMinimumY < yRangeW)
                    {
                        newMinimumY = yRangeW;
                        newMinimumX = newMinimumY * arDesired;
                    }

                    if (newMinimumX < xRangeW)
                    {
                        newMinimumX = xRangeW;
                        newMinimumY = newMinimumX / arDesired;
                    }

                    // center the view
                    axisX.m_dMinimum = middleX - newMinimumX / 2;
                    // The new limits are centred on the fitted midpoints. Each limit is written
                    // both to the field and, via SetCurrentValue, to the matching dependency
                    // property, which changes the effective value without replacing a binding set
                    // on it.
                    axisX.SetCurrentValue(AxisX.MinimumProperty, axisX.m_dMinimum);
                    axisX.m_dMaximum = middleX + newMinimumX / 2;
                    axisX.SetCurrentValue(AxisX.MaximumProperty, axisX.m_dMaximum);
                    axisY.m_dMinimum = middleY - newMinimumY / 2;
                    axisY.SetCurrentValue(AxisY.MinimumProperty, axisY.m_dMinimum);
                    axisY.m_dMaximum = middleY + newMinimumY / 2;
                    axisY.SetCurrentValue(AxisY.MaximumProperty, axisY.m_dMaximum);
                }
                
            }


            // Auto-label pointers are reset because the ranges changed, and the full invalidate
            // then forces a redraw.
            if (m_autoLabelLocator != null)
            {
                m_autoLabelLocator.ResetAutoLabelPointers();
            }

            m_rd.Invalidate(true);
        }

        /// <summary>
        /// 获取位于指定图形段索引上的Y轴列表。
        /// </summary>
        public IList<AxisY> GetYAxesInSegment(int segmentIndex)
        {
            // With no axis layout, or with the Layered layout, every Y axis shares the single
            // segment. The view's own list object is returned in that case, not a copy.
            if (m_axisLayout == null)
            {
                return m_listYAxes;
            }
            
            if (m_axisLayout.m_YAxesLayout == YAxesLayout.Layered)
            {
                return m_listYAxes;
            }
            // Stacked pairs segment index i with Y axis i. A negative index, an index past the
            // end, or a null axis list yields an empty list, because the lifted comparison against
            // a null count is false.
            if (m_axisLayout.m_YAxesLayout == YAxesLayout.Stacked)
            {
                //assume that the same YAxis index is also the segment index
                var axesList = new List<AxisY>();
                if (segmentIndex >= 0 && segmentIndex < m_listYAxes?.Count)
                {
                    axesList.Add(m_listYAxes[segmentIndex]);
                }
                return axesList;
            }
            // Segmented collects every axis whose m_iSegmentIndex equals the requested index.
            // Several axes can share one segment, and a negative index returns an empty list.
            if (m_axisLayout.m_YAxesLayout == YAxesLayout.Segmented)
            {
                var axesList = new List<AxisY>();
                if (m_listYAxes != null)
                {
                    foreach (var y in m_listYAxes)
                    {
                        if (segmentIndex >= 0 && y.m_iSegmentIndex == segmentIndex)
                        {
                            axesList.Add(y);
                        }
                    }
                }
                return axesList;
            }

            // A layout value other than Layered, Stacked or Segmented returns null rather than an
            // empty list.
            return null;
        }

        /// <summary>
        /// Disposes each X axis's trigger point buffers and nulls the references. This leaves no
        /// disposed buffer reachable for a later draw, and a later call finds nothing left to
        /// dispose.
        /// </summary>
        internal void DisposePreparedGraphicsForAxesX()
        {
            if (m_listXAxes == null)
            {
                return;
            }

            foreach (var axisX in m_listXAxes)
            {
                if (axisX.m_triggering != null)
                {
                    DrawData.Dispose(axisX.m_triggering.m_glBufferXPoints);
                    DrawData.Dispose(axisX.m_triggering.m_glBufferYPoints);
                    axisX.m_triggering.m_glBufferXPoints = null;
                    axisX.m_triggering.m_glBufferYPoints = null;
                }
            }
        }

        /// <summary>
        /// 获取视图中位于图形段中的所有持久系列渲染层。
        /// </summary>
        public List<PersistentSeriesRenderingLayerBase> GetPersistentSeriesRenderingLayers()
        {
            // Returns the view's own list reference, so changes the caller makes to it affect the
            // view directly.
            return m_persistentSeriesRenderingLayers;
        }

        internal override void UpdateMarginIfAxisScrollbarsVisible()
        {
            // The base margin update runs first, so every 2D series then adjusts its ranges
            // against the margins already updated.
            base.UpdateMarginIfAxisScrollbarsVisible();

            foreach (var series in this.GetAll2DSeries())
            {
                series.RotateRangesMarginIfNeeded();
            }
        }

        /// <summary>
        /// Only AxisY and AxisX arguments have their draw data freed; any other AxisBase type is
        /// left untouched.
        /// </summary>
        internal void DisposeGraphics(AxisBase bTemp)
        {
            if (bTemp is AxisY)
            {
                bTemp.FreeDrawData();
            }
            else if (bTemp is AxisX)
            {
                bTemp.FreeDrawData();
            }
        }

        /// <summary>
        /// Frees draw data on every Y axis and then every X axis. m_rd is used without a null
        /// check, so a rendering device must exist, and redraw is requested only when
        /// CanRestore(false) reports true.
        /// </summary>
        internal override void FreeAxesDrawData()
        {
            if (this.m_listYAxes != null)
            {
                foreach (var axis in m_listYAxes)
                {
                    axis.FreeDrawData();
                }
            }
            if (this.m_listXAxes != null)
            {
                foreach (var axis in m_listXAxes)
                {
                    axis.FreeDrawData();
                }
            }

            if (m_rd.CanRestore(false))
            {
                m_rd.m_bRedraw = true;
            }
        }

        internal void FreeDrawData(RenderingRenderTargetType renderingType)
        {
            // The rendering type is stored before the cascade because the parameterless
            // FreeDrawData reads m_renderingType to decide whether to free buffered data.
            m_renderingType = renderingType;

            this.FreeDrawData();

            //dispose managed textures
            if (m_rd != null && m_rd.m_rd is RenderingEngineBase && this.m_persistentSeriesRenderingLayers != null)
            {
                // A texture id of −1 means no texture is held. Persistent-layer textures are
                // disposed for every rendering type, while the buffer texture is disposed only
                // when rendering to a Buffer target. Each id is reset to −1 so it is not disposed
                // twice.
                var re = m_rd.m_rd as RenderingEngineBase;

                foreach (var layer in this.m_persistentSeriesRenderingLayers)
                {
                    if (layer.m_iPersistentId >= 0)
                    {
                        re.DisposeTexture(layer.m_iPersistentId);
                        layer.m_iPersistentId = -1;
                    }
                    if (renderingType == RenderingRenderTargetType.Buffer)
                    {
                        if (layer.m_iTextureIdBuffer >= 0)
                        {
                            re.DisposeTexture(layer.m_iTextureIdBuffer);
                            layer.m_iTextureIdBuffer = -1;
                        }
                    }
                }
            }
        }

        internal override void FreeDrawData()
        {
            // Order of release: bar series, all 2D series (buffered when the target is Buffer),
            // annotations, legend boxes, zoom rectangle data, cursor texts, the data cursor, the
            // full series set via FreeAllSeriesDrawData, and finally the base view.
            this.FreeBarSeriesDrawData();
            this.FreeSeriesDrawData(m_renderingType == RenderingRenderTargetType.Buffer);
            this.FreeAnnotationsDrawData(m_renderingType);

            //dispose legend boxes
            if (this.m_listLegendBoxes != null)
            {
                foreach (var legendBox in m_listLegendBoxes)
                {
                    if (legendBox != null)
                    {
                        legendBox.FreeDrawData();
                    }
                }
            }

            if (m_zoomPanOptions != null)
            {
                m_zoomPanOptions.FreeRectData();
            }

            // Each cursor's text object is disposed and its reference nulled, so it can only be
            // used again after it is created anew.
            if (m_listCursors != null)
            {
                foreach (var curs in m_listCursors)
                {
                    if (curs.m_curSysText != null)
                    {
                        curs.m_curSysText.Dispose();
                        curs.m_curSysText = null;
                    }
                }
            }

            if (m_dataCursor != null)
            {
                m_dataCursor.FreeDrawData(m_renderingType);
            }

            FreeAllSeriesDrawData(m_renderingType == RenderingRenderTargetType.Buffer);

            base.FreeDrawData();
        }

        /// <summary>
        /// Both the zoom-out and zoom rectangle fills release their draw data before the base class
        /// frees its own zoom data.
        /// </summary>
        protected override void FreeZoomDrawData()
        {
            if (m_zoomPanOptions != null)
            {
                if (m_zoomPanOptions.ZoomOutRectFill != null)
                {
                    m_zoomPanOptions.ZoomOutRectFill.FreeDrawData();
                }
                if (m_zoomPanOptions.ZoomRectFill != null)
                {
                    m_zoomPanOptions.ZoomRectFill.FreeDrawData();
                }
            }

            base.FreeZoomDrawData();
        }

        /// <summary>
        /// Bar series are freed without buffering. The auto-label locator is then flagged to
        /// recalculate on the next render.
        /// </summary>
        internal void FreeBarSeriesDrawData()
        {
            //dispose all bar series 
            if (m_listBarSeries != null)
            {
                foreach (var series in m_listBarSeries)
                {
                    series.FreeDrawData(false);
                }
            }

            if (m_autoLabelLocator != null)
            {
                m_autoLabelLocator.m_bRecalculate = true;
            }
        }

        /// <summary>
        /// Frees every non-null 2D series. The bBuffering flag is passed through to each series and
        /// also controls whether the band-line fill buffers at the end are released.
        /// </summary>
        internal override void FreeSeriesDrawData(bool bBuffering = false)
        {
            foreach (var serie in this.GetAll2DSeries())
            {
                if (serie != null)
                {
                    serie.FreeDrawData(bBuffering);
                }
            }

            if (m_autoLabelLocator != null)
            {
                if (m_autoLabelLocator.m_elementsArrows != null)
                {
                    m_autoLabelLocator.FreeArrows();
                }
            }

            // Batch text items are disposed before the lists are cleared, so no cleared item is
            // dropped without being disposed; the cleared lists stay allocated for reuse.
            if (m_batchTextBottom != null)
            {
                foreach (var item in m_batchTextBottom)
                {
                    item.Dispose();
                }
            }
            if (m_batchTextTop != null)
            {
                foreach (var item in m_batchTextTop)
                {
                    item.Dispose();
                }
            }

            if (m_batchTextBottom != null)
            {
                m_batchTextBottom.Clear();
            }

            if (m_batchTextTop != null)
            {
                m_batchTextTop.Clear();
            }

            // Setting m_bRedraw and m_bRecalculate makes the next render rebuild geometry and
            // label placement instead of reusing what was just freed.
            if (m_rd != null)
            {
                m_rd.m_bRedraw = true;
            }

            //force recalculations
            if (m_autoLabelLocator != null)
            {
                m_autoLabelLocator.m_bRecalculate = true;
            }

            if (m_listChartEventMarkers != null)
            {
                foreach (var m in m_listChartEventMarkers)
                {
                    m.FreeDrawData(false);
                }
            }

            // The band-line fill and area buffers are released only on a buffered free.
            // DisposeAndNull also clears each field through its ref argument.
            if (bBuffering)
            {
                DrawData.DisposeAndNull(ref m_glLinesBandFill);
                DrawData.DisposeAndNull(ref m_glBandLinesFillAreasPointData);
                DrawData.DisposeAndNull(ref m_glBandLinesFillAreasColorData);
                DrawData.DisposeAndNull(ref m_glBandLinesFillAreasIndexData);
            }
        }

        /// <summary>
        /// Passes the rendering target type to every annotation, so each annotation can decide
        /// which of its own resources to release.
        /// </summary>
        internal void FreeAnnotationsDrawData(RenderingRenderTargetType renderingTargetType)
        {
            if (this.m_listAnnotations != null)
            {
                foreach (var a in m_listAnnotations)
                {
                    a.FreeDrawData(renderingTargetType);
                }
            }
        }

        /// <summary>
        /// Frees only the series bound to the given Y axis, then requests a redraw when
        /// CanRestore(false) allows it and flags the auto-label locator to recalculate. Like
        /// FreeAxesDrawData, it requires a non-null m_rd.
        /// </summary>
        void FreeYAxisRenderingLevels(AxisY axY)
        {
            foreach (var serie in this.GetSeriesOfAxisY(axY))
            {
                serie.FreeDrawData(false);
            }

            if (this.m_rd.CanRestore(false))
            {
                this.m_rd.m_bRedraw = true;
            }

            if (this.m_autoLabelLocator != null)
            {
                this.m_autoLabelLocator.m_bRecalculate = true;
            }
        }

        void FreeXAxisRenderingLevels(AxisX axX, bool bExcludeAutoScrollSeries)
        {
            foreach (var serieBase in this.GetSeriesOfAxisX(axX))
            {
                // When bExcludeAutoScrollSeries is true, series implementing IRealtimeShiftable
                // keep their draw data; every other series of this X axis is freed.
                if (!(serieBase is IRealtimeShiftable && bExcludeAutoScrollSeries))
                {
                    serieBase.FreeDrawData(false);
                }
            }

            if (this.m_rd.CanRestore(false))
            {
                this.m_rd.m_bRedraw = true;
            }

            if (this.m_autoLabelLocator != null)
            {
                this.m_autoLabelLocator.m_bRecalculate = true;
            }
        }

        /// <summary>
        /// Any aspect-ratio mode other than AutoStretch forces HorizontalAndVertical regardless of
        /// the configured mode. Under AutoStretch the configured mode is returned unchanged.
        /// </summary>
        protected RectangleZoomMode GetValidZoomDirection()
        {
            RectangleZoomMode zoomMode = m_zoomPanOptions.m_rectangleZoomMode;

            if (m_zoomPanOptions.m_aspectRatio.m_aspectRatio != ViewAspectRatio.AutoStretch)
            {
                if (RectangleZoomMode.HorizontalAndVertical != zoomMode)
                {
                    zoomMode = RectangleZoomMode.HorizontalAndVertical;
                }
            }

            return zoomMode;
        }

        /// <summary>
        /// 获取分配给指定Y轴的系列列表。
        /// </summary>
        [Description("Get list of series having the given Y-axis assigned.")]
        public IList<SeriesBaseXY> GetSeriesOfAxisY(AxisY axisY)
        {
            // The list is preallocated to the total series count plus four. A series whose Y axis
            // reference is still null is first attached to this view, and matching is by
            // reference.
            var list = new List<SeriesBaseXY>(this.m_iTotalSeriesCount + 4);

            foreach (var serie in this.GetAll2DSeries())
            {
                if (serie != null)
                {
                    if (serie.m_axisY == null)
                    {
                        serie.UpdateOwner(this);
                    }
                    if (serie.m_axisY == axisY)
                    {
                        list.Add(serie);
                    }
                }
            }

            return list;
        }

        /// <summary>
        /// 获取分配给指定X轴的系列列表。
        /// </summary>
        [Description("Get list of series having the given X-axis assigned.")]
        public IList<SeriesBaseXY> GetSeriesOfAxisX(AxisX axisX)
        {
            // Works like GetSeriesOfAxisY but compares the X axis reference, again resolving
            // owners for series whose axis is still null before the comparison.
            var list = new List<SeriesBaseXY>();

            foreach (var serie in this.GetAll2DSeries())
            {
                if (serie != null)
                {
                    if (serie.m_axisX == null)
                    {
                        serie.UpdateOwner(this);
                    }
                    if (serie.m_axisX == axisX)
                    {
                        list.Add(serie);
                    }
                }
            }

            return list;
        }

        protected override void Dispose(bool disposing)
        {
            // Trigger zooms are cleared whether or not disposing is true; the owned objects below
            // are disposed only when disposing is true.
            if (m_triggerZooms != null)
            {
                m_triggerZooms.Clear();
            }
            if (disposing)
            {
                this.m_listTempAll2DSeries = null;

                if (m_listBands != null)
                {
                    m_listBands.DisposeAndClearList();
                }
                if (m_listAreaSeries != null)
                {
                    m_listAreaSeries.DisposeAndClearList();
                }
                if (m_listBarSeries != null)
                {
                    m_listBarSeries.DisposeAndClearList();
                }
                if (m_listConstantLineSeries != null)
                {
                    m_listConstantLineSeries.DisposeAndClearList();
                }
                if (m_listFreeformPointLineSeries != null)
                {
                    m_listFreeformPointLineSeries.DisposeAndClearList();
                }
                if (m_listHighLowSeries != null)
                {
                    m_listHighLowSeries.DisposeAndClearList();
                }
                if (m_listIntensityGridSeries != null)
                {
                    m_listIntensityGridSeries.DisposeAndClearList();
                }
                if (m_listIntensityMeshSeries != null)
                {
                    m_listIntensityMeshSeries.DisposeAndClearList();
                }
                if (m_listLineCollections != null)
                {
                    m_listLineCollections.DisposeAndClearList();
                }
                if (m_listPointLineSeries != null)
                {
                    m_listPointLineSeries.DisposeAndClearList();
                }
                if (m_listPolygonSeries != null)
                {
                    m_listPolygonSeries.DisposeAndClearList();
                }
                if (m_listSampleDataBlockSeries != null)
                {
                    m_listSampleDataBlockSeries.DisposeAndClearList();
                }
                if (m_listLiteLineSeries != null)
                {
                    m_listLiteLineSeries.DisposeAndClearList();
                }
                if (m_listLiteFreeformLineSeries != null)
                {
                    m_listLiteFreeformLineSeries.DisposeAndClearList();
                }
                if (m_listDigitalLineSeries != null)
                {
                    m_listDigitalLineSeries.DisposeAndClearList();
                }
                if (m_listSampleDataSeries != null)
                {
                    m_listSampleDataSeries.DisposeAndClearList();
                }
                if (m_listStockStickSeries != null)
                {
                    m_listStockStickSeries.DisposeAndClearList();
                }

                if (m_listXAxes != null)
                {
                    m_listXAxes.DisposeAndClearList();
                }
                if (m_listYAxes != null)
                {
                    m_listYAxes.DisposeAndClearList();
                }

                if (m_listAnnotations != null)
                {
                    m_listAnnotations.DisposeAndClearList();
                }

                if (m_zoomPanOptions != null)
                {
                    m_zoomPanOptions.Dispose();
                }

                if (m_map != null)
                {
                    if (m_arrayMapItems != null)
                    {
                        // Every map item is removed from the map before the map itself is
                        // disposed, and the item array is dropped.
                        foreach (var items in m_arrayMapItems)
                        {
                            if (items != null)
                            {
                                foreach (var item in items)
                                {
                                    m_map.RemoveMapItem(item);
                                }
                            }
                        }

                        m_arrayMapItems = null;
                    }
                    m_map.Dispose();
                }

                if (m_persistentSeriesRenderingLayers != null)
                {
                    m_persistentSeriesRenderingLayers.DisposeItemsAndClear();
                }

                m_listLegendBoxes.DisposeAndClearList();

                if (m_autoLabelLocator != null)
                {
                    m_autoLabelLocator.Dispose();
                }

                if (m_axisLayout != null)
                {
                    m_axisLayout.Dispose();
                }

                if (m_barViewOptions != null)
                {
                    m_barViewOptions.Dispose();
                }

                if (m_batchTextGeneric != null)
                {
                    m_batchTextGeneric.ClearAndDisposeAll();
                }
                if (m_listChartEventMarkers != null)
                {
                    m_listChartEventMarkers.DisposeAndClearList();
                }
                if (m_listCursors != null)
                {
                    m_listCursors.DisposeAndClearList();
                }
                if (m_batchTextBottom != null)
                {
                    m_batchTextBottom.ClearAndDisposeAll();
                }
                if (m_batchTextTop != null)
                {
                    m_batchTextTop.ClearAndDisposeAll();
                }
                if (m_batchTextGridY != null)
                {
                    m_batchTextGridY.ClearAndDisposeAll();
                }
                if (m_batchTextEvents != null)
                {
                    m_batchTextEvents.ClearAndDisposeAll();
                }

                if (m_glLinesBandFill != null)
                {
                    m_glLinesBandFill.Dispose();
                }
                if(m_glBandLinesFillAreasPointData != null)
                {
                    m_glBandLinesFillAreasPointData.Dispose();
                }
                if(m_glBandLinesFillAreasColorData != null )
                {
                    m_glBandLinesFillAreasColorData.Dispose();
                }
                if (m_glBandLinesFillAreasIndexData != null)
                {
                    m_glBandLinesFillAreasIndexData.Dispose();
                }

                if (m_dataCursor != null)
                {
                    m_dataCursor.Dispose();
                }
            }
            // This runs on both the disposing and non-disposing paths, and the flag tells it
            // whether to release buffered data.
            FreeAllSeriesDrawData(disposing);

            // These fields are nulled on both paths, so the view cannot reach any of them after
            // Dispose. The base class is disposed last.
            m_batchTextGeneric = null;
            m_batchTextBottom = null;
            m_batchTextTop = null;
            m_batchTextGridY = null;
            m_autoLabelLocator = null;
            m_axisLayout = null;
            m_barViewOptions = null;
            m_pointBuf = null;
            m_cursorMarkersCurTimestamps = null;
            m_cursorMarkersCurYValues = null;
            m_listLegendBoxes = null;
            m_map = null;
            m_zoomPanOptions = null;
            m_renderHelper = null;
            m_batchTextEvents = null;
            m_glLinesBandFill = null;
            m_glBandLinesFillAreasPointData = null;
            m_glBandLinesFillAreasColorData = null;
            m_glBandLinesFillAreasIndexData = null;
            m_dataCursor = null;
            base.Dispose(disposing);
        }

        /// <summary>
        /// Only clears the list and disposes none of its items; a null list is ignored.
        /// </summary>
        static void DisposeAndClearList(System.Collections.IList list)
        {
            if (list != null)
            {
                list.Clear();
            }
        }

        /// <summary>
        /// After deserialization, this handler creates the batch text lists (capacity 50 each), the
        /// render helper and a zoom history stack (capacity 10), and turns on rendering of X
        /// annotations over the axes.
        /// </summary>
        [OnDeserialized]
        void SetValuesOnDeserialized(StreamingContext context)
        {
            m_batchTextGridY = new List<BatchTextDrawItem>(50);
            m_batchTextTop = new List<BatchTextDrawItem>(50);
            m_batchTextBottom = new List<BatchTextDrawItem>(50);
            m_batchTextGeneric = new List<BatchTextDrawItem>(50);
            m_renderXAnnotationsOverAxes = true;
            m_renderHelper = new RenderHelper();
            m_zoomRangeChangeHistory = new Stack<List<RangeChangeInfo>>(10);
        }
    }
}
