/*
 * Byte reference mode codes, counting up from REF = 0 to AA = 8.
 */
namespace Ralvidor.Essentials.Flow
{
	public enum RefModeCode : byte
	{
		REF = 0,
		A1,
		T3,
		C3,
		CZ,
		C4,
		T4,
		A2,
		AA
	}
}
