/*
 * Byte block type codes; Unknown is 0 and the others run from 0xE1 to 0xE3.
 */
namespace Ralvidor.Essentials.Smart
{
	public enum ExtendedBlockType : byte
	{
		Unknown = 0,
		Commutation = 0xE1,
		View = 0xE2,
		PataDataEx = 0xE3
	}
}
