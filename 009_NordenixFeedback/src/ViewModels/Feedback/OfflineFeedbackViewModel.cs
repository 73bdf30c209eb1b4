/*
 * Shows a recorded feedback session offline: a feedback graph fed with the whole loaded log, plus
 * a timeline. Drawing is done by _redraw, which runs at construction, on session load, on page
 * invalidation and on a session-type change; it does nothing unless the session type is Session. A
 * graph x-axis change is published as XAxisChangedEvent. Its handler reads the media service's
 * current interval and applies it back to the graph with the graph's own change notification
 * suppressed. Clicking a time on the timeline moves the graph's position.
 */
using Arction.Wpf.Charting;
using Nordenix.Arction.Control.Feedback.File;
using Nordenix.Arction.Control.Models;
using Nordenix.Arction.Control.Models.Dtos.ChartStyles;
using Nordenix.Feedback.Models.Enums;
using Nordenix.Feedback.Models.Events;
using Nordenix.Feedback.Models.ViewManagers.Base;
using Nordenix.Feedback.ViewModels.Base;
using Prism.Events;
using Prism.Ioc;
using Prism.Services.Dialogs;
using System;
using System.Threading.Tasks;
using System.Windows;
using Nordenix.Common.WPF.Interfaces;
using Nordenix.CoreUtils.Neurofeedback;
using MelroTor.Presenter.Interfaces;
using Nordenix.Arction.Control.Timeline;
using Nordenix.Arction.Control.Helpers;
using Nordenix.Common.Scenarios.Helpers;
using Nordenix.Common.WPF.Models.Enums;
using Nordenix.Common.WPF.Models.Events;

namespace Nordenix.Feedback.ViewModels.Feedback;

public class OfflineFeedbackViewModel : NordenixFeedbackDocumentComponent<FeedbackFileViewManager>
{
    private readonly ICommonSettingsService _settingsService;
    private readonly IMediaService _mediaService;
    public FeedbackGraphFileViewModel FVM { get; set; }

    public TimelineViewModel TLVM { get; set; }

    //FeedbackAvailablity Mesaage
    public bool IsFeedbackAvailable => ViewManager.GetFeedbackEEGSessionType() == FeedbackEEGSessionType.Session;

    public string FeedbackAvailabilityMessage { get; }

    public OfflineFeedbackViewModel()
    {
        _settingsService = ContainerLocator.Current.Resolve<ICommonSettingsService>();
        _mediaService = ContainerLocator.Current.Resolve<IMediaService>(); ;

        //Feedback VM
        FVM = new FeedbackGraphFileViewModel(_mediaService,
            new FeedbackControlModel(_settingsService.EEGPlotScrollTypeOptions, XAxisScrollMode.None,false, 
                _settingsService.EEGTraceThickness, ViewManager.ProtocolRanges, startTime: 0, _settingsService.EEGStartupScreenLength, 
                ViewManager.FeedbackSamplingRate));

        FVM.ChartMessageHandler += _chartMessageHandler;

        // TIMELINE VIEW MODEL INIT
        TLVM = new TimelineViewModel();
        TLVM.TimeSelectedEvent += _timeSelectedEventHandler;
        TLVM.ChartMessageHandler += _chartMessageHandler;

        // Graph x-axis changes are rebroadcast through the event aggregator rather than handled
        // locally.
        FVM.XAxisChangedEvent += _rvmXAxisChangedEvent;

        EventAggregator.GetEvent<FeedbackInterComponentEvent>()
            .Subscribe(FeedbackInterComponentEventSubscription, ThreadOption.UIThread);

        EventAggregator.GetEvent<XAxisChangedEvent>().Subscribe(_xAxisChangedEventHandler, ThreadOption.UIThread);

        // Shown when IsFeedbackAvailable is false, i.e. when the session type is not Session.
        FeedbackAvailabilityMessage = "Feedback Is Not Available for Baseline Mode";

        RaisePropertyChanged(nameof(IsFeedbackAvailable));

        _redraw();
    }

    private void _rvmXAxisChangedEvent(object sender, EventArgs e)
    {
        EventAggregator.GetEvent<XAxisChangedEvent>().Publish();
    }
    private void _xAxisChangedEventHandler()
    {
        // Queued at Render priority instead of running inline inside the publishing call.
        Application.Current.Dispatcher.BeginInvoke(System.Windows.Threading.DispatcherPriority.Render, (Action)(() =>
        {
            var minTimeSec = _mediaService.CurrentInterval.Start;
            var maxTimeSec = _mediaService.CurrentInterval.End;

            // The flag is raised only around SetRangeToChart. This keeps applying the range from
            // re-raising XAxisChangedEvent, which would be published again and re-enter this
            // handler.
            FVM.SkipInvokeXAxisChangedEvent = true;
            FVM.SetRangeToChart(minTimeSec, maxTimeSec);
            FVM.SkipInvokeXAxisChangedEvent = false;
        }));
    }

