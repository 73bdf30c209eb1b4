using Arction.Wpf.ChartingMVVM;
using Arction.Wpf.ChartingMVVM.Shapes;
using Arction.Wpf.ChartingMVVM.SeriesXY;

namespace Arction.Wpf.ChartingMVVM.Views.ViewXY
{
    /// <summary>
    /// Collection class for IntensityMeshSeries.
    /// </summary>
    public class IntensityMeshSeriesCollection : ChildObjectCollection<IntensityMeshSeries>
    {
        /// <summary>
        /// Create a new instance of the collection.
        /// </summary>
        public IntensityMeshSeriesCollection()
        {
        }
    }
}
