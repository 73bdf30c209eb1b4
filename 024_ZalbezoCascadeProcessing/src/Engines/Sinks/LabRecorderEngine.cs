/*
 * Reads chunks from LSL streams named in the settings on every idle iteration. It returns the
 * chunk of the stream chosen for plotting and can save all streams to one XDF file. A missing
 * inlet gets one resolve attempt per call, and once found its XDF header is written with stream id
 * i + 1. Numeric streams are buffered per stream and written in chunks of half their nominal rate,
 * while string streams are written as soon as they are pulled. A pause sets a latch so the next
 * pull records the LSL clock time, and resuming publishes that time as metadata. The first
 * non-empty plot chunk after the loop starts publishes the data rate and a start time T0.
 */
using Zalbezo.CascadeProcessing.Engines.Sources;
using Zalbezo.CascadeProcessing.Settings.Sinks;
using Zalbezo.CoreUtils.Helpers;
using Zalbezo.CoreUtils.Lsl;
using System;
using System.Collections.Generic;
using System.Linq;
using static Zalbezo.CoreUtils.Lsl.liblsl;
using Zalbezo.Common.DataTypes.Attributes;
using Zalbezo.Common.DataTypes.Enums;
using Zalbezo.CoreUtils.Lsl.MetaData;
using Zalbezo.CoreUtils.XDF;
using Zalbezo.CascadeProcessing.Contracts;
using System.IO;
using System.Threading;

namespace Zalbezo.CascadeProcessing.Engines.Sinks
{
    public class LabRecorderEngine : SaverBlockEngineBase
    {
        /// <summary>
        /// Target period of one pull in milliseconds. It also serves as the numeric pull timeout:
        /// 40 / 1000d = 0.04 s.
        /// </summary>
        private const int DesiredUpdatePeriod = 40; // ms
        #region private fields

        /// <summary>
        /// One inlet per configured stream name, at the same index. Each stays null until resolved
        /// and is set back to null on cancellation, so it will be resolved again later.
        /// </summary>
        readonly StreamInlet[] _streamInlets;

        private readonly StreamInfo[] _streamInfos;

        private XDFWriter _xdfWriter;

        /// <summary>
        /// Set to -1 at loop start, which marks that the timing metadata has not yet been sent.
        /// </summary>
        private int _sampleIndex;
        /// <summary>
        /// Chunk size per pull for the plotted stream and for any stream not faster than it. It
        /// stays 0 until the plotted stream is resolved.
        /// </summary>
        private int _samplesPerTick;

        /// <summary>
        /// Per-stream file chunk length: half the truncated nominal rate, and at least 1.
        /// </summary>
        private readonly int[] _fileBufferLength;

        /// <summary>
        /// Per-stream write position inside the current file chunk.
        /// </summary>
        private readonly int[] _fileBufferIndex;

        /// <summary>
        /// Save buffers indexed as [stream][channel][sample].
        /// </summary>
        private List<List<double[]>> _samplesToSaveFile;

        /// <summary>
        /// Save timestamps for each stream. An entry stays null until that stream first saves, and
        /// the save buffer is allocated at that moment.
        /// </summary>
        private List<double[]> _stampsToSaveFile;

        /// <summary>
        /// Set on pause and cleared by the next pull loop, which records the pause time.
        /// </summary>
        private bool _latchPause;

        #endregion

        /// <summary>
        /// Truncated nominal rate of the plotted stream. It is 0 until that stream is resolved.
        /// </summary>
        private int _majorSamplingRate;
        private double _pauseTime;

        /// <summary>
        /// With no stream names, the arrays stay null and no play/pause handler is attached.
        /// DoIdleWork then only sleeps.
        /// </summary>
        public LabRecorderEngine(LabRecorderBlockSettings settings)
            : base(settings)
        {
            if (settings.StreamNames.IsNullOrEmpty())
            {
                return;
            }
            var nStreams = settings.StreamNames.Count;
            _streamInlets = new StreamInlet[nStreams];
            _streamInfos = new StreamInfo[nStreams];
            _fileBufferLength = new int[nStreams];
            _fileBufferIndex = new int[nStreams];

            // react to play/pause changes
            PlayPause += (_, args) =>
            {
                if (args.Paused)
                {
                    _pauseEEG();
                }
                else
                {
                    _startEEG();
                }
            };
        }


        #region XDF functions

