/*
 * Names the XY, XZ and YZ planes plus Multi, numbered 0 to 3.
 */
using Arction.Wpf.ChartingMVVM;

namespace Arction.Wpf.ChartingMVVM
{
    internal enum AxisLayoutPlaneKind : int
    {
        XY = 0,

        XZ = 1,

        YZ = 2,

        Multi = 3,
    }
}
