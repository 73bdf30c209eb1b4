using Nordenix.CoreUtils.Neurofeedback;
using Nordenix.CoreUtils.Neurofeedback.Protocol;
using Nordenix.Feedback.Models.Enums;

namespace Nordenix.Feedback.Models
{
    /// <summary>
    /// A saved measure's settings, handed to the editor that the measure window opens for it.
    /// </summary>
    public class MeasureLoadModel
    {
        public TrainingType TrainingType { get; set; }
        public ProtocolBand Band1 { get; set; }
        public ProtocolBand Band2 { get; set; }
        public Sites Items { get; set; }
        public SitePairs SitePairs { get; set; }
        public ConnectivityType ConnectivityType { get; set; }
        public SlowActivityMethod SlowActivityMethod { get; set; }
    }
}
