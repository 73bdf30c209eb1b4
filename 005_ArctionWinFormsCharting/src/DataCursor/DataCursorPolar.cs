/*
 * Tracks the mouse over a polar chart and shows the closest data point. UpdateTracking collects
 * the series that have cursor tracking enabled, asks each one for its nearest point, and keeps the
 * closest hit together with any equally close hits whose values practically match. It stores the
 * angle, amplitude and value of that hit in m_polarResults, then draws the tracking point and the
 * result table. BeginRenderPolarAxisIndicator turns the hit into cached draw data and label
 * fields: an angle label with a pointer triangle, an amplitude label, an amplitude circle and an
 * angle line. Render draws only from the data cached by the last tracking pass, and FreeDrawData,
 * Release and Dispose discard that data.
 */
namespace Arction.WinForms.Charting.DataCursor
{
    using System;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.Linq;
    using Arction.WinForms.Charting;
    using Arction.WinForms.Charting.SeriesPolar;
    using Arction.WinForms.Charting.Axes;
    using Arction.RenderingEngine;
    using Arction.RenderingDefinitions;
    using System.Windows.Forms;
    using System.Drawing;
    using Arction.WinForms.Charting.TypeConverters;

    /// <summary>
    /// DataCursor shows amplitude and angle values of the closest PolarAreaSeries to the mouse cursor.
    /// </summary>
    /// 
    [TypeConverter(typeof(GeneralTypeConverter))]
    [Serializable]
    [Description("DataCursor shows information about the closest data value to the mouse cursor.")]
    public class DataCursorPolar : DataCursor
    {
        #region internal variables
        /// <summary>
        /// Holds the last hit found by UpdateTracking: X is the angle, Y the amplitude, Z the point
        /// value, plus the owning series. The indicator, the result table rows and
        /// GetAngleAndAmplitude all read it. It is not serialized, so UpdateTracking recreates it
        /// when it is null.
        /// </summary>
        [NonSerialized]
        internal DataCursorPolarResults m_polarResults;

        /// <summary>
        /// Controls both building the indicator in BeginRenderPolarAxisIndicator and drawing it in
        /// Render. Initialize sets it to true.
        /// </summary>
        internal bool m_bShowPolarAxisIndicator;

        /// <summary>
        /// Triangle that points from the angle label out to the outer rim at the tracked angle.
        /// BeginRenderPolarAxisIndicator rebuilds it on each pass that finds a series.
        /// </summary>
        [NonSerialized]
        private DrawData m_AngleBackgroundDrawData;
        [NonSerialized]
        private DrawData m_AmplitudeBackgroundDrawData;

        /// <summary>
        /// Line from the tracked point outward to the rim along the same angle.
        /// </summary>
        [NonSerialized]
        private DrawData m_AngleLineDrawData;
        /// <summary>
        /// Circle centred on the view centre whose radius reaches the tracked point.
        /// </summary>
        [NonSerialized]
        private DrawData m_AmplitudeLineDrawData;

        /// <summary>
        /// Built by BeginRenderPolarAxisIndicator. Render draws each one over its rotated
        /// background rectangle.
        /// </summary>
        [NonSerialized]
        internal BatchTextDrawItem m_drawAngleTextItem;
        [NonSerialized]
        internal BatchTextDrawItem m_drawAmplitudeTextItem;
        /// <summary>
        /// Screen centre of the amplitude label, placed on the amplitude axis at the tracked
        /// amplitude.
        /// </summary>
        [NonSerialized]
        private PointFloat m_amplitudePoint;
        /// <summary>
        /// Screen centre of the angle label, placed just beyond the plot radius along the tracked
        /// angle.
        /// </summary>
        [NonSerialized]
        private PointFloat m_anglePoint;
        /// <summary>
        /// Rotation of the angle label background, in degrees. The text item uses this value
        /// flipped by 180 degrees when it falls between 90 and 270.
        /// </summary>
        [NonSerialized]
        private double m_angleRotation;
        [NonSerialized]
        private double m_amplitudeRotation;
        /// <summary>
        /// Measured text size plus 10 px of width and 4 px of height of padding. Render uses it as
        /// the size of the background rectangle.
        /// </summary>
        [NonSerialized]
        private SizeFloat m_angleMargin;
        [NonSerialized]
        private SizeFloat m_amplitudeMargin;
        /// <summary>
        /// Colour taken from the series colour style at the tracked point. Only the four handled
        /// styles update it; any other style keeps the previous colour.
        /// </summary>
        [NonSerialized]
        ColorRD m_DynamicColor;

