/*
 * Vector helpers for 3D handling built on SharpDX types, all static and independent of each other.
 * One measures how far a rectangle reaches along a rotated direction, one finds the closest points
 * between two segments, and one returns the angle between two vectors.
 */
using Arction.RenderingDefinitions;
using SharpDX;
using System;
using System.ComponentModel;

/// <summary>
/// Static tools for 3D handling.
/// </summary>
[Description("Static tools for 3D handling.")]
internal class CommonProcedures3D
{
	internal const float HalfPiF = (float)System.Math.PI / 2;
	internal const double HalfPi = System.Math.PI / 2.0;
	internal const float Tolerance = 0.01f;

	/// <summary>
	/// Rotates direction by angle degrees, projects both diagonals (Width,Height) and
	/// (Width,-Height) onto it, and returns the longer projection, which is the rectangle's extent
	/// along that direction. The rectangle's position is not used. Example: a 4x2 rectangle with
	/// direction (0,1) at angle 0 gives 2. A zero direction divides by zero and yields NaN.
	/// </summary>
	internal static float GetProjectedLength(RectangleRD rect, double angle, Vector2 direction)
	{
		Vector2 vector = direction;
		if (angle != 0.0)
		{
			vector = Vector2.TransformCoordinate(direction, SharpDX.Matrix.RotationZ((float)(angle * System.Math.PI / 180.0)));
		}
		Vector2 diagonal1 = new Vector2((float)rect.Width, (float)rect.Height);
		Vector2 diagonal2 = new Vector2((float)rect.Width, (float)(0f - (float)rect.Height));
		Vector2 projection1 = Vector2.Dot(diagonal1, vector) / Vector2.Dot(vector, vector) * vector;
		Vector2 projection2 = Vector2.Dot(diagonal2, vector) / Vector2.Dot(vector, vector) * vector;
		float length1 = projection1.Length();
		float length2 = projection2.Length();
		if (!(length1 > length2))
		{
			return length2;
		}
		return length1;
	}
	/// <summary>
	/// Solves for parameters t1 and t2 on the infinite lines through both segments, in double
	/// precision. It returns false, with both outputs left at zero, when either segment's squared
	/// length is below float.Epsilon, when the lines are parallel, or when either parameter falls
	/// outside 0..1; results are not clamped to endpoints. Example: (0,0,0)-(2,0,0) against
	/// (1,-1,1)-(1,1,1) gives t1 = t2 = 0.5, closest1 (1,0,0) and closest2 (1,0,1).
	/// </summary>
	public static bool ClosestPointsOfSegments(Vector3 start1, Vector3 end1, Vector3 start2, Vector3 end2, out Vector3 closest1, out Vector3 closest2)
	{
		closest1 = Vector3.Zero;
		closest2 = Vector3.Zero;
		Vector3 p1 = start1;
		Vector3 p2 = end1;
		Vector3 q1 = start2;
		Vector3 q2 = end2;
		Vector3 offset = p1 - q1;
		Vector3 direction2 = q2 - q1;
		float direction2LengthSq = direction2.LengthSquared();
		float epsilon = float.Epsilon;
		if (direction2LengthSq < epsilon)
		{
			return false;
		}
		Vector3 direction1 = p2 - p1;
		if (direction1.LengthSquared() < epsilon)
		{
			return false;
		}
		double dotOffsetDir2 = (double)offset.X * (double)direction2.X + (double)offset.Y * (double)direction2.Y + (double)offset.Z * (double)direction2.Z;
		double dotDir2Dir1 = (double)direction2.X * (double)direction1.X + (double)direction2.Y * (double)direction1.Y + (double)direction2.Z * (double)direction1.Z;
		double dotOffsetDir1 = (double)offset.X * (double)direction1.X + (double)offset.Y * (double)direction1.Y + (double)offset.Z * (double)direction1.Z;
		double dotDir2Dir2 = (double)direction2.X * (double)direction2.X + (double)direction2.Y * (double)direction2.Y + (double)direction2.Z * (double)direction2.Z;
		double denominator = ((double)direction1.X * (double)direction1.X + (double)direction1.Y * (double)direction1.Y + (double)direction1.Z * (double)direction1.Z) * dotDir2Dir2 - dotDir2Dir1 * dotDir2Dir1;
		if (System.Math.Abs(denominator) < (double)epsilon)
		{
			return false;
		}
		double t1 = (dotOffsetDir2 * dotDir2Dir1 - dotOffsetDir1 * dotDir2Dir2) / denominator;
		double t2 = (dotOffsetDir2 + dotDir2Dir1 * t1) / dotDir2Dir2;
		if (t1 < 0.0 || 1.0 < t1 || t2 < 0.0 || 1.0 < t2)
		{
			return false;
		}
		closest1.X = (float)((double)p1.X + t1 * (double)direction1.X);
		closest1.Y = (float)((double)p1.Y + t1 * (double)direction1.Y);
		closest1.Z = (float)((double)p1.Z + t1 * (double)direction1.Z);
		closest2.X = (float)((double)q1.X + t2 * (double)direction2.X);
		closest2.Y = (float)((double)q1.Y + t2 * (double)direction2.Y);
		closest2.Z = (float)((double)q1.Z + t2 * (double)direction2.Z);
		return true;
	}
	internal static double AngleBetween(Vector3 vector1, Vector3 vector2)
	{
		// Returns radians in the range 0 to pi. A zero-length vector gives NaN, which is returned
		// as 0. A rounding result just outside ±1 is clamped, so vectors that are parallel or
		// opposite give 0 or pi.
		double cosine = Vector3.Dot(vector1, vector2) / (vector1.Length() * vector2.Length());
		double angle = System.Math.Acos(System.Math.Max(-1.0, System.Math.Min(1.0, cosine)));
		if (double.IsNaN(angle))
		{
			return 0.0;
		}
		return angle;
	}
}
