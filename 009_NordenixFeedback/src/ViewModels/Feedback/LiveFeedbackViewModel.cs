/*
 * A live neurofeedback view model that drives a feedback graph and a timeline from view-manager
 * events. The constructor resolves the settings and recording services, then builds the graph from
 * user settings and from the view manager's protocol ranges and sampling rate. It then applies the
 * current chart style and protocol. Data events push values, the trim range and the X position
 * into the graph, and move the timeline band forward. State events either replace the protocol
 * ranges or reset the timeline. A time picked on the timeline seeks the playback and moves the
 * graph. Chart messages from both children are logged as user actions.
 */
using Nordenix.Arction.Control.Models;
using Nordenix.CoreUtils.Neurofeedback;
using Nordenix.CoreUtils.Neurofeedback.Protocol;
using Nordenix.Feedback.Interfaces;
using Nordenix.Feedback.Models.Events;
using Nordenix.Feedback.Models.ViewManagers.Base;
using Nordenix.Feedback.ViewModels.Base;
using Prism.Ioc;
using System;
using System.Diagnostics;
using Zalbezo.CoreUtils.Services.Interfaces;
using Nordenix.Arction.Control.Feedback;
using Nordenix.Common.Scenarios.Helpers;
using Nordenix.Common.WPF.Interfaces;
using Nordenix.Common.WPF.Models.Events;
using Nordenix.CoreUtils;
using Nordenix.Feedback.Models;
using Nordenix.Feedback.Models.Enums;

namespace Nordenix.Feedback.ViewModels.Feedback
{
    public class LiveFeedbackViewModel : NordenixFeedbackDocumentComponent<FeedbackLiveViewManager>
    {
        /// <summary>
        /// Holds the time of the last timeline band update. It limits those updates to one per
        /// second and goes back to 0 when the timeline resets.
        /// </summary>
        private double _lastTimeSec;
        private readonly ICommonSettingsService _settingsService;
        private readonly IFeedbackRecordingService _feedbackRecordingService;
        public FeedbackGraphLiveViewModel FVM { get; set; }
        public Arction.Control.Timeline.TimelineViewModel TLVM { get; set; }

        public LiveFeedbackViewModel()
        {
            _settingsService = ContainerLocator.Current.Resolve<ICommonSettingsService>();
         
            _feedbackRecordingService = ContainerLocator.Current.Resolve<IFeedbackRecordingService>();


            // ViewManager is read here for the protocol ranges and sampling rate, so it must be
            // available by the time this constructor body runs.
            var model = new FeedbackControlModel(_settingsService.EEGPlotScrollTypeOptions,
                global::Arction.Wpf.Charting.XAxisScrollMode.ScrollingWindowFollow, true,
                _settingsService.EEGTraceThickness, ViewManager.ProtocolRanges,
                startupScreenLength: _settingsService.EEGStartupScreenLength,
                samplingFreq: ViewManager.FeedbackSamplingRate);
            FVM = new FeedbackGraphLiveViewModel(model);
            FVM.ChartMessageHandler += _chartMessageHandler;

            TLVM = new Arction.Control.Timeline.TimelineViewModel();
            TLVM.TimeSelectedEvent += _timeSelectedEventHandler;
            TLVM.ChartMessageHandler += _chartMessageHandler;
            
            // This has to come after FVM is created, because UpdateChartStyle forwards the style
            // to FVM.
            UpdateChartStyle(ViewManager.GetFeedbackChartStyle().GetSelectedSchema().ChartProperty);

            FVM.SetNFBProtocol(_feedbackRecordingService.GetNFBProtocol());
        }


        public void UpdateChartStyle(Arction.Control.Models.Dtos.ChartStyles.ChartStyleDto styleDto)
        {
            FVM.UpdateChartStyle(styleDto);
        }

        /// <summary>
        /// Both the graph and the timeline send their chart messages here, and the text is logged
        /// unchanged as a user action.
        /// </summary>
        private void _chartMessageHandler(object sender, string e)
        {
            NordenixLogHelper.AddUserAction(e);
        }

        /// <summary>
        /// A time picked on the timeline moves both the playback position and the graph's X axis,
        /// which keeps the two views aligned.
        /// </summary>
        private void _timeSelectedEventHandler(object sender, double e)
        {
            ViewManager.JumpToSpecificTimeInPlayback(e);
            FVM.SetXAxisPosition(e);
        }

