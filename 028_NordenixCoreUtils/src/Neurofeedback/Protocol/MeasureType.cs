/*
 * Neurofeedback measure kinds with display texts: surface and source variants of band power, power
 * ratio, connectivity and slow activity, plus PAC; None at zero has no Description.
 */
using System.ComponentModel;

namespace Nordenix.CoreUtils.Neurofeedback.Protocol
{
    public enum MeasureType
    {
        None = 0,

        [Description("Surface Band Power")]
        SurfaceBandPower = 1,
        [Description("Surface Power Ratio")]
        SurfacePowerRatio = 2,
        [Description("Surface Connectivity")]
        SurfaceConnectivity = 3,

        [Description("Source Band Power")]
        SourceBandPower = 4,
        [Description("Source Power Ratio")]
        SourcePowerRatio = 5,
        [Description("Source Connectivity")]
        SourceConnectivity = 6,

        /// <summary>
        /// The only member whose Description differs from its spaced-out name.
        /// </summary>
        [Description("Phase Amplitude Coupling (PAC)")]
        PAC = 7,

        [Description("Surface Slow Activity")]
        SurfaceSlowActivity = 8,

        [Description("Source Slow Activity")]
        SourceSlowActivity = 9

    }
}
