/*
 * Processing block whose output is the element-wise absolute value of its first input, computed
 * with the Accord.Math Abs extension. Any further inputs are ignored.
 */
using System.Collections.Generic;
using Accord.Math;

namespace Zalbezo.CascadeProcessing.Engines.MathOperations
{
    public class AbsoluteValueEngine : ProcessingBlockBase
    {
        public AbsoluteValueEngine(ProcessingBlockSettingsBase settings) : base(settings)
        {
        }

        protected override double[,] DoProcessing(List<double[,]> inputdata)
        {
            return inputdata[0].Abs();
        }
    }
}
