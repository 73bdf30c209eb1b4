namespace Ralvidor.Essentials.Smart {
    /// <summary>
    /// Represents the SIGNAL/2 AJ-4 data packet.
    /// </summary>
    internal class SignalDataPack4 : SignalDataPackBase {
        /// <summary>
        /// Packet data size in bytes.
        /// </summary>
        public const int PACKETDATASIZE = 15;

        /// <summary>
        /// Creates a new instance of the class.
        /// </summary>
        public SignalDataPack4() {
            PacketDataSize = PACKETDATASIZE;
            SetParameters(1, 4, 4, 3, 1);
            SubTypePosition = 2;
            ServiceDataPosition = 5;
            // The 15 data bytes run from 5 to 19: three one-byte service fields at 5 to 7, then
            // the signal, which starts at 8 and ends with the data, as in the other layouts.
            SignalDataPosition = 8;
        }

        /// <summary>
        /// Converts the byte array into a service data set and EEG data set.
        /// </summary>
        /// <param name="contents_">Valid packet data.</param>
        public override void SetData(byte[] contents_) {
            // With no chips nothing is reallocated, and stale arrays from the previous call
            // remain.
            if (ChipCount == 0)
                return;
            // a packet may be for control purpose and have no signal data
            ServiceData = new int[ServiceChannelCount];
            Signal = new int[TotalSignalChannelCount];
            // subtype is encoded in 1 byte
            int subtype = contents_[SubTypePosition];
            ServiceData[0] = subtype;
            // Each service field is a single byte, so it falls in the range 0 to 255.
            ServiceData[1] = contents_[ServiceDataPosition];
            ServiceData[2] = contents_[ServiceDataPosition + 1];
            ServiceData[3] = contents_[ServiceDataPosition + 2];
            for (int c = 0; c < TotalSignalChannelCount; c++) {
                // Channel c is read at SignalDataPosition + c * BPS; with a BPS of 3, channel 1
                // starts at 11.
                Signal[c] = ByteProcess.GetInt3(contents_, SignalDataPosition + c * BPS);
            }
        }
    }
}
