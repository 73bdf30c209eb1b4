/*
 * Runs heart-rate analysis on an opened recording and shows the results in two strip charts, a
 * spectrum-metrics model and a power-spectral-density model. The constructor reads division and
 * center from settings and builds the charts. AnalyzeCommand runs ReDraw off the UI thread, which
 * works in this order: reset every view, ask the view manager for HRV stats, send the time-domain
 * series to the charts and the frequency-domain results to the spectrum and PSD models. It then
 * shows any failure message or sets IsAnalyzed. Document-open and chart-reset events clear
 * everything, and CancelCalculation stops the run that is in progress through a shared token
 * source.
 */
using System;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Input;
using Arction.Wpf.Charting;
using Zalbezo.Common.ViewModels.Base;
using Zalbezo.Common.WPF.Controls.Popups;
using Nordenix.Arction.Control.Charts.Series.Models;
using Nordenix.Arction.Control.HeartSpectrumMetrics;
using Nordenix.Arction.Control.PowerSpectralDensity;
using Nordenix.Common.WPF.Interfaces;
using Nordenix.Common.Scenarios.Helpers;
using MelroTor.WPF.Models.Events;
using MelroTor.WPF.Models.ViewManagers;
using NordeNix.Common.ML2Wrapper.HRV;
using MelroTor.WPF.Views.HeartRates;
using Prism.Commands;
using Prism.Ioc;

namespace MelroTor.WPF.ViewModels.HeartRate
{
    /// <summary>
    /// The heart-rate chart pulls its Y settings from Center, Division and their limits, so these
    /// must be set before that chart is built.
    /// </summary>
    public class HeartRateFileViewModel : HeartRateBaseViewModel<HeartRateFileViewManager>
    {
        #region Members

        /// <summary>
        /// A new source is created for each analysis run and handed to CalculateHeartRateStats. It
        /// stays null until the first run, so cancelling before then does nothing.
        /// </summary>
        private CancellationTokenSource _busyCancellationToken;
        private readonly ICommonSettingsService _settingsService;
        private readonly IBusyIndicatorService _busyIndicatorService;
        private bool _isAnalyzed;

        /// <summary>
        /// Set and rounded in FeedSpectrumMetricsData, which raises the change notice itself
        /// because this auto-property does not.
        /// </summary>
        public double LFHFRatio { get; set; }

        #endregion

        #region Properties
        public override string Header => "Heart Rate (File)";
        public ICommand OnLoadedCommandDef { get; set; }
        public ICommand CenterValueChangedCommand { get; set; }
        public ICommand AnalyzeCommand { get; set; }
        /// <summary>
        /// The start sample of the window, divided by SamplingRate in ReDraw to get the X-axis
        /// start position.
        /// </summary>
        private int _selectedFromIndex { get; set; }
        /// <summary>
        /// When it is zero, ReDraw replaces it with the whole recording length in samples.
        /// DocumentOpened sets it to 6, so after opening a document it stays at 6 and is not
        /// replaced.
        /// </summary>
        private int _selectedToIndex { get; set; }
        /// <summary>
        /// The mean of the evenly resampled heart rate, rounded to two decimals. ResetHR sets it
        /// back to 0.
        /// </summary>
        public double CurrentHeartRate { get; private set; }

        public bool IsAnalyzed
        {
            get => _isAnalyzed;
            // Raises the change notice on every assignment, even when the value is unchanged.
            private set
            {
                _isAnalyzed = value;
                RaisePropertyChanged(nameof(IsAnalyzed));
            }
        }
        #endregion

