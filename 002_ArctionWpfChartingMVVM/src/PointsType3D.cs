using System.Windows.Media.Media3D;
using System.ComponentModel;

namespace Arction.Wpf.ChartingMVVM
{
	/// <summary>
	/// Points type.
	/// </summary>
	public enum PointsType3D
	{
		/// <summary>
		/// Points.
		/// </summary>
		[Description("Points.")]
		Points,

		/// <summary>
		/// Compact points, to save memory. Not applicable with fully bindable chart.
		/// </summary>
		[Description("Compact points, to save memory. Not applicable with fully bindable chart.")]
		CompactPoints,

		/// <summary>
		/// Colored compact points, to save memory. Not applicable with fully bindable chart.
		/// </summary>
		[Description("Colored compact points, to save memory. Not applicable with fully bindable chart.")]
		CompactPointsColor
	}
}
