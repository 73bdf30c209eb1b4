/*
 * Lays out the amplitude scale of a polar view around the precomputed center tmCenterPreCalced.
 * ReconstructAmplitudeGrid builds concentric major and minor grid circles and then rebuilds the
 * angular grid. ReLayoutAmplitudeScale builds the axis line along a rotated ray from the center,
 * plus tick marks, drag-nib rectangles at both ends and rotated value labels. Both treat
 * fTotalAxisLength as a diameter and divide it by the inner-circle percentage, m_iGridDivCount and
 * m_iMinorDivCount. They pass the resulting geometry to MakeArcSectorDrawData and
 * MakeLineDrawData, disposing the DrawData of the previous build first.
 * GetAmplitudeSteppingTextFmt picks the label number format when auto formatting is on. The
 * constructor taking a ViewPolar clears the angular-main flag on axes already in that view, while
 * the internal constructor sets it.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows;
using Arction.RenderingEngine;
using Arction.RenderingDefinitions;
using Arction.Wpf.ChartingMVVM.Extensions;
using Arction.Wpf.ChartingMVVM.Views.ViewPolar;
using TypeConverter = Arction.Wpf.ChartingMVVM.TypeConverters.GeneralTypeConverter;

namespace Arction.Wpf.ChartingMVVM.Axes
{
    [Serializable]
    [TypeConverter(typeof(TypeConverter))]
    [Description("Polar axis class.")]
    public class AxisPolar : AxisPolarBase
    {
        #region CTOR

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="owner"></param>
        public AxisPolar(ViewPolar owner) : 
            base(owner)
        {
            if (null != owner)
            {
                // Clears the angular-main flag on every axis already listed in the owner view.
                foreach (AxisPolar oO in owner.m_listAxesPolar)
                {
                    oO.m_axisAngularMain = false;
                }
            }
        }

        /// <summary>
        /// This constructor is used to create private axis that are not user available, used for multiple  axes
        /// </summary>
        /// <param name="owner"></param>
        /// <param name="bCreatePrivateAxis">If set to true, then private axis is created. This is user not available axis. This value is not used.</param>
        internal AxisPolar(ViewPolarBase owner, bool bCreatePrivateAxis)
            : base(owner)
        {
            // Axes built through this constructor start as the angular-main axis.
            m_axisAngularMain = true;
        }

        /// <summary>
        /// Default constructor
        /// </summary>
        public AxisPolar() : base()
        {
        }
        #endregion CTOR

        #region Private classes
        /// <summary>
        /// The old major and minor arc lists are disposed and set to null first, so a hidden axis,
        /// a diameter below one pixel or an invisible major grid leaves both lists null. For the
        /// hidden and too-small cases, the method returns before reaching RebuildAngularGrid.
        /// </summary>
        internal void ReconstructAmplitudeGrid()
        {
            if (CheckIfInvalidRefAndComplain(m_LightningChartBase)
                || CheckIfInvalidRefAndComplain(m_LightningChartBase.m_rd))
            {
                return;
            }

            ExtensionsClass.DisposeAllAndClear(m_drawDataGrid_Mjr_arcs);
            m_drawDataGrid_Mjr_arcs = null;
            ExtensionsClass.DisposeAllAndClear(m_drawDataGrid_Mnr_arcs);
            m_drawDataGrid_Mnr_arcs = null;

            double cxDiameter = fTotalAxisLength;

            if (!m_bVisible)
            {
                return;
            }

            if (cxDiameter < 1)
            {
                return;
            }

            //major
            if ((null != m_majorGrid) &&
                m_majorGrid.m_bVisible)
            {
                m_drawDataGrid_Mjr_arcs = new List<DrawData>();
                m_drawDataGrid_Mnr_arcs = new List<DrawData>();

                // Major rings are spaced evenly between the outer diameter and the inner circle's
                // diameter. Example: diameter 400, inner percentage 10 and four divisions give
                // (400 - 40) / 4 = 90, so arcs m = 0..3 have radii 200, 155, 110 and 65. The loop
                // stops before the inner circle itself, which would have radius 20.
                double cxDistanceBetweenMajorDivisions = (cxDiameter - m_innerCircleRadiusPercentage * cxDiameter / 100) / m_iGridDivCount;

                for (int m = 0; m < m_iGridDivCount; ++m)
                {
                    PointFloat[] pFArcPolylineCoordinates = null;
                    RectangleRD rArcSectorBoundingRect = new RectangleRD();
                    DrawData dd = null;

                    // A full circle from 0 to 2π around the center, whose radius is half the
                    // diameter remaining after m division steps.
                    m_LightningChartBase.m_rd.MakeArcSectorDrawData(tmCenterPreCalced, 0, 2.0 * Math.PI,
                        0.0, 0.0,
                        ((cxDiameter - (m * cxDistanceBetweenMajorDivisions)) / 2.0),
                        m_majorGrid.m_colorRD,  m_majorGrid.m_colorRD,  m_majorGrid.m_dLineWidth,
                        false, ExtensionsClass.ToRenderingLinePattern(m_majorGrid.Pattern), m_majorGrid.m_iPatternScale, ref pFArcPolylineCoordinates, ref rArcSectorBoundingRect, ref dd);

                    m_drawDataGrid_Mjr_arcs.Add(dd);
                    
                    ///Adding in minor divisions.
                    if ((null != m_minorGrid) &&
                        m_minorGrid.m_bVisible)
                    {

                        // Minor rings split each major step into m_iMinorDivCount parts, and i
                        // starts at 1 so no ring lands on the major arc. With a major step of 90
                        // and 5 minor divisions the remainder is 18, so for m = 0 the minor
                        // diameters are 382, 364, 346 and 328. Minor rings are built only inside
                        // the visible-major branch.
                        double cxRemainder = (double)cxDistanceBetweenMajorDivisions / (double)m_iMinorDivCount;

                        for (int i = 1; i < m_iMinorDivCount; ++i)
                        {
                            double cxMinorGridWidth = cxDiameter - m * cxDistanceBetweenMajorDivisions - i * cxRemainder;
                            // Only a positive diameter produces a ring.
                            if (0.0 < cxMinorGridWidth)
                            {
                                PointFloat[] pFArcPolylineCoordinates1 = null;
                                RectangleRD rArcSectorBoundingRect1 = new RectangleRD();
                                DrawData dd1 = null;

                                m_LightningChartBase.m_rd.MakeArcSectorDrawData(tmCenterPreCalced, 0, 2.0 * Math.PI, 
                                    0.0, 0.0, (cxMinorGridWidth / 2.0) , m_minorGrid.m_colorRD, m_minorGrid.m_colorRD, m_minorGrid.m_dLineWidth,
                                    false, ExtensionsClass.ToRenderingLinePattern(m_minorGrid.Pattern), m_minorGrid.m_iPatternScale, ref pFArcPolylineCoordinates1, ref rArcSectorBoundingRect1, ref dd1);

                                m_drawDataGrid_Mnr_arcs.Add(dd1);
                            }
                        }
                    }
                }
            }

            // Reached once the visibility and size checks pass, whether or not a major grid was
            // built.
            RebuildAngularGrid();
        }

        /// <summary>
        /// The margin is twice the sum of outer margin, label text height, major tick length (only
        /// when a major tick style exists), axis thickness and inner margin. Example: 5 + 12 + 6 +
        /// 2 + 5 = 30 gives 60.
        /// </summary>
        internal void InitMarginCalc(float fTextHeight)
        {
            if (null != m_majorTickStyle)
            {
                totalMargin = (float)(m_iMarginOuter + fTextHeight + m_majorTickStyle.m_iLineLength + m_iAxisThickness + m_iMarginInner) *2;
            }
            else
            {
                totalMargin = (float)(m_iMarginOuter + fTextHeight + m_iAxisThickness + m_iMarginInner) *2;
            }
        }

        internal virtual void ReLayoutAmplitudeScale()
        {
            #region Input validation
            // The previous axis line and tick draw data are released before validation, so an
            // early return leaves none of them behind.
            DrawData.DisposeAndNull(ref m_drawDataAxisLinePrimary);
            DrawData.DisposeAndNull(ref m_drawDataTickMajor);
            DrawData.DisposeAndNull(ref m_drawDataTickMinor);

            if (CheckIfInvalidRefAndComplain(m_LightningChartBase)
               || CheckIfInvalidRefAndComplain(m_View))
            {
                return;
            }
            #endregion

            // A sample label is measured with the label font, and its height feeds the margin
            // calculation below.
            m_rectTextMeasured = m_LightningChartBase.m_measureTextArea.Invoke(Texts.SAMPLE_LABEL, m_labelsFont);

            //Spin off width used for labels - needed for proper margin calculation later
            InitMarginCalc(m_rectTextMeasured.Height);

            double cxDiameter = fTotalAxisLength;

            if (!m_bVisible ||
                cxDiameter < 1)
            {
                return;
            }

            PointFloat[] pfAxisPolyline = new PointFloat[2];

            // Each tick mark takes two points. Major ticks number one more than the divisions, so
            // 4 divisions give 5 ticks and 10 points. Minor ticks are m_iMinorDivCount - 1 per
            // division, so 4 divisions with 5 minor divisions give 4 x 4 x 2 = 32 points.
            PointFloat[] pfTickMarkArrayMajor = new PointFloat[(m_iGridDivCount + 1) * 2];

            PointFloat[] pfTickMarkArrayMinor = new PointFloat[m_iGridDivCount * (m_iMinorDivCount - 1) * 2];

            //Setup displayed amplitude values
            double cxAmplitudeValuesRange = m_dMaxAmplitude - m_dMinAmplitude;

            // The inner radius is the diameter times the percentage over 200. Example: diameter
            // 400 and 10 percent give an inner radius of 20 and an axis length of 200 - 20 = 180.
            // With 4 divisions that is 45 pixels per major division, and an amplitude range of 0
            // to 100 gives a label step of 25.
            double cxInnerRadius = cxDiameter * m_innerCircleRadiusPercentage / 200.0;
            double cxAxisLength = cxDiameter / 2.0 - cxInnerRadius;
            double cxDistanceBetweenMajorDivisions = cxAxisLength / m_iGridDivCount;
            double cxAmplitudeLabelValueStep = cxAmplitudeValuesRange / m_iGridDivCount;

            // The axis is first laid out horizontally to the right of the center, from the inner
            // radius to the outer radius, and rotated later.
            pfAxisPolyline[0] = new PointFloat((float)(tmCenterPreCalced.X + cxInnerRadius), (float)(tmCenterPreCalced.Y));
            pfAxisPolyline[1] = new PointFloat((float)(tmCenterPreCalced.X + cxInnerRadius + cxAxisLength), (float)(tmCenterPreCalced.Y));

            // The axis rectangle is anchored at the unrotated axis midpoint with the axis length
            // as width and the thickness as height. Only its location is then rotated about the
            // center.
            m_amplitudeAxisRectCalculated = new RectangleRD(pfAxisPolyline[0].X + (float)cxAxisLength / 2.0f, pfAxisPolyline[0].Y, 
                (float)cxAxisLength, (float)m_iAxisThickness);

            double cxAxisRenderedRotationAngle = m_dAmplitudeAxisRenderedAngleRad;

            PointFloat pfrotateAround = new PointFloat(m_amplitudeAxisRectCalculated.X, m_amplitudeAxisRectCalculated.Y);

            AxisRoundBase.RotatePoint(tmCenterPreCalced, ref pfrotateAround, cxAxisRenderedRotationAngle);

            m_amplitudeAxisRectCalculated.Location = pfrotateAround;

            float cxDragNibWidth = (float)m_scaleNib.m_size.m_dWidth;
            float cxDragNibHeight = (float)m_scaleNib.m_size.m_dHeight;

            // Each nib rectangle sits half a nib width inside its end of the unrotated axis and is
            // then rotated with it.
            PointFloat pfMinPos = new PointFloat(pfAxisPolyline[0].X + cxDragNibWidth / 2.0f,
                                                 pfAxisPolyline[0].Y + cxDragNibHeight / 2.0f - 2);

            AxisRoundBase.RotatePoint(tmCenterPreCalced, ref pfMinPos, cxAxisRenderedRotationAngle);

            RectangleRD rMin = new RectangleRD(pfMinPos.X,
                                               pfMinPos.Y,
                                               cxDragNibWidth,
                                               cxDragNibHeight);

            PointFloat pfMaxPos = new PointFloat(pfAxisPolyline[1].X - cxDragNibWidth / 2.0f,
                                                 pfAxisPolyline[1].Y + cxDragNibHeight / 2.0f - 2);
            AxisRoundBase.RotatePoint(tmCenterPreCalced, ref pfMaxPos, cxAxisRenderedRotationAngle);

            RectangleRD rMax = new RectangleRD(pfMaxPos.X,
                                               pfMaxPos.Y,
                                               cxDragNibWidth,
                                               cxDragNibHeight);

            // With reversed amplitude the minimum nib takes the outer end and the maximum nib the
            // inner end.
            if (m_bAmplitudeReversed)
            {
                m_scaleNib_calculatedMinPos = rMax;
            }
            else
            {
                m_scaleNib_calculatedMinPos = rMin;
            }

            if (m_bAmplitudeReversed)
            {
                m_scaleNib_calculatedMaxPos = rMin;
            }
            else
            {
                m_scaleNib_calculatedMaxPos = rMax;
            }


            // The axis endpoints are rotated only now, after their unrotated coordinates were used
            // for the nib positions.
            AxisRoundBase.RotatePoint(tmCenterPreCalced, ref pfAxisPolyline[0], cxAxisRenderedRotationAngle);
            AxisRoundBase.RotatePoint(tmCenterPreCalced, ref pfAxisPolyline[1], cxAxisRenderedRotationAngle);

            // The rotation angle is kept in degrees for the nib.
            m_dAngleScaleNib = MathRoutines.RadiansAsDegrees(cxAxisRenderedRotationAngle);

            int _tickIndex = 0;
            ExtensionsClass.DisposeAllAndClear(m_batchDrawItems_tickLabels);

            float cyTickXpos = 0;
            float cyTickYpos = 0;

            // The loop bound lies half a step past the maximum amplitude, so floating-point drift
            // from repeated additions does not drop the last tick. The array-size test still caps
            // the count at m_iGridDivCount + 1.
            double _cxPosition = m_dMaxAmplitude + cxAmplitudeLabelValueStep / 2;
            
            int drawDataTCount = pfTickMarkArrayMajor.Length;

            // Before rotation each tick runs from centerY minus the offset to that point plus the
            // tick length. Near starts half an axis thickness below the line and extends away from
            // it, with labels then placed in +Y. Far ends half a thickness above the line. Center
            // straddles the line. In every case other than Near, labels go in -Y.
            double tickAndTextBoundsOffset = 0;
            double offsetLength = 0;
            float labelDirection = -1f;
            if (null != m_majorTickStyle)
            {
                offsetLength = m_majorTickStyle.m_iLineLength;

                switch (m_majorTickStyle.m_enumAlignment)
                {
                    case Alignment.Near:
                        tickAndTextBoundsOffset = -m_iAxisThickness / 2;
                        labelDirection = 1f;
                        break;
                    case Alignment.Far:
                        tickAndTextBoundsOffset = offsetLength + m_iAxisThickness / 2;
                        break;
                    case Alignment.Center:
                        tickAndTextBoundsOffset = offsetLength / 2;
                        break;
                }

            }

            double minorTickAndTextBoundsOffset = 0;
            double minorTickLineLength = 0;
            // Minor ticks use the same alignment offsets as major ticks but have no label
            // direction.
            if (null != m_minorTickStyle)
            {
                minorTickLineLength = m_minorTickStyle.m_iLineLength;

                switch (m_minorTickStyle.m_enumAlignment)
                {
                    case Alignment.Near:
                        minorTickAndTextBoundsOffset += -m_iAxisThickness / 2;
                        break;
                    case Alignment.Far:
                        minorTickAndTextBoundsOffset += minorTickLineLength + m_iAxisThickness / 2;
                        break;
                    case Alignment.Center:
                        minorTickAndTextBoundsOffset += minorTickLineLength / 2;
                        break;
                }

            }

            RectangleRD chartRectangle = m_View.m_rRectangleViewBounds;

            if( (null != m_majorTickStyle && m_majorTickStyle.m_bVisible) ||
                m_bAmplitudeLabelsVisible )
            {
                int _minorTick_index = 0;
                // Minor tick spacing in pixels, 45 / 5 = 9 in the running example.
                float currentMinorTickStep = (float)cxDistanceBetweenMajorDivisions / (float)m_iMinorDivCount;

                // The default format applies unless labels are visible and auto formatting is on,
                // in which case the format comes from the amplitude step.
                string amplitudeStringFormat = Texts.AMPLITUDE_AXIS_FORMAT_DEFAULT;
                if (m_bAmplitudeLabelsVisible)
                {
                    if(m_bAutoFormatLabels)
                    {
                        amplitudeStringFormat = GetAmplitudeSteppingTextFmt(cxAmplitudeLabelValueStep);
                    }
                }
                for (double dAmplitude = m_dMinAmplitude;
                    dAmplitude <= _cxPosition && (_tickIndex * 2) < drawDataTCount;
                    dAmplitude += cxAmplitudeLabelValueStep, ++_tickIndex)
                {
                    // Tick X counts from the outer end when reversed and from the inner end
                    // otherwise. In the example, tick 1 lies at center + 20 + 45 normally and at
                    // center + 20 + 180 - 45 when reversed.
                    float cxTickX = (float)(tmCenterPreCalced.X + cxInnerRadius + cxAxisLength - _tickIndex * cxDistanceBetweenMajorDivisions);
                    float cxTickX2 = (float)(tmCenterPreCalced.X + cxInnerRadius + _tickIndex * cxDistanceBetweenMajorDivisions);

                    cyTickXpos = m_bAmplitudeReversed ? cxTickX : cxTickX2;
                    cyTickYpos = (float)(tmCenterPreCalced.Y - tickAndTextBoundsOffset);

                    if (null != m_majorTickStyle
                        && m_majorTickStyle.m_bVisible)
                    {
                        pfTickMarkArrayMajor[_tickIndex * 2] = new PointFloat(cyTickXpos, cyTickYpos);
                        pfTickMarkArrayMajor[_tickIndex * 2 + 1] = new PointFloat(cyTickXpos, (float)cyTickYpos + (float)offsetLength);

                        AxisRoundBase.RotatePoint(tmCenterPreCalced, ref pfTickMarkArrayMajor[_tickIndex * 2], cxAxisRenderedRotationAngle);
                        AxisRoundBase.RotatePoint(tmCenterPreCalced, ref pfTickMarkArrayMajor[_tickIndex * 2 + 1], cxAxisRenderedRotationAngle);
                    }

                    // Minor ticks follow each major tick except the last and step toward the next
                    // major tick, downward in X when reversed. _minorTick_index fills
                    // pfTickMarkArrayMinor continuously across major ticks.
                    if (null != m_minorTickStyle
                        && m_minorTickStyle.m_bVisible
                        && (_tickIndex + 1) * 2 < drawDataTCount)
                    {
                        float currentIndex;
                        if(m_bAmplitudeReversed)
                        {
                            currentIndex = cyTickXpos - currentMinorTickStep;
                        }
                        else
                        {
                            currentIndex = cyTickXpos + currentMinorTickStep;                          
                        }
                        float currentPointer = (float)(tmCenterPreCalced.Y - minorTickAndTextBoundsOffset);
                        for (int i = 0; i < m_iMinorDivCount - 1; ++i)
                        {
                            pfTickMarkArrayMinor[_minorTick_index * 2] = new PointFloat(currentIndex, currentPointer);
                            pfTickMarkArrayMinor[_minorTick_index * 2 + 1] = new PointFloat(currentIndex, currentPointer + m_minorTickStyle.m_iLineLength);

                            AxisRoundBase.RotatePoint(tmCenterPreCalced, ref pfTickMarkArrayMinor[_minorTick_index * 2], cxAxisRenderedRotationAngle);
                            AxisRoundBase.RotatePoint(tmCenterPreCalced, ref pfTickMarkArrayMinor[_minorTick_index * 2 + 1], cxAxisRenderedRotationAngle);

                            if (m_bAmplitudeReversed)
                            {
                                currentIndex -= currentMinorTickStep;
                            }
                            else
                            {
                                currentIndex += currentMinorTickStep; 
                            }
                            ++_minorTick_index;
                        }
                    }

                    if (m_bAmplitudeLabelsVisible)
                    {
                        string cyLabelStr = dAmplitude.ToString(amplitudeStringFormat);
                        // With auto formatting off, the formatted text is handed to ValueToString
                        // in an event-args object, and whatever ValueAsString holds afterwards
                        // becomes the label.
                        if (!m_bAutoFormatLabels)
                        {
                            SupplyCustomAmplitudeStringEventArgs arg = new SupplyCustomAmplitudeStringEventArgs();
                            arg.ValueAsString = cyLabelStr;
                            arg.Value = dAmplitude;
                            ValueToString(arg);
                            cyLabelStr = arg.ValueAsString;
                        }

                        //MEASURE TEXT
                        RectangleRD cxTextRect;
                        SharedFont cur_font = m_labelsFont;
                        cxTextRect = m_LightningChartBase.m_measureTextArea.Invoke(cyLabelStr, cur_font);

                        // The label center starts from the tick's midpoint and moves by gap plus
                        // half the text height plus half the tick length along labelDirection,
                        // then rotates with the axis. Example: tick Y 100, tick length 6, gap 4,
                        // text height 12 and direction -1 give 100 + 3 - (4 + 6 + 3) = 90.
                        PointFloat pfCord = new PointFloat(cyTickXpos,
                            (float)(cyTickYpos + offsetLength / 2 + (m_dLabelTickGap + cxTextRect.Height / 2 + offsetLength / 2) * labelDirection));
                        AxisRoundBase.RotatePoint(tmCenterPreCalced, ref pfCord, cxAxisRenderedRotationAngle);

                        cxTextRect = ExtensionsClass.Extend(cxTextRect, pfCord);

                        //CALCULATE ANGLE
                        double cxTextRotationAngle = Extensions.Extensions.RadToDeg(cxAxisRenderedRotationAngle) + m_dAmplitudeLabelsAngle;

                        // The text angle is the axis angle in degrees plus the extra label angle,
                        // and the bounds are recomputed for text rotated about its center.
                        cxTextRect = m_LightningChartBase.m_rd.CalcRotatedRectBoundsRect(cxTextRect.Size, cxTextRotationAngle, new PointFloat(0.5f, 0.5f), pfCord);

                        // A label whose rotated bounds leave the view is moved. The view is shrunk
                        // by half the text size on each side, FindIntersection and
                        // PolarToCartesian give a new position from that rectangle and the tick's
                        // distance to the center, and the angle is recomputed from the direction
                        // of that point.
                        if (!chartRectangle.Contains(cxTextRect))
                        {
                            RectangleRD restrictedRect = 
                                new RectangleRD(chartRectangle.X + cxTextRect.Width / 2.0f,
                                                chartRectangle.Y + cxTextRect.Height / 2.0f,
                                                chartRectangle.Width - cxTextRect.Width,
                                                chartRectangle.Height - cxTextRect.Height);

                            double hypotenuse =   Math.Abs(cyTickXpos - tmCenterPreCalced.X);
                            //point must be on actual line (and not just elipse)
                            pfCord = ExtensionsClass.PolarToCartesian(ExtensionsClass.FindIntersection(restrictedRect, tmCenterPreCalced, hypotenuse), pfCord);
                            cxTextRotationAngle = Extensions.Extensions.RadToDeg((pfCord - tmCenterPreCalced).Angle * -1) + AmplitudeLabelsAngle;
                        }

                        // Adding 1800, which is five full turns, before the modulo maps angles
                        // down to -1800 into 0..360, e.g. -30 becomes 330. Angles strictly between
                        // 90 and 270 are then turned by 180, e.g. 120 becomes 300.
                        cxTextRotationAngle = (cxTextRotationAngle + 1800) % 360;

                        //because we need 0-90 and 270-360 only
                        if (cxTextRotationAngle > 90 && cxTextRotationAngle < 270)
                        {
                            cxTextRotationAngle += 180;
                            cxTextRotationAngle = cxTextRotationAngle % 360;
                        }

                        // Label text takes the major grid's label color.
                        ColorRD cyFontColor = m_majorGrid.m_labelsColorRD;

                        BatchTextDrawItem cBatchTextDrawItem = new BatchTextDrawItem(
                            m_majorTickStyle, // Used to identify t in when DrawItem is placed in list, and when unsubscibing
                            null,
                            cyLabelStr,
                            pfCord,
                            ExtensionsClass.GetFontHandle(cur_font),
                            cyFontColor,
                            Arction.RenderingDefinitions.Alignment.Center,
                            Arction.RenderingDefinitions.Alignment.Center,
                            cxTextRotationAngle, ref cxTextRect);

                        m_batchDrawItems_tickLabels.Add(cBatchTextDrawItem);
                    }
                }
            }

            // The axis line is a continuous two-point polyline drawn with the axis thickness and
            // line color.
            ExtensionsClass.SafeDispose(m_drawDataAxisLinePrimary);
            m_drawDataAxisLinePrimary = m_LightningChartBase.m_rd.MakeLineDrawData(pfAxisPolyline, true, (float)m_iAxisThickness,
                                                                                    Arction.RenderingDefinitions.LinePattern.Continue, 1, Arction.RenderingDefinitions.LineAntialias.Off,
                                                                                    m_colorLine.ToArgb(), Arction.RenderingDefinitions.LineJointMitering.MITER_CUT, true, false);

            // Tick draw data are built only for visible styles; otherwise the fields stay null
            // from the disposal at the start.
            if (null != m_majorTickStyle && m_majorTickStyle.m_bVisible)
            {
                ExtensionsClass.SafeDispose(m_drawDataTickMajor);
                m_drawDataTickMajor = m_LightningChartBase.m_rd.MakeLineDrawData(pfTickMarkArrayMajor, true, (float)m_majorTickStyle.TickMarkWidth,
                                                                                    Arction.RenderingDefinitions.LinePattern.Continue, 1, Arction.RenderingDefinitions.LineAntialias.Off,
                                                                                     m_majorTickStyle.m_colorRD.ToArgb(), Arction.RenderingDefinitions.LineJointMitering.MITER_CUT, true, false);
            }

            if (null != m_minorTickStyle && m_minorTickStyle.m_bVisible)
            {
                ExtensionsClass.SafeDispose(m_drawDataTickMinor);
                m_drawDataTickMinor = m_LightningChartBase.m_rd.MakeLineDrawData(pfTickMarkArrayMinor, true, (float)m_minorTickStyle.TickMarkWidth,
                                                                                    Arction.RenderingDefinitions.LinePattern.Continue, 1, Arction.RenderingDefinitions.LineAntialias.Off,
                                                                                    m_minorTickStyle.m_colorRD.ToArgb(), Arction.RenderingDefinitions.LineJointMitering.MITER_CUT, true, false);
            }

            // The flag is cleared only when the layout completes, so early returns leave it as it
            // was.
            axisZoomRangeSetupRequired = false;
        }
        #endregion

        #region Calc
        /// <summary>
        /// Builds a numeric format string for amplitude labels from the label step. It takes the
        /// integer part of log10(step) as a digit count and searches powers of ten for a 0.1, 0.2,
        /// 0.5 or 1 multiple above the step. It then returns either an "R"-based pattern for large
        /// values or a "0" pattern with decimal zeros.
        /// </summary>
        private string GetAmplitudeSteppingTextFmt(double cxStep)
        {
            double cxLog = Math.Log10(cxStep);
            double step = cxLog / 10.0;
            // The cast truncates toward zero: 0.25 has a log of -0.60 and gives rounding 0, while
            // 0.05 has a log of -1.30 and gives rounding -1.
            int rounding = (int)cxLog;

            double cxTemporaryStep = Math.Pow(10, rounding - 1);
            bool bZeroIndexSet = (rounding < 0);
            if (bZeroIndexSet)
            {
                rounding = -rounding;
            }

            string stringFormatFlags = "0";

            bool bKeepSearching = true;
            // The multiplier grows with i, so successive candidates are the start value times 1,
            // 10, 1000 and so on. The search ends at the first candidate above the step or when
            // the candidate overflows to infinity. Example: step 2.5 starts at 0.1, passes 0.1 and
            // 1, and stops at 100; since 2.5 < 10, step becomes 10.
            for (int i = 0; bKeepSearching; ++i)
            {
                cxTemporaryStep = Math.Pow(10, i) * cxTemporaryStep;

                if (double.IsInfinity(cxTemporaryStep))
                {
                    bKeepSearching = false;
                }
                else if (cxStep < cxTemporaryStep)
                {
                    if (cxStep < cxTemporaryStep * 0.1)
                    {
                        step = cxTemporaryStep * 0.1;
                    }
                    else if (cxStep < cxTemporaryStep * 0.2)
                    {
                        step = cxTemporaryStep * 0.2;
                    }
                    else if (cxStep < cxTemporaryStep * 0.5)
                    {
                        step = cxTemporaryStep * 0.5;
                    }
                    else
                    {
                        step = cxTemporaryStep * 1;
                    }
                    bKeepSearching = false;
                }
            }

            // A step below one needs one more decimal digit, so 0.25 ends with rounding 1 and 0.05
            // with rounding 2.
            if (cxStep < 1)
            {
                ++rounding;
            }

            // Log10 of a zero bound is negative infinity, which fails the >= 6 test below.
            double cxMinAmplitudeLog = Math.Log10(System.Math.Abs(m_dMinAmplitude));
            double cxMaxAmplitudeLog = Math.Log10(System.Math.Abs(m_dMaxAmplitude));

            // A large digit count, or a bound whose magnitude is 1,000,000 or more, switches to
            // "R"-based formatting.
            if (rounding >= 6
                || cxMinAmplitudeLog >= 6
                || cxMaxAmplitudeLog >= 6)
            {
                stringFormatFlags = "R";

                double dMinAmplitude;
                // Aligns the start to a multiple of step. Example: min 1,000,003 and step 10 give
                // 1,000,013 % 10 = 3 and a start of 1,000,010.
                dMinAmplitude = m_dMinAmplitude + step - (m_dMinAmplitude + step) % step;
                int iNumElementsFromMinToMaxAmplitude = (int)((m_dMaxAmplitude - m_dMinAmplitude) / step);
                double dHelperLatest = dMinAmplitude + iNumElementsFromMinToMaxAmplitude * step;

                string test0 = dMinAmplitude.ToString(stringFormatFlags);
                string test1 = (dMinAmplitude + step).ToString(stringFormatFlags);
                string test2 = dHelperLatest.ToString(stringFormatFlags);
                string test3 = (dHelperLatest - step).ToString(stringFormatFlags);
                // If the first two stepped values or the last two format to the same text, zeros
                // are appended to an "R0" pattern, at most 12 times, until both pairs differ. A
                // further zero is added when the minimum amplitude is below 1 in magnitude, and
                // the pattern returned ends with ".".
                if (test0 == test1 || test2 == test3)
                {
                    //Increase "R0" pattern
                    stringFormatFlags = "R0";
                    for (int i = 0; i < 12; ++i)
                    {
                        string test01 = dMinAmplitude.ToString(stringFormatFlags + ".");
                        test1 = (dMinAmplitude + step).ToString(stringFormatFlags + ".");
                        test2 = dHelperLatest.ToString(stringFormatFlags + ".");
                        test3 = (dHelperLatest - step).ToString(stringFormatFlags + ".");
                        if (test01 != test1 && test2 != test3)
                        {
                            if (cxMinAmplitudeLog < 0)
                            {
                                stringFormatFlags += "0";
                            }
                            stringFormatFlags += ".";
                            return stringFormatFlags;
                        }
                        //Keep searching full steps
                        stringFormatFlags += "0";
                    }
                    stringFormatFlags += ".";
                }

                return stringFormatFlags;
            }

            // Fractional steps get the separator text plus one "0" per rounding digit, so 0.05
            // yields "0", the separator and two zeros. A step of 2.5 stays "0".
            if (bZeroIndexSet || cxStep < 1)
            {
                stringFormatFlags += Texts.AMPLITUDE_AXIS_FORMAT_SEPARATOR_DEFAULT;
                for (int i = 0; i < rounding; ++i)
                {
                    stringFormatFlags += "0";
                }
            }
            return stringFormatFlags;
        }
        #endregion calc

    }
}
