using System.ComponentModel;

namespace Zalbezo.Common.DataTypes.Enums
{
    /// <summary>
    /// Each Description is roughly the reciprocal of the cutoff in the name: 0.1 Hz is 10 seconds,
    /// and 0.6 Hz is shown as 1.70.
    /// </summary>
    public enum SmoothingFilterType
    {
        [Description("10.00 secs")] LPF10Hz_0p1Hz = 0,
        [Description("5.00 secs")] LPF10Hz_0p2Hz = 1,
        [Description("2.50 secs")] LPF10Hz_0p4Hz = 2,
        [Description("1.70 secs")] LPF10Hz_0p6Hz = 3,
        [Description("1.25 secs")] LPF10Hz_0p8Hz = 4,
        [Description("1.00 secs")] LPF10Hz_1Hz = 5,
        [Description("0.50 secs")] LPF10Hz_2Hz = 6,
        [Description("0.33 secs")] LPF10Hz_3Hz = 7,
        [Description("0.25 secs")] LPF10Hz_4Hz = 8
    }
}
