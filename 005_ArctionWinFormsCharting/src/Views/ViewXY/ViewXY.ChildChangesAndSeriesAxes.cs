/*
 * Reacts to changes in the view's child objects (axes, Y segments, auto Y fit, series, legend
 * boxes, annotations, axis layout) by freeing their cached draw data, recalculating margins and
 * raising redraw flags, then passes the notification on to the base view. ResolveZ walks every
 * child so each one resolves its link to this view, and it compares the current counts of axes,
 * series, annotations, cursors and event markers with counts stored on the previous call, so a
 * count change triggers a margin recalculation once. OnRegionChanged resets all layout-dependent
 * caches in a fixed order. Helpers build the series drawing order, bind series to axes, pop the
 * zoom history and rebuild the shared text batch lists. Bulk axis updates raise and lower
 * UiThreadInvokesDelayedCounter under LockRenderingObjectUpdates as a pair.
 */
using Arction.WinForms.Charting;
using Arction.WinForms.Charting.Annotations;
using Arction.WinForms.Charting.Axes;
using Arction.WinForms.Charting.EventMarkers;
using Arction.WinForms.Charting.SeriesXY;
using Arction.WinForms.Charting.Titles;
using Arction.RenderingDefinitions;
using System;
using System.Collections.Generic;

namespace Arction.WinForms.Charting.Views.ViewXY
{
    public partial class ViewXY : View2D
    {
        #region NESTED CLASS Methods

