namespace Arction.WinForms.Charting.Views.View3D
{
  using System;
  using System.Collections;
  using System.Collections.Generic;
  using System.Linq;
  using System.Threading;
  using System.Threading.Tasks;

  using Arction.WinForms.Charting.ChartTools;
  using Arction.WinForms.Charting.Axes;
  using Arction.WinForms.Charting.LCErrorHandler;
  using Arction.WinForms.Charting.Annotations;
  using Arction.RenderingDefinitions;
  using Arction.WinForms.Charting.Series3D;
  using Arction.WinForms.Charting.DataCursor;

  using SharpDX;

  public partial class View3D : View3DBase
  {
    #region public methods

    /// <summary>
    /// Get pixel position in pixels for the given series value.
    /// </summary>
    /// <param name="series">Given series instance.</param>
    /// <param name="x">X value of given series value.</param>
    /// <param name="y">Y value of given series value.</param>
    /// <param name="z">Z value of given series value.</param>
    /// <returns>Screen coordinate in pixels.</returns>
    public PointInt ConvertSeriesValueToScreenCoord(SeriesBase3D series, double x, double y, double z)
    {
      // Converters can still be unassigned when this public entry is called before the series has
      // been drawn, so they are resolved here; otherwise the conversion below would dereference
      // null.
      if (series.m_AxisValuesConverterX == null || series.m_AxisValuesConverterY == null || series.m_AxisValuesConverterZ == null)
        series.AssignAxisValuesConverter();

      // The transformed coordinate is in normalized device space, -1..1 on both axes. With a width
      // of 800 and crd.X = 0.5 this gives 400 * 0.5 + 400 + left margin, i.e. 600 plus the margin.
      // Y is flipped because screen Y grows downward while device Y grows upward.
      RectangleRD rect = m_viewRect;
      {
        float width = rect.Width;
        float height = rect.Height;

        // Get 3D world coords for the given coord.
        var crd = Vector3.TransformCoordinate(new Vector3(series.m_AxisValuesConverterX.ConvertToPixelPosition(x, m_dimensions.m_dWidth),
                                                          series.m_AxisValuesConverterY.ConvertToPixelPosition(y, m_dimensions.m_dHeight),
                                                          series.m_AxisValuesConverterZ.ConvertToPixelPosition(z, m_dimensions.m_dDepth)),
                                                          m_camera.m_matrixFinal);
        // Return converted point.
        return new PointInt(MathRoutines.RoundToInt(((width / 2.0f) * crd.X) + (width / 2.0f) + m_iMarginLeft), 
                            MathRoutines.RoundToInt((height / 2.0f) + m_iMarginTop - (crd.Y * height / 2.0f)));
      }
    }

    /// <summary>
    /// Unlike the public overload, this one picks the axes by binding rather than by series, and
    /// offsets by the view rectangle's Left and Top instead of the margins.
    /// </summary>
    internal PointInt ConvertSeriesValueToScreenCoord(Axis3DBinding axisBinding, double x, double y, double z)
    {
      Axes.AxisX3D xAxis;
      Axes.AxisY3D yAxis;
      Axes.AxisZ3D zAxis;

      // Any binding other than Primary falls through to the secondary axes.
      if (axisBinding == Axis3DBinding.Primary)
      {
        xAxis = m_XAxisPrimary3D;
        yAxis = m_YAxisPrimary3D;
        zAxis = m_ZAxisPrimary3D;
      }
      else
      {
        xAxis = m_XAxisSecondary3D;
        yAxis = m_YAxisSecondary3D;
        zAxis = m_ZAxisSecondary3D;
      }

      RectangleRD rect = m_viewRect;
      {
        float w = rect.Width;
        float h = rect.Height;
        float l = rect.Left;
        float t = rect.Top;

        // Get 3D world coords for the given coord.
        var crd = Vector3.TransformCoordinate(new Vector3(xAxis.ConvertToPixelPosition(x, m_dimensions.m_dWidth),
                                                          yAxis.ConvertToPixelPosition(y, m_dimensions.m_dHeight),
                                                          zAxis.ConvertToPixelPosition(z, m_dimensions.m_dDepth)),
                                                          m_camera.m_matrixFinal);
        // Return converted point.
        return new PointInt(MathRoutines.RoundToInt(((w / 2.0f) * crd.X) + (w / 2.0f) + l), 
                            MathRoutines.RoundToInt((h / 2.0f) + t - (crd.Y * h / 2.0f)));
      }
    }

