using System.ComponentModel;

namespace Arction.Wpf.ChartingMVVM
{
	/// <summary>
	/// 3D plane orientation for Y-axis.
	/// </summary>
	[Description("3D plane orientation for Y-axis.")]
	public enum PlaneYAxis3D
	{
		/// <summary>
		/// Plane in X - Y direction.
		/// </summary>
		[Description("Plane in X - Y direction.")]
		XY,

		/// <summary>
		/// Plane in Y - Z direction.
		/// </summary>
		[Description("Plane in Y - Z direction.")]
		YZ
	}
}
