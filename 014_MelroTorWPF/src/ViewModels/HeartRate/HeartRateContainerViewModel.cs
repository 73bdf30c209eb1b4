/*
 * Container view model for the "Heart Rate" analysis, whose base class pairs a
 * HeartRateLiveViewModel with a HeartRateFileViewModel; constructing it logs "Heart Rate opened."
 * as a user action, built from Header.
 */
using Nordenix.Common.Scenarios.Helpers;
using Nordenix.Common.WPF.ViewModels.Base;
using MelroTor.WPF.Controllers;
using MelroTor.WPF.Helpers;
using MelroTor.WPF.Interfaces;

namespace MelroTor.WPF.ViewModels.HeartRate
{
    public class HeartRateContainerViewModel : BaseContainerViewModel<HeartRateLiveViewModel, HeartRateFileViewModel>, IAnalysisContainer
    {
        public override string Header => "Heart Rate";

        public HeartRateContainerViewModel()
        {
            LogAnalysisWindowOpened();
        }

        public void LogAnalysisWindowOpened()
        {
            NordenixLogHelper.AddUserAction($"{Header} opened.");
        }
    }

}