        /// <summary>
        /// When null, BeginRenderPolarAxisIndicator treats the indicator as hidden. Release sets it
        /// to null and only the Configure setter assigns it again.
        /// </summary>
        internal ConfigurePolar m_Configure;
        #endregion internal variables

        #region constructors
        /// <summary>
        /// Initializes a new instance of the DataCursorPolar class.
        /// </summary>
        public DataCursorPolar()
            : this(null)
        {
        }

        /// <summary>
        /// Initializes a new instance of the DataCursorPolar class.
        /// </summary>
        /// <param name="owner">The Parent object.</param>
        public DataCursorPolar(IChartNode owner) : base(owner)
        {
            // Creates the results holder and the configuration, and turns the result table off by
            // default.
            Initialize();
        }
        #endregion constructors

        #region public properties
        /// <summary>
        /// Shows or hides the polar axis indicator. 
        /// </summary> 
        [Description("Shows or hides the polar axis indicator.")]
        public bool ShowPolarAxisIndicator
        {
            get { return m_bShowPolarAxisIndicator; }
            // Raises a change notification only when SetVal reports that the value actually
            // changed.
            set { if (SetVal(ref m_bShowPolarAxisIndicator, value)) OnPropertyChanged(this, this, 0u, ""); }
        }

        /// <summary>
        /// Polar configurations.
        /// </summary>
        [Description("Polar configurations")]
        public ConfigurePolar Configure
        {
            get { return m_Configure; }
            // Notifies on every assignment, even when the same instance is assigned again.
            set { m_Configure = value; OnPropertyChanged(this, this, 0u, ""); }
        }

        /// <summary>
        /// Tracking point style.
        /// </summary>
        [Description("Tracking point style.")]
        public PointShapeStyle TrackingPointStyle
        {
            get { return m_trackingPointStyle; }
            // Delegates to SetTrackingPointStyle, then always notifies.
            set { SetTrackingPointStyle(value); OnPropertyChanged(this, this, 0u, ""); }
        }
        #endregion public properties

        #region internal properties
        internal SharedFont GetFont()
        {
            // Takes the family and size from the base FontParams but bold and italic from
            // m_labelFont. It returns a new SharedFont on every call and is called several times
            // per tracking pass.
            return new SharedFont(base.FontParams.Family, base.FontParams.Size, m_labelFont.Bold, m_labelFont.Italic);
        }
        #endregion internal properties

        #region internal methods
        private void Initialize()
        {
            m_polarResults          = new DataCursorPolarResults();
            m_bShowPolarAxisIndicator   = true;
            m_Configure        = new ConfigurePolar(this);
            // With the table off, AddSeriesResults returns at once, so no rows are added until the
            // table is enabled.
            base.m_bShowResultTable = false;

            Initialize_Internal();
        }

        internal override bool HasSameProperties(IChartNodeInt value)
        {
            // The results are combined with OR, so the method returns true if the base or any one
            // of the checked sub-objects returns true.
            bool bRet   = base.HasSameProperties(value);

            if (m_results != null)
            { bRet |= m_results.HasSameProperties(this); }

            if (m_Configure != null)
            { bRet |= m_Configure.HasSameProperties(this); }

            if (m_trackingPointStyle != null)
            { bRet |= m_trackingPointStyle.HasSameProperties(this); }

            return bRet;
        }
        void Initialize_Internal()
        {
        }

        internal override void Release(bool values)
        {
            // Only a release with values set drops the results and configuration. UpdateTracking
            // recreates the results, but the configuration stays null.
            if (values)
            {
                if (m_polarResults != null)
                { m_polarResults.Dispose(); }

                if (m_Configure != null)
                { m_Configure.Dispose(); }
                m_Configure = null;

                m_polarResults = null;
            }
        }

