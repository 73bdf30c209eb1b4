using System.ComponentModel;

using Arction.Wpf.ChartingMVVM;

namespace Arction.Wpf.ChartingMVVM
{
	/// <summary>
	/// LegendBox alignment when rendered vertically on top of each other.
	/// </summary>
	[Description("LegendBox alignment when rendered vertically on top of each other.")]
	public enum AlignmentInVerticalMargin
	{
		/// <summary>
		/// LegendBox align by left edge.
		/// </summary>
		[Description("LegendBox align by left edge.")]
		Left = 0,

		/// <summary>
		/// LegendBox aligned at center.
		/// </summary>
		[Description("LegendBox aligned at center.")]
		Center = 1,

		/// <summary>
		/// LegendBox align by right edge.
		/// </summary>
		[Description("LegendBox align by right edge.")]
		Right = 2,
	}
}
