/*
 * Holds the string names used as navigation targets; the live and offline plot values carry a
 * Common prefix instead of the Feedback used in their member names.
 */
namespace Nordenix.Feedback.Controllers
{
    public class NavigationController
    {
        public NavigationController()
        {
        }

        public static string NavigateToOptions = "Options";
        public static string NavigateToDashboardContainer = "DashboardContainer";
        public static string NavigateToFeedbackEEGPlotContainer = "FeedbackEEGPlotContainer";
        public static string NavigateToFeedbackLiveEEGPlot = "CommonLiveEEGPlot";
        public static string NavigateToFeedbackOfflineEEGPlot = "CommonOfflineEEGPlot";
        public static string NavigateToFeedbackContainer = "FeedbackContainer";
    }
}
