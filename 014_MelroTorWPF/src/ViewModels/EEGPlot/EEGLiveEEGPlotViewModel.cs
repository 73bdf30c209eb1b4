/*
 * Connects the live EEG plot and its timeline to the app-wide inter-component event bus. A marker
 * added on the plot is stored as an annotation through the view manager and then announced as
 * AddedMarker. Incoming events are dropped unless a component availability flag is set. The rest
 * resize the timeline, select a marker, or reset plot defaults when the recording mode changes.
 */
using Nordenix.Arction.Control.Markers;
using Nordenix.Common.WPF.Interfaces;
using Nordenix.Common.WPF.ViewModels.EEGPlot;
using MelroTor.WPF.Models.Events;
using MelroTor.WPF.Models.ViewManagers.EEG;
using Prism.Ioc;
using System;

namespace MelroTor.WPF.ViewModels.EEGPlot
{
    public class EEGLiveEEGPlotViewModel : CommonLiveEEGPlotViewModel<EEGPlotLiveViewManager>
    {
        private readonly ICommonSettingsService _settingsService;

        public EEGLiveEEGPlotViewModel()
        {
            _settingsService = Prism.Ioc.ContainerLocator.Current.Resolve<ICommonSettingsService>();

            EEGVM.AddNewMarker += _addNewMarkerHandler;
            // The timeline spans AllocationTime times 60; for example, an allocation time of 5
            // gives a range of 0 to 300.
            TLVM.SetRange(0, ViewManager.AllocationTime * 60);
            // Handlers run on the UI thread, so the plot and timeline can be changed directly
            // inside OnInterComponentEvent.
            EventAggregator.GetEvent<InterComponentEvent>().Subscribe(InterComponentEventSubscription, Prism.Events.ThreadOption.UIThread);

        }

        /// <summary>
        /// The annotation is stored first, so AddedMarker is only published once the marker exists
        /// in the view manager.
        /// </summary>
        private void _addNewMarkerHandler(object sender, MarkerModel marker)
        {
            ViewManager.AddNewAnnotation(marker);
            EventAggregator.GetEvent<InterComponentEvent>().Publish(new InterComponentEventArgs()
            { EventType = InterComponentEventType.AddedMarker });

        }

        protected override void OnPredefinedMarkerAdded()
        {
            EventAggregator.GetEvent<InterComponentEvent>().Publish(new InterComponentEventArgs()
            { EventType = InterComponentEventType.AddedMarker });
        }

        public override void Dispose()
        {
            base.Dispose();
            EventAggregator.GetEvent<InterComponentEvent>().Unsubscribe(InterComponentEventSubscription);
        }

        protected void OnInterComponentEvent(InterComponentEventArgs eventArgs)
        {
            if (eventArgs.EventType == InterComponentEventType.AllocationTimeChanged)
            {
                // Data must be a boxed double, or this cast throws; the value is used as the range
                // end without the factor of 60.
                var value = (double)eventArgs.Data;
                TLVM.SetRange(0, value);
            }

            if (eventArgs.EventType == InterComponentEventType.SelectMarker)
            {
                var markerModel = (MarkerModel)eventArgs.Data;
                EEGVM.UpdateSelectedMarker(markerModel, false);
            }

            if (eventArgs.EventType == InterComponentEventType.RecordingModeChanged)
            {
                // Plot defaults are restored first, then the timeline range, the division from
                // settings and a band maximum of 0 are applied on top.
                EEGVM.SetDefaults();
                TLVM?.SetRange(0, ViewManager.AllocationTime * 60);
                EEGVM.Division = _settingsService.EEGTempDivision;
                TLVM?.SetBandMax(0);
            }
        }

        protected void InterComponentEventSubscription(InterComponentEventArgs eventArgs)
        {
            // Events arriving while both flags are false are discarded, not queued.
            if (!IsComponentAvailable && !PassComponentAvailable) return;
            OnInterComponentEvent(eventArgs);
        }
    }
}
