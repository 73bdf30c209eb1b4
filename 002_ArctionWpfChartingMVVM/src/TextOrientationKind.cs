/*
 * Horizontal at 0 is the default, followed by Rotated90 and Rotated180.
 */
using Arction.Wpf.ChartingMVVM;

namespace Arction.Wpf.ChartingMVVM
{
    internal enum TextOrientationKind : int
    {
        Horizontal = 0,

        Rotated90 = 1,

        Rotated180 = 2,
    }
}
