/*
 * Holds the per-bar render record for a 3D bar series: the owning series, the item kind, an
 * optional gap index, draw data, a shape transform with its inverse, and local bounds.
 * CalculateDistanceToCamera builds eight corner points from the local bounding box once. On each
 * call it then stores the smallest squared distance from those corners to the given camera
 * position, a value callers can use to order items by depth.
 */
using System.Windows;
using System.ComponentModel;

using Arction.Wpf.ChartingMVVM.TypeConverters;
using Arction.Wpf.ChartingMVVM.Layouts;
using Arction.RenderingEngine;
using SharpDX;
using Arction.Wpf.ChartingMVVM.Series3D;
using Arction.Wpf.ChartingMVVM.Titles;
using System.Windows.Controls;

namespace Arction.Wpf.ChartingMVVM
{
	[Description("3D Bar draw item data.")]
	internal class Bar3DDrawItem
	{
		#region Fields

		internal string m_sID = null;

		internal SeriesTitle3DBar m_title = null;

		internal Arction.RenderingEngine.DrawData m_drawData = null;

		internal SharpDX.Matrix m_shapeTransformMatrix = Matrix.Identity;
		internal SharpDX.Matrix m_shapeInverseTransformMatrix = Matrix.Identity;

		internal BoundingBox m_localXYZBounds;

		/// <summary>
		/// Smallest squared corner-to-camera distance; stays at double.MaxValue until
		/// CalculateDistanceToCamera has run.
		/// </summary>
		internal double m_distanceToCamera = double.MaxValue;

		/// <summary>
		/// Stays -1 unless the constructor that takes an index supplies a value.
		/// </summary>
		internal int m_iBarSeriesRightEdgeChartGapCount = -1;

		internal BarDrawItemType3D m_barDrawItemType = BarDrawItemType3D.Bar;

		internal bool m_bIsBarDataNegative = false;

		internal BarSeries3D m_barSeries = null;

		private Vector3[] m_cornerPoints = new SharpDX.Vector3[8];
		/// <summary>
		/// True means the corner array still has to be filled. The first CalculateDistanceToCamera
		/// call fills it from m_localXYZBounds and clears the flag, so bound changes made after
		/// that call do not reach the corners.
		/// </summary>
		private bool m_cornerPointsComputed = true;

		#endregion

		#region Construction and destruction.

		#region Description("Constructor.")]

		[Description("Constructor.")]
		internal Bar3DDrawItem(BarSeries3D barSeries, BarDrawItemType3D barDrawItemType)
		{
			m_barSeries = barSeries;
			m_barDrawItemType = barDrawItemType;
		}

		#endregion

		#region Description("Constructor.")]

		[Description("Constructor.")]
		internal Bar3DDrawItem(BarSeries3D barSeries, BarDrawItemType3D barDrawItemType, int index)
		{
			m_barSeries = barSeries;
			m_barDrawItemType = barDrawItemType;
			m_iBarSeriesRightEdgeChartGapCount = index;
		}

		#endregion

		#endregion

		#region methods

		#region Description("Calculate distance to camera.")]

		[Description("Calculate distance to camera.")]
		internal void CalculateDistanceToCamera(SharpDX.Vector3 cameraPos)
		{
			// Reset so the minimum search below starts from the largest possible value.
			m_distanceToCamera = double.MaxValue;

			// Cached.
			if (m_cornerPointsComputed)
			{
				// Corners 0 to 3 lie on the minimum-Z face and corners 4 to 7 on the maximum-Z
				// face, each face walked around its four XY corners.
				m_cornerPoints[0] = new SharpDX.Vector3(m_localXYZBounds.Maximum.X, m_localXYZBounds.Maximum.Y, m_localXYZBounds.Minimum.Z);
				m_cornerPoints[1] = new SharpDX.Vector3(m_localXYZBounds.Maximum.X, m_localXYZBounds.Minimum.Y, m_localXYZBounds.Minimum.Z);
				m_cornerPoints[2] = new SharpDX.Vector3(m_localXYZBounds.Minimum.X, m_localXYZBounds.Minimum.Y, m_localXYZBounds.Minimum.Z);
				m_cornerPoints[3] = new SharpDX.Vector3(m_localXYZBounds.Minimum.X, m_localXYZBounds.Maximum.Y, m_localXYZBounds.Minimum.Z);

				m_cornerPoints[4] = new SharpDX.Vector3(m_localXYZBounds.Maximum.X, m_localXYZBounds.Maximum.Y, m_localXYZBounds.Maximum.Z);
				m_cornerPoints[5] = new SharpDX.Vector3(m_localXYZBounds.Maximum.X, m_localXYZBounds.Minimum.Y, m_localXYZBounds.Maximum.Z);
				m_cornerPoints[6] = new SharpDX.Vector3(m_localXYZBounds.Minimum.X, m_localXYZBounds.Minimum.Y, m_localXYZBounds.Maximum.Z);
				m_cornerPoints[7] = new SharpDX.Vector3(m_localXYZBounds.Minimum.X, m_localXYZBounds.Maximum.Y, m_localXYZBounds.Maximum.Z);

				m_cornerPointsComputed = false;
			}

			for (int i = 0; i < 8; i++)
			{
				// Squared distance keeps the same ordering as true distance without a square root;
				// a corner at (3,4,0) with the camera at the origin gives 25.
				double distanceToCamera = SharpDX.Vector3.DistanceSquared(m_cornerPoints[i], cameraPos);

				if (distanceToCamera < m_distanceToCamera)
					m_distanceToCamera = distanceToCamera;
			}
		}

		#endregion

		#endregion
	}
}
