/*
 * Writes a protocol followed by the feedback and measure indices as two four-byte integers;
 * reading back is not supported and Deserialize always throws.
 */
using Nordenix.CoreUtils.Neurofeedback.Protocol;
using Zalbezo.CoreUtils.Helpers;
using System.IO;

namespace Nordenix.CoreUtils.Neurofeedback
{
    public class NFBMeasureSetting : IExternalSerializable
    {
        public NFBProtocol Protocol { get; set; }
        public int FeedbackNo { get; set; }
        public int MeasureNo { get; set; }

        public void Serialize(BinaryWriter writer)
        {
            Protocol.Serialize(writer);
            writer.Write(FeedbackNo);
            writer.Write(MeasureNo);
        }

        public void Deserialize(BinaryReader reader)
        {
            throw new System.NotSupportedException();
        }
    }
}
