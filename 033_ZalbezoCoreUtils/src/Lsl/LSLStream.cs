/*
 * Accumulates a recorded stream's samples channel by channel, with optional time stamps, as chunks
 * arrive, and reads all channels back at one sample index. StreamInfo must be set first, because
 * ChannelCount sizes the per-channel lists.
 */
using System.Collections.Generic;

namespace Zalbezo.CoreUtils.Lsl
{
    using Zalbezo.CoreUtils.XDF;

    public class LSLStream<T,TInfo>: LSLStreamBase<TInfo> where TInfo : LSLStreamInfoBase
    {
        //stream data 
        public List<T>[] Samples { get; set; }
        /// <summary>
        /// One entry per sample, parallel to each channel list; stays null while chunks carry no
        /// time stamps.
        /// </summary>
        public List<double> TimeStamps { get; set; }

        public LSLStream() : base() { }

        /// <summary>
        /// chunk.Samples is indexed [channel][sample], and its sample count is taken from channel
        /// 0. A stream that already holds time stamps rejects a chunk without them, and it throws
        /// after that chunk's samples have been appended.
        /// </summary>
        public void AddNewChunk2Samples(SamplesChunk<T> chunk)
        {
            int numsamples = chunk.Samples[0].Length;
            if (this.Samples == null)
            {
                this.Samples = new List<T>[StreamInfo.ChannelCount];
                for (int i = 0; i < StreamInfo.ChannelCount; i++)
                {
                    this.Samples[i] = new List<T>();
                }
            }


            for (int i = 0; i < StreamInfo.ChannelCount; i++)
            {
                for (int j = 0; j < numsamples; j++)
                {
                    this.Samples[i].Add(chunk.Samples[i][j]);
                }
            }

            if (chunk.TimeStamps == null)
            {
                if (TimeStamps != null)
                {
                    throw (new System.Exception("Illegal operation: chunk has no time stamps but this stream has non-null time stamps."));
                }
                return;
            }

            if (TimeStamps == null)
            {
                TimeStamps = new List<double>();
            }

            for (int i = 0; i < numsamples; i++)
            {
                TimeStamps.Add(chunk.TimeStamps[i]);
            }

        }

        /// <summary>
        /// Collects every channel's value at one index: index 5 of a 4-channel stream gives
        /// Samples[0][5] through Samples[3][5].
        /// </summary>
        public T[] GetTimeInstantData(int index)
        {
            T[] result = new T[StreamInfo.ChannelCount];
            for (int i = 0; i < StreamInfo.ChannelCount; i++)
            {
                result[i] = Samples[i][index];
            }
            return result;
        }
    }
}
