/*
 * Feeds live-recording callbacks into a bitmap EEG plot and keeps a record-length clock and a
 * modality counter for binding. SetSamplingRate and SetChannelNames must run first. The first
 * SignalUpdated chunk only initiates the plot on the UI thread, and each later chunk is transposed
 * and fed to it. OnStop clears the plot and the counters, so the next recording initiates the plot
 * again.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using System.Windows.Threading;
using Zalbezo.Common.ViewModels.Controls.Graphic.WritableBitmapPlot;
using Nordenix.CoreUtils.LiveRecording;
using Prism.Mvvm;
using System.Windows;

namespace SelbeLor.ViewModels;

public class EEGBitmapPlotViewModel : BindableBase
{
    /// <summary>
    /// False until the first chunk has initiated the plot, and set back to false by OnStop.
    /// </summary>
    private bool _firstSampleReceived;
    private double _samplingRate;
    private string[] _channelNames;
    protected int _secondsPassed;

    public BaseEEGBitmapPlotViewModel EEGPlotViewModel { get; set; }

    public EEGBitmapPlotViewModel(int polyGraphScale, int maxNumberOfModalities)
    {
        EEGPlotViewModel = new BaseEEGBitmapPlotViewModel
        {
            DisplayAdorner = true,
            SelectedScale = polyGraphScale,
        };
        MaxModalityCount = maxNumberOfModalities;
    }

    public void SetSamplingRate(double samplingRate)
    {
        _samplingRate = samplingRate;
    }

    public void SetChannelNames(string[] channelNames)
    {
        _channelNames = channelNames ?? throw new Exception("channel names can not be null");
    }

    /// <summary>
    /// Formatted as hours, minutes and seconds, so 75 seconds gives 00:01:15.
    /// </summary>
    public string RecordLength => TimeSpan.FromSeconds(_secondsPassed).ToString();

    public int NumberOfModalities { get; protected set; }

    public int MaxModalityCount { get; private set; }

    public void ModalityFinished()
    {
        NumberOfModalities++;
        RaisePropertyChanged(nameof(NumberOfModalities));
    }

    public void TimeUpdated(RecordingTimeArgs e)
    {
        // The cast truncates, so 12.3 and 12.9 both give 12 and the second call returns here; the
        // view is notified only when the whole second changes.
        if ((int) e.Seconds == _secondsPassed) return;

        _secondsPassed = (int)e.Seconds;
        RaisePropertyChanged(nameof(RecordLength));
    }

    public void SignalUpdated(SignalUpdateArgs e)
    {
        var numberOfChannels = e.Data.GetLength(0);
        var numberOfSamples = e.Data.GetLength(1);


        if (!_firstSampleReceived)
        {
            var channelNames = _channelNames;
            // Needs SetChannelNames to have been called. The samples of this first chunk are not
            // plotted.
            if (channelNames.Length != numberOfChannels)
                throw new Exception($"Channel counts do not match");

            Application.Current.Dispatcher.Invoke(() =>
            {
                // Eight times the sampling rate, so 250 Hz gives 2000.
                EEGPlotViewModel.Initiate(channelNames, (int)(8 * _samplingRate));
            });
            _firstSampleReceived = true;
            return;
        }

        var data = new List<Tuple<double, double[]>>();
        for (var i = 0; i < numberOfSamples; i++)
        {
            var ch = new double[numberOfChannels];
            for (var j = 0; j < numberOfChannels; j++)
            {
                ch[j] = e.Data[j, i];
            }

            // Data is indexed [channel, sample]. Each sample's time is the chunk start plus i
            // sample periods: Time 10, rate 250 and i 2 give 10.008.
            data.Add(Tuple.Create(e.Time + 1 / (double) e.SamplingRate * i, ch));
        }

        // Runs at Background priority with a 500 ms limit. A TimeoutException is caught and
        // ignored, so this chunk is dropped.
        try
        {
            Application.Current.Dispatcher.Invoke(() =>
            {
                EEGPlotViewModel.FeedChunk(data);
            }, DispatcherPriority.Background, CancellationToken.None, TimeSpan.FromMilliseconds(500));
        }
        catch (TimeoutException)
        {
        }
    }

    public void OnStop()
    {
        Application.Current.Dispatcher.Invoke(() =>
        {
            EEGPlotViewModel.Reset();
        }, DispatcherPriority.Background, CancellationToken.None, TimeSpan.FromMilliseconds(500));

        _firstSampleReceived = false;
        NumberOfModalities = 0;
        RaisePropertyChanged(nameof(NumberOfModalities));
        _secondsPassed = 0;
        RaisePropertyChanged(nameof(RecordLength));
    }
}
