/*
 * Collects the outputs of a local profiling run, moves them through a binary stream and reduces
 * them to the cloud result type. Serialize writes three scalars, then each nested part through
 * ExternalSerializationHelper in a fixed order. Deserialize reads them back in exactly that order,
 * so adding or moving a field means changing both methods together. ToCloudResult hands the same
 * nested objects to a new CloudProfilerResult.
 */
using Zalbezo.CoreUtils.Helpers;

namespace Nordenix.Common.Cloud;

public class LocalProfilerResult : IExternalSerializable
{
    public const int FileHeader = 7456;

    public double PAF { get; set; }

    public double AlphaAsymmetry { get; set; }

    public ProfileScores Scores { get; set; }

    public double Alpha2 { get; set; }
    
    public ERPPACPLVResult ErpPacPlvResult { get; set; }

    public RecordingDynamics ECDynamics { get; set; }
    
    public RecordingDynamics EODynamics { get; set; }

    public RecordingDynamics ERPDynamics { get; set; }

    public ERPReactionTimeStats ERPReactionTime { get; set; }

    public HRVFeatures ECHRVFeatures { get; set; }

    public void Serialize(BinaryWriter writer)
    {
        // scalar
        writer.Write(PAF);
        writer.Write(AlphaAsymmetry);
        // Alpha2 follows AlphaAsymmetry in the stream even though it is declared after Scores;
        // Deserialize mirrors this order.
        writer.Write(Alpha2);

        // Scores
        ExternalSerializationHelper.Serialize(Scores, writer);

        // ERP
        ExternalSerializationHelper.Serialize(ErpPacPlvResult, writer);

        // dynamics
        ExternalSerializationHelper.Serialize(ECDynamics, writer);
        ExternalSerializationHelper.Serialize(EODynamics, writer);
        ExternalSerializationHelper.Serialize(ERPDynamics, writer);

        // rt
        ExternalSerializationHelper.Serialize(ERPReactionTime, writer);

        // HRV
        ExternalSerializationHelper.Serialize(ECHRVFeatures, writer);
    }

    public void Deserialize(BinaryReader reader)
    {
        PAF = reader.ReadDouble();
        AlphaAsymmetry = reader.ReadDouble();

        Alpha2 = reader.ReadDouble();

        Scores = ExternalSerializationHelper.Deserialize<ProfileScores>(reader);

        ErpPacPlvResult = ExternalSerializationHelper.Deserialize<ERPPACPLVResult>(reader);

        // dynamics
        ECDynamics = ExternalSerializationHelper.Deserialize<RecordingDynamics>(reader);
        EODynamics = ExternalSerializationHelper.Deserialize<RecordingDynamics>(reader); 
        ERPDynamics = ExternalSerializationHelper.Deserialize<RecordingDynamics>(reader);

        // rt
        ERPReactionTime = ExternalSerializationHelper.Deserialize<ERPReactionTimeStats>(reader);

        ECHRVFeatures = ExternalSerializationHelper.Deserialize<HRVFeatures>(reader);
    }

    /// <summary>
    /// remove extra properties
    /// </summary>
    public CloudProfilerResult ToCloudResult()
    {
        // Assigns references, so the class-typed parts such as ErpPacPlvResult, ERPReactionTime
        // and ECHRVFeatures are shared with this object rather than copied. Exception is left
        // unset, and ERPReactionTime lands in the property named ERPReactionTimeStats.
        return new CloudProfilerResult
        {
            PAF = PAF,
            AlphaAsymmetry = AlphaAsymmetry,
            Scores = Scores,
            Alpha2 = Alpha2,
            ErpPacPlvResult = ErpPacPlvResult,
            ECDynamics = ECDynamics,
            EODynamics = EODynamics,
            ERPDynamics = ERPDynamics,
            ERPReactionTimeStats = ERPReactionTime,
            ECHRVFeatures = ECHRVFeatures
        };
    }
}
