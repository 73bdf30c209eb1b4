/*
 * Routes a pointer button press on an XY chart view through a fixed priority order of hit tests
 * and stops at the first object that takes it. The order is the chart title, the scroll bars, the
 * legend boxes, then front annotations, the titles of xmieb, xmigb and xmige, axis titles and unit
 * labels, and middle annotations. After those come front cursors, chart and series event markers,
 * the axes and the series, then rear cursors and rear annotations. If nothing takes the press, the
 * button and modifier state decide whether a click zoom, a rubber-band zoom or a pan starts inside
 * the plotting margins. SetPanStartPosition records the pan origin on the chart and every axis,
 * and StoreAxisRanges snapshots each axis' current minimum and maximum.
 */
using System.Collections.Generic;
using Arction.Wpf.ChartingMVVM.Annotations;
using Arction.Wpf.ChartingMVVM.Axes;
using Arction.Wpf.ChartingMVVM.EventMarkers;
using Arction.Wpf.ChartingMVVM.SeriesXY;
using Arction.Wpf.ChartingMVVM.Titles;
using Double2 = Arction.RenderingDefinitions.Double2;
using RectangleRD = Arction.RenderingDefinitions.RectangleRD;

namespace Arction.Wpf.ChartingMVVM.Views.ViewXY
{
    public partial class ViewXY : View2D
    {
        #region mouse

