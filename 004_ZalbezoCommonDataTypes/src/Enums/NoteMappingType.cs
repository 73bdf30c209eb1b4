/*
 * Note mapping mode, Auto or Manual.
 */
namespace Zalbezo.Common.DataTypes.Enums
{
    public enum NoteMappingType
    {
        Auto = 0,
        Manual = 1
    }
}
