/*
 * Tracks which EEG source is selected (playback file, Nordenix devices or an LSL stream), keeps
 * the channel names and sampling rate for it, and builds the matching IEEGDataSource. Nordenix
 * availability comes from GetQ21EEGDevices. LSL streams arrive through an LSLSourceDeviceMonitor
 * whose event is stored here and forwarded. Setting PlaybackFile or SelectedEEGSource raises
 * PlaybackOptionsChanged every time. Call SetSelectedEEGSource first, after
 * SetSelectedStreamDevices when the source is LSL; GetChannels and GetSelectedDataSource read the
 * state it leaves.
 */
using Nordenix.Common.CascadeProcessing;
using Nordenix.CoreUtils.NFFile;
using Zalbezo.CascadeProcessing.Contracts;
using Zalbezo.Common.DataTypes.Devices.Nordenix;
using Zalbezo.Common.DataTypes.Enums;
using Zalbezo.CoreUtils.Lsl;
using Zalbezo.CoreUtils.Helpers;
using Zalbezo.Common.Services.EEGFileSources;
using Zalbezo.Common.Devices.Minozo;
using Zalbezo.CascadeProcessing.LSL;
using System;
using Zalbezo.CoreUtils.Recording;
using Zalbezo.Common.Devices.Nordenix;
using System.Collections.Generic;
using Zalbezo.CascadeProcessing.Contracts;
using System.Linq;
using System.IO;

namespace Nordenix.CoreUtils.Devices
{
    public class DeviceService : DeviceMonitoringService, IDeviceService
    {
        #region Events
        public event EventHandler<PlaybackOptionsChangedArgs> PlaybackOptionsChanged;
        public event EventHandler SelectedEEGSourceChanged;
        public event EventHandler<LSLSourceDeviceUpdateEventArgs> LSLSourceAvailabilityEventHandler;
        #endregion

        #region Members
        /// <summary>
        /// Created in the constructor. Its availability event updates StreamDevices and is then
        /// raised again from this class.
        /// </summary>
        private readonly LSLSourceDeviceMonitor _lSLSourceDeviceMonitor;
        /// <summary>
        /// Backing field of PlaybackFile. SetSelectedEEGSource reads it directly after making sure
        /// a file is set.
        /// </summary>
        private PlaybackFileSettings _playbackFileSettings;
        private EEGDeviceSelectionType _selectedEEGSource;
        // Special use in Simulation Testing
        private readonly bool _simulateNordenixDevices;
        // Selected EEG source channels
        private List<string> _channels;
        /// <summary>
        /// The LSL streams the user picked. SetSelectedStreamDevices sets this to null when it is
        /// given no streams, and the availability checks and the device name read it.
        /// </summary>
        private List<LSLStreamInfo> _selectedStreamDevices;
        /// <summary>
        /// The one stream whose channel names, name and nominal rate are used for plotting and for
        /// the LSL data source.
        /// </summary>
        private LSLStreamInfo _selectedStreamToPlot;
        #endregion

