/*
 * Finds an LSL EEG stream on a background task and then delivers its data as fixed-size chunks
 * through the SampleReady event. ResolveAsync starts _ResolveInlet. That method polls until a
 * stream appears that matches the configured name, or any stream of type EEG when no name is
 * given. It then opens an inlet on the first match, raises StreamResolved and launches a second
 * pull task that runs without end. The pull task reads ChunkLength samples at a time in float32 or
 * double64 format and passes each full chunk on unless Pause is in effect. Dispose closes the
 * inlet and cancels the resolve task if it is still polling.
 */
using Zalbezo.CoreUtils.Helpers;
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using static Zalbezo.CoreUtils.Lsl.liblsl;

namespace Zalbezo.CoreUtils.Lsl
{
    public class LSLEEGInlet : IDisposable
    {
        public int SamplingRate { get; private set; }
        /// <summary>
        /// Sample count per SampleReady chunk, derived from SamplingRate and the chunk duration in
        /// milliseconds; zero until a stream is resolved.
        /// </summary>
        public int ChunkLength { get; private set; }
        public event EventHandler<StreamResolvedEventArgs> StreamResolved;
        public event EventHandler StreamDisconnected;
        public event EventHandler<SampleEventArgs> SampleReady;

        private StreamInlet _inlet;
        /// <summary>
        /// While true, chunks are still pulled from the inlet but are dropped instead of being
        /// raised.
        /// </summary>
        private bool _pauseSending;
        private liblsl.channel_format_t _channelFormat;
        private readonly int _chunkSizeMs;
        private readonly string _streamName;
        private CancellationTokenSource _cancelResolving;
        private Task _resolveTask;
        /// <summary>
        /// True only while the resolve loop is polling; _dispose uses it to decide whether the
        /// resolve task must be cancelled and awaited.
        /// </summary>
        private bool _resolving;
        private bool _disposed;


        private LSLStreamInfo _streamInfo;

        public LSLEEGInlet(string streamName, int chunkSizeMs)
        {
            _chunkSizeMs = chunkSizeMs;
            _streamName = streamName;
        }

        /// <summary>
        /// Completes once a stream is found and the pull task has been started, not when pulling
        /// ends. A source that is already cancelled makes this return at once.
        /// </summary>
        public async Task ResolveAsync(CancellationTokenSource ct = null)
        {
            _cancelResolving = ct ?? new CancellationTokenSource();

            if (_cancelResolving.IsCancellationRequested) return;

            // The token is passed both as the state that _ResolveInlet unboxes and as the task's
            // cancellation token, so a token cancelled before start leaves the task cancelled
            // without running.
            _resolveTask = Task.Factory.StartNew(_ResolveInlet, _cancelResolving.Token, _cancelResolving.Token);
            await _resolveTask;
        }


        /// <summary>
        /// Waits at most 3 seconds for ChunkLength samples and returns false on a short pull, whose
        /// samples are not raised. Each row of the block becomes its own array paired with its time
        /// stamp: with ChunkLength 32 and 8 channels, one call raises 32 tuples of 8 values.
        /// </summary>
        private bool PullDoubles()
        {
            double[,] tmpSampleBlock = new double[ChunkLength, _streamInfo.ChannelCount];
            double[] tmpTimeStampBlock = new double[ChunkLength];
            if (_inlet.pull_chunk(tmpSampleBlock, tmpTimeStampBlock, 3) < ChunkLength)
                return false;

            List<Tuple<double, double[]>> newSamples = new List<Tuple<double, double[]>>();

            for (int s = 0; s < ChunkLength; s++)
            {
                double[] newSample = new double[_streamInfo.ChannelCount];
                for (int cInd = 0; cInd < _streamInfo.ChannelCount; cInd++) newSample[cInd] = tmpSampleBlock[s, cInd];
                newSamples.Add(Tuple.Create(tmpTimeStampBlock[s], newSample));
            }

            if (!_pauseSending)
                SampleReady?.Invoke(this, new SampleEventArgs(newSamples));
            return true;
        }

        /// <summary>
        /// Same as PullDoubles for float32 streams; SampleEventArgs widens the values to double.
        /// </summary>
        private bool PullSingles()
        {
            float[,] tmpSampleBlock = new float[ChunkLength, _streamInfo.ChannelCount];
            double[] tmpTimeStampBlock = new double[ChunkLength];
            if (_inlet.pull_chunk(tmpSampleBlock, tmpTimeStampBlock, 3) < ChunkLength)
                return false;

            List<Tuple<double, float[]>> newSamples = new List<Tuple<double, float[]>>(ChunkLength);

            for (int s = 0; s < ChunkLength; s++)
            {
                float[] newSample = new float[_streamInfo.ChannelCount];
                for (int cInd = 0; cInd < _streamInfo.ChannelCount; cInd++) newSample[cInd] = tmpSampleBlock[s, cInd];
                newSamples.Add(Tuple.Create(tmpTimeStampBlock[s], newSample));
            }

            if (!_pauseSending)
                SampleReady?.Invoke(this, new SampleEventArgs(newSamples));
            return true;
        }

