/*
 * Declares one method that returns a byte-backed SDCardState value.
 */
namespace Ralvidor.Essentials.Smart
{
	public interface IInfoBoxSDState
	{
		SDCardState GetSDState();
	}
}