    /// <summary>
    /// Returns null for a null or empty list, so callers must handle null rather than an empty
    /// array. T must be one of the four point types tested below; any other type leaves all four
    /// typed lists null and makes the loop fail on t4.
    /// </summary>
    internal PointInt[] ConvertSeriesPointsToScreenCoords<T>(SeriesBase3D series, IList<T> points)
    {
      if (points == null || points.Count < 1)
        return null;

      IList<SeriesPoint3D> t1 = null;
      IList<Arction.WinForms.Charting.Series3D.PointLineSeries3D.PointEX> t2 = null;
      IList<SeriesPointCompact3D> t3 = null;
      IList<SeriesPointCompactColored3D> t4 = null;

      // The cast to object lets the generic IList<T> be tested against concrete point list types.
      // The type is resolved once here so the parallel loop only checks for null.
      if ((object)points is IList<SeriesPoint3D>)
        t1 = points as IList<SeriesPoint3D>;
      else if ((object)points is IList<Arction.WinForms.Charting.Series3D.PointLineSeries3D.PointEX>)
        t2 = points as IList<Arction.WinForms.Charting.Series3D.PointLineSeries3D.PointEX>;
      else if ((object)points is IList<SeriesPointCompact3D>)
        t3 = points as IList<SeriesPointCompact3D>;
      else if ((object)points is IList<SeriesPointCompactColored3D>)
        t4 = points as IList<SeriesPointCompactColored3D>;

      int n = points.Count;

      PointInt[] pts = new PointInt[n];

      RectangleRD rect = m_viewRect;
      {
        float w = rect.Width;
        float h = rect.Height;
        float l = rect.Left;
        float t = rect.Top;

        if (series.m_AxisValuesConverterX == null || series.m_AxisValuesConverterY == null || series.m_AxisValuesConverterZ == null)
          series.AssignAxisValuesConverter();

        // Cache axes and dims and variables for faster access in loops.
        Axes.AxisX3D xAxis = (Axes.AxisX3D)series.m_AxisValuesConverterX;
        Axes.AxisY3D yAxis = (Axes.AxisY3D)series.m_AxisValuesConverterY;
        Axes.AxisZ3D zAxis = (Axes.AxisZ3D)series.m_AxisValuesConverterZ;

        double width = m_dimensions.m_dWidth;
        double height = m_dimensions.m_dHeight;
        double depth = m_dimensions.m_dDepth;

        double minX = xAxis.m_dMinimum;
        double maxX = xAxis.m_dMaximum;
        double minY = yAxis.m_dMinimum;
        double maxY = yAxis.m_dMaximum;
        double minZ = zAxis.m_dMinimum;
        double maxZ = zAxis.m_dMaximum;

        // A zero axis span leaves the scale at 0, so every linear value maps to position 0 instead
        // of dividing by zero.
        double scaleX = 0, scaleY = 0, scaleZ = 0;

        if (maxX - minX != 0)
          scaleX = width / (maxX - minX);
        if (maxY - minY != 0)
          scaleY = height / (maxY - minY);
        if (maxZ - minZ != 0)
          scaleZ = depth / (maxZ - minZ);

        bool isXReversed = xAxis.m_bReversed;
        bool isYReversed = yAxis.m_bReversed;
        bool isZReversed = zAxis.m_bReversed;

        bool isXLinear = xAxis.m_scaleType == ScaleType.Linear;
        bool isYLinear = yAxis.m_scaleType == ScaleType.Linear;
        bool isZLinear = zAxis.m_scaleType == ScaleType.Linear;

        // Hack for point-line series: NAN's separating line segments.
        bool hackEnabled = false;
        bool hackBreakingEnabled = false;
        double hackBreakingVal = 0.0;

        { 
          {
            // For point-line series, points that are skipped below keep the default (0,0) in the
            // output array, so the line drawer must recognize them by their source value and not
            // by their pixel.
            if (series is Series3D.PointLineSeries3D)
            {
              var temp = series as Series3D.PointLineSeries3D;
              {
                hackEnabled = temp.IsApplicable_HACK();

                if (hackEnabled)
                {
                  hackBreakingEnabled = temp.m_dataBreaking.m_Enabled;
                  hackBreakingVal = temp.m_dataBreaking.m_dValue;
                }
              }
            }
          }
        }

        Matrix matrix = m_camera.m_matrixFinal;

        // Each iteration writes only its own index of pts, so no locking is needed.
        Parallel.For(0, n, LCErrorHandlerWinForms.optionsParallelFor, (i) =>
        {
          double valX;
          double valY;
          double valZ;

          if (t1 != null)
          {
            var p = t1[i];
            valX = p.X;
            valY = p.Y;
            valZ = p.Z;
          }
          else if (t2 != null)
          {
            var p = t2[i];
            valX = p.m_dX;
            valY = p.m_dY;
            valZ = p.m_dZ;
          }
          else if (t3 != null)
          {
            var p = t3[i];
            valX = p.m_dX;
            valY = p.m_dY;
            valZ = p.m_dZ;
          }
          else
          {
            var p = t4[i];
            valX = p.m_dX;
            valY = p.m_dY;
            valZ = p.m_dZ;
          }

          // A NaN X marks a break between line segments. With data breaking enabled, X values
          // below the breaking value are also treated as gaps.
          if (hackEnabled)
          {
            if (Double.IsNaN(valX))
            {
              return;
            }

            if (hackBreakingEnabled)
            {
              if (valX < hackBreakingVal)
              {
                return;
              }
            }
          }

          // The value is mirrored inside the axis range. With min 0 and max 10, the value 2
          // becomes 8.
          if (isXReversed)
            valX = maxX - (valX - minX);
          if (isYReversed)
            valY = maxY - (valY - minY);
          if (isZReversed)
            valZ = maxZ - (valZ - minZ);

          // The linear case is inlined for speed. Other scale types go through the axis converter,
          // which receives the unmirrored dimension.
          if (isXLinear)
            valX = scaleX * (valX - minX);
          else
            valX = xAxis.ConvertToPixelPosition(valX, width);
          if (isYLinear)
            valY = scaleY * (valY - minY);
          else
            valY = yAxis.ConvertToPixelPosition(valY, height);
          if (isZLinear)
            valZ = scaleZ * (valZ - minZ);
          else
            valZ = zAxis.ConvertToPixelPosition(valZ, depth);

          // Get 3D world coords for the given coord.
          var crd = Vector3.TransformCoordinate(new Vector3((float)valX, (float)valY, (float)valZ), matrix);

          var x = MathRoutines.RoundToInt(((w / 2.0f) * crd.X) + (w / 2.0f) + l);
          var y = MathRoutines.RoundToInt((h / 2.0f) + t - (crd.Y * h / 2.0f));

          pts[i] = new PointInt(x, y);
        });

        return pts;
      }
    }

