/*
 * Defines the exception for live recording failures, carrying a ShallLog flag beside the message,
 * with two factories that build fixed messages for a missing device and a missing playback file.
 */
using System;

namespace Nordenix.CoreUtils.LiveRecording
{
    public class LiveRecordingException : Exception
    {
        public bool ShallLog { get; }

        public LiveRecordingException(string message, bool shallLog, Exception innerException = null) : base(message, innerException)
        {
            ShallLog = shallLog;
        }

        public static LiveRecordingException NoDevice()
        {
            return new LiveRecordingException("Live Recording throws an exception.\n" +
                                              "Logical Error: an unexpected condition happens (not playback but selected device index is null)",
                                              true, null);
        }

        /// <summary>
        /// Unlike NoDevice, this case is built with ShallLog false and no inner exception.
        /// </summary>
        public static LiveRecordingException PlaybackFileNotFound()
        {
            return new LiveRecordingException("Playback File does not exist, please check the file path.",
                                              false, null);
        }
    }
}
