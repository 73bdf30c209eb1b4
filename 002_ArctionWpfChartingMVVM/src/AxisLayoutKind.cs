/*
 * Lists seven axis layout modes numbered 0 to 6; Automatic is 0, so default(AxisLayoutKind)
 * selects it.
 */
using Arction.Wpf.ChartingMVVM;

namespace Arction.Wpf.ChartingMVVM
{
    internal enum AxisLayoutKind : int
    {
        Automatic = 0,

        AutomaticEdge = 1,

        ManualEdge = 2,

        ManualEdgeChecked = 3,

        AutomaticInnerOuter = 4,

        ManualInnerOuter = 5,

        ManualInnerOuterChecked = 6,
    }
}
