using System.Collections.Generic;
using Arction.Wpf.ChartingMVVM;
using Arction.Wpf.ChartingMVVM.AxisXY;


namespace Arction.Wpf.ChartingMVVM.Views.ViewXY
{
	/// <summary>
	/// Event arguments for panning / zooming event.
	/// </summary>
	public class BeforePanningXYEventArgs : ChartEventArgs
	{
		/// <summary>
		/// A value that indicates whether to cancel.
		/// </summary>
		public bool	Cancel;

		/// <summary>
		/// Information about X axis ranges.
		/// </summary>
		public List<RangeChangeInfo> XRanges;

		/// <summary>
		/// Information about Y axis ranges.
		/// </summary>
		public List<RangeChangeInfo> YRanges;
    }

	/// <summary>
	/// Event arguments for panning / zooming event.
	/// </summary>
	public class BeforeZoomingXYEventArgs : ChartEventArgs
	{
		/// <summary>
		/// Zooming was initiated with the mouse wheel.
		/// </summary>
		public bool ByWheel;

		/// <summary>
		/// A value that indicates whether to cancel.
		/// </summary>
		public bool	Cancel;

		/// <summary>
		/// Information about X axis ranges.
		/// </summary>
		public List<RangeChangeInfo> XRanges;

		/// <summary>
		/// Information about Y axis ranges.
		/// </summary>
		public List<RangeChangeInfo> YRanges;
	}
}
