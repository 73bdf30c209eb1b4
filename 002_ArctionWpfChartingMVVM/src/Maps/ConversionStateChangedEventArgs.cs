using Arction.Wpf.ChartingMVVM;
using System;

namespace Arction.Wpf.ChartingMVVM.Maps
{
    /// <summary>
    /// Event arguments for convertion state changed event.
    /// </summary>
    public class ConversionStateChangedEventArgs : ChartEventArgs
    {
        /// <summary>
        /// Gets conversion counter.
        /// </summary>
        public int ConversionCounter;
		/// <summary>
		/// Gets status text.
		/// </summary>
		public string Status;
		/// <summary>
		/// Gets progress.
		/// </summary>
		public MapConverter.ConversionProgress Progress = MapConverter.ConversionProgress.Done;
    }
}
