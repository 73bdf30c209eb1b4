/*
 * Int-backed packet kinds; Unknown is zero, so it is the default value.
 */
namespace Ralvidor.Essentials.Nonin
{
	public enum BLEPacketType
	{
		Unknown = 0,
		Continuous,
		Plesm
	}
}
