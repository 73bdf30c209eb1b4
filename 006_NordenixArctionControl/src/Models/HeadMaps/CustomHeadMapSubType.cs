namespace Nordenix.Arction.Control.Models.HeadMaps;

using System.ComponentModel;

/// <summary>
/// Defines the subtypes of custom head maps.
/// </summary>
public enum CustomHeadMapSubType
{
    /// <summary>
    /// Band head maps with absolute amplitude values.
    /// </summary>
    [Description("Band Head Maps")]     Absolute,

    /// <summary>
    /// Z-scored head maps.
    /// </summary>
    [Description("Z-Score Head Maps")]  ZScore
}
