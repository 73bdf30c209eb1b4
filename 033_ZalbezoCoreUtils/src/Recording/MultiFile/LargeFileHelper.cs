/*
 * Joins two recording chunks end to end, channel by channel. The left chunk is reused, and each of
 * its channel arrays is replaced by a new array holding the left samples followed by the right
 * samples.
 */
using Zalbezo.CoreUtils.Helpers;
using System;
using System.Collections.Generic;

namespace Zalbezo.CoreUtils.Recording.MultiFile
{
    public static class LargeFileHelper
    {
        public static RecordingChunk ConcatChunks(RecordingChunk left, RecordingChunk right)
        {
            // A null side returns the other chunk unchanged, so two nulls return null.
            if (left == null)
            {
                return right;
            }

            if (right == null)
            {
                return left;
            }
            // The channel count comes from the left chunk, so the right chunk needs at least that
            // many channels.
            int channelCount = left.Channels.Count;
            for (int i = 0; i < channelCount; i++)
            {
                var data = new double[left.Channels[i].Data.Length + right.Channels[i].Data.Length];
                left.Channels[i].Data.CopyTo(data, 0);
                right.Channels[i].Data.CopyTo(data, left.Channels[i].Data.Length);
                left.Channels[i].Data = data;
            }
            return left;
        }
    }
}
