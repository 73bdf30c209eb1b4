/*
 * Extends device monitoring with selection of the EEG source, playback file settings and LSL
 * stream choice, and hands out the IEEGDataSource for the current selection together with its
 * sampling rate.
 */
using Zalbezo.CoreUtils.Lsl;
using Nordenix.Common.CascadeProcessing;
using System;
using System.Collections.Generic;
using Zalbezo.CascadeProcessing.Contracts;

namespace Nordenix.CoreUtils.Devices
{
    public interface IDeviceService : IDeviceMonitoringService
    {
        EEGDeviceSelectionType SelectedEEGSource { get; set; }
        void SetSelectedEEGSource(EEGDeviceSelectionType selectedEEGSource);
        List<string> GetChannels();
        event EventHandler <PlaybackOptionsChangedArgs> PlaybackOptionsChanged;
        string PlaybackFilePath { get; }

        PlaybackFileSettings PlaybackFile { get; set; }
        string DefaultPlaybackFilePath { get; }
        bool AreAllQ21DevicesImpedanceCapable();
        bool AnyDeviceAvailable { get; }
        bool SelectedEEGSourceAnyDeviceAvailable { get; }
        string GetSelectedDeviceInfo();
        void ResetToDefaultPlaybackFile();
        bool HasHeartData { get; }
        event EventHandler<LSLSourceDeviceUpdateEventArgs> LSLSourceAvailabilityEventHandler;

        List<LSLStreamInfo> StreamDevices { get; set; }
        /// <summary>
        /// The stream to plot is passed separately from the selected list and read back through
        /// GetSelectedStreamToPlot.
        /// </summary>
        void SetSelectedStreamDevices(List<LSLStreamInfo> selectedStreams, LSLStreamInfo selectedStreamsToPlot);
        List<LSLStreamInfo> GetSelectedStreamDevices();
        LSLStreamInfo GetSelectedStreamToPlot();
        LSLChannelMapInfo LSLChannelMapInfo { get; }
        IEEGDataSource GetSelectedDataSource();
        /// <summary>
        /// Overload that also reports the sampling rate of the returned source through
        /// samplingRate.
        /// </summary>
        IEEGDataSource GetSelectedDataSource(bool optimizePerformance, out int samplingRate);
        void RefreshLslSourceDeviceList();
        int GetCurrentSamplingRate();
    }
}
