using Arction.Wpf.ChartingMVVM;
using Arction.Wpf.ChartingMVVM.Maps;

namespace Arction.Wpf.ChartingMVVM.Maps
{
    /// <summary>
    /// Event arguments for Tile fetch progress event.
    /// </summary>
    public class TileFetchProgressEventArgs : ChartEventArgs 
    {
        /// <summary>
        /// Gets tile fetching progress.
        /// </summary>
        public double Percentage;
        /// <summary>
        /// Set to true to cancel.
        /// </summary>
        public bool Cancel;
    }
}
