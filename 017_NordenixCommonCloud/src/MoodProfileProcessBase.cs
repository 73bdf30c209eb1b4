/*
 * Gives the profile process its mood identity: the Mood assistant type, a description naming mood
 * disorders, and MoodScore as the score source. The standard and comparison subclasses differ only
 * in the files they point at.
 */
using Zalbezo.CoreUtils.Enums;
using Nordenix.Common.Cloud.Consts;

namespace Nordenix.Common.Cloud;

public abstract class MoodProfileProcessBase : ProfileProcessBase
{
    public override NFProfileAssistantType NFProfileAssistantType => NFProfileAssistantType.Mood;

    public override string ProfileDescription => "Mood disorders like Depression, Anxiety, PTSD, Bipolar, Premenstrual Dysphoria (PMDD)";

    public override void SetScore(LocalProfilerResult localResult)
    {
        Score = localResult.Scores.MoodScore;
    }
}

public class MoodProfileProcess : MoodProfileProcessBase
{
    public override string FeatureFileName => CommonCloudConsts.MoodResultsFileName;
    public override string ClinicalProfileFilePath => CommonCloudConsts.MoodSummaryRequestFilePath;
}

public class ComparisonMoodProfileProcess : MoodProfileProcessBase
{
    public override string FeatureFileName => CommonCloudConsts.ComparisonMoodResultsFileName;
    /// <summary>
    /// Like the other comparison processes, this one uses the shared comparison message path, so
    /// only FeatureFileName sets it apart.
    /// </summary>
    public override string ClinicalProfileFilePath => CommonCloudConsts.ComparisonMessageCommonFilePath;
}
