/*
 * Plain data record that pairs one qEEG variable with a task type and an adult flag, plus its
 * correlation, z-score and beta weight.
 */
using Zalbezo.Common.DataTypes.Enums;

namespace Zalbezo.Common.DataTypes.Analysis
{
    public class BetaWeightedVariable
    {
        public QeegVariable QeegVariable { get; set; }
        public EvalTaskType EvalTaskType { get; set; }
        public bool IsAdult { get; set; }
        public double Correlation { get; set; }
        public double ZScore { get; set; }
        public double BetaWeight { get; set; }
    }
}
