/*
 * Connects to the first S24 device found under either of two protocols, starts acquisition with a
 * chosen mode, sampling rate and reference, and streams the samples to a Lab Streaming Layer
 * outlet. Connect opens, powers on and identifies the device, then fills in its properties. Start
 * configures the multi-channel resource and runs a background task that calls _acquireData every
 * 40 ms. That task owns teardown: when it sees StopSignal or enough read failures, it stops and
 * closes the device, disposes the outlet and clears StartedFlag. StopAndDisconnect and Disconnect
 * only signal that task and wait, so the device, outlet and flags are shared between the caller's
 * thread and the task.
 */
using System;
using System.Collections.Generic;
using System.Net;
using System.Threading;
using System.Threading.Tasks;
using Ralvidor;
using Ralvidor.Essentials;
using Ralvidor.Hardware;
using VelneVel;
using Zalbezo.CoreUtils.Lsl;
using static Zalbezo.CoreUtils.Lsl.liblsl;
using Zalbezo.CoreUtils.Lsl.MetaData;
using Zalbezo.Common.DataTypes.Devices.Ralvidor;

namespace Zalbezo.Common.Devices.Ralvidor.LSLBased
{
    public abstract class RalvidorDeviceLSL : RalvidorDeviceLSLBase, IRalvidorLSL
    {
        /// <summary>
        /// Null until Connect, and null again after the acquisition task or Disconnect closes the
        /// device; Disconnect, Start and StopAndDisconnect treat null as not connected.
        /// </summary>
        private DeviceInput _device;
        /// <summary>
        /// Set by Connect and refreshed by Start; the acquisition task reads its buffer and emitter
        /// list on every poll.
        /// </summary>
        private Resource_MultiChannel _mResource;
        
        /// <summary>
        /// Converts each mode with a plain enum cast, so the result depends on the two enums
        /// sharing underlying numeric values; order and count are kept.
        /// </summary>
        private List<ReferenceMode> _toReferenceMode(List<ReferentOperationMode> modes)
        {
            var converted = new List<ReferenceMode>(modes.Count);
            foreach (var mode in modes)
            {
                converted.Add((ReferenceMode)mode);
            }
            return converted;
        }
        
