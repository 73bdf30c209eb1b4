namespace Arction.WinForms.Charting.Series3D
{
	/// <summary>
	/// Contains information about the event that occurs when the user has altered a trace cell.
	/// </summary>
	public class TraceCellChangedEventArgs : ChartEventArgs
	{
		/// <summary>
		/// The <see cref="Series3D.SurfaceSeries3DBase" /> in which the event occurred.
		/// </summary>
		public SurfaceSeries3DBase Series;

		/// <summary>
		/// The row of the current cell.
		/// </summary>
		public int NewRow;

		/// <summary>
		/// The column of the current cell.
		/// </summary>
		public int NewColumn;
	}
}