        public HeartRateFileViewModel()
        {
            _settingsService = ContainerLocator.Current.Resolve<ICommonSettingsService>();
            _busyIndicatorService = ContainerLocator.Current.Resolve<IBusyIndicatorService>();

            // Center is truncated to int. Division keeps the setting's value.
            Division = _settingsService.HeartRateDivision;
            Center = (int)_settingsService.HeartRateCenter;
            MaxDivision = 80;
            MinDivision = 1;
            MaxCenter = 120;
            MinCenter = 40;

            // The intensity chart gets zero center and division and fits its Y axis to the data
            // instead, both on load and after each analysis.
            Intensity = new SeriesChartViewModel(new SeriesChartControlModel(XAxisScrollMode.Strip, false, _settingsService.HeartRateTraceThickness, 
                0, 0, 0, 16, true, false, false, 0, 1, false, 0, 0, 1, false, true, ViewManager.SamplingRate, false, false) { LabelAngle = 90 });

            Intensity.OnChartLoadEvent += _intensityLoadedEventHandler;

            // The heart-rate chart's Y axis is bounded by MinCenter 40 and MaxCenter 120 and
            // starts at the saved Center and Division.
            HeartRateProcessor = new SeriesChartViewModel(new SeriesChartControlModel(XAxisScrollMode.Strip, false, _settingsService.HeartRateTraceThickness, 
                    MinCenter, MaxCenter, 0, 16, true, false, false, Center, Division, false, MaxDivision, MinDivision, 1, true,false, ViewManager.SamplingRate, false, false) { LabelAngle = 90 });
            
            // Division edits made on the chart come back through UpdateDivisionHandler, where they
            // are clamped to 1–80.
            HeartRateProcessor.UpdatedDivision += UpdateDivisionHandler;

            HSMVM = new HeartSpectrumMetricsViewModel();
            PSDVM = new PowerSpectralDensityViewModel();
           
            SetDefaultProps();

            // init commands
            CenterValueChangedCommand = new RelayCommand(CenterOnValueChanged); 
            OnLoadedCommandDef = new RelayCommand<HeartRateFile>(_onLoadedCommand);
            // The async lambda awaits the whole analysis, including the background work started
            // with Task.Factory.StartNew.
            AnalyzeCommand = new DelegateCommand(async () => { await _analyzeCommandHandler(); });

            //events
            HSMVM.ChartMessageHandler += ChartMessageHandler;
            PSDVM.ChartMessageHandler += ChartMessageHandler;
        }

        /// <summary>
        /// Cancel Heart Rate calculations
        /// </summary>
        public void CancelCalculation()
        {
            // Cancels the token passed to CalculateHeartRateStats in the current run, if any.
            _busyCancellationToken?.Cancel();
        }

        #region Handlers
        /// <summary>
        /// Clamps before storing. For example, 95 becomes 80 and 0 becomes 1. The value goes
        /// straight into _division, bypassing the Division setter, and then Division is announced.
        /// </summary>
        protected void UpdateDivisionHandler(object sender, double e)
        {
            // ensure any division value entered within text boxes does not go beyond max and min, otherwise clamp it to the given range
            if (MaxDivision <= e) { e = MaxDivision; }
            if (MinDivision >= e) { e = MinDivision; }

            //Save text box entry to division
            DivisionAndCenterAssistant.TextChanged();
            _division = e;
            RaisePropertyChanged(nameof(Division));
        }
        private void CenterOnValueChanged()
        {
            DivisionAndCenterAssistant.TextChanged();
        }
        private void _intensityLoadedEventHandler(object sender, EventArgs e)
        {
            // Runs each time the intensity chart finishes loading, so the Y axis fits whatever
            // data it holds.
            Intensity?.FitY();
        }

        /// <summary>
        /// On Loaded Handler
        /// </summary>
        /// <param name="control">View UI</param>
        private void _onLoadedCommand(HeartRateFile control)
        {
        }

        private async Task _analyzeCommandHandler()
        {
            // StartNew with an async method returns a Task of a Task. Unwrap makes the await last
            // until ReDraw fully completes, not just until its first await.
            await Task.Factory.StartNew(ReDraw).Unwrap();
        }
        /// <summary>
        /// Each event type is tested on its own. DocumentOpened also resets the analysis window
        /// before clearing the views.
        /// </summary>
        protected override async void OnInterComponentEvent(InterComponentEventArgs eventArgs)
        {
            if (eventArgs.EventType == InterComponentEventType.DocumentOpened)
            {
                _selectedFromIndex = 0;
                _selectedToIndex = 6;
                SetDefaultProps();
                ResetHR(true);
            }
            if (eventArgs.EventType == InterComponentEventType.ResetCharts)
            {
                SetDefaultProps();
                ResetHR(true);
            }
            if (eventArgs.EventType == InterComponentEventType.UpdateHeartRateOptions)
            {
                // Both charts are updated only when the intensity chart's thickness differs from
                // the setting. The value is truncated to int before being applied.
                if (Intensity.TraceThickness != _settingsService.HeartRateTraceThickness)
                {
                    var thickness = (int) _settingsService.HeartRateTraceThickness;
                    Intensity.SetChannelThickness(thickness);
                    HeartRateProcessor.SetChannelThickness(thickness);
                }
            }
        }
        #endregion

