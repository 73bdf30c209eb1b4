/*
 * Drives a single channel of the first MIDI output device, which all instances share. Setting a
 * property or calling a note method sends the matching MIDI message at once. The class also keeps
 * a per-note on/off table and the last note started. The device is opened once in the static
 * constructor. If no device exists, any first use of the type fails.
 */
using System;
using System.Linq;
using Zalbezo.Common.DataTypes.Sound;
using Zalbezo.CoreUtils.Interfaces;
using NAudio.Midi;

namespace Zalbezo.Common.Audio
{
    public class MIDITracker : IMIDIPlayer
    {
        private static readonly MidiOut MIDIOut;
        private readonly int _channel;

        /// <summary>
        /// Only the most recent note is remembered, so LastPlayedNoteOff cannot stop earlier notes
        /// that are still sounding.
        /// </summary>
        private int _lastPlayedNote;
        private int _pitchBend;
        private int _pitchBendRange;
        private int _volume;

        public int PitchBend
        {
            get => _pitchBend;
            set
            {
                int data1 = PitchBend2Data(value, out int data2);
                // The raw status byte treats _channel as 1-based, so channel 9 gives 0xE8.
                MIDIOut.Send(new MidiMessage(0xE0 + _channel - 1, data1, data2).RawData);
                _pitchBend = value;
            }
        }

        private static int PitchBend2Data(int bend, out int data2)
        {
            // Shifts the signed range -8192..8191 to 0..16383, then splits the result into a 7-bit
            // LSB (returned) and a 7-bit MSB (data2). For example, bend 0 gives 8192, which is LSB
            // 0 and MSB 64.
            int data1 = bend + 8192;
            data2 = data1 >> 7;
            return data1 & 0x7F;
        }

        public int PitchBendingRange
        {
            get => _pitchBendRange;
            set
            {
                // Controllers 101 and 100 set to 0 select RPN 0, which is pitch bend sensitivity.
                // Controller 6 then sets the range in semitones, and controller 38 sets the extra
                // cents to 0.
                MIDIOut.Send(MidiMessage.ChangeControl(100, 0, _channel).RawData);
                MIDIOut.Send(MidiMessage.ChangeControl(101, 0, _channel).RawData);
                MIDIOut.Send(MidiMessage.ChangeControl(6, value, _channel).RawData);
                MIDIOut.Send(MidiMessage.ChangeControl(38, 0, _channel).RawData);
                _pitchBendRange = value;
            }
        }

        public MIDITracker(MIDIInstruments instrument, int channel)
        {
            _channel = channel;
            MIDIOut.Send(MidiMessage.ChangePatch((int)instrument, channel).RawData);
            NotesPlaying = new bool[128];
        }

        static MIDITracker()
        {
            if (MidiOut.NumberOfDevices <= 0) throw new Exception("No MIDI devices found.");
            MIDIOut = new MidiOut(0);
        }

        public MIDITracker() : this(MIDIInstruments.VIOLIN, 9)
        {
        }

        public void NoteOn(int note)
        {
            // The current Volume value is used as the note-on velocity.
            MIDIOut.Send(MidiMessage.StartNote(note, _volume, _channel).RawData);
            _lastPlayedNote = note;
            NotesPlaying[note] = true;
        }

        public void LastPlayedNoteOff()
        {
            MIDIOut.Send(MidiMessage.StopNote(_lastPlayedNote, _volume, _channel).RawData);
            NotesPlaying[_lastPlayedNote] = false;
        }

        public void NoteOff(int note)
        {
            MIDIOut.Send(MidiMessage.StopNote(note, _volume, _channel).RawData);
            NotesPlaying[note] = false;
        }

        /// <summary>
        /// Indexed by MIDI note number, 0 to 127.
        /// </summary>
        public bool[] NotesPlaying { get; }

        public bool IsPlaying => NotesPlaying.Any(a => a);

        public int Volume
        {
            get => _volume;

            set
            {
                if (value == _volume) return;
                // Controller 7 is channel volume. It is sent only when the value changes.
                MIDIOut.Send(MidiMessage.ChangeControl(0x7, value, _channel).RawData);
                _volume = value;
            }
        }
    }
}
