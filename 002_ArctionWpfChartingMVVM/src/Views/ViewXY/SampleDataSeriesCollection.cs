namespace Arction.Wpf.ChartingMVVM.Views.ViewXY
{
    #region Using Directives

    using Arction.Wpf.ChartingMVVM.SeriesXY;
    #endregion

    /// <summary>
	/// Sample data series collection. Maintains SampleDataSeries data for view rendering. Available in LightningChart Ultimate editions.
	/// </summary>
	public class SampleDataSeriesCollection : ChildObjectCollection<SampleDataSeries>
	{
        /// <summary>
		/// Initializes a new instance of the <see cref="SampleDataSeriesCollection"/> class.
        /// </summary>
        public SampleDataSeriesCollection()
        {
        }
	}
}
