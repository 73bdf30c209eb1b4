/*
 * Serializes an optional 2-D HFOIntervals array as an Int32 presence flag, followed by the array
 * through ArrayHelpers only when present.
 */
using Zalbezo.CoreUtils.Helpers;
using System.IO;

namespace Nordenix.Common.Cloud
{
    public class RecordingDynamics : IExternalSerializable
    {
        public double[,] HFOIntervals { get; set; } = null;

        public void Deserialize(BinaryReader reader)
        {
            // Any positive flag counts as present. Zero or a negative value skips reading and
            // leaves HFOIntervals as it was, null on a fresh object.
            if (reader.ReadInt32() > 0)
                HFOIntervals = ArrayHelpers.ReadfromBinaryReader(reader);
        }

        public void Serialize(BinaryWriter writer)
        {
            if (HFOIntervals == null)
                writer.Write(0);
            else
            {
                writer.Write(1);
                ArrayHelpers.SaveAsBinary(HFOIntervals, writer);
            }
        }
    }
}
