/*
 * Lists the playback states: playing, paused, or ready to start.
 */
namespace MelroTor.Scenarios.Models
{
    public enum PlayStopState
    {
        Playing,
        Paused,
        ReadyToPlay
    }
}
