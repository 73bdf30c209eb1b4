/*
 * Connectivity taken in the source domain. It reuses the pairs, band, connectivity type, summary
 * and serialization of ConnectivityMeasure and reports SourceConnectivity as its type. Its
 * availability depends only on having at least MinSourceChannelCount input channels, not on the
 * pair names.
 */
using System;
using Zalbezo.Common.DataTypes.Results;

namespace Nordenix.CoreUtils.Neurofeedback.Protocol
{
    [Serializable]
    public class SourceConnectivity : ConnectivityMeasure
    {
        public override MeasureType Type => MeasureType.SourceConnectivity;

        public override Result IsAvailable(int sRate, System.Collections.Generic.List<string> inputChannelNames)
        {
            return SourceReconstructionAvailable(inputChannelNames.Count);
        }

        public override string GetMeasureInfo()
        {
            return "Source Connectivity Measure trains on the connectivity between the brain regions of each selected pair, back-projected to the source domain." + Environment.NewLine;
        }
    }
}
