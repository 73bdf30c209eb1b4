/*
 * Hosts the live and file head map views in one container and keeps them in step with shared
 * application state. When filtering or montage options change, it recomputes whether head maps can
 * be shown for the current output view and montage type, and republishes the explanatory message.
 * Chart style updates are forwarded to both child view models, and opening the container is logged
 * as a user action.
 */
using Zalbezo.CoreUtils.Helpers;
using Nordenix.Common.CascadeProcessing.Settings;
using Nordenix.Common.Scenarios.Helpers;
using Nordenix.Common.WPF.Models.Events;
using Nordenix.Common.WPF.ViewModels.Base;
using MelroTor.WPF.Interfaces;

namespace MelroTor.WPF.ViewModels.HeadMaps;

public class HeadMapContainerViewModel : BaseContainerViewModel<HeadMapsLiveViewModel, HeadMapsFileViewModel>, IAnalysisContainer
{
    public HeadMapContainerViewModel()
    {
        LogAnalysisWindowOpened();
    }

    public override string Header => "Head Map";

    /// <summary>
    /// The flag and the message are recomputed together from the current montage options; the
    /// message text is rebuilt on every call, whatever the flag turns out to be.
    /// </summary>
    protected override void UpdateAvailableMessage()
    {
        var outputView = ViewManager.MontageOptions.OutputSetting.OutputView.GetDescription();
        var montageType = ViewManager.MontageOptions.MontageType.GetDescription();

        IsAvailableForMontageTypeSelection =
            MontageHelper.IsAvailableHeadMap(ViewManager.MontageOptions.OutputSetting.OutputView,
                ViewManager.MontageOptions.MontageType);
        AvailableMessage = $"{outputView} Head maps not available in {montageType}";

        RaisePropertyChanged(nameof(AvailableMessage));
        RaisePropertyChanged(nameof(IsAvailableForMontageTypeSelection));
    }

    protected override void OnCommonInterComponentEvent(CommonInterComponentEventArgs eventArgs)
    {
        if (eventArgs.EventType == CommonInterComponentEventType.FilteringAndMontageOptionsChanged)
        {
            IsAvailableForMontageTypeSelection =
                MontageHelper.IsAvailableHeadMap(ViewManager.MontageOptions.OutputSetting.OutputView,
                    ViewManager.MontageOptions.MontageType);

            UpdateAvailableMessage();
            RaisePropertyChanged(nameof(IsAvailableForMontageTypeSelection));
        }

        switch (eventArgs.EventType)
        {
            case CommonInterComponentEventType.ChartStyleUpdated:

                // The payload is cast, so anything other than a ChartStyleDto
                // throws here.
                var chartStyleDto = (Nordenix.Arction.Control.Models.Dtos.ChartStyles.ChartStyleDto)eventArgs.Data;

                // Both children receive the same style object, so the file and live views are
                // styled alike.
                FileVM.UpdateChartStyle(chartStyleDto);
                LiveVM.UpdateChartStyle(chartStyleDto);
                break;
        }
    }

    public void LogAnalysisWindowOpened()
    {
        NordenixLogHelper.AddUserAction($"{Header} opened.");
    }
}
