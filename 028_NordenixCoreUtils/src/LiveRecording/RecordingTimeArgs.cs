using System;

namespace Nordenix.CoreUtils.LiveRecording
{
    /// <summary>
    /// Event arguments to communicate the recorded time to the UI.
    /// </summary>
    public class RecordingTimeArgs : EventArgs
    {
        /// <summary>Creates an instance of RecordingTimeArgs.</summary>
        public RecordingTimeArgs() { }

        /// <summary>Recorded time in seconds.</summary>
        public double Seconds { get; set; }
    }
}
