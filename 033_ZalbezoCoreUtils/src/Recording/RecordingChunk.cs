/*
 * Builds, reshapes and saves multi-channel sample data, where each channel carries its own name,
 * sampling rate and sample array. Static factories read ASCII text, XDF streams, EDF files or
 * binary readers, or make synthetic test signals. Instance methods slice, copy, append, pad,
 * decimate and resample the channels, then write them to EDF or CSV. Many members take length,
 * duration or rate from Channels[0], so the chunk needs at least one channel, and index-based
 * methods assume every channel is as long as the first. Decimate and ResampleToSamplingRate swap
 * in a new channel list, while AddData, AddLeadingZeroData and ToEDFFile change the existing
 * channels.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Globalization;
using System.IO;
using System.Linq;
using Zalbezo.CoreUtils.Helpers;
using Zalbezo.CoreUtils.Interfaces;
using Zalbezo.CoreUtils.Lsl;
using Zalbezo.CoreUtils.Recording.EDFLib;
using Zalbezo.CoreUtils.Recording.EDFLib.Annotation;
using Zalbezo.CoreUtils.Recording.LegacyEDF;
using Zalbezo.CoreUtils.XDF;
using Zalbezo.Common.DataTypes;
using Zalbezo.Common.DataTypes.Enums;

namespace Zalbezo.CoreUtils.Recording
{
    /// <summary>
    /// Wrapper class for System.Array which also contains meta information about time interval 
    /// and number of channels etc.
    /// 
    /// This is a multi channel signal data. 
    /// Elements must be numeric and measurement time interval is always in SECONDS
    /// </summary>
    public class RecordingChunk
    {
        /// <summary>
        /// Inclusive start and end sample indexes, used by ToCSVFile to choose which rows to write.
        /// </summary>
        public class SampleRange
        {
            public int StartSampleIndex { get; set; }
            public int EndSampleIndex { get; set; }
        }
        /// <summary>
        /// Every member reads this list, and most of them index Channels[0], so a null or empty
        /// list makes them throw.
        /// </summary>
        public DataChannelList Channels { get; set; }

        /// <summary>
        /// Removes channels whose name exactly matches an entry in the list. A null or empty list
        /// does nothing, names that are not present are ignored, and every channel that shares a
        /// matched name is removed.
        /// </summary>
        public void RemoveChannels(List<string> channelNames)
        {
            if (channelNames == null || channelNames.Count == 0)
            {
                return;
            }

            Channels.RemoveAll(channel => channelNames.Contains(channel.Name));
        }

        /// <summary>
        /// Check if all channels in this chunk have the same sampling rate.
        /// </summary>
        public bool IsCommonRate => Channels.IsCommonRate;
        /// <summary>
        /// Read only from the first channel, so with uneven lengths it gives that channel's length
        /// and not the longest one.
        /// </summary>
        public double Duration => Channels[0].TimeLength;

        /// <summary>
        /// Rounds the common rate, so 255.6 gives 256. When the rates differ, the getter's -1
        /// passes through unchanged.
        /// </summary>
        public int CommonSamplingRateInt => (int) Math.Round(CommonSamplingRate);

        public double CommonSamplingRate
        {
            get
            {
                // -1 marks mixed rates. Callers that divide by this value, such as Decimate, rely
                // on the chunk being common rate.
                return IsCommonRate ? Channels[0].SamplingRate : -1;
            }

            set
            {
                // Only a chunk that already has one shared rate can be given a new one, so
                // afterwards all channels still agree. No samples are added or removed.
                if (!IsCommonRate)
                {
                    throw new Exception("Can not set the common sampling rate of a recording chunk which is not already CommonRate");
                }

                foreach (var dataChannel in Channels)
                {
                    dataChannel.SamplingRate = value;
                }
            }
        }

        /// <summary>
        /// If the file just contains one channel, this converts it to a RecordingChunk.
        /// If the first line does not contain any numbers, it's assumed it's the header row.
        /// </summary>
        /// <param name="filename">file name and path</param>
        /// <param name="sRate">sampling rate</param>
        /// <returns>recording chunk with all the channnels</returns>
        public static RecordingChunk FromASCIIFile(string filename, int sRate)
        {
            // Consecutive separators produce empty fields. An empty first field on the first line
            // makes the method return null, and empty fields elsewhere parse to 0.
            char[] separators = new char[] {' ', ';', ':', '\t', ','};

            using (var sr = new StreamReader(filename))
            {
                string line = null;
                // ReadLine returns null only at the end of the stream, so this loop reads just the
                // first line, or nothing if the file is empty.
                while (!sr.EndOfStream && line == null)
                {
                    line = sr.ReadLine();
                }

                // An empty file, or an empty first line, yields null instead of a chunk.
                if (line.IsNullOrEmpty())
                {
                    return null;
                }

                // this will split the line into separate strings where each has a value in it (numbers or not)
                var lineValues = line.Split(separators);

                // A first line that starts with a separator has an empty first field and is
                // rejected.
                if (lineValues[0].IsNullOrEmpty())
                {
                    return null;
                }

                // Only the first field decides whether the line is a header. "Fz,Cz" counts as a
                // header and "1.5,2" as data. The invariant culture means a point is the decimal
                // mark.
                var hasHeaderRow = !double.TryParse(lineValues[0], NumberStyles.Float | NumberStyles.AllowThousands, CultureInfo.InvariantCulture, out _);
                // The first line fixes the column count. Each later non-empty line must have at
                // least that many fields, and any extra fields are ignored.
                var numberChannels = lineValues.Length;
                var dataChannels = new DataChannelList();
                var data = new List<List<double>>();
                for (var i = 0; i < numberChannels; i++)
                {
                    data.Add(new List<double>());
                }

                if (hasHeaderRow)
                {
                    // Header fields become channel names exactly as written, and every channel
                    // gets the same given rate.
                    dataChannels.AddRange(lineValues.Select(t => new DataChannel { Name = t, SamplingRate = sRate }));
                }
                else
                {
                    for (var i = 0; i < numberChannels; i++)
                    {
                        // Without a header, channels are named CH0, CH1 and so on, and the first
                        // line is stored as the first sample of each channel.
                        dataChannels.Add(new DataChannel { Name = "CH" + i, SamplingRate = sRate });

                        // A field that cannot be parsed leaves TryParse's output at 0, so it is
                        // stored as 0 and does not raise an error.
                        double.TryParse(lineValues[i], NumberStyles.Float | NumberStyles.AllowThousands, CultureInfo.InvariantCulture, out var tempDouble);
                        data[i].Add(tempDouble);
                    }
                }
                
                while (!sr.EndOfStream)
                {
                    line = sr.ReadLine();

                    // Blank lines are skipped, so they add no sample to any channel.
                    if (line.IsNullOrEmpty())
                    {
                        continue;
                    }

                    lineValues = line.Split(separators);
                    for (var i = 0; i < numberChannels; i++)
                    {
                        double.TryParse(lineValues[i], NumberStyles.Float | NumberStyles.AllowThousands, CultureInfo.InvariantCulture, out var tempDouble);
                        data[i].Add(tempDouble);
                    }
                }

                for (var i = 0; i < numberChannels; i++)
                {
                    // Samples are gathered in lists while reading and turned into arrays once
                    // every line is read.
                    dataChannels[i].Data = data[i].ToArray();
                }

                return  new RecordingChunk { Channels = dataChannels};
            }
        }
        
        /// <summary>
        /// Assumes this XDF chunk contains mostly one stream, and we only need one stream.
        /// This will ignore all other streams, and initialize a new chunk with the first stream found.
        /// </summary>
        /// <param name="filename"></param>
        /// <param name="streamTypeName">type name of the stream such as eeg or hid</param>
        /// <returns></returns>
        /// <exception cref="Exception"></exception>
        public static RecordingChunk GetFirstStreamFromXDFFile(string filename, string streamTypeName)
        {
            // Loads the whole XDF file before choosing a stream, so even the streams that are
            // ignored get read.
            var xdfFile = new XDFFile<LSLStreamInfo>();
            xdfFile.Load(filename);

            List<LSLStream<double, LSLStreamInfo>> eegStreams;
            try
            {
                // An ArgumentNullException from GetStreams is turned into a general Exception
                // whose message names the requested stream type.
                eegStreams = xdfFile.GetStreams(streamTypeName);
            }
            catch (ArgumentNullException)
            {
                throw new Exception($"XDF file does not contain any {streamTypeName} stream.");
            }

            // Only the first matching stream is used, and every later stream of that type is
            // dropped.
            LSLStream<double, LSLStreamInfo> eegStream0 = eegStreams[0];
            if (eegStream0?.Samples == null)
            {
                throw new IOException("XDF file does not contain any stream samples.");
            }
            
            // The nominal rate is kept as a double, unlike FromXDFFile, which truncates it to an
            // int.
            var samplingRate = eegStream0.StreamInfo.NominalSamplingRate;
            var numChannels = eegStream0.StreamInfo.ChannelCount;
            var dataChannels = new DataChannelList(numChannels);

            // Samples are indexed [channel][sample]. Channel 0's sample count sets the length for
            // every channel.
            var dataLength = eegStream0.Samples[0].Count;
            for (var i = 0; i < numChannels; i++)
            {
                var data = new double[dataLength];
                for (var j = 0; j < dataLength; j++)
                {
                    data[j] = eegStream0.Samples[i][j];
                }

                // Channel labels come from the stream description when it lists channels.
                // Otherwise channels are named CH plus their index.
                var channelName = eegStream0.StreamInfo.Description?.Channels == null
                    ? "CH" + i
                    : eegStream0.StreamInfo.Description.Channels[i].Label;

                var channel = new DataChannel
                    {Name = channelName, Data = data, SamplingRate = samplingRate};
                dataChannels.Add(channel);
            }

            return new RecordingChunk { Channels = dataChannels };
        }

        /// <summary>
        /// Zalbezo.CoreUtils.XDF.XDFFile. (Loading .xdf file).
        /// </summary>
        public static RecordingChunk GetRecordingChunkFromStream<T>(LSLStream<double, T> dStream, LSLStream<float, T> fStream, List<string> channels) where T : LSLStreamInfoBase
        {
            // When both streams are given, the float stream supplies rate, channel count, length
            // and values.
            var useFStream = fStream != null;
            
            // Whichever stream is given must carry samples. If both are given, each is checked
            // even though only the float stream is read.
            if (dStream != null && dStream.Samples == null)
            {
                throw new Exception("Stream does not contain any stream samples.");
            }
            if (useFStream && fStream.Samples == null)
            {
                throw new Exception("Stream does not contain any stream samples.");
            }

            // Rate, channel count and length all come from the same stream that supplies the
            // values, so the channel arrays agree with each other.
            var samplingRate = useFStream ? fStream.StreamInfo.NominalSamplingRate : dStream.StreamInfo.NominalSamplingRate;
            var numChannels = useFStream ? fStream.StreamInfo.ChannelCount : dStream.StreamInfo.ChannelCount;
            var dataChannels = new DataChannelList(numChannels);

            var dataLength = useFStream ? fStream.Samples[0].Count : dStream.Samples[0].Count ;
            for (var i = 0 ; i < numChannels; i++)
            {
                var data = new double[dataLength];
                for (var j = 0; j < dataLength; j++)
                {
                    // Float samples are widened to double when they are copied.
                    data[j] = useFStream ? fStream.Samples[i][j] : dStream.Samples[i][j];
                }

                // Names are taken by position, so a given list needs at least as many entries as
                // the stream has channels.
                var channelName = channels == null
                    ? "CH" + i
                    : channels[i];

                var channel = new DataChannel { Name = channelName, Data = data, SamplingRate = samplingRate };
                dataChannels.Add(channel);
            }
            return new RecordingChunk{ Channels = dataChannels };
        }

        /// <summary>
        /// Zalbezo.CoreUtils.XDF.XDFFile. (Loading .xdf file).
        /// </summary>
        public static RecordingChunk FromXDFFile(string filename, out RecordingChunkXDFMetaData<LSLStreamInfo> recordingChunkXDFMetaData)
        {
            // Unlike GetFirstStreamFromXDFFile, this places the channels of every EEG stream side
            // by side in one chunk.
            var xdfFile = new XDFFile<LSLStreamInfo>();
            xdfFile.Load(filename);

            List<LSLStream<double, LSLStreamInfo>> eegStreams;
            try
            {
                eegStreams = xdfFile.GetStreams("eeg");
            }
            catch (ArgumentNullException)
            {
                throw new IOException("XDF file does not contain any EEG stream.");
            }

            LSLStream<string, LSLStreamInfo> eventStream;
            try
            {
                // The events stream is optional. Any failure to read it leaves it null and does
                // not stop the load.
                eventStream = xdfFile.GetEventsStream();
            }
            catch (Exception)
            {
                eventStream = null;
            }

            // If any single EEG stream has no samples, the whole file is rejected.
            if (eegStreams.Any(s => s.Samples == null))
            {
                throw new IOException("XDF file does not contain any EEG Stream sample.");
            }

            // The first stream's nominal rate is truncated and applied to the channels of every
            // stream. A rate of 499.9 becomes 499.
            var samplingRate = (int) eegStreams[0].StreamInfo.NominalSamplingRate;
            // The capacity is the total channel count over all EEG streams.
            var dataChannels = new DataChannelList(eegStreams.Sum(s=>s.StreamInfo.ChannelCount));

            foreach (var eegStream in eegStreams)
            {
                // Each stream uses its own sample count, so the chunk's channels can differ in
                // length between streams.
                var dataLength = eegStream.Samples[0].Count;
                for (var i = 0; i < eegStream.StreamInfo.ChannelCount; i++)
                {
                    var data = new double[dataLength];
                    for (var j = 0; j < dataLength; j++)
                    {
                        data[j] = eegStream.Samples[i][j];
                    }

                    // Fallback names restart at CH0 for each stream, so two streams without
                    // descriptions produce repeated names.
                    var channelName = eegStream.StreamInfo.Description?.Channels == null
                        ? "CH" + i
                        : eegStream.StreamInfo.Description.Channels[i].Label;

                    var channel = new DataChannel
                        {Name = channelName, Data = data, SamplingRate = samplingRate};
                    dataChannels.Add(channel);
                }
            }

            var outRecordingChunk = new RecordingChunk { Channels = dataChannels };
            var eegStreamInfo = eegStreams[0].StreamInfo as LSLStreamInfo;
            // A null StreamInfo on the first stream ends the load with an IOException, after the
            // channels have already been built.
            if (eegStreamInfo == null)
            {
                throw new IOException("StreamInfo is not of type LSLStreamInfo");
            }

            // Stream info and timestamps come from the first EEG stream only. The events stream,
            // or null, is handed back to the caller.
            recordingChunkXDFMetaData = new RecordingChunkXDFMetaData<LSLStreamInfo>
            {
                EEGStreamInfo =  eegStreamInfo,
                EEGTimeStamps = eegStreams[0].TimeStamps,
                EventsStream = eventStream
            };

            // StartingTime is set only when the first stream has timestamps. Otherwise it keeps
            // its default value.
            if (!CollectionHelper.IsNullOrEmpty(eegStreams[0].TimeStamps))
            {
                recordingChunkXDFMetaData.StartingTime = eegStreams[0].TimeStamps[0];
            }

            return outRecordingChunk;
        }

        /// <summary>
        /// Reads multi EDF files with same header info and combines them all in a recording chunk. 
        /// </summary>
        /// <param name="fileNames"></param>
        /// <param name="edfInfo"></param>
        /// <returns></returns>
        public static RecordingChunk FromEDFFile(List<string> fileNames, out EDFInfo edfInfo)
        {
            // Each file is read on its own. Per-file annotations are discarded, and only the first
            // file's header info is returned.
            var numberFiles = fileNames.Count;
            var chunks = new List<RecordingChunk>(fileNames.Count);
            edfInfo = null;

            for (var i = 0; i < numberFiles; i++)
            {
                var chunk = FromEDFFile(fileNames[i], out var newEdfInfo, out var _);
                if (edfInfo == null)
                {
                    edfInfo = newEdfInfo;
                }
                
                chunks.Add(chunk);
            }

            // Combine puts channels side by side, not one after another, so two 19-channel files
            // give 38 channels. An empty list throws in Combine, because Max has no elements to
            // compare.
            return Combine(chunks);
        }

        /// <summary>
        /// Reads a sinlge EDF file and stores all info in a recording chunk.
        /// Assumes file is true EDF without any discontinuities.
        /// </summary>
        /// <param name="filename"></param>
        /// <param name="edfInfo"></param>
        /// <param name="annotations"></param>
        /// <returns></returns>
        public static RecordingChunk FromEDFFile(string filename, out EDFInfo edfInfo,
            out EDFTALList annotations)
        {
            // The helper parses the file. Its result supplies the channels, the record duration,
            // the annotations and the header fields that are copied below.
            var edfData = EDFHelper.RetrieveEDFFileInfo(filename, "EDF");

            annotations = edfData.EDFAnnotations;

            var numberChannels = edfData.Channels.Count;
            var edfChannels = new DataChannelList();

            for (var i = 0; i < numberChannels; i++)
            {
                // Any channel whose name contains "Annotations" holds annotation data rather than
                // a signal, so it is left out.
                if (edfData.Channels[i].Name.Contains("Annotations"))
                {
                    continue;
                }

                // The rate is the channel's Samples value divided by the record Duration,
                // truncated to an int. For example, 500 over 2 gives 250, and 255 over 2 gives
                // 127.
                var channel = new DataChannel
                {
                    Name = edfData.Channels[i].Name,
                    Data = edfData.Channels[i].Data,
                    SamplingRate = (int) (edfData.Channels[i].Samples / edfData.Duration),
                };

                edfChannels.Add(channel);
            }

            var record = new RecordingChunk {Channels = edfChannels};
            // Only the patient, record, start date and start time fields are handed back. The
            // caller can pass them to ToEDFFile as its info argument.
            edfInfo = new EDFInfo
            {
                PatientInfo = edfData.PatientInfo,
                RecordInfo = edfData.RecordInfo,
                StartDate = edfData.StartDate,
                StartTime = edfData.StartTime
            };
            return record;
        }

        /// <summary>
        /// Reads a Nordenix binary file.
        /// </summary>
        public static RecordingChunk FromBinaryFile(string fileName, int samplingRate)
        {
            // FileMode.Open requires an existing file, and disposing the reader also closes the
            // file stream.
            using (var stream = new BinaryReader(File.Open(fileName, FileMode.Open)))
            {
                return FromBinaryReader(stream, samplingRate);
            }
        }

        public static RecordingChunk FromBinaryReader(BinaryReader reader, int samplingRate)
        {
            // Each row loaded from the reader becomes one channel. Channels are named Channel0,
            // Channel1 and so on, and all share the given rate.
            var data = ArrayHelpers.LoadAsListOfRows(reader);

            var nChannels = data.Count;

            var channels = new DataChannelList(nChannels);
            for (var i = 0; i < nChannels; i++)
            {
                channels.Add(new DataChannel
                {
                    SamplingRate = samplingRate,
                    Name = "Channel" + i,
                    Data = data[i].ToDouble()
                });
            }

            var recording = new RecordingChunk { Channels = channels };
            return recording;
        }

        /// <summary>
        /// Renames channels by position, so the list must have at least Channels.Count names. Any
        /// extra names are ignored.
        /// </summary>
        public void UpdateChannelNames(List<string> channelNames)
        {
            for (var i = 0; i < Channels.Count; i++)
            {
                Channels[i].Name = channelNames[i];
            }
        }

        public List<string> GetChannelNames()
        {
            // Names come back in the same order as Channels, so they line up with the index-based
            // methods.
            var names = new List<string>(Channels.Count);
            foreach (var dataChannel in Channels)
            {
                names.Add(dataChannel.Name);
            }

            return names;
        }

        /// <summary>
        /// Now just appends the matrix of data to the right of the previous data matrix.
        /// </summary>
        /// <param name="newData"></param>
        public void AddData(List<double[]> newData)
        {
            // newData[i] is appended to the i-th channel, so newData needs one array per channel
            // in channel order. For example, 3 existing samples plus 2 new ones give 5.
            var i = 0;
            foreach (var dataChannel in Channels)
            {
                var allData = dataChannel.Data.Length + newData[i].Length;
                var temp = new double[allData];

                for (var j = 0; j < dataChannel.Data.Length; j++)
                {
                    temp[j] = dataChannel.Data[j];
                }

                for (var j = dataChannel.Data.Length; j < allData; j++)
                {
                    temp[j] = newData[i][j - dataChannel.Data.Length];
                }

                // A new array replaces the old one. Arrays obtained earlier from GetData still
                // point to the old data.
                dataChannel.Data = temp;
                i++;
            } 
        }

        /// <summary>
        /// Joins chunks in time, which differs from Combine. Each later chunk must have the same
        /// channel count as the first.
        /// </summary>
        public static RecordingChunk Merge(params RecordingChunk[] arr)
        {
            if (arr == null)
            {
                return null;
            }

            // The first chunk is deep-copied so that appending does not change it. Later chunks'
            // arrays are read without copying, and AddData copies them into new arrays.
            var merged = arr[0].DeepCopy();

            for (var i = 1; i < arr.Length; i++)
            {
                var data = arr[i].GetData();
                merged.AddData(data);
            }

            return merged;
        }

        /// <summary>
        /// This merges all the chunks into one chunk.  If the data in the chunks does not have the same length, we add zeros to
        /// the data until it is the same sample count. 
        /// </summary>
        public static RecordingChunk Combine(List<RecordingChunk> arr)
        {
            // The longest Duration becomes the target. Duration reads only each chunk's first
            // channel, but every channel is then padded on its own.
            var maxDurationSec = arr.Select(chunk => chunk.Duration).Max();

            var newDataChannels = new DataChannelList(arr.Select(chunk=>chunk.Channels.Count).Sum());

            foreach (var recordingChunk in arr)
            {
                foreach (var dataChannel in recordingChunk.Channels)
                {
                    var timeDiffSec = maxDurationSec - dataChannel.TimeLength;
                    // A channel already at the target length, or within 1E-9 s of it, is reused as
                    // the same object rather than copied.
                    if (timeDiffSec < 1E-9)
                    {
                        newDataChannels.Add(dataChannel);
                    }
                    else
                    {
                        // Pads with ceil(difference × rate) zeros. A 9.5 s channel at 256 Hz,
                        // padded to 10 s, gets 128 zeros. A 0.25 s gap at 10 Hz gets 3 zeros,
                        // because 2.5 rounds up.
                        var newDataSampleCount = (int)Math.Ceiling(timeDiffSec * dataChannel.SamplingRate);
                        var newData = ArrayHelpers.ZeroExtend(dataChannel.Data,newDataSampleCount);
                        newDataChannels.Add(new DataChannel
                        {
                            SamplingRate = dataChannel.SamplingRate, Name = dataChannel.Name, Data = newData
                        });
                    }
                }
            }

            return new RecordingChunk{Channels = newDataChannels};
        }

        /// <summary>
        /// Bounds are checked against the first channel's length only. indexMax must be below the
        /// sample count, and a negative indexMin is not rejected here.
        /// </summary>
        private void _checkIndexMinMax(int indexMin, int indexMax)
        {
            var totalSamples = Channels[0].Data.Length;
            if (indexMin >= totalSamples || indexMax >= totalSamples || indexMin > indexMax)
            {
                throw new ArgumentException("index Error: Total # of Samples= " +  totalSamples + ", index min= " + indexMin+ ", index max= " + indexMax);
            }
        }
        /// <summary>
        /// A negative indexMin becomes 0 and a negative indexMax becomes the last index, so the
        /// defaults cover everything. The channel indexes select and may reorder channels.
        /// </summary>
        public RecordingChunk GetSubChunk(int[] channels = null, int indexMin=-1, int indexMax=-1)
        {
            if (indexMin < 0)
            {
                indexMin = 0;
            }

            if (indexMax < 0)
            {
                indexMax = Channels[0].Data.Length - 1;
            }
            _checkIndexMinMax(indexMin, indexMax);
            
            if (channels == null)
            {
                channels = ArrayHelpers.RangeInt(0, Channels.Count);
            }

            var newChannels = new DataChannelList(channels.Length);
            newChannels.AddRange(channels.Select(channel => new DataChannel
            {
                Name = Channels[channel].Name, SamplingRate = Channels[channel].SamplingRate,
                Data = Channels[channel].Data.GetSubVector(indexMin, indexMax)
            }));

            return new RecordingChunk{ Channels = newChannels};
        }

        public List<double[]> GetSubData(int[] channels = null, int indexMin=-1, int indexMax=-1)
        {
            // The common rate is required because one set of sample indexes is applied to every
            // channel.
            if (!IsCommonRate)
                throw new InvalidConstraintException("recording must be common rate");
            // A negative max means the last sample of the first channel; it is set before the
            // index check, and a negative min with any valid max passes the check.
            if (indexMax < 0)
            {
                indexMax = Channels[0].Data.Length - 1;
            }
            _checkIndexMinMax(indexMin, indexMax);

            if (channels == null)
            {
                channels = ArrayHelpers.RangeInt(0, Channels.Count);
            }

            // A negative indexMin returns full deep copies of the chosen channels, and indexMax is
            // ignored.
            if (indexMin < 0)
            {
                return GetDeepCopyData(channels);
            }

            var len = channels.Length;
            var newData = new List<double[]>(len);
            for (var i = 0; i < len; i++)
            {
                newData.Add(Channels[channels[i]].Data.GetSubVector(indexMin, indexMax));
            }

            return newData;
        }

        /// <summary>
        /// Returns the channels' live arrays, not copies, so writing into them changes this chunk.
        /// Merge relies on this when it reads without copying.
        /// </summary>
        public List<double[]> GetData(int[] channels = null)
        {
            if (channels == null)
            {
                channels = ArrayHelpers.RangeInt(0, Channels.Count);
            }

            var len = channels.Length;
            var data = new List<double[]>(len);
            for (var i = 0; i < len; i++)
            {
                data.Add(Channels[channels[i]].Data);
            }
           
            return data;
        }

        /// <summary>
        /// Each array is copied, so callers can change the result without affecting this chunk.
        /// </summary>
        public List<double[]> GetDeepCopyData(int[] channels = null)
        {
            if (channels == null)
            {
                channels = ArrayHelpers.RangeInt(0, Channels.Count);
            }

            var len = channels.Length;
            var data = new List<double[]>(len);
            for (var i = 0; i < len; i++)
            {
                data.Add(Channels[channels[i]].Data.DeepCopy());
            }
           
            return data;
        }

        /// <summary>
        /// Keeps the elements from fromIndex to toIndex, both included. Indexes past the end just
        /// give fewer elements, so 8 to 20 on a 10-sample array keeps 2.
        /// </summary>
        public static List<double[]> Cut(List<double[]> data, int fromIndex, int toIndex)
        {
            var n = data.Count;
            var cutData = new List<double[]>(n);

            for (var i = 0; i < n; i++)
            {
                cutData.Add(data[i].Where((_, k) => k >= fromIndex && k <= toIndex).ToArray());
            }

            return cutData;
        }

        /// <summary>
        /// [3 2 1 3 4] [1 1 1 2 2] ... for a 5 sample history of 3 channels
        /// Sending the first 3 of these you have ...[1 2 3] [3 1 1] [2 1 1]
        /// So each index of the List {0 1 2] is line 1 line 2 and line 3 (columns in that order.
        /// </summary>
        /// <param name="offset"></param>
        /// <param name="length"></param>
        /// <returns></returns>
        public List<double[]> GetDataLSLFormat(int offset, int length)
        {
            // Transposes the data into one array per sample, each holding one value per channel.
            // offset plus length must not exceed any channel's length. With offset 100 and length
            // 3, the result holds samples 100, 101 and 102.
            var stepData = new List<double[]>(length);
            var channelCount = Channels.Count;
            var endIndex = offset + length;

            for (var i = offset; i < endIndex; i++)
            {
                var temp = new double[channelCount];
                for (var j = 0; j < channelCount; j++)
                {
                    temp[j] = Channels[j].Data[i];
                }

                stepData.Add(temp);
            }

            return stepData;
        }

        /// <summary>
        /// Returns data in a matrix (channels on x axis, samples on y axis).
        /// </summary>
        /// <returns></returns>
        public double[,] GetDataAsMatrix()
        {
            // A rectangular matrix needs equal rates. Its width is taken from the first channel's
            // sample count.
            if (!IsCommonRate)
            {
                throw new Exception("Can not get data as matrix because the RecordingChunk is not CommonRate.");
            }

            var numberChannels = Channels.Count;
            var numberSamples = Channels[0].Data.Length;
            // The layout is [channel, sample], so the first index selects the channel.
            var data = new double[numberChannels, numberSamples];
            for (var i = 0; i < numberChannels; i++)
            {
                for (var j = 0; j < numberSamples; j++)
                {
                    data[i, j] = Channels[i].Data[j];
                }
            }

            return data;
        }

        /// <summary>
        /// For high performance functions like scipy. (converting doubles to floats).
        /// </summary>
        /// <returns></returns>
        public List<float[]> GetDataSinglePrecision()
        {
            var nChannels = Channels.Count;
            var data = new List<float[]>(nChannels);
            for (var i = 0; i < nChannels; i++)
            {
                // Each channel is narrowed to single precision in a new float array, one array per
                // channel.
                data.Add(Channels[i].Data.ToFloat());
            }

            return data;
        }
        /// <summary>
        /// Leaves Channels null. IsValid reports such a chunk as invalid, and most other members
        /// throw on it.
        /// </summary>
        public RecordingChunk()
        {
        }

        /// <summary>
        /// Constructor using all data from the arrays provided.
        /// </summary>
        /// <param name="data"></param>
        /// <param name="channelNames"></param>
        /// <param name="samplingRate"></param>
        public RecordingChunk(IReadOnlyList<double[]> data, IReadOnlyList<string> channelNames, int samplingRate)
        {
            var nChannels = data.Count;

            // The number of names must equal the number of data arrays, or construction fails
            // before any channel is added.
            if (channelNames.Count != nChannels)
                throw new Exception("channel names does not match channel count.");
            
            Channels = new DataChannelList(nChannels);

            for (var i = 0; i < nChannels; i++)
            {
                Channels.Add(new DataChannel
                {
                    Name = channelNames[i],
                    Data = data[i],
                    SamplingRate = samplingRate
                });
            }
        }

        public RecordingChunk DeepCopy()
        {
            // Copying is delegated to DataChannelList.DeepCopy. This chunk and the copy share only
            // what that method shares.
            return new RecordingChunk
            {
                Channels = Channels.DeepCopy()
            };
        }
        /// <summary>
        /// Delegates to DataChannelList.DeepCopyWoData.
        /// </summary>
        public RecordingChunk DeepCopyWoData()
        {
            return new RecordingChunk
            {
                Channels = Channels.DeepCopyWoData()
            };
        }
        public void ToEDFFile(string filename, EDFInfo info = null, EDFTALList talList = null)
        {   
            var nChannels = Channels.Count;

            // The record length comes from talList when one is given, and is 4 s otherwise.
            var recordLengthSec = talList?.RecordLength ?? 4;
            // The record count is the first channel's TimeLength divided by the record length,
            // rounded down. A 30 s recording with 4 s records gives 7 records, leaving 2 s outside
            // RecordCount.
            var nRecords = (int) Math.Floor(Channels[0].TimeLength / recordLengthSec);

            // When no header info is passed, fixed placeholder text is written.
            if (info == null)
            {
                info = new EDFInfo
                {
                    PatientInfo = "Unidentified patient",
                    RecordInfo = "default",
                    StartDate = "01.01.10",
                    StartTime = "08.00.00",
                };
            }

            // HeaderBytes follows the EDF layout of a 256-byte fixed header plus 256 bytes per
            // signal. For example, 19 channels give 5120.
            var edfObj = new EDFFile
            {
                FileName = filename,
                Version = "0",

                PatientInfo = info.PatientInfo,
                RecordInfo = info.RecordInfo,

                StartDate = info.StartDate,
                StartTime = info.StartTime,

                HeaderBytes = 256 + nChannels * 256,

                Reserved = "",
                RecordCount = nRecords,
                Duration = recordLengthSec,
                NumberOfSignals = nChannels,
                Channels = new List<Common.DataTypes.Eeg.Channel>(nChannels)
            };

            for (var i = 0; i < nChannels; i++)
            {
                // Physical min and max are taken from the data, so each channel's full range maps
                // onto the 16-bit digital range.
                var maxPhysical = Channels[i].Data.Max();
                var minPhysical = Channels[i].Data.Min();
                // Cleanup runs only when the minimum is below -1E20. It then sets every value
                // beyond ±1E20 to 0 inside this chunk's own arrays, so saving changes the chunk. A
                // large maximum with a normal minimum does not trigger it.
                if (minPhysical < -1E20)
                {
                    var numberDataPoints = Channels[i].Data.Length;
                    for (var j = 0; j < numberDataPoints; j++)
                    {
                        if (Channels[i].Data[j] < -1E20 || Channels[i].Data[j] > 1E20)
                        {
                            Channels[i].Data[j] = 0;
                        }
                    }

                    maxPhysical = Channels[i].Data.Max();
                    minPhysical = Channels[i].Data.Min();
                }

                // The digital range spans the full signed 16-bit range.
                var channel = new Common.DataTypes.Eeg.Channel
                {
                    Name = Channels[i].Name,
                    Transducer = "electrode",
                    PhysicalDimension = "uV",
                    DigitalMinimum = -32768,
                    DigitalMaximum = 32767,
                    PhysicalMinimum = minPhysical,
                    PhysicalMaximum = maxPhysical,
                    Prefiltering = "unknown",
                    Samples = Channels[i].SamplingRateInt * recordLengthSec,
                    Reserved = "",
                    Data = Channels[i].Data
                };

                edfObj.Channels.Add(channel);
            }

            EDFHelper.SaveEDF(filename, edfObj, talList);
        }

        public void CheatSamplingRate(int rate)
        {
            // Replaces every channel's rate without touching its samples, so the same samples now
            // stand for a different length of time.
            foreach (var channel in Channels)
            {
                channel.SamplingRate = rate;
            }
        }

        public void Decimate(int factor)
        {
            var nChannels = Channels.Count;
            // The new rate is the common rate divided by the factor, so 512 Hz with a factor of 2
            // gives 256 Hz. Channel names are kept.
            var newRate = CommonSamplingRate / factor;
            var newChannels = new DataChannelList(nChannels);

            for (var i = 0; i < nChannels; i++)
            {
                var newData = Channels[i].Data.Decimate(factor);
                newChannels.Add(new DataChannel
                {
                    SamplingRate = newRate, Data = newData, Name = Channels[i].Name
                });
            }

            // Channels is replaced by a new list, and the old DataChannel objects are left
            // unchanged.
            Channels = newChannels;
        }

        public void ResampleToSamplingRate(IResampler reSampler, bool toMinRate = true, int? newRate = null)
        {
            var nChannels = Channels.Count;
            // An explicit newRate takes priority. Otherwise the target is the lowest or highest
            // integer rate, so channels at 256 and 512 Hz with toMinRate target 256.
            var fs =  newRate ?? (toMinRate ?  MinimumSamplingRate : MaximumSamplingRate);
            var newChannels = new DataChannelList(nChannels);

            for (var i = 0; i < nChannels; i++)
            {
                // A channel already at the target rate, within 1E-6, is reused as the same object.
                if (Math.Abs(Channels[i].SamplingRate - fs) < 1E-6)
                {
                    newChannels.Add(Channels[i]);
                }
                else
                {
                    // A channel with null data keeps null data but is still given the new rate.
                    // Other data is resampled as floats and widened back to doubles.
                    var newData = Channels[i].Data == null
                        ? null
                        : reSampler.Resample(Channels[i].Data.ToFloat(), Channels[i].SamplingRateInt, fs).ToDouble();
                    newChannels.Add(new DataChannel
                    {
                        SamplingRate = fs, Data = newData, Name = Channels[i].Name
                    });
                }
            }

            Channels = newChannels;
        }

        /// <summary>
        /// Must be common rate.
        /// </summary>
        /// <param name="fileName"></param>
        /// <param name="addHeader"></param>
        /// <param name="range"></param>
        public void ToCSVFile(string fileName, bool addHeader = true, SampleRange range = null)
        {
            // Each CSV row holds one sample index from every channel, so all channels need the
            // same rate.
            if (!IsCommonRate)
            {
                throw new Exception("Recording must be common rate for writing into a CSV file.");
            }

            if (range == null)
            {
                // With no range given, every sample of the first channel is written.
                range = new SampleRange
                {
                    StartSampleIndex = 0,
                    EndSampleIndex = Channels[0].Data.Length - 1
                };
            }
            
            using(var writer = new StreamWriter(fileName))
            {
                if (addHeader)
                {
                    // Each name is followed by a comma, so the header, and every data row, ends
                    // with a trailing comma.
                    var header = Channels.Aggregate("", (current, t) => current + (t.Name + ","));
                    writer.WriteLine(header);
                }

                // EndSampleIndex is included, so a range from 0 to 9 writes 10 rows.
                for (var i = range.StartSampleIndex; i <= range.EndSampleIndex; i++)
                {
                    // Values use the invariant number format, so the decimal mark is always a
                    // point.
                    var row = Channels.Aggregate("", (current, t) => current + (t.Data[i].ToString(CultureInfo.InvariantCulture) + ","));

                    writer.WriteLine(row);
                }
            }
        }
        public void AddLeadingZeroData(double seconds)
        {
            for (int chn = 0, chnCount = Channels.Count; chn < chnCount; chn++)
            {
                //Number of leading zeroes for the given seconds
                var nNewValues = (int) Math.Floor(seconds * Channels[chn].SamplingRate);

                var n = Channels[chn].Data.Length;
                // A new array is allocated. Its first nNewValues entries are left at zero, and the
                // old samples are shifted right behind them.
                var newData = new double[nNewValues + n];

                for (var i = 0; i < n; i++)
                {
                    newData[i + nNewValues] = Channels[chn].Data[i];
                }

                Channels[chn].Data = newData;
            }
        }

        /// <summary>
        /// Virtual, so derived types can add their own checks.
        /// </summary>
        public virtual bool IsValid()
        {
            if (Channels == null)
            {
                return false;
            }

            // A chunk needs at least one channel, because so many members read Channels[0].
            if (Channels.Count <= 0)
            {
                return false;
            }

            // Only neighbouring channels are compared, with a 1-second tolerance. Lengths of 10,
            // 10.8 and 11.6 s pass even though the first and last differ by 1.6 s.
            for (var i = 1; i < Channels.Count; i++)
            {
                if (Math.Abs(Channels[i].TimeLength - Channels[i - 1].TimeLength) > 1) 
                {
                    return false;
                }
            }

            return true;
        }

        /// <summary>
        /// Checks if the two RecordingChunks have the same type. (This includes the number of channels and the sampling rates)
        /// </summary>
        /// <param name="chunk2">Other recording chunk</param>
        /// <returns></returns>
        public bool IsSameType(RecordingChunk chunk2)
        {
            // Channel counts must match, and rates are then compared by position within 1E-6.
            // Names and lengths are not compared.
            if (Channels.Count != chunk2.Channels.Count)
            {
                return false;
            }

            return !Channels.Where((t, i) => Math.Abs(t.SamplingRate - chunk2.Channels[i].SamplingRate) > 1E-6).Any();
        }

        /// <summary>
        /// Gets a text with recording chunk summary ( contains channel/duration info).
        /// </summary>
        /// <returns></returns>
        public string GetSummaryText()
        {
            var info = "Number of Channels: " + Channels.Count + "\n";
            if (IsCommonRate)
                info += "Common Sampling rate.\n";
            else info += "Different Sampling rates.\n";
            // The duration comes from the first channel. The "hh" format shows only the hours part
            // of a TimeSpan, so whole days are not printed.
            info += "Duration: " + TimeSpan.FromSeconds(Duration).ToString(@"hh\:mm\:ss");
            return info;
        }

        /// <summary>
        /// Gets summary of the recording chunk including the sampling rate and name of each channel.
        /// </summary>
        /// <returns></returns>
        public string GetSummaryTextWithChannels()
        {
            var info = "Number of Channels: " + Channels.Count + "\n";
            // Writes one line per channel with its name, a tab, and its rate in Hz.
            return Channels.Aggregate(info, (current, channel) => current + (channel.Name + "\t" + channel.SamplingRate +
                                                                             " Hz" + "\n"));
        }
        /// <summary>
        /// Both rate properties use each channel's integer rate and throw on an empty channel list.
        /// </summary>
        public int MinimumSamplingRate => Channels.Select(ch => ch.SamplingRateInt).Min();

        public int MaximumSamplingRate => Channels.Select(ch => ch.SamplingRateInt).Max();
        public static RecordingChunk FactorySample1SecRecording()
        {
            // Two channels of 256 samples at 256 Hz give exactly one second of data.
            var defaultSignal = new DataChannelList()
            {
                new DataChannel { Name = "ChA", SamplingRate = 256, Data = ArrayHelpers.Random1DArr(256, 1) },
                new DataChannel { Name = "ChB", SamplingRate = 256, Data = ArrayHelpers.Random1DArr(256, 1) },
            };

            return new RecordingChunk { Channels = defaultSignal};
        }

        /// <summary>
        /// Creates a 19-Channel EEG signal recording chunk just for testing.
        /// <param name="lengthMinutes">Length of all the 19 channels in minutes.</param>
        /// </summary>
        public static RecordingChunk Factory19ChannelTestEEGSignal(double lengthMinutes)
        {
            var channelNames = EEG1020Helper.NordenixChannelNames19;
            var samplingRate = 256;
            var totalChannels = channelNames.Count;
            var channels = new DataChannelList(totalChannels);
            // The sample count is rate × minutes × 60, rounded. For example, 0.5 minutes gives
            // 7680 samples.
            var numberSignalSamples = (int)Math.Round(samplingRate * lengthMinutes * 60);

            for (var j = 0; j < totalChannels; j++)
            {
                var data = new double[numberSignalSamples];
                // Channel j is a cosine at 2(j+1) Hz with amplitude 10. The first channel is 2 Hz
                // and the nineteenth is 38 Hz, so each channel can be told apart in the frequency
                // domain.
                var frequency = (j+1)*2.0;
                for (var i = 0; i < numberSignalSamples; i++)
                {
                    data[i] = 10*Math.Cos(2 * Math.PI * frequency * i / samplingRate);
                }
                var channel = new DataChannel
                {
                    Name = channelNames[j],
                    SamplingRate = samplingRate,
                    Data = data
                };
                channels.Add(channel);
            }

            return new RecordingChunk { Channels = channels };
        }

        public static RecordingChunk Factory19ChannelZeroWithFp1Sine()
        {
            const int samplingRate = 256;
            var channelNames = EEG1020Helper.NordenixChannelNames19;
            var totalChannels = channelNames.Count;
            var channels = new DataChannelList(totalChannels);
            // 256 × 5 × 60 gives 76800 samples, which is five minutes at 256 Hz.
            var numberSignalSamples = (int)Math.Round(256*5*60.0);

            // 10 Hz signal data for 5 minutes testing.
            for (var j = 0; j < totalChannels; j++)
            {
                var data = new double[numberSignalSamples];
                // Only the channel named Fp1 is filled with the sine wave. The other channels keep
                // the zeros that a new double array starts with.
                if (channelNames[j] == "Fp1")
                {
                    var frequency = 10.0;
                    var amplitude = 1.0;
                    for (var i = 0; i < numberSignalSamples; i++)
                    {
                        data[i] = amplitude * Math.Sin(2 * Math.PI * frequency * i / samplingRate);
                    }
                }

                var channel = new DataChannel { Name = channelNames[j], SamplingRate = samplingRate, Data = data };
                channels.Add(channel);
            }

            return new RecordingChunk { Channels = channels };
        }
    }
}
