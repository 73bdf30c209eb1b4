/*
 * Smoothing filter choices whose Description gives a time roughly the reciprocal of the frequency
 * in the name, e.g. FILTER_0_4HZ shows 2.50 secs and FILTER_4_0HZ shows 0.25 secs.
 */
using System.ComponentModel;

namespace Zalbezo.Common.DataTypes.Enums
{
    public enum SmoothingFilterType
    {
        [Description("10.00 secs")] FILTER_0_1HZ = 0,
        [Description("5.00 secs")] FILTER_0_2HZ = 1,
        [Description("2.50 secs")] FILTER_0_4HZ = 2,
        [Description("1.70 secs")] FILTER_0_6HZ = 3,
        [Description("1.25 secs")] FILTER_0_8HZ = 4,
        [Description("1.00 secs")] FILTER_1_0HZ = 5,
        [Description("0.50 secs")] FILTER_2_0HZ = 6,
        [Description("0.33 secs")] FILTER_3_0HZ = 7,
        [Description("0.25 secs")] FILTER_4_0HZ = 8
    }
}
