using System.ComponentModel;

using Arction.Wpf.ChartingMVVM;

namespace Arction.Wpf.ChartingMVVM
{
	/// <summary>
	/// Active view.
	/// </summary>
	[Description("Active view.")]
	public enum ActiveView
	{
		/// <summary>
		/// XY chart view.
		/// </summary>
		[Description("XY chart view.")]
		ViewXY = 0,
		/// <summary>
		/// 3D chart view.
		/// </summary>
		[Description("3D chart view.")]
		View3D,
		/// <summary>
		/// Polar chart view.
		/// </summary>
		[Description("Polar chart view.")]
		ViewPolar,
		/// <summary>
		/// Smith chart view.
		/// </summary>
		[Description("Smith chart view.")]
		ViewSmith,
		/// <summary>
		/// 3D pie chart view.
		/// </summary>
		[Description("3D pie chart view.")]
		ViewPie3D,
	}
}
