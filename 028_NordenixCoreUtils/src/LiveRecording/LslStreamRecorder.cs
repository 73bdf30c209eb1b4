/*
 * Records further LSL streams, found by name, into an XDF file owned by the caller, on one
 * long-running background task. Start launches a loop whose passes retry resolving every stream
 * not yet found, write each new stream's header once, and pull from every resolved stream. Numeric
 * samples are widened to double, buffered per stream and written in blocks, while string samples
 * are written at once. Every file write takes the lock passed in by the caller. Dispose cancels
 * the loop, which then flushes partial numeric blocks, and closes the inlets.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using Zalbezo.CoreUtils.Helpers;
using Zalbezo.CoreUtils.Lsl;
using static Zalbezo.CoreUtils.Lsl.liblsl;
using Zalbezo.CoreUtils.XDF;

namespace Nordenix.CoreUtils.LiveRecording
{
    /// <summary>
    /// Stores additional LSL streams directly into the xdf file:
    /// resolves the configured streams, adds them with their full meta
    /// information and writes every received chunk with its time stamps.
    /// Numeric chunks received while the recording is paused are discarded.
    /// </summary>
    public class LslStreamRecorder : IDisposable
    {
        /// <summary>
        /// Pull window in milliseconds; it only sizes the per-pull sample buffer in _pull, while
        /// the pull timeouts are separate literals.
        /// </summary>
        private const int PullPeriodMs = 40;

        private readonly List<string> _streamNames;
        private readonly XDFWriter _writer;
        /// <summary>
        /// The caller passes the same object it locks around its own writes, so headers and chunks
        /// from both threads never interleave in the file.
        /// </summary>
        private readonly object _writerLock;
        private readonly int _firstStreamId;
        /// <summary>
        /// Queried once per numeric save, not per sample, so a pulled chunk is kept or dropped as a
        /// whole.
        /// </summary>
        private readonly Func<bool> _isPaused;

        private readonly CancellationTokenSource _cts;
        private Task _task;

        /// <summary>
        /// State of one resolved stream; the numeric file buffers stay null until the first chunk
        /// is saved.
        /// </summary>
        private class RecordedStream
        {
            public liblsl.StreamInlet Inlet;
            public liblsl.StreamInfo Info;
            public int StreamId;
            public int FileBufferLength;
            public int FileBufferIndex;
            public List<double[]> SamplesBuffer;
            public double[] StampsBuffer;
        }

        private readonly RecordedStream[] _streams;

        /// <summary>Raised when the recording task stops due to an exception.</summary>
        public EventHandler<Exception> ExceptionOccurred;

        /// <summary>
        /// Creates the recorder. The streams get consecutive ids starting at
        /// <paramref name="firstStreamId"/>, in the order of the list.
        /// </summary>
        /// <param name="streamNames">LSL stream names to resolve.</param>
        /// <param name="writer">File target.</param>
        /// <param name="writerLock">Lock shared with the own signal writer.</param>
        /// <param name="firstStreamId">Stream id of the first resolved stream.</param>
        /// <param name="isPaused">True while the recording is paused; chunks are discarded then.</param>
        public LslStreamRecorder(List<string> streamNames, XDFWriter writer, object writerLock,
            int firstStreamId, Func<bool> isPaused)
        {
            _streamNames = streamNames;
            _writer = writer;
            _writerLock = writerLock;
            _firstStreamId = firstStreamId;
            _isPaused = isPaused;
            _streams = new RecordedStream[streamNames.Count];

            _cts = new CancellationTokenSource();
        }

        /// <summary>Starts resolving and pulling in a background task.</summary>
        public void Start()
        {
            _task = Task.Factory.StartNew(_run, TaskCreationOptions.LongRunning);
        }

        private void _run()
        {
            try
            {
                // Each pass first retries unresolved names, then pulls once from each resolved
                // stream; numeric pulls wait up to 0.04 s each, which paces the loop.
                while (!_cts.IsCancellationRequested)
                {
                    _resolveStreams();

                    var pulledAny = false;
                    foreach (var stream in _streams)
                    {
                        if (stream == null) continue;
                        pulledAny = true;
                        _pull(stream);
                    }

                    // Without any resolved stream, wait before resolving again.
                    if (!pulledAny)
                    {
                        // Unresolved names are thus retried roughly every 100 ms plus the time the
                        // resolve calls take.
                        Thread.Sleep(100);
                    }
                }

                // Reached only after cancellation; numeric samples still in the buffers are
                // written as a shorter final block.
                foreach (var stream in _streams)
                {
                    if (stream == null) continue;
                    _flushNumeric(stream);
                }
            }
            catch (Exception ex)
            {
                // An exception ends the task for good, including the final flush; nothing restarts
                // it.
                ExceptionOccurred?.Invoke(this, ex);
            }
        }

        private void _resolveStreams()
        {
            for (var index = 0; index < _streams.Length; index++)
            {
                if (_streams[index] != null) continue;
                // A miss leaves the slot null so the next pass retries; of several matches only
                // the first is used.
                var infos = liblsl.resolve_stream("name", _streamNames[index], 1, 0.0);
                if (infos == null || infos.Length == 0) continue;
                var inlet = new StreamInlet(infos[0]);
                // The header is built from the inlet's info, which carries the full stream
                // description.
                var info = inlet.info();

                // The id comes from the list position, so it does not depend on resolve order. The
                // file buffer holds half a second: 250 Hz gives 125 samples, and a stream with
                // rate 0 gives 1, so each of its samples is written alone.
                var stream = new RecordedStream
                {
                    Inlet = inlet,
                    Info = info,
                    StreamId = _firstStreamId + index,
                    FileBufferLength = Math.Max(1, ((int)info.nominal_srate()) / 2)
                };

                if (_writer != null)
                {
                    // Numeric samples are written as double, so the header
                    // states double64 for float and integer streams.
                    var fileInfo = LSLStreamInfo.FromInletInfo(info);
                    // Float and integer samples are widened to double before writing, so the header must
                    // declare double64 to match.
                    if (fileInfo.ChannelFormat != "string" && fileInfo.ChannelFormat != "double64")
                    {
                        fileInfo.ChannelFormat = "double64";
                    }

                    lock (_writerLock)
                    {
                        // The header is written before the stream enters its slot, so no chunk of
                        // this id can reach the file before its header.
                        _writer.WriteStreamHeader(fileInfo, stream.StreamId);
                    }
                }

                _streams[index] = stream;
            }
        }

        private void _pull(RecordedStream stream)
        {
            var info = stream.Info;
            // The buffers are laid out as samples by channels.
            var nChannel = info.channel_count();
            // Room for one pull window plus one sample: 250 Hz gives 250 * 40 / 1000 = 10, plus 1
            // = 11; rate 0 gives 1 sample per pull.
            var maxSample = Math.Max(1, (int)(info.nominal_srate() * PullPeriodMs / 1000.0) + 1);
            var timeStamps = new double[maxSample];

            // Formats without a case here are never pulled; the stream stays resolved but nothing
            // of it is written.
            switch (info.channel_format())
            {
                case channel_format_t.cf_float32:
                {
                    var buffer = new float[maxSample, nChannel];
                    // Pulled is the count of filled rows; only those are copied into per-channel
                    // arrays of exactly that length.
                    var pulled = stream.Inlet.pull_chunk(buffer, timeStamps, 0.04);
                    if (pulled <= 0) return;

                    var samples = new List<double[]>(nChannel);
                    for (var channel = 0; channel < nChannel; channel++)
                    {
                        var channelData = new double[pulled];
                        for (var sampleIndex = 0; sampleIndex < pulled; sampleIndex++)
                        {
                            channelData[sampleIndex] = buffer[sampleIndex, channel];
                        }
                        samples.Add(channelData);
                    }
                    _saveNumeric(stream, samples, timeStamps, pulled);
                    break;
                }
                case channel_format_t.cf_int8:
                case channel_format_t.cf_int16:
                case channel_format_t.cf_int32:
                case channel_format_t.cf_int64:
                case channel_format_t.cf_double64:
                {
                    var buffer = new double[maxSample, nChannel];
                    var pulled = stream.Inlet.pull_chunk(buffer, timeStamps, 0.04);
                    if (pulled <= 0) return;

                    var samples = new List<double[]>(nChannel);
                    for (var channel = 0; channel < nChannel; channel++)
                    {
                        var channelData = new double[pulled];
                        for (var sampleIndex = 0; sampleIndex < pulled; sampleIndex++)
                        {
                            channelData[sampleIndex] = buffer[sampleIndex, channel];
                        }
                        samples.Add(channelData);
                    }
                    _saveNumeric(stream, samples, timeStamps, pulled);
                    break;
                }
                case channel_format_t.cf_string:
                {
                    var buffer = new string[maxSample, nChannel];
                    // Strings skip the buffer and the pause check: each pull with data is written
                    // at once, also while paused.
                    var pulled = stream.Inlet.pull_chunk(buffer, timeStamps, 0.0 /* do not wait for strings */);
                    if (pulled <= 0 || _writer == null) return;

                    var samples = new List<string[]>(nChannel);
                    for (var channel = 0; channel < nChannel; channel++)
                    {
                        var channelData = new string[pulled];
                        for (var sampleIndex = 0; sampleIndex < pulled; sampleIndex++)
                        {
                            channelData[sampleIndex] = buffer[sampleIndex, channel];
                        }
                        samples.Add(channelData);
                    }

                    // timeStamps is sized for a full window, so only the pulled stamps are copied
                    // to match the sample count.
                    var stamps = new double[pulled];
                    Array.Copy(timeStamps, stamps, pulled);
                    lock (_writerLock)
                    {
                        _writer.WriteStringChunk(stream.StreamId, samples, stamps);
                    }
                    break;
                }
            }
        }

        private void _saveNumeric(RecordedStream stream, List<double[]> samples, double[] timeStamps, int nSample)
        {
            // Dropping here, before buffering, keeps samples pulled during a pause out of the file
            // entirely.
            if (_writer == null || _isPaused()) return;

            var nChannel = samples.Count;
            // The channel count of the first saved chunk fixes the buffer layout for the rest of
            // the recording.
            if (stream.StampsBuffer == null)
            {
                stream.StampsBuffer = new double[stream.FileBufferLength];
                stream.SamplesBuffer = new List<double[]>(nChannel);
                for (var channel = 0; channel < nChannel; channel++)
                {
                    stream.SamplesBuffer.Add(new double[stream.FileBufferLength]);
                }
            }

            // Worked case: buffer length 125, index 120, 11 new samples; 5 fill the buffer and
            // trigger a write, the index wraps to 0, and the other 6 start the next block.
            for (var sampleIndex = 0; sampleIndex < nSample; sampleIndex++)
            {
                for (var channel = 0; channel < nChannel; channel++)
                {
                    stream.SamplesBuffer[channel][stream.FileBufferIndex] = samples[channel][sampleIndex];
                }
                stream.StampsBuffer[stream.FileBufferIndex] = timeStamps[sampleIndex];

                stream.FileBufferIndex++;
                if (stream.FileBufferIndex >= stream.FileBufferLength)
                {
                    lock (_writerLock)
                    {
                        _writer.WriteDoubleChunk(stream.StreamId, stream.SamplesBuffer, stream.StampsBuffer);
                    }
                    stream.FileBufferIndex = 0;
                }
            }
        }

        private void _flushNumeric(RecordedStream stream)
        {
            if (_writer == null || stream.StampsBuffer == null || stream.FileBufferIndex == 0) return;

            var count = stream.FileBufferIndex;
            // The buffers are cut to the filled samples, so the final block is shorter than a full
            // one.
            var samples = stream.SamplesBuffer.GetSubData(0, count - 1);
            var stamps = stream.StampsBuffer.Crop(count);
            lock (_writerLock)
            {
                _writer.WriteDoubleChunk(stream.StreamId, samples, stamps);
            }
            stream.FileBufferIndex = 0;
        }

        /// <summary>Stops the recording task and closes the LSL inlets. Does not close the xdf file.</summary>
        public void Dispose()
        {
            // Cancelling lets the loop finish its pass and flush; the wait below allows it up to
            // one second.
            _cts.Cancel();
            try
            {
                _task?.Wait(1000);
            }
            catch (AggregateException)
            {
                // Already reported via the exceptions event.
            }

            foreach (var stream in _streams)
            {
                if (stream == null) continue;
                stream.Inlet.close_stream();
                stream.Inlet.Dispose();
            }
            _cts.Dispose();
        }
    }
}
