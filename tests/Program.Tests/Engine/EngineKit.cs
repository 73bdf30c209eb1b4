using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Threading;
using Nordenix.CascadeProcessingServices;
using Nordenix.Common.CascadeProcessing;
using Nordenix.Common.CascadeProcessing.Settings;
using Nordenix.CoreUtils.HeartSignalProcessing;
using Zalbezo.CascadeProcessing;
using Zalbezo.CascadeProcessing.Contracts;
using Zalbezo.CascadeProcessing.LSL;
using Zalbezo.Common.ComplexOperations;
using Zalbezo.Common.DataTypes.Sound;
using Zalbezo.Common.FFTAccord;
using Zalbezo.Common.Services.DSP;
using Zalbezo.Common.Services.EEGFileSources;
using Zalbezo.Common.Statistic;
using Zalbezo.Common.WinServices;
using Zalbezo.CoreUtils.HeadMap;
using Zalbezo.CoreUtils.Interfaces;
using Zalbezo.CoreUtils.Interfaces.MachineLearning;
using Zalbezo.CoreUtils.Recording;
using Zalbezo.CoreUtils.Services.Interfaces;
using Zalbezo.CoreUtils.SignalProcessing;

namespace Program.Tests.Engine
{
    /// <summary>
    /// What a program hands the controller: the indicator receiver, and 022's services saving under a temp folder.
    /// </summary>
    public class Indicator : IIndicatorDataReceiver
    {
        public readonly ConcurrentQueue<(int BlockId, DataFlow Data)> Data = new();
        public readonly ConcurrentQueue<(int BlockId, BlockMetaData MetaData)> MetaData = new();

        public void NewDataArrived(int blockId, DataFlow newDataFlow) => Data.Enqueue((blockId, newDataFlow));
        public void NewLogMessage(int blockId, LogMessageEventArgs logMessage) { }
        public void MetaDataArrived(int blockId, BlockMetaData metaData) => MetaData.Enqueue((blockId, metaData));
        public void OnBlockException(BlockExceptionEventArgs args) { }
    }

    /// <summary>
    /// The processing services as 022 makes them, while 022's NFProcessingServicesBase waits on 016's NordenixQ20API:
    /// the same classes for everything but the Nordenix devices and montages.
    /// </summary>
    public class ProcessingServices : INordenixCascadeProcessingServices
    {
        private readonly CascadeProcessingCommonSettings _settings;
        public ProcessingServices(CascadeProcessingCommonSettings settings) => _settings = settings;

        public IDSPServices CreateDspService() => new ADSPService();
        public IEEGRecordedDataSource CreateRecordingPlayer(RecordingChunk recording, RecordingPlayerSettings settings) => new CommonSampleRateRecordingPlayer(recording, settings);
        public IDSPWindowHelpers CreateDspWindowHelpers() => new DSPWindowHelper();
        public IAlienCascadeFunction CreateAlienCascadeFunction() => throw new NotSupportedException();
        public IEEGDataSource CreateLSLEEGDataReceiver(int chunksizems, string streamname) => new LSLEEGDataSource(streamname, chunksizems);
        public INetworkPublisher CreateNetworkPublisher() => new LSLNetworkPublisher();
        public IZalbezoTimer CreateTimer() => new MultimediaTimer();
        public IFastEEGTransform CreateFastEEGTransform() => new FastEEGTransform(new AccordFFT());
        public IFFT CreateFFT() => new AccordFFT();
        public IMIDIPlayer CreateMIDIPlayer(MIDIInstruments instrument) => throw new NotSupportedException();
        public IGridHelper CreateGridHelper() => new GridHelper();
        public List<INordenixApi> CreateMultiNordenixApi(List<ushort> pcanHandles) => throw new NotSupportedException();
        public IGenericEEGDevice CreateVulcan24(int comPortNo) => throw new NotSupportedException();
        public IVulcanStimulation CreateVulcanStimulation() => throw new NotSupportedException();
        public INexis CreateNexis() => throw new NotSupportedException();
        public ISerialPort CreateSerialPort() => throw new NotSupportedException();
        public CascadeProcessingCommonSettings GetSettings() => _settings;
        public IStatistics CreateStatisticsEngine() => new AccordStatistics();
        public IBinaryClassifier CreateBinaryClassifier() => new BinaryClassifier();
        public IStim CreateStim() => throw new NotSupportedException();
        public INordenixImpedanceDevice CreateQCheck() => throw new NotSupportedException();
        public INordenixImpedanceDevice CreateQ21Impedance(ushort pcanHandle) => throw new NotSupportedException();
        public IHeartRateProcessor CreateHeartRateProcessor() => new RealTimeHeartRateProcessor(256, 0.3);
        public IMontageConverter CreateMontageConverter(MontageType montageType, NFChannelMapInfo channelMapInfo, List<int> averageReferenceExcludedChannels) => throw new NotSupportedException();
    }

    public static class EngineKit
    {
        static EngineKit()
        {
            // Each running block loop holds a pool thread; other tests running beside these must not starve them.
            ThreadPool.GetMinThreads(out var workers, out var completionPorts);
            ThreadPool.SetMinThreads(Math.Max(workers, 64), completionPorts);
        }

        public static string TempFolder()
        {
            var dir = Path.Combine(Path.GetTempPath(), "engine-tests-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(dir);
            return dir;
        }

        public static ICascadeProcessingServices Services(string saveDir = null) =>
            new ProcessingServices(new CascadeProcessingCommonSettings
            {
                AppName = "Test",
                SaveDirectoryPath = saveDir ?? TempFolder(),
                ShouldSaveDiagram = true
            });

        /// <summary>
        /// Runs one block engine as the controller does: one port per input, metadata, then one chunk per port.
        /// Returns the first output, or null when none comes within the timeout.
        /// </summary>
        public static double[,] RunBlock(ProcessingBlockSettingsBase settings, double dataRate, params double[][,] inputs)
        {
            var engine = settings.FromSettingsBase(Services());
            var outputs = new BlockingCollection<double[,]>();
            engine.DataOutputReady += (_, e) => outputs.Add(e.ProcResult.Data);
            foreach (var _ in inputs)
                engine.AddInputPort(null);
            engine.StartTask();
            try
            {
                for (var port = 0; port < inputs.Length; port++)
                    engine.IncomingMetaData(port, new MetaDataEventArgs { ProcMetaData = new BlockMetaData { DataRate = dataRate } });
                for (var port = 0; port < inputs.Length; port++)
                    engine.SendData(port, new DataFlow { Index = 0, Data = inputs[port] });
                return outputs.TryTake(out var result, 5000) ? result : null;
            }
            finally
            {
                engine.StopTask();
            }
        }

        public static bool WaitFor(Func<bool> condition, int timeoutMs = 10000)
        {
            var until = DateTime.UtcNow.AddMilliseconds(timeoutMs);
            while (DateTime.UtcNow < until)
            {
                if (condition()) return true;
                Thread.Sleep(20);
            }
            return condition();
        }
    }
}
