/*
 * Shows a live combined spectrum: it listens to a view manager for spectrum results and for the
 * start of a recording, and forwards the accepted data, axis and channel names to SVM. A spectrum
 * update is used only if it was calculated with the view manager's current montage options. Axis
 * and channel names are re-applied whenever the incoming axis differs from the cached one, and the
 * power values are fed only while the chart is visible. Events from other components reset the
 * data, change trace thickness, or exchange channel visibilities. The settings service is resolved
 * in the constructor before any handler can read it.
 */
using System.Linq;
using Nordenix.CoreUtils.DataProcessing;
using Nordenix.CoreUtils.LiveRecording;
using Nordenix.Common.WPF.Interfaces;
using MelroTor.Scenarios.Recording;
using MelroTor.WPF.Models.Events;
using MelroTor.WPF.Models.ViewManagers;
using Zalbezo.CoreUtils.Helpers;
using Zalbezo.Common.DataTypes.Events;
using Nordenix.Common.WPF.Helpers;
using Prism.Ioc;

namespace MelroTor.WPF.ViewModels.Spectrums
{
	public class SpectrumLiveViewModel : SpectrumBaseViewModel<EEGLiveViewManager>, IChartStyleViewModel
	{
		private readonly ICommonSettingsService _settingsService;
		/// <summary>
		/// Last axis applied to SVM; null forces the next accepted update to be treated as a new
		/// axis.
		/// </summary>
		private SpectrumAxisInfo _axis;

		public override string Header => "Spectrum Analysis (Live)";

		public SpectrumLiveViewModel()
			: base(true)
		{
			_settingsService = ContainerLocator.Current.Resolve<ICommonSettingsService>();

			SVM.TraceThickness = _settingsService.CombinedSpectrumTraceThickness;
			SVM.ChannelNames = _getChannelNames();
			// Styles the chart from the currently selected schema before any data arrives.
			UpdateChartStyle(ViewManager.GetChartStyle().GetSelectedSchema().ChartProperty);
		}

		protected override void RegisterViewManagerEvents(bool shallUnRegister)
		{
			base.RegisterViewManagerEvents(shallUnRegister);

			// Adding and removing use the same two handler methods, so unregistering detaches
			// exactly what registering attached.
			if (shallUnRegister)
			{
				ViewManager.SpectrumUpdateEvent -= _viewManager_SpectrumUpdateEvent;
				ViewManager.RecordingStartedEvent -= _viewManager_RecordingStartedEvent;
			}
			else
			{
				ViewManager.SpectrumUpdateEvent += _viewManager_SpectrumUpdateEvent;
				ViewManager.RecordingStartedEvent += _viewManager_RecordingStartedEvent;
			}
		}

		private string[] _getChannelNames()
		{
			// Names come from the dictionary's values, in the order the dictionary enumerates
			// them.
			return ViewManager.GetChannelNames().Values.ToArray();
		}

		private void _viewManager_RecordingStartedEvent(object sender, RecordingStartedArgs e)
		{
			// With the cache cleared, the first update of a new recording re-applies axis and
			// names even if its axis compares equal to the old one.
			_axis = null;
		}

		private void _viewManager_SpectrumUpdateEvent(object sender, SpectrumUpdateArgs e)
		{
			// Results computed under other montage options, such as ones still arriving after a
			// montage change, are dropped before anything is touched.
			if(!e.IsCalculatedWith(ViewManager.MontageOptions)) return;

			// Axis and names are refreshed even while the chart is hidden, so they already match
			// when it becomes visible.
			if (_axis != e.Axis)
			{
				_axis = e.Axis;
				SVM.UpdateAxis(e.Axis);
				SVM.ChannelNames = _getChannelNames();
			}

			if (!SVM.IsChartVisible) return;
			SVM.FeedData(e.Power.ToList());
		}

		protected override void OnCommonInterComponentEvent(Nordenix.Common.WPF.Models.Events.CommonInterComponentEventArgs eventArgs)
		{
			base.OnCommonInterComponentEvent(eventArgs);

			if (eventArgs.EventType == Nordenix.Common.WPF.Models.Events.CommonInterComponentEventType.FilteringAndMontageOptionsChanged)
			{
				SVM.ChannelNames = _getChannelNames();
				// Names are re-read for the new montage, then null is fed, the same call made when
				// a document is opened.
				SVM.FeedData(null);
			}

			if (eventArgs.EventType == Nordenix.Common.WPF.Models.Events.CommonInterComponentEventType.CombinedSpectrumVisibilityChanged)
			{
				// The cast requires Data to be a ChannelVisibilityEventArgs for this event type;
				// any other object throws InvalidCastException.
				var args = (ChannelVisibilityEventArgs)eventArgs.Data;
				this.SVM.SetChannelVisibilities(args);
			}
			if (eventArgs.EventType == Nordenix.Common.WPF.Models.Events.CommonInterComponentEventType.CombinedSpectrumRequestChannelCheck)
			{
				// Answers the request by publishing the current visibilities under the
				// CombinedSpectrumVisibilityChanged event type.
				this.EventAggregator.PublishCommonInterComponentEvent(Nordenix.Common.WPF.Models.Events.CommonInterComponentEventType.CombinedSpectrumVisibilityChanged,
					new ChannelVisibilityEventArgs() { ChannelVisibilities = this.SVM.ChannelVisibilities });
			}
		}

		protected override void OnInterComponentEvent(InterComponentEventArgs eventArgs)
		{
			if (eventArgs.EventType == InterComponentEventType.DocumentOpened)
				SVM.FeedData(null);

			// Thickness is pushed only when the stored setting differs; if the setting holds a
			// fraction, the int cast truncates it, e.g. 2.5 becomes 2.
			if (eventArgs.EventType == InterComponentEventType.UpdateCombinedSpectrumOptions)
				if(SVM.TraceThickness != _settingsService.CombinedSpectrumTraceThickness)
					SVM.SetChannelThickness((int)_settingsService.CombinedSpectrumTraceThickness);

			if (eventArgs.EventType == InterComponentEventType.RecordingModeChanged)
			{
				// Data is unboxed as a bool; only a change to true resets the chart and its
				// maximum Y.
				if (!(bool) eventArgs.Data) return;

				SVM.Reset();
				SVM.ResetMaxY();
			}
		}

		public override void InvalidatePage()
		{
			base.InvalidatePage();
		}

		public override void Dispose()
		{
			base.Dispose();
			SVM.Dispose();
		}

		public override double MinRequiredTemplateWidth => 600;

		public override double MinRequiredTemplateHeight => 500;
	}
}
