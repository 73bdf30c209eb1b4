/*
 * Standard is 1; the Customized values 16, 32 and 48 all lie in the high nibble that
 * CustomizedMask (240) selects.
 */
namespace Ralvidor.Essentials.Smart
{
	public enum SmartHeaderMode : byte
	{
		DoesNotMatter = 0,
		Standard = 1,
		Customized = 16,
		Customized500 = 32,
		Customized2000 = 48,
		CustomizedMask = 240
	}
}
