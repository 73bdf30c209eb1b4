/*
 * Presents the ordered source recordings of a multi-file document as one continuous large data
 * file. Loading metadata opens each source file in document order and maps its path to its start
 * in the combined timeline. It then checks that neighbouring files neither overlap nor leave gaps
 * longer than BinSize, and that they share channels. The total length runs from the first start to
 * the end of the last file. A chunk request becomes a start time in seconds, which a time-span
 * strategy uses to gather samples from the source files.
 */
using System;
using System.Collections.Generic;
using System.IO;
using Zalbezo.Common.DataTypes;
using Zalbezo.CoreUtils.SignalProcessing.Filters.Contract;

namespace Zalbezo.CoreUtils.Recording.MultiFile
{
    public class LargeMultiFile : LargeDataFileBase
    {
        /// <summary>
        /// Opened source files in document order; the first one supplies the channel layout and
        /// recording start of the whole.
        /// </summary>
        private List<LargeDataFileBase> _files;
        private IMultiFileStrategy _strategy;
        /// <summary>
        /// Start of each source within the combined recording, keyed by the opened file's FilePath,
        /// so two sources opening the same path make Dictionary.Add throw.
        /// </summary>
        private Dictionary<string,DateTime> _recordingStartTimes;
        private MultiFileDocument _multiFileDocument;

        /// <summary>
        /// Leaves the document unset, so LoadMetaData reads it from filepath.
        /// </summary>
        public LargeMultiFile(string filepath, LargeFileChunkingDefinition chunkingDefinition,List<int> channels2Import =null) : base(filepath, chunkingDefinition,channels2Import)
        {
            
            InitializeMetaData();
        }

        public LargeMultiFile(MultiFileDocument multiFileDocument, LargeFileChunkingDefinition chunkingDefinition, List<int> channels2Import = null) : base(multiFileDocument.DocumentPath, chunkingDefinition, channels2Import)
        {
            // Assigned before InitializeMetaData so that LoadMetaData uses this instance instead
            // of reading the document from disk.
            _multiFileDocument = multiFileDocument;
            InitializeMetaData();
        }

        protected override LargeDataFileMetaData LoadMetaData()
        {
            if (_multiFileDocument == null)
            {
                _multiFileDocument = MultiFileDocument.LoadBinary(FilePath);
            }
            _recordingStartTimes = new Dictionary<string, DateTime>(_multiFileDocument.SourceFiles.Count);
            _files = new List<LargeDataFileBase>(_multiFileDocument.SourceFiles.Count);
            foreach (var sourceFile in _multiFileDocument.SourceFiles)
            {
                var largeFile = sourceFile.CreateLargeFile(FilePath,ChunkingDefinition);
                _files.Add(largeFile);
                _recordingStartTimes.Add(largeFile.FilePath,sourceFile.StartInMultiFile);
            }

            _strategy = new WithTimeSpanStrategy();
            
            ValidateFileData();
            // An empty SourceFiles list fails here on _files[0].
            AdjustChannels2Import(_files[0].MetaData.ChannelInfos.Count);
             var lastFile = _files[_files.Count - 1];
             var firstFile = _files[0];

           // Seconds from the first start to the end of the last file; for example, the first file
           // starts at 0 s and the last starts at 3600 s and lasts 1800 s, giving 5400.
           var  dataSize = Convert.ToInt32((GetStartingTimeOfFile(lastFile) - GetStartingTimeOfFile(firstFile)).TotalSeconds + lastFile.MetaData.TotalTimeLength);
           return new LargeDataFileMetaData()
           {
               RecordingStartDateTime = new DateTime(_files[0].MetaData.RecordingStartDateTime.Ticks),
               TotalTimeLength = dataSize,
               ChannelInfos = _files[0].MetaData.ChannelInfos
           };
        }

        private DateTime GetStartingTimeOfFile(LargeDataFileBase largeFile)
        {
            return _recordingStartTimes[largeFile.FilePath];
        }

        /// <summary>
        /// This method checks some variables in all given files if they are from same recording. If not it throws an InvalidDataException 
        /// </summary>
        private void ValidateFileData()
        {
          
            for (int i = 1; i < _files.Count; i++)
            {
                var currentMetaData = _files[i].MetaData;
                var forwardMetaData= _files[i-1].MetaData;
                // Gap rule: the whole seconds between starts, minus the previous file's Duration,
                // may not exceed BinSize; for example, starts at 0 and 610 with a 600 s previous
                // file leave a 10 s gap.
                if (Convert.ToInt32((GetStartingTimeOfFile(_files[i]) - GetStartingTimeOfFile(_files[i - 1])).TotalSeconds) - _files[i - 1].Duration > BinSize)
                {
                    throw new InvalidDataException(String.Format("Recording date difference between two files({0}-{1}) can not be longer than {2} seconds!", _files[i].FilePath, _files[i - 1].FilePath, BinSize));
                }

                // Overlap is tested on unrounded start times, so even a fraction of a second of
                // overlap is rejected.
                if (GetStartingTimeOfFile(_files[i]) < GetStartingTimeOfFile(_files[i - 1]).AddSeconds(_files[i - 1].Duration))
                {
                    throw new InvalidDataException("Files(" + _files[i].FilePath +"-" + _files[i - 1].FilePath + ") should not overlap!");
                }

             
                if (!currentMetaData.GetSimilarityInfo().IsSimilar(forwardMetaData.GetSimilarityInfo()))
                {
                    throw new InvalidDataException("Files does not have same channels: " + _files[i].FilePath + " " + _files[i-1].FilePath);
                }
            }
        }

        protected override  RecordingChunk LoadNewChunk(int binNo)
        {
            // The bin start is Offset plus binNo times BinSize; for example, Offset 0, BinSize 30
            // and binNo 4 give 120.
            var startingTime = Offset +  Convert.ToInt32(binNo* BinSize);
            return _strategy.GetChunk(_files, Offset,_recordingStartTimes, Duration, startingTime, ChunkingDefinition, ChannelsToImport);
        }
    }
}
