/*
 * Drives the offline EEG chart for neurofeedback sessions: it picks which clean and filtered
 * channel data to draw and which channel groups stay visible. Redraws come from a change of
 * session type, from a session loading in open-session mode, or from the base class. ReDraw takes
 * open-session data from the loaded session, or otherwise baseline data from the view manager.
 * _reDraw then flips signs if needed, sets the range and channels, feeds the chart and reapplies
 * filter visibility. The Prism subscriptions made in the constructor are removed in Dispose.
 */
using Nordenix.Arction.Control.Models.Enums;
using Nordenix.Arction.Control.PolyGraph;
using Nordenix.CoreUtils.Neurofeedback;
using Nordenix.Feedback.Models.Enums;
using Nordenix.Feedback.Models.ViewManagers.Base;
using Nordenix.Common.WPF.ViewModels.EEGPlot;
using Nordenix.Feedback.Models.Events;
using Nordenix.Common.WPF.Models.Enums;
using Nordenix.Common.WPF.ViewModels.Base;
using Prism.Events;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using Nordenix.Arction.Control.Helpers;
using Nordenix.Arction.Control.Models;
using System.Windows.Threading;
using Nordenix.Common.WPF.Models.Events;

namespace Nordenix.Feedback.ViewModels.EEGPlot;

/// <summary>
/// ViewModel for offline EEG plot.
/// </summary>
public class FeedbackOfflineEEGPlotViewModel : CommonOfflineEEGPlotViewModel<FeedbackFileViewManager>
{
    /// <summary>
    /// Constructor
    /// </summary>
    public FeedbackOfflineEEGPlotViewModel() : base(true)
    {
        EventAggregator.GetEvent<FeedbackInterComponentEvent>().Subscribe(FeedbackInterComponentEventSubscription, ThreadOption.UIThread);
        EventAggregator.GetEvent<XAxisChangedEvent>().Subscribe(_xAxisChangedEventHandler, ThreadOption.UIThread);

        // Reapplies the filter visibility each time the chart finishes loading, so a newly built
        // chart follows the current selection.
        RVM.ChartLoadedEvent += (_, _) =>
        {
            _setFeedbackEEGFilterType();
        };
    }

    protected override void RVM_SelectDeselectAllChannelsEvent(object sender, EventArgs e)
    {
        RVM.FeedbackEEGSelectDeselectAllChannels(ViewManager.GetFeedbackEEGFilterType());
    }

    /// <summary>
    /// Handles XAxis change event handler
    /// </summary>
    private void _xAxisChangedEventHandler()
    {
        // Runs at background priority, so the media service's interval is read when the queued
        // work runs, not when the event was published.
        Application.Current.Dispatcher.BeginInvoke(DispatcherPriority.Background, (Action)(()=>
        {
            double startTime = MediaService.CurrentInterval.Start;
            double endTime = MediaService.CurrentInterval.End;
            // The skip flag is raised only around SetRangeToChart, so this programmatic range
            // change does not raise RVM's own x-axis changed event. Clearing it afterwards lets
            // later changes raise that event again.
            RVM.SkipInvokeXAxisChangedEvent = true;
            RVM.SetRangeToChart(startTime, endTime);
            RVM.SkipInvokeXAxisChangedEvent = false;
        }));
    }

    /// <summary>
    /// Subscription for Feedback controller events. Triggered when side control panel is used.
    /// </summary>
    /// <param name="eventArgs"></param>
    protected async void FeedbackInterComponentEventSubscription(FeedbackInterComponentEventArgs eventArgs)
    {
        // The type pattern only checks that the payload has the enum type. Its value is discarded,
        // and the current selection is read back from the view manager instead.
        if (eventArgs.EventType == FeedbackInterComponentEventType.FeedbackEEGFilterTypeSelectionChanged && eventArgs.Data is FeedbackEEGFilterType _)
        {
            _setFeedbackEEGFilterType();
        }

        if (eventArgs.EventType == FeedbackInterComponentEventType.FeedbackEEGSessionTypeSelectionChanged && eventArgs.Data is FeedbackEEGSessionType _)
        {
            await ReDraw();
        }
    }

