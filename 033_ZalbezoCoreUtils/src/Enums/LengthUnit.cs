/*
 * Units of length, with Centimeter as the default value 0.
 */
namespace Zalbezo.CoreUtils.Enums
{
    public enum LengthUnit
    {
        Centimeter,
        Inch,
        Millimeter
    }
}
