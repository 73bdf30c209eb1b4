/*
 * Five crossing states numbered 0 to 4, with NoCrossing as the zero default.
 */
using System.Windows;

using Arction.Wpf.ChartingMVVM;

namespace Arction.Wpf.ChartingMVVM
{
    internal enum LineCrossingState : int
    {
        NoCrossing = 0,

        StartInFront = 1,

        StartBehind = 2,

        StartOnPlane = 3,

        Crossing = 4
    }
}
