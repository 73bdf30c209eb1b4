/*
 * Defines what each profile process supplies: assistant type, feature file name, clinical profile
 * path and description, and how to pick its score from a local result.
 */
using Zalbezo.CoreUtils.Enums;
using Nordenix.Common.Cloud.Dtos;
using Nordenix.Common.Cloud.Enums;

namespace Nordenix.Common.Cloud;

public abstract class ProfileProcessBase
{
    public abstract NFProfileAssistantType NFProfileAssistantType { get; }
    public abstract string FeatureFileName { get; }
    public abstract string ClinicalProfileFilePath { get; }
    public string Summary { get; set; }
    
    /// <summary>
    /// Only subclasses set this, through SetScore.
    /// </summary>
    public double Score { get; protected set; }

    /// <summary>
    /// one time/occasional or daily
    /// </summary>
    public DailySessionFrequency DailySessionFrequency { get; set; }

    public abstract string ProfileDescription { get; }

    public abstract void SetScore(LocalProfilerResult localResult);

    /// <summary>
    /// The default returns the message unchanged; subclasses may add profile-specific text from
    /// diagnosticInfo.
    /// </summary>
    public virtual string AddSpecificSettingsToText(DiagnosticInformationDto diagnosticInfo, string userMessage)
    {
        return userMessage;
    }
}