        internal override void FreeDrawData(DataCursorRes cachetype)
        {
            base.FreeDrawData(cachetype);

            // Only the NULL cache type frees the four polar draw objects; other cache types are
            // handled by the base class alone.
            if (cachetype == DataCursorRes.NULL)
            {
                ExtensionsClass.DisposeDrawData(m_AngleBackgroundDrawData);
                ExtensionsClass.DisposeDrawData(m_AmplitudeBackgroundDrawData);
                ExtensionsClass.DisposeDrawData(m_AmplitudeLineDrawData);
                ExtensionsClass.DisposeDrawData(m_AngleLineDrawData);
                m_AngleBackgroundDrawData    = null;
                m_AmplitudeBackgroundDrawData    = null;
                m_AmplitudeLineDrawData    = null;
                m_AngleLineDrawData    = null;
            }
        }

        internal void BeginRenderPolarAxisIndicator(IRenderingEngine renderingEngine, PointFloat pt)
        {
            // Hidden indicator, no hit or no configuration: the cached draw data is freed, so
            // Render has nothing stale to draw.
            if (!m_bShowPolarAxisIndicator || m_polarResults.m_Series == null || m_Configure == null)
            {
                ExtensionsClass.DisposeDrawData(m_AngleBackgroundDrawData);
                ExtensionsClass.DisposeDrawData(m_AmplitudeBackgroundDrawData);
                ExtensionsClass.DisposeDrawData(m_AmplitudeLineDrawData);
                ExtensionsClass.DisposeDrawData(m_AngleLineDrawData);
                m_AngleBackgroundDrawData    = null;
                m_AmplitudeBackgroundDrawData    = null;
                m_AmplitudeLineDrawData    = null;
                m_AngleLineDrawData    = null;
                return;
            }

            // Picks the palette input by colour style: amplitude uses Y, angle uses X and value
            // uses Z. For example, PalettedByAmplitude with amplitude 7.5 looks up the palette
            // colour at 7.5.
            if ((m_polarResults.m_Series as SeriesBasePolar).ColorStyle == PolarColorStyle.PalettedByAmplitude)
            {
                System.Drawing.Color color;
                (m_polarResults.m_Series as SeriesBasePolar).ValueRangePalette.GetColorByValue(m_polarResults.m_SeriesPt.Y, out color);
                m_DynamicColor = (ColorRD)color;
            }
            else if ((m_polarResults.m_Series as SeriesBasePolar).ColorStyle == PolarColorStyle.LineColor)
            {
                m_DynamicColor = ExtensionsClass.ToColorRD((m_polarResults.m_Series as SeriesBasePolar).LineStyle.Color);
            }
            else if ((m_polarResults.m_Series as SeriesBasePolar).ColorStyle == PolarColorStyle.PalettedByAngle)
            {
                System.Drawing.Color color;
                (m_polarResults.m_Series as SeriesBasePolar).ValueRangePalette.GetColorByValue(m_polarResults.m_SeriesPt.X, out color);
                m_DynamicColor = (ColorRD)color;
            }
            else if ((m_polarResults.m_Series as SeriesBasePolar).ColorStyle == PolarColorStyle.PalettedByValue)
            {
                System.Drawing.Color color;
                (m_polarResults.m_Series as SeriesBasePolar).ValueRangePalette.GetColorByValue(m_polarResults.m_SeriesPt.Z, out color);
                m_DynamicColor = (ColorRD)color;
            }

            SeriesBasePolar seriesPolar = m_polarResults.m_Series as SeriesBasePolar;

            AxisPolar axis = seriesPolar.m_AxisPolar;

            // Half of the axis's visible maximum radius. It sets how far out the angle label sits.
            double maxRadius = (m_polarResults.m_Series as SeriesBasePolar).m_AxisPolar.m_VisibleRadiusMax / 2;

            double angle     = m_polarResults.m_SeriesPt.X;
            double amplitude = m_polarResults.m_SeriesPt.Y;

            // Formats with two decimals and group separators, following the current culture; for
            // example 1234.567 gives "1,234.57" in en-US.
            string strLabel     = angle.ToString("N2");
            RectangleRD rect    = m_chart.MeasureText(strLabel, GetFont());
            m_angleMargin       = rect.Size;

            // Screen point to the right of the centre at maxRadius + 40 px + half the label width,
            // converted back to polar. Only its amplitude is used, as the radius for the angle
            // label along the tracked angle.
            PointPolar ptMargin   = axis.CoordToValue(new PointFloat((float)(axis.m_ptViewCenter.X + maxRadius + 40 + m_angleMargin.Width / 2f), axis.m_ptViewCenter.Y), false);
            // Rim point at the tracked angle, using the minimum amplitude when the amplitude axis
            // is reversed and the maximum otherwise.
            PointFloat ptFxSeries = ExtensionsClass.ToPointFloat(axis.ValueToCoordDouble(angle, axis.m_bAmplitudeReversed ? axis.m_dMinAmplitude : axis.m_dMaxAmplitude, false));
            if (ptFxSeries.IsNaN)
            {
                // Returning here leaves the draw data and label fields from the previous pass in
                // place.
                return; 
            }
            
            axis.m_bDiamAxisLineVisible = true;

            // Calculate some points.
            PointPolar innerMarginCursor = new PointPolar(angle, ptMargin.Amplitude, null);
            PointPolar maxMarginCursor   = new PointPolar(angle, axis.m_bAmplitudeReversed ? axis.m_dMinAmplitude : axis.m_dMaxAmplitude, null);
            m_anglePoint           = ExtensionsClass.ToPointFloat(axis.ValueToCoord(innerMarginCursor, false));
            PointFloat outerMargin = ExtensionsClass.ToPointFloat(axis.ValueToCoord(maxMarginCursor, false));

            // Calculate rotation
            m_angleRotation     = axis.m_bReversed ? (360 - angle + (axis.m_dAngularAxisRenderedAngleRad * 180 / Math.PI)) % 360 : (angle + (axis.m_dAngularAxisRenderedAngleRad * 180 / Math.PI)) % 360;
            // The rotation above is the angle plus the rendered axis offset in degrees, mod 360,
            // or 360 minus the angle when the axis is reversed. For example, angle 30 with offset
            // 0 gives 30, or 330 when reversed. The text angle is flipped so text between 90 and
            // 270 stays upright, so 200 becomes 20. A negative remainder stays negative and is not
            // flipped.
            m_drawAngleTextItem = new BatchTextDrawItem((object)this, null, strLabel, m_anglePoint, GetFont(), m_Configure.m_bAngleLabelDynamicColor ? m_DynamicColor : m_Configure.m_AngleLabelForeground, Alignment.Center, Alignment.Center,
                                                        m_angleRotation <= 270 && m_angleRotation % 360 >= 90 ? m_angleRotation - 180 : m_angleRotation, ref rect);
            // Padding is added only after the text item has been built from the measured
            // rectangle.
            m_angleMargin.Width  += 10;
            m_angleMargin.Height += 4;

            
            // New calculations for the value label.
            m_amplitudeRotation    = ((axis.AmplitudeAxisRenderedAngle - 90) % 360);
            // The amplitude label sits on the AmplitudeAxisAngle of the view's first polar axis at
            // the tracked amplitude. Its rotation above is the rendered amplitude-axis angle minus
            // 90, mod 360.
            PointPolar ptAmplitude = new PointPolar(seriesPolar.m_chart.m_viewPolar.m_listAxesPolar[0].AmplitudeAxisAngle, amplitude, null);
            m_amplitudePoint       = ExtensionsClass.ToPointFloat(axis.ValueToCoord(ptAmplitude, false));
            string strAmplitude    = amplitude.ToString("N2");
            RectangleRD amplitudeRectangle  = m_chart.MeasureText(strAmplitude, GetFont());
            m_amplitudeMargin      = amplitudeRectangle.Size;
            // Moves a negative angle into range by adding 360 once, so -45 becomes 315. From 180
            // to 360 the text is flipped; for example, rendered 200 gives a rotation of 110 and a
            // text angle of -70.
            double dLabelAngle     = axis.AmplitudeAxisRenderedAngle < 0 ? axis.AmplitudeAxisRenderedAngle + 360 : axis.AmplitudeAxisRenderedAngle;
            m_drawAmplitudeTextItem = new BatchTextDrawItem((object)this, null, strAmplitude, m_amplitudePoint, GetFont(), m_Configure.m_bAmplitudeLabelDynamicColor ? m_DynamicColor : m_Configure.m_AmplitudeLabelForeground, Alignment.Center, Alignment.Center,
                                                            dLabelAngle <= 360 && dLabelAngle >= 180 ? m_amplitudeRotation - 180 : m_amplitudeRotation, ref amplitudeRectangle);
            m_amplitudeMargin.Width  += 10;
            m_amplitudeMargin.Height += 4;

            // The triangle is based on a rectangle 4 px larger in each direction than the label
            // background, so its base lies just outside the label border.
            SizeFloat angleLabelBackgroundSize = m_angleMargin;
            angleLabelBackgroundSize.Width += 4;
            angleLabelBackgroundSize.Height += 4;

            // Create Triangle
            SharpDX.Vector2[] triangleSet = GetCornersFromCenter(angleLabelBackgroundSize, m_angleRotation, m_anglePoint);
            // Uses rotated corners 0 and 3, the edge that lay at -w/2 before rotation, plus the
            // rim point, forming a pointer from the label to the rim.
            renderingEngine.MakeTriangleDrawData(
                ref m_AngleBackgroundDrawData,
                new PointFloat[] { new PointFloat()
                {
                    X = triangleSet[0].X,
                    Y = triangleSet[0].Y
                },
                new PointFloat()
                {
                    X = triangleSet[3].X,
                    Y = triangleSet[3].Y,
                },
                new PointFloat()
                {
                    X = outerMargin.X,
                    Y = outerMargin.Y
                }},
                m_Configure.m_AngleBorderColor,
                true);

            // Radius of the amplitude circle. It is measured from the screen position of the hit,
            // not from its amplitude value.
            double amplitudeValueOnAngle = GetDistanceFromDialogCenter(axis.m_ptViewCenter, pt);

            PointFloat[] edges           = null;
            RectangleRD dataCoords       = default(RectangleRD);
            // A full 0 to 2π sector with 0.5 px added to the radius, drawn in the amplitude line
            // style.
            renderingEngine.MakeArcSectorDrawData(axis.m_ptViewCenter, 0, 2 * Math.PI, 0, 0, amplitudeValueOnAngle + 0.5, m_Configure.m_AmplitudeLineStyle.m_ColorRD, m_Configure.m_AmplitudeLineStyle.m_ColorRD,
                                                  m_Configure.m_AmplitudeLineStyle.m_dWidth, false, m_Configure.m_AmplitudeLineStyle.m_enumPattern, m_Configure.m_AmplitudeLineStyle.m_iPatternScale, ref edges, ref dataCoords, ref m_AmplitudeLineDrawData);
            // Uses the angle line style; both endpoints are screen coordinates.
            renderingEngine.MakeLineDrawData(ref m_AngleLineDrawData, new PointFloat[] { new PointFloat(pt.X, pt.Y), ptFxSeries },
                                             true, (float)m_Configure.m_AngleLineStyle.m_dWidth, m_Configure.m_AngleLineStyle.m_enumPattern, m_Configure.m_AngleLineStyle.m_iPatternScale,
                                             m_Configure.m_AngleLineStyle.m_enumAntiAliasing, m_Configure.m_AngleLineStyle.m_LineColorRD, LineJointMitering.Mitering, false, false);
        }

