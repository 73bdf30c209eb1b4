namespace Ralvidor.Essentials.Smart {
    /// <summary>
    /// Represents the SIGNAL/2 AJ64 data packet.
    /// </summary>
    internal class SignalDataPack64x8 : SignalDataPackBase {
        /// <summary>
        /// Packet data size in bytes.
        /// </summary>
        public const int PACKETDATASIZE = 1546;
        /// <summary>
        /// Packet data size in bytes without checks.
        /// </summary>
        public const int PACKETDATASIZE_CHECK = 10;

        /// <summary>
        /// Creates a new instance of the class.
        /// </summary>
        public SignalDataPack64x8() {
            // Sizes and positions here are the only layout data; SetData reads every field
            // relative to them, so they must stay consistent with PACKETDATASIZE.
            PacketDataSize = PACKETDATASIZE;
            SetParameters(8, 4, 8, 3, 8);
            SubTypePosition = 2;
            ServiceDataPosition = 5;
            SignalDataPosition = 15;
        }

        /// <summary>
        /// Converts the byte array into a service data set and EEG data set.
        /// </summary>
        /// <param name="contents_">Valid packet data.</param>
        public override void SetData(byte[] contents_) {
            // With no chips the method returns before allocating, so ServiceData and Signal keep
            // whatever the previous packet left in them.
            if (ChipCount == 0)
                return;
            // a packet may be for control purpose and have no signal data
            ServiceData = new int[ServiceChannelCount];
            // The signal array holds TotalSignalChannelCount samples times Density, so one packet
            // carries several samples per channel.
            Signal = new int[TotalSignalChannelCount * Density];
            // subtype is encoded in 1 byte
            int subtype = contents_[SubTypePosition];
            ServiceData[0] = subtype;
            // The unsigned four-byte value is cast to int, so values above int.MaxValue come out
            // negative.
            ServiceData[1] = (int) ByteProcess.GetUInt4(contents_, ServiceDataPosition); // digital marks are encoded in 4 bytes
            ServiceData[2] = (int) ByteProcess.GetUInt4(contents_, ServiceDataPosition + 4);
            ServiceData[3] = (int) ByteProcess.GetUInt4(contents_, ServiceDataPosition + 6);
            // Sample c starts at SignalDataPosition + c * BPS; with a BPS of 3, sample 2 starts at
            // byte 21.
            for (int c = 0; c < Signal.Length; c++)
                Signal[c] = ByteProcess.GetInt3(contents_, SignalDataPosition + c * BPS);
        }
    }
}
