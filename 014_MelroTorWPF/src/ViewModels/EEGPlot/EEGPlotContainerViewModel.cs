/*
 * Hosts the live and offline EEG plot view models under a fixed "EEG Plot" header. It forwards
 * chart style changes to both of them and decides, from the montage options, whether the plot can
 * be shown and which message explains why not.
 */
using Zalbezo.CoreUtils.Helpers;
using Nordenix.Arction.Control.Models.Dtos.ChartStyles;
using Nordenix.Common.CascadeProcessing;
using Nordenix.Common.CascadeProcessing.Settings;
using Nordenix.Common.WPF.Helpers;
using Nordenix.Common.WPF.Models.Events;
using Nordenix.Common.WPF.ViewModels.Base;
using MelroTor.WPF.Helpers;
using MelroTor.WPF.Models.ViewManagers.EEG;

namespace MelroTor.WPF.ViewModels.EEGPlot
{
    public class EEGPlotContainerViewModel : BaseContainerViewModel<EEGLiveEEGPlotViewModel, EEGOfflineEEGPlotViewModel>
    {
        #region PROPERTIES

        public override string Header
        {
            get
            {
                return "EEG Plot";
            }
        }

        #endregion

        #region METHODS

        protected override void OnCommonInterComponentEvent(CommonInterComponentEventArgs eventArgs)
        {
            // The base handler runs first, so its handling of a message happens before the style
            // is forwarded.
            base.OnCommonInterComponentEvent(eventArgs);

            #region INCOMING COMMON EVENTS

            if (eventArgs.EventType == CommonInterComponentEventType.ChartStyleUpdated)
            {
                ChartStyleDto item = (ChartStyleDto)eventArgs.Data;
                // The same style object goes to both the offline and the live view model.
                FileVM.UpdateChartStyle(item);
                LiveVM.UpdateChartStyle(item);
            }

            #endregion
        }

        protected override void UpdateAvailableMessage()
        {
            // For any output view other than raw, montage selection is allowed and the base
            // availability message is left untouched.
            if (ViewManager.MontageOptions.OutputSetting.OutputView != ChannelViewType.ViewRaw)
            {
                IsAvailableForMontageTypeSelection = true;
                RaisePropertyChanged(nameof(IsAvailableForMontageTypeSelection));
            }
            else
            {
                // The base method runs first; its availability result is then overwritten by the
                // raw-view check for the current montage type.
                base.UpdateAvailableMessage();

                string viewType = EnumHelpers.GetDescription(ViewManager.MontageOptions.OutputSetting.OutputView);
                string mType = EnumHelpers.GetDescription(ViewManager.MontageOptions.MontageType);

                IsAvailableForMontageTypeSelection = MontageHelper.IsViewRawAvailable(ViewManager.MontageOptions.MontageType);
                // The text is built from the enum descriptions of the output view and the montage
                // type.
                AvailableMessage = $"{viewType} EEG Plot is not available in {mType}";

                RaisePropertyChanged(nameof(IsAvailableForMontageTypeSelection));
                RaisePropertyChanged(nameof(AvailableMessage));
            }
        }

        #endregion
        
    }
}
