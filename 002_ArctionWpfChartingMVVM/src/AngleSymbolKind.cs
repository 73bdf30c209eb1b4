/*
 * Names eight int-backed styles, Style0 through Style7, each valued at its numeric suffix.
 */
using Arction.Wpf.ChartingMVVM;

namespace Arction.Wpf.ChartingMVVM
{
    internal enum AngleSymbolKind : int
    {
        Style0 = 0,

        Style1 = 1,

        Style2 = 2,

        Style3 = 3,

        Style4 = 4,

        Style5 = 5,

        Style6 = 6,

        Style7 = 7,
    }
}
