using System.Collections.Generic;
using Arction.Wpf.ChartingMVVM;
using Arction.Wpf.ChartingMVVM.AxisXY;


namespace Arction.Wpf.ChartingMVVM.Views.ViewXY
{
	/// <summary>
	/// Zoomed event arguments.
	/// </summary>
	public class ZoomedXYEventArgs : ChartEventArgs
	{
		/// <summary>
		/// A value that indicates whether to cancel rendering.
		/// </summary>
		public	bool CancelRendering;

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
