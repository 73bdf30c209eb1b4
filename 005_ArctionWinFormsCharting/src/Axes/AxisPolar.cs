/*
 * Builds the cached draw data for a polar chart's amplitude side: concentric major and minor grid
 * circles, the radial amplitude axis line with its tick marks, value labels, and the screen
 * rectangles of its drag nibs. RebuildInnerGrid and RebuildAmplitudeAxis both read geometry kept
 * by the base class, chiefly the center point, m_dMaxAxisLength (used as a diameter), the
 * inner-circle percentage and the division counts. Both hand points to the renderer reached
 * through m_Axes.m_rd. RebuildAmplitudeAxis first measures a label height and stores the resulting
 * margin through SetMaxAmplitudeLabelHeightFloat, then lays the axis out along +X from the center
 * and rotates every point by the amplitude axis angle.
 */
using System.Drawing;
using System.ComponentModel;
using System;
using System.Collections.Generic;
using System.Xml.Serialization;
using Arction.RenderingDefinitions;
using Arction.RenderingEngine;
using Arction.WinForms.Charting.Views.ViewPolar;
using Arction.WinForms.Charting.TypeConverters;
using Arction.WinForms.Charting.Extensions;

namespace Arction.WinForms.Charting.Axes
{
    /// <summary>
    /// AxisPolar.
    /// </summary>
    [Serializable]
    [TypeConverterAttribute(typeof(GeneralTypeConverter))]
    [Description("Polar axis class.")]
    public class AxisPolar : AxisPolarBase
    {
        /// <summary>
        /// Constructor.
        /// </summary>
        public AxisPolar(ViewPolar owner)
            : base(owner)
        {
        }

        /// <summary>
        /// Constructor
        /// </summary>
        public AxisPolar()
            : base()
        {
        }


