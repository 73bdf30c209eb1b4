/*
 * Labels a feedback EEG recording as the baseline or a session, with Description text for display.
 */
using System.ComponentModel;

namespace Nordenix.Common.WPF.Models.Enums
{
    public enum FeedbackEEGSessionType
    {
        [Description("Baseline")] Baseline,
        [Description("Session")] Session
    }
}
