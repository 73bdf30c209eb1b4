using System.ComponentModel;

namespace Arction.Wpf.ChartingMVVM
{
	/// <summary>
	/// Overlay elements horizontal alignment.
	/// </summary>
	[Description("Overlay elements horizontal alignment.")]
	public enum OverlayElementsHorizontalAlign
	{
		/// <summary>
		/// Align left.
		/// </summary>
		[Description("Align left.")]
		Left,

		/// <summary>
		/// Align to left margin.
		/// </summary>
		[Description("Align to left margin.")]
		LeftMargin,

		/// <summary>
		/// Centered align.
		/// </summary>
		[Description("Centered align.")]
		Center,

		/// <summary>
		/// Align right.
		/// </summary>
		[Description("Align right.")]
		Right,

		/// <summary>
		/// Align to right margin.
		/// </summary>
		[Description("Align to right margin.")]
		RightMargin
	}
}
