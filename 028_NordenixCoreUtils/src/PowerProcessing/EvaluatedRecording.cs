/*
 * Carries channel labels and a condition string; ConditionType re-parses that string through
 * RecordingInformation on every access.
 */
using System.Collections.Generic;
using Nordenix.CoreUtils.NFFile;

namespace Nordenix.CoreUtils.PowerProcessing {
    public class EvaluatedRecording {
        public List<string> ChannelLabels { get; set; }
        public string Condition { get; set; }
        public EvaluatedCondition ConditionType => RecordingInformation.GetConditionType(Condition);
    }
}
