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
        DeltaBasedRelativePower = 5,
        RelativeThetaBasedPower = 6,
        Absolute = AbsoluteBandPower,
        ABS = AbsoluteBandPower,
        AbsolutePower = AbsoluteBandPower,
        BandPower = AbsoluteBandPower,
        TotalPower = AbsoluteBandPower,
        Spectrum = AbsoluteBandPower,
        Relative = RelativeBandPower,
        PowerRatio = PowerRatios,
        BandRatioPower = PowerRatios,
        Maximum = PeakFrequency,
        [Description("Log Amplitude")] LogAmplitude = 7
    }
}
