using Nordenix.CoreUtils.Neurofeedback.Protocol;

namespace Nordenix.Feedback.Models
{
    /// <summary>
    /// One measure of a feedback package with its weight, as the package window lists it.
    /// </summary>
    public class FeedbackPackageMeasureModel
    {
        public FeedbackPackageMeasureModel(MeasureBase measure, double weight)
        {
            Measure = measure;
            Weight = weight;
        }

        public MeasureBase Measure { get; set; }
        public double Weight { get; set; }
    }
}
