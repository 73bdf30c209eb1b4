/*
 * Declares identity getters: a short ID, a uint serial number and short firmware parts.
 */
namespace Ralvidor.Essentials.Smart
{
	public interface IInfoBoxDeviceIdentification
	{
		short GetID();

		uint GetSerialNumber();

		short GetFirmwareMajor();

		short GetFirmwareMinor();
	}
}
