using Arction.Wpf.ChartingMVVM;
using System;

namespace Arction.Wpf.ChartingMVVM.CoordinateConverters
{
    public static class SphericalCartesian3D
    {
		/// <summary>
		/// Performs coordinate conversion. The Result can be used together with e.g. HeatMapSeries3D.
		/// </summary>
		public static PointDouble3D ToCartesian(this SphericalPoint sphericalPoint)
		{
			PointDouble3D retVal = new PointDouble3D();
			double headingAngleRad = Math.PI * sphericalPoint.HeadingAngle / 180.0;
			// ElevationAngle is measured up from the X–Z plane, so this turns it into the angle
			// from the +Y axis; elevation 90 gives 0, putting the point on +Y.
			double elevationAngleRad = Math.PI / 2 - sphericalPoint.ElevationAngle * Math.PI / 180;
			double sinElevation = Math.Sin(elevationAngleRad);
			// Heading uses the same X–Z convention as the cylindrical converter: heading 0 points
			// along +X, 90 along +Z.
			retVal.X = sphericalPoint.Distance * sinElevation * Math.Cos(headingAngleRad);
			retVal.Z = sphericalPoint.Distance * sinElevation * Math.Sin(headingAngleRad);
			retVal.Y = sphericalPoint.Distance * Math.Cos(elevationAngleRad);
			return retVal;
		}
		/// <summary>
		/// Performs coordinate conversion. The Result can be used together with e.g. SurfaceGridSeries3D.
		/// </summary>
		public static SurfacePoint[,] ToCartesian(this SphericalPoint[,] sphericalPoints)
		{
			// An empty array in either dimension gives an empty result of the same shape.
			int nRows = sphericalPoints.GetLength(0);
			int nColumns = sphericalPoints.GetLength(1);
			SurfacePoint[,] retVal = new SurfacePoint[nRows, nColumns];

			for (int row = 0; row < nRows; row++)
			{
				for (int column = 0; column < nColumns; column++)
				{
					SurfacePoint xyz = new SurfacePoint();

					PointDouble3D pXYZ = ToCartesian(sphericalPoints[row, column]);
					xyz.X = pXYZ.X;
					xyz.Y = pXYZ.Y;
					xyz.Z = pXYZ.Z;

					//Copy result to output array.
					retVal[row, column] = xyz;
				}
			}
			return retVal;
		}
		/// <summary>
		/// Performs coordinate conversion. The Result can be used together with e.g. PointLineSeries3D.
		/// </summary>
		public static SeriesPoint3D[] ToCartesian(this SphericalPoint[] sphericalPoints)
		{
			// A null array throws on Length; an empty one returns an empty array.
			int length = sphericalPoints.Length;
			SeriesPoint3D[] retVal = new SeriesPoint3D[length];
			for (int i = 0; i < length; i++)
			{
				SeriesPoint3D xyz = new SeriesPoint3D();
				PointDouble3D pXYZ = ToCartesian(sphericalPoints[i]);
				xyz.X = pXYZ.X;
				xyz.Y = pXYZ.Y;
				xyz.Z = pXYZ.Z;

				retVal[i] = xyz;
			}
			return retVal;
		}

		/// <summary>
		/// Performs coordinate conversion. The Result can be used together with e.g. PolarSeries.
		/// </summary>
		public static SphericalPoint ToSpherical(this PointDouble3D xyz)
		{
			SphericalPoint result = new SphericalPoint();

			//distance = sqrt(x^2 + y^2 + z^2)
			result.Distance = Math.Sqrt(xyz.X * xyz.X + xyz.Y * xyz.Y + xyz.Z * xyz.Z);

			//calculate and convert elevation angle to degrees
			double temp = Math.Acos(xyz.Y / result.Distance); //difference from azimuth angle
			// Converts the angle from +Y back to elevation above the X–Z plane; e.g. Y = Distance
			// gives Acos(1) = 0 and elevation 90. At the origin Distance is 0, so 0/0 makes the
			// elevation NaN.
			double elevationAngleRad = Math.PI / 2 - temp; //elevation angle (radians)
			result.ElevationAngle = 180.0 * elevationAngleRad / Math.PI;

			//calculate and convert heading angle to degrees
			double headingAngleRad = Math.Atan(xyz.Z / xyz.X);
			// NaN comes only from X and Z both 0, a point on the Y axis; its heading is set to 0.
			if (Double.IsNaN(headingAngleRad))
			{
				headingAngleRad = 0;
			}
			else if (headingAngleRad == 0 && xyz.X < 0)
			{
				// Z of 0 with negative X lies on the negative X axis, which is 180 degrees rather
				// than 0.
				headingAngleRad = Math.PI;
			}
			else if (xyz.X < 0)
			{
				headingAngleRad += Math.PI;
			}
			if (headingAngleRad < 0)
			{
				headingAngleRad += 2.0 * Math.PI;
			}
			// Heading lies in [0, 360) degrees, matching the range ToCylindrical produces.
			result.HeadingAngle = (180.0 * headingAngleRad / Math.PI) % 360;
			return result;
		}


    }
}
