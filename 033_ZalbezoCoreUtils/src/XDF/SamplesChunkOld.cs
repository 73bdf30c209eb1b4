/*
 * Treats a samples chunk as a stream id, a sample count and an opaque byte payload, and never
 * decodes the values.
 */
using System.IO;

namespace Zalbezo.CoreUtils.XDF
{
    internal class SamplesChunkOld : XDFChunk
    {
        /// <summary>
        /// 6 = 4-byte stream id + 2-byte tag.
        /// </summary>
        private static readonly ulong fixedPartSize = 0 + 4 + 2;

        public readonly int StreamID;
        public    byte[] chunkData;
        public    ulong NumSamples;

        public SamplesChunkOld(BinaryReader br, ulong chunkLength)
            : base(ChunkTag.Samples, chunkLength)
        {
            StreamID = br.ReadInt32();
            NumSamples = ReadVariableLength(br);
            // Header bytes after the length field are 6 fixed + 1 size byte + the count's bytes.
            // For example, NumSamples 300 needs 4 count bytes, so 11 is subtracted from
            // chunkLength.
            var oldLength = fixedPartSize + 1 + GetLengthBytes(NumSamples);
            chunkData = new byte[chunkLength - oldLength];
            br.Read(chunkData, 0, chunkData.Length);
        }

        /// <summary>
        /// StreamID is readonly and set only when reading, so chunks built here write stream id 0.
        /// </summary>
        public SamplesChunkOld() : base(ChunkTag.Samples)
        {
        }

        public override string GetText()
        {
            return "Binary Data";
        }

        public override void SetText(string text)
        {
        }

        /// <summary>
        /// Recomputes ChunkLength the same way the reading constructor derives the payload size.
        /// </summary>
        public void SetChunkData(ulong numSamples, byte[] data)
        {
            chunkData = data;
            NumSamples = numSamples;
            var oldLength = fixedPartSize + 1 + GetLengthBytes(NumSamples);
            ChunkLength = (ulong)chunkData.Length + oldLength;
        }

        public override void WriteChunk(BinaryWriter bw)
        {
            base.WriteChunk(bw);
            bw.Write(StreamID);
            WriteVariableLength(bw, NumSamples);
            bw.Write(chunkData, 0, chunkData.Length);
        }
    }
}
