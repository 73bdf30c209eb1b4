/*
 * Write-only input for the external HRV process: a sampling rate plus ECG samples, with no way to
 * read them back.
 */
using System.IO;
using Zalbezo.CoreUtils.Helpers;
using Zalbezo.CoreUtils.Interfaces;

namespace NordeNix.Common.ML2Wrapper.HRV
{
    public class HRVAnalyzerInputData : IExternalSerializable
    {
        public double SamplingRate { get; set; }
        public double[] Ecg { get; set; }

        public void Serialize(BinaryWriter writer)
        {
            // Narrowed to float, so any precision beyond single is lost before the sample array is
            // written.
            writer.Write((float)SamplingRate);
            ArrayHelpers.SaveAsBinary2DFloat(Ecg, writer);
        }

        public void Deserialize(BinaryReader reader)
        {
            throw new System.NotSupportedException();
        }
    }
}
