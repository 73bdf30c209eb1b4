/*
 * Cap connector kinds, implicitly numbered 0 to 4.
 */
namespace Zalbezo.Common.DataTypes.Enums
{
    public enum NordenixCapConnector
    {
        A,
        B,
        Standard,
        Magnet,
        Front10_10,
    }
}
