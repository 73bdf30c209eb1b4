/*
 * Export file formats with lower-case Description text.
 */
using System.ComponentModel;

namespace Zalbezo.Common.DataTypes.Enums
{
    public enum FileFormat
    {
        [Description("xdf")] XDF = 0,
        [Description("csv")] CSV = 1
    }
}
