/*
 * Reads and rewrites a boundary chunk, keeping its payload as raw bytes. The constructor consumes
 * chunkLength minus the 2-byte tag from the reader, and WriteChunk writes the header followed by
 * those same bytes, so a chunk that is read round-trips unchanged.
 */
using System.IO;

namespace Zalbezo.CoreUtils.XDF
{
    public class BoundaryChunk : XDFChunk
    {
        public  byte[] chunkData;

        public BoundaryChunk(BinaryReader br, ulong chunkLength) : base(ChunkTag.Boundary, chunkLength)
        {
            // chunkLength includes the 2-byte tag, so a chunkLength of 18 yields a 16-byte
            // payload.
            chunkData = new byte[chunkLength - 2];
            for (int chnl = 0; chnl < (int)chunkLength - 2; chnl++)
            {
                chunkData[chnl] = br.ReadByte();
            }
            byte[] boundaryBytes = { 0x43, 0xa5, 0x46, 0xdc, 0xcb, 0xf5, 0x41, 0x0f, 0xb3, 0x0e, 0xd5, 0x46, 0x73, 0x83, 0xcb, 0xe4 };
            if(chunkData[0] != boundaryBytes[0] || chunkData[1] != boundaryBytes[1] 
               || chunkData[2] != boundaryBytes[2] || chunkData[3] != boundaryBytes[3] 
               || chunkData[4] != boundaryBytes[4] || chunkData[5] != boundaryBytes[5] 
               || chunkData[6] != boundaryBytes[6] || chunkData[7] != boundaryBytes[7] 
               || chunkData[8] != boundaryBytes[8] || chunkData[9] != boundaryBytes[9]
               || chunkData[10] != boundaryBytes[10] || chunkData[11] != boundaryBytes[11]
               || chunkData[12] != boundaryBytes[12] || chunkData[13] != boundaryBytes[13]
               || chunkData[14] != boundaryBytes[14] || chunkData[15] != boundaryBytes[15]
               )
            {
                //not valid boundary bytes passed
            }
        }

        public override string GetText()
        {
            // Returns fixed text whatever chunkData holds.
            return "0x43 0xA5 0x46 0xDC 0xCB 0xF5 0x41 0x0F 0xB3 0x0E 0xD5 0x46 0x73 0x83 0xCB 0xE4";
        }

        /// <summary>
        /// Text cannot change the payload; SetText ignores its argument.
        /// </summary>
        public override void SetText(string text)
        {
        }

        public override void WriteChunk(BinaryWriter bw)
        {
            base.WriteChunk(bw);
            // The loop bound comes from ChunkLength, so chunkData must still be ChunkLength - 2
            // bytes long when writing.
            for (int chnl = 0; chnl < (int)ChunkLength - 2; chnl++)
            {
                bw.Write(chunkData[chnl]);
            }
        }
    }
}
