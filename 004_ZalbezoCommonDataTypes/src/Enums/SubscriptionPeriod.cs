/*
 * Subscription lengths with ToolTip and Description text; the numeric value is a position, not a
 * year count, e.g. FiveYears is 4.
 */
using System.ComponentModel;
using Zalbezo.Common.DataTypes.Attributes;

namespace Zalbezo.Common.DataTypes.Enums
{
    public enum SubscriptionPeriod
    {
        [ToolTip("Trial")]
        [Description("Trial (1 Month)")]
        Trial = 0,

        [ToolTip("1 Year")]
        [Description("1 Year")]
        OneYear = 1,

        [ToolTip("2 Years")]
        [Description("2 Years")]
        TwoYears = 2,

        [ToolTip("3 Years")]
        [Description("3 Years")]
        ThreeYears = 3,

        [ToolTip("5 Years")]
        [Description("5 Years")]
        FiveYears = 4
    }
}
