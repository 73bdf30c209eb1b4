/*
 * Block whose output is the Transpoze helper applied to its first input; any further inputs are
 * ignored.
 */
using System.Collections.Generic;
using Zalbezo.CascadeProcessing.DiagramWrappers;
using Zalbezo.CascadeProcessing.Settings.SignalManipulation;
using Zalbezo.CoreUtils.Helpers;

namespace Zalbezo.CascadeProcessing.Engines.SignalManipulation
{
    public class TransposeBlockEngine : ProcessingBlockBase
    {
        public TransposeBlockEngine(TransposeBlockSettings settings) : base(settings)
        {
        }

        protected override double[,] DoProcessing(List<double[,]> inputdata)
        {
            return inputdata[0].Transpoze();
        }
    }
}
