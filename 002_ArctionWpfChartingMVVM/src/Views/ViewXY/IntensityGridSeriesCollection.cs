using Arction.Wpf.ChartingMVVM;
using Arction.Wpf.ChartingMVVM.Shapes;
using Arction.Wpf.ChartingMVVM.SeriesXY;

namespace Arction.Wpf.ChartingMVVM.Views.ViewXY
{
    /// <summary>
    /// Collection class for IntensityGridSeries.
    /// </summary>
    public class IntensityGridSeriesCollection : ChildObjectCollection<IntensityGridSeries>
    {
        /// <summary>
        /// Create a new instance of the collection.
        /// </summary>
        public IntensityGridSeriesCollection()
        {
        }
    }
}
