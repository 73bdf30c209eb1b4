namespace Nordenix.Arction.Control.Models.HeadMaps;

/// <summary>
/// Defines the set of custom head map.
/// Does NOT include z-scored head maps (see <see cref="CustomHeadMapSubType"/>)
/// </summary>
public enum CustomHeadMapType
{
    /// <summary>
    /// Each member is a kind of head map; the z-score variant comes from the subtype.
    /// </summary>
    AbsolutePowerBand,
    /// <summary>
    /// The digit pairs in the Hz names stand as they are and are not explained here.
    /// </summary>
    AbsolutePowerHz0112,
    AbsolutePowerHz1324,
    AbsolutePowerHz2536,
    AbsolutePowerHz3748,
    AbsolutePowerHz4960,
    RelativePower,
    PowerRatio,
    DeltaBased,
    ThetaBased,
    SourceBand
}
