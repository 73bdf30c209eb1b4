/*
 * Int-backed stimulator states 0 to 2; the default value is STIM_DISCONNECTED.
 */
namespace Ralvidor.Essentials.Smart
{
	public enum StimulatorState
	{
		STIM_DISCONNECTED = 0,
		STIM_CONNECTED = 1,
		STIM_CONFIGURED = 2
	}
}
