/*
 * Records the first input to disk as CSV or XDF and passes every block through unchanged. When the
 * save-path play-time property changes, PlayTimePropertyChanged sets the extension for the chosen
 * format. It then writes a header: a line of channel labels for CSV, or an XDF stream header with
 * stream id 1. CSV blocks collect in a buffer until about 60 seconds of samples have built up, and
 * a background task then appends the whole buffer. XDF blocks are written right away, with
 * timestamps derived from a running sample index and the input rate that GenerateMetaData
 * captures. Each append first waits for the previous background write, so text reaches the file in
 * order.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using Zalbezo.CascadeProcessing.Settings.Sinks;
using System.IO;
using Zalbezo.Common.DataTypes.Attributes;
using Zalbezo.Common.DataTypes.Enums;
using Zalbezo.CoreUtils.Helpers;
using Zalbezo.CoreUtils.Lsl;
using Zalbezo.CoreUtils.Lsl.MetaData;
using Zalbezo.CoreUtils.XDF;
using System.Threading.Tasks;

namespace Zalbezo.CascadeProcessing.Engines.Sinks
{
    public class DataSaveBlockEngine : SaverBlockEngineBase
    {
        #region fields

        /// <summary>
        /// CSV blocks waiting to be written. When a full buffer is handed to the background task, a
        /// new list replaces it, so the task alone holds the old one.
        /// </summary>
        private List<double[,]> _txtDataBuffer;

        /// <summary>
        /// Buffer threshold in seconds. At an input rate of 250 Hz, the buffer is flushed once 250
        /// * 60 = 15000 samples have accumulated.
        /// </summary>
        private const int TxtBufSizeSeconds = 60;

        private double _inpRate;

        /// <summary>
        /// Set by the background task when a write throws. From then on, DoProcessing returns its
        /// input without saving anything.
        /// </summary>
        private bool _recordAborted;

        /// <summary>
        /// Number of samples (columns) currently held in _txtDataBuffer. It is reset to zero at
        /// each hand-off.
        /// </summary>
        private int _txtBufSize;

        private Task _recordingTask;

        #endregion

        #region fields

        private XDFWriter _xdfWriter;
        /// <summary>
        /// Running sample count for XDF timestamps. It advances even while no writer exists.
        /// </summary>
        private int _currSampleIndex;

        #endregion
        public DataSaveBlockEngine(DataSaveBlockSettings settings)
            : base(settings)
        {
            _txtDataBuffer = new List<double[,]>();
            SaveFileName = settings.FileName;
        }


        /// <summary>
        /// Buffers one CSV block and starts a background append once the threshold is reached.
        /// Blocks that arrive before a save path is set are dropped.
        /// </summary>
        private void _doASCIIFileSaveProcessing(double[,] data)
        {
            // not recording!
            if (SaveFullPath.IsNullOrEmpty())
            {
                return;
            }
            _txtDataBuffer.Add(data);
            _txtBufSize += data.GetLength(1);
            // The sample count is compared with rate times seconds, so a rate of 0 flushes on
            // every block.
            if (_txtBufSize < _inpRate*TxtBufSizeSeconds)
            {
                return;
            }
            // Waits for the previous append so that two tasks never write the same file at once.
            _checkPendingRecordingTask();
            // spawn thread and get new buffer
            var buf = _txtDataBuffer;
            _recordingTask = Task.Factory.StartNew(() =>
            {
                try
                {
                    using (var sw = File.AppendText(SaveFullPath))
                    {
                        _addCurrentBuffer2TextFile(sw, buf);
                    }
                }
                catch (Exception e)
                {
                    LogNewMessage(new LogMessageEventArgs { Message = "Recording Aborted. Exception:" + e.Message });
                    _recordAborted = true;
                }


            });
            _txtDataBuffer = new List<double[,]>();
            _txtBufSize = 0;

        }

        /// <summary>
        /// Writes to data file
        /// </summary>
        protected override double[,] DoProcessing(List<double[,]> inputdata)
        {
            var inpData = inputdata[0];
            // if recording was aborted then don't do anything
            if (_recordAborted)
            {
                return inpData;
            }
            // if is ASCII
            if (((DataSaveBlockSettings)Settings).FileFormat == FileFormat.CSV)
            {
                _doASCIIFileSaveProcessing(inpData);
                return inpData;
            }

            // Create xdf structure files
            var nSamples = inpData.GetLength(1);
            var timeStamps = new double[nSamples];
            for (var i = 0; i < nSamples; i++)
            {
                // Each timestamp is the sample index over the rate. At 250 Hz, sample 500 is
                // stamped 2.0 s.
                timeStamps[i] = _currSampleIndex / _inpRate;
                _currSampleIndex++;
            }
            // The writer exists only after the save path has been set for XDF. Until then chunks
            // are skipped, though the index still advances.
            _xdfWriter?.WriteDoubleChunk(1, inpData, timeStamps);
            return inpData;
        }

        /// <summary>
        /// Writes one line per sample, with each channel as a signed value to four decimals in
        /// invariant culture followed by a comma. For example, 1.5 becomes "+1.5000,". The row
        /// count is taken from the first block, so the buffer must not be empty.
        /// </summary>
        private static void _addCurrentBuffer2TextFile(TextWriter w, IReadOnlyList<double[,]> buffer)
        {
            var nRows = buffer[0].GetLength(0);
            foreach (var data in buffer)
            {
                for (var i = 0; i < data.GetLength(1); i++)
                {
                    for (var j = 0; j < nRows; j++)
                    {
                        w.Write(string.Format(CultureInfo.InvariantCulture, @"{0:+0.0000;-0.0000}" + ",", data[j, i]));
                    }
                    w.Write("\n");
                }
            }
        }

        #region XDF structure functions
        /// <summary>
        /// Builds one XDF channel entry per input row label. Returns null when no labels are
        /// available.
        /// </summary>
        private EEGChannel[] _generateXdfEegChannels()
        {
            var labels = ((DataSaveBlockSettings)Settings).GetInputLabels(0);
            if (labels?.RowLabels == null)
            {
                return null;
            }
            var nChans = labels.RowLabels.Length;
            var channels = new EEGChannel[nChans];
            for (var i = 0; i < nChans; i++)
            {
                channels[i] = new EEGChannel { Label = labels.RowLabels[i] };
            }
            return channels;
        }
        #endregion

        /// <summary>
        /// Appends the CSV header line of row labels, each followed by a comma. Nothing is written
        /// when no labels exist.
        /// </summary>
        private void _addChannelLabels()
        {
            var labels = ((DataSaveBlockSettings) Settings).GetInputLabels(0);
            if (labels?.RowLabels == null)
            {
                return;
            }
            _checkPendingRecordingTask();
            using (var sw = File.AppendText(SaveFullPath))
            {
                foreach (var label in labels.RowLabels)
                {
                    sw.Write(label + ",");
                }
                sw.Write("\n");
            }
        }

        /// <summary>
        /// Captures the input data rate, which drives both the CSV flush threshold and the XDF
        /// timestamps.
        /// </summary>
        protected override MetaDataEventArgs GenerateMetaData()
        {
            _inpRate = InputMetaData[0].ProcMetaData.DataRate;
            return base.GenerateMetaData();
        }

        /// <summary>
        /// Returns at once when there is no task or it has finished. Otherwise it waits up to 5000
        /// ms, then throws.
        /// </summary>
        private void _checkPendingRecordingTask()
        {
            // nothing to wait for
            if (_recordingTask == null)
            {
                return;
            }
            // already finished
            if (_recordingTask.IsCompleted)
            {
                return;
            }
            if (!_recordingTask.Wait(5000))
            {
                throw new Exception("Recording task still not finished in 5 secs.");
            }
        }

        /// <summary>
        /// On cancellation, appends whatever CSV data is still buffered below the flush threshold,
        /// so those samples are not lost.
        /// </summary>
        protected override void TaskCancelled()
        {
            // if still not initialized
            if (SaveFullPath.IsNullOrEmpty())
            {
                return;// return without doing anything
            }
            // if there is still data in the buffer but not enough data to save
            if (_txtBufSize <= 0)
            {
                return;
            }
            _checkPendingRecordingTask();
            using (var sw = File.AppendText(SaveFullPath))
            {
                _addCurrentBuffer2TextFile(sw, _txtDataBuffer);
            }

        }

        /// <summary>
        /// The base class has already built SaveFullPath ending in .txt. Here only the extension is
        /// swapped for the format's description.
        /// </summary>
        public override void PlayTimePropertyChanged(string propertyName, object value)
        {
            base.PlayTimePropertyChanged(propertyName, value);
            var settings = (DataSaveBlockSettings) Settings;
            if (!propertyName.Equals(SavePathPropertyName))
            {
                return;
            }
            // change only extension
            SaveFullPath = Path.ChangeExtension(SaveFullPath, settings.FileFormat.GetDescription());
            // if it is a text file then we will add channel labels to it.
            // otherwise we add a header to xdf file.
            if (settings.FileFormat == FileFormat.CSV)
            {
                _addChannelLabels();
            }
            else
            {
                _xdfWriter = new XDFWriter(SaveFullPath);
                var metaData = new LSLEEGMetaData
                {
                    Channels = _generateXdfEegChannels()
                };
                var streamInfo = new LSLStreamInfo
                {
                    ChannelCount = metaData.Channels.Length,
                    Type = "EEG",
                    NominalSamplingRate = _inpRate,
                    Description = metaData,
                    Name = Settings.Tag + " Data",
                    ChannelFormat = "double64",
                    SourceId = "NoSourceId"
                };
                // Stream id 1 matches the id used by WriteDoubleChunk in DoProcessing.
                _xdfWriter.WriteStreamHeader(streamInfo,1);
            }
        }

    }
}
