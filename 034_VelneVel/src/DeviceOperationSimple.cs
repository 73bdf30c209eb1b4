/*
 * Runs one console session against a HAL device input. For each interface in a fixed list, IP and
 * then direct USB, it enumerates EEG devices and opens the first one found. It powers that device
 * on, identifies it, and prints its version, serial, firmware and status. It then sets the signal
 * type, referent mode and sampling frequency before passing the device and frequency to TestInput.
 * On the IP pass it first checks that the native SmartLowLevel library answers a call. The same
 * device object is reused for both interfaces, and each successful Open is followed by a Close
 * before the next interface is tried.
 */
using Ralvidor.Essentials;
using Ralvidor.Hardware;
using System;
using System.Collections.Generic;
using System.ComponentModel.Design;

namespace VelneVel
{
    //Simple device operation. Parameters are defauld, reading is not actually a process.
    public static partial class DeviceOperationSimple
    {
        /// <summary>
        /// Returns false only when the native library check fails on the IP pass. Every other
        /// outcome, including finding nothing or failing to open, ends with true after a key press.
        /// </summary>
        public static bool Launch(DeviceInput device)
        {
            List<ProtocolClassID> LookProtocols = new List<ProtocolClassID>();
            //Add IP protocol to the list.
            LookProtocols.Add(ProtocolClassID.IP);
        
            //Add Direct USB (WinUSB) protocol if you have installed only the WinUSB driver (TFP-2 8200 only)
            LookProtocols.Add(ProtocolClassID.USBN);

            // Order matters: IP is handled first, so a library failure returns before the USB
            // interface is ever enumerated.
            for (int i = 0; i < LookProtocols.Count; i++)
            {
                //Enumerating will returns devices detected for the current interface.
                ProtocolClassID protocol = LookProtocols[i];

                if (protocol == ProtocolClassID.IP)
                {
                    // The check is repeated once before giving up. Only a second failure prints
                    // the message, waits for a key and leaves the method.
                    if (SmartLowLevelWrapper.Check() == false)
                    {
                        if (SmartLowLevelWrapper.Check() == false)
                        {
                            Console.WriteLine("SmartLowLevel.DLL x64 compability and/or accessibility failed.");
                            Console.ReadKey();
                            return false;
                        }
                    }
                }

                Console.WriteLine("HAL. Enumerating devices. Interface: " + protocol + "...");
                List<DeviceDescription> devices = new List<DeviceDescription>();
                // The list is passed by reference, so the callee can replace it, and the result is
                // tested for null as well as for being empty below.
                device.Enumerate(HardwareClassID.EEG, protocol, ref devices);

                DeviceDescription selectedDevice = null;

                if (devices != null && devices.Count > 0)
                {
                    foreach (DeviceDescription device_ in devices)
                    {
                        Console.WriteLine("Detected: " + device_.ToString());
                        // Every detected device is printed, but only the first in enumeration
                        // order is kept for opening.
                        if (selectedDevice == null)
                        {
                            selectedDevice = device_;
                        }
                    }
                }
                else
                {
                    Console.WriteLine("Nothing detected.");
                }

                if (selectedDevice!=null)
                {
                    Console.Write("Opening...");
                    bool IsOpen = device.Open(selectedDevice);

                    if (IsOpen)
                    {
                        Console.WriteLine("Open OK");
                        Console.WriteLine("Transferring data...");
                        bool PowerOn = device.PowerOn();
                        if (PowerOn)
                        {
                            if(device.Identify(true))
                            {
                                Console.WriteLine("Identify OK");
                                Console.WriteLine("");
                                Console.WriteLine("Version: " + device.ActiveDeviceDescription.Resource.Version.ToString()
                                                  + "\nSerial: " + device.ActiveDeviceDescription.Resource.SerialNumber
                                                  + "\nFirmware: " + device.ActiveDeviceDescription.Resource.FirmwareVersionMajor.ToString() + "." + device.ActiveDeviceDescription.Resource.FirmwareVersionMinor.ToString());

                                // Status parameters are optional, so battery and card load are
                                // printed only when the description carries them.
                                if (device.ActiveDeviceDescription.ParamStatus != null)
                                {
                                    Console.WriteLine("Battery: " + device.ActiveDeviceDescription.ParamStatus.BatteryPercent.ToString() + "%" 
                                                    + "\nSDCard: " + device.ActiveDeviceDescription.ParamStatus.CardLoadPercent.ToString() + "%");
                                }
                                
                                Console.Write("Getting calibration...");
                                // From here on the resource is used as a multichannel resource.
                                // The signal type and test-signal settings are applied before
                                // referent modes and frequencies are queried.
                                Resource_MultiChannel resource = device.ActiveDeviceDescription.Resource as Resource_MultiChannel;//Yes it is a multichannel!
                                resource.DataType = InputDataType.DataSignal;//Let's see what is that
                                resource.TestSignal = false;//Let's turn it off
                                
                                List<ReferentOperationMode> opModes = resource.GetReferentOperationModeList();

                                Console.Write("Supported referents: ");
                                foreach (ReferentOperationMode om in opModes)
                                {
                                    Console.Write(om.ToString() + " ");
                                }
                                
                                Console.WriteLine();
                                // Takes the first listed referent mode, so the list must hold at
                                // least one entry.
                                resource.EmitterFactory.RefMode = opModes[0]; //Ok, let's say this first mode of referent switching.
                                Console.WriteLine("Selected: " + opModes[0].ToString());

                                // Frequencies are requested for the interface currently being
                                // tried.
                                List<double> freqList = resource.GetSamplingFrequencyList(protocol, false, false);
                                int freq;
                                Console.Write("Supported frequencies: ");
                                foreach (double item in freqList)
                                {
                                    Console.Write(item.ToString() + " ");
                                }
                                
                                Console.WriteLine();
                                // The cast truncates toward zero: a listed 1000.0 becomes 1000,
                                // but 62.5 would become 62.
                                freq = (int)freqList[0]; //Ok, let's take the first sampling frequency.
                                resource.EmitterFactory.SamplingFrequency = freq;
                                Console.WriteLine("Selected: " + freq.ToString());
                                //Read
                                TestInput(device, freq);
                            }
                            else
                            {
                                // The HAL error code is printed as eight hex digits, so code 26
                                // appears as 0000001A.
                                Console.WriteLine("Identify FAIL. Error " + ((int)device.HALError.Code).ToString("X8"));
                            }
                        }
                        else 
                        {
                            Console.WriteLine("PowerOn FAIL. Error " + ((int)device.HALError.Code).ToString("X8"));
                        }

                        // Reached whenever Open succeeded, whether PowerOn or Identify failed or
                        // the read finished, so the device is closed before the next interface is
                        // enumerated.
                        Console.WriteLine("Closing...");
                        device.Close(true);
                    }
                    else 
                    {
                        Console.WriteLine("Open FAIL. Error " + ((int)device.HALError.Code).ToString("X8"));
                    }
                }
            }

            // Waits for a key once both interfaces have been tried, then reports success whatever
            // was found.
            Console.WriteLine("Press any key...");
            Console.ReadKey();
            return true;
        }
    }
}
