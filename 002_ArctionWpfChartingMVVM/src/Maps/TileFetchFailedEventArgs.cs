using Arction.Wpf.ChartingMVVM;
using Arction.Wpf.ChartingMVVM.Maps;
using System.Net;

namespace Arction.Wpf.ChartingMVVM.Maps
{
    /// <summary>
    /// Event arguments for Tile fetch failed event.
    /// </summary>
    public class TileFetchFailedEventArgs : ChartEventArgs 
    {
        /// <summary>
        /// Gets HTTP status code.
        /// </summary>
        public HttpStatusCode httpStatusCode = HttpStatusCode.NotFound;
    }
}
