/*
 * Declares one method that returns a battery reading as an int.
 */
namespace Ralvidor.Essentials.Smart
{
	public interface IInfoBoxBatteryState
	{
		int GetBatteryPercent();
	}
}
