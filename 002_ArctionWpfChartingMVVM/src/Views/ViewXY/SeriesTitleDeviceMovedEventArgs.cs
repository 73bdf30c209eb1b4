using Arction.Wpf.ChartingMVVM;
using Arction.Wpf.ChartingMVVM.SeriesXY;


namespace Arction.Wpf.ChartingMVVM.Views.ViewXY
{
	
	/// <summary>
	/// Series title device moved event argument class.
	/// </summary>
	public class SeriesTitleDeviceMovedEventArgs : ChartEventArgs
	{
		/// <summary>
		/// Series.
		/// </summary>
		public SeriesBaseXY Series;
	}
}
