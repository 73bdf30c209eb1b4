using System.ComponentModel;

using Arction.Wpf.ChartingMVVM;

namespace Arction.Wpf.ChartingMVVM
{
	/// <summary>
	/// XY LegendBox alignment between segments.
	/// </summary>
	[Description("XY LegendBox alignment between segments.")]
	public enum AlignmentInSegmentGap
	{
		/// <summary>
		/// No explicit values are given, so Near is 0 and Center is 1.
		/// </summary>
		Near,
		Center,
	}
}
