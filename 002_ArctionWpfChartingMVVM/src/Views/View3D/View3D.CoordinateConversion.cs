/*
 * Converts between axis values, 3D world coordinates and 2D screen pixels for a 3D chart view,
 * frees cached draw data when an axis changes, and turns mouse drags into new 3D points. World
 * positions come from each axis mapping a value onto one extent of m_dimensions: X onto width, Y
 * onto height, Z onto depth. Screen positions come from transforming world points by the camera
 * view matrix and scaling the result into m_rectangle3DCoordinate. Bulk conversions copy axis
 * ranges, multipliers, reversal and scale flags into a fresh worker object, then run Parallel.For
 * over the point indexes, and the worker fills a preallocated array that is returned. MovePoint
 * keeps drag state in the xmim fields between calls, so repeated calls with the same start point
 * reuse the plane and reference values computed on the first call.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using System.Threading;
using System.Drawing;
using System.Windows.Media;
using System.Windows.Input;
using System.Windows;
using System.Windows.Controls;


namespace Arction.Wpf.ChartingMVVM.Views.View3D
{
	public partial class View3D: View3DBase
	{
		#region Methods

		#region Private
		/// <summary>
		/// when axis has changed call this function to free the draw data of 3d series and annotations bound to it.
		/// </summary>
		 private void FreeSeriesDrawDataOfAxis(Axes.Axis3DBase axis)
		{
			// Only series returned by Get3DSeriesOfAxis are visited; null entries are skipped.
			foreach (Series3D.SeriesBase3D serie3D in Get3DSeriesOfAxis(axis))
			{
				if (serie3D != null)
				{
					// Axes are assigned before the binding test because a series with any
					// unassigned axis would otherwise never match the changed axis and would keep
					// stale draw data.
					if (serie3D.m_axisX3D == null || serie3D.m_axisY3D == null || serie3D.m_axisZ3D == null)
						serie3D.AssignAxes(this);

					if (serie3D.m_axisX3D == axis || serie3D.m_axisY3D == axis || serie3D.m_axisZ3D == axis)
						serie3D.FreeDrawData();

                    // Surface series get this extra notification for any Y-dimension axis change,
                    // whether or not the binding test above matched.
                    if(serie3D is Series3D.SurfaceSeries3DBase && axis.m_dimension == AxisDimension3D.Y)
                    {
                        ((Series3D.SurfaceSeries3DBase)serie3D).OnYAxisChanged();
                    }
				}
			}

			// Annotations are not pre-filtered by axis, so the binding test inside the loop is
			// what limits freeing to annotations that use this axis.
			foreach (Arction.Wpf.ChartingMVVM.Annotations.Annotation3D annotation in m_listAnnotations)
			{
				if (annotation != null)
				{
					if (annotation.m_axisX3D == null || annotation.m_axisY3D == null || annotation.m_axisZ3D == null)
						annotation.AssignAxes(this);

					if (annotation.m_axisX3D == axis || annotation.m_axisY3D == axis || annotation.m_axisZ3D == axis)
						annotation.FreeDrawData(Parameters.References.Index3DCoordSys);
				}
			}
		}

		/// <summary>
		/// free the grid data (walls etc.)
		/// </summary>
		 private void FreeGridWallsData(Axes.Axis3DBase axis)
		{
			// Each grid wall of the axis drops its own data.
			foreach (WallBase wallBase in axis.GetGridWalls())
				wallBase.FreeData(); 
		}

		#endregion

		#region internal

		#region internal conversion

		/// <summary>
		/// Resolves missing axes through UpdateAxes, then maps the three values with the series'
		/// own axes through Point3DToCoordW.
		/// </summary>
		internal SharpDX.Vector3 SeriesValueToWorldCoord(double x, double y, double z, Series3D.SeriesBase3D series3D)
		{
			if (series3D.m_axisX3D == null || series3D.m_axisY3D == null || series3D.m_axisZ3D == null)
				series3D.UpdateAxes();

			// If UpdateAxes still leaves an axis unresolved, the world origin is returned instead
			// of a mapped point.
			if (series3D.m_axisX3D == null || series3D.m_axisY3D == null || series3D.m_axisZ3D == null)
				return new SharpDX.Vector3(0, 0, 0);

			return Point3DToCoordW (x, y, z, series3D.m_axisX3D, series3D.m_axisY3D, series3D.m_axisZ3D);
		}

		/// <summary>
		/// Transform 3d local coordinates to 3d world coordinates.
		/// </summary>
		public PointDouble3D ConvertSeriesValueTo3DWorldCoord(Series3D.SeriesBase3D series, double x, double y, double z)
		{
			// Axis.Value returns float, so the doubles in the result carry only float precision.
			if (series.m_axisX3D == null || series.m_axisY3D == null || series.m_axisZ3D == null)
				series.UpdateAxes();

			return new PointDouble3D(
				(double)series.m_axisX3D.Value(x, m_dimensions.m_dWidth),
				(double)series.m_axisY3D.Value(y, m_dimensions.m_dHeight),
				(double)series.m_axisZ3D.Value(z, m_dimensions.m_dDepth)
				);
		}

		internal PointDouble3D PolygonPointToWorldCoord(Polygon3D p3, PointDouble3D coords)
		{
			// Polygons do not resolve their axes here; a polygon with any missing axis yields
			// PointDouble3D.Empty.
			if(p3.m_axisX3D == null || p3.m_axisY3D == null || p3.m_axisZ3D == null)
				return  PointDouble3D.Empty;

			return new PointDouble3D(
				(double)p3.m_axisX3D.Value(coords.X, m_dimensions.m_dWidth),
				(double)p3.m_axisY3D.Value(coords.Y, m_dimensions.m_dHeight),
				(double)p3.m_axisZ3D.Value(coords.Z, m_dimensions.m_dDepth)
				);
		}

		/// <summary>
		/// Same per-axis mapping as above, but with axes chosen by the caller and no null checks,
		/// so all three axes must be non-null.
		/// </summary>
		internal SharpDX.Vector3 AxisValuesToWorldCoord(Axes.AxisX3D axisX3D, Axes.AxisY3D axisY3D, Axes.AxisZ3D axisZ3D, double x, double y, double z)
		{
			return new SharpDX.Vector3 (axisX3D.Value(x, m_dimensions.m_dWidth), axisY3D.Value(y, m_dimensions.m_dHeight), axisZ3D.Value(z, m_dimensions.m_dDepth));
		}

		internal SharpDX.Vector3 AxisPointToWorldCoord(Axes.AxisX3D axisX3D, Axes.AxisY3D axisY3D, Axes.AxisZ3D axisZ3D, PointDouble3D coordXYZ)
		{
			return new SharpDX.Vector3 (axisX3D.Value(coordXYZ.X, m_dimensions.m_dWidth), axisY3D.Value(coordXYZ.Y, m_dimensions.m_dHeight), axisZ3D.Value(coordXYZ.Z, m_dimensions.m_dDepth));
		}

        /// <summary>
        /// Transform Series point coordiantes to 3D coordinates (common function).
        /// </summary> 
        public CoordXYZ[] ConvertSeriesPointsTo3DWorldCoords(Series3D.SeriesBase3D series , SeriesPointCompact3D[] points)
        {
            // Each public overload only fixes the point type and delegates to the generic
            // converter below.
            return  SeriesPointsToWorldCoords<SeriesPointCompact3D>(series, points);
        }

		/// <summary>
		/// Transform Series point coordiantes to 3D coordinates (common function).
		/// </summary> 
		public CoordXYZ[]  ConvertSeriesPointsTo3DWorldCoords (Series3D.SeriesBase3D series , SeriesPointCompactColored3D[] points)
		{
			return SeriesPointsToWorldCoords<SeriesPointCompactColored3D>(series, points);
		}


		/// <summary>
		/// Transform Series point coordiantes to 3D coordinates (common function).
		/// </summary> 
		public CoordXYZ[] ConvertSeriesPointsTo3DWorldCoords(Series3D.SeriesBase3D series, SeriesPoint3D[] points)
		{
			return SeriesPointsToWorldCoords<SeriesPoint3D>(series, points);
		}

		/// <summary>
		/// Transform Series point coordiantes to 3D coordinates (common function).
		/// </summary>
		private CoordXYZ[] SeriesPointsToWorldCoords<T>(Series3D.SeriesBase3D series, T[] points)
		{
			// A new worker per call keeps parallel conversions from different calls from sharing
			// state.
			var worker = new SeriesPointsToWorldCoordsWorker<T>();
			var number = points == null ? 0 : points.Length;

			// Null or empty input returns null, not an empty array, so callers must handle null.
			if (number <= 0 || points == null)
				return null;
			
			if (series.m_axisX3D == null || series.m_axisY3D == null || series.m_axisZ3D == null)
				series.UpdateAxes();

			// Output has one world coordinate per input point, written by index inside the
			// parallel loop.
			worker.m_coordsReal = new CoordXYZ[number];
			worker.m_axisX3D = (Axes.AxisX3D)series.m_axisX3D;
			worker.m_axisY3D = (Axes.AxisY3D)series.m_axisY3D;
			worker.m_axisZ3D = (Axes.AxisZ3D)series.m_axisZ3D;

			worker.m_width = m_dimensions.m_dWidth;
			worker.m_height = m_dimensions.m_dHeight;
			worker.m_depth = m_dimensions.m_dDepth;

			// Only minimums are stored on the worker; maximums are needed only to build the
			// multipliers below.
			worker.m_xMin = worker.m_axisX3D.m_dMinimum;
			double xMax = worker.m_axisX3D.m_dMaximum;
			worker.m_yMin = worker.m_axisY3D.m_dMinimum;
			double yMax = worker.m_axisY3D.m_dMaximum;
			worker.m_zMin = worker.m_axisZ3D.m_dMinimum;
			double zMax = worker.m_axisZ3D.m_dMaximum;

			// Multiplier is world units per axis unit, e.g. width 200 over an axis range of 0..50
			// gives 4. A zero-width range leaves it at 0 instead of dividing by zero.
			worker.m_xmult = 0;
			if ((xMax - worker.m_xMin) != 0)
				worker.m_xmult = worker.m_width / (xMax - worker.m_xMin);
			worker.m_ymult = 0;
			if ((yMax - worker.m_yMin) != 0)
				worker.m_ymult = worker.m_height / (yMax - worker.m_yMin);
			worker.m_zmult = 0;
			if ((zMax - worker.m_zMin) != 0)
				worker.m_zmult = worker.m_depth / (zMax - worker.m_zMin);

			// Reversal is passed as flags for the worker to apply, unlike the surface methods
			// below, which fold it into negated multipliers.
			worker.m_xrev = worker.m_axisX3D.m_bReversed;
			worker.m_yrev = worker.m_axisY3D.m_bReversed;
			worker.m_zrev = worker.m_axisZ3D.m_bReversed;

			worker.m_isXLinearScale = worker.m_axisX3D.m_scaleType == ScaleType.Linear;
			worker.m_isYLinearScale = worker.m_axisY3D.m_scaleType == ScaleType.Linear;
			worker.m_isZLinearScale = worker.m_axisZ3D.m_scaleType == ScaleType.Linear;

			worker.m_seriePoints = null;
			worker.m_seriePointsCompact = null;
			worker.m_seriePointsCompactColored = null;
			// Exactly one of the three point arrays is set, matching the runtime type of T; the
			// worker reads whichever field is non-null.
			if (points is SeriesPoint3D[])
				worker.m_seriePoints = points as SeriesPoint3D[];
			else if (points is SeriesPointCompact3D[])
				worker.m_seriePointsCompact = points as SeriesPointCompact3D[];
			else if (points is SeriesPointCompactColored3D[])
				worker.m_seriePointsCompactColored = points as SeriesPointCompactColored3D[];


			// Data breaking is off unless the series is a PointLineSeries3D whose
			// IsDataBreakingActive returns true.
			worker.m_dataBreakingEnabled = false;
			worker.m_dataBreakingLine = false;
			worker.m_dataBreakingValue = 0;
			if (series is Series3D.PointLineSeries3D)
			{
				Series3D.PointLineSeries3D pls3d = series as Series3D.PointLineSeries3D;
				worker.m_dataBreakingEnabled = pls3d.IsDataBreakingActive();
				if (worker.m_dataBreakingEnabled)
				{
					// The break-line flag and break value are read only when breaking is active;
					// otherwise they keep the defaults above.
					worker.m_dataBreakingLine = pls3d.m_dataBreaking.m_enableDataBrekingWith3DLine_underline_colorBreaking;
					worker.m_dataBreakingValue = pls3d.m_dataBreaking.m_dValue;
				}
			}

			// Each index is converted independently, so the loop needs no locking as long as the
			// worker writes only its own array slot.
			Parallel.For(0, number, Arction.Wpf.ChartingMVVM.MathRoutines.m_parallelOptions, worker.Convert);

			return worker.m_coordsReal;
		}
		#endregion

		#region internal convert back.

		/// <summary>
		/// Transform 3d world coordinates to 3d local coordinates.
		/// </summary>
		public PointDouble3D Convert3DWorldCoordToSeriesValue(Series3D.SeriesBase3D series, double x, double y, double z)
		{
			// Value2 is the inverse of Value, turning a world coordinate on each extent back into
			// an axis value.
			if (series.m_axisX3D == null || series.m_axisY3D == null || series.m_axisZ3D == null)
				series.UpdateAxes();

			return new PointDouble3D(
				series.m_axisX3D.Value2(x, m_dimensions.m_dWidth),
				series.m_axisY3D.Value2(y, m_dimensions.m_dHeight),
				series.m_axisZ3D.Value2(z, m_dimensions.m_dDepth)
				);
		}

		internal PointDouble3D WorldCoordToAxisValues(Axes.AxisX3D axisX3D, Axes.AxisY3D axisY3D, Axes.AxisZ3D axisZ3D, SharpDX.Vector3 coordXYZ)
		{
			return new PointDouble3D(
				axisX3D.Value2(coordXYZ.X, m_dimensions.m_dWidth),
				axisY3D.Value2(coordXYZ.Y, m_dimensions.m_dHeight),
				axisZ3D.Value2(coordXYZ.Z, m_dimensions.m_dDepth)
				);
		}

		/// <summary>
		/// Series value ranges to 3D world ranges. For example if series 3D world coordinates are (-20, 10, 10) (20, -10, -10) then series range width is 40, height is 20 and depth is 20.
		/// This funcion is used to calculate such ranges.
		/// </summary>
		public PointDouble3D ConvertSeriesValueRangesTo3DWorldRanges(Series3D.SeriesBase3D series, 
			double xValueRange, double yValueRange, double zValueRange)
		{
			if (series.m_axisX3D == null || series.m_axisY3D == null || series.m_axisZ3D == null)
				series.UpdateAxes();

			// Logarithmic axes are rejected because there the world distance of a range depends on
			// where it sits, not only on its size, and the symmetric points below straddle zero.
			if (series.m_axisX3D.m_scaleType == ScaleType.Logarithmic || series.m_axisY3D.m_scaleType == ScaleType.Logarithmic || series.m_axisZ3D.m_scaleType == ScaleType.Logarithmic)
				throw new Exception("Conversion of series range to world 3D range is not supported in case the 3D axes have logarithmic scale.");

			// The range is centred on zero, so the world extent is the distance between the mapped
			// -range/2 and +range/2 points; a zero range gives zero.
			PointDouble3D point3DLeftDown = ConvertSeriesValueTo3DWorldCoord(series, -xValueRange / 2.0, -yValueRange / 2.0, -zValueRange / 2.0);
			PointDouble3D point3DRightUp = ConvertSeriesValueTo3DWorldCoord(series, xValueRange / 2.0, yValueRange / 2.0, zValueRange / 2.0);

			// Math.Abs keeps each extent non-negative even if an axis mapping decreases.
			return new PointDouble3D(Math.Abs(point3DLeftDown.X - point3DRightUp.X), Math.Abs(point3DLeftDown.Y - point3DRightUp.Y), Math.Abs(point3DLeftDown.Z - point3DRightUp.Z));
		}
		#endregion

		#region internal screen coordinate conversions

		/// <summary>
		/// Transform 3d local coordinates to 2d screen coordinates.
		/// </summary>
		public PointInt ConvertSeriesValueToScreenCoord(Series3D.SeriesBase3D series, double x, double y, double z)
		{
			if (series.m_axisX3D == null || series.m_axisY3D == null || series.m_axisZ3D == null)
				series.UpdateAxes();

			Arction.RenderingDefinitions.RectangleRD rect = m_rectangle3DCoordinate;
			float width = rect.Width;
			float height = rect.Height;

			SharpDX.Vector3 outVec;

			// The view matrix transform with perspective divide yields coordinates where -1..1
			// spans the view rectangle.
			outVec = SharpDX.Vector3.TransformCoordinate(
				new SharpDX.Vector3(series.m_axisX3D.Value(x, m_dimensions.m_dWidth), series.m_axisY3D.Value(y, m_dimensions.m_dHeight), series.m_axisZ3D.Value(z, m_dimensions.m_dDepth)),
					m_camera.m_matView);

			// Screen X is width/2·x + width/2 + left margin; Y is flipped because screen Y grows
			// downward. Example: width 800, margin 10, x 0.5 gives 610; height 600, top margin 20,
			// y 0.5 gives 170.
			return new PointInt(MathRoutines.RoundToInt(width / 2.0f * outVec.X + width / 2.0f + m_iMarginLeft),
				MathRoutines.RoundToInt(height / 2.0f + m_iMarginTop - outVec.Y * height / 2.0f));
		}

		/// <summary>
		/// Transform 3d local coordinates to 2d screen coordinates.
		/// </summary>
		internal PointInt AxisValuesToScreenCoord(Axis3DBinding axisBinding, double x, double y, double z)
		{
			Axes.AxisX3D axisX3D;
			Axes.AxisY3D axisY3D;
			Axes.AxisZ3D axisZ3D;

			// Any binding other than Primary selects the secondary axes.
			if (axisBinding == Axis3DBinding.Primary)
			{
				axisX3D = m_XAxisPrimary3D;
				axisY3D = m_YAxisPrimary3D;
				axisZ3D = m_ZAxisPrimary3D;
			}
			else
			{
				axisX3D = m_XAxisSecondary3D;
				axisY3D = m_YAxisSecondary3D;
				axisZ3D = m_ZAxisSecondary3D;
			}

			Arction.RenderingDefinitions.RectangleRD rect = m_rectangle3DCoordinate;
			float width = rect.Width;
			float height = rect.Height;
			float left = rect.Left;
			float top = rect.Top;

			SharpDX.Vector3 outVec = SharpDX.Vector3.TransformCoordinate(new SharpDX.Vector3(axisX3D.Value(x, m_dimensions.m_dWidth), axisY3D.Value(y, m_dimensions.m_dHeight), axisZ3D.Value(z, m_dimensions.m_dDepth)),
					m_camera.m_matView);

			// Same projection as above, but offset by the rectangle's own Left and Top.
			return new PointInt(MathRoutines.RoundToInt(width / 2.0f * outVec.X + width / 2.0f + left), 
				MathRoutines.RoundToInt(height / 2.0f + top - outVec.Y * height / 2.0f ));
		}

		/// <summary>
		/// Transform 3d local coordinates to 2d screen coordinates.
		/// </summary>
		internal PointInt[] SeriesPointsToScreenCoords<T>(Series3D.SeriesBase3D series, System.Collections.Generic.IList<T> points)
		{
			var worker = new SeriesPointsToScreenCoordsWorker<T>();

			// Null or empty input returns null; Count is read only after this check.
			if (points == null || points.Count < 1)
				return null;

			worker.m_listSeriesPoint3D = null;
			worker.m_listSeriesPointCompactColored = null;
			worker.m_listSeriesPointCompact = null;
			worker.m_listSeriesPointCompactDataBreak = null;

			// Type checks run in this order and stop at the first match, so exactly one list field
			// is set for a supported T.
			if (points is System.Collections.Generic.IList<SeriesPoint3D>)
				worker.m_listSeriesPoint3D = points as System.Collections.Generic.IList<SeriesPoint3D>;
			else if (points is System.Collections.Generic.IList<Series3D.PointLineSeries3D.DataBreakInfo>)
				worker.m_listSeriesPointCompactDataBreak = points as System.Collections.Generic.IList<Series3D.PointLineSeries3D.DataBreakInfo>;
			else if (points is System.Collections.Generic.IList<SeriesPointCompact3D>)
				worker.m_listSeriesPointCompact = points as System.Collections.Generic.IList<SeriesPointCompact3D>;
			else if (points is System.Collections.Generic.IList<SeriesPointCompactColored3D>)
				worker.m_listSeriesPointCompactColored = points as System.Collections.Generic.IList<SeriesPointCompactColored3D>;

			int number = points.Count;
			worker.m_coords2D = new PointInt[number];
			
			// The screen rectangle is captured once, so every point in this call uses the same
			// size and offset.
			Arction.RenderingDefinitions.RectangleRD rect = m_rectangle3DCoordinate;
			worker.m_width = rect.Width;
			worker.m_height = rect.Height;
			worker.m_left = rect.Left;
			worker.m_top = rect.Top;

			if (series.m_axisX3D == null || series.m_axisY3D == null || series.m_axisZ3D == null)
				series.UpdateAxes();

			worker.m_axisX3D = (Axes.AxisX3D)series.m_axisX3D;
			// The Y axis itself is not stored on the worker; only its minimum, multiplier,
			// reversal and scale flag are copied into worker fields.
			Axes.AxisY3D axisY3D = (Axes.AxisY3D)series.m_axisY3D;
			worker.m_axisZ3D = (Axes.AxisZ3D)series.m_axisZ3D;

		
			worker.m_widthReal = m_dimensions.m_dWidth;
			worker.m_heightReal = m_dimensions.m_dHeight;
			worker.m_depthReal = m_dimensions.m_dDepth;

			worker.m_xMin = worker.m_axisX3D.m_dMinimum;
			double xMax = worker.m_axisX3D.m_dMaximum;
			worker.m_yMin = axisY3D.m_dMinimum;
			double yMax = axisY3D.m_dMaximum;
			worker.m_zMin = worker.m_axisZ3D.m_dMinimum;
			double zMax = worker.m_axisZ3D.m_dMaximum;

			// Same guard as the world conversion: a zero-width axis range gives a multiplier of 0.
			worker.m_xmult = 0;
			if ((xMax - worker.m_xMin) != 0)
				worker.m_xmult = worker.m_widthReal / (xMax - worker.m_xMin);
			worker.m_ymult = 0;
			if ((yMax - worker.m_yMin) != 0)
				worker.m_ymult = worker.m_heightReal / (yMax - worker.m_yMin);
			worker.m_zmult = 0;
			if ((zMax - worker.m_zMin) != 0)
				worker.m_zmult = worker.m_depthReal / (zMax - worker.m_zMin);

			worker.m_xrev = worker.m_axisX3D.m_bReversed;
			worker.m_yrev = axisY3D.m_bReversed;
			worker.m_zrev = worker.m_axisZ3D.m_bReversed;

			worker.m_isXLinearScale = worker.m_axisX3D.m_scaleType == ScaleType.Linear;
			worker.m_isYLinearScale = axisY3D.m_scaleType == ScaleType.Linear;
			worker.m_isZLinearScale = worker.m_axisZ3D.m_scaleType == ScaleType.Linear;

			worker.m_dataBreakingEnabled = false;
			worker.m_dataBreakingLine = false;
			worker.m_dataBreakingValue = 0;
			if (series is Series3D.PointLineSeries3D)
			{
				Series3D.PointLineSeries3D pls3d = series as Series3D.PointLineSeries3D;
				worker.m_dataBreakingEnabled = pls3d.IsDataBreakingActive();
				if (worker.m_dataBreakingEnabled)
				{
					worker.m_dataBreakingLine = pls3d.m_dataBreaking.m_enableDataBrekingWith3DLine_underline_colorBreaking;
					worker.m_dataBreakingValue = pls3d.m_dataBreaking.m_dValue;
				}
			}

			// The worker projects every point with the view matrix current at call time.
			worker.m_matView = m_camera.m_matView;

			Parallel.For(0, number, Arction.Wpf.ChartingMVVM.MathRoutines.m_parallelOptions, worker.Convert);

			return worker.m_coords2D;
		}

		

		/// <summary>
		/// Transform 3d local coordinates to 2d screen coordinates.
		/// </summary>
		public PointInt[] ConvertSeriesPointsToScreenCoords(Series3D.SeriesBase3D series, SeriesPointCompact3D[] points)
		{
            return SeriesPointsToScreenCoords<SeriesPointCompact3D>(series, points);
		}

        /// <summary>
        /// Transform 3d local coordinates to 2d screen coordinates.
        /// </summary>
        public PointInt[] ConvertSeriesPointsToScreenCoords(Series3D.SeriesBase3D series, SeriesPointCompactColored3D[] points)
        {
            return SeriesPointsToScreenCoords<SeriesPointCompactColored3D>(series, points);
        }

		/// <summary>
		/// Transform 3d local coordinates to 2d screen coordinates.
		/// </summary>
		public PointInt[] ConvertSeriesPointsToScreenCoords(Series3D.SeriesBase3D series, SeriesPoint3D[] points)
		{
            return SeriesPointsToScreenCoords<SeriesPoint3D>(series, points);
		}

		/// <summary>
		/// Transform 3d local coordinates to 2d screen coordinates.
		/// </summary>
		internal PointInt[] DataBreaksToScreenCoords(Series3D.SeriesBase3D series, System.Collections.Generic.List<Series3D.PointLineSeries3D.DataBreakInfo> points)
		{
            // The List satisfies the IList check for DataBreakInfo, so break points go through the
            // same screen conversion as series points.
            return SeriesPointsToScreenCoords<Series3D.PointLineSeries3D.DataBreakInfo>(series, points);		
		}

        /// <summary>
        /// Transform 3d world screen coordinates to 2d screen coordinates.
        /// </summary>
        public PointInt[] Convert3DWorldCoordsToScreenCoords(CoordXYZ[] coordsW)
        {
            var worker = new WorldCoordsToScreenCoordsWorker();
            
            worker.m_coords3DReal = coordsW;
            // Null input returns null; an empty array gives an empty result because the parallel
            // loop runs zero times.
            if (worker.m_coords3DReal == null)
                return null;

            int number = worker.m_coords3DReal.Length;
            worker.m_coords2D = new PointInt[number];

            Arction.RenderingDefinitions.RectangleRD rect = m_rectangle3DCoordinate;
            worker.m_width = rect.Width;
            worker.m_height = rect.Height;
            worker.m_left = rect.Left;
            worker.m_top = rect.Top;

            worker.m_matView = m_camera.m_matView;

            Parallel.For(0, number, Arction.Wpf.ChartingMVVM.MathRoutines.m_parallelOptions, worker.Convert);

            return worker.m_coords2D;
        }

		/// <summary>
		/// Transform indexed 3d world coordinates to 2d screen coordinates.
		/// </summary>
		internal PointWithIndex[] IndexedWorldCoordsToScreenCoords(Arction.RenderingDefinitions.PointFloat3DWithIndex[] coordsW)
		{
			// Same as the plain version, but the result type keeps each point's index alongside
			// its screen position.
			var worker = new IndexedWorldCoordsToScreenCoordsWorker();

			worker.m_coords3DReal = coordsW;
			if (worker.m_coords3DReal == null)
				return null;

			int number = worker.m_coords3DReal.Length;
			worker.m_coords2D = new PointWithIndex[number];

			Arction.RenderingDefinitions.RectangleRD rect = m_rectangle3DCoordinate;
			worker.m_width = rect.Width;
			worker.m_height = rect.Height;
			worker.m_left = rect.Left;
			worker.m_top = rect.Top;

			worker.m_matView = m_camera.m_matView;

			Parallel.For(0, number, Arction.Wpf.ChartingMVVM.MathRoutines.m_parallelOptions, worker.Convert);

			return worker.m_coords2D;
		}

		/// <summary>
		/// Wait until all given events are signaled
		/// </summary>
		 private void WaitAllEvents(object eventsObject)
		{
			// A non-array argument becomes null through the as cast, and WaitAll then throws
			// ArgumentNullException.
			System.Threading.WaitHandle[] handles = eventsObject as System.Threading.ManualResetEvent[];
			System.Threading.WaitHandle.WaitAll(handles);}

		internal float[,] SurfacePointsToWorldHeights(SurfacePoint[,] points, Series3D.SeriesBase3D series)
		{
			var worker = new SurfaceHeightsWorker();

			worker.m_surfacePoints = points;
			// Nothing is computed while m_matView is null; the method returns null before reading
			// the points.
			if (m_matView == null)
				return null;

			// Here dimension 0 of the grid is columns and dimension 1 is rows.
			worker.m_columns = worker.m_surfacePoints.GetLength(0);
			worker.m_rows = worker.m_surfacePoints.GetLength(1);

			worker.m_axisY3D = series.m_axisY3D;
			worker.m_heightMember = m_dimensions.m_dHeight;

			worker.m_yMin = worker.m_axisY3D.m_dMinimum;
			// Only the Y axis is used: heights map into m_dHeight, and a zero Y range gives a
			// multiplier of 0.
			worker.m_ymult = worker.m_axisY3D.m_dMaximum - worker.m_axisY3D.m_dMinimum != 0 ? m_dimensions.m_dHeight / (worker.m_axisY3D.m_dMaximum - worker.m_axisY3D.m_dMinimum) : 0;
			worker.m_isLinearScale = worker.m_axisY3D.m_scaleType == ScaleType.Linear;

			worker.m_values = new float[worker.m_columns, worker.m_rows];

			// Reversal is folded in by negating both the height and the multiplier.
			if (worker.m_axisY3D.m_bReversed)
			{
				worker.m_heightMember = -worker.m_heightMember;
				worker.m_ymult = -worker.m_ymult;
			}

			// The offset is half of the height after any negation, so it follows the reversed
			// direction.
			worker.m_xyOffset = worker.m_heightMember / 2.0;

			#region parallel execute.
			// The parallel loop runs over the shorter dimension, e.g. 10 columns by 1000 rows
			// gives 10 ConvertColumn calls, each covering a whole column.
			if (worker.m_columns <= worker.m_rows)
				Parallel.For(0, worker.m_columns, MathRoutines.m_parallelOptions, worker.ConvertColumn);
			else
				Parallel.For(0, worker.m_rows, MathRoutines.m_parallelOptions, worker.ConvertRow);
			#endregion

			return worker.m_values;
		}

        /// <summary>
        /// Transform Series 3D matrix into screen 3d coordinate system
        /// </summary>
        internal SharpDX.Vector3[][] SurfacePointsToWorldCoords(SurfacePoint[,] points, Series3D.SeriesBase3D series)
        {
			var worker = new SurfaceWorldCoordsWorker();

            worker.m_surfacePoints = points;
            // As with heights, nothing is computed while m_matView is null.
            if (m_matView == null)
                return null;

            if (series.m_axisX3D == null || series.m_axisY3D == null || series.m_axisZ3D == null)
                series.UpdateAxes();

            worker.m_axisX = series.m_axisX3D;
            worker.m_axisY = series.m_axisY3D;
            worker.m_axisZ = series.m_axisZ3D;

			// All three multipliers default to 0, so a zero-width axis range collapses that
			// coordinate instead of dividing by zero.
			worker.m_xmult = 0;
			worker.m_ymult = 0;
			worker.m_zmult = 0;
            if (worker.m_axisX.m_dMaximum - worker.m_axisX.m_dMinimum != 0)
				worker.m_xmult = m_dimensions.m_dWidth / (worker.m_axisX.m_dMaximum - worker.m_axisX.m_dMinimum);
            if (worker.m_axisY.m_dMaximum - worker.m_axisY.m_dMinimum != 0)
                worker.m_ymult = m_dimensions.m_dHeight / (worker.m_axisY.m_dMaximum - worker.m_axisY.m_dMinimum);
            if (worker.m_axisZ.m_dMaximum - worker.m_axisZ.m_dMinimum != 0)
                worker.m_zmult = m_dimensions.m_dDepth / (worker.m_axisZ.m_dMaximum - worker.m_axisZ.m_dMinimum);

            // Unlike the height method, dimension 0 is treated as rows here and dimension 1 as
            // columns.
            int row = worker.m_surfacePoints.GetLength(0);
            worker.m_columns = worker.m_surfacePoints.GetLength(1);


            bool xReversed = worker.m_axisX.m_bReversed;
            bool yReversed = worker.m_axisY.m_bReversed;
            bool zReversed = worker.m_axisZ.m_bReversed;

            worker.m_isXLinearScale = worker.m_axisX.m_scaleType == ScaleType.Linear;
            worker.m_isYLinearScale = worker.m_axisY.m_scaleType == ScaleType.Linear;
            worker.m_isZLinearScale = worker.m_axisZ.m_scaleType == ScaleType.Linear;

			worker.m_widthMember = m_dimensions.m_dWidth;
			worker.m_heightMember = m_dimensions.m_dHeight;
			worker.m_depthMember = m_dimensions.m_dDepth;

			worker.m_xMin = worker.m_axisX.m_dMinimum;
			worker.m_yMin = worker.m_axisY.m_dMinimum;
			worker.m_zMin = worker.m_axisZ.m_dMinimum;

			// One inner array per row; the worker allocates and fills each row inside the parallel
			// loop.
			worker.m_values = new SharpDX.Vector3[row][];

            // Each reversed axis has both its world extent and its multiplier negated, so the
            // worker needs no separate reversal flags.
            if (xReversed) 
			{
				worker.m_widthMember = -worker.m_widthMember;
			    worker.m_xmult = -worker.m_xmult;
			}

            if (yReversed) 
			{
				worker.m_heightMember = -worker.m_heightMember;
				worker.m_ymult = -worker.m_ymult;
			}

            if (zReversed) 
			{
				worker.m_depthMember = -worker.m_depthMember;
				worker.m_zmult = -worker.m_zmult;
			}

            // The linear path is used only when all three axes are linear; any non-linear axis
            // sends every row through the non-linear path.
            if (worker.m_isXLinearScale && worker.m_isYLinearScale && worker.m_isZLinearScale)
                Parallel.For(0, row, MathRoutines.m_parallelOptions, worker.ConvertRowLinear);
            else
                Parallel.For(0, row, MathRoutines.m_parallelOptions, worker.ConvertRowNonLinear);

            return worker.m_values;
        }

		#endregion
		#endregion

		#region Public

		#region Points and coords

        /// <summary>
        /// Calculate new coordinates when mouse is dragged. Use this function in MouseMove event
        /// <param name="axisBinding">Define axis binding</param>
        /// <param name="startPoint">Point from where move started</param>
        /// <param name="destinationScreenCoordinate">Mouse coordinates, current mouse coordinates</param>
        /// <param name="dimension">Changable dimensions.</param>
        /// <param name="useDIP">true - current DPI awareness will be used. false - dpi awareness will be ignored, system metrics will be used.</param>
        /// </summary>
        public PointDouble3D MovePoint(Axis3DBinding axisBinding, PointDouble3D startPoint, PointFloatXY destinationScreenCoordinate, MovementDimension dimension, bool useDIP=true)
		{
			Axes.AxisX3D axisX3D;
			Axes.AxisY3D axisY3D;
			Axes.AxisZ3D axisZ3D;

			// Any binding other than Primary selects the secondary axes, as in
			// AxisValuesToScreenCoord.
			if (axisBinding == Axis3DBinding.Primary)
			{
				axisX3D = m_XAxisPrimary3D;
				axisY3D = m_YAxisPrimary3D;
				axisZ3D = m_ZAxisPrimary3D;
			}
			else
			{
				axisX3D = m_XAxisSecondary3D;
				axisY3D = m_YAxisSecondary3D;
				axisZ3D = m_ZAxisSecondary3D;
			}

			// Drag reference values are recomputed only when the start point differs from the one
			// stored in xmimq; repeated calls during one drag reuse them.
			if (startPoint.X != xmimq.X || startPoint.Y != xmimq.Y || startPoint.Z != xmimq.Z)
			{
				float xVal = axisX3D.Value(startPoint.X, m_dimensions.m_dWidth);
				float yVal = axisY3D.Value(startPoint.Y, m_dimensions.m_dHeight);
				float zVal = axisZ3D.Value(startPoint.Z, m_dimensions.m_dDepth);
				SharpDX.Vector3 startPointReal = new SharpDX.Vector3(xVal, yVal, zVal);
				// The start point's projected screen pixel is rounded to integers, so the ray in
				// xmimt passes through that pixel rather than exactly through the start point.
				PointInt startPoint2D = AxisValuesToScreenCoord(axisBinding, startPoint.X, startPoint.Y, startPoint.Z);

				xmimt = GetRayFromScreenPoint(new SharpDX.Vector2(startPoint2D.X, startPoint2D.Y));

				// xmimu keeps the eye-to-start distance for the all-axes case below.
				xmimu = SharpDX.Vector3.Distance(startPointReal, m_camera.m_eyeVector);

				SharpDX.Vector3 direction = startPointReal - m_camera.m_eyeVector;

				// xmims is the plane through the start point facing the camera, with the
				// eye-to-point direction as its normal.
				xmims = new SharpDX.Plane(startPointReal, direction);

				// xmimr holds the axis values where the start pixel's ray meets that plane; later
				// deltas are measured from it, so pixel rounding cancels out. If this intersection
				// fails, xmimq is not updated and the next call tries again.
				if (xmims.Intersects(ref xmimt, out xmimv))
				{
					xmimr.X=axisX3D.Value2(xmimv.X, m_dimensions.m_dWidth);
					xmimr.Y = axisY3D.Value2(xmimv.Y, m_dimensions.m_dHeight);
					xmimr.Z = axisZ3D.Value2(xmimv.Z, m_dimensions.m_dDepth);

					xmimq.X = startPoint.X;
					xmimq.Y = startPoint.Y;
					xmimq.Z = startPoint.Z;
				}
			}

			float startScreenCoordX = (float)destinationScreenCoordinate.X;
			float startScreenCoordY = (float)destinationScreenCoordinate.Y;

			// With useDIP the mouse position is converted from device-independent units to pixels
			// before building the ray.
			if (useDIP==true)
			{
				startScreenCoordX = DpiHelper.DipToPx(startScreenCoordX, true);
				startScreenCoordY = DpiHelper.DipToPx(startScreenCoordY, true);
			}

			
			SharpDX.Ray ray = GetRayFromScreenPoint(new SharpDX.Vector2(startScreenCoordX, startScreenCoordY));

			// NaN is only an initial value; every path below overwrites all three coordinates.
			PointDouble3D dest3D = new PointDouble3D(double.NaN, double.NaN, double.NaN);

			// The camera-facing plane is used by default, which covers single-axis movement and
			// movement on all three axes.
			SharpDX.Plane movementPlane = xmims;

			// Moving on two axes uses a plane through xmimv whose normal is the excluded axis,
			// e.g. X and Y move on a plane of constant Z.
			if (dimension.HasFlag(MovementDimension.X) && dimension.HasFlag(MovementDimension.Y) && !dimension.HasFlag(MovementDimension.Z))
				movementPlane = new SharpDX.Plane(xmimv, new SharpDX.Vector3(0, 0, 1));
			else if (dimension.HasFlag(MovementDimension.X) && !dimension.HasFlag(MovementDimension.Y) && dimension.HasFlag(MovementDimension.Z))
				movementPlane = new SharpDX.Plane(xmimv, new SharpDX.Vector3(0, 1, 0));
			else if (!dimension.HasFlag(MovementDimension.X) && dimension.HasFlag(MovementDimension.Y) && dimension.HasFlag(MovementDimension.Z))
				movementPlane = new SharpDX.Plane(xmimv, new SharpDX.Vector3(1, 0, 0));

			if (movementPlane.Intersects(ref ray, out SharpDX.Vector3 spanValue))
			{
				// For all three axes the hit point is pushed along the eye ray until its distance
				// from the eye equals xmimu, which keeps the dragged point at its starting
				// distance from the camera.
				if (dimension.HasFlag(MovementDimension.X) && dimension.HasFlag(MovementDimension.Y) && dimension.HasFlag(MovementDimension.Z))
				{
					float strider = SharpDX.Vector3.Distance(spanValue, m_camera.m_eyeVector);
					SharpDX.Vector3 dir = spanValue - m_camera.m_eyeVector;
					dir.Normalize();
					spanValue += dir * (xmimu - strider);
				}

				// The result starts as the start point, and only the axes enabled in dimension are
				// shifted.
				dest3D.X = startPoint.X;
				dest3D.Y = startPoint.Y;
				dest3D.Z = startPoint.Z;

				// Each shift is the change in axis value from xmimr, e.g. xmimr.X of 5.0 and a hit
				// mapping to 7.5 move X by 2.5.
				if (dimension.HasFlag(MovementDimension.X))
					dest3D.X += axisX3D.Value2(spanValue.X, m_dimensions.m_dWidth) - xmimr.X;

				if (dimension.HasFlag(MovementDimension.Y))
					dest3D.Y += axisY3D.Value2(spanValue.Y, m_dimensions.m_dHeight) - xmimr.Y;

				if (dimension.HasFlag(MovementDimension.Z))
					dest3D.Z += axisZ3D.Value2(spanValue.Z, m_dimensions.m_dDepth) - xmimr.Z;

				// A NaN or infinite result falls back to the unchanged start point.
				if (double.IsNaN(dest3D.X) || double.IsNaN(dest3D.Y) || double.IsNaN(dest3D.Z) || double.IsInfinity(dest3D.X) || double.IsInfinity(dest3D.Y) || double.IsInfinity(dest3D.Z))
				{
					dest3D.X = startPoint.X;
					dest3D.Y = startPoint.Y;
					dest3D.Z = startPoint.Z;
				}
			}
			else
			{
				// If the mouse ray misses the movement plane, the point stays where it started.
				dest3D.X = startPoint.X;
				dest3D.Y = startPoint.Y;
				dest3D.Z = startPoint.Z;
			}

			return dest3D;
		}
		#endregion

		#endregion

		#endregion
	}
}
