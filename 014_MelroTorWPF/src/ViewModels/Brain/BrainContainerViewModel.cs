/*
 * Container document for the brain model that pairs the live and file brain views and tracks
 * whether the current montage supports a 3-D brain map. Opening it logs a user action. Each
 * filtering-and-montage change recomputes availability and the message shown when the map is
 * unavailable.
 */
using Nordenix.Common.CascadeProcessing.Settings;
using Nordenix.Common.Scenarios.Helpers;
using Nordenix.Common.WPF.Models.Events;
using Nordenix.Common.WPF.ViewModels.Base;
using MelroTor.WPF.Interfaces;
using Zalbezo.CoreUtils.Helpers;

namespace MelroTor.WPF.ViewModels.Brain
{
    public class BrainContainerViewModel : BaseContainerViewModel<BrainModelLiveViewModel, BrainModelFileViewModel>, IAnalysisContainer
    {
        /// <summary>
        /// Name of the particular view that will be displayed in title bar and selector list.
        /// </summary>
        public override string Header => "Brain Model";

        public BrainContainerViewModel()
            : base()
        {
            LogAnalysisWindowOpened();
        }

        /// <summary>
        /// Update information about availability for montage and paradigm
        /// </summary>
        protected override void UpdateAvailableMessage()
        {
            // AvailableMessage is rebuilt on every call, whether or not the map is available. With
            // an output view described as X and a montage type described as Y, it reads "X Brain
            // 3-D model is not available in Y".
            string desc = ViewManager.MontageOptions.OutputSetting.OutputView.GetDescription();
            string montageTypeDesc = ViewManager.MontageOptions.MontageType.GetDescription();

            IsAvailableForMontageTypeSelection = MontageHelper.IsAvailableBrainMap(
                ViewManager.MontageOptions.OutputSetting.OutputView,
                ViewManager.MontageOptions.MontageType);

            AvailableMessage = desc + " Brain 3-D model is not available in " + montageTypeDesc;

            RaisePropertyChanged(nameof(IsAvailableForMontageTypeSelection));
            RaisePropertyChanged(nameof(AvailableMessage));
        }

        protected override void OnCommonInterComponentEvent(CommonInterComponentEventArgs eventArgs)
        {
            // Only filtering-and-montage changes affect availability, so all other common events
            // are ignored.
            if (eventArgs.EventType != CommonInterComponentEventType.FilteringAndMontageOptionsChanged)
            {
                return;
            }

            UpdateAvailableMessage();
            RaisePropertyChanged(nameof(IsAvailableForMontageTypeSelection));
        }

        public void LogAnalysisWindowOpened()
        {
            // Header here is "Brain Model", so the logged action reads "Brain Model opened.".
            NordenixLogHelper.AddUserAction($"{Header} opened.");
        }
    }
}
