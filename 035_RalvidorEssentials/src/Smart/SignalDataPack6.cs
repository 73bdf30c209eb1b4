namespace Ralvidor.Essentials.Smart {
    /// <summary>
    /// Represents the SIGNAL/2 AJ-6 data packet.
    /// </summary>
    internal class SignalDataPack6 : SignalDataPackBase {
        /// <summary>
        /// Packet data size in bytes.
        /// </summary>
        public const int PACKETDATASIZE = 23;

        /// <summary>
        /// Creates a new instance of the class.
        /// </summary>
        public SignalDataPack6() {
            PacketDataSize = PACKETDATASIZE;
            SetParameters(1, 3, 6, 3, 1);
            SubTypePosition = 2;
            ServiceDataPosition = 5;
            // Byte 9 sits between the marks (5 to 8) and the signal data, which starts at 10.
            SignalDataPosition = 10;
        }

        /// <summary>
        /// Converts the byte array into a service data set and EEG data set.
        /// </summary>
        /// <param name="contents_">Valid packet data.</param>
        public override void SetData(byte[] contents_) {
            // With no chips the method returns early, leaving previous arrays in place.
            if (ChipCount == 0)
                return;
            // a packet may be for control purpose and have no signal data
            ServiceData = new int[ServiceChannelCount];
            Signal = new int[TotalSignalChannelCount];
            // subtype is encoded in 1 byte
            int subtype = contents_[SubTypePosition];
            ServiceData[0] = subtype;
            ServiceData[1] = (int) ByteProcess.GetUInt4(contents_, ServiceDataPosition); // digital marks are encoded in 4 bytes
            // This layout has a single one-byte service field at a fixed offset, so only three
            // service slots are filled.
            ServiceData[2] = contents_[9];
            for (int c = 0; c < TotalSignalChannelCount; c++) {
                // Channel c is read at 10 + c * BPS; with a BPS of 3, channel 1 starts at 13.
                Signal[c] = ByteProcess.GetInt3(contents_, SignalDataPosition + c * BPS);
            }
        }
    }
}
