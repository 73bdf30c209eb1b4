/*
 * Block that outputs the base class RowSum of its first input; any further inputs are ignored.
 */
using System.Collections.Generic;
using Zalbezo.CoreUtils.Helpers;

namespace Zalbezo.CascadeProcessing.Engines.MathOperations
{
    public class RowSumEngine : ProcessingBlockBase
    {

        public RowSumEngine(ProcessingBlockSettingsBase settings) : base(settings)
        {
        }

        protected override double[,] DoProcessing(List<double[,]> inputdata)
        {
    
            return RowSum(inputdata[0]);
        }


    }
}
