/*
 * Declares one method that returns referents as a raw byte array.
 */
namespace Ralvidor.Essentials.Smart
{
	public interface IInfoBoxReferents
	{
		byte[] GetReferentBytes();
	}
}
