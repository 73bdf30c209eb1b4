using System.ComponentModel;

namespace Arction.Wpf.ChartingMVVM
{
	/// <summary>
	/// Pie titles style.
	/// </summary>
	[Description("Pie titles style.")]
	public enum PieTitleStyle
	{
		/// <summary>
		/// Titles are on shown on top of the pie slices.
		/// </summary>
		[Description("Titles are on shown on top of the pie slices.")]
		Titles,

		/// <summary>
		/// Values are on shown on top of the pie slices.
		/// </summary>
		[Description("Values are on shown on top of the pie slices.")]
		Values,

		/// <summary>
		/// Percents are on shown on top of the pie slices.
		/// </summary>
		[Description("Percents are on shown on top of the pie slices.")]
		Percents
	}
}