        /// <summary>
        /// Returns true as soon as one object or one zoom/pan mode consumes the press, and false
        /// when nothing does. The base call runs first, so the base class still sees presses that
        /// this method later ignores.
        /// </summary>
        protected override bool DeviceButtonDown(UserInteractiveDeviceEventArgs eventArguments,
                                                 UserInteractiveDeviceEventType eventType, LightningChart chart)
        {
            // With no xmhzi there is nothing to hit-test, so the method returns before even the
            // base handler runs.
            if (xmhzi == null)
            {
                return false;
            }

            // Let base class to check all the UserInteraction flags
            // and to call all the events before anything else.
            base.DeviceButtonDown(eventArguments, eventType, chart);

            var bIsOverGraph = !m_bUserInteractiveDeviceIsOverGraph;
            // These two flags are cleared on every press that gets past the null check, before any
            // early return below.
            xmigs = false;
            xmiga.xeggy = false;

            // Check the chart title here
            // because otherwise it is overlapped by some other objects like annotations
            if (xmhzi.m_title != null && xmhzi.m_title.m_bVisible && xmhzi.m_title.m_bUserInteraction)
            {
                // The title is tested ahead of everything else, so a press on it never reaches
                // annotations drawn over it.
                if (HandleDeviceButtonDownAction(eventArguments, bIsOverGraph, xmhzi.m_title))
                {
                    return true;
                }
            }

            // Mimic LightningChartUltimate behavior: check the scrollbars first.
            bool bHorizontalScrollBarHandled = HandleHorizontalScrollBarsDeviceButtonDown(eventArguments, eventType, bIsOverGraph);
            // Both scroll bar handlers run before either result is tested, so each one gets the
            // press even when the other has already handled it.
            bool bVerticalScrollBarHandled = HandleVerticalScrollBarsDeviceButtonDown(eventArguments, eventType, bIsOverGraph);
            if (bHorizontalScrollBarHandled || bVerticalScrollBarHandled)
            {
                return true;
            }
            // The press position is truncated toward zero to integers, e.g. (10.7, 3.2) becomes
            // (10, 3); every later bounds test uses these values.
            Double2 dl = xmhzi.rdxmb;
            int x = (int)dl.X;
            int y = (int)dl.Y;
            int l, i, ii, k, jj, j, iiii;
            List<SeriesBaseXY> listEnabledInteractiveSeries;
            bool bBehind;
            List<SeriesBaseXY> listEnabledNonBandSeries;
            Band band;
            SeriesBaseXY objActiveSeries;
            bool bKeepAspectRatio, bLeft, bMiddle, bRight, bShift, bCtrl;
            int index;
            LegendBoxXY lb;
            IList<SeriesBaseXY> listAllSeries;
            // Legend boxes are tested from the last index down to index 0. The first one that
            // handles the press ends the method.
            if (m_listLegendBoxes != null && 0 < m_listLegendBoxes.Count)
            {
                // From front to back
                for (index = m_listLegendBoxes.Count - 1; 0 <= index; index--)
                {
                    lb = m_listLegendBoxes[index];
                    if (lb != null && lb.m_bVisible && lb.m_bUserInteraction)
                    {
                        // The bounds test includes all four edges. A box at X=100 with Right=150
                        // accepts x from 100 to 150.
                        var lbRect = lb.xmicn;
                        if (x >= lbRect.X && x <= lbRect.Right && y >= lbRect.Y && y <= lbRect.Bottom)
                        {
                            listAllSeries = GetAll2DSeries();
                            // These two references are cleared before the series are asked, so a
                            // series that hits sets them fresh for this press.
                            lb.xmicr = null;
                            lb.xmics = null;
                            // With checkboxes shown, each series is asked through capty; otherwise
                            // through captz. The first series that returns true ends the method.
                            if (lb.m_bShowCheckboxes)
                            {
                                foreach (SeriesBaseXY s in listAllSeries)
                                {
                                    if (s.capty(x, y, lb, this))
                                    {
                                        return true;
                                    }
                                }
                            }
                            else
                            {
                                foreach (SeriesBaseXY s in listAllSeries)
                                {
                                    if (s.captz(x, y, lb, this))
                                    {
                                        return true;
                                    }
                                }
                            }
                        }
                        // The scroll bars and extra interaction of a visible, interactive box are
                        // checked even when the press lies outside xmicn.
                        if (HandleDeviceButtonDownOnLegendBoxScrollBars(lb, eventArguments, eventType, bIsOverGraph))
                        {
                            return true;
                        }
                        // Check additional interaction
                        if (HandleDeviceButtonDownAction(eventArguments, bIsOverGraph, lb))
                        {
                            return true;
                        }
                    }
                }
            }
            // l holds the annotation count and is reused by the two later annotation passes. All
            // three passes are skipped while svtcy equals upnbc.sxste.
            l = xmhzi.rdxqw.Count;
            if (svtcy != upnbc.sxste && l > 0)
            {
                AnnotationXY a;
                for (i = l - 1; 0 <= i; i--)
                {
                    a = xmhzi.rdxqw[i];
                    // This first pass takes only visible annotations with neither m_bBehind nor
                    // m_bRenderBehindAxes set. The two later passes take the other flag
                    // combinations.
                    if (a.m_bVisible && !a.m_bBehind && !a.m_bRenderBehindAxes)
                    {
                        if (HandleDeviceButtonDownAction(eventArguments, bIsOverGraph, a))
                        {
                            return true;
                        }
                    }
                }
            }
            // The title-related objects of xmieb, then xmigb, then xmige are tested from each
            // list's last entry to its first. Entries whose m_titleRelated is null are skipped.
            iiii = xmieb.Count;
            TitleBase sdm2D;
            if (0 < iiii)
            {
                for (ii = iiii - 1; 0 <= ii; ii--)
                {
                    if (xmieb[ii].m_titleRelated != null)
                    {
                        {
                            sdm2D = xmieb[ii].m_titleRelated as TitleBase;
                            if (HandleDeviceButtonDownAction(eventArguments, bIsOverGraph, sdm2D))
                            {
                                return true;
                            }
                        }
                    }
                }
            }
            k = xmigb.Count;
            if (0 < k)
            {
                for (jj = k - 1; 0 <= jj; jj--)
                {
                    if (xmigb[jj].m_titleRelated != null)
                    {
                        {
                            sdm2D = xmigb[jj].m_titleRelated as TitleBase;
                            if (HandleDeviceButtonDownAction(eventArguments, bIsOverGraph, sdm2D))
                            {
                                return true;
                            }
                        }
                    }
                }
            }
            j = xmige.Count;
            if (0 < j)
            {
                for (i = j - 1; 0 <= i; i--)
                {
                    if (xmige[i].m_titleRelated != null)
                    {
                        {
                            sdm2D = xmige[i].m_titleRelated as TitleBase;
                            if (HandleDeviceButtonDownAction(eventArguments, bIsOverGraph, sdm2D))
                            {
                                return true;
                            }
                        }
                    }
                }
            }

            // Every visible Y axis gets its title tested before any Y axis unit label is tested.
            // Both loops run from the last axis to the first.
            var cYAxes = (m_listYAxes != null) ? m_listYAxes.Count : 0;
            if (0 < cYAxes)
            {
                AxisY yAxis;
                TitleBase title;
                for (i = cYAxes - 1; 0 <= i; --i)
                {
                    yAxis = m_listYAxes[i];
                    if (yAxis != null && yAxis.m_bVisible)
                    {
                        if (yAxis.m_title != null)
                        {
                            title = yAxis.m_title;
                            if (title.m_bVisible && title.m_bUserInteraction)
                            {
                                if (HandleDeviceButtonDownAction(eventArguments, bIsOverGraph, title))
                                {
                                    return true;
                                }
                            }
                        }
                    }
                }
                for (i = cYAxes - 1; 0 <= i; --i)
                {
                    yAxis = m_listYAxes[i];
                    if (yAxis != null && yAxis.m_bVisible)
                    {
                        if (yAxis.m_units != null)
                        {
                            // A unit label is tested only when it is visible and user interaction
                            // is on for it.
                            TitleBase unitLabel = yAxis.m_units;
                            if (unitLabel.m_bVisible && unitLabel.m_bUserInteraction)
                            {
                                if (HandleDeviceButtonDownAction(eventArguments, bIsOverGraph, unitLabel))
                                {
                                    return true;
                                }
                            }
                        }
                    }
                }
            }

            // X axes follow the same order as Y axes: all titles first, then all unit labels, each
            // from the last axis to the first.
            var cXAxes = (m_listXAxes != null) ? m_listXAxes.Count : 0;
            if (0 < cXAxes)
            {
                AxisX xAxis;
                TitleBase title;
                for (i = cXAxes - 1; 0 <= i; --i)
                {
                    xAxis = m_listXAxes[i];
                    if (xAxis != null && xAxis.m_bVisible)
                    {
                        if (xAxis.m_title != null)
                        {
                            title = xAxis.m_title;
                            if (title.m_bVisible && title.m_bUserInteraction)
                            {
                                if (HandleDeviceButtonDownAction(eventArguments, bIsOverGraph, title))
                                {
                                    return true;
                                }
                            }
                        }
                    }
                }
                for (i = cXAxes - 1; 0 <= i; --i)
                {
                    xAxis = m_listXAxes[i];
                    if (xAxis != null && xAxis.m_bVisible)
                    {
                        if (xAxis.m_units != null)
                        {
                            TitleBase unitLabel = xAxis.m_units;
                            if (unitLabel.m_bVisible && unitLabel.m_bUserInteraction)
                            {
                                if (HandleDeviceButtonDownAction(eventArguments, bIsOverGraph, unitLabel))
                                {
                                    return true;
                                }
                            }
                        }
                    }
                }
            }

            if (svtcy != upnbc.sxste && l > 0)
            {
                AnnotationXY a;
                for (i = l - 1; 0 <= i; i--)
                {
                    a = xmhzi.rdxqw[i];
                    // The exclusive-or picks annotations with exactly one of m_bBehind and
                    // m_bRenderBehindAxes set. An annotation with m_bBehind true and
                    // m_bRenderBehindAxes false is tested here.
                    if (a.m_bVisible && a.m_bBehind ^ a.m_bRenderBehindAxes)
                    {
                        if (HandleDeviceButtonDownAction(eventArguments, bIsOverGraph, a))
                        {
                            return true;
                        }
                    }
                }
            }
            // Only cursors without m_bBehind are tested here, from index 0 upward. Cursors with
            // m_bBehind wait until after the series.
            var cCursors = (m_listCursors != null) ? m_listCursors.Count : 0;
            for (i = 0; i < cCursors; ++i)
            {
                LineSeriesCursor lsc = m_listCursors[i];
                if (!lsc.m_bBehind)
                {
                    if (HandleDeviceButtonDownAction(eventArguments, bIsOverGraph, lsc))
                    {
                        return true;
                    }
                }
            }

            // The loop starts at Count - 1, or at -1 when the list is null, in which case the body
            // never runs. A marker itself is tested regardless of its label, but its label is
            // tested only when it is visible.
            for (i = ((m_listChartEventMarkers != null) ? m_listChartEventMarkers.Count : 0) - 1; 0 <= i; i--)
            {
                if (HandleDeviceButtonDownAction(eventArguments, bIsOverGraph, m_listChartEventMarkers[i]))
                {
                    return true;
                }
                // Also check the label object.
                if (m_listChartEventMarkers[i].m_label != null && m_listChartEventMarkers[i].m_label.m_bVisible)
                {
                    if (HandleDeviceButtonDownAction(eventArguments, bIsOverGraph, m_listChartEventMarkers[i].m_label))
                    {
                        return true;
                    }
                }
            }
            // The list from bkizh is used both for the series event markers and for the series hit
            // tests below.
            listEnabledInteractiveSeries = bkizh();

            // Series event markers, from front to back
            IList<SeriesEventMarker> seriesEventMarkers;
            int iMarker;
            foreach (SeriesBaseXY serie in listEnabledInteractiveSeries)
            {
                seriesEventMarkers = null;
                // The type checks run in order and the first match supplies the marker list.
                // Series of any other type have no markers tested.
                if (serie is BlockSeriesBase)
                {
                    seriesEventMarkers = (serie as BlockSeriesBase).m_listSeriesEventMarkers;
                }
                else if (serie is PointLineSeriesBase)
                {
                    seriesEventMarkers = (serie as PointLineSeriesBase).m_listSeriesEventMarkers;
                }
                else if (serie is SeriesXY.StockSeries)
                {
                    seriesEventMarkers = (serie as SeriesXY.StockSeries).m_listSeriesEventMarkers;
                }
                else if (serie is HighLowSeriesBase)
                {
                    seriesEventMarkers = (serie as HighLowSeriesBase).m_listSeriesEventMarkers;
                }
                if (seriesEventMarkers != null)
                {
                    // Markers are tested from the last one to the first. A marker's label gets its
                    // own test only if the label exists and is visible.
                    for (iMarker = seriesEventMarkers.Count - 1; 0 <= iMarker; iMarker--)
                    {
                        if (HandleDeviceButtonDownAction(eventArguments, bIsOverGraph, seriesEventMarkers[iMarker]))
                        {
                            return true;
                        }
                        // Also check the label object.
                        if (seriesEventMarkers[iMarker].m_label != null && seriesEventMarkers[iMarker].m_label.m_bVisible)
                        {
                            if (HandleDeviceButtonDownAction(eventArguments, bIsOverGraph, seriesEventMarkers[iMarker].m_label))
                            {
                                return true;
                            }
                        }
                    }
                }
            }

            // The axes themselves
            IList<AxisY> listYAxes = m_listYAxes;
            // ryeaq<AxisY>.mkitd stands in for a null list. Each axis has xmjpn reset to 0 before
            // its own test, so axes after one that handles the press keep their previous value.
            foreach (AxisY axis in listYAxes ?? ryeaq<AxisY>.mkitd)
            {
                axis.xmjpn = 0;
                if (HandleDeviceButtonDownAction(eventArguments, bIsOverGraph, axis))
                {
                    return true;
                }
            }
            // X axes are tested only after every Y axis has declined the press.
            IList<AxisX> listXAxes = m_listXAxes;
            foreach (AxisX axis in listXAxes ?? ryeaq<AxisX>.mkitd)
            {
                axis.xmjpn = 0;
                if (HandleDeviceButtonDownAction(eventArguments, bIsOverGraph, axis))
                {
                    return true;
                }
            }

            // Each series that handles the press sets bBehind. The first one becomes
            // objActiveSeries, unless a Band stops the loop first.
            bBehind = false;
            listEnabledNonBandSeries = new List<SeriesBaseXY>(listEnabledInteractiveSeries.Count);
            band = null;
            objActiveSeries = null;
            foreach (SeriesBaseXY serie in listEnabledInteractiveSeries)
            {
                if (HandleDeviceButtonDownAction(eventArguments, bIsOverGraph, serie))
                {
                    bBehind = true;
                    // The loop breaks at the first series that is a Band with xmiow set and a
                    // state other than Idle. The series after it are never tested.
                    if (band == null && serie is Band && (serie as Band).xmiow)
                    {
                        // The first enabled Band type found which is active and 
                        // must be processed before all other types.
                        if (serie.xmhzw != UserInteractiveObject.InteractionState.Idle)
                        {
                            band = serie as Band;
                            break;
                        }
                    }
                    if (objActiveSeries == null)
                    {
                        objActiveSeries = serie;
                    }
                    // A series left in the Selecting state is reported to the chart manager when
                    // one exists, even if it is reset to Idle later.
                    if (serie.xmhzw == UserInteractiveObject.InteractionState.Selecting)
                    {
                        if (xmhzi.m_chartManager != null)
                        {
                            xmhzi.m_chartManager.spflq(xmhzi, this, serie);
                        }
                    }
                    if (serie != objActiveSeries)
                    {
                        // objActiveSeries might be Band too.
                        if (serie != band)
                        {
                            listEnabledNonBandSeries.Add(serie);
                        }
                    }
                }
            }
            // When such a Band was found, every other enabled interactive series is set back to
            // Idle and the press counts as handled. This also undoes any Selecting state set in
            // the loop.
            if (band != null)
            {
                // Only set the Band to interactive state.
                foreach (SeriesBaseXY serie in listEnabledInteractiveSeries)
                {
                    if (serie != band)
                    {
                        // It also set the selecting state off the serie right away 
                        // which was set in the code above.
                        SetInteractiveObjectToIdle(serie);
                    }
                }
                return true;
            }
            // Otherwise the first series that handled the press keeps its state, and all the
            // others are set to Idle.
            if (objActiveSeries != null)
            {
                // Only set the first found active series to interactive state.
                foreach (SeriesBaseXY serie in listEnabledInteractiveSeries)
                {
                    if (serie != objActiveSeries)
                    {
                        // It also set the selecting state off the serie right away 
                        // which was set in the code above.
                        SetInteractiveObjectToIdle(serie);
                    }
                }
                return true;
            }
            if (bBehind)
            {
                return true;
            }
            // A press also counts as handled while xmidx.hqqbf holds a series object.
            if (xmidx.hqqbf is SeriesBaseXY)
            {
                return true;
            }

            // Cursors with m_bBehind are tested after the series, again from index 0 upward.
            for (i = 0; i < cCursors; ++i)
            {
                LineSeriesCursor lsc = m_listCursors[i];
                if (lsc.m_bBehind)
                {
                    if (HandleDeviceButtonDownAction(eventArguments, bIsOverGraph, lsc))
                    {
                        return true;
                    }
                }
            }

            if (svtcy != upnbc.sxste && l > 0)
            {
                AnnotationXY a;
                for (i = l - 1; 0 <= i; i--)
                {
                    a = xmhzi.rdxqw[i];
                    // The last annotation pass takes visible annotations with both m_bBehind and
                    // m_bRenderBehindAxes set.
                    if (a.m_bVisible && a.m_bBehind && a.m_bRenderBehindAxes)
                    {
                        if (HandleDeviceButtonDownAction(eventArguments, bIsOverGraph, a))
                        {
                            return true;
                        }
                    }
                }
            }
            // Zoom and pan are considered only when no object above took the press.
            bKeepAspectRatio = m_zoomPanOptions.m_aspectRatio.m_aspectRatio != AspectRatioViewXY.Off;
            bLeft = eventArguments.IsButtonPressed(UserInteractiveDeviceButton.Primary);
            bMiddle = eventArguments.IsButtonPressed(UserInteractiveDeviceButton.Tertiary);
            bRight = eventArguments.IsButtonPressed(UserInteractiveDeviceButton.Secondary);
            // A modifier counts only when its option is enabled and its bit is set in the flags
            // from xmhzi.cslwc().
            bShift = m_zoomPanOptions.m_bShiftEnabled && (xmhzi.cslwc() & ryeay.rwglx) != 0;
            bCtrl = m_zoomPanOptions.m_bCtrlEnabled && (xmhzi.cslwc() & ryeay.rwglw) != 0;
            bkixq(eventArguments);
            // A primary press with a map item in xmjeb hands that item and its layer index to the
            // map before any zoom or pan decision.
            if (m_map != null && m_map.xmjeb != null && bLeft)
            {
                m_map.srdgs(m_map.xmjeb, m_map.m_iMouseOverMapItemLayer);
            }
            if (bRight || bLeft)
            {
                // Shift or Ctrl with the primary or secondary button starts a click zoom, and this
                // is checked before the configured button actions.
                if (bShift || bCtrl)
                {
                    xmidx.hqqbf = null;
                    // Bounds are strict on all four sides. With m_iMarginLeft 50, m_iMarginRight
                    // 20 and rdxkc 500, x must lie from 51 to 479.
                    if (x > m_iMarginLeft && x < xmhzi.rdxkc - m_iMarginRight && y > m_iMarginTop && y < xmhzi.rdxkb - m_iMarginBottom)
                    {
                        bool bHorzAxisZoom = false;
                        bool bVertAxisZoom = false;
                        // With aspect ratio kept, both axes zoom whatever the modifier. Without
                        // it, Shift alone zooms only the horizontal axis and Ctrl alone only the
                        // vertical axis.
                        if (bKeepAspectRatio)
                        {
                            // Aspect ratio is kept: zoom both axes.
                            bHorzAxisZoom = true;
                            bVertAxisZoom = true;
                        }
                        if (bShift)
                        {
                            // Shift: zoom the horizontal axis
                            bHorzAxisZoom = true;
                        }
                        if (bCtrl)
                        {
                            // Ctrl: zoom the vertical axis
                            bVertAxisZoom = true;
                        }
                        if (bHorzAxisZoom || bVertAxisZoom)
                        {
                            svtcy = upnbc.sxste;
                            // The primary button passes m_dZoomFactor and the secondary passes its
                            // reciprocal. A factor of 2 gives 2 for a primary press and 0.5 for a
                            // secondary one, centred on m_pnMouseDownCoord.
                            bkiyo(m_pnMouseDownCoord, bLeft ? m_zoomPanOptions.m_dZoomFactor : 1.0 / m_zoomPanOptions.m_dZoomFactor, bHorzAxisZoom, bVertAxisZoom, false, false);
                            // Let paint uninitialize rc_Image1.
                            xmidm = RectangleRD.Empty;
                            xmidn = RectangleRD.Empty;

                            return true;
                        }
                    }
                }
            }
            // && binds tighter than ||, so each button is paired with its own configured action.
            // The condition holds if any pressed button is mapped to Zoom.
            if (m_zoomPanOptions.m_mouseButtonActionLeft == UserInteractiveDeviceButtonAction.Zoom && bLeft
                || m_zoomPanOptions.m_mouseButtonActionMiddle == UserInteractiveDeviceButtonAction.Zoom && bMiddle
                || m_zoomPanOptions.m_mouseButtonActionRight == UserInteractiveDeviceButtonAction.Zoom && bRight)
            {
                xmidx.hqqbf = null;
                // Unlike the modifier zoom and the pan bounds, the left and top edges are
                // inclusive here. With m_iMarginLeft 50, x = 50 is accepted.
                if (x >= m_iMarginLeft && x < xmhzi.rdxkc - m_iMarginRight && y >= m_iMarginTop && y < xmhzi.rdxkb - m_iMarginBottom)
                {

                    // Mimic LightningChartUltimate zoom interaction: then rubber band annoation is used
                    // as a zoom interface then others cannot handle the mouse down and move.

                    bool bProceed = true;
                    // When xmhzi.rdxrh exists, it gets the press first. If it handles it, the
                    // rubber band is not started.
                    if (xmhzi.rdxrh != null)
                    {
                        AnnotationXY a = xmhzi.rdxrh;
                        a.m_bUserInteraction = true; // Without user interaction HandleDeviceButtonDownAction will return early.
                        if (HandleDeviceButtonDownAction(eventArguments, bIsOverGraph, a))
                        {
                            bProceed = false;
                        }
                        // Whatever the result, the annotation is left with interaction off, xmhzz
                        // false and xmjsd set to ngmqp, so it takes no further presses on its own.
                        a.m_bUserInteraction = false;
                        a.xmhzz = false; // Disable the mouse down
                        a.xmjsd = AnnotationBase.hngsx.ngmqp;
                    }
                    if (bProceed)
                    {
                        // Starting to drag out a rubber band 
                        SetChartCursor(MouseCursors.Cross);
                        svtcy = upnbc.sxste;
                    }
                    // Let paint uninitialize rc_Image1.
                    xmidm = RectangleRD.Empty;
                    xmidn = RectangleRD.Empty;

                    return true;
                }
            }
            // Pan is checked only after zoom, so a button mapped to both starts a zoom.
            if (m_zoomPanOptions.m_mouseButtonActionLeft == UserInteractiveDeviceButtonAction.Pan && bLeft
                || m_zoomPanOptions.m_mouseButtonActionMiddle == UserInteractiveDeviceButtonAction.Pan && bMiddle
                || m_zoomPanOptions.m_mouseButtonActionRight == UserInteractiveDeviceButtonAction.Pan && bRight)
            {
                xmidx.hqqbf = null;
                // As with the modifier zoom, every margin bound is strict here.
                if (x > m_iMarginLeft && x < xmhzi.rdxkc - m_iMarginRight && y > m_iMarginTop && y < xmhzi.rdxkb - m_iMarginBottom)
                {
                    // The start point is kept in m_pointPanStart and also passed to every axis
                    // through SetPanStartPosition. The chart-level copy is stored as Double2
                    // because the integer flag defaults to false.
                    m_pointPanStart = new PointInt(x, y);
                    SetPanStartPosition(x, y);
                    svtcy = upnbc.sxsti;

                    // Also pan the map
                    if (m_map != null)
                    {
                        // The map receives the same pan start point as the axes.
                        m_map.srdhj(m_pointPanStart);
                    }

                    return true;
                }
            }
            return false;
        }
        #endregion mouse

