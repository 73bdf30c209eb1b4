/*
 * Copies a packet's payload into Data. The constructor takes the length reported by GetDataLength
 * and copies that many bytes starting at DataPosition, stopping early if the buffer ends first.
 */
namespace Ralvidor.Essentials.Smart
{
    /// <summary>
    /// Base class for messages with data
    /// </summary>
    public abstract class PacketData : PacketBase
    {
        public byte[] Data { get; protected set; } = null;

        public PacketData() : base() {}

        public PacketData(byte[] contents) : base(contents)
        {
            //extends the base constructor

            var datalen = GetDataLength();
            // A length of zero or less leaves Data null. A short buffer leaves the uncopied tail
            // as zeros: a length of 5 with an 8-byte buffer copies offsets 5 to 7 and leaves
            // Data[3] and Data[4] at 0.
            if (datalen > 0)
            {
                Data = new byte[datalen];
                for (int i = 0; i < datalen; i++)
                {
                    int pos = SmartConst.DataPosition + i;
                    if (pos >= contents.Length)
                        break;

                    Data[i] = contents[pos];
                }
            }
        }
    }
}
