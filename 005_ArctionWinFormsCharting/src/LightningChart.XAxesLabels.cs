/*
 * Draws the tick labels of every X axis in the XY view, and provides a helper that adds an
 * end-point label to a label list when it does not overlap the labels already there.
 * DrawXAxesLabels walks the first dsvgq axes of dsvgi, using the matching Y positions in dsvgr,
 * and calls khrwg one or more times per axis. Each call fills a local list that is drawn at once
 * under that pass's clip, plus the shared llLabelsDrawItems that is drawn unclipped after the
 * loop, and a clip list whose new items are copied into m_viewXY.qqflc. Sweeping axes may take two
 * passes with separate clip rectangles (qqgtj, qqgtk); other axes take one pass, or one per entry
 * of qqgto.olkpl. When dsvgs is set, saved per-axis alignments are written back after each axis is
 * drawn.
 */
namespace Arction.WinForms.Charting {
    public sealed partial class LightningChart : System.Windows.Forms.UserControl, IChartNode, IChartNodeInt, System.IDisposable
    {
        /// <summary>
        /// Entries of dsvgk and dsvgn are read by axis index, so they must hold at least dsvgq
        /// items whenever dsvgs is true.
        /// </summary>
        private void DrawXAxesLabels()
        {
            m_rd.EnableAntiAlias(true);
            m_rd.EnableAntiAlias(false);

            // These three flags are constant for the whole method and go to every khrwg call
            // unchanged.
            bool lb1 = true;
            bool lb2 = false;
            bool lb3 = true;
            // qqflc is emptied first so that after this method it holds only the clip items
            // gathered in this run.
            m_viewXY.qqflc.Clear();

            // Collects items from every axis and every pass; they are drawn once, with no clip,
            // after all axes are done, then disposed.
            System.Collections.Generic.List<Arction.RenderingDefinitions.BatchTextDrawItem> llLabelsDrawItems = new System.Collections.Generic.List<Arction.RenderingDefinitions.BatchTextDrawItem>();
            // This list is never cleared between axes, so each axis records liOuterStart to find
            // the items it added itself.
            System.Collections.Generic.List<Arction.RenderingDefinitions.BatchTextDrawItem> llThisAxisClipOuter = new System.Collections.Generic.List<Arction.RenderingDefinitions.BatchTextDrawItem>();
            // This list is cleared at the start of each axis, so after the passes it holds only
            // that axis's items and can be added to qqflc whole.
            System.Collections.Generic.List<Arction.RenderingDefinitions.BatchTextDrawItem> llThisAxisClipInner = new System.Collections.Generic.List<Arction.RenderingDefinitions.BatchTextDrawItem>();

            // These cursors advance only when an axis has the matching title, units or tick style
            // and the saved list is non-empty, so those lists are read in order of such axes
            // rather than by axis index.
            int liAxisTitleIndex = 0;
            int liAxisUnitsIndex = 0;
            int liMajorTickStyleIndex = 0;
            int liMinorTickStyleIndex = 0;

            for (int llAxis = 0; llAxis < dsvgq; llAxis++)
            {
                Arction.WinForms.Charting.Axes.AxisX lXAxis = dsvgi[llAxis];
                float lfAxisY = dsvgr[llAxis];
                llThisAxisClipInner.Clear();
                // Marks where this axis's entries will begin in the shared outer clip list.
                int liOuterStart = llThisAxisClipOuter.Count;

                if (lXAxis != null)
                {
                    lXAxis.ylogk(m_viewXY);
                }

                bool lbLogarithmicZeroForbidden = lXAxis.qtbcd(m_viewXY);

                if (lXAxis.m_enumScrollMode == XAxisScrollMode.Sweeping)
                {
                    /*
                        Sweeping mode.
                          New values appear at the first position (value minimum) on the axis. As the time goes on, 
                          the last position value slides towards the right and goes out of view. 
                          A minimum visible gap on the left side is saved in the beginning for new values. 
                          When the last position reaches the right end, it appears again at the first position (value minimum). 
                    */
                    int liScrollPhase = 1;
                    // Phase 2 starts once the scroll position enters the gap at the end of the
                    // range; e.g. Minimum 0, Maximum 100, gap 10 % gives range 100 and gap 10, so
                    // a position of 95 (> 90) selects phase 2 and 80 stays in phase 1.
                    double ldScrollRange = lXAxis.m_dMaximum - lXAxis.m_dMinimum;
                    double ldGapInAxisRange = lXAxis.m_dSweepingGapPercents * ldScrollRange / 100.0;
                    if (lXAxis.m_dScrollPos > (lXAxis.m_dMaximum - ldGapInAxisRange))
                    {
                        liScrollPhase = 2;
                    }

                    if (liScrollPhase == 1)
                    {
                        // Phase 1 draws a single pass over Minimum..Maximum with no clip, sending
                        // clip items to the outer list.
                        m_rd.SetClipRect(Arction.RenderingDefinitions.RectangleRD.Empty);

                        System.Collections.Generic.List<Arction.RenderingDefinitions.BatchTextDrawItem> llLocalItems =
                            new System.Collections.Generic.List<Arction.RenderingDefinitions.BatchTextDrawItem>();

                        khrwg(lXAxis, 0, liScrollPhase, lfAxisY,
                            m_viewXY.qqflk.Height, 0, lXAxis.m_dMinimum, lXAxis.m_dMaximum,
                            lb3,
                            lbLogarithmicZeroForbidden,
                            lb1,
                            lb2,
                            true,
                            ref llLocalItems,
                            ref llLabelsDrawItems,
                            ref llThisAxisClipOuter, null);
                        if (llLocalItems.Count > 0)
                        {
                            m_rd.DrawRotatedStringBatch(llLocalItems, false);
                        }
                        // Only the entries this axis appended (from liOuterStart on) are copied,
                        // so earlier axes' items are not added twice.
                        if (liOuterStart < llThisAxisClipOuter.Count)
                        {
                            m_viewXY.qqflc.AddRange(llThisAxisClipOuter.GetRange(liOuterStart, llThisAxisClipOuter.Count - liOuterStart));
                        }

                        llLocalItems.xcxdm();
                    }
                    else
                    {
                        // Scroll position shifted back by one range and forward by the gap; with
                        // range 100, gap 10 and position 95 this gives 5.
                        double ldScrollPos1 = lXAxis.m_dScrollPos - ldScrollRange + ldGapInAxisRange;
                        // The gap as pixels of the plot width between the margins; e.g. width 800
                        // with margins 50 and 30 gives 720, and 10 % of that rounds to 72.
                        int liOutSideAreaPixelsX = Arction.WinForms.Charting.MathRoutines.RoundToInt(
                            (dsuza - m_viewXY.m_iMarginLeft - m_viewXY.m_iMarginRight) * lXAxis.m_dSweepingGapPercents / 100.0);

                        // Kept so the second pass can compare its clip against the edges of this
                        // rectangle.
                        Arction.RenderingDefinitions.RectangleRD lRectAxisClip = m_viewXY.qqflk;
                        // The first clip runs from the left edge of the area to the pixel of
                        // ldScrollPos1 when reversed, and from that pixel to the right margin edge
                        // otherwise; one pixel of slack is added at the outer edge.
                        if (lXAxis.m_bReversed)
                        {
                            lXAxis.qqgtj.X = lRectAxisClip.X - 1;
                            lXAxis.qqgtj.Width = (float) Arction.WinForms.Charting.MathRoutines.RoundToInt(
                                lXAxis.mhwpr(ldScrollPos1, false, null) - m_viewXY.m_iMarginLeft);
                        }
                        else
                        {
                            lXAxis.qqgtj.X = (float)Arction.WinForms.Charting.MathRoutines.RoundToInt(
                                lXAxis.mhwpr(ldScrollPos1, false, null));
                            lXAxis.qqgtj.Width = (dsuza - m_viewXY.m_iMarginRight) - lXAxis.qqgtj.X + 1;
                        }

                        // A zero or negative width means nothing of the first pass is visible, so
                        // the pass is skipped.
                        if (lXAxis.qqgtj.Width > 0)
                        {
                            // The clip covers the full height dsuyz so labels above or below the
                            // plot area are not cut.
                            lXAxis.qqgtj.Y = 0;
                            lXAxis.qqgtj.Height = dsuyz;

                            System.Collections.Generic.List<Arction.RenderingDefinitions.BatchTextDrawItem> llLocalItems =
                                new System.Collections.Generic.List<Arction.RenderingDefinitions.BatchTextDrawItem>();

                            m_rd.SetClipRect(lXAxis.qqgtj);
                            khrwg(lXAxis,
                                0, liScrollPhase, lfAxisY,
                                m_viewXY.qqflk.Height, 0, lXAxis.m_dMinimum, lXAxis.m_dMaximum,
                                lb3,
                                lbLogarithmicZeroForbidden,
                                lb1,
                                lb2,
                                true,
                                ref llLocalItems,
                                ref llLabelsDrawItems, ref llThisAxisClipOuter, null);

                            if (llLocalItems.Count > 0)
                            {
                                // While drawing, the clip is widened into the margin on the outer
                                // side (to x = 0 when reversed, to dsuza otherwise), then X and
                                // Width are put back so qqgtj keeps the narrower rectangle.
                                int liClipWidth = (int)lXAxis.qqgtj.Width;
                                int liClipX = (int)lXAxis.qqgtj.X;
                                if (lXAxis.m_bReversed)
                                {
                                    lXAxis.qqgtj.Width = m_viewXY.m_iMarginLeft + liClipWidth;
                                    lXAxis.qqgtj.X = 0;
                                }
                                else
                                {
                                    lXAxis.qqgtj.Width = dsuza - liClipX;
                                }
                                m_rd.SetClipRect(lXAxis.qqgtj);
                                m_rd.DrawRotatedStringBatch(llLocalItems, false);
                                lXAxis.qqgtj.X = liClipX;
                                lXAxis.qqgtj.Width = liClipWidth;
                            }
                            if (liOuterStart < llThisAxisClipOuter.Count)
                            {
                                m_viewXY.qqflc.AddRange(llThisAxisClipOuter.GetRange(liOuterStart, llThisAxisClipOuter.Count - liOuterStart));
                            }
                            // The clip is reset after each pass so later drawing is not limited by
                            // it.
                            m_rd.SetClipRect(Arction.RenderingDefinitions.RectangleRD.Empty);
                            llLocalItems.xcxdm();

                        }

                        // Set when the second clip had to be shortened to keep the gap free; a
                        // limited clip is not widened into the margin later.
                        bool lbLimited = false;
                        if (lXAxis.m_bReversed)
                        {
                            // When reversed, the second clip starts at the pixel of ScrollPos
                            // minus range; if the gap would then run past the left edge, the width
                            // is capped to the area width minus the gap pixels.
                            int liClipMaxX = Arction.WinForms.Charting.MathRoutines.RoundToInt(
                                lXAxis.mhwpr(lXAxis.m_dScrollPos - ldScrollRange, false, null));
                            lXAxis.qqgtk.X = liClipMaxX;
                            if (liClipMaxX - liOutSideAreaPixelsX < lRectAxisClip.Left)
                            {
                                lXAxis.qqgtk.Width = lRectAxisClip.Right - lRectAxisClip.Left - liOutSideAreaPixelsX;
                                lbLimited = true;
                            }
                            else
                            {
                                lXAxis.qqgtk.Width = lRectAxisClip.Right - liClipMaxX;
                            }
                        }
                        else
                        {
                            int liClipMaxX = Arction.WinForms.Charting.MathRoutines.RoundToInt(
                                lXAxis.mhwpr(lXAxis.m_dScrollPos - ldScrollRange, false, null));

                            // If the end pixel plus the gap passes the right margin edge, the
                            // width is capped to the plot width minus the gap; otherwise the clip
                            // runs from one pixel left of the area to that end pixel.
                            if (liClipMaxX + liOutSideAreaPixelsX > dsuza - m_viewXY.m_iMarginRight)
                            {
                                lXAxis.qqgtk.Width = dsuza - liOutSideAreaPixelsX - m_viewXY.m_iMarginLeft - m_viewXY.m_iMarginRight;
                                lbLimited = true;
                            }
                            else
                            {
                                lXAxis.qqgtk.X = lRectAxisClip.X - 1;
                                lXAxis.qqgtk.Width = liClipMaxX - lXAxis.qqgtk.X;
                            }
                        }

                        // As with the first pass, a non-positive width skips the second pass.
                        if (lXAxis.qqgtk.Width > 0)
                        {
                            System.Collections.Generic.List<Arction.RenderingDefinitions.BatchTextDrawItem> llLocalItems =
                                new System.Collections.Generic.List<Arction.RenderingDefinitions.BatchTextDrawItem>();

                            lXAxis.qqgtk.Y = 0;
                            lXAxis.qqgtk.Height = dsuyz;
                            // qqgtm is reset to 0 before the second pass.
                            lXAxis.qqgtm = 0;
                            m_rd.SetClipRect(lXAxis.qqgtk);
                            // The second pass uses the range shifted one full range up, e.g.
                            // 0..100 becomes 100..200, and writes its clip items to the inner
                            // list.
                            khrwg(lXAxis,
                                1, liScrollPhase, lfAxisY,
                                m_viewXY.qqflk.Height, 0, lXAxis.m_dMinimum + ldScrollRange, lXAxis.m_dMaximum + ldScrollRange,
                                lb3,
                                lbLogarithmicZeroForbidden,
                                lb1,
                                lb2,
                                true,
                                ref llLocalItems,
                                ref llLabelsDrawItems, ref llThisAxisClipInner, null);
                            // When not limited, the clip is again widened into the margin for
                            // drawing and restored afterwards.
                            if (llLocalItems.Count > 0)
                            {
                                int liClipWidth = (int)lXAxis.qqgtk.Width;
                                int liClipX = (int)lXAxis.qqgtk.X;
                                if (lXAxis.m_bReversed)
                                {
                                    if (!lbLimited)
                                    {
                                        lXAxis.qqgtk.Width = dsuza - liClipX;
                                    }
                                }
                                else
                                {
                                    if (!lbLimited)
                                    {
                                        lXAxis.qqgtk.X = 0;
                                        lXAxis.qqgtk.Width = m_viewXY.m_iMarginLeft + liClipWidth;
                                    }
                                }
                                m_rd.SetClipRect(lXAxis.qqgtk);
                                m_rd.DrawRotatedStringBatch(llLocalItems, false);
                                lXAxis.qqgtk.X = liClipX;
                                lXAxis.qqgtk.Width = liClipWidth;
                            }
                            if (0 < llThisAxisClipInner.Count)
                            {
                                // The inner list was cleared for this axis, so it can be added
                                // whole without duplicates.
                                m_viewXY.qqflc.AddRange(llThisAxisClipInner);
                            }
                            m_rd.SetClipRect(Arction.RenderingDefinitions.RectangleRD.Empty);
                            llLocalItems.xcxdm();
                        }
                    }
                }
                else
                {
                    /*
                        Standard (Descending) mode
                    */
                    lXAxis.qqgtj = m_viewXY.qqfll;
                    System.Collections.Generic.List<Arction.RenderingDefinitions.BatchTextDrawItem> llLocalItems =
                        new System.Collections.Generic.List<Arction.RenderingDefinitions.BatchTextDrawItem>();
                    m_rd.SetClipRect(Arction.RenderingDefinitions.RectangleRD.Empty);

                    // With qqgto.olkpl entries, khrwg runs once per eexgc over its acfog..acfoh
                    // range, with qqgtl set to that entry's index first.
                    if (lXAxis.qqgto.olkpl != null && 0 < lXAxis.qqgto.olkpl.Count)
                    {
                        for (int pl = 0; pl < lXAxis.qqgto.olkpl.Count; pl++)
                        {
                            eexgc lpScaleDivision = lXAxis.qqgto.olkpl[pl];
                            lXAxis.qqgtl = pl;
                            khrwg(lXAxis, 0, 1, lfAxisY,
                                m_viewXY.qqflk.Height, 0, lpScaleDivision.acfog, lpScaleDivision.acfoh,
                                lb3,
                                lbLogarithmicZeroForbidden,
                                lb1,
                                lb2,
                                true,
                                ref llLocalItems,
                                ref llLabelsDrawItems,
                                ref llThisAxisClipInner,
                                lpScaleDivision);
                        }

                        // mhwqn fills both scale breaks and their positions, but only the left
                        // break is used, and only when its style is not None.
                        float lfScaleBreakPos = 0, lfScaleBreakPosRel = 0;
                        Arction.WinForms.Charting.Axes.ScaleBreak lsbLeft = null; 
                        Arction.WinForms.Charting.Axes.ScaleBreak lsbRight = null;
                        lXAxis.mhwqn(ref lsbLeft, ref lsbRight, ref lfScaleBreakPos, ref lfScaleBreakPosRel);
                        
                        if (lsbLeft != null && lsbLeft.m_style != Arction.WinForms.Charting.Axes.ScaleBreakStyle.None)
                        {
                            khrwh(lXAxis, null, lsbLeft);
                        }
                    }
                    else
                    {
                        // Without entries the axis is drawn once over Minimum..Maximum.
                        khrwg(lXAxis, 0, 1, lfAxisY,
                            m_viewXY.qqflk.Height, 0, lXAxis.m_dMinimum, lXAxis.m_dMaximum,
                            lb3, lbLogarithmicZeroForbidden,
                            lb1,
                            lb2,
                            true,
                            ref llLocalItems,
                            ref llLabelsDrawItems, ref llThisAxisClipInner, null);
                    }

                    // The local items are drawn right away with the clip left empty.
                    if (llLocalItems.Count > 0)
                    {
                        m_rd.DrawRotatedStringBatch(llLocalItems, false);
                    }
                    if (0 < llThisAxisClipInner.Count)
                    {
                        m_viewXY.qqflc.AddRange(llThisAxisClipInner);
                    }

                    llLocalItems.xcxdm();
                }

                // Restoring happens after drawing, so the alignments in effect while drawing are
                // the temporary ones.
                if (dsvgs)
                {
                    #region Restore original changes
                    if (lXAxis.m_title != null && dsvgl.Count != 0)
                    {
                        lXAxis.m_title.m_enumVertAlign = dsvgl[liAxisTitleIndex++];
                    }
                    if (lXAxis.m_units != null && dsvgm.Count != 0)
                    {
                        lXAxis.m_units.m_enumVertAlign = dsvgm[liAxisUnitsIndex++];
                    }
                    lXAxis.m_enumLabelsPos = dsvgk[llAxis];
                    lXAxis.m_enumAlignment = dsvgn[llAxis];
                    if (lXAxis.m_majorTickStyle != null && dsvgo.Count != 0)
                    {
                        lXAxis.m_majorTickStyle.m_enumAlignment = dsvgo[liMajorTickStyleIndex++];
                    }
                    if (lXAxis.m_minorTickStyle != null && dsvgp.Count != 0)
                    {
                        lXAxis.m_minorTickStyle.m_enumAlignment = dsvgp[liMinorTickStyleIndex++];
                    }
                    #endregion
                }
            }

            //Set global clip area and draw labels
            Arction.RenderingDefinitions.RectangleRD lRectClip = m_rd.GetClipRect();
            // The clip current after the loop is kept, and the clip is cleared so the shared
            // labels draw unclipped.
            m_rd.SetClipRect(Arction.RenderingDefinitions.RectangleRD.Empty);

            if (llLabelsDrawItems.Count > 0)
            {
                m_rd.DrawRotatedStringBatch(llLabelsDrawItems, false);
            }

            //Clear outer draw labels 
            foreach (Arction.RenderingDefinitions.BatchTextDrawItem llLabelsDrawItem in llLabelsDrawItems)
            {
                // Shared items are disposed only after their batch has been drawn.
                llLabelsDrawItem.Dispose();
            }

            //Clear outer draw labels 
            foreach (Arction.RenderingDefinitions.BatchTextDrawItem llOtherAxisClip in llThisAxisClipOuter)
            {
                // Outer clip items are disposed only here, after every axis has been processed.
                llOtherAxisClip.Dispose();
            }

            //Restore clip area
            m_rd.SetClipRect(lRectClip);
        }

