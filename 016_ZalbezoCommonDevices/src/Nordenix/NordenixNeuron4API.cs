/*
 * Sets up a PCAN interface for a Neuron 4 amplifier and reads its EEG samples. The constructor
 * runs the base setup, picks the Neuron 4 device from the connected devices, and sends it one
 * fixed Control message. ReceiveSingleEEGDataSample then collects four messages in the order given
 * by ADDataRxSequence and returns eight channel values with a microsecond timestamp.
 */
using System;
using Zalbezo.CascadeProcessing.Contracts;
using Zalbezo.Common.DataTypes.Devices.Nordenix;
using Peak.Can.Basic;

namespace Zalbezo.Common.Devices.Nordenix
{
    public class NordenixNeuron4API : MelroTorAPI, INordenixApi
    {
        public NordenixNeuron4API(ushort pcanHandle) : base(pcanHandle)
        {
            // Every Neuron4 entry overwrites the previous one, so the last one listed is selected.
            foreach (var ntdevice in ConnectedDevices)
            {
                if (ntdevice.Type == NordenixDeviceType.Neuron4)
                {
                    SelectedEEGDevice = ntdevice;
                }
            }
            if (SelectedEEGDevice == null)
            {
                // The interface is released before throwing, because the caller gets no instance
                // to release it.
                Release();
                throw new Exception("No Neuron 4 device found");
            }
            var dataBytes = new byte[]
            {
                0,
                0,
                0,  
                0x33,
                0xF6,
                0,
                0,
                0
            };
            SendMessage(SelectedEEGDevice, (byte)CANBusMessageTypes.Control, dataBytes);
        }

        public void SetADCClockSource(ClockSyncType syncType)
        {
        }

        /// <summary>
        /// Messages whose type is not the next one expected in ADDataRxSequence are skipped without
        /// resetting the index. The method blocks until all four steps have matched in order, and
        /// each match fills its part of channelValues.
        /// </summary>
        public override int[] ReceiveSingleEEGDataSample(out ulong time)
        {
            var sequenceIndex = 0;
            var channelValues = new int[8];
            TPCANTimestamp timestamp;
            do
            {
                var message = ReceiveSingleMessageFromDevice(SelectedEEGDevice, out var header, out timestamp);
                if (header.MessageType == ADDataRxSequence[sequenceIndex])
                {
                    ExtractAdDataFromMessage(message, sequenceIndex, channelValues);
                    sequenceIndex++;
                }
            } while (sequenceIndex < 4);

            // Gives microseconds. millis counts whole milliseconds and wraps at 2^32, so each
            // millis_overflow adds 2^32 × 1000 = 4294967296000 µs. For example, millis 5, micros
            // 200 and no overflow give 5200. The timestamp comes from the last message read, which
            // is the fourth match.
            time = timestamp.micros + 1000ul * timestamp.millis + 4294967296000ul * timestamp.millis_overflow;
            return channelValues;
        }
    }
}
