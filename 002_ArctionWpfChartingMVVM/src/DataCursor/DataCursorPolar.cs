/*
 * Turns the mouse position into a readout for the polar data point nearest to it.
 * TrackNearestPoint asks every polar series that has cursor tracking enabled for its nearest
 * point. It keeps the one whose screen position is closest, storing angle, amplitude, value, tag
 * and series in m_DrawDataDataValueInfo. It then fills the result table, moves the tracking point
 * and calls ProcessPolarAxisIndicator. That method builds the angle and amplitude label text
 * items, a pointer triangle, a circle through the cursor and a radial line. Render later draws
 * these retained items when the indicator is on and a series is tracked. The dependency property
 * callbacks copy new values into the backing fields and mark the view dirty.
 */
using Arction.Wpf.ChartingMVVM.SeriesPolar;
using Arction.Wpf.ChartingMVVM.Axes;
using System;
using System.Collections.Generic;
using Arction.RenderingEngine;
using Arction.Wpf.ChartingMVVM;
using Arction.RenderingDefinitions;
using SharpDX;
using System.ComponentModel;

namespace Arction.Wpf.ChartingMVVM.DataCursor
{
    /// <summary>
    /// DataCursor shows information about the closest data value to the mouse cursor.
    /// </summary>
    [Serializable]
    [TypeConverter(typeof(Arction.Wpf.ChartingMVVM.TypeConverters.GeneralTypeConverter))]
    [System.ComponentModel.Description("DataCursor shows information about the closest data value to the mouse cursor.")]
    public class DataCursorPolar : DataCursor
    {
        #region Fields (6) 

        /// <summary>
        /// Series-specific fields that store values related to the nearest data point to the mouse cursor. 
        /// </summary>
        [NonSerialized]
        internal MethodStorage m_DrawDataDataValueInfo;

        /// <summary>
        /// Defines whether the polar axis indicator should be visible
        /// </summary>
        internal  bool m_bShowPolarAxisIndicator;

        /// <summary>
        /// Triangle draw data pointing from the left edge of the rotated angle label box to the
        /// outer end of the angular line; rebuilt by each ProcessPolarAxisIndicator call that gets
        /// past its early returns.
        /// </summary>
        [NonSerialized]
        private DrawData m_DrawDataAngleLabelBackground;
        
        /// <summary>
        /// Freed, nulled and disposed together with the other three indicator draw data fields.
        /// </summary>
        [NonSerialized]
        private DrawData m_DrawDataAmplitudeLabelBackground;

        /// <summary>
        /// Full circle through the cursor location, centered on the angular axis center, drawn as
        /// the amplitude haircross line.
        /// </summary>
        [NonSerialized]
        private DrawData m_DrawDataAmplitudeLabelLine;

        /// <summary>
        /// Straight line from the cursor location out to the edge of the polar area along the
        /// tracked angle.
        /// </summary>
        [NonSerialized]
        private DrawData m_DrawDataAngleLabelLine;

        /// <summary>
        /// Rotated angle label text anchored at m_AngleLabelArrow; Render checks it for null before
        /// drawing it.
        /// </summary>
        [NonSerialized]
        internal BatchTextDrawItem m_DrawDataAngleLabelText;

        /// <summary>
        /// Rotated amplitude label text anchored at m_AngleLabelLocation.
        /// </summary>
        [NonSerialized]
        internal BatchTextDrawItem m_DrawDataAmplitudeLabelText;

        /// <summary>
        /// Screen anchor of the amplitude label, not the angle label: the tracked amplitude placed
        /// on the amplitude axis direction.
        /// </summary>
        [NonSerialized]
        private PointFloat m_AngleLabelLocation;

        /// <summary>
        /// Screen center of the angle label: the tracked angle at an amplitude that lies just
        /// outside the outer edge of the polar area.
        /// </summary>
        [NonSerialized]
        private PointFloat m_AngleLabelArrow;

        /// <summary>
        /// Rotation in degrees used for the angle label box and its triangle, reduced modulo 360.
        /// </summary>
        [NonSerialized]
        private double m_dAngleTextAngle;
        
        /// <summary>
        /// Rotation in degrees used for the amplitude label box.
        /// </summary>
        [NonSerialized]
        private double m_dAmplitudeTextAngle;
        
        /// <summary>
        /// Measured angle text size plus 10 px in width and 4 px in height; Render uses it as the
        /// label box size.
        /// </summary>
        [NonSerialized]
        private SizeFloat m_DrawDataAngleLabelTextRect;

        /// <summary>
        /// Measured amplitude text size with the same 10 by 4 px padding, used as the amplitude box
        /// size.
        /// </summary>
        [NonSerialized]
        private SizeFloat m_DrawDataAmplitudeLabelTextRect;

        /// <summary>
        /// Color of the tracked point as chosen from the series color style; used for labels with
        /// dynamic color and, at alpha 100, for their backgrounds.
        /// </summary>
        [NonSerialized]
        private ColorRD m_ForegroundColor;



        /// <summary>
        /// Configuration of the polar cursor labels and lines
        /// </summary>
        internal ConfigurePolar m_Configure;

        #endregion

        #region Methods (15)

        // Internal Methods (12) 


        /// <summary>
        /// Gets shared font
        /// </summary>
        /// <returns></returns>
        internal Arction.RenderingDefinitions.SharedFont GetSharedFont()
        {
            // Builds a new SharedFont on each call from the label font's family and size and the
            // bold and italic flags of m_labelFont.
            return new RenderingDefinitions.SharedFont(m_labelFontInfo.Family,
                                                       m_labelFontInfo.Size,
                                                       m_labelFont.Bold,
                                                       m_labelFont.Italic);
        }

