using Arction.Wpf.ChartingMVVM;
using Arction.Wpf.ChartingMVVM.Shapes;
using Arction.Wpf.ChartingMVVM.SeriesXY;

namespace Arction.Wpf.ChartingMVVM.Views.ViewXY
{
    /// <summary>
    /// Collection class for LegendBoxXY.
    /// </summary>
    public class LegendBoxXYCollection : ChildObjectCollection<LegendBoxXY>
    {
        /// <summary>
        /// Create a new instance of the collection.
        /// </summary>
        public LegendBoxXYCollection()
        {
        }
    }
}
