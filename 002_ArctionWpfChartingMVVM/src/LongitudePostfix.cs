using System.ComponentModel;

namespace Arction.Wpf.ChartingMVVM
{
	/// <summary>
	/// Longitude postfix E and W (East, West)
	/// </summary>
	public enum LongitudePostfix
	{
		/// <summary>
		/// East.
		/// </summary>
		[Description("East.")]
		E,
		/// <summary>
		/// West.
		/// </summary>
		[Description("West.")]
		W
	}
}
