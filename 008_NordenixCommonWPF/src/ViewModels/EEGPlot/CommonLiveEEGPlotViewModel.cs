/*
 * Connects a live recording's view manager to an EEG graph view model and a timeline view model,
 * turning recording-start, signal and time events into chart updates. Signal batches are fed only
 * while the chart is visible. The first batch after recording start, after a chart refresh or
 * after the chart becomes visible again anchors the sample start time. The constructor wires the
 * graph's division, channel, marker and message events to settings, the event aggregator and the
 * view manager. RegisterViewManagerEvents attaches or detaches the recording handlers, and
 * inter-component events restyle, refilter or change channel visibility on the graph.
 */
using System;
using Nordenix.Arction.Control.Charts.Series.Models;
using Nordenix.Arction.Control.Models;
using Nordenix.Arction.Control.Models.Dtos.ChartStyles;
using Nordenix.Arction.Control.PolyGraph;
using Nordenix.Arction.Control.Timeline;
using Nordenix.Common.CascadeProcessing;
using Nordenix.Common.Scenarios.Helpers;
using Nordenix.Common.WPF.Helpers;
using Nordenix.Common.WPF.Interfaces;
using Nordenix.Common.WPF.Models.Events;
using Nordenix.Common.WPF.Models.ViewManagers.Base;
using Nordenix.Common.WPF.ViewModels.Base;
using Nordenix.CoreUtils.LiveRecording;
using Zalbezo.Common.DataTypes.Events;
using Zalbezo.Common.ViewModels.Base;
using Prism.Ioc;

