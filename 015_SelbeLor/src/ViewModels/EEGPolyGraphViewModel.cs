/*
 * Shows the live EEG of an ERP recording as a bitmap polygraph page built on IndicatorPage, and
 * keeps the plot's scale in the shared settings. RecordingStarted stores the sampling rate. The
 * first SignalUpdated chunk uses that rate and the recording service's channel names to initiate
 * the plot, and later chunks are transposed into timestamped samples and fed in on the UI thread.
 * OnStop resets the plot and the first-chunk flag. OnNavigatedTo restores the saved scale and sets
 * the window title from the session name.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using System.Windows;
using System.Windows.Threading;
using SelbeLor.Controllers;
using SelbeLor.Helper;
using SelbeLor.Interfaces;
using Zalbezo.Common.ViewModels.Controls.Graphic.WritableBitmapPlot;
using Nordenix.CoreUtils.LiveRecording;
using Prism.Events;
using Prism.Mvvm;
using Prism.Regions;
using Nordenix.Common.WPF.Interfaces;
using Zalbezo.Common.DataTypes.Devices.Nordenix;
using MelroTor.Presenter.Interfaces;

namespace SelbeLor.ViewModels;

public class EEGPolyGraphViewModel : IndicatorPage
{
    private bool _firstSampleReceived;
    private readonly IDataService _dataService;

    public double SamplingRate { get; set; }
        
    public BaseEEGBitmapPlotViewModel EEGPlotViewModel { get; set; }

    public EEGPolyGraphViewModel(IDataService dataService, 
        IEventAggregator eventAggregator, IRegionManager regionManager, 
        ICommonSettingsService settingsService, 
        INordenixGetConnections nfGetConnections, 
        IERPRecordingService recordingService, 
        IDataProcessingService dataProcessingService) 
        : base(eventAggregator, regionManager, settingsService, nfGetConnections,recordingService,dataProcessingService)    
    {
        _dataService = dataService;

        EEGPlotViewModel = new BaseEEGBitmapPlotViewModel
        {
            DisplayAdorner = true,
        };

        // Writes any scale change the plot reports into the settings, and OnNavigatedTo reads that
        // value back.
        EEGPlotViewModel.PropertyChanged += (sender, args) =>
        {
            if (args.PropertyName == nameof(EEGPlotViewModel.SelectedScale))
                SettingsService.PolyGraphScale = EEGPlotViewModel.SelectedScale;
        };
    }

    public override bool IsLicenceActivated => _dataService.IsLicenseActivated;

    public override void InitializeTask()
    {
        RecordingService.SetTaskEnvironment(ERPDataController.AppName, string.Empty, null);
    }

    protected override void OnStop(bool saveFile)
    {
        // The plot is cleared and the flag reset, so the next recording's first chunk initiates
        // the plot again.
        Application.Current.Dispatcher.Invoke(() =>
        {
            EEGPlotViewModel.Reset();
        }, DispatcherPriority.Background, CancellationToken.None, TimeSpan.FromMilliseconds(500));

        _firstSampleReceived = false;
    }

    /// <summary>
    /// Does nothing, and CanOpenEEGPlot and CanOpenMediaWindow both report false for this page.
    /// </summary>
    public override void OpenEEGPlot()
    {
        // nothing
    }

    public override void OpenMediaWindow()
    {
        // nothing
    }

    public override bool CanOpenEEGPlot => false;

    public override bool CanOpenMediaWindow => false;

    protected override void RecordingStarted(RecordingStartedArgs e)
    {
        SamplingRate = e.SamplingRate;
    }

            
    protected override void SignalUpdated(SignalUpdateArgs e)
    {
        var numberOfChannels = e.Data.GetLength(0);
        var numberOfSamples = e.Data.GetLength(1);


        // Relies on RecordingStarted having set SamplingRate; the plot length passed is eight
        // times it, so 500 Hz gives 4000. The samples of this first chunk are not plotted.
        if (!_firstSampleReceived)
        {
            var channelNames = RecordingService.GetChannelNames();
            if (channelNames.Length != numberOfChannels)
                throw new Exception($"Channel counts do not match");

            Application.Current.Dispatcher.Invoke(()=>
            {
                EEGPlotViewModel.Initiate(channelNames, (int)(8 * SamplingRate));
            });
            _firstSampleReceived = true;
            return;
        }
                
        var data = new List<Tuple<double,double[]>>();
        for (var i = 0; i < numberOfSamples; i++)
        {
            var ch = new double[numberOfChannels];
            for (var j = 0; j < numberOfChannels; j++)
            {
                ch[j] = e.Data[j,i];
            }
            // Timestamps use the chunk's own sampling rate: Time 4.0 at 500 Hz puts sample 3 at
            // 4.006.
            data.Add(Tuple.Create(e.Time + 1/(double)e.SamplingRate*i, ch));
        }

        // Runs at Background priority with a 500 ms limit. A TimeoutException is caught and
        // ignored, so this chunk is dropped and the signal callback keeps going.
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

    public override void OnNavigatedTo(NavigationContext navigationContext)
    {
        base.OnNavigatedTo(navigationContext);
        EEGPlotViewModel.SelectedScale = SettingsService.PolyGraphScale;

        // Appends .erp to the session name, so session S1 gives the title S1.erp.
        ApplicationHelper.SetTitle($"{_dataService.GetSessionName()}.erp");
    }
}