    /// <summary>
    /// Async void because it is an event callback, so exceptions from _redraw are not observed by
    /// the publisher. The availability notification goes out before redrawing.
    /// </summary>
    protected async void FeedbackInterComponentEventSubscription(FeedbackInterComponentEventArgs eventArgs)
    {
        if (eventArgs.EventType == FeedbackInterComponentEventType.FeedbackEEGSessionTypeSelectionChanged)
        {
            if (eventArgs.Data is not FeedbackEEGSessionType feedbackEEGSessionType)
                return;

            RaisePropertyChanged(nameof(IsFeedbackAvailable));
            await _redraw();
        }
    }

    public void UpdateChartStyle(ChartStyleDto styleDto)
    {
        FVM.UpdateChartStyle(styleDto);
    }

    private void _chartMessageHandler(object sender, string e)
    {
        // Chart messages from both the graph and the timeline are recorded as user actions.
        NordenixLogHelper.AddUserAction(e);
    }

    private void _timeSelectedEventHandler(object sender, double e)
    {
        FVM.SetXAxisPosition(e);
    }


    protected override void RegisterViewManagerEvents(bool shallUnRegister)
    {
        if (shallUnRegister)
        {
            ViewManager.NFBSessionLoadedEvent -= _viewManager_NFBSessionLoadedEvent;
        }
        else
        {
            ViewManager.NFBSessionLoadedEvent += _viewManager_NFBSessionLoadedEvent;
        }
    }

    /// <summary>
    /// Every session load redraws, subject to the same availability check.
    /// </summary>
    private async void _viewManager_NFBSessionLoadedEvent(object sender, EventArgs e) => await _redraw();


    // REDRAW FUNCTION FOR FEEDBACK COMPONENTS
    async Task _redraw()
    {
        // Non-Session types draw nothing; the availability message covers that case.
        if (!IsFeedbackAvailable)
            return;

        var feedbackData = ViewManager.GetFeedbackData();

        // The duration is the sample count over the sampling rate; for example, 30000 samples at
        // 250 give 120.
        double totalLogDurationSec = feedbackData.Count / ViewManager.FeedbackSamplingRate;

        FVM.SetSamplingFrequency(ViewManager.FeedbackSamplingRate);

        // Update chart style for feedback, from selected device.
        UpdateChartStyle(ViewManager.GetFeedbackChartStyle().GetSelectedSchema().ChartProperty);

        // The protocol is set and series are created only on the first draw; later redraws reuse
        // them.
        if (!FVM.SeriesCreated)
        {
            FVM.SetNFBProtocol(ViewManager.GetNFBProtocol()!);
            FVM.CreateSeries();
        }

        // Starts the view at the smaller of the startup screen length and the log duration; for
        // example, a startup length of 10 with a 6-second log gives 6.
        double initialRange = _settingsService.EEGStartupScreenLength < totalLogDurationSec
            ? _settingsService.EEGStartupScreenLength
            : totalLogDurationSec;

        FVM.SetRecordingInformation(totalLogDurationSec);
        FVM.SetXAxisRange(0d, initialRange, true);
        // Timestamps start at 0 before the whole log is fed in a single awaited call.
        FVM.UpdateFirstSampleTimeStamp(0);
        await FVM.FeedData(feedbackData);
    }

    public override void Dispose()
    {
        base.Dispose();

        EventAggregator.GetEvent<FeedbackInterComponentEvent>()
            .Unsubscribe(FeedbackInterComponentEventSubscription);

        // Removes both aggregator subscriptions and the timeline selection handler before
        // disposing the timeline.
        EventAggregator.GetEvent<XAxisChangedEvent>().Unsubscribe(_xAxisChangedEventHandler);
        TLVM.TimeSelectedEvent -= _timeSelectedEventHandler;
        TLVM.Dispose();
    }

    public override async void InvalidatePage()
    {
        base.InvalidatePage();

        // The base invalidation always runs, but redrawing happens only when the component is
        // available.
        if (!IsComponentAvailable) return;

        await _redraw();
    }
}
