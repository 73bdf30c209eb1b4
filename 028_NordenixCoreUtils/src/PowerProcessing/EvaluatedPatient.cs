/*
 * Holds the patient's age at recording, which Evaluation uses to gate each metric.
 */
namespace Nordenix.CoreUtils.PowerProcessing {
    public class EvaluatedPatient {
        public int AgeAtRecording { get; set; }
    }
}
