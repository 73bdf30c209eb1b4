using System;
using System.Collections.Concurrent;
using System.IO;
using System.Threading;
using Nordenix.CascadeProcessingServices;
using Zalbezo.CascadeProcessing;
using Zalbezo.CascadeProcessing.Contracts;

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

        public static NordenixProcessingServices Services(string saveDir = null) =>
            new NordenixProcessingServices(new CascadeProcessingCommonSettings
            {
                AppName = "Test",
                SaveDirectoryPath = saveDir ?? TempFolder(),
                ShouldSaveDiagram = true
            }, null, false);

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
