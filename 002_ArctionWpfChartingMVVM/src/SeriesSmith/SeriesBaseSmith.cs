/*
 * Finds the data point nearest to a mouse position and builds the line and marker graphics for a
 * Smith chart series. Setting Points stores the array, updates PointCount under the data lock and
 * raises a cache notification. CalculateSeriesGraphics converts each point to screen coordinates,
 * keeps them in m_PreCalculatedPF and builds the line and shape draw data. GetNearestDataPoint
 * then hit-tests against those cached coordinates, or asks the view's solver when snapping is on.
 * The cached coordinates are only as current as the last graphics pass, so cursor lookups bound
 * their loops by both the point count and the cache length.
 */
namespace Arction.Wpf.ChartingMVVM.SeriesSmith
{
    using System;
    using System.Windows;
    using System.ComponentModel;

    using Arction.RenderingDefinitions;
    using AxisSmith = Arction.Wpf.ChartingMVVM.Axes.AxisSmith;
    using Arction.Wpf.ChartingMVVM.Views.ViewRound;
    using Arction.Wpf.ChartingMVVM.DataCursor;
    using Arction.Wpf.ChartingMVVM.Views.ViewSmith;

    /// <summary>
    /// Base object for Smith chart series.
    /// </summary>
    [Serializable]
    [Description("PolarSeries base class.")]
    public abstract class SeriesBaseSmith : SeriesRound.SeriesBaseRound, IDisposable, IDataCursor<PointDouble3D>
    {

        #region fields

        /// <summary>
        /// Holds the same array reference that was last assigned through Points; its first
        /// m_iPointCount entries are read when the graphics are built.
        /// </summary>
        internal SmithSeriesPoint[] m_aPoints = new SmithSeriesPoint[0];
        /// <summary>
        /// Screen coordinates of the points from the last CalculateSeriesGraphics pass, read by
        /// GetNearestDataPoint; its length can differ from m_iPointCount until the next pass.
        /// </summary>
        internal PointFloat[] m_PreCalculatedPF = new PointFloat[0];

        #endregion fields

        #region constructing

        /// <summary>
        /// Initializes a new instance of the SeriesBaseSmith class.
        /// </summary>
        protected SeriesBaseSmith()
        {
        }

        /// <summary>
        /// Initializes a new instance of the SeriesBaseSmith class with reference to owner.
        /// </summary>
        /// <param name="owner">View that owns this series.</param>
        /// <param name="axisSmith">Axis.</param>
        protected SeriesBaseSmith(ViewSmith owner, AxisSmith axisSmith)
            : base(owner)
        {
            // The view is passed to the base constructor, while the axis used for value and
            // coordinate conversion is stored separately.
            Axis = axisSmith;
        }

        #endregion constructing

        #region Dependency properties

        /// <summary>
        /// Gets or sets series points. This is a dependency property.
        /// </summary>
        [Description("Gets or sets series points. This is a dependency property.")]
        public SmithSeriesPoint[] Points
        {
            get
            {

                // Reads the dependency property value, not m_aPoints; the change callback below
                // keeps the two in step.
                return (SmithSeriesPoint[])GetValue(PointsProperty);

            }
            set
            {
                SetValue(PointsProperty, value);
            }
        }

        /// <summary>
        /// The default value is null, so assigning null sets the point count to 0 in the callback.
        /// </summary>
        public static readonly DependencyProperty PointsProperty = DependencyProperty.Register("Points", typeof(SmithSeriesPoint[]), typeof(SeriesBaseSmith),
        new PropertyMetadata(null, new PropertyChangedCallback((d, e) =>
        {
            var series = d as SeriesBaseSmith;

            // The array reference and the count are changed together under the data lock, so code
            // that holds the same lock never sees a new array with the old count.
            lock (series.m_lockDataPoints)
            {
                var data = e.NewValue as SmithSeriesPoint[];

                // Assigning the array instance that is already held does nothing and raises no
                // cache notification.
                if (series.m_aPoints == data)
                {
                    return;
                }

                series.m_aPoints = data;
                series.m_iPointCount = data != null ? data.Length : 0;
                // SetCurrentValue updates PointCount without replacing any binding or local value
                // source on that property.
                series.SetCurrentValue(PointCountProperty, series.m_iPointCount);
            }

            // The cache notification is raised after the lock is released.
            series.NotifyFillDataCacheMapping();
        })));

