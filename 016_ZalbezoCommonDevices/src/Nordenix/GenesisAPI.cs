/*
 * Drives a Genesis stimulation device over CAN. Most settings are single-byte writes into its
 * slave registers: an 8-byte SendSlaveRegister payload with the register address at index 3 and
 * the value at index 4. Output mode, DC level, amplitude, filter enables and filter coefficients
 * are all set this way, while the FPGA revision and current readings come back through
 * request/reply helpers of the base class. Most writes go to _selectedGenesisDevice. Only
 * EnableOutput, SelectMode, EnableDDSWaveformGeneratorsOutput and GetFilterTestData set it, always
 * to the first connected device, so one of them must run before UpdateDCLevel, SetAmplitude,
 * LoadLowPassIIRFilter, EnableFilters or GetOutputCurrentOldMethod. GetFilterTestData configures
 * noise output and the low-pass filter, then decodes a stream of 8-byte messages into two
 * channels.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Zalbezo.Common.DataTypes.Devices.Nordenix;
using Zalbezo.Common.PCAN;

namespace Zalbezo.Common.Devices.Nordenix
{
    // ReSharper disable once InconsistentNaming
    public class GenesisAPI : NordenixDeviceAPIBase
    {
        /// <summary>
        /// Device types this API accepts; the base constructor keeps only connected devices of
        /// these types, and stimulation discovery in NordenixGetConnections filters with the same
        /// list.
        /// </summary>
        public static readonly List<NordenixDeviceType> GenesisDeviceTypes = new List<NordenixDeviceType>
        {
            NordenixDeviceType.Genesis_A,
            NordenixDeviceType.Genesis_B,
            NordenixDeviceType.Genesis_C,
            NordenixDeviceType.Genesis_D
        };

        // ReSharper disable once InconsistentNaming
        public enum TDCSMode
        {
            /// <summary>
            /// SelectMode writes each value as a single byte to TDCSModeRegister, so every value
            /// must fit in a byte.
            /// </summary>
            Off = 0,
            PulsedSquareWave = 0x01,
            PulsedSineWave = 0x02,
            PulsedSawtoothWave = 0x03,
            ContinuousDcValue = 0x04,
            ContinuousSquareWave = 0x05,
            ContinuousSineWave = 0x06,
            ContinuousSawtoothWave = 0x07,
            RandomNoiseLow = 0x08,
            FisherWallace = 0x09,
            SleepBiphasic = 0x0A,
            StressBiphasic = 0x0B,
            ProgrammableBiphasic = 0x0C,
            /// <summary>
            /// Medium and High share the low nibble 0x8 with RandomNoiseLow and differ only in the
            /// upper nibble.
            /// </summary>
            RandomNoiseMedium = 0x18,
            RandomNoiseHigh = 0x28
        }

        /// <summary>
        /// The base constructor throws when no device of a Genesis type is found on the handle.
        /// </summary>
        public GenesisAPI(ushort pcanHandle) : base(pcanHandle, GenesisDeviceTypes)
        {
        }

        /// <summary>
        /// Addresses in the device's slave register space, sent in byte 3 of a SendSlaveRegister
        /// payload or passed as the address to GetRegisterData.
        /// </summary>
        private const byte TDCSControlStatusRegister = 0x80;
        private const byte TDCSModeRegister = 0x81;
        /// <summary>
        /// The DC value spans two registers: LSB at 0x82, MSB at 0x83.
        /// </summary>
        private const byte TDCSDCValueBaseAddr = 0x82;
        private const byte TDCSAmplitudeAddr = 0x8c;
        private const byte TDCSAD7680CSRAddr = 0x90;
        /// <summary>
        /// The ADC result is read as two bytes at 0x94 and 0x95, after a measurement is started
        /// through the CSR at 0x90.
        /// </summary>
        private const byte TDCSAD7680DataBaseAddr = 0x94;

        /// <summary>
        /// Coefficient loading selects a coefficient at 0xB8 and a byte at 0xB9, writes the value
        /// to 0xBA, then writes 0x01 to 0xB4; 0xC0 holds filter enable bits 0x04 (low-pass) and
        /// 0x08 (high-pass).
        /// </summary>
        private const byte FIRFilterControlStatusRegister = 0xB4;
        private const byte FilterCoefficientSelectRegister = 0xB8;
        private const byte FilterCoefficientByteNumberSelectRegister = 0xB9;
        private const byte FilterCoefficientByteValueRegister = 0xBA;
        private const byte FilterConfigurationRegister = 0xC0;

        /// <summary>
        /// Target of _sendControlData, _receiveTwoSamples, LoadLowPassIIRFilter and EnableFilters;
        /// it stays unset until one of the selecting methods has run.
        /// </summary>
        private NordenixDevice _selectedGenesisDevice;

        /// <summary>
        /// Reads one message from the selected device and splits its 8 bytes into four signed
        /// 16-bit little-endian values. Element 0 of the result holds the values from bytes 0-1 and
        /// 4-5; element 1 holds those from bytes 2-3 and 6-7. Any other message type, or a length
        /// other than 8, throws and so aborts GetFilterTestData.
        /// </summary>
        private List<double[]> _receiveTwoSamples()
        {
            var receiveFilterData = ReceiveSingleMessageFromDevice(_selectedGenesisDevice, out var header, out _);
            if (header.MessageType != CANBusMessageTypes.ReceivedFilterTestData)
            {
                throw new Exception("unexpected message type from GENESIS.");
            }
            if (receiveFilterData.LEN != 8) 
            {
                throw new Exception("Unexpected number of data bytes");
            }
            var ret = new List<double[]>(2);
            var firstSample = new double[2];
            var secondSample = new double[2];
            // The cast to sbyte keeps the high byte's sign through the shift, and the low byte is
            // added unsigned; e.g. DATA[1]=0xFF, DATA[0]=0xFE gives -256 + 254 = -2.
            secondSample[0] = unchecked((sbyte)receiveFilterData.DATA[1] << 8) + receiveFilterData.DATA[0];
            secondSample[1] = unchecked((sbyte)receiveFilterData.DATA[5] << 8) + receiveFilterData.DATA[4];
            firstSample[0] = unchecked((sbyte)receiveFilterData.DATA[3] << 8) + receiveFilterData.DATA[2];
            firstSample[1] = unchecked((sbyte)receiveFilterData.DATA[7] << 8) + receiveFilterData.DATA[6];
            
            ret.Add(secondSample);
            ret.Add(firstSample);
            return ret;
        }

        /// <summary>
        /// Combines register 0x03 as the high byte with 0x02 as the low byte; e.g. 0x01 and 0x2A
        /// give 298. Each read waits 3 ms inside GetRegisterData and throws on an unexpected reply.
        /// </summary>
        public async Task<int> GetFPGARevision(int iDevice)
        {
            byte dataByteUpper = await GetRegisterData(iDevice, 0x03);
            byte dataByteLower = await GetRegisterData(iDevice, 0x02);
            return (dataByteUpper << 8) + dataByteLower;
        }

        /// <summary>
        /// Maps -2.5..+2.5 onto 0..16383 at 3276.8 codes per unit: -2.5 gives 0, 0 gives 8192, and
        /// +2.5 gives 16384, which is clamped to 16383. The code is then written as two bytes to
        /// the selected device.
        /// </summary>
        public void UpdateDCLevel(double dcLevel)
        {
            var dcLevelInt = (short) ((dcLevel + 2.5)*3276.8);
            // make sure we are not exceeding limit
            if (dcLevelInt < 0) dcLevelInt = 0;
            // The upper bound is 2^14 - 1, so the code fits in 14 bits.
            if (dcLevelInt > (0b100000000000000 - 1)) dcLevelInt = 0b100000000000000 - 1;

            // BitConverter follows host byte order, so index 0 is the low byte only on
            // little-endian hosts.
            var dcLevelBytes = BitConverter.GetBytes(dcLevelInt);

            _sendControlData(dcLevelBytes[0], TDCSDCValueBaseAddr); // LSB
            _sendControlData(dcLevelBytes[1], TDCSDCValueBaseAddr + 1); // MSB
        }

        /// <summary>
        /// Every byte except the address (index 3) and the value (index 4) stays zero; no reply is
        /// read.
        /// </summary>
        private void _sendControlData(byte dataByte, byte address)
        {
            var msgBuffer = new byte[8]; // 8 bytes long data dump
            msgBuffer[3] = address;
            msgBuffer[4] = dataByte;
            // Sending it.
            SendMessage(_selectedGenesisDevice, CANBusMessageTypes.SendSlaveRegister, msgBuffer);
        }

        /// <summary>
        /// Requests one A/D conversion from the first connected device, waits 2 ms, and expects a
        /// reply of the same message type with at least two data bytes. It addresses
        /// ConnectedRequestedDevices[0] directly rather than _selectedGenesisDevice.
        /// </summary>
        public async Task<double> GetOutputCurrent()
        {
            var emptyData = new byte[8];
            SendMessage(ConnectedRequestedDevices[0], CANBusMessageTypes.SendSingleAtoDMsg, emptyData, 1);
            await Task.Delay(2);

            var receiveFilterData = ReceiveSingleMessageFromDevice(ConnectedRequestedDevices[0], out var header, out _);
            if (header.MessageType != CANBusMessageTypes.SendSingleAtoDMsg)
            {
                throw new Exception("unexpected message type from GENESIS.");
            }
            if (receiveFilterData.LEN < 2)
            {
                throw new Exception("Unexpected number of data bytes");
            }
            // DATA[0] is the low byte and DATA[1] the high byte; the two upper bytes are zero, so
            // the code lies in 0..65535 and is never negative.
            var adcCode = BitConverter.ToInt32(
                new []
                {
                    receiveFilterData.DATA[0],
                    receiveFilterData.DATA[1],
                    (byte) 0,
                    (byte) 0
                }, 0);
            // Worked values: code 0 gives -5.0, code 32768 gives 2*(-2.5+2.525) = 0.05, and code
            // 65535 gives about 5.1.
            return 2*(-2.5 + 5.05*(adcCode/65536.0)); // current = 2*(Vref + 5.05 * code / 2^16)
        }

        /// <summary>
        /// Starts a measurement by writing 0x01 to the AD7680 CSR, waits 2 ms, reads the two data
        /// bytes and applies the same conversion as GetOutputCurrent. The write goes through
        /// _selectedGenesisDevice, while the reads use device index 0.
        /// </summary>
        public async Task<double> GetOutputCurrentOldMethod()
        {
            _sendControlData(0x01, TDCSAD7680CSRAddr); // enable meas
            await Task.Delay(2);

            var currentBytes = new byte[4];
            currentBytes[0] = await GetRegisterData(0, TDCSAD7680DataBaseAddr);
            currentBytes[1] = await GetRegisterData(0, TDCSAD7680DataBaseAddr + 1);
            var adcCode = BitConverter.ToInt32(currentBytes, 0);
            
            return 2*(-2.5 + 5.05*(adcCode/65536.0)); // current = 2*(Vref + 5.05 * code / 2^16)
        }

        /// <summary>
        /// Also selects the first connected device, so it can be the first call after construction.
        /// </summary>
        public void EnableOutput(bool enable)
        {
            _selectedGenesisDevice = ConnectedRequestedDevices[0];
            _sendControlData((byte)(enable ? 0x01 : 0x00), TDCSControlStatusRegister);
        }

        public void SelectMode(TDCSMode mode)
        {
            _selectedGenesisDevice = ConnectedRequestedDevices[0];
            _sendControlData((byte)mode, TDCSModeRegister);
        }

        /// <summary>
        /// The byte is passed through unchanged, so the full 0-255 range reaches the register.
        /// </summary>
        public void SetAmplitude(byte amplitude)
        {
            _sendControlData(amplitude, TDCSAmplitudeAddr);
        }

        /// <summary>
        /// Writes 0x03 into the same control/status register that EnableOutput sets to 0x01 or
        /// 0x00; each call writes the whole byte.
        /// </summary>
        public void EnableDDSWaveformGeneratorsOutput()
        {
            _selectedGenesisDevice = ConnectedRequestedDevices[0];
            _sendControlData(0x03, TDCSControlStatusRegister);
        }

        /// <summary>
        /// Blocking sequence: select device 0, set RandomNoiseLow mode, write 0x01 to the
        /// control/status register, then write 0x04 to the filter configuration. Each write is
        /// followed by a 100 ms pause. A ReceivedFilterTestData message then starts the stream, and
        /// 7500 messages are read.
        /// </summary>
        public List<double[]> GetFilterTestData()
        {
            // Must stay even, because the loop writes index sampleNum+1 and an odd length would
            // run past the end of the arrays.
            int testSampleLen = 15000;

            _selectedGenesisDevice = ConnectedRequestedDevices[0];

            // Select low random noise mode and enable the output
            var dataBuffer = new byte[8];
            dataBuffer[3] = TDCSModeRegister;
            dataBuffer[4] = (byte)TDCSMode.RandomNoiseLow;
            SendMessage(_selectedGenesisDevice, CANBusMessageTypes.SendSlaveRegister, dataBuffer);
            Thread.Sleep(100);

            dataBuffer = new byte[8];
            dataBuffer[3] = TDCSControlStatusRegister;
            dataBuffer[4] = 0x01;
            SendMessage(_selectedGenesisDevice, CANBusMessageTypes.SendSlaveRegister, dataBuffer);
            Thread.Sleep(100);

            // Enable the low pass filter
            dataBuffer = new byte[8];
            dataBuffer[3] = FilterConfigurationRegister;
            // Writing the whole byte 0x04 sets the low-pass bit and leaves the high-pass bit 0x08
            // clear, as EnableFilters(true, false) would.
            dataBuffer[4] = 0x04;
            SendMessage(_selectedGenesisDevice, CANBusMessageTypes.SendSlaveRegister, dataBuffer);
            Thread.Sleep(100);

            // Start sending samples
            dataBuffer = new byte[8];
            // Uses the ReceivedFilterTestData type with a trailing argument of 0. The replies are
            // read back to back by _receiveTwoSamples with no delay.
            SendMessage(_selectedGenesisDevice, CANBusMessageTypes.ReceivedFilterTestData, dataBuffer, 0);

            var firstCh = new double[testSampleLen];
            var secondCh = new double[testSampleLen];

            for (var sampleNum = 0; sampleNum < testSampleLen; sampleNum += 2)
            {
                var sample = _receiveTwoSamples();
                // firstCh takes element 0 of the pair (bytes 0-1 and 4-5) and secondCh takes
                // element 1 (bytes 2-3 and 6-7); message k fills indices 2k and 2k+1.
                firstCh[sampleNum] = sample[0][0];
                firstCh[sampleNum+1] = sample[0][1];
                secondCh[sampleNum] = sample[1][0];
                secondCh[sampleNum+1] = sample[1][1];
            }
            return new List<double[]> {firstCh, secondCh};
        }

        /// <summary>
        /// Sends 11 coefficients of 8 bytes each, one byte per step: select the coefficient, select
        /// the byte, write the value, then write 0x01 to 0xB4. That makes 88 steps and 352 messages
        /// with no delays, followed by a final 0x04 to 0xB4. coefficients needs at least 11 rows of
        /// at least 8 bytes, or indexing throws partway through loading.
        /// </summary>
        public void LoadLowPassIIRFilter(byte[][] coefficients)
        {
            // The same buffer is reused for every message; only bytes 3 and 4 change, and the rest
            // stay zero.
            var dataBuffer = new byte[8];
            for (byte i = 0; i < 11; ++i)
            {
                for (byte j = 0; j < 8; ++j)
                {
                    // Select coefficient number and byte number
                    dataBuffer[3] = FilterCoefficientSelectRegister;
                    dataBuffer[4] = i;
                    SendMessage(_selectedGenesisDevice, CANBusMessageTypes.SendSlaveRegister, dataBuffer, 0);
                    dataBuffer[3] = FilterCoefficientByteNumberSelectRegister;
                    dataBuffer[4] = j;
                    SendMessage(_selectedGenesisDevice, CANBusMessageTypes.SendSlaveRegister, dataBuffer, 0);

                    // Load correct coeff value
                    dataBuffer[3] = FilterCoefficientByteValueRegister;
                    dataBuffer[4] = coefficients[i][j];
                    SendMessage(_selectedGenesisDevice, CANBusMessageTypes.SendSlaveRegister, dataBuffer, 0);
                    // transfer to LPF 
                    dataBuffer[3] = FIRFilterControlStatusRegister;
                    dataBuffer[4] = 0x01;
                    SendMessage(_selectedGenesisDevice, CANBusMessageTypes.SendSlaveRegister, dataBuffer, 0);
                }
            }
            // Done loading the FIRs.
            dataBuffer[3] = FIRFilterControlStatusRegister;
            dataBuffer[4] = 0x04;
            SendMessage(_selectedGenesisDevice, CANBusMessageTypes.SendSlaveRegister, dataBuffer, 0);
        }

        /// <summary>
        /// Builds the configuration byte from 0x04 (low-pass) and 0x08 (high-pass); passing false
        /// for both writes 0 and clears both filters. The call blocks 100 ms after sending.
        /// </summary>
        public void EnableFilters(bool enableLPF, bool enableHPF)
        {
            var dataBuffer = new byte[8];
            dataBuffer[3] = FilterConfigurationRegister;
            if (enableLPF)
            {
                dataBuffer[4] |= 0x04;
            }
            if (enableHPF)
            {
                dataBuffer[4] |= 0x08;
            }
            SendMessage(_selectedGenesisDevice, CANBusMessageTypes.SendSlaveRegister, dataBuffer, 0);
            Thread.Sleep(100);
        }
    }
}
