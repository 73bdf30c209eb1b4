/*
 * Holds the power spectral variable type for a power map; the default is absolute band power, and
 * DeepCopy returns a new instance carrying the same type.
 */
using System;
using Zalbezo.Common.DataTypes.Enums;

namespace MelroTor.Scenarios.DataProcessing;

public class PowerMapOptions
{
    public PowerSpectralVariableType Type { get; set; }

    public static PowerMapOptions GetDefaultOptions()
    {
        return new PowerMapOptions()
        {
            Type = PowerSpectralVariableType.AbsoluteBandPower
        };
    }

    public PowerMapOptions DeepCopy()
    {
        return new PowerMapOptions()
        {
            Type = this.Type
        };
    }
}
