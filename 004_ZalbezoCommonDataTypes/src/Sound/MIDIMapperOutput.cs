/*
 * Result of a MIDI mapping: whether sound plays, pitch bend and volume.
 */
namespace Zalbezo.Common.DataTypes.Sound
{
    public class MIDIMapperOutput
    {
        public bool SoundOn { get; set; }
        public int PitchBend { get; set; }
        public int Volume { get; set; }
    }
}