        #region Private Methods

        /// <summary>
        /// Clears both charts, the spectrum and PSD models, CurrentHeartRate and IsAnalyzed.
        /// justReset is passed as both arguments of SetDefaultsAndReset; ReDraw passes false, while
        /// the events and InvalidatePage pass true.
        /// </summary>
        private void ResetHR(bool justReset = true)
        {
            Intensity.SetDefaultsAndReset(justReset, justReset);
            HeartRateProcessor.SetDefaultsAndReset(justReset, justReset);
            HSMVM.Reset(true);
            PSDVM.Reset();
            CurrentHeartRate = 0;
            RaisePropertyChanged(nameof(CurrentHeartRate));
            IsAnalyzed = false;
        }

        /// <summary>
        /// failedMessage and exception are captured from the background lambda and read only after
        /// the busy popup is freed, so the error boxes appear after it closes.
        /// </summary>
        private async Task ReDraw()
        {
            // to handle long calculation
            BusyIndicatorPopup busyIndicator = _busyIndicatorService.InitBusyIndicator();
            _busyIndicatorService.SetBusy(busyIndicator, "Calculating...", "Calculation started.");
            var failedMessage = string.Empty;
            Exception exception = null;
            try
            {
                await Task.Run(async () =>
                {
                    ResetHR(false);
                    // Without a heart-rate channel nothing is calculated or drawn.
                    if (ViewManager.HRChannelIndex < 0)
                        return;
                    Intensity.SetXAxisPosition(_selectedFromIndex / ViewManager.SamplingRate, false);
                    HeartRateProcessor.SetXAxisPosition(_selectedFromIndex / ViewManager.SamplingRate, false);
                    if (_selectedToIndex == 0)
                    {
                        // For example, a TotalTimeLength of 300 at a SamplingRate of 256 gives
                        // 76800 samples.
                        _selectedToIndex = ViewManager.TotalTimeLength * ViewManager.SamplingRate;
                    }

                    _busyCancellationToken = new CancellationTokenSource();
                    // The token source is assigned just before this call, so CancelCalculation
                    // reaches this calculation.
                    var hrvAnalyzerOutputData = ViewManager.CalculateHeartRateStats(_busyCancellationToken);
                    _busyIndicatorService.SetBusyProgress(busyIndicator, 70, "Heart Rate stats calculated.");

                    // Only exceptions thrown while the results are processed are caught here. One
                    // thrown by CalculateHeartRateStats escapes ReDraw after the finally block
                    // frees the popup.
                    try
                    {
                        if (hrvAnalyzerOutputData == null)
                        {
                            failedMessage = "HR not calculated. Please Try again.";
                            return;
                        }

                        if (!hrvAnalyzerOutputData.DetectionFlag)
                        {
                            failedMessage = "HR not detected.";
                            return;
                        }

                        // Stays 0 when there are no time stats, which also skips the frequency
                        // section further down.
                        var samplingInterval = 0d;
                        if (hrvAnalyzerOutputData.HrvTimeStats != null)
                        {
                            if (hrvAnalyzerOutputData.HrvTimeStats.TimeEven_s == null || hrvAnalyzerOutputData.HrvTimeStats.TimeEven_s.Length<2)
                            {
                                failedMessage = "HR not calculated. Please Try again.";
                                return;
                            }

                            // The spacing of the first two evenly resampled timestamps sets the
                            // charts' data rate. For example, timestamps 0 and 0.25 s give 0.25 s,
                            // which is 4 Hz.
                            samplingInterval = hrvAnalyzerOutputData.HrvTimeStats.TimeEven_s[1] -
                                            hrvAnalyzerOutputData.HrvTimeStats.TimeEven_s[0];
                            // The rate is applied before feeding the data, so the samples are
                            // spaced correctly on the X axis.
                            _setHeartRateDataRate(1 / samplingInterval);

                            await FeedHeartRateCalculatorData(hrvAnalyzerOutputData.HrvTimeStats);

                            var firstTimestamp = 0;
                            // The earlier check guarantees at least two timestamps, so this is the
                            // real last time rather than the default value.
                            var lastTimestamp = hrvAnalyzerOutputData.HrvTimeStats.TimeEven_s.LastOrDefault();
                            Intensity.SetXAxisRange(firstTimestamp, lastTimestamp, false);
                            Intensity?.UpdateFirstSampleTimeStamp(firstTimestamp);
                            Intensity.FitY();
                            HeartRateProcessor.SetXAxisRange(firstTimestamp, lastTimestamp, false);
                            HeartRateProcessor?.UpdateFirstSampleTimeStamp(firstTimestamp);

                        }

                        // Frequency results are shown only when the time stats produced a positive
                        // interval.
                        if (hrvAnalyzerOutputData.HrvFreqStats != null && samplingInterval > 0)
                        {
                            HSMVM.UpdateMetaData();
                            FeedSpectrumMetricsData(hrvAnalyzerOutputData.HrvFreqStats);
                        }
                    }
                    catch (Exception e)
                    {
                        exception = e;
                    }

                    var completedMessage = exception == null ? "Analysis Complete." : "Analysis Failed.";
                    _busyIndicatorService.SetBusyProgress(busyIndicator, 100, completedMessage);
                    // Gives the UI thread time to show the 100% progress before the popup is
                    // freed.
                    await Task.Delay(200); // let the UI thread process the changes
                });
            }
            finally
            {
                _busyIndicatorService.SetFree(busyIndicator);
            }
            
            // A failure message takes precedence over a captured exception. Both paths leave
            // IsAnalyzed false.
            if (!string.IsNullOrEmpty(failedMessage))
            {
                MessageBoxService.ShowError(failedMessage, "HR Analyze");
                IsAnalyzed = false;
                return;
            }

            if (exception != null)
            {
                MessageBoxService.ShowError($"HR Analyze Failed. {exception.Message}", "HR Analyze Error");
                // Logged after the error box returns.
                await NordenixLogHelper.LogForDiagnosticsAsync(exception, "HeartRateFileViewModel - AnalyzeCommand");
                IsAnalyzed = false;
                return;
            }

            IsAnalyzed = true;
        }


