/*
 * Names thirty-four int-backed codes, Style0 through Style33, each valued at its suffix, with
 * Style0 as the zero default.
 */
using Arction.Wpf.ChartingMVVM;

namespace Arction.Wpf.ChartingMVVM
{
    /// <summary>
    /// Casting an int outside 0 to 33 still compiles but yields a value with no name here, for
    /// which Enum.IsDefined returns false.
    /// </summary>
    internal enum FontStyleCode : int
    {
        Style0 = 0,

        Style1 = 1,

        Style2 = 2,

        Style3 = 3,

        Style4 = 4,

        Style5 = 5,

        Style6 = 6,

        Style7 = 7,

        Style8 = 8,

        Style9 = 9,

        Style10 = 10,

        Style11 = 11,

        Style12 = 12,

        Style13 = 13,

        Style14 = 14,

        Style15 = 15,

        Style16 = 16,

        Style17 = 17,

        Style18 = 18,

        Style19 = 19,

        Style20 = 20,

        Style21 = 21,

        Style22 = 22,

        Style23 = 23,

        Style24 = 24,

        Style25 = 25,

        Style26 = 26,

        Style27 = 27,

        Style28 = 28,

        Style29 = 29,

        Style30 = 30,

        Style31 = 31,

        Style32 = 32,

        Style33 = 33,
    }
}