        /// <summary>
        /// Child property has changed.
        /// </summary>
        [System.ComponentModel.Description("Child property has changed.")]
        override internal void PropertyChangedPropertyInt(Object chbatt, object sender, PropertyChangeType changeType, string propertyName)
        {
            // The first if/else chain tests sender and a later chain tests chbatt, so one
            // notification can run a branch in each. Every flag test has the form (changeType & F)
            // == F, which passes only when all bits of F are set in changeType.
            if (sender is AxisX)
            {
                // A change on an X axis that affects the Y margin resets to None any mouse button
                // currently bound to Zoom. Buttons bound to other actions keep their setting.
                if ((changeType & PropertyChangeType.ImpactsMarginY) == PropertyChangeType.ImpactsMarginY)
                {
                    if (m_zoomPanOptions.m_mouseButtonActionLeft == UserInteractiveDeviceButtonAction.Zoom)
                        m_zoomPanOptions.m_mouseButtonActionLeft = UserInteractiveDeviceButtonAction.None;
                    if (m_zoomPanOptions.m_mouseButtonActionMiddle == UserInteractiveDeviceButtonAction.Zoom)
                        m_zoomPanOptions.m_mouseButtonActionMiddle = UserInteractiveDeviceButtonAction.None;
                    if (m_zoomPanOptions.m_mouseButtonActionRight == UserInteractiveDeviceButtonAction.Zoom)
                        m_zoomPanOptions.m_mouseButtonActionRight = UserInteractiveDeviceButtonAction.None;
                }

                // With auto-adjusted margins, every X axis drops its draw data, not only the
                // sender, so that all of them are rebuilt against the new margins.
                if (m_axisLayout != null && m_axisLayout.m_bAutoAdjustMargins)
                {
                    // The list reference is read once into a local, and the null check and the
                    // loop both use that same reference.
                    IList<AxisX> arrAxes = m_listXAxes;
                    if (arrAxes != null)
                    {
                        foreach (var axis in arrAxes)
                        {
                            axis.FreeDrawData();
                        }
                    }
                }
            }
            else if (sender is AxisY)
            {
                // Same rule as for X axes, but each Y axis also frees the draw data kept between Y
                // axes.
                if (m_axisLayout != null && m_axisLayout.m_bAutoAdjustMargins)
                {
                    IList<AxisY> arr = m_listYAxes;
                    if (arr != null)
                    {
                        foreach (var axis in arr)
                        {
                            axis.FreeDrawData();
                            FreeDrawDataBetweenYAxes(axis);
                        }
                    }
                }
            }
            else if (sender is AutoYFit)
            {                
                // Auto Y fit runs here only when the change is flagged as affecting it, auto fit
                // is enabled, and the control's window handle exists.
                if ((changeType & PropertyChangeType.ImpactsAutoYFit) == PropertyChangeType.ImpactsAutoYFit)
                {
                    if (m_zoomPanOptions.m_autoYFit.m_bEnabled &&
                        m_uc.IsHandleCreated_())
                    {
                        //Invoke autoyfit routine in UI thread - to avoid problems.
                        lock (m_uc.LockRenderingObjectUpdates)
                        {
                            // The counter is raised under the rendering lock before the scaling
                            // loop and lowered under the same lock afterwards. The two steps must
                            // stay paired, or the counter stays raised.
                            m_uc.UiThreadInvokesDelayedCounter++;
                        }
                        IList<AxisY> arrYAxes = m_listYAxes;
                        if (arrYAxes != null)
                        {
                            foreach (var axisY in arrYAxes)
                            {
                                // An axis takes part when the options target all Y axes or when
                                // that axis allows auto fit on its own.
                                if (m_zoomPanOptions.m_autoYFit.m_bTargetAllYAxes || axisY.m_bAllowAutoYFit)
                                {
                                    bool bDoNotInvalidate;
                                    // Margin percent, thorough mode and ignore-zeros-in-log-fit
                                    // come from the zoom and pan options. The bDoNotInvalidate
                                    // output is not used here.
                                    axisY.PerformAutoYFitScaling(false, m_zoomPanOptions.m_autoYFit.m_dMarginPercent, 0, out bDoNotInvalidate,
                                        m_zoomPanOptions.m_autoYFit.m_bThorough, m_zoomPanOptions.m_bIgnoreZerosInLogFit, false, 0, 0);
                                }
                            }
                        }
                        lock (m_uc.LockRenderingObjectUpdates)
                        {
                            m_uc.UiThreadInvokesDelayedCounter--;
                        }
                    }
                }
            }
            else if (sender is YAxisSegment)
            {
                // A Y segment change recalculates margins only under the Segmented Y axes layout.
                // The cached device context is cleared in any layout whenever the handle exists.
                if (m_axisLayout != null && m_axisLayout.m_YAxesLayout == YAxesLayout.Segmented)
                {                    
                    RecalculateTotalMarginsXAxisYAxes();
                    AdjustYAxisMargins(false);
                }
                if (m_uc.IsHandleCreated_())
                {
                    m_uc.m_cachedDeviceContext = null;
                }
            }

            // This test does not depend on the sender type. The flag is ORed into m_renderFlags,
            // so flags already set there stay set.
            if ((changeType & PropertyChangeType.ImpactsAxisUnits) == PropertyChangeType.ImpactsAxisUnits)
            {                
                m_renderFlags |= ViewLayoutFlags.RecalculateAxisUnitsShifts;
            }            

            if (chbatt is SeriesBaseXY)
            {
                // The series' legend entry is refreshed only when its legend box index is below
                // the box count, the box is non-null and the box is visible.
                if ((changeType & PropertyChangeType.LegendUpdate) == PropertyChangeType.LegendUpdate)
                {
                    SeriesBaseXY series = chbatt as SeriesBaseXY;
                    if (m_listLegendBoxes != null && series.m_iLegendBoxIndex < m_listLegendBoxes.Count)
                    {
                        LegendBoxXY legendBox = m_listLegendBoxes[series.m_iLegendBoxIndex];
                        if (legendBox != null && legendBox.m_bVisible)
                        {                            
                            series.UpdateLegendBox();
                        }
                    }
                }

                // Only titles with manual placement are registered with the auto label locator
                // here. Auto-placed titles are handled by the scan block near the end of the
                // method.
                if (sender is SeriesTitle)
                {
                    SeriesTitle title = sender as SeriesTitle;
                    if (!title.m_bAutoPlacement)
                    {
                        m_autoLabelLocator.UpdateTitlePositionInAutoLabelLocator(title);
                    }
                }

                // Frees draw data according to the series' concrete type. The first matching test
                // wins, so a derived type must be tested before its base. Bar series free the draw
                // data of all bars through the view. A type not listed here frees nothing.
                if ((changeType & PropertyChangeType.NewGDI) == PropertyChangeType.NewGDI)
                {
                    if (chbatt is PointLineSeriesBase)
                        ((PointLineSeriesBase)chbatt).FreeDrawData(false);
                    else if (chbatt is ConstantLine)
                        ((ConstantLine)chbatt).FreeDrawData(false);
                    else if (chbatt is BarSeries)
                        FreeDrawDataBarSeries();
                    else if (chbatt is Band)
                        ((Band)chbatt).FreeDrawData(false);
                    else if (chbatt is IntensitySeriesBase)
                        ((IntensitySeriesBase)chbatt).FreeDrawData(false);
                    else if (chbatt is PolygonSeries)
                        ((PolygonSeries)chbatt).FreeDrawData(false);
                    else if (chbatt is StockSeries)
                        ((StockSeries)chbatt).FreeDrawData(false);
                    else if (chbatt is LineCollection)
                        ((LineCollection)chbatt).FreeDrawData(false);
                }
            }
            else if (chbatt is AxisY)
            {
                // Both tests can pass in one call. Annotations are matched to this Y axis by
                // reference, and only those bound to it are freed.
                if ((changeType & PropertyChangeType.AxisNewGDI) == PropertyChangeType.AxisNewGDI)
                {
                    FreeDrawDataBetweenYAxes((AxisY)chbatt);                    
                }
                if ((changeType & PropertyChangeType.AnnotationUpdate) == PropertyChangeType.AnnotationUpdate)
                {
                    IList<AnnotationXY> tmp5 = m_listAnnotations;
                    if (tmp5 != null)
                    {
                        foreach (var annotationXY in tmp5)
                        {
                            if (annotationXY.m_annotationYAxis == chbatt)
                            {
                                annotationXY.FreeDrawData(GDIUpdate.AxisChange);
                            }
                        }
                    }
                }
                // With auto margins, total margins are recalculated and then Y margins adjusted.
                // This order matters because AdjustYAxisMargins reads the totals.
                if (m_axisLayout != null && m_axisLayout.m_bAutoAdjustMargins)
                {
                    RecalculateTotalMarginsXAxisYAxes();
                    AdjustYAxisMargins(false);
                    if (m_uc.IsHandleCreated_())
                    {
                        m_uc.m_cachedDeviceContext = null;
                    }
                }
            }
            else if (chbatt is AxisX)
            {
                // AxisNewGDI and MarginalLabelUpdate can both be set. FreeDrawDataAboveXAxes then
                // runs twice, first with false and then with true.
                if ((changeType & PropertyChangeType.AxisNewGDI) == PropertyChangeType.AxisNewGDI)
                {
                    FreeDrawDataAboveXAxes((AxisX)chbatt, false);
                }
                if ((changeType & PropertyChangeType.MarginalLabelUpdate) == PropertyChangeType.MarginalLabelUpdate)
                {
                    FreeDrawDataAboveXAxes((AxisX)chbatt, true);
                }
                if ((changeType & PropertyChangeType.AnnotationUpdate) == PropertyChangeType.AnnotationUpdate)
                {
                    IList<AnnotationXY> tmp6 = m_listAnnotations;
                    if (tmp6 != null)
                    {
                        foreach (var annotationXY in tmp6)
                        {
                            if (annotationXY.m_annotationXAxis == chbatt)
                            {
                                annotationXY.FreeDrawData(GDIUpdate.AxisChange);
                            }
                        }
                    }
                }
                // Unlike the Y axis branch, an X axis change recalculates totals but does not call
                // AdjustYAxisMargins.
                if (m_axisLayout != null && m_axisLayout.m_bAutoAdjustMargins)
                {
                    RecalculateTotalMarginsXAxisYAxes();
                    if (m_uc.IsHandleCreated_())
                    {
                        m_uc.m_cachedDeviceContext = null;
                    }
                }
            }
            else if (chbatt is BarViewOptions)
            {                
                // Any bar view option change frees the draw data of every bar series.
                FreeDrawDataBarSeries();
            }
            else if (chbatt is LegendBoxBase)
            {                
                // A legend box change resets the relative margins derived from the legend boxes.
                ResetLegendBoxRelativeMargins();
            }
            else if (chbatt is Arction.WinForms.Charting.Annotations.AnnotationXY)
            {
                AnnotationXY annotationXY = (AnnotationXY)chbatt;
                // ToolboxFullRedraw triggers the view-level full free, which also receives the
                // property name. Any other change frees only the annotation's property-dependent
                // data.
                if ((changeType & PropertyChangeType.ToolboxFullRedraw) == PropertyChangeType.ToolboxFullRedraw)
                {
                    FreeDrawDataAnnotationXY(annotationXY, propertyName, this);
                }
                else
                {
                    annotationXY.FreeDrawData(GDIUpdate.AnnotationProperties);
                }
            }

            // Reference comparison: only the Y axis list itself, or the layout's Y segment list,
            // as sender rebuilds the graph segment info.
            if (sender == m_listYAxes || (m_axisLayout != null && sender == m_axisLayout.m_listYAxisSegments))
            {
                ResetLinkedYAxisRanges();
            }

            // X and Y axis senders also pass through the first chain, so they get both treatments.
            // Without auto margins, only the sending axis frees its draw data.
            if (sender is AxisBase)
            {
                if (m_axisLayout != null && m_axisLayout.m_bAutoAdjustMargins)
                {
                    RecalculateTotalMarginsXAxisYAxes();
                    if (m_uc.IsHandleCreated_())
                    {
                        m_uc.m_cachedDeviceContext = null;
                    }
                }
                else
                {
                    ((AxisBase)sender).FreeDrawData();
                }
            }
            else if (sender is AxisLayout)
            {
                // For a layout change, totals are always recalculated. Y margins are adjusted only
                // when margins are auto-adjusted.
                RecalculateTotalMarginsXAxisYAxes();
                if (m_axisLayout != null && m_axisLayout.m_bAutoAdjustMargins)
                {
                    AdjustYAxisMargins(false);
                }
                if (m_uc.IsHandleCreated_())
                {
                    m_uc.m_cachedDeviceContext = null;
                }
            }

            // A change in the graph fill only sets the redraw flag. It frees no draw data.
            if (chbatt == m_fillGraph)
            {
                if (m_uc.IsHandleCreated_())
                {
                    m_uc.m_bRedrawFlag = true;
                }
            }            

            // Runs only when series title auto placement is enabled. Example: stored count 3, now
            // 4 visible series. All title positions are reset, and a scan requested in this same
            // call is dropped. The new count 4 is then stored.
            if (m_autoLabelLocator != null && m_autoLabelLocator.m_bEnableSeriesTitleAutoPlacement)
            {
                int iVisibleSeriesCount = GetVisibleSeriesCount();
                bool bUpdateAutoLabels = false;

                if ((changeType & PropertyChangeType.SeriesTitleAutoPlacementScan) == PropertyChangeType.SeriesTitleAutoPlacementScan)
                {
                    bUpdateAutoLabels = true;
                }

                if (sender is SeriesTitle || m_iCountVisibleSeries != iVisibleSeriesCount)
                {
                    if (m_iCountVisibleSeries != iVisibleSeriesCount)
                    {
                        m_autoLabelLocator.ResetAllSeriesTitlePositions();
                        bUpdateAutoLabels = false;
                    }
                    // A SeriesTitle sender always updates its own position, even right after a
                    // reset caused by a change in the visible count.
                    SeriesTitle seriesTitle = sender as SeriesTitle;
                    if (seriesTitle != null)
                    {
                        m_autoLabelLocator.UpdateSeriesTitlePositionInAutoLabelLocator(seriesTitle);
                    }
                }

                // The count is stored on every call, so a change in the visible count is acted on
                // only once.
                m_iCountVisibleSeries = iVisibleSeriesCount;
                if (bUpdateAutoLabels)
                {
                    m_autoLabelLocator.AutoPlaceSeriesTitles();
                }
            }

            // The segment count is stored before Draw is called, so a nested notification during
            // drawing does not see the same difference again.
            if (m_axisLayout != null && m_axisLayout.m_listYAxisSegments != null && m_iPreviousYSegmentCount != m_axisLayout.m_listYAxisSegments.Count)
            {
                m_iPreviousYSegmentCount = m_axisLayout.m_listYAxisSegments.Count;
                if (m_uc.IsHandleCreated_())
                    m_uc.Draw(false);
            }
            
            // Only sets a flag when the handle exists. The redraw itself happens elsewhere.
            if ((changeType & PropertyChangeType.Redraw) == PropertyChangeType.Redraw)
            {
                if (m_uc.IsHandleCreated_())
                {
                    m_uc.m_bRedrawFlag = true;
                }
            }

            // The base class receives this view as chbatt, not the original child object.
            base.PropertyChangedPropertyInt(this, sender, changeType, propertyName);
        }

