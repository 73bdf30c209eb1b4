/*
 * Renders one frame of the XY view. khrtp first resets axes, counts series and view items, lays
 * out margins, title and segments, and returns early when no axes exist, the plot area has no
 * size, khrui reports true or no X axis has zoomable chart rectangles. After that it draws map
 * layers and grids, runs two passes of khrtq per X axis, then zoom rectangles and the data cursor.
 * khrtq picks clip rectangles for one X axis, splitting a wrapped sweeping axis into two pieces,
 * and hands each piece to khrtu or khrtr. khrtr temporarily rewrites the margin fields once per
 * zoomable chart rectangle to place annotations and restores them afterwards. khrts holds the
 * post-render step run on the later exit paths.
 */
using Arction.RenderingDefinitions;
using Arction.RenderingEngine;
using Arction.WinForms.Charting.Annotations;
using Arction.WinForms.Charting.Axes;
using Arction.WinForms.Charting.Maps;
using Arction.WinForms.Charting.SeriesXY;
using Arction.WinForms.Charting.Titles;
using Arction.WinForms.Charting.Views.View2D;
using Arction.WinForms.Charting.Views.ViewXY;
using Arction.WinForms.Charting.Views;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;

namespace Arction.WinForms.Charting
{
    public sealed partial class LightningChart : UserControl, IChartNode, IChartNodeInt, IDisposable
    {
        /// <summary>
        /// Runs the whole per-frame XY pass. The first two returns come before any layout and skip
        /// khrts. Every return after the plot area is computed calls khrts first, so its
        /// post-render work still happens when drawing stops early.
        /// </summary>
        private void khrtp()
        {
            // Runs before the null check on the view, so the renderer is initialised even when
            // there is no XY view to draw.
            m_rd.InitializeXYDraw();
            khrlt();
            if (m_viewXY == null)
            {
                return;
            }
            // ylogk is called with this control only when the view's OwnerChart is some other
            // object.
            if (!object.ReferenceEquals(m_viewXY.OwnerChart, this))
            {
                m_viewXY.ylogk(this);
            }
            // Without at least one X axis and one Y axis nothing can be laid out, so the method
            // stops here before touching margins or segments.
            if ((m_viewXY.m_listXAxes == null) || (m_viewXY.m_listXAxes.Count < 1)
                || (m_viewXY.m_listYAxes == null) || (m_viewXY.m_listYAxes.Count < 1))
            {
                return;
            }
            // Set when any visible X or Y axis uses a logarithmic scale; it is read once, below,
            // to switch off the aspect ratio lock.
            bool bUsingLogarithmicScale = false;
            if (m_viewXY.m_listXAxes != null)
            {
                foreach (AxisX xAxis in m_viewXY.m_listXAxes ?? Enumerable.Empty<AxisX>())
                {
                    if (xAxis != null)
                    {
                        xAxis.ylogk(m_viewXY);
                    }
                    if (xAxis.m_bVisible)
                    {
                        bUsingLogarithmicScale |= xAxis.m_scaleType == ScaleType.Logarithmic;
                    }
                    // The previous qqgua is passed to xcxdm before it is replaced, and the new
                    // value is rebuilt by mhwqm over the full double range, so each frame
                    // recomputes it from scratch.
                    if (xAxis.qqgua != null)
                    {
                        ExtensionsClass.xcxdm<ScaleBreak>(xAxis.qqgua);
                    }
                    xAxis.qqgua = xAxis.mhwqm(double.MinValue, double.MaxValue, out _, out _, true);
                }
            }
            if (m_viewXY.m_listYAxes != null)
            {
                foreach (AxisY yAxis in m_viewXY.m_listYAxes ?? Enumerable.Empty<AxisY>())
                {
                    if (yAxis != null)
                    {
                        yAxis.ylogk(m_viewXY);
                    }
                    if (yAxis.m_bVisible)
                    {
                        bUsingLogarithmicScale |= yAxis.m_scaleType == ScaleType.Logarithmic;
                    }
                }
            }

            // The aspect ratio setting is written back as Off in the zoom/pan options, so it stays
            // off in later frames even after the logarithmic axis goes away.
            if (bUsingLogarithmicScale && m_viewXY.m_zoomPanOptions != null && m_viewXY.m_zoomPanOptions.m_aspectRatio != null && m_viewXY.m_zoomPanOptions.m_aspectRatio.m_aspectRatio != ViewAspectRatio.Off)
            {
                m_viewXY.m_zoomPanOptions.m_aspectRatio.m_aspectRatio = ViewAspectRatio.Off;
            }
            // dsvgq and dsvgw are captured before layout runs so khrtt can compare them with the
            // values after layout.
            int iMinSegIndexPrev = dsvgq;
            int iMaxSegIndexPrev = dsvgw;
            int iVisibleSeriesCount = 0;
            IList<SeriesBaseXY> all2DSeries = m_viewXY.GetAll2DSeries();
            int iClcSeriesCount = all2DSeries.Count;
            foreach (SeriesBaseXY series in all2DSeries)
            {
                if (series.m_bVisible)
                {
                    ++iVisibleSeriesCount;
                }
                if (series is PointLineSeriesBase)
                {
                    PointLineSeriesBase lineSer = series as PointLineSeriesBase;
                    // qqgbt stores the event marker count of each point-line series, using 0 when
                    // the marker list is null.
                    lineSer.qqgbt = lineSer.m_listSeriesEventMarkers != null ? lineSer.m_listSeriesEventMarkers.Count : 0;
                }
            }
            // Change detection against the previous frame. Example: last frame had 3 series with 2
            // visible, now 3 series with 3 visible, so the visible count differs and the flag is
            // true.
            bool bSeriesCollectionSizesChangedOrItemReplaced = (m_viewXY.qqfkj != iClcSeriesCount)
                                                               || (m_viewXY.m_iCountVisibleSeries != iVisibleSeriesCount);
            m_viewXY.qqfkj = iClcSeriesCount;
            m_viewXY.m_iCountVisibleSeries = iVisibleSeriesCount;
            // When the lengths match, the lists are compared position by position; a series
            // swapped for another at the same index also sets the flag. Differing lengths were
            // already caught by the count check.
            if (m_viewXY.qqflo != null && m_viewXY.qqflo.Count == all2DSeries.Count)
            {
                for (int i = 0; i < m_viewXY.qqflo.Count; ++i)
                {
                    if (m_viewXY.qqflo[i] != all2DSeries[i])
                    {
                        bSeriesCollectionSizesChangedOrItemReplaced = true;
                        break;
                    }
                }
            }
            // Stored so the next frame can run the same comparison.
            m_viewXY.qqflo = all2DSeries;
            // okttx runs when the vhjlq flag is set in qqfit or when the series collection changed
            // as detected above.
            if (m_viewXY.qqfit.HasFlag(Arction.WinForms.Charting.eexeo.vhjlq) || bSeriesCollectionSizesChangedOrItemReplaced)
            {
                m_viewXY.okttx();
            }
            // Item counts are snapshotted, each taken as 0 when its list is null.
            m_viewXY.qqfkk = m_viewXY.m_listAnnotations != null ? m_viewXY.m_listAnnotations.Count : 0;
            m_viewXY.qqflt = m_viewXY.m_listCursors != null ? m_viewXY.m_listCursors.Count : 0;
            m_viewXY.qqfls = m_viewXY.m_listChartEventMarkers != null ? m_viewXY.m_listChartEventMarkers.Count : 0;

            // Margins from the previous frame are kept for khrtt, then the working margins are
            // reset from m_margins before layout recomputes them.
            int iOldLeft = m_viewXY.m_iMarginLeft;
            int iOldRight = m_viewXY.m_iMarginRight;
            int iOldTop = m_viewXY.m_iMarginTop;
            int iOldBottom = m_viewXY.m_iMarginBottom;
            m_viewXY.m_iMarginLeft = m_viewXY.m_margins.Left;
            m_viewXY.m_iMarginRight = m_viewXY.m_margins.Right;
            m_viewXY.m_iMarginTop = m_viewXY.m_margins.Top;
            m_viewXY.m_iMarginBottom = m_viewXY.m_margins.Bottom;
            // Copies taken before layout; the same four copies are made again just before the
            // per-axis drawing loop.
            dsuzb = dsuyz;
            dsuzc = dsuza;
            dsuzd = dsvge;
            dsuze = dsvgg;
            // The title height is measured only while qqfto is negative, so once measured it is
            // reused until something sets qqfto negative again.
            if ((m_title != null) && m_title.m_bVisible && !m_title.qqffk && (m_title.qqfto < 0))
            {
                m_title.qqfto = Arction.WinForms.Charting.Axes.AxisBase.mdksy(m_title.m_strTitleText, m_title.qqfeg, m_title.m_dAngle, dsvcm).Height;
            }
            // The width passed is dsuza less dsvge and dsvgg. Example: dsuza 800, dsvge 10, dsvgg
            // 10 gives 780.
            m_viewXY.lfmzn(dsuza - dsvge - dsvgg, dsvcm);
            m_viewXY.lfmzo(dsuza - dsvge - dsvgg, dsvcm);
            dsvec.fqrfs(m_viewXY, dsvcm, dsuza, dsuyz, 5, dsvbr);
            // The segment info is read again at several points during layout; the read after the
            // plot area check is the one khrtq later uses for segment tops and bottoms.
            m_viewXY.qqflh = m_viewXY.GetGraphSegmentInfo();
            // lfmzk returns the index of a segment with no Y axis layout, or a negative value when
            // none is missing; a non-negative result aborts the frame with a ChartException.
            int iSegmentsMissingLayout = m_viewXY.lfmzk();
            if (iSegmentsMissingLayout >= 0)
            {
                throw new ChartException(this, MessageType.InvalidSegmentForYAxis, "Missing YAxisLayout for segment: " + iSegmentsMissingLayout.ToString(), false);
            }
            // Layered is used when the view has no axis layout object.
            YAxesLayout enumYAxesLayout = YAxesLayout.Layered;
            if (m_viewXY.m_axisLayout != null)
            {
                enumYAxesLayout = m_viewXY.m_axisLayout.m_YAxesLayout;
            }
            m_viewXY.qqflh = m_viewXY.GetGraphSegmentInfo();

            // khrtt receives the segment indices and margins captured before layout together with
            // the Y axes layout.
            khrtt(iMinSegIndexPrev, iMaxSegIndexPrev, iOldLeft, iOldRight, iOldTop, iOldBottom, enumYAxesLayout);
            // Per-Y-axis state is reset before lfmzo runs a second time; computed ticks in qqgvo
            // are dropped only for axes without custom ticks.
            if (m_viewXY.m_listYAxes != null)
            {
                foreach (AxisY yAxis in m_viewXY.m_listYAxes ?? Enumerable.Empty<AxisY>())
                {
                    yAxis.qqgvl = false;
                    yAxis.qqgql = -1;
                    if (!yAxis.m_bCustomTicksEnabled)
                    {
                        yAxis.qqgvo = null;
                    }
                }
            }
            m_viewXY.lfmzo(dsuza - dsvge - dsvgg, dsvcm);
            m_viewXY.lfmzm();

            // Margins must reach the renderer before pjlfd computes the plot rectangle qqflk.
            m_rd.SetMargins(m_viewXY.m_iMarginLeft, m_viewXY.m_iMarginTop, m_viewXY.m_iMarginRight, m_viewXY.m_iMarginBottom);
            m_viewXY.qqflk = m_viewXY.pjlfd();

            // An empty or negative plot area ends the frame. The information message is raised
            // only when auto-adjust margins is off and the control is larger than 1 by 1 pixel, so
            // a collapsed control stays silent.
            if ((m_viewXY.qqflk.Width <= 0) || (m_viewXY.qqflk.Height <= 0))
            {
                if (_featureNumbers[1] > 0)
                {
                    khryn();
                }
                m_viewXY.qqflk = m_viewXY.pjlfd();
                if (!m_viewXY.m_axisLayout.m_bAutoAdjustMargins && (1 < dsuza) && (1 < dsuyz))
                {
                    khrnr(MessageSeverity.Information, MessageType.InvalidPropertySetting, this, "Chart layout cannot be generated. Plot Margins do not allow space for plotting", "", false, null);
                }
                khrts();
                return;
            }
            m_viewXY.qqflh = m_viewXY.GetGraphSegmentInfo();
            // Axis counts are recorded for comparison in the next timer round, 0 for a null list.
            m_viewXY.m_iPreviousTimerRoundYAxisCount = m_viewXY.m_listYAxes != null ? m_viewXY.m_listYAxes.Count : 0;
            m_viewXY.m_iPreviousTimerRoundXAxisCount = m_viewXY.m_listXAxes != null ? m_viewXY.m_listXAxes.Count : 0;

            // qqfll starts as a full copy of qqflk so khrvj sees the uninset plot area.
            m_viewXY.qqfll.X = m_viewXY.qqflk.X;
            m_viewXY.qqfll.Y = m_viewXY.qqflk.Y;
            m_viewXY.qqfll.Width = m_viewXY.qqflk.Width;
            m_viewXY.qqfll.Height = m_viewXY.qqflk.Height;

            //Recalculate Axis ticks.
            khrvj();

            // qqflk is inset below and restored from this copy near the end of the method.
            RectangleRD rectGraph = m_viewXY.qqflk;//same as X axes total area.
            //Recalculate Axis ticks.
            khrvk();
            // One-pixel inset. Example: qqflk (10, 20, 300, 200) gives qqfll (11, 21, 298, 198)
            // and qqflk (11, 21, 299, 199); qqfll loses both edges, qqflk only the top-left.
            m_viewXY.qqfll.X = m_viewXY.qqflk.X + 1;
            m_viewXY.qqfll.Y = m_viewXY.qqflk.Y + 1;
            m_viewXY.qqfll.Width = m_viewXY.qqflk.Width - 2;
            m_viewXY.qqfll.Height = m_viewXY.qqflk.Height - 2;

            m_viewXY.qqflk.X = m_viewXY.qqflk.X + 1;
            m_viewXY.qqflk.Y = m_viewXY.qqflk.Y + 1;
            m_viewXY.qqflk.Width = m_viewXY.qqflk.Width - 1;
            m_viewXY.qqflk.Height = m_viewXY.qqflk.Height - 1;
            bool bRedraw = false;

            // A changed Y axis count triggers a redraw only in Stacked or Segmented layout; in
            // Layered layout qqflp is not updated, so the mismatch stays without redrawing.
            int iNewYAxCount = m_viewXY.m_listYAxes != null ? m_viewXY.m_listYAxes.Count : 0;
            if (m_viewXY.qqflp != iNewYAxCount)
            {
                if ((enumYAxesLayout == YAxesLayout.Stacked) || (enumYAxesLayout == YAxesLayout.Segmented))
                {
                    m_viewXY.qqflp = iNewYAxCount;
                    bRedraw = true;
                }
            }
            // Any change in X axis count triggers a redraw and updates qqflq.
            int iNewXAxCount = m_viewXY.m_listXAxes != null ? m_viewXY.m_listXAxes.Count : 0;
            if (m_viewXY.qqflq != iNewXAxCount)
            {
                m_viewXY.qqflq = iNewXAxCount;
                bRedraw = true;
            }
            if (m_viewXY.lfmzp())
            {
                bRedraw = true;
            }
            if (bRedraw)
            {
                khrnm(false);
            }

            // When khrui returns true, the frame stops after layout with only the post-render
            // step.
            if (khrui())
            {
                khrts();
                return;
            }

            // mhwqh receives the control size and all four margins for each X axis. If no X axis
            // has a non-empty olkpl list there is nothing to draw into and the frame stops.
            bool bAxisZoomable = false;
            if (m_viewXY.m_listXAxes != null)
            {
                foreach (AxisX xAxis in m_viewXY.m_listXAxes ?? Enumerable.Empty<AxisX>())
                {
                    xAxis.mhwqh(dsuza, dsuyz, dsvge, dsvgf, dsvgg, dsvgh);
                    if (xAxis.qqgto.olkpl != null && 0 < xAxis.qqgto.olkpl.Count)
                    {
                        bAxisZoomable = true;
                    }
                }
            }

            if (!bAxisZoomable)
            {
                khrts();
                return;
            }

            // Map drawing needs a map object and a positive second feature number. A non-negative
            // m_iRenderIntensitySeriesBeforeLayerIndex draws intensity through khrva(true) between
            // the two khruj calls and clears bRenderSeriesBeforeMapAxis, which moves the map axis
            // drawing (khrvh) ahead of the per-axis loop.
            bool bRenderSeriesBeforeMapAxis = true;
            if (m_viewXY.m_map != null && _featureNumbers[2] > 0)
            {
                if (m_viewXY.m_map.m_mapType != MapType.NoMap)
                {
                    // qqgis is OR-ed with khrui, so once true it stays true until cleared after a
                    // frame with a valid device and complete map data.
                    m_viewXY.m_map.qqgis |= khrui();
                    m_viewXY.m_map.viwly();
                    khruq();
                    khrur();
                }
                m_viewXY.m_map.viwlw(dsuza, dsuyz);
                khruj(false);
                if (m_viewXY.m_map.m_iRenderIntensitySeriesBeforeLayerIndex < 0)
                {//Draw intensity after layers.
                    khruz();
                }
                else
                {//Draw map intensity before upper layers.
                    bRenderSeriesBeforeMapAxis = false;
                    khrva(true);
                }
                khruj(true);
                khruk();
            }

            m_viewXY.m_autoLabelLocator.sqpva();

            // Grids drawn behind series are clipped to the inset plot area qqfll.
            m_rd.SetClipRect(m_viewXY.qqfll);
            if(m_viewXY.m_listXAxes != null)
            { 
                foreach(AxisX xAxis in m_viewXY.m_listXAxes ?? Enumerable.Empty<AxisX>())
                {
                    // For triggering axes, the minor grid is drawn here only when the major grid
                    // is also visible; the grids not marked behind are drawn after each axis in
                    // the main loop.
                    if (xAxis.m_enumScrollMode == XAxisScrollMode.Triggering)
                    {
                        if (xAxis.m_triggering.m_staticXGridMajorOptions.m_bVisible)
                        {
                            if (xAxis.m_triggering.m_staticXGridMinorOptions.m_bVisible && xAxis.m_triggering.m_staticXGridMinorOptions.m_bBehind)
                            {
                                khrwc(xAxis);
                            }
                            if (xAxis.m_triggering.m_staticXGridMajorOptions.m_bBehind)
                            {
                                khrwd(xAxis);
                            }
                        }
                    }

                    if (!bRenderSeriesBeforeMapAxis && _featureNumbers[2] > 0)
                    {//map axis rendered before layers.
                        khrvh(xAxis);
                    }
                }
            }
            // Any sweeping X axis clears this flag. With GridVisibilityOrder.None, khrua then runs
            // only when no axis sweeps, while khrvv(false, true) runs in both cases.
            bool bApplyGridZOrderOnceEvenInNone = true;
            int iXAxCount = m_viewXY.m_listXAxes != null ? m_viewXY.m_listXAxes.Count : 0;
            for (int iXAx = 0; iXAx < iXAxCount; ++iXAx)
            {
                if (m_viewXY.m_listXAxes[iXAx].m_enumScrollMode == XAxisScrollMode.Sweeping)
                {
                    bApplyGridZOrderOnceEvenInNone = false;
                }
            }
            if (m_viewXY.m_axisLayout.m_gridVisibilityOrder == GridVisibilityOrder.None)
            {
                if (bApplyGridZOrderOnceEvenInNone)
                {
                    khrua(iXAxCount);
                }
                khrvv(false, true);
            }

            IList<PointLineSeriesBase> listLineSeries = m_viewXY.GetAllLineSeries();
            IList<HighLowSeriesBase> listHLSeries = m_viewXY.GetAllHighLowSeries();
            foreach (PointLineSeriesBase lineSeries in listLineSeries)
            {
                // Blinking line series free their draw data unless they paint with
                // UsingDrawDatasManual and are not highlighted.
                if (lineSeries.m_mouseHighlight == Highlight.Blink)
                {
                    if (lineSeries.qqfer != LineSeriesPainting.UsingDrawDatasManual || lineSeries.IsHighlighted())
                    {
                        lineSeries.FreeDrawData(false);
                    }
                }
            }
            foreach (HighLowSeriesBase hlSeries in listHLSeries)
            {
                // Because && binds tighter than ||, a high-low series that is highlighted frees
                // its draw data in any highlight mode, unlike the line series loop above.
                if (hlSeries.m_mouseHighlight == Highlight.Blink && hlSeries.qqfer != LineSeriesPainting.UsingDrawDatasManual || hlSeries.IsHighlighted())
                {
                    hlSeries.FreeDrawData(false);
                }
            }
            // Bands and constant lines get qqftz set and cursors get an empty rectangle at (-1,
            // -1), so their state is recomputed during this frame's drawing.
            m_viewXY.qqfld.Clear();
            if (m_viewXY.m_listBands != null)
            {
                foreach (Band band in m_viewXY.m_listBands ?? Enumerable.Empty<Band>())
                {
                    band.qqftz = true;
                    if (band.qqftr != null)
                    {
                        band.qqftr.Clear();
                    }
                    if (band.qqfts != null)
                    {
                        band.qqfts.Clear();
                    }
                }
            }
            if (m_viewXY.m_listConstantLineSeries != null)
            {
                foreach (ConstantLine line in m_viewXY.m_listConstantLineSeries ?? Enumerable.Empty<ConstantLine>())
                {
                    line.qqftz = true;
                }
            }
            if (m_viewXY.m_listCursors != null)
            {
                foreach (LineSeriesCursor cur in m_viewXY.m_listCursors ?? Enumerable.Empty<LineSeriesCursor>())
                {
                    cur.qqfjr = new RectangleRD(-1, -1, 0, 0);
                }
            }

            khrpr();//This ensures clearing of internal DrawData structures.

            // dsvft is created only once, from the qqfll of the first frame that reaches here, and
            // reused afterwards.
            if (dsvft == null)
            {
                m_rd.MakeRectangle(m_viewXY.qqfll, 0, ColorRD.White, ColorRD.White, ref dsvft);
            }
            bool bAnyXAxisSweeping = false;

            //Draw AxisX count times - once per X-Axis.
            //This renders also the Y-Axes and series.
            dsuzb = dsuyz;
            dsuzc = dsuza;
            dsuzd = dsvge;
            dsuze = dsvgg;
            for (int iXAx = 0; iXAx < iXAxCount; ++iXAx)
            {
                AxisX xAxis = m_viewXY.m_listXAxes[iXAx];
                bool bSweeping = xAxis.m_enumScrollMode == XAxisScrollMode.Sweeping;
                // Despite its name, this flag is set by any scroll mode other than None, not only
                // Sweeping.
                bAnyXAxisSweeping |= xAxis.m_enumScrollMode != XAxisScrollMode.None;
                // First pass: the last argument of khrtq keeps its default false, so khrtu draws
                // each piece.
                khrtq(bRenderSeriesBeforeMapAxis, bApplyGridZOrderOnceEvenInNone, iXAx, xAxis, bSweeping);

                // Front triggering grids; this check does not test the scroll mode, only that the
                // triggering options exist and the major grid is visible.
                if (xAxis.m_triggering != null && xAxis.m_triggering.m_staticXGridMajorOptions != null
                    && xAxis.m_triggering.m_staticXGridMajorOptions.m_bVisible)
                {
                    if (xAxis.m_triggering.m_staticXGridMinorOptions.m_bVisible && !xAxis.m_triggering.m_staticXGridMinorOptions.m_bBehind)
                    {
                        khrwc(xAxis);
                    }
                    if (!xAxis.m_triggering.m_staticXGridMajorOptions.m_bBehind)
                    {
                        khrwd(xAxis);
                    }
                }
            }
            // With FrontOfSeries ordering, grids are applied after every X axis has drawn its
            // series.
            if (m_viewXY.m_axisLayout.m_gridVisibilityOrder == GridVisibilityOrder.FrontOfSeries)
            {
                khrua(iXAxCount);
                khrvv(false, true);
            }
            khrwe();
            khrvv(true, false);
            m_rd.SetClipRect(RectangleRD.Empty);//Fixes axis layout in some situations.
            khrts();

            if (m_viewXY.m_listXAxes != null)
            {
                foreach (AxisX xAxis in m_viewXY.m_listXAxes ?? Enumerable.Empty<AxisX>())
                {
                    // qqgtn is cleared on each X axis once the main drawing is finished.
                    xAxis.qqgtn = false;
                }
            }

            RectangleRD rectClippedBackup = m_rd.GetClipRect();
            m_rd.SetClipRect(rectClippedBackup);
            if (_featureNumbers[1] > 0)
            {
                khrvo();
                khrvr(bAnyXAxisSweeping);
            }

            // Zoom rectangles are drawn only in the mphmu state. The fill of either rectangle is
            // skipped when its style is vhdzb, but the outline draw data is still drawn; the
            // zoom-out rectangle is shown only when the right-to-left zoom action is not vgyro.
            if (m_viewXY.ramsh == ikwcy.mphmu)
            {
                if (m_viewXY.qqfik != RectangleRD.Empty)
                {
                    if (m_viewXY.m_zoomPanOptions.m_zoomRectFill.m_enumStyle != eexeu.vhdzb)
                    {
                        khrvl(m_viewXY.qqfik, m_viewXY.m_zoomPanOptions.m_zoomRectFill, true, m_viewXY.qqflk);
                    }
                    m_rd.DrawWithDrawData(m_viewXY.qqfim);
                }
                if (m_viewXY.qqfil != RectangleRD.Empty && m_viewXY.m_zoomPanOptions.m_rightToLeftZoomAction != eexbq.vgyro)
                {
                    if (m_viewXY.m_zoomPanOptions.m_zoomOutRectFill.m_enumStyle != eexeu.vhdzb)
                    {
                        khrvl(m_viewXY.qqfil, m_viewXY.m_zoomPanOptions.m_zoomOutRectFill, true, m_viewXY.qqflk);
                    }
                    m_rd.DrawWithDrawData(m_viewXY.qqfim);
                    m_rd.DrawWithDrawData(m_viewXY.qqfin);
                }
            }
            // Restores the uninset plot rectangle saved before the tick recalculation.
            m_viewXY.qqflk = rectGraph;

            // The map redraw flags are cleared only with a valid device and when qqfpx, qqfpy and
            // qqgij all exist.
            if (m_rd != null && m_rd.IsValidDevice())
            {
                if (m_viewXY != null && m_viewXY.m_listYAxes != null && m_viewXY.m_listXAxes != null)
                {
                    if (m_viewXY.m_map != null)
                    {
                        if (m_viewXY.m_map.qqfpx != null && m_viewXY.m_map.qqfpy != null && m_viewXY.m_map.qqgij != null)
                        {
                            dsvfk = false;
                            m_viewXY.m_map.qqgis = false;
                        }
                    }
                }
            }

            // Second pass with bDrawEvenChartRectBehindZeroIsEmpty true, which makes khrtq call
            // khrtr for each piece instead of khrtu.
            for (int iXAx = 0; iXAx < iXAxCount; ++iXAx)
            {
                AxisX xAxis = m_viewXY.m_listXAxes[iXAx];
                khrtq(bRenderSeriesBeforeMapAxis, bApplyGridZOrderOnceEvenInNone, iXAx, xAxis, xAxis.m_enumScrollMode == XAxisScrollMode.Sweeping, true);
            }

            //This ensures restoring of simplifying.
            if (_featureNumbers[1] > 0)
            {
                khryn();
            }
            if (m_rd != null && m_rd.IsValidDevice() && m_viewXY != null && m_viewXY.m_dataCursor != null)
            {
                // The data cursor is drawn at dsvax only when it is visible and dsves is set.
                if (m_viewXY.m_dataCursor.m_bVisible && dsves)
                {
                    PointFloat pntFloat = new PointFloat((float)dsvax.X, (float)dsvax.Y);
                    m_viewXY.m_dataCursor.ylogk(m_viewXY);
                    khrpv(m_viewXY.m_dataCursor, pntFloat, true);
                }
            }
            m_viewXY.m_bResizing = false;
            m_viewXY.okttf();
        }

