namespace Ralvidor.Essentials.Smart {
    /// <summary>
    /// Represents the SIGNAL/2 AJ64 data packet.
    /// </summary>
    internal class SignalDataPack64 : SignalDataPackBase {
        /// <summary>
        /// Packet data size in bytes.
        /// </summary>
        public const int PACKETDATASIZE = 202;

        /// <summary>
        /// Creates a new instance of the class.
        /// </summary>
        public SignalDataPack64() {
            PacketDataSize = PACKETDATASIZE;
            // Unlike the 64x8 packet, this one holds one sample per channel, so the signal array
            // is sized by channel count alone.
            SetParameters(8, 4, 8, 3, 1);
            SubTypePosition = 2;
            ServiceDataPosition = 5;
            SignalDataPosition = 15;
        }

        /// <summary>
        /// Converts the byte array into a service data set and EEG data set.
        /// </summary>
        /// <param name="contents_">Valid packet data.</param>
        public override void SetData(byte[] contents_) {
            // With no chips nothing is allocated, and the arrays from the previous call stay in
            // place.
            if (ChipCount == 0)
                return;
            // a packet may be for control purpose and have no signal data
            ServiceData = new int[ServiceChannelCount];
            Signal = new int[TotalSignalChannelCount];
            // subtype is encoded in 1 byte
            int subtype = contents_[SubTypePosition];
            ServiceData[0] = subtype;
            // The unsigned four-byte value is cast to int, so values above int.MaxValue become
            // negative.
            ServiceData[1] = (int) ByteProcess.GetUInt4(contents_, ServiceDataPosition); // digital marks are encoded in 4 bytes
            ServiceData[2] = (int) ByteProcess.GetUInt4(contents_, ServiceDataPosition + 4);
            ServiceData[3] = (int) ByteProcess.GetUInt4(contents_, ServiceDataPosition + 6);
            for (int c = 0; c < TotalSignalChannelCount; c++) {
                // Each sample is three bytes read at SignalDataPosition + c * BPS; with a BPS of
                // 3, channel 1 starts at byte 18.
                Signal[c] = ByteProcess.GetInt3(contents_, SignalDataPosition + c * BPS);
            }
        }
    }
}
