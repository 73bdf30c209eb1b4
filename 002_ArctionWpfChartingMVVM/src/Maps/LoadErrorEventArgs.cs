using Arction.Wpf.ChartingMVVM;

namespace Arction.Wpf.ChartingMVVM.Maps
{
    /// <summary>
    /// Event arguments for load error event.
    /// </summary>
    public class LoadErrorEventArgs : ChartEventArgs 
    {
        /// <summary>
        /// Gets short error text.
        /// </summary>
        public string ShortError = "";
        /// <summary>
        /// Gets error description.
        /// </summary>
        public string Description = "";
        /// <summary>
        /// Gets map name.
        /// </summary>
        public string MapName = "";

    }
}