        /// <summary>
        /// DataCursrPloar Constuctor
        /// </summary>
        public DataCursorPolar()
            : this(null)
        { }

        /// <summary>
        /// DataCursorPolar Constuctor
        /// </summary>
        /// <param name="owner"></param>
        public DataCursorPolar(IChartNode owner)
            : base(owner)
        {
            // Runs after the base constructor, so the owner is already set when the child nodes
            // are created.
            Initialize();
        }

        /// <summary>
        /// Initializes fields
        /// </summary>
        private void Initialize()
        {
            // Storage for the nearest point and its series; TrackNearestPoint recreates it if
            // ClearInternals has nulled it.
            this.m_DrawDataDataValueInfo = new MethodStorage();
            // The indicator starts on, although its dependency property is registered with a
            // default of false; SetDependencyPropertyValues pushes this field value into the
            // property.
            this.m_bShowPolarAxisIndicator = true;

            this.m_Configure = new ConfigurePolar(this);

            // Result table starts off, so AddResultTableValues adds nothing until it is switched
            // on.
            this.m_bShowResultTable = false;

            // Must run after the fields above are set, because it copies them into the dependency
            // properties.
            SetDependencyPropertyValues();
        }

        /// <summary>
        /// Reassigns the owner of the result collection, the configuration and the tracking point
        /// style to this cursor; the OR-combined flag is true if any of them reported a change.
        /// </summary>
        internal override bool SetOwnerNode(IChartNodeInt owner)
        {
            bool bChanged = base.SetOwnerNode(owner);

            if (this.m_results != null)
                bChanged |= this.m_results.SetOwnerNode(this);

            if (this.m_Configure != null)
                bChanged |= this.m_Configure.SetOwnerNode(this);

            if (m_trackingPointStyle != null)
                bChanged |= m_trackingPointStyle.SetOwnerNode(this);
            return bChanged;
        }

        /// <summary>
        /// Sets dependency properties 
        /// </summary>
        private void SetDependencyPropertyValues()
        {
            // SetCurrentValue sets the effective value and still fires the change callbacks, so
            // OnConfigureChanged sees a new Configure object and marks the view dirty once.
            this.SetCurrentValue(ShowPolarAxisIndicatorProperty, m_bShowPolarAxisIndicator);
            this.SetCurrentValue(ShowResultTableProperty, m_bShowResultTable);
            this.SetCurrentValue(TrackingPointStyleProperty, m_trackingPointStyle);
            this.SetCurrentValue(ConfigureProperty, m_Configure);
        }

        /// <summary>
        /// Clears internal containers
        /// </summary>
        /// <param name="bFinalRelease"></param>
        internal override void ClearInternals(bool bFinalRelease)
        {
            // Acts only on final release; the configuration is disposed and both references
            // nulled, so later code relies on TrackNearestPoint recreating the storage.
            if (bFinalRelease)
            {
                if (this.m_DrawDataDataValueInfo != null)
                {
                    this.m_DrawDataDataValueInfo.Clear_GroupPainting();
                }

                if (this.m_Configure != null)
                    this.m_Configure.Dispose();

                this.m_Configure = null;
                this.m_DrawDataDataValueInfo = null;
            }
        }

        /// <summary>
        /// Frees draw data
        /// </summary>
        /// <param name="reason"></param>
        internal override void FreeDrawData(DrawDataReason reason)
        {
            // The base draw data is always freed; the four indicator draw data objects are dropped
            // only when the data was cleared, and any other reason keeps them for reuse.
            base.FreeDrawData(reason);

            if (reason == DrawDataReason.DataCleared)
            {
                ExtensionsClass.FreeDrawData(m_DrawDataAngleLabelBackground);
                ExtensionsClass.FreeDrawData(m_DrawDataAmplitudeLabelBackground);
                ExtensionsClass.FreeDrawData(m_DrawDataAngleLabelLine);
                ExtensionsClass.FreeDrawData(m_DrawDataAmplitudeLabelLine);

                m_DrawDataAngleLabelBackground = null;
                m_DrawDataAmplitudeLabelBackground = null;
                m_DrawDataAngleLabelLine = null;
                m_DrawDataAmplitudeLabelLine = null;
            }
        }


