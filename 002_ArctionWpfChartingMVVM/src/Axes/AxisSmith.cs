/*
 * Builds the draw data for a Smith chart axis: the outer ring, the real and imaginary grid circles
 * with their labels, and the horizontal axis line. OnAxisChangedComputeDivValues is the entry
 * point. In Normal grid mode it configures the DEBUG_INFO line generator, gathers its normal and
 * custom lines, and turns each one into an arc with MakeGridLine and a rotated label with
 * MakeGridLabel. In DivCount mode the private Handle takes values from ComputeLabelValuesLinear
 * plus any custom lines, and GetTickAndLabelData builds each arc and label. Old handles are
 * deleted before results replace the inherited draw-data fields, and dirty flags on the axis and
 * on each grid-options object decide what gets rebuilt. ComputeAxisLineLabels lays out the
 * horizontal axis line and sets m_polarCenterRing_AttachTo_m_polarRingRect, whose height both
 * label builders use to lift real-axis labels.
 */
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;
using Arction.RenderingEngine;
using Arction.RenderingDefinitions;
using System.ComponentModel;
using Com.Arction.Localization;
using Arction.Wpf.ChartingMVVM.Extensions;

namespace Arction.Wpf.ChartingMVVM.Axes
{
    /// <summary>
    /// Marked serializable, so every field not tagged NonSerialized is persisted. The DEBUG_INFO
    /// helper is excluded and is rebuilt after deserialization in OnDeserialized.
    /// </summary>
    [Serializable]
    [TypeConverter(typeof(Arction.Wpf.ChartingMVVM.TypeConverters.GeneralTypeConverter))]
    [Description("Smith axis class.")]
    public class AxisSmith : AxisSmithBase
    {
        /// <summary>
        /// Line generator used only by the Normal grid type. It is created in Construct and
        /// OnDeserialized, linked to both custom-line collections there, and set to null in
        /// Dispose.
        /// </summary>
        [NonSerialized]
        private DebugInfo DEBUG_INFO;

        /// <summary>
        /// These three limits are static, so all AxisSmith instances share them. Every Construct
        /// writes them again (factor 2, increment -1, skip 2), and they are copied into DEBUG_INFO
        /// just before ComputeLines.
        /// </summary>
        private static double m_limitFactor;
        private static double m_limitInc;
        private static double m_limitSkip;

        /// <summary>
        /// Constructor.
        /// </summary>
        public AxisSmith(Views.ViewSmith.ViewSmithBase owner) : base(owner) { }
        public AxisSmith() : base() { }

        /// <summary>
        /// The limits and GridDivSpacing are assigned before base.Construct runs. The custom-line
        /// links are made afterwards, because they read m_GridOptionsImg and m_GridOptionsReal.
        /// </summary>
        protected override void Construct()
        {
            DEBUG_INFO = new DebugInfo(this, double.NaN);

            m_limitFactor = 2;
            GridDivSpacing = 80;
            m_limitSkip = 2;
            m_limitInc = -1;

            base.Construct();

            // Each slot of CustomLines is picked by the line type's index, so the generator can
            // return custom lines per type through GetCustomLines.
            DEBUG_INFO.CustomLines[ExtensionsClass.ToIndex(SmithLineType.Imaginary)] = m_GridOptionsImg.CustomGridLines;
            DEBUG_INFO.CustomLines[ExtensionsClass.ToIndex(SmithLineType.Real)] = m_GridOptionsReal.CustomGridLines;
        }
        /// <summary>
        /// Formatter deserialization does not run constructors for serializable types, so this
        /// repeats the DEBUG_INFO setup from Construct; without it the Normal grid path would
        /// dereference null.
        /// </summary>
        [OnDeserialized()]
        protected void OnDeserialized(StreamingContext context)
        {
            DEBUG_INFO = new DebugInfo(this, double.NaN);

            DEBUG_INFO.CustomLines[ExtensionsClass.ToIndex(SmithLineType.Imaginary)] = m_GridOptionsImg.CustomGridLines;
            DEBUG_INFO.CustomLines[ExtensionsClass.ToIndex(SmithLineType.Real)] = m_GridOptionsReal.CustomGridLines;
        }

        protected override void Dispose(bool disposing)
        {
            // The helper reference is dropped before base disposal; any later Normal-mode rebuild
            // would need a new Construct or deserialization.
            DEBUG_INFO = null;
            base.Dispose(disposing);
        }

        #region Computation

        #region Smith Grid Div Value Computation

        /// <summary>
        /// Produces the grid values for DivCount mode. If the options' source lacks the Normal flag
        /// it returns an empty array, so Handle then draws only custom lines. Otherwise slot 0
        /// holds 1 (and -1 for the imaginary type), and each later value comes from the previous
        /// one through RealCircleRadius and RadiusToReal, rounded up to a tidy step. Imaginary
        /// values are stored as +value and -value pairs, one pair per step. The cCircleRadius
        /// argument does not enter the calculation.
        /// </summary>
        private double[] ComputeLabelValuesLinear(double cCircleRadius, GridPropertiesSmithType type)
        {
            if ((type == GridPropertiesSmithType.IMG && !m_GridOptionsImg.m_GridSource.HasFlag(GridLineSource.Normal)) ||
                (type == GridPropertiesSmithType.REAL && !m_GridOptionsReal.m_GridSource.HasFlag(GridLineSource.Normal)))
            {
                return new double[0];
            }

            // Half the configured division count, using integer division: a count of 4 or 5 both
            // give 2 divisions per half.
            int iDivCount = m_iGridDivCount / 2;
            double value = 0;
            double previousLabelAngle = 0;
            // The imaginary axis reserves one more step per side than the real axis.
            int labelCount = (type == GridPropertiesSmithType.IMG ? 2 : 1);

            //Divs per side
            int iDivsPerSide = (iDivCount == 0 ? 0 : ((iDivCount * 2) + labelCount));

            // The imaginary array is twice as long because each step writes a positive and a
            // negative entry. For iDivCount 2 that is 12 slots, filled by indexes i*2 and i*2+1
            // for i from 0 to 5.
            var res = new double[iDivsPerSide * (type == GridPropertiesSmithType.IMG ? 2 : 1)];

            for (int i = 0; i < iDivsPerSide; i++)
            {
                if (i == 0)
                {
                    res[0] = 1;
                    if (type == GridPropertiesSmithType.IMG)
                    {
                        res[1] = -1;
                    }
                }
                else
                {
                    // Steps up to iDivCount form the lower band, which is spaced more finely by
                    // the adjustments below.
                    bool lower = i <= iDivCount;

                    // The previous rounded value is turned back into a unit-circle radius. On the
                    // first pass previousLabelAngle is still 0, not the 1 stored in slot 0.
                    double cMinU = RealCircleRadius(previousLabelAngle, 1);
                    double phi0 = cMinU;
                    // i2 counts down as i rises: with iDivCount 2, i = 1 gives 5, and the lower
                    // band then subtracts 2 to give 3.
                    double i2 = iDivCount * 2 + 1 - i + 1;
                    
                    if (lower)
                    {
                        phi0 -= 0.5;
                        i2 -= iDivCount;
                    }

                    // The radius is reduced by a fraction of itself, and that fraction grows as i2
                    // shrinks. RadiusToReal turns the smaller radius back into a real value for
                    // the next grid circle.
                    double phi1 = phi0 / i2;
                    double autoValue = RadiusToReal(cMinU - phi1, 1);

                    double coef;
                    // coef sets the rounding step as a fraction of the value's decade. Values up
                    // to 1 round to tenths of the decade, values up to 2 to fifths, and larger
                    // values to halves.
                    if (autoValue <= 1)
                    {
                        coef = 10;
                    }
                    else if (autoValue <= 2)
                    {
                        coef = 5;
                    }
                    else if (autoValue <= 5)
                    {
                        coef = 2;
                    }
                    else
                    {
                        coef = 2;
                    }

                    // If autoValue is 0 or negative, Log10 gives -infinity or NaN and the stored
                    // value ends up NaN; GetTickAndLabelData skips NaN values without drawing
                    // anything.
                    double frac_exp = Math.Pow(10, Math.Floor(Math.Log10(autoValue))) / coef;

                    // Worked values: 0.372 rounds up to 0.38 (step 0.01), 1.3 to 1.4 (step 0.2),
                    // 3.3 to 3.5 (step 0.5), 7.2 to 7.5 (step 0.5), and 12 to 15 (step 5).
                    value = Math.Ceiling(autoValue / frac_exp) * frac_exp;
                    // The rounded value, not the raw one, seeds the next step, so each circle is
                    // placed relative to the previous labelled circle.
                    previousLabelAngle = value;

                    if (type == GridPropertiesSmithType.IMG)
                    {
                        res[i * 2] = value;
                        res[i * 2 + 1] = -value;
                    }
                    else
                    {
                        res[i] = value;
                    }
                }
            }

            return res;
        }

