using System.ComponentModel;

using Arction.Wpf.ChartingMVVM;

namespace Arction.Wpf.ChartingMVVM
{
	/// <summary>
	/// 3D Pie title alignment.
	/// </summary>
	[Description("3D Pie title alignment.")]
	public enum AlignmentPie3DTitle
	{
		/// <summary>
		/// Center.
		/// </summary>
		[Description("Center.")]
		Center = 0,

		/// <summary>
		/// Outside.
		/// </summary>
		[Description("Outside.")]
		Outside,
	}
}