    /// <summary>
    /// Maps the view manager's filter type to one of three chart visibility modes. Any other value
    /// leaves visibility as it is.
    /// </summary>
    private void _setFeedbackEEGFilterType()
    {
        switch (ViewManager.GetFeedbackEEGFilterType())
        {
            case FeedbackEEGFilterType.FilteredOnly:
                RVM.SetOnlyOriginalChannelsVisible(true);
                break;
            case FeedbackEEGFilterType.CleanOnly:
                RVM.SetOnlyCleanChannelsVisible(true);
                break;
            case FeedbackEEGFilterType.FilteredAndClean:
                RVM.SetOriginalAndCleanChannelsVisible(true);
                break;
        }
    }

    protected override void RegisterViewManagerEvents(bool shallUnRegister)
    {
        // The base registration runs in both directions, and the two NFB handlers are added or
        // removed as a matching pair.
        base.RegisterViewManagerEvents(shallUnRegister);

        if (shallUnRegister)
        {
            ViewManager.NFBSessionLoadedEvent -= _viewManager_NFBSessionLoadedEvent;
            ViewManager.NewStateArrivedEvent -= _viewManager_NewStateArrivedEvent;
        }
        else
        {
            ViewManager.NFBSessionLoadedEvent += _viewManager_NFBSessionLoadedEvent;
            ViewManager.NewStateArrivedEvent += _viewManager_NewStateArrivedEvent;
        }
    }

    private void _viewManager_NewStateArrivedEvent(object sender, NewStateArgs e)
    {
        // Only the countdown, count and baseline-recording states clear the page; every other
        // state is ignored.
        switch (e.NewState)
        {
            case NFBState.Countdown:
            case NFBState.Count:
            case NFBState.BaselineRecording:
                InvalidatePage();
                break;
        }
    }

    /// <summary>
    /// Reports the component as available while a baseline is recording, even when the base class
    /// says it is not.
    /// </summary>
    public override bool IsComponentAvailable => base.IsComponentAvailable || ViewManager.GetCurrentNFBState() == NFBState.BaselineRecording;

    private async void _viewManager_NFBSessionLoadedEvent(object sender, EventArgs e)
    {
        // Only open-session mode redraws when a session loads.
        if (ViewManager.GetSessionMode() == SessionMode.OpenSession)
        {
            await ReDraw();
        }
    }

    public override void Dispose()
    {
        base.Dispose();
        // Unsubscribes the same delegates that the constructor subscribed.
        EventAggregator.GetEvent<FeedbackInterComponentEvent>().Unsubscribe(FeedbackInterComponentEventSubscription);
        EventAggregator.GetEvent<XAxisChangedEvent>().Unsubscribe(_xAxisChangedEventHandler);
    }

    /// <summary>
    /// Generates the deep copy of the clean EEG buffer data.
    /// </summary>
    /// <returns>Clean EEG buffer data.</returns>
    private List<double[]> _getCleanData()
    {
        var loadedNFBSession = ViewManager.LoadedNFBSession;
        // Returns an empty list when no session is loaded, when the session type is neither
        // Baseline nor Session, or when the chosen buffer is null. _reDraw treats an empty list as
        // nothing to draw.
        if (loadedNFBSession == null)
        {
            return new List<double[]>();
        }

        switch (ViewManager.GetFeedbackEEGSessionType())
        {
            case FeedbackEEGSessionType.Baseline:
                return loadedNFBSession.BaselineClean?.GetDeepCopyData() ?? new List<double[]>();
            case FeedbackEEGSessionType.Session:
                return loadedNFBSession.SessionClean?.GetDeepCopyData() ?? new List<double[]>();
            default:
                return new List<double[]>();
        }
    }

    /// <summary>
    /// Generates the deep copy of the filtered EEG buffer data.
    /// </summary>
    /// <returns>Filtered EEG buffer data.</returns>
    private List<double[]> _getFilteredData()
    {
        // Same selection as _getCleanData, but it reads the filtered reference buffers.
        var loadedNFBSession = ViewManager.LoadedNFBSession;
        if (loadedNFBSession == null)
        {
            return new List<double[]>();
        }

        switch (ViewManager.GetFeedbackEEGSessionType())
        {
            case FeedbackEEGSessionType.Baseline:
                return loadedNFBSession.BaselineFilteredRef?.GetDeepCopyData() ?? new List<double[]>();
            case FeedbackEEGSessionType.Session:
                return loadedNFBSession.SessionFilteredRef?.GetDeepCopyData() ?? new List<double[]>();
            default:
                return new List<double[]>();
        }
    }

