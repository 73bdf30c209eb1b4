/*
 * Two hypnogram file kinds.
 */
namespace Zalbezo.Common.DataTypes.Enums
{
    public enum MatHypnogramFileType
    {
        Bastianni = 0,
        Timna = 1
    }
}
