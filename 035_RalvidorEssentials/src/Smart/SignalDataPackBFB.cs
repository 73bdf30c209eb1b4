namespace Ralvidor.Essentials.Smart {
    /// <summary>
    /// Represents the SIGNAL/2 AJ-8 data packet.
    /// </summary>
    internal class SignalDataPackBFB : SignalDataPackBase {
        /// <summary>
        /// Packet data size in bytes.
        /// </summary>
        public const int PACKETDATASIZE = 8;

        /// <summary>
        /// Creates a new instance of the class.
        /// </summary>
        public SignalDataPackBFB() {
            // The size is written as a literal; it must be kept equal to PACKETDATASIZE by hand.
            PacketDataSize = 8;
            SetParameters(1, 3, 2, 3, 1);
            SubTypePosition = 2;
            ServiceDataPosition = 5;
            SignalDataPosition = 7;
        }

        /// <summary>
        /// Converts the byte array into a service data set and EEG data set.
        /// </summary>
        /// <param name="contents_">Valid packet data.</param>
        public override void SetData(byte[] contents_) {
            // With no chips nothing is reallocated, and the previous arrays stay in place.
            if (ChipCount == 0)
                return;
            // a packet may be for control purpose and have no signal data
            ServiceData = new int[ServiceChannelCount];
            Signal = new int[TotalSignalChannelCount];
            // subtype is encoded in 1 byte
            int subtype = contents_[SubTypePosition];
            ServiceData[0] = subtype;
            // Both service fields here are single bytes, so they fall in the range 0 to 255.
            ServiceData[1] = contents_[ServiceDataPosition];
            ServiceData[2] = contents_[ServiceDataPosition + 1];
            for (int c = 0; c < TotalSignalChannelCount; c++) {
                // Channel c is read at 7 + c * BPS; with a BPS of 3, channel 1 starts at 10.
                Signal[c] = ByteProcess.GetInt3(contents_, SignalDataPosition + c * BPS);
            }
        }
    }
}
