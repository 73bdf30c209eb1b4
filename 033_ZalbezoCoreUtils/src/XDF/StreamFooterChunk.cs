/*
 * Holds a stream footer chunk, a stream id followed by UTF-8 text, and reads it from or writes it
 * to the chunk format.
 */
using System.IO;
using System.Text;

namespace Zalbezo.CoreUtils.XDF
{
    public class StreamFooterChunk : XDFChunk
    {
        /// <summary>
        /// 2-byte tag + 4-byte StreamID.
        /// </summary>
        private static readonly ulong fixedPartSize = 0 + 6;

        public  int StreamID;
        private string chunkData;

        public StreamFooterChunk(BinaryReader br, ulong chunkLength) : base(ChunkTag.StreamFooter, chunkLength)
        {
            StreamID = br.ReadInt32();
            // The remaining chunkLength - 6 bytes are the footer text.
            var c = br.ReadBytes((int)(chunkLength - fixedPartSize));
            chunkData = Encoding.UTF8.GetString(c);
        }

        /// <summary>
        /// ChunkLength stays 0 and chunkData null until SetText is called, so SetText must come
        /// before WriteChunk.
        /// </summary>
        public StreamFooterChunk() : base(ChunkTag.StreamFooter)
        {
        }

        public override string GetText()
        {
            return chunkData;
        }

        public override void SetText(string text)
        {
            chunkData = text;
            ChunkLength = (ulong)Encoding.UTF8.GetByteCount(chunkData) + fixedPartSize;
        }

        public override void WriteChunk(BinaryWriter bw)
        {
            base.WriteChunk(bw);
            bw.Write(StreamID);
            var temp = chunkData.ToCharArray();
            // Chars go out through bw's encoding, which must be UTF-8 to match the byte count set
            // in SetText.
            bw.Write(temp, 0, temp.Length);
        }
    }
}
