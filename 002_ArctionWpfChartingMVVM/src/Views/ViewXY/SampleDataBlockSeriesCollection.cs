namespace Arction.Wpf.ChartingMVVM.Views.ViewXY
{
	#region Using Directives

	using Arction.Wpf.ChartingMVVM.SeriesXY;
    #endregion

	/// <summary>
	/// Sample data block series collection. Maintains SampleDataBlockSeries data for view rendering. Available in LightningChart Ultimate editions.
	/// </summary>
	public class SampleDataBlockSeriesCollection : ChildObjectCollection<SampleDataBlockSeries>
	{
        /// <summary>
		/// Initializes a new instance of the <see cref="SampleDataBlockSeriesCollection"/> class.
        /// </summary>
        public SampleDataBlockSeriesCollection()
        {
        }
	}
}
