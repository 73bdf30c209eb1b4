/*
 * Answers bounds and data-cursor queries for an intensity series built on a grid of nodes, each
 * carrying its own X, Y, value and colour in m_data. A matching jagged array, m_surfacePoints,
 * holds each node's screen position under the same column and row indices, and the two are read
 * together throughout. GetMinimumsAndMaximums scans the data grid for its ranges, and
 * ConvertFillStyle maps the series fill setting to the surface fill enum. GetNearestDataPoint
 * either snaps to the closest node or interpolates inside a mesh triangle, falling back to the
 * outer edges through CheckEdge. It leaves the hit's index, value and colour in the shared
 * m_threadSequenceControl fields.
 */
namespace Arction.Wpf.ChartingMVVM.SeriesXY
{
    using Arction.RenderingDefinitions;
    using Arction.Wpf.ChartingMVVM.Axes;
    using Arction.Wpf.ChartingMVVM.DataCursor;
    using Arction.Wpf.ChartingMVVM.Views.ViewXY;
    using System;
    using System.ComponentModel;
    using System.Threading.Tasks;
    using System.Windows;

    /// <summary>
    /// Intensity mesh series.
    /// </summary>
    [Serializable]
    [Description("Intensity mesh series.")]
    public class IntensityMeshSeries : IntensitySeriesBase, IDataCursor<PointDouble2D>
    {
        /// <summary>
        /// Default constructor.
        /// </summary>
        public IntensityMeshSeries()
        {
            // Only Construct runs here: no owner is passed to the base, and m_axisX and m_axisY
            // are left unassigned by this constructor.
            this.Construct();
        }

        /// <summary>
        /// Creates series and adds it to the specified axes if not already added.
        /// </summary>
        /// <param name="owner">View where series belongs to.</param>
        /// <param name="axisX">Series's X axis.</param>
        /// <param name="axisY">Series's Y axis.</param>
        public IntensityMeshSeries(ViewXY owner, AxisX axisX, AxisY axisY)
            : base(owner)
        {
            // The axes are stored before BeforeConstruct and Construct, so both steps already see
            // them. GetNearestDataPoint later uses m_axisX for the slice lookup and both axes for
            // pixel-to-value conversion.
            this.m_axisY = axisY;
            this.m_axisX = axisX;

            this.BeforeConstruct(owner);
            // Initialize
            this.Construct();
        }

        /// <summary>
        /// Dispose whole series and its sub resources.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            // Call base class
            base.Dispose(disposing);
        }

        /// <summary>
        /// Initialize series.
        /// </summary>
        protected override void Construct()
        {
            // The base step runs first, so the title text written afterwards replaces any text set
            // during it.
            base.Construct();

            // The text is kept in the field and then pushed into TextProperty with
            // SetCurrentValue, which changes the effective value without replacing a binding on
            // that property.
            this.m_title.m_strTitleText = StringTable.GetString(64575);
            this.m_title.SetCurrentValue(Titles.TitleBase.TextProperty, this.m_title.m_strTitleText);
        }

