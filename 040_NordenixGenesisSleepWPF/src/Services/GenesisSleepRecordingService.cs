/*
 * Implements the recording, processing and indicator-receiver interfaces with fixed results.
 * Channel and metadata queries return empty collections, video saving reports false, and the data
 * callbacks and setup methods do nothing. The play state is never assigned, so it stays at
 * default(PlayStopState), and PlayPauseOrResume and StopAsync return it unchanged. The processing
 * options are read through to the injected data-processing service.
 */
using MelroTor.Presenter.Interfaces;
using MelroTor.Scenarios.CascadeProcessing;
using MelroTor.Scenarios.CascadeProcessing.Models;
using Zalbezo.CascadeProcessing;
using Zalbezo.CascadeProcessing.Contracts;
using Nordenix.CoreUtils.DataProcessing;
using Nordenix.CoreUtils.ERPProcessing;
using Nordenix.Common.Scenarios.DataProcessing;
using MelroTor.Scenarios.DataProcessing;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Nordenix.GenesisSleep.WPF.Services;

public class GenesisSleepRecordingService : IRecordingService, IProcessor, IIndicatorDataReceiver
{
    private IDataProcessingService _dataProcessingService;
    private bool _isStopping;
    /// <summary>
    /// Lock object that serialises access to _isStopping for IsStopping.
    /// </summary>
    private object _stoppingLock = new object();
    private PlayStopState _playStopState;

    public GenesisSleepRecordingService(IDataProcessingService dataProcessingService)
    {
        _dataProcessingService = dataProcessingService;
    }

    public double AllocationTime { get; set; }
    public string RecordedVideoPath { get; private set; }
    /// <summary>
    /// Compares with Stopped only, so every other state, including the default one if that differs
    /// from Stopped, counts as playing.
    /// </summary>
    public bool IsPlaying => _playStopState != PlayStopState.Stopped;
    public bool HasHeartData { get; private set; }
    public bool IsStopping
    {
        get
        {
            bool isStopping = false;
            lock (_stoppingLock)
            {
                isStopping = _isStopping;
            }
            return isStopping;
        }
    }

    /// <summary>
    /// The option properties are read from the data-processing service on each access and are not
    /// cached here.
    /// </summary>
    public MontageOptions MontageOptions => _dataProcessingService.MontageOptions;
    public SubLoretaOptions SubLoretaOptions => _dataProcessingService.SubLoretaOptions;
    public PowerMapOptions PowerMapOptions => _dataProcessingService.PowerMapOptions;
    public BasicFilteringOptions FilteringOptions => _dataProcessingService.FilteringOptions;

    public event EventHandler BlockExceptionEvent;
    public event EventHandler<EventData<DataFlow>> NewDataArrivedEvent;
    public event EventHandler<EventData<BlockMetaData>> MetaDataArrivedEvent;
    public event EventHandler<PlayStopStateEventModel> PlayStopStateChangedEvent;

    public bool CanSaveVideo()
    {
        return false;
    }

    public string[] GetChannelNames()
    {
        // The parameterless overload includes the heart-rate channel; both overloads return an
        // empty array.
        return GetChannelNames(true);
    }

    public string[] GetChannelNames(bool includeHR)
    {
        return [];
    }

    public List<EventData<BlockMetaData>> GetMetaData()
    {
        return [];
    }

    public PlayStopState GetPlayStopState()
    {
        return _playStopState;
    }

    public void JumpToSpecificTimeInPlayback(double value)
    {
    }

    public void MetaDataArrived(int blockId, BlockMetaData metaData)
    {
    }

    public void NewDataArrived(int blockId, DataFlow newDataFlow)
    {
    }

    public void NewLogMessage(int blockId, LogMessageEventArgs logMessage)
    {
    }

    public void OnBlockException(BlockExceptionEventArgs args)
    {
    }

    public PlayStopState PlayPauseOrResume()
    {
        return _playStopState;
    }

    public void ReloadProperties()
    {
    }

    public void SetERPTaskDiagramSettings(ERPTaskSettings nordenixProcessingServices)
    {
    }

    public void SetProcessingService(string appName, string saveDirectoryPath, bool shouldSaveDiagram, IStim stim, bool simulateNFDevices)
    {
    }

    /// <summary>
    /// Completes synchronously with the current state.
    /// </summary>
    public Task<PlayStopState> StopAsync()
    {
        return Task.FromResult(_playStopState);
    }
}
