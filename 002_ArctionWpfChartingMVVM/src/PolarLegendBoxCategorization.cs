using System.ComponentModel;

namespace Arction.Wpf.ChartingMVVM
{
	/// <summary>
	/// Polar legend box items categorization.
	/// </summary>
	[Description("Polar legend box items categorization.")]
	public enum PolarLegendBoxCategorization
	{
		/// <summary>
		/// No categorization.
		/// </summary>
		[Description("No categorization.")]
		None,

		/// <summary>
		/// Categorization by axes.
		/// </summary>
		[Description("Categorization by axes.")]
		Axes,

		/// <summary>
		/// Categorization by series type.
		/// </summary>
		[Description("Categorization by series type.")]
		SeriesType
	}
}
