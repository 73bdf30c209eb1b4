using System;
using System.ComponentModel;
using Arction.RenderingDefinitions;

namespace Arction.Wpf.ChartingMVVM
{
	/// <summary>
	/// Static tools for 3D handling.
	/// </summary>
	[Description("Static tools for 3D handling.")]
	class MathRoutines3D
	{
		internal const float PI_per_2=( float )(Math.PI/2);

		internal const double PI_per_2_Double=Math.PI/2;

		internal const float SIZE_EPSILON=1e-2f;

		#region Meethods

		/// <summary>
		/// Calculates distance by using vector 'Direction' to point where direct line "hits" the rectangle 'area'.
		/// </summary>
		/// <param name="area"></param>
		/// <param name="dRotationDeg"></param>
		/// <param name="Direction"></param>
		/// <returns></returns>
		internal static float GetDistanceFromDirectionVector(RectangleRD area,double dRotationDeg,SharpDX.Vector2 Direction)
		{
			SharpDX.Vector2 dir=Direction;
			// The direction is rotated into the rectangle's frame.
			if(dRotationDeg!=0)
				dir=SharpDX.Vector2.TransformCoordinate(Direction,(SharpDX.Matrix.RotationZ(( float )(dRotationDeg*Math.PI/180))));

			SharpDX.Vector2 vec1=new SharpDX.Vector2(area.Width,area.Height);
			SharpDX.Vector2 vec2=new SharpDX.Vector2(area.Width,-area.Height);
			// Projecting both diagonals onto the direction and taking the longer gives the extent;
			// a zero direction yields NaN.
			SharpDX.Vector2 vecProj1=SharpDX.Vector2.Dot(vec1,dir)/SharpDX.Vector2.Dot(dir,dir)*dir;
			SharpDX.Vector2 vecProj2=SharpDX.Vector2.Dot(vec2,dir)/SharpDX.Vector2.Dot(dir,dir)*dir;

			float l1=vecProj1.Length();
			float l2=vecProj2.Length();
			if(l1>l2)
				return l1;
			else return l2;
		}
		/// <summary>
		/// Calculates the closest points between two 3D line segments (p1, p2) and (p3, p4), sets them to pa and pb
		/// and returns true if both closest points lie within their segments.
		/// </summary>
		/// <param name="p1"></param>
		/// <param name="p2"></param>
		/// <param name="p3"></param>
		/// <param name="p4"></param>
		/// <param name="pa">Closest point on the first segment.</param>
		/// <param name="pb">Closest point on the second segment.</param>
		public static bool Line_Line_Intersect(SharpDX.Vector3 p1, SharpDX.Vector3 p2, SharpDX.Vector3 p3, SharpDX.Vector3 p4, out SharpDX.Vector3 pa, out SharpDX.Vector3 pb)
		{
			pa=new SharpDX.Vector3();
			pb=new SharpDX.Vector3();

			SharpDX.Vector3 p13=p1 - p3;
			SharpDX.Vector3 p43=p4 - p3;
			float m43=p43.LengthSquared();
			float SmallerValue=float.Epsilon;
			// Degenerate segments of near-zero length have no defined closest point.
			if(m43 < SmallerValue) {
				return false;
			}
			SharpDX.Vector3 p21=p2 - p1;
			if(p21.LengthSquared() < SmallerValue) {
				return false;
			}
		
			// Dot products are taken in double to reduce cancellation in the denominator.
			double d1343=p13.X * ( double )p43.X + p13.Y * ( double )p43.Y + p13.Z * ( double )p43.Z;
			double d4321=p43.X * ( double )p21.X + p43.Y * ( double )p21.Y + p43.Z * ( double )p21.Z;
			double d1321=p13.X * ( double )p21.X + p13.Y * ( double )p21.Y + p13.Z * ( double )p21.Z;
			double d4343=p43.X * ( double )p43.X + p43.Y * ( double )p43.Y + p43.Z * ( double )p43.Z;
			double d2121=p21.X * ( double )p21.X + p21.Y * ( double )p21.Y + p21.Z * ( double )p21.Z;

			double denom=d2121 * d4343 - d4321 * d4321;
			// A near-zero denominator means the lines are parallel.
			if(Math.Abs(denom) < SmallerValue) {
				return false;
			}
			double numer=d1343 * d4321 - d1321 * d4343;

			double mua=numer / denom;
			double mub=(d1343 + d4321 * (mua)) / d4343;

			// Closest points outside either segment report false, though pa and pb stay zero.
			if(mua<0 || 1<mua) {
				return false;
			}
			if(mub<0 || 1<mub) {
				return false;
			}

			pa.X=( float )(p1.X + mua * p21.X);
			pa.Y=( float )(p1.Y + mua * p21.Y);
			pa.Z=( float )(p1.Z + mua * p21.Z);
			pb.X=( float )(p3.X + mub * p43.X);
			pb.Y=( float )(p3.Y + mub * p43.Y);
			pb.Z=( float )(p3.Z + mub * p43.Z);
			return true;
		}
		/// <summary>
		/// Returns angle in radians between two vectors (SharpDX.Vector3).
		/// </summary>
		/// <param name="v1"></param>
		/// <param name="v2"></param>
		/// <returns></returns>
		internal static double GetAngleBetweenVectors(SharpDX.Vector3 v1, SharpDX.Vector3 v2)
		{
			// A cosine pushed slightly beyond +/-1 by rounding is clamped. Zero vectors divide by
			// zero; that NaN is reported as angle 0.
			double a=MathRoutines.AngleBetween(v1, v2);
			if(double.IsNaN(a))return 0;
			return a;
		}
		#endregion
	}
}
