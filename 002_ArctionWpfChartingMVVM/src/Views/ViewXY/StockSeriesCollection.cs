namespace Arction.Wpf.ChartingMVVM.Views.ViewXY
{
    #region Using Directives

    using Arction.Wpf.ChartingMVVM.SeriesXY;
    #endregion

    /// <summary>
	/// OHLC point series collection. Maintains OHLC point series data for view rendering. Available in LightningChart Ultimate editions.
	/// </summary>
	public class StockSeriesCollection : ChildObjectCollection<StockSeries>
	{
        /// <summary>
		/// Initializes a new instance of the <see cref="StockSeriesCollection"/> class.
        /// </summary>
        public StockSeriesCollection()
        {
        }
	}
}
