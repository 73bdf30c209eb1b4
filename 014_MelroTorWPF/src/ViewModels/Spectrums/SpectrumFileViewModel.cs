/*
 * Shows the power spectrum of an opened file in the shared chart model and redraws it whenever a
 * PowerAnalysisResultReadyEvent arrives. ReDraw reads the spectrum from the view manager, updates
 * the axes and channel names, copies each channel's powers into arrays and feeds them to the
 * chart. It then announces CombinedSpectrumRedrawComplete. Inter-component events clear, reset or
 * restyle the chart, keep channel visibility in step with other spectrum views, and start a
 * report. The report redraws the chart, waits for it to be ready and saves it as a JPEG named
 * after the first channel. A right-click on the chart opens a head-map window at the clicked
 * frequency.
 */
namespace MelroTor.WPF.ViewModels.Spectrums
{
    #region Using Directives

    using Nordenix.Arction.Control.Models.Dtos.ChartStyles;
    using Nordenix.Common.Scenarios.Interfaces;
    using Nordenix.Common.WPF.Interfaces;
    using Nordenix.Common.WPF.Models.Events;
    using System;
    using System.Collections.Generic;
    using MelroTor.WPF.Models.ViewManagers;
    using System.Threading.Tasks;
    using System.Threading;
    using Nordenix.CoreUtils.PowerProcessing;
    using Nordenix.Common.Scenarios.Helpers;
    using Nordenix.CoreUtils.NFFile;
    using Nordenix.Common.CascadeProcessing.Settings;
    using Nordenix.Common.CascadeProcessing;
    using Zalbezo.CoreUtils.Helpers;
    using System.IO;
    using System.Windows;
    using System.Linq;
    using Prism.Ioc;
    using Zalbezo.Common.DataTypes.Events;
    using Prism.Events;
    using MelroTor.WPF.Controls;
    using Nordenix.CoreUtils.ErrorHandling;
    using Newtonsoft.Json;
    using Nordenix.Arction.Control.RealtimeSpectrum;
    using MelroTor.WPF.Models.Events;
    using Nordenix.Common.WPF.Helpers;
    using MelroTor.WPF.Helpers;
    #endregion

    public class SpectrumFileViewModel : SpectrumBaseViewModel<SpectrumFileViewManager>, IChartStyleViewModel
    {
        #region Constructors and Destructors

        private readonly ICommonSettingsService _settingsService;

        public override string Header => "Spectrum Analysis (File)";
        /// <summary>
        /// Backing value for IsEnabledCursorTracking; the chart model holds the working state.
        /// </summary>
        private bool _isEnabledCursorTracking;
        public bool SaveImage { get; set; }
        /// <summary>
        /// Running maximum of the Y values reported by the chart; ClearCharts sets it back to 0.
        /// </summary>
        public double MaxYValue { get; set; }
        public bool IsEnabledCursorTracking
        {
            get => _isEnabledCursorTracking;
            // Every assignment is also pushed to the chart model, even when the value has not
            // changed.
            set
            {
                _isEnabledCursorTracking = value;
                SVM.SetCursorTracking(value);
            }
        }
        public double MouseValue { get; set; }

