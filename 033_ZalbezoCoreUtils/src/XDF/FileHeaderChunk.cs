/*
 * Holds the file header chunk's XML text. Reading decodes the bytes after the tag as UTF-8. A
 * newly built chunk gets a minimal XML header through SetText, which also sizes the chunk.
 */
using System.IO;
using System.Text;

namespace Zalbezo.CoreUtils.XDF
{
    public class FileHeaderChunk : XDFChunk
    {
        private const string defaultText = "<?xml version=\"1.0\"?><info><version>1.0</version></info>";
        /// <summary>
        /// Only the 2-byte tag comes before the text.
        /// </summary>
        private static readonly ulong fixedPartSize = 0 + 2;
        private string chunkData;

        public FileHeaderChunk(BinaryReader br, ulong chunkLength) : base(ChunkTag.FileHeader, chunkLength)
        {
            var c = br.ReadBytes((int)(chunkLength - fixedPartSize));
            chunkData = Encoding.UTF8.GetString(c);
        }

        public FileHeaderChunk() : base(ChunkTag.FileHeader)
        {
            SetText(defaultText);
        }

        public override string GetText()
        {
            return chunkData;
        }

        public override void SetText(string text)
        {
            chunkData = text;
            // Length is the UTF-8 byte count plus the tag, so "abc" gives 5.
            ChunkLength = (ulong)Encoding.UTF8.GetByteCount(chunkData) + fixedPartSize;
        }

        public override void WriteChunk(BinaryWriter bw)
        {
            base.WriteChunk(bw);
            char[] temp = chunkData.ToCharArray();
            // Writing chars relies on bw encoding them as UTF-8, so that the bytes written match
            // ChunkLength.
            bw.Write(temp, 0, temp.Length);
        }
    }
}
