/*
 * Lists the four playback commands: start, pause, resume and stop.
 */
namespace MelroTor.Scenarios.CascadeProcessing.Models
{
    public enum PlayStopCommand
    {
        StartPlaying,
        Pause,
        Resume,
        Stop,
        
    }
}
