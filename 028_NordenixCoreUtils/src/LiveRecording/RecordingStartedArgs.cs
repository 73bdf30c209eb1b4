using System;

namespace Nordenix.CoreUtils.LiveRecording
{
    public class RecordingStartedArgs : EventArgs
    {
        /// <summary>Created session folder.</summary>
        public string SessionFolder { get; set; }

        /// <summary>Sampling rate of the incoming signal.</summary>
        public int SamplingRate { get; set; }

        /// <summary>Path of the xdf recording file.</summary>
        public string SavePath { get; set; }

        /// <summary>Creates an instance of RecordingStartedArgs.</summary>
        public RecordingStartedArgs()
        {
        }
    }
}
