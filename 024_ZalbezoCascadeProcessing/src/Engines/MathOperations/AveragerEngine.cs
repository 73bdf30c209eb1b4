/*
 * Block that reduces all its inputs to a single 1x1 matrix. It applies the Mean helper twice:
 * first to the input list, then to that result.
 */
using System.Collections.Generic;
using Zalbezo.CoreUtils.Helpers;

namespace Zalbezo.CascadeProcessing.Engines.MathOperations
{
    public class AveragerEngine : ProcessingBlockBase
    {
        public AveragerEngine(ProcessingBlockSettingsBase settings) : base(settings)
        {
        }

        protected override double[,] DoProcessing(List<double[,]> inputdata)
        {
            return new[, ] {{inputdata.Mean().Mean()}};
        }

    }
}
