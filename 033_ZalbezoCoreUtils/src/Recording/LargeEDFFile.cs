/*
 * Reads an EDF file one bin at a time, so only part of a long recording is held in memory.
 * LoadMetaData reads the header once, keeps an empty template chunk for the imported channels and
 * works out the record size in bytes. To load a bin, its time window is mapped to a range of data
 * records plus offsets inside the first and last record. Those records are read from the matching
 * byte position, and each imported channel's samples are stitched into one array. The stored
 * 16-bit values are copied into doubles unchanged.
 */
using Zalbezo.CoreUtils.Helpers;
using Zalbezo.CoreUtils.Recording.EDFLib;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace Zalbezo.CoreUtils.Recording
{
    public class LargeEDFFile : LargeDataFileBase
    {

        /// <summary>
        /// A bin in record terms: first and last record index, start and end times inside those
        /// records in seconds, and the bin length in whole seconds.
        /// </summary>
        private class ChunkDefinition
        {
            public int RecordStart { get; set; }
            public double LocalStartTime { get; set; }
            public int RecordEnd { get; set; }
            public double LocalEndTime { get; set; }

            public int Duration { get; set; }
        }
        private int _numberOfBytesInEachDataRecord;
        /// <summary>
        /// Imported channels with names and rates but no data; each loaded chunk is built from it.
        /// </summary>
        private RecordingChunk _emptyChunk;
        private EDFHeader _edfHeader;
        public LargeEDFFile(string filepath, LargeFileChunkingDefinition chunkingDefinition = null, List<int> channels2Import = null) : base(filepath, chunkingDefinition, channels2Import)
        {
            InitializeMetaData();

        }

        /// <summary>
        /// Channel rates are samples per record divided by record duration, rounded, so 256 samples
        /// in a 1 s record give 256 Hz and 500 in 2 s give 250. ChannelInfos lists every signal in
        /// the file, while the template lists only the imported ones.
        /// </summary>
        protected override LargeDataFileMetaData LoadMetaData()
        {
            using (var reader = new EDFReader(File.Open(FilePath, FileMode.Open, FileAccess.Read, FileShare.Read)))
            {
                _edfHeader = reader.ReadHeader();
                reader.Close();
            }
            int nrSignals = _edfHeader.NumberOfSignals.Value;
            AdjustChannels2Import(nrSignals);
            var sumNrSamples = _edfHeader.NumberOfSamplesInDataRecord.Value.Sum();
            _numberOfBytesInEachDataRecord = sumNrSamples * 2; // the reason for the multiplication is to convert number of samples to number of bytes for a short value.

            DataChannelList channelListToImport = new DataChannelList(ChannelsToImport.Count);
            channelListToImport.AddRange(this.ChannelsToImport.Select((channelIndex) => 
            {
                var samplingRateDbl = _edfHeader.NumberOfSamplesInDataRecord.Value[channelIndex] / _edfHeader.DurationOfDataRecord.Value;
                var samplingRate = (int)(Math.Round(samplingRateDbl));
                return new DataChannel()
                {
                    Name = _edfHeader.Labels.Value[channelIndex],
                    SamplingRate = samplingRate
                };
            }));
            _emptyChunk = new RecordingChunk() { Channels = channelListToImport };

            DataChannelList chList = new DataChannelList(nrSignals);
            for (int i = 0; i < nrSignals; i++)
            {
                var samplingRateDbl = _edfHeader.NumberOfSamplesInDataRecord.Value[i] / _edfHeader.DurationOfDataRecord.Value;
                var samplingRate = (int)(Math.Round(samplingRateDbl));
                chList.Add(new DataChannel()
                {
                    Name = _edfHeader.Labels.Value[i],
                    SamplingRate = samplingRate
                });
            }

            DateTime startTime = _calcStartDateTime();

            // TotalTimeLength is the number of records times the record duration, rounded to whole
            // seconds; 3600 records of 1 s give 3600.
            return new LargeDataFileMetaData()
            {
                RecordingStartDateTime = startTime,
                TotalTimeLength = (int)(Math.Round((_edfHeader.NumberOfDataRecords.Value) * (_edfHeader.DurationOfDataRecord.Value))),
                ChannelInfos = chList
            };
        }

        /// <summary>
        /// Reads the EDF start date "dd.mm.yy" and start time "hh.mm.ss". Two-digit years below 50
        /// become 20xx and the rest 19xx, so "05.03.21" is 5 March 2021.
        /// </summary>
        private DateTime _calcStartDateTime()
        {
            char[] sepr = { '.' };
            var arr = _edfHeader.StartDate.Value.Split(sepr);
            int day, month, year;
            try
            {
                day = int.Parse(arr[0]);
                month = int.Parse(arr[1]);
                year = int.Parse(arr[2]);
            }
            catch (FormatException)
            {
                // A date that will not parse falls back to the current time; the time fields have
                // no such fallback.
                return DateTime.Now;
            }
            if (year < 50)
            {
                year += 2000;
            }
            else
            {
                year += 1900;
            }
            // A month above 12 is swapped with the day, so "03.25.21" is read as 25 March.
            if (month > 12)
            {
                int c = month;
                month = day;
                day = c;
            }
            var arr2 = _edfHeader.StartTime.Value.Split(sepr);
            var h = int.Parse(arr2[0]);
            var m = int.Parse(arr2[1]);
            var s = int.Parse(arr2[2]);
            return new DateTime(year, month, day, h, m, s);
        }

        /// <summary>
        /// Consumes exactly one data record from the reader's current position. Each signal in file
        /// order is read if imported and skipped otherwise, so the next call starts at the next
        /// record. Kept signals are returned in ascending signal index order.
        /// </summary>
        private List<short[]> _readRecord(BinaryReader reader)
        {
            List<short[]> channelData = new List<short[]>(ChannelsToImport.Count);
            for (int i = 0; i < _edfHeader.NumberOfSignals.Value; i++)
            {
                if (ChannelsToImport.Contains(i))
                {
                    int nrSamples = (_edfHeader.NumberOfSamplesInDataRecord.Value[i]);
                    var samples = new short[nrSamples];
                    for (int j = 0; j < nrSamples; j++)
                    {
                        var tmp = reader.ReadBytes(2);
                        // A short read at the end of the file yields 0 instead of failing.
                        samples[j] = tmp.Length < 2 ? (short)0 : BitConverter.ToInt16(tmp, 0);
                    }
                    channelData.Add(samples);
                }
                else
                {
                    reader.ReadBytes(2 * _edfHeader.NumberOfSamplesInDataRecord.Value[i]);
                }
            }
            return channelData;

        }
        /// <summary>
        /// Copies samples [start, end) of each channel's record into that channel's output array at
        /// its running offset. chunkOffsets is advanced in place, so successive calls append one
        /// record after another.
        /// </summary>
        private void _copyDataFromRecordDataToChunkData(IReadOnlyList<short[]> recordData, IReadOnlyList<double[]> chunkData, IReadOnlyList<int> recordStartOffsets, IReadOnlyList<int> recordEndOffsets, IList<int> chunkOffsets)
        {
            for (int j = 0; j < ChannelsToImport.Count; j++)
            {
                for (int i = recordStartOffsets[j]; i < recordEndOffsets[j]; i++)
                {
                    chunkData[j][chunkOffsets[j]] = recordData[j][i];
                    chunkOffsets[j]++;
                }
            }
        }
        /// <summary>
        /// Reads records RecordStart to RecordEnd and assembles one double array per imported
        /// channel, sized rate × Duration.
        /// </summary>
        private List<double[]> GetBinData(ChunkDefinition def)
        {
            var nrSelectedChannels = ChannelsToImport.Count;
            var nrRecords = def.RecordEnd - def.RecordStart + 1;
            List<List<short[]>> rawData = new List<List<short[]>>(nrRecords);
            // The cast to long keeps byte positions in large files from overflowing int.
            var firstRecordOffset = _edfHeader.NumberOfBytesInHeader.Value + (((long)def.RecordStart) * _numberOfBytesInEachDataRecord);
            using (var reader = new EDFReader(File.Open(FilePath, FileMode.Open, FileAccess.Read, FileShare.Read)))
            {
                reader.SeekWrtOrigin(firstRecordOffset);
                for (int i = 0; i < nrRecords; i++)
                {
                    rawData.Add(_readRecord(reader));
                }
            }
            List<double[]> resultData = new List<double[]>(nrSelectedChannels);
            for (int i = 0; i < nrSelectedChannels; i++)
            {
                // Duration is in whole seconds, so each array holds rate × seconds samples.
                int elementCount = (int)Math.Ceiling(_emptyChunk.Channels[i].SamplingRate * def.Duration);
                resultData.Add(new double[elementCount]);
            }
            int[] chunkDataOffset = new int[nrSelectedChannels];
            int[] recordDataOffset = new int[nrSelectedChannels];
            int[] endOffset = new int[nrSelectedChannels];
            // When the whole bin lies inside one record, only the samples between the start and
            // end positions within it are copied.
            if (nrRecords == 1)
            {
                for (int j = 0; j < nrSelectedChannels; j++)
                {
                    recordDataOffset[j] = (int)Math.Floor(def.LocalStartTime * _emptyChunk.Channels[j].SamplingRate);
                    endOffset[j] = (int)Math.Floor(def.LocalEndTime * _emptyChunk.Channels[j].SamplingRate);
                    if (endOffset[j] >= _edfHeader.NumberOfSamplesInDataRecord.Value[ChannelsToImport[j]])
                    {
                        endOffset[j] = _edfHeader.NumberOfSamplesInDataRecord.Value[ChannelsToImport[j]];
                    }
                }
                _copyDataFromRecordDataToChunkData(rawData[0], resultData, recordDataOffset, endOffset, chunkDataOffset);
                return resultData;
            }


            // First record: copied from the start sample inside it to the end of the record.
            for (int j = 0; j < nrSelectedChannels; j++)
            {
                recordDataOffset[j] = (int)Math.Floor(def.LocalStartTime * _emptyChunk.Channels[j].SamplingRate);
                endOffset[j] = _edfHeader.NumberOfSamplesInDataRecord.Value[ChannelsToImport[j]];
            }
            _copyDataFromRecordDataToChunkData(rawData[0], resultData, recordDataOffset, endOffset, chunkDataOffset);
            for (int j = 0; j < nrSelectedChannels; j++)
            {
                recordDataOffset[j] = 0;
            }
            // Middle records are copied whole.
            for (int recordCounter = 1; recordCounter < nrRecords - 1; recordCounter++)
            {
                _copyDataFromRecordDataToChunkData(rawData[recordCounter], resultData, recordDataOffset, endOffset, chunkDataOffset);
            }
            // Last record: copied from its start up to the end sample inside it, capped by the
            // record size and by the space left in the output array. With 1 s records at 256 Hz
            // and a bin from 3600 to 7200, records 3600 to 7199 are read and the last is copied up
            // to sample 256, filling 921600 samples.
            for (int j = 0; j < nrSelectedChannels; j++)
            {
                endOffset[j] = (int)Math.Floor(def.LocalEndTime * _emptyChunk.Channels[j].SamplingRate);
                if (endOffset[j] >= _edfHeader.NumberOfSamplesInDataRecord.Value[ChannelsToImport[j]])
                {
                    endOffset[j] = _edfHeader.NumberOfSamplesInDataRecord.Value[ChannelsToImport[j]];
                }
                if (endOffset[j] > resultData[j].Length - chunkDataOffset[j])
                {
                    endOffset[j] = resultData[j].Length - chunkDataOffset[j];
                }
            }
            _copyDataFromRecordDataToChunkData(rawData[nrRecords - 1], resultData, recordDataOffset, endOffset, chunkDataOffset);

            return resultData;
        }

        /// <summary>
        /// Turns a bin number into record terms; the window starts at binNo × BinSize + Offset,
        /// runs BinSize long and is clipped to Offset + Duration.
        /// </summary>
        private ChunkDefinition _calcChunkDef(int binNo)
        {
            if (binNo >= NOfBins)
            {
                throw new ArgumentOutOfRangeException(nameof(binNo), "Requested bin number is outside the range. It must be in the range: [0, " + (NOfBins - 1).ToString() + "].");
            }
            double unifiedStartTime = binNo * BinSize + Offset;
            double unifiedEndTime = unifiedStartTime + BinSize;
            int totalOffsetPlusDuration = Offset + Duration;
            if (unifiedEndTime > totalOffsetPlusDuration)
            {
                unifiedEndTime = totalOffsetPlusDuration;
            }

            // When the end time falls exactly on a record boundary, the end record is the one
            // before it and its end time becomes the full record duration instead of 0. An end of
            // 7200 with 1 s records gives record 7199 ending at 1.0.
            var dblRecordEnd = (unifiedEndTime) / _edfHeader.DurationOfDataRecord.Value;
            int recordEnd;
            if (Math.Abs(dblRecordEnd % 1) < 4.94e-322)
            {
                recordEnd = ((int)dblRecordEnd) - 1;
            }
            else
            {
                recordEnd = (int)dblRecordEnd;
            }
            var dblEndTime = unifiedEndTime % _edfHeader.DurationOfDataRecord.Value;
            if (dblEndTime <= 0)
            {
                dblEndTime = _edfHeader.DurationOfDataRecord.Value;
            }

            return new ChunkDefinition()
            {
                RecordStart = (int)(Math.Floor(unifiedStartTime / _edfHeader.DurationOfDataRecord.Value)),
                LocalStartTime = unifiedStartTime % _edfHeader.DurationOfDataRecord.Value,
                RecordEnd = recordEnd,
                LocalEndTime = dblEndTime,
                Duration = (int)(unifiedEndTime - unifiedStartTime)
            };
        }
        /// <summary>
        /// The template is copied without data through DeepCopyWoData and filled with the bin's
        /// arrays in import order.
        /// </summary>
        protected override RecordingChunk LoadNewChunk(int binNo)
        {
            ChunkDefinition chunkDef = _calcChunkDef(binNo);
            var channelsData = GetBinData(chunkDef);
            RecordingChunk rc = _emptyChunk.DeepCopyWoData();
            for (int i = 0; i < channelsData.Count; i++)
            {
                rc.Channels[i].Data = channelsData[i];
            }
            return rc;
        }
    }
}
