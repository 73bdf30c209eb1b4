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
            // Signal starts at 9, directly after the four bytes of digital marks at 5.
            SignalDataPosition = 9;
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
            // The cast from the unsigned value wraps above int.MaxValue into negative numbers.
            ServiceData[1] = (int) ByteProcess.GetUInt4(contents_, ServiceDataPosition); // digital marks are encoded in 4 bytes
            ServiceData[2] = (int) ByteProcess.GetUInt4(contents_, ServiceDataPosition + 4);
            ServiceData[3] = (int) ByteProcess.GetUInt4(contents_, ServiceDataPosition + 6);
            for (int c = 0; c < TotalSignalChannelCount; c++) {
                // Channel c is read at SignalDataPosition + c * BPS; with a BPS of 3, channel 1
                // starts at 12.
                Signal[c] = ByteProcess.GetInt3(contents_, SignalDataPosition + c * BPS);
            }
        }
    }
}
