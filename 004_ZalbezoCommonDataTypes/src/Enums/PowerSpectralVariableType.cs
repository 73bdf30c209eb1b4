/*
 * Power spectral variable kinds shown through their Description text via the type converter.
 */
using System.ComponentModel;

namespace Zalbezo.Common.DataTypes.Enums
{
    [TypeConverter(typeof(EnumDescriptionTypeConverter))]
    public enum PowerSpectralVariableType
    {
        [Description("Absolute Band Power")] AbsoluteBandPower = 0,
        [Description("Relative Band Power")] RelativeBandPower = 1,
        [Description("Peak Frequency")] PeakFrequency = 2,
        [Description("Power Ratios")] PowerRatios = 3,
        [Description("MTDX")] MTDX = 4,
        /// <summary>
        /// Values 5 and 6 carry no Description attribute.
        /// </summary>
        DeltaBasedRelativePower = 5,
        RelativeThetaBasedPower = 6,
        [Description("Log Amplitude")] LogAmplitude = 7
    }
}
