/*
 * Computes the XY view's plot margins and the screen position of each visible X and Y axis, and
 * returns true only when one of the four margins changed. khruf works in two passes. The first
 * pass measures the visible X axes with mhwqa and stacks them below or above the plot according to
 * the layout's XAxisAutoPlacement mode, which settles the top and bottom margins. The second pass
 * measures the visible Y axes with egjfo and khrug and lays them out left and right, optionally
 * per segment, which settles the left and right margins. Results are kept in this control's dsvg
 * fields and copied into m_viewXY's m_iMargin values. The chart title, legend boxes and scroll
 * bars can each enlarge a margin.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using Arction.WinForms.Charting.Axes;
using Arction.WinForms.Charting.Views;
using Arction.WinForms.Charting.Views.ViewXY;
using SharedFont = Arction.RenderingDefinitions.SharedFont;
namespace Arction.WinForms.Charting
{
    public sealed partial class LightningChart : UserControl, IChartNode, IChartNodeInt
    {
        /// <summary>
        /// Returns false without changing any margin when there is no XY view, or when the view
        /// lacks at least one X axis and one Y axis. Otherwise it returns true only if a final
        /// margin differs from its value on entry. yAxesLayout selects the Segmented, Stacked or
        /// other arrangement used in the Y pass.
        /// </summary>
        private bool khruf(YAxesLayout yAxesLayout)
        {
            // Check data availability.
            if (m_viewXY == null) return false;
            // Both axis lists must exist and hold at least one axis; everything after this point
            // relies on that.
            if (m_viewXY.m_listXAxes == null || m_viewXY.m_listYAxes == null || m_viewXY.m_listXAxes.Count < 1 || m_viewXY.m_listYAxes.Count < 1) return false;

            // Snapshot of the margins on entry: dsvge is left, dsvgg right, dsvgf top and dsvgh
            // bottom. The return value is decided by comparing the final margins with these.
            int iOldMarginLeft = this.dsvge;
            int iOldMarginRight = this.dsvgg;
            int iOldMarginTop = this.dsvgf;
            int iOldMarginBottom = this.dsvgh;
            // Working copies of the margins. The automatic and the manual branches below both
            // reassign all four before they are stored.
            int iMarginLeft = this.dsvge;
            int iMarginTop = this.dsvgf;
            int iMarginRight = this.dsvgg;
            int iMarginBottom = this.dsvgh;

            // The view's working margins are reset to the user-set m_margins, so the manual
            // branches start from those values and not from an earlier automatic result.
            this.m_viewXY.m_iMarginLeft = this.m_viewXY.m_margins.Left;
            this.m_viewXY.m_iMarginTop = this.m_viewXY.m_margins.Top;
            this.m_viewXY.m_iMarginRight = this.m_viewXY.m_margins.Right;
            this.m_viewXY.m_iMarginBottom = this.m_viewXY.m_margins.Bottom;

            AxisLayout al = this.m_viewXY.m_axisLayout;
            if (al != null)
            {
                al.ylogk(this.m_viewXY);
            }

            //Gap between axis when autoplaced.
            float AxisGap = 5;
            // Margins are rebuilt from axis sizes only when a layout exists and asks for it. With
            // no AxisLayout the gap stays 5, placement stays Off and the manual-margin paths run.
            bool bAutoAdjustMargins = false;
            if (al != null)
            {
                AxisGap = (float)al.m_dAutoAdjustAxisGap;
                bAutoAdjustMargins = al.m_bAutoAdjustMargins;
            }

            // Per-call caches of the visible X axes. dsvgi holds the axes and dsvgj their measured
            // gross sizes. dsvgk to dsvgp hold the label, title, units, axis and tick alignments
            // as they were before auto-placement rewrites them.
            dsvgi.Clear();
            dsvgj.Clear();
            dsvgk.Clear();
            dsvgl.Clear();
            dsvgm.Clear();
            dsvgn.Clear();
            dsvgo.Clear();
            dsvgp.Clear();

            /*-----------------------------------------------------------------------------------------------*/
            /*-----------------------------------------------------------------------------------------------*/
            /*----------------------	Do BOTTOM / TOP AXIS Auto placement		--------------------------*/
            /*-----------------------------------------------------------------------------------------------*/
            /*-----------------------------------------------------------------------------------------------*/
            int iBottomAxisCount = this.m_viewXY.m_listXAxes != null ? this.m_viewXY.m_listXAxes.Count : 0;
            // Only visible X axes are collected. i is the index in the view's full list and is
            // passed to mhwqa, while the caches use their own compacted indices.
            for (int i = 0; i < iBottomAxisCount; i++)
            {
                AxisX axis = this.m_viewXY.m_listXAxes[i];
                if (axis.m_bVisible)
                {
                    dsvgi.Add(axis);
                    // mhwqa measures the axis at the width currently left between the left and
                    // right margins. The false flag differs from the true passed when X labels are
                    // measured again against the Y-axis margins.
                    dsvgj.Add(axis.mhwqa(al, i, axis.m_dMinimum, axis.m_dMaximum, dsvcm, this.dsuza - this.dsvge - this.dsvgg, false));
                    dsvgk.Add(axis.m_enumLabelsPos);
                    // Title, units and tick alignments are added only when that part exists, so
                    // these lists can be shorter than dsvgi and need not line up with it by index.
                    if (axis.m_title != null) dsvgl.Add(axis.m_title.m_enumVertAlign);
                    if (axis.m_units != null) dsvgm.Add(axis.m_units.m_enumVertAlign);
                    dsvgn.Add(axis.m_enumAlignment);
                    if (axis.m_majorTickStyle != null) dsvgo.Add(axis.m_majorTickStyle.m_enumAlignment);
                    if (axis.m_minorTickStyle != null) dsvgp.Add(axis.m_minorTickStyle.m_enumAlignment);
                }
            }

            // dsvgq is the visible X axis count. dsvgr gets one vertical position per visible X
            // axis in the positioning switch further down.
            this.dsvgq = this.dsvgi.Count;
            this.dsvgr = new float[this.dsvgq];

            float top = (float)this.m_viewXY.m_iMarginTop;
            // Provisional bottom edge. It is replaced by dsuyz minus the final bottom margin,
            // without this padding, before any axis is positioned.
            float bottom = this.dsuyz - iMarginBottom - 1; // 1 pixel padding from rendering bottom.

            if (al != null & bAutoAdjustMargins)
            {
                // A visible chart title without qqffk set reserves space. Its height is measured
                // and cached in qqfto only while that cached value is negative.
                if (m_title != null && m_title.m_bVisible && !m_title.qqffk)
                {
                    if (m_title.qqfto < 0) m_title.qqfto = AxisBase.mdksy(m_title.m_strTitleText, this.m_title.qqfeg, this.m_title.m_dAngle, this.dsvcm).Height;
                    // Alignment values 0 to 4 are handled as a title above the plot and move the
                    // top edge down by the title height plus 4. Values 7 to 11 are handled as
                    // below the plot and move the bottom edge up. Any other value leaves both
                    // edges alone.
                    if (0 <= (int)m_title.m_enumAlign && (int)m_title.m_enumAlign <= 4)
                    {
                        top = m_title.qqfto + 4;
                    }
                    else if (7 <= (int)m_title.m_enumAlign && (int)m_title.m_enumAlign <= 11)
                    {
                        bottom = this.dsuyz - m_title.qqfto - 4;
                    }
                }
            }

            // Starting values for the per-mode cursors. The final axis positions are computed
            // again from the settled top and bottom anchors.
            float currentTopYPos = top, currentBottomYPos = bottom;
            // dsvgt totals the height of X axes placed above the plot, while
            // maxXAxisGrossSizeToBeApplied totals what must fit below it.
            this.dsvgt = 0;
            float maxXAxisGrossSizeToBeApplied = 0f;
            bool titleAutoplacement = false;
            XAxisAutoPlacement autoPlacement = XAxisAutoPlacement.Off;
            if (al != null)
            {
                // dsvgs is set whenever a layout exists; in Off mode it is then replaced by the
                // title auto-placement flag.
                dsvgs = true;
                autoPlacement = al.m_XAxisAutoPlacement;
                titleAutoplacement = al.m_bXAxisTitleAutoplacement;
            }
            // First switch: work out how much vertical space the X axes need on each side. In the
            // automatic modes it also rewrites each axis's title, units, label and tick alignments
            // to match the side it is assigned to.
            switch (autoPlacement)
            {
                // Off keeps each axis at its own Position, so only the largest axis size counts
                // and the sizes are not summed.
                case XAxisAutoPlacement.Off:
                    this.dsvgs = titleAutoplacement;
                    for (int i = 0; i < this.dsvgq; i++)
                    {
                        AxisX axis = this.dsvgi[i];

                        /* Title placement top/bottom (if requested). */
                        if (titleAutoplacement)
                        {
                            /* Check which side to put the label. */
                            XAxisTitleAlignmentVertical TitleVertAlign = XAxisTitleAlignmentVertical.Center;
                            // A top-aligned axis gets its title and units below it, and any other
                            // axis gets them above.
                            if (axis.m_enumAlignment == AlignmentVertical.Top) TitleVertAlign = XAxisTitleAlignmentVertical.Bottom;
                            else TitleVertAlign = XAxisTitleAlignmentVertical.Top;
                            if (axis.m_title != null) axis.m_title.m_enumVertAlign = TitleVertAlign;
                            if (axis.m_units != null) axis.m_units.m_enumVertAlign = TitleVertAlign;
                        }

                        // Running maximum of the axis sizes. It is then reduced by qqfiq.Height
                        // minus the axis Position percentage of that height, and only when that
                        // amount is positive. Example: with a height of 400 and Position 90 the
                        // maximum drops by 400 - 360 = 40; at Position 100 nothing is removed.
                        maxXAxisGrossSizeToBeApplied = Math.Max(maxXAxisGrossSizeToBeApplied, this.dsvgj[i]);

                        // Correct for acual overlap adjusting margins
                        maxXAxisGrossSizeToBeApplied -= this.m_viewXY.qqfiq.Height - (float)axis.Position / 100f * this.m_viewXY.qqfiq.Height > 0f ? this.m_viewXY.qqfiq.Height - (float)axis.Position / 100f * this.m_viewXY.qqfiq.Height : 0f;
                    }
                    // One AxisGap is added for each pair of neighbouring axes, and the result is
                    // raised to qqfme if smaller. With no visible X axes the gap term is negative
                    // and the qqfme floor decides the result.
                    maxXAxisGrossSizeToBeApplied += (dsvgq - 1) * AxisGap;
                    if (maxXAxisGrossSizeToBeApplied < m_viewXY.qqfme)
                    {
                        maxXAxisGrossSizeToBeApplied = m_viewXY.qqfme;
                    }
                    break;

                // AllBottom stacks every visible X axis below the plot, so their sizes are summed.
                // Titles and units go to the Top setting and labels to Far.
                case XAxisAutoPlacement.AllBottom:
                    for (int i = 0; i < this.dsvgq; i++)
                    {
                        maxXAxisGrossSizeToBeApplied += this.dsvgj[i];

                        if (titleAutoplacement)
                        {
                            if (dsvgi[i].m_title != null) dsvgi[i].m_title.m_enumVertAlign = XAxisTitleAlignmentVertical.Top;
                            if (dsvgi[i].m_units != null) dsvgi[i].m_units.m_enumVertAlign = XAxisTitleAlignmentVertical.Top;
                        }
                        dsvgi[i].m_enumLabelsPos = Alignment.Far;
                    }
                    maxXAxisGrossSizeToBeApplied += (dsvgq - 1) * AxisGap;
                    if (maxXAxisGrossSizeToBeApplied < m_viewXY.qqfme)
                    {
                        maxXAxisGrossSizeToBeApplied = m_viewXY.qqfme;
                    }
                    break;

                // AllTop stacks every axis above the plot and totals into dsvgt. It forces Top
                // axis alignment and Near labels and ticks on each axis.
                case XAxisAutoPlacement.AllTop:
                    for (int i = 0; i < this.dsvgq; i++)
                    {
                        this.dsvgt += this.dsvgj[i];
                        AxisX axis = dsvgi[i];
                        if (titleAutoplacement)
                        {
                            if (axis.m_title != null) axis.m_title.m_enumVertAlign = XAxisTitleAlignmentVertical.Bottom;
                            if (axis.m_units != null) axis.m_units.m_enumVertAlign = XAxisTitleAlignmentVertical.Bottom;
                        }
                        axis.m_enumLabelsPos = Alignment.Near;
                        axis.m_enumAlignment = AlignmentVertical.Top;
                        if (axis.m_majorTickStyle != null) axis.m_majorTickStyle.m_enumAlignment = Alignment.Near;
                        if (axis.m_minorTickStyle != null) axis.m_minorTickStyle.m_enumAlignment = Alignment.Near;
                    }
                    dsvgt += ((dsvgq - 1) * AxisGap);
                    if (dsvgt < m_viewXY.qqfme)
                    {
                        dsvgt = m_viewXY.qqfme;
                    }
                    break;

                // BottomThenTop alternates sides starting below: indices 0, 2, 4 go below and 1,
                // 3, 5 go above. The counters start at -1, so after the loop each equals that
                // side's axis count minus one, which is the number of gaps. A value of -1 means
                // that side is empty, and its floor is skipped. Example: sizes 30, 20 and 25 with
                // a gap of 5 give 30 + 25 + 5 = 60 below and 20 above, each then raised to qqfme
                // if smaller.
                case XAxisAutoPlacement.BottomThenTop:
                    // Count number of Top and Bottom axis.
                    {
                        bool bCounter = true;
                        float fHeight1 = currentBottomYPos, fHeight2 = currentTopYPos + 1;
                        int top_counter = -1, bot_counter = -1;
                        for (int i = 0; i < dsvgq; i++)
                        {
                            if (bCounter)
                            {
                                bot_counter++;
                                fHeight1 += this.dsvgj[i];
                                maxXAxisGrossSizeToBeApplied += this.dsvgj[i];

                                if (titleAutoplacement)
                                {
                                    if (dsvgi[i].m_title != null) dsvgi[i].m_title.m_enumVertAlign = XAxisTitleAlignmentVertical.Top;
                                    if (dsvgi[i].m_units != null) dsvgi[i].m_units.m_enumVertAlign = XAxisTitleAlignmentVertical.Top;
                                }

                                dsvgi[i].m_enumLabelsPos = Alignment.Far;
                            }
                            else
                            {
                                top_counter++;
                                fHeight2 -= this.dsvgj[i];
                                this.dsvgt += this.dsvgj[i];

                                AxisX axis = dsvgi[i];
                                if (titleAutoplacement)
                                {
                                    if (axis.m_title != null) axis.m_title.m_enumVertAlign = XAxisTitleAlignmentVertical.Bottom;
                                    if (axis.m_units != null) axis.m_units.m_enumVertAlign = XAxisTitleAlignmentVertical.Bottom;
                                }

                                axis.m_enumLabelsPos = Alignment.Near;
                                axis.m_enumAlignment = AlignmentVertical.Top;
                                if (axis.m_majorTickStyle != null) axis.m_majorTickStyle.m_enumAlignment = Alignment.Near;
                                if (axis.m_minorTickStyle != null) axis.m_minorTickStyle.m_enumAlignment = Alignment.Near;
                            }
                            bCounter = !bCounter;
                        }
                        if (0 < top_counter) this.dsvgt += ((top_counter) * AxisGap);
                        if (0 < bot_counter) maxXAxisGrossSizeToBeApplied += ((bot_counter) * AxisGap);
                        if (0 <= top_counter && dsvgt < m_viewXY.qqfme)
                        {
                            dsvgt = m_viewXY.qqfme;
                        }
                        if (0 <= bot_counter && maxXAxisGrossSizeToBeApplied < m_viewXY.qqfme)
                        {
                            maxXAxisGrossSizeToBeApplied = m_viewXY.qqfme;
                        }
                    }
                    break;

                // TopThenBottom mirrors BottomThenTop: even indices go above the plot and odd ones
                // below, with the same gap and floor rules.
                case XAxisAutoPlacement.TopThenBottom:
                    // Count number of Top and Bottom axis.
                    {
                        bool bCounter = false;
                        float fHeight1 = currentBottomYPos, fHeight2 = currentTopYPos;
                        int top_counter = -1, bot_counter = -1;
                        for (int i = 0; i < dsvgq; i++)
                        {
                            if (bCounter)
                            {
                                bot_counter++;
                                fHeight1 += this.dsvgj[i];
                                maxXAxisGrossSizeToBeApplied += (this.dsvgj[i]);

                                if (titleAutoplacement)
                                {
                                    if (dsvgi[i].m_title != null) dsvgi[i].m_title.m_enumVertAlign = XAxisTitleAlignmentVertical.Top;
                                    if (dsvgi[i].m_units != null) dsvgi[i].m_units.m_enumVertAlign = XAxisTitleAlignmentVertical.Top;
                                }

                                dsvgi[i].m_enumLabelsPos = Alignment.Far;
                            }
                            else
                            {
                                top_counter++;
                                fHeight2 -= this.dsvgj[i];
                                this.dsvgt += this.dsvgj[i];

                                AxisX axis = dsvgi[i];
                                if (titleAutoplacement)
                                {
                                    if (axis.m_title != null) axis.m_title.m_enumVertAlign = XAxisTitleAlignmentVertical.Bottom;
                                    if (axis.m_units != null) axis.m_units.m_enumVertAlign = XAxisTitleAlignmentVertical.Bottom;
                                }

                                axis.m_enumLabelsPos = Alignment.Near;
                                axis.m_enumAlignment = AlignmentVertical.Top;
                                if (axis.m_majorTickStyle != null) axis.m_majorTickStyle.m_enumAlignment = Alignment.Near;
                                if (axis.m_minorTickStyle != null) axis.m_minorTickStyle.m_enumAlignment = Alignment.Near;
                            }
                            bCounter = !bCounter;
                        }
                        if (0 < bot_counter) maxXAxisGrossSizeToBeApplied += ((bot_counter) * AxisGap);
                        if (0 < top_counter) this.dsvgt += ((top_counter) * AxisGap);
                        if (0 <= bot_counter && maxXAxisGrossSizeToBeApplied < m_viewXY.qqfme)
                        {
                            maxXAxisGrossSizeToBeApplied = m_viewXY.qqfme;
                        }
                        if (0 <= top_counter && dsvgt < m_viewXY.qqfme)
                        {
                            dsvgt = m_viewXY.qqfme;
                        }
                    }
                    break;

                // Explicit follows each axis's own m_eExplicitAutoPlacementSide. Bottom goes below
                // the plot, and every other value is treated as above.
                case XAxisAutoPlacement.Explicit:
                    // Count number of Top and Bottom axis.
                    {
                        float fHeight1 = currentBottomYPos, fHeight2 = currentTopYPos + 1;
                        int top_counter = -1, bot_counter = -1;
                        for (int i = 0; i < dsvgq; i++)
                        {
                            if (dsvgi[i].m_eExplicitAutoPlacementSide == XAxisExplicitAutoPlacementSide.Bottom)
                            {
                                bot_counter++;
                                fHeight1 += this.dsvgj[i];
                                maxXAxisGrossSizeToBeApplied += (this.dsvgj[i]);

                                if (titleAutoplacement)
                                {
                                    if (dsvgi[i].m_title != null) dsvgi[i].m_title.m_enumVertAlign = XAxisTitleAlignmentVertical.Top;
                                    if (dsvgi[i].m_units != null) dsvgi[i].m_units.m_enumVertAlign = XAxisTitleAlignmentVertical.Top;
                                }

                                dsvgi[i].m_enumLabelsPos = Alignment.Far;
                            }
                            else
                            {
                                top_counter++;
                                fHeight2 -= this.dsvgj[i];
                                this.dsvgt += this.dsvgj[i];

                                AxisX axis = dsvgi[i];
                                if (titleAutoplacement)
                                {
                                    if (axis.m_title != null) axis.m_title.m_enumVertAlign = XAxisTitleAlignmentVertical.Bottom;
                                    if (axis.m_units != null) axis.m_units.m_enumVertAlign = XAxisTitleAlignmentVertical.Bottom;
                                }

                                axis.m_enumLabelsPos = Alignment.Near;
                                axis.m_enumAlignment = AlignmentVertical.Top;
                                if (axis.m_majorTickStyle != null) axis.m_majorTickStyle.m_enumAlignment = Alignment.Near;
                                if (axis.m_minorTickStyle != null) axis.m_minorTickStyle.m_enumAlignment = Alignment.Near;
                            }
                        }
                        if (0 < bot_counter) maxXAxisGrossSizeToBeApplied += ((bot_counter) * AxisGap);
                        if (0 < top_counter) this.dsvgt += ((top_counter) * AxisGap);
                        if (0 <= bot_counter && maxXAxisGrossSizeToBeApplied < m_viewXY.qqfme)
                        {
                            maxXAxisGrossSizeToBeApplied = m_viewXY.qqfme;
                        }
                        if (0 <= top_counter && dsvgt < m_viewXY.qqfme)
                        {
                            dsvgt = m_viewXY.qqfme;
                        }
                    }
                    break;
            }

            //margins
            if (bAutoAdjustMargins)
            {
                // Automatic top and bottom margins. topRequired collects the title and the
                // top-side axes, and bottomRequired keeps the title height for later use.
                // bAutoAdjustMargins can be true only when a layout exists, so al is not null
                // inside this branch.
                float topRequired = 0, bottomRequired = 0;

                /* Adjust margin depending on title height. */
                if (m_title != null && m_title.m_bVisible && !m_title.qqffk)
                {
                    // The cached title height is refreshed here when it is zero or negative, a
                    // wider condition than the earlier negative-only check.
                    if (m_title.qqfto <= 0) m_title.qqfto = AxisBase.mdksy(m_title.m_strTitleText, this.m_title.qqfeg, this.m_title.m_dAngle, this.dsvcm).Height;
                    bottomRequired = m_title.qqfto;
                    // Only a top-aligned title with non-empty text reserves its height plus 4 at
                    // the top. A bottom-aligned title's height is added to the bottom margin near
                    // the end of this branch.
                    if (0 <= (int)m_title.m_enumAlign && (int)m_title.m_enumAlign <= 4 && m_title.m_strTitleText.Length > 0)
                    {
                        topRequired = bottomRequired + 4;
                    }
                }

                // Top-side axis space depends on the mode. AllTop uses dsvgt, which already
                // includes gaps and the qqfme floor. The alternating and Explicit modes add the
                // raw sizes of their top axes, without gaps. Off and AllBottom add nothing here.
                if (al.m_XAxisAutoPlacement == XAxisAutoPlacement.AllTop)
                {
                    topRequired += dsvgt;
                }
                else if (al.m_XAxisAutoPlacement == XAxisAutoPlacement.TopThenBottom)
                {
                    for (int i = 0; i < dsvgq; i++)
                    {
                        AxisX axis = dsvgi[i];
                        if ((i % 2) == 0) topRequired += dsvgj[i];
                    }
                }
                else if (al.m_XAxisAutoPlacement == XAxisAutoPlacement.BottomThenTop)
                {
                    for (int i = 0; i < dsvgq; i++)
                    {
                        AxisX axis = dsvgi[i];
                        if ((i % 2) == 1) topRequired += dsvgj[i];
                    }
                }
                else if (al.m_XAxisAutoPlacement == XAxisAutoPlacement.Explicit)
                {
                    for (int i = 0; i < dsvgq; i++)
                    {
                        if (dsvgi[i].m_eExplicitAutoPlacementSide == XAxisExplicitAutoPlacementSide.Top) topRequired += dsvgj[i];
                    }
                }

                // When legend boxes are auto-spaced, the top must also fit dsvec.hgyld on top of
                // the top-side axes, plus the title height when the title is top-aligned.
                if (m_title != null && 0 <= (int)m_title.m_enumAlign && (int)m_title.m_enumAlign <= 4)
                {
                    if (m_viewXY.m_bAutoSpaceLegendBoxes && dsvec != null && topRequired < dsvec.hgyld + dsvgt + bottomRequired) topRequired = dsvec.hgyld + dsvgt + bottomRequired;
                }
                else
                {
                    if (m_viewXY.m_bAutoSpaceLegendBoxes && dsvec != null && topRequired < dsvec.hgyld + dsvgt) topRequired = dsvec.hgyld + dsvgt;
                }

                // The top margin is never smaller than the total height of the top-side X axes.
                if (topRequired < dsvgt)
                {
                    topRequired = dsvgt;
                }

                iMarginTop = (int)topRequired;

                float left = 0, right = 0;
                // Measures the labels at both ends of each visible Y axis. Half of the largest
                // measured height is then used as a lower bound for the top and bottom margins.
                int iYAxisCount = this.m_viewXY.m_listYAxes != null ? this.m_viewXY.m_listYAxes.Count : 0;
                for (int i = 0; i < iYAxisCount; i++)
                {
                    Arction.WinForms.Charting.Axes.AxisY axis = this.m_viewXY.m_listYAxes[i];
                    if (axis.m_bVisible)
                    {
                        // mdkst supplies the label text first. Only when it returns null or empty
                        // is the value formatted here, either with a decimal format derived from
                        // the axis range by mdkso or with the axis time format, depending on
                        // m_bAutoFormatLabels.
                        string strMaximumValue = axis.mdkst(axis.m_dMaximum);
                        string strMinimumValue;
                        if (strMaximumValue == null || strMaximumValue.Length == 0)
                        {
                            if (axis.m_bAutoFormatLabels)
                            {
                                string strLabelDecimalFormat2 = AxisBase.mdkso(axis.m_dMaximum - axis.m_dMinimum);
                                strMaximumValue = axis.FormatAxisValue(axis.m_dMaximum, strLabelDecimalFormat2, axis.m_strLabelsNumberFormat, true);
                            }
                            else
                            {
                                strMaximumValue = axis.FormatAxisValue(axis.m_dMaximum, axis.m_strLabelsTimeFormat, axis.m_strLabelsNumberFormat, true);
                            }
                        }
                        strMinimumValue = axis.mdkst(axis.m_dMinimum);
                        if (strMinimumValue == null || strMinimumValue.Length == 0)
                        {
                            if (axis.m_bAutoFormatLabels)
                            {
                                string strLabelDecimalFormat2 = AxisBase.mdkso(axis.m_dMaximum - axis.m_dMinimum);
                                strMinimumValue = axis.FormatAxisValue(axis.m_dMinimum, strLabelDecimalFormat2, axis.m_strLabelsNumberFormat, true);
                            }
                            else
                            {
                                strMinimumValue = axis.FormatAxisValue(axis.m_dMinimum, axis.m_strLabelsTimeFormat, axis.m_strLabelsNumberFormat, true);
                            }
                        }
                        SharedFont Font = axis.qqgro;

                        // The maximum's label height normally feeds left, which bounds the top
                        // margin, and the minimum's feeds right, which bounds the bottom. A
                        // reversed axis swaps the two. Each keeps the largest value over all
                        // visible Y axes.
                        if (axis.m_bReversed)
                        {
                            left = Math.Max(left, AxisBase.mdksy(strMinimumValue, Font, axis.m_dLabelsAngle, dsvcm).Height);
                            right = Math.Max(right, AxisBase.mdksy(strMaximumValue, Font, axis.m_dLabelsAngle, dsvcm).Height);
                        }
                        else
                        {
                            left = Math.Max(left, AxisBase.mdksy(strMaximumValue, Font, axis.m_dLabelsAngle, dsvcm).Height);
                            right = Math.Max(right, AxisBase.mdksy(strMinimumValue, Font, axis.m_dLabelsAngle, dsvcm).Height);
                        }
                    }

                }

                // Make halfway of the biggest Y axis value string width in case of the automatic axis margin idea..
                iMarginTop = Math.Max(iMarginTop, (int)(left / 2f));

                // The bottom margin is the larger of the below-plot X axis total and half the
                // bottom-end label height. Example: 60 for the bottom axes and a label 14 high
                // give 60.
                iMarginBottom = (int)Math.Max(maxXAxisGrossSizeToBeApplied, right / 2);

                // A scroll bar outside the plot raises the margin it sits in to its offset plus
                // its size plus a border on both sides. Below the plot, offset.Y 10, height 16 and
                // border 1 ask for 28. Above the plot the Y offset enters with its sign flipped.
                if (m_listHorizontalScrollBars != null)
                {
                    foreach (HorizontalScrollBar sb in m_listHorizontalScrollBars)
                    {
                        if (sb.m_alignment == HorizontalScrollBarAlignment.BelowGraph)
                        {
                            int newMarginBottom = (int)(sb.m_offset.Y + sb.m_size.Height + sb.m_border.m_dWidth * 2);
                            if (iMarginBottom < newMarginBottom) iMarginBottom = newMarginBottom;
                        }
                        else if (sb.m_alignment == HorizontalScrollBarAlignment.AboveGraph)
                        {
                            int newMarginTop = ((int)(-sb.m_offset.Y + sb.m_size.Height + sb.m_border.m_dWidth * 2));
                            if (iMarginTop < newMarginTop) iMarginTop = newMarginTop;
                        }
                    }
                }

                // Auto-spaced legend boxes need hgylf of room added to the space taken by the
                // bottom X axes.
                if (m_viewXY.m_bAutoSpaceLegendBoxes && dsvec != null && iMarginBottom < dsvec.hgylf + maxXAxisGrossSizeToBeApplied) iMarginBottom = (int)(dsvec.hgylf + maxXAxisGrossSizeToBeApplied);

                // A title aligned at values 7 to 11 adds its measured height to the bottom margin.
                // bottomRequired is still zero if the title was not measured earlier in this
                // branch.
                if (m_title != null && m_title.m_bVisible)
                {
                    // Add more space to the bottom, if title of the chart is there.
                    if (7 <= (int)m_title.m_enumAlign && (int)m_title.m_enumAlign <= 11)
                    {
                        iMarginBottom += (int)bottomRequired;
                    }
                }

                // top becomes the larger of topRequired and the full top-end label height, not the
                // half used for the margin. It anchors the top-side X axes in the positioning
                // switch.
                top = Math.Max(topRequired, left);
            }
            else
            {
                // Manual margins: the user-set top and bottom are taken from the view and raised
                // only when legend boxes need more room. top keeps the value from before that
                // raise.
                iMarginTop = this.m_viewXY.m_iMarginTop;
                iMarginBottom = this.m_viewXY.m_iMarginBottom;

                top = (float)iMarginTop;

                if (m_viewXY.m_bAutoSpaceLegendBoxes && dsvec != null)
                {
                    if (iMarginTop < dsvec.hgyld) iMarginTop = (int)dsvec.hgyld;
                    if (iMarginBottom < dsvec.hgylf) iMarginBottom = (int)dsvec.hgylf;
                }
            }

            // The bottom anchor is now final and no longer carries the 1-pixel padding of the
            // provisional value.
            bottom = this.dsuyz - (float)iMarginBottom;

            /* Vertical placement */
            switch (autoPlacement)
            {
                // Second switch: each visible X axis gets its vertical position in dsvgr. Off
                // places every axis one pixel below the top anchor.
                case XAxisAutoPlacement.Off:
                    for (int i = 0; i < this.dsvgq; i++)
                    {
                        this.dsvgr[i] = (float)(top + 1);
                    }
                    break;

                // Bottom stacks grow downward from the bottom anchor. With bottom 500, sizes 30
                // and 20 and a gap of 5, the positions are 500 and 535.
                case XAxisAutoPlacement.AllBottom:
                    currentBottomYPos = bottom;
                    for (int i = 0; i < dsvgq; i++)
                    {
                        this.dsvgr[i] = currentBottomYPos;
                        currentBottomYPos += this.dsvgj[i] + AxisGap;
                    }
                    break;

                // Top stacks grow upward by subtracting each size and gap from the top anchor, so
                // the first axis gets the anchor itself.
                case XAxisAutoPlacement.AllTop:
                    currentTopYPos = top;
                    for (int i = 0; i < dsvgq; i++)
                    {
                        this.dsvgr[i] = currentTopYPos;
                        currentTopYPos -= (this.dsvgj[i] + AxisGap);
                    }
                    break;

                // The alternating and Explicit modes use the same side rules as the measuring
                // switch, with a separate cursor moving away from the plot on each side.
                case XAxisAutoPlacement.BottomThenTop:
                    {
                        bool bCounter = true;
                        float fHeight1 = bottom, fHeight2 = top;
                        for (int i = 0; i < dsvgq; i++)
                        {
                            if (bCounter)
                            {
                                this.dsvgr[i] = fHeight1;
                                fHeight1 += (this.dsvgj[i] + AxisGap);
                            }
                            else
                            {
                                this.dsvgr[i] = fHeight2;
                                fHeight2 -= (this.dsvgj[i] + AxisGap);
                            }
                            bCounter = !bCounter;
                        }
                    }
                    break;

                case XAxisAutoPlacement.TopThenBottom:
                    {
                        bool bCounter = false;
                        float fHeight1 = bottom, fHeight2 = top;
                        for (int i = 0; i < dsvgq; i++)
                        {
                            if (bCounter)
                            {
                                this.dsvgr[i] = fHeight1;
                                fHeight1 += (this.dsvgj[i] + AxisGap);
                            }
                            else
                            {
                                this.dsvgr[i] = fHeight2;
                                fHeight2 -= (this.dsvgj[i] + AxisGap);
                            }
                            bCounter = !bCounter;
                        }
                    }
                    break;

                case XAxisAutoPlacement.Explicit:
                    {
                        float fHeight1 = bottom, fHeight2 = top;
                        for (int i = 0; i < dsvgq; i++)
                        {
                            if (dsvgi[i].m_eExplicitAutoPlacementSide == XAxisExplicitAutoPlacementSide.Bottom)
                            {
                                this.dsvgr[i] = fHeight1;
                                fHeight1 += (this.dsvgj[i] + AxisGap);
                            }
                            else
                            {
                                this.dsvgr[i] = fHeight2;
                                fHeight2 -= (this.dsvgj[i] + AxisGap);
                            }
                        }
                    }
                    break;
            }


            // Top and bottom are committed now. All four margins are committed again together at
            // the end of the Y pass.
            this.dsvgf = iMarginTop;
            this.dsvgh = iMarginBottom;
            this.m_viewXY.m_iMarginTop = iMarginTop;
            this.m_viewXY.m_iMarginBottom = iMarginBottom;

            // okttu(false) runs here only when lfmzm reports true; the same call is made at the
            // end whenever a margin changed.
            if (m_viewXY.lfmzm()) m_viewXY.okttu(false);

            /*-----------------------------------------------------------------------------------------------*/
            /*-----------------------------------------------------------------------------------------------*/
            /*------------------------	Do RIGHT / LEFT AXIS Auto placement		--------------------------*/
            /*-----------------------------------------------------------------------------------------------*/
            /*-----------------------------------------------------------------------------------------------*/

            bool bSegmented = false;
            // The Y placement mode defaults to Off, and Y title auto-placement to false, when
            // there is no layout.
            YAxisAutoPlacement yAxisAutoPlacement = YAxisAutoPlacement.Off;
            if (al != null)
            {
                yAxisAutoPlacement = al.m_YAxisAutoPlacement;
            }
            bool YTitleAutoplacement = al != null && al.m_bYAxisTitleAutoplacement;

            // dsvgu collects the visible Y axes and dsvgv their gross pixel sizes in the same
            // order. dsvgz will hold the total left-side width.
            dsvgu.Clear();
            dsvgv.Clear();
            int iYAxisCnt = this.m_viewXY.m_listYAxes != null ? this.m_viewXY.m_listYAxes.Count : 0;

            this.dsvgz = 0;

            {
                float sum = 0;
                if (this.m_viewXY != null && this.m_viewXY.m_listYAxes != null)
                {

                    // Here i is the list count and iCounter the index. Only visible axes are kept,
                    // cast to AxisY.
                    for (int i = this.m_viewXY.m_listYAxes.Count, iCounter = 0; iCounter < i; iCounter++)
                    {
                        if (this.m_viewXY.m_listYAxes[iCounter].m_bVisible) this.dsvgu.Add((AxisY)this.m_viewXY.m_listYAxes[iCounter]);
                    }
                }
                // dsvgw is the visible Y count. dsvgc maps a segment index to the positions,
                // within dsvgu, of that segment's visible axes, and it is rebuilt on each call.
                dsvgw = this.dsvgu.Count;
                double S = 0, SN = 0;
                this.dsvgc.Clear();
                foreach (AxisY axis in dsvgu)
                {
                    // egjfx runs on every visible Y axis before any of them is placed or measured.
                    axis.egjfx();
                }

                System.Collections.Generic.Dictionary<int, System.Collections.Generic.List<int>>.KeyCollection keys = null;
                {
                    // Segment grouping happens only when the layout defines at least one segment.
                    // If the layout is Segmented but has no segments, the dictionary stays empty
                    // and this loop calls khrug for no axis.
                    if (yAxesLayout == YAxesLayout.Segmented)
                    {
                        bSegmented = al.m_listYAxisSegments != null && 0 < al.m_listYAxisSegments.Count;
                        if (bSegmented)
                        {
                            for (int i = 0; i < this.dsvgw; i++)
                            {
                                int si = this.dsvgu[i].m_iSegmentIndex;
                                if (!this.dsvgc.ContainsKey(si)) this.dsvgc.Add(si, new System.Collections.Generic.List<int>());
                                this.dsvgc[si].Add(i);
                            }
                        }

                        keys = this.dsvgc.Keys;
                        foreach (int i in keys)
                        {
                            List<int> list;
                            this.dsvgc.TryGetValue(i, out list);
                            for (int j = list.Count, k = 0; k < j; k++)
                            {
                                int counter = list[k];
                                AxisY axis = dsvgu[counter];
                                // The side is chosen from k, the axis's order inside its own
                                // segment, so LeftThenRight and RightThenLeft restart their
                                // alternation in each segment. With LeftThenRight, the first axis
                                // of each segment goes left and the second goes right.
                                bool yAxesPlacedOnRight = yAxisAutoPlacement == YAxisAutoPlacement.AllRight ||
                                    (yAxisAutoPlacement == YAxisAutoPlacement.LeftThenRight && (k % 2) == 1) ||
                                    (yAxisAutoPlacement == YAxisAutoPlacement.RightThenLeft && (k % 2) == 0) ||
                                    (yAxisAutoPlacement == YAxisAutoPlacement.Explicit && axis.m_eExplicitAutoPlacementSide == YAxisExplicitAutoPlacementSide.Right);
                                khrug(axis, al, yAxesPlacedOnRight);
                            }
                        }
                    }
                    else
                    {
                        for (int i = 0; i < dsvgw; i++)
                        {
                            AxisY axis = dsvgu[i];
                            // Without segments the alternation runs over the whole visible list;
                            // with RightThenLeft, indices 0, 2 and 4 go right.
                            bool yAxesPlacedOnRight = yAxisAutoPlacement == YAxisAutoPlacement.AllRight ||
                                (yAxisAutoPlacement == YAxisAutoPlacement.LeftThenRight && (i % 2) == 1) ||
                                (yAxisAutoPlacement == YAxisAutoPlacement.RightThenLeft && (i % 2) == 0) ||
                                (yAxisAutoPlacement == YAxisAutoPlacement.Explicit && axis.m_eExplicitAutoPlacementSide == YAxisExplicitAutoPlacementSide.Right);
                            khrug(axis, al, yAxesPlacedOnRight);
                        }
                    }
                }

                // dsvgy stays true unless the manual-margin branch below clears it.
                this.dsvgy = true;

                // Makes some calculations for second pass for the stacked etc. placement calculations
                {
                    List<double> lsumt = new List<double>();
                    {

                        List<double> lsumd = new List<double>();
                        {

                            // Three parallel lists with one entry per axis. lsumd is the gross
                            // pixel size and lsumx is m_dPositionInPercents divided by 100. lsumt
                            // is a value from egjfo that splits the size: t*d counts toward the
                            // left and (1-t)*d toward the right. Two zero-size edge entries come
                            // first, (x 0, t 0) and (x 1, t 1), so the axis at dsvgu index i sits
                            // at list index i + 2.
                            List<double> lsumx = new List<double>();
                            lsumt.Add(0);
                            lsumd.Add(0);
                            lsumx.Add(0);
                            lsumt.Add(1);
                            lsumd.Add(0);
                            lsumx.Add(1);
                            //Prepare other axis values
                            if (m_viewXY.m_bAutoSpaceLegendBoxes)
                            {
                                if (iMarginLeft < dsvec.hgylg) iMarginLeft = (int)dsvec.hgylg;
                                if (iMarginRight < dsvec.hgyle) iMarginRight = (int)dsvec.hgyle;
                            }
                            foreach (AxisY axis in dsvgu)
                            {
                                // qqgql is refreshed from egjfc(true) before egjfo measures the
                                // axis.
                                axis.qqgql = axis.egjfc(true);
                                double ntemp = 0;
                                // egjfo returns the gross pixel size and outputs the split value
                                // stored in lsumt. dsvgv keeps the same size for each axis.
                                float GrossPixels = axis.egjfo(al, dsvcm, out ntemp);

                                lsumt.Add(ntemp);
                                lsumd.Add(GrossPixels);
                                lsumx.Add(axis.m_dPositionInPercents / 100d);
                                this.dsvgv.Add(GrossPixels);
                            }

                            // Lets try to optimise axis sizes to make chart even wider with these axis sizes.
                            double optimise = 0;
                            // Off placement finds the plot width that lets each axis's left and
                            // right share fit within the control width dsuza. Each entry is tried
                            // as a left limit, x*width - t*d, where the smallest wins. It is also
                            // tried as a right limit, x*width + (1-t)*d, where the largest wins.
                            // The edge entries make sure both limits exist.
                            if (yAxisAutoPlacement == YAxisAutoPlacement.Off)
                            {
                                double width_ = this.dsuza;

                                double totalPositiveOptimiseRequired = 0;
                                int negativeOptimiseRequiredAxis = -1;
                                int positiveOptimiseRequiredAxis = -1;
                                double minimumOutSoFar = double.MaxValue;
                                double maximumOutSoFar = double.MinValue;
                                // Grab minimum and maximum axis size in two groups. Left and right
                                for (int axisIndex = 0; axisIndex < lsumt.Count * 2; axisIndex++)
                                {
                                    int i = axisIndex / 2;
                                    bool isLeft = (axisIndex % 2) == 0;
                                    double thisAxisIsWantingToAddMaximumXPixelsToTheChartWidth = lsumx[i];
                                    double margins = lsumd[i];
                                    double margins2 = lsumt[i];
                                    int modifier = -1;
                                    if (isLeft == false)
                                    {
                                        margins2 = 1 - margins2;
                                        modifier = 1;
                                    }

                                    totalPositiveOptimiseRequired = width_ * thisAxisIsWantingToAddMaximumXPixelsToTheChartWidth + margins2 * margins * modifier;

                                    if (isLeft && Math.Min(totalPositiveOptimiseRequired, 0) < minimumOutSoFar)
                                    {
                                        minimumOutSoFar = totalPositiveOptimiseRequired;
                                        negativeOptimiseRequiredAxis = i;
                                    }
                                    if (!isLeft && Math.Max(totalPositiveOptimiseRequired, 0) > maximumOutSoFar)
                                    {
                                        maximumOutSoFar = totalPositiveOptimiseRequired;
                                        positiveOptimiseRequiredAxis = i;
                                    }
                                }
                                // Solves for the plot width that keeps both limiting axes inside
                                // the control; S and SN are the resulting left and right widths.
                                // Example: width 1000 and one axis at x 0 with size 50 and t 1
                                // give a left limit of -50, so optimise = (1000 - 50) / (1 - 0) =
                                // 950, S = 50 and SN = 0. With no visible Y axes, optimise is the
                                // full width and both widths are zero.
                                optimise = (width_ - lsumt[negativeOptimiseRequiredAxis] * lsumd[negativeOptimiseRequiredAxis] - (1 - lsumt[positiveOptimiseRequiredAxis]) * lsumd[positiveOptimiseRequiredAxis]) / (-lsumx[negativeOptimiseRequiredAxis] + lsumx[positiveOptimiseRequiredAxis]);
                                S = -lsumx[negativeOptimiseRequiredAxis] * optimise + lsumt[negativeOptimiseRequiredAxis] * lsumd[negativeOptimiseRequiredAxis];
                                SN = -(1 - lsumx[positiveOptimiseRequiredAxis]) * optimise + (1 - lsumt[positiveOptimiseRequiredAxis]) * lsumd[positiveOptimiseRequiredAxis];
                            }

                            // dsvgx gets one horizontal position per visible Y axis and is
                            // reallocated only when the count changes.
                            if (dsvgx == null || dsvgx.Length != dsvgw) dsvgx = new float[dsvgw];

                            // Calculate final scales etc.
                            double[] scales = new double[dsvgu.Count];

                            /*****************************************************
                            * Calculate correct axis margins and then set to control
                            ****************************************************/

                            if (bSegmented)
                            {
                                // Segmented layout: axes are arranged in columns shared by all
                                // segments. In each segment, the k-th axis with x below 0.4 goes
                                // to left column k, and the k-th other axis to right column k.
                                // Each column keeps the largest ssp = d*t and the largest wwp = d
                                // - ssp of its axes, so matching columns line up across segments.
                                // With Off placement nothing is collected, the scales stay 0, and
                                // S and SN keep their optimised values.
                                double[] wp = new double[dsvgu.Count], wn = new double[dsvgu.Count],
                                    wp2 = new double[dsvgu.Count], wn2 = new double[dsvgu.Count], wpp0 = new double[dsvgu.Count], wnn0 = new double[dsvgu.Count];
                                foreach (int iSegment in keys)
                                {
                                    if (yAxisAutoPlacement != YAxisAutoPlacement.Off)
                                    {
                                        List<int> l0txt;
                                        this.dsvgc.TryGetValue(iSegment, out l0txt);
                                        double ssp = 0, wwp = 0; int pcp = 0, pcn = 0;
                                        foreach (int key in l0txt)
                                        {
                                            int keyValue = key + 2;
                                            ssp = lsumd[keyValue] * lsumt[keyValue];
                                            wwp = lsumd[keyValue] - ssp;
                                            if (lsumx[keyValue] < 0.4)
                                            {
                                                if (ssp > wp[pcn]) wp[pcn] = ssp;
                                                if (wwp > wn[pcn]) wn[pcn] = wwp;
                                                ++pcn;
                                            }
                                            else
                                            {
                                                if (ssp > wpp0[pcp]) wpp0[pcp] = ssp;
                                                if (wwp > wnn0[pcp]) wnn0[pcp] = wwp;
                                                ++pcp;
                                            }
                                        }
                                    }
                                }
                                {
                                    // Columns are stacked outward starting from S, which is zero
                                    // outside Off mode. Each left column's offset is the running
                                    // total plus the column's wwp share, ignored while the total
                                    // is still zero. The total then grows by the column's ssp
                                    // share. The right side mirrors this with the two shares
                                    // swapped. Example: two segments, each with one left axis of
                                    // size 40 or 60 and t 1, give column 0 offset 0 and a total of
                                    // 60. A second left axis of size 30 in one segment would start
                                    // column 1 at 60 and make the total 90.
                                    double FS = S;
                                    {
                                        double SNN = SN;
                                        if (yAxisAutoPlacement != YAxisAutoPlacement.Off)
                                        {
                                            int pcp = 0, pcn = 0;
                                            for (int zi = 0; zi < wpp0.Length; zi++)
                                            {
                                                wn2[pcn] = FS + ((FS == 0) ? 0 : wn[zi]);
                                                FS = wn2[pcn++] + wp[zi];

                                                wp2[pcp] = SNN + (SNN == 0 ? 0 : wpp0[zi]);
                                                SNN = wp2[pcp++] + wnn0[zi];
                                            }
                                            foreach (int iSegment in keys)
                                            {
                                                List<int> l0txt;
                                                this.dsvgc.TryGetValue(iSegment, out l0txt);
                                                pcp = pcn = 0;
                                                foreach (int i in l0txt)
                                                {
                                                    // Each axis takes the offset of its column, found by
                                                    // counting left and right axes again in the same
                                                    // segment order as the collection pass.
                                                    scales[i] = lsumx[i + 2] < 0.4 ? wn2[pcn++] : wp2[pcp++];
                                                }
                                            }
                                        }
                                        S = FS; SN = SNN;
                                    }
                                }
                            }
                            else
                            {
                                // Unsegmented automatic placement starts both sides from zero
                                // width.
                                if (yAxisAutoPlacement != YAxisAutoPlacement.Off)
                                {
                                    SN = S = 0;
                                    for (int jweei = 2; jweei < lsumd.Count; jweei++)
                                    {
                                        // Stacked: each side's width is the largest single share,
                                        // t*d weighted by 1-x on the left and (1-t)*d weighted by
                                        // x on the right. The scales stay 0, so every axis sits at
                                        // the margin edge.
                                        if (yAxesLayout == YAxesLayout.Stacked)
                                        {
                                            S = Math.Max(S, (1 - lsumx[jweei]) * lsumd[jweei] * lsumt[jweei]);
                                            SN = Math.Max(SN, lsumx[jweei] * lsumd[jweei] * (1 - lsumt[jweei]));
                                        }
                                        else
                                        {
                                            // Otherwise axes stack outward. An axis's offset is
                                            // the width built up so far on its side, plus part of
                                            // its own size once that side is no longer empty. The
                                            // first axis on a side adds only its t (left) or 1-t
                                            // (right) share to the total, and later ones add their
                                            // full size. Example: two left axes at x 0 with t 1
                                            // and sizes 50 and 40 get offsets 0 and 50 and a left
                                            // width of 90.
                                            scales[jweei - 2] = S * (1 - lsumx[jweei]) + SN * lsumx[jweei] + ((SN == 0 ? 0 : lsumd[jweei] * lsumt[jweei] * lsumx[jweei])
                                            + (S == 0 ? 0 : lsumd[jweei] * (1 - lsumt[jweei]) * (1 - lsumx[jweei])));
                                            S += (1 - lsumx[jweei]) * lsumd[jweei] * (S == 0 ? lsumt[jweei] : 1);
                                            SN += lsumx[jweei] * lsumd[jweei] * (SN == 0 ? 1 - lsumt[jweei] : 1);
                                        }
                                    }
                                }
                            }

                            // dsvgz and sum become the left and right widths, each raised to qqfmf
                            // when positive. A side with zero width stays at zero.
                            this.dsvgz = (float)S;
                            if (0 < S && this.dsvgz < m_viewXY.qqfmf)
                            {
                                this.dsvgz = m_viewXY.qqfmf;
                            }
                            sum = (float)SN;
                            if (0 < SN && sum < m_viewXY.qqfmf)
                            {
                                sum = m_viewXY.qqfmf;
                            }


                            // Automatic left and right margins. X axes are measured again against
                            // the width left after the Y axes, because the first and last qqgty
                            // values can need more room than the Y axes provide.
                            if (al != null & bAutoAdjustMargins)
                            {

                                float tt = this.dsvgz, mmk = sum, maxXLeftOverflow = 0, maxXRightOverflow = 0;

                                // Calculate required X Axis sizes based on Y axis margins!
                                // This can decrease the chart area!
                                for (int i = 0; i < dsvgq; i++)
                                {
                                    AxisX axis = dsvgi[i];
                                    if (axis.m_bLabelsVisible)
                                    {
                                        // Both grqcw values are reset to double.MinValue before
                                        // mhwqa runs again with the true flag and the narrower
                                        // width dsuza - tt - mmk. qqgty is then read for its first
                                        // and last entries.
                                        axis.qqgto.olkpn.grqcw = double.MinValue;
                                        axis.qqgto.olkpo.grqcw = double.MinValue;
                                        axis.mhwqa(al, i, axis.m_dMinimum, axis.m_dMaximum, dsvcm, (int)(this.dsuza - tt - mmk), true);

                                        float left_ = 0, right_ = 0;
                                        if (0 < axis.qqgty.Count)
                                        {
                                            left_ = axis.qqgty[0];
                                            right_ = axis.qqgty[axis.qqgty.Count - 1];
                                        }


                                        // A reversed axis swaps which end's value counts toward
                                        // the left and the right side.
                                        if (axis.m_bReversed)
                                        {
                                            maxXRightOverflow = Math.Max(maxXRightOverflow, left_);
                                            maxXLeftOverflow = Math.Max(maxXLeftOverflow, right_);
                                        }
                                        else
                                        {
                                            maxXRightOverflow = Math.Max(maxXRightOverflow, right_);
                                            maxXLeftOverflow = Math.Max(maxXLeftOverflow, left_);
                                        }
                                    }
                                }

                                // Each side takes the larger of its Y axis width and half the X
                                // end value. Example: tt 30 and a left value of 80 give a left
                                // margin of 40, while a value of 50 leaves it at 30.
                                if (tt < maxXLeftOverflow / 2)
                                {
                                    iMarginLeft = (int)(maxXLeftOverflow / 2);
                                }
                                else
                                {
                                    iMarginLeft = (int)tt;
                                }

                                if (sum < maxXRightOverflow / 2f)
                                {
                                    iMarginRight = (int)(maxXRightOverflow / 2f);
                                }
                                else
                                {
                                    iMarginRight = (int)sum;
                                }

                                // A title aligned LeftCenter or RightCenter widens that side's
                                // margin by its extent from mhwqb. When qqffk is set, the cached
                                // qqfto is used unchanged.
                                if (bAutoAdjustMargins && m_title != null && m_title.m_bVisible && m_title.m_enumAlign == ChartTitleAlignment.LeftCenter ||
                                    bAutoAdjustMargins && m_title != null && m_title.m_bVisible && m_title.m_enumAlign == ChartTitleAlignment.RightCenter)
                                {
                                    float topRequired = 0;
                                    if (m_title != null && m_title.m_bVisible && !m_title.qqffk) m_title.qqfto = AxisX.mhwqb(m_title.m_strTitleText, m_title.qqfeg, m_title.m_dAngle, dsvcm);
                                    topRequired = m_title.qqfto;
                                    if (m_title.m_enumAlign == ChartTitleAlignment.LeftCenter) iMarginLeft += (int)topRequired;
                                    else iMarginRight += (int)topRequired;
                                }

                                // Vertical scroll bars beside the plot raise the margin on their
                                // side to offset.X plus width plus a border on both sides.
                                if (m_listVerticalScrollBars != null)
                                {
                                    foreach (VerticalScrollBar sb in m_listVerticalScrollBars)
                                    {
                                        if (sb.m_alignment == VerticalScrollBarAlignment.LeftToGraph)
                                        {
                                            int newMarginLeft = ((int)(sb.m_offset.X + sb.m_size.Width + sb.m_border.m_dWidth * 2));
                                            if (newMarginLeft > iMarginLeft) iMarginLeft = newMarginLeft;
                                        }
                                        else if (sb.m_alignment == VerticalScrollBarAlignment.RightToGraph)
                                        {
                                            int newMarginRight = ((int)(sb.m_offset.X + sb.m_size.Width + sb.m_border.m_dWidth * 2));
                                            if (newMarginRight > iMarginRight) iMarginRight = newMarginRight;
                                        }
                                    }
                                }

                                // In this branch the legend space is added to the computed
                                // margins, not used as a minimum as in the other branches.
                                if (m_viewXY.m_bAutoSpaceLegendBoxes)
                                {
                                    iMarginLeft += (int)dsvec.hgylg;
                                    iMarginRight += (int)dsvec.hgyle;
                                }
                            }
                            else
                            {
                                // Manual left and right margins come straight from m_margins,
                                // raised to the legend sizes when legend boxes are auto-spaced.
                                // egjfy then runs on each visible Y axis, and dsvgy is cleared if
                                // there is at least one.
                                iMarginLeft = this.m_viewXY.m_margins.Left;
                                iMarginRight = this.m_viewXY.m_margins.Right;

                                if (m_viewXY.m_bAutoSpaceLegendBoxes)
                                {
                                    if (iMarginLeft < (int)dsvec.hgylg) iMarginLeft = (int)dsvec.hgylg;
                                    if (iMarginRight < (int)dsvec.hgyle) iMarginRight = (int)dsvec.hgyle;
                                }

                                for (int i = 0; i < dsvgu.Count; i++)
                                {
                                    dsvgu[i].egjfy();
                                    dsvgy = false;
                                }
                            }

                            {
                                /*****************************************************
                                * Based on computed widths, calculate axes positions in 
                                * x axis.
                                ****************************************************/
                                double right = this.dsuza - iMarginRight;

                                // An axis with x below 0.4 is placed left of the plot at
                                // iMarginLeft minus its offset; any other sits right of it at
                                // dsuza - iMarginRight plus its offset. Example: a left margin of
                                // 90 and an offset of 50 give 40.
                                for (int i = 0; i < this.dsvgu.Count; i++)
                                {
                                    double scale = scales[i];
                                    this.dsvgx[i] = (float)(lsumx[i + 2] < 0.4 ? iMarginLeft - scale : right + scale);
                                }

                                // All four margins are written to this control's fields and to the
                                // view together, so both stay in step.
                                this.dsvge = iMarginLeft;
                                this.dsvgf = iMarginTop;
                                this.dsvgg = iMarginRight;
                                this.dsvgh = iMarginBottom;
                                this.m_viewXY.m_iMarginLeft = iMarginLeft;
                                this.m_viewXY.m_iMarginTop = iMarginTop;
                                this.m_viewXY.m_iMarginBottom = iMarginBottom;
                                this.m_viewXY.m_iMarginRight = iMarginRight;

                                // If there is change, then invalidate.
                                if (iMarginLeft != iOldMarginLeft || iMarginRight != iOldMarginRight || iMarginTop != iOldMarginTop || iMarginBottom != iOldMarginBottom)
                                {
                                    // Any change from the entry snapshot triggers okttu(false) and
                                    // a true result. An unchanged layout falls through to return
                                    // false.
                                    this.m_viewXY.okttu(false);
                                    return true;
                                }
                            }

                            return false;
                        }
                    }
                }
            }
        }
    }
}
