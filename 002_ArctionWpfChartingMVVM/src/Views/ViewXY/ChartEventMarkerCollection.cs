using Arction.Wpf.ChartingMVVM;
using Arction.Wpf.ChartingMVVM.EventMarkers;
using Arction.Wpf.ChartingMVVM.Shapes;

namespace Arction.Wpf.ChartingMVVM.Views.ViewXY
{
    /// <summary>
    /// Collection class for ChartEventMarker.
    /// </summary>
    public class ChartEventMarkerCollection : ChildObjectCollection<ChartEventMarker>
    {
        /// <summary>
        /// Create a new instance of the collection.
        /// </summary>
        public ChartEventMarkerCollection()
        {
        }
    }
}
