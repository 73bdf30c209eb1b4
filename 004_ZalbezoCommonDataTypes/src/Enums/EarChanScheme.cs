/*
 * Ear channel schemes, numbered 0 to 3.
 */
namespace Zalbezo.Common.DataTypes.Enums
{
    public enum EarChanScheme
    {
        NoEarChannel = 0,
        A1Channel = 1,
        A2Channel = 2,
        DoubleEarChannel = 3
    }
}
