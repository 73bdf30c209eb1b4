/*
 * Names selected General MIDI program numbers and MIDI note numbers so instruments and pitches can
 * be passed as typed values instead of raw integers.
 */
namespace Zalbezo.Common.DataTypes.Sound
{
	// https://programming.guide/java/list-of-128-general-midi-instruments.html
	public enum MIDIInstruments
	{
		/// <summary>
		/// Zero-based program numbers with gaps at 24–31, 45–47 and 55; casting an integer from a
		/// gap gives an unnamed value.
		/// </summary>
		HAMMOND_ORGAN = 16,
		PERC_ORGAN = 17,
		ROCK_ORGAN = 18,
		CHURCH_ORGAN = 19,
		REED_ORGAN = 20,
		ACCORDION = 21,
		HARMONICA = 22,
		TANGO_ACCORDION = 23,
		ACOUSTIC_BASS = 32,
		FINGERED_BASS = 33,
		PICKED_BASS = 34,
		FRETLESS_BASS = 35,
		SLAP_BASS_1 = 36,
		SLAP_BASS_2 = 37,
		SYN_BASS_1 = 38,
		SYN_BASS_2 = 39,
		VIOLIN = 40,
		VIOLA = 41,
		CELLO = 42,
		CONTRABASS = 43,
		TREMOLO_STRINGS = 44,
		ENSEMBLE_STRINGS = 48,
		SLOW_STRINGS = 49,
		SYNTH_STRINGS_1 = 50,
		SYNTH_STRINGS_2 = 51,
		CHOIR_AAHS = 52,
		VOICE_OOHS = 53,
		SYN_CHOIR = 54,
		TRUMPET = 56,
		TROMBONE = 57,
		TUBA = 58,
		MUTED_TRUMPET = 59,
		FRENCH_HORN = 60,
		BRASS_ENSEMBLE = 61,
		SYN_BRASS_1 = 62,
		SYN_BRASS_2 = 63,
		SOPRANO_SAX = 64,
		ALTO_SAX = 65,
		TENOR_SAX = 66,
		BARITONE_SAX = 67,
		OBOE = 68,
		ENGLISH_HORN = 69,
		BASSOON = 70,
		CLARINET = 71,
		PICCOLO = 72,
		FLUTE = 73,
		RECORDER = 74,
		PAN_FLUTE = 75,
		BOTTLE_BLOW = 76,
		SHAKUHACHI = 77,
		WHISTLE = 78,
		OCARINA = 79,
		SYN_SQUARE_WAVE = 80,
		SYN_SAW_WAVE = 81,
		SYN_CALLIOPE = 82,
		SYN_CHIFF = 83,
		SYN_CHARANG = 84,
		SYN_VOICE = 85,
		SYN_FIFTHS_SAW = 86,
		SYN_BRASS_AND_LEAD = 87,
		FANTASIA = 88,
		WARM_PAD = 89,
		POLYSYNTH = 90,
		SPACE_VOX = 91,
		BOWED_GLASS = 92,
		METAL_PAD = 93,
		HALO_PAD = 94,
		SWEEP_PAD = 95,
	}

	// https://computermusicresource.com/midikeys.html
	public enum MIDINotes
	{
		/// <summary>
		/// Each C is 12 semitones above the last; frequency is 440 × 2^((n − 69) / 12), so A5 = 81
		/// gives 880 Hz.
		/// </summary>
		C1 = 24,
		C2 = 36,
		A2 = 45,
		C3 = 48,
		A3 = 57,
		C4_Middle_C = 60,
		A4_440Hz = 69,
		C5 = 72,
		A5 = 81,
		C6 = 84,
		C7 = 96,
		C8 = 108,
		/// <summary>
		/// MIDI note numbers run to 127, so C9 is the highest C that fits.
		/// </summary>
		C9 = 120
	}
}