        /// <summary>
        /// Retrieve min and max on X, Y and values.
        /// </summary>
        /// <param name="minX">Minimum X value.</param>
        /// <param name="maxX">Maximum X value.</param>
        /// <param name="minY">Minimum Y value</param>
        /// <param name="maxY">Maximum Y value.</param>
        /// <param name="minValue">Minimum value.</param>
        /// <param name="maxValue">Maximum value.</param>
        /// <returns>true=success, false=failure.</returns>
        public override bool GetMinimumsAndMaximums(out double minX, out double maxX, out double minY, out double maxY, out double minValue, out double maxValue)
        {
            // Initialize
            minX = 0.0;
            maxX = 0.0;
            minY = 0.0;
            maxY = 0.0;
            minValue = 0.0;
            maxValue = 0.0;
            // Without data the method reports failure and every output stays 0.0.
            if (m_data == null) return false;

            // Get # of columns
            int numberOfColumns = this.m_data.GetLength(0);

            // Get # of rows
            int numberOfRows = this.m_data.GetLength(1);

            // Calc minimums and maximums
            minValue = Double.MaxValue;
            // Each seed is the opposite extreme, so the first point replaces it; Double.MinValue
            // is the most negative double. With zero columns or rows the loops never run, and the
            // method still returns true with these seeds unchanged, each minimum above its
            // maximum.
            maxValue = Double.MinValue;
            minX = Double.MaxValue;
            maxX = Double.MinValue;
            minY = Double.MaxValue;
            maxY = Double.MinValue;
            // Every node is visited, and X, Y and Value are tracked independently, so the three
            // ranges may come from different nodes. Example: values 3, -1 and 7 give minValue -1
            // and maxValue 7.
            for (int x = 0; x < numberOfColumns; x++)
            {
                for (int y = 0; y < numberOfRows; y++)
                {
                    IntensityPoint p = this.m_data[x, y];

                    // Value
                    if (p.Value > maxValue) maxValue = p.Value;
                    if (p.Value < minValue) minValue = p.Value;

                    // X
                    if (p.X > maxX) maxX = p.X;
                    if (p.X < minX) minX = p.X;

                    // Y
                    if (p.Y > maxY) maxY = p.Y;
                    if (p.Y < minY) minY = p.Y;
                }
            }

            return true;
        }


        /// <summary>
        /// Convert fill style.
        /// </summary>
        /// <param name="series">Series.</param>
        /// <returns>Converted fill style.</returns>
        internal static SurfaceFillStyle ConvertFillStyle(IntensitySeriesBase series)
        {
            // None is returned for IntensityFillStyle.None and for any value without its own case.
            var fillStyle = SurfaceFillStyle.None;
            switch (series.m_fillStyle)
            {
                case IntensityFillStyle.FromSurfacePoints:
                    fillStyle = SurfaceFillStyle.FromSurfacePoints;
                    break;
                case IntensityFillStyle.Paletted:
                    // Paletted is translated to PalettedByY, while FromSurfacePoints and Toned map
                    // to the same-named surface styles.
                    fillStyle = SurfaceFillStyle.PalettedByY;
                    break;
                case IntensityFillStyle.Toned:
                    fillStyle = SurfaceFillStyle.Toned;
                    break;
                case IntensityFillStyle.None:
                    break;
                default:
                    break;
            }
            return fillStyle;
        }

        /// <summary>
        /// Checks the distance of location to an edge and stores the closest found point.
        /// </summary>
        private static void CheckEdge(PointFloat locationPxl, PointFloat p0, PointFloat p1, int i0, int j0, int i1, int j1,
            ref float closestDistance, ref PointFloat closestPoint, ref int closestI, ref int closestJ, ref int closestK, ref int closestM, ref bool closestIsVertex)
        {
            // Gets the distance from the cursor to the segment p0–p1 and the nearest point on it.
            // A NaN result sends the code to the separate end-point checks instead.
            float edgeDistance = MathRoutines.CalcDistanceToSegment(p0, p1, locationPxl, out PointFloat pointOnEdge, out float position);
            if (Single.IsNaN(edgeDistance))
            {
                // Each end point is tested on its own by squared distance, and only a strictly
                // smaller distance wins. A win stores that single vertex's indices and sets
                // closestIsVertex, leaving closestK and closestM as they were, so they mean
                // something only when the flag is false.
                edgeDistance = MathRoutines.CalcDistanceSquaredFloat2(p0, locationPxl);
                if (edgeDistance < closestDistance)
                {
                    closestDistance = edgeDistance;
                    closestPoint = p0;
                    closestI = i0;
                    closestJ = j0;
                    closestIsVertex = true;
                }

                edgeDistance = MathRoutines.CalcDistanceSquaredFloat2(p1, locationPxl);
                if (edgeDistance < closestDistance)
                {
                    closestDistance = edgeDistance;
                    closestPoint = p1;
                    closestI = i1;
                    closestJ = j1;
                    closestIsVertex = true;
                }
            }
            else if (edgeDistance < closestDistance)
            {
                // An edge win records the projected point and both end-point index pairs, (i0, j0)
                // in I/J and (i1, j1) in K/M. It clears the flag so the caller interpolates along
                // the edge.
                closestDistance = edgeDistance;
                closestPoint = pointOnEdge;
                closestI = i0;
                closestJ = j0;
                closestK = i1;
                closestM = j1;
                closestIsVertex = false;
            }
        }

