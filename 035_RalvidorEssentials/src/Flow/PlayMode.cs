/*
 * Byte play mode codes; reordering members would shift their implicit numeric values.
 */
namespace Ralvidor.Essentials.Flow
{
	public enum PlayMode : byte
	{
		EEG = 0,
		TEST,
		IMPEDANCE,
		EEG_FULL
	}
}