        /// <summary>
        /// Adds a label only when labelItems exists with fewer than 3 items and the axis shows
        /// end-point labels; the pixel and value used are at index Length / divisor, e.g. 10
        /// entries with divisor 2 give index 5.
        /// </summary>
        private void AddEndPointLabel(string format, Arction.RenderingDefinitions.PointFloat location, Arction.RenderingDefinitions.SharedFont font, Arction.RenderingDefinitions.ColorRD color, Arction.RenderingDefinitions.RectangleRD clipRect, int divisor, Arction.RenderingDefinitions.PointFloat[] points, Arction.RenderingDefinitions.PointFloat[] pixelPoints, double[] axisValues, System.Collections.Generic.List<Arction.RenderingDefinitions.BatchTextDrawItem> labelItems, Arction.WinForms.Charting.Axes.AxisBase axis, Arction.WinForms.Charting.Titles.AxisTitle title, Arction.RenderingDefinitions.Alignment alignment, Arction.RenderingDefinitions.Alignment alignmentSecondary)
        {
            if (labelItems != null)
            {
                if (labelItems.Count < 3 && axis.m_bEndPointLabelsVisible)
                {
                    if (pixelPoints != null && pixelPoints.Length != 0)
                    {
                        if (axisValues != null && axisValues.Length != 0)
                        {
                            int liPixelArrayLength = pixelPoints.Length / divisor;
                            int liAxisValuesArrayLength = axisValues.Length / divisor;
                            float lPointPixelMax = pixelPoints[liPixelArrayLength].X;
                            // For a Y axis the label's X comes from location, not from the pixel
                            // point.
                            if ((object)axis is Arction.WinForms.Charting.Axes.AxisY)
                            {
                                lPointPixelMax = location.X;
                            }
                            double ldAxisValue = axisValues[liAxisValuesArrayLength];

                            // mdksu gives a text that FormatAxisValue receives together with the
                            // format string.
                            string lsLabelText = axis.mdksu(ldAxisValue);
                            lsLabelText = axis.FormatAxisValue(ldAxisValue, format, lsLabelText, true);

                            Arction.RenderingDefinitions.BatchTextDrawItem lLabelDrawItem =
                                 new Arction.RenderingDefinitions.BatchTextDrawItem(
                                    axis.m_majorTickStyle, title, lsLabelText, location, font, color, alignment, alignmentSecondary, axis.m_dLabelsAngle, ref clipRect);

                            Arction.RenderingDefinitions.RectangleRD lRectFTextMeasured = lLabelDrawItem.m_rectFTextMeasured;
                            // When the item has no measured rectangle, the text is measured with
                            // the renderer.
                            if (lRectFTextMeasured.IsEmpty)
                            {
                                lRectFTextMeasured = m_rd.MeasureString(lsLabelText, font);
                            }

                            // The rectangle is centred horizontally on the label's X, with its top
                            // at the label's Y.
                            lLabelDrawItem.m_pnLocation.X = lPointPixelMax;
                            lRectFTextMeasured.X = (lLabelDrawItem.m_pnLocation.X - (lRectFTextMeasured.Width / 2.0f));
                            lRectFTextMeasured.Y = lLabelDrawItem.m_pnLocation.Y;

                            //See if currently generated label collides with any already defined labels.
                            bool lbCollides = false;
                            // Each existing label gets the same centring, so the two rectangles
                            // are compared in the same way; the first overlap ends the search.
                            foreach (Arction.RenderingDefinitions.BatchTextDrawItem llLabelDrawObject in labelItems)
                            {
                                Arction.RenderingDefinitions.RectangleRD lRectFTextMeasuredOther = llLabelDrawObject.m_rectFTextMeasured;
                                if (lRectFTextMeasuredOther.IsEmpty)
                                {
                                    lRectFTextMeasuredOther = m_rd.MeasureString(llLabelDrawObject.m_strText, font);
                                }
                                lRectFTextMeasuredOther.X = (llLabelDrawObject.m_pnLocation.X - (lRectFTextMeasuredOther.Width / 2.0f));
                                lRectFTextMeasuredOther.Y = llLabelDrawObject.m_pnLocation.Y;

                                if (lRectFTextMeasured.IntersectsWith(lRectFTextMeasuredOther))
                                {
                                    lbCollides = true;
                                    break;
                                }
                            }

                            if(!lbCollides)
                            {
                                // A label that overlaps nothing is put at the front of the list.
                                labelItems.Insert(0, lLabelDrawItem);
                            }
                        }
                    }
                }
            }
        }
    }
}
