using System.ComponentModel;

using Arction.Wpf.ChartingMVVM;

namespace Arction.Wpf.ChartingMVVM
{
	/// <summary>
	/// General alignment.
	/// </summary>
	[Description("General alignment.")]
	public enum Alignment
	{
		/// <summary>
		/// Near.
		/// </summary>
		[Description("Near.")]
		Near = 1,
		/// <summary>
		/// Center.
		/// </summary>
		[Description("Center.")]
		Center = 2,
		/// <summary>
		/// Far.
		/// </summary>
		[Description("Far.")]
		Far = 3,
	}

	/// <summary>
	/// Horizontal alignment.
	/// </summary>
	[Description("Horizontal alignment.")]
	public enum AlignmentHorizontal
	{
		/// <summary>
		/// Align left.
		/// </summary>
		[Description("Align left.")]
		Left = 1,

		/// <summary>
		/// Align center.
		/// </summary>
		[Description("Align center.")]
		Center = 2,

		/// <summary>
		/// Align right.
		/// </summary>
		[Description("Align right.")]
		Right = 3,
	}
}
