using System.ComponentModel;

namespace Arction.Wpf.ChartingMVVM
{
	/// <summary>
	/// 3D plane.
	/// </summary>
	[Description("3D plane.")]
	public enum Plane3D
	{
		/// <summary>
		/// Plane in X - Y direction.
		/// </summary>
		[Description("Plane in X - Y direction.")]
		XY,

		/// <summary>
		/// Plane in X - Z direction.
		/// </summary>
		[Description("Plane in X - Z direction.")]
		XZ,

		/// <summary>
		/// Plane in Y - Z direction.
		/// </summary>
		[Description("Plane in Y - Z direction.")]
		YZ
	}
}
