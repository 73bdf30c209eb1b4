/*
 * Computes the Y-axis segment geometry of the XY view, fits axis ranges to the data, looks up axes
 * and series by segment or axis, and releases cached draw data at several levels before disposal.
 * The free methods form a chain: FreeDrawData(MethodCalledFrom) stores the reason in
 * eCalledFromUpdateMinMax, and the parameterless FreeDrawData reads that field to decide how much
 * to free across bar series, 2D series, annotations, legends, cursors, the data cursor and bitmap
 * textures. Most free paths also raise the chart's m_bInvalidateSeriesPending flag and the label
 * locator's m_bRecalculate flag, so the next draw rebuilds what was released. ZoomToFit aborts
 * drawing, frees series draw data, rewrites axis ranges and then redraws. Dispose releases every
 * owned collection and nulls the fields, and an OnDeserialized hook recreates the state that
 * serialization does not restore.
 */
namespace Arction.WinForms.Charting.Views.ViewXY
{
    using System;
    using System.Collections;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.Linq;
    using Arction.WinForms.Charting;
    using Arction.WinForms.Charting.Annotations;
    using Arction.WinForms.Charting.Axes;
    using Arction.WinForms.Charting.EventMarkers;
    using Arction.WinForms.Charting.Maps;
    using Arction.WinForms.Charting.SeriesXY;
    using Arction.WinForms.Charting.TypeConverters;
    using Arction.RenderingEngine;
    using Arction.RenderingDefinitions;
    using System.Runtime.CompilerServices;