        /// <summary>
        /// Identifies the <see cref="PointCount"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty PointCountProperty = DependencyProperty.Register("PointCount", typeof(int), typeof(SeriesBaseSmith),
                new PropertyMetadata(0, new PropertyChangedCallback(UserInteractiveObject.OnDependencyPropertyChanged)));

        #endregion Dependency properties

        #region methods

        /// <summary>
        /// This method finds the nearest data point based on the graphical coordinates of the chart.
        /// </summary>
        /// <param name="xCoordinate">The x-coordinate coordinate.</param>
        /// <param name="yCoordinate">The y-coordinate coordinate.</param>
        /// <param name="nearestRealComponent">The real component of the nearest data point.</param>
        /// <param name="nearestImaginaryComponent">The imaginary component of the nearest data point.</param>
        /// <returns>True if a data point was found.</returns>
        public bool SolverNearestDataPointByCoord(double xCoordinate, double yCoordinate, out double nearestRealComponent, out double nearestImaginaryComponent)
        {
            var coordinator = Axis;
            ViewRoundBase viewRoundBase = null;
            if (coordinator != null)
            {
                // The view comes from the axis; without an axis or a view the method reports no
                // point and returns NaN for both components.
                viewRoundBase = coordinator.m_ViewBase;
            }

            if (viewRoundBase != null)
            {
                double nearestAngle;
                double nearestRadii;

                // The view's solver returns an angle, a radius and an imaginary component; the
                // radius output is what is passed back as the real component.
                viewRoundBase.NearestDataPointByCoord(new PointFloat((float)xCoordinate, (float)yCoordinate), this, out nearestAngle, out nearestRadii, out nearestImaginaryComponent);

                nearestRealComponent = nearestRadii;
                // A NaN angle from the solver means no point was found.
                return !double.IsNaN(nearestAngle);
            }
            else
            {
                nearestRealComponent = double.NaN;
                nearestImaginaryComponent = double.NaN;
                return false;
            }
        }



