/*
 * Int-backed Wi-Fi security codes 0 to 5, with UNKNOWN as the zero default.
 */
namespace Ralvidor.Essentials.Smart
{
	public enum WifiSecurityType
	{
		UNKNOWN = 0,
		OPEN = 1,
		WEP = 2,
		WPA1 = 3,
		WPA1_WPA2 = 4,
		WPA2 = 5
	}
}