        #region Public Properties
        /// <summary>
        /// True when at least one Q21 device chain is connected or at least one LSL stream is
        /// selected, whatever source is selected. A playback file alone does not count, and neither
        /// do streams only listed in StreamDevices.
        /// </summary>
        public bool AnyDeviceAvailable
        {
            get
            {
                NordenixDeviceChainList q21EEGDevices = GetQ21EEGDevices();
                if (q21EEGDevices != null && q21EEGDevices.Count >= 1)
                {
                    return true;
                }
                #region LSL Source Check
                if (_selectedStreamDevices != null && _selectedStreamDevices.Count >= 1)
                {
                    return true;
                }
                #endregion
                return false;
            }
        }
        public bool SelectedEEGSourceAnyDeviceAvailable
        {
            get
            {
                // Playback reports true without any check, and any value not listed reports false.
                switch (SelectedEEGSource)
                {
                    case EEGDeviceSelectionType.Playback:
                        return true;
                    case EEGDeviceSelectionType.Nordenix:
                        NordenixDeviceChainList q21EEGDevices = GetQ21EEGDevices();
                        return q21EEGDevices != null && q21EEGDevices.Count >= 1;
                    case EEGDeviceSelectionType.LSLSource:
                        return _selectedStreamDevices != null && _selectedStreamDevices.Count >= 1;
                    default:
                        return false;
                }
            }
        }
        /// <summary>
        /// Returns true if all Q21 devices are available and support impedance.
        /// </summary>
        /// <returns></returns>
        public bool AreAllQ21DevicesImpedanceCapable()
        {
            NordenixDeviceChainList q21EEGDevices = GetQ21EEGDevices();
            if (q21EEGDevices == null)
            {
                return false;
            }
            else if (q21EEGDevices.Count <= 0)
            {
                return false;
            }
            // With one chain, only its first device decides. With two or more chains, the first
            // devices of chains 0 and 1 must both be capable, and any further chains are not
            // looked at.
            bool ret = q21EEGDevices[0].Devices[0].ImpedanceCapable;
            if (q21EEGDevices.Count == 1)
            {
                return ret;
            }
            else
            {
                bool second = q21EEGDevices[1].Devices[0].ImpedanceCapable;
                return ret && second;
            }
        }
        public string GetSelectedDeviceInfo()
        {
            string dataSourceName = string.Empty;

            // Returns an empty string for any source value other than the three handled here.
            switch (SelectedEEGSource)
            {
                case EEGDeviceSelectionType.Nordenix:
                    dataSourceName = _getNordenixDeviceName();
                    break;
                case EEGDeviceSelectionType.LSLSource:
                    dataSourceName = _getStreamDeviceName();
                    break;
                case EEGDeviceSelectionType.Playback:
                    dataSourceName = "Playback";
                    break;
            }

            return dataSourceName;
        }
        public void ResetToDefaultPlaybackFile()
        {
            // Assigning through the property raises PlaybackOptionsChanged.
            PlaybackFile = PlaybackFileSettings.FromFile(DefaultPlaybackFilePath);
        }
        public void SetSelectedEEGSource(EEGDeviceSelectionType selectedEEGSource)
        {
            switch (selectedEEGSource)
            {
                // The default file is loaded only when no file is set. Because SelectedEEGSource
                // is assigned last, the PlaybackOptionsChanged raised by that load still reports
                // the source selected before this call.
                case EEGDeviceSelectionType.Playback:
                    if (PlaybackFile == null)
                    {
                        ResetToDefaultPlaybackFile();
                    }
                    _channels = _getPlaybackFileChannels(_playbackFileSettings.FilePath);
                    break;
                case EEGDeviceSelectionType.Nordenix:
                    NordenixDeviceChainList q21EEGDevices = GetQ21EEGDevices();

                    // The interface handles gathered here are used only for their count, which
                    // picks the label set. For example, two chains give the labels for two.
                    List<ushort> channelIndices = new List<ushort>();
                    if (q21EEGDevices != null && q21EEGDevices.Count > 0)
                    {
                        foreach (NordenixDeviceChain chain in q21EEGDevices)
                        {
                            channelIndices.Add(chain.InterfaceHandle);
                        }
                    }

                    _channels = NordenixChannelLabels.GetDeviceChannelLabels(channelIndices.Count).ToList();
                    break;
                case EEGDeviceSelectionType.LSLSource:
                    // When no streams are selected, _channels keeps the list the previous source
                    // left. Otherwise it takes the channels of the stream to plot, or an empty
                    // list when ChannelNames returns null.
                    if (_selectedStreamDevices != null)
                    {
                        _channels = _selectedStreamToPlot.ChannelNames()?.Select(channelName => channelName).ToList() ?? Enumerable.Empty<string>().ToList();
                    }
                    break;
            }
            // Assigned after _channels, so handlers of PlaybackOptionsChanged already see the new
            // channel list through GetChannels.
            SelectedEEGSource = selectedEEGSource;
        }
        
        #endregion

        #region Private Helpers
        private static List<string> _getPlaybackFileChannels(string filePath)
        {
            // A path without an extension, for example "recording", gives null rather than an
            // exception, so _channels becomes null and GetChannels returns an empty list.
            if (string.IsNullOrEmpty(filePath) || string.IsNullOrEmpty(Path.GetExtension(filePath)))
            {
                return null;
            }
            try
            {
                // Every failure here, including a missing file, is thrown again as a plain
                // Exception whose message starts with "FilePlayerSource: ", and the inner
                // exception is not kept.
                NFXDocument nFXDocument = new NordenixDocumentReader().CreateFromFilePath(filePath);
                nFXDocument.RecordingData.Move(0);

                return nFXDocument.RecordingData.CurrentChunk.Channels.Select(channel => channel.Name).ToList();
            }
            catch (FileNotFoundException)
            {
                throw new Exception("FilePlayerSource: " + filePath + " not found.");
            }
            catch (Exception e)
            {
                throw new Exception("FilePlayerSource: " + e.Message);
            }
        }
        #endregion

        #region Constructor
        public DeviceService(INordenixGetConnections nordenixConnections) : base(nordenixConnections)
        {
            // Simulation mode is decided once, from the concrete type of the connections object.
            _simulateNordenixDevices = nordenixConnections is NordenixGetSimConnections;
            _lSLSourceDeviceMonitor = new LSLSourceDeviceMonitor();
            _lSLSourceDeviceMonitor.LSLSourceAvailabilityEventHandler += _lSLSourceDeviceMonitor_LSLSourceAvailabilityEventHandler;
        }