    /// <summary>
    /// Convert multiple 3D X and Y values to pixel coordinates.
    /// </summary>
    /// <param name="series">Given 3D series.</param>
    /// <param name="points">Given array of points.</param>
    /// <returns>Array of coordinates in pixels.</returns>
    public PointInt[] ConvertSeriesPointsToScreenCoords(SeriesBase3D series, SeriesPointCompact3D[] points)
    {
      return ConvertSeriesPointsToScreenCoords(series, points as IList<SeriesPointCompact3D> ) ;
    }

    public PointInt[] ConvertSeriesPointsToScreenCoords(SeriesBase3D series, SeriesPointCompactColored3D[] points)
    {
      return ConvertSeriesPointsToScreenCoords(series, points as IList<SeriesPointCompactColored3D>);
    }

    /// <summary>
    /// Convert multiple 3D X, Y and Z values to pixel coordinates.
    /// </summary>
    /// <param name="series">Given 3D series.</param>
    /// <param name="points">Given array of points.</param>
    /// <returns>Array of coordinates in pixels.</returns>
    public PointInt[] ConvertSeriesPointsToScreenCoords(SeriesBase3D series, SeriesPoint3D[] points)
    {
      return ConvertSeriesPointsToScreenCoords(series, points as IList<SeriesPoint3D> );
    }

    internal PointInt[] ConvertSeriesPointsToScreenCoords(SeriesBase3D series, List<Series3D.PointLineSeries3D.PointEX> points)
    {
      return ConvertSeriesPointsToScreenCoords(series, points as IList<Series3D.PointLineSeries3D.PointEX>);
    }

    /// <summary>
    /// Convert given 3D world coordinates to pixel coordinates.
    /// </summary>
    /// <param name="coordsW">Given world coordinates.</param>
    /// <returns>Given coordinates converted to pixels.</returns>
    public PointInt[] Convert3DWorldCoordsToScreenCoords(CoordXYZ[] coordsW)
    {
      CoordXYZ[] points = coordsW;

      if (points == null)
        return null;

      int n = points.Length;

      PointInt[] result = new PointInt[n];

      RectangleRD rect = m_viewRect;
      {
        float width = rect.Width;
        float height = rect.Height;
        float left = rect.Left;
        float top = rect.Top;

        Matrix matrix = m_camera.m_matrixFinal;

        Parallel.For(0, n, LCErrorHandlerWinForms.optionsParallelFor, (i) =>
        {
          CoordXYZ crdD = points[i];

          // Get 3D world coords for the given coord.
          var crd = Vector3.TransformCoordinate(new Vector3((float)crdD.X, (float)crdD.Y, (float)crdD.Z), matrix);

          var x = MathRoutines.RoundToInt(((width / 2.0f) * crd.X) + (width / 2.0f) + left);
          var y = MathRoutines.RoundToInt((height / 2.0f) + top - (crd.Y * height / 2.0f));

          result[i] = new PointInt(x, y);
        });

        return result;
      }
    }

    /// <summary>
    /// This overload uses Math.Round directly rather than MathRoutines.RoundToInt. The rounding of
    /// midpoint values may therefore differ from the other conversions.
    /// </summary>
    internal PointWithIndex[] ConvertSeriesPointsToScreenCoords(PointFloat3DWithIndex[] points)
    {
      if (points == null)
        return null;

      int n = points.Length;

      PointWithIndex[] result = new PointWithIndex[n];

      RectangleRD rect = m_viewRect;
      {
        float width = rect.Width;
        float height = rect.Height;
        float left = rect.Left;
        float top = rect.Top;

        var matrix = m_camera.m_matrixFinal;

        Parallel.For(0, n, LCErrorHandlerWinForms.optionsParallelFor, (i) =>
        {
          PointFloat3DWithIndex crdD = points[i];

          // Get 3D world coords for the given coord.
          var crd = Vector3.TransformCoordinate(crdD.m_Point3D, matrix);

          var x = (int)Math.Round(((width / 2.0f) * crd.X) + (width / 2.0f) + left);
          var y = (int)Math.Round((height / 2.0f) + top - (crd.Y * height / 2.0f));

          result[i] = new PointWithIndex(x, y, crdD.m_iIndex);
        });

        return result;
      }
    }

    /// <summary>
    /// This blocks the calling thread until every event is signalled. WaitHandle.WaitAll accepts at
    /// most 64 handles and cannot be used on an STA thread with multiple handles.
    /// </summary>
    private void JoinAllTasks(object obj)
    {
      ManualResetEvent[] events = obj as ManualResetEvent[];

      WaitHandle.WaitAll(events);
    }

