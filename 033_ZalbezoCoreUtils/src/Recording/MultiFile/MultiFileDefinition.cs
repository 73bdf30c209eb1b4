/*
 * Defines the serializable multi-file document: a document path and an ordered list of source
 * items. Each item holds relative and absolute paths, its start within the combined recording, and
 * a snapshot of the source's start, length and channels. An item opens its file from the path
 * relative to the document directory first, then from the absolute path, tagging failures with an
 * error type in Exception.Data. Saving recomputes the relative paths from the new location before
 * binary serialization. DeepCopy and IsSame work level by level, field by field, comparing lists
 * in order.
 */
using Zalbezo.CoreUtils.Helpers;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace Zalbezo.CoreUtils.Recording.MultiFile
{
    [Serializable]
    public class SourceFileChannelInfo
    {
        public string Name { get; set; }

        public int SamplingRate { get; set; }

        public SourceFileChannelInfo DeepCopy()
        {
            return new SourceFileChannelInfo()
            {
                Name = this.Name,
                SamplingRate = this.SamplingRate,
            };
        }

        /// <summary>
        /// Equal only when the names match by ordinal string equality and the sampling rates are
        /// equal; second must not be null.
        /// </summary>
        public bool IsSame(SourceFileChannelInfo second)
        {
            if (this.Name != second.Name)
            {
                return false;
            }
            if (this.SamplingRate != second.SamplingRate)
            {
                return false;
            }
            return true;
        }
    }

    /// <summary>
    /// Snapshot of a source file's metadata, used to tell whether a file still matches what the
    /// document recorded.
    /// </summary>
    [Serializable]
    public class SourceFileInfo
    {
        public DateTime RecordingStartDateTime { get; set; }

        public int TotalTimeLength { get; set; }
        public List<SourceFileChannelInfo> Channels { get; set; }


        /// <summary>
        /// Copies the start time through its ticks, the total length, and each channel's name and
        /// sampling rate from the metadata's similarity info.
        /// </summary>
        public static SourceFileInfo CreateFromMetaData(LargeDataFileMetaData metaData)
        {
            return new SourceFileInfo()
            {
                RecordingStartDateTime = new DateTime(metaData.RecordingStartDateTime.Ticks),
                TotalTimeLength = metaData.TotalTimeLength,
                Channels = metaData.GetSimilarityInfo().Channels.Select(
                    x => new SourceFileChannelInfo()
                    {
                        Name = x.Name,
                        SamplingRate = x.SamplingRate,
                    }).ToList(),

            };
        }

        /// <summary>
        /// Order-sensitive: the channel counts must match, and each index must have the same name
        /// and rate, so a reordered channel list counts as different.
        /// </summary>
        public bool IsSimilar(LargeDataFileSimilarityInfo info2)
        {
           
            var  count = this.Channels.Count;
            if (info2.Channels.Count != count)
            {
                return false;
            }

            for (int i = 0; i < count; i++)
            {
                if (!this.Channels[i].Name.Equals(info2.Channels[i].Name))
                {
                    return false;
                }
                if (this.Channels[i].SamplingRate != info2.Channels[i].SamplingRate)
                {
                    return false;
                }
            }
            return true;
        }


        /// <summary>
        /// Start ticks and total length must match exactly before the channel comparison is run.
        /// </summary>
        public bool IsCompatible(LargeDataFileMetaData second)
        {
            if (this.RecordingStartDateTime.Ticks != second.RecordingStartDateTime.Ticks)
            {
                return false;
            }
            if (TotalTimeLength != second.TotalTimeLength)
            {
                return false;
            }
            return this.IsSimilar(second.GetSimilarityInfo());
        }

        public SourceFileInfo DeepCopy()
        {
            return new SourceFileInfo()
            {
                RecordingStartDateTime = new DateTime(this.RecordingStartDateTime.Ticks),
                TotalTimeLength = this.TotalTimeLength,
                Channels = this.Channels.Select(x => x.DeepCopy()).ToList(),
            };
        }

        /// <summary>
        /// Same checks as IsCompatible, but against another snapshot, comparing channels through
        /// SourceFileChannelInfo.IsSame.
        /// </summary>
        public bool IsSame(SourceFileInfo second)
        {
            if (this.RecordingStartDateTime.Ticks != second.RecordingStartDateTime.Ticks)
            {
                return false;
            }

            if (this.TotalTimeLength != second.TotalTimeLength)
            {
                return false;
            }

            if (this.Channels.Count != second.Channels.Count)
            {
                return false;
            }

            var count = this.Channels.Count;
            for (int i = 0; i < count; i++)
            {
                if (!this.Channels[i].IsSame(second.Channels[i]))
                {
                    return false;
                }
            }
            return true;

        }
    }
    [Serializable]
    public class SourceFileItem
    {
        public string RelativePath { get; set; }
        public string AbsolutePath { get; set; }
        /// <summary>
        /// Start of this source within the combined recording.
        /// </summary>
        public DateTime StartInMultiFile { get; set; }
        public SourceFileInfo SourceFileInfo { get; set; }


        /// <summary>
        /// baseDirectory is expected to end with a separator, as SetRelativePaths supplies.
        /// </summary>
        public void SetRelativePath(string baseDirectory)
        {
            this.RelativePath = FilePathHelper.GetRelativePath(baseDirectory, this.AbsolutePath);
        }

        /// <summary>
        /// Tries RelativePath resolved against the document's directory first, then AbsolutePath,
        /// so a document moved together with its sources still opens.
        /// </summary>
        public LargeDataFileBase CreateLargeFile(string documentPath,LargeFileChunkingDefinition chunkingDefinition )
        {
            // The trailing backslash marks the value as a directory for FilePathHelper.
            var expectedDocumentDirectory = Path.GetDirectoryName(documentPath) +@"\";

            try
            {
                var expectedAbsolutePath = FilePathHelper.GetAbsolutePath(expectedDocumentDirectory, this.RelativePath);
                return ExtractLargeFile(expectedAbsolutePath, chunkingDefinition); 
            }
            catch (Exception e)
            {
                var exceptionType = MultiFileErrorType.None;
                if (e.Data["ExceptionType"] != null)
                {
                    exceptionType = (MultiFileErrorType)e.Data["ExceptionType"];
                }
                // A load error means the file exists at the relative location but could not be
                // opened, so it is rethrown without trying the absolute path.
                if (exceptionType ==MultiFileErrorType.FileLoadError)
                {
                    throw e;
                }
                // A missing or untagged failure falls back to AbsolutePath.
                try
                {
                    return ExtractLargeFile(AbsolutePath, chunkingDefinition);
                }
                catch (Exception e2)
                {
                    if (exceptionType == MultiFileErrorType.None || exceptionType == MultiFileErrorType.FileNotFound)
                    {
                        if (e2.Data["ExceptionType"] != null)
                        {
                            exceptionType = (MultiFileErrorType)e2.Data["ExceptionType"];
                        }
                    }

                 // The fallback's exception propagates, so when the file is missing at both
                 // locations the message names the absolute path.
                 throw e2;
                }
            }
        }

        private LargeDataFileBase ExtractLargeFile(string filePath,LargeFileChunkingDefinition chunkingDefinition)
        {
            // Existence is checked first so that a missing file reports FileNotFound rather than a
            // load error.
            if (!File.Exists(filePath))
            {
                throw new Exception("MultiFile definition contains" + filePath + " as source file.\nThis file is not found. Please repair multi-file document")
                {
                    Data = { ["ExceptionType"] = MultiFileErrorType.FileNotFound }
                };
            }

            try
            {
                // The extension selects the reader; an unsupported extension throws inside this
                // try and is reported as FileLoadError.
                var factory = new MultiFileFactory(Path.GetExtension(filePath));
                return factory.GetLargeFile(filePath, chunkingDefinition);
            }
            catch (Exception e)
            {
                throw new Exception("MultiFile definition contains" + filePath + " as source file.\nSomething went wrong while opening this file. Please repair multi-file document",e)
                {
                    Data = { ["ExceptionType"] = MultiFileErrorType.FileLoadError }
                };
            }
        }

        public SourceFileItem DeepCopy()
        {
            return new SourceFileItem()
            {
                RelativePath = this.RelativePath,
                AbsolutePath = this.AbsolutePath,
                StartInMultiFile = new DateTime(this.StartInMultiFile.Ticks),
                SourceFileInfo = this.SourceFileInfo.DeepCopy(),
            };
        }

        /// <summary>
        /// Paths compare by ordinal string equality and start times by exact ticks.
        /// </summary>
        public bool IsSame(SourceFileItem second)
        {
            if (this.RelativePath != second.RelativePath) return false;
            if (this.AbsolutePath != second.AbsolutePath) return false;
            if (this.StartInMultiFile.Ticks != second.StartInMultiFile.Ticks) return false;
            if (!this.SourceFileInfo.IsSame(second.SourceFileInfo)) return false;
            return true;

        }
    }
    [Serializable]
    public class MultiFileDocument
    {
        public string DocumentPath { get; set; }
        public List<SourceFileItem> SourceFiles { get; set; }

        /// <summary>
        /// Recomputes every item's RelativePath against the directory of documentPath.
        /// </summary>
        protected void SetRelativePaths(string documentPath)
        {
            var documentDirectory = Path.GetDirectoryName(documentPath) + @"\";
            foreach (var sourceFileItem in this.SourceFiles)
            {
                sourceFileItem.SetRelativePath(documentDirectory);

            }
        }


        /// <summary>
        /// Setting a new path also rewrites the relative paths, so they stay relative to the
        /// document's location.
        /// </summary>
        public void SetDocumentPath(string filePath)
        {
            DocumentPath = filePath;
            this.SetRelativePaths(filePath);
        }

        /// <summary>
        /// Saves an mtd document as a binary file
        /// </summary>
        /// <param name="filePath"></param>
        public void SaveBinary(string filePath)
        {
            // Runs before serialization so the stored relative paths match the location being
            // saved.
            this.SetDocumentPath(filePath);
            SerializationHelper.SaveBinary(this, filePath);
        }

        /// <summary>
        /// loads an mtd document from a binary file
        /// </summary>
        /// <param name="filePath"></param>
        public static MultiFileDocument LoadBinary(string filePath)
        {
            return SerializationHelper.LoadBinary<MultiFileDocument>(filePath);
        }

        /// <summary>
        /// Items are deep-copied; the DocumentPath string is shared.
        /// </summary>
        public MultiFileDocument DeepCopy()
        {
            return new MultiFileDocument()
            {
                DocumentPath = this.DocumentPath,
                SourceFiles = this.SourceFiles.Select(x => x.DeepCopy()).ToList(),
            };
        }

        /// <summary>
        /// A null second returns false; items are compared pairwise in list order.
        /// </summary>
        public bool IsSame(MultiFileDocument second)
        {
            if (second == null)
            {
                return false;
            }
            if (this.DocumentPath != second.DocumentPath)
            {
                return false;
            }
            if (this.SourceFiles.Count != second.SourceFiles.Count)
            {
                return false;
            }
            for (int i = 0; i < this.SourceFiles.Count; i++)
            {
                if (!this.SourceFiles[i].IsSame(second.SourceFiles[i]))
                {
                    return false;
                }
            }
            return true;
        }
    }
}
