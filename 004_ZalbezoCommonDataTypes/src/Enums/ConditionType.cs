/*
 * Recording condition codes 0x0A and 0x14, shown through Description.
 */
using System.ComponentModel;

namespace Zalbezo.Common.DataTypes.Enums
{
    public enum ConditionType
    {
        [Description("Eyes Open")]   EyesOpen = 0x0A,
        [Description("Eyes Closed")] EyesClosed = 0x14
    }
}
