/*
 * Live heart rate page that turns heart rate and heart spectrum events from the live EEG view
 * manager into chart data and headline statistics. Heart rate events fill an intensity trace, five
 * heart rate traces and status values such as signal quality, RMSSD and SDNN. Spectrum events feed
 * the spectrum metrics view, the power spectral density view and four peak values. Time events
 * slide a 60 second x-axis window over both traces. Recording start, recording mode changes and
 * first page display reset or configure the charts, and the division and center spinners on the
 * loaded view set the heart rate axis values.
 */
using System;
using System.Windows;
using System.Windows.Input;
using System.Windows.Media;
using Arction.Wpf.Charting;
using Zalbezo.Common.ViewModels.Base;
using Nordenix.Arction.Control.Charts.Series.Models;
using Nordenix.Common.WPF.Interfaces;
using Nordenix.CoreUtils.LiveRecording;
using MelroTor.Scenarios.Models;
using MelroTor.Scenarios.Recording;
using MelroTor.WPF.Interfaces;
using MelroTor.WPF.Models.Events;
using MelroTor.WPF.Models.ViewManagers;
using Prism.Ioc;

namespace MelroTor.WPF.ViewModels.HeartRate;

public class HeartRateLiveViewModel :
    HeartRateBaseViewModel<EEGLiveViewManager>,
    IEEGLiveProcessingConsumer
{
    private readonly ICommonSettingsService _settingsService;
    private bool _isUpdatedMetaData;

    private Views.HeartRates.HeartRate _control;

    public override string Header => "Heart Rate (Live)";

    private double xMin { get; set; }

    public EEGLiveProcessing RequiredLiveProcessing => EEGLiveProcessing.HeartRate;

    public HeartRateLiveViewModel()
    {
        _settingsService = ContainerLocator.Current.Resolve<ICommonSettingsService>();

        // Division and center start from saved settings, and the minimum and maximum values set
        // below are passed to the heart rate chart model.
        Division = _settingsService.HeartRateDivision;
        Center = (int)_settingsService.HeartRateCenter;

        MaxDivision = 80;
        MinDivision = 1;
        MaxCenter = 120;
        MinCenter = 40;

        Intensity = new SeriesChartViewModel(new SeriesChartControlModel(
            XAxisScrollMode.None,
            true,
            _settingsService.HeartRateTraceThickness,
            0,
            0,
            0,
            60,
            true,
            false, false, 0, 1, false, 0, 0, 1, false, false, ViewManager.SamplingRate, false, false) { LabelAngle = 90 });

        HeartRateProcessor = new SeriesChartViewModel(new SeriesChartControlModel(
            XAxisScrollMode.None,
            true,
            _settingsService.HeartRateTraceThickness,
            MinCenter,
            MaxCenter, 0, 60, true,
            false, false, Center, Division, false, MaxDivision, MinDivision, 1, true, false, ViewManager.SamplingRate, false, false) { LabelAngle = 90 });

        HSMVM = new Nordenix.Arction.Control.HeartSpectrumMetrics.HeartSpectrumMetricsViewModel();

        PSDVM = new Nordenix.Arction.Control.PowerSpectralDensity.PowerSpectralDensityViewModel();

        SetDefaultProps();

        OnLoadedCommandDef = new RelayCommand<Views.HeartRates.HeartRate>(OnLoadedCommand);

        HSMVM.ChartMessageHandler += ChartMessageHandler;
        PSDVM.ChartMessageHandler += ChartMessageHandler;
    }

    private void CenterOnValueChanged(object sender, RoutedPropertyChangedEventArgs<object> e)
    {
        // A cleared spinner falls back to the minimum center of 40; otherwise the value's text
        // goes through int.Parse, which throws on text that is not a whole number.
        if (e.NewValue == null)
        {
            Center = MinCenter;
        }
        else
        {
            Center = int.Parse(e.NewValue.ToString());
        }

        DivisionAndCenterAssistant.TextChanged();
        RaisePropertyChanged(nameof(Center));
    }

    private void DivisionOnValueChanged(object sender, RoutedPropertyChangedEventArgs<object> e)
    {
        if (e.NewValue == null)
        {
            // A cleared spinner falls back to the minimum division of 1.
            Division = MinDivision;
        }
        else
        {
            Division = int.Parse(e.NewValue.ToString());
        }

        RaisePropertyChanged(nameof(Division));
        DivisionAndCenterAssistant.TextChanged();
    }

    protected override void RegisterViewManagerEvents(bool shallUnRegister)
    {
        base.RegisterViewManagerEvents(shallUnRegister);

        // Base registration runs first in both directions; unregistering removes the same five
        // handlers and returns before anything is added again.
        if (shallUnRegister)
        {
            ViewManager.HeartRateUpdateEvent -= _viewManager_HeartRateUpdateEvent;
            ViewManager.HeartSpectrumUpdateEvent -= _viewManager_HeartSpectrumUpdateEvent;
            ViewManager.TimeUpdateEvent -= _viewManager_TimeUpdateEvent;
            ViewManager.RecordingStartedEvent -= _viewManager_RecordingStartedEvent;
            ViewManager.PlayStopStateChangedEvent -= _viewManager_PlayStopStateChangedEvent;
            return;
        }

        ViewManager.HeartRateUpdateEvent += _viewManager_HeartRateUpdateEvent;
        ViewManager.HeartSpectrumUpdateEvent += _viewManager_HeartSpectrumUpdateEvent;
        ViewManager.TimeUpdateEvent += _viewManager_TimeUpdateEvent;
        ViewManager.RecordingStartedEvent += _viewManager_RecordingStartedEvent;
        ViewManager.PlayStopStateChangedEvent += _viewManager_PlayStopStateChangedEvent;
    }

    private void _viewManager_PlayStopStateChangedEvent(object sender, PlayStopStateEventModel e)
    {
    }

    private void Reset()
    {
        // Charts and spectrum views are reset before the default values, so the axis range and
        // zeroed statistics are applied to empty charts.
        Intensity.SetDefaultsAndReset();
        HeartRateProcessor.SetDefaultsAndReset();

        HSMVM.Reset();
        PSDVM.Reset();

        SetDefaultValues();
    }

    private void SetDefaultValues()
    {
        xMax = 60;

        BadSignalColor = Colors.Gray.ToString();
        RMSSD = 0;
        SDNN = 0;

        RaisePropertyChanged(nameof(BadSignalColor));
        RaisePropertyChanged(nameof(RMSSD));
        RaisePropertyChanged(nameof(SDNN));

        PeakHF = 0;
        PeakLF = 0;
        PeakVLF = 0;
        PeakULF = 0;
        CurrentHeartRate = 0;

        RaisePropertyChanged(nameof(CurrentHeartRate));
        RaisePropertyChanged(nameof(PeakULF));
        RaisePropertyChanged(nameof(PeakVLF));
        RaisePropertyChanged(nameof(PeakLF));
        RaisePropertyChanged(nameof(PeakHF));

        // Both traces return to a 0 to 60 second window starting at time 0, matching xMax above.
        Intensity?.SetXAxisRange(0, xMax, true);
        Intensity?.UpdateFirstSampleTimeStamp(0);

        HeartRateProcessor?.SetXAxisRange(0, xMax, true);
        HeartRateProcessor?.UpdateFirstSampleTimeStamp(0);

        SetDefaultProps();
    }

    private void UpdateMetaData()
    {
        // Runs at most once per instance: the flag is set even when no recording exists, so a
        // recording that starts later is configured through the recording started handler.
        if (_isUpdatedMetaData)
        {
            return;
        }

        if (ViewManager.CurrentRecording != null)
        {
            _updateMetaData(true);
        }

        _isUpdatedMetaData = true;
    }

    private int xMax { get; set; } = 60;

    public double CurrentHeartRate { get; private set; }

    public override void InvalidatePage()
    {
        base.InvalidatePage();

        if (!IsComponentAvailable)
        {
            return;
        }

        UpdateMetaData();
    }

    /// <summary>
    /// The page also requires the view manager to report heart data.
    /// </summary>
    public override bool IsComponentAvailable => base.IsComponentAvailable && ViewManager.HasHeartData;

    public override string PageUnAvailabilityMessage
    {
        get
        {
            // A non-recording session is reported before a missing heart channel, and the base
            // message is used only when both checks pass.
            if (!ViewManager.IsRecordingMode)
            {
                return "The analysis Session is active - no live raw plot data";
            }

            if (ViewManager.HasHeartData is false)
            {
                return "No Heart Data channel in the recording";
            }

            return base.PageUnAvailabilityMessage;
        }
    }

    public override double MinRequiredTemplateWidth => 600;

    public override double MinRequiredTemplateHeight => 500;

    public ICommand OnLoadedCommandDef { get; set; }

    private void _viewManager_HeartRateUpdateEvent(object sender, HeartRateUpdateArgs e)
    {
        try
        {
            // Row 0 of the incoming array is the intensity trace, rows 1 to 5 are the five heart
            // rate traces, and row 6 carries status values in its first three columns, so at least
            // 7 rows and 3 columns are required or indexing throws.
            var dataFromDevice = e.Data;

            dataFromDevice.GetUpperBound(0);
            int iEndOfDestPoints = dataFromDevice.GetUpperBound(1) + 1;

            var intensity = new double[1, iEndOfDestPoints];
            var heartRate = new double[5, iEndOfDestPoints];

            // Rows are copied by position; a 7 by 25 array gives a 1 by 25 intensity array and a 5
            // by 25 heart rate array, with row 6 left out of both.
            for (int iChanNum = 0; iChanNum < 6; iChanNum++)
            {
                for (int iDataIndex = 0; iDataIndex < iEndOfDestPoints; iDataIndex++)
                {
                    var value = dataFromDevice[iChanNum, iDataIndex];

                    if (iChanNum == 0)
                    {
                        intensity[0, iDataIndex] = value;
                    }

                    if (iChanNum is >= 1 and <= 5)
                    {
                        heartRate[iChanNum - 1, iDataIndex] = value;
                    }
                }
            }

            Intensity?.FeedData(intensity);
            Intensity?.FitY();

            HeartRateProcessor?.FeedData(heartRate);

            // The headline rate is the first sample of row 1 rounded to two places, so 72.456
            // becomes 72.46; a status value of exactly 1 after rounding turns the quality
            // indicator red.
            CurrentHeartRate = Math.Round(heartRate[0, 0], 2);
            BadSignalColor = Math.Round(dataFromDevice[6, 0], 2) == 1.0 ? "RED" : "Green";

            RMSSD = Math.Round(dataFromDevice[6, 1], 2);
            SDNN = Math.Round(dataFromDevice[6, 2], 2);

            RaisePropertyChanged(nameof(CurrentHeartRate));
            RaisePropertyChanged(nameof(BadSignalColor));
            RaisePropertyChanged(nameof(RMSSD));
            RaisePropertyChanged(nameof(SDNN));
        }
        catch (Exception)
        {
            // Any failure breaks into the debugger and is then rethrown unchanged to the event
            // source.
            System.Diagnostics.Debugger.Break();
            throw;
        }
    }

    private void _viewManager_HeartSpectrumUpdateEvent(object sender, HeartSpectrumUpdateArgs e)
    {
        try
        {
            var dataFromDevice = e.Data;

            int iEndOfDestPoints = dataFromDevice.GetUpperBound(1) + 1;

            // The spectrum metrics view receives the whole array with its index. The rest of this
            // method reads row 0 as frequency, row 1 as amplitude and row 2, columns 0 to 3, as
            // the ULF, VLF, LF and HF peaks, so at least 3 rows and 4 columns are needed.
            HSMVM?.FeedData(e.Index, dataFromDevice);

            PeakHF = Math.Round(dataFromDevice[2, 3], 3);
            PeakLF = Math.Round(dataFromDevice[2, 2], 3);
            PeakVLF = Math.Round(dataFromDevice[2, 1], 3);
            PeakULF = Math.Round(dataFromDevice[2, 0], 3);

            RaisePropertyChanged(nameof(PeakULF));
            RaisePropertyChanged(nameof(PeakVLF));
            RaisePropertyChanged(nameof(PeakLF));
            RaisePropertyChanged(nameof(PeakHF));

            //feed in new data
            double[] frequency = new double[iEndOfDestPoints];
            double[] amplitude = new double[iEndOfDestPoints];

            // Frequency and amplitude are split into parallel arrays of equal length, one point
            // per column.
            for (int i = 0; i < iEndOfDestPoints; i++)
            {
                frequency[i] = dataFromDevice[0, i];
                amplitude[i] = dataFromDevice[1, i];
            }

            PSDVM?.UpdateData(frequency, amplitude);
        }
        catch (Exception)
        {
            System.Diagnostics.Debugger.Break();
            throw;
        }
    }

    private void _viewManager_TimeUpdateEvent(object sender, RecordingTimeArgs e)
    {
        double seconds = e.Seconds;

        // A change of more than one second from the previous tick counts as a jump; a first tick,
        // with xMin still 0, also sets xMin to the current time.
        var isTimeJump = Math.Abs(seconds - LastStopWatchValue) > 1;

        if (xMin == 0 || isTimeJump)
        {
            xMin = seconds;
        }

        LastStopWatchValue = seconds;

        // After a jump the window end returns to 60, so the check below slides the window at once
        // if time is past it. A jump to 200 s gives xMin 200 and xMax 260, and the jump flag is
        // passed to the axis update.
        if (isTimeJump)
        {
            xMax = 60;
        }

        // Once time reaches the window end, the end moves to now plus 60 s. For example, at 60.4 s
        // it becomes 120 and xMin moves to 60.4, so the visible span stays at 60 s.
        if (LastStopWatchValue >= xMax)
        {
            // Use 60 sec moving window for output trace
            xMin = LastStopWatchValue;
            xMax = (int)(LastStopWatchValue + 60);

            Intensity?.SetXAxisRange(xMin, xMax, isTimeJump);
            Intensity?.UpdateFirstSampleTimeStamp(xMin);

            HeartRateProcessor?.SetXAxisRange(xMin, xMax, isTimeJump);
            HeartRateProcessor?.UpdateFirstSampleTimeStamp(xMin);
        }

        // The cursor position is updated on every tick, whether or not the window moved.
        Intensity?.SetXAxisPosition(seconds, false);
        HeartRateProcessor?.SetXAxisPosition(seconds, false);
    }

    private double LastStopWatchValue { get; set; }

    private void _viewManager_RecordingStartedEvent(object sender, RecordingStartedArgs e)
    {
        // Every recording start clears both traces and re-applies metadata, regardless of the
        // one-time flag used by UpdateMetaData.
        _updateMetaData(true);
    }

    private void _updateMetaData(bool reset)
    {
        if (reset)
        {
            Intensity.SetDefaultsAndReset();
            HeartRateProcessor.SetDefaultsAndReset();

            // After clearing, the cursor is put back at the last known time so the traces resume
            // at the current clock value.
            Intensity.SetXAxisPosition(LastStopWatchValue, false);
            HeartRateProcessor.SetXAxisPosition(LastStopWatchValue, false);
        }

        // Both traces use the recording controller's heart rate data rate, not the sampling rate
        // passed at construction.
        Intensity.UpdateMetaData(EEGRecordingController.HeartRateDataRate);
        HeartRateProcessor.UpdateMetaData(EEGRecordingController.HeartRateDataRate);

        HSMVM.UpdateMetaData();
    }

    public void OnLoadedCommand(Views.HeartRates.HeartRate control)
    {
        // Only the first loaded control is kept; removing the handlers before adding them keeps
        // exactly one subscription per spinner.
        if (_control == null)
        {
            _control = control;

            InitEventAndDependencies(true);

            control.Division.ValueChanged -= DivisionOnValueChanged;
            control.Center.ValueChanged -= CenterOnValueChanged;

            control.Division.ValueChanged += DivisionOnValueChanged;
            control.Center.ValueChanged += CenterOnValueChanged;
        }
    }

    protected override void OnInterComponentEvent(InterComponentEventArgs eventArgs)
    {
        switch (eventArgs.EventType)
        {
            case InterComponentEventType.RecordingModeChanged:
                Reset();
                break;
            case InterComponentEventType.UpdateHeartRateOptions:
                // Thickness is pushed only when the setting differs from the intensity chart's
                // value, and the cast to int drops any fraction, so 2.7 becomes 2.
                if (Intensity.TraceThickness != _settingsService.HeartRateTraceThickness)
                {
                    var traceThickness = (int)_settingsService.HeartRateTraceThickness;

                    Intensity.SetChannelThickness(traceThickness);
                    HeartRateProcessor.SetChannelThickness(traceThickness);
                }
                break;
        }

        // The base handler runs after the local handling, for every event type.
        base.OnInterComponentEvent(eventArgs);
    }

    private void OnUnloaded(object sender, RoutedEventArgs e)
    {
    }

    private void InitEventAndDependencies(bool init)
    {
        // Removing before the optional add means repeated calls never stack the Unloaded handler,
        // and a call with false only detaches it.
        _control.Unloaded -= OnUnloaded;

        if (init)
        {
            _control.Unloaded += OnUnloaded;
        }
    }
}
