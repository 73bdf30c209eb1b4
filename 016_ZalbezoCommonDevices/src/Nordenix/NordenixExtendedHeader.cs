/*
 * Holds the decoded fields of a Nordenix CAN header: the direction flag, module type, one-byte
 * serial and message type.
 */
using Zalbezo.Common.DataTypes.Devices.Nordenix;

namespace Zalbezo.Common.Devices.Nordenix
{
    public class NordenixExtendedHeader
    {
        public bool Slave2Host { get; set; }

        public NordenixDeviceType ModuleType { get; set; }

        public byte Serial { get; set; }

        public CANBusMessageTypes MessageType { get; set; }
    }
}
