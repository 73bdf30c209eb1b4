using System.Windows;
using Arction.Wpf.ChartingMVVM.Annotations;
using Arction.Wpf.ChartingMVVM.DataAcquisition;
using Arction.Wpf.ChartingMVVM.SeriesXY;

namespace Arction.Wpf.ChartingMVVM.Views.ViewXY
{
    /// <summary>
    /// Collection of Area series.
    /// </summary>
    public class AreaSeriesCollection : ChildObjectCollection<AreaSeries>
    {
        #region construction and destruction

        /// <summary>
        /// AreaSeriesCollection
        /// </summary>
        public AreaSeriesCollection()
        {
        }

        #endregion
    }
}
