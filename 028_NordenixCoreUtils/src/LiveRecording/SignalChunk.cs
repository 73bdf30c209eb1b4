namespace Nordenix.CoreUtils.LiveRecording
{
    /// <summary>
    /// One signal chunk: a rectangular (channels x samples) array and one
    /// lsl time stamp per sample column.
    /// </summary>
    public class SignalChunk
    {
        /// <summary>Index of the first sample column within the recording.</summary>
        public int SampleIndex { get; set; }

        /// <summary>EEG data (channels x length).</summary>
        public double[,] Data { get; set; }

        /// <summary>Lsl time stamp of every sample column.</summary>
        public double[] TimeStamps { get; set; }
    }
}
