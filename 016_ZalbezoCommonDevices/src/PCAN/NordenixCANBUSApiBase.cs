using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Threading;
using Peak.Can.Basic;
using Zalbezo.Common.DataTypes.Devices.Nordenix;
using Zalbezo.Common.PCAN;

namespace Zalbezo.Common.Devices.Nordenix
{
    /// <summary>
    /// The Nordenix CAN protocol over one PCAN interface. A 29-bit identifier holds the direction (bit 24, set when
    /// a device answers the host), the device type (bits 16-23), its serial (bits 8-15) and the message type (bits
    /// 0-7). Opening the interface identifies the devices on the bus.
    /// </summary>
    public class NordenixCANBUSApiBase
    {
        private const uint Slave2HostBit = 1u << 24;
        private const int IdentifyAnswerTimeMs = 50;
        private const int ReceiveTimeoutMs = 100;

        private readonly PcanBus _bus;

        public List<NordenixDevice> ConnectedDevices { get; }

        public NordenixCANBUSApiBase(ushort pcanHandle)
        {
            _bus = new PcanBus(pcanHandle);
            try
            {
                ConnectedDevices = _identifyDevices();
            }
            catch
            {
                _bus.Release();
                throw;
            }
        }

        /// <summary>Handles of the PCAN interfaces that have an adapter attached.</summary>
        public static List<ushort> GetOnlinePcanInterfaces()
        {
            return PcanBus.GetAvailableChannels();
        }

        /// <summary>
        /// Broadcasts Identify and collects the answers; the first byte of an answer holds the firmware version.
        /// </summary>
        private List<NordenixDevice> _identifyDevices()
        {
            _bus.Write(_encodeId(false, NordenixDeviceType.Host, 0, (byte)CANBusMessageTypes.Identify), new byte[8]);
            var devices = new List<NordenixDevice>();
            var watch = Stopwatch.StartNew();
            while (watch.ElapsedMilliseconds < IdentifyAnswerTimeMs)
            {
                if (!_bus.TryRead(out var message, out _))
                {
                    Thread.Sleep(1);
                    continue;
                }
                var header = DecodeHeader(message.ID);
                if (!header.Slave2Host) throw new Exception("Not a Slave message.");
                if (header.MessageType != CANBusMessageTypes.Identify)
                    throw new Exception("Invalid Message Type received. Is the device powered on?");
                devices.Add(new NordenixDevice
                {
                    Type = header.ModuleType,
                    Serial = header.Serial,
                    FirmwareVersion = message.DATA[0].ToString()
                });
            }
            return devices;
        }

        private static uint _encodeId(bool slave2Host, NordenixDeviceType type, byte serial, byte messageType)
        {
            return (slave2Host ? Slave2HostBit : 0) | ((uint)type << 16) | ((uint)serial << 8) | messageType;
        }

        public static NordenixExtendedHeader DecodeHeader(uint id)
        {
            return new NordenixExtendedHeader
            {
                Slave2Host = (id & Slave2HostBit) != 0,
                ModuleType = (NordenixDeviceType)((id >> 16) & 0xFF),
                Serial = (byte)((id >> 8) & 0xFF),
                MessageType = (CANBusMessageTypes)(id & 0xFF)
            };
        }

        /// <summary>Sends an 8-byte frame to the device, then waits waitMs so it can act on it.</summary>
        public void SendMessage(NordenixDevice device, CANBusMessageTypes messageType, byte[] data, int waitMs = 1)
        {
            SendMessage(device, (byte)messageType, data, waitMs);
        }

        public void SendMessage(NordenixDevice device, byte messageType, byte[] data, int waitMs = 1)
        {
            _bus.Write(_encodeId(false, device.Type, device.Serial, messageType), data);
            if (waitMs > 0) Thread.Sleep(waitMs);
        }

        /// <summary>
        /// Next frame that this device sent; frames of other devices are dropped. When none arrives in time the frame
        /// is empty and its header type is None.
        /// </summary>
        public TPCANMsg ReceiveSingleMessageFromDevice(NordenixDevice device, out NordenixExtendedHeader header, out TPCANTimestamp timestamp)
        {
            var watch = Stopwatch.StartNew();
            while (watch.ElapsedMilliseconds < ReceiveTimeoutMs)
            {
                if (!_bus.TryRead(out var message, out timestamp))
                {
                    Thread.Sleep(1);
                    continue;
                }
                header = DecodeHeader(message.ID);
                if (!header.Slave2Host) throw new Exception("Not a Slave message.");
                if (header.ModuleType == device.Type && header.Serial == device.Serial) return message;
            }
            header = new NordenixExtendedHeader { MessageType = CANBusMessageTypes.None };
            timestamp = new TPCANTimestamp();
            return new TPCANMsg { DATA = new byte[8] };
        }

        public void Release()
        {
            _bus.Release();
        }
    }
}