        internal override PointFloat UpdateTracking(IRenderingEngine renderingEngine, PointFloat ptMouse, bool bForce)
        {
            // Recreates the results holder after a Release so tracking can continue.
            if (m_polarResults == null)
            { m_polarResults = new DataCursorPolarResults(); }

            IList<IDataCursor<PointDouble3D>> trackableSeries = new List<IDataCursor<PointDouble3D>>();
            List<SeriesBasePolar> allSeries = m_chart.ViewPolar.GetAllSeries();
            m_results.Clear();

            foreach (SeriesBasePolar series in allSeries)
            {
                IDataCursor<PointDouble3D> cursorSeries = series;
                // Only series with cursor tracking enabled take part.
                if (cursorSeries != null && series.m_bEnableCursorTracking)
                { trackableSeries.Add(cursorSeries); }
            }

            float minDistance         = float.MaxValue;
            PointFloat ptClosest      = new PointFloat(float.NaN, float.NaN);
            // Cleared before the search, so a pass with no hit makes the indicator hide itself.
            m_polarResults.m_Series   = null;
            PointDouble3D closestValue = new PointDouble3D(double.NaN, double.NaN, double.NaN);
            List<IDataCursor<PointDouble3D>> closestSeries = new List<IDataCursor<PointDouble3D>>();

            foreach (IDataCursor<PointDouble3D> cursorSeries in trackableSeries)
            {
                PointFloat ptNearest;
                float distance;
                // The distance returned here is replaced below by the screen distance between
                // ptNearest and the mouse.
                PointDouble3D value = cursorSeries.GetNearestDataPoint(ptMouse, this, out ptNearest, out distance);
                if (ptNearest.IsNaN)
                { continue; }

                float pointValue = float.NaN;
                // Z is used as an index into the series Points; NaN or -1 means there is no point
                // value.
                if (!double.IsNaN(value.Z) && value.Z != -1)
                { pointValue = (cursorSeries as SeriesBasePolar).Points[(int)value.Z].m_Value; }

                distance = MathRoutines.Distance(ptNearest, ptMouse);
                // A NaN distance fails this test and is skipped, as is any hit farther than the
                // best so far.
                if (!(distance <= minDistance))
                { continue; }

                if (distance < minDistance)
                {
                    // A strictly closer hit drops all earlier ties and becomes the new reference
                    // value.
                    closestSeries.Clear();
                    closestValue = value;
                }
                else if (!(value.X == closestValue.X && value.Y == closestValue.Y))
                {
                    // Equally close points count only when their values are practically the same.
                    double dLogX = Math.Log10(Math.Abs(value.X - closestValue.X));
                    // A tie is kept only if both X and Y differ from the reference by less than
                    // 1e-6. A difference of 1e-7 gives -7 and is kept. A zero difference gives
                    // negative infinity, which also passes. Identical values skip this check
                    // altogether.
                    double dLogY = Math.Log10(Math.Abs(value.Y - closestValue.Y));
                    if (!(dLogX < -6 && dLogY < -6))
                    { continue; }
                }

                // Each accepted tie overwrites the stored point, so the last tied series drives
                // the indicator. Z is overwritten only when the hit has a point value; otherwise
                // it keeps its earlier value.
                closestSeries.Add(cursorSeries);
                minDistance = distance;
                ptClosest   = ptNearest;
                m_polarResults.m_SeriesPt.X = value.X;
                m_polarResults.m_SeriesPt.Y = value.Y;
                if (!float.IsNaN(pointValue))
                { m_polarResults.m_SeriesPt.Z = pointValue; }
                m_polarResults.m_SeriesPt.Tag = value.Tag;
                m_polarResults.m_Series = cursorSeries as SeriesBasePolar;
            }

            // Every tied series gets its own rows in the result table, all showing the same stored
            // point.
            foreach (IDataCursor<PointDouble3D> cursorSeries in closestSeries)
            {
                SeriesBasePolar series = cursorSeries as SeriesBasePolar;
                if (series != null)
                { AddSeriesResults(series); }
            }

            // The tracking point and table need a hit. The indicator is called either way and
            // clears itself when there is no series.
            if (!float.IsNaN(ptClosest.X))
            {
                if (m_bShowTrackingPoint)
                { RenderTrackingPoint(renderingEngine, ptClosest); }
                BeginRenderResultTable(renderingEngine, ptClosest);
            }

            BeginRenderPolarAxisIndicator(renderingEngine, ptClosest);
            return ptClosest;
        }

