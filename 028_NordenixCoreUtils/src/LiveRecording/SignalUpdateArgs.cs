using System;
namespace Nordenix.CoreUtils.LiveRecording
{
    /// <summary>
    /// Copy of the processed signal of a consumed chunk, raised for visualization.
    /// </summary>
    public class SignalUpdateArgs : EventArgs
    {
        /// <summary>Creates an instance of SignalUpdateArgs.</summary>
        public SignalUpdateArgs() { }

        /// <summary>Time of the first sample column of the chunk (seconds).</summary>
        public double Time { get; set; }

        /// <summary>
        /// Processed signal of the chunk
        /// (processed channels x samples).
        /// </summary>
        public double[,] Data { get; set; }

        /// <summary>Sampling rate of the incoming and of this data, in Hz.</summary>
        public int SamplingRate { get; set; }
    }
}
