/*
 * Implements IEEGDataSource on top of a Lab Streaming Layer inlet. StartEEGStream runs a
 * background loop that sleeps and then, under a mutex, resolves a stream by name when no inlet is
 * open and pulls whatever chunk is available. On resolving it reads the rate, channel count and
 * format, derives the pull interval and buffer size, and raises Resolved. Pulled samples are
 * transposed to channels-by-samples and raised through NewEEGData unless paused. Pause, Resume,
 * each pull pass and Dispose all run through _safeCall, which is skipped once disposed. A lost
 * stream closes the inlet so that a later pass resolves it again, and a fault in the loop is
 * reported through ExceptionOccurred.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using Zalbezo.CascadeProcessing.Contracts;
using Zalbezo.CoreUtils.Helpers;
using Zalbezo.CoreUtils.Lsl;
using static Zalbezo.CoreUtils.Lsl.liblsl;

namespace Zalbezo.CascadeProcessing.LSL
{
    public class LSLEEGDataSource:IEEGDataSource
    {
        private readonly string _streamName;
        private readonly int _chunkSizeMs; // in miliseconds

        /// <summary>
        /// Once true, _safeCall skips every action and the streaming loop exits at its next check.
        /// </summary>
        private bool _disposed;

        private StreamInlet _inlet;

        private readonly Mutex _mutex;

        private bool _paused;

        /// <summary>
        /// Runs func while holding the mutex and releases it in finally even if func throws, on the
        /// same thread that waited, as a Mutex requires. Returns without running func when already
        /// disposed or when the wait reports the mutex disposed.
        /// </summary>
        private void _safeCall(Action func)
        {
            if (_disposed)
            {
                return;
            }

            try
            {
                _mutex.WaitOne();
            }
            catch (ObjectDisposedException)
            {
                return;
            }

            try
            {
                func();
            }
            finally
            {
                _mutex.ReleaseMutex();
            }
        }

        public LSLEEGDataSource(string streamName, int chunkSizeMs = 50)
        {
            // A chunk size of 0 is accepted; only negative values are rejected.
            if (chunkSizeMs < 0)
            {
                throw new ArgumentOutOfRangeException(nameof(chunkSizeMs));
            }
            _streamName = streamName ?? throw new ArgumentNullException(nameof(streamName));
            _chunkSizeMs = chunkSizeMs;

            _mutex = new Mutex();


        }
        
        public event EventHandler<InletResolvedEventArgs> Resolved;

        public event EventHandler<MessageFromSourceEventArgs> MessageFromSource;

        public event EventHandler<TaskExceptionEventArgs> ExceptionOccurred;

        public void Pause()
        {
            _safeCall(() =>
            {
                // _paused only stops NewEEGData from being raised; pulling continues, so samples
                // pulled while paused are discarded.
                _paused = true;
            });
        }

        public void Resume()
        {
            _safeCall(()=>
            {
                _paused = false;
            });
        }
        
        public event EventHandler<SourceDataEventArgs> NewEEGData;

        public void StartEEGStream(CancellationTokenSource ct)
        {
            Task.Factory.StartNew(() =>
            {
                var waitInterval = 50; // this shall be updated after resolving the inlet
                // These defaults matter only until the inlet resolves, and no pull happens before
                // that, because an unresolved pass returns early.
                var channelCount = 19;
                var bufferLength = 12;
                var channelFormat = channel_format_t.cft_double64;

                // With a null ct the comparison null != true is true, so only disposal ends the
                // loop.
                while (!_disposed && ct?.IsCancellationRequested != true)
                {

                    // The sleep precedes every pass, including the first, so the first resolve
                    // attempt waits 50 ms.
                    Thread.Sleep(waitInterval);
                

                    _safeCall(() =>
                    {
                        if (_inlet == null)
                        {
                            var results = liblsl.resolve_stream("name", _streamName, 1);

                            // When nothing is found the pass ends without an inlet and the next
                            // pass tries again.
                            if (results == null || results.Length == 0)
                            {
                                return;
                            }

                            _inlet = new StreamInlet(results[0]);

                            //nominal data rate
                            var info = _inlet.info();
                            var rate = info.nominal_srate();
                            channelCount = info.channel_count();
                            channelFormat = info.channel_format();

                            var nSamples = TimingHelpers.CalcSamplesPerChunk((int) rate,_chunkSizeMs,out var timer );

                            // E.g. a 60 ms chunk gives a 50 ms sleep, while any chunk of 11 ms or
                            // less falls to the 1 ms floor.
                            waitInterval = Math.Max(1, (int)Math.Floor(timer - 10)); // interval between two data pulls: a bit smaller than the expected duration
                            // Room for at least four chunks or one second of samples, whichever is
                            // larger; e.g. 256 Hz with 13-sample chunks gives max(52, 256) = 256
                            // rows.
                            bufferLength = Math.Max(nSamples * 4 , (int)rate);

                            // Handlers run on the background thread while it holds the mutex; a
                            // Mutex lets its owning thread acquire it again, so a handler can call
                            // Pause or Resume.
                            Resolved?.Invoke(this, new InletResolvedEventArgs
                            {
                                SamplingRate = rate,ChannelCount = channelCount,Success = true
                            });
                        }
                        
                        //pull  data here

                        try
                        {
                            double[,] result;
                            // Only float and double formats are pulled. Other formats throw, which
                            // faults the task, ends the loop and is reported through
                            // ExceptionOccurred.
                            switch (channelFormat)
                            {
                                case channel_format_t.cft_float32:
                                    var fBuffer = new float[bufferLength, channelCount];
                                    var fTimeStamps = new double[bufferLength];
                                    // pull_chunk fills up to bufferLength rows and returns how
                                    // many samples it read; zero means nothing was available and
                                    // this pass ends.
                                    var nr = _inlet.pull_chunk(fBuffer, fTimeStamps);
                                    if (nr <= 0)
                                    {
                                        return;
                                    }

                                    result = _toChannelsBySamples(fBuffer, nr);
                                    break;
                                case channel_format_t.cft_double64:
                                    var dBuffer = new double[bufferLength, channelCount];
                                    var dTimeStamps = new double[bufferLength];
                                    var nd = _inlet.pull_chunk(dBuffer, dTimeStamps);
                                    if (nd <= 0)
                                    {
                                        return;
                                    }
                                    result = _toChannelsBySamples(dBuffer, nd);
                                    break;

                                case channel_format_t.cft_string:
                                case channel_format_t.cft_char8:
                                case channel_format_t.cft_int8:
                                case channel_format_t.cft_int16:
                                case channel_format_t.cft_int32:
                                case channel_format_t.cft_int64:
                                    throw new NotImplementedException($"{channelFormat} is not implemented");

                                default:
                                    throw new ArgumentOutOfRangeException();
                            }

                            // _paused is read under the same mutex that Pause and Resume take.
                            if (!_paused) {
                                NewEEGData?.Invoke(this, new SourceDataEventArgs {  Data = result });
                            }

                        }
                        catch (LostException)
                        {
                            // A lost stream closes and clears the inlet; the loop keeps running
                            // and resolves the stream again on a later pass.
                            _disposeStream();
                        }
                    });
                }
            }).ContinueWith(t =>
            {
                // Runs only for a faulted task, with the AggregateException wrapping the error;
                // cancellation and disposal end the loop without raising anything.
                ExceptionOccurred?.Invoke(this, new TaskExceptionEventArgs() { Ex = t.Exception });
            }, TaskContinuationOptions.OnlyOnFaulted);
        }

        /// <summary>
        /// Transposes a samples-by-channels buffer into a new channels-by-samples array, copying
        /// only the first nSamples rows; e.g. a 256x19 buffer holding 10 samples becomes 19x10.
        /// </summary>
        private static double[,] _toChannelsBySamples(float[,] buffer, int nSamples)
        {
            var nCh = buffer.GetLength(1);
            var result = new double[nCh, nSamples];
            for (var i = 0; i < nSamples; i++)
            {
                for (var j = 0; j < nCh; j++)
                {
                    result[j, i] = buffer[i, j];
                }
            }
            return result;
        }

        private static double[,] _toChannelsBySamples(double[,] buffer, int nSamples)
        {
            var nCh = buffer.GetLength(1);
            var result = new double[nCh, nSamples];
            for (var i = 0; i < nSamples; i++)
            {
                for (var j = 0; j < nCh; j++)
                {
                    result[j, i] = buffer[i, j];
                }
            }

            return result;
        }
        /// <summary>
        /// Closes and releases the inlet and sets it to null; with no inlet open it does nothing,
        /// so repeated calls are harmless.
        /// </summary>
        private void _disposeStream()
        {

            if (_inlet == null)
            {
                return;
            }
            
            _inlet.close_stream();
            _inlet.Dispose();
            _inlet = null;

        }
        /// <summary>
        /// Runs under the mutex, so it waits for any pull pass in progress; the loop exits at its
        /// next check of _disposed.
        /// </summary>
        public void Dispose()
        {
            _safeCall(() =>
            {
                _disposeStream();
                _disposed = true;
            });
         

        }
    }
}