        /// <summary>
        /// Calculate the division values and labels for the Smith chart.
        /// </summary>
        internal void OnAxisChangedComputeDivValues()
        {
            #region Checks

            // A NaN Smith diameter is a precondition failure and throws before anything is drawn
            // or any flag changes.
            if (double.IsNaN(m_View.m_dSmithDiameter))
            {
                throw new ArgumentException(Lcl.GetStrAsIs(85198));
            }

            //Not visible or invalid references
            if (!m_bVisible ||
                CheckIfInvalidRefAndComplain(m_renderingEngineContainer) ||
                CheckIfInvalidRefAndComplain(m_renderingEngineContainer.m_measureText) ||
                CheckIfInvalidRefAndComplain(m_renderingEngineContainer.m_rd))
            {
                // An invisible axis or a missing rendering container, text measurer or renderer
                // leaves all cached draw data and dirty flags unchanged.
                return;
            }

            #endregion

            double cCircleDiameter = m_View.m_dSmithDiameter;

            double dRadius = cCircleDiameter / 2;

            // The measurement result is discarded; the call only prepares the measurer with
            // m_labelsFont for the label sizes taken later.
            m_renderingEngineContainer.m_measureText.Invoke(Lcl.GetStrAsIs(85123), m_labelsFont);

            RectangleRD view = m_ViewBase.m_rectView;

            // Returning here skips the reset of m_bRecalcLinesAndLabels at the end, so a chart
            // smaller than one pixel is rebuilt on a later call once it has a size.
            if (cCircleDiameter < 1)
            {
                return;
            }

            if (m_bAngularAxisCircleVisible)
            {
                PointFloat[] vertices = null;
                RectangleRD tmp = new RectangleRD();
                //Outer Polar Circle
                double outerDiam = m_iAxisThickness;
                // The ring radius is half the diameter plus the axis thickness, which places the
                // ring just outside the chart circle. It is rebuilt on every call, whatever the
                // dirty flags say.
                m_renderingEngineContainer.m_rd.MakeCircleSectorDrawData(m_lCenter, 0, 2 * Math.PI, 0, 0, (cCircleDiameter / 2) + outerDiam, m_colorAxis,
                                                m_colorAxis, (double)m_iAxisThickness, ref vertices, ref tmp, ref m_polarRingDrawData);
            }

            // These are filled by Handle only in DivCount mode, and only when the matching grid is
            // visible and needs a rebuild.
            double[] realTickDistances = null;
            double[] imgTickDistances = null;
            PointFloat[] realLabelCenters = null;
            PointFloat[] imgLabelCenters = null;

            //Grid
            if (GridType == GridTypeSmith.Normal)
            {
                //Re calculate the lines and labels only if dirty, not when another property dirty the axis
                if (m_bRecalcLinesAndLabels || m_GridOptionsReal.m_bIsGridlineSettingsDirty || m_GridOptionsImg.m_bIsGridlineSettingsDirty)
                {
                    //Wipe the lines since we rebuild them again
                    ExtensionsClass.DeleteArrayHandle(m_DrawDataGridLines);
                    // Both label lists are deleted, but the rebuilt real and imaginary labels all
                    // go into m_DrawItemGridLabelsReal further down.
                    ExtensionsClass.DeleteArrayHandle(m_DrawItemGridLabelsReal);
                    ExtensionsClass.DeleteArrayHandle(m_DrawItemGridLabelsImg);

                    // The two default styles are shared by every non-custom line in the loop and
                    // disposed together once the loop ends.
                    LineStyle lsReal = new LineStyle((IChartNode)null) {
                        m_colorLine = m_GridOptionsReal.m_colorLine,
                        m_antialiasing = LineAntialiasing.Normal,
                        m_enumPattern = m_GridOptionsReal.m_enumPattern,
                        m_iPatternScale = m_GridOptionsReal.m_iPatternScale,
                        m_dWidth = m_GridOptionsReal.m_dLineWidth
                    };

                    LineStyle lsImg = new LineStyle((IChartNode)null) {
                        m_colorLine = m_GridOptionsImg.m_colorLine,
                        m_antialiasing = LineAntialiasing.Normal,
                        m_enumPattern = m_GridOptionsImg.m_enumPattern,
                        m_iPatternScale = m_GridOptionsImg.m_iPatternScale,
                        m_dWidth = m_GridOptionsImg.m_dLineWidth
                    };

                    //Init the line generator
                    var di = DEBUG_INFO;
                    // The generator's settings are copied from the axis on every rebuild, so
                    // changes to the radius, reference value, spacing or limits take effect here.
                    di.Radius = dRadius;
                    di.RefValue = m_dRefValue;
                    di.DivSpacing = GridDivSpacing;
                    di.LimitFactor = m_limitFactor;
                    di.LimitInc = m_limitInc;
                    di.LimitSkip = (int)m_limitSkip;
                    di.DrawInside = !m_bDrawGridOutside;
                    di.ShowNormalizedValues = !ShowAbsoluteValues;
                    di.Enabled = true;
                    // ComputeLines must run before Lines or GetCustomLines are read; it computes
                    // both line sets for the current view rectangle.
                    di.ComputeLines(view);

                    //Get all the lines
                    GridLineEnumerable lines = new GridLineEnumerable();

                    // Lines[0] holds the real circles and Lines[1] the imaginary ones. The Normal
                    // and Custom flags are checked separately, so one grid can contribute both
                    // kinds, and a hidden grid contributes none.
                    if (m_GridOptionsReal.Visible)
                    {
                        if (m_GridOptionsReal.Source.HasFlag(GridLineSource.Normal))
                        {
                            lines.AddRange(di.Lines[0]);
                        }
                        if (m_GridOptionsReal.Source.HasFlag(GridLineSource.Custom))
                        {
                            lines.AddRange(di.GetCustomLines(SmithLineType.Real, view));
                        }
                    }
                    if (m_GridOptionsImg.Visible)
                    {
                        if (m_GridOptionsImg.Source.HasFlag(GridLineSource.Normal))
                        {
                            lines.AddRange(di.Lines[1]);
                        }
                        if (m_GridOptionsImg.Source.HasFlag(GridLineSource.Custom))
                        {
                            lines.AddRange(di.GetCustomLines(SmithLineType.Imaginary, view));
                        }
                    }

                    DrawData _drawDataLine = null;
                    BatchTextDrawItem _drawItemText = null;

                    List<DrawData> lineDrawDatas = new List<DrawData>();
                    List<BatchTextDrawItem> drawItemLabels = new List<BatchTextDrawItem>();
                    GridOptionsSmith gos = null;

                    foreach (GridLineData l in lines)
                    {
                        // Invalid lines are skipped entirely, with no arc and no label.
                        if (l.IsValid)
                        {
                            // The options object is chosen by line type, and its LabelsVisible
                            // setting decides below whether a label is built.
                            gos = l.LineType == SmithLineType.Imaginary ? m_GridOptionsImg : m_GridOptionsReal;

                            //Default or custom line styling
                            LineStyle gro;
                            ColorRD labelColor;
                            // A line owned by a custom entry gets its own style and label colour
                            // from that entry; all other lines reuse the shared style for their
                            // type.
                            if (l.OwnerCustomLine != null)
                            {
                                GridOptionsRound line = l.OwnerCustomLine;
                                gro = new LineStyle((IChartNode)null)
                                {
                                    m_colorLine = line.m_colorLine,
                                    m_antialiasing = LineAntialiasing.Normal,
                                    m_enumPattern = line.m_enumPattern,
                                    m_iPatternScale = line.m_iPatternScale,
                                    m_dWidth = line.m_dLineWidth
                                };
                                labelColor = l.OwnerCustomLine.m_colorLabels;
                            }
                            else
                            {
                                gro = l.LineType == SmithLineType.Imaginary ? lsImg : lsReal;
                                labelColor = gos.m_colorLabels;
                            }

                            //Create DD
                            _drawDataLine = MakeGridLine(l, gro);

                            // Null draw data or label items are simply left out of the output
                            // lists.
                            if (_drawDataLine != null)
                            {
                                lineDrawDatas.Add(_drawDataLine);
                            }
                            if (gos.LabelsVisible)
                            {
                                _drawItemText = MakeGridLabel(l, m_labelsFont, labelColor, view);

                                if (_drawItemText != null)
                                {
                                    drawItemLabels.Add(_drawItemText);
                                }
                            }

                            // Only the per-line custom style is disposed here, after MakeGridLine
                            // has used it; the shared styles must outlive the loop.
                            if (l.OwnerCustomLine != null)
                            {
                                gro.Dispose();
                            }
                        }
                    }

                    //Cleanup created line styles
                    lsReal.Dispose(); lsImg.Dispose();

                    //Wipe all the flags since the axis has been rebuilt
                    m_GridOptionsReal.m_bIsGridlineSettingsDirty = false;
                    // Both dirty flags are cleared only after a full rebuild, so a settings change
                    // on either grid forces the whole Normal grid to rebuild.
                    m_GridOptionsImg.m_bIsGridlineSettingsDirty = false;

                    // The new lists replace the fields whose old handles were deleted at the start
                    // of this branch.
                    m_DrawDataGridLines = lineDrawDatas;
                    m_DrawItemGridLabelsReal = drawItemLabels;
                }
            }
            else if (GridType == GridTypeSmith.DivCount) //Smith
            {
                // In DivCount mode the real and imaginary grids are rebuilt independently, each
                // when the axis flag or its own dirty flag is set.
                if (m_bRecalcLinesAndLabels || m_GridOptionsReal.m_bIsGridlineSettingsDirty)
                {
                    ExtensionsClass.DeleteArrayHandle(m_DrawDataGridLines);
                    // Only the label list is null-checked before deletion here; the line list is
                    // passed directly.
                    if (m_DrawItemGridLabelsReal != null)
                    {
                        ExtensionsClass.DeleteArrayHandle(m_DrawItemGridLabelsReal);
                    }

                    //Real
                    {
                        //Handle real divs
                        if (m_GridOptionsReal.m_bVisible)
                        {
                            //Created here
                            LineStyle lsReal = new LineStyle((IChartNode)null);
                            lsReal.m_colorLine = m_GridOptionsReal.m_colorLine;
                            lsReal.m_antialiasing = LineAntialiasing.Normal;
                            lsReal.m_enumPattern = m_GridOptionsReal.m_enumPattern;
                            lsReal.m_iPatternScale = m_GridOptionsReal.m_iPatternScale;
                            lsReal.m_dWidth = m_GridOptionsReal.m_dLineWidth;

                            // Handle assigns m_DrawDataGridLines and m_DrawItemGridLabelsReal
                            // directly through its out parameters and replaces realTickDistances
                            // with a new array.
                            Handle(GridPropertiesSmithType.REAL, lsReal, m_labelsFont, m_GridOptionsReal.m_colorLabels, view, dRadius, out m_DrawDataGridLines, out m_DrawItemGridLabelsReal, ref realTickDistances, out realLabelCenters);

                            //Cleanup lsreal
                            lsReal.Dispose(); lsReal = null;
                        }

                        //Re set the bit
                        m_GridOptionsReal.m_bIsGridlineSettingsDirty = false;
                    }
                }
                // The imaginary grid writes to its own line and label fields, so rebuilding it
                // leaves the real-grid output in place.
                if (m_bRecalcLinesAndLabels || m_GridOptionsImg.m_bIsGridlineSettingsDirty)
                {
                    ExtensionsClass.DeleteArrayHandle(m_DrawDataGridLinesImg);
                    ExtensionsClass.DeleteArrayHandle(m_DrawItemGridLabelsImg);

                    //Img 
                    {
                        //Handle img divs
                        if (m_GridOptionsImg.m_bVisible)
                        {
                            LineStyle lsImag = new LineStyle((IChartNode)null);
                            lsImag.m_antialiasing = LineAntialiasing.Normal;
                            lsImag.m_colorLine = m_GridOptionsImg.m_colorLine;
                            lsImag.m_enumPattern = m_GridOptionsImg.m_enumPattern;
                            lsImag.m_iPatternScale = m_GridOptionsImg.m_iPatternScale;
                            lsImag.m_dWidth = m_GridOptionsImg.m_dLineWidth;

                            Handle(GridPropertiesSmithType.IMG, lsImag, m_labelsFont, m_GridOptionsImg.m_colorLabels, view, dRadius, out m_DrawDataGridLinesImg, out m_DrawItemGridLabelsImg, ref imgTickDistances, out imgLabelCenters);

                            //Cleanup lsimag
                            lsImag.Dispose(); lsImag = null;
                        }

                        //Re set the bit
                        m_GridOptionsImg.m_bIsGridlineSettingsDirty = false;
                    }
                }
            }
            else
            {
                // Any grid type other than Normal or DivCount throws here, after the ring has
                // already been built.
                throw new NotImplementedException(Lcl.GetStrAsIs(85133));
            }

            // The angular grid is rebuilt on every successful call. The recalc flag is then
            // cleared, so later calls reuse the lines until a property marks them dirty again.
            RebuildAngularGrid();
            m_bRecalcLinesAndLabels = false;
        }

