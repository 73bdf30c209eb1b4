/*
 * Hosts the dashboard screen as a container that pairs a live and an offline dashboard ViewModel.
 * It shows the header "Dashboard" and invalidates its page once, when it is constructed.
 */
using Nordenix.Arction.Control.PolyGraph;
using Nordenix.Common.WPF.ViewModels.Base;
using System.Windows.Threading;

namespace Nordenix.Feedback.ViewModels.Dashboard;

public class DashboardContainerViewModel : BaseContainerViewModel<LiveDashboardViewModel, OfflineDashboardViewModel>
{
    #region Public

    /// <summary>
    /// Header text for this ViewModel
    /// </summary>
    public override string Header => "Dashboard";

    #endregion

    #region Constructors

    /// <summary>
    /// Constructor
    /// </summary>
    public DashboardContainerViewModel()
    {
        InvalidatePage();
    }

    #endregion
}
