namespace Arction.Wpf.ChartingMVVM.Views.ViewXY
{
	#region Using Directives

	using Arction.Wpf.ChartingMVVM.SeriesXY;
    #endregion

	/// <summary>
	/// Polygon series collection. Maintains polygon series data for view rendering. Available in LightningChart Ultimate editions.
	/// </summary>
	public class PolygonSeriesCollection : ChildObjectCollection<PolygonSeries>
	{
		/// <summary>
		/// Initializes a new instance of the <see cref="PolygonSeriesCollection"/> class.
		/// </summary>
		public PolygonSeriesCollection()
		{
		}
	}
}