        /// <summary>
        /// Converts the arc centre from chart values to screen coordinates with UCValueToCoord. The
        /// arc radius, which is relative to the owner, is scaled by the owner's radius, and the
        /// arc's degree angles are turned into radians. The absolute radius is used, so an arc
        /// stored with a negative radius still draws. The draw data returned is whatever the
        /// renderer assigned and may be null.
        /// </summary>
        internal DrawData MakeGridLine(GridLineData line, LineStyle lineStyle)
        {
            PointFloat p1 = ExtensionsClass.ToPointFloat(m_View.UCValueToCoord(ExtensionsClass.ToPointDouble(line.Arc.Center), false));
            double cCircleRadius = line.Arc.Radius * line.Owner.Radius;
            PointFloat[] vertices = null;
            RectangleRD boundsRect = new RectangleRD();
            DrawData dd = null;
            // Start and end colour are both the style's line colour, so the arc is drawn in one
            // solid colour.
            m_renderingEngineContainer.m_rd.MakeArcSectorDrawData(p1, Extensions.Extensions.DegToRad(line.Arc.StartAngle), Extensions.Extensions.DegToRad(line.Arc.EndAngle), 0, 0, Math.Abs(cCircleRadius), lineStyle.m_colorLine, lineStyle.m_colorLine, lineStyle.m_dWidth, false, ExtensionsClass.ToLinePattern(lineStyle.Pattern), lineStyle.PatternScale, ref vertices, ref boundsRect, ref dd);
            return dd;
        }

