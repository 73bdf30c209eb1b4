/*
 * Explicit numbers fix the three baseline sources at 0, 1 and 2.
 */
using Nordenix.Common.WPF.Models.Enums;

namespace Nordenix.Feedback.Models.Enums
{
    public enum BaselineType
    {
        NewSession = 0,
        ExistingBaseline = 1,
        TemporaryRecording = 2
    }
}
