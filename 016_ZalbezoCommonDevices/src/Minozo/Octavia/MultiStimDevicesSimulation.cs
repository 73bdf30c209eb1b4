/*
 * Simulates a multi-chain stimulator without hardware. Connect only sets the connected flag,
 * GetDevices returns a fixed two-chain list, and the start and stop calls do no device work.
 * Generating is never assigned here, and the base Start and StopBase are not called.
 */
using System.Collections.Generic;
using Zalbezo.Common.DataTypes.Devices.Nordenix;
using Zalbezo.CoreUtils.Helpers;

namespace Zalbezo.Common.Devices.Minozo.Octavia
{
    public class MultiStimDevicesSimulation : MultiStimDevicesBase, IMultiDeviceStim
    {

        public void Dispose()
        {
            DisposeBase();
        }

        public void Connect()
        {
            ConnectedToCANInterface = true;
        }

        public NordenixDeviceChainList GetDevices()
        {
            // Before Connect this returns null rather than an empty list.
            if (!ConnectedToCANInterface) return null;
            // Returns two chains, at handles 0x51 and 0x52, each with devices of serial 1 and 2.
            // The first chain holds an OctaviaV6p5 and a KarmaRx, and the second holds two
            // OctaviaV6p5 devices.
            var deviceList = new NordenixDeviceChainList
            {
                new NordenixDeviceChain
                {
                    InterfaceHandle = 0x51,
                    Devices = new List<NordenixDevice>
                    {
                        new NordenixDevice
                        {
                            Serial = 1,
                            Type = NordenixDeviceType.OctaviaV6p5
                        },
                        new NordenixDevice
                        {
                            Serial = 2,
                            Type = NordenixDeviceType.KarmaRx
                        }
                    }
                },

                new NordenixDeviceChain
                {
                    InterfaceHandle = 0x52,
                    Devices = new List<NordenixDevice>
                    {
                        new NordenixDevice
                        {
                            Serial = 1,
                            Type = NordenixDeviceType.OctaviaV6p5
                        },

                        new NordenixDevice
                        {
                            Serial = 2,
                            Type = NordenixDeviceType.OctaviaV6p5
                        }
                    }
                }
            };
            return deviceList;
        }

        public void StartOctavia(int iOctaviaDevice, OctaviaChannelSettings channelSettings)
        {
            // Only the disposal check runs. The channel settings are ignored.
            CheckDisposed();
        }

        /// <summary>
        /// Performs no checks at all, even after Dispose.
        /// </summary>
        public void StopOctavia(int iOctaviaDevice)
        {
        }
    }
}
