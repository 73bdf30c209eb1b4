using System.ComponentModel;

namespace Arction.Wpf.ChartingMVVM
{
	/// <summary>
	/// Points rendering optimization.
	/// </summary>
	[Description("Points rendering optimization.")]
	public enum PointsRenderOptimization3D
	{
		/// <summary>
		/// No optimization, use point style.
		/// </summary>
		[Description("No optimization, use point style.")]
		None,

		/// <summary>
		/// Render points as pixels (1x1 points), to gain improvement in performance.
		/// </summary>
		[Description("Render points as pixels (1x1 points), to gain improvement in performance.")]
		Pixels
	}
}