        /// <summary>
        /// Stores the reported stream list before forwarding the event, so its handlers already see
        /// the list in StreamDevices. The sender passed on is the monitor, not this service.
        /// </summary>
        private void _lSLSourceDeviceMonitor_LSLSourceAvailabilityEventHandler(object sender, LSLSourceDeviceUpdateEventArgs e)
        {
            StreamDevices = e.StreamInfos;
            LSLSourceAvailabilityEventHandler?.Invoke(sender, e);
        }
        #endregion

        #region Public Properties
        public bool HasHeartData
        {
            get
            {

                // For example, a playback file with 20 channels gives true and one with 19 gives
                // false. With no PlaybackFile, the lifted comparison of null with 19 is false.
                // Non-playback sources always count as having heart data.
                return SelectedEEGSource != EEGDeviceSelectionType.Playback || PlaybackFile?.NumberOfChannels > 19;
            }
        }
        /// <summary>
        /// Falls back to DefaultPlaybackFilePath when no playback file is set. This is the path
        /// GetSelectedDataSource opens.
        /// </summary>
        public string PlaybackFilePath => PlaybackFile?.FilePath ?? DefaultPlaybackFilePath;

        public PlaybackFileSettings PlaybackFile
        {
            get
            {
                return _playbackFileSettings;
            }
            set
            {
                // The event is raised on every assignment, even of the same or a null value, and a
                // null file reports a length of 0.
                _playbackFileSettings = value;
                PlaybackOptionsChanged?.Invoke(this, new PlaybackOptionsChangedArgs { IsPlayback = SelectedEEGSource == EEGDeviceSelectionType.Playback, TotalTimeLength = _playbackFileSettings?.TotalTimeLength ?? 0 });
            }
        }

        public string DefaultPlaybackFilePath { get; protected set; }

        public EEGDeviceSelectionType SelectedEEGSource
        {
            get
            {
                return _selectedEEGSource;
            }
            set
            {
                // Raises the same event as PlaybackFile on every assignment, with IsPlayback taken
                // from the new value.
                _selectedEEGSource = value;
                PlaybackOptionsChanged?.Invoke(this, new PlaybackOptionsChangedArgs { IsPlayback = _selectedEEGSource == EEGDeviceSelectionType.Playback, TotalTimeLength = PlaybackFile?.TotalTimeLength ?? 0 });
            }
        }
        /// <summary>
        /// Filled by the LSL monitor's event. The availability checks and the device name in this
        /// class read the selected streams instead.
        /// </summary>
        public List<LSLStreamInfo> StreamDevices { get; set; }
        public bool UseSyncCable { get; set; }
        #endregion

        #region Public Methods
        /// <summary>
        /// Returns the names of the channels for the currently selected EEG source.
        /// </summary>
        /// <returns></returns>
        public List<string> GetChannels()
        {
            // Returns a new list on each call, so callers can change it without touching
            // _channels. The list is empty when no channels were set.
            List<string> retChannels = new List<string>();
            if (_channels != null)
            {
                foreach (var channel in _channels)
                {
                    retChannels.Add(channel);
                }
            }
            return retChannels;
        }

        /// <summary>
        /// Refreshes the lsl source device list.
        /// </summary>
        public void RefreshLslSourceDeviceList()
        {
            _lSLSourceDeviceMonitor.RefreshDevices(null);
        }
        /// <summary>
        /// Sets the selected stream devices and the stream to plot.
        /// Clears the selection if no streams are given.
        /// </summary>
        /// <param name="selectedStreams"></param>
        /// <param name="selectedStreamToPlot"></param>
        public void SetSelectedStreamDevices(List<LSLStreamInfo> selectedStreams, LSLStreamInfo selectedStreamToPlot)
        {

            if (selectedStreams.IsNullOrEmpty())
            {
                // LSLChannelMapInfo is left as it was when the selection is cleared.
                _selectedStreamDevices = null;
                _selectedStreamToPlot = null;
                return;
            }

            _selectedStreamDevices = selectedStreams;
            _selectedStreamToPlot = selectedStreamToPlot;

            // The channel map is built from the stream to plot alone, not from every selected
            // stream.
            LSLChannelMapInfo = new LSLChannelMapInfo(new List<LSLStreamInfo>() { selectedStreamToPlot });
        }
        /// <summary>
        /// Gets the selected stream devices.
        /// </summary>
        /// <returns>list of selected LSL streams or null if no stream is selected</returns>
        public List<LSLStreamInfo> GetSelectedStreamDevices()
        {
            return _selectedStreamDevices;
        }

        public LSLStreamInfo GetSelectedStreamToPlot()
        {
            return _selectedStreamToPlot;
        }

        public LSLChannelMapInfo LSLChannelMapInfo { get; private set; }

