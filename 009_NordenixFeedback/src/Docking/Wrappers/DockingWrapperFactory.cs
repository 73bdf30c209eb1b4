/*
 * Chooses the docking wrapper for a page's view model. Each of the ten listed view model types
 * gets a DocumentWrapper, and any other type throws.
 */
using Nordenix.Common.WPF.Docking.Wrappers;
using Nordenix.Common.WPF.ViewModels.Base;
using Nordenix.Feedback.ViewModels;
using Nordenix.Feedback.ViewModels.Dashboard;
using Nordenix.Feedback.ViewModels.EEGPlot;
using Nordenix.Feedback.ViewModels.Feedback;
using System;

namespace Nordenix.Feedback.Docking.Wrappers
{
    public class DockingWrapperFactory
    {
        /// <summary>
        /// The checks compare exact runtime types, so a subclass of a listed view model does not
        /// match and falls through to the throw. A null argument fails at the first GetType call.
        /// </summary>
        public DockingWrapper Create(IDockingComponent documentComponent)
        {
            if(documentComponent.GetType() == typeof(DashboardContainerViewModel))
            {
                return new DocumentWrapper(documentComponent);
            }

            if (documentComponent.GetType() == typeof(LiveDashboardViewModel))
            {
                return new DocumentWrapper(documentComponent);
            }

            if (documentComponent.GetType() == typeof(OfflineDashboardViewModel))
            {
                return new DocumentWrapper(documentComponent);
            }

            if (documentComponent.GetType() == typeof(FeedbackEEGPlotContainerViewModel))
            {
                return new DocumentWrapper(documentComponent);
            }

            if (documentComponent.GetType() == typeof(FeedbackLiveEEGPlotViewModel))
            {
                return new DocumentWrapper(documentComponent);
            }

            if (documentComponent.GetType() == typeof(FeedbackOfflineEEGPlotViewModel))
            {
                return new DocumentWrapper(documentComponent);
            }

            if (documentComponent.GetType() == typeof(FeedbackContainerViewModel))
            {
                return new DocumentWrapper(documentComponent);
            }

            if (documentComponent.GetType() == typeof(LiveFeedbackViewModel))
            {
                return new DocumentWrapper(documentComponent);
            }

            if (documentComponent.GetType() == typeof(OfflineFeedbackViewModel))
            {
                return new DocumentWrapper(documentComponent);
            }

            if (documentComponent.GetType() == typeof(OptionsViewModel))
            {
                return new DocumentWrapper(documentComponent);
            }

            // Reached for any unlisted view model type. Initial layout loading in DockingAdapter
            // catches and logs it. During navigation, the adapter clears its pages and rethrows,
            // and FeedbackDockingLayout then shows an error message.
            throw new ArgumentOutOfRangeException();
        }
    }
}