        /// <summary>
        /// Recomputes the cached segment layout from the current Y axes and segments.
        /// </summary>
        internal void ResetLinkedYAxisRanges()
        {
            m_renderedSegmentInfo = GetGraphSegmentInfo();
        }

        internal int GetVisibleSeriesCount()
        {
            int iCount = 0;
            // The foreach casts each item to SeriesBaseXY, so every item returned by
            // GetAll2DSeries must be of that type.
            foreach (SeriesBaseXY obj in GetAll2DSeries())
            {
                if (obj.m_bVisible)
                {
                    iCount++;
                }
            }
            return iCount;
        }

        /// <summary>
        /// Builds one list per series kind, each walked from last index to first. Items flagged as
        /// behind are collected after all other kinds, in the mirror order of the front groups.
        /// Example: bands A (index 0, not behind) and B (index 1, behind): A lands near the start
        /// and B near the end. Digital, lite, sample, point line, area, high-low, intensity and bar
        /// series have no behind test and are always added once.
        /// </summary>
        private List<SeriesBaseXY> GetSeriesInCorrectDrawingOrder()
        {
            List<SeriesBaseXY> ret = new List<SeriesBaseXY>();
            int iSeriesCount = m_listPolygonSeries != null ? m_listPolygonSeries.Count : 0;
            for (int i = iSeriesCount - 1; i >= 0; i--)
            {
                if (!this.m_listPolygonSeries[i].m_bBehind)                
                {
                    ret.Add(this.m_listPolygonSeries[i]);
                }
            }
            iSeriesCount = m_listBands != null ? m_listBands.Count : 0;
            for (int i = iSeriesCount - 1; i >= 0; i--)
            {
                if (!this.m_listBands[i].m_bIsBehind)
                {
                    ret.Add(this.m_listBands[i]);
                }
            }
            // Constant lines, stock sticks, point lines, area, high-low and intensity mesh lists
            // are read without a null check here, so they must be set before this method is
            // called.
            iSeriesCount = m_listConstantLineSeries.Count;
            for (int i = iSeriesCount - 1; i >= 0; i--)
            {
                if (!this.m_listConstantLineSeries[i].m_bIsBehind)
                {
                    ret.Add(this.m_listConstantLineSeries[i]);
                }
            }
            iSeriesCount = m_listLineCollections != null ? m_listLineCollections.Count : 0;
            for (int i = iSeriesCount - 1; i >= 0; i--)
            {
                if (!this.m_listLineCollections[i].m_bBehind)
                {
                    ret.Add(this.m_listLineCollections[i]);
                }
            }
            // Stock sticks are split by m_bBehindLineSeries. Those not behind come before the line
            // series, and the rest after high-low series.
            iSeriesCount = m_listStockStickSeries.Count;
            for (int i = iSeriesCount - 1; i >= 0; i--)
            {
                if (!this.m_listStockStickSeries[i].m_bBehindLineSeries)
                {
                    ret.Add(this.m_listStockStickSeries[i]);
                }
            }
            iSeriesCount = m_listDigitalLineSeries != null ? m_listDigitalLineSeries.Count : 0;
            for (int i = iSeriesCount - 1; i >= 0; i--)
            {                
                ret.Add(this.m_listDigitalLineSeries[i]);                
            }
            iSeriesCount = m_listLiteFreeformLineSeries != null ? m_listLiteFreeformLineSeries.Count : 0;
            for (int i = iSeriesCount - 1; i >= 0; i--)
            {
                ret.Add(this.m_listLiteFreeformLineSeries[i]);                
            }            
            iSeriesCount = m_listLiteLineSeries != null ? m_listLiteLineSeries.Count : 0;
            for (int i = iSeriesCount - 1; i >= 0; i--)
            {
                ret.Add(this.m_listLiteLineSeries[i]);                
            }
            iSeriesCount = m_listSampleDataBlockSeries != null ? m_listSampleDataBlockSeries.Count : 0;
            for (int i = iSeriesCount - 1; i >= 0; i--)
            {
                ret.Add(this.m_listSampleDataBlockSeries[i]);
            }
            iSeriesCount = m_listFreeformPointLineSeries != null ? m_listFreeformPointLineSeries.Count : 0;
            for (int i = iSeriesCount - 1; i >= 0; i--)
            {
                ret.Add(this.m_listFreeformPointLineSeries[i]);
            }
            iSeriesCount = m_listPointLineSeries.Count;
            for (int i = iSeriesCount - 1; i >= 0; i--)
            {
                ret.Add(this.m_listPointLineSeries[i]);
            }
            iSeriesCount = m_listSampleDataSeries != null ? m_listSampleDataSeries.Count : 0;
            for (int i = iSeriesCount - 1; i >= 0; i--)
            {
                ret.Add(this.m_listSampleDataSeries[i]);
            }
            iSeriesCount = m_listAreaSeries.Count;
            for (int i = iSeriesCount - 1; 0 <= i; i--)
            {
                ret.Add(this.m_listAreaSeries[i]);
            }            
            iSeriesCount = m_listHighLowSeries.Count;
            for (int i = iSeriesCount - 1; 0 <= i; i--)
            {
                ret.Add(this.m_listHighLowSeries[i]);
            }
            iSeriesCount = m_listStockStickSeries.Count;
            for (int i = iSeriesCount - 1; i >= 0; i--)
            {
                if (this.m_listStockStickSeries[i].m_bBehindLineSeries)
                {
                    ret.Add(this.m_listStockStickSeries[i]);
                }
            }
            iSeriesCount = m_listIntensityMeshSeries.Count;
            for (int i = iSeriesCount - 1; i >= 0; i--)
            {
                ret.Add(this.m_listIntensityMeshSeries[i]);
            }
            iSeriesCount = m_listIntensityGridSeries != null ? m_listIntensityGridSeries.Count : 0;
            for (int i = iSeriesCount - 1; i >= 0; i--)
            {
                ret.Add(this.m_listIntensityGridSeries[i]);
            }
            iSeriesCount = m_listBarSeries != null ? m_listBarSeries.Count : 0;
            for (int i = iSeriesCount - 1; i >= 0; i--)
            {                
                ret.Add(this.m_listBarSeries[i]);
            }
            iSeriesCount = m_listLineCollections != null ? m_listLineCollections.Count : 0;
            for (int i = iSeriesCount - 1; i >= 0; i--)
            {
                if (this.m_listLineCollections[i].m_bBehind)
                {
                    ret.Add(this.m_listLineCollections[i]);
                }
            }
            iSeriesCount = m_listConstantLineSeries.Count;
            for (int i = iSeriesCount - 1; i >= 0; i--)
            {
                if (this.m_listConstantLineSeries[i].m_bIsBehind)
                {
                    ret.Add(this.m_listConstantLineSeries[i]);
                }
            }
            iSeriesCount = m_listBands != null ? m_listBands.Count : 0;
            for (int i = iSeriesCount - 1; i >= 0; i--)
            {
                if (this.m_listBands[i].m_bIsBehind)
                {
                    ret.Add(this.m_listBands[i]);
                }
            }
            iSeriesCount = m_listPolygonSeries != null ? m_listPolygonSeries.Count : 0;
            for (int i = iSeriesCount - 1; i >= 0; i--)
            {
                if (this.m_listPolygonSeries[i].m_bBehind)
                {
                    ret.Add(this.m_listPolygonSeries[i]);
                }
            }

            return ret;
        }

