/*
 * Kinds of color map. The values start at 1, and ColorMapBase stores one.
 */
namespace Zalbezo.Common.WPF.ColorHelpers
{
    public enum ColorMapType
    {
        BlueRedYellow = 1,
        WarmSaturatedMap = 2,
        RedToGreenGradient = 3,
        Jet = 4
    }
}
