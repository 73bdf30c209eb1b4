/*
 * Defines two ChartEventArgs types: one carries a constructed MeshModel with separate X, Y and Z
 * float arrays, and the other carries the results of tracing a triangle on a MeshModel.
 */
using System;
using Arction.RenderingEngine;
using Arction.RenderingDefinitions;
using Arction.RenderingDefinitions.Managed;
using Arction.Wpf.ChartingMVVM.Views.View3D;

namespace Arction.Wpf.ChartingMVVM.Views.View3D
{
	public class GeometryConstructedEventArgs : ChartEventArgs
	{
		public MeshModel Mesh;
		public Single[] X;
		public Single[] Y;
		public Single[] Z;

		/// <summary>
		/// Constructor.
		/// </summary>
		public GeometryConstructedEventArgs()
		{
			this.Mesh = null;
		}
	}

	public class MeshModelTriangleTracedEventArgs : ChartEventArgs
	{
		public MeshModel MeshModel;
		public int NearestCoordinateIndex;
		public PointFloat3D[] WorldSpaceTriangleCoordinates;
		public PointFloat3D[] ModelSpaceTriangleCoordinates;
		public PointDouble3D IntersectionPointAxisValues;

		public MeshModelTriangleTracedEventArgs()
		{
			this.MeshModel = null;
			// Starts at -1, below any valid index, and both coordinate arrays start null until
			// they are filled in.
			this.NearestCoordinateIndex = -1;
			this.WorldSpaceTriangleCoordinates = null;
			this.ModelSpaceTriangleCoordinates = null;
		}
	}
}
