/*
 * Lists the three dashboard steps in declared order, numbered 0 to 2.
 */
namespace Nordenix.Feedback.Models.Enums
{
    public enum FeedbackDashboardStep
    {
        Protocol,
        Baseline,
        Session
    }
}