        /// <summary>
        /// Draws one X axis either as a single clipped piece or, for a sweeping axis whose scroll
        /// position lies within the gap before the maximum, as two pieces stored in qqgtj and
        /// qqgtk. The last parameter chooses khrtr instead of khrtu. The renderer clip is cleared
        /// on return.
        /// </summary>
        private void khrtq(bool bRenderSeriesBeforeMapAxis, bool bApplyGridZOrderOnceEvenInNone, int iXAx,
        AxisX xAxis, bool bSweeping, bool bDrawEvenChartRectBehindZeroIsEmpty = false)
        {
            // 1 means a single piece, 2 means the axis wraps and is drawn as two pieces.
            int iSelectedSegIndex = 1;
            if (bSweeping)
            {
                // Example: minimum 0, maximum 100, gap 10 percent gives a gap of 10; a scroll
                // position of 95 exceeds 90 and needs two pieces, while 50 keeps a single piece.
                double dAxisInterval = xAxis.m_dMaximum - xAxis.m_dMinimum;
                double dAxisGapInterval = xAxis.m_dSweepingGapPercents * dAxisInterval / 100;
                if (xAxis.m_dScrollPos > xAxis.m_dMaximum - dAxisGapInterval)
                {
                    iSelectedSegIndex = 2;
                }
                if (iSelectedSegIndex == 1)
                {
                    // The single piece is clipped to qqfll, grown by one pixel on every side when
                    // vafbx returns true.
                    xAxis.qqgtj = m_viewXY.qqfll;//Sweeping axis rendering restricted in this area once.
                    if (m_viewXY.m_tbMarginBorder.vafbx())
                    {
                        xAxis.qqgtj.X -= 1;
                        xAxis.qqgtj.Y -= 1;
                        xAxis.qqgtj.Width += 2;
                        xAxis.qqgtj.Height += 2;
                    }
                    // A valid grid segment index narrows the clip vertically to that segment's top
                    // and bottom from qqflh while keeping the axis piece's horizontal extent.
                    int iGraphSegBarSegmentIndex = xAxis.m_iGridSegmentIndex;
                    if (iGraphSegBarSegmentIndex >= 0 && iGraphSegBarSegmentIndex < m_viewXY.qqflh.SegmentCount)
                    {
                        RectangleRD rectClip = new RectangleRD(
                            xAxis.qqgtj.Left,
                            m_viewXY.qqflh.SegmentTops[iGraphSegBarSegmentIndex],
                            xAxis.qqgtj.Width,
                            m_viewXY.qqflh.SegmentBottoms[iGraphSegBarSegmentIndex] - m_viewXY.qqflh.SegmentTops[iGraphSegBarSegmentIndex]);
                        m_rd.SetClipRect(rectClip);
                    }
                    else
                    {
                        m_rd.SetClipRect(xAxis.qqgtj);
                    }
                    if (bDrawEvenChartRectBehindZeroIsEmpty)
                    {
                        khrtr(xAxis, 0, 1, xAxis.qqgto.olkpl, false, false);
                    }
                    else
                    {
                        khrtu(0, 1, bRenderSeriesBeforeMapAxis, bApplyGridZOrderOnceEvenInNone, iXAx, xAxis, xAxis.qqgto.olkpl);
                    }
                }
                else
                {//Two-piece X-axis drawing.
                    // Continuing the example: 95 - 100 + 10 = 5, so the first piece starts at the
                    // screen position of value 5 and runs to the right plot edge.
                    double dNewScrollPos = xAxis.m_dScrollPos - dAxisInterval + dAxisGapInterval;//Actual axis is moved by the gap for calc.

                    xAxis.qqgtj.X = (float)MathRoutines.RoundToInt(xAxis.mhwpr(dNewScrollPos, false, null));
                    xAxis.qqgtj.Y = m_viewXY.qqfll.Y;
                    xAxis.qqgtj.Height = m_viewXY.qqfll.Height;
                    xAxis.qqgtj.Width = dsuza - m_viewXY.m_iMarginRight - xAxis.qqgtj.X - 1;
                    // On a reversed axis the first piece runs instead from the left plot edge to
                    // that position.
                    if (xAxis.m_bReversed)
                    {
                        float dRight = m_viewXY.qqfll.X;
                        xAxis.qqgtj.X = dRight;
                        xAxis.qqgtj.Width = MathRoutines.RoundToInt(xAxis.mhwpr(dNewScrollPos, false, null)) - dRight - 1;
                    }
                    xAxis.qqgtj.Y = m_viewXY.qqfll.Y;
                    xAxis.qqgtj.Height = m_viewXY.qqfll.Height;
                    if (m_viewXY.m_tbMarginBorder.vafbx())
                    {
                        xAxis.qqgtj.Y -= 1;
                        xAxis.qqgtj.Height += 2;
                        xAxis.qqgtj.Width += 1;
                    }
                    RectangleRD rectClip = m_viewXY.qqfll;
                    // The gap in pixels. Example: dsuza 800 with both margins 50 and a 10 percent
                    // gap gives 700 * 10 / 100 = 70.
                    int iGap = MathRoutines.RoundToInt((dsuza - m_viewXY.m_iMarginLeft - m_viewXY.m_iMarginRight) * xAxis.m_dSweepingGapPercents / 100);

                    // The second piece qqgtk covers the wrapped part ending (or, reversed,
                    // starting) at the position of scroll position minus the axis interval; it is
                    // shortened so it does not run into the gap past the plot edge.
                    if (xAxis.m_bReversed)
                    {
                        int iX = MathRoutines.RoundToInt(xAxis.mhwpr(xAxis.m_dScrollPos - dAxisInterval, false, null));
                        xAxis.qqgtk.X = iX;
                        if (iX - iGap < rectClip.Left)
                        {
                            xAxis.qqgtk.Width = rectClip.Right - rectClip.Left - iGap;
                        }
                        else
                        {
                            xAxis.qqgtk.Width = rectClip.Right - iX;
                        }
                    }
                    else
                    {
                        int iRight = MathRoutines.RoundToInt(xAxis.mhwpr(xAxis.m_dScrollPos - dAxisInterval, false, null));
                        xAxis.qqgtk.X = rectClip.X;
                        // Example: iRight 780, iGap 70, right edge at 750; the overflow of 100
                        // moves the piece's left edge 100 pixels right.
                        if (iRight + iGap > dsuza - m_viewXY.m_iMarginRight)
                        {
                            xAxis.qqgtk.X = xAxis.qqgtk.X + (iRight + iGap - (dsuza - m_viewXY.m_iMarginRight));
                        }
                        xAxis.qqgtk.Width = iRight - xAxis.qqgtk.X;
                    }
                    xAxis.qqgtk.Y = rectClip.Y;
                    xAxis.qqgtk.Height = rectClip.Height;
                    if (m_viewXY.m_tbMarginBorder.vafbx())
                    {
                        xAxis.qqgtk.X -= 1;
                        xAxis.qqgtk.Y -= 1;
                        xAxis.qqgtk.Height += 2;
                        xAxis.qqgtk.Width += 1;
                    }

                    int iGraphSegBarSegmentIndex = xAxis.m_iGridSegmentIndex;
                    if (iGraphSegBarSegmentIndex >= 0 && iGraphSegBarSegmentIndex < m_viewXY.qqflh.SegmentCount)
                    {
                        RectangleRD rectClipBar = new RectangleRD(
                            xAxis.qqgtj.Left,
                            m_viewXY.qqflh.SegmentTops[iGraphSegBarSegmentIndex],
                            xAxis.qqgtj.Width,
                            m_viewXY.qqflh.SegmentBottoms[iGraphSegBarSegmentIndex] - m_viewXY.qqflh.SegmentTops[iGraphSegBarSegmentIndex]);
                        m_rd.SetClipRect(rectClipBar);
                    }
                    else
                    {
                        m_rd.SetClipRect(xAxis.qqgtj);
                    }
                    // qqgtl is zeroed before the first piece; khrtr sets it per rectangle for
                    // piece 0 and qqgtm for piece 1.
                    xAxis.qqgtl = 0;
                    // In the first pass a zero-width piece still goes to khrtr, with its last
                    // argument true; in the second pass khrtr always runs with false.
                    if (bDrawEvenChartRectBehindZeroIsEmpty || xAxis.qqgtj.Width <= 0)
                    {
                        khrtr(xAxis, 0, 2, xAxis.qqgto.olkpl, false, !bDrawEvenChartRectBehindZeroIsEmpty);
                    }
                    else
                    {
                        khrtu(0, 2, bRenderSeriesBeforeMapAxis, bApplyGridZOrderOnceEvenInNone, iXAx, xAxis, xAxis.qqgto.olkpl);
                    }
                    // After the first piece, qqgtj is widened vertically to the whole control
                    // height.
                    xAxis.qqgtj.Y = 0;
                    xAxis.qqgtj.Height = dsuyz;
                    m_rd.SetClipRect(RectangleRD.Empty);
                    //AXIS 2.
                    int iSegIndexGapBar = xAxis.m_iGridSegmentIndex;
                    // When the segment index is invalid and the second piece has no width, no clip
                    // is set and the one cleared just above stays in force.
                    if (iSegIndexGapBar >= 0 && iSegIndexGapBar < m_viewXY.qqflh.SegmentCount)
                    {
                        RectangleRD rectClip2 = new RectangleRD(
                            xAxis.qqgtk.Left,
                            m_viewXY.qqflh.SegmentTops[iSegIndexGapBar],
                            xAxis.qqgtk.Width,
                            m_viewXY.qqflh.SegmentBottoms[iSegIndexGapBar] - m_viewXY.qqflh.SegmentTops[iSegIndexGapBar]);
                        m_rd.SetClipRect(rectClip2);
                    }
                    else if (0 < xAxis.qqgtk.Width)
                    {
                        m_rd.SetClipRect(xAxis.qqgtk);
                    }
                    if (bDrawEvenChartRectBehindZeroIsEmpty || xAxis.qqgtk.Width <= 0)
                    {
                        khrtr(xAxis, 1, 2, xAxis.qqgto.olkpm, false, !bDrawEvenChartRectBehindZeroIsEmpty);
                    }
                    else if (xAxis.qqgtk.Width > 0)
                    {
                        khrtu(1, 2, bRenderSeriesBeforeMapAxis, bApplyGridZOrderOnceEvenInNone, iXAx, xAxis, xAxis.qqgto.olkpm);
                    }
                    xAxis.qqgtk.Height = dsuyz;

                    m_rd.SetClipRect(RectangleRD.Empty);
                }
            }
            else
            {
                // A non-sweeping axis gets its single piece from khrub.
                xAxis.qqgtj = khrub(xAxis);

                int iSegIndex = xAxis.m_iGridSegmentIndex;
                if (iSegIndex >= 0 && iSegIndex < m_viewXY.qqflh.SegmentCount)
                {
                    RectangleRD rectClip = new RectangleRD(
                        xAxis.qqgtj.Left,
                        m_viewXY.qqflh.SegmentTops[iSegIndex],
                        xAxis.qqgtj.Width,
                        m_viewXY.qqflh.SegmentBottoms[iSegIndex] - m_viewXY.qqflh.SegmentTops[iSegIndex]);
                    m_rd.SetClipRect(rectClip);
                }
                else
                {
                    m_rd.SetClipRect(xAxis.qqgtj);
                }
                // Margin fields are saved and restored around the drawing call, so values
                // rewritten inside khrtr or khrtu do not carry over to the next X axis.
                if (xAxis.qqgto.olkpl != null && 0 < xAxis.qqgto.olkpl.Count)
                {
                    int ktxIRMarginMemoryTop = dsvge;
                    int ktxIRMarginMemoryBottom = dsvgg;
                    int ktxIRMarginMemoryLeft = m_viewXY.m_iMarginLeft;
                    int ktxIRMarginMemoryRight = m_viewXY.m_iMarginRight;
                    if (bDrawEvenChartRectBehindZeroIsEmpty)
                    {
                        khrtr(xAxis, 0, 1, xAxis.qqgto.olkpl, false, false);
                    }
                    else
                    {
                        khrtu(0, 1, bRenderSeriesBeforeMapAxis, bApplyGridZOrderOnceEvenInNone, iXAx, xAxis, xAxis.qqgto.olkpl);
                    }
                    //Restore state.
                    dsvge = ktxIRMarginMemoryTop;
                    dsvgg = ktxIRMarginMemoryBottom;
                    m_viewXY.m_iMarginLeft = ktxIRMarginMemoryLeft;
                    m_viewXY.m_iMarginRight = ktxIRMarginMemoryRight;
                }
            }
            m_rd.SetClipRect(RectangleRD.Empty);
        }

