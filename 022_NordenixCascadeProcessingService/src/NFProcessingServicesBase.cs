/*
 * Builds the helpers a cascade processing pipeline uses, such as FFT, statistics, timer, LSL
 * publisher and receiver, recording player and classifier, and returns a new instance on each
 * call. It also keeps the common settings, stimulus and simulation flag given to the constructor.
 * GetSettings and CreateStim hand back the settings and stimulus, and throw when they were not
 * supplied. The simulation flag decides whether Nordenix device APIs are simulated objects or are
 * opened over a device chain found by its pcan handle, so callers work the same with or without
 * hardware. Subclasses reuse that flag and CreateQ20API for their own devices.
 */
#nullable disable
using System;
using System.Collections.Generic;
using Nordenix.Common.CascadeProcessing;
using Zalbezo.CascadeProcessing.Contracts;
using Zalbezo.Common.Devices.Nordenix;
using Zalbezo.Common.Services.DSP;
using Zalbezo.Common.Statistic;
using Zalbezo.Common.WinServices;
using Zalbezo.CoreUtils.Interfaces;
using Zalbezo.CoreUtils.Recording;
using Zalbezo.CoreUtils.Services.Interfaces;
using Zalbezo.CoreUtils.SignalProcessing;
using Zalbezo.CascadeProcessing.LSL;
using Zalbezo.Common.FFTAccord;
using Zalbezo.Common.Services.EEGFileSources;
using Nordenix.Common.CascadeProcessing.Settings;
using Zalbezo.CascadeProcessing.Settings;
using Zalbezo.CascadeProcessing.Settings.Sources;
using Zalbezo.Common.ComplexOperations;
using Zalbezo.CoreUtils.HeadMap;
using Zalbezo.Common.DataTypes.Enums;
using Zalbezo.Common.Audio;
using Zalbezo.Common.DataTypes.Sound;
using Zalbezo.CoreUtils.Interfaces.MachineLearning;

namespace Nordenix.CascadeProcessingServices
{
    /// <summary>
    /// The constructor is protected, so instances come only from subclasses.
    /// </summary>
    public class NFProcessingServicesBase
    {
        /// <summary>
        /// Set once at construction and read here and in subclasses to pick simulated devices over
        /// real hardware.
        /// </summary>
        protected readonly bool SimulateNFDevices;
        private readonly CascadeProcessingCommonSettings _commonSettings;
        private readonly IStim _stim;

        /// <summary>
        /// Stimulus and settings may be null here; the failure comes later, when CreateStim or
        /// GetSettings is called.
        /// </summary>
        protected NFProcessingServicesBase(CascadeProcessingCommonSettings commonSettings, IStim stim = null,
            bool simulateNFDevices = false)
        {
            _commonSettings = commonSettings;
            _stim = stim;
            SimulateNFDevices = simulateNFDevices;
        }

        /// <summary>
        /// Despite the name, this returns the same stimulus instance on every call rather than
        /// creating one.
        /// </summary>
        public IStim CreateStim()
        {
            if (_stim == null) throw new ArgumentNullException("Stimulus is not provided to Processing Services.");
            return _stim;
        }

        public CascadeProcessingCommonSettings GetSettings()
        {
            if (_commonSettings == null) throw new NotSupportedException("Settings should have been provided through constructor.");
            return _commonSettings;
        }

        /// <summary>
        /// Lists the connected devices, picks the chain that matches the handle and opens the API
        /// on that chain's interface handle. It throws when no device list comes back or when no
        /// chain matches the handle.
        /// </summary>
        protected static NordenixQ20API CreateQ20API(ushort pcanHandle)
        {
            var eegDevices = NordenixQ20API.GetConnectedEEGDevices(4);
            if (eegDevices == null) throw new Exception("No Nordenix device found.");
            var chain = eegDevices.GetChain(pcanHandle);
            if (chain == null) throw new Exception("pcan handle not valid");
            return new(chain.InterfaceHandle);
        }

        /// <summary>
        /// Returns one API per handle, in the same order as the input, and an empty list for empty
        /// input. In simulation no hardware is touched: handle 81 gets a simulated device with the
        /// Magnet connector and every other handle gets one with the Standard connector. Otherwise
        /// each handle goes through CreateQ20API, so one handle that cannot be resolved throws and
        /// no list is returned.
        /// </summary>
        public List<INordenixApi> CreateMultiNordenixApi(List<ushort> pcanHandles)
        {
            var len = pcanHandles.Count;
            var ret = new List<INordenixApi>(len);
            for (var i = 0; i < len; i++)
            {
                if (SimulateNFDevices)
                {
                    ret.Add(new Q21SimDevice(pcanHandles[i] == 81
                        ? NordenixCapConnector.Magnet
                        : NordenixCapConnector.Standard));
                }
                else
                {
                    ret.Add(CreateQ20API(pcanHandles[i]));
                }
            }

            return ret;
        }

        public IGridHelper CreateGridHelper()
        {
            return new GridHelper();
        }

        public IDSPWindowHelpers CreateDspWindowHelpers()
        {
            return new DSPWindowHelper();
        }

        public IFFT CreateFFT()
        {
            return new AccordFFT();
        }

        public IEEGRecordedDataSource CreateRecordingPlayer(RecordingChunk recording, RecordingPlayerSettings settings)
        {
            return new CommonSampleRateRecordingPlayer(recording, settings);
        }

        public INetworkPublisher CreateNetworkPublisher()
        {
            return new LSLNetworkPublisher();
        }

        public IStatistics CreateStatisticsEngine()
        {
            return new AccordStatistics();
        }

        public IZalbezoTimer CreateTimer()
        {
            return new MultimediaTimer();
        }

        public IAlienCascadeFunction CreateAlienCascadeFunction()
        {
            return new AlienCascadeFunction();
        }

        /// <summary>
        /// The parameters reach the constructor in swapped order: stream name first, then chunk
        /// size in milliseconds.
        /// </summary>
        public IEEGDataSource CreateLSLEEGDataReceiver(int chunksizems, string streamname)
        {
            return new LSLEEGDataSource(streamname, chunksizems);
        }

        /// <summary>
        /// Builds its own AccordFFT rather than taking the one from CreateFFT.
        /// </summary>
        public IFastEEGTransform CreateFastEEGTransform()
        {
            return new FastEEGTransform(new AccordFFT());
        }

        public IMIDIPlayer CreateMIDIPlayer(MIDIInstruments instrument)
        {
            return new MIDITracker(instrument, 1);
        }

        public IGenericEEGDevice CreateVulcan24(int comPortNo)
        {
            throw new Exception("No Vulcan24 device found.");
        }

        public IVulcanStimulation CreateVulcanStimulation()
        {
            throw new Exception("No Vulcan stimulation device found.");
        }

        public INexis CreateNexis()
        {
            throw new Exception("No Nexis device found.");
        }

        public ISerialPort CreateSerialPort()
        {
            throw new Exception("No serial port device found.");
        }

        public IBinaryClassifier CreateBinaryClassifier()
        {
            return new BinaryClassifier();
        }
    }
}
