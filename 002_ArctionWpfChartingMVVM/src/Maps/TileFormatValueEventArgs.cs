using Arction.Wpf.ChartingMVVM;
using System;
using Arction.Wpf.ChartingMVVM.Maps;

namespace Arction.Wpf.ChartingMVVM.Maps
{
    /// <summary>
    /// Event arguments for Format tile value event.
    /// </summary>
    public class TileFormatValueEventArgs : ChartEventArgs 
    {
        /// <summary>
        /// Get the TileLayer where Tile belongs to.
        /// </summary>
        public TileLayer Layer;
        /// <summary>
        /// Get Tile value.
        /// </summary>
        public double Value = double.NaN;
        /// <summary>
        /// Get Tile value as string.
        /// </summary>
        public string ValueAsString = String.Empty;
    }
}