    /// <summary>
    /// XY graph view. Allows super-fast data visualization in XY graph.
    /// </summary>
    [Serializable]
    [TypeConverter(typeof(GeneralTypeConverter))]
    [Description("XY graph view. Allows super-fast data visualization in XY graph.")]
    public partial class ViewXY : View2D
    {
        /// <summary>
        /// Gets graph segment info.
        /// </summary>
        [Description("Gets graph segment info.")]
        public GraphSegmentInfo GetGraphSegmentInfo()
        {
            // A fresh info is returned unchanged when the view has no chart or no Y axes, so
            // callers receive whatever a new GraphSegmentInfo holds.
            GraphSegmentInfo info = new GraphSegmentInfo();

            if (_chart == null || m_listYAxes == null || m_listYAxes.Count < 1)
            {
                return info;
            }

            // Defaults apply when no axis layout object exists: a 20-pixel gap, Layered layout and
            // auto-shrinking enabled.
            int SegmentsGap = 20;
            YAxesLayout YAxesLayout = YAxesLayout.Layered;
            bool bAutoShrinkSegmentsGap = true;
            int iSegmentCount = 0;
            if (this.m_axisLayout != null)
            {
                SegmentsGap = this.m_axisLayout.m_iSegmentsGap;
                YAxesLayout = this.m_axisLayout.m_YAxesLayout;
                bAutoShrinkSegmentsGap = this.m_axisLayout.m_bAutoShrinkSegmentsGap;
                if (this.m_axisLayout.m_listYAxisSegments != null)
                {
                    iSegmentCount = this.m_axisLayout.m_listYAxisSegments.Count;
                }
            }
            // The segment count depends on the layout. Stacked gives one segment per Y axis,
            // Layered gives a single shared segment, and Segmented keeps the count of defined Y
            // axis segments.
            if (YAxesLayout == YAxesLayout.Stacked)
            {
                iSegmentCount = this.m_listYAxes.Count;
            }
            else if (YAxesLayout == YAxesLayout.Layered)
            {
                iSegmentCount = 1;
            }

            // The plot height leaves one pixel inside each margin. For example, a 600-pixel chart
            // with a top margin of 40 and a bottom margin of 60 gives 600 - 60 - 40 - 2 = 498 and
            // a first segment top of 41.
            info.GraphHeight = _chart.Height - this.m_iMarginBottom - this.m_iMarginTop - 2;
            info.FirstSegmentTop = this.m_iMarginTop + 1;

            // Ends equal to the Y axis count, which is at least one here because of the early
            // return above.
            float axesCount = 0;

            foreach (AxisY axisY in this.m_listYAxes ?? Enumerable.Empty<AxisY>())
            {
                axesCount++;
            }
            info.SegmentCount = 1;

            // In Layered mode the arrays still hold one top/bottom pair per Y axis, taken from
            // each axis's stored internal_Top and internal_viHeight, even though iSegmentCount was
            // set to one.
            if (YAxesLayout == YAxesLayout.Layered)
            {
                info.SegmentCount = (int)axesCount;
                info.SegmentTops = new float[(int)info.SegmentCount];
                info.SegmentBottoms = new float[info.SegmentCount];
                for (int i = 0; i < info.SegmentCount; i++)
                {
                    info.SegmentTops[i] = this.m_listYAxes[i].internal_Top;
                    info.SegmentBottoms[i] = info.SegmentTops[i] + this.m_listYAxes[i].internal_viHeight;
                }
            }
            else if ((YAxesLayout == YAxesLayout.Segmented && iSegmentCount <= 1) || (YAxesLayout == YAxesLayout.Stacked && axesCount <= 1))
            {
                // Single segment. With no defined segments (Segmented with an empty segment list),
                // the top falls back to just inside the top margin; otherwise it is the first
                // axis's top. The bottom adds the first axis's height to FirstSegmentTop, which
                // still holds the margin-based top at this point.
                if (iSegmentCount == 0)
                {
                    info.SegmentTops = new float[] { this.m_iMarginTop + 1 };
                }
                else
                {
                    info.SegmentTops = new float[] { this.m_listYAxes[0].internal_Top };
                }
                info.SegmentBottoms = new float[] { info.FirstSegmentTop + this.m_listYAxes[0].internal_viHeight };
            }
            else if (YAxesLayout == YAxesLayout.Stacked)
            {
                // Reached only for Stacked with two or more axes.
                float totalHeight = info.GraphHeight;
                if (axesCount > 1)
                {
                    float totalAxisGapHeight = (axesCount - 1) * SegmentsGap;

                    // The gap search runs only when the rounded per-axis height would be one pixel
                    // or less and auto-shrinking is on. For example, with height 40, three axes
                    // and gap 20, (40 - 40) / 3 rounds to 0, so the loop tries gap 19 ((40 - 38) /
                    // 3 = 0.67) and stops at gap 18 ((40 - 36) / 3 = 1.33 > 1).
                    if (MathRoutines.RoundToInt((totalHeight - totalAxisGapHeight) / (float)axesCount) <= 1 && bAutoShrinkSegmentsGap)
                    {
                        //Try to reduce SegmentGap so that all axes remain in view
                        for (int i = SegmentsGap - 1; i >= 0; i--)
                        {
                            float totalAxisGapHeight_new = (axesCount - 1) * i;
                            if ((totalHeight - totalAxisGapHeight_new) / (float)axesCount > 1f)
                            {
                                break;
                            }
                        }
                    }
                }

                // Stacked segment positions are read from the axes themselves, one pair per axis
                // in list order.
                info.SegmentCount = (int)axesCount;
                info.SegmentTops = new float[(int)info.SegmentCount];
                info.SegmentBottoms = new float[info.SegmentCount];
                for (int i = 0; i <= info.SegmentCount - 1; i++)
                {
                    info.SegmentTops[i] = this.m_listYAxes[i].internal_Top;
                    info.SegmentBottoms[i] = info.SegmentTops[i] + this.m_listYAxes[i].internal_viHeight;
                }
            }
            else if (YAxesLayout == YAxesLayout.Segmented)
            {
                // Segment positions come from the layout's segment objects. This branch is reached
                // only with two or more segments, so index 0 exists.
                info.SegmentCount = iSegmentCount;
                info.SegmentTops = new float[iSegmentCount];
                info.SegmentBottoms = new float[iSegmentCount];
                for (int i = 0; i < iSegmentCount; i++)
                {
                    info.SegmentTops[i] = this.m_axisLayout.m_listYAxisSegments[i].internal_top;
                    info.SegmentBottoms[i] = info.SegmentTops[i] + this.m_axisLayout.m_listYAxisSegments[i].internal_height;
                }
                info.FirstSegmentTop = this.m_axisLayout.m_listYAxisSegments[0].internal_top;
            }

            // Whichever branch ran, FirstSegmentTop ends up as the first entry's top, overriding
            // the margin-based value.
            if (info.SegmentTops.Length > 0)
            {
                info.FirstSegmentTop = info.SegmentTops[0];
            }
            return info;
        }

