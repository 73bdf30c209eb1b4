/*
 * Block that applies the ColumnSum helper to its first input and reshapes the resulting vector
 * into a one-column matrix.
 */
using System.Collections.Generic;
using Zalbezo.CoreUtils.Helpers;

namespace Zalbezo.CascadeProcessing.Engines.MathOperations
{
    public class ColSumEngine : ProcessingBlockBase
    {
        public ColSumEngine(ProcessingBlockSettingsBase settings) : base(settings)
        {
        }

        protected override double[,] DoProcessing(List<double[,]> inputdata)
        {
            var ret = inputdata[0].ColumnSum();
            // One row per element of the sum vector; for example, a vector of length 3 becomes a
            // 3x1 matrix.
            var res = new double[ret.Length,1];

            for (var i = 0; i < ret.Length; i++)
            {
                res[i, 0] = ret[i];
            }

            return res;
        }

    }
}