        /// <summary>
        /// Publishes the time of the last pause as metadata. This is 0 if no pause has been
        /// recorded yet.
        /// </summary>
        private void _startEEG()
        {
            OnMetaDataReady(new MetaDataEventArgs()
            {
                ProcMetaData = new BlockMetaData()
                {
                    MetaData = new PauseTimeEventArgs
                    {
                        PauseTime = _pauseTime
                    }
                }
            });
        }

        private void _pauseEEG()
        {
            _latchPause = true;
        }

        #endregion

        #region main work method

        /// <summary>
        /// Resolves missing inlets, pulls one chunk from each resolved stream, saves the data when
        /// enabled, and returns the plotted stream's chunk or null.
        /// </summary>
        protected override double[,] DoIdleWork()
        {
            var settings = (LabRecorderBlockSettings) Settings;

            if (settings.StreamNames.IsNullOrEmpty())
            {
                Thread.Sleep(100);
                return null;
            }
            // keep stream list to write xdf header
            var streamList = new List<LSLStreamInfo>();
            // set up receiver streams
            for (var i = 0; i < _streamInlets.Length; i++)
            {
                var inlet = _streamInlets[i];
                if (inlet == null)
                {
                    // try to resolve it
                    var resResults = liblsl.resolve_stream("name", settings.StreamNames[i], 1, 0);
                    // if something is available then create stream object
                    if (resResults?.Length > 0)
                    {
                        inlet = new StreamInlet(resResults[0]);
                        _streamInlets[i] = inlet;
                        var streamInfo = inlet.info();
                        var inStreamInfo = LSLStreamInfo.FromInletInfo(streamInfo);

                        // Float32 data is converted to double before saving, so the header
                        // declares double64 to match the written chunks.
                        if (inStreamInfo.ChannelFormat == "float32")
                        {
                            inStreamInfo.ChannelFormat = "double64";
                        }
                        streamList.Add(inStreamInfo);

                        _streamInfos[i] = streamInfo;
                        switch (streamInfo.channel_format())
                        {
                            case channel_format_t.cf_double64:
                            case channel_format_t.cf_float32:
                                // Fractional nominal rates are truncated; the file chunk holds at
                                // least one sample.
                                var srate = (int)streamInfo.nominal_srate();
                                // The plotted stream sets the major rate and the base chunk size
                                // that other streams compare against.
                                if (streamInfo.name() == settings.StreamToPlot)
                                {
                                    _majorSamplingRate = srate;
                                    // Chunk size follows the plotted stream's rate; faster streams
                                    // pull a larger chunk per tick.
                                    _samplesPerTick = TimingHelpers.CalcSamplesPerChunk(_majorSamplingRate,
                                        DesiredUpdatePeriod, out double chunkTime);
                                }
                                // Example: 250 Hz gives 125 samples per file write, and a rate of
                                // 1 gives Math.Max(1, 0) = 1.
                                _fileBufferLength[i] = Math.Max(1, srate / 2);
                                _fileBufferIndex[i] = 0;
                                break;
                        }

                        // The writer is created when the first stream resolves with saving
                        // enabled. An unset save path throws here.
                        if (settings.Save)
                        {
                            if (_xdfWriter == null)
                            {
                                if (SaveFullPath.IsNullOrEmpty())
                                {
                                    throw new Exception("XDF save File path not set.");
                                }

                                _xdfWriter = new XDFWriter(SaveFullPath);
                            }

                            _xdfWriter.WriteStreamHeader(inStreamInfo, i + 1);
                        }
                    }
                }
            }

            // Each stream's pull gets one sized to its own chunk, and stamps are cropped to the
            // count pulled.
            var timeStamps = new double[_samplesPerTick];

            // Copies a channel-major chunk into the stream's file buffer and writes a full chunk
            // each time the buffer fills. While paused or when saving is disabled, samples are
            // dropped. Example: with a chunk length of 125 and pulls of 10 samples, the 13th pull
            // fills the buffer at its 5th sample. That chunk is written, and the remaining 5
            // samples start the next one.
            void SaveSamples(List<double[]> samplesDouble, int iStream)
            {
                // if save to file is disabled such just don't do anything.
                if (!settings.Save || Paused)
                {
                    return;
                }

                // how many samples are available
                var nSamps = samplesDouble[0].Length;
                // how many channels
                var nChans = samplesDouble.Count;
                // crop time buffer
                var tsAfterCrop = timeStamps.Crop(nSamps);

                // initialize buffer if not exists
                var chunkLength = _fileBufferLength[iStream];
                // The buffer is allocated with the channel count of the first chunk saved for this
                // stream.
                if (_stampsToSaveFile[iStream] == null)
                {
                    _stampsToSaveFile[iStream] = new double[chunkLength];
                    _samplesToSaveFile[iStream] = new List<double[]>();
                    for (var i = 0; i < nChans; i++)
                    {
                        _samplesToSaveFile[iStream].Add(new double[chunkLength]);
                    }
                }
                // write and flush on demand
                for (var i = 0; i < nSamps; i++)
                {
                    var iB = _fileBufferIndex[iStream];
                    for (var j = 0; j < nChans; j++)
                    {
                        _samplesToSaveFile[iStream][j][iB] = samplesDouble[j][i];
                    }

                    _stampsToSaveFile[iStream][iB] = tsAfterCrop[i];

                    _fileBufferIndex[iStream]++;
                    if (_fileBufferIndex[iStream] >= chunkLength)
                    {
                        // The stream id iStream + 1 matches the id used for this stream's header.
                        _xdfWriter.WriteDoubleChunk(iStream + 1, _samplesToSaveFile[iStream], _stampsToSaveFile[iStream]);
                        _fileBufferIndex[iStream] = 0;
                    }
                }
            }

            List<double[]> plotData = null;
            // Per-stream lists are created once, on the first call that reaches this point.
            if (_samplesToSaveFile == null)
            {
                _samplesToSaveFile = new List<List<double[]>>();
                _stampsToSaveFile = new List<double[]>();
                for (var i = 0; i < _streamInlets.Length; i++)
                {
                    _samplesToSaveFile.Add(new List<double[]>());
                    _stampsToSaveFile.Add(null);
                }
            }

            // get samples from receivers
            for (var i = 0; i < _streamInlets.Length; i++)
            {
                var streamInlet = _streamInlets[i];
                if (streamInlet != null)
                {
                    // The first resolved inlet in the loop consumes the latch, and the pause time
                    // is taken from the LSL local clock.
                    if (_latchPause)
                    {
                        _latchPause = false;
                        _pauseTime = liblsl.local_clock();
                    }

                    var info = _streamInfos[i];
                    var streamRate = (int)info.nominal_srate();
                    // A stream faster than the plotted one pulls a chunk sized to its own rate, so
                    // it does not fall behind. Other streams use the plotted stream's size.
                    var samplesPerTick = streamRate > _majorSamplingRate
                        ? TimingHelpers.CalcSamplesPerChunk(streamRate, DesiredUpdatePeriod, out double _)
                        : _samplesPerTick;
                    // Reallocated for each stream. SaveSamples captures this variable, so it crops
                    // the stamps of the stream just pulled.
                    timeStamps = new double[samplesPerTick];
                    switch (info.channel_format())
                    {
                        case channel_format_t.cf_float32:// EEG
                            var eegSamples = new float[samplesPerTick, info.channel_count()];
                            int nS;
                            try
                            {
                                // Waits up to 0.04 s. Any failure is rethrown as a read timeout
                                // that names the stream.
                                nS = streamInlet.pull_chunk(eegSamples, timeStamps, DesiredUpdatePeriod / 1000d);
                            }
                            catch (Exception)
                            {
                                throw new Exception("Data read timeout: " + settings.StreamNames[i]);
                            }

                            // Nothing arrived for this stream on this tick, so it moves on to the
                            // next stream.
                            if (nS <= 0)
                            {
                                continue;
                            }

                            var eegSamplesList = _convertChunkData2SamplesList(eegSamples, nS).ToDouble();
                            // if this is the stream for plot and we are not Paused then set it as return value
                            if (info.name() == settings.StreamToPlot)
                            {
                                if (!Paused)
                                {
                                    plotData = eegSamplesList;
                                }
                            }
                            // save data to file
                            SaveSamples(eegSamplesList, i);
                            break;
                        case channel_format_t.cf_double64: // EEG
                            var eegSamplesDouble = new double[samplesPerTick, info.channel_count()];
                            try
                            {
                                nS = streamInlet.pull_chunk(eegSamplesDouble, timeStamps, DesiredUpdatePeriod / 1000d);
                            }
                            catch (Exception)
                            {
                                throw new Exception("Data read timeout: " + settings.StreamNames[i]);
                            }

                            if (nS <= 0)
                            {
                                continue;
                            }

                            var eegSamplesDoubleList = _convertChunkData2SamplesList(eegSamplesDouble, nS);
                            // if this is the stream for plot and we are not Paused then set it as return value
                            if (info.name() == settings.StreamToPlot)
                            {
                                if (!Paused)
                                {
                                    plotData = eegSamplesDoubleList;
                                }
                            }
                            // save data to file
                            SaveSamples(eegSamplesDoubleList, i);
                            break;
                        case channel_format_t.cf_string: // Saving only
                            var arr = new string[samplesPerTick, info.channel_count()];
                            // Pulls without waiting. String chunks skip the file buffer and the
                            // pause check and go straight to the writer.
                            nS = streamInlet.pull_chunk(arr, timeStamps, 0);
                            if (nS <= 0 || !settings.Save)
                            {
                                continue;
                            }

                            var strData = _convertChunkData2SamplesList(arr, nS);
                            var tsAfterCrop = timeStamps.Crop(nS);
                            _xdfWriter.WriteStringChunk(i + 1, strData, tsAfterCrop);
                            break;
                    }
                }
            }

            // Returns null when the plotted stream produced nothing or the block is paused.
            if (plotData.IsNullOrEmpty())
            {
                return null;
            }

            // The first plot chunk after loop start sends the timing metadata exactly once.
            if (_sampleIndex < 0)
            {
                TriggerMetaData();
                _sampleIndex = 0;
            }
            _sampleIndex++;
            return plotData.To2DArray();
        }

