/*
 * Five alignments valued 0 to 4; Right, not Center, is the default.
 */
using Arction.Wpf.ChartingMVVM;

namespace Arction.Wpf.ChartingMVVM
{
    internal enum RotatedTextAlignment : int
    {
        Right = 0,

        Left = 1,

        Top = 2,

        Bottom = 3,

        Center = 4,
    }
}
