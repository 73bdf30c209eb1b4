using System.ComponentModel;

namespace Arction.Wpf.ChartingMVVM
{
	/// <summary>
	/// 3D Pie style.
	/// </summary>
	[Description("3D Pie style.")]
	public enum PieStyle3D
	{
		/// <summary>
		/// Pie.
		/// </summary>
		[Description("Pie.")]
		Pie,

		/// <summary>
		/// Donut.
		/// </summary>
		[Description("Donut.")]
		Donut
	}
}
