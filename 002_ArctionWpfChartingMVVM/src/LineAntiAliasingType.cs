using System.ComponentModel;

namespace Arction.Wpf.ChartingMVVM
{
	/// <summary>
	/// Line anti-aliasing type.
	/// </summary>
	[Description("Line anti-aliasing type.")]
	public enum LineAntiAliasingType
	{
		/// <summary>
		/// QLAA
		/// </summary>
		QLAA,

		/// <summary>
		/// ALAA
		/// </summary>
		ALAA
	}
}