        /// <summary>
        /// Returns false at once for a null coordinates object, an X axis index other than 0 or 1,
        /// or an empty list. The Y axis index parameter is not checked. Otherwise the result is
        /// true if any block series contains the point, or if any bound series is visible and has
        /// at least one point.
        /// </summary>
        internal bool AssignDataPointsToSeriesInt<T>(double xValue, double yValue, IDisposable m_fastChartCoordinates, int xAxisIndex, int yAxisIndex, List<T> tmpListSeries, out bool bIsExactlyOnSeries) where T : SeriesBaseXY
        {
            bIsExactlyOnSeries = false;
            if (m_fastChartCoordinates == null)
                return false;
            if (xAxisIndex < 0 || xAxisIndex > 1)
                return false;
            if (tmpListSeries.Count < 1)
                return false;

            bool ret = false;
            
            foreach (T series in tmpListSeries)
            {
                // Series with a negative assigned X or Y index are skipped without resolving.
                if (series.m_iAssignXAxisIndex >= 0 && series.m_iAssignYAxisIndex >= 0)
                {
                    //Resolve parent
                    if (!series.IsParentResolved(this))
                    {
                        series.ResolveZ(this);
                    }

                    //Check Parent
                    if (!this.IsSeryBaseXYParentResolvedInThisView(series))
                    {
                        // After resolving, a series whose parent is still not this view throws,
                        // using the Y axis message. Failing the X axis check throws with the X
                        // axis message.
                        throw new ChartException(this, MessageType.InvalidAxisIndexForSeries, Messages.STR_INVALID_Y_AXIS_INDEX_FOR_SERIES, false);
                    }
                    if (series.m_axisX != null && series.m_iAssignXAxisIndex >= 0)
                    {
                        //Check Parent
                        if (!this.IsSeryBaseXYAxisXResolvedInThisView(series))
                        {
                            throw new ChartException(this, MessageType.InvalidAxisIndexForSeries, Messages.STR_INVALID_X_AXIS_INDEX_FOR_SERIES, false);
                        }
                        if (series.m_axisY != null && series.m_iAssignYAxisIndex >= 0)
                        {
                            //BlockSeriesBase
                            if (series is BlockSeriesBase)
                            {
                                //Find coordinates
                                if ((series as BlockSeriesBase).FindValueIndicesFromDataSeriesT_(xValue, yValue))
                                {
                                    bIsExactlyOnSeries = true;
                                    ret = true;
                                }
                            }
                            else
                            {
                                if (System.Diagnostics.Debugger.IsAttached)
                                    System.Diagnostics.Debugger.Break();
                            }

                            // Visible series with points make the result true even when the point
                            // is not exactly on them.
                            ret |= (series.m_bVisible && series.GetPointCount() > 0);

                            series?.ResolveZ(this);
                        }
                    }
                }
            }

            return ret | bIsExactlyOnSeries;
        }

