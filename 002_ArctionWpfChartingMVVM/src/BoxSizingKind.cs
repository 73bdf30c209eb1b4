/*
 * Sizing modes start at 1, so default(BoxSizingKind), which is 0, matches no member.
 */
using System.Windows;

using Arction.Wpf.ChartingMVVM;

namespace Arction.Wpf.ChartingMVVM
{
    internal enum BoxSizingKind : int
    {
        FixedMinimum = 1,
        Fixed = 2,
        Automatic = 3,
        Mode4 = 4,
        Mode5 = 5,
    }
}
