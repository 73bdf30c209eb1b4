/*
 * Volume mapping mode, Auto or Manual.
 */
namespace Zalbezo.Common.DataTypes.Enums
{
    public enum VolumeMappingType
    {
        Auto = 0,
        Manual = 1
    }
}
