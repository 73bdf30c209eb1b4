/*
 * Hit marker choice: None at 0 as the default, then Green and Red.
 */
using Arction.Wpf.ChartingMVVM;

namespace Arction.Wpf.ChartingMVVM
{
    internal enum HitMarkerKind : int
    {
        None = 0,
        Green = 1,
        Red = 2,
    }
}
