/*
 * Playback options for a recording player: whether it loops, and its playback speed.
 */
namespace Zalbezo.CascadeProcessing.Contracts
{
    public class RecordingPlayerSettings
    {
        public bool  Loop          { get; set; }
        public double PlayBackSpeed { get; set; }
    }
}
