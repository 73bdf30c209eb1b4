using System.Windows;

namespace Arction.Wpf.ChartingMVVM.Series3D {
    /// <summary>
    /// TraceCellChangedEventArgs
    /// </summary>
    public class TraceCellChangedEventArgs : ChartEventArgs {

        /// <summary>
        /// Series.
        /// </summary>
        public SurfaceSeries3DBase Series;

        /// <summary>
        /// New column.
        /// </summary>
        public int NewColumn;

        /// <summary>
        /// New row.
        /// </summary>
        public int NewRow;
    }
}
