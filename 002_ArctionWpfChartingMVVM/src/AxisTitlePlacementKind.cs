/*
 * Lists six axis title placements numbered 0 to 5: four edge positions, then the two middle ones,
 * top and bottom.
 */
using Arction.Wpf.ChartingMVVM;

namespace Arction.Wpf.ChartingMVVM
{
    internal enum AxisTitlePlacementKind : int
    {
        EdgeVerticalLeft = 0,

        EdgeVerticalRight = 1,

        EdgeHorizontalLeft = 2,

        EdgeHorizontalRight = 3,

        MiddleHorizontalTop = 4,

        MiddleHorizontalBottom = 5,

    }
}
