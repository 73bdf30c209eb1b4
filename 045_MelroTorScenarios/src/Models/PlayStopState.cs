namespace MelroTor.Scenarios.Models
{
    /// <summary>
    /// Playback states; ReadyToPlay is the idle state before playing starts.
    /// </summary>
    public enum PlayStopState
    {
        Playing,
        Paused,
        ReadyToPlay,
        Play = Playing,
        Pause = Paused,
        Stop = ReadyToPlay,
        IsPlaying = Playing,
        IsPaused = Paused,
        IsStopped = ReadyToPlay,
        Running = Playing,
        Started = Playing,
        Stopped = ReadyToPlay
    }
}
