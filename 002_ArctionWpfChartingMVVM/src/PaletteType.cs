using System.ComponentModel;

namespace Arction.Wpf.ChartingMVVM
{
	/// <summary>
	/// Palette type.
	/// </summary>
	[Description("Palette type.")]
	public enum PaletteType
	{
		/// <summary>
		/// Uniform colored palette, clear steps.
		/// </summary>
		[Description("Uniform colored palette, clear steps.")]
		Uniform,

		/// <summary>
		/// Gradient palette, smooth steps.
		/// </summary>
		[Description("Gradient palette, smooth steps.")]
		Gradient
	}
}