        /// <summary>
        /// Builds subdivision points between pairs of ray points in A. It walks (numDivRays - 1) *
        /// 2 rays with numDivRays segments each, and the value of t decides which pair of A entries
        /// is bisected. With numDivRays 4, t = 0 uses the first branch, t = 1 and 2 the second, and
        /// t = 3 the midpoint branch; the buffers then hold 64 floats each and 4096 points. Writing
        /// more points than that buffer holds throws IndexOutOfRangeException. The output is
        /// trimmed to divCnt when that count differs from q.
        /// </summary>
        private void ComputeSegmentArcs(PointFloat[] A, ref float[] divs1, ref float[] divs2, float divAreaEpsilon, int numDivRays, out PointFloat[] divsAB)
        {
            int p, q, t, outputSize;
            p = numDivRays * numDivRays * numDivRays;
            q = 0;
            outputSize = p * p;
            divsAB = new PointFloat[outputSize];
            divs1 = new float[p];
            divs2 = new float[p];
            int divCnt = 0;
            int i = 0;
            for (i = 0; i < (numDivRays - 1) * 2; ++i)
            {
                for (t = 0; t < numDivRays; ++t)
                {
                    if (t == 0)
                    {
                        CalcDivisionsForPolarRaySegment(A[(i + 1) * numDivRays], A[i * numDivRays + 2], divAreaEpsilon, ref divCnt, ref divsAB);
                        q++;
                    }
                    else if (t == numDivRays / 2 - 1 || t == (numDivRays / 2))
                    {
                        CalcDivisionsForPolarRaySegment(A[q + 1], A[i * numDivRays + 1], divAreaEpsilon, ref divCnt, ref divsAB);
                        q++;
                    }
                    else if (t == numDivRays - 1)
                    {
                        // The last segment of each ray adds at most one midpoint toward A[0], and
                        // only when the squared distance reaches the threshold.
                        if (GetSmithPointDistance(A[q], A[0]) >= divAreaEpsilon)
                        {
                            divsAB[divCnt++] = new PointFloat((A[q].X + A[0].X) / 2f, (A[q].Y + A[0].Y) / 2f);
                        }
                        q++;
                    }
                    else if (t > numDivRays / 2 && t < numDivRays - 1)
                    {
                        CalcDivisionsForPolarRaySegment(A[q + 1], A[q], divAreaEpsilon, ref divCnt, ref divsAB);
                        q++;
                    }
                    else
                    {
                        CalcDivisionsForPolarRaySegment(A[q + 1], A[q + 2], divAreaEpsilon, ref divCnt, ref divsAB);
                        q++;
                    }
                }
            }

            if (q != divCnt)
            {
                Array.Resize(ref divsAB, divCnt);
            }
        }

        /// <summary>
        /// Returns the squared distance, with no square root, so every epsilon this is compared
        /// with is a squared length. For (0,0) and (3,4) it gives 25, so epsilon 25 means a length
        /// of 5.
        /// </summary>
        private float GetSmithPointDistance(PointFloat p1, PointFloat p2)
        {
            return (float)((p2.X - p1.X) * (p2.X - p1.X) + (p2.Y - p1.Y) * (p2.Y - p1.Y));
        }
        
        /// <summary>
        /// Recursive.
        /// </summary>
        private void CalcDivisionsForPolarRaySegment(PointFloat p1, PointFloat p2, float epsilon, ref int divCnt, ref PointFloat[] Divs)
        {
            // The comparison is strict: a segment whose squared length equals epsilon is not
            // split, unlike the >= test in ComputeSegmentArcs.
            if (GetSmithPointDistance(p1, p2) > epsilon)
            {
                PointFloat div = new PointFloat((p2.X + p1.X) / 2f, (p2.Y + p1.Y) / 2f);
                // The midpoint is stored before recursing, so points come out in pre-order.
                // Squared length 100 with epsilon 10 stores 3 points, because each 25-unit half
                // splits once and its 6.25-unit quarters stop.
                Divs[divCnt++] = div;
                CalcDivisionsForPolarRaySegment(p1, div, epsilon, ref divCnt, ref Divs);
                CalcDivisionsForPolarRaySegment(div, p2, epsilon, ref divCnt, ref Divs);
            }
        }

        /// <summary>
        /// Wraps GetTickAndLabelData for a single value and passes on the arc draw data, the tick
        /// distance and the label centre. textLabelDataItem is always null on return, and the
        /// result is always true, including for NaN values.
        /// </summary>
        internal bool Handle(double gridDivVal, GridPropertiesSmithType gridPropertiesSmithType, LineStyle lineStyle, SharedFont font, ColorRD colorFont, RectangleRD view, double cCircleRadius,
                             out DrawData gridDivDataItem, out BatchTextDrawItem textLabelDataItem, ref double tickLabelDist, out PointFloat labelCenterCoords)
        {
            #region Get default values for all cases 

            double tickLabelRadius = 0;
            DrawData gridDivDataItem_NoReset = null;

            #endregion

            GetTickAndLabelData(gridDivVal, gridPropertiesSmithType, lineStyle, font, colorFont, view, cCircleRadius, out gridDivDataItem_NoReset, out textLabelDataItem, ref tickLabelRadius, out labelCenterCoords);

            gridDivDataItem = gridDivDataItem_NoReset;
            textLabelDataItem = null;
            tickLabelDist = tickLabelRadius;

            return true;
        }