    /// <summary>
    /// Only the Y values of the surface are converted, scaled by the Y axis despite the zAxis
    /// variable name. Callers receive heights relative to the axis minimum, not to the center.
    /// </summary>
    internal float[,] ConvertSurfaceYValuesToScreenYCoord(SurfacePoint[,] points, SeriesBase3D series)
    {
      if (m_chart == null)
        return null;

      // The dimensions of the points array are read before any null check, so points must not be
      // null.
      int width = points.GetLength(0);
      int depth = points.GetLength(1);

      Axes.AxisY3D zAxis = series.m_AxisValuesConverterY;

      double height = m_dimensions.m_dHeight;

      double minZ = zAxis.m_dMinimum;
      double maxZ = zAxis.m_dMaximum;

      float scaleZ = 0;

      if (maxZ - minZ != 0)
        scaleZ = (float)(height / (maxZ - minZ));

      bool isZLinear = zAxis.m_scaleType == ScaleType.Linear;

      float[,] y = new float[width, depth];

      bool isReversed = zAxis.m_bReversed;

      // Negating the scale mirrors the heights for a reversed axis. The halfH value computed below
      // is not used in this method.
      if (isReversed)
      {
        height = -height;
        scaleZ = -scaleZ;
      }

      float halfH = (float)(height / 2f);

      // The loop parallelizes over the larger dimension so that each task gets more work and fewer
      // tasks are scheduled. For example, a 10 x 1000 grid is split into 1000 tasks of 10 each,
      // not 10 tasks of 1000.
      if (width <= depth)
      {
        Parallel.For(0, width, LCErrorHandlerWinForms.optionsParallelFor, (i) =>
        {
          for (int j = 0; j < depth; j++)
          {
            double val = points[i, j].m_dY;

            if (isZLinear)
              y[i, j] = scaleZ * (float)(val - minZ);
            else
              y[i, j] = (float)zAxis.ConvertToPixelPosition(val, height);
          }
        });
      }
      else
      {
        Parallel.For(0, depth, LCErrorHandlerWinForms.optionsParallelFor, (j) =>
        {
          for (int i = 0; i < width; i++)
          {
            double val = points[i, j].m_dY;

            if (isZLinear)
              y[i, j] = scaleZ * (float)(val - minZ);
            else
              y[i, j] = (float)zAxis.ConvertToPixelPosition(val, height);
          }
        });
      }

      return y;
    }

    /// <summary>
    /// Returns jagged rows, one per X index, with each row filled by its own task. This allows
    /// parallel writes without shared state.
    /// </summary>
    internal Vector3[][] ConvertCoordsTo3DCoords(SurfacePoint[,] points, SeriesBase3D series)
    {
      if (m_chart == null)
        return null;

      if (series.m_AxisValuesConverterX == null || series.m_AxisValuesConverterY == null || series.m_AxisValuesConverterZ == null)
        series.AssignAxisValuesConverter();

      Axes.AxisX3D xAxis = series.m_AxisValuesConverterX;
      Axes.AxisY3D yAxis = series.m_AxisValuesConverterY;
      Axes.AxisZ3D zAxis = series.m_AxisValuesConverterZ;

      double scaleX = 0.0;
      double scaleY = 0.0;
      double scaleZ = 0.0;

      if (xAxis.m_dMaximum - xAxis.m_dMinimum != 0)
        scaleX = m_dimensions.m_dWidth / (xAxis.m_dMaximum - xAxis.m_dMinimum);
      if (yAxis.m_dMaximum - yAxis.m_dMinimum != 0)
        scaleY = m_dimensions.m_dHeight / (yAxis.m_dMaximum - yAxis.m_dMinimum);
      if (zAxis.m_dMaximum - zAxis.m_dMinimum != 0)
        scaleZ = m_dimensions.m_dDepth / (zAxis.m_dMaximum - zAxis.m_dMinimum);

      int width = points.GetLength(0);
      int depth = points.GetLength(1);

      bool isXReversed = xAxis.m_bReversed;
      bool isYReversed = yAxis.m_bReversed;
      bool isZReversed = zAxis.m_bReversed;

      bool isXLinear = xAxis.m_scaleType == ScaleType.Linear;
      bool isYLinear = yAxis.m_scaleType == ScaleType.Linear;
      bool isZLinear = zAxis.m_scaleType == ScaleType.Linear;

      double oWidth = m_dimensions.m_dWidth;
      double oHeight = m_dimensions.m_dHeight;
      double oDepth = m_dimensions.m_dDepth;

      double minXVal = xAxis.m_dMinimum;
      double minYVal = yAxis.m_dMinimum;
      double minZVal = zAxis.m_dMinimum;

      Vector3[][] output = new Vector3[width][];

      // For a reversed axis, the sign of both the linear scale and the dimension passed to the
      // converter is flipped, so both paths mirror the same way.
      if (isXReversed)
      {
        oWidth = -oWidth;
        scaleX = -scaleX;
      }

      if (isYReversed)
      {
        oHeight = -oHeight;
        scaleY = -scaleY;
      }

      if (isZReversed)
      {
        oDepth = -oDepth;
        scaleZ = -scaleZ;
      }

      // The fast path is used only when all three axes are linear. A single non-linear axis sends
      // every coordinate through the converters.
      if (isXLinear && isYLinear && isZLinear)
      {
        Parallel.For(0, width, LCErrorHandlerWinForms.optionsParallelFor, (i) =>
        {
          var dim2 = new Vector3[depth];

          for (int j = 0; j < depth; j++)
          {
            var pos = points[i, j];
            dim2[j] = new Vector3((float)(scaleX * (pos.m_dX - minXVal)), (float)(scaleY * (pos.m_dY - minYVal)), (float)(scaleZ * (pos.m_dZ - minZVal)));
          }

          output[i] = dim2;
        });
      }
      else
      {
        Parallel.For(0, width, LCErrorHandlerWinForms.optionsParallelFor, (i) =>
        {
          var dim2 = new Vector3[depth];

          for (int j = 0; j < depth; j++)
          {
            var pos = points[i, j];
            dim2[j] = new Vector3((float)(xAxis.ConvertToPixelPosition(pos.m_dX, oWidth)), (float)(yAxis.ConvertToPixelPosition(pos.m_dY, oHeight)), (float)(zAxis.ConvertToPixelPosition(pos.m_dZ, oDepth)));
          }

          output[i] = dim2;
        });
      }

      return output;
    }

