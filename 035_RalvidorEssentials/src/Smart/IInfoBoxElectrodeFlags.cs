/*
 * Declares one method that returns a byte-backed ElectrodeHardwareFlags value.
 */
namespace Ralvidor.Essentials.Smart
{
	public interface IInfoBoxElectrodeFlags
	{
		ElectrodeHardwareFlags GetElectrodeFlags();
	}
}
