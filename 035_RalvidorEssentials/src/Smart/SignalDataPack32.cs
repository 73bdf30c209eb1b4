/*
 * Decodes the 106-byte signal layout for 4 chips of 8 channels at 3 bytes per sample. The sub-type
 * byte and three service words fill ServiceData, and 32 samples follow end to end from offset 15
 * of the raw packet.
 */
using Ralvidor.Essentials.Smart;

namespace Ralvidor.Essentials.Smart
{
    class SignalDataPack32 : SignalDataPackBase
    {
        public const int PACKETDATASIZE = 106;
        public SignalDataPack32() : base()
        {
            PacketDataSize = PACKETDATASIZE;
            SetParameters(4, 4, 8, 3, 1);
            SubTypePosition = 2;
            ServiceDataPosition = 5;
            SignalDataPosition = 15;
        }

        public override void SetData(byte[] contents_)
        {
            if (this.ChipCount == 0)
                return;

            ServiceData = new int[this.ServiceChannelCount];
            Signal = new int[this.TotalSignalChannelCount];

            int i;

            int serviceData1 = (contents_[SubTypePosition]);
            ServiceData[0] = serviceData1;

            ServiceData[1] = (int)ByteProcess.GetUInt4(contents_, ServiceDataPosition);
            ServiceData[2] = (int)ByteProcess.GetUInt4(contents_, ServiceDataPosition + 4);
            ServiceData[3] = (int)ByteProcess.GetUInt4(contents_, ServiceDataPosition + 6);

            // The last sample starts at 15 + 31 × 3 = 108 and ends at 110, which is the final byte
            // of a 111-byte packet (5 + 106).
            for (i = 0; i < this.TotalSignalChannelCount; i++)
                Signal[i] = ByteProcess.GetInt3(contents_, SignalDataPosition + i * this.BPS);
        }
    }
}
