using Arction.Wpf.ChartingMVVM;
using Arction.Wpf.ChartingMVVM.Shapes;
using Arction.Wpf.ChartingMVVM.SeriesXY;

namespace Arction.Wpf.ChartingMVVM.Views.ViewXY
{
    /// <summary>
    /// Collection class for HighLowSeries.
    /// </summary>
    public class HighLowSeriesCollection : ChildObjectCollection<HighLowSeries>
    {
        /// <summary>
        /// Create a new instance of the collection.
        /// </summary>
        public HighLowSeriesCollection()
        {
        }
    }
}
