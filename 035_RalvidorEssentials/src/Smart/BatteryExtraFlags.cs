/*
 * Battery values None = 0, 1 and 2 are separate bits, so they can be OR-combined.
 */
namespace Ralvidor.Essentials.Smart
{
	public enum BatteryExtraFlags
	{
		None = 0,
		ExternalPower = 1,
		Charging = 2
	}
}