        /// <summary>
        /// Returns false with a message on any failure and refuses to run while acquisition is
        /// active. On success, deviceProperties holds the version, serial, firmware, and the
        /// supported and default rates and references.
        /// </summary>
        public bool Connect(bool verbose, out RalvidorDeviceProperties deviceProperties)
        {
            deviceProperties = new RalvidorDeviceProperties();
            if (StartedFlag)
            {
                AddMessage("Already started. Stop and disconnect first.");
                return false;
            }
            _device = new DeviceInput();
            // Protocols are tried in this order, and the first one under which a device opens with
            // a multi-channel resource wins.
            List<ProtocolClassID> protocolList = new List<ProtocolClassID>
            {
                ProtocolClassID.SmartLowLevelC,
                ProtocolClassID.SmartCheck0
            };
            DeviceDescription deviceDescription = null;
            foreach (var protocol in protocolList)
            {
                // If the SmartLowLevel wrapper check fails, Connect gives up at once instead of
                // trying the next protocol.
                if (protocol== ProtocolClassID.SmartLowLevelC &&
                    (!SmartLowLevelWrapper.Check() && !SmartLowLevelWrapper.Check()))
                {
                    AddMessage("SmartLowLevel.DLL x64 compability and/or accessibility failed.");
                    return false;
                }
                List<DeviceDescription> deviceList = new List<DeviceDescription>();
                _device.Enumerate(HardwareClassID.S24, protocol, ref deviceList);
                if (deviceList != null && deviceList.Count > 0)
                {
                    // device list debug print if any
                    if (deviceList.Count > 0)
                    {
                        foreach (var device in deviceList)
                        {
                            if (verbose)
                            {
                                AddMessage($"Detected: {device.GetNameDescription()}");
                            }
                            // Only the first listed device is used; the others are only printed in
                            // verbose mode. deviceDescription is declared outside the protocol
                            // loop, so once it is set it is kept for later protocols.
                            if (deviceDescription == null)
                                deviceDescription = device;
                        }
                    }
                    if (deviceDescription != null)
                    {
                        if (!_device.Open(deviceDescription))
                        {
                            // The HAL error code is printed as eight hex digits, e.g. 255 shows as
                            // 000000FF.
                            AddMessage($"Open FAIL. Error {((int)_device.HALError.Code).ToString("X8")}");
                            return false;
                        }
                        if (!_device.PowerOn())
                        {
                            AddMessage($"PowerOn FAIL. Error {((int)_device.HALError.Code).ToString("X8")}");
                            return false;
                        }
                        if (!_device.Identify())
                        {
                            AddMessage($"Identify FAIL. Error {((int)_device.HALError.Code).ToString("X8")}");
                            return false;
                        }
                        deviceProperties.Version = _device.ActiveDeviceDescription.Resource.Version;
                        deviceProperties.SerialNumber = _device.ActiveDeviceDescription.Resource.SerialNumber;
                        // Firmware is built as "major.minor", e.g. 3 and 12 give "3.12".
                        deviceProperties.Firmware = _device.ActiveDeviceDescription.Resource.FirmwareVersionMajor
                                                    + "." + _device.ActiveDeviceDescription.Resource.FirmwareVersionMinor;
                        if (verbose)
                        {
                            AddMessage($"Version: {_device.ActiveDeviceDescription.Resource.Version}" +
                                       $", Serial: {_device.ActiveDeviceDescription.Resource.SerialNumber}" +
                                       $", Firmware: {_device.ActiveDeviceDescription.Resource.FirmwareVersionMajor}" +
                                       $"." + $"{_device.ActiveDeviceDescription.Resource.FirmwareVersionMinor}");
                            if (_device.ActiveDeviceDescription.ParamStatus != null)
                                AddMessage($"Battery: {_device.ActiveDeviceDescription.ParamStatus.BatteryPercent}%" +
                                           $"\nSDCard: {_device.ActiveDeviceDescription.ParamStatus.CardLoadPercent}%");
                        }
                            _mResource = _device.ActiveDeviceDescription.Resource as Resource_MultiChannel;
                        if (_mResource != null)
                        {
                            // Resets the resource to normal data with no test signal; Start sets
                            // both again from the requested mode.
                            _mResource.DataType = InputDataType.DataSignal;
                            _mResource.TestSignal = false;
                            List<ReferentOperationMode> refModes = _mResource.GetReferentOperationModeList();
                            if (verbose)
                            {
                                System.Text.StringBuilder stringBuilder = new System.Text.StringBuilder("Supported Refs: ");
                                foreach (var mode in refModes)
                                {
                                    stringBuilder.Append(mode + " ");
                                }
                                AddMessage(stringBuilder.ToString());
                            }
                            deviceProperties.SupportedReferenceTypes = _toReferenceMode(refModes);
                            deviceProperties.DefaultReferenceType = (ReferenceMode)_mResource.GetDefaultReferentOperationMode();
                            // The first reported reference mode and the first sampling rate become
                            // the active settings, while DefaultReferenceType comes from the
                            // device's own default, which can differ. Both lists are indexed at 0,
                            // so an empty list throws here.
                            _mResource.EmitterFactory.RefMode = refModes[0];
                            List<double> freqList = _mResource.GetSamplingFrequencyList(protocol, false);
                            if (verbose)
                            {
                                System.Text.StringBuilder stringBuilder = new System.Text.StringBuilder("Supported frequencies: ");
                                foreach (var freq in freqList)
                                {
                                    stringBuilder.Append(freq + " ");
                                }
                                AddMessage(stringBuilder.ToString());
                            }
                            deviceProperties.SupportedSamplingRates = freqList;
                            deviceProperties.DefaultSamplingRate = freqList[0];
                            _mResource.EmitterFactory.SamplingFrequency = freqList[0];
                            return true;
                        }
                        // A resource that is not multi-channel falls through to the next protocol.
                        AddMessage("mResource null");
                    }
                }
            }
            // Reached when no protocol yields both a device and a multi-channel resource.
            AddMessage("No Device Found.");
            return false;
        }

        /// <summary>
        /// While acquisition runs, closing is left to the acquisition task through
        /// StopAndDisconnect; otherwise the device is closed and released here.
        /// </summary>
        public void Disconnect()
        {
            if (_device == null)
            {
                AddMessage("Already disconnected?.");
                return;
            }
            if (StartedFlag)
            {
                StopAndDisconnect();
            }
            else
            {
                _device?.Close(true);
                _device = null;
            }
        }

