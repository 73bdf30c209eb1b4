/*
 * A container view model that pairs a live and an offline feedback view under the header
 * "Feedback". When a feedback chart style update arrives, it sends the new style to both child
 * views.
 */
using Nordenix.Common.WPF.Models.Events;
using Nordenix.Common.WPF.ViewModels.Base;
using Nordenix.Arction.Control.Models.Dtos.ChartStyles;


namespace Nordenix.Feedback.ViewModels.Feedback
{
    public class FeedbackContainerViewModel : BaseContainerViewModel<LiveFeedbackViewModel, OfflineFeedbackViewModel>
    {
        public override string Header => "Feedback";

        public FeedbackContainerViewModel()
        {
            InvalidatePage();
        }

        protected override void OnCommonInterComponentEvent(CommonInterComponentEventArgs eventArgs)
        {
            base.OnCommonInterComponentEvent(eventArgs);

            if (eventArgs.EventType == CommonInterComponentEventType.FeedbackChartStyleUpdated)
            {
                // The event data is cast to ChartStyleDto. A payload of any other type throws
                // InvalidCastException before either child is updated.
                var chartDto = (ChartStyleDto)eventArgs.Data;
                FileVM.UpdateChartStyle(chartDto);
                LiveVM.UpdateChartStyle(chartDto);
            }
        }

    }
}
