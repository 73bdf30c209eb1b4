/*
 * Int-backed stop causes whose values 0 to 4 match the same-named SmartRecordStopCauses members.
 */
namespace Ralvidor.Essentials.Smart
{
	public enum StopCause
	{
		STOP_TIME_LIMIT = 0,
		STOP_DISK_FULL = 1,
		STOP_BATTERY_LOW = 2,
		STOP_POWER_OFF = 3,
		STOP_EXTERNAL_POW = 4
	}
}