        /// <summary>
        /// Defaults to 256 Hz for the Nordenix source and for an LSL source with no stream to plot;
        /// playback requires PlaybackFile to be set.
        /// </summary>
        public int GetCurrentSamplingRate()
        {
            int ret = 256;
            switch (SelectedEEGSource)
            {
                case EEGDeviceSelectionType.Playback:
                    ret = PlaybackFile.SamplingRate;
                    break;
                case EEGDeviceSelectionType.LSLSource:
                    if (_selectedStreamToPlot != null)
                    {
                        // The nominal rate is truncated toward zero, so 500.0 gives 500 and 250.7
                        // gives 250.
                        ret = (int)_selectedStreamToPlot.NominalSamplingRate;
                    }
                    break;
            }
            return ret;
        }

        /// <summary>
        /// This overload does not apply the performance option and discards the reported rate.
        /// </summary>
        public IEEGDataSource GetSelectedDataSource()
        {
            int samplingRate;
            return GetSelectedDataSource(false, out samplingRate);
        }

        public IEEGDataSource GetSelectedDataSource(bool optimizePerformance, out int samplingRate)
        {
            // Set before the switch, so every path leaves it assigned, including the path that
            // ends in the exception.
            samplingRate = GetCurrentSamplingRate();
            switch (SelectedEEGSource)
            {
                case EEGDeviceSelectionType.Playback:
                    NordenixDocumentReader reader = new NordenixDocumentReader();
                    var nfxDocument = reader.CreateFromFilePath(PlaybackFilePath);
                    // The whole recording is loaded before the player is built.
                    nfxDocument.RecordingData.LoadAllData();
                    var recordingChunk = nfxDocument.RecordingData.CurrentChunk;
                    // With optimizePerformance, a 256 Hz recording is relabelled to 250 Hz through
                    // CheatSamplingRate and samplingRate reports 250. Any other rate, for example
                    // 500, plays unchanged and keeps the rate from GetCurrentSamplingRate.
                    if (optimizePerformance && recordingChunk.CommonSamplingRateInt == 256)
                    {
                        recordingChunk.CheatSamplingRate(250);
                        samplingRate = 250;
                    }

                    // Plays at normal speed with Loop set.
                    return new CommonSampleRateRecordingPlayer(recordingChunk, new RecordingPlayerSettings { PlayBackSpeed = 1, Loop = true });
                case EEGDeviceSelectionType.Nordenix:
                    NordenixDeviceChainList nordenixDeviceChainList = GetQ21EEGDevices();
                    // One API object is created per connected chain, in list order. A null chain
                    // list gives a source with no devices.
                    List<INordenixApi> nordenixApis = new List<INordenixApi>();
                    if (nordenixDeviceChainList != null)
                    {
                        foreach (NordenixDeviceChain nordenixDevice in nordenixDeviceChainList)
                        {
                            // In simulation, an interface handle of 81 maps to connector A and any
                            // other handle maps to connector B.
                            nordenixApis.Add(!_simulateNordenixDevices ? new NordenixQ20API(nordenixDevice.InterfaceHandle) as INordenixApi : new Q21SimDevice(nordenixDevice.InterfaceHandle == 81 ? NordenixCapConnector.A : NordenixCapConnector.B));
                        }
                    }

                    return new NFEEGSource(nordenixApis, UseSyncCable);
                case EEGDeviceSelectionType.LSLSource:
                    // Needs a stream to plot to have been selected, because its name is read here.
                    return new LSLEEGDataSource(GetSelectedStreamToPlot().Name, 50);
            }
            // Reached only for a source value that none of the cases handle.
            throw new Exception("IEEGDataSource: " + SelectedEEGSource + " not implemented.");
        }
        #endregion

        #region Private Helpers
        private string _getNordenixDeviceName()
        {
            NordenixDeviceChainList q21EEGDevices = GetQ21EEGDevices();
            // No chain gives "No-Device" and more than one gives "2". One chain gives the type of
            // its first device, with "EEG21" replaced by "Q21".
            if (q21EEGDevices == null || q21EEGDevices.Count == 0)
            {
                return "No-Device";
            }
            if (q21EEGDevices.Count > 1)
            {
                return "2";
            }
            string deviceName = q21EEGDevices[0].Devices[0].Type.ToString();
            if (deviceName.Contains("EEG21"))
            {
                deviceName = deviceName.Replace("EEG21", "Q21");
            }
            return deviceName;
        }

        private string _getStreamDeviceName()
        {
            // No selected stream gives "No-LSL", two or more give "Multiple LSL", and one gives
            // that stream's name.
            List<LSLStreamInfo> streamInfos = GetSelectedStreamDevices();

            if (streamInfos == null || streamInfos.Count == 0)
            {
                return "No-LSL";
            }
            else if (streamInfos.Count > 1)
            {
                return "Multiple LSL";
            }
            else
            {
                return streamInfos[0].Name;
            }
        }
        #endregion
    }
}
