using System.ComponentModel;
using Arction.Wpf.ChartingMVVM;

namespace Arction.Wpf.ChartingMVVM
{
    /// <summary>
    /// Series drawing filter/order options.
    /// </summary>
    [Description("Series drawing filter/order options.")]
    internal enum SeriesDrawFilter : int
    {
        /// <summary>
        /// Draw series that are behind the data series.
        /// </summary>
        [Description("Draw series that are behind the data series.")]
        BehindData = 0,

        /// <summary>
        /// Draw series that are on front of the data series.
        /// </summary>
        [Description("Draw series that are on front of the data series.")]
        InFrontOfData = 1,
    }
}
