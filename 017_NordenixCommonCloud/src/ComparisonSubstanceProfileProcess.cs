/*
 * Comparison substance profile: inherits Substance type, description and scoring, and swaps in
 * comparison result and shared comparison message paths.
 */
using Nordenix.Common.Cloud.Consts;

namespace Nordenix.Common.Cloud
{
    public class ComparisonSubstanceProfileProcess : SubstanceProfileProcessBase
    {
        public override string FeatureFileName => CommonCloudConsts.ComparisonSubstanceResultsFileName;

        public override string ClinicalProfileFilePath => CommonCloudConsts.ComparisonMessageCommonFilePath;
    }
}
