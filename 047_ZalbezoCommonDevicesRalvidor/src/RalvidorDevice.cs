/*
 * Drives an S24 device directly and returns converted samples in a fixed 19-channel order. Launch
 * briefly opens the first S24 device found to remember its description and sampling rate, then
 * closes it. Start reopens that description, loads calibration, configures the buffer and builds
 * the hardware-index map. GetData is then polled for each batch, and Stop releases the device.
 * Launch must succeed before Start, and Start before GetData, since each relies on fields the
 * previous one sets.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using Ralvidor;
using Ralvidor.Essentials;
using Ralvidor.Hardware;
using Zalbezo.Common.DataTypes.Enums;

namespace Zalbezo.Common.Devices.Ralvidor
{
    public class RalvidorDevice
    {
        /// <summary>
        /// The first rate the device reports under SmartCheck0, truncated to an integer.
        /// </summary>
        public int SamplingRate { get; private set; }

        /// <summary>
        /// Maps hardware index to output column; built by Start and read by GetData.
        /// </summary>
        private Dictionary<int, int> _zalbezoEduChannelsMap;

        private readonly DeviceInput _device;
        private DeviceDescription _selectedDescription;
        /// <summary>
        /// Counts consecutive failed reads; GetData throws once it passes 100.
        /// </summary>
        private int _nTickMiss;

        public RalvidorDevice()
        {
            _device = new DeviceInput();
        }

        /// <summary>
        /// Returns true only when a device was found, opened, powered on and identified with a
        /// non-zero version; the device is closed again either way. errorMessage is set for the
        /// no-device cases, and the finally block overwrites it with the HAL code whenever that
        /// code is not Success.
        /// </summary>
        public bool Launch(ProtocolClassID protocolClass, out string errorMessage)
        {
            errorMessage = "";
            try
            {
                List<DeviceDescription> deviceDescriptions = new List<DeviceDescription>();
                _device.Enumerate(HardwareClassID.S24, protocolClass, ref deviceDescriptions);
                if (deviceDescriptions == null || deviceDescriptions.Count == 0)
                {
                    errorMessage = "No devices found";
                    return false;
                }
                // Enumerate was already asked for S24, so this takes the first listed S24
                // description.
                _selectedDescription = deviceDescriptions.FirstOrDefault(desc => desc.HardwareClass == HardwareClassID.S24);
                if (_selectedDescription == null)
                {
                    errorMessage = "Error: No devices found.";
                    return false;
                }
                if (!_device.Open(_selectedDescription)) return false;
                if (!_device.PowerOn()) return false;
                if (!_device.Identify(true)) return false;
                // A version of 0 fails with no message of its own unless the HAL code also reports
                // an error.
                if (_device.ActiveDeviceDescription.Resource.Version == 0) return false;

                var mResource = _device.ActiveDeviceDescription.Resource as Resource_MultiChannel;
                // Only the first frequency is kept; an empty list throws, and the finally block
                // still runs.
                var frequencyList = mResource.GetSamplingFrequencyList(ProtocolClassID.SmartCheck0);
                SamplingRate = (int)frequencyList[0];

                if (_device.IsStarted) _device.Stop();
                if (_device.IsPowered) _device.PowerOff();
                if (_device.IsOpened) _device.Close(true);
                return true;
            }
            finally
            {
                // The code is read before Stop so that errors from closing do not replace the one
                // that ended Launch. The finally block runs on every return, so Stop also covers
                // the early failure returns.
                var code = _device.HALError.Code;
                Stop();
                if (code != HALErrorCode.Success)
                {
                    errorMessage = "Error: " + code;
                }
            }
        }

        /// <summary>
        /// Returns null on success, or a message naming the step that failed. Uses the description
        /// that Launch remembered.
        /// </summary>
        public string Start(bool testMode = false, bool impedanceMode = false)
        {
            _nTickMiss = 0;
            if (!_device.Open(_selectedDescription))
            {
                return $"Device Open failed: {_device.HALError.Code}";
            }
            if (!_device.PowerOn())
            {
                return $"Power on failed: {_device.HALError.Code}";
            }
            if (!_device.Identify(true))
            {
                return $"Identify failed: {_device.HALError.Code}";
            }
            if (_device.ActiveDeviceDescription.Resource.Version == 0)
            {
                return $"Error: Unknown version {_device.ActiveDeviceDescription.Resource.ReservedVersion}";
            }
            var mResource = _device.ActiveDeviceDescription.Resource as Resource_MultiChannel;
            // Calibration is read from device memory when the resource supports it; if the read or
            // the parse fails, the calibration is cleared.
            if (mResource.IsROMSupported())
            {
                byte[] bytes = null;
                if (_device.ReadMemory(ref bytes))
                {
                    if (CalibrationProfile.ReadFromBuffer(ref _device.ActiveDeviceDescription.Calibration,
                            mResource, bytes) == CalibrationProfileIOResult.Success)
                    {
                        // Stamps the loaded calibration with this device's version and serial
                        // number.
                        _device.ActiveDeviceDescription.Calibration.Parameters.Version =
                            _device.ActiveDeviceDescription.Resource.Version;
                        _device.ActiveDeviceDescription.Calibration.Parameters.FullSerialNumber =
                            _device.ActiveDeviceDescription.Resource.SerialNumber;
                    }
                    else
                    {
                        _device.ActiveDeviceDescription.Calibration.Clear();
                    }
                }
                else
                {
                    _device.ActiveDeviceDescription.Calibration.Clear();
                }
            }

            mResource.DataType = impedanceMode ? InputDataType.ImpedanceSignal : InputDataType.DataSignal;
            mResource.TestSignal = testMode;
            var frequencyList = mResource.GetSamplingFrequencyList(ProtocolClassID.SmartCheck0);
            SamplingRate = (int)frequencyList[0];
            mResource.EmitterFactory.SamplingFrequency = SamplingRate;
            mResource.DataBuffer.BytesPerTick = mResource.Interface_GetBytesPerSample(UID.SmartCheckStand);
            mResource.DataBuffer.TicksMin = 2;
            mResource.DataBuffer.TicksMax = 100;
            mResource.DataBuffer.TicksSkip = 10;
            mResource.FrontLedEnabled = true;
            mResource.FrontLedThesholdEnabled = false;
            mResource.FrontLedThesholdValue = 10;
            if (!_device.Start())
            {
                return $"Device start failed: {_device.HALError.Code}";
            }

            // Maps the hardware index to a slot in the fixed 19-channel output. Only emitters
            // whose UID name matches a NordenixChannelOrder member, ignoring case, get a slot. A
            // duplicate hardware index would make Add throw.
            _zalbezoEduChannelsMap = new Dictionary<int, int>();
            foreach (var emitterDescription in mResource.EmitterFactory)
            {
                if (Enum.TryParse(emitterDescription.UID.ToString(), true, out NordenixChannelOrder nordenixChannelOrder))
                {
                    _zalbezoEduChannelsMap.Add(emitterDescription.HardwareIndex, (int)nordenixChannelOrder);
                }
            }

            return null;
        }

        /// <summary>
        /// Returns one row per received tick with 19 values each, or null when nothing was read.
        /// Scan and grab failures and tick misses return null; any other HAL error throws, as does
        /// a run of more than 100 misses without a good grab.
        /// </summary>
        public float[][] GetData()
        {
            if (_nTickMiss > 100)
            {
                throw new Exception("Too many tick miss.");
            }
            // A failed scan waits 10 ms and returns null without counting as a miss.
            if (!_device.Scan())
            {
                Thread.Sleep(10);
                return null;
            }
            var error = _device.HALError.Code;
            if (error != HALErrorCode.Success)
            {
                if (_device.HALError.CoreCode == HALCoreErrorCode.Buffer_TICK_MISS)
                {
                    // Both error codes are reset so that the next call's check starts from
                    // Success.
                    _device.HALError.Assign(_device.ActiveDeviceDescription, HALErrorCode.Success);
                    _device.HALError.AssignCoreCode(HALCoreErrorCode.Success);
                    _nTickMiss++;
                    return null;
                }
                throw new Exception($"HAL Error: {_device.HALError.CoreCode} , {_device.HALError.Code}");

            }
            if (!_device.Grab())
            {
                Thread.Sleep(10);
                _nTickMiss++;
                return null;
            }

            // A good grab resets the miss count, so only consecutive misses reach the limit.
            _nTickMiss = 0;

            var mResource = _device.ActiveDeviceDescription.Resource as Resource_MultiChannel;
            var ticksReceived = mResource.DataBuffer.TicksReceived;
            float[][] convertedSamples = new float[ticksReceived][];
            for (int i = 0; i < ticksReceived; i++)
            {
                // Columns with no mapped emitter stay 0.
                convertedSamples[i] = new float[19];
            }
            foreach (var emitterDescription in mResource.EmitterFactory)
            {
                // AADIFF and EVENT are skipped even if their names would map to a column.
                if (emitterDescription.UID == UID.AADIFF || emitterDescription.UID == UID.EVENT) continue;
                var hardwareIndex = emitterDescription.HardwareIndex;
                if (emitterDescription.HardwareIndex < 0) continue;
                if (!_zalbezoEduChannelsMap.ContainsKey(hardwareIndex)) continue;
                var chInd = _zalbezoEduChannelsMap[hardwareIndex];
                for (long i = 0; i < ticksReceived; i++)
                {
                    // Same tick-by-tick interleaving as in the LSL device: tick i of channel h is
                    // at i × external channel count + h.
                    var rawSample = mResource.DataBuffer.DataOut[i * mResource.InputHardwareChannelCountExternal + hardwareIndex];
                    float converted;
                    // With calibration in data mode the value is (raw − offset) × gain × units,
                    // e.g. raw 1000, offset 10, gain 1 and units 0.1 give 99.
                    if (emitterDescription.CalEntryLink != null && mResource.DataType == InputDataType.DataSignal)
                    {
                        converted = (rawSample - emitterDescription.CalEntryLink.Offset) * 
                                    emitterDescription.CalEntryLink.Gain;
                        converted *= emitterDescription.UnitsPerSample;
                    }
                    else
                    {
                        // Without calibration, data is raw × units / 400, e.g. 1000 × 0.1 / 400 =
                        // 0.25. In impedance mode every tick of the channel gets the same
                        // impedance result value.
                        converted = (mResource.DataType == InputDataType.DataSignal) ?
                            rawSample * emitterDescription.UnitsPerSample / 400 :
                            (float)emitterDescription.ImpedanceResultValue;
                    }
                    convertedSamples[i][chInd] = converted;
                }
            }
            return convertedSamples;
        }

        /// <summary>
        /// Each step runs only if the device reports that state, so calling Stop on a closed device
        /// does nothing; Launch's finally block relies on this.
        /// </summary>
        public void Stop()
        {
            if (_device == null) return;
            if (_device.IsStarted) _device.Stop();
            if (_device.IsPowered) _device.PowerOff();
            if (_device.IsOpened) _device.Close(true);
        }
    }
}
