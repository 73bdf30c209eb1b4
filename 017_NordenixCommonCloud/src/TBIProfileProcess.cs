/*
 * TBIProfileProcessBase fixes the TBI assistant type, description and score source
 * (Scores.TBIScore). It also overrides AddSpecificSettingsToText to fill the {{tbiPhase}}
 * placeholder in the user message. TBIProfileProcess adds the standard results and summary request
 * paths; the comparison subclass uses comparison paths.
 */
using Zalbezo.Common.DataTypes.Enums;
using Zalbezo.CoreUtils.Enums;
using Zalbezo.CoreUtils.Helpers;
using Nordenix.Common.Cloud.Consts;
using Nordenix.Common.Cloud.Dtos;
using System;

namespace Nordenix.Common.Cloud
{
    public abstract class TBIProfileProcessBase : ProfileProcessBase
    {
        public override NFProfileAssistantType NFProfileAssistantType => NFProfileAssistantType.TBI;

        public override string ProfileDescription => "TBI / Concussion";

        /// <summary>
        /// Replaces every {{tbiPhase}} occurrence. With HasTBI, a phase whose description is
        /// "Acute" yields "Patient's TBI is in the Acute phase."; otherwise the placeholder is
        /// removed so no raw token remains. A null diagnosticInfo or userMessage throws.
        /// </summary>
        public override string AddSpecificSettingsToText(DiagnosticInformationDto diagnosticInfo, string userMessage)
        {
            if (diagnosticInfo.HasTBI)
                userMessage = userMessage.Replace("{{tbiPhase}}", "Patient's TBI is in the " + diagnosticInfo.SelectedTBIPhase.GetDescription() + " phase.");
            else
                userMessage = userMessage.Replace("{{tbiPhase}}", string.Empty);
            return userMessage;
        }

        public override void SetScore(LocalProfilerResult localResult)
        {
            // Copies TBIScore. A null Scores throws NullReferenceException.
            Score = localResult.Scores!.TBIScore;
        }
    }

    public class TBIProfileProcess : TBIProfileProcessBase
    {
        public override string FeatureFileName => CommonCloudConsts.TBIResultsFileName;

        public override string ClinicalProfileFilePath => CommonCloudConsts.TBISummaryRequestFilePath;
    }
}