        /// <summary>
        /// View autoscale. Fits all axes so that all series data is shown.
        /// </summary>
        [Description("View autoscale. Fits all axes so that all series data is shown.")]
        public void ZoomToFit()
        {
            //Chart not yet initiated . Cannot fit data
            if (_chart == null)
            {
                return;
            }

            // Drawing in progress is aborted before any range changes. Series draw data is then
            // freed with false, which keeps the shared event marker draw data.
            _chart.AbortDraw();

            this.FreeSeries2DDrawData_slow(false);

            //Map zoom to fit.
            if (m_map != null && m_map.m_mapType != MapType.NoMap)
            {
                // A map view fits to its current geographic bounds instead of to the series data;
                // m_doFitCounter is set just before the fit.
                double lon1 = m_map.internal_west;
                double lon2 = m_map.internal_east;
                double lat1 = m_map.internal_south;
                double lat2 = m_map.internal_north;

                m_map.m_doFitCounter = true;

                m_map.Fit(lon1, lat1, lon2, lat2);
            }
            //Normal fit.
            else if (this.m_zoomPanOptions.m_aspectRatio.m_aspectRatio == ViewAspectRatio.Ignore)
            {
                foreach (AxisX axisX in this.m_listXAxes ?? Enumerable.Empty<AxisX>())
                {
                    // Axes without a cached value converter are initialized before fitting.
                    if (axisX.m_converterCached == null)
                    {
                        axisX.ValueConversionInitialize(this);
                    }
                    axisX.Fit(out _, false);
                }
                foreach (AxisY axisY in this.m_listYAxes ?? Enumerable.Empty<AxisY>())
                {
                    bool ok;
                    bool ignoreZeros = m_zoomPanOptions.m_bIgnoreZerosInLogFit;

                    if (axisY.m_converterCached == null)
                    {
                        axisY.ValueConversionInitialize(this);
                    }
                    // Each Y axis is fitted using the view's pixel margin setting and the option
                    // for ignoring zeros in log fits; the ok result is discarded.
                    axisY.Fit(true, 0, this.m_zoomPanOptions.m_iViewFitYMarginPixels, out ok, false, ignoreZeros, false, 0, 0);
                }
            }
            //Aspect-ratio fit.
            else
            {
                AspectRatioOptions options = this.m_zoomPanOptions.m_aspectRatio;

                // If either configured axis index is out of range, no fit happens and the view is
                // only redrawn.
                if (options.m_iXAxisIndex < 0 || this.m_listXAxes == null || this.m_listXAxes.Count <= options.m_iXAxisIndex || options.m_iYAxisIndex < 0 || this.m_listYAxes == null || this.m_listYAxes.Count <= options.m_iYAxisIndex)
                {
                    _chart.DrawView(true);
                    return;
                }

                AxisX xAxis = m_listXAxes != null ? m_listXAxes[options.m_iXAxisIndex] : null;
                AxisY yAxis = this.m_listYAxes != null ? this.m_listYAxes[options.m_iYAxisIndex] : null;

                bool ok;
                bool ignoreZeros = this.m_zoomPanOptions.m_bIgnoreZerosInLogFit;
                xAxis.Fit(out ok, true);
                yAxis.Fit(true, 0, this.m_zoomPanOptions.m_iViewFitYMarginPixels, out ok, true, ignoreZeros, false, 0, 0);

                //Use this to zoom to the center of all data
                double yCenter = (yAxis.m_dMaximum + yAxis.m_dMinimum) / 2;

                //Calculate view aspect-ratio from the graph area
                double viewAR = (_chart.Width - this.m_iMarginLeft - this.m_iMarginRight) / (double)(_chart.Height - this.m_iMarginTop - this.m_iMarginBottom);

                // viewAR is the plot area's width over its height. For example, a 900x500 chart
                // with 50-pixel margins on every side gives 800 / 400 = 2. Manual mode scales it
                // by the configured width/height ratio, AutoLatitude adjusts it for the latitude
                // at yCenter, and other modes keep it as is.
                switch (options.m_aspectRatio)
                {
                    case (ViewAspectRatio.Manual):
                        viewAR = options.m_dManualAspectRatioWH * viewAR;
                        break;

                    case (ViewAspectRatio.AutoLatitude):
                        //Calculate Mercator platt square latitude scaling to make the 
                        //view X axis dimensions to match geographical area exactly.
                        viewAR = Map.GetAutomaticMercatorPlattSquareAspectRatioScaling(viewAR, yCenter);
                        break;
                }

                // Ranges and centres are taken after both axes have been fitted, so they describe
                // the data extent.
                double xRange = xAxis.m_dMaximum - xAxis.m_dMinimum;
                double yRange = yAxis.m_dMaximum - yAxis.m_dMinimum;
                double xCenter = (xAxis.m_dMaximum + xAxis.m_dMinimum) / 2;

                double newXRange = xRange;
                double newYRange = yRange;

                // The range along the shorter screen direction is stretched to match viewAR, and
                // the two checks below can only widen ranges, so the fitted data stays in view.
                // For example, xRange 10, yRange 10 and viewAR 2 give newXRange 20. With xRange
                // 30, yRange 10 and viewAR 2, newXRange 20 is below 30, so it becomes 30 and
                // newYRange becomes 15.
                if (viewAR < 1)
                {
                    newYRange = xRange / viewAR;
                }
                else
                {
                    newXRange = yRange * viewAR;
                }

                //For regular aspect rations, zoom out the axes so that there's empty space
                if (newYRange < yRange)
                {
                    newYRange = yRange;
                    newXRange = newYRange * viewAR;
                }
                if (newXRange < xRange)
                {
                    newXRange = xRange;
                    newYRange = newXRange / viewAR;
                }

                // Both axes are re-centred on the midpoints of the fitted data using the new
                // spans.
                xAxis.m_dMinimum = xCenter - newXRange / 2;
                xAxis.Maximum = xCenter + newXRange / 2;
                yAxis.m_dMinimum = yCenter - newYRange / 2;
                yAxis.Maximum = yCenter + newYRange / 2;
            }

            // Labels are relocated for the new ranges before the final redraw.
            if (this.m_autoLabelLocator != null)
            {
                m_autoLabelLocator.GetLabels();
            }

            _chart.DrawView(true);
        }