        #endregion

        /// <summary>
        /// Turns a [sample, channel] chunk into one array per channel holding the first nSamples
        /// rows. For example, a 10×4 chunk with nSamples 6 gives 4 arrays of 6.
        /// </summary>
        private static List<T[]> _convertChunkData2SamplesList<T>(T[,] chunk, int nSamples)
        {
            var nCha = chunk.GetLength(1);
            var samples = new List<T[]>(nCha);
            for (var i = 0; i < nCha; i++)
            {
                var oneSample = new T[nSamples];
                for (var j = 0; j < nSamples; j++)
                {
                    oneSample[j] = chunk[j, i];
                }
                samples.Add(oneSample);
            }
            return samples;
        }

        #region Cleanup Functions

        /// <summary>
        /// Closes and releases every inlet and sets it to null, so the next idle call resolves
        /// again. The XDF writer is also released and set to null, so the next save creates a new
        /// one.
        /// </summary>
        protected override void TaskCancelled()
        {

            for (var i = 0; i < (_streamInlets?.Length ?? 0); i++)
            {
                if (_streamInlets[i] == null)
                {
                    continue;
                }

                _streamInlets[i].close_stream();
                _streamInlets[i].Dispose();
                _streamInlets[i] = null;
            }

            _xdfWriter?.Dispose();
            _xdfWriter = null;
        }
        #endregion

