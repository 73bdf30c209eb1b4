/*
 * Eight corner modes, from AllRounded at 0 (the default) through Square1 to Square6, up to
 * AllSquare at 7.
 */
using Arction.Wpf.ChartingMVVM;

namespace Arction.Wpf.ChartingMVVM
{
    internal enum CornerSquareKind : int
    {
        AllRounded = 0,

        Square1 = 1,

        Square2 = 2,

        Square3 = 3,

        Square4 = 4,

        Square5 = 5,

        Square6 = 6,

        AllSquare = 7,
    }
}