        /// <summary>
        /// Builds the arc and the optional label for one grid value. Real values give circles
        /// tangent at the chart's right edge; imaginary values give circles whose centres lie
        /// directly above or below that edge point. Returns false only for NaN, with every out
        /// value at its default; otherwise it returns true even when the renderer produced no arc
        /// or the label was hidden.
        /// </summary>
        private bool GetTickAndLabelData(double gridDiv, GridPropertiesSmithType type, LineStyle lineStyle, SharedFont font, ColorRD labelColor, RectangleRD view, double cCircleRadius,
                                         out DrawData gridDivDataItem, out BatchTextDrawItem textLabelDataItem, ref double tickLabelRadius, out PointFloat labelCenterCoords)
        {
            textLabelDataItem = null;
            gridDivDataItem = null;
            tickLabelRadius = 0;
            labelCenterCoords = new PointFloat();
            
            // This is the right-edge point of the chart circle relative to its centre, (radius,
            // 0). The imaginary arc angles below are measured from it.
            PointFloat pZero = new PointFloat(1, 0) * (float)cCircleRadius;

            //NaN --> no tick or label
            if (double.IsNaN(gridDiv))
            {
                return false;
            }

            PointFloat circleCenter;
            double circleRadius;
            PointFloat div;
            double gamaBegDeg = 0, gamaEndDeg = 360;
            GridOptionsSmith go;
            //Calc the positions for the line
            if (type == GridPropertiesSmithType.REAL)
            {
                // Offsetting the centre left by circleRadius makes every real circle touch the
                // right edge. For example, chart radius 100 and circle radius 50 put the centre at
                // m_lCenter.X + 50.
                circleRadius = RealCircleRadius(gridDiv, cCircleRadius);
                circleCenter = new PointFloat((float)(m_lCenter.X + cCircleRadius - circleRadius), (float)m_lCenter.Y);
                div = ValueToUnitPoint(new PointSmith(gridDiv, 0d, false, (IChartNode)null)) * (float)cCircleRadius;
                tickLabelRadius = circleRadius;
                labelCenterCoords = circleCenter;
                go = m_GridOptionsReal;
            }
            else
            {
                // The imaginary radius may be negative, and then the centre lies below the edge
                // point because screen Y is subtracted. tickLabelRadius and the arc itself use its
                // absolute value.
                circleRadius = ImagCircleRadius(gridDiv, 1) * cCircleRadius;
                circleCenter = new PointFloat((float)(m_lCenter.X + cCircleRadius), (float)(m_lCenter.Y - circleRadius));
                if (circleRadius < 0)
                {
                    tickLabelRadius = -1 * circleRadius;
                }
                else
                {
                    tickLabelRadius = circleRadius;
                }
                labelCenterCoords = circleCenter;
                div = ValueToUnitPoint(new PointSmith(0d, -gridDiv, (IChartNode)null)) * (float)cCircleRadius;
                // When the grid stays inside the chart, the arc runs from the computed end angle
                // to 90 degrees for points with positive Y, and to -90 for the others. Because C#
                // % keeps the dividend's sign, an end angle of 30 becomes the range -330 to -90,
                // while -30 becomes 90 to 330.
                if (!m_bDrawGridOutside)
                {
                    gamaEndDeg = Extensions.Extensions.RadToDeg(Math.Atan2(-1f * div.Y - circleRadius, (double)(div.X - pZero.X)));
                    if (div.Y > 0)
                    {
                        gamaEndDeg += 360;
                        gamaBegDeg = 90;
                    }
                    else
                    {
                        gamaBegDeg = (gamaEndDeg - 360);
                        gamaEndDeg = -90;
                    }

                    gamaEndDeg %= 360;
                    gamaBegDeg %= 360;
                }
                go = m_GridOptionsImg;
            }

            bool visible = go.m_bLabelsVisible;

            string sLabelText = "";
            PointFloat labelCenter = new PointFloat();
            double labelAngleDeg = 0;
            RectangleRD bounds = new RectangleRD();
            if (visible)
            {
                PointFloat divCoords = div + m_lCenter;
                double lineAngleDeg = 0;
                labelCenter = ExtensionsClass.ToScreenPoint(divCoords);

                // Turning on absolute values converts the label value through AbsReal; the grid
                // position itself still uses the normalized gridDiv.
                double valueNormal = m_bShowAbsValues ? AbsReal(gridDiv) : gridDiv;
                sLabelText = valueNormal.ToString(Lcl.GetStrAsIs(85359));
                // With auto-format off, the default text is put into the event arguments, and
                // AxisEventToString may replace it before it is measured.
                if (!m_bAutoFormatLabels)
                {
                    if (type == GridPropertiesSmithType.IMG)
                    {
                        SupplyCustomImgStringEventArgs e = new SupplyCustomImgStringEventArgs(valueNormal, this) { ImgValueAsString = sLabelText };
                        AxisEventToString(this, e);
                        sLabelText = e.ImgValueAsString;
                    }
                    else if (type == GridPropertiesSmithType.REAL)
                    {
                        SupplyCustomRealStringEventArgs e = new SupplyCustomRealStringEventArgs(valueNormal, this) { RealValueAsString = sLabelText };
                        AxisEventToString(this, e);
                        sLabelText = e.RealValueAsString;
                    }
                }
                RectangleRD textSize = m_renderingEngineContainer.m_measureText.Invoke(sLabelText, font);
                if (type == GridPropertiesSmithType.REAL)
                {
                    // Real labels are drawn rotated 90 degrees, so the box swaps text width and
                    // height. It is lifted above the division point by the text width plus the
                    // axis rectangle height set in ComputeAxisLineLabels.
                    bounds = new RectangleRD(divCoords.X - textSize.Height / 2f, divCoords.Y - textSize.Width - m_polarCenterRing_AttachTo_m_polarRingRect.Height, textSize.Height, textSize.Width);
                    lineAngleDeg = 0;
                    labelAngleDeg = 90;
                }
                else
                {
                    lineAngleDeg = Extensions.Extensions.RadToDeg(Math.Atan2((-1d * circleRadius) - (divCoords.Y - m_lCenter.Y), divCoords.X - m_lCenter.X - cCircleRadius));
                    //Text is vertical at 0 degree angle, rotate by 90 degrees
                    labelAngleDeg = lineAngleDeg + 90 * (lineAngleDeg > 0 ? -1 : 1);
                    //Compute the bounds rect based on the grid point and text size
                    bounds = m_renderingEngineContainer.m_rd.CalcRotatedRectBoundsRect(textSize.Size, labelAngleDeg, new PointFloat(0.5f, 0.5f), labelCenter);
                    // Half the diagonal of the rotated box is the distance the label is pushed off
                    // the division point. The sign of div.Y decides which side it goes to, so the
                    // label does not cover the point.
                    double labelDist = (ExtensionsClass.ToSizeVector(bounds) / 2f).Length();
                    double ySign = div.Y > 0 ? 1 : -1; //y sign
                    labelCenter.X += (float)(labelDist * Math.Sin(Extensions.Extensions.DegToRad(lineAngleDeg)) * ySign);
                    labelCenter.Y += (float)(labelDist * Math.Cos(Extensions.Extensions.DegToRad(lineAngleDeg)) * ySign);
                    bounds = ExtensionsClass.CenterAt(bounds, labelCenter);
                }
                // The label centre is always re-read from the final box, so later checks use the
                // box's actual centre.
                labelCenter = ExtensionsClass.GetCenter(bounds);

                //If label inside view, keep it, otherwise move it along the circle into the view
                if (!view.Contains(bounds))
                {
                    labelCenter = ExtensionsClass.Nearest(ExtensionsClass.IntersectCircle(ExtensionsClass.Deflate(view, ExtensionsClass.ToExtentVector(textSize).Length()), circleCenter, Math.Abs(circleRadius)), labelCenter);
                    lineAngleDeg = Extensions.Extensions.RadToDeg(Math.Atan2((double)(-1f * (labelCenter.Y - circleCenter.Y)), (double)(labelCenter.X - circleCenter.X)));
                    labelAngleDeg = lineAngleDeg + 90 * (lineAngleDeg > 0 ? -1 : 1);

                    //Recompute the new bounds
                    bounds = m_renderingEngineContainer.m_rd.CalcRotatedRectBoundsRect(textSize.Size, labelAngleDeg, new PointFloat(0.5f, 0.5f), labelCenter);
                    labelCenter = ExtensionsClass.GetCenter(bounds);

                    //Show only if within the chart circle
                    visible = labelCenter.DistanceCbSquareTo(m_lCenter) < Math.Pow((cCircleRadius), 2);
                }
            }

            PointFloat[] vertices = null;
            RectangleRD lineBounds = new RectangleRD();
            // The arc is built whether or not the label is visible. For real circles, or when
            // drawing outside, the range stays 0 to 360 degrees, a full circle.
            m_renderingEngineContainer.m_rd.MakeArcSectorDrawData(circleCenter, Extensions.Extensions.DegToRad(gamaBegDeg), Extensions.Extensions.DegToRad(gamaEndDeg), 0, 0, Math.Abs(circleRadius), lineStyle.m_colorLine, lineStyle.m_colorLine, lineStyle.m_dWidth, false, ExtensionsClass.ToLinePattern(lineStyle.Pattern), lineStyle.m_iPatternScale, ref vertices, ref lineBounds, ref gridDivDataItem);

            if (visible)
            {
                // Bounds are measured again from the unrotated text and passed by reference into
                // the new text item.
                bounds = m_renderingEngineContainer.m_measureText.Invoke(sLabelText, font);
                textLabelDataItem = new BatchTextDrawItem(m_AngularTickStyle, null, sLabelText, labelCenter, ExtensionsClass.ToRenderingFont(m_labelsFont), labelColor, Alignment.Center, Alignment.Center, labelAngleDeg, ref bounds);
            }

            return true;
        }