    /// <summary>
    /// Move given PointDouble3D by given destination screen position in the given axes. The movement is done to screen space on a flat plane that faces towards the camera. Movement amount is projected back to world space according to the move dimension. PointDouble3D that is moved is then returned.
    /// Note, destination screenPos will be converted to Device Pixel (i.e. multiplied by currentDpi), if useDIP is set to true.
    /// </summary>
    /// <param name="axisBinding">Series primary or secondary axis enum.</param>
    /// <param name="startPoint">PointDouble3D that is used as a start point of the movement.</param>
    /// <param name="destinationScreenCoordinate">Destination coordinate on screen.</param>
    /// <param name="dimension">Dimension of where the point can be moved.</param>
    /// <param name="useDIP">False if destinationScreenCoordinate is to be in pixel, true if destinationScreenCoordinate is in DIP.</param>
    /// <returns>PointDouble3D that is moved by given amount of world units in given axes.</returns>
    public PointDouble3D MovePoint(Axis3DBinding axisBinding, PointDouble3D startPoint, PointFloatXY destinationScreenCoordinate, MovementDimension dimension, bool useDIP = true)
    {
      //Convert the given series axis binding to proper AxisX3d, AxisY3d and AxisZ3d.
      Axes.AxisX3D xAxis;
      Axes.AxisY3D yAxis;
      Axes.AxisZ3D zAxis;

      if (axisBinding == Axis3DBinding.Primary)
      {
        xAxis = m_XAxisPrimary3D;
        yAxis = m_YAxisPrimary3D;
        zAxis = m_ZAxisPrimary3D;
      }
      else
      {
        xAxis = m_XAxisSecondary3D;
        yAxis = m_YAxisSecondary3D;
        zAxis = m_ZAxisSecondary3D;
      }

      //If started to move a new object or a new move started, re-calculate variables.
      if (startPoint.X != qqfro.X || startPoint.Y != qqfro.Y || startPoint.Z != qqfro.Z)
      {
        //Calculate z-index of item in screen space against camera.
        float valShiftedX = xAxis.ConvertToPixelPosition(startPoint.X, m_dimensions.m_dWidth);
        float valShiftedY = yAxis.ConvertToPixelPosition(startPoint.Y, m_dimensions.m_dHeight);
        float valShiftedZ = zAxis.ConvertToPixelPosition(startPoint.Z, m_dimensions.m_dDepth);

        var worldCoordinate = new Vector3(valShiftedX, valShiftedY, valShiftedZ);

        //Convert the coordinate to screen space based on current camera's position and rotation.
        PointInt screenCoordinate = ConvertSeriesValueToScreenCoord(axisBinding, startPoint.X, startPoint.Y, startPoint.Z);

        //Convert the screen coordinate position to world coordinate.
        qqfrr = TransformScreenCoordinateToWorldCoordinate(new Vector2(screenCoordinate.X, screenCoordinate.Y));

        //This value keeps track of object Z-index change and it is subtracted from moving point screen-point coordinate,
        //this will insure that moving object stays at its initial Z-index (in 3D space).
        Vector3 firstWorldPosition = new Vector3(worldCoordinate.X, worldCoordinate.Y, worldCoordinate.Z);
        // The camera distance of the start point is kept so that an XYZ move can keep the point at
        // the same depth from the eye.
        qqfrs = Vector3.Distance(firstWorldPosition, m_camera.m_vectorEye);

        //Calculate a non-normalized directional vector that is point on world space, facing the camera at depth difference of startingPoint to camera.
        Vector3 planeTarget = firstWorldPosition - m_camera.m_vectorEye;

        //Construct a plane that faces the camera at given distance.
        qqfrq = new Plane(firstWorldPosition, planeTarget);

        //Intersect the ray with the plane and store the intersection projected to axis values.
        if (qqfrq.Intersects(ref qqfrr, out qqfrt))
        {
          qqfrp.X = xAxis.ConvertDimensionPosToMathValue(qqfrt.X, m_dimensions.m_dWidth); 
          qqfrp.Y = yAxis.ConvertDimensionPosToMathValue(qqfrt.Y, m_dimensions.m_dHeight);
          qqfrp.Z = zAxis.ConvertDimensionPosToMathValue(qqfrt.Z, m_dimensions.m_dDepth);
          
          //Save previous move params, so that movement is calculated correctly.
          qqfro.X = startPoint.X;
          qqfro.Y = startPoint.Y;
          qqfro.Z = startPoint.Z;
        }
      }

      //Perform movement below.

      float x_ = (float)destinationScreenCoordinate.X;
      float y_ = (float)destinationScreenCoordinate.Y;

      // If screenPos is in DIP, convert to Device Pixel.
      if (useDIP)
      {
        x_ = DpiHelper.DipToPx(x_, true);
        y_ = DpiHelper.DipToPx(y_, true);
      }

      //Ray from the destination screen coordinate.
      Ray xyRay = TransformScreenCoordinateToWorldCoordinate(new Vector2(x_, y_));

      // The NaN start value is always replaced by one of the branches below.
      PointDouble3D destinationPoint = new PointDouble3D(double.NaN, double.NaN, double.NaN);

      //Move-plane variable is used later on to intersect with the new ray and project the intersection to axes.
      Plane movePlanePort = qqfrq;

      //X and Y. This will move the point to plane that looks towards Z from 'front/back'.
      if (dimension.HasFlag(MovementDimension.X) && dimension.HasFlag(MovementDimension.Y) && !dimension.HasFlag(MovementDimension.Z))
        movePlanePort = new Plane(qqfrt, new Vector3(0, 0, 1));

      //X and Z. This will move the point to plane that looks towards Y from 'top'.
      else if (dimension.HasFlag(MovementDimension.X) && !dimension.HasFlag(MovementDimension.Y) && dimension.HasFlag(MovementDimension.Z))
        movePlanePort = new Plane(qqfrt, new Vector3(0, 1, 0));

      //Y and Z. This will move the point to plane that looks towards X from 'left'.
      else if (!dimension.HasFlag(MovementDimension.X) && dimension.HasFlag(MovementDimension.Y) && dimension.HasFlag(MovementDimension.Z))
        movePlanePort = new Plane(qqfrt, new Vector3(1, 0, 0));

      //Intersect ray and plane
      Vector3 planeMoveTarget;

      // A ray parallel to the plane, or pointing away from it, gives no intersection, and the
      // point is then returned unmoved.
      if (movePlanePort.Intersects(ref xyRay, out planeMoveTarget))
      {
        //Normalize the ray when moving, so that translation stays fixed, although item Z-index changes.
        if (dimension.HasFlag(MovementDimension.X) && dimension.HasFlag(MovementDimension.Y) && dimension.HasFlag(MovementDimension.Z))
        {
          //Get distance in X-Y-Z directions from camera to the point ('hypotenuse side length'), that should be intersecting with the plane.
          float distance = Vector3.Distance(planeMoveTarget, m_camera.m_vectorEye);

          //Create a vector from camera to plane's intersection point (that we want to normalize).
          Vector3 moveTarget = planeMoveTarget - m_camera.m_vectorEye;
          moveTarget.Normalize();

          //Update ray (hypotenuse, i.e. 'c' in triangle) with normalized direction and initial distance.
          planeMoveTarget = planeMoveTarget + moveTarget * (qqfrs - distance);
        }

        //Calculate plane movement increment compared to the movement origin.
        destinationPoint.X = startPoint.X;
        destinationPoint.Y = startPoint.Y;
        destinationPoint.Z = startPoint.Z;

        // Only the delta from the start projection is added, so the grab offset between the cursor
        // and the point is kept. Axes not in the flags keep their start value.
        if (dimension.HasFlag(MovementDimension.X))
          destinationPoint.X += xAxis.ConvertDimensionPosToMathValue(planeMoveTarget.X, m_dimensions.m_dWidth) - qqfrp.X;

        if (dimension.HasFlag(MovementDimension.Y))
          destinationPoint.Y += yAxis.ConvertDimensionPosToMathValue(planeMoveTarget.Y, m_dimensions.m_dHeight) - qqfrp.Y;

        if (dimension.HasFlag(MovementDimension.Z))
          destinationPoint.Z += zAxis.ConvertDimensionPosToMathValue(planeMoveTarget.Z, m_dimensions.m_dDepth) - qqfrp.Z;

        // A converter result of NaN or infinity, for example from a logarithmic axis near zero,
        // would corrupt the point, so the start point is returned instead.
        if (Double.IsNaN(destinationPoint.X) || Double.IsNaN(destinationPoint.Y) || Double.IsNaN(destinationPoint.Z)
          || Double.IsInfinity(destinationPoint.X) || Double.IsInfinity(destinationPoint.Y) || Double.IsInfinity(destinationPoint.Z))
        {
          destinationPoint.X = startPoint.X;
          destinationPoint.Y = startPoint.Y;
          destinationPoint.Z = startPoint.Z;
        }
      }
      else
      {
        destinationPoint.X = startPoint.X;
        destinationPoint.Y = startPoint.Y;
        destinationPoint.Z = startPoint.Z;
      }

      return destinationPoint;
    }


