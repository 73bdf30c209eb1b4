using Arction.Wpf.ChartingMVVM;
using System;

namespace Arction.Wpf.ChartingMVVM.CoordinateConverters
{
    public static class CylindricalCartesian3D
    {
		/// <summary>
		/// Performs coordinate conversion. The Result can be used together with e.g. HeatMapSeries3D.
		/// </summary>
		public static PointDouble3D ToCartesian(this CylindricalPoint cylindricalPoint)
		{
			PointDouble3D retVal = new PointDouble3D();
			// Angle is in degrees; e.g. Angle 90 gives a = π/2, so Distance lands on Z with X
			// about 0.
			double a = Math.PI * cylindricalPoint.Angle / 180.0;
			retVal.X = cylindricalPoint.Distance * Math.Cos(a);
			retVal.Z = cylindricalPoint.Distance * Math.Sin(a);
			// Y is the cylinder axis and is copied unchanged; the polar plane is X–Z.
			retVal.Y = cylindricalPoint.Y;
			return retVal;
		}
		/// <summary>
		/// Performs coordinate conversion. The Result can be used together with e.g. SurfaceGridSeries3D.
		/// </summary>
		public static SurfacePoint[,] ToCartesian(this CylindricalPoint[,] cylindricalPoints)
		{
			// An empty array in either dimension returns an empty result of the same shape.
			int nRows = cylindricalPoints.GetLength(0);
			int nColumns = cylindricalPoints.GetLength(1);
			SurfacePoint[,] retVal = new SurfacePoint[nRows, nColumns];

			for (int row = 0; row < nRows; row++)
			{
				for (int column = 0; column < nColumns; column++)
				{
					SurfacePoint xyz = new SurfacePoint();

					PointDouble3D pXYZ = ToCartesian(cylindricalPoints[row, column]);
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
		public static SeriesPoint3D[] ToCartesian(this CylindricalPoint[] cylindricalPoints)
		{
			// A null array throws on Length; an empty one returns an empty array.
			int length = cylindricalPoints.Length;
			SeriesPoint3D[] retVal = new SeriesPoint3D[length];
			for (int i = 0; i < length; i++)
			{
				SeriesPoint3D xyz = new SeriesPoint3D();
				PointDouble3D pXYZ = ToCartesian(cylindricalPoints[i]);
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
		public static CylindricalPoint ToCylindrical(this PointDouble3D xyz)
		{
			CylindricalPoint result = new CylindricalPoint();
			result.Distance = Math.Sqrt(xyz.X * xyz.X + xyz.Z * xyz.Z);
			// Atan alone only covers -90..90 degrees, so the branches below restore the quadrant
			// from the sign of X. When X and Z are both 0, 0/0 is NaN and the angle is set to 0.
			double angleRad = Math.Atan(xyz.Z / xyz.X);
			if (double.IsNaN(angleRad))
			{
				angleRad = 0;
			}
			else if (angleRad == 0 && xyz.X < 0)
			{
				// Z of 0 with negative X gives Atan of -0 or 0, which would read as 0 degrees;
				// this places it at 180.
				angleRad = Math.PI;
			}
			else if (xyz.X < 0)
			{
				angleRad += Math.PI;
			}
			// Fourth-quadrant points (X>0, Z<0) come out negative; e.g. -45 degrees becomes 315.
			if (angleRad < 0)
			{
				angleRad += 2.0 * Math.PI;
			}
			// Result lies in [0, 360) degrees; e.g. X=-1, Z=-1 gives 45 + 180 = 225.
			result.Angle = (180.0 * angleRad / Math.PI) % 360;
			result.Y = xyz.Y;
			return result;
		}


    }
	}
