/*
 * Models a clock-offset chunk of one stream id and two doubles, read and written in the same
 * order: streamID, collectionTime, offsetValue.
 */
using System.IO;

namespace Zalbezo.CoreUtils.XDF
{
    public class ClockOffsetChunk : XDFChunk
    {
        public double collectionTime { get; set; }
        public double offsetValue    { get; set; }

        public int    streamID { get; set; }

        public ClockOffsetChunk() : base(ChunkTag.ClockOffset)
        {
            // 22 bytes = 2 tag + 4 streamID + 8 collectionTime + 8 offsetValue.
            ChunkLength = 22;
        }

        public ClockOffsetChunk(BinaryReader br, ulong chunkLength) : base(ChunkTag.ClockOffset, chunkLength)
        {
            streamID = br.ReadInt32();
            collectionTime = br.ReadDouble();
            offsetValue = br.ReadDouble();
        }

        public override string GetText()
        {
            // Gives newline-separated "name: value" lines for display; SetText ignores text, so
            // this is output only.
            return "streamID: " + streamID.ToString() + "\n" + 
                   "collectionTime: " + collectionTime.ToString() + "\n" +
                   "offsetValue: " + offsetValue.ToString() + "\n";
        }

        public override void SetText(string text)
        {
        }

        public override void WriteChunk(BinaryWriter bw)
        {
            base.WriteChunk(bw);
            bw.Write(streamID);
            bw.Write(collectionTime);
            bw.Write(offsetValue);
        }
    }
}
