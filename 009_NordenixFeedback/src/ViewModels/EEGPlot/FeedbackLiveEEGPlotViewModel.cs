/*
 * Live EEG plot for a running feedback session: it feeds incoming filtered and clean samples to
 * the chart, advances the x-axis and timeline, and shows original channels, clean channels or
 * both. Visibility is reapplied from the view manager's filter type when the chart loads, when
 * channels load, when a filter-change event arrives and whenever a state change resets the plot.
 * Session state drives the timeline range: baseline recording spans AllocationTime × 60, feedback
 * recording spans 120, and leaving either state collapses the range to zero. Data arriving while
 * paused or skipped is dropped.
 */
using Nordenix.Arction.Control;
using Nordenix.Arction.Control.Models;
using Nordenix.Arction.Control.Models.Enums;
using Nordenix.CoreUtils.Devices;
using Nordenix.CoreUtils.Neurofeedback;
using Nordenix.Feedback.Models.Enums;
using Nordenix.Feedback.Models.Events;
using Nordenix.Feedback.Models.ViewManagers.Base;
using System;
using System.Diagnostics;
using System.Windows;
using System.Windows.Threading;
using Prism.Ioc;
using Nordenix.Arction.Control.PolyGraph;
using Nordenix.Common.WPF.Interfaces;
using Nordenix.Common.WPF.Models.Events;
using Nordenix.Common.WPF.ViewModels.EEGPlot;
using Prism.Events;

namespace Nordenix.Feedback.ViewModels.EEGPlot;

public class FeedbackLiveEEGPlotViewModel : CommonLiveEEGPlotViewModel<FeedbackLiveViewManager>
{
    private readonly ICommonSettingsService _settingsService;
    
    /// <summary>
    /// The sampling rate comes from a static helper because instance fields are not yet available
    /// while the base constructor arguments are evaluated.
    /// </summary>
    public FeedbackLiveEEGPlotViewModel() : base(true, GetDeviceSamplingRate())
    {
        _settingsService = ContainerLocator.Container.Resolve<ICommonSettingsService>();

        EventAggregator.GetEvent<FeedbackInterComponentEvent>().Subscribe(FeedbackInterComponentEventSubscription,ThreadOption.UIThread);
        // Applies the stored filter type once the chart reports it has loaded.
        EEGVM.ChartLoadedEvent += (_, _) =>
        {
            _setEEGChannelVisibility(ViewManager.GetFeedbackEEGFilterType());
        };
    }

    // When selecting/deselecting clean/original channels
    protected override void RVM_SelectDeselectAllChannelsEventHandler(object sender, EventArgs e)
    {
        // Select/deselect-all goes through the current filter type, so it acts on the channel set
        // that the filter selection makes visible.
        EEGVM.FeedbackEEGSelectDeselectAllChannels(ViewManager.GetFeedbackEEGFilterType());
    }

    private static int GetDeviceSamplingRate()
    {
        var deviceService = ContainerLocator.Container.Resolve<IDeviceService>();
        return deviceService.GetCurrentSamplingRate();
    }

    // When visibility of clean/original channels changes
    protected void FeedbackInterComponentEventSubscription(FeedbackInterComponentEventArgs eventArgs)
    {
        if (eventArgs.EventType == FeedbackInterComponentEventType.FeedbackEEGFilterTypeSelectionChanged)
        {
            // A selection-changed event whose payload is not a filter type is ignored.
            if (eventArgs.Data is not FeedbackEEGFilterType feedbackEEGFilterType)
                return;

            _setEEGChannelVisibility(feedbackEEGFilterType);
        }

        if (eventArgs.EventType == FeedbackInterComponentEventType.ChannelsLoaded)
        {
            // Channels are replaced and the chart refreshed first, so the visibility applied
            // afterwards targets the new channel set.
            EEGVM.SetChannels(ViewManager.GetChannelWithColors());
            EEGVM.RefreshChart();
            _setEEGChannelVisibility(ViewManager.GetFeedbackEEGFilterType());
        }
    }

    /// <summary>
    /// FilteredOnly shows the original channels. Any value outside the three handled cases leaves
    /// visibility unchanged.
    /// </summary>
    private void _setEEGChannelVisibility(FeedbackEEGFilterType filteredDataView)
    {
        switch (filteredDataView)
        {
            case FeedbackEEGFilterType.FilteredOnly:
                EEGVM.SetOnlyOriginalChannelsVisible(true);
                break;
            case FeedbackEEGFilterType.CleanOnly:
                EEGVM.SetOnlyCleanChannelsVisible(true);
                break;
            case FeedbackEEGFilterType.FilteredAndClean:
                EEGVM.SetOriginalAndCleanChannelsVisible(true);
                break;
        }
    }

