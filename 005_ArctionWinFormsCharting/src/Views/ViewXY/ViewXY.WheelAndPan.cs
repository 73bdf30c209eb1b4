/*
 * Handles hover, wheel, click and pan input for an XY view. Mouse moves go to the X axes and set
 * drag cursors. Wheel events pan or zoom single axes, or zoom the whole graph around the cursor.
 * Clicks hit-test map lines and regions. Most handlers return true when something changed that
 * needs a redraw, and store the object they acted on in m_interaction.m_activeObject, which later
 * handlers read. Panning steps m_zoomPanState through PanStarted, Panning and PanFinishing to
 * Completed, with BeginPanning choosing the axes first.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using Arction.RenderingDefinitions;
using Arction.WinForms.Charting.Axes;
using Arction.WinForms.Charting.Maps;
using Arction.WinForms.Charting.Series;
using Arction.WinForms.Charting.SeriesXY;

namespace Arction.WinForms.Charting.Views.ViewXY
{
    public partial class ViewXY : View2D
    {
        #region Internal methods.

        /// <summary>
        /// Passes a mouse event to the X axes and updates the cursor for series or axis dragging.
        /// </summary>
        private bool MouseMove(UserInteractiveDeviceEventArgs eventArguments_, UserInteractiveDeviceEventType eventType_, bool bResetProcessedState)
        {
            // Without the graph device there is no mouse position to test, so the move is ignored
            // and no redraw is requested.
            if (m_diGraph == null)
            {
                return false;
            }
            // bRedrawOrUpdate becomes true when any X axis is in an interaction state. The two
            // drag flags are collected across all axes and decide the cursor after the loop.
            bool bRedrawOrUpdate = false;
            bool bCanDragSeries = false;
            bool bCanDragAxis = false;

            //Axes Drag check.
            //X axes.
            if (m_listXAxes != null)
            {
                // Each axis gets the event unless it is m_axisUserInteractive and idle. An axis
                // already in a non-None state still receives it, even when it is
                // m_axisUserInteractive, so it can carry on with that state.
                foreach (AxisX axis in m_listXAxes)
                {
                    if (m_axisUserInteractive != axis || axis.m_interactionState != UserInteractiveObject.InteractionState.None)
                    {
                        axis.HandleDeviceEvent(eventArguments_, eventType_, InputDeviceType.Mouse, true, bResetProcessedState, false);

                        //Series drag check.
                        if (m_interaction.m_activeObject is SeriesBaseXY)
                        {
                            // While a series is being dragged, passing over a different X axis
                            // that allows drops and reports SeriesDropState.Over allows a series
                            // drop. Every other axis visited during that drag sets bCanDragAxis
                            // instead, so with several axes both flags can be set.
                            SeriesBaseXY currSeries = m_interaction.m_activeObject as SeriesBaseXY;
                            if (currSeries.m_interactionState == UserInteractiveObject.InteractionState.Drag)
                            {
                                //Check, if user is currently dragging this series onto another axis.
                                if (axis.m_bAllowSeriesDragDrop && axis.m_seriesDropState == AxisXYBase.SeriesDropState.Over && axis != currSeries.m_assignedXAxis)
                                {
                                    bCanDragSeries = true;
                                }
                                else
                                {
                                    bCanDragAxis = true;
                                }
                            }
                        }

                        // An axis in any non-None state becomes the active object. This replaces
                        // the dragged series as m_activeObject for the checks after the loop, and
                        // for later axes in the same loop.
                        if (axis.m_interactionState != UserInteractiveObject.InteractionState.None)
                        {
                            m_interaction.m_activeObject = axis;

                            bRedrawOrUpdate = true;

                            // A pending drag action or an axis drag marks every map layer for
                            // reparsing, but only when a map exists.
                            if (axis.m_dragAction != AxisXYBase.AxisDragAction.None || axis.m_interactionState == UserInteractiveObject.InteractionState.Drag)
                            {
                                if (m_map != null)
                                    m_map.m_bReparseData_AllLayers = true;
                            }
                        }
                    }
                }
            }
            // A possible drop wins over the axis-drag cursor even when another axis also set
            // bCanDragAxis, and it always requests a redraw.
            if (bCanDragSeries)
            {
                SetChartCursor(MouseCursors.Hand);
                bRedrawOrUpdate = true;
            }
            else if (bCanDragAxis)
            {
                // The current point is truncated to whole pixels for the IsPositionOver tests.
                Double2 mousePos = m_diGraph.CurrentMousePointDouble;
                int xMouse = (int)mousePos.X;
                int yMouse = (int)mousePos.Y;

                // Constant lines and bands change the cursor only while the pointer is over the
                // graph device. Other active objects in a drag state show the No cursor, except
                // series, which show it only when m_bDisableDragging is set.
                if (m_interaction.m_activeObject is ConstantLine)
                {
                    if (m_diGraph.IsPositionOver(xMouse, yMouse))
                    {
                        SetChartCursor(MouseCursors.HSplit);
                    }
                }
                else if (m_interaction.m_activeObject is Band)
                {
                    if (m_diGraph.IsPositionOver(xMouse, yMouse))
                    {
                        (m_interaction.m_activeObject as Band).SetProperCursor();
                    }
                }
                else
                {
                    UserInteractiveObject uio = m_interaction.m_activeObject as UserInteractiveObject;
                    if (uio != null && uio.m_interactionState == UserInteractiveObject.InteractionState.Drag)
                    {
                        if ((object)uio is SeriesBaseXY)
                        {
                            if (((object)uio as SeriesBaseXY).m_bDisableDragging)
                            {
                                SetChartCursor(MouseCursors.No);
                            }
                        }
                        else
                        {
                            SetChartCursor(MouseCursors.No);
                        }
                    }
                }
            }

            // Cursor changes alone do not count as a change, except for the series-drop case.
            return bRedrawOrUpdate;
        }

        public override bool WheelScrolled(UserInteractiveDeviceEventArgs eventArguments, LightningChart chart)
        {
            // Both the graph and the zoom/pan options are required. Without them the wheel is
            // ignored and false is returned.
            if (m_diGraph == null || m_zoomPanOptions == null)
            {
                return false;
            }

            //Note the current cursor position, so that zoom center can be determined correctly in any case.
            PointInt mousePos = ExtensionsClass.ToPointInt(m_diGraph.km_CurrentMousePositionCoordZoomApplied(eventArguments, false), PointRounding.Round);
            // The zoom-applied, rounded position is stored as the current mouse point, so the
            // per-axis tests and the later ZoomToPoint call all use the same pixel.
            m_diGraph.CurrentMousePointDouble = new Double2(mousePos.X, mousePos.Y);

            // Per-axis wheel actions run first. Pan and Zoom act only on the axis whose coordinate
            // range is under the cursor, and return after the first such axis. PanAll and ZoomAll
            // act on every enabled axis once the cursor is over any axis range of that direction,
            // and then fall through to the whole-graph wheel zoom below.
            if (m_zoomPanOptions.m_mouseWheelAction != AxisWheelAction.None)
            {
                bool bPanning = m_zoomPanOptions.m_mouseWheelAction == AxisWheelAction.Pan;
                bool bZooming = m_zoomPanOptions.m_mouseWheelAction == AxisWheelAction.Zoom;
                bool bOperatePan = m_zoomPanOptions.m_mouseWheelAction == AxisWheelAction.Pan || m_zoomPanOptions.m_mouseWheelAction == AxisWheelAction.PanAll;
                bool bOperateZoom = m_zoomPanOptions.m_mouseWheelAction == AxisWheelAction.Zoom || m_zoomPanOptions.m_mouseWheelAction == AxisWheelAction.ZoomAll;

                int xMouse = mousePos.X;
                int yMouse = mousePos.Y;

                //Scroll direction.
                bool bUp = eventArguments.Delta > 0;


                // This first pass only finds out whether the cursor is over any visible,
                // interactive Y axis. The second pass needs that answer for the PanAll and ZoomAll
                // cases.
                bool bYAxisCoodRange = false;
                foreach (AxisY axis in m_listYAxes)
                    if (axis.m_bVisible && axis.m_bUserInteraction)
                        if (axis.IsPositionOverCoordinateRange(xMouse, yMouse))
                        {
                            bYAxisCoodRange = true;
                            break;
                        }

                foreach (AxisY axis in m_listYAxes)
                {
                    if (axis.m_bVisible && axis.m_bUserInteraction)
                    {

                        //Panning.
                        if (bOperatePan && axis.m_bPanningEnabled)
                        {
                            // With Pan, the first Y axis under the cursor is panned and the method
                            // returns true. With PanAll, every panning-enabled Y axis is panned
                            // and the loop goes on to the X axes.
                            if ((bPanning && axis.IsPositionOverCoordinateRange(xMouse, yMouse)) ||
                                (!bPanning && bYAxisCoodRange))
                            {
                                PanValuesByMouseWheel(bUp, axis);
                                m_interaction.m_activeObject = axis;
                                if (bPanning)
                                {
                                    return true;
                                }
                            }
                            // continue skips the zoom branch for this axis. The wheel action is
                            // either a pan kind or a zoom kind, so both branches never apply at
                            // once.
                            continue;
                        }
                        //Zooming.
                        if (bOperateZoom && axis.m_bZoomingEnabled)
                        {
                            if ((bZooming && axis.IsPositionOverCoordinateRange(xMouse, yMouse)) ||
                                (!bZooming && bYAxisCoodRange))
                            {
                                // A Y axis may cover only a segment of the graph, so its top and
                                // height are fetched. The cursor value is computed within that
                                // segment and passed to the Y overload of ZoomAxisByMouseWheel.
                                float yTopA;
                                float yHeightA;
                                axis.GetGraphSegmentTopAndHeight(out yTopA, out yHeightA);

                                //Calculate cursor coordinate.
                                double coordCursor;
                                coordCursor = axis.CalcMouseCoordinate(yMouse, yTopA, yHeightA);

                                ZoomAxisByMouseWheel(bUp, axis, yMouse, coordCursor, yTopA, yHeightA);

                                m_interaction.m_activeObject = axis;

                                if (bZooming)
                                {
                                    return true;
                                }
                            }
                            // An axis that allows zooming but is not hit under the plain Zoom
                            // action is left unchanged.
                            continue;
                        }
                    }
                }

                // Same pre-pass for the X axes, used by PanAll and ZoomAll.
                bool bXAxisCoodRange = false;
                foreach (AxisX axis in m_listXAxes)
                    if (axis.m_bVisible && axis.m_bUserInteraction)
                        if (axis.IsPositionOverCoordinateRange(xMouse, yMouse))
                        {
                            bXAxisCoodRange = true;
                            break;
                        }

                //Panning.
                foreach (AxisX axis in m_listXAxes)
                {
                    if (axis.m_bVisible && axis.m_bUserInteraction)
                    {
                        if (bOperatePan && axis.m_bPanningEnabled)
                        {
                            if ((bPanning && axis.IsPositionOverCoordinateRange(xMouse, yMouse)) ||
                                (!bPanning && bXAxisCoodRange))
                            {
                                PanValuesByMouseWheel(bUp, axis);
                                m_interaction.m_activeObject = axis;
                                if (bPanning)
                                {
                                    return true;
                                }
                            }
                            continue;
                        }
                        //Zooming.
                        if (bOperateZoom && axis.m_bZoomingEnabled)
                        {
                            if ((bZooming && axis.IsPositionOverCoordinateRange(xMouse, yMouse)) ||
                                (!bZooming && bXAxisCoodRange))
                            {
                                // The X overload gets only the pixel and converts it to an axis
                                // value itself.
                                ZoomAxisByMouseWheel(bUp, axis, xMouse);
                                m_interaction.m_activeObject = axis;

                                if (bZooming)
                                {
                                    return true;
                                }
                            }
                            continue;
                        }
                    }
                }
            }

            // The base handler runs only when no per-axis action returned early. That covers no
            // wheel action, an action that hit no axis, and the PanAll and ZoomAll cases.
            base.WheelScrolled(eventArguments, chart);

            //Parse modifiers.
            KeyModifierMask modifiers = m_diGraph.GetModifierKeys();
            // Shift and Ctrl are read again below, and each counts only when it is enabled in the
            // zoom/pan options.
            ParseModifierKeys(modifiers);

            //Constant aspect ratio?
            bool bConstantAspect = m_zoomPanOptions.m_aspectRatio.m_aspectRatio != AspectRatio.AspectRatioType.NoConstantAspect;
            //Shift key?
            bool bShift = m_zoomPanOptions.m_bShiftEnabled && (m_diGraph.GetModifierKeys() & KeyModifierMask.Shift) != KeyModifierMask.None;
            //Ctrl key?
            bool bCtrl = m_zoomPanOptions.m_bCtrlEnabled && (m_diGraph.GetModifierKeys() & KeyModifierMask.Control) != KeyModifierMask.None;

            // Whole-graph wheel zooming is skipped while a popup is open.
            if (m_zoomPanOptions.m_mouseWheelZooming != WheelZooming.Disabled && m_diGraph.ActivePopup == null)
            {
                if (eventArguments.Delta != 0)
                {
                    // Ctrl alone turns off horizontal zooming and Shift alone turns off vertical
                    // zooming. With both or neither held, the WheelZooming setting stands. For
                    // example, HorizontalAndVertical with only Shift held zooms just the
                    // horizontal axes.
                    bool bZoomHAxes = !bConstantAspect && (m_zoomPanOptions.m_mouseWheelZooming == WheelZooming.Horizontal || m_zoomPanOptions.m_mouseWheelZooming == WheelZooming.HorizontalAndVertical);
                    if (bCtrl && !bShift)
                    {
                        bZoomHAxes = false;
                    }
                    bool bZoomVAxes = !bConstantAspect && (m_zoomPanOptions.m_mouseWheelZooming == WheelZooming.Vertical || m_zoomPanOptions.m_mouseWheelZooming == WheelZooming.HorizontalAndVertical);
                    if (!bCtrl && bShift)
                    {
                        bZoomVAxes = false;
                    }
                    PointInt zoomPos = ExtensionsClass.ToPointInt(m_diGraph.CurrentMousePointDouble, PointRounding.Round);

                    // A constant aspect ratio overrides the setting and the modifier keys, and
                    // zooms both directions.
                    if (bConstantAspect)
                    {
                        bZoomHAxes = true;
                        bZoomVAxes = true;
                    }

                    // If no axis allows zooming, nothing is zoomed here and false is returned.
                    if (IsAnyAxisZoomingEnabled())
                    {
                        if (eventArguments.Delta > 0)
                        {
                            // With m_dZoomFactor 2 and Delta 120, zoomFactor is 1 + 2*120/1000 =
                            // 1.24. A large delta is capped at 8.
                            double zoomFactor = 1 + m_zoomPanOptions.m_dZoomFactor * eventArguments.Delta / 1000;
                            if (zoomFactor > 8)
                                zoomFactor = 8;
                            ZoomToPoint(zoomPos, zoomFactor, bZoomHAxes, bZoomVAxes, false, true);

                            m_zoomPanState = View2D.ZoomPanState.Completed;

                            // The result is qqflf rather than a fixed true.
                            return qqflf;
                        }
                        if (eventArguments.Delta < 0)
                        {
                            // Delta -120 with factor 2 gives 1 - 0.24 = 0.76. Delta -600 would
                            // give -0.2, and the floor of 0.125 keeps the factor positive.
                            double zoomFactor = 1 - m_zoomPanOptions.m_dZoomFactor * (-eventArguments.Delta) / 1000;
                            if (zoomFactor < 0.125)
                                zoomFactor = 0.125;

                            ZoomToPoint(zoomPos, zoomFactor, bZoomHAxes, bZoomVAxes, false, true);
                            m_zoomPanState = View2D.ZoomPanState.Completed;

                            return qqflf;
                        }
                    }
                }
            }

            // Also reached when Delta is zero, or when wheel zooming is disabled.
            return false;
        }

        /// <summary>
        /// Returns true as soon as any X or Y axis has zooming enabled. With no axes, or none
        /// enabled, it returns false.
        /// </summary>
        private bool IsAnyAxisZoomingEnabled()
        {
            foreach (AxisX x in m_listXAxes)
            {
                if (x.m_bZoomingEnabled)
                    return true;
            }
            foreach (AxisY y in m_listYAxes)
            {
                if (y.m_bZoomingEnabled)
                    return true;
            }
            return false;
        }

        /// <summary>
        /// Moves an axis range by one wheel step without changing its width. Wheel up gives
        /// direction -1 and down gives +1, and a reversed axis flips the sign.
        /// </summary>
        private void PanValuesByMouseWheel(bool bUp_, AxisBase axis_)
        {
            int direction = bUp_ ? -1 : 1;
            if (axis_ is AxisXYBase && (axis_ as AxisXYBase).m_bReversed)
            {
                direction = -direction;
            }

            if (axis_.m_scaleType == Views.ViewXY.ScaleType.Linear)
            {
                // On a linear, non-category axis the step is 1% of the range. For 0..100, wheel up
                // gives min 0 - 1 = -1 and max -1 + 100 = 99.
                double focusLength = (axis_.m_dMaximum - axis_.m_dMinimum);

                double oldMinimum = axis_.m_dMinimum;
                double oldMaximum = axis_.m_dMaximum;

                double min;
                double max;

                AxisX axisX = axis_ as AxisX;
                if (axisX != null && axisX.UseCategoryScale())   //use category
                {
                    // On a category X axis the step is 1% of the graph's pixel width, using
                    // integer division that truncates toward zero. Width 800 with margins 50 and
                    // 50 gives -(800-50-50-2)/100 = -6 on wheel up, so the categories at pixels 44
                    // and 744 become the new ends.
                    int iDirC = direction * (m_diGraph.m_iceVisuWi - m_iMarginLeft - m_iMarginRight - 2) / 100;
                    min = axisX.CalcCoordCategory(m_iMarginLeft + iDirC);
                    max = axisX.CalcCoordCategory(m_diGraph.m_iceVisuWi - m_iMarginRight + iDirC);
                }
                else  //not "category axis"
                {
                    min = axis_.m_dMinimum + (double)direction * focusLength / 100;
                    max = min + focusLength;
                }

                // SetInternalMinMaxByUIChange receives the limits captured before SetRange changed
                // them.
                axis_.SetRange(min, max);
                axis_.SetInternalMinMaxByUIChange(oldMinimum, oldMaximum);
            }
            else  //logarithmic
            {
                // On a logarithmic axis both ends are multiplied by the log base raised to plus or
                // minus 2. With base 10, wheel up on 1..1000 gives 0.01..10.
                double logRatio = Math.Pow(axis_.m_dLogBase, direction * 2d);
                double min = axis_.m_dMinimum * logRatio;
                double max = axis_.m_dMaximum * logRatio;

                // If the new minimum falls below m_dZeroLogClamp, only m_dMinimum is set to the
                // clamp and the range is not shifted. An infinite end leaves the axis unchanged.
                if (min < axis_.m_dZeroLogClamp)
                {
                    axis_.m_dMinimum = axis_.m_dZeroLogClamp;
                    return;
                }
                else if (Double.IsInfinity(min) || Double.IsInfinity(max))
                    return;
                else
                {
                    double oldMinimum = axis_.m_dMinimum;
                    double oldMaximum = axis_.m_dMaximum;
                    axis_.SetRange(min, max);
                    axis_.SetInternalMinMaxByUIChange(oldMinimum, oldMaximum);
                }
            }
        }

        /// <summary>
        /// Zooms one X axis around the cursor pixel. Wheel up uses the reciprocal factor, so with
        /// factor 2 a linear range is halved on wheel up and doubled on wheel down.
        /// </summary>
        private void ZoomAxisByMouseWheel(bool bUp_, AxisX axis_, int xMouse_)
        {
            double zoomFactor = m_zoomPanOptions.m_dZoomFactor;
            if (bUp_)
                zoomFactor = 1 / zoomFactor;

            double coordCursor = 0;
            // A NaN value is treated as the cursor being off the graph area, and then the axis is
            // left unchanged.
            axis_.CoordToValue(xMouse_, out coordCursor, true, false);

            if (axis_.m_scaleType == Views.ViewXY.ScaleType.Linear)
            {
                if (!Double.IsNaN(coordCursor))
                {
                    //Cursor is over graph area.

                    double graphKm2X = m_diGraph.m_iceVisuWi - m_iMarginRight - m_iMarginLeft;
                    // ob2An and an2Ob are the pixel distances from the cursor to the left and
                    // right graph edges. Together they add up to graphKm2X.
                    double ob2An = xMouse_ - m_iMarginLeft;
                    double an2Ob = m_diGraph.m_iceVisuWi - m_iMarginRight - xMouse_;

                    //Category -> center the category where cursor is.
                    if (axis_.IsCategoryAxis(0))
                    {
                        // The pixel window is scaled by the factor and split at the cursor in the
                        // same left/right proportion. For example, width 1000, cursor 250 px in
                        // and factor 0.5 give pixels cursor-125 and cursor+375.
                        double pxClampLength = graphKm2X * zoomFactor;
                        // The left side uses ob2An and the right side uses an2Ob, so the cursor
                        // keeps its relative place in this pixel window. The new range is then
                        // built from the category values at those pixels.
                        int pxClampMin = (int)((double)xMouse_ - ((double)pxClampLength * ob2An / graphKm2X));
                        int pxClampMax = (int)((double)xMouse_ + ((double)pxClampLength * an2Ob / graphKm2X));
                        double enWeCursor;
                        axis_.CoordToValue(pxClampMin, out enWeCursor, true, false);
                        double enEsCursor;
                        axis_.CoordToValue(pxClampMax, out enEsCursor, true, false);
                        // The range is set only when both window edges map to values. The smaller
                        // value is always passed first.
                        if ((!Double.IsNaN(enWeCursor) && !Double.IsNaN(enEsCursor)))
                        {
                            if (enWeCursor < enEsCursor)
                                axis_.SetRange(enWeCursor, enEsCursor);
                            else
                                axis_.SetRange(enEsCursor, enWeCursor);
                        }
                    }
                    //Not category -> keep the coordinate under the cursor in place.
                    else
                    {
                        // With range 0..100 across 1000 px, the cursor 250 px from the left at
                        // value 25, and factor 0.5: the width becomes 50 and the range 25 -
                        // 50*0.25 = 12.5 to 25 + 50*0.75 = 62.5, so 25 stays a quarter from the
                        // left. A reversed axis swaps the two distances.
                        double focusLength = (axis_.m_dMaximum - axis_.m_dMinimum) * zoomFactor;
                        if (!axis_.m_bReversed)
                            axis_.SetRange(coordCursor - focusLength * ob2An / graphKm2X, coordCursor + focusLength * an2Ob / graphKm2X);
                        else
                            axis_.SetRange(coordCursor - focusLength * an2Ob / graphKm2X, coordCursor + focusLength * ob2An / graphKm2X);
                    }
                }
            }
            else  //logarithmic
            {
                if (!Double.IsNaN(coordCursor))
                {
                    // The pixel distances to each edge are scaled by the factor and read back as
                    // values, so the values at the scaled window's edges become the logarithmic
                    // range.
                    int ob2An = xMouse_ - m_iMarginLeft;
                    int an2Ob = m_diGraph.m_iceVisuWi - m_iMarginRight - xMouse_;
                    double pxMinCustom_Total = zoomFactor * ob2An;
                    double pxMaxCustom_Total = zoomFactor * an2Ob;
                    double coordCursorLogMin;
                    axis_.CoordToValue(xMouse_ - (int)pxMinCustom_Total, out coordCursorLogMin, false, false);
                    double coordCursorLogMax;
                    axis_.CoordToValue(xMouse_ + (int)pxMaxCustom_Total, out coordCursorLogMax, false, false);

                    // A reversed axis passes the two values in swapped order.
                    if (!axis_.m_bReversed)
                        axis_.SetRange(coordCursorLogMin, coordCursorLogMax);
                    else
                        axis_.SetRange(coordCursorLogMax, coordCursorLogMin);
                }
            }
        }

        /// <summary>
        /// Uses the segment top and height and the cursor value computed by the caller, so every
        /// value is read within this axis's own segment.
        /// </summary>
        private void ZoomAxisByMouseWheel(bool bUp_, AxisY axis_, float yMouse_, double coordCursor_, float yTop_, float yHeight_)
        {
            double zoomFactor = m_zoomPanOptions.m_dZoomFactor;
            if (bUp_)
                zoomFactor = 1 / zoomFactor;

            // an2ObPx is the distance from the segment top down to the cursor. ob2AnPx is the
            // distance from the cursor to the segment bottom.
            double an2ObPx = yMouse_ - yTop_;
            double ob2AnPx = yTop_ + yHeight_ - yMouse_;

            if (axis_.m_scaleType == Views.ViewXY.ScaleType.Linear)
            {
                // Y values grow upward, so the lower end uses the distance to the bottom. With
                // height 400, the cursor 100 px below the top at value 75 on 0..100, and factor
                // 0.5, the range becomes 75 - 50*300/400 = 37.5 to 75 + 50*100/400 = 87.5.
                double focusLength = (axis_.m_dMaximum - axis_.m_dMinimum) * zoomFactor;

                //Keep the coordinate under the cursor in place.
                if (!axis_.m_bReversed)
                    axis_.SetRange(coordCursor_ - focusLength * ob2AnPx / yHeight_, coordCursor_ + focusLength * an2ObPx / yHeight_);
                else
                    axis_.SetRange(coordCursor_ - focusLength * an2ObPx / yHeight_, coordCursor_ + focusLength * ob2AnPx / yHeight_);
            }
            else  //Logarithmic
            {
                // coordMin is read at the pixel above the cursor and coordMax at the pixel below
                // it. A non-reversed axis therefore passes coordMax first.
                double pxMinCustom_Total = zoomFactor * an2ObPx;
                double pxMaxCustom_Total = zoomFactor * ob2AnPx;
                double coordMin = axis_.CalcMouseCoordinate((float)(yMouse_ - pxMinCustom_Total), yTop_, yHeight_);
                double coordMax = axis_.CalcMouseCoordinate((float)(yMouse_ + pxMaxCustom_Total), yTop_, yHeight_);

                if (!axis_.m_bReversed)
                    axis_.SetRange(coordMax, coordMin);
                else
                    axis_.SetRange(coordMin, coordMax);
            }
        }

        private bool MouseClick(UserInteractiveDeviceEventArgs eventArguments_)
        {
            // Both the graph and a map are needed for map hit-testing.
            if (m_diGraph == null || m_map == null)
            {
                return false;
            }

            // The previous hovered item is kept so a change can be detected at the end. The field
            // is cleared so that a miss leaves no hovered item.
            MapItem prevMapItem = m_map.m_miMouseOver;
            m_map.m_miMouseOver = null;

            Double2 dMouse = m_diGraph.CurrentMousePointDouble;
            // The current point is truncated to whole pixels, then used as floats for the hit
            // tests.
            int xMouse = (int)dMouse.X;
            int yMouse = (int)dMouse.Y;

            // When map mouse interaction is off, m_miMouseOver stays cleared and false is
            // returned.
            if (!m_map.m_bMouseInteraction)
                return false;

            // A point outside the graph margins is not hit-tested and false is returned.
            if (xMouse < m_iMarginLeft || xMouse > m_diGraph.m_iceVisuWi - m_iMarginRight ||
                yMouse < m_iMarginTop || yMouse > m_diGraph.m_iceVisuHe - m_iMarginBottom)
            {
                return false;
            }
            //Check if there's a map item under the mouse.
            if (m_map.m_mapType != Map.MapType.NoMap && qqflu != null)
            {
                float xMouseF = xMouse;
                float yMouseF = yMouse;

                // Layer i is looked up in both qqflu and qqflv, and a layer with neither is
                // skipped. In each layer, line items are tested before non-line items, and the
                // first hit ends the search.
                for (int i = 0; i < qqflu.Length; i++)
                {
                    if (qqflu[i] == null && qqflv[i] == null)
                        continue;

                    //Line layers.
                    if (qqflv[i] != null)
                    {
                        int linesCount = qqflv[i].Length;
                        for (int j = 0; j < linesCount; j++)
                        {
                            if (qqflv[i][j] != null)
                            {
                                Line line = qqflv[i][j];
                                // A line without draw data cannot be hit.
                                if (line.m_drawDatas == null)
                                    continue;
                                int ddCount = line.m_drawDatas.Length;
                                for (int k = 0; k < ddCount; k++)
                                {
                                    // A hit counts only if layer i also has an entry in
                                    // m_mapLayers. That entry supplies the layer type and options
                                    // below.
                                    if (m_diGraph.m_rd.IsMouseOverDrawData(line.m_drawDatas[k], xMouseF, yMouseF) &&
                                        m_map.m_mapLayers[i] != null)
                                    {
                                        m_map.m_miMouseOver = line;
                                        m_map.m_iMouseOverMapItemLayer = i;
                                        m_map.m_lMouseOverLayer = m_map.m_mapLayers[i];
                                        //Do mouse over events.
                                        bool bFillVisible = false;
                                        // The hover highlight's fill and line visibility follow
                                        // the options for the layer type. Rivers and roads get
                                        // only a line, shown unless their draw style is None.
                                        bool bLineVisible = false;
                                        switch (m_map.m_lMouseOverLayer.m_layerType)
                                        {
                                            case MapLayer.LayerType.Lake:
                                                bFillVisible = m_map.m_lakeOptions.m_bFillVisible;
                                                bLineVisible = m_map.m_lakeOptions.m_bShowLine;
                                                break;

                                            case MapLayer.LayerType.Land:
                                                bFillVisible = m_map.m_landOptions.m_bFillVisible;
                                                bLineVisible = m_map.m_landOptions.m_bShowLine;
                                                break;

                                            case MapLayer.LayerType.River:
                                                bLineVisible = (m_map.m_lMouseOverLayer as LineLayer).m_lineDrawStyle != Map.DrawStyle.None;
                                                break;

                                            case MapLayer.LayerType.Road:
                                                bLineVisible = (m_map.m_lMouseOverLayer as LineLayer).m_lineDrawStyle != Map.DrawStyle.None;
                                                break;

                                            case MapLayer.LayerType.Other:
                                                bFillVisible = m_map.m_otherOptions.m_bFillVisible;
                                                bLineVisible = m_map.m_otherOptions.m_bShowLine;
                                                break;

                                            default:
                                                break;
                                        }
                                        // An Individual line draw style turns the hover line on,
                                        // whatever the options say.
                                        if (m_map.m_lMouseOverLayer is RegionLayer)
                                        {
                                            if ((m_map.m_lMouseOverLayer as RegionLayer).m_lineDrawStyle ==
                                                Map.DrawStyle.Individual)
                                            {
                                                bLineVisible = true;
                                            }
                                        }
                                        else if ((m_map.m_lMouseOverLayer is LineLayer) &&
                                            (m_map.m_lMouseOverLayer as LineLayer).m_lineDrawStyle ==
                                            Map.DrawStyle.Individual)
                                        {
                                            bLineVisible = true;
                                        }
                                        //Enable(disable) mouse over items when fill(line) visible.
                                        m_map.m_bFillVisible_MouseOver = bFillVisible;
                                        m_map.m_bLineVisible_MouseOver = bLineVisible;

                                        // The hovered line becomes the active object, and true
                                        // requests a redraw.
                                        m_interaction.m_activeObject = line;

                                        return true;
                                    }
                                }
                            }
                        }
                    }

                    //Non-line layers.
                    if (qqflu[i] != null)
                    {
                        int itemsCount = qqflu[i].Length;
                        for (int j = 0; j < itemsCount; j++)
                        {
                            // Items that are not Region objects are skipped.
                            Region region = qqflu[i][j] as Region;
                            if (region == null)
                                continue;

                            // The exact draw-data test runs only when the point is inside both the
                            // region's overall extent and one of its bounding boxes.
                            if ((region.DrawMinX <= xMouseF && xMouseF <= region.DrawMaxX &&
                                region.DrawMinY <= yMouseF && yMouseF <= region.DrawMaxY))
                            {
                                if (region.m_boundingBoxes == null)
                                    continue;
                                int bboxesCount = region.m_boundingBoxes.Length;
                                for (int k = 0; k < bboxesCount; k++)
                                {
                                    RectangleRD bbox = region.m_boundingBoxes[k];
                                    if (bbox.Left <= xMouseF && xMouseF <= bbox.Right &&
                                        bbox.Top <= yMouseF && yMouseF <= bbox.Bottom &&
                                        m_diGraph.m_rd.IsMouseOverDrawData(region.m_drawData, xMouseF, yMouseF) &&
                                        m_map.m_mapLayers[i] != null)
                                    {
                                        m_map.m_miMouseOver = region;
                                        m_map.m_iMouseOverMapItemLayer = i;
                                        m_map.m_lMouseOverLayer = m_map.m_mapLayers[i];
                                        //Do mouse over events.
                                        bool bFillVisible = false;
                                        bool bLineVisible = false;
                                        // Unlike the line branch, River and Road fall to default
                                        // here. Both flags stay false unless the Individual draw
                                        // style turns the line on.
                                        switch (m_map.m_lMouseOverLayer.m_layerType)
                                        {
                                            case MapLayer.LayerType.Lake:
                                                bFillVisible = m_map.m_lakeOptions.m_bFillVisible;
                                                bLineVisible = m_map.m_lakeOptions.m_bShowLine;
                                                break;

                                            case MapLayer.LayerType.Land:
                                                bFillVisible = m_map.m_landOptions.m_bFillVisible;
                                                bLineVisible = m_map.m_landOptions.m_bShowLine;
                                                break;

                                            case MapLayer.LayerType.Other:
                                                bFillVisible = m_map.m_otherOptions.m_bFillVisible;
                                                bLineVisible = m_map.m_otherOptions.m_bShowLine;
                                                break;

                                            default:
                                                break;
                                        }
                                        if (m_map.m_lMouseOverLayer is RegionLayer)
                                        {
                                            if ((m_map.m_lMouseOverLayer as RegionLayer).m_lineDrawStyle ==
                                                Map.DrawStyle.Individual)
                                            {
                                                bLineVisible = true;
                                            }
                                        }
                                        else if ((m_map.m_lMouseOverLayer is LineLayer) &&
                                            (m_map.m_lMouseOverLayer as LineLayer).m_lineDrawStyle ==
                                            Map.DrawStyle.Individual)
                                        {
                                            bLineVisible = true;
                                        }
                                        //Enable(disable) mouse over items when fill(line) visible.
                                        m_map.m_bFillVisible_MouseOver = bFillVisible;
                                        m_map.m_bLineVisible_MouseOver = bLineVisible;

                                        m_interaction.m_activeObject = region;

                                        return true;

                                    }
                                }
                            }
                        }
                    }
                }
            }

            // Reaching here means nothing was hit, so m_miMouseOver is null. If something was
            // hovered before, the active object is cleared and true requests a redraw to remove
            // the highlight.
            if (prevMapItem != m_map.m_miMouseOver)
            {
                m_interaction.m_activeObject = m_map.m_miMouseOver;
                return true;
            }
            return false;

        }

        internal override bool IsZoomPanActive()
        {
            // Any state other than None counts as active, Completed included.
            return m_zoomPanState != View2D.ZoomPanState.None;
        }

        #endregion

        #region Pan

        /// <summary>
        /// Pan the view.
        /// </summary>
        /// <param name="deltaX">Movement in pixels on the horizontal axis.</param>
        /// <param name="deltaY">Movement in pixels on the vertical axis.</param>
        [Description("Pan the view.")]
        public void Pan(int deltaX, int deltaY)
        {
            // A zero move returns without touching m_zoomPanState.
            if (deltaX == 0 && deltaY == 0)
            {
                return;
            }

            // BeginPanning fills these lists, and they are passed on to doPan and to the change
            // events.
            List<AxisX> xAxesToBePanned = new List<AxisX>(1);
            List<AxisY> yAxesToBePanned = new List<AxisY>(1);

            // Called without a pre-drag snapshot, so only the axis lists are filled.
            BeginPanning(xAxesToBePanned, yAxesToBePanned);

            // The state is PanStarted during PreparePanning and Panning while doPan and
            // DoZoomOrPanAfterMouseUp run.
            m_zoomPanState = View2D.ZoomPanState.PanStarted;

            PreparePanning();

            m_zoomPanState = View2D.ZoomPanState.Panning;

            // The last argument is false here and true for touch panning.
            doPan(deltaX, deltaY, xAxesToBePanned, yAxesToBePanned, false);

            DoZoomOrPanAfterMouseUp();

            // Axis change events and a new drawing path happen only when qqflg is false. The
            // handlers get copies of the axis lists, and the state ends as Completed either way.
            if (!qqflg)
            {
                CallAxisChangeEvent(new List<AxisX>(xAxesToBePanned), new List<AxisY>(yAxesToBePanned));

                m_zoomPanState = View2D.ZoomPanState.PanFinishing;
                //Create drawing path.
                CreateDrawingPath();
            }

            m_zoomPanState = View2D.ZoomPanState.Completed;
        }

        /// <summary>
        /// Pan the view by touch.
        /// </summary>
        [Description("Pan the view by touch.")]
        internal void DoPanWithTouch(int originalPointX_, int originalPointY_, int deltaX, int deltaY, bool bDoZoomOrPanAfterMouseUp, List<AxisX> xAxesToBePanned, List<AxisY> yAxesToBePanned)
        {
            // A zero move returns without touching m_zoomPanState.
            if (deltaX == 0 && deltaY == 0)
            {
                return;
            }

            // The touch origin is divided by m_diGraph.m_Scale before the graph-area test. A touch
            // that starts outside the graph area does not pan.
            if (!this.IsPositionOverGraphArea((int)(originalPointX_ / m_diGraph.m_Scale), (int)(originalPointY_ / m_diGraph.m_Scale)))
                return;

            // BeginPanning and PreparePanning are not called here, so the caller must supply the
            // axis lists. PanStarted is replaced by Panning at once.
            m_zoomPanState = View2D.ZoomPanState.PanStarted;

            m_zoomPanState = View2D.ZoomPanState.Panning;

            // Passes true, unlike Pan, which passes false.
            doPan(deltaX, deltaY, xAxesToBePanned, yAxesToBePanned, true);

            DoZoomOrPanAfterMouseUp();

            // Same ending as Pan: events and drawing path only when qqflg is false, then
            // Completed.
            if (!qqflg)
            {
                CallAxisChangeEvent(new List<AxisX>(xAxesToBePanned), new List<AxisY>(yAxesToBePanned));

                m_zoomPanState = View2D.ZoomPanState.PanFinishing;
                //Create drawing path.
                CreateDrawingPath();
            }

            m_zoomPanState = View2D.ZoomPanState.Completed;
        }

        /// <summary>
        /// Fills the two lists with the axes a pan should move. With bTakePanningSettingFromPreDrag
        /// set, it also records the pan start position and each axis's current limits for use
        /// during the drag.
        /// </summary>
        internal void BeginPanning(List<AxisX> xAxesToBePanned_, List<AxisY> yAxesToBePanned_, bool bTakePanningSettingFromPreDrag = false, int axisValuePositionOldMouseX = 0, int axisValuePositionOldMouseY = 0)
        {
            if (bTakePanningSettingFromPreDrag)
            {
                StorePanStartPosition(axisValuePositionOldMouseX, axisValuePositionOldMouseY, bTakePanningSettingFromPreDrag);
            }

            // When qqfkr or qqfkq is set, only those axes are added, and m_bPanningEnabled is not
            // checked for them. Otherwise every axis with panning enabled is added.
            if (qqfkr != null || qqfkq != null)
            {
                if (qqfkr != null)
                {
                    if (bTakePanningSettingFromPreDrag)
                    {
                        // The snapshot holds the current limits. The old mouse X and Y go into
                        // m_iAccess_MarginLeft and m_iAccess_MarginRight.
                        qqfkr.m_dAccess_PreDragMax = qqfkr.m_dMaximum;
                        qqfkr.m_dAccess_PreDragMin = qqfkr.m_dMinimum;
                        qqfkr.m_iAccess_MarginLeft = axisValuePositionOldMouseX;
                        qqfkr.m_iAccess_MarginRight = axisValuePositionOldMouseY;
                    }

                    xAxesToBePanned_.Add(qqfkr);
                }

                if (qqfkq != null)
                {
                    if (bTakePanningSettingFromPreDrag)
                    {
                        qqfkq.m_dAccess_PreDragMax = qqfkq.m_dMaximum;
                        qqfkq.m_dAccess_PreDragMin = qqfkq.m_dMinimum;
                        qqfkq.m_iAccess_MarginLeft = axisValuePositionOldMouseX;
                        qqfkq.m_iAccess_MarginRight = axisValuePositionOldMouseY;
                    }

                    yAxesToBePanned_.Add(qqfkq);
                }
            }
            else
            {
                foreach (AxisX x in m_listXAxes)
                {
                    if (bTakePanningSettingFromPreDrag)
                    {
                        // In the all-axes case the snapshot also fills the Ammended copies. It is
                        // taken for every axis, including those not added because panning is
                        // disabled.
                        x.m_dAccess_PreDragMax = x.m_dMaximum;
                        x.m_dAccess_PreDragMin = x.m_dMinimum;
                        x.m_dAccess_PreDragMaxAmmended = x.m_dMaximum;
                        x.m_dAccess_PreDragMinAmmended = x.m_dMinimum;
                        x.m_iAccess_MarginLeft = axisValuePositionOldMouseX;
                        x.m_iAccess_MarginRight = axisValuePositionOldMouseY;
                    }

                    // Only panning-enabled X axes are returned to the caller.
                    if (x.m_bPanningEnabled)
                    {
                        xAxesToBePanned_.Add(x);
                    }
                }

                foreach (AxisY y in m_listYAxes)
                {
                    if (bTakePanningSettingFromPreDrag)
                    {
                        y.m_dAccess_PreDragMax = y.m_dMaximum;
                        y.m_dAccess_PreDragMin = y.m_dMinimum;
                        y.m_dAccess_PreDragMaxAmmended = y.m_dMaximum;
                        y.m_dAccess_PreDragMinAmmended = y.m_dMinimum;
                        y.m_iAccess_MarginLeft = axisValuePositionOldMouseX;
                        y.m_iAccess_MarginRight = axisValuePositionOldMouseY;
                    }

                    // Only panning-enabled Y axes are returned to the caller.
                    if (y.m_bPanningEnabled)
                    {
                        yAxesToBePanned_.Add(y);
                    }
                }
            }
        }
        #endregion
    }
}
