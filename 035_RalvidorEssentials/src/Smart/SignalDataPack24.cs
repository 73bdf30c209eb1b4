/*
 * Decodes the 81-byte signal layout for 3 chips of 8 channels each, at 3 bytes per sample. SetData
 * reads the sub-type byte and three service words into ServiceData, then 24 signal samples laid
 * end to end from offset 14 of the raw packet.
 */
using Ralvidor.Essentials.Smart;

namespace Ralvidor.Essentials.Smart
{
    class SignalDataPack24 : SignalDataPackBase
    {
        public const int PACKETDATASIZE = 81;
        public SignalDataPack24() : base() 
        {
            PacketDataSize = PACKETDATASIZE;
            SetParameters(3, 4, 8, 3, 1);
            SubTypePosition = 2;
            ServiceDataPosition = 5;
            SignalDataPosition = 14;
        }

        public override void SetData(byte[] contents_)
        {
            if (this.ChipCount == 0)
                return;

            ServiceData = new int[this.ServiceChannelCount];
            Signal = new int[this.TotalSignalChannelCount];
     
            int i = 0;

            int serviceData1 = (contents_[SubTypePosition]);
            ServiceData[0] = serviceData1;

            ServiceData[1] = (int)ByteProcess.GetUInt4(contents_, ServiceDataPosition);
            ServiceData[2] = (int)ByteProcess.GetUInt4(contents_, ServiceDataPosition + 4);
            ServiceData[3] = (int)ByteProcess.GetUInt4(contents_, ServiceDataPosition + 6);

            // Samples run from offset 14 to 14 + 23 × 3 + 2 = 85, which is the last byte of an
            // 86-byte packet (5 + 81).
            for (i = 0; i < this.TotalSignalChannelCount; i++)
                Signal[i] = ByteProcess.GetInt3(contents_, SignalDataPosition + i * this.BPS);
        }
    }
}
