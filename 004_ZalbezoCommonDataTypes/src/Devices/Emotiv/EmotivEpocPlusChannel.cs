/*
 * Fourteen named channels, numbered 0 to 13 in declaration order.
 */
namespace Zalbezo.Common.DataTypes.Devices.Emotiv
{
    public enum EmotivEpocPlusChannel
    {
        AF3, F7, F3, FC5, T7, P7,
        O1, O2,
        P8, T8, FC6, F4, F8, AF4
    }
}
