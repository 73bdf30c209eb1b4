using System;

namespace Nordenix.CoreUtils.LiveRecording
{
    public class LiveRecordingStateArgs : EventArgs
    {
        /// <summary>Previous state. Idle on the first state change.</summary>
        public LiveRecordingState OldState { get; set; }

        /// <summary>New state.</summary>
        public LiveRecordingState NewState { get; set; }

        /// <summary>Creates an instance of LiveRecordingStateArgs.</summary>
        public LiveRecordingStateArgs()
        {
        }
    }
}
