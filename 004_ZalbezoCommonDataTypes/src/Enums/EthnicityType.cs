/*
 * Ethnicity values spaced by ten, with NotAvailable as 0 and display text in Description.
 */
using System.ComponentModel;

namespace Zalbezo.Common.DataTypes.Enums
{
    public enum EthnicityType
    {
        [Description("N/A")] NotAvailable = 0,
        [Description("Caucasian")] Caucasian = 10,
        [Description("African American")] AfricanAmerican = 20,
        [Description("Asian")] Asian = 30,
        [Description("Hispanic")] Hispanic = 40,
        [Description("Pacific Islander")] PacificIslander = 50,
        [Description("Native American")] NativeAmerican = 60,
        [Description("Other")] Other = 70
    }
}
