using System.ComponentModel;

namespace Arction.Wpf.ChartingMVVM
{
	/// <summary>
	/// Pan direction.
	/// </summary>
	[Description("Pan direction.")]
	public enum PanDirection
	{
		/// <summary>
		/// Horizontal pan only.
		/// </summary>
		[Description("Horizontal pan only.")]
		Horizontal,

		/// <summary>
		/// Vertical pan only.
		/// </summary>
		[Description("Vertical pan only.")]
		Vertical,

		/// <summary>
		/// Pan in horizontal and vertical direction.
		/// </summary>
		[Description("Pan in horizontal and vertical direction.")]
		Both
	}
}