        /// <summary>
        /// This can be overriden by derived class.
        /// </summary>
        internal override bool ResolveZ(IChartNodeInt parent)
        {
            // Every child's ResolveZ is combined with the non-short-circuit |= operator, so each
            // child is always resolved. Any one child reporting a change makes the whole result
            // true.
            bool bSomethingChanged = base.ResolveZ(parent);           
            
            // The auto label locator is created on the first resolve, and its creation counts as a
            // change.
            if(m_autoLabelLocator == null)
            {
                CreateAutoLabelLocator();
            
                bSomethingChanged = true;
            }

            if(m_barViewOptions != null)
            {
                bSomethingChanged |= m_barViewOptions.ResolveZ(this);
            }            

            if(m_zoomPanOptions != null)
            {
                bSomethingChanged |= m_zoomPanOptions.ResolveZ(this);
            }

            if (m_listLegendBoxes != null)
            {
                foreach (LegendBoxXY legendBoxXY in m_listLegendBoxes)
                {
                    if (legendBoxXY != null)
                    {
                        bSomethingChanged |= legendBoxXY.ResolveZ(this);
                    }
                }
            }
            if (m_listYAxes != null)
            {
                foreach (AxisY chartObject in m_listYAxes)
                {
                    if (chartObject != null)
                    {
                        bSomethingChanged |= chartObject.ResolveZ(this);
                    }
                }
            }
            if (m_listXAxes != null)
            {
                foreach (AxisX chartObject in m_listXAxes)
                {
                    if (chartObject != null)
                    {
                        bSomethingChanged |= chartObject.ResolveZ(this);
                    }
                }
            }

            //AnnotationChange
            int iAnnotationCount = m_listAnnotations != null
                ? m_listAnnotations.Count
                : 0;
            // Comparing counts detects removed annotations, which no remaining child can report.
            // Example: 2 stored, 1 now, so the result is true and 1 is stored.
            if (m_iAnnotationCountChange != iAnnotationCount)
            {
                bSomethingChanged = true;
                m_iAnnotationCountChange = iAnnotationCount;
            }

            if (m_listAnnotations != null)
            {
                foreach (Arction.WinForms.Charting.Annotations.AnnotationXY chartObject in m_listAnnotations)
                {
                    if (chartObject != null)
                    {
                        bSomethingChanged |= chartObject.ResolveZ(this);
                    }
                }
            }

            //AutoLabelLocator
            if (m_autoLabelLocator != null)
            {
                bSomethingChanged |= m_autoLabelLocator.ResolveZ(this);
            }
            
            //Change of assigned axes
            int yAxisCount = m_listYAxes != null ? m_listYAxes.Count : 0;
            int xAxisCount = m_listXAxes != null ? m_listXAxes.Count : 0;
            // When either axis count changes, margins, legend margins and Y margins are recomputed
            // in that order, and the counts are stored. Example: Y axes go from 2 to 3, so this
            // runs once and the next call sees 3 == 3.
            if (yAxisCount != m_iPreviousTimerRoundYAxisCount || xAxisCount != m_iPreviousTimerRoundXAxisCount)
            {
                RecalculateTotalMarginsXAxisYAxes();
                ResetLegendBoxRelativeMargins();
                AdjustYAxisMargins(false);
                m_iPreviousTimerRoundYAxisCount = yAxisCount;
                m_iPreviousTimerRoundXAxisCount = xAxisCount;

                bSomethingChanged = true;

                if (m_uc != null)
                    m_uc.ResetStatusVariables();
            }

            //Change of series count.
            var all2DSeries = GetAll2DSeries();
            var iSeriesCount = all2DSeries.Count;
            foreach (SeriesBaseXY chartObject in all2DSeries)
            {
                if (chartObject != null)
                {
                    bSomethingChanged |= chartObject.ResolveZ(this);

                    // With no Y axis object bound, the stored index is written back through the
                    // AssignYAxisIndex property. If the bound axis is no longer in the Y list, the
                    // index is set to -1. This path calls IndexOf on m_listYAxes without a null
                    // check.
                    if (chartObject.m_axisY == null)
                    {
                        chartObject.AssignYAxisIndex = chartObject.AssignYAxisIndex;
                    }
                    else if (chartObject.m_axisY != null && m_listYAxes.IndexOf(chartObject.m_axisY) < 0)
                    {
                        chartObject.AssignYAxisIndex = -1;
                    }

                    if (chartObject.m_axisX == null)
                    {
                        chartObject.AssignXAxisIndex = chartObject.AssignXAxisIndex;
                    }
                    else if (chartObject.m_axisX != null)
                    {
                        // A null X axis list counts as index -1, so a bound X axis is then
                        // unassigned.
                        if ((m_listXAxes != null ? m_listXAxes.IndexOf(chartObject.m_axisX) : -1) < 0)
                        {
                            chartObject.AssignXAxisIndex = -1;
                        }
                    }
                }
            }
            // When the series count changes, legend margins are reset only if at least one legend
            // box is visible, while Y margins are always adjusted. Legend box entries are read
            // without a null check here.
            if (iSeriesCount != m_iSeriesCountChange)
            {
                bool bAnyVisibleLegendBoxes = false;
                if (m_listLegendBoxes != null)
                {
                    foreach (LegendBoxBase legendBox in m_listLegendBoxes)
                    {
                        if (legendBox.m_bVisible)
                        {
                            bAnyVisibleLegendBoxes = true;
                            break;
                        }
                    }
                }
                if (bAnyVisibleLegendBoxes)
                {
                    ResetLegendBoxRelativeMargins();
                }
                AdjustYAxisMargins(false);
                m_iSeriesCountChange = iSeriesCount;

                bSomethingChanged = true;
            }

            //CursorChange
            int iCursorCount = m_listCursors != null ? m_listCursors.Count : 0;
            // A change in the cursor count marks a change even when no remaining cursor reports
            // one.
            if (m_iPreviousTimerRoundCursorCount != iCursorCount)
            {
                bSomethingChanged = true;
                m_iPreviousTimerRoundCursorCount = iCursorCount;
            }

            if (m_listCursors != null)
            {
                foreach (LineSeriesCursor chartObject in m_listCursors)
                {
                    if (chartObject != null)
                    {
                        bSomethingChanged |= chartObject.ResolveZ(this);
                    }
                }
            }

            //ChartEventMarkers
            int iChartEventMarkerCount = m_listChartEventMarkers != null
                ? m_listChartEventMarkers.Count
                : 0;
            // Same count rule for event markers: adding or removing one marks a change once.
            if (m_iPreviousTimerRoundEventMarkerCount != iChartEventMarkerCount)
            {
                bSomethingChanged = true;
                m_iPreviousTimerRoundEventMarkerCount = iChartEventMarkerCount;
            }

            if (m_listChartEventMarkers != null)
            {
                foreach (ChartEventMarker chartObject in m_listChartEventMarkers)
                {
                    if (chartObject != null)
                    {
                        bSomethingChanged |= chartObject.ResolveZ(this);
                    }
                }
            }
            if (m_map != null)
            {
                bSomethingChanged |= m_map.ResolveZ(this);
            }

            if (m_axisLayout != null)
            {
                bSomethingChanged |= m_axisLayout.ResolveZ(this);
            }
            return bSomethingChanged;
        }