    #endregion

    #region Protected methods

    /// <summary>
    /// The property ID bits are tested as flags. Several of the blocks below can apply in the same
    /// call, and the base class always runs last with this view as sender.
    /// </summary>
    internal override void InternalInvalidate(object sender, object changedObject, uint propertyID, string chartTitle)
    {
      bool apply3DTransform = false;

      if (sender is Axes.Axis3DBase)
      {
        // Bits 2048 and 128 trigger rebuilding the geometry bound to the axis. The axis change
        // list is reset and a transform is flagged for any axis change.
        if ((propertyID & 2048u) == 2048u ||
            (propertyID & 128u) == 128u)
        {
          Series3D_Axis3D((Axes.Axis3DBase)sender);
          EmbeddedObjects_Axis3D((Axes.Axis3DBase)sender);
          MeshModel_Axis3D((Axes.Axis3DBase)sender);
          VolumeModel_Axis3D((Axes.Axis3DBase)sender);
        }

        ResetAxisChangesList((Axes.Axis3DBase)sender);
        apply3DTransform = true;
      }

      // clear RD data of 3D series.
      if (sender is Series3D.SeriesBase3D && (propertyID & 32u) == 32u)
        ((SeriesBase3D)sender).FreeDrawData();

      if (changedObject is WallBase)
      {
        ClearWallsDrawData();

        cached_iterator = true;
      }

      if (changedObject is Titles.SeriesTitle3D || changedObject is LegendBox3D)
      {
        if (m_legendBox3D != null && m_legendBox3D.m_bVisible)
          FreeLegendBoxDrawDataAndContents();
      }

      // A camera change invalidates the axes, the static scroll buffers and the walls, because all
      // of them depend on the view matrix.
      if (sender is Camera3D)
      {
        FreeAxesDrawData();
        FWScrollBuffers(eRenderPass.StaticObject);

        ClearWallsDrawData();
        apply3DTransform = true;

        if (((ChildPropertyChangedFlags)propertyID).HasFlag(ChildPropertyChangedFlags.View3DRotationAndOrZoomChanged))
        {
          FireAxisTicksUpdateEvent();
        }
      }

      if (changedObject is BarViewOptions3D)
      {
        FreeMeshModelApproximationData(false);
      }

      // A dimension change invalidates everything sized in world units. This includes the surface
      // function points and the point-line geometry of each series.
      if (changedObject == m_dimensions)
      {
        FreeAxesDrawData();
        ClearWallsDrawData();
        FreeMeshModelApproximationData(false);
        FreeMeshModelData();
        FWScrollBuffers(eRenderPass.StaticObject);
        FreeVolumeModelApproximationData();
        FreePointLineBuffers();

        foreach (var series in GetAll3DSeries())
        {
          if (series is SurfaceSeries3DBase)
            ((SurfaceSeries3DBase)series).ClearFunctionPoints();
          else if (series is Series3D.PointLineSeries3D)
            (series as Series3D.PointLineSeries3D).m_bIsInvalid = true;
        }
        apply3DTransform = true;
      }

      if (sender is Annotation3D)
      {
        var anno = (Annotation3D)sender;
        if ((propertyID & 8192u) == 8192u)
        {
          AnnotationRedrawEnd(anno, chartTitle, this);
        }
        else
        {
          anno.FreeDrawData(eRenderPass.DynamicObject);
        }
      }

      if (m_legendBox3D != null && m_legendBox3D.m_bVisible && IsUserChangeableLegendBoxProperty())
        FreeLegendBoxDrawDataAndContents();

      if ((propertyID & 16u) == 16u)
      {
        FreeLegendBoxDrawDataAndContents();
      }

      // The cached matrix is cleared before the handler is invoked, so the handler sees the new
      // camera state.
      if (sender is Camera3D)
      {
        m_cachedMatrix = null;

        cached_iterator = true;

        if (qqfny != null)
          m_owner.InvokeHandler(qqfny, new object[] { this.m_camera, this, this.m_chart });
      }

      if (changedObject == m_dimensions)
      {
        m_cachedMatrix = null;

        cached_iterator = true;

        if (qqfnz != null)
          m_owner.InvokeHandler(qqfnz, new object[] { m_dimensions.m_dWidth, m_dimensions.m_dHeight, m_dimensions.m_dDepth, this, this.m_chart });
      }

      // Mark PointLineSeries3Ds as invalid (if any) because of camera's changes.
      if (apply3DTransform)
      {
        var list = m_listPointLineSeries3D;
        // The empty list stands in when no point-line series exist, so the loop needs no null
        // check.
        foreach (var item in list ?? m_emptyList_PointLine)
        {
          item.m_bIsInvalid = true;
        }
      }

      base.InternalInvalidate(this, changedObject, propertyID, chartTitle);
    }

