/*
 * Decodes the 81-byte interleaved layout for 3 chips. Each chip's block holds one 3-byte service
 * sample followed by eight 3-byte signal samples. SetData walks the blocks with a running offset
 * and appends service values to ServiceData and signals to Signal in chip order.
 */
using Ralvidor.Essentials.Smart;

namespace Ralvidor.Essentials.Smart
{
    class SignalDataPackBCI : SignalDataPackBase
    {
        public const int PACKETDATASIZE = 81;
        public SignalDataPackBCI() : base() 
        {
            PacketDataSize = PACKETDATASIZE;
            SetParameters(3, 1, 8, 3, 1);
            SubTypePosition = 2;
            ServiceDataPosition = 0;
            SignalDataPosition = 5;
        }

        public override void SetData(byte[] contents_)
        {
            if (this.ChipCount == 0)
                return;

            ServiceData = new int[this.ChipCount * this.ServiceChannelCount];
            Signal = new int[this.TotalSignalChannelCount];
     
            var subtype = contents_[SubTypePosition];
            int j = 0, k = 0;
            // Each block is 27 bytes: chip 0 sits at 5 to 31, chip 1 at 32 to 58 and chip 2 at 59
            // to 85, which uses the 81 data bytes exactly.
            int p = SignalDataPosition;
            for (var i = 0; i < ChipCount; i++)
            {
                for (var l = 0; l < ServiceChannelCount; l++)
                {
                    uint srvdata = (uint)ByteProcess.GetInt3(contents_, p + l * this.BPS);
                    if (i == 0)
                    {
                        // For the first chip the sub-type is moved to bits 24 to 31 and combined
                        // with srvdata shifted right by 8, since GetInt3 returns the 3-byte value
                        // in bits 8 to 31.
                        ServiceData[j] = (int)((srvdata >> 8) | ((uint)subtype << 24));
                    }
                    else
                        ServiceData[j] = (int)srvdata;
                    j = j + 1;
                }
                // Moves past the service samples so the signal loop starts right after them.
                p = p + ServiceChannelCount * this.BPS;

                for (var l = 0; l < SignalChannelCount; l++)
                    Signal[k++] = ByteProcess.GetInt3(contents_, p + l * this.BPS);
                p = p + SignalChannelCount * this.BPS;
            }
        }
    }
}
