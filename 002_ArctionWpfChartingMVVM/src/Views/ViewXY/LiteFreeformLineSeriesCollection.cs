using Arction.Wpf.ChartingMVVM;
using Arction.Wpf.ChartingMVVM.Shapes;
using Arction.Wpf.ChartingMVVM.SeriesXY;

namespace Arction.Wpf.ChartingMVVM.Views.ViewXY
{
    /// <summary>
    /// Collection class for LiteFreeformLineSeries.
    /// </summary>
    public class LiteFreeformLineSeriesCollection : ChildObjectCollection<LiteFreeformLineSeries>
    {
        /// <summary>
        /// Create a new instance of the collection.
        /// </summary>
        public LiteFreeformLineSeriesCollection()
        {
        }
    }
}
