using System;
using System.Collections.Generic;
using Peak.Can.Basic;

namespace Zalbezo.Common.PCAN
{
    /// <summary>
    /// One PCAN-Basic channel (a USB CAN adapter) at the bus rate of the Nordenix devices; frames carry extended
    /// identifiers.
    /// </summary>
    public class PcanBus
    {
        private static readonly ushort[] UsbChannels =
        {
            PCANBasic.PCAN_USBBUS1, PCANBasic.PCAN_USBBUS2, PCANBasic.PCAN_USBBUS3, PCANBasic.PCAN_USBBUS4,
            PCANBasic.PCAN_USBBUS5, PCANBasic.PCAN_USBBUS6, PCANBasic.PCAN_USBBUS7, PCANBasic.PCAN_USBBUS8
        };

        public ushort Handle { get; }

        /// <summary>Throws a "bus error" when the channel can't be opened, which the device probes skip.</summary>
        public PcanBus(ushort handle)
        {
            Handle = handle;
            var status = PCANBasic.Initialize(handle, TPCANBaudrate.PCAN_BAUD_500K);
            if (status != TPCANStatus.PCAN_ERROR_OK)
                throw new Exception($"PCAN bus error on channel 0x{handle:X2}: {status}");
        }

        /// <summary>The USB channels that have an adapter attached and free.</summary>
        public static List<ushort> GetAvailableChannels()
        {
            var channels = new List<ushort>();
            foreach (var channel in UsbChannels)
            {
                if (PCANBasic.GetValue(channel, TPCANParameter.PCAN_CHANNEL_CONDITION, out var condition, sizeof(uint)) ==
                    TPCANStatus.PCAN_ERROR_OK && (condition & PCANBasic.PCAN_CHANNEL_AVAILABLE) != 0)
                {
                    channels.Add(channel);
                }
            }
            return channels;
        }

        public void Write(uint id, byte[] data)
        {
            var message = new TPCANMsg
            {
                ID = id,
                MSGTYPE = TPCANMessageType.PCAN_MESSAGE_EXTENDED,
                LEN = (byte)Math.Min(data.Length, 8),
                DATA = new byte[8]
            };
            Array.Copy(data, message.DATA, message.LEN);
            var status = PCANBasic.Write(Handle, ref message);
            if (status != TPCANStatus.PCAN_ERROR_OK)
                throw new Exception($"PCAN bus error on channel 0x{Handle:X2}: {status}");
        }

        /// <summary>False when no frame is waiting; a bus fault throws.</summary>
        public bool TryRead(out TPCANMsg message, out TPCANTimestamp timestamp)
        {
            var status = PCANBasic.Read(Handle, out message, out timestamp);
            if (status == TPCANStatus.PCAN_ERROR_QRCVEMPTY) return false;
            if (status != TPCANStatus.PCAN_ERROR_OK)
                throw new Exception($"PCAN bus error on channel 0x{Handle:X2}: {status}");
            return true;
        }

        public void Release()
        {
            PCANBasic.Uninitialize(Handle);
        }
    }
}