        private void AddSeriesResults(SeriesBasePolar series)
        {
            // Only when the result table is enabled are any rows added.
            if (series == null || !m_bShowResultTable)
            { return; }

            List<string> values = new List<string>();
            string strTitle = series.Title.Text;
            // Adds three rows (angle, amplitude, value) from the shared point using default
            // ToString formatting, unlike the two-decimal labels.
            if (series.PointsVisible || series.LineVisible)
            {
                values.Clear();
                values.Add(m_polarResults.m_SeriesPt.X.ToString());
                AddResultTableRow(series, strTitle, StringTable.Get(23157), values);

                values.Clear();
                values.Add(m_polarResults.m_SeriesPt.Y.ToString());
                AddResultTableRow(series, strTitle, StringTable.Get(23147), values);

                values.Clear();
                values.Add(m_polarResults.m_SeriesPt.Z.ToString());
                AddResultTableRow(series, strTitle, StringTable.Get(23141), values);
            }
        }

        /// <summary>
        /// Calculates distance from dialog center to the given point.
        /// </summary>
        /// <param name="ptViewCenter">The center of the amplitude axis.</param>
        /// <param name="pt">The point to measure to.</param>
        /// <returns>Returns the distance.</returns>
        internal double GetDistanceFromDialogCenter(PointFloat ptViewCenter, PointFloat pt)
        {
            // Plain Euclidean distance; for example, centre (100,100) and point (103,104) give 5.
            double dX = Math.Abs(ptViewCenter.X - pt.X);
            double dY = Math.Abs(ptViewCenter.Y - pt.Y);

            return Math.Sqrt((dX * dX) + (dY * dY));
        }

