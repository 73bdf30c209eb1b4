namespace Ralvidor.Essentials.Smart {
    /// <summary>
    /// Represents the SIGNAL/2 AJ-8 (black square) data packet.
    /// </summary>
    internal class SignalDataPack8b : SignalDataPackBase {
        /// <summary>
        /// Packet data size in bytes.
        /// </summary>
        public const int PACKETDATASIZE = 29;

        /// <summary>
        /// Creates a new instance of the class.
        /// </summary>
        public SignalDataPack8b() {
            PacketDataSize = PACKETDATASIZE;
            SetParameters(1, 4, 8, 3, 1);
            SubTypePosition = 2;
            ServiceDataPosition = 5;
            // Signal data starts at 10, two bytes before the SignalDataPack8 layout, although the
            // parameters are identical.
            SignalDataPosition = 10;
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
            // The unsigned four-byte value is cast to int, so values above int.MaxValue appear
            // negative.
            ServiceData[1] = (int) ByteProcess.GetUInt4(contents_, ServiceDataPosition); // digital marks are encoded in 4 bytes
            ServiceData[2] = (int) ByteProcess.GetUInt4(contents_, ServiceDataPosition + 4);
            ServiceData[3] = (int) ByteProcess.GetUInt4(contents_, ServiceDataPosition + 6);
            // Channel c is read at 10 + c * BPS; with a BPS of 3, channel 1 starts at 13.
            for (int c = 0; c < TotalSignalChannelCount; c++)
                Signal[c] = ByteProcess.GetInt3(contents_, SignalDataPosition + c * BPS);
        }
    }
}