        /// <summary>
        /// Gets list of y-axes in given segment.
        /// </summary>
        /// <param name="segmentIndex"></param>
        /// <returns></returns>
        public IList<AxisY> GetYAxesInSegment(int segmentIndex)
        {
            // Without a layout object, or in Layered mode, the view's own Y axis list is returned,
            // not a copy, whatever segmentIndex is.
            if (m_axisLayout == null)
            {
                return this.m_listYAxes; //Return all axes
            }

            if (m_axisLayout.m_YAxesLayout == YAxesLayout.Layered)
            {
                return this.m_listYAxes; //Return all axes
            }
            else if (m_axisLayout.m_YAxesLayout == YAxesLayout.Stacked)
            {
                // Stacked: segment i holds only the i-th axis, and an out-of-range index gives an
                // empty list.
                List<AxisY> listRet = new List<AxisY>();
                if (segmentIndex >= 0 && segmentIndex < (this.m_listYAxes != null ? this.m_listYAxes.Count : 0))
                {
                    listRet.Add(this.m_listYAxes[segmentIndex]);
                }
                return listRet;
            }
            else if (m_axisLayout.m_YAxesLayout == YAxesLayout.Segmented)
            {
                // Segmented: the list holds every axis whose segment index equals segmentIndex, in
                // list order. A negative index gives an empty list.
                List<AxisY> listRet = new List<AxisY>();
                foreach (AxisY yAxis in this.m_listYAxes ?? Enumerable.Empty<AxisY>())
                {
                    if (segmentIndex >= 0 && yAxis.m_iSegmentIndex == segmentIndex)
                    {
                        listRet.Add(yAxis);
                    }
                }
                return listRet;
            }

            // Any other layout value yields null.
            return null;
        }

        /// <summary>
        /// Disposes each X axis's triggering draw data and nulls both references so they are
        /// created again later; axes without triggering are skipped.
        /// </summary>
        internal void FreeAxisXDrawData()
        {
            foreach (AxisX axisX in this.m_listXAxes ?? Enumerable.Empty<AxisX>())
            {
                if (axisX.m_triggering != null)
                {
                    DrawData.Dispose(axisX.m_triggering.m_drawData);
                    DrawData.Dispose(axisX.m_triggering.m_drawDataRect);
                    axisX.m_triggering.m_drawData = null;
                    axisX.m_triggering.m_drawDataRect = null;
                }
            }
        }

        /// <summary>
        /// Gets list of persistent rendering layers.
        /// </summary>
        /// <returns></returns>
        public List<PersistentSeriesRenderingLayerBase> GetPersistentSeriesRenderingLayers()
        {
            // Returns the view's own layer list, so changes made by the caller affect the view.
            return m_listPersistentLayers;
        }

        /// <summary>
        /// Frees the base view's X axis draw data first, then the X-axis-related draw data of each
        /// 2D series.
        /// </summary>
        internal override void FreeAxisXDrawData_slow()
        {
            base.FreeAxisXDrawData_slow();

            //Free axis X GDI-objects
            foreach (SeriesBaseXY series in GetAll2DSeries())
            {
                series.FreeAxisXDrawData_slow();
            }
        }

        /// <summary>
        /// Only Y and X axes are freed; any other AxisBase passed in is left unchanged.
        /// </summary>
        internal void FreeAxisDrawData(AxisBase axis)
        {
            if (axis is AxisY)
            {
                axis.FreeDrawData();
            }
            else if (axis is AxisX)
            {
                axis.FreeDrawData();
            }
        }

        internal override void FreeAxisDrawData_slow()
        {
            if (m_listYAxes != null)
            {
                foreach (AxisY axisY in m_listYAxes)
                {
                    axisY.FreeDrawData();
                }
            }
            if (m_listXAxes != null)
            {
                foreach (AxisX axisX in m_listXAxes)
                {
                    axisX.FreeDrawData();
                }
            }

            // The series invalidation flag is raised only when InvokeRequired(false) reports true.
            if (_chart.InvokeRequired(false))
            {
                _chart.m_bInvalidateSeriesPending = true;
            }
        }

