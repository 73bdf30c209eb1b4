/*
 * Regroups EEG samples that arrive in blocks of any size into fixed-size chunks and passes them,
 * in order, to the derived ConsumeEEGData on a background task. The event handler copies samples
 * column by column into one reused buffer under a mutex. Each full buffer is cloned and queued
 * with a running sample count. Dispose unsubscribes and completes the queue, which ends the
 * consumer loop; the consumer then disposes the queue and clears the field.
 */
using Accord.IO;
using Zalbezo.CascadeProcessing.Contracts;
using Zalbezo.Common.DataTypes;
using Zalbezo.CoreUtils.Helpers;
using System;
using System.Collections.Concurrent;
using System.Threading.Tasks;

namespace Nordenix.CoreUtils.Assessment
{
    public abstract class EEGChunkedProcessor : NObject
    {
        private readonly double[,] _chunk;
        /// <summary>
        /// Write position inside _chunk; it persists across events, so a partial chunk is finished
        /// by the next batch.
        /// </summary>
        private int _chunkSampleIndex;
        private readonly int _samplesPerChunk;
        /// <summary>
        /// Samples emitted so far in full chunks: if the helper returns 25 samples per chunk, the
        /// first queued chunk gets 25 and the second 50.
        /// </summary>
        private int _sampleIndex;
        private const int DesiredUpdateInterval = 50;
        protected abstract void ConsumeEEGData(EEGChunk chunk);

        public int SRate { get; }

        protected BlockingCollection<EEGChunk> EEGChunkQueue;

        private readonly IEEGDataSource _eegDataSource;

        /// <summary>
        /// Subscribes to the data source and starts the task that consumes the chunks.
        /// </summary>
        /// <exception cref="ArgumentOutOfRangeException">Emitted when the sampling rate is 0</exception>
        /// <exception cref="ArgumentNullException">Emitted if the eeg data source is null</exception>
        protected EEGChunkedProcessor(IEEGDataSource eegDataSource, int sRate, int channelCount)
        {
            if (sRate <= 0) throw new ArgumentOutOfRangeException(nameof(sRate));
            SRate = sRate;

            _eegDataSource = eegDataSource ?? throw new ArgumentNullException(nameof(eegDataSource));

            EEGChunkQueue = new BlockingCollection<EEGChunk>(new ConcurrentQueue<EEGChunk>());

            _samplesPerChunk = TimingHelpers.CalcSamplesPerChunk(sRate, DesiredUpdateInterval, out _);

            _chunk = new double[channelCount, _samplesPerChunk];

            _eegDataSource.NewEEGData += EEGDataSourceOnNewEEGData;

            Task.Factory.StartNew(() =>
            {
                foreach (var chunk in EEGChunkQueue.GetConsumingEnumerable())
                {
                    if (!Disposed)
                    {
                        try
                        {
                            ConsumeEEGData(chunk);
                        }
                        catch(Exception ex)
                        {
                            TaskExceptionEvt?.Invoke(this, new TaskExceptionEventArgs {Ex = ex});
                            // A failing consumer ends the loop; the queue is then disposed and
                            // nulled, so _fillChunk stops enqueueing.
                            break;
                        }
                    }
                }

                EEGChunkQueue.Dispose();
                EEGChunkQueue = null;

            }).ContinueWith((c) => {
                // Runs only when the task itself faults, for instance when a TaskExceptionEvt
                // handler throws.
                TaskExceptionEvt?.Invoke(this, new TaskExceptionEventArgs(){ Ex = new Exception("EEG Consuming Task. Ex: " + c.Exception.Message, c.Exception) }); }, TaskContinuationOptions.OnlyOnFaulted);
        }
        

        private void _fillChunk(int dataSampleIndex, SourceDataEventArgs e)
        {
            var channelCount = e.Data.GetLength(0);
            for (var i = 0; i < channelCount; i++)
            {
                _chunk[i, _chunkSampleIndex] = e.Data[i, dataSampleIndex];
            }

            _chunkSampleIndex++;

            if (_chunkSampleIndex < _samplesPerChunk) return;

            _chunkSampleIndex = 0;
            _sampleIndex += _samplesPerChunk;

            if (EEGChunkQueue == null) return; 
            if (!EEGChunkQueue.IsCompleted)
            {
                // _chunk is overwritten by later samples while the consumer reads on another
                // thread, so each queued chunk gets its own copy.
                var cloneOfChunk = Serializer.DeepClone(_chunk);

                EEGChunkQueue.Add(new EEGChunk() { SampleIndex = _sampleIndex, Data = cloneOfChunk});
            }
        }

        private void EEGDataSourceOnNewEEGData(object sender, SourceDataEventArgs e)
        {
            // The mutex keeps concurrent events from interleaving writes to the buffer and
            // indices.
            MutexSafeCall.WaitOne();

            var numSamples = e.Data.GetLength(1);
            for (var d = 0; d < numSamples; d++)
            {
                _fillChunk(d, e);
            }

            MutexSafeCall.ReleaseMutex();
        }


        public override void Dispose()
        {
            if (Disposed) return;

            // Unsubscribing first stops new data reaching _fillChunk; the null check covers a
            // consumer that already ended after an exception.
            _eegDataSource.NewEEGData -= EEGDataSourceOnNewEEGData;
            EEGChunkQueue?.CompleteAdding();

            base.Dispose();
        }

        public EventHandler<TaskExceptionEventArgs> TaskExceptionEvt;

        protected class EEGChunk
        {
            public int SampleIndex { get; set; }
            public double[,] Data { get; set; }
        }
    }
}
