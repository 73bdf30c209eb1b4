/*
 * Two-way choice in which First is 0 and therefore the default value.
 */
using Arction.Wpf.ChartingMVVM;

namespace Arction.Wpf.ChartingMVVM
{
    internal enum ChoiceKind : int
    {
        First = 0,
        Second = 1,
    }
}
