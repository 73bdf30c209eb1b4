/*
 * Measurement units; Undefined is 0 and displays as "...".
 */
using System.ComponentModel;

namespace Zalbezo.Common.DataTypes.Enums
{
    public enum MeasurementUnit
    {
        [Description("...")] Undefined = 0,
        [Description("µV")] MicroVolt = 1,
        [Description("cm")] Centimeters = 2
    }
}
