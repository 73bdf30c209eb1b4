/*
 * Plain data holder for one beat: a time index, an inter-beat interval and an intensity value.
 */
namespace Nordenix.Common.CascadeProcessing
{
    public class BeatInfo
    {
        public int BeatTimeIndex { get; set; }
        public double InterBeatInterval { get; set; }
        public double Intensity { get; set; }
    }
}
