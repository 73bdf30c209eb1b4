/*
 * Slow activity measure in the source domain. Its availability depends on the input channel count,
 * which the base source reconstruction helper checks.
 */
using System;
using Zalbezo.Common.DataTypes.Results;

namespace Nordenix.CoreUtils.Neurofeedback.Protocol
{
    [Serializable]
    public class SourceSlowActivity : SlowActivityMeasureBase
    {
        public override MeasureType Type => MeasureType.SourceSlowActivity;

        public override Result IsAvailable(int sRate, System.Collections.Generic.List<string> inputChannelNames)
        {
            return SourceReconstructionAvailable(inputChannelNames.Count);
        }
    }
}
