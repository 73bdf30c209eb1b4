/*
 * Exposes float channels held in memory through the large-file interface, as one bin covering
 * everything. The chunking uses a bin size of int.MaxValue and an epoch size of 1, so a recording
 * of at least one second yields a single bin. LoadNewChunk returns the prebuilt chunk whatever bin
 * is asked for. The double-valued chunk and the channel definition are not serialized and are
 * rebuilt from the float data and metadata.
 */
using Zalbezo.CoreUtils.Helpers;
using Zalbezo.Common.DataTypes.Enums;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.Serialization;

namespace Zalbezo.CoreUtils.Recording
{
    [Serializable]
    public class LargeFloatFile : LargeDataFileBase
    {
        /// <summary>
        /// Source samples, one float array per channel, all described by a single sampling rate.
        /// </summary>
        private List<float[]> _data;
        [NonSerialized]
        [IgnoreDataMember]
        private RecordingChunk _theChunk;
        [NonSerialized]
        [IgnoreDataMember]
        private MultiChannelDataDefinition _channelDefinition;
        public List<float[]> GetFloatData()
        {
            return _data;
        }
        /// <summary>
        /// After _data changes, the double copy in the chunk is rebuilt. If a bin is loaded, it is
        /// reloaded with forceUpdate so CurrentChunk shows the scaled values.
        /// </summary>
        public void ScaleData(double[] scaleFactors)
        {
            _data.ScalarMultiplyInPlace(scaleFactors);
            // While deserializing there is no chunk yet; it is built afterwards from the scaled data.
            if (_theChunk != null)
            {
                _createTheChunk();
                if (CurrentBin >= 0) Move(CurrentBin, true);
            }
        }

        private static LargeFileChunkingDefinition _getChunkingDefinition()
        {
            return new LargeFileChunkingDefinition()
            {
                EpochSize = 1,
                BinSize = int.MaxValue
            };
        }
        /// <summary>
        /// Restores the channel definition from the deserialized metadata: names come from
        /// ChannelInfos, and the first channel's sampling rate is used for all channels.
        /// </summary>
        [System.Runtime.Serialization.OnDeserialized]
        private void FixOptionalFields(StreamingContext sc)
        {
            List<string> chNames = new List<string>(this._data.Count);
            for (int i = 0; i < this._data.Count; i++)
            {
                chNames.Add(MetaData.ChannelInfos[i].Name);
            }
            this._channelDefinition = new MultiChannelDataDefinition() {
                SamplingRate = this.MetaData.ChannelInfos[0].SamplingRate,
                StartDateTime = this.MetaData.RecordingStartDateTime,
                 ChannelNames = chNames
            };
        }
        public LargeFloatFile() : base("", _getChunkingDefinition(), null)
        {
            InitializeMetaData();
        }

        /// <summary>
        /// Sample object of 19 channels of 256 × 240 samples from ArrayHelpers.Random1DArr, that is
        /// 240 s at 256 Hz, with bin 0 already loaded.
        /// </summary>
        public static LargeFloatFile GetADefaultObject()
        {
            List<float[]> dt = new List<float[]>(19);
            for (int i = 0; i <19; i++)
            {
                dt.Add(ArrayHelpers.Random1DArr(256 * 240, 1).ToFloat());
            }
            LargeFloatFile obj = new LargeFloatFile(dt,new MultiChannelDataDefinition() {SamplingRate=256,StartDateTime=System.DateTime.Now, ChannelNames=EEG1020Helper.NordenixChannelNames19 });
            obj.Move(0);
            return obj;
        }
        /// <summary>
        /// Metadata, channel selection and the chunk are all built at once from the given data.
        /// </summary>
        public LargeFloatFile(List<float[]> data, MultiChannelDataDefinition dataDefinition):base("",_getChunkingDefinition(), null)
        {
            _data = data;
            _channelDefinition = dataDefinition;
            InitializeMetaData();
        }
        protected override RecordingChunk LoadNewChunk(int binNo)
        {
            return _theChunk;
        }

        /// <summary>
        /// Builds the chunk from the selected channels, converting each one to double; when there
        /// are no channel names, the channel index is used as the name.
        /// </summary>
        private void _createTheChunk()
        {
            DataChannelList channelListToImport = new DataChannelList(ChannelsToImport.Count);
            channelListToImport.AddRange(this.ChannelsToImport.Select((channelIndex) =>
            {
                return new DataChannel()
                {
                    Name = _channelDefinition.ChannelNames == null ? channelIndex.ToString() : _channelDefinition.ChannelNames[channelIndex],
                    SamplingRate = _channelDefinition.SamplingRate,
                    Data = _data[channelIndex].ToDouble()
                };
            }));
            _theChunk = new RecordingChunk() { Channels = channelListToImport };

        }

        /// <summary>
        /// Fills the channel selection, recovers the channel definition from metadata when it is
        /// missing, builds the chunk and then reports every channel. TotalTimeLength is the first
        /// channel's length over the rate, so 61440 samples at 256 give 240.
        /// </summary>
        protected override LargeDataFileMetaData LoadMetaData()
        {
            AdjustChannels2Import(_data.Count);
            if ((_channelDefinition == null) && (MetaData != null))
            {
                if (MetaData != null)
                {
                    List<string> chNames = new List<string>(this._data.Count);
                    for (int i = 0; i < this._data.Count; i++)
                    {
                        chNames.Add(MetaData.ChannelInfos[i].Name);
                    }
                    _channelDefinition = new MultiChannelDataDefinition()
                    {
                        SamplingRate = MetaData.ChannelInfos[0].SamplingRate,
                        StartDateTime = this.MetaData.RecordingStartDateTime,
                        ChannelNames = chNames
                    };
                }
                else
                {
                    throw new Exception("_channelDefinition and MetaData is null");
                }
            }
            _createTheChunk();

            DataChannelList channelListToReturn = new DataChannelList();
            var n = _data.Count;
            for (int i = 0; i < n; i++)
            {
                channelListToReturn.Add(new DataChannel()
                {
                    Name = _channelDefinition.ChannelNames == null ? i.ToString() : _channelDefinition.ChannelNames[i],
                    SamplingRate = _channelDefinition.SamplingRate
                });
            }
            return new LargeDataFileMetaData()
            {
                RecordingStartDateTime = _channelDefinition.StartDateTime,
                ChannelInfos = channelListToReturn,
                TotalTimeLength = (int)Math.Ceiling(_data[0].Length / (_channelDefinition.SamplingRate))
            };
        }
    }
}
