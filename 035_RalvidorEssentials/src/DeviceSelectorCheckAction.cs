/*
 * Byte codes for four check actions, with Switch at 0x08 rather than 0x03.
 */
namespace Ralvidor.Essentials
{
	public enum DeviceSelectorCheckAction : byte
	{
		Nothing = 0x00,
		On = 0x01,
		Off = 0x02,
		Switch = 0x08,
	}
}
