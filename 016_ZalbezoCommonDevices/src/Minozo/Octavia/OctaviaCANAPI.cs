/*
 * Sends stimulator commands as 8-byte CAN messages to the first connected OctaviaV6p5 on a PCAN
 * handle. Most calls write an SPI word made of a target number and two data bytes, and the
 * output-port message switches the whole output on or off. SendWaveform records each channel's
 * waveform in _waveforms, and SendGain, EnableOutput and DisableOutput read it later, so a
 * channel's waveform must be sent first. The EEPROM data read in the constructor chooses the gain
 * ratio by PCB version.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using Zalbezo.Common.Devices.Nordenix;
using Zalbezo.Common.DataTypes.Devices.Nordenix;

namespace Zalbezo.Common.Devices.Minozo.Octavia
{
    public class OctaviaCANAPI:NordenixDeviceAPIBase
    {
        private readonly NFDeviceEEPROMData _deviceEEPROMData;
        private const byte WriteOutputPortMessage = 0xC2; 
        private const byte WriteSPIDataMessage = 0xC3;

        public OctaviaCANAPI(ushort pcanHandle):base(pcanHandle,new List<NordenixDeviceType>{NordenixDeviceType.OctaviaV6p5})
        {
            _deviceEEPROMData = GetEEPROMData(0);
        }

        private void _sendSPIDataMessage(byte spiDeviceNum, byte spiDataHighByte, byte spiDataLowByte)
        {
            var nfDevice = ConnectedRequestedDevices[0];
            var bytes = new byte[8];
            bytes[0] = spiDeviceNum;
            bytes[1] = spiDataHighByte;
            bytes[2] = spiDataLowByte;
            SendMessage(nfDevice, WriteSPIDataMessage, bytes);
            // Every SPI write blocks the caller for 2 ms after sending.
            Thread.Sleep(2);
        }

        private void _writeOutputPortMessage(bool on)
        {
            var nfDevice = ConnectedRequestedDevices[0];
            var bytes = new byte[8];
            // Byte 0 is always 0x05. Byte 1 is 0x01 for on and stays 0 for off.
            bytes[0] = 0x05;
            if (on) bytes[1] = 0x01;
            SendMessage(nfDevice, WriteOutputPortMessage, bytes);
            Thread.Sleep(2);
        }
        
        /// <summary>
        /// Holds one waveform for each of channel indexes 0 to 3.
        /// </summary>
        private readonly OctaviaWaveform[] _waveforms = new OctaviaWaveform[4];

        public void SendWaveform(int channelIndex, OctaviaWaveform waveform)
        {
            // Channels 0 to 3 map to SPI targets 5 to 8. The 0x21 high byte matches DisableOutput,
            // so sending a waveform leaves that channel disabled.
            _sendSPIDataMessage((byte)(channelIndex+5), 0x21, (byte)waveform);
            _waveforms[channelIndex] = waveform;
        }

        /// <summary>
        /// Converts Hz into a 28-bit tuning word, frequency*2^28/8e6, and sends it as two 14-bit
        /// halves, low half first, each with 0x40 set in its high byte. For example, 1000 Hz gives
        /// 33554 (0x8312). The low 14 bits are 0x0312, sent as 0x43, 0x12. The upper bits are
        /// 33554&gt;&gt;14 = 2, sent as 0x40, 0x02.
        /// </summary>
        public void SendFrequency(int channelIndex, double frequencyHz)
        {
            const int UInt28Range = 268435456;
            const int MSB = 0x40;
            byte[] val;
            var highByte = (byte) ((val = BitConverter.GetBytes((long)(frequencyHz * UInt28Range / 8e6)))[1] & 0x3f | MSB);
            var lowByte = val[0];
            _sendSPIDataMessage((byte) (channelIndex + 5), highByte, lowByte);
            // Rebuilds bits 14 and up from bytes 1 to 3 of the word. Dividing by 64 shifts bits 6
            // and 7 of byte 1 down to bits 0 and 1.
            val = BitConverter.GetBytes(BitConverter.ToInt32(new [] {(byte) (val[1] & 0xC0), val[2], val[3], (byte)0x00}, 0) / 64);
            highByte = (byte)(val[1] | MSB);
            lowByte = val[0];
            _sendSPIDataMessage((byte)(channelIndex + 5), highByte, lowByte);
        }

        public void SendPhase(int channelIndex)
        {
            // Sends the fixed word 0x20, 0x20 to the channel's target.
            _sendSPIDataMessage((byte)(channelIndex+5), 0x20, 0x20);
        }

        /// <summary>
        /// Level has to be between 0 and 2.5 mA; Negative value arent allowed
        /// </summary>
        public void SendGain(int channelIndex, double level)
        {
            const int MAX_INT14_VALUE = 16383;
            const double TOTAL_CURRENT_GAIN_RATIO_OLD = 0.65;
            const double TOTAL_CURRENT_GAIN_RATIO_NEW = 1.0;
            const double ASW_TOTAL_GAIN_RATIO = 0.19545454545454546;
            const double TOTAL_GAIN_VALUE = 16384.0;
            
            // Boards with PCB version above 37 use ratio 1.0, and older boards use 0.65.
            var totalGainRatio = _deviceEEPROMData.PCBVersion > 37 ? TOTAL_CURRENT_GAIN_RATIO_NEW : TOTAL_CURRENT_GAIN_RATIO_OLD;
            // Sinus and Sawtooth use only the board ratio. Other waveforms are also multiplied by
            // 0.19545….
            var gainValue 
                = _waveforms[channelIndex] == OctaviaWaveform.Sinus 
                  ||  _waveforms[channelIndex] == OctaviaWaveform.Sawtooth 
                ? totalGainRatio * level 
                : totalGainRatio * ASW_TOTAL_GAIN_RATIO * level;

            // The code is gain*16384/5, capped at 16383. For example, Sinus at 2.5 mA on a newer
            // board gives 8192. On an older board the same settings give 5324.8, stored as 5324.
            var gainInt14Value = (int) (gainValue * TOTAL_GAIN_VALUE / 5);
            if (gainInt14Value > MAX_INT14_VALUE)
                gainInt14Value = MAX_INT14_VALUE;
            var val = BitConverter.GetBytes(gainInt14Value);
            // Unlike the other calls, the target here is 5 minus the channel index, so channels 0
            // to 3 map to targets 5, 4, 3 and 2.
            _sendSPIDataMessage((byte)(5-channelIndex), val[1], val[0]);
        }

        public void EnableOutput(int channelIndex)
        {
            // Enabling sends 0x20 with the stored waveform code, while disabling sends 0x21 with
            // that code.
            _sendSPIDataMessage((byte)(channelIndex+5), 0x20, (byte)_waveforms[channelIndex]);
        }

        public void DisableOutput(int channelIndex)
        {
            _sendSPIDataMessage((byte)(channelIndex + 5), 0x21, (byte)_waveforms[channelIndex]);
        }

        public void TurnOn()
        {
            _writeOutputPortMessage(true);
        }

        public void TurnOff()
        {
            _writeOutputPortMessage(false);
        }
    }
}
