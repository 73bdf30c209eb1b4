/*
 * Computes the pixel rectangle for a rectangle zoom on the XY view, plus a few related pan and
 * drag helpers. InternalCalculateRectangleZoomHelperValues captures the start point and start axes
 * into qqfkz once per drag. It then picks a start order for the zoom mode and sizes the rectangle.
 * Origin-centred modes go through GetXAxisRectangleZoom and GetYAxisRectangleZoom, and clamping to
 * the Y segment or graph area goes through InternalCoerceYMinMax. The result is written back into
 * qqfkz. CalculateMinMaxCoordinatesFromUserInteractiveDeviceLocation derives a similar box from
 * start and stop device coordinates, using the about-origin helpers and the axis pickers
 * InternalGetProperXAxis and InternalGetProperYAxis. The other methods clamp pan coordinates to
 * the margins, return series to idle after legend-box drags, and route device events to the Y axes
 * while choosing the cursor.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Arction.RenderingEngine;
using Arction.RenderingDefinitions;
using Arction.Licensing;
using System.Drawing.Design;
using System.Xml.Serialization;

using Arction.WinForms.Charting.Legending;
using Arction.WinForms.Charting.Markers;
using Arction.WinForms.Charting.Annotations;
using Arction.WinForms.Charting.Axes;
using Arction.WinForms.Charting.UserInteractiveTrigger;
using Arction.WinForms.Charting.Primitives;
using Arction.WinForms.Charting.Views;
using Arction.WinForms.Charting.SeriesXY;
using System.ComponentModel.Design.Serialization;
using Arction.WinForms.Charting.TypeConverters;
using Arction.WinForms.Charting.RenderModes;
using Arction.WinForms.Charting.Maps;
using Arction.WinForms.Charting.Primitives.Shapes;
using Arction.WinForms.Charting.Views.ViewXY;
using Arction.WinForms.Charting.LightningChartUltimate;
using Arction.WinForms.Charting.Views;
using Arction.WinForms.Charting.Animations;

namespace Arction.WinForms.Charting.Views.ViewXY
{
    /// <summary>
    /// XY graph view. Allows super-fast data visualization in XY graph.
    /// </summary>
    public partial class ViewXY : View2D
    {
        #region internal methods

        /// <summary>
        /// All state lives in qqfkz. The start point and start axes are stored only while
        /// m_bRectangleLocationsCalculated is false, and later calls in the same drag reuse them.
        /// The final box goes into qqfkz.m_iXMin/m_iXMax/m_iYMin/m_iYMax. On any early return,
        /// those fields keep the plain min/max of the start and current points stored partway
        /// through.
        /// </summary>
        void InternalCalculateRectangleZoomHelperValues(int rectangleStartX, int rectangleStartY, int rectangleCurrentX, int rectangleCurrentY)
        {
            // These defaults apply when m_zoomPanOptions is null: both directions, no aspect
            // ratio, and no limiting to the graph area.
            Arction.WinForms.Charting.Views.ViewXY.RectangleZoomMode zoomMode = RectangleZoomMode.HorizontalAndVertical;
            ViewAspectRatio aspectRatioMode = ViewAspectRatio.Off;
            bool bLimitInsideGraph = false;

            if (m_zoomPanOptions != null)
            {
                zoomMode = m_zoomPanOptions.m_rectangleZoomMode;
                // The aspect ratio object is optional; without it the aspect mode stays Off even
                // when the zoom options exist.
                if (m_zoomPanOptions.m_aspectRatio != null)
                {
                    aspectRatioMode = m_zoomPanOptions.m_aspectRatio.m_aspectRatio;
                }
                bLimitInsideGraph = m_zoomPanOptions.m_bRectangleZoomLimitInsideGraph;
            }

            // The start axes are captured only when both axis lists exist. LoadDefaultValues runs
            // before the flag is set, so values from a previous drag are reset exactly once.
            if ((m_listXAxes != null) && (m_listYAxes != null) && (qqfkz.m_bRectangleLocationsCalculated == false))
            {
                qqfkz.LoadDefaultValues();
                qqfkz.m_bRectangleLocationsCalculated = true;

                //Find rectangle start Y axis
                Arction.WinForms.Charting.Axes.AxisY rectangleStartYAxis = null;
                // This takes the first zoom-enabled Y axis. In Layered layout it stops at that
                // axis. In other layouts it keeps an axis only if its graph segment contains
                // rectangleCurrentY (the current point, not the start). Example: with segments
                // 0..100 and 100..200 and a current Y of 150, the first axis is rejected and the
                // second is kept. A Y of exactly 100 goes to the first axis because it is tested
                // first.
                for (int iAxisIndex = 0; iAxisIndex < m_listYAxes.Count; iAxisIndex++)
                {
                    if (m_listYAxes[iAxisIndex].m_bZoomingEnabled == true)
                    {
                        rectangleStartYAxis = m_listYAxes[iAxisIndex];
                        if ((m_axisLayout != null) && (m_axisLayout.m_YAxesLayout == Arction.WinForms.Charting.Views.ViewXY.YAxesLayout.Layered))
                        {
                            //Set only the first Y axis
                            break;
                        }
                        else
                        {
                            //Set only the Y axis that the mouse is over
                            float yAxisBoxTop;
                            float yAxisBoxHeight;
                            rectangleStartYAxis.GetGraphSegmentTopAndHeight(out yAxisBoxTop, out yAxisBoxHeight);

                            if ((yAxisBoxTop <= rectangleCurrentY) && (rectangleCurrentY <= (yAxisBoxTop + yAxisBoxHeight)))
                            {
                                break;
                            }
                            else
                            {
                                // Resetting to null here means that if no segment contains the
                                // point, the loop ends with no start Y axis rather than the last
                                // one tried.
                                rectangleStartYAxis = null;
                            }
                        }
                    }
                }

                // The X axis is chosen independently of the pointer: the first zoom-enabled
                // visible X axis, or else the first zoom-enabled hidden one.
                Arction.WinForms.Charting.Axes.AxisX xAxis = InternalGetProperXAxis();
                qqfkz.m_rectangleStart.X = rectangleStartX;
                qqfkz.m_rectangleStart.Y = rectangleStartY;
                qqfkz.m_rectangleStartXAxis = xAxis;
                qqfkz.m_rectangleStartYAxis = rectangleStartYAxis;
            }

            //First calculate effective positions
            qqfkz.DevicePerAxisStartStopOrder();

            //Then limit or resize rectangle
            if ((zoomMode == RectangleZoomMode.AboutXYZoomOrigin) && (qqfkz.m_rectangleStartXAxis != null))
            {
                // A drag of zero size gets the Normal order whichever side of the origin it lies
                // on.
                if ((rectangleStartX == rectangleCurrentX) && (rectangleStartY == rectangleCurrentY))
                {
                    qqfkz.m_rectangleStartOrder = RectangleStartOrder.Normal;
                }
                else
                {
                    Arction.WinForms.Charting.Axes.AxisX xAxis = qqfkz.m_rectangleStartXAxis;
                    // The X zoom origin is converted to a pixel so the start and current points
                    // can be compared against it.
                    float xZoomOriginPos = xAxis.ValueToCoordInternal(xAxis.m_dZoomOrigin, false, null);

                    bool bStartBeforeOrigin = (qqfkz.m_rectangleStart.X < xZoomOriginPos) ? true : false;
                    // m_rectangleCurrent still holds the point stored by the previous call,
                    // because this call updates it further down.
                    bool bCurrentBeforeOrigin = (qqfkz.m_rectangleCurrent.X < xZoomOriginPos) ? true : false;
                    // XOR of the two sides: with the origin at pixel 80, a start at 40 and a
                    // current point at 120 give true ^ false, so the order is Swap. If both points
                    // lie left of the origin, the order is Same.
                    qqfkz.m_rectangleStartOrder = (bStartBeforeOrigin ^ bCurrentBeforeOrigin) ? RectangleStartOrder.Swap : RectangleStartOrder.Same;
                }
            }
            else if (zoomMode == RectangleZoomMode.Vertical)
            {
                // In vertical mode the order follows the Y drag direction: Same when dragging down
                // the screen, Swap when dragging up, Normal when the Y values are equal.
                if (rectangleStartY < rectangleCurrentY)
                {
                    qqfkz.m_rectangleStartOrder = RectangleStartOrder.Same;
                }
                else if (rectangleCurrentY < rectangleStartY)
                {
                    qqfkz.m_rectangleStartOrder = RectangleStartOrder.Swap;
                }
                else
                {
                    qqfkz.m_rectangleStartOrder = RectangleStartOrder.Normal;
                }

            }
            else if (zoomMode == RectangleZoomMode.AboutYAxisZoomOrigin)
            {
                if ((rectangleStartX == rectangleCurrentX) && (rectangleStartY == rectangleCurrentY))
                {
                    qqfkz.m_rectangleStartOrder = RectangleStartOrder.Normal;
                }
                else
                {
                    // If there is no start Y axis, the start Y stands in for the origin pixel.
                    int Y = rectangleStartY;
                    Arction.WinForms.Charting.Axes.AxisY yAxis = qqfkz.m_rectangleStartYAxis;
                    if (yAxis != null)
                    {
                        Y = (int) yAxis.ValueToCoordInternal(yAxis.m_dZoomOrigin);
                    }

                    // Swap is chosen only when the drag goes leftwards and the current point is
                    // below the origin pixel (larger screen Y); every other non-zero drag gives
                    // Same.
                    qqfkz.m_rectangleStartOrder = ((rectangleCurrentX < rectangleStartX) && (Y < rectangleCurrentY)) ? RectangleStartOrder.Swap : RectangleStartOrder.Same;
                }
            }
            else
            {
                // Every remaining mode orders by the X drag direction, in the same way vertical
                // mode uses Y.
                if (rectangleStartX < rectangleCurrentX)
                {
                    qqfkz.m_rectangleStartOrder = RectangleStartOrder.Same;
                }
                else if (rectangleCurrentX < rectangleStartX)
                {
                    qqfkz.m_rectangleStartOrder = RectangleStartOrder.Swap;
                }
                else
                {
                    qqfkz.m_rectangleStartOrder = RectangleStartOrder.Normal;
                }
            }

            //Calculate rectangle
            ChartTools.InclusiveMinMax(rectangleStartX, rectangleCurrentX, out qqfkz.m_iXMin, out qqfkz.m_iXMax);
            // Storing the plain min/max before validation means an early return still leaves a
            // consistent, unadjusted box in qqfkz.
            ChartTools.InclusiveMinMax(rectangleStartY, rectangleCurrentY, out qqfkz.m_iYMin, out qqfkz.m_iYMax);
            // The local copies are adjusted per mode and written back only on the success path at
            // the end.
            int xMin = qqfkz.m_iXMin;
            int xMax = qqfkz.m_iXMax;
            int yMin = qqfkz.m_iYMin;
            int yMax = qqfkz.m_iYMax;
            qqfkz.m_rectangleCurrent.X = rectangleCurrentX;
            qqfkz.m_rectangleCurrent.Y = rectangleCurrentY;

            // Every failure path calls InternalRectangleZoomNotAvailable and returns, which skips
            // the final write-back.
            Action handlerGetZoomingAxesLimits = new Action(InternalRectangleZoomNotAvailable);

            // Each mode needs specific axes: the two-direction and origin modes need both X and Y
            // start axes, Horizontal needs only X, and Vertical needs only Y. An unknown mode is
            // treated as not zoomable.
            switch (zoomMode)
            {
                case RectangleZoomMode.HorizontalAndVertical:
                case RectangleZoomMode.AboutXAxisZoomOrigin:
                case RectangleZoomMode.AboutYAxisZoomOrigin:
                case RectangleZoomMode.AboutXYZoomOrigin:
                    if ((qqfkz.m_rectangleStartXAxis == null) || (qqfkz.m_rectangleStartYAxis == null))
                    {
                        //If X or Y values not available no zooming is possible
                        handlerGetZoomingAxesLimits();
                        return;
                    }
                    break;
                case RectangleZoomMode.Horizontal:
                    if (qqfkz.m_rectangleStartXAxis == null)
                    {
                        //If X values not available no zooming is possible
                        handlerGetZoomingAxesLimits();
                        return;
                    }
                    break;
                case RectangleZoomMode.Vertical:
                    if (qqfkz.m_rectangleStartYAxis == null)
                    {
                        //If Y values not available no zooming is possible
                        handlerGetZoomingAxesLimits();
                        return;
                    }
                    break;
                default:
                    handlerGetZoomingAxesLimits();
                    return;
            }

            // Without an aspect ratio, each mode shapes the box independently. With one, the box
            // is reshaped through axis values further down.
            if (aspectRatioMode == ViewAspectRatio.Off)
            {
                if (zoomMode == RectangleZoomMode.AboutXYZoomOrigin)
                {
                    // About both origins, each span mirrors the current point around that axis's
                    // zoom origin, so the start point does not affect the size.
                    if (!GetXAxisRectangleZoom(rectangleCurrentX, bLimitInsideGraph, out xMin, out xMax))
                    {
                        handlerGetZoomingAxesLimits();
                        return;
                    }
                    if (!GetYAxisRectangleZoom(rectangleCurrentY, bLimitInsideGraph, out yMin, out yMax))
                    {
                        handlerGetZoomingAxesLimits();
                        return;
                    }
                }
                else if (zoomMode == RectangleZoomMode.AboutXAxisZoomOrigin)
                {
                    // The X span mirrors around the X origin while the Y span keeps the drag
                    // extent, clamped by InternalCoerceYMinMax.
                    if (!GetXAxisRectangleZoom(rectangleCurrentX, bLimitInsideGraph, out xMin, out xMax))
                    {
                        handlerGetZoomingAxesLimits();
                        return;
                    }
                    InternalCoerceYMinMax(bLimitInsideGraph, ref yMin, ref yMax);
                }
                else if (zoomMode == RectangleZoomMode.AboutYAxisZoomOrigin)
                {
                    if (!GetYAxisRectangleZoom(rectangleCurrentY, bLimitInsideGraph, out yMin, out yMax))
                    {
                        handlerGetZoomingAxesLimits();
                        return;
                    }
                    // Here X keeps the drag extent and is clamped only when limiting. The left
                    // bound is one pixel outside the left margin, and the right bound is one pixel
                    // inside the right margin.
                    if (bLimitInsideGraph)
                    {
                        ChartTools.CoerceMinMax(m_iMarginLeft - 1, m_chart.m_iWidth - m_iMarginRight - 1, ref xMin, ref xMax);
                    }
                }
                else if (zoomMode == RectangleZoomMode.Horizontal)
                {
                    // Horizontal zoom ignores the drag's Y and always spans the full height
                    // between the top and bottom margins, inset by one pixel.
                    yMin = this.m_iMarginTop + 1;
                    yMax = m_chart.m_iHeight - m_iMarginBottom - 1;

                    if (bLimitInsideGraph)
                    {
                       ChartTools.CoerceMinMax(m_iMarginLeft - 1, m_chart.m_iWidth - m_iMarginRight - 1, ref xMin, ref xMax);
                    }
                }
                else if (zoomMode == RectangleZoomMode.Vertical)
                {
                    // Vertical zoom ignores the drag's X and always spans the full width, from one
                    // pixel left of the left margin to one pixel inside the right margin.
                    xMin = this.m_iMarginLeft - 1;
                    xMax = m_chart.m_iWidth - m_iMarginRight - 1;

                    InternalCoerceYMinMax(bLimitInsideGraph, ref yMin, ref yMax);
                }
                else if (zoomMode == RectangleZoomMode.HorizontalAndVertical)
                {
                    if (bLimitInsideGraph)
                    {
                        // When dragging upward with limiting on, the box is re-anchored so its
                        // bottom edge sits at the start Y while its height is kept.
                        if (rectangleCurrentY < rectangleStartY)
                        {
                            int rectangleHeight = yMax - yMin;
                            yMax = rectangleStartY;
                            yMin = yMax - rectangleHeight;
                        }
                        ChartTools.CoerceMinMax(m_iMarginLeft - 1, m_chart.m_iWidth - m_iMarginRight - 1, ref xMin, ref xMax);
                    }

                    // This runs even without limiting, because in a non-Layered layout
                    // InternalCoerceYMinMax always keeps the box inside the start Y axis segment.
                    InternalCoerceYMinMax(bLimitInsideGraph, ref yMin, ref yMax);
                }
                else
                {
                    handlerGetZoomingAxesLimits();
                    return;
                }
            }
            else
            {
                // The aspect-ratio branch runs only when both configured axis indices are in
                // range. Otherwise the plain drag box is kept unchanged. m_aspectRatio cannot be
                // null here, because aspectRatioMode is not Off.
                if ((this.m_zoomPanOptions.m_aspectRatio.m_iXAxisIndex < (m_listXAxes?.Count ?? 0)) && (m_zoomPanOptions.m_aspectRatio.m_iXAxisIndex >= 0))
                {
                    if ((m_zoomPanOptions.m_aspectRatio.m_iYAxisIndex < (m_listYAxes?.Count ?? 0)) && (m_zoomPanOptions.m_aspectRatio.m_iYAxisIndex >= 0))
                    {
                        double xScaleMin;
                        double xScaleMax;
                        double yScaleMin;
                        double yScaleMax;
                        Arction.WinForms.Charting.Axes.AxisX xAxis = null;
                        Arction.WinForms.Charting.Axes.AxisY yAxis = null;

                        // The drag box is turned into X and Y value ranges plus the axes to use,
                        // and then converted back to pixels below.
                        InternalGetProperRectangelLimitsWithAspectRatio(xMin, yMin, xMax, yMax, out xScaleMin, out xScaleMax, out yScaleMax, out yScaleMin, false, out xAxis, out yAxis);

                        // This fallback Y box covers the area inside the top and bottom margins,
                        // inset by one pixel. It is used only when no Y axis is returned, and it
                        // is based on m_iClientHeight rather than m_iHeight.
                        float yAxisBoxTop = m_iMarginTop + 1;
                        float yAxisBoxHeight = m_chart.m_iClientHeight - m_iMarginBottom - m_iMarginTop - 2;
                        if (yAxis != null)
                        {
                            yAxis.GetGraphSegmentTopAndHeight(out yAxisBoxTop, out yAxisBoxHeight);
                        }

                        // pos1 is built from the X minimum and Y maximum and becomes the xMin/yMin
                        // corner; pos2 is built from the X maximum and Y minimum and becomes the
                        // xMax/yMax corner.
                        PointFloat pos1 = InternalProperPointFromGraphMinMaxCoordinates(yScaleMax, xScaleMin, yAxisBoxTop, yAxisBoxHeight, xAxis, yAxis);
                        PointFloat pos2 = InternalProperPointFromGraphMinMaxCoordinates(yScaleMin, xScaleMax, yAxisBoxTop, yAxisBoxHeight, xAxis, yAxis);

                        // The casts truncate toward zero, so fractional pixel positions drop their
                        // fraction.
                        xMin = (int) pos1.X;
                        yMin = (int) pos1.Y;
                        xMax = (int) pos2.X;
                        yMax = (int) pos2.Y;
                    }
                }
            }

            // The adjusted box replaces the provisional min/max stored earlier.
            qqfkz.m_iXMin = xMin;
            qqfkz.m_iYMin = yMin;
            qqfkz.m_iXMax = xMax;
            qqfkz.m_iYMax = yMax;
        }

        /// <summary>
        /// In Layered layout, Y is clamped to the area inside the margins only when limiting. In
        /// any other layout, including a null m_axisLayout, Y is always clamped to the start Y axis
        /// segment. That branch needs qqfkz.m_rectangleStartYAxis set, which every caller has
        /// already checked.
        /// </summary>
        void InternalCoerceYMinMax(bool bLimitInsideGraph, ref int yMin, ref int yMax)
        {
            if ((m_axisLayout != null) && (m_axisLayout.m_YAxesLayout == Arction.WinForms.Charting.Views.ViewXY.YAxesLayout.Layered))
            {
                if (bLimitInsideGraph)
                {
                    ChartTools.CoerceMinMax(m_iMarginTop + 1, m_chart.m_iHeight - m_iMarginBottom - 1, ref yMin, ref yMax);
                }
            }
            else
            {
                float yAxisTop;
                float yAxisHeight;
                qqfkz.m_rectangleStartYAxis.GetGraphSegmentTopAndHeight(out yAxisTop, out yAxisHeight);
                ChartTools.CoerceMinMax((int) yAxisTop, (int)(yAxisTop + yAxisHeight), ref yMin, ref yMax);
            }
        }

        /// <summary>
        /// The X span is made symmetric around the axis zoom origin, using the value distance from
        /// the origin to the stop pixel. Example: origin 50 and a stop value of 70 give a distance
        /// of 20, so the span is 30..70. The method returns false with zero outputs when there is
        /// no start X axis, or when limiting is on and the origin lies outside the axis range.
        /// </summary>
        bool GetXAxisRectangleZoom(int rectangleStopX, bool bLimitInsideGraph, out int xMin, out int xMax)
        {
            Arction.WinForms.Charting.Axes.AxisX rectangleXAxis = qqfkz.m_rectangleStartXAxis;
            if (rectangleXAxis == null)
            {
               xMax = xMin = 0;
               return false;
            }

            double rectangleStopAxisValue;

            rectangleXAxis.CoordToValueInternal(rectangleStopX, out rectangleStopAxisValue, false);
            double valueDifferenceFromZoomOrigin = Math.Abs(rectangleStopAxisValue - rectangleXAxis.m_dZoomOrigin);

            if (bLimitInsideGraph)
            {
                if ((rectangleXAxis.m_dZoomOrigin < rectangleXAxis.m_dMinimum) || (rectangleXAxis.m_dMaximum < rectangleXAxis.m_dZoomOrigin))
                {
                    xMax = xMin = 0;
                    return false;
                }

                // The two checks run in turn, so the tighter side wins. Example: with range 0..60,
                // origin 50 and distance 20, the lower edge 30 is fine but the upper edge 70
                // exceeds 60, so the distance becomes 10 and the span becomes 40..60.
                if (rectangleXAxis.m_dZoomOrigin - valueDifferenceFromZoomOrigin < rectangleXAxis.m_dMinimum)
                {
                    valueDifferenceFromZoomOrigin = rectangleXAxis.m_dZoomOrigin - rectangleXAxis.m_dMinimum;
                }
                if (rectangleXAxis.m_dMaximum < rectangleXAxis.m_dZoomOrigin + valueDifferenceFromZoomOrigin)
                {
                    valueDifferenceFromZoomOrigin = rectangleXAxis.m_dMaximum - rectangleXAxis.m_dZoomOrigin;
                }
            }

            // The value edges are converted back to pixels, truncated to int.
            xMin = (int) rectangleXAxis.ValueToCoordInternal(rectangleXAxis.m_dZoomOrigin - valueDifferenceFromZoomOrigin, false, null);
            xMax = (int) rectangleXAxis.ValueToCoordInternal(rectangleXAxis.m_dZoomOrigin + valueDifferenceFromZoomOrigin, false, null);
            // On a reversed axis the lower value can map to the larger pixel, so the pair is
            // sorted.
            ChartTools.InclusiveMinMax(xMin, xMax, out xMin, out xMax);

            return true;
        }

        /// <summary>
        /// Gets proper rectangle min max y coordinates depending on the current zoom mode
        /// </summary>
        /// <returns>Returns false if y axis zooming is not allowed</returns>
        bool GetYAxisRectangleZoom(int rectangleStopY, bool bLimitInsideGraph, out int yMin, out int yMax)
        {
            // There is no null check on the axis; callers reach this method only after the mode
            // switch has confirmed the start Y axis is set.
            Arction.WinForms.Charting.Axes.AxisY rectangleYAxis = qqfkz.m_rectangleStartYAxis;

            double rectangleStopAxisValue;

            rectangleYAxis.CoordToValueInternal(rectangleStopY, out rectangleStopAxisValue);

            //Calculate size of the rectangle

            double yDifference = rectangleStopAxisValue - rectangleYAxis.m_dZoomOrigin;
            // Only the distance from the origin matters, so the sign is dropped and the span is
            // mirrored later.
            if (yDifference < 0) 
            {
               yDifference = -yDifference;
            }

            // These initial values are overwritten in both branches below.
            double yMinAxisScale = rectangleYAxis.m_dMinimum;
            double yMaxAxisScale = rectangleYAxis.m_dMaximum;

            // Limits apply in any non-Layered layout, or in Layered layout when limiting is on.
            // When m_axisLayout is null, the unlimited branch is taken.
            if (((m_axisLayout != null) && (m_axisLayout.m_YAxesLayout == Arction.WinForms.Charting.Views.ViewXY.YAxesLayout.Layered) && (bLimitInsideGraph)) || ((m_axisLayout != null) && (m_axisLayout.m_YAxesLayout != Arction.WinForms.Charting.Views.ViewXY.YAxesLayout.Layered)))
            {
               //Limit can be not engaged (not limited) ONLY if in layered type layout!

               if ((rectangleYAxis.m_dZoomOrigin < rectangleYAxis.m_dMinimum) || (rectangleYAxis.m_dMaximum < rectangleYAxis.m_dZoomOrigin))
               {
                   yMax = yMin = 0;
                   return false;
               }

               yDifference = rectangleYAxis.m_dZoomOrigin - rectangleStopAxisValue;

               if (yDifference < 0) 
               {
                   yDifference = -yDifference;
               }
               // If the lower edge would fall below the axis minimum, the span becomes minimum ..
               // origin + (origin − minimum). Example: minimum 0, origin 10 and distance 15 give
               // 0..20.
               if (rectangleYAxis.m_dZoomOrigin - yDifference < rectangleYAxis.m_dMinimum)
               {
                  yMinAxisScale = rectangleYAxis.m_dMinimum;
                  yMaxAxisScale = rectangleYAxis.m_dZoomOrigin + (rectangleYAxis.m_dZoomOrigin - rectangleYAxis.m_dMinimum);
               }
               else
               {
                  yMinAxisScale = rectangleYAxis.m_dZoomOrigin - yDifference;
                  yMaxAxisScale = rectangleYAxis.m_dZoomOrigin + yDifference;
               }
               // The upper edge is then capped at the maximum and the lower edge mirrored to
               // match. Continuing the example with maximum 15, the span becomes 5..15, still
               // centred on the origin.
               if (rectangleYAxis.m_dMaximum < yMaxAxisScale)
               {
                  yDifference = yMaxAxisScale - rectangleYAxis.m_dMaximum;
                  yMaxAxisScale = rectangleYAxis.m_dMaximum;
                  yMinAxisScale = rectangleYAxis.m_dZoomOrigin - (yMaxAxisScale - rectangleYAxis.m_dZoomOrigin);
               }
            }
            else
            {
               // With no limiting, the span is simply origin ± distance and may extend past the
               // axis range.
               yMinAxisScale = rectangleYAxis.m_dZoomOrigin - yDifference;
               yMaxAxisScale = rectangleYAxis.m_dZoomOrigin + yDifference;
            }


            // The axis direction decides which value gives the smaller pixel, so the pair is
            // sorted afterwards.
            yMin = (int) rectangleYAxis.ValueToCoordInternal(yMinAxisScale);
            yMax = (int) rectangleYAxis.ValueToCoordInternal(yMaxAxisScale);
            ChartTools.InclusiveMinMax(yMin, yMax, out yMin, out yMax);

            return true;
        }

        /// <summary>
        /// Reshapes the ref box so its width-to-height ratio matches the graph area. The lengths
        /// come from the current ref values, while xMin/yMin act as the anchor and their order
        /// against xMax/yMax gives the drag direction. The method returns without change when the
        /// aspect ratio is off. The configured axis indices are not range-checked here, so they
        /// must be valid.
        /// </summary>
        void InternalGetProperRectangelLimitsWithAspectRatio(int xMin, int yMin, int xMax, int yMax, ref int xMinOut, ref int xMaxOut, ref int yMinOut, ref int yMaxOut)
        {
            if ((m_zoomPanOptions == null) || (m_zoomPanOptions.m_aspectRatio == null) || (m_zoomPanOptions.m_aspectRatio.m_aspectRatio == ViewAspectRatio.Off))
            {
                return;
            }

            Arction.WinForms.Charting.Axes.AxisX xAxis = m_listXAxes[m_zoomPanOptions.m_aspectRatio.m_iXAxisIndex];
            Arction.WinForms.Charting.Axes.AxisY yAxis = m_listYAxes[m_zoomPanOptions.m_aspectRatio.m_iYAxisIndex];

            // The port size is the graph area inside the margins minus two pixels. Example: an
            // 800×400 port gives a viewRatio of 2.
            double portLength = (m_chart.m_iWidth - m_iMarginLeft - m_iMarginRight - 2);
            double portHeight = (m_chart.m_iHeight - m_iMarginTop - m_iMarginBottom - 2);
            double viewRatio = portLength / portHeight;

            double xLen = xMaxOut - xMinOut;
            double yLen = yMaxOut - yMinOut;

            // The shorter side is grown to match the ratio; nothing shrinks here. Example: 100×100
            // with ratio 2 becomes 200×100, and 300×100 becomes 300×150.
            if (xLen < (yLen * viewRatio))
            {
                xLen = yLen * viewRatio;
            }
            else
            {
                yLen = xLen / viewRatio;
            }

            // With limiting on, both lengths are scaled by the same factor to fit the port, so the
            // ratio holds. Example: xLen 1000 in an 800 port scales both lengths by 0.8.
            if (m_zoomPanOptions.m_bRectangleZoomLimitInsideGraph)
            {
                if (portLength < xLen)
                {
                    double len = portLength / xLen;
                    xLen = portLength;
                    yLen *= len;
                }
                if (portHeight < yLen)
                {
                    double len = portHeight / yLen;
                    yLen = portHeight;
                    xLen *= len;
                }
            }

            // About the origin, the anchor is the centre of the box. Otherwise the anchor is a
            // corner, and the box extends in the drag direction on each axis.
            if (m_zoomPanOptions.m_bRectangleZoomAboutOrigin)
            {
                xMinOut = xMin - (int) (xLen / 2);
                xMaxOut = xMinOut + (int) xLen;
                yMinOut = yMin - (int) (yLen / 2);
                yMaxOut = yMinOut + (int) yLen;
            }
            else
            {
                if (xMin < xMax)
                {
                    xMinOut = xMin;
                    xMaxOut = xMinOut + (int) xLen;
                }
                else
                {
                    xMinOut = xMin - (int) xLen;
                    xMaxOut = xMin;
                }

                if (yMin < yMax)
                {
                    yMinOut = yMin;
                    yMaxOut = yMinOut + (int) yLen;
                }
                else
                {
                    yMaxOut = yMin;
                    yMinOut = yMaxOut - (int) yLen;
                }
            }

            if (m_zoomPanOptions.m_bRectangleZoomLimitInsideGraph)
            {
                // The sides are checked in a fixed order, and each check can override the previous
                // one's result. Each check recomputes the other dimension from viewRatio, so the
                // ratio is kept after every step.
                if (this.ZoomPanOptions.m_bRectangleZoomAboutOrigin)
                {
                    //First check X two sides, then Y two sides
                    if (xMinOut < m_iMarginLeft - 1)
                    {
                        // Example with the anchor at x 100 and the left bound at 50: the
                        // half-width becomes 50, so x spans 50..150. With ratio 2 the half-height
                        // becomes 25, so y spans yMin ± 25.
                        xMinOut = m_iMarginLeft - 1;
                        int xDevLength = xMin - xMinOut;
                        xMaxOut = xMin + xDevLength;
                        int yDevHeight = (int) (xDevLength / viewRatio);
                        yMinOut = yMin - yDevHeight;
                        yMaxOut = yMin + yDevHeight;
                    }

                    if ((m_chart.m_iWidth - m_iMarginRight - 1) < xMaxOut)
                    {
                        xMaxOut = (m_chart.m_iWidth - m_iMarginRight - 1);
                        int xDevLength = (xMaxOut - xMin);
                        xMinOut = xMin - xDevLength;
                        int yDevHeight = (int) (xDevLength / viewRatio);
                        yMinOut = yMin - yDevHeight;
                        yMaxOut = yMin + yDevHeight;
                    }

                    // The top and bottom checks work like the X checks, but derive the half-width
                    // from the half-height times viewRatio.
                    if (yMinOut < m_iMarginTop + 1)
                    {
                        yMinOut = m_iMarginTop + 1;
                        int yDevHeight = yMin - yMinOut;
                        yMaxOut = yMin + yDevHeight;
                        int xDevLength = (int) (yDevHeight * viewRatio);
                        xMinOut = xMin - xDevLength;
                        xMaxOut = xMin + xDevLength;
                    }

                    if ((m_chart.m_iHeight - m_iMarginBottom - 1) < yMaxOut)
                    {
                        yMaxOut = (m_chart.m_iHeight - m_iMarginBottom - 1);
                        int yDevHeight = (yMaxOut - yMin);
                        yMinOut = yMin - yDevHeight;
                        int xDevLength = (int) (yDevHeight * viewRatio);
                        xMinOut = xMin - xDevLength;
                        xMaxOut = xMin + xDevLength;
                    }
                }
                else
                {
                    //First check X two sides, then Y two sides

                    if (xMinOut < m_iMarginLeft - 1)
                    {
                        // Without the origin, clamping the left side makes the box run from the
                        // left bound to the anchor. The height is then rebuilt from the anchor in
                        // the Y drag direction.
                        xMinOut = m_iMarginLeft - 1;
                        xMaxOut = xMin;
                        xLen = xMaxOut - xMinOut;
                        if (yMax < yMin)
                        {
                            yMaxOut = yMin;
                            yMinOut = yMaxOut - (int) (xLen / viewRatio);
                            yLen = yMaxOut - yMinOut;
                        }
                        else
                        {
                            yMinOut = yMin;
                            yMaxOut = yMinOut + (int) (xLen / viewRatio);
                            yLen = yMaxOut - yMinOut;
                        }
                    }

                    // A top clamp pins yMinOut to the inner top edge and refits the width from the
                    // anchor in the X drag direction.
                    if (yMinOut < m_iMarginTop + 1)
                    {
                        yMinOut = m_iMarginTop + 1;
                        if (yMax < yMin)
                        {
                            yMaxOut = yMin;
                        }
                        else
                        {
                            yMaxOut = yMax;
                        }
                        yLen = yMaxOut - yMinOut;
                        if (xMax < xMin)
                        {
                            xMaxOut = xMin;
                            xMinOut = xMaxOut - (int)(yLen * viewRatio);
                            xLen = xMaxOut - xMinOut;
                        }
                        else
                        {
                            xMinOut = xMin;
                            xMaxOut = xMinOut + (int)(yLen * viewRatio);
                            xLen = xMaxOut - xMinOut;
                        }

                    }

                    // The right and bottom clamps follow the same pattern. Because they run after
                    // the left and top checks, they are not re-checked against those sides.
                    if ((m_chart.m_iWidth - m_iMarginRight - 1) < xMaxOut)
                    {
                        xMaxOut = (m_chart.m_iWidth - m_iMarginRight - 1);
                        xMinOut = xMin;
                        xLen = (xMaxOut - xMinOut);
                        if (yMax < yMin)
                        {
                            yMaxOut = yMin;
                            yMinOut = (int) (yMaxOut - xLen / viewRatio);
                        }
                        else
                        {
                            yMinOut = yMin;
                            yMaxOut = (int) (yMinOut + xLen / viewRatio);
                        }
                        yLen = (yMaxOut - yMinOut);
                    }

                    if ((m_chart.m_iHeight - m_iMarginBottom - 1) < yMaxOut)
                    {
                        yMaxOut = (m_chart.m_iHeight - m_iMarginBottom - 1);
                        if (yMin < yMax)
                        {
                            yMinOut = yMin;
                        }
                        else
                        {
                            yMinOut = yMax;
                        }
                        yLen = (yMaxOut - yMinOut);
                        if (xMin < xMax)
                        {
                            xMinOut = xMin;
                            xMaxOut = (int) (xMinOut + yLen * viewRatio);
                        }
                        else
                        {
                            xMaxOut = xMin;
                            xMinOut = (int) (xMaxOut - yLen * viewRatio);
                        }
                    }
                }
            }

        }

        /// <summary>
        /// Returns true when the X zoom runs right to left; this is set only in the
        /// HorizontalAndVertical and Horizontal modes, and all other modes return false.
        /// m_zoomPanOptions and m_axisLayout are read without null checks, so both must be set.
        /// </summary>
        protected bool CalculateMinMaxCoordinatesFromUserInteractiveDeviceLocation(int startX, int stopX, int startY, int stopY, out int minX, out int maxX, out int minY, out int maxY)
        {
            //returns true, if X axis zooming is reversed (start value is greater than end value)

            bool bXAxisZoomingReversed = false;

            // These bounds lie one pixel inside every margin and are applied only when limiting is
            // on.
            int bufferCalculationsMinY = m_iMarginTop + 1;
            int bufferCalculationsMaxY = m_chart.m_iHeight - m_iMarginBottom - 1;
            int bufferCalculationsMinX = m_iMarginLeft + 1;
            int bufferCalculationsMaxX = m_chart.m_iWidth - m_iMarginRight - 1;

            Arction.WinForms.Charting.Axes.AxisY rectangleStartYAxis = null;
            if (m_zoomPanOptions.m_rectangleZoomMode == RectangleZoomMode.HorizontalAndVertical)
            {
                ChartTools.InclusiveMinMax(startX, stopX, out minX, out maxX);
                // A stop equal to the start counts as reversed.
                bXAxisZoomingReversed = (stopX <= startX) ? true : false;
                ChartTools.InclusiveMinMax(startY, stopY, out minY, out maxY);
                rectangleStartYAxis = InternalGetProperYAxis(startY);
            }
            else if (m_zoomPanOptions.m_rectangleZoomMode == RectangleZoomMode.Horizontal)
            {
                ChartTools.InclusiveMinMax(startX, stopX, out minX, out maxX);
                bXAxisZoomingReversed = (stopX <= startX) ? true : false;
                // Horizontal mode spans the full height and starts at the top margin itself,
                // without the one-pixel inset.
                minY = m_iMarginTop;
                maxY = m_chart.m_iHeight - m_iMarginBottom - 1;
            }
            else if (m_zoomPanOptions.m_rectangleZoomMode == RectangleZoomMode.Vertical)
            {
                ChartTools.InclusiveMinMax(startY, stopY, out minY, out maxY);
                rectangleStartYAxis = InternalGetProperYAxis(startY);

                // With no zoomable Y axis under the start point, the box collapses to zero height.
                if (rectangleStartYAxis == null)
                {
                    maxY = minY;
                }

                minX = m_iMarginLeft;
                maxX = m_chart.m_iWidth - m_iMarginRight - 1;
            }
            else if (m_zoomPanOptions.m_rectangleZoomMode == RectangleZoomMode.AboutXYZoomOrigin)
            {
                // Both origin helpers mirror the stop coordinate around the origin pixel. The
                // start coordinate is only a fallback and, for Y, selects the axis.
                InternalXCoordinatesAboutXZoomOrigin(startX, stopX, out minX, out maxX);
                InternalYCoordinatesAboutYZoomOrigin(startY, stopY, out minY, out maxY, out rectangleStartYAxis);
            }
            else if (m_zoomPanOptions.m_rectangleZoomMode == RectangleZoomMode.AboutXAxisZoomOrigin)
            {
                // In this mode rectangleStartYAxis stays null, so the Y segment clamp below is
                // skipped.
                InternalXCoordinatesAboutXZoomOrigin(startX, stopX, out minX, out maxX);
                ChartTools.InclusiveMinMax(startY, stopY, out minY, out maxY);
            }
            else if (m_zoomPanOptions.m_rectangleZoomMode == RectangleZoomMode.AboutYAxisZoomOrigin)
            {
                InternalYCoordinatesAboutYZoomOrigin(startY, stopY, out minY, out maxY, out rectangleStartYAxis);
                ChartTools.InclusiveMinMax(startX, stopX, out minX, out maxX);
            }
            else
            {
                ChartTools.InclusiveMinMax(startX, stopX, out minX, out maxX);
                ChartTools.InclusiveMinMax(startY, stopY, out minY, out maxY);
            }

            //If we have more than one Y axis then theres needs to be bounds limitation check
            if ((m_axisLayout.m_YAxesLayout != Arction.WinForms.Charting.Views.ViewXY.YAxesLayout.Layered) && (rectangleStartYAxis != null))
            {
                // In a non-Layered layout the box is clipped to the graph segment of the Y axis
                // under the start point.
                float yAxisBoxTop;
                float yAxisBoxHeight;
                rectangleStartYAxis.GetGraphSegmentTopAndHeight(out yAxisBoxTop, out yAxisBoxHeight);
                if (minY < yAxisBoxTop)
                {
                    minY = (int) yAxisBoxTop;
                }
                if ((yAxisBoxTop + yAxisBoxHeight) < maxY)
                {
                    maxY = (int)(yAxisBoxTop + yAxisBoxHeight);
                }
            }

            // The final clamp uses the inset bounds and can override the segment clamp.
            if (m_zoomPanOptions.m_bRectangleZoomLimitInsideGraph)
            {
                if (minX < bufferCalculationsMinX)
                {
                    minX = bufferCalculationsMinX;
                }
                if (bufferCalculationsMaxX < maxX)
                {
                    maxX = bufferCalculationsMaxX;
                }
                if (minY < bufferCalculationsMinY)
                {
                    minY = bufferCalculationsMinY;
                }
                if (bufferCalculationsMaxY < maxY)
                {
                    maxY = bufferCalculationsMaxY;
                }
            }

            return bXAxisZoomingReversed;
        }

        /// <summary>
        /// Mirrors the stop X around the zoom origin pixel of the proper X axis. Example: with the
        /// origin at 300, a stop at 250 gives 250..350, and a stop at 380 gives 220..380 after the
        /// swap. Without an X axis, the plain min/max of both coordinates is used.
        /// </summary>
        void InternalXCoordinatesAboutXZoomOrigin(int compareCoords, int coordToCalculate, out int xMin, out int xMax)
        {
            Arction.WinForms.Charting.Axes.AxisX xAxis = InternalGetProperXAxis();

            if (xAxis != null)
            {
                // This uses ValueToCoord with true, not the internal conversion used elsewhere.
                int origin = (int) xAxis.ValueToCoord(xAxis.m_dZoomOrigin, true);
                xMin = coordToCalculate;
                int dif = origin - xMin;
                xMax = origin + dif;
                if (xMax < xMin)
                {
                    int temp = xMax;
                    xMax = xMin;
                    xMin = temp;
                }
            }
            else
            {
                ChartTools.InclusiveMinMax(compareCoords, coordToCalculate, out xMin, out xMax);
            }
        }

        /// <summary>
        /// The Y counterpart of the X mirror: the axis is chosen from compareCoords (the start Y)
        /// and returned through outYAxis, so the caller can clip to its segment.
        /// </summary>
        void InternalYCoordinatesAboutYZoomOrigin(int compareCoords, int coordToCalculate, out int yMin, out int yMax, out Arction.WinForms.Charting.Axes.AxisY outYAxis)
        {
            outYAxis = InternalGetProperYAxis(compareCoords);

            if (outYAxis != null)
            {
                int origin = (int) outYAxis.ValueToCoordInternal(outYAxis.m_dZoomOrigin);
                yMin = coordToCalculate;
                int dif = origin - yMin;
                yMax = origin + dif;

                if (yMax < yMin)
                {
                    int temp = yMax;
                    yMax = yMin;
                    yMin = temp;
                }
            }
            else
            {
                ChartTools.InclusiveMinMax(compareCoords, coordToCalculate, out yMin, out yMax);
            }
        }

        /// <summary>
        /// Returns the first zoom-enabled visible X axis, otherwise the first zoom-enabled hidden
        /// one. It returns null when none is zoom-enabled or the list is null.
        /// </summary>
        Arction.WinForms.Charting.Axes.AxisX InternalGetProperXAxis()
        {
            //First find which the first visible X axis is
            Arction.WinForms.Charting.Axes.AxisX firstPossibleXzoomAxis = null;
            foreach (Arction.WinForms.Charting.Axes.AxisX axis in m_listXAxes ?? Enumerable.Empty<Arction.WinForms.Charting.Axes.AxisX>())
            {
                if (axis.m_bZoomingEnabled == true)
                {
                    if (axis.m_bVisible)
                    {
                        return axis;
                    }
                    else
                    {
                        if (firstPossibleXzoomAxis == null)
                        {
                            firstPossibleXzoomAxis = axis;
                        }
                    }
                }
            }

            //No visible X axis found, use the first zoomable one
            return firstPossibleXzoomAxis;
        }

        /// <summary>
        /// In Layered layout this returns the first zoom-enabled visible Y axis, falling back to
        /// the first zoom-enabled hidden one. In other layouts it returns the first zoom-enabled
        /// axis whose segment contains the coordinate, visible or not, and returns null if none
        /// does. m_axisLayout must be set.
        /// </summary>
        Arction.WinForms.Charting.Axes.AxisY InternalGetProperYAxis(int coordinate)
        {
            //In the case there are multiple Y axes then need to find the Y axis that mouse is over
            Arction.WinForms.Charting.Axes.AxisY notVisibleButPossibleYAxisToZoom = null;
            foreach (Arction.WinForms.Charting.Axes.AxisY axis in m_listYAxes ?? Enumerable.Empty<Arction.WinForms.Charting.Axes.AxisY>())
            {
                if (axis.m_bZoomingEnabled == true)
                {
                   if (m_axisLayout.m_YAxesLayout == Arction.WinForms.Charting.Views.ViewXY.YAxesLayout.Layered)
                   {
                      //First Y axis is also good
                      if (axis.m_bVisible)
                      {
                         return axis;
                      }
                      else
                      {
                         if (notVisibleButPossibleYAxisToZoom == null)
                         {
                            notVisibleButPossibleYAxisToZoom = axis;
                         }
                      }
                   }
                   else
                   {
                        float yAxisTop;
                        float yAxisHeight;
                        axis.GetGraphSegmentTopAndHeight(out yAxisTop, out yAxisHeight);

                        if ((yAxisTop <= coordinate) && (coordinate <= (yAxisTop + yAxisHeight)))
                        {
                           return axis;
                        }
                   }
                }
            }

            //No visible Y axis found, use the first zoomable one
            return notVisibleButPossibleYAxisToZoom;
        }

		/// <summary>
		/// Forwards a pan drag to the legend box at the series' legend box index. Only
		/// non-emptiness of the list is checked, so that index must be valid.
		/// </summary>
		void OnPanSeriesDragged(bool bReverse, Arction.WinForms.Charting.SeriesXY.SeriesBaseXY seriesXY)
		{
            if (seriesXY != null)
            {
               if ((m_listLegendBoxes != null) && (0 < m_listLegendBoxes.Count))
               {
                  m_listLegendBoxes[seriesXY.m_iLegendBoxIndex].DragPanSeries(bReverse, seriesXY);
               }
            }
		}

        /// <summary>
        /// Clamps a pan point to one pixel inside every margin and reports each clamped side.
        /// Example: with a left margin of 40, x 10 becomes 41 and bLimitedMinX is set. With width
        /// 800 and a right margin of 20, x is capped at 779.
        /// </summary>
        void InternalPanCoordinatesToUserInteractiveViewBounds(ref int x, ref int y, out bool bLimitedMinX, out bool bLimitedMaxX, out bool bLimitedMinY, out bool bLimitedMaxY)
        {
            bLimitedMinX = bLimitedMaxX = bLimitedMinY = bLimitedMaxY = false;

            if (x < (m_iMarginLeft + 1))
            {
                bLimitedMinX = true;
                x = m_iMarginLeft + 1;
            }

            if (y < (m_iMarginTop + 1))
            {
                bLimitedMinY = true;
                y = m_iMarginTop + 1;
            }

            int rightBound = m_chart.m_iWidth - m_iMarginRight;
            int lowerBound = m_chart.m_iHeight - m_iMarginBottom;

            if ((rightBound - 1) < x)
            {
                bLimitedMaxX = true;
                x = rightBound - 1;
            }

            if ((lowerBound - 1) < y)
            {
                bLimitedMaxY = true;
                y = lowerBound - 1;
            }
        }

        /// <summary>
        /// The band becomes the current interactive object when nothing is current, when the band
        /// is resizing, or when its legend-box flag is set. In that case a previously current
        /// series is added to listSeries once. Every listed series except seriesActive is then set
        /// idle and, if it is a band, its flag is cleared.
        /// </summary>
        void InternalDragFromLegendBoxes(List<SeriesBaseXY> listSeries, Band band, Arction.WinForms.Charting.SeriesXY.SeriesBaseXY seriesCurrent, UserInteractiveObject.InteractionState stateCurrentSeriesPrevious)
        {
            if ((m_currentInteractiveObject.objectCurrent == null) || (band.m_interactionState == UserInteractiveObject.InteractionState.Resize) || (band.m_bDraggingBetweenLegendBoxesCausedThreadSwitch))
            {
                if ((m_currentInteractiveObject.objectCurrent != band) && (m_currentInteractiveObject.objectCurrent is Arction.WinForms.Charting.SeriesXY.SeriesBaseXY) && (!listSeries.Contains(m_currentInteractiveObject.objectCurrent as Arction.WinForms.Charting.SeriesXY.SeriesBaseXY)))
                {
                    listSeries.Add(m_currentInteractiveObject.objectCurrent as Arction.WinForms.Charting.SeriesXY.SeriesBaseXY);
                }
                m_currentInteractiveObject.objectCurrent = band;
            }

            foreach (Arction.WinForms.Charting.SeriesXY.SeriesBaseXY series in listSeries)
            {
                if (series != seriesActive)
                {
                    ViewBase.SetInteractiveObjectToIdle(series);

                    if (series is Band)
                    {
                        (series as Band).m_bDraggingBetweenLegendBoxesCausedThreadSwitch = false;
                    }
                }
            }

            // seriesCurrent is set idle unless it is the band or seriesActive. Its last state is
            // restored to stateCurrentSeriesPrevious only if that last state was not None.
            if ((seriesCurrent != band) && (seriesCurrent != seriesActive))
            {
                ViewBase.SetInteractiveObjectToIdle(seriesCurrent);
                if (seriesCurrent.m_lastInteractionState != UserInteractiveObject.InteractionState.None)
                {
                    seriesCurrent.m_lastInteractionState = stateCurrentSeriesPrevious;
                }
            }
        }

        /// <summary>
        /// Routes a device event to each Y axis and returns true when any axis became non-idle or a
        /// series drag moved to another Y axis legend box. Each non-idle axis in turn becomes the
        /// current object, so the last one in list order wins. It returns false when there is no
        /// chart.
        /// </summary>
        bool InternalIteractiveDevice2dPlay(UserInteractiveDeviceEventArgs uid, UserInteractiveDeviceEventType eventType, bool bDoNotProceedInteraction)
        {
            if (m_chart == null)
            {
                return false;
            }

            bool eventsResult = false;
            bool bSwitchedThread = false;
            bool bAxisThreadForced = false;


            //Y axes
            foreach (Arction.WinForms.Charting.Axes.AxisY yAxis in m_listYAxes ?? Enumerable.Empty<Arction.WinForms.Charting.Axes.AxisY>())
            {
                //Skip the active Y axis while it is idle
                if ((seriesActive != yAxis) || (yAxis.m_interactionState != UserInteractiveObject.InteractionState.None))
                {
                    // Every Y axis gets the event except the active one while it is idle.
                    yAxis.InternalDoUserInteraction(uid, eventType, UserInteractionTrigger.ViewDevice, true, bDoNotProceedInteraction, false);

                    if (m_currentInteractiveObject.objectCurrent is Arction.WinForms.Charting.SeriesXY.SeriesBaseXY)
                    {
                        Arction.WinForms.Charting.SeriesXY.SeriesBaseXY series = m_currentInteractiveObject.objectCurrent as Arction.WinForms.Charting.SeriesXY.SeriesBaseXY;

                        // A dragged series sets bSwitchedThread when this axis allows drag-drop on
                        // its legend box and is not the series' own Y axis; any other drag sets
                        // bAxisThreadForced.
                        if (series.m_interactionState == UserInteractiveObject.InteractionState.Drag)
                        {
                            if ((yAxis.m_bAllowSeriesDragDrop) && (yAxis.m_panDragMode == Arction.WinForms.Charting.Axes.AxisXYBase.PanDragMode.DragOnLegendBox) && (yAxis != series.m_yAxis))
                            {
                                //series dragging to different Y axis legend box
                                bSwitchedThread = true;
                            }
                            else
                            {
                                //series dragging to its own Y axis legend box
                                bAxisThreadForced = true;
                            }
                        }
                    }

                    if (yAxis.m_interactionState != UserInteractiveObject.InteractionState.None)
                    {
                        m_currentInteractiveObject.objectCurrent = yAxis;
                        eventsResult = true;

                        // The map is flagged for repaint when the axis has pan handlers or is
                        // being dragged.
                        if ((yAxis.m_eventPans != default) || (yAxis.m_interactionState == UserInteractiveObject.InteractionState.Drag))
                        {
                           if (m_map != null)
                           {
                              m_map.m_mapRepaintNeeded = true;
                           }
                        }
                    }
                }
            }

            //Now handle dragging from legend box or general ViewXY location
            if (bSwitchedThread)
            {
                // A drag onto another axis legend box takes priority over the cursor choices below
                // and shows the hand cursor.
                SetChartCursor(MouseCursors.Hand);
                eventsResult = true;
            }
            else if (bAxisThreadForced)
            {
                // The device location is truncated to int pixels for the hit tests.
                Arction.RenderingDefinitions.Double2 deviceLocParameters = m_chart.m_deviceLocation;

                int posX = (int) deviceLocParameters.X;
                int posY = (int) deviceLocParameters.Y;

                if (m_currentInteractiveObject.objectCurrent is Arction.WinForms.Charting.SeriesXY.ConstantLine)
                {
                    if (m_chart.IsPositionOver(posX, posY))
                    {
                        SetChartCursor(MouseCursors.HSplit);
                    }
                }
                else if (m_currentInteractiveObject.objectCurrent is Arction.WinForms.Charting.SeriesXY.Band)
                {
                    if (m_chart.IsPositionOver(posX, posY))
                    {
                        (m_currentInteractiveObject.objectCurrent as Arction.WinForms.Charting.SeriesXY.Band).SetProperCursor();
                    }
                }
                else
                {
                    UserInteractiveObject uio = m_currentInteractiveObject.objectCurrent as UserInteractiveObject;

                    // The No cursor is shown for a dragged non-series object, or for a series with
                    // dragging disabled. This is skipped if the cursor is already No.
                    if ((uio != null) && (uio.m_interactionState == UserInteractiveObject.InteractionState.Drag) && (m_chart.Cursor != MouseCursors.No))
                    {
                        if (uio is Arction.WinForms.Charting.SeriesXY.SeriesBaseXY)
                        {
                            if ((uio as Arction.WinForms.Charting.SeriesXY.SeriesBaseXY).m_bDisableDragging)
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

            return eventsResult;
        }

        #endregion
    }
}