namespace Nordenix.Common.WPF.ViewModels.EEGPlot
{
    public abstract class CommonLiveEEGPlotViewModel<TViewManager> : NordenixCommonDocumentComponent<TViewManager>,
        IChartStyleViewModel where TViewManager : LiveViewManager
    {
        /// <summary>
        /// Time of the last timeline band update, used to limit band updates to about once per
        /// second; reset to 0 when a recording starts.
        /// </summary>
        protected double LastTimeSec;
        /// <summary>
        /// Cleared on recording start, on chart refresh and while the chart is hidden; the next
        /// signal batch then calls SetSampleStartTime and sets it again. It is volatile so writes
        /// made on one thread are seen on another.
        /// </summary>
        private volatile bool _isSampleTimeAnchored;
        /// <summary>
        /// Makes UpdateMetaData do its work only once per instance.
        /// </summary>
        private bool _isUpdatedMetaData;
        private readonly ICommonSettingsService _settingsService;
        /// <summary>
        /// Remembered only to name the marker in the cancel message; cancelling does not clear it,
        /// so a second cancel shows the same name again.
        /// </summary>
        private PredefinedLiveMarkerDefinition _lastPlacedPredefinedMarker;

        public override string Header { get; } = "EEG Plot (Live)";
        public EEGGraphViewModel EEGVM { get; set; }
        public TimelineViewModel TLVM { get; set; }

        public CommonLiveEEGPlotViewModel() : this(false, null)
        {
        }

        /// <summary>
        /// When no sampling rate is given, ViewManager.SamplingRate is used, so the view manager
        /// must already be available here.
        /// </summary>
        public CommonLiveEEGPlotViewModel(bool initCleanChannels, int? samplingRate)
        {
            _settingsService = ContainerLocator.Container.Resolve<ICommonSettingsService>();
            if (!samplingRate.HasValue)
                samplingRate = ViewManager.SamplingRate;
            EEGVM = new EEGGraphViewModel(_settingsService.EEGTempDivision, _settingsService.EEGStartupScreenLength,
                samplingRate.Value, _settingsService.EEGTraceThickness, initCleanChannels);
            // Asks components for their current channel visibilities; replies arrive as
            // ChangeChannelVisibility events handled in OnCommonInterComponentEvent.
            PrismHelper.PublishCommonInterComponentEvent(EventAggregator,
                CommonInterComponentEventType.GetChannelVisibilities);

            EEGVM.DivisionChangedEvent += EegvmOnDivisionChangedEvent;
            EEGVM.DivisionResetEvent += EEGVMOnDivisionResetEvent;
            EEGVM.ChartMessageHandler += _chartMessageHandler;
            EEGVM.ChannelVisibilitiesChangedEvent += _channelVisibilitiesChangedEvent;
            EEGVM.SelectDeselectAllChannelsEvent += RVM_SelectDeselectAllChannelsEventHandler;
            EEGVM.PredefinedMarkerShortcutPressed += _predefinedMarkerShortcutHandler;
            EEGVM.PredefinedMarkerPositionSelected += _predefinedMarkerPositionSelectedHandler;
            EEGVM.PredefinedMarkerCancelRequested += _predefinedMarkerCancelRequestedHandler;

            TLVM = new TimelineViewModel();
            TLVM.TimeSelectedEvent += TimeSelectedEventHandler;
            TLVM.ChartMessageHandler += _chartMessageHandler;

            // Applies the selected schema's chart style; UpdateChartStyle also loads the channels.
            UpdateChartStyle(ViewManager.GetChartStyle().GetSelectedSchema().ChartProperty);
        }

        /// <summary>
        /// Called after a predefined marker has been successfully added.
        /// Derived classes can override this to perform additional actions (e.g., refresh logs).
        /// </summary>
        protected virtual void OnPredefinedMarkerAdded()
        {
            // Default: no-op. Override in derived classes if needed.
        }

        /// <summary>
        /// A shortcut places the marker at the current moment, so the confirmation uses an offset
        /// of 0 seconds.
        /// </summary>
        private void _predefinedMarkerShortcutHandler(object sender, PredefinedLiveMarkerDefinition definition)
        {
            ViewManager.AddPredefinedMarker(definition);
            _confirmPredefinedMarkerPlaced(definition, 0);
            OnPredefinedMarkerAdded();
        }

        private void _predefinedMarkerPositionSelectedHandler(object sender, PredefinedMarkerPositionSelectedEventArgs e)
        {
            ViewManager.AddPredefinedMarkerAtPosition(e.Definition, e.SecondsAgo);
            _confirmPredefinedMarkerPlaced(e.Definition, e.SecondsAgo);
            OnPredefinedMarkerAdded();
        }

        /// <summary>
        /// Works out the marker time as the graph position minus the offset, clamped at 0. For
        /// example, position 75 and offset 10 give 65 seconds, shown as "1:05". The m\:ss format
        /// shows only the minutes and seconds components of the TimeSpan.
        /// </summary>
        private void _confirmPredefinedMarkerPlaced(PredefinedLiveMarkerDefinition definition, double secondsAgo)
        {
            double time = Math.Max(0, EEGVM.CurrentXPosition - secondsAgo);
            string color = _settingsService.GetPredefinedMarkerColor(definition.Name, definition.Color);
            string timeStr = TimeSpan.FromSeconds(time).ToString(@"m\:ss");
            _lastPlacedPredefinedMarker = definition;
            EEGVM.ShowMarkerConfirmation(definition.Name + " added at " + timeStr, color, true);
        }

        /// <summary>
        /// The cancel request always goes to the view manager, but a message appears only after
        /// some marker has been placed. The message is grey and passes false where placement passes
        /// true.
        /// </summary>
        private void _predefinedMarkerCancelRequestedHandler(object sender, EventArgs e)
        {
            ViewManager.CancelLastPredefinedMarker();
            if (_lastPlacedPredefinedMarker != null)
            {
                EEGVM.ShowMarkerConfirmation(
                    _lastPlacedPredefinedMarker.Name + " cancelled", "#808080", false);
            }
        }

        protected virtual void RVM_SelectDeselectAllChannelsEventHandler(object sender, EventArgs e)
        {
            EEGVM.SelectDeselectAllChannels();
        }

        private void _channelVisibilitiesChangedEvent(object sender, ChannelVisibilityEventArgs e)
        {
            PrismHelper.PublishCommonInterComponentEvent(EventAggregator,
                CommonInterComponentEventType.ChangeChannelVisibility, e);
        }

        private void _chartMessageHandler(object sender, string e)
        {
            NordenixLogHelper.AddUserAction(e);
        }

        /// <summary>
        /// Restores the stored division both in the temporary setting and on the graph.
        /// </summary>
        private void EEGVMOnDivisionResetEvent(object sender, EventArgs e)
        {
            _settingsService.EEGTempDivision = _settingsService.EEGDivision;
            EEGVM.Division = _settingsService.EEGDivision;
        }

        /// <summary>
        /// Only the temporary division setting changes; the stored EEGDivision stays as it is.
        /// </summary>
        private void EegvmOnDivisionChangedEvent(object sender, double e)
        {
            _settingsService.EEGTempDivision = e;
        }

        public void SetChannels()
        {
            SetChannels(true);
        }

        /// <summary>
        /// includeHR is passed to the view manager to choose whether the heart-rate channel is
        /// included; the parameterless overload includes it.
        /// </summary>
        public void SetChannels(bool includeHR)
        {
            EEGVM.SetChannels(ViewManager.GetChannelWithColors(includeHR));
        }

        /// <summary>
        /// Moves playback and the chart's x-axis to the same selected time.
        /// </summary>
        private void TimeSelectedEventHandler(object sender, double e)
        {
            ViewManager.JumpToSpecificTimeInPlayback(e);
            EEGVM.SetXAxisPosition(e);
        }

        /// <summary>
        /// Resets the chart for a new recording and loads channels and the recording's sampling
        /// rate. Clearing the anchor makes the next signal batch set the sample start time.
        /// </summary>
        private void _viewManager_RecordingStartedEvent(object sender, RecordingStartedArgs e)
        {
            try
            {
                LastTimeSec = 0;
                _isSampleTimeAnchored = false;
                EEGVM.SetDefaults();
                SetChannels();
                EEGVM.SetXAxisPosition(0);
                EEGVM.UpdateMetaData(new ChartMetaData(e.SamplingRate, null));
            }
            catch (Exception)
            {
                throw;
            }
        }

        private void _viewManager_SignalUpdateEvent(object sender, SignalUpdateArgs e)
        {
            try
            {
                if (EEGVM == null) return;

                // While the chart is hidden, data is dropped and the anchor is cleared, so the
                // first batch after the chart shows again re-anchors the start time.
                if (!EEGVM.IsChartVisible)
                {
                    _isSampleTimeAnchored = false;
                    return;
                }

                if (!_isSampleTimeAnchored)
                {
                    EEGVM.SetSampleStartTime(e.Time);
                    _isSampleTimeAnchored = true;
                }

                // Heart-rate channel scales come from settings for each batch, so a change in
                // settings applies to the next batch.
                EEGVM.FeedData(new ChartData(e.Data, _settingsService.HRChannelScale,
                    _settingsService.HRBChannelScale));
            }
            catch (Exception)
            {
                System.Diagnostics.Debugger.Break();
                throw;
            }
        }

        /// <summary>
        /// A visible chart moves its axis; a hidden one only tracks the position without drawing.
        /// </summary>
        private void _viewManager_TimeUpdateEvent(object sender, RecordingTimeArgs e)
        {
            double currentTimeSec = e.Seconds;
            if (EEGVM != null)
            {
                if (EEGVM.IsChartVisible)
                {
                    EEGVM.SetXAxisPosition(currentTimeSec);
                }
                else
                {
                    EEGVM.TrackXPosition(currentTimeSec);
                }
            }
            // Updates the timeline band at most once per second of recording time. With last 10.0,
            // current 10.6 is skipped and 11.0 sets the band maximum and LastTimeSec to 11. A time
            // below LastTimeSec gives a negative difference and no update.
            if (currentTimeSec- LastTimeSec >= 1)
            {
                TLVM?.SetBandMax(currentTimeSec);
                LastTimeSec = currentTimeSec;
            }
        }

        /// <summary>
        /// Does nothing more when the component is unavailable; otherwise metadata is loaded at
        /// most once and the channels are reloaded on each call.
        /// </summary>
        public override void InvalidatePage()
        {
            base.InvalidatePage();
            if (!IsComponentAvailable) return;
            
            UpdateMetaData();
            SetChannels();
        }

        /// <summary>
        /// If a recording is already running, its start event is replayed so that a page opened
        /// mid-recording gets defaults and the sampling rate. The flag is set even when there is no
        /// current recording, so the replay is tried only once.
        /// </summary>
        private void UpdateMetaData()
        {
            if (_isUpdatedMetaData) return;

            if (EEGVM == null) return;
            var recordingStartedArgs = ViewManager.CurrentRecording;
            if (recordingStartedArgs != null)
                _viewManager_RecordingStartedEvent(null, recordingStartedArgs); //sample rate

            _isUpdatedMetaData = true;
        }
        
        /// <summary>
        /// The anchor is cleared only after the refresh completes, so the next signal batch
        /// re-anchors against the refreshed chart.
        /// </summary>
        private async void _refreshChart()
        {
            await EEGVM.RefreshChartAsync();
            _isSampleTimeAnchored = false;
        }

        /// <summary>
        /// Each event type is checked separately, and the data payload is cast to the type that
        /// goes with its event.
        /// </summary>
        protected override void OnCommonInterComponentEvent(CommonInterComponentEventArgs eventArgs)
        {
            if (eventArgs.EventType == CommonInterComponentEventType.FilteringAndMontageOptionsChanged)
            {
                EEGVM.SetChannels(ViewManager.GetChannelWithColors());

                // Starts the refresh without waiting for it; channels were already replaced before
                // it runs.
                _refreshChart();
            }

            if (eventArgs.EventType == CommonInterComponentEventType.ChartStyleUpdated)
            {
                var chartStyleDto = (ChartStyleDto)eventArgs.Data;
                EEGVM.UpdateChartStyle(chartStyleDto);
            }

            if (eventArgs.EventType == CommonInterComponentEventType.UpdateEEGChannelOptions)
            {
                // Thickness is set only when it differs from the setting; the setting is cast to
                // int.
                if (EEGVM.ChartViewModel.TraceThickness != _settingsService.EEGTraceThickness)
                    EEGVM.ChartViewModel.SetChannelThickness((int)_settingsService.EEGTraceThickness);
            }

            if (eventArgs.EventType == CommonInterComponentEventType.ChangeChannelVisibility)
            {
                var vis = (ChannelVisibilityEventArgs)eventArgs.Data;
                EEGVM.ChartViewModel.SetChannelVisibilities(vis);
            }

            // Answers a visibility request by publishing this graph's current channel
            // visibilities.
            if (eventArgs.EventType == CommonInterComponentEventType.GetChannelVisibilities)
            {
                PrismHelper.PublishCommonInterComponentEvent(EventAggregator,
                    CommonInterComponentEventType.ChangeChannelVisibility,
                    new ChannelVisibilityEventArgs { ChannelVisibilities = EEGVM.ChartViewModel.ChannelVisibilities });
            }
        }

        /// <summary>
        /// The base class registers its own handlers first; the flag chooses between detaching and
        /// attaching the three recording handlers.
        /// </summary>
        protected override void RegisterViewManagerEvents(bool shallUnRegister)
        {
            base.RegisterViewManagerEvents(shallUnRegister);
            if (shallUnRegister)
            {
                ViewManager.SignalUpdateEvent -= _viewManager_SignalUpdateEvent;
                ViewManager.TimeUpdateEvent -= _viewManager_TimeUpdateEvent;
                ViewManager.RecordingStartedEvent -= _viewManager_RecordingStartedEvent;
            }
            else
            {
                ViewManager.SignalUpdateEvent += _viewManager_SignalUpdateEvent;
                ViewManager.TimeUpdateEvent += _viewManager_TimeUpdateEvent;
                ViewManager.RecordingStartedEvent += _viewManager_RecordingStartedEvent;
            }
        }

        /// <summary>
        /// Detaches the marker and time-selection handlers before disposing the timeline and graph
        /// view models.
        /// </summary>
        public override void Dispose()
        {
            base.Dispose();
            EEGVM.PredefinedMarkerShortcutPressed -= _predefinedMarkerShortcutHandler;
            EEGVM.PredefinedMarkerPositionSelected -= _predefinedMarkerPositionSelectedHandler;
            EEGVM.PredefinedMarkerCancelRequested -= _predefinedMarkerCancelRequestedHandler;
            TLVM.TimeSelectedEvent -= TimeSelectedEventHandler;
            TLVM.Dispose();
            EEGVM.Dispose();
        }

        /// <summary>
        /// Minimum template size this component requires: 600 wide, 500 high.
        /// </summary>
        public override double MinRequiredTemplateWidth => 600;

        public override double MinRequiredTemplateHeight => 500;

        /// <summary>
        /// Channels are reloaded after the style is applied.
        /// </summary>
        public void UpdateChartStyle(ChartStyleDto styleDto)
        {
            EEGVM.UpdateChartStyle(styleDto);
            SetChannels();
        }
    }
}
