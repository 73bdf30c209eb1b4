/*
 * Declares recording getters: an int length and an int limit, plus a byte timeout.
 */
namespace Ralvidor.Essentials.Smart
{
	public interface IInfoBoxRecording
	{
		int GetRecordLength();

		int GetRecordLengthLimit();

		byte GetTimeOut();
	}
}
