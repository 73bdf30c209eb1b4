/*
 * Byte electrode flags; Unknown is 255, so the zero default is Standard, not Unknown.
 */
namespace Ralvidor.Essentials.Smart
{
	public enum ElectrodeHardwareFlags : byte
	{
		Unknown = byte.MaxValue,
		Standard = 0,
		DrySupportedAndOff = 1,
		DrySupportedAndOn = 2
	}
}
