/*
 * Base class for every chunk type here. It holds the tag and length and writes the common header:
 * the length in variable-length form, then the tag as a 2-byte value. ChunkLength counts the tag
 * and the body but not the length field itself. The static helpers encode and decode the
 * variable-length integers that are also used for sample counts.
 */
using System;
using System.IO;
using System.Text;

namespace Zalbezo.CoreUtils.XDF
{
    public abstract class XDFChunk //Not trying to extend a generic chunk (kind of defeats the idea of a chunk)
    {
        protected readonly ChunkTag ChunkTag;
        protected  ulong ChunkLength;

        protected XDFChunk(ChunkTag chunkTag)
        {
            ChunkTag = chunkTag;
        }

        protected XDFChunk(ChunkTag chunkTag, ulong chunkLength) : this(chunkTag)
        {
            ChunkLength = chunkLength;
        }

        public virtual string GetText()
        {
            return string.Empty;
        }

        public abstract void SetText(string text);

        public virtual void WriteChunk(BinaryWriter bw)
        {
            WriteVariableLength(bw, ChunkLength);
            bw.Write((ushort)ChunkTag);
        }

        /// <summary>
        /// Picks the smallest of 1, 4 or 8 bytes that holds length: 255 gives 1, 256 gives 4, and
        /// anything above uint.MaxValue gives 8.
        /// </summary>
        public static byte GetLengthBytes(ulong length)
        {
            return (byte)(length <= byte.MaxValue ? 1 : length <= uint.MaxValue ? 4 : 8);
        }

        public static ulong ReadVariableLength(BinaryReader br)
        {
            // The size byte comes first, and any value other than 1, 4 or 8 is rejected.
            var lengthBytes = br.ReadByte();
            switch (lengthBytes)
            {
                case 1: //1 byte for chunk length
                    return br.ReadByte();
                case 4: //4 bytes for chunk length
                    return br.ReadUInt32();
                case 8: //8 bytes for chunk length
                    return br.ReadUInt64();
                default:
                    throw new ArgumentException("XDFFile is incorrectly formatted: numLengthBytes is an illegal value.");
            }
        }

        public static void WriteVariableLength(BinaryWriter bw, ulong length)
        {
            byte lengthBytes = GetLengthBytes(length);
            // BitConverter yields 8 bytes in machine order. Writing the first lengthBytes keeps
            // the low-order bytes on a little-endian machine, which matches BinaryReader's
            // little-endian reads.
            var lengthArray = BitConverter.GetBytes(length);

            bw.Write(lengthBytes);
            bw.Write(lengthArray, 0, lengthBytes);
        }

        public static void WriteMagicCode(BinaryWriter bw)
        {
            bw.Write("XDF:".ToCharArray(), 0, 4);
        }
    }
}
