/*
 * Conditions an evaluation covers, with display texts; Neurofeedback displays as Zalbezo Feedback,
 * and Unknown is zero.
 */
using System.ComponentModel;

namespace Nordenix.CoreUtils.NFFile
{
    public enum EvaluatedCondition
    {
        [Description("Unknown")]
        Unknown = 0,
        [Description("Eyes Open")]
        EyesOpen = 1,
        [Description("Eyes Closed")]
        EyesClosed = 2,
        [Description("Zalbezo Feedback")]
        Neurofeedback = 3,
    }
}
