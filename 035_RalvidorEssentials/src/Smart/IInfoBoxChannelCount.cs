/*
 * Declares one method that returns a channel count as an int.
 */
namespace Ralvidor.Essentials.Smart
{
	public interface IInfoBoxChannelCount
	{
		int GetNumberOfChannels();
	}
}