        /// <summary>
        /// Builds every division line and label for one grid type. Values from
        /// ComputeLabelValuesLinear come first, followed by the custom lines when the Custom flag
        /// is set and the list exists. Five computed values plus two custom lines give arrays of 7
        /// tick distances and label centres, while the output lists hold only the non-null items,
        /// so they can be shorter.
        /// </summary>
        private bool Handle(GridPropertiesSmithType type, LineStyle lineStyle, SharedFont font, ColorRD labelColor, RectangleRD view, double cCircleRadius,
                            out List<DrawData> lineDrawDatas, out List<BatchTextDrawItem> labelDrawItems, ref double[] tickLabelDists, out PointFloat[] labelCenters)
        {
            // A non-finite radius throws before any output is assigned.
            if (double.IsInfinity(cCircleRadius) || double.IsNaN(cCircleRadius))
            {
                throw new ArgumentException(Lcl.GetStrAsIs(85356));
            }

            // NONE yields empty outputs and false; tickLabelDists is not touched on this path.
            if (type == GridPropertiesSmithType.NONE)
            {
                lineDrawDatas = new List<DrawData>();
                labelDrawItems = new List<BatchTextDrawItem>();
                labelCenters = new PointFloat[0];
                return false;
            }

            double[] values = ComputeLabelValuesLinear(cCircleRadius * 2, type);
            int valueCount = values.Length;
            GridOptionsSmith options = type == GridPropertiesSmithType.REAL ? m_GridOptionsReal : m_GridOptionsImg;
            int customCount = options.m_GridSource.HasFlag(GridLineSource.Custom) && options.CustomGridLines != null ? options.CustomGridLines.Count : 0;
            int totalCount = valueCount + customCount;

            lineDrawDatas = new List<DrawData>();
            labelDrawItems = new List<BatchTextDrawItem>();
            tickLabelDists = new double[totalCount];
            labelCenters = new PointFloat[totalCount];

            DrawData lineDrawData;
            BatchTextDrawItem labelDrawItem;
            double value;
            for (int i = 0; i < totalCount; i++)
            {
                bool created = false;
                if (i < valueCount)
                {
                    value = values[i];
                    created = GetTickAndLabelData(value, type, lineStyle, font, labelColor, view, cCircleRadius, out lineDrawData, out labelDrawItem, ref tickLabelDists[i], out labelCenters[i]);
                }
                else
                {
                    GridOptionsSmithExtraLine customLine = options.CustomGridLines[i - valueCount];
                    // Custom line values pass through NormReal before use, so they are placed on
                    // the same scale as the computed values.
                    value = NormReal(customLine.Value);
                    ColorRD customLabelColor = customLine.m_colorLabels;
                    // Each custom line carries its own colour, pattern, scale and width in place
                    // of the style passed in.
                    LineStyle customStyle = new LineStyle((IChartNode)null)
                    {
                        m_colorLine = customLine.m_colorLine,
                        m_enumPattern = customLine.m_enumPattern,
                        m_iPatternScale = customLine.m_iPatternScale,
                        m_dWidth = customLine.m_dLineWidth,
                        m_antialiasing = LineAntialiasing.Normal
                    };
                    created = GetTickAndLabelData(value, type, customStyle, font, customLabelColor, view, cCircleRadius, out lineDrawData, out labelDrawItem, ref tickLabelDists[i], out labelCenters[i]);
                }

                // Items are collected only when GetTickAndLabelData returned true, which means NaN
                // values add nothing, and null items are dropped as well.
                if (created)
                {
                    if (lineDrawData != null)
                    {
                        lineDrawDatas.Add(lineDrawData);
                    }
                    if (labelDrawItem != null)
                    {
                        labelDrawItems.Add(labelDrawItem);
                    }
                }
            }

            return true;
        }

