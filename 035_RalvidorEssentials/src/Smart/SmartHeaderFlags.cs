/*
 * Ushort header bits: CapMode sits in the low byte, and both WinEEG bits (256, 512) sit in the
 * high byte.
 */
namespace Ralvidor.Essentials.Smart
{
	public enum SmartHeaderFlags : ushort
	{
		None = 0,
		CapMode = 1,
		WinEEG_MCS = 256,
		WinEEG_Waveguard = 512
	}
}
