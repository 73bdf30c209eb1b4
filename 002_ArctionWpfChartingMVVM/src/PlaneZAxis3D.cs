using System.ComponentModel;

namespace Arction.Wpf.ChartingMVVM
{
	/// <summary>
	/// 3D plane orientation for Z-axis.
	/// </summary>
	[Description("3D plane orientation for Z-axis.")]
	public enum PlaneZAxis3D
	{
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