        /// <summary>
        /// Frees any static/dynamic draw items dependent on specifed properties.
        /// </summary>
        internal override void OnRegionChanged()
        {
            // After the base reset, title positions and aspect ratio state are cleared. Segment
            // info and the series total are cached, totals are recalculated, and per-axis margin
            // sums are zeroed before Y margins are adjusted. Finally the draw data above the X
            // axes and the cached draw data are freed.
            base.OnRegionChanged();

            if (m_autoLabelLocator != null)
            {
                m_autoLabelLocator.ResetAllSeriesTitlePositions();
            }

            if (m_zoomPanOptions != null && m_zoomPanOptions.m_aspectRatio != null)
            {
                m_zoomPanOptions.m_aspectRatio.Reset();
            }
            m_renderedSegmentInfo = GetGraphSegmentInfo();
            m_iPreviousSeriesTotalCount = GetSeriesTotalCount();
            RecalculateTotalMarginsXAxisYAxes();
            ResetAxisMarginSums();
            FreeDrawDataBarSeries();
            ResetLegendBoxRelativeMargins();
            AdjustYAxisMargins(false);
            FreeDrawDataAboveXAxes(GDIUpdate.All);
            ResetCachedDrawData();
        }

        /// <summary>
        /// Zeroes the relative margin sum of every Y and X axis. Null axis lists are skipped.
        /// </summary>
        private void ResetAxisMarginSums()
        {
            if (m_listYAxes != null)
            {
                int tmp3 = m_listYAxes.Count;
                for (int i = 0; i < tmp3; i++)
                {
                    m_listYAxes[i].m_fMarginRelativeMarginSum = 0;
                }
            }

            if (m_listXAxes != null)
            {
                int tmp4 = m_listXAxes.Count;
                for (int i = 0; i < tmp4; i++)
                {
                    m_listXAxes[i].m_fMarginRelativeMarginSum = 0;
                }
            }
        }

