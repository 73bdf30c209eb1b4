/*
 * Power-of-two flags that combine with OR, so Shift plus Control gives 3; None is 0.
 */
using System;
using System.Windows.Forms;

using Arction.Wpf.ChartingMVVM;

namespace Arction.Wpf.ChartingMVVM
{
    [Flags]
    internal enum ModifierKeyFlags : int
    {
        None = 0,
        Shift = 1,
        Control = 2,
        Alt = 4,
        Other = 8,
    }
}
