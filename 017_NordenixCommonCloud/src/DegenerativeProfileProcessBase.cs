/*
 * Binds the profile process to the degenerative assistant type and to DegenerativeScore from a
 * local result's scores. The base class fixes that binding. The two subclasses only choose which
 * results file and clinical profile path to use.
 */
using Zalbezo.CoreUtils.Enums;
using Nordenix.Common.Cloud.Consts;

namespace Nordenix.Common.Cloud;

public abstract class DegenerativeProfileProcessBase : ProfileProcessBase
{
    public override NFProfileAssistantType NFProfileAssistantType => NFProfileAssistantType.Degenerative;

    public override string ProfileDescription => "zalbezo degenerative profile";

    public override void SetScore(LocalProfilerResult localResult)
    {
        // Throws if Scores is null; otherwise the value is assigned to the inherited Score.
        Score = localResult.Scores.DegenerativeScore;
    }
}

public class DegenerativeProfileProcess : DegenerativeProfileProcessBase
{
    public override string FeatureFileName => CommonCloudConsts.DegenerativeResultsFileName;
    public override string ClinicalProfileFilePath => CommonCloudConsts.DegenerativeSummaryRequestFilePath;
}

public class ComparisonDegenerativeProfileProcess : DegenerativeProfileProcessBase
{
    public override string FeatureFileName => CommonCloudConsts.ComparisonDegenerativeResultsFileName;
    public override string ClinicalProfileFilePath => CommonCloudConsts.ComparisonMessageCommonFilePath;
}
