using Arction.Wpf.ChartingMVVM;

namespace Arction.Wpf.ChartingMVVM.Maps
{
    /// <summary>
    /// Event arguments for internal tile notifications.
    /// </summary>
    internal class TileStateEventArgs : ChartEventArgs
    {
        /// <summary>
        /// Tile state flag.
        /// </summary>
        internal bool m_bReady;
        /// <summary>
        /// Tile concerned.
        /// </summary>
        internal Tile m_tile;
    }
}