    private async Task _reDrawNewSessionMode()
    {
        // Uses the baseline data held by the view manager. No labels are passed, so _reDraw falls
        // back to the default channel list.
        var bslFilteredData = ViewManager.GetBaselineFilteredData();
        var bslCleanData = ViewManager.GetBaselineCleanData();
        await _reDraw(bslCleanData, bslFilteredData, null);
    }

    protected override async Task ReDraw()
    {
        if (ViewManager.GetSessionMode() == SessionMode.OpenSession)
        {
            await _reDrawOpenSessionMode();
        }
        else
        {
            await _reDrawNewSessionMode();
        }
    }

    private async Task _reDrawOpenSessionMode()
    {
        // Returns early with no loaded session, so the chart keeps its current contents.
        var loadedNFBSession = ViewManager.LoadedNFBSession;
        if (loadedNFBSession == null)
            return;

        var cleanData = _getCleanData();
        var filteredData = _getFilteredData();

        await _reDraw(cleanData, filteredData, loadedNFBSession.ChannelLabels);
    }

    private async Task _reDraw(List<double[]> cleanData, List<double[]> filteredData, List<string> channelLabels)
    {
        // Both data sets must be non-null and non-empty; if either is not, the chart is not reset
        // and keeps what it shows.
        if (cleanData == null || filteredData == null)
            return;

        if (!cleanData.Any() || !filteredData.Any())
            return;

        RVM.ResetReport();
        RVM.SetSamplingFrequency(ViewManager.SamplingRate);

        // Negates every sample in place in the lists passed in, for example 12.5 becomes -12.5,
        // before conversion.
        if (ViewManager.IsDataFlipped())
        {
            foreach (var cleanChannelData in cleanData)
            {
                for (int i = 0; i < cleanChannelData.Length; i++)
                {
                    cleanChannelData[i] *= -1;
                }
            }

            foreach (var filteredChannelData in filteredData)
            {
                for (int i = 0; i < filteredChannelData.Length; i++)
                {
                    filteredChannelData[i] *= -1;
                }
            }
        }

        var clean = EEGPlotHelper.ConvertData(cleanData);
        var filtered = EEGPlotHelper.ConvertData(filteredData);
        // The second dimension of the converted clean array divided by the sampling rate gives the
        // length in seconds, for example 5000 / 250 = 20.
        var numOfColumns = clean.GetLength(1);
        var allDataTime = (double)numOfColumns / ViewManager.SamplingRate;

        // The first window is the startup screen length capped at the data length. With a 10 s
        // startup length, 20 s of data gives 10, while 6 s of data gives 6.
        var endTime = SettingsService.EEGStartupScreenLength < allDataTime ? SettingsService.EEGStartupScreenLength : allDataTime;

        // A stored previous range takes priority: a 0–0 range is widened to 0–8, and endTime
        // becomes the range's width. With no stored range, the chart's defaults are restored.
        if (LastRange.Item1 != null && LastRange.Item2 != null)
        {
            if(LastRange.Item1 == 0 && LastRange.Item2 == 0)
            {
                LastRange.Item2 = 8;
            }
            endTime = LastRange.Item2.Value - LastRange.Item1.Value;
        }
        else
        {
            RVM.SetDefaults();
        }

        // The range is forced onto the chart that is being rebuilt.
        RVM.SetXAxisRange(LastRange.Item1 ?? 0, LastRange.Item2 ?? endTime, true);

        // The timeline starts at zero, and the full data duration is reported as the recording
        // length.
        RVM.UpdateFirstSampleTimeStamp(0);
        RVM.SetRecordingInformation(allDataTime);

        // Open-session redraws pass the loaded session's labels. New-session redraws pass null,
        // which selects the view manager's default channels.
        if (channelLabels == null)
        {
            RVM.SetChannels(ViewManager.GetChannelWithColors());
        }
        else
        {
            RVM.SetChannels(ViewManager.GetChannelWithColors(channelLabels));
        }

        // Filtered data is passed first and clean data second, together with the two channel
        // scales from settings.
        await RVM.FeedData(new ChartData(filtered, clean,SettingsService.HRChannelScale,SettingsService.HRBChannelScale));

        // Reapplied after feeding, so the newly loaded channels follow the current filter
        // selection.
        _setFeedbackEEGFilterType();
    }
}