        /// <summary>
        /// Processes polar axis indicator frames
        /// </summary>
        /// <param name="engine"></param>
        /// <param name="location"></param>
        internal void ProcessPolarAxisIndicator(IRenderingEngine engine, PointFloat location)
        {
            //Add labels for the indicator

            //Free previous draw data 
            if (!m_bShowPolarAxisIndicator ||
                this.m_DrawDataDataValueInfo.Series == null ||
                this.m_Configure == null)
            {
                // Nothing can be placed when the indicator is off, no series is tracked or no
                // configuration exists, so the retained draw data is freed and nulled instead; the
                // text items are left as they are because Render skips them when Series is null.
                ExtensionsClass.FreeDrawData(m_DrawDataAngleLabelBackground);
                ExtensionsClass.FreeDrawData(m_DrawDataAmplitudeLabelBackground);
                ExtensionsClass.FreeDrawData(m_DrawDataAngleLabelLine);
                ExtensionsClass.FreeDrawData(m_DrawDataAmplitudeLabelLine);

                m_DrawDataAngleLabelBackground = null;
                m_DrawDataAmplitudeLabelBackground = null;
                m_DrawDataAngleLabelLine = null;
                m_DrawDataAmplitudeLabelLine = null;
                return;
            }

            // TrackNearestPoint only stores SeriesBasePolar instances, so this cast holds for any
            // series it set.
            SeriesBasePolar series = (SeriesBasePolar)this.m_DrawDataDataValueInfo.Series;

            // Every screen conversion below goes through the tracked series' own angular axis.
            AxisPolar diamAxis = series.m_axisAngular;

            // X holds the angle in degrees and Y the amplitude, as stored by TrackNearestPoint.
            double dAngle = this.m_DrawDataDataValueInfo.DataValue.X;
            double dAmplitude = this.m_DrawDataDataValueInfo.DataValue.Y;

            #region Color Indicator Color calculation

            // Chooses the indicator color. PalettedByAmplitude looks up Y in the palette,
            // SingleColor takes the series line color, PalettedByAngle looks up X and
            // PalettedByValue looks up Z. Z is the point value stored by TrackNearestPoint. Any
            // other style keeps the color from the previous call.
            if (((SeriesBasePolar)this.m_DrawDataDataValueInfo.Series).ColorStyle == PolarColorStyle.PalettedByAmplitude)
            {
                System.Windows.Media.Color color;
                ((SeriesBasePolar)this.m_DrawDataDataValueInfo.Series).ValueRangePalette.GetColorByValue(this.m_DrawDataDataValueInfo.DataValue.Y, out color);

                this.m_ForegroundColor = color;
            }
            else if (((SeriesBasePolar)this.m_DrawDataDataValueInfo.Series).ColorStyle == PolarColorStyle.SingleColor)
            {
                this.m_ForegroundColor = ExtensionsClass.ToColorRD(((SeriesBasePolar)this.m_DrawDataDataValueInfo.Series).LineStyle.Color);
            }
            else if (((SeriesBasePolar)this.m_DrawDataDataValueInfo.Series).ColorStyle == PolarColorStyle.PalettedByAngle)
            {
                System.Windows.Media.Color color;
                ((SeriesBasePolar)this.m_DrawDataDataValueInfo.Series).ValueRangePalette.GetColorByValue(this.m_DrawDataDataValueInfo.DataValue.X, out color);

                this.m_ForegroundColor = color;
            }
            else if (((SeriesBasePolar)this.m_DrawDataDataValueInfo.Series).ColorStyle == PolarColorStyle.PalettedByValue)
            {
                System.Windows.Media.Color color;
                ((SeriesBasePolar)this.m_DrawDataDataValueInfo.Series).ValueRangePalette.GetColorByValue(this.m_DrawDataDataValueInfo.DataValue.Z, out color);

                this.m_ForegroundColor = color;
            }

            #endregion

            #region Angle Label

            // Half the rendered diameter, so this is the radius of the polar area in pixels
            // despite the variable name.
            double diameter = (((SeriesBasePolar)this.m_DrawDataDataValueInfo.Series).m_axisAngular.m_dRenderedDiameter) / 2;
            // The angle is formatted with a format string fetched by resource ID; the amplitude
            // text below uses the same format.
            string angleText = dAngle.ToString(Strings.FromID(82212));
            var rectsize = m_chart.MeasureText.Invoke(angleText, GetSharedFont());
            this.m_DrawDataAngleLabelTextRect = rectsize.Size;

            //Pointer for text placement to edge
            PointPolar textOutsidePlacementPointerAngle = diamAxis.CoordToValue(new PointFloat((float)(diamAxis.m_Center.X + diameter + 40 + m_DrawDataAngleLabelTextRect.Width / 2), diamAxis.m_Center.Y), false);

            // Screen point at the tracked angle on the outer edge, using the minimum amplitude
            // when the amplitude is reversed and the maximum otherwise. If it cannot be computed,
            // the method returns and keeps the previous labels and draw data.
            var angleLoc2 = ExtensionsClass.ConvertToPointFloat(diamAxis.ValueToCoordDouble(dAngle, diamAxis.m_bAmplitudeReversed ? diamAxis.m_dMinAmplitude : diamAxis.m_dMaxAmplitude, false));
            if (angleLoc2.IsNaN)
                return;

            diamAxis.m_bDiamAxisLineVisible = true;

            // The amplitude is the one found by converting the point radius + 40 + half the text
            // width to the right of the center back to polar values. The label center therefore
            // sits that far out along any angle; with a radius of 200 px and 30 px of text, that
            // is 255 px from the center.
            PointPolar tmpValuePolar2 = new PointPolar(dAngle, textOutsidePlacementPointerAngle.Amplitude,null);

            // The same outer edge point as angleLoc2, converted through the PointPolar overload;
            // it becomes the tip of the pointer triangle.
            PointPolar tmpValuePolarAmplAxisEnd = new PointPolar(dAngle, diamAxis.m_bAmplitudeReversed ? diamAxis.m_dMinAmplitude : diamAxis.m_dMaxAmplitude, null);

            this.m_AngleLabelArrow = ExtensionsClass.ConvertToPointFloat(diamAxis.ValueToCoord(tmpValuePolar2, false));
            var amplAxisEnd = ExtensionsClass.ConvertToPointFloat(diamAxis.ValueToCoord(tmpValuePolarAmplAxisEnd, false));

            // Adds the axis' rendered rotation, converted from radians to degrees, to the angle,
            // and mirrors the angle as 360 - angle on a reversed axis. Example: angle 100 with no
            // rotation gives 100, or 260 when reversed.
            this.m_dAngleTextAngle = diamAxis.m_bReversed 
                ? ((360 - dAngle) + diamAxis.m_dAngularAxisRenderedAngleRad * 180 / Math.PI) % 360 
                : ((dAngle + diamAxis.m_dAngularAxisRenderedAngleRad * 180 / Math.PI) % 360);

            // Text whose angle lies between 90 and 270 is turned by a further -180 so it does not
            // read upside down: 100 becomes -80, while 300 stays 300. The box in Render still uses
            // the unturned angle.
            this.m_DrawDataAngleLabelText = new BatchTextDrawItem(this, null, angleText, this.m_AngleLabelArrow,
                    GetSharedFont(), (m_Configure.m_bAngleLabelDynamicColor) ? this.m_ForegroundColor : m_Configure.m_AngleLabelForeground,
                Alignment.Center, Alignment.Center, ((m_dAngleTextAngle <= 270) && (m_dAngleTextAngle % 360 >= 90)) ?
                m_dAngleTextAngle - 180 : m_dAngleTextAngle, ref rectsize);

            // Padding is added after the text item is created, so it only enlarges the box drawn
            // behind the text.
            this.m_DrawDataAngleLabelTextRect.Width += 10;
            this.m_DrawDataAngleLabelTextRect.Height += 4;

            #endregion

            #region Amplitude Label

            // The amplitude text is rotated 90 degrees less than the rendered amplitude axis
            // angle; an axis at 90 gives 0, i.e. horizontal text.
            this.m_dAmplitudeTextAngle = (diamAxis.AmplitudeAxisRenderedAngle - 90) % 360;

            //Point for amplitude cursor
            PointPolar cursorPeakPointerAmplitude = new PointPolar(
                series.m_chart.m_viewPolar.m_listAxesPolar[0].AmplitudeAxisAngle,
                dAmplitude,null);

            // The amplitude axis angle comes from the first axis in the view's polar axis list,
            // while the conversion uses the tracked series' own axis.
            this.m_AngleLabelLocation = ExtensionsClass.ConvertToPointFloat(diamAxis.ValueToCoord(cursorPeakPointerAmplitude, false));
            string ampText = dAmplitude.ToString(Strings.FromID(82212));

            var rect = m_chart.MeasureText.Invoke(ampText, GetSharedFont());
            this.m_DrawDataAmplitudeLabelTextRect = rect.Size;

            // A negative rendered axis angle is moved into the 0 to 360 range: -45 becomes 315.
            double amplitudeAxisAngle;
            if (diamAxis.AmplitudeAxisRenderedAngle < 0)
            {
                amplitudeAxisAngle = (double)diamAxis.AmplitudeAxisRenderedAngle + 360;
            }
            else
            {
                amplitudeAxisAngle = (double)diamAxis.AmplitudeAxisRenderedAngle;
            }
            // For axis angles from 180 to 360 the text is turned by -180 to keep it readable; an
            // axis at 270 gives 180 - 180 = 0.
            m_DrawDataAmplitudeLabelText = new BatchTextDrawItem(this, null, ampText, this.m_AngleLabelLocation,
                    GetSharedFont(), (m_Configure.m_bAmplitudeLabelDynamicColor) ? this.m_ForegroundColor : m_Configure.m_AmplitudeLabelForeground,
                Alignment.Center, Alignment.Center, ((amplitudeAxisAngle <= 360 && amplitudeAxisAngle >= 180)) ?
                m_dAmplitudeTextAngle - 180 : m_dAmplitudeTextAngle, ref rect);

            // Same 10 by 4 px box padding as the angle label.
            m_DrawDataAmplitudeLabelTextRect.Width += 10;
            m_DrawDataAmplitudeLabelTextRect.Height += 4;

            #endregion

            // The triangle is based on a copy of the padded angle box that is 4 px larger again,
            // so its corners sit just outside the drawn box.
            var textRectSize = m_DrawDataAngleLabelTextRect;
            textRectSize.Width += 4;
            textRectSize.Height += 4;

            // Corners 0 and 3 are the two corners on the left edge of the box before rotation;
            // with the outer edge point they form the pointer triangle.
            var trianglePoints = CalculateBackgroundPoints(textRectSize, m_dAngleTextAngle, this.m_AngleLabelArrow);

            //Background
            engine.MakeTriangleDrawData(ref this.m_DrawDataAngleLabelBackground,
                new PointFloat[] { new PointFloat() { X = trianglePoints[0].X, Y = trianglePoints[0].Y }, new PointFloat() { X = trianglePoints[3].X, Y = trianglePoints[3].Y }, new PointFloat() { X = amplAxisEnd.X, Y = amplAxisEnd.Y } },
                m_Configure.m_AngleBorderColor,
                true);

            // Pixel distance from the polar center to the cursor; it is the radius of the
            // amplitude circle. The cursor location is valid here because Series and the location
            // are set together.
            double centerDistance = GetDistance(diamAxis.m_Center, location);

            RenderingDefinitions.PointFloat[] bboxDesiredPointPos = null;
            // The bounding box outputs of the arc call are not used afterwards; the sector spans 0
            // to 2π radians, so it is a full circle 0.5 px beyond the cursor distance.
            RenderingDefinitions.RectangleRD bboxDrawnBounds = new RectangleRD();
            //get arcs
            engine.MakeArcSectorDrawData(diamAxis.m_Center, 0.0d, 2*Math.PI, 0.0,
                0.0, centerDistance+0.5,
                this.m_Configure.m_AmplitudeLineStyle.m_ColorRD,
                this.m_Configure.m_AmplitudeLineStyle.m_ColorRD,
                this.m_Configure.m_AmplitudeLineStyle.m_dWidth,
                    false,
                this.m_Configure.m_AmplitudeLineStyle.m_enumPattern, this.m_Configure.m_AmplitudeLineStyle.m_iPatternScale,
                ref bboxDesiredPointPos, ref bboxDrawnBounds, ref
                this.m_DrawDataAmplitudeLabelLine);


            // Draws the radial line from the tracked point out to the outer edge at the same
            // angle.
            engine.MakeLineDrawData(
                ref this.m_DrawDataAngleLabelLine, new PointFloat[] {location, angleLoc2},
                true, (float)m_Configure.m_AngleLineStyle.m_dWidth,
                m_Configure.m_AngleLineStyle.m_enumPattern, m_Configure.m_AngleLineStyle.m_iPatternScale,
                m_Configure.m_AngleLineStyle.m_enumAntiAliasing, m_Configure.m_AngleLineStyle.m_ColorRDLine,
                RenderingDefinitions.LineJointMitering.Miter, false, false);

        }

