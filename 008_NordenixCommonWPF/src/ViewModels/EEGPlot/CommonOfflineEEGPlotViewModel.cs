/*
 * Drives the file-mode EEG chart. The constructor resolves the settings and media services from
 * the Prism container, builds RVM from them and the view manager's sampling rate, and wires RVM's
 * events to settings updates, user-action logging and inter-component events. ReDraw takes all
 * channel data from the view manager, converts it, sets the x-axis range and channels, feeds the
 * data and then the annotations. When filtering or montage options change, the visible range is
 * saved in LastRange so the redraw keeps it, then cleared through the dispatcher. Other
 * inter-component events toggle IsEEGActive or update scrolling, trace thickness, channel
 * visibility, zoom position or annotations, and then the base handler runs.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using Nordenix.Arction.Control.Helpers;
using Nordenix.Arction.Control.Markers;
using Nordenix.Arction.Control.Models;
using Nordenix.Arction.Control.Models.Dtos.ChartStyles;
using Nordenix.Arction.Control.PolyGraph.File;
using Nordenix.Common.Scenarios.Helpers;
using Nordenix.Common.WPF.Helpers;
using Nordenix.Common.WPF.Interfaces;
using Nordenix.Common.WPF.Models.Events;
using Nordenix.Common.WPF.Models.ViewManagers.Base;
using Nordenix.Common.WPF.ViewModels.Base;
using Prism.Ioc;

namespace Nordenix.Common.WPF.ViewModels.EEGPlot
{
    public class CommonOfflineEEGPlotViewModel<TViewManager> : NordenixCommonDocumentComponent<TViewManager>,
        IChartStyleViewModel
        where TViewManager : FileViewManager
    {
        /// <summary>
        /// Starts true. WindowLoaded and WindowUnLoaded events whose data type name contains
        /// "ViewModels.EEGPlot" set it to true or false.
        /// </summary>
        public bool IsEEGActive { get; set; } = true;
        /// <summary>
        /// Range captured before a redraw. When both members are null, ReDraw uses RVM's defaults.
        /// </summary>
        protected (double? XAxisMin, double? XAxisMax) LastRange;

        /// <summary>
        /// Read by AddOrUpdateAnnotations and _refreshAnnotations. When set with ShowOnlySelected
        /// true, only the selected markers are drawn as boundaries.
        /// </summary>
        protected ShowOnlySelectedMarkersModel MarkersDataModel;

        public override string Header => "EEG Plot (File)";

        public EEGPlotFileControlViewModel RVM { get; set; }

        protected ICommonSettingsService SettingsService { get; }
        protected MelroTor.Presenter.Interfaces.IMediaService MediaService { get; }

        /// <summary>
        /// Read from the view manager on each access, not cached.
        /// </summary>
        protected bool DataFlipped => ViewManager.IsDataFlipped();

        public CommonOfflineEEGPlotViewModel(bool initCleanChannels)
        {
            SettingsService = Prism.Ioc.ContainerLocator.Container.Resolve<ICommonSettingsService>();
            MediaService = Prism.Ioc.ContainerLocator.Container.Resolve<MelroTor.Presenter.Interfaces.IMediaService>();
            // ViewManager is used here, so the base constructor must already have made it
            // available.
            RVM = new EEGPlotFileControlViewModel(MediaService, SettingsService.EEGTempDivision,
                SettingsService.MinEEGStartupScreenLength,
                SettingsService.EEGStartupScreenLength, ViewManager.SamplingRate,
                SettingsService.EEGPlotScrollTypeOptions, SettingsService.EEGTraceThickness, initCleanChannels);
            // Asks other components for their channel visibilities. This class answers that same
            // event type by publishing ChangeChannelVisibility with RVM's current visibilities.
            PrismHelper.PublishCommonInterComponentEvent(EventAggregator,
                CommonInterComponentEventType.GetChannelVisibilities);
            RVM.DivisionResetEvent += RVMOnDivisionResetEvent;
            RVM.DivisionChangedEvent += RvmOnDivisionChangedEvent;
            RVM.FlipDataEvent += RVMOnFlipDataEvent;
            RVM.ChartMessageHandler += _chartMessageHandler;
            RVM.ChannelVisibilitiesChangedEvent += _channelVisibilitiesChangedEvent;
            RVM.XAxisChangedEvent += _rvmXAxisChangedEvent;
            RVM.Loaded += _rvmLoaded;
            RVM.SelectDeselectAllChannelsEvent += RVM_SelectDeselectAllChannelsEvent;
            // Starts RVM with the view manager's current flip state.
            RVM.IsDataFlipped = DataFlipped;
            // Applies the currently selected chart style schema at startup.
            UpdateChartStyle(ViewManager.GetChartStyle().GetSelectedSchema().ChartProperty);
        }
        protected virtual void RVM_SelectDeselectAllChannelsEvent(object sender, System.EventArgs e)
        {
            RVM.SelectDeselectAllChannels();
        }

        private void _rvmLoaded(object sender, EventArgs e)
        {
            PrismHelper.PublishCommonInterComponentEvent(EventAggregator, CommonInterComponentEventType.EEGPLotFileOpened);
        }

        private void _rvmXAxisChangedEvent(object sender, EventArgs e)
        {
            EventAggregator.GetEvent<XAxisChangedEvent>().Publish();
        }

        private void _channelVisibilitiesChangedEvent(object sender, Zalbezo.Common.DataTypes.Events.ChannelVisibilityEventArgs e)
        {
            PrismHelper.PublishCommonInterComponentEvent(EventAggregator,
                CommonInterComponentEventType.ChangeChannelVisibility, e);
        }

        private void _chartMessageHandler(object sender, string e)
        {
            NordenixLogHelper.AddUserAction(e);
        }

        private async void RVMOnFlipDataEvent(object sender, EventArgs e)
        {
            // Flips the data in the view manager first, so the redraw reads the flipped channels.
            ViewManager.FlipData();
            await ReDraw();
        }

        private void RVMOnDivisionResetEvent(object sender, EventArgs e)
        {
            // Reset copies the saved division into the temporary setting and into RVM.
            SettingsService.EEGTempDivision = SettingsService.EEGDivision;
            RVM.Division = SettingsService.EEGDivision;
        }

        private void RvmOnDivisionChangedEvent(object sender, double e)
        {
            // Only the temporary division changes; EEGDivision keeps the value that a reset
            // restores.
            SettingsService.EEGTempDivision = e;
        }
        protected virtual async Task ReDraw()
        {
            // RVM is reset before the data checks, so null or empty channel data leaves the chart
            // cleared.
            RVM.ResetReport();
            RVM.SetSamplingFrequency(ViewManager.SamplingRate);
            var channelDataList = ViewManager.GetAllChannelData();
            if (channelDataList == null)
            {
                return;
            }
            if (!channelDataList.Any())
            {
                return;
            }
            var data = EEGPlotHelper.ConvertData(channelDataList);
            // Columns are samples, so the duration in seconds is the column count divided by the
            // rate. For example, 25,600 samples at 256 Hz give 100 s.
            var duration = (double)data.GetLength(1) / ViewManager.SamplingRate;
            // The initial window is the smaller of the startup length and the recording. A 10 s
            // startup length on a 100 s recording gives a 10 s window.
            var widthInternal = SettingsService.EEGStartupScreenLength < duration ? SettingsService.EEGStartupScreenLength : duration;
            if (LastRange.XAxisMin != null && LastRange.XAxisMax != null)
            {
                // A saved range of 0 to 0 is widened to 0 to 8 s so the window width is not zero.
                if (LastRange.XAxisMin == 0 && LastRange.XAxisMax == 0)
                {
                    LastRange.XAxisMax = 8;
                }
                widthInternal = LastRange.XAxisMax.Value - LastRange.XAxisMin.Value;
            }
            else
            {
                // No saved range: RVM gets its defaults and the axis starts at 0 with the computed
                // width.
                RVM.SetDefaults();
            }
            RVM.SetXAxisRange(LastRange.XAxisMin ?? 0, LastRange.XAxisMax ?? widthInternal, true);

            RVM.UpdateFirstSampleTimeStamp(0);
            RVM.SetRecordingInformation(duration);
            RVM.SetChannels(ViewManager.GetChannelWithColors());

            await RVM.FeedData(new ChartData(data, SettingsService.HRChannelScale, SettingsService.HRBChannelScale));
            // Annotations are fed only after the data feed has completed.
            AddOrUpdateAnnotations();
        }

        private void _addOrUpdateBoundaryAnnotations(List<Arction.Control.Models.Dtos.Markers.AnnotationDto> annotationDtos = null)
        {
            // A null argument falls back to the view manager's annotations, then to an empty list.
            annotationDtos ??= ViewManager.GetAnnotations() ?? new List<Arction.Control.Models.Dtos.Markers.AnnotationDto>();
            // Start and End are sample indices; dividing by the rate gives seconds. For example,
            // sample 512 at 256 Hz is at 2 s.
            var mapDto = annotationDtos.Select(x => new Arction.Control.Markers.MarkerModel(ViewManager.SamplingRate)
            {
                Color = x.Color,
                Max = (double)x.End / ViewManager.SamplingRate,
                Min = (double)x.Start / ViewManager.SamplingRate,
                MarkerType = x.MarkerType,
                Name = x.Name
            }).ToList();
            RVM.FeedBoundaryAnnotation(mapDto);
        }

        protected override async void OnCommonInterComponentEvent(CommonInterComponentEventArgs eventArgs)
        {
            if (eventArgs.EventType == CommonInterComponentEventType.WindowLoaded)
            {
                // GetType is called on Data directly, so WindowLoaded events must carry non-null
                // data.
                if (eventArgs.Data.GetType().FullName.Contains("ViewModels.EEGPlot"))
                {
                    IsEEGActive = true;
                    RaisePropertyChanged(nameof(IsEEGActive));
                }
            }

            if (eventArgs.EventType == CommonInterComponentEventType.FilteringAndMontageOptionsChanged)
            {
                // Saves the visible range so ReDraw restores it instead of the startup window.
                LastRange = RVM.GetRange();
                try
                {
                    await ReDraw();
                }
                catch (OutOfMemoryException)
                {
                    // Shown only for out-of-memory failures; other exceptions from ReDraw pass
                    // through.
                    MessageBoxService.ShowError(
                        "Out of memory. Please free up some memory by closing other applications or increase your computer's memory.");
                    return;
                }

                // The clearing is queued on the dispatcher, so it runs after the current work, and
                // later redraws such as InvalidatePage start from defaults again.
                Application.Current.Dispatcher.InvokeAsync(() =>
                {
                    LastRange.XAxisMin = null;
                    LastRange.XAxisMax = null;
                });
                // This event type returns here and never reaches the base handler.
                return;
            }

            if (eventArgs.EventType == CommonInterComponentEventType.WindowUnLoaded && eventArgs.Data != null)
            {
                if (eventArgs.Data.GetType().FullName?.Contains("ViewModels.EEGPlot") == true)
                {
                    IsEEGActive = false;
                    RaisePropertyChanged(nameof(IsEEGActive));
                }
            }

            if (eventArgs.EventType == CommonInterComponentEventType.UpdateEEGPlotScrollOptions)
            {
                RVM.SetScrollOptions(SettingsService.EEGPlotScrollTypeOptions);
            }

            if (eventArgs.EventType == CommonInterComponentEventType.UpdateEEGChannelOptions)
            {
                // Thickness is reapplied only when it differs, and the setting is cast to int
                // before it is applied.
                if (RVM.ChartViewModel.TraceThickness != SettingsService.EEGTraceThickness)
                {
                    RVM.ChartViewModel.SetChannelThickness((int)SettingsService.EEGTraceThickness);
                }
            }

            if (eventArgs.EventType == CommonInterComponentEventType.ChangeChannelVisibility)
            {
                // Data must be a ChannelVisibilityEventArgs for this event type.
                var data = (Zalbezo.Common.DataTypes.Events.ChannelVisibilityEventArgs)eventArgs.Data;
                RVM.ChartViewModel.SetChannelVisibilities(data);
            }

            if (eventArgs.EventType == CommonInterComponentEventType.GetChannelVisibilities)
            {
                // Answers a visibility query with RVM's current visibilities, which other
                // components receive as a ChangeChannelVisibility event.
                PrismHelper.PublishCommonInterComponentEvent(EventAggregator,
                    CommonInterComponentEventType.ChangeChannelVisibility,
                    new Zalbezo.Common.DataTypes.Events.ChannelVisibilityEventArgs()
                    {
                        ChannelVisibilities = RVM.ChartViewModel.ChannelVisibilities
                    });
            }


            if (eventArgs.EventType == CommonInterComponentEventType.MediaFilePosition)
            {
                if (eventArgs.Data == null)
                {
                    return;
                }

                // Data is a media position; its total seconds move the zoom bar, so 1 min 30 s
                // becomes 90.
                var data = (TimeSpan)eventArgs.Data;
                RVM.SetZoomBarPosition(data.TotalSeconds);
            }

            if (eventArgs.EventType == CommonInterComponentEventType.RefreshAnnotations)
            {
                _refreshAnnotations();
            }

            base.OnCommonInterComponentEvent(eventArgs);
        }

        protected void AddOrUpdateAnnotations()
        {
            // Only selected markers with at least one boundary pair are drawn, and the first pair
            // gives their start and end samples.
            if (MarkersDataModel?.ShowOnlySelected == true)
            {
                _addOrUpdateBoundaryAnnotations(MarkersDataModel.SelectedMarkers.Where(x => x.BoundaryIndices.Any())
                    .Select(x => new Arction.Control.Models.Dtos.Markers.AnnotationDto()
                    {
                        Color = x.GetOriginalColor(), Name = x.Name, Start = x.BoundaryIndices[0].Key,
                        End = x.BoundaryIndices[0].Value, MarkerType = x.MarkerType
                    }).ToList());
                return;
            }

            // Otherwise all of the view manager's annotations are refreshed through the marker
            // helper.
            _refreshAnnotations();
        }

        private void _refreshAnnotations()
        {
            var annotationList = ViewManager.GetAnnotations();
            var samplingRate = ViewManager.SamplingRate;
            var annotationDtos = EEGPlotHelper.GetMarkerModels(annotationList, samplingRate, MarkersDataModel);
            RVM.FeedAnnotation(annotationDtos);
        }

        public override void Dispose()
        {
            base.Dispose();
            RVM.Dispose();
        }

        public override async void InvalidatePage()
        {
            base.InvalidatePage();
            // Skips the redraw when the component is not available.
            if (!IsComponentAvailable)
            {
                return;
            }

            await ReDraw();
        }

        protected override void RegisterViewManagerEvents(bool shallUnRegister)
        {
            base.RegisterViewManagerEvents(shallUnRegister);
        }

        public void UpdateChartStyle(ChartStyleDto styleDto)
        {
            // Channels are set again first, so the style is applied to the current channel colors.
            RVM.SetChannels(ViewManager.GetChannelWithColors());
            RVM.UpdateChartStyle(styleDto);
        }
    }
}
