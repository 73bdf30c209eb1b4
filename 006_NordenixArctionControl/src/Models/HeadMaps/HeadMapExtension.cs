/*
 * Converts a custom head map type to the HeadMapType value whose name matches its enum name.
 */
using Zalbezo.CoreUtils.Helpers;
using Nordenix.CoreUtils.PowerProcessing;

namespace Nordenix.Arction.Control.Models.HeadMaps{

public static class HeadMapExtension
{
    public static HeadMapType GetHeadMapType(this CustomHeadMapType type)
    {
        return EnumHelpers.ToEnum<HeadMapType>(type.ToString());
    }
}
}