        /// <summary>
        /// The reason is stored in eCalledFromUpdateMinMax before the parameterless FreeDrawData
        /// runs, because that method reads the field. Reversing the order would free with the
        /// previous reason.
        /// </summary>
        internal void FreeDrawData(MethodCalledFrom eCalledFrom)
        {
            eCalledFromUpdateMinMax = eCalledFrom;
            FreeDrawData();
            if (_chart != null && _chart.m_rd is Arction.RenderingEngine.RenderingEngineBase && m_listPersistentLayers != null)
            {
                Arction.RenderingEngine.RenderingEngineBase engine = _chart.m_rd as Arction.RenderingEngine.RenderingEngineBase;
                foreach (PersistentSeriesRenderingLayerBase personistentLayer in m_listPersistentLayers)
                {
                    // A texture index below zero means there is no texture. Writing -1 back after
                    // disposal keeps a repeated call from disposing the same index twice.
                    if (personistentLayer.m_iCachedNormalPartTexture >= 0)
                    {
                        engine.DisposeTexture(personistentLayer.m_iCachedNormalPartTexture);
                        personistentLayer.m_iCachedNormalPartTexture = -1;
                    }

                    //Only free when updateminmax is directly requested
                    if (eCalledFrom == MethodCalledFrom.UpdateMinMax && personistentLayer.m_iTempTexture >= 0)
                    {
                        engine.DisposeTexture(personistentLayer.m_iTempTexture);
                        personistentLayer.m_iTempTexture = -1;
                    }
                }

            }
        }

        /// <summary>
        /// Reads the reason last stored by FreeDrawData(MethodCalledFrom), and a direct call reuses
        /// that stored value. Only the UpdateMinMax reason also clears the shared event marker draw
        /// data and passes true to FreeBitmapTexture.
        /// </summary>
        internal override void FreeDrawData()
        {
            FreeBarSeriesDrawData();
            FreeSeries2DDrawData_slow(eCalledFromUpdateMinMax == MethodCalledFrom.UpdateMinMax);
            FreeAnnotationXYDrawData(eCalledFromUpdateMinMax);
            if (m_listLegendBoxes != null)
            {
                foreach (LegendBoxXY legendBox in m_listLegendBoxes ?? Enumerable.Empty<LegendBoxXY>())
                {
                    if (legendBox != null)
                    {
                        legendBox.FreeDrawData();
                    }
                }
            }
            if (m_zoomPanOptions != null)
            {
                m_zoomPanOptions.FreeDrawData();
            }

            //Free cursors
            if (m_listCursors != null)
            {
                // Only the cursor animations are released here; each is nulled after disposal so
                // it is not disposed again.
                foreach (LineSeriesCursor cursor in m_listCursors ?? Enumerable.Empty<LineSeriesCursor>())
                {
                    if (cursor.m_animation != null)
                    {
                        cursor.m_animation.Dispose();
                        cursor.m_animation = null;
                    }
                }
            }

            //Free datacursor drawdata
            if (m_dataCursor != null)
            {
                // The data cursor receives the same stored reason.
                m_dataCursor.FreeDrawData(eCalledFromUpdateMinMax);
            }

            FreeBitmapTexture(eCalledFromUpdateMinMax == MethodCalledFrom.UpdateMinMax);

            // The base view's draw data is freed last, after everything this view owns.
            base.FreeDrawData();
        }

        /// <summary>
        /// Free zoom gdi objects (paint methods might run in another thread while zooming).
        /// </summary>
        protected override void FreeZoomDrawData()
        {
            // Disposes the pens of both zoom rectangle fills before the base view frees its own
            // zoom draw data.
            if (m_zoomPanOptions != null)
            {
                if (m_zoomPanOptions.ZoomOutRectFill != null)
                {
                    m_zoomPanOptions.ZoomOutRectFill.DisposePens();
                }
                if (m_zoomPanOptions.ZoomRectFill != null)
                {
                    m_zoomPanOptions.ZoomRectFill.DisposePens();
                }
            }

            base.FreeZoomDrawData();
        }

        internal void FreeBarSeriesDrawData()
        {
            //Barseries need to find first unused x-location between all barseries.
            //Also free barseries here
            foreach (BarSeries bar in this.m_listBarSeries ?? Enumerable.Empty<BarSeries>())
            {
                // Each bar series frees its draw data with false, and the label locator is then
                // flagged to recalculate.
                bar.FreeDrawData(false);
            }
            //Free autoLabelLocator context
            if (m_autoLabelLocator != null)
            {
                this.m_autoLabelLocator.m_bRecalculate = true;
            }
        }