        /// <summary>
        /// Each text batch list is cleared and shrunk, then replaced by a new empty list. Code
        /// still holding the old reference therefore sees it empty.
        /// </summary>
        internal void FreeDrawDataCommonTextLists()
        {
            if (m_allYAxesAutofitLabels != null)
            {
                m_allYAxesAutofitLabels.ClearAndShrink();
            }
            m_allYAxesAutofitLabels = new List<Arction.RenderingDefinitions.BatchTextDrawItem>();
            if (m_allXAxesMarginalLabels != null)
            {
                m_allXAxesMarginalLabels.ClearAndShrink();
            }
            m_allXAxesMarginalLabels = new List<Arction.RenderingDefinitions.BatchTextDrawItem>();
            if (m_allAxesStaticTitles != null)
            {
                m_allAxesStaticTitles.ClearAndShrink();
            }
            m_allAxesStaticTitles = new List<Arction.RenderingDefinitions.BatchTextDrawItem>();
            if (m_allAnnotations != null)
            {
                m_allAnnotations.ClearAndShrink();
            }
            m_allAnnotations = new List<Arction.RenderingDefinitions.BatchTextDrawItem>();
            if (m_allAutoLabels != null)
            {
                m_allAutoLabels.ClearAndShrink();
            }
            m_allAutoLabels = new List<Arction.RenderingDefinitions.BatchTextDrawItem>();
        }