    /// <summary>
    /// Clear all series specified buffers.
    /// </summary>
    internal void OutOfMemoryClear(eRenderPass renderPass)
    {
      // The pass is stored before FreeDrawData runs because FreeDrawData uses it to choose which
      // scroll buffers and data cursor data to free.
      m_eAnnotationRedrawPass = renderPass;
      FreeDrawData();
    }

    internal override void FreeDrawData()
    {
      if (m_legendBox3D != null)
        m_legendBox3D.FreeDrawData();

      FreeAxesDrawData();
      ClearWallsDrawData();
      FreeLegendBoxDrawDataAndContents();
      FreeAxisCacheDrawData();
      FreeMeshModelData();
      FreeMeshModelApproximationData(false);
      FreeVolumeModelApproximationData();
      FreePointLineBuffers();

      FWScrollBuffers(m_eAnnotationRedrawPass);

      if (qqfru != null)
        qqfru.FreeDrawData();

      if (qqfrg != null)
      {
        // These resources are disposed and set to null so that a second free does not dispose them
        // twice.
        qqfrg.Dispose();
        qqfrg = null;
      }

      if (qqfrh != null)
      {
        qqfrh.Dispose();
        qqfrh = null;
      }

      if (m_dataCursor != null)
        m_dataCursor.FreeDrawData(m_eAnnotationRedrawPass);

      base.FreeDrawData();
    }

    private void EmbeddedObjects_Axis3D(Axis3DBase axis)
    {
      if (m_listPolygons != null)
      {
        foreach (Polygon3D item in m_listPolygons)
        {
          if (item == null)
            continue;

          // Converters are assigned lazily so the comparison with the changed axis below finds the
          // real binding.
          if (item.m_AxisValuesConverterX == null || item.m_AxisValuesConverterY == null || item.m_AxisValuesConverterZ == null)
            item.AssignAxisValuesConverter(this);

          if (item.m_AxisValuesConverterX == axis || item.m_AxisValuesConverterY == axis || item.m_AxisValuesConverterZ == axis)
            item.SetPolygonVertexGeometry();
        }
      }
    }

