/*
 * Combinable flags: PerSecond and Full OR together to 3, and None is 0.
 */
using System;
using System.Windows;
using Arction.Wpf.ChartingMVVM;

namespace Arction.Wpf.ChartingMVVM
{
    [Flags]
    internal enum RefreshCounterFlags : int
    {
        None = 0,

        PerSecond = 1,

        Full = 2,
    }
}
