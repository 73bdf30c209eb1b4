/*
 * Shows stacked power spectra computed from a recorded file, with one chart per channel view
 * model. A PowerAnalysisResultReadyEvent triggers ReDraw on a background task. ReDraw reads the
 * view manager's spectrum, sets the axis and channel names, and copies the powers into a
 * channel-by-frequency array that is fed once every channel view model reports ready. Shared
 * events reset the charts, switch the fill area, or request a report. For a report, Report redraws
 * with SaveImage set, waits for the charts, writes one JPEG per channel and publishes a completion
 * event. The subscription made in the constructor is removed in Dispose.
 */
using System;
using System.Linq;
using System.Drawing.Imaging;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Threading;
using Prism.Ioc;
using Nordenix.Common.WPF.Interfaces;
using Nordenix.Common.WPF.Models.Events;
using Nordenix.Common.WPF.Models.ViewManagers.Base;
using Nordenix.Arction.Control.RealtimeSpectrum;
using MelroTor.WPF.Helpers;
using MelroTor.WPF.Models.Events;
using MelroTor.WPF.Models.ViewManagers;

namespace MelroTor.WPF.ViewModels.Spectrums.Stacked
{
    public class StackedSpectrumFileViewModel : StackedSpectrumBaseViewModel<SpectrumFileViewManager>, IChartStyleViewModel
    {
        #region Overrides

        public override string Header => "Spectrum Analysis (File)";

        #endregion

        #region Constructor

        public StackedSpectrumFileViewModel() : base(false)
        {
            EventAggregator.GetEvent<PowerAnalysisResultReadyEvent>().Subscribe(_onAnalysisReady);
            UpdateChartStyle(ViewManager.GetChartStyle().GetSelectedSchema().ChartProperty);
        }
        #endregion

        #region Internals
        private async void _onAnalysisReady()
        {
            // Results that arrive while the component is not available are dropped; otherwise
            // ReDraw runs on the thread pool.
            if (!IsComponentAvailable)
            {
                return;
            }

            await Task.Factory.StartNew(() =>
            {
                ReDraw();
            });
        }

        #endregion

        #region Inter-component events

        protected override async void OnInterComponentEvent(InterComponentEventArgs eventArgs)
        {
            base.OnInterComponentEvent(eventArgs);

            // While the component is available, a mode change blanks every chart with null data
            // and resets MaxYValue to 0.
            if (eventArgs.EventType == InterComponentEventType.RecordingModeChanged)
            {
                if (IsComponentAvailable)
                {
                    UpdateChannelNames();
                    FeedData(GenerateNullData());
                    MaxYValue = 0;
                }
            }

            // ResetCharts clears each channel's data and its stored maximum Y.
            if (eventArgs.EventType == InterComponentEventType.ResetCharts)
            {
                ChannelVMList.ForEach(x =>
                {
                    x.Reset();
                    x.ResetMaxY();
                });
            }

            if (eventArgs.EventType == InterComponentEventType.UpdateStackedSpectrumOptions)
            {
                // Data is cast to bool here, switching the filled area under each channel's curve
                // on or off.
                var arg = (bool)eventArgs.Data;
                foreach (var channelVM in ChannelVMList)
                {
                    channelVM.SetFillArea(arg);
                }
            }

            if (eventArgs.EventType == InterComponentEventType.AbsolutePowerStackedSpectrumReport)
            {
                // Report polls with Thread.Sleep, so it is started on the thread pool rather than
                // run on the calling thread.
                await Task.Run(Report);
            }

            if (eventArgs.EventType == InterComponentEventType.RecordingModeChanged)
            {
                // Data is a bool for this event; channel names are refreshed again only when it is
                // true.
                if (!(bool)eventArgs.Data)
                {
                    return;
                }
                UpdateChannelNames();
            }
        }