        /// <summary>
        /// Calculates nearest point to mouse cursor
        /// </summary>
        /// <param name="engine"></param>
        /// <param name="mouseLocation"></param>
        /// <param name="bUpdate"></param>
        /// <returns></returns>
        internal override PointFloat TrackNearestPoint(IRenderingEngine engine, PointFloat mouseLocation, bool bUpdate)
        {
            // ClearInternals nulls this storage on final release, so it is recreated on demand.
            if (this.m_DrawDataDataValueInfo == null)
                this.m_DrawDataDataValueInfo = new MethodStorage();

            IList<IDataCursor<PointDouble3D>> seriesTrackingList = new List<IDataCursor<PointDouble3D>>();
            // Result rows are cleared every call, so the table only ever lists the series tracked
            // at the current mouse position.
            List<SeriesBasePolar> allSeriesObjects = m_chart.ViewPolar.GetAllSeries();

            this.m_results.Clear();

            for (int i = 0; i < allSeriesObjects.Count; i++)
            {
                SeriesBasePolar series = allSeriesObjects[i];
                IDataCursor<PointDouble3D> seriesTracking = series;
                if (seriesTracking != null)
                {
                    // Only series with cursor tracking enabled take part in the nearest point
                    // search.
                    if (series.m_bEnableCursorTracking)
                    {
                        //store list of tracking series 
                        seriesTrackingList.Add(seriesTracking);
                    }
                }
            }
            // MaxValue lets the first valid candidate win, and a NaN location means no point
            // found; it is what this method returns in that case.
            float minimumDistance = float.MaxValue;
            PointFloat cursorLocation = new PointFloat(Single.NaN, Single.NaN);

            // Series is reset so that ProcessPolarAxisIndicator frees its draw data when no
            // candidate is found.
            this.m_DrawDataDataValueInfo.Series = null;
            // Coordinates of the current best point. It is updated only when a strictly closer
            // point is found, never on a tie.
            PointDouble3D pointOld = new PointDouble3D(double.NaN, double.NaN, double.NaN);
            List<IDataCursor<PointDouble3D>> nearestSeries = new List<IDataCursor<PointDouble3D>>();
            nearestSeries.Clear();

            foreach (IDataCursor<PointDouble3D> seriesTracking in seriesTrackingList)
            {
                //get data point Nearest to this series measured from screen space
                float distance;
                PointFloat pointFloat;

                // The returned point holds the angle in X, the amplitude in Y and, when available,
                // a point index in Z.
                PointDouble3D point = seriesTracking.GetNearestDataPoint(mouseLocation, this, out pointFloat, out distance);

                if (!pointFloat.IsNaN)
                {
                    float tmpValueY = float.NaN;
                    // A usable Z is taken as an index into the series points, and that point's
                    // value becomes DataValue.Z; otherwise Z keeps its earlier value.
                    if (!double.IsNaN(point.Z) && point.Z != (-1))
                    {
                        tmpValueY = ((SeriesBasePolar)seriesTracking).Points[(int)point.Z].m_Value;
                    }

                    // Check if this series is closer than the one before(was the closest one)
                    distance = MathRoutines.DistancePtPt(pointFloat, mouseLocation);
                    // The out distance is replaced by the straight distance between the returned
                    // screen point and the mouse; <= lets equal distances reach the tie handling.
                    if (distance <= minimumDistance)
                    {
                        if (distance == minimumDistance)
                        {
                            // A tie with the same angle and amplitude adds this series to the
                            // nearest list and makes it the stored series, so the last tied series
                            // wins.
                            if (point.X == pointOld.X && point.Y == pointOld.Y)
                            {
                                nearestSeries.Add(seriesTracking);
                                minimumDistance = distance;
                                cursorLocation = pointFloat;
                                this.m_DrawDataDataValueInfo.DataValue.X = point.X;
                                this.m_DrawDataDataValueInfo.DataValue.Y = point.Y;
                                if (!float.IsNaN(tmpValueY))
                                    this.m_DrawDataDataValueInfo.DataValue.Z = tmpValueY;
                                this.m_DrawDataDataValueInfo.DataValue.Tag = point.Tag;
                                this.m_DrawDataDataValueInfo.Series = (SeriesBasePolar)seriesTracking;
                            }
                            else //in rare cases two DataPointsFloatXY get exactly the same distance to the mouse pointer which causes positional and visual problems
                            {
                                // A tie at different data coordinates is accepted only when both
                                // coordinate differences are below 1e-6 (log10 under -6). A
                                // difference of 0.5 gives about -0.3 and is rejected, keeping the
                                // earlier point; a difference of 0 gives negative infinity and is
                                // accepted.
                                double tmpValueX_diff = point.X - pointOld.X;
                                double tmpValueY_diff = point.Y - pointOld.Y;

                                if (tmpValueX_diff < 0)
                                    tmpValueX_diff = -tmpValueX_diff;
                                if (tmpValueY_diff < 0)
                                    tmpValueY_diff = -tmpValueY_diff;

                                tmpValueX_diff = Math.Log10(tmpValueX_diff);
                                tmpValueY_diff = Math.Log10(tmpValueY_diff);

                                if ((tmpValueX_diff < -6) && (tmpValueY_diff < -6))
                                {
                                    nearestSeries.Add(seriesTracking);
                                    minimumDistance = distance;
                                    cursorLocation = pointFloat;
                                    this.m_DrawDataDataValueInfo.DataValue.X = point.X;
                                    this.m_DrawDataDataValueInfo.DataValue.Y = point.Y;
                                    if (!float.IsNaN(tmpValueY))
                                        this.m_DrawDataDataValueInfo.DataValue.Z = tmpValueY;
                                    this.m_DrawDataDataValueInfo.DataValue.Tag = point.Tag;
                                    this.m_DrawDataDataValueInfo.Series = (SeriesBasePolar)seriesTracking;
                                }
                            }
                        }
                        else
                        {
                            // A strictly closer point discards all earlier candidates and becomes
                            // the new reference for later ties.
                            nearestSeries.Clear();
                            cursorLocation = pointFloat;
                            minimumDistance = distance;
                            pointOld = point;
                            nearestSeries.Add(seriesTracking);
                            this.m_DrawDataDataValueInfo.DataValue.X = pointOld.X;
                            this.m_DrawDataDataValueInfo.DataValue.Y = pointOld.Y;
                            if (!float.IsNaN(tmpValueY))
                                this.m_DrawDataDataValueInfo.DataValue.Z = tmpValueY;
                            this.m_DrawDataDataValueInfo.DataValue.Tag = point.Tag;
                            this.m_DrawDataDataValueInfo.Series = (SeriesBasePolar)seriesTracking;
                        }
                    }
                }
            }

            // Each tied series gets result rows, all filled from the single stored DataValue of
            // the winning point.
            foreach (IDataCursor<PointDouble3D> seriesTracking in nearestSeries)
            {
                SeriesBasePolar angSeries = seriesTracking as SeriesBasePolar;
                if (angSeries != null)
                {
                    this.AddResultTableValues(angSeries);
                }
            }

            //one or more series is tracked
            if (!float.IsNaN(cursorLocation.X))
            {
                //Track mouse with tracking spot
                if (m_bShowTrackingPoint)
                {
                    UpdateTrackingPoint(engine, cursorLocation);
                }

                //add tool results to the draw data
                AddResultsToDrawData(engine, cursorLocation);
            }

            //update polar axis indicator
            ProcessPolarAxisIndicator(engine, cursorLocation);

            // ProcessPolarAxisIndicator has just run even when nothing was found, and with Series
            // null it freed the indicator draw data; the returned location is NaN in that case.
            return cursorLocation;
        }
        private void AddResultTableValues(SeriesBasePolar series)
        {
            // Adds no rows when the table is hidden; the series argument is one of the tied
            // nearest series.
            if (series == null || !m_bShowResultTable)
            {
                return;
            }
            List<string> dependingAxisValues = new List<string>();
            string seriesName = series.Title.Text;
            // Series with neither points nor line visible get no rows. Otherwise three rows are
            // added under the series title: X, Y and Z of the stored value, each with a label
            // fetched by resource ID and formatted with the default ToString.
            if (series.PointsVisible || series.LineVisible)
            {
                dependingAxisValues.Clear();
                dependingAxisValues.Add(m_DrawDataDataValueInfo.DataValue.X.ToString());
                AddResultTableItem(series, seriesName, Strings.FromID(82223), dependingAxisValues);
                dependingAxisValues.Clear();
                dependingAxisValues.Add(m_DrawDataDataValueInfo.DataValue.Y.ToString());
                AddResultTableItem(series, seriesName, Strings.FromID(82217), dependingAxisValues);
                dependingAxisValues.Clear();
                dependingAxisValues.Add(m_DrawDataDataValueInfo.DataValue.Z.ToString());
                AddResultTableItem(series, seriesName, Strings.FromID(82239), dependingAxisValues);
            }
        }
        /// <summary>
        /// Euclidean pixel distance between two screen points; (0,0) to (3,4) gives 5.
        /// </summary>
        internal double GetDistance(PointFloat circleCenterLocation, PointFloat toThisLocation)
        {
            //Calculate distance from amplitude 0
            double deltaX1 = Math.Abs(circleCenterLocation.X - toThisLocation.X);
            double deltaY1 = Math.Abs(circleCenterLocation.Y - toThisLocation.Y);

            return Math.Sqrt((deltaX1 * deltaX1) + (deltaY1 * deltaY1));
        }

