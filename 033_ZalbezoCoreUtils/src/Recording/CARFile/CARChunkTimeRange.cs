/*
 * Turns a start and end time in seconds into the first and last data block indices they cover. The
 * number of blocks per second is samples per second divided by block size.
 */
using System;


namespace Zalbezo.CoreUtils.Recording.CARFile
{
    public class CARChunkTimeRange
    {
        public int StartTimeInSeconds { get; }
        public int EndTimeInSeconds { get; }

        public CARChunkTimeRange(int start, int end)
        {
            StartTimeInSeconds = start;
            EndTimeInSeconds = end;
        }
        public int GetStartingDataBlockIndex(int dataBlockSize, int totalSamplesPerSecond)
        {
            // Decimal division keeps the scale exact, and a dataBlockSize of 0 throws
            // DivideByZeroException. For example, start 10 s with 256 samples/s and block size 512
            // gives floor(10 × 0.5) = 5.
            var scale = Convert.ToDecimal(totalSamplesPerSecond) / Convert.ToDecimal(dataBlockSize);
            return Convert.ToInt32(Math.Floor(Convert.ToDecimal(StartTimeInSeconds) * scale));
        }

        public int GetEndingDataBlockIndex(int dataBlockSize, int totalSamplesPerSecond)
        {
            var scale = Convert.ToDecimal(totalSamplesPerSecond) / Convert.ToDecimal(dataBlockSize);
            // Rounding up and then subtracting 1 gives an inclusive index that still counts a
            // partly covered last block. For example, end 11 s at scale 0.5 gives ceil(5.5) − 1 =
            // 5.
            var endBlockIndex = Convert.ToInt32(Math.Ceiling(Convert.ToDecimal(EndTimeInSeconds) * scale)) - 1;
            return endBlockIndex;
        }
    }
}
