using System.ComponentModel;

namespace Arction.Wpf.ChartingMVVM
{
	/// <summary>
	/// Data type of series.
	/// </summary>
	public enum PointsType
	{
		/// <summary>
		/// X-Y points.
		/// </summary>
		[Description("X-Y points.")]
		Points,

		/// <summary>
		/// X-Y points with error tolerance indicator.
		/// </summary>
		[Description("X-Y points with error tolerance indicator.")]
		ErrorPoints
	}
}
