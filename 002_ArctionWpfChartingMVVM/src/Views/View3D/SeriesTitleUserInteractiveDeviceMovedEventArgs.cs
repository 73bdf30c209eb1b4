using Arction.Wpf.ChartingMVVM.Series3D;

namespace Arction.Wpf.ChartingMVVM.Views.View3D
{
    /// <summary>
    /// Event arguments for pointer moves over a series title.
    /// </summary>
    public class SeriesTitleUserInteractiveDeviceMovedEventArgs : ChartEventArgs
    {
        /// <summary>
        /// Series whose title the pointer moved over.
        /// </summary>
        public SeriesBase3D Series;

        /// <summary>
        /// Constructor.
        /// </summary>
        public SeriesTitleUserInteractiveDeviceMovedEventArgs()
        {
        }
    }
}
