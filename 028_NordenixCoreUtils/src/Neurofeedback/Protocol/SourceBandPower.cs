/*
 * Band power taken in the source domain. It keeps the band, sites, summary and serialization of
 * BandPowerMeasure, reports SourceBandPower as its type, and is available whenever at least
 * MinSourceChannelCount input channels exist, whatever their names.
 */
using System;
using Zalbezo.Common.DataTypes.Results;

namespace Nordenix.CoreUtils.Neurofeedback.Protocol
{
    [Serializable]
    public class SourceBandPower : BandPowerMeasure
    {
        public override MeasureType Type => MeasureType.SourceBandPower;

        public override Result IsAvailable(int sRate, System.Collections.Generic.List<string> inputChannelNames)
        {
            return SourceReconstructionAvailable(inputChannelNames.Count);
        }

        public override string GetMeasureInfo()
        {
            return "Source Band Power Measure trains on the spectral power of the selected brain regions, back-projected to the source domain." + Environment.NewLine;
        }
    }
}