        #region Render methods.
        internal void RebuildInnerGrid()
        {
            // Without the axes and renderer nothing is rebuilt and the old circle lists stay as
            // they are.
            if (CheckIfInvalidRefAndComplain(m_Axes) || CheckIfInvalidRefAndComplain(m_Axes.m_rd))
                return;

            // Both circle caches are dropped before the visibility checks, so a hidden or tiny
            // axis ends with null lists.
            m_drawdataCircleGridlineMajor.DisposeAndNull();
            m_drawdataCircleGridlineMajor = null;

            m_drawdataCircleGridlineMinor.DisposeAndNull();
            m_drawdataCircleGridlineMinor = null;

            double fDiameterMax = (double)m_dMaxAxisLength;

            // On a hidden axis, or one below one unit across, this returns before
            // RebuildAngularGrid is called.
            if (!m_bVisible)
                return;

            if (fDiameterMax < 1) //if drawing too much small don't draw anything.
                return;

            if (m_majorGrid != null && m_majorGrid.m_bVisible)
            {
                m_drawdataCircleGridlineMajor = new System.Collections.Generic.List<DrawData>();
                m_drawdataCircleGridlineMinor = new System.Collections.Generic.List<DrawData>();

                // Major circles split the band between the inner circle and the outer edge,
                // measured in diameters. Example: length 200, inner 20 percent and 4 divisions
                // give a step of (200 - 40) / 4 = 40 and radii 100, 80, 60 and 40; the loop stops
                // before the inner circle itself.
                var fStepDiameter = (m_dMaxAxisLength - m_innerCircleRadiusPercentage * m_dMaxAxisLength / 100.0)/
                    m_iGridDivCount;
                for (int i = 0; i < m_iGridDivCount; i++)
                {
                    PointFloat[] pts = null;
                    RectangleRD rctBounds = new RectangleRD();
                    DrawData drawData = null;
                    this.m_Axes.m_rd.MakeArcSectorDrawData(
                        this.m_pointfCenter,
                        0,
                        2 * Math.PI,
                        0,
                        0,
                        (m_dMaxAxisLength - i * fStepDiameter) / 2.0,
                        this.m_majorGrid.m_colorRF,
                        this.m_majorGrid.m_colorRF,
                        this.m_majorGrid.m_dLineWidth,
                        false,
                        this.m_majorGrid.Pattern.CopyToRenderingDefinitionLinePattern(),
                        this.m_majorGrid.m_iPatternScale,
                        ref pts,
                        ref rctBounds,
                        ref drawData);

                    this.m_drawdataCircleGridlineMajor.Add(drawData);

                    //Minor grid lines.
                    if (m_minorGrid!=null&& m_minorGrid.m_bVisible)
                    {
                        // Minor circles fill each major band from outside inward, skipping the one
                        // that would land on the next major circle. Example: step 40 and 5 minor
                        // divisions give a minor step of 8 and, in the outer band, radii 96, 92,
                        // 88 and 84. Non-positive diameters are skipped, and minor circles are
                        // built only while the major grid is visible.
                        double dMinorStep = ((double)fStepDiameter) / m_iMinorDivCount;
                        for (int j = 1; j < m_iMinorDivCount; j++) //one less than major
                        {
                            double fRadius = (m_dMaxAxisLength - i * fStepDiameter - j * dMinorStep);
                            if (0.0 >= fRadius) continue;

                            PointFloat[] ptsMinor = null;
                            RectangleRD rctBoundsMinor = new RectangleRD();
                            DrawData drawDataMinor = null;
                            this.m_Axes.m_rd.MakeArcSectorDrawData(
                                this.m_pointfCenter,
                                0,
                                2 * Math.PI,
                                0,
                                0,
                                fRadius / 2.0,
                                this.m_minorGrid.m_colorRF,
                                this.m_minorGrid.m_colorRF,
                                this.m_minorGrid.m_dLineWidth,
                                false,
                                this.m_minorGrid.Pattern.CopyToRenderingDefinitionLinePattern(),
                                this.m_minorGrid.m_iPatternScale,
                                ref ptsMinor,
                                ref rctBoundsMinor,
                                ref drawDataMinor);
                            
                            this.m_drawdataCircleGridlineMinor.Add(drawDataMinor);
                        }
                    }


                }
            }


            // Reached even when the major grid is hidden, so the angular grid is rebuilt on every
            // pass that gets past the visibility and size checks.
            RebuildAngularGrid();
        }

        /// <summary>
        /// For calculating what is considered margin inner.
        /// </summary>
        /// <param name="fMaxAmplitudeLabelsHeight">Must be calculated with.</param>
        internal void SetMaxAmplitudeLabelHeightFloat(float fMaxAmplitudeLabelsHeight)
        {
            if (this.m_majorTickStyle != null)
            {
                // Twice the sum of the radial margin pieces, which makes it a total across the
                // diameter. Example: outer 5, label height 12, tick length 6, thickness 3 and
                // inner 4 give 2 × 30 = 60. Without a major tick style the tick length is left
                // out.
                m_dBoundsMarginInner = 2 *
                    (m_iMarginOuter + fMaxAmplitudeLabelsHeight + m_majorTickStyle.m_iLineLength + m_iAxisThickness +
                     m_iMarginInner);
            }
            else
            {
                m_dBoundsMarginInner = 2 *
                    (m_iMarginOuter + fMaxAmplitudeLabelsHeight + m_iAxisThickness + m_iMarginInner);
            }
        }

        #endregion

