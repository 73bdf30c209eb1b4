using System.ComponentModel;

namespace Arction.Wpf.ChartingMVVM
{
	/// <summary>
	/// 3D plane orientation for X-axis.
	/// </summary>
	[Description("3D plane orientation for X-axis.")]
	public enum PlaneXAxis3D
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
		XZ
	}
}
