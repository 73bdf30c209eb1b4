using System.Collections.Generic;
using Arction.Wpf.ChartingMVVM;
using Arction.Wpf.ChartingMVVM.AxisXY;


namespace Arction.Wpf.ChartingMVVM.Views.ViewXY
{
	/// <summary>
	/// Panned event arguments.
	/// </summary>
	public class PannedXYEventArgs : ChartEventArgs
	{
		/// <summary>
		/// Information about X axis ranges.
		/// </summary>
		public List<RangeInfo> XRanges;

		/// <summary>
		/// Information about Y axis ranges.
		/// </summary>
		public List<RangeInfo> YRanges;
	}
}
