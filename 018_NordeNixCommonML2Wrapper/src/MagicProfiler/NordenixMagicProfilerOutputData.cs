/*
 * Decodes the profiler's binary result and maps it into a LocalProfilerResult. Deserialize reads
 * the profile scores first. It then reads a detection flag that decides whether the eyes-closed
 * values are present, followed by the eyes-open, ERP and reaction-time sections in a fixed order.
 * Writing is not supported.
 */
using System;
using System.IO;
using Zalbezo.CoreUtils.Helpers;
using Zalbezo.CoreUtils.Interfaces;
using Nordenix.Common.Cloud;

namespace NordeNix.Common.ML2Wrapper.MagicProfiler
{
    public class NordenixMagicProfilerOutputData : IExternalSerializable
    {
        public double PeakAlpha1 { get; set; }
        public double PeakAlpha2 { get; set; }
        public double AlphaAsymmetry { get; set; }
        public ProfileScores Scores { get; set; }
        public ERPPACPLVResult ErpPacPlvResult { get; set; }
        public RecordingDynamics EyesClosedDynamics { get; set; }
        public RecordingDynamics EyesOpenDynamics { get; set; }
        public RecordingDynamics ERPDynamics { get; set; }
        public HRVFeatures ECHRVFeatures { get; set; }
        public ERPReactionTimeStats ERPReactionTimeStats { get; set; }
        public VisOddballERPCharacteristics VisOddballERPShape { get; set; }

        public void Deserialize(BinaryReader stream)
        {
            Scores = ExternalSerializationHelper.Deserialize<ProfileScores>(stream);
            
            // Read as a 32-bit integer; only a positive value means the stream holds the next
            // block of two doubles and two records.
            var heartRateDetectionFlag = stream.ReadInt32();
            
            // Initialize with default/null values
            PeakAlpha1 = 0.0;
            AlphaAsymmetry = 0.0;
            EyesClosedDynamics = null;
            
            // When the flag is zero or negative, that block is absent from the stream: PeakAlpha1
            // and AlphaAsymmetry stay 0.0, EyesClosedDynamics stays null, and ECHRVFeatures is not
            // reset here.
            if (heartRateDetectionFlag > 0)
            {
                PeakAlpha1 = stream.ReadDouble();
                AlphaAsymmetry = stream.ReadDouble();
                ECHRVFeatures = ExternalSerializationHelper.Deserialize<HRVFeatures>(stream);
                EyesClosedDynamics = ExternalSerializationHelper.Deserialize<RecordingDynamics>(stream);
            }
            
            EyesOpenDynamics = ExternalSerializationHelper.Deserialize<RecordingDynamics>(stream);
            // PeakAlpha2 is always read, as a double, after the eyes-open dynamics.
            PeakAlpha2 = stream.ReadDouble();
            ErpPacPlvResult = ExternalSerializationHelper.Deserialize<ERPPACPLVResult>(stream);
            ERPDynamics = ExternalSerializationHelper.Deserialize<RecordingDynamics>(stream);
            ERPReactionTimeStats = ExternalSerializationHelper.Deserialize<ERPReactionTimeStats>(stream);
            // This is the last record in the stream; nothing after it is read.
            VisOddballERPShape = ExternalSerializationHelper.Deserialize<VisOddballERPCharacteristics>(stream);
        }

        public void Serialize(BinaryWriter writer)
        {
            throw new System.NotSupportedException();
        }

        public LocalProfilerResult ToLocalProfilerResult()
        {
            // Maps PeakAlpha1 to PAF and PeakAlpha2 to Alpha2; VisOddballERPShape is not carried
            // into the result.
            return new LocalProfilerResult
            {
                PAF = PeakAlpha1,
                AlphaAsymmetry = AlphaAsymmetry,
                Scores = Scores,
                ErpPacPlvResult = ErpPacPlvResult,
                Alpha2 = PeakAlpha2,
                ECDynamics = EyesClosedDynamics,
                EODynamics = EyesOpenDynamics,
                ERPDynamics = ERPDynamics,
                ERPReactionTime = ERPReactionTimeStats,
                ECHRVFeatures = ECHRVFeatures
            };
        }
    }
}
