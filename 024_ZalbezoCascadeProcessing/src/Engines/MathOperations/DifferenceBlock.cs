/*
 * Block that combines its first two inputs, using the Substract helper in general or the Reference
 * helper in one special case.
 */
using System.Collections.Generic;
using Zalbezo.CoreUtils.Helpers;

namespace Zalbezo.CascadeProcessing.Engines.MathOperations
{
    public class DifferenceBlock : ProcessingBlockBase
    {
        public DifferenceBlock(ProcessingBlockSettingsBase settings) : base(settings)
        {
        }

        protected override double[,] DoProcessing(List<double[,]> inputdata)
        {
            // The Reference helper is used only when the second input has exactly one row; any
            // other row count, including zero, goes through Substract.
            if (inputdata[1].GetLength(0) != 1){
                return inputdata[0].Substract(inputdata[1]);
            }

            return inputdata[0].Reference(inputdata[1]);
        }
    }
}
