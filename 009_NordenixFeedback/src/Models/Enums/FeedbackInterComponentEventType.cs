/*
 * Names the event kinds passed between components: channel loading, EEG filter and session type
 * changes, plot invalidation, session loading and settings updates.
 */
namespace Nordenix.Feedback.Models.Enums
{
    public enum FeedbackInterComponentEventType
    {
        ChannelsLoaded,
        FeedbackEEGFilterTypeSelectionChanged,
        FeedbackEEGSessionTypeSelectionChanged,
        ChangeFeedbackEEGSessionTypeSelectionTo,
        InvalidateEEGPlot,
        LoadingSession,
        SessionSettingsUpdated
    }
}
