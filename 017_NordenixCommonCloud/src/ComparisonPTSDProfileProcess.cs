/*
 * Comparison PTSD profile: keeps the base PTSD type, description and scoring, but points at
 * comparison results and comparison message files.
 */
using Nordenix.Common.Cloud.Consts;

namespace Nordenix.Common.Cloud
{
    public class ComparisonPTSDProfileProcess : PTSDProfileProcessBase
    {
        public override string FeatureFileName => CommonCloudConsts.ComparisonPTSDResultsFileName;

        public override string ClinicalProfileFilePath => CommonCloudConsts.ComparisonMessageCommonFilePath;
    }
}