        #endregion

        #region Overrides members

        public override void InvalidatePage()
        {
            base.InvalidatePage();
            // Nothing is reset when the page is unavailable, for example when there is no
            // heart-rate channel.
            if (!IsComponentAvailable) return;
            ResetHR();

        }

        public override bool IsComponentAvailable => base.IsComponentAvailable && ViewManager.HRChannelIndex >= 0;

        public override string PageUnAvailabilityMessage
        {
            get
            {
                // Recording mode is reported before a missing heart-rate channel, and base reasons
                // come last.
                if (ViewManager.IsRecordingMode)
                    return "Live Session is active - no file opened";
                if (ViewManager.HRChannelIndex < 0)
                    return "No Heart Data channel in the recording";
                return base.PageUnAvailabilityMessage;
            }
        }
        
        /// <summary>
        /// Uses the length of the intensity array for all six series, so each heart-rate band array
        /// must be at least that long. Row 0 of the second array is heart rate, followed by ULF,
        /// VLF, LF and HF.
        /// </summary>
        private async Task FeedHeartRateCalculatorData(HrvTimeStats hrvTimeStats)
        {
            var dataSize = hrvTimeStats.Intensity_uV_even.Length;
            var data = new double[1, dataSize];
            var heartRateProcessorData = new double[5, dataSize];

            for (var i = 0; i < dataSize; i++)
            {
                data[0, i] = hrvTimeStats.Intensity_uV_even[i];
                heartRateProcessorData[0, i] = hrvTimeStats.HeartRate_bpm_even[i];
                heartRateProcessorData[1, i] = hrvTimeStats.ULF_HeartRate_even[i];
                heartRateProcessorData[2, i] = hrvTimeStats.VLF_HeartRate_even[i];
                heartRateProcessorData[3, i] = hrvTimeStats.LF_HeartRate_even[i];
                heartRateProcessorData[4, i] = hrvTimeStats.HF_HeartRate_even[i];
            }

            await Intensity.FeedData(data);
            await HeartRateProcessor.FeedData(heartRateProcessorData);

            // Average throws when the series is empty. For example, a mean of 72.456 gives a
            // CurrentHeartRate of 72.46 and a Center of 72.
            var currentHR = hrvTimeStats.HeartRate_bpm_even.Average();

            CurrentHeartRate = Math.Round(currentHR, 2);
            RaisePropertyChanged(nameof(CurrentHeartRate));

            // Centers the heart-rate chart on the measured average.
            Center = (int)Math.Round(currentHR);
            RaisePropertyChanged(nameof(Center));


            // Rounded to two decimals before the change notices are raised.
            RMSSD = Math.Round(hrvTimeStats.RMSSD_ms, 2);
            SDNN = Math.Round(hrvTimeStats.SDNN_ms, 2);
            RaisePropertyChanged(nameof(RMSSD));
            RaisePropertyChanged(nameof(SDNN));
        }

