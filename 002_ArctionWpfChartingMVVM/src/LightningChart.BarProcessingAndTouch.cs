/*
 * Lays out horizontal bar series and handles touch input for the chart, with a few helpers for the
 * rendering engine, headless sizing, frame streaming and a registry flag. For bars, Process groups
 * the values of all bar series into Processing2 entries that share a location or an index, and
 * sums each group's thickness and absolute total. ProcessBars then gives each group a pixel centre
 * along the Y axis, in the group's horizontal field. TransformBars reads those centres and
 * thicknesses and appends one RectangleRD, one value and one source index per bar to that series'
 * m_barRenderData, laid out by the stacking mode. The touch helpers scale touch points to pixels
 * and turn touch-down and pinch gestures into the mouse-style calls of the XY, 3D, polar or Smith
 * view.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Arction.RenderingDefinitions;
using Arction.Wpf.ChartingMVVM.SeriesXY;
using Arction.Wpf.ChartingMVVM.Views.ViewPie;
using Arction.Wpf.ChartingMVVM.Chart3D;
using Arction.Wpf.ChartingMVVM.Gauges;
using Arction.Wpf.ChartingMVVM.Maps;
using Arction.Wpf.ChartingMVVM.Modifiers;
using Arction.Wpf.ChartingMVVM.SeriesPolar;
using Arction.Wpf.ChartingMVVM.SeriesSmith;
using Arction.Wpf.ChartingMVVM.Views.ViewPolar;
using Arction.Wpf.ChartingMVVM.Views.ViewRound;
using Arction.Wpf.ChartingMVVM.Views.ViewSmith;
using Arction.Wpf.ChartingMVVM.Views.ViewXY;

namespace Arction.Wpf.ChartingMVVM
{
    /// <summary>
    /// Chart WPF control.
    /// </summary>
    [Description("Chart control.")]
    [DefaultProperty("ChartBackground")]
    public sealed partial class LightningChart : ContentControl, IWeakEventListener, IChartNode
    {
        /// <summary>
        /// Turns the prepared groups into rectangles. Bars extend along the X axis from a
        /// base-level pixel, and each group's horizontal field is their centre along Y. fCorrection
        /// is the starting base-level pixel, and iSpacing is the fit-width group height. When
        /// transformRectangle is given, its value range and pixel rectangle replace the plain axis
        /// mapping. For every bar, a rectangle, a value and an index are appended together, so the
        /// three render lists of a series stay parallel.
        /// </summary>
        private void TransformBars(Axes.AxisX axisX, Axes.AxisY axisY, int iLength, float fCorrection, List<Processing2> processing, int iSpacing, RectangleRound transformRectangle = null)
        {
            // Counts processed groups, so the fit-width bar thickness is computed only for the
            // first group and then shared by all later groups, whatever their item count.
            int nBarCount = 0;
            int nThickness = 0;
            float mapped = fCorrection;
            float horizontal1;
            float length1 = 0;
            float vertical1 = 0;
            float horizontal2 = 0;
            float length2 = 0;
            float vertical2 = 0;
            // Base value for the keep-axis-at-minimum mode; the mapping rectangle's MinValueX
            // replaces it per group when a rectangle is given.
            double minimum = axisX.m_dMinimum;

            // The group count drives the loop, whatever value was passed in.
            iLength = processing.Count;
            for (int i = 0; i < iLength; i++)
            {
                Processing2 key = processing[i];
                List<SeriesValue> items = key.values;
                int nGroupItemCount = items.Count;

                if (m_viewXY.m_barViewOptions.m_enumGrouping == BarsGrouping.ByIndexFitWidth)
                {
                    if (nBarCount == 0) // First item
                    {
                        // Splits the group height, minus the gaps between bars, evenly and with
                        // integer truncation. With iSpacing 60, three bars and bar spacing 3: (60
                        // - 2*3) / 3 = 18 per bar, and the group thickness becomes 54.
                        nThickness = (iSpacing - (nGroupItemCount - 1) * m_viewXY.m_barViewOptions.m_iBarSpacing) / nGroupItemCount;
                        key.thickness = nThickness * nGroupItemCount;
                    }
                }
                if (transformRectangle != null)
                { minimum = transformRectangle.MinValueX; }
                // Unstacked mode: the bars of a group sit side by side across the group, each
                // starting from its own base level.
                if (m_viewXY.m_barViewOptions.m_enumStacking == BarsStacking.None)
                {
                    if (m_viewXY.m_barViewOptions.m_enumGrouping == BarsGrouping.ByIndexFitWidth)
                    {
                        if (axisY.m_bReversed)
                        {
                            // The first bar starts at the far end of the group span, and later
                            // bars step back by a thickness plus spacing. Centre 100, three bars
                            // of 18, spacing 3: the span is 60, so the first bar sits at 112, then
                            // 91 and 70.
                            vertical1 = key.horizontal + (nGroupItemCount * nThickness + (nGroupItemCount - 1) * m_viewXY.m_barViewOptions.m_iBarSpacing) / 2 - nThickness;
                        }
                        else
                        {
                            // The first bar starts half a span before the centre. With the same
                            // numbers, the bars land at 70, 91 and 112, and the last ends at 130,
                            // which is half a span past 100.
                            vertical1 = key.horizontal - (nGroupItemCount * nThickness + (nGroupItemCount - 1) * m_viewXY.m_barViewOptions.m_iBarSpacing) / 2;
                        }
                    }
                    else
                    {
                        if (axisY.m_bReversed)
                        {
                            // Without fit-width, the span uses the summed series thicknesses, and
                            // the first bar is offset by the average bar thickness (group
                            // thickness divided by the number of series).
                            vertical1 = key.horizontal + (key.thickness + (nGroupItemCount - 1) * m_viewXY.m_barViewOptions.m_iBarSpacing) / 2 - key.thickness / key.values.Count;
                        }
                        else
                        {
                            vertical1 = key.horizontal - (key.thickness + (nGroupItemCount - 1) * m_viewXY.m_barViewOptions.m_iBarSpacing) / 2;
                        }
                    }
                    // With keep-axis-at-minimum, every bar in the group starts at the pixel of the
                    // axis minimum, computed once here and restored for each bar in the loop.
                    if (m_viewXY.m_barViewOptions.m_bBaseLevelKeepAxisAtMinimum)
                    {
                        mapped = axisX.TransformValueRelative(minimum);
                    }

                    float baseLevelCoordinate = mapped;

                    for (int j = 0; j < nGroupItemCount; j++)
                    {
                        if (m_viewXY.m_barViewOptions.m_bBaseLevelKeepAxisAtMinimum)
                        {
                            mapped = baseLevelCoordinate;
                        }
                        else
                        {
                            // Otherwise each bar starts at the pixel of its own series' base
                            // level.
                            mapped = axisX.TransformValueRelative(items[j].m_dBaseLevel);
                        }

                        // Fit-width bars all get the shared thickness; other modes use each
                        // series' own bar thickness.
                        if (m_viewXY.m_barViewOptions.m_enumGrouping == BarsGrouping.ByIndexFitWidth)
                        {
                            vertical2 = nThickness;
                        }
                        else
                        {
                            vertical2 = items[j].m_iBarThickness;
                        }

                        // The bar's far end is the data value offset by the series base level, and
                        // this sum is what is stored as the bar's value.
                        Double tempCurrValue = key.yvalues[j].Value + items[j].m_dBaseLevel;
                        float horizontalPosn = 0;
                        if (transformRectangle != null)
                        {
                            // With a mapping rectangle, the value is placed by mapping the
                            // rectangle's value range onto its pixel span.
                            horizontalPosn = (float)axisX.TransformValueToPixelWithRectangleMapping(
                                minimum,
                                transformRectangle.MappedMinValueX,
                                transformRectangle.MappedMaxValueX,
                                tempCurrValue, axisX.m_scaleSettings.m_scaleType,
                                transformRectangle.PixelRect.Width,
                                transformRectangle.PixelRect.Left,
                                transformRectangle.PixelRect.Right);
                        }
                        else
                        {
                            horizontalPosn = axisX.TransformValueRelative(tempCurrValue);
                        }


                        // The two sign branches compute the same geometry into separate variables.
                        // The rectangle starts at the smaller of the base pixel and the value
                        // pixel and covers the distance between them. Base 50 and value pixel 120
                        // give x 49.5 and width 71; a value pixel of 30 gives x 29.5 and width
                        // 21.5.
                        if (0 <= tempCurrValue)
                        {
                            if (horizontalPosn > mapped)
                            {
                                horizontal2 = mapped - 0.5f;
                                length2 = horizontalPosn - mapped + 1;
                            }

                            else
                            {
                                horizontal2 = horizontalPosn - 0.5f;
                                length2 = mapped - horizontalPosn + 1 + 0.5f;
                            }

                            // A zero value still adds a zero-width rectangle, so the rectangle
                            // list keeps its alignment with the value and index lists.
                            if (key.yvalues[j].Value == 0)
                            {
                                length2 = 0;
                            }

                            items[j].m_barRenderData.barRectangles.Add(new RectangleRD(horizontal2, vertical1, length2, vertical2));
                            // Moves to the next bar slot. Reversed Y steps back toward the group's
                            // start, and normal Y steps forward by the bar thickness plus spacing.
                            if (axisY.m_bReversed)
                            {
                                if (m_viewXY.m_barViewOptions.m_enumGrouping == BarsGrouping.ByIndexFitWidth)
                                {
                                    vertical1 -= nThickness + m_viewXY.m_barViewOptions.m_iBarSpacing;
                                }
                                else
                                {
                                    vertical1 -= vertical2 + m_viewXY.m_barViewOptions.m_iBarSpacing;
                                }
                            }
                            else
                            {
                                vertical1 += vertical2 + m_viewXY.m_barViewOptions.m_iBarSpacing;
                            }
                        }
                        else
                        {
                            // Same geometry as the branch for values of zero or more, kept in the
                            // second set of variables.
                            if (horizontalPosn > mapped)
                            {
                                horizontal1 = mapped - 0.5f;
                                length1 = horizontalPosn - mapped + 1;
                            }

                            else
                            {
                                horizontal1 = horizontalPosn - 0.5f;
                                length1 = mapped - horizontalPosn + 1 + 0.5f;
                            }

                            if (key.yvalues[j].Value == 0)
                            {
                                length1 = 0;
                            }

                            items[j].m_barRenderData.barRectangles.Add(new RectangleRD(horizontal1, vertical1, length1, vertical2));
                            if (axisY.m_bReversed)
                            {
                                if (m_viewXY.m_barViewOptions.m_enumGrouping == BarsGrouping.ByIndexFitWidth)
                                {
                                    vertical1 -= nThickness + m_viewXY.m_barViewOptions.m_iBarSpacing;
                                }
                                else
                                {
                                    vertical1 -= vertical2 + m_viewXY.m_barViewOptions.m_iBarSpacing;
                                }
                            }
                            else
                            {
                                vertical1 += vertical2 + m_viewXY.m_barViewOptions.m_iBarSpacing;
                            }
                        }
                        // Records the offset value and the bar's index in its series, matching the
                        // rectangle just added.
                        items[j].m_barRenderData.yValues.Add(tempCurrValue);
                        items[j].m_barRenderData.indexes.Add(key.indexes[j]);
                    }
                }
                else if (m_viewXY.m_barViewOptions.m_enumStacking == BarsStacking.Stack)
                {
                    Double dSumMin = 0.0;
                    Double dSumMax = 0.0;

                    length2 = 0;
                    length1 = 0;
                    // Both stacks start at the pixel of value zero. If that maps to NaN under a
                    // mapping rectangle, the rectangle bound with the smaller absolute value is
                    // used instead.
                    horizontal2 = horizontal1 = axisX.TransformValueRelative(0.0);
                    if (transformRectangle != null &&
                        float.IsNaN(horizontal2))
                    {
                        if (Math.Abs(transformRectangle.MinValueX) < Math.Abs(transformRectangle.MaxValueX))
                        {
                            horizontal2 = horizontal1 = axisX.TransformValueRelative(transformRectangle.MinValueX);
                        }
                        else
                        {
                            horizontal2 = horizontal1 = axisX.TransformValueRelative(transformRectangle.MaxValueX);
                        }
                    }
                    if (m_viewXY.m_barViewOptions.m_enumGrouping == BarsGrouping.ByIndexFitWidth)
                    {
                        // In fit-width, all segments of a group share one band of height iSpacing
                        // centred on the group position.
                        vertical1 = key.horizontal - iSpacing / 2f;
                        vertical2 = iSpacing;
                    }

                    for (int j = 0; j < nGroupItemCount; j++)
                    {
                        if (m_viewXY.m_barViewOptions.m_enumGrouping != BarsGrouping.ByIndexFitWidth)
                        {
                            // In other modes, each segment takes its own series' thickness,
                            // centred on the group position.
                            vertical1 = key.horizontal - items[j].m_iBarThickness / 2f;
                            vertical2 = items[j].m_iBarThickness;
                        }
                        // In stacking, the base level is subtracted, and this difference is both
                        // the amount added to the stack and the value recorded for the bar.
                        Double tempValue = key.yvalues[j].Value - items[j].m_dBaseLevel;
                        if (0 <= tempValue)
                        {
                            dSumMax += tempValue;
                            if (!axisX.m_bReversed)
                            {
                                // The segment runs from the current stack end to the pixel of the
                                // new running sum. Zero at pixel 40 with values 10 and 5 mapping
                                // to 90 and 115 gives rectangles at 40 width 50 and at 90 width
                                // 25.
                                length2 = (axisX.TransformValueRelative(dSumMax) - horizontal2);
                                if (transformRectangle != null)
                                {
                                    // When the mapping gives NaN, a sum at or below the rectangle
                                    // minimum collapses to zero width at its left edge; otherwise
                                    // the segment is stretched to the right edge.
                                    if (float.IsNaN(length2))
                                    {
                                        if (dSumMax <= transformRectangle.MinValueX)
                                        {
                                            length2 = 0;
                                            horizontal2 = (int)transformRectangle.PixelRect.Left;
                                        }
                                        else
                                        {
                                            length2 = transformRectangle.PixelRect.Right - horizontal2;
                                        }
                                    }
                                }
                                // The width is truncated to whole pixels before the stack end
                                // moves, so the next segment starts exactly where this one ends.
                                length2 = (int)length2;
                                items[j].m_barRenderData.barRectangles.Add(new RectangleRD(horizontal2, vertical1, length2, vertical2));
                                horizontal2 += length2;
                            }
                            else
                            {
                                // With a reversed X axis, larger sums lie to the left. The width
                                // is the old end minus the new pixel, and the start moves left
                                // before the rectangle is added.
                                length2 = (horizontal2 - axisX.TransformValueRelative(dSumMax));
                                if (transformRectangle != null)
                                {
                                    if (float.IsNaN(length2))
                                    {
                                        if (dSumMax <= transformRectangle.MinValueX)
                                        {
                                            length2 = 0;
                                            horizontal2 = transformRectangle.PixelRect.Right;
                                        }
                                        else
                                        {
                                            length2 = horizontal2 - transformRectangle.PixelRect.Left;
                                        }
                                    }
                                }
                                length2 = (int)length2;
                                horizontal2 -= length2;
                                items[j].m_barRenderData.barRectangles.Add(new RectangleRD(horizontal2, vertical1, length2, vertical2));
                            }
                        }
                        else
                        {
                            // Negative values grow the negative stack; dSumMin only decreases.
                            dSumMin += tempValue;
                            if (!axisX.m_bReversed)
                            {
                                // Negative segments extend leftward from the current negative
                                // stack end on a normal X axis.
                                length1 = (horizontal1 - axisX.TransformValueRelative(dSumMin));

                                if (transformRectangle != null)
                                {
                                    if (float.IsNaN(length1))
                                    {
                                        if (dSumMin <= transformRectangle.MinValueX)
                                        {
                                            length1 = 0;
                                            horizontal1 = transformRectangle.PixelRect.Right;
                                        }
                                        else
                                        {
                                            length1 = horizontal1 - transformRectangle.PixelRect.Right;
                                        }
                                    }
                                    else
                                    if (transformRectangle.MaxValueX <= dSumMin)
                                    {
                                        length1 = 0;
                                    }
                                }
                                length1 = (int)length1;
                                horizontal1 -= length1;
                                // A series without render data ends the whole transformation here,
                                // so the remaining bars and groups get no rectangles.
                                if (items[j].m_barRenderData == null) { return; }
                                items[j].m_barRenderData.barRectangles.Add(new RectangleRD(horizontal1, vertical1, length1, vertical2));
                            }
                            else
                            {
                                // On a reversed X axis, negative segments grow to the right, so
                                // the width is the new pixel minus the current end.
                                length1 = (axisX.TransformValueRelative(dSumMin) - horizontal1);

                                if (transformRectangle != null)
                                {
                                    if (float.IsNaN(length1))
                                    {
                                        if (dSumMin <= transformRectangle.MinValueX)
                                        {
                                            length1 = 0;
                                            horizontal1 = (int)transformRectangle.PixelRect.Left;
                                        }
                                        else
                                        {
                                            length1 = transformRectangle.PixelRect.Right - horizontal1;
                                        }
                                    }
                                    else
                                    if (transformRectangle.MaxValueX <= dSumMin)
                                    {
                                        length1 = 0;
                                    }
                                }
                                length1 = (int)length1;
                                // The start is truncated to a whole pixel as well as the width,
                                // before the stack end advances.
                                horizontal1 = (int)horizontal1;
                                items[j].m_barRenderData.barRectangles.Add(new RectangleRD(horizontal1, vertical1, length1, vertical2));
                                horizontal1 += length1;
                            }
                        }
                        items[j].m_barRenderData.indexes.Add(key.indexes[j]);
                        // The stored value is this bar's own contribution, not the running sum.
                        items[j].m_barRenderData.yValues.Add(tempValue);
                    }
                }
                else if (m_viewXY.m_barViewOptions.m_enumStacking == BarsStacking.StackStretchToSum)
                {
                    // The stack starts one pixel past the base-level pixel, truncated to an
                    // integer, and one pixel back when the Y axis is reversed.
                    horizontal2 = (int)(mapped + 1);
                    if (axisY.m_bReversed)
                    {
                        horizontal2--;
                    }
                    Double dValueRel = 0;
                    Double dSum = 0.0;

                    if (m_viewXY.m_barViewOptions.m_enumGrouping == BarsGrouping.ByIndexFitWidth)
                    {
                        vertical1 = key.horizontal - iSpacing / 2f;
                        vertical2 = iSpacing;
                    }

                    for (int j = 0; j < nGroupItemCount; j++)
                    {
                        if (m_viewXY.m_barViewOptions.m_enumGrouping != BarsGrouping.ByIndexFitWidth)
                        {
                            vertical1 = key.horizontal - items[j].m_iBarThickness / 2f;
                            vertical2 = items[j].m_iBarThickness;
                        }
                        Double tempValue = key.yvalues[j].Value - items[j].m_dBaseLevel;
                        if (tempValue < 0)
                        {
                            // Negative values count by magnitude, in line with the absolute total
                            // that Process builds.
                            tempValue = -tempValue;
                        }
                        dSum += tempValue;
                        // A group whose total is zero or negligible maps every segment end to 0,
                        // which gives zero-length segments and avoids dividing by zero.
                        if (key.total <= Double.Epsilon)
                        {
                            dValueRel = 0;
                        }
                        else
                        {
                            dValueRel = (dSum * m_viewXY.m_barViewOptions.m_dStackSum) / key.total;
                        }
                        if (!axisX.m_bReversed)
                        {
                            // The segment runs from the current end to the pixel of the scaled
                            // running sum, and the end then advances by its width.
                            length2 = (axisX.TransformValueRelative(dValueRel) - horizontal2);
                            if (transformRectangle != null)
                            {
                                // NaN mapping under a rectangle: a sum below the minimum gives
                                // zero width at the left edge; otherwise the segment reaches the
                                // right edge.
                                if (float.IsNaN(length2))
                                {
                                    if (dValueRel < transformRectangle.MinValueX)
                                    {
                                        length2 = 0;
                                        horizontal2 = transformRectangle.PixelRect.Left;
                                    }
                                    else
                                    {
                                        length2 = (int)(transformRectangle.PixelRect.Right - horizontal2);
                                    }
                                }
                            }
                            items[j].m_barRenderData.barRectangles.Add(new RectangleRD(horizontal2, vertical1, length2, vertical2));
                            horizontal2 += length2;
                        }
                        else
                        {
                            // On a reversed axis, the new end is computed first, and the width is
                            // the distance back to the previous end kept in p.
                            float p = horizontal2;
                            horizontal2 = axisX.TransformValueRelative(dValueRel);
                            length2 = p - horizontal2;
                            if (transformRectangle != null)
                            {
                                // If the new end maps to NaN, it is clamped to the right edge with
                                // zero width, or to the left edge with the width measured back to
                                // p.
                                if (float.IsNaN(horizontal2))
                                {
                                    if (dValueRel <= transformRectangle.MinValueX)
                                    {
                                        horizontal2 = transformRectangle.PixelRect.Right;
                                        length2 = 0;
                                    }
                                    else
                                    {
                                        horizontal2 = transformRectangle.PixelRect.Left;
                                        length2 = (int)(p - horizontal2);
                                    }
                                }
                            }
                            items[j].m_barRenderData.barRectangles.Add(new RectangleRD(horizontal2, vertical1, length2, vertical2));
                        }
                        // The absolute value is recorded for the bar, matching the rectangle just
                        // added.
                        items[j].m_barRenderData.yValues.Add(tempValue);
                        items[j].m_barRenderData.indexes.Add(key.indexes[j]);
                    }
                }
                // After the first group, the fit-width thickness is no longer recomputed.
                nBarCount++;
            }
        }

        /// <summary>
        /// Places each group along the Y axis by storing a pixel centre in its horizontal field,
        /// and returns the per-group thickness. The return is -1 when grouping is by location or
        /// when there are no items.
        /// </summary>
        private int ProcessBars(Axes.AxisY axisY, int iItems, List<Processing2> processing, int iSpacing)
        {
            int barThickness = -1;
            if (m_viewXY.m_barViewOptions.m_enumGrouping == BarsGrouping.ByLocation)
            {
                // By location, groups are sorted in ascending order, and each centre is the
                // rounded Y-axis pixel of its location.
                Comparison<Processing2> comp = delegate (Processing2 a, Processing2 b) { return ((a.location < b.location) ? -1 : ((a.location > b.location) ? 1 : 0)); };
                processing.Sort(comp);
                for (int i = 0; i < iItems; i++)
                {
                    processing[i].horizontal = MathRoutines.RoundToInt(axisY.TransformValueRelative(processing[i].location));
                }
            }
            else if (m_viewXY.m_barViewOptions.m_enumGrouping == BarsGrouping.ByIndex)
            {
                if (iItems > 0)
                {
                    // By index, the plot height between the top and bottom margins is split
                    // evenly. A height of 500, margins of 50 and 4 items give slots of 100 and
                    // centres at 100, 200, 300 and 400.
                    barThickness = (m_height - m_viewXY.m_iMarginTop - m_viewXY.m_iMarginBottom) / iItems;
                    for (int i = 0; i < iItems; i++)
                    {
                        processing[i].horizontal = m_viewXY.m_iMarginTop + i * barThickness + barThickness / 2;
                    }
                }
            }
            else if (m_viewXY.m_barViewOptions.m_enumGrouping == BarsGrouping.ByIndexFitWidth)
            {
                if (iItems > 0)
                {
                    int iCurrPos = m_viewXY.m_iMarginTop + m_viewXY.m_barViewOptions.m_iIndexGroupFitSideMargins;

                    // Fit-width also subtracts the gaps between groups and both side margins, then
                    // one more pixel per slot. Height 500, margins 50, gap 10, side margins 5 and
                    // 4 items: (400 - 30 - 10) / 4 - 1 = 89.
                    barThickness = (m_height - m_viewXY.m_iMarginTop - m_viewXY.m_iMarginBottom - m_viewXY.m_barViewOptions.m_iIndexGroupingFitGroupDistance * (iItems - 1) - m_viewXY.m_barViewOptions.m_iIndexGroupFitSideMargins * 2) / iItems - 1;

                    if (axisY.m_bReversed)
                    {
                        // On a reversed Y axis, placement starts from iSpacing less the side
                        // margin and moves toward smaller coordinates.
                        iCurrPos = iSpacing - m_viewXY.m_barViewOptions.m_iIndexGroupFitSideMargins;
                    }
                    for (int i = 0; i < iItems; i++)
                    {
                        if (axisY.m_bReversed)
                        {
                            processing[i].horizontal = iCurrPos - barThickness / 2;
                            iCurrPos -= barThickness + m_viewXY.m_barViewOptions.m_iIndexGroupingFitGroupDistance + 1;
                        }
                        else
                        {
                            // Each centre is half a slot past the current position, and the next
                            // slot begins one thickness plus the gap plus one pixel later. From
                            // 55, the centres are 99, 199 and so on.
                            processing[i].horizontal = iCurrPos + barThickness / 2;
                            iCurrPos += barThickness + m_viewXY.m_barViewOptions.m_iIndexGroupingFitGroupDistance + 1;
                        }
                    }
                }
            }
            return barThickness;
        }

        /// <summary>
        /// Appends groups to processing and returns its new count. By location, there is one group
        /// per distinct location across all series, in ascending order. Otherwise, there is one
        /// group per index below nCount that at least one series has a value for. Each group
        /// collects values, source indexes and series in parallel lists, sums thickness, and adds
        /// the absolute value less the base level to total.
        /// </summary>
        private int Process(List<BarSeries> barSeries, int nCount, ref List<Processing2> processing)
        {
            if (m_viewXY.m_barViewOptions.m_enumGrouping == BarsGrouping.ByLocation)
            {
                List<double> locations = new List<double>();
                foreach (Arction.Wpf.ChartingMVVM.SeriesXY.BarSeries barSery in barSeries)
                {
                    if (barSery.m_aValues != null)
                    {
                        int nValues = barSery.m_aValues.Length;
                        for (int idx = 0; idx < nValues; idx++)
                        {
                            double location = barSery.m_aValues[idx].Location;
                            // Duplicates are found by exact double equality in a linear search, so
                            // nearly equal locations make separate groups.
                            if (locations.IndexOf(location) < 0)
                            {
                                locations.Add(location);
                            }
                        }
                    }
                }
                locations.Sort();

                int n = locations.Count;
                for (int i = 0; i < n; i++)
                {
                    Processing2 state = new Processing2();

                    state.location = locations[i];

                    foreach (Arction.Wpf.ChartingMVVM.SeriesXY.BarSeries barSery in barSeries)
                    {
                        if (barSery.m_aValues != null)
                        {
                            int nValues = barSery.m_aValues.Length;
                            for (int idx = 0; idx < nValues; idx++)
                            {
                                // Each series adds at most its first value at this location; the
                                // break stops the scan at the first match.
                                if (barSery.m_aValues[idx].Location == state.location)
                                {
                                    double tempValue = barSery.m_aValues[idx].Value - barSery.m_dBaseLevel;

                                    state.yvalues.Add(barSery.m_aValues[idx]);
                                    state.indexes.Add(idx);
                                    state.values.Add(barSery);
                                    // The group thickness is the sum of the series thicknesses, as
                                    // in the index path and in the zoomed overload.
                                    state.thickness += barSery.m_iBarThickness;
                                    if (tempValue < 0)
                                    {
                                        state.total += -tempValue;
                                        break;
                                    }
                                    else
                                    {
                                        state.total += tempValue;
                                        break;
                                    }
                                }
                            }
                        }
                    }

                    processing.Add(state);
                }
            }
            else
            {
                int barSeriesCount = barSeries.Count;
                for (int idx = 0; idx < nCount; idx++)
                {
                    bool bExists = false;
                    for (int sIdx = 0; sIdx < barSeriesCount; sIdx++)
                    {
                        BarSeries barSery = barSeries[sIdx];
                        // Series shorter than the current index are skipped, so a group holds only
                        // the series that reach that index.
                        if (idx >= barSery.m_aValues.Length)
                        {
                            continue;
                        }
                        double location = idx;
                        bExists = false;
                        int nList = processing.Count;
                        double tempValue = barSery.m_aValues[idx].Value - barSery.m_dBaseLevel;
                        // Looks for an existing group for this index by linear search and joins
                        // the first match.
                        for (int i = 0; i < nList; i++)
                        {
                            Processing2 state = processing[i];
                            if (state.location == location)
                            {
                                bExists = true;
                                state.yvalues.Add(barSery.m_aValues[idx]);
                                state.indexes.Add(idx);
                                state.values.Add(barSery);
                                state.thickness += barSery.m_iBarThickness;
                                if (tempValue < 0)
                                {
                                    state.total += -tempValue;
                                    break;
                                }
                                else
                                {
                                    state.total += tempValue;
                                    break;
                                }
                            }
                        }
                        // No group yet for this index, so this series starts one.
                        if (!bExists)
                        {
                            Processing2 state = new Processing2();
                            state.location = location;
                            state.yvalues.Add(barSery.m_aValues[idx]);
                            state.indexes.Add(idx);
                            state.values.Add(barSery);
                            state.thickness += barSery.m_iBarThickness;
                            if (tempValue < 0)
                            {
                                state.total += -tempValue;
                            }
                            else
                            {
                                state.total += tempValue;
                            }
                            processing.Add(state);
                        }
                    }
                }
            }
            return processing.Count;
        }

        /// <summary>
        /// Same grouping as the other overload, except that grouping by location keeps only
        /// locations within the inclusive zoom range from xMinZoomed to xMaxZoomed. Grouping by
        /// index ignores the range.
        /// </summary>
        private int Process(List<BarSeries> barSeries, int nCount, ref List<Processing2> processing, double xMinZoomed, double xMaxZoomed)
        {
            if (m_viewXY.m_barViewOptions.m_enumGrouping == BarsGrouping.ByLocation)
            {
                List<double> locations = new List<double>();
                foreach (Arction.Wpf.ChartingMVVM.SeriesXY.BarSeries barSery in barSeries)
                {
                    if (barSery.m_aValues != null)
                    {
                        int nValues = barSery.m_aValues.Length;
                        for (int idx = 0; idx < nValues; idx++)
                        {
                            double location = barSery.m_aValues[idx].Location;

                            // Locations outside the zoom range never become groups, so their
                            // values are left out entirely.
                            if (xMinZoomed <= location && location <= xMaxZoomed && locations.IndexOf(location) < 0)
                            {
                                locations.Add(location);
                            }
                        }
                    }
                }
                locations.Sort();
                
                int n = locations.Count;
                for (int i = 0; i < n; i++)
                {
                    Processing2 state = new Processing2();

                    state.location = locations[i];
                    
                    foreach (Arction.Wpf.ChartingMVVM.SeriesXY.BarSeries barSery in barSeries)
                    {
                        if (barSery.m_aValues != null)
                        {
                             int nValues = barSery.m_aValues.Length;
                            for (int idx = 0; idx < nValues; idx++)
                            {
                                // Only the first value of each series at this location joins the
                                // group.
                                if (barSery.m_aValues[idx].Location == state.location)
                                {
                                    state.yvalues.Add(barSery.m_aValues[idx]);
                                    state.indexes.Add(idx);
                                    state.values.Add(barSery);
                                    state.thickness += barSery.m_iBarThickness;
                                    Double tempValue = barSery.m_aValues[idx].Value - barSery.m_dBaseLevel;
                                    if (tempValue < 0)
                                    {
                                        state.total += -tempValue;
                                        break;
                                    }
                                    else
                                    {
                                        state.total += tempValue;
                                        break;
                                    }
                                }
                            }
                        }
                    }

                    processing.Add(state);
                }
            }
            else
            {
                for (int idx = 0; idx < nCount; idx++)
                {
                    bool bExists = false;
                    for (int sIdx = 0, nBars = barSeries.Count; sIdx < nBars; sIdx++)
                    {
                        BarSeries barSery = barSeries[sIdx];
                        // Series with fewer values than the current index take no part in that
                        // index's group.
                        if (idx >= barSery.m_aValues.Length)
                        {
                            continue;
                        }
                        double location = idx;
                        if (m_viewXY.m_barViewOptions.m_enumGrouping == BarsGrouping.ByLocation)
                        {
                            location = barSery.m_aValues[idx].Location;
                        }
                        int nList = processing.Count;
                        double tempValue = barSery.m_aValues[idx].Value - barSery.m_dBaseLevel;
                        // Joins an existing group for this location when there is one; otherwise a
                        // new group is created below.
                        for (int i = 0; i < nList; i++)
                        {
                            Processing2 state = processing[i];
                            if (state.location == location)
                            {
                                bExists = true;
                                state.yvalues.Add(barSery.m_aValues[idx]);
                                state.indexes.Add(idx);
                                state.values.Add(barSery);
                                state.thickness += barSery.m_iBarThickness;
                                if (tempValue < 0)
                                {
                                    state.total += -tempValue;
                                    break;
                                }
                                else
                                {
                                    state.total += tempValue;
                                    break;
                                }
                            }
                        }
                        if (!bExists)
                        {
                            Processing2 state = new Processing2();
                            state.location = location;
                            state.yvalues.Add(barSery.m_aValues[idx]);
                            state.indexes.Add(idx);
                            state.values.Add(barSery);
                            state.thickness += barSery.m_iBarThickness;
                            if (tempValue < 0)
                            {
                                state.total += -tempValue;
                            }
                            else
                            {
                                state.total += tempValue;
                            }
                            processing.Add(state);
                        }
                    }
                }
            }
            return processing.Count;
        }

        #region IChartNode Members

        [EditorBrowsable(EditorBrowsableState.Never)]
        public object[] GetAndResetMappingSpeedResults()
        {
            if (m_rd is RenderingEngine11.RenderingEngine11)
            {
                return (m_rd as RenderingEngine11.RenderingEngine11).GetAndResetMappingMeasData().Cast<object>().ToArray();
            }
            else
            { return new object[0]; }
        }

        #region ---------- general ----------

        /// <summary>
        /// Gets The window handle that the chart is drawn upon.
        /// </summary>
        public IntPtr Handle
        {
            get
            {
                // Uses the window that hosts the control when there is one.
                Window parent = Window.GetWindow(this);
                if (parent != null)
                {
                    return (new System.Windows.Interop.WindowInteropHelper(parent)).Handle;
                }
                else
                {
                    // Otherwise walks up the parent chain until an ancestor resolves to a window,
                    // and returns zero when none does.
                    FrameworkElement parentElem = (FrameworkElement)Parent;
                    while (parent == null && parentElem != null)
                    {
                        parent = Window.GetWindow(parentElem);
                        if (parent != null)
                        {
                            break;
                        }
                        parentElem = (FrameworkElement)parentElem.Parent;
                    }
                    if (parent != null)
                    {
                        return (new System.Windows.Interop.WindowInteropHelper(parent)).Handle;
                    }
                }
                return IntPtr.Zero;
            }
        }
        #endregion
        #endregion

        /// <summary>
        /// Converts a touch position to chart pixels with the width and height proportions, and
        /// mirrors X for right-to-left layout. Proportion 1.5 and X 100 give 150, or 800 - 150 =
        /// 650 when the width is 800.
        /// </summary>
        private PointDouble ConvertTouchPoint(TouchPoint touchPoint)
        {
            PointDouble ent = default(PointDouble);
            if (FlowDirection == FlowDirection.RightToLeft)
            {
                ent.X = m_width - touchPoint.Position.X * m_widthProportion;
            }
            else
            {
                ent.X = touchPoint.Position.X * m_widthProportion;
            }
            ent.Y = touchPoint.Position.Y * m_heightProportion;
            return ent;
        }

        /// <summary>
        /// Starts or continues a 2D touch. The first touch of a gesture runs OnLoadedForView and
        /// sets bMultiTouch, so that happens once per gesture.
        /// </summary>
        private void OnTouchDown2D(int pointerIndex, ref bool bMultiTouch, float x, float y)
        {
            if (bMultiTouch == false)
            {
                OnLoadedForView();
                bMultiTouch = true;
            }
            if (m_viewXY.m_zoomPanOptions.m_bMultiTouchPanEnabled)
            {
                // Empty axis lists are passed to the view's mouse handlers.
                List<Axes.AxisX> axesX = new List<Axes.AxisX>(1);
                List<Axes.AxisY> axesY = new List<Axes.AxisY>(1);
                // After a cancelled move, panning restarts from the last known position and the
                // stored move position is cleared. Otherwise a plain mouse-down starts at the
                // origin.
                if (m_TouchMoveCancelled)
                {
                    m_TouchMoveCancelled = false;
                    m_previousX = m_lastX;
                    m_previousY = m_lastY;
                    m_viewXY.OnMouseDown(axesX, axesY, true, (int)m_previousX, (int)m_previousY);
                    m_previousTouchMovePosition.X = 0;
                    m_previousTouchMovePosition.Y = 0;
                }
                else
                {
                    m_viewXY.OnMouseDown(axesX, axesY, false, 0, 0);
                }
                // A non-zero position immediately sends a move from the previous point to the
                // touch point.
                if (x != 0 || y != 0)
                {
                    m_viewXY.OnMouseMove((int)m_previousX, (int)m_previousY, (int)x, (int)y, false, axesX, axesY);
                }
            }
        }

        /// <summary>
        /// On the first touch of a gesture, increments the disable-drawing counter under the
        /// drawing lock; InternalInvalidateVisual skips redraws while it is non-zero.
        /// </summary>
        private void OnTouchDown3D(ref bool bMultiTouch, PointInt mousePosition, bool bLeftButtonPressed)
        {
            if (!bMultiTouch)
            {
                lock (m_lockDrawing)
                {
                    m_nDisableDrawing++;
                }
                bMultiTouch = true;
            }
            // A pending pan request starts a pan at the touch and is then cleared; without one, a
            // pressed left button turns the touch into a move.
            if (m_bPanOnMouseMove)
            {
                m_returnToZoom.OnMouseDown(mousePosition.X, mousePosition.Y, Arction.Wpf.ChartingMVVM.Views.View3D.UserInteractiveDeviceButtonAction3D.Pan);
                m_bPanOnMouseMove = false;
            }
            else
            {
                if (bLeftButtonPressed)
                {
                    m_returnToZoom.OnMouseMove(mousePosition.X, mousePosition.Y);
                }
            }
        }

        private void OnTouchDownPolar(ref bool bMultiTouch, float nMouseX, float nMouseY)
        {
            // Chooses the Smith view only for Smith charts and the polar view otherwise.
            ViewRoundBase view = null;
            switch (m_chartType)
            {
                case ActiveView.ViewPolar:
                    view = m_viewPolar;
                    break;
                case ActiveView.ViewSmith:
                    view = m_viewSmith;
                    break;
                default:
                    view = m_viewPolar;
                    break;
            }
            if (!bMultiTouch)
            {
                OnLoadedForView();
                bMultiTouch = true;
            }
            // A pending pan starts with a mouse-down at the last position, and each call forwards
            // a move to the current touch point.
            if (m_bPanOnMouseMove)
            {
                view.OnMouseDown(m_lastX, m_lastY);
                m_bPanOnMouseMove = false;
            }
            view.OnMouseMove(nMouseX, nMouseY);
        }

        /// <summary>
        /// Handles a two-finger move in the XY view and sets bZoomed from whether the view
        /// auto-scaled Y.
        /// </summary>
        private void OnTouchMove2D(ref bool bZoomed, double distanceBetweenFingers, ref bool bMultiTouch)
        {
            if (!bMultiTouch)
            {
                // Before multi-touch is active, scaling happens only when the fingers move in
                // opposite directions on both axes. For example, one finger moves right and down
                // while the other moves left and up.
                int nSignX0 = Math.Sign(m_aTouchPosition[0].X - m_aPrevTouchPosition[0].X);
                int nSignX1 = Math.Sign(m_aTouchPosition[1].X - m_aPrevTouchPosition[1].X);
                int nSignY0 = Math.Sign(m_aTouchPosition[0].Y - m_aPrevTouchPosition[0].Y);
                int nSignY1 = Math.Sign(m_aTouchPosition[1].Y - m_aPrevTouchPosition[1].Y);
                if (nSignX0 != nSignX1 && nSignY0 != nSignY1)
                {
                    m_viewXY.OnTouchScale(m_aTouchPosition[0], m_aTouchPosition[1], distanceBetweenFingers);
                    bZoomed = m_viewXY.m_bCalledAutoScaleY;
                }
            }
            else
            {
                m_viewXY.OnTouchScale(m_aTouchPosition[0], m_aTouchPosition[1], distanceBetweenFingers);
                bZoomed = m_viewXY.m_bCalledAutoScaleY;
            }

            // Stores the current finger positions, so the next call compares directions against
            // this move.
            m_aPrevTouchPosition[0] = m_aTouchPosition[0];
            m_aPrevTouchPosition[1] = m_aTouchPosition[1];

            // Multi-touch stays on only while neither OpenGL chart reference is set.
            bMultiTouch = bMultiTouch && m_viewXY.m_openGLChart == null && m_viewXY.m_openGLEChart == null;
            m_viewXY.TouchWasStationary();
        }

        /// <summary>
        /// Copies the zoom and pan touch switches of the active view into the ref arguments. The
        /// result is false, with the arguments unchanged, when that view or its options are null.
        /// Polar and Smith always enable both, and other chart types leave the arguments unchanged
        /// and return true.
        /// </summary>
        private bool ReadMultiTouchStatus(ref bool bMultiTouchZoomEnabled, ref bool bMultiTouchPanEnabled)
        {
            switch (m_chartType)
            {
                case ActiveView.ViewXY:
                    if (m_viewXY == null || m_viewXY.m_zoomPanOptions == null)
                    {
                        return false;
                    }

                    Arction.Wpf.ChartingMVVM.Views.ViewXY.ZoomPanOptions viewXyOptions = m_viewXY.ZoomPanOptions;
                    bMultiTouchZoomEnabled = viewXyOptions.m_bMultiTouchZoomEnabled;
                    bMultiTouchPanEnabled = viewXyOptions.m_bMultiTouchPanEnabled;
                    break;
                case ActiveView.View3D:
                    if (m_view3D == null || m_view3D.m_zoomPanOptions == null)
                    {
                        return false;
                    }
                    bMultiTouchZoomEnabled = m_view3D.m_zoomPanOptions.m_bMultiTouchZoomEnabled;
                    bMultiTouchPanEnabled = m_view3D.m_zoomPanOptions.m_bMultiTouchPanEnabled;
                    break;
                case ActiveView.ViewPie3D:
                    if (m_viewPie3D == null || m_viewPie3D.m_zoomPanOptions == null)
                    {
                        return false;
                    }
                    bMultiTouchZoomEnabled = m_viewPie3D.m_zoomPanOptions.m_bMultiTouchZoomEnabled;
                    bMultiTouchPanEnabled = m_viewPie3D.m_zoomPanOptions.m_bMultiTouchPanEnabled;
                    break;
                case ActiveView.ViewPolar:
                case ActiveView.ViewSmith:
                    bMultiTouchZoomEnabled = true;
                    bMultiTouchPanEnabled = true;
                    break;
            }
            return true;
        }

        /// <summary>
        /// Current frame count.
        /// </summary>
        public ulong FrameCount
        {
            get
            {
                // Without a rendering engine, the frame count is 0.
                if (m_rd == null)
                {
                    return 0;
                }
                else
                {
                    return m_rd.FrameCount;
                }
            }
        }

        /// <summary>
        /// Returns true if Hardware rendering is used.
        /// </summary>
        public bool IsUsingHardwareRendering()
        {
            if (m_rd == null)
            { return false; }
            return (m_rd.IsUsingHardwareRendering());
        }

        /// <summary>
        /// Initializes or reinitializes the rendering engine based on current option settings.
        /// </summary>
        public bool InitializeRenderingDevice(bool force = false)
        {
            // Do initialize if necessary
            if (m_renderOptions == null)
                return false;
            // The method returns true only when a non-null engine exists that is a different
            // instance from the one held before the call.
            var oldRDevice = m_rd;
            // The engine is rebuilt when forced, or when the requested device type differs from
            // the one in use.
            if (force || m_renderOptions.m_deviceType != rd_deviceTypeActual)
                createRenderingEngine();
            return m_rd != null && !ReferenceEquals(oldRDevice, m_rd);
        }

        internal void InternalSetHeadlessMode(bool mode)
        {
            // Setting the same mode again does nothing; otherwise the mode is stored and also
            // pushed to the current engine when there is one.
            if (m_headlessMode == mode)
                return;
            m_headlessMode = mode;
            if (m_rd != null)
                m_rd.HeadlessMode = mode;
        }

        /// <summary>
        /// Acts only in headless mode. The new width and height are converted from
        /// device-independent units to pixels and passed to the size-change logic.
        /// </summary>
        private static void OnWidthHeightChanged(DependencyObject obj, DependencyPropertyChangedEventArgs e)
        {
            LightningChart thisChart = obj as LightningChart;
            if(thisChart != null)
            {
                if(thisChart.m_headlessMode)
                {
                    // An unset size such as NaN is ignored.
                    if (double.IsNaN(thisChart.Width) || double.IsNaN(thisChart.Height))
                        return;
                    // Any other property is rejected with an exception, so this callback fits only
                    // the Width and Height properties.
                    if (e.Property == WidthProperty || e.Property == HeightProperty)
                    {
                        thisChart.SizeChangedBusinessLogic(DpiHelper.DipToPx(thisChart.Width, true), DpiHelper.DipToPx(thisChart.Height, false), false);
                    }
                    else
                        throw new ArgumentException("e");
                }
            }
        }

        internal void InternalInvalidateVisual()
        {
            // No redraw is requested while drawing is disabled.
            if (m_nDisableDrawing != 0)
                return;
            // The flag lets only one InvalidateVisual through until the flag is cleared.
            if(!m_bInvalidateVisualOutOfBand)
            {
                m_bInvalidateVisualOutOfBand = true;
                this.InvalidateVisual();
            }
        }

        // Stream it ouput if set.
        void WriteOutputStream()
        {
            // The size and format stay at their defaults when no frame is written, and the
            // recorded values then show that nothing went out.
            SizeInt outSize = new SizeInt();
            RenderingDefinitions.PixelFormat outFormat = 0;
            // A frame is captured and written only when another frame is allowed, an engine exists
            // and the stream is set and writable.
            if (CanWriteAdditionalFrame() && m_rd != null && m_streamOutput != null)
            {
                if (m_streamOutput.CanWrite)
                {
                    var data = m_rd.CaptureToByteArray(out outSize.Width, out outSize.Height, out outFormat);
                    m_streamOutput.Write(data, 0, data.Length);
                }
            }
            m_lastOutputStreamSize = outSize;
            m_lastOutputStreamFormat = outFormat;
        }

        /// <summary>
        /// Returns true only when the current user's key opens and its "reset" value is 1. A
        /// missing value reads as 0, and any exception leaves the result false.
        /// </summary>
        static internal bool GetLicenseInfoFromRegistry()
        {
            bool found = false;
            const string keyName = "Software\\Arction\\LightningChartPlusLicenseRegistry";
            Microsoft.Win32.RegistryKey baseKey = Microsoft.Win32.Registry.CurrentUser;
            Microsoft.Win32.RegistryKey myKey = null;
            try
            {
                if(baseKey != null)
                { 
                myKey = baseKey.OpenSubKey(keyName,false); // No write permission needed
                    if(myKey != null)
                    {
                        int value = (int)myKey.GetValue("reset", 0);
                        if (value == 1)
                            found = true;
                    }
                }
            }catch
            {
                //Swallow errors here, just leave found as it is as there is no registry value.
            }finally
            {
                // Both registry keys are disposed whether or not the read succeeded.
                if(myKey != null)
                myKey.Dispose();
                if(baseKey != null)
                baseKey.Dispose();
            }
            return found;
        }
    }
}
