using Arction.Wpf.ChartingMVVM;

namespace Arction.Wpf.ChartingMVVM.Maps
{
    /// <summary>
    /// Event arguments for Map changed event.
    /// </summary>
    public class MapChangedEventArgs : ChartEventArgs 
    {
        /// <summary>
        /// Gets former map item or null.
        /// </summary>
        public string OldMapName = "";
        /// <summary>
        /// Gets new map item or null.
        /// </summary>
        public string NewMapName = "";
    }
}
