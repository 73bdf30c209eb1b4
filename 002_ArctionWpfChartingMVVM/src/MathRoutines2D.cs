using System;
using System.ComponentModel;
using SharpDX;
using Arction.RenderingDefinitions;

namespace Arction.Wpf.ChartingMVVM
{
	/// <summary>
	/// Static tools for 2D handling.
	/// </summary>
	[Description("Static tools for 2D handling.")]
	class MathRoutines2D
	{
		internal const float PI_per_2=( float )(Math.PI/2);

		internal const double PI_per_2_Double=Math.PI/2;

		#region Methods

		/// <summary>
		/// Calculates the rotated origin of a rectangle aligned around a rotation center,
		/// and returns the alignment fractions used.
		/// </summary>
		internal static void CalculateOriginForRotatedRectangle(
			Arction.RenderingDefinitions.SizeFloat szObjectSize,
			Arction.RenderingDefinitions.PointFloat pnRotateCenter,
			Arction.RenderingDefinitions.PointFloat pnAlignment,
			AlignmentHorizontal enumAlignH,
			AlignmentVertical enumAlignV,
			double dAngleDegrees,
			int iMarginPixels,
			out Arction.RenderingDefinitions.PointFloat pnOutRotatedOrigin,
			out Arction.RenderingDefinitions.PointFloat pnOutAlign)
		{
			//Width & height.
			float w=szObjectSize.Width;
			float h=szObjectSize.Height;
	
			//Angle in radians.
			float a=-( float )(( double )0.01745329251994329444444444444444*dAngleDegrees);

			//User given point.
			Vector2 vecRef=new Vector2(pnRotateCenter.X, pnRotateCenter.Y);

			//2D vector for horizontal alignment.
			Vector2 vecV=new Vector2(0,0);

			//Horizontal alignment.
			if(enumAlignH==AlignmentHorizontal.Left)
			{
				pnOutAlign.X=0;
				// Left alignment shifts the origin by the alignment fraction of the width, then
				// inward by the margin.
				vecV.X=-pnAlignment.X*w+iMarginPixels;
			}
			else if(enumAlignH==AlignmentHorizontal.Center)
			{
				pnOutAlign.X=0.5f;
				// Center alignment ignores the margin; with pnAlignment.X 0.5 the offset is zero.
				vecV.X=-pnAlignment.X*w+w/2;
			}
			else
			{
				pnOutAlign.X=1;
				// Right alignment, e.g. width 100, pnAlignment.X 0.25, margin 4, gives 0.75*100-4
				// = 71.
				vecV.X=((1-pnAlignment.X)*w - iMarginPixels);
			}

			//Vertical alignment Y.
			if(enumAlignV==AlignmentVertical.Top)
			{
				pnOutAlign.Y=0;
				vecV.Y=-pnAlignment.Y*h+iMarginPixels;
			}
			else if(enumAlignV==AlignmentVertical.Center)
			{
				pnOutAlign.Y=0.5f;
				vecV.Y=-pnAlignment.Y*h+h/2;
			}
			else
			{
				pnOutAlign.Y=1;
				vecV.Y=((1-pnAlignment.Y) * h - iMarginPixels);
			}

			//Calculate where the origin point is.
			Matrix mxRotate=Matrix.RotationZ(a)*Matrix.Translation(vecRef.X,vecRef.Y,0);

			//Convert.
			vecV=Vector2.TransformCoordinate(vecV,mxRotate);
			// Rounded to whole pixels by adding 0.5 and truncating, e.g. 3.6 becomes 4.
			pnOutRotatedOrigin=new Arction.RenderingDefinitions.PointFloat((int)(vecV.X+0.5f),(int)(vecV.Y+0.5f));
		}

