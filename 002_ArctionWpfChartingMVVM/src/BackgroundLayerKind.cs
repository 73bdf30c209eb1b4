/*
 * Chooses a background layer: None as the zero default, behind series, in front of series, or by
 * axis style.
 */
using Arction.Wpf.ChartingMVVM;

namespace Arction.Wpf.ChartingMVVM
{
    internal enum BackgroundLayerKind : int
    {
        None = 0,

        BehindSeries = 1,

        InFrontOfSeries = 2,

        ByAxisStyle = 3,
    }
}
