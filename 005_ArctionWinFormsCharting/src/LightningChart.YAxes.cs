/*
 * Renders the XY view's Y axes. For each axis in the render list it places the axis horizontally,
 * lays out major and minor ticks and their labels, and then, depending on the two flags, draws
 * either grid strips and grid lines, or the axis line, tick marks, scale nibs, title, units and
 * mini scale. A pre-pass over all Y axes finds the largest interpolated palette step count, which
 * sizes the palette ramp effect used for paletted axis lines. Tick labels from every axis go into
 * one shared batch that is drawn after the loop; titles and units are collected the same way and
 * run through the view's label deconflicter. Per-axis results such as bounds, division values,
 * formats, nib rectangles, title bounding volumes and cached line draw data are written back onto
 * the axis objects for later use. Any exception is caught and traced as a warning.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Arction.RenderingEngine;
using Arction.RenderingDefinitions;
using Arction.WinForms.Charting.Axes;
using Color = Arction.RenderingDefinitions.ColorRD;
using Rectangle = Arction.RenderingDefinitions.RectangleRD;
using Point = Arction.RenderingDefinitions.PointFloat;

namespace Arction.WinForms.Charting
{
    /// <summary>
    /// Chart control.
    /// </summary>
    public sealed partial class LightningChart : System.Windows.Forms.UserControl, IChartNode, IChartNodeInt, IDisposable
    {
        /// <summary>
        /// Each call walks the first m_iRenderYAxisCount entries of m_renderYAxes. drawGrids
        /// selects the grid work: strips and minor and major grid lines. drawAxes selects the axis
        /// line, ticks, labels, nibs, titles, units and mini scale. The two can be requested in
        /// separate calls, so work shared by both, such as division points and tick geometry, is
        /// recomputed on every call.
        /// </summary>
        private void renderYAxes(bool drawAxes, bool drawGrids)
        {
            // One label batch is shared by every axis in this call: its item list collects tick
            // and end-point labels, and its format and font fields are overwritten per axis before
            // use.
            AxisLabelBatch labels = default;
            AxisDrawFlags flags;
            flags.m_bDrawAxes = drawAxes;
            // Without a rendering device, an XY view or a Y axis list there is nothing to draw, so
            // the method leaves before allocating any lists.
            if (m_rd == null || m_viewXY == null || m_viewXY.m_listYAxes == null)
            {
                return;
            }

            try
            {
                // An empty Y axis list also ends the call without drawing.
                if ((m_viewXY.m_listYAxes != null ? m_viewXY.m_listYAxes.Count : 0) <= 0)
                {
                    return;
                }

                // If the vertical margins use up more than the Y axes area height, there is no
                // room to place any axis.
                if (m_iYAxesAreaHeight - m_viewXY.m_iMarginBottom - m_viewXY.m_iMarginTop < 0)
                {
                    return;
                }

                if (drawGrids)
                {
                    // The clipped-segment list is only cleared here for grid passes. It collects
                    // grid strip rectangles, and a pass that draws only axes never reads it.
                    m_clippedSegments.Clear();
                }

                m_rd.EnableAntiAlias(true);
                m_rd.EnableAntiAlias(false);
                string strNumFormatFound;
                string strTimeFormat = "";
                // These tick extents are declared outside the axis loop. Each axis assigns them
                // before use, except the minor values, which change only when the axis has a minor
                // tick style.
                int iMajorTickLength = 0;
                int iMinorTickLength = 0;
                int iMajorTickEnd = 0;
                int iMajorTickStart = 0;
                int iMinorTickEnd = 0;
                int iMinorTickStart = 0;
                labels.m_iLabelX = 0;
                // These arrays and the custom tick length are filled by reference when custom
                // ticks are enabled, and later feed the tick positions and the per-line widths for
                // custom grid and tick drawing.
                bool[] needAutoDivisions = null;
                double[] divPoints = null;
                int[] divPointWidths = null;
                double customTickLength = 0d;
                labels.m_items = new List<BatchTextDrawItem>();
                // Title and unit items are split into two lists by
                // renderYAxisCreateTitleLabelTextItem. The first list is deconflicted, drawn and
                // disposed at the end; the left list is moved into the view's current title list.
                List<BatchTextDrawItem> listRightLeftYAxisTitles = new List<BatchTextDrawItem>();
                List<BatchTextDrawItem> listLeftYAxisTitles = new List<BatchTextDrawItem>();
                // Despite its name, this list receives the items that renderAxisMinimap adds by
                // reference. It is deconflicted and drawn with the titles.
                List<BatchTextDrawItem> listLeftYAxisUnits = new List<BatchTextDrawItem>();
                // maxLabelLength ends up as the largest interpolated step count over all paletted
                // axes and is passed to the palette ramp effect when it is loaded.
                int maxLabelLength = 0;
                bool palettedAxesFound = false;
                if (m_viewXY.m_listYAxes != null)
                {
                    // The pre-pass covers every axis in the view's list, not only the render list,
                    // so all paletted axes share one effect parameter. For example, palettes with
                    // 4 and 7 interpolated steps give a maxLabelLength of 7.
                    var v01 = m_viewXY.m_listYAxes as IEnumerable<Arction.WinForms.Charting.Axes.AxisY>;
                    foreach (var v in v01 ?? Enumerable.Empty<Arction.WinForms.Charting.Axes.AxisY>())
                    {
                        if (v.m_bUsePalette && v.m_valueRangePalette != null && v.m_valueRangePalette.m_palette != null)
                        {
                            if ((v.m_valueRangePalette.m_palette.m_listSteps != null ? v.m_valueRangePalette.m_palette.m_listSteps.Count : 0) > 0)
                            {
                                ValueRangePalette pal = v.m_valueRangePalette.m_palette;
                                // When the interpolated step list has a different length from the
                                // step list, the interpolated steps are regenerated before their
                                // count is read.
                                if (pal.m_listSteps.Count != pal.solutionListStepsConvertedByInterpolation.Count)
                                {
                                    pal.generateSolutionStepsForPaletteUsage();
                                }

                                if (maxLabelLength < pal.solutionListStepsConvertedByInterpolation.Count)
                                {
                                    maxLabelLength = pal.solutionListStepsConvertedByInterpolation.Count;
                                }

                                palettedAxesFound = true;
                            }
                        }
                    }
                }

                // If the view has no axis layout, the defaults are used: no grid strips, auto
                // placement off, layered layout, grid axis index 0 and no automatic title
                // placement.
                Arction.WinForms.Charting.Views.ViewXY.AxisLayout axisLayout = m_viewXY.m_axisLayout;
                XYAxisGridStrips gridStrips = XYAxisGridStrips.None;
                YAxisAutoPlacement autoPlacement = YAxisAutoPlacement.Off;
                YAxesLayout yAxesLayout = YAxesLayout.Layered;
                int yXAxisIndex = 0;
                bool autoPlacementForTitles = false;
                if (axisLayout != null)
                {
                    gridStrips = axisLayout.m_axisGridStrips;
                    autoPlacement = axisLayout.m_YAxisAutoPlacement;
                    yAxesLayout = axisLayout.m_YAxesLayout;
                    yXAxisIndex = axisLayout.m_iYGridAxisIndex;
                    autoPlacementForTitles = axisLayout.m_bYAxisTitleAutoplacement;
                }

                // Index i serves three purposes: it selects the axis, it indexes
                // m_yAxisAutoPositionsX when auto placement is on, and in layered layout it is
                // compared with the grid axis index to decide which axis draws the strips.
                for (int i = 0; i < m_iRenderYAxisCount; i++)
                {
                    // A new context is created for each axis, so label fill, label position, label
                    // rectangle and minimum label distance never carry over from one axis to the
                    // next.
                    YAxisRenderContext context = new YAxisRenderContext();
                    context.m_axis = m_renderYAxes[i];
                    //render axis
                    if (context.m_axis != null && context.m_axis.m_bVisible)
                    {
                        // During a grid pass, an axis whose major grid exists but is hidden has
                        // nothing to contribute unless Y strips are enabled, so the whole axis is
                        // skipped.
                        if (drawGrids && context.m_axis.m_majorGrid != null && !context.m_axis.m_majorGrid.m_bVisible && (gridStrips == XYAxisGridStrips.None || gridStrips == XYAxisGridStrips.X))
                        {
                            continue;
                        }

                        if (context.m_axis != null)
                        {
                            context.m_axis.prepareDateTimesAsAutoIfRequired(m_viewXY);
                        }

                        // Nib visibility is read once here. It is only used if this call draws
                        // axes.
                        bool bDrawScaleNibs = context.m_axis.areScaleNibsVisible(m_viewXY);
                        labels.m_strTimeFormat = context.m_axis.m_strLabelsTimeFormat;
                        strNumFormatFound = context.m_axis.m_strLabelsNumberFormat;
                        iMajorTickLength = 0;
                        iMinorTickLength = 0;
                        labels.m_font = context.m_axis.m_defaultFontOrActual;
                        double minimum = context.m_axis.m_dMinimum;
                        double maximum = context.m_axis.m_dMaximum;
                        context.m_labelFill = context.m_axis.m_labelFill;
                        context.m_labelPosition = new Point();
                        int axisPositionWidth;
                        // With auto placement off, the position is the left margin plus a
                        // percentage of the width between the margins, plus a pixel offset. For
                        // example, margin left 50, margin right 30, area width 800 and 25% give 50
                        // + round(0.25 × 720) = 230.
                        if (autoPlacement == YAxisAutoPlacement.Off)
                        {
                            axisPositionWidth = m_viewXY.m_iMarginLeft + MathRoutines.RoundToInt((context.m_axis.m_dPositionInPercents / 100.0) * (m_iYAxesAreaWidth - m_viewXY.m_iMarginRight - m_viewXY.m_iMarginLeft)) + context.m_axis.m_iPositionOffset;
                        }
                        else
                        {
                            // With auto placement on, the precomputed x position for render slot i
                            // is used, truncated to an integer.
                            axisPositionWidth = (int)m_yAxisAutoPositionsX[i];
                        }

                        //if axis alignment is center, move it to the axis middle
                        if (context.m_axis.m_enumAlignment == AlignmentHorizontal.Left)
                        {
                            // After this shift, axisPositionWidth is the left edge of the axis
                            // line. With position 230 and thickness 3, a left-aligned axis starts
                            // at 227. A center-aligned axis starts at 230 − 3/2 = 229, because the
                            // division is an integer division. A right-aligned axis keeps 230.
                            axisPositionWidth -= (int)context.m_axis.m_dAxisThickness;
                        }
                        else if (context.m_axis.m_enumAlignment == AlignmentHorizontal.Center)
                        {
                            axisPositionWidth -= (int)context.m_axis.m_dAxisThickness / 2;
                        }

                        // Custom ticks are re-sorted only when the axis has flagged that its
                        // content needs checking, and before any division locations are computed
                        // from them.
                        if (context.m_axis.m_bCustomTicksEnabled && context.m_axis.m_customTicksNeedResortContentCheckFlag)
                        {
                            context.m_axis.renderAxisPrepareCustomTicks();
                        }

                        double[] divisionPointsArray = null;
                        if (context.m_axis.m_bCustomTicksEnabled)
                        {
                            // With custom ticks enabled, the division values come from this call.
                            // It also fills the auto-division flags, divPoints, the per-tick
                            // widths and the custom tick length by reference. The later
                            // automatic-division branch is not taken for these axes unless
                            // m_divPoints is null.
                            divisionPointsArray = context.m_axis.renderAxisCalculateDivisionPointLocationsYAxis(ref needAutoDivisions, ref divPoints, ref divPointWidths, drawGrids, flags.m_bDrawAxes, ref customTickLength);
                        }

                        //labels and tick marks
                        if (context.m_axis.m_majorTickStyle != null)
                        {
                            // Custom ticks take their major tick length from the longest custom
                            // tick reported by the previous call; otherwise the tick style's line
                            // length is used. A hidden style forces the length to 0.
                            if (context.m_axis.m_bCustomTicksEnabled)
                            {
                                iMajorTickLength = (int)customTickLength;
                            }
                            else
                            {
                                iMajorTickLength = context.m_axis.m_majorTickStyle.m_iLineLength;
                            }

                            if (!context.m_axis.m_majorTickStyle.m_bVisible)
                            {
                                iMajorTickLength = 0;
                            }

                            if (context.m_axis.m_majorTickStyle.m_enumAlignment == Alignment.Near)
                            {
                                // Near alignment puts the tick to the left of the axis, ending at
                                // the axis's right edge, with the label further left. With axis
                                // edge 227, thickness 3, length 6 and gap 4: tick start 224, tick
                                // end 230, label x 220. The bounds then start at 220 minus the
                                // label area width.
                                iMajorTickStart = axisPositionWidth - iMajorTickLength + (int)context.m_axis.m_dAxisThickness;
                                labels.m_iLabelX = iMajorTickStart - (int)context.m_axis.m_dLabelTickGap;
                                iMajorTickEnd = iMajorTickStart + iMajorTickLength;
                                context.m_axis.m_axisBoundsRectFloats.X = labels.m_iLabelX;
                                if (context.m_axis.m_bLabelsVisible)
                                {
                                    context.m_axis.m_axisBoundsRectFloats.X -= context.m_axis.m_fLabelAreaWidth;
                                }
                            }
                            else if (context.m_axis.m_majorTickStyle.m_enumAlignment == Alignment.Far)
                            {
                                // Far alignment puts the tick to the right of the axis. With edge
                                // 227, length 6 and gap 4: tick 227 to 233 and label x 237. The
                                // bounds start at the tick itself.
                                iMajorTickStart = axisPositionWidth;
                                iMajorTickEnd = axisPositionWidth + iMajorTickLength;
                                labels.m_iLabelX = iMajorTickEnd + (int)context.m_axis.m_dLabelTickGap;
                                context.m_axis.m_axisBoundsRectFloats.X = iMajorTickStart;
                            }
                            else
                            {
                                // Center alignment centres the tick on the axis line and places
                                // the label at the axis edge. With edge 227, length 6 and
                                // thickness 3: start 227 − 3 + 1 = 225, end 231.
                                iMajorTickStart = axisPositionWidth - iMajorTickLength / 2 + (int)(context.m_axis.m_dAxisThickness / 2);
                                iMajorTickEnd = iMajorTickStart + iMajorTickLength;
                                labels.m_iLabelX = axisPositionWidth;
                                context.m_axis.m_axisBoundsRectFloats.X = iMajorTickStart;
                            }
                        }
                        else
                        {
                            // Without a major tick style the length is still 0 from the reset
                            // above, so the tick collapses onto the axis edge. The bounds extend
                            // left by the gap and label area when labels are visible.
                            iMajorTickStart = axisPositionWidth;
                            iMajorTickEnd = iMajorTickStart + iMajorTickLength;
                            labels.m_iLabelX = axisPositionWidth;
                            context.m_axis.m_axisBoundsRectFloats.X = iMajorTickStart;
                            if (context.m_axis.m_bLabelsVisible)
                            {
                                context.m_axis.m_axisBoundsRectFloats.X -= (float)(context.m_axis.m_dLabelTickGap + context.m_axis.m_fLabelAreaWidth);
                            }
                        }

                        if (context.m_axis.m_bLabelsVisible)
                        {
                            // The bounds width covers the tick, gap and label area, but is never
                            // less than the axis thickness. For example, max(6 + 4 + 40, 3) = 50,
                            // and with labels hidden max(6, 3) = 6.
                            context.m_axis.m_axisBoundsRectFloats.Width = (float)Math.Max(iMajorTickLength + context.m_axis.m_dLabelTickGap + context.m_axis.m_fLabelAreaWidth, context.m_axis.m_dAxisThickness);
                        }
                        else
                        {
                            context.m_axis.m_axisBoundsRectFloats.Width = (float)Math.Max(iMajorTickLength, context.m_axis.m_dAxisThickness);
                        }

                        context.m_labelPosition.X = labels.m_iLabelX;
                        if (context.m_axis.m_minorTickStyle != null)
                        {
                            // Minor tick extents follow the same three alignment rules as the
                            // major ticks, but they have no label offset.
                            iMinorTickLength = context.m_axis.m_minorTickStyle.m_iLineLength;
                            if (context.m_axis.m_minorTickStyle.m_enumAlignment == Alignment.Near)
                            {
                                iMinorTickStart = axisPositionWidth - iMinorTickLength + (int)context.m_axis.m_dAxisThickness;
                                iMinorTickEnd = iMinorTickStart + iMinorTickLength;
                            }
                            else if (context.m_axis.m_minorTickStyle.m_enumAlignment == Alignment.Far)
                            {
                                iMinorTickStart = axisPositionWidth;
                                iMinorTickEnd = iMinorTickStart + iMinorTickLength;
                            }
                            else
                            {
                                iMinorTickStart = axisPositionWidth - iMinorTickLength / 2 + (int)(context.m_axis.m_dAxisThickness / 2);
                                iMinorTickEnd = iMinorTickStart + iMinorTickLength;
                            }
                        }

                        bool bLogarithmic = context.m_axis.m_scaleType == ScaleType.Logarithmic;
                        float fGraphSegmentTop = 0;
                        float fGraphSegmentHeight = 0;
                        // The axis reports the vertical segment it occupies. A segment less than
                        // one pixel high is skipped entirely, so no labels, grids or line are
                        // drawn for it.
                        context.m_axis.GetGraphSegmentTopAndHeight(out fGraphSegmentTop, out fGraphSegmentHeight);
                        if (fGraphSegmentHeight < 1)
                        {
                            continue;//nothing to draw
                        }

                        // A negative label area width or maximum label width means the axis has
                        // not measured its labels yet. The widest label is measured, and that
                        // width becomes the label area width if the area width was unset.
                        if (context.m_axis.m_fLabelAreaWidth < 0 || context.m_axis.m_iLabelMaxWidth < 0)
                        {
                            context.m_axis.m_iLabelMaxWidth = context.m_axis.FindLabelMaximumWidth(true);
                        }

                        if (context.m_axis.m_fLabelAreaWidth < 0)
                        {
                            context.m_axis.m_fLabelAreaWidth = context.m_axis.m_iLabelMaxWidth;
                        }

                        //use automatic division points
                        if (context.m_axis.m_divPoints == null)
                        {
                            divisionPointsArray = context.m_axis.renderAxisCalculateDivisionpoints(fGraphSegmentHeight, ref strNumFormatFound, ref labels.m_strTimeFormat, ref strTimeFormat, m_fMeasureString);
                        }
                        else if (!context.m_axis.m_bCustomTicksEnabled)
                        {
                            divisionPointsArray = context.m_axis.m_divPoints;
                            labels.m_strTimeFormat = context.m_axis.m_cachedLabelsTimeFormat;
                            strNumFormatFound = context.m_axis.m_cachedNumberFormat;
                            strTimeFormat = context.m_axis.m_cachedTimeFormat;
                        }

                        // The drawn division values and the formats actually used are recorded on
                        // the axis, so later code can rely on what this frame drew.
                        context.m_axis.lastDrawnValsInAxisUnits = divisionPointsArray;
                        context.m_axis.tmpTimeFormatAfterRender = labels.m_strTimeFormat;
                        context.m_axis.tmpNumberFormatAfterRender = strNumFormatFound;

                        int dvCount = 0;
                        if (divisionPointsArray != null)
                        {
                            dvCount = divisionPointsArray.Length;
                        }

                        // Each division gets two points, the tick's start and end, so the array
                        // holds dvCount × 2 points and try1 advances by two per division.
                        PointFloat[] ticksAxis = new PointFloat[dvCount * 2];
                        int try1 = 0;
                        context.m_labelRect = Rectangle.Empty;
                        context.m_axis.m_axisBoundsRectFloats.Y = fGraphSegmentTop;
                        context.m_axis.m_axisBoundsRectFloats.Height = fGraphSegmentHeight;

                        double valueOfTickInDivisionArray;
                        // With custom ticks and division reduction off, every custom tick label is
                        // shown and no spacing check applies.
                        bool customTicksShouldBeShownAll = context.m_axis.m_bCustomTicksEnabled && !context.m_axis.m_bDivisionReduction;

                        int iLabelExtent = 0;
                        context.m_iMinLabelDistance = 0;
                        // The filter step decides how many divisions lie between regular labels.
                        // The call also sets the minimum label distance that custom tick spacing
                        // uses below.
                        int divFilterIncAmountAxisLabels = getNowAppliedDivisionFilter(context.m_axis, context.m_axis.m_dMinimum, context.m_axis.m_dMaximum, strNumFormatFound, labels.m_strTimeFormat, divisionPointsArray, dvCount, context.m_labelFill, m_fMeasureString, fGraphSegmentHeight, ref iLabelExtent, ref context.m_iMinLabelDistance);
                        // int.MaxValue marks that no custom tick label has been placed yet, so the
                        // first one is always accepted.
                        int lastLabelPositionDrawn = int.MaxValue;
                        int maxLabelTextLen = -1;
                        int labelCount = 0;
                        for (int j = 0; j < dvCount; j++)
                        {
                            valueOfTickInDivisionArray = divisionPointsArray[j];
                            compute_tick_or_divider_points(iMajorTickStart, iMajorTickEnd, divPoints, context.m_axis, fGraphSegmentTop, fGraphSegmentHeight, ticksAxis, try1, valueOfTickInDivisionArray, j);
                            //labels
                            if (flags.m_bDrawAxes && context.m_axis.m_bLabelsVisible && (context.m_axis.m_dMinimum <= valueOfTickInDivisionArray && valueOfTickInDivisionArray <= context.m_axis.m_dMaximum))
                            {
                                labelCount++;
                                // Custom text for the value takes precedence; if it is null or
                                // empty, the value is formatted with this axis's formats.
                                labels.m_strText = context.m_axis.getCustomAxisTickTextLabel(valueOfTickInDivisionArray);
                                if (string.IsNullOrEmpty(labels.m_strText))
                                {
                                    labels.m_strText = context.m_axis.FormatAxisValue(valueOfTickInDivisionArray, labels.m_strTimeFormat, strNumFormatFound, true);
                                }

                                // The label's Y is taken from ticksAxis[try1], the first of the
                                // two points for this division, rounded to whole pixels.
                                context.m_labelPosition.Y = MathRoutines.RoundToInt(ticksAxis[try1].Y);

                                //if axis value valued label exists
                                //and ticks cover all value range or is same position or check that there is space for label
                                bool legalLabelLocation = false;
                                if (!String.IsNullOrEmpty(labels.m_strText))
                                {
                                    if (context.m_axis.m_bCustomTicksEnabled)
                                    {
                                        if (customTicksShouldBeShownAll || lastLabelPositionDrawn == int.MaxValue)
                                        {
                                            legalLabelLocation = true;
                                        }
                                        else if (context.m_axis.m_bReversed)
                                        {
                                            // On a reversed axis, successive labels move down the
                                            // screen, so a label must lie more than the minimum
                                            // distance below the last accepted one.
                                            if (lastLabelPositionDrawn < (context.m_labelPosition.Y - context.m_iMinLabelDistance))
                                            {
                                                legalLabelLocation = true;
                                            }
                                            else
                                            {
                                                legalLabelLocation = false;
                                            }
                                        }
                                        else if (context.m_labelPosition.Y + context.m_iMinLabelDistance < lastLabelPositionDrawn)
                                        {
                                            legalLabelLocation = true;
                                        }
                                        else
                                        {
                                            legalLabelLocation = false;
                                        }

                                        if (legalLabelLocation)
                                        {
                                            lastLabelPositionDrawn = (int)context.m_labelPosition.Y;
                                        }
                                    }
                                    else if (customTicksShouldBeShownAll || j % divFilterIncAmountAxisLabels == 0 || j == dvCount - 1 && divFilterIncAmountAxisLabels == 1)
                                    {
                                        legalLabelLocation = true;
                                    }

                                    if (legalLabelLocation)
                                    {
                                        Alignment labelAlignment = Alignment.Center;
                                        if (context.m_axis.m_majorTickStyle != null)
                                        {
                                            labelAlignment = context.m_axis.m_majorTickStyle.m_enumAlignment;
                                        }

                                        if (maxLabelTextLen < labels.m_strText.Length)
                                        {
                                            maxLabelTextLen = labels.m_strText.Length;
                                        }

                                        // The label's horizontal anchor follows the major tick
                                        // alignment, and its vertical anchor is Far. The item also
                                        // updates the context's label rectangle by reference.
                                        labels.m_items.Add(new BatchTextDrawItem(context.m_labelPosition, null, labels.m_strText, context.m_labelPosition, context.m_labelFill, labels.m_font, labelAlignment, Alignment.Far, context.m_axis.m_dLabelsAngle, ref context.m_labelRect));
                                    }
                                }
                            }

                            try1 += 2;
                        }

                        //draw the first and last labels
                        bool axisEnableEndPointLabel = (context.m_axis.m_iEndPointMajorTickThreshold > -1 ? labelCount < context.m_axis.m_iEndPointMajorTickThreshold : true);

                        if (flags.m_bDrawAxes && context.m_axis.m_bLabelsVisible && context.m_axis.m_bEndPointLabelsVisible && axisEnableEndPointLabel)
                        {
                            // The minimum gets its own label when no tick label was placed or the
                            // range starts below the first division. A nonzero labelCount implies
                            // the division array exists and is non-empty, so indexing it is
                            // reached only then.
                            if (labelCount == 0 || minimum < divisionPointsArray[0])
                            {
                                // The first batch item, or null with index −1 when the batch is
                                // empty, is passed along so the end-point label can be compared
                                // against the nearest existing label.
                                int idxFirst = labels.m_items.Count > 0 ? 0 : -1;
                                BatchTextDrawItem itemFirst = idxFirst >= 0 ? labels.m_items[idxFirst] : null;
                                context.renderAxisDrawEndPointLabel(minimum, itemFirst, idxFirst, context.compareFirstLabelValue, ref flags, ref labels);
                            }

                            if (labelCount == 0 || maximum > divisionPointsArray[divisionPointsArray.Length - 1])
                            {
                                // The maximum is handled the same way against the last item in the
                                // batch. Because the batch is shared, that item may belong to an
                                // earlier axis.
                                int idxLast = labels.m_items.Count - 1;
                                BatchTextDrawItem itemLast = idxLast >= 0 ? labels.m_items[idxLast] : null;
                                context.renderAxisDrawEndPointLabel(maximum, itemLast, idxLast, context.compareLastLabelValue, ref flags, ref labels);
                            }
                        }

                        //minor division points
                        context.m_axis.m_decadeDivPointPlacements = null;
                        // Minor placements are reset each call, so an axis that no longer shows
                        // minor ticks or grid does not reuse last frame's positions. The
                        // logarithmic minor values are returned separately for the end-point
                        // labels below.
                        double[] logarithmAxisMinorDivPoints = null;
                        if (context.m_axis.m_minorGrid != null && context.m_axis.m_minorGrid.m_bVisible || context.m_axis.m_minorTickStyle != null && context.m_axis.m_minorTickStyle.m_bVisible)
                        {
                            if (!context.m_axis.m_bCustomTicksEnabled)
                            {
                                // Minor divisions are computed only when a minor grid or visible
                                // minor ticks need them and custom ticks are off. Linear and
                                // logarithmic scales use different routines, but both clip to the
                                // segment's top and bottom.
                                if (!bLogarithmic)
                                {
                                    context.m_axis.m_decadeDivPointPlacements = calculateLinearAxisMinorDivisionPoints(divisionPointsArray, context.m_axis, context.m_axis.m_dMinimum, context.m_axis.m_dMaximum, 1, 1, iMinorTickStart, iMinorTickEnd, fGraphSegmentTop, fGraphSegmentTop + fGraphSegmentHeight);
                                }
                                else
                                {
                                    context.m_axis.m_decadeDivPointPlacements = calculateLogarithmicAxisMinorDivisionPoints(ticksAxis, divisionPointsArray, false, context.m_axis.m_iMinorDivCount, iMinorTickStart, iMinorTickEnd, fGraphSegmentTop, fGraphSegmentTop + fGraphSegmentHeight, context.m_axis.m_bReversed, context.m_axis.m_dLogBase, context.m_axis, out logarithmAxisMinorDivPoints);
                                }
                            }
                        }

                        //for logarithmic xy axis, draw first and last points as labels
                        if (flags.m_bDrawAxes && bLogarithmic && context.m_axis.m_decadeDivPointPlacements != null && context.m_axis.m_decadeDivPointPlacements.Length != 0 && labels.m_items.Count <= context.m_axis.m_iEndPointMajorTickThreshold && context.m_axis.m_bEndPointLabelsVisible)
                        {
                            // On logarithmic axes with few enough labels, the range ends are
                            // labelled from the minor placements as well, using the same alignment
                            // choice as regular tick labels.
                            Alignment labelAlignment = Alignment.Center;
                            if (context.m_axis.m_majorTickStyle != null)
                            {
                                labelAlignment = context.m_axis.m_majorTickStyle.m_enumAlignment;
                            }

                            // The label Y comes from the middle minor placement; for 8 placements
                            // this is index 8 / 2 = 4. The same constant is passed to the routine
                            // that adds the first and last value labels.
                            const int idx1 = 2;

                            //draw axis value valued label, start and end
                            context.m_labelPosition.Y = context.m_axis.m_decadeDivPointPlacements[context.m_axis.m_decadeDivPointPlacements.Length / idx1].Y;

                            renderAxisDrawBothFirstAndLastAxisValues(labels.m_strTimeFormat, context.m_labelPosition, context.m_labelFill, labels.m_font, context.m_labelRect, idx1, ticksAxis, context.m_axis.m_decadeDivPointPlacements, logarithmAxisMinorDivPoints, labels.m_items, context.m_axis, context.m_axis.m_title, labelAlignment, Alignment.Far);
                        }

                        // pCount is twice the number of divisions, so "2 < pCount" below means at
                        // least two divisions exist.
                        int pCount = ticksAxis.Length;

                        //grid strips
                        float topStrip = 0;
                        // The segment is queried again so that topStrip holds its top for strip
                        // and grid placement; fGraphSegmentHeight is refreshed at the same time.
                        context.m_axis.GetGraphSegmentTopAndHeight(out topStrip, out fGraphSegmentHeight);

                        // Grid content is clipped to the graph width between the margins and the
                        // segment height, further intersected with the solved plotting area.
                        Rectangle gridBoundaries = new Rectangle((float)m_iGraphMarginLeft, topStrip, (float)(m_iYAxesAreaWidth - m_iGraphMarginLeft - m_iGraphMarginRight), fGraphSegmentHeight);
                        gridBoundaries.Intersect(m_viewXY.m_solvedTotalPlottingArea);
                        if (drawGrids)
                        {
                            //grid strips drawn only once if/when not segmented or stacked
                            if ((gridStrips == XYAxisGridStrips.Both || gridStrips == XYAxisGridStrips.Y)
                                && (yAxesLayout == YAxesLayout.Stacked || yAxesLayout == YAxesLayout.Segmented || i == yXAxisIndex))
                            {
                                //custom tick grid strips
                                if (context.m_axis.m_bCustomTicksEnabled)
                                {
                                    //create grip strips in value axis based on custom ticks
                                    List<CustomAxisTick> ctList = context.m_axis.m_customTicksSceneOrder;
                                    // Custom tick strips need at least two ticks. Ticks are paired
                                    // in scene order (0–1, 2–3, …), because k advances twice per
                                    // iteration. With five ticks, the last tick has no partner and
                                    // gets no strip.
                                    int ctCount = ctList.Count;
                                    if (ctCount > 1)
                                    {
                                        for (int k = 0; k < ctCount; k++)
                                        {
                                            CustomAxisTick tmp1 = ctList[k];
                                            float v1 = MathRoutines.RoundToInt(context.m_axis.renderAxisCalculateSceneHeightFromValue(tmp1.m_dValue, topStrip, fGraphSegmentHeight));
                                            k++;
                                            if (k < ctCount)
                                            {
                                                CustomAxisTick tmp2 = ctList[k];
                                                float v2 = MathRoutines.RoundToInt(context.m_axis.renderAxisCalculateSceneHeightFromValue(tmp2.m_dValue, topStrip, fGraphSegmentHeight));
                                                float vl1 = 0;
                                                float vl2 = 0;
                                                bool valid = false;
                                                // A pair becomes a strip only if at least one of its
                                                // ticks is among the drawn divisions. A missing
                                                // upper tick is replaced by the axis maximum and a
                                                // missing lower tick by the axis minimum; if neither
                                                // tick was drawn, the pair is skipped.
                                                if (ExtensionsClass.containsValue(divisionPointsArray, tmp1.m_dValue) && ExtensionsClass.containsValue(divisionPointsArray, tmp2.m_dValue))
                                                {
                                                    vl1 = v1;
                                                    vl2 = v2;
                                                    valid = true;
                                                }
                                                else if (ExtensionsClass.containsValue(divisionPointsArray, tmp1.m_dValue) && !ExtensionsClass.containsValue(divisionPointsArray, tmp2.m_dValue))
                                                {
                                                    vl1 = v1;
                                                    vl2 = MathRoutines.RoundToInt(context.m_axis.renderAxisCalculateSceneHeightFromValue(context.m_axis.m_dMaximum, topStrip, fGraphSegmentHeight));
                                                    valid = true;
                                                }
                                                else if (!ExtensionsClass.containsValue(divisionPointsArray, tmp1.m_dValue) && ExtensionsClass.containsValue(divisionPointsArray, tmp2.m_dValue))
                                                {
                                                    vl1 = MathRoutines.RoundToInt(context.m_axis.renderAxisCalculateSceneHeightFromValue(context.m_axis.m_dMinimum, topStrip, fGraphSegmentHeight));
                                                    vl2 = v2;
                                                    valid = true;
                                                }

                                                if (valid)
                                                {
                                                    Rectangle r;
                                                    r = default;
                                                    // Strips span the full graph width between the
                                                    // margins. Height and top come from the absolute
                                                    // difference and the smaller Y, so reversed axes
                                                    // work as well.
                                                    r.X = (float)m_iGraphMarginLeft;
                                                    r.Width = (float)(m_iYAxesAreaWidth - m_iGraphMarginRight - m_iGraphMarginLeft);
                                                    r.Height = Math.Abs(vl1 - vl2);
                                                    r.Y = Math.Min(vl1, vl2);
                                                    m_clippedSegments.Add(r);
                                                }
                                            }
                                        }
                                    }
                                }
                                //equal step grid strips
                                else if (2 < pCount)
                                {
                                    //choose the beginning so that there will be no intersection between ormal and shaded grid strips
                                    int startIndex = 0;
                                    int count = divisionPointsArray.Length;
                                    // When the last-drawn value is invalid or exactly zero, it is
                                    // seeded from the next division value, stepping through the
                                    // array until a usable value is found or the array runs out.
                                    while ((ChartTools.isInvalidValue(context.m_axis.m_lasterDrawYValue) || context.m_axis.m_lasterDrawYValue == 0.0d) && startIndex < count)
                                    {
                                        context.m_axis.m_lasterDrawYValue = divisionPointsArray[startIndex++];
                                    }

                                    // Strips cover every other interval, so their period in value
                                    // units is twice the division step; for a step of 10,
                                    // valueDifference is 20.
                                    double valueDifference = ((divisionPointsArray[1] - divisionPointsArray[0]) * 2);

                                    int startOffset = 0;
                                    // If the first division's phase within the strip period
                                    // differs from the remembered value's phase by more than an
                                    // eighth of the period, the strips start one division later.
                                    // Example: period 20, first division 30 (remainder 10),
                                    // remembered 40 (remainder 0): |10 − 0| = 10 > 2.5, so the
                                    // offset becomes 2. This keeps the same value bands shaded
                                    // from frame to frame.
                                    if (valueDifference / 8.0 < Math.Abs(Math.Abs(divisionPointsArray[0] % valueDifference) - Math.Abs(context.m_axis.m_lasterDrawYValue % valueDifference)))
                                    {
                                        context.m_axis.m_lasterDrawYValue = divisionPointsArray[1];
                                        startOffset = 2;//beginning offset
                                    }
                                    else
                                    {
                                        context.m_axis.m_lasterDrawYValue = divisionPointsArray[0];
                                    }

                                    //create grip strips in value axis
                                    Rectangle tmp1;
                                    tmp1 = default;
                                    tmp1.X = (float)m_iGraphMarginLeft;
                                    tmp1.Y = (float)m_iGraphMarginTop;
                                    tmp1.Width = (float)(m_iYAxesAreaWidth - m_iGraphMarginRight - m_iGraphMarginLeft);
                                    int yofs = startOffset;
                                    // The equal-step branch clears the list before filling it, so
                                    // only this axis's strips are drawn here.
                                    m_clippedSegments.Clear();
                                    int cnt1 = ticksAxis.Length;
                                    tmp1.Y = ticksAxis[2].Y;
                                    // The strip height is the pixel distance between the first two
                                    // ticks. The direction is −1 on a normal axis, where the next
                                    // tick is higher up the screen (smaller Y), and +1 on a
                                    // reversed axis.
                                    float stripHeighFloat = Math.Abs(ticksAxis[0].Y - ticksAxis[2].Y);
                                    float stripStartDirection = context.m_axis.m_bReversed ? 1.0f : -1.0f;//based on y axis
                                    // yofs advances by four points, which is two divisions, so one
                                    // interval is shaded and the next skipped. The loop stops once
                                    // the strip leaves the segment or runs more than one division
                                    // past the tick array.
                                    for (; topStrip <= tmp1.Y + tmp1.Height && (fGraphSegmentHeight + topStrip >= tmp1.Y && yofs <= cnt1 + 2); yofs += 4)
                                    {
                                        float nextHeight = 0;
                                        float beginHeight = 0;

                                        // A strip starts at the tick at yofs. Past the last tick,
                                        // the start is extrapolated two strip heights beyond the
                                        // previous strip in the tick direction.
                                        beginHeight = yofs < cnt1 ? ticksAxis[yofs].Y : tmp1.Y + (stripStartDirection > 0 ? tmp1.Height : 0) + 2.0f * stripHeighFloat * stripStartDirection;

                                        // A strip ends at the previous tick. For the first
                                        // division or beyond the array, the end is extrapolated
                                        // one strip height back from the start.
                                        nextHeight = yofs <= 2 || yofs > cnt1 ? beginHeight - stripHeighFloat * stripStartDirection : ticksAxis[yofs - 2].Y;

                                        tmp1.Height = Math.Abs(nextHeight - beginHeight);
                                        tmp1.Y = Math.Min(beginHeight, nextHeight);

                                        m_clippedSegments.Add(tmp1);
                                    }
                                }

                                //draw tick strip if it's visible
                                if (0 < m_clippedSegments.Count)
                                {
                                    // Strips are drawn clipped to the grid boundaries, and the
                                    // previous clip rectangle is restored afterwards. The
                                    // temporary draw data is disposed immediately because it is
                                    // rebuilt on each call.
                                    Rectangle rect = m_rd.GetClipRect();
                                    m_rd.SetClipRect(gridBoundaries);
                                    DrawData dd = m_rd.MakeRectListDrawData(m_clippedSegments.ToArray(),
                                                context.m_axis.m_gridStripFill,
                                                context.m_axis.m_gridStripFill,
                                                Direction.Norm, 0, context.m_axis.m_gridStripFill);
                                    m_rd.DrawWithDrawData(dd);
                                    DrawData.Dispose(dd);
                                    m_rd.SetClipRect(rect);
                                }
                            }
                        }

                        // Major tick points are clipped to the segment once, and the result is
                        // used for both the major grid lines and the major tick marks.
                        PointFloat[] divisionPointLocationsClippedResult = clipPointsToRange(ticksAxis, fGraphSegmentTop, fGraphSegmentTop + fGraphSegmentHeight);
                        //draw minor and major grids
                        if (drawGrids)
                        {
                            Rectangle rect = m_rd.GetClipRect();
                            m_rd.SetClipRect(gridBoundaries);
                            //minor grid first so that it will be under major grid
                            if (context.m_axis.m_minorGrid != null && context.m_axis.m_minorGrid.m_bVisible && !context.m_axis.m_bCustomTicksEnabled)
                            {
                                // Minor grid draw data is built only while the cached field is
                                // null and is reused as is on later calls. Any change to its
                                // geometry or color has to clear that field to take effect.
                                if (context.m_axis.m_minorgrdDrawData == null)
                                {
                                    m_rd.MakeLineDrawData(ref context.m_axis.m_minorgrdDrawData, getVisibleGridLinePoints(context.m_axis.m_decadeDivPointPlacements, false, context.m_axis.m_minorGrid), true, 1.0f, LinePattern.Solid, 1, LineAntialias.Default, context.m_axis.m_minorGrid.m_color.ToArgb(), LineJointMitering.Default, true, false);
                                }

                                m_rd.DrawWithDrawData(context.m_axis.m_minorgrdDrawData);
                            }

                            if (context.m_axis.m_majorGrid != null && context.m_axis.m_majorGrid.m_bVisible)
                            {
                                if (context.m_axis.m_majorgrdDrawData == null)
                                {
                                    if (context.m_axis.m_bCustomTicksEnabled)
                                    {
                                        // With custom ticks, each grid line gets its own width
                                        // from the axis, and those widths are passed along with
                                        // the visible grid points. Like the minor grid, the result
                                        // is cached until the field is cleared.
                                        int[] customDivisionWidths = context.m_axis.prepareCustomTickGridDivWidthsNeededToDrawAxisGridStripsAndTicks(divisionPointLocationsClippedResult, divPointWidths, needAutoDivisions, m_viewXY, m_iYAxesAreaHeight, m_iYAxesAreaWidth, context.m_axis.m_majorGrid);
                                        m_rd.MakeLineDrawData(
                                            getVisibleGridLinePoints(divisionPointLocationsClippedResult, false, context.m_axis.m_majorGrid), true, 1.0f,
                                            LinePattern.Solid, 1, LineAntialias.Default,
                                            0, LineJointMitering.Default, true, false, customDivisionWidths, ref context.m_axis.m_majorgrdDrawData
                                        );
                                    }
                                    else
                                    {
                                        m_rd.MakeLineDrawData(
                                            ref context.m_axis.m_majorgrdDrawData,
                                            getVisibleGridLinePoints(divisionPointLocationsClippedResult, false, context.m_axis.m_majorGrid), true, 1.0f, LinePattern.Solid, 1, LineAntialias.Default,
                                            context.m_axis.m_majorGrid.m_color.ToArgb(), LineJointMitering.Default, true, false
                                        );
                                    }
                                }

                                m_rd.DrawWithDrawData(context.m_axis.m_majorgrdDrawData);
                            }

                            m_rd.SetClipRect(rect);
                        }

                        //axis itself
                        if (flags.m_bDrawAxes)
                        {
                            // Xpos undoes the alignment shift made earlier, so it is the
                            // configured axis position again. With position 230, thickness 3 and a
                            // left-aligned axis: line x 227, Xpos 230, and with a nib width of 10
                            // the nib x is 220, flush with the line's right edge.
                            int Xpos = axisPositionWidth;

                            Rectangle tmp1;
                            tmp1 = default;
                            float as1 = 0f;
                            if (context.m_axis.m_enumAlignment == AlignmentHorizontal.Left)
                            {
                                Xpos += (int)context.m_axis.m_dAxisThickness;
                                tmp1.X = Xpos - (int)context.m_axis.m_dAxisThickness;
                                as1 = (float)(Xpos - context.m_axis.m_scaleNib.m_size.m_dWidth);
                            }
                            else if (context.m_axis.m_enumAlignment == AlignmentHorizontal.Center)
                            {
                                Xpos += (int)context.m_axis.m_dAxisThickness / 2;
                                tmp1.X = Xpos - (float)context.m_axis.m_dAxisThickness / 2f;
                                as1 = Xpos - (float)(context.m_axis.m_scaleNib.m_size.m_dWidth / 2.0);
                            }
                            else if (context.m_axis.m_enumAlignment == AlignmentHorizontal.Right)
                            {
                                tmp1.X = Xpos;
                                as1 = Xpos;
                            }

                            // The axis line rectangle spans the segment height and is stored on
                            // the axis for later use.
                            tmp1.Width = (float)context.m_axis.m_dAxisThickness;
                            tmp1.Y = fGraphSegmentTop;
                            tmp1.Height = fGraphSegmentHeight;
                            context.m_axis.m_axisLineRect = tmp1;

                            // The palette ramp is used only when this axis uses a palette with at
                            // least one step. The flag from the pre-pass is overwritten here for
                            // each axis.
                            int valuePaletteSize = 0;
                            if (context.m_axis.m_valueRangePalette != null && context.m_axis.m_valueRangePalette.m_palette != null && context.m_axis.m_valueRangePalette.m_palette.m_listSteps != null)
                            {
                                valuePaletteSize = context.m_axis.m_valueRangePalette.m_palette.m_listSteps.Count;
                            }

                            palettedAxesFound = context.m_axis.m_bUsePalette && valuePaletteSize > 0;
                            if (palettedAxesFound)
                            {
                                // The effect is loaded with the largest interpolated step count
                                // over all axes. If it cannot be loaded, the rest of this axis
                                // (ticks, nibs, titles and mini scale) is skipped for this call.
                                m_rd.CurrentEffectSet(m_rd.LoadEffect(EffectFlags.ValuePaletteRamp, new int[] { maxLabelLength }));
                                if (!m_rd.CurrentEffectLoaded())
                                {
                                    continue;
                                }

                                m_rd.CurrentEffectSetTechnique(Arction.WinForms.Charting.Fonts.ScaleTransformFonts.ValuePaletteRampTechnique);
                                applyAxisInfoToShader(context.m_axis, context.m_axis.m_valueRangePalette.m_palette);
                                m_rd.CurrentEffectBegin();
                                m_rd.CurrentEffectBeginPass(0);
                            }
                            // The axis line and any highlight inset are drawn inside the effect
                            // pass when a palette is active; the pass is ended straight after.
                            m_rd.DrawRect(tmp1, context.m_axis.m_axisColor);
                            // A highlighted axis gets a second rectangle inset by one pixel, mixed
                            // toward white for simple highlight or toward the blink color for
                            // blink highlight. Blink also advances the shared blink counter.
                            if (context.m_axis.IsHighlighted())
                            {
                                if (context.m_axis.m_mouseHighlight == Highlight.Simple)
                                {
                                    m_rd.DrawRect(
                                            new Rectangle(tmp1.X + 1, tmp1.Y + 1, tmp1.Width - 2, tmp1.Height - 2),
                                            context.m_axis.m_axisColor.CalculateGradient(Color.White, 50));
                                }
                                else if (context.m_axis.m_mouseHighlight == Highlight.Blink)
                                {
                                    m_mouseBlinkCounter++;
                                    m_rd.DrawRect(
                                        new Rectangle(tmp1.X + 1, tmp1.Y + 1, tmp1.Width - 2, tmp1.Height - 2),
                                        context.m_axis.m_axisColor.CalculateGradient(m_blinkColor, 50));
                                }
                            }
                            if (palettedAxesFound)
                            {
                                m_rd.CurrentEffectEndPass();
                                m_rd.CurrentEffectEnd();
                            }

                            if (context.m_axis.m_minorTickStyle != null && context.m_axis.m_decadeDivPointPlacements != null && context.m_axis.m_decadeDivPointPlacements.Length != 0 && context.m_axis.m_minorTickStyle.m_bVisible && !context.m_axis.m_bCustomTicksEnabled)
                            {
                                // Minor tick draw data is cached the same way as the minor grid,
                                // built from placements clipped to the segment. Minor ticks are
                                // skipped for custom tick axes.
                                if (context.m_axis.m_minorTicksDrawData == null)
                                {
                                    PointFloat[] pf = clipPointsToRange(context.m_axis.m_decadeDivPointPlacements, fGraphSegmentTop, fGraphSegmentTop + fGraphSegmentHeight);
                                    m_rd.MakeLineDrawData(ref context.m_axis.m_minorTicksDrawData, pf, true, 1.0f, LinePattern.Solid, 1, LineAntialias.Default, context.m_axis.m_minorTickStyle.m_color.ToArgb(), LineJointMitering.Default, true, false);
                                }

                                m_rd.DrawWithDrawData(context.m_axis.m_minorTicksDrawData);
                            }
                            if (context.m_axis.m_majorTickStyle != null && ticksAxis != null && pCount > 0 && context.m_axis.m_majorTickStyle.m_bVisible)
                            {
                                // Major tick draw data is rebuilt on every call, with per-tick
                                // widths for custom ticks or the tick style color otherwise.
                                if (context.m_axis.m_bCustomTicksEnabled)
                                {
                                    m_rd.MakeLineDrawData(
                                        divisionPointLocationsClippedResult, true, 1.0f, LinePattern.Solid, 1, LineAntialias.Default,
                                        0, LineJointMitering.Default, true, false, divPointWidths,
                                        ref context.m_axis.m_majorTicksDrawData);
                                }
                                else
                                {
                                    m_rd.MakeLineDrawData(ref context.m_axis.m_majorTicksDrawData, divisionPointLocationsClippedResult, true, 1.0f, LinePattern.Solid, 1, LineAntialias.Default,
                                        context.m_axis.m_majorTickStyle.m_color.ToArgb(),
                                        LineJointMitering.Default, true, false);
                                }

                                m_rd.DrawWithDrawData(context.m_axis.m_majorTicksDrawData);
                            }

                            if (bDrawScaleNibs)
                            {
                                //scale nibs
                                Rectangle scaleNibRtTop = new Rectangle(as1, fGraphSegmentTop, (float)context.m_axis.m_scaleNib.m_size.Width, (float)context.m_axis.m_scaleNib.m_size.Height);
                                // Both nib rectangles sit at the nib x, at the top and bottom of
                                // the segment. The bottom one is shifted up by the nib height so
                                // it stays inside the segment.
                                Rectangle scaleNibRtBottom = new Rectangle(as1, (float)(fGraphSegmentTop + fGraphSegmentHeight - context.m_axis.m_scaleNib.m_size.Height), (float)context.m_axis.m_scaleNib.m_size.Width, (float)context.m_axis.m_scaleNib.m_size.Height);

                                // On a reversed axis, the maximum nib sits at the bottom and the
                                // minimum nib at the top; otherwise it is the other way round.
                                if (context.m_axis.m_bReversed)
                                {
                                    context.m_axis.m_scaleNibRectMax = scaleNibRtBottom;
                                }
                                else
                                {
                                    context.m_axis.m_scaleNibRectMax = scaleNibRtTop;
                                }

                                m_rd.DrawRect(context.m_axis.m_scaleNibRectMax, context.m_axis.m_scaleNib.m_color);

                                // Each nib is drawn as an outer rectangle in the nib color plus a
                                // one-pixel inset mixed toward black. When the mouse is over or
                                // dragging that nib, the inset is mixed toward white or the blink
                                // color instead.
                                Color color = context.m_axis.m_scaleNib.m_color.CalculateGradient(Color.Black, 50);
                                if (context.m_axis.m_mouseOverPart == AxisXYBase.MouseOverPart.ScaleNibMax || context.m_axis.m_mouseDragPart == AxisXYBase.MouseDragPart.ScaleNibMax)
                                {
                                    if (context.m_axis.m_mouseHighlight == Highlight.Simple)
                                    {
                                        color = context.m_axis.m_scaleNib.m_color.CalculateGradient(Color.White, 50);
                                    }
                                    else if (context.m_axis.m_mouseHighlight == Highlight.Blink)
                                    {
                                        m_mouseBlinkCounter++;
                                        color = context.m_axis.m_scaleNib.m_color.CalculateGradient(m_blinkColor, 50);
                                    }
                                }

                                m_rd.DrawRect(new Rectangle(context.m_axis.m_scaleNibRectMax.X + 1, context.m_axis.m_scaleNibRectMax.Y + 1, context.m_axis.m_scaleNibRectMax.Width - 2, context.m_axis.m_scaleNibRectMax.Height - 2), color);

                                if (context.m_axis.m_bReversed)
                                {
                                    context.m_axis.m_scaleNibRectMin = scaleNibRtTop;
                                }
                                else
                                {
                                    context.m_axis.m_scaleNibRectMin = scaleNibRtBottom;
                                }

                                m_rd.DrawRect(context.m_axis.m_scaleNibRectMin, context.m_axis.m_scaleNib.m_color);
                                color = context.m_axis.m_scaleNib.m_color.CalculateGradient(Color.Black, 50);
                                if (context.m_axis.m_mouseOverPart == AxisXYBase.MouseOverPart.ScaleNibMin || context.m_axis.m_mouseDragPart == AxisXYBase.MouseDragPart.ScaleNibMin)
                                {
                                    if (context.m_axis.m_mouseHighlight == Highlight.Simple)
                                    {
                                        color = context.m_axis.m_scaleNib.m_color.CalculateGradient(Color.White, 50);
                                    }
                                    else if (context.m_axis.m_mouseHighlight == Highlight.Blink)
                                    {
                                        m_mouseBlinkCounter++;
                                        color = context.m_axis.m_scaleNib.m_color.CalculateGradient(m_blinkColor, 50);
                                    }
                                }

                                m_rd.DrawRect(new Rectangle(context.m_axis.m_scaleNibRectMin.X + 1, context.m_axis.m_scaleNibRectMin.Y + 1, context.m_axis.m_scaleNibRectMin.Width - 2, context.m_axis.m_scaleNibRectMin.Height - 2), color);
                            }

                            //title
                            if (context.m_axis.m_title != null)
                            {
                                // The title bounding volume is reset each call, so a hidden title
                                // leaves an empty rectangle rather than last frame's area.
                                context.m_axis.m_title.m_axisTitleBoundingVolume = Rectangle.Empty;
                            }

                            if (context.m_axis.m_title != null && context.m_axis.m_title.m_bVisible)
                            {
                                int relocatedXpos = Xpos;
                                int tmpDistFromAxis = context.m_axis.m_title.m_iDistanceFromAxis;
                                // With automatic title placement, the title moves away from the
                                // axis by the tick length plus gap plus label area. With tick 6,
                                // gap 4 and label area 40, that is 50 pixels. The move is to the
                                // right for right alignment and to the left for left alignment.
                                if (autoPlacementForTitles)
                                {
                                    YAxisTitleAlignmentHorizontal halign = context.m_axis.m_title.m_enumHorizAlign;
                                    int tickLength = 0;
                                    if (context.m_axis.m_majorTickStyle != null && context.m_axis.m_majorTickStyle.m_bVisible)
                                    {
                                        tickLength = context.m_axis.m_majorTickStyle.m_iLineLength;
                                    }

                                    int tickLength2 = 0;
                                    if (context.m_axis.m_bCustomTicksEnabled)
                                    {
                                        // For custom ticks, the longest joined custom tick length
                                        // is used instead when it exceeds the style's line length.
                                        tickLength2 = context.m_axis.readJoinedCustomTicksMaximumDrawLengthYDirection();
                                        if (tickLength < tickLength2)
                                        {
                                            tickLength = tickLength2;
                                        }
                                    }

                                    int distanceFromAxis = (int)(tickLength + context.m_axis.m_dLabelTickGap);
                                    if (context.m_axis.m_bLabelsVisible)
                                    {
                                        distanceFromAxis += (int)context.m_axis.m_fLabelAreaWidth;
                                    }

                                    if (halign == YAxisTitleAlignmentHorizontal.Right)
                                    {
                                        relocatedXpos += distanceFromAxis;
                                    }
                                    else if (halign == YAxisTitleAlignmentHorizontal.Left)
                                    {
                                        relocatedXpos -= distanceFromAxis;
                                    }
                                    // The configured distance from the axis is zeroed while the
                                    // text item is created, because the relocated x already
                                    // includes the spacing; it is restored straight after.
                                    context.m_axis.m_title.m_iDistanceFromAxis = 0;
                                }

                                // The title item goes into the right/left title lists by
                                // reference, and its rotated center is computed in scene
                                // coordinates.
                                BatchTextDrawItem titleLabelTextItem = renderYAxisCreateTitleLabelTextItem(context.m_axis, context.m_axis.m_title, relocatedXpos, fGraphSegmentTop, fGraphSegmentTop + fGraphSegmentHeight, ref listRightLeftYAxisTitles, ref listLeftYAxisTitles);
                                context.m_axis.m_title.m_iDistanceFromAxis = tmpDistFromAxis;
                                Point tmpTitleCenterP = renderAxisRotatedLableCenterPositionInSceneCoordinates(titleLabelTextItem, m_fMeasureString);

                                // The title text size is measured only while the cached size is
                                // still Empty, then reused.
                                if (context.m_axis.m_title.m_axisTitleTextSize == Rectangle.Empty)
                                {
                                    context.m_axis.m_title.m_axisTitleTextSize = m_fMeasureString(context.m_axis.m_title.m_strTitleText, context.m_axis.m_title.m_logicalFontForTextMeasurement);
                                }
                                Rectangle scaleTitleRF = new Rectangle(
                                    tmpTitleCenterP.X - (context.m_axis.m_title.m_axisTitleTextSize.Width / 2.0f),
                                    tmpTitleCenterP.Y - (context.m_axis.m_title.m_axisTitleTextSize.Height / 2.0f),
                                    context.m_axis.m_title.m_axisTitleTextSize.Width,
                                    context.m_axis.m_title.m_axisTitleTextSize.Height);

                                // The bounding volume is the measured text rectangle centered on
                                // the rotated label center, truncated to whole pixels.
                                context.m_axis.m_title.m_axisTitleBoundingVolume = new Rectangle((float)(int)scaleTitleRF.Location.X, (float)(int)scaleTitleRF.Location.Y, (float)(int)scaleTitleRF.Size.Width, (float)(int)scaleTitleRF.Size.Height);

                                // The title's fill and border are drawn as a rectangle rotated
                                // about its center by the title angle.
                                this.drawRotatedSceneRectangle(scaleTitleRF, new Point(0.5f, 0.5f), context.m_axis.m_title.m_fill, false, Rectangle.Empty,
                                    context.m_axis.m_title.m_dAngle, context.m_axis.m_title.m_border.m_style, (float)context.m_axis.m_title.m_border.m_dWidth, context.m_axis.m_title.m_border.m_color, context.m_axis.m_title.m_border.m_color2, false);

                                // Only the title that the view marks as the current highlight
                                // target, and whose highlight is not None, gets the computed
                                // highlight fill color.
                                if (context.m_axis.m_title == m_viewXY.m_currentMouseHighlightTargetInformation.m_currentHighlightYAxisTitle && context.m_axis.m_title.m_mouseHighlight != Highlight.None)
                                {
                                    titleLabelTextItem.m_color = calculateBlinkTargetFillColor(context.m_axis.m_title);
                                }
                            }

                            if (context.m_axis.m_units != null)
                            {
                                context.m_axis.m_units.m_axisTitleBoundingVolume = Rectangle.Empty;
                            }

                            if (context.m_axis.m_units != null && context.m_axis.m_units.m_bVisible)
                            {
                                int NewXpos = Xpos;
                                int tmp_dist_fromaxis = context.m_axis.m_units.m_iDistanceFromAxis;
                                // Units use the same automatic placement rule as the title, but
                                // only the tick style length is used; the custom tick length is
                                // not considered.
                                if (autoPlacementForTitles)
                                {
                                    YAxisTitleAlignmentHorizontal halign = context.m_axis.m_units.m_enumHorizAlign;
                                    int tickLength = 0;
                                    if (context.m_axis.m_majorTickStyle != null && context.m_axis.m_majorTickStyle.m_bVisible)
                                    {
                                        tickLength = context.m_axis.m_majorTickStyle.m_iLineLength;
                                    }

                                    int distanceFromAxis = (int)(tickLength + context.m_axis.m_dLabelTickGap);
                                    if (context.m_axis.m_bLabelsVisible)
                                    {
                                        distanceFromAxis += (int)context.m_axis.m_fLabelAreaWidth;
                                    }

                                    if (halign == YAxisTitleAlignmentHorizontal.Left)
                                    {
                                        NewXpos -= distanceFromAxis;
                                    }
                                    else if (halign == YAxisTitleAlignmentHorizontal.Right)
                                    {
                                        NewXpos += distanceFromAxis;
                                    }
                                    // As with the title, the units distance is zeroed while the
                                    // item is created and restored afterwards.
                                    context.m_axis.m_units.m_iDistanceFromAxis = 0;
                                }

                                BatchTextDrawItem unitsLabelTextItem = renderYAxisCreateTitleLabelTextItem(context.m_axis, context.m_axis.m_units, NewXpos,
                                                        fGraphSegmentTop, fGraphSegmentTop + fGraphSegmentHeight, ref listRightLeftYAxisTitles, ref listLeftYAxisTitles);

                                context.m_axis.m_units.m_iDistanceFromAxis = tmp_dist_fromaxis;

                                // The units text size is cached on first measurement, and the
                                // bounding rectangle is centered on the rotated label center and
                                // truncated to whole pixels.
                                if (context.m_axis.m_units.m_axisTitleTextSize == Rectangle.Empty)
                                {
                                    context.m_axis.m_units.m_axisTitleTextSize = m_fMeasureString(context.m_axis.m_units.m_strTitleText, context.m_axis.m_units.m_logicalFontForTextMeasurement);
                                }

                                Point tmpUnitsCenterP = renderAxisRotatedLableCenterPositionInSceneCoordinates(unitsLabelTextItem, m_fMeasureString);
                                Rectangle TitScaleR = new Rectangle(tmpUnitsCenterP.X - (context.m_axis.m_units.m_axisTitleTextSize.Width / 2.0f), tmpUnitsCenterP.Y - (context.m_axis.m_units.m_axisTitleTextSize.Height / 2.0f), context.m_axis.m_units.m_axisTitleTextSize.Width, context.m_axis.m_units.m_axisTitleTextSize.Height);
                                context.m_axis.m_units.m_axisTitleBoundingVolume = new Rectangle((float)(int)TitScaleR.Location.X, (float)(int)TitScaleR.Location.Y, (float)(int)TitScaleR.Size.Width, (float)(int)TitScaleR.Size.Height);

                                this.drawRotatedSceneRectangle(TitScaleR, new Point(0.5f, 0.5f), context.m_axis.m_units.m_fill, false, Rectangle.Empty,
                                    context.m_axis.m_units.m_dAngle, context.m_axis.m_units.m_border.m_style, (float)context.m_axis.m_units.m_border.m_dWidth, context.m_axis.m_units.m_border.m_color, context.m_axis.m_units.m_border.m_color2, false);

                                // The units item gets the highlight fill color when it is the
                                // view's current highlight target.
                                if (context.m_axis.m_units == m_viewXY.m_currentMouseHighlightTargetInformation.m_currentHighlightYAxisTitle && context.m_axis.m_units.m_mouseHighlight != Highlight.None)
                                {
                                    unitsLabelTextItem.m_color = calculateBlinkTargetFillColor(context.m_axis.m_units);
                                }
                            }
                        }

                        //Mini Scale
                        if (context.m_axis.m_miniScale != null & flags.m_bDrawAxes && context.m_axis.m_miniScale.m_bVisible)
                        {
                            // The mini scale is drawn with clipping cleared, and the device's clip
                            // rectangle is restored after it.
                            Rectangle originalClippingR = m_rd.GetClipRect();
                            m_rd.SetClipRect(Rectangle.Empty);
                            int preAxisCount = 0;
                            int u = 0;
                            int origPosition;
                            // In layered layout, the other axes whose mini scale has the same
                            // horizontal and vertical alignment are counted, and u records this
                            // axis's index in the view's list. In other layouts both stay 0, so
                            // the offset stays 0.
                            if (yAxesLayout == YAxesLayout.Layered)
                            {
                                for (int k = m_viewXY.m_listYAxes != null ? m_viewXY.m_listYAxes.Count : 0, l = 0; l < k; l++)
                                {
                                    if (m_viewXY.m_listYAxes[l] != context.m_axis)
                                    {
                                        if (m_viewXY.m_listYAxes[l].m_miniScale.m_enumHorizAlign == context.m_axis.m_miniScale.m_enumHorizAlign
                                            && m_viewXY.m_listYAxes[l].m_miniScale.m_enumVertAlign == context.m_axis.m_miniScale.m_enumVertAlign)
                                        {
                                            preAxisCount++;
                                        }
                                    }
                                    else
                                    {
                                        u = l;
                                    }
                                }
                            }

                            origPosition = 0;
                            int scaleHeight = 0;
                            // Offsets step in units of twice the preferred width w. For w = 20, u
                            // = 1 and two other axes: left gives 1·2·20 = 40; center gives
                            // −3·2·20/2 + 40 + 20 = 0; right gives 40 − 2·2·20 = −40.
                            if (preAxisCount > 0)
                            {
                                if (context.m_axis.m_miniScale.m_enumHorizAlign == AlignmentHorizontal.Left)
                                {
                                    origPosition = u * 2 * (int)context.m_axis.m_miniScale.m_preferredSize.m_dWidth;
                                }
                                else if (context.m_axis.m_miniScale.m_enumHorizAlign == AlignmentHorizontal.Center)
                                {
                                    origPosition = -(preAxisCount + 1) * 2 * (int)context.m_axis.m_miniScale.m_preferredSize.m_dWidth / 2 + u * 2 * (int)context.m_axis.m_miniScale.m_preferredSize.m_dWidth + (int)context.m_axis.m_miniScale.m_preferredSize.m_dWidth;
                                }
                                else if (context.m_axis.m_miniScale.m_enumHorizAlign == AlignmentHorizontal.Right)
                                {
                                    origPosition = u * 2 * (int)context.m_axis.m_miniScale.m_preferredSize.m_dWidth - preAxisCount * 2 * (int)context.m_axis.m_miniScale.m_preferredSize.m_dWidth;
                                }
                            }

                            // The scale height is passed as 0, and any text items the mini scale
                            // creates are appended to the units list drawn after the loop.
                            renderAxisMinimap(context.m_axis, fGraphSegmentTop, fGraphSegmentTop + fGraphSegmentHeight, origPosition, scaleHeight, ref listLeftYAxisUnits);
                            m_rd.SetClipRect(originalClippingR);
                        }
                    }
                }

                //multirow tickmarks and valuelabels to bottomleft-left-topleft
                m_rd.DrawRotatedStringBatch(labels.m_items, false);
                // The units and right/left title lists are deconflicted before they are drawn
                // below.
                m_viewXY.m_autoLabelLocator.deconflictLabelPositions(labels.m_items);
                m_viewXY.m_autoLabelLocator.deconflictLabelPositions(listLeftYAxisUnits);
                m_viewXY.m_autoLabelLocator.deconflictLabelPositions(listRightLeftYAxisTitles);

                //y axis titles
                Rectangle tmp = m_rd.GetClipRect();
                // Titles and units are drawn without clipping, so they can extend outside the
                // plotting area; the previous clip rectangle is restored after them.
                m_rd.SetClipRect(Rectangle.Empty);

                if (listLeftYAxisUnits.Count > 0)
                {
                    m_rd.DrawRotatedStringBatch(listLeftYAxisUnits, false);
                }

                if (m_viewXY.m_currentYAxisTitles != null)
                {
                    // Titles kept from the previous call are disposed and removed before this
                    // call's left titles are added.
                    ExtensionsClass.disposeAll(m_viewXY.m_currentYAxisTitles);
                    m_viewXY.m_currentYAxisTitles.Clear();
                }

                if (listRightLeftYAxisTitles.Count > 0)
                {
                    m_rd.DrawRotatedStringBatch(listRightLeftYAxisTitles, false);
                }

                // Left-side titles are not drawn here; they are stored on the view so they outlive
                // this call.
                if (0 < listLeftYAxisTitles.Count)
                {
                    m_viewXY.m_currentYAxisTitles.AddRange(listLeftYAxisTitles);
                }

                m_rd.SetClipRect(tmp);
                // Text items are created per call and disposed once drawn. Left titles kept in
                // m_currentYAxisTitles are disposed on the next render.
                ExtensionsClass.disposeAll(labels.m_items);
                ExtensionsClass.disposeAll(listRightLeftYAxisTitles);
                ExtensionsClass.disposeAll(listLeftYAxisUnits);
            }
            catch (Exception ex)
            {
                // Any failure while rendering is traced as a warning with the exception and its
                // stack trace. Axes not yet processed in this call are left undrawn, and the
                // batched labels and titles are not drawn.
                Trace(MessageSeverity.Warning, MessageType.Unknown, this, ex.ToString(), ex.StackTrace, false, ex);
            }
        }
    }
}
