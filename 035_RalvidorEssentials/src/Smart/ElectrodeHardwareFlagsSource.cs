/*
 * Int-backed codes 0 to 4; Forced is zero and so is the default value.
 */
namespace Ralvidor.Essentials.Smart
{
	public enum ElectrodeHardwareFlagsSource
	{
		Forced = 0,
		PrepareInputStart = 1,
		PrepareInputStop = 2,
		Event = 3,
		Start = 4
	}
}
