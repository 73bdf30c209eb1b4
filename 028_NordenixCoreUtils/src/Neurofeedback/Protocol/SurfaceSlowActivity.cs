/*
 * Slow activity measure on surface channels. Its availability is decided by checking the selected
 * sites against the input channel names through the base helper.
 */
using System;
using Zalbezo.Common.DataTypes.Results;

namespace Nordenix.CoreUtils.Neurofeedback.Protocol
{
    [Serializable]
    public class SurfaceSlowActivity : SlowActivityMeasureBase
    {

        public override MeasureType Type => MeasureType.SurfaceSlowActivity;

        public override Result IsAvailable(int sRate, System.Collections.Generic.List<string> inputChannelNames)
        {
            return SitesAvailable(Sites, inputChannelNames);
        }
    }
}