        /// <summary>
        /// Requires a prior successful Connect. Failures are reported only through AddMessage,
        /// since the method returns nothing.
        /// </summary>
        public void Start(RalvidorMode ralvidorMode, double samplingFreq, ReferenceMode referenceMode)
        {
            if (_device == null)
            {
                AddMessage("Connect first.");
                return;
            }
            if (StartedFlag)
            {
                AddMessage("Already started.");
                return;
            }
            _mResource = _device.ActiveDeviceDescription.Resource as Resource_MultiChannel;
            if (_mResource == null)
            {
                AddMessage("Resource MultiChannel is null.");
                return;
            }
            Mode = ralvidorMode;
            SamplingRate = samplingFreq;
            // Impedance mode reads impedance instead of signal, and TestSignal mode turns on the
            // device test signal; any other mode reads normal data.
            _mResource.DataType = ralvidorMode == RalvidorMode.Impedance ? InputDataType.ImpedanceSignal : InputDataType.DataSignal;
            _mResource.TestSignal = ralvidorMode == RalvidorMode.TestSignal;
            // The reference is cast across enums by numeric value, as in _toReferenceMode.
            _mResource.EmitterFactory.RefMode = (ReferentOperationMode)referenceMode;
            _mResource.EmitterFactory.SamplingFrequency = samplingFreq;
            // Both extra-channel options are enabled in every mode.
            _mResource.EmitterFactory.SetExtraChannelConfigState(ExtraChannelConfig.SyncChannelsEnabled | ExtraChannelConfig.TestSignal, true);
            if (!_device.Start())
            {
                AddMessage(
                    $"Start FAIL. Error {((int)_device.HALError.Code).ToString("X8")} {((int)_device.HALError.CoreCode).ToString("X8")}");
                return;
            }
            // Polls every 40 ms until StopSignal is seen or _acquireData has failed five times.
            // failCount is never reset, so the five failures need not be consecutive.
            Task.Factory.StartNew(() =>
            {
                int failCount = 0;
                while (true)
                {
                    if (StopSignal)
                    {
                        // StopSignal is cleared here so that a later Start does not stop at once.
                        StopSignal = false;
                        break;
                    }
                    if (!_acquireData())
                    {
                        failCount++;
                        if (failCount >= 5) break;
                    }
                    Thread.Sleep(40);
                }
                // Teardown runs on this task after its last read. StartedFlag is cleared last, and
                // StopAndDisconnect waits for that.
                _device.Stop();
                _device.Close(true);
                _device = null;
                Outlet?.Dispose();
                Outlet = null;
                StartedFlag = false;
                AddMessage("Acquisition ended.");
            });
            StartedFlag = true;
        }

