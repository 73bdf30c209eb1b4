using Arction.Wpf.ChartingMVVM;
using Arction.RenderingDefinitions;

namespace Arction.Wpf.ChartingMVVM.Maps
{
    /// <summary>
    /// Event arguments for MapItem action.
    /// </summary>
    public class MapItemActionEventArgs : ChartEventArgs 
    {
        /// <summary>
        /// Gets the MapItem that was clicked or null.
        /// </summary>
        public MapItem MapItem;
        /// <summary>
        /// Gets the MapLayer part of the Map that contains the MapItem that was clicked or -1.
        /// </summary>
        public int Layer = -1;
    }
}