        /// <summary>
        /// Translates vector inputs from a vector 2 with angle to a vector 2 with the angle transformed.
        /// Used for dialogs and their labels, to get them looking how we want.
        /// </summary>
        /// <param name="size">The size of the label.</param>
        /// <param name="angleRotation">The angle rotation in degrees.</param>
        /// <param name="labelPoint">The point that the label is being drawn from.</param>
        /// <returns>Returns the four rotated corners.</returns>
        internal SharpDX.Vector2[] GetCornersFromCenter(SizeFloat size, double angleRotation, PointFloat labelPoint)
        {
            float w = size.Width;
            float h = size.Height;
            // 0.0174… converts degrees to radians. The sign is flipped because screen Y grows
            // downward.
            float rad = -(float)(0.017453292519943295 * angleRotation); // -'ve due to rendering in y axis being 0 at top Y increasing part way down screen.

            SharpDX.Vector2 trans = new SharpDX.Vector2(labelPoint.X, labelPoint.Y);  // region center is point of rotation
            SharpDX.Vector2[] corners = new SharpDX.Vector2[4];
            // Corners of a w×h rectangle centred on the origin, in the order top-left, top-right,
            // bottom-right, bottom-left in screen terms.
            corners[0].X = -0.5F * w;
            corners[0].Y = -0.5F * h;
            corners[1].X = 0.5F * w;
            corners[1].Y = -0.5F * h;
            corners[2].X = 0.5F * w;
            corners[2].Y = 0.5F * h;
            corners[3].X = -0.5F * w;
            corners[3].Y = 0.5F * h;

            // SharpDX applies row-vector order, so corners are rotated first and then moved to the
            // label point. For example, w=20, h=10, angle 0 and point (50,50) give corner 0 at
            // (40,45) and corner 3 at (40,55).
            SharpDX.Matrix mat = SharpDX.Matrix.RotationZ(rad) * (SharpDX.Matrix.Translation(trans.X, trans.Y, 0));
            SharpDX.Vector2.TransformCoordinate(corners, ref mat, corners); // apply transform to corners
            return corners;
        }