        /// <summary>
        /// Frees every non-null 2D series, then the label locator context and the batched text.
        /// </summary>
        internal override void FreeSeries2DDrawData_slow(bool ClearEventMarkers = false)
        {
            //Free 2D series (XY-graph, polar, radar, bubble etc...)
            foreach (SeriesBaseXY series in GetAll2DSeries())
            {
                if (series != null)
                {
                    series.FreeDrawData(ClearEventMarkers);
                }
            }
            if (m_autoLabelLocator != null && m_autoLabelLocator.m_ctx != null)
            {
                m_autoLabelLocator.DisposeContext();
            }
            if (this.m_listTextDrawHorizontal != null)
            {
                // Batched text items are disposed before their lists are cleared; clearing first
                // would drop them without disposal.
                foreach (BatchTextDrawItem drawItem in this.m_listTextDrawHorizontal)
                {
                    drawItem.Dispose();
                }
            }
            if (this.m_listTextDrawVertical != null)
            {
                foreach (BatchTextDrawItem drawItem in this.m_listTextDrawVertical)
                {
                    drawItem.Dispose();
                }
            }
            if (this.m_listTextDrawHorizontal != null)
            {
                this.m_listTextDrawHorizontal.Clear();
            }
            if (this.m_listTextDrawVertical != null)
            {
                this.m_listTextDrawVertical.Clear();
            }
            // These flags make the next draw rebuild the series and relocate the labels.
            if (_chart != null)
            {
                _chart.m_bInvalidateSeriesPending = true;
            }
            if (m_autoLabelLocator != null)
            {
                m_autoLabelLocator.m_bRecalculate = true;
            }

            // Each event marker frees its own draw data with false. The four shared event marker
            // draw data objects are disposed and nulled only when ClearEventMarkers is true.
            foreach (ChartEventMarker eventMarker in this.m_listChartEventMarkers ?? Enumerable.Empty<ChartEventMarker>())
            {
                eventMarker.FreeDrawData(false);
            }

            if (ClearEventMarkers)
            {
                DrawData.DisposeAndNull(ref m_drawDataEventMarkerText);
                DrawData.DisposeAndNull(ref m_drawDataEventMarkerTopBackground);
                DrawData.DisposeAndNull(ref m_drawDataEventMarkerVerticalAreaRectVerySlow);
                DrawData.DisposeAndNull(ref m_drawDataEventMarkerHorizontalAreaRectVerySlow);
            }
        }

        /// <summary>
        /// Passes the free reason through to each annotation.
        /// </summary>
        internal void FreeAnnotationXYDrawData(MethodCalledFrom eCalledFrom)
        {
            foreach (AnnotationXY annotation in m_listAnnotations ?? Enumerable.Empty<AnnotationXY>())
            {
                annotation.FreeDrawData(eCalledFrom);
            }
        }

        /// <summary>
        /// Frees only the series bound to the given Y axis. The lookup may initialize value
        /// conversion on series that have no Y axis yet.
        /// </summary>
        private void FreeYAxis_series2DDrawData(AxisY eventSender)
        {
            foreach (SeriesBaseXY series in GetSeriesOfAxisY(eventSender))
            {
                series.FreeDrawData(false);
            }

            if (_chart.InvokeRequired(false))
            {
                _chart.m_bInvalidateSeriesPending = true;
            }
            //Free autoLabelLocator context
            if (m_autoLabelLocator != null)
            {
                this.m_autoLabelLocator.m_bRecalculate = true;
            }
        }

        private void FreeXAxis_series2DDrawData(AxisX eventSender, bool bSkipRealtimeScrolling)
        {
            foreach (SeriesBaseXY series in this.GetSeriesOfAxisX(eventSender))
            {
                // With bSkipRealtimeScrolling true, series implementing IRealtimeShiftable keep
                // their draw data; every other series on the axis is freed.
                if (!(series is IRealtimeShiftable && bSkipRealtimeScrolling))
                {
                    series.FreeDrawData(false);
                }
            }


            if (_chart.InvokeRequired(false))
            {
                _chart.m_bInvalidateSeriesPending = true;
            }

            //Free autoLabelLocator context
            if (m_autoLabelLocator != null)
            {
                this.m_autoLabelLocator.m_bRecalculate = true;
            }
        }

        protected RectangleZoomMode GetValidZoomDirection()
        {
            RectangleZoomMode selectedZoomDirection = m_zoomPanOptions.m_rectangleZoomMode;
            // With any aspect-ratio mode other than Ignore, the rectangle zoom is forced to
            // HorizontalAndVertical, so both ranges change together.
            if (m_zoomPanOptions.m_aspectRatio.m_aspectRatio != ViewAspectRatio.Ignore && selectedZoomDirection != RectangleZoomMode.HorizontalAndVertical)
            {
                selectedZoomDirection = RectangleZoomMode.HorizontalAndVertical;
            }
            return selectedZoomDirection;
        }

