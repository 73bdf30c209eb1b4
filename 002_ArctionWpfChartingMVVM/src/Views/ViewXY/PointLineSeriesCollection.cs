namespace Arction.Wpf.ChartingMVVM.Views.ViewXY
{
    #region Using Directives

    using Arction.Wpf.ChartingMVVM.SeriesXY;
    #endregion

    /// <summary>
	/// Y-point series collection. Maintains series data for view rendering. Available in LightningChart Ultimate editions.
	/// </summary>
	public class PointLineSeriesCollection : ChildObjectCollection<PointLineSeries>
	{
        /// <summary>
		/// Initializes a new instance of the <see cref="PointLineSeriesCollection"/> class.
        /// </summary>
        public PointLineSeriesCollection()
        {
        }
	}
}