        /// <summary>
        /// Builds the four corners of a box of the given full width and height centered at the
        /// origin. They are rotated by the negated text angle, converted from degrees to radians
        /// with π/180, and then moved to the arrow point.
        /// </summary>
        internal SharpDX.Vector2[] CalculateBackgroundPoints(SizeFloat textRectSize, double textAngle, PointFloat _ArrowPoint)
        {
            //Calculate points for background triangle

            var halfWidth = textRectSize.Width;
            var halfHeight = textRectSize.Height;
            var angle = -(float)(0.017453292519943295 * textAngle);

            var translate = new SharpDX.Vector2((float)_ArrowPoint.X, (float)_ArrowPoint.Y);

            //rectangle x,y   - >  x_off,y_off
            //0,0             - >   -0.5*wid, -0.5*hei
            var vlist = new SharpDX.Vector2[4];
            // Corner order is top-left, top-right, bottom-right, bottom-left in local coordinates;
            // a 40 by 20 box gives corners at ±20, ±10.
            vlist[0].X = -0.5f * halfWidth;
            vlist[0].Y = -0.5f * halfHeight;

            vlist[1].X = 0.5f * halfWidth;
            vlist[1].Y = -0.5f * halfHeight;

            vlist[2].X = 0.5f * halfWidth;
            vlist[2].Y = 0.5f * halfHeight;

            vlist[3].X = -0.5f * halfWidth;
            vlist[3].Y = 0.5f * halfHeight;

            // Rotation is applied before translation, so the box turns about its own center and
            // then moves to the arrow point.
            var tform = Matrix.RotationZ(angle) * Matrix.Translation(translate.X, translate.Y, 0);
            // Transforms the corners in place, writing the results back into the same array.
            SharpDX.Vector2.TransformCoordinate(vlist, ref tform, vlist);

            return vlist;
        }
        /// <summary>
        /// Returns a <see cref="RenderingDefinitions.ColorRD"/> that represents the DataCursor color
        /// </summary>
        /// <param name="series"></param>
        /// <returns></returns>
        internal override RenderingDefinitions.ColorRD GetCursorColor(ChartNode series)
        {
            // The cursor color is the series line color; the argument must be a SeriesBasePolar
            // for the cast to succeed.
            return ((SeriesBasePolar)series).m_lineStyle.m_ColorRD;
        }