        #region internal draw methods
        internal virtual void RebuildAmplitudeAxis()
        {
            DrawData.DisposeAndNull(ref m_drawdataAmplitudeAxisBasePoints);
            DrawData.DisposeAndNull(ref m_drawdataAmplitudeLablesMajorTicks);
            DrawData.DisposeAndNull(ref m_drawdataMinorTicks);

            if (CheckIfInvalidRefAndComplain(m_Axes) || CheckIfInvalidRefAndComplain(m_View))
                return;

            //calculate height
            m_rectTextMeasured = m_Axes.FnMeasureTextAreaSize("'OI&P4jg98hk", m_fontAmplitudeLabelsRF);
            // A fixed sample string in the label font gives one height used for the label margin.
            // This runs before the visibility check, so the margin is refreshed even for a hidden
            // axis.
            SetMaxAmplitudeLabelHeightFloat(m_rectTextMeasured.Height);

            //0 magnitude case.
            double fDiameterMax = m_dMaxAxisLength;
            // A hidden or sub-unit axis returns here before any draw data is built, with the
            // invalidate flag untouched.
            if (!m_bVisible || fDiameterMax < 1)
                return;

            PointFloat[] ptsAmplitudeAxis = new PointFloat[2];
            // One two-point segment per major tick, which is divisions plus one to cover both
            // ends. Minor ticks need minor divisions minus one segments per band.
            PointFloat[] ptsMajorTickLines = new PointFloat[(m_iGridDivCount + 1) * 2];
            PointFloat[] ptsMinorTickLines = new PointFloat[m_iGridDivCount * (m_iMinorDivCount - 1) * 2];

            double fAmplitudeRangeZ = m_dMaxAmplitude - m_dMinAmplitude;
            // Gives the inner hole radius and the radial span from it to the outer edge. Example:
            // length 200 and 20 percent give radius 20 and span 80; with 4 divisions the tick step
            // is 20, and a 0 to 100 range gives a value step of 25.
            double fInnerRadius = fDiameterMax * this.m_innerCircleRadiusPercentage / (2 * 100.0);
            double fInnerDiameter = fDiameterMax / 2.0 - fInnerRadius;

            double fStepInnerDiameter = fInnerDiameter / m_iGridDivCount;
            double fMajorAmplitudeSpotValueStep = fAmplitudeRangeZ / m_iGridDivCount;

            //Draw line.
            ptsAmplitudeAxis[0] = new PointFloat((float)(m_pointfCenter.X + fInnerRadius), (float)m_pointfCenter.Y);
            ptsAmplitudeAxis[1] = new PointFloat((float)(m_pointfCenter.X + fInnerRadius + fInnerDiameter), (float)m_pointfCenter.Y);
            // The drag rectangle is built on the unrotated axis; only its location is rotated
            // below, and its size stays as laid out along X.
            m_rectAmplitudeScaleDragNib = new RectangleRD(ptsAmplitudeAxis[0].X + (float)fInnerDiameter / 2.0f, (float)ptsAmplitudeAxis[0].Y, (float)fInnerDiameter, m_iAxisThickness);

            double dAngularAxisAngle = this.m_dAmplitudeAxisRenderedAngleRad;
            var pointfRectCenter = new PointFloat(m_rectAmplitudeScaleDragNib.X, m_rectAmplitudeScaleDragNib.Y);
            AxisRoundBase.RotatePoint(m_pointfCenter, ref pointfRectCenter, dAngularAxisAngle);
            m_rectAmplitudeScaleDragNib.Location = pointfRectCenter;

            // Nib bounds are taken from the axis end points before those points are rotated in
            // place further down, so this block must come first.
            float fNibWidth = (float)m_scaleNib.m_size.m_dWidth;
            float fNibHeight = (float)m_scaleNib.m_size.m_dHeight;
            var pointfNibMin = new PointFloat(
                ptsAmplitudeAxis[0].X + fNibWidth / 2f,
                ptsAmplitudeAxis[0].Y + fNibHeight / 2f - 2);
            AxisRoundBase.RotatePoint(m_pointfCenter, ref pointfNibMin, dAngularAxisAngle);
            RectangleRD rectNibMinDrawDataBounds = new RectangleRD(pointfNibMin.X, pointfNibMin.Y, fNibWidth, fNibHeight);

            var pointfNibMax = new PointFloat(
               ptsAmplitudeAxis[1].X - fNibWidth / 2f,
               ptsAmplitudeAxis[1].Y + fNibHeight / 2f - 2);
            AxisRoundBase.RotatePoint(m_pointfCenter, ref pointfNibMax, dAngularAxisAngle);
            RectangleRD rectNibMaxDrawDataBounds = new RectangleRD(pointfNibMax.X, pointfNibMax.Y, fNibWidth, fNibHeight);

            // When reversed, the nib at the inner end becomes the max nib and the outer one the
            // min nib.
            m_rectAmplitudeScaleNibDrawDataBoundsMax = this.m_bAmplitudeReversed ? rectNibMinDrawDataBounds : rectNibMaxDrawDataBounds;
            m_rectAmplitudeScaleNibDrawDataBoundsMin = this.m_bAmplitudeReversed ? rectNibMaxDrawDataBounds : rectNibMinDrawDataBounds;

            AxisRoundBase.RotatePoint(m_pointfCenter, ref ptsAmplitudeAxis[0], dAngularAxisAngle);
            AxisRoundBase.RotatePoint(m_pointfCenter, ref ptsAmplitudeAxis[1], dAngularAxisAngle);
            this.m_dAngleScaleNib = MathRoutines.RadiansAsDegrees(dAngularAxisAngle);

            //Prepare amplitude labels.
            int iTextGuiDataArrayIterator = 0;
            this.m_batchTextDrawItems.DisposeAndNull();

            float fTickX = 0;
            float fTickY = 0;

            // Set half a step past the maximum so rounding in the repeated additions does not drop
            // the last label. With 0 to 100 and step 25 the loop covers 0, 25, 50, 75 and 100 and
            // stops at 125; the array-length test also caps it at divisions plus one.
            double fAccumulated = m_dMaxAmplitude + fMajorAmplitudeSpotValueStep / 2.0;
            int iMajorIndexMax = ptsMajorTickLines.Length;

            //Determine axis spot line lengths...
            double fAmplitudeSpotLineLengthMajor = 0;
            double fAmplitudeSpotLineOffsetMajor = 0;
            double fAmplitudeSpotLineLengthMinor = 0;

            // -1 puts labels beyond the smaller-Y end of the tick; Near alignment flips it to +1
            // to put them beyond the larger-Y end.
            float fAmplitudeLabelMinorFlag = -1.0f;

            //Determine axis spot line lengths and pointer...
            if (m_majorTickStyle != null)
            {
                fAmplitudeSpotLineLengthMajor = m_majorTickStyle.m_iLineLength;
                switch (m_majorTickStyle.m_enumAlignment)
                {
                    case Alignment.Near:
                        fAmplitudeSpotLineOffsetMajor = -(float)(m_iAxisThickness / 2);
                        fAmplitudeLabelMinorFlag = 1.0f;
                        break;
                    case Alignment.Far:
                        fAmplitudeSpotLineOffsetMajor = fAmplitudeSpotLineLengthMajor + m_iAxisThickness / 2;
                        break;
                    case Alignment.Center:
                        fAmplitudeSpotLineOffsetMajor = fAmplitudeSpotLineLengthMajor / 2.0;
                        break;
                    default:
                        break;
                }
            }

            double fAmplitudeSpotLineOffsetMinorCalc = 0;
            // Minor offsets follow the same rule as the major ones, but minor ticks never move the
            // labels.
            if (m_minorTickStyle != null)
            {
                fAmplitudeSpotLineLengthMinor = m_minorTickStyle.m_iLineLength;
                switch (m_minorTickStyle.m_enumAlignment)
                {
                    case Alignment.Near:
                        fAmplitudeSpotLineOffsetMinorCalc += (-(float)(m_iAxisThickness / 2));
                        break;
                    case Alignment.Far:
                        fAmplitudeSpotLineOffsetMinorCalc += fAmplitudeSpotLineLengthMinor + m_iAxisThickness / 2;
                        break;
                    case Alignment.Center:
                        fAmplitudeSpotLineOffsetMinorCalc += fAmplitudeSpotLineLengthMinor / 2.0;
                        break;
                    default:
                        break;
                }
            }

            RectangleRD rectViewport = this.m_View.m_rectViewport;

            //Draw spot lines...
            if ((m_majorTickStyle != null && m_majorTickStyle.m_bVisible) ||
                this.m_bAmplitudeLabelsVisible)
            {
                int iSpotLine = 0;
                var fAmplitudeMinorStepWidth = (float)fStepInnerDiameter / m_iMinorDivCount;
                var strAmplitudeLabelFormat = "";
                // A format is derived from the value step only when auto formatting is on.
                // Otherwise each value is converted with the default format and may be replaced by
                // the ValueToString handler.
                if (m_bAmplitudeLabelsVisible && m_bAutoFormatLabels == true)
                {
                    //create format string for labels.
                    strAmplitudeLabelFormat = FnGetNumericFormat((double)fMajorAmplitudeSpotValueStep);
                }

                double fAmplitudeSpotValue = m_dMinAmplitude;
                // Minor ticks and labels are also placed inside this loop, so they are produced
                // only when major ticks or labels are visible.
                while (fAmplitudeSpotValue <= fAccumulated && iSpotLine * 2 < iMajorIndexMax)
                {
                    var x1 = (float)(m_pointfCenter.X + fInnerRadius + fInnerDiameter - (iSpotLine * fStepInnerDiameter));
                    var x2 = (float)(m_pointfCenter.X + fInnerRadius + iSpotLine * fStepInnerDiameter);

                    // When not reversed, values grow outward from the inner circle; when reversed,
                    // the minimum sits at the outer end.
                    fTickX = m_bAmplitudeReversed ? x1 : x2;

                    fTickY = (float)(m_pointfCenter.Y - fAmplitudeSpotLineOffsetMajor);

                    if (m_majorTickStyle != null && m_majorTickStyle.m_bVisible)
                    {
                        ptsMajorTickLines[2 * iSpotLine] = new PointFloat(fTickX, fTickY);
                        ptsMajorTickLines[2 * iSpotLine + 1] = new PointFloat(fTickX, fTickY + (float)fAmplitudeSpotLineLengthMajor);

                        AxisRoundBase.RotatePoint(m_pointfCenter,
                            ref ptsMajorTickLines[2 * iSpotLine],
                            dAngularAxisAngle);

                        AxisRoundBase.RotatePoint(m_pointfCenter,
                            ref ptsMajorTickLines[2 * iSpotLine + 1],
                            dAngularAxisAngle);
                    }

                    // Skipped for the last major tick, which has no band beyond it. Minor ticks
                    // start one minor step from the major tick toward the next; example: step 20
                    // and 5 minor divisions give ticks 4, 8, 12 and 16 units away.
                    if (m_minorTickStyle != null &&
                        m_minorTickStyle.m_bVisible &&
                        (iSpotLine + 1) * 2 < iMajorIndexMax)
                    {
                        float fMinorTickX;
                        if (m_bAmplitudeReversed)
                            fMinorTickX = fTickX - fAmplitudeMinorStepWidth;
                        else
                            fMinorTickX = fTickX + fAmplitudeMinorStepWidth;

                        var fMinorTickY = (float)(m_pointfCenter.Y - fAmplitudeSpotLineOffsetMinorCalc);

                        for (var i = 0; i < (m_iMinorDivCount - 1); i++)
                        {
                            // iTextGuiDataArrayIterator counts minor ticks across all bands, so
                            // each band fills the next slots of the minor array.
                            ptsMinorTickLines[2 * iTextGuiDataArrayIterator] = new PointFloat(fMinorTickX, fMinorTickY);
                            ptsMinorTickLines[2 * iTextGuiDataArrayIterator + 1] = new PointFloat(fMinorTickX,
                                fMinorTickY + m_minorTickStyle.m_iLineLength);

                            AxisRoundBase.RotatePoint(m_pointfCenter,
                                ref ptsMinorTickLines[2 * iTextGuiDataArrayIterator],
                                dAngularAxisAngle);

                            AxisRoundBase.RotatePoint(m_pointfCenter,
                                ref ptsMinorTickLines[2 * iTextGuiDataArrayIterator + 1],
                                dAngularAxisAngle);

                            if (m_bAmplitudeReversed)
                                fMinorTickX -= fAmplitudeMinorStepWidth;
                            else
                                fMinorTickX += fAmplitudeMinorStepWidth;

                            iTextGuiDataArrayIterator++;
                        }
                    }

                    //Draw value label.
                    if (m_bAmplitudeLabelsVisible)
                    {
                        string strValue = fAmplitudeSpotValue.ToString(strAmplitudeLabelFormat);
                        if (this.m_bAutoFormatLabels == false)
                        {
                            var args = new SupplyCustomAmplitudeStringEventArgs();
                            args.ValueAsString = strValue;
                            args.Value = fAmplitudeSpotValue;
                            this.ValueToString(args);

                            strValue = args.ValueAsString;
                        }

                        var fontRF = m_fontAmplitudeLabelsRF;
                        var rectBounds = m_Axes.FnMeasureTextAreaSize(strValue, fontRF);

                        // The label center sits beyond the tick end chosen by
                        // fAmplitudeLabelMinorFlag. From the tick midpoint, half the tick length
                        // reaches that end, then the gap and half the text height follow, leaving
                        // exactly the gap between tick and text.
                        var pointf = new PointFloat(fTickX,
                            (float)(fTickY + fAmplitudeSpotLineLengthMajor / 2.0 + (m_dLabelTickGap + rectBounds.Height / 2.0 + fAmplitudeSpotLineLengthMajor / 2.0) * fAmplitudeLabelMinorFlag));

                        AxisRoundBase.RotatePoint(m_pointfCenter,
                            ref pointf,
                            dAngularAxisAngle);

                        rectBounds = rectBounds.ModifyByMovingRectangle(pointf);


                        // Label rotation follows the axis angle plus the user's label angle, and
                        // the bounds are the rotated text box centered on the label point.
                        double rotationAngle = dAngularAxisAngle.RadToDeg() + this.m_dAmplitudeLabelsAngle;
                        rectBounds = m_Axes.m_rd.CalcRotatedRectBoundsRect(rectBounds.Size, rotationAngle, new PointFloat(0.5f, 0.5f), pointf);

                        //now when have rotation angle we will have to take into account
                        //and shift inwards, if cannot fit inside of the view.
                        if (rectViewport.Contains(rectBounds) == false)
                        {
                            // For a label that leaves the viewport, the position is recomputed
                            // against the viewport shrunk by half the label size on each side,
                            // using the tick's X distance from the center. The angle is then
                            // re-derived from the direction from the center to the new point.
                            var rectBoundsViewportsAdjusted = new RectangleRD(
                                rectViewport.X + rectBounds.Width / 2.0f,
                                rectViewport.Y + rectBounds.Height / 2.0f,
                                rectViewport.Width - rectBounds.Width,
                                rectViewport.Height - rectBounds.Height);

                            var deltaX = Math.Abs(fTickX - m_pointfCenter.X);

                            pointf = rectBoundsViewportsAdjusted.FindIntersectionWithPoint(m_pointfCenter,
                                deltaX).RotateAroundCenter(pointf);

                            rotationAngle = ((pointf - m_pointfCenter).Angle * -1.0)
                                .RadToDeg() + this.AmplitudeLabelsAngle;

                        }

                        // Adding 1800 before the modulo keeps angles down to -1800 in the 0 to 360
                        // range. Angles between 90 and 270 are turned by 180 so text does not read
                        // upside down. Example: 200 becomes 20, and -30 becomes 330 and is kept.
                        rotationAngle = (rotationAngle + 1800) % (360);
                        if (rotationAngle > 90 && rotationAngle < 270)
                        {
                            rotationAngle += 180;
                            rotationAngle = rotationAngle % (360);
                        }

                        RectangleRD rectBoundsMeasured = rectBounds;
                        // Labels take the major grid's label color, not the tick color.
                        var colorRF = m_majorGrid.m_colorRFL;
                        var batchText = new BatchTextDrawItem(this.m_majorTickStyle,
                            null,
                            strValue,
                            pointf,
                            fontRF.FnGetNativeFontRD(),
                            colorRF,
                            Arction.RenderingDefinitions.Alignment.Center,
                            Arction.RenderingDefinitions.Alignment.Center,
                            rotationAngle,
                            ref rectBoundsMeasured
                        );
                        this.m_batchTextDrawItems.Add(batchText);
                    }

                    iSpotLine++;
                    fAmplitudeSpotValue += fMajorAmplitudeSpotValueStep;
                }
            }

            m_drawdataAmplitudeAxisBasePoints.DisposeAndNull();
            // The axis line is always rebuilt here, while each tick set is rebuilt only when its
            // style exists and is visible.
            m_drawdataAmplitudeAxisBasePoints = m_Axes.m_rd.MakeLineDrawData(
                ptsAmplitudeAxis,
                true,
                    m_iAxisThickness,
                    Arction.RenderingDefinitions.LinePattern.Solid,
                    1,
                    Arction.RenderingDefinitions.LineAntialias.On,
                    m_colorRF.ToArgb(),
                    Arction.RenderingDefinitions.LineJointMitering.Miter2point5,
                    true,
                    false);


            if (m_majorTickStyle != null && m_majorTickStyle.m_bVisible)
            {
                m_drawdataAmplitudeLablesMajorTicks.DisposeAndNull();
                m_drawdataAmplitudeLablesMajorTicks = m_Axes.m_rd.MakeLineDrawData(
                    ptsMajorTickLines,
                    true,
                        m_majorTickStyle.TickMarkWidth,
                        Arction.RenderingDefinitions.LinePattern.Solid,
                        1,
                        Arction.RenderingDefinitions.LineAntialias.On,
                        m_majorTickStyle.m_colorRF.ToArgb(),
                        Arction.RenderingDefinitions.LineJointMitering.Miter2point5,
                        true,
                        false);
            }

            if (m_minorTickStyle != null && m_minorTickStyle.m_bVisible)
            {
                m_drawdataMinorTicks.DisposeAndNull();
                m_drawdataMinorTicks = m_Axes.m_rd.MakeLineDrawData(
                    ptsMinorTickLines,
                    true,
                        m_minorTickStyle.TickMarkWidth,
                        Arction.RenderingDefinitions.LinePattern.Solid,
                        1,
                        Arction.RenderingDefinitions.LineAntialias.On,
                        m_minorTickStyle.m_colorRF.ToArgb(),
                        Arction.RenderingDefinitions.LineJointMitering.Miter2point5,
                        true,
                        false);
            }

            // Reached only after a full rebuild; the early returns leave this flag as it was.
            m_bInvalidateAmplitudeAxisDrawData = false;
        }

