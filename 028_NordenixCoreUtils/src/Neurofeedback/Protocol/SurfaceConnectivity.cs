/*
 * Connectivity between surface channels. It keeps ConnectivityMeasure's name-based availability,
 * so every channel of every pair must be an input, and sets only its type and info text.
 */
using System;
using Zalbezo.Common.DataTypes.Results;

namespace Nordenix.CoreUtils.Neurofeedback.Protocol
{
    [Serializable]
    public class SurfaceConnectivity : ConnectivityMeasure
    {
        public override MeasureType Type => MeasureType.SurfaceConnectivity;

        public override string GetMeasureInfo()
        {
            return "Surface Connectivity Measure trains on the connectivity between the channels of each selected pair in the selected frequency range." + Environment.NewLine;
        }
    }
}