		/// <summary>
		/// Returns project value 0..1 f.x. for 'vecPointOfInterest'.
		/// </summary>
		internal static float CalculateProjectionForLine(Vector2 vecPointOfInterest, Vector2 vecLineToPoint)
		{
			// Returns the projection as a fraction of the line vector; a zero-length line divides
			// by zero.
			return Vector2.Dot(vecPointOfInterest,vecLineToPoint)/Vector2.Dot(vecLineToPoint,vecLineToPoint);
		}
		/// <summary>
		/// Converts array of 'SharpDX.Vector2' to array of 'PointFloat'.
		/// </summary>
		internal static Arction.RenderingDefinitions.PointFloat[] GetPointFloatArray(Vector2[] vecDataPoints)
		{
			if(vecDataPoints==null)return null;
			int i=vecDataPoints.Length;
			Arction.RenderingDefinitions.PointFloat[] pn=new Arction.RenderingDefinitions.PointFloat[i];
			for(int x=0;x<i;x++)
			{
				pn[x].X=vecDataPoints[x].X;
				pn[x].Y=vecDataPoints[x].Y;
			}
			return pn;
		}
		/// <summary>
		/// Returns true if 'pnTest' is inside triangle 'pnA', 'pnB', 'pnC' in the XY plane.
		/// </summary>
		internal static bool Triangle_PointInside(Vector3 pnA, Vector3 pnB, Vector3 pnC,Vector3 pnTest)
		{
			float x=pnTest.X;
			float y=pnTest.Y;
			// Each f is the cross product sign of the point against one edge; the point is inside
			// only when all three share a sign.
			float f1=(x-pnA.X)*(pnB.Y-pnA.Y) - (y-pnA.Y)*(pnB.X-pnA.X);
			float f2=(x-pnB.X)*(pnC.Y-pnB.Y) - (y-pnB.Y)*(pnC.X-pnB.X);
			float f3=(x-pnC.X)*(pnA.Y-pnC.Y) - (y-pnC.Y)*(pnA.X-pnC.X);
			// Strict comparison means points exactly on an edge or vertex count as outside.
			return f1*f2>0 && f1*f3>0;
		}
		/// <summary>
		/// Returns true if 'pnTest' is inside triangle 'pnA', 'pnB', 'pnC' in the XY plane.
		/// If 'fOutsideBorderPixels' is non-zero then triangle points are wided by 'fOutsideBorderPixels' pixels in world scale.
		/// </summary>
		internal static bool Triangle_PointInside(Vector3 pnA, Vector3 pnB, Vector3 pnC, Vector3 pnTest, float fOutsideBorderPixels)
		{
			if(fOutsideBorderPixels!=0)
			{
				//Center of triangle.
				Vector3 pnCenter;
				// Each corner is pushed away from the centroid per axis, growing the triangle by
				// about fOutsideBorderPixels.
				pnCenter.X=(pnA.X+pnB.X+pnC.X)/3;
				pnCenter.Y=(pnA.Y+pnB.Y+pnC.Y)/3;
				pnCenter.Z=(pnA.Z+pnB.Z+pnC.Z)/3;

				//Make triangle a bit wider.
				if(pnA.X<pnCenter.X)pnA.X-=fOutsideBorderPixels;else pnA.X+=fOutsideBorderPixels;
				if(pnA.Y<pnCenter.Y)pnA.Y-=fOutsideBorderPixels;else pnA.Y+=fOutsideBorderPixels;
				if(pnA.Z<pnCenter.Z)pnA.Z-=fOutsideBorderPixels;else pnA.Z+=fOutsideBorderPixels;

				if(pnB.X<pnCenter.X)pnB.X-=fOutsideBorderPixels;else pnB.X+=fOutsideBorderPixels;
				if(pnB.Y<pnCenter.Y)pnB.Y-=fOutsideBorderPixels;else pnB.Y+=fOutsideBorderPixels;
				if(pnB.Z<pnCenter.Z)pnB.Z-=fOutsideBorderPixels;else pnB.Z+=fOutsideBorderPixels;

				if(pnC.X<pnCenter.X)pnC.X-=fOutsideBorderPixels;else pnC.X+=fOutsideBorderPixels;
				if(pnC.Y<pnCenter.Y)pnC.Y-=fOutsideBorderPixels;else pnC.Y+=fOutsideBorderPixels;
				if(pnC.Z<pnCenter.Z)pnC.Z-=fOutsideBorderPixels;else pnC.Z+=fOutsideBorderPixels;
			}

			return Triangle_PointInside(pnA,pnB,pnC,pnTest);
		}
		/// <summary>
		/// Returns index of area in chart with x and y value.
		/// If is doesn't exists returned value is -1.
		/// </summary>
		internal static int Shapes_FindAreaFromPoint(CategoryArea[] areas,Vector3 pnPoint)
		{
			if(areas==null)return -1;
			float x=pnPoint.X;
			float y=pnPoint.Y;
			// A NaN X coordinate never matches any area.
			if(float.IsNaN(x))return-1;
			int l=areas.Length;
			for(int i=0;i<l;i++)
			{
				// The first matching area wins, so overlapping areas resolve to the lowest index.
				if(areas[i].Inside(x,y))return i;
			}
			return -1;
		}
		/// <summary> 
		/// Returns true if point is inside field 
		/// </summary> 
		internal static bool Point_In_Field(PointFloat pn, PointFloat pnRad,PointFloat pnCenter, SizeFloat szSize, double dRotationDeg)
		{
			// pnCenter holds fractions of the size, so the rectangle corners are placed relative
			// to the pivot point pnRad.
			float fHalfWidth = -szSize.Width * pnCenter.X;
			float fRight = fHalfWidth + szSize.Width;
			float fHalfHeight = -szSize.Height * pnCenter.Y;
			float fBottom = fHalfHeight + szSize.Height;

			Vector3 vecV1;
			vecV1.X = fHalfWidth;
			vecV1.Y = fHalfHeight;
			vecV1.Z = 0;

			Vector3 vecV2;
			vecV2.X = fRight;
			vecV2.Y = fHalfHeight;
			vecV2.Z = 0;

			Vector3 vecV3;
			vecV3.X = fHalfWidth;
			vecV3.Y = fBottom;
			vecV3.Z = 0;

			Vector3 vecV4;
			vecV4.X = fRight;
			vecV4.Y = fBottom;
			vecV4.Z = 0;

			//Get transformation matrix.
			Matrix mxTransform;
			// Zero rotation skips building the rotation matrix.
			if(dRotationDeg == 0)
				mxTransform = Matrix.Translation(pnRad.X, pnRad.Y, 0);
			else
				mxTransform = Matrix.RotationZ(( float )MathRoutines.DegreesAsRadians(dRotationDeg)) * Matrix.Translation(pnRad.X, pnRad.Y, 0);

			//Transform points.
			Vector3.TransformCoordinate(ref vecV1, ref mxTransform, out vecV1);
			Vector3.TransformCoordinate(ref vecV2, ref mxTransform, out vecV2);
			Vector3.TransformCoordinate(ref vecV3, ref mxTransform, out vecV3);
			Vector3.TransformCoordinate(ref vecV4, ref mxTransform, out vecV4);

			//Create triangles.
			CategoryArea[] mxTri;
			// The rectangle is split into two triangles along the diagonal from corner 2 to corner
			// 3.
			mxTri=new CategoryArea[2];
			mxTri[0].X1=vecV1.X;
			mxTri[0].Y1=vecV1.Y;
			mxTri[0].X2=vecV2.X;
			mxTri[0].Y2=vecV2.Y;
			mxTri[0].X3=vecV3.X;
			mxTri[0].Y3=vecV3.Y;

			mxTri[1].X1=vecV3.X;
			mxTri[1].Y1=vecV3.Y;
			mxTri[1].X2=vecV2.X;
			mxTri[1].Y2=vecV2.Y;
			mxTri[1].X3=vecV4.X;
			mxTri[1].Y3=vecV4.Y;

			//Check if the point is inside the triangle.
			return Shapes_FindAreaFromPoint(mxTri, new Vector3(pn.X, pn.Y,0)) >= 0;
		}
		/// <summary>
		/// Returns version of crosses converted to lines.
		/// </summary>
		internal static Arction.RenderingDefinitions.PointFloat[] Line_CrossesToLines(Arction.RenderingDefinitions.PointFloat[] pnCrosses)
		{
			if(pnCrosses==null)return null;
			int l=pnCrosses.Length;
			if(l==0)return new Arction.RenderingDefinitions.PointFloat[0];
			else if(l==1)return new Arction.RenderingDefinitions.PointFloat[]{pnCrosses[0]};

			int i=l-1;
			// Each consecutive pair becomes a segment, e.g. points A,B,C become A,B,B,C.
			Arction.RenderingDefinitions.PointFloat[] pn=new Arction.RenderingDefinitions.PointFloat[i*2];
			for(int x=0;x<i;x++)
			{
				pn[x*2]=pnCrosses[x];
				pn[x*2+1]=pnCrosses[x+1];
			}
			return pn;
		}
		/// <summary>
		/// Converts array of points to array of 'PointDouble2D'.
		/// </summary>
		internal static PointDouble2D[] Line_CrossesToLines(PointDouble[] pnCrosses)
		{
			// This overload only converts point types and does not pair points into segments.
			if(pnCrosses==null)return null;
			int l=pnCrosses.Length;
			PointDouble2D[] pn=new PointDouble2D[l];
			for(int i=0;i<l;i++)
			{
				pn[i]=new PointDouble2D(pnCrosses[i].X,pnCrosses[i].Y);
			}
			return pn;
		}
		/// <summary>
		/// Returns version of crosses converted to lines.
		/// </summary>
		internal static int[] Line_CrossesToLines(int[] iCrosses)
		{
			if(iCrosses==null)return null;
			int l=iCrosses.Length;
			if(l==0)return new int[0];
			else if(l==1)return new int[]{iCrosses[0]};

			int i=l-1;
			int[] pn=new int[i*2];
			for(int x=0;x<i;x++)
			{
				pn[x*2]=iCrosses[x];
				pn[x*2+1]=iCrosses[x+1];
			}
			return pn;
		}
		#endregion
	}
}
