/*
 * TBI phases numbered from 1, so default zero has no name.
 */
using System.ComponentModel;

namespace Zalbezo.Common.DataTypes.Enums
{
    public enum TBIPhase
    {
        [Description("Sub-Acute (<2 weeks)")] SubAcute = 1,
        [Description("Acute (<2 months)")] Acute = 2,
        [Description("Chronic phase (>= 2 months)")] Chronic = 3
    }
}
