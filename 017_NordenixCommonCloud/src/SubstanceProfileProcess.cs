/*
 * SubstanceProfileProcessBase fixes the Substance assistant type, its description text and its
 * score source (Scores.SubstanceScore). SubstanceProfileProcess supplies the standard results file
 * and summary request path; the comparison subclass replaces both.
 */
using Zalbezo.CoreUtils.Enums;
using Nordenix.Common.Cloud.Consts;

namespace Nordenix.Common.Cloud
{
    public abstract class SubstanceProfileProcessBase : ProfileProcessBase
    {
        public override NFProfileAssistantType NFProfileAssistantType => NFProfileAssistantType.Substance;

        public override string ProfileDescription => "substance use disorders like Alcoholism, Opioid addiction, Benzodiazepine addiction, Marijuana";

        public override void SetScore(LocalProfilerResult localResult)
        {
            // A null Scores throws NullReferenceException, since the null-forgiving operator
            // performs no check.
            Score = localResult.Scores!.SubstanceScore;
        }
    }

    public class SubstanceProfileProcess : SubstanceProfileProcessBase
    {
        public override string FeatureFileName => CommonCloudConsts.SubstanceResultsFileName;

        public override string ClinicalProfileFilePath => CommonCloudConsts.SubstanceSummaryRequestFilePath;

    }
}