        #region IDataCursor<PointDouble2D> Members

        /// <summary>
        /// Nearest data point.
        /// </summary>
        /// <param name="locationPxl">Location[pxl].</param>
        /// <param name="dataCursor">Data cursor.</param>
        /// <param name="nearestPointAbsolutePxl">Nearest point[abs. pxl].</param>
        /// <param name="distance">Distance.</param>
        /// <returns>Nearest data point.</returns>
        PointDouble2D IDataCursor<PointDouble2D>.GetNearestDataPoint(PointFloat locationPxl, DataCursor dataCursor, out PointFloat nearestPointAbsolutePxl, out float distance)
        {
            // A NaN pixel point and a NaN data point are what every early exit below returns.
            distance = Single.MaxValue;
            PointFloat pNearest = new PointFloat(Single.NaN, Single.NaN);
            var valueNearest = new PointDouble2D(Double.NaN, Double.NaN);

            nearestPointAbsolutePxl = pNearest;
            // Nothing is looked up when screen positions are absent or the series is hidden.
            if (this.m_surfacePoints == null || !this.m_bVisible) return valueNearest;

            if (this.IsOutsideClipArea(locationPxl, out ClipArea drawArea)) return valueNearest;

            // Check for y-slice.
            int sliceIndex = this.m_axisX.CheckForYSlice(locationPxl.X);
            // A negative index from CheckForYSlice means the cursor's X lies in no slice of the X
            // axis.
            if (sliceIndex < 0) return valueNearest;

            if (!this.GetYSlice(locationPxl.X, sliceIndex, out YSlice slice)) return valueNearest;

            // locationPxl is rewritten in place into the slice's frame, and every distance and
            // barycentric test below compares it with surfacePoints in that frame.
            this.ConvertToSliceCoordinates(slice, ref locationPxl);

            // The parallel bodies read these locals. surfacePoints[x][y] and m_data[x, y] are
            // indexed by the same column and row.
            var surfacePoints = this.m_surfacePoints;
            int countX = this.m_iSizeX;
            int countY = this.m_iSizeY;

            // Interpolation is on exactly when snapping is off. Both indices are reset to -1
            // because the branches below treat a non-negative X index as the sign that a point was
            // found.
            this.m_bCursorInterpolated = !dataCursor.m_bSnapToNearestDataPoint;
            this.m_threadSequenceControlIndexX = -1;
            this.m_threadSequenceControlIndexY = -1;

            // find the closest point
            float minDistance = Single.MaxValue;
            // One lock guards the merging of per-thread results into minDistance, the shared index
            // fields and the captured locals.
            object locker = new object();
            IntensityPoint pResult;

            if (dataCursor.m_bSnapToNearestDataPoint)
            {
                // In snap mode, columns are spread across threads. Each thread keeps its own best
                // (squared distance, column, row), starting at (MaxValue, -1, -1), and compares
                // every node of its columns with the cursor.
                Parallel.For(
                    fromInclusive: 0,
                    toExclusive: countX,
                    localInit: () => new Tuple<float, int, int>(float.MaxValue, -1, -1),
                    body: (int ix, ParallelLoopState s, Tuple<float, int, int> currentResult) =>
                    {
                        for (int iy = 0; iy < countY; iy++)
                        {
                            // calculate distance
                            PointFloat check = new PointFloat(surfacePoints[ix][iy].X, surfacePoints[ix][iy].Y);
                            float distanceCheck = MathRoutines.CalcDistanceSquaredFloat2(check, locationPxl);
                            // The strict comparison keeps the first node met at an equal distance
                            // within a thread.
                            if (distanceCheck < currentResult.Item1)
                            {
                                currentResult = new Tuple<float, int, int>(
                                    item1: distanceCheck,
                                    item2: ix,
                                    item3: iy);
                            }
                        }

                        return currentResult;
                    },
                    localFinally: (Tuple<float, int, int> threadSynch) =>
                    {
                        // Threads merge one at a time, and only a strictly smaller distance
                        // replaces the shared best. Among tied nodes, the winner depends on which
                        // thread merges first.
                        lock (locker)
                        {
                            if (threadSynch.Item1 < minDistance)
                            {
                                minDistance = threadSynch.Item1;
                                m_threadSequenceControlIndexX = threadSynch.Item2;
                                m_threadSequenceControlIndexY = threadSynch.Item3;
                            }
                        }
                    }
                );

                // The index stays -1 when countX or countY is zero, and the NaN defaults are
                // returned.
                if (m_threadSequenceControlIndexX >= 0)
                {
                    // The node's screen position becomes the cursor point. The returned X and Y,
                    // the raw value and the colour come from the data point at the same indices.
                    pNearest.X = surfacePoints[this.m_threadSequenceControlIndexX][this.m_threadSequenceControlIndexY].X;
                    pNearest.Y = surfacePoints[this.m_threadSequenceControlIndexX][this.m_threadSequenceControlIndexY].Y;

                    nearestPointAbsolutePxl = pNearest;

                    pResult = this.m_data[this.m_threadSequenceControlIndexX, this.m_threadSequenceControlIndexY];

                    valueNearest.X = pResult.X;
                    valueNearest.Y = pResult.Y;

                    this.m_threadSequenceControlZvalue = pResult.Value;
                    this.m_threadSequenceControlColor = ExtensionsClass.ToColorVector(pResult.Color);
                }
            }
            else
            {
                // In interpolation mode, each column ciX is a candidate centre node. The
                // thread-local tuple carries the first vertex's indices, the interpolated pixel
                // point, the triangle's three index pairs and its barycentric weights.
                Parallel.For<Tuple<int, int, PointFloat, int[], double[]>>(
                   fromInclusive: 0,
                   toExclusive: countX,
                   localInit: () => new Tuple<int, int, PointFloat, int[], double[]>(-1, -1, new PointFloat(Single.NaN, Single.NaN), null, null),
                   body: (int ciX, ParallelLoopState s, Tuple<int, int, PointFloat, int[], double[]> currentResult) =>
                   {
                       // Loop each rectangle along Y
                       for (int ciY = 1; ciY < countY - 1; ciY++)
                       {
                           int ciX2 = ciX - 1;
                           int ciX3 = ciX + 1;
                           int ciY2 = ciY + 1;
                           int ciY3 = ciY - 1;
                           // Only interior centres pass: columns 1..countX-2, with rows already
                           // limited to 1..countY-2 by the loop, so all eight triangles stay
                           // inside the grid. Border nodes are still reached as vertices of their
                           // neighbours' triangles.
                           if (ciX3 < countX && ciY2 < countY && ciX2 >= 0 && ciY3 >= 0)
                           {
                               double t, u, v;

                               // > |/|
                               int[] indexes = new int[48];

                               int q = 0;
                               indexes[q++] = ciX;
                               indexes[q++] = ciY;
                               indexes[q++] = ciX;
                               indexes[q++] = ciY2;
                               indexes[q++] = ciX3;
                               indexes[q++] = ciY;

                               indexes[q++] = ciX;
                               indexes[q++] = ciY2;
                               indexes[q++] = ciX3;
                               indexes[q++] = ciY2;
                               indexes[q++] = ciX3;
                               indexes[q++] = ciY;

                               // < |/|
                               indexes[q++] = ciX2;
                               indexes[q++] = ciY;
                               indexes[q++] = ciX2;
                               indexes[q++] = ciY2;
                               indexes[q++] = ciX;
                               indexes[q++] = ciY;

                               indexes[q++] = ciX2;
                               indexes[q++] = ciY2;
                               indexes[q++] = ciX;
                               indexes[q++] = ciY2;
                               indexes[q++] = ciX;
                               indexes[q++] = ciY;

                               // < |\|
                               indexes[q++] = ciX2;
                               indexes[q++] = ciY;
                               indexes[q++] = ciX;
                               indexes[q++] = ciY;
                               indexes[q++] = ciX;
                               indexes[q++] = ciY3;

                               indexes[q++] = ciX2;
                               indexes[q++] = ciY3;
                               indexes[q++] = ciX2;
                               indexes[q++] = ciY;
                               indexes[q++] = ciX;
                               indexes[q++] = ciY3;

                               // > |\|
                               indexes[q++] = ciX;
                               indexes[q++] = ciY;
                               indexes[q++] = ciX3;
                               indexes[q++] = ciY;
                               indexes[q++] = ciX3;
                               indexes[q++] = ciY3;

                               indexes[q++] = ciX;
                               indexes[q++] = ciY;
                               indexes[q++] = ciX3;
                               indexes[q++] = ciY3;
                               indexes[q++] = ciX;
                               indexes[q++] = ciY3;

                               // Each group of six ints is one triangle; its three screen
                               // positions are read and the cursor's barycentric weights t, u, v
                               // are computed against them.
                               for (int i = 0; i < indexes.Length / 6; i++)
                               {
                                   q = i * 6;
                                   double p0x = surfacePoints[indexes[q]][indexes[q + 1]].X;
                                   double p0y = surfacePoints[indexes[q]][indexes[q + 1]].Y;

                                   double p1x = surfacePoints[indexes[q + 2]][indexes[q + 3]].X;
                                   double p1y = surfacePoints[indexes[q + 2]][indexes[q + 3]].Y;

                                   double p2x = surfacePoints[indexes[q + 4]][indexes[q + 5]].X;
                                   double p2y = surfacePoints[indexes[q + 4]][indexes[q + 5]].Y;

                                   IntensitySeriesBase.CalcBarycentricCoordinates(locationPxl, p0x, p0y, p1x, p1y, p2x, p2y, out t, out u, out v);
                                   // All three weights non-negative means the cursor lies inside
                                   // the triangle or on its edge. Results are weighted sums; for
                                   // example, t=0.5, u=0.25, v=0.25 with values 10, 20 and 40 give
                                   // 5 + 5 + 10 = 20.
                                   if (0 <= t && 0 <= u && 0 <= v)
                                   {
                                       currentResult = new Tuple<int, int, PointFloat, int[], double[]>(
                                           item1: indexes[q],
                                           item2: indexes[q + 1],
                                           item3: new PointFloat(
                                               (float)(p0x * t + p1x * u + p2x * v),
                                               (float)(p0y * t + p1y * u + p2y * v)),
                                           item4: new[] { indexes[q], indexes[q + 1], indexes[q + 2], indexes[q + 3], indexes[q + 4], indexes[q + 5] },
                                           item5: new[] { t, u, v }
                                           );
                                       // s.Break stops iterations for higher columns from
                                       // starting, but running ones finish. The plain break leaves
                                       // only the triangle loop, so later rows of the same column
                                       // can still replace currentResult.
                                       s.Break();
                                       break;
                                   }
                               }
                           }
                       }
                       return currentResult;
                   },
                   localFinally: (Tuple<int, int, PointFloat, int[], double[]> threadSync) =>
                   {
                       lock (locker)
                       {
                           // A negative first index means this thread found no triangle. Hits are
                           // not compared here, so when several threads hit, the last one to merge
                           // sets the result.
                           if (0 <= threadSync.Item1)
                           {
                               int[] tri = threadSync.Item4;
                               double[] w = threadSync.Item5;

                               // Value, colour and data X/Y are blended from the triangle's three
                               // data points with the same weights that produced the pixel point.
                               this.m_threadSequenceControlZvalue =
                                   this.m_data[tri[0], tri[1]].Value * w[0] +
                                   this.m_data[tri[2], tri[3]].Value * w[1] +
                                   this.m_data[tri[4], tri[5]].Value * w[2];

                               this.m_threadSequenceControlColor =
                                   ExtensionsClass.ToColorVector(this.m_data[tri[0], tri[1]].Color) * w[0] +
                                   ExtensionsClass.ToColorVector(this.m_data[tri[2], tri[3]].Color) * w[1] +
                                   ExtensionsClass.ToColorVector(this.m_data[tri[4], tri[5]].Color) * w[2];

                               valueNearest.X = this.m_data[tri[0], tri[1]].X * w[0] + this.m_data[tri[2], tri[3]].X * w[1] + this.m_data[tri[4], tri[5]].X * w[2];
                               valueNearest.Y = this.m_data[tri[0], tri[1]].Y * w[0] + this.m_data[tri[2], tri[3]].Y * w[1] + this.m_data[tri[4], tri[5]].Y * w[2];

                               m_threadSequenceControlIndexX = threadSync.Item1;
                               m_threadSequenceControlIndexY = threadSync.Item2;

                               // pNearest is a captured local, so the code after Parallel.For
                               // reads this assignment.
                               pNearest = threadSync.Item3;
                           }
                       }
                   }
               );

                // A found triangle only needs its pixel point published, since everything else was
                // set while merging.
                if (0 <= m_threadSequenceControlIndexX)
                {
                    nearestPointAbsolutePxl = pNearest;
                }
                else
                {
                    // This fallback runs when the cursor lies in no triangle. It walks the mesh's
                    // outer boundary and keeps the closest edge point or corner through CheckEdge.
                    int xMax = countX - 1;
                    int yMax = countY - 1;

                    float distanceClosestRectangle = Single.MaxValue;
                    PointFloat pClosestIntersectionXY = new PointFloat();
                    int nClosestRectangleI = 0;
                    int nClosestRectangleJ = 0;
                    int nClosestRectangleK = 0;
                    int nClosestRectangleM = 0;
                    bool bClosestRectangleDiagonal = false;

                    // Check the outer edges of the mesh
                    PointFloat p0a = new PointFloat(surfacePoints[0][0].X, surfacePoints[0][0].Y);
                    PointFloat p0b = new PointFloat(surfacePoints[0][yMax].X, surfacePoints[0][yMax].Y);
                    for (int i = 1; i <= xMax; i++) // For all rectangles in X direction.
                    {
                        PointFloat p1a = new PointFloat(surfacePoints[i][0].X, surfacePoints[i][0].Y);
                        PointFloat p1b = new PointFloat(surfacePoints[i][yMax].X, surfacePoints[i][yMax].Y);

                        // Check against first edge of rectangle
                        IntensityMeshSeries.CheckEdge(locationPxl, p0a, p1a, i - 1, 0, i, 0, ref distanceClosestRectangle, ref pClosestIntersectionXY, ref nClosestRectangleI, ref nClosestRectangleJ, ref nClosestRectangleK, ref nClosestRectangleM, ref bClosestRectangleDiagonal);

                        // Check against second edge of rectangle
                        IntensityMeshSeries.CheckEdge(locationPxl, p0b, p1b, i - 1, yMax, i, yMax, ref distanceClosestRectangle, ref pClosestIntersectionXY, ref nClosestRectangleI, ref nClosestRectangleJ, ref nClosestRectangleK, ref nClosestRectangleM, ref bClosestRectangleDiagonal);
                        p0a = p1a;
                        p0b = p1b;
                    }
                    // The second pass restarts at columns 0 and xMax and walks the rows, covering
                    // the left and right boundaries the same way.
                    p0a.X = surfacePoints[0][0].X;
                    p0a.Y = surfacePoints[0][0].Y;
                    p0b.X = surfacePoints[xMax][0].X;
                    p0b.Y = surfacePoints[xMax][0].Y;
                    for (int j = 1; j <= yMax; j++) // For all rectangles in Y direction.
                    {
                        PointFloat p1a = new PointFloat(surfacePoints[0][j].X, surfacePoints[0][j].Y);
                        PointFloat p1b = new PointFloat(surfacePoints[xMax][j].X, surfacePoints[xMax][j].Y);

                        // Check against first edge of rectangle
                        IntensityMeshSeries.CheckEdge(locationPxl, p0a, p1a, 0, j - 1, 0, j, ref distanceClosestRectangle, ref pClosestIntersectionXY, ref nClosestRectangleI, ref nClosestRectangleJ, ref nClosestRectangleK, ref nClosestRectangleM, ref bClosestRectangleDiagonal);

                        // Check against second edge of rectangle
                        IntensityMeshSeries.CheckEdge(locationPxl, p0b, p1b, xMax, j - 1, xMax, j, ref distanceClosestRectangle, ref pClosestIntersectionXY, ref nClosestRectangleI, ref nClosestRectangleJ, ref nClosestRectangleK, ref nClosestRectangleM, ref bClosestRectangleDiagonal);
                        p0a = p1a;
                        p0b = p1b;
                    }

                    // If got intersection
                    if (distanceClosestRectangle < Single.MaxValue)
                    {
                        // Convert intersection to value
                        double valueX;
                        // The pixel hit is converted to axis values; X is truncated to int before
                        // conversion, while Y is passed as a float.
                        this.m_axisX.CoordToValueInternal((int)pClosestIntersectionXY.X, out valueX, false);
                        valueNearest.X = valueX;

                        double valueY;
                        this.m_axisY.CoordToValueInternal(pClosestIntersectionXY.Y, out valueY);
                        valueNearest.Y = valueY;

                        pNearest = pClosestIntersectionXY;

                        // Pass pixel coordinates
                        nearestPointAbsolutePxl = pNearest;

                        // Only the first vertex pair is published as the index. For an edge hit,
                        // the second vertex serves only the value below.
                        m_threadSequenceControlIndexX = nClosestRectangleI;
                        m_threadSequenceControlIndexY = nClosestRectangleJ;

                        if (bClosestRectangleDiagonal)
                        {
                            // A vertex hit takes that node's value unchanged.
                            this.m_threadSequenceControlZvalue = m_data[nClosestRectangleI, nClosestRectangleJ].Value;
                        }
                        else
                        {
                            double f0 = m_data[nClosestRectangleI, nClosestRectangleJ].Value;
                            double f1 = m_data[nClosestRectangleK, nClosestRectangleM].Value;
                            PointFloat p0 = new PointFloat(surfacePoints[nClosestRectangleI][nClosestRectangleJ].X, surfacePoints[nClosestRectangleI][nClosestRectangleJ].Y);
                            PointFloat p1 = new PointFloat(surfacePoints[nClosestRectangleK][nClosestRectangleM].X, surfacePoints[nClosestRectangleK][nClosestRectangleM].Y);

                            // For an edge hit, the value is interpolated linearly by how far along
                            // the edge the point lies. Example: an edge 10 px long, a point 4 px
                            // from p0, f0 = 2 and f1 = 12 give diag 0.4 and 0.6*2 + 0.4*12 = 6.
                            float diag = MathRoutines.CalcDistanceFloat2(p0, nearestPointAbsolutePxl);
                            diag /= MathRoutines.CalcDistanceFloat2(p0, p1);

                            this.m_threadSequenceControlZvalue = (1.0 - diag) * f0 + diag * f1;
                        }
                    }
                }
            }

            return valueNearest;
        }
        #endregion
    }
}