        internal override ColorRD GetSeriesLineColor(ChartNode ClosestSeries)
        {
            // The cast assumes the closest series is a SeriesBasePolar.
            return (ClosestSeries as SeriesBasePolar).m_lineStyle.m_ColorRD;
        }

        internal override ColorRD GetSeriesTitleColor(ChartNode ClosestSeries)
        {
            // The title colour of the polar series, using the same cast as GetSeriesLineColor.
            return (ClosestSeries as SeriesBasePolar).m_title.m_ColorRD;
        }

        internal override void Render(IRenderingEngine renderingEngine)
        {
            base.Render(renderingEngine);

            if (m_bShowPolarAxisIndicator && m_polarResults.m_Series != null)
            {
                ColorRD angletextcolor;
                if (m_Configure.m_bAngleLabelDynamicColor)
                {
                    // Background at alpha 100 over the series colour, so the full-colour text
                    // stays readable on it.
                    angletextcolor = ExtensionsClass.ToColorRD(System.Drawing.Color.FromArgb(100, m_DynamicColor.R, m_DynamicColor.G, m_DynamicColor.B));
                }
                else
                {
                    angletextcolor = m_Configure.m_AngleLabelBackground;
                }

                ColorRD amplitudetextcolor;
                if (m_Configure.m_bAmplitudeLabelDynamicColor)
                {
                    amplitudetextcolor = ExtensionsClass.ToColorRD(System.Drawing.Color.FromArgb(100, m_DynamicColor.R, m_DynamicColor.G, m_DynamicColor.B));
                }
                else
                {
                    amplitudetextcolor = m_Configure.m_AmplitudeLabelBackground;
                }

                // Lines are drawn before the labels, so the labels sit on top of them.
                if (ShowHaircrossLines)
                {
                    if (m_Configure.m_bAmplitudeLineVisible)
                    { renderingEngine.DrawWithDrawData(m_AmplitudeLineDrawData); }
                    if (m_Configure.m_bAngleLineVisible)
                    { renderingEngine.DrawWithDrawData(m_AngleLineDrawData); }    
                }

                #region draw labels
                if (ShowLabels)
                {
                    if (m_Configure.m_bAngleLabelVisible)
                    {
                        // The background uses the unflipped rotation. A rectangle turned by 180
                        // degrees has the same outline, so it still matches the flipped text.
                        renderingEngine.DrawRotatedRectBordered(new PointFloat() { X = 0.5F, Y = 0.5F }, m_anglePoint, m_angleMargin,
                            angletextcolor, angletextcolor,
                            Direction.Up,
                            m_angleRotation, BorderType.BarSeries, 2f, m_Configure.m_AngleBorderColor, m_Configure.m_AngleBorderColor);
                        if (m_drawAngleTextItem != null)
                            renderingEngine.DrawRotatedString(m_drawAngleTextItem);
                        // The pointer triangle is drawn after the label text.
                        renderingEngine.DrawWithDrawData(m_AngleBackgroundDrawData);
                    }
                    if (m_Configure.m_bAmplitudeLabelVisible)
                    {
                       
                        renderingEngine.DrawRotatedRectBordered(new PointFloat() { X = 0.5F, Y = 0.5F }, m_amplitudePoint, m_amplitudeMargin,
                            amplitudetextcolor, amplitudetextcolor, Direction.Up,
                            m_amplitudeRotation, BorderType.BarSeries, 2f, m_Configure.m_AmplitudeBorderColor, m_Configure.m_AmplitudeBorderColor);

                        // The amplitude label has no pointer triangle.
                        renderingEngine.DrawRotatedString(m_drawAmplitudeTextItem);
                    }
                }
                #endregion
            }
        }

