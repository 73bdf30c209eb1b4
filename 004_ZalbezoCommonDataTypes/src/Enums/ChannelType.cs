/*
 * Kinds of recorded signal channel, with Other as value 8.
 */
namespace Zalbezo.Common.DataTypes.Enums
{
    public enum ChannelType
    {
        EEG = 0,
        EMG = 1,
        EOG = 2,
        ECG = 3,
        HR = 4,
        Temperature = 5,
        Acc = 6,
        LMA = 7,
        Other = 8
    }
}