        /// <summary>
        /// Get list of series having the given Y-axis assigned.
        /// </summary>
        [Description("Get list of series having the given Y-axis assigned.")]
        public IList<SeriesBaseXY> GetSeriesOfAxisY(AxisY axisY)
        {
            // Capacity is preset from m_iTotalSeriesCount plus four. A series with no Y axis is
            // initialized before the comparison, so this lookup can change series state. A new
            // list is built on every call.
            List<SeriesBaseXY> listRet = new List<SeriesBaseXY>(m_iTotalSeriesCount + 4);

            foreach (SeriesBaseXY series in GetAll2DSeries())
            {
                if (series != null)
                {
                    if (series.m_axisY == null)
                    {
                        series.ValueConversionInitialize(this);
                    }
                    if (series.m_axisY == axisY)
                    {
                        listRet.Add(series);
                    }
                }
            }
            return listRet;
        }

        /// <summary>
        /// Get list of series having the given X-axis assigned.
        /// </summary>
        [Description("Get list of series having the given X-axis assigned.")]
        public IList<SeriesBaseXY> GetSeriesOfAxisX(AxisX axisX)
        {
            // Matches series the same way as GetSeriesOfAxisY, but against the X axis and without
            // a preset capacity.
            List<SeriesBaseXY> listRet = new List<SeriesBaseXY>();
            foreach (SeriesBaseXY series in GetAll2DSeries())
            {
                if (series != null)
                {
                    if (series.m_axisX == null)
                    {
                        series.ValueConversionInitialize(this);
                    }
                    if (series.m_axisX == axisX)
                    {
                        listRet.Add(series);
                    }
                }
            }
            return listRet;
        }

