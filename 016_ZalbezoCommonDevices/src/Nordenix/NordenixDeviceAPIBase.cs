/*
 * Finds the devices of the requested types on one PCAN handle and offers request/reply helpers for
 * them. The constructor keeps, in their original order, each device from ConnectedDevices whose
 * type is requested; every iDevice argument is a position in that filtered list. Register and
 * EEPROM reads send a 16-bit address in payload bytes 2-3, wait 3 ms, read one reply and return
 * its DATA[4], throwing when the reply type is wrong. EEPROM data is read once per device and then
 * cached. The static discovery method builds a short-lived instance per online interface and
 * collects the types and serials it finds.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Zalbezo.Common.DataTypes.Devices.Nordenix;
using Zalbezo.Common.PCAN;

namespace Zalbezo.Common.Devices.Nordenix
{
    public class NordenixDeviceAPIBase : NordenixCANBUSApiBase
    {
        public List<NordenixDevice> ConnectedRequestedDevices { get; }
        protected readonly List<NordenixDeviceType> RequestedDeviceTypes;
        /// <summary>
        /// Holds one cache slot per entry of ConnectedRequestedDevices, sized in the constructor;
        /// an empty slot means that device has not been read yet.
        /// </summary>
        private readonly NFDeviceEEPROMData[] _eepromData; 

        public NFDeviceEEPROMData GetEEPROMData(int iDevice)
        {
            // The ??= pattern reads the EEPROM only on the first call for each index; an index out
            // of range throws from the array.
            return _eepromData[iDevice] ?? (_eepromData[iDevice] = _readEEPROMData(iDevice));
        }

        private NFDeviceEEPROMData _readEEPROMData(int iDevice)
        {
            var serialLow = _readEEPROMData(iDevice, 0x0);
            var serialHigh = _readEEPROMData(iDevice, 0x2);
            // Takes EEPROM byte 2 as the high byte and byte 0 as the low byte, e.g. 0x12 and 0x34
            // give 0x1234 = 4660; byte 1 holds the PCB version. Three round trips of at least 3 ms
            // each.
            var serial = (serialHigh * 0x100) + serialLow;
            
            var pcbVersion = _readEEPROMData(iDevice, 0x1);

            return new NFDeviceEEPROMData
            {
                Serial = serial,
                PCBVersion = pcbVersion
            };
        }

        // ReSharper disable once IdentifierTypo
        private byte _readEEPROMData(int iDevice, int address)
        {
            var bytes = BitConverter.GetBytes(address);
            var data = new byte[8];
            // On little-endian hosts bytes[0] is the low byte, so the address goes out high byte
            // first: 0x0102 puts 0x01 in data[2] and 0x02 in data[3].
            data[2] = bytes[1];
            data[3] = bytes[0];
            SendMessage(ConnectedRequestedDevices[iDevice], CANBusMessageTypes.EEPROMRead, data);
            // Blocks the thread, whereas GetRegisterData awaits the same 3 ms.
            Thread.Sleep(3); // wait for answer.
            var recBytesChar = ReceiveSingleMessageFromDevice(ConnectedRequestedDevices[iDevice], out var header, out _);

            if (header.MessageType == CANBusMessageTypes.ReadEEPROMData)
            {
                return recBytesChar.DATA[4];
            }
            throw new Exception("unexpected message");
        }
        /// <summary>
        /// Uses the same request layout as the EEPROM read, with GetRegisterData as the request
        /// type and SendRegisterData as the expected reply.
        /// </summary>
        protected async Task<byte> GetRegisterData(int iDevice, int address)
        {
            var bytes = BitConverter.GetBytes(address);
            var data = new byte[8];
            data[2] = bytes[1];
            data[3] = bytes[0];
            SendMessage(ConnectedRequestedDevices[iDevice], CANBusMessageTypes.GetRegisterData, data);
            await Task.Delay(3);

            var recBytesChar = ReceiveSingleMessageFromDevice(ConnectedRequestedDevices[iDevice], out var header, out _);

            return header.MessageType == CANBusMessageTypes.SendRegisterData 
                ? recBytesChar.DATA[4] 
                : throw new Exception("unexpected message");
        }

        public NordenixDeviceType GetDeviceType(int iDevice)
        {
            return ConnectedRequestedDevices[iDevice].Type;
        }

        public byte GetSelectedDeviceSerial(int iDevice)
        {
            return ConnectedRequestedDevices[iDevice].Serial;
        }
        
        /// <summary>
        /// Protected, so only subclasses and the static discovery method in this class can create
        /// instances.
        /// </summary>
        protected NordenixDeviceAPIBase(ushort pcanHandle, List<NordenixDeviceType> requestedDeviceTypes) : base(pcanHandle)
        {
            RequestedDeviceTypes = requestedDeviceTypes;
            ConnectedRequestedDevices = new List<NordenixDevice>();
            foreach (var device in ConnectedDevices)
            {
                foreach (var requestedDeviceType in requestedDeviceTypes)
                {
                    if (device.Type != requestedDeviceType) continue;
                    ConnectedRequestedDevices.Add(device);
                    // The break stops a device from being added twice when its type appears more
                    // than once in the requested list.
                    break;
                }
            }

            if (ConnectedRequestedDevices.Count <= 0)
            {
                // A caller gets no reference to an object whose constructor throws, so this is the
                // only place Release can run for it. The message text is matched during discovery,
                // so changing it changes which interfaces are skipped.
                Release();
                throw new Exception("No device from the requested type found");
            }
            _eepromData = new NFDeviceEEPROMData[ConnectedRequestedDevices.Count];
        }

        /// <summary>
        /// Probes at most maxDeviceCount online interfaces (the cap counts interfaces, not devices)
        /// and returns one chain per interface with matches, in interface order. Returns null when
        /// no interface is online, when maxDeviceCount is 0 or less, or when no interface yields a
        /// match.
        /// </summary>
        public static NordenixDeviceChainList GetConnectedRequestedDevicesOnAllInterfaces(int maxDeviceCount, List<NordenixDeviceType> requestedDeviceTypes)
        {
            var pcanHandles = GetOnlinePcanInterfaces();
            var numHandles = pcanHandles?.Count ?? 0;
            if (numHandles > maxDeviceCount) numHandles = maxDeviceCount;
            if (numHandles <= 0) return null;
            NordenixDeviceChainList ret = null;
            for (var i = 0; i < numHandles; ++i) {
                NordenixDeviceAPIBase pcanProbe = null;
                try
                {
                    pcanProbe = new NordenixDeviceAPIBase(pcanHandles[i], requestedDeviceTypes);
                }
                catch (Exception ex)
                {
                    // These messages, compared case-insensitively, or any message containing "bus
                    // error", make discovery skip the interface; every other exception propagates
                    // and ends discovery.
                    if (ex.Message.Equals("Invalid Message Type received. Is the device powered on?", StringComparison.InvariantCultureIgnoreCase) ||
                        ex.Message.Equals("Not a Slave message.", StringComparison.InvariantCultureIgnoreCase) ||
                        ex.Message.Equals("No device from the requested type found", StringComparison.InvariantCultureIgnoreCase) ||
                        ex.Message.ToLower().Contains("bus error"))
                    {
                        continue;
                    }
                    throw;
                }
                finally
                {
                    // The relevant devices are found
                    if (pcanProbe != null)
                    {
                        // The finally block also runs on continue and on rethrow, but pcanProbe is
                        // still null then, so only successful probes add a chain.
                        ret = ret ?? new NordenixDeviceChainList(numHandles);
                        // New NordenixDevice objects carry only type and serial, so the result
                        // keeps no reference to the probe's device list.
                        var found = new List<NordenixDevice>(pcanProbe.ConnectedRequestedDevices.Count);
                        for (var iDevice = 0; iDevice < pcanProbe.ConnectedRequestedDevices.Count; ++iDevice)
                        {
                            found.Add(new NordenixDevice
                            {
                                Type = pcanProbe.GetDeviceType(iDevice),
                                Serial = pcanProbe.GetSelectedDeviceSerial(iDevice)
                            });
                        }
                        ret.Add(new NordenixDeviceChain
                        {
                            InterfaceHandle = pcanHandles[i],
                            Devices = found
                        });
                        pcanProbe.Release(); // Release the relevant interface but don't disconnect
                    }
                }
            }
            return ret;
        }
    }
}