        #region private methods

        /// <summary>
        /// bStoreAsInteger picks whether the start goes into the separate rdxod/rdxoe fields or
        /// into the Double2 rdxma. The axes receive the point even when xmhzi is null.
        /// </summary>
        internal void SetPanStartPosition(int x, int y, bool bStoreAsInteger = false)
        {
            if (xmhzi != null)
            {
                if (bStoreAsInteger)
                {
                    xmhzi.rdxod = x;
                    xmhzi.rdxoe = y;
                }
                else
                {
                    xmhzi.rdxma = new Double2(x, y);
                }
            }
            IList<AxisX> cAxes = m_listXAxes;
            // Each X axis and then each Y axis gets the start point through kqjxj. A null list is
            // replaced by mkitd, so no null is enumerated.
            foreach (AxisX item in cAxes ?? ryeaq<AxisX>.mkitd)
            {
                item.kqjxj(this, x, y);
            }
            IList<AxisY> yAxes = m_listYAxes;
            foreach (AxisY item in yAxes ?? ryeaq<AxisY>.mkitd)
            {
                item.kqjxj(this, x, y);
            }
        }

        /// <summary>
        /// Copies each axis' current m_dMinimum and m_dMaximum into xmjpi and xmjpj, X axes first,
        /// leaving the live ranges unchanged.
        /// </summary>
        internal void StoreAxisRanges()
        {
            IList<AxisX> cAxes = m_listXAxes;
            foreach (AxisX item in cAxes ?? ryeaq<AxisX>.mkitd)
            {
                item.xmjpi = item.m_dMinimum;
                item.xmjpj = item.m_dMaximum;
            }
            IList<AxisY> yAxes = m_listYAxes;
            foreach (AxisY item in yAxes ?? ryeaq<AxisY>.mkitd)
            {
                item.xmjpi = item.m_dMinimum;
                item.xmjpj = item.m_dMaximum;
            }
        }
        #endregion
    }
}