        /// <summary>
        /// Draws the annotations that match the given flags once for each zoomable chart rectangle,
        /// with the margin fields temporarily set to that rectangle's left and right edges. Nothing
        /// is done for a null or empty list.
        /// </summary>
        private void khrtr(AxisX xAxis, int iSelectedIndexInUseXArr, int iSelectedSegIndex, System.Collections.Generic.List<eexgc> listZoomableChartRects,
        bool bBehindSeries, bool bParallelLinesNeededForMarginArea)
        {
            if (listZoomableChartRects != null && 0 < listZoomableChartRects.Count)
            {
                //Store margins
                int iMarginLeftStored = dsvge;
                int iMarginRightStored = dsvgg;
                int iMarginLeftStored2 = m_viewXY.m_iMarginLeft;
                int iMarginRightStored2 = m_viewXY.m_iMarginRight;
                RectangleRD rectClipStored = m_rd.GetClipRect();
                bool bParallelMarginSpann = xAxis.mhwpo(iSelectedIndexInUseXArr);
                int iCount = listZoomableChartRects.Count;
                for (int iSegment = 0; iSegment < iCount; ++iSegment)
                {
                    eexgc zoomableChartRect = listZoomableChartRects[iSegment];
                    // Example: dsuza 800 and a rectangle at X 60 with width 680 give a left margin
                    // of 60 and a right margin of 800 - 740 = 60.
                    dsvge = m_viewXY.m_iMarginLeft = (int)zoomableChartRect.acfol.Left;//Modifies.
                    dsvgg = m_viewXY.m_iMarginRight = (int)(dsuza - zoomableChartRect.acfol.Right);//Modifies.
                    // When mhwpo reports a parallel margin span, the clip takes the rectangle's
                    // horizontal extent and qqgtj's vertical extent; otherwise it is the piece's
                    // own rectangle. The clip is passed to khrxz, not set on the renderer.
                    RectangleRD rectClip;
                    if (iSelectedIndexInUseXArr == 0)
                    {
                        xAxis.qqgtl = iSegment;//Modifies.
                        if (bParallelMarginSpann)
                        {//Draw axis parallel to margin area if so requested.
                            rectClip = new RectangleRD((int)zoomableChartRect.acfol.X, (int)xAxis.qqgtj.Y,
                                                       (int)zoomableChartRect.acfol.Width, (int)xAxis.qqgtj.Height);
                        }
                        else
                        {
                            rectClip = xAxis.qqgtj;
                        }
                    }
                    else
                    {
                        xAxis.qqgtm = iSegment;//Modifies.
                        if (bParallelMarginSpann)
                        {//Draw axis parallel to margin area if so requested.
                            rectClip = new RectangleRD((int)zoomableChartRect.acfol.X, (int)xAxis.qqgtj.Y,
                                                       (int)zoomableChartRect.acfol.Width, (int)xAxis.qqgtj.Height);
                        }
                        else
                        {
                            rectClip = xAxis.qqgtk;
                        }
                    }
                    // The rectangle from the list is replaced by the one khrtw returns for this
                    // piece and index.
                    zoomableChartRect = khrtw(iSelectedIndexInUseXArr, xAxis, iSegment);
                    IList<AnnotationXY> annotations = m_viewXY.m_listAnnotations;
                    if (annotations != null)
                    {
                        foreach (AnnotationXY annotation in annotations ?? Enumerable.Empty<AnnotationXY>())
                        {
                            // Annotations pass the filter when visible and when their behind flag
                            // and render-behind-axes flag match the two boolean arguments.
                            if (annotation.m_bVisible && annotation.m_bBehind == bBehindSeries && annotation.m_bRenderBehindAxes == bParallelLinesNeededForMarginArea)
                            {
                                if (annotation.qqffl != null)
                                {
                                    // Annotations bound to another X axis are skipped for drawing;
                                    // unbound ones use the first X axis range with no chart
                                    // rectangle and are drawn for every axis and every rectangle.
                                    if (object.ReferenceEquals(annotation.qqffl, xAxis))
                                    {
                                        khrxz(annotation.qqffl.m_dMinimum, annotation.qqffl.m_dMaximum, iSelectedIndexInUseXArr, iSelectedSegIndex, rectClip, annotation, zoomableChartRect);
                                    }
                                }
                                else
                                {
                                    khrxz(m_viewXY.m_listXAxes[0].m_dMinimum, m_viewXY.m_listXAxes[0].m_dMaximum, iSelectedIndexInUseXArr, iSelectedSegIndex, rectClip, annotation, null);
                                }
                                // dsvfs collects each annotation that passed the filter once,
                                // including ones bound to a different X axis that were not drawn
                                // here.
                                if (!dsvfs.Contains(annotation))
                                {
                                    dsvfs.Add(annotation);
                                }
                            }
                        }
                    }
                }
                //Restore margins.
                dsvge = iMarginLeftStored;
                dsvgg = iMarginRightStored;
                m_viewXY.m_iMarginLeft = iMarginLeftStored2;
                m_viewXY.m_iMarginRight = iMarginRightStored2;

                m_rd.SetClipRect(rectClipStored);
            }
        }
        /// <summary>
        /// Clears the dsvgy flag and calls egjfy on the first dsvgw entries of dsvgu; nothing is
        /// done while the flag is false.
        /// </summary>
        private void khrts()
        {//Put stuff here which must be done always after render to frame buffer.
            if (dsvgy)
            {
                dsvgy = false;
                for (int scr = 0; scr < dsvgw; ++scr)
                {
                    dsvgu[scr].egjfy();
                }
            }
        }
    }
}
