/*
 * Reads 20-channel EEG amplifiers on one PCAN interface. The constructor keeps only identified
 * devices of the listed EEG types and selects the first. GetConnectedEEGDevices probes interfaces
 * this way. Samples and impedances are read by collecting a fixed order of frame types, two
 * channel values per frame.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using Zalbezo.CascadeProcessing.Contracts;
using Zalbezo.Common.DataTypes.Devices.Nordenix;

namespace Zalbezo.Common.Devices.Nordenix
{
    /// <summary>
    /// 20-channel EEG amplifiers (Q20/Q21 family) on one PCAN interface; the first one found is the selected one.
    /// </summary>
    public class NordenixQ20API : MelroTorAPI, INordenixApi
    {
        /// <summary>
        /// Ten frames of two values each fill these 20 slots.
        /// </summary>
        private const int ChannelCount = 20;

        public static readonly List<NordenixDeviceType> EEGDeviceTypes = new List<NordenixDeviceType>
        {
            NordenixDeviceType.EEG20RevA, NordenixDeviceType.EEG20RevB, NordenixDeviceType.EEG21,
            NordenixDeviceType.EEG21RevA, NordenixDeviceType.EEG21RevK, NordenixDeviceType.EEG21RevM,
            NordenixDeviceType.Eeg4Channel, NordenixDeviceType.Eeg8Channel, NordenixDeviceType.Eeg10Channel,
            NordenixDeviceType.Eeg12Channel, NordenixDeviceType.Eeg13Channel, NordenixDeviceType.Eeg15Channel,
            NordenixDeviceType.Q21New, NordenixDeviceType.Q21_50_Hz, NordenixDeviceType.KarmaRx,
            NordenixDeviceType.KarmaRxProton, NordenixDeviceType.KarmaRprotonCog, NordenixDeviceType.AtlantisX_A
        };

        private static readonly CANBusMessageTypes[] ImpedanceRxSequence =
        {
            CANBusMessageTypes.ImpedaceCh1, CANBusMessageTypes.ImpedaceCh2, CANBusMessageTypes.ImpedaceCh3,
            CANBusMessageTypes.ImpedaceCh4, CANBusMessageTypes.ImpedaceCh5, CANBusMessageTypes.ImpedaceCh6,
            CANBusMessageTypes.ImpedaceCh7, CANBusMessageTypes.ImpedaceCh8, CANBusMessageTypes.ImpedaceCh9,
            CANBusMessageTypes.ImpedaceCh10
        };

        public List<NordenixDevice> ConnectedEEGDevices { get; }

        public NordenixQ20API(ushort pcanHandle) : base(pcanHandle)
        {
            ConnectedEEGDevices = ConnectedDevices.Where(device => EEGDeviceTypes.Contains(device.Type)).ToList();
            if (ConnectedEEGDevices.Count == 0)
            {
                // The interface is released before throwing, because the caller never gets an
                // object it could release.
                Release();
                throw new Exception("No EEG device found");
            }
            SelectedEEGDevice = ConnectedEEGDevices[0];
        }

        /// <summary>
        /// One chain per interface that holds EEG amplifiers, probing at most maxDeviceCount interfaces; null when
        /// there is none.
        /// </summary>
        public static NordenixDeviceChainList GetConnectedEEGDevices(int maxDeviceCount)
        {
            var handles = GetOnlinePcanInterfaces();
            NordenixDeviceChainList ret = null;
            // Only the first maxDeviceCount online handles are probed; zero or a negative count
            // probes none.
            foreach (var handle in handles.Take(maxDeviceCount))
            {
                NordenixQ20API probe;
                try
                {
                    probe = new NordenixQ20API(handle);
                }
                catch (Exception ex) when (ex.Message == "No EEG device found" || ex.Message == "Not a Slave message." ||
                                           ex.Message.StartsWith("Invalid Message Type received") ||
                                           ex.Message.ToLower().Contains("bus error"))
                {
                    // Interfaces that fail with one of these messages are skipped; any other
                    // exception leaves the method.
                    continue;
                }
                // The list is created on the first success, so finding no EEG interface yields
                // null, not an empty list.
                ret ??= new NordenixDeviceChainList();
                ret.Add(new NordenixDeviceChain { InterfaceHandle = handle, Devices = probe.ConnectedEEGDevices });
                probe.Release();
            }
            return ret;
        }

        public void SetADCClockSource(ClockSyncType syncType)
        {
            // The sync type goes in byte 4 of the Control frame, after 0x10 in byte 3.
            SendMessage(SelectedEEGDevice, CANBusMessageTypes.Control, new byte[] { 0, 0, 0, 0x10, (byte)syncType, 0, 0, 0 });
        }

        public void Blink()
        {
            SendMessage(SelectedEEGDevice, CANBusMessageTypes.Blink, new byte[8]);
        }

        public void Switch2ImpedanceMeasurementMode()
        {
            SendMessage(SelectedEEGDevice, CANBusMessageTypes.ImpedanceMode, new byte[8]);
        }

        /// <summary>Time in microseconds of the bus clock, from the last frame of the sample.</summary>
        public override int[] ReceiveSingleEEGDataSample(out ulong time)
        {
            var values = new int[ChannelCount];
            // With no token, the loop ends only when all ten AD frames have arrived.
            var timestamp = _receiveSequence(ADDataRxSequence, values, null);
            // micros + 1000 × millis gives microseconds, and each millis_overflow adds 2^32 ms
            // (4294967296000 µs). Example: millis 2, micros 500, overflow 0 gives 2500.
            time = timestamp.micros + 1000ul * timestamp.millis + 4294967296000ul * timestamp.millis_overflow;
            return values;
        }

        /// <summary>Impedance of the 20 channels in ohms; zeros when cancelled.</summary>
        public double[] ReceiveSingleImpedanceSample(CancellationTokenSource cts)
        {
            var values = new int[ChannelCount];
            _receiveSequence(ImpedanceRxSequence, values, cts);
            // When cancelled early, unfilled channels stay 0.
            return values.Select(value => (double)value).ToArray();
        }

        /// <summary>
        /// A frame counts only if its type is the next one expected. Other types, out-of-order
        /// frames and None after a timeout are skipped without resetting the index. Example:
        /// ADData1, ADData3, ADData2 fill slots 0 to 3, and ADData3 is then awaited again.
        /// </summary>
        private Peak.Can.Basic.TPCANTimestamp _receiveSequence(CANBusMessageTypes[] sequence, int[] values, CancellationTokenSource cts)
        {
            var sequenceIndex = 0;
            Peak.Can.Basic.TPCANTimestamp timestamp;
            do
            {
                // Cancellation returns a default timestamp; values filled so far stay in the
                // array.
                if (cts != null && cts.IsCancellationRequested) return default;
                var message = ReceiveSingleMessageFromDevice(SelectedEEGDevice, out var header, out timestamp);
                if (header.MessageType == sequence[sequenceIndex])
                {
                    ExtractAdDataFromMessage(message, sequenceIndex, values);
                    sequenceIndex++;
                }
            } while (sequenceIndex < sequence.Length);
            // This is the timestamp of the last frame read, the one that completed the sequence.
            return timestamp;
        }
    }
}
