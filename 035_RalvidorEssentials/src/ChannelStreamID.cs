/*
 * Integer identifiers for channel data streams, with -1 for unknown and int.MaxValue for other.
 * CHNL_SMARTBCI sets bits 16 and 0, giving 65537.
 */
namespace Ralvidor.Essentials
{
	public enum ChannelStreamID : int
	{
		CHNL_UNKNOWN = -1,

		CHNL_EEG = 0, //eeg<32
		CHNL_ECG = 1,
		CHNL_SPO2 = 2,
		CHNL_MEMS = 3,
		CHNL_1298 = 4,
		CHNL_ADC1 = 5,
		CHNL_1299 = 6,
		CHNL_1299_2 = 7,
		CHNL_1298_CMPCT = 8,
		CHNL_1299_CMPCT = 9,
		CHNL_1299_2_CMPCT = 10,
		CHNL_PLETHYSM = 11,
		CHNL_BATTERY = 12,
		CHNL_1298Z = 13,
		CHNL_1299Z = 14,
		CHNL_1299Z_2 = 15,
		CHNL_SMARTBCI = (1 << 16) | 1,


		CHNL_202L = 32, //Cl202L

		CHNL__OTHER = int.MaxValue
	}
}
