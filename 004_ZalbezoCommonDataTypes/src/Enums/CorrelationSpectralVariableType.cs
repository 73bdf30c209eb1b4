/*
 * Correlation spectral variable kinds shown through their Description text.
 */
using System.ComponentModel;

namespace Zalbezo.Common.DataTypes.Enums
{
    /// <summary>
    /// SCC and PH share names with QEEGSpecialVariableType but hold 0 and 1 there versus 3 and 4,
    /// so casting between the enums by value mismatches.
    /// </summary>
    [TypeConverter(typeof(EnumDescriptionTypeConverter))]
    public enum CorrelationSpectralVariableType
    {
        [Description("SCC Spectral Correlation")] SCC = 0,
        [Description("PH Phase")]                 PH = 1,
        [Description("Asymmetry")]          Asymmetry = 2
    }
}
