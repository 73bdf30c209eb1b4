/*
 * Serves fixed, in-memory device chains instead of probing PCAN hardware, except for QCheck
 * discovery, which uses the real QCheckDevice lookup. AddDevice2 and RemoveDevice2 change the EEG
 * list, and its count also serves as the number of online interfaces. Each call to
 * GetConnectedStimulationDevices flips the stimulation list between three and four chains, so a
 * poller sees a device appear and disappear on alternate calls. Results come back through DeepCopy
 * rather than as the stored lists.
 */
using System;
using System.Collections.Generic;
using Zalbezo.Common.DataTypes.Devices.Nordenix;

namespace Zalbezo.Common.Devices.Nordenix
{
    /// <summary>
    /// This class is responsible of choosing the connected device type
    /// </summary>
    public class NordenixGetSimConnections : INordenixGetConnections
    {
        private DateTime LastChangeTime { get; set; }

        /// <summary>
        /// EEG chains on handles 0x0051 and 0x0052, each holding one AtlantisX_A device, with
        /// serials 1 and 2.
        /// </summary>
        private NordenixDeviceChain Device1 = new NordenixDeviceChain
        {
            InterfaceHandle = 0x0051,
            Devices = new List<NordenixDevice> { new NordenixDevice { Type = NordenixDeviceType.AtlantisX_A, Serial=1} }
            
        }; 
        private NordenixDeviceChain Device2 = new NordenixDeviceChain
        {
            InterfaceHandle = 0x0052,
            Devices = new List<NordenixDevice> { new NordenixDevice { Type = NordenixDeviceType.AtlantisX_A, Serial = 2 } }

        };

        /// <summary>
        /// XPulse_B chains: serials 1 and 2 are on handle 0x0051, serials 3 and 4 on 0x0052.
        /// </summary>
        private NordenixDeviceChain StimulationDevice1 = new NordenixDeviceChain
        {
            InterfaceHandle = 0x0051,
            Devices = new List<NordenixDevice> {new NordenixDevice {Type = NordenixDeviceType.XPulse_B, Serial = 1}}

        };
        private NordenixDeviceChain StimulationDevice2 = new NordenixDeviceChain
        {
            InterfaceHandle = 0x0051,
            Devices = new List<NordenixDevice> { new NordenixDevice { Type = NordenixDeviceType.XPulse_B, Serial = 2 } }

        };
        private NordenixDeviceChain StimulationDevice3 = new NordenixDeviceChain
        {
            InterfaceHandle = 0x0052,
            Devices = new List<NordenixDevice> { new NordenixDevice { Type = NordenixDeviceType.XPulse_B, Serial = 3 } }

        };
        private NordenixDeviceChain StimulationDevice4 = new NordenixDeviceChain
        {
            InterfaceHandle = 0x0052,
            Devices = new List<NordenixDevice> { new NordenixDevice { Type = NordenixDeviceType.XPulse_B, Serial = 4 } }

        };
        private NordenixDeviceChain StimulationDevice5 = new NordenixDeviceChain
        {
            InterfaceHandle = 0x0051,
            Devices = new List<NordenixDevice> { new NordenixDevice { Type = NordenixDeviceType.Genesis_D, Serial = 1 } }

        };
        private NordenixDeviceChain StimulationDevice6 = new NordenixDeviceChain
        {
            InterfaceHandle = 0x0051,
            Devices = new List<NordenixDevice> { new NordenixDevice { Type = NordenixDeviceType.Genesis_D, Serial = 2 } }

        };
        private NordenixDeviceChain StimulationDevice7 = new NordenixDeviceChain
        {
            InterfaceHandle = 0x0052,
            Devices = new List<NordenixDevice> { new NordenixDevice { Type = NordenixDeviceType.Genesis_D, Serial = 3 } }

        };
        private NordenixDeviceChain StimulationDevice8 = new NordenixDeviceChain
        {
            InterfaceHandle = 0x0052,
            Devices = new List<NordenixDevice> { new NordenixDevice { Type = NordenixDeviceType.Genesis_D, Serial = 4 } }

        };

        /// <summary>
        /// Starts with StimulationDevice1, 3 and 4; only StimulationDevice2 is ever inserted.
        /// </summary>
        private readonly NordenixDeviceChainList NordenixStimulationDeviceChains = new NordenixDeviceChainList();
        /// <summary>
        /// Shared by GetConnectedEEGDevices and NumberOfOnlinePcanInterfaces.
        /// </summary>
        private readonly NordenixDeviceChainList NordenixDeviceChains = new NordenixDeviceChainList();

        /// <summary>
        /// Simulated EEG list starts with Device1 and Device2, the stimulation list with three chains.
        /// </summary>
        public NordenixGetSimConnections() 
        {
            NordenixDeviceChains.Add(Device1);
            NordenixDeviceChains.Add(Device2);
            NordenixStimulationDeviceChains.Add(StimulationDevice1);
            NordenixStimulationDeviceChains.Add(StimulationDevice3);
            NordenixStimulationDeviceChains.Add(StimulationDevice4);
        }

        public void AddDevice2()
        {
            // Appends without checking whether Device2 is already present, so two calls list it
            // twice.
            NordenixDeviceChains.Add(Device2);
        }

        public void RemoveDevice2()
        {
            // Removes whatever sits at index 1, which is Device2 only while the list still starts
            // with Device1, Device2.
            NordenixDeviceChains.RemoveAt(1);
        }

        public void AddStimulationDevice()
        {
            // Index 1 puts StimulationDevice2 between StimulationDevice1 and StimulationDevice3,
            // giving serials 1 to 4 in order.
            NordenixStimulationDeviceChains.Insert(1, StimulationDevice2);
        }

        public void RemoveStimulationDevice()
        {
            // Removes index 1, which after AddStimulationDevice holds StimulationDevice2.
            NordenixStimulationDeviceChains.RemoveAt(1);
        }

        public int NumberOfOnlinePcanInterfaces()
        {
            // Counts EEG chains, so AddDevice2 and RemoveDevice2 change it while the stimulation
            // list does not.
            return NordenixDeviceChains.Count;
        }

        public NordenixDeviceChainList GetConnectedEEGDevices(int maxDeviceCount)
        {
            return NordenixDeviceChains.DeepCopy();
        }

        /// <summary>
        /// Not simulated: uses the same discovery as NordenixGetConnections.
        /// </summary>
        public NordenixDeviceChainList GetConnectedQCheckDevices()
        {
            return QCheckDevice.GetConnectedQCheckDevices();
        }

        public NordenixDeviceChainList GetConnectedStimulationDevices(int maxDeviceCount)
        {
            // Toggle: the list starts with 3 chains, so the first call inserts StimulationDevice2
            // and returns 4 chains, the second removes it and returns 3, and so on. Each call
            // changes the stored list as a side effect.
            if (NordenixStimulationDeviceChains.Count > 3)
                RemoveStimulationDevice();
            else
                AddStimulationDevice();

            return NordenixStimulationDeviceChains.DeepCopy();
        }
    }
}