        /// <summary>
        /// Runs one poll: scan, grab the ready ticks, convert them into a ticks × emitters array,
        /// then either raise ImpedanceEvent or push the chunk to the outlet. Returns false only
        /// when the scan or grab fails; a null impedance array in impedance mode throws instead.
        /// </summary>
        private bool _acquireData()
        {
            // A tick-miss left from the previous poll is reset to success so that it does not
            // block this read.
            if (_device.HALError.CoreCode == HALCoreErrorCode.Buffer_TICK_MISS)
            {
                _device.HALError.Assign(_device.ActiveDeviceDescription, HALErrorCode.Success);
                AddMessage("Tick miss error skipped");
            }
            // 1) Scan
            if (!_device.Scan())
            {
                AddMessage($"Scan FAIL. Error {((int)_device.HALError.Code).ToString("X8")} {((int)_device.HALError.CoreCode).ToString("X8")}");
                return false;
            }
            // 2) Acquire to internal HAL buffer
            if (!_device.Grab(_mResource.DataBuffer.TicksReady))
            {
                AddMessage($"Grab FAIL. Error {((int)_device.HALError.Code).ToString("X8")} {((int)_device.HALError.CoreCode).ToString("X8")}");
                return false;
            }
            // 3) Scan sample data
            int ticks = _mResource.DataBuffer.TicksReceived;
            int nExternalInputChannels = _mResource.InputHardwareChannelCountExternal;
            int emitterCount = _mResource.EmitterFactory.EmitterCount;
            // One column per emitter in enumeration order; an emitter without a hardware channel
            // keeps a zero column.
            double[,] data = new double[ticks, emitterCount];
            int currEmitterInd = 0;
            List<Tuple<string, double>> impedances =
                new List<Tuple<string, double>>(emitterCount);
            foreach (var emitterDescription in _mResource.EmitterFactory)
            {
                int dataIndex = emitterDescription.HardwareIndex;
                // currEmitterInd still advances, so later emitters stay aligned with the channel
                // labels built below.
                if (dataIndex < 0) { currEmitterInd++; continue; }
                int ch = dataIndex;
                if (dataIndex >= 0)
                {
                    for (long i = 0L; i < ticks; i++)
                    {
                        // DataOut is interleaved tick by tick: with 24 external channels, tick 2
                        // of hardware channel 5 is at 2*24+5 = 53.
                        var raw = _mResource.DataBuffer.DataOut[i * nExternalInputChannels + ch];
                        // Unlike RalvidorDevice, no calibration or divide by 400 is applied here;
                        // values are only scaled by units per sample.
                        float converted = raw * emitterDescription.UnitsPerSample;
                        data[i, currEmitterInd] = converted;
                    }
                    // impedance
                    if (_mResource.ImpedanceArray!=null && Mode == RalvidorMode.Impedance)
                    {
                        // Impedance readings are looked up by emitter UID; an emitter with no
                        // entry is left out of the event list.
                        var impDescr = (_mResource.ImpedanceArray).GetElement(emitterDescription.UID);
                        if (impDescr != null)
                        {
                            impedances.Add(new Tuple<string, double>(emitterDescription.UID.ToString(), impDescr.ResultValue));
                        }
                    }
                    currEmitterInd++;
                }
            }
            // push to LSL
            if (Mode == RalvidorMode.Impedance)
            {
                if (_mResource.ImpedanceArray == null) throw new Exception("Impedance array is null");
                // In impedance mode no samples are pushed; only the UID/value pairs go to
                // subscribers.
                ImpedanceEvent?.Invoke(this, impedances);
            }
            else
            {
                // An empty grab returns success without creating the outlet or raising
                // DataAcquiredEvent.
                if (ticks <= 0)
                    return true;
                // The outlet is created on the first non-empty chunk and reused until the
                // acquisition task disposes it.
                if (Outlet == null)
                {
                    // '%' is replaced with a space in the stream name, and the source id joins a
                    // fixed prefix with this machine's host name.
                    var info = new StreamInfo(
                        _device.ActiveDeviceDescription.GetNameDescription().Replace('%', ' '), 
                        "EEG", emitterCount, SamplingRate, channel_format_t.cf_double64, "NFSuite_" + Dns.GetHostName());
                    EEGChannel[] eegChannelMetaData = new EEGChannel[emitterCount];
                    int m = 0;
                    // Labels come from the same emitter enumeration as the data columns, so label
                    // m names column m.
                    foreach (var emitterDescription in _mResource.EmitterFactory)
                    {
                        eegChannelMetaData[m] = new EEGChannel()
                        {
                            Label = emitterDescription.UID.ToString(),
                            Unit = "microvolts"
                        };
                        m++;
                    }
                    // Reference, manufacturer, precision and lag are fixed values; only the model
                    // comes from the device, through its driver name.
                    var lslEEGMetaData = new LSLEEGMetaData()
                    {
                        Reference = new Reference()
                        {
                            Label = "A1A2",
                            CommonAverage = "No",
                            Substracted = "Yes"
                        },
                        Acquisition = new Acquisition()
                        {
                            Manufacturer = "Ralvidor",
                            Model =  _device.ActiveDeviceDescription.DriverName,
                            Precision = 16,
                            CompensatedLag = 0.0
                        },
                        Channels = eegChannelMetaData
                    };
                    lslEEGMetaData.Write2OutletDesc(info.desc());
                    Outlet = new StreamOutlet(info);
                }
                // Each row of data becomes one sample of emitterCount doubles.
                Outlet.push_chunk(data);
            }
            // Raised with null arguments after every successful poll except an empty data grab.
            DataAcquiredEvent?.Invoke(this, null);
            return true;
        }

        /// <summary>
        /// Asks the acquisition task to stop and waits up to 100 × 50 ms = 5 s for it to clear
        /// StartedFlag; the task closes the device itself. When nothing is running, StopSignal is
        /// set to false, the wait is skipped and the device is left open.
        /// </summary>
        public void StopAndDisconnect()
        {
            if (_device == null)
            {
                AddMessage("connect first.");
                return;
            }
            StopSignal = StartedFlag;
            for (int i = 0; StartedFlag && i < 100; i++)
            {
                Thread.Sleep(50);
            }
            if (StartedFlag) AddMessage("Stop FAIL.");
        }
    }
}
