using System;
using System.Windows;

namespace Arction.Wpf.ChartingMVVM.Series3D {
    /// <summary>
    /// SupplyCustomValueStringEventArgs
    /// </summary>
    public class SupplyCustomValueStringEventArgs : ChartEventArgs {

        /// <summary>
        /// Series.
        /// </summary>
        public SeriesBase3D Series;

        /// <summary>
        /// Source value in chart value space.
        /// </summary>
        public double Value = Double.NaN;

        /// <summary>
        /// Value as custom string.
        /// </summary>
        public string ValueAsString = "";
    }
}