    // VIEW MANAGER EVENTS (On updated Feedback data event)
    protected override void RegisterViewManagerEvents(bool shallUnRegister)
    {
        // Base registrations are handled first; this override only adds the data and state
        // handlers.
        base.RegisterViewManagerEvents(shallUnRegister);

        if (shallUnRegister)
        {
            ViewManager.NewFeedbackDataArrivedEvent -= _viewManager_NewFeedbackDataArrivedEvent;
            ViewManager.NewStateArrivedEvent -= _viewManager_NewStateArrivedEvent;
        }
        else
        {
            ViewManager.NewFeedbackDataArrivedEvent += _viewManager_NewFeedbackDataArrivedEvent;
            ViewManager.NewStateArrivedEvent += _viewManager_NewStateArrivedEvent;
        }
    }

    private void _viewManager_NewStateArrivedEvent(object sender, NewStateArgs e)
    {
        // Returns the chart to its defaults at x position 0, then reapplies filter-based
        // visibility to the reset chart.
        void ResetEEG()
        {
            EEGVM.SetDefaults();
            EEGVM?.SetXAxisPosition(0);
            _setEEGChannelVisibility(ViewManager.GetFeedbackEEGFilterType());
        }

        switch (e.NewState)
        {
            // Skip always invalidates the page, but it clears the plot only when leaving baseline
            // recording.
            case NFBState.Skip:
                InvalidatePage();
                if (e.OldState == NFBState.BaselineRecording)
                {
                    ResetEEG();
                    setTimeline(0, 0);
                }
                break;
            case NFBState.FeedbackRecording:
                InvalidatePage();
                ResetEEG();
                // A fixed 120-second range. Band max and LastTimeSec restart at 0 so the
                // once-per-second band updates begin from the start.
                setTimeline(0, 120, true, true);
                break;
            case NFBState.PreInfo:
                // PreInfo neither invalidates nor clears, except when it follows
                // FeedbackRecording.
                if (e.OldState == NFBState.FeedbackRecording)
                {
                    ResetEEG();
                    setTimeline(0, 0);
                }
                break;
            case NFBState.BaselineRecording:
                InvalidatePage();
                ResetEEG();
                // The range end is AllocationTime scaled by 60; for example, 3 gives a range of 0
                // to 180.
                setTimeline(0, ViewManager.AllocationTime * 60, true , true);
                break;
        }
    }

    private void channels_ChannelVisibilityEvent(object sender, EventArgs args)
    {
        _setEEGChannelVisibility(ViewManager.GetFeedbackEEGFilterType());
    }

    private void _viewManager_NewFeedbackDataArrivedEvent(object sender, NFBUpdateArgs e)
    {
        try
        {
            if (_settingsService == null)
                return;

            // Samples arriving while paused or skipped are discarded rather than drawn.
            if (ViewManager.GetCurrentNFBState() is NFBState.Paused or NFBState.Skip)
                return;

            // Each update pairs the filtered-referenced and clean data with the two channel
            // scales, which are read from settings on every call.
            EEGVM?.FeedData(new ChartData(e.FilteredReferencedData,e.CleanData, _settingsService.HRChannelScale, _settingsService.HRBChannelScale));
            
            EEGVM?.SetXAxisPosition(e.Time);

            // The band max advances at most once per unit of data time. With LastTimeSec at 10,
            // times 10.4 and 10.9 are skipped, and 11.0 updates the band and sets LastTimeSec to
            // 11.
            if (e.Time - LastTimeSec >= 1)
            {
                TLVM?.SetBandMax(e.Time);
                LastTimeSec = e.Time;
            }
        }
        catch (Exception)
        {
            // Breaks into an attached debugger, then rethrows so the failure still propagates to
            // the caller.
            Debugger.Break();
            throw;
        }
        
    }

    /// <summary>
    /// The plot counts as unavailable while the session is in Skip.
    /// </summary>
    public override bool IsComponentAvailable => base.IsComponentAvailable && ViewManager.GetCurrentNFBState() != NFBState.Skip;

    public override void Dispose()
    {
        base.Dispose();
        // Removes the subscription made in the constructor.
        EventAggregator.GetEvent<FeedbackInterComponentEvent>().Unsubscribe(FeedbackInterComponentEventSubscription);
    }

    /// <summary>
    /// Sets the timeline range. Optionally it also resets the band max and the one-second throttle
    /// used by the data handler.
    /// </summary>
    void setTimeline(double min, double max, bool resetBandMax = false, bool resetLastTime = false)
    {
        TLVM.SetRange(min, max);

        if (resetBandMax)
        {
            TLVM?.SetBandMax(0);
        }

        if (resetLastTime)
        {
            LastTimeSec = 0;
        }
    }
}