        /// <summary>
        /// Builds a .NET custom numeric format for a label step. Zero or negative steps give a NaN
        /// or infinite logarithm. Example: step 0.25 gives magnitude 0, snaps to 0.5, and returns
        /// "#.#" with one decimal, since the step is below 1.
        /// </summary>
        private string FnGetNumericFormat(double value)
        {
            // The integer part of the step's decimal logarithm sets how many digits the format
            // gets; dStart begins one decade below that magnitude, taken before its sign is
            // flipped.
            var res = Math.Log10(value);
            var resSaved = res / 10.0;
            int iMagnitude = (int)res;
            var dStart = Math.Pow(10.0, iMagnitude - 1);

            bool bMinus = false;
            if (iMagnitude < 0)
            {
                iMagnitude = -iMagnitude;
                bMinus = true;
            }

            var strFormat = "#";
            // On each pass dStart is multiplied by 10^i, so it grows quickly until the step falls
            // below it. The step is then snapped up to 0.1, 0.2, 0.5 or 1 times dStart in
            // resSaved, which only the large-number branch uses. Reaching infinity ends the loop
            // with resSaved at its starting value.
            for (int i = 0; ; i++)
            {
                dStart = Math.Pow(10.0, i) * dStart;
                if (double.IsInfinity(dStart) == true)
                    break;
                if (value < dStart)
                {
                    if (value < dStart * 0.1)
                    {
                        resSaved = dStart * 0.1;
                        break;
                    }
                    if (value < dStart * 0.2)
                    {
                        resSaved = dStart * 0.2;
                        break;
                    }
                    else if (value < dStart * 0.5)
                    {
                        resSaved = dStart * 0.5;
                        break;
                    }
                    else if (value < dStart * 1.0)
                    {
                        resSaved = dStart * 1.0;
                        break;
                    }
                }
            }

            // A step below 1 needs one more decimal place than its magnitude. Example: step 0.02
            // has magnitude -1, flipped to 1, then 2, giving "#.##"; step 5 gives just "#".
            if (value < 1.0)
                iMagnitude = iMagnitude + 1;

            double minAmplitudeLOG = Math.Log10(Math.Abs(m_dMinAmplitude));
            double maxAmplitudeLOG = Math.Log10(Math.Abs(m_dMaxAmplitude));
            // Large steps, or an amplitude of at least one million in absolute value, switch to an
            // integer pattern that is checked against neighbouring grid values.
            if (6 <= iMagnitude || 6.0 <= minAmplitudeLOG || 6.0 <= maxAmplitudeLOG)
            {
                strFormat = "#";
                // minValue is the first multiple of resSaved above the minimum and maxValue the
                // grid value stepCount steps later. The first two and the last two values are
                // formatted to see whether the pattern tells them apart.
                double minValue = m_dMinAmplitude + resSaved - (m_dMinAmplitude + resSaved) % resSaved;
                int stepCount = (int)((m_dMaxAmplitude - m_dMinAmplitude) / resSaved);
                double maxValue = minValue + stepCount * resSaved;

                string dataStrStart = minValue.ToString(strFormat);
                string dataStrStartNext = (minValue + resSaved).ToString(strFormat);
                string dataStrEnd = maxValue.ToString(strFormat);
                string dataStrEndPrev = (maxValue - resSaved).ToString(strFormat);
                if (dataStrStart == dataStrStartNext || (dataStrEnd == dataStrEndPrev))
                {
                    // Each pass appends a # and compares strings formatted with the pattern plus a
                    // trailing point. The first pattern that separates both pairs is returned,
                    // with one more # when the minimum's absolute value is below 1. After 12
                    // passes the pattern is returned with the point added.
                    strFormat = "0";
                    for (int i = 0; i < 12; i++)
                    {
                        string dataStrStart1 = minValue.ToString(strFormat + ".");
                        dataStrStartNext = (minValue + resSaved).ToString(strFormat + ".");
                        dataStrEnd = maxValue.ToString(strFormat + ".");
                        dataStrEndPrev = (maxValue - resSaved).ToString(strFormat + ".");
                        if (dataStrStart1 != dataStrStartNext && dataStrEnd != dataStrEndPrev)
                        {
                            if (minAmplitudeLOG < 0.0)
                                strFormat += "#";
                            strFormat += ".";
                            return strFormat;
                        }

                        strFormat += "#";
                    }
                    strFormat += ".";
                }
                return strFormat;
            }
            else
            {
                if (bMinus || value < 1.0)
                {
                    strFormat += ".";
                    for (int i = 0; i < iMagnitude; i++)
                        strFormat += "#";
                }
            }

            return strFormat;
        }




        #endregion


    }
}
