/*
 * Declares one method that returns a WifiSettings instance.
 */
namespace Ralvidor.Essentials.Smart
{
	public interface IInfoBoxSettings
	{
		WifiSettings GetWifiSettings();
	}
}
