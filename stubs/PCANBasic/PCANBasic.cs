// Stand-in for the PCAN-Basic driver (Peak.Can.Basic): a driver with no CAN adapter attached. Every channel reports
// itself unavailable, initialising one finds no hardware, and reading or writing an uninitialised channel fails.
namespace Peak.Can.Basic
{
    public enum TPCANStatus : uint
    {
        PCAN_ERROR_OK = 0x00000,
        PCAN_ERROR_QRCVEMPTY = 0x00020,
        PCAN_ERROR_ILLHW = 0x01400,
        PCAN_ERROR_INITIALIZE = 0x40000
    }

    public enum TPCANBaudrate : ushort
    {
        PCAN_BAUD_500K = 0x001C
    }

    public enum TPCANParameter : byte
    {
        PCAN_CHANNEL_CONDITION = 0x0D
    }

    public enum TPCANMessageType : byte
    {
        PCAN_MESSAGE_STANDARD = 0x00,
        PCAN_MESSAGE_EXTENDED = 0x02
    }

    /// <summary>One CAN frame: identifier, frame type, data length and up to 8 data bytes.</summary>
    public struct TPCANMsg
    {
        public uint ID;
        public TPCANMessageType MSGTYPE;
        public byte LEN;
        public byte[] DATA;
    }

    /// <summary>Receive time of a frame: milliseconds, their 32-bit overflows and the microseconds within.</summary>
    public struct TPCANTimestamp
    {
        public uint millis;
        public ushort millis_overflow;
        public ushort micros;
    }

    public static class PCANBasic
    {
        public const ushort PCAN_USBBUS1 = 0x51;
        public const ushort PCAN_USBBUS2 = 0x52;
        public const ushort PCAN_USBBUS3 = 0x53;
        public const ushort PCAN_USBBUS4 = 0x54;
        public const ushort PCAN_USBBUS5 = 0x55;
        public const ushort PCAN_USBBUS6 = 0x56;
        public const ushort PCAN_USBBUS7 = 0x57;
        public const ushort PCAN_USBBUS8 = 0x58;

        public const uint PCAN_CHANNEL_UNAVAILABLE = 0x00;
        public const uint PCAN_CHANNEL_AVAILABLE = 0x01;

        /// <summary>No adapter: no channel can be initialised, so none can be read, written or released.</summary>
        public static TPCANStatus Initialize(ushort channel, TPCANBaudrate baudrate) => TPCANStatus.PCAN_ERROR_ILLHW;

        public static TPCANStatus Uninitialize(ushort channel) => TPCANStatus.PCAN_ERROR_INITIALIZE;

        public static TPCANStatus Read(ushort channel, out TPCANMsg message, out TPCANTimestamp timestamp)
        {
            message = new TPCANMsg { DATA = new byte[8] };
            timestamp = new TPCANTimestamp();
            return TPCANStatus.PCAN_ERROR_INITIALIZE;
        }

        public static TPCANStatus Write(ushort channel, ref TPCANMsg message) => TPCANStatus.PCAN_ERROR_INITIALIZE;

        /// <summary>Only the channel condition is asked for: no adapter, so every channel is unavailable.</summary>
        public static TPCANStatus GetValue(ushort channel, TPCANParameter parameter, out uint value, uint bufferLength)
        {
            value = PCAN_CHANNEL_UNAVAILABLE;
            return TPCANStatus.PCAN_ERROR_OK;
        }
    }
}
