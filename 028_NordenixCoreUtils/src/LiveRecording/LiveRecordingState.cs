namespace Nordenix.CoreUtils.LiveRecording
{
    /// <summary>
    /// Represents the current state of a live recording process.
    /// </summary>
    public enum LiveRecordingState
    {
        /// <summary>
        /// Idle is 0, the default for an unset state.
        /// </summary>
        Idle,
        Recording,
        Paused,
        Done
    }
}
