using System.ComponentModel;

using Arction.Wpf.ChartingMVVM;

namespace Arction.Wpf.ChartingMVVM
{
	/// <summary>
	/// Vertical alignment.
	/// </summary>
	[Description("Vertical alignment.")]
	public enum AlignmentVertical
	{
		
		/// <summary>
		/// Align top.
		/// </summary>
		[Description("Align top.")]
		Top = 3,

		/// <summary>
		/// Align center.
		/// </summary>
		[Description("Align center.")]
		Center = 2,

		/// <summary>
		/// Align bottom.
		/// </summary>
		[Description("Align bottom.")]
		Bottom = 1,
	}
}