        #region dispose
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                // Disposes the four cached draw objects only when called from Dispose rather than
                // a finalizer.
                if (m_AngleBackgroundDrawData != null)
                    m_AngleBackgroundDrawData.Dispose();
                if (m_AmplitudeBackgroundDrawData != null)
                    m_AmplitudeBackgroundDrawData.Dispose();
                if (m_AmplitudeLineDrawData != null)
                    m_AmplitudeLineDrawData.Dispose();
                if (m_AngleLineDrawData != null)
                    m_AngleLineDrawData.Dispose();
            }
            // The fields are cleared in both cases, and the base class is disposed last.
            m_AngleBackgroundDrawData = null;
            m_AmplitudeBackgroundDrawData = null;
            m_AmplitudeLineDrawData = null;
            m_AngleLineDrawData = null;

            // Note: base dispose must be called at the end of the child dispose method
            base.Dispose(disposing);
        }
        #endregion

        #region ToString
        /// <summary>
        /// Converts to human-readable string.
        /// </summary>
        /// <returns>Returns human-readable string.</returns>
        public override string ToString()
        {
            // Always returns an empty string.
            string str  = "";

            return str;
        }
        #endregion ToString
        #endregion internal methods

        #region public methods
        /// <summary>
        /// Gets angle and amplitude values
        /// </summary>
        /// <returns>Returns angle and amplitude values in PointDouble3D</returns>
        public PointDouble3D GetAngleAndAmplitude()
        {
            // Returns the point from the last tracking pass that found a hit, including its tag.
            return new PointDouble3D(m_polarResults.m_SeriesPt.X, m_polarResults.m_SeriesPt.Y, m_polarResults.m_SeriesPt.Z, m_polarResults.m_SeriesPt.Tag);
        }
        #endregion public methods
    }
}
