namespace Arction.Wpf.ChartingMVVM.Views.ViewXY
{
    #region Using Directives

    using Arction.Wpf.ChartingMVVM.EventMarkers;
    #endregion

    /// <summary>
	/// Series event marker collection. Maintains event markers for view rendering. Available in LightningChart Ultimate editions.
	/// </summary>
	public class SeriesEventMarkerCollection : ChildObjectCollection<SeriesEventMarker>
	{
        /// <summary>
		/// Initializes a new instance of the <see cref="SeriesEventMarkerCollection"/> class.
        /// </summary>
        public SeriesEventMarkerCollection()
        {
        }
	}
}
