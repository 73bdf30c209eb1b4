/*
 * Connects the offline EEG plot chart (RVM) to the rest of the application. Chart events for
 * selection ranges, markers and clean-data toggling become view-manager updates and published
 * inter-component messages. Incoming messages drive redraws, marker selection and movement of the
 * media time band. Messages pass through InterComponentEventSubscription, which can drop them,
 * before OnInterComponentEvent acts on them. A report request redraws the chart, waits for it to
 * load, saves a JPEG and announces completion, running on a worker thread and switching to the UI
 * thread whenever it touches the chart.
 */
using Arction.Wpf.Charting;
using Nordenix.Arction.Control.Charts.Series.Models;
using Nordenix.Arction.Control.Markers;
using Nordenix.Arction.Control.PolyGraph;
using Nordenix.Common.CascadeProcessing;
using Nordenix.Common.CascadeProcessing.Settings;
using Nordenix.Common.WPF.Helpers;
using Nordenix.Common.WPF.Models.Events;
using Nordenix.Common.WPF.ViewModels.Base;
using Nordenix.Common.WPF.ViewModels.EEGPlot;
using MelroTor.Presenter.Models;
using MelroTor.WPF.Helpers;
using MelroTor.WPF.Models.Events;
using MelroTor.WPF.Models.ViewManagers.EEG;
using Prism.Events;
using Syncfusion.Data.Extensions;
using System;
using System.Collections.Generic;
using System.IO;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Threading;

namespace MelroTor.WPF.ViewModels.EEGPlot
{
    public class EEGOfflineEEGPlotViewModel : CommonOfflineEEGPlotViewModel<EEGPlotFileViewManager>
    {
        #region CONSTRUCTORS

        public EEGOfflineEEGPlotViewModel() : base(false)
        {
            RVM.SelectionChangedEvent += _rvmOnSelectionChangedEvent;
            RVM.AddNewMarker += _addNewMarkerHandler;
            RVM.RemoveMarker += _removeMarkerHandler;
            RVM.SelectOnlyCleanMarkersRequested += _rvmOnSelectOnlyCleanMarkersRequested;
            RVM.PredefinedMarkerPositionSelected += _predefinedMarkerPositionSelectedHandler;
            // Subscribing with ThreadOption.UIThread delivers every inter-component message on the
            // UI thread, so the handlers below can touch the chart directly.
            EventAggregator.GetEvent<InterComponentEvent>().Subscribe(InterComponentEventSubscription, ThreadOption.UIThread);
        }

        #endregion

        #region METHODS

        private void _rvmOnSelectOnlyCleanMarkersRequested(object sender, EventArgs e)
        {
            // The message carries no data, so receivers only learn that a toggle was asked for.
            EEGPrismHelper.PublishInterComponentEvent(EventAggregator, InterComponentEventType.ToggleCleanDataOnly, null);
        }

        public void _addNewMarkerHandler(object sender, MarkerModel marker)
        {
            ViewManager.AddNewAnnotation(marker);

            // AddedMarker carries no data; by the time it is published, the new marker has already
            // been stored as an annotation in the view manager.
            EventAggregator.GetEvent<InterComponentEvent>().Publish(new InterComponentEventArgs()
            {
                EventType = InterComponentEventType.AddedMarker
            });
        }

        public void _removeMarkerHandler(object sender, MarkerModel marker)
        {
            ViewManager.RemoveAnnotation(marker);

            EventAggregator.GetEvent<InterComponentEvent>().Publish(new InterComponentEventArgs() 
            { 
                EventType = InterComponentEventType.RemovedMarker 
            });
        }

        private void _predefinedMarkerPositionSelectedHandler(object sender, PredefinedMarkerPositionSelectedEventArgs e)
        {
            // Ensure the predefined marker type has a label
            ViewManager.EnsurePredefinedMarkerLabel(e.Definition);

            // Add the marker 
            var storageMarker = new MarkerModel(ViewManager.SamplingRate)
            {
                Name = e.Definition.Name,
                Color = e.Definition.Color,
                MarkerType = MarkerType.Event
            };
            RVM.AddPredefinedMarkerAnnotation(storageMarker, e.PositionSeconds);

            // Notify other components and select it
            var eventArgs = new InterComponentEventArgs()
            {
                EventType = InterComponentEventType.SelectMarker,
                Data = new MarkerModel(ViewManager.SamplingRate)
                {
                    Name = e.Definition.Name,
                    Color = e.Definition.Color,
                    MarkerType = MarkerType.Event,
                    IsSelected = true
                }
            };
            // The published marker is a new object with the same name, colour and type plus
            // IsSelected, not the stored one. This view model also receives it through its own
            // subscription and passes it to RVM.UpdateSelectedMarker.
            EventAggregator.GetEvent<InterComponentEvent>().Publish(eventArgs);
        }

        private void _rvmOnSelectionChangedEvent(object sender, RangeChangeInfo e)
        {
            // Seconds times the sampling rate give sample indices; the cast applies after
            // the multiply, so NewMin 2.7 at 256 Hz gives 691.
            WindowedSelection newSelection = new WindowedSelection(
                        (int)(e.NewMin * ViewManager.SamplingRate),
                        (int)(e.NewMax * ViewManager.SamplingRate));

            // The selection is stored locally before it is broadcast, so the view manager is
            // already updated when other components react.
            ViewManager.SetWindowSelection(newSelection);

            EEGPrismHelper.PublishInterComponentEvent(EventAggregator, InterComponentEventType.WindowSelection, newSelection);
        }

