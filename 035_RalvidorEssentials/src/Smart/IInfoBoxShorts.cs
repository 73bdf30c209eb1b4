/*
 * Declares one method that returns shorts data as a raw byte array.
 */
namespace Ralvidor.Essentials.Smart
{
	public interface IInfoBoxShorts
	{
		byte[] GetShortsBytes();
	}
}
