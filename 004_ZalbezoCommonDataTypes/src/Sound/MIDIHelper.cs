/*
 * Converts MIDI note names to numbers and lists the note and instrument enum values.
 */
using Zalbezo.Common.DataTypes.HelperModels;
using System;
using System.Collections.Generic;

namespace Zalbezo.Common.DataTypes.Sound
{
    public static class MIDIHelper
    {
        public static int GetNote(string note)
        {
            // A name that TryParse cannot match leaves midiNote at its default, so 0 is returned;
            // the match is case-sensitive.
            Enum.TryParse(note, out MIDINotes midiNote);
            return (int)midiNote;
        }

        public static List<int> GetNotes()
        {
            return new List<int>((int[])Enum.GetValues(typeof(MIDINotes)));
        }

        public static List<MIDIInstruments> GetInstruments()
        {
            return new List<MIDIInstruments>((MIDIInstruments[])Enum.GetValues(typeof(MIDIInstruments)));
        }
    }
}
