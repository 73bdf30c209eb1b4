/*
 * Read-only result of the external HRV process: a detection flag, then time-domain and
 * frequency-domain statistics, read in that fixed order from one binary stream.
 */
using System;
using System.IO;
using Zalbezo.CoreUtils.Helpers;
using Zalbezo.CoreUtils.Interfaces;

namespace NordeNix.Common.ML2Wrapper.HRV
{

    public class HRVAnalyzerOutputData : IExternalSerializable
    {
        public bool DetectionFlag { get; set; }
        public HrvTimeStats HrvTimeStats { get; set; }
        public HrvFreqStats HrvFreqStats { get; set; }

        public void Serialize(BinaryWriter writer)
        {
            throw new System.NotSupportedException();
        }

        public void Deserialize(BinaryReader reader)
        {
            // The flag is stored as a 32-bit integer; any positive value means true, so zero and
            // negatives both give false.
            DetectionFlag = reader.ReadInt32() > 0;
            HrvTimeStats = ExternalSerializationHelper.Deserialize<HrvTimeStats>(reader);
            HrvFreqStats = ExternalSerializationHelper.Deserialize<HrvFreqStats>(reader);
        }
    }
}
