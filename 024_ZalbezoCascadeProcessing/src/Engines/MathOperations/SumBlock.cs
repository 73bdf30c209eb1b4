/*
 * Block that merges all of its inputs into one matrix by calling the Add helper on the input list.
 */
using System.Collections.Generic;
using Zalbezo.CoreUtils.Helpers;

namespace Zalbezo.CascadeProcessing.Engines.MathOperations
{
    public class SumBlock : ProcessingBlockBase
    {
        public SumBlock(ProcessingBlockSettingsBase settings) : base(settings)
        {
        }

        protected override double[,] DoProcessing(List<double[,]> inputdata)
        {
            return inputdata.Add();
        }
    }
}
