/*
 * Recording purposes spaced by ten, with None as 0 and shown as Nothing Selected.
 */
using System.ComponentModel;

namespace Zalbezo.Common.DataTypes.Enums
{
    public enum RecordingType
    {
        [Description("Nothing Selected")] None = 0,
        [Description("Pre-Treatment")] PreTreatment = 10,
        [Description("Post-Treatment")] PostTreatment = 20,
        [Description("Information Only")] InformationOnly = 30
    }
}
