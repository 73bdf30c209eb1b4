// ReSharper disable InconsistentNaming

using Zalbezo.Common.DataTypes;
using Nordenix.Common.CascadeProcessing;

namespace Nordenix.CoreUtils.ErrorHandling
{
    public static class NFMessages
    {
        /// <summary>
        /// Disclaimer text stating Component Analysis is for research use only; the trailing space
        /// is part of the constant.
        /// </summary>
        public const string ComponentAnalysisDisclaimerMsg = "Component Analysis is not cleared for clinical use. This function is for research use only, and must not be used in the diagnosis of disease or other conditions, or in the cure, mitigation, treatment, or prevention of disease. ";
        /// <summary>
        /// Consent text about cloud AI analysis and upload; as a const, its value is compiled into
        /// each referencing assembly, so changing it requires rebuilding them.
        /// </summary>
        public const string AIProfilingAnalysisDisclaimerMsg = "Cloud-based AI analysis will be included in the report. The recording will be uploaded to the cloud, PHI (protected health information) will be removed. You & patient also agree that the data file may be added to a publicly available EEG database for z-score / AI database or protocol generation / research purposes.";
    }
}