        private void FeedSpectrumMetricsData(HrvFreqStats hrvFreqStats)
        {
            // Index order in these arrays is ULF, VLF, LF, HF.
            var ulf = hrvFreqStats.RelativePctPower_ULF_VLF_LF_HF[0];
            var vlf = hrvFreqStats.RelativePctPower_ULF_VLF_LF_HF[1];
            var lf = hrvFreqStats.RelativePctPower_ULF_VLF_LF_HF[2];
            var hf = hrvFreqStats.RelativePctPower_ULF_VLF_LF_HF[3];

            // Sends the four relative power percentages to the spectrum model, with 0 as the first
            // argument.
            HSMVM.FeedData(0, ulf, vlf, lf, hf);
            // Peak frequencies are rounded to three decimals.
            PeakHF = Math.Round(hrvFreqStats.PeakFreqs_Hz_ULF_VLF_LF_HF[3], 3);
            PeakLF = Math.Round(hrvFreqStats.PeakFreqs_Hz_ULF_VLF_LF_HF[2], 3);
            PeakVLF = Math.Round(hrvFreqStats.PeakFreqs_Hz_ULF_VLF_LF_HF[1], 3);
            PeakULF = Math.Round(hrvFreqStats.PeakFreqs_Hz_ULF_VLF_LF_HF[0], 3);

            RaisePropertyChanged(nameof(PeakULF));
            RaisePropertyChanged(nameof(PeakVLF));
            RaisePropertyChanged(nameof(PeakLF));
            RaisePropertyChanged(nameof(PeakHF));

            // The PSD array must have at least as many entries as the frequency axis, whose length
            // sets count.
            var count = hrvFreqStats.FrequencyAxis_Hz.Length;
            var xVals = new double[count];
            var yVals = new double[count];

            for (var i = 0; i < count; i++)
            {
                xVals[i] = hrvFreqStats.FrequencyAxis_Hz[i];
                yVals[i] = hrvFreqStats.PSD[i];
            }
            PSDVM.UpdateData(xVals, yVals);

            LFHFRatio = Math.Round(hrvFreqStats.LF_HF_Ratio, 2);
            RaisePropertyChanged(nameof(LFHFRatio));
        }

        #endregion

        /// <summary>
        /// Set Heart Rate Data Rate , recalculated based on data size
        /// </summary>
        /// <param name="dataRate"></param>
        private void _setHeartRateDataRate(double dataRate)
        {
            // Both charts get the same rate, recalculated for each analysis from the timestamp
            // spacing.
            Intensity.UpdateMetaData(dataRate, null);
            HeartRateProcessor.UpdateMetaData(dataRate, null);
        }
    }
}
