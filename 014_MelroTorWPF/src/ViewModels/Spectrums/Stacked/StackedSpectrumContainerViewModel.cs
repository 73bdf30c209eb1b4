/*
 * Hosts a live and a file stacked spectrum view model and logs a user action when it is created. A
 * chart style change is forwarded to both of them. It also works out whether stacked spectrums can
 * be shown for the current output view and montage type, and exposes that result as a flag and a
 * message.
 */
using System.Windows;
using System.Windows.Controls;
using Nordenix.Arction.Control.Models.Dtos.ChartStyles;
using Nordenix.Arction.Control.RealtimeSpectrum;
using Nordenix.Common.CascadeProcessing;
using Nordenix.Common.CascadeProcessing.Settings;
using Nordenix.Common.Scenarios.Helpers;
using Nordenix.Common.WPF.Models.Events;
using Nordenix.Common.WPF.ViewModels.Base;
using MelroTor.WPF.Interfaces;
using Zalbezo.CoreUtils.Helpers;

namespace MelroTor.WPF.ViewModels.Spectrums.Stacked
{
	public class StackedSpectrumContainerViewModel : BaseContainerViewModel<StackedSpectrumLiveViewModel, StackedSpectrumFileViewModel>, IAnalysisContainer
	{
		public override string Header =>"Stacked Spectrum Analysis";

		public StackedSpectrumContainerViewModel()
		{
			LogAnalysisWindowOpened();
		}
		public void LogAnalysisWindowOpened()
		{
			NordenixLogHelper.AddUserAction($"{Header} opened.");
		}
		protected override void OnCommonInterComponentEvent(CommonInterComponentEventArgs eventArgs)
		{
			base.OnCommonInterComponentEvent(eventArgs);

			if (eventArgs.EventType == CommonInterComponentEventType.ChartStyleUpdated)
			{
				// The cast requires Data to be a ChartStyleDto for this event type; both view
				// models receive the same object.
				var dto = (ChartStyleDto)eventArgs.Data;
				FileVM.UpdateChartStyle(dto);
				LiveVM.UpdateChartStyle(dto);
			}
		}

		protected override void UpdateAvailableMessage()
		{
			// A raw view depends on whether the montage type supports raw viewing; every other
			// output view counts as available.
			if (ViewManager.MontageOptions.OutputSetting.OutputView == ChannelViewType.ViewRaw)
			{
				IsAvailableForMontageTypeSelection = MontageHelper.IsViewRawAvailable(ViewManager.MontageOptions.MontageType);
			}
			else
			{
				IsAvailableForMontageTypeSelection = true;
			}

			var viewName = EnumHelpers.GetDescription(ViewManager.MontageOptions.OutputSetting.OutputView);
			var montageType = EnumHelpers.GetDescription(ViewManager.MontageOptions.MontageType);
			// The message joins the descriptions of the view and the montage type, e.g. "X Stacked
			// Spectrums are NOT available in Y".
			AvailableMessage = IsAvailableForMontageTypeSelection ?
				$"{viewName} Stacked Spectrums are available in {montageType}" :
				$"{viewName} Stacked Spectrums are NOT available in {montageType}";
			// Both properties are raised so bindings pick up the new message and flag together.
			RaisePropertyChanged(nameof(AvailableMessage));
			RaisePropertyChanged(nameof(IsAvailableForMontageTypeSelection));
		}
	}
}