        /// <summary>
        /// This method finds the nearest data point based on the coordinates of the chart.
        /// <para>&nbsp;</para>
        /// This method applies to data cursors.
        /// </summary>
        /// <param name="cursor">Object of DataCursor class.</param>
        /// <param name="screenCoordinates">Screen coordinates of the nearest point.</param>
        /// <param name="pos">Coordinates of the chart.</param>
        /// <param name="distance">Always zero.</param>
        /// <returns>The coordinates of the nearest data point.</returns>
        public PointDouble3D GetNearestDataPoint(Arction.RenderingDefinitions.PointFloat pos, DataCursor cursor, out Arction.RenderingDefinitions.PointFloat screenCoordinates, out float distance)
        {
            screenCoordinates = new Arction.RenderingDefinitions.PointFloat(float.NaN, float.NaN);
            // The distance output is always 0.
            distance = 0;

            // Index of the matched point, returned as the Z value of the result; it stays -1 when
            // no vertex was matched.
            double seriesIndex = -1;
            // Not visible or data cursor tracking is disabled.
            if (!this.m_bEnableCursorTracking || !this.m_bVisible)
            {
                return new PointDouble3D(double.NaN, double.NaN, double.NaN);
            }

            PointDouble3D point = new PointDouble3D(double.NaN, double.NaN, double.NaN);
            // Takes the array reference once, so later reads in this call use the same array.
            var Points = this.m_aPoints;

            point = new PointDouble3D(double.NaN, double.NaN, double.NaN);
            var isPointFound = false;

            // float.MaxValue marks that nothing has been matched yet; any match lowers it, and the
            // final conversion depends on that.
            float minDist = float.MaxValue;
            if (m_bPointsVisible)
            {
                if (this.m_Chart.m_viewSmith.m_dataCursor.m_bSnapToNearestDataPoint)
                {
                    double realComponent;
                    double imaginaryComponent;
                    // In snap mode with visible points, a solver hit ends the call here: the value
                    // is returned unchanged with Z set to NaN, and only the screen position is
                    // recalculated through the axis.
                    if (this.SolverNearestDataPointByCoord(pos.X, pos.Y, out realComponent, out imaginaryComponent))
                    {
                        var point2 = Axis.ValueToCoord(new PointSmith(realComponent, imaginaryComponent, null));
                        screenCoordinates = new Arction.RenderingDefinitions.PointFloat(point2.X, point2.Y);
                        point = new PointDouble3D(realComponent, imaginaryComponent, double.NaN);
                        return point;
                    }
                }
                else
                {
                    int highLightValue = 0;
                    if (m_mouseHighlight != Highlight.None)
                    {
                        // A highlighted series widens the hit box by 2 pixels on each side.
                        highLightValue = 2;
                    }
                    var preCalculated = m_PreCalculatedPF;
                    // The bound uses the smaller of the point count and the cache length. For
                    // example, with 5 points but only 3 cached coordinates, just indices 0 to 2
                    // are tested.
                    for (int j = 0; j < Math.Min(this.m_iPointCount, preCalculated.Length); j++)
                    {
                        var pf = preCalculated[j];

                        // Each axis of the box reaches half the marker size plus half the border
                        // width plus the highlight margin. For example, width 8, border 2 and no
                        // highlight give a half width of 5, so a point at X 100 accepts pos.X
                        // between 95 and 105, both ends excluded.
                        if ((int)pf.X - (this.m_pointStyle.m_dWidth / 2.0 + this.m_pointStyle.m_dBorderWidth / 2.0 + highLightValue) < pos.X &&
                            (int)pf.X + (this.m_pointStyle.m_dWidth / 2.0 + this.m_pointStyle.m_dBorderWidth / 2.0 + highLightValue) > pos.X &&
                            (int)pf.Y - (this.m_pointStyle.m_dHeight / 2.0 + this.m_pointStyle.m_dBorderWidth / 2.0 + highLightValue) < pos.Y &&
                            (int)pf.Y + (this.m_pointStyle.Height / 2.0 + this.m_pointStyle.m_dBorderWidth / 2.0 + highLightValue) > pos.Y)
                        {
                            // The mouse position itself becomes the screen coordinate, so minDist
                            // becomes 0. When several markers overlap the mouse, the last one in
                            // the array wins.
                            screenCoordinates = new RenderingDefinitions.PointFloat(pos.X, pos.Y);
                            point = new PointDouble3D(Points[j].m_Img, Points[j].m_Real, double.NaN);
                            minDist = MathRoutines.CalcLengthBetweenPoints(pos, screenCoordinates);
                            seriesIndex = j;
                            isPointFound = true;
                        }
                    }
                }
            }

            if (this.m_bLineVisible)
            {
                if (this.m_Chart.m_viewSmith.m_dataCursor.m_bSnapToNearestDataPoint)
                {
                    // Subtracting 1 makes the loop visit consecutive vertex pairs; with 0 or 1
                    // cached points it does not run.
                    for (int ia = 0; ia < Math.Min(this.m_iPointCount, m_PreCalculatedPF.Length) - 1; ia++)
                    {
                        var point1 = m_PreCalculatedPF[ia];
                        var point2 = m_PreCalculatedPF[ia + 1];

                        float dist1 = MathRoutines.CalcLengthBetweenPoints(point1, pos);
                        float dist2 = MathRoutines.CalcLengthBetweenPoints(point2, pos);

                        // Both endpoints of every segment are compared, so this finds the nearest
                        // vertex to the mouse. It runs only when no solver hit ended the call
                        // above.
                        if (dist1 <= minDist)
                        {
                            minDist = dist1;
                            screenCoordinates =point1;
                            seriesIndex = ia;
                        }

                        if (dist2 < minDist)
                        {
                            minDist = dist2;
                            screenCoordinates = point2;
                            seriesIndex = ia + 1;
                        }
                    }
                }
                else
                {
                    // A marker hit sets minDist to 0, so the segment search is skipped entirely in
                    // that case.
                    if (!isPointFound)
                    {
                        for (int iA = 0; iA < Math.Min(this.m_iPointCount, m_PreCalculatedPF.Length) - 1; iA++)
                        {
                            var point1 = m_PreCalculatedPF[iA];
                            var point2 = m_PreCalculatedPF[iA + 1];

                            PointFloat intersectionPoint;
                            float segmentPosition;
                            // The distance is measured to the nearest point on the segment, and
                            // intersectionPoint returns that point. Taking it does not change
                            // seriesIndex, which keeps any earlier vertex index or -1.
                            var dist3 = MathRoutines.CalcDistFromLineSegment(point1, point2, pos, out intersectionPoint, out segmentPosition);
                            if (!float.IsNaN(dist3) && dist3 < minDist)
                            {
                                if (dist3 < minDist)
                                {
                                    minDist = dist3;
                                    screenCoordinates = new RenderingDefinitions.PointFloat(intersectionPoint.X, intersectionPoint.Y);
                                }
                            }
                            else
                            {
                                // When the segment distance is NaN or not smaller than the current
                                // best, the two endpoints are tested as vertices instead.
                                float dist1 = MathRoutines.CalcLengthBetweenPoints(point1, pos);
                                float dist2 = MathRoutines.CalcLengthBetweenPoints(point2, pos);

                                if (dist1 <= minDist)
                                {
                                    minDist = dist1;
                                    screenCoordinates = point1;
                                    seriesIndex = iA;
                                }

                                if (dist2 < minDist)
                                {
                                    minDist = dist2;
                                    screenCoordinates = point2;
                                    seriesIndex = iA + 1;
                                }
                            }
                        }
                    }
                }
            }

            // Any match converts the chosen screen position back to a Smith value through the
            // axis. The Z value carries the matched index, or -1 when none was recorded. This
            // replaces the value set by a marker hit.
            if (minDist < float.MaxValue)
            {
                var val = Axis.CoordToValue(screenCoordinates.ToPointF());
                point = new PointDouble3D(val.Real, val.Imaginary, seriesIndex);
            }

            return point;
        }