        /// <summary>
        /// The base constructor has already created SVM, so it can be configured here.
        /// </summary>
        public SpectrumFileViewModel() : base(isRecording: false)
        {
            _settingsService = ContainerLocator.Current.Resolve<ICommonSettingsService>();
            // Takes the file-mode channel names first; ReDraw assigns them again before each data
            // feed.
            SVM.ChannelNames = ViewManager.ChannelNamesForSpectrumInFileMode;
            SVM.TraceThickness = _settingsService.CombinedSpectrumTraceThickness;
            SVM.MaxYEvent += MaxYEvent;
            SVM.MouseRightClickEvent += ShowHeadMap_Click;
            SVM.ShowContextMenu = true;
            SVM.MousePositionChangedEvent += MousePositionChanged;
            // Each time a power analysis finishes, the chart is redrawn; Dispose removes this
            // subscription.
            EventAggregator.GetEvent<PowerAnalysisResultReadyEvent>().Subscribe(_onAnalysisReady);
            // Starts with the chart-style schema that the view manager currently has selected.
            UpdateChartStyle(ViewManager.GetChartStyle().GetSelectedSchema().ChartProperty);
        }
        /// <summary>
        /// Does nothing while the component is unavailable; otherwise the redraw runs on a worker
        /// task.
        /// </summary>
        private async void _onAnalysisReady()
        {
            if (!IsComponentAvailable)
                return;
            await Task.Factory.StartNew(() =>
            {
                ReDraw();
            });
        }
        #endregion
        private void MousePositionChanged(object sender, double e)
        {
            // Rounded to one decimal place for display, e.g. 10.46 Hz becomes 10.5.
            MouseValue = Math.Round(e, 1);
            RaisePropertyChanged(nameof(MouseValue));
        }
        /// <summary>
        /// Opens a modal head-map window at the frequency that was right-clicked, attached to the
        /// main window.
        /// </summary>
        private void ShowHeadMap_Click(object sender, double frequency)
        {
            try
            {
                var frequencyUpdateWindow = new HeadMapWindow(_settingsService, frequency)
                { };
                App.BindPopupToMainWindow(frequencyUpdateWindow);
                frequencyUpdateWindow.ShowDialog();
            }
            catch (Exception ex)
            {
                // Only exceptions that SpecialExceptionUserNotifications recognises are turned
                // into an error box, shown through the dispatcher; any other exception is
                // rethrown.
                var specialNotification = SpecialExceptionUserNotifications.FindSpecialException(ex);
                if (specialNotification == null)
                    throw;

                Application.Current.Dispatcher.InvokeAsync(() =>
                {
                    MessageBoxService.ShowError(specialNotification.UserMsg, specialNotification.Caption);
                });
            }
        }
        /// <summary>
        /// Keeps the largest value seen; e.g. with MaxYValue at 3, events of 5 and then 4 leave it
        /// at 5.
        /// </summary>
        private void MaxYEvent(object sender, double e)
        {
            if (MaxYValue < e)
            {
                MaxYValue = e;
                RaisePropertyChanged(nameof(MaxYValue));

            }
        }
        #region Methods

        /// <summary>
        /// This override does not call the base, so the base's ChartStyleUpdated handling does not
        /// run for this class.
        /// </summary>
        protected override void OnCommonInterComponentEvent(CommonInterComponentEventArgs eventArgs)
        {
            switch (eventArgs.EventType)
            {
                case CommonInterComponentEventType.ClearCharts:
                    if (IsComponentAvailable)
                    {
                        // Feeding null empties the chart; the maximum is reset only while the
                        // component is available.
                        SVM.FeedData(null, false);
                        MaxYValue = 0;
                    }
                    break;
                case CommonInterComponentEventType.CombinedSpectrumVisibilityChanged:
                    // Data must be a ChannelVisibilityEventArgs, or the cast throws.
                    var channelArgs = (ChannelVisibilityEventArgs)eventArgs.Data;
                    SVM.SetChannelVisibilities(channelArgs);
                    break;
                case CommonInterComponentEventType.CombinedSpectrumRequestChannelCheck:
                    // Answers a visibility request by publishing this chart's current channel
                    // visibilities.
                    Nordenix.Common.WPF.Helpers.PrismHelper.PublishCommonInterComponentEvent(EventAggregator, CommonInterComponentEventType.CombinedSpectrumVisibilityChanged, new ChannelVisibilityEventArgs { ChannelVisibilities = SVM.ChannelVisibilities });
                    break;

            }
        }



        /// <summary>
        ///     The on inter component event.
        /// </summary>
        /// <param name="eventArgs">
        ///     The event type.
        /// </param>
        protected override async void OnInterComponentEvent(InterComponentEventArgs eventArgs)
        {

            switch (eventArgs.EventType)
            {
                case InterComponentEventType.DocumentOpened:
                    {
                        SVM.FeedData(null, false);
                        break;
                    }
                case InterComponentEventType.ResetCharts:
                    {
                        // Clears the chart content and its stored Y maximum.
                        SVM.Reset();
                        SVM.ResetMaxY();
                        break;
                    }
                case InterComponentEventType.AbsolutePowerCombinedSpectrumReport:
                    {
                        // The report runs on a worker task, because it polls with Thread.Sleep
                        // until the chart is ready.
                        await Task.Factory.StartNew(Report);
                        break;
                    }
            }

            // Runs after every event type: if the trace thickness in the settings has changed, the
            // chart is updated to match, truncated to an integer.
            if (SVM.TraceThickness != _settingsService.CombinedSpectrumTraceThickness)
            {
                SVM.SetChannelThickness((int)_settingsService.CombinedSpectrumTraceThickness);
            }
        }


