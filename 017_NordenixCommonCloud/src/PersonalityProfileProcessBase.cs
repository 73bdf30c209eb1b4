/*
 * Sets up the personality-disorder profile process: the Personality assistant type, its
 * description text and PersonalityScore as the score. The sealed subclasses pick either the
 * standard results and summary-request files or the comparison results file with the shared
 * comparison message path.
 */
using Zalbezo.CoreUtils.Enums;
using Nordenix.Common.Cloud.Consts;

namespace Nordenix.Common.Cloud;

public abstract class PersonalityProfileProcessBase : ProfileProcessBase
{
    public override NFProfileAssistantType NFProfileAssistantType => NFProfileAssistantType.Personality;

    public override string ProfileDescription => "personality disorders like Borderline Personality Disorder (BPD), Histrionic, Schizoid, Obsessive Compulsive Disorder (OCD)";

    public override void SetScore(LocalProfilerResult localResult)
    {
        // Reads only PersonalityScore, and a null Scores on the local result throws here.
        Score = localResult.Scores.PersonalityScore;
    }
}

public sealed class PersonalityProfileProcess : PersonalityProfileProcessBase
{
    public override string FeatureFileName => CommonCloudConsts.PersonalityResultsFileName;
    public override string ClinicalProfileFilePath => CommonCloudConsts.PersonalitySummaryRequestFilePath;
}

public sealed class ComparisonPersonalityProfileProcess : PersonalityProfileProcessBase
{
    public override string FeatureFileName => CommonCloudConsts.ComparisonPersonalityResultsFileName;
    public override string ClinicalProfileFilePath => CommonCloudConsts.ComparisonMessageCommonFilePath;
}
