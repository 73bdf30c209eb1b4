/*
 * Draws the tick marks and value labels of every X axis in the XY view, and adds an end-point
 * label to an axis when it fits. csmea walks the axes in rdxrm, using the same index for their
 * positions in rdxrv. For each axis it has csmec fill lists of text items, draws them through m_rd
 * under a suitable clip rectangle, and copies the per-part texts into m_viewXY.xmigd. Sweeping
 * axes are drawn in two clipped passes on either side of the sweep gap. Axes with scale-break
 * segments are drawn once per segment. Shared texts are drawn last, with no clipping. csmeb builds
 * a single end-point label and inserts it only when it does not overlap the labels already
 * collected.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;

using Arction.Wpf.ChartingMVVM.Axes;
using Arction.Wpf.ChartingMVVM.Titles;
using Arction.RenderingEngine;
using Arction.RenderingDefinitions;

namespace Arction.Wpf.ChartingMVVM
{
	public sealed partial class LightningChart : ContentControl, IWeakEventListener, IChartNodeInt, IChartNode, IDisposable
	{
        /// <summary>
        /// Renders and measures the X axis ticks and labels for one frame; sharedTexts and
        /// firstPartTexts collect items across all axes and are drawn or disposed after the loop.
        /// </summary>
        private void csmea()
        {
            m_rd.EnableAntiAlias(true);
            m_rd.EnableAntiAlias(false);
            bool renderTicks = true;
            bool measureOnly = false;
            bool renderLabels = true;
            // xmigd is rebuilt from scratch each call, so texts from an earlier frame do not pile
            // up.
            m_viewXY.xmigd.Clear();
            List<BatchTextDrawItem> sharedTexts = new List<BatchTextDrawItem>();
            List<BatchTextDrawItem> firstPartTexts = new List<BatchTextDrawItem>();
            List<BatchTextDrawItem> secondPartTexts = new List<BatchTextDrawItem>();
            // Separate running indices are needed because the title, units and tick-style lists
            // only have entries for axes that own those objects, unlike the per-axis lists indexed
            // by axisIndex.
            int titleIndex = 0;
            int unitsIndex = 0;
            int majorTickIndex = 0;
            int minorTickIndex = 0;
            RectangleRD savedClip;

            for (int axisIndex = 0; axisIndex < rdxru; axisIndex++)
            {
                AxisX axis = rdxrm[axisIndex];
                float axisPosition = rdxrv[axisIndex];
                if (axis != null)
                {
                    axis.yspxo(m_viewXY);
                }
                bool axisState = axis.kqjwp(m_viewXY);

                // Sweeping mode splits the axis at a gap of m_dSweepingGapPercents of the range;
                // phase 2 applies once the scroll position has entered that gap. Example: min 0,
                // max 100, 10 percent gives range 100 and gapRange 10; a scroll position of 95 is
                // above 90, so sweepPhase becomes 2.
                if (axis.m_enumScrollMode == XAxisScrollMode.Sweeping)
                {
                    int sweepPhase = 1;
                    double range = axis.m_dMaximum - axis.m_dMinimum;
                    double gapRange = axis.m_dSweepingGapPercents * range / 100d;
                    if (axis.m_dScrollPos > axis.m_dMaximum - gapRange)
                    {
                        sweepPhase = 2;
                    }

                    if (sweepPhase == 1)
                    {
                        // Before the gap is reached, the axis is drawn once over its plain
                        // min..max range with no clipping.
                        m_rd.SetClipRect(RectangleRD.Empty);
                        List<BatchTextDrawItem> labelBatch = new List<BatchTextDrawItem>();
                        csmec(axis, 0, sweepPhase, axisPosition, m_viewXY.xmigl.Height, 0, axis.m_dMinimum, axis.m_dMaximum, renderLabels, axisState, renderTicks, measureOnly, true, ref labelBatch, ref sharedTexts, ref firstPartTexts, null);
                        if (labelBatch.Count > 0)
                        {
                            m_rd.DrawRotatedStringBatch(labelBatch, false);
                        }
                        if (0 < firstPartTexts.Count)
                        {
                            m_viewXY.xmigd.AddRange(firstPartTexts);
                        }
                        ExtensionsClass.jdpbf<BatchTextDrawItem>(labelBatch);
                    }
                    else
                    {
                        // gapStart is where the older sweep data resumes after the gap. With the
                        // example above it is 95 - 100 + 10 = 5. gapPixels is the same percentage
                        // of the width between margins, for example (800 - 50 - 30) * 10 / 100 =
                        // 72.
                        double gapStart = axis.m_dScrollPos - range + gapRange;
                        int gapPixels = MathRoutines.RoundToInt((rdxkc - m_viewXY.m_iMarginLeft - m_viewXY.m_iMarginRight) * axis.m_dSweepingGapPercents / 100d);
                        RectangleRD graphArea = m_viewXY.xmigl;

                        // xmjoj clips the first pass. When reversed it runs from just left of the
                        // graph to gapStart's pixel; otherwise it runs from gapStart's pixel to
                        // the right margin, plus one pixel.
                        if (axis.m_bReversed)
                        {
                            axis.xmjoj.X = graphArea.X - 1f;
                            axis.xmjoj.Width = MathRoutines.RoundToInt(axis.fpfkv(gapStart, false, null) - m_viewXY.m_iMarginLeft);
                        }
                        else
                        {
                            axis.xmjoj.X = MathRoutines.RoundToInt(axis.fpfkv(gapStart, false, null));
                            axis.xmjoj.Width = rdxkc - m_viewXY.m_iMarginRight - axis.xmjoj.X + 1f;
                        }

                        if (axis.xmjoj.Width > 0f)
                        {
                            axis.xmjoj.Y = 0f;
                            axis.xmjoj.Height = rdxkb;
                            List<BatchTextDrawItem> firstBatch = new List<BatchTextDrawItem>();
                            m_rd.SetClipRect(axis.xmjoj);
                            csmec(axis, 0, sweepPhase, axisPosition, m_viewXY.xmigl.Height, 0, axis.m_dMinimum, axis.m_dMaximum, renderLabels, axisState, renderTicks, measureOnly, true, ref firstBatch, ref sharedTexts, ref firstPartTexts, null);
                            // While the batch is drawn, the clip is widened into the margin so
                            // that labels at the edge are not cut. The saved X and Width are then
                            // restored so that xmjoj keeps the gap-side bounds for later use.
                            if (firstBatch.Count > 0)
                            {
                                int savedWidth = (int)axis.xmjoj.Width;
                                int savedX = (int)axis.xmjoj.X;
                                if (axis.m_bReversed)
                                {
                                    axis.xmjoj.Width = m_viewXY.m_iMarginLeft + savedWidth;
                                    axis.xmjoj.X = 0f;
                                }
                                else
                                {
                                    axis.xmjoj.Width = rdxkc - savedX;
                                }
                                m_rd.SetClipRect(axis.xmjoj);
                                m_rd.DrawRotatedStringBatch(firstBatch, false);
                                axis.xmjoj.X = savedX;
                                axis.xmjoj.Width = savedWidth;
                            }
                            if (0 < firstPartTexts.Count)
                            {
                                m_viewXY.xmigd.AddRange(firstPartTexts);
                            }
                            m_rd.SetClipRect(RectangleRD.Empty);
                            ExtensionsClass.jdpbf<BatchTextDrawItem>(firstBatch);
                        }

                        // xmjok clips the second pass, which ends at the pixel of scrollPos -
                        // range. gapClamped records that the region was shortened by gapPixels
                        // because the gap would pass the plot edge; in that case the clip is not
                        // widened into the margin when drawing.
                        bool gapClamped = false;
                        if (axis.m_bReversed)
                        {
                            int gapEnd = MathRoutines.RoundToInt(axis.fpfkv(axis.m_dScrollPos - range, false, null));
                            axis.xmjok.X = gapEnd;
                            if (gapEnd - gapPixels < graphArea.Left)
                            {
                                axis.xmjok.Width = graphArea.Right - graphArea.Left - gapPixels;
                                gapClamped = true;
                            }
                            else
                            {
                                axis.xmjok.Width = graphArea.Right - gapEnd;
                            }
                        }
                        else
                        {
                            int gapEnd = MathRoutines.RoundToInt(axis.fpfkv(axis.m_dScrollPos - range, false, null));
                            // In the unreversed clamped case only Width is set, so xmjok.X keeps
                            // whatever value it already held.
                            if (gapEnd + gapPixels > rdxkc - m_viewXY.m_iMarginRight)
                            {
                                axis.xmjok.Width = rdxkc - gapPixels - m_viewXY.m_iMarginLeft - m_viewXY.m_iMarginRight;
                                gapClamped = true;
                            }
                            else
                            {
                                axis.xmjok.X = graphArea.X - 1f;
                                axis.xmjok.Width = gapEnd - axis.xmjok.X;
                            }
                        }

                        if (axis.xmjok.Width > 0f)
                        {
                            List<BatchTextDrawItem> secondBatch = new List<BatchTextDrawItem>();
                            axis.xmjok.Y = 0f;
                            axis.xmjok.Height = rdxkb;
                            // xmjom is reset before the second pass so that csmec starts that part
                            // from zero.
                            axis.xmjom = 0;
                            m_rd.SetClipRect(axis.xmjok);
                            // The second pass draws values shifted by one full range (min + range
                            // to max + range, for example 100 to 200). It writes its part texts
                            // into secondPartTexts rather than firstPartTexts.
                            csmec(axis, 1, sweepPhase, axisPosition, m_viewXY.xmigl.Height, 0, axis.m_dMinimum + range, axis.m_dMaximum + range, renderLabels, axisState, renderTicks, measureOnly, true, ref secondBatch, ref sharedTexts, ref secondPartTexts, null);
                            if (secondBatch.Count > 0)
                            {
                                int savedWidth = (int)axis.xmjok.Width;
                                int savedX = (int)axis.xmjok.X;
                                // Widening mirrors the first pass: reversed extends to the right
                                // edge, otherwise from X 0 across the left margin. Both are
                                // skipped when gapClamped is set.
                                if (axis.m_bReversed)
                                {
                                    if (!gapClamped)
                                    {
                                        axis.xmjok.Width = rdxkc - savedX;
                                    }
                                }
                                else if (!gapClamped)
                                {
                                    axis.xmjok.X = 0f;
                                    axis.xmjok.Width = m_viewXY.m_iMarginLeft + savedWidth;
                                }
                                m_rd.SetClipRect(axis.xmjok);
                                m_rd.DrawRotatedStringBatch(secondBatch, false);
                                axis.xmjok.X = savedX;
                                axis.xmjok.Width = savedWidth;
                            }
                            if (0 < secondPartTexts.Count)
                            {
                                m_viewXY.xmigd.AddRange(secondPartTexts);
                            }
                            m_rd.SetClipRect(RectangleRD.Empty);
                            ExtensionsClass.jdpbf<BatchTextDrawItem>(secondBatch);
                        }
                    }
                }
                else
                {
                    // Non-sweeping axes clip their gap rectangle to m_viewXY.xmigm and draw with
                    // no clip rectangle set.
                    axis.xmjoj = m_viewXY.xmigm;
                    List<BatchTextDrawItem> labelBatch = new List<BatchTextDrawItem>();
                    m_rd.SetClipRect(RectangleRD.Empty);
                    if (axis.xmjoo.ywtpk != null && 0 < axis.xmjoo.ywtpk.Count)
                    {
                        float breakStart, breakEnd;
                        ScaleBreak firstBreak, secondBreak;
                        // Each scale-break segment is drawn over its own cunxb..cunxc range. xmjol
                        // is set to the segment index first, so csmec can tell which segment it is
                        // drawing.
                        for (int segmentIndex = 0; segmentIndex < axis.xmjoo.ywtpk.Count; segmentIndex++)
                        {
                            ryecr segment = axis.xmjoo.ywtpk[segmentIndex];
                            axis.xmjol = segmentIndex;
                            csmec(axis, 0, 1, axisPosition, m_viewXY.xmigl.Height, 0, segment.cunxb, segment.cunxc, renderLabels, axisState, renderTicks, measureOnly, true, ref labelBatch, ref sharedTexts, ref secondPartTexts, segment);
                        }
                        breakStart = 0f;
                        breakEnd = 0f;
                        firstBreak = null;
                        secondBreak = null;
                        // fpflr fills the break objects and positions by reference. Only a
                        // non-null first break with a non-zero style is passed to csmed for
                        // drawing.
                        axis.fpflr(ref firstBreak, ref secondBreak, ref breakStart, ref breakEnd);
                        if (firstBreak != null && firstBreak.m_style != 0)
                        {
                            csmed(axis, null, firstBreak);
                        }
                    }
                    else
                    {
                        csmec(axis, 0, 1, axisPosition, m_viewXY.xmigl.Height, 0, axis.m_dMinimum, axis.m_dMaximum, renderLabels, axisState, renderTicks, measureOnly, true, ref labelBatch, ref sharedTexts, ref secondPartTexts, null);
                    }
                    if (labelBatch.Count > 0)
                    {
                        m_rd.DrawRotatedStringBatch(labelBatch, false);
                    }
                    if (0 < secondPartTexts.Count)
                    {
                        m_viewXY.xmigd.AddRange(secondPartTexts);
                    }
                    ExtensionsClass.jdpbf<BatchTextDrawItem>(labelBatch);
                }

                // When rdxrw is set, the alignments held in the rdxr* lists are written back onto
                // each axis and its title, units and tick styles after the axis is drawn.
                if (rdxrw)
                {
                    if (axis.m_title != null && rdxrp.Count != 0)
                    {
                        axis.m_title.m_enumVertAlign = rdxrp[titleIndex++];
                    }
                    if (axis.m_units != null && rdxrq.Count != 0)
                    {
                        axis.m_units.m_enumVertAlign = rdxrq[unitsIndex++];
                    }
                    axis.m_enumLabelsPos = rdxro[axisIndex];
                    axis.m_enumAlignment = rdxrr[axisIndex];
                    if (axis.m_majorTickStyle != null && rdxrs.Count != 0)
                    {
                        axis.m_majorTickStyle.m_enumAlignment = rdxrs[majorTickIndex++];
                    }
                    if (axis.m_minorTickStyle != null && rdxrt.Count != 0)
                    {
                        axis.m_minorTickStyle.m_enumAlignment = rdxrt[minorTickIndex++];
                    }
                }
            }

            // The current clip is saved so that the shared batch can be drawn unclipped, and it is
            // then restored for the caller.
            savedClip = m_rd.GetClipRect();
            m_rd.SetClipRect(RectangleRD.Empty);
            if (sharedTexts.Count > 0)
            {
                m_rd.DrawRotatedStringBatch(sharedTexts, false);
            }
            // Shared and first-part items are disposed only after the shared batch has been drawn.
            foreach (BatchTextDrawItem item in sharedTexts)
            {
                item.Dispose();
            }
            foreach (BatchTextDrawItem item in firstPartTexts)
            {
                item.Dispose();
            }
            m_rd.SetClipRect(savedClip);
        }

        /// <summary>
        /// Adds one label for the tick at index Length / divisor, but only when end-point labels
        /// are on, both tick arrays are non-empty, and fewer than three labels exist. Example:
        /// seven ticks with divisor 2 picks index 3.
        /// </summary>
        private void csmeb(string format, PointFloat location, SharedFont font, ColorRD color, RectangleRD clipRect, int divisor, PointFloat[] points, PointFloat[] tickPositions, double[] tickValues, List<BatchTextDrawItem> labels, AxisBase axis, AxisTitle title, Arction.RenderingDefinitions.Alignment alignmentHorizontal, Arction.RenderingDefinitions.Alignment alignmentVertical)
        {
            if (labels != null && labels.Count < 3 && axis.m_bEndPointLabelsVisible && tickPositions != null && tickPositions.Length != 0 && tickValues != null && tickValues.Length != 0)
            {
                int positionIndex = tickPositions.Length / divisor;
                int valueIndex = tickValues.Length / divisor;
                float x = tickPositions[positionIndex].X;
                // Y axes keep the caller's location X, while X axes place the label at the chosen
                // tick's X.
                if (axis is AxisY)
                {
                    x = location.X;
                }
                double value = tickValues[valueIndex];
                // dcfff's default text is passed to FormatAxisValue together with the format, and
                // the result becomes the label text.
                string defaultText = axis.dcfff(value);
                string labelText = axis.FormatAxisValue(value, format, defaultText, true);
                BatchTextDrawItem label = new BatchTextDrawItem(axis.m_majorTickStyle, title, labelText, location, font, color, alignmentHorizontal, alignmentVertical, axis.m_dLabelsAngle, ref clipRect);
                RectangleRD labelRect = label.m_rectFTextMeasured;
                // If the item has no measured rectangle, the text is measured directly with the
                // same font.
                if (labelRect.IsEmpty)
                {
                    labelRect = m_rd.MeasureString(labelText, font);
                }
                label.m_pnLocation.X = x;
                // The label's box is centred horizontally on its X and top-aligned at its Y.
                // Existing labels are boxed the same way below, so the overlap test compares like
                // with like.
                labelRect.X = label.m_pnLocation.X - labelRect.Width / 2f;
                labelRect.Y = label.m_pnLocation.Y;

                bool overlaps = false;
                foreach (BatchTextDrawItem existing in labels)
                {
                    RectangleRD existingRect = existing.m_rectFTextMeasured;
                    if (existingRect.IsEmpty)
                    {
                        existingRect = m_rd.MeasureString(existing.m_strText, font);
                    }
                    existingRect.X = existing.m_pnLocation.X - existingRect.Width / 2f;
                    existingRect.Y = existing.m_pnLocation.Y;
                    // The first intersection found ends the scan and rejects the new label.
                    if (labelRect.IntersectsWith(existingRect))
                    {
                        overlaps = true;
                        break;
                    }
                }
                if (!overlaps)
                {
                    // A label that fits is inserted at the front of the list, ahead of the
                    // existing labels.
                    labels.Insert(0, label);
                }
            }
        }
    }
}
