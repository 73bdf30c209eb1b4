/*
 * Holds the descriptive types shared by large recording files: per-channel definitions with
 * equality tests, similarity and metadata records, and bin and epoch chunking settings.
 * LargeDataFileBase is the core. A subclass supplies LoadMetaData and LoadNewChunk, and the base
 * turns the total length, optionally cropped to an offset and duration, into a count of fixed-size
 * bins while keeping one loaded bin as CurrentChunk. InitializeMetaData must run before any bin
 * can be moved to. SetCroppingInformation and deserialization both recompute the bins and mark no
 * bin as loaded.
 */
using Zalbezo.CoreUtils.Helpers;
using System;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json;
using System.IO;
using System.Runtime.Serialization;
using Zalbezo.Common.DataTypes.Enums;

namespace Zalbezo.CoreUtils.Recording
{
    [Serializable]
    public class ImportedChannelDefinition
    {
        public string Name { get; set; }
        public ChannelType Type { get; set; }
        public int SamplingRate { get; set; }
        public int OriginalChannelIndex { get; set; }
        /// <summary>
        /// Writes the name, then the sampling rate, then the type as an int; a reader must consume
        /// the fields in this same order.
        /// </summary>
        public void Write2Binary4Matlab(BinaryWriter writer)
        {
            BinaryFileHelper.WriteASCIIString(writer, Name);
            writer.Write(SamplingRate);
            writer.Write((int)Type);
        }
        /// <summary>
        /// Compares two lists position by position on type, original channel index and sampling
        /// rate. Names are not compared, and a null list on either side gives false.
        /// </summary>
        public static bool Same(List<ImportedChannelDefinition> defs1, List<ImportedChannelDefinition> defs2)
        {
            if (defs1 == null || defs2 == null)
            {
                return false;
            }
            if (defs1.Count != defs2.Count)
            {
                return false;
            }
            for (int i = 0; i < defs1.Count; i++)
            {
                if (defs1[i].Type != defs2[i].Type)
                {
                    return false;
                }
                if (defs1[i].OriginalChannelIndex != defs2[i].OriginalChannelIndex)
                {
                    return false;
                }
                if (defs1[i].SamplingRate != defs2[i].SamplingRate)
                {
                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// Looser than Same: the original channel index is not compared, so channels of the same
        /// kinds taken from different source positions still match.
        /// </summary>
        public static bool IsCompatible(ImportedChannelDefinition[] arr1, ImportedChannelDefinition[] arr2)
        {
            var count = arr1.Length;
            if (count != arr2.Length)
            {
                return false;
            }
            for (int i = 0; i < count; i++)
            {
                if (arr1[i].Type != arr2[i].Type)
                {
                    return false;
                }
                if (arr1[i].SamplingRate != arr2[i].SamplingRate)
                {
                    return false;
                }
            }
            return true;
        }
    }

    public class BasicChannelInfo
    {
        public string Name { get; set; }
        public int SamplingRate { get; set; }
    }
    public class LargeDataFileSimilarityInfo
    {
        public List<BasicChannelInfo> Channels { get; set; }
        /// <summary>
        /// Channels must match in count and, at each position, in exact case-sensitive name and in
        /// sampling rate, so reordered channels count as different.
        /// </summary>
        public bool IsSimilar(LargeDataFileSimilarityInfo info2)
        {
            var nrOfChannels = Channels.Count;
            if (info2.Channels.Count != nrOfChannels)
            {
                return false;
            }
            for (int i = 0; i < nrOfChannels; i++)
            {
                if (!Channels[i].Name.Equals(info2.Channels[i].Name))
                {
                    return false;
                }
                if (Channels[i].SamplingRate != info2.Channels[i].SamplingRate)
                {
                    return false;
                }
            }
            return true;
        }

    }
    [Serializable]
    public class LargeDataFileMetaData
    {
        public DateTime RecordingStartDateTime { get; set; }
        public int TotalTimeLength { get; set; }
        public DataChannelList ChannelInfos { get; set; }
        /// <summary>
        /// The copy carries this TotalTimeLength and the same ChannelInfos list.
        /// </summary>
        public LargeDataFileMetaData DeepCopy()
        {
            return new LargeDataFileMetaData()
            {
                TotalTimeLength = this.TotalTimeLength,
                ChannelInfos = this.ChannelInfos
            };
        }
        /// <summary>
        /// Reduces every channel to its name and integer sampling rate, the two fields IsSimilar
        /// compares.
        /// </summary>
        public LargeDataFileSimilarityInfo GetSimilarityInfo()
        {
            var chinfos = new List<BasicChannelInfo>(this.ChannelInfos.Count);
            chinfos.AddRange(this.ChannelInfos.Select((channelInfo) => 
            {
                return new BasicChannelInfo() { Name=channelInfo.Name,SamplingRate=channelInfo.SamplingRateInt };
            }));
            return new LargeDataFileSimilarityInfo()
            {
                Channels = chinfos
            };
        }
    }
    [Serializable]
    public class LargeFileChunkingDefinition
    {
        public int BinSize { get; set; }
        public int EpochSize { get; set; }

        /// <summary>
        /// Bins of 3600, with 10 as the shortest tail that gets its own bin; the units are those of
        /// TotalTimeLength, which LargeEDFFile computes in seconds.
        /// </summary>
        public static LargeFileChunkingDefinition DefaultChunkingDefinition()
        {
            return new LargeFileChunkingDefinition()
            {
                BinSize = 3600,
                EpochSize = 10
            };
        }
    }

    [Serializable]
    public abstract class LargeDataFileBase
    {
        /// <summary>
        /// The loaded bin is never serialized; after deserialization CurrentBin is -1 until Move
        /// loads a bin again.
        /// </summary>
        [NonSerialized]
        [IgnoreDataMember]
        private RecordingChunk _recordingChunk;
        [IgnoreDataMember]
        public string FilePath { get; }
        /// <summary>
        /// -1 means no single bin is loaded, either before the first Move or after cropping,
        /// deserialization or LoadAllData.
        /// </summary>
        [IgnoreDataMember]
        public int CurrentBin { get; private set; }
        [IgnoreDataMember]
        public int NOfBins { get; private set; }
        [IgnoreDataMember]
        public RecordingChunk CurrentChunk { get{return _recordingChunk;} }
        public LargeDataFileMetaData MetaData { get; protected set; }

        public LargeFileChunkingDefinition ChunkingDefinition { get; private set; }

        /// <summary>
        /// Offset and Duration define the cropped window inside the recording, in the same units as
        /// TotalTimeLength.
        /// </summary>
        public int Offset { get; private set; }
        public int Duration { get; private set; }

        [IgnoreDataMember]
        public double BinSize { get { return ChunkingDefinition.BinSize; } }



        /// <summary>
        /// Indices of the source channels to load, in the order they appear in each chunk; it is
        /// null until AdjustChannels2Import fills it with every channel.
        /// </summary>
        protected List<int> ChannelsToImport;
        protected abstract RecordingChunk LoadNewChunk(int binNo);
        protected abstract LargeDataFileMetaData LoadMetaData();
        /// <summary>
        /// Does not load metadata itself. A subclass constructor must call InitializeMetaData once
        /// its own fields are ready, because LoadMetaData is overridden there.
        /// </summary>
        protected LargeDataFileBase(string filepath, LargeFileChunkingDefinition chunkingDefinition = null, List<int> channels2Import = null)
        {
            CurrentBin = -1;
            FilePath = filepath;
            if (chunkingDefinition == null)
            {
                chunkingDefinition = new LargeFileChunkingDefinition()
                {
                    BinSize = 3600,
                    EpochSize = 10
                };
            }
            ChunkingDefinition = chunkingDefinition;
            ChannelsToImport = channels2Import;
        }

        /// <summary>
        /// Runs after deserialization. Metadata is read again through the subclass, and this also
        /// resets Offset and Duration to the full recording, so earlier cropping does not survive.
        /// </summary>
        [System.Runtime.Serialization.OnDeserialized]
        private void FixOptionalFields(StreamingContext sc)
        {
            InitializeMetaData();
            _updateNumberOfBins();
            CurrentBin = -1;
        }

        /// <summary>
        /// A partial last bin is kept only if it is at least EpochSize long. With BinSize 3600 and
        /// EpochSize 10, a Duration of 7200 gives 2 bins, 7205 leaves 5 and still gives 2, and 7215
        /// leaves 15 and gives 3.
        /// </summary>
        private void _updateNumberOfBins()
        {
            double binCountDbl = Duration / BinSize;
            int nob = (int)(Duration / BinSize);
            if (binCountDbl % 1 == 0)
            {
                NOfBins = nob;
                return;
            }

            if (Duration - (nob * BinSize) < ChunkingDefinition.EpochSize)
            {
                NOfBins = nob;
                return;
            }
            NOfBins = nob + 1;
        }
        /// <summary>
        /// Maps an index in the source file to its position in loaded chunks, or returns -1 when
        /// that channel is not imported.
        /// </summary>
        public int GetChunkChannelIndex(int originalIndex)
        {
            for (int i = 0; i < ChannelsToImport.Count; i++)
            {
                if (ChannelsToImport[i] == originalIndex)
                {
                    return i;
                }
            }
            return -1;
        }
        /// <summary>
        /// Accepts the window only if offset ≥ 0, duration &gt; 0 and offset + duration ≤
        /// TotalTimeLength, so offset 100 with duration 50 fails on a recording of length 120. On
        /// failure nothing changes and msg gives the reason.
        /// </summary>
        public bool SetCroppingInformation(int offset,int duration,out string msg)
        {
            if (offset<0)
            {
                msg = "Offset must be equal or greater than zero";
                return false;
            }
            if (duration <= 0)
            {
                msg = "Duration must be greater than zero";
                return false;
            }
            if (offset + duration > MetaData.TotalTimeLength)
            {
                msg = "Offset + Duration must be equal to or less than the total time length of the recording.";
                return false;
            }
            Offset = offset;
            Duration = duration;
            _updateNumberOfBins();
            // Clearing the bin forces the next Move, even to the same number, to load from the new
            // window.
            CurrentBin = -1;
            msg = "";
            return true;
        }
        /// <summary>
        /// Loads every bin and merges them into CurrentChunk. With zero or one bin it just moves to
        /// bin 0, so it throws when there are no bins.
        /// </summary>
        public void LoadAllData()
        {
            if (NOfBins < 2)
            {
                this.Move(0);
                return;
            }
            RecordingChunk[] chunks = new RecordingChunk[NOfBins];
            for (int i = 0; i < NOfBins; i++)
            {
                this.Move(i);
                chunks[i] = this._recordingChunk;
            }
            this._recordingChunk = RecordingChunk.Merge(chunks);
            // The merged chunk is not a single bin, so CurrentBin is cleared and any later Move
            // reloads.
            CurrentBin = -1;
        }
        public void Move(int binNo)
        {
            this.Move(binNo, false);
        }
        /// <summary>
        /// Loads a bin through LoadNewChunk unless it is already current. forceUpdate reloads
        /// anyway, which is how changed data reaches CurrentChunk.
        /// </summary>
        public void Move(int binNo, bool forceUpdate)
        {
            if (binNo < 0 || (binNo >= NOfBins))
            {
                throw new ArgumentOutOfRangeException(nameof(binNo), "Bin number must be in the range [0," + NOfBins.ToString() + ").");
            }
            if ((CurrentBin == binNo)&&(!forceUpdate))
            {
                return;
            }
            _recordingChunk = LoadNewChunk(binNo);
            CurrentBin = binNo;

        }
        protected void InitializeMetaData()
        {
            MetaData = LoadMetaData();
            Offset = 0;
            Duration = MetaData.TotalTimeLength;
            _updateNumberOfBins();
        }


        public double[] GetChannelData(int channelNumber)
        {
            return this.CurrentChunk.Channels[channelNumber].Data;
            
        }
        /// <summary>
        /// Copies the current chunk into a channels × samples array starting at offset. A negative
        /// length means the first channel's full length, and every channel needs at least offset +
        /// length samples.
        /// </summary>
        public double[,] GetSubChunkData(int offset = 0, int length = -1)
        {
            if (length<0)
            {
                length = CurrentChunk.Channels[0].Data.Length;
            }
            double[,] dataMatrix = new double[CurrentChunk.Channels.Count, length];

            for (int i = 0; i < CurrentChunk.Channels.Count; i++)
            {
                for (int j = 0; j < length; j++)
                {
                    dataMatrix[i, j] = CurrentChunk.Channels[i].Data[j + offset];
                }
            }
            return dataMatrix;
        }
        /// <summary>
        /// With no selection, every channel from 0 to channelCount-1 is imported. A given selection
        /// is kept as it is, but any index at or past channelCount throws.
        /// </summary>
        protected void AdjustChannels2Import(int channelCount)
        {
            if (ChannelsToImport == null)
            {
                ChannelsToImport = new List<int>(channelCount);
                for (int i = 0; i < channelCount; i++)
                {
                    ChannelsToImport.Add(i);
                }
            }
            else
            {
                if (ChannelsToImport.Any((channelIndex) => channelIndex >= channelCount))
                {
                    throw new Exception("Channels to Import indices exceeds channel count.");
                }
            }
        }
    }
}
