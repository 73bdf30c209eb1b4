/*
 * Lists the commands that start, pause, resume and stop playback.
 */
namespace MelroTor.Scenarios.Models
{
    public enum PlayStopCommand
    {
        StartPlaying,
        Pause,
        Resume,
        Stop
    }
}
