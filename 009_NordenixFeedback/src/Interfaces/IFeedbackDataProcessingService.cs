/*
 * Extends the common data processing contract with get and set pairs for the feedback EEG filter
 * type and the feedback EEG session type.
 */
using Nordenix.Arction.Control.Models.Enums;
using Nordenix.Common.WPF.Models.Enums;
using MelroTor.Presenter.Interfaces;

namespace Nordenix.Feedback.Interfaces
{
    public interface IFeedbackDataProcessingService : IDataProcessingService
    {
        FeedbackEEGFilterType GetFeedbackEEGFilterType();
        void SetFeedbackEEGFilterType(FeedbackEEGFilterType feedbackEEGFilterType);
        FeedbackEEGSessionType GetFeedbackEEGSessionType();
        void SetFeedbackEEGSessionType(FeedbackEEGSessionType feedbackEEGSessionType);
    }
}
