/*
 * Hosts the live and the file spectrum views under one "Combined Spectrum Analysis" header and
 * logs when the container opens. The container passes chart-style events on to both child views.
 * It also works out whether the current output view can be shown for the selected montage type,
 * and exposes the result as a flag and a readable message for binding.
 */
namespace MelroTor.WPF.ViewModels.Spectrums
{
    #region Using Directives

    using Nordenix.Common.CascadeProcessing.Settings;
    using Nordenix.Common.Scenarios.Helpers;
    using Nordenix.Common.WPF.Models.Events;
    using Nordenix.Common.WPF.ViewModels.Base;
    using MelroTor.WPF.Interfaces;
    #endregion

    public class SpectrumContainerViewModel : BaseContainerViewModel<SpectrumLiveViewModel, SpectrumFileViewModel>, IAnalysisContainer
    {
        #region Constructors and Destructors
        /// <summary>
        /// Logging at construction works because Header is a constant override that needs no
        /// instance state.
        /// </summary>
        public SpectrumContainerViewModel()
        {
            LogAnalysisWindowOpened();
        }
        #endregion
        public void LogAnalysisWindowOpened()
        {
            NordenixLogHelper.AddUserAction(Header + " opened.");
        }
        public override string Header => "Combined Spectrum Analysis";
        /// <summary>
        ///     The on inter component event.
        /// </summary>
        /// <param name="eventArgs">
        ///     The event type.
        /// </param>
        protected override void OnCommonInterComponentEvent(CommonInterComponentEventArgs eventArgs)
        {
            base.OnCommonInterComponentEvent(eventArgs);
            switch (eventArgs.EventType)
            {
                // Sends the same style to both the file and the live views; Data must hold a
                // ChartStyleDto, or the cast throws.
                case CommonInterComponentEventType.ChartStyleUpdated:
                    {
                        var args = (Nordenix.Arction.Control.Models.Dtos.ChartStyles.ChartStyleDto)eventArgs.Data;
                        FileVM.UpdateChartStyle(args);
                        LiveVM.UpdateChartStyle(args);
                        break;
                    }
            }
        }

        /// <summary>
        /// Recomputes availability from the current montage options and rebuilds the message text
        /// that the view binds to.
        /// </summary>
        protected override void UpdateAvailableMessage()
        {
            // The raw view is available only for montage types that MontageHelper accepts; every
            // other output view counts as available whatever the montage.
            if (ViewManager.MontageOptions.OutputSetting.OutputView == Nordenix.Common.CascadeProcessing.ChannelViewType.ViewRaw) 
            {
                IsAvailableForMontageTypeSelection = MontageHelper.IsViewRawAvailable(ViewManager.MontageOptions.MontageType);
            }
            else
            {
                IsAvailableForMontageTypeSelection = true;
            }
            
            // Uses the enum descriptions rather than the member names, so the message shows
            // display text.
            var currentView = Zalbezo.CoreUtils.Helpers.EnumHelpers.GetDescription(ViewManager.MontageOptions.OutputSetting.OutputView);
            var montageType = Zalbezo.CoreUtils.Helpers.EnumHelpers.GetDescription(ViewManager.MontageOptions.MontageType);

            // For example, a raw view with a montage type that does not support it gives "<view
            // description> Combined Spectrums are NOT available in <montage description>".
            AvailableMessage = IsAvailableForMontageTypeSelection ? $"{currentView} Combined Spectrums are available in {montageType}" : $"{currentView} Combined Spectrums are NOT available in {montageType}";

            // Both properties are raised, because bindings can depend on the text and on the flag
            // separately.
            RaisePropertyChanged(nameof(AvailableMessage));
            RaisePropertyChanged(nameof(IsAvailableForMontageTypeSelection));
        }




    }
}
