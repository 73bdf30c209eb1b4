/*
 * Declares one method that returns gains as a raw byte array.
 */
namespace Ralvidor.Essentials.Smart
{
	public interface IInfoBoxGains
	{
		byte[] GetGains();
	}
}
