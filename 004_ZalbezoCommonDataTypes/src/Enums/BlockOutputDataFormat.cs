/*
 * Layouts for block output, numbered 0 to 2.
 */
namespace Zalbezo.Common.DataTypes.Enums
{
    public enum BlockOutputDataFormat
    {
        EachRowIsAChannel = 0,
        EachElementIsAChannel = 1,
        Scalar = 2,
    }
}
