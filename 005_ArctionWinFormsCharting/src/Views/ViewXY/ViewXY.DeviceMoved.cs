/*
 * Routes one pointer-move event through an XY view's interactive objects and returns whether any
 * of them used it. When no selection or pan mode is active, a fixed priority chain runs: the
 * object already pressed, front annotations, the main title, scrollbars, legend boxes, the chart's
 * interactive annotation, axes, then titles, cursors and event markers. The first handler that
 * reports true ends the chain. A rectangle-selection mode draws the zoom rectangle or arrow
 * preview, and a pan mode shifts the axes once a threshold is passed. Series, cursors and
 * annotations drawn behind are tried after that, and the map's enter and leave events come last.
 */
using System;
using System.Collections.Generic;
using Arction.WinForms.Charting.Annotations;
using Arction.WinForms.Charting.Axes;
using Arction.WinForms.Charting.Maps;
using Arction.WinForms.Charting.SeriesXY;

using RectangleRD = Arction.RenderingDefinitions.RectangleRD;
using Arction.RenderingDefinitions;

namespace Arction.WinForms.Charting.Views.ViewXY
{
    /// <summary>
    /// View for general XY graphs, where values can be in any range
    /// </summary>
    public partial class ViewXY : View2D
    {
        #region User interactive object device move