        /// <summary>
        /// Produces the combined-spectrum report image and always announces
        /// AbsolutePowerCombinedSpectrumReportCompleted once it is done, or at once when there are
        /// no powers.
        /// </summary>
        private async void Report()
        {
            if (ViewManager.GetSpectrum().Powers == null)
            {
                EEGPrismHelper.PublishInterComponentEvent(EventAggregator, InterComponentEventType.AbsolutePowerCombinedSpectrumReportCompleted);
                return;
            }

            try
            {
                // Sets the SaveImage flag before the redraw that the report image is taken from.
                SaveImage = true;
                await Task.Factory.StartNew(() =>
                {
                    ReDraw();
                });
                // Polls every 100 ms until the chart has loaded data and reports that image data
                // is ready.
                do
                {
                    Thread.Sleep(100);
                } while (!SVM.DataLoaded || !SVM.IsReadyImageData());

                var path = PathConst.ReportAbsolutePowerCombinedSpectrum;
                if (!Directory.Exists(path))
                    Directory.CreateDirectory(path);
                // Names the file after the first channel, with both slash types turned into '-',
                // e.g. "Fp1/F3" becomes "Fp1-F3.jpeg".
                var fileName = Path.Combine(path, SVM.ChannelNames[0].Replace("/", "-").Replace(@"\", "-") + ".jpeg");
                // Saving goes through the dispatcher, so the chart control is accessed on the UI
                // thread; exceptions are printed and then rethrown.
                Application.Current.Dispatcher.Invoke(() =>
                {
                    try
                    {
                        SVM.SaveImage(fileName);
                    }
                    catch (Exception e)
                    {
                        Console.WriteLine(e);
                        throw;
                    }
                });
                // Waits until the chart reports that it is loaded before announcing completion.
                while (!SVM.IsLoaded)
                {
                    Thread.Sleep(100);
                }
                EEGPrismHelper.PublishInterComponentEvent(EventAggregator, InterComponentEventType.AbsolutePowerCombinedSpectrumReportCompleted);
            }
            catch (Exception e)
            {
                Console.WriteLine(e);
                throw;
            }
        }
        /// <summary>
        /// With justReset set, it returns without reading or drawing anything.
        /// </summary>
        private void ReDraw(bool justReset = false)
        {
            if (justReset)
            {
                return;
            }
            var power = ViewManager.GetSpectrum();

            // Stops when no spectrum has been computed, so no completion event is published in
            // that case.
            if (power.Powers == null)
            {
                return;
            }
            // Axis metadata comes from the spectrum before any data is fed, so the chart scales to
            // this data set.
            var info = SpectrumHelper.GetDefaultMetadata(power);
            SVM.ChannelNames = ViewManager.ChannelNamesForSpectrumInFileMode;
            SVM.UpdateAxis(info);

            var ps = power.Powers;
            var channelsPowerCount = ps.Count;
            var powers = new List<double[]>();
            // Copies each channel's power sequence into its own array, one list entry per channel,
            // in spectrum order.
            for (var i = 0; i < channelsPowerCount; i++)
            {
                powers.Add(ps[i].ToArray());
            }
            SVM.FeedData(powers, false);
            EEGPrismHelper.PublishInterComponentEvent(EventAggregator, InterComponentEventType.CombinedSpectrumRedrawComplete);
        }
        public void UpdateMaxYValues(double value)
        {
            SVM.UpdateMaxY(value);
        }

        public void ResetMaxY()
        {
            SVM.ResetMaxY();
        }
        /// <summary>
        /// Unsubscribes before the base disposal, which also disposes the chart model.
        /// </summary>
        public override void Dispose()
        {
            EventAggregator.GetEvent<PowerAnalysisResultReadyEvent>().Unsubscribe(_onAnalysisReady);
            base.Dispose();
        }

        #endregion
        public void SelectDeselect()
        {
        }


    }
}