        /// <summary>
        /// Both branches handle the same four events, so every subscription has a matching removal.
        /// Any new event has to be added to both branches.
        /// </summary>
        protected override void RegisterViewManagerEvents(bool shallUnRegister)
        {
            if (shallUnRegister)
            {
                ViewManager.NewFeedbackDataArrivedEvent -= _viewManager_NewFeedbackDataArrivedEvent;
                ViewManager.NewStateArrivedEvent -= _viewManager_NewStateArrivedEvent;
                ViewManager.FeedbackSamplingRateChangedEvent -= _viewManager_FeedbackSamplingRateChangedEvent;
                ViewManager.NFBProtocolLoadedEvent -= _viewManager_NFBProtocolLoadedEvent;
            }

            else
            {
                ViewManager.NewFeedbackDataArrivedEvent += _viewManager_NewFeedbackDataArrivedEvent;
                ViewManager.NewStateArrivedEvent += _viewManager_NewStateArrivedEvent;
                ViewManager.FeedbackSamplingRateChangedEvent += _viewManager_FeedbackSamplingRateChangedEvent;
                ViewManager.NFBProtocolLoadedEvent += _viewManager_NFBProtocolLoadedEvent;
            }
        }

        
        private void _viewManager_FeedbackSamplingRateChangedEvent(object sender, double e)
        {
            FVM.SetSamplingFrequency(e);
        }

        /// <summary>
        /// The protocol is read again from the recording service. If it is null, the event is
        /// ignored. Otherwise the graph gets the protocol and then rebuilds its series.
        /// </summary>
        private void _viewManager_NFBProtocolLoadedEvent(object sender, EventArgs e)
        {
            var protocol = _feedbackRecordingService.GetNFBProtocol();
            if (protocol is null)
                return;
            FVM.SetNFBProtocol(protocol);
            FVM.CreateSeries();
        }

        private void _viewManager_NewStateArrivedEvent(object sender, NewStateArgs newStateArgs)
        {
            // Sets the timeline range, collapses the band to zero and clears _lastTimeSec, so the
            // next data point at or beyond 1 moves the band again.
            void ResetTimeLine(double min, double max)
            {
                TLVM.SetRange(min, max);
                TLVM?.SetBandMax(0);
                _lastTimeSec = 0;
            }

            // The ReadyForFeedback state carries new protocol ranges in Data. Any other payload is
            // ignored.
            if (newStateArgs.NewState == NFBState.ReadyForFeedback)
            {
                var ranges = newStateArgs.Data as ProtocolRanges;
                if (ranges is not null)
                    FVM.SetProtocolRanges(ranges);
            }

            // When the session is done, the timeline range becomes 0 to AllocationTime times 60.
            // For example, an AllocationTime of 10 gives a range of 0 to 600.
            if (newStateArgs.NewState == NFBState.Done)
            {
                ResetTimeLine(0, ViewManager.AllocationTime*60);
            }
        }

        /// <summary>
        /// Sends the trim minimum and maximum from the settings service to the graph. It does
        /// nothing while FVM is null.
        /// </summary>
        private void _feedFeedbackTrimRangeData()
        {
            FVM?.FeedFeedbackTrimRangeData(_settingsService.FeedbackTrimRangeMin, _settingsService.FeedbackTrimRangeMax);
        }
        
        /// <summary>
        /// Handles each incoming feedback sample in this order: optionally clear, feed the values,
        /// apply the trim range, move the X axis, then possibly advance the timeline band.
        /// </summary>
        private void _viewManager_NewFeedbackDataArrivedEvent(object sender, NFBUpdateArgs e)
        {
            try
            {
                if (_settingsService == null) return;
                // A timestamp of exactly zero clears the plotted channel data before anything is
                // fed, so a run that starts over begins on an empty chart.
                if (e.Time == 0)
                {
                    FVM.ClearChannelData();
                }

                // When Feedbacks is null, the clear above can still happen, but the X position and
                // the timeline stay where they are.
                if (e.Feedbacks == null)
                {
                    return;
                }
                FVM?.FeedData(e.Feedbacks);
                _feedFeedbackTrimRangeData();

                FVM?.SetXAxisPosition(e.Time);
                // This moves the band only once at least one time unit has passed. For example,
                // with _lastTimeSec at 3.0, a time of 3.4 is skipped, while 4.0 moves the band and
                // becomes the new _lastTimeSec.
                if (e.Time - _lastTimeSec >= 1)
                {
                    TLVM?.SetBandMax(e.Time);
                    _lastTimeSec = e.Time;
                }
            }
            catch (Exception)
            {
                // Pauses in the debugger, then rethrows the original exception with its stack
                // trace intact.
                Debugger.Break();
                throw;
            }
        }

        /// <summary>
        /// When the session settings change, the trim range is sent to the graph again straight
        /// away instead of waiting for the next data event.
        /// </summary>
        protected override void FeedbackInterComponentEventSubscription(FeedbackInterComponentEventArgs eventArgs)
        {
            base.FeedbackInterComponentEventSubscription(eventArgs);

            if (eventArgs.EventType == FeedbackInterComponentEventType.SessionSettingsUpdated)
            {
                _feedFeedbackTrimRangeData();
            }
        }

        /// <summary>
        /// The base is disposed first. The timeline's time-selected handler is then unhooked before
        /// the timeline itself is disposed.
        /// </summary>
        public override void Dispose()
        {
            base.Dispose();
            TLVM.TimeSelectedEvent -= _timeSelectedEventHandler;
            TLVM.Dispose();
        }
    }
}
