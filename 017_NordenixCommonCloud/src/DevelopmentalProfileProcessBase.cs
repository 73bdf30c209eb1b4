/*
 * Specializes the profile process for developmental disorders: the Developmental assistant type, a
 * description listing conditions, and DevelopmentalScore read from the local result. Both concrete
 * subclasses are sealed and differ only in their results file and clinical profile path.
 */
using Zalbezo.CoreUtils.Enums;
using Nordenix.Common.Cloud.Consts;

namespace Nordenix.Common.Cloud;

public abstract class DevelopmentalProfileProcessBase : ProfileProcessBase
{
    public override NFProfileAssistantType NFProfileAssistantType => NFProfileAssistantType.Developmental;

    public override string ProfileDescription => "developmental disorders like Autism, ASD, ADHD, Attention, Learning disorders, Dyslexia, Dysgraphia, Dyscalculia";

    public override void SetScore(LocalProfilerResult localResult)
    {
        Score = localResult.Scores.DevelopmentalScore;
    }
}

public sealed class DevelopmentalProfileProcess : DevelopmentalProfileProcessBase
{
    public override string FeatureFileName => CommonCloudConsts.DevelopmentalResultsFileName;
    public override string ClinicalProfileFilePath => CommonCloudConsts.DevelopmentalSummaryRequestFilePath;
}

public sealed class ComparisonDevelopmentalProfileProcess : DevelopmentalProfileProcessBase
{
    public override string FeatureFileName => CommonCloudConsts.ComparisonDevelopmentalResultsFileName;
    /// <summary>
    /// The comparison path is the one shared by all comparison processes; only the results file is
    /// its own.
    /// </summary>
    public override string ClinicalProfileFilePath => CommonCloudConsts.ComparisonMessageCommonFilePath;
}
