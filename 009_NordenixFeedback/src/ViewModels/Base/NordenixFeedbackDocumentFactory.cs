/*
 * Maps a string identifier to a feedback view model type and builds an instance of it.
 * GetViewModelType checks a fixed chain of identifiers, and the first match wins. The container
 * view models match either a NavigationController navigation constant or their class name. The
 * live and offline view models match only their class name. Both Create overloads end in
 * Create(Type), which builds the instance through its parameterless constructor. It returns the
 * instance as a document component when the type is one, and otherwise as a docking component.
 */
using Nordenix.Common.WPF.ViewModels.Base;
using Nordenix.Feedback.Controllers;
using Nordenix.Feedback.ViewModels.Dashboard;
using Nordenix.Feedback.ViewModels.EEGPlot;
using Nordenix.Feedback.ViewModels.Feedback;
using System;

namespace Nordenix.Feedback.ViewModels.Base
{
    public class NordenixFeedbackDocumentFactory
    {
        public static Type GetViewModelType(string typeIdentifier)
        {
            // The match uses C# string ==, which is ordinal and case-sensitive, so
            // "optionsviewmodel" would not match. A null identifier matches nothing and ends in
            // the ArgumentException below.
            if (typeIdentifier == NavigationController.NavigateToOptions || typeIdentifier == typeof(OptionsViewModel).Name)
            {
                return typeof(OptionsViewModel);
            }

            if (typeIdentifier == NavigationController.NavigateToDashboardContainer || typeIdentifier == typeof(DashboardContainerViewModel).Name)
            {
                return typeof(DashboardContainerViewModel);
            }

            if (typeIdentifier == typeof(LiveDashboardViewModel).Name)
            {
                return typeof(LiveDashboardViewModel);
            }

            if (typeIdentifier == typeof(OfflineDashboardViewModel).Name)
            {
                return typeof(OfflineDashboardViewModel);
            }

            if (typeIdentifier == NavigationController.NavigateToFeedbackEEGPlotContainer || typeIdentifier == typeof(FeedbackEEGPlotContainerViewModel).Name)
            {
                return typeof(FeedbackEEGPlotContainerViewModel);
            }

            if (typeIdentifier == typeof(FeedbackLiveEEGPlotViewModel).Name)
            {
                return typeof(FeedbackLiveEEGPlotViewModel);
            }

            if (typeIdentifier == typeof(FeedbackOfflineEEGPlotViewModel).Name)
            {
                return typeof(FeedbackOfflineEEGPlotViewModel);
            }

            if (typeIdentifier == NavigationController.NavigateToFeedbackContainer || typeIdentifier == typeof(FeedbackContainerViewModel).Name)
            {
                return typeof(FeedbackContainerViewModel);
            }

            if (typeIdentifier == typeof(LiveFeedbackViewModel).Name)
            {
                return typeof(LiveFeedbackViewModel);
            }

            if (typeIdentifier == typeof(OfflineFeedbackViewModel).Name)
            {
                return typeof(OfflineFeedbackViewModel);
            }

            // Reached by any identifier not matched above, such as "LiveDashboard" without the
            // ViewModel suffix.
            throw new ArgumentException($"{typeIdentifier} is not an identifier of any NordenixViewModelBase type");
        }

        public static IDockingComponent Create(string typeIdentifier)
        {
            // Throws ArgumentException for an unknown identifier before anything is created.
            var type = GetViewModelType(typeIdentifier);

            return Create(type);
        }

        public static IDockingComponent Create(Type type)
        {
            // Document components are tried first and returned as such; any other type falls
            // through to a second CreateInstance below.
            if (typeof(IDocumentComponent).IsAssignableFrom(type))
            {
                // Activator.CreateInstance throws when the type has no public parameterless
                // constructor.
                var instance = Activator.CreateInstance(type) as IDocumentComponent;

                if (instance != null)
                {
                    return instance;
                }
            }

            // For a type that implements neither interface, the as-cast gives null and the
            // exception below is thrown. For example, Create(typeof(string)) gets here and fails.
            var dockingInstance = Activator.CreateInstance(type) as IDockingComponent;

            if (dockingInstance == null)
            {
                throw new Exception($"{type.Name} is not of type NordenixViewModelBase");
            }

            return dockingInstance;
        }
    }
}