        /// <summary>
        /// Returns a <see cref="RenderingDefinitions.ColorRD"/> that represents the text color
        /// </summary>
        /// <param name="series"></param>
        /// <returns></returns>
        internal override RenderingDefinitions.ColorRD GetTextColor(ChartNode series)
        {
            // Text uses the series title color, with the same cast requirement.
            return ((SeriesBasePolar)series).m_title.m_ColorRD;
        }

        /// <summary>
        /// Renders DataCursor
        /// </summary>
        /// <param name="engine"></param>
        internal override void Render(IRenderingEngine engine)
        {
            // The base cursor items are drawn first, then the polar indicator on top of them.
            base.Render(engine);

            //Render polar axis indicator
            if (m_bShowPolarAxisIndicator && this.m_DrawDataDataValueInfo.Series != null)
            {
                RenderingDefinitions.ColorRD angleBackgroundColor;
                if (m_Configure.m_bAngleLabelDynamicColor == true)
                {
                    // With dynamic color the label background is the tracked point color at alpha
                    // 100 of 255, so the plot shows through it.
                    var c = System.Windows.Media.Color.FromArgb(100, m_ForegroundColor.R, m_ForegroundColor.G, m_ForegroundColor.B);
                    angleBackgroundColor = ExtensionsClass.ToColorRD(c);
                }
                else
                    angleBackgroundColor = m_Configure.m_AngleLabelBackground;

                RenderingDefinitions.ColorRD amplitudeBackgroundColor;
                if (m_Configure.m_bAmplitudeLabelDynamicColor == true)
                {
                    var c = System.Windows.Media.Color.FromArgb(100, m_ForegroundColor.R, m_ForegroundColor.G, m_ForegroundColor.B);
                    amplitudeBackgroundColor = ExtensionsClass.ToColorRD(c);
                }
                else
                    amplitudeBackgroundColor = m_Configure.m_AmplitudeLabelBackground;

                // Both lines need ShowHaircrossLines and their own visibility flag in Configure.
                if (ShowHaircrossLines)
                {
                    if (m_Configure.m_bAmplitudeLineVisible)
                    {
                        engine.DrawWithDrawData(m_DrawDataAmplitudeLabelLine);
                    }
                    if (m_Configure.m_bAngleLineVisible)
                    {
                        engine.DrawWithDrawData(m_DrawDataAngleLabelLine);
                    }
                }

                if (this.ShowLabels)
                {
                    //draw angle label
                    if (this.m_Configure.m_bAngleLabelVisible)
                    {
                        // Drawing order is the rotated bordered box, then the text, then the
                        // pointer triangle.
                        engine.DrawRotatedRectBordered(new PointFloat() { X = 0.5f, Y = 0.5f }, this.m_AngleLabelArrow, m_DrawDataAngleLabelTextRect, angleBackgroundColor, angleBackgroundColor, Direction.Center, m_dAngleTextAngle, BorderType.Left, 2f, m_Configure.m_AngleBorderColor, m_Configure.m_AngleBorderColor);
                        if (m_DrawDataAngleLabelText != null)
                            engine.DrawRotatedString(m_DrawDataAngleLabelText);
                        engine.DrawWithDrawData(m_DrawDataAngleLabelBackground);
                    }

                    if (this.m_Configure.m_bAmplitudeLabelVisible)
                    {

                        //draw amplitude label
                        engine.DrawRotatedRectBordered(
                            new PointFloat() { X = 0.5f, Y = 0.5f }, this.m_AngleLabelLocation, m_DrawDataAmplitudeLabelTextRect, amplitudeBackgroundColor, amplitudeBackgroundColor, Direction.Center, m_dAmplitudeTextAngle, BorderType.Left, 2f, m_Configure.m_AmplitudeBorderColor, m_Configure.m_AmplitudeBorderColor);
                        // The amplitude label has no separate pointer triangle; only its box and
                        // text are drawn.
                        engine.DrawRotatedString(m_DrawDataAmplitudeLabelText);
                    }
                }
            }
        }
        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            // Draw data is disposed only on an explicit dispose, but the references are nulled in
            // both cases before the base class runs.
            if (disposing)
            {
                if (m_DrawDataAngleLabelBackground != null)
                {
                    m_DrawDataAngleLabelBackground.Dispose();
                }

                if (m_DrawDataAmplitudeLabelBackground != null)
                {
                    m_DrawDataAmplitudeLabelBackground.Dispose();
                }

                if (m_DrawDataAmplitudeLabelLine != null)
                {
                    m_DrawDataAmplitudeLabelLine.Dispose();
                }

                if (m_DrawDataAngleLabelLine != null)
                {
                    m_DrawDataAngleLabelLine.Dispose();
                }
            }

