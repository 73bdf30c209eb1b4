/*
 * Byte SD card states; SD_UNKNOWN is 255, so default(SDCardState) is SD_CLOSED, which is 0.
 */
namespace Ralvidor.Essentials.Smart
{
	public enum SDCardState : byte
	{
		SD_UNKNOWN = byte.MaxValue,
		SD_UNSUPPORTED = 254,
		SD_CLOSED = 0,
		SD_OPEN = 1,
		SD_WRITING = 2,
		SD_CLOSE = 3,
		SD_ERR = 4,
		SD_ABORT = 5,
		SD_CYCLED = 6
	}
}
