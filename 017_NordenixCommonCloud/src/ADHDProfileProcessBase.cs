/*
 * Ties the profile process to the ADHD assistant type and takes ADHDScore from a local result's
 * scores. The two subclasses keep that binding and only name their results file and clinical
 * profile path; the comparison one uses the shared comparison message path.
 */
using Zalbezo.CoreUtils.Enums;
using Nordenix.Common.Cloud.Consts;

namespace Nordenix.Common.Cloud;

public abstract class ADHDProfileProcessBase : ProfileProcessBase
{
    public override NFProfileAssistantType NFProfileAssistantType => NFProfileAssistantType.ADHD;

    public override string ProfileDescription => "developmental disorder ADHD";

    public override void SetScore(LocalProfilerResult localResult)
    {
        // Overwrites any earlier Score, and throws if localResult or its Scores is null.
        Score = localResult.Scores.ADHDScore;
    }
}

public class ADHDProfileProcess : ADHDProfileProcessBase
{
    public override string FeatureFileName => CommonCloudConsts.ADHDResultsFileName;
    public override string ClinicalProfileFilePath => CommonCloudConsts.ADHDSummaryRequestFilePath;
}

public class ComparisonADHDProfileProcess : ADHDProfileProcessBase
{
    public override string FeatureFileName => CommonCloudConsts.ComparisonADHDResultsFileName;
    public override string ClinicalProfileFilePath => CommonCloudConsts.ComparisonMessageCommonFilePath;
}
