/*
 * Plain settable data record pairing a session number with reaction time, error and
 * correct-percentage values.
 */
namespace SelbeLor.ViewModels
{
    public class ReactionTimeChartDataModel
    {
        public int SessionNo { get; set; }

        public double ReactionTime { get; set; }
        public double Error { get; set; }
        public double CorrectPercentage { get; set; }
    }
}