        private async Task _report()
        {
            // The current range is kept across the redraw and then cleared on the UI thread once
            // the redraw has finished. Reading the range and redrawing touch the chart, so both
            // run on the UI thread, and the redraw is awaited from here.
            await Application.Current.Dispatcher.Invoke(() =>
            {
                LastRange = RVM.GetRange();
                return ReDraw();
            });

            await Application.Current.Dispatcher.InvokeAsync(() =>
            {
                LastRange.Item1 = null;
                LastRange.Item2 = null;
            });

            // Blocks this worker thread, polling every 100 ms, until the data is loaded, the chart
            // reports everything loaded and the EEG view is active; the UI thread stays free to
            // finish loading meanwhile.
            do
            {
                Thread.Sleep(100);
            }
            while (!RVM.DataLoaded || !RVM.IsAllLoaded() || !IsEEGActive);

            string directoryPath = PathConst.ReportEEGPlot;

            if (!Directory.Exists(directoryPath))
            {
                // CreateDirectory also creates any missing parent folders.
                Directory.CreateDirectory(directoryPath);
            }

            string imagePath = Path.Combine(directoryPath, "eegplot.jpeg");

            await Application.Current.Dispatcher.InvokeAsync(() =>
            {
                // Saving only starts here; completion is signalled separately through
                // IsImageSaved, which is why a second polling loop follows.
                RVM.SaveImage(imagePath);
            });

            while (!RVM.IsImageSaved)
            {
                Thread.Sleep(100);
            }

            // The report state is reset before completion is announced, so listeners see the chart
            // ready for the next report.
            RVM.ResetReport();
            EEGPrismHelper.PublishInterComponentEvent(EventAggregator, InterComponentEventType.EEGPlotReportCompleted, null);
        }

        public override void Dispose()
        {
            RVM.SelectionChangedEvent -= _rvmOnSelectionChangedEvent;
            RVM.SelectOnlyCleanMarkersRequested -= _rvmOnSelectOnlyCleanMarkersRequested;
            RVM.PredefinedMarkerPositionSelected -= _predefinedMarkerPositionSelectedHandler;
            base.Dispose();

            EventAggregator.GetEvent<InterComponentEvent>().Unsubscribe(InterComponentEventSubscription);
        }

        #region INCOMING EVENTS

        /// <summary>
        /// Each event type is tested separately rather than with else, and the method is async
        /// void, so awaited branches finish after the publisher has returned.
        /// </summary>
        protected async void OnInterComponentEvent(InterComponentEventArgs eventArgs)
        {
            if (eventArgs.EventType == InterComponentEventType.RecordingModeChanged)
            {
                RVM.Division = SettingsService.EEGTempDivision;
            }

            if (eventArgs.EventType == InterComponentEventType.UpdatedMarkers)
            {
                AddOrUpdateAnnotations();
            }

            if (eventArgs.EventType == InterComponentEventType.SelectMarker)
            {
                MarkerModel item = (MarkerModel)eventArgs.Data;
                RVM.UpdateSelectedMarker(item, false);
            }

            if (eventArgs.EventType == InterComponentEventType.ShowMarkers)
            {
                ShowOnlySelectedMarkersModel item = (ShowOnlySelectedMarkersModel)eventArgs.Data;
                MarkersDataModel = item;
                // A null payload is turned into an empty list of selected markers instead of being
                // passed on as null.
                RVM.ShowOnlySelectedMarkers(item?.SelectedMarkers ?? new List<MarkerModel>());
            }

            if (eventArgs.EventType == InterComponentEventType.ShowOnlySelectedMarkers)
            {
                ShowOnlySelectedMarkersModel item = (ShowOnlySelectedMarkersModel)eventArgs.Data;
                MarkersDataModel = item;
                await ReDraw();
                // Passing a blank, unselected marker together with the ShowOnlySelected flag
                // clears the current selection after the redraw.
                RVM.UpdateSelectedMarker(new MarkerModel(ViewManager.SamplingRate) { IsViewSelected = false, IsSelected = false }, item.ShowOnlySelected);
            }

            if (eventArgs.EventType == InterComponentEventType.EEGPlotReport)
            {
                // Task.Run moves the report, with its blocking polls, off the UI thread on which
                // this handler is invoked.
                await Task.Run(_report);
            }
        }

        #endregion

        #endregion
        
        protected void InterComponentEventSubscription(InterComponentEventArgs eventArgs)
        {
            // Messages are dropped only when neither the component nor its pass-through flag is
            // available.
            if (!IsComponentAvailable &&
                !PassComponentAvailable)
                return;

            OnInterComponentEvent(eventArgs);
        }

        protected override void CommonInterComponentEventSubscription(CommonInterComponentEventArgs eventArgs)
        {
            if (eventArgs.EventType == CommonInterComponentEventType.MoveToNextInterval)
            {
                RVM.GoToNextInterval();
            }

            if (eventArgs.EventType == CommonInterComponentEventType.MediaTimeSlider)
            {
                double data = (double)eventArgs.Data;
                // Positions past the chart end are bounced back: with MaxXLen 120, a slider value
                // of 130 publishes ResetMediaToEnd and returns, skipping both the band move and
                // the base handler.
                if (data > RVM.MaxXLen)
                {
                    PrismHelper.PublishCommonInterComponentEvent(EventAggregator, CommonInterComponentEventType.ResetMediaToEnd, null);
                    return;
                }

                RVM.MoveMediaTimeBand(data);
            }

            base.CommonInterComponentEventSubscription(eventArgs);
        }

        protected override Task ReDraw()
        {
            // Raw channel names are refreshed before every redraw, including redraws started by
            // the base class, so the chart draws the current raw channel set.
            RVM.SetRawChannels(ViewManager.GetChannelNames(ChannelViewType.ViewRaw, true));
            return base.ReDraw();
        }
    }
}
