/*
 * Handles the release of a pointing-device button on an XY view by offering it, in a fixed order,
 * to each kind of interactive object: the chart title, scroll bars, legend boxes, annotations,
 * title-related objects, axis titles and units, cursors, axes, event markers and series. Every
 * handler shares the ref flags bNoActiveGraphObjects and bModified. Through them an object that
 * claims the release stops later hits from becoming current, as the axis loop shows, and any
 * change is reported through the boolean result. While a series is held in qqfkl, the release ends
 * its drag and can reassign it to the Y axis under the pointer. In rectangle-zoom mode the release
 * zooms to the dragged rectangle, and in map-following mode it refreshes the map; both modes then
 * return to normal.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using Arction.RenderingDefinitions;
using Arction.RenderingEngine;
using Arction.WinForms.Charting.Annotations;
using Arction.WinForms.Charting.Axes;
using Arction.WinForms.Charting.EventMarkers;
using Arction.WinForms.Charting.Maps;
using Arction.WinForms.Charting.SeriesXY;
using Arction.WinForms.Charting.Views;
using Double2 = Arction.RenderingDefinitions.Double2;
using BarSeries = Arction.WinForms.Charting.SeriesXY.BarSeries;
using Point = System.Drawing.Point;
using Arction.WinForms.Charting.Titles;

namespace Arction.WinForms.Charting.Views.ViewXY
{
	// Handle mouse events.
	public partial class ViewXY
	{
		/// <summary>
		/// Returns true when the release hit or changed something, and false otherwise. The early
		/// returns inside the passes mean that objects handled later never see a release that was
		/// already consumed.
		/// </summary>
		protected override bool DeviceButtonUp(UserInteractiveDeviceEventArgs eventArguments, UserInteractiveDeviceEventType eventType, LightningChart chart)
        {
            // Without an owning chart there is nothing to hit-test or notify, so the release is
            // ignored.
            if (m_chart == null)
            {
                return false;
            }

            // Passed to every handler so each object can decide how to react to a release that
            // happens away from the graph area.
            bool bOutsideGraph = !m_bUserInteractiveDeviceIsOverGraph;

            // Stays true until some object claims the release. The axis loop reads it to decide
            // whether a hit axis becomes the current object or is sent to idle.
            bool bNoActiveGraphObjects = true;
            bool bModified = false;
            //reposition mouse coordinate to graph area coordinate system
            int x = (int)m_devicePixelCoord.X;
            int y = (int)m_devicePixelCoord.Y;

            //Title interaction
            if (m_interactionMode != InteractionMode.ZoomRectangularArea)
            {
                // The title pass runs in every mode except rectangle zoom, including map
                // following, because the guard only excludes ZoomRectangularArea.
                if ((m_chart != null) && (m_chart.Title != null))
                {
                    if (m_chart.Title.m_bVisible && m_chart.Title.m_bUserInteraction)
                    {
                        HandleDeviceButtonUpAction(eventArguments, eventType, bOutsideGraph, ref bNoActiveGraphObjects, ref bModified, m_chart.Title);
                    }
                }
            }

            //Scroll Bars interaction
            HandleHorizontalScrollBarsDeviceButtonUp(eventArguments, eventType, bOutsideGraph, ref bNoActiveGraphObjects, ref bModified);
            HandleVerticalScrollBarsDeviceButtonUp(eventArguments, eventType, bOutsideGraph, ref bNoActiveGraphObjects, ref bModified);

            //*****
            //**** Legendbox interaction
            //*****
            if ((m_interactionMode != InteractionMode.ZoomRectangularArea) && (m_listLegendBoxes != null) && (0 < m_listLegendBoxes.Count))
                {
                    // Boxes are visited from the last index down to 0. With three boxes, box 2 is
                    // checked before boxes 1 and 0.
                    for (int i = m_listLegendBoxes.Count - 1; 0 <= i; i--)
                    {
                        LegendBoxXY box = m_listLegendBoxes[i];
                        if ((box != null) && (box.m_bVisible) && (box.m_bUserInteraction))
                        {
                            // The bounds are inclusive, so a release exactly on the box edge, such
                            // as x == m_rect.Right, still counts as inside.
                            if ((x >= box.m_rect.Left) && (x <= box.m_rect.Right) && (y >= box.m_rect.Top) && (y <= box.m_rect.Bottom))
                            {
                                IList<SeriesBaseXY> aSeries = GetAll2DSeries();
                                // Both click markers are cleared before the hit tests so the
                                // checks below only see values set during this release.
                                box.m_sLastClickedCheckbox = null;
                                box.m_sLastClickedSeriesTitle = null;
                                if (!box.m_bShowCheckboxes)
                                {
                                    // Only when titles are not used for moving the box does a hit
                                    // on a series title end the whole release with true. That
                                    // return also skips the box's scroll bars and its own
                                    // HandleDeviceButtonUpAction.
                                    if (!box.m_bMoveFromSeriesTitle)
                                    {
                                        foreach (SeriesBaseXY series in aSeries)
                                        {
                                            if (series.CheckPointIsIn2DSeriesLegendBoxTitle(x, y, box, this))
                                            {
                                                return true;
                                            }
                                        }
                                    }
                                }
                                else if (box.m_bShowCheckboxes)
                                {
                                    //Toggle visibility of series
                                    foreach (SeriesBaseXY series in aSeries)
                                    {
                                        // The first series whose checkbox is hit ends the release.
                                        // Series later in the list are not tested.
                                        if (series.CheckPointIsIn2DSeriesLegendBoxCheckbox(x, y, box, this))
                                        {
                                            // m_sLastClickedCheckbox was cleared above, so
                                            // visibility flips only when the hit-test call has set
                                            // it again for this release.
                                            if (box.m_sLastClickedCheckbox != null)
                                            {
                                                series.m_bVisible = !series.m_bVisible;
                                            }
                                            // Showing or hiding a bar series calls
                                            // InvalidateBarPositioning, so bar positions are
                                            // recomputed.
                                            if (series is BarSeries)
                                            {
                                                InvalidateBarPositioning();
                                            }
                                            // Draw data of the hit series is freed even when its
                                            // visibility did not flip.
                                            series.FreeDrawData(false);
                                            return true;
                                        }
                                    }
                                }
                            }
                            // Reached when the release is outside the box or missed every title
                            // and checkbox. The box's scroll bars are handled first, then the box
                            // itself as an interactive object.
                            HandleDeviceButtonUpOnLegendBoxScrollBars(box, eventArguments, eventType, bOutsideGraph, ref bNoActiveGraphObjects, ref bModified);

                            //post process user action
                            HandleDeviceButtonUpAction(eventArguments, eventType, bOutsideGraph, ref bNoActiveGraphObjects, ref bModified, box);
                        }
                    }
                }

            //*****
            //**** annotations behind axes interaction
            //*****
            int annotationCount = Annotations.Count;
            // Annotations are only offered the release in Normal mode. This first pass takes
            // annotations that are neither behind series nor rendered behind axes (flags false,
            // false).
            if ((m_interactionMode == InteractionMode.Normal) && (0 < annotationCount))
            {
                HandleDeviceButtonUpOnAnnotations(eventArguments, eventType, bOutsideGraph, ref bNoActiveGraphObjects, ref bModified, annotationCount, false, false);
            }

            //*****
            //**** title related objects interaction
            //*****
            int titleRelatedCount = m_listAnnotations.Count;
            // Title objects attached to annotations, to the items of qqfla and to the items of
            // qqfld are handled in reverse index order. Each is passed through an "as TitleBase"
            // cast.
            if (m_interactionMode != InteractionMode.ZoomRectangularArea)
            {
                if (0 < titleRelatedCount)
                {
                    for (int i = titleRelatedCount - 1; 0 <= i; i--)
                    {
                        if (m_listAnnotations[i].m_titleRelated != null)
                        {
                            HandleDeviceButtonUpAction(eventArguments, eventType, bOutsideGraph, ref bNoActiveGraphObjects, ref bModified, m_listAnnotations[i].m_titleRelated as TitleBase);
                        }
                    }
                }

                int chartMarkerCount = qqfla.Count;
                if (0 < chartMarkerCount)
                {
                    for (int i = chartMarkerCount-1; 0 <= i; i--)
                    {
                        if (qqfla[i].m_titleRelated != null)
                        {
                            HandleDeviceButtonUpAction(eventArguments, eventType, bOutsideGraph, ref bNoActiveGraphObjects, ref bModified, qqfla[i].m_titleRelated as TitleBase);
                        }
                    }
                }

                int chartBandCount = qqfld.Count;
                if (0 < chartBandCount)
                {
                    for (int i = chartBandCount-1; 0 <= i; i--)
                    {
                        if (qqfld[i].m_titleRelated != null)
                        {
                            HandleDeviceButtonUpAction(eventArguments, eventType, bOutsideGraph, ref bNoActiveGraphObjects, ref bModified, qqfld[i].m_titleRelated as TitleBase);
                        }
                    }
                }
            }

            //*****
            //**** axis interaction
            //*****
            int yAxisCount = m_listYAxes == null ? 0 : m_listYAxes.Count;
            // The Y-axis titles of all axes are processed before any Y-axis units. Hidden axes and
            // titles without user interaction are skipped.
            if (m_interactionMode != InteractionMode.ZoomRectangularArea)
            {
                if (0 < yAxisCount)
                {
                    for (int i = yAxisCount - 1; i >= 0; i--)
                    {
                        if (m_listYAxes[i] != null && m_listYAxes[i].m_bVisible && m_listYAxes[i].m_title != null)
                        {
                            TitleBase title = m_listYAxes[i].m_title;
                            if (title.m_bVisible && title.m_bUserInteraction)
                            {
                                HandleDeviceButtonUpAction(eventArguments, eventType, bOutsideGraph, ref bNoActiveGraphObjects, ref bModified, title);
                            }
                        }
                    }

                    for (int i = yAxisCount - 1; i >= 0; i--)
                    {
                        if (m_listYAxes[i] != null && m_listYAxes[i].m_bVisible && m_listYAxes[i].m_units != null)
                        {
                            TitleBase title = m_listYAxes[i].m_units;
                            if (title.m_bVisible && title.m_bUserInteraction)
                            {
                                HandleDeviceButtonUpAction(eventArguments, eventType, bOutsideGraph, ref bNoActiveGraphObjects, ref bModified, title);
                            }
                        }
                    }
                }
            }

            // The X axes follow the same title-then-units order as the Y axes, after them.
            int xAxisCount = m_listXAxes == null ? 0 : m_listXAxes.Count;
            if (m_interactionMode != InteractionMode.ZoomRectangularArea)
            {
                if (xAxisCount > 0)
                {
                    for (int i = xAxisCount - 1; 0 <= i; i--)
                    {
                        if (m_listXAxes[i] != null && m_listXAxes[i].m_bVisible && m_listXAxes[i].m_title != null)
                        {
                            TitleBase title = m_listXAxes[i].m_title;
                            if (title.m_bVisible && title.m_bUserInteraction)
                            {
                                HandleDeviceButtonUpAction(eventArguments, eventType, bOutsideGraph, ref bNoActiveGraphObjects, ref bModified, title);
                            }
                        }
                    }

                    for (int i = xAxisCount - 1; 0 <= i; i--)
                    {
                        if (m_listXAxes[i] != null && m_listXAxes[i].m_bVisible && m_listXAxes[i].m_units != null)
                        {
                            TitleBase title = m_listXAxes[i].m_units;
                            if (title.m_bVisible && title.m_bUserInteraction)
                            {
                                HandleDeviceButtonUpAction(eventArguments, eventType, bOutsideGraph, ref bNoActiveGraphObjects, ref bModified, title);
                            }
                        }
                    }
                }
            }

            //*****
            //**** cursor interaction
            //*****
            if (m_interactionMode == InteractionMode.Normal)
            {
                // This second annotation pass takes annotations that are not behind series but are
                // rendered behind axes (flags false, true).
                HandleDeviceButtonUpOnAnnotations(eventArguments, eventType, bOutsideGraph, ref bNoActiveGraphObjects, ref bModified, annotationCount, false, true);

                int nCursorCount = m_listCursors == null ? 0 : m_listCursors.Count;
                if (0 < nCursorCount)
                {
                    // Cursors run in forward index order, and only those not marked behind are
                    // handled here. Behind cursors are handled later, after the series passes.
                    for (int i = 0; i < nCursorCount; i++)
                    {
                        if (m_listCursors[i].m_bBehind == false )
                        {
                            HandleDeviceButtonUpAction(eventArguments, eventType, bOutsideGraph, ref bNoActiveGraphObjects, ref bModified, m_listCursors[i]);
                        }
                    }
                }

                //release the clicked series if its dragging is disabled
                if ((qqfkl != null) && (qqfkl.m_bDisableDragging))
                {
                    qqfkl = null;
                }

                List<SeriesBaseXY> borders = GetBorders();

                // Y axes come first in the combined list and X axes follow them. For a Y axis, i
                // is therefore also its index in m_listYAxes.
                List<AxisXYBase> listAllYAxes = new List<AxisXYBase>(20);
                listAllYAxes.AddRange(m_listYAxes);
                listAllYAxes.AddRange(m_listXAxes);

                // No series is being dragged, so the release is tested against the axes, event
                // markers and series.
                if (qqfkl == null)
                {
                    //*****
                    //**** axes interaction
                    //*****
                    for (int i = 0; i < listAllYAxes.Count; i++)
                    {
                        AxisXYBase axisY = listAllYAxes[i];
                        if (axisY != null && axisY.m_bVisible)
                        {
                            // If this axis is already the current object, bModified becomes true
                            // even when the release does not hit it.
                            bModified |= (m_currentInteractiveUIObject == axisY);

                            //check for mouse up on axisY
                            if (axisY.DoMouseUpIntCheck(eventArguments, eventType, UserInteractiveObject.RenderingPhase.Scrollbar, true, bOutsideGraph, false))
                            {
                                // The first axis hit while nothing has claimed the release becomes
                                // the current object. A later hit, or a hit after another object
                                // claimed the release, sends the axis to idle.
                                if (!bNoActiveGraphObjects)
                                {
                                    SetInteractiveObjectToIdle(axisY);
                                }
                                else
                                {
                                    m_currentInteractiveUIObject = axisY;
                                }
                                bNoActiveGraphObjects = false;
                                bModified = true;
                            }

                            // This flag is cleared on every visible axis, whether or not it was hit.
                            axisY.m_bDraggingOnRender = false;
                        }
                    }

                    HandleDeviceButtonUpOnChartEventMarkers(eventArguments, eventType, bOutsideGraph, ref bNoActiveGraphObjects, ref bModified);

                    HandleDeviceButtonUpOnSeriesInFrontOfAxis(eventArguments, eventType, borders, bOutsideGraph, ref bNoActiveGraphObjects, ref bModified);

                    // When anything changed, the annotations behind series are handled and the
                    // method returns early. That skips DrawInteractedObjects and the behind-cursor
                    // pass further down.
                    if(bModified)
                    {
                        HandleDeviceButtonUpOnAnnotations(eventArguments, eventType, bOutsideGraph, ref bNoActiveGraphObjects, ref bModified, annotationCount, true, true);

                        return true;
                    }
                }
                else
                {
                    //*****
                    //**** axes interaction
                    //*****
                    for (int i = 0; i < listAllYAxes.Count; i++)
                    {
                        // In this drag branch every non-null axis is checked, including hidden
                        // ones, unlike the visible-only check in the branch above.
                        AxisXYBase axisY = listAllYAxes[i];
                        if (axisY != null)
                        {
                            //Check for mouse up on axisY
                            axisY.DoMouseUpIntCheck(eventArguments, eventType, UserInteractiveObject.RenderingPhase.Scrollbar, true, bOutsideGraph, false);

                            //If series was dragged over Axis, we need to reassign its Y axis.
                            if ((axisY.m_axisPart == AxisXYBase.AxisPart.MainBodyCanReceiveDraggedSeries) && (axisY.m_bAllowSeriesDragDrop))
                            {
                                //SWITCH Y AXIS ON SERIES
                                int newAssignedYAxisIndex = i;
                                // If the series already uses axis index i, it keeps that axis and
                                // no modified event is raised, but the drag is still ended below.
                                if (qqfkl.AssignYAxisIndex != i)
                                {
                                    //set selected series Y axis to be the one this Y axis assigned to.
                                    qqfkl.AssignYAxisIndex = newAssignedYAxisIndex;

                                    // The series layout is invalidated after the axis index
                                    // changes.
                                    InvalidateSeriesLayout();

                                    //Change Series Mode to idle state
                                    qqfkl.m_interactionState = UserInteractiveObject.InteractionState.Idle;

                                    //Chart modified
                                    ((IChartNodeInt)m_chart).RaiseOnChartModified(this, qqfkl, 1, "");
                                }

                                //Disable drag n drop operation.
                                if (m_chart.m_chartManager != null)
                                {
                                    // The chart manager is told that the drag ended on this axis,
                                    // without a drop position. The series is then set idle, its
                                    // draw data is freed, and qqfkl is cleared.
                                    m_chart.m_chartManager.OnSeriesDragDropOperationEnd(m_chart, this, qqfkl);
                                }
                                qqfkl.m_interactionState = UserInteractiveObject.InteractionState.Idle;
                                qqfkl.FreeDrawData(false);
                                qqfkl = null;

                                // The receiving axis becomes the current interactive object before
                                // the final annotation pass and the return.
                                m_currentInteractiveUIObject = axisY;

                                HandleDeviceButtonUpOnAnnotations(eventArguments, eventType, bOutsideGraph, ref bNoActiveGraphObjects, ref bModified, annotationCount, true, true);

                                return true;
                            }

                            // An axis reporting any part other than Everything consumes the
                            // release here. The method returns before the drag-end notification
                            // below, leaving qqfkl set.
                            if (axisY.m_axisPart != AxisXYBase.AxisPart.Everything)
                            {
                                HandleDeviceButtonUpOnAnnotations(eventArguments, eventType, bOutsideGraph, ref bNoActiveGraphObjects, ref bModified, annotationCount, true, true);
                                return true;
                            }
                        }
                   }

                    //Disable drag n drop operation.
                    if (m_chart.m_chartManager != null)
                    {
                        // This overload also passes the release point (x, y). qqfkl is cleared
                        // only when a chart manager exists, so without one the series stays held
                        // for the block below.
                        m_chart.m_chartManager.OnSeriesDragDropOperationEnd(m_chart, this, qqfkl, new PointFloatXY(x, y));
                        qqfkl = null;
                    }

                    // With the drag over, the release is offered to chart event markers and series
                    // event markers in the same way as in the non-drag branch.
                    HandleDeviceButtonUpOnChartEventMarkers(eventArguments, eventType, bOutsideGraph, ref bNoActiveGraphObjects, ref bModified);

                    HandleDeviceButtonUpOnSeriesInFrontOfAxis(eventArguments, eventType, borders, bOutsideGraph, ref bNoActiveGraphObjects, ref bModified);

                    if (bModified)
                    {
                        // Cursors marked behind are handled only when the release changed
                        // something, after the event markers and series.
                        if (m_interactionMode != InteractionMode.ZoomRectangularArea)
                        {
                            if (nCursorCount > 0)
                            {
                                for (int i = 0; i < nCursorCount; i++)
                                {
                                    if (m_listCursors[i].m_bBehind == true)
                                    {
                                        HandleDeviceButtonUpAction(eventArguments, eventType, bOutsideGraph, ref bNoActiveGraphObjects, ref bModified, m_listCursors[i]);
                                    }
                                }
                            }

                        }

                        // qqfkl is still set here only when there was no chart manager to end the
                        // drag.
                        if (qqfkl != null)
                        {
                            HandleDeviceButtonUpAction(eventArguments, eventType, bOutsideGraph, ref bNoActiveGraphObjects, ref bModified, qqfkl);

                            //if some title was selected, and then another was clicked..
                            //reset first selection
                            if ((m_currentInteractiveUIObject != null) && (m_currentInteractiveUIObject != qqfkl))
                            {
                                SetInteractiveObjectToIdle(m_currentInteractiveUIObject as UserInteractiveObject);

                                qqfkl.m_previousInteractionState = UserInteractiveObject.InteractionState.Selected;
                                qqfkl.m_interactionState = UserInteractiveObject.InteractionState.Release;
                            }

                            m_currentInteractiveUIObject = qqfkl;
                        }
                        else
                        {
                            //draw interacted annotations & series
                            DrawInteractedObjects(eventArguments, eventType, bOutsideGraph, ref bNoActiveGraphObjects, borders);
                        }

                        // The final pass offers the release to annotations that are behind series,
                        // whatever their behind-axes flag is.
                        HandleDeviceButtonUpOnAnnotations(eventArguments, eventType, bOutsideGraph, ref bNoActiveGraphObjects, ref bModified, annotationCount, true, true);

                        return true;
                    }
                }


                ///Handle annotations
                bModified |= DrawInteractedObjects(eventArguments, eventType, bOutsideGraph, ref bNoActiveGraphObjects, borders);

                //render annotations with indexes higher than series.
                if (m_interactionMode != InteractionMode.ZoomRectangularArea)
                    {

                        if (0 < nCursorCount)
                        {
                            for (int i = 0; i < nCursorCount; i++)
                            {
                                if (m_listCursors[i].m_bBehind)
                                {
                                    HandleDeviceButtonUpAction(eventArguments, eventType, bOutsideGraph, ref bNoActiveGraphObjects, ref bModified, m_listCursors[i]);
                                }
                            }
                        }

                        HandleDeviceButtonUpOnAnnotations(eventArguments, eventType, bOutsideGraph, ref bNoActiveGraphObjects, ref bModified, annotationCount, true, true);

                        // If nothing changed, control falls through to the final return, which
                        // gives false.
                        if (bModified == true)
                        {
                            return true;
                        }
                    }
                }
            else if (m_interactionMode == InteractionMode.ZoomRectangularArea)
            {
                //Do a zoom after rectangle
                if (m_zoomPanOptions.m_mouseButtonActionLeft == UserInteractiveDeviceButtonAction.Zoom 
					|| m_zoomPanOptions.m_mouseButtonActionMiddle == UserInteractiveDeviceButtonAction.Zoom 
					|| m_zoomPanOptions.m_mouseButtonActionRight == UserInteractiveDeviceButtonAction.Zoom)
                    {
                        bool bXMaxLimitReached = false;
                        bool bXMinLimitReached = false;
                        bool bYMaxLimitReached = false;
                        bool bYMinLimitReached = false;
                        if (m_zoomPanOptions.m_bRectangleZoomLimitInsideGraph)
                        {
                            // When zooming is limited to the graph, x and y may be adjusted in
                            // place. The four limit flags are passed on to the zoom call.
                            CheckToLimitMouseCoordinateInsideGraph(ref x, ref y, out bXMaxLimitReached, out bXMinLimitReached, out bYMaxLimitReached, out bYMinLimitReached);
                        }

                        // The zoom rectangle runs from the press point to the release point. For
                        // example, a press at (100, 50) and a release at (300, 200) call
                        // DoRectangularZoomIn(100, 50, 300, 200, ...).
                        DoRectangularZoomIn(m_pnMouseDownCoord.X, m_pnMouseDownCoord.Y, x, y, bXMaxLimitReached, bXMinLimitReached, bYMaxLimitReached, bYMinLimitReached);

                        SetInteractiveObjectToIdle(m_currentInteractiveUIObject as UserInteractiveObject);
                        bModified = true;
                    }

                // Both stored rectangles are cleared and the mode is returned to Normal so the
                // next press starts a new interaction.
                m_rectMouseDownRectangleOnlyForView = RectangleRD.Empty;
                m_rectMouseDownRectangleFixedSize = RectangleRD.Empty;
                
                m_interactionMode = InteractionMode.Normal;
                qqfkz.StopAnimation();
            }
            else if (m_interactionMode == InteractionMode.MapFollowing)
            {
                //need to trigger refresh to make sure the new localization will be visible after following.
                if (m_map != null)
                {
                    // The map is refreshed when following ends.
                    m_map.Refresh();
                }

                m_interactionMode = InteractionMode.Normal;
                // If qqflr is set, it is cleared and the release is reported as handled. Otherwise
                // the method returns bModified.
                if (qqflr)
                {
                    qqflr = false;
                    return true;
                }
            }

            return bModified;
        }

        //chart event markers interaction
        private void HandleDeviceButtonUpOnChartEventMarkers(UserInteractiveDeviceEventArgs eventArguments, UserInteractiveDeviceEventType eventType, bool bOutsideGraph, ref bool bNoActiveGraphObjects, ref bool bModified)
        {
            // Markers are visited from the last index down. Each visible marker is handled before
            // its label.
            int markerCount = m_listChartEventMarkers == null ? 0 : m_listChartEventMarkers.Count;
            if (0 < markerCount)
            {
                for (int i = markerCount - 1; 0 <= i; i--)
                {
                    if (m_listChartEventMarkers[i].m_bVisible)
                    {
                        HandleDeviceButtonUpAction(eventArguments, eventType, bOutsideGraph, ref bNoActiveGraphObjects, ref bModified, m_listChartEventMarkers[i]);
                        // A marker's label is only handled when the marker itself is visible and
                        // the label is visible.
                        if ((m_listChartEventMarkers[i].m_label != null) && (m_listChartEventMarkers[i].m_label.m_bVisible))
                        {
                            HandleDeviceButtonUpAction(eventArguments, eventType, bOutsideGraph, ref bNoActiveGraphObjects, ref bModified, m_listChartEventMarkers[i].m_label);
                        }
                    }
                }
            }
        }

        //annotations interaction
        private void HandleDeviceButtonUpOnAnnotations(UserInteractiveDeviceEventArgs eventArguments, UserInteractiveDeviceEventType eventType, bool bOutsideGraph, ref bool bNoActiveGraphObjects, ref bool bModified, int annotationCount, bool bRenderBehind, bool bRenderBehindAxis)
        {
            // A count of zero or less means there is nothing to do. The caller passes the count it
            // read at the start of the release.
            if (annotationCount <= 0)
                return;
            for (int i = annotationCount - 1; 0 <= i; i--)
            {
                AnnotationXY annotation = Annotations[i];
                // Only annotations whose flags match the requested pass are handled; the behind
                // series pass takes them whatever their axes flag, so each is processed in one pass.
                if (annotation.m_bVisible && annotation.m_bBehind == bRenderBehind && (annotation.m_bRenderBehindAxes == bRenderBehindAxis || bRenderBehind))
                {
                    HandleDeviceButtonUpAction(eventArguments, eventType, bOutsideGraph, ref bNoActiveGraphObjects, ref bModified, annotation);
                }
            }
        }

        //Series event markers interaction
        private void HandleDeviceButtonUpOnSeriesInFrontOfAxis(UserInteractiveDeviceEventArgs eventArguments, UserInteractiveDeviceEventType eventType, List<SeriesBaseXY> borders, bool bOutsideGraph, ref bool bNoActiveGraphObjects, ref bool bModified)
        {
            // borders comes from GetBorders. Only series of the four types checked below have
            // event markers to handle.
            if (0 < borders.Count)
            {
                foreach (SeriesBaseXY series in borders)
                {
                    IList<SeriesEventMarker> list = null;
                    // The first matching type supplies the marker list. A series of any other type
                    // leaves the list null and is skipped.
                    if (series is SeriesXY.BlockSeriesBase)
                    {
                        list = (series as SeriesXY.BlockSeriesBase).m_listSeriesEventMarkers;
                    }
                    else if (series is SeriesXY.PointLineSeriesBase)
                    {
                        list = (series as SeriesXY.PointLineSeriesBase).m_listSeriesEventMarkers;
                    }
                    else if (series is SeriesXY.StockSeries)
                    {
                        list = (series as SeriesXY.StockSeries).m_listSeriesEventMarkers;
                    }
                    else if (series is SeriesXY.HighLowSeriesBase)
                    {
                        list = (series as SeriesXY.HighLowSeriesBase).m_listSeriesEventMarkers;
                    }

                    if (list != null)
                    {
                        // Markers run in reverse index order. A visible label is handled even when
                        // its marker is hidden, because the two checks are independent.
                        for (int i = list.Count - 1; 0 <= i; i--)
                        {
                            if (list[i].m_bVisible)
                            {
                                HandleDeviceButtonUpAction(eventArguments, eventType, bOutsideGraph, ref bNoActiveGraphObjects, ref bModified, list[i]);
                            }
                            if ((list[i].m_label != null) && (list[i].m_label.m_bVisible))
                            {
                                HandleDeviceButtonUpAction(eventArguments, eventType, bOutsideGraph, ref bNoActiveGraphObjects, ref bModified, list[i].m_label);
                            }
                        }
                    }
                }
            }
        }

	}
}
