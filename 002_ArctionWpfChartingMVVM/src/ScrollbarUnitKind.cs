/*
 * Four scroll units valued 0 to 3, with Percents as the default.
 */
using Arction.Wpf.ChartingMVVM;

namespace Arction.Wpf.ChartingMVVM
{
    internal enum ScrollbarUnitKind : int
    {
        Percents = 0,
        Pixels = 1,
        ValueUnits = 2,
        CrosshairValueUnits = 3
    }
}
