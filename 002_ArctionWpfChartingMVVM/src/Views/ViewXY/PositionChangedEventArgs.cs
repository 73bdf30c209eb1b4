using System;
using Arction.Wpf.ChartingMVVM;
using Arction.Wpf.ChartingMVVM.SeriesXY;


namespace Arction.Wpf.ChartingMVVM.Views.ViewXY
{
	/// <summary>
	/// Event argument class for PositionChanged-event.
	/// </summary>
	public class PositionChangedEventArgs : ChartEventArgs
	{
		/// <summary>
		/// A value that indicates whether to cancel rendering.
		/// </summary>
		public bool CancelRendering;

		/// <summary>
		/// Cursor.
		/// </summary>
		public LineSeriesCursor Cursor;

		/// <summary>
		/// New value.
		/// </summary>
		public double NewValue = Double.NaN;
	}
}
