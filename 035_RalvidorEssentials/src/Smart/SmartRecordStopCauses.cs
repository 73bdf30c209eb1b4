/*
 * Byte stop causes 0 to 5; STOP_NOT_DETECTED is 255, so a zero byte reads as STOP_TIME_LIMIT.
 */
namespace Ralvidor.Essentials.Smart
{
	public enum SmartRecordStopCauses : byte
	{
		STOP_NOT_DETECTED = byte.MaxValue,
		STOP_TIME_LIMIT = 0,
		STOP_DISK_FULL = 1,
		STOP_BATTERY_LOW = 2,
		STOP_POWER_OFF = 3,
		STOP_EXTERNAL_POW = 4,
		STOP_COMMAND = 5
	}
}