    private void MeshModel_Axis3D(Axis3DBase axis)
    {
      if (m_listMeshModels != null)
      {
        foreach (MeshModel item in m_listMeshModels)
        {
          if (item == null)
            continue;

          if (item.m_AxisValuesConverterX == null || item.m_AxisValuesConverterY == null || item.m_AxisValuesConverterZ == null)
            item.AssignAxisValuesConverter(this);

          if (item.m_AxisValuesConverterX == axis || item.m_AxisValuesConverterY == axis || item.m_AxisValuesConverterZ == axis)
            item.ClearMeshEffectResources();
        }
      }
    }

    private void VolumeModel_Axis3D(Axis3DBase axis)
    {
      if (m_listVolumeModels != null)
      {
        foreach (VolumeModel item in m_listVolumeModels)
        {
          if (item == null)
            continue;

          if (item.m_AxisValuesConverterX == null || item.m_AxisValuesConverterY == null || item.m_AxisValuesConverterZ == null)
            item.AssignAxisValuesConverter(this);

          if (item.m_AxisValuesConverterX == axis || item.m_AxisValuesConverterY == axis || item.m_AxisValuesConverterZ == axis)
            item.ClearVolumeEffectResources();
        }
      }
    }

    internal override void FreeAxesDrawData()
    {
      FreeAxisDrawData(m_XAxisPrimary3D);
      FreeAxisDrawData(m_XAxisSecondary3D);
      FreeAxisDrawData(m_YAxisPrimary3D);
      FreeAxisDrawData(m_YAxisSecondary3D);
      FreeAxisDrawData(m_ZAxisPrimary3D);
      FreeAxisDrawData(m_ZAxisSecondary3D);

      // Resetting the cached move origin forces the next MovePoint call to recompute its plane
      // against the new axis geometry.
      qqfro = new PointDouble3D(Double.MinValue, Double.MinValue, Double.MinValue);
    }

    private void FreeAxisDrawData(Axis3DBase axis)
    {
      if (axis != null)
        axis.FreeDrawData();
    }

    internal void ClearWallsDrawData()
    {
      if (m_wallBack != null)
        m_wallBack.ClearDrawData();

      if (m_wallFront != null)
        m_wallFront.ClearDrawData();

      if (m_wallLeft != null)
        m_wallLeft.ClearDrawData();

      if (m_wallRight != null)
        m_wallRight.ClearDrawData();

      if (m_wallTop != null)
        m_wallTop.ClearDrawData();

      if (m_wallBottom != null)
        m_wallBottom.ClearDrawData();

      qqfro = new PointDouble3D(Double.MinValue, Double.MinValue, Double.MinValue);
    }

    /// <summary>
    /// Only existing walls are returned, in a fixed order of back, front, bottom, top, left, right.
    /// The list is new on every call.
    /// </summary>
    public List<WallBase> GetWalls()
    {
      List<WallBase> walls = new List<WallBase>();

      if (m_wallBack != null)
        walls.Add(m_wallBack);

      if (m_wallFront != null)
        walls.Add(m_wallFront);

      if (m_wallBottom != null)
        walls.Add(m_wallBottom);

      if (m_wallTop != null)
        walls.Add(m_wallTop);

      if (m_wallLeft != null)
        walls.Add(m_wallLeft);

      if (m_wallRight != null)
        walls.Add(m_wallRight);

      return walls;
    }

    /// <summary>
    /// Checks whether the given coordinate (x, y) is over the graph area.
    /// </summary>
    [System.ComponentModel.Description("Finds out if the given position is over graph area")]
    public bool IsPositionOverGraphArea(int x, int y, bool useDIP = false)
    {
      if (useDIP)
      {
        UserInteractiveObject.ConvertDipToPixels(ref x, ref y);
      }

      return PositionOverGraph(new CoordXY(x, y));
    }

    /// <summary>
    /// Checks whether the given local view coordinate is over the 3D graph area.
    /// </summary>
    /// <param name="coord">local position to check</param>
    /// <returns>True if the position is over the graph area.</returns>
    protected override bool PositionOverGraph(CoordXY coord)
    {
      var p = ExtensionsClass.ToPointInt(new Double2(coord.X, coord.Y), RoundingType.Round);
      int x = p.X;
      int y = p.Y;

      // Positions outside the margins are rejected before the more costly ray tests.
      if (m_iMarginLeft > x || x > m_owner.ClientWidth - m_iMarginRight || m_iMarginTop > y || y > m_owner.ClientHeight - m_iMarginBottom)
        return false;

      Ray screenRay = TransformScreenCoordinateToWorldCoordinate(new Vector2(x, y));
      Vector3 intersection;
      // The tests assume the graph box is centered on the origin, so each visible wall spans -half
      // to +half on its two in-plane axes. Only the left, back and bottom walls are tested.
      float halfWidth = (float)(m_dimensions.m_dWidth / 2f);
      float halfHeight = (float)(m_dimensions.m_dHeight / 2f);
      float halfDepth = (float)(m_dimensions.m_dDepth / 2f);

      if (LeftWallIntersects(ref screenRay, out intersection) && -halfWidth <= intersection.X && intersection.X <= halfWidth && -halfHeight <= intersection.Y && intersection.Y <= halfHeight)
        return true;

      if (BackWallIntersects(ref screenRay, out intersection) && -halfWidth <= intersection.X && intersection.X <= halfWidth && -halfDepth <= intersection.Z && intersection.Z <= halfDepth)
        return true;

      if (BottomWallIntersects(ref screenRay, out intersection) && -halfHeight <= intersection.Y && intersection.Y <= halfHeight && -halfDepth <= intersection.Z && intersection.Z <= halfDepth)
        return true;

      return false;
    }

    #endregion Protected methods
  }

}
