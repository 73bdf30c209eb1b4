/*
 * PTSDProfileProcessBase fixes the PTSD assistant type, its description text and its score source.
 * PTSDProfileProcess adds the standard results file and summary request path; the comparison
 * subclass swaps in comparison paths.
 */
using Zalbezo.CoreUtils.Enums;
using Nordenix.Common.Cloud.Consts;

namespace Nordenix.Common.Cloud
{
  public abstract class PTSDProfileProcessBase : ProfileProcessBase
    {
    public override NFProfileAssistantType NFProfileAssistantType => NFProfileAssistantType.PTSD;

    public override string ProfileDescription => "Mood disorder PTSD";

        public override void SetScore(LocalProfilerResult localResult)
        {
            // Copies PTSDScore from the local result. A null Scores throws NullReferenceException,
            // because the null-forgiving operator adds no check.
            Score = localResult.Scores!.PTSDScore;
        }
    }

    public class PTSDProfileProcess : PTSDProfileProcessBase
  {
    
    public override string FeatureFileName => CommonCloudConsts.PTSDResultsFileName;

    public override string ClinicalProfileFilePath => CommonCloudConsts.PTSDSummaryRequestFilePath;

  }
}
