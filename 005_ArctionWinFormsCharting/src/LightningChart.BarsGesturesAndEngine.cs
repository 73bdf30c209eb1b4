/*
 * Turns bar series values into grouped bar rectangles, handles multi-touch zoom, pan and rotate
 * gestures for the XY, 3D, polar and Smith views, and exposes rendering-engine setup and capture
 * helpers. Bar layout happens in three stages that share eexfl group objects. CollectBarGroups or
 * CollectBarGroupsInRange gathers each series' values into groups keyed by location or index.
 * CalculateGroupPositions then stores each group's centre pixel in kdlbl. CalculateBarRectangles
 * reads those centres and appends a rectangle, height and value index per bar to each series'
 * qqfug lists. The gesture handlers share the chart's gesture state fields, and each runs its
 * one-time start step only while the caller's ref flag is still false.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Design;
using System.Windows.Forms;
using System.IO;
using System.Drawing.Imaging;

using Arction.WinForms.Charting;
using Arction.WinForms.Charting.Axes;
using Arction.WinForms.Charting.Fills;
using Arction.WinForms.Charting.Views;
using Arction.WinForms.Charting.Views.View2D;
using Arction.WinForms.Charting.Instruments;
using Arction.WinForms.Charting.Views.ViewXY;
using Arction.WinForms.Charting.Views.ViewXY.Tools;
using Arction.WinForms.Charting.Annotations;
using Arction.WinForms.Charting.LegendBoxes;
using Arction.WinForms.Charting.Markers;
using Arction.WinForms.Charting.Positions;
using Arction.WinForms.Charting.SeriesXY;

using Arction.DirectX;

using Arction.RenderingEngine;
using Arction.RenderingEngine11;
using Arction.RenderingEngine9;
using Arction.RenderingDefinitions;

using Arction.WinForms.Charting.Views.View3D;
using Arction.WinForms.Charting.Views.ViewPie3D;
using Arction.WinForms.Charting.Views.ViewPolar;
using Arction.WinForms.Charting.Views.ViewSmith;
using Arction.WinForms.Charting.Views.ViewRound;
using Arction.WinForms.Charting.Views.ViewPie3D.Slices;
using System.Collections.Concurrent;

namespace Arction.WinForms.Charting
{
    public sealed partial class LightningChart : UserControl, IChartNode, IChartNodeInt
    {
        #region Bars and gestures
        /// <summary>
        /// Method to calculate bar locations.
        /// </summary>
        /// <param name="axisX"></param>
        /// <param name="axisY"></param>
        /// <param name="order"></param>
        /// <param name="groupIndex"></param>
        /// <param name="groups"></param>
        /// <param name="groupWidth"></param>
        /// <param name="fillPosition"></param>
        private void CalculateBarRectangles(AxisX axisX, AxisY axisY, int order, float groupIndex, List<eexfl> groups, int groupWidth, eexgc fillPosition = null)
        {
            //Bars stacking.
            int index = 0;
            // barSize is only assigned for the first group in ByIndexFitWidth mode, so that first
            // group's bar count sets the bar width used for every later group.
            int barSize = 0;
            float barCoordinateX = 0f;
            float locationY = 0f;
            float sizeX = 0f;
            float barbottom = 0f;
            float locationX;

            // The incoming order argument is replaced by the group count, so the loop always
            // visits every group in the list.
            order = (int)groups.Count;
            for (int i = 0; i < order; i++)
            {
                var Group = groups[i];
                // kdlbk holds the series of each bar in the group, and kdlbi and kdlbj hold the
                // matching values and value indices at the same positions.
                int barCount = Group.kdlbk.Count;

                // Example: groupWidth 100, three bars, spacing 5 gives (100 - 2*5) / 3 = 30 pixels
                // per bar, and kdlbm becomes 90. The integer division drops any remainder.
                if ((this.m_viewXY.m_barViewOptions.m_enumGrouping == BarsGrouping.ByIndexFitWidth) && (index == 0))
                {
                    barSize = (groupWidth - ((barCount - 1) * this.m_viewXY.m_barViewOptions.m_iBarSpacing)) / barCount;
                    Group.kdlbm = barSize * barCount;
                }

                // max2 starts at the axis minimum and is replaced by acfog when a fillPosition is
                // supplied; it serves as the fixed base value when the base level stays at the
                // axis minimum.
                double max2 = axisX.m_dMinimum;

                if (fillPosition != null)
                {
                    max2 = fillPosition.acfog;
                }

                // Layer places the bars of a group side by side across the group axis, each bar
                // running from its own base level along axisX.
                if (this.m_viewXY.m_barViewOptions.m_enumStacking == BarsStacking.Layer)
                {
                    // barCoordinateX is the starting edge of the first bar across the group axis,
                    // found by centring the group's total bar span on kdlbl.
                    if (this.m_viewXY.m_barViewOptions.m_enumGrouping == BarsGrouping.ByIndexFitWidth)
                    {
                        if (axisY.m_bReversed)
                        {
                            // Reversed example: kdlbl 200, three 30-pixel bars, spacing 5 gives a
                            // span of 100, so the start is 200 + (50 - 30) = 220 and later bars
                            // step down to 185 and 150.
                            barCoordinateX = Group.kdlbl + ((((barCount * barSize) + ((barCount - 1) * this.m_viewXY.m_barViewOptions.m_iBarSpacing)) / 2) - barSize);
                        }
                        else
                        {
                            // Example: kdlbl 200 and a span of 3*30 + 2*5 = 100 give a start of
                            // 150; later bars move up by 35 to 185 and 220.
                            barCoordinateX = Group.kdlbl - ((((barCount * barSize) + ((barCount - 1) * this.m_viewXY.m_barViewOptions.m_iBarSpacing)) / 2));
                        }
                    }
                    else if (axisY.m_bReversed)
                    {
                        // Without FitWidth the span uses kdlbm, the summed series thicknesses, and
                        // the reversed start backs off by the average thickness kdlbm / count.
                        barCoordinateX = Group.kdlbl + (((Group.kdlbm + ((barCount - 1) * this.m_viewXY.m_barViewOptions.m_iBarSpacing)) / 2) - (Group.kdlbm / Group.kdlbk.Count));
                    }
                    else
                    {
                        barCoordinateX = Group.kdlbl - (((Group.kdlbm + ((barCount - 1) * this.m_viewXY.m_barViewOptions.m_iBarSpacing)) / 2));
                    }

                    //Bar base level.
                    if (this.m_viewXY.m_barViewOptions.m_bBaseLevelKeepAxisAtMinimum)
                    {
                        // With the base level kept at the axis minimum, one base coordinate is
                        // computed once per group and copied back into groupIndex for every bar.
                        groupIndex = axisX.mhwpr(max2, false, null);

                    }

                    // The copy is needed because groupIndex is rewritten inside the bar loop when
                    // per-series base levels are used.
                    float groupIndexCopy = groupIndex;

                    for (int t = 0; t < barCount; t++)
                    {
                        if (this.m_viewXY.m_barViewOptions.m_bBaseLevelKeepAxisAtMinimum)
                        {
                            groupIndex = groupIndexCopy;
                        }
                        else
                        {
                            // Otherwise each bar's base coordinate comes from its own series'
                            // m_dBaseLevel.
                            groupIndex = axisX.mhwpr(Group.kdlbk[t].m_dBaseLevel, false, null);
                        }

                        // barbottom is the bar's thickness across the group axis: the shared
                        // fitted width in FitWidth mode, or the series' own thickness.
                        if (this.m_viewXY.m_barViewOptions.m_enumGrouping == BarsGrouping.ByIndexFitWidth)
                        {
                            barbottom = barSize;
                        }
                        else
                        {
                            barbottom = Group.kdlbk[t].m_iBarThickness;
                        }

                        // In Layer mode the far end of the bar is the value plus the series base
                        // level, and that sum is also what is stored in elxsm.
                        double barHeight = Group.kdlbi[t].Value + Group.kdlbk[t].m_dBaseLevel;

                        float bottomBarY = 0f;

                        if (fillPosition != null)
                        {
                            // With a fillPosition the end coordinate comes from axisX.mhwps, which
                            // receives the acfoi and acfoj values, qqgtr.grqcx and the width, left
                            // and right edges of acfol.
                            bottomBarY = (float)axisX.mhwps(max2, fillPosition.acfoi, fillPosition.acfoj, barHeight, axisX.qqgtr.grqcx, fillPosition.acfol.Width, fillPosition.acfol.Left, fillPosition.acfol.Right);
                        }
                        else
                        {
                            bottomBarY = axisX.mhwpr(barHeight, false, null);
                        }

                        // Both sign branches build the rectangle the same way; the bar always
                        // spans between the base coordinate and the end coordinate, whichever is
                        // larger.
                        if (0.0 <= barHeight)
                        {
                            // Example: base 100 and end 160 give a start of 99.5 and a length of
                            // 61, so the half-pixel offset makes the bar cover both end pixels.
                            if (bottomBarY > groupIndex)
                            {
                                locationY = groupIndex - 0.5f;
                                sizeX = (bottomBarY - groupIndex) + 1.0f;
                            }
                            else
                            {
                                // Example: end 40 and base 100 give a start of 39.5 and a length
                                // of 61.5; this side adds an extra half pixel.
                                locationY = bottomBarY - 0.5f;
                                sizeX = ((groupIndex - bottomBarY) + 1.0f) + 0.5f;
                            }

                            // A value of exactly zero collapses the bar length to zero, even when
                            // the base level would give a nonzero extent.
                            if (Group.kdlbi[t].Value == 0)
                            {
                                sizeX = 0;
                            }

                            // The rectangle is built as (position along axisX, position across the
                            // group, length, thickness), so length runs along axisX and thickness
                            // across the group axis.
                            Group.kdlbk[t].qqfug.elxsl.Add(new RectangleRD(locationY, barCoordinateX, sizeX, barbottom));

                            // The cursor moves to the next bar slot; in reversed order it steps
                            // backwards so the bars fill the span from the far edge.
                            if (axisY.m_bReversed == true)
                            {
                                if (this.m_viewXY.m_barViewOptions.m_enumGrouping == BarsGrouping.ByIndexFitWidth)
                                {
                                    barCoordinateX -= barSize + this.m_viewXY.m_barViewOptions.m_iBarSpacing;
                                }
                                else
                                {
                                    barCoordinateX -= barbottom + this.m_viewXY.m_barViewOptions.m_iBarSpacing;
                                }
                            }
                            else
                            {
                                barCoordinateX += barbottom + this.m_viewXY.m_barViewOptions.m_iBarSpacing;
                            }
                        }
                        else
                        {
                            if (bottomBarY > groupIndex)
                            {
                                locationX = groupIndex - 0.5f;
                                sizeX = (bottomBarY - groupIndex) + 1.0f;
                            }
                            else
                            {
                                locationX = bottomBarY - 0.5f;
                                sizeX = ((groupIndex - bottomBarY) + 1.0f) + 0.5f;
                            }

                            if (Group.kdlbi[t].Value == 0)
                            {
                                sizeX = 0;
                            }

                            Group.kdlbk[t].qqfug.elxsl.Add(new RectangleRD(locationX, barCoordinateX, sizeX, barbottom));

                            if (axisY.m_bReversed == true)
                            {
                                if (this.m_viewXY.m_barViewOptions.m_enumGrouping == BarsGrouping.ByIndexFitWidth)
                                {
                                    barCoordinateX -= barSize + this.m_viewXY.m_barViewOptions.m_iBarSpacing;
                                }
                                else
                                {
                                    barCoordinateX -= barbottom + this.m_viewXY.m_barViewOptions.m_iBarSpacing;
                                }
                            }
                            else
                            {
                                barCoordinateX += barbottom + this.m_viewXY.m_barViewOptions.m_iBarSpacing;
                            }
                        }
                        // elxsl, elxsm and elxso are appended together for every bar, which keeps
                        // the rectangle, height and value index lists of a series aligned by
                        // position.
                        Group.kdlbk[t].qqfug.elxsm.Add(barHeight);
                        Group.kdlbk[t].qqfug.elxso.Add(Group.kdlbj[t]);
                    }
                }
                else if (this.m_viewXY.m_barViewOptions.m_enumStacking == BarsStacking.Stack)
                {
                    // Stack mode keeps separate running totals for positive and negative bars, so
                    // positive segments grow away from zero on one side and negative segments on
                    // the other.
                    double valueYup = 0;
                    double valueYdown = 0;
                    sizeX = 0f;
                    // Both stacks start at the coordinate of value 0; locationY is the tip of the
                    // positive stack and bottomBarY the tip of the negative stack.
                    float bottomBarY = locationY = axisX.mhwpr(0d, false, null);

                    if (fillPosition != null)
                    {
                        // When zero maps to NaN and a fillPosition exists, the stacks start
                        // instead at whichever of acfog or acfoh has the smaller magnitude,
                        // meaning the one closer to zero.
                        if (float.IsNaN(locationY))
                        {
                            if (Math.Abs(fillPosition.acfog) < Math.Abs(fillPosition.acfoh))
                            {
                                bottomBarY = locationY = axisX.mhwpr(fillPosition.acfog, false, null);
                            }
                            else
                            {
                                bottomBarY = locationY = axisX.mhwpr(fillPosition.acfoh, false, null);
                            }
                        }
                    }

                    // In FitWidth mode every stacked bar in the group shares the full group width
                    // centred on kdlbl; otherwise each bar uses its own series thickness centred
                    // on kdlbl.
                    if (this.m_viewXY.m_barViewOptions.m_enumGrouping == BarsGrouping.ByIndexFitWidth)
                    {
                        barCoordinateX = Group.kdlbl - (groupWidth / 2.0f);
                        barbottom = groupWidth;
                    }

                    //Bars rendering, stacking
                    for (int j = 0; j < barCount; j++)
                    {
                        if (this.m_viewXY.m_barViewOptions.m_enumGrouping != BarsGrouping.ByIndexFitWidth)
                        {
                            barCoordinateX = Group.kdlbl - (Group.kdlbk[j].m_iBarThickness / 2.0f);
                            barbottom = Group.kdlbk[j].m_iBarThickness;
                        }

                        // Stack mode measures each bar from its series base level, so a value of 5
                        // with base level 2 adds 3 to the stack.
                        double barHeight = Group.kdlbi[j].Value - Group.kdlbk[j].m_dBaseLevel;

                        if (0d <= barHeight)
                        {
                            // Example: positive heights 2 and 3 give segments from the coordinate
                            // of 0 to that of 2, then from 2 to 5, with each segment starting
                            // where the previous one ended.
                            valueYup = valueYup + barHeight;

                            if (axisX.m_bReversed == false)
                            {
                                sizeX = axisX.mhwpr(valueYup, false, null) - locationY;

                                if (fillPosition != null)
                                {
                                    // A NaN length with a fillPosition is resolved against acfog:
                                    // at or below it the segment gets zero length and starts at
                                    // acfol's left edge, above it the segment runs to acfol's
                                    // right edge.
                                    if (float.IsNaN(sizeX))
                                    {
                                        if (valueYup <= fillPosition.acfog)
                                        {
                                            sizeX = 0;
                                            locationY = (int)fillPosition.acfol.Left;
                                        }
                                        else
                                        {
                                            sizeX = fillPosition.acfol.Right - locationY;
                                        }
                                    }
                                }


                                // Lengths are truncated to whole pixels before the next segment's
                                // start is derived, so consecutive segments meet exactly with no
                                // gap or overlap.
                                sizeX = (int)sizeX;

                                Group.kdlbk[j].qqfug.elxsl.Add(new RectangleRD(locationY, barCoordinateX, sizeX, barbottom));
                                locationY += sizeX;
                            }
                            else
                            {
                                // On a reversed axisX, positive values grow towards smaller
                                // coordinates, so the length is measured backwards and the start
                                // moves down before the rectangle is added.
                                sizeX = locationY - axisX.mhwpr(valueYup, false, null);

                                if (fillPosition != null)
                                {
                                    if (float.IsNaN(sizeX))
                                    {
                                        if (valueYup <= fillPosition.acfog)
                                        {
                                            sizeX = 0;
                                            // In the reversed case a segment at or below acfog
                                            // collapses at acfol's right edge.
                                            locationY = fillPosition.acfol.Right;
                                        }
                                        else
                                        {
                                            sizeX = locationY - fillPosition.acfol.Left;
                                        }
                                    }
                                }

                                sizeX = (int)sizeX;

                                locationY -= sizeX;

                                Group.kdlbk[j].qqfug.elxsl.Add(new RectangleRD(locationY, barCoordinateX, sizeX, barbottom));
                            }
                        }
                        else
                        {
                            // Negative heights accumulate into valueYdown, so each negative
                            // segment extends the negative stack further from zero.
                            valueYdown = valueYdown + barHeight;
                            if (axisX.m_bReversed == false)
                            {
                                // On a non-reversed axis the negative stack grows towards smaller
                                // coordinates: the length is the distance from the current tip
                                // back to the new total.
                                sizeX = bottomBarY - axisX.mhwpr(valueYdown, false, null);

                                if (fillPosition != null)
                                {
                                    if (float.IsNaN(sizeX))
                                    {
                                        if (valueYdown <= fillPosition.acfog)
                                        {
                                            sizeX = 0;
                                            bottomBarY = fillPosition.acfol.Right;
                                        }
                                        else
                                        {
                                            sizeX = bottomBarY - fillPosition.acfol.Right;
                                        }
                                    }
                                    else
                                    {
                                        // A coordinate that maps but whose total is at or beyond
                                        // acfoh gets zero length.
                                        if (fillPosition.acfoh <= valueYdown)
                                        {
                                            sizeX = 0;
                                        }
                                    }
                                }

                                sizeX = (int)sizeX;

                                // The tip moves first and the rectangle starts at the new tip, so
                                // the segment covers the pixels between the old tip and the new
                                // one.
                                bottomBarY -= sizeX;

                                // If the series has no qqfug object the method returns at once,
                                // and any groups after this one get no rectangles.
                                if (Group.kdlbk[j].qqfug == null)
                                    return;

                                Group.kdlbk[j].qqfug.elxsl.Add(new RectangleRD(bottomBarY, barCoordinateX, sizeX, barbottom));
                            }
                            else
                            {
                                // On a reversed axis the negative stack grows towards larger
                                // coordinates, so the rectangle starts at the current tip and the
                                // tip advances afterwards.
                                sizeX = axisX.mhwpr(valueYdown, false, null) - bottomBarY;

                                if (fillPosition != null)
                                {
                                    if (float.IsNaN(sizeX))
                                    {
                                        if (valueYdown <= fillPosition.acfog)
                                        {
                                            sizeX = 0;
                                            bottomBarY = (int)fillPosition.acfol.Left;
                                        }
                                        else
                                        {
                                            sizeX = fillPosition.acfol.Right - bottomBarY;
                                        }
                                    }
                                    else
                                    {
                                        if (fillPosition.acfoh <= valueYdown)
                                        {
                                            sizeX = 0;
                                        }
                                    }
                                }

                                sizeX = (int)sizeX;
                                // Only this branch also truncates the start coordinate to a whole
                                // pixel before building the rectangle.
                                bottomBarY = (int)bottomBarY;

                                Group.kdlbk[j].qqfug.elxsl.Add(new RectangleRD(bottomBarY, barCoordinateX, sizeX, barbottom));
                                bottomBarY += sizeX;
                            }
                        }

                        // elxso and elxsm are appended in this order here, but each list still
                        // gains exactly one entry per bar, so they stay aligned.
                        Group.kdlbk[j].qqfug.elxso.Add(Group.kdlbj[j]);
                        Group.kdlbk[j].qqfug.elxsm.Add(barHeight);
                    }
                }
                else if (this.m_viewXY.m_barViewOptions.m_enumStacking == BarsStacking.StackStretchToSum)
                {
                    //Round for displaying bars on (0, 0) location.
                    locationX = (int)(groupIndex + 1);
                    // The stack start is groupIndex + 1 truncated to an integer, one pixel lower
                    // when axisY is reversed; groupIndex is used unchanged from the caller in this
                    // mode.
                    if (axisY.m_bReversed == true)
                    {
                        locationX--;
                    }

                    // valueY is the scaled cumulative total that sets the tip of each segment, and
                    // unitedBarHeight is the unscaled running sum of absolute heights.
                    double valueY = 0;
                    double unitedBarHeight = 0d;

                    if (this.m_viewXY.m_barViewOptions.m_enumGrouping == BarsGrouping.ByIndexFitWidth)
                    {
                        barCoordinateX = Group.kdlbl - (groupWidth / 2.0f);
                        barbottom = groupWidth;
                    }

                    for (int t = 0; t < barCount; t++)
                    {
                        if (this.m_viewXY.m_barViewOptions.m_enumGrouping != BarsGrouping.ByIndexFitWidth)
                        {
                            barCoordinateX = Group.kdlbl - (Group.kdlbk[t].m_iBarThickness / 2.0f);
                            barbottom = Group.kdlbk[t].m_iBarThickness;
                        }

                        double barHeight = Group.kdlbi[t].Value - Group.kdlbk[t].m_dBaseLevel;

                        // Negative heights are taken as their absolute value, so every bar adds to
                        // one stack in the same direction.
                        if (barHeight < 0)
                        {
                            barHeight = -barHeight;
                        }

                        unitedBarHeight += barHeight;

                        // kdlbn is the group's sum of absolute heights; for a sum of zero every
                        // tip stays at value 0, which avoids dividing by zero.
                        if (Group.kdlbn <= Double.Epsilon)
                        {
                            valueY = 0d;
                        }
                        else
                        {
                            // Example: heights 1 and 3 give kdlbn 4; with m_dStackSum 100 the tips
                            // fall at 25 and 100, so the full stack always reaches the configured
                            // sum.
                            valueY = unitedBarHeight * this.m_viewXY.m_barViewOptions.m_dStackSum / Group.kdlbn;
                        }

                        if (axisX.m_bReversed == false)
                        {
                            // The segment runs from the previous tip to the coordinate of the new
                            // scaled total, and the tip then advances by that length.
                            sizeX = axisX.mhwpr(valueY, false, null) - locationX;

                            if (fillPosition != null)
                            {
                                if (float.IsNaN(sizeX))
                                {
                                    // A NaN length is resolved against acfog: below it the segment
                                    // collapses at acfol's left edge, otherwise it runs to acfol's
                                    // right edge.
                                    if (valueY < fillPosition.acfog)
                                    {
                                        sizeX = 0.0f;
                                        locationX = fillPosition.acfol.Left;
                                    }
                                    else
                                    {
                                        sizeX = (int)(fillPosition.acfol.Right - locationX);
                                    }
                                }
                            }

                            Group.kdlbk[t].qqfug.elxsl.Add(new RectangleRD(locationX, barCoordinateX, sizeX, barbottom));
                            locationX += sizeX;
                        }
                        else
                        {
                            // On a reversed axis the old tip is kept in bottomBarX, the new tip
                            // becomes the start, and the length is their difference.
                            float bottomBarX = locationX;
                            locationX = axisX.mhwpr(valueY, false, null);
                            sizeX = bottomBarX - locationX;

                            if (fillPosition != null)
                            {
                                // Here the NaN test is made on the mapped coordinate rather than
                                // on the length; the fallbacks use acfol's right edge for totals
                                // at or below acfog and its left edge for the others.
                                if (float.IsNaN(locationX))
                                {
                                    if (valueY <= fillPosition.acfog)
                                    {
                                        locationX = fillPosition.acfol.Right;
                                        sizeX = 0.0f;
                                    }
                                    else
                                    {
                                        locationX = fillPosition.acfol.Left;
                                        sizeX = (int)(bottomBarX - locationX);
                                    }
                                }
                            }

                            Group.kdlbk[t].qqfug.elxsl.Add(new RectangleRD(locationX, barCoordinateX, sizeX, barbottom));
                        }

                        Group.kdlbk[t].qqfug.elxsm.Add(barHeight);
                        Group.kdlbk[t].qqfug.elxso.Add(Group.kdlbj[t]);
                    }
                }

                // index only marks whether the first group has been handled, which limits the
                // FitWidth bar-size calculation to that first group.
                index++;
            }
        }

        /// <summary>
        /// Method for preparing groups for BarSeries.
        /// </summary>
        /// <param name="axisY"></param>
        /// <param name="n">Maximum number of bar series items.</param>
        /// <param name="groups"></param>
        /// <param name="axisSize">Size of y-axis in pixels.</param>
        /// <returns></returns>
        private int CalculateGroupPositions(AxisY axisY, int n, List<eexfl> groups, int axisSize)
        {
            // -1 is returned for ByLocation, for an empty index grouping and for any other
            // grouping mode, so callers get a real width only from the two index modes.
            int groupWidth = -1;

            if (this.m_viewXY.m_barViewOptions.m_enumGrouping == BarsGrouping.ByLocation)
            {
                Comparison<eexfl> comparison = new Comparison<eexfl>(khrye);
                // ByLocation groups are sorted with khrye before centres are assigned; n must not
                // exceed groups.Count, or the indexer throws.
                groups.Sort(comparison);
                for (int j = 0; j < n; j++)
                {
                    // Each centre is the group's location value passed through axisY.egjfl and
                    // rounded to a whole pixel.
                    groups[j].kdlbl = MathRoutines.RoundToInt(axisY.egjfl(groups[j].kdlbh));
                }
            }
            else if (this.m_viewXY.m_barViewOptions.m_enumGrouping == BarsGrouping.ByIndex)
            {
                if (n > 0)
                {
                    // Example: dsuyz 500 with margins 20 and 30 leaves 450 pixels; four groups get
                    // width 112 and centres 76, 188, 300 and 412.
                    groupWidth = (this.dsuyz - this.m_viewXY.m_iMarginTop - this.m_viewXY.m_iMarginBottom) / n;

                    for (int j = 0; j < n; j++)
                    {
                        groups[j].kdlbl = this.m_viewXY.m_iMarginTop + (j * groupWidth) + (groupWidth / 2);
                    }
                }
            }
            else if (this.m_viewXY.m_barViewOptions.m_enumGrouping == BarsGrouping.ByIndexFitWidth)
            {
                if (n > 0)
                {
                    int startPointY = this.m_viewXY.m_iMarginTop + this.m_viewXY.m_barViewOptions.m_iIndexGroupFitSideMargins;

                    // The division by n happens before the 1 is subtracted. Example: 500 - 20 - 30
                    // - 3*10 - 2*5 = 410, 410 / 4 = 102, minus 1 gives 101.
                    groupWidth = (this.dsuyz - this.m_viewXY.m_iMarginTop - this.m_viewXY.m_iMarginBottom -
                        (this.m_viewXY.m_barViewOptions.m_iIndexGroupingFitGroupDistance * (n - 1)) - (this.m_viewXY.m_barViewOptions.m_iIndexGroupFitSideMargins * 2)) / n - 1;

                    if (axisY.m_bReversed == true)
                    {
                        // When axisY is reversed, placement starts at axisSize minus the side
                        // margin and steps downwards instead of starting at the top margin.
                        startPointY = axisSize - this.m_viewXY.m_barViewOptions.m_iIndexGroupFitSideMargins;
                    }

                    for (int j = 0; j < n; j++)
                    {
                        if (axisY.m_bReversed == true)
                        {
                            groups[j].kdlbl = startPointY - (groupWidth / 2);
                            // Each step is the group width plus the group distance plus one pixel,
                            // matching the pixel subtracted from the width. With width 101 and
                            // distance 10 the centres are 112 apart.
                            startPointY -= (groupWidth + this.m_viewXY.m_barViewOptions.m_iIndexGroupingFitGroupDistance + 1);
                        }
                        else
                        {
                            // Example: start 25 and width 101 give a first centre of 75 and a next
                            // start of 137.
                            groups[j].kdlbl = startPointY + (groupWidth / 2);
                            startPointY += (groupWidth + this.m_viewXY.m_barViewOptions.m_iIndexGroupingFitGroupDistance + 1);
                        }
                    }
                }
            }

            return groupWidth;
        }

        /// <summary>
        /// Complete middle bars values.
        /// </summary>
        /// <param name="barChartSeriesR">Series to add to Group.</param>
        /// <param name="n">Number of elements in series.</param>
        /// <param name="groups">The list of Group items.</param>
        /// <returns></returns>
        private int CollectBarGroups(List<BarSeries> barChartSeriesR, int n, ref List<eexfl> groups)
        {
            // ByLocation builds one group per distinct location across all series; n is only used
            // by the index branch.
            if (this.m_viewXY.m_barViewOptions.m_enumGrouping == BarsGrouping.ByLocation)
            {
                List<double> onetypeLocations = new List<double>();

                //Add items to uniqueLocations list only if not exists.
                foreach (var eachRef in barChartSeriesR)
                {
                    if (eachRef.m_aValues != null)
                    {
                        int valSize = eachRef.m_aValues.Length;
                        for (int i = 0; i < valSize; i++)
                        {
                            double location = eachRef.m_aValues[i].Location;
                            // IndexOf compares doubles exactly, so locations that differ only
                            // slightly form separate groups.
                            if (onetypeLocations.IndexOf(location) < 0)
                            {
                                onetypeLocations.Add(location);
                            }
                        }
                    }
                }

                // Sorting makes the groups ascend by location no matter which series a location
                // first appeared in.
                onetypeLocations.Sort();
                int onetypeLocationsLen = onetypeLocations.Count;
                for (int i = 0; i < onetypeLocationsLen; i++)
                {
                    // Every group is new here, so only groups created by this call are added;
                    // whatever the list already held is kept unchanged.
                    eexfl tempgroup = new eexfl();
                    tempgroup.kdlbh = onetypeLocations[i];

                    //Transfer bar series values into Group at given i location in uniqueLocations array.
                    foreach (var cSer in barChartSeriesR)
                    {
                        // A series with a null value array adds nothing to any group.
                        if (cSer.m_aValues != null)
                        {
                            int valSize = cSer.m_aValues.Length;

                            for (int j = 0; j < valSize; j++)
                            {
                                //If the location of this bar is the same, add values to the group at current i index.
                                if (cSer.m_aValues[j].Location == tempgroup.kdlbh)
                                {
                                    // currHeight is the bar's distance from its series base level;
                                    // its absolute value feeds kdlbn, which StackStretchToSum
                                    // divides by.
                                    double currHeight = cSer.m_aValues[j].Value - cSer.m_dBaseLevel;

                                    // The value, its index in the series and the series itself are
                                    // appended at the same position in kdlbi, kdlbj and kdlbk, so
                                    // they can be read together by bar position.
                                    tempgroup.kdlbi.Add(cSer.m_aValues[j]);
                                    tempgroup.kdlbj.Add(j);
                                    tempgroup.kdlbk.Add(cSer);
                                    // kdlbm is the sum of the bar thicknesses at a location, as in
                                    // the index-based branch and CollectBarGroupsInRange.
                                    tempgroup.kdlbm += cSer.m_iBarThickness;

                                    if (currHeight < 0)
                                    {
                                        tempgroup.kdlbn += (-currHeight);
                                    }
                                    else
                                    {
                                        tempgroup.kdlbn += currHeight;
                                    }

                                    // Only the first value of a series at a given location joins
                                    // the group; later duplicates at the same location in that
                                    // series are skipped.
                                    break;
                                }
                            }
                        }
                    }

                    //Add group to return list.
                    groups.Add(tempgroup);
                }
            }
            else
            {
                // Index grouping makes group i hold value i of every series that has more than i
                // values, so shorter series drop out of the later groups.
                int tempSerizalSizeR = barChartSeriesR.Count;

                //Transfer bar series values into Group at given i location.
                for (int i = 0; i < n; i++)
                {
                    bool groupFound = false;

                    //Loop bar series.
                    for (int barSerIndex = 0; barSerIndex < tempSerizalSizeR; barSerIndex++)
                    {
                        // This branch reads m_aValues.Length directly, so it expects every series
                        // to have a value array.
                        BarSeries eachSeriesRef = barChartSeriesR[barSerIndex];

                        if (i < eachSeriesRef.m_aValues.Length)
                        {
                            // The location key is the index itself, stored as a double in kdlbh.
                            double locationX = i;
                            groupFound = false;

                            int groupsSize = groups.Count;
                            // Height is measured from the series base level, the same way as in
                            // the location branch.
                            double currHeight = eachSeriesRef.m_aValues[i].Value - eachSeriesRef.m_dBaseLevel;

                            // A linear search looks for an existing group with the same index key,
                            // which also matches groups already in the list when the method was
                            // called.
                            for (int j = 0; j < groupsSize; j++)
                            {
                                eexfl tempgroup = groups[j];

                                if (tempgroup.kdlbh == locationX)
                                {
                                    groupFound = true;

                                    tempgroup.kdlbi.Add(eachSeriesRef.m_aValues[i]);
                                    tempgroup.kdlbj.Add(i);
                                    tempgroup.kdlbk.Add(eachSeriesRef);
                                    tempgroup.kdlbm += eachSeriesRef.m_iBarThickness;

                                    if (currHeight < 0)
                                    {
                                        tempgroup.kdlbn += (-currHeight);
                                    }
                                    else
                                    {
                                        tempgroup.kdlbn += currHeight;
                                    }

                                    break;
                                }
                            }

                            // With no matching group a new one is created holding this single bar
                            // and appended to the list.
                            if (!groupFound)
                            {
                                eexfl newGroup = new eexfl();
                                newGroup.kdlbh = locationX;

                                newGroup.kdlbi.Add(eachSeriesRef.m_aValues[i]);
                                newGroup.kdlbj.Add(i);
                                newGroup.kdlbk.Add(eachSeriesRef);
                                newGroup.kdlbm += eachSeriesRef.m_iBarThickness;

                                if (currHeight < 0)
                                {
                                    newGroup.kdlbn += (-currHeight);
                                }
                                else
                                {
                                    newGroup.kdlbn += currHeight;
                                }

                                groups.Add(newGroup);
                            }
                        }
                    }
                }
            }

            // The count includes any groups the list held before the call.
            return groups.Count;
        }

        /// <summary> Returns and resets the mapping speed measurement results of the rendering engine. </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        public object[] GetAndResetMappingSpeedResults()
        {
            // Only a RenderingEngine11 instance provides mapping measurement data; any other
            // engine, or no engine, gives an empty array.
            RenderingEngine11.RenderingEngine11 engine11 = this.m_rd as RenderingEngine11.RenderingEngine11;

            if (engine11 != null)
            {
                // The engine's data is passed through ExtensionsClass.xcxfe<object> to produce the
                // returned array.
                return ExtensionsClass.xcxfe<object>(engine11.GetAndResetMappingMeasData());
            }

            return new object[0];
        }

        /// <summary>
        /// Complete middle bars values.
        /// </summary>
        /// <param name="barChartSeriesR">Series to add to Group.</param>
        /// <param name="n">Number of elements in series.</param>
        /// <param name="groups">The list of Group items.</param>
        /// <param name="min">Minimum location to include.</param>
        /// <param name="max">Maximum location to include.</param>
        /// <returns></returns>
        private int CollectBarGroupsInRange(List<BarSeries> barChartSeriesR, int n, ref List<eexfl> groups, double min, double max)
        {
            // Same grouping as CollectBarGroups, except that ByLocation keeps only locations
            // inside the closed range from min to max.
            if (this.m_viewXY.m_barViewOptions.m_enumGrouping == BarsGrouping.ByLocation)
            {
                List<double> onetypeLocations = new List<double>();

                //Add items to uniqueLocations list only if not exists.
                foreach (var eachRef in barChartSeriesR)
                {
                    if (eachRef.m_aValues != null)
                    {
                        int valSize = eachRef.m_aValues.Length;

                        for (int i = 0; i < valSize; i++)
                        {
                            double location = eachRef.m_aValues[i].Location;
                            // Both bounds are inclusive, and a location must also not already be
                            // in the list to be added.
                            if (min <= location && location <= max && onetypeLocations.IndexOf(location) < 0)
                            {
                                onetypeLocations.Add(location);
                            }
                        }
                    }
                }

                // The filtered locations are sorted ascending, so groups come out in location
                // order.
                onetypeLocations.Sort();
                int onetypeLocationsLen = onetypeLocations.Count;

                for (int i = 0; i < onetypeLocationsLen; i++)
                {
                    eexfl tempgroup = new eexfl();
                    tempgroup.kdlbh = onetypeLocations[i];

                    //Transfer bar series values into group at given i location in uniqueLocations array.
                    foreach (var cSer in barChartSeriesR)
                    {
                        if (cSer.m_aValues != null)
                        {
                            int valSize = cSer.m_aValues.Length;

                            for (int j = 0; j < valSize; j++)
                            {
                                //If the location of this bar is the same, add values to the group at current i index.
                                if (cSer.m_aValues[j].Location == tempgroup.kdlbh)
                                {
                                    // Each matching series adds one value, its index and itself at
                                    // the same list positions, plus its thickness to kdlbm.
                                    tempgroup.kdlbi.Add(cSer.m_aValues[j]);
                                    tempgroup.kdlbj.Add(j);
                                    tempgroup.kdlbk.Add(cSer);
                                    tempgroup.kdlbm += cSer.m_iBarThickness;

                                    double currHeight = cSer.m_aValues[j].Value - cSer.m_dBaseLevel;

                                    if (currHeight < 0)
                                    {
                                        tempgroup.kdlbn += (-currHeight);
                                    }
                                    else
                                    {
                                        tempgroup.kdlbn += currHeight;
                                    }

                                    // As in CollectBarGroups, a series adds at most one value per
                                    // location.
                                    break;
                                }
                            }
                        }
                    }

                    //Add group to return list.
                    groups.Add(tempgroup);
                }
            }
            else
            {
                // The index branch does not apply min or max; every index below n is grouped.
                for (int i = 0; i < n; i++)
                {
                    bool groupFound = false;
                    int barChartSeriesSize = barChartSeriesR.Count;

                    for (int barSerIndex = 0; barSerIndex < barChartSeriesSize; barSerIndex++)
                    {
                        BarSeries obj_barChartserType = barChartSeriesR[barSerIndex];

                        // Series with n or fewer values are skipped for index i and beyond.
                        if (i < obj_barChartserType.m_aValues.Length)
                        {
                            double key = i;

                            int groupsSize = groups.Count;

                            double currHeight = obj_barChartserType.m_aValues[i].Value - obj_barChartserType.m_dBaseLevel;

                            for (int j = 0; j < groupsSize; j++)
                            {
                                eexfl tempgroup = groups[j];

                                // An existing group with the same index key, including one already
                                // in the list on entry, receives the bar.
                                if (tempgroup.kdlbh == key)
                                {
                                    groupFound = true;

                                    tempgroup.kdlbi.Add(obj_barChartserType.m_aValues[i]);
                                    tempgroup.kdlbj.Add(i);
                                    tempgroup.kdlbk.Add(obj_barChartserType);
                                    tempgroup.kdlbm += obj_barChartserType.m_iBarThickness;

                                    if (currHeight < 0)
                                    {
                                        tempgroup.kdlbn += (-currHeight);
                                    }
                                    else
                                    {
                                        tempgroup.kdlbn += currHeight;
                                    }

                                    break;
                                }
                            }

                            // No existing group for this index, so a new one is started with this
                            // bar's data and summed values.
                            if (!groupFound)
                            {
                                eexfl tempgroup = new eexfl();

                                tempgroup.kdlbh = key;

                                tempgroup.kdlbi.Add(obj_barChartserType.m_aValues[i]);
                                tempgroup.kdlbj.Add(i);
                                tempgroup.kdlbk.Add(obj_barChartserType);
                                tempgroup.kdlbm += obj_barChartserType.m_iBarThickness;

                                if (currHeight < 0)
                                {
                                    tempgroup.kdlbn += (-currHeight);
                                }
                                else
                                {
                                    tempgroup.kdlbn += currHeight;
                                }

                                groups.Add(tempgroup);
                            }
                        }
                    }
                }
            }

            // The count covers every group in the list, including those present before the call.
            return groups.Count;
        }


        /// <summary>
        /// wheeldata is not read; the pan offset comes from xPosition and yPosition.
        /// </summary>
        private void HandleZoomPanGestureXY(int wheeldata, ref bool oneGestureZoomStarted, float xPosition, float yPosition)
        {
            // The start step runs once per gesture because the caller's flag is set to true right
            // after it.
            if (!oneGestureZoomStarted)
            {
                this.khrir();
                oneGestureZoomStarted = true;
            }

            // Nothing is panned unless multi-touch pan is enabled in the XY zoom-pan options.
            if (m_viewXY.m_zoomPanOptions.m_bMultiTouchPanEnabled)
            {
                // The two lists are created empty for each call and passed to lfmxl and then
                // lfmxk.
                List<AxisX> axesX = new List<AxisX>(1);
                List<AxisY> axesY = new List<AxisY>(1);


                // While dsvds is set, the pan anchor dsvcz/dsvda is taken from dsvdb/dsvdc, passed
                // to lfmxl with true, and dsvde is reset; dsvds is cleared so this happens only
                // once.
                if (this.dsvds == true)
                {
                    //Disable the mapping speed results measurement table.
                    this.dsvds = false;

                    //Setup zoom-pan to new center coordinates.
                    this.dsvcz = this.dsvdb;
                    this.dsvda = this.dsvdc;
                    this.m_viewXY.lfmxl(axesX, axesY, true, (int)this.dsvcz, (int)this.dsvda);

                    this.dsvde.X = 0;
                    this.dsvde.Y = 0;
                }
                else
                {
                    // Later calls go through lfmxl with false and zero coordinates, keeping the
                    // existing anchor.
                    this.m_viewXY.lfmxl(axesX, axesY, false, 0, 0);
                }

                // lfmxk runs only for a nonzero offset, pairing the anchor with the current
                // position.
                if (xPosition != 0 || yPosition != 0)
                {
                    this.m_viewXY.lfmxk((int)this.dsvcz, (int)this.dsvda, (int)xPosition, (int)yPosition, false, axesX, axesY);
                }
            }

        }

        /// <summary>
        /// Handle wheel event for 3D charts.
        /// </summary>
        /// <param name="oneGestureZoomStarted"></param>
        /// <param name="position"></param>
        /// <param name="zoomingActive"></param>
        private void HandleZoomGesture3D(ref bool oneGestureZoomStarted, PointInt position, bool zoomingActive)
        {
            // The start step increments dsvco once per gesture; the increment is made inside a
            // lock on dsvbf.
            if (!oneGestureZoomStarted)
            {
                lock (this.dsvbf)
                {
                    this.dsvco++;
                }

                oneGestureZoomStarted = true;
            }

            // While dsvdu is set, this call sends a Pan action at the position through lqetm,
            // clears the flag and returns without zooming.
            if (this.dsvdu == true)
            {
                this.dsuxv.lqetm(position.X, position.Y, UserInteractiveDeviceButtonAction3D.Pan);
                this.dsvdu = false;
                return;
            }

            // Zoom through lqetc happens only on calls where dsvdu was clear and zoomingActive is
            // true.
            if (zoomingActive == true)
            {
                this.dsuxv.lqetc(position.X, position.Y);
            }

        }

        /// <summary>
        /// Handle wheel event for ViewPolar and ViewSmith.
        /// </summary>
        /// <param name="oneGestureZoomStarted"></param>
        /// <param name="xPosition"></param>
        /// <param name="yPosition"></param>
        private void HandleZoomGestureRound(ref bool oneGestureZoomStarted, float xPosition, float yPosition)
        {
            ViewRoundBase roundView = null;

            // Smith charts use m_viewSmith; ViewPolar and any other chart type use m_viewPolar.
            switch (this.m_chartType)
            {
                case Arction.WinForms.Charting.ActiveView.ViewPolar:
                    roundView = this.m_viewPolar;
                    break;
                case Arction.WinForms.Charting.ActiveView.ViewSmith:
                    roundView = this.m_viewSmith;
                    break;
                default:
                    roundView = this.m_viewPolar;
                    break;
            }

            // The start step khrir runs once per gesture, guarded by the caller's flag.
            if (!oneGestureZoomStarted)
            {
                khrir();
                oneGestureZoomStarted = true;
            }

            // While dsvdu is set, the view first gets dsvdb and dsvdc through nwlho, and the flag
            // is cleared so this happens once.
            if (this.dsvdu == true)
            {
                roundView.nwlho(this.dsvdb, this.dsvdc);
                this.dsvdu = false;
            }

            // nwlhp is called with the current position on every call, including the one that
            // handled dsvdu.
            roundView.nwlhp(xPosition, yPosition);
        }

        /// <summary>
        /// dsvdp holds the two current touch points and dsvdq the points from the previous call;
        /// the method refreshes dsvdq before it returns.
        /// </summary>
        private void HandleRotateGestureXY(ref bool xpositionZchanged, double xaxisValueToKeepAtScreenPosition, ref bool blnFirstTimeExec)
        {
            // While the flag is false, the rotation goes ahead only if the two touch points moved
            // in different directions on both screen axes.
            if (blnFirstTimeExec == false)
            {
                // Each sign is -1, 0 or 1 for one point's motion along one axis. Example: point 0
                // moving right and down (1, 1) and point 1 moving left and up (-1, -1) passes;
                // both moving right fails.
                int xPolXaxis = Math.Sign(this.dsvdp[0].X - this.dsvdq[0].X);
                int yPolXaxis = Math.Sign(this.dsvdp[1].X - this.dsvdq[1].X);
                int xPolYaxis = Math.Sign(this.dsvdp[0].Y - this.dsvdq[0].Y);
                int yPolYaxis = Math.Sign(this.dsvdp[1].Y - this.dsvdq[1].Y);

                // A stationary coordinate (sign 0) counts as different from a moving one, so one
                // still finger with the other moving diagonally also passes.
                if ((xPolXaxis != yPolXaxis) && (xPolYaxis != yPolYaxis))
                {
                    //Test whether the gesture rotate has started.
                    this.m_viewXY.lfmxy(this.dsvdp[0], this.dsvdp[1], xaxisValueToKeepAtScreenPosition);
                    // lfmxy receives both points and the X value to keep at its screen position,
                    // and its result is read back from qqflf into the caller's flag.
                    xpositionZchanged = this.m_viewXY.qqflf;
                }
            }
            else
            {
                // With the flag set, lfmxy runs on every call without the direction test.
                this.m_viewXY.lfmxy(this.dsvdp[0], this.dsvdp[1], xaxisValueToKeepAtScreenPosition);
                xpositionZchanged = this.m_viewXY.qqflf;
            }

            // The current points become the previous points for the next call's direction test.
            this.dsvdq[0] = this.dsvdp[0];
            this.dsvdq[1] = this.dsvdp[1];
            // The flag can stay true only while qqfkr and qqfkq are both null; it is never turned
            // from false to true here.
            blnFirstTimeExec = blnFirstTimeExec & (this.m_viewXY.qqfkr == null) & (this.m_viewXY.qqfkq == null);
            this.m_viewXY.lfmwq();
        }


        /// <summary>
        /// Returns false only when the active view or its zoom-pan options are null; otherwise it
        /// returns true and fills the flags for the active view.
        /// </summary>
        private bool GetMultiTouchGestureOptions(ref bool zoomgest, ref bool pangest)
        {
            // Chart types not listed leave zoomgest and pangest at the values the caller passed in
            // and still return true.
            switch (this.m_chartType)
            {
                case Arction.WinForms.Charting.ActiveView.ViewXY:
                    {
                        if ((this.m_viewXY == null) || (this.m_viewXY.m_zoomPanOptions == null))
                        {
                            return false;
                        }

                        // The XY case reads through the ZoomPanOptions property after the null
                        // checks on the view and its field.
                        Views.ViewXY.ZoomPanOptions panOptions = this.m_viewXY.ZoomPanOptions;
                        zoomgest = panOptions.m_bMultiTouchZoomEnabled;
                        pangest = panOptions.m_bMultiTouchPanEnabled;

                        break;
                    }
                case Arction.WinForms.Charting.ActiveView.View3D:
                    {
                        if ((this.m_view3D == null) || (this.m_view3D.m_zoomPanOptions == null))
                        {
                            return false;
                        }

                        zoomgest = this.m_view3D.m_zoomPanOptions.m_bMultiTouchZoomEnabled;
                        pangest = this.m_view3D.m_zoomPanOptions.m_bMultiTouchPanEnabled;
                        break;
                    }
                case Arction.WinForms.Charting.ActiveView.ViewPie3D:
                    {
                        if ((this.m_viewPie3D == null) || (this.m_viewPie3D.m_zoomPanOptions == null))
                        {
                            return false;
                        }

                        zoomgest = this.m_viewPie3D.m_zoomPanOptions.m_bMultiTouchZoomEnabled;
                        pangest = this.m_viewPie3D.m_zoomPanOptions.m_bMultiTouchPanEnabled;
                        break;
                    }
                // Polar and Smith views have no option check, so multi-touch zoom and pan are
                // always reported as enabled for them.
                case Arction.WinForms.Charting.ActiveView.ViewPolar:
                case Arction.WinForms.Charting.ActiveView.ViewSmith:
                    {
                        zoomgest = true;
                        pangest = true;
                        break;
                    }
            }

            return true;
        }

        #endregion
        #region Legacy
        #region Public

        /// <summary> Returns how many times CaptureToBitmap method is called. (Speedmeasurement)</summary>
        public UInt64 FrameCount
        {
            get
            {
                // Without a rendering engine the count is 0.
                if (this.m_rd == null) return 0;
                return m_rd.FrameCount;
            }
        }

        /// <summary> Returns is hardware rendering enabled when invoking EngineInitialize method.</summary>
        public Boolean IsUsingHardwareRendering()
        {
            //Return hardware rendering state if rendering engine is initialized.
            return (this.m_rd != null && this.m_rd.IsUsingHardwareRendering());
        }

        /// <summary> Forces initialization of the rendering device based on set RenderingOptions in LightningChart designer settings.
        /// Only use in End-User computers to make sure the relevant properties are set in the EngineInitSettings.
        /// </summary>
        /// <param name="force">If true rebuilds the rendering device even if the render options of the allocated render engine match with the current RenderingOptions specified in LightningChart designer settings. </param>
        /// <returns>True if new rendering device was attempted to be initialized.</returns>
        public Boolean InitializeRenderingDevice(Boolean force = false)
        {
            // Without render options nothing is built and the method reports false.
            if (this.m_renderOptions == null)
            {
                return false;
            }

            // The previous engine reference is kept so the return value can tell whether khrnz put
            // a new engine in place.
            IRenderingEngine prev_rd = this.m_rd;

            // khrnz runs when forced, or when xcxff returns false for the configured device type
            // and dsvci.
            if (force || !ExtensionsClass.xcxff(this.m_renderOptions.m_deviceType, this.dsvci))
                this.khrnz();

            //Check if new render engine was initialized.
            return (this.m_rd != null && (prev_rd != this.m_rd));
        }

        /// <summary> Sets the headless mode. The value is also assigned to the created rendering device.
        /// </summary>
        internal void SetHeadlessMode(bool value)
        {
            // Setting the same value again does nothing and is not forwarded to the engine.
            if (dsvbt == value) return;

            dsvbt = value;

            // The value is forwarded only when an engine exists; it is stored in dsvbt either way.
            if (this.m_rd != null)
            {
                this.m_rd.HeadlessMode = value;
            }
        }


        /// <summary>
        /// Method for capturing chart to stream buffer raw data.
        /// </summary>
        private void CaptureToOutputStream()
        {
            // w, h and format stay at zero when no capture happens, so the recorded size becomes 0
            // x 0.
            int w = 0;
            int h = 0;
            Arction.RenderingDefinitions.PixelFormat format = 0;

            // khrok() is evaluated first; a capture also needs an engine and a non-null, writable
            // stream.
            if (this.khrok() && this.m_rd != null && this.m_streamOutput != null && this.m_streamOutput.CanWrite)
            {
                // The whole captured byte array is written at the stream's current position in one
                // Write call.
                byte[] pData = this.m_rd.CaptureToByteArray(out w, out h, out format);
                this.m_streamOutput.Write(pData, 0, pData.Length);
            }

            // Size and format are recorded after every call, whether or not anything was written.
            this.m_lastOutputStreamSize = new SizeInt(w, h);
            this.m_lastOutputStreamFormat = format;
        }

        internal static Boolean IsEffect11Deployed()
        {
            // Always reports false.
            return false;
        }

        /// <summary> Gets active flags of DX11, DX9 (hardware) rendering support when using auto settings (if has compatible display driver): 
        /// RENDERING ENGINE CREATION MODE: Auto DeviceType
        /// Returns false if DX11, DX 9 or software.
        /// Returns true if hardware accelerated.
        /// </summary>
        public static Boolean IsHardwareRenderingSupported(out DeviceTypeFlags isHardwareAvailableByAdapterInfo)
        {
            // The flags start empty, so a machine with neither engine supported returns None
            // together with false.
            isHardwareAvailableByAdapterInfo = DeviceTypeFlags.None;

            // Both engines are checked, each with false as its argument, and each supported engine
            // adds its flag, so both DX11 and DX9 can be set at once.
            if (Arction.RenderingEngine11.RenderingEngine11.IsHardwareRenderingSupported(false))
            {
                isHardwareAvailableByAdapterInfo = isHardwareAvailableByAdapterInfo | DeviceTypeFlags.DX11;
            }

            if (Arction.RenderingEngine9.RenderingEngine9.IsHardwareRenderingSupported(false))
            {
                isHardwareAvailableByAdapterInfo = isHardwareAvailableByAdapterInfo | DeviceTypeFlags.DX9;
            }

            // True when at least one engine reports hardware support.
            return (isHardwareAvailableByAdapterInfo != DeviceTypeFlags.None);
        }

        /// <summary> Gets active flags of DX11, DX9 (hardware) rendering support when using auto settings (if has compatible display driver): 
        /// RENDERING ENGINE CREATION MODE: Auto DeviceType
        /// Returns false if DX11, DX 9 or software.
        /// Returns true if hardware accelerated.
        /// </summary>
        public static Boolean IsHardwareRenderingSupported()
        {
            // Wrapper that discards the per-engine flags and returns only the overall result.
            DeviceTypeFlags flag;
            return IsHardwareRenderingSupported(out flag);
        }

        /// <summary> Sets the output stream and captures the chart image to it when the stream changes.
        /// </summary>
        private void SetOutputStream(Stream value)
        {
            //different output stream? Redraw to this new stream target.
            if (this.m_streamOutput != value)
            {
                // The check compares references, so assigning the same stream again does not
                // recapture; a new stream, or null, is stored and captured to at once.
                this.m_streamOutput = value;

                // For a null or read-only stream no bytes are written, but the recorded output
                // size and format are reset to zero.
                this.CaptureToOutputStream();
            }
        }
        #endregion
        #region internal

        /// <summary>
        /// Method for handling Speedmeasurement of Mapping calls. 
        /// </summary>
        /// <param name="numberOfCalls"></param>
        /// <param name="onOffSpeedMeasurementResults"></param>
        internal static void MeasureMappingSpeed(int numberOfCalls = 1, Boolean onOffSpeedMeasurementResults = true)
        {
        }
        #endregion
        #region Public
        /// <summary> Return array of initialization results that may contain useful results when investigating possible initialization problems. </summary>
        public List<EngineInitResult> GetLastEngineInitResults()
        {
            // A new list is returned, so changes the caller makes do not alter the stored results
            // in dsvdf.
            return new List<EngineInitResult>(this.dsvdf);
        }

        /// <summary> Converts list of Engine init results into easy to read text. Use for logging or debugging. </summary>
        public static String EngineInitResultsToString(List<EngineInitResult> results)
        {
            // Each result's ToString text is appended with no separator; an empty list gives an
            // empty string, and a null list throws when the foreach starts.
            System.Text.StringBuilder sb = new System.Text.StringBuilder();

            foreach (var eachItem in results)
            {
                sb.Append(eachItem.ToString());
            }

            return sb.ToString();
        }

        /// <summary> Constructs EngineInitSettings based on current RenderOptions settings. </summary>
        /// <returns></returns>
        private EngineInitSettings CreateEngineInitSettings()
        {
            // Unlike InitializeRenderingDevice, which returns false, missing render options throw
            // here.
            if (this.m_renderOptions == null)
            {
                throw new System.ArgumentException("this.m_renderOptions is null");
            }

            // The base settings come from ExtensionsClass.xcxfh applied to the render options; the
            // lines below then overwrite four of their fields.
            EngineInitSettings results = ExtensionsClass.xcxfh(this.m_renderOptions);

            // The DPI-awareness flag, the WPF-control flag, the current DpiHelper X and Y factors
            // and the design-mode state are taken from the control at the time of the call.
            results.DpiAware = this.dsvbq;
            results.wpfControl = this.dsvcg;
            results.sizeDPIFactor = new SizeFloat(DpiHelper.DpiXFactor, DpiHelper.DpiYFactor);
            results.designMode = this.khrop();

            return results;
        }

        #endregion
        #endregion
    }
}
