/*
 * Several names share the values 16, 48 and 64, so they compare equal, and converting one of them
 * to text may give any of the names with that value.
 */
using Arction.Wpf.ChartingMVVM;

namespace Arction.Wpf.ChartingMVVM
{
    internal enum ScrollbarPlacementKind : int
    {
        Automatic = 0,

        EdgeBottomLeft = 16,
        EdgeBottomRight = 16,
        OuterBottomLeft = 16,

        EdgeTopRight = 32,
        EdgeTopLeft = 48,
        OuterTopRight = 48,

        EdgeLeftBottom = 64,
        EdgeLeftTop = 64,
    }
}
