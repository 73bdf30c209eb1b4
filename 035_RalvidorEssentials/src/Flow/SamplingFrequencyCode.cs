/*
 * Byte sampling frequency codes, numbered 0 to 6 in declaration order.
 */
namespace Ralvidor.Essentials.Flow
{
	public enum SamplingFrequencyCode : byte
	{
		ADS1299_16KHZ = 0,
		ADS1299_8KHZ,
		ADS1299_4KHZ,
		ADS1299_2KHZ,
		ADS1299_1KHZ,
		ADS1299_500HZ,
		ADS1299_250HZ
	}
}
