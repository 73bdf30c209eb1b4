using System.IO;

namespace Zalbezo.CoreUtils.XDF
{
    public class FileHeaderChunk : XDFChunk
    {
        private const string defaultText = "<?xml version=\"1.0\"?><info><version>1.0</version></info>";
        private static readonly ulong fixedPartSize = 0 + 2;
        private string chunkData;

        public FileHeaderChunk(BinaryReader br, ulong chunkLength) : base(ChunkTag.FileHeader, chunkLength)
        {
            var c = new char[chunkLength - fixedPartSize];
            br.Read(c, 0, c.Length);
            chunkData = new string(c);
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
            ChunkLength = (ulong)chunkData.Length + fixedPartSize;
        }

        public override void WriteChunk(BinaryWriter bw)
        {
            base.WriteChunk(bw);
            char[] temp = chunkData.ToCharArray();
            bw.Write(temp, 0, temp.Length);
        }
    }
}
