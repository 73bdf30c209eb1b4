/*
 * Five named channels, numbered 0 to 4 in declaration order.
 */
namespace Zalbezo.Common.DataTypes.Devices.Emotiv
{
    public enum EmotivInsightChannel
    {
        AF3,
        AF4,
        T7,
        T8,
        Pz,
    }
}