        #endregion methods
        /// <summary>
        /// Checks whether the owning chart has changed and updates the view and axis references.
        /// </summary>
        internal override bool CheckChartHasChanged(IChartNodeInt currentChart)
        {
            // The previous chart is read before the base call, because that call can replace
            // m_chart.
            var prevChart = m_chart;
            var ret = base.CheckChartHasChanged(currentChart);

            // A missing Axis forces a rebind even when the chart itself has not changed.
            if (prevChart != m_chart || Axis == null)
            {
                if (m_Chart == null)
                {
                    return false;
                }

                if (currentChart != null)
                {
                    var axis = m_chart as ViewSmith;
                    if (axis == null)
                    {
                        // A new chart must be a ViewSmith, because the view and the axis are both
                        // taken from it.
                        throw new ArgumentException("Charts axis does not exist");
                    }
                    m_View = axis;
                    Axis = axis.Axis;
                }
                // A rebind always reports a change, whatever the base call returned.
                ret = true;
            }
            return ret;
        }

        internal override void CalculateSeriesGraphics(double scrollWindowMove = 0)
        {
            // Nothing is rebuilt until the view is initialized; missing axis, style or title
            // objects also skip the pass, leaving the previous draw data in place.
            if (m_View.m_bInitialized)
            {
                if (Axis == null || m_lineStyle == null || m_pointStyle == null || m_title == null)
                {
                    return;
                }

                float mouseOverInc = 0;
                if (IsHighlighted())
                {
                    mouseOverInc = 2;
                }
                // The old draw objects are released before new ones are built, so switching off
                // lines or points leaves those parts null.
                DrawData.DisposeAndNull(ref m_dataLine);
                DrawData.DisposeAndNull(ref m_dataOutLine);
                DrawData.DisposeAndNull(ref m_dataPoint);

                var numDataPoint = m_iPointCount;
                PointFloat[] coordinates = new PointFloat[numDataPoint];

                int idx = 0;
                float centerX = 0;
                float centerY = 0;
                var pPrevious = new PointFloat(float.NaN, float.NaN);
                // The cache is reallocated only when its length no longer matches the point count;
                // otherwise it is overwritten in place.
                if (m_PreCalculatedPF == null || m_PreCalculatedPF.Length != m_iPointCount)
                {
                    m_PreCalculatedPF = new PointFloat[m_iPointCount];
                }
                while (idx < m_iPointCount)
                {
                    // This relies on m_aPoints holding at least m_iPointCount items, which the
                    // Points callback keeps true by setting both together.
                    var point = m_aPoints[idx];
                    Axis.ValueToCoord(point.RealValue, point.ImgValue, out coordinates[idx].X, out coordinates[idx].Y);

                    m_PreCalculatedPF[idx].X = coordinates[idx].X;
                    m_PreCalculatedPF[idx].Y = coordinates[idx].Y;
                    centerX += coordinates[idx].X;
                    centerY += coordinates[idx].Y;
                    idx++;
                }

                if (m_title.m_bVisible && m_iPointCount > 0)
                {
                    // The label is placed at the average screen position of the points.
                    m_labelPoint = new PointFloat(centerX / m_iPointCount, centerY / m_iPointCount);
                }

                if (m_bLineVisible)
                {
                    m_dataLine = m_Chart.m_rd.MakeLineDrawData(coordinates, closed: false, (float)m_lineStyle.m_dWidth + mouseOverInc, m_lineStyle.m_enumPattern, m_lineStyle.m_iPatternScale, m_lineStyle.m_enumAntiAliasing, m_lineStyle.m_color.ToArgb(), m_lineStyle.m_uiMask);
                }

                if (m_bPointsVisible)
                {
                    if (m_pointStyle.m_enumShape == Shape.Bitmap)
                    {
                        // A bitmap marker texture is created when none exists yet or when the
                        // renderer reports it disposed.
                        if (m_pointStyle.m_iTextureID < 0 || m_Chart.m_rd.IsTextureDisposed(m_pointStyle.m_iTextureID))
                        {
                            m_pointStyle.m_iTextureID = m_Chart.m_rd.CreateTexture(m_pointStyle.m_bitmap, m_pointStyle.m_iBitmapAlphaLevel);
                        }
                    }

                    if (IsHighlighted())
                    {
                        ColorRD color;
                        //Blink mouse highlight
                        if (m_mouseHighlight == Highlight.Blink)
                        {
                            // Blink highlighting advances the chart's blink counter on each
                            // graphics pass and takes its color from the chart.
                            m_Chart.m_iPointBlinkTick++;
                            color = m_Chart.m_iColorBlink;
                        }
                        else
                        {
                            color = m_pointBrightnessPttern;
                        }

                        var shape = m_pointStyle.m_enumShape;
                        // Highlighted markers are 2 pixels larger in each direction, and their
                        // fill, secondary and tint colors are blended toward the highlight color
                        // with CalculateGradient at 50.
                        var width = (float)(m_pointStyle.m_dWidth + 2);
                        var height = (float)(m_pointStyle.m_dHeight + 2);

                        PointShapeData data;

                        data = new PointShapeData(shape, width, height, m_pointStyle.m_cFillStartColor.CalculateGradient(color, 50).ToArgb(),
                            m_pointStyle.m_cFillEndColor.CalculateGradient(color, 50).ToArgb(), m_pointStyle.m_color2.CalculateGradient(color, 50).ToArgb(),
                            m_pointStyle.m_color.ToArgb(), (float)m_pointStyle.m_dBorderWidth, (float)m_pointStyle.m_dAngle, (float)m_pointStyle.m_dBodyThickness)
                            {
                                gradientFillPoint = m_pointStyle.m_enumGradientFill, gradientDirection = m_pointStyle.m_enumLinearGradientDirection, textureID = m_pointStyle.m_iTextureID,
                                colorBitmapTint = m_pointStyle.m_colorBitmapTint.CalculateGradient(color, 50).ToArgb()
                            };
                        // Clipping is turned off while user interaction is enabled on this series.
                        m_Chart.m_rd.MakeShapeListDrawData(ref m_dataPoint, coordinates, data, clipping: !m_bUserInteraction);
                    }
                    else
                    {
                        m_Chart.m_rd.MakeShapeListDrawData(ref m_dataPoint, coordinates, m_pointStyle.ToPointShapeData(), clipping: !m_bUserInteraction);
                    }
                }

                // Clearing the change flag marks the draw data as matching the current points and
                // styles.
                m_bAnyChange = false;
            }
        }
    }
}
