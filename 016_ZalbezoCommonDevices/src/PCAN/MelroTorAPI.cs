using System;
using Peak.Can.Basic;
using Zalbezo.Common.DataTypes.Devices.Nordenix;
using Zalbezo.CoreUtils.Lsl;

namespace Zalbezo.Common.Devices.Nordenix
{
    /// <summary>
    /// EEG amplifier on the CAN bus: one sample arrives as a sequence of AD data frames, each carrying two
    /// little-endian 32-bit channel values; derived classes select the amplifier and read its sequence.
    /// </summary>
    public abstract class MelroTorAPI : NordenixCANBUSApiBase
    {
        /// <summary>AD data frames of one sample, in the order the amplifier sends them.</summary>
        protected static readonly CANBusMessageTypes[] ADDataRxSequence =
        {
            CANBusMessageTypes.ADData1, CANBusMessageTypes.ADData2, CANBusMessageTypes.ADData3, CANBusMessageTypes.ADData4,
            CANBusMessageTypes.ADData5, CANBusMessageTypes.ADData6, CANBusMessageTypes.ADData7, CANBusMessageTypes.ADData8,
            CANBusMessageTypes.ADData9, CANBusMessageTypes.ADData10
        };

        protected NordenixDevice SelectedEEGDevice { get; set; }

        protected MelroTorAPI(ushort pcanHandle) : base(pcanHandle)
        {
        }

        /// <summary>Frame sequenceIndex of a sample holds channels 2*sequenceIndex and 2*sequenceIndex + 1.</summary>
        protected static void ExtractAdDataFromMessage(TPCANMsg message, int sequenceIndex, int[] channelValues)
        {
            channelValues[2 * sequenceIndex] = BitConverter.ToInt32(message.DATA, 0);
            channelValues[2 * sequenceIndex + 1] = BitConverter.ToInt32(message.DATA, 4);
        }

        /// <summary>Starts the stream; returns the LSL clock at the start.</summary>
        public double StartReceivingEEG()
        {
            SendMessage(SelectedEEGDevice, CANBusMessageTypes.StartEEG, new byte[8]);
            return liblsl.local_clock();
        }

        public void AbortReceivingEEG()
        {
            SendMessage(SelectedEEGDevice, CANBusMessageTypes.StopEEG, new byte[8]);
        }

        /// <summary>Time in microseconds of the bus clock.</summary>
        public abstract int[] ReceiveSingleEEGDataSample(out ulong time);

        public NordenixDeviceType GetEEGDeviceType()
        {
            return SelectedEEGDevice.Type;
        }

        public NordenixDevice GetEEGDevice()
        {
            return SelectedEEGDevice;
        }
    }
}