            m_DrawDataAngleLabelBackground = null;
            m_DrawDataAmplitudeLabelBackground = null;
            m_DrawDataAngleLabelLine = null;
            m_DrawDataAmplitudeLabelLine = null;
            base.Dispose(disposing);
        }

        #endregion method

        #region Operators (1) 

        /// <summary>
        /// Returns a string that represents this DataCursor
        /// </summary>
        /// <returns>A string that represents this DataCursor</returns>
        public override string ToString()
        {
            // Always returns an empty string.
            return "";
        }

        #endregion Operators

        #region Others (5) 

        // Public Methods (2) 

        /// <summary>
        /// Gets a <see cref="PointDouble3D"/> with current angle and amplitude
        /// </summary>
        /// <returns></returns>
        public PointDouble3D GetAngleAndAmplitude()
        {
            // Returns the last tracked angle, amplitude, value and tag; it reads
            // m_DrawDataDataValueInfo, which ClearInternals sets to null on final release.
            return new PointDouble3D(this.m_DrawDataDataValueInfo.DataValue.X, this.m_DrawDataDataValueInfo.DataValue.Y,
                this.m_DrawDataDataValueInfo.DataValue.Z, this.m_DrawDataDataValueInfo.DataValue.Tag);
        }
        /// <summary>
        /// Whether to show polar axis indicator
        /// </summary>
        [System.ComponentModel.Description("ShowPolarAxisIndicator. This is a dependency property.")]
public bool ShowPolarAxisIndicator
        {
            // Reads the dependency property; the render code uses m_bShowPolarAxisIndicator, which
            // OnShowPolarAxisIndicatorChanged keeps in sync.
            get { return (bool)GetValue(ShowPolarAxisIndicatorProperty); }
            set { SetValue(ShowPolarAxisIndicatorProperty, value); }
        }
        /// <summary>
        /// Called when a dependency property has changed
        /// </summary>
        /// <param name="d"></param>
        /// <param name="e"></param>
internal static void OnShowPolarAxisIndicatorChanged(System.Windows.DependencyObject d, System.Windows.DependencyPropertyChangedEventArgs e)
        {
            var dataCursorPolar = (DataCursorPolar)d;

            // SetValueType writes the field and reports whether the value actually changed, so
            // setting the same value does not dirty the view.
            bool bValueChanged = ChartNode.SetValueType<bool>(ref dataCursorPolar.m_bShowPolarAxisIndicator, (bool)e.NewValue);
            
            if (bValueChanged)
            {
                dataCursorPolar.SetViewDirty(DirtyReason.DependencyPropertyChange, null);
            }
        }
        /// <summary>
        /// Gets or sets Configure
        /// </summary>
        [System.ComponentModel.Description("Configure. This is a dependency property.")]
public ConfigurePolar Configure
        {
            // The backing field m_Configure is updated by OnConfigureChanged, not by this setter
            // directly.
            get { return (ConfigurePolar)GetValue(ConfigureProperty); }
            set { SetValue(ConfigureProperty, value); }
        }
        /// <summary>
        /// Called when a dependency property has changed
        /// </summary>
        /// <param name="d"></param>
        /// <param name="e"></param>
internal static void OnConfigureChanged(System.Windows.DependencyObject d, System.Windows.DependencyPropertyChangedEventArgs e)
        {
            var dataCursor = (DataCursorPolar)d;
            // Compares references, so assigning the same ConfigurePolar object again does nothing.
            if (e.NewValue != e.OldValue)
            {
                dataCursor.m_Configure = (ConfigurePolar)e.NewValue;
                dataCursor.SetViewDirty(DirtyReason.DependencyPropertyChange, null);
            }
        }
        /// <summary>
        /// Gets and sets tracking point style
        /// </summary>
        [System.ComponentModel.Description("Gets and sets tracking point style. This is a dependency property.")]
public PointShapeStyle TrackingPointStyle
        {
            // Changes are handled by the base class callback
            // DataCursor.OnTrackingPointStyleChanged.
            get { return (PointShapeStyle)GetValue(TrackingPointStyleProperty); }
            set { SetValue(TrackingPointStyleProperty, value); }
        }

        // Fields (3) 

        public static readonly System.Windows.DependencyProperty ShowPolarAxisIndicatorProperty = ChartNode.RegisterDependencyProperty<bool, DataCursor>(Strings.FromID(82233), false, new System.Windows.PropertyChangedCallback(OnShowPolarAxisIndicatorChanged), null, null);
        /// <summary>
        /// ShowPolarAxisIndicatorProperty above is registered with DataCursor as its owner type and
        /// a default of false, while these two use DataCursorPolar; Configure defaults to null
        /// until Initialize pushes the object it creates.
        /// </summary>
        public static readonly System.Windows.DependencyProperty ConfigureProperty = ChartNode.RegisterDependencyProperty<ConfigurePolar, DataCursorPolar>(Strings.FromID(82194), null, new System.Windows.PropertyChangedCallback(OnConfigureChanged), null, null);
        public static readonly System.Windows.DependencyProperty TrackingPointStyleProperty = ChartNode.RegisterDependencyProperty<PointShapeStyle, DataCursorPolar>(Strings.FromID(82200), null, new System.Windows.PropertyChangedCallback(DataCursor.OnTrackingPointStyleChanged), null, null);

        #endregion Others
    }
}
