/*
 * Factory contract that supplies the collaborators that sources and blocks depend on. These
 * include DSP, window, FFT and transform helpers, a recording player, an LSL EEG receiver, a
 * network publisher, a timer, MIDI playback, device wrappers, a serial port, statistics and a
 * binary classifier, plus the shared common settings. Each item is returned only through its
 * interface, so code written against these contracts never needs a concrete implementation type.
 */
using System.Collections.Generic;
using Zalbezo.Common.DataTypes.Enums;
using Zalbezo.Common.DataTypes.Sound;
using Zalbezo.CoreUtils.Interfaces;
using Zalbezo.CoreUtils.Interfaces.MachineLearning;
using Zalbezo.CoreUtils.Lsl;
using Zalbezo.CoreUtils.Recording;
using Zalbezo.CoreUtils.Services.Interfaces;
using Zalbezo.CoreUtils.SignalProcessing;
using Zalbezo.CoreUtils.HeadMap;

namespace Zalbezo.CascadeProcessing.Contracts
{
    public interface ICascadeProcessingServices
    {
        IDSPServices               CreateDspService();
        IEEGRecordedDataSource     CreateRecordingPlayer(RecordingChunk recording, RecordingPlayerSettings settings);
        IDSPWindowHelpers          CreateDspWindowHelpers();
        IAlienCascadeFunction      CreateAlienCascadeFunction();
        IEEGDataSource             CreateLSLEEGDataReceiver(int chunksizems, string streamname);
        INetworkPublisher          CreateNetworkPublisher();
        IZalbezoTimer                CreateTimer();
        IFastEEGTransform          CreateFastEEGTransform();
        IFFT                       CreateFFT();
        IMIDIPlayer                CreateMIDIPlayer(MIDIInstruments instrument);
        IGridHelper                CreateGridHelper();

        /// <summary>
        /// Returns a list of INordenixApi built from a list of handles.
        /// NordenixApiHelper.SetADCClockSource works on such a list and treats entry 0 as the clock
        /// source when sync is used.
        /// </summary>
        List<INordenixApi>       CreateMultiNordenixApi(List<ushort> pcanHandles);
        IGenericEEGDevice          CreateVulcan24(int comPortNo);
        IVulcanStimulation         CreateVulcanStimulation();
        INexis                     CreateNexis();
        ISerialPort                CreateSerialPort();
        /// <summary>
        /// Returns the common settings, which hold the application name, the save directory and
        /// whether the diagram is saved.
        /// </summary>
        CascadeProcessingCommonSettings GetSettings();

        IStatistics                            CreateStatisticsEngine();
        IBinaryClassifier                      CreateBinaryClassifier();
    }
}
