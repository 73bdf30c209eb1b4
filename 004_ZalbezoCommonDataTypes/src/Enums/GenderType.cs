/*
 * Gender values, NotSpecified being 2.
 */
namespace Zalbezo.Common.DataTypes.Enums
{
    public enum GenderType
    {
        Female = 0,
        Male = 1,
        NotSpecified = 2
    }
}
