/*
 * MIDI control: pitch-bend range and amount, volume, note on, and releasing the last played note.
 */
namespace Zalbezo.CoreUtils.Interfaces
{
    public interface IMIDIPlayer
    {
        int PitchBendingRange { get; set; }
        int PitchBend { get; set; }
        void NoteOn(int note);
        void LastPlayedNoteOff();
        int Volume { get; set; }
    }
}