        private void _ResolveInlet(object ct)
        {
            CancellationToken cancelTok = (CancellationToken)ct;
            if (cancelTok.IsCancellationRequested) return;
            _resolving = true;

            liblsl.StreamInfo[] streams;
            // Each round waits up to 0.2 s for one stream, by name when _streamName is set and
            // otherwise by type EEG. Cancellation is checked after every round.
            do
            {
                //resolve source EEG Streams
                streams = CollectionHelper.IsNullOrEmpty(_streamName)
                    ? liblsl.resolve_stream("type", "EEG", 1, 0.2)
                    : liblsl.resolve_stream("name", _streamName, 1, 0.2);
                if (cancelTok.IsCancellationRequested) return;
            } while (streams == null || streams.Length == 0);

            _resolving = false;

            if (cancelTok.IsCancellationRequested) return;
            _inlet = new StreamInlet(streams[0]);

            liblsl.StreamInfo streamInfo = _inlet.info();
            _channelFormat = streamInfo.channel_format();

            // FromInletInfo throws for formats other than double64, string, float32 and int32,
            // which stops resolution here. String and int32 streams get through and then reach the
            // unsupported-format branch of the pull loop.
            _streamInfo = LSLStreamInfo.FromInletInfo(streamInfo);

            // Raised before SamplingRate and ChunkLength are assigned, so handlers see their
            // earlier values (zero after construction).
            StreamResolved?.Invoke(this, new StreamResolvedEventArgs { StreamInfo = _streamInfo });

            SamplingRate = (int)_streamInfo.NominalSamplingRate;
            ChunkLength = TimingHelpers.CalcSamplesPerChunk(SamplingRate, _chunkSizeMs, out double _);

            // ResolveAsync does not await this task; it ends only through an exception, a lost
            // stream, or a short chunk after cancellation.
            Task.Factory.StartNew(() =>
            {
                while (true)
                {
                    try
                    {
                        bool res;
                        switch (_channelFormat)
                        {
                            case liblsl.channel_format_t.cf_float32:
                                res = PullSingles();
                                break;
                            case liblsl.channel_format_t.cf_double64:
                                res = PullDoubles();
                                break;
                            default:
                                throw new Exception("Unsupported EEG channel format.");
                        }
                        // A short chunk ends the loop quietly only if cancellation was requested;
                        // otherwise it is treated as a stalled stream.
                        if (res) continue;
                        if (cancelTok.IsCancellationRequested)
                            return;
                        throw new Exception("Not enough samples in 3 seconds");

                    }
                    catch (LostException)
                    {
                        StreamDisconnected?.Invoke(this, EventArgs.Empty);
                        _inlet.close_stream();
                        _inlet.Dispose();
                        // The inlet is gone, so the pull loop ends instead of raising the event again.
                        return;
                    }
                    catch (Exception)
                    {
                        // An unsupported format or a stalled stream releases the inlet and
                        // rethrows, ending the pull task with that exception.
                        _inlet.close_stream();
                        _inlet.Dispose();
                        throw;
                    }
                }
            }, cancelTok);
        }


        public void Continue()
        {
            _pauseSending = false;
            return;
        }

        public void Pause()
        {
            _pauseSending = true;
            return;
        }

        /// <summary>
        /// Returns the stream's full LSL description as XML; _inlet is null until a stream has been
        /// resolved.
        /// </summary>
        public string GetInletInfo()
        {
            return _inlet.info().as_xml();
        }

        /// <summary>
        /// If the resolve loop is still polling, cancels it and waits up to 3 s, and throws if the
        /// wait times out. An AggregateException from a task that ended cancelled is swallowed and
        /// any other is rethrown. Repeated calls do nothing.
        /// </summary>
        private void _dispose(bool disposing)
        {
            if (_disposed) return;

            if (disposing)
            {
                _inlet?.close_stream();

                if (_resolving)
                {
                    try
                    {
                        _cancelResolving.Cancel();
                        if (_resolveTask.Wait(3000) == false)
                            throw new Exception("Can not stop EEG inlet resolve task.");
                    }
                    catch (AggregateException)
                    {
                        if (!_resolveTask.IsCanceled)
                            throw;
                    }
                    finally
                    {
                        _resolveTask.Dispose();
                    }
                }
            }

            _disposed = true;
        }

        // This code added to correctly implement the disposable pattern.
        public void Dispose()
        {
            _dispose(true);
            GC.SuppressFinalize(this);
        }
    }

}
