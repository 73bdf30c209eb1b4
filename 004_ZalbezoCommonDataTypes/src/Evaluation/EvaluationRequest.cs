/*
 * Carries counts of cognitive evaluations with and without EEG, the patient name, session XML and
 * the time conducted.
 */
namespace Zalbezo.Common.DataTypes.Evaluation
{
    using System;

    public class EvaluationRequest
    {
        public int CognitiveEvaluationWithoutEegCount { get; set; }
        public int CognitiveEvaluationWithEegCount { get; set; }
        public string PatientName { get; set; }
        public string SessionInfoXml { get; set; }
        public DateTime ConductedAt { get; set; }
    }
}
