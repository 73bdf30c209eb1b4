/*
 * Routes each pointer-device move over an XY view to the first chart element that reacts to it. It
 * returns true when the move was consumed and false when it was ignored. In the Attached state,
 * the object already held in m_userInteraction is tried first. After it comes a fixed priority
 * chain: annotations, the chart title, scroll bars, legend boxes, the scatter marker, axes,
 * titles, cursors and event markers. The RectangleZoom and Pan states instead rebuild the zoom
 * rectangle draw data or scroll the axes and map. A move still unhandled falls through to series,
 * behind-drawn cursors and annotations, and finally to map item hit detection.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Linq;

using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Media3D;

using Arction.Wpf.ChartingMVVM.Annotations;
using Arction.Wpf.ChartingMVVM.Axes;
using Arction.Wpf.ChartingMVVM.Maps;
using Arction.Wpf.ChartingMVVM.SeriesXY;

using Arction.RenderingDefinitions;
using Arction.Wpf.ChartingMVVM.Titles;
using Arction.Wpf.ChartingMVVM.TypeConverters;

using Bitmap = System.Drawing.Bitmap;
using Color = System.Drawing.Color;
using Image = System.Drawing.Image;
using Point = System.Windows.Point;
using Rectangle = System.Drawing.Rectangle;

namespace Arction.Wpf.ChartingMVVM.Views.ViewXY
{
    /// <summary>
    /// XY graph view. Allows super-fast data visualization in XY graph.
    /// </summary>
    public partial class ViewXY : View2D
    {
        /// <summary>
        /// User interactive device move method.
        /// </summary>
        /// <param name="eventArguments">Device arguments.</param>
        /// <param name="eventType">Device move type.</param>
        /// <param name="chart">Source chart.</param>
        protected override bool UserInteractiveDeviceMoved(UserInteractiveDeviceEventArgs eventArguments, UserInteractiveDeviceEventType eventType, LightningChart chart)
        {
            // Without an owner chart or its m_rd, the move is reported as unhandled and even the
            // base class is not called. m_rd is needed further down to build the zoom rectangle
            // draw data.
            if (m_ownerChart == null || m_ownerChart.m_rd == null)
            {
                return false;
            }

            // The base class runs first and its return value is discarded, so only this override's
            // result reaches the caller.
            base.UserInteractiveDeviceMoved(eventArguments, eventType, chart);
            // mouseOver is true when m_bUserInteractiveDeviceIsOverGraph is false. That value is
            // passed unchanged to most handlers below; the first two annotation passes pass a
            // literal false instead.
            var mouseOver = m_bUserInteractiveDeviceIsOverGraph == false;

            // The device position is kept as doubles on the owner chart. Casting to int truncates
            // toward zero, so 12.9 becomes 12 and -0.5 becomes 0. Every hit test and threshold
            // below works in these whole pixels.
            Double2 dblDeviceXY = m_ownerChart.m_userInteractiveDevicePosition;
            var iDeviceX = (int)dblDeviceXY.X;
            var iDeviceY = (int)dblDeviceXY.Y;

            // When MoveOnSameCoordinate reports true for these pixel coordinates, no element is
            // touched and the move is reported as unhandled.
            if (MoveOnSameCoordinate(iDeviceX, iDeviceY))
            {
                return false;
            }

            // Holds the object already handled in this call, so later loops skip it and never
            // process the same move twice. It stays null unless the attached object or a series
            // claims it.
            UserInteractiveObject moveIgnoreObject = null;

            // The count is read once and reused by all three annotation passes. Each pass walks
            // the list from the end, so the last-listed annotation is tested first.
            var countAnnotations = m_ownerChart.m_listAnnotations.Count;


            #region #File:Methods/ViewXY_UserInteractiveDeviceMoved.cs

            // Everything inside this block is a priority chain: the first handler that returns
            // true ends the whole call, and lower-priority elements never see the move.
            if (m_interactionState == UserInteractionState.Attached)
            {
                #region attached
                #region find series

                // With nothing attached yet, a series the chart manager reports under the pointer
                // becomes attached only while the primary button is down. Pressing over a series
                // therefore grabs it for the rest of that drag.
                if (m_userInteraction.m_pntAttachToUserInteractiveObject == null && m_ownerChart.ChartManager != null)
                {
                    var seriesOverMouse = m_ownerChart.ChartManager.m_objectOverSeries;
                    if (eventArguments.IsButtonPressed(UserInteractiveDeviceButton.Primary) &&
                        seriesOverMouse != null)
                    {
                        m_userInteraction.m_pntAttachToUserInteractiveObject = seriesOverMouse;
                    }
                }


                #endregion
                #region handle device move

                // The attached object keeps top priority only while it is in an active state.
                // Idle, IdleOver and Release mean it is not being manipulated, so it competes like
                // any other element further down.
                if (m_userInteraction.m_pntAttachToUserInteractiveObject is UserInteractiveObject)
                {
                    var attachUUserInteractiveObject = m_userInteraction.m_pntAttachToUserInteractiveObject as UserInteractiveObject;

                    if (attachUUserInteractiveObject.m_state != UserInteractiveObject.InteractionState.IdleOver &&
                        attachUUserInteractiveObject.m_state != UserInteractiveObject.InteractionState.Idle &&
                        attachUUserInteractiveObject.m_state != UserInteractiveObject.InteractionState.Release)
                    {
                        // Marking it as ignored keeps every later loop from handling the attached
                        // object a second time if this call falls through.
                        moveIgnoreObject = attachUUserInteractiveObject;
                        if (HandleDeviceMoveAction(eventArguments, mouseOver, attachUUserInteractiveObject))
                        {
                            if (m_userInteraction.m_pntAttachToUserInteractiveObject is SeriesBaseXY)
                            {
                                // A series counts as dragging a point or trace only while its own
                                // state is Drag. Any other state clears
                                // m_attachedSeriesToDragPointOrDragTrace.
                                var attachUISeriesBaseXY = m_userInteraction.m_pntAttachToUserInteractiveObject as SeriesBaseXY;

                                //Drag mode is requested
                                m_attachedSeriesToDragPointOrDragTrace = attachUISeriesBaseXY.m_state ==
                                                                         UserInteractiveObject.InteractionState.Drag
                                    ? attachUISeriesBaseXY
                                    : null;

                                // While dragging, the chart manager moves the series point or
                                // trace to the current pixel and the call ends here, before any
                                // scroll or zoom handling runs.
                                if (m_ownerChart.m_chartManager != null && m_attachedSeriesToDragPointOrDragTrace != null)
                                {
                                    m_ownerChart.m_chartManager.DraggingSeriesPointOrTrace(m_ownerChart, this, attachUISeriesBaseXY,
                                        new PointInt(iDeviceX, iDeviceY));
                                    return true;
                                }

                                //Scroll chart if user interaction is in scroll mode and series is outside grid.
                                if (!HandleDeviceMoveToScrollChart(eventArguments, eventType, mouseOver))
                                {
                                    //Scroll chart if user interaction is in zoom mode and series is outside grid.
                                    HandleDeviceMoveToZoomChart(eventArguments, eventType, mouseOver);
                                }
                            }
                            else if (m_userInteraction.m_pntAttachToUserInteractiveObject is AxisXYBase)
                            {
                                // ScaleEdge handling flags the map, if any, for resizing. It then
                                // recomputes the logarithmic zero-threshold flag from the axis
                                // minimum.
                                var attachUIAxisXYBase = m_userInteraction.m_pntAttachToUserInteractiveObject as AxisXYBase;

                                if (attachUIAxisXYBase.m_dimensionMode == AxisXYBase.DimensionMode.ScaleEdge)
                                {
                                    if (m_map != null)
                                    {
                                        m_map.m_bSizeChanged = true;
                                    }

                                    // Detect which minimum zero-option to use.
                                    if (attachUIAxisXYBase.m_scaleType == AxisScaleType.Linear)
                                    {
                                        attachUIAxisXYBase.m_bIsLogarithmicAxisZeroThresholdHandled = false;
                                    }
                                    else
                                    {
                                        // On a non-linear axis the flag is set once the minimum
                                        // reaches the clamp. For example, m_dMinimum 0.001 with
                                        // m_dZeroLogClamp 0.01 gives true, while m_dMinimum 0.1
                                        // gives false. A linear axis always clears it.
                                        attachUIAxisXYBase.m_bIsLogarithmicAxisZeroThresholdHandled =
                                            attachUIAxisXYBase.m_dMinimum <= attachUIAxisXYBase.m_dZeroLogClamp;
                                    }
                                }
                                else if (attachUIAxisXYBase.m_dimensionMode == AxisXYBase.DimensionMode.GridStretch ||
                                         attachUIAxisXYBase.m_dimensionMode == AxisXYBase.DimensionMode.Moving)
                                {
                                    // GridStretch and Moving flag the map for resizing and reset
                                    // the automatic label positions so they are laid out again.
                                    if (m_map != null)
                                    {
                                        m_map.m_bSizeChanged = true;
                                    }

                                    m_autoLabelLocator.ResetLabelPositions();
                                }
                            }

                            // Any handled move of the attached object ends the call, even when
                            // none of the type-specific branches above applied.
                            return true;
                        }

                        // An active object that no longer handles the move is detached, and the
                        // chain below then looks for a new target.
                        m_userInteraction.m_pntAttachToUserInteractiveObject = null;
                    }
                    else if (attachUUserInteractiveObject.m_state == UserInteractiveObject.InteractionState.Idle)
                    {
                        // An Idle attached object is released as well. An IdleOver or Release
                        // object keeps its attachment but goes through the normal chain without
                        // priority.
                        m_userInteraction.m_pntAttachToUserInteractiveObject = null;
                    }
                }
                #endregion

                #endregion

                //High priority for annotations.
                for (var iAnnotation = countAnnotations - 1; 0 <= iAnnotation; iAnnotation--)
                {
                    // This first pass takes visible annotations drawn in front of both the graph
                    // and the axes, plus the attached annotation whatever its flags or visibility.
                    var annotation = m_ownerChart.m_listAnnotations[iAnnotation];
                    if ((annotation.m_bVisible &&
                         annotation.m_bBehind == false && annotation.m_bRenderBehindAxes == false) ||
                        annotation == m_userInteraction.m_pntAttachToUserInteractiveObject)
                    {
                        if (HandleDeviceMoveAction(eventArguments, false, annotation))
                        {
                            return true;
                        }
                    }
                }

                //Title elements which affects on scroll bars and legend boxes position.
                if (m_ownerChart.m_title != null
                    && m_ownerChart.m_title.m_bVisible
                    && m_ownerChart.m_title.m_bUserInteraction
                    && moveIgnoreObject != m_ownerChart.m_title
                    && HandleDeviceMoveAction(eventArguments, mouseOver, m_ownerChart.m_title))
                {
                    return true;
                }

                // Both scroll bar handlers run before either result is checked. Horizontal and
                // vertical bars are therefore both updated on every move that reaches here, even
                // when the first already handled it.
                var bHorizontallScrollBarsHandled =
                    HandleHorizontalScrollBarsDeviceMove(eventArguments, mouseOver, moveIgnoreObject);
                var bVerticalScrollBarsHandled =
                    HandleVerticalScrollBarsDeviceMove(eventArguments, mouseOver, moveIgnoreObject);
                if (bHorizontallScrollBarsHandled || bVerticalScrollBarsHandled)
                {
                    return true;
                }

                if (m_listLegendBoxes != null && 0 < m_listLegendBoxes.Count)
                {
                    // Legend boxes are walked from last to first. Each box has its item under the
                    // mouse cleared before any test, so a stale hover item never survives a move.
                    for (var iLegendBox = m_listLegendBoxes.Count - 1; 0 <= iLegendBox; iLegendBox--)
                    {
                        var lb = m_listLegendBoxes[iLegendBox];
                        if (lb == null)
                        {
                            continue;
                        }

                        //Clear items under mouse
                        lb.m_uiItemUnderMouse = null;
                        lb.m_uiItemUnderMouseRectangle = null;

                        // Hidden or non-interactive boxes, and the box already handled as the
                        // attached object, get only the clearing above and nothing else.
                        if (lb.m_bVisible && lb.m_bUserInteraction &&
                            moveIgnoreObject != lb)
                        {
                            // Set when any series highlight changed through this box. The box can
                            // then be marked as changed, or the move consumed, even when no other
                            // handler reacts.
                            var bAllLegendBoxEntriesStateUpdated = false;

                            if (lb.LegendBoxTitleStateUpdateEnabled())
                            {
                                var series = GetAll2DSeries();
                                var bSeriesHighlighted = false;

                                // m_iLineSeriesMinimumPointsInTrace is held at -1 for the length
                                // of the highlight loop and restored right after it. Calls inside
                                // the loop see -1, while the rest of the chart keeps its setting.
                                var iMinPointsOriginalMemory = m_ownerChart.m_iLineSeriesMinimumPointsInTrace;
                                m_ownerChart.m_iLineSeriesMinimumPointsInTrace = -1;
                                lb.m_bUpdating = false;

                                foreach (SeriesBaseXY item in series)
                                {
                                    // Each series is cast to LegendBoxObject to reach
                                    // m_sourceToVisualize. Only entries whose source is a
                                    // SeriesBaseXY take part in highlighting.
                                    var seriesBaseXY = (LegendBoxObject)item;
                                    var bSeriesHighlightedOld = false;
                                    var bSeriesHighlightedNew = false;

                                    var sourceSeriesAttachedToLegendbox = seriesBaseXY.m_sourceToVisualize as SeriesBaseXY;

                                    if (sourceSeriesAttachedToLegendbox != null)
                                    {
                                        bSeriesHighlightedOld = sourceSeriesAttachedToLegendbox.m_bHighlight;

                                        // Only the first series whose legend title contains the
                                        // pointer is highlighted. bSeriesHighlighted sends every
                                        // later match into the else branch, where it is switched
                                        // off, so at most one source per box is lit.
                                        if (bSeriesHighlighted == false &&
                                            seriesBaseXY.IsPointInsideLegendBoxTitle(iDeviceX, iDeviceY, lb, this))
                                        {
                                            ((IHighlightingItemInt)sourceSeriesAttachedToLegendbox).SetHighlight(true);
                                            bAllLegendBoxEntriesStateUpdated = true;
                                            bSeriesHighlighted = true;
                                        }
                                        else
                                        {
                                            ((IHighlightingItemInt)sourceSeriesAttachedToLegendbox).SetHighlight(false);
                                            // Switching a highlight off counts as an update only
                                            // when it was on before, so moving over an untouched
                                            // box causes no change.
                                            if (bSeriesHighlightedOld != sourceSeriesAttachedToLegendbox.m_bHighlight)
                                            {
                                                bAllLegendBoxEntriesStateUpdated = true;
                                            }
                                        }

                                        bSeriesHighlightedNew = sourceSeriesAttachedToLegendbox.m_bHighlight;
                                    }

                                    // Sources whose highlight stayed the same skip the
                                    // notification. So do entries with no SeriesBaseXY source,
                                    // where both flags remain false.
                                    if (bSeriesHighlightedOld != bSeriesHighlightedNew)
                                    {
                                        HandleSeriesHighlightChanged(bSeriesHighlightedNew, sourceSeriesAttachedToLegendbox);
                                    }
                                }

                                m_ownerChart.m_iLineSeriesMinimumPointsInTrace = iMinPointsOriginalMemory;

                                if (bSeriesHighlighted)
                                {
                                    // A hit saves the box state into m_stateOld and sets
                                    // m_bUpdating. On a later move, the block below uses these to
                                    // switch highlights off once the box is Idle again.
                                    lb.m_stateOld = lb.m_state;
                                    lb.m_bUpdating = true;

                                    // The box becomes the attached object only if nothing else is
                                    // attached, so an existing attachment is never taken over.
                                    if (m_userInteraction.m_pntAttachToUserInteractiveObject == null)
                                    {
	                                    m_userInteraction.m_pntAttachToUserInteractiveObject = lb;
                                    }
                                    return true;
                                }
                            }

                            // Once the box is back to Idle after a highlight, every source series
                            // highlight is cleared in one sweep. m_bUpdating is then reset so the
                            // sweep runs only once.
                            if (lb.m_bUpdating && lb.m_state == UserInteractiveObject.InteractionState.Idle)
                            {
                                //Set all highlights off
                                foreach (SeriesBaseXY item in GetAll2DSeries())
                                {
                                    var sourceSeriesAttachedToLegendbox = ((LegendBoxObject) item).m_sourceToVisualize as
                                        SeriesBaseXY;
                                    if (sourceSeriesAttachedToLegendbox == null)
                                    {
                                        continue;
                                    }

                                    ((IHighlightingItemInt)sourceSeriesAttachedToLegendbox).SetHighlight(false);
                                }

                                lb.m_bUpdating = false;
                            }

                            // When a highlight changed, a box handled by its own scroll bars or by
                            // its general handler is also flagged through m_bHasChanged for
                            // redrawing.
                            if (HandleDeviceMoveOnLegendBoxScrollBars(lb, eventArguments, mouseOver))
                            {
                                if (bAllLegendBoxEntriesStateUpdated)
                                {
                                    lb.m_bHasChanged = true;
                                }

                                return true;
                            }

                            if (HandleDeviceMoveAction(eventArguments, mouseOver, lb))
                            {
                                if (bAllLegendBoxEntriesStateUpdated)
                                {
                                    lb.m_bHasChanged = true;
                                }

                                return true;
                            }
                            
                            // A highlight change alone still consumes the move, which stops
                            // lower-priority elements from reacting to it.
                            if (bAllLegendBoxEntriesStateUpdated)
                            {
                                return true;
                            }
                        }
                    }
                }

                if (m_ownerChart.m_scatterLineSeriesDrawMarkers != null)
                {
                    var smallMarkerForMouse = m_ownerChart.m_scatterLineSeriesDrawMarkers;
                    // The shared scatter marker is made interactive only for this one test. It is
                    // made non-interactive again and its change flag is cleared on both outcomes.
                    // On a miss, its state is also forced back to Idle.
                    smallMarkerForMouse.m_bUserInteraction = true;
                    if (HandleDeviceMoveAction(eventArguments, mouseOver, smallMarkerForMouse))
                    {
                        smallMarkerForMouse.m_bUserInteraction = false;
                        smallMarkerForMouse.m_bStateChanged = false;

                        return true;
                    }

                    smallMarkerForMouse.m_bUserInteraction = false;
                    smallMarkerForMouse.m_bStateChanged = false;
                    smallMarkerForMouse.m_state = UserInteractiveObject.InteractionState.Idle;
                }

                //Axes, axis as mouse over handled later
                var listAxes = new List<AxisXYBase>(20);
                // Y axes are tested before X axes, each list in its stored order. The 20 is only
                // the list's initial capacity.
                listAxes.AddRange(m_listYAxes);
                listAxes.AddRange(m_listXAxes);

                for (var iAxis = 0; iAxis < listAxes.Count; iAxis++)
                {
                    var axis = listAxes[iAxis];
                    if (axis != null &&
                        axis.m_bVisible &&
                        (axis != moveIgnoreObject) &&
                        HandleDeviceMoveAction(eventArguments, mouseOver, axis))
                    {
                        // An axis with any dimension mode other than None flags the map for
                        // resizing when it handles the move.
                        if (axis.m_dimensionMode != AxisXYBase.DimensionMode.None && m_map != null)
                        {
                            m_map.m_bSizeChanged = true;
                        }

                        return true;
                    }
                }

                for (var iAnnotation = countAnnotations - 1; 0 <= iAnnotation; iAnnotation--)
                {
                    var annotation = m_ownerChart.m_listAnnotations[iAnnotation];
                    // This second pass takes visible annotations with exactly one of m_bBehind and
                    // m_bRenderBehindAxes set. Annotations with both flags set are tested last,
                    // after series and behind cursors.
                    if (annotation.m_bVisible &&
                        (annotation.m_bBehind
                         ^
                         annotation.m_bRenderBehindAxes) //Behind only or inside render Behind axes, draw metohd will consider the draw mode.
                        && annotation != moveIgnoreObject
                        && HandleDeviceMoveAction(eventArguments, false, annotation))
                    {
                        return true;
                    }
                }

                // Series, point and constant label titles are tested next, in that order and each
                // list from last to first. Entries without m_titleRelated are skipped.
                for (var iTitleIndex = m_titlesSeriesLabels.Count - 1; 0 <= iTitleIndex; iTitleIndex--)
                {
                    if (m_titlesSeriesLabels[iTitleIndex].m_titleRelated == null)
                    {
                        continue;
                    }

                    var title = m_titlesSeriesLabels[iTitleIndex].m_titleRelated as TitleBase;
                    if (title.m_bVisible &&
                        title != moveIgnoreObject &&
                        HandleDeviceMoveAction(eventArguments, mouseOver, title))
                    {
                        return true;
                    }
                }

                for (var iTitleIndex = m_titlesPointLabels.Count - 1; 0 <= iTitleIndex; iTitleIndex--)
                {
                    if (m_titlesPointLabels[iTitleIndex].m_titleRelated == null)
                    {
                        continue;
                    }

                    var title = m_titlesPointLabels[iTitleIndex].m_titleRelated as TitleBase;

                    if (title.m_bVisible &&
                        title != moveIgnoreObject &&
                        HandleDeviceMoveAction(eventArguments, mouseOver, title))
                    {
                        return true;
                    }
                }

                for (var iTitleIndex = m_titlesConstantLabels.Count - 1; 0 <= iTitleIndex; iTitleIndex--)
                {
                    if (m_titlesConstantLabels[iTitleIndex].m_titleRelated == null)
                    {
                        continue;
                    }

                    var title = m_titlesConstantLabels[iTitleIndex].m_titleRelated as TitleBase;

                    if (title.m_bVisible &&
                        title != moveIgnoreObject &&
                        HandleDeviceMoveAction(eventArguments, mouseOver, title))
                    {
                        return true;
                    }
                }

                // Axis titles and units follow in the order Y titles, Y units, X titles, X units,
                // each list from last to first. Hidden axes and axes without that title are
                // skipped, and a missing list gives a count of 0 so its loop does not run.
                var iYAxisCount = m_listYAxes?.Count ?? 0;

                for (var iAxis = iYAxisCount - 1; iAxis >= 0; iAxis--)
                {
                    if (m_listYAxes[iAxis] == null || m_listYAxes[iAxis].m_bVisible == false ||
                        m_listYAxes[iAxis].m_title == null)
                    {
                        continue;
                    }

                    var title = m_listYAxes[iAxis].m_title;
                    if (title.m_bVisible &&
                        title.m_bUserInteraction &&
                        title != moveIgnoreObject &&
                        HandleDeviceMoveAction(eventArguments, mouseOver, title))
                    {
                        return true;
                    }
                }

                for (var iAxis = iYAxisCount - 1; iAxis >= 0; iAxis--)
                {
                    if (m_listYAxes[iAxis] == null || m_listYAxes[iAxis].m_bVisible == false ||
                        m_listYAxes[iAxis].m_units == null)
                    {
                        continue;
                    }

                    var title = m_listYAxes[iAxis].m_units;
                    if (title.m_bVisible &&
                        title.m_bUserInteraction &&
                        title != moveIgnoreObject &&
                        HandleDeviceMoveAction(eventArguments, mouseOver, title))
                    {
                        return true;
                    }
                }

                var iXAxisCount = m_listXAxes?.Count ?? 0;

                for (var iAxis = iXAxisCount - 1; iAxis >= 0; iAxis--)
                {
                    if (m_listXAxes[iAxis] == null || m_listXAxes[iAxis].m_bVisible == false ||
                        m_listXAxes[iAxis].m_title == null)
                    {
                        continue;
                    }

                    var title = m_listXAxes[iAxis].m_title;
                    if (title.m_bVisible &&
                        title.m_bUserInteraction &&
                        title != moveIgnoreObject &&
                        HandleDeviceMoveAction(eventArguments, mouseOver, title))
                    {
                        return true;
                    }
                }

                for (var iAxis = iXAxisCount - 1; iAxis >= 0; iAxis--)
                {
                    if (m_listXAxes[iAxis] == null || m_listXAxes[iAxis].m_bVisible == false ||
                        m_listXAxes[iAxis].m_units == null)
                    {
                        continue;
                    }

                    var title = m_listXAxes[iAxis].m_units;
                    if (title.m_bVisible &&
                        title.m_bUserInteraction &&
                        title != moveIgnoreObject &&
                        HandleDeviceMoveAction(eventArguments, mouseOver, title))
                    {
                        return true;
                    }
                }



                //Priortize current attached cursor, inside the foreach.
                if (m_userInteraction.m_pntAttachToUserInteractiveObject is LineSeriesCursor currentCursor)
                {
                    // When a cursor is attached, only that cursor is tested, and only if it is
                    // drawn in front. Otherwise every front cursor is tried in list order and the
                    // first that handles the move wins. Cursors drawn behind are tried only after
                    // the series.
                    if (currentCursor.m_bVisible &&
                        currentCursor != moveIgnoreObject &&
                        currentCursor.m_bBehind == false &&
                        HandleDeviceMoveAction(eventArguments, mouseOver, currentCursor))
                    {
                        return true;
                    }
                }
                else
                {
                    var iCount = m_listCursors?.Count ?? 0;

                    for (var iCursor = 0; iCursor < iCount; iCursor++)
                    {
                        var cursor = m_listCursors[iCursor];
                        if (cursor.m_bVisible &&
                            (cursor != moveIgnoreObject) &&
                            (cursor.m_bBehind == false) &&
                            HandleDeviceMoveAction(eventArguments, mouseOver, cursor))
                        {
                            return true;
                        }
                    }
                }

                // Chart event markers are tested from last to first. A marker that does not handle
                // the move gets a second chance through its label when that label is visible.
                for (var iEvent = (m_listChartEventMarkers?.Count ?? 0) - 1; iEvent >= 0; iEvent--)
                {
                    if (m_listChartEventMarkers[iEvent].m_bVisible == false ||
                        m_listChartEventMarkers[iEvent] == moveIgnoreObject)
                    {
                        continue;
                    }

                    if (HandleDeviceMoveAction(eventArguments, mouseOver, m_listChartEventMarkers[iEvent]))
                    {
                        return true;
                    }

                    if (m_listChartEventMarkers[iEvent].m_label != null &&
                        m_listChartEventMarkers[iEvent].m_label.m_bVisible &&
                        HandleDeviceMoveAction(eventArguments, mouseOver, m_listChartEventMarkers[iEvent].m_label))
                    {
                        return true;
                    }
                }

                // The same marker-then-label test runs for the event markers of each series kind
                // in turn: digital line, lite freeform, lite line, sample data block, all line
                // series, stock stick and high-low. The first hit ends the call.
                foreach (var serie in m_listDigitalLineSeries)
                {
                    for (var iEvent = (serie.m_listSeriesEventMarkers?.Count ?? 0) - 1; iEvent >= 0; iEvent--)
                    {
                        if (serie.m_listSeriesEventMarkers[iEvent].m_bVisible == false ||
                            serie.m_listSeriesEventMarkers[iEvent] == moveIgnoreObject)
                        {
                            continue;
                        }

                        if (HandleDeviceMoveAction(eventArguments, mouseOver, serie.m_listSeriesEventMarkers[iEvent]))
                        {
                            return true;
                        }

                        if (serie.m_listSeriesEventMarkers[iEvent].m_label != null &&
                            serie.m_listSeriesEventMarkers[iEvent].m_label.m_bVisible &&
                            HandleDeviceMoveAction(eventArguments, mouseOver,
                                serie.m_listSeriesEventMarkers[iEvent].m_label))
                        {
                            return true;
                        }
                    }
                }

                foreach (var serie in m_listLiteFreeformLineSeries)
                {
                    for (var iEvent = (serie.m_listSeriesEventMarkers?.Count ?? 0) - 1; iEvent >= 0; iEvent--)
                    {
                        if (serie.m_listSeriesEventMarkers[iEvent].m_bVisible == false ||
                            serie.m_listSeriesEventMarkers[iEvent] == moveIgnoreObject)
                        {
                            continue;
                        }

                        if (HandleDeviceMoveAction(eventArguments, mouseOver, serie.m_listSeriesEventMarkers[iEvent]))
                        {
                            return true;
                        }

                        if (serie.m_listSeriesEventMarkers[iEvent].m_label != null &&
                            serie.m_listSeriesEventMarkers[iEvent].m_label.m_bVisible &&
                            HandleDeviceMoveAction(eventArguments, mouseOver,
                                serie.m_listSeriesEventMarkers[iEvent].m_label))
                        {
                            return true;
                        }
                    }
                }

                foreach (var serie in m_listLiteLineSeries)
                {
                    for (var iEvent = (serie.m_listSeriesEventMarkers?.Count ?? 0) - 1; iEvent >= 0; iEvent--)
                    {
                        if (serie.m_listSeriesEventMarkers[iEvent].m_bVisible == false ||
                            serie.m_listSeriesEventMarkers[iEvent] == moveIgnoreObject)
                        {
                            continue;
                        }

                        if (HandleDeviceMoveAction(eventArguments, mouseOver, serie.m_listSeriesEventMarkers[iEvent]))
                        {
                            return true;
                        }

                        if (serie.m_listSeriesEventMarkers[iEvent].m_label != null &&
                            serie.m_listSeriesEventMarkers[iEvent].m_label.m_bVisible &&
                            HandleDeviceMoveAction(eventArguments, mouseOver,
                                serie.m_listSeriesEventMarkers[iEvent].m_label))
                        {
                            return true;
                        }
                    }
                }

                foreach (var serie in m_listSampleDataBlockSeries)
                {
                    for (var iEvent = (serie.m_listSeriesEventMarkers?.Count ?? 0) - 1; iEvent >= 0; iEvent--)
                    {
                        if (serie.m_listSeriesEventMarkers[iEvent].m_bVisible == false ||
                            serie.m_listSeriesEventMarkers[iEvent] == moveIgnoreObject)
                        {
                            continue;
                        }

                        if (HandleDeviceMoveAction(eventArguments, mouseOver, serie.m_listSeriesEventMarkers[iEvent]))
                        {
                            return true;
                        }

                        if (serie.m_listSeriesEventMarkers[iEvent].m_label != null &&
                            serie.m_listSeriesEventMarkers[iEvent].m_label.m_bVisible &&
                            HandleDeviceMoveAction(eventArguments, mouseOver,
                                serie.m_listSeriesEventMarkers[iEvent].m_label))
                        {
                            return true;
                        }
                    }
                }

                foreach (var serie in GetAllLineSeries())
                {
                    for (var iEvent = (serie.m_listSeriesEventMarkers?.Count ?? 0) - 1; iEvent >= 0; iEvent--)
                    {
                        if (serie.m_listSeriesEventMarkers[iEvent].m_bVisible == false ||
                            serie.m_listSeriesEventMarkers[iEvent] == moveIgnoreObject)
                        {
                            continue;
                        }

                        if (HandleDeviceMoveAction(eventArguments, mouseOver, serie.m_listSeriesEventMarkers[iEvent]))
                        {
                            return true;
                        }

                        if (serie.m_listSeriesEventMarkers[iEvent].m_label != null &&
                            serie.m_listSeriesEventMarkers[iEvent].m_label.m_bVisible &&
                            HandleDeviceMoveAction(eventArguments, mouseOver,
                                serie.m_listSeriesEventMarkers[iEvent].m_label))
                        {
                            return true;
                        }
                    }
                }

                foreach (var serie in m_listStockStickSeries)
                {
                    for (var iEvent = serie.m_listSeriesEventMarkers.Count - 1; 0 <= iEvent; iEvent--)
                    {
                        if (serie.m_listSeriesEventMarkers[iEvent].m_bVisible == false ||
                            serie.m_listSeriesEventMarkers[iEvent] == moveIgnoreObject)
                        {
                            continue;
                        }

                        if (HandleDeviceMoveAction(eventArguments, mouseOver, serie.m_listSeriesEventMarkers[iEvent]))
                        {
                            return true;
                        }

                        if (serie.m_listSeriesEventMarkers[iEvent].m_label != null &&
                            HandleDeviceMoveAction(eventArguments, mouseOver,
                                serie.m_listSeriesEventMarkers[iEvent].m_label))
                        {
                            return true;
                        }
                    }
                }

                foreach (var serie in GetAllHighLowSeries())
                {
                    for (var iEvent = (serie.m_listSeriesEventMarkers?.Count ?? 0) - 1; iEvent >= 0; iEvent--)
                    {
                        if (serie.m_listSeriesEventMarkers[iEvent].m_bVisible == false ||
                            serie.m_listSeriesEventMarkers[iEvent] == moveIgnoreObject)
                        {
                            continue;
                        }

                        if (HandleDeviceMoveAction(eventArguments, mouseOver, serie.m_listSeriesEventMarkers[iEvent]))
                        {
                            return true;
                        }

                        if (serie.m_listSeriesEventMarkers[iEvent].m_label != null &&
                            HandleDeviceMoveAction(eventArguments, mouseOver,
                                serie.m_listSeriesEventMarkers[iEvent].m_label))
                        {
                            return true;
                        }
                    }
                }
            }

            #endregion #End File

            #region #File:Methods/ViewXY_UserInteractiveDeviceMoved.cs

            //Zoom and Pan actions
            //Rectanglar Zoom
            if (m_interactionState == UserInteractionState.RectangleZoom)
            {
                #region RectangleZoom

                // The action is set to LeftToRight before ZoomRectangleSet runs and is read again
                // afterward to choose between returning, drawing the zoom-out style and drawing
                // the plain rectangle.
                m_zoomRectangle.m_interactionStateAction = ZoomActionRectangleXY.LeftToRight;

                //Check threshold
                switch (m_zoomPanOptions.m_rectangleZoomMode)
                {
                    // Until the pointer has moved at least the threshold from the press point, the
                    // move is consumed without drawing. In this mode both distances must reach it.
                    // With threshold (10,10), a press at (100,100) and the pointer at (115,105), Y
                    // moved only 5, so nothing is drawn yet.
                    case RectangleZoomMode.HorizontalAndVertical:
                        if (Math.Abs(m_pnMouseDownCoord.X - iDeviceX) >=
                            m_zoomPanOptions.m_rectangleZoomingThreshold.m_iX &&
                            Math.Abs(m_pnMouseDownCoord.Y - iDeviceY) >=
                            m_zoomPanOptions.m_rectangleZoomingThreshold.m_iY)
                        {
                            //Handled in below algorithm
                        }
                        else
                        {
                            return true;
                        }

                        break;
                    // Horizontal mode checks only the X distance, so a purely vertical drag never
                    // starts a rectangle.
                    case RectangleZoomMode.Horizontal:
                        if (Math.Abs(m_pnMouseDownCoord.X - iDeviceX) >=
                            m_zoomPanOptions.m_rectangleZoomingThreshold.m_iX)
                        {
                            //Handled in below algorithm
                        }
                        else
                        {
                            return true;
                        }

                        break;
                    // Vertical mode checks only the Y distance, so a purely horizontal drag never
                    // starts a rectangle.
                    case RectangleZoomMode.Vertical:
                        if (Math.Abs(m_pnMouseDownCoord.Y - iDeviceY) >=
                            m_zoomPanOptions.m_rectangleZoomingThreshold.m_iY)
                        {
                            //Handled in below algorithm
                        }
                        else
                        {
                            return true;
                        }

                        break;
                }

                // A mode matching none of the cases above has no threshold and goes straight to
                // setting the rectangle from the press point to the current pixel.
                ZoomRectangleSet(m_pnMouseDownCoord.X, m_pnMouseDownCoord.Y, iDeviceX,
                    iDeviceY);

                // None means there is no rectangle to draw for this move, but the move is still
                // consumed.
                if (m_zoomRectangle.m_interactionStateAction == ZoomActionRectangleXY.None)
                {
                    return true;
                }

                var iMinX = m_zoomRectangle.m_iMouseZoomActionRectangleMinX;
                var iMaxX = m_zoomRectangle.m_iMouseZoomActionRectangleMaxX;
                var iMinY = m_zoomRectangle.m_iMouseZoomActionRectangleMinY;
                var iMaxY = m_zoomRectangle.m_iMouseZoomActionRectangleMaxY;

                // The current pointer pixel is recorded in m_pointMouseZoomCurrent as the moving
                // corner.
                m_pointMouseZoomCurrent.X = iDeviceX;
                m_pointMouseZoomCurrent.Y = iDeviceY;


                // A right-to-left drag draws the zoom-out style unless that direction is
                // configured as RectangleZoomIn. The style is a four-point shape using
                // m_zoomOutRectLine plus a closed five-point outline that returns to its starting
                // corner.
                if (m_zoomPanOptions.m_rightToLeftZoomAction != RightToLeftZoomActionXY.RectangleZoomIn &&
                    m_zoomRectangle.m_interactionStateAction == ZoomActionRectangleXY.RightToLeft)
                {
                    //Show new area as marked if selected right to left zooming.
                    var pointsRectangleInvert = new PointFloat[]
                    {
                        new PointFloat(iMinX, iMinY),
                        new PointFloat(iMaxX, iMaxY),
                        new PointFloat(iMinX, iMaxY),
                        new PointFloat(iMaxX, iMinY)
                    };

                    var pointsLines = new PointFloat[]
                    {
                        new PointFloat(iMinX, iMinY),
                        new PointFloat(iMaxX, iMinY),
                        new PointFloat(iMaxX, iMaxY),
                        new PointFloat(iMinX, iMaxY),
                        new PointFloat(iMinX, iMinY)
                    };

                    //Note: memory is cleared automatically on dispose. Previous memory is overwritten. Must not be cleared since otherwise image is destroyed.
                    m_ownerChart.m_rd.MakeLineDrawData(
                        ref m_rectangleZoomInvertRectDrawCommand,
                        pointsRectangleInvert,
                        true,
                        (float)m_zoomPanOptions.m_zoomOutRectLine.m_dWidth,
                        m_zoomPanOptions.m_zoomOutRectLine.m_enumPattern,
                        m_zoomPanOptions.m_zoomOutRectLine.m_iPatternScale,
                        m_zoomPanOptions.m_zoomOutRectLine.m_enumAntiAliasing,
                        m_zoomPanOptions.m_zoomOutRectLine.m_colourPalette.ToArgb(),
                        m_zoomPanOptions.m_zoomOutRectLine.m_background,
                        true,
                        false);

                    // The outline uses the same line style as the four-point shape but passes
                    // false as the third argument, where the shape passes true.
                    m_ownerChart.m_rd.MakeLineDrawData(
                        ref m_rectangleZoomInvertLinesDrawCommand,
                        pointsLines,
                        false,
                        (float)m_zoomPanOptions.m_zoomOutRectLine.m_dWidth,
                        m_zoomPanOptions.m_zoomOutRectLine.m_enumPattern,
                        m_zoomPanOptions.m_zoomOutRectLine.m_iPatternScale,
                        m_zoomPanOptions.m_zoomOutRectLine.m_enumAntiAliasing,
                        m_zoomPanOptions.m_zoomOutRectLine.m_colourPalette.ToArgb(),
                        m_zoomPanOptions.m_zoomOutRectLine.m_background,
                        true,
                        false);

                    // Only the inverted bounds are kept in this mode. Min (10,20) and max (110,70)
                    // give x 10, y 20, width 100 and height 50: the smaller Y and the absolute
                    // height are used.
                    m_rectangleZoomRectDrawBounds = RectangleRD.Empty;
                    m_rectangleZoomInvertLinesBounds =
                        new RectangleRD(pointsLines[0].X, Math.Min(pointsRectangleInvert[0].Y, pointsRectangleInvert[1].Y), pointsRectangleInvert[1].X - pointsRectangleInvert[0].X, Math.Abs(pointsRectangleInvert[1].Y - pointsRectangleInvert[0].Y));
                }
                else
                {
                    // A zero-height rectangle is dropped unless the Y axes use the Layered layout.
                    // Both bounds are cleared so nothing from an earlier move is drawn.
                    m_rectangleZoomInvertLinesBounds = RectangleRD.Empty;

                    if (iMinY == iMaxY && m_axisLayout.m_YAxesLayout != YAxesLayout.Layered)
                    {
                        m_rectangleZoomRectDrawBounds = RectangleRD.Empty;
                        m_rectangleZoomInvertLinesBounds = RectangleRD.Empty;
                        return true;
                    }

                    //Update rectangle draw bounds.
                    m_rectangleZoomRectDrawBounds =
                        new RectangleRD(iMinX, iMinY, (iMaxX - iMinX), (iMaxY - iMinY));

                    // In this branch m_rectangleZoomInvertLinesDrawCommand is reused to hold the
                    // plain border rectangle. The previous command is disposed before the new one
                    // replaces it.
                    if (m_rectangleZoomInvertLinesDrawCommand != null)
                    {
	                    m_rectangleZoomInvertLinesDrawCommand.Dispose();
                    }

                    m_rectangleZoomInvertLinesDrawCommand = m_ownerChart.m_rd.MakeBorderRectDrawData(
                        m_rectangleZoomRectDrawBounds,
                        false,
                        (float)m_zoomPanOptions.m_zoomRectLine.m_dWidth,
                        m_zoomPanOptions.m_zoomRectLine.m_enumPattern,
                        m_zoomPanOptions.m_zoomRectLine.m_iPatternScale,
                        m_zoomPanOptions.m_zoomRectLine.m_enumAntiAliasing,
                        m_zoomPanOptions.m_zoomRectLine.m_colourPalette.ToArgb(),
                        m_zoomPanOptions.m_zoomRectLine.m_background);
                }

                ((IChartNodeInt)m_ownerChart).NotifyChildChanged(this, this, 0u, "");

                // Every path through rectangle zooming consumes the move. The owner chart was
                // notified just above, so the new rectangle gets drawn.
                return true;

                #endregion
            }

            //Pan action
            if (m_interactionState == UserInteractionState.Pan)
            {
                #region Pan

                // X movement is start minus current, while Y movement is current minus start.
                // Starting at (100,50) with the pointer at (90,60), both iMouseMovedX and
                // iMouseMovedY are 10.
                var iMouseMovedX = m_pointPanStart.X - iDeviceX;
                var iMouseMovedY = iDeviceY - m_pointPanStart.Y;

                // With a pan threshold of 5, that example's absolute moves of 10 in both
                // directions start panning.
                var iAbsMovedX = iMouseMovedX;
                if (iMouseMovedX < 0)
                {
                    iAbsMovedX = -iMouseMovedX;
                }

                var iAbsMovedY = iMouseMovedY;
                if (iMouseMovedY < 0)
                {
                    iAbsMovedY = -iMouseMovedY;
                }

                // Once the threshold is crossed, m_bPanEnabled stays set, so later small moves in
                // the same pan keep panning without re-checking it.
                if (m_bPanEnabled ||
                    iAbsMovedX >= m_zoomPanOptions.m_iMousePanThreshold ||
                    iAbsMovedY >= m_zoomPanOptions.m_iMousePanThreshold)
                {
                    m_bPanEnabled = true;
                    // ZoomPanUpdate receives copies of the axis lists, or null where a list is
                    // missing.
                    var listXAxes = (m_listXAxes != null) ? new List<AxisX>(m_listXAxes) : null;
                    var listYAxes = (m_listYAxes != null) ? new List<AxisY>(m_listYAxes) : null;
                    ZoomPanUpdate(iMouseMovedX, iMouseMovedY, listXAxes, listYAxes, false);

                    // For a surface map to update properly with pan.
                    var bCanUpdateMapX = (m_zoomPanOptions.m_panDirection == PanDirection.Both ||
                                          m_zoomPanOptions.m_panDirection == PanDirection.Horizontal);
                    // The map follows the pointer only along the directions PanDirection allows;
                    // Both enables X and Y together.
                    var bCanUpdateMapY = (m_zoomPanOptions.m_panDirection == PanDirection.Both ||
                                          m_zoomPanOptions.m_panDirection == PanDirection.Vertical);

                    if (m_map != null)
                    {
                        m_map.SetMapLocation(iDeviceX, bCanUpdateMapX, iDeviceY, bCanUpdateMapY);
                    }

                    // Update coordinate dependent objects (as a single action).
                    AxesMapPositionUpdate();

                    // Image and object locations and X axis coordinates are updated here only
                    // while m_bPanActive is false.
                    if (!m_bPanActive)
                    {
                        ImageAndObjectsLocationUpdate();
                        XAxesCoordinateUpdate();
                    }

                    if (m_map != null)
                    {
                        // The map hover item is cleared, so map detection on a later move starts
                        // with no previous item.
                        m_map.m_mapItemUnderMouse = null;
                    }

                    return true;
                }

                #endregion
            }

            // Series tests are reached by any move not consumed above. This includes Attached
            // moves no element claimed and pans still below their threshold. Series are tested in
            // the order Get2DSeriesRelatedToMouseEvents returns them.
            var arrSeriesRelated2D = Get2DSeriesRelatedToMouseEvents();

            var seriesUnderMouse = false;
            var uiSeriesUnderMouse = new List<SeriesBaseXY>(arrSeriesRelated2D.Count);

            Band uiBand = null;

            SeriesBaseXY attachSeries = null;
            for (var iSeries = 0; iSeries < arrSeriesRelated2D.Count; iSeries++)
            {
                var serie = arrSeriesRelated2D[iSeries];
                if (serie.m_bVisible == false)
                {
                    continue;
                }

                // The ignored object counts as under the pointer without being tested again,
                // because the short-circuit skips HandleDeviceMoveAction for it.
                if (serie == moveIgnoreObject || (HandleDeviceMoveAction(eventArguments, mouseOver, serie)))
                {
                    seriesUnderMouse = true;

                    //Default selection for mouse wheel actions
                    if (attachSeries == null)
                    {
                        // The first visible series under the pointer becomes attachSeries, and
                        // also becomes the ignored object if none was set earlier.
                        attachSeries = serie;

                        if (moveIgnoreObject == null)
                        {
                            moveIgnoreObject = serie;
                        }
                    }

                    // The first band under the pointer whose outline receives mouse events is kept
                    // apart. A band that is also attachSeries is still left out of the extra list
                    // below.
                    if (uiBand == null && serie is Band && (serie as Band).m_bBandOutlineStyleReceivesMouseEvents)
                    {
                        uiBand = serie as Band;
                        if (moveIgnoreObject == null)
                        {
                            moveIgnoreObject = serie;
                        }
                    }

                    // Other series under the pointer that are not Idle are collected, so they can
                    // be reset or handed to the band handler.
                    if (serie != attachSeries && serie != uiBand && serie.m_state != UserInteractiveObject.InteractionState.Idle)
                    {
                        uiSeriesUnderMouse.Add(serie);
                    }
                }
            }

            if (uiBand != null)
            {
                // A band takes precedence. Its handler receives the extra series, the band,
                // attachSeries and the IdleOver state, and the move is consumed.
                HandleDeviceMoveWithBandInCollection(
                    uiSeriesUnderMouse,
                    uiBand,
                    attachSeries,
                    UserInteractiveObject.InteractionState.IdleOver);
                return true;
            }

            if (attachSeries != null) // They should already be prioritized
            {
                // attachSeries becomes the attached object only when nothing else is attached.
                if (m_userInteraction.m_pntAttachToUserInteractiveObject == null)
                {
                    m_userInteraction.m_pntAttachToUserInteractiveObject = attachSeries;
                }

                foreach (var serie in uiSeriesUnderMouse)
                {
                    // Extra series are reset to Idle, except the one held in m_seriesUnderMouse.
                    if (serie != m_seriesUnderMouse)
                    {
                        ViewBase.SetInteractiveObjectToIdle(serie);
                    }
                }

                // When another object stays attached, attachSeries is forced back to Idle, leaving
                // the attached object as the one with an active state.
                if (attachSeries != m_userInteraction.m_pntAttachToUserInteractiveObject)
                {
                    attachSeries.m_state = UserInteractiveObject.InteractionState.Idle;
                }

                return true;
            }

            if (seriesUnderMouse)
            {
                return true;
            }

            if (m_userInteraction.m_pntAttachToUserInteractiveObject is LineSeriesCursor currentCursor2)
            {
                // Cursors drawn behind are tried here, after the series, with the same rule as the
                // front cursors: the attached cursor alone, or else every cursor in list order.
                if (currentCursor2.m_bVisible &&
                    (currentCursor2 != moveIgnoreObject) &&
                    currentCursor2.m_bBehind &&
                    HandleDeviceMoveAction(eventArguments, mouseOver, currentCursor2))
                {
                    return true;
                }
            }
            else
            {
                var iCount = m_listCursors?.Count ?? 0;

                for (var iCursor = 0; iCursor < iCount; iCursor++)
                {
                    var cursor = m_listCursors[iCursor];
                    if (cursor.m_bVisible &&
                        (cursor != moveIgnoreObject) &&
                        (cursor.m_bBehind) &&
                        HandleDeviceMoveAction(eventArguments, mouseOver, cursor))
                    {
                        return true;
                    }
                }
            }

            for (var iAnnotation = countAnnotations - 1; 0 <= iAnnotation; iAnnotation--)
            {
                var annotation = m_ownerChart.m_listAnnotations[iAnnotation];
                // The last annotation pass takes visible annotations with both m_bBehind and
                // m_bRenderBehindAxes set, so series and behind cursors win over them. Unlike the
                // first two passes, it passes mouseOver through. It runs in every interaction
                // state that reaches here.
                if (annotation.m_bVisible &&
                    (annotation.m_bBehind
                     &&
                     annotation.m_bRenderBehindAxes)
                    && annotation != moveIgnoreObject
                    && HandleDeviceMoveAction(eventArguments, mouseOver, annotation))
                {
                    return true;
                }
            }

            #region Map Detection

            // The hover item is captured before HandleMapDeviceMove can replace it, so the old and
            // new items can be compared.
            var mapHitPrevious = m_map?.m_mapItemUnderMouse;
            var bDoHandled = HandleMapDeviceMove(eventArguments);

            if (m_map != null)
            {
                if (m_map.m_mapItemUnderMouse != null)
                {
                    // Moving from one map item to another sends mouse-out to the old item and
                    // mouse-over to the new one. Both calls use the current
                    // m_iMouseOverMapItemLayer.
                    if (mapHitPrevious != null && mapHitPrevious != m_map.m_mapItemUnderMouse)
                    {
                        m_map.UpdateDataCommandOnMouseOutState(mapHitPrevious,
                            m_map.m_iMouseOverMapItemLayer);
                        m_map.UpdateDataCommandOnMouseOverState(m_map.m_mapItemUnderMouse,
                            m_map.m_iMouseOverMapItemLayer);
                        return bDoHandled;
                    }

                    // Entering an item from empty space sends only mouse-over. Staying on the same
                    // item sends nothing.
                    if (mapHitPrevious == null)
                    {
                        m_map.UpdateDataCommandOnMouseOverState(m_map.m_mapItemUnderMouse,
                            m_map.m_iMouseOverMapItemLayer);
                        return bDoHandled;
                    }
                }
                else if (mapHitPrevious != null)
                {
                    // Leaving every map item sends mouse-out to the previous item.
                    m_map.UpdateDataCommandOnMouseOutState(mapHitPrevious, m_map.m_iMouseOverMapItemLayer);
                }
            }

            // On every map path the method returns the map handler's own result, whatever
            // mouse-over or mouse-out updates were sent.
            return bDoHandled;

            #endregion

            #endregion #End File
        }
    }
}
