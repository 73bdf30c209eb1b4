/*
 * Draws the Y axes of the XY view. For every visible axis in dsvgu it works out the horizontal
 * position and tick geometry, gets the major tick values, queues tick labels with overlap thinning
 * and optional end-point labels, and computes minor tick positions; it then paints grid strips and
 * grid lines when bDrawGrids is set, and the axis line, ticks, title, units and mini scale when
 * bDrawLabels is set. Text is not drawn per axis: tick labels, outer title and units items, and
 * mini scale items are collected in three lists and handed to dsvhe.oawkq after the loop, each
 * group under its own clip rectangle. Several results are written back onto each AxisY (tick
 * values, formats, minor points, axis rectangle), and the strip list dsvfw is filled by the strip
 * code. Each clip change follows a save-with-oawkr, set-with-oawks, restore pattern, and any
 * exception inside the try ends the pass and is reported as a warning through khrnr.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using Arction.RenderingDefinitions;
using Arction.RenderingEngine;
using Arction.WinForms.Charting.Axes;
using Arction.WinForms.Charting.Views.ViewXY;

namespace Arction.WinForms.Charting
{
    public sealed partial class LightningChart : UserControl, IChartNode, IChartNodeInt
    {

        /// <summary>
        /// The two flags select what this pass produces: bDrawGrids gates the strips and grid
        /// lines, and bDrawLabels gates the labels, axis line, ticks, title, units and mini scale.
        /// Tick and minor positions are computed whatever the flags, because both parts need them.
        /// </summary>
        private void khsbl(bool bDrawLabels, bool bDrawGrids)
        {
            {
                #region Init

                // Nothing is drawn without dsvhe, the view or its axis list. These checks sit
                // outside the try, so they return quietly and are not reported.
                if (dsvhe == null)
                    return;

                if (m_viewXY == null)
                    return;

                if (m_viewXY.m_listYAxes == null)
                    return;

                #endregion

                try
                {

                    // Repeats the null check and also returns on an empty axis list, which skips
                    // the text submission at the end as well.
                    if ((m_viewXY.m_listYAxes == null ? 0 : m_viewXY.m_listYAxes.Count) <= 0)
                        return;

                    // Returns when the top plus bottom margin exceed dsuyz; e.g. dsuyz 100 with
                    // margins 60 and 50 gives -10 and returns, while a result of exactly 0 still
                    // continues.
                    if ((dsuyz - m_viewXY.m_iMarginBottom - m_viewXY.m_iMarginTop) < 0)
                        return;

                    // These format and geometry locals are shared by all axes of the loop and are
                    // set again for each axis before use.
                    string strLabelsTimeFormat = "";

                    string strNumberLabelsFormat;
                    string strTimeUnits = "";
                    string strLabelText;
                    int iMajorTickLength, iMinorTickLength;
                    int nTickY;
                    int iMajorTickStart = 0, iMajorTickEnd = 0;
                    int iFirstMinorTickStart = 0, iLastMinorTickEnd = 0;

                    int iLabelX = 0; // Label x pos.

                    // Holds the tick and end-point labels of every axis; it is submitted once
                    // after the loop, under the clip that is current at that point.
                    List<BatchTextDrawItem> listAxisLabels = new List<BatchTextDrawItem>();

                    // Filled by khsbm with title and units items and drawn after the loop under
                    // the dsvhi clip.
                    List<BatchTextDrawItem> listOuterElements = new List<BatchTextDrawItem>();
                    // Filled by khsbp with mini scale items and drawn together with
                    // listOuterElements under the dsvhi clip.
                    List<BatchTextDrawItem> listY1UnitItems = new List<BatchTextDrawItem>();

                    // Ends up as the largest qqfgx count among axes that use a palette with at
                    // least one step.
                    int iPaletteStepCountMax = 0;

                    #region Find max Y palette step count

                    // Find max Y palette step count
                    if (m_viewXY.m_listYAxes != null)
                    {
                        IList<AxisY> axes = m_viewXY.m_listYAxes;
                        foreach (AxisY axis in axes ?? Array.Empty<AxisY>())
                        {
                            if (axis.m_bUsePalette
                                && axis.qqguv != null
                                && axis.qqguv.m_palette != null)
                            {
                                if ((axis.qqguv.m_palette.m_listSteps == null ? 0 : axis.qqguv.m_palette.m_listSteps.Count) > 0)
                                {
                                    // When m_listSteps and qqfgx differ in length, xbpdv is called
                                    // before qqfgx.Count is read, so the count compared below is
                                    // the one after that call.
                                    ValueRangePalette pal = axis.qqguv.m_palette;
                                    if (pal.m_listSteps.Count != pal.qqfgx.Count)
                                        pal.xbpdv();

                                    if (iPaletteStepCountMax < pal.qqfgx.Count)
                                        iPaletteStepCountMax = pal.qqfgx.Count;
                                }
                            }
                        }
                    }

                    #endregion

                    // Find axis link data.
                    AxisLayout axisLayout = m_viewXY.m_axisLayout;
                    // Defaults used when the view has no m_axisLayout: no grid strips, manual
                    // placement, layered axes, grid axis 0 and no title auto-placement.
                    XYAxisGridStrips eStrips = XYAxisGridStrips.None;
                    YAxisAutoPlacement eAutoPlacement = YAxisAutoPlacement.Off;
                    YAxesLayout eYAxesLayout = YAxesLayout.Layered;
                    int YGridAxisIndex = 0;
                    bool bAutoPlacement = false;
                    if (axisLayout != null)
                    {
                        eStrips = axisLayout.m_axisGridStrips;
                        eAutoPlacement = axisLayout.m_YAxisAutoPlacement;
                        eYAxesLayout = axisLayout.m_YAxesLayout;
                        YGridAxisIndex = axisLayout.m_iYGridAxisIndex;
                        bAutoPlacement = axisLayout.m_bYAxisTitleAutoplacement;
                    }

                    // Iterates dsvgu up to dsvgw rather than m_listYAxes. iAxis also indexes dsvgx
                    // for auto-placement and is compared with YGridAxisIndex for layered strips.
                    for (int iAxis = 0; iAxis < dsvgw; iAxis++)
                    {

                        AxisY axisY = dsvgu[iAxis];

                        if (axisY == null)
                            continue;

                        if (axisY.m_bVisible == false)
                            continue;

                        // In a grid pass, an axis with a hidden major grid is skipped unless Y
                        // strips (Y or Both) are on. Because the whole iteration ends, its minor
                        // grid is not drawn either, and neither are its labels when bDrawLabels is
                        // also set in this call.
                        if (bDrawGrids && axisY.m_majorGrid != null && axisY.m_majorGrid.m_bVisible == false && (eStrips == XYAxisGridStrips.None || eStrips == XYAxisGridStrips.X))
                            continue;

                        // ylogk is given the view before any of the axis's geometry is read below.
                        if (axisY != null)
                            axisY.ylogk(m_viewXY);

                        // Filled by egjfu only when custom ticks are enabled, holding visibility,
                        // pixel length and opacity for each custom tick; they stay null otherwise.
                        bool[] bVisibleCustomTicks = null;
                        double[] dCustomTickLength = null;
                        int[] iTickOpacity = null;

                        double dTickGraphicalLengthMax = 0;


                        #region Variables

                        double dValueAxisMin, dValueAxisMax;

                        // The formats start from the axis settings; egjfq or the cached qqgvr and
                        // qqgvq may replace them further down.
                        strLabelsTimeFormat = axisY.m_strLabelsTimeFormat;
                        strNumberLabelsFormat = axisY.m_strLabelsNumberFormat;

                        iMajorTickLength = 0;
                        iMinorTickLength = 0;

                        var labelColor = axisY.qqgra;

                        dValueAxisMin = axisY.m_dMinimum;
                        dValueAxisMax = axisY.m_dMaximum;

                        var labelFont = axisY.qqgro;

                        PointFloat labelPosition = new PointFloat();

                        #endregion

                        #region Position of the axis

                        // Position of the axis.
                        if (eAutoPlacement == YAxisAutoPlacement.Off)
                        {
                            // Manual placement puts the axis at a percentage of the width between
                            // the left and right margins, plus a pixel offset. E.g. dsuza 1000,
                            // margins 50 and 30, 25 % and offset 5 give 50 + round(0.25 × 920) + 5
                            // = 285.
                            nTickY = (m_viewXY.m_iMarginLeft
                                + MathRoutines.RoundToInt(
                                    axisY.m_dPositionInPercents
                                    / 100.0
                                    * (dsuza - m_viewXY.m_iMarginRight - m_viewXY.m_iMarginLeft))
                                    + axisY.m_iPositionOffset);
                        }
                        else
                        {
                            // Auto-placement takes the precomputed position for this index from
                            // dsvgx, truncated to an integer.
                            nTickY = (int)dsvgx[iAxis];
                        }

                        // Shifts the reference x so the axis body lies left of, centred on, or
                        // right of the position. With thickness 3, Left subtracts 3, Center
                        // subtracts 3 / 2 = 1 in integer division, and Right leaves it unchanged.
                        if (axisY.m_enumAlignment == AlignmentHorizontal.Left)
                        {
                            nTickY -= ((int)axisY.m_dAxisThickness);
                        }
                        else if (axisY.m_enumAlignment == AlignmentHorizontal.Center)
                        {
                            nTickY -= ((int)axisY.m_dAxisThickness) / 2;
                        }

                        #endregion

                        #region Create scales graphical looks ...

                        double[] dValuesForMajorTickMarks = null;

                        if (axisY.m_bCustomTicksEnabled)
                        {
                            // egjfu returns the custom tick values and, through the ref
                            // parameters, fills the per-tick arrays plus dTickGraphicalLengthMax,
                            // the longest tick.
                            dValuesForMajorTickMarks = axisY.egjfu(ref bVisibleCustomTicks, ref dCustomTickLength, ref iTickOpacity, bDrawGrids, bDrawLabels, ref dTickGraphicalLengthMax);
                        }

                        if (axisY.m_majorTickStyle != null)
                        {
                            if (axisY.m_bCustomTicksEnabled)
                            {
                                // With custom ticks the tick band is as wide as the longest custom
                                // tick, so the shorter ticks fit inside it.
                                iMajorTickLength = (int)dTickGraphicalLengthMax;
                            }
                            else
                            {
                                iMajorTickLength = (int)(axisY.m_majorTickStyle.m_iLineLength);
                            }

                            // Near draws ticks leftward, ending at the axis's far edge, and puts
                            // labels to their left. E.g. nTickY 280, length 6 and thickness 3 give
                            // a tick from 277 to 283, with labels at 277 minus the label gap.
                            if (axisY.m_majorTickStyle.m_enumAlignment == Alignment.Near)
                            {
                                iMajorTickStart = nTickY - iMajorTickLength + ((int)axisY.m_dAxisThickness);
                                iLabelX = iMajorTickStart - (int)axisY.m_dLabelTickGap;
                                iMajorTickEnd = iMajorTickStart + iMajorTickLength;
                            }
                            else if (axisY.m_majorTickStyle.m_enumAlignment == Alignment.Far)
                            {
                                // Far starts the tick at nTickY and places labels the gap beyond
                                // its end; e.g. a tick from 280 to 286 with labels at 286 plus the
                                // gap.
                                iMajorTickStart = nTickY;
                                iMajorTickEnd = nTickY + iMajorTickLength;
                                iLabelX = iMajorTickEnd + (int)axisY.m_dLabelTickGap;
                            }
                            else
                            {
                                // Any other alignment centres the tick on the axis centre and
                                // anchors labels at nTickY itself. E.g. nTickY 280, length 6 and
                                // thickness 3 give start 280 − 3 + 1 = 278 and end 284.
                                iMajorTickStart = nTickY - iMajorTickLength / 2 + (int)(axisY.m_dAxisThickness / 2);
                                iMajorTickEnd = iMajorTickStart + iMajorTickLength;
                                iLabelX = nTickY;
                            }
                        }
                        else
                        {
                            // Without a major tick style the tick has zero length at nTickY,
                            // because iMajorTickLength stays 0, and labels anchor at the axis
                            // position.
                            iMajorTickStart = nTickY;
                            iMajorTickEnd = iMajorTickStart + iMajorTickLength;
                            iLabelX = nTickY;

                            if (axisY.m_bLabelsVisible)
                            {
                                // When labels are visible, qqgud is moved left by the label gap
                                // plus qqgrc, the same qqgrc that title auto-placement below adds
                                // as the label extent.
                                axisY.qqgud.X -= (float)(axisY.m_dLabelTickGap + axisY.qqgrc);
                            }
                        }

                        labelPosition.X = iLabelX;

                        if (axisY.m_minorTickStyle != null)
                        {
                            // Minor ticks follow the same three alignment rules with their own
                            // length; they set only the x extents and no label anchor.
                            iMinorTickLength = (int)(axisY.m_minorTickStyle.m_iLineLength);

                            if (axisY.m_minorTickStyle.m_enumAlignment == Alignment.Near)
                            {
                                iFirstMinorTickStart = nTickY - iMinorTickLength + ((int)axisY.m_dAxisThickness);
                                iLastMinorTickEnd = iFirstMinorTickStart + iMinorTickLength;
                            }
                            else if (axisY.m_minorTickStyle.m_enumAlignment == Alignment.Far)
                            {
                                iFirstMinorTickStart = nTickY;
                                iLastMinorTickEnd = iFirstMinorTickStart + iMinorTickLength;
                            }
                            else
                            {
                                iFirstMinorTickStart = nTickY - iMinorTickLength / 2 + (int)(axisY.m_dAxisThickness / 2);
                                iLastMinorTickEnd = iFirstMinorTickStart + iMinorTickLength;
                            }
                        }

                        #endregion

                        #region Determine value axis logarithmic/linear etc properties

                        // The scale type chooses between khryu and khryv for the minor positions,
                        // and it gates the extra labels added through khrwf.
                        bool bLogarithmic;

                        // is the axis logarithmic
                        bLogarithmic = (axisY.m_scaleType == ScaleType.Logarithmic);

                        float fVerticalAxisYTop = 0;
                        float fVerticalAxisHeight = 0;

                        // Axes whose segment is less than one pixel tall are skipped entirely:
                        // they get no ticks, grid, labels or title.
                        axisY.GetGraphSegmentTopAndHeight(out fVerticalAxisYTop, out fVerticalAxisHeight);
                        if (fVerticalAxisHeight < 1)
                            continue;

                        // qqgql is recomputed on every draw, but it seeds qqgrc only when qqgrc is
                        // negative, so a non-negative qqgrc set elsewhere is kept.
                        axisY.qqgql = axisY.egjfc(false);

                        if (axisY.qqgrc < 0)
                            axisY.qqgrc = axisY.qqgql;
                        #endregion

                        #region Create scale segment labels ...

                        // Without cached values in qqgvo, egjfq computes them for the segment
                        // height and may rewrite the formats and time units via ref. dsvcm is
                        // passed along; it is the same function used below to measure text.
                        if (axisY.qqgvo == null)
                        {
                            dValuesForMajorTickMarks = axisY.egjfq(fVerticalAxisHeight, ref strNumberLabelsFormat, ref strLabelsTimeFormat, ref strTimeUnits, dsvcm);
                        }
                        else
                        {
                            // With a cache, non-custom axes also restore the cached formats and
                            // time units. In both branches the tick array becomes qqgvo, replacing
                            // the array egjfu returned.
                            if (axisY.m_bCustomTicksEnabled == false)
                            {
                                dValuesForMajorTickMarks = axisY.qqgvo;
                                strLabelsTimeFormat = axisY.qqgvr;
                                strNumberLabelsFormat = axisY.qqgvq;
                                strTimeUnits = axisY.qqgvp;
                            }

                            dValuesForMajorTickMarks = axisY.qqgvo;
                        }

                        // Stores the tick values and formats used in this draw on the axis fields
                        // qqgqq, qqgqs and qqgqt.
                        axisY.qqgqq = dValuesForMajorTickMarks;
                        axisY.qqgqs = strLabelsTimeFormat;
                        axisY.qqgqt = strNumberLabelsFormat;

                        // A null tick array gives zero ticks, so the loop below and all tick
                        // drawing do nothing for this axis.
                        int iMajorDivCount = 0;
                        if (dValuesForMajorTickMarks != null)
                            iMajorDivCount = dValuesForMajorTickMarks.Length;

                        // Two points per tick: index j holds the start and j + 1 the end of the
                        // horizontal tick line, so 5 ticks give 10 points.
                        PointFloat[] majorTickPoints = new PointFloat[(iMajorDivCount) * 2];  // For each tick, a line is stored.

                        int j = 0;

                        RectangleRD rectLabelMeasured = RectangleRD.Empty;

                        double dCurrentLabelValue;

                        // Custom ticks without division reduction bypass every overlap check, so
                        // each non-empty label is queued.
                        bool bCustomTickMajorGridOverlapProtection = axisY.m_bCustomTicksEnabled && !axisY.m_bDivisionReduction;

                        #region Check tick label separation

                        int iSubSetCount = 0;
                        int iLabelSeparation = 0;
                        int iDrawnMajorTicks = 0;
                        // int.MaxValue marks that no label has been placed yet for this axis,
                        // which lets the first custom label through.
                        int iPrevLabelY = int.MaxValue;

                        // khrvz returns the label step used to thin regular labels to every
                        // iLabelStep-th tick, and it writes iLabelSeparation, the minimum pixel
                        // gap used between custom tick labels.
                        int iLabelStep = khrvz(axisY, axisY.m_dMinimum, axisY.m_dMaximum, strNumberLabelsFormat, strLabelsTimeFormat, dValuesForMajorTickMarks, iMajorDivCount, labelFont, dsvcm, fVerticalAxisHeight, ref iSubSetCount, ref iLabelSeparation);

                        #endregion

                        for (int i = 0; i < iMajorDivCount; i++)
                        {

                            // egjfg maps the value to a y pixel within the segment; both points of
                            // the tick share that y.
                            dCurrentLabelValue = dValuesForMajorTickMarks[i];

                            // Tick position on the axis.
                            majorTickPoints[j].Y = axisY.egjfg(dCurrentLabelValue, fVerticalAxisYTop, fVerticalAxisHeight);

                            // Major ticks: change their Left or Right border according to set alignment.
                            if (axisY.m_bCustomTicksEnabled)
                            {

                                // Custom ticks have individual lengths. Near anchors each at
                                // iMajorTickEnd and grows it left, Center spreads it around the
                                // band middle, and any other alignment anchors it at
                                // iMajorTickStart and grows it right. E.g. a band from 277 to 283
                                // has its centre at 280, so length 4 gives 278 to 282.
                                if (axisY.m_majorTickStyle.m_enumAlignment == Alignment.Near)
                                {
                                    majorTickPoints[j].X = (float)iMajorTickEnd - (float)dCustomTickLength[i];
                                    majorTickPoints[j + 1].X = (float)iMajorTickEnd;
                                }
                                else if (axisY.m_majorTickStyle.m_enumAlignment == Alignment.Center)
                                {
                                    float fTickMiddle = (float)(iMajorTickEnd + iMajorTickStart) / 2;
                                    majorTickPoints[j].X = fTickMiddle - (float)dCustomTickLength[i] / 2;
                                    majorTickPoints[j + 1].X = fTickMiddle + (float)dCustomTickLength[i] / 2;
                                }
                                else
                                {
                                    majorTickPoints[j].X = (float)iMajorTickStart;
                                    majorTickPoints[j + 1].X = (float)iMajorTickStart + (float)dCustomTickLength[i];
                                }
                            }
                            else
                            {
                                majorTickPoints[j].X = (float)iMajorTickStart;
                                majorTickPoints[j + 1].X = (float)iMajorTickEnd;
                            }

                            majorTickPoints[j + 1].Y = majorTickPoints[j].Y;

                            // Label only within value range.
                            if (bDrawLabels && axisY.m_bLabelsVisible && dValueAxisMin <= dCurrentLabelValue && dCurrentLabelValue <= dValueAxisMax)
                            {
                                // Reached only for values within [minimum, maximum], both bounds
                                // inclusive; ticks outside the range still get points but no
                                // label. The counter counts in-range ticks, not labels actually
                                // queued.
                                iDrawnMajorTicks++;


                                // mdkst can supply a text for the value; only a null or empty
                                // result falls back to FormatAxisValue.
                                strLabelText = axisY.mdkst(dCurrentLabelValue);
                                if (string.IsNullOrEmpty(strLabelText))
                                {

                                    // Normal case:  Calculate labelstring.
                                    strLabelText = axisY.FormatAxisValue(dCurrentLabelValue, strLabelsTimeFormat, strNumberLabelsFormat, true);
                                }

                                labelPosition.Y = MathRoutines.RoundToInt(majorTickPoints[j].Y);

                                // Protect against overlapping of label text.
                                bool bAllowToDrawLabel = false;
                                if (!string.IsNullOrEmpty(strLabelText))
                                {
                                    if (axisY.m_bCustomTicksEnabled)
                                    {
                                        // Custom labels are kept apart by iLabelSeparation,
                                        // measured from the last label actually queued. The
                                        // direction of the test flips with m_bReversed.
                                        if (bCustomTickMajorGridOverlapProtection || iPrevLabelY == int.MaxValue)
                                        {
                                            bAllowToDrawLabel = true;
                                        }
                                        else if (axisY.m_bReversed)
                                        {
                                            if (iPrevLabelY < labelPosition.Y - iLabelSeparation)
                                                bAllowToDrawLabel = true;
                                            else
                                                bAllowToDrawLabel = false;
                                        }
                                        else
                                        {
                                            // E.g. previous label at y 200 and separation 15: a
                                            // label at 190 fails (205 < 200 is false) and is
                                            // skipped, while one at 180 passes (195 < 200) and
                                            // becomes the new reference.
                                            if ((labelPosition.Y + iLabelSeparation) < iPrevLabelY)
                                                bAllowToDrawLabel = true;
                                            else
                                                bAllowToDrawLabel = false;
                                        }

                                        if (bAllowToDrawLabel)
                                            iPrevLabelY = (int)labelPosition.Y;
                                    }
                                    else if (bCustomTickMajorGridOverlapProtection || i % iLabelStep == 0 || (i == (iMajorDivCount - 1) && iLabelStep == 1))
                                    {
                                        // Regular labels are thinned by index; with step 3, ticks
                                        // 0, 3, 6 and so on get labels.
                                        bAllowToDrawLabel = true;
                                    }

                                    if (bAllowToDrawLabel)
                                    {
                                        // Horizontal text alignment follows the major tick
                                        // alignment, or Center when there is no style. Vertical
                                        // alignment is Far, and the axis label angle is applied.
                                        Alignment eTicAlignment = Alignment.Center;
                                        if (axisY.m_majorTickStyle != null)
                                        {
                                            eTicAlignment = axisY.m_majorTickStyle.m_enumAlignment;
                                        }

                                        // rectLabelMeasured is passed by ref and is the same
                                        // variable for every label of this axis.
                                        listAxisLabels.Add(new BatchTextDrawItem(labelPosition, null, strLabelText, labelPosition, labelFont, labelColor, eTicAlignment, Alignment.Far, axisY.m_dLabelsAngle, ref rectLabelMeasured));
                                    }
                                }

                            }

                            j += 2;
                        }

                        // A threshold of -1 or below means no limit. Otherwise end-point labels
                        // appear only while fewer in-range ticks were counted than the threshold;
                        // e.g. threshold 3 with 2 ticks allows them.
                        bool bEndPointMajorTickThresholdAllowed = axisY.m_iEndPointMajorTickThreshold > -1 ? iDrawnMajorTicks < axisY.m_iEndPointMajorTickThreshold : true;

                        if (bDrawLabels && axisY.m_bLabelsVisible && axisY.m_bEndPointLabelsVisible && bEndPointMajorTickThresholdAllowed)
                        {
                            // The minimum gets an end-point label when no tick was counted or the
                            // first tick value lies above the minimum. Short-circuiting keeps the
                            // array from being indexed when the count is zero.
                            if (iDrawnMajorTicks == 0 || dValueAxisMin < dValuesForMajorTickMarks[0])
                            {
                                // dxkkr receives the first queued label and its index (null and -1
                                // when the list is empty) together with dxkkp; the maximum uses
                                // the last label together with dxkkq.
                                int iStartLabel = (listAxisLabels.Count > 0) ? 0 : -1;
                                BatchTextDrawItem btdiStartLabel = (iStartLabel >= 0) ? listAxisLabels[iStartLabel] : null;
                                dxkkr(dValueAxisMin, btdiStartLabel, iStartLabel, dxkkp);
                            }

                            if (iDrawnMajorTicks == 0 || dValueAxisMax > dValuesForMajorTickMarks[dValuesForMajorTickMarks.Length - 1])
                            {
                                int iEndLabel = listAxisLabels.Count - 1;
                                BatchTextDrawItem btdiEndLabel = (iEndLabel >= 0) ? listAxisLabels[iEndLabel] : null;
                                dxkkr(dValueAxisMax, btdiEndLabel, iEndLabel, dxkkq);
                            }
                        }

                        #endregion

                        #region Create scale segment tick minor pos.

                        // Cleared on each draw so minor positions from an earlier draw do not
                        // survive. It stays null when neither the minor grid nor the minor ticks
                        // are visible, or when custom ticks are enabled.
                        axisY.qqgvs = null;

                        double[] valuesForMinorTickMarksOnValueAxis = null;

                        if ((axisY.m_minorGrid != null && axisY.m_minorGrid.m_bVisible) || (axisY.m_minorTickStyle != null && axisY.m_minorTickStyle.m_bVisible))
                        {
                            if (axisY.m_bCustomTicksEnabled == false)
                            {
                                if (!bLogarithmic)
                                {
                                    // Linear axes derive minor positions from the major values and
                                    // the value range, spanning the minor tick x extents and the
                                    // segment's vertical range.
                                    axisY.qqgvs = khryu(dValuesForMajorTickMarks, axisY, dValueAxisMin, dValueAxisMax, 1.0, 1.0, iFirstMinorTickStart, iLastMinorTickEnd, fVerticalAxisYTop, (fVerticalAxisYTop + fVerticalAxisHeight));
                                }
                                else
                                {
                                    // Logarithmic axes place minor ticks between the major tick
                                    // points using m_iMinorDivCount and the log base. khryv also
                                    // returns the minor values, which khrwf uses below.
                                    axisY.qqgvs = khryv(majorTickPoints, dValuesForMajorTickMarks, false, axisY.m_iMinorDivCount, iFirstMinorTickStart, iLastMinorTickEnd, fVerticalAxisYTop, (fVerticalAxisYTop + fVerticalAxisHeight), axisY.m_bReversed, axisY.m_dLogBase, axisY, out valuesForMinorTickMarksOnValueAxis);
                                }
                            }
                        }

                        #region Old Major minor tick

                        // Extra labels for a logarithmic axis require minor points, visible
                        // end-point labels, and no more queued labels than
                        // m_iEndPointMajorTickThreshold. That count is taken over listAxisLabels
                        // as a whole.
                        if (bDrawLabels && bLogarithmic && axisY.qqgvs != null && axisY.qqgvs.Length != 0 && listAxisLabels.Count <= axisY.m_iEndPointMajorTickThreshold && axisY.m_bEndPointLabelsVisible)
                        {
                            Alignment eTicAlignment = Alignment.Center;
                            if (axisY.m_majorTickStyle != null)
                            {
                                eTicAlignment = axisY.m_majorTickStyle.m_enumAlignment;
                            }

                            // Divisor 2 picks the middle minor point for the label y, e.g. index 4
                            // of 9 points; the same value is passed to khrwf as lowOrder.
                            int lowOrder = 2;
                            labelPosition.Y = axisY.qqgvs[axisY.qqgvs.Length / lowOrder].Y;

                            // Manage BatchTextDrawItem and add it to parameter listAxisLabels.
                            khrwf(strLabelsTimeFormat,
                              labelPosition,
                              labelFont,
                              labelColor,
                              rectLabelMeasured,
                              lowOrder,
                              majorTickPoints,
                              axisY.qqgvs,
                              valuesForMinorTickMarksOnValueAxis,
                              listAxisLabels,
                              axisY,
                              axisY.m_title,
                              eTicAlignment,
                              Alignment.Far
                              );
                        }
                        #endregion

                        #region Create minor pos.

                        // Reads the segment again before the grid geometry is built.
                        axisY.GetGraphSegmentTopAndHeight(out fVerticalAxisYTop, out fVerticalAxisHeight);

                        // Set region for axis stripes
                        RectangleRD axisYROI = new RectangleRD((float)dsvge, fVerticalAxisYTop, (float)(dsuza - dsvge - dsvgg), fVerticalAxisHeight);
                        // The clip area spans x from dsvge to dsuza − dsvgg and the axis segment
                        // vertically, cut down to m_viewXY.qqfll. Strips and grid lines are
                        // clipped to it.
                        axisYROI.Intersect(m_viewXY.qqfll);

                        #region BEFORE 1

                        // The number of tick points, two per major tick; the strip and major tick
                        // code below test it.
                        int ALL_count_RAW = majorTickPoints.Length;
                        if (bDrawGrids)
                        {
                            // Strips along Y need the strip setting Y or Both.
                            if (eStrips == XYAxisGridStrips.Both || eStrips == XYAxisGridStrips.Y)
                            {
                                bool bStripsOnThisAxis = true;

                                // Stacked and segmented layouts draw strips on every axis; any
                                // other layout draws them only on the axis whose index equals
                                // YGridAxisIndex.
                                switch (eYAxesLayout)
                                {
                                    case YAxesLayout.Stacked:
                                    case YAxesLayout.Segmented:
                                        break;
                                    default:
                                        if (iAxis != YGridAxisIndex)
                                            bStripsOnThisAxis = false;
                                        break;
                                }

                                if (bStripsOnThisAxis)
                                {
                                    if (axisY.m_bCustomTicksEnabled)
                                    {
                                        // Custom ticks form strips from consecutive pairs (0,1),
                                        // (2,3) and so on, with the index advancing by two. With 5
                                        // ticks the pairs are (0,1) and (2,3), and tick 4 starts
                                        // no strip.
                                        int iCustomTickCount = axisY.qqgqw.Count;
                                        if (iCustomTickCount > 1)
                                        {

                                            int iCustomTickIndex = 0;
                                            while (iCustomTickIndex <= (iCustomTickCount - 2))
                                            {
                                                // Relative pixel location for strip edges.
                                                CustomAxisTick sctStripStart = axisY.qqgqw[iCustomTickIndex];
                                                float fStripStart = MathRoutines.RoundToInt(
                                                      axisY.egjfg(sctStripStart.m_dValue,
                                                          fVerticalAxisYTop,
                                                          fVerticalAxisHeight));

                                                ++iCustomTickIndex;
                                                if (iCustomTickIndex >= iCustomTickCount)
                                                    break;

                                                CustomAxisTick sctStripEnd = axisY.qqgqw[iCustomTickIndex];
                                                float fStripEnd = MathRoutines.RoundToInt(
                                                      axisY.egjfg(sctStripEnd.m_dValue,
                                                          fVerticalAxisYTop,
                                                          fVerticalAxisHeight));

                                                float fRectTop = 0;
                                                float fRectBottom = 0;
                                                bool bRectHasBeenCalculated = false;

                                                // A strip whose two ends both pass xcxel against the
                                                // major values spans them. If only the start passes
                                                // it runs to the maximum, if only the end passes it
                                                // starts at the minimum, and if neither passes no
                                                // strip is added.
                                                if (dValuesForMajorTickMarks.xcxel(sctStripStart.m_dValue)
                                                    &&
                                                    dValuesForMajorTickMarks.xcxel(sctStripEnd.m_dValue))
                                                {
                                                    fRectTop = fStripStart;
                                                    fRectBottom = fStripEnd;
                                                    bRectHasBeenCalculated = true;
                                                }
                                                else if (dValuesForMajorTickMarks.xcxel(sctStripStart.m_dValue)
                                                         &&
                                                         !dValuesForMajorTickMarks.xcxel(sctStripEnd.m_dValue))
                                                {
                                                    fRectTop = fStripStart;
                                                    fRectBottom = MathRoutines.RoundToInt(axisY.egjfg(axisY.m_dMaximum, fVerticalAxisYTop, fVerticalAxisHeight));
                                                    bRectHasBeenCalculated = true;
                                                }
                                                else if (!dValuesForMajorTickMarks.xcxel(sctStripStart.m_dValue)
                                                         &&
                                                         dValuesForMajorTickMarks.xcxel(sctStripEnd.m_dValue))
                                                {
                                                    fRectTop = MathRoutines.RoundToInt(axisY.egjfg(axisY.m_dMinimum, fVerticalAxisYTop, fVerticalAxisHeight));
                                                    fRectBottom = fStripEnd;
                                                    bRectHasBeenCalculated = true;
                                                }

                                                if (bRectHasBeenCalculated)
                                                {
                                                    RectangleRD rectTick = default(RectangleRD);

                                                    rectTick.X = (float)dsvge;
                                                    rectTick.Width = (float)(dsuza - dsvgg - dsvge);

                                                    // Height and top come from Abs and Min so the
                                                    // rectangle is valid whichever end lies higher, as
                                                    // happens on reversed axes.
                                                    rectTick.Height = Math.Abs(fRectTop - fRectBottom);
                                                    rectTick.Y = Math.Min(fRectTop, fRectBottom);

                                                    dsvfw.Add(rectTick);
                                                }

                                                ++iCustomTickIndex;
                                            }
                                        }
                                    }
                                    else if (2 < ALL_count_RAW)
                                    {
                                        // Move first to non null.
                                        int iMove = 0;
                                        // Regular strips need at least two ticks. qqgum holds an
                                        // anchor value; while wxpmh reports true for it or it is
                                        // zero, it is replaced by successive major values until
                                        // one ends that condition or the values run out.
                                        int MajorValues_Count = dValuesForMajorTickMarks.Length;
                                        while ((ChartTools.wxpmh(axisY.qqgum) || axisY.qqgum == 0) && iMove < MajorValues_Count)
                                        {
                                            axisY.qqgum = dValuesForMajorTickMarks[iMove++];
                                        }

                                        // One strip plus one gap spans two tick intervals. If the
                                        // first tick's remainder modulo this period differs from
                                        // the anchor's by more than an eighth of the period,
                                        // strips start at the second tick (point index 2). E.g.
                                        // ticks 0, 10, 20 give period 20; an anchor of 10 gives |0
                                        // − 10| = 10 > 2.5, so the second tick starts. Either way
                                        // qqgum is then set to the tick the strips start from, and
                                        // the next draw compares against it.
                                        double dInterlaceDifference = ((dValuesForMajorTickMarks[1] - dValuesForMajorTickMarks[0]) * 2);
                                        int iStart = 0;
                                        if ((dInterlaceDifference / 8) < Math.Abs(Math.Abs(dValuesForMajorTickMarks[0] % dInterlaceDifference) - Math.Abs(axisY.qqgum % dInterlaceDifference)))
                                        {
                                            axisY.qqgum = dValuesForMajorTickMarks[1];
                                            iStart = 2;
                                        }
                                        else
                                        {
                                            axisY.qqgum = dValuesForMajorTickMarks[0];
                                        }

                                        // Pre init axisRectangle edges
                                        RectangleRD axisRectangle = RectangleRD.Empty;
                                        // Strips span the same x range as the clip area; only Y
                                        // and Height change from strip to strip.
                                        axisRectangle.X = (float)dsvge; // X-direction boundary-left.
                                        axisRectangle.Y = (float)dsvgf; // Y-direction boundary-top.
                                        axisRectangle.Width = (float)(dsuza - dsvgg - dsvge);  // X-direction width.

                                        int iStripIdx = iStart;
                                        // dsvfw is cleared before the regular strips are added.
                                        dsvfw.Clear();

                                        // Equals ALL_count_RAW; the loop below allows indices up
                                        // to two past it.
                                        int ALL_count = majorTickPoints.Length;

                                        // Move edges.
                                        axisRectangle.Y = majorTickPoints[2].Y;

                                        // Distance between the first two major ticks.
                                        float fTMP = Math.Abs(majorTickPoints[0].Y - majorTickPoints[2].Y);
                                        // -1 extends strips toward smaller y for normal axes and
                                        // +1 toward larger y for reversed ones. fTMP is the pixel
                                        // distance between the first two ticks.
                                        float fExtendUnderDirection = axisY.m_bReversed ? 1f : -1f;
                                        // Adds strips while the rectangle still overlaps the
                                        // segment vertically, up to two point indices past the
                                        // end.
                                        while (fVerticalAxisYTop <= (axisRectangle.Y + axisRectangle.Height)
                                            &&
                                            (fVerticalAxisHeight + fVerticalAxisYTop) >= axisRectangle.Y
                                            &&
                                            iStripIdx <= (ALL_count + 2)
                                        )
                                        {
                                            float fTopBottomDeltaSkip = 0;
                                            float axisRectangleHeight = 0;
                                            // Past the last tick, the edge is extrapolated from
                                            // the previous rectangle by its height plus two tick
                                            // distances in the extension direction.
                                            if (iStripIdx >= ALL_count)
                                            {
                                                axisRectangleHeight = axisRectangle.Y + (axisRectangle.Height + (2 * fTMP)) * fExtendUnderDirection;
                                            }
                                            else
                                            {
                                                // Otherwise one edge is the y of tick iStripIdx / 2.
                                                axisRectangleHeight = majorTickPoints[iStripIdx].Y;
                                            }

                                            // The other edge is the tick two points earlier when
                                            // one exists; for the first strip it is one tick
                                            // distance back. E.g. first tick at y 400, spacing 50,
                                            // normal axis: 400 − 50 × (−1) = 450, giving the strip
                                            // 400 to 450.
                                            if (iStripIdx > 2 && iStripIdx <= ALL_count)
                                            {
                                                fTopBottomDeltaSkip = majorTickPoints[iStripIdx - 2].Y;
                                            }
                                            else
                                            {
                                                fTopBottomDeltaSkip = axisRectangleHeight - (fTMP * fExtendUnderDirection);
                                            }

                                            // Stored with the top at the smaller y and a positive
                                            // height.
                                            axisRectangle.Height = Math.Abs(fTopBottomDeltaSkip - axisRectangleHeight);
                                            axisRectangle.Y = Math.Min(axisRectangleHeight, fTopBottomDeltaSkip);
                                            dsvfw.Add(axisRectangle);

                                            // Skips four points, i.e. two ticks, so every other
                                            // interval is filled. Continuing the example with
                                            // ticks at 350 and 300, the next strip is 300 to 350.
                                            iStripIdx = iStripIdx + 4;
                                        }

                                    }

                                    // Strips are drawn in one batch with qqguo, clipped to
                                    // axisYROI; the draw data is then disposed and the previous
                                    // clip restored.
                                    if (0 < dsvfw.Count)
                                    {
                                        RectangleRD windowScissor = dsvhe.oawkr();
                                        dsvhe.oawks(axisYROI);
                                        eexkt drawdataRectangleX = dsvhe.oawkx(dsvfw.ToArray(), axisY.qqguo, axisY.qqguo, Direction.Monochrome, 0f, axisY.qqguo);
                                        dsvhe.oawke(drawdataRectangleX, true);
                                        DrawData.Dispose(drawdataRectangleX);
                                        dsvhe.oawks(windowScissor);
                                    }
                                }

                            }
                        }

                        #endregion 

                        // khrvx takes the tick points and the segment's top and bottom; its result
                        // feeds both the major grid and the major ticks.
                        PointFloat[] axisStroke = khrvx(majorTickPoints, fVerticalAxisYTop, fVerticalAxisYTop + fVerticalAxisHeight);

                        #region BEFORE 1

                        // Grid lines are clipped to the same area as the strips, and the clip is
                        // restored after both grids.
                        if (bDrawGrids)
                        {
                            RectangleRD windowScissor = dsvhe.oawkr();
                            dsvhe.oawks(axisYROI);
                            // The minor grid is skipped for custom ticks. It uses the grid's
                            // qqfef, pattern and pattern scale at width 1, without antialiasing.
                            if (axisY.m_minorGrid != null && axisY.m_minorGrid.m_bVisible && !axisY.m_bCustomTicksEnabled)
                            {
                                LineStyle defLineStyle = new LineStyle(null);
                                defLineStyle.m_enumAntiAliasing = LineAntialias.None;
                                defLineStyle.qqfef = axisY.m_minorGrid.qqfef;
                                defLineStyle.m_enumPattern = axisY.m_minorGrid.m_enumPattern;
                                defLineStyle.m_iPatternScale = axisY.m_minorGrid.m_iPatternScale;
                                defLineStyle.m_dWidth = 1d;

                                // The minor points pass through khsbo before oawki builds the line
                                // data and oawke draws it.
                                eexkt drawdataMragva = dsvhe.oawki(khsbo(axisY.qqgvs, false), true, defLineStyle, false);
                                dsvhe.oawke(drawdataMragva, true);
                                defLineStyle.Dispose();
                            }

                            #region Major Grid

                            if (axisY.m_majorGrid != null && axisY.m_majorGrid.m_bVisible)
                            {
                                LineStyle lineStyle = new LineStyle(null);
                                lineStyle.m_enumAntiAliasing = LineAntialias.None;

                                lineStyle.qqfef = axisY.m_majorGrid.qqfef;
                                lineStyle.m_enumPattern = axisY.m_majorGrid.m_enumPattern;
                                lineStyle.m_iPatternScale = axisY.m_majorGrid.m_iPatternScale;
                                lineStyle.m_dWidth = 1d;

                                eexkt drawdataLineStyleALL = null;

                                // For custom ticks, egjfv computes one value per grid line from
                                // the tick points, opacity and visibility, and oawkl takes these
                                // values.
                                if (axisY.m_bCustomTicksEnabled)
                                {
                                    int[] iMinorLenALL = null;
                                    iMinorLenALL = axisY.egjfv(majorTickPoints,
                                        iTickOpacity,
                                        bVisibleCustomTicks,
                                        m_viewXY,
                                        dsuyz,
                                        dsuza,
                                        axisY.m_majorGrid);

                                    drawdataLineStyleALL = dsvhe.oawkl(khsbo(axisStroke, false), true, lineStyle, false, iMinorLenALL);
                                }
                                else
                                {
                                    drawdataLineStyleALL = dsvhe.oawki(khsbo(axisStroke, false), true, lineStyle, false);
                                }

                                dsvhe.oawke(drawdataLineStyleALL, true);
                                lineStyle.Dispose();
                            }
                            #endregion

                            dsvhe.oawks(windowScissor);
                        }
                        #endregion

                        #region Draw rest of stuff.


                        if (bDrawLabels)
                        {

                            // Let P be the position before the alignment shift. With thickness 3
                            // the body covers P−3 to P for Left, P−1.5 to P+1.5 for Center, and P
                            // to P+3 for Right.
                            int initialPos;
                            float watch = 0;
                            initialPos = nTickY;

                            #region Draw axis

                            if (axisY.m_enumAlignment == AlignmentHorizontal.Left)
                            {
                                initialPos += (int)axisY.m_dAxisThickness;
                                watch = initialPos - (int)(axisY.m_dAxisThickness);
                            }
                            else if (axisY.m_enumAlignment == AlignmentHorizontal.Center)
                            {
                                initialPos += ((int)axisY.m_dAxisThickness) / 2;
                                watch = (float)initialPos - ((float)axisY.m_dAxisThickness / 2);
                            }
                            else if (axisY.m_enumAlignment == AlignmentHorizontal.Right)
                            {
                                watch = (float)initialPos;
                            }

                            // Y Axis rectangle.
                            RectangleRD axisYLocalX;
                            axisYLocalX = new RectangleRD();
                            axisYLocalX.X = watch;
                            axisYLocalX.Width = ((float)axisY.m_dAxisThickness);
                            axisYLocalX.Y = ((float)fVerticalAxisYTop - 0.5f);
                            axisYLocalX.Height = ((float)fVerticalAxisHeight);

                            // The rectangle is stored on the axis as qqgsj even when its width or
                            // height is not positive and nothing is drawn.
                            axisY.qqgsj = axisYLocalX;

                            if (axisYLocalX.Width > 0 && axisYLocalX.Height > 0)
                            {
                                dsvhe.oawkt(axisYLocalX, axisY.qqgqz);
                            }

                            #endregion

                            #region Draw minor ticks

                            // Minor ticks need a visible style, minor points and non-custom ticks.
                            // They are drawn solid, 1 pixel wide, without antialiasing.
                            if (axisY.m_minorTickStyle != null
                                && axisY.qqgvs != null
                                && axisY.qqgvs.Length != 0
                                && axisY.m_minorTickStyle.m_bVisible
                                && !axisY.m_bCustomTicksEnabled
                            )
                            {
                                LineStyle lineStyle = new LineStyle(null);
                                lineStyle.m_enumAntiAliasing = LineAntialias.None;
                                lineStyle.qqfef = axisY.m_minorTickStyle.qqfef;
                                lineStyle.m_enumPattern = LinePattern.Solid;
                                lineStyle.m_iPatternScale = 1;
                                lineStyle.m_dWidth = 1d;

                                // The minor points pass through the same khrvx call as the major
                                // ones, limited to the segment.
                                PointFloat[] axisStroke2 = khrvx(axisY.qqgvs, fVerticalAxisYTop, fVerticalAxisYTop + fVerticalAxisHeight);

                                eexkt drawdataLineStyle = dsvhe.oawki(axisStroke2, true, lineStyle, true);
                                dsvhe.oawke(drawdataLineStyle, true);
                                lineStyle.Dispose();
                            }
                            #endregion

                            #region Draw major ticks

                            if (axisY.m_majorTickStyle != null
                                && majorTickPoints != null
                                && ALL_count_RAW > 0
                                && axisY.m_majorTickStyle.m_bVisible
                            )
                            {
                                LineStyle lineStyle = new LineStyle(null);
                                lineStyle.m_enumAntiAliasing = LineAntialias.None;
                                lineStyle.qqfef = axisY.m_majorTickStyle.qqfef;
                                lineStyle.m_enumPattern = LinePattern.Solid;
                                lineStyle.m_iPatternScale = 1;
                                lineStyle.m_dWidth = 1d;

                                eexkt drawdataLineStyle2 = null;

                                // The axis's previous qqgux draw data is disposed and nulled
                                // before the new tick data is built.
                                DrawData.DisposeAndNull(ref axisY.qqgux);

                                if (axisY.m_bCustomTicksEnabled)
                                {
                                    // Custom ticks pass the per-tick opacity from egjfu to oawkl.
                                    drawdataLineStyle2 = dsvhe.oawkl(axisStroke, true, lineStyle, false, iTickOpacity);
                                }
                                else
                                {
                                    drawdataLineStyle2 = dsvhe.oawki(axisStroke, true, lineStyle, true);
                                }

                                dsvhe.oawke(drawdataLineStyle2, true);
                                lineStyle.Dispose();
                            }
                            #endregion

                            #region Draw title

                            // Places the title and draws its background and border; the item
                            // itself goes to listOuterElements through khsbm.
                            if (axisY.m_title != null && axisY.m_title.m_bVisible)
                            {
                                int initialX = nTickY;
                                int titleXOffset = axisY.m_title.m_iDistanceFromAxis;

                                // With title auto-placement, the title x moves outward past the
                                // axis body or the longest tick, plus the label gap, plus qqgrc
                                // when labels are visible. E.g. thickness 3, tick 6, gap 4 and
                                // qqgrc 30 move it 40 pixels. The distance setting is zeroed for
                                // the khsbm call and restored right after it.
                                if (bAutoPlacement)
                                {
                                    YAxisTitleAlignmentHorizontal titleAlignment = axisY.m_title.m_enumHorizAlign;

                                    int _tictmpi = 0;
                                    if (axisY.m_majorTickStyle != null)
                                    {
                                        _tictmpi = axisY.m_majorTickStyle.m_iLineLength;
                                    }

                                    int categoricTickLength = 0;
                                    if (axisY.m_bCustomTicksEnabled)
                                    {
                                        // With custom ticks, the mdksx length is used when it
                                        // exceeds the major tick length.
                                        categoricTickLength = axisY.mdksx();
                                        if (_tictmpi < categoricTickLength)
                                            _tictmpi = categoricTickLength;
                                    }

                                    // updateTitlePosition
                                    int xPosTitleCorrection = (int)(Math.Max(axisY.m_dAxisThickness, _tictmpi) + axisY.m_dLabelTickGap);

                                    if (axisY.m_bLabelsVisible)
                                        xPosTitleCorrection += (int)(axisY.qqgrc);

                                    if (titleAlignment == YAxisTitleAlignmentHorizontal.Right)
                                    {
                                        initialX += xPosTitleCorrection;
                                    }
                                    else if (titleAlignment == YAxisTitleAlignmentHorizontal.Left)
                                    {
                                        initialX -= xPosTitleCorrection;
                                    }

                                    axisY.m_title.m_iDistanceFromAxis = 0;
                                }

                                // khsbm builds the title item from the corrected x and the
                                // segment's vertical range, and it receives listOuterElements by
                                // ref.
                                BatchTextDrawItem tempBTD = khsbm(axisY,
                                    axisY.m_title,
                                    initialX,
                                    fVerticalAxisYTop,
                                    fVerticalAxisYTop + fVerticalAxisHeight,
                                    ref listOuterElements);

                                axisY.m_title.m_iDistanceFromAxis = titleXOffset;

                                // The item is measured with the title's full font before khroz
                                // derives the centre point.
                                tempBTD.m_rectFTextMeasured = dsvcm(axisY.m_title.m_strTitleText, axisY.m_title.qqfeg);
                                PointFloat cdPosition = khroz(tempBTD, dsvcm);

                                // qqfth is saved, replaced by the measurement at 90 % font size
                                // for the khsbq call, and restored afterwards, so that change is
                                // not kept.
                                RectangleRD happyPillsBeforeTitleMeasureAndDraw = axisY.m_title.qqfth;

                                // E.g. a 10 pt font becomes 9 pt.
                                SharedFont titleFont = new SharedFont(axisY.m_title.qqfeg, axisY.m_title.qqfeg.Size * 0.9f);

                                axisY.m_title.qqfth = dsvcm(axisY.m_title.m_strTitleText, titleFont);
                                RectangleRD titleRect = new RectangleRD(cdPosition.X - axisY.m_title.qqfth.Width / 2,
                                    cdPosition.Y - axisY.m_title.qqfth.Height / 2,
                                    axisY.m_title.qqfth.Width,
                                    axisY.m_title.qqfth.Height);

                                // khsbq draws the fill and border of a rectangle centred on
                                // cdPosition, with anchor (0.5, 0.5) and the title's angle.
                                khsbq(titleRect, new PointFloat(0.5f, 0.5f), axisY.m_title.m_fill, false, RectangleRD.Empty, axisY.m_title.m_dAngle, axisY.m_title.m_border.m_style, (float)axisY.m_title.m_border.m_dWidth, axisY.m_title.m_border.qqfdz, axisY.m_title.m_border.qqfea);
                                axisY.m_title.qqfth = happyPillsBeforeTitleMeasureAndDraw;
                            }


                            // qqftn is reset on every draw, even when the units are hidden.
                            if (axisY.m_units != null)
                                axisY.m_units.qqftn = RectangleRD.Empty;

                            if (axisY.m_units != null && axisY.m_units.m_bVisible)
                            {

                                int titleXOffset = nTickY;
                                int unitsDistanceFromAxis = axisY.m_units.m_iDistanceFromAxis;

                                if (bAutoPlacement)
                                {
                                    YAxisTitleAlignmentHorizontal titleAlignment = axisY.m_units.m_enumHorizAlign;

                                    int _tictmpi = 0;
                                    if (axisY.m_majorTickStyle != null)
                                    {
                                        _tictmpi = axisY.m_majorTickStyle.m_iLineLength;
                                    }

                                    // updateTitlePosition
                                    int xPosTitleCorrection = Math.Max((int)axisY.m_dAxisThickness, _tictmpi);

                                    // Unlike the title, the label gap is added only together with
                                    // qqgrc, and only when labels are visible. E.g. thickness 3,
                                    // tick 6, gap 4 and qqgrc 30 give 40, or 6 without labels.
                                    if (axisY.m_bLabelsVisible)
                                        xPosTitleCorrection += (int)(axisY.m_dLabelTickGap + axisY.qqgrc);

                                    if (titleAlignment == YAxisTitleAlignmentHorizontal.Left)
                                    {
                                        titleXOffset -= xPosTitleCorrection;
                                    }
                                    else if (titleAlignment == YAxisTitleAlignmentHorizontal.Right)
                                    {
                                        titleXOffset += xPosTitleCorrection;
                                    }

                                    // Zeroed for the khsbm call and restored from
                                    // unitsDistanceFromAxis right after it.
                                    axisY.m_units.m_iDistanceFromAxis = 0;

                                }	// if (bAutoPlacement)

                                // Units use the 90 % font for both measurements, while the title
                                // measures its item with the full font.
                                SharedFont unitFont = new SharedFont(axisY.m_units.qqfeg, axisY.m_units.qqfeg.Size * 0.9f);

                                BatchTextDrawItem tempBTD = khsbm(axisY,
                                 axisY.m_units,
                                 titleXOffset,
                                 fVerticalAxisYTop,
                                 fVerticalAxisYTop + fVerticalAxisHeight,
                                 ref listOuterElements);

                                axisY.m_units.m_iDistanceFromAxis = unitsDistanceFromAxis;

                                tempBTD.m_rectFTextMeasured = dsvcm(axisY.m_units.m_strTitleText, unitFont);
                                PointFloat cdPosition = khroz(tempBTD, dsvcm);

                                RectangleRD happyPillsBeforeTitleMeasureAndDraw = axisY.m_units.qqfth;

                                axisY.m_units.qqfth = dsvcm(axisY.m_units.m_strTitleText, unitFont);

                                RectangleRD titleRect = new RectangleRD(cdPosition.X - axisY.m_units.qqfth.Width / 2,
                                    cdPosition.Y - axisY.m_units.qqfth.Height / 2,
                                    axisY.m_units.qqfth.Width,
                                    axisY.m_units.qqfth.Height);

                                khsbq(titleRect, new PointFloat(0.5f, 0.5f), axisY.m_units.m_fill, false, RectangleRD.Empty, axisY.m_units.m_dAngle, axisY.m_units.m_border.m_style, (float)axisY.m_units.m_border.m_dWidth, axisY.m_units.m_border.qqfdz, axisY.m_units.m_border.qqfea);

                                // Restored as for the title, so the temporary measurement is not
                                // kept.
                                axisY.m_units.qqfth = happyPillsBeforeTitleMeasureAndDraw;
                            }
                            #endregion 

                            #region Value axis miniscale
                            if (axisY.m_miniScale != null && bDrawLabels && axisY.m_miniScale.m_bVisible)
                            {
                                // Mini scales are drawn with an empty clip rectangle set, and the
                                // previous clip is restored afterwards.
                                RectangleRD raw2CorrectedScissor = dsvhe.oawkr();
                                dsvhe.oawks(RectangleRD.Empty);

                                int horizontalOffset = 0;

                                int numAxisMiniScalesWithSameAlignment = 0;
                                {
                                    int valueAxisIndex = 0;
                                    int axisYIndexMinusOne = 0;
                                    // Only the layered layout offsets mini scales. It counts the
                                    // other axes whose mini scale shares both alignments, and it
                                    // finds this axis's index in m_listYAxes, counting axes of
                                    // every alignment.
                                    if (eYAxesLayout == YAxesLayout.Layered)
                                    {
                                        valueAxisIndex = 0;
                                        for (var enumerator = m_viewXY.m_listYAxes.GetEnumerator();
                                             enumerator.MoveNext();
                                             valueAxisIndex++)
                                        {
                                            if (enumerator.Current != axisY)
                                            {
                                                if (enumerator.Current.m_miniScale.m_enumHorizAlign == axisY.m_miniScale.m_enumHorizAlign
                                                    && enumerator.Current.m_miniScale.m_enumVertAlign == axisY.m_miniScale.m_enumVertAlign)
                                                    ++numAxisMiniScalesWithSameAlignment;
                                            }
                                            else
                                            {
                                                axisYIndexMinusOne = valueAxisIndex;
                                            }
                                        }
                                    }

                                    // Without other mini scales of the same alignment, the offset
                                    // stays 0.
                                    if (numAxisMiniScalesWithSameAlignment > 0)
                                    {
                                        if (axisY.m_miniScale.m_enumHorizAlign == AlignmentHorizontal.Left)
                                        {
                                            // Left moves two widths right per index step; e.g.
                                            // width 20 at index 2 gives 80.
                                            horizontalOffset = axisYIndexMinusOne * ((int)axisY.m_miniScale.m_preferredSize.m_dWidth * 2); // Twice for spaces between closely located axis'.
                                        }
                                        else if (axisY.m_miniScale.m_enumHorizAlign == AlignmentHorizontal.Center)
                                        {
                                            // Center spreads the group around the anchor; e.g.
                                            // width 20 with 2 others and index 1 gives −3 × 40 / 2
                                            // + 40 + 20 = 0.
                                            horizontalOffset = (-(numAxisMiniScalesWithSameAlignment + 1)) * ((int)axisY.m_miniScale.m_preferredSize.m_dWidth * 2) / 2
                                                               + axisYIndexMinusOne * ((int)axisY.m_miniScale.m_preferredSize.m_dWidth * 2)
                                                               + (int)(axisY.m_miniScale.m_preferredSize.m_dWidth);
                                        }
                                        else if (axisY.m_miniScale.m_enumHorizAlign == AlignmentHorizontal.Right)
                                        {
                                            // Right shifts left by two widths per other axis; e.g.
                                            // width 20, index 0 and 2 others give 0 − 80 = −80.
                                            horizontalOffset = axisYIndexMinusOne * ((int)axisY.m_miniScale.m_preferredSize.m_dWidth * 2)
                                                               - ((int)numAxisMiniScalesWithSameAlignment) * ((int)axisY.m_miniScale.m_preferredSize.m_dWidth) * 2;
                                        }
                                    }
                                }

                                // Mini scales are not shifted vertically here.
                                int verticalOffset = 0;

                                // Draw the axis miniscale
                                this.khsbp(axisY, fVerticalAxisYTop, fVerticalAxisYTop + fVerticalAxisHeight, horizontalOffset, verticalOffset, ref listY1UnitItems);

                                dsvhe.oawks(raw2CorrectedScissor);
                            }
                            #endregion
                        }

                        #endregion 



                        #endregion



                    }

                    #endregion


                    #region SET TEXTS TO ENGINE

                    // Draw axis labels.
                    dsvhe.oawkq(listAxisLabels);

                    // Outer items and mini scale items are drawn under dsvhi, then the clip that
                    // was current is restored. The axis labels above were drawn under the clip
                    // left by the loop.
                    RectangleRD backup = dsvhe.oawkr();
                    dsvhe.oawks(dsvhi);
                    if (listY1UnitItems.Count > 0)
                    {
                        dsvhe.oawkq(listY1UnitItems);
                    }
                    if (listOuterElements.Count > 0)
                    {
                        dsvhe.oawkq(listOuterElements);
                    }
                    dsvhe.oawks(backup);

                    // Dispose allocated items.
                    listY1UnitItems.xcxdm();
                    // Each list is passed to xcxdm once oawkq has received its items.
                    listOuterElements.xcxdm();
                    listAxisLabels.xcxdm();

                    #endregion


                }
                catch (Exception ex)
                {
                    // An exception stops the remaining axes and, when raised in the loop, skips
                    // the text submission. khrnr receives it as a warning with its text and stack
                    // trace.
                    khrnr(MessageSeverity.Warning, MessageType.Unknown, this, ex.ToString(), ex.StackTrace, false, ex);
                }
            }
        }


    }
}
