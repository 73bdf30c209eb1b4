#nullable disable
using System.Collections.Generic;
using Zalbezo.CascadeProcessing.Contracts;
using Zalbezo.CascadeProcessing.Engines.Sources;

namespace Nordenix.CascadeProcessingServices
{
    /// <summary>
    /// The middle layer function that the Nordenix services hand to a surrogate (alien function) block: it
    /// passes its one input on unchanged, at the Nordenix amplifier's sampling rate.
    /// </summary>
    public class AlienCascadeFunction : IAlienCascadeFunction
    {
        public double[,] DoProcessing(List<double[,]> inputData)
        {
            return inputData[0];
        }

        public double GetDataRate()
        {
            return NordenixSourceConstants.NordenixSamplingRate;
        }
    }
}