        protected override void Dispose(bool disposing)
        {
            // The child chart list is cleared whether or not disposing is true.
            if (m_listChildCharts != null)
            {
                m_listChildCharts.Clear();
            }

            if (disposing)
            {
                // Owned collections, options, the map and the draw data are released only when
                // disposing is true.
                _axisCollectionCached = null;
                if (m_listBands != null)
                {
                    m_listBands.DisposeSeries();
                }
                if (m_listAreaSeries != null)
                {
                    m_listAreaSeries.DisposeSeries();
                }
                if (m_listBarSeries != null)
                {
                    m_listBarSeries.DisposeSeries();
                }
                if (m_listConstantLineSeries != null)
                {
                    m_listConstantLineSeries.DisposeSeries();
                }
                if (m_listFreeformPointLineSeries != null)
                {
                    m_listFreeformPointLineSeries.DisposeSeries();
                }
                if (m_listHighLowSeries != null)
                {
                    m_listHighLowSeries.DisposeSeries();
                }
                if (m_listIntensityGridSeries != null)
                {
                    m_listIntensityGridSeries.DisposeSeries();
                }
                if (m_listIntensityMeshSeries != null)
                {
                    m_listIntensityMeshSeries.DisposeSeries();
                }
                if (m_listLineCollections != null)
                {
                    m_listLineCollections.DisposeSeries();
                }
                if (m_listPointLineSeries != null)
                {
                    m_listPointLineSeries.DisposeSeries();
                }
                if (m_listPolygonSeries != null)
                {
                    m_listPolygonSeries.DisposeSeries();
                }
                if (m_listSampleDataBlockSeries != null)
                {
                    m_listSampleDataBlockSeries.DisposeSeries();
                }
                if (m_listLiteLineSeries != null)
                {
                    m_listLiteLineSeries.DisposeSeries();
                }
                if (m_listLiteFreeformLineSeries != null)
                {
                    m_listLiteFreeformLineSeries.DisposeSeries();
                }
                if (m_listDigitalLineSeries != null)
                {
                    m_listDigitalLineSeries.DisposeSeries();
                }
                if (m_listSampleDataSeries != null)
                {
                    m_listSampleDataSeries.DisposeSeries();
                }
                if (m_listStockStickSeries != null)
                {
                    m_listStockStickSeries.DisposeSeries();
                }
                if (m_listXAxes != null)
                {
                    m_listXAxes.DisposeSeries();
                }
                if (m_listYAxes != null)
                {
                    m_listYAxes.DisposeSeries();
                }
                if (m_listAnnotations != null)
                {
                    m_listAnnotations.DisposeSeries();
                }
                if (m_zoomPanOptions != null)
                {
                    m_zoomPanOptions.Dispose();
                }
                
                // Before the map is disposed, each item in the temporary hovering list has its
                // hovering info refreshed through the map, and the list is then dropped.
                if (m_map != null && m_tempListMapItem4Hovering != null)
                {
                    foreach (MapItem[] mapItems in m_tempListMapItem4Hovering)
                    {
                        if (mapItems != null)
                        {
                            foreach (MapItem mapItem in mapItems)
                            {
                                m_map.RefreshTemporaryHoveringInfo(mapItem);
                            }
                        }
                    }

                    m_tempListMapItem4Hovering = null;
                }
                
                if (m_map != null)
                {
                    m_map.Dispose();
                }

                if (m_listPersistentLayers != null)
                {
                    m_listPersistentLayers.DisposeLayers();
                }
                m_listLegendBoxes.DisposeSeries();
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
                if (this.m_listTextDrawHorizontalTemp != null)
                {
                    this.m_listTextDrawHorizontalTemp.DisposeSeries();
                }
                if (this.m_listChartEventMarkers != null)
                {
                    this.m_listChartEventMarkers.DisposeSeries();
                }
                if (this.m_listCursors != null)
                {
                    this.m_listCursors.DisposeSeries();
                }
                if (this.m_listTextDrawHorizontal != null)
                {
                    this.m_listTextDrawHorizontal.DisposeSeries();
                }
                if (this.m_listTextDrawVertical != null)
                {
                    this.m_listTextDrawVertical.DisposeSeries();
                }
                if (this.m_listTextDrawVerticalTemp != null)
                {
                    this.m_listTextDrawVerticalTemp.DisposeSeries();
                }
                if (this.m_listTextDrawHorizontalTemp2 != null)
                {
                    this.m_listTextDrawHorizontalTemp2.DisposeSeries();
                }

                // The shared event marker draw data objects are disposed here; the fields are
                // nulled below in both cases.
                if (m_drawDataEventMarkerText != null)
                {
                    m_drawDataEventMarkerText.Dispose();
                }
                if (m_drawDataEventMarkerTopBackground != null)
                {
                    m_drawDataEventMarkerTopBackground.Dispose();
                }
                if (m_drawDataEventMarkerVerticalAreaRectVerySlow != null)
                {
                    m_drawDataEventMarkerVerticalAreaRectVerySlow.Dispose();
                }
                if (m_drawDataEventMarkerHorizontalAreaRectVerySlow != null)
                {
                    m_drawDataEventMarkerHorizontalAreaRectVerySlow.Dispose();
                }

                if (m_dataCursor != null)
                {
                    m_dataCursor.Dispose();
                }
            }

            // This call and the field clearing below run whether or not disposing is true, so
            // later code finds null instead of released objects.
            FreeBitmapTexture(disposing);
            // Chained assignments null both the main list and its temporary counterpart.
            this.m_listTextDrawHorizontal = this.m_listTextDrawHorizontalTemp = null;
            this.m_listTextDrawVertical = this.m_listTextDrawVerticalTemp = null;
            m_autoLabelLocator = null;
            m_axisLayout = null;
            m_barViewOptions = null;
            m_listEventMarkersVerticalOffsets = null;
            m_tempListStringLines = null;
            m_tempListStringSizes = null;
            m_listLegendBoxes = null;
            m_map = null;
            m_zoomPanOptions = null;
            m_tempStringBuilder_axisYUnitLabels = null;
            m_listTextDrawHorizontalTemp2 = null;
            m_drawDataEventMarkerText = null;
            m_drawDataEventMarkerHorizontalAreaRectVerySlow = null;
            m_drawDataEventMarkerTopBackground = null;
            m_drawDataEventMarkerVerticalAreaRectVerySlow = null;
            m_dataCursor = null;
            // The base view is disposed last.
            base.Dispose(disposing);
        }

        /// <summary>
        /// Clears the list when it is not null; a null list is ignored.
        /// </summary>
        static void _clearTemporaryList(IList list)
        {
            if (list != null)
            {
                list.Clear();
            }
        }

        /// <summary>
        /// Runs after deserialization completes. Besides the text lists, it recreates the Y unit
        /// label holder and an empty range change history with initial capacity 10, and it raises
        /// m_bForceInitialSeriesViewInvalidation.
        /// </summary>
        [System.Runtime.Serialization.OnDeserialized]
        void _deserialized(System.Runtime.Serialization.StreamingContext sc)
        {
            //Re-initiate text batching lists, they are not serialized.
            m_listTextDrawVertical = new System.Collections.Generic.List<BatchTextDrawItem>(50);
            m_listTextDrawVerticalTemp = new System.Collections.Generic.List<BatchTextDrawItem>(50);
            m_listTextDrawHorizontal = new System.Collections.Generic.List<BatchTextDrawItem>(50);
            m_listTextDrawHorizontalTemp = new System.Collections.Generic.List<BatchTextDrawItem>(50);
            m_bForceInitialSeriesViewInvalidation = true;

			m_tempStringBuilder_axisYUnitLabels = new TempAxisYUnitLabelDataHolder();

            m_rangeChangeHistory = new Stack<List<RangeChangeInfo>>(10);
        }
    }
}
