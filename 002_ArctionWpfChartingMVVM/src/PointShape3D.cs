using System.Windows.Media.Media3D;
using System.ComponentModel;

namespace Arction.Wpf.ChartingMVVM
{
	/// <summary>
	/// Point shape.
	/// </summary>
	public enum PointShape3D
	{
		/// <summary>
		/// Box.
		/// </summary>
		[Description("Box.")]
		Box,

		/// <summary>
		/// Sphere.
		/// </summary>
		[Description("Sphere.")]
		Sphere,

		/// <summary>
		/// Cylinder.
		/// </summary>
		[Description("Cylinder.")]
		Cylinder,

		/// <summary>
		/// Cone.
		/// </summary>
		[Description("Cone.")]
		Cone,

		/// <summary>
		/// Torus.
		/// </summary>
		[Description("Torus.")]
		Torus,

		/// <summary>
		/// Ellipsoid.
		/// </summary>
		[Description("Ellipsoid.")]
		Ellipsoid
	}
}
