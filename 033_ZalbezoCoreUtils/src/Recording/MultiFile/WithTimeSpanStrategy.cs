/*
 * Builds one BinSize-long RecordingChunk that starts at startingSecond on a timeline made of
 * several files, where the gaps between files come from their recorded start times. GetChunk
 * clears the shared fields and calls SetStartingFile to find where the bin begins, either inside a
 * file or inside a gap. It then calls SetEndingFile to find where the bin ends, and ConcatChunks
 * to join the starting chunk, the zero-filled gaps, the whole files in between and the ending
 * chunk. The fields hold state between these steps, so they are only valid during a single
 * GetChunk call.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Zalbezo.CoreUtils.Recording.MultiFile
{
    public class WithTimeSpanStrategy : IMultiFileStrategy
    {
        /// <summary>
        /// Positions in the files list; _endingFileIndex stays 0 when SetEndingFile returns without
        /// choosing a file.
        /// </summary>
        private int _startingFileIndex;
        private int _endingFileIndex;
        /// <summary>
        /// Readers opened through MultiFileFactory, each with a BinSize cut to the seconds it adds
        /// to the bin.
        /// </summary>
        private LargeDataFileBase _startingFile;
        private LargeDataFileBase _endingFile;
        /// <summary>
        /// Seconds of gap that are filled with zeros before the starting file's data and after the
        /// ending file's data.
        /// </summary>
        private int _startingTimeSpanInSeconds;
        private int _endingTimeSpanInSeconds;
        /// <summary>
        /// Keyed by FilePath, and GetTimeDifferenceInSeconds reads entries for both neighbouring
        /// files, so each file it compares needs an entry.
        /// </summary>
        private Dictionary<string, DateTime> _recordingStartTimes;

        public RecordingChunk GetChunk(List<LargeDataFileBase> files, int offset, Dictionary<string, DateTime> RecordingStartTimes,
            decimal duration, int startingSecond, LargeFileChunkingDefinition chunkingDefinition, List<int> channelsToImport = null)
        {
            // The fields keep values from the previous call, so they must be cleared before
            // SetStartingFile and SetEndingFile assign them.
            ResetProperties();
            _recordingStartTimes = RecordingStartTimes;
            SetStartingFile(files, offset, startingSecond, duration, chunkingDefinition, channelsToImport);

            // This is the zero-filled lead-in when startingSecond falls in a gap, and null when
            // the bin starts inside a file.
            var result = GetEmptyChunk(files[0], _startingTimeSpanInSeconds, channelsToImport);
            // _startingFile stays null when startingSecond lies past every file, or when the gap
            // alone uses up the bin or the window that ends at offset + duration.
            if (_startingFile == null)
            {
                return result;
            }

            SetEndingFile(files, chunkingDefinition, channelsToImport);
            var tempResult = ConcatChunks(files);

            // This is the zero-filled tail for the gap between the ending file and the end of the
            // bin.
            var emptyChunk = GetEmptyChunk(files[0], _endingTimeSpanInSeconds, channelsToImport);

            var finalResult = LargeFileHelper.ConcatChunks(result, tempResult);
            LargeFileHelper.ConcatChunks(finalResult, emptyChunk);

            return finalResult;
        }

        private RecordingChunk ConcatChunks(List<LargeDataFileBase> files)
        {
            var result = GetStartingChunk();
            // After each file it appends the gap that follows it, and after that the full first
            // chunk of the next file, unless that next file is the ending file.
            for (int i = _startingFileIndex; i < _endingFileIndex; i++)
            {
                var timeDifference = GetTimeDifferenceInSeconds(files[i], files[i + 1]);
                var temporaryChunk = GetEmptyChunk(files[i], timeDifference);

                result = LargeFileHelper.ConcatChunks(result, temporaryChunk);

                // The ending file is skipped here because GetEndingChunk appends it after the loop
                // with its own shortened bin size.
                if (i + 1 < _endingFileIndex)
                {
                    files[i + 1].Move(0);
                    result = LargeFileHelper.ConcatChunks(result, files[i + 1].CurrentChunk);
                }
            }

            RecordingChunk recordingChunk = null;
            // When both indices are equal, the starting chunk alone already covers the data part
            // of the bin.
            if (_endingFileIndex > _startingFileIndex)
            {
                recordingChunk = GetEndingChunk();
            }
            result = LargeFileHelper.ConcatChunks(result, recordingChunk);
            return result;
        }

        private RecordingChunk GetEmptyChunk(LargeDataFileBase file, int durationInSeconds, List<int> channelsToImport)
        {
            if (durationInSeconds == 0)
            {
                return null;
            }
            // A null selection means every channel. The data array is sized for all channels, but
            // only the selected indices get a buffer.
            channelsToImport = channelsToImport ?? Enumerable.Range(0, file.MetaData.ChannelInfos.Count).ToList();
            var data = new double[file.MetaData.ChannelInfos.Count][];
            foreach (var index in channelsToImport)
            {
                // Ceiling keeps fractional sample counts from being cut short; 250.5 Hz over 1 s
                // gives 251 zeros.
                data[index] = new double[(int)Math.Ceiling(file.MetaData.ChannelInfos[index].SamplingRate * durationInSeconds)];
            }

            var channels = new DataChannelList(file.MetaData.ChannelInfos.Count);
            foreach (var index in channelsToImport)
            {
                // Channels are added in the order of channelsToImport, not in file order.
                channels.Add(new DataChannel
                {
                    Data = data[index],
                    Name = file.MetaData.ChannelInfos[index].Name,
                    SamplingRate = file.MetaData.ChannelInfos[index].SamplingRate
                });
            }

            return new RecordingChunk
            {
                Channels = channels
            };
        }

        private RecordingChunk GetEmptyChunk(LargeDataFileBase file, int durationInSeconds)
        {
            if (durationInSeconds == 0)
            {
                return null;
            }
            var data = new double[file.MetaData.ChannelInfos.Count][];
            for (int i = 0; i < file.MetaData.ChannelInfos.Count; i++)
            {
                // This overload fills every channel and rounds to the nearest even value, so 250.5
                // Hz over 1 s gives 250 zeros and 256 Hz over 3 s gives 768.
                data[i] = new double[(int)Math.Round(file.MetaData.ChannelInfos[i].SamplingRate * durationInSeconds)];
            }

            var channels = new DataChannelList(file.MetaData.ChannelInfos.Count);
            channels.AddRange(file.MetaData.ChannelInfos.Select((t, i) =>
                new DataChannel
                {
                    Data = data[i],
                    Name = t.Name,
                    SamplingRate = t.SamplingRate
                }));

            return new RecordingChunk
            {
                Channels = channels
            };
        }

        private void ResetProperties()
        {
            _startingFileIndex = 0;
            _endingFileIndex = 0;
            _startingFile = null;
            _endingFile = null;
            _startingTimeSpanInSeconds = 0;
            _endingTimeSpanInSeconds = 0;
        }

        private void SetStartingFile(IReadOnlyList<LargeDataFileBase> files, int offset, int startingSecond, decimal duration, LargeFileChunkingDefinition chunkingDefinition, List<int> channelstToImport)
        {
            // time is the running timeline position in seconds, counting both file durations and
            // the gaps between files.
            var time = 0;
            var largeFileFactory = new MultiFileFactory(System.IO.Path.GetExtension(files[0].FilePath));

            for (var i = 0; i < files.Count; i++)
            {
                // For example, with durations 100 and 100 and BinSize 30, a startingSecond of 90
                // gives startBound 90 and chunkSize min(30, 10) = 10, so the file is cropped from
                // second 90 for 10 seconds.
                if (time + files[i].Duration > startingSecond)
                {
                    var startBound = startingSecond - time;
                    var chunkSize = Math.Min(chunkingDefinition.BinSize, files[i].Duration - startBound);
                    // This caps the chunk so it does not run past offset + duration.
                    if (offset + duration - startingSecond < chunkSize)
                    {
                        chunkSize = offset + (int)duration - startingSecond;
                    }
                    _startingFile = largeFileFactory.GetLargeFile(files[i].FilePath, 
                        new LargeFileChunkingDefinition 
                        { 
                            EpochSize = chunkingDefinition.EpochSize,
                            BinSize = chunkSize 
                        }, channelstToImport);
                    _startingFile.SetCroppingInformation(startBound, chunkSize, out var _);
                    _startingFileIndex = i;
                    return;
                }
                time += files[i].Duration;
                if (i + 1 >= files.Count)
                {
                    continue;
                }
                var timeDifference = GetTimeDifferenceInSeconds(files[i], files[i + 1]);
                if (time + timeDifference <= startingSecond)
                {
                    time += timeDifference;
                }
                else
                {
                    // For example, with file 0 lasting 100 s, a 20 s gap and a startingSecond of
                    // 110, the lead-in is min(10, 30, window) = 10, and file 1 is opened for the
                    // remaining 20 seconds.
                    _startingTimeSpanInSeconds = Math.Min(Math.Min(time + timeDifference - startingSecond, chunkingDefinition.BinSize), offset + (int)duration - startingSecond);
                    var chunkSize = chunkingDefinition.BinSize - _startingTimeSpanInSeconds;
                    var endingTime = offset + (int)duration - (time + timeDifference);
                    if (endingTime < chunkSize)
                    {
                        chunkSize = endingTime;
                    }
                    // When the gap fills the whole bin or window, no file is opened and GetChunk
                    // returns only the lead-in.
                    if (chunkSize > 0)
                    {
                        _startingFile = largeFileFactory.GetLargeFile(files[i + 1].FilePath, 
                            new LargeFileChunkingDefinition 
                            {
                                BinSize = chunkSize,
                                EpochSize = chunkingDefinition.EpochSize 
                            }, channelstToImport);
                        _startingFileIndex = i + 1;
                    }
                    return;
                }
            }
        }

        private int GetTimeDifferenceInSeconds(LargeDataFileBase current, LargeDataFileBase next)
        {
            // The gap between files is the difference in start times rounded to whole seconds,
            // minus the current file's length; starts 120 s apart with a 100 s file give 20, and
            // files that overlap give a negative value.
            return Convert.ToInt32((_recordingStartTimes[next.FilePath] - _recordingStartTimes[current.FilePath]).TotalSeconds) - current.Duration;
        }

        private void SetEndingFile(IReadOnlyList<LargeDataFileBase> files, LargeFileChunkingDefinition chunkingDefinition, List<int> channelstToImport)
        {
            var chunkSize = chunkingDefinition.BinSize;
            // This returns early when the starting file together with the lead-in already reaches
            // BinSize, so _endingFile stays null.
            if (_startingFile.Duration >= chunkSize - _startingTimeSpanInSeconds)
            {
                return;
            }
            var largeFileFactory = new MultiFileFactory(System.IO.Path.GetExtension(files[0].FilePath));

            // time counts the seconds of the bin already covered.
            var time = _startingFile.Duration + _startingTimeSpanInSeconds;
            for (var i = _startingFileIndex + 1; i < files.Count; i++)
            {
                var timeDifference = GetTimeDifferenceInSeconds(files[i - 1], files[i]);
                // When the gap before file i reaches the end of the bin, the previous file becomes
                // the ending file, loaded with its own BinSize, and the rest of the bin is
                // zero-filled.
                if (time + timeDifference >= chunkSize)
                {
                    _endingTimeSpanInSeconds = chunkSize - time;
                    var multiFileChunkingParameters = new LargeFileChunkingDefinition
                    {
                        EpochSize = chunkingDefinition.EpochSize,
                        BinSize = (int)files[i - 1].BinSize
                    };
                    _endingFile = largeFileFactory.GetLargeFile(files[i - 1].FilePath, multiFileChunkingParameters, channelstToImport);
                    _endingFileIndex = i - 1;
                    return;
                }
                time += timeDifference;
                // When the bin ends inside file i, that file is opened for only the seconds still
                // missing.
                if (time + files[i].Duration >= chunkSize)
                {
                    var chunkingParameters = chunkSize - time;
                    var multiFileChunkingParameters = new LargeFileChunkingDefinition
                    {
                        EpochSize = chunkingDefinition.EpochSize,
                        BinSize = chunkingParameters
                    };
                    _endingFile = largeFileFactory.GetLargeFile(files[i].FilePath, multiFileChunkingParameters, channelstToImport);
                    _endingFileIndex = i;
                    return;
                }
                time += files[i].Duration;
            }
        }

        private RecordingChunk GetStartingChunk()
        {
            // Move(0) positions the reader at its first chunk, and a DeepCopy is returned rather
            // than the CurrentChunk instance itself.
            _startingFile.Move(0);
            return _startingFile.CurrentChunk.DeepCopy();
        }

        private RecordingChunk GetEndingChunk()
        {
            _endingFile.Move(0);
            return _endingFile.CurrentChunk.DeepCopy();
        }
    }
}