        /// <summary>
        /// Builds the label for a generator line in Normal mode. It returns null for an invalid
        /// line, an owner radius that is infinite or NaN, a NaN value, or a label that cannot be
        /// moved inside the chart circle.
        /// </summary>
        private BatchTextDrawItem MakeGridLabel(GridLineData line, SharedFont font, ColorRD labelColor, RectangleRD view)
        {
            if (!line.IsValid)
            {
                return null;
            }
            if (double.IsInfinity(line.Owner.Radius) || double.IsNaN(line.Owner.Radius))
            {
                return null;
            }

            double value = line.Value;
            if (double.IsNaN(value))
            {
                return null;
            }

            string labelText = line.LabelText;
            double shownValue = m_bShowAbsValues ? AbsReal(value) : value;
            // The line's own LabelText wins; only when it is null or empty does the shown value
            // supply the text, using the default ToString.
            if (string.IsNullOrEmpty(labelText))
            {
                labelText = shownValue.ToString();
            }

            if (!m_bAutoFormatLabels)
            {
                if (line.LineType == SmithLineType.Imaginary)
                {
                    SupplyCustomImgStringEventArgs e = new SupplyCustomImgStringEventArgs(shownValue, this) { ImgValueAsString = labelText };
                    AxisEventToString(this, e);
                    labelText = e.ImgValueAsString;
                }
                else
                {
                    SupplyCustomRealStringEventArgs e = new SupplyCustomRealStringEventArgs(shownValue, this) { RealValueAsString = labelText };
                    AxisEventToString(this, e);
                    labelText = e.RealValueAsString;
                }
            }

            double radius = line.Owner.Radius;
            double arcRadius = line.Arc.Radius * radius;
            // Both the label anchor and the arc centre are mapped from model to screen
            // coordinates, so all placement below works in pixels.
            PointFloat labelCenter = m_View.ModelToCoord(line.LabelPosition, false);
            PointFloat arcCenter = m_View.ModelToCoord(line.Arc.Center, false);
            bool visible = true;
            BatchTextDrawItem item = null;
            RectangleRD bounds;
            double lineAngleDeg;
            double labelAngleDeg;

            RectangleRD textSize = m_renderingEngineContainer.m_measureText.Invoke(labelText, font);
            if (line.LineType == SmithLineType.Real)
            {
                // As in GetTickAndLabelData, real labels are turned 90 degrees and lifted by the
                // axis rectangle height.
                bounds = new RectangleRD(labelCenter.X - textSize.Height / 2f, labelCenter.Y - textSize.Width - m_polarCenterRing_AttachTo_m_polarRingRect.Height, textSize.Height, textSize.Width);
                lineAngleDeg = 0;
                labelAngleDeg = 90;
            }
            else
            {
                lineAngleDeg = Extensions.Extensions.RadToDeg(Math.Atan2(-1d * arcRadius - (labelCenter.Y - m_lCenter.Y), labelCenter.X - m_lCenter.X - radius));
                labelAngleDeg = lineAngleDeg + 90 * (lineAngleDeg > 0 ? -1 : 1);
                bounds = m_renderingEngineContainer.m_rd.CalcRotatedRectBoundsRect(textSize.Size, labelAngleDeg, new PointFloat(0.5f, 0.5f), labelCenter);
                double labelDist = (ExtensionsClass.ToSizeVector(bounds) / 2f).Length();
                // The push direction comes from the line's LabelDirection: a negative Y moves the
                // label forward along the angle, and any other value moves it back.
                double ySign = line.LabelDirection.Y < 0 ? 1 : -1;
                labelCenter.X += (float)(labelDist * Math.Sin(Extensions.Extensions.DegToRad(lineAngleDeg)) * ySign);
                labelCenter.Y += (float)(labelDist * Math.Cos(Extensions.Extensions.DegToRad(lineAngleDeg)) * ySign);
                bounds = ExtensionsClass.CenterAt(bounds, labelCenter);
            }
            labelCenter = ExtensionsClass.GetCenter(bounds);

            //If label is outside the view, move it along the arc into the view
            if (!view.Contains(bounds))
            {
                // Same relocation as in GetTickAndLabelData, but the angle comes from AngleToPoint
                // negated. The visibility test runs before the bounds are recomputed, so a hidden
                // label skips that work.
                labelCenter = ExtensionsClass.Nearest(ExtensionsClass.IntersectCircle(ExtensionsClass.Deflate(view, ExtensionsClass.ToExtentVector(textSize).Length()), arcCenter, Math.Abs(arcRadius)), labelCenter);
                lineAngleDeg = Extensions.Extensions.RadToDeg(arcCenter.AngleToPoint(labelCenter, false)) * -1;
                labelAngleDeg = lineAngleDeg + 90 * (lineAngleDeg > 0 ? -1 : 1);
                visible = labelCenter.DistanceCbSquareTo(m_lCenter) < Math.Pow(radius, 2);
                if (visible)
                {
                    bounds = m_renderingEngineContainer.m_rd.CalcRotatedRectBoundsRect(textSize.Size, labelAngleDeg, new PointFloat(0.5f, 0.5f), labelCenter);
                    labelCenter = ExtensionsClass.GetCenter(bounds);
                }
            }

            if (visible)
            {
                // The measurement result is discarded; the item uses the bounds computed above.
                m_renderingEngineContainer.m_measureText.Invoke(labelText, font);
                item = new BatchTextDrawItem(line, null, labelText, labelCenter, ExtensionsClass.ToRenderingFont(m_labelsFont), labelColor, Alignment.Center, Alignment.Center, labelAngleDeg, ref bounds);
            }

            return item;
        }

        /// <summary>
        /// Draws immediately instead of caching, and disposes the draw data right after drawing.
        /// </summary>
        private void DrawDebugLine(PointFloat p1, PointFloat p2, ColorRD color)
        {
            DrawData dd = MakeDebugLine(p1, p2, color);
            m_View.m_renderingEngineContainer.m_rd.DrawWithDrawData(dd);
            dd.Dispose();
        }

        private DrawData MakeDebugLine(PointFloat p1, PointFloat p2, ColorRD color)
        {
            PointFloat[] points = new PointFloat[] { p1, p2 };
            // The debug line is 5 pixels wide, and the colour is passed as ARGB.
            return m_View.m_renderingEngineContainer.m_rd.MakeLineDrawData(points, false, 5f, unchecked((LinePattern)(-1)), 1, Arction.RenderingDefinitions.LineAntialias.Normal, color.ToArgb(), LineJointMitering._1x, false, false);
        }

        #endregion

        #region Div Label Computation