        /// <summary>
        /// Forces the .xdf extension and publishes the resulting path as metadata.
        /// </summary>
        public override void PlayTimePropertyChanged(string propertyName, object value)
        {
            base.PlayTimePropertyChanged(propertyName, value);
            if (!propertyName.Equals(SavePathPropertyName))
            {
                return;
            }

            // change only extension in xdf file
            SaveFullPath = Path.ChangeExtension(SaveFullPath,"xdf");
            // trigger meta data
            OnMetaDataReady(new MetaDataEventArgs
            {
                ProcMetaData = new BlockMetaData
                {
                    MetaData = new SavePathEventArgs()
                    {
                        SaveFullPath = SaveFullPath
                    }
                }
            });
        }

        /// <summary>
        /// Marks that timing metadata must be sent again on the next plot chunk.
        /// </summary>
        protected override bool TaskLoopInitialWork()
        {
            _sampleIndex = -1;
            return base.TaskLoopInitialWork();
        }

        /// <summary>
        /// T0 is one sample period before now. At 250 Hz, that is 0.004 s earlier.
        /// </summary>
        public void TriggerMetaData()
        {
            var localClock = liblsl.local_clock();
            // as T0 is going to send the last sample we need to substract a little transport.
            OnMetaDataReady(new MetaDataEventArgs()
            {
                ProcMetaData = new BlockMetaData()
                {
                    DataRate = _majorSamplingRate,
                    MetaData = new LocalTimeMetaData
                    {
                        T0 = localClock - 1.0 / _majorSamplingRate
                    }
                }
            });
        }
    }
}
