namespace Ralvidor.Essentials.Smart {
    /// <summary>
    /// Represents the SIGNAL/2 AJ-16 data packet.
    /// </summary>
    internal class SignalDataPack16 : SignalDataPackBase {
        /// <summary>
        /// Packet data size in bytes.
        /// </summary>
        public const int PACKETDATASIZE = 56;

        /// <summary>
        /// Creates a new instance of the class.
        /// </summary>
        public SignalDataPack16() {
            PacketDataSize = PACKETDATASIZE;
            SetParameters(2, 4, 8, 3, 1);
            SubTypePosition = 2;
            ServiceDataPosition = 5;
            // Signal data starts at 13 here, two bytes earlier than the 64-channel layouts.
            SignalDataPosition = 13;
        }

        /// <summary>
        /// Converts the byte array into a service data set and EEG data set.
        /// </summary>
        /// <param name="contents_">Valid packet data.</param>
        public override void SetData(byte[] contents_) {
            // With no chips the method leaves the arrays from the previous call unchanged.
            if (ChipCount == 0)
                return;
            // a packet may be for control purpose and have no signal data
            ServiceData = new int[ServiceChannelCount];
            Signal = new int[TotalSignalChannelCount];
            // subtype is encoded in 1 byte
            int subtype = contents_[SubTypePosition];
            ServiceData[0] = subtype;
            ServiceData[1] = (int) ByteProcess.GetUInt4(contents_, ServiceDataPosition); // digital marks are encoded in 4 bytes
            // These two fields are read as two-byte unsigned values, so they never go negative,
            // unlike the four-byte casts in the other layouts.
            ServiceData[2] = ByteProcess.GetUshort(contents_, ServiceDataPosition + 4);  // impedance checks are encoded in 2 bytes
            ServiceData[3] = ByteProcess.GetUshort(contents_, ServiceDataPosition + 6);
            for (int c = 0; c < TotalSignalChannelCount; c++) {
                // Sample c is read at SignalDataPosition + c * BPS; with a BPS of 3, channel 2 is
                // at byte 19.
                Signal[c] = ByteProcess.GetInt3(contents_, SignalDataPosition + c * BPS);
            }
        }
    }
}