        private async void Report()
        {
            // Without powers there is nothing to save, so completion is published at once and the
            // requester still receives its completion event.
            if (ViewManager.GetSpectrum().Powers == null)
            {
                EEGPrismHelper.PublishInterComponentEvent(EventAggregator, InterComponentEventType.AbsolutePowerStackedSpectrumReportCompleted);
                return;
            }

            SaveImage = true;
            await Task.Factory.StartNew(() =>
                        {
                            ReDraw();
                        });

            // Polls every 100 ms; the loop ends only once there is at least one channel and each
            // channel has its data loaded and its image data ready.
            while (true)
            {
                Thread.Sleep(100);

                if (!ChannelVMList.Any())
                {
                    continue;
                }

                if (ChannelVMList.All(x => x.DataLoaded && x.IsReadyImageData()))
                {
                    break;
                }
            }
            // Save Chart
            ChannelVMList.ForEach((x) =>
            {
                var reportFolder = PathConst.ReportAbsolutePowerStackedSpectrum;
                if (!System.IO.Directory.Exists(reportFolder))
                {
                    System.IO.Directory.CreateDirectory(reportFolder);
                }

                // The first channel name becomes the file name with '/' and '\' replaced by '-',
                // so a name such as Fp1/F3 becomes Fp1-F3.jpeg and no separator creates a
                // subfolder. The save is invoked on the dispatcher because the chart belongs to
                // the UI thread.
                var fileName = System.IO.Path.Combine(reportFolder, x.ChannelNames[0].Replace("/", "-").Replace("\\", "-") + ".jpeg");
                Application.Current.Dispatcher.Invoke(() => x.SaveImage(fileName));
            });

            var commonSettingService = ContainerLocator.Current.Resolve<ICommonSettingsService>();

            // A second wait, until every channel reports IsLoaded, comes before clearing SaveImage
            // and publishing completion.
            while (!ChannelVMList.Any() || !ChannelVMList.All(x => x.IsLoaded))
            {
                Thread.Sleep(100);
            }

            SaveImage = false;

            EEGPrismHelper.PublishInterComponentEvent(EventAggregator, InterComponentEventType.AbsolutePowerStackedSpectrumReportCompleted);
        }

        #endregion

        #region Internals
        
        private void ReDraw(bool justReset = false)
        {
            // A true justReset returns before any work.
            if (justReset)
            {
                return;
            }
            var spectrum = ViewManager.GetSpectrum();
            if (spectrum.Powers == null)
            {
                return;
            }

            // DeltaX is the spacing of the first two frequency bins, so bins at 0 and 0.5 give
            // 0.5; FreqAxis therefore needs at least two entries.
            var axis = new Nordenix.CoreUtils.DataProcessing.SpectrumAxisInfo
            {
                YMin = 0,
                YMax = 10,
                XMin = 0,
                DeltaX = spectrum.FreqAxis[1] - spectrum.FreqAxis[0],
                XUnit = string.Empty,
            };
            UpdateChannelNames();
            UpdateAxis(axis);

            // In the combined A-and-B view the powers are mapped to view A before plotting; other
            // views use the powers as they are.
            var multiChannelsOfDoubles = ViewManager.MontageOptions.OutputSetting.OutputView == Nordenix.Common.CascadeProcessing.ChannelViewType.ViewAAndB ?
                Nordenix.Common.CascadeProcessing.NFChannelMapInfo.GetViewFromView(spectrum.Powers, Nordenix.Common.CascadeProcessing.ChannelViewType.ViewAAndB, Nordenix.Common.CascadeProcessing.ChannelViewType.ViewA, ViewManager.MontageOptions.MontageType)
                : spectrum.Powers;

            var spectrumLength = multiChannelsOfDoubles.Count;
            // Rows follow the mapped channel count and columns follow the length of the first
            // power row, while the copy loop reads as many columns as the first mapped row holds.
            var allDataArray = new double[spectrumLength, spectrum.Powers.First().Length];
            double maximumYValuetemp = 0;
            for (int i = 0; i < multiChannelsOfDoubles.Count; i++)
            {
                for (int j = 0; j < multiChannelsOfDoubles[0].Length; j++)
                {
                    var plotVal = multiChannelsOfDoubles[i][j];
                    if (maximumYValuetemp < plotVal)
                    {
                        maximumYValuetemp = plotVal;
                    }
                    allDataArray[i, j] = multiChannelsOfDoubles[i][j];
                }
            }

            // Feeding waits on the thread pool until every channel view model is ready, so the
            // redraw-complete event below may be published before the data is fed.
            Task.Run(() =>
            {
                while (!ChannelVMList.All(x => x.IsReady))
                {
                    Thread.Sleep(100);
                }
                FeedData(allDataArray);
            });

            EEGPrismHelper.PublishInterComponentEvent(EventAggregator, InterComponentEventType.StackedSpectrumRedrawComplete);
        }

        #endregion
        #region Public Interface
        public void UpdateMaxYValues(double newValue) => UpdateMaxY(newValue);

        #endregion

        #region Clean up
        public override void Dispose()
        {
            EventAggregator.GetEvent<PowerAnalysisResultReadyEvent>().Unsubscribe(_onAnalysisReady);
            base.Dispose();
        }
        #endregion
    }
}