        /// <summary>
        /// Lays out the horizontal axis line through the chart centre and the rectangles that other
        /// code reads: the axis rectangle, whose height lifts real labels, and the scale nib
        /// rectangle at the right end. It returns early on missing references, a hidden axis or a
        /// length below 1, and clears m_bRecalcAxisLabels only when it completes.
        /// </summary>
        internal virtual void ComputeAxisLineLabels()
        {
            //Check invalid ref stats
            if (CheckIfInvalidRefAndComplain(m_renderingEngineContainer) ||
                CheckIfInvalidRefAndComplain(m_View))
            {
                return;
            }

            //Set font for measurement
            m_renderingEngineContainer.m_measureText.Invoke(Lcl.GetStrAsIs(85319), m_labelsFont);

            // Despite its name, this value is the full line length, split half to each side of the
            // centre.
            double cCircleRadius = m_dSmithXAxisLength;

            if (!m_bVisible ||
                cCircleRadius < 1)
            {
                return;
            }

            PointFloat[] vertices = new PointFloat[2];

            //Real values centered in the middle of the view
            double width = cCircleRadius;
            double bottom_y = 0;

            // With centre (300, 200) and length 400, the line runs from (100, 200) to (500, 200).
            vertices[0] = new PointFloat((float)(m_lCenter.X - width / 2), (float)m_lCenter.Y);
            vertices[1] = new PointFloat((float)(m_lCenter.X + width / 2), (float)m_lCenter.Y);

            // The rectangle starts at the centre (100 + 200 = 300 in that example), spans the full
            // length, and is as tall as the axis thickness.
            m_polarCenterRing_AttachTo_m_polarRingRect = new RectangleRD(vertices[0].X + ((float)width / 2f), vertices[0].Y, (float)width, (float)m_iAxisThickness);
            PointFloat p = new PointFloat(m_polarCenterRing_AttachTo_m_polarRingRect.X, m_polarCenterRing_AttachTo_m_polarRingRect.Y);
            // bottom_y is 0, so this rotation and the one below are given an angle of 0.
            AxisRoundBase.RotatePoint(m_lCenter, ref p, bottom_y);
            m_polarCenterRing_AttachTo_m_polarRingRect.Location = new PointFloat(p.X, p.Y);

            float w = (float)m_scaleNib.m_size.m_dWidth;
            float h = (float)m_scaleNib.m_size.m_dHeight;
            // The nib rectangle is centred horizontally on the right end of the line and shifted
            // down by half its height minus 2 pixels.
            PointFloat p2 = new PointFloat(vertices[1].X - (w / 2f), vertices[1].Y + (h / 2f) - 2f);
            AxisRoundBase.RotatePoint(m_lCenter, ref p2, bottom_y);
            m_polarCenterRing_Img_m_ScaleNib_150ohm_rect = new RectangleRD(p2.X, p2.Y, w, h);
            m_dAngleScaleNib = MathRoutines.RadiansAsDegrees(bottom_y);

            // The previous line draw data is deleted before it is replaced, so each call keeps a
            // single handle.
            ExtensionsClass.DeleteHandle(m_polarCenterRing_AttachTo_m_polarCenterRectCoords);
            m_polarCenterRing_AttachTo_m_polarCenterRectCoords = m_renderingEngineContainer.m_rd.MakeLineDrawData(vertices,
                                                                                                                         true,
                                                                                                                         (float)m_iAxisThickness,
                                                                                                                         unchecked((LinePattern)(-1)),
                                                                                                                         1,
                                                                                                                         Arction.RenderingDefinitions.LineAntialias.None,
                                                                                                                         m_colorAxis.ToArgb(),
                                                                                                                         LineJointMitering._1x,
                                                                                                                         true, false);

            m_bRecalcAxisLabels = false;
        }

        /// <summary>
        /// Builds a number format string from a step size fraq. It finds the decade above fraq by
        /// growing prefix, snaps the step to 0.1, 0.2, 0.5 or 1 of that decade, and then either
        /// picks a format for large values or appends decimal places for small steps.
        /// </summary>
        private string GetLabel(double fraq)
        {
            double v = System.Math.Log10(fraq);
            double power = v / 10;
            // The cast truncates toward zero, so 0.03 (log -1.52) gives -1 and 3 (log 0.48) gives
            // 0.
            int ipower = (int)v;
            double prefix = System.Math.Pow(10, ipower - 1);
            bool negative = ipower < 0;
            if (negative) ipower = -ipower;
            string format = Lcl.GetStrAsIs(85314);

            int i = 0;
            while (true)
            {
                // The multiplier grows with i, so prefix is scaled by 1, then 10, then 100. For
                // fraq 3, prefix goes 0.1, 1, then 100; 3 < 100 ends the loop, and 3 < 10 sets
                // power to 10.
                prefix *= System.Math.Pow(10, i);
                if (fraq < prefix)
                {
                    if (fraq < prefix * 0.1)
                    {
                        power = (prefix * 0.1);
                    }
                    else if (fraq < prefix * 0.2)
                    {
                        power = (prefix * 0.2);
                    }
                    else if (fraq < prefix * 0.5)
                    {
                        power = (prefix * 0.5);
                    }
                    else
                    {
                        power = (prefix * 1);
                    }
                    break;
                }
                i++;
            }
            if (fraq < 1) ipower++;
            double logRealMin = Math.Log10(Math.Abs((m_dMinRealVal)));
            double logRealMax = Math.Log10(Math.Abs((m_dMaxRealVal)));

            // When the step's power or either axis limit reaches 10^6, the format is chosen so
            // that neighbouring labels at both ends of the range stay distinct.
            if (ipower >= 6 || logRealMin >= 6 || logRealMax >= 6)
            {
                format = Lcl.GetStrAsIs(85312);
                // min is moved up by one step and rounded down to a multiple of it; max then lies
                // a whole number of steps above min.
                double min = ((m_dMinRealVal) + power) - ((m_dMinRealVal) + power) % power;
                int count = (int)(((m_dMaxRealVal) - (m_dMinRealVal)) / power);
                double max = min + (count * power);

                string div1 = min.ToString(format);
                string div2 = (min + power).ToString(format);
                string div3 = max.ToString(format);
                string div4 = (max - power).ToString(format);

                // If the first two or the last two labels print the same, the format is extended
                // up to 12 times until both pairs differ. A negative log of the lower limit adds
                // one more extension when that happens.
                if (div1 == div2 || div3 == div4)
                {
                    format = Lcl.GetStrAsIs(85321);
                    for (i = 0; i < 12; i++)
                    {
                        div1 = min.ToString(format + Lcl.GetStrAsIs(85332));
                        div2 = (min + power).ToString(format + Lcl.GetStrAsIs(85332));
                        div3 = max.ToString(format + Lcl.GetStrAsIs(85332));
                        div4 = (max - power).ToString(format + Lcl.GetStrAsIs(85332));
                        if (div1 != div2 && div3 != div4)
                        {
                            if (logRealMin < 0)
                            {
                                format += Lcl.GetStrAsIs(85314);
                            }
                            format += Lcl.GetStrAsIs(85332);
                            return format;
                        }
                        format += Lcl.GetStrAsIs(85314);
                    }
                    format += Lcl.GetStrAsIs(85332);
                }
                return format;
            }

            // Steps below one, or below 0.5, get piece 85328 and then one piece 85314 per unit of
            // ipower, so smaller steps show more digits.
            if (negative || fraq < 0.5)
            {
                format += Lcl.GetStrAsIs(85328);
                for (i = 0; i < ipower; i++) format += Lcl.GetStrAsIs(85314);
            }
            return format;
        }

        #endregion

        #endregion

        /// <summary>
        /// Selects which grid options and which value sign convention apply; NONE makes the
        /// list-building Handle return empty results.
        /// </summary>
        internal enum GridPropertiesSmithType : int
        {
            REAL = 0,
            IMG = 1,
            NONE = 2,
        }
    }
}
