/*
 * Result containers filled by Evaluation.Evaluate: one peak alpha record per occipital channel,
 * plus the absolute power norm outcome and the power ratio norm outcome. Each outcome pairs a
 * general status with a detail object, which stays null when that stage's condition and age gate
 * fails.
 */
namespace Nordenix.CoreUtils.PowerProcessing {
    public class PeakAlphaResultInformation {
        public PeakAlphaResult Result { get; set; }
        /// <summary>
        /// Stays 0 when no peak frequency is reported, as with NotApplicable or NotDetected.
        /// </summary>
        public double PeakAlphaFrequency { get; set; }
    }

    public class PowerNormResultInformation {
        public AllPowerNormsResult  GeneralResult { get; set; }
        public NormResult BandResults { get; set; }
    }

    public class PowerRatioNormResultInformation {
        public AllPowerRatiosNormsResult GeneralResult { get; set; }
        public PowerRatioNormResult Results { get; set; }
    }

    public class EvaluationResult {
        public EvaluationGeneralResultType ResultType { get; set; }
        public PeakAlphaResultInformation O1PeakAlpha { get; set; }
        public PeakAlphaResultInformation O2PeakAlpha { get; set; }
        public PowerNormResultInformation PowerNormResults { get; set; }
        public PowerRatioNormResultInformation PowerRatioNormResults { get; set; }
    }
}