        /// <summary>
        /// User interactive object device moved
        /// </summary>
        /// <param name="eventArguments">event arguments</param>
        /// <param name="eventType">event type</param>
        /// <param name="chart">Chart</param>
        /// <returns>True if object is handled</returns>
        protected override bool UserInteractiveDeviceMoved(UserInteractiveDeviceEventArgs eventArguments, UserInteractiveDeviceEventType eventType, LightningChart chart)
        {
            // Without a chart or its rendering device nothing can be hit-tested or drawn, so the
            // event is reported as not handled.
            if (m_chart == null || m_chart.m_rd == null) return false;

            // base event
            base.UserInteractiveDeviceMoved(eventArguments, eventType, chart);

            // Read only after the base handler has run. This flag is passed on to most handlers
            // below, but the front and behind annotation loops in the idle chain always pass
            // false.
            bool bDeviceOutOfGraphArea = !m_bUserInteractiveDeviceIsOverGraph;

            // Handle mouse events even in outside of graph
            Double2 dpMouseCoordinates = m_chart.m_nativeCoordinates;
            // Casting truncates toward zero, so a native coordinate of 12.7 becomes 12 and -0.5
            // becomes 0. All hit-tests, thresholds and pan deltas below work on these whole
            // pixels.
            int iMouseX = (int)dpMouseCoordinates.X;
            int iMouseY = (int)dpMouseCoordinates.Y;

            // When the helper reports this position as a repeat, the event returns false before
            // any object state is touched.
            if (MoveOnSameCoordinate(iMouseX, iMouseY)) return false;

            // Holds the object that this event has already driven. Later loops compare against it,
            // so the same object is not handled twice. The series loop also falls back to it as
            // the first series it handles.
            UserInteractiveObject uioMovedObj = null;

            // Captured once and reused by all three annotation loops, so they all walk the same
            // range.
            int iAnnCount = m_chart.m_listAnnotations.Count;

            // The priority chain runs only when no selection or pan is in progress. If nothing in
            // it handles the event, control skips the selection and pan blocks and reaches the
            // series handling further down.
            if (m_eUserDeviceMoveMode == ModeOfUserDeviceMove.None)
            {
                #region UserInteractiveDeviceMove

                // Handle moving interactive down item
                if (m_userInteraction.m_opIteractiveDownItem is UserInteractiveObject)
                {
                    // The item recorded as pressed gets the first chance at the move, ahead of
                    // everything under the pointer.
                    UserInteractiveObject uioObj = m_userInteraction.m_opIteractiveDownItem as UserInteractiveObject;

                    // Idle, IdleOver and Release mean the pressed object is no longer being
                    // actively interacted with. Any other state, such as Drag, lets it keep
                    // receiving the move.
                    if (uioObj.m_eState != UserInteractiveObject.InteractionState.IdleOver && uioObj.m_eState != UserInteractiveObject.InteractionState.Idle && uioObj.m_eState != UserInteractiveObject.InteractionState.Release)
                    {
                        uioMovedObj = uioObj;
                        // When the pressed object handles the move, type-specific follow-up runs
                        // and the event ends. Otherwise the pressed item is cleared, and the chain
                        // continues with that object excluded through uioMovedObj.
                        if (HandleDeviceMoveAction(eventArguments, bDeviceOutOfGraphArea, uioObj))
                        {
                            if (m_userInteraction.m_opIteractiveDownItem is SeriesBaseXY)
                            {
                                // Series moved
                                SeriesBaseXY series = m_userInteraction.m_opIteractiveDownItem as SeriesBaseXY;

                                // A series counts as dragged only while it is in the Drag state.
                                // Any other state clears the field, so a stale dragged series is
                                // not left behind.
                                if (series.m_eState == UserInteractiveObject.InteractionState.Drag)
                                    m_draggedSeries = series;
                                else
                                    m_draggedSeries = null;

                                // With a chart manager present, a dragged series is handed to it
                                // together with the whole-pixel position. The method returns
                                // before the axis-move and in-graph move steps.
                                if (m_chart.m_chartManager != null && m_draggedSeries != null)
                                {
                                    m_chart.m_chartManager.DragSeries(m_chart, this, series, new PointInt(iMouseX, iMouseY));
                                    return true;
                                }

                                // Moving the series onto an axis is tried first. The in-graph move
                                // runs only when that attempt reports false.
                                if (!HandleSeriesMoveToAxis(eventArguments, eventType, bDeviceOutOfGraphArea))
                                    HandleSeriesMoveInGraph(eventArguments, eventType, bDeviceOutOfGraphArea);
                            }
                            else if (m_userInteraction.m_opIteractiveDownItem is AxisXYBase)
                            {
                                // Axis scrolling
                                AxisXYBase axis = m_userInteraction.m_opIteractiveDownItem as AxisXYBase;

                                // For Limit_1 scrolling, the map is flagged to rebuild its
                                // contents. On a linear scale the at-minimum flag is cleared.
                                // Otherwise the flag becomes true when the minimum has reached the
                                // log clamp: for example, a minimum of 0.001 with a clamp of 0.01
                                // sets it.
                                if (axis.m_eScrollState == AxisXYBase.ScrollState.Limit_1)
                                {
                                    // update map
                                    if (m_map != null) m_map.m_bUpdateContents = true;

                                    if (axis.m_scaleType == ScaleType.Linear)
                                        axis.m_bScrollAtMinimum = false;
                                    else
                                        axis.m_bScrollAtMinimum = axis.m_dMinimum <= axis.m_dZeroLogClamp;
                                }
                                else if (axis.m_eScrollState == AxisXYBase.ScrollState.Limit_2 || axis.m_eScrollState == AxisXYBase.ScrollState.Limit_3)
                                {
                                    // update map
                                    if (m_map != null) m_map.m_bUpdateContents = true;

                                    // Limit_2 and Limit_3 scrolling change the visible range, so
                                    // the automatic label step is recomputed as well as flagging
                                    // the map.
                                    m_autoLabelLocator.UpdateLabelStep();
                                }
                            }

                            // Reached for every pressed object that handled the move, whatever its
                            // type, so nothing else in the chain sees this event.
                            return true;
                        }

                        // No interactions
                        m_userInteraction.m_opIteractiveDownItem = null;
                    }
                    else if (uioObj.m_eState == UserInteractiveObject.InteractionState.Idle)
                    {
                        // An idle pressed item is simply released, so later events do not treat it
                        // as pressed. The chain then goes on as usual.
                        m_userInteraction.m_opIteractiveDownItem = null;
                    }
                }

                #region Interactive events on annotation

                // Make UserInteractionDeviceMove to happen on annotation
                for (int i = iAnnCount - 1; i >= 0; i--)
                {
                    // Walking from the end of the list means later annotations are tested before
                    // earlier ones.
                    AnnotationXY annXY = m_chart.m_listAnnotations[i];

                    // Only visible annotations in front are tested, that is, with neither behind
                    // flag set. The one exception is the pressed annotation, which is tested
                    // whatever its flags. Annotations with exactly one behind flag are handled
                    // after the axes, and those with both flags after the series.
                    if ((annXY.m_bVisible && !annXY.m_bBehind && !annXY.m_bRenderBehindAxes) || (object)annXY == m_userInteraction.m_opIteractiveDownItem)
                        if (HandleDeviceMoveAction(eventArguments, false, annXY)) return true;
                }

                #endregion
                #region Main title

                // Main titles move
                if (m_chart.m_title != null && m_chart.m_title.m_bVisible && m_chart.m_title.m_bUserInteraction && m_chart.m_title != uioMovedObj)
                {
                    // The main title is tested only when it is visible and accepts user
                    // interaction, and only if it was not already driven as the pressed item.
                    if (HandleDeviceMoveAction(eventArguments, bDeviceOutOfGraphArea, m_chart.m_title)) return true;
                }

                #endregion
                #region Scrollbars

                // Handle input to scrollbar objects
                bool hMoved = HandleHorizontalScrollBarsDeviceMove(eventArguments, bDeviceOutOfGraphArea, uioMovedObj);
                // Both scrollbar handlers are called before the results are combined, so the
                // vertical bars still update even when a horizontal bar used the move.
                bool vMoved = HandleVerticalScrollBarsDeviceMove(eventArguments, bDeviceOutOfGraphArea, uioMovedObj);

                if (hMoved || vMoved)
                    return true;
                #endregion
                #region Legendboxes

                // Handle input to legend boxes
                if (m_listLegendBoxes != null && 0 < m_listLegendBoxes.Count)
                {
                    // Legend boxes are tried from last to first. The hovered entry markers are
                    // reset on every move, so a box that is no longer under the pointer does not
                    // keep a stale mouse-over item.
                    for (int i = m_listLegendBoxes.Count - 1; i >= 0; i--)
                    {
                        LegendBoxXY legendBox = m_listLegendBoxes[i];
                        if (legendBox != null)
                        {
                            legendBox.m_opMouseOverAlreadyMarkedItem = null;
                            legendBox.m_opMouseOverItem = null;

                            if (legendBox.m_bVisible && legendBox.m_bUserInteraction && legendBox != uioMovedObj)
                            {
                                // Becomes true when a series highlight changed. Even if neither
                                // the scrollbars nor the box itself handle the move, such a change
                                // still ends the event, so the legend redraws.
                                bool bRefresh = false;
                                // Entry hit-testing and series highlighting run only when the
                                // legend box allows its title state to be updated.
                                if (legendBox.LegendBoxTitleStateUpdateEnabled())
                                {
                                    IList<SeriesBaseXY> series = GetAll2DSeries();

                                    bool bMouseOverFound = false;

                                    // The transparency stack position is set to -1 while highlight
                                    // events fire. It is put back right after the loop, so the
                                    // rest of the chart sees the original value.
                                    int transparencyStack = m_chart.m_iCurrentTransparencyStackPosition;
                                    m_chart.m_iCurrentTransparencyStackPosition = -1;

                                    //reset flag
                                    legendBox.m_bUserInteractionIsActive = false;

                                    foreach (SeriesBaseXY s in series)
                                    {
                                        // Each series is taken as its legend entry. The linked
                                        // series is the one whose highlight the hover drives, and
                                        // entries without one cannot change any highlight.
                                        LegendBoxObject s2 = (LegendBoxObject)s;
                                        bool bWasOriginalHighlightOn = false;
                                        bool bIsHighlightOn = false;

                                        SeriesBaseXY s2Linked = s2.m_loLinked as SeriesBaseXY;
                                        if (s2Linked != null)
                                        {
                                            // The highlight state is remembered before the events
                                            // fire, so a change they cause can be detected
                                            // afterwards.
                                            bWasOriginalHighlightOn = s2Linked.m_bHighlightEnabled;

                                            //only the first item under the mouse is highlighted
                                            if (!bMouseOverFound && s2.HitTest(iMouseX, iMouseY, legendBox, this))
                                            {
                                                ((IHighlightingItemInt)s2Linked).FireMouseHitTestOverEvent(true);
                                                // Only the first entry hit this pass turns its
                                                // highlight event on. Every later entry gets the off
                                                // event even if the pointer also lies over it.
                                                bRefresh = true;
                                                bMouseOverFound = true;
                                            }
                                            else
                                            {
                                                ((IHighlightingItemInt)s2Linked).FireMouseHitTestOverEvent(false);

                                                // A refresh is needed for non-hovered entries only
                                                // when the off event actually changed their
                                                // highlight.
                                                if (bWasOriginalHighlightOn != s2Linked.m_bHighlightEnabled)
                                                    bRefresh = true;
                                            }

                                            bIsHighlightOn = s2Linked.m_bHighlightEnabled;
                                        }
                                        // For entries without a linked series, both flags stay
                                        // false, so OnSeriesHighlight is never called for them.
                                        if (bWasOriginalHighlightOn != bIsHighlightOn)
                                        {
                                            OnSeriesHighlight(bIsHighlightOn, s2Linked);
                                        }
                                    }

                                    m_chart.m_iCurrentTransparencyStackPosition = transparencyStack;

                                    // A hovered entry makes the legend box claim the event. It
                                    // becomes the pressed item only if none is set, so a real
                                    // press elsewhere is not replaced.
                                    if (bMouseOverFound)
                                    {
                                        legendBox.m_eMouseStateCurrent = legendBox.m_eState;

                                        //flag that legendbox is in use (handling bullet mouse over)
                                        legendBox.m_bUserInteractionIsActive = true;

                                        if (m_userInteraction.m_opIteractiveDownItem == null) m_userInteraction.m_opIteractiveDownItem = legendBox;

                                        return true;
                                    }
                                }

                                // In case there were hightlighteable items before, but not anymore
                                if (legendBox.m_bUserInteractionIsActive && (legendBox.m_eState == UserInteractiveObject.InteractionState.Idle))
                                {
                                    // The box handled hovers earlier but is now idle with nothing
                                    // under the pointer, so every linked series is sent the off
                                    // event once. The active flag is then cleared so this reset is
                                    // not repeated.
                                    foreach (SeriesBaseXY s in GetAll2DSeries())
                                    {
                                        SeriesBaseXY s2 = ((LegendBoxObject)s).m_loLinked as SeriesBaseXY;

                                        if (s2 != null)
                                            ((IHighlightingItemInt)s2).FireMouseHitTestOverEvent(false);
                                    }
                                    legendBox.m_bUserInteractionIsActive = false;
                                }

                                // legendbox scrollbars
                                if (HandleDeviceMoveOnLegendBoxScrollBars(legendBox, eventArguments, bDeviceOutOfGraphArea))
                                {
                                    // A highlight change seen on this pass is recorded as the
                                    // idle-refresh flag before the scrollbar claims the event. The
                                    // same is done when the box itself handles the move.
                                    if (bRefresh)
                                        legendBox.m_bUserInteractionIdle = true;

                                    return true;
                                }

                                // legendbox move and resize itself
                                if (HandleDeviceMoveAction(eventArguments, bDeviceOutOfGraphArea, legendBox))
                                {
                                    if (bRefresh)
                                        legendBox.m_bUserInteractionIdle = true;

                                    return true;
                                }

                                // A highlight change alone still consumes the event, so later
                                // objects do not also react to this move.
                                if (bRefresh)
                                    return true;
                            }
                        }
                    }
                }

                #endregion
                #region Chart's interactive annotation

                // The chart-level interactive annotation is enabled only for the length of this
                // one test. It is switched back off on both paths, and an unhandled move also
                // returns it to Idle.
                if (m_chart.m_interactiveAnnotation != null)
                {
                    AnnotationXY interactiveAnnotation = m_chart.m_interactiveAnnotation;
                    interactiveAnnotation.m_bUserInteraction = true;
                    if (HandleDeviceMoveAction(eventArguments, bDeviceOutOfGraphArea, interactiveAnnotation))
                    {
                        interactiveAnnotation.m_bUserInteraction = false;
                        interactiveAnnotation.m_bDeviceOver = false;
                        return true;
                    }
                    interactiveAnnotation.m_bUserInteraction = false;
                    interactiveAnnotation.m_bDeviceOver = false;
                    interactiveAnnotation.m_eState = UserInteractiveObject.InteractionState.Idle;
                }

                #endregion
                #region Axes

                // Y axes are tested before X axes. The capacity of 20 is only an initial size, and
                // the list grows for more axes.
                List<AxisXYBase> listAxes = new List<AxisXYBase>(20);
                listAxes.AddRange(m_listYAxes);
                listAxes.AddRange(m_listXAxes);

                for (int i = 0; i < listAxes.Count; i++)
                {
                    AxisXYBase axis = listAxes[i];

                    if (axis != null && axis.m_bVisible && axis != uioMovedObj)
                    {
                        // When an axis handles the move while it is scrolling, the map is flagged
                        // to rebuild its contents.
                        if (HandleDeviceMoveAction(eventArguments, bDeviceOutOfGraphArea, axis))
                        {
                            // update map
                            if (axis.m_eScrollState != AxisXYBase.ScrollState.None && m_map != null)
                                m_map.m_bUpdateContents = true;

                            return true;
                        }
                    }
                }

                #endregion
                #region Annotations behind

                for (int i = iAnnCount - 1; i >= 0; i--)
                {
                    AnnotationXY annXY = m_chart.m_listAnnotations[i];
                    // The XOR picks annotations with exactly one of the two behind flags. For
                    // example, m_bBehind true and m_bRenderBehindAxes false is tested here. Both
                    // true is tested after the series, and both false in the front loop.
                    if (annXY.m_bVisible && (annXY.m_bBehind ^ annXY.m_bRenderBehindAxes) && annXY != uioMovedObj)
                        if (HandleDeviceMoveAction(eventArguments, false, annXY)) return true;
                }

                #endregion
                #region Related titles

                // The three title-related lists are walked in turn, each from last to first.
                // Entries without a related title are skipped.
                for (int i = m_listTitleRelatedItems.Count - 1; i >= 0; i--)
                {
                    if (m_listTitleRelatedItems[i].m_titleRelated != null)
                    {
                        Titles.TitleBase title = m_listTitleRelatedItems[i].m_titleRelated as Titles.TitleBase;
                        if (title.m_bVisible && title != uioMovedObj)
                        {
                            if (HandleDeviceMoveAction(eventArguments, bDeviceOutOfGraphArea, title)) return true;
                        }
                    }
                }

                for (int i = m_listTitleRelatedItems2.Count - 1; i >= 0; i--)
                {
                    if (m_listTitleRelatedItems2[i].m_titleRelated != null)
                    {
                        Titles.TitleBase title = m_listTitleRelatedItems2[i].m_titleRelated as Titles.TitleBase;
                        if (title.m_bVisible && title != uioMovedObj)
                        {
                            if (HandleDeviceMoveAction(eventArguments, bDeviceOutOfGraphArea, title)) return true;
                        }
                    }
                }

                for (int i = m_listTitleRelatedItems3.Count - 1; i >= 0; i--)
                {
                    if (m_listTitleRelatedItems3[i].m_titleRelated != null)
                    {
                        Titles.TitleBase title = m_listTitleRelatedItems3[i].m_titleRelated as Titles.TitleBase;
                        if (title.m_bVisible && title != uioMovedObj)
                        {
                            if (HandleDeviceMoveAction(eventArguments, bDeviceOutOfGraphArea, title)) return true;
                        }
                    }
                }

                #endregion
                #region YAxis titles

                // A null Y-axis list gives a count of zero, so both Y title loops below do
                // nothing.
                int iCount = m_listYAxes != null ? m_listYAxes.Count : 0;

                for (int i = iCount - 1; i >= 0; i--)
                {
                    if (m_listYAxes[i] != null && m_listYAxes[i].m_bVisible)
                    {
                        if (m_listYAxes[i].m_title != null)
                        {
                            Titles.TitleBase title = m_listYAxes[i].m_title;
                            if (title.m_bVisible && title.m_bUserInteraction && title != uioMovedObj)
                            {
                                if (HandleDeviceMoveAction(eventArguments, bDeviceOutOfGraphArea, title)) return true;
                            }
                        }
                    }
                }

                #endregion
                #region YAxis Unit titles

                // Unit titles are tried only after every Y-axis title has had its chance. They
                // need the same visibility and user-interaction flags.
                for (int i = iCount - 1; i >= 0; i--)
                {
                    if (m_listYAxes[i] != null && m_listYAxes[i].m_bVisible)
                    {
                        if (m_listYAxes[i].m_units != null)
                        {
                            Titles.TitleBase title = m_listYAxes[i].m_units;
                            if (title.m_bVisible && title.m_bUserInteraction && title != uioMovedObj)
                            {
                                if (HandleDeviceMoveAction(eventArguments, bDeviceOutOfGraphArea, title)) return true;
                            }
                        }
                    }
                }

                #endregion
                #region XAxis titles

                // A null X-axis list gives a count of zero, so both X title loops below do
                // nothing.
                int iXCount = m_listXAxes != null ? m_listXAxes.Count : 0;

                for (int i = iXCount - 1; i >= 0; i--)
                {
                    if (m_listXAxes[i] != null && m_listXAxes[i].m_bVisible)
                    {
                        if (m_listXAxes[i].m_title != null)
                        {
                            Titles.TitleBase title = m_listXAxes[i].m_title;
                            if (title.m_bVisible && title.m_bUserInteraction && title != uioMovedObj)
                            {
                                if (HandleDeviceMoveAction(eventArguments, bDeviceOutOfGraphArea, title)) return true;
                            }
                        }
                    }
                }

                #endregion
                #region XAxis units

                for (int i = iXCount - 1; i >= 0; i--)
                {
                    if (m_listXAxes[i] != null && m_listXAxes[i].m_bVisible)
                    {
                        if (m_listXAxes[i].m_units != null)
                        {
                            Titles.TitleBase title = m_listXAxes[i].m_units;
                            if (title.m_bVisible && title.m_bUserInteraction && title != uioMovedObj)
                            {
                                if (HandleDeviceMoveAction(eventArguments, bDeviceOutOfGraphArea, title)) return true;
                            }
                        }
                    }
                }

                #endregion
                #region Cursors

                // Handle input to cursors on top of series
                if (m_userInteraction.m_opIteractiveDownItem is LineSeriesCursor)
                {
                    // Only cursors that are not behind are tested here. If a cursor is the pressed
                    // item, only that cursor is tried; otherwise the whole list is.
                    LineSeriesCursor cursor = m_userInteraction.m_opIteractiveDownItem as LineSeriesCursor;
                    if (cursor.m_bVisible && cursor != uioMovedObj && !cursor.m_bBehind)
                    {
                        if (HandleDeviceMoveAction(eventArguments, bDeviceOutOfGraphArea, cursor)) return true;
                    }
                }
                else
                {
                    // Here i holds the count and n is the index, so cursors are tried from first
                    // to last, unlike the reverse walks used elsewhere.
                    for (int i = m_listCursors != null ? m_listCursors.Count : 0, n = 0; n < i; n++)
                    {
                        LineSeriesCursor cursor = m_listCursors[n];
                        if (cursor.m_bVisible && cursor != uioMovedObj && !cursor.m_bBehind)
                        {
                            if (HandleDeviceMoveAction(eventArguments, bDeviceOutOfGraphArea, cursor)) return true;
                        }
                    }
                }
                #endregion
                #region MarkerGroups

                // Chart event markers
                for (int i = (m_listChartEventMarkers != null ? m_listChartEventMarkers.Count : 0) - 1; i >= 0; i--)
                {
                    // For each visible marker, the marker itself is tried first and then its
                    // label, when the label exists and is visible.
                    if (m_listChartEventMarkers[i].m_bVisible)
                    {
                        if (m_listChartEventMarkers[i] != uioMovedObj)
                        {
                            if (HandleDeviceMoveAction(eventArguments, bDeviceOutOfGraphArea, m_listChartEventMarkers[i])) return true;

                            if (m_listChartEventMarkers[i].m_label != null && m_listChartEventMarkers[i].m_label.m_bVisible)
                                if (HandleDeviceMoveAction(eventArguments, bDeviceOutOfGraphArea, m_listChartEventMarkers[i].m_label)) return true;
                        }
                    }
                }

                // Do MarkerGroups
                foreach (DigitalLineSeries series in m_listDigitalLineSeries)
                {
                    // The same marker-then-label pass is repeated for each series type that
                    // carries its own event markers. A null marker list counts as empty.
                    for (int i = (series.m_listSeriesEventMarkers != null ? series.m_listSeriesEventMarkers.Count : 0) - 1; i >= 0; i--)
                    {
                        if (series.m_listSeriesEventMarkers[i].m_bVisible)
                        {
                            if (series.m_listSeriesEventMarkers[i] != uioMovedObj)
                            {
                                if (HandleDeviceMoveAction(eventArguments, bDeviceOutOfGraphArea, series.m_listSeriesEventMarkers[i])) return true;
                                if (series.m_listSeriesEventMarkers[i].m_label != null && series.m_listSeriesEventMarkers[i].m_label.m_bVisible)
                                    if (HandleDeviceMoveAction(eventArguments, bDeviceOutOfGraphArea, series.m_listSeriesEventMarkers[i].m_label)) return true;
                            }
                        }
                    }
                }

                foreach (LiteFreeformLineSeries series in m_listLiteFreeformLineSeries)
                {
                    for (int i = (series.m_listSeriesEventMarkers != null ? series.m_listSeriesEventMarkers.Count : 0) - 1; i >= 0; i--)
                    {
                        if (series.m_listSeriesEventMarkers[i].m_bVisible)
                        {
                            if (series.m_listSeriesEventMarkers[i] != uioMovedObj)
                            {
                                if (HandleDeviceMoveAction(eventArguments, bDeviceOutOfGraphArea, series.m_listSeriesEventMarkers[i])) return true;
                                if (series.m_listSeriesEventMarkers[i].m_label != null && series.m_listSeriesEventMarkers[i].m_label.m_bVisible)
                                    if (HandleDeviceMoveAction(eventArguments, bDeviceOutOfGraphArea, series.m_listSeriesEventMarkers[i].m_label)) return true;
                            }
                        }
                    }
                }

                foreach (LiteLineSeries series in m_listLiteLineSeries)
                {
                    for (int i = (series.m_listSeriesEventMarkers != null ? series.m_listSeriesEventMarkers.Count : 0) - 1; i >= 0; i--)
                    {
                        if (series.m_listSeriesEventMarkers[i].m_bVisible)
                        {
                            if (series.m_listSeriesEventMarkers[i] != uioMovedObj)
                            {
                                if (HandleDeviceMoveAction(eventArguments, bDeviceOutOfGraphArea, series.m_listSeriesEventMarkers[i])) return true;
                                if (series.m_listSeriesEventMarkers[i].m_label != null && series.m_listSeriesEventMarkers[i].m_label.m_bVisible)
                                    if (HandleDeviceMoveAction(eventArguments, bDeviceOutOfGraphArea, series.m_listSeriesEventMarkers[i].m_label)) return true;
                            }
                        }
                    }
                }

                foreach (SampleDataBlockSeries series in m_listSampleDataBlockSeries)
                {
                    for (int i = (series.m_listSeriesEventMarkers != null ? series.m_listSeriesEventMarkers.Count : 0) - 1; i >= 0; i--)
                    {
                        if (series.m_listSeriesEventMarkers[i].m_bVisible)
                        {
                            if (series.m_listSeriesEventMarkers[i] != uioMovedObj)
                            {
                                if (HandleDeviceMoveAction(eventArguments, bDeviceOutOfGraphArea, series.m_listSeriesEventMarkers[i])) return true;
                                if (series.m_listSeriesEventMarkers[i].m_label != null && series.m_listSeriesEventMarkers[i].m_label.m_bVisible)
                                    if (HandleDeviceMoveAction(eventArguments, bDeviceOutOfGraphArea, series.m_listSeriesEventMarkers[i].m_label)) return true;
                            }
                        }
                    }
                }

                foreach (PointLineSeriesBase series in GetAllLineSeries())
                {
                    for (int i = (series.m_listSeriesEventMarkers != null ? series.m_listSeriesEventMarkers.Count : 0) - 1; i >= 0; i--)
                    {
                        if (series.m_listSeriesEventMarkers[i].m_bVisible)
                        {
                            if (series.m_listSeriesEventMarkers[i] != uioMovedObj)
                            {
                                if (HandleDeviceMoveAction(eventArguments, bDeviceOutOfGraphArea, series.m_listSeriesEventMarkers[i])) return true;
                                if (series.m_listSeriesEventMarkers[i].m_label != null && series.m_listSeriesEventMarkers[i].m_label.m_bVisible)
                                    if (HandleDeviceMoveAction(eventArguments, bDeviceOutOfGraphArea, series.m_listSeriesEventMarkers[i].m_label)) return true;
                            }
                        }
                    }
                }

                foreach (StockSeries stockSeries in m_listStockStickSeries)
                {
                    // For stock and high-low series, a marker's label is tried whenever it exists,
                    // without the label visibility test used by the other marker loops.
                    for (int i = stockSeries.m_listSeriesEventMarkers.Count - 1; 0 <= i; i--)
                    {
                        if (stockSeries.m_listSeriesEventMarkers[i].m_bVisible)
                        {
                            if (stockSeries.m_listSeriesEventMarkers[i] != uioMovedObj)
                            {
                                if (HandleDeviceMoveAction(eventArguments, bDeviceOutOfGraphArea, stockSeries.m_listSeriesEventMarkers[i])) return true;
                                if (stockSeries.m_listSeriesEventMarkers[i].m_label != null)
                                    if (HandleDeviceMoveAction(eventArguments, bDeviceOutOfGraphArea, stockSeries.m_listSeriesEventMarkers[i].m_label)) return true;
                            }
                        }
                    }
                }

                foreach (HighLowSeriesBase stockSeries in GetAllHighLowSeries())
                {
                    for (int i = (stockSeries.m_listSeriesEventMarkers != null ? stockSeries.m_listSeriesEventMarkers.Count : 0) - 1; i >= 0; i--)
                    {
                        if (stockSeries.m_listSeriesEventMarkers[i].m_bVisible)
                        {
                            if (stockSeries.m_listSeriesEventMarkers[i] != uioMovedObj)
                            {
                                if (HandleDeviceMoveAction(eventArguments, bDeviceOutOfGraphArea, stockSeries.m_listSeriesEventMarkers[i])) return true;
                                if (stockSeries.m_listSeriesEventMarkers[i].m_label != null)
                                    if (HandleDeviceMoveAction(eventArguments, bDeviceOutOfGraphArea, stockSeries.m_listSeriesEventMarkers[i].m_label)) return true;
                            }
                        }
                    }
                }

                #endregion

                #endregion UserInteractiveDeviceMove
            }

            // Mode is interactive selection
            if (m_eUserDeviceMoveMode == ModeOfUserDeviceMove.UserInteractiveSelection)
            {
                // The shape is reset to Rectangle before each recalculation.
                // CalculateZoomRectangle may change it to None or Arrow, and the code below
                // branches on the result.
                m_cuRectangleSelectionZoom.drawShape = ZoomRectangleShape.Rectangle;

                RectangleZoomMode rectangleZoomMode = m_zoomPanOptions.m_rectangleZoomMode;

                switch (rectangleZoomMode)
                {
                    case RectangleZoomMode.HorizontalAndVertical:
                        // Both offsets must reach their thresholds before anything is drawn. For
                        // example, with thresholds of 5 and 5, a press at (100,100) and the
                        // pointer at (120,103), the vertical offset of 3 is too small, so the
                        // event is consumed without a rectangle.
                        if (Math.Abs(m_pnMouseDownCoord.X - iMouseX) < m_zoomPanOptions.m_rectangleZoomingThreshold.m_iX || Math.Abs(m_pnMouseDownCoord.Y - iMouseY) < m_zoomPanOptions.m_rectangleZoomingThreshold.m_iY)
                            return true;
                        break;
                    case RectangleZoomMode.Horizontal:
                        if (Math.Abs(m_pnMouseDownCoord.X - iMouseX) < m_zoomPanOptions.m_rectangleZoomingThreshold.m_iX)
                            return true;
                        break;
                    case RectangleZoomMode.Vertical:
                        if (Math.Abs(m_pnMouseDownCoord.Y - iMouseY) < m_zoomPanOptions.m_rectangleZoomingThreshold.m_iY)
                            return true;
                        break;
                }

                {
                    CalculateZoomRectangle(m_pnMouseDownCoord.X, m_pnMouseDownCoord.Y, iMouseX, iMouseY);
                }

                //Check if disabled for any direction
                if (m_cuRectangleSelectionZoom.drawShape == ZoomRectangleShape.None)
                    return true;

                // These display bounds are read after the None check, so they come from the shape
                // just computed.
                int iXMin = m_cuRectangleSelectionZoom.dispXMin;
                int iXMax = m_cuRectangleSelectionZoom.dispXMax;
                int iYMin = m_cuRectangleSelectionZoom.dispYMin;
                int iYMax = m_cuRectangleSelectionZoom.dispYMax;

                m_pointMouseZoomCurrent.X = iMouseX;
                m_pointMouseZoomCurrent.Y = iMouseY;

                // The arrow shape is used only when the right-to-left action is not a zoom-in.
                // dpLine1 holds the two diagonals as point pairs, and dpLine2 is the closed
                // outline, ending where it starts. Both use the zoom-out line style.
                if (m_zoomPanOptions.m_rightToLeftZoomAction != RightToLeftZoomActionXY.RectangleZoomIn && m_cuRectangleSelectionZoom.drawShape == ZoomRectangleShape.Arrow)
                {
                    PointFloat[] dpLine1 = new PointFloat[] { new PointFloat(iXMin, iYMin), new PointFloat(iXMax, iYMax), new PointFloat(iXMin, iYMax), new PointFloat(iXMax, iYMin) };
                    PointFloat[] dpLine2 = new PointFloat[] { new PointFloat(iXMin, iYMin), new PointFloat(iXMax, iYMin), new PointFloat(iXMax, iYMax), new PointFloat(iXMin, iYMax), new PointFloat(iXMin, iYMin) };

                    m_chart.m_rd.MakeLineDrawData(ref m_rectFillZoomRectSelection, dpLine1, true, (float)m_zoomPanOptions.m_zoomOutRectLine.m_dWidth, m_zoomPanOptions.m_zoomOutRectLine.m_enumPattern, m_zoomPanOptions.m_zoomOutRectLine.m_iPatternScale,
                        m_zoomPanOptions.m_zoomOutRectLine.m_enumAntiAliasing, m_zoomPanOptions.m_zoomOutRectLine.MainColor.ToArgb(), m_zoomPanOptions.m_zoomOutRectLine.m_iLineID, true, false);
                    m_chart.m_rd.MakeLineDrawData(ref m_lineZoomRectLines, dpLine2, false, (float)m_zoomPanOptions.m_zoomOutRectLine.m_dWidth, m_zoomPanOptions.m_zoomOutRectLine.m_enumPattern, m_zoomPanOptions.m_zoomOutRectLine.m_iPatternScale,
                        m_zoomPanOptions.m_zoomOutRectLine.m_enumAntiAliasing, m_zoomPanOptions.m_zoomOutRectLine.MainColor.ToArgb(), m_zoomPanOptions.m_zoomOutRectLine.m_iLineID, true, false);

                    m_rfZoomRectFillArea = RectangleRD.Empty;
                    // For example, bounds xmin 10, ymin 20, xmax 50 and ymax 80 give a preview at
                    // (10,20) with width 40 and height 60.
                    m_rectangleZoomRectPreview = new RectangleRD(dpLine2[0].X, Math.Min(dpLine1[0].Y, dpLine1[1].Y), dpLine1[1].X - dpLine1[0].X, Math.Abs(dpLine1[1].Y - dpLine1[0].Y));
                }
                else
                {
                    m_rectangleZoomRectPreview = RectangleRD.Empty;

                    // With a zero-height rectangle and Y axes that are not layered, no fill or
                    // preview is kept, and the event is consumed without drawing.
                    if (iYMin == iYMax && this.m_axisLayout.m_YAxesLayout != YAxesLayout.Layered)
                    {
                        m_rfZoomRectFillArea = RectangleRD.Empty;
                        m_rectangleZoomRectPreview = RectangleRD.Empty;

                        return true;
                    }

                    m_rfZoomRectFillArea = new RectangleRD(iXMin, iYMin, iXMax - iXMin, iYMax - iYMin);

                    // The previous border draw data is disposed before it is replaced.
                    if (m_lineZoomRectLines != null)
                        m_lineZoomRectLines.Dispose();
                    m_lineZoomRectLines = m_chart.m_rd.MakeBorderRectDrawData(m_rfZoomRectFillArea, false, (float)m_zoomPanOptions.m_zoomRectLine.m_dWidth, m_zoomPanOptions.m_zoomRectLine.m_enumPattern, m_zoomPanOptions.m_zoomRectLine.m_iPatternScale,
                        m_zoomPanOptions.m_zoomRectLine.m_enumAntiAliasing, m_zoomPanOptions.m_zoomRectLine.MainColor.ToArgb(), m_zoomPanOptions.m_zoomRectLine.m_iLineID);
                }

                // update chart
                ((IChartNodeInt)m_chart).NotifyChildChanged(this, this, 0u, "");
                // Selection mode always consumes the event, so series and map handling never run
                // while a rectangle is being dragged.
                return true;
            }

            // Mode is pan
            if (m_eUserDeviceMoveMode == ModeOfUserDeviceMove.Pan)
            {
                // The signs differ by axis. For a pan start of (200,150) and the pointer at
                // (180,170), iDifX is 20 and iDifY is 20.
                int iDifX = m_pointPanStart.X - iMouseX;
                int iDifY = iMouseY - m_pointPanStart.Y;

                int diffAbsX = iDifX;
                if (iDifX < 0) diffAbsX = -iDifX;

                int diffAbsY = iDifY;
                if (iDifY < 0) diffAbsY = -iDifY;

                // Once the threshold is passed, the flag stays set, so later small moves keep
                // panning. Below the threshold, control falls through to the series handling.
                if (m_bPanThresholdExceeded || diffAbsX >= m_zoomPanOptions.m_iMousePanThreshold || diffAbsY >= m_zoomPanOptions.m_iMousePanThreshold)
                {
                    m_bPanThresholdExceeded = true;

                    // Pan axes
                    PanAxes(iDifX, iDifY, m_listXAxes, m_listYAxes, false);

                    // The pan direction option decides on which axes the map follows the pointer.
                    bool xPanDir = m_zoomPanOptions.m_panDirection == PanDirection.Both || m_zoomPanOptions.m_panDirection == PanDirection.Horizontal;
                    bool yPanDir = m_zoomPanOptions.m_panDirection == PanDirection.Both || m_zoomPanOptions.m_panDirection == PanDirection.Vertical;

                    // Pan Map
                    if (m_map != null)
                        m_map.UpdateBounds(iMouseX, xPanDir, iMouseY, yPanDir);

                    UpdateScrollLimitsAfterPan();

                    // The begin and end pan update runs only when no pan update is already queued.
                    if (m_bPanUpdateQueued == false)
                    {
                        BeginPanUpdate();
                        EndPanUpdate();
                    }

                    // The hovered map item is cleared during a pan, so the enter and leave
                    // handling does not act on an item that was under the old position.
                    if (m_map != null)
                        m_map.m_iMouseOverMapItemCurrent = null;

                    return true;
                }
            }

            // Handle input to series objects
            List<SeriesBaseXY> collOfSeries = GetAll2DSeriesListForInteractionEngine();

            // For each visible series, the move counts if the series was already driven earlier in
            // this event or its handler reports true. The first such series becomes the active
            // one.
            bool bSomethingWasUp = false;
            List<SeriesBaseXY> collSomethingDown = new List<SeriesBaseXY>(collOfSeries.Count);
            Band hoverBand = null;
            SeriesBaseXY iocActive = null;
            for (int i = 0; i < collOfSeries.Count; i++)
            {
                SeriesBaseXY bxy = collOfSeries[i];
                if (bxy.m_bVisible)
                {
                    // A series already driven as the pressed item counts as handled without its
                    // handler being called a second time.
                    if (bxy == uioMovedObj || HandleDeviceMoveAction(eventArguments, bDeviceOutOfGraphArea, bxy))
                    {
                        bSomethingWasUp = true;
                        if (iocActive == null)
                        {
                            iocActive = bxy;

                            if (uioMovedObj == null) uioMovedObj = bxy;
                        }

                        if (hoverBand == null && bxy is Band)
                        {
                            // Only a band added as an edge becomes the hover band. It also becomes
                            // uioMovedObj if nothing else has.
                            if ((bxy as Band).m_bIsAddedAsEdge)
                            {
                                hoverBand = bxy as Band;
                                if (uioMovedObj == null) uioMovedObj = bxy;
                            }
                        }

                        // Other handled series that are not idle are gathered, so they can be
                        // reset or updated once the winner is known.
                        if (bxy != iocActive && bxy != hoverBand && bxy.m_eState != UserInteractiveObject.InteractionState.Idle)
                        {
                            collSomethingDown.Add(bxy);
                        }
                    }
                }
            }

            if (hoverBand != null)
            {
                // A hovered edge band takes precedence. The hover states are updated, with
                // IdleOver as the target state, and the event ends.
                UpdateBandHoverStates(collSomethingDown, hoverBand, iocActive, UserInteractiveObject.InteractionState.IdleOver);
                return true;
            }
            else if (iocActive != null)
            {
                // The active series is recorded as pressed only when nothing else is.
                if (m_userInteraction.m_opIteractiveDownItem == null)
                    m_userInteraction.m_opIteractiveDownItem = iocActive;

                foreach (SeriesBaseXY bxy in collSomethingDown)
                    if (bxy != uioMouseDownObject)
                        ViewBase.SetInteractiveObjectToIdle(bxy);

                // An active series that is not the pressed item is put back to Idle.
                if (iocActive != m_userInteraction.m_opIteractiveDownItem)
                    iocActive.m_eState = UserInteractiveObject.InteractionState.Idle;

                return true;
            }
            else if (bSomethingWasUp)
            {
                // Handled series that led to no active series still consume the event.
                return true;
            }

            // Handle input to cursors behind series
            if (m_userInteraction.m_opIteractiveDownItem is LineSeriesCursor)
            {
                // Cursors marked as behind are tested only after the series, using the same
                // pressed-cursor-first rule as the cursors in front.
                LineSeriesCursor cursor = m_userInteraction.m_opIteractiveDownItem as LineSeriesCursor;
                if (cursor.m_bVisible && cursor != uioMovedObj && cursor.m_bBehind)
                {
                    if (HandleDeviceMoveAction(eventArguments, bDeviceOutOfGraphArea, cursor)) return true;
                }
            }
            else
            {
                for (int i = (m_listCursors != null ? m_listCursors.Count : 0), n = 0; n < i; n++)
                {
                    LineSeriesCursor cursor = m_listCursors[n];
                    if (cursor.m_bVisible && cursor != uioMovedObj && cursor.m_bBehind)
                    {
                        if (HandleDeviceMoveAction(eventArguments, bDeviceOutOfGraphArea, cursor)) return true;
                    }
                }
            }

            // Make UserInteractionDeviceMove to happen on annotation
            for (int i = iAnnCount - 1; i >= 0; i--)
            {
                AnnotationXY annXY = m_chart.m_listAnnotations[i];
                // Annotations with both behind flags set are tested last among the interactive
                // objects.
                if (annXY.m_bVisible && annXY.m_bBehind && annXY.m_bRenderBehindAxes && annXY != uioMovedObj)
                    if (HandleDeviceMoveAction(eventArguments, bDeviceOutOfGraphArea, annXY)) return true;
            }

            // The hovered map item is taken before the move handler runs, because that handler can
            // replace it.
            MapItem mapItemOld = m_map != null ? m_map.m_iMouseOverMapItemCurrent : null;

            // On mouse enter and leave
            bool bExecuted = OnUserInteractiveDeviceMove(eventArguments);

            if (m_map != null)
            {
                if (m_map.m_iMouseOverMapItemCurrent != null)
                {
                    // Changing from one item to another raises leave for the old item, then enter
                    // for the new one. For example, A to B gives leave A, then enter B. An item
                    // that stays the same raises nothing.
                    if (mapItemOld != null && mapItemOld != m_map.m_iMouseOverMapItemCurrent)
                    {
                        m_map.MouseLeaveMapItem(mapItemOld, m_map.m_iMouseOverMapItemLayer);
                        m_map.MouseEnterMapItem(m_map.m_iMouseOverMapItemCurrent, m_map.m_iMouseOverMapItemLayer);
                        return bExecuted;
                    }
                    else if (mapItemOld == null)
                    {
                        m_map.MouseEnterMapItem(m_map.m_iMouseOverMapItemCurrent, m_map.m_iMouseOverMapItemLayer);
                        return bExecuted;
                    }
                }
                else if (mapItemOld != null)
                {
                    // Moving off every map item raises only leave. Each branch returns the same
                    // bExecuted result as the end of the method.
                    m_map.MouseLeaveMapItem(mapItemOld, m_map.m_iMouseOverMapItemLayer);
                }
            }
            return bExecuted;
        }

        #endregion
    }
}