        /// <summary>
        /// Allows cancelling rubber band zooming procedure on mouse drags.
        /// </summary>
        public void CancelRectangleZooming()
        {
            // Acts only during a point-or-rectangle zoom. It sets the cancel flag, frees the zoom
            // draw data, sets the method to None and sends itself a JustChartUpdate. The cancel
            // flag is not cleared here.
            if (ZoomMethod.PointOrRectangle == this.m_zoomMethod)
            {
                //Tell that we should not do zooming.
                m_bCancelRectangleZooming = true;
                FreeZoomDrawData();
                this.m_zoomMethod = ZoomMethod.None;
                PropertyChangedPropertyInt(this, this, PropertyChangeType.JustChartUpdate, "");
            }
        }

        /// <summary>
        /// Removes last zoom action from zoom stack and reverts to the last different zoom
        /// </summary>
        public void ZoomOutPopFromStack()
        {
            // Each stack entry is a list of axis range changes. Popping an empty list removes it
            // with no other effect.
            if (m_zoomRangeChangeHistory.Count > 0)
            {
                //Remove last object from the stack.
                List<RangeChangeInfo> list = m_zoomRangeChangeHistory.Pop();


                if (list.Count > 0)
                {
                    lock (m_uc.LockRenderingObjectUpdates)
                    {
                        m_uc.UiThreadInvokesDelayedCounter++;
                    }

                    // Old minimum and maximum are written straight to the axis fields in list
                    // order. If one axis appears twice, its last entry wins.
                    foreach (RangeChangeInfo info in list)
                    {
                        info.Axis.m_dMinimum = info.OldMin;
                        info.Axis.m_dMaximum = info.OldMax;
                    }


                    // Margins are adjusted even when zooming was cancelled. The post-zoom routines
                    // and Y auto scaling run only when it was not.
                    AdjustYAxisMargins(m_listXAxes, m_listYAxes, false, false);
                    if (!m_bCancelRectangleZooming)
                    {
                        // The routines receive copies of the axis lists, or null when a list is
                        // null.
                        PostedZoomRoutines(
                            m_listXAxes != null ? new List<AxisX>(m_listXAxes) : null,
                            m_listYAxes != null ? new List<AxisY>(m_listYAxes) : null);
                        AutoScaleYAxes();
                    }

                    //Update UiThreadInvokesDelayedCounter.
                    lock (m_uc.LockRenderingObjectUpdates)
                    {
                        m_uc.UiThreadInvokesDelayedCounter--;
                    }

                    // Sends the update notification only when zooming was not cancelled and
                    // m_bTimerInvalidated is set.
                    if (!m_bCancelRectangleZooming && m_bTimerInvalidated)
                    {
                        PropertyChangedPropertyInt(this, this, PropertyChangeType.JustChartUpdate, "");
                    }                                        
                }
            }
        }

        /// <summary>
        /// See base class. Returns name of the object including its type.
        /// </summary>
        /// <returns></returns>
        public override string ToString()
        {
            // Produces text such as "ViewXY: " followed by the view's Name.
            return $"ViewXY: {this.Name}";
        }

        /// <summary>
        /// Binds a series axis either from an index or from an axis object. Null axis with an index
        /// in range: takes list[index] and returns true. Axis set with a non-negative index:
        /// rewrites the index to the axis' position. Example: list [A, B], axis B, index 0, so the
        /// index becomes 1 and the result is true. If the axis is absent, the index becomes -1 and
        /// the result is false. Axis set with a negative index returns true unchanged.
        /// </summary>
        private bool SetAxisForSeries<T>(IList<T> list, SeriesBaseXY series, ref T axis, ref int axisIndex) where T :  AxisXYBase 
        {
            // A null or empty list, or a null series, returns false and leaves axis and index
            // untouched.
            if (list == null || list.Count == 0 || series == null)
                return false;

            int count = list.Count;
            if (axis == null && 0 <= axisIndex && axisIndex < count)
            {
                axis = list[axisIndex];
                return true;
            }
            else if (axis != null)
            {
                if (0 <= axisIndex)
                {
                    axisIndex = list.IndexOf(axis);
                    if (0 <= axisIndex)
                        return true;
                }
                else                
                    return true;
            }

            return false;
        }

        /// <summary>
        /// ORs both checks over all series, so the result is true when any series passes either
        /// check, and false when there are no series.
        /// </summary>
        internal bool InvalidateAxisYForSeriesAssignment()
        {
            bool bRet = false;
            foreach (SeriesBaseXY series in GetAll2DSeries())
            {
                bRet |= this.IsSeryBaseXYParentResolvedInThisView(series);
                bRet |= this.IsSeryBaseXYAxisXResolvedInThisView(series);
            }

            return bRet;
        }

        /// <summary>
        /// True when at least one series passes the parent check, and false for no series.
        /// </summary>
        internal bool InvalidateSeriesAxisXForSeriesAssignments()
        {
            bool bRet = false;

            foreach (SeriesBaseXY series in GetAll2DSeries())
            {
                bRet |= this.IsSeryBaseXYParentResolvedInThisView(series);
            }

            return bRet;
        }

        /// <summary>
        /// True when at least one series passes the X axis check, and false for no series.
        /// </summary>
        internal bool InvalidateSeriesAxisYForSeriesAssignments()
        {
            bool bRet = false;

            foreach (SeriesBaseXY series in GetAll2DSeries())
            {
                bRet |= this.IsSeryBaseXYAxisXResolvedInThisView(series);
            }

            return bRet;
        }

        #endregion NESTED CLASS Methods
    }
}
