/*
 * Lists the three playback states: playing, paused, or ready to play.
 */
namespace MelroTor.Scenarios.CascadeProcessing.Models
{
    public enum PlayStopState
    {
        Playing,
        Paused,
        ReadyToPlay,
    }
}
