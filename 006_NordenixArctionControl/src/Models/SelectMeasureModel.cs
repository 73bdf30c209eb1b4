/*
 * Pairs a measure name with its measure index and feedback index. All three are set by the
 * constructor and can be changed afterwards.
 */
namespace Nordenix.Arction.Control.Models
{
    public class SelectMeasureModel
    {
        public SelectMeasureModel(string measureName, int measureIndex, int feedbackIndex)
        {
            MeasureName = measureName;
            MeasureIndex = measureIndex;
            FeedbackIndex = feedbackIndex;
        }

        public string MeasureName { get; set; }

        public int MeasureIndex { get; set; }

        public int FeedbackIndex { get; set; }
    }
}
